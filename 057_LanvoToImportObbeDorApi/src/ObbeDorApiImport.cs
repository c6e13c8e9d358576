/*
 * Runs scheduled imports for one configured import system. The constructor gets four Bocif
 * services from the resolver. When a base URI is set, it registers itself with
 * ImportSystemScheduler for incremental polling, and for a full sync if that is enabled. Each
 * scheduler callback reloads the persisted state through the factory and runs an ObbeDorImportTask
 * with the last sync time and the sync type taken from the callback state. It stores the task's
 * new sync time only when that time changed. StopSchedule removes both schedule entries.
 */
using System;
using LanvoTo.Component.Import;
using LanvoTo.Import.TextFile;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using System.Xml;

namespace LanvoTo.Import.ObbeDorApi
{
    public class ObbeDorApiImport : IImportSystem
    {
        private ObbeDorApiImportFactory factory;
        private int id;
        private string name;
        private ObbeDorApiConfiguration config;
        private ObbeDorApiState state;
        /// <summary>
        /// Handed to every task. It holds the configured number of days, so FullSyncDuration 30
        /// gives 30 days, and it is TimeSpan.MaxValue when no positive count is configured.
        /// </summary>
        private TimeSpan fullSyncDuration;
        private IBocifService<Employee> employeeService;
        private IBocifService<PlannedSchedule> scheduleService;
        private IBocifService<OnCall> onCallService;
        private IBocifService<Organization> organizationService;

        /// <summary>
        /// Serialises callbacks, so two runs cannot read and write the state at the same time.
        /// </summary>
        private object scheduleLock = new object();

        public ObbeDorApiImport(ObbeDorApiImportFactory factory, int id, string name, ObbeDorApiConfiguration config, ObbeDorApiState state, IBocifServiceResolver resolver)
        {
            this.factory = factory;
            this.id = id;
            this.name = name;
            this.config = config;
            this.state = state;
            this.employeeService = resolver.GetService<Employee>();
            this.scheduleService = resolver.GetService<PlannedSchedule>();
            this.onCallService = resolver.GetService<OnCall>();
            this.organizationService = resolver.GetService<Organization>();

            // A zero, negative or unspecified count falls back to TimeSpan.MaxValue.
            if (config.FullSyncDurationSpecified && config.FullSyncDuration > 0)
                this.fullSyncDuration = TimeSpan.FromDays(config.FullSyncDuration);
            else
                this.fullSyncDuration = TimeSpan.MaxValue;

            // With an empty BaseUri this constructor schedules nothing, so no callback reaches
            // this instance through it.
            if (!string.IsNullOrEmpty(config.BaseUri))
            {
                // Intervals and offsets are XML duration strings, so "PT15M" is 15 minutes.
                // Malformed text makes XmlConvert throw out of the constructor.
                ImportSystemScheduler.Schedule(
                    // start time
                    config.PollStart,

                    // Interval
                    XmlConvert.ToTimeSpan(config.PollInterval),

                    // Full sync offset
                    null,

                    // Import system
                    this,

                    // Sync type
                    SyncType.Incremental);

                // Set schedule for the full sync
                if (config.EnableFullSyncSpecified && config.EnableFullSync && !string.IsNullOrEmpty(config.FullSyncInterval) && !string.IsNullOrEmpty(config.FullSyncOffset))
                    ImportSystemScheduler.Schedule(

                        // start time
                        config.PollStart,

                        // Full sync interval
                        XmlConvert.ToTimeSpan(config.FullSyncInterval),

                        // Full sync offset
                        XmlConvert.ToTimeSpan(config.FullSyncOffset),

                        // Import system
                        this,

                        // Sync type
                        SyncType.Full);
            }
        }

        public int Id
        {
            get { return id; }
        }

        public void StopSchedule()
        {
            ImportSystemScheduler.Unschedule(this, SyncType.Incremental);
            ImportSystemScheduler.Unschedule(this, SyncType.Full);
        }

        public void ScheduledCallback(object callbackState)
        {
            // Callbacks for the incremental and full schedules share this lock and queue behind
            // each other.
            lock (this.scheduleLock)
            {
                // Fetch state to make sure we're up to date..
                this.state = factory.GetState(id);

                ObbeDorImportTask task = new ObbeDorImportTask(this.name,
                    config.BaseUri,
                    config.IntegrationId,
                    state.LastSyncTime,
                    fullSyncDuration,
                    (SyncType)callbackState,
                    this.employeeService,
                    this.scheduleService,
                    this.onCallService,
                    this.organizationService);

                task.Execute();

                // If Execute throws, the stored time stays as it was. An unchanged time causes no
                // storage write.
                if (task.NewSyncTime != state.LastSyncTime)
                {
                    state.LastSyncTime = task.NewSyncTime;
                    state.LastSyncTimeSpecified = true;
                    factory.UpdateState(id, state);
                }
            }
        }
    }
}
