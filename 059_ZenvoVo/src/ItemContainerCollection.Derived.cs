/*
 * Concrete collections that yield item containers for tree roots or children, for every item of a
 * description, for the items reached through a reference from a source item, or for detail items.
 * Every enumeration fetches its items again, and Count asks for its number with a separate call
 * instead of enumerating. Tree and inline variants wrap items in tree or flat containers, and
 * detail variants wrap them in single or multi detail containers. SourceRelations tells the base
 * class which relations link these items back to their source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using System.Windows.Forms;

namespace ZenvoVo
{
	/// <summary>
	/// Has null source and description, enumerates nothing, reports zero, is not many and has no
	/// single item.
	/// </summary>
	public class EmptyItemContainerCollection : ItemContainerCollection
	{
		public EmptyItemContainerCollection() : base(null, null) { }
		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			yield break;
		}
		public override int Count { get { return 0; } }
		public override bool IsMany { get { return false; } }
		public override ItemContainer SingleOrNull { get { return null; } }
	}
	public class TreeItemContainerCollection : ItemContainerCollection
	{
		/// <summary>
		/// Its predicate supplies SourceRelations, and child collections built from this one share
		/// it through the second constructor.
		/// </summary>
		TreeReferenceValueDescription treeReference;

		internal TreeItemContainerCollection(ItemContainer source, ItemDescription itemDescription, TreeReferenceValueDescription treeReference)
			: base(source, itemDescription)
		{
			this.treeReference = treeReference;
		}

		/// <summary>
		/// Lists the children of source, reusing the parent collection's description and tree
		/// reference.
		/// </summary>
		internal TreeItemContainerCollection(ItemContainer source, TreeItemContainerCollection parentCollection)
			: base(source, parentCollection.description)
		{
			this.treeReference = parentCollection.treeReference;
		}

		public override IEnumerable<Relation> SourceRelations
		{
			get
			{
				// Each relation is copied into a new Relation with the same Here and There, rather
				// than yielding the stored instance.
				foreach (Relation relation in treeReference.Predicate.List)
				{
					yield return new Relation(relation.Here, relation.There);
				}
			}
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			// A null source asks ItemHelper for the top of the tree; otherwise it asks for the
			// children of the source item.
			List<Item> children = ItemHelper.GetTreeChildren(description, source == null ? null : source.Item);

			foreach (Item item in children)
			{
				yield return new TreeItemContainer(this, item);
			}
		}

		public override int Count
		{
			get
			{
				return ItemHelper.GetTreeChildrenCount(description, source == null ? null : source.Item);
			}
		}
	}

	public class FlatItemContainerCollection : ItemContainerCollection
	{
		internal FlatItemContainerCollection(ItemContainer source, ItemDescription itemDescription)
			: base(source, itemDescription)
		{
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			// The items for the description's Uri are loaded through the current user session
			// under the loading label, each time enumeration starts.
			List<Item> children = UserSession.Current.Invoke<List<Item>, IItem>(LocalizedStrings.LabelLoading, this.description.Uri, null, (iitem => iitem.GetItems()));

			foreach (Item item in children)
			{
				yield return new FlatItemContainer(this, item);
			}
		}

		public override int Count
		{
			get
			{
				// Fetches only the count, so the items themselves are not loaded here.
				return UserSession.Current.Invoke<int, IItem>(LocalizedStrings.LabelLoading, this.description.Uri, null, (iitem => iitem.GetItemsCount()));
			}
		}
	}

	/// <summary>
	/// Finds its items through a reference from the source item rather than through the tree
	/// lookup, but still wraps them as tree containers.
	/// </summary>
	public class InlineTreeItemContainerCollection : TreeItemContainerCollection
	{
		ReferenceValueDescription reference;
		/// <summary>
		/// This class keeps its own copy because the field in TreeItemContainerCollection is
		/// private to that class.
		/// </summary>
		TreeReferenceValueDescription treeReference;

		internal InlineTreeItemContainerCollection(ItemContainer source, ItemDescription description, TreeReferenceValueDescription treeReference, ReferenceValueDescription reference)
			: base(source, description, treeReference)
		{
			this.reference = reference;
			this.treeReference = treeReference;
		}

		public override IEnumerable<Relation> SourceRelations
		{
			get
			{
				// Tree relations are yielded unchanged first, then the reference relations follow.
				foreach (Relation relation in treeReference.Predicate.List)
				{
					yield return relation;
				}

				foreach (Relation relation in reference.Predicate.List)
				{
					yield return relation;
				}
			}
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			// Source must be non-null here, since the reference is followed from source.Item.
			List<Item> children = ItemHelper.GetReferenceItems(reference, description, source.Item);

			foreach (Item item in children)
			{
				yield return new TreeItemContainer(this, item);
			}
		}

		public override int Count
		{
			get
			{
				return ItemHelper.GetReferenceItemCount(reference, description, source.Item);
			}
		}
	}

	public class InlineFlatItemContainerCollection : FlatItemContainerCollection
	{
		ReferenceValueDescription reference;

		internal InlineFlatItemContainerCollection(ItemContainer source, ItemDescription description, ReferenceValueDescription reference)
			: base(source, description)
		{
			this.reference = reference;
		}

		public override IEnumerable<Relation> SourceRelations
		{
			get
			{
				// Returns the predicate's list itself rather than a copy.
				return reference.Predicate.List;
			}
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			List<Item> children = ItemHelper.GetReferenceItems(reference, description, source.Item);

			foreach (Item item in children)
			{
				yield return new FlatItemContainer(this, item);
			}
		}

		public override int Count
		{
			get
			{
				return ItemHelper.GetReferenceItemCount(reference, description, source.Item);
			}
		}
	}

	/// <summary>
	/// Shared base for detail collections, whose relations back to the source come from the
	/// reference predicate.
	/// </summary>
	public abstract class DetailItemContainerCollection : ItemContainerCollection
	{
		protected ReferenceValueDescription reference;
		internal DetailItemContainerCollection(ItemContainer source, ItemDescription description, ReferenceValueDescription reference)
			: base(source, description)
		{
			this.reference = reference;
		}

		public override IEnumerable<Relation> SourceRelations
		{
			get
			{
				return reference.Predicate.List;
			}
		}
	}

	public class SingleDetailItemContainerCollection : DetailItemContainerCollection
	{
		internal SingleDetailItemContainerCollection(ItemContainer source, ItemDescription description, ReferenceValueDescription reference)
			: base(source, description, reference)
		{
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			List<Item> items = ItemHelper.GetReferenceItems(reference, description, source.Item);

			// With no referenced item, nothing is yielded.
			if (items.Count == 0)
			{
				yield break;
			}

			// Two or more items throw ApplicationException on the first MoveNext, so Count and
			// SingleOrNull throw as well.
			if (items.Count > 1)
			{
				throw new ApplicationException("Got more items than expected.");
			}

			yield return new SingleDetailItemContainer(this, items[0]);

		}

		public override int Count
		{
			get
			{
				// SingleOrNull enumerates the collection: zero items gives 0, one item gives 1,
				// and more items throw from the enumerator.
				return SingleOrNull == null ? 0 : 1;
			}
		}

		/// <summary>
		/// At most one detail item exists, so this is never reported as many.
		/// </summary>
		public override bool IsMany
		{
			get
			{
				return false;
			}
		}
	}

	public class MultiDetailItemContainerCollection : DetailItemContainerCollection
	{
		internal MultiDetailItemContainerCollection(ItemContainer source, ItemDescription description, ReferenceValueDescription reference)
			: base(source, description, reference)
		{
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			// Each referenced item becomes a multi detail container, and the items are fetched
			// again on every enumeration.
			foreach (Item item in ItemHelper.GetReferenceItems(reference, description, source.Item))
			{
				yield return new MultiDetailItemContainer(this, item);
			}
		}

		public override int Count
		{
			get
			{
				return ItemHelper.GetReferenceItemCount(reference, description, source.Item);
			}
		}
	}
}
