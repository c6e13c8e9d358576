/*
 * Wraps an HttpListener that keeps a single asynchronous accept pending. Each completed accept
 * re-arms the next one and queues its context to the thread pool. The queued work authenticates
 * through the authorizer, sets the UI culture from Accept-Language, calls the handler, then closes
 * the response and restores the thread principal. Authorizer and Handler must be assigned before
 * Start. ContextWrapper starts its stopwatch at accept time, so logged durations include the time
 * spent waiting in the queue.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.Net;
using System.Globalization;

using LanvoTo.WebTime.Bocif;

using PRITANEX.Logger;

#endregion

namespace LanvoTo.Bocif.Server
{
	public interface IBocifHttpHandler
	{
		void ProcessRequest(HttpListenerContext context, Uri url);
	}

	public class BocifHttpServer
	{
		#region Member Data
		string name;

		string prefix;

		HttpListener listener;

        static Log log = LogHandler.CreateLogger("bocif.http");

        /// <summary>
        /// Sent as the Server header on every response that HandleContext processes.
        /// </summary>
        static string serverHeader = "webTime/" + ResourceSerializer.ResourceVersion;
        #endregion

        #region Static Interface
        public static bool IsSupported
        {
            get
            {
                return HttpListener.IsSupported;
            }
        }

        /// <summary>
        /// Multiplies the current minimums by 20, so 4 and 4 become 80 and 80. Because it reads the
        /// current values, a second call compounds them to 1600.
        /// </summary>
        public static void SetWorkerThreads()
        {
            int workerThreads;
            int completionPortThreads;

            int scale = 20;

            ThreadPool.GetMinThreads(out workerThreads, out completionPortThreads);

            ThreadPool.SetMinThreads(workerThreads * scale, completionPortThreads * scale);

            log.Info("Setting thread pool to {0} workers, {1} completion", workerThreads * scale, completionPortThreads * scale);
        }
        #endregion

        public IBocifHttpHandler Handler { get; set; }

        public BocifHttpAuthorizer Authorizer { get; set; }

        public bool LogRequests { get; set; }

        /// <summary>
        /// Defaults to true in the constructor; when false, the response is left open after
        /// HandleContext returns.
        /// </summary>
        public bool FinalizeContexts { get; set; }

		#region C'tor
        public BocifHttpServer(string name, string prefix)
		{
			this.name = name;

			this.prefix = prefix;

            this.FinalizeContexts = true;

            listener = new HttpListener();
			
			listener.Prefixes.Add(prefix);
            // With this set, writes to a client that has disconnected do not raise exceptions.
            listener.IgnoreWriteExceptions = true;
            listener.UnsafeConnectionNtlmAuthentication = false;
            listener.Realm = "webTime";
		}
		#endregion

        public void Start()
		{
            if (Authorizer == null)
            {
                throw new System.NotSupportedException("Authorizer must be set before HTTP Server can start.");
            }

            if (Handler == null)
            {
                throw new System.NotSupportedException("Handler must be set before HTTP Server can start.");
            }

            // The selector runs per request, so different requests on the same prefix can be
            // challenged with different schemes.
            listener.AuthenticationSchemeSelectorDelegate = new AuthenticationSchemeSelector(Authorizer.AuthenticationSchemeSelector);

            listener.Start();

			log.Info("HTTP Server {0} started for prefix {1}", name, prefix);

			listener.BeginGetContext(OnEndGetContext, null);
		}

        public void Stop()
        {
            listener.Close();

            log.Info("HTTP Server {0} stopped for prefix {1}", name, prefix);
        }

		#region Implementation
		/// <summary>
		/// Completes one accept and hands the context to the pool, answering 503 if it cannot be
		/// queued. The finally block re-arms the loop even after errors; Stop closes the listener,
		/// IsListening becomes false and the loop ends.
		/// </summary>
		void OnEndGetContext(IAsyncResult result)
		{
			HttpListenerContext context = null;

			try
			{
				context = listener.EndGetContext(result);

                // The wrapper is built here, so its stopwatch starts as soon as the accept
                // completes.
                if (!ThreadPool.QueueUserWorkItem(o => HandleContext((ContextWrapper)o), new ContextWrapper(context)))
                {
                    log.Error("Threadpool exhausted!");

                    context.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;

                    context.Response.Close();
                }
			}
			catch (Exception error)
			{
				log.Warn("HTTP Server {0} error: {1}", name, error.Message);
			}
			finally
			{
                if (listener.IsListening)
                    listener.BeginGetContext(OnEndGetContext, null);
			}
		}

		void HandleContext(ContextWrapper contextWrapper)
		{
            var context = contextWrapper.Context;

            // Stays 500 unless the authorizer sets another status.
            var status = HttpStatusCode.InternalServerError;

            // Pool threads are reused, so the principal set during authentication is restored in
            // finally and does not carry over to the next work item.
            var savedPrinciple = System.Threading.Thread.CurrentPrincipal;

            var requestUri = new Uri(new Uri(context.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.UriEscaped)), context.Request.RawUrl);
            
            try
			{
                context.Response.AddHeader("Server", serverHeader);

                // On false, the authorizer has already chosen the status and any challenge header.
                if (Authorizer.TryAuthenticateContext(context, ref status))
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = GetRequestLanguage(context);

					Handler.ProcessRequest(contextWrapper.Context, requestUri);
				}
				else
				{
					context.Response.StatusCode = (int)status;
				}
			}
			catch (Exception error)
			{
				log.Warn("Unexpected error: {0} - {1}", error.GetType().Name, error.Message);

				// Once the body has started the status can no longer be set (Mono throws, which ended the server).
				try { context.Response.StatusCode = (int)HttpStatusCode.InternalServerError; } catch (InvalidOperationException) { }
			}
			finally
			{
                // Runs after success, failure and exceptions alike; close errors are ignored
                // because the client may already be gone.
                if (FinalizeContexts)
                {
                    try
                    {
                        // Close, not IDisposable.Dispose: on Mono a Dispose after the handler closed the
                        // output stream writes a second, empty response onto the kept-alive connection.
                        context.Response.Close();
                    }
                    catch
                    {
                    }
                }

                Thread.CurrentPrincipal = savedPrinciple;

                if (LogRequests)
				{
                    log.Verbose("{0} - [{1:0.000}s] {2} {3}", name, contextWrapper.Elapsed.TotalSeconds, context.Request.HttpMethod, requestUri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped));
				}
			}
		}

        /// <summary>
        /// Uses only the first token and ignores quality values, so "de-CH, de;q=0.9" gives de-CH.
        /// A culture name that CultureInfo rejects falls back to the invariant culture, as does a
        /// missing header.
        /// </summary>
        CultureInfo GetRequestLanguage(HttpListenerContext context)
        {
            var acceptLanguageHeader = context.Request.Headers["Accept-Language"];

            if (acceptLanguageHeader != null)
            {
                try
                {
                    var languages = acceptLanguageHeader.Split(new char[] { ' ', ',', ';'  }, StringSplitOptions.RemoveEmptyEntries);

                    if (languages.Length > 0 && !String.IsNullOrEmpty(languages[0]))
                    {
                        return new CultureInfo(languages[0]);
                    }
                }
                catch
                {
                }
            }

            return CultureInfo.InvariantCulture;
        }
		#endregion

        #region ContextWrapper class
        /// <summary>
        /// Carries a context together with the time since it was accepted.
        /// </summary>
        public class ContextWrapper
        {
            HttpListenerContext context;

            Stopwatch stopwatch;

            public ContextWrapper(HttpListenerContext context)
            {
                this.context = context;

                this.stopwatch = Stopwatch.StartNew();
            }

            public HttpListenerContext Context
            {
                get
                {
                    return context;
                }
            }

            public TimeSpan Elapsed
            {
                get
                {
                    return this.stopwatch.Elapsed;
                }
            }
        }
        #endregion
    }
}
