/*
 * Keeps an XML session with a server over repeated asynchronous HTTP POSTs to one relative URI.
 * Connect posts a session-creation body, and the first response supplies the session id. After
 * that, every finished response starts the next request, so one request normally stays outstanding
 * to receive data. Messages queued by SendMessage go out one array per request body, and incoming
 * elements are raised through MessageRecived. The private state decides which body GetBody builds
 * and whether new requests may start; a failed request or a "terminate" reply returns everything
 * to Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Net;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class BoshClient : HttpClientBase, ISessionProvider
    {
        /// <summary>
        /// Builds a client with the given HttpClient's base URI, credentials and identification
        /// type, then registers the new client as that HttpClient's SessionProvider.
        /// </summary>
        public static BoshClient FromHttpClient(HttpClient httpClient)
        {
            var output = new BoshClient(httpClient.BaseUri, httpClient.Credentials);
            output.IdentificationType = httpClient.IdentificationType;
            httpClient.SessionProvider = output;
            return output;
        }

        private System.Uri relativeUri;

        /// <summary>
        /// Each built body takes the current value and increments it, so the creation body carries
        /// "0" and the next "1"; OnConnectionTerminated resets it to 0 for the next session.
        /// </summary>
        private int requestId = 0;
        private string sessionId;
        /// <summary>
        /// Sent only in the creation body, as whole seconds; the cast truncates, so 90.7 seconds
        /// becomes 90.
        /// </summary>
        private TimeSpan wait = TimeSpan.FromSeconds(60);

        #region State
        private enum State
        {
            Disconnected,
            Connecting,
            Connected,
            Disconnecting
        }

        private State state = State.Disconnected;
        #endregion State

        /// <summary>
        /// Requests added before their stream is requested and removed once their response is
        /// handled or their send fails; StartRequestIfPending decides from this count.
        /// </summary>
        private List<HttpWebRequest> pendingRequests;
        /// <summary>
        /// Each entry becomes the Elements of exactly one outgoing body.
        /// </summary>
        private Queue<XmlElement[]> sendQueue;

        protected BoshClient(Uri baseUri, ICredentials credentials)
            : base(baseUri, credentials)
        {
            Initialize();
        }

        public BoshClient(Uri baseUri)
            : base(baseUri)
        { 
            Initialize();
        }

        public BoshClient(Uri baseUri, string username, string password)
            : base(baseUri, username, password)
        {
            Initialize();
        }

        private void Initialize()
        {
            pendingRequests = new List<HttpWebRequest>();
            sendQueue = new Queue<XmlElement[]>();
        }

        /// <summary>
        /// The state is set to Connecting before StartRequest because GetBody runs later in the
        /// callback and picks the creation body from the state.
        /// </summary>
        public void Connect(Uri relativeUri)
        {
            if (state != State.Disconnected)
                throw new System.NotSupportedException(
                    "Cannot connect because the client already connected or connecting .");

            this.relativeUri = relativeUri;
            state = State.Connecting;
            StartRequest();
        }

        /// <summary>
        /// Unsent queued messages are dropped, then a terminate body is posted. The state stays
        /// Disconnecting until a reply with type "terminate" or a failure calls
        /// OnConnectionTerminated, since StartRequestIfPending starts nothing outside Connected.
        /// </summary>
        public void Disconnect()
        {
            if (state != State.Connected)
                throw new System.NotSupportedException(
                    "Cannot disconnect because the client is not connected.");
            ClearMessageQueue();
            state = State.Disconnecting;
            StartRequest();
        }

        /// <summary>
        /// Enqueues under the lock, then may open an extra request so the message need not wait for
        /// the outstanding long poll to return.
        /// </summary>
        public void SendMessage(XmlElement[] message)
        {
            if (!IsConnected)
                throw new System.NotSupportedException(
                    "Cannot send message because the client is not connected.");
            lock (sendQueue)
            {
                sendQueue.Enqueue(message);
            }
            StartRequestIfPending();
        }

        public bool IsConnected
        {
            get
            {
                return state == State.Connected;
            }
        }

        public bool IsDisconnected
        {
            get
            {
                return state == State.Disconnected;
            }
        }

        /// <summary>
        /// Null whenever the state is not Connected, even while a session id is still stored during
        /// Disconnecting.
        /// </summary>
        public string SessionId
        {
            get
            {
                if (!IsConnected) return null;
                return sessionId;
            }
        }

        public TimeSpan Wait
        {
            get
            {
                return wait;
            }
            set
            {
                wait = value;
            }
        }

        /// <summary>
        /// The request is counted as pending before any I/O, so a concurrent StartRequestIfPending
        /// sees it; the body is written later in OnEndGetRequestStream.
        /// </summary>
        private void StartRequest()
        {
            var request = GetRequest(System.Net.WebRequestMethods.Http.Post, relativeUri);

            AddPendingRequest(request);

            request.BeginGetRequestStream(
                OnEndGetRequestStream,
                request);
        }

        /// <summary>
        /// The body is built here at write time, so a Connected request carries whatever message
        /// heads the queue at that moment. Any failure, including GetBody throwing for
        /// Disconnected, unregisters the request and ends the session.
        /// </summary>
        private void OnEndGetRequestStream(IAsyncResult iar)
        {
            var request = (HttpWebRequest)iar.AsyncState;
            var settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                CloseOutput = true,
                Encoding = UTF8Encoding.UTF8
            };

            try
            {
                // CloseOutput makes disposing the writer close the request stream, which completes
                // the upload before BeginGetResponse is called.
                using (XmlWriter xw = XmlWriter.Create(request.EndGetRequestStream(iar), settings))
                {
                    GetBody().Serialize(xw);
                }

                request.BeginGetResponse(
                    OnEndGetResponse,
                    request);
            }
            catch (Exception)
            {
                RemovePendingRequest(request);
                OnConnectionTerminated();
            }
        }

        /// <summary>
        /// Connecting sends the wait time without a session id; Connected sends the session id plus
        /// at most one dequeued message, with Elements null for an empty poll; Disconnecting sends
        /// the session id with type "terminate".
        /// </summary>
        private HttpBindBody GetBody()
        {
            switch (state)
            {
                case State.Connecting:
                    return new HttpBindBody()
                    {
                        RequestId = (requestId++).ToString(),
                        RequestIdSpecified = true,
                        Wait = (int)wait.TotalSeconds,
                        WaitSpecified = true
                    };

                case State.Connected:
                    return new HttpBindBody()
                    {
                        RequestId = (requestId++).ToString(),
                        RequestIdSpecified = true,
                        SessionId = sessionId,
                        SessionIdSpecified = true,
                        Elements = TryDequeueMessage()
                    };

                case State.Disconnecting:
                    return new HttpBindBody()
                    {
                        RequestId = (requestId++).ToString(),
                        RequestIdSpecified = true,
                        SessionId = sessionId,
                        SessionIdSpecified = true,
                        Type = "terminate"
                    };

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The request is removed in finally whether or not reading succeeded. A transport or read
        /// exception terminates the session, after which the closing StartRequestIfPending starts
        /// nothing because the state is no longer Connected.
        /// </summary>
        private void OnEndGetResponse(IAsyncResult iar)
        {
            HttpBindBody body = null;
            var request = (HttpWebRequest)iar.AsyncState;

            try
            {
                using (HttpWebResponse response =
                    (System.Net.HttpWebResponse)request.EndGetResponse(iar))
                {
                    var settings = new XmlReaderSettings()
                    {
                        CloseInput = true
                    };

                    using (XmlReader xr = XmlReader.Create(response.GetResponseStream(), settings))
                    {
                        HttpBindBody.TryDeserialize(xr, out body);
                    }
                }
            }
            catch (Exception)
            {
                OnConnectionTerminated();
            }
            finally
            {
                RemovePendingRequest(request);
            }

            // A null body, such as one left unset by TryDeserialize, skips handling, but polling
            // still continues below.
            if (body != null)
                HandleBody(body);

            StartRequestIfPending();
        }

        private void HandleBody(HttpBindBody body)
        {
            // While Connecting, the session id is taken from this response and the state
            // becomes Connected.
            if (state == State.Connecting)
            {
                sessionId = body.SessionId;
                state = State.Connected;
                OnConnected();
            }

            // Empty replies raise no event; on the first reply Connected fires before any messages
            // it carries are raised.
            if (body.Elements != null && body.Elements.Length > 0)
            {
                OnMessageRecieved(body.Elements);
            }

            if (body.Type == "terminate")
            {
                // Http connection mangaer said terminate, so do so.
                OnConnectionTerminated();
            }
        }

        private void OnConnectionTerminated()
        {
            // Read before the state is reset, so Disconnected is raised only when a Connected or
            // Disconnecting session ends. A failure while Connecting raises no event.
            var wasConnected = IsConnected || state == State.Disconnecting;
            // Clearing these makes a later Connect start a fresh session with request id "0" and
            // no leftover messages.
            sessionId = null;
            requestId = 0;
            ClearMessageQueue();
            state = State.Disconnected;
            if (wasConnected) OnDisconnected();
        }

        /// <summary>
        /// With queued messages up to two requests may be outstanding; with none, a poll starts
        /// only when nothing is outstanding. For example, if one long poll is pending and a message
        /// is queued, the count is 1, so a second request carries the message; at two, the message
        /// waits for the next completed response to call this again.
        /// </summary>
        private void StartRequestIfPending()
        {
            if (IsConnected)
            {
                bool pendingSend;

                lock (sendQueue)
                {
                    pendingSend = sendQueue.Count > 0;
                }

                lock (pendingRequests)
                {
                    if (pendingSend && pendingRequests.Count < 2)
                    {
                        StartRequest();
                    }
                    else if (!pendingSend && pendingRequests.Count == 0)
                    {
                        StartRequest();
                    }
                }
            }
        }

        private int PendingRequestCount
        {
            get
            {
                lock (pendingRequests)
                {
                    return pendingRequests.Count;
                }
            }
        }

        private void AddPendingRequest(HttpWebRequest request)
        {
            lock (pendingRequests)
            {
                pendingRequests.Add(request);
            }
        }

        private void RemovePendingRequest(HttpWebRequest request)
        {
            lock (pendingRequests)
            {
                pendingRequests.Remove(request);
            }
        }

        /// <summary>
        /// Returns null on an empty queue, which GetBody uses as an empty poll.
        /// </summary>
        private XmlElement[] TryDequeueMessage()
        {
            lock (sendQueue)
            {
                if (sendQueue.Count > 0)
                    return sendQueue.Dequeue();
            }
            return null;
        }

        private void ClearMessageQueue()
        {
            lock (sendQueue)
            {
                sendQueue.Clear();
            }
        }

        /// <summary>
        /// Only sends the terminate request when Connected; it does not wait for the server's
        /// reply.
        /// </summary>
        public void Dispose()
        {
            if (IsConnected)
                Disconnect();
        }

        #region Events
        public event EventHandler<MessageRecievedEventArgs> MessageRecived;
        public event EventHandler Connected;
        public event EventHandler Disconnected;

        /// <summary>
        /// Raised from HandleBody inside the response callback, so handlers run on whichever thread
        /// completes the HTTP request.
        /// </summary>
        protected void OnConnected()
        {
            if (Connected != null)
                Connected(this, System.EventArgs.Empty);
        }

        protected void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected(this, System.EventArgs.Empty);
        }

        protected void OnMessageRecieved(XmlElement[] data)
        {
            if (MessageRecived != null)
                MessageRecived(this, new MessageRecievedEventArgs(data));
        }
        #endregion
    }
}
