/*
 * Exposes stored interval subtypes as schedule interval type resources, each grouped under a
 * category that is an interval type entity found by name. Lookups go by identifier or by name plus
 * category, and the same two forms serve as cache keys. Creating or updating a resource finds or
 * creates its category through a shared per-context category cache. Deleting a resource, or moving
 * it to another category, removes the old category once no subtype points to it. When a category
 * view filter is active, creation, deletion and listing are scoped to that category.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif {
    public class ScheduleIntervalTypeEntityHandler : ManagedEntityHandler<IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter> {

        /// <summary>
        /// Loads each subtype together with its interval type, so the interval type's name can be
        /// read without a second query.
        /// </summary>
        Include<IntervalSubType.Operands> include = new Include<IntervalSubType.Operands>(i => i.IntervalType);

        public ScheduleIntervalTypeEntityHandler() {
            Loader = new EntityLoader {
                LoadById = id => QueryContext.Entities.IntervalSubType.Load(o => o.Id == id, include).FirstOrNull(),
                LoadByOther = resource => {
                    // A name lookup needs both parts, because subtype names are only matched
                    // within their category.
                    if (string.IsNullOrEmpty(resource.Name) || string.IsNullOrEmpty(resource.Category))
                        return null;
                    return QueryContext.Entities.IntervalSubType.Load(o => o.Name == resource.Name && o.IntervalType.Name == resource.Category, include).FirstOrNull();
                }
            };
            // Resources are recognised by the identifiers carried in their Id field.
            GetIdentifiers = resource => resource.Id;
        }

        protected override IEnumerable<string> GetCacheKeys(ScheduleIntervalType resource) {
            if (resource.Id != null)
                foreach (Identifier id in resource.Id)
                    yield return CacheKey("Id", id);
            // The key joins both parts with "#", so a type "Day" in category "Work" gets the key
            // for "Day#Work".
            if (!string.IsNullOrEmpty(resource.Name) && !string.IsNullOrEmpty(resource.Category))
                yield return CacheKey("Name+Category", resource.Name + "#" + resource.Category);
        }

        protected override IntervalSubType CreateEntity(ScheduleIntervalType resource) {
            // The rights check runs before any entity exists, so a refused call creates nothing.
            Authorization.AssertGlobalRight(RightsAttribute.ManageScheduleIntervalAdd);
            IntervalSubType entity = QueryContext.Entities.IntervalSubType.New();
            if (string.IsNullOrEmpty(resource.Name)) throw ValueMissingException.ForResource<ScheduleIntervalType>("Name");
            entity.Name = resource.Name;
            IdentifierResourceFilter categoryFilter = QueryContext.ViewFilter.GetFilter<IntervalType, ScheduleIntervalCategory, IdentifierResourceFilter>(Resource.ScheduleIntervalCategory);
            // When the request is scoped under a category, that category is used and
            // resource.Category is ignored. Otherwise a category name is required and is found or
            // created.
            if (categoryFilter != null && categoryFilter.Id != null)
                entity.IntervalTypeId = categoryFilter.Id.Value;
            else {
                if (string.IsNullOrEmpty(resource.Category)) throw ValueMissingException.ForResource<ScheduleIntervalType>("Category");
                entity.IntervalTypeId = CreateOrGetCategory(resource.Category);
            }
            // The entity is saved before the notifications, so that entity.Id has a value.
            entity.Save();
            Resource.EventLog.LogEvent(string.Format("Schemaintervalltyp {0} skapad.", entity.Name), EventType.Added);
            Notify.ResourceCreated(this, entity.Id.Value);
            Notify.SubResourceUpdated(Resource.ScheduleIntervalCategory, entity.IntervalTypeId, this);
            return entity;
        }

        protected override void UpdateEntity(ScheduleIntervalType resource, IntervalSubType entity) {
            // A null name means the field was not sent, so the stored name is kept.
            if (resource.Name != null && resource.Name != entity.Name)
                entity.Name = resource.Name;
            int? oldCategoryId = null;
            if (resource.Category != null) {
                int newCategoryId = CreateOrGetCategory(resource.Category);
                // Only a real change of category records the old id, so an unchanged category is
                // never considered for deletion.
                if (entity.IntervalTypeId != newCategoryId) {
                    oldCategoryId = entity.IntervalTypeId;
                    entity.IntervalTypeId = newCategoryId;
                }
            }
            // The edit right is only demanded when something changed, so an update that changes
            // nothing passes without it.
            if (entity.IsDirty()) {
                Authorization.AssertGlobalRight(RightsAttribute.ManageScheduleIntervalEdit);
                Resource.EventLog.LogEvent(string.Format("Schemaintervalltyp {0} ändrad.", entity.Name), EventType.Modified);
            }
            entity.Save();
            Notify.ResourceUpdated(this, entity.Id.Value);
            Notify.SubResourceUpdated(Resource.ScheduleIntervalCategory, entity.IntervalTypeId, this);
            if (oldCategoryId.HasValue) {
                // After the save, the entity is pointed back at the old category in memory only,
                // so the lookup checks the old category for remaining subtypes. For example,
                // moving from category 3 to 5 saves 5, then checks whether any subtype still uses
                // 3.
                entity.IntervalTypeId = oldCategoryId.Value;
                DeleteCategoryIfNotReferenced(entity);
            }
        }

        private int CreateOrGetCategory(string category) {
            // The cache maps "Category" keys built from the name to interval type entities, and it
            // is shared with DeleteCategoryIfNotReferenced.
            IDictionary<string, IntervalType> intervalCategoryCache = QueryContext.EntityCache.GetCache<IntervalType>(typeof(IntervalType));
            string cacheKey = CacheKey("Category", category);
            IntervalType c;
            if(!intervalCategoryCache.TryGetValue(cacheKey, out c)) {
                c = QueryContext.Entities.IntervalType.LoadSingleOrNull(o => o.Name == category);
                // An unknown category name creates a new interval type and announces it before it
                // is cached.
                if (c == null) {
                    c = QueryContext.Entities.IntervalType.New();
                    c.Name = category;
                    c.Save();
                    Notify.ResourceCreated(Resource.ScheduleIntervalCategory, c.Id.Value);
                }
                intervalCategoryCache[cacheKey] = c;
            }
            return c.Id.Value;
        }

        protected override void DeleteEntity(ScheduleIntervalType resourceToDelete, IntervalSubType entityToDelete) {
            Authorization.AssertGlobalRight(RightsAttribute.ManageScheduleIntervalRemove);
            // The id is captured before Delete so the deletion can still be announced by id.
            int oldId = entityToDelete.Id.Value;
            entityToDelete.Delete();
            Resource.EventLog.LogEvent(string.Format("Schemaintervalltyp {0} raderad.", resourceToDelete.Name), EventType.Deleted);
            Notify.ResourceDeleted(this, oldId);
            Notify.SubResourceUpdated(Resource.ScheduleIntervalCategory, entityToDelete.IntervalTypeId, this);
            IdentifierResourceFilter categoryFilter = QueryContext.ViewFilter.GetFilter<IntervalType, ScheduleIntervalCategory, IdentifierResourceFilter>(Resource.ScheduleIntervalCategory);
            // Under a category filter the category is left in place even when it becomes empty.
            if (categoryFilter == null)
                DeleteCategoryIfNotReferenced(entityToDelete);

        }

        private void DeleteCategoryIfNotReferenced(IntervalSubType referencingEntity) {
            // The subtype that triggered the check must already be deleted or moved away, so any
            // match found here is a different subtype still using the category.
            IntervalSubType otherTypeReference = QueryContext.Entities.IntervalSubType.Load(o => o.IntervalTypeId == referencingEntity.IntervalTypeId, include).FirstOrNull();
            if(otherTypeReference == null) {
                IDictionary<string, IntervalType> intervalCategoryCache = QueryContext.EntityCache.GetCache<IntervalType>(typeof(IntervalType));
                // The cached category is dropped first, so a later CreateOrGetCategory with the
                // same name reloads or recreates it instead of returning the deleted entity.
                string cacheKey = CacheKey("Category", referencingEntity.IntervalType.Name);
                IntervalType c;
                if(intervalCategoryCache.TryGetValue(cacheKey, out c))
                    intervalCategoryCache.Remove(cacheKey);
                var type = QueryContext.Entities.IntervalType.LoadSingleOrNull(o => o.Id == referencingEntity.IntervalTypeId);
                type.Delete();
                Notify.ResourceDeleted(Resource.ScheduleIntervalCategory, referencingEntity.IntervalTypeId);
            }
        }

        public override EntityQuery GetQuery() {
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ManageScheduleIntervalList))
                return EmptyQuery;
            Include<IntervalSubType.Operands> includes = null;
            ScheduleIntervalTypeEntityQuery query = new ScheduleIntervalTypeEntityQuery();
            IdentifierResourceFilter categoryFilter = QueryContext.ViewFilter.GetFilter<IntervalType, ScheduleIntervalCategory, IdentifierResourceFilter>(Resource.ScheduleIntervalCategory);
            // A scoped listing returns only that category's subtypes. An unscoped listing sorts by
            // category name, then subtype name.
            if(categoryFilter != null && categoryFilter.Id != null)
                query.Query = QueryContext.Entities.IntervalSubType.Load(o => o.IntervalTypeId == categoryFilter.Id.Value, includes);
            else
                query.Query = QueryContext.Entities.IntervalSubType.Load(null, include: new Include<IntervalSubType.Operands>(i => i.IntervalTypeOrNull), sort: s => s.IntervalTypeOrNull.Name.Ascending() | s.Name.Ascending());
            return query;
        }

        /// <summary>
        /// Query must be set before the results are enumerated. Each subtype is turned into a
        /// resource lazily as the results are read.
        /// </summary>
        public class ScheduleIntervalTypeEntityQuery : EntityQuery {

            public IEnumerable<IntervalSubType> Query { get; set; }

            protected override IEnumerable<KeyValuePair<IntervalSubType, ScheduleIntervalType>> GetResultsInternal() {

                foreach (IntervalSubType type in Query) {
                    yield return new KeyValuePair<IntervalSubType, ScheduleIntervalType>(type,
                        new ScheduleIntervalType {
                            Id        = type.Id.Value.ToIdentifierArray(),
                            Name      = type.Name,
                            Category  = type.IntervalType.Name
                        }
                    );
                }
            }
        }

    }
}
