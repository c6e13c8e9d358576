/*
 * Provides create, read, update and delete operations for schedule interval categories, plus an
 * update that selects its targets by name. Every call opens a query context for the organization
 * and view period under its own operation label. Writes wrap the resource call in a database
 * transaction and commit the context and then the database, while Gets runs inside a batch
 * instead. If the resource call throws, the commits are skipped and the using blocks still dispose
 * the transaction and the context.
 */
using System.Collections.Generic;

using LanvoTo.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ScheduleIntervalCategoryService : BocifService, IScheduleIntervalCategoryService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IScheduleIntervalCategoryService";

        public ScheduleIntervalCategoryService()
            : base(ServiceUri)
        {
        }

        public ScheduleIntervalCategory Create(OrganizationIdentifier oid, ScheduleIntervalCategory resource, ViewPeriod period)
        {
            int id;
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalCategoryService.Create"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    id = Resource.ScheduleIntervalCategory.Create(resource);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();

                    // The returned category holds only the new identifier converted to an
                    // identifier array; its other fields stay at their defaults.
                    return new ScheduleIntervalCategory
                    {
                        Id = id.ToIdentifierArray()
                    };
                }
            }
        }

        public ScheduleIntervalCategory[] Gets(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalCategoryService.Gets"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // This root node is used only when ids is null; in the other branch the first
                    // Clear inside the loop removes it, and for an empty array the Clear after the
                    // loop does.
                    QueryContext.ViewFilter.Root.AddNext(Resource.ScheduleIntervalCategory);
                    List<ScheduleIntervalCategory> result = null;
                    if (ids == null)
                    {
                        var query = QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleIntervalCategory);
                        result = new List<ScheduleIntervalCategory>(query.GetResources());
                    }
                    else
                    {
                        result = new List<ScheduleIntervalCategory>();
                        // One filtered query runs per identifier, so results are appended in the
                        // order of ids; an identifier with no match adds nothing, and a repeated
                        // one adds its matches again.
                        foreach (Identifier id in ids)
                        {
                            QueryContext.ViewFilter.Clear();
                            QueryContext.ViewFilter.Root.AddNext(Resource.ScheduleIntervalCategory, f => f.Id == id);
                            result.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleIntervalCategory).GetResources());
                        }
                        // Leaves the filter empty so the last identifier's condition does not stay
                        // on the context.
                        QueryContext.ViewFilter.Clear();
                    }
                    return result.ToArray();
                }
            }
        }

        public void Update(OrganizationIdentifier oid, ScheduleIntervalCategory resource, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalCategoryService.Update"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.ScheduleIntervalCategory.Update(resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void Delete(OrganizationIdentifier oid, Identifier id, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalCategoryService.Delete"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // A stub carrying only the identifier, passed to Delete to name the category
                    // to remove.
                    var resource = new ScheduleIntervalCategory { Id = new[] { id } };
                    Resource.ScheduleIntervalCategory.Delete(resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void UpdateByName(OrganizationIdentifier oid, string name, ScheduleIntervalCategory resource, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IScheduleIntervalCategoryService.UpdateByName"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // A null or empty name leaves the filter null rather than building one that
                    // matches an empty Name, and Update receives that null filter alongside the
                    // new values in resource.
                    ScheduleIntervalCategory filter = null;

                    if (!string.IsNullOrEmpty(name))
                    {
                        filter = new ScheduleIntervalCategory { Name = name }; 
                    }
                    
                    Resource.ScheduleIntervalCategory.Update(filter, resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
