/*
 * Maps the interval rules of a contract rule to and from RalnerelIntervalRule rows; each rule ties
 * a schedule interval type to an account, an optional registration reason and an optional standard
 * interval type. The owning rule and contract ids come from the view filters of the ContractRule
 * and Contract resources, and they scope lookup, caching and queries. The loader and the cache
 * keys find an existing row by interval id or by interval name and category, each combined with
 * the reason. Writes require the contract edit right and, when a contract id is known, clear that
 * contract's cache and notify the contract resource. Queries need the read right and attach full
 * accounts and reasons when their own queries are available.
 */
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo;
using LanvoTo.Entities;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif 
{
	/// <summary>
	/// Entity handler implementation for ContractRuleInterval.
	/// </summary>
	public class ContractRuleIntervalEntityHandler : ManagedEntityHandler<RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>
	{
		#region RALNEREL-relation
		/// <summary>
		/// Id of the contract rule taken from the view filter, or null when none is set; lookup,
		/// cache keys and creation all need it.
		/// </summary>
		protected int? RuleId 
		{
			get 
			{
			  return QueryContext.ViewFilter.GetFilter<RalnerelInstance, ContractRule, IdentifierResourceFilter>(Resource.ContractRule).Id;
			}
		}
		#endregion

		#region Contract-relation
		/// <summary>
		/// Contract id from the view filter; when null, writes skip cache invalidation and
		/// notification, and queries without a rule id load every interval rule.
		/// </summary>
		protected int? ContractId 
		{
			get 
			{
			  return QueryContext.ViewFilter.GetFilter<Entities.Contract, Contract, NameIdResourceFilter>(Resource.Contract).Id;
			}
		}
		#endregion

		public ContractRuleIntervalEntityHandler()
		{
			// Finds an existing row for an incoming resource by trying four matches in order and
			// returning the first that applies; with no rule id or no schedule interval it returns
			// null.
			Loader = new EntityLoader {
				LoadByOther = r =>
				{
					if (this.RuleId.HasValue && r.ScheduleInterval != null)
					{
						int? registrationId = null;

						// Internal id of the reason if the reason carries an id; it stays null
						// otherwise.
						if (r.RegistrationReason != null && r.RegistrationReason.Id != null)
						{
							registrationId = r.RegistrationReason.Id.ToInternalId();
						}

						// Interval id and reason id both known gives the most exact match: for
						// interval 5 and reason 7 under rule 12, this loads the row with those
						// three ids.
						if (r.ScheduleInterval.Id.ToInternalId().HasValue && registrationId.HasValue)
						{
							return QueryContext.Entities.RalnerelIntervalRule.Load(
							                                  o => 
							                                       (o.RalnerelInstanceId == this.RuleId.Value
							                                        & o.ReasonId == registrationId
							                                        & o.IntervalSubTypeId == r.ScheduleInterval.Id.ToInternalId().Value
							                                       )
							                                 ).FirstOrNull();
						}

						// Interval id known but the reason has no internal id: the reason is
						// matched by its Code and Text instead.
						if (r.ScheduleInterval.Id.ToInternalId().HasValue && r.RegistrationReason != null)
						{
							return QueryContext.Entities.RalnerelIntervalRule.Load(
							                                  o => 
							                                       (o.RalnerelInstanceId == this.RuleId.Value
							                                        & o.Reason.Code == r.RegistrationReason.Code 
							                                        & o.Reason.Text == r.RegistrationReason.Text 
							                                        & o.IntervalSubTypeId == r.ScheduleInterval.Id.ToInternalId().Value
							                                       )
							                                 ).FirstOrNull();
						}

						// No usable interval id: the interval is matched by its name and by its
						// category, which is the name of its interval type.
						if (!string.IsNullOrEmpty(r.ScheduleInterval.Name) 
						    && !string.IsNullOrEmpty(r.ScheduleInterval.Category)
						    && r.RegistrationReason != null)
						{
							return QueryContext.Entities.RalnerelIntervalRule.Load(
							                                  o => 
							                                       (o.RalnerelInstanceId == this.RuleId.Value
							                                        & o.IntervalSubType.Name == r.ScheduleInterval.Name
							                                        & o.IntervalSubType.IntervalType.Name == r.ScheduleInterval.Category
							                                        & o.Reason.Code == r.RegistrationReason.Code 
							                                        & o.Reason.Text == r.RegistrationReason.Text
							                                       )
							                                 ).FirstOrNull();
						}

						// With no reason given, registrationId is still null here, so the reason
						// condition compares against null.
						if (!string.IsNullOrEmpty(r.ScheduleInterval.Name) 
						    && !string.IsNullOrEmpty(r.ScheduleInterval.Category)
						    && r.RegistrationReason == null)
						{
							return QueryContext.Entities.RalnerelIntervalRule.Load(
							                                  o => 
							                                       (o.RalnerelInstanceId == this.RuleId.Value
							                                        & o.IntervalSubType.Name == r.ScheduleInterval.Name
							                                        & o.IntervalSubType.IntervalType.Name == r.ScheduleInterval.Category
							                                        & o.ReasonId == registrationId
							                                       )
							                                 ).FirstOrNull();
						}
					}

					// Also reached when an interval id is given with no reason and no name and
					// category, so that case never finds a row.
					return null;
				}
			};
		}
		protected override IEnumerable<string> GetCacheKeys(ContractRuleInterval r)
		{
		  // Keys are produced only with a rule id and a schedule interval, and each key mirrors
		  // one of the loader's lookups.
		  var ruleId = RuleId;

		  if (ruleId.HasValue 
            && (r.ScheduleInterval != null))
		  {
            if(r.ScheduleInterval.Id.ToInternalId().HasValue) 
			{
				// The id key has the form rule#interval#reason, with "null" when no reason is
				// given; rule 12, interval 5 and reason 7 give "12#5#7".
				yield return CacheKey("IntervalId",	RuleId.ToString()	+ "#"
				                                   	+ r.ScheduleInterval.Id.ToInternalId().ToString() + "#"
				                                  	+ (r.RegistrationReason == null ? "null" : r.RegistrationReason.Id.ToInternalId().ToString()));
			}			
		    
		    if (!string.IsNullOrEmpty(r.ScheduleInterval.Name) 
                && !string.IsNullOrEmpty(r.ScheduleInterval.Category))
		    {                
                // The reason part falls back in order: internal id, then Position followed by
                // Group, then Text, then Description, and otherwise "null".
                string regReason = "null";
		        
                if (r.RegistrationReason != null)
                {
                    if (r.RegistrationReason.Id.ToInternalId().HasValue) 
			        {
			            regReason = r.RegistrationReason.Id.ToInternalId().ToString();
			        }
                    else if (r.RegistrationReason.PositionSpecified
		                    && !string.IsNullOrEmpty(r.RegistrationReason.Group))
                    {
                        regReason = r.RegistrationReason.Position + r.RegistrationReason.Group;
                    }
		            else if (r.RegistrationReason.Text != null)
		            {
		                regReason = r.RegistrationReason.Text;
		            }
		            else if (r.RegistrationReason.Description != null)
		            {
		                regReason = r.RegistrationReason.Description;
		            }		            
                }
                                    
		        // Rule 12, interval "Night" in category "Shift" and a reason with no id but
		        // Position 3 and Group "A" give "12#Night#Shift#3A".
		        string cacheValue = RuleId.ToString()
		                            + "#" + r.ScheduleInterval.Name
		                            + "#" + r.ScheduleInterval.Category
		                            + "#" + regReason;
		        
                yield return CacheKey("IntervalName", cacheValue);
            }
		  }
		}

		protected override RalnerelIntervalRule CreateEntity(ContractRuleInterval resource)
		{
			Authorization.AssertGlobalRight(Rights.Kontrakt.Ret);

			RalnerelIntervalRule entity = QueryContext.Entities.RalnerelIntervalRule.New();

			// Rule, schedule interval and account are required; each missing one raises
			// ValueMissingException, and the account is reported under the name "Account".
			if (RuleId == null)
			{
				throw ValueMissingException.ForResource<ContractRuleInterval>("ContractRule");
			}

			entity.RalnerelInstanceId = RuleId.Value;
			if (resource.ScheduleInterval == null)
			{
				throw ValueMissingException.ForResource<ContractRuleInterval>("ScheduleInterval");
			}

			// Referenced resources are created or updated first so that their ids can be stored on
			// the new row.
			entity.IntervalSubTypeId = Resource.ScheduleIntervalType.CreateOrUpdate(resource.ScheduleInterval);

			if (resource.Item == null)
			{
				throw ValueMissingException.ForResource<ContractRuleInterval>("Account");
			}

			entity.AccountId = Resource.Account.CreateOrUpdate(resource.Item);
            
            if (resource.RegistrationReason != null)
			{
                entity.ReasonId = Resource.RegistrationReason.CreateOrUpdate(resource.RegistrationReason);
			}

			// The standard interval type is stored only when specified, as the id the enum cache
			// maps it to.
			if (resource.ScheduleStandardIntervalSpecified)
			{
				entity.DefaultIntervalSubTypeId = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>().GetId(resource.ScheduleStandardInterval);
			}

			entity.Save();

			// After saving, the contract's cached data is cleared and the contract resource is
			// told that one of its sub-resources changed.
			if (ContractId != null)
			{
				QueryContext.ContractCache.InvalidateContract(ContractId.Value);

				Notify.SubResourceUpdated<Entities.Contract, Contract, NameIdResourceFilter, RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>(
					Resource.Contract,
					ContractId.Value,
					this
				);
			}

			return entity;

		}

		/// <summary>
		/// Update leaves a row's rule and schedule interval as they are; only the account, reason
		/// and standard interval type can change.
		/// </summary>
		protected override void UpdateEntity(ContractRuleInterval resource, RalnerelIntervalRule entity)
		{
			// An absent account keeps the current one, while an absent reason below clears the
			// stored reason.
			if (resource.Item != null)
			{
				entity.AccountId = Resource.Account.CreateOrUpdate(resource.Item);
			}

			if (resource.RegistrationReason != null)
			{
				int reasonId = Resource.RegistrationReason.CreateOrUpdate(resource.RegistrationReason);

				// Assigns only when the id differs from the stored one.
				if (entity.ReasonId == null || entity.ReasonId.Value != reasonId)
				{
					entity.ReasonId = reasonId;
				}
			}
			else if (resource.RegistrationReason == null)
			{
				if (entity.ReasonId != null)
				{
					entity.ReasonId = null;
				}
			}

			if (resource.ScheduleStandardIntervalSpecified)
			{
				int scheduleIntervalStandardTypeId = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>().GetId(resource.ScheduleStandardInterval);

				if (entity.DefaultIntervalSubTypeId.GetValueOrDefault() != scheduleIntervalStandardTypeId || entity.DefaultIntervalSubTypeId == null)
				{
					entity.DefaultIntervalSubTypeId = scheduleIntervalStandardTypeId;
				}
			}

			// The edit right is asserted only when something changed, so an update that changes
			// nothing passes without it.
			if (entity.IsDirty())
			{
				Authorization.AssertGlobalRight(Rights.Kontrakt.Ret);
			}

			if (entity.IsDirty() && ContractId != null)
			{
				QueryContext.ContractCache.InvalidateContract(ContractId.Value);
			}

			// The contract is notified only when Save returns true and a contract id is known.
			if (entity.Save() && ContractId != null)
			{
				Notify.SubResourceUpdated<Entities.Contract, Contract, NameIdResourceFilter, RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>(
					Resource.Contract,
					ContractId.Value,
					this
				);
			}
		}

		/// <summary>
		/// Deleting clears the contract cache and notifies the contract, like create and update.
		/// </summary>
		protected override void DeleteEntity(ContractRuleInterval resourceToDelete, RalnerelIntervalRule entityToDelete)
		{
			Authorization.AssertGlobalRight(Rights.Kontrakt.Ret);

			entityToDelete.Delete();

			if (ContractId != null)
			{
				QueryContext.ContractCache.InvalidateContract(ContractId.Value);

				Notify.SubResourceUpdated<Entities.Contract, Contract, NameIdResourceFilter, RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>(
					Resource.Contract,
					ContractId.Value,
					this
				);
			}
		}

		public override EntityQuery GetQuery()
		{
			if (!Authorization.TryAssertGlobalRight(Rights.Kontrakt.Læs))
			{
				return EmptyQuery;
			}

			var query = new ContractRuleIntervalEntityQuery();

			// Loads each row's interval subtype and its interval type, because GetResultsInternal
			// reads both names when building ScheduleInterval.
			var include = new Include<RalnerelIntervalRule.Operands>
				(
					i =>
						(i.IntervalSubTypeOrNull & i.IntervalSubTypeOrNull.IntervalTypeOrNull)			
				);

			// A rule id narrows the most, then a contract id reached through the rule instance's
			// contract; with neither, all rows are loaded.
			if (RuleId != null)
			{
				query.Query = QueryContext.Entities.RalnerelIntervalRule.Load(o => o.RalnerelInstanceId == RuleId.Value, include);
			}
			else if (ContractId != null)
			{
				query.Query = QueryContext.Entities.RalnerelIntervalRule.Load(o => o.RalnerelInstance.Contract.Id == ContractId.Value, include);
			}
			else
			{
				query.Query = QueryContext.Entities.RalnerelIntervalRule.Load((PRITANEX.Shared.Orm.Predicate<RalnerelIntervalRule.Operands>)null, include);
			}

			// Account and reason queries come from the view filter and let results carry full
			// accounts and reasons instead of bare ids.
			query.AccountQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Account, Account, NameIdResourceFilter>(Resource.Account);
            query.RegistrationReasonQuery = QueryContext.ViewFilter.TryGetQuery<Entities.RegistrationReason, RegistrationReason, NameResourceFilter>(Resource.RegistrationReason);

			return query;
		}


		#region ContractRuleIntervalEntityQuery

		public class ContractRuleIntervalEntityQuery : EntityQuery
		{
			public IEnumerable<RalnerelIntervalRule> Query { get; set; }

			public EntityHandler<Entities.Account, Account, NameIdResourceFilter>.EntityQuery AccountQuery { get; set; }
            public EntityHandler<Entities.RegistrationReason, RegistrationReason, NameResourceFilter>.EntityQuery RegistrationReasonQuery { get; set; }

			protected override IEnumerable<KeyValuePair<RalnerelIntervalRule, ContractRuleInterval>> GetResultsInternal()
			{
				// Rows are read once into a list, and the account and reason results are indexed
				// by id for lookup per row.
				var RalnerelIntervalRules = Query.ToList();
				var accounts = AccountQuery.GetIndexedDistinctResultsOrNull<int, Entities.Account, Account, NameIdResourceFilter>(a => a.Id.Value);
				var reasons = RegistrationReasonQuery.GetIndexedDistinctResultsOrNull<int, Entities.RegistrationReason, RegistrationReason, NameResourceFilter>(r => r.Id.Value);

				var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);

				// Without an account index the account is left null, and without a reason index a
				// stored reason becomes a reason with only its id; a row with no reason yields a
				// null reason. The standard interval is always marked specified and falls back to
				// the enum's default when none is stored.
				return RalnerelIntervalRules.Select(
					r => QueryResult(
						r,
						new ContractRuleInterval
						{
							ScheduleInterval = new ScheduleIntervalType
							{
								Id = IdentifierTransformations.ToIdentifierArray(r.IntervalSubType.Id.Value),
								Name = r.IntervalSubType.Name,
								Category = r.IntervalSubType.IntervalType.Name
							},

							Item = accounts != null
									? accounts[r.AccountId]
									: null,

							RegistrationReason = r.ReasonId.HasValue
								? reasons != null
										? reasons[r.ReasonId.Value]										
										: new RegistrationReason {
											Id = IdentifierTransformations.ToIdentifierArray(r.ReasonId)
										}
								: null,
							ScheduleStandardIntervalSpecified = true,
							ScheduleStandardInterval = r.DefaultIntervalSubTypeId != null
						    	? standardTypes.GetValue(r.DefaultIntervalSubTypeId.Value)
								: default(ScheduleStandardIntervalType)
						}
					)
				);
			}
		}

		#endregion
	}
}
