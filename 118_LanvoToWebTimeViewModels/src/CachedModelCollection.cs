/*
 * Caches the full list of one resource type, but only while the notification connection is up. The
 * list is dropped when the server reports a change to that resource or when the connection comes
 * up again. The constructor hooks the notification events, and their handlers clear the list.
 * GetItems reloads the list lazily under the same lock, and without a connection it calls the
 * loader on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class CachedModelCollection<T>
        where T : class
    {
        #region Fields

        /// <summary>
        /// Guards items, so a load in GetItems and a reset in InvalidateCollection never overlap.
        /// </summary>
        object loadLock;
        string resourceName;
        List<T> items;
        Func<ResourceClient<T>> client;
        Func<ResourceClient<T>, IEnumerable<T>> loader;

        #endregion

        #region Constructors

        public CachedModelCollection(Func<ResourceClient<T>> client, Func<ResourceClient<T>, IEnumerable<T>> loader)
        {
            // Load all items from a resource item, load only all items when notification connection is available.
            this.loadLock = new object();
            // The name is read once here, so ResourceChanged events can be matched without
            // building a client for each event.
            this.resourceName = client().Name;
            this.client = client;
            this.loader = loader;

            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.Connected += NotificationsConnected;
                BocifModel.Current.Notifications.ResourceChanged += OnCollectionUpdated;

                // The Connected handler subscribes only on a later connect, so a connection that
                // is already open is subscribed here.
                if (BocifModel.Current.Notifications.IsConnected)
                    RegisterUpdateNotification();
            }
        }

        #endregion

        #region Methods

        protected virtual void RegisterUpdateNotification()
        {
            BocifModel.Current.Notifications.Subscribe(client());
        }

        void OnCollectionUpdated(object sender, ResourceChangedEventArgs args)
        {
            // Names are matched ignoring case: "Employee" and "employee" both clear the cache, and
            // events for any other resource are ignored.
            if (StringComparer.InvariantCultureIgnoreCase.Compare(args.Resource, resourceName) == 0)
                InvalidateCollection();
        }

        void NotificationsConnected(object sender, EventArgs e)
        {
            RegisterUpdateNotification();
            // After a connect, the subscription is renewed and any list cached earlier is dropped,
            // so the next GetItems reloads it.
            InvalidateCollection();
        }

        /// <summary>
        /// Get a collection of items by invoking the model.
        /// </summary>
        public IEnumerable<T> GetItems()
        {
            lock (loadLock)
            {
                // Only cache all the items when the notification connection is connected and available.
                if (BocifModel.Current.Notifications != null && BocifModel.Current.Notifications.IsConnected)
                {
                    if (this.items == null)
                    {
                        this.items = loader(client()).ToList();
                    }
                    return this.items;
                }
                else
                {
                    // Without a connection no change events arrive, so nothing is cached and the
                    // loader's sequence is returned as it is.
                    return loader(client());
                }
            }
        }

        /// <summary>
        /// Invalidate a collection.
        /// </summary>
        public void InvalidateCollection()
        {
            lock (loadLock)
            {
                this.items = null;
            }
        }

        #endregion
    }
}
