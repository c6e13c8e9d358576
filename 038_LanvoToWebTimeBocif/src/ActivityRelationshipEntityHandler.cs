/*
 * Exposes activity relationships as resources. Create, update, delete and the query all defer to
 * the base handler. The nested query turns each relationship entity into a resource that points at
 * its source and target activities by identifier arrays built from SourceId and TargetId, and
 * copies the relationship type.
 */
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ActivityRelationshipEntityHandler : ManagedEntityHandler<LanvoTo.Entities.ActivityRelationship, ActivityRelationship, ResourceFilter>
    {
        protected override LanvoTo.Entities.ActivityRelationship CreateEntity(ActivityRelationship resource)
        {
            return base.CreateEntity(resource);
        }

        protected override void UpdateEntity(ActivityRelationship resource, LanvoTo.Entities.ActivityRelationship entity)
        {
            base.UpdateEntity(resource, entity);
        }

        protected override void DeleteEntity(ActivityRelationship resourceToDelete, LanvoTo.Entities.ActivityRelationship entityToDelete)
        {
            base.DeleteEntity(resourceToDelete, entityToDelete);
        }

        public override EntityQuery GetQuery()
        {
            return base.GetQuery();
        }

        public class ActivityRelationshipEntityQuery : EntityQuery
        {
            public System.Collections.Generic.IEnumerable<LanvoTo.Entities.ActivityRelationship> Query { get; set; }

            protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<LanvoTo.Entities.ActivityRelationship, ActivityRelationship>> GetResultsInternal()
            {
                // An unset Query gives an empty result instead of a null-reference failure during
                // enumeration.
                if (Query == null)
                    yield break;

                foreach (var relationship in Query)
                {
                    // The activities carry only their Id, and Type is a plain numeric cast, so the
                    // entity's type values must match the ActivityRelationshipType values one for
                    // one.
                    yield return QueryResult(relationship, new ActivityRelationship
                    {
                        Source = new Activity { Id = IdentifierTransformations.ToIdentifierArray(relationship.SourceId) },
                        Target = new Activity { Id = IdentifierTransformations.ToIdentifierArray(relationship.TargetId) },
                        Type = (ActivityRelationshipType)relationship.Type
                    });
                }
            }
        }
    }
}
