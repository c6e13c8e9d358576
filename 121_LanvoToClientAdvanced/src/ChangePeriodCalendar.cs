/*
 * A templated control for choosing the start and end of a date period, held in PeriodStart and
 * PeriodEnd. Its two commands take a keyword such as "Today" or "Permanent", map it to a date, and
 * are enabled only when that date falls inside the allowed range for that side. Setting
 * PeriodStart sets MinimumPeriodEnd to one day later, and setting PeriodEnd sets
 * MaximumPeriodStart to one day earlier, which keeps the ends at least a day apart. Every bound
 * change also recomputes both display dates. An open-ended side shows the current time clamped
 * into its range.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using M3.Presentation.ViewModel;

    public class ChangePeriodCalendar : System.Windows.Controls.Control
    {
        #region Constructors and Destructors

        static ChangePeriodCalendar()
        {
            // Points the default style key at this type, so the control takes its template from
            // the theme style keyed to ChangePeriodCalendar.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChangePeriodCalendar), new FrameworkPropertyMetadata(typeof(ChangePeriodCalendar)));
        }

        public ChangePeriodCalendar()
        {
            // Both commands get their string parameter from the template. GetDate maps that
            // keyword to a date, both for execution and for the can-execute check.
            this.SetStartCommand = new DelegateCommand<string>(this.OnChangeStart, this.OnCanChangeStart);
            this.SetEndCommand = new DelegateCommand<string>(this.OnChangeEnd, this.OnCanChangeEnd);
        }

        #endregion

        #region Public Properties

        public string ActionVerb
        {
            get
            {
                return (string)this.GetValue(ActionVerbProperty);
            }

            set
            {
                this.SetValue(ActionVerbProperty, value);
            }
        }

        public DateTime DisplayPeriodEnd
        {
            get
            {
                return (DateTime)this.GetValue(DisplayPeriodEndProperty);
            }

            set
            {
                // The assigned value is not used: the display end is always recomputed from
                // PeriodEnd. When PeriodEnd is open-ended (MaxValue), the current time clamped to
                // the end bounds is shown instead. Example: MinimumPeriodEnd 1 Mar,
                // MaximumPeriodEnd MaxValue and now 10 Feb give 1 Mar.
                DateTime end = this.PeriodEnd;
                if (end == DateTime.MaxValue)
                {
                    end = Clamp(DateTime.Now, this.MinimumPeriodEnd, this.MaximumPeriodEnd);
                }

                this.SetValue(DisplayPeriodEndProperty, end);
            }
        }

        public DateTime DisplayPeriodStart
        {
            get
            {
                return (DateTime)this.GetValue(DisplayPeriodStartProperty);
            }

            set
            {
                // Same rule for the start side, where MinValue marks an open start. Example:
                // MaximumPeriodStart 5 Jan and now 10 Feb give 5 Jan.
                DateTime start = this.PeriodStart;
                if (start == DateTime.MinValue)
                {
                    start = Clamp(DateTime.Now, this.MinimumPeriodStart, this.MaximumPeriodStart);
                }

                this.SetValue(DisplayPeriodStartProperty, start);
            }
        }

        public bool IsEndEnabled
        {
            get
            {
                return (bool)this.GetValue(IsEndEnabledProperty);
            }

            set
            {
                this.SetValue(IsEndEnabledProperty, value);
            }
        }

        public bool IsStartEnabled
        {
            get
            {
                return (bool)this.GetValue(IsStartEnabledProperty);
            }

            set
            {
                this.SetValue(IsStartEnabledProperty, value);
            }
        }

        public DateTime MaximumPeriodEnd
        {
            get
            {
                return (DateTime)this.GetValue(MaximumPeriodEndProperty);
            }

            set
            {
                this.SetValue(MaximumPeriodEndProperty, value);
                // Each bound setter refreshes both display dates. The order does not matter,
                // because each display setter reads only its own side's period and bounds.
                this.DisplayPeriodEnd = value;
                this.DisplayPeriodStart = value;
            }
        }

        public DateTime MaximumPeriodStart
        {
            get
            {
                return (DateTime)this.GetValue(MaximumPeriodStartProperty);
            }

            set
            {
                this.SetValue(MaximumPeriodStartProperty, value);
                // This setter also runs when OnPeriodEndChanged moves the start bound, so changing
                // PeriodEnd refreshes the display dates.
                this.DisplayPeriodStart = value;
                this.DisplayPeriodEnd = value;
            }
        }

        public DateTime MinimumPeriodEnd
        {
            get
            {
                return (DateTime)this.GetValue(MinimumPeriodEndProperty);
            }

            set
            {
                this.SetValue(MinimumPeriodEndProperty, value);
                this.DisplayPeriodEnd = value;
                this.DisplayPeriodStart = value;
            }
        }

        public DateTime MinimumPeriodStart
        {
            get
            {
                return (DateTime)this.GetValue(MinimumPeriodStartProperty);
            }

            set
            {
                this.SetValue(MinimumPeriodStartProperty, value);
                // This setter also runs when OnPeriodStartChanged moves the end bound.
                this.DisplayPeriodStart = value;
                this.DisplayPeriodEnd = value;
            }
        }

        public DateTime PeriodEnd
        {
            get
            {
                return (DateTime)this.GetValue(PeriodEndProperty);
            }

            set
            {
                this.SetValue(PeriodEndProperty, value);
            }
        }

        public DateTime PeriodStart
        {
            get
            {
                return (DateTime)this.GetValue(PeriodStartProperty);
            }

            set
            {
                this.SetValue(PeriodStartProperty, value);
            }
        }

        public ICommand SetEndCommand
        {
            get
            {
                return (ICommand)this.GetValue(SetEndCommandProperty);
            }

            set
            {
                this.SetValue(SetEndCommandProperty, value);
            }
        }

        public ICommand SetStartCommand
        {
            get
            {
                return (ICommand)this.GetValue(SetStartCommandProperty);
            }

            set
            {
                this.SetValue(SetStartCommandProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        public static readonly DependencyProperty ActionVerbProperty = DependencyProperty.Register("ActionVerb", typeof(string), typeof(ChangePeriodCalendar), new UIPropertyMetadata(null));

        /// <summary>
        /// DateTime.Now is evaluated once when the type is initialized. Every instance therefore
        /// starts with that same timestamp until a display setter runs.
        /// </summary>
        public static readonly DependencyProperty DisplayPeriodEndProperty = DependencyProperty.Register("DisplayPeriodEnd", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.Now));

        public static readonly DependencyProperty DisplayPeriodStartProperty = DependencyProperty.Register("DisplayPeriodStart", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.Now));

        public static readonly DependencyProperty IsEndEnabledProperty = DependencyProperty.Register("IsEndEnabled", typeof(bool), typeof(ChangePeriodCalendar), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsStartEnabledProperty = DependencyProperty.Register("IsStartEnabled", typeof(bool), typeof(ChangePeriodCalendar), new UIPropertyMetadata(true));

        public static readonly DependencyProperty MaximumPeriodEndProperty = DependencyProperty.Register("MaximumPeriodEnd", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.MaxValue));

        public static readonly DependencyProperty MaximumPeriodStartProperty = DependencyProperty.Register("MaximumPeriodStart", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.MaxValue));

        public static readonly DependencyProperty MinimumPeriodEndProperty =
            DependencyProperty.Register("MinimumPeriodEnd", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty MinimumPeriodStartProperty = DependencyProperty.Register("MinimumPeriodStart", typeof(DateTime), typeof(ChangePeriodCalendar), new UIPropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// Only PeriodStart and PeriodEnd have change callbacks. Their defaults, MinValue and
        /// MaxValue, mean an open-ended period.
        /// </summary>
        public static readonly DependencyProperty PeriodEndProperty =
            DependencyProperty.Register("PeriodEnd", typeof(DateTime), typeof(ChangePeriodCalendar), new FrameworkPropertyMetadata(DateTime.MaxValue, OnPeriodEndChanged));

        public static readonly DependencyProperty PeriodStartProperty =
            DependencyProperty.Register("PeriodStart", typeof(DateTime), typeof(ChangePeriodCalendar), new FrameworkPropertyMetadata(DateTime.MinValue, OnPeriodStartChanged));

        public static readonly DependencyProperty SetEndCommandProperty = DependencyProperty.Register("SetEndCommand", typeof(ICommand), typeof(ChangePeriodCalendar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SetStartCommandProperty =
            DependencyProperty.Register("SetStartCommand", typeof(ICommand), typeof(ChangePeriodCalendar), new UIPropertyMetadata(null));


        #endregion

        #region Methods

        /// <summary>
        /// Limits value to the range from min to max. If min is later than max, max wins. Example:
        /// value 5 Jan, min 10 Jan and max 20 Jan give Max(10 Jan, 5 Jan) = 10 Jan, then Min(20
        /// Jan, 10 Jan) = 10 Jan.
        /// </summary>
        private static DateTime Clamp(DateTime value, DateTime min, DateTime max)
        {
            return Min(max, Max(min, value));
        }

        /// <summary>
        /// Plain "Today" and "Tomorrow" give midnight of that day. The "_Inclusive" forms give
        /// midnight of the following day, an exclusive end that covers the whole named day.
        /// "Permanent" gives MinValue for a start and MaxValue for an end. Any other string, null
        /// included, reaches the throw below, and so does the can-execute check.
        /// </summary>
        private static DateTime GetDate(string changeDate, bool isStart)
        {
            switch (changeDate)
            {
                case "Today":
                    return DateTime.Today;
                case "Tomorrow":
                    return DateTime.Today + TimeSpan.FromDays(1);

                case "Today_Inclusive":
                    return DateTime.Today + TimeSpan.FromDays(1);
                case "Tomorrow_Inclusive":
                    return DateTime.Today + TimeSpan.FromDays(2);

                case "Permanent":
                    if (isStart)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.MaxValue;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns b when the two are equal. Min behaves the same way, so Clamp returns a bound
        /// exactly when value equals it.
        /// </summary>
        private static DateTime Max(DateTime a, DateTime b)
        {
            if (a <= b)
            {
                return b;
            }

            return a;
        }

        private static DateTime Min(DateTime a, DateTime b)
        {
            if (a >= b)
            {
                return b;
            }

            return a;
        }

        /// <summary>
        /// Static callback registered on PeriodEndProperty. It passes the old and new values to the
        /// instance handler of the same name.
        /// </summary>
        private static void OnPeriodEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            ((ChangePeriodCalendar)d).OnPeriodEndChanged((DateTime)a.OldValue, (DateTime)a.NewValue);
        }

        private static void OnPeriodStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            ((ChangePeriodCalendar)d).OnPeriodStartChanged((DateTime)a.OldValue, (DateTime)a.NewValue);
        }

        /// <summary>
        /// Execution only assigns the mapped date. The PeriodEnd change callback then moves
        /// MaximumPeriodStart.
        /// </summary>
        private void OnChangeEnd(string changeDate)
        {
            this.PeriodEnd = GetDate(changeDate, false);
        }

        private void OnChangeStart(string changeDate)
        {
            this.PeriodStart = GetDate(changeDate, true);
        }

        /// <summary>
        /// Enabled only when the date lies between MinimumPeriodEnd and MaximumPeriodEnd,
        /// inclusive. Example: if PeriodStart is today, MinimumPeriodEnd is tomorrow, so "Today"
        /// (today) is disabled and "Today_Inclusive" (tomorrow) is allowed.
        /// </summary>
        private bool OnCanChangeEnd(string changeDate)
        {
            var d = GetDate(changeDate, false);
            return d <= this.MaximumPeriodEnd && d >= this.MinimumPeriodEnd;
        }

        /// <summary>
        /// Same inclusive test for the start. "Permanent" (MinValue) passes only while
        /// MinimumPeriodStart is still MinValue.
        /// </summary>
        private bool OnCanChangeStart(string changeDate)
        {
            var s = GetDate(changeDate, true);
            return s >= this.MinimumPeriodStart && s <= this.MaximumPeriodStart;
        }

        private void OnPeriodEndChanged(DateTime oldValue, DateTime newValue)
        {
            // A year before 1970 is raised to 1 Jan 1970 before the day is subtracted, so
            // subtracting from a date near MinValue cannot go below it and throw. Example:
            // PeriodEnd 15 Mar gives MaximumPeriodStart 14 Mar.
            if (newValue.Year < 1970)
            {
                newValue = new DateTime(1970, 1, 1);
            }

            this.MaximumPeriodStart = newValue.Add(-minimumDuration);
        }

        private void OnPeriodStartChanged(DateTime oldValue, DateTime newValue)
        {
            // Example: PeriodStart MinValue ("Permanent") is treated as 1 Jan 1970, so
            // MinimumPeriodEnd becomes 2 Jan 1970. PeriodStart 3 May gives 4 May.
            if (newValue.Year < 1970)
            {
                newValue = new DateTime(1970, 1, 1);
            }

            this.MinimumPeriodEnd = newValue.Add(minimumDuration);
        }
        #endregion

        /// <summary>
        /// The smallest gap allowed between start and end. It is used to derive each side's bound
        /// from the other side's date.
        /// </summary>
        private static TimeSpan minimumDuration = TimeSpan.FromDays(1);
    }
}
