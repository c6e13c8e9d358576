/*
 * Provides window behavior for XAML: an attached HandleMove flag that lets a left-button press
 * drag a Window, and shared close, minimize and maximize commands that take the target Window as
 * their parameter.
 */
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public static class WindowCommands
    {
        public static readonly DependencyProperty HandleMoveProperty = DependencyProperty.RegisterAttached(
            "HandleMove",
            typeof(bool),
            typeof(WindowCommands),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnHandleMoveChanged))
            );

        private static void OnHandleMoveChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // Acts only when the target is a Window and the new value is true; setting the flag on
            // any other element has no effect.
            if (d is Window && a.NewValue is bool && (bool)a.NewValue == true)
                ((Window)d).MouseLeftButtonDown += (s, e) => ((Window)s).DragMove();
        }

        public static bool GetHandleMove(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandleMoveProperty);
        }

        public static void SetHandleMove(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleMoveProperty, value);
        }

        /// <summary>
        /// Each command pairs an action on its parameter with a predicate that is true only for a
        /// non-null Window.
        /// </summary>
        public static ICommand CloseWindowCommand = new DelegateCommand<Window>(
            w => w.Close(), 
            w => w != null
            );

        public static ICommand MinimizeWindowCommand = new DelegateCommand<Window>( 
            w => w.WindowState = WindowState.Minimized, 
            w => w != null 
            );

        /// <summary>
        /// Toggles the window: a Maximized window becomes Normal, while a Normal or Minimized
        /// window becomes Maximized.
        /// </summary>
        public static ICommand MaximizeWindowCommand = new DelegateCommand<Window>(
            w => w.WindowState = w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized,
            w => w != null 
            );
    }
}
