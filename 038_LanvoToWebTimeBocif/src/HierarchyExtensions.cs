/*
 * Builds a tree from a flat list. Entities are indexed by Id and grouped under their parent Id,
 * and a recursive converter then walks down from the roots. It turns each entity into a resource
 * given its parent's resource, attaches the converted children through setChildren, and sorts each
 * level when a sorter is given. Only top-level pairs are returned. An entity whose toResource
 * result is null is dropped with its subtree, and one whose parent is not in the list is never
 * reached.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System.Collections.Generic;

	using PRITANEX.Collections;
	using PRITANEX.Shared.Orm;
	using PRITANEX.Shared.DateSet;

    public static class HierarchyExtensions
    {
		public static IEnumerable<KeyValuePair<E, R>> ToHierarchy<E, R>(this IEnumerable<E> items, System.Func<E, int?> getParent, System.Action<R, R[]> setChildren, System.Comparison<E> sorter, System.Func<R, E, R> toResource) where E : DataEntity where R : class
		{
			var idIndex = items.IndexDistinct(i => i.Id.Value);
			var parentIndex = items.Index(i =>
			{
				var parent = getParent(i);
				// Widened to long so the root key long.MaxValue cannot equal any int parent id.
				var parentOrRoot = parent != null ? (long?) parent : null;
				return parentOrRoot.HasValue ? parentOrRoot.Value : rootIndex;
			}, i => i.Id.Value);
			
			System.Func<R, int?, IEnumerable<KeyValuePair<E, R>>> converter = null;
			converter = (p, parentId) =>
			{
				var values = new List<KeyValuePair<E, R>>();
				List<int> childIds;
				if (parentIndex.TryGetValue(parentId.HasValue ? parentId.Value : rootIndex, out childIds))
				{
					foreach (int childId in childIds)
					{
						var childEntity = idIndex[childId];
						R childResource = toResource(p, childEntity);
						if (childResource != null)
						{
							// Children are converted before this pair is added, so the tree is
							// built depth first.
							setChildren(childResource, converter(childResource, childId).Select(ch => ch.Value).ToList().ToArray());
							values.Add(KeyValuePair.New(childEntity, childResource));
						}
					}
				}
				if (sorter != null)
				{
					values.Sort((a, b) => sorter(a.Key, b.Key));
				}
				return values;
			};
			
			// Set children on ourselves (result are then passed down again)
			return converter(null, null);
		}

		/// <summary>
		/// Used to provide indexes to root elements (with no parent)
		/// </summary>
		private const long rootIndex = long.MaxValue;
    }
}
