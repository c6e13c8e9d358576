/*
 * The choices for a schedule picker. On construction and on each Refresh, all planned schedules
 * are loaded and split into two observable lists. Hourly schedules are left out, and hidden ones
 * are left out when excludeHidden is set. On-call schedules go to OnCallSchedules and the rest to
 * Schedules, each sorted by name. Fallback items are shown until the load finishes and are then
 * added after the loaded ones unless an equal item was loaded. The current choice is the current
 * item of the default collection view of Schedules. SelectFirst can be called before the load
 * ends, because a flag keeps the request until OnLoaded applies it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The shared planned schedules to choose from, sorted by name, and apart the on-call
    /// schedules. Hourly schedules are an employee's own and not offered. Items given at
    /// construction stay in the list until the load replaces them with equal loaded items.
    /// </summary>
    public class ScheduleSelectorModel : ViewModel
    {
        private readonly ObservableCollection<ScheduleSelectorModelItem> schedules = new ObservableCollection<ScheduleSelectorModelItem>();
        private readonly ObservableCollection<ScheduleSelectorModelItem> onCallSchedules = new ObservableCollection<ScheduleSelectorModelItem>();
        /// <summary>
        /// Kept for every reload so that fallback items not present in the loaded set come back
        /// after each Clear.
        /// </summary>
        private readonly List<ScheduleSelectorModelItem> fallback = new List<ScheduleSelectorModelItem>();
        private readonly bool excludeHidden;
        /// <summary>
        /// Shared with any control bound to Schedules, so a move here moves the selection there,
        /// and the reverse.
        /// </summary>
        private readonly ListCollectionView view;
        /// <summary>
        /// Once set this is never cleared, so every later reload also moves to the first item.
        /// </summary>
        private bool selectFirst;

        public event EventHandler SchedulesLoaded;

        public ScheduleSelectorModel(ViewModel parent)
            : this(parent, false)
        {
        }

        public ScheduleSelectorModel(ViewModel parent, bool excludeHidden)
            : this(parent, excludeHidden, null)
        {
        }

        public ScheduleSelectorModel(ViewModel parent, bool excludeHidden, IEnumerable<ScheduleSelectorModelItem> fallback)
            : base(parent)
        {
            this.excludeHidden = excludeHidden;
            // A null sequence is treated as empty and null entries are dropped.
            this.fallback.AddRange(fallback.EmptyIfNull().Where(f => f != null));
            this.fallback.ForEach(f => schedules.Add(f));
            // The view has to exist before Refresh, because OnLoaded moves its current item.
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(schedules);
            Refresh();
        }

        public ObservableCollection<ScheduleSelectorModelItem> Schedules
        {
            get { return schedules; }
        }

        public ObservableCollection<ScheduleSelectorModelItem> OnCallSchedules
        {
            get { return onCallSchedules; }
        }

        public ScheduleSelectorModelItem Current
        {
            // Null when the view has no current item, for example on an empty list.
            get { return (ScheduleSelectorModelItem)view.CurrentItem; }
        }

        public bool IsLoaded { get; private set; }

        public void SelectFirst()
        {
            selectFirst = true;
            // Before the load the list holds only fallback items, so the move is left to OnLoaded.
            if (IsLoaded)
                view.MoveCurrentToFirst();
        }

        public void Refresh()
        {
            // Loads every planned schedule, whatever its validity period, and passes the array to
            // OnLoaded.
            DoAsyncWork(() => BocifModel.Current.PlannedSchedules.GetAll(ViewPeriod.Always), OnLoaded);
        }

        private void OnLoaded(PlannedSchedule[] loaded)
        {
            // A null result counts as empty. A hidden schedule is dropped only when its hidden
            // flag is also specified, and the same holds for the on-call split below.
            var all = loaded.EmptyIfNull()
                .Where(s => !(s is HourlySchedule) && !(excludeHidden && s.IsHiddenSpecified && s.IsHidden))
                .OrderBy(s => s.Name)
                .ToList();
            schedules.Clear();
            foreach (var schedule in all.Where(s => !(s.IsOnCallSpecified && s.IsOnCall)))
                schedules.Add(new ScheduleSelectorModelItem(this, schedule));
            // Uses item equality, which compares ids. A fallback item whose id was loaded is
            // therefore replaced by the loaded item, and any other fallback item is kept after the
            // sorted list.
            foreach (var item in fallback.Where(f => !schedules.Contains(f)))
                schedules.Add(item);
            onCallSchedules.Clear();
            foreach (var schedule in all.Where(s => s.IsOnCallSpecified && s.IsOnCall))
                onCallSchedules.Add(new ScheduleSelectorModelItem(this, schedule));
            if (selectFirst)
                view.MoveCurrentToFirst();
            IsLoaded = true;
            // Both properties are announced even when the selection did not move, because clearing
            // and refilling the list may have changed the current item.
            RaisePropertyChangedEvent("Current", "IsLoaded");
            var handler = SchedulesLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One planned schedule to choose; items compare by schedule id. The hourly placeholder
    /// stands for an employee's own hourly schedule, which cannot be chosen.
    /// </summary>
    public class ScheduleSelectorModelItem : ViewModel
    {
        private readonly PlannedSchedule schedule;

        public ScheduleSelectorModelItem(ViewModel parent, PlannedSchedule schedule)
            : base(parent)
        {
            if (schedule == null)
                throw new ArgumentNullException("schedule");
            this.schedule = schedule;
        }

        public static ScheduleSelectorModelItem GetHourlyPlaceholder(ViewModel parent)
        {
            // A fresh HourlySchedule named from the localized text, so IsHourlyPlaceholder is true
            // for it.
            return new ScheduleSelectorModelItem(parent, new HourlySchedule { Id = new[] { new Identifier { Value = string.Empty } }, Name = Localization.GetString("Text-HourlySchedule") });
        }

        public Identifier Id
        {
            // Converts the schedule's id array into the single Identifier used for equality and
            // hashing; a missing id gives null.
            get { return schedule.Id == null ? null : schedule.Id.ToInternalIdentifier(); }
        }

        public string Name
        {
            get { return schedule.Name; }
        }

        public bool IsHourlyPlaceholder
        {
            get { return schedule is HourlySchedule; }
        }

        /// <summary>
        /// A schedule of the same kind holding only the id, to send as a reference.
        /// </summary>
        public PlannedSchedule GetReference()
        {
            // Creates the runtime type of the schedule, so a reference to an hourly schedule stays
            // hourly; that type needs a parameterless constructor.
            var reference = (PlannedSchedule)Activator.CreateInstance(schedule.GetType());
            reference.Id = new[] { Id };
            return reference;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ScheduleSelectorModelItem;
            // Two items whose ids are both null count as equal, since the static Equals compares
            // them as equal.
            return other != null && Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            // Follows Equals, so equal items hash alike.
            return Id == null ? 0 : Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
