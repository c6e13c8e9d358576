/*
 * Gives a TreeView a SelectedItem that can be bound both ways. The handler hooked in OnAttached
 * copies selection changes in the tree into the dependency property. A value set on the property
 * is pushed back by finding a container for it and marking that container selected.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace LanvoTo.WebTime.ViewModels
{
    public class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        #region SelectedItem

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(TreeViewSelectedItemBehavior),
            new UIPropertyMetadata(null, OnSelectedItemChanged));

        private static void OnSelectedItemChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the behavior instance is taken from sender.
            var sel = sender as TreeViewSelectedItemBehavior;
            var tree = sel.AssociatedObject;
            // Maps each root item to its generated container, skipping any not yet realized.
            foreach (var item in tree.Items.Cast<object>()
                .Select(i => tree.ItemContainerGenerator.ContainerFromItem(i) as TreeViewItem ?? i as TreeViewItem)
                .Where(i => i != null))
            {
                // Looks for the new value only among the direct children of each realized root
                // item; a root item itself, or anything deeper, gets no container here and nothing
                // is selected.
                var curContainer
                    = item.ItemContainerGenerator.ContainerFromItem(e.NewValue) as TreeViewItem;
                if (curContainer != null)
                {
                    curContainer.SetValue(TreeViewItem.IsSelectedProperty, true);
                    // The first match wins. Setting IsSelected raises SelectedItemChanged, which
                    // sets SelectedItem to the same value, so this callback does not fire again.
                    break;
                }
            }
        }

        #endregion
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private void OnTreeViewSelectedItemChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
