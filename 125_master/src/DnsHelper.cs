/*
 * Decides whether a host name means this machine by checking for "localhost", then the local host
 * name, then any resolved loopback address.
 */
using System;
using System.Net;

namespace master
{
    class DnsHelper
    {
        public static bool IsLocalHost(String hostname)
        {
            if(hostname.ToLower() == "localhost")
                return true;

            if(hostname.ToLower() == Dns.GetHostName().ToLower())
                return true;

            // Resolving a name that does not exist throws here.
            IPAddress[] addresses = Dns.GetHostAddresses(hostname);
            foreach( IPAddress addr in addresses )
                if ( IPAddress.IsLoopback(addr) )
                    return true;

            return false;
        }
    }
}
