/*
 * Subscriptions are kept as three-part keys (resource, identifier, subresource) in a locked list.
 * Subscribe and Unsubscribe change the list and send the change at once, but only while the BOSH
 * session is connected. On connect, the whole list goes out as one subscribe message before
 * Connected is raised. Incoming elements are parsed as resource changes or progress status and
 * raised through Dispatch.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LanvoTo.WebTime.Bocif.Client
{
    /// <summary>
    /// Change notifications over the BOSH long-poll at "cm/" beside the REST root. Subscriptions
    /// are kept and sent again on every (re)connect; events run through the dispatcher, except
    /// UndispatchedRequestProgress which runs on the receiving thread.
    /// </summary>
    public class NotificationClient : IDisposable
    {
        private readonly NotificationDispatcher dispatcher;
        /// <summary>
        /// Every entry has exactly three elements, and identifier or subresource may be null;
        /// IndexOf uses string equality, so null matches null.
        /// </summary>
        private readonly List<string[]> subscriptions = new List<string[]>();

        public NotificationClient(HttpClient httpClient, NotificationDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            BoshClient = BoshClient.FromHttpClient(httpClient);
            BoshClient.Connected += OnBoshConnected;
            BoshClient.MessageRecived += OnMessageRecived;
        }

        public BoshClient BoshClient { get; private set; }

        public ISessionProvider SessionProvider
        {
            // Assigning this to an HttpClient's SessionProvider makes its requests carry the BOSH
            // session id as X-BocifSession.
            get { return BoshClient; }
        }

        public bool IsConnected
        {
            get { return BoshClient.IsConnected; }
        }

        public event EventHandler Connected;
        public event EventHandler<ResourceChangedEventArgs> ResourceChanged;
        public event EventHandler<RequestProgressEventArgs> RequestProgress;
        public event EventHandler<RequestProgressEventArgs> UndispatchedRequestProgress;

        public void Connect()
        {
            BoshClient.Connect(new Uri("cm/", UriKind.Relative));
        }

        public void Subscribe(ResourceClient client)
        {
            Subscribe(client.Name, null, null);
        }

        public void Subscribe(ResourceClient client, string identifier)
        {
            Subscribe(client.Name, identifier, null);
        }

        public void Subscribe(string resource, string identifier)
        {
            Subscribe(resource, identifier, null);
        }

        public void Subscribe(string resource, string identifier, string subResource)
        {
            var key = new[] { resource, identifier, subResource };
            lock (subscriptions)
            {
                // A duplicate is not stored twice, but the subscribe message is still sent;
                // Unsubscribe likewise sends even for a key it did not hold.
                if (IndexOf(key) < 0)
                    subscriptions.Add(key);
            }
            Send("subscribe", key);
        }

        public void Unsubscribe(string resource, string identifier)
        {
            Unsubscribe(resource, identifier, null);
        }

        public void Unsubscribe(string resource, string identifier, string subResource)
        {
            var key = new[] { resource, identifier, subResource };
            lock (subscriptions)
            {
                int index = IndexOf(key);
                if (index >= 0)
                    subscriptions.RemoveAt(index);
            }
            Send("unsubscribe", key);
        }

        public void Dispose()
        {
            BoshClient.Dispose();
        }

        private int IndexOf(string[] key)
        {
            return subscriptions.FindIndex(s => s[0] == key[0] && s[1] == key[1] && s[2] == key[2]);
        }

        private void Send(string type, params string[][] keys)
        {
            // Before the session is up the kept subscriptions go out on connect.
            if (!BoshClient.IsConnected || keys.Length == 0)
                return;
            // All keys go out as elements of one message; a reconnect with three kept
            // subscriptions sends one message holding three subscribe elements.
            var message = new XmlElement[keys.Length];
            for (int i = 0; i < keys.Length; i++)
                message[i] = new ResourceChangedNotification { Type = type, Resource = keys[i][0], Identifier = keys[i][1], SubResource = keys[i][2] }.ToXmlElement();
            BoshClient.SendMessage(message);
        }

        private void OnBoshConnected(object sender, EventArgs e)
        {
            string[][] keys;
            lock (subscriptions)
            {
                // The snapshot is taken under the lock and sent outside it, so SendMessage is
                // never called while the lock is held.
                keys = subscriptions.ToArray();
            }
            Send("subscribe", keys);
            Dispatch(Connected, e);
        }

        private void OnMessageRecived(object sender, MessageRecievedEventArgs e)
        {
            foreach (var element in e.GetData())
            {
                ResourceChangedNotification change;
                QueryStatusNotification status;
                if (ResourceChangedNotification.TryParse(element, out change))
                {
                    Dispatch(ResourceChanged, new ResourceChangedEventArgs(change));
                }
                else if (QueryStatusNotification.TryParse(element, out status) && status.Type == "progress")
                {
                    var args = RequestProgressEventArgs.Parse(status);
                    // When Parse gives no arguments, neither progress event is raised.
                    if (args == null)
                        continue;
                    // The undispatched handlers run first and synchronously, before the dispatched
                    // RequestProgress is queued or run.
                    var handler = UndispatchedRequestProgress;
                    if (handler != null)
                        handler(this, args);
                    Dispatch(RequestProgress, args);
                }
            }
        }

        private void Dispatch<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            // The handler delegate is captured when Dispatch is called, so handlers added before
            // the dispatcher runs the action are not called for this event.
            if (handler != null)
                Dispatch(new Action(() => handler(this, args)));
        }

        private void Dispatch(EventHandler handler, EventArgs args)
        {
            if (handler != null)
                Dispatch(new Action(() => handler(this, args)));
        }

        private void Dispatch(Action action)
        {
            // The dispatcher is invoked as a delegate taking the action; without one, handlers run
            // on whichever thread raised the BOSH event.
            if (dispatcher != null)
                dispatcher(action);
            else
                action();
        }
    }
}
