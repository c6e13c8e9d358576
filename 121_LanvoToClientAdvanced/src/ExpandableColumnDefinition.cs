/*
 * A grid column that shrinks to Auto width when its IsExpanded value is false and takes back its
 * last non-Auto width when it is true. The column's default width is one star. A static metadata
 * override on Width records each non-Auto width the column receives and asks the parent grid to
 * measure again. When IsExpanded changes, the column applies ExpandedMinWidth as its minimum and
 * sets the remembered width. It falls back to Auto if no width has been remembered.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced {
  public class ExpandableColumnDefinition : ColumnDefinition {
    #region IsExpanded Attached Property
    /// <summary>
    /// The change callback casts its target to ExpandableColumnDefinition, so the value must be set
    /// on such a column.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.RegisterAttached("IsExpanded", typeof(bool), typeof(ExpandableColumnDefinition),
        new FrameworkPropertyMetadata(false, OnIsExpandedChanged));

    /// <summary>
    /// Zero means expanding sets no minimum width.
    /// </summary>
    public static readonly DependencyProperty ExpandedMinWidthProperty =
        DependencyProperty.Register("ExpandedMinWidth", typeof(double), typeof(ExpandableColumnDefinition), new UIPropertyMetadata((double)0));

    // Remembered here because TaskItems can be expanded but not have columns (due to group headers)
    private GridLength? lastNonAuto;

    static ExpandableColumnDefinition() {
      WidthProperty.OverrideMetadata(typeof(ExpandableColumnDefinition),
        new FrameworkPropertyMetadata(new GridLength(1.0, GridUnitType.Star), OnWidthPropertyChanged));
    }

    static void OnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a) {
      var column = (ExpandableColumnDefinition)d;
      var grid = (Grid)column.Parent;

      var oldWidth = (GridLength)a.OldValue;
      var newWidth = (GridLength)a.NewValue;

      // Auto is skipped so that collapsing, which writes Auto, keeps the width to restore: set 2*,
      // collapse to Auto, and lastNonAuto is still 2*.
      if (newWidth.GridUnitType != GridUnitType.Auto) {
        // Remember any non automatic grid length so we can restore it
        column.lastNonAuto = newWidth;
      }
      // Parent is null until the column belongs to a grid.
      if (grid != null) {
        grid.InvalidateMeasure();
      }
    }

    private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs a) {
      var obj = (ExpandableColumnDefinition)d;

      bool isExpanded = (bool)a.NewValue;

      if (isExpanded && obj.ExpandedMinWidth != 0) {
        obj.MinWidth = obj.ExpandedMinWidth;
      } else {
        obj.ClearValue(MinWidthProperty);
      }

      // The star default comes from metadata and fires no change callback, so until Width is set
      // explicitly, expanding still gives Auto.
      if (isExpanded && obj.lastNonAuto.HasValue) {
        obj.Width = obj.lastNonAuto.Value;
      } else {
        obj.Width = GridLength.Auto;
      }
    }

    public static bool GetIsExpanded(DependencyObject obj) {
      return (bool)obj.GetValue(IsExpandedProperty);
    }

    public static void SetIsExpanded(DependencyObject obj, bool value) {
      obj.SetValue(IsExpandedProperty, value);
    }
    #endregion
    #region ExpandedMinWidth Property

    public double ExpandedMinWidth {
      get { return (double)GetValue(ExpandedMinWidthProperty); }
      set { SetValue(ExpandedMinWidthProperty, value); }
    }

    #endregion
  }

}
