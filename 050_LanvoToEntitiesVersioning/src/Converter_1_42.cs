/*
 * Turns the TSWorkpass isEmpty column into an int column named type within a single conversion.
 */
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
    public class Converter_1_42 : DbConverter
    {
        public Converter_1_42()
        {
            //-- Conversion list (in chronological order)
            AddConversion(new AlterWorkpassTableFunction());
        }

        #region Internal Conversions (Classes)
        
        private class AlterWorkpassTableFunction : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // A default constraint bound to the column blocks ALTER COLUMN, so it is dropped
                // first when OBJECT_ID finds it. Existing values are converted to int in place
                // before sp_rename changes the column name.
                return
                    new StringBuilder(
						@"IF object_id('DF_TSWorkpass_isEmpty') is not null
								alter table TSWorkpass DROP CONSTRAINT DF_TSWorkpass_isEmpty
							alter table TSWorkpass alter column isEmpty int
                            exec sp_RENAME  'TSWorkpass.isEmpty' , 'type', 'COLUMN'");
            }
        }
        #endregion
    }
}
