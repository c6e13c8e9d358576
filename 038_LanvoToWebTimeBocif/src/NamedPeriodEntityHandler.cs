/*
 * Maps named date rules between stored NamedDateSet entities and NamedPeriod resources, including
 * their external identifiers. Create and update convert the resource's period tree into a DateSet
 * and turn each referenced named period into a stored id before saving. Reads reverse this,
 * filling referenced names back in from those ids. After each saved update, the whole set of rules
 * is checked for circular references and dependent rules are invalidated in the workpass
 * calculator. Deletion is refused while another rule or any linked record still points at the
 * rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using NamedDateSet = LanvoTo.Entities.NamedDateSet;
using NamedDateSetExternalId = LanvoTo.Entities.NamedDateSetExternalId;
using LanvoTo.Transformations;
using LanvoTo.Bocif.Server;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class NamedPeriodEntityHandler :
        ManagedEntityHandler<NamedDateSet, NamedPeriod, NameIdResourceFilter>
    {
        /// <summary>
        /// Eager-load spec shared by every load here, so each set comes back with its external-id
        /// rows and each row's external system. Without it, building identifiers would need those
        /// rows loaded separately.
        /// </summary>
        private Include<NamedDateSet.Operands> include = new Include<NamedDateSet.Operands>(i =>
            (EntityOperands)i.NamedDateSetExternalIdOrNullByNamedDateSet & i.NamedDateSetExternalIdOrNullByNamedDateSet.ExternalSystemOrNull);

        public NamedPeriodEntityHandler()
        {
            // Lookup order for an incoming resource: by internal id, by any external identifier,
            // or by name. The name lookup returns null when the name is empty so that unnamed
            // resources never match.
            var loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.NamedDateSet.Load(o => o.Id == id, include).FirstOrNull(),
                LoadByExternalId = ids => QueryContext.Entities.NamedDateSet.Load(o => o.NamedDateSetExternalIdByNamedDateSet.ExternalIdentifierIn(ids), include),
                LoadByOther = dateset => string.IsNullOrEmpty(dateset.Name) ? null : QueryContext.Entities.NamedDateSet.Load(o => o.Name == dateset.Name, include).FirstOrNull()
            };
            Loader = loader;

            GetIdentifiers = dateset => dateset.Id;

            // External ids are stored per entity and per external system. Current exposes them
            // with the system's name as Source, while Load and Delete look them up by system id.
            ExternalIdentifiers = new ExternalIdentifierHandler
            {
                Current = entity => entity.NamedDateSetExternalIdByNamedDateSet
                    .Select(e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),

                Load = (id, system) => QueryContext.Entities.NamedDateSetExternalId
                    .LoadSingleOrNull(o => o.ExternalId == id && o.ExternalSystemId == system),

                Delete = (entity, system) => QueryContext.Entities.NamedDateSetExternalId
                    .Delete(o => o.NamedDateSetId == entity.Id.Value && o.ExternalSystemId == system),

                Create = (entity, id, system) =>
                           {
                               // The new row is created through the entity's collection, and its
                               // NamedDateSetId is taken from entity.Id. The entity therefore must
                               // already be saved, or Id.Value has no value.
                               var externalId = entity.NamedDateSetExternalIdByNamedDateSet.New();
                               externalId.ExternalSystem = system;
                               externalId.ExternalId = id;
                               externalId.NamedDateSetId = entity.Id.Value;

                               externalId.Save();
                           }
            };
        }

        protected override void DeleteEntity(NamedPeriod resourceToDelete, NamedDateSet entityToDelete)
        {
            // First check: each stored rule's period tree is expanded through its named
            // references. Deletion is blocked if the target's id shows up anywhere, and the
            // message names the rule that uses it.
            var namedDateSets = QueryContext.Entities.NamedDateSet.Load();
            foreach (var namedDateSet in namedDateSets)
            {
                try
                {
                    var descendants = GetAllChildrenDependancys(DateSetToPeriodConverter.Convert(namedDateSet.DateSet)).ToList();
                    if (descendants.Any(o => o.Id.ToInternalId().Value == resourceToDelete.Id.ToInternalId().Value))
                    {
                        throw new EntityInUseException("Perioden används av " + namedDateSet.Name + " och går inte att ta bort.");
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            var resourceId = resourceToDelete.Id.ToInternalId().Value;
            // Second check: deletion is blocked if any set's link collections to Ralnerel
            // instances, contracts, schedules or external ids carry this resource's id.
            var inUse = QueryContext.Entities.NamedDateSet.Load().Any(o => o.RalnerelInstance2NamedDateSetByDateset.Any(i => i.DatesetId == resourceId)
                    || o.Contract2NamedDateSetByDateset.Any(i => i.DatesetId == resourceId)
                    || o.NamedDateSetExternalIdByNamedDateSet.Any(i => i.NamedDateSetId == resourceId)
                    || o.Schedule2NamedDateSetByDateset.Any(i => i.DatesetId == resourceId));
            if (inUse)
                throw new EntityInUseException("Perioden används och går inte att ta bort.");

            // Only reached when both checks pass. The row is removed, then the event log and
            // listeners are told, using the resource's name and internal id.
            QueryContext.Entities.NamedDateSet.DeleteById(resourceToDelete.Id.ToInternalId().Value);
            Resource.EventLog.LogEvent(string.Format("Datumregel {0} raderad.", resourceToDelete.Name), EventType.Information);
            Notify.ResourceDeleted(this, resourceToDelete.Id.ToInternalId().Value);
        }

        /// <summary>
        /// Lazily yields every NamedPeriod in the Periods, MustInclude and MustNotInclude lists of
        /// a set. A nested item's own sub-tree is walked only through the same list kind it was
        /// found in: for an item found in Periods, only its PeriodSet.Periods children are recursed
        /// into. Those children come before the item itself. A null set yields nothing.
        /// </summary>
        private IEnumerable<NamedPeriod> GetAllChildrenDependancys(PeriodSet set)
        {
            if (set == null)
                yield break;

            if (set.Periods != null)
            {
                foreach (var item in set.Periods.OfType<NamedPeriod>())
                {
                    if (item.PeriodSet != null && item.PeriodSet.Periods != null && item.PeriodSet.Periods.OfType<NamedPeriod>().Any())
                    {
                        foreach (var period in item.PeriodSet.Periods.OfType<NamedPeriod>())
                        {
                            foreach (var child in GetAllChildrenDependancys(period.PeriodSet))
                                yield return child;
                        }
                    }

                    yield return item;
                }
            }

            if (set.MustInclude != null)
            {
                foreach (var item in set.MustInclude.OfType<NamedPeriod>())
                {
                    if (item.PeriodSet != null && item.PeriodSet.MustInclude != null && item.PeriodSet.MustInclude.OfType<NamedPeriod>().Any())
                    {
                        foreach (var mustInclude in item.PeriodSet.MustInclude.OfType<NamedPeriod>())
                        {
                            foreach (var child in GetAllChildrenDependancys(mustInclude.PeriodSet))
                                yield return child;
                        }
                    }

                    yield return item;
                }
            }

            if (set.MustNotInclude != null)
            {
                foreach (var item in set.MustNotInclude.OfType<NamedPeriod>())
                {
                    if (item.PeriodSet != null && item.PeriodSet.MustNotInclude != null && item.PeriodSet.MustNotInclude.OfType<NamedPeriod>().Any())
                    {
                        foreach (var mustNotInclude in item.PeriodSet.MustNotInclude.OfType<NamedPeriod>())
                        {
                            foreach (var child in GetAllChildrenDependancys(mustNotInclude.PeriodSet))
                                yield return child;
                        }
                    }

                    yield return item;
                }
            }
        }

        /// <summary>
        /// Yields one "Id" key for each identifier in the resource's Id array, plus a "Name" key
        /// when a name is present.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(NamedPeriod resource)
        {
            if (resource.Id != null)
                foreach (var id in resource.Id)
                    yield return CacheKey("Id", id);

            if (!string.IsNullOrEmpty(resource.Name))
                yield return CacheKey("Name", resource.Name);
        }

        /// <summary>
        /// Sorts by dependency before creating, so a referenced rule is saved before any rule that
        /// refers to it by name. ResolveReferencedNames can then find it in the database.
        /// </summary>
        public override void CreateCollection(IEnumerable<NamedPeriod> resources)
        {
            base.CreateCollection(resources.OrderByDependency(NamedPeriodDependencyComparer.Instance));
        }

        protected override NamedDateSet CreateEntity(NamedPeriod resource)
        {
            // The create right is checked before anything is built. The entity is created with an
            // empty external-id collection.
            Authorization.AssertGlobalRight(GlobalRights.CreateNamedPeriod);
            var entity = QueryContext.Entities.NamedDateSet.New(i => i.NamedDateSetExternalIdByNamedDateSet);
            entity.Name = resource.Name;

            var dateSet = PeriodToDateSetConverter.Convert(resource.PeriodSet);
            // Name references in the new DateSet are swapped for ids here, and a reference to the
            // new rule's own name is rejected. No id check is possible yet because the entity is
            // unsaved.
            ResolveReferencedNames(dateSet, entity.Name);
            entity.DateSet = dateSet;
            // Unspecified category falls back to the enum default, and unspecified IsDeleted falls
            // back to false.
            entity.Category = resource.CategorySpecified ? resource.Category.ToEntity() : default(DateSetCategory);
            entity.IsDeleted = resource.IsDeletedSpecified ? resource.IsDeleted : false;

            entity.Save();
            Resource.EventLog.LogEvent(string.Format("Datumregel {0} skapad.", entity.Name));
            Notify.ResourceCreated(this, entity.Id.Value);

            return entity;
        }

        protected override void UpdateEntity(NamedPeriod resource, NamedDateSet entity)
        {
            // isDeleted is set only when this call actually changes the flag, and only picks the
            // log wording. prevName keeps the name from before the rename, so the self-reference
            // check sees the stored name.
            var isDeleted = false;
            var prevName = entity.Name;
            if (resource.Name != null && entity.Name != resource.Name)
                entity.Name = resource.Name;

            // A specified category of None is ignored, so a client cannot clear the category this
            // way.
            if (resource.CategorySpecified && resource.Category.ToEntity() != entity.Category && resource.Category != NamedPeriodCategory.None)
                entity.Category = resource.Category.ToEntity();

            if (resource.IsDeletedSpecified && entity.IsDeleted != resource.IsDeleted)
            {
                entity.IsDeleted = resource.IsDeleted;
                isDeleted = entity.IsDeleted;
            }

            if (resource.PeriodSet != null)
            {
                var dateSet = PeriodToDateSetConverter.Convert(resource.PeriodSet);
                // The self-reference check here uses both the old name and the entity's id.
                // Referring to the rule by either one is rejected.
                ResolveReferencedNames(dateSet, prevName, entity.Id.Value);
                entity.DateSet = dateSet;
            }

            // The write right is demanded only when something actually changed, so a no-op update
            // needs only read access.
            if (entity.IsDirty())
                Authorization.AssertGlobalRight(GlobalRights.WriteNamedPeriod);

            // The resource is updated with the stored name and id before saving. The
            // circular-reference check below identifies rules by Name, so it needs the current
            // name.
            resource.Name = entity.Name;
            resource.Id = entity.Id.ToIdentifierArray();

            // The follow-up work runs only when Save reports a write. That covers logging, the
            // cycle check, invalidation and the update notice.
            if (entity.Save())
            {
                if (isDeleted)
                    Resource.EventLog.LogEvent(string.Format("Datumregel {0} markerad som borttagen.", entity.Name), EventType.Information);
                else
                    Resource.EventLog.LogEvent(string.Format("Datumregel {0} updaterad.", entity.Name), EventType.Modified);

                AssertNoCircularReferencesAndInvalidateDependencies(resource);
                Notify.ResourceUpdated(this, entity.Id.Value);
            }
        }

        /// <summary>
        /// Rewrites each named reference in dateSet to carry only an id. Example: references {Name
        /// "A"} and {Id 7}, with matching rows ("A",3) and ("B",7), end as {Id 3} and {Id 7} with
        /// their names cleared. An unknown name or id throws ResourceDoesNotExistException. Naming
        /// the current set (name compared case-insensitively) or its id throws ArgumentException.
        /// </summary>
        private void ResolveReferencedNames(DateSet dateSet, string currentSetName, int? currentSetId = null)
        {
            var referenced = dateSet.GetDateSetNamed();
            if (referenced.Count > 0)
            {
                var namesToResolve = referenced.Where(n => !n.Id.HasValue && !string.IsNullOrEmpty(n.Name)).Select(n => n.Name).ToList();
                var idsToResolve = referenced.Where(n => n.Id.HasValue).Select(n => n.Id.Value).ToList();

                if (!string.IsNullOrEmpty(currentSetName) && namesToResolve.Any(n => String.Compare(n, currentSetName, true) == 0))
                    throw new ArgumentException(Localization.GetText(Texts.NamedPeriodCannotReferenceItself));
                if (currentSetId.HasValue && idsToResolve.Contains(currentSetId.Value))
                    throw new ArgumentException(Localization.GetText(Texts.NamedPeriodCannotReferenceItself));

                // A single query fetches (name, id) pairs matching either list. A filter is null
                // when its list is empty. Both maps below are built from the same rows.
                var rows = QueryContext.Entities.Load<KeyValuePair<string, int>>(NamedDateSet.Op.Name | NamedDateSet.Op.Id,
                    (namesToResolve.Count > 0 ? NamedDateSet.Op.Name.In(namesToResolve) : null) |
                    (idsToResolve.Count > 0 ? NamedDateSet.Op.Id.In(idsToResolve) : null),
                    a => new KeyValuePair<string, int>((string)a[0], ((int?)(a[1])).Value)).ToList();

                var nameMap = rows.IndexDistinct(k => k.Key);
                var idMap = rows.IndexDistinct(k => k.Value);

                foreach (var namedDate in referenced)
                {
                    if (namedDate.Id.HasValue)
                    {
                        if (!idMap.ContainsKey(namedDate.Id.Value))
                            throw ResourceDoesNotExistException.ForId<NamedPeriod>(namedDate.Id.Value);
                    }
                    else
                    {
                        if (!nameMap.ContainsKey(namedDate.Name))
                            throw ResourceDoesNotExistException.ForName<NamedPeriod>(namedDate.Name);

                        namedDate.Id = nameMap[namedDate.Name].Value;
                    }

                    // Names are cleared so the stored DateSet holds ids only. A later rename of
                    // the target therefore does not break the reference.
                    namedDate.Name = null;
                }
            }
        }

        /// <summary>
        /// Reloads every rule as a resource, with names filled in, and checks the whole graph for
        /// cycles. This runs after the save, so a cycle is reported as the same self-reference
        /// error. Dependents are then invalidated unless the filter has recalculate=false.
        /// </summary>
        private void AssertNoCircularReferencesAndInvalidateDependencies(NamedPeriod resource)
        {
            var resources = new NamedPeriodQuery
                {
                    Query = QueryContext.Entities.NamedDateSet.Load(null, s => s.Name.Ascending(), include)
                }.GetResources().ToList();

            try
            {
                resources.VerifyDependencies(NamedPeriodDependencyComparer.Instance);
            }
            catch (CircularDependencyException)
            {
                throw new System.ArgumentException(Localization.GetText(Texts.NamedPeriodCannotReferenceItself));
            }

            if (Filter.HasParameters && Filter.Parameters.ContainsKey("recalculate") && Filter.Parameters["recalculate"] == "false")
                return;

            // GetDependents finds the rules that depend on this resource, matching by name through
            // the comparer. The calculator invalidates each one by internal id.
            foreach (var dependent in resource.GetDependents(resources, NamedPeriodDependencyComparer.Instance).Select(d => d.Id.ToInternalId().Value))
                WorkpassCalculator.InvalidateDateSet(dependent);
        }

        public override EntityQuery GetQuery()
        {
            // Without the read right an empty query comes back rather than an error.
            if (!Authorization.TryAssertGlobalRight(GlobalRights.ReadNamedPeriod))
                return EmptyQuery;

            // Precedence is the context's NamedPeriodId first, then the filter's Name (each capped
            // at one row), else all rules sorted by name.
            var datasets = ResourceContext.NamedPeriodId.HasValue ? QueryContext.Entities.NamedDateSet.Load(o => o.Id == ResourceContext.NamedPeriodId.Value, null, 1, include) : (
                Filter.Name.HasValue ? QueryContext.Entities.NamedDateSet.Load(o => o.Name == Filter.Name.Value, null, 1, include) :
                QueryContext.Entities.NamedDateSet.Load(null, s => s.Name.Ascending(), include));

            return new NamedPeriodQuery
                {
                    Query = datasets
                };
        }

        #region NamedPeriodQuery

        /// <summary>
        /// Turns loaded NamedDateSet rows into NamedPeriod resources lazily, one pair per row, as
        /// GetResultsInternal is enumerated.
        /// </summary>
        public class NamedPeriodQuery : EntityQuery
        {
            public IEnumerable<NamedDateSet> Query { get; set; }

            protected override IEnumerable<KeyValuePair<NamedDateSet, NamedPeriod>> GetResultsInternal()
            {
                foreach (var row in Query)
                {
                    var periodSet = row.DateSet;
                    ResolvedReferencedNames(periodSet, row.Name);

                    // External identifiers are included only when the caller holds the right to
                    // see all external references. Category and IsDeleted are always marked as
                    // specified.
                    var period = new NamedPeriod
                    {
                        Id = row.ToIdentifierArray(e => e.NamedDateSetExternalIdByNamedDateSet, k => k.ExternalId, s => s.ExternalSystem.Name, includeExternal: Authorization.TryAssertGlobalRight((GlobalRights.AllExternalReferences))),
                        Name = row.Name,
                        Category = row.Category.ToResource(),
                        CategorySpecified = true,
                        IsDeleted = row.IsDeleted,
                        IsDeletedSpecified = true,
                        PeriodSet = DateSetToPeriodConverter.Convert(periodSet)
                    };

                    yield return new KeyValuePair<NamedDateSet, NamedPeriod>(row, period);
                }
            }

            /// <summary>
            /// Reverse of ResolveReferencedNames: fills each reference's Name from its stored id so
            /// clients see names. It issues one query per row, and throws if a referenced id no
            /// longer exists.
            /// </summary>
            private void ResolvedReferencedNames(DateSet dateSet, string name)
            {
                var referenced = dateSet.GetDateSetNamed();
                if (referenced.Count > 0)
                {
                    var idsToResolve = referenced.Where(n => n.Id.HasValue).Select(n => n.Id.Value);

                    var rows = QueryContext.Entities.Load(NamedDateSet.Op.Id | NamedDateSet.Op.Name,
                        NamedDateSet.Op.Id.In(idsToResolve),
                        a => new { Id = ((int?)(a[0])).Value, Name = (string)a[1] });

                    var idMap = rows.IndexDistinct(k => k.Id);

                    foreach (var namedDate in referenced)
                    {
                        // References saved through ResolveReferencedNames carry an id. A reference
                        // without one would make Id.Value throw here.
                        if (!idMap.ContainsKey(namedDate.Id.Value))
                            throw ResourceDoesNotExistException.ForId<NamedPeriod>(namedDate.Id.Value);

                        namedDate.Name = idMap[namedDate.Id.Value].Name;
                    }
                }
            }
        }
        #endregion

        #region NamedPeriodDependencyComparer

        /// <summary>
        /// Tells the collection helpers how rules depend on each other. These helpers handle
        /// dependency ordering, cycle checks and finding dependents.
        /// </summary>
        public class NamedPeriodDependencyComparer : IDependencyComparer<NamedPeriod>
        {
            public static readonly IDependencyComparer<NamedPeriod> Instance = new NamedPeriodDependencyComparer();

            /// <summary>
            /// Yields only direct references, from the three lists of the resource's PeriodSet. The
            /// helpers follow deeper levels themselves.
            /// </summary>
            public IEnumerable<NamedPeriod> GetDependencies(NamedPeriod item)
            {
                if (item.PeriodSet == null)
                    yield break;

                if (item.PeriodSet.Periods != null)
                    foreach (var namedPeriod in item.PeriodSet.Periods.OfType<NamedPeriod>())
                        yield return namedPeriod;

                if (item.PeriodSet.MustInclude != null)
                    foreach (var namedPeriod in item.PeriodSet.MustInclude.OfType<NamedPeriod>())
                        yield return namedPeriod;

                if (item.PeriodSet.MustNotInclude != null)
                    foreach (var namedPeriod in item.PeriodSet.MustNotInclude.OfType<NamedPeriod>())
                        yield return namedPeriod;
            }

            /// <summary>
            /// Rules are matched by Name with an ordinal, case-sensitive comparison. So dependency
            /// matching needs every resource to have a non-null name.
            /// </summary>
            public bool Equals(NamedPeriod x, NamedPeriod y)
            {
                return x.Name.Equals(y.Name);
            }

            public int GetHashCode(NamedPeriod obj)
            {
                return obj.Name.GetHashCode();
            }
        }
        #endregion
    }
}
