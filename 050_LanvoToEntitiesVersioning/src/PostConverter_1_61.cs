/*
 * Sets fixed flag values on two tables in one conversion.
 */
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
    public class PostConverter_1_61 : DbConverter
    {
        public PostConverter_1_61()
        {
            AddConversion(new AddCcEnabledData());
        }

        class AddCcEnabledData : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // accountType becomes 1 on every TSActivityItem row. isManualTransaction becomes 1
                // only where timeAmount is not NULL, and other reporting rows are untouched.
                return
                    new System.Text.StringBuilder(@"UPDATE TSActivityItem set accountType = 1; UPDATE TSProjectReporting SET isManualTransaction = 1 WHERE timeAmount IS NOT NULL");
            }
        }
    }
}
