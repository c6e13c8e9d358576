/*
 * Maps contract entities to and from their web resource form. It loads contracts by id, external
 * id or name; creates, updates and deletes them; and builds read queries scoped by the current
 * resource context. Create and update check global rights, write the contract row, log an event
 * and notify listeners. They then pass reason groups, references and rules to their own resource
 * handlers, setting Filter.Id first. Reads go through GetQuery, which picks the contract set for
 * the context and attaches child queries from the view filter; ContractEntityQuery then runs them
 * once, indexes them by contract id and builds one resource per contract.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using Contract = LanvoTo.WebTime.Bocif.Contract;
using IdentifierTransformations = LanvoTo.Transformations.IdentifierTransformations;

namespace LanvoTo.WebTime.Bocif
{
   /// <summary>
   /// Supplies the loader, identifier and external-identifier delegates in the constructor and
   /// overrides the create, update, delete and query hooks of the managed handler base.
   /// </summary>
   public class ContractEntityHandler : ManagedEntityHandler<Entities.Contract, WebTime.Bocif.Contract, NameIdResourceFilter>
	{
      /// <summary>
      /// Shared by the id and external-id loads so the RalnerelInstanceOrNullByContract relation
      /// comes with the contract; the name lookup loads without it.
      /// </summary>
      private Include<Entities.Contract.Operands> include = new Include<Entities.Contract.Operands>(i => i.RalnerelInstanceOrNullByContract);

      public ContractEntityHandler()
		{
			// LoadByOther returns null for a resource with no name instead of querying for an
			// empty name, so such a resource never matches an existing contract by name.
			Loader = new EntityLoader
			         {
				         LoadById = id => QueryContext.Entities.Contract.LoadById(id, false, include),
				         LoadByExternalId = ids => QueryContext.Entities.Contract.Load(o => o.ContractExternalIdOrNullByContract.ExternalIdentifierIn(ids), include),
				         LoadByOther = r => string.IsNullOrEmpty(r.Name) ? null : QueryContext.Entities.Contract.LoadSingleOrNull(o => o.Name == r.Name)
						};

		    // The resource's own Id array serves as its identifiers.
		    GetIdentifiers = resource => resource.Id;

			// External ids are stored as ContractExternalId rows per external system; Current
			// reports them as value/source pairs, and Delete removes every row of this contract
			// for the given system.
			ExternalIdentifiers = new ExternalIdentifierHandler
			                      {
			                         Current = entity => entity.ContractExternalIdByContract.Select(e => new Bocif.Identifier {Value = e.ExternalId, Source = e.ExternalSystem.Name}),
			                         Load = (id, system) => QueryContext.Entities.ContractExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
			                         Delete = (entity, system) => QueryContext.Entities.ContractExternalId.Delete(o => o.ContractId == entity.Id.Value & o.ExternalSystemId == system),
			                         Create = (entity, id, system) =>
			                                  {
				                                  // The entity must already have an id here, since
				                                  // ContractId is taken from entity.Id.Value.
				                                  var ext = entity.ContractExternalIdByContract.New();
				                                  ext.ExternalSystem = system;
				                                  ext.ExternalId = id;
				                                  ext.ContractId = entity.Id.Value;
				                                  ext.Save();
			                                  }
						                   };
      }

		/// <summary>
		/// Yields one key per id plus one for a non-empty name, so a contract with two ids and a
		/// name gives three keys; a null Id array or empty name adds none.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(Contract contract)
		{
			if (contract.Id != null)
			{
				foreach (var identifier in contract.Id)
				{
					yield return CacheKey("Id", identifier);
				}
			}

			if (!string.IsNullOrEmpty(contract.Name))
			{
			    yield return CacheKey("Name", contract.Name);
			}
		}

		protected override Entities.Contract CreateEntity(Contract contract)
		{
			// The right is checked before any validation, so a caller without it gets the
			// authorization failure even for an incomplete resource.
			Authorization.AssertGlobalRight(RightsAttribute.CreateContracts);

			// The new entity includes its external-id relation, which the Create delegate above
			// adds rows to.
			var entity = QueryContext.Entities.Contract.New(new Include<Entities.Contract.Operands>(i => i.ContractExternalIdByContract));

			// Name and Type are required; Options and IsHidden are copied as given.
			if (string.IsNullOrEmpty(contract.Name))
			{
				throw ValueMissingException.ForResource<Contract>("Name");
			}
			entity.Name = contract.Name;
			entity.Config = contract.Options;

			if (string.IsNullOrEmpty(contract.Type))
			{
				throw ValueMissingException.ForResource<Contract>("Type");
			}

			// The type name is resolved against the cached contract types and the entity stores
			// that type's Uri rather than the name; reads map the Uri back to the name.
			var type = QueryContext.ContractCache.GetContractTypes().Where(c => c.Name == contract.Type).FirstOrNull();
			if (type == null)
			{
				throw new InvalidValueException(Localization.GetText(Texts.UnknownContractType));
			}
			entity.UriConfig = type.Uri;
			entity.IsHidden = contract.IsHidden;

			// The creation event is logged only when Save returns true; the steps below run either
			// way.
			if (entity.Save())
			{
				Resource.EventLog.LogEvent(string.Format("Avtal {0} skapat.", entity.Name), EventType.CreatedResource);
			}
			// The child collection calls below are passed only arrays, not the contract id, so
			// Filter.Id is set to the new id before them.
			Filter.Id.Set(entity.Id);
			
			Notify.ResourceCreated(this, entity.Id.Value); 

			// Import runs only when the filter parameter import equals "true"; any other value, or
			// no parameters, takes the plain path at the bottom.
			if (Filter.HasParameters && Filter.Parameters.ContainsKey("import") && Filter.Parameters["import"] == "true")
			{
				// Adds import=true to the contract reason, reason group and registration reason
				// filters before the existing reason groups are queried.
				QueryContext.ViewFilter.Current.AddFromString("contractreason;import=true/registrationreasongroup;import=true/registrationreason;import=true");

				// Existing reason groups come from the view filter's ContractReason query; when
				// there are none, the incoming groups are created unchanged.
				var oldReasonGroups = QueryContext.ViewFilter.TryGetQuery(Resource.ContractReason).GetResources().ToList();
				if (oldReasonGroups.Any())
				{
					var nrDigits = new System.Text.RegularExpressions.Regex(@"^\d+$");
					// On import, new reason codes continue after the highest all-digit code among
					// existing reasons; non-numeric codes are ignored. Example: existing codes
					// "7", "12" and "A3" give a max of 12, so three incoming reasons become "13",
					// "14", "15"; with no all-digit code they start at "1".
					var maxCode = Convert.ToInt32(oldReasonGroups.SelectMany(o => o.ReasonGroup.Reason).Where(o => nrDigits.IsMatch(o.Code)).HavingMaxOrDefault((a, b) => Convert.ToInt32(a.Code).CompareTo(Convert.ToInt32(b.Code)))?.Code);
					// Positions continue the same way from the highest existing Position, or from
					// 0 when there is none; every incoming reason, across all its groups, takes
					// the next code and position in order.
					var maxPos = Convert.ToInt32(oldReasonGroups.SelectMany(o => o.ReasonGroup.Reason).HavingMaxOrDefault((a, b) => a.Position.CompareTo(b.Position))?.Position);
					foreach (var reason in contract.RegistrationReasons.SelectMany(o => o.ReasonGroup.Reason))
					{
						maxCode++;
						maxPos++;

						reason.Code = maxCode.ToString();
						reason.Position = maxPos;
					}

					var reasonGroupsToCreate = new List<ContractReasonGroup>(contract.RegistrationReasons);

					// Builds the list that is actually created. An incoming group whose name
					// matches an existing group is replaced by that existing group, to which
					// incoming reasons with new text are appended; other groups pass through with
					// their renumbered reasons.
					var existingReasonGroups = new List<ContractReasonGroup>();
					foreach (var reasonGroup in reasonGroupsToCreate)
					{
						if (oldReasonGroups.Any(o => o.ReasonGroup.Name == reasonGroup.ReasonGroup.Name))
						{
							var existing = oldReasonGroups.First(o => o.ReasonGroup.Name == reasonGroup.ReasonGroup.Name);

							existingReasonGroups.Add(existing);

							foreach (var reason in reasonGroup.ReasonGroup.Reason)
							{
								if (!existing.ReasonGroup.Reason.Any(o => o.Text == reason.Text))
								{
									// Reasons are matched by Text only, so an incoming reason
									// whose text already exists in the group is dropped, whatever
									// code it was given above.
									existing.ReasonGroup.Reason = existing.ReasonGroup.Reason.Add(reason);
								}
							}
						}
						else
						{
							existingReasonGroups.Add(reasonGroup);
						}
					}
					Resource.ContractReason.CreateCollection(existingReasonGroups.ToArray());
				}
				else
				{
					Resource.ContractReason.CreateCollection(contract.RegistrationReasons);
				}
			}
			else
			{
				Resource.ContractReason.CreateCollection(contract.RegistrationReasons);
			}

			// References are optional: when absent, none of the four reference handlers is called,
			// while reasons and rules are passed on in every case.
			if (contract.References != null)
			{
				Resource.ContractNamedPeriodReference.CreateCollection(contract.References.NamedPeriodReferences);
				Resource.ContractScheduleIntervalTypeReference.CreateCollection(contract.References.ScheduleIntervalTypeReferences);
                Resource.ContractAccountReference.CreateCollection(contract.References.AccountReferences);
		        Resource.ContractRegistrationReasonReference.CreateCollection(contract.References.RegistrationReasonReferences);
			}

			Resource.ContractRule.CreateCollection(contract.Rules);

			return entity;
		}

		protected override void UpdateEntity(Contract resource, Entities.Contract entity)
		{
          // A visibility change is handled on its own: only IsHidden is assigned and saved, with
          // the right checked after the assignment but before Save. Name, options, type and child
          // collections from the same request are left as they are.
          if (resource.IsHidden != entity.IsHidden)
		  {
		     entity.IsHidden = resource.IsHidden;
             Authorization.AssertGlobalRight(RightsAttribute.UpdateContracts);
             if (entity.Save())
             {
                // The logged message names the direction of the change from the new IsHidden
                // value; logging and notification happen only when Save returns true.
                if (resource.IsHidden)
                {
                  Resource.EventLog.LogEvent(string.Format("Göm/Visa avtal {0} ändrat från Visa till Göm.", resource.Name), EventType.ModifiedResource);
                }
                else
                {
                   Resource.EventLog.LogEvent(string.Format("Göm/Visa avtal {0} ändrat från Göm till Visa.", resource.Name), EventType.ModifiedResource);
                }
                    
                Notify.ResourceUpdated(this, entity.Id.Value);
             }
		  }
          else
          {
			// A null Name or Options leaves the stored value; the rename is logged with the old
			// name before it is overwritten.
			if (resource.Name != null && resource.Name != entity.Name)
			{
				Resource.EventLog.LogEvent(string.Format("Avtal {0} har bytt namn till {1}.",  entity.Name, resource.Name), EventType.ModifiedResource);
				entity.Name = resource.Name;
			}

			if (resource.Options != null && resource.Options != entity.Config)
			{
				entity.Config = resource.Options;
			}

			// A null Type keeps the stored Uri; an unknown type name throws before anything is
			// saved.
			if (resource.Type != null)
			{
				var type = QueryContext.ContractCache.GetContractTypes().Where(c => c.Name == resource.Type).FirstOrNull();
				if (type == null)
				{
					throw new InvalidValueException(Localization.GetText(Texts.UnknownContractType));
				}
				entity.UriConfig = type.Uri;
			}
            
			Filter.Id.Set(entity.Id);
			
			// Unlike References, reasons and rules are passed to UpdateCollection in every case,
			// including when null.
			Resource.ContractReason.UpdateCollection(resource.RegistrationReasons);
			
			if (resource.References != null)
			{
				Resource.ContractNamedPeriodReference.UpdateCollection(resource.References.NamedPeriodReferences);
				Resource.ContractScheduleIntervalTypeReference.UpdateCollection(resource.References.ScheduleIntervalTypeReferences);
			    Resource.ContractAccountReference.UpdateCollection(resource.References.AccountReferences);
			   Resource.ContractRegistrationReasonReference.UpdateCollection(resource.References.RegistrationReasonReferences); 
            }

			Resource.ContractRule.UpdateCollection(resource.Rules);

		    // The update right is demanded only when the contract row itself has changed, and the
		    // cached contract for this id is invalidated so later reads see the new values.
		    if (entity.IsDirty())
		    {
                Authorization.AssertGlobalRight(RightsAttribute.UpdateContracts);
		        QueryContext.ContractCache.InvalidateContract(entity.Id.Value);
		    }

			// Logs and notifies only when Save returns true.
			if (entity.Save())
			{
                Resource.EventLog.LogEvent(string.Format("Avtal {0} uppdaterat.", resource.Name), EventType.ModifiedResource);
				Notify.ResourceUpdated(this, entity.Id.Value);
             }
          }
		}

		protected override void DeleteEntity(Contract resourceToDelete, Entities.Contract entityToDelete)
		{
			// Filter.Id is set to the contract's id so the reference handler below acts on this
			// contract; only the named period references are deleted explicitly before the
			// contract row.
			Authorization.AssertGlobalRight(RightsAttribute.DeleteContracts);
			Filter.Id.Set(entityToDelete.Id.Value);
			
			Resource.ContractNamedPeriodReference.DeleteCollection();
			
			entityToDelete.Delete();

		    Resource.EventLog.LogEvent(string.Format("Avtal {0} raderat.", entityToDelete.Name), EventType.DeletedResource);

			Notify.ResourceDeleted(this, Filter.Id.Value);
		}

		/// <summary>
		/// Chooses the contract set by the first context id present, in the order contract,
		/// employee, resource membership, organizational unit, then none. Each branch checks the
		/// matching read right and returns EmptyQuery when it is missing.
		/// </summary>
		public override EntityQuery GetQuery()
		{
			var query = new ContractEntityQuery();

			if (ResourceContext.ContractId.HasValue)
			{
				if (!Authorization.TryAssertGlobalRight(RightsAttribute.ReadContracts))
				{
					return EmptyQuery;
				}
				query.Query = QueryContext.Entities.Contract.Load(o => o.Id == ResourceContext.ContractId.Value);
			}
			else if (ResourceContext.EmployeeId.HasValue)
			{
				if (!Authorization.TryAssertEmployeeRight(ResourceContext.EmployeeId.Value, RightsAttribute.ReadContracts))
				{
					return EmptyQuery;
				}
				// Contracts are those of employments partially valid in the view period, so one
				// employee can yield several contracts.
				query.Query = QueryContext.Entities.Contract.Load(o => o.EmploymentOrNullByContract.PartiallyValidDuring(QueryContext.ViewPeriod) & o.EmploymentOrNullByContract.Oid_EmploymentOrNull.EmpId == ResourceContext.EmployeeId.Value);
			}
			else if (ResourceContext.ResourceMembershipId.HasValue)
			{
				if (!Authorization.TryAssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, RightsAttribute.ReadContracts))
				{
					return EmptyQuery;
				}
				query.Query = QueryContext.Entities.Contract.Load(o => o.EmploymentOrNullByContract.PartiallyValidDuring(QueryContext.ViewPeriod) & o.EmploymentOrNullByContract.Oid_EmploymentOrNull.ResourceMembershipOIDOrNullByOid_EmploymentId.Id == ResourceContext.ResourceMembershipId.Value);
			}
			else if (ResourceContext.OrganizationalUnitId.HasValue)
			{
				if (!Authorization.TryAssertOrganizationalUnitRight(ResourceContext.OrganizationalUnitId.Value, RightsAttribute.ReadContracts))
				{
					return EmptyQuery;
				}
				// This branch checks the unit right but then loads all contracts ordered by name,
				// as the global branch does.
				query.Query = QueryContext.Entities.Contract.Load(null, s => s.Name.Ascending());
			}
			else
			{
				if (!Authorization.TryAssertGlobalRight(RightsAttribute.ReadContracts))
				{
					return EmptyQuery;
				}
				query.Query = QueryContext.Entities.Contract.Load(null, s => s.Name.Ascending());
			}

			// Child queries are attached after whichever branch ran; GetResultsInternal runs each
			// once and indexes it by contract id.
			query.ReasonGroupQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractReason);
			query.AccountGroupQuery = QueryContext.ViewFilter.TryGetQuery(Resource.AccountGroup);
			query.NamedPeriodReferenceQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractNamedPeriodReference);
			query.ScheduleIntervalReferenceQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractScheduleIntervalTypeReference);
			query.AccountReferenceQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractAccountReference);
			query.RegistrationReasonReferenceQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractRegistrationReasonReference);
			query.RuleQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ContractRule);

			return query;
		}

       /// <summary>
       /// Holds the contract sequence and the child queries; results are produced lazily when
       /// enumerated.
       /// </summary>
       public class ContractEntityQuery : EntityQuery
       {
          public IEnumerable<Entities.Contract> Query { get; set; }
          public EntityHandler<Contract2ReasonGroup, ContractReasonGroup, ResourceFilter>.EntityQuery ReasonGroupQuery { get; set; }
		  public EntityHandler<Entities.AccountGroup, Bocif.AccountGroup, IdentifierResourceFilter>.EntityQuery AccountGroupQuery { get; set; }
		  public EntityHandler<Contract2NamedDateSet, NamedPeriodReference, ResourceFilter>.EntityQuery NamedPeriodReferenceQuery { get; set; }
		  public EntityHandler<Contract2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>.EntityQuery ScheduleIntervalReferenceQuery { get; set; }
          public EntityHandler<Contract2Account, AccountReference, ResourceFilter>.EntityQuery AccountReferenceQuery { get; set; }
          public EntityHandler<Contract2RegistrationReason, RegistrationReasonReference, ResourceFilter>.EntityQuery RegistrationReasonReferenceQuery { get; set; }
          public EntityHandler<RalnerelInstance, ContractRule, IdentifierResourceFilter>.EntityQuery RuleQuery { get; set; }

          protected override IEnumerable<KeyValuePair<Entities.Contract, WebTime.Bocif.Contract>> GetResultsInternal()
			{
				// Materializes the contracts once; when there are none, no child query is run.
				var contracts = Query.ToList();
				if (contracts.Count == 0)
					yield break;

		      // Each child query is run once for the whole result and grouped by ContractId, so
		      // the per-contract lookups below are index hits rather than one query per contract.
		      // A contract with no entries gets null, not an empty array.
		      var contractReasonGroups = ReasonGroupQuery.GetIndexedResultsOrNull<int, Contract2ReasonGroup, ContractReasonGroup, ResourceFilter>(r => r.ContractId);

		      // Manual transaction groups are computed from the first contract only and shared by
		      // every contract in the result.
		      var accountGroups = GetManualTransactionGroups(contracts[0].Id.Value, AccountGroupQuery.GetResourceArrayOrNull());

		      var namedPeriodReferences = NamedPeriodReferenceQuery.GetIndexedResultsOrNull<int, Contract2NamedDateSet, NamedPeriodReference, ResourceFilter>(r => r.ContractId);
		      var scheduleIntervalReferences = ScheduleIntervalReferenceQuery.GetIndexedResultsOrNull<int, Contract2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>(r => r.ContractId);
             
              var accountReferences = AccountReferenceQuery.GetIndexedResultsOrNull<int, Contract2Account, AccountReference, ResourceFilter>(r => r.ContractId);
             var registrationReasonReferences = RegistrationReasonReferenceQuery.GetIndexedResultsOrNull<int, Contract2RegistrationReason, RegistrationReasonReference, ResourceFilter>(r => r.ContractId);
           var rules = RuleQuery.GetIndexedResultsOrNull<int, RalnerelInstance, ContractRule, IdentifierResourceFilter>(r => r.ContractId);
           
				foreach (var contractEntity in contracts)
				{
                    // The stored Uri is mapped back to a type name; a contract whose Uri matches
                    // no cached type ends enumeration with an exception.
                    var contractTypeIdentifier = QueryContext.ContractCache.GetContractTypes().Where(c => c.Uri == contractEntity.UriConfig).FirstOrNull();
                    if (contractTypeIdentifier == null)
                    {
                        throw new InvalidValueException(string.Format("Okänd avtalstyp: {0}.", contractEntity.UriConfig));
                    }

                    var contractReferences = new ContractReferenceCollection
				                             {
				                                   NamedPeriodReferences = namedPeriodReferences.GetValueOrNull(contractEntity.Id.Value)?.ToArray(),
				                                   ScheduleIntervalTypeReferences = scheduleIntervalReferences.GetValueOrNull(contractEntity.Id.Value)?.ToArray(),
                                                   AccountReferences = accountReferences.GetValueOrNull(contractEntity.Id.Value)?.ToArray(),
                                                  RegistrationReasonReferences = registrationReasonReferences.GetValueOrNull(contractEntity.Id.Value)?.ToArray(),
				                                };

                    // The options are the stored configuration text, as the other handlers give theirs.
					yield return new KeyValuePair<Entities.Contract, WebTime.Bocif.Contract>(
					   contractEntity, new WebTime.Bocif.Contract
                          {
							  Id = IdentifierTransformations.ToIdentifierArray(contractEntity.Id.Value),
							  Name = contractEntity.Name, 
							  Type = contractTypeIdentifier.Name, 
							  Options = contractEntity.Config,
							  RegistrationReasons = contractReasonGroups.GetValueOrNull(contractEntity.Id.Value)?.ToArray(),
						     ManualTransactionAccountGroups = accountGroups,
						     References = contractReferences,
						     Rules = rules.GetValueOrNull(contractEntity.Id.Value)?.ToArray()
					      });
				}
			}
          
          /// <summary>
          /// Reduces account groups to the accounts the contract marks for manual transactions.
          /// Null groups give null, and a null account list returns the groups unfiltered.
          /// Otherwise a group is kept only when it has matching items, and only those items are
          /// kept. Example: groups A{1,2} and B{3} with manual accounts {2} yield only A, holding
          /// account 2.
          /// </summary>
          private Bocif.AccountGroup[] GetManualTransactionGroups(int contractId, Bocif.AccountGroup[] accountGroups)
		  {
		      if (accountGroups == null)
		      {
		          return null;
		      }
		      
            var manualTransactionAccounts = ContractCache.GetContract(contractId).GetManualTransactionAccounts();
		      if (manualTransactionAccounts == null)
		      {
		          return accountGroups;
		      }

		      var manualAccountIds = new HashSet<int>(manualTransactionAccounts.Distinct());
	        return
		        accountGroups
		          .Where(g => g.Items != null && g.Items.Any(a => manualAccountIds.Contains(IdentifierTransformations.ToInternalId(a.Id).Value)))
		          .Select(g => new Bocif.AccountGroup
                             {
                                Id = g.Id,
		                            Name = g.Name,
                                Domain = g.Domain,
		                            Items = g.Items.Where(a => manualAccountIds.Contains(IdentifierTransformations.ToInternalId(a.Id).Value)).ToList().ToArray(),
		                          }).ToList().ToArray();
		  }
	   }
	}
}
