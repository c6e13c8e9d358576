/*
 * Lets the user edit a seasonal schedule made of seasons that each hold intervals, and previews
 * the result as one model per day across a chosen date window. Commands add, remove and select
 * seasons and intervals, and save through BocifModel.Current.PlannedSchedules as either an update
 * or a create. Changes to the selected season's or interval's period set, to the window bounds, or
 * to the season and interval lists call GenerateSchedule. GenerateSchedule rebuilds Days inside
 * DoAsyncWork and then recomputes SummeryModels per interval type. Refresh loads interval types
 * and named periods, rebinds the existing intervals and periods to the loaded instances, and then
 * regenerates the preview. The selected season or interval drives LastSelectedPeriodSet, the
 * editor brushes and the highlighting of preview intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using M3.Presentation.ViewModel;
using PRITANEX.Shared.DateSet;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using Identifier = LanvoTo.WebTime.Bocif.Identifier;
using System.Collections.ObjectModel;
using LanvoTo.Transformations;


namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Implements IDropable so that season and interval view models dragged onto the editor are
    /// added through Drop.
    /// </summary>
    public class ScheduleEditorViewModel : ViewModel, IDropable
    {
        /// <summary>
        /// The schedule being edited is set once in the constructor. Its Seasons collection and
        /// each season's Intervals are changed in place by the commands.
        /// </summary>
        SeasonalScheduleViewModel _schedule;

        /// <summary>
        /// Both selection fields are normally set through their properties. The remove commands
        /// clear them directly and raise the change event by hand, because the SelectedSeason
        /// setter reads value.PeriodSetViewModel.
        /// </summary>
        SeasonalScheduleSeasonViewModel _selectedSeason;
        SeasonalScheduleIntervalViewModel _selectedInterval;
        /// <summary>
        /// Replaced with a new list, one entry per date of the window, on every GenerateSchedule
        /// run.
        /// </summary>
        List<ScheduleEditorOrganizationWorkDayModel> _days;
        /// <summary>
        /// The same instance is cleared and refilled after each generation, so views bound to
        /// SummeryModels keep the same collection.
        /// </summary>
        ObservableCollection<SummeryModel> _summeryModels;

        /// <summary>
        /// The preview window is inclusive at both ends, and every date in it gets a day model.
        /// </summary>
        DateTime _selectedPeriodStart;
        DateTime _selectedPeriodEnd;
        private List<NamedPeriodViewModel> _namedPeriodViewModels;
        /// <summary>
        /// Stays null until the first load in Refresh completes, and OnNewIntervalCommand does
        /// nothing until then.
        /// </summary>
        List<SeasonalScheduleIntervalTypeViewModel> _scheduleIntervalTypes;

        private MessageBoxHelper _messageBox = new MessageBoxHelper();

        public ScheduleEditorViewModel(ViewModel parent, SeasonalScheduleViewModel schedule)
            : base(parent)
        {
            NewSeasonCommand = new DelegateCommand(OnNewSeasonCommand);
            NewIntervalCommand = new DelegateCommand(OnNewIntervalCommand);
            RemoveSeasonCommand = new DelegateCommand(OnRemoveSeasonCommand);
            RemoveIntervalCommand = new DelegateCommand(OnRemoveIntervalCommand);
            // Selection goes through the property setters, so the brushes, LastSelectedPeriodSet
            // and the highlighting update with it.
            SelectSeasonCommand = new DelegateCommand<SeasonalScheduleSeasonViewModel>(e => { SelectedSeason = e; });
            SelectIntervalCommand = new DelegateCommand<SeasonalScheduleIntervalViewModel>(e => { SelectedInterval = e; });
            SaveCommand = new DelegateCommand(OnSaveCommand);
            SaveAsNewCommand = new DelegateCommand(OnSaveAsNewCommand);
            SaveWithWarningCommand = new DelegateCommand(OnSaveWithWarningCommand);
            ClickScheduleIntervalCommand = new DelegateCommand<Guid>(OnClickScheduleIntervalCommand);
            
            
            _schedule = schedule;
            _summeryModels = new ObservableCollection<SummeryModel>();
            // Defaults the window to the current calendar month: the start is the 1st, and the end
            // is one month later minus one day. For a 30-day month this gives days 1 to 30.
            _selectedPeriodStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            _selectedPeriodEnd = SelectedPeriodStart.AddMonths(1).AddDays(-1);

            // Ensures a season is selected after construction. An empty schedule gets a new
            // default season instead.
            if(schedule.Seasons != null && schedule.Seasons.Any())
            {
                SelectedSeason = schedule.Seasons.First();
            } else
            {
                OnNewSeasonCommand();
            }

            // Period-set edits anywhere raise these events, and the handlers filter by sender so
            // that only the selected set triggers regeneration.
            ViewState.RegisterOnChanged<PeriodSetViewModel>(OnScheduleChanged);
            ViewState.RegisterOnChanged<DateSetPeriodViewModel>(OnScheduleDetailsChanged);
            // Starts the lookup-data load. The preview is first generated when the named-period
            // part of Refresh completes.
            Refresh();
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its message and
        /// returning false. The period checks pass as soon as any single season, or any single
        /// interval, has periods.
        /// </summary>
        private bool ValidateSchedule()
        {
            if (string.IsNullOrWhiteSpace(Schedule.Name))
            {
                _messageBox.ShowOk(this, "Namn fattas");
                return false;
            }
            if (Schedule.Seasons == null || !Schedule.Seasons.Any())
            {
                _messageBox.ShowOk(this, "Ange minst 1 säsong");
                return false;
            }
            if (!Schedule.Seasons.Any(o => o.PeriodSetViewModel.HasPeriods))
            {
                _messageBox.ShowOk(this, "Minst 1 säsong saknar en tidsperiod");
                return false;
            }
            if (!Schedule.Seasons.SelectMany(o => o.Intervals).Any())
            {
                _messageBox.ShowOk(this, "Ange minst 1 intervall");
                return false;
            }
            if (!Schedule.Seasons.SelectMany(o => o.Intervals).Any(i => i.PeriodSetViewModel.HasPeriods))
            {
                _messageBox.ShowOk(this, "Minst 1 intervall saknar en tidsperiod");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a TempId from a clicked preview interval back to its owner. The season is set
        /// first, so the interval lookup searches only that season's intervals.
        /// </summary>
        private void OnClickScheduleIntervalCommand(Guid id)
        {

            SelectedSeason = _schedule.Seasons.FirstOrDefault(o => o.Intervals.Any(i => i.TempId == id));

            SelectedInterval = _selectedSeason.Intervals.FirstOrDefault(o => o.TempId == id);
        }

        /// <summary>
        /// Removes the selected season. It then selects the first remaining season, or clears the
        /// selection, and rebuilds the preview without the removed season's intervals.
        /// </summary>
        private void OnRemoveSeasonCommand()
        {
            Schedule.Seasons.Remove(SelectedSeason);

            if (Schedule.Seasons.Any())
            {
                SelectedSeason = Schedule.Seasons.First();
            } else
            {
                _selectedSeason = null;
                RaisePropertyChangedEvent("SelectedSeason");
            }

            GenerateSchedule(false);
        }

        /// <summary>
        /// Same pattern as season removal, but within the selected season's interval list.
        /// </summary>
        private void OnRemoveIntervalCommand()
        {
            SelectedSeason.Intervals.Remove(SelectedInterval);

            if (SelectedSeason.Intervals.Any())
            {
                SelectedInterval = SelectedSeason.Intervals.First();
            }
            else
            {
                _selectedInterval = null;
                RaisePropertyChangedEvent("SelectedInterval");
            }

            GenerateSchedule(false);
        }


   
        /// <summary>
        /// Asks for confirmation only for a schedule that is not new. The prompt warns that saving
        /// a schedule in use recalculates every employee who has or had it, back in time as well,
        /// and may take minutes. A new schedule saves directly.
        /// </summary>
        private void OnSaveWithWarningCommand()
        {
            if (!ValidateSchedule())
            {
                return;
            }

            if (!Schedule.IsNew)
            {
                if (_messageBox.ShowOkCancel(this, "Att spara ett schema som används startar en omberäkning på alla anställda som har eller haft detta schema, även bakåt i tiden." + Environment.NewLine + "Detta kan ta flera minuter.") == MessageBoxResult.OK)
                {
                    OnSaveCommand();
                }
            } else
            {
                OnSaveCommand();
            }
        }

        /// <summary>
        /// Saves a copy by clearing Id so that Create makes a new record, with allowOverwrite set
        /// to false. It then reloads all schedules and binds the first one whose Name matches the
        /// copy's name, or null if none matches.
        /// </summary>
        private void OnSaveAsNewCommand()
        {
            if (!ValidateSchedule()) {
                return;
            }
            DoAsyncWork(() =>
            {
                var schedule = Schedule.ToSeasonalSchedule();
                schedule.Id = null;
                BocifModel.Current.PlannedSchedules.Create(schedule, ViewPeriod.Now, new Dictionary<string, string> { { "allowOverwrite", "false" } });
                
                var newSchedule = (SeasonalSchedule)BocifModel.Current.PlannedSchedules.GetAll().FirstOrDefault(o => o.Name == schedule.Name);

                Schedule.SeasonalSchedule = newSchedule;
            });
        }

        /// <summary>
        /// Chooses between update and create by whether the converted schedule already has an Id.
        /// </summary>
        private void OnSaveCommand()
        {
            if (!ValidateSchedule())
            {
                return;
            }

            

            // Conversion happens on the calling thread, before any DoAsyncWork delegate runs.
            var schedule = Schedule.ToSeasonalSchedule();

        
            if (schedule.Id != null)
            {
                DoAsyncWork(() =>
                {
                    // Updates the record keyed by the Id's string form. No reload follows, so the
                    // editor keeps its current model.
                    BocifModel.Current.PlannedSchedules.Update(schedule, schedule.Id.ToString(), ViewPeriod.Now);
                });
                return;
            }

            // After a create, OnCreateNewComplete reloads the stored schedule so that the editor
            // holds the saved version.
            DoAsyncWork(() =>
            {
                BocifModel.Current.PlannedSchedules.Create(schedule, ViewPeriod.Now, new Dictionary<string, string> { { "allowOverwrite", "false" } });
            }, OnCreateNewComplete);
        }

        /// <summary>
        /// Fetches the schedule with the PlannedScheduleDetails include, filtered by the getByName
        /// parameter set to the current name.
        /// </summary>
        private void OnCreateNewComplete()
        {
            DoAsyncWork<PlannedSchedule[]>(() => BocifModel.Current.PlannedSchedules.GetAll(ViewPeriod.Now, "PlannedScheduleDetails", new Dictionary<string, string> { { "getByName", Schedule.Name } }), OnGetScheduleComplete);
        }

        /// <summary>
        /// Needs at least one result, since First throws on an empty array. The first result
        /// replaces the schedule's underlying SeasonalSchedule.
        /// </summary>
        private void OnGetScheduleComplete(PlannedSchedule[] schedules)
        {
            _schedule.SeasonalSchedule = (SeasonalSchedule)schedules.First();
        }

        /// <summary>
        /// Adds an interval to the selected season and selects it. The new interval gets the loaded
        /// type list and defaults to the NormalWork type, or to null if no such type was loaded.
        /// </summary>
        private void OnNewIntervalCommand()
        {
            if (SelectedSeason == null || _scheduleIntervalTypes == null) {
                return;
            }

            
            var interval = new SeasonalScheduleIntervalViewModel(SelectedSeason);
            interval.IntervalTypes = _scheduleIntervalTypes;
            interval.IntervalType = _scheduleIntervalTypes.FirstOrDefault(o => o.ScheduleIntervalType.Type == ScheduleStandardIntervalType.NormalWork);
            
            SelectedSeason.Intervals.Add(interval);

            SelectedInterval = interval;
        }

        /// <summary>
        /// Creates a season with a fixed default name, adds it and selects it. It raises Schedule
        /// as well so that season lists rebind. The preview is not regenerated here.
        /// </summary>
        private void OnNewSeasonCommand()
        {
            var s = new SeasonalScheduleSeasonViewModel(Schedule);
            s.Name = "Ny säsong";
            _schedule.Seasons.Add(s);

            SelectedSeason = s;

            RaisePropertyChangedEvent("SelectedSeason", "Schedule");
        }

        /// <summary>
        /// Regenerates only when the changed date-set period belongs to the period set of the last
        /// selected season or interval.
        /// </summary>
        private void OnScheduleDetailsChanged(object sender, ViewStateChangedEventArgs<DateSetPeriodViewModel> e)
        {
            if (sender == LastSelectedPeriodSet)
            {
                GenerateSchedule(false);
            }
        }

        /// <summary>
        /// Reacts only to changes in the selected season's or interval's period set, compared by
        /// reference.
        /// </summary>
        private void OnScheduleChanged(object sender, ViewStateChangedEventArgs<PeriodSetViewModel> e)
        {
            if (sender == _selectedSeason || sender == _selectedInterval)
            {
                GenerateSchedule(false);
            }

        }

        /// <summary>
        /// Starts two independent jobs with no ordering between them. Only the named-period job
        /// regenerates the preview when it finishes.
        /// </summary>
        public void Refresh()
        {
            DoAsyncWork(
                () => BocifModel.Current.ScheduleIntervalType.GetAll(),
                result =>
                {
                    // Wraps each loaded interval type in a view model owned by this editor.
                    _scheduleIntervalTypes = new List<SeasonalScheduleIntervalTypeViewModel>(result.Select(o => new SeasonalScheduleIntervalTypeViewModel(this, o)));

                    // Filling interval types stupidly
                    if (_schedule != null && _schedule.Seasons != null)
                    {
                        foreach (SeasonalScheduleIntervalViewModel interval in _schedule.Seasons.SelectMany(o => o.Intervals))
                        {
                            interval.IntervalTypes = _scheduleIntervalTypes;
                            // Swaps each interval's type for the freshly loaded instance with the
                            // same internal integer id. SingleOrDefault gives null when none
                            // matches and throws when two match.
                            interval.IntervalType = _scheduleIntervalTypes.SingleOrDefault(o => (int)o.ScheduleIntervalType.Id.ToInternalInt() == (int)interval.IntervalType.ScheduleIntervalType.Id.ToInternalInt());
                            continue;
                        }

                        // Raised so that the selected season's interval editors pick up the
                        // rebound types.
                        RaisePropertyChangedEvent("SelectedSeason");
                    }
                    
                }
            );
            DoAsyncWork(
                () => {
                    // Loaded inside the DoAsyncWork delegate. The rebinding that follows is sent
                    // to the application dispatcher, and Invoke waits for it to finish.
                    _namedPeriodViewModels = NamedPeriodViewModelHelper.GetNamedPeriodViewModels();
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        if (_schedule != null && _schedule.Seasons != null)
                        {
                            foreach (var season in _schedule.Seasons.Where(o => o.PeriodSetViewModel.PeriodSet != null))
                            {
                                // FillChildren's result replaces the season's PeriodSet before its
                                // periods are rebound.
                                season.PeriodSetViewModel.PeriodSet = NamedPeriodViewModelHelper.FillChildren(season.PeriodSetViewModel.PeriodSet);
                                foreach (NamedPeriodPeriodViewModel period in season.PeriodSetViewModel.Periods.OfType<NamedPeriodPeriodViewModel>())
                                {
                                    period.NamedPeriodViewModels = _namedPeriodViewModels;
                                    // Rebinds the period to the loaded named period with the same
                                    // Name, or to null if no name matches. The same step repeats
                                    // below for the must-include and must-not-include lists.
                                    period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                    continue;
                                }
                                foreach (NamedPeriodPeriodViewModel period in season.PeriodSetViewModel.MustIncludePeriods.OfType<NamedPeriodPeriodViewModel>())
                                {
                                    period.NamedPeriodViewModels = _namedPeriodViewModels;
                                    period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                    continue;
                                }
                                foreach (NamedPeriodPeriodViewModel period in season.PeriodSetViewModel.MustNotIncludePeriods.OfType<NamedPeriodPeriodViewModel>())
                                {
                                    period.NamedPeriodViewModels = _namedPeriodViewModels;
                                    period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                    continue;
                                }
                                // Each interval's period set gets the same fill and rebinding as
                                // its season.
                                foreach (SeasonalScheduleIntervalViewModel interval in season.Intervals)
                                {
                                    interval.PeriodSetViewModel.PeriodSet = NamedPeriodViewModelHelper.FillChildren(interval.PeriodSetViewModel.PeriodSet);
                                    foreach (NamedPeriodPeriodViewModel period in interval.PeriodSetViewModel.Periods.OfType<NamedPeriodPeriodViewModel>())
                                    {
                                        period.NamedPeriodViewModels = _namedPeriodViewModels;
                                        period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                        continue;
                                    }
                                    foreach (NamedPeriodPeriodViewModel period in interval.PeriodSetViewModel.MustIncludePeriods.OfType<NamedPeriodPeriodViewModel>())
                                    {
                                        period.NamedPeriodViewModels = _namedPeriodViewModels;
                                        period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                        continue;
                                    }
                                    foreach (NamedPeriodPeriodViewModel period in interval.PeriodSetViewModel.MustNotIncludePeriods.OfType<NamedPeriodPeriodViewModel>())
                                    {
                                        period.NamedPeriodViewModels = _namedPeriodViewModels;
                                        period.NamedPeriodViewModel = _namedPeriodViewModels.SingleOrDefault(o => o.Name == period.NamedPeriodViewModel.Name);
                                        continue;
                                    }
                                }
                            }
                        }
                    }));
                },
                
                () => GenerateSchedule(false)
            );
        }

        /// <summary>
        /// Rebuilds the day list for the window. When empty is true, the days are left without
        /// intervals.
        /// </summary>
        public void GenerateSchedule(bool empty)
        {
            DoAsyncWork(() => {
                
                // Builds one day model for each date from GetDateRange.
                _days = GetDateRange(_selectedPeriodStart, _selectedPeriodEnd).Select(o => new ScheduleEditorOrganizationWorkDayModel(this, o, false)).ToList();

                if (empty) {
                    return;
                }


                // Lastly schedule intervals

                foreach (var season in _schedule.Seasons) {
                    foreach (var interval in season.Intervals)
                    {
                        // Uses the season's periods and adds the interval's own period set as a
                        // MustInclude entry wrapped in a NamedPeriod. The dates produced belong to
                        // this season-and-interval pair.
                        PeriodSet periodSet = new PeriodSet() {
                            Periods = season.PeriodSetViewModel.ToPeriodSet().Periods,
                            MustInclude = new object[] { new NamedPeriod { PeriodSet = interval.PeriodSetViewModel.ToPeriodSet() } }
                        };

                        DateSet dateSet = PeriodToDateSetConverter.Convert(periodSet);

                        // Enumerates time entries within the window. D0 is each entry's start and
                        // D1 its end.
                        foreach (PRITANEX.Shared.DateSet.TimeEntry date in dateSet.Enumerate(new TimeCollection(SelectedPeriodStart, SelectedPeriodEnd)))
                        {
                            // Needs a day whose DayStart date equals the entry's start date,
                            // because First throws when none matches.
                            var dayIntervals = _days.First(o => o.DayStart.Date == date.D0.Date).Intervals;

                            // Carrying the interval's TempId lets SelectedInterval highlight, and
                            // clicks resolve, the preview entries of that interval.
                            Guid id = interval.TempId;

                            
                            // Seconds and smaller parts are dropped, so a start at 08:15:42
                            // becomes 08:15:00.
                            ScheduleInterval _interval = new ScheduleInterval()
                            {
                                Start = new DateTime(date.D0.Year, date.D0.Month, date.D0.Day, date.D0.Hour, date.D0.Minute, 0),
                                End = new DateTime(date.D1.Year, date.D1.Month, date.D1.Day, date.D1.Hour, date.D1.Minute, 0)
                            }; 
                            _interval.StandardType = interval.IntervalType.ScheduleIntervalType.Type; 
                            _interval.Type = interval.IntervalType.ScheduleIntervalType;

                            dayIntervals.Add(new HighLightableCorrectionPlannedIntervalModel(id, _interval));

                        }
                    }
                }
                
            }, OnGenerateScheduleComplete);
        }

        /// <summary>
        /// Groups all preview intervals by SubType and adds one summary per group with the summed
        /// IntervalLength. For example, two intervals of one type with lengths 4 and 3 give a
        /// single summary of 7.
        /// </summary>
        private void OnGenerateScheduleComplete()
        {
            _summeryModels.Clear();

            foreach (var a in Days.SelectMany(o => o.Intervals).GroupBy(o => o.SubType))
            {
                _summeryModels.Add(new SummeryModel(a.Key, a.Sum(o => o.IntervalLength), a.Key.Type));
            }


            RaisePropertyChangedEvent("Days", "SummeryModels");
        }

        /// <summary>
        /// Yields each date from start to end inclusive. A start of the 1st and an end of the 3rd
        /// give three dates, and equal bounds give one. As an iterator it throws only when
        /// enumeration begins, not at the call.
        /// </summary>
        public IEnumerable<DateTime> GetDateRange(DateTime startDate, DateTime endDate)
        {
            if (endDate < startDate)
                throw new ArgumentException("endDate must be greater than or equal to startDate");

            while (startDate <= endDate)
            {
                yield return startDate;
                startDate = startDate.AddDays(1);
            }
        }

        #region Parameters
        public List<ScheduleEditorOrganizationWorkDayModel> Days
        {
            get { return _days; }
        }

        public ObservableCollection<SummeryModel> SummeryModels
        {
            get { return _summeryModels; }
        }

        /// <summary>
        /// Both dates use the current culture's short date format, joined by " - ".
        /// </summary>
        public string PeriodInfo
        {
            get { return SelectedPeriodStart.ToShortDateString() + " - " + SelectedPeriodEnd.ToShortDateString(); }
        }

        /// <summary>
        /// Each set regenerates the preview at once. The window is not checked here, and
        /// GetDateRange rejects an end before the start.
        /// </summary>
        public DateTime SelectedPeriodStart
        {
            get { return _selectedPeriodStart; }
            set
            {
                _selectedPeriodStart = value;
                RaisePropertyChangedEvent("SelectedPeriodStart", "PeriodInfo");

                GenerateSchedule(false);
            }
        }

        /// <summary>
        /// Mirrors SelectedPeriodStart: raises its own change and PeriodInfo, then regenerates the
        /// preview.
        /// </summary>
        public DateTime SelectedPeriodEnd
        {
            get { return _selectedPeriodEnd; }
            set
            {
                _selectedPeriodEnd = value;
                RaisePropertyChangedEvent("SelectedPeriodEnd", "PeriodInfo");
                GenerateSchedule(false);
            }
        }

        public SeasonalScheduleViewModel Schedule
        {
            get { return _schedule; }
        }

        /// <summary>
        /// Points LastSelectedPeriodSet at the season's set and switches the editor to the season
        /// brushes. It leaves SelectedInterval and the highlighting as they are.
        /// </summary>
        public SeasonalScheduleSeasonViewModel SelectedSeason
        {
            get { return _selectedSeason; }
            set
            {
                _selectedSeason = value;
                LastSelectedPeriodSet = value.PeriodSetViewModel;

                // New brushes are built on every selection. Only the background gets an opacity of
                // 0.3, so the border shows the full colour.
                EditorBorderColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#A063AEE0");
                EditorBackgroundColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#A063AEE0");

                EditorBackgroundColor.Opacity = 0.3;

                RaisePropertyChangedEvent("SelectedSeason", "LastSelectedPeriodSet", "EditorBorderColor", "EditorBackgroundColor");
            }
        }

        /// <summary>
        /// Clears every preview highlight first. A null value stops there and leaves
        /// LastSelectedPeriodSet and the brushes unchanged. Otherwise it highlights the entries
        /// with the interval's TempId and switches to the interval brushes.
        /// </summary>
        public SeasonalScheduleIntervalViewModel SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                _selectedInterval = value;

                // Iterates Days, so it relies on a generated day list.
                foreach (var i in Days.SelectMany(o => o.Intervals.Cast<HighLightableCorrectionPlannedIntervalModel>()))
                {
                    i.IsHighLighted = false;
                }
                if (value == null) {
                    return;
                }
                foreach (var i in Days.SelectMany(o => o.Intervals.Cast<HighLightableCorrectionPlannedIntervalModel>().Where(i => i.TempId == _selectedInterval.TempId))) {
                    i.IsHighLighted = true;
                }

                LastSelectedPeriodSet = value.PeriodSetViewModel;

                EditorBorderColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#A0549B82");
                EditorBackgroundColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#A0549B82");

                EditorBackgroundColor.Opacity = 0.3;

                RaisePropertyChangedEvent("SelectedInterval", "LastSelectedPeriodSet", "EditorBorderColor", "EditorBackgroundColor");
            }
        }

        /// <summary>
        /// Holds whichever of the selected season's or interval's period sets was chosen last.
        /// OnScheduleDetailsChanged compares event senders against it.
        /// </summary>
        public PeriodSetViewModel LastSelectedPeriodSet { get; set; }
        public Brush EditorBorderColor { get; set; }
        public Brush EditorBackgroundColor { get; set; }

        public static List<NamedPeriodViewModel> NamedPeriodViewModels { get; set; }
        #endregion
        #region Commands
        public ICommand NewSeasonCommand { get; set; }
        public ICommand NewIntervalCommand { get; set; }
        public ICommand RemoveSeasonCommand { get; set; }
        public ICommand RemoveIntervalCommand { get; set; }

        public ICommand SelectSeasonCommand { get; set; }
        public ICommand SelectIntervalCommand { get; set; }

        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsNewCommand { get; set; }

        public ICommand SaveWithWarningCommand { get; set; }

        public ICommand ClickScheduleIntervalCommand { get; set; }
        #endregion

        /// <summary>
        /// Reports the base ViewModel type as the data type that this drop target accepts.
        /// </summary>
        public Type DataType
        {
            get { return typeof(ViewModel); }
        }

        /// <summary>
        /// Handles the two cases separately. A dropped season joins the schedule, and a dropped
        /// interval joins the currently selected season. Each case raises its change event and
        /// regenerates the preview.
        /// </summary>
        public void Drop(object o, int index = -1)
        {
            if (o is SeasonalScheduleSeasonViewModel)
            {
                _schedule.Seasons.Add((SeasonalScheduleSeasonViewModel)o);
                RaisePropertyChangedEvent("Schedule");
                GenerateSchedule(false);
            }
            if (o is SeasonalScheduleIntervalViewModel)
            {
                _selectedSeason.Intervals.Add((SeasonalScheduleIntervalViewModel)o);
                RaisePropertyChangedEvent("SelectedSeason");
                GenerateSchedule(false);
            }
        }
    }
}
