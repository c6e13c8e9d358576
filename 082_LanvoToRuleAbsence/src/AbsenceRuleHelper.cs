namespace LanvoTo.Rule.Absence
{
    using PRITANEX.Collections;
    using PRITANEX.Shared.DateSet;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using LanvoTo.Contracts;

    /* The class responsibility is to keep a dictionary containing ordinary absence intervals per date and type.   */

    /// <summary>
    /// Guru class describing absence.
    /// </summary>
    public class AbsenceRuleHelper
    {
        private DateTime? d0;
        private DateTime? d1;
        private WarningText warning;
        private Dictionary<AbsencePeriodKey, AbsencePeriod> absenceDictionary;

        /// <summary>
        /// Initializes a new instance of the AbsenceRuleHelper class.
        /// </summary>
        public AbsenceRuleHelper()
        {
            // The comparer makes keys equal by value rather than by reference, so a freshly built
            // key finds the stored entry.
            this.absenceDictionary = new Dictionary<AbsencePeriodKey, AbsencePeriod>(AbsencePeriodKeycomparer.InstanceAll);
            this.warning = new WarningText();
        }

        /// <summary>
        /// Gets or sets the start of the calculation perios as understood by this helper.
        /// </summary>
        public DateTime? Start
        {
            get { return this.d0; }
            set { this.d0 = value; }
        }

        /// <summary>
        /// Gets or sets the end of the calculation period as understood by this helper.
        /// </summary>
        public DateTime? End
        {
            get { return this.d1; }
            set { this.d1 = value; }
        }

        private WarningText Warning
        {
            get { return this.warning; }
            set { this.warning = value; }
        }

        /// <summary>
        /// Create a new calculation period, e.g. for week calculation.
        /// </summary>
        /// <param name="d0">Start of period.</param>
        /// <param name="d1">End of period.</param>
        public void ResetCalcPeriod(DateTime d0, DateTime d1)
        {
            // The tracked period only widens. Start moves only earlier, and End moves only later.
            // Once End is set, DateTime.MaxValue is never adopted as the end.
            if (!this.d0.HasValue || d0 < this.d0)
            {
                this.d0 = d0;
            }

            if (!this.d1.HasValue || (d1 < DateTime.MaxValue && this.d1 < d1))
            {
                this.d1 = d1;
            }

            var removeKeys = new List<AbsencePeriodKey>();

            foreach (var absencePeriod in this.absenceDictionary.Values)
            {
                // Entries starting at or after the new period start are dropped so they can be
                // added again. Earlier entries are kept.
                if (absencePeriod.D0 >= d0)
                {
                    removeKeys.Add(AbsencePeriodKeycomparer.GetKey(absencePeriod.D0, absencePeriod.IntervalSubTypeId));
                }
                else
                {
                    // An earlier entry that is open but already ended after the new start is made
                    // ongoing again, so the recalculation can close it anew.
                    if (absencePeriod.IsOpen && !absencePeriod.IsOngoing)
                    {
                        if (absencePeriod.D1 > d0)
                        {
                            absencePeriod.Reset();
                        }
                    }
                }
            }

            foreach (var keyDate in removeKeys)
            {
                this.absenceDictionary.Remove(keyDate);
            }
        }

        /// <summary>
        /// Performs no update; the absence is left unchanged.
        /// </summary>
        /// <param name="absence">The absence to be updated.</param>
        public void UpdateAbsence(AbsencePeriod absence)
        {
        }

        /// <summary>
        /// Remove from the planned absence dictionary all closed entries that has an end date that is less than the given Date.
        /// </summary>
        /// <param name="d0">Given date. </param>
        /// <param name="d1">The end date of the period for which absence applies.</param>
        public void RemoveOldAbsence(DateTime d0, DateTime d1)
        {
            var removeKeys = new List<AbsencePeriodKey>();
            foreach (var absencePeriod in this.absenceDictionary.Values)
            {
                // Only closed entries that ended strictly before d0 are removed; open entries
                // always stay.
                if (!absencePeriod.IsOpen)
                {
                    if (absencePeriod.D1 < d0)
                    {
                        removeKeys.Add(AbsencePeriodKeycomparer.GetKey(absencePeriod.D0, absencePeriod.IntervalSubTypeId));
                    }
                }
            }

            foreach (var keyDate in removeKeys)
            {
                this.absenceDictionary.Remove(keyDate);
            }
        }

        /// <summary>
        /// Gets or sets an array of AbsencePeriod as an aid when working with Xml serialization.
        /// </summary>
        [XmlArray("AbsencePeriods")]
        public AbsencePeriod[] AbsencePeriods
        {
            get
            {
                var listOfAbsencePeriods = new List<AbsencePeriod>();

                // This guards against a null dictionary during serialization. The replacement
                // dictionary uses the default key equality.
                if (this.absenceDictionary == null)
                {
                    this.absenceDictionary = new Dictionary<AbsencePeriodKey, AbsencePeriod>();
                }

                foreach (var item in this.absenceDictionary.Values)
                {
                    listOfAbsencePeriods.Add(item);
                }

                return listOfAbsencePeriods.ToArray();
            }

            set
            {
                // The deserialized array is re-indexed with the value comparer, keyed by start and
                // subtype.
                this.absenceDictionary = value.IndexDistinct(AbsencePeriodKeycomparer.InstanceAll, a => AbsencePeriodKeycomparer.GetKey(a.D0, a.IntervalSubTypeId), a => a);
            }
        }

        /// <summary>
        /// Adds an absence interval to internal dictionary. 
        /// </summary>
        /// <param name="interval">Interval.</param>
        public void Add(EffectiveScheduleInterval interval)
        {
            this.Add(interval, null);
        }

        /// <summary>
        /// Adds an absence interval to internal dictionary. 
        /// </summary>
        /// <param name="interval">Interval.</param>
        /// <param name="percent">Planned Absence Percentage.</param>
        public void Add(EffectiveScheduleInterval interval, decimal? percent)
        {
            // An interval end of DateTime.MaxValue marks open-ended absence: it is stored with no
            // end and IsOpen true.
            var absence = new AbsencePeriod()
            {
                D0 = interval.Start,
                D1 = (interval.End == DateTime.MaxValue) ? (DateTime?)null : interval.End,
                IsOpen = (interval.End == DateTime.MaxValue),
                IntervalSubTypeId = interval.IntervalSubTypeId,
                Percent = percent
            };

            var key = AbsencePeriodKeycomparer.GetKey(absence.D0, absence.IntervalSubTypeId);
            if (!this.absenceDictionary.ContainsKey(key))
            {
                this.absenceDictionary.Add(key, absence);
            }
            else
            {
                // On a duplicate start and subtype, the existing entry is updated in place and its
                // start is kept. Its end, open flag and percent are overwritten, and a warning is
                // recorded.
                var item = this.absenceDictionary[key];
                item.D1 = (interval.End == DateTime.MaxValue) ? (DateTime?)null : interval.End;
                item.IsOpen = (interval.End == DateTime.MaxValue);
                item.Percent = percent;

                warning.Add(string.Format("Dictionary: Dublett av planerad frånvaro {0} ({1}).", key.D0.ToShortDateString(), key.intervalSubTypeId));
            }
        }

        /// <summary>
        /// Gets a list of open absence as EffectiveScheduleIntervals.
        /// </summary>
        /// <param name="plannedSchedule">The planned schedule to look for open absence in.</param>
        /// <returns>A list of effective intervals based on open absence. </returns>
        public List<EffectiveScheduleInterval> GetOnGoing(IEnumerable<EffectiveScheduleInterval> plannedSchedule)
        {
            var ret = new List<EffectiveScheduleInterval>();

            // This selects periods with no end, whether or not they are marked open.
            var openAbsenceKeys = (from kvp in this.absenceDictionary
                                   where kvp.Value.IsOngoing == true
                                   select kvp.Value).ToList();

            foreach (var absencePeriod in openAbsenceKeys)
            {
                var planned = plannedSchedule.Where(i => i.Start == absencePeriod.D0 && i.IntervalSubTypeId == absencePeriod.IntervalSubTypeId).FirstOrNull();

                // Only ongoing periods with no planned interval of the same start and subtype are
                // returned, each with End set to DateTime.MaxValue.
                if (object.ReferenceEquals(planned, null))
                {
                    ret.Add(new EffectiveScheduleInterval()
                    {
                        Start = absencePeriod.D0,
                        End = DateTime.MaxValue,
                        IntervalSubTypeId = absencePeriod.IntervalSubTypeId,
                        IsInvoluntarySwap = false,
                        IsSwap = false
                    });
                }
            }

            return ret;
        }

        /// <summary>
        /// Check if there is absence planned for whole day.
        /// </summary>
        /// <param name="period">TimeCollection with a dimension representing the day to check in the form of one time entry.</param>
        /// <returns>The whole-day absence period, or null if there is none.</returns>
        public AbsencePeriod ExistPlannedAbsenceWholeDay(TimeCollection period)
        {
            var absList = this.GetAbsenceList(period);

            foreach (var abs in absList)
            {
                // Whole day means the period has an end and a percent of exactly 1. A period added
                // with no percent counts, because null is stored as 1. The first match in start
                // order is returned.
                if (!abs.IsOngoing)
                {
                    if (abs.Percent != null)
                    {
                        if (abs.Percent.Value == 1.0M)
                        {
                            return abs;
                        }
                    }
                }
            }

            return null;
        }

        private List<AbsencePeriod> GetAbsenceList(TimeCollection period)
        {
            // The period must hold exactly one entry; otherwise ArgumentException is thrown.
            if (period.List.Count != 1)
            {
                throw new ArgumentException("Argument period expected to contain one TimeEntry");
            }

            var periodD0 = period.List[0].D0;
            var periodD1 = period.List[0].D1;

            // An ongoing period matches if it starts at or before the day end. An ended period
            // needs a strict overlap. For example, an absence from 08:00 to 16:00 does not match a
            // day that starts at 16:00. Results are sorted by start.
            var periodAbs = (from kvp in this.absenceDictionary
                             where (kvp.Value.IsOngoing && kvp.Value.D0 <= periodD1)
                                || (!kvp.Value.IsOngoing && kvp.Value.D0 < periodD1 && periodD0 < kvp.Value.D1.Value)
                             select kvp.Value).OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList();

            return periodAbs;
        }

        /// <summary>
        /// Gets the scheduled absence, as a Dictionary with intervalSubType ids as key and timecollection as value, for a given period.
        /// </summary>
        /// <param name="period">The given period.</param>
        /// <returns>The scheduled absence.</returns>
        public Dictionary<int, TimeCollection> GetScheduledAbsence(TimeCollection period)
        {
            var absList = this.GetAbsenceList(period);

            Dictionary<int, TimeCollection> scheduledAbsence = new Dictionary<int, TimeCollection>();

            foreach (var abs in absList)
            {
                if (!scheduledAbsence.ContainsKey(abs.IntervalSubTypeId))
                {
                    scheduledAbsence.Add(abs.IntervalSubTypeId, new TimeCollection());
                }

                var tc = scheduledAbsence[abs.IntervalSubTypeId];
                // The end falls back from the period's own end to the helper's End, then to
                // DateTime.MaxValue.
                tc.Add(new TimeEntry(abs.D0, abs.D1.HasValue ? abs.D1.Value : this.d1.HasValue ? this.d1.Value : DateTime.MaxValue));
            }

            return scheduledAbsence;
        }

        /// <summary>
        /// Close absence intervals that starts before the closedate, but is still open.
        /// </summary>
        /// <param name="closeDate">Close date.</param>
        /// <param name="effectiveScheduleIntervals">effective schedule intervals.</param>
        /// <param name="provider">Provider.</param>
        /// <param name="mapIntervalSubType2Default">Mapping of subtype to default interval type.</param>
        public void CloseOpenAbenceInterval(DateTime closeDate, List<EffectiveScheduleInterval> effectiveScheduleIntervals, IContractWorkpassProvider provider, Func<int, int?> mapIntervalSubType2Default)
        {
            // Only ongoing periods starting strictly before closeDate are closed, and each gets
            // closeDate as its end.
            var openPeriods = (from kvp in this.absenceDictionary
                               where (kvp.Value.D0 < closeDate)
                               where (kvp.Value.IsOngoing)
                               select kvp.Value).ToList();

            foreach (var period in openPeriods)
            {
                period.D1 = closeDate;

                var matchedInterval = effectiveScheduleIntervals.Where(i => i.Start == period.D0 && i.IntervalSubTypeId == period.IntervalSubTypeId).FirstOrNull();

                // Without a matching interval, a new one is sent to the provider. With a null
                // provider, the period is still closed here but nothing outside is updated.
                if (matchedInterval == null)
                {
                    if (provider != null)
                    {
                        provider.AddScheduleInterval(new EffectiveScheduleInterval()
                        {
                            Start = period.D0,
                            End = period.D1.Value,
                            IntervalSubTypeId = period.IntervalSubTypeId,
                            IntervalStandardTypeId = mapIntervalSubType2Default == null ? null : mapIntervalSubType2Default(period.IntervalSubTypeId),
                        });
                    }
                }
                else
                {
                    matchedInterval.End = period.D1.Value;
                }
            }
        }

        /// <summary>
        /// Close absence intervals that starts before the closedate, but is still open.
        /// The last period is left open. 
        /// </summary>
        /// <param name="closeDate">Close date.</param>
        /// <param name="effectiveScheduleIntervals">effective schedule intervals.</param>
        /// <param name="provider">Provider.</param>
        /// <param name="mapIntervalSubType2Default">Mapping of subtype to default interval type.</param>
        public void CloseAllButLastOpenAbsence(DateTime closeDate, List<EffectiveScheduleInterval> effectiveScheduleIntervals, IContractWorkpassProvider provider, Func<int, int?> mapIntervalSubType2Default)
        {
            // Unlike CloseOpenAbenceInterval, this also includes periods starting exactly at
            // closeDate. They are sorted so each can be ended just before the next one.
            var openPeriods = (from kvp in this.absenceDictionary
                               where (kvp.Value.D0 <= closeDate)
                               where (kvp.Value.IsOngoing)
                               select kvp.Value).OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList();

            // The loop stops one short, so the latest ongoing period always stays ongoing. With
            // zero or one period, nothing changes.
            for (int i = 0; i < openPeriods.Count() - 1; i++)
            {
                var period = openPeriods[i];

                // Each period ends one second before the next start. For example, if the next
                // period starts at 08:00:00, this one ends at 07:59:59.
                period.D1 = openPeriods[i + 1].D0.AddSeconds(-1);

                var matchedInterval = effectiveScheduleIntervals.Where(p => p.Start == period.D0 && p.IntervalSubTypeId == period.IntervalSubTypeId).FirstOrNull();

                if (matchedInterval == null)
                {
                    if (provider != null)
                    {
                        provider.AddScheduleInterval(new EffectiveScheduleInterval()
                        {
                            Start = period.D0,
                            End = period.D1.Value,
                            IntervalSubTypeId = period.IntervalSubTypeId,
                            IntervalStandardTypeId = mapIntervalSubType2Default == null ? null : mapIntervalSubType2Default(period.IntervalSubTypeId),
                        });
                    }
                }
                else
                {
                    matchedInterval.End = period.D1.Value;
                }
            }
        }
    }
}
