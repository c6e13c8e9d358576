/*
 * Defines the XML shape of the master configuration. XmlSerializer maps each public field to the
 * element named in its attribute, nests host entries with their component lists, and keeps the
 * logging section as a raw element. ConfigurationState reads and writes the whole tree through
 * MasterConfigHelper.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TsMasterConfig
{
    [XmlRoot("Hosts")]
    public class MasterConfigHelper
    {
        [XmlElement("m_tcpPort")]
        public int Port;
        /// <summary>
        /// XmlSerializer treats a public bool named after a field plus Specified as that field's
        /// presence flag. It sets the flag to true on read when the element exists, and omits the
        /// element on write when the flag is false. XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [XmlIgnore()]
        public bool PortSpecified;
        [XmlElement("m_httpPort")]
        public string HttpPort;
        [XmlElement("m_fullProgramName")]
        public string ProgramName;
        [XmlElement("m_commonDirectory")]
        public string CommonDirectory;
        [XmlElement("m_databaseConnectionString")]
        public string ConnectionString;
        [XmlElement("m_validateDatabase")]
        public bool ValidateDatabase;
        [XmlIgnore()]
        public bool ValidateDatabaseSpecified;
        [XmlElement("m_domainName")]
        public string DomainName;
        [XmlElement("m_mailSettings")]
        public MailSettings MailSettings;
        [XmlElement("m_logoSettings")]
        public LogoSettings LogoSettings;
        [XmlElement("m_logging")]
        public LoggingHelper Logging;
        [XmlArray("m_hostComponents")]
        [XmlArrayItem("HostComponents")]
        public List<HostComponentHelper> Hosts = new List<HostComponentHelper>();    
    }

    public class LoggingHelper
    {
        /// <summary>
        /// Holds the matching element unparsed, so its content round-trips through this class
        /// without being mapped to fields.
        /// </summary>
        [XmlAnyElement("log4net")]
        public System.Xml.XmlElement log4net;
    }

    public class HostComponentHelper
    {
        [XmlElement("m_host")]
        public HostConfigHelper Host;
        [XmlArray("m_component")]
        [XmlArrayItem("XMLComponent")]
        public List<ComponentConfigHelper> Components = new List<ComponentConfigHelper>();
    }
}
