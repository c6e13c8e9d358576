/*
 * Declares the import callback signature, six log levels from None (0) to Debug (5), and the
 * hosts-updated handler.
 */
using System;

namespace TsMasterConfig
{
    public delegate void Importer(BocifClient client, Object importObject);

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
}
