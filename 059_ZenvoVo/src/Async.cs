/*
 * Holds small data carriers for predicate-based item requests, plus static helpers that load an
 * item description from a URI and inspect its value groups. ItemDescriptionHelper walks GroupList
 * and then each group's DescrList in order, so the first match in that order wins. It caches
 * tree-reference and identity lookups per description Uri for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PRITANEX.Shared.Items;
using System.Security.Cryptography;
using LanvoTo.WebTime.Bocif;

namespace ZenvoVo
{
	public class AsyncPredicateDescription
	{
		public ItemDescription ItemDescription { get; set;}
		public PredicateCollection Predicates { get; set;}
        public string PreloadedItemsKey { get; set; }
        public string PreloadedItemsCountKey { get; set; }
	}

	public class AsyncItemSource
	{
		public IItem IItem { get; set; }
		public PredicateItem Predicate { get; set; }
        public Item[] PreloadedItems { get; set; }
		/// <summary>
		/// ResultIndex and ResultCount are passed unchanged to the result callback. Result is
		/// filled in by the count request's Execute.
		/// </summary>
		public int ResultIndex { get; set; }
		public int ResultCount { get; set; }
		public int Result { get; set; }
	}

	public static class ItemDescriptionHelper
	{
		private static Dictionary<string, TreeReferenceValueDescription> treeReferenceCache =
			new Dictionary<string,TreeReferenceValueDescription>();
		private static Dictionary<string, ValueDescription> identCache =
			new Dictionary<string,ValueDescription>();

		public static ItemDescription GetItemDescription(string uri)
		{
			return GetItemDescription(uri, true);
		}

		public static ItemDescription GetItemDescription(string uri, bool allowAsync)
		{
			// The true path hands the fetch to the current session's Invoke with the loading
			// label. The false path resolves the provider and calls it directly on the calling
			// thread.
			if (allowAsync)
			{
				return UserSession.Current.Invoke<ItemDescription, IItemDescription>(
					LocalizedStrings.LabelLoading, uri, uri,
					delegate (IItemDescription descriptionProvider)
					{
						return descriptionProvider.GetItemDescription();
					});
			}
			else
			{
				return UserSession.Current.GetObject<IItemDescription>(uri).GetItemDescription();
			}
		}

		public static bool IsTree(ItemDescription description)
		{
			return GetTreeReference(description) != null;
		}

		public static TreeReferenceValueDescription GetTreeReference(ItemDescription description)
		{
			TreeReferenceValueDescription treeReference;
			// A null result is stored too, so a description without a tree reference is searched
			// once and later IsTree calls return false from the cache.
			if (!treeReferenceCache.TryGetValue(description.Uri, out treeReference))
			{
				treeReferenceCache[description.Uri] = treeReference =
					FindValueDescription<TreeReferenceValueDescription>(description);
			}
			return treeReference;
		}

		public static ValueDescription GetIdentity(ItemDescription description)
		{
			ValueDescription identity;
			if (!identCache.TryGetValue(description.Uri, out identity))
			{
				// FindIdentity throws when no identity exists, so nothing is stored and each later
				// call searches and throws again. ExistIdentity lets callers check first.
				identCache[description.Uri] = identity = FindIdentity(description);
			}
			return identity;
		}

		public static bool ExistIdentity(ItemDescription description)
		{
			foreach (ValueGroupDescription g in description.GroupList)
			{
				foreach (ValueDescription d in g.DescrList)
				{
					if (d.IsIdentity)
					{
						return true;
					}
				}
			}
			return false;
		}

		private static ValueDescription FindIdentity(ItemDescription description)
		{
			foreach (ValueGroupDescription g in description.GroupList)
			{
				foreach (ValueDescription d in g.DescrList)
				{
					if (d.IsIdentity)
					{
						return d;
					}
				}
			}
			throw new ArgumentException(string.Format("Type {0} has no identity.", description.Uri));
		}

		private static T FindValueDescription<T>(ItemDescription itemDescription) where T : ValueDescription
		{
			return FindValueDescription<T>(itemDescription, null);
		}

		public static T FindValueDescription<T>(ItemDescription itemDescription, string key) where T : ValueDescription
		{
			foreach (ValueGroupDescription g in itemDescription.GroupList)
			{
				foreach (ValueDescription d in g.DescrList)
				{
					if (key == null || key == d.Key)
					{
						// This is an exact type comparison, so a description whose runtime type
						// derives from T is not matched. A null key matches any key.
						if (d.GetType() == typeof(T))
						{
							return (T)d;
						}
					}
				}
			}
			return null;
		}
	}
}
