/*
 * Adapts OUHistory records for a generic history tree: a unit's key is its unit id and its parent
 * is the parent id. Its validity runs From to To, with a missing end widened to DateTime.MinValue
 * or DateTime.MaxValue. HistoryTree.Create builds the tree from items and such a provider, with K
 * and V inferred from the arguments.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using System.Web;
using System.Xml.Serialization;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	public class OrganizationalUnitHistoryTreeValueProvider : IHistoryTreeValueProvider<int, OUHistory>
	{
		public static readonly IHistoryTreeValueProvider<int, OUHistory> Instance = new OrganizationalUnitHistoryTreeValueProvider();

		public int GetKey(OUHistory value)
		{
			return value.Oid_OUId;
		}

		public int? GetParent(OUHistory value)
		{
			return value.Oid_parentId;
		}

		public DateTime GetFromDate(OUHistory value)
		{
			return value.From ?? DateTime.MinValue;
		}

		public DateTime GetToDate(OUHistory value)
		{
			return value.To ?? DateTime.MaxValue;
		}
	}

	public static class HistoryTree
	{
		public static HistoryTree<K, V> Create<K, V>(IEnumerable<V> items, IHistoryTreeValueProvider<K, V> valueProvider)
			where K : struct
		{
			return new HistoryTree<K, V>(items, valueProvider);
		}
	}
}
