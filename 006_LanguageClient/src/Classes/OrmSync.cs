/*
 * Compares, culture by culture, the globally mapped texts with the rows of the Text table and
 * inserts the missing rows on a background thread. SyncDatabaseAsync wires a BackgroundWorker
 * whose work step calls Sync. Sync sends progress lines through a callback that the worker raises
 * as FlowChanged. On completion LatestResult is set first and FlowComplete is raised after it.
 * Global.Instance.AllTexts is read on the worker thread while the sync runs, so the texts it holds
 * at that moment are the ones compared.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanguageClient.Classes
{
    /// <summary>
    /// Adds the mapped texts (Global.Instance.AllTexts) of the given languages that the Text table
    /// lacks as standard (not custom) texts, in the background.
    /// </summary>
    public class OrmSync
    {
        private readonly string connectionString;
        private readonly string[] cultures;

        public event FlowChangeEventHandler FlowChanged;
        public event FlowCompleteEventHandler FlowComplete;

        public OrmSync(string connectionString, string[] cultures)
        {
            this.connectionString = connectionString;
            this.cultures = cultures;
        }

        /// <summary>
        /// Null until the first run completes. Each completion replaces it: a successful run gives
        /// the SyncCount from Sync, and a run where Sync threw gives a result with only Error set.
        /// </summary>
        public SyncResult LatestResult { get; private set; }

        public void SyncDatabaseAsync()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // The worker's result is the SyncResult returned by Sync. The progress percentage is
            // always 0, and the message travels as UserState, which the ProgressChanged handler
            // casts back to string.
            worker.DoWork += (s, e) => e.Result = Sync(m => worker.ReportProgress(0, m));
            worker.ProgressChanged += (s, e) =>
            {
                if (FlowChanged != null)
                    FlowChanged(this, new FlowChangeArgs((string)e.UserState));
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                // When Sync threw, e.Result is not read, because reading it would rethrow the
                // error. The error message goes into a fresh result whose SyncCount stays 0.
                LatestResult = e.Error == null ? (SyncResult)e.Result : new SyncResult { Error = e.Error.Message };
                if (FlowComplete != null)
                    FlowComplete(this, new FlowCompleteArgs(e.Error == null ? "Sync done." : "Sync failed: " + e.Error.Message));
            };
            worker.RunWorkerAsync();
        }

        private SyncResult Sync(System.Action<string> report)
        {
            var db = new LanvoToDataContext(new MsSqlDatabase(), connectionString);
            var result = new SyncResult();
            foreach (var culture in cultures)
            {
                // Texts are chosen by exact string equality of LanguageId with the culture name.
                var resources = Global.Instance.AllTexts.Where(t => t.LanguageId == culture).ToList();
                var dbTexts = db.Text.Load(t => t.LanguageId == culture).ToList();
                // compare.SyncDiff holds the texts to insert and DiffCount their number. The
                // progress line is reported before anything is written, so with 3 of 120 texts
                // missing for culture "de" it reads "de: 120 texts, 3 missing in the database".
                var compare = SyncHelper.CompareResources(dbTexts, resources);
                report(string.Format("{0}: {1} texts, {2} missing in the database", culture, resources.Count, compare.DiffCount));
                // There is one transaction per culture, committed after all of its inserts.
                // Cultures finished earlier are already committed when a later culture throws.
                using (db.Database.BeginTransaction())
                {
                    foreach (var text in compare.SyncDiff)
                    {
                        Text entity = db.Text.New();
                        entity.DomainId = text.DomainId;
                        entity.LanguageId = text.LanguageId;
                        entity.TextId = text.TextId;
                        entity.TextValue = text.TextValue;
                        // Inserted rows are always marked as standard texts, never as custom ones.
                        entity.IsCustoom = false;
                        entity.Save();
                    }
                    db.Database.Commit();
                }
                // SyncCount adds up DiffCount over all cultures, which is the number of rows this
                // run inserted.
                result.SyncCount += compare.DiffCount;
            }
            return result;
        }

        public class SyncResult
        {
            public int SyncCount { get; set; }
            public string Error { get; set; }
        }
    }
}
