/*
 * Runs one text-file import instance on a timer. The constructor resolves the employee and
 * resource-membership services and, when both a file path and a file name are configured,
 * registers an incremental schedule with ImportSystemScheduler. Each scheduled call reloads the
 * persisted state from the factory, runs a TextFileImportTask with the configuration and the last
 * sync time, and writes back the new sync time. StopSchedule removes the registrations.
 */
using System;
using System.Xml;
using PRITANEX.Logger;
using LanvoTo.Component.Import;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Import.TextFile
{
    public class TextFileImport : IImportSystem
    {
        private TextFileImportFactory factory;
        private int id;
        private string name;
        private TextFileImportConfiguration config;
        private TextFileImportState state;
        private TimeSpan fullSyncDuration;
        private IBocifService<Employee> employeeService;
        private IBocifService<ResourceMembership> resourceMembershipService;
        /// <summary>
        /// Makes ScheduledCallback run one call at a time, so two timer callbacks never read, run
        /// and write the sync state at once.
        /// </summary>
        private object scheduleLock = new object();

        public TextFileImport(TextFileImportFactory factory, int id, string name, TextFileImportConfiguration config, TextFileImportState state, IBocifServiceResolver resolver)
        {
            this.factory = factory;
            this.id = id;
            this.name = name;
            this.config = config;
            this.state = state;
            this.employeeService = resolver.GetService<Employee>();
            this.resourceMembershipService = resolver.GetService<ResourceMembership>();

            // A configuration that failed to deserialize arrives default-constructed with null
            // paths, so it skips scheduling and the instance stays idle.
            if (!string.IsNullOrEmpty(config.FilePath) && !string.IsNullOrEmpty(config.FileName))
            {

                // PollInterval holds an xs:duration string, e.g. "PT5M" for the five-minute
                // default, which XmlConvert turns into a TimeSpan.
                ImportSystemScheduler.Schedule(config.PollStart, XmlConvert.ToTimeSpan(config.PollInterval), null, this, SyncType.Incremental);
            }
        }

        #region IImportSystem Members

        public int Id { get { return id; } }

        public void StopSchedule()
        {
            // Both sync types are removed, so no registration of either kind is left behind after
            // the instance stops.
            ImportSystemScheduler.Unschedule(this, SyncType.Incremental);
            ImportSystemScheduler.Unschedule(this, SyncType.Full);
        }

        public void ScheduledCallback(object callbackState)
        {
            lock (scheduleLock)
            {
                // State is reloaded on every run instead of reusing the constructor copy, so a
                // reset written through the factory, such as the full-sync action, takes effect on
                // the next callback.
                state = factory.GetState(id);

                // callbackState is the SyncType value that was passed to Schedule, Incremental for
                // the registration made in the constructor.
                TextFileImportTask task = new TextFileImportTask(name,
                    config.FilePath,
                    config.FileName,
                    config.ArchivePath,
                    config.ScheduleIntervalAttendance,
                    config.ScheduleIntervalBreak,
                    state.LastSyncTime,
                    fullSyncDuration,
                    (SyncType)callbackState,
                    employeeService,
                    resourceMembershipService);
                task.Execute();

                // The state is written back only when the task moved the sync time, so runs that
                // change nothing cause no store update.
                if (task.NewSyncTime != state.LastSyncTime)
                {
                    state.LastSyncTime = task.NewSyncTime;
                    state.LastSyncTimeSpecified = true;
                    factory.UpdateState(id, state);
                }
            }
        }

        #endregion
    }
}
