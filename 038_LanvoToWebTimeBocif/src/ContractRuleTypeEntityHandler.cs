using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Handler for ContractRuleTypes when viewing contractrule identifiers in a list. Identifiers and info data are taken from the contract cache
	/// </summary>
	public class ContractRuleTypeEntityHandler : ManagedEntityHandler<RuleTypeIdentifier, ContractRuleType, NameResourceFilter>
	{
		public override EntityQuery GetQuery()
		{
			// Rule types are guarded by the contracts right, not a separate rule right, so both
			// lists appear or vanish together.
			if (!Authorization.TryAssertGlobalRight(Rights.ViewContracts))
			{
				return EmptyQuery;
			}
			return new ContractRuleTypeEntityQuery();
		}

		public class ContractRuleTypeEntityQuery : EntityQuery
		{
			protected override IEnumerable<KeyValuePair<RuleTypeIdentifier, ContractRuleType>> GetResultsInternal()
			{
				// Sorted by name; each cached rule type is copied into a fresh entry holding only
				// name and version.
				return QueryContext.ContractCache.GetRuleTypes().OrderBy((a, b) => a.Name.CompareTo(b.Name)).Select(t => QueryResult(t, new ContractRuleType
				{
					Name = t.Name, 
					Version = t.Version
				}));
			}
		}
	}
}
