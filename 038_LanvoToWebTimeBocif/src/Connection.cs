using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    using PRITANEX.Logger;

    using LanvoTo.Bocif.Server;

    /// <summary>
    /// One client session with at most one held long-poll request and a queue of outgoing messages.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Default wait
        /// </summary>
        private const int DefaultWait = 60;

        /// <summary>
        /// Max wait
        /// </summary>
        private const int MaxWait = 300;

        /// <summary>
        /// Time to timeout after an expired <see cref="Wait"/>.
        /// </summary>
        private const int Timeout = 10;

        /// <summary>
        /// Connection manager, owner of this connection.
        /// </summary>
        private ConnectionManager cm;

        /// <summary>
        /// Current SID value.
        /// </summary>
        private ulong sid;

        /// <summary>
        /// Last seen RID on this session.
        /// </summary>
        private string rid;

        /// <summary>
        /// Wait descriptor.
        /// </summary>
        private int wait;

        /// <summary>
        /// Object to synchronize access to context and timing information.
        /// </summary>
        private object contextLock;

        /// <summary>
        /// Time the held conneciton was taken.
        /// </summary>
        private DateTime timeHeld;

        /// <summary>
        /// Time when we last received an update (done or not).
        /// </summary>
        private DateTime lastSeen;

        /// <summary>
        /// Our currently held context (will fail if multiple cwds are active).
        /// </summary>
        private HttpListenerContext heldContext;

        /// <summary>
        /// Messages queued for delivery.
        /// </summary>
        private Queue<XmlElement[]> queue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class.
        /// </summary>
        /// <param name="cm">Connection manager object.</param>
        /// <param name="request">Initial request.</param>
        /// <param name="sessionId">Session id value to use also generated.</param>
        public Connection(ConnectionManager cm, HttpBindBody request, ulong sessionId)
        {
            this.cm = cm;

            this.sid = sessionId;
            // The client's request id is echoed back in the create response.
            this.rid = request.RequestIdSpecified ? request.RequestId : null;
            this.wait = request.WaitSpecified ? request.Wait : -1;
            this.queue = new Queue<XmlElement[]>();
            this.contextLock = new Object();

            // A missing, negative or too-large wait falls back to the default, e.g. 500 becomes 60
            // seconds.
            if ((this.wait < 0) || (this.wait > Connection.MaxWait))
            {
                this.wait = Connection.DefaultWait;
            }
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        public ulong SessionId
        {
            get
            {
                return this.sid;
            }
        }

        /// <summary>
        /// Gets the the time of next timeout.
        /// </summary>
        public DateTime TimeOfTimeout
        {
            // Example: wait 60 held at 12:00:00 times out at 12:01:10; with nothing held it is
            // lastSeen plus 10 seconds.
            get
            {
                lock (this.contextLock)
                {
                    // If there is a held context the count the wait plus timeout.
                    // If not count the plain timeout.
                    return this.heldContext != null ?
                        this.timeHeld.AddSeconds(this.wait + Connection.Timeout) :
                        this.lastSeen.AddSeconds(Connection.Timeout);
                }
            }
        }

        /// <summary>
        /// Update last seen.
        /// </summary>
        private void UpdateLastSeen()
        {
            lock (this.contextLock)
            {
                this.lastSeen = DateTime.Now;
            }
        }

        /// <summary>
        /// Try and hold the request.
        /// </summary>
        /// <returns>True if allowed to hold the request otherwise false.</returns>
        public bool TryHoldContext(HttpListenerContext context)
        {
            lock (this.contextLock)
            {
                // A second hold is refused so an earlier request is never lost without an answer.
                if (this.heldContext != null)
                {
                    return false;
                }

                this.timeHeld = DateTime.Now;
                this.heldContext = context;

                // Holding counts as activity; the lock is reentrant so this call is allowed inside
                // it.
                this.UpdateLastSeen();
                return true;
            }
        }

        /// <summary>
        /// Enqueue a message for delivery.
        /// </summary>
        public void EnqueueMessage(XmlElement[] message)
        {
            lock (this.contextLock)
            {
                this.queue.Enqueue(message);
            }
        }

        /// <summary>
        /// Try to get expiry for a held reques.t
        /// </summary>
        public bool TryGetWaitExpiry(out DateTime expiry)
        {
            lock (this.contextLock)
            {
                // The wait expires at timeHeld plus wait seconds, Timeout seconds before the
                // session does.
                expiry = (this.heldContext != null) ?
                    this.timeHeld.AddSeconds(this.wait) : DateTime.MinValue;

                return this.heldContext != null;
            }
        }

        /// <summary>
        /// Try and get a held context along with a queued message.
        /// </summary>
        public bool TryGetHeldContextAndMessage(out HttpListenerContext context, out HttpBindBody body)
        {
            lock (this.contextLock)
            {
                if (this.heldContext != null)
                {
                    if (this.queue.Count > 0)
                    {
                        // Both calls take the same lock again, so the pair is taken atomically.
                        this.TryGetHeldContext(out context);
                        this.TryGetQueuedMessage(out body);

                        return true;
                    }
                }
            }

            context = null;
            body = null;

            return false;
        }

        /// <summary>
        /// Try and get a held context.
        /// </summary>
        public bool TryGetHeldContext(out HttpListenerContext context)
        {
            lock (this.contextLock)
            {
                context = this.heldContext;
                this.heldContext = null;
                // Resetting timeHeld means a later timeout is measured from last seen again.
                this.timeHeld = DateTime.MinValue;

                return context != null;
            }
        }

        /// <summary>
        /// Try and get a queued message (if any).
        /// </summary>
        public bool TryGetQueuedMessage(out HttpBindBody body)
        {
            lock (this.contextLock)
            {
                if (this.queue.Count > 0)
                {
                    // Only one queued message is sent per response; the rest wait for later polls.
                    body = new HttpBindBody
                    {
                        SessionIdSpecified = true,
                        SessionId = this.sid.ToString(),
                        Elements = this.queue.Dequeue()
                    };

                    return true;
                }
            }

            body = null;

            return false;
        }

        /// <summary>
        /// Get the appropriate create response.
        /// </summary>
        public HttpBindBody GetCreateResponse()
        {
            // Update last seen, since the messages arriving during creation might be continueously
            this.UpdateLastSeen();

            // The request id is marked as present only when the client sent a non-empty one.
            return new HttpBindBody
            {
                SessionIdSpecified = true,
                SessionId = this.sid.ToString(),
                RequestIdSpecified = !String.IsNullOrEmpty(this.rid),
                RequestId = this.rid,
                Wait = this.wait,
                WaitSpecified = true
            };
        }

        /// <summary>
        /// Get the appropriate terminate response.
        /// </summary>
        public HttpBindBody GetTerminateResponse()
        {
            // The terminate response carries no session id.
            return new HttpBindBody
            {
                Type = "terminate"
            };
        }

        /// <summary>
        /// Return body for an empty response.
        /// </summary>
        public HttpBindBody GetEmptyResponse()
        {
            // Update last seen, since the messages arriving during creation might be continueously
            this.UpdateLastSeen();

            return new HttpBindBody
            {
                SessionIdSpecified = true,
                SessionId = this.sid.ToString()
            };
        }
    }
}
