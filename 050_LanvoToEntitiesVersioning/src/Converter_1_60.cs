/*
 * Moves the cost-centre flag from TSEmploymentOID onto TSEmployment in two converters.
 * Converter_1_60 saves id and flag pairs into a global ## temporary table, and PostConverter_1_60
 * reads them back. The save must run first, and SQL Server drops a ## table once its creating
 * session ends and no other session uses it.
 */
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
    public class Converter_1_60 : DbConverter
    {
        public Converter_1_60()
        {
            AddConversion(new TempSaveCcEnabledData());
        }

        class TempSaveCcEnabledData : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // CREATE TABLE fails if ##CostCentreEnabledTable already exists.
                return
                    new System.Text.StringBuilder(@"CREATE TABLE ##CostCentreEnabledTable(emtId int,ccEnabled int)
                                           INSERT INTO ##CostCentreEnabledTable(emtId,ccEnabled)
                                           SELECT oid_EmploymentId, isCostCentreEnabled FROM TSEmploymentOID");
            }
        }
    }

    public class PostConverter_1_60 : DbConverter
    {
        public PostConverter_1_60()
        {
            AddConversion(new AddCcEnabledData());
        }

        class AddCcEnabledData : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // An employment with no saved pair gets NULL, and duplicate emtId values make the
                // scalar subquery fail.
                return
                    new System.Text.StringBuilder(@"UPDATE TSEmployment SET isCostCentreEnabled = (SELECT ccEnabled from ##CostCentreEnabledTable WHERE emtId = TSEmployment.fk_oid_EmploymentId)");
            }
        }
    }
}
