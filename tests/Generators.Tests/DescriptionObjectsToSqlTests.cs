/*
 * Builds a licence description container holding one object with a numeric and an enumerated
 * parameter, saves it as XML and runs the converter program on that file. The tests check the SQL
 * script written to a file with -c, the script printed to the console without -w and -c, and the
 * exit codes 8 for an unknown parameter type in the XML and 10 for an unknown option. Each test
 * writes its input into a fresh temporary folder.
 */
using System.IO;
using PRITANEX.License;
using Xunit;

namespace Generators.Tests
{
    /// <summary>123: WebTimeDescriptionObjectsToSQL.exe turns the DescriptionLicensedObjects.xml that 011 writes into its SQL script.</summary>
    public class DescriptionObjectsToSqlTests
    {
        /// <summary>
        /// The apostrophes in "O'Hogia" and "Payroll's export" make the script show that quotes
        /// inside SQL strings are doubled; the file is named DescriptionLicensedObjects.xml inside
        /// the given folder, and its path is returned.
        /// </summary>
        static string WriteDescriptions(string dir)
        {
            var dlo = new DescriptionLicenseObject { Name = "Payroll", LicenseId = 12, Description = "Payroll's export", Version = new TSVersion(2, 1, 3, 4) };
            dlo.AddParam(new DescriptionLicenseParameterNum { Name = "MaxEmployees", ParameterId = 1, Description = "Employees", DefaultValue = 10, MinValue = 1, MaxValue = 1000 });
            var format = new DescriptionLicenseParameterEnum { Name = "Format", ParameterId = 2, Description = "Format", DefaultValue = "PAXml" };
            format.DomainValues.Add("PAXml");
            format.DomainValues.Add("O'Hogia");
            dlo.AddParam(format);
            var container = new DescriptionLicenseSystemContainer("WebTime", new TSVersion(1, 0, 0, 0));
            container.Add(dlo);
            string file = Path.Combine(dir, "DescriptionLicensedObjects.xml");
            // Saving through ObjectToXMLFile keyed on the container type writes the XML shape that
            // the converter reads back.
            new ObjectToXMLFile(typeof(DescriptionLicenseSystemContainer)).Save(file, container);
            return file;
        }

        [Fact]
        public void WritesSqlScriptFromLicenceDescriptions()
        {
            string dir = Tool.TempDir(), sql = Path.Combine(dir, "out.sql");
            // -r names the input, -w the script file and -c makes the script end in an active
            // COMMIT with the ROLLBACK commented out.
            Assert.Equal(0, Tool.Run("WebTimeDescriptionObjectsToSQL.exe", out string console, "-r", WriteDescriptions(dir), "-w", sql, "-c"));
            string script = File.ReadAllText(sql);
            Assert.Contains("BEGIN TRANSACTION\r\nEXEC dbo.sp_ClearDLOP\r\n", script);
            Assert.Contains("EXEC dbo.sp_StoreDLOP @Name='MaxEmployees', @LicenseId=12, @ParameterId=1, @DefaultValue=10, @MinValue=1, @MaxValue=1000, @Description='Employees'", script);
            // Domain values are numbered @value1, @value2 in the order they were added, with a
            // line break before each following comma.
            Assert.Contains("EXEC dbo.sp_StoreDomainValues @LicenseId=12, @ParameterId=2, @value1='PAXml'\r\n, @value2='O''Hogia'", script);
            // An enumerated parameter passes its default as @SDefaultValue, while the numeric one
            // uses @DefaultValue together with @MinValue and @MaxValue.
            Assert.Contains("EXEC dbo.sp_StoreDLOP @Name='Format', @LicenseId=12, @ParameterId=2, @SDefaultValue='PAXml', @Description='Format'", script);
            Assert.Contains("EXEC dbo.sp_StoreDLO @Name='Payroll', @LicenseId=12, @Major=2, @Minor=1, @Build=3, @Revision=4, @Description='Payroll''s export'", script);
            // TrimEnd drops trailing line breaks so that only the last two statements are
            // compared.
            Assert.EndsWith("--ROLLBACK\r\nCOMMIT", script.TrimEnd());
        }

        [Fact]
        public void WithoutCommitTheScriptGoesToTheConsoleAndRollsBack()
        {
            string dir = Tool.TempDir();
            // Without -w the script is printed to the console, and without -c it ends the other
            // way round, rolling back with COMMIT commented out.
            Assert.Equal(0, Tool.Run("WebTimeDescriptionObjectsToSQL.exe", out string console, "-r", WriteDescriptions(dir)));
            Assert.Contains("ROLLBACK\r\n--COMMIT", console);
        }

        [Fact]
        public void UnknownParameterTypeFailsWithExitCode8()
        {
            string dir = Tool.TempDir(), xml = Path.Combine(dir, "bad.xml");
            // Swapping the quoted type name in the saved XML gives the converter a parameter type
            // it does not know, which it reports with the nesting level before exiting with 8.
            File.WriteAllText(xml, File.ReadAllText(WriteDescriptions(dir)).Replace("\"DescriptionLicenseParameterNum\"", "\"DescriptionLicenseParameterDate\""));
            Assert.Equal(8, Tool.Run("WebTimeDescriptionObjectsToSQL.exe", out string console, "-r", xml, "-w", Path.Combine(dir, "out.sql")));
            Assert.Contains("** Error: Invalid DescriptionLicenseParamater aatribute: 'DescriptionLicenseParameterDate' at level 3", console);
        }

        [Fact]
        public void UnknownArgumentShowsUsageWithExitCode10()
        {
            // An unknown option makes the program print its usage text and exit with 10.
            Assert.Equal(10, Tool.Run("WebTimeDescriptionObjectsToSQL.exe", out string console, "-x"));
            Assert.Contains("-r <input xml-file>  : read WebTime Description Objects", console);
        }
    }
}
