/*
 * Manages salary period resources, each stored as a named date set. Entities are found by id or
 * name and cached under both keys. Create, update and delete each check a global right, write an
 * event log entry and send a notification. Queries turn the stored date set back into a calendar
 * period and list the concrete intervals that fall inside the view period.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.WebTime.Bocif
{
    public class SalaryPeriodEntityHandler : ManagedEntityHandler<SalaryPeriods, SalaryPeriod, IdentifierResourceFilter>
    {
        public SalaryPeriodEntityHandler()
        {
            // LoadByOther returns null for an empty name, so only named resources can be matched
            // by name; FirstOrNull gives null when no row matches.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.SalaryPeriods.Load(o => o.Id == id).FirstOrNull(),
                LoadByOther = resource => String.IsNullOrEmpty(resource.Name) ? null : QueryContext.Entities.SalaryPeriods.Load(o => o.Name == resource.Name).FirstOrNull()
            };
            GetIdentifiers = resource => resource.Id;
        }

        /// <summary>
        /// Yields one key per identifier plus one for a non-empty name, so a resource can be found
        /// in the cache by either; with neither it yields no keys.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(SalaryPeriod resource)
        {
            if (resource.Id != null)
            {
                foreach (var id in resource.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }
            if (!String.IsNullOrEmpty(resource.Name))
            {
                yield return CacheKey("Name", resource.Name);
            }
        }

        protected override SalaryPeriods CreateEntity(SalaryPeriod resource)
        {
            // The right is checked before validation, so a caller without it fails before any
            // missing-field error is raised.
            Authorization.AssertGlobalRight(RightsAttribute.CreateSalaryPeriod);
            if (String.IsNullOrEmpty(resource.Name))
            {
                throw ValueMissingException.ForResource<SalaryPeriod>("Name");
            }
            if (resource.Period == null)
            {
                throw ValueMissingException.ForResource<SalaryPeriod>("Period");
            }
            var entity = QueryContext.Entities.SalaryPeriods.New();
            entity.Name = resource.Name;
            // The period is stored as a date set; the query converts it back with
            // DateSetToPeriodConverter.
            entity.DateSet = Transformations.PeriodToDateSetConverter.ConvertPeriod(resource.Period);
            entity.Save();

            Resource.EventLog.LogEvent(String.Format("Löneperiod {0} skapad.", entity.Name), EventType.CreatedResource);
            Notify.ResourceCreated(this, entity.Id.Value);
            return entity;
        }

        protected override void UpdateEntity(SalaryPeriod resource, SalaryPeriods entity)
        {
            // An empty name leaves the stored name unchanged, and an equal name is not reassigned,
            // so the entity is not marked dirty.
            if (!String.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
            {
                entity.Name = resource.Name;
            }
            if (resource.Period != null)
            {
                var dateSet = Transformations.PeriodToDateSetConverter.ConvertPeriod(resource.Period);
                // The new date set is assigned only when != reports a difference.
                if (entity.DateSet != dateSet)
                {
                    entity.DateSet = dateSet;
                }
            }
            // The update right is required only when something changed, so an update that changes
            // nothing needs no right.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.UpdateSalaryPeriod);
            }
            // The log entry and notification happen only when Save returns true.
            if (entity.Save())
            {
                Resource.EventLog.LogEvent(String.Format("Löneperiod {0} ändrad.", entity.Name), EventType.ModifiedResource);
                Notify.ResourceUpdated(this, entity.Id.Value);
            }
        }

        protected override void DeleteEntity(SalaryPeriod resourceToDelete, SalaryPeriods entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.DeleteSalaryPeriod);
            // The id is put into the filter before deletion, and the notification after Delete
            // reads it from there.
            Filter.Id.Set(entityToDelete.Id.Value);

            entityToDelete.Delete();
            Resource.EventLog.LogEvent(String.Format("Löneperiod {0} raderad.", resourceToDelete.Name), EventType.DeletedResource);
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public class SalaryPeriodEntityQuery : EntityHandler<SalaryPeriods, SalaryPeriod, IdentifierResourceFilter>.EntityQuery
        {
            /// <summary>
            /// Returns null when either end of the view period is missing; otherwise each
            /// occurrence of the date set between from and to becomes an interval from D0 to D1.
            /// </summary>
            private static SalaryInterval[] EnumerateIntervals(DateSet dateSet, DateTime? from, DateTime? to)
            {
                if (from == null || to == null)
                {
                    return null;
                }
                var dynamicEntryCollection = dateSet.Enumerate(new TimeCollection(from.Value, to.Value), false, true);
                return dynamicEntryCollection.List.Select(t => new SalaryInterval { Start = t.D0, End = t.D1 }).ToList().ToArray();
            }

            public IEnumerable<SalaryPeriods> Query { get; set; }

            protected override IEnumerable<KeyValuePair<SalaryPeriods, SalaryPeriod>> GetResultsInternal()
            {
                return Query.Select(p =>
                    QueryResult(p, new SalaryPeriod
                    {
                        Id = p.Id.Value.ToIdentifierArray(),
                        Name = p.Name,
                        Period = Transformations.DateSetToPeriodConverter.ConvertPeriod<CalendarPeriod>(p.DateSet),
                        Intervals = EnumerateIntervals(p.DateSet, QueryContext.ViewPeriod.NullableStart, QueryContext.ViewPeriod.NullableEnd)
                    }
                ));
            }
        }

        public override EntityQuery GetQuery()
        {
            // Without the listing right an empty query is returned and nothing is loaded.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ListSalaryPeriod))
            {
                return EmptyQuery;
            }
            SalaryPeriodEntityQuery query = new SalaryPeriodEntityQuery();

            // A filter id limits the load to that one salary period; otherwise all are loaded.
            if (Filter.Id != null)
            {
                query.Query = QueryContext.Entities.SalaryPeriods.Load(o => o.Id == Filter.Id.Value);
            }
            else
            {
                query.Query = QueryContext.Entities.SalaryPeriods.Load();
            }
            return query;
        }
    }
}
