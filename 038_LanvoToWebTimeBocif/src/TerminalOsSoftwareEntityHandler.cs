/*
 * Maps terminal OS version entities to software resources with a name and an image, and matches
 * existing entities by comparing their version value to the resource name. The global
 * settings-serialization right guards creation, deletion and any update that changes a field.
 * Creation also raises a resource-created notification carrying the new entity's id. Queries cover
 * the OS versions of one organizational unit's terminals, or of one terminal serial number, or
 * every version.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Payroll;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalOsSoftwareEntityHandler : ManagedEntityHandler<TerminalOSVer, TimeRSoftware, NameResourceFilter>
    {
        public TerminalOsSoftwareEntityHandler()
        {
            // A null or empty name skips the lookup and yields no entity.
            Loader = new EntityLoader
            {
                LoadByOther = r => string.IsNullOrEmpty(r.Name) ? null :
                    QueryContext.Entities.TerminalOSVer.LoadSingleOrNull(e => e.TerminalOSVerValue == r.Name)
            };
        }

        /// <summary>
        /// The name is the only cache key, and it is emitted only when present.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(TimeRSoftware software)
        {
            if (!string.IsNullOrEmpty(software.Name))
            {
                yield return CacheKey("Name", software.Name);
            }
        }

        /// <summary>
        /// Authorization comes first, then name validation, then creation.
        /// </summary>
        protected override TerminalOSVer CreateEntity(TimeRSoftware software)
        {
            Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);

            if (string.IsNullOrEmpty(software.Name))
            {
                throw ValueMissingException.ForResource<TimeRSoftware>("Name");
            }

            // Create
            var tA = QueryContext.Entities.TerminalOSVer.New();
            tA.TerminalOSVerValue = software.Name;
            tA.Prg = software.Image;
            tA.Save();

            // Id.Value is read after Save, and the notification reports that id for this handler.
            Notify.ResourceCreated(this, tA.Id.Value);

            return tA;
        }

        /// <summary>
        /// Null fields in the resource are skipped, so a partial resource updates only what it
        /// carries.
        /// </summary>
        protected override void UpdateEntity(TimeRSoftware resource, TerminalOSVer entity)
        {
            if (resource.Name != null && resource.Name != entity.TerminalOSVerValue)
            {
                entity.TerminalOSVerValue = resource.Name;
            }
            if (resource.Image != null)
            {
                entity.Prg = resource.Image;
            }

            // Unchanged entities save without requiring the right; any changed field triggers the
            // check.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);
            }

            entity.Save();
        }

        protected override void DeleteEntity(TimeRSoftware resourceToDelete, TerminalOSVer entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.SerializeSettings);
            entityToDelete.Delete();
        }

        public override EntityQuery GetQuery()
        {
            var query = new TerminalOsSoftwareEntityQuery();
            // The organizational unit is checked first, so the serial number is used only when no
            // unit is given. A terminal matches through either its primary or its secondary OS
            // version.
            if (ResourceContext.OrganizationalUnitId != null)
            {
                // NOTE: On server -> Clients, only the given terminal software

                query.Query = QueryContext.Entities.TerminalOSVer.Load(o =>
                    o.TerminalOrNullByPrimaryOSVerId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value
                    | o.TerminalOrNullBySecondaryOSVerId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value);
            }
            else if (ResourceContext.TerminalSerialNo != null)
            {
                // NOTE: On terminal -> Server, only the given terminal software
                query.Query = QueryContext.Entities.TerminalOSVer.Load(o =>
                    o.TerminalOrNullByPrimaryOSVerId.SerialNo == ResourceContext.TerminalSerialNo.Value
                    | o.TerminalOrNullBySecondaryOSVerId.SerialNo == ResourceContext.TerminalSerialNo.Value);
            }
            else
            {
                // NOTE: On certificate administration - All software.
                query.Query = QueryContext.Entities.TerminalOSVer.Load();
            }

            return query;
        }

        /// <summary>
        /// Each loaded OS version is paired with a fresh resource holding its value and Prg; the
        /// projection runs lazily, when enumerated.
        /// </summary>
        public class TerminalOsSoftwareEntityQuery : EntityQuery
        {
            public IEnumerable<TerminalOSVer> Query { get; set; }

            protected override IEnumerable<KeyValuePair<TerminalOSVer, TimeRSoftware>> GetResultsInternal()
            {
                return Query.Select(t => new KeyValuePair<TerminalOSVer, TimeRSoftware>(t, new TimeRSoftware
                {
                    Name = t.TerminalOSVerValue,
                    Image = t.Prg
                }));
            }
        }
    }
}
