/*
 * Runs a background loop that links time registrations that have no workpass to a workpass. Each
 * pass works inside one database transaction: it takes the oldest unlinked registration, loads the
 * employee's planned interval periods, and for each period looks for planned intervals in a fixed
 * window around the registration time. The interval closest to the registration picks the
 * workpass, either an existing non-deleted one for that membership on the interval's day or a
 * newly saved one. Only a successful link is committed, after which the loop goes straight to the
 * next registration; otherwise it waits ten seconds. setup must run before start, because the
 * worker uses the data context that setup creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;
using LanvoTo.Entities;

using LogObject = Zalnebex.LanvoTo.Component.LogObject;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using Log = PRITANEX.Logger.Log;
using ComponentBase = Zalnebex.LanvoTo.ComponentBase.ComponentBase;
using IMaster = Zalnebex.LanvoTo.Component.IMaster;

using IComponentControl = Zalnebex.LanvoTo.Component.IComponentControl;

namespace LanvoTo.Component.Workpass
{
    /// <summary>
    /// Registered with the component framework under a fixed name with type Other; all of its work
    /// happens on the thread that start launches.
    /// </summary>
    internal class WorkpassGenerator : ComponentBase, IComponentControl
    {
        private static readonly Log log = LogHandler.CreateLogger("workpass");
        /// <summary>
        /// Created in setup and used only by the worker thread, which opens each pass's transaction
        /// on it.
        /// </summary>
        private LanvoToDataContext dataContext;

        public WorkpassGenerator()
            : base("LanvoTo.zalnebex.se/WorkpassGenerator",
                Zalnebex.LanvoTo.ComponentBase.ComponentBase.Type.Other, 0u, 0u)
        {
        }

        public override void setup(IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, LogObject.Level logLevel,
            ulong logMask)
        {
            // The context is built from the master's connection string before base.setup runs.
            dataContext = new LanvoToDataContext(new MsSqlDatabase(), master.getDbConnectionString());
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            var thread = new Thread(WorkpassWorker);
            thread.Name = "Workpass Worker";
            // As a background thread it does not keep the process alive at shutdown.
            thread.IsBackground = true;
            base.start();
            // The worker starts only after base.start has run, and its loop continues while
            // m_running is true.
            thread.Start();
        }

        private void WorkpassWorker()
        {
            while (m_running)
            {
                try
                {
                    using (dataContext.Database.BeginTransaction())
                    {
                        // Takes the registration with no workpass and the earliest Time, or null
                        // if there is none. A null leaves the transaction uncommitted and goes to
                        // the pause.
                        var r = dataContext.Registration.LoadSingleOrNullWithReadPast(
                            o => o.WorkPassId.IsNull(), 
                            sort => sort.Time.Ascending());

                        if (r != null)
                        {
                            // Periods are matched through the employment's EmpId, so one
                            // registration can be checked against several periods.
                            var intervalPeriods =
                                new List<PlannedIntervalPeriod>(
                                    dataContext.PlannedIntervalPeriod.LoadForUpdate(
                                        o => o.Oid_EmploymentOrNull.EmpId == r.EmpId));

                            if (intervalPeriods.Count == 0)
                            {
                                log.Warn("No serialized period found");
                            }
                            else
                            {
                                foreach (var intervalPeriod in intervalPeriods)
                                {
                                    var options = GetRegistrationOptions(intervalPeriod.Oid_EmploymentId);

                                    // For the interval's From the window reaches
                                    // RangeBeforeInterval after the registration, and for its To
                                    // it reaches RangeAfterInterval before it. With both set to 8
                                    // hours, a registration at 10:00 matches intervals with From
                                    // at or before 18:00 and To after 02:00.
                                    var intervals =
                                        new List<PlannedIntervals>(dataContext.PlannedIntervals.Load(
                                            o => o.ResourceMembership.Oid_EmploymentId == intervalPeriod.Oid_EmploymentId &
                                                o.From <= r.Time.Add(options.RangeBeforeInterval) &
                                                o.To > r.Time.Add(-options.RangeAfterInterval)));

                                    // A period with no interval in the window is skipped, and the
                                    // next period is tried.
                                    if (intervals.Count == 0)
                                    {
                                        continue;
                                    }

                                    var nearestIntervalPeriod = FindClosestInterval(intervals, r.Time);
                                    // The registration joins the workpass of the interval's membership on the
                                    // interval's day (the one 038's calculation keeps there), or, when there is none
                                    // yet, a new one made as 038's ContractWorkpassProvider makes a workpass from a
                                    // planned interval (account date at its start, range to its end); the
                                    // calculation of the day takes it over.
                                    var date = nearestIntervalPeriod.From.Date;
                                    // If several workpasses match, the one with the earliest
                                    // AccountDate is used.
                                    var workpass = dataContext.Workpass.Load(
                                        o => o.ResourceMembershipId == nearestIntervalPeriod.ResourceMembershipId &
                                            o.AccountDate >= date & o.AccountDate < date.AddDays(1) & o.Status != Entities.WorkpassStatus.Deleted,
                                        s => s.AccountDate.Ascending()).FirstOrDefault();
                                    if (workpass == null)
                                    {
                                        workpass = dataContext.Workpass.New();
                                        workpass.ResourceMembershipId = nearestIntervalPeriod.ResourceMembershipId.Value;
                                        workpass.AccountDate = nearestIntervalPeriod.From;
                                        workpass.RangeEnd = nearestIntervalPeriod.To;
                                        workpass.Status = Entities.WorkpassStatus.Unknown;
                                        workpass.ViolationType = default(Entities.ViolationType);
                                        workpass.ViolationLevel = default(Entities.ViolationLevel);
                                        workpass.IsInvalid = false;
                                        workpass.Type = WorkpassType.Ordinary;
                                        // The new workpass is saved before its Id is written into
                                        // the registration.
                                        workpass.Save();
                                    }
                                    r.WorkPassId = workpass.Id;
                                    r.Save();
                                    // Only the first period whose window holds an interval decides
                                    // the link; later periods are not examined.
                                    break;
                                }

                                // WorkPassId was null when the registration was loaded and is set
                                // only inside the loop, so a value here means a link was saved.
                                if (!r.WorkPassId.HasValue)
                                {
                                    log.Warn("No matching workpass found");
                                }
                                else
                                {
                                    dataContext.Database.Commit();
                                    // After a commit the loop skips the pause and takes the next
                                    // registration at once.
                                    continue;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed database command rolls the registration back; it is tried again after the pause, and the
                    // server goes on.
                    log.Error("Workpass generation failed", e);
                }

                // The 10-second pause is reached only when nothing was committed: no registration,
                // no periods, no match, or a failure.
                Thread.Sleep(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Returns the first interval that contains time, with both ends inclusive. Otherwise it
        /// returns the interval with the smallest gap, measured to From for later intervals and
        /// from To for earlier ones, and the first one found wins a tie. Example: at 10:00, given
        /// 12:00–16:00 (gap 2h) and 06:00–09:00 (gap 1h), it returns 06:00–09:00.
        /// </summary>
        private static PlannedIntervals FindClosestInterval(List<PlannedIntervals> intervals, DateTime time)
        {
            // Starting at MaxValue means the first non-containing interval always becomes the
            // first candidate.
            var nearestForwardIntervalDistance = TimeSpan.MaxValue;
            PlannedIntervals nearestIntervalPeriod = null;

            foreach (var interval in intervals)
            {
                if (interval.From <= time && interval.To >= time)
                {
                    return interval;
                }
                if (time < interval.From && interval.From - time < nearestForwardIntervalDistance)
                {
                    nearestForwardIntervalDistance = interval.From - time;
                    nearestIntervalPeriod = interval;
                }
                else if (time > interval.To && time - interval.To < nearestForwardIntervalDistance)
                {
                    nearestForwardIntervalDistance = time - interval.To;
                    nearestIntervalPeriod = interval;
                }
            }
            return nearestIntervalPeriod;
        }

        /// <summary>
        /// Returns the same fixed values for any employment passed in.
        /// </summary>
        private RegistrationOptions GetRegistrationOptions(int employment)
        {
            return new RegistrationOptions
            {
                MinimumTimeBetweenRegistrations = TimeSpan.FromMinutes(5),
                RangeAfterInterval = TimeSpan.FromHours(8),
                RangeBeforeInterval = TimeSpan.FromHours(8)
            };
        }
    }
}
