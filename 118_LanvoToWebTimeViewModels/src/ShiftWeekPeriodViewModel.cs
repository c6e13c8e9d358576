/*
 * Edits a shift-week period made of a start date, a number of weeks and a selected week, with both
 * counts chosen from WeeksInYear. The parameterless constructor uses today and the first list
 * entries. The other constructor matches a Bocif.ShiftWeekPeriod's values by Index, and
 * ToShiftWeekPeriod writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bocif = LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class ShiftWeekPeriodViewModel : DateSetPeriodViewModel
    {
        public ShiftWeekPeriodViewModel()
        {
            PeriodType = PeriodType.ShiftWeekPeriod;
            WeeksInYear = CalendarUnit.GetNumericalWeeksInYear().ToList();
            StartDate = DateTime.Today;
            WeekLenght = WeeksInYear.First();
            ShiftWeek = WeeksInYear.First();
        }

        public ShiftWeekPeriodViewModel(Bocif.ShiftWeekPeriod period)
        {
            PeriodType = PeriodType.ShiftWeekPeriod;
            WeeksInYear = CalendarUnit.GetNumericalWeeksInYear().ToList();
            StartDate = period.Start;
            // First throws InvalidOperationException if NumberOfWeeks or SelectedWeek has no entry
            // with a matching Index.
            WeekLenght = WeeksInYear.First(o => (o.Index == period.NumberOfWeeks));
            ShiftWeek = WeeksInYear.First(o => (o.Index == period.SelectedWeek));
        }

        public Bocif.ShiftWeekPeriod ToShiftWeekPeriod()
        {
            // Argument order is start date, number of weeks, selected week.
            return new Bocif.ShiftWeekPeriod(StartDate, WeekLenght.Index, ShiftWeek.Index);
        }

        public override string ToString()
        {
            return "Skift vecka";
        }

        public DateTime StartDate { get; set; }
        public CalendarUnit WeekLenght { get; set; }
        public CalendarUnit ShiftWeek { get; set; }
        public List<CalendarUnit> WeeksInYear { get; private set; }
    }
}
