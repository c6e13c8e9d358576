/*
 * Provides create, read, update and delete operations for subsidiaries, each running inside a
 * query context bound to an organization and view period. Writes open a database transaction, pass
 * the subsidiary to Resource.Subsidiary, and then commit the query context followed by the
 * database. The read opens a batch, puts the subsidiary resource under the view filter root, and
 * returns what that resource's query yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class SubsidiaryService : BocifService, ISubsidiaryService
    {
        /// <summary>
        /// Passed to the base constructor as this service's address, and kept static so other code
        /// can read the same value without an instance.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ISubsidiaryService";

        public SubsidiaryService()
            : base(ServiceUri)
        {
        }

        public Subsidiary CreateSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISubsidiaryService.CreateSubsidiary"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // Create hands back the new record's integer id, and that id is all the caller
                    // receives: the returned Subsidiary carries only it, converted with
                    // ToIdentifierArray.
                    int id = Resource.Subsidiary.Create(subsidiary);

                    // The context commit runs before the database commit. If Create throws,
                    // neither commit is reached.
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();

                    return new Subsidiary { Id = id.ToIdentifierArray() };
                }
            }
        }

        public Subsidiary[] GetSubsidiaries(OrganizationIdentifier oid, Identifier[] subsidiaryIds, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISubsidiaryService.GetSubsidiaries"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // TryGetQuery below looks up the query for the resource this line registers
                    // under the root.
                    QueryContext.ViewFilter.Root.AddNext(Resource.Subsidiary);

                    List<Subsidiary> subsidiaries = null;

                    if (subsidiaryIds == null)
                    {
                        EntityHandler<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>.EntityQuery query =
                            QueryContext.ViewFilter.TryGetQuery(Resource.Subsidiary);

                        // With no ids, every subsidiary the query yields is copied into a list and
                        // then returned as an array.
                        subsidiaries = new List<Subsidiary>(query.GetResources());
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }

                    return subsidiaries.ToArray();
                }
            }
        }

        public void UpdateSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISubsidiaryService.UpdateSubsidiary"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // The same commit order as CreateSubsidiary applies here: context first, then
                    // database, and both run only if Update returns normally.
                    Resource.Subsidiary.Update(subsidiary);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void DeleteSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiaryId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISubsidiaryService.DeleteSubsidiary"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.Subsidiary.Delete(subsidiaryId);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
