using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using PRITANEX.License;
using PRITANEX.Localization;
using PRITANEX.Logger;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using LanvoTo.Transformations;
using System.Windows.Forms;
using System.Data.Linq;


namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Class that implements server-side planned schedule service methods.
    /// </summary>
    public class PlannedScheduleService : BocifService, IPlannedScheduleService
    {
        /// <summary>
        /// Short class name and service uri.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IPlannedScheduleService";

        /// <summary>
        /// Constructor
        /// Creates a ServiceUri.
        /// </summary>
        public PlannedScheduleService()
            : base(ServiceUri)
        {
        }

        /// <summary>
        /// Creates a planned schedule.
        /// </summary>
        /// <param name="oid">The organization id.</param>
        /// <param name="plannedSchedule">An SOA PlannedSchedule object to be converted into a server entity object and be inserted into the db.</param>
        /// <param name="period">The viewperiod.</param>
        /// <returns>A new PlannedSchedule.</returns>
        public PlannedSchedule CreatePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period)
        {
            // Transaction opened explicitly on the data context; the query context owns none, so
            // QueryContext.Commit does not commit it.
            using (QueryContext.Create(this, oid, period, "IPlannedScheduleService.CreatePlannedSchedule"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The returned id is wrapped in a fresh schedule holding only that identifier.
                int id = Resource.PlannedSchedule.Create(plannedSchedule);

                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
                return new PlannedSchedule() { Id = id.ToIdentifierArray() };
            }
        }

        public PlannedSchedule[] GetPlannedSchedulesWithInclude(OrganizationIdentifier oid, Identifier[] plannedScheduleIds, string include, ViewPeriod period)
        {
           // Delegates to GetPlannedSchedules, which creates its own context.
           return GetPlannedSchedules(oid, plannedScheduleIds, period);
        }

        /// <summary>
        /// Gets an array of customized planned  schedule exceptions.
        /// </summary>
        /// <param name="oid">The organization id</param>
        /// <param name="plannedScheduleIds">An array of identifiers to the resources to be get.</param>
        /// <param name="period">The view period to get the data within.</param>
        /// <returns>An array of PlannedSchedule objects.</returns>
        public PlannedSchedule[] GetPlannedSchedules(OrganizationIdentifier oid, Identifier[] plannedScheduleIds, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPlannedScheduleService.GetPlannedSchedules"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // A null id array returns all planned schedules together with their details.
                if (plannedScheduleIds == null)
                {
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.PlannedSchedule)
                        .AddNext(Resource.PlannedScheduleDetails);

                    return QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule).GetResourceArray();
                }
                else
                {
                    List<PlannedSchedule> foundSchedule = new List<PlannedSchedule>();

                    foreach (Identifier id in plannedScheduleIds)
                    {
                        // As in the null case, the details step follows the schedule filter.
                        QueryContext.ViewFilter.Root.AddNext(Resource.PlannedSchedule, f => f.Id == (object)id.ToInternalId())
                            .AddNext(Resource.PlannedScheduleDetails);

                        foundSchedule.AddRange(QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule).GetResources());
                    }

                    return foundSchedule.ToArray();
                }
            }
        }

        /// <summary>
        /// Creates or updates the planned schedule.
        /// </summary>
        /// <param name="oid">The organization id</param>
        /// <param name="plannedSchedule">The planned schedule data to be inserted/updated in the repository.</param>
        /// <param name="period">The view period.</param>
        public void UpdatePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPlannedScheduleService.UpdatePlannedSchedule"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {

                // Creates the schedule when it is absent and updates it otherwise, inside one
                // transaction.
                Resource.PlannedSchedule.CreateOrUpdate(plannedSchedule);

                // Pre-commit actions run first; the database commit follows on the next line.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// Deletes the specified planned schedule.
        /// </summary>
        /// <param name="oid">The organization id</param>
        /// <param name="plannedSchedule">The planned schedule to delete.</param>
        /// <param name="period">The view period.</param>
        public void DeletePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPlannedScheduleService.DeletePlannedSchedule"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                    // The delete is committed only if both commits below complete without
                    // throwing.
                    Resource.PlannedSchedule.Delete(plannedSchedule);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
            }
        }
    }
}
