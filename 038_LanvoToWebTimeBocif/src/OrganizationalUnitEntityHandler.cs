/*
 * Maps organizational units between their resource form (OrganizationalUnit) and stored rows (an
 * OUOID key row with dated OUHistory rows and OUExternalId rows). Creates and updates collect
 * dated property changes in an OrganizationalUnitHistoryTable. They check rights for each changed
 * property, refresh the authorization cache's parent links, and then write with Synchronize. Reads
 * run in two steps. GetQuery gathers the base queries and any related-resource queries the view
 * filter asks for. OrganizationalUnitEntityQuery.GetResultsInternal then indexes units by parent
 * and rebuilds the requested part of the unit tree, sorted by name, for the current view period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using LanvoTo.Transformations;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.Entities;
using LanvoTo.Bocif.Server;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// The generic arguments are the stored key entity, the resource type and the filter. Create,
    /// update and delete all set Filter.InternalId to the affected unit's id.
    /// PreviousOrganizationalUnitId reads that same value from a previous handler of this type.
    /// </summary>
    public class OrganizationalUnitEntityHandler : ManagedEntityHandler<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>
    {
        /// <summary>
        /// The constructor only wires delegates that the base handler calls later for loading,
        /// identifying and syncing external identifiers. It does no database work itself.
        /// </summary>
        public OrganizationalUnitEntityHandler()
        {
            // Both loaders pass the include field, so units arrive with history, external ids and
            // their systems fetched together. LoadById yields null when no row matches.
            // LoadByExternalId returns every unit owning any of the given external identifiers.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.OUOID.Load(o => o.Id == id, include).FirstOrNull(),
                LoadByExternalId = ids => QueryContext.Entities.OUOID.Load(o => o.OUExternalIdOrNullByOid_OUId.ExternalIdentifierIn(ids), include),
            };

            // A unit is identified by the numeric Id of its key row.
            GetIdentifiers = o => o.Id;
            // External identifiers live in separate OUExternalId rows keyed by the unit id plus an
            // external system. A unit therefore holds at most one id per system when Delete is
            // used before Create.
            ExternalIdentifiers = new ExternalIdentifierHandler
            {
                Current = entity => (from e in entity.OUExternalIdByOid_OUId
                                     select new Identifier
                                     {
                                         // Current reports the system by name, while Load and
                                         // Delete match on ExternalSystemId.
                                         Value = e.ExternalId,
                                         Source = e.ExternalSystem.Name,
                                     }),
                Load = (id, system) => QueryContext.Entities.OUExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
                Delete = (entity, system) => QueryContext.Entities.OUExternalId.Delete(o => o.Oid_OUId == entity.Id.Value & o.ExternalSystemId == system),
                Create = (entity, id, system) =>
                {
                    // The new row takes entity.Id.Value as its foreign key, so the unit must
                    // already be saved and have an Id when this runs.
                    var externalId = entity.OUExternalIdByOid_OUId.New();
                    externalId.ExternalSystem = system;
                    externalId.ExternalId = id;
                    externalId.Oid_OUId = entity.Id.Value;
                    externalId.Save();
                }
            };
        }

        /// <summary>
        /// Eager-load spec shared by both loaders: the unit's history rows, its external ids, and
        /// each external id's system.
        /// </summary>
        private Include<OUOID.Operands> include = new Include<OUOID.Operands>(i => i.OUHistoryOrNullByOid_OUId & i.OUExternalIdOrNullByOid_OUId & i.OUExternalIdOrNullByOid_OUId.ExternalSystemOrNull);

        /// <summary>
        /// Yields one cache key per identifier in the resource's Id array. It yields none when Id
        /// is null, so such a resource gets no cache entry.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(OrganizationalUnit ou)
        {
            if (ou.Id != null)
            {
                foreach (Identifier id in ou.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }
        }

        /// <summary>
        /// Parent fallback used when a created unit names no ParentUnit. It is null when there is
        /// no previous view filter, when that filter's handler is not an
        /// OrganizationalUnitEntityHandler, or when that handler's Filter.InternalId has no value
        /// yet.
        /// </summary>
        private int? PreviousOrganizationalUnitId
        {
            get
            {
                if (QueryContext.ViewFilter.Current.Previous != null)
                {
                    var resource = QueryContext.ViewFilter.Current.Previous.EntityHandler as OrganizationalUnitEntityHandler;
                    if (resource != null && resource.Filter.InternalId.HasValue)
                    {
                        return resource.Filter.InternalId;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Creates a unit. The steps are: validate the name, save the key row, add external ids,
        /// resolve the parent and check rights, register the parent link, resolve subsidiary and
        /// cost centre, build history, synchronize, log, notify, and finally create nested
        /// resources.
        /// </summary>
        protected override OUOID CreateEntity(OrganizationalUnit ou)
        {
            // Name is the only check made before any row is written. Both null and the empty
            // string are rejected.
            if (string.IsNullOrEmpty(ou.Name))
            {
                throw ValueMissingException.ForResource<OrganizationalUnit>("Name");
            }

            // The key row is saved at once so that entity.Id has a value. The external
            // identifiers, the authorization cache and Filter.InternalId all need it.
            var entity = QueryContext.Entities.OUOID.New(i => i.OUExternalIdByOid_OUId);
            entity.Save();

            CreateExternalIdentifiers(ou, entity, true);

            int? parentId;
            // Three parent cases. An OrganizationalUnit item is created or updated recursively and
            // its id is used. Any other item means the root (null). No ParentUnit at all falls
            // back to PreviousOrganizationalUnitId.
            if (ou.ParentUnit != null)
            {
                if (ou.ParentUnit.Item is OrganizationalUnit)
                {
                    parentId = Resource.OrganizationalUnit.CreateOrUpdate((OrganizationalUnit)ou.ParentUnit.Item);
                }
                else
                {
                    // A non-unit item marks the root. GetOuFromId builds the same shape with Item
                    // = new object().
                    parentId = null;
                }
            }
            else
            {
                parentId = PreviousOrganizationalUnitId;
            }

            // With a parent, the caller needs CreateOrganizationalUnit on that parent unit.
            // Creating at the root (null parent) needs the global right instead.
            if (parentId != null)
            {
                Authorization.AssertOrganizationalUnitRight(parentId.Value, RightsAttribute.CreateOrganizationalUnit);
            }
            else
            {
                Authorization.AssertGlobalRight(RightsAttribute.CreateOrganizationalUnit);
            }

            // Records one parent link valid for ViewPeriod.Always. UpdateEntity later replaces
            // this with the dated links taken from the history table.
            QueryContext.Authorization.CreateOrUpdateOrganizationalUnit(entity.Id.Value, new[] { KeyValuePair.New(parentId, ViewPeriod.Always) });

            Filter.InternalId.Set(entity.Id);

            int subsidiaryId;
            // Subsidiary is required. An explicit one is created or updated and its id used,
            // otherwise the context subsidiary is taken, and with neither the create fails.
            if (ou.Subsidiary != null)
            {
                subsidiaryId = Resource.Subsidiary.CreateOrUpdate(ou.Subsidiary);
            }
            else if (ResourceContext.SubsidiaryId.HasValue)
            {
                subsidiaryId = ResourceContext.SubsidiaryId.Value;
            }
            else
            {
                throw ValueMissingException.ForResource<OrganizationalUnit>("Subsidiary");
            }

            // Cost centre is optional. It comes from the resource or the context, and stays null
            // when neither gives one.
            int? costCentreId = null;
            if (ou.CostCentre != null)
            {
                costCentreId = Resource.CostCentre.CreateOrUpdate(ou.CostCentre);
            }
            else if (ResourceContext.CostCentreId.HasValue)
            {
                costCentreId = ResourceContext.CostCentreId.Value;
            }

            // This row carries the base values for the new unit. Flags that are not specified
            // default to false, and DisplayType defaults to 0.
            var history = QueryContext.Entities.OUHistory.New();
            history.Name = ou.Name;
            history.CompanyId = subsidiaryId;
            history.CostCentreId = costCentreId;
            history.Oid_parentId = parentId;
            history.IsAttest = ou.IsAttestUnitSpecified ? ou.IsAttestUnit : false; //default
            history.IsSelfAttest = ou.IsSelfAttestUnitSpecified ? ou.IsSelfAttestUnit : false; //default
            history.IsPayroll = ou.IsPayrollUnitSpecified ? ou.IsPayrollUnit : false; //default
            history.From = QueryContext.ViewPeriod.NullableStart;
            history.To = QueryContext.ViewPeriod.NullableEnd;
            history.DisplayType = 0; //default

            //Set to null so they don't cause synchronization
            history.From = null;
            history.To = null;

            // The table wraps the unit's OUHistory rows. When the resource has no History, this
            // single row is added, and Created and Deleted set the table's create and delete times
            // when they are specified. Otherwise the supplied history changes are applied, with
            // this row as the starting values.
            var historyTable = new OrganizationalUnitHistoryTable(entity);
            if (ou.History == null)
            {
                historyTable.AddHistoryEntity(history);

                if (ou.CreatedSpecified)
                {
                    historyTable.CreateTime = ou.Created;
                }
                if (ou.DeletedSpecified)
                {
                    historyTable.DeleteTime = ou.Deleted;
                }
            }
            else
            {
                historyTable.AddChanges(ou.History, history);
            }

            // Nothing is written to OUHistory until Synchronize runs.
            historyTable.Synchronize();

            Resource.EventLog.LogEvent(string.Format("Enhet {0} skapad.", ou.Name), EventType.Information);

            // Listeners are told about the unit only after its history has been synchronized.
            Notify.ResourceCreated(this, entity.Id.Value);

            // Nested resources are created last, once the unit exists and Filter.InternalId points
            // at it.
            UpdateOrCreateSubordinateResources(ou);

            return entity;
        }
        /// <summary>
        /// Updates a unit. Only the properties put into the update dictionary change. After the
        /// changes are applied to the history table, rights are checked per changed property,
        /// notable changes are logged, the authorization cache is refreshed, and then Synchronize
        /// writes.
        /// </summary>
        protected override void UpdateEntity(OrganizationalUnit ou, OUOID ouentity)
        {
            var historyTable = new OrganizationalUnitHistoryTable(ouentity);

            // Maps each history property to its new value. A key that is absent leaves that
            // property as stored.
            var update = new Dictionary<PropertyOperand, object>();

            if (ou.Name != null)
            {
                update[OUHistory.Op.Name] = ou.Name;
            }
            if (ou.Subsidiary != null)
            {
                update[OUHistory.Op.CompanyId] = Resource.Subsidiary.CreateOrUpdate(ou.Subsidiary);
            }
            // Unlike the other properties, cost centre is always written. A resource without
            // CostCentre clears it to null for the period.
            if (ou.CostCentre != null)
            {
                update[OUHistory.Op.CostCentreId] = Resource.CostCentre.CreateOrUpdate(ou.CostCentre);
            }
            else
            {
                update[OUHistory.Op.CostCentreId] = null;
            }
            // An OrganizationalUnit item becomes the new parent id, and any other item moves the
            // unit to the root (null).
            if (ou.ParentUnit != null)
            {
                if (ou.ParentUnit.Item is OrganizationalUnit)
                {
                    update[OUHistory.Op.Oid_parentId] = Resource.OrganizationalUnit.CreateOrUpdate((OrganizationalUnit)ou.ParentUnit.Item);
                }
                else
                {
                    update[OUHistory.Op.Oid_parentId] = null;
                }
            }
            else if (QueryContext.ViewFilter.PreviousIs<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit) && ResourceContext.OrganizationalUnitId != null)
            {
                // Without an explicit parent, the context unit becomes the parent only when the
                // previous view filter is the organizational unit handler and a context unit id
                // exists. Otherwise the parent is not part of the update.
                update[OUHistory.Op.Oid_parentId] = ResourceContext.OrganizationalUnitId.Value;
            }

            // The three flags change only when their Specified companion is true, so an omitted
            // flag keeps its stored value.
            if (ou.IsAttestUnitSpecified)
            {
                update[OUHistory.Op.IsAttest] = ou.IsAttestUnit;
            }
            if (ou.IsSelfAttestUnitSpecified)
            {
                update[OUHistory.Op.IsSelfAttest] = ou.IsSelfAttestUnit;
            }
            if (ou.IsPayrollUnitSpecified)
            {
                update[OUHistory.Op.IsPayroll] = ou.IsPayrollUnit;
            }

            // Without a supplied History, any change of create or delete time needs
            // ChangeOrganizationalUnit and is logged with both dates. The property updates then
            // cover the view period.
            if (ou.History == null)
            {
                if (ou.CreatedSpecified && ou.Created != historyTable.CreateTime)
                {
                    Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnit);
                    Resource.EventLog.LogEvent(string.Format("Enhet {0} start ändrad från {1} till {2}.", ou.Name, historyTable.CreateTime.ToString("yyyy-MM-dd"), ou.Created.ToString("yyyy-MM-dd")), EventType.Change);
                    historyTable.CreateTime = ou.Created;
                }

                if (ou.DeletedSpecified && ou.Deleted != historyTable.DeleteTime)
                {
                    Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnit);
                    Resource.EventLog.LogEvent(string.Format("Enhet {0} slut ändrad från {1} till {2}.", ou.Name, historyTable.DeleteTime.ToString("yyyy-MM-dd"), ou.Deleted.ToString("yyyy-MM-dd")), EventType.Change);
                    historyTable.DeleteTime = ou.Deleted;
                }

                // Open ends of the view period become DateTime.MinValue and DateTime.MaxValue. For
                // example, a period with a start but no end applies the update from that start
                // onward without limit.
                historyTable.AddUpdates(QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue, QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue, update);
            }
            else
            {
                // A supplied History always needs ChangeOrganizationalUnit up front, whatever it
                // contains. Its changes are applied on top of the update dictionary.
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnit);
                historyTable.AddChanges(ou.History, update);
            }

            // Rights are checked after the changes are applied, and only for properties the table
            // reports as updated. Each kind of change needs its own right.
            if (historyTable.HasBeenUpdated(OUHistory.Op.Name))
            {
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnitName);
                // Of all recorded name changes, the one with the latest Time is logged.
                var historicValue = historyTable.GetChanges().Where(o => o.Type == HistoricChangeType.Change && o.Property.PropertyIndex == OUHistory.Op.Name.PropertyIndex).HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                // Missing old or new values are logged as "N/a", and so is the case of no matching
                // change record.
                var oldName = historicValue != null && historicValue.OldValue != null ? historicValue.OldValue.ToString() : "N/a";
                var newName = historicValue != null && historicValue.NewValue != null ? historicValue.NewValue.ToString() : "N/a";
                Resource.EventLog.LogEvent(String.Format("Enhet {0} har bytt namn till {1}.", oldName, newName), EventType.Change);
            }
            // A subsidiary change is checked for rights but not logged.
            if (historyTable.HasBeenUpdated(OUHistory.Op.CompanyId))
            {
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnitSubsidiary);
            }
            if (historyTable.HasBeenUpdated(OUHistory.Op.CostCentreId))
            {
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnitCostCentre);
                var historicValue = historyTable.GetChanges().Where(o => o.Type == HistoricChangeType.Change && o.Property.PropertyIndex == OUHistory.Op.CostCentreId.PropertyIndex).HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                var ouName = ou.Name != null ? ou.Name : "N/a";
                var oldCostCentre = historicValue != null && historicValue.OldValue != null ? historicValue.OldValue.ToString() : "N/a";
                var newCostCentre = historicValue != null && historicValue.NewValue != null ? historicValue.NewValue.ToString() : "N/a";
                Resource.EventLog.LogEvent(String.Format("Enhet {0} har bytt kostnadsställer från {1} till {2}.", ouName, oldCostCentre, newCostCentre), EventType.Change);
            }
            // Changing any of the three flags needs the flags right. It also fails if any member
            // of the unit has an attested workpass in the view period.
            if (historyTable.HasBeenUpdated(OUHistory.Op.IsAttest) || historyTable.HasBeenUpdated(OUHistory.Op.IsSelfAttest) || historyTable.HasBeenUpdated(OUHistory.Op.IsPayroll))
            {
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnitFlags);
                AssertNoAttestedWorkpass(ouentity.Id.Value, QueryContext.ViewPeriod);
            }
            // Moving the unit needs its own right and has the same attested-workpass rule. The
            // latest parent change is logged with old and new parent ids.
            if (historyTable.HasBeenUpdated(OUHistory.Op.Oid_parentId))
            {
                Authorization.AssertOrganizationalUnitRight(ouentity.Id.Value, RightsAttribute.ChangeOrganizationalUnitUnit);
                AssertNoAttestedWorkpass(ouentity.Id.Value, QueryContext.ViewPeriod);
                var historicValue = historyTable.GetChanges().Where(o => o.Type == HistoricChangeType.Change && o.Property.PropertyIndex == OUHistory.Op.Oid_parentId.PropertyIndex).HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                var ouName = ou.Name != null ? ou.Name : "N/a";
                var oldOparent = historicValue != null && historicValue.OldValue != null ? historicValue.OldValue.ToString() : "N/a";
                var newOparent = historicValue != null && historicValue.NewValue != null ? historicValue.NewValue.ToString() : "N/a";
                Resource.EventLog.LogEvent(String.Format("Enhet {0} har bytt över enhet från {1} till {2}.", ouName, oldOparent, newOparent), EventType.Change);
            }

            // This runs before Synchronize, so a circular parent reference throws before the
            // history is written.
            UpdateAuthorizationCache(historyTable);

            // Notify fires only when Synchronize reports that it wrote something. An update that
            // changes nothing stays silent.
            if (historyTable.Synchronize())
            {
                Notify.ResourceUpdated(this, ouentity.Id.Value);
            }

            // Filter.InternalId is set even when nothing changed, so a later
            // PreviousOrganizationalUnitId still finds this unit.
            Filter.InternalId.Set(ouentity.Id);

            UpdateOrCreateSubordinateResources(ou);
        }
        /// <summary>
        /// Replaces the unit's parent links in the authorization cache with the dated parent values
        /// from the history table. It then resolves effective rights to detect cycles.
        /// </summary>
        private void UpdateAuthorizationCache(OrganizationalUnitHistoryTable historyTable)
        {
            // Each historic parent value is paired with its valid period, and a null value stands
            // for the root. For example, parent 7 until one date and 9 from then on gives two
            // links.
            QueryContext.Authorization.CreateOrUpdateOrganizationalUnit(historyTable.Oid.Id.Value, 
                    from h in historyTable.GetHistoricValues(OUHistory.Op.Oid_parentId)
                    select KeyValuePair.New((int?)h.Value, h.ValidPeriod));

            try // Detects whether a history item refers to the unit itself, directly or indirectly.
            {
                QueryContext.Authorization.GetEffectiveOrganizationalUnitRights(historyTable.Oid.Id.Value, QueryContext.ViewPeriod);// If it doesn't throw any exception it's OK.
            }
            catch (CircularDependencyException)
            {
                throw new ArgumentException(Localization.GetText(Texts.OrganizationalUnitCircularReference));
            }

        }

        /// <summary>
        /// Deletes a unit after checking RemoveOrganizationalUnit on it. Rows that reference the
        /// unit are removed first, then the key row itself.
        /// </summary>
        protected override void DeleteEntity(OrganizationalUnit resourceToDelete, OUOID entityToDelete)
        {
            Authorization.AssertOrganizationalUnitRight(entityToDelete.Id.Value, RightsAttribute.RemoveOrganizationalUnit);

            // Filter.InternalId is set before deletion because Notify.ResourceDeleted reads it
            // after the entity row is gone.
            Filter.InternalId.Set(entityToDelete.Id.Value);

            try
            {
                // Delete related objects.
                foreach (var employee2ouroleAssignment in (entityToDelete).Employee2OURoleAssignmentByOid_OUId)
                {
                    // Role assignments, administration memberships, external ids and stored
                    // history rows all point at the unit. They are deleted before entityToDelete
                    // so its own delete is not blocked by them.
                    employee2ouroleAssignment.Delete();
                }
                foreach (var empgroup2ouroleAssignment in (entityToDelete).EmpGroup2OURoleAssignmentByOid_OUId)
                {
                    empgroup2ouroleAssignment.Delete();
                }
                foreach (var ouAdministrationMembership in (entityToDelete).OUAdministrationMembershipByOid_OUId)
                {
                    ouAdministrationMembership.Delete();
                }
                foreach (var ouExternalId in (entityToDelete).OUExternalIdByOid_OUId)
                {
                    ouExternalId.Delete();
                }
                // Reading the unit left unsaved rows in its history (HistoryTable.GetHistoryEntityInPeriod adds them); only stored rows are deleted.
                foreach (var ouHistory in (entityToDelete).OUHistoryByOid_OUId.Where(h => h.Id != null))
                {
                    ouHistory.Delete();
                }

                // The key row goes last. Any other table still referencing it raises
                // ForeignKeyViolationException here.
                entityToDelete.Delete();

                Resource.EventLog.LogEvent(string.Format("Enhet {0} raderad.", resourceToDelete.Name), EventType.Deletion);
                Notify.ResourceDeleted(this, Filter.InternalId.Value);
            }
            catch (ForeignKeyViolationException)
            {
                // A remaining reference is reported as the unit being in use, not as a database
                // error.
                throw new ResourceLockedException(Localization.GetText(Texts.OrganizationaUnitInUse));
            }
        }
        /// <summary>
        /// Fails when any resource membership in the unit, valid for part of the period, has an
        /// attested workpass. ResourceMembership.AssertNoAttestedWorkpass does the check for each
        /// membership.
        /// </summary>
        private void AssertNoAttestedWorkpass(int ouid, ViewPeriod viewPeriod)
        {
            // Loads only membership ids, grouped by membership, so each membership is checked once
            // even if it has several rows in this unit during the period.
            var employeeIds = QueryContext.Entities.ResourceMembership.Load(v => v.Oid_ResourceMembershipId, o => o.Oid_OUId == ouid & o.PartiallyValidDuring(viewPeriod), null, null, g => g.Oid_ResourceMembershipId, d => (int)d[0]).
                ToList();
            foreach (var e in employeeIds)
            {
                Resource.ResourceMembership.AssertNoAttestedWorkpass(e, viewPeriod);
            }
        }
        /// <summary>
        /// Creates the nested resources carried by the unit resource. Each collection is skipped
        /// when null.
        /// </summary>
        private void UpdateOrCreateSubordinateResources(OrganizationalUnit ou)
        {
            if (ou.Resources != null)
            {
                foreach (var r in ou.Resources)
                {
                    // Resource memberships, employee groups and permissions are created one item
                    // at a time. Administration and terminals are passed as whole collections.
                    Resource.ResourceMembership.Create(r);
                }
            }
            if (ou.Administration != null)
            {
                Resource.AdministrationMembership.CreateCollection(ou.Administration);
            }
            if (ou.EmployeeGroups != null)
            {
                foreach (var r in ou.EmployeeGroups)
                {
                    Resource.EmployeeGroup.Create(r);
                }
            }
            if (ou.Permissions != null)
            {
                foreach (var r in ou.Permissions)
                {
                    Resource.Permission.Create(r);
                }
            }
            if (ou.Terminals != null)
            {
                Resource.Terminal.CreateCollection(ou.Terminals);
            }
            if (ou.SubUnits != null)
            {
                foreach (var r in ou.SubUnits)
                {
                    // Sub units go back through this same handler. Each one runs CreateEntity or
                    // UpdateEntity, which can in turn process its own sub units.
                    Resource.OrganizationalUnit.CreateOrUpdate(r);
                }
            }
        }

        /// <summary>
        /// Builds the read query. Without the global View right it returns an empty query, so no
        /// unit at all is visible.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.View))
            {
                return EmptyQuery;
            }

            var query = new OrganizationalUnitEntityQuery();
            // All units are loaded with their history. Period filtering happens later in
            // GetResultsInternal, using the history table.
            query.Query = QueryContext.Entities.OUOID.Load(null, i => i.OUHistoryOrNullByOid_OUId);
            query.ExternalIdQuery = QueryContext.Entities.OUExternalId.Load(null, i => i.ExternalSystem);

            // A full tree is built when there is no context unit (start at the root), when sub
            // units were requested, or when IncludeDescendants is true. Otherwise only the context
            // unit itself is returned.
            query.IsFullTreeQuery = ResourceContext.OrganizationalUnitId == null // Get Root
                        || QueryContext.ViewFilter.TryGetQuery<object, OrganizationalUnit, ResourceFilter>(Resource.SubUnit).GetResourceArrayOrNull<object, OrganizationalUnit, ResourceFilter>() != null // HasSubUnitQuery
                        || Filter.IncludeDescendants.HasValue && Filter.IncludeDescendants.Value;

            // Writes the decision back into the filter's IncludeDescendants.
            Filter.IncludeDescendants.TryAssign(query.IsFullTreeQuery);

            // Only a full-tree query below a context unit needs the descendant list. A root query
            // covers every unit anyway.
            if (ResourceContext.OrganizationalUnitId.HasValue && query.IsFullTreeQuery)
            {
                SetDescendingUnitFilter();
            }

            // The related queries are passed on to GetResultsInternal. It null-checks each one and
            // leaves that part of every unit empty or null when it is null.
            query.SubsidiaryQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>(Resource.Subsidiary);
            query.CostCentreQuery = QueryContext.ViewFilter.TryGetQuery<global::LanvoTo.Entities.CostCentre, CostCentre, NameIdResourceFilter>(Resource.CostCentre);
            query.ResourceQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);
            query.AdministrationMembershipQuery = QueryContext.ViewFilter.TryGetQuery<OUAdministrationMembership, AdministrationMembership, ResourceFilter>(Resource.AdministrationMembership);
            query.AdministrationSummaryQuery = QueryContext.ViewFilter.TryGetQuery<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary, ResourceFilter>(Resource.WorkdayIntervalAdministrationSummary);
            query.EmployeeGroupQuery = QueryContext.ViewFilter.TryGetQuery<global::LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup);
            query.PermissionQuery = QueryContext.ViewFilter.TryGetQuery<IOuRoleAssignment, Permission, IdentifierResourceFilter>(Resource.Permission);
            query.ProjectQuery = QueryContext.ViewFilter.TryGetQuery<global::LanvoTo.Entities.Project, global::LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>(Resource.Project);
            query.TerminalQuery = QueryContext.ViewFilter.TryGetQuery<Terminal, TimeRTerminal, TerminalResourceFilter>(Resource.Terminal);
            query.StatisticsQuery = QueryContext.ViewFilter.TryGetQuery<OrganizationalUnitKey, OrganizationalUnitStatistics, ResourceFilter>(Resource.OrganizationalUnitStatistics);

            query.EffectiveRightsQuery = QueryContext.ViewFilter.TryGetQuery<OrganizationalUnitKey, object, ResourceFilter>(Resource.OrganizationalUnitEffectiveRights);

            return query;
        }

        /// <summary>
        /// Fills Filter.DescendantHint with the context unit's id and the ids of every unit below
        /// it. It uses parent links valid for part of the view period.
        /// </summary>
        private void SetDescendingUnitFilter()
        {
            var empty = new long[] { };
            Debug.Assert(ResourceContext.OrganizationalUnitId != null, "ResourceContext.OrganizationalUnitId != null");
            // Loads only (unit, parent) pairs and indexes them from parent to children, with a
            // null parent keyed as long.MaxValue. For example, rows (1,null), (2,1), (3,2), (4,1)
            // give {MaxValue:[1], 1:[2,4], 2:[3]}.
            var units = QueryContext.Entities.OUHistory.LoadDirect(
                v => v.Oid_OUId | v.Oid_parentId, o => o.PartiallyValidDuring(QueryContext.ViewPeriod), null, null, null, o => new { Id = (int)o[0], ParentId = (int?)o[1] }).
                Index(ou => ou.ParentId == null ? long.MaxValue : ou.ParentId.Value, ou => (long)ou.Id);

            // The variable is declared first so that the lambda assigned next can call itself
            // recursively.
            Func<long, IEnumerable<long>> getUnitWithDescendants = default(Func<long, IEnumerable<long>>);
            // Yields the unit and then, depth first, all of its children's descendants. With the
            // index above, starting at 1 gives 1, 2, 3, 4, and a unit with no children yields only
            // itself.
            getUnitWithDescendants = p => p.AsEnumerable().Append(units.ContainsKey(p) ? units[p].SelectMany(c => getUnitWithDescendants(c)) : empty);

            // Distinct removes repeats that occur when a unit had different parents at different
            // times within the period.
            Filter.DescendantHint = getUnitWithDescendants(ResourceContext.OrganizationalUnitId.Value).Select(i => (int)i).Distinct().ToList();
        }

        /// <summary>
        /// Signature of the recursive converter in GetResultsInternal: it takes the parent resource
        /// and parent id, and returns the converted, name-sorted children.
        /// </summary>
        private delegate OrganizationalUnit[] OrganizationalUnitConverter(OrganizationalUnit parent, int? parentId);

        /// <summary>
        /// History table for one unit. It tracks the listed properties over time and converts
        /// between stored changes and the resource's OrganizationalUnitHistory form in both
        /// directions.
        /// </summary>
        private class OrganizationalUnitHistoryTable : HistoryTable<OUOID, OUHistory, OrganizationalUnitHistory>
        {
            public OrganizationalUnitHistoryTable(OUOID oid) : base(oid, oid.OUHistoryByOid_OUId)
            {
            }

            /// <summary>
            /// These properties make up a unit's dated state. DisplayType is tracked but has no
            /// event form in GetHistory, so its changes are never reported.
            /// </summary>
            protected override IEnumerable<PropertyOperand> GetProperties()
            {
                return new PropertyOperand[] { 
                    OUHistory.Op.Oid_parentId,
                    OUHistory.Op.Name,
                    OUHistory.Op.CompanyId,
                    OUHistory.Op.CostCentreId,
                    OUHistory.Op.IsAttest,
                    OUHistory.Op.IsSelfAttest,
                    OUHistory.Op.IsPayroll,
                    OUHistory.Op.DisplayType,
                };
            }

            /// <summary>
            /// Turns each stored change into a history event in time order. A second list of
            /// element types is kept in step with it, because one event class
            /// (HistoricValueChangeEvent) serves the name and all three flags.
            /// </summary>
            public override OrganizationalUnitHistory GetHistory()
            {
                var history = new List<HistoricEvent>();
                var elementTypes = new List<OrganizationalUnitHistoryType> { };

                foreach (var change in GetChanges())
                {
                    switch (change.Type)
                    {
                        case HistoricChangeType.Create:
                            history.Add(new HistoricCreateEvent { Time = change.Time });
                            elementTypes.Add(OrganizationalUnitHistoryType.Create);
                            break;
                        case HistoricChangeType.Delete:
                            history.Add(new HistoricDeleteEvent { Time = change.Time });
                            elementTypes.Add(OrganizationalUnitHistoryType.Delete);
                            break;
                        case HistoricChangeType.Change:
                            // Changes to a property without a branch here, such as DisplayType,
                            // add nothing to either list.
                            if (change.Property.Equals(OUHistory.Op.Name))
                            {
                                history.Add(new HistoricValueChangeEvent
                                {
                                    Time = change.Time,
                                    OldValue = ((object)change.OldValue).ToStringWithDefault(string.Empty),
                                    NewValue = ((object)change.NewValue).ToStringWithDefault(string.Empty)
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.Name);
                            }
                            else if (change.Property.Equals(OUHistory.Op.CompanyId))
                            {
                                history.Add(new HistoricSubsidiaryChangeEvent
                                {
                                    Time = change.Time,
                                    OldSubsidiary = new Subsidiary
                                    {
                                        Id = ((int)change.OldValue).ToIdentifierArray(),
                                    },
                                    NewSubsidiary = new Subsidiary
                                    {
                                        Id = ((int)change.NewValue).ToIdentifierArray(),
                                    },
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.CompanyId);
                            }
                            else if (change.Property.Equals(OUHistory.Op.CostCentreId))
                            {
                                history.Add(new HistoricCostCentreChangeEvent
                                {
                                    Time = change.Time,
                                    OldCostCentre = change.OldValue == null ? null : new CostCentre
                                    {
                                        Id = ((int)change.OldValue).ToIdentifierArray(),
                                    },
                                    NewCostCentre = change.NewValue == null ? null : new CostCentre
                                    {
                                        Id = ((int?)change.NewValue).ToIdentifierArray(),
                                    },
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.CostCentreId);
                            }
                            else if (change.Property.Equals(OUHistory.Op.Oid_parentId))
                            {
                                // Parents become GetOuFromId results, so a null parent is written
                                // as the root form.
                                history.Add(new HistoricMoveEvent
                                {
                                    Time = change.Time,
                                    Source = GetOuFromId((int?)change.OldValue),
                                    Destination = GetOuFromId((int?)change.NewValue),
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.Move);
                            }
                            else if (change.Property.Equals(OUHistory.Op.IsAttest))
                            {
                                history.Add(new HistoricValueChangeEvent
                                {
                                    Time = change.Time,
                                    OldValue = XmlConvert.ToString((bool)change.OldValue),
                                    NewValue = XmlConvert.ToString((bool)change.NewValue),
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.IsAttestUnit);
                            }
                            else if (change.Property.Equals(OUHistory.Op.IsSelfAttest))
                            {
                                history.Add(new HistoricValueChangeEvent
                                {
                                    Time = change.Time,
                                    OldValue = XmlConvert.ToString((bool)change.OldValue),
                                    NewValue = XmlConvert.ToString((bool)change.NewValue),
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.IsSelfAttest);
                            }
                            else if (change.Property.Equals(OUHistory.Op.IsPayroll))
                            {
                                history.Add(new HistoricValueChangeEvent
                                {
                                    Time = change.Time,
                                    OldValue = XmlConvert.ToString((bool)change.OldValue),
                                    NewValue = XmlConvert.ToString((bool)change.NewValue),
                                });
                                elementTypes.Add(OrganizationalUnitHistoryType.IsPayroll);
                            }
                            break;
                    }
                }

                // Items and ItemsElementName have to stay the same length, with entry i of one
                // describing entry i of the other.
                return (new OrganizationalUnitHistory
                {
                    Items = history.ToArray(),
                    ItemsElementName = elementTypes.ToArray(),
                });
            }

            /// <summary>
            /// The reverse of GetHistory: supplied history events become HistoricChange records.
            /// Referenced subsidiaries, cost centres and parent units are resolved to ids through
            /// their handlers.
            /// </summary>
            protected override IEnumerable<HistoricChange> GetHistoricChanges(OrganizationalUnitHistory history)
            {
                if (history.Items != null)
                {
                    // The arrays pair up by index, so differing lengths make the whole history
                    // invalid.
                    if (history.Items.Length != history.ItemsElementName.Length)
                    {
                        throw new ArgumentException(Localization.GetText(Texts.InvalidHistory));
                    }
                    for (var i = 0; i < history.Items.Length; i++)
                    {
                        var historicEvent = history.Items[i];
                        var eventType = history.ItemsElementName[i];
                        if (historicEvent is HistoricCreateEvent)
                        {
                            yield return new HistoricChange(historicEvent.Time, HistoricChangeType.Create);
                        }
                        else if (historicEvent is HistoricDeleteEvent)
                        {
                            yield return new HistoricChange(historicEvent.Time, HistoricChangeType.Delete);
                        }
                        else if (historicEvent is HistoricSubsidiaryChangeEvent)
                        {
                            var changeEvent = (HistoricSubsidiaryChangeEvent)historicEvent;
                            // CreateOrUpdate returns an id and can create the referenced
                            // subsidiary, so applying a history may create related resources.
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.CompanyId, Resource.Subsidiary.CreateOrUpdate(changeEvent.OldSubsidiary), Resource.Subsidiary.CreateOrUpdate(changeEvent.NewSubsidiary));
                        }
                        else if (historicEvent is HistoricCostCentreChangeEvent)
                        {
                            var changeEvent = (HistoricCostCentreChangeEvent)historicEvent;
                            // A null cost centre on either side maps to a null id without calling
                            // the cost centre handler.
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.CostCentreId, changeEvent.OldCostCentre == null ? (int?)null : Resource.CostCentre.CreateOrUpdate(changeEvent.OldCostCentre), changeEvent.NewCostCentre == null ? (int?)null : Resource.CostCentre.CreateOrUpdate(changeEvent.NewCostCentre));
                        }
                        else if (historicEvent is HistoricMoveEvent)
                        {
                            var moveEvent = (HistoricMoveEvent)historicEvent;
                            // A non-unit Source or Destination item stands for the root and maps
                            // to a null parent id.
                            yield return new HistoricChange(moveEvent.Time, OUHistory.Op.Oid_parentId, moveEvent.Source.Item is OrganizationalUnit ? Resource.OrganizationalUnit.CreateOrUpdate((OrganizationalUnit)moveEvent.Source.Item) : (int?)null, moveEvent.Destination.Item is OrganizationalUnit ? Resource.OrganizationalUnit.CreateOrUpdate((OrganizationalUnit)moveEvent.Destination.Item) : (int?)null);
                        }
                        else if (historicEvent is HistoricValueChangeEvent && eventType == OrganizationalUnitHistoryType.Name)
                        {
                            var changeEvent = (HistoricValueChangeEvent)historicEvent;
                            // Value-change events are told apart only by their element type. A
                            // value change whose type matches none of these branches is skipped
                            // without error.
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.Name, changeEvent.OldValue, changeEvent.NewValue);
                        }
                        else if (historicEvent is HistoricValueChangeEvent && eventType == OrganizationalUnitHistoryType.IsAttestUnit)
                        {
                            var changeEvent = (HistoricValueChangeEvent)historicEvent;
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.IsAttest, XmlConvert.ToBoolean(changeEvent.OldValue), XmlConvert.ToBoolean(changeEvent.NewValue));
                        }
                        else if (historicEvent is HistoricValueChangeEvent && eventType == OrganizationalUnitHistoryType.IsSelfAttest)
                        {
                            var changeEvent = (HistoricValueChangeEvent)historicEvent;
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.IsSelfAttest, XmlConvert.ToBoolean(changeEvent.OldValue), XmlConvert.ToBoolean(changeEvent.NewValue));
                        }
                        else if (historicEvent is HistoricValueChangeEvent && eventType == OrganizationalUnitHistoryType.IsPayroll)
                        {
                            var changeEvent = (HistoricValueChangeEvent)historicEvent;
                            yield return new HistoricChange(changeEvent.Time, OUHistory.Op.IsPayroll, XmlConvert.ToBoolean(changeEvent.OldValue), XmlConvert.ToBoolean(changeEvent.NewValue));
                        }
                    }
                }
            }

            /// <summary>
            /// Parent id as recorded before the given time. GetResultsInternal uses it with the
            /// period end to place each unit in the tree.
            /// </summary>
            public int? GetParentIdBefore(DateTime dateTime)
            {
                return (int?)GetHistoricValueBefore(OUHistory.Op.Oid_parentId, dateTime);
            }

            /// <summary>
            /// Null becomes the root form, a bare object as Item. Any other id becomes a unit stub
            /// holding only that id.
            /// </summary>
            private static OrganizationalUnitOrRoot GetOuFromId(int? id)
            {
                if (id == null)
                {
                    return new OrganizationalUnitOrRoot
                    {
                        Item = new object()
                    };
                }

                return new OrganizationalUnitOrRoot
                {
                    Item = new OrganizationalUnit
                    {
                        Id = id.Value.ToIdentifierArray(),
                    }
                };
            }
        }
        /// <summary>
        /// Holds the unit and external-id sequences and the tree decision from GetQuery, plus the
        /// related-resource queries. Any of those queries may be null when the view filter did not
        /// ask for it.
        /// </summary>
        public class OrganizationalUnitEntityQuery : EntityQuery
        {
            public IEnumerable<OUOID> Query
            { get; set; }
            public IEnumerable<OUExternalId> ExternalIdQuery
            { get; set; }
            public bool IsFullTreeQuery
            { get; set; }
            public EntityHandler<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>.EntityQuery SubsidiaryQuery
            { get; set; }
            public EntityHandler<global::LanvoTo.Entities.CostCentre, CostCentre, NameIdResourceFilter>.EntityQuery CostCentreQuery
            { get; set; }
            public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceQuery
            { get; set; }
            public EntityHandler<OUAdministrationMembership, AdministrationMembership, ResourceFilter>.EntityQuery AdministrationMembershipQuery
            { get; set; }
            public EntityHandler<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary, ResourceFilter>.EntityQuery AdministrationSummaryQuery
            { get; set; }
            public EntityHandler<global::LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>.EntityQuery EmployeeGroupQuery
            { get; set; }
            public EntityHandler<IOuRoleAssignment, Permission, IdentifierResourceFilter>.EntityQuery PermissionQuery
            { get; set; }
            public EntityHandler<global::LanvoTo.Entities.Project, global::LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>.EntityQuery ProjectQuery
            { get; set; }
            public EntityHandler<Terminal, TimeRTerminal, TerminalResourceFilter>.EntityQuery TerminalQuery
            { get; set; }
            public EntityHandler<OrganizationalUnitKey, OrganizationalUnitStatistics, ResourceFilter>.EntityQuery StatisticsQuery
            { get; set; }
            public EntityHandler<OrganizationalUnitKey, object, ResourceFilter>.EntityQuery EffectiveRightsQuery
            { get; set; }

            /// <summary>
            /// Sentinel key for the root in parentIndex and in the permissions index. It is also
            /// the value the ancestor walk stops at.
            /// </summary>
            private static int rootIndex = int.MaxValue;

            /// <summary>
            /// Builds the result tree. It indexes units, parents and each related resource by unit
            /// id, then recursively converts the units from the root down. It returns either the
            /// context unit or the top-level units, sorted by name.
            /// </summary>
            protected override IEnumerable<KeyValuePair<OUOID, OrganizationalUnit>> GetResultsInternal()
            {
                // Open ends of the view period are widened to DateTime.MinValue and
                // DateTime.MaxValue for the validity checks below.
                var periodStart = QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue;
                var periodEnd = QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue;

                // One history table per unit, keyed by unit id. The converter reads names, flags
                // and parents through it.
                var ouIndex = (from ou in Query
                               select new OrganizationalUnitHistoryTable(ou)).
                               IndexDistinct(ouh => ouh.Oid.Id.Value);

                // External identifiers grouped by unit id, later merged into each unit's Id array.
                var ouExternalIdIndex = ExternalIdQuery.Index(k => k.Oid_OUId, v => new Identifier { Value = v.ExternalId, Source = v.ExternalSystem.Name });

                // Maps each parent id to its child ids, using the parent as of the period end.
                // Units without a parent go under rootIndex, so {rootIndex:[1], 1:[2,4]} means
                // unit 1 is top level.
                var parentIndex = (from ou in ouIndex
                                   let parent = ou.Value.GetParentIdBefore(periodEnd)
                                   select KeyValuePair.New(parent ?? rootIndex, ou.Key)).Index(ou => ou.Key, ou => ou.Value);

                var parentCurrents = new List<int>();
                // Collects the context unit and its ancestors. For example, context unit 5 with
                // parent 3 and top-level 3 gives [5, 3, rootIndex]. These ids filter the projects
                // below.
                if (ResourceContext.OrganizationalUnitId.HasValue)
                {
                    var parentCurrent = ResourceContext.OrganizationalUnitId.Value;
                    parentCurrents.Add(parentCurrent);
                    // This walk stops when the chain of parents reaches rootIndex. Each pass
                    // over parentIndex follows every edge whose child list contains the current
                    // id; a unit with no recorded parent (an unknown id) ends the walk.
                    while (parentCurrent != rootIndex && parentIndex.Any(p => p.Value.Contains(parentCurrent)))
                    {
                        foreach (var parent in parentIndex)
                        {
                            if (parent.Value.Contains(parentCurrent))
                            {
                                parentCurrents.Add(parent.Key);
                                parentCurrent = parent.Key;
                            }
                        }
                    }
                }

                var subsidiaries = SubsidiaryQuery == null ? null : SubsidiaryQuery.GetIndexedDistinctResults(s => s.Id.Value);

                var costcentres = CostCentreQuery.GetIndexedDistinctResultsOrNull(c => c.Id.Value);

                // Memberships valid for part of the period, keyed by the unit they belong to. One
                // membership can appear under several units.
                var resources = ResourceQuery.GetIndexedKeySetResultsOrNull(k => from r in k.ResourceMembershipByOid_ResourceMembershipId where r.PartiallyValidDuring(QueryContext.ViewPeriod) select r.Oid_OUId);
                if (resources != null)
                {
                    // If any loaded membership of an employment is on-call enabled, every loaded
                    // membership of that employment is marked on-call too.
                    var oncallResources = (from r in resources.SelectMany(r => r.Value)
                                           where r.Employment != null && r.IsOnCallEnabled
                                           select r.Employment.Id.ToInternalId().Value);
                    (from r in resources.SelectMany(r => r.Value)
                     where r.Employment != null && oncallResources.Any(or => or == r.Employment.Id.ToInternalId().Value)
                     select r).
                         ToList().ForEach(r => { r.IsOnCallEnabled = true; });
                }
                var administration = AdministrationMembershipQuery == null ? null : AdministrationMembershipQuery.GetIndexedResults(a => a.Oid_OUId);
                var administrationSummary = AdministrationSummaryQuery.GetIndexedResultsOrNull(i => i.OrganizationalUnitId);
                var employeeGroups = EmployeeGroupQuery == null ? null : EmployeeGroupQuery.GetIndexedResults(k => k.Oid_OUId);
                // Permissions without a unit are keyed under rootIndex, the same key used for
                // top-level units.
                var permissions = PermissionQuery == null ? null : PermissionQuery.GetIndexedResults(k => k.Oid_OUId == null ? rootIndex : k.Oid_OUId.Value);
                List<global::LanvoTo.WebTime.Bocif.Project> projects = null;
                // Projects are kept only when their unit is the context unit or one of its
                // ancestors. With no context unit, parentCurrents is empty and the list stays
                // empty.
                var projects_ = ProjectQuery.GetResourcesOrNull();
                if (projects_ != null)
                {
                    projects = new List<global::LanvoTo.WebTime.Bocif.Project>();
                    foreach (var p in projects_)
                    {
                        if (parentCurrents.Contains(p.OrganizationalUnit.Id.ToInternalId().Value))
                        {
                            projects.Add(p);
                        }
                    }
                }
                var terminals = TerminalQuery == null ? null : TerminalQuery.GetIndexedResults(k => k.Oid_OUId);
                var statistics = StatisticsQuery == null ? null : StatisticsQuery.GetIndexedDistinctResults(k => k.Id);

                KeyValuePairList<OUOID, OrganizationalUnit> roots = new KeyValuePairList<OUOID, OrganizationalUnit>();
                OrganizationalUnitConverter ouConverter = null;
                // Converts the children of current (null meaning root) into resources. Each child
                // is placed in roots or recursed into as needed.
                ouConverter = (OrganizationalUnit parentUnit, int? current) =>
                {
                    List<OrganizationalUnit> ous = null;
                    List<int> children;
                    // A parent with no entry in parentIndex returns an empty array.
                    if (parentIndex.TryGetValue(current ?? rootIndex, out children))
                    {
                        foreach (var child in children)
                        {
                            if (ous == null)
                            {
                                ous = new List<OrganizationalUnit>();
                            }

                            var ouh = ouIndex[child];
                            // Children not valid for any part of the period are left out, and so
                            // is their whole subtree, because the recursion happens inside this
                            // check.
                            if (ouh.IsPartiallyValidDuring(periodStart, periodEnd))
                            {
                                var ou = new OrganizationalUnit();
                                // Effective rights for this child decide below whether employee
                                // groups, projects and terminals are shown.
                                var rights = QueryContext.Authorization.GetEffectiveOrganizationalUnitRights(child, QueryContext.ViewPeriod);
                                var history = ouh.GetHistoryEntityInPeriod(QueryContext.ViewPeriod);

                                ou.Id = ouh.Oid.ToIdentifierArrayWithExternal(ouExternalIdIndex, Authorization.TryAssertGlobalRight(RightsAttribute.ShowExportedIdentifiers));
                                // Memberships are de-duplicated by Id, since one membership may be
                                // indexed more than once for the same unit.
                                ou.Resources = resources.GetArrayOrEmpty(child) != null ? resources.GetArrayOrEmpty(child).Distinct(r => r.Id).ToList().ToArray() : null;
                                ou.Name = history.Name;
                                // Path lists the ancestors' names from the top down. For example,
                                // under top-level "A" and its child "B", a unit gets Path
                                // ["A","B"], and "A" itself gets an empty Path.
                                ou.Path = parentUnit == null ? new string[0] : parentUnit.Path.Append(parentUnit.Name).ToList().ToArray();
                                // ParentUnit is set only on flat results. In a full tree the
                                // nesting already shows the parent.
                                if (!IsFullTreeQuery)
                                {
                                    ou.ParentUnit = new OrganizationalUnitOrRoot { Item = history.Oid_parentId == null ? new object() : new OrganizationalUnit { Id = history.Oid_parentId.Value.ToIdentifierArray() } };
                                }
                                ou.Subsidiary = subsidiaries.GetValueOrNull(history.CompanyId);
                                ou.CostCentre = costcentres.GetValueOrNull(history.CostCentreId);
                                ou.IsAttestUnit = history.IsAttest;
                                ou.IsAttestUnitSpecified = true;
                                ou.IsSelfAttestUnit = history.IsSelfAttest;
                                ou.IsSelfAttestUnitSpecified = true;
                                ou.IsPayrollUnit = history.IsPayroll;
                                ou.IsPayrollUnitSpecified = true;
                                ou.Administration = administration.GetArrayOrEmpty(child);
                                ou.WorkdayIntervalAdministrationSummary = administrationSummary.GetValueOrNull(child).Merge();
                                // Groups, projects and terminals are null when the matching right
                                // is missing. Administration, permissions and statistics have no
                                // such check.
                                ou.EmployeeGroups = rights[RightsAttribute.ShowEmployeGroups] ? employeeGroups.GetArrayOrEmpty(child) : null;
                                ou.Permissions = permissions.GetArrayOrEmpty(child);
                                ou.Projects = rights[RightsAttribute.ShowProject] ? (projects != null ? projects.ToArray() : null) : null;
                                ou.Terminals = rights[RightsAttribute.ShowTerminal] ? terminals.GetArrayOrEmpty(child) : null;
                                ou.Statistics = statistics.GetValueOrNull(child);
                                if (EffectiveRightsQuery != null)
                                {
                                    ou.EffectiveRights = rights.Attributes;
                                }
                                // History needs ShowHistory on the unit; without it History is
                                // null, which also skips the cost centre fix-up below.
                                ou.History = !Authorization.TryAssertOrganizationalUnitRight(ouh.Oid.Id.Value, RightsAttribute.ShowHistory) ? null : ouh.GetHistory();
                                ou.CreatedSpecified = ou.DeletedSpecified = true;
                                ou.Created = ouh.CreateTime;
                                ou.Deleted = ouh.DeleteTime;

                                ous.Add(ou);

                                // In a full tree, roots receive the context unit when there is
                                // one, otherwise every top-level unit. Recursion continues under
                                // every unit, so whole subtrees get built.
                                if (IsFullTreeQuery)
                                {
                                    if (ResourceContext.OrganizationalUnitId != null && child == ResourceContext.OrganizationalUnitId.Value)
                                    {
                                        roots.Add(ouh.Oid, ou);
                                    }
                                    else if (ResourceContext.OrganizationalUnitId == null && current == null)
                                    {
                                        roots.Add(ouh.Oid, ou);
                                    }

                                    ou.SubUnits = ouConverter(ou, child);
                                }
                                else
                                {
                                    // A flat query always has a context unit, because
                                    // IsFullTreeQuery is true whenever it is null. Recursion stops
                                    // at the context unit, so its sub units are not built.
                                    if (child == ResourceContext.OrganizationalUnitId.Value)
                                    {
                                        roots.Add(ouh.Oid, ou);
                                    }
                                    else
                                    {
                                        ou.SubUnits = ouConverter(ou, child);
                                    }
                                }

                                // GetHistory left cost centre stubs holding only ids. They are
                                // swapped for the full cost centres loaded for this query.
                                if (ou.History != null)
                                {
                                    foreach (var o in ou.History.Items)
                                    {
                                        if (o is HistoricCostCentreChangeEvent)
                                        {
                                            var h = (HistoricCostCentreChangeEvent)o;
                                            if (h.OldCostCentre != null)
                                            {
                                                h.OldCostCentre = costcentres.GetValueOrNull(h.OldCostCentre.Id.ToInternalId());
                                            }
                                            if (h.NewCostCentre != null)
                                            {
                                                h.NewCostCentre = costcentres.GetValueOrNull(h.NewCostCentre.Id.ToInternalId());
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        if (ous != null)
                        {
                            // Siblings are sorted by name, ignoring case, using the current
                            // culture.
                            ous.Sort((a, b) => StringComparer.CurrentCultureIgnoreCase.Compare(a.Name, b.Name));
                            return ous.ToArray();
                        }
                    }
                    // Reached when the parent has no children in the index.
                    return new OrganizationalUnit[0];
                };
                // Starts at the root. The returned array is not used, because the results are
                // gathered into roots during the recursion.
                ouConverter(null, null);
                // Roots are sorted the same way as siblings, because they may come from different
                // branches of the walk.
                roots.Sort((a, b) => StringComparer.CurrentCultureIgnoreCase.Compare(a.Value.Name, b.Value.Name));
                return roots;
            }
        }
    }
}
