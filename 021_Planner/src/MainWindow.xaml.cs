/*
 * Code-behind for the main window, plus the XAML helpers its markup uses. The window creates its
 * view model before loading its XAML, then passes tree selection, mouse and combo-box events on to
 * that view model. InputBindingsSetter installs key and mouse bindings, and for BoundKeyBinding
 * and BoundMouseBinding it looks up each command by property name on the element's DataContext.
 * FocusTrigger lets a non-visual object move keyboard focus to the element it is attached to. The
 * selector and converter classes turn bound values into templates, styles, lengths, brushes and
 * hour:minute text, and parse that text back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Globalization;
using LanvoTo.WebTime.ViewModels.Project;

namespace Planner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Set before InitializeComponent so bindings created while the XAML loads already
            // resolve against the view model instead of a null DataContext.
            DataContext = new MainWindowViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Pushes the tree's selection into the view model; a selected item that is not an
        /// OrganizationalUnitViewModel sets SelectedUnit to null.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as MainWindowViewModel).SelectedUnit = e.NewValue as OrganizationalUnitViewModel;
        }

        private void timelineSchedule_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            backgroundControl.SetMouseDate(e);
        }

        /// <summary>
        /// Shared handler that selects the whole text of the TextBox raising the event; the cast
        /// assumes the sender is a TextBox.
        /// </summary>
        private void TextBox_SelectAll(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.SelectAll();
        }

        /// <summary>
        /// Runs when an interval's ComboBox loads and selects the entry whose value equals the
        /// interval's Type.Id; intervals without a Type leave the selection untouched.
        /// </summary>
        private void IntervalTypeComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            HourlyScheduleIntervalViewModel interval = box.DataContext as HourlyScheduleIntervalViewModel;
            if (interval != null && interval.Type != null)
            {
                box.SelectedValue = interval.Type.Id;
                // Forces a layout pass so the new selection is reflected at once.
                box.UpdateLayout();
            }
        }

        /// <summary>
        /// After a left-button release on the timeline list, asks the view model to recompute
        /// period statistics; the cast assumes the list's DataContext is a MainWindowViewModel.
        /// </summary>
        private void timelineSchedule_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListView view = sender as ListView;
            ((MainWindowViewModel)view.DataContext).SetPeriodStatistics();
        }
    }

    /// <summary>
    /// Attached property named Value that installs a whole InputBindingCollection on the element it
    /// is set on.
    /// </summary>
    public class InputBindingsSetter : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(InputBindingCollection), typeof(InputBindingsSetter),
            new UIPropertyMetadata(null, OnInputBindingsChange));

        /// <summary>
        /// Removes each binding of the old collection from the element, then adds the new ones. A
        /// binding implementing IBoundBinding is not added itself; the result of its Bind is added
        /// instead, and nothing is added when Bind returns null. The command lookup happens only at
        /// this moment, so a DataContext set or changed later is not picked up.
        /// </summary>
        private static void OnInputBindingsChange(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            FrameworkElement element;
            InputBindingCollection bindings;
            if (d is FrameworkElement && a.OldValue is InputBindingCollection)
            {
                element = (FrameworkElement)d;
                bindings = (InputBindingCollection)a.OldValue;
                foreach (InputBinding binding in bindings)
                {
                    element.InputBindings.Remove(binding);
                }
            }
            if (d is FrameworkElement && a.NewValue is InputBindingCollection)
            {
                element = (FrameworkElement)d;
                bindings = (InputBindingCollection)a.NewValue;
                foreach (InputBinding binding in bindings)
                {
                    if (binding is IBoundBinding)
                    {
                        InputBinding bound = ((IBoundBinding)binding).Bind(element);
                        if (bound != null)
                        {
                            element.InputBindings.Add(bound);
                        }
                    }
                    else
                    {
                        element.InputBindings.Add(binding);
                    }
                }
            }
        }

        public static InputBindingCollection GetValue(DependencyObject obj)
        {
            return (InputBindingCollection)obj.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject obj, InputBindingCollection value)
        {
            obj.SetValue(ValueProperty, value);
        }
    }

    /// <summary>
    /// Key binding whose command is named by CommandPath and read from the target element's
    /// DataContext by reflection when InputBindingsSetter applies it.
    /// </summary>
    public class BoundKeyBinding : KeyBinding, IBoundBinding
    {
        public string CommandPath { get; set; }

        /// <summary>
        /// CommandPath is looked up as a single public property name on the DataContext's runtime
        /// type. Returns null when there is no DataContext or no such property; when the property's
        /// value is not an ICommand, returns a binding with the same gesture and no command.
        /// </summary>
        public InputBinding Bind(FrameworkElement element)
        {
            if (element.DataContext != null)
            {
                var property = element.DataContext.GetType().GetProperty(CommandPath);
                if (property != null)
                {
                    ICommand command = property.GetValue(element.DataContext, null) as ICommand;
                    if (command == null)
                    {
                        return new KeyBinding { Gesture = this.Gesture };
                    }
                    return new KeyBinding(command, Gesture as KeyGesture);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Mouse counterpart of BoundKeyBinding: resolves CommandPath the same way and copies the
    /// MouseGesture into the new binding.
    /// </summary>
    public class BoundMouseBinding : MouseBinding, IBoundBinding
    {
        public string CommandPath { get; set; }

        public InputBinding Bind(FrameworkElement element)
        {
            if (element.DataContext != null)
            {
                var property = element.DataContext.GetType().GetProperty(CommandPath);
                if (property != null)
                {
                    ICommand command = property.GetValue(element.DataContext, null) as ICommand;
                    if (command == null)
                    {
                        return new MouseBinding { Gesture = this.Gesture };
                    }
                    return new MouseBinding(command, Gesture as MouseGesture);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Picks a DataTemplate by comparing the ToString() of the item's Path property with each
    /// case's Value, e.g. a property whose text is "Weekly" selects the case with Value "Weekly".
    /// Child elements declared in XAML fill Cases.
    /// </summary>
    [ContentProperty("Cases")]
    public class EnumTemplateSelector : DataTemplateSelector
    {
        public string Path { get; set; }
        public List<TemplateCase> Cases { get { return cases; } }
        private List<TemplateCase> cases = new List<TemplateCase>();
        private Dictionary<string, DataTemplate> caseIndex;
        private DataTemplate empty = new DataTemplate();
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The lookup is built on the first call, so cases added afterwards are ignored; two
            // cases with the same Value make ToDictionary throw.
            if (caseIndex == null)
            {
                caseIndex = cases.ToDictionary(c => c.Value, c => c.Template);
            }
            // Reflection on the item's runtime type on every call; a missing property or a null
            // property value throws.
            string value = item.GetType().GetProperty(Path).GetValue(item, null).ToString();
            DataTemplate template;
            if (caseIndex.TryGetValue(value, out template))
            {
                return template;
            }
            // Unmatched values get one shared empty template rather than null.
            return empty;
        }
    }

    public class TemplateCase
    {
        public string Value { get; set; }
        public DataTemplate Template { get; set; }
    }

    /// <summary>
    /// Style counterpart of EnumTemplateSelector with the same matching and the same lazily built
    /// lookup.
    /// </summary>
    [ContentProperty("Cases")]
    public class EnumStyleSelector : StyleSelector
    {
        public string Path { get; set; }
        public List<StyleCase> Cases { get { return cases; } }
        private List<StyleCase> cases = new List<StyleCase>();
        private Dictionary<string, Style> caseIndex;
        private Style empty = new Style();
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (caseIndex == null)
            {
                caseIndex = cases.ToDictionary(c => c.Value, c => c.Style);
            }
            string value = item.GetType().GetProperty(Path).GetValue(item, null).ToString();
            Style style;
            if (caseIndex.TryGetValue(value, out style))
            {
                return style;
            }
            // Unmatched values return null, so no style is selected for the item.
            return null;
        }
    }

    public class StyleCase
    {
        public string Value { get; set; }
        public Style Style { get; set; }
    }

    /// <summary>
    /// Object-valued attached property that lets non-visual code focus the element it is attached
    /// to. A Focus request made while no element is attached is remembered and carried out when one
    /// is attached.
    /// </summary>
    public class FocusTrigger
    {
        public static readonly DependencyProperty FocusTriggerProperty = DependencyProperty.RegisterAttached(
            "FocusTrigger", typeof(FocusTrigger), typeof(FocusTrigger), new UIPropertyMetadata(null, OnFocusTriggerPropertyChanged));
        private IInputElement focusElement;
        private bool isTriggered;
        private Action onGotKeyboardFocus;
        private Action onLostKeyboardFocus;
        /// <summary>
        /// Detaches the previous trigger from its element before binding the new one; the new
        /// trigger is bound only when the target is an IInputElement.
        /// </summary>
        private static void OnFocusTriggerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            FocusTrigger oldTrigger = a.OldValue as FocusTrigger;
            FocusTrigger newTrigger = a.NewValue as FocusTrigger;

            if (oldTrigger != null)
            {
                oldTrigger.ClearInputElement();
            }
            if (newTrigger != null && d is IInputElement)
            {
                newTrigger.BindInputElement((IInputElement)d);
            }
        }
        public FocusTrigger() { }
        /// <summary>
        /// Either callback may be null, in which case the matching focus event is not subscribed.
        /// </summary>
        public FocusTrigger(Action onGotKeyboardFocus, Action onLostKeyboardFocus)
        {
            this.onGotKeyboardFocus = onGotKeyboardFocus;
            this.onLostKeyboardFocus = onLostKeyboardFocus;
        }
        private void BindInputElement(IInputElement element)
        {
            focusElement = element;
            if (onGotKeyboardFocus != null)
            {
                focusElement.GotKeyboardFocus += GotKeyboardFocus;
            }
            if (onLostKeyboardFocus != null)
            {
                focusElement.LostKeyboardFocus += LostKeyboardFocus;
            }
            // Replays a Focus call that arrived while no element was attached.
            if (isTriggered)
            {
                Focus();
            }
        }
        private void ClearInputElement()
        {
            if (onGotKeyboardFocus != null)
            {
                focusElement.GotKeyboardFocus -= GotKeyboardFocus;
            }
            if (onLostKeyboardFocus != null)
            {
                focusElement.LostKeyboardFocus -= LostKeyboardFocus;
            }
            // A pending request is dropped on detach so it is not replayed on a later element.
            isTriggered = false;
            focusElement = null;
        }
        /// <summary>
        /// Focuses the element now, or marks the request pending until BindInputElement supplies an
        /// element.
        /// </summary>
        public void Focus()
        {
            if (focusElement != null)
            {
                Keyboard.Focus(focusElement);
                isTriggered = false;
            }
            else
            {
                isTriggered = true;
            }
        }
        public void FocusIfTrue(bool value)
        {
            if (value)
            {
                Focus();
            }
        }
        /// <summary>
        /// Queues Focus on the current thread's dispatcher at Input priority, so it runs only after
        /// queued operations of higher priority, such as Loaded and Render work.
        /// </summary>
        public void FocusDelayed()
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(Focus), System.Windows.Threading.DispatcherPriority.Input);
        }
        private void GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (onGotKeyboardFocus != null)
            {
                onGotKeyboardFocus();
            }
        }

        /// <summary>
        /// Calls the callback only when focus has left the element and all its descendants, not
        /// when it moves between its children.
        /// </summary>
        private void LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!focusElement.IsKeyboardFocusWithin && onLostKeyboardFocus != null)
            {
                onLostKeyboardFocus();
            }
        }
        public static FocusTrigger GetFocusTrigger(DependencyObject obj)
        {
            return (FocusTrigger)obj.GetValue(FocusTriggerProperty);
        }

        public static void SetFocusTrigger(DependencyObject obj, FocusTrigger value)
        {
            obj.SetValue(FocusTriggerProperty, value);
        }
    }

    /// <summary>
    /// Scales a bound int by the string ConverterParameter; values that are not ints count as 0.
    /// </summary>
    public class IntegerToLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int valueAsInt = value is int ? (int)value : 0;
            if (targetType == typeof(double))
            {
                double factor;
                // The parameter is read as a number in the binding's culture and defaults to 1
                // when it doesn't parse: value 3 with "20" gives 60.
                if (!double.TryParse((string)parameter, System.Globalization.NumberStyles.Float, culture, out factor))
                {
                    factor = 1;
                }
                return valueAsInt * factor;
            }
            if (targetType == typeof(Thickness))
            {
                // The parameter is read invariantly as a thickness and each side is multiplied:
                // value 2 with "10,0,5,0" gives 20,0,10,0.
                var thickenss = (Thickness)new ThicknessConverter().ConvertFromInvariantString((string)parameter);
                return new Thickness(thickenss.Left * valueAsInt, thickenss.Top * valueAsInt, thickenss.Right * valueAsInt, thickenss.Bottom * valueAsInt);
            }
            // Any other target type throws.
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SectionBrushConverter : IValueConverter
    {
        private Dictionary<Color, Brush> brushIndex = new Dictionary<Color, Brush>();

        public SectionBrushConverter()
        {
            Opacity = 1;
        }

        public double Opacity { get; set; }

        /// <summary>
        /// Each call returns the same blue brush for this converter instance, created on first use.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for a non-null value that is not a TimePlanViewModel.
            TimePlanViewModel timePlan = (TimePlanViewModel)value;
            Color color = Colors.Blue;
            Brush brush;
            if (!brushIndex.TryGetValue(color, out brush))
            {
                brushIndex[color] = brush = new SolidColorBrush(color);
                // Opacity is applied only when the brush is created, and the brush is then frozen,
                // so later changes to Opacity don't affect it; freezing lets every binding share
                // the cached brush.
                brush.Opacity = Opacity;
                brush.Freeze();
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts between durations and hour:minute text, allowing negative values and hour counts
    /// past 24.
    /// </summary>
    public class TimeAmountConverter : IValueConverter
    {
        /// <summary>
        /// Accepts an optional sign and up to four hour digits. These are followed either by two
        /// minute digits after an optional colon, which the lookbehind allows only right after a
        /// digit or colon, or by a '.' or ',' fraction of an hour. A trailing h or t is allowed.
        /// </summary>
        static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\s*(?<sign>[-|+])?(?<hr>\d{0,4})((:?(?<=[\d:])(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*[ht]?\s*$", System.Text.RegularExpressions.RegexOptions.Compiled);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                return Format((TimeSpan)value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Text that fails to parse, or that throws while parsing, returns Binding.DoNothing and
        /// leaves the source value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                try
                {
                    TimeSpan duration;
                    if (TryParse((string)value, out duration))
                    {
                        return duration;
                    }
                }
                catch { }
            }
            return Binding.DoNothing;
        }
        /// <summary>
        /// Whole hours come from the absolute TotalHours, so 26 h 5 min gives "26:05" and minus 90
        /// minutes gives "-1:30"; seconds are dropped.
        /// </summary>
        public static string Format(TimeSpan duration)
        {
            return string.Format("{0}{1:0}:{2:00}", duration.Ticks < 0 ? "-" : "", Math.Floor(Math.Abs(duration.TotalHours)), Math.Abs(duration.Minutes));
        }
        public static bool TryParse(string text, out TimeSpan time)
        {
            var ma = regex.Match(text);
            
            if (ma != null && ma.Success)
            {
                TimeSpan hours = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(ma.Groups["hr"].Value))
                {
                    hours = TimeSpan.FromHours(System.Convert.ToInt32(ma.Groups["hr"].Value));
                }
                if (ma.Groups["min"].Success)
                {
                    time = hours + TimeSpan.FromMinutes(System.Convert.ToInt32(ma.Groups["min"].Value));
                }
                else
                {
                    // Without a minutes part the digits after the separator are a fraction of an
                    // hour: "1,25" gives 1 h + 0.25 h = 1:15.
                    time = hours + TimeSpan.FromHours(System.Convert.ToDouble("0." + ma.Groups["dmin"].Value, System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(ma.Groups["sign"].Value) && ma.Groups["sign"].Value.Equals("-"))
                {
                    // Negation comes last so it covers hours and minutes together: "-2:15" gives
                    // minus 2 h 15 min.
                    time = TimeSpan.FromTicks(-time.Ticks);
                }

                return true;
            }
            else
            {
                time = TimeSpan.Zero;
                return false;
            }
        }
    }

    /// <summary>
    /// Same text format as TimeAmountConverter but without a sign; DateTime values are shown by
    /// their time of day.
    /// </summary>
    public class TimeOfDayConverter : IValueConverter
    {
        /// <summary>
        /// The lazy one- or two-digit hour lets digits run into minutes without a colon. "930"
        /// splits into 9 and 30, while "0930" falls back to hour 09 and minutes 30, both giving
        /// 9:30.
        /// </summary>
        static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\s*(?<hr>\d{1,2}?)((:?(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*[ht]?\s*$", System.Text.RegularExpressions.RegexOptions.Compiled);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                return Format((TimeSpan)value);
            }
            if (value is DateTime)
            {
                return Format(((DateTime)value).TimeOfDay);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same DoNothing fallback as TimeAmountConverter.ConvertBack for unparsable text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                try
                {
                    TimeSpan duration;
                    if (TryParse((string)value, out duration))
                    {
                        return duration;
                    }
                }
                catch { }
            }
            return Binding.DoNothing;
        }
        public static string Format(TimeSpan duration)
        {
            return string.Format("{0}{1:0}:{2:00}", duration.Ticks < 0 ? "-" : "", Math.Floor(Math.Abs(duration.TotalHours)), Math.Abs(duration.Minutes));
        }
        public static bool TryParse(string text, out TimeSpan time)
        {
            var ma = regex.Match(text);

            if (ma != null && ma.Success)
            {
                TimeSpan hours = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(ma.Groups["hr"].Value))
                {
                    hours = TimeSpan.FromHours(System.Convert.ToInt32(ma.Groups["hr"].Value));
                }
                if (ma.Groups["min"].Success)
                {
                    time = hours + TimeSpan.FromMinutes(System.Convert.ToInt32(ma.Groups["min"].Value));
                }
                else
                {
                    // A decimal part is a fraction of an hour, e.g. "7.5" gives 7 h + 0.5 h =
                    // 7:30.
                    time = hours + TimeSpan.FromHours(System.Convert.ToDouble("0." + ma.Groups["dmin"].Value, System.Globalization.CultureInfo.InvariantCulture));
                }
                return true;
            }
            else
            {
                time = TimeSpan.Zero;
                return false;
            }
        }
    }
}
