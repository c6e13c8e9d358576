/*
 * Serves organizational units through a Bocif service; each operation opens a query context for
 * the organization and view period. Creating a unit first looks up the optional parent, locked for
 * update and restricted by its history in the period. It then links the new unit to that parent or
 * to the root, creates it and commits. Reads build view-filter queries whose include strings bring
 * related resources along with each unit. The per-identifier reads use one batch for each
 * identifier and clear the view filter after each one. Updating copies the given id onto the unit
 * before calling update and committing.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Bocif;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Collections;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitService : BocifService, IOrganizationalUnitService
    {
		public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IOrganizationalUnitService";

		public OrganizationalUnitService()
			: base(ServiceUri)
		{
        }

        protected override void OnStart()
        {
        }


        public OrganizationalUnit CreateOrganizationalUnit(OrganizationIdentifier oid, Identifier parent, OrganizationalUnit ou, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationalUnitService.CreateOrganizationalUnit"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                int? parentInternalId = null;
                if (parent != null)
                {
                    // The parent must be found with history that is at least partly valid during
                    // the requested period; otherwise creation fails with ArgumentException.
                    var storedParent = QueryContext.Entities.OUOID.LoadSingleOrNullForUpdate(
                        o => IdentifierEquals(o, parent) & o.OUHistoryByOid_OUId.PartiallyValidDuring(period));
                    if (storedParent == null)
                    {
                        throw new ArgumentException("Parent OrganizationalUnit not found.");
                    }
                    parentInternalId = storedParent.Id;
                }
                // Item holds either an OrganizationalUnit carrying only the parent's internal id
                // or, when no parent was given, a plain object, which is the root case of
                // OrganizationalUnitOrRoot.
                ou.ParentUnit = new OrganizationalUnitOrRoot
                {
                    Item = parentInternalId.HasValue ? new OrganizationalUnit
                    {
                        Id = parentInternalId.ToIdentifierArray()
                    } : new object()
                };

                // The query context and the database are committed as in UpdateOrganizationalUnit.
                int id = Resource.OrganizationalUnit.Create(ou);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
                // Only the new id is returned, as an identifier array.
                return new OrganizationalUnit
                {
                    Id = id.ToIdentifierArray()
                };
            }
        }

        /// <summary>
        /// Builds the ORM condition for one identifier, and a null identifier gives null. Without a
        /// Source, Value must parse as an int: "42" gives op.Id == 42, while "4a" throws
        /// ArgumentException. With a Source, both the external system's name and the external id
        /// must match.
        /// </summary>
        private static Operator IdentifierEquals(OUOID.Operands op, Identifier identifier)
        {
            if (identifier == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(identifier.Source))
            {
                int id;
                if (int.TryParse(identifier.Value, out id) == false)
                {
                    throw new ArgumentException("Invalid internal identifier format.");
                }
                return op.Id == id;
            }
            return  op.OUExternalIdByOid_OUId.ExternalSystem.Name == identifier.Source &
                    op.OUExternalIdByOid_OUId.ExternalId == identifier.Value;
        }

        public OrganizationalUnit[] GetOrganizationalUnitDescendants(OrganizationIdentifier oid, Identifier parent, ViewPeriod period)
        {
            // The default include requests subsidiaries, statistics and effective rights with each
            // unit.
            const string include = "subsidiary|organizationalunitstatistics|organizationaluniteffectiverights";
            return GetOrganizationalUnitDescendantsWithInclude(oid, parent, period, include);
        }

        public OrganizationalUnit[] GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier oid, Identifier parent, ViewPeriod period, string include)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationalUnitService.GetOrganizationalUnitDescendantsWithInclude"))
            {
                if (parent != null)
                {
                    throw new NotImplementedException();
                }
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Setting IncludeDescendants makes the filter's Apply return no condition, so
                    // every unit in the context is read. AddFromString then attaches the related
                    // resources listed in include.
                    QueryContext.ViewFilter.Root.AddNext(
                        Resource.OrganizationalUnit,
                        new ResourceFilter<OrganizationalUnitResourceFilter>(o => o.IncludeDescendants == true)).AddFromString(include);
                    var query = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                    // The results are copied into an array while the batch and the context are
                    // still open.
                    return query.GetResources().ToList().ToArray();
                }
            }
        }

        public OrganizationalUnit[] GetOrganizationalUnits(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period)
        {
            // Paths are separated by '|', and each path names a chain of related resources joined
            // by '/', for example employees reached through resource memberships and employments.
            const string include = 
                             "Subsidiary"
                             + "|ResourceMembership/Employment/Employee"
                             + "|ResourceMembership/Employment/Contract/ContractRule"
                             + "|AdministrationMembership/Employee"
                             + "|EmployeeGroup/Permission"
                             + "|EmployeeGroup/Permission/OrganizationalUnit"
                             + "|Permission/Employee"
                             + "|Permission/EmployeeGroup"
                             + "|Permission/OrganizationalUnit"
                             + "|Terminal/TerminalAppSoftware"
                             + "|Terminal/TerminalOsSoftware"
                             + "|";
            return GetOrganizationalUnitsWithInclude(oid, ouids, period, include);
        }

        /// <summary>
        /// Runs the same per-identifier lookup as GetOrganizationalUnitsWithInclude but adds no
        /// include, so only the units themselves are read.
        /// </summary>
        public OrganizationalUnit[] GetOrganizationalUnitsNoInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationalUnitService.GetOrganizationalUnitsNoInclude"))
            {
                List<OrganizationalUnit> units = new List<OrganizationalUnit>();

                // Each identifier is queried in its own batch, and results are appended in the
                // order of ouids. An empty array gives an empty result, and a null ouids throws
                // when the loop starts.
                foreach (Identifier unit in ouids)
                {
                    var unitId = new OrganizationalUnitIdentifier(unit);
                    {
                        using (QueryContext.Entities.Database.BeginBatch())
                        {
                            ResourceFilter<OrganizationalUnitResourceFilter> filter = null;
                            QueryContext.ViewFilter.Root.AddNext(
                                Resource.OrganizationalUnit,
                                filter ?? (filter = new ResourceFilter<OrganizationalUnitResourceFilter>(
                                    f => GetFilter(f, unitId))));

                            var query = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                            units.AddRange(query.GetResources());
                            // Clearing the view filter means the next identifier's AddNext starts
                            // from an empty root.
                            QueryContext.ViewFilter.Clear();
                        }
                    }
                }
                return units.ToArray();
            }
        }

        public OrganizationalUnit[] GetOrganizationalUnitsWithInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period, string include)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationalUnitService.GetOrganizationalUnitsWithInclude"))
            {
                List<OrganizationalUnit> units = new List<OrganizationalUnit>();

                foreach (Identifier unit in ouids)
                {
                    // The wrapper's Item is what GetFilter converts to an internal id.
                    var unitId = new OrganizationalUnitIdentifier(unit);
                    {
                        using (QueryContext.Entities.Database.BeginBatch())
                        {
                            ResourceFilter<OrganizationalUnitResourceFilter> filter = null;
                            QueryContext.ViewFilter.Root.AddNext(
                                Resource.OrganizationalUnit,
                                filter ?? (filter = new ResourceFilter<OrganizationalUnitResourceFilter>(
                                    f => GetFilter(f, unitId)))).AddFromString(include);

                            var query = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                            units.AddRange(query.GetResources());
                            QueryContext.ViewFilter.Clear();
                        }
                    }
                }
                return units.ToArray();
            }
        }

        /// <summary>
        /// Only the internal id is set, so the filter's Apply takes its internal-id branch.
        /// </summary>
        private static ResourceFilterExpression GetFilter(OrganizationalUnitResourceFilter filter, OrganizationalUnitIdentifier identifier)
        {
            return filter.InternalId == IdentifierTransformations.ToInternalId(identifier.Item);
        }

        public void DeleteOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void UpdateOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, OrganizationalUnit ou, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationalUnitService.UpdateOrganizationalUnit"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                if (ouid != null)
                {
                    // A non-null ouid replaces any id already in ou, so the argument takes
                    // precedence over the body; with a null ouid, ou.Id is used as given.
                    ou.Id = new Identifier[] { ouid };
                }
                Resource.OrganizationalUnit.Update(ou);
                // Commits the query context and then the database, the same order
                // CreateOrganizationalUnit follows.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
