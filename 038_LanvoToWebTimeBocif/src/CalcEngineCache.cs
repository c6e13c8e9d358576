/*
 * Keeps one calc engine per engine id in a process-wide dictionary. Each engine is built from a
 * configuration read from the CalcEngineInstance entity, passed to the manager service found
 * through QueryContext, and then given the shared standard-interval map. An instance of this class
 * can also keep its own updatedCalcEngines overrides. InvalidateCalcEngine marks an id there so
 * that GetCalcEngine, working against the cache reached through QueryContext.CalcEngineCache,
 * builds a fresh engine for that id and keeps it there, while a post-commit action removes the
 * shared entry. Constructing an instance loads the list of engine types once per process.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;

using LanvoTo.Contracts;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class CalcEngineCache
    {
        private static Log log = LogHandler.CreateLogger("query.calcengine");

        static ICalcEngineManager GetCalcEngineManager()
        {
            return QueryContext.GetService<ICalcEngineManager>(calcEngineManagerUri);
        }

        private static string calcEngineManagerUri = "LanvoTo.zalnebex.se/CalcEngines/Manager";

        private static Dictionary<int, ICalcEngine> calcEngineInstances = new Dictionary<int, ICalcEngine>();
        private static object calcEngineInstanceLock = new object();

        /// <summary>
        /// Volatile so that the unlocked first check in InitializeTypeCache sees calcEngineTypes
        /// only after it is assigned, since the flag is set after the list.
        /// </summary>
        private static volatile bool areCalcEngineTypesLoaded = false;
        private static object calcEngineTypeLock = new object();

        private static void InitializeTypeCache()
        {
            if (!areCalcEngineTypesLoaded)
            {
                lock (calcEngineTypeLock)
                {
                    if (!areCalcEngineTypesLoaded)
                    {
                        // The manager's types are copied into a list that GetCalcEngineTypes later
                        // returns as is; it stays null until the first instance is constructed.
                        calcEngineTypes = new List<CalcEngineTypeIdentifier>(GetCalcEngineManager().GetCalcEngineTypes());
                        areCalcEngineTypesLoaded = true;
                    }
                }
            }
        }


        private static CalcEngineConfig GetCalcEngineConfiguration(int calcEngineId)
        {
            // Loads the instance row together with its interval subtype links, which become the
            // ScheduleIntervals references below.
            var calcEngineInstance = QueryContext.Entities.CalcEngineInstance.LoadById(calcEngineId, true, new Include<CalcEngineInstance.Operands>(i => i.CalcEngine2IntervalSubTypeOrNullByCalcEngine));

            // The CalcEngineType column becomes the Uri the manager uses to pick the engine,
            // Settings becomes Config, and each link row becomes one reference holding its subtype
            // id and value.
            CalcEngineConfig calcEngineConfig =
                new CalcEngineConfig()
                    {
                        Name = calcEngineInstance.Name,
                        Uri = calcEngineInstance.CalcEngineType,
                        Config = calcEngineInstance.Settings,
                        References =
                            new CalcEngineReferenceConfig()
                                {
                                    ScheduleIntervals =
                                        calcEngineInstance.CalcEngine2IntervalSubTypeByCalcEngine.Select(r => new 
                                            CalcEngineReference()
                                        {
                                            Id = r.IntervalSubTypeId,
                                            Value = r.Value
                                        }).ToList().ToArray()
                                }
                    };
            return calcEngineConfig;
        }

        public ICalcEngine GetCalcEngineById(int calcEngineId)
        {
            // Delegates to the static GetCalcEngine, which consults the cache reached through
            // QueryContext.CalcEngineCache rather than this instance's own overrides.
            return GetCalcEngine(calcEngineId); 


        }

        private static List<CalcEngineTypeIdentifier> calcEngineTypes;

        private static object standardTypeLock = new object();
        private static Dictionary<ScheduleStandardIntervalType, int> standardTypes;

        /// <summary>
        /// Builds the enum-to-value map on first use under the lock; every caller afterwards gets
        /// the same dictionary object.
        /// </summary>
        private static Dictionary<ScheduleStandardIntervalType, int> GetStandardIntervalTypes()
        {
            lock (standardTypeLock)
            {
                if (standardTypes == null)
                    standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true).Values.IndexDistinct(k => k.Key, v => v.Value);
            }
            return standardTypes;
        }

        private static ICalcEngine CreateCalcEngine(int calcEngineId)
        {
            var config = GetCalcEngineConfiguration(calcEngineId);
            var result = GetCalcEngineManager().GetCalcEngine(config);
            // Every newly created engine receives the standard-interval map before it is cached or
            // returned.
            result.SetStandardIntervalMap(GetStandardIntervalTypes());
            log.Info("Created calcEngine {0}", config.Name);
            return result;
        }

        /// <summary>
        /// The updated calcengines is used when datacontext is in update mode. When we want to 
        /// try saved datarows we cannot reuse objects already instantiated since the way tables
        /// was joined is evaluated in the first instantiations.
        /// </summary>
        private Dictionary<int, ICalcEngine> updatedCalcEngines;

        public static ICalcEngine GetCalcEngine(int calcEngineId)
        {
            // The override dictionary exists only after InvalidateCalcEngine was called on that
            // cache; ids it does not contain fall through to the shared cache.
            if (QueryContext.CalcEngineCache.updatedCalcEngines != null)
            {
                ICalcEngine engine;
                if (QueryContext.CalcEngineCache.updatedCalcEngines.TryGetValue(calcEngineId, out engine))
                {
                    // A null entry means invalidated and not rebuilt yet; the rebuilt engine is
                    // stored back, so later calls for that id reuse it instead of the shared one.
                    if (engine == null)
                        engine = QueryContext.CalcEngineCache.updatedCalcEngines[calcEngineId] = CreateCalcEngine(calcEngineId);
                    return engine;
                }
            }

            ICalcEngine result;
            lock (calcEngineInstanceLock)
            {
                if (calcEngineInstances.TryGetValue(calcEngineId, out result)) return result;
            }
            // Creation runs outside the lock, so other lookups are not held up by it; concurrent
            // misses on one id may each create an engine, and the last assignment is the one kept.
            result = CreateCalcEngine(calcEngineId);
            lock (calcEngineInstanceLock)
            {
                calcEngineInstances[calcEngineId] = result;
            }
            return result;
        }
        private static void FlushCachedCalcEngine(int calcEngineId)
        {
            lock (calcEngineInstanceLock)
            {
                // Logs only when an entry was actually present.
                if (calcEngineInstances.Remove(calcEngineId))
                    log.Info("CalcEngine id {0} flushed.", calcEngineId);
            }
        }

        public CalcEngineCache()
        {
            InitializeTypeCache();
        }
        /// <summary>
        /// Logging happens only on the first invalidation of an id in this cache; repeating the
        /// call resets the entry to null again and registers another post-commit action.
        /// </summary>
        public void InvalidateCalcEngine(int calcEngineId)
        {
            if (updatedCalcEngines == null)
                updatedCalcEngines = new Dictionary<int, ICalcEngine>();
            if (!updatedCalcEngines.ContainsKey(calcEngineId))
                log.Info("CalcEngine id {0} invalidated.", calcEngineId);
            updatedCalcEngines[calcEngineId] = null; //Forces instantiation next time
            // The shared entry is removed only after commit, so callers without the override keep
            // getting the old engine until then.
            QueryContext.PostActions.AddPostCommit(() => FlushCachedCalcEngine(calcEngineId), "Flush_Contract_" + calcEngineId);
        }
        public IEnumerable<CalcEngineTypeIdentifier> GetCalcEngineTypes()
        {
            return calcEngineTypes;
        }
    }
}
