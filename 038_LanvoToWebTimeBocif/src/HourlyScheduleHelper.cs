/*
 * Stores and reads hourly schedules as ScheduleEntry rows. Each row holds a DateGreg start and
 * end, an interval type id (custom or standard) and an optional length. Create resolves the
 * incoming intervals' types to ids, removes duplicates and passes them to
 * HourlyScheduleTable.SetPeriod. SetPeriod compares them by overlap with the stored entries inside
 * the view period, then deletes, inserts and updates rows and caps open-ended intervals. The table
 * builds up the affected period in its own field, and Create reads it back afterwards. Get turns
 * stored entries back into intervals clipped to the query's view period and sorted by start.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Entities;
using PRITANEX.Shared;

#endregion

namespace LanvoTo.WebTime.Bocif
{   
    public class HourlyScheduleHelper : ScheduleModelHelper
    {
        /// <summary>
        /// Applies one set of incoming intervals to the entries of a single parent schedule.
        /// SetPeriod must run before AffectedPeriod returns anything other than null.
        /// </summary>
        public class HourlyScheduleTable
        {
            private readonly int      scheduleId;
            private readonly bool     isNew;
            /// <summary>
            /// Set only by SetPeriod. It starts from the period UpdateIntervals returns and is then
            /// widened by the removed and added ranges.
            /// </summary>
            private          ViewPeriod affectedPeriod;

            public HourlyScheduleTable(Int32 scheduleId, Boolean isNew)
            {
                this.scheduleId = scheduleId;
                this.isNew      = isNew;
            }

            /// <summary>
            /// Maps sentinel bounds to open bounds. The untouched seed (MaxValue start, MinValue
            /// end) means nothing changed and yields null. Otherwise a MinValue start becomes an
            /// open start, and a MaxValue or MinValue end becomes an open end.
            /// </summary>
            public ViewPeriod AffectedPeriod
            { get
              { if (affectedPeriod == null)
                return null;

                if (affectedPeriod.Start == DateTime.MaxValue &&
                    affectedPeriod.End   == DateTime.MinValue)
                return null;

                return new ViewPeriod((affectedPeriod.Start != DateTime.MinValue ? affectedPeriod.Start : (DateTime?)null),
                                      (affectedPeriod.End   != DateTime.MaxValue && affectedPeriod.End != DateTime.MinValue ? affectedPeriod.End   : (DateTime?)null));
              }
            }

            public void SetPeriod(ViewPeriod period, IEnumerable<ResolvedHourlyScheduleInterval> intervals)
            { IEnumerable<KeyValuePair<ScheduleEntry, DateGreg>> old;

              // A zero-length period or a new schedule skips the query, so every incoming interval
              // comes out as added. Only stored entries whose DateGreg is partially valid in the
              // period take part, so entries outside the window are neither removed nor updated.
              old = (period.HasZeroLength || isNew
                             ? null
                             : QueryContext.Entities.ScheduleEntry.Load(o => o.ParentScheduleId == scheduleId)
                                     .Select(e => KeyValuePair.New(e, e.Schedule as DateGreg))
                                     .Where(e => e.Value != null && e.Value.PartiallyValidDuring(period))).EmptyIfNull();
                                         
              // Both sides are reduced to ScheduleIntervalKey. Stored entries use their type ids
              // and DateGreg bounds. Incoming intervals use their resolved ids, their bounds and a
              // length parsed from XML duration text. Because matching uses CompareOverlap, an
              // incoming interval that overlaps a stored one of the same types can come out as an
              // update instead of a removal plus an addition.
              var difference = OverlappingSetComparer.Create
              ( old,
                intervals,
                c => new ScheduleIntervalKey { IntervalSubTypeId = c.Key.IntervalSubTypeId, StandardTypeId = c.Key.DefaultIntervalSubTypeId, Start = c.Value.Start, End = c.Value.End, Length = c.Key.Length },
                u => new ScheduleIntervalKey { IntervalSubTypeId = u.IntervalSubTypeId, StandardTypeId = u.StandardTypeId, Start = u.Interval.Start, End = u.Interval.End, Length = !String.IsNullOrEmpty(u.Interval.Length) ? XmlConvert.ToTimeSpan(u.Interval.Length) : (TimeSpan?)null },
                HourlyScheduleHelper.ResolvedHourlyOverlapScheduleIntervalComparer.Instance,
                DuplicatePolicy.Separate
              );

              // Removals run first, then inserts, then updates. The closing steps come last, so
              // their future-entry query already sees the rows added here.
              RemoveIntervals   (difference.Removed.Select(r => r.Key));
              AddIntervals      (difference.Added);
              this.affectedPeriod = UpdateIntervals(difference.Updated);
              TryCloseOpenAddedIntervals   (intervals, difference.Added);
              TryCloseOpenRemovedIntervals (intervals, difference.Removed);
              // Widens the affected period to the earliest start and latest end among removed and
              // added intervals. Ends shortened by the two closing steps are the values read here.
              affectedPeriod = affectedPeriod.Union(new ViewPeriod( difference.Removed.Select(r => r.Value.Start).Append(difference.Added.Select(a => a.Interval.Start)).Min(),
                                                                    difference.Removed.Select(r => r.Value.End).Append(difference.Added.Select(a => a.Interval.End)).Max() ));
            }

            /// <summary>
            /// Needs an employment in the resource context. Each added interval ending past the
            /// far-future cut-off gets its End moved to one minute before the earlier of two
            /// points. One is the employment's next registration after its start. The other is the
            /// next stored entry of this schedule that starts after it.
            /// </summary>
            private void TryCloseOpenAddedIntervals(IEnumerable<ResolvedHourlyScheduleInterval> intervals, IEnumerable<ResolvedHourlyScheduleInterval> addedIntervals)
                        { if (ResourceContext.EmploymentId == null)
                            return;

                          var indefinitePeriodIntervals = addedIntervals.Where(p => p.Interval.End > new DateTime(2999, 1, 1)).ToList();

                          foreach (var p in indefinitePeriodIntervals)
                          { var start                        = p.Interval.Start;
                            // Runs after AddIntervals, so entries inserted in the same SetPeriod
                            // call are included.
                            var allFutureIntervals           = QueryContext.Entities.ScheduleEntry.Load(o => o.ParentScheduleId == scheduleId).
                                                                    Select(e => KeyValuePair.New(e, e.Schedule as DateGreg)).
                                                                    Where(e => e.Value != null && 
                                                                                e.Value.Start > start)
                                                                    .OrderBy((a, b) => a.Value.Start.CompareTo(b.Value.Start)).EmptyIfNull();

                            // Reads at most one value: the earliest registration time of this
                            // employment that is not deleted and lies strictly after the interval
                            // start.
                            var nextRegistrationDate  = QueryContext.Entities
                                                .Registration
                                                .Load<DateTime?>(v => v.Time,
                                                                 r => r.Emp.EmploymentOIDByEmpId.Id == ResourceContext.EmploymentId.Value &
                                                                      r.Deleted == 0 & r.Time > start,
                                                                 s => s.Time.Ascending(),
                                                                 1, null, d => (DateTime?)d[0], null)
                                                .FirstOrNull();

                            // MaxValue acts as "not found", so the comparison below always picks
                            // whichever of the two points exists.
                            var firstIntervalStart    = DateTime.MaxValue;
                            var firstScheduleStart    = DateTime.MaxValue;
                            var modifyInterval        = false;

                            if (nextRegistrationDate != null)
                            { firstIntervalStart      = nextRegistrationDate.Value;
                              modifyInterval          = true;
                            }

                            if (allFutureIntervals.Any())
                            { firstScheduleStart      = allFutureIntervals.First().Value.Start;
                              modifyInterval          = true;
                            }

                            // Example: a registration at 09:30 and the next entry at 10:00 give an
                            // End of 09:29. If only the entry exists, the End becomes 09:59. With
                            // neither, the End stays open.
                            if (modifyInterval)
                            { if (firstIntervalStart < firstScheduleStart)
                              { p.Interval.End        = firstIntervalStart.AddMinutes(-1);
                              } 
                              else
                              { p.Interval.End        = firstScheduleStart.AddMinutes(-1);
                              }
                            }
                          }
                        }
          
            /// <summary>
            /// Same capping rule as for added intervals, applied to the DateGreg of removed entries
            /// whose End is past the cut-off. The changed End is then read by the affected-period
            /// union in SetPeriod.
            /// </summary>
            private void TryCloseOpenRemovedIntervals(IEnumerable<ResolvedHourlyScheduleInterval> allIntervals, IEnumerable<KeyValuePair<ScheduleEntry, DateGreg>> removed)
                        { if (ResourceContext.EmploymentId == null)
                            return;

                          var indefinitePeriodIntervals = removed.Where(r => r.Value.End > new DateTime(2999, 1, 1)).ToList();

                          foreach (var p in indefinitePeriodIntervals)
                          { var start                = p.Value.Start;
                            var nextRegistrationDate = QueryContext.Entities
                                                .Registration
                                                .Load<DateTime?>(v => v.Time,
                                                                 r => r.Emp.EmploymentOIDByEmpId.Id == ResourceContext.EmploymentId.Value &
                                                                      r.Deleted == 0 & r.Time > start,
                                                                 s => s.Time.Ascending(),
                                                                 1, null, d => (DateTime?)d[0], null)
                                                .FirstOrNull();
                            var allFutureIntervals   = QueryContext.Entities.ScheduleEntry.Load(o => o.ParentScheduleId == scheduleId).
                                                            Select(e => KeyValuePair.New(e, e.Schedule as DateGreg)).
                                                            Where(e => e.Value != null && 
                                                                       e.Value.Start > start)
                                                            .OrderBy((a, b) => a.Value.Start.CompareTo(b.Value.Start)).EmptyIfNull();

                            var firstIntervalStart    = DateTime.MaxValue;
                            var firstScheduleStart    = DateTime.MaxValue;
                            var modifyInterval        = false;

                            if (nextRegistrationDate != null)
                            { firstIntervalStart      = nextRegistrationDate.Value;
                              modifyInterval          = true;
                            }

                            if (allFutureIntervals.Any())
                            { firstScheduleStart      = allFutureIntervals.First().Value.Start;
                              modifyInterval          = true;
                            }

                            if (modifyInterval)
                            { if (firstIntervalStart < firstScheduleStart)
                              { p.Value.End           = firstIntervalStart.AddMinutes(-1); 
                              } 
                              else
                              { p.Value.End           = firstScheduleStart.AddMinutes(-1);
                              }
                            }
                          }
                        }
              
            /// <summary>
            /// Deletes by id in batches of 50, so each In list stays bounded whatever the number of
            /// removed entries.
            /// </summary>
            private void RemoveIntervals(IEnumerable<ScheduleEntry> entries)
                        { var groups = entries.Select(e => e.Id.Value).Chunk(50).ToList();

                          foreach (var group in groups)
                              QueryContext.Entities.ScheduleEntry
                                .Delete(o => o.Id.In(group));
                        }
              
            private void AddIntervals(IEnumerable<ResolvedHourlyScheduleInterval> intervals)
                        { foreach (var interval in intervals)
                              AddInterval(interval);
                        }

            /// <summary>
            /// Inserts one row for the parent schedule.
            /// </summary>
            private void AddInterval(ResolvedHourlyScheduleInterval interval)
                        { var entry = QueryContext.Entities.ScheduleEntry.New();

                          entry.ParentScheduleId  = this.scheduleId;
                          entry.Schedule          = new DateGreg { Start = interval.Interval.Start, End = interval.Interval.End };

                          // The type check runs after New() but before Save(), so an interval with
                          // neither type id throws before anything is stored.
                          if (interval.IntervalSubTypeId == null &&
                              interval.StandardTypeId    == null)
                              throw ValueMissingException.ForResource<HourlyScheduleInterval>("IntervalType");

                          entry.IntervalSubTypeId        = interval.IntervalSubTypeId;
                          entry.DefaultIntervalSubTypeId = interval.StandardTypeId;

                          // Length is XML duration text, so "PT1H30M" is stored as 1:30. An empty
                          // or missing length leaves the entry's Length unset.
                          if (!String.IsNullOrEmpty(interval.Interval.Length))
                              entry.Length = XmlConvert.ToTimeSpan(interval.Interval.Length);

                          entry.Save();
                        }

            /// <summary>
            /// Rewrites each matched entry with the incoming bounds. It returns the union of the
            /// parts of the old ranges reported by NotIntersect against the new bounds. When
            /// nothing is updated, the result stays at the empty MaxValue/MinValue seed.
            /// </summary>
            private ViewPeriod UpdateIntervals(IEnumerable<SetComparerResult<KeyValuePair<ScheduleEntry, DateGreg>, ResolvedHourlyScheduleInterval>> updated)
                        { var period = new ViewPeriod(DateTime.MaxValue, DateTime.MinValue);
                          ScheduleEntry entry;
                          ViewPeriod    newPeriod;

                          foreach (var updatedSet in updated)
                          { entry = QueryContext.Entities.ScheduleEntry.LoadForUpdate(o => o.Id == updatedSet.Current.Key.Id.Value).FirstOrNull();

                            if (entry == null)
                              throw new InvalidValueException("Current ScheduleEntry was not found!");

                            entry.Schedule = new DateGreg { Start = updatedSet.Updated.Interval.Start, 
                                                            End   = updatedSet.Updated.Interval.End };
                            // An empty incoming length keeps the stored Length instead of clearing
                            // it.
                            if(!String.IsNullOrEmpty(updatedSet.Updated.Interval.Length))
                               entry.Length = XmlConvert.ToTimeSpan(updatedSet.Updated.Interval.Length);

                            entry.Save();

                            newPeriod = new ViewPeriod(updatedSet.Current.Value.Start, updatedSet.Current.Value.End);
                            period    = period.Union(newPeriod.NotIntersect(updatedSet.Updated.Interval.Start, updatedSet.Updated.Interval.End));
                          }

                          return period;
                        }
            }

        /// <summary>
        /// Equality on Item, Start and End. The hash XORs the same three members, so equal values
        /// hash alike.
        /// </summary>
        private class HourlyScheduleIntervalComparer : IEqualityComparer<HourlyScheduleInterval>
        { public Boolean Equals(HourlyScheduleInterval x, HourlyScheduleInterval y)
          { return x.Item  == y.Item  &&
                   x.Start == y.Start &&
                   x.End   == y.End;
          }

          public Int32 GetHashCode(HourlyScheduleInterval obj)
          { return obj.Item .GetHashCode() ^
                   obj.Start.GetHashCode() ^ 
                   obj.End  .GetHashCode();
          }
        }
        /// <summary>
        /// Common comparison key built both from stored entries and from incoming intervals in
        /// SetPeriod.
        /// </summary>
        public class ScheduleIntervalKey
            {   
                public Int32? IntervalSubTypeId
                    { get; set; }

                public Int32? StandardTypeId
                    { get; set; }

                public System.DateTime Start
                    { get; set; }

                public System.DateTime End
                    { get; set; }

                public TimeSpan? Length
                { get; set; }
            }

        /// <summary>
        /// Used by Create's Distinct. Length is ignored, so intervals that differ only in length
        /// collapse to the first one. A null IntervalSubTypeId hashes as zero, and a null
        /// StandardTypeId is replaced by 0, which keeps the hash in line with Equals.
        /// </summary>
        public class ResolvedHourlyScheduleIntervalComparer : IEqualityComparer<ResolvedHourlyScheduleInterval>
        { public Boolean Equals(ResolvedHourlyScheduleInterval x, ResolvedHourlyScheduleInterval y)
          { return x.IntervalSubTypeId == y.IntervalSubTypeId &&
                   x.StandardTypeId    == y.StandardTypeId    &&    
                   x.Interval.Start    == y.Interval.Start    &&
                   x.Interval.End      == y.Interval.End;
          }

          public Int32 GetHashCode(ResolvedHourlyScheduleInterval obj)
          { return obj.IntervalSubTypeId.GetHashCode() ^
                   (obj.StandardTypeId ?? 0).GetHashCode() ^
                   obj.Interval.Start.GetHashCode() ^ 
                   obj.Interval.End  .GetHashCode();
          }
        }
        
        /// <summary>
        /// Overlap matching for OverlappingSetComparer. Equals ignores Length, and GetHashCode uses
        /// only the two type ids. Keys with the same types but different times therefore share a
        /// hash, which is consistent with Equals.
        /// </summary>
        public class ResolvedHourlyOverlapScheduleIntervalComparer 
        :     IOverlappingEqualityComparer<ScheduleIntervalKey>
        { public static readonly ResolvedHourlyOverlapScheduleIntervalComparer Instance = new ResolvedHourlyOverlapScheduleIntervalComparer();

          /// <summary>
          /// Returns 0 for overlap, -1 when a is before b, and 1 when a is after b. Reversed bounds
          /// on either side throw ArgumentException.
          /// </summary>
          public Int32 CompareOverlap(ScheduleIntervalKey a, ScheduleIntervalKey b)
          { var startA = a.Start;
            var endA   = a.End;
            var startB = b.Start;
            var endB   = b.End;

            if (startA > endA)
                throw new ArgumentException();

            if (startB > endB)
                throw new ArgumentException();

            // Keys with different types never match and are reported as "before".
            if (a.StandardTypeId != b.StandardTypeId ||
                a.IntervalSubTypeId != b.IntervalSubTypeId)
                return -1;

            if (startA == startB && endA == endB)
                return 0;

            // A zero-length interval sitting exactly on the other interval's start counts as
            // overlapping, even though the touching rule below would otherwise separate them.
            if (startB == endB && endB == startA)
                return 0;

            if (startA == endA && endA == startB)
                return 0;

            // Touching ends do not overlap. For 08:00–10:00 against 10:00–12:00, endA equals
            // startB, so the result is -1. For 08:00–10:00 against 09:00–11:00, both tests fail
            // and the result is 0.
            if (endA <= startB)
                return -1;

            if (endB <= startA)
                return 1;

            return 0;
          }

          public Boolean Equals(ScheduleIntervalKey x, ScheduleIntervalKey y)
          { return x.IntervalSubTypeId == y.IntervalSubTypeId &&
                   x.StandardTypeId    == y.StandardTypeId    &&    
                   x.Start    == y.Start    &&
                   x.End      == y.End;
          }

          public Int32 GetHashCode(ScheduleIntervalKey obj)
          { return obj.IntervalSubTypeId.GetHashCode() ^
                   (obj.StandardTypeId ?? 0).GetHashCode();
            
          }
        }

        /// <summary>
        /// An incoming interval together with its resolved type ids. At most one of the two ids is
        /// set, depending on the runtime type of Interval.Item.
        /// </summary>
        public class ResolvedHourlyScheduleInterval
          { public HourlyScheduleInterval Interval
                { get; set; }

            public Int32? IntervalSubTypeId
                { get; set; }

            public Int32? StandardTypeId
                { get; set; }
          }

        /// <summary>
        /// Returns true only when the table reports a non-null affected period. A schedule with
        /// null Intervals stores nothing and returns false.
        /// </summary>
        public override Boolean Create(PlannedSchedule schedule, Int32 parentScheduleId, Boolean isNew, out ViewPeriod affectedPeriod)
          { var hourlySchedule = (HourlySchedule)schedule;
            affectedPeriod = null;
            if (hourlySchedule.Intervals == null)
                return false;

            var container = new HourlyScheduleTable(parentScheduleId, isNew);
            // The schedule's own view takes precedence. The query's view period is used only when
            // the schedule has none.
            var period    = hourlySchedule.ScheduleView ?? QueryContext.ViewPeriod;
            var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);

            // A ScheduleIntervalType item is created or updated through the resource to obtain its
            // id. A ScheduleStandardIntervalType item is looked up in the enum cache. Any other
            // item leaves both ids null, which AddInterval rejects.
            var intervals = hourlySchedule.Intervals.EmptyIfNull().Select(i => new ResolvedHourlyScheduleInterval { Interval = i,
                                                                                                         IntervalSubTypeId =
                                                                                                         i.Item is ScheduleIntervalType ? Resource.ScheduleIntervalType.CreateOrUpdate((ScheduleIntervalType)i.Item) : (Int32?)null,
                                                                                                         StandardTypeId    = i.Item is ScheduleStandardIntervalType ? standardTypes.GetId((ScheduleStandardIntervalType)i.Item) : (Int32?)null})
                                                         .Distinct(new ResolvedHourlyScheduleIntervalComparer()).ToList();

            container.SetPeriod(period, intervals);

            affectedPeriod = container.AffectedPeriod;
            
            return affectedPeriod != null;
          }

        /// <summary>
        /// Removes every entry of the parent schedule in one statement, without regard to any view
        /// period.
        /// </summary>
        public override void Delete(Int32 parentScheduleId)
          { QueryContext.Entities.ScheduleEntry.Delete(o => o.ParentScheduleId == parentScheduleId);
          }

        public override PlannedSchedule GetEmpty()
          { return new HourlySchedule();
          }

        /// <summary>
        /// Each entry's DateGreg is enumerated inside the query view period, with missing bounds
        /// widened to MinValue and MaxValue. Its first time entry supplies Start and End, and
        /// entries with an empty result are dropped. Item comes from the types dictionary when a
        /// custom type id is set. Otherwise it is the standard enum value for
        /// DefaultIntervalSubTypeId.
        /// </summary>
        public override PlannedSchedule Get(LanvoTo.Entities.Schedule schedule, Dictionary<Int32, ScheduleIntervalType> types)
          { var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);
            
            // Some contracts can exist in different ways. Eliminate doubles.
            return new HourlySchedule { Intervals = schedule.ScheduleEntryByParentSchedule.Distinct(e => e.Id.Value)
                                                                                 .Select    (e => new { Entry     = e,
                                                                                                        TimeEntry = e.Schedule.Enumerate(new TimeCollection(QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue, QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue), false, true).List.FirstOrNull() })
                                                                                 .Where     (et =>!et.TimeEntry.IsEmpty)
                                                                                 .Select    (et => new HourlyScheduleInterval { Start = et.TimeEntry.D0,
                                                                                                                               End   = et.TimeEntry.D1, 
                                                                                                                               Length = et.Entry.Length != null ? XmlConvert.ToString((TimeSpan)et.Entry.Length) : null,
                                                                                                                               Item   = et.Entry.IntervalSubTypeId != null ? types.GetValueOrNull(et.Entry.IntervalSubTypeId) as Object : standardTypes.GetValue((Int32)et.Entry.DefaultIntervalSubTypeId) })
                                                                                 .OrderBy   ((a, b) => a.Start.CompareTo(b.Start)).ToList().ToArray() }; //Sort on start
          }

        public override ScheduleModel Model
        {
          get { return ScheduleModel.Hourly; }
        }

        public override Type Type
        {
          get { return typeof (HourlySchedule); }
        }
    }
}
