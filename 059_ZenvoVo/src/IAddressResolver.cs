/*
 * Contract for resolving relative URIs to remote objects, set up with a base URI, credentials and
 * a session provider, and resettable.
 */
using System;
using System.Runtime.Remoting;

using LanvoTo.WebTime.Bocif.Client;

namespace ZenvoVo
{
    public interface IAddressResolver
    {
        void SetBaseUri(Uri uri);
        void SetCredentials(string username, string password, string domain, bool integrated);
        void SetSessionProvider(ISessionProvider sessionProvider);
        void Reset();

        object GetObject(Type type, string relativeUri);
    }
}
