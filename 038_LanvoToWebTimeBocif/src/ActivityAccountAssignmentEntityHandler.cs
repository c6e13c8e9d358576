/*
 * Converts between stored activity–account assignments and their web resources, matching them on
 * account id, activity id and reference. For either id, the value on the resource wins, and the
 * entry at index 1 of the matching view filter is the fallback. Loading by other, cache keys and
 * creation all use this same resolution. Create, update and delete check the assign right before
 * changing data, and each raises a notification that carries the activity id. Queries need the
 * view right and narrow first by activity, then by account, then by project filter.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ActivityAccountAssignmentEntityHandler : ManagedEntityHandler<LanvoTo.Entities.ActivityAccountAssignment, ActivityAccountAssignment, ResourceFilter>
    {
        /// <summary>
        /// Every load in this handler passes this include, so the related account and activity come
        /// with each entity. The result mapping reads the account name and the activity item id
        /// through them.
        /// </summary>
        Include<Entities.ActivityAccountAssignment.Operands> include = new Include<Entities.ActivityAccountAssignment.Operands>(i => i.AccontOrNull & i.ActivityOrNull);
        static Include<Entities.ActivityAccountAssignment.Operands> assignmentInclude;

        public ActivityAccountAssignmentEntityHandler()
        {
            // Returns null when either id cannot be resolved. Otherwise it returns the first
            // entity whose account, activity and reference all match the resource.
            this.Loader = new EntityLoader
            {
                LoadByOther = r => { var accountId = CoalesceAccountId(r); var activityId = CoalesceActivityId(r); return !accountId.HasValue || !activityId.HasValue ? null : QueryContext.Entities.ActivityAccountAssignment.Load(o => o.AccontId == accountId & o.ActivityId == activityId & o.CalcEngineReference == r.Reference, include).FirstOrNull(); }
            };
        }

        /// <summary>
        /// Returns null only when the resource has no account id and the view filter supplies none
        /// either.
        /// </summary>
        public static int? CoalesceAccountId(ActivityAccountAssignment assignment)
        {
            int? accountId = assignment.Account.PTransformOrNull(t => t.Id.ToInternalId());
            if (!accountId.HasValue)
            {
                // Reached only when the resource has no account, or the account has no id to
                // convert.
                accountId = QueryContext.ViewFilter.GetFilterAt<Entities.Account, Account, NameIdResourceFilter>(Resource.Account, 1).Id;
            }
            return accountId;
        }

        /// <summary>
        /// Resolves the activity the same way as the account: the resource id first, then the
        /// activity view filter at index 1.
        /// </summary>
        public static int? CoalesceActivityId(ActivityAccountAssignment assignment)
        {
            int? activityId = assignment.Activity.PTransformOrNull(t => t.Id.ToInternalId());
            if (!activityId.HasValue)
            {
                activityId = QueryContext.ViewFilter.GetFilterAt<Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity, 1).Id;
            }
            return activityId;
        }

        protected override IEnumerable<string> GetCacheKeys(ActivityAccountAssignment r)
        {
            var accountId = CoalesceAccountId(r);
            var activityId = CoalesceActivityId(r);
            if (accountId.HasValue && activityId.HasValue)
            {
                // For example, account 7, activity 12 and reference "R1" give the key "7#12#R1".
                // If either id is missing, nothing is yielded and the resource gets no cache key.
                yield return CacheKey("AccountId+ActivityId+Reference", accountId + "#" + activityId + "#" + r.Reference);
            }
        }

        protected override Entities.ActivityAccountAssignment CreateEntity(ActivityAccountAssignment resource)
        {
            Authorization.AssertGlobalRight(RightsAttribute.AssignActivityToAccount);

            // The new entity exists before validation. If either check below throws, this method
            // never saves it.
            var assignment = QueryContext.Entities.ActivityAccountAssignment.New();

            // Validate parameters and read ids from resource
            int? accountId = CoalesceAccountId(resource);
            int? activityId = CoalesceActivityId(resource);

            if (!accountId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityAccountAssignment>("AccountId");
            }
            if (!activityId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityAccountAssignment>("ActivityId");
            }
            assignment.AccontId = accountId.Value;
            assignment.ActivityId = activityId.Value;
            assignment.CalcEngineReference = resource.Reference;

            assignment.Save();
            // The notification is keyed by the activity id, not by any identity of the assignment
            // itself.
            Notify.ResourceCreated<Entities.ActivityAccountAssignment, ActivityAccountAssignment, ResourceFilter>(this, assignment.ActivityId);

            return assignment;
        }

        protected override void UpdateEntity(ActivityAccountAssignment resource, Entities.ActivityAccountAssignment entity)
        {
            // Handlle reference
            if (resource.Reference != entity.CalcEngineReference)
            {
                entity.CalcEngineReference = resource.Reference;
            }

            // The reference is the only field changed here. An update that leaves it the same
            // therefore needs no right, unless the entity was already dirty.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.AssignActivityToAccount);
            }

            // The notification is raised only when Save reports true.
            if (entity.Save())
            {
                Notify.ResourceUpdated<Entities.ActivityAccountAssignment, ActivityAccountAssignment, ResourceFilter>(this, entity.ActivityId);
            }

            return;
        }

        protected override void DeleteEntity(ActivityAccountAssignment resourceToDelete, Entities.ActivityAccountAssignment entityToDelete)
        {
            // The id is read before Delete so the notification still has it once the entity is
            // removed.
            int activityId = entityToDelete.ActivityId;

            Authorization.AssertGlobalRight(RightsAttribute.AssignActivityToAccount);
            entityToDelete.Delete();
            Notify.ResourceDeleted<Entities.ActivityAccountAssignment, ActivityAccountAssignment, ResourceFilter>(this, activityId);
        }

        public override EntityQuery GetQuery()
        {
            EntityQuery result;

            // A caller without the view right gets EmptyQuery instead of an exception.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ViewActivity))
            {
                result = EmptyQuery;
            }
            else
            {
                ActivityAccountAssignmentEntityQuery query = new ActivityAccountAssignmentEntityQuery();

                var activityId = QueryContext.ViewFilter.GetFilterAt<Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity, 1).Id;
                var accountId = QueryContext.ViewFilter.GetFilterAt<Entities.Account, Account, NameIdResourceFilter>(Resource.Account, 1).Id;
                var projectId = QueryContext.ViewFilter.GetFilter<Entities.Project, Project, IdentifierResourceFilter>(Resource.Project).Id;

                // Only one filter is applied. For example, with both an activity filter and an
                // account filter set, only the activity filter narrows the load.
                if (activityId.HasValue)
                {
                    query.Query = QueryContext.Entities.ActivityAccountAssignment.Load(o => o.ActivityId == activityId, include);
                }
                else if (accountId.HasValue)
                {
                    query.Query = QueryContext.Entities.ActivityAccountAssignment.Load(o => o.AccontId == accountId, include);
                }
                else if (projectId.HasValue)
                {
                    query.Query = QueryContext.Entities.ActivityAccountAssignment.Load(o => o.ActivityOrNull.ProjectId == projectId.Value, include);
                }
                else
                {
                    // The casts pick the overload that takes no predicate and no sort, so every
                    // assignment is loaded.
                    query.Query = QueryContext.Entities.ActivityAccountAssignment.Load((PRITANEX.Shared.Orm.Predicate<Entities.ActivityAccountAssignment.Operands>)null, (Sort<Entities.ActivityAccountAssignment.Operands>)null, include);
                }

                result = query;
            }

            return result;
        }
        
        public class ActivityAccountAssignmentEntityQuery : ManagedEntityHandler<Entities.ActivityAccountAssignment, ActivityAccountAssignment, ResourceFilter>.EntityQuery
        {
            public IEnumerable<Entities.ActivityAccountAssignment> Query { get; set; }

            protected override IEnumerable<KeyValuePair<Entities.ActivityAccountAssignment, ActivityAccountAssignment>> GetResultsInternal()
            {
                // Materialising the query once means the loop below does not run it again.
                List<Entities.ActivityAccountAssignment> entities = Query.ToList();
                foreach (var eAss in entities)
                {
                    // Each entity becomes a new resource. Ids are converted with
                    // ToIdentifierArray, and the account name and activity item id are taken from
                    // the included related entities.
                    var resource = new ActivityAccountAssignment
                    {
                        Activity = new Activity
                        {
                            Id = eAss.ActivityId.ToIdentifierArray(),
                            ActivityItem = new ActivityItem
                            {
                                Id = eAss.Activity.ActivityItemId.ToIdentifierArray()
                            }
                        },
                        Account = new Account
                        {
                            Id = eAss.AccontId.ToIdentifierArray(),
                            Name = eAss.Accont.Name
                        },
                        Reference = eAss.CalcEngineReference,
                    };
                    // Each entity is paired with its resource, so the handler can map results back
                    // to stored rows.
                    yield return QueryResult(eAss, resource);
                }
            }
        }
    }
}
