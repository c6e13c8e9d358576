/*
 * Gives access to import system types and configuration updates through one import system manager,
 * looked up once per process and shared by every instance through static fields. The first
 * constructor call does the lookup. When it fails the cache acts as empty: Types yields no
 * entries, name and URI lookups return null, and updates are dropped. Updates are only handed to
 * the manager after the current commit.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Import;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ImportSystemCache
    {
        private static bool initialized = false;
        private static object initializationLock = new object();
        private static IImportSystemManager importManager;

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once set up, and the inner test
        /// stops a second thread from repeating the lookup.
        /// </summary>
        private static void Initialize()
        {
            if (!initialized)
            {
                lock (initializationLock)
                {
                    if (!initialized)
                    {
                        try
                        {
                            // Any failure is swallowed and initialized is still set, so a failed
                            // lookup is not retried and importManager stays null.
                            importManager = QueryContext.GetService<IImportSystemManager>("LanvoTo.zalnebex.se/ImportSystemManager");
                        }
                        catch { }
                        initialized = true;
                    }
                }
            }
        }

        public ImportSystemCache()
        {
            Initialize();
        }

        public IEnumerable<ImportSystemTypeIdentifier> Types {
            get {
                if (importManager == null) return new ImportSystemTypeIdentifier[0];
                return importManager.GetTypes();
            }
        }

        public void ConfigurationUpdated(ImportSystem update, ImportSystemUpdateType type)
        {
            if (importManager != null)
            {
                // Deferred to post-commit, so the manager only sees changes that were committed.
                // The action is named from the update's internal id.
                QueryContext.PostActions.AddPostCommit(() =>
                {
                    importManager.ConfigurationUpdated(update, type);
                }, "ImportUpdate_" + ((IEnumerable<Identifier>)update.Id).ToInternalId().Value);
            }
        }

        public string GetNameFromUri(string uri)
        {
            // Exact, case-sensitive URI match; returns null when no type matches.
            return Types
                .Where(t => t.Uri == uri)
                .Select(t => t.Name)
                .FirstOrNull();
        }

        public string GetUriFromName(string name)
        {
            // Case-insensitive name match (ignoreCase true), so "abc" finds "ABC".
            return Types
                .Where(t => String.Compare(t.Name, name, true) == 0)
                .Select(t => t.Uri)
                .FirstOrNull();
        }
    }
}
