/*
 * User control that shows the selector's available actions as a row of toolbar buttons and runs a
 * clicked button's action through an ActionHelper. The strip is rebuilt from scratch whenever the
 * selector raises SelectedItemsChanged. Each action group, in ActionHelper's order, gets one
 * button or split button, with separators between groups. Icons come from the designer image list,
 * keyed by group name. ActionExecuted is passed through from the helper, so callers subscribe
 * here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public partial class ItemActionToolbar : UserControl
    {
        ActionHelper actionHelper;

        public ItemActionToolbar(IItemSelector itemSelector)
        {
            InitializeComponent();

            actionHelper = new ActionHelper(itemSelector);

            // The strip is built only from this handler, so the control stays empty until the
            // selection first changes.
            actionHelper.ItemSelector.SelectedItemsChanged += new EventHandler(itemSelector_SelectedItemsChanged);

            this.Height = 28;
        }

        public event ActionExecutedEventHandler ActionExecuted
        {
            add
            { actionHelper.ActionExecuted += value; }
            remove
            { actionHelper.ActionExecuted -= value; }
        }



        void itemSelector_SelectedItemsChanged(object sender, EventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// The strip currently shown; it is replaced and disposed on every refresh.
        /// </summary>
        ToolStrip currentToolStrip = null;

        void RefreshView()
        {
            try
            {
                this.SuspendLayout();

                // The new strip is filled while hidden and shown before the old one is hidden and
                // disposed.
                ToolStrip toolStrip = new ToolStrip();
                toolStrip.Width = 1024;
                toolStrip.Dock = DockStyle.Fill;
                toolStrip.GripStyle = ToolStripGripStyle.Hidden;
                toolStrip.Visible = false;
                this.Controls.Add(toolStrip);


                foreach (ActionDescription.ActionGroup group in actionHelper.ActionGroups)
                {
                    AddButton(toolStrip, group);
                    AddSeparator(toolStrip);
                }

                toolStrip.Visible = true;

                if (currentToolStrip != null)
                {
                    currentToolStrip.Visible = false;
                    currentToolStrip.Dispose();
                }

                currentToolStrip = toolStrip;

            }
            finally
            {
                // Calling ResumeLayout in finally keeps layout from staying suspended if building
                // the strip throws.
                this.ResumeLayout();
            }
        }

        void button_Click(object sender, EventArgs e)
        {
            // Plain buttons and dropdown entries share this handler. Aborted actions are ignored,
            // as in the context menu.
            ActionContainer a = ((sender as ToolStripButton).Tag as ActionContainer);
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

        /// <summary>
        /// Add a button for the specified action group to the toolstrip.
        /// </summary>
        /// <param name="toolStrip">The toolstrip to add the button to.</param>
        /// <param name="group">The action group in question</param>
        /// <returns></returns>
        bool AddButton(ToolStrip toolStrip, ActionDescription.ActionGroup group)
        {
            // Returns false and adds nothing when the group has no actions. The separator check
            // then keeps gaps from doubling.
            IEnumerable<ActionContainer> actions = actionHelper.ItemSelector.GetActions(group);

            if (actions == null)
                return false;

            List<ActionContainer> actionList = new List<ActionContainer>(actions);

            if (actionList.Count == 0)
                return false;

            // The button should be pressable unless we have a situation where we can't perform
            // the related action. Initalized here since it otherwise is uninitalized for more 
            // than one element in actionlist.
            bool buttonEnabled = true;

            // If there's only one single action we want to add it as a solitary button.
            if (actionList.Count == 1)
            {
                ToolStripButton tsb = new ToolStripButton();

                // The group's enum name is the image key, so groups without a matching key in the
                // image list, such as Preview or NewFrom, get no icon.
                if (icons.Images.ContainsKey(group.ToString()))
                    tsb.Image = icons.Images[group.ToString()];

                tsb.Tag = actionList[0];
                tsb.ToolTipText = actionList[0].Action.Label;
                tsb.Enabled = buttonEnabled;
                tsb.Click += new EventHandler(button_Click);

                toolStrip.Items.Add(tsb);
            }
            else
            {
                // With several actions, the split button carries only the icon. The actions become
                // labelled dropdown entries, each tagged with its own ActionContainer.
                ToolStripSplitButton tssb = new ToolStripSplitButton();

                if (icons.Images.ContainsKey(group.ToString()))
                {
                    tssb.Image = icons.Images[group.ToString()];
                }

                foreach (ActionContainer value in actions)
                {
                    // There's many actions, add them all to the dropdown.
                    ToolStripButton tsb = new ToolStripButton();
                    tsb.Text = value.Action.Label;
                    tsb.Tag = value;
                    tsb.Click += new EventHandler(button_Click);
                    tsb.Width = 120;
                    tssb.DropDownItems.Add(tsb);
                }
                toolStrip.Items.Add(tssb);
            }
            return true;
        }

        /// <summary>
        /// Unlike the context menu, trailing separators are not removed, so a strip with any
        /// buttons ends with one.
        /// </summary>
        static void AddSeparator(ToolStrip toolStrip)
        {
            // Avoid duplicate separators.
            if (toolStrip.Items.Count > 0 && !(toolStrip.Items[toolStrip.Items.Count - 1] is ToolStripSeparator))
                toolStrip.Items.Add(new ToolStripSeparator());
        }
    }
}
