/*
 * Edits one shared weekly schedule as a grid of rows and saves it through the planned-schedule
 * service. WeeklyScheduleViewModel owns a WeeklyScheduleRowCollection and exposes it through a
 * collection view. It shares one list of date sets, weekdays or named periods, with every row.
 * Each row holds an attendance interval and up to three breaks, and its Length is attendance minus
 * the break overlaps, cut by SplitIntervals. On save, rows become WeeklyScheduleEntry objects
 * through GetEntry and ToWeeklyInterval; loading reverses this through FromObject and
 * ToDayInterval. Pasted clipboard text reaches rows through DayIntervalConverter.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;

    /// <summary>
    /// A schedule is new when it has no Id. The parent passed in must be a
    /// SharedScheduleCollectionViewModel, because the save callbacks cast ParentModel to that type.
    /// </summary>
    public class WeeklyScheduleViewModel : SharedSheduleViewModel
    {
        public ICommand PasteCommand { get; private set; }

        public ICommand NewRowCommand { get; private set; }

        public ICommand RemoveRowCommand { get; private set; }

        /// <summary>
        /// Shared with the row collection and with every row added later, so a date set picked in
        /// one row comes from the same list as all the others.
        /// </summary>
        private ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets; 

        /// <summary>
        /// Creates an unsaved schedule with no rows; the null id later makes OnSave create rather
        /// than update.
        /// </summary>
        public WeeklyScheduleViewModel(ViewModel parent, string name, ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets)
            : this(parent, null, name, new List<WeeklyScheduleRowViewModel>(), dateSets)
        {
        }

        /// <summary>
        /// A stored schedule with one row per entry.
        /// </summary>
        public WeeklyScheduleViewModel(ViewModel parent, WeeklySchedule schedule, ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets)
            : this(parent, schedule.Id.ToInternalInt(), schedule.Name, schedule.Entries.EmptyIfNull().Select(e => new WeeklyScheduleRowViewModel(parent, e)).ToList(), dateSets)
        {
        }

        /// <summary>
        /// Every public constructor ends here. The row list is copied into a BindingList and
        /// wrapped in a BindingListCollectionView, so a bound grid can add and remove rows.
        /// </summary>
        private WeeklyScheduleViewModel(
            ViewModel parent,
            int? id,
            string name,
            IEnumerable<WeeklyScheduleRowViewModel> rowModels,
            ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets)
            : base(parent, id, name)
        {
            this.PasteCommand = new DelegateCommand(this.OnPaste);
            this.NewRowCommand = new DelegateCommand(this.OnAddRow);
            this.RemoveRowCommand = new DelegateCommand<WeeklyScheduleRowViewModel>(this.OnDeleteRow);
            this.dateSets = dateSets;
            this.rows = new WeeklyScheduleRowCollection(this, rowModels, dateSets);
            this.view = new BindingListCollectionView(rows);
            // Puts the grid's new-item placeholder after the last row rather than before the
            // first.
            this.view.NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtEnd;
        }

        /// <summary>
        /// Saving needs at least one row with an attendance interval; rows with only breaks or an
        /// empty grid give false.
        /// </summary>
        protected override bool OnCanSave()
        {
            if (this.rows.Count > 0)
            {
                return this.rows.Any(r => r.Attendance.HasValue);
            }

            return false;
        }

        private WeeklyScheduleRowCollection rows;
        private BindingListCollectionView view;

        public BindingListCollectionView Rows
        {
            get { return this.view; }
        }

        public ObservableCollection<WeeklyScheduleDateSetViewModel> DateSets
        {
            get { return this.dateSets; }
        }

        private TimeSpan TotalTime
        {
            get { return TimeSpan.FromTicks(this.rows.Select(d => d.Length.Ticks).Sum()); }
        }

        /// <summary>
        /// A new row starts with the first shared date set and no intervals.
        /// </summary>
        private void OnAddRow()
        {
            this.rows.AddNewRow();
        }

        private void OnDeleteRow(WeeklyScheduleRowViewModel row)
        {
            this.rows.Remove(row);
        }

        /// <summary>
        /// Each row becomes one WeeklyScheduleEntry. Its date set gives either a day number or a
        /// NamedPeriod, and an interval that is not set is sent as null.
        /// </summary>
        protected override void OnSave()
        {
            var schedule = new WeeklySchedule()
            {
                Id = this.Id.HasValue ? this.Id.ToIdentifierArray() : null,
                Name = this.Name,
                IsShared = true,
                IsSharedSpecified = true,
                RegisterBreaks = false,
                RegisterBreaksSpecified = true,
                Entries = rows.Select(r => new WeeklyScheduleEntry()
                {
                    Item = r.DateSet.GetEntry(),
                    Attendance = r.Attendance.ToWeeklyInterval(),
                    AmBreak = r.AmBreak.ToWeeklyInterval(),
                    LunchBreak = r.Lunch.ToWeeklyInterval(),
                    PmBreak = r.PmBreak.ToWeeklyInterval()
                }).ToArray()
            };

            // With an Id the stored schedule is updated, otherwise a new one is created. Both
            // paths then call OnScheduleSaved on the parent collection.
            if (this.Id.HasValue)
            {
                this.DoAsyncWork(
                    () => BocifModel.Current.GetPlannedScheduleService().UpdatePlannedSchedule(OrganizationIdentifier.Default, schedule, ViewPeriod.Now),
                    () => ((SharedScheduleCollectionViewModel)this.ParentModel).OnScheduleSaved());
            }
            else
            {
                this.DoAsyncWork(
                    () => BocifModel.Current.GetPlannedScheduleService().CreatePlannedSchedule(OrganizationIdentifier.Default, schedule, ViewPeriod.Now),
                    () => ((SharedScheduleCollectionViewModel)this.ParentModel).OnScheduleSaved());
            }
        }

        /// <summary>
        /// Reads one tab-separated line: date-set text, attendance, morning break, lunch and
        /// afternoon break, with fields after the fifth ignored. A line with fewer fields, or whose
        /// first field matches no date set's Text, adds nothing.
        /// </summary>
        private void OnPaste()
        {
            var data = Clipboard.GetData(DataFormats.Text) as string;
            if (data != null)
            {
                // Trailing CR and LF characters are removed so the last field parses as a time and
                // not as text with a line break.
                data = data.TrimEnd(Environment.NewLine.ToCharArray());
                var parts = data.Split('\t');
                if (parts.Length >= 5)
                {
                    var dateSet = this.dateSets.Where(d => d.Text == parts[0]).FirstOrDefault();
                    if (dateSet != null)
                    {
                        // Each time field is parsed by DayIntervalConverter; a field it cannot
                        // read leaves that interval unset rather than failing the paste.
                        rows.Add(new WeeklyScheduleRowViewModel(this, dateSet, parts[1], parts[2], parts[3], parts[4]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the parent and date sets so rows it creates get the same owner and choices as the rows
    /// it was built with.
    /// </summary>
    public class WeeklyScheduleRowCollection : BindingList<WeeklyScheduleRowViewModel>
    {
        ViewModel parent;
        ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets;

        /// <summary>
        /// A null item sequence gives an empty list; otherwise the items are copied with ToList.
        /// </summary>
        public WeeklyScheduleRowCollection(ViewModel parent, IEnumerable<WeeklyScheduleRowViewModel> items, ObservableCollection<WeeklyScheduleDateSetViewModel> dateSets)
            : base (items == null ? new List<WeeklyScheduleRowViewModel>() : items.ToList())
        {
            this.parent = parent;
            this.dateSets = dateSets;
        }

        public void AddNewRow()
        {
            // The shared date-set list must not be empty, because First throws on an empty
            // sequence.
            var row = new WeeklyScheduleRowViewModel(this.parent, this.dateSets.First());
            this.Add(row);
        }
    }

    /// <summary>
    /// The four intervals are stored as times of day. Setting any of them also raises Length,
    /// because Length is derived from all four.
    /// </summary>
    public class WeeklyScheduleRowViewModel : ViewModel
    {
        private static DayIntervalConverter intervalConverter = new DayIntervalConverter();

        WeeklyScheduleDateSetViewModel dateSet;
        DayInterval? attendance;
        DayInterval? amBreak;
        DayInterval? lunch;
        DayInterval? pmBreak;

        public WeeklyScheduleRowViewModel(ViewModel parent, WeeklyScheduleDateSetViewModel dateSet)
            : base(parent)
        {
            this.dateSet = dateSet;
        }

        /// <summary>
        /// Rebuilds a row from a stored entry; the entry's item must be an int day or a
        /// NamedPeriod, or FromObject throws.
        /// </summary>
        public WeeklyScheduleRowViewModel(ViewModel parent, WeeklyScheduleEntry scheduleEntry)
            : base(parent)
        {
            this.dateSet = WeeklyScheduleDateSetViewModel.FromObject(this, scheduleEntry.Item);
            this.attendance = scheduleEntry.Attendance.ToDayInterval();
            this.amBreak = scheduleEntry.AmBreak.ToDayInterval();
            this.lunch = scheduleEntry.LunchBreak.ToDayInterval();
            this.pmBreak = scheduleEntry.PmBreak.ToDayInterval();
        }

        /// <summary>
        /// Used by paste: each string goes through ConvertBack, and empty or unreadable text gives
        /// a null interval.
        /// </summary>
        public WeeklyScheduleRowViewModel(ViewModel parent, WeeklyScheduleDateSetViewModel dateSet, string attendance, string amBreak, string lunch, string pmBreak)
            : base(parent)
        {
            this.dateSet = dateSet;
            this.attendance = intervalConverter.ConvertBack(attendance);
            this.amBreak = intervalConverter.ConvertBack(amBreak);
            this.lunch = intervalConverter.ConvertBack(lunch);
            this.pmBreak = intervalConverter.ConvertBack(pmBreak);
        }

        public WeeklyScheduleDateSetViewModel DateSet
        {
            get
            {
                return this.dateSet;
            }
            set
            {
                this.dateSet = value;
                this.RaisePropertyChangedEvent("DateSet");
            }
        }

        public DayInterval? Attendance
        {
            get
            {
                return this.attendance;
            }
            set
            {
                this.attendance = value;
                this.RaisePropertyChangedEvent("Attendance", "Length");
            }
        }

        public DayInterval? AmBreak
        {
            get
            {
                return this.amBreak;
            }
            set
            {
                this.amBreak = value;
                this.RaisePropertyChangedEvent("AmBreak", "Length");
            }
        }

        public DayInterval? Lunch
        {
            get
            {
                return this.lunch;
            }
            set
            {
                this.lunch = value;
                this.RaisePropertyChangedEvent("Lunch", "Length");
            }
        }

        public DayInterval? PmBreak
        {
            get
            {
                return this.pmBreak;
            }
            set
            {
                this.pmBreak = value;
                this.RaisePropertyChangedEvent("PmBreak", "Length");
            }
        }

        /// <summary>
        /// Worked example: attendance 08:00-17:00 with breaks 10:00-10:15, 12:00-13:00 and
        /// 15:00-15:15 splits into four pieces totalling 7 h 30 min. A row with no attendance
        /// counts as zero even when breaks are set.
        /// </summary>
        public TimeSpan Length
        {
            get
            {
                if (!this.Attendance.HasValue)
                    return TimeSpan.Zero;

                var intervals = this.GetIntervals();

                return TimeSpan.FromTicks(intervals.Sum(i => i.Length.Ticks));
            }
        }

        /// <summary>
        /// Attendance is cut by the morning break, then lunch, then the afternoon break. Each step
        /// can split one piece into two, so the result can hold up to four pieces.
        /// </summary>
        private IEnumerable<DayInterval> GetIntervals()
        {
            if (!this.Attendance.HasValue)
                return new DayInterval[0];

            return new[] { this.Attendance.Value }
                .SplitIntervals(amBreak)
                .SplitIntervals(lunch)
                .SplitIntervals(pmBreak);
        }
    }

    /// <summary>
    /// A row's day choice: a weekday number from 1 to 7, or a named period when the day number is
    /// null.
    /// </summary>
    public class WeeklyScheduleDateSetViewModel : ViewModel
    {
        /// <summary>
        /// Day numbers 1 to 7 match slots 1 to 7 of the day-name table in
        /// ScheduleDayOfWeekConverter.
        /// </summary>
        public static IEnumerable<WeeklyScheduleDateSetViewModel> GetWeekdays(ViewModel parent)
        {
            return Enumerable.Range(1, 7)
                .Select(d => new WeeklyScheduleDateSetViewModel(parent, d, null));
        }

        /// <summary>
        /// Reverse of GetEntry: a boxed int becomes a weekday and a NamedPeriod becomes a named
        /// set. Any other type throws NotSupportedException.
        /// </summary>
        public static WeeklyScheduleDateSetViewModel FromObject(ViewModel parent, object obj)
        {
            if (obj is int)
            {
                var dayOfWeek = (int)obj;
                return new WeeklyScheduleDateSetViewModel(parent, dayOfWeek, null);
            }
            else if (obj is NamedPeriod)
            {
                var namedPeriod = (NamedPeriod)obj;
                return new WeeklyScheduleDateSetViewModel(parent, null, namedPeriod.Name);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static ScheduleDayOfWeekConverter converter = new ScheduleDayOfWeekConverter();

        public WeeklyScheduleDateSetViewModel(ViewModel parent, int? dayOfWeek, string namedSet)
            : base(parent)
        {
            this.dayOfWeek = dayOfWeek;
            this.namedSet = namedSet;
        }

        /// <summary>
        /// Grouping label: one fixed text for named periods (no day number) and another for
        /// weekdays.
        /// </summary>
        public string Category
        {
            get
            {
                if (!this.dayOfWeek.HasValue)
                    return "Särskilda dagar";
                else
                    return "Veckodagar";
            }
        }

        public int? DayOfWeek
        {
            get { return this.dayOfWeek; }
        }

        public string NamedSet
        {
            get { return this.namedSet; }
        }

        private int? dayOfWeek;
        private string namedSet;

        /// <summary>
        /// Paste matches date sets by this text, so pasted data must use the weekday names from the
        /// converter or the exact period name.
        /// </summary>
        public string Text
        {
            get { return this.ToString(); }
        }

        public override string ToString()
        {
            if (this.dayOfWeek.HasValue)
            {
                return (string)converter.Convert(this.dayOfWeek.Value, typeof(string), null, null);
            }
            else
            {
                return this.namedSet;
            }
        }

        /// <summary>
        /// Compares day number and name, so separately built instances for the same day or period
        /// are equal. GetHashCode combines the same two fields to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as WeeklyScheduleDateSetViewModel;
            if (model != null)
            {
                return this.dayOfWeek == model.dayOfWeek &&
                    this.namedSet == model.namedSet;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.dayOfWeek.GetHashCode() ^ (this.namedSet == null ? 0 : this.namedSet.GetHashCode());
        }

        /// <summary>
        /// Gives the value stored in WeeklyScheduleEntry.Item: the boxed day number, or a new
        /// NamedPeriod that carries only the name.
        /// </summary>
        public object GetEntry()
        {
            if(this.dayOfWeek.HasValue)
            {
                return this.dayOfWeek.Value;
            }
            else
            {
                return new NamedPeriod()
                {
                    Name = this.namedSet
                };
            }
        }
    }

    public static class DayIntervalExtensions
    {
        public static TimeSpan LengthOrZero(this DayInterval? interval)
        {
            if (!interval.HasValue)
                return TimeSpan.Zero;

            return interval.Value.Length;
        }

        /// <summary>
        /// Lazily removes the split span from each interval. An interval that does not overlap it,
        /// or only touches it, passes unchanged. One that is fully covered is dropped, and one with
        /// the split strictly inside becomes two pieces. Otherwise it is trimmed at one end.
        /// Example: 08:00-17:00 split by 12:00-13:00 gives 08:00-12:00 and 13:00-17:00, while
        /// 11:30-12:30 split the same way gives 11:30-12:00.
        /// </summary>
        public static IEnumerable<DayInterval> SplitIntervals(this IEnumerable<DayInterval> intervals, DayInterval? split)
        {
            foreach (var interval in intervals)
            {
                if (!split.HasValue || split.Value.End <= interval.Start || split.Value.Start >= interval.End)
                {
                    yield return interval;
                    continue;
                }

                if (split.Value.Start <= interval.Start && split.Value.End >= interval.End)
                {
                    continue;
                }
                else if (split.Value.End < interval.End && split.Value.Start > interval.Start)
                {
                    yield return DayInterval.FromStartEnd(interval.Start, split.Value.Start);
                    yield return DayInterval.FromStartEnd(split.Value.End, interval.End);
                    continue;
                }
                else if (split.Value.Start <= interval.Start)
                {
                    yield return DayInterval.FromStartEnd(split.Value.End, interval.End);
                }
                else
                {
                    yield return DayInterval.FromStartEnd(interval.Start, split.Value.Start);
                }
            }
        }

        /// <summary>
        /// The time of day is carried as an offset from DateTime.MinValue, and ToDayInterval reads
        /// it back through TimeOfDay.
        /// </summary>
        public static WeeklyScheduleEntryInterval ToWeeklyInterval(this DayInterval? interval)
        {
            if (!interval.HasValue)
                return null;

            WeeklyScheduleEntryInterval i = new WeeklyScheduleEntryInterval();

            i.Start = DateTime.MinValue.Add(interval.Value.Start);
            i.End = DateTime.MinValue.Add(interval.Value.End);

            return i;
        }

        public static DayInterval? ToDayInterval(this WeeklyScheduleEntryInterval interval)
        {
            if (interval == null)
            {
                return null;
            }

            return DayInterval.FromStartEnd(interval.Start.TimeOfDay, interval.End.TimeOfDay);
        }
    }

    /// <summary>
    /// A time-of-day span with End never before Start when built through FromStartEnd, so Length is
    /// not negative for such values.
    /// </summary>
    public struct DayInterval
    {
        public static DayInterval FromStartEnd(TimeSpan start, TimeSpan end)
        {
            // An end before the start gives a zero-length interval at the start; for example,
            // 17:00-08:00 becomes 17:00-17:00.
            if (end < start)
            {
                return new DayInterval() { Start = start, End = start };
            }
            else
            {
                return new DayInterval() { Start = start, End = end };
            }
        }

        public static DayInterval FromStartDuration(TimeSpan start, TimeSpan duration)
        {
            return new DayInterval() { Start = start, End = start + duration };
        }

        public TimeSpan Start { get; private set; }

        public TimeSpan End { get; private set; }

        public TimeSpan Length { get { return this.End - this.Start; } }
    }

    public class DayIntervalConverter : IValueConverter
    {
        /// <summary>
        /// Formats hours and minutes with two digits each, for example 08:00 - 17:00; any value
        /// that is not a DayInterval gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DayInterval)
            {
                var interval = (DayInterval)value;
                return String.Format("{0:00}:{1:00} - {2:00}:{3:00}", interval.Start.Hours, interval.Start.Minutes, interval.End.Hours, interval.End.Minutes);
            }

            return String.Empty;
        }

        /// <summary>
        /// Turns Binding.DoNothing, or any other result that is not a DayInterval, into null, so
        /// callers see either an interval or nothing.
        /// </summary>
        public DayInterval? ConvertBack(string text)
        {
            var result = this.ConvertBack(text, typeof(DayInterval?), null, System.Threading.Thread.CurrentThread.CurrentCulture);
            return result is DayInterval ? (DayInterval?)result : null;
        }

        /// <summary>
        /// Accepts "start-end", or "start,duration" when there is no hyphen, with each part parsed
        /// by TimeOfDayConverter.TryParse. For example, 08:00,01:30 gives 08:00-09:30. Null or
        /// empty text returns null, which clears the interval. Any other form returns
        /// Binding.DoNothing, which leaves a bound value as it was.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value as string;
            if (String.IsNullOrEmpty(text))
            {
                return null;
            }
            
            // The hyphen form is checked first, so text that has both a hyphen and a comma is read
            // as start and end.
            if(text.IndexOf('-') != -1)
            {
                var parts = text.Split('-');
                if (parts.Length != 2)
                {
                    return Binding.DoNothing;
                }

                TimeSpan start, end;
                if (!TimeOfDayConverter.TryParse(parts[0], out start) || !TimeOfDayConverter.TryParse(parts[1], out end))
                {
                    return Binding.DoNothing;
                }

                return DayInterval.FromStartEnd(start, end);
            }
            else if(text.IndexOf(',') != -1)
            {
                var parts = text.Split(',');
                if(parts.Length != 2)
                {
                    return Binding.DoNothing;
                }

                TimeSpan start, duration;
                if(!TimeOfDayConverter.TryParse(parts[0], out start) || !TimeOfDayConverter.TryParse(parts[1], out duration))
                {
                    return Binding.DoNothing;
                }

                return DayInterval.FromStartDuration(start, duration);
            }

            return Binding.DoNothing;
        }
    }

    public class ScheduleDayOfWeekConverter : IValueConverter
    {
        /// <summary>
        /// Slot 0 is left blank so that day numbers 1 to 7 index their names directly.
        /// </summary>
        private static string[] weekDayTab = { string.Empty, "Måndag", "Tisdag", "Onsdag", "Torsdag", "Fredag", "Lördag", "Söndag" };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                return ScheduleDayOfWeekConverter.weekDayTab[(int)value];
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns the matching slot index. Any value that is not a string, or a name not in the
        /// table, gives -1.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(!(value is string))
            {
                return -1;
            }

            for(int i = 0; i < ScheduleDayOfWeekConverter.weekDayTab.Length; i++)
            {
                if(ScheduleDayOfWeekConverter.weekDayTab[i] == (string)value)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
