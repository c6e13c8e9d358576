/*
 * Loads a log4net section, passes it through LogSettings.FromXml and back through ToXml, and
 * compares the outer XML as strings, so element order and attributes must survive unchanged.
 */
using System.Xml;
using TsMasterConfig;
using Xunit;

namespace Config.Tests
{
    // The logging page reads the log4net section of the configuration and writes it back as it found it.
    public class LogSettingsTests
    {
        static string RoundTrip(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return LogSettings.FromXml(document.DocumentElement).ToXml().OuterXml;
        }

        [Fact]
        public void LevelRangeFilterIsWrittenBackWithItsSettings()
        {
            const string xml = "<log4net><appender name=\"console\" type=\"log4net.Appender.ConsoleAppender\">" +
                "<filter type=\"log4net.Filter.LevelRangeFilter\"><levelMax value=\"FATAL\" /><levelMin value=\"WARN\" /></filter></appender>" +
                "<root><level value=\"INFO\" /><appender-ref ref=\"console\" /></root></log4net>";
            Assert.Equal(xml, RoundTrip(xml));
            // Adds acceptOnMatch="false" ahead of levelMax and checks that this setting is kept
            // too, in the same place.
            string rejecting = xml.Replace("<levelMax", "<acceptOnMatch value=\"false\" /><levelMax");
            Assert.Equal(rejecting, RoundTrip(rejecting));
        }
    }
}
