/*
 * Maps registration reasons between stored entities and web resources. The constructor wires up
 * the delegates for loading and external identifiers. The overridden hooks create, update and
 * delete entities, and each writes an event log entry and sends notifications to this handler and
 * to the owning reason group. A group id taken from the view filter serves as a fallback group
 * when none is given: cache keys, creation and the query all read it. GetQuery builds a lazy query
 * whose nested class turns each loaded entity into a resource paired with its entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using System.Xml.Serialization;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class RegistrationReasonEntityHandler : ManagedEntityHandler<LanvoTo.Entities.RegistrationReason, Bocif.RegistrationReason, NameResourceFilter>
    {
        /// <summary>
        /// Related rows loaded with every reason in this handler: the group, the external ids with
        /// their systems, and both schedules. This lets the result mapping and the external
        /// identifier listing read them straight from the loaded entity.
        /// </summary>
        private Include<LanvoTo.Entities.RegistrationReason.Operands> include = new Include<LanvoTo.Entities.RegistrationReason.Operands>(i =>
            i.ReasonGroupOrNull &
            i.RegistrationReasonExternalIdOrNullByRegistrationReason &
            i.RegistrationReasonExternalIdOrNullByRegistrationReason.ExternalSystemOrNull &
            i.SubstitutionScheduleOrNull &
            i.IntervalSubTypeOrNull);

        public RegistrationReasonEntityHandler()
        {
            // LoadById takes the first reason with that id, or null. LoadByOther queries only when
            // both Code and Group are non-empty, matching the code together with the group's name.
            // For example, Code "A1" with Group "" returns null and runs no query.
            Loader = new EntityLoader
            {
                LoadById = id =>
                    QueryContext.Entities.RegistrationReason.Load(o => o.Id == id, include).FirstOrNull(),

                LoadByOther = r =>
                    string.IsNullOrEmpty(r.Code) || string.IsNullOrEmpty(r.Group)
                    ? null
                    : QueryContext.Entities.RegistrationReason.Load(
                        o => o.Code == r.Code & o.ReasonGroup.Name == r.Group, include).FirstOrNull()
            };

            GetIdentifiers = (resource => resource.Id);


            // Current lists one identifier per external id row, tagged with its system name. Load
            // finds a single row by external id and system id. Delete removes every row of this
            // reason for that system. Create adds a row to the reason's collection.
            ExternalIdentifiers = new ExternalIdentifierHandler
            {
                Current = (entity => 
                   ( from e in entity.RegistrationReasonExternalIdByRegistrationReason
                    select new Identifier 
                       { Value=e.ExternalId, Source = e.ExternalSystem.Name, })),
            
                Load = (id, system) => 
                {
                    return QueryContext.Entities.RegistrationReasonExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system);
                },

                Delete = (entity, system) => QueryContext.Entities.RegistrationReasonExternalId.Delete(o => o.RegistrationReasonId == entity.Id.Value & o.ExternalSystemId == system),

                Create = (entity, id, system) =>
                {
                    var idEntity = entity.RegistrationReasonExternalIdByRegistrationReason.New();
                    idEntity.ExternalSystem = system;
                    idEntity.ExternalId = id;
                    // Linking by entity.Id.Value requires the reason to be saved already, so it
                    // has an id.
                    idEntity.RegistrationReasonId = entity.Id.Value;
                    idEntity.Save();
                },
            };
        }

        /// <summary>
        /// Yields one "Id" key per identifier in the resource. It then yields at most one code key:
        /// code plus group name when both are set, otherwise code plus the view filter's group id.
        /// For example, Code "X" with Group "G" gives "X#G". Code "X" with no group and filter id 7
        /// gives "X#7" under "Code+GroupId". An empty code yields no code key.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(RegistrationReason reason)
        {
            if (reason.Id != null)
            {
                foreach (var id in reason.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }

            if (!string.IsNullOrEmpty(reason.Code) && !string.IsNullOrEmpty(reason.Group))
            {
                yield return CacheKey("Code+GroupName", reason.Code + "#" + reason.Group);
            }
            else if (!string.IsNullOrEmpty(reason.Code) && QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.HasValue)
            {
                yield return CacheKey("Code+GroupId", reason.Code + "#" + QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.Value);
            }
        }

        protected override LanvoTo.Entities.RegistrationReason CreateEntity(RegistrationReason resource)
        {
            // The right is checked before any group is created or any row is built.
            Authorization.AssertGlobalRight(RightsAttribute.ChangeRegistrationReasonSettings);

            var entity = QueryContext.Entities.RegistrationReason.New(o => o.RegistrationReasonExternalIdByRegistrationReason);

            if (!string.IsNullOrEmpty(resource.Group))
            {
                // CreateOrUpdate on the group resource returns the id of the group with this name.
                // A named group therefore takes precedence over the view filter's group.
                entity.ReasonGroupId = Resource.RegistrationReasonGroup.CreateOrUpdate(new RegistrationReasonGroup { Name = resource.Group });
            }
            else if (QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.HasValue)
            {
                entity.ReasonGroupId = QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.Value;
            }
            else
            {
                throw ValueMissingException.ForResource<Bocif.RegistrationReason>("Group");
            }

            if (string.IsNullOrEmpty(resource.Code))
            {
                throw ValueMissingException.ForResource<Bocif.RegistrationReason>("Code");
            }
            entity.Code = resource.Code;

            entity.Description = resource.Description;

            // An unspecified date prompt defaults to No.
            entity.DatePrompt = resource.DatePromptSpecified ? resource.DatePrompt.ToEntity() : LanvoTo.Entities.DatePrompt.No;

            // Position comes from the request first, then from CollectionPosition when that is
            // set, and finally falls back to 0.
            if (resource.PositionSpecified)
            {
                entity.Position = resource.Position;
            }
            else if (CollectionPosition != null)
            {
                entity.Position = CollectionPosition.Value;
            }
            else 
            {
                entity.Position = 0;
            }

            if (string.IsNullOrEmpty(resource.Text))
            {
                throw ValueMissingException.ForResource<Bocif.RegistrationReason>("Text");
            }
            entity.Text = resource.Text;

            if (resource.UsageSpecified)
            {
                // This is a plain cast, so it keeps the numeric value. The result mapping converts
                // back by member name instead.
                entity.Usage = (ReasonUsage)resource.Usage;
            }
            else
            {
                entity.Usage = ReasonUsage.Attendance;
            }

            // The schedules are linked only when given; only the planning schedule's Id and the
            // substitution schedule's Item.Id are used.
            if (resource.PlanningSchedule != null)
            {
                entity.IntervalSubTypeId = resource.PlanningSchedule.Id.ToInternalId();
            }

            if (resource.SubstitutionSchedule != null)
            {
                entity.SubstitutionScheduleId = resource.SubstitutionSchedule.Item.Id.ToInternalId();
            }

            // Saving first assigns the id that the notification and the log entry need.
            entity.Save();

            Bocif.Resource.EventLog.LogEvent(String.Format("Orsakskod {0} skapad.", resource.Text), EventType.Created);
            Notify.ResourceCreated(this, entity.Id.Value);

            // The owning group is notified as well, because its set of reasons has changed.
            Notify.SubResourceUpdated(Bocif.Resource.RegistrationReasonGroup, entity.ReasonGroupId, this);

            return entity;
        }

        /// <summary>
        /// Null strings and unspecified flags leave a field unchanged. Each field is assigned only
        /// when it differs, so IsDirty reports only real changes.
        /// </summary>
        protected override void UpdateEntity(Bocif.RegistrationReason resource, LanvoTo.Entities.RegistrationReason entity)
        {
            if (resource.Code != null && resource.Code != entity.Code)
            {
                entity.Code = resource.Code;
            }

            if (resource.Description != null && resource.Description != entity.Description)
            {
                entity.Description = resource.Description;
            }

            if (resource.DatePromptSpecified && entity.DatePrompt != resource.DatePrompt.ToEntity())
            {
                entity.DatePrompt = resource.DatePrompt.ToEntity();
            }

            if (resource.PositionSpecified && resource.Position != entity.Position)
            {
                entity.Position = resource.Position;
            }

            if (resource.Text != null && resource.Text != entity.Text)
            {
                entity.Text = resource.Text;
            }

            if (resource.UsageSpecified && (ReasonUsage)resource.Usage != entity.Usage)
            {
                entity.Usage = (ReasonUsage)resource.Usage;
            }

            // A non-null Group always goes through CreateOrUpdate, even when the name is
            // unchanged; the id is then compared and assigned only if it differs.
            if (resource.Group != null)
            {
                var groupId = Bocif.Resource.RegistrationReasonGroup.CreateOrUpdate(new RegistrationReasonGroup { Name = resource.Group });
                if (groupId != entity.ReasonGroupId)
                {
                    entity.ReasonGroupId = groupId;
                }
            }
            
            if (resource.PlanningSchedule != null && resource.PlanningSchedule.Id.ToInternalId() != entity.IntervalSubTypeId)
            {
                entity.IntervalSubTypeId = resource.PlanningSchedule.Id.ToInternalId();
            }

            if (resource.SubstitutionSchedule != null && resource.SubstitutionSchedule.Item.Id.ToInternalId() != entity.SubstitutionScheduleId)
            {
                entity.SubstitutionScheduleId = resource.SubstitutionSchedule.Item.Id.ToInternalId();
            }

            // The right is required only when something actually changed. An update that changes
            // nothing therefore succeeds without it.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.ChangeRegistrationReasonSettings);
            }

            // Save returns whether anything was written; logging and notifications happen only in
            // that case.
            if (entity.Save())
            {
                Bocif.Resource.EventLog.LogEvent(String.Format("Orsakskod {0} ändrad.", resource.Text), EventType.Change);
                Notify.ResourceUpdated(this, entity.Id.Value);
                Notify.SubResourceUpdated(Bocif.Resource.RegistrationReasonGroup, entity.ReasonGroupId, this);
            }
        }

        protected override void DeleteEntity(Bocif.RegistrationReason resourceToDelete, LanvoTo.Entities.RegistrationReason entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.ChangeRegistrationReasonSettings);

            // The id is read before Delete so it is available for the notification that follows.
            int id = entityToDelete.Id.Value;

            entityToDelete.Delete();

            Bocif.Resource.EventLog.LogEvent(String.Format("Orsakskod {0} raderad.", resourceToDelete.Text), EventType.Deleted);
            Notify.ResourceUpdated(this, id);
            Notify.SubResourceUpdated(Bocif.Resource.RegistrationReasonGroup, entityToDelete.ReasonGroupId, this);
        }

        /// <summary>
        /// Turns the entities in Query into resource pairs. GetQuery assigns Query, and the pairs
        /// are produced lazily as the caller enumerates.
        /// </summary>
        public class RegistrationReasonEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.RegistrationReason> Query
            {
                get;
                set;
            }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.RegistrationReason, Bocif.RegistrationReason>> GetResultsInternal()
            {
                foreach (var r in Query)
                {
                    // Both flags are set to true because every mapped resource carries a position
                    // and a date prompt. Enum.Parse converts usage by member name and throws if
                    // RegistrationUsage has no member with that name.
                    var resource = new Bocif.RegistrationReason
                                       {
                                           Id = r.Id.Value.ToIdentifierArray(),
                                           Code = r.Code,
                                           Position = r.Position,
                                           PositionSpecified = true,
                                           Text = r.Text,
                                           Description = r.Description,
                                           DatePromptSpecified = true,
                                           DatePrompt = r.DatePrompt.ToResource(),
                                           Usage = (RegistrationUsage)Enum.Parse(typeof(RegistrationUsage), r.Usage.ToString()),
                                           UsageSpecified = true,
                                           Group = r.ReasonGroup.Name,
                                           PlanningSchedule = r.IntervalSubType != null ? new ScheduleIntervalType
                                           {
                                               Id = r.IntervalSubType.Id.ToIdentifierArray(),
                                               Name = r.IntervalSubType.Name
                                           } : null
                                       };

                    // The substitution schedule is mapped by the schedule handler from the loaded
                    // related row.
                    resource.SubstitutionSchedule = ScheduleSubstitutionEntityHandler.GetSchedule(r.SubstitutionSchedule);

                    yield return new KeyValuePair<LanvoTo.Entities.RegistrationReason, Bocif.RegistrationReason>(r, resource);
                }
            }
        }

        /// <summary>
        /// A caller without the view right gets EmptyQuery instead of an exception.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ViewRegistrationReasonSettings))
            {
                return EmptyQuery;
            }

            var query = new RegistrationReasonEntityQuery();

            // When the view filter names a group, only that group's reasons are loaded, and no
            // ordering is given.
            if (QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.HasValue)
            {
                query.Query = QueryContext.Entities.RegistrationReason.Load(
                    o => o.ReasonGroupId == QueryContext.ViewFilter.GetFilter<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Bocif.Resource.RegistrationReasonGroup).Id.Value,
                    include);
            }
            else
            {
                // Otherwise reasons are ordered by Text. A numeric filter name limits the load to
                // that id, while any other name passes a null predicate with no id condition. For
                // example, "15" gives Id == 15, while "abc" adds no id condition.
                query.Query = QueryContext.Entities.RegistrationReason.Load(
                    Filter.Name.HasValue && int.TryParse(Filter.Name.Value, out var reasonId) ? o => o.Id == reasonId : (PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.RegistrationReason.Operands>)null, // the id in the url
                    order => order.Text.Ascending(),
                    include);
            }

            return query;
        }


    }
}
