/*
 * A touch-screen numeric keypad control that builds a PIN-like string in its Text property from
 * template buttons, the physical keyboard, or an external input device. Every template button
 * shares one key command whose parameter is the key it stands for, and keys from all sources pass
 * through the same handler that appends or removes digits or runs EnterCommand. Each change to
 * Text also refreshes DisplayText, masked with dots when HideText is set. An XML settings file
 * decides whether keyboard keys are handled directly or whether Return presses from an input
 * device are listened for, and that file is re-read whenever the control gets focus.
 */
namespace WebTimeTouch
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using M3.Presentation.ViewModel;
    using System.Xml;
    using System.Xml.Linq;
    using LanvoTo.WebTime.ViewModels;

    public class TextKeypad : Control
    {
        #region Properties

        /// <summary>
        /// Binds two-way by default, so digits typed on the keypad flow back to the bound
        /// view-model value without the binding having to ask for it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
            "Text", typeof(string), typeof(TextKeypad),
            new FrameworkPropertyMetadata(string.Empty,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextPropertyChanged));

        /// <summary>
        /// Registered read-only so only this control can set it, through the private setter that
        /// uses this key.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayTextPropertyKey = DependencyProperty.RegisterReadOnly(
            "DisplayText", typeof(string), typeof(TextKeypad), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DisplayTextProperty = DisplayTextPropertyKey.DependencyProperty;

        public static readonly DependencyProperty HideTextProperty =
            DependencyProperty.Register(
            "HideText", typeof(bool), typeof(TextKeypad), new UIPropertyMetadata(false));

        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.Register(
            "EnterCommand", typeof(ICommand), typeof(TextKeypad), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EnterCommandParameterProperty =
            DependencyProperty.Register(
            "EnterCommandParameter", typeof(object), typeof(TextKeypad), new UIPropertyMetadata(null));

        /// <summary>
        /// Caps how many digits can be appended; the default of 10 lets a Text of 9 characters take
        /// one more digit and then stops further digits.
        /// </summary>
        public static readonly DependencyProperty MaximumLengthProperty = DependencyProperty.Register(
            "MaximumLength", typeof(int), typeof(TextKeypad), new UIPropertyMetadata(10));

        /// <summary>
        /// One command instance is shared by every keypad button; the pressed key arrives as its
        /// parameter.
        /// </summary>
        private ICommand keyCommand;
        private InputDevice _keyMonitor;
        private string _deviceName;
        private bool _activateUsbReader;
        #endregion Properties

        #region Methods

        static TextKeypad()
        {
            // Makes WPF look up the theme style keyed by this type, which supplies the template
            // holding the PART_ buttons.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextKeypad), new FrameworkPropertyMetadata(typeof(TextKeypad)));
        }

        private static void OnTextPropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ((TextKeypad)s).OnTextPropertyChanged((string)a.OldValue, (string)a.NewValue);
        }

        public string ConfigurationFile
        {
            // On a ClickOnce network deployment the file sits in the local application data folder
            // given by the helper; otherwise it is read from the process's current directory.
            get
            {
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    return Path.Combine(ClickOnceHelper.GetLocalApplicationDataDirectory("webtimetouch"), "webtimetouch.xml");
                }

                return Environment.CurrentDirectory + "\\webtimetouch.xml";
            }
        }

        private void ReadSettings()
        {
            try
            {
                // When the file is absent both fields keep their current values, so settings from
                // an earlier read stay in effect.
                if (File.Exists(ConfigurationFile))
                {
                    var doc = XDocument.Load(ConfigurationFile);
                    XElement settingsElement = doc.Element("Settings");
                    // A missing InputReaderDeviceName element gives an empty name, and a missing
                    // ActivateUsbReader element gives false; a missing Settings root makes these
                    // lookups throw, and the catch passes the exception on.
                    _deviceName = settingsElement.Element("InputReaderDeviceName") != null ? settingsElement.Element("InputReaderDeviceName").Value : "";
                    _activateUsbReader = settingsElement.Element("ActivateUsbReader") != null ? XmlConvert.ToBoolean(settingsElement.Element("ActivateUsbReader").Value) : false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public TextKeypad()
        {
            ReadSettings();
            // Settings are read before the command is built, so the first key routing choice
            // already reflects the file.
            this.keyCommand = new DelegateCommand<Key>(new Action<Key>(this.OnKeypadKeyDown), new Func<Key, bool>(this.OnKeypadKeyEnabled));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Any part missing from the template is skipped, so a template may leave buttons out;
            // the digit buttons send numeric-pad keys rather than top-row keys.
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key0", this) as Button, Key.NumPad0);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key1", this) as Button, Key.NumPad1);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key2", this) as Button, Key.NumPad2);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key3", this) as Button, Key.NumPad3);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key4", this) as Button, Key.NumPad4);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key5", this) as Button, Key.NumPad5);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key6", this) as Button, Key.NumPad6);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key7", this) as Button, Key.NumPad7);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key8", this) as Button, Key.NumPad8);
            this.TryHookupKeyCommand(this.Template.FindName("PART_Key9", this) as Button, Key.NumPad9);

            this.TryHookupKeyCommand(this.Template.FindName("PART_KeyEnter", this) as Button, Key.Return);
            this.TryHookupKeyCommand(this.Template.FindName("PART_KeyBack", this) as Button, Key.Back);
        }

        private void TryHookupKeyCommand(Button button, Key key)
        {
            if (button != null)
            {
                button.Command = this.keyCommand;
                button.CommandParameter = key;
            }
        }

        private void OnKeypadKeyDown(Key key)
        {
            switch (key)
            {
                case Key.Return:
                    // EnterCommand runs only when it is set and its CanExecute accepts the current
                    // parameter.
                    if (EnterCommand != null && EnterCommand.CanExecute(EnterCommandParameter))
                    {
                        EnterCommand.Execute(EnterCommandParameter);
                    }

                    break;
                case Key.Back:
                    // Removes the last character, so "123" becomes "12"; an empty or null Text is
                    // left unchanged.
                    if (Text != null && Text.Length >= 1)
                    {
                        Text = Text.Substring(0, Text.Length - 1);
                    }

                    break;
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    // Digits are dropped once Text has reached MaximumLength.
                    if (Text != null && Text.Length >= MaximumLength)
                    {
                        return;
                    }

                    // Top-row key names are "D" plus the digit, so "D7" gives "7"; concatenating
                    // onto a null Text yields just "7".
                    Text = Text + key.ToString().Substring(1);
                    break;
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    if (Text != null && Text.Length >= MaximumLength)
                    {
                        return;
                    }

                    // Numeric-pad key names are "NumPad" plus the digit, six letters, so "NumPad3"
                    // gives "3".
                    Text = Text + key.ToString().Substring(6);
                    break;
            }
        }

        /// <summary>
        /// CanExecute side of the shared command: it greys out Enter and Back while Text is empty
        /// and digit buttons once the limit is reached.
        /// </summary>
        private bool OnKeypadKeyEnabled(Key key)
        {
            switch (key)
            {
                case Key.Return:
                    return !string.IsNullOrEmpty(this.Text);

                case Key.Back:
                    return !string.IsNullOrEmpty(this.Text) && this.Text.Length > 0;

                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    return this.Text == null || this.Text.Length < this.MaximumLength;

                // Top-row digits and any other key report enabled here; the length limit for
                // top-row digits is enforced only when the key is handled.
                default:
                    return true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With the device reader active, keyboard keys on this control are ignored and input
            // comes through the device handler instead; the base handler is not called either way.
            if (!_activateUsbReader)
            {
                OnKeypadKeyDown(e.Key);
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            //read the settings
            ReadSettings();
            // Settings are re-read first so a change to the file takes effect the next time the
            // control is focused, creating or dropping the device listener to match.
            if (_activateUsbReader)
            {
                if (_keyMonitor == null)
                {
                    _keyMonitor = new InputDevice();
                    // The listener is created only once and reused while the reader stays active.
                    _keyMonitor.KeyPressed += new InputDevice.DeviceEventHandler(keyMonitor_KeyPressed);
                }
            }
            else if (_keyMonitor != null)
            {
                _keyMonitor.KeyPressed -= new InputDevice.DeviceEventHandler(keyMonitor_KeyPressed);
                _keyMonitor = null;
            }
            base.OnGotFocus(e);
        }

        private void keyMonitor_KeyPressed(object sender, InputDevice.KeyControlEventArgs e)
        {
            // test we are not on settings screen
            string deviceName = e.Keyboard.deviceName.Split('#')[1].Replace("&", "-");
            // Only Return is passed on, only from a device whose name differs from the configured
            // one, and only when the main window's view model, which must be a TouchViewModel, is
            // not in its Settings state.
            if (deviceName != _deviceName && System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)e.Keyboard.key) == Key.Return && (((WebTimeTouch.TouchViewModel)(Application.Current.MainWindow.DataContext)).State != TouchViewState.Settings))
            {
                OnKeypadKeyDown(System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)e.Keyboard.key));
            }
        }

        private void OnTextPropertyChanged(string oldValue, string newValue)
        {
            // Masking uses one dot per character, so "1234" shows as four dots; this runs only
            // when Text changes, so switching HideText alone leaves DisplayText as it was.
            if (this.HideText)
            {
                this.DisplayText = new string('\u25cf', (!string.IsNullOrEmpty(newValue)) ? newValue.Length : 0);
            }
            else
            {
                this.DisplayText = this.Text;
            }
        }
        #endregion Methods

        #region Properties

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string DisplayText
        {
            get { return (string)this.GetValue(DisplayTextProperty); }
            private set { this.SetValue(DisplayTextPropertyKey, value); }
        }

        public bool HideText
        {
            get { return (bool)this.GetValue(HideTextProperty); }
            set { this.SetValue(HideTextProperty, value); }
        }

        public ICommand EnterCommand
        {
            get { return (ICommand)this.GetValue(EnterCommandProperty); }
            set { this.SetValue(EnterCommandProperty, value); }
        }

        public object EnterCommandParameter
        {
            get { return this.GetValue(EnterCommandParameterProperty); }
            set { this.SetValue(EnterCommandParameterProperty, value); }
        }

        public int MaximumLength
        {
            get { return (int)this.GetValue(MaximumLengthProperty); }
            set { this.SetValue(MaximumLengthProperty, value); }
        }
        #endregion Properties
    }
}
