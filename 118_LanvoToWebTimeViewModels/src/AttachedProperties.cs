/*
 * Attached properties that WPF markup sets on controls to steer keyboard focus, scroll elements or
 * list items into view, bind window-wide key shortcuts to menu items and share name scopes. Most
 * change callbacks act only when the new value is non-null or true, and many defer their work
 * through the dispatcher so it runs after layout or pending input. FocusHelper's static
 * constructor also registers class handlers for every TextBox and PasswordBox, so
 * select-all-on-focus and Enter-to-commit apply to the whole application once the class is first
 * touched, not only to elements that set its properties.
 */
namespace LanvoTo.WebTime.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using M3.Presentation.ViewModel;

    /// <summary>
    /// Moves focus in response to attached property changes and, through class handlers, gives text
    /// inputs select-all and commit-on-Enter behavior.
    /// </summary>
    public static class FocusHelper
    {
        #region DependencyProperties

        /// <summary>
        /// When set, the assigned element becomes the logical focus inside the owner's focus scope.
        /// </summary>
        public static readonly DependencyProperty FocusElementProperty =
            DependencyProperty.RegisterAttached("FocusElement", typeof(IInputElement), typeof(FocusHelper),
                new PropertyMetadata(OnFocusElementChanged));

        /// <summary>
        /// Any change to a non-null value focuses the owner, so binding it to a changing view-model
        /// value re-focuses the element each time that value changes.
        /// </summary>
        public static readonly DependencyProperty FocusOnPropertyChangedProperty =
            DependencyProperty.RegisterAttached("FocusOnPropertyChanged", typeof(object), typeof(FocusHelper),
                new FrameworkPropertyMetadata(null, OnSetFocusOnPropertyChangedChanged));

        /// <summary>
        /// Only a change to true focuses the owner; it must go back to false before another true
        /// can trigger again.
        /// </summary>
        public static readonly DependencyProperty FocusOnPropertyTrueProperty =
            DependencyProperty.RegisterAttached("FocusOnPropertyTrue", typeof (bool), typeof (FocusHelper),
                new UIPropertyMetadata(false, OnFocusOnPropertyTrueChanged));

        /// <summary>
        /// Has no change callback; it is read only by FocusElement when the element becomes
        /// visible.
        /// </summary>
        public static readonly DependencyProperty SkipFocusIfNonEmptyProperty =
            DependencyProperty.RegisterAttached("SkipFocusIfNonEmpty", typeof(bool), typeof(FocusHelper),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty FocusOnVisibleProperty =
            DependencyProperty.RegisterAttached("FocusOnVisible", typeof(bool), typeof(FocusHelper),
                new FrameworkPropertyMetadata(false, OnFocusOnVisibleChanged));

        /// <summary>
        /// Setting true focuses the element at once if it can take focus, or waits until it becomes
        /// visible and enabled.
        /// </summary>
        public static readonly DependencyProperty FocusOnValueProperty =
            DependencyProperty.RegisterAttached("FocusOnValue", typeof(bool), typeof(FocusHelper), new UIPropertyMetadata(false, FocusOnValueChanged));

        #endregion

        #region Constructor

        static FocusHelper()
        {
            // The final true argument makes each handler run even when another handler has already
            // marked the event handled.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent,
                new RoutedEventHandler(SelectAllText), true);
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.MouseDoubleClickEvent,
                new RoutedEventHandler(SelectAllText), true);
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewKeyDownEvent,
                new KeyEventHandler(UpdateBindingOnReturn), true);
            EventManager.RegisterClassHandler(typeof(PasswordBox), UIElement.GotKeyboardFocusEvent,
                new RoutedEventHandler(SelectAllText), true);
            EventManager.RegisterClassHandler(typeof(PasswordBox), Control.MouseDoubleClickEvent,
                new RoutedEventHandler(SelectAllText), true);
        }

        #endregion

        /// <summary>
        /// A first click into an unfocused TextBox only focuses it and marks the click handled, so
        /// the box's own mouse handling does not place the caret and clear the selection that
        /// SelectAllText makes on focus.
        /// </summary>
        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // If the source is not a UIElement, parent starts as null and the click passes through
            // untouched.
            DependencyObject parent = e.OriginalSource as UIElement;

            // Walks up the visual tree because the clicked element is usually a part inside the
            // TextBox's template, not the TextBox itself.
            while (parent is TextBox == false && parent != null)
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                TextBox textBox = (TextBox) parent;
                if (!textBox.IsKeyboardFocusWithin)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                // An empty TextBox is left alone, while a PasswordBox below is always selected
                // since its content cannot be read here.
                if (textBox.Text.Length > 0)
                    textBox.SelectAll();
            }
            else
            {
                PasswordBox passwordBox = e.OriginalSource as PasswordBox;
                if (passwordBox != null)
                    passwordBox.SelectAll();
            }
        }

        /// <summary>
        /// Enter commits a TextBox whose Text binding updates on LostFocus without the user leaving
        /// the box; bindings with other triggers are left untouched.
        /// </summary>
        private static void UpdateBindingOnReturn(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = e.OriginalSource as TextBox;
                // Multi-line boxes are skipped because there Return inserts a new line.
                if (textBox != null && !textBox.AcceptsReturn)
                {
                    BindingExpression be = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                    if (be != null && be.ParentBinding != null &&
                        be.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.LostFocus)
                    {
                        be.UpdateSource();
                        // Selecting all after the commit lets the next typed value replace the
                        // committed one.
                        textBox.SelectAll();
                    }
                }
            }
        }

        private static void OnFocusElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // Deferred to Background priority so the target exists and is laid out before it is
            // made the focused element of d's scope.
            if (a.NewValue != null && a.NewValue is IInputElement)
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() => FocusManager.SetFocusedElement(d, (IInputElement)a.NewValue)), DispatcherPriority.Background);
        }

        public static IInputElement GetFocusElement(DependencyObject obj)
        {
            return (IInputElement) obj.GetValue(FocusElementProperty);
        }

        public static void SetFocusElement(DependencyObject obj, IInputElement value)
        {
            obj.SetValue(FocusElementProperty, value);
        }

        public static object GetFocusOnPropertyChanged(DependencyObject obj)
        {
            return obj.GetValue(FocusOnPropertyChangedProperty);
        }

        public static void SetFocusOnPropertyChanged(DependencyObject obj, object value)
        {
            obj.SetValue(FocusOnPropertyChangedProperty, value);
        }

        private static void OnSetFocusOnPropertyChangedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The owner itself becomes the focused element of its own focus scope; a null value
            // does nothing.
            if (sender is IInputElement && args.NewValue != null)
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() => FocusManager.SetFocusedElement(sender, (IInputElement)sender)),
                    DispatcherPriority.Input);
        }

        public static bool GetFocusOnPropertyTrue(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusOnPropertyTrueProperty);
        }

        public static void SetFocusOnPropertyTrue(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusOnPropertyTrueProperty, value);
        }

        private static void OnFocusOnPropertyTrueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Sets both keyboard focus and logical focus, so the element is focused now and also
            // remembered by its focus scope.
            if (sender is IInputElement && args.NewValue is bool && (bool)args.NewValue)
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() =>
                    {
                        Keyboard.Focus((IInputElement)sender);
                        FocusManager.SetFocusedElement(sender, (IInputElement)sender);
                    }),
                    DispatcherPriority.Input);
        }

        private static void OnFocusOnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // Only a change to true subscribes; from then on every time the element turns visible,
            // FocusElement runs for it.
            if (d is UIElement && a.NewValue is bool && (bool)a.NewValue)
                ((UIElement)d).IsVisibleChanged += FocusHelper_IsVisibleChanged;
        }

        private static void FocusHelper_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is IInputElement && (bool)e.NewValue)
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() => FocusElement((IInputElement)sender)), DispatcherPriority.Background);
        }

        /// <summary>
        /// Focuses the element; with SkipFocusIfNonEmpty on a TextBox that already has text, focus
        /// then moves to the next element in tab order, so a prefilled box hands focus to the
        /// following field.
        /// </summary>
        private static void FocusElement(IInputElement element)
        {
            element.Focus();

            if (element is DependencyObject && GetSkipFocusIfNonEmpty((DependencyObject) element) && element is TextBox
                && !String.IsNullOrEmpty(((TextBox)element).Text))
            {
                ((FrameworkElement) element).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

        }

        public static bool GetFocusOnVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusOnVisibleProperty);
        }

        public static void SetFocusOnVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusOnVisibleProperty, value);
        }

        public static bool GetSkipFocusIfNonEmpty(DependencyObject obj)
        {
            return (bool)obj.GetValue(SkipFocusIfNonEmptyProperty);
        }

        public static void SetSkipFocusIfNonEmpty(DependencyObject obj, bool value)
        {
            obj.SetValue(SkipFocusIfNonEmptyProperty, value);
        }

        /// <summary>
        /// Only a change to true acts; a false value or a non-UIElement owner is ignored.
        /// </summary>
        private static void FocusOnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            if (d is UIElement)
            {
                bool value = (bool)a.NewValue;
                if (value)
                    TryMakeVisible((UIElement)d);
            }
        }

        /// <summary>
        /// Focuses the element if it is visible and enabled, otherwise waits for the missing state
        /// with a one-shot handler and retries. A hidden and disabled element first waits to become
        /// visible, then retries and waits to become enabled.
        /// </summary>
        private static void TryMakeVisible(UIElement element)
        {
            if (element.IsVisible && element.IsEnabled)
            {
                element.Focus();

                // For an ItemsControl, focus then moves on in tab order instead of staying on the
                // container itself.
                if (element is ItemsControl)
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
            {
                if (!element.IsVisible)
                    element.IsVisibleChanged += element_IsVisibleChanged;
                else if (!element.IsEnabled)
                    element.IsEnabledChanged += element_IsEnabledChanged;
            }
        }

        /// <summary>
        /// One-shot: the handler removes itself after the first change, so a change to false ends
        /// the wait without focusing.
        /// </summary>
        private static void element_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && (bool)e.NewValue)
                TryMakeVisible((UIElement)sender);

            ((UIElement)sender).IsEnabledChanged -= element_IsEnabledChanged;
        }

        /// <summary>
        /// Same one-shot pattern as element_IsEnabledChanged, for visibility.
        /// </summary>
        private static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && (bool)e.NewValue)
                TryMakeVisible((UIElement)sender);

            ((UIElement)sender).IsVisibleChanged -= element_IsVisibleChanged;
        }
    }

    /// <summary>
    /// Scrolls an element inside its enclosing ScrollViewer, or a list to a given index, when an
    /// attached property is set.
    /// </summary>
    public static class ScrollHelper
    {
        /// <summary>
        /// Setting true scrolls the owner so its top-left corner sits at the top-left of the
        /// nearest enclosing ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty MakeVisibleProperty =
            DependencyProperty.RegisterAttached("MakeVisible", typeof(bool), typeof(ScrollHelper),
                new FrameworkPropertyMetadata(false, OnMakeVisibleChanged));

        /// <summary>
        /// Written true by ScrollIntoView after a scroll and never reset here, so styles or code
        /// can see that the element has been brought into view.
        /// </summary>
        public static readonly DependencyProperty HasScrolledIntoViewProperty =
            DependencyProperty.RegisterAttached("HasScrolledIntoView", typeof (bool), typeof (ScrollHelper),
                    new UIPropertyMetadata(false));

        /// <summary>
        /// -1 is the default and means no index; any value of 0 or more scrolls the list to that
        /// item.
        /// </summary>
        public static readonly DependencyProperty DefaultIndexProperty =
            DependencyProperty.RegisterAttached("DefaultIndex", typeof(int), typeof(ScrollHelper),
                new FrameworkPropertyMetadata(-1, OnDefaultIndexChanged));

        private static void OnMakeVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            if (a.NewValue is bool && (bool) a.NewValue && d is FrameworkElement)
            {
                // ApplicationIdle lets layout finish first, so the transform to the ScrollViewer
                // uses final positions.
                Application.Current.Dispatcher.BeginInvoke((System.Action)(() => ScrollIntoView((FrameworkElement)d)),
                    DispatcherPriority.ApplicationIdle);
            }
        }

        private static void ScrollIntoView(FrameworkElement element)
        {
            ScrollViewer sv = FindScrollViewer(element);
            if (sv != null)
            {
                GeneralTransform gt = element.TransformToAncestor(sv);
                if (gt != null)
                {
                    // The element's origin in viewer coordinates is its distance from the visible
                    // top-left; adding it to the offset aligns it there. With VerticalOffset 100
                    // and p.Y 40, the viewer scrolls to 140; a negative p.Y scrolls back up.
                    Point p = gt.Transform(new Point(0, 0));
                    if (p.X != 0)
                        sv.ScrollToHorizontalOffset(sv.HorizontalOffset + p.X);
                    if (p.Y != 0)
                        sv.ScrollToVerticalOffset(sv.VerticalOffset + p.Y);

                    SetHasScrolledIntoView(element, true);
                }
            }
        }

        /// <summary>
        /// The search starts at the parent, so the element itself never counts; null comes back
        /// when no ancestor is a ScrollViewer.
        /// </summary>
        private static ScrollViewer FindScrollViewer(DependencyObject obj)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent is ScrollViewer == false && parent != null)
                parent = VisualTreeHelper.GetParent(parent);

            return (ScrollViewer)parent;
        }

        public static bool GetMakeVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(MakeVisibleProperty);
        }

        public static void SetMakeVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(MakeVisibleProperty, value);
        }

        public static bool GetHasScrolledIntoView(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasScrolledIntoViewProperty);
        }

        public static void SetHasScrolledIntoView(DependencyObject obj, bool value)
        {
            obj.SetValue(HasScrolledIntoViewProperty, value);
        }

        public static int GetDefaultIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(DefaultIndexProperty);
        }

        public static void SetDefaultIndex(DependencyObject obj, int value)
        {
            obj.SetValue(DefaultIndexProperty, value);
        }

        private static void OnDefaultIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // A non-int value falls back to -1 and does nothing.
            int index = (a.NewValue as int?) ?? -1;
            if (index > -1)
                ScrollToIndex(d as ItemsControl, index);
        }

        private static void ScrollToIndex(ItemsControl parent, int index)
        {
            try
            {
                // Count greater than index keeps the index in range; the caller already ensures it
                // is not negative.
                if (parent != null && parent.Items != null && parent.Items.Count > index)
                {
                    VirtualizingPanel vp = FindPanel(parent);
                    if (vp != null)
                    {
                        LogicalTreeHelper.GetChildren(vp);
                        // BringIndexIntoView is a protected VirtualizingPanel method, so it is
                        // called through reflection; it generates the item at that index if needed
                        // and scrolls it into view.
                        typeof(VirtualizingPanel).InvokeMember("BringIndexIntoView",
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod |
                            System.Reflection.BindingFlags.NonPublic, null, vp, new object[] { index });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree, the item itself included; the first
        /// VirtualizingPanel found wins, and null results when none exists, such as before the
        /// template is applied.
        /// </summary>
        private static VirtualizingPanel FindPanel(DependencyObject item)
        {
            if (item is VirtualizingPanel)
                return item as VirtualizingPanel;

            int children = VisualTreeHelper.GetChildrenCount(item);
            for (int i = 0; i < children; i++)
            {
                VirtualizingPanel vp = FindPanel(VisualTreeHelper.GetChild(item, i));
                if (vp != null)
                    return vp;
            }

            return null;
        }

    }

    /// <summary>
    /// Binds a window-wide key gesture to a menu item, given as text in its GlobalShortcut attached
    /// property.
    /// </summary>
    public static class KeyboardHelper
    {
        public static readonly DependencyProperty GlobalShortcutProperty =
                    DependencyProperty.RegisterAttached("GlobalShortcut", typeof(string), typeof(KeyboardHelper), new UIPropertyMetadata(null, OnGlobalShortcutChanged));

        /// <summary>
        /// Only MenuItem owners are handled; one not yet inside a window binds its gesture when it
        /// is loaded.
        /// </summary>
        private static void OnGlobalShortcutChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            if (d is MenuItem)
            {
                var menuItem = (MenuItem)d;
                var window = Window.GetWindow(menuItem);
                RoutedEventHandler recheckLoaded = (_, __) => BindGesture(menuItem);
                if (window == null)
                {
                    // The menu might not be fully loaded yet, so we attach a handler.
                    menuItem.Loaded += recheckLoaded;
                }
                else
                    BindGesture(menuItem);
            }
        }

        private static void BindGesture(MenuItem menuItem)
        {
            // Fetch the shortcut from the attached DependencyProperty
            var shortcut = GetGlobalShortcut(menuItem);
            if (!string.IsNullOrEmpty(shortcut))
            {
                // Parse the gesture
                var fragments = shortcut.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                // The last fragment names the key and the rest are joined with commas to parse as
                // combined modifier flags, so "Control+Shift+S" gives key S with Control and
                // Shift. A single fragment gives a key with no modifiers.
                var gesture = fragments.Length == 1
                    ? new KeyGesture((Key)Enum.Parse(typeof(Key), fragments[0]))
                    : new KeyGesture((Key)Enum.Parse(typeof(Key), fragments[fragments.Length - 1]), (ModifierKeys)Enum.Parse(typeof(ModifierKeys), string.Join(",", fragments, 0, fragments.Length - 1)));

                // Create and register the input binding
                var parent = Window.GetWindow(menuItem);
                // The binding is added to the whole window, so the gesture works wherever focus is
                // inside it.
                parent.InputBindings.Add(new InputBinding(new DelegateCommand(() => ToggleMenuItem(menuItem)), gesture));
            }
        }

        /// <summary>
        /// A top-level header gets keyboard focus and opens or closes its submenu; a checkable
        /// top-level item flips its check state; other roles do nothing.
        /// </summary>
        private static void ToggleMenuItem(MenuItem menuItem)
        {
            // If this is a menu we open the menu
            if (menuItem.Role == MenuItemRole.TopLevelHeader)
            {
                Keyboard.Focus(menuItem);
                menuItem.IsSubmenuOpen = !menuItem.IsSubmenuOpen;
            }
            // For checkable top level items we toggle the check state
            else if (menuItem.Role == MenuItemRole.TopLevelItem)
            {
                if (menuItem.IsCheckable)
                    menuItem.IsChecked = !menuItem.IsChecked;
            }
        }

        public static string GetGlobalShortcut(DependencyObject obj)
        {
            return (string) obj.GetValue(GlobalShortcutProperty);
        }

        public static void SetGlobalShortcut(DependencyObject obj, string value)
        {
            obj.SetValue(GlobalShortcutProperty, value);
        }
    }

    /// <summary>
    /// Lets an element share the NameScope of another element, so names registered there can be
    /// resolved from it.
    /// </summary>
    public class NameScopeHelper : DependencyObject
    {
        public static readonly DependencyProperty UseNameScopeFromProperty =
            DependencyProperty.RegisterAttached("UseNameScopeFrom", typeof(DependencyObject), typeof(NameScopeHelper), 
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnUseNameScopeFromChanged)));

        public static DependencyObject GetUseNameScopeFrom(DependencyObject obj)
        {
            return (DependencyObject)obj.GetValue(UseNameScopeFromProperty);
        }

        public static void SetUseNameScopeFrom(DependencyObject obj, DependencyObject value)
        {
            obj.SetValue(UseNameScopeFromProperty, value);
        }

        private static void OnUseNameScopeFromChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                // The sender gets the same NameScope object as the referenced element; a null
                // value leaves the sender's scope unchanged.
                NameScope.SetNameScope(sender, NameScope.GetNameScope((DependencyObject)args.NewValue));
            }
        }
    }

    /// <summary>
    /// Focuses a named element inside a Popup each time the popup opens.
    /// </summary>
    public static class PopupFocusHelper
    {
        // FocusElement: Attached dependency property

        public static readonly DependencyProperty FocusElementProperty =
             DependencyProperty.RegisterAttached("FocusElement", typeof(string), typeof(PopupFocusHelper),
                  new UIPropertyMetadata(null, OnFocusElementChanged));
        public static string GetFocusElement(DependencyObject obj)
        {
            return (string)obj.GetValue(FocusElementProperty);
        }
        public static void SetFocusElement(DependencyObject obj, string value)
        {
            obj.SetValue(FocusElementProperty, value);
        }
        /// <summary>
        /// Only Popup owners with a non-null name subscribe; the handler keeps the name given at
        /// that moment.
        /// </summary>
        static void OnFocusElementChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null && o is Popup)
            {
                var popup = (Popup)o;
                popup.Opened += (s, a) =>
                {
                    // FindLogicalNode searches the popup's logical content by Name; a match that
                    // is not a UIElement, or no match, leaves focus unchanged.
                    var child = LogicalTreeHelper.FindLogicalNode(popup.Child, (string) args.NewValue);
                    if (child is UIElement)
                        ((UIElement)child).Focus();
                };
            }
        }
    }
}
