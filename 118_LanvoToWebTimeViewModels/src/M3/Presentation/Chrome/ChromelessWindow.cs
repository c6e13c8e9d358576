using System.Windows;
using System.Windows.Input;

namespace M3.Presentation.Chrome
{
    /// <summary>
    /// A window without the system's title bar and border; it is moved by dragging anywhere on it
    /// and resized by its grip.
    /// </summary>
    public class ChromelessWindow : Window
    {
        public ChromelessWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
