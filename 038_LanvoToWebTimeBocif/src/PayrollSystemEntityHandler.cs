/*
 * Maps payroll-system resources to ORM entities for create, update, delete and query, and checks a
 * global right in each path. The loader finds an existing entity by id, or by name when the name
 * is non-empty, and the cache keys cover the same two identifiers. Create and update turn the
 * resource's type name into a stored URI through the payroll cache, while the query turns the URI
 * back into a name. Account codes go through a child resource, and each write path sets Filter.Id
 * to the payroll system's id before calling it.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Transformations;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using LanvoTo.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class PayrollSystemEntityHandler : ManagedEntityHandler<Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>
    {
        public PayrollSystemEntityHandler()
        {
            // An empty or null name makes LoadByOther return null without querying, so only the id
            // can match such a resource.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.PayrollSystem.Load(o => o.Id == id).FirstOrNull(),
                LoadByOther = resource =>
                    string.IsNullOrEmpty(resource.Name)
                        ? null
                        : QueryContext.Entities.PayrollSystem.Load(o => o.Name == resource.Name).FirstOrNull()
            };
            GetIdentifiers = resource => resource.Id;
        }

        /// <summary>
        /// Yields one key per id plus one for the name, so a resource with a null Id and an empty
        /// Name produces no keys.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(PayrollSystem payrollSystem)
        {
            if (payrollSystem.Id != null)
            {
                foreach (var id in payrollSystem.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }

            if (!string.IsNullOrEmpty(payrollSystem.Name))
            {
                yield return CacheKey("Name", payrollSystem.Name);
            }
        }

        protected override Entities.PayrollSystem CreateEntity(PayrollSystem payrollSystem)
        {
            // The create right is asserted before any validation or entity work.
            Authorization.AssertGlobalRight(RightsAttribute.CreateUpdatePayrollSystem);

            var entity = QueryContext.Entities.PayrollSystem.New();

            if (string.IsNullOrEmpty(payrollSystem.Name))
            {
                throw ValueMissingException.ForResource<PayrollSystem>("Name");
            }

            entity.Name = payrollSystem.Name;
            // Active is true only when both flags are set, so IsActive true with IsActiveSpecified
            // false stores false.
            entity.Active = payrollSystem.IsActiveSpecified && payrollSystem.IsActive;

            if (string.IsNullOrEmpty(payrollSystem.Type))
            {
                throw ValueMissingException.ForResource<PayrollSystem>("Type");
            }

            // An empty URI from the cache means the type name is unknown, and creation stops with
            // an InvalidValueException before Save.
            entity.Uri = QueryContext.PayrollCache.GetUriFromName(payrollSystem.Type);
            if (string.IsNullOrEmpty(entity.Uri))
            {
                throw new InvalidValueException(Localization.GetText(Texts.UnknownPayrollSystem));
            }

            entity.Config = payrollSystem.Options;

            // Filter.Id and the created notification read entity.Id.Value, so they come after
            // Save.
            entity.Save();

            Resource.EventLog.LogEvent(
                string.Format("Ny löneöverföring {0} skapad.", payrollSystem.Name), EventType.InformationUI);

            // The filter is set to the new id ahead of the account-code call, the same order used
            // in update and delete.
            Filter.Id.Set(entity.Id.Value);
            Notify.ResourceCreated(this, entity.Id.Value);

            Resource.PayrollAccountCode.CreateCollection(payrollSystem.AccountCodes);

            return entity;
        }

        protected override void UpdateEntity(PayrollSystem payrollSystem, Entities.PayrollSystem entity)
        {
            // A null field leaves the stored value unchanged, and only null counts as absent, so
            // an empty name or options string is applied.
            if (payrollSystem.Name != null && entity.Name != payrollSystem.Name)
            {
                entity.Name = payrollSystem.Name;
            }
            if (payrollSystem.Options != null && entity.Config != payrollSystem.Options)
            {
                entity.Config = payrollSystem.Options;
            }
            // The stored URI is turned back into a name for comparison, so the cache is asked for
            // a new URI only when the type actually differs.
            if (payrollSystem.Type != null &&
                payrollSystem.Type != QueryContext.PayrollCache.GetNameFromUri(entity.Uri))
            {
                // As on create, an unknown type is rejected rather than stored.
                var uri = QueryContext.PayrollCache.GetUriFromName(payrollSystem.Type);
                if (string.IsNullOrEmpty(uri))
                {
                    throw new InvalidValueException(Localization.GetText(Texts.UnknownPayrollSystem));
                }
                entity.Uri = uri;
            }
            if (payrollSystem.IsActiveSpecified && payrollSystem.IsActive != entity.Active)
            {
                entity.Active = payrollSystem.IsActive;
            }

            Filter.Id.Set(entity.Id.Value);
            Resource.PayrollAccountCode.UpdateCollection(payrollSystem.AccountCodes);
            
            // The update right is required only when a field assignment above changed the entity,
            // and the account codes have already been updated by then.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.UpdatePayrollSystem);
            }
            // The log entry and the notification happen only when Save returns true.
            if (entity.Save())
            {
                Resource.EventLog.LogEvent(
                    string.Format("Löneöverföring {0} ändrad.", payrollSystem.Name), EventType.ChangeUI);
                Notify.ResourceUpdated(this, entity.Id.Value);
            }
         }
      
        protected override void DeleteEntity(PayrollSystem resourceToDelete, Entities.PayrollSystem entityToDelete)
        {
            // The account codes are deleted through the filter before the entity itself is
            // deleted.
            Authorization.AssertGlobalRight(RightsAttribute.DeletePayrollSystem);

            Filter.Id.Set(entityToDelete.Id.Value);
            Resource.PayrollAccountCode.DeleteCollection();

            entityToDelete.Delete();

            Resource.EventLog.LogEvent(
                string.Format("Löneöverföring {0} raderad.", resourceToDelete.Name), EventType.DeleteUI);

            // The id comes from the filter set earlier, not from the deleted entity.
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public override EntityQuery GetQuery()
        {
            // A caller without the read right gets an empty query rather than an error.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ReadPayrollSystem))
            {
                return EmptyQuery;
            }

            var query = new PayrollSystemQuery();
            // With a filter id the query is narrowed to that one payroll system; otherwise it
            // returns all of them.
            if (Filter.Id.HasValue)
            {
                query.Query = QueryContext.Entities.PayrollSystem.Load(o => o.Id == Filter.Id.Value);
            }
            else
            {
                query.Query = QueryContext.Entities.PayrollSystem.Load();
            }
            query.AccountCodeQuery = QueryContext.ViewFilter
                .TryGetQuery<Entities.PayrollAccountCode, PayrollAccountCode, ResourceFilter>(Resource.
                                                                                                  PayrollAccountCode);
            return query;
        }

        /// <summary>
        /// Results are built when enumerated: the systems are materialized first, then the account
        /// codes are indexed once by PayrollSystemId and looked up for each system.
        /// </summary>
        private class PayrollSystemQuery : EntityQuery
        {
            public IEnumerable<Entities.PayrollSystem> Query { get; set; }
            
            public EntityHandler<Entities.PayrollAccountCode, PayrollAccountCode, ResourceFilter>.EntityQuery AccountCodeQuery { get; set; }

            protected override IEnumerable<KeyValuePair<Entities.PayrollSystem, PayrollSystem>> GetResultsInternal()
            {
                var payrollSystems = Query.ToList();
                // GetArrayOrEmpty gives an empty array for systems that have no account codes.
                var accountCodeMap = AccountCodeQuery.GetIndexedResultsOrNull(a => a.PayrollSystemId);
                foreach (var payrollSystem in payrollSystems)
                {
                    yield return new KeyValuePair<Entities.PayrollSystem, PayrollSystem>(
                        payrollSystem,
                        new PayrollSystem
                        {
                            Id = payrollSystem.Id.Value.ToIdentifierArray(),
                            IsActive = payrollSystem.Active,
                            IsActiveSpecified = true,
                            Name = payrollSystem.Name,
                            Options = payrollSystem.Config,
                            Type = QueryContext.PayrollCache.GetNameFromUri(payrollSystem.Uri),
                            AccountCodes = accountCodeMap.GetArrayOrEmpty(payrollSystem.Id.Value)
                        });
                }
            }
        }
    }
}
