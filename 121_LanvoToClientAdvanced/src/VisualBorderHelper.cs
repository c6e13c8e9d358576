/*
 * Lets a Border show a still snapshot of another element as its background. The snapshot is taken
 * each time the Border becomes visible. Assigning the attached Visual value hooks the Border's
 * visibility event. On showing, the element is rendered to a bitmap and wrapped in an ImageBrush.
 * On hiding, the background is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanvoTo.Client.Advanced {
  /// <summary>
  /// Background can't bind to visuals, so Border.Background is bound to a blank drawing visual and when the 
  /// Border becomes visible again, the drawing is replaced with a snapshot.
  /// </summary>
  public static class VisualBorderHelper {
    public static readonly DependencyProperty VisualProperty =
        DependencyProperty.RegisterAttached(
            "Visual",
            typeof(FrameworkElement),
            typeof(VisualBorderHelper),
            new UIPropertyMetadata(null, OnVisualChangedCallback));

    public static FrameworkElement GetVisual(DependencyObject obj) {
      return (FrameworkElement)obj.GetValue(VisualProperty);
    }

    public static void SetVisual(DependencyObject obj, FrameworkElement value) {
      obj.SetValue(VisualProperty, value);
    }
    #region OnVisualChangedCallback
    private static void OnVisualChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs a) {
      var border = d as Border;
      if (border != null) {
        // The handler reads the current Visual value when visibility changes, so it always uses
        // the element assigned most recently.
        border.IsVisibleChanged += border_IsVisibleChanged;
      }
    }
    #endregion
    private static void border_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      var border = sender as Border;
      var newValue = (bool)e.NewValue;

      if (border != null) {
        if (newValue) {
          var element = GetVisual(border);
          // RenderTargetBitmap needs positive pixel sizes, so an unmeasured or empty element
          // leaves the background unchanged.
          if (element != null && element.ActualWidth > 0 && element.ActualHeight > 0) {
            var image = RenderBitmap(element);
            border.Background = new ImageBrush(BitmapFrame.Create(image));
          }
        } else {
          border.Background = null;
        }
      }
    }

    /// <summary>
    /// The element is painted through a VisualBrush into a rectangle at the origin, so its offset
    /// inside its parent does not shift the snapshot.
    /// </summary>
    private static RenderTargetBitmap RenderBitmap(FrameworkElement element) {
      var x = 0.0;
      var y = 0.0;
      // Sizes are truncated, so at 96 dpi a width of 120.7 gives a bitmap 120 pixels wide.
      int width = (int)element.ActualWidth;
      int height = (int)element.ActualHeight;
      double dpiX = 96, dpiY = 96;
      PixelFormat pixelFormat = PixelFormats.Default;
      var brush = new VisualBrush(element);

      DrawingVisual drawingVisual = new DrawingVisual();
      DrawingContext drawingContext = drawingVisual.RenderOpen();
      drawingContext.DrawRectangle(brush, null, new Rect(x, y, width, height));
      drawingContext.Close();

      var rtb = new RenderTargetBitmap(width, height, dpiX, dpiY, pixelFormat);
      rtb.Render(drawingVisual);

      return rtb;
    }
  }
}
