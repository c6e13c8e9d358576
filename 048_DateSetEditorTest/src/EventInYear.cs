/*
 * A control that edits a CalendarEvent through four inputs: a count from 1 to 366, a unit (day or
 * a weekday), an interval (every month, every year, a named month, or one given year) and a
 * direction. The static lists units and intervals hold the shared CalendarItem choices, named in
 * Swedish. FindUnit and FindInterval map a unit and an optional index to the matching list item,
 * so a found item equals an entry in the combo boxes. SetInitial copies an event into the inputs,
 * and GetCalendarEvent builds a new one from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    /// <summary>
    /// Picks a calendar event: the n-th day or weekday of a month or year (every one, or a named
    /// month or year), counted from the start or the end.
    /// </summary>
    public class EventInYear : UserControl
    {
        static readonly DateTimeFormatInfo swedish = new CultureInfo("sv-SE").DateTimeFormat;

        /// <summary>
        /// Day, then the weekdays with their ISO number (1 is Monday) as index.
        /// </summary>
        static readonly List<CalendarItem> units = CreateUnits();

        /// <summary>
        /// Every month, every year, then the months with their number (1 is January) as index.
        /// </summary>
        static readonly List<CalendarItem> intervals = CreateIntervals();

        static List<CalendarItem> CreateUnits()
        {
            List<CalendarItem> list = new List<CalendarItem>();
            list.Add(new CalendarItem("Dag", CalendarUnit.Day, null));
            for (int day = 1; day <= 7; day++)
                list.Add(new CalendarItem(swedish.DayNames[day % 7], CalendarUnit.Weekday, day));
            return list;
        }

        static List<CalendarItem> CreateIntervals()
        {
            List<CalendarItem> list = new List<CalendarItem>();
            list.Add(new CalendarItem("Månaden", CalendarUnit.Month, null));
            list.Add(new CalendarItem("Året", CalendarUnit.Year, null));
            for (int month = 1; month <= 12; month++)
                list.Add(new CalendarItem(swedish.MonthNames[month - 1], CalendarUnit.Month, month));
            return list;
        }

        public static CalendarItem FindUnit(CalendarUnit unit)
        {
            return FindUnit(unit, null);
        }

        public static CalendarItem FindUnit(CalendarUnit unit, int? index)
        {
            // A probe with no name is matched through CalendarItem.Equals. The item returned is
            // therefore the shared one in the list, with its display name.
            CalendarItem item = new CalendarItem(null, unit, index);
            CalendarItem found = units.Find(u => u.Equals(item));
            // Only Day, or Weekday with an index from 1 to 7, is in units. Any other combination
            // ends here.
            if (found == null)
                throw new ArgumentOutOfRangeException("unit", SR.GetText("Text_ErrorUnitCanOnlyBeDayOrWeekday"));
            return found;
        }

        public static CalendarItem FindInterval(CalendarUnit unit)
        {
            return FindInterval(unit, null);
        }

        /// <summary>
        /// A year with an index (one given year) is not in the list and is made for it.
        /// </summary>
        public static CalendarItem FindInterval(CalendarUnit unit, int? index)
        {
            if (unit != CalendarUnit.Month && unit != CalendarUnit.Year)
                throw new ArgumentOutOfRangeException("unit", SR.GetText("Text_ErrorIntevalCanOnlyBeMonthOrYear"));
            CalendarItem item = new CalendarItem(null, unit, index);
            CalendarItem found = intervals.Find(i => i.Equals(item));
            // Month or Year with no index, and Month with an index from 1 to 12, are found in the
            // list. Year with an index is not, so a new item is built and named by the index's
            // text. For example, Year with index 12 is named "12".
            return found ?? new CalendarItem(index.ToString(), unit, index);
        }

        NumericUpDown indexUpDown;
        ComboBox unitComboBox;
        ComboBox intervalComboBox;
        ComboBox directionComboBox;

        public EventInYear()
        {
            indexUpDown = new NumericUpDown();
            indexUpDown.Minimum = 1;
            // 366 is the largest count, the n-th day of a leap year.
            indexUpDown.Maximum = 366;
            indexUpDown.Location = new Point(0, 0);
            indexUpDown.Size = new Size(50, 20);
            unitComboBox = NewComboBox(new Point(56, 0), 120);
            unitComboBox.Items.AddRange(units.ToArray());
            intervalComboBox = NewComboBox(new Point(0, 26), 176);
            intervalComboBox.Items.AddRange(intervals.ToArray());
            directionComboBox = NewComboBox(new Point(0, 52), 176);
            directionComboBox.Items.AddRange(new object[] { "Från början", SR.GetText("Text_FromTheEnd") });
            // Choosing the first entry of each list means GetCalendarEvent never casts a null
            // selection, even before SetInitial.
            unitComboBox.SelectedIndex = 0;
            intervalComboBox.SelectedIndex = 0;
            directionComboBox.SelectedIndex = 0;
            Controls.AddRange(new Control[] { indexUpDown, unitComboBox, intervalComboBox, directionComboBox });
            Size = new Size(255, 81);
        }

        ComboBox NewComboBox(Point location, int width)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Location = location;
            comboBox.Width = width;
            return comboBox;
        }

        public void SetInitial(CalendarEvent calendarEvent)
        {
            // NumericUpDown throws when given a value outside 1 to 366, so an event with an index
            // in that range is a precondition.
            indexUpDown.Value = calendarEvent.Index;
            unitComboBox.SelectedItem = calendarEvent.Unit;
            // An interval for one given year is not among the fixed items, so it is added to make
            // the selection possible. Added items stay in the list for the life of the control.
            if (!intervalComboBox.Items.Contains(calendarEvent.Interval))
                intervalComboBox.Items.Add(calendarEvent.Interval);
            intervalComboBox.SelectedItem = calendarEvent.Interval;
            // Index 1 is the "from the end" entry, and any other direction maps to index 0.
            // GetCalendarEvent reads it back the same way.
            directionComboBox.SelectedIndex = calendarEvent.Direction == CalendarDirection.FromEnd ? 1 : 0;
        }

        public CalendarEvent GetCalendarEvent()
        {
            return new CalendarEvent((int)indexUpDown.Value,
                (CalendarItem)unitComboBox.SelectedItem,
                (CalendarItem)intervalComboBox.SelectedItem,
                directionComboBox.SelectedIndex == 1 ? CalendarDirection.FromEnd : CalendarDirection.FromStart);
        }
    }
}
