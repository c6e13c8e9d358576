/*
 * Edits a duration as text in hours and minutes. Each text change is parsed: a result inside the
 * description's Min and Max is stored and raised at once, while malformed or out-of-range text
 * only sets an error and leaves the stored value alone. On focus loss and on outside value changes
 * the box is rewritten in the form Format produces. Every handler runs under the event lock, so
 * text the editor writes itself is never parsed back.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class TimeSpanValueEditor : ValueEditor
    {
        TextBox textBox;

        public TimeSpanValueEditor()
        {
        }

        protected override Control CreateEditor()
        {
            textBox = new TextBox();
            textBox.LostFocus += new EventHandler(textBox_LostFocus);
            textBox.TextChanged += new EventHandler(textBox_TextChanged);
            textBox.Height = 20;

            ApplyTooltip(textBox);

            return textBox;
        }

        void textBox_TextChanged(object sender, EventArgs e)
        {
            eventLock.Take(delegate
            {
                TimeSpanValueDescription valueDescription = (TimeSpanValueDescription)description;

                // Empty text means null for a nullable value. Otherwise it only raises a Null
                // error and the stored value stays as it was.
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    if (valueDescription.Nullable)
                    {
                        value.IsNull = true;
                        ClearValueError();
                        OnValueChanged();
                    }
                    else
                    {
                        SetValueError(ValueError.Null, null);
                    }
                }
                else
                {
                    // A lone sign would match the pattern and parse as zero. Returning early keeps
                    // that half-typed entry from being stored and shows no error while the user
                    // types.
                    if (textBox.Text.Equals("-") || textBox.Text.Equals("+"))
                        return;

                    TimeSpan v;
                    if (TryParse(textBox.Text, out v))
                    {
                        // Max is checked before Min, and each error carries the limit in display
                        // form, for example "8:00 h".
                        if (v > ((TSTimeSpan)valueDescription.Max).CurrentVal)
                        {
                            SetValueError(ValueError.TooLarge, Format((((TSTimeSpan)valueDescription.Max).CurrentVal)));
                        }
                        else if (v < ((TSTimeSpan)valueDescription.Min).CurrentVal)
                        {
                            SetValueError(ValueError.TooSmall, Format((((TSTimeSpan)valueDescription.Min).CurrentVal)));
                        }
                        else
                        {
                            ((TSTimeSpan)value).CurrentVal = v;
                            ClearValueError();
                            OnValueChanged();
                        }
                    }
                    else
                    {
                        // The error carries a sample of the accepted input form.
                        SetValueError(ValueError.Format, "1:30");
                    }
                }
            });
        }

        /// <summary>
        /// Rewrites the box from the stored value, so invalid or out-of-range text is replaced by
        /// the last accepted duration when focus leaves.
        /// </summary>
        void textBox_LostFocus(object sender, EventArgs e)
        {
            eventLock.Take(delegate
            {
                TSTimeSpan tsTD = (TSTimeSpan)value;
                if (tsTD.IsNull)
                {
                    textBox.Text = string.Empty;
                }
                else
                {
                    textBox.Text = Format(tsTD.CurrentVal);
                }
            });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(delegate
            {
                TSTimeSpan tsTD = (TSTimeSpan)value;

                if (tsTD.IsNull)
                {
                    textBox.Text = string.Empty;
                }
                else
                {
                    textBox.Text = Format(tsTD.CurrentVal);
                }

                // Read-only state follows the value on every outside change.
                textBox.ReadOnly = value.IsReadOnly;
            });
        }

        /// <summary>
        /// Writes the sign, then whole hours from TotalHours, so days roll into hours; seconds are
        /// dropped. Example: 26h05m gives "26:05 h", and minus 90 minutes gives sign "-",
        /// floor(1.5) = 1 and |−30| = 30, so "-1:30 h".
        /// </summary>
        static string Format(TimeSpan duration)
        {
            return string.Format("{0}{1:0}:{2:00} h", duration.Ticks < 0 ? "-" : "", Math.Floor(Math.Abs(duration.TotalHours)), Math.Abs(duration.Minutes));
        }

        /// <summary>
        /// Accepts an optional sign, up to four hour digits, then either two minute digits with an
        /// optional colon or a decimal fraction of an hour, and an optional trailing h. Examples:
        /// "1:30" and "130" both give 1h30m, because the lazy hour group leaves the last two digits
        /// to minutes; "1,5" gives 1h30m; "2" gives 2h; ":45" gives 45m. Minutes are not capped, so
        /// "1:75" gives 2h15m.
        /// </summary>
        bool TryParse(string text, out TimeSpan time)
        {
            //10:23, +10:34  - 234:34
            Regex regex = new Regex(@"^\s*(?<sign>[-|+])?(?<hr>\d{0,4}?)((:?(?<=[\d:])(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*h?\s*$");
            Match m = regex.Match(text);
            if ((m != null) && m.Success)
            {
                TimeSpan t = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(m.Groups["hr"].Value))
                {
                    t = TimeSpan.FromHours(Convert.ToInt32(m.Groups["hr"].Value));
                }

                if (m.Groups["min"].Success)
                {
                    time = t + TimeSpan.FromMinutes(Convert.ToInt32(m.Groups["min"].Value));
                }
                else
                {
                    // With no minutes the dmin digits become a fraction of an hour. When they are
                    // absent, "0." parses as zero, so "2" adds nothing.
                    time = t + TimeSpan.FromHours(Convert.ToDouble("0." + m.Groups["dmin"].Value, CultureInfo.InvariantCulture));
                }

                // The sign applies to the whole sum, so "-1:30" is minus 90 minutes, not minus 60
                // plus 30.
                if (!string.IsNullOrEmpty(m.Groups["sign"].Value) && m.Groups["sign"].Value.Equals("-"))
                    time = TimeSpan.FromTicks(-time.Ticks);

                return true;
            }
            time = TimeSpan.Zero;
            return false;
        }
    }
}
