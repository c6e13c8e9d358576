/*
 * Runs DateSetTest's Main by reflection with console output captured in a StringWriter and the
 * current culture set to invariant, so dates print as MM/dd/yyyy, and then checks selected lines.
 * The finally block restores the console writer and the culture even if Main throws, because both
 * are process-wide and would otherwise carry into other tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DateSet.Tests
{
    public class ProgramTests
    {
        /// <summary>DateSetTest.exe's Main declares the holidays, then prints the half-month periods of 2008.</summary>
        [Fact]
        public void DateSetTest_PrintsItsPeriods()
        {
            MethodInfo main = Assembly.Load("DateSetTest").GetType("DateSetTest.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter console = Console.Out;
            CultureInfo culture = CultureInfo.CurrentCulture;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetOut(output);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                main.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
                CultureInfo.CurrentCulture = culture;
            }
            // Splitting on '\n' and trimming '\r' accepts both line-ending styles.
            string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Equal("<<<< No name - 1 >>>>", lines[0]);
            Assert.Equal(4, lines.Count(l => l.StartsWith("CalcPeriod: ")));
            Assert.Contains("0 01/01/2008 00:00:00--01/16/2008 00:00:00", lines);
            Assert.Contains("23 12/16/2008 00:00:00--01/01/2009 00:00:00", lines);
            Assert.Contains("0 01/15/2008 00:00:00--01/16/2008 00:00:00", lines);
        }
    }
}
