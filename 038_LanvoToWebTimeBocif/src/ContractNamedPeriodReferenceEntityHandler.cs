/*
 * Maps links between a contract and a named period, each carrying a numeric value, to and from
 * Contract2NamedDateSet rows. The contract comes from ResourceContext.ContractId, which scopes
 * cache keys, creation and queries alike. Creation first creates or updates the named period
 * itself and stores its id on the link. Reads rebuild the period from the stored dataset id and
 * the loaded dataset name.
 */
using PRITANEX.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif 
{
	public class ContractNamedPeriodReferenceEntityHandler : ManagedEntityHandler<Contract2NamedDateSet, NamedPeriodReference, ResourceFilter>
	{
		/// <summary>
		/// Loads the dataset with each row, because GetResultsInternal reads q.Dataset.Name for
		/// every result.
		/// </summary>
		private Include<Contract2NamedDateSet.Operands> include = new Include<Contract2NamedDateSet.Operands>
		(
			i => (i.DatesetOrNull)
		);

		#region Override methods

		protected override IEnumerable<string> GetCacheKeys(NamedPeriodReference resource)
		{
			// Keys are produced only when contract, value and named period are all known;
			// otherwise the resource yields no keys. Contract 4, value 2 and an id with Source "S"
			// and Value "9" give "4$2$S$9".
			if (ResourceContext.ContractId != null && resource.ValueSpecified && resource.NamedPeriod != null)
			{
				if (resource.NamedPeriod.Id != null)
				{
					foreach (var id in resource.NamedPeriod.Id)
					{
						yield return CacheKey("ContractId+Value+NamedPeriodId", ResourceContext.ContractId + "$" + resource.Value + "$" + id.Source + "$" + id.Value);
					}
				}

				// A named period given by both ids and a name yields one key per id plus one name
				// key.
				if (resource.NamedPeriod.Name != null)
				{
					yield return CacheKey("ContractId+Value+NamedPeriodName", ResourceContext.ContractId + "$" + resource.Value + "$" + resource.NamedPeriod.Name);
				}
			}
		}

		protected override Contract2NamedDateSet CreateEntity(NamedPeriodReference resource)
		{
			Authorization.AssertGlobalRight(Rights.Kontrakt.Ret);

			Contract2NamedDateSet entity = QueryContext.Entities.Contract2NamedDateSet.New();

			if (ResourceContext.ContractId == null)
			{
				throw ValueMissingException.ForResource<NamedPeriodReference>("Contract");
			}

			entity.ContractId = ResourceContext.ContractId.Value;

			if (resource.NamedPeriod == null)
			{
				throw ValueMissingException.ForResource<NamedPeriodReference>("NamedPeriod");
			}

			// The named period is created or updated before the link is saved, and an unspecified
			// value is stored as 0.
			entity.DatesetId = Resource.NamedPeriod.CreateOrUpdate(resource.NamedPeriod);
			entity.Value = resource.ValueSpecified ? resource.Value : 0;
			
			entity.Save();

			return entity;
		}

		protected override void UpdateEntity(NamedPeriodReference resource, Contract2NamedDateSet entity)
		{
		}

		protected override void DeleteEntity(NamedPeriodReference resourceToDelete, Contract2NamedDateSet entityToDelete)
		{
			Authorization.AssertGlobalRight(Rights.Kontrakt.Ret);

			entityToDelete.Delete();
		}

		public override EntityQuery GetQuery()
		{
			if (!Authorization.TryAssertGlobalRight(Rights.Kontrakt.Læs))
			{
				return EmptyQuery;
			}

			var query = new ContractNamedPeriodReferenceEntityQuery();

			// Without a contract in the context, every link row is loaded.
			if (ResourceContext.ContractId != null)
			{
				query.Query = QueryContext.Entities.Contract2NamedDateSet.Load(o => o.ContractId == ResourceContext.ContractId.Value, include);
			}
			else
			{
				query.Query = QueryContext.Entities.Contract2NamedDateSet.Load((PRITANEX.Shared.Orm.Predicate<Contract2NamedDateSet.Operands>)null, include);
			}

			return query;
		}

		#endregion

		#region ContractNamedPeriodReferenceEntityQuery

		public class ContractNamedPeriodReferenceEntityQuery : EntityQuery
		{
			public IEnumerable<Contract2NamedDateSet> Query { get; set; }

			/// <summary>
			/// Every result marks its value as specified, so a stored 0 comes back as an explicit
			/// 0.
			/// </summary>
			protected override IEnumerable<KeyValuePair<Contract2NamedDateSet, NamedPeriodReference>> GetResultsInternal()
			{
				return Query
					.Select(q => QueryResult(q, new NamedPeriodReference
					{
						Value = q.Value,
						ValueSpecified = true,
						NamedPeriod = new NamedPeriod
						{
                            Id = IdentifierTransformations.ToIdentifierArray(q.DatesetId),
							Name = q.Dateset.Name
						}
					})
				);
			}
		}

		#endregion
	}
}
