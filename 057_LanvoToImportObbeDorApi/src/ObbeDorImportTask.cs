/*
 * Imports work shifts from the ObbeDor SOAP services into employee schedules and on-call periods
 * through the Bocif services. Execute loads the planned schedules and organization settings, then
 * runs a full sync (every employment number over an open period from syncStart) or a delta sync
 * (only people with shifts changed since lastSyncTime, over day-rounded ranges). Both paths use
 * SynchronizeEmployeeForPeriod. It fetches the employee, replaces on-calls, converts ObbeDor
 * shifts into ObbeDorWorkShift objects, builds attendance and absence HourlySchedules and saves
 * them. The people, activity and employment-number lookups are loaded once per instance and shared
 * by every step, and maxLastUpdate collects shift update times. NewSyncTime is only meaningful
 * after Execute has run.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.Bocif;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using ActivityService = LanvoTo.Import.ObbeDorApi.ObbeDor.ActivityService.ActivityService;
using PersonService = LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService.PersonService;
using LanvoTo.Import.ObbeDorApi.ObbeDor.ActivityService;
using LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService;
using LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService;
using LanvoTo.Import.TextFile;
using Activity = LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService.Activity;
using Person = LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService.Person;
using Employment = LanvoTo.WebTime.Bocif.Employment;

#endregion

namespace LanvoTo.Import.ObbeDorApi {
    /// <summary>
    /// EnsurePeopleAndActivities fills the cached lookups on first use and never resets them, so a
    /// second Execute on the same instance reuses the people and activities from the first.
    /// </summary>
    public class ObbeDorImportTask {
        #region Private readonly fields

        private readonly string name;
        private readonly int integrationId;
        private readonly string baseUri;
        private readonly IBocifService<Employee> employeeService;
        private readonly IBocifService<PlannedSchedule> scheduleService;
        private readonly IBocifService<OnCall> onCallService;
        private readonly IBocifService<Organization> organizationService;
        /// <summary>
        /// DateTime.MinValue forces a full sync in Execute; the delta path queries changes after
        /// this time and falls back to it as the new sync time.
        /// </summary>
        private readonly DateTime lastSyncTime;
        /// <summary>
        /// Null means the full-sync period has no lower bound; it is set only for a full sync with
        /// a finite duration.
        /// </summary>
        private readonly DateTime? syncStart;
        private readonly SyncType type;
        #endregion

        #region Private variables
        /// <summary>
        /// Exposed through NewSyncTime; if a full sync cannot load people and activities it is
        /// never assigned and stays default(DateTime).
        /// </summary>
        private DateTime newSyncTime;
        /// <summary>
        /// Running maximum of the UpdateDate of every shift fetched by
        /// SynchronizeEmployeeForPeriod; it starts at DateTime.MinValue and becomes the new sync
        /// time after a full sync.
        /// </summary>
        private DateTime maxLastUpdate;
        /// <summary>
        /// ObbeDor activities keyed by Id; shifts whose activity is missing here are dropped during
        /// conversion.
        /// </summary>
        private Dictionary<int, Activity> activities;
        /// <summary>
        /// ObbeDor persons keyed by Id, used to map a shift's PersonId to a name and employment
        /// number.
        /// </summary>
        private Dictionary<int, Person> people;
        /// <summary>
        /// Groups persons by employment number, so one key can list several ObbeDor persons;
        /// persons with a null or empty number are left out and are never synchronized.
        /// </summary>
        private ListDictionary<string, Person> employmentNumbers;
        /// <summary>
        /// Looked up by name in SaveOnCall; an on-call shift is created only when a planned
        /// schedule has the shift's Reference as its name.
        /// </summary>
        private List<PlannedSchedule> plannedSchedules;
        /// <summary>
        /// Loaded with server settings; ServerSettings.UseOnCall decides whether on-call periods
        /// are handled at all.
        /// </summary>
        private Organization organization;
        #endregion

        #region Private static readonly fields

        /// <summary>
        /// Splits a reference of the form "category - name" at the first hyphen, because the
        /// category group is lazy: "Absence - Sick - Child" gives category "Absence" and name "Sick
        /// - Child". A string with no hyphen does not match.
        /// </summary>
        private static readonly Regex intervalTypeRegex = new Regex(@"^(?<category>.+?)\s*-\s*(?<name>.+)", RegexOptions.Compiled);
        private static readonly Log log = LogHandler.CreateLogger("import.obbedor");

        #endregion

        #region Public constructors and destructors

        /// <summary>
        /// For a full sync with a finite duration, syncStart is midnight today minus the duration,
        /// e.g. a 30-day duration gives today 00:00 minus 30 days; TimeSpan.MaxValue or a delta
        /// sync leaves it null.
        /// </summary>
        public ObbeDorImportTask(string name, string baseUri, int integrationId, DateTime lastSyncTime, TimeSpan duration, SyncType type, IBocifService<Employee> employeeService, IBocifService<PlannedSchedule> scheduleService, IBocifService<OnCall> onCallService, IBocifService<Organization> organizationService) {
            this.name = name;
            this.type = type;
            this.baseUri = CanonicalizeUri(baseUri);
            this.integrationId = integrationId;
            this.lastSyncTime = lastSyncTime;
            this.employeeService = employeeService;
            this.scheduleService = scheduleService;
            this.onCallService = onCallService;
            this.organizationService = organizationService;
            syncStart = type == SyncType.Full && duration != TimeSpan.MaxValue
                            ? DateTime.Today.Add(
                                -duration)
                            : (DateTime?) null;
        }

        #endregion

        #region Private helper functions

        /// <summary>
        /// Appends a trailing slash so that SetupService, which resolves the asmx file name against
        /// this base, adds a segment instead of replacing the last path segment of the base.
        /// </summary>
        private string CanonicalizeUri(string uri) {
            return uri.EndsWith("/") ? uri : uri + "/";
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Any exception, including from the Bocif calls or First() finding no organization, is
        /// logged and swallowed, so callers only see the result through NewSyncTime.
        /// </summary>
        public void Execute() {
            try {
                // Both lookups are loaded before branching because SaveOnCall reads
                // plannedSchedules and SynchronizeEmployeeForPeriod reads organization for every
                // employee.
                plannedSchedules = scheduleService.GetAll(OrganizationIdentifier.Default, ViewPeriod.Now, null).ToList();
                organization = organizationService.GetAll(OrganizationIdentifier.Default, ViewPeriod.Now, "setting/serversetting").First();
                // A task that has never synchronized always does a full sync, whatever its
                // configured type.
                if (lastSyncTime == DateTime.MinValue || type == SyncType.Full) {
                    PerformFullSynchronization();
                }
                else
                {
                    PerformDeltaSynchronization();
                }
            }
            catch (Exception ex) {
                log.Warn("ObbeDor syncronization faild with exeption: {0}", ex);
            }
        }

        /// <summary>
        /// Returns false if either service call fails. Because activities is assigned before
        /// people, a failure on the person call leaves activities set but people null, so the next
        /// call loads both again. The EmptyIfNull calls let a null service reply become an empty
        /// index.
        /// </summary>
        private bool EnsurePeopleAndActivities() {
            if (people == null || activities == null) {
                try {
                    activities = ActivityService.GetAllActivities(integrationId, false, false).EmptyIfNull().IndexDistinct(a => a.Id);
                    people = PersonService.GetAllPersons(integrationId, false, false).EmptyIfNull().IndexDistinct(a => a.Id);
                    employmentNumbers =
                        people.Where(p => (!string.IsNullOrEmpty(p.Value.EmploymentNumber)))
                            .Index(k => k.Value.EmploymentNumber, v => v.Value);
                }
                catch (Exception ex) {
                    log.Warn(string.Format("{0}: Error retrieving people or activities from ObbeDor.", name), ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each employment number is synchronized on its own and a failure is only logged, so one
        /// bad employee neither stops the loop nor holds back the new sync time.
        /// </summary>
        private void PerformFullSynchronization() {
            // Retrieve all workshifts for all people for a specific period
            // Update each employee with this set of resource memberships
            log.Info("{0}: Performing full synchronization with ObbeDor.", new object[] {name});

            if (EnsurePeopleAndActivities()) {
                // Establish period
                var range = new ViewPeriod(syncStart, null);

                // The key is the employment number, so persons sharing it are handled together in
                // one SynchronizeEmployeeForPeriod call.
                foreach (var imp in employmentNumbers) {
                    // imp.Value is all person instances having this EmploymentNumber
                    // imp.Key is the EmploymentNumber

                    try {
                        SynchronizeEmployeeForPeriod(imp.Key, range);
                    }
                    catch (Exception ex) {
                        log.Warn(string.Format("{0}: Error updating employee {1}.", name, imp.Key), ex);
                    }
                }
                // The new sync time is the latest UpdateDate among all shifts fetched, which stays
                // DateTime.MinValue when no employee had any shifts.
                newSyncTime = maxLastUpdate;
                log.Info("{0}: Update complete, new sync time is {1}.", new object[] {name, newSyncTime});
            }
        }

        /// <summary>
        /// If no shifts changed or the lookups fail, changes stays null and the sync time remains
        /// lastSyncTime.
        /// </summary>
        private void PerformDeltaSynchronization() {
            // Request recently updated workshifts after lastSyncTime
            log.Info("{0}: Querying for changes since {1:yyyyMMdd HH:mm:ss}", new object[] {name, lastSyncTime});

            List<ObbeDorChangedPerson> changes = null;
            bool anyEmployeeFailed = false;
            try {
                IEnumerable<WorkShift> modified = WorkShiftService.GetAllChangedWorkShifts(integrationId, lastSyncTime, false, false)
                    .EmptyIfNull();

                // If any objects are found, create sync objects.
                if (modified.Any() && EnsurePeopleAndActivities()) {
                    // Keeps only shifts of known persons whose employment number is indexed,
                    // groups them per PersonId and records each group's highest UpdateDate. Two
                    // persons sharing one employment number give two entries, so that employee is
                    // synchronized twice.
                    changes = modified
                        .Where(w => people.ContainsKey(w.PersonId) && employmentNumbers.ContainsKey(people[w.PersonId].EmploymentNumber))
                        .Index(w => w.PersonId)
                        .Select(p => new ObbeDorChangedPerson {
                                                                   Id = p.Key,
                                                                   Name = people[p.Key].Name,
                                                                   EmpNo = people[p.Key].EmploymentNumber,
                                                                   WorkShifts = ConvertAndSortWorkshifts(p.Value).ToList(),
                                                                   LastUpdate = p.Value.Select(w => w.UpdateDate).Max()
                                                               }).ToList();
                    log.Info("{0}: Update complete, new sync time is {1}.", new object[] {name, newSyncTime});
                }
            }
            catch (Exception ex) {
                log.Warn(string.Format("{0}: Error retrieving changed workshifts from ObbeDor.", name), ex);
            }

            if (changes != null) {
                // Update Without a "schedules" element will perform a mergeschedule.
                // 
                // Merge in attendance or absence, depending on whether the interval type is
                // an attendance or absence type. And for now also overwrite standard service/break etc
                // intervals.
                // 
                // All other intervals for the selected period will be ignored by the mergeschedule.
                //
                // On-call times are created seperately as non-planned on-call periods.

                // Synchronize each sync-object with the given employee number.
                foreach (var sync in changes) {
                    // An entry whose shifts all convert to nothing makes Min throw here; that is
                    // caught below and counted as a failed employee.
                    try {
                        // Build the period from the lowest shift start and the highest shift end time.
                        // Note: The period passed to bocif must span a whole day or the synchronization will ignore exceeding intervals.
                        ViewPeriod range = RoundToDay(new ViewPeriod(sync.WorkShifts.Select(i => i.Start).Min(),
                                                                     sync.WorkShifts.Select(i => i.End).Max()));

                        SynchronizeEmployeeForPeriod(sync.EmpNo, range);
                    }
                    catch (Exception ex) {
                        log.Warn(string.Format("{0}: Error updating employee {1}.)", name, sync.EmpNo), new object[] {ex.ToString()});
                        // One failure makes the new sync time fall back to lastSyncTime, so the
                        // whole change set is fetched again on the next run.
                        anyEmployeeFailed = true;
                    }
                }
            }

            // Update the sync date accordingly
            newSyncTime = changes.AnyAndNotNull() && !anyEmployeeFailed ? changes.Select(c => c.LastUpdate).Max() : lastSyncTime;
        }

        /// <summary>
        /// The steps run in this order: find the employee, trim the range to the employment, fetch
        /// and convert shifts, replace on-calls, build and save the schedules, then advance
        /// maxLastUpdate. An employee not found returns early without touching maxLastUpdate.
        /// </summary>
        private void SynchronizeEmployeeForPeriod(string employmentNumber, ViewPeriod range) {
            // Locate resource membership record for each person in Bocif
            Employee employee = GetEmployeeWithSchedule(employmentNumber, range);

            // A missing employee is logged at info level rather than as an error, and the
            // remaining steps are skipped.
            if (employee == null || employee.Employments == null || employee.Employments.FirstOrNull() == null) {
                //this is a very common scenario due to TimeXtenders People Export allows obbedor people to exist in webTime db,
                //and not be spread in webtime application
                log.Info("{0}: Could not find exported person with ObbeDor EmploymentNumber {1} in webTime", new object[] {name, employmentNumber});
                return;
            }

            // Throws when the first employment has no primary membership; the exception reaches
            // the caller's per-employee catch.
            ResourceMembership membership = employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary);

            // Keeps only the part of the range between the employee's Created and Deleted times.
            range = IntersectWithEmploymentPeriod(range, employee);
            // Bocif MergeSchedule has a range restriction of (-1 day, +1 day),
            // to restore the bocif range restriction to (-0 day, +1 day) 
            // the period needs to be changed to (-1 day, 0 day).
            var obbeDorRange = ClampToObbeDorRange(range);

            // Request all work shifts that may overlap this range for this ObbeDor employment number
            IEnumerable<WorkShift> workshifts = employmentNumbers[employmentNumber].SelectMany(p => WorkShiftService.GetAllWorkShiftsById(integrationId, p.Id, obbeDorRange.Start, obbeDorRange.End, false)
                .EmptyIfNull());
            
            // Convert sync-objects to Bocif equivalents
            List<ObbeDorWorkShift> tcShifts = ConvertAndSortWorkshifts(workshifts).ToList();

            // On-calls are only deleted and recreated when the organization's UseOnCall server
            // setting is on; otherwise on-call shifts are ignored entirely.
            if (organization.Settings.ServerSettings.UseOnCall) {
                //We need to delete the oncalls before changing the schedules, or the request will fail,
                //because we are deleting the oncalls identfied by the setting from an employee with no setting.
                //This is a general problem with schedule and settings
                if (membership.OnCalls != null && membership.OnCalls.Any())
                {
                    foreach (var onCall in membership.OnCalls)
                    {
                        // Half-open test: an on-call starting exactly at range.End is kept, one
                        // starting at range.Start is deleted.
                        if (onCall.From >= range.Start && onCall.From < range.End)
                        {
                            onCallService.Delete(OrganizationIdentifier.Default, onCall.Id.ToInternalId().Value.ToString(), range);
                        }
                    }
                }

                // On-call shifts are saved separately here and filtered out again in
                // BuildHourlySchedule, so they never reach the hourly schedules.
                if (tcShifts.Any(o => o.StandardType == ScheduleStandardIntervalType.OnCall)) {
                    SaveOnCall(employee, tcShifts.Where(o => o.StandardType == ScheduleStandardIntervalType.OnCall), range);
                }
            }

            // Create hourly schedules from the work shifts
            var attendance = GetUpdatedAttendanceSchedule(employee, range, tcShifts);
            // Either schedule can be null when the employee lacks the needed planned schedules;
            // SaveEmployeWithSchedules skips the update only when both are null.
            var absence = GetUpdatedAbsenceSchedule(employee, range, tcShifts);

            // Build and store the employee data
            SaveEmployeWithSchedules(employee, attendance, absence, range);

            // Update the last update time
            maxLastUpdate = new[] {maxLastUpdate}.Append(workshifts.Select(s => s.UpdateDate)).Max();
        }

        /// <summary>
        /// Shifts whose start is not before their end are skipped, as are shifts whose Reference
        /// names no planned schedule, without any log entry. Each created on-call is tied to the
        /// employee's primary membership.
        /// </summary>
        private void SaveOnCall(Employee employee, IEnumerable<ObbeDorWorkShift> shifts, ViewPeriod range)
        {
            foreach (var shift in shifts)
            {
                var onCall = new OnCall
                {
                    From = shift.Start,
                    To = shift.End
                };

                if (onCall.From >= onCall.To)
                {
                    continue;
                }

                var schedule = plannedSchedules.Where(o => o.Name == shift.Reference).FirstOrNull();
                if (schedule != null)
                {
                    onCall.Schedule = new ScheduleCollection { Item = schedule };
                    onCall.ResourceMembership = new ResourceMembership { Id = employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary).Id };
                    onCallService.Create(OrganizationIdentifier.Default, onCall, range);
                }
            }
        }

        /// <summary>
        /// Floors the start to midnight and raises the end to the next midnight unless it already
        /// is one: D 09:30 to D 17:00 becomes D 00:00 to D+1 00:00, while an end of D+1 00:00 is
        /// kept. Both ends must be set.
        /// </summary>
        private static ViewPeriod RoundToDay(ViewPeriod period)
        {
            return new ViewPeriod(period.Start.Date, period.End.TimeOfDay == TimeSpan.Zero ? period.End : period.End.Date.AddDays(1));
        }

        /// <summary>
        /// The employee's Created and Deleted times bound the period, so shifts outside the
        /// employment are not requested.
        /// </summary>
        private static ViewPeriod IntersectWithEmploymentPeriod(ViewPeriod period, Employee employee)
        {
            return period.Intersect(employee.Created, employee.Deleted);
        }

        /// <summary>
        /// Open ends become DateTime.MinValue or MaxValue and are then pulled into a fixed window,
        /// so a full sync with no syncStart still sends concrete dates. A set start is moved back
        /// one day before the bound is applied.
        /// </summary>
        private static ViewPeriod ClampToObbeDorRange(ViewPeriod period)
        {
            var start = period.NullableStart != null ? period.Start.AddDays(-1) : DateTime.MinValue;
            var end = period.NullableEnd != null ? period.NullableEnd.Value : DateTime.MaxValue;

            //These two variables could/should be configured, and could depend on the Obbedor version
            var lowerBound = new DateTime(1900, 1, 1);
            var upperBound = new DateTime(2079, 6, 6);

            return new ViewPeriod(start < lowerBound ? (DateTime?)lowerBound : start,
                                  end > upperBound ? (DateTime?)upperBound : end);
        }

        /// <summary>
        /// Reads the attendance schedule from the first resource membership in the list. It returns
        /// null when any link in the chain is missing, when the item is not an HourlySchedule, or
        /// when it has no IntervalTypes, because those types decide which shift references are
        /// accepted.
        /// </summary>
        private static HourlySchedule GetAttendanceScheduleFromEmployee(Employee employee)
        {
            var employment = employee.Employments.FirstOrNull();
            if (employment == null)
            {
                return null;
            }

            var membership = employment.ResourceMemberships.FirstOrNull();
            if (membership == null)
            {
                return null;
            }

            if (membership.PlannedSchedule == null || membership.PlannedSchedule.Attendance == null || membership.PlannedSchedule.Attendance.Item == null)
                return null;

            // This will always be the schedule Bocif view period schedule of an employee
            // because membership only returns the planned schedule with the view period daterange.
            // the "logical"? periods are:
            //    - employee defined attendance schedules.
            //    - employee schedulePeriod defined attendance schedules.
            //    - employee schedulePeriod defined attendance schedules with schedulePeriod range.

            var standardSchedule = membership.PlannedSchedule.Attendance.Item as HourlySchedule;

            if (standardSchedule == null || standardSchedule.IntervalTypes == null)
            {
                return null;
            }
            return standardSchedule;
        }

        /// <summary>
        /// Reads the absence schedule at employment level rather than from a membership, with the
        /// same null rules as the attendance lookup.
        /// </summary>
        private static HourlySchedule GetAbsenceScheduleFromEmployee(Employee employee)
        {
            var employment = employee.Employments.FirstOrNull();
            if (employment == null)
            {
                return null;
            }

            if (employment.PlannedSchedule == null || employment.PlannedSchedule.Absence == null || employment.PlannedSchedule.Absence.Item == null)
                return null;

            // This will always be the schedule that is configured directly on the employee Bocif view period schedule
            // because membership only returns the planned schedule with the view period daterange.
            // the "logical"? periods are:
            //    - employee defined attendance schedules.
            //    - employee schedulePeriod defined attendance schedules.
            //    - employee schedulePeriod defined attendance schedules with schedulePeriod range.

            var standardSchedule = employment.PlannedSchedule.Absence.Item as HourlySchedule;

            if (standardSchedule == null || standardSchedule.IntervalTypes == null)
            {
                return null;
            }
            return standardSchedule;
        }

        /// <summary>
        /// Needs both schedules because the absence interval types let BuildHourlySchedule keep
        /// attendance generated for absence shifts; standard-type shifts are allowed and adjacent
        /// typed intervals are merged.
        /// </summary>
        private HourlySchedule GetUpdatedAttendanceSchedule(Employee employee, ViewPeriod range, List<ObbeDorWorkShift> shifts)
        {
            var originalAttendance = GetAttendanceScheduleFromEmployee(employee);
            var originalAbsence = GetAbsenceScheduleFromEmployee(employee);

            //If there is no attendance or absence schedule there is nothing we can do.  
            if (originalAttendance != null && originalAbsence != null)
            {
                return BuildHourlySchedule(shifts, originalAttendance.IntervalTypes, originalAbsence.IntervalTypes, true, true, range);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the absence schedule from shifts whose reference matches one of its interval
        /// types, with no standard types, no generated attendance and no merging. Existing absence
        /// intervals of types no exportable activity maps to are then carried over.
        /// </summary>
        private HourlySchedule GetUpdatedAbsenceSchedule(Employee employee, ViewPeriod range, List<ObbeDorWorkShift> shifts)
        {
            var originalAbsence = GetAbsenceScheduleFromEmployee(employee);
            
            //If there is no absence and absence schedule there is nothing we can do.  
            if (originalAbsence == null)
            {
                return null;
            }

            //absence types previously added by obbedor.  We are not overwriting these types
            var syncedIntervalIndex = GetIntervalTypeIndex(
                            activities.Where(a => a.Value.IsExportable)
                            .Select(a => ParseIntervalType(a.Value.Reference))
                            .Where(i => (i != null)));
            
            // Only old intervals whose item is a ScheduleIntervalType survive; matching by name
            // and category uses the case-insensitive comparer from GetIntervalTypeIndex.
            var unsyncIntervals = originalAbsence.Intervals
                .EmptyIfNull()
                .Where(i => i.Item is ScheduleIntervalType && !syncedIntervalIndex.ContainsKey((ScheduleIntervalType)i.Item));

            var result = BuildHourlySchedule(shifts, originalAbsence.IntervalTypes, null, false, false, range);
            // The carried-over intervals are appended after the range filter in
            // BuildHourlySchedule, so they are kept even outside the range.
            result.Intervals = result.Intervals.Append(unsyncIntervals).ToList().ToArray();

            return result;
        }

        /// <summary>
        /// A shift is kept if it is generated attendance for a known absence type, or a
        /// standard-type shift when allowed, or if its reference parses to one of
        /// validIntervalTypes. Kept shifts are then split around breaks, optionally merged and
        /// filtered to those overlapping the range.
        /// </summary>
        private HourlySchedule BuildHourlySchedule(List<ObbeDorWorkShift> shifts, IEnumerable<ScheduleIntervalType> validIntervalTypes, IEnumerable<ScheduleIntervalType> absenceTypes, bool isAttendanceSchedule, bool mergeAdjacent, ViewPeriod range)
        {
            var typeIndex = GetIntervalTypeIndex(validIntervalTypes);
            var absenceTypeIndex = GetIntervalTypeIndex(absenceTypes);

            var parsedShifts = shifts
                .Where(o => o.StandardType != ScheduleStandardIntervalType.OnCall)
                .Select(s => new { Shift = s, IntervalType = ParseIntervalType(s.Reference) })
                .ToList();

            // Shifts with a reference get a copy of the employee's matching interval type,
            // including its Id; shifts without one carry their standard enum value. Length is
            // written as an xs:duration, e.g. 7h30m becomes "PT7H30M".
            var intervals = parsedShifts
                .Where(s => (IsAttendanceForAbsence(s.Shift, absenceTypeIndex) || HasStandardType(s.Shift, isAttendanceSchedule) || HasValidReferenceType(typeIndex, s.IntervalType)))
                .Select(s => new HourlyScheduleInterval
                {
                    Start = s.Shift.Start,
                    End = s.Shift.End,
                    Item = s.Shift.Reference != null ? new ScheduleIntervalType {
                        Id = typeIndex[s.IntervalType].Id,
                        Type = typeIndex[s.IntervalType].Type,
                        TypeSpecified = true,
                        Name = typeIndex[s.IntervalType].Name
                    } : (object)s.Shift.StandardType.Value,
                    Length = s.Shift.Length.HasValue ? XmlConvert.ToString(s.Shift.Length.Value) : null
                });

            intervals = SplitIntersectingIntervals(intervals);

            return new HourlySchedule
            {
                Intervals = (mergeAdjacent ? MergeAdjacentIntervals(intervals) : intervals)
                    .Where(i => IsPartiallyValidDuring(i, range))
                    .ToList()
                    .ToArray()
            };
        }

        /// <summary>
        /// Without any break intervals the input is returned as it is. Otherwise the result holds
        /// the breaks, the attendance intervals split around breaks and the sick-leave typed
        /// intervals, in that order, and other intervals are not included.
        /// </summary>
        private List<HourlyScheduleInterval> SplitIntersectingIntervals(IEnumerable<HourlyScheduleInterval> intervals)
        {
            var newIntervalItems = new List<HourlyScheduleInterval>();

            var serviceIntervals = intervals.Where(o => o.Item is ScheduleStandardIntervalType && ((ScheduleStandardIntervalType)o.Item) == ScheduleStandardIntervalType.Break)
                .ToList();
            if (serviceIntervals == null || !serviceIntervals.Any())
            {
                return intervals.ToList();
            }

            newIntervalItems.AddRange(serviceIntervals);

            var attendanceIntervals = intervals.Where(o => (o.Item is ScheduleIntervalType && ((ScheduleIntervalType)o.Item).Type == ScheduleStandardIntervalType.Attendence)
                || (o.Item is ScheduleStandardIntervalType && ((ScheduleStandardIntervalType)o.Item) == ScheduleStandardIntervalType.Attendence)).ToList();

            // Find work time adjustments that overlap the attendance intervals.
            foreach (var attendanceInterval in attendanceIntervals)
            {
                // Only breaks lying strictly inside an attendance interval count; a break starting
                // exactly at its start or ending at its end leaves the interval whole.
                var intersections = serviceIntervals.Where(o => o.Start > attendanceInterval.Start && o.End < attendanceInterval.End)
                    .OrderBy((a, b) => a.Start.CompareTo(b.Start));

                if (intersections == null || !intersections.Any())
                {
                    // Not effected by work time adjustment.
                    newIntervalItems.Add(attendanceInterval);
                    continue;
                }

                // Make new attendance intervals with length of the interval to the serviceinterval.
                var lastInterval = attendanceInterval;
                foreach (var intersectingInterval in intersections)
                {
                    // Example: attendance 08:00–17:00 with a break 12:00–12:30 gives 08:00–12:00
                    // (PT4H) here. The original interval is then changed in place to 12:30–17:00
                    // (PT4H30M) and added after the loop.
                    newIntervalItems.Add(new HourlyScheduleInterval(lastInterval.Start, intersectingInterval.Start, XmlConvert.ToString(intersectingInterval.Start - lastInterval.Start), lastInterval.Item));
                    lastInterval.Start = intersectingInterval.End;
                    if (lastInterval.End > lastInterval.Start)
                    {
                        lastInterval.Length = XmlConvert.ToString(lastInterval.End - lastInterval.Start);
                    }
                }
                
                newIntervalItems.Add(lastInterval);
            }

            newIntervalItems.AddRange(intervals.Where(o => o.Item is ScheduleIntervalType && ((ScheduleIntervalType)o.Item).Type == ScheduleStandardIntervalType.SickLeave));

            return newIntervalItems;
        }

        /// <summary>
        /// Open period ends count as unbounded. An interval only touching the period, e.g. starting
        /// exactly at its end, is not included.
        /// </summary>
        private static bool IsPartiallyValidDuring(HourlyScheduleInterval interval, ViewPeriod period)
        {
            var start = period.NullableStart != null ? period.NullableStart.Value : DateTime.MinValue;
            var end = period.NullableEnd != null ? period.NullableEnd.Value : DateTime.MaxValue;
            return interval.End > start && interval.Start < end;
        }

        /// <summary>
        /// Generated attendance carries WholeDayAbsenceShift and is excluded here, so it can only
        /// pass through IsAttendanceForAbsence.
        /// </summary>
        private static bool HasStandardType(ObbeDorWorkShift s, bool isAllowed) {
            return (s.WholeDayAbsenceShift == null && isAllowed) ? s.StandardType.HasValue : false;
        }

        private static bool HasValidReferenceType(IDictionary<ScheduleIntervalType, ScheduleIntervalType> typeIndex, ScheduleIntervalType t) {
            return t != null && typeIndex.ContainsKey(t);
        }

        /// <summary>
        /// Looks up the type parsed from the source shift's reference in the employee's absence
        /// types. The generated attendance is accepted only if that type has its Type set to one of
        /// the absence kinds. A null index, as used for the absence schedule, always gives false.
        /// </summary>
        private static bool IsAttendanceForAbsence(ObbeDorWorkShift s, IDictionary<ScheduleIntervalType, ScheduleIntervalType> absenceTypeIndex) {
            if (absenceTypeIndex == null || s.WholeDayAbsenceShift == null) {
                return false;
            }
            var ss = s.WholeDayAbsenceShift;

            ScheduleIntervalType absenceType = ParseIntervalType(ss.Reference);
            if (absenceType == null)
            {
                return false;
            }
            
            ScheduleIntervalType convertedAbsenceType = null;
            if (!absenceTypeIndex.TryGetValue(absenceType, out convertedAbsenceType)) {
                return false;
            }
            return convertedAbsenceType.TypeSpecified && IsAbsenceType(convertedAbsenceType.Type);
        }
        
        /// <summary>
        /// Attendance, break and other standard kinds return false, so attendance is only generated
        /// for these four kinds of source shift.
        /// </summary>
        private static bool IsAbsenceType(ScheduleStandardIntervalType t) {
            switch (t) {
                // Sick, sickness and child sick are 027's SickLeave; paternity and maternity its ParentalLeave.
                case ScheduleStandardIntervalType.Vacation:
                case ScheduleStandardIntervalType.SickLeave:
                case ScheduleStandardIntervalType.ParentalLeave:
                case ScheduleStandardIntervalType.LeaveOfAbsence:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lazy iterator that merges consecutive typed intervals with the same type id when one
        /// ends exactly where the next starts. Example: 08–12 PT4H and 12–16 PT4H become 08–16
        /// PT8H. Standard-type intervals are yielded at once, ahead of any pending typed interval,
        /// and merging changes the input objects in place.
        /// </summary>
        private IEnumerable<HourlyScheduleInterval> MergeAdjacentIntervals(IEnumerable<HourlyScheduleInterval> intervals) {
            TimeSpan empty = TimeSpan.Zero;
            Func<string, TimeSpan> parseLength = s => string.IsNullOrEmpty(s) ? empty : XmlConvert.ToTimeSpan(s);

            HourlyScheduleInterval last = null;
            foreach (var next in intervals) {
                if (!(next.Item is ScheduleIntervalType)) {
                    // Return the current non-mergeable entry, and continue to the next.
                    yield return next;
                    continue;
                }

                // If the current and the last entry can be merged, merge them
                if (last != null) {
                    if (last.GetIntervalTypeId() != next.GetIntervalTypeId() || last.End != next.Start) {
                        yield return last;
                        last = null;
                    }
                    else {
                        last.End = next.End;
                        // Empty lengths count as zero; when both are empty the merged interval
                        // keeps its empty length.
                        var mergedLength = parseLength(last.Length) + parseLength(next.Length);
                        if (mergedLength != empty) {
                            last.Length = XmlConvert.ToString(mergedLength);
                        }
                        continue;
                    }
                }

                // Keep the entry as a potential merge target
                last = next;
            }

            if (last != null) {
                yield return last;
            }
        }

        /// <summary>
        /// Sends a sparse Employee carrying only ids and the new schedules. The absence schedule
        /// goes on the employment, and the attendance schedule only on the primary membership,
        /// while other memberships get a null planned schedule.
        /// </summary>
        private void SaveEmployeWithSchedules(Employee employee, HourlySchedule attendance, HourlySchedule absence, ViewPeriod period) {
            //If there is no attendance or absence schedule there is nothing we can do.  
            if (attendance == null && absence == null)
            {
                return;
            }

            var membershipSchedules = new Employee {
                Id = employee.Id,
                Employments = new[] {
                    new Employment {
                        // Uses the first employment's id.
                        Id = employee.Employments.First().Id, //Any id will do, but employment is not null in the xml
                        PlannedSchedule = new EmploymentPlannedSchedule {
                            Absence = (absence != null ? new ScheduleCollection { Item = absence } : null)
                        },
                        ResourceMemberships = employee.Employments.First().ResourceMemberships
                            .Select(r => new ResourceMembership {
                                Id = r.Id,
                                PlannedSchedule = r.IsPrimary ? new ResourcePlannedSchedule {
                                    Attendance = (attendance != null ? new ScheduleCollection { Item = attendance } : null)
                                } : null
                            }).ToList().ToArray()
                    }
                }
            }; ;

            employeeService.Update(OrganizationIdentifier.Default, membershipSchedules, null, period);
        }

        /// <summary>
        /// The identifier is the employment number prefixed with "@". The include path expands the
        /// planned schedules and interval types at employment and membership level, plus membership
        /// on-calls, which the later steps read.
        /// </summary>
        private Employee GetEmployeeWithSchedule(string empno, ViewPeriod period)
        {
            return employeeService.Get(OrganizationIdentifier.Default, "@" + empno, period,
                "employment/plannedschedule/scheduleintervaltype|employment/plannedschedule/plannedscheduledetails|employment/resourcemembership/plannedschedule/scheduleintervaltype|employment/resourcemembership/oncall");
        }

        /// <summary>
        /// Null input gives a null index, which BuildHourlySchedule treats as "no absence types".
        /// Keys match on Name and Category, ignoring case and the Id and Type, so a parsed
        /// reference finds the employee's full type including its Id. For duplicate keys the last
        /// type wins.
        /// </summary>
        private Dictionary<ScheduleIntervalType, ScheduleIntervalType> GetIntervalTypeIndex(IEnumerable<ScheduleIntervalType> intervalTypes)
        {
            if (intervalTypes == null)
            {
                return null;
            }

            var comparer = StringComparer.InvariantCultureIgnoreCase;

            var index = new Dictionary<ScheduleIntervalType, ScheduleIntervalType>(new DelegateEqualityComparer<ScheduleIntervalType>(
                (a, b) => comparer.Compare(a.Name, b.Name) == 0 && comparer.Compare(a.Category, b.Category) == 0,
                s => comparer.GetHashCode(s.Name) ^ comparer.GetHashCode(s.Category)
            ));

            foreach (var t in intervalTypes)
            {
                index[t] = t;
            }
            return index;
        }

        /// <summary>
        /// Expands every workshift into its converted shifts, breaks and generated attendance, then
        /// sorts all of them by start time.
        /// </summary>
        private IEnumerable<ObbeDorWorkShift> ConvertAndSortWorkshifts(IEnumerable<WorkShift> workshifts) {
            return workshifts
                .SelectMany(w => ConvertWorkshift(w)) // Merge all versions of a record
                .OrderBy((a, b) => a.Start.CompareTo(b.Start));
        }

        /// <summary>
        /// Converts decimal hours to a TimeSpan rounded to the minute: 7.75 gives 7h45m, and 1.999
        /// gives 1 hour plus 60 minutes, which the TimeSpan constructor carries over to 2h.
        /// </summary>
        private TimeSpan ConvertAndRoundLength(double length) {
            var hours = (int)length;
            var minutes = (length - hours) * 60;
            var roundedMinutes = (int)Math.Round(minutes);
            var result = new TimeSpan(hours, roundedMinutes, 0);
            return result;
        }

        /// <summary>
        /// Workshifts with child shifts use the children with known activities, one per Id, with
        /// lengths taken from end minus start. Otherwise the shift itself is used if its activity
        /// is known, with its rounded Length, and an unknown activity yields nothing. On-call
        /// marking happens only on this second path.
        /// </summary>
        private IEnumerable<ObbeDorWorkShift> ConvertWorkshift(WorkShift workshift) {
            if (workshift.ArrayOfChildShift.AnyAndNotNull()) {
                var shifts =
                    workshift.ArrayOfChildShift.Where(c => activities.ContainsKey(c.ActivityId))
                        .Distinct(i => i.Id)
                        .Select(c => ObbeDorWorkShift.Create(c.StartDateTime, c.EndDateTime, c.EndDateTime - c.StartDateTime, c.Day,
                                                                  activities[c.ActivityId].WholeDay, activities[c.ActivityId].Reference))
                        .ToList();

                foreach (var current in shifts) {
                    yield return current;
                }

                foreach (var current in CreateAttendanceForWholeDayWorkshift(shifts)) {
                    yield return current;
                }

                foreach (var current in CreateBreaksFromWorkshift(workshift.ArrayOfWorkBreak, shifts)) {
                    yield return current;
                }
            }
            else if (activities.ContainsKey(workshift.ActivityId)) {
                var activityType = activities[workshift.ActivityId];
                var shift = ObbeDorWorkShift.Create(workshift.StartDateTime, workshift.EndDateTime,
                                                     ConvertAndRoundLength(workshift.Length),
                                                     workshift.Day, activityType.WholeDay, activityType.Reference);

                // Handle on call by assigning the on call intervaltype.
                if (activityType.Type == "4")
                {
                    shift.StandardType = ScheduleStandardIntervalType.OnCall;
                }

                yield return shift;

                foreach (var current in CreateAttendanceForWholeDayWorkshift(new[] { shift })) {
                    yield return current;
                }

                foreach (var current in CreateBreaksFromWorkshift(workshift.ArrayOfWorkBreak, new[] { shift })) {
                    yield return current;
                }
            }
        }

        /// <summary>
        /// Breaks are de-duplicated by Id. Untimed breaks, whose start is DateTime.MinValue, are
        /// combined into one break placed after the earliest shift start by half the first shift's
        /// length. Example: shift 08:00 length 8h with two 0.25h breaks gives a break from 12:00 to
        /// 12:30. Timed breaks keep their own times.
        /// </summary>
        private IEnumerable<ObbeDorWorkShift> CreateBreaksFromWorkshift(WorkBreak[] breaks, IEnumerable<ObbeDorWorkShift> shifts) {
            if (breaks != null && breaks.Length > 0) {
                var mergedBreaks = breaks.Distinct(b => b.Id).ToList();
                var breaksWithoutStart = mergedBreaks.Where(b => b.StartDateTime == DateTime.MinValue);
                if (breaksWithoutStart.Any())
                {
                    var totalBreakLength = breaksWithoutStart.Select(b => TimeSpan.FromHours(b.Length)).Sum();
                    
                    if (shifts.AnyAndNotNull() && totalBreakLength != TimeSpan.Zero) {
                        var minutePadding = Convert.ToInt32(Math.Floor(shifts.First().Length.Value.TotalMinutes / 2.0));

                        var start = shifts.Select(c => c.Start).Min().AddMinutes(minutePadding);
                        var end = start.Add(totalBreakLength);
                        yield return ObbeDorWorkShift.CreateBreak(start, end, totalBreakLength, shifts.FirstOrNull().Day);
                    }
                }

                var breaksWithStart = mergedBreaks.Where(b => b.StartDateTime != DateTime.MinValue);
                foreach (var currBreak in breaksWithStart)
                {
                    yield return ObbeDorWorkShift.CreateBreak(currBreak.StartDateTime, currBreak.EndDateTime, TimeSpan.FromHours(currBreak.Length), currBreak.Day);
                }

            }
        }

        private IEnumerable<ObbeDorWorkShift> CreateAttendanceFromAbsenceWorkshift(IEnumerable<ObbeDorWorkShift> shifts) {
            foreach (ObbeDorWorkShift s in shifts) {
                var interval = ParseIntervalType(s.Reference);

                if (s.Length.HasValue != false
                    && s.Length != TimeSpan.Zero
                    && s.Length < TimeSpan.FromDays(1)) {
                    yield return new ObbeDorWorkShift {
                        Day = s.Day,
                        Start = s.Start,
                        End = s.End,
                        StandardType = ScheduleStandardIntervalType.Attendence,
                        WholeDayAbsenceShift = s
                    };
                }
            }
        }

        /// <summary>
        /// Each shift with a length above zero and below one day yields attendance linked back to
        /// it. Whole-day shifts are placed from 08:00 for their length, e.g. 7.5h on day D gives D
        /// 08:00–15:30 with no length, and other shifts copy their times and length.
        /// BuildHourlySchedule keeps these only when the source is an absence type.
        /// </summary>
        private IEnumerable<ObbeDorWorkShift> CreateAttendanceForWholeDayWorkshift(IEnumerable<ObbeDorWorkShift> shifts) {
            foreach (ObbeDorWorkShift s in shifts) {
                if (s.Length.HasValue != false
                    && s.Length != TimeSpan.Zero
                    && s.Length < TimeSpan.FromDays(1))
                {
                    yield return new ObbeDorWorkShift {
                        Day = s.Day,
                        Start = s.IsWholeDay ? s.Day.Add(TimeSpan.FromHours(8)) : s.Start,
                        End = s.IsWholeDay ? s.Day.Add(TimeSpan.FromHours(8 + s.Length.Value.TotalHours)) : s.End,
                        Length = s.IsWholeDay ? (TimeSpan?)null : s.Length,
                        StandardType = ScheduleStandardIntervalType.Attendence,
                        WholeDayAbsenceShift = s
                    };
                }
            }
        }

        /// <summary>
        /// "Absence - Vacation" gives Category "Absence" and Name "Vacation", trimmed. Id and Type
        /// stay unset, so the result only serves as a lookup key; an empty or non-matching
        /// reference gives null.
        /// </summary>
        private static ScheduleIntervalType ParseIntervalType(string intervalType) {
            if (string.IsNullOrEmpty(intervalType)) {
                return null;
            }
            Match m = intervalTypeRegex.Match(intervalType);
            if (m != null && m.Success) {
                string cat = m.Groups["category"].Value;
                string n = m.Groups["name"].Value;

                if (string.IsNullOrEmpty(cat)) {
                    return null;
                }
                if (string.IsNullOrEmpty(n)) {
                    return null;
                }

                return new ScheduleIntervalType
                {
                    Category = cat.Trim(),
                    Name = n.Trim()
                };
            }
            return null;
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Each access builds and configures a new client, so no client is shared between calls.
        /// </summary>
        private ActivityService ActivityService {
            get {
                return SetupService(new ActivityService(), "activityservice.asmx");
            }
        }

        private PersonService PersonService {
            get {
                return SetupService(new PersonService(), "personservice.asmx");
            }
        }

        private WorkShiftService WorkShiftService {
            get {
                return SetupService(new WorkShiftService(), "workshiftservice.asmx");
            }
        }


        #endregion

        #region Private helper functions

        /// <summary>
        /// Resolves the asmx file against baseUri, sends the process's default credentials and sets
        /// a timeout of ten minutes, which is 600000 milliseconds.
        /// </summary>
        private T SetupService<T>(T service, string asmxFile) where T : SoapHttpClientProtocol {
            service.Url = (new Uri(new Uri(baseUri, UriKind.Absolute), asmxFile)).ToString();
            service.UseDefaultCredentials = true;
            var timeout = TimeSpan.FromMinutes(10);
            service.Timeout = (int)timeout.TotalMilliseconds;
            return service;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Meaningful only after Execute; see how each sync path sets it.
        /// </summary>
        public DateTime NewSyncTime {
            get {
                return newSyncTime;
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// One entry per changed ObbeDor person in a delta sync, holding that person's converted
        /// shifts and their latest update time.
        /// </summary>
        private class ObbeDorChangedPerson {
            public int Id { get; set; }

            public string Name { get; set; }

            public string EmpNo { get; set; }

            public DateTime LastUpdate { get; set; }

            public List<ObbeDorWorkShift> WorkShifts { get; set; }
        }

        /// <summary>
        /// Unified form of ObbeDor shifts, breaks and generated attendance. Reference holds the
        /// activity's "category - name" text, and StandardType is set for breaks, on-call and
        /// generated attendance.
        /// </summary>
        private class ObbeDorWorkShift {
            /// <summary>
            /// For a whole-day activity the shift starts at the day itself and ends one day after
            /// the given end, keeping the given length. Other shifts keep their own start and end.
            /// </summary>
            public static ObbeDorWorkShift Create(DateTime start, DateTime end, TimeSpan? length, DateTime day, bool isWholeDay, string reference) {
                if (isWholeDay) {
                    return new ObbeDorWorkShift {
                        Start = day,
                        End = end.AddDays(1),
                        Length = length,
                        Day = day,
                        IsWholeDay = true,
                        Reference = reference
                    };
                }
                return new ObbeDorWorkShift {
                    Start = start,
                    End = end,
                    Length = length,
                    Day = day,
                    IsWholeDay = false,
                    Reference = reference
                };
            }

            /// <summary>
            /// Breaks carry no reference, so BuildHourlySchedule keeps them through their standard
            /// type.
            /// </summary>
            public static ObbeDorWorkShift CreateBreak(DateTime start, DateTime end, TimeSpan? length, DateTime day) {
                return new ObbeDorWorkShift {
                    Start = start,
                    End = end,
                    Length = length,
                    Day = day,
                    StandardType = ScheduleStandardIntervalType.Break
                };
            }

            public DateTime Day { get; set; }

            public bool IsWholeDay { get; set; }

            public DateTime Start { get; set; }

            public DateTime End { get; set; }

            public TimeSpan? Length { get; set; }

            public string Reference { get; set; }

            /// <summary>
            /// Set on every generated attendance, not just for whole-day shifts; it marks the shift
            /// as derived and points to its source.
            /// </summary>
            public ObbeDorWorkShift WholeDayAbsenceShift { get; set; }

            public ScheduleStandardIntervalType? StandardType { get; set; }

            /// <summary>
            /// Debug text showing times, reference, day and the whole-day flag.
            /// </summary>
            public override string ToString() {
                return string.Format("{0:yyyyMMdd HH:mm} - {1:yyyyMMdd HH:mm}, {2}, Day: {3:yyyyMMdd}, IsWholeDay: {4}", new object[] {Start, End, Reference, Day, IsWholeDay});
            }
        }

        #endregion
    }
}
