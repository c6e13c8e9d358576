/*
 * Specialises ItemContainer for the places an item can appear: plain detail containers, a new
 * unsaved item, tree nodes and flat list rows. NewItemContainer reports itself as new, hands
 * saving to its owning NewItemContainerCollection, and exposes whatever inline detail collections
 * it is given. The tree and flat containers build one predicate description per reference in the
 * source collection's inline list, the tree one putting its own tree reference first, and pass the
 * list to ItemHelper to count inline items asynchronously.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public class DetailItemContainer : ItemContainer
	{
		internal DetailItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}
	}

	public class NewItemContainer : DetailItemContainer
	{
		private IEnumerable<ItemContainerCollection> detailCollections;

		public NewItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
			// Starts as an empty array so InlineDetailCollections can be enumerated before
			// SetInlineCollections is called; an editor then simply finds no detail collections.
			detailCollections = new ItemContainerCollection[0];
		}

		public void SetInlineCollections(IEnumerable<ItemContainerCollection> detailCollections)
		{
			// Replaces the collections outright; NewItemContainerCollection passes a one-element
			// array holding the next collection of a construction chain.
			this.detailCollections = detailCollections;
		}

		public override IEnumerable<ItemContainerCollection> InlineDetailCollections
		{
			get { return this.detailCollections; }
		}

		public override bool IsNew
		{
			get { return true; }
		}

		public override ItemContainer ActionSave()
		{
			// Only a container owned by a NewItemContainerCollection can be saved; with any other
			// owner this returns null and nothing is saved.
			if (sourceCollection is NewItemContainerCollection)
			{
				return ((NewItemContainerCollection)sourceCollection).ActionSave();
			}

			return null;
		}

		public override void ActionDelete()
		{
			// Do nothing
		}
	}

	public class TreeItemContainer : InlineItemContainer
	{
		internal TreeItemContainer(TreeItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}

		public override ItemContainerCollection TreeChildren
		{
			get
			{
				// Builds a fresh collection on every read, parented on this node and sharing the
				// source collection; the cast needs the source to be a
				// TreeItemContainerCollection.
				return new TreeItemContainerCollection(this, (TreeItemContainerCollection)sourceCollection);
			}
		}

		public override void BeginGetInlineItemCount(IInvocationScope scope, InvocationResultCallback callback, object state)
		{

			List<AsyncPredicateDescription> predicates = new List<AsyncPredicateDescription>();
			// The tree reference goes first, so the count covers child nodes of the same
			// description before one entry per inline reference.
			TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(sourceCollection.Description);
			predicates.Add(new AsyncPredicateDescription()
			{
				ItemDescription = sourceCollection.Description,
				Predicates = treeReference.Predicate,
				PreloadedItemsKey = treeReference.KeyValueList,
				PreloadedItemsCountKey=treeReference.KeyCount
			});

			foreach (ReferenceValueDescription inlineRef in sourceCollection.Description.InlineList)
			{
				predicates.Add(new AsyncPredicateDescription()
				{
					ItemDescription = ItemDescriptionHelper.GetItemDescription(inlineRef.Uri),
					Predicates = inlineRef.Predicate,
					PreloadedItemsKey = inlineRef.KeyValueList,
					PreloadedItemsCountKey = inlineRef.KeyCount
				});
			}

			// This only starts the request; the count is delivered later through callback together
			// with state.
			ItemHelper.BeginGetReferenceItemCount(scope, callback, state, item, predicates);
		}

		public override bool CanHaveInlineItems
		{
			get
			{
				// Always true, because a tree node can have children through the tree reference
				// even when the inline list is empty.
				return true;
			}
		}
	}

	public class FlatItemContainer : InlineItemContainer
	{
		internal FlatItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}

		public override void BeginGetInlineItemCount(IInvocationScope scope, InvocationResultCallback callback, object state)
		{
			// With an empty inline list no request is started, so callback is not invoked.
			if (this.CanHaveInlineItems)
			{
				List<AsyncPredicateDescription> predicates = new List<AsyncPredicateDescription>();
				foreach (ReferenceValueDescription inlineRef in sourceCollection.Description.InlineList)
				{
					predicates.Add(new AsyncPredicateDescription()
					{
						ItemDescription = ItemDescriptionHelper.GetItemDescription(inlineRef.Uri),
						Predicates = inlineRef.Predicate,
						PreloadedItemsKey = inlineRef.KeyValueList,
						PreloadedItemsCountKey = inlineRef.KeyCount
					});
				}

				ItemHelper.BeginGetReferenceItemCount(scope, callback, state, item, predicates);
			}
		}

		public override bool CanHaveInlineItems
		{
			get
			{
				// For example, a description with two inline references gives true here and two
				// predicates above.
				return sourceCollection.Description.InlineList.Count > 0;
			}
		}
	}

	public class SingleDetailItemContainer : DetailItemContainer
	{
		internal SingleDetailItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}
	}

	public class MultiDetailItemContainer : DetailItemContainer
	{
		internal MultiDetailItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}
	}

}
