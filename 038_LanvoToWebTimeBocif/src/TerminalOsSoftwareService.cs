/*
 * Provides operations on terminal operating-system software records, each run inside a query
 * context bound to an organization and view period. Writes follow one pattern: open a database
 * transaction, pass a TimeRSoftware to Resource.TerminalOsSoftware, then commit the query context
 * and the database in that order. The read puts the software resource under the view filter root
 * and returns every item its query yields. The object-typed create overload gives callers without
 * the concrete type a way to reach the typed one.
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
    public class TerminalOsSoftwareService : BocifService, ITerminalOsSoftwareService
    {
        /// <summary>
        /// Passed to the base constructor as this service's address, and readable without an
        /// instance.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ITerminalOsSoftwareService";

        public TerminalOsSoftwareService()
            : base(ServiceUri)
        {
        }

        protected override void OnStart()
        {
        }

        public object CreateTerminalOsSoftware(OrganizationIdentifier oid, object software, ViewPeriod period)
        {
            // The cast throws InvalidCastException for any non-null argument that is not a
            // TimeRSoftware. A null passes through to the typed overload unchanged.
            return CreateTerminalOsSoftware(oid, (TimeRSoftware)software, period);
        }

        public TimeRSoftware CreateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalOsSoftwareService.CreateTerminalOsSoftware"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.TerminalOsSoftware.Create(software);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();

                    return new TimeRSoftware();
                }
            }
        }

        public TimeRSoftware[] GetTerminalOsSoftwares(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, "ITerminalOsSoftwareService.GetTerminalOsSoftwares"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    QueryContext.ViewFilter.Root.AddNext(Resource.TerminalOsSoftware);

                    List<TimeRSoftware> softwares = null;

                    // TryGetQuery looks up the query for the resource registered under the root
                    // two lines above, and everything it yields is returned, with no filtering by
                    // id or name.
                    var query = QueryContext.ViewFilter.TryGetQuery(Resource.TerminalOsSoftware);
                    softwares = new List<TimeRSoftware>(query.GetResources());

                    return softwares.ToArray();
                }
            }
        }

        public void UpdateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void UpdateTerminalOsSoftwareByName(OrganizationIdentifier oid, string name, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalOsSoftwareService.UpdateTerminalOsSoftwareByName"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    TimeRSoftware softwareKey = null;

                    // A null or empty name leaves the key null, so Update gets no name key.
                    // Otherwise the key is a TimeRSoftware built from the name, with null as its
                    // second argument. For example, name "A" yields new TimeRSoftware("A", null).
                    if (!String.IsNullOrEmpty(name))
                        softwareKey = new TimeRSoftware(name, null);

                    // Update receives the name key and the caller's software object as two
                    // separate arguments. The commits below run only if Update returns normally.
                    Resource.TerminalOsSoftware.Update(softwareKey, software);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void UpdateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware[] softwares, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void DeleteTerminalOsSoftwareById(OrganizationIdentifier oid, Identifier softwareId, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void DeleteTerminalOsSoftwareByName(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void DeleteTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalOsSoftwareService.DeleteTerminalOsSoftware"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // The caller's whole software object is handed to Delete, and then both
                    // commits run in the same order as the create path.
                    Resource.TerminalOsSoftware.Delete(software);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
