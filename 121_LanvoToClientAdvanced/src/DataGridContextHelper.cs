using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace LanvoTo.Client.Advanced
{
	public class DataGridContextHelper
	{
		public static readonly DependencyProperty DefaultSortMemberPathProperty =
		  DependencyProperty.RegisterAttached("DefaultSortMemberPath", typeof(string), typeof(DataGridContextHelper), new PropertyMetadata(null));
		public static readonly DependencyProperty DefaultSortDirectionProperty =
		  DependencyProperty.RegisterAttached("DefaultSortDirection", typeof(ListSortDirection), typeof(DataGridContextHelper), new PropertyMetadata(ListSortDirection.Ascending));
		private static DependencyPropertyDescriptor itemsSourcePropertyDescriptor;
		private static readonly DependencyProperty UnhookCollectionProperty =
		  DependencyProperty.RegisterAttached("UnhookCollection", typeof(Action), typeof(DataGridContextHelper), new PropertyMetadata(null));

		/// <summary>
		/// Columns are not in the visual tree, so DataContext is added to DataGridColumn and copied
		/// by hand whenever the grid's DataContext changes.
		/// </summary>
		static DataGridContextHelper()
		{
			// Setup a handler to be called when DataContext is changed, the 
			// default implementation will not inherit to column definitions so
			// we've got to do this instance here.

			FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));
			FrameworkElement.DataContextProperty.OverrideMetadata(typeof(DataGrid),
			 new FrameworkPropertyMetadata(
				 null,
				 FrameworkPropertyMetadataOptions.Inherits,
			  new PropertyChangedCallback(OnDataContextChanged)));

			itemsSourcePropertyDescriptor =
			   DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty,
			   typeof(DataGrid));
		}

		/// <summary>
		/// Every DataContext change replaces the ItemsSource handler on the same grid, so later
		/// ItemsSource changes run OnItemsSourceChanged once.
		/// </summary>
		public static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is DataGrid dataGrid) {
				// We need to be notified when ItemSource changes, since
				// this is our only hook for auto row sizing.

				itemsSourcePropertyDescriptor.RemoveValueChanged(dataGrid, new EventHandler(OnItemsSourceChanged));
				itemsSourcePropertyDescriptor.AddValueChanged(dataGrid, new EventHandler(OnItemsSourceChanged));

				// Copy the datareference into the column definitions, so we're able
				// to inherit the datacontext.

				foreach (DataGridColumn column in dataGrid.Columns) {
					// Columns added after this change do not receive the DataContext until the
					// next change.
					column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
				}
			}
		}

		private static void OnItemsSourceChanged(object source, EventArgs e)
		{
			var grid = source as DataGrid;
			var collection = grid.ItemsSource as INotifyCollectionChanged;

			//
			// Hook into the itemsSource collection change event so we 
			// can update the auto sized columns once it's actually
			// needed.
			//

			if (grid != null) {
				(grid.GetValue(UnhookCollectionProperty) as Action)?.Invoke();
				grid.ClearValue(UnhookCollectionProperty);
			}

			if (grid != null && collection != null) {
				// The collection change handler of an earlier call is removed before a new one is
				// added; while hooked it keeps the grid reachable for as long as the collection lives.
				NotifyCollectionChangedEventHandler handler = (object s, NotifyCollectionChangedEventArgs a) => {
					if (a.Action == NotifyCollectionChangedAction.Reset) {
						// Enforce a column "recalculation", this has to be done AFTER
						// the values has been bound to UI, therefore we need to wait
						// until the loaded priority is triggered.

						foreach (var column in grid.Columns) {
							// Only visible, non-resizable columns are reset, leaving widths the
							// user dragged untouched.
							if (column.Visibility == Visibility.Visible && !column.CanUserResize) {
								// Setting 0 then Auto forces the column to forget its earlier auto
								// width so it can shrink to the new content; the repeat at Loaded
								// priority does the same after the new rows are rendered.
								column.Width = new DataGridLength(0);
								column.Width = DataGridLength.Auto;

								Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() => {
									column.Width = new DataGridLength(0);
									column.Width = DataGridLength.Auto;
								}), DispatcherPriority.Loaded);
							}
						}
					}
				};
				collection.CollectionChanged += handler;
				grid.SetValue(UnhookCollectionProperty, (Action)(() => collection.CollectionChanged -= handler));
			}

			//
			// Hook into the lifetime of the DataGrid itself, to e.g. change
			// the sort order if one is not allready given.
			//

			if (grid != null && grid.ItemsSource != null) {
				var view = CollectionViewSource.GetDefaultView(grid.ItemsSource);

				// Deferred to Loaded priority so the attached sort properties and any sort applied
				// by the grid are in place; the default sort is only added when the view has no
				// sort yet and a path is set.
				Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() => {
					string sortPath = GetDefaultSortMemberPath(grid);
					ListSortDirection sortDirection = GetDefaultSortDirection(grid);

					if (view != null && view.SortDescriptions.Count == 0 && sortPath != null) {
						view.SortDescriptions.Add(new SortDescription(sortPath, sortDirection));
					}
				}), DispatcherPriority.Loaded);
			}
		}

		public static string GetDefaultSortMemberPath(DependencyObject obj)
		{
			return (string)obj.GetValue(DefaultSortMemberPathProperty);
		}

		public static void SetDefaultSortMemberPath(DependencyObject obj, string value)
		{
			obj.SetValue(DefaultSortMemberPathProperty, value);
		}

		public static ListSortDirection GetDefaultSortDirection(DependencyObject obj)
		{
			return (ListSortDirection)obj.GetValue(DefaultSortDirectionProperty);
		}

		public static void SetDefaultSortDirection(DependencyObject obj, ListSortDirection value)
		{
			obj.SetValue(DefaultSortDirectionProperty, value);
		}
	}
}
