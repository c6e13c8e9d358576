/*
 * Serves resources over HTTP REST. On second start it obtains the authentication provider and, if
 * an HTTP port is configured, starts an HTTP server that routes each request to ProcessRequest.
 * The verb handlers parse the URL into a TransferQuery relative to the listener prefix, apply an
 * optional TimeZone-Id header and call Get, Post, Put or Delete. Each of those opens a query
 * context, finds the entity handler for the root resource name and commits. Exceptions from the
 * handlers become status codes and error bodies through ExceptionTranslator, and bodies are
 * written only after status and headers are set.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Remoting;
using PRITANEX.Logger;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;

namespace LanvoTo.WebTime.Bocif {
    public class ResourceTransferService : BocifService, IBocifHttpHandler {

		#region Statics

		public static readonly string ServiceUri = "LanvoTo.zalnebex.se/IBocifRest";
        private static Log log = LogHandler.CreateLogger("bocif.rest");

        #endregion
		#region Instances

		public ResourceTransferService() : base(ServiceUri) {
        }

		#endregion
        #region Bocif Life Cycle



        protected override void OnSecondStart() {
	        // The provider has to be fetched before StartListener, because the server's authorizer
	        // is built from it.
	        this.authenticationProvider = getLocalComponent<IAuthenticationProvider>(AuthenticationService.ServiceUri);

			if (!string.IsNullOrEmpty(m_master.getHttpPort())) {
				domainAuthentication = m_master.getIsDomainAuth();
				StartListener(m_master.getHttpPort());
			}
        }

        public override void stop(bool forced) {
			// The server is null when no HTTP port is configured.
			if (this.httpServer != null) {
				this.httpServer.Stop();
			}
			base.stop(forced);
        }






		#endregion
		#region HTTP Listener

		private IAuthenticationProvider authenticationProvider;
		private BocifHttpServer httpServer;
		private TransferQueryFactory queryFactory;
		private bool domainAuthentication;

		/// <summary>
		/// Startup errors are logged and not rethrown, so the service keeps running without an HTTP
		/// endpoint; if the error comes before the server is created, httpServer stays null and
		/// stop skips it.
		/// </summary>
		private void StartListener(string prefix) {
			if (BocifHttpServer.IsSupported) {
				BocifHttpServer.SetWorkerThreads();
				try {
					ResourceSerializer.PrecompileSerializers();
					queryFactory = new TransferQueryFactory(prefix);
					this.httpServer = new BocifHttpServer("REST", prefix);
					this.httpServer.Handler = this;
					httpServer.FinalizeContexts = true;
					httpServer.LogRequests = true;
					httpServer.Authorizer = new BocifHttpAuthorizer(authenticationProvider, domainAuthentication, TimeSpan.FromSeconds(5), StringComparer.InvariantCultureIgnoreCase);
					this.httpServer.Start();
				}
				catch (Exception ex) {
					log.Error(string.Format("Error starting HTTP Server with prefix {0}.", prefix), ex);
				}
			} else {
				log.Error("HTTP Server not supported on this platform.");
			}
		}

		public void ProcessRequest(HttpListenerContext context, Uri url) {
			HttpStatusCode resultCode = HttpStatusCode.InternalServerError;
			Action deferredOutput = null;
			string statusDescription = null;

			// The request's Content-Encoding header (compression) is passed separately from the
			// request's character encoding.
			string contentEncoding = context.Request.Headers["Content-Encoding"];
			string acceptEncoding = context.Request.Headers["Accept-Encoding"];
			string timeZoneId = context.Request.Headers["TimeZone-Id"];

			try {
				// Only GET can produce a body on success; PUT, POST and DELETE return just a
				// status, and any other verb gets 405 with no body.
				switch (context.Request.HttpMethod) {
					case "GET":
						resultCode = HandleGet(url, context.Request.AcceptTypes, acceptEncoding, context.Response, out deferredOutput, timeZoneId);
						break;
					case "PUT":
						resultCode = HandlePut(url, context.Request.InputStream, context.Request.ContentEncoding, contentEncoding, timeZoneId);
						break;
					case "POST":
						resultCode = HandlePost(url, context.Request.InputStream, context.Request.ContentEncoding, contentEncoding, timeZoneId);
						break;
					case "DELETE":
						resultCode = HandleDelete(url);
						break;
					default:
						resultCode = HttpStatusCode.MethodNotAllowed;
						break;
				}
			}
			catch (Exception ex) {
				// Any exception, including one from URL parsing, ends up here and yields a status,
				// an error body and possibly a status description.
				resultCode = ExceptionTranslator.Translate(ex, context.Request.AcceptTypes, acceptEncoding, context.Response, out deferredOutput, out statusDescription);
			}

			// Status and headers are set before deferredOutput writes to the output stream, since
			// once body bytes are sent the headers can no longer be changed.
			context.Response.StatusCode = (int)resultCode;
			context.Response.KeepAlive = true;
			if (statusDescription != null) {
				context.Response.StatusDescription = statusDescription;
			}
			if (deferredOutput != null) {
				// Chunked transfer is used because the body length is not known until
				// serialization runs.
				context.Response.SendChunked = true;
				deferredOutput();
			}
		}

		private HttpStatusCode HandleGet(Uri uri, string[] acceptTypes, string acceptEncoding, HttpListenerResponse response, out Action deferredOutput, string timeZoneId) {
			deferredOutput = null;

			// GET falls back to the current view period when the URL has no t= value.
			TransferQuery query = queryFactory.Parse(uri, ViewPeriod.Now);
			object result;

			if (!string.IsNullOrEmpty(timeZoneId)) {
				try {
					// An unknown time zone id is only logged; the query then keeps a null
					// TimeZoneInfo.
					query.TimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
				} catch (Exception ex) {
					log.Warn("Error finding request timezone. Ex: " + ex.Message);
				}
			}

			// With an identifier, the single first result (or null, giving 404) is returned;
			// without one, the whole array is serialized.
			if (query.HasIdentifier) {
				result = Get(query).FirstOrNull();
			} else {
				result = Get(query);
			}

			if (result == null) {
				return HttpStatusCode.NotFound;
			}

			// An f= type picks a converter registered on the root resource's description; it only
			// applies to a single resource, so a collection request or an unknown type gets 400.
			if (!string.IsNullOrEmpty(query.Type)) {

				ResourceDescription rd = Resource.GetByName(query.Root);
				IResourceTypeConverter converter = null;
				if (query.HasIdentifier && rd != null && rd.Converters != null && rd.Converters.TryGetValue(query.Type, out converter)) {
					response.ContentType = converter.MimeType;
					// The closure captures result and the stream; the conversion runs later, when
					// ProcessRequest invokes deferredOutput.
					deferredOutput = () => converter.Convert(result, response.OutputStream);
					return HttpStatusCode.OK;

				} else {
					return HttpStatusCode.BadRequest;
				}
			}

			response.ContentEncoding = new UTF8Encoding(false);
			string contentEncoding;
			deferredOutput = ServerResourceSerializer.SerializeDeferred(result, response.OutputStream, acceptEncoding, out contentEncoding, response.ContentEncoding);
			if (contentEncoding != null) {
				response.Headers["Content-Encoding"] = contentEncoding;
			}
			response.ContentType = "application/xml";

			return HttpStatusCode.OK;
		}

		private HttpStatusCode HandlePut(Uri uri, Stream inputStream, Encoding encoding, string contentEncoding, string timeZoneId) {
			// PUT and POST default to the period from now until forever, unlike GET (now) and
			// DELETE (always).
			TransferQuery query = queryFactory.Parse(uri, ViewPeriod.NowUntilForever);

			if (!string.IsNullOrEmpty(timeZoneId)) {
				try {
					query.TimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
				}
				catch (Exception ex) {
					log.Warn("Error finding request timezone. Ex: " + ex.Message);
				}
			}

			ResourceDescription rd = Resource.GetByName(query.Root);
			// The body is deserialized into the resource type produced by the root description's
			// factory.
			object Object = ServerResourceSerializer.Deserialize(rd.Factory().ResourceType, inputStream, contentEncoding, encoding);
			Put(Object, query);
			return HttpStatusCode.OK;
		}

		private HttpStatusCode HandlePost(Uri uri, Stream inputStream, Encoding encoding, string contentEncoding, string timeZoneId) {
			TransferQuery query = queryFactory.Parse(uri, ViewPeriod.NowUntilForever);

			if (!string.IsNullOrEmpty(timeZoneId)) {
				try {
					query.TimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
				} catch (Exception ex) {
					log.Warn("Error finding request timezone. Ex: " + ex.Message);
				}
			}

			// POST creates into a collection, so a URL carrying an identifier segment or an i=
			// include is rejected with 400.
			if (!string.IsNullOrEmpty(query.Identifier) || !string.IsNullOrEmpty(query.Include)) {
				return HttpStatusCode.BadRequest;
			}

			ResourceDescription rd = Resource.GetByName(query.Root);
			object Object = ServerResourceSerializer.Deserialize(rd.Factory().ResourceType, inputStream, contentEncoding, encoding);
			Post(Object, query);
			return HttpStatusCode.Created;
		}

		private HttpStatusCode HandleDelete(Uri uri) {
			TransferQuery query = queryFactory.Parse(uri, ViewPeriod.Always);
			// Without an identifier the request is refused, so a URL cannot delete a whole
			// collection.
			if (!query.HasIdentifier) {
				return HttpStatusCode.BadRequest;
			}
			Delete(query);
			return HttpStatusCode.OK;
		}

		#endregion






		#region Bocif Actions

		/// <summary>
		/// Runs in a batch context: adds the root node, filters it by the identifier (which may be
		/// null), adds the i= includes and makes the node current before building the query;
		/// results are read after Commit.
		/// </summary>
		public object[] Get(TransferQuery query) {
			using (QueryContext.CreateWithBatch(this, query.Organization, query.ViewPeriod, query.Parameters, query.TimeZoneInfo)) {
				ViewFilterNode node = QueryContext.ViewFilter.Root.AddResourceName(query.Root);
				node.EntityHandler.ApplyFilter(query.Identifier);
				node.AddFromString(query.Include);
				QueryContext.ViewFilter.Current = node;

				IEntityQuery eq = node.EntityHandler.GetQuery();
				QueryContext.Commit();

				return eq.GetResults();
			}
		}

        public void Post(object obj, TransferQuery query) {
            // Unlike Get, writes run in a transaction context, and the change is committed before
            // the context is disposed.
            using (QueryContext.CreateWithTransaction(this, query.Organization, query.ViewPeriod, query.TimeZoneInfo)) {
                ViewFilterNode node = QueryContext.ViewFilter.Root.AddResourceName(query.Root);
                node.EntityHandler.Create(obj);
                QueryContext.Commit();
            }
        }





        public void Put(object obj, TransferQuery query) {
            using (QueryContext.CreateWithTransaction(this, query.Organization, query.ViewPeriod, query.TimeZoneInfo)) {
                ViewFilterNode node = QueryContext.ViewFilter.Root.AddResourceName(query.Root);
                // The URL identifier is not applied here, so CreateOrUpdate decides from the
                // deserialized body which entity to create or update.
                node.EntityHandler.CreateOrUpdate(obj);
                QueryContext.Commit();
            }
        }


        public void Delete(TransferQuery query) {
            using (QueryContext.CreateWithTransaction(this, query.Organization, query.ViewPeriod, query.TimeZoneInfo)) {
                ViewFilterNode node = QueryContext.ViewFilter.Root.AddResourceName(query.Root);
                node.EntityHandler.ApplyFilter(query.Identifier);
                QueryContext.ViewFilter.Current = node;
                // The identifier filter and the current node are set first, so DeleteCollection
                // acts on the filtered entities.
                node.EntityHandler.DeleteCollection();
                QueryContext.Commit();
            }
        }






		#endregion
	}
}
