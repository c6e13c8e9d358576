using System;
using System.Web;
using PRITANEX.Localization;
using LanvoTo.WebTime;

namespace LanvoTo.WebTime.Bocif {
	public class TransferQueryFactory {
		
		#region Instances

		public TransferQueryFactory(string prefix) {
			if (string.IsNullOrEmpty(prefix)) {
				throw new ArgumentNullException("prefix");
			}

			this.normalizedPath = NormalizePath(prefix);
		}

		private static string NormalizePath(string prefix) {
			prefix = prefix.ToLower();
			int offset = 0;
			if (prefix.StartsWith("http://")) {
				offset = 7;
			} else if (prefix.StartsWith("https://")) {
				offset = 8;
			} else {
				throw new ArgumentException(Localization.GetText(Texts.InvalidUriScheme));
			}
			int authorityEnd = prefix.IndexOf('/', offset);
			if (authorityEnd == -1) {
				throw new ArgumentException(Localization.GetText(Texts.InvalidUriPath));
			}
			return prefix.Substring(authorityEnd + 1);
		}

		#endregion
		#region Methods

		public TransferQuery Parse(Uri uri, ViewPeriod defaultViewPeriod) {
			// The path is kept escaped here, so TransferQuery can split on real slashes before it
			// unescapes the identifier.
			string path = uri.GetComponents(UriComponents.Path, UriFormat.UriEscaped);
			if (path.Length > normalizedPath.Length) {
				path = path.Substring(normalizedPath.Length);
			} else {
				path = string.Empty;
			}

			string queryString = uri.GetComponents(UriComponents.Query, UriFormat.UriEscaped);

			return TransferQuery.Parse(uri.ToString(), path, queryString, defaultViewPeriod);
		}

		#endregion
		#region Instance Variables

		private string normalizedPath;

		#endregion
	}
}
