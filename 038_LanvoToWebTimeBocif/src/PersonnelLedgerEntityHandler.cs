/*
 * Maps personnel ledger entities to and from their web resource form, and enforces rights checks,
 * required values, uniqueness and date rules on create, update and delete. The constructor wires
 * the id-based loader and the identifier extraction into the base handler. GetCacheKeys derives
 * lookup keys from a resource's ids and name. GetQuery builds a PersonnelLedgerQuery filtered by
 * the view period and by either the filter id or the context ledger id. The nested query then
 * yields entity and resource pairs with each ledger's registrations attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class PersonnelLedgerEntityHandler : ManagedEntityHandler<LanvoTo.Entities.PersonnelLedger, LanvoTo.WebTime.Bocif.PersonnelLedger, NameIdResourceFilter>
    {
        public PersonnelLedgerEntityHandler()
        {
            // The loader resolves one ledger by internal id and yields null when no row matches,
            // rather than throwing.
            Loader = new EntityLoader
            {
                LoadById = (id) => QueryContext.Entities.PersonnelLedger.Load(o => o.Id == id).FirstOrNull()
            };
            GetIdentifiers = (resource) => resource.Id;
        }

        /// <summary>
        /// Yields one key per identifier, plus a name key only when the name is non-empty, so a
        /// resource with neither yields no keys at all.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(LanvoTo.WebTime.Bocif.PersonnelLedger resource)
        {
            if (resource.Id != null)
            {
                foreach (Identifier id in resource.Id)
                    yield return CacheKey("Id", id);
            }

            if (!string.IsNullOrEmpty(resource.Name))
                yield return CacheKey("Name", resource.Name);
        }

        protected override LanvoTo.Entities.PersonnelLedger CreateEntity(LanvoTo.WebTime.Bocif.PersonnelLedger resource)
        {
            // The create right is checked before any input validation, so an unauthorized caller
            // fails here even when the input is also invalid.
            Authorization.AssertGlobalRight(RightsAttribute.OnCallCreatePersonnelLedger);
            LanvoTo.Entities.PersonnelLedger PersonnelLedger = QueryContext.Entities.PersonnelLedger.New();

            // Name and Description are both required on create; the Description value is stored on
            // the entity as Details.
            if (string.IsNullOrEmpty(resource.Name))
                throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.PersonnelLedger>("ArbetsplatsId");

            if (string.IsNullOrEmpty(resource.Description))
                throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.PersonnelLedger>("Name");

            PersonnelLedger.Name = resource.Name;
            PersonnelLedger.Details = resource.Description;

            // Start and End are copied only when flagged as specified, so unspecified bounds leave
            // the new entity's times unset.
            if (resource.StartSpecified)
                PersonnelLedger.StartTime = resource.Start;

            if (resource.EndSpecified)
                PersonnelLedger.EndTime = resource.End;

            // A new ledger is rejected if any existing ledger shares either its name or its
            // details; matching one field is enough.
            if (QueryContext.Entities.PersonnelLedger.Load(o => o.Name == PersonnelLedger.Name || o.Details == PersonnelLedger.Details).Any())
                throw new InvalidValueException("Det finns redan en personal liggare med samma namn eller arbetsplatsid.");
            // Company is optional; when given, its identifier is converted to an internal id and
            // stored as CompanyId.
            if (resource.Company != null)
                PersonnelLedger.CompanyId = resource.Company.Id.ToInternalId().Value;

            PersonnelLedger.Save();
            Resource.EventLog.LogEvent(string.Format("Ny personalliggare {0} skapad.", resource.Name), EventType.Information);
            // The filter id is set to the saved entity's id so the created notification refers to
            // the new row.
            Filter.Id.Set(PersonnelLedger.Id);
            Notify.ResourceCreated(this, Filter.Id.Value);
            return PersonnelLedger;
        }

        protected override void UpdateEntity(LanvoTo.WebTime.Bocif.PersonnelLedger resource, LanvoTo.Entities.PersonnelLedger entity)
        {
            // The earliest and latest registrations bound how far Start and End may move; the
            // second query runs only when a first registration exists.
            var firstRegistration = QueryContext.Entities.PersonnelLedgerRegistration.Load(o => o.PersonnelLedgerId == entity.Id, s => s.Time.Ascending()).FirstOrNull();
            var lastRegistration = firstRegistration == null ? null : QueryContext.Entities.PersonnelLedgerRegistration.Load(o => o.PersonnelLedgerId == entity.Id, s => s.Time.Descending()).FirstOrNull();
            bool checkForDuplicates = false;
            // A null Name or Description means the field is left as is; only an actual change sets
            // checkForDuplicates, so an unchanged ledger skips the uniqueness query.
            if (resource.Name != null && entity.Name != resource.Name)
            {
                entity.Name = resource.Name;
                checkForDuplicates = true;
            }

            if (resource.Description != null && entity.Details != resource.Description)
            {
                // After the null check this only catches an empty string, which is rejected, so
                // Details can never be cleared to empty.
                if (string.IsNullOrEmpty(resource.Description))
                    throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.PersonnelLedger>("Name");
                entity.Details = resource.Description;
                checkForDuplicates = true;
            }

            if (resource.Company != null)
                entity.CompanyId = resource.Company.Id.ToInternalId().Value;

            if (resource.StartSpecified)
            {
                // Start may not move past the first registration: with the first registration at
                // 08:00, a new start of 09:00 throws, while 07:00 is accepted.
                if (firstRegistration != null && resource.Start > firstRegistration.Time)
                    throw new InvalidValueException("Det går inte att byta startdatum till ett senare datum än den första registreringen på denna liggare.");
                entity.StartTime = resource.Start;
            }

            if (resource.EndSpecified)
            {
                // End may not move before the last registration, so every existing registration
                // stays within the ledger's period.
                if (lastRegistration != null && resource.End < lastRegistration.Time)
                    throw new InvalidValueException("Det går inte att byta slutdatum till ett tidigare datum än den sista registreringen på denna liggare.");
                entity.EndTime = resource.End;
            }

            // The ledger's own row is excluded so it does not match itself; any other ledger with
            // the same name or details causes a rejection.
            if (checkForDuplicates && QueryContext.Entities.PersonnelLedger.Load(o => (o.Name == entity.Name || o.Details == entity.Details) && o.Id != entity.Id).Any())
                throw new InvalidValueException("Det finns redan en personalliggare med samma namn eller arbetsplatsid.");

            // The modify right is demanded only when something actually changed, so a no-op update
            // succeeds without it.
            if (entity.IsDirty())
                Authorization.AssertGlobalRight(RightsAttribute.OnCallModifyPersonnelLedger);
            entity.Save();

            // The log message uses the incoming resource's Name, which is null when the caller
            // left the name unchanged.
            Resource.EventLog.LogEvent(string.Format("Personalliggare {0} ändrad.", resource.Name), EventType.Success);
            Filter.Id.Set(entity.Id);
            Notify.ResourceUpdated(this, Filter.Id.Value);
        }

        protected override void DeleteEntity(LanvoTo.WebTime.Bocif.PersonnelLedger resourceToDelete, LanvoTo.Entities.PersonnelLedger entityToDelete)
        {
            // A ledger with any registrations cannot be deleted, and this check runs before the
            // remove-right check.
            if (QueryContext.Entities.PersonnelLedgerRegistration.Load(o => o.PersonnelLedgerId == entityToDelete.Id).Any())
                throw new InvalidValueException("Det går inte att ta bort personalliggaren, den innehåller registreringar.");
            Authorization.AssertGlobalRight(RightsAttribute.OnCallRemovePersonnelLedger);
            // The id is captured in the filter before Delete so the deleted notification can still
            // report it.
            Filter.Id.Set(entityToDelete.Id);
            entityToDelete.Delete();
            Resource.EventLog.LogEvent(string.Format("Personalliggare {0} raderad.", resourceToDelete.Name), EventType.Warning);
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public override EntityHandler<LanvoTo.Entities.PersonnelLedger, LanvoTo.WebTime.Bocif.PersonnelLedger, NameIdResourceFilter>.EntityQuery GetQuery()
        {
            // Without the view right the handler returns an empty query instead of throwing.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.OnCallViewPersonnelLedger))
                return EmptyQuery;
            PersonnelLedgerQuery query = new PersonnelLedgerQuery();
            // An unbounded view period is replaced by fixed bounds for the query, so the range
            // comparisons are always made against concrete dates.
            var periodStart = QueryContext.ViewPeriod.Start == DateTime.MinValue ? new DateTime(1970, 1, 1) : QueryContext.ViewPeriod.Start;
            var periodEnd = QueryContext.ViewPeriod.End == DateTime.MaxValue ? new DateTime(2038, 1, 1) : QueryContext.ViewPeriod.End;
           // A ledger matches when its open or missing start is before the period end and its open
           // or missing end is after the period start, i.e. when it overlaps the period.
           if (Filter.Id.HasValue)
                query.Query = QueryContext.Entities.PersonnelLedger.Load(o => o.Id == Filter.Id.Value && (o.StartTime.IsNull() || o.StartTime < periodEnd) && (o.EndTime.IsNull() || o.EndTime > periodStart));
           else
               query.Query = QueryContext.Entities.PersonnelLedger.Load(o => (ResourceContext.PersonnelLedgerId != null ? o.Id == ResourceContext.PersonnelLedgerId.Value : null) && (o.StartTime.IsNull() || o.StartTime < periodEnd) && (o.EndTime == null || o.EndTime > periodStart));

            // The registration query comes from the view filter, so registrations are attached
            // only as far as that filter provides them.
            query.PersonnelLedgerRegistrationQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.PersonnelLedgerRegistration, LanvoTo.WebTime.Bocif.PersonnelLedgerRegistration, ResourceFilter>(Resource.PersonnelLedgerRegistration);
            return query;
        }

        /// <summary>
        /// Carries the prepared ledger query and the registration query until results are
        /// enumerated.
        /// </summary>
        class PersonnelLedgerQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.PersonnelLedger> Query { get; set; }
            public EntityHandler<LanvoTo.Entities.PersonnelLedgerRegistration, LanvoTo.WebTime.Bocif.PersonnelLedgerRegistration, ResourceFilter>.EntityQuery PersonnelLedgerRegistrationQuery { get; set; }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.PersonnelLedger, LanvoTo.WebTime.Bocif.PersonnelLedger>> GetResultsInternal()
            {
                // Registrations are indexed once by ledger id so each ledger's list is a lookup
                // rather than a separate query.
                var registrations = PersonnelLedgerRegistrationQuery.GetIndexedResultsOrNull(r => r.PersonnelLedgerId);
                foreach (var personnelLedger in Query)
                {
                    // A missing start or end is exposed as DateTime.MinValue or DateTime.MaxValue
                    // with the Specified flag set, so clients always receive both bounds.
                    var resource = new LanvoTo.WebTime.Bocif.PersonnelLedger()
                        {
                            Id = IdentifierTransformations.ToIdentifierArray(personnelLedger.Id),
                            Name = personnelLedger.Name,
                            Description = personnelLedger.Details,
                            Start = personnelLedger.StartTime.HasValue ? personnelLedger.StartTime.Value : DateTime.MinValue,
                            StartSpecified = true,
                            End = personnelLedger.EndTime.HasValue ? personnelLedger.EndTime.Value : DateTime.MaxValue,
                            EndSpecified = true,
                            PersonnelLedgerRegistrations = registrations.GetArrayOrEmpty(personnelLedger.Id.Value),
                            Company = new LanvoTo.WebTime.Bocif.Company()
                                {
                                    Id = IdentifierTransformations.ToIdentifierArray(personnelLedger.CompanyId),
                                    Name = (personnelLedger.Company != null ? personnelLedger.Company.Name : null),
                                    OrgNo = (personnelLedger.Company != null ? personnelLedger.Company.OrganisationNr : null)
                                }
                        };
                    yield return new KeyValuePair<LanvoTo.Entities.PersonnelLedger, LanvoTo.WebTime.Bocif.PersonnelLedger>(personnelLedger, resource);
                }
            }
        }
    }
}
