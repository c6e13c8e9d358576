using System;
using System.Collections.Specialized;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Reads the parameters of a URL query string (ClickOnce activation URLs of 019 and 120).
    /// </summary>
    public static class QueryStringUtility
    {
        /// <summary>
        /// "?a=1&amp;b=x%20y" gives a=1, b="x y"; a missing name reads as null.
        /// </summary>
        public static NameValueCollection Parse(string query)
        {
            var result = new NameValueCollection();
            if (string.IsNullOrEmpty(query))
                return result;
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var name = i < 0 ? pair : pair.Substring(0, i);
                var value = i < 0 ? "" : pair.Substring(i + 1);
                result.Add(Uri.UnescapeDataString(name.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
            return result;
        }
    }
}
