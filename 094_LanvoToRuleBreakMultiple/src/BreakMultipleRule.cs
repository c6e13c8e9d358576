/*
 * Builds and checks planned breaks for a rule that allows several breaks per day, in three phases
 * that share one configuration. GetEffectiveSchedule walks each work day: when a day has
 * attendance but no break intervals, it either splits a single attendance interval around
 * configured breaks or places breaks into the gaps between several attendance intervals.
 * PreProcessRegistrations validates clock registrations against each indexed break and may append
 * registration pairs so that a break shows up as an absence. Evaluate then turns absences that
 * overlap breaks into resulting break and filler intervals, moving registrations to reach minimum
 * lengths. GetBreakIntervals records each break's subtype in a dictionary that Evaluate reads.
 */
using PRITANEX.Shared.DateSet;
using System;
using System.Collections.Generic;
using System.Xml;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using PRITANEX.Collections;
using PRITANEX.Localization;

namespace LanvoTo.Rule.Break.Multiple {
    public class BreakMultipleRule : BaseRule, IRule {

        #region Private Members

        /// <summary>
        /// Deserialized rule settings. The constructor rewrites its reference ids in place, so
        /// every later read sees mapped ids rather than the raw ids from the stored configuration.
        /// </summary>
        private BreakMultipleRuleConfiguration configuration;
        /// <summary>
        /// Maps each break's TimeEntry to the subtype of the schedule interval it came from. It is
        /// filled as a side effect of GetBreakIntervals, keeps the first subtype seen for a key and
        /// is never cleared, so entries stay for the life of the instance. Evaluate looks up the
        /// overlapping planned break here and uses -1 when the key is missing.
        /// </summary>
        private Dictionary<TimeEntry, int> _breakIntervalDictionary;

        #endregion

        /// <summary>
        /// Passes IntervalGroup.FactualBreak to the base class. It then deserializes
        /// this.config.Config and translates every id the configuration stores through a reference
        /// map built from this.config.References, before any schedule or registration is processed.
        /// </summary>
        public BreakMultipleRule(
            RuleConfig config,
            LocalizedTextCache textCache)
            : base(IntervalGroup.FactualBreak, config, textCache) {

            configuration =
                DeSerialize<BreakMultipleRuleConfiguration>(
                    this.config.Config);

            var rMap =
                ReferenceMapCollection.Create(this.config.References);

            // The header's planned attendance subtype is the id that GetEffectiveSchedule,
            // PreProcessRegistrations and the generated attendance pieces use, so it is mapped
            // before anything reads it.
            configuration.Header.IntervalSubTypeIdPlannedAttendance =
                rMap.GetMapFk(
                    ReferenceMapCollection.ScheduleIntervalTypeMap,
                    configuration.Header.IntervalSubTypeIdPlannedAttendance);
            // Created empty here. Entries are added only by AddToIntervallDictionay.
            _breakIntervalDictionary = new Dictionary<TimeEntry, int>();

            foreach (var i in configuration.Intervals) {
                i.IntervalSubTypeIdPlannedAttendance =
                    rMap.GetMapFk(
                        ReferenceMapCollection.ScheduleIntervalTypeMap,
                        i.IntervalSubTypeIdPlannedAttendance);

                // Only entries that are DateSetNamed get their Id remapped through the named
                // period map. Any other kind returned by GetDateSetNamed is left unchanged.
                foreach (var ds in i.condition.GetDateSetNamed()) {

                    var dsn = ds as DateSetNamed;

                    if (dsn != null) {
                        dsn.Id = rMap.GetMapFk(
                            ReferenceMapCollection.NamedPeriodMap,
                            dsn.Id);
                    }
                }
            }

            // Each break setting carries three subtype ids: the break itself, the filler that
            // Evaluate uses when it lengthens a short break, and the planned flex subtype that
            // GetFlexIntervals reads.
            foreach (var s in configuration.BreakSettings) {

                s.IntervalSubTypeIdBreak =
                    rMap.GetMapFk(
                        ReferenceMapCollection.ScheduleIntervalTypeMap,
                        s.IntervalSubTypeIdBreak);

                s.IntervalSubTypeIdBreakFiller =
                    rMap.GetMapFk(
                        ReferenceMapCollection.ScheduleIntervalTypeMap,
                        s.IntervalSubTypeIdBreakFiller);

                s.IntervalSubTypeIdPlannedFlex =
                    rMap.GetMapFk(
                        ReferenceMapCollection.ScheduleIntervalTypeMap,
                        s.IntervalSubTypeIdPlannedFlex);
            }
        }

        #region IRule

        /// <summary>
        /// Rebuilds the schedule day by day into a new list. Intervals of unrelated subtypes pass
        /// through, existing breaks and attendance are kept, and days that have attendance but no
        /// breaks get generated breaks. Besides returning the list, it queues the generated
        /// intervals on each work day through ToAdd and ToRemove.
        /// </summary>
        public override List<EffectiveScheduleInterval>
            GetEffectiveSchedule(
                IWorkDayCollection plannedSchedule,
                List<EffectiveScheduleInterval> effectiveSchedule,
                DateTime from, DateTime to) {

            var suggestedSchedule = new List<EffectiveScheduleInterval>();

            // Settings sorted by index. Both generation branches below walk this order, so the
            // setting with the lowest index defines the first break of the day.
            var sortedBreakList = SortedBreakList();

            // Distinct break subtypes across all settings. They are used to tell break intervals
            // apart from attendance and from everything else.
            var plannedBreakIntervals =
                sortedBreakList.
                Distinct(s => s.IntervalSubTypeIdBreak).
                Select(s => s.IntervalSubTypeIdBreak).ToList();

            foreach (var workDay in plannedSchedule.WorkDayList()) {

                // Intervals that are neither planned attendance nor of any break subtype are
                // copied to the result unchanged, even on days that the check below skips.
                suggestedSchedule.AddRange(
                    workDay.List<EffectiveScheduleInterval>().
                    Where(e =>
                        e.IntervalSubTypeId !=
                            configuration.Header.IntervalSubTypeIdPlannedAttendance &&
                        !plannedBreakIntervals.Contains(e.IntervalSubTypeId)).ToList());

                var intervals =
                    workDay.List<EffectiveScheduleInterval>().
                    Where(e =>
                        e.IntervalSubTypeId ==
                            configuration.Header.IntervalSubTypeIdPlannedAttendance).ToList();

                // A day with no planned attendance contributes only those pass-through intervals.
                // Nothing is generated for it, and AfterEnumeration is not called for it.
                if (intervals.Count == 0) {
                    continue;
                }

                var breakPeriods =
                    workDay.List<EffectiveScheduleInterval>().Where(e =>
                        plannedBreakIntervals.Contains(e.IntervalSubTypeId)).ToList();

                // Every existing break interval gets IntervalStandardTypeId 10, the same value
                // that generated breaks receive. The value is written on the interval objects
                // returned by workDay.List.
                foreach (var b in breakPeriods) {

                    b.IntervalStandardTypeId = 10;
                }

                // When the day already has at least one break, nothing is generated. All
                // attendance intervals and breaks are copied as they are, whatever the number of
                // attendance intervals.
                if (breakPeriods.Count > 0) {

                    suggestedSchedule.AddRange(intervals);
                    suggestedSchedule.AddRange(breakPeriods);

                /*add break intervals if all are missing and exist only one planned attendance*/

                } else if (intervals.Count == 1) {

                    // Exactly one attendance interval and no breaks. The interval is removed from
                    // the day and replaced by alternating attendance and break pieces, one break
                    // per eligible setting, followed by a closing attendance piece.
                    var attendedInterval = intervals[0];

                    // Same object as attendedInterval. Its ResourceMembershipId and
                    // IntervalStandardTypeId are copied onto every new piece.
                    var restForRemovalInterval = attendedInterval;

                    workDay.ToRemove(restForRemovalInterval);

                    var start = attendedInterval.Start;
                    var end = attendedInterval.End;
                    // The original Length survives only when no break gets placed. The first
                    // placed break clears it, so the closing piece then has no Length.
                    var originalLength = attendedInterval.Length;

                    // breakAfter is counted from the end of the previous break, not from the start
                    // of the day. Example: attendance 08:00–17:00 with settings PT4H/PT30M and
                    // then PT2H/PT15M gives 08:00–12:00, a break 12:00–12:30, 12:30–14:30, a break
                    // 14:30–14:45 and a closing piece 14:45–17:00.
                    foreach (var b in sortedBreakList) {

                        // Settings that do not ask for a break when none is planned are skipped,
                        // and the loop goes on with the next setting.
                        if (!b.planBreakIfNotPlanned) {
                            continue;
                        }
                        
                        // breakAfter and breakLength are XML duration strings such as PT30M, read
                        // with XmlConvert.ToTimeSpan. A value that does not parse throws
                        // FormatException out of the whole method.
                        var after = XmlConvert.ToTimeSpan(b.breakAfter);
                        var length = XmlConvert.ToTimeSpan(b.breakLength);
                        // A missing minimumPlannedTimeAfterBreak means no minimum.
                        var minimumPlannedTimeAfterBreak =
                            b.minimumPlannedTimeAfterBreak != null ?
                            XmlConvert.ToTimeSpan(b.minimumPlannedTimeAfterBreak) :
                            TimeSpan.Zero;

                        // Stops placing breaks once the time left after this break would be
                        // shorter than the minimum. Example: start 14:45, end 17:00, after PT2H
                        // and length PT15M leave 17:00 − 17:00 = 0, so a PT30M minimum ends the
                        // loop and neither this setting nor any later one adds a break.
                        if (minimumPlannedTimeAfterBreak >
                            end.Subtract(start.Add(after).Add(length))) {

                            break;
                        }

                        // Clearing the length here makes the closing piece carry no Length once
                        // the interval has been split.
                        originalLength = null;

                        // Attendance piece from the current start up to the break. It uses the
                        // header subtype together with the removed interval's membership and
                        // standard type.
                        var breakInterval =
                            new EffectiveScheduleInterval {
                                Start = start,
                                End = start.Add(after),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                                ResourceMembershipId = restForRemovalInterval.ResourceMembershipId,
                                IntervalStandardTypeId = restForRemovalInterval.IntervalStandardTypeId
                            };

                        suggestedSchedule.Add(breakInterval);

                        workDay.ToAdd(breakInterval);

                        // The break piece takes the setting's break subtype and the fixed standard
                        // type 10. Reading .Value on a setting without a break subtype throws
                        // InvalidOperationException.
                        breakInterval =
                            new EffectiveScheduleInterval {
                                Start = start.Add(after),
                                End = start.Add(after).Add(length),
                                IntervalSubTypeId = b.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = restForRemovalInterval.ResourceMembershipId,
                                IntervalStandardTypeId = 10
                            };

                        suggestedSchedule.Add(breakInterval);

                        workDay.ToAdd(breakInterval);

                        // The next setting's breakAfter is measured from the end of this break.
                        start = start.Add(after).Add(length);
                    }

                    // The closing attendance piece always runs to the original end. If no break
                    // was placed, it spans the whole original interval with its original Length,
                    // so the day gets back an equal interval after the removal.
                    var lastInterval =
                        new EffectiveScheduleInterval {
                            Start = start,
                            End = end,
                            Length = originalLength,
                            IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                            ResourceMembershipId = restForRemovalInterval.ResourceMembershipId,
                            IntervalStandardTypeId = restForRemovalInterval.IntervalStandardTypeId
                        };

                    suggestedSchedule.Add(lastInterval);

                    workDay.ToAdd(lastInterval);

                /*else there must be some flex*/
                } else {

                    // Several attendance intervals and no breaks: breaks go into the gaps between
                    // them. The first attendance interval in list order supplies the membership id
                    // for every generated break.
                    var baseInterval = intervals.FirstOrNull();

                    // Each attendance interval becomes a TimeEntry. The gap search below uses the
                    // inverse collection, so this sort does not decide the gap order.
                    var flexes = intervals.OrderBy((a, b) => a.Start.CompareTo(b.Start)).Select(e => new TimeEntry(e.Start, e.End)).ToList();

                    // flexR0 is the entry with the earliest D0 and flexR1 the one with the latest
                    // D0. The span used for the gaps runs from flexR0.D0 to flexR1.D1, and the
                    // list holds at least two entries in this branch.
                    var flexR0 = flexes.OrderBy((a, b) => a.D0.CompareTo(b.D0)).FirstOrNull();
                    var flexR1 = flexes.OrderBy((a, b) => b.D0.CompareTo(a.D0)).FirstOrNull();

                    var flexeCollection = new TimeCollection(flexes.ToArray());

                    // The entries of the inverse within that span are treated below as gaps, and
                    // each gap is offered to the next break setting.
                    var inverseFlexes = flexeCollection.Inverse(new TimeCollection(flexR0.D0, flexR1.D1));

                    // Position in sortedBreakList. Gaps are matched to settings one for one, in D0
                    // order.
                    var s = 0;

                    foreach (var p in inverseFlexes.List.OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList()) {

                        // Gaps beyond the number of settings get no break.
                        if (s >= sortedBreakList.Count) {
                            break;
                        }

                        // The setting is consumed even when planBreakIfNotPlanned is false. That
                        // gap then stays empty, and the next gap is matched with the next setting.
                        var breakSetting = sortedBreakList[s++];

                        if (breakSetting.planBreakIfNotPlanned) {

                            var after = XmlConvert.ToTimeSpan(breakSetting.breakAfter);
                            var length = XmlConvert.ToTimeSpan(breakSetting.breakLength);
                            var minimumPlannedTimeAfterBreak =
                                breakSetting.minimumPlannedTimeAfterBreak != null ?
                                XmlConvert.ToTimeSpan(breakSetting.minimumPlannedTimeAfterBreak) :
                                TimeSpan.Zero;

                            var rest = p.D1 - p.D0;

                            // A break is placed at the gap's D0 only if the gap is at least
                            // breakLength long. A shorter gap still uses up the setting. Example:
                            // a 45-minute gap with PT30M gets a 30-minute break at its D0, leaving
                            // 15 minutes unused after it.
                            if (rest >= length) {

                                var breakInterval =
                                    new EffectiveScheduleInterval {
                                        Start = p.D0,
                                        End = p.D0.Add(length),
                                        IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreak.Value,
                                        ResourceMembershipId = baseInterval.ResourceMembershipId,
                                        IntervalStandardTypeId = 10
                                    };

                                suggestedSchedule.Add(breakInterval);

                                workDay.ToAdd(breakInterval);
                            }
                        }
                    }

                    // The attendance intervals are kept as they are and are not removed from the
                    // day, so in this branch the work day only receives ToAdd calls.
                    suggestedSchedule.AddRange(intervals);
                }

                // Reached once for each day that has planned attendance, after all ToAdd and
                // ToRemove calls for that day.
                workDay.AfterEnumeration();
            }

            // The result lists each day's pass-through intervals first and then that day's
            // attendance, breaks and generated pieces, day after day. It is not sorted by time.
            return suggestedSchedule;
        }

        /// <summary>
        /// Works in two passes over the registrations. The first pass collects warnings for
        /// NotAllowed and Required settings and throws them together as one
        /// RuleConfigurationException. The second pass, for NotAllowed and Optional settings, may
        /// append attendance registrations so that a break later appears as an absence. The list is
        /// changed in place and sorted by time at the end.
        /// </summary>
        public override void PreProcessRegistrations(
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period) {

            // Collects every message, so all problems of the first pass are reported in one
            // exception instead of stopping at the first.
            var warningText = new WarningText();

            // With no registrations there is nothing to check or add, and the list is left
            // unchanged.
            if (registrations.Count == 0) {
                return;
            }

            // Each setting's index is used as a zero-based position into validBreakIntervals, so
            // index 0 refers to the earliest merged break. Messages show index + 1.
            var rules =
                configuration.BreakSettings.Where(s =>
                    s.registrateMode == RegistrateMode.NotAllowed ||
                    s.registrateMode == RegistrateMode.Required).ToList();

            var sortedBreakList = SortedBreakList();

            // Breaks merged with overlapping flex, in D0 order. This list is used for every check
            // and position lookup.
            TimeCollection validBreakIntervals = ValidBreakIntervals(effectiveScheduleIntervals);

            // Bare break intervals, which supply the times of added registrations. The two lists
            // can differ in length because merging joins entries, so both counts are checked
            // before indexing. The call also records the breaks in _breakIntervalDictionary.
            TimeCollection effectiveBreakIntervals = GetBreakIntervals(effectiveScheduleIntervals);

            //aggregate since workpass could be splitted
            List<AbsenceInterval> absenceIntervalsWithReason = GetAbsenceIntervalsWithReason(registrations, period);

            // Counts reasonless absences found under NotAllowed breaks. The second pass adds
            // registrations for NotAllowed settings only while it is zero.
            int numberOfNotAllowed = 0;

            foreach (var bt in rules) {

                if (bt.registrateMode == RegistrateMode.NotAllowed) {

                    if (bt.index < validBreakIntervals.List.Count) {

                        var entry = validBreakIntervals.List[bt.index];

                        // Absences that overlap the break. This list holds only absences bounded
                        // by exactly two registrations, as built in GetAbsenceIntervalsWithReason.
                        var absences =
                            absenceIntervalsWithReason.
                            Where(a => a.interval.IsIntersecting(entry)).ToList();

                        foreach (var absence in absences) {
                            // An absence counts only when neither boundary registration has a
                            // reason, so an absence with a reason under the break is accepted. One
                            // warning is added for each such absence.
                            if (!absence.reasonId0.HasValue && !absence.reasonId1.HasValue) {
                                numberOfNotAllowed++;
                                warningText.Add(localizedTextCache.GetText("RunTimeText_RegistrationFoundNotExpected", bt.index + 1));
                            }
                        }
                    }
                } else if (bt.registrateMode == RegistrateMode.Required) {
                    if (bt.index < validBreakIntervals.List.Count) {
                        var entry = validBreakIntervals.List[bt.index];

                        var absences =
                           absenceIntervalsWithReason.
                           Where(a => a.interval.IsIntersecting(entry)).ToList();

                        // Counts reasonless absences under a Required break. The first is accepted
                        // and each further one adds a warning, so three absences give two
                        // warnings.
                        var hasNullIntervals = 0;

                        foreach (var absence in absences) {
                            if (!absence.reasonId0.HasValue && !absence.reasonId1.HasValue) {
                                
                                if(hasNullIntervals>0){
                                    warningText.Add(localizedTextCache.GetText("RunTimeText_OnlyOneAbsenceIntervalSupported", bt.index + 1));
                                }

                                hasNullIntervals++;
                            }
                        }

                        // With no reasonless absence, a warning is raised only when the break lies
                        // inside the registered span, meaning some registration is strictly after
                        // its D1 and some strictly before its D0. A break before or after all
                        // worked time is not reported.
                        if (hasNullIntervals == 0) {
                            if (
                                ExistRegistration(
                                    RegistrationExistMode.After,
                                    registrations, entry.D1)
                                &&
                                ExistRegistration(
                                    RegistrationExistMode.Before,
                                    registrations, entry.D0)) {

                                warningText.Add(localizedTextCache.GetText("RunTimeText_ExpectedRegistrationMissing", bt.index + 1));
                            }
                        }
                    }
                }
            }

            // Any warning from the first pass aborts the method before a registration is added.
            if (!warningText.IsEmpty) {
                throw new RuleConfigurationException(warningText.Text);
            }

            // Second pass. Required settings are not listed here, so they never add registrations.
            var addingRules =
                configuration.BreakSettings.Where(s =>
                    s.registrateMode == RegistrateMode.NotAllowed ||
                    s.registrateMode == RegistrateMode.Optional).ToList();

            foreach (var setting in addingRules) {

                if (setting.registrateMode == RegistrateMode.NotAllowed) {

                    // Registrations are added only when the indexed break exists in both lists and
                    // the valid break lies inside the registered span. A day registered on only
                    // one side of the break is left alone.
                    if (numberOfNotAllowed == 0 &&
                        setting.index < effectiveBreakIntervals.List.Count &&
                        setting.index < validBreakIntervals.List.Count) {

                        var entry = validBreakIntervals.List[setting.index];

                        if (
                            ExistRegistration(
                                RegistrationExistMode.After,
                                registrations, entry.D1)
                            &&
                            ExistRegistration(
                                RegistrationExistMode.Before,
                                registrations, entry.D0)) {

                            // The added pair uses the bare break's times, not those of the merged
                            // valid break. Both are attendance registrations, and the final sort
                            // puts them in time order.
                            var theBreak = effectiveBreakIntervals.List[setting.index];

                            registrations.Add(
                                new Registration {
                                    Direction =
                                        RegistrationDirection.Attendance,
                                    Time = theBreak.D0
                                });

                            registrations.Add(
                                new Registration {
                                    Direction =
                                        RegistrationDirection.Attendance,
                                    Time = theBreak.D1
                                });
                        }
                    }

                } else if (setting.registrateMode == RegistrateMode.Optional) {

                    // Same bounds check as for NotAllowed, since positions in both lists are read
                    // below.
                    if (setting.index < validBreakIntervals.List.Count &&
                        setting.index < effectiveBreakIntervals.List.Count) {

                        var entry = validBreakIntervals.List[setting.index];

                        var absences =
                            absenceIntervalsWithReason.
                            Where(a => a.interval.IsIntersecting(entry)).ToList();

                        // Only a break that no two-registration absence overlaps gets
                        // registrations here. The repeated index checks always hold at this point.
                        if (absences.Count == 0 &&
                            setting.index < effectiveBreakIntervals.List.Count &&
                            setting.index < validBreakIntervals.List.Count) {

                            var valiedBreak = validBreakIntervals.List[setting.index];

                            // Special case for a day with exactly one bare break interval. A break
                            // of this setting's subtype whose Length is shorter than its End −
                            // Start is placed in the middle of the worked time instead of at the
                            // window's own bounds.
                            if (effectiveBreakIntervals.List.Count == 1) {

                                //This is first planned interval except planned attendance
                                var plannedBreakInterval =
                                    effectiveScheduleIntervals.
                                    Where(e =>
                                        e.IntervalSubTypeId == setting.IntervalSubTypeIdBreak &&
                                        e.Length != null &&
                                        e.Length.Value < (e.End - e.Start)).ToList();

                                // Exactly one such interval must exist. Zero or several fall
                                // through to the general case below.
                                if (plannedBreakInterval.Count == 1) {

                                    // Centring needs exactly two registrations in total. With any
                                    // other count the setting is skipped, including the general
                                    // case below.
                                    if (registrations.Count != 2) {
                                        continue; //Expected rule for break that does not expect registration but to add break
                                    }

                                    var minimumAttendenceBeforeBreak =
                                        TimeSpan.Zero;

                                    // An empty or missing minimumAttendenceBeforeBreak means no
                                    // minimum.
                                    if (!String.IsNullOrEmpty(setting.minimumAttendenceBeforeBreak)) {
                                        minimumAttendenceBeforeBreak = XmlConvert.ToTimeSpan(setting.minimumAttendenceBeforeBreak);
                                    }

                                    // The registered span is taken from the first two
                                    // registrations in list order.
                                    var registrationsInterval =
                                        new TimeCollection(
                                            new TimeEntry(registrations[0].Time, registrations[1].Time));

                                    var breakAfter =
                                        XmlConvert.ToTimeSpan(setting.breakAfter);

                                    // First planned attendance interval in the schedule. Without
                                    // one, the setting is skipped.
                                    var plannedAttendanceInterval =
                                        effectiveScheduleIntervals.
                                        Where(e =>
                                            e.IntervalSubTypeId ==
                                                configuration.Header.IntervalSubTypeIdPlannedAttendance.Value).
                                        FirstOrNull();

                                    if (object.ReferenceEquals(plannedAttendanceInterval, null)) {
                                        continue;
                                    }

                                    var plannedAttendanceIntervalTimeCollection =
                                        new TimeCollection(
                                            new TimeEntry(plannedAttendanceInterval.Start, plannedAttendanceInterval.End));

                                    // Worked time inside planned attendance. If the registrations
                                    // do not overlap it at all, nothing is added.
                                    var intersection = plannedAttendanceIntervalTimeCollection.Intersect(registrationsInterval);

                                    if (intersection.IsEmpty) {
                                        continue;
                                    }

                                    // if there is a minimum attendance rule a equal or larger than planned attendace can
                                    // be generated underneath planned attendace everything has been generated in getEffective schedule
                                    // so only thing to do is to generate it in interval below.

                                    if (minimumAttendenceBeforeBreak == TimeSpan.Zero || minimumAttendenceBeforeBreak <= intersection.Duration) {

                                        // Same query as above, taking the first match. Its Length
                                        // is the length of the break to place.
                                        var plannedBreakIntervalCollection =
                                            effectiveScheduleIntervals.
                                            Where(e =>
                                                e.IntervalSubTypeId ==
                                                    setting.IntervalSubTypeIdBreak &&
                                                e.Length != null &&
                                                e.Length.Value < (e.End - e.Start)).FirstOrNull();

                                        // Offset that centres the break in the overlap, rounded to
                                        // whole minutes. Example: an overlap of 08:00–16:00 is 480
                                        // minutes; with a 30-minute break, (480 − 30) / 2 = 225,
                                        // so registrations are added at 11:45 and 12:15.
                                        // Math.Round rounds halves to even, so 112.5 becomes 112.
                                        TimeSpan middlePos =
                                            TimeSpan.FromMinutes(
                                                Math.Round((intersection.Duration - plannedBreakIntervalCollection.Length.Value).TotalMinutes / 2d));

                                        registrations.Add(
                                            new Registration {
                                                Direction = RegistrationDirection.Attendance,
                                                Time = intersection.List[0].D0.Add(middlePos)
                                            });

                                        registrations.Add(
                                            new Registration {
                                                Direction = RegistrationDirection.Attendance,
                                                Time = intersection.List[0].D0.Add(middlePos).Add(plannedBreakIntervalCollection.Length.Value)
                                            });
                                    }

                                    // After the special case, the general insertion below is
                                    // skipped for this setting, whether or not registrations were
                                    // added.
                                    continue;
                                }
                            }

                            // General case: as for NotAllowed, the bare break's times are added as
                            // a pair when the valid break lies inside the registered span.
                            if (ExistRegistration(
                                RegistrationExistMode.After,
                                registrations, valiedBreak.D1)
                                &&
                                ExistRegistration(
                                    RegistrationExistMode.Before,
                                    registrations, valiedBreak.D0)) {

                                var theBreak = effectiveBreakIntervals.List[setting.index];

                                registrations.Add(
                                    new Registration {
                                        Direction =
                                            RegistrationDirection.Attendance,
                                        Time = theBreak.D0
                                    });

                                registrations.Add(
                                    new Registration {
                                        Direction =
                                            RegistrationDirection.Attendance,
                                        Time = theBreak.D1
                                    });
                            }
                        }
                    }
                }
            }

            // Added registrations were appended at the end, so the list is sorted by Time.
            // List.Sort is not stable, so registrations with equal times may change their relative
            // order.
            registrations.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        /// <summary>
        /// Returns true when any registration is strictly after point (After) or strictly before it
        /// (Before). A registration exactly at point does not count. Callers pair an After check on
        /// D1 with a Before check on D0 to ask whether an interval lies inside the registered span.
        /// </summary>
        private bool ExistRegistration(
            RegistrationExistMode registrationExistMode,
            List<Registration> registrations,
            DateTime point) {

            var r =
                registrations.Where(a =>
                    (registrationExistMode == RegistrationExistMode.After) ?
                        point < a.Time : point > a.Time).FirstOrNull();

            if (object.ReferenceEquals(r, null)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a new list on every call, ordered by index. Every match between breaks and
        /// settings in the class follows this order.
        /// </summary>
        private List<BreakMultipleSetting> SortedBreakList() {

            var breakSettingsOrdered =
                configuration.BreakSettings.
                OrderBy((a, b) => a.index.CompareTo(b.index)).ToList();

            return breakSettingsOrdered;
        }

        /// <summary>
        /// Combines the bare break intervals with the flex time that PartiallyValidDuring returns
        /// for them. Merge makes a break and the flex joined to it count as one entry, and the
        /// result is sorted by D0.
        /// </summary>
        private TimeCollection ValidBreakIntervals(
            List<EffectiveScheduleInterval> effectiveScheduleIntervals) {
            //Break intervals
            var plannedBreakIntervals =
                GetBreakIntervals(effectiveScheduleIntervals);

            //FLEX intervals
            var flexIntervals =
                GetFlexIntervals(effectiveScheduleIntervals);

            var breakValid =
                flexIntervals.
                PartiallyValidDuring(plannedBreakIntervals).
                Union(plannedBreakIntervals).
                Merge(). //merge to count break as one
                List.OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToArray();

            return new TimeCollection(breakValid);
        }

        /// <summary>
        /// Collects schedule intervals whose subtype is any configured break subtype, sorted by D0.
        /// As a side effect, each one is recorded in _breakIntervalDictionary during this call.
        /// </summary>
        private TimeCollection GetBreakIntervals(
            List<EffectiveScheduleInterval> effectiveScheduleIntervals) {

            var sortedBreakList = SortedBreakList();

            var plannedBreakIntervals =
                sortedBreakList.
                Distinct(s => s.IntervalSubTypeIdBreak).
                Select(s => s.IntervalSubTypeIdBreak).ToList();

            var elements =
                effectiveScheduleIntervals.
                Where(el => plannedBreakIntervals.Contains(el.IntervalSubTypeId)).
                Select(el => AddToIntervallDictionay(el)).
                OrderBy((a, b) => a.D0.CompareTo(b.D0));

            var breakPeriods = new TimeCollection(elements.ToArray());

            return breakPeriods;
        }

        /// <summary>
        /// Collects schedule intervals of any configured planned flex subtype. Settings without one
        /// are ignored, and a configuration with no flex subtype gives an empty collection.
        /// </summary>
        private TimeCollection GetFlexIntervals(
            List<EffectiveScheduleInterval> effectiveScheduleIntervals) {

            var sortedBreakList = SortedBreakList();

            var plannedFlexIntervals =
                sortedBreakList.Where(s => s.IntervalSubTypeIdPlannedFlex.HasValue).
                Distinct(s => s.IntervalSubTypeIdPlannedFlex).
                Select(s => s.IntervalSubTypeIdPlannedFlex).ToList();

            var flexElements =
                effectiveScheduleIntervals.
                Where(el => plannedFlexIntervals.Contains(el.IntervalSubTypeId)).
                Select(el => new TimeEntry(el.Start, el.End)).
                OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList();

            var flexPeriods = new TimeCollection(flexElements.ToArray());

            return flexPeriods;
        }

        /// <summary>
        /// Builds the TimeEntry for an interval and records its subtype the first time that exact
        /// Start and End pair is seen. A later interval with the same pair but another subtype does
        /// not replace it.
        /// </summary>
        private TimeEntry AddToIntervallDictionay(EffectiveScheduleInterval interval) {

            var timeentry = new TimeEntry(interval.Start, interval.End);

            if (!_breakIntervalDictionary.ContainsKey(timeentry)) {

                _breakIntervalDictionary.Add(
                    timeentry,
                    interval.IntervalSubTypeId);
            }

            return timeentry;
        }

        /// <summary>
        /// One absence together with the reason ids of its two boundary registrations. The ids
        /// follow the order of the registrations in the list, not their times.
        /// </summary>
        public class AbsenceInterval {
            public TimeEntry interval;
            public int? reasonId0;
            public int? reasonId1;

        }

        /// <summary>
        /// Keeps only absences that have exactly two registrations on their bounds. An absence with
        /// no registration on one bound, or with duplicate registrations at a bound, is dropped.
        /// </summary>
        private List<AbsenceInterval> GetAbsenceIntervalsWithReason(
            List<Registration> registrations,
            TimeCollection period) {

            var absenceIntervalsWithReasonList = new List<AbsenceInterval>();

            foreach (var interval in GetAbsenceIntervals(registrations, period)) {
                var registarionsInIntervall =
                    registrations.Where(r =>
                        r.Time == interval.D0 || r.Time == interval.D1).ToList();

                if (registarionsInIntervall.Count == 2) {
                    absenceIntervalsWithReasonList.Add(new AbsenceInterval {
                        reasonId0 = registarionsInIntervall[0].ReasonId,
                        reasonId1 = registarionsInIntervall[1].ReasonId,
                        interval = interval
                    });
                }
            }
            return absenceIntervalsWithReasonList;
        }

        /// <summary>
        /// Absence is the inverse, within period, of the attendance that RegistrationAttendance
        /// builds from the registrations.
        /// </summary>
        private TimeCollection GetAbsenceIntervals(
            List<Registration> registrations,
            TimeCollection period) {

            var registrationAttendance =
                RegistrationAttendance(registrations);

            var absenceInterval =
                registrationAttendance.Inverse(period);

            return absenceInterval;
        }

        /// <summary>
        /// Turns absences that overlap breaks into ResultingInterval entries, appends them to
        /// resultingIntervals and returns that list. Registrations may be moved in place to
        /// lengthen short breaks, and a filler interval records each extension. Merged breaks are
        /// matched to settings by position, and only absences inside the registered span are
        /// handled. Once one absence under a break has produced results, the other absences under
        /// that break are ignored.
        /// </summary>
        public override List<ResultingInterval> Evaluate(
            IWorkDay workDay,
            List<ResultingInterval> resultingIntervals,
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period) {

            // Nothing is evaluated without registrations, and the input list is returned as it is.
            if (registrations.Count == 0) {
                return resultingIntervals;
            }

            // Every setting must have both a break and a filler subtype. The check runs first, so
            // the .Value reads on these ids below cannot fail.
            foreach (var s in configuration.BreakSettings) {

                if (!s.IntervalSubTypeIdBreak.HasValue) {
                    throw new RuleConfigurationException(
                        localizedTextCache.GetText("RunTimeText_BreakScheduleIntervalMissing"));
                }

                if (!s.IntervalSubTypeIdBreakFiller.HasValue) {
                    throw new RuleConfigurationException(
                        localizedTextCache.GetText("RunTimeText_BreakExtendScheduleIntervalMissing"));
                }
            }

            //Break intervals
            var breakIntervals =
                GetBreakIntervals(effectiveScheduleIntervals);

            //FLEX intervals
            var flexIntervals =
                GetFlexIntervals(effectiveScheduleIntervals);

            //Flex that intersects with Break is validated from Flex Rules not from break rules
            var breakValid =
                flexIntervals.
                PartiallyValidDuring(breakIntervals).
                Union(breakIntervals).
                Merge(); //merge to count break as one

            // No break or overlapping flex for the day, so there is nothing to evaluate.
            if (breakValid.List.Count == 0) {
                return resultingIntervals;
            }

            // Sorted so that the n-th merged break is matched with the n-th setting in index
            // order.
            breakValid.Sort();

            //first check for absence with reason
            var absenceIntervals =
                this.RegistrationAttendance(registrations).Inverse(period);

            // The absences are split to order the processing below, with reasonless absences
            // handled first. Only absences with exactly two boundary registrations are classified,
            // and the others remain only in absenceIntervals.
            var absencesWithReason = new TimeCollection();
            var absencesWithoutReason = new TimeCollection();

            foreach (var absence in absenceIntervals) {

                var registrationInAbsence =
                    registrations.Where(r =>
                        r.Time == absence.D0 ||
                        r.Time == absence.D1).ToList();

                if (registrationInAbsence.Count == 2) {

                    // An absence is reasonless only when both boundary registrations have a null
                    // ReasonId. One reason is enough to count it as an absence with a reason.
                    if (registrationInAbsence.All(r =>
                        r.ReasonId == null)) {

                        absencesWithoutReason.Add(absence);
                    } else {
                        absencesWithReason.Add(absence);
                    }
                }
            }

            var sortedBreakList = SortedBreakList();

            var index = 0;

            // index counts merged breaks. More merged breaks than settings throws
            // WrongNumberOfBreaksFound.
            foreach (var breakInterval in breakValid) {

                // First bare break that touches or overlaps the merged break, with inclusive
                // bounds.
                TimeEntry? plannedBreakInterval =
                    breakIntervals.List.
                    Where(te =>
                        te.D0 <= breakInterval.D1 &&
                        breakInterval.D0 <= te.D1).FirstOrNull();

                EffectiveScheduleInterval piTwo = null;

                if (plannedBreakInterval.HasValue) {

                    var plannedBreakIntervals =
                        SortedBreakList().
                        Distinct(s => s.IntervalSubTypeIdBreak).
                        Select(s => s.IntervalSubTypeIdBreak).ToList();

                    // piTwo is the break schedule interval that exactly matches that bare break.
                    // When its Length is set, it later replaces the planned break window.
                    piTwo =
                        effectiveScheduleIntervals.
                        Where(e =>
                            e.Start == plannedBreakInterval.Value.D0 &&
                            e.End == plannedBreakInterval.Value.D1 &&
                            plannedBreakIntervals.Contains(e.IntervalSubTypeId)).FirstOrNull();
                }

                if (index >= sortedBreakList.Count) {
                    throw new RuleConfigurationException(
                        localizedTextCache.GetText("RunTimeText_WrongNumberOfBreaksFound"));
                }

                var breakSetting =
                    sortedBreakList[index++];

                // Subtype recorded for the bare break, or -1. This id, not the setting's, is put
                // on the resulting break intervals.
                var intervalSubTypeId = _breakIntervalDictionary.ContainsKey(plannedBreakInterval.Value) ? _breakIntervalDictionary[plannedBreakInterval.Value] : -1;

                // When the recorded subtype differs from the break subtype of the setting chosen
                // by position, the first later setting with that subtype is used instead. index
                // was already incremented, so at position 0 the search covers settings whose index
                // is above 0. If no setting matches, the positional one stays.
                if (intervalSubTypeId > 0 && intervalSubTypeId != breakSetting.IntervalSubTypeIdBreak) {
                    if (sortedBreakList.Any(i => i.index > index - 1 && i.IntervalSubTypeIdBreak == intervalSubTypeId)) {
                        breakSetting = sortedBreakList.First(i => i.index > index - 1 && i.IntervalSubTypeIdBreak == intervalSubTypeId);
                    }
                }

                // Absences of any kind that overlap the merged break, including those without two
                // boundary registrations.
                var breaksNotAllowed =
                    absenceIntervals.Intersect(new TimeCollection(breakInterval));

                // No absence under the break and the mode is not OptionalBreak: if the break lies
                // inside the registered span, the day is rejected with BreakRegistrationMissing,
                // while a break outside it passes. An OptionalBreak setting with no absence
                // produces nothing.
                if (breaksNotAllowed.List.Count == 0 &&
                    breakSetting.registrateMode != RegistrateMode.OptionalBreak) {

                    if (ExistRegistration(RegistrationExistMode.After, registrations, breakInterval.D1) &&
                        ExistRegistration(RegistrationExistMode.Before, registrations, breakInterval.D0)) {

                        throw new RuleConfigurationException(
                            localizedTextCache.GetText("RunTimeText_BreakRegistrationMissing"));
                    }
                }
                //absences are not allowed
                else if (breaksNotAllowed.List.Count >= 1) {

                    // Break time already produced for this merged break. The branches below run
                    // only while it is zero, so once an absence has produced results, the
                    // remaining absences under the same break are skipped.
                    var courtesyWithBreak = TimeSpan.Zero;

                    // Comparer built around the planned break. It decides the processing order
                    // within each group of absences.
                    var processOrderComparer =
                        new TimeEntryIntervalComparer(plannedBreakInterval.Value);

                    var breaksNotAllowedNullReason =
                        absencesWithoutReason.Intersect(new TimeCollection(breakInterval));

                    var breaksNotAllowedWithReason =
                        absencesWithReason.Intersect(new TimeCollection(breakInterval));

                    // The day is flagged Unapproved at Invalid level with a fixed message only
                    // when every overlapping two-registration absence has a reason. The absences
                    // are still evaluated below.
                    if (breakSetting.warnIfAbsenceWithReason &&
                        breaksNotAllowedWithReason.List.Count > 0 &&
                        breaksNotAllowedNullReason.List.Count == 0) {

                        workDay.SetStatus(WorkpassStatus.Unapproved, ViolationLevel.Invalid, "Rasten är inlagd under annan frånvaro. Godkänn dagen, eller lägg in en raststämpling.");
                    }

                    // Reasonless absences come first, then absences with a reason, each group in
                    // comparer order. Together with courtesyWithBreak, this makes a reasonless
                    // absence win when both kinds overlap the break.
                    var absences =
                        breaksNotAllowedNullReason.List.OrderBy((a, b) => processOrderComparer.Compare(a, b)).ToList();
                    absences.AddRange(breaksNotAllowedWithReason.List.OrderBy((a, b) => processOrderComparer.Compare(a, b)).ToList());

                    foreach (var t in absences) {

                        var theBreak = t;

                        // When the matched schedule interval has a Length, the planned window is
                        // redefined to start at this absence's D0 and last that Length, so the
                        // extensions below are measured from the absence itself.
                        if (!object.ReferenceEquals(piTwo, null) &&
                            piTwo.Length.HasValue) {

                            plannedBreakInterval =
                                new TimeEntry(
                                    theBreak.D0,
                                    theBreak.D0.Add(piTwo.Length.Value));
                        }

                        // Absences that are not enclosed by registrations on both sides are
                        // ignored.
                        if (ExistRegistration(
                            RegistrationExistMode.After,
                            registrations, theBreak.D1)
                            &&
                            ExistRegistration(
                            RegistrationExistMode.Before,
                            registrations, theBreak.D0)) {

                            // courtesyWithBreak is zero whenever the branches below run, so this
                            // is the absence's own length.
                            var actualBreakLength =
                                theBreak.D1 - theBreak.D0 + courtesyWithBreak;

                            // minimumBreakLength must parse as an XML duration, otherwise
                            // XmlConvert throws.
                            var minimumBreakLength =
                                XmlConvert.ToTimeSpan(breakSetting.minimumBreakLength);

                            var after = XmlConvert.ToTimeSpan(
                                breakSetting.breakLength);

                            if (courtesyWithBreak <= TimeSpan.Zero) {

                                // Short break: gap is the time still missing to reach the minimum.
                                // The registrations on the absence bounds are moved outward step
                                // by step; each step takes at most the remaining gap and adds a
                                // filler interval for the time it moved.
                                if (actualBreakLength < minimumBreakLength) {

                                    var gap =
                                        TimeSpan.Zero;

                                    gap =
                                        minimumBreakLength.Subtract(
                                            actualBreakLength);

                                    // Registrations lying exactly on the absence bounds, in time
                                    // order. Two means both sides can move, one means only one
                                    // side can.
                                    var registrationsToUpdate =
                                        registrations.Where(r =>
                                            r.Time == theBreak.D1 ||
                                            r.Time == theBreak.D0).
                                        OrderBy((a, b) => a.Time.CompareTo(b.Time)).ToList();

                                    // Zero matches or more than two matches throws. Duplicate
                                    // registrations at a bound produce such a count.
                                    if (registrationsToUpdate.Count != 2 &&
                                        registrationsToUpdate.Count != 1) {

                                        throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_UnexpectedCaseExtendingBreakInterval_RegistrationsToUpdateNotFound"));
                                    }

                                    Registration registration0 = null;

                                    Registration registration1 = null;

                                    Registration registration2 = null;

                                    if (registrationsToUpdate.Count == 2) {
                                        registration0 =
                                            registrationsToUpdate[0];

                                        registration1 =
                                            registrationsToUpdate[1];
                                    } else if (registrationsToUpdate.Count == 1) {
                                        registration2 =
                                            registrationsToUpdate[0];
                                    }

                                    // These track where the filler intervals must join the break
                                    // as registrations move outward.
                                    var startRegistration = theBreak.D0;

                                    var endRegistration = theBreak.D1;

                                    // Step 1 moves the earlier registration back toward the
                                    // planned break's D0. Example, with no Length on piTwo:
                                    // absence 12:05–12:20, minimum PT30M and planned 12:00–12:30
                                    // give gap 15. The move is min(5, 15) = 5, so the registration
                                    // goes to 12:00, filler 12:00–12:05 is added and the gap drops
                                    // to 10.
                                    if (plannedBreakInterval.HasValue && (gap > TimeSpan.Zero) && (!object.ReferenceEquals(registration0, null)) && (!object.ReferenceEquals(registration1, null))) {
                                        //move the first of the double registration before the planned BreakInterval

                                        if (registration0.Time > plannedBreakInterval.Value.D0) {

                                            TimeSpan possibleMoveDistance =
                                                (registration0.Time - plannedBreakInterval.Value.D0) < gap ? (
                                                    registration0.Time - plannedBreakInterval.Value.D0) : gap;

                                            MoveRegistration(registrations, registration0, possibleMoveDistance.Negate());

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = (registration0.Time),
                                                    End = startRegistration,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            startRegistration = registration0.Time;

                                            gap = gap - possibleMoveDistance;

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;
                                        }
                                    }

                                    // Step 2 moves the later registration forward toward the
                                    // planned break's D1. Continuing the example, min(10, 10) = 10
                                    // moves 12:20 to 12:30, adds filler 12:20–12:30 and leaves gap
                                    // 0.
                                    if (plannedBreakInterval.HasValue && (gap > TimeSpan.Zero) && (!object.ReferenceEquals(registration0, null)) && (!object.ReferenceEquals(registration1, null))) {
                                        //move the second of the double registration after the planned BreakInterval

                                        if (registration1.Time < plannedBreakInterval.Value.D1) {

                                            TimeSpan possibleMoveDistance =
                                                plannedBreakInterval.Value.D1 - registration1.Time < gap ? plannedBreakInterval.Value.D1 - registration1.Time : gap;

                                            MoveRegistration(registrations, registration1, possibleMoveDistance);

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = endRegistration,
                                                    End = registration1.Time,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            endRegistration = registration1.Time;

                                            gap = gap - possibleMoveDistance;

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;
                                        }
                                    }

                                    // Step 3 applies only when the planned window was not enough.
                                    // The earlier registration moves further back, but no earlier
                                    // than the merged break's D0.
                                    if (gap > TimeSpan.Zero && !object.ReferenceEquals(registration0, null) && !object.ReferenceEquals(registration1, null)) {
                                        //move the first of the double registration back, but as far as actual break interval
                                        if (registration0.Time > breakInterval.D0) {

                                            var possibleMoveDistance =
                                                registration0.Time - breakInterval.D0 < gap ? registration0.Time - breakInterval.D0 : gap;

                                            MoveRegistration(registrations, registration0, possibleMoveDistance.Negate());

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = (registration0.Time),
                                                    End = startRegistration,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            startRegistration = registration0.Time;

                                            gap = gap - possibleMoveDistance;

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;
                                        }
                                    }

                                    // Step 4 does the same forward, up to the merged break's D1.
                                    // Any gap left after this step cannot be covered.
                                    if (gap > TimeSpan.Zero && !object.ReferenceEquals(registration0, null) && !object.ReferenceEquals(registration1, null)) {
                                        //move the second of the double registration after, but as far as actual break interval
                                        if (registration1.Time < breakInterval.D1) {

                                            var possibleMoveDistance =
                                                breakInterval.D1 - registration1.Time < gap ? breakInterval.D1 - registration1.Time : gap;

                                            MoveRegistration(registrations, registration1, possibleMoveDistance);

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = (endRegistration),
                                                    End = registration1.Time,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            endRegistration = registration1.Time;

                                            gap = gap - possibleMoveDistance;

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;
                                        }
                                    }

                                    // Two-registration case: a leftover gap throws
                                    // NotPossibleToExtandBreakWithinBreakInterval. Otherwise the
                                    // break is added over the absence's original bounds, which
                                    // theBreak still holds, so it sits between the fillers. In the
                                    // example that is 12:05–12:20, next to fillers 12:00–12:05 and
                                    // 12:20–12:30.
                                    if (object.ReferenceEquals(registration2, null)) {

                                        if (gap > TimeSpan.Zero) {
                                            throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_NotPossibleToExtandBreakWithinBreakInterval"));
                                        }

                                        resultingIntervals.Add(
                                            new ResultingInterval {
                                                Start = theBreak.D0,
                                                End = theBreak.D1,
                                                Length = theBreak.D1.Subtract(theBreak.D0),
                                                IntervalSubTypeId = intervalSubTypeId
                                            });

                                        courtesyWithBreak =
                                            courtesyWithBreak +
                                            theBreak.D1.Subtract(theBreak.D0);
                                    }

                                    // Single-registration case: only the side that has a
                                    // registration can be moved.
                                    if (gap > TimeSpan.Zero && plannedBreakInterval.HasValue && !object.ReferenceEquals(registration2, null)) {
                                        //extend the break from the single registration

                                        if (breakInterval.D0 >= registration2.Time &&
                                            registration2.Time >= breakInterval.D1) {
                                            continue;
                                        }

                                        // When the registration lies strictly inside the planned
                                        // window, the break is completed to the window's edge, and
                                        // the extension is sized to reach the minimum, not the
                                        // gap.
                                        if (registration2.Time > plannedBreakInterval.Value.D0 &&
                                            registration2.Time < plannedBreakInterval.Value.D1) {

                                            // Registration at the absence's D0: the break runs
                                            // from it to the planned D1. Example: planned
                                            // 12:00–12:30, registration 12:20 and minimum PT30M
                                            // leave 10 minutes, so the registration moves back 20
                                            // to 12:00, with filler 12:00–12:20 and break
                                            // 12:20–12:30.
                                            if (theBreak.D0 == registration2.Time) {

                                                var remainingBreak =
                                                    plannedBreakInterval.Value.D1 - registration2.Time;

                                                var extension = TimeSpan.Zero;

                                                if (remainingBreak < minimumBreakLength) {

                                                    extension = minimumBreakLength - remainingBreak;

                                                    MoveRegistration(registrations, registration2, extension.Negate());

                                                    resultingIntervals.Add(
                                                        new ResultingInterval {
                                                            Start = registration2.Time,
                                                            End = theBreak.D0,
                                                            Length = extension,
                                                            IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                        });

                                                    courtesyWithBreak = courtesyWithBreak + extension;
                                                }

                                                resultingIntervals.Add(
                                                    new ResultingInterval {
                                                        Start = theBreak.D0,
                                                        End = plannedBreakInterval.Value.D1,
                                                        Length = plannedBreakInterval.Value.D1 - theBreak.D0,
                                                        IntervalSubTypeId = intervalSubTypeId
                                                    });

                                                courtesyWithBreak =
                                                    courtesyWithBreak +
                                                    (plannedBreakInterval.Value.D1 - theBreak.D0);

                                                continue;
                                            }

                                            if (theBreak.D1 != registration2.Time) {
                                                continue;
                                            }

                                            // Registration at the absence's D1: the time taken is
                                            // the part of the planned window before it, extended
                                            // forward to the minimum. The break entry runs from
                                            // the planned D0 to the absence's D1.
                                            var takenBreak =
                                                registration2.Time - plannedBreakInterval.Value.D0;

                                            var extensionAfter = TimeSpan.Zero;

                                            if (takenBreak < minimumBreakLength) {

                                                extensionAfter = minimumBreakLength - takenBreak;

                                                MoveRegistration(registrations, registration2, extensionAfter);

                                                resultingIntervals.Add(
                                                    new ResultingInterval {
                                                        Start = theBreak.D1,
                                                        End = registration2.Time,
                                                        Length = extensionAfter,
                                                        IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                    });

                                                courtesyWithBreak = courtesyWithBreak + extensionAfter;
                                            }

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = plannedBreakInterval.Value.D0,
                                                    End = theBreak.D1,
                                                    Length = theBreak.D1 - plannedBreakInterval.Value.D0,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                (theBreak.D1 - plannedBreakInterval.Value.D0);

                                            continue;
                                        }

                                        // The registration is not strictly inside the planned
                                        // window. It moves away from the absence by up to gap,
                                        // limited by the merged break's D0, and the absence itself
                                        // is added as the break.
                                        if (theBreak.D0 == registration2.Time) {

                                            var possibleMoveDistance =
                                                registration2.Time - breakInterval.D0 < gap ? registration2.Time - breakInterval.D0 : gap;

                                            MoveRegistration(registrations, registration2, possibleMoveDistance.Negate());

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = registration2.Time,
                                                    End = theBreak.D0,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;

                                            gap = gap - possibleMoveDistance;

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D0,
                                                    End = theBreak.D1,
                                                    Length = theBreak.D1 - theBreak.D0,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                (theBreak.D1 - theBreak.D0);

                                        } else if (theBreak.D1 == registration2.Time) {

                                            // Mirror of the case above for a registration at the
                                            // absence's D1, moving forward up to the merged
                                            // break's D1.
                                            var possibleMoveDistance =
                                                breakInterval.D1 - registration2.Time < gap ? breakInterval.D1 - registration2.Time : gap;

                                            MoveRegistration(registrations, registration2, possibleMoveDistance);

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D1,
                                                    End = registration2.Time,
                                                    Length = possibleMoveDistance,
                                                    IntervalSubTypeId = breakSetting.IntervalSubTypeIdBreakFiller.Value
                                                });

                                            courtesyWithBreak = courtesyWithBreak + possibleMoveDistance;

                                            gap = gap - possibleMoveDistance;

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D0,
                                                    End = theBreak.D1,
                                                    Length = theBreak.D1 - theBreak.D0,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                (theBreak.D1 - theBreak.D0);
                                        }
                                    }
                                } else {

                                    // The break is at least the minimum long, so no registration
                                    // is moved. The result depends on how many registrations sit
                                    // on the absence bounds.
                                    var rs =
                                        registrations.Where(r =>
                                            r.Time == theBreak.D1 ||
                                            r.Time == theBreak.D0).
                                        OrderBy((a, b) => a.Time.CompareTo(b.Time)).ToList();

                                    /*this is a valid break good, add it to output resultingInterval*/
                                    if (rs.Count == 2) {

                                        // With placeResultingBreakOnScheduledBreak, an absence
                                        // that fully covers the planned window produces exactly
                                        // the planned window.
                                        if (breakSetting.placeResultingBreakOnScheduledBreak) {
                                            if (theBreak.D0 <= plannedBreakInterval.Value.D0
                                                && plannedBreakInterval.Value.D1 <= theBreak.D1) {

                                                resultingIntervals.Add(
                                                    new ResultingInterval {
                                                        Start = plannedBreakInterval.Value.D0,
                                                        End = plannedBreakInterval.Value.D1,
                                                        Length = plannedBreakInterval.Value.Duration,
                                                        IntervalSubTypeId = intervalSubTypeId
                                                    });

                                                courtesyWithBreak =
                                                    courtesyWithBreak +
                                                    plannedBreakInterval.Value.Duration;

                                                continue;
                                            }
                                        }

                                        // A longer absence is cut to the planned duration counted
                                        // from its D0, and a shorter or equal one is taken whole.
                                        // Example: absence 11:50–12:40 with a 30-minute plan gives
                                        // 11:50–12:20.
                                        if (theBreak.D1 - theBreak.D0 > plannedBreakInterval.Value.Duration) {

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D0,
                                                    End = theBreak.D0 + plannedBreakInterval.Value.Duration,

                                                    Length =
                                                        plannedBreakInterval.Value.Duration,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                plannedBreakInterval.Value.Duration;
                                        } else {

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D0,
                                                    End = theBreak.D1,
                                                    Length = theBreak.D1.Subtract(theBreak.D0),
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                theBreak.D1.Subtract(theBreak.D0);
                                        }
                                    } else if (rs.Count == 1) {

                                        // Only one bound is registered. At D0, the break takes the
                                        // planned duration counted forward from it, which may
                                        // reach past the absence's D1.
                                        if (rs[0].Time == theBreak.D0) {
                                            if (breakSetting.placeResultingBreakOnScheduledBreak) {
                                                if (theBreak.D0 <= plannedBreakInterval.Value.D0 && plannedBreakInterval.Value.D1 <= theBreak.D1) {
                                                    resultingIntervals.Add(
                                                        new ResultingInterval {
                                                            Start = plannedBreakInterval.Value.D0,
                                                            End = plannedBreakInterval.Value.D1,
                                                            Length = plannedBreakInterval.Value.Duration,
                                                            IntervalSubTypeId = intervalSubTypeId
                                                        });

                                                    courtesyWithBreak =
                                                        courtesyWithBreak +
                                                        plannedBreakInterval.Value.Duration;

                                                    continue;
                                                }
                                            }

                                            var wholeBreakLength = plannedBreakInterval.Value.Duration;

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D0,
                                                    End = theBreak.D0 + wholeBreakLength,

                                                    Length = wholeBreakLength,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                wholeBreakLength;
                                        } else if (rs[0].Time == theBreak.D1) {

                                            if (breakSetting.placeResultingBreakOnScheduledBreak) {
                                                if (theBreak.D0 <= plannedBreakInterval.Value.D0 && plannedBreakInterval.Value.D1 <= theBreak.D1) {

                                                    resultingIntervals.Add(
                                                        new ResultingInterval {
                                                            Start = plannedBreakInterval.Value.D0,
                                                            End = plannedBreakInterval.Value.D1,
                                                            Length =
                                                                plannedBreakInterval.Value.Duration,
                                                            IntervalSubTypeId = intervalSubTypeId
                                                        });

                                                    courtesyWithBreak =
                                                        courtesyWithBreak +
                                                        plannedBreakInterval.Value.Duration;

                                                    continue;
                                                }
                                            }

                                            // At D1, the planned duration is counted backward from
                                            // the absence's D1.
                                            var wholeBreakLength =
                                                plannedBreakInterval.Value.Duration;

                                            resultingIntervals.Add(
                                                new ResultingInterval {
                                                    Start = theBreak.D1 - wholeBreakLength,
                                                    End = theBreak.D1,
                                                    Length = wholeBreakLength,
                                                    IntervalSubTypeId = intervalSubTypeId
                                                });

                                            courtesyWithBreak =
                                                courtesyWithBreak +
                                                wholeBreakLength;
                                        } else {
                                            throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_UnexpectedCaseOneRegistrationFound"));
                                        }
                                    }
                                    else if ( rs.Count == 0 ){
                                    // No registration on either bound: the planned window itself
                                    // becomes the break.
                                    resultingIntervals.Add( new ResultingInterval {
                                        Start = plannedBreakInterval.Value.D0,
                                        End = plannedBreakInterval.Value.D1,
                                        Length = plannedBreakInterval.Value.Duration,
                                        IntervalSubTypeId = intervalSubTypeId
                                    });

                                    courtesyWithBreak               =
                                        courtesyWithBreak           +
                                        plannedBreakInterval.Value.Duration;

                                    }else {
                                        // More than two registrations on the bounds, such as
                                        // duplicates, throws.
                                        throw new RuleConfigurationException(
                                        localizedTextCache.GetText("RunTimeText_UnexpectedCase"));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The same list that was passed in, now with the appended break and filler intervals.
            return resultingIntervals;
        }

        /// <summary>
        /// Moves one registration by distance and pulls every other registration lying strictly
        /// between its old and new time onto the new time, so the move never jumps over another
        /// registration. Example: moving 12:20 back 20 minutes to 12:00 also sets a registration at
        /// 12:10 to 12:00, while one already at 12:00 is left alone.
        /// </summary>
        private void MoveRegistration(
            List<Registration> registrations,
            Registration toMove,
            TimeSpan distance) {

            DateTime d0;
            DateTime d1;

            if (distance < TimeSpan.Zero) {
                d1 = toMove.Time;
                d0 = toMove.Time + distance;
            } else {
                d0 = toMove.Time;
                d1 = toMove.Time + distance;
            }

            // toMove is updated before the search, so its new time sits on a bound and the search
            // never matches it.
            toMove.Time = toMove.Time + distance;

            var toModify =
                registrations.Where(r =>
                    d0 < r.Time && r.Time < d1).ToList();

            foreach (var r in toModify) {
                r.Time = toMove.Time;
            }
        }

        #endregion

        #region IRule Members

        /// <summary>
        /// The explicit IRule members forward to the base class implementations.
        /// </summary>
        string IRule.GetId() {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup() {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> mapScheduleStandardToScheduleIntervalType) {
            base.SetStandardIntervalMap(mapScheduleStandardToScheduleIntervalType);
        }

        #endregion

        /// <summary>
        /// Chooses the direction in which ExistRegistration looks from the given point.
        /// </summary>
        private enum RegistrationExistMode {
            Before,
            After
        }

    }
}
