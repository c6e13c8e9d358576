/*
 * Sorts a sequence of data entities into ascending order of their Id values by passing a
 * comparison delegate to the collection library's OrderBy.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System.Collections.Generic;
	using PRITANEX.Shared.Orm;
	using PRITANEX.Shared.DateSet;
	using PRITANEX.Collections;

	public static class ContractExtensions
	{
		public static System.Collections.Generic.IEnumerable<T> OrderById<T>(this System.Collections.Generic.IEnumerable<T> items) where T : DataEntity
		{
			return items.OrderBy((a, b) =>
			{
				return a.Id.Value.CompareTo(b.Id.Value);
			});
        }
	}
}
