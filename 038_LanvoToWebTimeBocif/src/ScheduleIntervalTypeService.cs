/*
 * Provides create, read, update and delete operations for schedule interval types, plus an update
 * selected by name and a bulk update of a whole array. Each call opens a query context for the
 * organization and view period, labelled with its operation name. Writes run their resource calls
 * inside one database transaction and then commit the context followed by the database. An
 * exception before that skips both commits while the using blocks still dispose the transaction
 * and the context. Gets runs inside a batch and builds a fresh view filter for each requested
 * identifier.
 */
using System.Collections.Generic;
using System.Linq;

using PRITANEX.Shared.Orm;

using LanvoTo.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ScheduleIntervalTypeService : BocifService, IScheduleIntervalTypeService
    {
        /// <summary>
        /// Passed to the base class by the parameterless constructor to identify this service.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IScheduleIntervalTypeService";

        public ScheduleIntervalTypeService()
            : base(ServiceUri)
        {
        }

        public ScheduleIntervalType Create(OrganizationIdentifier oid, ScheduleIntervalType resource, ViewPeriod period)
        {
            int id;
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.Create"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    id = Resource.ScheduleIntervalType.Create(resource);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();

                    // Only the identifier returned by Create is set; the other fields stay at
                    // their defaults.
                    return new ScheduleIntervalType
                    {
                        Id = id.ToIdentifierArray()
                    };
                }
            }
        }

        public ScheduleIntervalType[] Gets(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.Gets"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Needed only for the null case; with an identifier array the loop's first
                    // Clear discards it, and an empty array loses it to the Clear after the loop,
                    // giving an empty result.
                    QueryContext.ViewFilter.Root.AddNext(Resource.ScheduleIntervalType);
                    List<ScheduleIntervalType> result = null;
                    if (ids == null)
                    {
                        var query = QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleIntervalType);
                        result = new List<ScheduleIntervalType>(query.GetResources());
                    }
                    else
                    {
                        result = new List<ScheduleIntervalType>();
                        // Each identifier is queried on its own after the filter is cleared, so
                        // matches are appended in the order of ids and a duplicate identifier
                        // yields its matches twice.
                        foreach (Identifier id in ids)
                        {
                            QueryContext.ViewFilter.Clear();
                            QueryContext.ViewFilter.Root.AddNext(Resource.ScheduleIntervalType, f => f.Id == id);
                            result.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleIntervalType).GetResources());
                        }
                        QueryContext.ViewFilter.Clear();
                    }
                    return result.ToArray();
                }
            }
        }

        public void Update(OrganizationIdentifier oid, ScheduleIntervalType resource, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.Update"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.ScheduleIntervalType.Update(resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void Delete(OrganizationIdentifier oid, Identifier id, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.Delete"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    var resource = new ScheduleIntervalType { Id = new[] { id } };
                    Resource.ScheduleIntervalType.Delete(resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void UpdateByName(OrganizationIdentifier oid, string name, ScheduleIntervalType resource, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.UpdateByName"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // With a null or empty name the filter stays null and that null is what Update
                    // receives; otherwise the filter holds only Name.
                    ScheduleIntervalType filter = null;

                    if (!string.IsNullOrEmpty(name))
                    {
                        filter = new ScheduleIntervalType { Name = name }; 
                    }
                    
                    Resource.ScheduleIntervalType.Update(filter, resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void UpdateCollection(OrganizationIdentifier oid, ScheduleIntervalType[] resources, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalTypeService.UpdateCollection"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // Every item first goes through CreateOrUpdate one at a time, then the whole
                    // array goes to UpdateCollection, all inside the same transaction. A null
                    // array throws at the foreach before any write; an empty array skips the loop
                    // but still calls UpdateCollection and commits.
                    foreach(var item in resources)
                    {
                        Resource.ScheduleIntervalType.CreateOrUpdate(item);
                    }
                    
                    Resource.ScheduleIntervalType.UpdateCollection(resources);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
