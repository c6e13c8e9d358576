using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Text;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	/// <summary>
	/// Contains methods for working with tree items.
	/// </summary>
	static class ItemHelper
	{
		private static readonly string PathSeparator = "\\";

		/// <summary>
		/// Gets tree children items to a parent item using the TreeReference class in a ReferenceValueDescription.
		/// </summary>
		/// <param name="description">The description to use for getting the references.</param>
		/// <param name="parent">The parent item.</param>
		/// <returns>A list of children items.</returns>
		public static List<Item> GetTreeChildren(ItemDescription description, Item parent)
		{
			TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(description);
			if (treeReference == null)
			{
				throw new ArgumentException(string.Format("Item descriptor {0} does not represent a tree.", description.Uri));
			}
			return GetItemsWithPredicate(parent, treeReference.Predicate.List, treeReference.KeyValueList ,description.Uri, false, null);
		}

		/// <summary>
		/// Gets the materlialized children count of a tree item using the <see cref="ItemDescription"/> descriptor and the item.
		/// </summary>
		public static int GetTreeChildrenCount(ItemDescription description, Item parent)
		{
			TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(description);
			if (treeReference == null)
			{
				throw new ArgumentException(string.Format("Item descriptor {0} does not represent a tree.", description.Uri));
			}
			return GetItemCountWithPredicate(parent, treeReference.Predicate.List, treeReference.KeyValueList, description.Uri, false, null);
		}

		/// <summary>
		/// Gets the tree parent to a child item using the TreeReference class in a ReferenceValueDescription.
		/// </summary>
		/// <param name="description">The description to use for getting the references.</param>
		/// <param name="child">The child item.</param>
		/// <returns>The parent item.</returns>
		public static Item GetTreeParent(ItemDescription description, Item child)
		{
			TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(description);
			if (treeReference == null)
			{
				throw new ArgumentException(string.Format("Item descriptor {0} does not represent a tree.", description.Uri));
			}
			List<Item> items = GetItemsWithPredicate(child, treeReference.Predicate.List, treeReference.KeyValueList, description.Uri, true, null);
			// Only the first parent is used when several items match.
			if (items.Count > 0)
			{
				return items[0];
			}
			return null;
		}

		/// <summary>
		/// Gets reference items from the source item using the predicate in a reference.
		/// </summary>
		/// <param name="reference">The reference to use to find reference items.</param>
		/// <param name="source">The item holding the reference predicate items.</param>
		/// <returns>The current reference items.</returns>
		public static List<Item> GetReferenceItems(ReferenceValueDescription reference, ItemDescription description, Item source)
		{
			return GetItemsWithPredicate(source, reference.Predicate.List, reference.KeyValueList, description.Uri, false,  null);
		}

		/// <summary>
		/// Gets reference items from the source item using the predicate in a reference.
		/// </summary>
		/// <param name="reference">The reference to use to find reference items.</param>
		/// <param name="source">The item holding the reference predicate items.</param>
		/// <returns>The count of possible reference items.</returns>
		public static int GetReferenceItemCount(ReferenceValueDescription reference, ItemDescription description, Item source)
		{
			return GetItemCountWithPredicate(source, reference.Predicate.List, reference.KeyValueList, description.Uri, false, null);
		}
		
		/// <summary>
		/// Schedules a count of possible reference items.
		/// </summary>
		/// <param name="scope">The invocation scope to use.</param>
		/// <param name="callback">The callback to report to.</param>
		/// <param name="state">The state to call back with.</param>
		/// <param name="source">The item holding the reference predicate items.</param>
		/// <param name="predicates">The list of predicates to match on.</param>
		public static void BeginGetReferenceItemCount(IInvocationScope scope, InvocationResultCallback callback, object state, Item source, List<AsyncPredicateDescription> predicates)
		{
			List<AsyncItemSource> items = new List<AsyncItemSource>();

			int index = 0;
			foreach (AsyncPredicateDescription predicate in predicates)
			{
				// The count key is checked before the preloaded list, so a stored count wins even
				// when a list is also present.
				int? preloadedItemsCountKey = GetPreloadedItemsCount(source, predicate.PreloadedItemsCountKey);
				Item[] preloadedItems = GetPreloadedItems(source, predicate.PreloadedItemsKey);
				if (preloadedItemsCountKey.HasValue == true)
				{
					// Preloaded results are reported synchronously with their index and the total,
					// so callers must accept callbacks before this method returns and in any order
					// relative to queued ones.
					callback(state, index, predicates.Count, preloadedItemsCountKey.Value);
				}
				else if (preloadedItems != null)
				{
					callback(state, index, predicates.Count, preloadedItems.Length);
				}
				else
				{
					// The delegate returns the provider itself so it can be handed to the queued
					// request and used later.
					IItem iitem = UserSession.Current.Invoke(LocalizedStrings.LabelLoading, predicate.ItemDescription.Uri, null, delegate(IItem iitemProvider)
					{
						return iitemProvider;
					});

					items.Add(new AsyncItemSource()
					{
						IItem = iitem,
						Predicate = GetPredicate(source, predicate.Predicates.List, false, null),
						ResultIndex = index,
						ResultCount = predicates.Count
					});
				}

				index++;
			}

			// do we have async items to fetch?
			if (items.Count > 0)
			{
				// perform async call
				UserSession.Current.EnqueueInvocation(new GetReferenceItemCountAsyncRequest(scope, callback, state, items));
			}
		}

		/// <summary>
		/// Saves the given cached list for future use.
		/// </summary>
		/// <param name="root">The current root item.</param>
		/// <param name="cacheName">The name to save the cached list as.</param>
		/// <param name="valueList">The cached list to save.</param>
		public static void SaveCache(ItemContainer root, string cacheName, TSItemList valueList)
		{
			ItemCacheCollection.Add(cacheName, new ItemCache() { CacheKey = cacheName, ValueList = valueList });
		}

		/// <summary>
		/// Gets a cached item list with the specified cache name.
		/// </summary>
		/// <param name="root">The current root item.</param>
		/// <param name="cacheName">The cache to retrieve a value from.</param>
		/// <returns>The cached value.</returns>
		public static TSItemList GetCache(ItemContainer root, string cacheName)
		{
			// Get returns null for an unknown name, so this throws for a cache that was never
			// saved.
			return ItemCacheCollection.Create().Get(cacheName).ValueList;
		}

		/// <summary>
		/// Gets reference items either from cache or from the root item of the provided container.
		/// </summary>
		/// <param name="description">The description of the item to use for getting references.</param>
		/// <param name="itemContainer">The container the description and item belongs to.</param>
		/// <returns>A list of reference items.</returns>
		public static List<Item> GetReferenceItemsWithCache(ReferenceValueDescription reference, ItemDescription description, ItemContainer itemContainer, string exclude)
		{
			ItemCache itemCache = ItemCacheCollection.Create().Get(reference.KeyCache);
			if (ReferenceEquals(itemCache, null) == false)
			{
				// A copy is returned so callers cannot change the cached list.
				return new List<Item>(itemCache.ValueList.CurrentValueList);
			}
			List<Item> items = GetItemsWithPredicate(itemContainer.Item, reference.Predicate.List, reference.KeyValueList, description.Uri, false, exclude);
			// The cache is keyed only by the reference's cache key, so the source item and exclude
			// value do not separate entries.
			ItemCacheCollection.Add(reference.KeyCache, new ItemCache() { CacheKey = reference.KeyCache, ValueList = new TSItemList(items) });
			return items;
		}

		/// <summary>
		/// Gets reference items from the source item using the predicate in a reference.
		/// </summary>
		/// <param name="reference">The reference to use to find reference items.</param>
		/// <param name="source">The item holding the reference predicate items.</param>
		/// <param name="exclude">The name of a relation to exclude from the predicate.</param>
		/// <returns>The current reference items.</returns>
		public static List<Item> GetReferenceItems(ReferenceValueDescription reference, ItemDescription description, Item source, string exclude)
		{
			return GetItemsWithPredicate(source, reference.Predicate.List, reference.KeyValueList, description.Uri, false, exclude);
		}

		/// <summary>
		/// Gets the source references of a target item using the specified reference and target description.
		/// </summary>
		/// <param name="reference">The reference to use to find source items.</param>
		/// <param name="targetUri">The uri of the target item description.</param>
		/// <param name="target">The target item.</param>
		/// <returns>A list of source items.</returns>
		public static List<Item> GetSourceItems(ReferenceValueDescription reference, string targetUri, Item target)
		{
			return GetItemsWithPredicate(target, reference.Predicate.List, reference.KeyValueList, targetUri, true, null);
		}

		/// <summary>
		/// Gets item from a predicate relation.
		/// </summary>
		/// <param name="source">The remote item of the predicate relation.</param>
		/// <param name="predicates">A read-only list of predicate relations.</param>
		/// <param name="uri">The item to perform the predicate search with.</param>
		/// <returns>The item with the predicate applied to it.</returns>
		private static List<Item> GetItemsWithPredicate(Item source, List<Relation> predicates, string preloadedValuekey, string uri, bool flip, string exclude)
		{
			// Preloaded values win over a remote call; an empty preloaded list is returned as an
			// empty result, not treated as absent.
			Item[] preLoadedItems = GetPreloadedItems(source, preloadedValuekey);
			if(preLoadedItems != null)
			{
				return new  List<Item>(preLoadedItems);
			}
			// Only the first relation is logged; an empty predicate list throws here before any
			// call is made.
			using (Logger.WriteTime("GetItemsWithPredicate({0} [{1}->{2}])", uri, predicates[0].Here, predicates[0].There))
			{
				PredicateItem predicate = GetPredicate(source, predicates, flip, exclude);
				List<Item> items = UserSession.Current.Invoke(LocalizedStrings.LabelLoading, uri, null, delegate(IItem iitem) 
				{
					return iitem.GetItems(predicate); 
				});
				return items;
			}
		}

		/// <summary>
		/// Gets item count from a predicate relation.
		/// </summary>
		/// <param name="source">The remote item of the predicate relation.</param>
		/// <param name="predicates">A read-only list of predicate relations.</param>
		/// <param name="uri">The item to perform the predicate search with.</param>
		/// <returns>The count of items with the predicate applied to it.</returns>
		private static int GetItemCountWithPredicate(Item source, List<Relation> predicates, string preloadedValuekey, string uri, bool flip, string exclude)
		{
			// Same rule as for items: a present preloaded list, even empty, gives its length and
			// skips the remote count.
			Item[] preLoadedItems = GetPreloadedItems(source, preloadedValuekey);
			if (preLoadedItems != null)
			{
				return preLoadedItems.Length;
			}
			using (Logger.WriteTime("GetItemCountWithPredicate({0} [{1}->{2}])", uri, predicates[0].Here, predicates[0].There))
			{
				PredicateItem predicate = GetPredicate(source, predicates, flip, exclude);
				int count = UserSession.Current.Invoke(LocalizedStrings.LabelLoading, uri, null, delegate(IItem iitem) 
				{
					return iitem.GetItemsCount(predicate); 
				});
				return count;
			}
		}

		/// <summary>
		/// Gets a new <see cref="PredicateItem"/> by using the provided list of <see cref="Relation"/>s to collect data from the source.
		/// </summary>
		/// <param name="source">The item used collect predicate data from.</param>
		/// <param name="predicates">A list of predicates.</param>
		/// <returns>A new predicate item with data.</returns>
		private static PredicateItem GetPredicate(Item source, List<Relation> predicates, bool flip, string exclude)
		{
			PredicateItem predicate = new PredicateItem();
			foreach (Relation relation in predicates)
			{
				if (exclude != null)
				{
					// With flip the roles of Here and There swap, so the excluded relation is
					// matched on the side read from the source.
					if ((flip ? relation.There : relation.Here) == exclude)
					{
						continue;
					}
				}

				// A null source produces a predicate whose every key is bound to a null identity,
				// which is how root items are requested.
				predicate.Add(flip ? relation.Here : relation.There, ReferenceEquals(source, null) ? TSIdent.Null() : source.ValueList[flip ? relation.There : relation.Here]);
			}
			return predicate;
		}

		/// <summary>
		/// Gets a new <see cref="PredicateItem"/> by using the provided list of keys to collect data from the current item.
		/// </summary>
		/// <param name="predicateKeys">A list of predicate keys.</param>
		/// <param name="currentItem">The item used collect predicate data from.</param>
		/// <returns>A new predicate item with data.</returns>
		public static PredicateItem GetPredicate(List<string> predicateKeys, Item currentItem)
		{
			PredicateItem predicate = new PredicateItem();
			foreach (string key in predicateKeys)
			{
				predicate.Add(key, currentItem.ValueList[key]);
			}
			return predicate;
		}

		/// <summary>
		/// Gets a new <see cref="PredicateItem"/> that is a copy of the corrent item.
		/// </summary>
		/// <param name="currentItem">The current item.</param>
		/// <returns>A new predicate item with data.</returns>
		public static PredicateItem GetPredicate(Item currentItem)
		{
			PredicateItem predicate = new PredicateItem();
			predicate.Name = currentItem.Name;
			predicate.IsHidden = currentItem.IsHidden;
			foreach(KeyValuePair<string, TSValue> value in currentItem.ValueList)
			{
				predicate.Add(value.Key, value.Value);
			}
			return predicate;
		}

		/// <summary>
		/// Gets the value of an item based on the predicate relation.
		/// </summary>
		/// <param name="remoteItem">The remote item that the remote end of the predicate relation references.</param>
		/// <param name="reference">The reference description to use to look up data.</param>
		/// <returns>The current value if found; otherwise an exception is thrown.</returns>
		public static TSValue GetRemoteValueForPredicate(Item remoteItem, ReferenceValueDescription reference)
		{
			Relation matchingPredicate = null;
			// Scans all relations and keeps the last match, so with duplicate Here keys the later
			// relation wins.
			foreach (Relation predicate in reference.Predicate.List)
			{
				if (predicate.Here == reference.Key)
				{
					matchingPredicate = predicate;
				}
			}
			if (matchingPredicate == null)
			{
				throw new ArgumentException("No matching predicate relation was found.");
			}
			return remoteItem.ValueList[matchingPredicate.There];
		}

		/// <summary>
		/// Gets a string to use when displaying the item.
		/// </summary>
		/// <param name="description">The description of the item.</param>
		/// <param name="item">The item that has been loaded.</param>
		public static string GetItemName(ItemDescription description, Item item)
		{
			// A name given by reference resolves recursively through the referenced description;
			// names can chain across several descriptions.
			if (description.DescriptionName is ReferenceValueDescription)
			{
				using (Logger.WriteTime("GetItemName({0})", description.Uri))
				{
					ReferenceValueDescription reference = (ReferenceValueDescription)description.DescriptionName;
					ItemDescription remoteDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);
					List<Item> items = GetReferenceItems(reference, remoteDescription, item);
					// Exactly one item must match; zero or several is an error rather than picking
					// the first.
					if (items.Count != 1)
					{
						throw new ArgumentException("The name descriptor reference did not return a single item.");
					}
					return GetItemName(remoteDescription, items[0]);
				}
			}
			else
			{
				// Both a missing name and a null name value render as an empty string.
				if (ReferenceEquals(item.Name, null) == false && item.Name.IsNull == false)
				{
					return item.Name.ToString();
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets a string to use when displaying the item.
		/// </summary>
		/// <param name="description">The description of the item.</param>
		/// <param name="item">The item that has been loaded.</param>
		public static void BeginGetItemName(IInvocationScope scope, InvocationResultCallback callback, object state, ItemDescription description, Item item)
		{
			if (description.DescriptionName is ReferenceValueDescription)
			{
				ReferenceValueDescription reference = (ReferenceValueDescription)description.DescriptionName;
				Item[] items = GetPreloadedItems(item, reference.KeyValueList);
				if (items != null)
				{
					if (items.Length > 0)
					{
						// A preloaded name list uses its first entry and ignores any others; an
						// empty list, a missing name and a null name value report an empty name.
						callback(state, 0, 1, (ReferenceEquals(items[0].Name, null) == false && items[0].Name.IsNull == false) ? items[0].Name.ToString() : string.Empty);
					}
					else
					{
						callback(state, 0, 1, string.Empty);
					}
				}
				else
				{
					ItemDescription remoteDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);

					IItem iitem = UserSession.Current.Invoke(LocalizedStrings.LabelLoading, remoteDescription.Uri, null, delegate(IItem iitemx)
					{
						return iitemx;
					});

					UserSession.Current.EnqueueInvocation(new GetItemNameWithPredicateAsyncRequest(scope, callback, state, iitem, GetPredicate(item, reference.Predicate.List, false, null)));
				}
			}
			else
			{
				// As in GetItemName, a missing name and a null name value render as an empty string.
				callback(state, 0, 1, (ReferenceEquals(item.Name, null) == false && item.Name.IsNull == false) ? item.Name.ToString() : string.Empty);
			}
		}

		/// <summary>
		/// Creates a string from the current value and description to use when displaying the value.
		/// </summary>
		/// <param name="item">The current item.</param>
		/// <param name="valueDescription">The value description.</param>
		/// <param name="value">The current value.</param>
		/// <returns>A string that contains data displayable to a user.</returns>
		public static string GetValueString(Item item, ValueDescription valueDescription, TSValue value)
		{
			if (valueDescription is ReferenceValueDescription)
			{
				// A null reference is shown as the not-selected option without any remote lookup.
				if (value.IsNull)
				{
					return LocalizedStrings.OptionNotSelected;
				}
				ReferenceValueDescription reference = (ReferenceValueDescription)valueDescription;
				ItemDescription remoteDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);
				List<Item> items = GetReferenceItems(reference, remoteDescription, item);
				if (items.Count != 1)
				{
					// Zero or several matches are shown as a descriptive placeholder instead of
					// throwing, so a broken reference still renders.
					return string.Format("<Reference Key:{0} Value:{1} missing in {2}>", reference.Key, value.ToString(), reference.Uri);
				}
				return GetItemName(remoteDescription, items[0]);
			}
			else if (valueDescription is DateSetValueDescription)
			{
				DateSetValueDescription dateSetValueDescription = (DateSetValueDescription)valueDescription;
				DateSetEditorTest.DateSetEditor dateSetEditor = null;
				// The named date set stays registered for the whole parse and description, and is
				// released when the block ends.
				using (DateSetValueEditor.LanvoToNamedDateSet.Register(dateSetValueDescription.NamedDateSetURI, false))
				{
					try
					{
						dateSetEditor = new DateSetEditorTest.DateSetEditor(dateSetValueDescription.Operands);
						dateSetEditor.ParseDateSet(((TSDateSet)value).CurrentVal);
						return dateSetEditor.GetDateSetDescription();
					}
					catch
					{
						// Any failure to parse or describe the date set falls back to a fixed
						// label rather than propagating.
						return "Datumset";
					}
					finally
					{
						dateSetEditor?.Dispose();
					}
				}
				
			}
			if (value.IsNull == true)
			{
				return string.Empty;
			}
			return value.ToString();
		}

		/// <summary>
		/// Checks whether any Relation:s There property matches the supplied key.
		/// </summary>
		/// <param name="relations">A collection of Relation.</param>
		/// <param name="key">The key to check for.</param>
		/// <returns>True if a Relation in the collection has a match for the supplied key; otherwise false.</returns>
		public static bool RelationsContainThere(IEnumerable<Relation> relations, string key)
		{
			foreach (Relation relation in relations)
			{
				if (relation.There == key)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tries to get a key value list for a child within the scope of a parent description.
		/// </summary>
		/// <param name="parentDescription">The parent description to look in.</param>
		/// <param name="uriChildDescription">The child description to look for.</param>
		/// <param name="keyValueList">The value to return if the child description is found.</param>
		/// <returns>True if the key value list was found; otherwise false.</returns>
		public static bool TryGetKeyValueList(ItemDescription parentDescription, string uriChildDescription, out string keyValueList)
		{
			keyValueList = string.Empty;

			// Search order is value groups, then detailed inline references, then inline
			// references; the first match with a non-empty key value list wins.
			foreach (ValueGroupDescription group in parentDescription.GroupList)
			{
				foreach (ValueDescription descr in group.DescrList)
				{
					ReferenceValueDescription reference = descr as ReferenceValueDescription;
					if ((reference != null) && !string.IsNullOrEmpty(reference.KeyValueList) && reference.Uri.Equals(uriChildDescription))
					{
						keyValueList = reference.KeyValueList;
						return true;
					}
				}
			}

			foreach (ReferenceValueDescription inlinereference in parentDescription.InlineListDetailed)
			{
				if (!string.IsNullOrEmpty(inlinereference.KeyValueList) && inlinereference.Uri.Equals(uriChildDescription))
				{
					keyValueList = inlinereference.KeyValueList;
					return true;
				}
			}

			foreach (ReferenceValueDescription inlinereference in parentDescription.InlineList)
			{
				if (!string.IsNullOrEmpty(inlinereference.KeyValueList) && inlinereference.Uri.Equals(uriChildDescription))
				{
					keyValueList = inlinereference.KeyValueList;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the current container actually shows a preloaded list.
		/// </summary>
		/// <param name="itemContainer">The current item container.</param>
		public static bool IsPreloadedItem(ItemContainer itemContainer)
		{
			if (itemContainer.Parent == null)
			{
				return false;
			}
			// The child's collection description is looked up in the parent collection's
			// description.
			return IsPreloadedItem(itemContainer.Parent.ParentCollection.Description, itemContainer.ParentCollection.Description.UriDescription);
		}

		public static ItemContainer Parent(ItemContainer itemContainer)
		{
			return itemContainer.Parent;
		}

		/// <summary>
		/// Calls TryGetKeyValueList and returns true if the parent description contains the child description and it has a filled key value list.
		/// </summary>
		/// <param name="parentDescription">The parent description.</param>
		/// <param name="uriChildDescription">The child uri to look for.</param>
		/// <returns>True if the child description was found and it has a filled key value list; otherwise false.</returns>
		public static bool IsPreloadedItem(ItemDescription parentDescription, string uriChildDescription)
		{
			string keyValueList;
			if (TryGetKeyValueList(parentDescription, uriChildDescription, out keyValueList))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the preloaded item array for the given key.
		/// </summary>
		/// <param name="item">The current item.</param>
		/// <param name="key">The key for the preloaded item value.</param>
		/// <returns>A preloaded item array or null if non are found.</returns>
		private static Item[] GetPreloadedItems(Item item, string key)
		{
			if (ReferenceEquals(item, null) == true || key == null)
			{
				return null;
			}
			// A key that is present but holds another value type is a configuration error and
			// throws rather than falling back to a remote load.
			TSValue value = item.ValueList[key];
			if ((value is TSItemList) == false)
			{
				throw new ArgumentException(string.Format("Item value {0} is not a TSItemList.", key));
			}

			TSItemList b = (TSItemList)value;
			if (b.IsNull == true)
			{
				// A null list means loaded with no items, so callers get an empty array and do not
				// fetch remotely.
				return new Item[0];
			}
			return b.CurrentValueList;
		}

		/// <summary>
		/// Gets the preloaded item array count for the given key.
		/// </summary>
		/// <param name="item">The current item.</param>
		/// <param name="key">The key for the preloaded item value.</param>
		/// <returns>A preloaded item array count or null if non are found.</returns>
		private static int? GetPreloadedItemsCount(Item item, string key)
		{
			if (ReferenceEquals(item, null) == true || key == null)
			{
				return null;
			}
			TSValue value = item.ValueList[key];
			if ((value is TSInt32) == false)
			{
				throw new ArgumentException(string.Format("Item value {0} is not a TSInt32.", key));
			}

			TSInt32 b = (TSInt32)value;
			if (b.IsNull == true)
			{
				// A null count is reported as zero, so the value is never null once a key is
				// given.
				return 0;
			}
			return b.CurrentVal;
		}

		/// <summary>
		/// Creates an enumerable with named tree items in a flat format.
		/// </summary>
		/// <param name="reference">The item reference to use.</param>
		/// <param name="source">The source item.</param>
		/// <returns>The enumerable.</returns>
		public static IEnumerable<KeyValuePair<string, Item>> GetFlatTree(ReferenceValueDescription reference, ItemDescription description, Item source, string exclude)
		{
			// The tree reference is not checked for null here, so a description that is not a tree
			// throws NullReferenceException rather than ArgumentException.
			TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(description);
			List<Item> treeItems = ItemHelper.GetReferenceItems(reference, description, source, exclude);
			// With no preloaded key the tree is rebuilt from parent identities; otherwise each
			// item carries its children inline.
			if (string.IsNullOrEmpty(treeReference.KeyValueList))
			{
				return BuildFlatTreeFromReferences(description, treeReference, treeItems);
			}
			else
			{
				return BuildFlatTreeFromPreLoadedItems(description, treeReference, treeItems);
			}
		}

		/// <summary>
		/// Builds the flat tree using the tree items.
		/// </summary>
		/// <param name="description">The description of the this tree.</param>
		/// <param name="treeItems">The tree items to build from.</param>
		/// <returns>The resulting flat tree.</returns>
		public static IEnumerable<KeyValuePair<string, Item>> BuildFlatTreeFromReferences(ItemDescription description, TreeReferenceValueDescription treeReference, List<Item> treeItems)
		{
			// Groups items by the identity of their parent (the There value of the first predicate
			// relation), keeping the order in which the items arrived within each group.
			var childToParent = new Dictionary<TSIdent, List<KeyValuePair<string, Item>>>();
			foreach (Item child in treeItems)
			{
				TSIdent there = (TSIdent)child.ValueList[treeReference.Predicate.List[0].There];
				List<KeyValuePair<string, Item>> parent;
				if (childToParent.TryGetValue(there, out parent) == false)
				{
					parent = new List<KeyValuePair<string, Item>>();
					childToParent.Add(there, parent);
				}
				// The display name can trigger a remote lookup per item when the description names
				// through a reference.
				parent.Add(new KeyValuePair<string, Item>(ItemHelper.GetItemName(description, child), child));
			}
			var stack = new Stack<IEnumerator<KeyValuePair<string, Item>>>();
			TSIdent current = TSIdent.Null();
			// Roots are the items whose There value equals TSIdent.Null(); the tree is empty
			// when no item has a null parent.
			List<KeyValuePair<string, Item>> roots;
			if (childToParent.TryGetValue(current, out roots) == false)
			{
				yield break;
			}
			IEnumerator<KeyValuePair<string, Item>> enumerator = roots.GetEnumerator();
			while (true)
			{
				if (enumerator.MoveNext() == true)
				{
					StringBuilder path = new StringBuilder();
					// Stack<T> enumerates from the most recently pushed entry, so each ancestor
					// name is inserted at the front to build the path root first; for ancestors A
					// then B and current C the path is "A\B\C".
					foreach (IEnumerator<KeyValuePair<string, Item>> seek in stack)
					{
						path.Insert(0, seek.Current.Key + ItemHelper.PathSeparator);
					}
					path.Append(enumerator.Current.Key);
					yield return new KeyValuePair<string, Item>(path.ToString(), enumerator.Current.Value);
					// The child's Here value is the identity its own children carry in their There
					// value, so it becomes the key for the next level down.
					current = (TSIdent)enumerator.Current.Value.ValueList[treeReference.Predicate.List[0].Here];
					List<KeyValuePair<string, Item>> items;
					if (childToParent.TryGetValue(current, out items) == true)
					{
						stack.Push(enumerator);
						enumerator = items.GetEnumerator();
					}
				}
				else
				{
					if (stack.Count <= 0)
					{
						break;
					}
					enumerator = stack.Pop();
				}
			}
		}

		/// <summary>
		/// Builds the flat tree using the tree items.
		/// </summary>
		/// <param name="description">The description of the this tree.</param>
		/// <param name="treeItems">The tree items to build from.</param>
		/// <returns>The resulting flat tree.</returns>
		public static IEnumerable<KeyValuePair<string, Item>> BuildFlatTreeFromPreLoadedItems(ItemDescription description, TreeReferenceValueDescription treeReference, List<Item> treeItems)
		{
			var stack = new Stack<IEnumerator<Item>>();
			// Top-level items are the ones passed in; deeper levels are discovered only through
			// each item's preloaded child list.
			IEnumerator<Item> enumerator = treeItems.GetEnumerator();
			while (true)
			{
				if (enumerator.MoveNext() == true)
				{
					StringBuilder path = new StringBuilder();
					foreach (IEnumerator<Item> seek in stack)
					{
						// Names are recomputed for every ancestor on every yielded item, so deep
						// trees cost ancestors times items name lookups.
						path.Insert(0, ItemHelper.GetItemName(description, seek.Current) + ItemHelper.PathSeparator);
					}

					path.Append(ItemHelper.GetItemName(description, enumerator.Current));

					yield return new KeyValuePair<string, Item>(path.ToString(), enumerator.Current);

					// Children come from the item's own preloaded list; a null list value yields
					// an empty array, so only items with at least one child push a level.
					Item[] children = ItemHelper.GetPreloadedItems(enumerator.Current, treeReference.KeyValueList);
					if (children.Length > 0)
					{
						stack.Push(enumerator);
						enumerator = new List<Item>(children).GetEnumerator();
					}
				}
				else
				{
					if (stack.Count <= 0)
					{
						break;
					}
					enumerator = stack.Pop();
				}
			}
		}
	}
}
