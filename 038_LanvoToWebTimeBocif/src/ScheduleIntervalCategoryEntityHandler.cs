/*
 * Maps IntervalType entities to ScheduleIntervalCategory resources through a managed handler base:
 * it loads entities by id or name, creates, updates and deletes them, and lists them with their
 * sub types. Each write saves or deletes the entity, sets Filter.Id to its id, logs an event and
 * sends a notification. Create and update then pass resource.IntervalTypes to the
 * ScheduleIntervalType collection, while delete removes that collection before deleting the
 * entity.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Import;
using LanvoTo.Transformations;


namespace LanvoTo.WebTime.Bocif
{
    public class ScheduleIntervalCategoryEntityHandler : ManagedEntityHandler<IntervalType, ScheduleIntervalCategory, IdentifierResourceFilter>
    {
        public ScheduleIntervalCategoryEntityHandler()
        {
            // LoadById matches one id. LoadByOther matches by exact name and returns null for an
            // unnamed resource, so such a resource is never matched to an existing row. Both loads
            // pull in sub types through the include field.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.IntervalType
                .Load(o => o.Id == id, include: include).FirstOrNull(),

                LoadByOther = resource =>
                {
                    if (string.IsNullOrEmpty(resource.Name))
                        return null;
                    return QueryContext.Entities.IntervalType.Load(o => o.Name == resource.Name, include: include).FirstOrNull();
                }
            };
            // Returns the resource's id array as is, which may be null.
            GetIdentifiers = resource => resource.Id;
        }

        private Include<IntervalType.Operands> include = new Include<IntervalType.Operands>(i => i.IntervalSubTypeOrNullByIntervalType);


        /// <summary>
        /// Yields one key per id plus one for a non-empty name. For example, Id {5} and Name "A"
        /// give two keys, and a resource with neither gives none.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(ScheduleIntervalCategory resource)
        {
            if (resource.Id != null)
            {
                foreach (var id in resource.Id)
                    yield return CacheKey("Id", id);
            }
            if (!string.IsNullOrEmpty(resource.Name))
                yield return CacheKey("Name", resource.Name);
        }

        protected override IntervalType CreateEntity(ScheduleIntervalCategory resource)
        {
            // The create right is checked before the entity is built.
            Authorization.AssertGlobalRight(RightsAttribute.OrganizationIntervalCreate);
            var entity = QueryContext.Entities.IntervalType.New();

            // The name check comes after New() but before Save, so a missing name throws with
            // nothing saved.
            if (string.IsNullOrEmpty(resource.Name))
                throw ValueMissingException.ForResource<ScheduleIntervalCategory>("Name");
            entity.Name = resource.Name;

            entity.Save();

            // Set from the saved entity, before the child collection is created.
            Filter.Id.Set(entity.Id);

            Resource.EventLog.LogEvent(string.Format("Schemaintervallgrupp {0} skapad.", entity.Name), EventType.Create);

            Notify.ResourceCreated(this, entity.Id.Value);

            Resource.ScheduleIntervalType.CreateCollection(resource.IntervalTypes);

            return entity;
        }

        protected override void UpdateEntity(ScheduleIntervalCategory resource, IntervalType entity)
        {
            // A null name leaves the current name unchanged, but an empty string is still applied.
            if (resource.Name != null && resource.Name != entity.Name)
            {
                entity.Name = resource.Name;
            }

            // The update right is demanded only when something changed. An unchanged resource
            // still saves, logs, notifies and updates its children without that right.
            if (entity.IsDirty())
                Authorization.AssertGlobalRight(RightsAttribute.OrganizationIntervalUpdate);

            entity.Save();
            Filter.Id.Set(entity.Id);

            Resource.EventLog.LogEvent(string.Format("Schemaintervallgrupp {0} ändrad.", entity.Name), EventType.Update);

            Notify.ResourceUpdated(this, entity.Id.Value);

            Resource.ScheduleIntervalType.UpdateCollection(resource.IntervalTypes);

        }

        protected override void DeleteEntity(ScheduleIntervalCategory resourceToDelete, IntervalType entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.OrganizationIntervalDelete);
            // The filter is set and the child collection deleted before the entity itself is
            // deleted.
            Filter.Id.Set(entityToDelete.Id);

            Resource.ScheduleIntervalType.DeleteCollection();

            entityToDelete.Delete();

            Resource.EventLog.LogEvent(string.Format("Schemaintervallgrupp {0} raderad.", entityToDelete.Name), EventType.Delete);

            // Notifies with the id stored in Filter during this call.
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public override EntityQuery GetQuery()
        {
            // Without the read right the caller gets EmptyQuery instead of an exception.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.OrganizationIntervalRead))
                return EmptyQuery;
            // Rows sort by name, then by sub type name.
            var query = new ScheduleIntervalCategoryEntityQuery
            {
                Query = QueryContext.Entities.IntervalType.Load(null, sort: s => s.Name.Ascending() | s.IntervalSubTypeByIntervalType.Name.Ascending(), include: i => i.IntervalSubTypeOrNullByIntervalType),
            };
            return query;
        }

        public class ScheduleIntervalCategoryEntityQuery : EntityQuery
        {
            public IEnumerable<IntervalType> Query { get; set; }

            protected override IEnumerable<KeyValuePair<IntervalType, ScheduleIntervalCategory>> GetResultsInternal()
            {

                foreach (var scheduleIntervalType in Query)
                {
                    var list = new List<ScheduleIntervalType>();
                    foreach (var st in scheduleIntervalType.IntervalSubTypeByIntervalType)
                    {
                        // TypeSpecified is false, so the AllMeeting value is filled in but marked
                        // as not specified.
                        list.Add(new ScheduleIntervalType
                        {
                            Id = st.Id.ToIdentifierArray(),
                            Name = st.Name,
                            TypeSpecified = false,
                            Type = ScheduleStandardIntervalType.AllMeeting
                        });
                    }
                    // Results are produced lazily through yield, one entity and resource pair per
                    // loaded row.
                    yield return new KeyValuePair<IntervalType, ScheduleIntervalCategory>(scheduleIntervalType,
                        new ScheduleIntervalCategory
                        {
                            Id = scheduleIntervalType.Id.Value.ToIdentifierArray(),
                            Name = scheduleIntervalType.Name,
                            IntervalTypes = list.ToArray()
                        });
                }

            }
        }
    }
}
