/*
 * A panel with one child that wraps its measure and arrange passes in Logger.WriteTime scopes,
 * labelled with the panel's Name. IsInLayout is true from the start of measure until arrange
 * finishes.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;

    using M3.Presentation.ViewModel;

    internal class DebugPanel : Panel
    {
        #region Public Properties

        public bool IsInLayout
        {
            get
            {
                return (bool)this.GetValue(IsInLayoutProperty);
            }

            set
            {
                this.SetValue(IsInLayoutProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        public static readonly DependencyProperty IsInLayoutProperty = DependencyProperty.Register(
            "IsInLayout", typeof(bool), typeof(DebugPanel), new UIPropertyMetadata(false));

        #endregion

        #region Methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The object returned by WriteTime is disposed when the pass returns, including when
            // it throws.
            using (Logger.WriteTime("PANEL[{0}] ARRANGE", this.Name))
            {
                // Expects at least one child. Only Children[0] is arranged, across the whole final
                // size, and other children are ignored.
                var child = this.Children[0];
                child.Arrange(new Rect(new Point(0, 0), finalSize));

                this.IsInLayout = false;

                // Reports the child's desired size rather than finalSize.
                return child.DesiredSize;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            using (Logger.WriteTime("PANEL[{0}] MEASURE", this.Name))
            {
                // Set before the child is measured, so it is already true during the child's
                // measure.
                this.IsInLayout = true;

                var child = this.Children[0];
                child.Measure(availableSize);

                return child.DesiredSize;
            }
        }

        #endregion
    }
}
