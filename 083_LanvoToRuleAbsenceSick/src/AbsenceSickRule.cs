/*
 * Applies a configured sick-absence policy to a worker's days, one day at a time, and then fills
 * gaps between working days. The constructor remaps configured ids and links calendar-day interval
 * types in start-day order. Each day's Evaluate reads and updates a shared AbsenceStatus helper
 * from CreateRuleHelper: start or continue a sickness, count sick and qualifying days, apply
 * waiting time, raise threshold warnings, and derive unsocial-hours intervals. After all days are
 * built, PostWorkpassCreator uses that helper's calendar sick days to create synthetic
 * calendar-day providers across gaps of 36 hours or more. It clears the status if a sickness ended
 * during evaluation.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Rule.Helpers;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Absence.Sick
{
	/// <summary>
	/// Turns schedule and registration data into typed sick-absence intervals; all per-employee
	/// state lives in the AbsenceStatus helper passed into each call, not in this instance.
	/// </summary>
	public class AbsenceSickRule : BaseRule, IRule
	{
		private static Log log = LogHandler.CreateLogger("RuleAbsenceSick");
		/// <summary>
		/// Deserialized configuration; its ids are replaced in place by ReMapReferences before
		/// anything else reads them.
		/// </summary>
		private AbsenceSickRuleConfiguration _configuration;
		protected AbsenceSickRuleConfigurationHeader Header { get; set; }
		/// <summary>
		/// Keyed by the interval subtype id of each calendar-day sick interval; each entry carries
		/// the demand-before-and-after flag and the id of the next calendar-day interval in
		/// start-day order.
		/// </summary>
		private Dictionary<int, CalendarDayAbsence> calendarDaysAbsence;
        /// <summary>
        /// Copied from the configuration header in the constructor.
        /// </summary>
        private Boolean sickPeriodEndsAtLastSickDay;

		public AbsenceSickRuleConfiguration Configuration
		{
			get { return _configuration; }
		}
		#region Construct

		public AbsenceSickRule(RuleConfig config, LocalizedTextCache textCache)
			: base(IntervalGroup.SickHelper, config, textCache)
		{
			// The config must be deserialized and remapped before Header is read and before the
			// calendar-day map is built, because both use the remapped subtype ids.
			_configuration = base.DeSerialize<AbsenceSickRuleConfiguration>(this.config.Config);
			ReMapReferences();
            Header = _configuration.Header;
            sickPeriodEndsAtLastSickDay = Header.SickPeriodEndsAtLastSickDay;
			calendarDaysAbsence = new Dictionary<int, CalendarDayAbsence>();
			List<AbsenceSickRuleInterval> l = new List<AbsenceSickRuleInterval>(_configuration.absenceSickIntervals);
			// Sorting by startDay puts the calendar-day intervals in day order, so each
			// IntervalSubTypeIdNext link points to the interval that follows it in the sick
			// period.
			l = l.OrderBy((a, b) => a.startDay.CompareTo(b.startDay)).ToList();
			
			CalendarDayAbsence prev = null;
			foreach (var v in l)
			{
				// Only calendar-day intervals that have a subtype id join the map; other intervals
				// leave prev unchanged, so the link skips over them.
				if (v.isCalendarDay && v.IntervalSubTypeIdInterval.HasValue)
				{
					if (!ReferenceEquals(prev, null)) 
					{
						// Links the previous calendar-day entry to this one. prev is then
						// reassigned by the Add below, so every entry except the last gets a
						// successor. Example: start days 0, 1 and 14 with ids A, B and C give A→B
						// and B→C.
						prev.IntervalSubTypeIdNext = v.IntervalSubTypeIdInterval;
						prev = null;
					}
					// Dictionary.Add throws if two calendar-day intervals share a subtype id.
					calendarDaysAbsence.Add(
						v.IntervalSubTypeIdInterval.Value,
						prev = new CalendarDayAbsence()
						{
							demandAbsenceBeforeAndAfter = v.demandAbsenceBeforeAndAfter,
							IntervalSubTypeId = v.IntervalSubTypeIdInterval.Value
						});
				}
			}
		}
		#endregion //Construct

		/// <summary>
		/// Translates every configured foreign key through the reference map: schedule interval
		/// types for all subtype ids and the account map for the medical-certificate account. It
		/// rewrites the configuration objects in place.
		/// </summary>
		protected void ReMapReferences()
		{
			ReferenceMapCollection map = ReferenceMapCollection.Create(config.References);
			_configuration.Header.IntervalSubTypeIdAbsenceSick = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, _configuration.Header.IntervalSubTypeIdAbsenceSick);
			_configuration.Header.IntervalSubTypeIdAbsenceSickWholeDay = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, _configuration.Header.IntervalSubTypeIdAbsenceSickWholeDay);
			_configuration.Header.IntervalSubTypeIdImproperAbsence = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, _configuration.Header.IntervalSubTypeIdImproperAbsence);
			_configuration.Header.unitAccountDaysUntilMedicalCertificate = map.GetMapFk(ReferenceMapCollection.AccountMap, _configuration.Header.unitAccountDaysUntilMedicalCertificate);
			_configuration.Header.IntervalSubTypeIdPlannedAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, _configuration.Header.IntervalSubTypeIdPlannedAttendance);

			foreach (var interval in _configuration.absenceSickIntervals)
			{
				interval.IntervalSubTypeIdInterval = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdInterval);
			}
			foreach (var interval in _configuration.unsocialHoursIntervals)
			{
				interval.IntervalSubTypeIdResultingInteval = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdResultingInteval);
				interval.IntervalSubTypeIdEffectiveUnsocialWorkingInterval = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdEffectiveUnsocialWorkingInterval);
				interval.IntervalSubTypeIdSickInterval = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdSickInterval);
			}
		}
        
		/// <summary>
		/// The returned object is the mutable state handed back as helper to both Evaluate
		/// overloads and PostWorkpassCreator, so one instance must be shared across the whole run.
		/// </summary>
		public override object CreateRuleHelper()
		{
			return new AbsenceStatus();
		}

		/// <summary>
		/// Account-time pass for a day while the status is sick. It counts the day only if its date
		/// is listed in SickDayDate and is not counted yet, then records any threshold warning for
		/// it.
		/// </summary>
		public override void Evaluate(object helper, IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, DateTime accountTime, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, TimeCollection period)
		{
			AbsenceStatus sickStatus = helper as AbsenceStatus;
			if (sickStatus.IsSick)
			{
				DateTime day;
				// The day is the start of the period's first entry, so the period must hold at
				// least one entry.
				TimeEntry t = period.List[0];
				day = t.D0;
				// The CalendarSickDays check keeps a day from being counted twice when it is
				// evaluated again.
				if (!sickStatus.CalendarSickDays.Contains(day))
				{
					if (CheckIfSickDay(sickStatus, period.List[0].D0))
					{
						sickStatus.CalendarSickDays.Add(day);
						sickStatus.SickDay++;
					}
				}
				// Runs even when the day was already counted, so a day that reaches a warning
				// threshold is recorded in EmptyDaysSickDay.
				HandleEmptyDayWarnings(sickStatus, day);
			}
		}
		/// <summary>
		/// Main per-day state machine. It either continues a sickness, ends it and starts a
		/// qualifying period, starts a new sickness from a sick-typed interval, or resumes one from
		/// an improper-absence interval. It then retypes the sick intervals, adds warnings and
		/// appends unsocial-hours intervals to resultingIntervals, which it also returns.
		/// </summary>
		public override List<ResultingInterval> Evaluate(object helper, object extraHelper, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period, WarningText warningText)
		{
			Boolean prevSick = false;
			AbsenceStatus sickStatus = helper as AbsenceStatus;
            IAbsenceQueries prevHelper = extraHelper as IAbsenceQueries;
			// Sick intervals for the day: either the plain sick subtype or, if configured, the
			// whole-day sick subtype.
			List<ResultingInterval> intervals = resultingIntervals
					.Where(r => r.IntervalSubTypeId == Header.IntervalSubTypeIdAbsenceSick || // Solution, do not care about interval type since this is not relevant, we know this event is sick day in this rule
							(Header.IntervalSubTypeIdAbsenceSickWholeDay.HasValue && r.IntervalSubTypeId == Header.IntervalSubTypeIdAbsenceSickWholeDay.Value) // or we have some form of sick day, so we add that too
							)
					.ToList();
			// The day under evaluation is the start of the period's first entry. It becomes
			// LastDay at the end of this method.
			TimeEntry t = period.List[0];
			DateTime? startTime = t.D0;
			if (sickStatus.IsSick) // Today is marked as a sick day
			{
				prevSick = false;
				// firstReg is the earliest non-deleted registration by time. When it is null, the
				// employee did not register anything this day.
				Registration firstReg = registrations.Where(o => !o.IsDeleted).OrderBy((a, b) => a.Time.CompareTo(b.Time)).FirstOrNull();
                List<Registration> regs = registrations.Where(o => !o.IsDeleted).OrderBy((a, b) => a.Time.CompareTo(b.Time)).ToList();
                // prevSick is set only when there are at least two live registrations and the
                // latest one has the reason of a part-day sick absence of the sick subtype. With a
                // single registration it stays false.
                if (regs.Count() > 1) 
                {
                    int count = regs.Count() - 1;
                    foreach (AbsenceStatus.PartDayAbsenceSickInterval inter in sickStatus.PartDayAbsenSick)
                    {
                        if (regs[count].ReasonId == inter.reasonId && inter.IntervalSubTypeId == Header.IntervalSubTypeIdAbsenceSick)
                        {
                            prevSick = true;
                            break;
                        }
                    }
                }
				// Improper-absence intervals mean the day's absence was not accepted. With no
				// registration, they keep the sickness running.
				List<ResultingInterval> improperIntervals = resultingIntervals.Where(
                    r => r.IntervalSubTypeId == Header.IntervalSubTypeIdImproperAbsence // A rubberslip has been created to say it is not a valid absense
					)
					.ToList();
                if ((firstReg == null && !prevSick && improperIntervals.Count > 0) || intervals.Count > 0 ) // No registration to start the day is approved therefor account it as sick. An empty day that is marked with sick but has no SickDay Rubber slip is also marked it as Sick day.
				{
					// Gap filling happens only on days with no live registration and no part-day
					// sick ending. Days between the previous evaluated day and today are counted
					// as sick.
					if (firstReg == null && !prevSick)
					{
						if (sickStatus.LastDay != DateTime.MinValue)
						{
							// Example: LastDay is the 3rd and today is the 6th. Then days is 3 and
							// the loop adds the 4th and 5th, not the endpoints.
							Double days = (startTime.Value.Date - sickStatus.LastDay.Date).TotalDays;
							if (days > 1)
							{
								for (int i = 1; i < days; i++) // Fill the empty days after now
								{
									if (!sickStatus.CalendarSickDays.Contains(sickStatus.LastDay.Date.AddDays(i)))
									{
										sickStatus.CalendarSickDays.Add(sickStatus.LastDay.Date.AddDays(i)); // If we send these to nav, all we do is to make them visibe in the calendar but they will not be saved as they are empty and will be ignored when checked. 
										sickStatus.SickDay++;
										HandleEmptyDayWarnings(sickStatus, sickStatus.LastDay.Date.AddDays(i));
									}
								}
							}
						}
                        else
                        {
							//only add if not added already
							if (sickStatus.LastSickDay.Date != DateTime.MinValue)
							{
								// The last sick day gets a possible threshold record only if it is
								// not today and not already a counted calendar day.
								if (startTime.Value.Date != sickStatus.LastSickDay.Date && firstReg == null)
								{
									if (!sickStatus.CalendarSickDays.Contains(sickStatus.LastSickDay.Date))
									{
										HandleEmptyDayWarnings(sickStatus, sickStatus.LastSickDay.Date);
									}
								}
								// Same gap rule as above but measured from LastSickDay, used when
								// no day has been evaluated yet in this status.
								int lastSickDateDiff = (startTime.Value.Date - sickStatus.LastSickDay.Date).Days;

								for (int i = 1; i < lastSickDateDiff; i++) // Fill in the red "will count as sick if it is not changed logic"
								{
									DateTime tmpDate = sickStatus.LastSickDay.Date.AddDays(i);
									if (!sickStatus.CalendarSickDays.Contains(tmpDate))
									{
										sickStatus.CalendarSickDays.Add(tmpDate);
										sickStatus.SickDay++;
										HandleEmptyDayWarnings(sickStatus, sickStatus.LastSickDay.Date.AddDays(i));
									}
								}
							}
						}
					}

					// Today is counted at most once, whether it came from improper or sick
					// intervals.
					if (!sickStatus.CalendarSickDays.Contains(startTime.Value.Date))
					{
						sickStatus.CalendarSickDays.Add(startTime.Value.Date);
						sickStatus.SickDay++;
					}

					// Improper intervals win when there is no registration. Otherwise the sick
					// intervals are retyped. Each split tail returned is appended; iterating the
					// separate list lets resultingIntervals grow safely.
					if (improperIntervals.Count > 0 && firstReg == null && !prevSick)
					{
						foreach (ResultingInterval r in improperIntervals)
						{
							if (startTime == null) startTime = r.Start;
							ResultingInterval ri = this.UpdateSickDayIntervalSubType(sickStatus, r);
							if (ri != null)
							{
								resultingIntervals.Add(ri);
							}
						}
					}
					else if (intervals.Count > 0)
					{
						foreach (ResultingInterval r in intervals)
						{
							if (startTime == null) startTime = r.Start;
							ResultingInterval ri = this.UpdateSickDayIntervalSubType(sickStatus, r);
							if (ri != null)
							{
								resultingIntervals.Add(ri);
							}
						}
					}
				}
				else // Sick day with registration, therefor stop sick period
				{
					// A registered day ends the sickness. From here on, days accumulate in
					// QualifyingDay until NewSicknessAfter decides whether a later sickness is
					// new.
					sickStatus.IsSick = false;
					sickStatus.IsInQualifyingPeriod = true;
					if (sickStatus.LastDay != DateTime.MinValue)
					{
						t = period.List[0];
						DateTime currentDay = t.D0;
						double dayDiff = (currentDay - sickStatus.LastDay.Date).TotalDays;
						// Elapsed days since LastDay are added only when some SickPeriod interval
						// demands absence before and after. Otherwise QualifyingDay is not changed
						// on this path.
						if (Configuration.absenceSickIntervals.Where(o => o.Rule == AbsenceSickDayRule.SickPeriod).Any(o => o.demandAbsenceBeforeAndAfter))
						{
							sickStatus.QualifyingDay = sickStatus.QualifyingDay + (currentDay.Date - sickStatus.LastDay.Date).Days; //to properly handle half days etc. 
						}
					}
                    else if ( sickStatus.LastSickDay != DateTime.MinValue ) {
                        // Example: LastSickDay is the 8th and today is the 10th, so QualifyingDay
                        // grows by 2. On the same date it grows by 1.
                        if ( startTime.Value.Date != sickStatus.LastSickDay.Date ) {
                            sickStatus.QualifyingDay = sickStatus.QualifyingDay + ( startTime.Value.Date - sickStatus.LastSickDay.Date ).Days;
                        }
                        else {
                            sickStatus.QualifyingDay++;
                        }
                    }
                    else
                    {
						sickStatus.QualifyingDay++;
					}
				}
			}
			else if (intervals.Count > 0) // No registration, but plan is set to sick day -> Sick
			{
				// this shows that we should use the start date and then to update that as we continue we use that start date instead of a sickstart.
				if (!sickStatus.IsSick)
				{
					// Starts a sickness on a non-sick day that carries a sick-typed interval.
					// FirstSickDay keeps the earliest start until a reset clears it.
					sickStatus.IsSick = true;
					sickStatus.CalendarSickDays.Add(startTime.Value.Date);
					if (sickStatus.FirstSickDay == DateTime.MinValue)
					{
						sickStatus.FirstSickDay = startTime.Value.Date;
					}

					// Coming back within a qualifying period counts the gap days, excluding today.
					// Example: QualifyingDay 2, LastDay the 10th, today the 14th gives 2+4-1=5.
					// With NewSicknessAfter 5, SickDay resets to 0, so this is treated as a new
					// sickness.
					if (sickStatus.IsInQualifyingPeriod)
					{
						sickStatus.SickDay++;
						if (sickStatus.LastDay != DateTime.MinValue)
						{
							sickStatus.QualifyingDay = sickStatus.QualifyingDay + (startTime.Value.Date - sickStatus.LastDay.Date).Days - 1;
						}
                        else if (sickStatus.LastSickDay != DateTime.MinValue)
                        {
                            sickStatus.QualifyingDay = sickStatus.QualifyingDay + (startTime.Value.Date - sickStatus.LastSickDay.Date).Days - 1;
                        }
						if (sickStatus.QualifyingDay >= Header.NewSicknessAfter)
						{
							sickStatus.SickDay = 0;
						}
						sickStatus.IsInQualifyingPeriod = false;
						sickStatus.QualifyingDay = 0;
					}
					// SickDay 0 marks a new sickness, so the waiting time is fetched for its start
					// date. HasWaitingTime is true only for a positive amount.
					if (sickStatus.SickDay == 0)
					{
						sickStatus.WaitingTime = prevHelper.GetWaitingTime(startTime.Value.Date);
						sickStatus.HasWaitingTime = sickStatus.WaitingTime > TimeSpan.Zero;
					}
				}
				// Each sick interval is retyped by day number and waiting time. A split tail is
				// appended to resultingIntervals.
				foreach (ResultingInterval r in intervals)
				{
					if (startTime == null) startTime = r.Start;
					ResultingInterval ri = this.UpdateSickDayIntervalSubType(sickStatus, r);
					if (ri != null)
					{
						resultingIntervals.Add(ri);
					}
				}
			}
			else if (!sickStatus.IsSick)
			{
				// Resumes a sickness when the day has no registrations at all, LastSickDay was
				// exactly yesterday and an improper-absence interval exists.
				List<ResultingInterval> improperIntervals = resultingIntervals
						.Where(r => r.IntervalSubTypeId == Header.IntervalSubTypeIdImproperAbsence)
						.ToList();
				if (registrations.Count == 0 && sickStatus.LastSickDay.Date == startTime.Value.Date.AddDays(-1) && improperIntervals.Any())
				{
					sickStatus.IsSick = true;
					sickStatus.QualifyingDay = 0;
					sickStatus.CalendarSickDays.Add(startTime.Value.Date);
					// Unlike the sick branch, these gap days are added without a CalendarSickDays
					// check, so duplicates are possible; PostWorkpassCreator applies Distinct.
					if (sickStatus.LastDay != DateTime.MinValue)
					{
						Double days = (startTime.Value.Date - sickStatus.LastDay.Date).TotalDays;
						if (days > 1)
						{
							for (int i = 1; i < days; i++) // Fill the empty days after now
							{
								sickStatus.CalendarSickDays.Add(sickStatus.LastDay.Date.AddDays(i));
								sickStatus.SickDay++;
								HandleEmptyDayWarnings(sickStatus, sickStatus.LastDay.Date.AddDays(i));
							}
						}
					}
					// Counts today after the gap days, so the day numbers follow each other in
					// order.
					sickStatus.SickDay++;
					foreach (ResultingInterval r in improperIntervals)
					{
						if (startTime == null) startTime = r.Start;
						ResultingInterval ri = this.UpdateSickDayIntervalSubType(sickStatus, r);
						if (ri != null)
						{
							resultingIntervals.Add(ri);
						}
					}
				}
				// Not sick this day, but still within a period (not sick day, but still logic in yearly or quailifying period that count
				else if (sickStatus.IsInQualifyingPeriod && sickStatus.QualifyingDay < Header.NewSicknessAfter)
				{
					// Outside sickness, a qualifying period grows by the days elapsed since the
					// last evaluated day, or by 1 when no earlier day is known.
					if (sickStatus.LastDay != DateTime.MinValue)
					{
						sickStatus.QualifyingDay = sickStatus.QualifyingDay + (startTime.Value.Date - sickStatus.LastDay.Date).Days;
					}
                    else if (sickStatus.LastSickDay != DateTime.MinValue)
                    {
                        sickStatus.QualifyingDay = sickStatus.QualifyingDay + (startTime.Value.Date - sickStatus.LastSickDay.Date).Days;
                    }
                    else
                    {
						sickStatus.QualifyingDay++;
					}
				}
			}
			// Once the qualifying period reaches NewSicknessAfter, counters reset here.
			// ClearAfterPostProcess makes PostWorkpassCreator call Clear after it has used
			// CalendarSickDays.
			if (sickStatus.IsInQualifyingPeriod &&
				sickStatus.QualifyingDay >= Header.NewSicknessAfter)
			{
				sickStatus.ClearAfterPostProcess = true;
				sickStatus.IsInQualifyingPeriod = false;
				sickStatus.SickDay = 0;
				sickStatus.QualifyingDay = 0;
				sickStatus.FirstSickDay = DateTime.MinValue;
				/* Let parent rule handle the reset*/
			}
			// LastDay must be set after all branches, since each branch measures gaps from the
			// previous value.
			sickStatus.LastDay = startTime.Value.Date;
			if (!ReferenceEquals(sickStatus, null) && sickStatus.IsSick)
			{
				if (startTime == null)
				{
					throw new InvalidOperationException();
				}
				if (sickStatus.FirstSickDay != DateTime.MinValue)
				{
					// Warnings use equality, so each fires only on the day SickDay hits the
					// configured count, not on every later day.
					if (Header.WarnAfterXDays && sickStatus.SickDay == Header.DaysBeforeWarning)
					{
						warningText.Add(localizedTextCache.GetText("RuntimeText_ConfirmSickDays", Header.DaysBeforeWarning));
					}
					if (Header.ApproveMedicalCertificate && sickStatus.SickDay == Header.DaysWithoutMedicalCertificate)
					{
						warningText.Add(localizedTextCache.GetText("RuntimeText_DaysWithoutMedicalCertificate", Header.DaysWithoutMedicalCertificate));
					}
				}
			}
			// Unsocial-hours mapping is optional; with none configured the intervals are returned
			// as they are.
			if (_configuration.unsocialHoursIntervals.Length == 0)
				return resultingIntervals;
			foreach (var mapEntry in _configuration.unsocialHoursIntervals)
			{
				// Get the IEffectiveScheduleIntervalSorter that need to have unsocial hours, create from it a TimeCollection
				TimeCollection scheduleCollection = new TimeCollection(effectiveScheduleIntervals
					.Where(i => i.IntervalSubTypeId == mapEntry.IntervalSubTypeIdEffectiveUnsocialWorkingInterval.Value)
					.Select(i => new TimeEntry(i.Start, i.End))
					.ToList().ToArray()
					);

				// Get the IResultingIntervalSorter that need to have unsocial hours, create from it a TimeCollection;
				TimeCollection sickCollection = new TimeCollection(resultingIntervals
					.Where(i => i.IntervalSubTypeId == mapEntry.IntervalSubTypeIdSickInterval)
					.Select(i => new TimeEntry(i.Start, i.End))
					.ToList().ToArray()
					);
				// The intersection of the two collection
				TimeCollection resultCollection = scheduleCollection.Intersect(sickCollection);

				// Add the IResultingInterval to resultingIntervals with the ResultingInterval 
				// data of ResultingInterval
				foreach (TimeEntry commonEntry in resultCollection.List)
				{
					// Each overlap between an unsocial scheduled interval and a sick resulting
					// interval becomes a new interval of the mapped type. The sick side also sees
					// intervals added earlier in this call.
					resultingIntervals.Add(new ResultingInterval()
					{
						Start = commonEntry.D0,
						End = commonEntry.D1,
						Length = commonEntry.D1.Subtract(commonEntry.D0),
						IntervalSubTypeId = mapEntry.IntervalSubTypeIdResultingInteval.Value
					});
				}
			}
			return resultingIntervals;
		}

		#region // Helper Function
		/// <summary>
		/// Maps a sick day number to the subtype of the first configured interval whose half-open
		/// range startDay ≤ dayNo &lt; endDay holds. Intervals are scanned in configuration order.
		/// </summary>
		public int GetIntervalSubType(int dayNo)
		{
			int result;
			foreach (AbsenceSickRuleInterval v in _configuration.absenceSickIntervals)
			{
				if (v.startDay <= dayNo && v.endDay > dayNo)
				{
					// -1 means a matching range without a subtype and -2 means no range. Callers
					// accept only values above 0.
					result = v.IntervalSubTypeIdInterval.HasValue ? v.IntervalSubTypeIdInterval.Value : -1;
					return result;
				}
			}
			return -2;
		}

		/// <summary>
		/// Exact DateTime comparison, so a SickDayDate entry with a time of day does not match a
		/// midnight date.
		/// </summary>
		public Boolean CheckIfSickDay(AbsenceStatus sickStatus, DateTime day)
		{
			if (sickStatus.SickDayDate.Count() > 0)
			{
				for (int i = 0; i < sickStatus.SickDayDate.Count; i++)
				{
					if (sickStatus.SickDayDate[i] == day)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Remembers the SickDay count for a day whose count equals a warning threshold. The first
		/// value stored for a day is kept; GetSickDayWarnings later reads it by the date's ticks.
		/// </summary>
		private void HandleEmptyDayWarnings(AbsenceStatus sickStatus, DateTime day)
		{
			if ((Header.ApproveMedicalCertificate && sickStatus.SickDay == Header.DaysWithoutMedicalCertificate) ||
				(Header.WarnAfterXDays && sickStatus.SickDay == Header.DaysBeforeWarning))
			{
				long dayTicks = day.Ticks;
				if (!sickStatus.EmptyDaysSickDay.ContainsKey(dayTicks))
				{
					sickStatus.EmptyDaysSickDay.Add(dayTicks, sickStatus.SickDay);
				}
			}
		}

		/// <summary>
		/// Lists every configured subtype id in configuration order, skipping intervals without
		/// one; repeated ids appear more than once.
		/// </summary>
		public int[] GetIntervalSubTypes()
		{
			List<int> retVal = new List<int>();
			foreach (var interval in _configuration.absenceSickIntervals)
			{
				if (interval.IntervalSubTypeIdInterval.HasValue)
				{
					retVal.Add(interval.IntervalSubTypeIdInterval.Value);
				}
			}

			return retVal.ToArray();
		}

		/// <summary>
		/// Retypes a sick interval by day number and uses up the waiting time. It returns a new
		/// tail interval when the waiting time ends inside this interval, otherwise null. The
		/// caller must append the result.
		/// </summary>
		public ResultingInterval UpdateSickDayIntervalSubType(AbsenceStatus sickStatus, ResultingInterval interval)
		{
			ResultingInterval result = null;
			if (sickStatus.HasWaitingTime)
			{
				if (sickStatus.WaitingTime > TimeSpan.Zero)
				{
					// Example: WaitingTime 3h and an 8h interval from 08:00. The tail 11:00–16:00
					// (5h) gets the day-1 subtype, the head is cut to 08:00–11:00 with the day-0
					// subtype, and WaitingTime drops to 0.
					if (interval.Length > sickStatus.WaitingTime)
					{
						int newId;
						newId = GetIntervalSubType(1);

						// If no day-1 subtype is configured, the tail keeps the original
						// interval's subtype.
						result = new ResultingInterval
						{
							Start = interval.Start + sickStatus.WaitingTime,
							End = (interval.Start + sickStatus.WaitingTime) + (interval.Length.Value - sickStatus.WaitingTime),
							Length = interval.Length - sickStatus.WaitingTime,
							IntervalSubTypeId = newId > 0 ? newId : interval.IntervalSubTypeId
						};
						// The head is trimmed before WaitingTime is reduced below, so a split
						// leaves exactly zero waiting time.
						interval.Length = sickStatus.WaitingTime;
						interval.End = interval.Start + sickStatus.WaitingTime;
						newId = GetIntervalSubType(0);
						if (newId > 0)
						{
							interval.IntervalSubTypeId = newId;
						}
					}
					else
					{
						// An interval no longer than the waiting time is fully inside it. Example:
						// a 2h interval against 3h leaves 1h of waiting time.
						int id = GetIntervalSubType(0);
						if (id > 0)
						{
							interval.IntervalSubTypeId = id;
						}
					}

					sickStatus.WaitingTime = sickStatus.WaitingTime.Subtract(interval.Length.Value);
				}
				else
				{
					// Waiting time used up: the day number is SickDay, with day 0 mapped to 1 so
					// it does not fall back to the waiting-time subtype.
					int id = GetIntervalSubType(sickStatus.SickDay > 0 ? sickStatus.SickDay : 1);
					if (id > 0)
					{
						interval.IntervalSubTypeId = id;
					}
				}
			}
			else
			{
				// Without waiting time the interval takes the subtype for the current SickDay. An
				// unmatched day leaves it unchanged.
				int id = GetIntervalSubType(sickStatus.SickDay);
				if (id > 0)
				{
					interval.IntervalSubTypeId = id;
				}
			}

			return result;
		}
		#endregion
		#region Post task when all IWorkdays created
		/// <summary>
		/// After all work days exist, creates synthetic calendar-day providers for gaps of 36 hours
		/// or more between real providers. Each one carries a zero-length marker interval whose
		/// subtype follows the sick day sequence. Trailing days after the last real provider are
		/// also filled, bounded by the next planned schedule.
		/// </summary>
		public override List<IContractWorkpassProvider> PostWorkpassCreator(object helper, IWorkDayCollection workDayCollection, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, object extraHelper)
		{
			AbsenceStatus sickStatus = helper as AbsenceStatus;

			// Distinct plus sort gives one entry per sick date, so sequence indices line up with
			// sickDays indices.
			List<DateTime> sickDays = sickStatus.CalendarSickDays.Distinct().OrderBy((a, b) => a.Date.CompareTo(b.Date)).ToList();
			IAbsenceQueries sickQueries = extraHelper as IAbsenceQueries;

			int dayNo = 0;
			int noCalDays = 0;

			// sequance holds each sick date's day number within its sickness. Example:
			// NewSicknessAfter 5 and days 1st, 2nd, 3rd, 10th give 0, 1, 2, 0.
			int[] sequance = new int[sickDays.Count()];

			DateTime prev = DateTime.MinValue;
			foreach (DateTime cal in sickDays)
			{
				if (prev != DateTime.MinValue)
				{
					TimeSpan ts = cal - prev;
					// A gap larger than NewSicknessAfter days starts the numbering again at 0.
					if (ts.Days > Header.NewSicknessAfter)
					{
						dayNo = 0;
					}
				}
				prev = cal;
				sequance[noCalDays++] = dayNo++;
			}

			TimeSpan minAccountTimeDiffForCreateCalendarDay = TimeSpan.FromHours(36); // It will hurt like hell to starting create full calendar days artificially when less then 36 hours in between two consecutive AccountTimes.

			IContractWorkpassProvider prevProvider = null;
			List<IContractWorkpassProvider> providers = new List<IContractWorkpassProvider>();
			List<IContractWorkpassProvider> deleteProviders = new List<IContractWorkpassProvider>();
			foreach (IContractWorkpassProvider workPassAbsence in contractWorkpassCollection.Items)
			{
				// Providers with the same AccountTime as the previous kept provider are ignored.
				if (ReferenceEquals(prevProvider, null) || !(prevProvider.AccountTime == workPassAbsence.AccountTime))
				{
					// Empty, manual, deleted-only, border or interval-less providers are not
					// anchors. They are collected as gap days for the trailing fill after the
					// loop.
					if (workPassAbsence.IsEmptyWorkday || workPassAbsence.IsFromManualTransaction || base.HasOnlyDeletedRegistrations(workPassAbsence) || workPassAbsence.IsFromBorderInterval || !workPassAbsence.ResultingIntervals().Any())
					{
						deleteProviders.Add(workPassAbsence);
						continue;
					}

					// If the range starts with skipped days, the previous planned schedule before
					// from serves as the first anchor.
					if (ReferenceEquals(prevProvider, null) && deleteProviders.Count > 0)
					{
						prevProvider = GetPrevPlannedScheduleProvider(providerCreator, sickQueries, from);
					}
					deleteProviders.Clear();

					// Only gaps of at least 36 hours between anchors get synthetic calendar days.
					if (!ReferenceEquals(prevProvider, null) && ((workPassAbsence.AccountTime.Subtract(prevProvider.AccountTime) >= minAccountTimeDiffForCreateCalendarDay)))
					{
						// C R E A T E   C A L E N D A R   D A Y

						DateTime prevPlanAccountTime = prevProvider.AccountTime;
						DateTime currAccountTime = workPassAbsence.AccountTime;
						List<IContractWorkpassProvider> createProviders = new List<IContractWorkpassProvider>();


						Dictionary<int, TimeCollection> intervalDay = new Dictionary<int, TimeCollection>();
						// Sick continuity needs a calendar-day sick type on the previous provider
						// that matches the current one, which must have no live registrations (see
						// Common).
						List<ResultingInterval> prevSchedule = GetCalendarDays(prevProvider);
						List<ResultingInterval> currSchedule = GetCalendarDaysWithoutRegistrations(workPassAbsence);
						List<ResultingInterval> common = Common(prevSchedule, currSchedule);
						if (common.Any())
						{
							Boolean waitingTime = false;
							if (sickStatus.HasWaitingTime)
							{
								// Waiting time carries over only if the latest common interval by
								// start has the day-0 subtype.
								waitingTime = common.OrderBy(
									(a, b) => b.Start.CompareTo(a.Start))
									.First().IntervalSubTypeId == GetIntervalSubType(0);
							}
							// Each common subtype maps to the whole span between the two anchors.
							// A repeated subtype replaces its span with the same value.
							foreach (ResultingInterval interval in common)
							{
								if (intervalDay.ContainsKey(interval.IntervalSubTypeId))
								{
									intervalDay[interval.IntervalSubTypeId] = new TimeCollection(new TimeEntry[] { new TimeEntry(prevPlanAccountTime, currAccountTime) });
								}
								else
								{
									intervalDay.Add(interval.IntervalSubTypeId, new TimeCollection(new TimeEntry[] { new TimeEntry(prevPlanAccountTime, currAccountTime) }));
								}
							}

							TimeSpan datediff = workPassAbsence.AccountTime.Date.Subtract(prevProvider.AccountTime.Date);

							// days is the number of whole calendar days strictly between the
							// anchors, and add divides the span evenly. Example: 1st 08:00 to 4th
							// 08:00 gives days 2, add 24h, and providers on the 2nd and 3rd at
							// 08:00.
							int days = (int)(Math.Truncate(datediff.Subtract(TimeSpan.FromDays(1)).TotalDays));
							int seconds = (int)Math.Floor((workPassAbsence.AccountTime.Subtract(prevProvider.AccountTime)).TotalSeconds);
							TimeSpan add = TimeSpan.FromSeconds(seconds / (days + 1));

							if (days > 0)
							{
								DateTime prevCreateCalendarDay = prevProvider.AccountTime;
								for (int i = 0; i < days; i++)
								{
									prevCreateCalendarDay = prevCreateCalendarDay.Add(add);

									// Calendar day account time must not be before from
									if (prevCreateCalendarDay >= from)
									{
										// GetSickDayWarnings runs on each synthetic provider to
										// apply warnings recorded for empty days.
										IContractWorkpassProvider provider = providerCreator.CreateContractWorkpassProvider(prevCreateCalendarDay);
										this.GetSickDayWarnings(sickStatus, provider);
										createProviders.Add(provider);
									}
								}
								foreach (KeyValuePair<int, TimeCollection> pair in intervalDay)
								{
									TimeEntry firstEntry = pair.Value.List[0];
									DateTime start = firstEntry.D0;
									DateTime startDay = start.Date;
									// idx is the position of the span's start date among sick
									// days, used below to extrapolate day numbers.
									int idx = sickDays.IndexOf(startDay);
									foreach (IContractWorkpassProvider provider in createProviders)
									{
										if (pair.Value.IsPointIntersecting(provider.AccountTime))
										{
											int newSeq = 0;
											int idxDay = sickDays.IndexOf(provider.AccountTime.Date);
											// The subtype is chosen in this order: the
											// waiting-time subtype, then the provider date's own
											// sequence value, then the start day's value plus the
											// day offset. newSeq stays 0 when none applies.
											if (waitingTime)
											{
												newSeq = GetIntervalSubType(0);
											}
											else if (idxDay != -1)
											{
												newSeq = GetIntervalSubType(sequance[idxDay]);
											}
											else if (idx != -1)
											{
												TimeSpan diff = provider.AccountTime.Date - startDay;
												Int32 diffDays = diff.Days;
												newSeq = GetIntervalSubType(sequance[idx] + diffDays);
											}

											if (newSeq > 0)
											{
												// Marker interval: zero Length with an End four
												// hours after AccountTime.
												provider.AddResultingInterval(new ResultingInterval
												{
													Start = provider.AccountTime,
													End = provider.AccountTime.AddHours(4),
													Length = TimeSpan.FromHours(0),
													IntervalSubTypeId = newSeq
												});
											}
										}
									}
								}
							}
							// Synthetic providers that received no interval are dropped.
							foreach (IContractWorkpassProvider provider in createProviders)
							{
								if (provider.ResultingIntervals().FirstOrNull() != null)
								{
									providers.Add(provider);
								}
							}
						}
					}

					// Every kept provider becomes the anchor for the next gap, whether or not a
					// gap was filled.
					prevProvider = workPassAbsence;
				}
			}
			if (ReferenceEquals(prevProvider, null) && deleteProviders.Count > 0)
			{
				prevProvider = GetPrevPlannedScheduleProvider(providerCreator, sickQueries, from);
			}

			if (!ReferenceEquals(prevProvider, null))
			{
				// Leaves one skipped provider per date and drops any on the anchor's own date; the
				// count of what remains sets the fallback distance below.
				deleteProviders = deleteProviders.Where(o => o.AccountTime.Date != prevProvider.AccountTime.Date).DistinctOrNull(o => o.AccountTime.Date).ToList();
				if (!prevProvider.IsEmptyWorkday && deleteProviders.Count > 0)
				{
					DateTime prevAccountTime = prevProvider.AccountTime;
					DateTime day = prevAccountTime.Date;
					// Trailing fill applies only when the anchor date is a counted sick day with a
					// valid subtype.
					int idx = sickDays.IndexOf(prevAccountTime.Date);
					if (idx != -1)
					{
						int newSeq = GetIntervalSubType(sequance[idx]);
						if (newSeq > 0)
						{
							List<ResultingInterval> nextResulting = new List<ResultingInterval>();
							// The next planned schedule bounds the fill. Without one, the fill
							// reaches one day past the skipped dates.
							ViewPeriod nextPlanned = sickQueries.NextPlannedScheduleInterval(prevProvider.RangeEnd);
							DateTime nextAccountTime;
							if (!ReferenceEquals(nextPlanned, null))
							{
								nextResulting = sickQueries.GetPeriodResultingIntervals(nextPlanned.Start, nextPlanned.End, false, true);
								nextAccountTime = nextPlanned.Start;
							}
							else
							{
								nextAccountTime = prevProvider.AccountTime.AddDays(deleteProviders.Count + 1);
							}
							// The same 36-hour threshold as the main loop applies. With no next
							// schedule, Common keeps only types that do not demand absence before
							// and after.
							if ((nextAccountTime.Subtract(prevProvider.AccountTime) >= minAccountTimeDiffForCreateCalendarDay))
							{
								List<ResultingInterval> common = Common(GetCalendarDays(prevProvider), nextResulting);
								if (common.Count > 0)
								{
									TimeSpan datediff = nextAccountTime.Date.Subtract(prevProvider.AccountTime.Date);
									int days = (int)(Math.Truncate(datediff.Subtract(TimeSpan.FromDays(1)).TotalDays));
									int seconds = (int)Math.Floor((nextAccountTime.Subtract(prevProvider.AccountTime)).TotalSeconds);
									TimeSpan add = TimeSpan.FromSeconds(seconds / (days + 1));
									Boolean waitingTime = false;
									if (sickStatus.HasWaitingTime)
									{
										waitingTime = common.OrderBy(
											(a, b) => b.Start.CompareTo(a.Start))
											.First().IntervalSubTypeId == GetIntervalSubType(0);
									}
									for (int i = 0; i < days; i++)
									{
										prevAccountTime = prevAccountTime.Add(add);
										TimeSpan tempDatediff = (prevAccountTime.Date - day);
										int tempDays = tempDatediff.Days;
										// The day number grows by the offset from the anchor date,
										// or uses day 0 while waiting time carries over. Only
										// providers inside from..to with a valid subtype are
										// created.
										newSeq = GetIntervalSubType(waitingTime ? 0 : sequance[idx] + tempDays);
										if (newSeq > 0 && prevAccountTime >= from && prevAccountTime <= to)
										{
											IContractWorkpassProvider provider = providerCreator.CreateContractWorkpassProvider(prevAccountTime);
											provider.AddResultingInterval(new ResultingInterval
											{
												Start = provider.AccountTime,
												End = provider.AccountTime.AddHours(4),
												Length = TimeSpan.FromHours(0),
												IntervalSubTypeId = newSeq
											});
											providers.Add(provider);
										}
									}
								}
							}
						}
					}
				}
			}

			// Clearing happens only after CalendarSickDays has been used above, as requested by
			// Evaluate when the qualifying period ended.
			if (sickStatus.ClearAfterPostProcess)
			{
				sickStatus.Clear();
			}

			return providers;
		}

		/// <summary>
		/// Applies the warnings that HandleEmptyDayWarnings recorded for the provider's date. It
		/// marks the provider as changed with a warning description for each threshold the stored
		/// count equals.
		/// </summary>
		private void GetSickDayWarnings(AbsenceStatus sickStatus, IContractWorkpassProvider workPassAbsence)
		{
			if (!sickStatus.EmptyDaysSickDay.ContainsKey(workPassAbsence.AccountTime.Date.Ticks))
				return;
			var workPassSickDay = sickStatus.EmptyDaysSickDay[workPassAbsence.AccountTime.Date.Ticks];
			if (Header.WarnAfterXDays && workPassSickDay == Header.DaysBeforeWarning)
			{
				workPassAbsence.SetStatus(WorkpassStatus.Changed);
				workPassAbsence.SetViolationLevel(ViolationLevel.Warning);
				workPassAbsence.SetViolationDescription(localizedTextCache.GetText("RuntimeText_ConfirmSickDays", Header.DaysBeforeWarning));
			}
			if (Header.ApproveMedicalCertificate && workPassSickDay == Header.DaysWithoutMedicalCertificate)
			{
				workPassAbsence.SetStatus(WorkpassStatus.Changed);
				workPassAbsence.SetViolationLevel(ViolationLevel.Warning);
				workPassAbsence.SetViolationDescription(localizedTextCache.GetText("RuntimeText_DaysWithoutMedicalCertificate", Header.DaysWithoutMedicalCertificate));
			}
		}
		private IContractWorkpassProvider GetPrevPlannedScheduleProvider(IContractWorkpassProviderCreator providerCreator, IAbsenceQueries sickQueries, DateTime from)
		{
			IContractWorkpassProvider retVal = null;
			List<ResultingInterval> prevResulting = new List<ResultingInterval>();
			// Builds an anchor from the planned schedule before from, at the earliest of its start
			// and its intervals' starts, holding all its resulting intervals. Returns null when
			// there is none.
			ViewPeriod prevPlanned = sickQueries.PrevPlannedScheduleInterval(from);

			if (prevPlanned != null)
			{
				prevResulting = sickQueries.GetPeriodResultingIntervals(prevPlanned.Start, prevPlanned.End, true, false);
				if (prevResulting != null)
				{
					DateTime prevSchedule = prevPlanned.Start;
					foreach (ResultingInterval interval in prevResulting)
					{
						if (prevSchedule > interval.Start)
						{
							prevSchedule = interval.Start;
						}
					}
					retVal = providerCreator.CreateContractWorkpassProvider(prevSchedule);
					foreach (ResultingInterval interval in prevResulting)
					{
						retVal.AddResultingInterval(interval);
					}
				}
			}

			return retVal;
		}
		/// <summary>
		/// True only for calendar-day subtypes configured to demand absence before and after.
		/// </summary>
		private Boolean NeedAbsenceAfter(int intervalSubTypeId)
		{
			return calendarDaysAbsence.ContainsKey(intervalSubTypeId) && calendarDaysAbsence[intervalSubTypeId].demandAbsenceBeforeAndAfter;
		}

		/// <summary>
		/// Returns the linked next calendar-day subtype, or -1 when the id is unknown or is the
		/// last in order.
		/// </summary>
		private int GetAbsenceAfterIntervalSubTypeId(int intervalSubTypeId)
		{
			if (calendarDaysAbsence.ContainsKey(intervalSubTypeId) && calendarDaysAbsence[intervalSubTypeId].IntervalSubTypeIdNext.HasValue)
			{
				return calendarDaysAbsence[intervalSubTypeId].IntervalSubTypeIdNext.Value;
			}
			return -1;
		}

		/// <summary>
		/// Filters a provider's intervals down to calendar-day sick types from the constructor's
		/// map.
		/// </summary>
		private List<ResultingInterval> GetCalendarDays(IContractWorkpassProvider provider)
		{
			List<ResultingInterval> retVal = new List<ResultingInterval>();
			foreach (var resulting in provider.ResultingIntervals())
			{
				if (this.calendarDaysAbsence.ContainsKey(resulting.IntervalSubTypeId))
				{
					retVal.Add(resulting);
				}
			}
			return retVal;
		}

		private List<ResultingInterval> GetCalendarDaysWithoutRegistrations(IContractWorkpassProvider provider)
		{
			List<ResultingInterval> retVal = new List<ResultingInterval>();

			// Any live registration means the day was worked, so it cannot continue a calendar-day
			// sickness and nothing is returned.
			if (provider.GetRegistrations().Where(o => !o.IsDeleted).Any())
			{
				return retVal;
			}
			foreach (var resulting in provider.ResultingIntervals())
			{
				if (this.calendarDaysAbsence.ContainsKey(resulting.IntervalSubTypeId))
				{
					retVal.Add(resulting);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Keeps l1's calendar-day intervals that continue into l2. Types that demand absence
		/// before and after need l2 to have the same subtype or the linked next one; other
		/// calendar-day types are kept without a check.
		/// </summary>
		private List<ResultingInterval> Common(List<ResultingInterval> l1, List<ResultingInterval> l2)
		{
			List<ResultingInterval> retVal = new List<ResultingInterval>();
			Dictionary<int, ResultingInterval> l2Lookup = new Dictionary<int, ResultingInterval>();
			// Only the first l2 interval per subtype goes into the lookup, since only the presence
			// of the subtype matters.
			if (l2 != null)
			{
				foreach (ResultingInterval res in l2)
				{
					if (!l2Lookup.ContainsKey(res.IntervalSubTypeId))
					{
						l2Lookup.Add(res.IntervalSubTypeId, res);
					}
				}
			}
			foreach (ResultingInterval res in l1)
			{
				if (this.calendarDaysAbsence.ContainsKey(res.IntervalSubTypeId) && calendarDaysAbsence[res.IntervalSubTypeId].demandAbsenceBeforeAndAfter)
				{
					if (l2Lookup.ContainsKey(res.IntervalSubTypeId) ||
						(calendarDaysAbsence[res.IntervalSubTypeId].IntervalSubTypeIdNext.HasValue &&
						l2Lookup.ContainsKey(calendarDaysAbsence[res.IntervalSubTypeId].IntervalSubTypeIdNext.Value)))
					{
						retVal.Add(res);
					}
				}
				else if (this.calendarDaysAbsence.ContainsKey(res.IntervalSubTypeId) && !calendarDaysAbsence[res.IntervalSubTypeId].demandAbsenceBeforeAndAfter)
				{
					// Non-calendar-day intervals in l1 are never returned.
					retVal.Add(res);
				}
			}
			return retVal;
		}
		#endregion //Post task when all IWorkdays created

	}
}
