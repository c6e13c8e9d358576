/*
 * Contract for a view that exposes all items and the selected items, signals selection changes,
 * lists actions by group and creates items from new-item actions.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public interface IItemSelector
    {
        IEnumerable<ItemContainer> SelectedItems { get; }
        IEnumerable<ItemContainer> AllItems { get; }
        event EventHandler SelectedItemsChanged;

        IEnumerable<ActionContainer> GetActions(ActionDescription.ActionGroup group);
        ItemContainer ActionNew(ActionContainer action);

        ItemContainer NewItemSource {get;}
    }
}
