using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Handler for ContractTypes when viewing contract identifiers in a list. Identifiers and info data are taken from the contract cache
	/// </summary>
	public class ContractTypeEntityHandler : ManagedEntityHandler<ContractTypeIdentifier, ContractType, NameResourceFilter>
	{
		public override EntityQuery GetQuery()
		{
			// Without the global right the caller gets an empty list rather than an error, so the
			// screen still loads.
			if (!Authorization.TryAssertGlobalRight(Rights.ViewContracts))
			{
				return EmptyQuery;
			}
			return new ContractTypeEntityQuery();
		}

		public class ContractTypeEntityQuery : EntityQuery
		{
			protected override IEnumerable<KeyValuePair<ContractTypeIdentifier, ContractType>> GetResultsInternal()
			{
				// Sorted by name; each cached contract type is copied into a fresh entry holding
				// only name and version.
				return QueryContext.ContractCache.GetContractTypes().OrderBy((a, b) => a.Name.CompareTo(b.Name)).Select(t => QueryResult(t, new ContractType
				{
					Name = t.Name, 
					Version = t.Version
				}));
			}
		}
	}
}
