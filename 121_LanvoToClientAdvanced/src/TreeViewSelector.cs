/*
 * A TreeView that exposes its selected item as a writable SelectedObject dependency property,
 * since TreeView's own SelectedItem is read-only. Each selection change in the tree is copied into
 * SelectedObject, so a binding sees it. The default style key points to TreeView, so the control
 * looks like a plain tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
	public class TreeViewSelector : TreeView
	{
		public static readonly DependencyProperty SelectedObjectProperty =
		   DependencyProperty.Register("SelectedObject", typeof(object), typeof(TreeViewSelector),
		   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
			 new PropertyChangedCallback((s, a) => ((TreeViewSelector)s).OnSelectedObjectChanged(a.OldValue, a.NewValue)),
			 new CoerceValueCallback((s, o) => ((TreeViewSelector)s).OnCoerceSelectedObject(o))));

		static TreeViewSelector()
		{
			// The key is TreeView, not this type, so the theme's TreeView style is used.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewSelector), new FrameworkPropertyMetadata(typeof(TreeView)));
		}

		public TreeViewSelector()
			: base()
		{
		}

		private void OnSelectedObjectChanged(object oldValue, object newValue)
		{
		}

		private object OnCoerceSelectedObject(object baseValue)
		{
			return baseValue;
		}

		protected override void OnItemsSourceChanged(
			System.Collections.IEnumerable oldValue,
			System.Collections.IEnumerable newValue)
		{
			base.OnItemsSourceChanged(oldValue, newValue);
		}
		/// <summary>
		/// Searches depth-first through the generated item containers for one whose DataContext
		/// equals the value, selects it, and expands each ancestor on the way back up.
		/// </summary>
		private bool ExpandToSelectedItem(ItemsControl current, object valueToSelect)
		{
			// An unexpanded item has no child containers yet, so it is expanded first to start
			// generating them.
			if (current.ItemContainerGenerator.Status ==
				 System.Windows.Controls.Primitives.GeneratorStatus.NotStarted) {
				if (current is TreeViewItem) {
					((TreeViewItem)current).IsExpanded = true;
				}
			}

			TreeViewItem subItem = null;
			var index = 0;
			// Ends at the first index that has no container, so items whose containers are not
			// generated yet are not searched.
			while ((subItem = (TreeViewItem)current.ItemContainerGenerator.ContainerFromIndex(index++)) != null) {
				if (valueToSelect.Equals(subItem.DataContext)) {
					subItem.IsSelected = true;
					return true;
				} else if (ExpandToSelectedItem(subItem, valueToSelect)) {
					subItem.IsExpanded = true;
					return true;
				}
			}

			return false;
		}
		protected override void OnSelectedItemChanged(
			 RoutedPropertyChangedEventArgs<object> e)
		{
			// Runs before the base call, so SelectedObject is already updated when the base raises
			// SelectedItemChanged.
			SetLocalSelectedObject(e.NewValue);
			base.OnSelectedItemChanged(e);
		}

		private void SetLocalSelectedObject(object value)
		{
			SelectedObject = value;
		}

		public object SelectedObject
		{
			get => GetValue(SelectedObjectProperty);
			set => SetValue(SelectedObjectProperty, value);
		}
	}
}
