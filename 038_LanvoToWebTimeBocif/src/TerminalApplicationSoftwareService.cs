/*
 * Serves terminal application software records through create, list, update and delete calls on
 * Resource.TerminalAppSoftware. Each call opens a QueryContext for the caller's organization and
 * view period, tagged with an operation name. Write calls also open a database transaction and act
 * on the resource, then commit the QueryContext before the database. The list call uses a batch
 * instead and commits nothing.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalApplicationSoftwareService : LanvoTo.Bocif.BocifService, ITerminalApplicationSoftwareService
    {
        /// <summary>
        /// Passed to the base constructor, so it is the address this service is registered under
        /// with BocifService.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ITerminalApplicationSoftwareService";

        public TerminalApplicationSoftwareService()
            : base(ServiceUri)
        {
        }

        /// <summary>
        /// The service needs no startup work of its own.
        /// </summary>
        protected override void OnStart()
        {
        }

        /// <summary>
        /// If Create throws, neither commit below is reached.
        /// </summary>
        public TimeRSoftware CreateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalApplicationSoftwareService.CreateTerminalApplicationSoftware"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.TerminalAppSoftware.Create(software);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                // Returns the created software so callers get its stored values back.
                return software;
            }
        }

        public TimeRSoftware[] GetTerminalApplicationSoftwares(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, "ITerminalApplicationSoftwareService.GetTerminalApplicationSoftwares"))
            using (var dbBatch = QueryContext.Entities.Database.BeginBatch())
            {
                List<TimeRSoftware> software = null;

                // The resource is added to the view filter's root first so that TryGetQuery can
                // return a query for it.
                QueryContext.ViewFilter.Root.AddNext(Resource.TerminalAppSoftware);

                var query = QueryContext.ViewFilter.TryGetQuery(Resource.TerminalAppSoftware);

                // Results are copied into a list and then into the array that is returned.
                software = new List<TimeRSoftware>(query.GetResources());

                return software.ToArray();
            }
        }

        public void UpdateTerminalApplicationSoftwareByName(OrganizationIdentifier oid, string name, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalApplicationSoftwareService.UpdateTerminalApplicationSoftwareByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                TimeRSoftware nameSoftware = null;

                // A null or empty name leaves nameSoftware null. A name such as "A" becomes new
                // TimeRSoftware("A", null), which Update receives as the first argument alongside
                // the new values.
                if (!string.IsNullOrEmpty(name))
                    nameSoftware = new TimeRSoftware(name, null);

                Resource.TerminalAppSoftware.Update(nameSoftware, software);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITerminalOsSoftwareService.DeleteTerminalApplicationSoftware"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.TerminalAppSoftware.Delete(software);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void UpdateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITerminalApplicationSoftwareService).Name + ".UpdateTerminalApplicationSoftware"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.TerminalAppSoftware.Update(software);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// This array overload uses the same operation name as the single-item update, so the two
        /// are tagged alike in the QueryContext.
        /// </summary>
        public void UpdateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware[] softwares, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITerminalApplicationSoftwareService).Name + ".UpdateTerminalApplicationSoftware"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The whole array goes through one UpdateCollection call inside one transaction
                // and is committed once.
                Resource.TerminalAppSoftware.UpdateCollection(softwares);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteTerminalApplicationSoftwareById(OrganizationIdentifier oid, Identifier softwareId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITerminalApplicationSoftwareService).Name + ".DeleteTerminalApplicationSoftwareById"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Deletion by Identifier goes through the shared ServiceResourceCalls helper
                // rather than through the resource directly.
                ServiceResourceCalls.DeleteByIdentifier(Resource.TerminalAppSoftware, softwareId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteTerminalApplicationSoftwareByName(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITerminalApplicationSoftwareService).Name + ".DeleteTerminalApplicationSoftwareByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Only Name is copied into a fresh object, so the delete is driven by the name
                // alone. A null software throws before anything is deleted or committed.
                Resource.TerminalAppSoftware.Delete(new TimeRSoftware { Name = software.Name });
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
