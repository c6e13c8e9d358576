using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Handler for list of CalcEngineTypes. Identifiers and info data are taken from the calculation engine cache
	/// </summary>
	public class CalcEngineTypeEntityHandler : ManagedEntityHandler<CalcEngineTypeIdentifier, CalcEngineType, NameResourceFilter>
	{
		public override EntityQuery GetQuery()
		{
			// Without the global right the caller gets an empty list rather than an error, so the
			// screen still loads.
			if (!Authorization.TryAssertGlobalRight(Rights.ViewCalculationEngines))
			{
				return EmptyQuery;
			}
			return new CalcEngineTypeEntityQuery();
		}

		public class CalcEngineTypeEntityQuery : EntityQuery
		{
			protected override IEnumerable<KeyValuePair<CalcEngineTypeIdentifier, CalcEngineType>> GetResultsInternal()
			{
				// Sorted by name with ordinal-free string CompareTo; the cached engine types are
				// copied into fresh entries holding only name and version.
				return QueryContext.CalcEngineCache.GetCalcEngineTypes().OrderBy((a, b) => a.Name.CompareTo(b.Name)).Select(t => QueryResult(t, new CalcEngineType
				{
					Name = t.Name, 
					Version = t.Version
				}));
			}
		}
	}
}
