/*
 * Carries out a chosen item action against the items of an IItemSelector and reports the outcome
 * through the ActionExecuted event. The public PerformAction routes New and NewFrom to the
 * selector's new-item source. Every other group goes by its scope to the per-item overload, which
 * switches on the group to delete, save, run a custom command, print, preview or show/hide.
 * Printing writes the returned bytes to a temporary file and opens it in a PdfViewer. Listeners
 * receive the action, the resulting item and whether the view should be refreshed.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;

using PRITANEX.Shared.Items;


namespace ZenvoVo
{
    public class ActionHelper
    {
        IItemSelector itemSelector;

        /// <summary>
        /// Raised once for each public PerformAction call that completes without throwing.
        /// </summary>
        public event ActionExecutedEventHandler ActionExecuted;

        public ActionHelper(IItemSelector itemSelector)
        {
            this.itemSelector = itemSelector;
        }

        public IItemSelector ItemSelector
        {
            get
            {
                return itemSelector;
            }
        }

        /// <summary>
        /// Returns the first selected item, or null when nothing is selected. The Selected and
        /// One2One scopes act only on this item.
        /// </summary>
        ItemContainer GetSelectedOrNull()
        {
            foreach (ItemContainer i in itemSelector.SelectedItems)
                return i;
            return null;
        }

        /// <summary>
        /// Fixed order in which menus and toolbars lay out their groups. A new array is returned on
        /// each read.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ActionDescription.ActionGroup> ActionGroups
        {
            get
            {
                return new ActionDescription.ActionGroup[] {
                    ActionDescription.ActionGroup.New,
                    ActionDescription.ActionGroup.NewFrom, ActionDescription.ActionGroup.Copy,
                    ActionDescription.ActionGroup.Delete, ActionDescription.ActionGroup.Save,
                    ActionDescription.ActionGroup.Preview, ActionDescription.ActionGroup.Print,
                    ActionDescription.ActionGroup.Show, ActionDescription.ActionGroup.Custom   
                };
            }

        }

        /// <summary>
        /// After New and NewFrom, only the Selected, One2One, All and Many scopes reach the
        /// per-item overload; a scope outside these four runs nothing. The event is raised in every
        /// case that does not throw. When no item was processed, as with Selected scope and an
        /// empty selection, it carries a null product and refresh true.
        /// </summary>
        public void PerformAction(ActionContainer action)
        {
            ItemContainer product = null;
            bool refresh = true;

            if (action.Action.Group == ActionDescription.ActionGroup.New)
            {
                ItemContainer newItemSource = itemSelector.NewItemSource;
                // Falls back to the selector itself when it offers no separate new-item source.
                if (newItemSource != null)
                {
                    product = newItemSource.ActionNew(action);
                }
                else
                {
                    product = itemSelector.ActionNew(action);
                }
                //Releases preloaded objects, Payroll flow
                if (action.Action.ActOnPreloaded) refresh = false;
            }
            else if (action.Action.Group == ActionDescription.ActionGroup.NewFrom)
            {
                ItemContainer newItemSource = itemSelector.NewItemSource;
                if (newItemSource != null)
                {
                    product = newItemSource.ActionNewFrom(action, action.Action.CustomPredicates);
                    //Releases preloaded objects, Payroll flow
                    if (action.Action.ActOnPreloaded) refresh = false;
                }
                else
                {
                    // NewFrom needs a source item, so without one the action fails and no event is
                    // raised.
                    throw new InvalidOperationException();
                }
            }
            else if (action.Action.Scope == ActionDescription.ActionScope.Selected || action.Action.Scope == ActionDescription.ActionScope.One2One)
            {
                ItemContainer item = GetSelectedOrNull();
                if (item != null)
                    PerformAction(action, item, out product, out refresh);
            }
            else if (action.Action.Scope == ActionDescription.ActionScope.All)
            {
                // Each call overwrites product and refresh, so with several items the event
                // reports only the last item's values.
                foreach (ItemContainer item in itemSelector.AllItems)
                    PerformAction(action, item, out product, out refresh);
            }
            else if (action.Action.Scope == ActionDescription.ActionScope.Many)
            {
                foreach (ItemContainer item in itemSelector.SelectedItems)
                    PerformAction(action, item, out product, out refresh);
            }

            OnActionExecuted(action.Action, product, refresh);
        }

         
        /// <summary>
        /// Starts from a null product and refresh true. Groups not handled below, such as Copy,
        /// keep those values and do nothing.
        /// </summary>
        void PerformAction(ActionContainer action, ItemContainer item, out ItemContainer product, out bool shouldRefresh)
        {
            

            product = null;
            shouldRefresh = true;

            switch (action.Action.Group)
            {
                case ActionDescription.ActionGroup.Delete:

                    // True if we are to delete a preloaded object. Apllies to payroll.
                    if (action.Action.ActOnPreloaded)
                    {
                        // Preloaded deletes skip the confirmation. The save runs only if the item
                        // could be removed from its parent; otherwise product stays null.
                        if (item.TryDeleteFromParent())
                            product = item.ActionSavePreloaded();
                        break;
                    }

                    string deleteConfirm = string.Format("Vill du ta bort hela {0}?", item.Name);

                    // Cancel leaves the item in place, but refresh stays true.
                    if (MessageBox.Show(deleteConfirm, "Confirm delete",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning) == DialogResult.Cancel)
                            break;

                    item.ActionDelete();

                    break;

                case ActionDescription.ActionGroup.Save:
                    // True if we are to save a preloaded object. Apllies to payroll.
                    if (action.Action.ActOnPreloaded)
                    {
                        // Add to the preloaded parent collection
                        if (item.IsNew) item.TryTransferToParent();

                        // The preloaded save runs whether or not the transfer above succeeded, and
                        // its result becomes the product.
                        product = item.ActionSavePreloaded();
                        break;
                    }

                    product = item.ActionSave();
                    break;

                case ActionDescription.ActionGroup.Custom:
                    string customActionResult = string.Empty;
                    if (action.Action.ActOnPreloaded)
                    {
                        customActionResult = item.ActionCustomPreLoaded(action.Action.CustomCmdKey,
                            action.Action.CustomPredicates);
                    }
                    else
                    {
                        customActionResult = item.ActionCustom(action.Action.CustomCmdKey,
                            action.Action.CustomPredicates);
                    }

                    // Custom commands never request a refresh. A non-empty result string is shown
                    // to the user.
                    shouldRefresh = false;

                    if (!String.IsNullOrEmpty(customActionResult))
                        MessageBox.Show(customActionResult, "Custom action result", MessageBoxButtons.OK);
                 
                    break;
                case ActionDescription.ActionGroup.Preview:
                    // Preview and Print differ only in the flag passed to Print, which PdfViewer
                    // receives negated.
                    this.Print(item.ActionPrint(action.Action.CustomPredicates), true);
                    shouldRefresh = false;
                    break;
                case ActionDescription.ActionGroup.Print:
                    this.Print(item.ActionPrint(action.Action.CustomPredicates), false);
                    shouldRefresh = false;
                    break;
                case ActionDescription.ActionGroup.Show:
                    // A failed show/hide turns off the refresh and reports the item's name.
                    // Success keeps refresh true.
                    if (!item.ActionShowHide())
                    {
                        shouldRefresh = false;
                        string customActionShowError = string.Format(
                            "Misslyckades med att utföra visa/gömma kommandot för '{0}'.", item.Name);
                        MessageBox.Show(customActionShowError, "Show/Hide Action",
                                MessageBoxButtons.OK);
                    }
                    break;

            }
        }

        /// <summary>
        /// Print a document
        /// </summary>
        /// <param name="result">data</param>
        /// <param name="isPreview">If true the document will be displayed. If false the document will be printed directly on the default printer.</param>
        void Print(byte[] result, bool isPreview)
        {
            string fileName = null;
            try
            {
                // Store file in the temp dir to separate it from the bundles execution code.
                // Easier to locate old printed files and clean up the execution dir.
                DateTime now = DateTime.Now;
                fileName = System.IO.Path.Combine(
                                                    System.IO.Path.GetTempPath(),
                                                    string.Format(LocalizedStrings.FileNameSavePrintout,
                                                        now)
                                              );

                // FileMode.Create overwrites any existing file with the same name. A null result
                // throws at the write and ends in the error path below.
                using (FileStream outFile = new FileStream(fileName,
                   FileMode.Create, FileAccess.Write))
                {
                    outFile.Write(result, 0, result.Length);
                }

                // The viewer receives the negated preview flag: true for Print, false for Preview.
                PdfViewer viewer = new PdfViewer(fileName, !isPreview);
                viewer.Show();                   
            }
            catch (Exception)
            {
                // Any failure, whether from writing or from opening the viewer, shows the same
                // error message and then tries to delete the file.
                MessageBox.Show(
                                   LocalizedStrings.MessagePrintError,
                                   LocalizedStrings.CaptionPrintError,
                                   MessageBoxButtons.OK, MessageBoxIcon.Error
                               );

                try
                {
                    // Something went wrong while saving the file, which might mean we have
                    // incomplete data in it. Better remove it if it exists.
                    if (fileName != null && File.Exists(fileName))
                        File.Delete(fileName);
                }
                catch (Exception)
                {} // Whatever happens here shouldn't affect the user.
                
            }
        }


        protected virtual void OnActionExecuted(ActionDescription action, ItemContainer product, bool refresh)
        {
            // Checking for null first keeps the raise from throwing when no handler is attached.
            if (ActionExecuted != null)
                ActionExecuted(this, new ActionExecutedEventArgs(action, product, refresh));
        }
    }

    /// <summary>
    /// Immutable result of one PerformAction call: the action that ran, the item it produced (which
    /// may be null) and whether listeners should refresh.
    /// </summary>
    public class ActionExecutedEventArgs : EventArgs
    {
        ItemContainer product;
        ActionDescription action;
        bool refresh;

        public ActionExecutedEventArgs(ActionDescription action, ItemContainer product, bool refresh)
        {
            this.action = action;
            this.product = product;
            this.refresh = refresh;
        }

        public bool Refresh
        {
            get { return refresh; }
        }

        public ActionDescription Action
        {
            get { return action; }
        }

        public ItemContainer Product
        {
            get { return product; }
        }
    }
}
