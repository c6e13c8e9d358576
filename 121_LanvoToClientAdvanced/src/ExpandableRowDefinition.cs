/*
 * A grid row whose height follows an IsExpanded flag. Collapsing sets a 0 star height. Expanding
 * restores the last non-zero star height that was seen, or uses 200 star when none is usable.
 * Every height change also invalidates the parent grid's measure, so animated heights take effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
	public class ExpandableRowDefinition : RowDefinition
	{
		public static readonly
			DependencyProperty IsExpandedProperty =
			DependencyProperty.RegisterAttached("IsExpanded",
			 typeof(bool), typeof(ExpandableRowDefinition),
			  new FrameworkPropertyMetadata(false,
			   new PropertyChangedCallback(OnIsExpandedChanged)));

		static ExpandableRowDefinition()
		{
			HeightProperty.OverrideMetadata(typeof(ExpandableRowDefinition),
				new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star),
				 new PropertyChangedCallback(OnHeightPropertyChanged)));
		}

		/// <summary>
		/// Set only by height changes, so the default 1 star never reaches it and a row that has
		/// never been resized expands to 200 star.
		/// </summary>
		private GridLength? lastNonZero;

		private static void OnHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
		{
			// HACK: Trigger parent grid re-measure when the height
			// of a row changes, making animations of the height
			// property inside a grid affect.

			ExpandableRowDefinition ep = ((ExpandableRowDefinition)d);

			// The row may not belong to a Grid yet; a detached row has no parent to re-measure.
			Grid parent = ((Grid)ep.Parent);

			GridLength oldValue = (GridLength)a.OldValue;
			GridLength newValue = (GridLength)a.NewValue;

			// Pixel or Auto heights and 0 star are not recorded, so collapsing keeps the earlier
			// value.
			if (newValue.GridUnitType == GridUnitType.Star && newValue.Value != 0) {
				ep.lastNonZero = newValue;
			}

			if (parent != null) {
				parent.InvalidateMeasure();
			}
		}

		private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
		{
			ExpandableRowDefinition ue =
			(ExpandableRowDefinition)d;

			bool isExpanded = (bool)a.NewValue;

			// A saved value equal to MinHeight is not reused: with 3 star saved and MinHeight 3,
			// the row expands to 200 star.
			if (isExpanded && ue.lastNonZero != null && ue.lastNonZero.Value.Value !=
				(Double)d.GetValue(RowDefinition.MinHeightProperty)) {
				ue.Height = ue.lastNonZero.Value;
			} else if (isExpanded) {
				ue.Height = new GridLength(200, GridUnitType.Star);
			} else {
				ue.Height = new GridLength(0, GridUnitType.Star);
			}
		}

		public static bool GetIsExpanded(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsExpandedProperty);
		}

		public static void SetIsExpanded(DependencyObject obj, bool value)
		{
			obj.SetValue(IsExpandedProperty, value);
		}
	}
}
