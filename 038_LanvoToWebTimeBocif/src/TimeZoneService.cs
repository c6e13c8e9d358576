/*
 * Serves terminal time zone records through create, list, update and delete calls on
 * Resource.TerminalTimeZone. Each call opens a QueryContext for the organization and view period,
 * named after the operation. Writes run inside a database transaction and commit the QueryContext
 * before the database. GetTimeZones runs in a batch and commits nothing.
 */
using LanvoTo.Entities;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.IO;

namespace LanvoTo.WebTime.Bocif
{
    public class TimeZoneService : LanvoTo.Bocif.BocifService, ITimeZone
    {
        /// <summary>
        /// Passed to the base constructor, so it is the address this service is registered under
        /// with BocifService.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ITimeZoneService";

        public TimeZoneService()
            : base(ServiceUri)
        {
        }

        protected override void OnStart()
        {
        }

        public TimeRTimeZone CreateTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITimeZone.CreateTimeZone"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // If Create throws, neither commit below is reached.
                Resource.TerminalTimeZone.Create(timeZone);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                // The caller gets back a new object holding only the input's Name, not the other
                // values of the stored record.
                var newTimeZone = new TimeRTimeZone
                {
                    Name = timeZone.Name,
                };

                return newTimeZone;
            }
        }

        public void UpdateTimeZoneByName(OrganizationIdentifier oid, string name, TimeRTimeZone timeZone, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITimeZone.UpdateTimeZoneByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                TimeRTimeZone nameTimeZone = null;

                // A null or empty name leaves nameTimeZone null. Otherwise a TimeRTimeZone built
                // from just the name is handed to Update together with the new values.
                if (!string.IsNullOrEmpty(name))
                    nameTimeZone = new TimeRTimeZone(name, null);

                Resource.TerminalTimeZone.Update(nameTimeZone, timeZone);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void UpdateTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITimeZone.UpdateTimeZone"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {

                Resource.TerminalTimeZone.Update(timeZone);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ITimeZone.DeleteTimeZone"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.TerminalTimeZone.Delete(timeZone);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public TimeRTimeZone[] GetTimeZones(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, typeof(ITimeZone).Name + ".GetTimeZones"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // Both arguments after the resource are passed as null, and the resulting array is
                // returned while the batch is still open.
                return ServiceResourceCalls.GetByIdentifiers<TimeRTimeZone>(Resource.TerminalTimeZone, null, null);
            }
        }

        public void UpdateTimeZones(OrganizationIdentifier oid, TimeRTimeZone[] timeZones, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITimeZone).Name + ".UpdateTimeZones"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The whole array is applied with one UpdateCollection call and committed once.
                Resource.TerminalTimeZone.UpdateCollection(timeZones);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteTimeZoneById(OrganizationIdentifier oid, Identifier timeZonId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(ITimeZone).Name + ".DeleteTimeZoneById"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Deletion by Identifier goes through the shared ServiceResourceCalls helper
                // rather than calling Delete on the resource.
                ServiceResourceCalls.DeleteByIdentifier(Resource.TerminalTimeZone, timeZonId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
