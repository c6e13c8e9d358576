using System;
using System.Collections.Generic;
using PRITANEX.Logger;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Base class for entity handlers of resources which are allowed to have sub-elements, e.g. Activity or Account.
    /// </summary>
    public abstract class HierarchicalEntityHandler<E, R, F> : ManagedEntityHandler<E, R, F>
        where E : class
        where R : class
        where F : ResourceFilter, new()
    {
        /// <summary>
        /// Collects cache keys of resources created and of resources to delete across a whole
        /// nested update.
        /// </summary>
        protected class HierarchicalUpdateContext
        {
            public Dictionary<string, R> Added = new Dictionary<string, R>();
            public Dictionary<string, R> Removed = new Dictionary<string, R>();
        }

        static Log log = LogHandler.CreateLogger("query");

        protected HierarchicalUpdateContext UpdateContext { get; set; }

        /// <summary>
        /// A null collection changes nothing; it does not delete the existing entries.
        /// </summary>
        public override void UpdateCollection(IEnumerable<R> resources)
        {
            if (resources != null)
            {
                var context = new HierarchicalUpdateContext();
                UpdateSubCollection(resources, context);

                // An entry created under one parent that was scheduled for removal under another
                // is kept, so moving an item does not delete it.
                foreach (var kvp in context.Added)
                {
                    context.Removed.Remove(kvp.Key);
                }

                // RemoveAllCacheKeys removes the keys of remRes from Removed; without that the
                // loop would never end.
                while (context.Removed.Any())
                {
                    var remRes = context.Removed.FirstOrNull().Value;
                    RemoveAllCacheKeys(context.Removed, remRes, true);
                    Delete(remRes);
                }

            }
        }

        protected void CreateSubCollection(IEnumerable<R> resources, HierarchicalUpdateContext updateContext)
        {
            // Without a context there is no parent, so this is a plain top-level create.
            if (updateContext == null)
            {
                CreateCollection(resources);
                return;
            }

            // On sub collections we will not override the collection position since this would have an effect
            // on the order of root collections. Create and update functions cann't know the parent collection position
            // so we would loose the root collection position and randomize dthe data.
            UpdateSubCollection(resources, updateContext);
        }

        protected void UpdateSubCollection(IEnumerable<R> resources, HierarchicalUpdateContext updateContext)
        {
            // An empty sub collection leaves the existing entries alone and removes nothing.
            if (resources == null || resources.Count() == 0)
            {
                return;
            }

            using (PushCurrent())
            {
                // The context is exposed while nested handlers run and is cleared in finally even
                // on failure.
                UpdateContext = updateContext;
                try
                {
                    // Create a put of all cached values
                    // which are set to remove by default
                    Dictionary<string, R> cached = new Dictionary<string, R>();
                    HashSet<R> hov = new HashSet<R>();

                    // Get all existing cacheentries and add
                    // them to my resource dictionary
                    // so we have mark them to be deleted if
                    // they are not in our current update array
                    List<KeyValuePair<E, R>> ent = GetQuery().GetResults().ToList();
                    foreach (var item in ent)
                    {
                        AddAllCacheKeys(cached, item.Value, true);
                        StoreInCache(item.Value, item.Key);
                        hov.Add(item.Value);
                    }

                    var outerPosition = CollectionPosition;
                    CollectionPosition = 0;

                    foreach (var resource in resources)
                    {
                        R resToRemove;

                        // Look up the resource in the existing entries
                        if (TryFindAnyCacheKey(cached, resource, out resToRemove, false))
                        {
                            // Update the existing one
                            CreateOrUpdateInternal(null, resource, false, true);

                            // Update it and remove it from the delete list
                            hov.Remove(resToRemove);
                        }
                        else
                        {
                            CreateOrUpdateInternal(null, resource, true, true);
                            // New entries are recorded so UpdateCollection will not delete them if
                            // they also show up as removed.
                            AddAllCacheKeys(updateContext.Added, resource, false);
                        }
                        // Position counts from 0 in input order within this sub collection.
                        CollectionPosition++;
                    }

                    // Clean up
                    CollectionPosition = outerPosition;
                    // Remove everything from the old list which is still marked to remove
                    foreach (var item in hov)
                    {
                        // Entries that were not in the input are only marked here; they are
                        // deleted after the whole tree has been processed.
                        AddAllCacheKeys(updateContext.Removed, item, true);
                    }
                }
                finally
                {
                    UpdateContext = null;
                }
            }
        }
    }
}
