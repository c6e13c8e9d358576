/*
 * Bridges server-side resource change notifications to HTTP long-polling clients. On start it
 * builds a ConnectionManager with itself as the sink, a dispatch queue drained by a background
 * thread, and an HTTP server under the "cm/" prefix whose handler is that manager. Session
 * creation and destruction reported by the manager keep a per-session record of subscriptions
 * here, and client elements that parse as subscribe or unsubscribe requests add or drop Notify
 * subscriptions. Each fired notification or progress update becomes XML and is queued, and the
 * dispatch thread passes it to ConnectionManager.SendMessage, which queues it on the session and
 * answers any held request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    using PRITANEX.Collections;
    using PRITANEX.Logger;
    using PRITANEX.Shared.Remoting;

    using LanvoTo.Bocif;
    using LanvoTo.Bocif.Server;

    /// <summary>
    /// Notification service.
    /// </summary>
    public class NotificationService
        : BocifService, IConnectionSink, INotificationService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/INotificationService";

        /// <summary> The log. </summary>
        private static Log log = LogHandler.CreateLogger("bocif.cm");

        /// <summary>
        /// Http server
        /// </summary>
        private BocifHttpServer httpServer;

        /// <summary>
        /// Connection manager
        /// </summary>
        private ConnectionManager connectionManager;

        /// <summary>
        /// Active connections
        /// </summary>
        private Dictionary<ulong, Connection> connections;

        /// <summary>
        /// Thread used for the dispatching of messages.
        /// </summary>
        private Thread dispatchThread;

        /// <summary>
        /// Queue used to dispatch messages.
        /// </summary>
        private ConcurrentQueue<KeyValuePair<ulong, XmlElement[]>> dispatchQueue;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationService"/> class.
        /// </summary>
        public NotificationService()
            : base(NotificationService.ServiceUri) { }

        /// <summary>
        /// Called when starting the service.
        /// </summary>
        protected override void OnStart()
        {
            // The HTTP side is set up only when a port prefix is configured and the server type
            // reports support; otherwise an error is logged and no connections, queue or thread
            // exist, which stop and the sink callbacks rely on not being reached.
            if ((string.IsNullOrEmpty(m_master.getHttpPort()) == false) && BocifHttpServer.IsSupported)
            {
                // Any failure during setup is logged below and swallowed, so the service itself
                // still starts, just without the HTTP endpoint.
                try
                {
                    var authenticator = this.getLocalComponent<IAuthenticationProvider>(AuthenticationService.ServiceUri);

                    // The session table and the dispatch queue are created before the server
                    // starts, because the first request can already call SessionCreated and a
                    // subscription can already enqueue a message.
                    this.connections = new Dictionary<ulong, Connection>();
                    // This service is the sink, so the manager calls back into the IConnectionSink
                    // members below from the threads that handle requests.
                    this.connectionManager = new ConnectionManager(this);

                    this.dispatchQueue = new ConcurrentQueue<KeyValuePair<ulong, XmlElement[]>>();
                    // One background thread owns all calls into SendMessage; being a background
                    // thread, it does not keep the process alive on shutdown.
                    this.dispatchThread = new Thread(new ThreadStart(this.Dispatcher));
                    this.dispatchThread.IsBackground = true;
                    this.dispatchThread.Start();
                    
                    // Prepare HTTP server and start it
                    string prefix = m_master.getHttpPort() + "cm/";
                    this.httpServer = new BocifHttpServer("CM", prefix);

                    // The connection manager holds some requests open after ProcessRequest returns
                    // and closes each response itself in its FinishRequest.
                    this.httpServer.Handler = this.connectionManager;
                    this.httpServer.FinalizeContexts = false;
                    this.httpServer.LogRequests = false;

                    // Set up the authorizer
                    this.httpServer.Authorizer = new BocifHttpAuthorizer(
                            authenticator,
                            m_master.getIsDomainAuth(),
                            TimeSpan.FromSeconds(5),
                            StringComparer.InvariantCultureIgnoreCase);

                    // Start the server
                    this.httpServer.Start();
                }
                catch (Exception e)
                {
                    log.Error(String.Format("Error starting HTTP Server with prefix {0}.", m_master.getHttpPort()), e);
                }
            }
            else
            {
                log.Error("HTTP Server not supported on this platform.");
            }
        }

        /// <summary>
        /// Stop the service
        /// </summary>
        public override void stop(bool forced)
        {
            // Cancelling the queue makes the Dispatcher loop exit on its next check; the null
            // check covers a start that skipped the HTTP setup.
            if (this.dispatchQueue != null)
            {
                this.dispatchQueue.Cancel();
            }

            // The server is null when startup skipped the HTTP server.
            if (this.httpServer != null)
            {
                this.httpServer.Stop();
            }

            base.stop(forced);
        }

        #region IConnectionSink

        /// <summary>
        /// Create a new session object.
        /// </summary>
        void IConnectionSink.SessionCreated(ulong sessionId)
        {
            // Duplicate ids do not reach this Add, since ConnectionManager.AddConnection runs
            // first and its own dictionary Add throws on a repeated id.
            lock (this.connections)
            {
                this.connections.Add(sessionId, new Connection(sessionId));
            }
        }

        /// <summary>
        /// Drop a session object.
        /// </summary>
        void IConnectionSink.SessionDestroyed(ulong sessionId)
        {
            lock (this.connections)
            {
                Connection connection;
                if (this.connections.TryGetValue(sessionId, out connection))
                {
                    // Every subscription held by the session is unsubscribed before the record is
                    // dropped, so no further notifications are produced for it; an unknown id is
                    // ignored.
                    foreach (var subscription in connection.Subscriptions.Values)
                    {
                        Notify.Unsubscribe(subscription);
                    }

                    this.connections.Remove(sessionId);
                }
            }
        }

        /// <summary>
        /// Handle message.
        /// </summary>
        void IConnectionSink.MessageRecieved(ulong sessionId, XmlElement[] data)
        {
            ResourceChangedNotification notification = null;
            // Elements that do not parse are skipped, as are parsed ones whose Type is neither
            // "subscribe" nor "unsubscribe"; the Type match is case-sensitive.
            foreach (var xmlMessage in data)
            {
                if (ResourceChangedNotification.TryParse(xmlMessage, out notification))
                {
                    if (notification.Type == "subscribe")
                    {
                        this.AddSubscription(
                            sessionId,
                            notification.Resource,
                            notification.Identifier,
                            notification.SubResource);
                    }
                    else if (notification.Type == "unsubscribe")
                    {
                        this.RemoveSubscription(
                            sessionId,
                            notification.Resource,
                            notification.Identifier,
                            notification.SubResource);
                    }
                }
            }
        }

        #endregion IConnectionSink

        /// <summary>
        /// Add a new subscription.
        /// </summary>
        private void AddSubscription(ulong sessionId, string resource, string identifier, string subresource)
        {
            System.Type resourceType = null;
            System.Type subResourceType = null;

            int id;

            bool idIsNumeric = false;

            // Resource types are resolved before taking the lock; an empty or null subresource
            // leaves subResourceType null.
            resourceType = Resource
                .GetByName(resource)
                .HandlerType;

            if (String.IsNullOrEmpty(subresource) == false)
            {
                subResourceType = Resource
                    .GetByName(subresource)
                    .HandlerType;
            }

            // An identifier such as "42" is passed to Subscribe as 42, while "abc" or null passes
            // null; the key below still keeps the original string.
            idIsNumeric = int.TryParse(identifier, out id);

            lock (this.connections)
            {
                Connection connection;
                // A session that is no longer in the table, for example one already destroyed,
                // gets no subscription.
                if (this.connections.TryGetValue(sessionId, out connection))
                {
                    var key = new SubscriptionKey
                    {
                        Resource = resource,
                        Identifier = identifier,
                        SubResource = subresource
                    };

                    // A key that is already present is not subscribed again, so repeating a
                    // subscribe request yields one Notify subscription and one delivery per
                    // change.
                    if (connection.Subscriptions.ContainsKey(key) == false)
                    {
                        // The service's Connection is passed as state, which NotificationHandler
                        // casts back to find the session to deliver to.
                        var sub = Notify.Subscribe(
                            false,
                            resourceType,
                            idIsNumeric ? new int?(id) : null,
                            subResourceType,
                            this.NotificationHandler,
                            connection);

                        connection.Subscriptions.Add(key, sub);
                    }
                }
            }
        }

        /// <summary>
        /// Remove a subscription.
        /// </summary>
        private void RemoveSubscription(ulong sessionId, string resource, string identifier, string subresource)
        {
            lock (this.connections)
            {
                Connection connection;
                if (this.connections.TryGetValue(sessionId, out connection))
                {
                    var key = new SubscriptionKey
                    {
                        Resource = resource,
                        Identifier = identifier,
                        SubResource = subresource
                    };

                    Subscription subscription;
                    // The key is matched with SubscriptionKeyComparer, so the resource names may
                    // differ in case from the subscribe request; a missing key is a no-op.
                    if (connection.Subscriptions.TryGetValue(key, out subscription))
                    {
                        Notify.Unsubscribe(subscription);
                        connection.Subscriptions.Remove(key);
                    }
                }
            }
        }

        #region Subscriber

        /// <summary>
        /// Handle notification.
        /// </summary>
        private void NotificationHandler(NotificationEventArgs args, object state)
        {
            // State is the Connection given to Notify.Subscribe in AddSubscription.
            var connection = (Connection)state;

            // Period, when present, is written as start and end joined by a colon; Resource and
            // SubResource are mapped back from types to names.
            ResourceChangedNotification message = new ResourceChangedNotification
            {
                Type = args.Operation.ToString(),
                Resource = Resource.GetByType(args.Resource).Name,
                Identifier = args.ResourceId.ToString(),
                SubResource = args.SubResource != null ? Resource.GetByType(args.SubResource).Name : null,
                Period = args.Period != null ? args.Period.Start.ToString() + ":" + args.Period.End.ToString() : null,
                Message = args.Message
            };

            // Send the message to the client.
            this.DispatchMessage(connection.SessionId, new XmlElement[] { message.ToXmlElement() });
        }

        /// <summary>
        /// Notify progress.
        /// </summary>
        public void NotifyProgress(string sessionId, int completed, int total)
        {
            ulong sid;
            if (ulong.TryParse(sessionId, out sid))
            {
                var update = new QueryStatusNotification
                {
                    Type = "progress",
                    Status = string.Format("{0}/{1}", completed, total)
                };

                // The update goes through the dispatch queue like notifications do; for 3 of 10
                // done, Status is "3/10", and a session id that is not a number is dropped.
                this.DispatchMessage(sid, new[] { update.ToXmlElement() });
            }
        }

        #endregion Subscriber

        #region Dispatcher

        /// <summary>
        /// Connection object.
        /// </summary>
        public class Connection
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Connection"/> class.
            /// </summary>
            /// <param name="sessionId">Session id.</param>
            public Connection(ulong sessionId)
            {
                // This Connection is separate from the connection manager's type: it keeps only
                // the session id, identity and subscriptions, keyed with the comparer below.
                this.Subscriptions = new Dictionary<SubscriptionKey, Subscription>(SubscriptionKeyComparer.Instance);

                this.SessionId = sessionId;
                // Taken from the principal of the thread running SessionCreated, which is the
                // thread handling the session-creating request.
                this.Identity = System.Threading.Thread.CurrentPrincipal.Identity.Name;
            }

            /// <summary>
            /// Gets or sets session id.
            /// </summary>
            public ulong SessionId { get; set; }

            /// <summary>
            /// Gets or sets identity.
            /// </summary>
            public string Identity { get; set; }

            /// <summary>
            ///  Gets subscriptions.
            /// </summary>
            public Dictionary<SubscriptionKey, Subscription> Subscriptions { get; private set; }
        }

        /// <summary>
        /// Subscription key.
        /// </summary>
        public struct SubscriptionKey
        {
            /// <summary>
            /// Resource.
            /// </summary>
            public string Resource;

            /// <summary>
            /// Identifier.
            /// </summary>
            public string Identifier;

            /// <summary>
            /// Subresource.
            /// </summary>
            public string SubResource;
        }

        /// <summary>
        /// Subscription key comparer.
        /// </summary>
        public class SubscriptionKeyComparer : IEqualityComparer<SubscriptionKey>
        {
            /// <summary>
            /// Instance
            /// </summary>
            public static SubscriptionKeyComparer Instance = new SubscriptionKeyComparer();

            /// <summary>
            /// Resource and SubResource compare with invariant culture ignoring case, while
            /// Identifier compares exactly, so ("Task", "5") equals ("task", "5") but not ("Task",
            /// "05").
            /// </summary>
            private static StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;

            /// <summary>
            /// Initializes a new instance of the <see cref="SubscriptionKeyComparer"/> class.
            /// </summary>
            private SubscriptionKeyComparer() { }

            /// <summary>
            /// Determines equality.
            /// </summary>
            public bool Equals(SubscriptionKey x, SubscriptionKey y)
            {
                return
                    (NotificationService.SubscriptionKeyComparer.comparer.Compare(x.Resource, y.Resource) == 0) &&
                    (x.Identifier == y.Identifier) &&
                    (NotificationService.SubscriptionKeyComparer.comparer.Compare(x.SubResource, y.SubResource) == 0);
            }

            /// <summary>
            /// Gets hashcode.
            /// </summary>
            public int GetHashCode(SubscriptionKey obj)
            {
                // Folds in the same fields Equals uses, hashing names with the case-insensitive
                // comparer and the identifier ordinally, so keys that compare equal hash equal;
                // null identifier or subresource is left out of the hash.
                int hash = -1047578147;

                hash *= -1521134295 + NotificationService.SubscriptionKeyComparer.comparer.GetHashCode(obj.Resource);

                if (obj.Identifier != null)
                {
                    hash *= -1521134295 + obj.Identifier.GetHashCode();
                }

                if (obj.SubResource != null)
                {
                    hash *= -1521134295 + NotificationService.SubscriptionKeyComparer.comparer.GetHashCode(obj.SubResource);
                }

                return hash;
            }
        }

        private void Dispatcher()
        {
            // Runs until stop cancels the queue.
            while (!this.dispatchQueue.IsCancelled)
            {
                KeyValuePair<ulong, XmlElement[]> current;
                if (this.dispatchQueue.TryDequeue(out current))
                {
                    // Each message is sent inside its own try, so one failing send is logged and
                    // the loop goes on with the next; an unknown session id makes SendMessage do
                    // nothing.
                    try
                    {
                        this.connectionManager.SendMessage(current.Key, current.Value);
                    }
                    catch (Exception e)
                    {
                        log.Warn("Error while dispatching message to client", e);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatch message
        /// </summary>
        private void DispatchMessage(ulong sessionId, XmlElement[] data)
        {
            // Enqueuing decouples the notifier's thread from HTTP writing; the message is sent
            // later on the dispatch thread.
            this.dispatchQueue.Enqueue(KeyValuePair.New(sessionId, data));
        }

        #endregion Dispatcher
    }
}
