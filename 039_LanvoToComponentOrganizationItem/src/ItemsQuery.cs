/*
 * Splits a request's query string into lower-cased interface, method and action values, and keeps
 * the uri and path that the caller passes in beside them. All five values are set once in the
 * constructor and are exposed read-only.
 */
using System;
using System.Web;

namespace LanvoTo.Component.Organization.Items
{
    public class ItemsQuery
    {
        /// <summary>
        /// Single-letter query keys: "?i=Orders&amp;m=Get" gives InterfaceName "orders",
        /// InterfaceMethod "get" and a null InterfaceAction.
        /// </summary>
        private static readonly string InterfacePrefix = "i";
        private static readonly string MethodPrefix = "m";
        private static readonly string ActionPrefix = "a";

        private string uri;
        private string itemsUri;

        private string interfaceName;
        private string method;
        private string action;

        public ItemsQuery(string uri, string path, string queryString)
        {
            this.uri = uri;
            this.itemsUri = path;

            // ParseQueryString URL-decodes each pair and returns null for a key that is absent.
            var queryCollection = HttpUtility.ParseQueryString(queryString);

            // A missing or empty key leaves the field null, never an empty string.
            if (!string.IsNullOrEmpty(queryCollection[InterfacePrefix]))
                interfaceName = queryCollection[InterfacePrefix].ToLower();

            if (!string.IsNullOrEmpty(queryCollection[MethodPrefix]))
                method = queryCollection[MethodPrefix].ToLower();
            
            if (!string.IsNullOrEmpty(queryCollection[ActionPrefix]))
                action = queryCollection[ActionPrefix].ToLower();
        }

        public string Uri
        {
            get { return uri; }
        }

        public string ItemsUri
        {
            get { return itemsUri; }
        }

        public string InterfaceName
        {
            get { return interfaceName; }
        }

        public string InterfaceMethod
        {
            get { return method; }
        }

        public string InterfaceAction
        {
            get { return action; }
        }
    }
}
