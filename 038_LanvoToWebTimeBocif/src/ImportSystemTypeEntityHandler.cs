/*
 * Lists import system types from the import cache, for callers holding the global read right;
 * others get an empty query. Each cached type's name and version are copied into a new resource.
 */
using System;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class ImportSystemTypeEntityHandler : ManagedEntityHandler<object, ImportSystemType, ResourceFilter>
	{
		public override EntityQuery GetQuery()
		{
			if (!Authorization.TryAssertGlobalRight(RightsValues.Read))
				return EmptyQuery;

			return new ImportSystemTypeEntityQuery();
		}

		public class ImportSystemTypeEntityQuery : EntityQuery
		{
			protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, ImportSystemType>> GetResultsInternal()
			{
				// The key is null because these types have no backing entity.
				return QueryContext.ImportCache.Types.Select(p => {
					ImportSystemType t = new ImportSystemType();
					t.Name = p.Name;
					t.Version = p.Version;
					return QueryResult(null, t);
				});
			}
		}
	}
}
