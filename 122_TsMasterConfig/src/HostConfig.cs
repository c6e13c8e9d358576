using System;

namespace TsMasterConfig
{
    public enum HostChange
    {
        Add,
        Remove,
        Updated
    }

    public delegate void Importer(BocifClient client, Object importObject);

    /// <summary>
    /// Levels run from None up to Debug in rising order of detail, so comparing their numeric
    /// values orders them by verbosity.
    /// </summary>
    public enum LogLevel
    {
        None,
        Fatal,
        Error,
        Warn,
        Info,
        Debug
    }

    public delegate void HostsUpdatedEventHandler(object sender, HostsUpdatedEventArgs args);
    /// <summary>
    /// Builds a config node from an XML element when the settings are read.
    /// </summary>
    public delegate XmlConfigNode XmlConfigNodeFactory(System.Xml.XmlElement node);
}
