/*
 * Central hub for resource change notifications. The Created, Updated, Deleted, Error and
 * SubResourceUpdated helpers map an entity handler to its handler type and pass through
 * ResourceChangedInternal. Before commit, that method calls the pre-commit subscribers at once and
 * queues a last post-commit action with the same arguments. After commit, it calls the post-commit
 * subscribers directly. Subscribers sit in two static catalogs that are shared by the whole
 * process. Subscribe picks a catalog by its flag and records the choice on the subscription, which
 * Unsubscribe later uses to find the right catalog.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Logger;

namespace LanvoTo.WebTime.Bocif
{
    public static class Notify
    {
        private static Log log = LogHandler.CreateLogger("notify");

        /// <summary>
        /// Two separate registries: one reached before the transaction commits, the other only
        /// after it.
        /// </summary>
        private static SubscriptionCatalog preCommitCatalog = new SubscriptionCatalog();
        private static SubscriptionCatalog postCommitCatalog = new SubscriptionCatalog();

        /// <summary>
        /// Subscriptions are keyed by this handler type rather than by the handler instance, so
        /// every instance of one handler shares the same subscribers.
        /// </summary>
        private static Type GetResourceType<E, R, F>(EntityHandler<E, R, F> resource)
            where R : class
            where F : ResourceFilter, new()
        {
            return Resource.GetByType(resource.GetType()).HandlerType;
        }

        /// <summary>
        /// The Created, Updated and Deleted overloads differ only in operation and in the optional
        /// period and message. None of them passes a sub-resource or an error.
        /// </summary>
        public static void ResourceCreated<E, R, F>(this EntityHandler<E, R, F> resource, int id)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Create, GetResourceType(resource), id, null, null, null, null);
        }

        public static void ResourceCreated<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Create, GetResourceType(resource), id, null, period, null, null);
        }

        public static void ResourceCreated<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period, string message)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Create, GetResourceType(resource), id, null, period, null, message);
        }

        public static void ResourceUpdated<E, R, F>(this EntityHandler<E, R, F> resource, int id)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Update, GetResourceType(resource), id, null, null, null, null);
        }

        public static void ResourceUpdated<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Update, GetResourceType(resource), id, null, period, null, null);
        }

        public static void ResourceUpdated<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period, string message)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Update, GetResourceType(resource), id, null, period, null, message);
        }

        public static void ResourceDeleted<E, R, F>(this EntityHandler<E, R, F> resource, int id)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Delete, GetResourceType(resource), id, null, null, null, null);
        }

        public static void ResourceDeleted<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Delete, GetResourceType(resource), id, null, period, null, null);
        }

        public static void ResourceDeleted<E, R, F>(this EntityHandler<E, R, F> resource, int id, ViewPeriod period, string message)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Delete, GetResourceType(resource), id, null, period, null, message);
        }

        /// <summary>
        /// Not extension methods, unlike the others; the exception's text becomes the notification
        /// message.
        /// </summary>
        public static void ResourceError<E, R, F>(EntityHandler<E, R, F> resource, int id, Exception error)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Error, GetResourceType(resource), id, null, null, error, null);
        }

        public static void ResourceError<E, R, F>(EntityHandler<E, R, F> resource, int id, ViewPeriod period, Exception error)
            where R : class
            where F : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Error, GetResourceType(resource), id, null, period, error, null);
        }

        /// <summary>
        /// Also passes the sub-resource handler type, which lets type+id+subtype subscribers be
        /// reached besides the broader ones.
        /// </summary>
        public static void SubResourceUpdated<E, R, F, Es, Rs, Fs>(this EntityHandler<E, R, F> mainResource, int mainResourceId, EntityHandler<Es, Rs, Fs> subResource)
            where R : class
            where F : ResourceFilter, new()
            where Rs : class
            where Fs : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Update, GetResourceType(mainResource), mainResourceId, GetResourceType(subResource), null, null, null);
        }

        public static void SubResourceUpdated<E, R, F, Es, Rs, Fs>(this EntityHandler<E, R, F> mainResource, int mainResourceId, EntityHandler<Es, Rs, Fs> subResource, ViewPeriod period)
            where R : class
            where F : ResourceFilter, new()
            where Rs : class
            where Fs : ResourceFilter, new()
        {
            ResourceChangedInternal(ResourceOperation.Update, GetResourceType(mainResource), mainResourceId, GetResourceType(subResource), period, null, null);
        }

        private static void ResourceChangedInternal(ResourceOperation operation, Type resource, int id, Type subResource, ViewPeriod period, Exception error, string message)
        {
            // An error, when given, replaces the message with error.ToString().
            NotificationEventArgs args = new NotificationEventArgs(operation, resource, id, subResource, period, error == null ? message : error.ToString());
            // Pre-commit subscribers hear about the change inside the transaction. The queued
            // PostNotificationAction carries the same args for post-commit delivery, so
            // post-commit subscribers are only reached after commit.
            if (!QueryContext.IsCommitted)
            {
                NotifyAllSubscriptions(preCommitCatalog, args);
                QueryContext.PostActions.AddLastPostCommit(new PostNotificationAction(args));
            }
            else
            {
                NotifyAllSubscriptions(postCommitCatalog, args);
            }
        }

        /// <summary>
        /// Looks up three levels, broad to narrow. For an update of type T, id 5 and sub-resource
        /// S, it calls subscribers to T, then to (T,5), then to (T,5,S). A subscription to (T,7) is
        /// not called. Each subscription is filed under a single key, so it is called at most once
        /// per event.
        /// </summary>
        private static void NotifyAllSubscriptions(SubscriptionCatalog catalog, NotificationEventArgs args)
        {
            IEnumerable<Subscription> subscriptions;
            if (catalog.TryGetSubscriptions(args.Resource, out subscriptions))
            {
                NotifySubscriptions(subscriptions, args);
            }
            if (catalog.TryGetSubscriptions(args.Resource, args.ResourceId, out subscriptions))
            {
                NotifySubscriptions(subscriptions, args);
            }
            // With no sub-resource in the event, no triple key is built and that level is skipped.
            if (args.SubResource != null && catalog.TryGetSubscriptions(args.Resource, args.ResourceId, args.SubResource, out subscriptions))
            {
                NotifySubscriptions(subscriptions, args);
            }
        }

        /// <summary>
        /// Delivers a batch of notifications to the post-commit catalog only, one at a time in the
        /// given order.
        /// </summary>
        public static void NotifyPostCommit(IEnumerable<NotificationEventArgs> notifications)
        {
            foreach (NotificationEventArgs n in notifications)
            {
                NotifyAllSubscriptions(postCommitCatalog, n);
            }
        }

        /// <summary>
        /// Each subscriber is isolated: a throwing handler is logged and the rest are still called.
        /// </summary>
        private static void NotifySubscriptions(IEnumerable<Subscription> subscriptions, NotificationEventArgs args)
        {
            foreach (Subscription subscription in subscriptions)
            {
                try
                {
                    subscription.Notify(args);
                }
                catch (Exception ex)
                {
                    log.Warn("Error while notifying subscription", ex);
                }
            }
        }

        /// <summary>
        /// A null id subscribes to every id of the resource type.
        /// </summary>
        public static Subscription Subscribe<E, R, F>(bool preCommit, EntityHandler<E, R, F> resource, int? id, NotificationHandler notification, object state)
            where R : class
            where F : ResourceFilter, new()
        {
            return Subscribe(preCommit, GetResourceType(resource), id, null, notification, state);
        }

        public static Subscription Subscribe<E, R, F, Es, Rs, Fs>(bool preCommit, EntityHandler<E, R, F> resource, int? id, EntityHandler<Es, Rs, Fs> subResource, NotificationHandler notification, object state)
            where R : class
            where F : ResourceFilter, new()
            where Rs : class
            where Fs : ResourceFilter, new()
        {
            return Subscribe(preCommit, GetResourceType(resource), id, GetResourceType(subResource), notification, state);
        }

        /// <summary>
        /// IsPreCommit is recorded so that Unsubscribe removes the subscription from the same
        /// catalog it was added to.
        /// </summary>
        public static Subscription Subscribe(bool preCommit, Type resource, int? id, Type subResource, NotificationHandler notification, object state)
        {
            Subscription result;
            if (preCommit)
            {
                result = preCommitCatalog.CreateSubscription(resource, id, subResource, notification, state);
            }
            else
            {
                result = postCommitCatalog.CreateSubscription(resource, id, subResource, notification, state);
            }
            result.IsPreCommit = preCommit;
            return result;
        }

        public static void Unsubscribe(Subscription subscription)
        {
            if (subscription.IsPreCommit)
            {
                preCommitCatalog.RemoveSubscription(subscription);
            }
            else
            {
                postCommitCatalog.RemoveSubscription(subscription);
            }
        }
    }
}
