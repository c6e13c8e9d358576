/*
 * Context menu that rebuilds its entries from the item selector's actions each time it opens, and
 * hands a clicked entry's action to an ActionHelper. Groups are taken in ActionHelper's order and
 * each is followed by a separator. Separators are kept from doubling up or ending the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class ItemActionContextMenu : ContextMenu
    {
        ActionHelper actionHelper;
        EventHandler onMenuItemClick;
        
        public ItemActionContextMenu(IItemSelector itemSelector)
        {
            actionHelper = new ActionHelper(itemSelector);
            onMenuItemClick = new EventHandler(OnMenuItemClick);
        }

        public event ActionExecutedEventHandler ActionExecuted
        {
            add
            { actionHelper.ActionExecuted += value; }
            remove
            { actionHelper.ActionExecuted -= value; }
        }

        void OnMenuItemClick(Object sender, EventArgs args)
        {
            // Each entry's Tag holds its ActionContainer. An OperationAbortedException from the
            // action is swallowed, so no error is shown.
            ActionContainer a = ((sender as MenuItem).Tag as ActionContainer);
            if (a != null)
            {
                try
                {
                    actionHelper.PerformAction(a);
                }
                catch (OperationAbortedException)
                { }
            }
        }
        
        protected override void OnPopup(EventArgs e)
        {
            // Rebuilding on every popup reflects the current selection. Example: New with two
            // actions, NewFrom with none and Copy with one yield New1, New2, -, Copy1, -, and the
            // trailing separator is then removed.
            ClearMenu();

            foreach (ActionDescription.ActionGroup g in actionHelper.ActionGroups)
            {
                AddMenuItem(actionHelper.ItemSelector.GetActions(g));
                AddSeparator();
            }

            CleanSeparator();

            base.OnPopup(e);
        }

        void ClearMenu()
        {
            MenuItems.Clear();
        }

        void AddMenuItem(IEnumerable<ActionContainer> actions)
        {
            if (actions != null)
                foreach (ActionContainer a in actions)
                {
                    MenuItem item = new MenuItem(a.Action.Label, onMenuItemClick);
                    item.Tag = a;
                    MenuItems.Add(item);
                }
        }

        /// <summary>
        /// The Count &gt; 0 check also keeps a separator from opening the menu when the first
        /// groups have no actions.
        /// </summary>
        void AddSeparator()
        {
            // Avoid duplicate separators.
            if (this.MenuItems.Count > 0 && this.MenuItems[this.MenuItems.Count - 1].Text != "-")
                this.MenuItems.Add(new MenuItem("-"));
        }

        void CleanSeparator()
        {
            while (this.MenuItems.Count > 0 && this.MenuItems[this.MenuItems.Count - 1].Text == "-")
                this.MenuItems.RemoveAt(this.MenuItems.Count - 1);
        }
    }
}
