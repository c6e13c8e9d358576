/*
 * Presents a single new item as a one-element collection, either creating that item through the
 * session or wrapping an existing container. The constructors taking an enumerator of construction
 * relations build a chain: each level creates its item, records which containers relate to it,
 * and, when the enumerator has more entries, recursively builds the next level with its own new
 * item as source, exposing it as that item's inline collection. StoreFromRelationship sorts a
 * related container into the foreign or primary list depending on which side's identity key a
 * relation names. Enumeration, Count, SingleOrNull and IsMany all describe exactly one item, so
 * editors treat the collection as single-valued.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public partial class NewItemContainerCollection : ItemContainerCollection
	{
		private ItemContainer newItem;
		private IEnumerable<Relation> sourceRelations;
		private List<ItemContainer> primary = new List<ItemContainer>();
		private List<ItemContainer> foreign = new List<ItemContainer>();
		private NewItemContainerCollection nextCollection;

		/// <summary>
		/// Asks the session to create a blank item of the described type and wraps it so this
		/// collection is its owner.
		/// </summary>
		public NewItemContainerCollection(ItemContainer source, ItemDescription description, IEnumerable<Relation> sourceRelations)
			: base(source, description)
		{
			this.sourceRelations = sourceRelations;

			Item item = UserSession.Current.Invoke<Item, IItem>(
				LocalizedStrings.LabelCreating,
				description.Uri,
				null,
				delegate(IItem iitem)
				{
					return iitem.New();
				});
			newItem = new NewItemContainer(this, item);
		}

		public NewItemContainerCollection(ItemContainer source, ItemDescription description, IEnumerable<Relation> sourceRelations, PredicateItem predicate)
			: base(source, description)
		{
			this.sourceRelations = sourceRelations;

			Item item = UserSession.Current.Invoke<Item, IItem>(
				LocalizedStrings.LabelCreating,
				description.Uri,
				null,
				delegate(IItem iitem)
				{
					// The new item is created as a copy seeded from predicate instead of blank.
					return iitem.NewCopy(predicate);
				});
			newItem = new NewItemContainer(this, item);
		}

		public NewItemContainerCollection(ItemContainer source, ItemDescription description, IEnumerable<Relation> sourceRelations, ItemContainer newItem)
			: base(source, description)
		{
			this.sourceRelations = sourceRelations;
			// Wraps an existing container without creating anything; ItemDetailEditor uses this to
			// show an item it already holds.
			this.newItem = newItem;
		}

		public NewItemContainerCollection(ItemContainer source, IEnumerator<ConstructionRelation> constructorRelations)
			: base(source, ItemDescriptionHelper.GetItemDescription(constructorRelations.Current.Uri))
		{
			// The enumerator must already point at an entry, since the base call and this line
			// both read Current.
			sourceRelations = constructorRelations.Current.ListRelations;
			// The source container is recorded before this level's item exists, so it is
			// classified against this description's identity key.
			StoreFromRelationship(sourceRelations, source);
			
			Item item = UserSession.Current.Invoke<Item, IItem>(
				LocalizedStrings.LabelCreating,
				description.Uri,
				null,
				delegate(IItem iitem)
				{
					return iitem.New();
				});
			newItem = new NewItemContainer(this, item);

			// Setup the constructor collection stored from the construction relation
			AssignFromRelations();

			// Use the iterated object to check for more content (constructor relations)
			if (constructorRelations.MoveNext())
			{
				IEnumerable<Relation> nextRelations = constructorRelations.Current.ListRelations;
				// The recursive call gets the same enumerator, so it consumes every remaining
				// entry; the chain is as deep as the number of entries left.
				nextCollection = new NewItemContainerCollection(newItem, constructorRelations);
				((NewItemContainer)newItem).SetInlineCollections(new ItemContainerCollection[] { nextCollection });
				// The next level's item is recorded here as well, classified by the next level's
				// relations.
				StoreFromRelationship(nextRelations, nextCollection.SingleOrNull);
			}
		}

		public NewItemContainerCollection(ItemContainer source, IEnumerator<ConstructionRelation> constructorRelations, PredicateItem predicate)
			: base(source, ItemDescriptionHelper.GetItemDescription(constructorRelations.Current.Uri))
		{
			sourceRelations = constructorRelations.Current.ListRelations;
			StoreFromRelationship(sourceRelations, source);

			Item item = UserSession.Current.Invoke<Item, IItem>(
				LocalizedStrings.LabelCreating,
				description.Uri,
				null,
				delegate(IItem iitem)
				{
					return iitem.NewCopy(predicate);
				});
			newItem = new NewItemContainer(this, item);

			// Setup the constructor collection stored from the construction relation
			AssignFromRelations();

			// Use the iterated object to check for more content (constructor relations)
			if (constructorRelations.MoveNext())
			{
				IEnumerable<Relation> nextRelations = constructorRelations.Current.ListRelations;
				nextCollection = new NewItemContainerCollection(newItem, constructorRelations);
				((NewItemContainer)newItem).SetInlineCollections(new ItemContainerCollection[] { nextCollection });
				// Same chain step as the other constructor; deeper levels are built by the
				// constructor without predicate, so only this level is created as a copy.
				StoreFromRelationship(nextRelations, nextCollection.SingleOrNull);
			}
		}

		private void StoreFromRelationship(IEnumerable<Relation> relations, ItemContainer item)
		{
			if (item != null)
			{
				string myKey = null;
				string itemKey = null;

				foreach (Relation relation in relations)
				{
					// Identity keys are looked up on the first relation, so an empty relation list
					// does no lookup and records nothing.
					if (string.IsNullOrEmpty(myKey))
					{
						myKey = ItemDescriptionHelper.GetIdentity(this.description).Key;
						itemKey = ItemDescriptionHelper.GetIdentity(item.ParentCollection.Description).Key;
					}

					// A relation naming this collection's key on either side files the container
					// as foreign; otherwise one naming the container's own key files it as
					// primary. A container is added once per matching relation, so it can appear
					// more than once.
					if (relation.There == myKey || relation.Here == myKey)
					{
						foreign.Add(item);
					}
					else if (relation.Here == itemKey || relation.There == itemKey)
					{
						primary.Add(item);
					}
				}
			}
		}

		public override IEnumerator<ItemContainer> GetEnumerator()
		{
			// Yields only the single new item, matching Count of 1 and IsMany false.
			yield return newItem;
		}

		public override IEnumerable<Relation> SourceRelations
		{
			get { return sourceRelations; }
		}

		public override int Count
		{
			get { return 1; }
		}

		public override ItemContainer SingleOrNull
		{
			get { return newItem; }
		}

		public override bool IsMany
		{
			get { return false; }
		}
	}
}
