/*
 * A subscription couples a notification handler with caller state and the catalog key it is filed
 * under. NotificationEventArgs is the immutable description of one change that handlers receive.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public class Subscription
    {
        /// <summary>
        /// Set by SubscriptionCatalog to a Type, a type+id key or a type+id+subtype key; the
        /// runtime type of the key tells RemoveSubscription which index to search.
        /// </summary>
        public object Key { get; internal set; }

        public bool IsPreCommit { get; internal set; }

        private object state;

        private NotificationHandler notification;

        internal Subscription(NotificationHandler notification, object state)
        {
            this.notification = notification;
            this.state = state;
        }

        /// <summary>
        /// The state given at subscription time is passed back with every event.
        /// </summary>
        public void Notify(NotificationEventArgs args)
        {
            notification(args, state);
        }
        
        /// <summary>
        /// Removes the subscription through Notify, which uses IsPreCommit to pick the catalog.
        /// </summary>
        public void Unsubscribe()
        {
            LanvoTo.WebTime.Bocif.Notify.Unsubscribe(this);
        }
    }

    public class NotificationEventArgs
    {
        public ResourceOperation Operation { get; private set; }

        public Type Resource { get; private set; }

        public int ResourceId { get; private set; }

        public Type SubResource { get; private set; }

        public ViewPeriod Period { get; private set; }

        /// <summary>
        /// Holds either the caller's message or an exception's text.
        /// </summary>
        public string Message { get; private set; }

        internal NotificationEventArgs(ResourceOperation operation, Type resource, int resourceId, Type subResource, ViewPeriod period, string message)
        {
            this.Operation = operation;
            this.Resource = resource;
            this.ResourceId = resourceId;
            this.SubResource = subResource;
            this.Period = period;
            this.Message = message;
        }
    }
}
