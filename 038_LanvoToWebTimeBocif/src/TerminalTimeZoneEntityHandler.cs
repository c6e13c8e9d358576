/*
 * Maps time zone entities to resources holding a display name and a time zone value, and matches
 * existing entities by name. Creation needs both values and the global settings-serialization
 * right. Updates need that right only when they change something, and deletion always needs it.
 * Queries always load every time zone, without scoping.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Payroll;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalTimeZoneEntityHandler : ManagedEntityHandler<Entities.TimeZone, TimeRTimeZone, NameResourceFilter>
    {
        public TerminalTimeZoneEntityHandler()
        {
            // Resources without a name are never matched to an existing time zone.
            Loader = new EntityLoader
            {
                LoadByOther = r => string.IsNullOrEmpty(r.Name) ? null :
                    QueryContext.Entities.TimeZone.LoadSingleOrNull(e => e.Name == r.Name)
            };
        }

        /// <summary>
        /// The name is the sole cache key; nameless resources produce none.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(TimeRTimeZone timezone)
        {
            if (!string.IsNullOrEmpty(timezone.Name))
            {
                yield return CacheKey("Name", timezone.Name);
            }
        }

        /// <summary>
        /// Unlike the software handlers, creation also requires a non-empty time zone value besides
        /// the name.
        /// </summary>
        protected override Entities.TimeZone CreateEntity(TimeRTimeZone timezone)
        {
            Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);

            if (string.IsNullOrEmpty(timezone.Name))
            {
                throw ValueMissingException.ForResource<TimeRTimeZone>("Name");
            }
            if (string.IsNullOrEmpty(timezone.TimeZone))
            {
                throw ValueMissingException.ForResource<TimeRTimeZone>("TimeZone");
            }

            // Create
            var tA = QueryContext.Entities.TimeZone.New();
            tA.Name = timezone.Name;
            tA.TimeZoneValue = timezone.TimeZone;
            tA.Save();

            return tA;
        }

        protected override void UpdateEntity(TimeRTimeZone resource, Entities.TimeZone entity)
        {
            // A non-null time zone is applied even when empty, while the name below must be
            // non-empty to replace the stored one.
            if (resource.TimeZone != null && resource.TimeZone != entity.TimeZoneValue)
            {
                entity.TimeZoneValue = resource.TimeZone;
            }
            if (!string.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
            {
                entity.Name = resource.Name;
            }
            // Authorization is required only when one of the two assignments above actually
            // changed the entity.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);
            }

            entity.Save();
        }

        protected override void DeleteEntity(TimeRTimeZone resourceToDelete, Entities.TimeZone entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);
            entityToDelete.Delete();
        }

        /// <summary>
        /// No organizational unit or terminal scoping is applied here; every stored time zone is
        /// returned.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            return new TimeZoneQuery
            {
                Query = QueryContext.Entities.TimeZone.Load()
            };
        }

        public class TimeZoneQuery : EntityQuery
        {
            public IEnumerable<Entities.TimeZone> Query { get; set; }

            /// <summary>
            /// Each entity is paired with a new resource copying its name and time zone value,
            /// built lazily when enumerated.
            /// </summary>
            protected override IEnumerable<KeyValuePair<Entities.TimeZone, TimeRTimeZone>> GetResultsInternal()
            {
                return Query.Select(t =>
                    new KeyValuePair<Entities.TimeZone, TimeRTimeZone>(t, new TimeRTimeZone
                    {
                        Name = t.Name,
                        TimeZone = t.TimeZoneValue
                    }));
            }
        }
    }
}
