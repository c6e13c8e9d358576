using System;
using System.Linq;
using System.Windows.Forms;
using DateSetEditorTest;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Clients.Tests
{
    using DateSet = PRITANEX.Shared.DateSet.DateSet;

    public class DateSetEditorTests
    {
        static DateSetEditorTests()
        {
            Config.Tests.Display.Ensure();
        }

        static DateSet TimeOfDay(int h0, int m0, int h1, int m1)
        {
            return new DateSetDuringExclusive(
                new DateSetAnd(DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg(h0)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg(m0))),
                new DateSetAnd(DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg(h1)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg(m1))));
        }

        // Answers the next modal dialog: act on it, then press its OK button (unless the act closed it).
        internal static void OnNextDialog(Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                timer.Stop();
                act(dialog);
                if (dialog.DialogResult == DialogResult.None)
                    ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Editor_ParsesEditsAndDescribesEachPartType()
        {
            DateSet[] parts =
            {
                new DateSetNamed("Julafton"),
                TimeOfDay(22, 0, 2, 0),
                new WeekdayDateSetType.WeekdayDateSetItem(4, TimeSpan.FromHours(8), TimeSpan.FromHours(9)).ToDateSet(),
                new AbsoluteDateSetType.AbsoluteDateSetItem(new DateTime(2024, 12, 31), TimeSpan.Zero, TimeSpan.FromDays(1)).ToDateSet(),
                new DateSetStarting(new DateSetAnd(DateElement.CreateMDay(NumberArgument.CreateNumberArgument_Arg(-1)), DateElement.CreateYMonth(MonthArgument.CreateMonthArgument_Arg(6))),
                    DateElement.CreateWeek(NumberArgument.CreateNumberArgument_Arg(2))),
                new IntervalDateSetType.IntervalDateSetItem(new DateTime(2024, 1, 1), 3, 2).ToDateSet(),
            };
            using (DateSetEditor editor = new DateSetEditor(DateSetOperands.All))
            {
                editor.ParseDateSet(new DateSetOr(parts));
                DateSetOr back = (DateSetOr)editor.GetDateSet();
                Assert.Equal(parts.Select(p => p.ToStringNoResolve()).OrderBy(s => s), back.Expressions.Select(p => p.ToStringNoResolve()).OrderBy(s => s));
                string description = editor.GetDateSetDescription();
                // sorted by text, joined by "eller" with the first letter lowered
                Assert.StartsWith("Från 1:a dag i juni från slutet, 2 veckor eller fredagar 08:00-17:00 eller julafton eller ", description);
                Assert.Contains(" eller varje dag 22:00-02:00 eller vecka 2 av 3 räknat från ", description);

                // a part is edited in its own dialog: Friday becomes Wednesday
                DateListItem friday = Find<ListView>(editor, "dateSetList").Items.Cast<DateListItem>().Single(i => i.Text.StartsWith("Fredagar"));
                OnNextDialog(dialog => Find<ComboBox>(dialog, "dayComboBox").SelectedIndex = 2);
                Assert.True(friday.DateSet.Edit());
                friday.Refresh();
                Assert.Equal("Onsdagar 08:00-17:00", friday.Text);
            }
        }

        [Fact]
        public void Parse_RejectsUnknownShapesAndKindsTheOperandsLeaveOut()
        {
            using (DateSetEditor editor = new DateSetEditor(DateSetOperands.All))
                Assert.Throws<ArgumentException>(() => editor.ParseDateSet(new DateSetNot(new DateSetNamed("Julafton"))));
            using (DateSetEditor editor = new DateSetEditor(DateSetOperands.Weekday))
                Assert.Throws<ArgumentException>(() => editor.ParseDateSet(TimeOfDay(8, 0, 17, 0)));
        }

        [Fact]
        public void Spans_PastMidnightAndPastSundayWrapIntoTheNextDay()
        {
            DateSetItem item;
            Assert.True(new TimeOfDayDateSetType().TryParse(TimeOfDay(22, 0, 2, 0), out item));
            Assert.Equal(TimeSpan.FromHours(4), ((TimeOfDayDateSetType.TimeOfDayDateSetItem)item).Duration);

            DateSet sundayNight = new WeekdayDateSetType.WeekdayDateSetItem(6, TimeSpan.FromHours(22), TimeSpan.FromHours(4)).ToDateSet();
            Assert.True(new WeekdayDateSetType().TryParse(sundayNight, out item));
            WeekdayDateSetType.WeekdayDateSetItem weekday = (WeekdayDateSetType.WeekdayDateSetItem)item;
            Assert.Equal(6, weekday.Weekday);
            Assert.Equal(TimeSpan.FromHours(4), weekday.Duration);
        }

        [Fact]
        public void TimeOfDay_TextThatDoesNotParseKeepsTheStartAndTotal()
        {
            DateSetItem item;
            Assert.True(new TimeOfDayDateSetType().TryParse(TimeOfDay(8, 0, 17, 0), out item));
            OnNextDialog(dialog =>
            {
                Find<TextBox>(dialog, "startTextBox").Text = "08:00x";
                Find<TextBox>(dialog, "durationTextBox").Text = "9x";
            });
            Assert.True(item.Edit());
            TimeOfDayDateSetType.TimeOfDayDateSetItem edited = (TimeOfDayDateSetType.TimeOfDayDateSetItem)item;
            Assert.Equal(TimeSpan.FromHours(8), edited.Start);
            Assert.Equal(TimeSpan.FromHours(9), edited.Duration);
        }

        [Fact]
        public void WholeDay_KeepsItsTwentyFourHours()
        {
            DateSetItem item;
            Assert.True(new TimeOfDayDateSetType().TryParse(TimeOfDay(0, 0, 0, 0), out item));
            Assert.Equal(TimeSpan.FromHours(24), ((TimeOfDayDateSetType.TimeOfDayDateSetItem)item).Duration);
        }

        [Fact]
        public void Period_NeedsExactlyTwoOfFromEndAndLength()
        {
            PeriodDateSetType.PeriodDateSetItem period = new PeriodDateSetType.PeriodDateSetItem();
            period.Duration = new CalendarDuration(2, PeriodDateSetPartEditor.FindDuration(CalendarUnit.Month));
            Assert.Throws<ArgumentException>(() => period.ToDateSet());
        }
    }
}
