/*
 * A WinForms control with three linked boxes for start time, end time and total duration, where
 * start and duration are stored and end is derived from them. Typing in one box parses it and
 * rewrites the others. Every update runs through one EventLock, so the text changes it makes do
 * not set off the handlers again. Losing focus rewrites a box in its normal form, and callers set
 * values through SetInitial and read them from Start and Duration.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;

namespace DateSetEditorTest {
    public class TimeOfDay : UserControl {
        private Label label3;
        private TextBox durationTextBox;
        private TextBox endTextBox;
        private Label label2;
        private TextBox startTextBox;
        private Label label1;
        private TimeSpan start;
        private TimeSpan duration;

        /// <summary>
        /// End hours wrap at 24, so start 22:00 with a 4 h duration shows the end as 02. The day
        /// count appears only from one whole day, and the plural suffix only from two.
        /// </summary>
        public static string Format(TimeSpan start, TimeSpan duration) {
            TimeSpan end = start + duration;
            return SR.GetText("Text_TimeOfDayFormatString_8", (int)start.TotalHours,
                              start.Minutes,
                              ((int)end.TotalHours) % 24,
                              end.Minutes,
                              duration.TotalDays >= 1 ? string.Format(SR.GetText("Text_TimeOfDayDurationFormatString_1"), (int) duration.TotalDays) : string.Empty,
                              duration.TotalDays >= 2 ? SR.GetText("Text_DaysPluralSuffix") : string.Empty,
                              ((int)duration.TotalHours), duration.Minutes);
        }

        public static bool IsWholeDay(TimeSpan start, TimeSpan duration) {
            return start == TimeSpan.Zero && duration == TimeSpan.FromDays(1);
        }

        private EventLock eventLock = new EventLock();

        public TimeOfDay() {
            InitializeComponent();

            startTextBox.TextChanged += StartChanged;
            endTextBox.TextChanged += EndChanged;
            durationTextBox.TextChanged += DurationChanged;

            startTextBox.LostFocus += StartLostFocus;
            endTextBox.LostFocus += EndLostFocus;
            durationTextBox.LostFocus += DurationLostFocus;

            startTextBox.GotFocus += OnGotFocus;
            endTextBox.GotFocus += OnGotFocus;
            durationTextBox.GotFocus += OnGotFocus;
        }

        /// <summary>
        /// Stores the values without wrapping and rewrites all three boxes under the lock, so their
        /// TextChanged handlers do nothing.
        /// </summary>
        public void SetInitial(TimeSpan start, TimeSpan duration) {
            this.start = start;
            this.duration = duration;

            UpdateText();
        }

        public TimeSpan Start {
            get { return start; }
        }

        public TimeSpan Duration {
            get { return duration; }
        }

        private void UpdateText() {
            eventLock.Take(delegate {
                UpdateStart();
                UpdateEnd();
                UpdateDuration();
            });
        }

        private void UpdateStart() {
            startTextBox.Text = string.Format("{0:00}:{1:00}", Math.Floor(start.TotalHours), start.Minutes);
        }

        private void UpdateEnd() {
            TimeSpan end = start + duration;
            // Modulo 24 shows the clock time of the end: 20:00 plus 6 h is 26 hours, shown as
            // 02:00.
            endTextBox.Text = string.Format("{0:00}:{1:00}", Math.Floor(end.TotalHours) % 24, end.Minutes);
        }

        private void UpdateDuration() {
            durationTextBox.Text = SR.GetText("Text_DurationFormat_2", Math.Floor(duration.TotalHours), duration.Minutes);
        }

        private void StartChanged(object sender, EventArgs args) {
            eventLock.Take(delegate {
                TimeSpan typed;
                if (TryParse(startTextBox.Text, out typed)) {
                    start = typed;
                    // A start of 24 h or more wraps into one day: "25:30" is 1530 minutes, and
                    // 1530 % 1440 = 90, which is 01:30.
                    if (start.TotalDays >= 1) {
                        start = TimeSpan.FromMinutes((int)start.TotalMinutes % 1440);
                    }
                    TimeSpan end;
                    // If the end box cannot be parsed, the duration is kept and the end box is
                    // rewritten from it instead.
                    if (TryParse(endTextBox.Text, out end)) {
                        // An end before the start means the next day: start 22:00 and end 02:00
                        // give -20 h, plus 24 h makes 4 h.
                        duration = end - start;
                        if (duration < TimeSpan.Zero)
                            duration += TimeSpan.FromDays(1);
                        UpdateDuration();
                    }
                    else UpdateEnd();
                }
            });
        }

        private void EndChanged(object sender, EventArgs args) {
            eventLock.Take(delegate {
                TimeSpan end;
                if (TryParse(endTextBox.Text, out end)) {
                    duration = end - start;
                    if (duration < TimeSpan.Zero)
                        duration += TimeSpan.FromDays(1);
                    UpdateDuration();
                }
            });
        }

        private void DurationChanged(object sender, EventArgs args) {
            eventLock.Take(delegate {
                // A failed parse keeps the last duration.
                TimeSpan typed;
                if (TryParse(durationTextBox.Text, out typed)) {
                    duration = typed;
                    // End is recomputed from the unchanged start, and the start box is left as
                    // typed.
                    UpdateEnd();
                }
            });
        }

        /// <summary>
        /// Normalises the typed text, so "9" becomes "09:00".
        /// </summary>
        private void StartLostFocus(object sender, EventArgs args) {
            eventLock.Take(delegate { UpdateStart(); });
        }

        private void EndLostFocus(object sender, EventArgs args) {
            eventLock.Take(delegate { UpdateEnd(); });
        }

        private void DurationLostFocus(object sender, EventArgs args) {
            eventLock.Take(delegate { UpdateDuration(); });
        }

        private void OnGotFocus(object sender, EventArgs args) {
        }

        private bool TryParse(string text, out TimeSpan time) {
            // Takes up to two hour digits, then either two minute digits after an optional colon,
            // or a fraction of an hour after a dot or comma, and an optional trailing h or t. So
            // "8:15" and "815" both give 8 h 15 min, "1230" gives 12 h 30 min, and "8,5" gives 8 h
            // 30 min.
            Regex re = new Regex(@"^\s*(?<hr>\d{0,2})((:?(?<=[\d:])(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*[ht]?\s*$");
            Match m = re.Match(text);
            if (m != null && m.Success) {
                time = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(m.Groups["hr"].Value))
                    time = TimeSpan.FromHours(Convert.ToInt32(m.Groups["hr"].Value));
                if (m.Groups["min"].Success)
                    time += TimeSpan.FromMinutes(Convert.ToInt32(m.Groups["min"].Value));
                else time += TimeSpan.FromHours(Convert.ToDouble("0." + m.Groups["dmin"].Value, CultureInfo.InvariantCulture));
                return true;
            }
            time = TimeSpan.Zero;
            return false;
        }

        /// <summary>
        /// Builds the child controls in one row; from left to right: label, start box, label, end
        /// box, label, duration box.
        /// </summary>
        private void InitializeComponent() {
            this.label3 = new System.Windows.Forms.Label();
            this.durationTextBox = new System.Windows.Forms.TextBox();
            this.endTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.startTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(151, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 20);
            this.label3.TabIndex = 18;
            this.label3.Text = SR.GetText("Text_Total");
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // durationTextBox
            // 
            this.durationTextBox.Location = new System.Drawing.Point(189, 3);
            this.durationTextBox.Name = "durationTextBox";
            this.durationTextBox.Size = new System.Drawing.Size(45, 20);
            this.durationTextBox.TabIndex = 17;
            // 
            // endTextBox
            // 
            this.endTextBox.Location = new System.Drawing.Point(100, 3);
            this.endTextBox.Name = "endTextBox";
            this.endTextBox.Size = new System.Drawing.Size(45, 20);
            this.endTextBox.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(80, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 20);
            this.label2.TabIndex = 15;
            this.label2.Text = SR.GetText("Text_ToLowerCase");
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // startTextBox
            // 
            this.startTextBox.Location = new System.Drawing.Point(29, 3);
            this.startTextBox.Name = "startTextBox";
            this.startTextBox.Size = new System.Drawing.Size(45, 20);
            this.startTextBox.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 20);
            this.label1.TabIndex = 13;
            this.label1.Text = SR.GetText("Text_From");
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // TimeOfDay
            // 
            this.Controls.Add(this.label3);
            this.Controls.Add(this.durationTextBox);
            this.Controls.Add(this.endTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.startTextBox);
            this.Controls.Add(this.label1);
            this.Name = "TimeOfDay";
            this.Size = new System.Drawing.Size(238, 25);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
