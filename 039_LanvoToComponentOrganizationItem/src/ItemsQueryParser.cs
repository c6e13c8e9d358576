using System;
using System.Web;
namespace LanvoTo.Component.Organization.Items
{
    public class ItemsQueryParser
    {
        private string normalizedPath;

        public ItemsQueryParser(string prefix)
        {
            this.normalizedPath = NormalizePath(prefix);
        }

        public ItemsQuery Parse(Uri uri)
        {
            string path  = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);
                   // Only the length of the prefix path is used, so the request path's case does
                   // not matter and its start is not compared with the prefix. A path shorter than
                   // the prefix path makes Substring throw ArgumentOutOfRangeException.
                   path  = path.Substring(this.normalizedPath.Length);
            string query = uri.GetComponents(UriComponents.Query, UriFormat.Unescaped);

            return new ItemsQuery(
                    uri.ToString(),
                    path,
                    query
            );
        }

        private static string NormalizePath(string prefix)
        {
            prefix = prefix.ToLower();

            int index  = 0;

            if (prefix.StartsWith("http://"))
            {
                index = 7;
            }
            else if (prefix.StartsWith("https://"))
            {
                index = 8;
            }
            else
            {
                // Only http and https prefixes are accepted; anything else throws from the
                // constructor.
                throw new ArgumentException("Invalid scheme.");
            }

            index = prefix.IndexOf('/', index);

            if (index == -1)
            {
                throw new ArgumentException("Invalid path.");
            }

            return prefix.Substring(index + 1);
        }
    }
}
