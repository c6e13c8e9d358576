/*
 * Each GetRequest call builds a fresh HttpWebRequest from the current property values, so changes
 * to credentials, language, session provider or proxy take effect on the next request. The
 * constructors differ only in the credentials they store: the process default credentials, or a
 * cache offering Basic credentials for BaseUri. UpdateCredentials later swaps in a new cache of
 * the same kind.
 */
using System;
using System.Globalization;
using System.Net;

namespace LanvoTo.WebTime.Bocif.Client
{
    /// <summary>
    /// Builds the HTTP requests to the Bocif server: Basic (or default) credentials, the
    /// X-BocifAjax identification option, the X-BocifSession id, language and proxy settings.
    /// </summary>
    public abstract class HttpClientBase
    {
        /// <summary>
        /// Indexed by the numeric IdentificationType, so its value must be 0, 1 or 2; any other
        /// value makes GetRequest throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] identificationNames = { "Login", "EmployeeNumber", "Identification" };
        private ICredentials credentials;

        protected HttpClientBase(Uri baseUri, ICredentials credentials)
        {
            // Held long-polls must not use up the connections the REST requests need.
            if (ServicePointManager.DefaultConnectionLimit < 50)
                ServicePointManager.DefaultConnectionLimit = 50;
            BaseUri = baseUri;
            this.credentials = credentials;
            Language = CultureInfo.CurrentUICulture;
        }

        protected HttpClientBase(Uri baseUri) : this(baseUri, CredentialCache.DefaultCredentials) { }

        protected HttpClientBase(Uri baseUri, string username, string password)
            : this(baseUri, GetBasicCredentials(baseUri, username, password)) { }

        private static ICredentials GetBasicCredentials(Uri baseUri, string username, string password)
        {
            var cache = new CredentialCache();
            // The cache returns this credential only for the Basic scheme on URIs under baseUri.
            cache.Add(baseUri, "Basic", new NetworkCredential(username, password));
            return cache;
        }

        public Uri BaseUri { get; private set; }
        public ICredentials Credentials { get { return credentials; } }
        public IdentificationType IdentificationType { get; set; }
        public ISessionProvider SessionProvider { get; set; }
        public CultureInfo Language { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        public bool IsUsingDefaultCredentials
        {
            // This is a reference comparison: it is true only while the one-argument constructor's
            // credentials are kept, and false after UpdateCredentials.
            get { return credentials == CredentialCache.DefaultCredentials; }
        }

        public void UpdateCredentials(string username, string password)
        {
            credentials = GetBasicCredentials(BaseUri, username, password);
        }

        protected HttpWebRequest GetRequest(string method, Uri relativeUri)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(BaseUri, relativeUri));
            request.Method = method;
            request.Credentials = credentials;
            // Lets later requests under the same URI prefix send the Authorization header without
            // first waiting for a 401 challenge.
            request.PreAuthenticate = true;
            request.Accept = "application/xml";
            request.Headers["Accept-Encoding"] = "gzip, deflate";
            request.Headers["X-BocifAjax"] = "Identification=" + identificationNames[(int)IdentificationType];
            request.Headers["TimeZone-Id"] = TimeZoneInfo.Local.Id;
            if (Language != null && !String.IsNullOrEmpty(Language.Name))
                request.Headers["Accept-Language"] = Language.Name;

            // Read once into a local, so a concurrent change cannot null it between the check and
            // the use; a null provider or null id sends no session header.
            var sessionProvider = SessionProvider;
            var sessionId = sessionProvider != null ? sessionProvider.SessionId : null;
            if (sessionId != null)
                request.Headers["X-BocifSession"] = sessionId;

            if (UseProxy)
            {
                // Without a positive port, WebProxy parses ProxyAddress itself as the proxy URI.
                var proxy = ProxyPort > 0 ? new WebProxy(ProxyAddress, ProxyPort) : new WebProxy(ProxyAddress);
                if (!String.IsNullOrEmpty(ProxyUser))
                    proxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword);
                request.Proxy = proxy;
            }
            return request;
        }
    }
}
