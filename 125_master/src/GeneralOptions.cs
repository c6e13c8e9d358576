/*
 * Holds the settings types that the master fills from its configuration file with XmlSerializer,
 * plus a helper that reads an assembly's file version. Hosts is the root: it carries ports,
 * database and logging settings, and one HostComponents entry per machine listing the component
 * files to load there. MakeCompleteFileNames must run after deserializing, so that program and
 * component file names carry the common directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Zalnebex.LanvoTo.Component;

namespace master
{
    internal static class VersionHelper
    {
        public static string GetAssemblyFileVersion(System.Type type)
        {
            try
            {
                // Any failure, such as an assembly with no file location, yields null instead of
                // an exception.
                return FileVersionInfo.GetVersionInfo(type.Assembly.Location).FileVersion;
            }
            catch { }
            return null;
        }
    }

    [Serializable]
    public struct GeneralOptions
    {
        public bool m_debug;
        public bool m_verbose;
        public byte[] m_authKey;

        public GeneralOptions(bool debug, bool verbose, byte[] authKey)
        {
            m_debug = debug;
            m_verbose = verbose;
            m_authKey = authKey;
        }
    }
    
    public class HostComponents 
    {
        public ExecutingHost m_host;

        // Components in different assemblies to be loaded in a specific order.
        public List<XMLComponent> m_component;
    }

    public class Hosts
    {
        public int m_tcpPort;
        /// <summary>
        /// XmlSerializer sets a field named like this to true only when the m_tcpPort element is
        /// present, so an absent port can be told apart from zero.
        /// </summary>
        [XmlIgnore]
        public bool m_tcpPortSpecified;
        public String m_httpPort;
        public String m_domainName;
        public String m_fullProgramName;

        public String m_databaseConnectionString;
	    public bool m_validateDatabase;
	    [XmlIgnore]
	    public bool m_validateDatabaseSpecified;

        public String m_commonDirectory;
        public Logging m_logging;

        public List<HostComponents> m_hostComponents;

        public void MakeCompleteFileNames()
        {
            if (String.IsNullOrEmpty(m_commonDirectory))
                return;

            // Path.Combine returns a rooted second path unchanged; "lib" with "a.dll" gives
            // "lib\a.dll".
            m_fullProgramName = Path.Combine(m_commonDirectory, m_fullProgramName);

            if (m_hostComponents == null)
                return;

            foreach (HostComponents host in m_hostComponents)
            {
                foreach (XMLComponent component in host.m_component)
                {
                    component.m_fileName = Path.Combine(m_commonDirectory, component.m_fileName);
                }
            }
        }
    }

    public class ExecutingHost
    {
        public String m_uri;
        public String m_user;
        public String m_password;
    }

    public class XMLComponent
    {
        public bool m_enabled;
        public String m_fileName;
        public LogObject.Level m_logLevel;
        public UInt64 m_logMask;
        public String m_parameters;
    }

    /// <summary>
    /// Class for holding log4net as a xml element
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Keeps the raw log4net element so its XML can be passed on unparsed.
        /// </summary>
        [XmlAnyElement("log4net")]
        public XmlElement log4net;
    }
}
