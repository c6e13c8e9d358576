using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    using System.Diagnostics;
    using System.Runtime.Remoting.Messaging;

    using PRITANEX.Localization;

    using LanvoTo.Bocif.Server;

    /// <summary>
    /// Manages connections come and go.
    /// </summary>
    public class ConnectionManager
        : IBocifHttpHandler, IConnectionManager, IDisposable
    {
        /// <summary>
        /// Random number generator instance.
        /// </summary>
        private RandomNumberGenerator rng;

        /// <summary>
        /// Index of connections mapping from sid.
        /// </summary>
        private Dictionary<ulong, Connection> connectionIndex;

        /// <summary>
        /// Periodic timer deciding on timeouts of connections.
        /// </summary>
        Timer monitorTimer;

        /// <summary>
        /// Object to synchronize over when operating on the connection index.
        /// </summary>
        private object listLock;

        /// <summary>
        /// Sink for updates from this connection manager.
        /// </summary>
        private IConnectionSink sink;

        /// <summary>
        /// The sink is required because every session create, destroy and payload is reported to
        /// it.
        /// </summary>
        public ConnectionManager(IConnectionSink connectionSink)
        {
            if (connectionSink == null)
            {
                throw new ArgumentNullException("connectionSink");
            }

            this.sink = connectionSink;

            // Session ids come from a cryptographic generator, so they cannot be guessed by other
            // clients.
            this.rng = RandomNumberGenerator.Create();
            // The first tick fires after one second and then every second, so waits and
            // timeouts are checked at that granularity.
            this.monitorTimer = new Timer(this.OnMonitorTick, null, 1000, 1000);
            this.connectionIndex = new Dictionary<ulong, Connection>();
            this.listLock = new Object();
        }

        /// <summary>
        /// Send a message on the connection with the specified sessionId.
        /// </summary>
        public void SendMessage(ulong sessionId, XmlElement[] data)
        {
            Connection connection = GetConnection(sessionId);
            if (connection != null)
            {
                // The message is always queued first; if no request is held, the next poll picks
                // it up.
                connection.EnqueueMessage(data);

                // See if we can send it right away.
                HttpBindBody body = null;
                HttpListenerContext context = null;
                // Context and message are taken together under one lock so two senders cannot both
                // complete the same held request.
                if (connection.TryGetHeldContextAndMessage(out context, out body))
                {
                    this.FinishRequest(connection, context, HttpStatusCode.OK, body);
                }
            }
        }

        #region IBocifHttpSessionManager

        /// <summary>
        /// Process http request.
        /// </summary>
        public void ProcessRequest(HttpListenerContext ctx, Uri url)
        {
            // Check so the method is POST.
            if (ctx.Request.HttpMethod != "POST")
            {
                // A null connection means a failed write here does not clean up any session.
                this.FinishRequest(null, ctx, HttpStatusCode.MethodNotAllowed, null);
                return;
            }

            HttpBindBody body;

            // Try to deserialize an HTTP Bind body from the request...
            using (var reader = this.GetXmlReaderFromRequest(ctx.Request))
            {
                // A body that fails to parse is rejected with 400 and no session is touched.
                if (!HttpBindBody.TryDeserialize(reader, out body))
                {
                    this.FinishRequest(null, ctx, HttpStatusCode.BadRequest, null);
                    return;
                }
            }

            // The reader, and with it the request stream, is closed before the body is handled.
            this.HandleBody(ctx, body);
        }

        #endregion IBocifHttpSessionManager

        #region HTTP Helpers

        /// <summary>
        /// Get XML reader for the incoming HTTP request.
        /// </summary>
        private XmlReader GetXmlReaderFromRequest(HttpListenerRequest req)
        {
            var settings = new XmlReaderSettings
            {
                CloseInput = true
            };

            // CloseInput makes disposing the reader also close the request stream.
            return XmlTextReader.Create(req.InputStream, settings);
        }

        /// <summary>
        /// Get XML writer for the outgoing HTTP response.
        /// </summary>
        private XmlWriter GetXmlWriterForResponse(HttpListenerContext ctx, Stream outputStream)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                CloseOutput = true,
                Encoding = Encoding.UTF8
            };

            return XmlTextWriter.Create(outputStream, settings);
        }

        #endregion HTTP Helpers

        #region Connection Logic

        /// <summary>
        /// Handles the incomming request body.
        /// </summary>
        /// <param name="ctx">Current http context.</param>
        /// <param name="body">Http bind body.</param>
        private void HandleBody(HttpListenerContext ctx, HttpBindBody body)
        {
            Connection connection;
            HttpBindBody response;

            // A missing or empty session id starts a new session; any other value must name a live
            // one.
            if (body.SessionIdSpecified == false || String.IsNullOrEmpty(body.SessionId))
            {
                // Create session
                connection = new Connection(this, body, this.GenerateSessionId());

                // Add to list
                this.AddConnection(connection);

                // Notify the connection sink.
                this.sink.SessionCreated(connection.SessionId);

                // Send back positive result.
                response = connection.GetCreateResponse();

                // Send create response and wait for a while (incase the client intents to send a request right away).
                this.FinishRequest(connection, ctx, HttpStatusCode.OK, response);
            }
            else
            {
                // Ids that are not numbers or not known get 400.
                connection = this.GetConnection(body.SessionId);
                if (connection == null)
                {
                    // unknown session id.
                    this.FinishRequest(null, ctx, HttpStatusCode.BadRequest, null);
                    // Payloads are passed to the sink before handling a terminate, so a final
                    // subscribe or unsubscribe is still processed.
                    return;
                }

                // Let the sink know about the incoming message.
                this.NotifyIfPayload(connection, body);

                // Check if terminating connection
                HttpListenerContext heldContext;
                // Terminate removes the session first so no new message can be routed to it while
                // it is being answered.
                if (body.Type == "terminate")
                {
                    // Remove from list
                    this.RemoveConnection(connection);

                    // Notify the connection sink.
                    this.sink.SessionDestroyed(connection.SessionId);

                    // Send termination response
                    response = connection.GetTerminateResponse();
                    // A request still held open from an earlier poll is also answered with
                    // terminate so the client's waiting call ends.
                    if (connection.TryGetHeldContext(out heldContext))
                    {
                        this.FinishRequest(connection, heldContext, HttpStatusCode.OK, response);
                    }

                    // Send terminate response for the response channel for the terminate request.
                    this.FinishRequest(connection, ctx, HttpStatusCode.OK, response);
                }
                else
                {
                    // Any hold from a previous request?
                    if (connection.TryGetHeldContext(out heldContext))
                    {
                        // A new poll releases the previous held request with an empty body, so at
                        // most one request is held per session.
                        this.FinishRequest(connection, heldContext, HttpStatusCode.OK, connection.GetEmptyResponse());
                    }

                    // Do we have anything to send to the client (if any replies were generated after
                    // we check for the input or any input that trigger an update).
                    if (connection.TryGetQueuedMessage(out response))
                    {
                        // Send response immediatly.
                        this.FinishRequest(connection, ctx, HttpStatusCode.OK, response);
                    }
                    else
                    {
                        // Hold new http context until we have something to send.
                        if (connection.TryHoldContext(ctx) == false)
                        {
                            // If another thread held a context in the meantime, this request is
                            // answered empty rather than dropped.
                            this.FinishRequest(connection, ctx, HttpStatusCode.OK, connection.GetEmptyResponse());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finish the http coversation.
        /// </summary>
        /// <param name="connection">Related connection.</param>
        /// <param name="ctx">Http context to respond on.</param>
        /// <param name="status">Http status.</param>
        /// <param name="response">Response to send (if any).</param>
        private void FinishRequest(Connection connection, HttpListenerContext ctx, HttpStatusCode status, HttpBindBody response)
        {
            // Any failure to write the response is treated as a broken connection.
            try
            {
                ctx.Response.StatusCode = (int)status;
                // Content length is set from the buffered body, so chunked transfer is off.
                ctx.Response.SendChunked = false;

                if (response != null)
                {
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    // The body is serialized into memory first so the exact length is known before
                    // anything is written.
                    var ms = new MemoryStream();
                    try
                    {
                        // The writer is not disposed; its buffer is flushed to the memory stream
                        // by Serialize for the length to be right.
                        var writer = GetXmlWriterForResponse(ctx, ms);
                        response.Serialize(writer);

                        // The length is read only after serialization.
                        ctx.Response.ContentLength64 = ms.Length;
                        ms.WriteTo(ctx.Response.OutputStream);
                    }
                    finally
                    {
                        // The output stream is closed even if serialization failed; errors on
                        // close are ignored.
                        try
                        {
                            if (ctx.Response.OutputStream != null)
                            {
                                ctx.Response.OutputStream.Dispose();
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (HttpListenerException)
            {
                // if there is any problems we consider the connection as broken
                if (connection != null)
                {
                    // Only listener errors clean up the session; other exceptions propagate to the
                    // caller.
                    this.CleanupInvalidConnection(connection);
                }
            }
            finally
            {
                // The response is always closed, which completes the HTTP exchange, including
                // error and empty replies. Close, not IDisposable.Dispose: on Mono a Dispose after the
                // output stream was closed writes a second, empty response onto the kept-alive connection.
                if (ctx != null)
                {
                    ctx.Response.Close();
                }
            }
        }

        /// <summary>
        /// Cleanup invalid connection.
        /// </summary>
        private void CleanupInvalidConnection(Connection connection)
        {
            // Remove from list, this will mean preventing anyone from finding it.
            if (this.RemoveConnection(connection))
            {
                // Notify the connection sink.
                this.sink.SessionDestroyed(connection.SessionId);
            }

            // Kill any held message.
            HttpListenerContext context;
            // A request still held on a dead session is closed without a body.
            if (connection.TryGetHeldContext(out context))
            {
                using (context.Response)
                { }
            }

            // For sure...
            this.RemoveConnection(connection);
        }

        /// <summary>
        /// Notify sink about any incoming messages.
        /// </summary>
        private void NotifyIfPayload(Connection connection, HttpBindBody body)
        {
            // Bodies without elements are plain polls and do not reach the sink.
            if (body.Elements != null && body.Elements.Length > 0)
            {
                this.sink.MessageRecieved(connection.SessionId, body.Elements);
            }
        }

        #endregion Connection Logic

        #region Timer Tick Handler

        /// <summary>
        /// Handle timer event.
        /// </summary>
        private void OnMonitorTick(object state)
        {
            // Held requests whose wait ran out are answered empty first, which also updates last
            // seen.
            IEnumerable<Connection> waitExpiredConnections;
            if (this.TryGetExpiredWaits(out waitExpiredConnections))
            {
                foreach (var connection in waitExpiredConnections)
                {
                    HttpListenerContext context;
                    if (connection.TryGetHeldContext(out context))
                    {
                        this.FinishRequest(connection, context, HttpStatusCode.OK, connection.GetEmptyResponse());
                    }
                }
            }

            // Sessions past their timeout are then torn down and their subscriptions released
            // through the sink.
            IEnumerable<Connection> expiredConnections;
            if (this.TryGetExpiredTimeouts(out expiredConnections))
            {
                foreach (var connection in expiredConnections)
                {
                    this.CleanupInvalidConnection(connection);
                }
            }
        }

        /// <summary>
        /// Find and return connections whose wait has expired.
        /// </summary>
        /// <param name="waitExpiredConnections">Connections whose wait has expired.</param>
        private bool TryGetExpiredWaits(out IEnumerable<Connection> waitExpiredConnections)
        {
            // Local time is used everywhere in these timers; all stamps come from DateTime.Now.
            var now = DateTime.Now;
            List<Connection> expiredConnections = null;

            DateTime expiry;

            // Matches are collected under the lock and acted on outside it, because finishing a
            // request can call back into the index.
            lock (this.listLock)
            {
                foreach (var connection in this.connectionIndex.Values)
                {
                    if (connection.TryGetWaitExpiry(out expiry) && (expiry <= now))
                    {
                        if (expiredConnections == null)
                        {
                            expiredConnections = new List<Connection>();
                        }

                        expiredConnections.Add(connection);
                    }
                }
            }

            waitExpiredConnections = expiredConnections;
            return expiredConnections != null;
        }

        /// <summary>
        /// Find all expired connections.
        /// </summary>
        /// <returns>True if at least one item, otherwise false.</returns>
        private bool TryGetExpiredTimeouts(out IEnumerable<Connection> expiredConnections)
        {
            var now = DateTime.Now;
            List<Connection> timedOutConnections = null;

            lock (this.listLock)
            {
                foreach (var connection in this.connectionIndex.Values)
                {
                    // With no held request, a session expires Timeout seconds after it was last
                    // seen.
                    if (connection.TimeOfTimeout <= now)
                    {
                        if (timedOutConnections == null)
                        {
                            timedOutConnections = new List<Connection>();
                        }

                        timedOutConnections.Add(connection);
                    }
                }
            }

            expiredConnections = timedOutConnections;
            return timedOutConnections != null;
        }

        #endregion

        #region Connection Index

        private void AddConnection(Connection connection)
        {
            lock (this.listLock)
            {
                // Add throws if a random id collides with a live session.
                this.connectionIndex.Add(connection.SessionId, connection);
            }
        }

        private Connection GetConnection(string sessionId)
        {
            ulong sid;
            // Any string that is not a valid ulong maps to no connection.
            if (sessionId != null && ulong.TryParse(sessionId, out sid))
            {
                return this.GetConnection(sid);
            }

            return null;
        }

        private Connection GetConnection(ulong sessionId)
        {
            lock (this.listLock)
            {
                Connection item;
                if (this.connectionIndex.TryGetValue(sessionId, out item))
                {
                    return item;
                }
            }

            return null;
        }

        private bool RemoveConnection(Connection connection)
        {
            lock (this.listLock)
            {
                // Returns false when the session was already removed, so callers can notify the
                // sink only once.
                return this.connectionIndex.Remove(connection.SessionId);
            }
        }

        #endregion Connection Index

        #region Helpers

        /// <summary>
        /// Generate a new session id.
        /// </summary>
        /// <returns></returns>
        private ulong GenerateSessionId()
        {
            var buffer = new byte[8];

            // The generator instance is shared between request threads, so access is serialized.
            lock (this.rng)
            {
                this.rng.GetBytes(buffer);
            }

            // Eight random bytes give the full 64-bit id range.
            return BitConverter.ToUInt64(buffer, 0);
        }

        #endregion Helpers

        #region IDisposable

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            if (this.monitorTimer != null)
            {
                this.monitorTimer.Dispose();
            }
        }

        #endregion IDisposable
    }
}
