/*
 * Holds a parsed REST request: the root resource name and optional identifier come from the path,
 * and the view period, include list, output type and custom parameters come from the query-string
 * keys t, i, f and p. Parse starts from the default organization and the caller's default view
 * period, and overwrites a field only when its key is present and non-empty. Every property except
 * TimeZoneInfo is set only by Parse; the HTTP handlers set the time zone afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Web;
using System.Collections.Specialized;
using LanvoTo.WebTime;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif {
	public class TransferQuery {

		#region Statics



		static readonly string ViewPeriodPrefix = "t";
		static readonly string IncludePrefix = "i";
		static readonly string TypePrefix = "f";
		static readonly string ParameterPrefix = "p";

		internal static TransferQuery Parse(string uri, string path, string queryString, ViewPeriod defaultViewPeriod) {
			TransferQuery query = new TransferQuery {
				Organization = OrganizationIdentifier.Default,
				ViewPeriod = defaultViewPeriod,
			};

			query.Uri = uri;
			query.Root = ParseRoot(path);
			query.Identifier = ParseIdentifier(path);

			NameValueCollection queryParams = HttpUtility.ParseQueryString(queryString);
			if (!string.IsNullOrEmpty(queryParams[TransferQuery.ViewPeriodPrefix])) {
				query.ViewPeriod = ParseViewPeriod(System.Uri.UnescapeDataString(queryParams[TransferQuery.ViewPeriodPrefix]));
			}
			if (!string.IsNullOrEmpty(queryParams[TransferQuery.IncludePrefix])) {
				// ParseQueryString decodes '+' to a space, and this puts the plus signs back, so
				// i=a+b arrives as "a b" and is stored as "a+b".
				query.Include = System.Uri.UnescapeDataString(queryParams[TransferQuery.IncludePrefix]).Replace(' ', '+');
			}
			if (!string.IsNullOrEmpty(queryParams[TransferQuery.TypePrefix])) {
				query.Type = System.Uri.UnescapeDataString(queryParams[TransferQuery.TypePrefix]);
			}
            if (!string.IsNullOrEmpty(queryParams[TransferQuery.ParameterPrefix]))
            {
                query.Parameters = ParseParameters(System.Uri.UnescapeDataString(queryParams[TransferQuery.ParameterPrefix]));
            }

            return query;

		}

        /// <summary>
        /// Expects "key=value" pairs separated by ';', e.g. "a=1;b=2" gives {a:1, b:2}. A pair
        /// without '=' (including the empty pair after a trailing ';') or a duplicate key throws
        /// and is reported as FormatException, and text after a second '=' is dropped, so "a=1=2"
        /// stores "1".
        /// </summary>
        private static Dictionary<string, string> ParseParameters(string str)
        {
            try
            {
                var parameters = new Dictionary<string, string>();

                var pairArray = str.Split(new char[] { ';' });
                foreach (var pair in pairArray)
                {
                    var keyValue = pair.Split(new[] { '=' });
                    parameters.Add(keyValue[0], keyValue[1]);
                }

                return parameters;
            }
            catch (Exception)
            {
                throw new FormatException("Bad format on Uri parameters (p=)");
            }
            
        }


        /// <summary>
        /// Takes the first segment after an optional leading slash: "/Items/42" and "Items/42" both
        /// give "Items", "Items" gives itself, and "/" gives an empty root; an empty path throws
        /// ArgumentException, which maps to 400.
        /// </summary>
        private static string ParseRoot(string str) {
            if (string.IsNullOrEmpty(str)) {
                throw new ArgumentException(Localization.GetText(Texts.InvalidUriRootPath));
            }

            int offset = 0;

            // Remove the first /
            if (str[0] == '/') {
                offset = 1;
            }

            // If we have a result Identifier, use the text before it, otherwise everything.
            int endOfRootPath = str.IndexOf('/', offset);
            if (endOfRootPath == -1) {
                return str.Substring(offset);
            }
            return str.Substring(offset, endOfRootPath - offset);
        }

        /// <summary>
        /// Takes the text after the last slash, unescaped: "Items/42" gives "42", "Items" gives
        /// null, and "Items/" gives an empty string, which HasIdentifier treats as no identifier.
        /// </summary>
        private static string ParseIdentifier(string str) {
            if (string.IsNullOrEmpty(str)) {
                throw new ArgumentException(Localization.GetText(Texts.InvalidResourceIdentifier));
            }

            // If we have a result Identifier, use the text after the last /, otherwise nothing.
            int startOfResultIdentifier = str.LastIndexOf('/');
            if (startOfResultIdentifier != -1) {
                return System.Uri.UnescapeDataString(str.Substring(startOfResultIdentifier + 1));
            }
            return null;
        }

        /// <summary>
        /// A '-' separates a start and an end date, either of which may be empty and so unbounded,
        /// e.g. "yyyyMMdd-" is open-ended; text without '-' must be a named period.
        /// </summary>
        private static ViewPeriod ParseViewPeriod(string str) {
            if (string.IsNullOrEmpty(str)) {
                return ViewPeriod.Now;
            }

            // Look for the separator in a view period range.
            int separatorIndex = str.IndexOf('-');
            if (separatorIndex == -1) {
                return ParseWellKnownPeriod(str);
            }
            return new ViewPeriod(ParseDate(str.Substring(0, separatorIndex)), ParseDate(str.Substring(separatorIndex + 1)));
        }

        private static DateTime? ParseDate(string str) {
            if (string.IsNullOrEmpty(str)) {
                return null;
            }

            // Try to parse date with or without a T (time) part.
            if (str.Contains("T")) {
                // An exact format in the invariant culture; any other shape throws
                // FormatException, which ExceptionTranslator maps to 500. The result carries no
                // time zone.
                return DateTime.ParseExact(str, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture);
            }
            return DateTime.ParseExact(str, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private static ViewPeriod ParseWellKnownPeriod(string period) {
            // Names are matched ignoring case; any other name throws ArgumentException, which maps
            // to 400.
            if (string.Compare(period, "now", true) == 0) {
                return ViewPeriod.Now;
            } else if (string.Compare(period, "untilnow", true) == 0) {
                return ViewPeriod.UntilNow;
            } else if (string.Compare(period, "nowuntilforever", true) == 0) {
                return ViewPeriod.NowUntilForever;
            }
            throw new ArgumentException(Localization.GetText(Texts.InvalidViewPeriodName, period));
        }

        #endregion

        #region Properties



		public bool HasIdentifier { get { return !string.IsNullOrEmpty(Identifier); } }
        #endregion
		#region Properties

		public OrganizationIdentifier Organization { get; private set; }
        public ViewPeriod ViewPeriod { get; private set; }
        public string Identifier { get; private set; }
        public string Root { get; private set; }
        public string Include { get; private set; }
        public string Uri { get; private set; }
        public string Type { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; } 

		/// <summary>
		/// The only property with a public setter; the HTTP handlers set it after parsing, from the
		/// TimeZone-Id header.
		/// </summary>
		public TimeZoneInfo TimeZoneInfo {get; set;}

		#endregion

	}
}
