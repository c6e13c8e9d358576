/*
 * Serves named periods through a Bocif service; every operation opens a query context for the
 * organization and view period, tagged with the operation's name. Reads run inside a database
 * batch: they add the named-period resource to the view filter's root, optionally filtered by id
 * or name, then fetch the matching query and materialize its resources. Writes run inside a
 * database transaction: they call the named-period resource's create or update, then commit both
 * the query context and the database. Deleting is an update that flags the period as deleted.
 */
using System;
using LanvoTo.Bocif;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class NamedPeriodService : BocifService, INamedPeriodService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/INamedPeriodService";

        public NamedPeriodService()
            : base(ServiceUri)
        {
        }

        protected override void OnStart()
        {
        }

        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period)
        {
            // The batch is opened on the database reached through the context created just above,
            // so it is nested inside that context and disposed before it.
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.GetNamedPeriods"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // Adding the resource with no filter leaves the query unrestricted, so every named
                // period visible in the context is returned.
                QueryContext.ViewFilter.Root.AddNext(Resource.NamedPeriod);
                EntityHandler<NamedDateSet, NamedPeriod, NameIdResourceFilter>.EntityQuery query = QueryContext.ViewFilter.TryGetQuery(Resource.NamedPeriod);
                // When no query is found, the method returns null rather than an empty array, so
                // callers must handle both results.
                if (query != null)
                    return query.GetResourceArray();
                return null;
            }
        }

        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period)
        {
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.GetNamedPeriod"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // Only identifiers without a Source get past this check, so the filter below
                // always converts the value as an internal id.
                if (!string.IsNullOrEmpty(identifier.Source))
                {
                    // Legacy external ids are currently unsupported.
                    throw new NotImplementedException();
                }
                // FirstOrNull returns null when nothing matches, and the first result when several
                // do.
                QueryContext.ViewFilter.Root.AddNext(
                    Resource.NamedPeriod,
                    new ResourceFilter<NameIdResourceFilter>(f => f.Id == IdentifierTransformations.ToInternalId(identifier)));
                EntityHandler<NamedDateSet, NamedPeriod, NameIdResourceFilter>.EntityQuery query = QueryContext.ViewFilter.TryGetQuery(Resource.NamedPeriod);
                if (query != null)
                    return query.GetResourceArray().FirstOrNull();
                return null;
            }
        }

        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period)
        {
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.GetNamedPeriodByName"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // The check runs after the context and batch are opened, so both are disposed by
                // their using blocks when the exception leaves.
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException();
                }
                // The filter compares the stored name with the exact string given, not a pattern.
                var nameId = new ResourceStringIdentifier { Value = name };
                QueryContext.ViewFilter.Root.AddNext(
                    Resource.NamedPeriod,
                    new ResourceFilter<NameIdResourceFilter>(f => f.Name == nameId.Value));
                EntityHandler<NamedDateSet, NamedPeriod, NameIdResourceFilter>.EntityQuery query = QueryContext.ViewFilter.TryGetQuery(Resource.NamedPeriod);
                if (query != null)
                    return query.GetResourceArray().FirstOrNull();
                return null;
            }
        }

        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period)
        {
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.CreateNamedPeriod"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Create returns the new integer id; the response carries only that id, converted
                // to an identifier array, and none of the caller's other fields.
                int newId = Resource.NamedPeriod.Create(namedPeriod);
                QueryContext.Entities.Database.Commit();
                QueryContext.Commit();
                return new NamedPeriod
                {
                    Id = IdentifierTransformations.ToIdentifierArray(newId)
                };
            }
        }

        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period)
        {
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.CreateNamedPeriods"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // All periods are created under one transaction with a single commit, and no new
                // ids are reported back.
                Resource.NamedPeriod.CreateCollection(namedPeriods);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period)
        {
            using (var lifetime = QueryContext.Create(this, oid, period, "INamedPeriodService.UpdateNamedPeriod"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.NamedPeriod.Update(namedPeriod);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "INamedPeriodService.DeleteNamedPeriod"))
            using (var dbLifetime = QueryContext.Entities.Database.BeginTransaction())
            {
                // The stub carries only the identifier and the deleted flag, and
                // IsDeletedSpecified marks that flag as present, so the deletion is expressed as
                // an update that sets IsDeleted on the period with this identifier.
                var np = new NamedPeriod()
                {
                    Id = new Identifier[] { identifier },
                    IsDeletedSpecified = true,
                    IsDeleted = true
                };
                Resource.NamedPeriod.Update(np);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
