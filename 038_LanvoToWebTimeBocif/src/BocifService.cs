/*
 * Generic per-resource service: each instance is bound to one resource name and serves get, list,
 * per-resource grouping, create, update and delete. Every operation opens a query context for the
 * organization and view period and adds the named resource under the view-filter root. It applies
 * an identifier filter and include paths as needed, makes that filter current, then builds the
 * query or calls the entity handler and commits the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class BocifService<T> : BocifService, IBocifService<T> where T : class
    {
        private string resourceName;

        /// <summary>
        /// The service URI is derived from the name, so "Employee" gives a URI ending in
        /// "Services/IEmployeeService".
        /// </summary>
        public BocifService(string resourceName)
            : base("LanvoTo.zalnebex.se/Bocif/Services/I" + resourceName + "Service") 
        {
            this.resourceName = resourceName;
        }
 
        public T Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include)
        {
            using (QueryContext.CreateWithBatch(this, organization, viewPeriod, new Dictionary<string, string>()))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                // The identifier filter is applied before include paths are added and before the
                // filter becomes current and the query is built.
                viewFilter.EntityHandler.ApplyFilter(identifier);
                viewFilter.AddFromString(include);

                QueryContext.ViewFilter.Current = viewFilter;
                var query = viewFilter.EntityHandler.GetQuery();
                
                QueryContext.Commit();
                // Only the first result is returned, cast to T.
                return (T)query.GetResults().FirstOrNull();
            }
        }

        public T[] GetAll(OrganizationIdentifier organization, ViewPeriod viewPeriod, string include)
        {
            using (QueryContext.CreateWithBatch(this, organization, viewPeriod, new Dictionary<string, string>()))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                viewFilter.AddFromString(include);
                QueryContext.ViewFilter.Current = viewFilter;

                var query = viewFilter.EntityHandler.GetQuery();
                QueryContext.Commit();
                // The result array is cast directly to T[], which throws InvalidCastException if
                // the runtime array type is not compatible.
                return (T[])query.GetResults();
            }
        }
  
        public Dictionary<Identifier, T[]> GetPerResource(OrganizationIdentifier organization, Identifier[] resourceIds, ViewPeriod viewPeriod, bool serviceAuthorization, Dictionary<string, string> parameters, string include)
        {
            using (QueryContext.Create(this, organization, viewPeriod, "IBocifService.GetPerResource", serviceAuthorization, parameters))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);

                // Unlike Get and GetAll, include is parsed here only when it is non-empty.
                if (!string.IsNullOrEmpty(include))
                {
                    viewFilter.AddFromString(include);
                }

                // A single id is filtered in the query, giving a dictionary with one entry keyed
                // by that same identifier.
                if (resourceIds.Length == 1)
                {
                    Dictionary<Identifier, T[]> resources = new Dictionary<Identifier, T[]>();

                    viewFilter.EntityHandler.ApplyFilter(resourceIds[0].ToString());

                    QueryContext.ViewFilter.Current = viewFilter;
                    var query = viewFilter.EntityHandler.GetQuery();
                    QueryContext.Commit();
                    resources.Add(resourceIds[0], (T[])query.GetResults());

                    return resources;        
                }
                else
                {
                    // Several ids, or none, load the resource without an id filter, and grouping
                    // happens afterwards in memory.
                    QueryContext.ViewFilter.Current = viewFilter;
                    var query = viewFilter.EntityHandler.GetQuery();
                    QueryContext.Commit();
                    var results = query.GetResults();

                    if (results is ActivityProgress[])
                    {
                        // Keys are the requested ids parsed as integers; a duplicated id makes
                        // ToDictionary throw, and a non-numeric id value makes Convert.ToInt32
                        // throw.
                        var idPerlist = resourceIds.ToDictionary(o => Convert.ToInt32(o.Value), o => new List<ActivityProgress>());

                        foreach (ActivityProgress activityprogress in results)
                        {
                            var id = activityprogress.ResourceMembership.Id.ToInternalId().Value;

                            // Results are bucketed by their membership's internal id. For example,
                            // requested ids 3 and 7 with memberships 7, 9 and 3 give lists for 3
                            // and 7, and the entry with 9 is dropped. A requested id with no match
                            // keeps an empty list.
                            if (idPerlist.ContainsKey(id))
                            {
                                idPerlist[id].Add(activityprogress);
                            } 
                        }

                        // convert to arrays
                        return idPerlist.ToDictionary(o => new Identifier(null, o.Key.ToString()), o => o.Value.ToArray() as T[]);
                    }
                    else
                    {
                        // In the multi-id case, any result type other than an ActivityProgress
                        // array is rejected.
                        throw new NotSupportedException("Type" + typeof(T) + "not supported");
                    }
                }
            }
        }

        public void Create(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod)
        {
            // Writing operations use a transaction-backed context and commit it at the end of the
            // block.
            using (QueryContext.CreateWithTransaction(this, organization, viewPeriod))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                viewFilter.EntityHandler.Create(item);
                QueryContext.Commit();
            }
        }

        public void CreateactivityProgress(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod) 
        {
            using (QueryContext.CreateWithTransaction(this, organization, viewPeriod))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                viewFilter.EntityHandler.CreateActivity(item);
                QueryContext.Commit();
            }
        }

        public void Update(OrganizationIdentifier organization, T item, string identifier, ViewPeriod viewPeriod)
        {
            using (QueryContext.CreateWithTransaction(this, organization, viewPeriod))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                viewFilter.EntityHandler.CreateOrUpdate(item);
                QueryContext.Commit();
            }
        }
  
        public void Delete(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod)
        {
            using (QueryContext.CreateWithTransaction(this, organization, viewPeriod))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddResourceName(resourceName);
                viewFilter.EntityHandler.ApplyFilter(identifier);
                QueryContext.ViewFilter.Current = viewFilter;
                // Deletes whatever the identifier filter selects, after that filter is made
                // current.
                viewFilter.EntityHandler.DeleteCollection();
                QueryContext.Commit();
            }
        }
    }
}
