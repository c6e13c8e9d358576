using System;
using LanvoTo.Entities;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Helper for importing and exporting schedules of different schedule models.
    /// Instances of this class are specialized for a specific schedule model.
    /// Implementation of derived classes shouldn't need any instance members.
    /// </summary>
    public abstract class ScheduleModelHelper
    {
        /// <summary>
        /// Creates a new planned schedule (along with any corresponding entities in the database)
        /// </summary>
        /// <param name="schedule">The schedule</param>
        /// <param name="parentScheduleId">The ID of the parent schedule</param>
        /// <param name="isNew">Indicates whether the schedule is new</param>
        /// <param name="affectedPeriod">If any period became invalid and must be emptied, this out param will be the period in question</param>
        /// <returns>True if the schedule should be created. False otherwise.</returns>
        public abstract bool Create(PlannedSchedule schedule, int parentScheduleId, bool isNew, out ViewPeriod affectedPeriod);

        /// <summary>
        /// Deletes the 3N schedule with the specified ID
        /// </summary>
        /// <param name="parentScheduleId">The parent schedule ID</param>
        public abstract void Delete(int parentScheduleId);

        /// <summary>
        /// Gets the 3N planned schedule that corresponds with the given existing 3N schedule in the database
        /// </summary>
        /// <param name="schedule">The existing 3N schedule</param>
        /// <param name="types">Mapping between 3N schedule interval type IDs and entities</param>
        /// <returns>The 3N planned schedule</returns>
        public abstract PlannedSchedule Get(LanvoTo.Entities.Schedule schedule, Dictionary<int, ScheduleIntervalType> types);

        /// <summary>
        /// Creates a new schedule (without saving it anywhere)
        /// </summary>
        /// <returns>The new schedule</returns>
        public abstract PlannedSchedule GetEmpty();

        /// <summary>
        /// The schedule model associated with this class
        /// </summary>
        public abstract ScheduleModel Model { get; }

        /// <summary>
        /// The type of the class that represents the planned schedule
        /// </summary>
        public abstract Type Type { get; }

        #region Helpers

        /// <summary>
        /// Deletes all named date set references from the schedule,
        /// that is removes all dateset references with a specified schedule ID
        /// </summary>
        /// <param name="parentScheduleId">The schedule ID</param>
        protected void DeleteNamedPeriodReferences(int parentScheduleId)
        {
            // Removes every reference of this schedule in one delete, whatever date set it points
            // to.
            QueryContext.Entities.Schedule2NamedDateSet.Delete(o => o.ScheduleId == parentScheduleId);
        }

        /// <summary>
        /// Creates references from schedule to the given period (if not exist already).
        /// The period to link can be referenced by its ID or name.
        /// </summary>
        /// <param name="parentScheduleId">The ID of the schedule to which the references are linked</param>
        /// <param name="ids">The IDs of the period which references will be created</param>
        /// <param name="names">The names of the period which references will be created</param>
        protected void AddNamedPeriodReferences(int parentScheduleId, IEnumerable<int> ids, IEnumerable<string> names)
        {
            // A dictionary keyed by date set ID collapses duplicates, so an ID given both directly
            // and by name, or named twice, yields one reference row. The values are never read.
            var idsToDateSetModified = new Dictionary<int, object>();

            // Either argument may be null; with both null or empty, no references are written.
            if (ids != null)
            {
                foreach (var id in ids)
                    idsToDateSetModified[id] = null;
            }

            if (names != null)
            {
                // Get the ID of the specified NamedDateSet entities and convert them to a lookup table
                if (names.Any(n => true))
                {
                    // One query resolves all names to IDs. Names that match no named date set are
                    // skipped without error.
                    foreach (var namedDateSetId in QueryContext.Entities.NamedDateSet.Load<int>(
                        v => v.Id,
                        o => o.Name.In(names),
                        d => (int)d[0]))
                    {
                        idsToDateSetModified[namedDateSetId] = null;
                    }
                }
            }

            // Rows are added without checking the table first, so callers clear this schedule's
            // references before calling again; otherwise duplicates can arise.
            foreach (int dateSetModified in idsToDateSetModified.Keys)
            {
                var relation = QueryContext.Entities.Schedule2NamedDateSet.New();
                relation.DatesetId = dateSetModified;
                relation.ScheduleId = parentScheduleId;
                relation.Value = 0;
                relation.Save();
            }
        }

        #endregion
    }
}
