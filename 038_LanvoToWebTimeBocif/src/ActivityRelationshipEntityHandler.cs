using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handler for activity relationships; every override passes straight to the base class, so
    /// behaviour is exactly that of ManagedEntityHandler.
    /// </summary>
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

        /// <summary>
        /// Query type that exposes the loaded relationships as a sequence; GetQuery shown here does
        /// not create it itself.
        /// </summary>
        public class ActivityRelationshipEntityQuery : EntityQuery
        {
            public System.Collections.Generic.IEnumerable<LanvoTo.Entities.ActivityRelationship> Query { get; set; }
        }
    }
}
