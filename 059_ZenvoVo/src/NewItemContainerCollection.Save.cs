using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public partial class NewItemContainerCollection
	{
		/// <summary>
		/// Fills the new item's relation fields from the primary containers: for each relation
		/// naming a primary container's identity key, the field on the other side gets that key's
		/// value. A primary that is itself new and unsaved hands on its still empty key, which
		/// ActionSave fills in before the chain goes on.
		/// </summary>
		private void AssignFromRelations()
		{
			foreach (ItemContainer container in primary)
			{
				string key = ItemDescriptionHelper.GetIdentity(container.ParentCollection.Description).Key;
				foreach (Relation relation in sourceRelations)
				{
					string field = relation.Here == key ? relation.There : relation.There == key ? relation.Here : null;
					if (field != null && newItem.Item.ValueList.ContainsKey(field))
						newItem.Item.ValueList[field].SetCurrentValue(container.Item.ValueList[key]);
				}
			}
		}

		/// <summary>
		/// Adds the new item on the server, stores the identity it got, hands it to the foreign
		/// containers (the next items of the chain that refer to it) and saves the next collection
		/// of the chain. Returns the saved container.
		/// </summary>
		public ItemContainer ActionSave()
		{
			AssignFromRelations();

			Item item = newItem.Item;
			TSIdent ident = UserSession.Current.Invoke<TSIdent, IItem>(
				LocalizedStrings.LabelSaving,
				description.Uri,
				null,
				delegate(IItem iitem)
				{
					return iitem.Add(item);
				});

			string myKey = ItemDescriptionHelper.GetIdentity(description).Key;
			if (ident != null && item.ValueList.ContainsKey(myKey))
				item.ValueList[myKey].SetCurrentValue((TSValue)ident);

			foreach (ItemContainer container in foreign)
			{
				foreach (Relation relation in container.ParentCollection.SourceRelations)
				{
					string field = relation.Here == myKey ? relation.There : relation.There == myKey ? relation.Here : null;
					if (field != null && container.Item.ValueList.ContainsKey(field))
						container.Item.ValueList[field].SetCurrentValue(item.ValueList[myKey]);
				}
			}

			if (nextCollection != null)
				nextCollection.ActionSave();

			return newItem;
		}
	}
}
