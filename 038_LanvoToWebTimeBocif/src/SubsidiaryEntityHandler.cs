/*
 * Maps Company entities to and from Subsidiary resources for a managed entity handler. The
 * constructor wires up delegates that load companies by id, external id or name, and that read,
 * load, delete and create a company's external identifiers. Create, update and delete each check a
 * global right, save or delete the company, store its id in the filter and raise a notification.
 * Create and update then pass the resource's employments to the employment collection. GetQuery
 * returns an empty query without the read right; otherwise it loads companies, narrowed to the
 * filter id when one is set, and SubsidiaryQuery turns each into a Subsidiary as it is enumerated.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class SubsidiaryEntityHandler : ManagedEntityHandler<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>
    {
        /// <summary>
        /// Shared by the loader delegates so that each loaded company comes with its optional
        /// external-id record and that record's external system.
        /// </summary>
        private Include<LanvoTo.Entities.Company.Operands> include = 
            new Include<LanvoTo.Entities.Company.Operands>(i => i.CompanyExternalIdOrNullByCompany & i.CompanyExternalIdOrNullByCompany.ExternalSystemOrNull);

        public SubsidiaryEntityHandler()
        {
            Loader = new EntityLoader
                {
                    LoadById = id => QueryContext.Entities.Company.Load(o => o.Id == id, include).FirstOrNull(),
                    LoadByExternalId = ids => QueryContext.Entities.Company.Load(o => o.CompanyExternalIdOrNullByCompany.ExternalIdentifierIn(ids), include),
                    LoadByOther = resource => string.IsNullOrEmpty(resource.Name) ? null : QueryContext.Entities.Company.Load(o => o.Name == resource.Name, include).FirstOrNull(),
                };

            GetIdentifiers = resource => resource.Id;

            ExternalIdentifiers = new ExternalIdentifierHandler
            {
                Current = entity => entity.CompanyExternalIdByCompany.Select(e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),
                Load = (id, system) => QueryContext.Entities.CompanyExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
                Delete = (entity, system) => QueryContext.Entities.CompanyExternalId.Delete(o => o.CompanyId == entity.Id.Value & o.ExternalSystemId == system),
                Create = (entity, id, system) =>
                {
                    var externalId = entity.CompanyExternalIdByCompany.New();
                    externalId.ExternalSystem = system;
                    externalId.ExternalId = id;
                    // Relies on the company already having an id, as set by an earlier Save.
                    externalId.CompanyId = entity.Id.Value;
                    externalId.Save();
                }
            };
        }

        /// <summary>
        /// Yields one key per identifier, then one for the name. For example, two ids and a name
        /// give three keys, while a null Id and an empty name give none.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(Subsidiary subsidiary)
        {
            if (subsidiary.Id != null)
            {
                foreach (var id in subsidiary.Id)
                    yield return CacheKey("Id", id);
            }

            if (!string.IsNullOrEmpty(subsidiary.Name))
                yield return CacheKey("Name", subsidiary.Name);
        }

        protected override LanvoTo.Entities.Company CreateEntity(Subsidiary resource)
        {
            Authorization.AssertGlobalRight(RightsAttribute.CreateSubsidiary);

            var company = QueryContext.Entities.Company.New(i => i.CompanyExternalIdByCompany);

            // Checked after the new company is created but before it is saved, so a missing name
            // throws before anything is written.
            if (string.IsNullOrEmpty(resource.Name))
                throw ValueMissingException.ForResource<Subsidiary>("Name");

            company.Name = resource.Name;
            company.OrganisationNr = resource.Orgnr;

            company.Save();

            // The saved company's id goes into the filter before the notification and the
            // employment update, which read it from there.
            Filter.Id.Set(company.Id);
            Notify.ResourceCreated(this, Filter.Id.Value);

            Resource.Employment.UpdateCollection(resource.Employments);

            return company;
        }

        protected override void UpdateEntity(Subsidiary resource, LanvoTo.Entities.Company entity)
        {
            if (resource.Name != null && entity.Name != resource.Name)
                entity.Name = resource.Name;

            if (resource.Orgnr != null && entity.OrganisationNr != resource.Orgnr)
                entity.OrganisationNr = resource.Orgnr;

            // The update right is demanded only when a field actually changed, so an update that
            // changes nothing needs no right. Save still runs either way.
            if (entity.IsDirty())
                Authorization.AssertGlobalRight(RightsAttribute.UpdateSubsidiary);

            entity.Save();

            Filter.Id.Set(entity.Id);
            Notify.ResourceUpdated(this, Filter.Id.Value);

            Resource.Employment.UpdateCollection(resource.Employments);
        }

        protected override void DeleteEntity(Subsidiary resourceToDelete, LanvoTo.Entities.Company entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.DeleteSubsidiary);

            // The id is stored before Delete so the notification can still report it afterwards.
            Filter.Id.Set(entityToDelete.Id);
            entityToDelete.Delete();

            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public override EntityQuery GetQuery()
        {
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ReadSubsidiary))
                return EmptyQuery;

            return new SubsidiaryQuery
                {
                    Query = QueryContext.Entities.Company.Load(predicate: Filter.Id.HasValue ? o => o.Id == Filter.Id.Value : (PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.Company.Operands>)null, include:
                        new Include<LanvoTo.Entities.Company.Operands>(i => i.CompanyExternalIdOrNullByCompany & i.CompanyExternalIdOrNullByCompany.ExternalSystemOrNull)),
                };
        }

        private class SubsidiaryQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.Company> Query { get; set; }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Company, Subsidiary>> GetResultsInternal()
            {
                foreach (var entity in Query)
                {
                    var resource = new Subsidiary
                    {
                        Id = entity.ToIdentifierArray(e => e.CompanyExternalIdByCompany, ex => ex.ExternalId, s => s.ExternalSystem.Name, Authorization.TryAssertGlobalRight(RightsAttribute.AdminExternalRef)),
                        Name = entity.Name,
                        Orgnr = entity.OrganisationNr,
                    };

                    yield return new KeyValuePair<LanvoTo.Entities.Company, Subsidiary>(entity, resource);
                }
            }
        }
    }
}
