/*
 * Builds relative resource URIs and hands them, with any item, to the shared HttpClient for GET,
 * POST, PUT and DELETE. The non-generic base exposes a resource's name and client. The generic
 * class stores both and routes every request method through GetUri, which joins the name, matrix
 * parameters, an escaped identifier and a query of view period, query-context parameters and
 * include. The protected overloads taking an OrganizationIdentifier are the ones the service
 * clients call, and their oid is not placed in the URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvoTo.WebTime.Bocif.Client
{
    /// <summary>
    /// Lets code hold clients of different item types and still read each one's resource name and
    /// HttpClient.
    /// </summary>
    public abstract class ResourceClient
    {
        public abstract string Name { get; }
        public abstract HttpClient Client { get; }
        protected ResourceClient() { }
    }

    /// <summary>
    /// T is the body type: single-item reads ask the client for T and collection reads for T[].
    /// </summary>
    public abstract class ResourceClient<T>  : ResourceClient where T : class
    {
        /// <summary>
        /// Both fields are set only by the constructor; name begins every URI that GetUri builds.
        /// </summary>
        private HttpClient client;
        private string name;

        protected ResourceClient(HttpClient client, string name)
        {
            this.client = client;
            this.name = name;
        }

        public override HttpClient Client
        {
            get { return client; }
        }

        public override string Name
        {
            get { return name; }
        }

        #region Expected Methods
        #region Methods
        /// <summary>
        /// The public overloads differ only in which GetUri arguments they supply; each omitted one
        /// is null, which leaves that part out of the URI.
        /// </summary>
        public T Get(string identifier)
        {
            return client.Get<T>(GetUri(identifier, null, null, null, null));
        }

        public T Get(string identifier, ViewPeriod viewPeriod)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, null, null, null));
        }

        public T Get(string identifier, string include)
        {
            return client.Get<T>(GetUri(identifier, null, include, null, null));
        }

        public T Get(string identifier, ViewPeriod viewPeriod, string include)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, include, null, null));
        }

        public T Get(string identifier, ViewPeriod viewPeriod, string include, Dictionary<string, string> parameters)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, include, parameters, null));
        }

        public T Get(string identifier, ViewPeriod viewPeriod, string include, Dictionary<string, string> parameters, Dictionary<string, string> queryContextParameters)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, include, parameters, queryContextParameters));
        }

        /// <summary>
        /// GetAll passes no identifier, so the request targets the collection and is read as T[].
        /// </summary>
        public T[] GetAll()
        {
            return client.Get<T[]>(GetUri(null, null, null, null, null));
        }

        public T[] GetAll(ViewPeriod viewPeriod)
        {
            return client.Get<T[]>(GetUri(null, viewPeriod, null, null, null));
        }

        public T[] GetAll(string include)
        {
            return client.Get<T[]>(GetUri(null, null, include, null, null));
        }

        public T[] GetAll(ViewPeriod viewPeriod, string include)
        {
            return client.Get<T[]>(GetUri(null, viewPeriod, include, null, null));
        }

        public T[] GetAll(ViewPeriod viewPeriod, string include, Dictionary<string, string> parameters)
        {
            return client.Get<T[]>(GetUri(null, viewPeriod, include, parameters, null));
        }

        public T[] GetAll(ViewPeriod viewPeriod, string include, Dictionary<string, string> parameters, Dictionary<string, string> queryContextParameters)
        {
            return client.Get<T[]>(GetUri(null, viewPeriod, include, parameters, queryContextParameters));
        }

        /// <summary>
        /// Create always posts to the collection URI; no identifier is part of it.
        /// </summary>
        public void Create(T item)
        {
            client.Post(GetUri(null, null, null, null, null), item);
        }

        public void Create(T item, ViewPeriod viewPeriod)
        {
            client.Post(GetUri(null, viewPeriod, null, null, null), item);
        }

        public void Create(T item, ViewPeriod viewPeriod, Dictionary<string, string> parameters)
        {
            client.Post(GetUri(null, viewPeriod, null, parameters, null), item);
        }

        public void Create(T item, ViewPeriod viewPeriod, Dictionary<string, string> parameters, Dictionary<string, string> queryContextParameters)
        {
            client.Post(GetUri(null, viewPeriod, null, parameters, queryContextParameters), item);
        }

        /// <summary>
        /// Update and Delete address one item by identifier; a null or empty identifier falls back
        /// to the collection URI.
        /// </summary>
        public void Update(T item, string identifier)
        { 
            client.Put(GetUri(identifier, null, null, null, null), item);
        }

        public void Update(T item, string identifier, ViewPeriod viewPeriod)
        {
            client.Put(GetUri(identifier, viewPeriod, null, null, null), item);
        }

        public void Update(T item, string identifier, ViewPeriod viewPeriod, Dictionary<string, string> parameters)
        {
            client.Put(GetUri(identifier, viewPeriod, null, parameters, null), item);
        }

        public void Update(T item, string identifier, ViewPeriod viewPeriod, Dictionary<string, string> parameters, Dictionary<string, string> queryContextParameters)
        {
            client.Put(GetUri(identifier, viewPeriod, null, parameters, queryContextParameters), item);
        }

        public void Delete(string identifier)
        {
            client.Delete(GetUri(identifier, null, null, null, null));
        }

        public void Delete(string identifier, ViewPeriod viewPeriod)
        {
            client.Delete(GetUri(identifier, viewPeriod, null, null, null));
        }

        public void Delete(string identifier, ViewPeriod viewPeriod, Dictionary<string, string> parameters)
        {
            client.Delete(GetUri(identifier, viewPeriod, null, parameters, null));
        }

        public void Delete(string identifier, ViewPeriod viewPeriod, Dictionary<string, string> parameters, Dictionary<string, string> queryContextParameters)
        {
            client.Delete(GetUri(identifier, viewPeriod, null, parameters, queryContextParameters));
        }
        #endregion
        #endregion

        #region Helpers
        /// <summary>
        /// Turns zero or one identifier into a path value: null or empty input gives null, which
        /// callers treat as the whole collection, and two or more throw.
        /// </summary>
        protected string GetIdentifierString(Identifier[] identifiers)
        {
            if (identifiers == null || identifiers.Length == 0)
                return null;

            if (identifiers.Length > 1)
                throw new NotImplementedException("Multiple identifiers not yet implemented.");

            return GetIdentifierString(identifiers[0]);
        }

        /// <summary>
        /// Only local identifiers are accepted: a non-empty Source throws, otherwise Value is
        /// returned unescaped because GetUri escapes it. A null identifier fails on the Source
        /// read.
        /// </summary>
        protected string GetIdentifierString(Identifier identifier)
        {
            if (!String.IsNullOrEmpty(identifier.Source))
                throw new NotImplementedException("External identifiers not yet implemented.");

            return identifier.Value;
        }

        /// <summary>
        /// These oid overloads keep the service signatures; oid is accepted but the URI is built
        /// only from the other arguments.
        /// </summary>
        protected T[] Get(OrganizationIdentifier oid, ViewPeriod viewPeriod, string include)
        {
            return client.Get<T[]>(GetUri(null, viewPeriod, include, null, null));
        }

        protected T Get(OrganizationIdentifier oid, ViewPeriod viewPeriod, string include, string identifier)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, include, null, null));
        }

        protected T Get(OrganizationIdentifier oid, ViewPeriod viewPeriod, string include, string identifier, Dictionary<string, string> parameters)
        {
            return client.Get<T>(GetUri(identifier, viewPeriod, include, parameters, null));
        }

        protected void Put(OrganizationIdentifier oid, T item, ViewPeriod period, string identifier)
        {
            client.Put(GetUri(identifier, period, null, null, null), item);
        }

        protected void Post(OrganizationIdentifier oid, T item, ViewPeriod period)
        {
            client.Post(GetUri(null, period, null, null, null), item);
        }

        protected void Delete(OrganizationIdentifier oid, ViewPeriod period, string identifier)
        {
            client.Delete(GetUri(identifier, period, null, null, null));
        }
        #endregion


        /// <summary>
        /// Produces name[;k=v...][/id][?t=period][&amp;p=k=v;...][&amp;i=include]. Example: name
        /// "employee", parameters {writeToEventLog: true}, identifier "5", period now and include
        /// "group" give employee;writeToEventLog=true/5?t=now&amp;i=group.
        /// </summary>
        private Uri GetUri(string identifier, ViewPeriod period, string include, Dictionary<string,string> parameters, Dictionary<string,string> queryContextParameters)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(name);

            if (parameters != null && parameters.Count > 0)
            {
                foreach (var p in parameters)
                {
                    // Matrix parameters come straight after the name and before the identifier;
                    // neither key nor value is escaped.
                    sb.Append(String.Format(";{0}={1}", p.Key, p.Value));
                }
            }

            if (!String.IsNullOrEmpty(identifier))
            {
                sb.Append("/");
                // Only the identifier is escaped here, so "a/b" becomes a%2Fb and stays one path
                // segment.
                sb.Append(Uri.EscapeDataString(identifier));
            }

            {
                // The object cast makes this a reference null check, whatever operators ViewPeriod
                // defines.
                bool viewPeriod = !((object)period == null);
                bool includeExists = !String.IsNullOrEmpty(include);
                bool queryContextExists = queryContextParameters != null ? queryContextParameters.Any() : false;

                // The "?" is written only when at least one query part exists, so a bare name/id
                // URI has no trailing separator.
                if (viewPeriod || includeExists || queryContextExists)
                {
                    sb.Append("?");

                    if (viewPeriod)
                    {
                        sb.Append("t=");
                        sb.Append(GetViewPeriodString(period));
                    }

                    if (queryContextExists)
                    {
                        // Each later part adds "&" only when an earlier part was written, and the
                        // order is always t, then p, then i.
                        if (viewPeriod)
                            sb.Append("&");

                        sb.Append("p="); 

                        foreach(var p in queryContextParameters)
                        {
                            // All query-context pairs share one p value, separated by ";", with
                            // keys and values unescaped.
                            sb.Append(p.Key + "=" + p.Value + ";");
                        }

                        // Drops the trailing ";" left by the loop, e.g. {a:1, b:2} gives
                        // p=a=1;b=2; Any() was true, so at least one ";" exists.
                        sb.Remove(sb.Length-1, 1);
                    }

                    if (includeExists)
                    { 
                        if (queryContextExists || viewPeriod)
                            sb.Append("&");

                        sb.Append("i=");
                        sb.Append(Uri.EscapeDataString(include));
                    }
                }

                // The result is relative and has no leading slash, so the HttpClient decides the
                // base it is resolved against.
                return new Uri(sb.ToString(), UriKind.Relative);
            }
        }

        /// <summary>
        /// Maps a view period to its t value, testing the named forms first: now, untilnow for an
        /// open start ending now, nowuntilforever for a start of now with an open end; anything
        /// else becomes start-end.
        /// </summary>
        private string GetViewPeriodString(ViewPeriod viewPeriod)
        {
            if (viewPeriod.IsNow)
                return "now";

            if( viewPeriod.NullableStart == null && viewPeriod.EndIsNow )
                return "untilnow";

            if (viewPeriod.StartIsNow && viewPeriod.NullableEnd == null)
                    return "nowuntilforever";

            // Either end may be empty, e.g. a start of 2011-03-28 at midnight with no end gives
            // "20110328-", and 2011-03-28 08:30 to 2011-04-01 gives "20110328T083000-20110401".
            return ConvertDateTime(viewPeriod.NullableStart) + "-" + ConvertDateTime(viewPeriod.NullableEnd);
        }

        private string ConvertDateTime(DateTime? dt)
        {
            if (dt == null)
                return String.Empty;

            // Midnight values are shortened to the date alone; any other time keeps hours, minutes
            // and seconds, and fractions of a second are dropped.
            if (dt.Value.TimeOfDay == TimeSpan.Zero)
                return dt.Value.ToString("yyyyMMdd");

            return dt.Value.ToString("yyyyMMddTHHmmss");
        }
    }
}
