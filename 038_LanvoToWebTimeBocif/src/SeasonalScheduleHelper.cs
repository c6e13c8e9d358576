using System;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Helper for importing and exporting seasonal schedules
    /// </summary>
    public class SeasonalScheduleHelper : ScheduleModelHelper
    {
        /// <summary>
        /// Creates a new planned schedule (along with any corresponding entities in the database)
        /// </summary>
        /// <param name="schedule">The schedule</param>
        /// <param name="parentScheduleId">The ID of the parent schedule</param>
        /// <param name="isNew">Indicates whether the schedule is new</param>
        /// <param name="affectedPeriod">If any period became invalid and must be emptied, this out param will be the period in question</param>
        /// <returns>True if the schedule should be created. False otherwise.</returns>
        public override bool Create(PlannedSchedule schedule, int parentScheduleId, bool isNew, out ViewPeriod affectedPeriod)
        {
            // The cast throws InvalidCastException if a schedule of another model is passed.
            var seasonalSchedule = (SeasonalSchedule)schedule;
            affectedPeriod = null;

            // With no seasons, nothing is deleted or written and false tells the caller not to
            // create the schedule; affectedPeriod is already null.
            if (seasonalSchedule.Season == null)
                return false;

            // Clearing old seasons, entries and references first means a re-save replaces the
            // schedule rather than adding to it; a new schedule has nothing to clear.
            if (!isNew) Delete(parentScheduleId);
            // Collected across all seasons and intervals, then written once at the end, so a name
            // used several times is linked only once.
            var nameReferences = new List<DateSetNamed>();

            foreach (var season in seasonalSchedule.Season)
            {
                CreateScheduleSeason(season, parentScheduleId, nameReferences);
            }

            // Only names are passed, so each reference is resolved through a lookup by name.
            AddNamedPeriodReferences(parentScheduleId, null, nameReferences.Select(n => n.Name));
            return true;
        }

        /// <summary>
        /// Deletes the 3N schedule with the specified ID
        /// </summary>
        /// <param name="parentScheduleId">The parent schedule ID</param>
        public override void Delete(int parentScheduleId)
        {
            //  Delete any named period references
            DeleteNamedPeriodReferences(parentScheduleId);

            // Season IDs are read before anything is deleted, because their entries are found
            // through them.
            var seasonIds = QueryContext.Entities.Schedule.Load<int>(
                        v => v.Id,
                        o => o.ParentId == parentScheduleId,
                        d => (int)d[0]).ToList();

            // The guard skips an entry delete with an empty In list when the schedule has no
            // seasons.
            if (seasonIds.Count > 0)
                QueryContext.Entities.ScheduleEntry.Delete(o => o.ParentScheduleId.In(seasonIds));

            // Manually delete the sub-schedules and the entries since they are not
            // marked as cascading delete references in the database.
            QueryContext.Entities.Schedule.Delete(o => o.ParentId == parentScheduleId);
        }

        /// <summary>
        /// Creates a new schedule along with the given season
        /// </summary>
        /// <param name="season">The season</param>
        /// <param name="parentScheduleId">The parent schedule ID</param>
        /// <param name="nameReferences">List to which the named references are added</param>
        private void CreateScheduleSeason(ScheduleSeason season, int parentScheduleId, List<DateSetNamed> nameReferences)
        {
            //  Create a new schedule to represent the sub schedule
            LanvoTo.Entities.Schedule scheduleEntity = QueryContext.Entities.Schedule.New();
            scheduleEntity.Name = season.Name;
            scheduleEntity.ParentId = parentScheduleId;
            scheduleEntity.IsShared = false;
            scheduleEntity.IsHidden = false;
            scheduleEntity.ScheduleModel = ScheduleModel.Seasonal;

            DateSet valid = null;

            if (season.Item is NamedPeriod)
            {
                valid = PeriodToDateSetConverter.ConvertPeriod((NamedPeriod)season.Item);
            }
            else if (season.Item is CalendarPeriod)
            {
                valid = PeriodToDateSetConverter.ConvertPeriod((CalendarPeriod)season.Item);
            }
            else
            {
                // Only named and calendar periods are supported; any other item, including null,
                // aborts the import with a localized error.
                throw new ArgumentException(Localization.GetText(Texts.UnknownSeasonalSchedulePeriod));
            }

            scheduleEntity.Valid = valid;
            scheduleEntity.Save();
            // The season must be saved before its intervals, since each entry needs the season's
            // generated Id.
            nameReferences.AddRange(valid.GetDateSetNamed());

            foreach (var interval in season.Intervals)
            {
                CreateSeasonalScheduleInterval(interval, scheduleEntity.Id.Value, nameReferences);
            }
        }

        /// <summary>
        /// Creates a new schedule interval along with the given season schedule interval
        /// </summary>
        /// <param name="interval">The schedule interval data</param>
        /// <param name="parentScheduleId">The parent schedule ID</param>
        /// <param name="nameReferences">List to which the named references are added</param>
        private void CreateSeasonalScheduleInterval(SeasonalScheduleInterval interval, int parentScheduleId, List<DateSetNamed> nameReferences)
        {
            ScheduleEntry newScheduleEntry = QueryContext.Entities.ScheduleEntry.New();
            newScheduleEntry.ParentScheduleId = parentScheduleId;

            // Standard interval types store an enum ID in DefaultIntervalSubTypeId; other types
            // are created or updated as resources and store their ID in IntervalSubTypeId. Only
            // one of the two is set.
            if (interval.Item is ScheduleStandardIntervalType)
            {
                newScheduleEntry.DefaultIntervalSubTypeId = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>().GetId((ScheduleStandardIntervalType)interval.Item);
            }
            else
            {
                newScheduleEntry.IntervalSubTypeId = Resource.ScheduleIntervalType.CreateOrUpdate((ScheduleIntervalType)interval.Item);
            }

            newScheduleEntry.Length = null;

            // Named periods inside the interval's period set are gathered for the reference rows.
            DateSet dataSet = PeriodToDateSetConverter.Convert(interval.PeriodSet);
            newScheduleEntry.Schedule = dataSet;
            newScheduleEntry.Save();

            // Add all the named period to a list
            // that later can be used to maintain relations between schedules and named periods
            nameReferences.AddRange(dataSet.GetDateSetNamed());
        }

        /// <summary>
        /// Creates a new schedule (without saving it anywhere)
        /// </summary>
        /// <returns>The new schedule</returns>
        public override PlannedSchedule GetEmpty()
        {
            return new SeasonalSchedule();
        }

        /// <summary>
        /// Gets the 3N planned schedule that corresponds with the given existing 3N schedule in the database
        /// </summary>
        /// <param name="schedule">The existing 3N schedule</param>
        /// <param name="types">Mapping between 3N schedule interval type IDs and entities</param>
        /// <returns>The 3N planned schedule</returns>
        public override PlannedSchedule Get(LanvoTo.Entities.Schedule schedule, Dictionary<int, ScheduleIntervalType> types)
        {
            // Each season is loaded together with its schedule entries, so building the intervals
            // needs no query per season.
            var seasons = QueryContext.Entities.Schedule.Load(o => o.ParentId == schedule.Id,
                i => i.ScheduleEntryOrNullByParentSchedule);
            var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);

            return new SeasonalSchedule()
            {
                Season = seasons.Select(s => new ScheduleSeason()
                {
                    Name = s.Name,
                    Item = DateSetToPeriodConverter.ConvertPeriod<object>(s.Valid),
                    Intervals = s.ScheduleEntryByParentSchedule.Select(se => new SeasonalScheduleInterval()
                    {
                        PeriodSet = DateSetToPeriodConverter.Convert(se.Schedule),
                        // An entry of a standard interval type holds only DefaultIntervalSubTypeId.
                        Item = se.DefaultIntervalSubTypeId.HasValue ? standardTypes.GetValue(se.DefaultIntervalSubTypeId.Value) : (object)types.GetValueOrNull(se.IntervalSubTypeId)
                    }).ToList().ToArray()
                }).ToList().ToArray()
            };
        }

        /// <summary>
        /// The schedule model associated with this class
        /// </summary>
        public override ScheduleModel Model
        {
            get { return Entities.ScheduleModel.Seasonal; }
        }

        /// <summary>
        /// The type of the class that represents the planned schedule
        /// </summary>
        public override Type Type
        {
            get { return typeof(SeasonalSchedule); }
        }
    }
}
