/*
 * Connects the client to an item server in two ways. RemotingUriResolver asks a remote resolver
 * object for each component's address and returns a Remoting proxy for it. RestUriResolver hands
 * out RemotingProxy objects that turn each interface call into an HTTP POST. HttpClient builds the
 * query from the interface, method and action names, gzips the XML body, attaches credentials and
 * a session header, and maps 401 and 500 responses to its own exceptions. Both resolvers need
 * SetBaseUri first, and RestUriResolver then needs SetCredentials before any proxy can send.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using PRITANEX.Shared.Items;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;

namespace ZenvoVo
{
	public class RemotingUriResolver : IAddressResolver
	{
		private LanvoTo.Bocif.IComponentUriResolver resolver;
        private Uri resolverUri;

        public void SetBaseUri(Uri uri)
        {
            // The resolver path is resolved as a relative reference, so it replaces the last path
            // segment of a base URI that lacks a trailing slash.
            resolverUri = new Uri(uri, "LanvoTo.zalnebex.se/ComponentUriResolver");
        }

		public void SetCredentials(string username, string password, string domain, bool integrated)
		{
		}

        public void SetSessionProvider(LanvoTo.WebTime.Bocif.Client.ISessionProvider provider)
        {
        }

		private string GetUri(string relativeUri)
		{
			// The resolver proxy is created once under the lock and then reused. Reset clears it,
			// so the next lookup creates a new one.
			lock (this)
			{
				if (resolver == null)
				{
					resolver = (LanvoTo.Bocif.IComponentUriResolver)Activator.GetObject(
						typeof(LanvoTo.Bocif.IComponentUriResolver), resolverUri.ToString());
				}
			}
			return resolver.GetUri(relativeUri);
		}

		public object GetObject(Type type, string relativeUri)
		{
			return Activator.GetObject(type, GetUri(relativeUri));
		}

        public void Reset()
        {
            lock (this)
            {
                resolver = null;
            }
        }
	}

	public class RestUriResolver : IAddressResolver
	{
        private Uri baseUri;
        private HttpClient client;
        private LanvoTo.WebTime.Bocif.Client.ISessionProvider sessionProvider;

        public void SetBaseUri(Uri uri)
        {
            baseUri = new Uri(uri, "items/");
        }

        /// <summary>
        /// SetBaseUri must be called first, because the client copies baseUri when it is built.
        /// Each call replaces the client and reapplies the stored session provider to it.
        /// </summary>
        public void SetCredentials(string username, string password, string domain, bool integrated)
        {
            if (integrated)
            {
                client = new HttpClient(baseUri);
            }
            else
            {
                client = new HttpClient(baseUri, username, password);
            }

            client.SessionProvider = sessionProvider;
        }

        public void SetSessionProvider(LanvoTo.WebTime.Bocif.Client.ISessionProvider provider)
        {
            sessionProvider = provider;
            // The provider may be set before or after the client exists, and both orders end with
            // the client holding it.
            if (client != null)
            {
                client.SessionProvider = provider;
            }
        }

        public void Reset()
        {
            client = null;
        }

        /// <summary>
        /// No network work happens here. Each call creates a new proxy that shares the current
        /// client, so SetCredentials must run again after Reset.
        /// </summary>
        public object GetObject(Type type, string relativeUri)
        {
			return new RemotingProxy(client, relativeUri);
        }
    }

	public class RemotingProxy : IMenu, IItemDescription, IItem
	{
		private HttpClient client;
		private string uri;

		public RemotingProxy(HttpClient client, string uri)
		{
			this.client = client;
			this.uri = uri;
		}

		/// <summary>
		/// Each method posts to the same relative uri and selects the server operation through the
		/// i and m query values. A null body sends nothing, and an object result type reads nothing
		/// and yields null.
		/// </summary>
		public List<MenuEntry> GetMenu()
		{
			return client.Post<object, List<MenuEntry>>(uri, "imenu", "getmenu", null, null);
		}

		public ItemDescription GetItemDescription()
		{
			return client.Post<object, ItemDescription>(uri, "iitemdescription", "getitemdescription", null, null);
		}

		public List<Item> GetItems()
		{
			return client.Post<object, List<Item>>(uri, "iitem", "getitems", null, null);
		}

		public List<Item> GetItems(PredicateItem predicate)
		{
			return client.Post<PredicateItem, List<Item>>(uri, "iitem", "getitemswithpredicate", null, predicate);
		}

		public List<List<Item>> GetItems(List<PredicateItem> predicateList)
		{
			return client.Post<List<PredicateItem>, List<List<Item>>>(
				uri, "iitem", "getitemswithpredicatelist", null, predicateList);
		}

		public int GetItemsCount()
		{
			return client.Post<object, int>(uri, "iitem", "getitemscount", null, null);
		}

		public int GetItemsCount(PredicateItem predicate)
		{
			return client.Post<PredicateItem, int>(uri, "iitem", "getitemscountwithpredicate", null, predicate);
		}

		public List<int> GetItemsCount(List<PredicateItem> predicateList)
		{
			return client.Post<List<PredicateItem>, List<int>>(
				uri, "iitem", "getitemscountwithpredicatelist", null, predicateList);
		}

		public string DoStuff(string actionCmdKey, PredicateItem predicateItem)
		{
			return client.Post<PredicateItem, string>(uri, "iitem", "dostuff", actionCmdKey, predicateItem);
		}

		public TSIdent Add(Item item)
		{
			return client.Post<Item, TSIdent>(uri, "iitem", "add", null, item);
		}

		public Item New()
		{
            return client.Post<object, Item>(uri, "iitem", "new", null, null);
		}

		public Item NewCopy(PredicateItem predicateItem)
		{
			return client.Post<PredicateItem, Item>(uri, "iitem", "newcopy", null, predicateItem);
		}

		public byte[] Print(PredicateItem predicateItem)
		{
			return client.Post<PredicateItem, byte[]>(uri, "iitem", "print", null, predicateItem);
		}

		public void Update(Item item)
		{
			client.Post<Item, object>(uri, "iitem", "update", null, item);
		}

		public void Delete(Item item)
		{
			client.Post<Item, object>(uri, "iitem", "delete", null, item);
		}
	}

	public class HttpClient
	{
		private static string defaultContentEncoding = "gzip";
		private ICredentials credentials;
		private Uri baseUri;
		private ItemSerializer serializer;
		private TimeSpan timeout;
		private System.Globalization.CultureInfo language;

		private static ICredentials GetBasicCredentials(Uri baseUri, string username, string password)
		{
			CredentialCache credentials = new CredentialCache();
			// The cache offers the basic credential only for URIs under baseUri.
			credentials.Add(baseUri, "basic", new NetworkCredential(username, password));
			return credentials;
		}

		private HttpClient(Uri baseUri, ICredentials credentials)
		{
			// ServicePointManager settings are process-wide, so each HttpClient construction
			// resets the connection limit and the certificate callback for all web requests in the
			// process.
			ServicePointManager.DefaultConnectionLimit = 50;
			this.baseUri = baseUri;
			this.credentials = credentials;
			this.serializer = new ItemSerializer();
			// Request converts 32.9 minutes to 1,974,000 ms, which fits the int that
			// HttpWebRequest.Timeout takes.
			timeout = TimeSpan.FromMinutes(32.9);
			// The UI culture is captured once, so later culture changes do not reach this client's
			// Accept-Language header.
			language = System.Globalization.CultureInfo.CurrentUICulture;
			DisableServerCertificateValidation();
		}

		public HttpClient(Uri baseUri) : this(baseUri, CredentialCache.DefaultCredentials)
		{
		}

		public HttpClient(Uri baseUri, string username, string password) :
			this(baseUri, GetBasicCredentials(baseUri, username, password))
		{
		}

		private static void DisableServerCertificateValidation()
		{
			try
			{
				ServicePointManager.ServerCertificateValidationCallback =
					delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
					{
						// The callback accepts a certificate only when the platform found no
						// policy errors. A failure to set the callback is ignored.
						return sslPolicyErrors == SslPolicyErrors.None;
					};
			}
			catch
			{
			}
		}

		public LanvoTo.WebTime.Bocif.Client.ISessionProvider SessionProvider { get; set; }

		public TResult Post<T, TResult>(string relativeUri, string interfaceName, string methodName, string actionName, T item)
		{
			StringBuilder sb = new StringBuilder();
			if (!string.IsNullOrEmpty(interfaceName))
			{
				sb.Append("i=" + Uri.EscapeUriString(interfaceName));
			}
			if (!string.IsNullOrEmpty(methodName))
			{
				// Example: interface iitem, method getitems and no action give ?i=iitem&m=getitems
				// after the relative uri.
				sb.Append((sb.Length > 0 ? "&" : string.Empty) + "m=" + Uri.EscapeUriString(methodName));
			}
			if (!string.IsNullOrEmpty(actionName))
			{
				sb.Append((sb.Length > 0 ? "&" : string.Empty) + "a=" + Uri.EscapeUriString(actionName));
			}
			Uri uri = new Uri(
				relativeUri + (sb.Length > 0 ? "?" + sb.ToString() : string.Empty),
				UriKind.Relative);
			return Request<TResult>("POST", uri, defaultContentEncoding,
				delegate(Stream s)
				{
					// Serialize disposes the request stream on every path that returns, so the
					// body is complete before GetResponse is called.
					serializer.Serialize<T>(item, s, Encoding.UTF8, defaultContentEncoding);
				},
				delegate(Stream s, string e)
				{
					// The response's Content-Encoding header, not the requested encoding, selects
					// the decompression.
					return serializer.Deserialize<TResult>(s, e, false);
				});
		}

		private T Request<T>(string method, Uri relativeUri, string contentEncoding, Action<Stream> requestWriter, Func<Stream, string, T> responseReader)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(baseUri, relativeUri));
			request.Credentials = credentials;
			request.PreAuthenticate = true;
			request.Timeout = (int)timeout.TotalMilliseconds;
			request.Method = method;
			request.Accept = "application/xml";
			request.Headers["Accept-Encoding"] = defaultContentEncoding;
			request.Headers["Accept-Language"] = language.Name;
			if (!string.IsNullOrEmpty(contentEncoding))
			{
				request.Headers["Content-Encoding"] = contentEncoding;
			}
			SetSessionId(request);
			if (requestWriter != null)
			{
				// The writer runs before the try block, so failures while sending the body are not
				// mapped by the handler below.
				requestWriter(request.GetRequestStream());
			}
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					if (responseReader != null)
					{
						return responseReader(response.GetResponseStream(), response.Headers["Content-Encoding"]);
					}
					return default(T);
				}
			}
			catch (WebException we)
			{
				HttpWebResponse hwr = we.Response as HttpWebResponse;
				if (hwr != null)
				{
					// A 401 becomes InvalidCredentialException, and a 500 becomes
					// ItemServerException when its body parses as a TSException. Any other status,
					// an unparsable 500 body or a failure with no response rethrows the original
					// WebException.
					switch (hwr.StatusCode)
					{
						case HttpStatusCode.Unauthorized:
							throw new InvalidCredentialException(we.Message);

						case HttpStatusCode.InternalServerError:
							TSException tse = null;
							try
							{
								tse = serializer.Deserialize<TSException>(
									hwr.GetResponseStream(),
									hwr.Headers["Content-Encoding"],
									false);
							}
							catch
							{
							}
							if (tse != null)
							{
								throw new ItemServerException(tse.ToString());
							}
							break;
					}
				}
				throw;
			}
		}

		private void SetSessionId(HttpWebRequest request)
		{
			LanvoTo.WebTime.Bocif.Client.ISessionProvider sp = SessionProvider;
			if (sp != null)
			{
				string sessionId = sp.SessionId;
				if (sessionId != null)
				{
					// The session id is read from the provider on each request, so a provider
					// swapped in later applies from the next call onward.
					request.Headers.Add("X-BocifSession", sessionId);
				}
			}
		}

		[Conditional("DEBUG")]
		private void SetDebugTimeout()
		{
			timeout = TimeSpan.FromHours(12.0);
		}
	}

	public class ItemServerException : Exception
	{
		public ItemServerException(string message) : base(message)
		{
		}
	}

	public class ItemSerializer
	{
		internal void Serialize<T>(object item, Stream stream, Encoding encoding, string defaultContentEncoding)
		{
			// Disposing without writing sends an empty body for calls that have no argument.
			if (item == null)
			{
				stream.Dispose();
				return;
			}
			Stream zippedStream = null;
			switch (defaultContentEncoding ?? string.Empty)
			{
				case "":
				case "identity":
					zippedStream = stream;
					break;

				case "gzip":
					zippedStream = new GZipStream(stream, CompressionMode.Compress);
					break;

				case "deflate":
					zippedStream = new DeflateStream(stream, CompressionMode.Compress);
					break;

				default:
					throw new ArgumentException("Invalid content encoding.", "defaultContentEncoding");
			}
			// Disposing the compressing stream writes the final compressed block and closes the
			// request stream. Without this step the server would receive a truncated body.
			using (zippedStream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(zippedStream, item);
			}
		}

		internal T Deserialize<T>(Stream stream, string encoding, bool validate)
		{
			// Calls declared to return object, such as Update and Delete, skip reading the
			// response and return null.
			if (typeof(T) == typeof(object))
			{
				stream.Dispose();
				return default(T);
			}
			Stream zippedStream = null;
			// A missing header is treated as uncompressed, and an unknown encoding throws.
			switch (encoding ?? string.Empty)
			{
				case "":
				case "identity":
					zippedStream = stream;
					break;

				case "gzip":
					zippedStream = new GZipStream(stream, CompressionMode.Decompress);
					break;

				case "deflate":
					zippedStream = new DeflateStream(stream, CompressionMode.Decompress);
					break;

				default:
					throw new ArgumentException("Invalid content encoding.", "encoding");
			}
			using (zippedStream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(zippedStream);
			}
		}
	}
}
