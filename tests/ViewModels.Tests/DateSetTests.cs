/*
 * Checks how PeriodSetViewModel edits a PeriodSet and writes it back. The sample holds a
 * time-of-day period and a date-time period in Periods, and a whole-day exclusion in
 * MustNotInclude. Edits raise ViewState change notifications. Removal goes through a command whose
 * parameter names the list to remove from. ToPeriodSet builds the result from the edited view
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ViewModels.Tests
{
    public class DateSetTests
    {
        static PeriodSet Sample()
        {
            return new PeriodSet
            {
                Periods = new object[]
                {
                    new TimePeriod { Start = new DateTime().AddHours(8), End = new DateTime().AddHours(17) },
                    new DateTimePeriod { Start = new DateTime(2026, 12, 24, 12, 0, 0), End = new DateTime(2026, 12, 24, 18, 0, 0) }
                },
                MustNotInclude = new object[] { new DateTimePeriod { Start = new DateTime(2026, 12, 25), End = new DateTime(2026, 12, 25) } }
            };
        }

        [Fact]
        public void EditedPeriodSetIsWrittenBack()
        {
            var changed = new List<DateSetPeriodViewModel>();
            EventHandler<ViewStateChangedEventArgs<DateSetPeriodViewModel>> onChanged = (s, e) => changed.Add(e.NewValue);
            // The registration is static, so the finally block removes the handler and it cannot
            // outlive the test.
            ViewState.RegisterOnChanged(onChanged);
            try
            {
                var editor = new PeriodSetViewModel(new ViewModel(), Sample());
                var time = (TimePeriodViewModel)editor.Periods[0];
                time.End = TimeSpan.FromHours(16);
                editor.SelectedPeriod = editor.Periods[1];
                // This removes the selected date-time period from Periods, leaving only the edited
                // time period.
                editor.RemoveSelectedPeriodCommand.Execute("Periods");

                var result = editor.ToPeriodSet();

                Assert.Contains(time, changed);
                var period = (TimePeriod)result.Periods.Single();
                Assert.Equal(TimeSpan.FromHours(16), period.End.TimeOfDay);
                // The sample sets no weekday, so none is written back.
                Assert.False(period.DayOfWeekSpecified);
                // A list absent from the source stays null rather than becoming empty.
                Assert.Null(result.MustInclude);
                // An equal start and end is a whole day, written back to the next midnight.
                var excluded = (DateTimePeriod)result.MustNotInclude.Single();
                Assert.Equal(new DateTime(2026, 12, 25), excluded.Start);
                Assert.Equal(new DateTime(2026, 12, 26), excluded.End);
            }
            finally
            {
                ViewState.UnregisterOnChanged(onChanged);
            }
        }

        [Fact]
        public void DatePeriodRoundTripKeepsItsTimes()
        {
            var editor = new PeriodSetViewModel(new ViewModel(), Sample());
            // Written back unedited, the date-time period keeps both its times.
            var written = (DateTimePeriod)editor.ToPeriodSet().Periods[1];
            Assert.Equal(new DateTime(2026, 12, 24, 12, 0, 0), written.Start);
            Assert.Equal(new DateTime(2026, 12, 24, 18, 0, 0), written.End);
        }

        [Fact]
        public void RemovingFromAnUnknownListIsRefused()
        {
            var editor = new PeriodSetViewModel(new ViewModel(), Sample());
            editor.SelectedPeriod = editor.Periods[0];
            // An unknown list name throws, and nothing is removed: both periods remain.
            Assert.Throws<NotSupportedException>(() => editor.RemoveSelectedPeriodCommand.Execute("Other"));
            Assert.Equal(2, editor.Periods.Count);
        }
    }
}
