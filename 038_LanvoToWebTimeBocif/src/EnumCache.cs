/*
 * Keeps one preloaded handler per type for the life of the process. The first Get for a type
 * creates the handler, calls Preload and stores it, and later calls return that same instance. A
 * single static lock covers both lookup and Preload, so one type's preload holds up Get for every
 * type.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
    public class EnumCache
    {
        private static Dictionary<Type, object> cache = new Dictionary<Type, object>();
        private static object initLock = new object();

        public static T Get<T>(bool withLock = false) where T : IEnumEntityHandler, new()
        {
            T retval;

            lock (initLock)
            {
                object tmp;
                if (cache.TryGetValue(typeof(T), out tmp))
                {
                    retval = (T)tmp;
                }
                else
                {
                    retval = new T();

                    // Can only be done once, otherwise nested loading will occur
                    if (withLock)
                    {
                        using (QueryContext.Entities.Database.BeginTransaction())
                        {
                            retval.Preload();
                            QueryContext.Entities.Database.Commit();
                        }
                    }
                    else
                    {
                        retval.Preload();
                    }

                    cache[typeof(T)] = retval;
                }
            }
            
            return retval;
        }
    }
}
