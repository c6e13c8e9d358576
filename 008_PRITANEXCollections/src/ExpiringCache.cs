/*
 * Caches values with a sliding expiry: each add or successful read sets an entry's expiry to now
 * plus the timeout. A dictionary finds entries by key while a linked list holds them in expiry
 * order, since every touched entry gets the latest expiry and moves to the tail. A one-shot timer
 * runs the cleanup, which drops expired entries from the head and sets the timer again for the
 * next expiry. All list and dictionary access happens under one lock, which the timer callback
 * also takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Implements a collection with an expiring least-recently-used policy.
    /// 
    /// Items in the collection will be evicted from the collection when they have
    /// exceeded the specified timeout.
    /// </summary>
    public class ExpiringCache<K,V>
    {
        struct CacheItem
        {
            public K Key;
            public V Value;
            public DateTime Expiry;
        }

        object cacheLock = new object();
        TimeSpan timeout;
        Timer timer;
        Dictionary<K, LinkedListNode<CacheItem>> items;
        LinkedList<CacheItem> expiryList;

        public ExpiringCache(TimeSpan timeout, IEqualityComparer<K> comparer)
        {
            this.timeout = timeout;
            items = new Dictionary<K, LinkedListNode<CacheItem>>(comparer);
            expiryList = new LinkedList<CacheItem>();
            // A period of -1 milliseconds turns off repetition; OnCleanup resets the due time each
            // time it runs.
            timer = new Timer(OnCleanup, null, timeout, TimeSpan.FromMilliseconds(-1));
        }

        public bool TryGetValue(K key, out V value)
        {
            lock (cacheLock)
            {
                LinkedListNode<CacheItem> existing;
                if (items.TryGetValue(key, out existing))
                {
                    value = existing.Value.Value;
                    // CacheItem is a struct and the node's Value hands back a copy, so a whole new
                    // item is stored to change the expiry.
                    existing.Value = new CacheItem
                    {
                        Expiry = DateTime.Now + timeout,
                        Key = key,
                        Value = value
                    };

                    // Moving the node to the tail keeps the list sorted by expiry.
                    expiryList.Remove(existing);
                    expiryList.AddLast(existing);
                    return true;
                }
                else
                {
                    value = default(V);
                    return false;
                }
            }
        }

        public void Add(K key, V value)
        {
            lock (cacheLock)
            {
                LinkedListNode<CacheItem> existing;
                if (items.TryGetValue(key, out existing))
                {
                    existing.Value = new CacheItem
                    {
                        Expiry = DateTime.Now + timeout,
                        Key = key,
                        Value = value
                    };
                    expiryList.Remove(existing);
                    expiryList.AddLast(existing);
                }
                else
                {
                    var node = new LinkedListNode<CacheItem>(new CacheItem
                    {
                        Expiry = DateTime.Now + timeout,
                        Key = key,
                        Value = value
                    });

                    items.Add(key, node);
                    expiryList.AddLast(node);                    
                }
            }
        }

        public void Remove(K key)
        {
            lock (cacheLock)
            {
                LinkedListNode<CacheItem> existing;
                if (items.TryGetValue(key, out existing))
                {
                    expiryList.Remove(existing);
                    items.Remove(key);
                }
            }
        }

        void OnCleanup(object state)
        {
            var now = DateTime.Now;

            LinkedListNode<CacheItem> expiring, removing;

            lock (cacheLock)
            {
                expiring = expiryList.First;
                // Because the list is sorted, the walk stops at the first entry that has not
                // expired.
                while (expiring != null && expiring.Value.Expiry <= now)
                {
                    removing = expiring;
                    expiring = expiring.Next;
                    items.Remove(removing.Value.Key);
                    expiryList.Remove(removing);
                }
            }
          
            // With a 10 second timeout and entries expiring at 10 and 14 seconds, a cleanup at 10
            // removes the first and waits 4 seconds; the loop only stops on an unexpired entry, so
            // the wait is positive. An empty list waits one full timeout.
            var nextTimeout = expiring != null ? expiring.Value.Expiry - now : timeout;
            timer.Change(nextTimeout, TimeSpan.FromMilliseconds(-1));
        }
    }
}
