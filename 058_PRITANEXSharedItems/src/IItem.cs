/*
 * Contract for an item store. It reads and counts items, optionally filtered by one PredicateItem
 * or a list of them, and it creates, copies, prints to bytes, updates and deletes items. DoStuff
 * takes an action key and a predicate and returns a string.
 */
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    public interface IItem
    {
        #region READ

        List<Item> GetItems();

        int GetItemsCount();

        List<Item> GetItems(PredicateItem predicate);

        List<List<Item>> GetItems(List<PredicateItem> predicateList);

        int GetItemsCount(PredicateItem predicate);

        List<int> GetItemsCount(List<PredicateItem> predicateList);

        string DoStuff(string actionCmdKey, PredicateItem predicateItem);

        #endregion

        #region CREATE/EDIT/DELETE

        TSIdent Add(Item item);

        Item New();

        Item NewCopy(PredicateItem predicateItem);

        byte[] Print(PredicateItem predicateItem);

        void Update(Item item);

        void Delete(Item item);

        #endregion
    }
}
