/*
 * Indexes subscriptions three ways: by resource type, by type and id, and by type, id and
 * sub-type. Each index maps its key to a set of subscriptions. One lock guards all three indexes.
 * Creation stores the key on the subscription so removal can find the right index. Lookups return
 * copies, so callers can invoke handlers outside the lock while others subscribe or unsubscribe.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class SubscriptionCatalog
    {
        private static Subscription[] noSubscriptions = new Subscription[0];

        /// <summary>
        /// Value-type keys. The comparers below define equality field by field.
        /// </summary>
        private struct TypeIdentifierKey
        {
            public Type Type;
            public int Identifier;
        }

        private struct TypeIdentifierSubTypeKey
        {
            public Type Type;
            public int Identifier;
            public Type SubType;
        }

        /// <summary>
        /// Two keys are equal when both Type and Identifier match.
        /// </summary>
        private class TypeIdentifierKeyComparer : IEqualityComparer<TypeIdentifierKey>
        {
            public bool Equals(SubscriptionCatalog.TypeIdentifierKey x, SubscriptionCatalog.TypeIdentifierKey y)
            {
                return x.Type == y.Type && x.Identifier == y.Identifier;
            }

            public int GetHashCode(SubscriptionCatalog.TypeIdentifierKey obj)
            {
                // Starts from a seed and multiplies in each field plus a constant. Under the
                // default unchecked arithmetic the products overflow and wrap instead of throwing.
                int hash = -1047578147;

                hash *= -1521134295 + obj.Type.GetHashCode();
                hash *= -1521134295 + obj.Identifier;

                return hash;
            }
        }

        /// <summary>
        /// Equal only when Type, Identifier and SubType all match.
        /// </summary>
        private class TypeIdentifierSubTypeKeyComparer : IEqualityComparer<TypeIdentifierSubTypeKey>
        {
            public bool Equals(SubscriptionCatalog.TypeIdentifierSubTypeKey x, SubscriptionCatalog.TypeIdentifierSubTypeKey y)
            {
                return x.Type == y.Type && x.Identifier == y.Identifier && x.SubType == y.SubType;
            }

            public int GetHashCode(SubscriptionCatalog.TypeIdentifierSubTypeKey obj)
            {
                int hash = -1047578147;

                hash *= -1521134295 + obj.Type.GetHashCode();
                hash *= -1521134295 + obj.Identifier;
                // SubType must be non-null here. Keys with a sub-type are built only when one was
                // given.
                hash *= -1521134295 + obj.SubType.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Holds subscriptions made with neither id nor sub-resource, i.e. for every change of a
        /// type.
        /// </summary>
        private HashSetDictionary<Type, Subscription> typeSubsciptions;

        private HashSetDictionary<TypeIdentifierKey, Subscription> typeIdSubscriptions;

        private HashSetDictionary<TypeIdentifierSubTypeKey, Subscription> typeIdSubtypeSubscriptions;

        /// <summary>
        /// One lock serializes every read and write across all three indexes.
        /// </summary>
        private object catalogLock = new object();

        public SubscriptionCatalog()
        {
            this.typeSubsciptions = new HashSetDictionary<Type, Subscription>();
            this.typeIdSubscriptions = new HashSetDictionary<TypeIdentifierKey, Subscription>(new TypeIdentifierKeyComparer());
            this.typeIdSubtypeSubscriptions = new HashSetDictionary<TypeIdentifierSubTypeKey, Subscription>(new TypeIdentifierSubTypeKeyComparer());
        }

        /// <summary>
        /// The index is chosen by which arguments are present. For example (T, null, null) goes
        /// into the type index, (T, 5, null) under TypeIdentifierKey{T,5}, and (T, 5, S) under the
        /// triple key. A null resource throws ArgumentException before anything is stored.
        /// </summary>
        public Subscription CreateSubscription(Type resource, int? id, Type subResource, NotificationHandler notification, object state)
        {
            if (resource == null)
            {
                throw new ArgumentException("Must specify resource for new event subscriptions.");
            }
            Subscription result = new Subscription(notification, state);
            if (id == null && subResource == null)
            {
                lock (catalogLock)
                {
                    // The sets allow several subscriptions under the same key.
                    typeSubsciptions.Add(resource, result);
                }
                result.Key = resource;
            }
            else if (id != null && subResource == null)
            {
                TypeIdentifierKey key = new TypeIdentifierKey { Type = resource, Identifier = id.Value };
                lock (catalogLock)
                {
                    typeIdSubscriptions.Add(key, result);
                }
                result.Key = key;
            }
            else if (id != null && subResource != null)
            {
                TypeIdentifierSubTypeKey key = new TypeIdentifierSubTypeKey
                {
                    Type = resource,
                    Identifier = id.Value,
                    SubType = subResource
                };
                lock (catalogLock)
                {
                    typeIdSubtypeSubscriptions.Add(key, result);
                }
                result.Key = key;
            }
            return result;
        }

        /// <summary>
        /// Selects the index from the runtime type of Key and returns whether the subscription was
        /// found and removed there. A Key of any other kind returns false without touching the
        /// indexes.
        /// </summary>
        public bool RemoveSubscription(Subscription subscription)
        {
            bool result;
            if (subscription.Key is Type)
            {
                lock (catalogLock)
                {
                    result = typeSubsciptions.RemoveValue((Type)subscription.Key, subscription);
                }
            }
            else if (subscription.Key is TypeIdentifierKey)
            {
                lock (catalogLock)
                {
                    result = typeIdSubscriptions.RemoveValue((TypeIdentifierKey)subscription.Key, subscription);
                }
            }
            else if (subscription.Key is TypeIdentifierSubTypeKey)
            {
                lock (catalogLock)
                {
                    result = typeIdSubtypeSubscriptions.RemoveValue((TypeIdentifierSubTypeKey)subscription.Key, subscription);
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// The set is copied into a new List inside the lock, so iterating the result later cannot
        /// collide with concurrent changes. An absent key gives false and a null out value.
        /// </summary>
        public bool TryGetSubscriptions(Type resource, out IEnumerable<Subscription> subscriptions)
        {
            subscriptions = null;
            HashSet<Subscription> subs;
            lock (catalogLock)
            {
                subs = null;
                if (typeSubsciptions.TryGetValue(resource, out subs))
                {
                    subscriptions = new List<Subscription>(subs);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as the type-only lookup, but keyed by a type and id key built from the arguments.
        /// </summary>
        public bool TryGetSubscriptions(Type resource, int id, out IEnumerable<Subscription> subscriptions)
        {
            subscriptions = null;
            HashSet<Subscription> subs;
            lock (catalogLock)
            {
                subs = null;
                if (typeIdSubscriptions.TryGetValue(new TypeIdentifierKey { Type = resource, Identifier = id }, out subs))
                {
                    subscriptions = new List<Subscription>(subs);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same again for the triple key; subResource must be non-null for hashing.
        /// </summary>
        public bool TryGetSubscriptions(Type resource, int id, Type subResource, out IEnumerable<Subscription> subscriptions)
        {
            subscriptions = null;
            HashSet<Subscription> subs;
            lock (catalogLock)
            {
                subs = null;
                if (typeIdSubtypeSubscriptions.TryGetValue(
                    new TypeIdentifierSubTypeKey
                    {
                        Type = resource,
                        Identifier = id,
                        SubType = subResource
                    }, out subs))
                {
                    subscriptions = new List<Subscription>(subs);
                    return true;
                }
            }
            return false;
        }
    }
}
