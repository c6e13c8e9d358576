/*
 * Reads and writes payroll account codes for the web service, scoped by the payroll system found
 * in the current view filter. The constructor sets how an existing entity is found: by id, or by
 * payroll system, account name, account group and code together. GetCacheKeys yields keys for the
 * same two routes. Create and update check the payroll system configuration right, convert enum
 * fields through the Conversions extensions, save, and notify the payroll system resource only
 * when Save returns true. Delete notifies after every delete. GetQuery returns the filtered codes,
 * and its nested query turns each entity into a resource with every Specified flag set and its
 * account looked up from the account query.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using LanvoTo.WebTime;

namespace LanvoTo.WebTime.Bocif
{
    public class PayrollAccountCodeEntityHandler : ManagedEntityHandler<LanvoTo.Entities.PayrollAccountCode, WebTime.Bocif.PayrollAccountCode, ResourceFilter>
    {
        public PayrollAccountCodeEntityHandler()
            : base()
        {
            // LoadByOther only queries when the filter holds a payroll system and the resource
            // names account, account group and code. Otherwise it returns null, so such a resource
            // can be matched only by id. FirstOrNull takes the first row if several share the key.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.PayrollAccountCode.Load(o => o.Id == id).FirstOrNull(),
                LoadByOther = r => PayrollSystemId != null && r.Account != null && r.Account.Name != null && r.Account.Group != null && r.Code != null
                                    ? QueryContext.Entities.PayrollAccountCode.Load(o => o.Account.Name == r.Account.Name && o.Account.AccountGroup.Name == r.Account.Group && o.PayrollSystemId == PayrollSystemId && o.Code == r.Code).FirstOrNull()
                                    : null
            };

            // The resource's Id array serves as its identifier list, matching the per-element id
            // keys yielded below.
            GetIdentifiers = resource => resource.Id;
        }

        /// <summary>
        /// Keys mirror the two Loader routes. A null Id yields no id keys. For example, payroll
        /// system 7, account Overtime in group Hours and code A1 give the composite value
        /// 7#Overtime#Hours#A1. With no payroll system in the filter, only id keys are yielded.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(WebTime.Bocif.PayrollAccountCode r)
        {
            // Cache for id
            if (r.Id != null)
                foreach (var id in r.Id)
                    yield return CacheKey("Id", id);

            if (PayrollSystemId != null && r.Account != null && r.Account.Name != null && r.Account.Group != null && r.Code != null)
                yield return CacheKey("PayrollId+AccountName+AccountGroup+Code", PayrollSystemId.Value.ToString() + "#" + r.Account.Name + "#" + r.Account.Group + "#" + r.Code);
        }

        /// <summary>
        /// Enum fields left unspecified get defaults: the zero values of the unit and period enums,
        /// NoRound, grouping Null, and cost centre mode Ignore, stored as Skip. Missing payroll
        /// system, account or code throws ValueMissingException naming the field.
        /// </summary>
        protected override LanvoTo.Entities.PayrollAccountCode CreateEntity(WebTime.Bocif.PayrollAccountCode resource)
        {
            // Checked before the entity is created or any account is written.
            Authorization.AssertGlobalRight(Rights.PayrollSystemConfigRight);

            var entity = QueryContext.Entities.PayrollAccountCode.New();

            // PayrollSystem
            if (PayrollSystemId == null)
                throw WebTime.Bocif.ValueMissingException.ForResource<WebTime.Bocif.PayrollAccountCode>("PayrollSystem");
            entity.PayrollSystemId = PayrollSystemId.Value;

            // Account
            if (resource.Account == null)
                throw WebTime.Bocif.ValueMissingException.ForResource<WebTime.Bocif.PayrollAccountCode>("Account");
            // Runs before the Code check below, so the account is created or updated even when the
            // request then fails for a missing Code.
            entity.AccountId = Resource.Account.CreateOrUpdate(resource.Account);
            // IsActive
            entity.Active = false;
            // Active ends up true only when IsActive is both specified and true; every other
            // combination stores false.
            if (resource.IsActiveSpecified && resource.IsActive)
                entity.Active = resource.IsActive;
            // PayrollAccountCodeUnit
            if (!resource.UnitSpecified)
                entity.Unit = default(WebTime.Bocif.PayrollAccountCodeUnit).ToEntityType();
            else
                entity.Unit = resource.Unit.ToEntityType();
            // PayrollAccountCodeRoundOffRule
            if (!resource.RoundOffRuleSpecified)
                entity.RoundOffRule = WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoRound.ToEntityType();
            else
                entity.RoundOffRule = resource.RoundOffRule.ToEntityType();
            // PayrollAccountCodePeriod
            if (!resource.PeriodSpecified)
                entity.Period = default(WebTime.Bocif.PayrollAccountCodePeriod).ToEntityType();
            else
                entity.Period = resource.Period.ToEntityType();
            // PayrollAccountCodeGrouping
            if (!resource.GroupingSpecified)
                entity.Grouping = WebTime.Bocif.PayrollAccountCodeGrouping.Null.ToEntityType();
            else
                entity.Grouping = resource.Grouping.ToEntityType();

            // PayrollAccountCodeCostCentreCode
            if (!resource.CostCentreModeSpecified)
                entity.CostCentreMode = WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.Ignore.ToEntityType();
            else
                entity.CostCentreMode = resource.CostCentreMode.ToEntityType();

            // Code
            if (string.IsNullOrEmpty(resource.Code))
                throw WebTime.Bocif.ValueMissingException.ForResource<WebTime.Bocif.PayrollAccountCode>("Code");
            // Null and empty codes are rejected above. Description, by contrast, is copied as
            // sent, including null.
            entity.Code = resource.Code;
            // Tekst
            entity.Description = resource.Description;

            // Save
            if (entity.Save())
            {
                // Notify
                Notify.SubResourceUpdated(Resource.PayrollSystem, entity.PayrollSystemId, this);
            }

            // Returned whether or not Save returned true; only the notification depends on that
            // result.
            return entity;
        }

        /// <summary>
        /// Patches only what the request carries. A null Description or Code, or an unset Specified
        /// flag, leaves the stored value, so Description can be blanked only with an empty string,
        /// never set back to null. Each field is written only when it differs, so a request that
        /// repeats the stored values leaves the entity unchanged.
        /// </summary>
        protected override void UpdateEntity(WebTime.Bocif.PayrollAccountCode resource, LanvoTo.Entities.PayrollAccountCode entity)
        {
            if (resource.Description != null && resource.Description != entity.Description)
                entity.Description = resource.Description;
            if (resource.Code != null && resource.Code != entity.Code)
                entity.Code = resource.Code;
            if (resource.IsActiveSpecified && resource.IsActive != entity.Active)
                entity.Active = resource.IsActive;

            if (resource.Account != null)
            {
                // CreateOrUpdate runs whenever an account is sent, before the right check below.
                // The account id is replaced only when the call returns a different id.
                var newAccountId = Resource.Account.CreateOrUpdate(resource.Account);
                if (entity.AccountId != newAccountId)
                    entity.AccountId = newAccountId;
            }

            if (resource.RoundOffRuleSpecified && resource.RoundOffRule.ToEntityType() != entity.RoundOffRule)
                entity.RoundOffRule = resource.RoundOffRule.ToEntityType();
            if (resource.PeriodSpecified && resource.Period.ToEntityType() != entity.Period)
                entity.Period = resource.Period.ToEntityType();
            if (resource.UnitSpecified && resource.Unit.ToEntityType() != entity.Unit)
                entity.Unit = resource.Unit.ToEntityType();
            if (resource.GroupingSpecified && resource.Grouping.ToEntityType() != entity.Grouping)
                entity.Grouping = resource.Grouping.ToEntityType();
            if (resource.CostCentreModeSpecified && entity.CostCentreMode != resource.CostCentreMode.ToEntityType())
                entity.CostCentreMode = resource.CostCentreMode.ToEntityType();

            // The right is required only when something changed, so a request that repeats the
            // stored values goes through for a caller without the configuration right.
            if (entity.IsDirty())
                Authorization.AssertGlobalRight(Rights.PayrollSystemConfigRight);
            
            if (entity.Save())
            {
                // Notify
                Notify.SubResourceUpdated(Resource.PayrollSystem, entity.PayrollSystemId, this);
            }
        }

        /// <summary>
        /// Notification uses the payroll system of the deleted code, so no filter is needed.
        /// </summary>
        protected override void DeleteEntity(WebTime.Bocif.PayrollAccountCode resourceToDelete, LanvoTo.Entities.PayrollAccountCode entityToDelete)
        {
            // Checked before the entity is read or deleted.
            Authorization.AssertGlobalRight(Rights.PayrollSystemConfigRight);

            // Read before Delete so the id is still at hand for the notification once the entity
            // is gone.
            var payrollSystemId = entityToDelete.PayrollSystemId;
            entityToDelete.Delete();

            // Notify
            Notify.SubResourceUpdated(Resource.PayrollSystem, payrollSystemId, this);
        }
        
        #region Utilities

        /// <summary>
        /// Read from the view filter on every access. It is null when the request is not scoped to
        /// a payroll system, which disables LoadByOther and the composite cache key and makes
        /// CreateEntity throw.
        /// </summary>
        int? PayrollSystemId
        {
            get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.PayrollSystem, WebTime.Bocif.PayrollSystem, WebTime.Bocif.NameIdResourceFilter>(Resource.PayrollSystem).Id; }
        }

        #endregion

        #region Queries

        public override EntityQuery GetQuery()
        {
            // A caller without the read right gets EmptyQuery rather than an exception.
            if (!Authorization.TryAssertGlobalRight(Rights.PayrollSystemConfigRead))
                return EmptyQuery;

            // Without a payroll system in the filter, the query spans the codes of every payroll
            // system.
            return new PayrollAccountCodeEntityQuery
            {
                Query = PayrollSystemId.HasValue
                    ? QueryContext.Entities.PayrollAccountCode.Load(o => o.PayrollSystemId == PayrollSystemId.Value)
                    : QueryContext.Entities.PayrollAccountCode.Load(),

                AccountQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Account, WebTime.Bocif.Account, WebTime.Bocif.NameIdResourceFilter>(Resource.Account)
            };
        }

        public class PayrollAccountCodeEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.PayrollAccountCode> Query { get; set; }
            public EntityHandler<LanvoTo.Entities.Account, WebTime.Bocif.Account, NameIdResourceFilter>.EntityQuery AccountQuery { get; set; }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.PayrollAccountCode, WebTime.Bocif.PayrollAccountCode>> GetResultsInternal()
            {
                // Runs the code query once when results are requested. The accounts are then
                // indexed by id so that each row's account is a lookup rather than a query. When
                // the index comes back null, every Account is left null.
                var list = Query.ToList();
                var accounts = AccountQuery.GetIndexedDistinctResultsOrNull<int, LanvoTo.Entities.Account, WebTime.Bocif.Account, WebTime.Bocif.NameIdResourceFilter>(a => a.Id.Value);
                // Every Specified flag is set to true, so clients see every enum field as present.
                // Each enum passes through ToResourceType, which throws if a stored value has no
                // case.
                return list.Select(a => QueryResult(a, new LanvoTo.WebTime.Bocif.PayrollAccountCode
                {
                    Id = a.Id.Value.ToIdentifierArray(),
                    IsActive = a.Active,
                    IsActiveSpecified = true,
                    Code = a.Code,
                    Description = a.Description,
                    Unit = a.Unit.ToResourceType(),
                    UnitSpecified = true,
                    RoundOffRule = a.RoundOffRule.ToResourceType(),
                    RoundOffRuleSpecified = true,
                    Grouping = a.Grouping.ToResourceType(),
                    GroupingSpecified = true,
                    Period = a.Period.ToResourceType(),
                    PeriodSpecified = true,
                    CostCentreMode = a.CostCentreMode.ToResourceType(),
                    CostCentreModeSpecified = true,

                    // Relationer
                    Account = accounts == null ? null : accounts[a.AccountId]
                }));
            }
        }

        #endregion
    }
}
