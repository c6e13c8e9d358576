/*
 * Manages rights groups. It can create a group and return its new id, read groups together with
 * their permissions, and update a group by name, by itself or as a whole collection. It can delete
 * a group as an object, by id or by name. Each method opens a context named after the interface
 * and method. Writes use a transaction that commits the context and then the database, while reads
 * use a batch.
 */
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class RightsGroupService : BocifService, IRightsGroupService
    {
        /// <summary>
        /// Passed to the base constructor to identify this service.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IRightsGroupService";

        public RightsGroupService()
            : base(RightsGroupService.ServiceUri)
        {
        }

        /// <summary>
        /// Empty override: this class adds no start-up work of its own.
        /// </summary>
        protected override void OnStart()
        {
        }

        #region IRightsGroupService members

        /// <summary>
        /// Returns a new RightsGroup that carries only the int id from Create, turned into an
        /// identifier array, and only after both commits succeed.
        /// </summary>
        public RightsGroup CreateRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period,
                        typeof(IRightsGroupService).Name + "." + "CreateRightsGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                int Id = Resource.RightsGroup.Create(rightsGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                return new RightsGroup { Id = LanvoTo.Transformations.IdentifierTransformations.ToIdentifierArray(Id)};
            }
        }

        /// <summary>
        /// A null id makes GetRightsGroupsById return every group.
        /// </summary>
        public RightsGroup[] GetRightsGroups(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            return GetRightsGroupsById(oid, null, viewPeriod);
        }

        /// <summary>
        /// Both paths log the operation as "GetRightsGroups". object.ReferenceEquals keeps any
        /// overloaded == on Identifier out of the null test.
        /// </summary>
        public RightsGroup[] GetRightsGroupsById(OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, typeof(IRightsGroupService).Name + "." + "GetRightsGroups"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                if (object.ReferenceEquals(rightsGroupId, null))
                {
                    // Every rights group, with a Permission node under it.
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.RightsGroup)
                        .AddNext(Resource.Permission);
                }
                else
                {
                    // Only the group whose id matches the internal form of rightsGroupId.
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.RightsGroup, f => f.Id == rightsGroupId.ToInternalId())
                        .AddNext(Resource.Permission);
                }

                // Results are read from the RightsGroup node, and the Permission node hangs
                // beneath it.
                var query = QueryContext.ViewFilter.TryGetQuery(Resource.RightsGroup);
                List<RightsGroup> items = new List<RightsGroup>(query.GetResources());
                return items.ToArray();
            }
        }

        /// <summary>
        /// A null or empty name leaves name_rg null; otherwise it holds only the name, e.g.
        /// "Admins" gives { Name = "Admins" }. It is passed as the first argument to Update along
        /// with the new data.
        /// </summary>
        public void UpdateRightsGroupByName(OrganizationIdentifier oid, string name, RightsGroup rightsGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period,
                typeof(IRightsGroupService).Name + "." + "UpdateRightsGroupByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                RightsGroup name_rg = null;
                if (!string.IsNullOrEmpty(name))
                {
                    name_rg = new RightsGroup { Name = name };
                }
                Resource.RightsGroup.Update(name_rg, rightsGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// Deletes using the whole group object given.
        /// </summary>
        public void DeleteRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period,
                typeof(IRightsGroupService).Name + "." + "DeleteRightsGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.RightsGroup.Delete(rightsGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
        #endregion

        /// <summary>
        /// Uses the one-argument Update overload, so no name is given separately.
        /// </summary>
        public void UpdateRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IRightsGroupService).Name + ".UpdateRightsGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.RightsGroup.Update(rightsGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// The whole collection is handled inside one transaction and committed once.
        /// </summary>
        public void UpdateRightsGroups(OrganizationIdentifier oid, RightsGroup[] rightsGroups, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IRightsGroupService).Name + ".UpdateRightsGroups"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The given groups replace the stored ones: matching groups are updated, new ones created, the others deleted.
                Resource.RightsGroup.UpdateCollection(rightsGroups);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// Deletes by identifier through the shared ServiceResourceCalls helper.
        /// </summary>
        public void DeleteRightsGroupById(OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IRightsGroupService).Name + ".DeleteRightsGroupById"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                ServiceResourceCalls.DeleteByIdentifier(Resource.RightsGroup, rightsGroupId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// A null rightsGroup throws NullReferenceException when its Name is read.
        /// </summary>
        public void DeleteRightsGroupByName(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IRightsGroupService).Name + ".DeleteRightsGroupByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The group is found by its name alone.
                Resource.RightsGroup.Delete(new RightsGroup { Name = rightsGroup.Name });
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
