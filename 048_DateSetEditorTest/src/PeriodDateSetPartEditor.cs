/*
 * Edits a period date-set item made of an optional start event, length and end event. Each part
 * has a checkbox that enables its panel and decides whether the part is saved or stored as null.
 * The checkbox handlers cross-update each other's boxes inside eventLock.Take, which is the same
 * wrapper used while loading an item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    public partial class PeriodDateSetPartEditor : DateSetPartEditorControl
    {
        private EventLock eventLock = new EventLock();

        /// <summary>
        /// These are the four units offered for a period's length, with labels fetched once when
        /// the type is initialized.
        /// </summary>
        private static CalendarItem[] durationItems =
        {
            new CalendarItem(SR.GetText("Text_Days", new object[0]), CalendarUnit.Day, null),
            new CalendarItem(SR.GetText("Text_Weeks", new object[0]), CalendarUnit.Weekday, null),
            new CalendarItem(SR.GetText("Text_Months", new object[0]), CalendarUnit.Month, null),
            new CalendarItem(SR.GetText("Text_Years", new object[0]), CalendarUnit.Year, null),
        };

        public static CalendarItem FindDuration(CalendarUnit unit)
        {
            foreach (CalendarItem item in durationItems)
            {
                if (item.Unit == unit) return item;
            }
            // This is reached for any unit other than the four listed above.
            throw new ArgumentOutOfRangeException("unit", SR.GetText("Text_ErrorUnitMustBeDayWeekdayMonthOrYear", new object[0]));
        }

        public PeriodDateSetPartEditor()
        {
            InitializeComponent();
            durationUnitComboBox.Items.AddRange(durationItems);
            // Preselecting days means the cast in OnSave always finds a CalendarItem.
            durationUnitComboBox.SelectedIndex = 0;
        }

        protected override void OnDateSetChanged()
        {
            PeriodDateSetType.PeriodDateSetItem item = (PeriodDateSetType.PeriodDateSetItem)(object)DateSet;
            // Only the non-null parts are loaded, and each sets its checkbox after its value.
            // Setting Checked raises CheckedChanged synchronously, so the handlers run while this
            // Take is active.
            eventLock.Take(() =>
            {
                if (item.From != null)
                {
                    fromEventInYear.SetInitial(item.From);
                    fromCheckBox.Checked = true;
                }
                if (item.End != null)
                {
                    endEventInYear.SetInitial(item.End);
                    endCheckBox.Checked = true;
                }
                if (item.Duration != null)
                {
                    // This throws unless the length is between 1 and 99999.
                    durationUpDown.Value = item.Duration.Length;
                    durationUnitComboBox.SelectedItem = item.Duration.Unit;
                    lengthCheckBox.Checked = true;
                }
            }
            );
        }

        protected override void OnSave()
        {
            PeriodDateSetType.PeriodDateSetItem item = (PeriodDateSetType.PeriodDateSetItem)(object)DateSet;
            item.From = fromCheckBox.Checked ? fromEventInYear.GetCalendarEvent() : null;
            item.End = endCheckBox.Checked ? endEventInYear.GetCalendarEvent() : null;
            // The duration combines the up-down count with the unit chosen in the drop-down.
            item.Duration = lengthCheckBox.Checked ? new CalendarDuration((int)durationUpDown.Value, (CalendarItem)durationUnitComboBox.SelectedItem) : null;
        }

        private void fromCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            fromPanel.Enabled = fromCheckBox.Checked;
            // Checking the start clears the length, and clearing it turns on both length and end.
            // The panel's enabled state is set outside Take, so it follows the box in every case.
            eventLock.Take(() =>
                {
                    if (fromCheckBox.Checked)
                    {
                        lengthCheckBox.Checked = false;
                    }
                    else
                    {
                        endCheckBox.Checked = lengthCheckBox.Checked = true;
                    }
                }
            );
        }

        private void lengthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            lengthPanel.Enabled = lengthCheckBox.Checked;
            // Checking the length clears the end, and clearing it turns on both end and start.
            eventLock.Take(() =>
            {
                if (lengthCheckBox.Checked)
                {
                    endCheckBox.Checked = false;
                }
                else
                {
                    endCheckBox.Checked = fromCheckBox.Checked = true;
                }
            }
            );
        }

        private void endCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            endPanel.Enabled = endCheckBox.Checked;
            // Checking the end clears the length, and clearing it turns on both length and start.
            eventLock.Take(() =>
            {
                if (endCheckBox.Checked)
                {
                    lengthCheckBox.Checked = false;
                }
                else
                {
                    lengthCheckBox.Checked = fromCheckBox.Checked = true;
                }
            }
            );
        }

        private void timeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            timePanel.Enabled = timeCheckBox.Checked;
        }

        public override int ActualHeight
        {
            get
            {
                return 255;
            }
        }

        public override string Description
        {
            get
            {
                return SR.GetText("Text_SelectPeriod", new object[0]);
            }
        }
    }
}
