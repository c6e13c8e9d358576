/*
 * Plain data classes that an XML serializer reads and writes, with each field mapped to an element
 * whose name has an "m_" prefix and differs from the C# field name. Because the serializer matches
 * on element names, a C# field can be renamed without changing the XML. Changing an element string
 * stops existing files from filling that field. MailSettings and LogoSettings also provide Default
 * properties that callers can use when no stored settings exist.
 */
using System;
using System.Linq;
using System.Xml;

namespace TsMasterConfig
{
    public class HostConfigHelper
    {
        /// <summary>
        /// The XML holds "m_uri" while the field is Hostname, so only this attribute string ties
        /// the two together.
        /// </summary>
        [System.Xml.Serialization.XmlElement("m_uri")]
        public string Hostname;

        [System.Xml.Serialization.XmlElement("m_user")]
        public string User;

        [System.Xml.Serialization.XmlElement("m_password")]
        public string Password;
    }
    public class ComponentConfigHelper
    {
        [System.Xml.Serialization.XmlElement("m_enabled")]
        public bool Enabled;

        [System.Xml.Serialization.XmlElement("m_fileName")]
        public string Filename;

        [System.Xml.Serialization.XmlElement("m_logLevel")]
        public string LogLevel;

        /// <summary>
        /// Being UInt64, the element text must parse as an unsigned 64-bit integer, so a negative
        /// or non-numeric value fails deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlElement("m_logMask")]
        public UInt64 LogMask;

        [System.Xml.Serialization.XmlElement("m_parameters")]
        public string Parameters;

    }
    public class MailSettings
    {
        [System.Xml.Serialization.XmlElement("m_from")]
        public string From;

        [System.Xml.Serialization.XmlElement("m_smtpServer")]
        public string SmtpServer;

        [System.Xml.Serialization.XmlElement("m_accountLogin")]
        public string AccountLogin;

        [System.Xml.Serialization.XmlElement("m_accountPassword")]
        public string AccountPassword;

        [System.Xml.Serialization.XmlElement("m_port")]
        public int Port;

        [System.Xml.Serialization.XmlElement("m_enableSsl")]
        public bool EnableSsl;

        /// <summary>
        /// Each read builds a new object, so a caller that edits the returned settings does not
        /// change what later reads of Default return.
        /// </summary>
        public static MailSettings Default
        {
            get
            {

                return new MailSettings() {
                    AccountLogin="Login",
                    AccountPassword="Password",
                    EnableSsl= false,
                    From="from@yourmailserver.com",
                    Port=80,
                    SmtpServer="mail.yourmailserver.com"
                };
            }
        }
    }
    public class LogoSettings
    {
        [System.Xml.Serialization.XmlElement("m_useCustomLogo")]
        public bool UseCustomLogo;

        /// <summary>
        /// ComponentConfigHelper also uses "m_fileName", which causes no clash because the two are
        /// separate types.
        /// </summary>
        [System.Xml.Serialization.XmlElement("m_fileName")]
        public string FileName;

        public static LogoSettings Default
        {
            get
            {
                // The defaults turn off the custom logo and leave the file name empty.
                return new LogoSettings()
                {
                    FileName= "",
                    UseCustomLogo= false
                };
            }
        }
    }
}
