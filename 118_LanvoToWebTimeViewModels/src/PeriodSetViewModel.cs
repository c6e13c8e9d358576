/*
 * PeriodSetViewModel edits a PeriodSet as three observable lists of child view models: Periods,
 * MustIncludePeriods and MustNotIncludePeriods. Setting PeriodSet rebuilds the lists through
 * DateSetPeriodViewModel.Create. ToPeriodSet turns the lists back into a new PeriodSet through
 * GetTimeRules. Each add command gets the target list's name as its parameter, creates a child
 * with defaults, adds it, selects it and reports the change to ViewState. Selecting a child sets
 * the Show*Editor flags so that only the matching editor is visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using System.Windows;
using LanvoTo.WebTime.DataModels;
using System.Windows.Input;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.ViewModels
{
	public class PeriodSetViewModel : DateSetPeriodViewModel
	{
		public PeriodSetViewModel(ViewModel parent)
			: base(parent)
		{
			Init();
		}

		public PeriodSetViewModel(ViewModel parent, PeriodSet periodSet)
			: base(parent)
		{
			Init();
			PeriodSet = periodSet;
		}

		/// <summary>
		/// Must run before PeriodSet is assigned, because PopulateViewModel clears the collections
		/// created here. It sets EnableFullEdit to true, which turns off the one-period limit in
		/// AddPeriodToUI.
		/// </summary>
		private void Init()
		{
			EnableFullEdit = true;
			RaisePropertyChangedEvent("ShowTimePeriod", "ShowWeekDay");

			PeriodType = PeriodType.PeriodSet;
			_periods = new ObservableCollection<DateSetPeriodViewModel>();
			_mustIncludePeriods = new ObservableCollection<DateSetPeriodViewModel>();
			_mustNotIncludePeriods = new ObservableCollection<DateSetPeriodViewModel>();
			AddTimePeriodCommand = new DelegateCommand<string>(OnAddTimePeriodCommand);
			AddWeekDayCommand = new DelegateCommand<string>(OnAddWeekDayCommand);
			AddDateCommand = new DelegateCommand<string>(OnAddDateCommand);
			AddPeriodCommand = new DelegateCommand<string>(OnAddPeriodCommand);
			AddNamedPeriodCommand = new DelegateCommand<string>(OnAddNamedPeriodCommand);
			AddWeekShiftCommand = new DelegateCommand<string>(OnAddWeekShiftCommand);
			RemoveSelectedPeriodCommand = new DelegateCommand<string>(OnRemoveSelectedPeriodCommand);

		}

		/// <summary>
		/// param names the list to remove from, and any other value throws NotSupportedException.
		/// The removed item is the current SelectedPeriod.
		/// </summary>
		private void OnRemoveSelectedPeriodCommand(string param)
		{
			if (param == "Periods")
			{
				Periods.Remove(SelectedPeriod);
				RaisePropertyChangedEvent("NamedPeriodViewModel", "SelectedPeriod");
			}
			else if (param == "MustIncludePeriods")
			{
				MustIncludePeriods.Remove(SelectedPeriod);
				RaisePropertyChangedEvent("NamedPeriodViewModel", "SelectedPeriod");
			}
			else if (param == "MustNotIncludePeriods")
			{
				MustNotIncludePeriods.Remove(SelectedPeriod);
				RaisePropertyChangedEvent("NamedPeriodViewModel", "SelectedPeriod");
			}
			else
				throw new NotSupportedException();
		}

		
		private void OnAddTimePeriodCommand(string param)
		{
			SetVisiblePeriodType(PeriodType.TimePeriod);
			// A time period starts with a span from zero to one full day.
			var temp = new TimePeriodViewModel(this)
				   {
					   Start = TimeSpan.FromDays(0),
					   End = TimeSpan.FromDays(1)
				   };

			AddPeriodToUI(param, temp);
		}

		private void OnAddWeekDayCommand(string param)
		{
			SetVisiblePeriodType(PeriodType.WeekDayTimePeriod);
			// A weekday period starts with Start and End both at zero.
			var temp = new WeekDayPeriodViewModel(this)
			{
				Start = TimeSpan.FromDays(0),
				End = TimeSpan.FromDays(0)
			};

			AddPeriodToUI(param, temp);
		}

		private void OnAddDateCommand(string param)
		{
			SetVisiblePeriodType(PeriodType.DateTimePeriod);
			// A date period defaults to today, covering the whole day.
			var temp = new DateTimePeriodViewModel(this)
				   {
					   Start = TimeSpan.FromDays(0),
					   End = TimeSpan.FromDays(1),
					   Date = DateTime.Today
				   };

			AddPeriodToUI(param, temp);
		}

		private void OnAddPeriodCommand(string param)
		{
			SetVisiblePeriodType(PeriodType.CalendarPeriod);
			var temp = new CalendarPeriodViewModel(this);

			AddPeriodToUI(param, temp);
		}

		private void OnAddWeekShiftCommand(string param)
		{
			SetVisiblePeriodType(PeriodType.ShiftWeekPeriod);
			var temp = new ShiftWeekPeriodViewModel();

			AddPeriodToUI(param, temp);
		}

		private void OnAddNamedPeriodCommand(string param)
		{
			// The named periods are reloaded from the model inside DoAsyncWork, and the first one
			// becomes the default choice; First throws if none exist. Adding to the bound
			// collection and switching editors go through the application Dispatcher, so they run
			// on the UI thread.
			DoAsyncWork(delegate
							{
								var namedPeriod = new NamedPeriodPeriodViewModel(this, (NamedPeriodViewModel)null)
												  {
													  NamedPeriodViewModels =
														  NamedPeriodViewModelHelper.GetNamedPeriodViewModels()
												  };
								namedPeriod.NamedPeriodViewModel = namedPeriod.NamedPeriodViewModels.First();

								System.Windows.Application.Current.Dispatcher.Invoke(new Action(
								delegate
								{
									SetVisiblePeriodType(PeriodType.NamedPeriod);
									AddPeriodToUI(param, namedPeriod);
								}));			
							});
		}

		/// <summary>
		/// When EnableFullEdit is false and Periods already has an entry, a message box is shown
		/// and nothing is added. The check counts only Periods, whatever list param names. Setting
		/// SelectedPeriod also switches the visible editor. An unknown param throws before
		/// ViewState is notified.
		/// </summary>
		private void AddPeriodToUI(string param, DateSetPeriodViewModel dateSetPeriod)
		{
			if(!EnableFullEdit && Periods.Count > 0)
			{
				MessageBox.Show("Det får bara finnas en datumperiod per säsong.");
				return;
			}
			if (param == "Periods")
			{
				Periods.Add(dateSetPeriod);
				SelectedPeriod = dateSetPeriod;
			}
			else if (param == "MustIncludePeriods")
			{
				MustIncludePeriods.Add(dateSetPeriod);
				SelectedPeriod = dateSetPeriod;
			}
			else if (param == "MustNotIncludePeriods")
			{
				MustNotIncludePeriods.Add(dateSetPeriod);
				SelectedPeriod = dateSetPeriod;
			}
			else
				throw new NotSupportedException();
			ViewState.RaiseOnChanged(ParentModel, this);	
		}

		/// <summary>
		/// Clears all six flags first, so exactly one editor is shown afterwards. A type outside
		/// these six, such as PeriodSet, throws ArgumentOutOfRangeException with every flag left
		/// false. One change event names all six flags.
		/// </summary>
		private void SetVisiblePeriodType(PeriodType periodType)
		{
			ShowTimePeriodEditor = false;
			ShowWeekDayEditor = false;
			ShowDateEditor = false;
			ShowNamedPeriodEditor = false;
			ShowPeriodEditor = false;
			ShowShiftWeekEditor = false;

			switch (periodType)
			{
				case PeriodType.TimePeriod:
					ShowTimePeriodEditor = true;
					break;
				case PeriodType.WeekDayTimePeriod:
					ShowWeekDayEditor = true;
					break;
				case PeriodType.DateTimePeriod:
					ShowDateEditor = true;
					break;
				case PeriodType.NamedPeriod:
					ShowNamedPeriodEditor = true;
					break;
				case PeriodType.CalendarPeriod:
					ShowPeriodEditor = true;
					break;
				case PeriodType.ShiftWeekPeriod:
					ShowShiftWeekEditor = true;
					break;
				default:
					throw new ArgumentOutOfRangeException("periodType");
			}

			RaisePropertyChangedEvent("ShowTimePeriodEditor", "ShowWeekDayEditor", "ShowDateEditor", "ShowNamedPeriodEditor", "ShowPeriodEditor", "ShowShiftWeekEditor");
		}

		private PeriodSet _periodSet;
		/// <summary>
		/// Assigning a value rebuilds all three lists from it. PopulateViewModel reads its arrays
		/// directly, so the value must not be null.
		/// </summary>
		public PeriodSet PeriodSet
		{
			get
			{
				return _periodSet;
			}
			set
			{
				_periodSet = value;
				PopulateViewModel(value);
			}
		}

		private DateSetPeriodViewModel _selectedPeriod;
		private ObservableCollection<DateSetPeriodViewModel> _periods;
		private ObservableCollection<DateSetPeriodViewModel> _mustIncludePeriods;
		private ObservableCollection<DateSetPeriodViewModel> _mustNotIncludePeriods;

		public ObservableCollection<DateSetPeriodViewModel> Periods
		{
			get { return _periods; }
		}

		public ObservableCollection<DateSetPeriodViewModel> MustIncludePeriods
		{
			get { return _mustIncludePeriods; }
		}

		public ObservableCollection<DateSetPeriodViewModel> MustNotIncludePeriods
		{
			get { return _mustNotIncludePeriods; }
		}

		/// <summary>
		/// The setter reads value.PeriodType, so null cannot be assigned. The editor is switched
		/// before the new selection is stored and announced.
		/// </summary>
		public DateSetPeriodViewModel SelectedPeriod
		{
			get { return _selectedPeriod; }
			set
			{
				SetVisiblePeriodType(value.PeriodType);

				_selectedPeriod = value;
				RaisePropertyChangedEvent("SelectedPeriod");
			}
		}

		/// <summary>
		/// Clears all three lists and rebuilds them in the order of the arrays; a null array leaves
		/// its list empty.
		/// </summary>
		private void PopulateViewModel(PeriodSet periodSet)
		{
			_periods.Clear();
			_mustIncludePeriods.Clear();
			_mustNotIncludePeriods.Clear();

			if (periodSet.Periods != null)
			{
				foreach (var period in periodSet.Periods)
				{
					_periods.Add(DateSetPeriodViewModel.Create(period, this));
				}
			}

			if (periodSet.MustInclude != null)
			{
				foreach (var period in periodSet.MustInclude)
				{
					_mustIncludePeriods.Add(DateSetPeriodViewModel.Create(period, this));
				}
			}

			if (periodSet.MustNotInclude != null)
			{
				foreach (var period in periodSet.MustNotInclude)
				{
					_mustNotIncludePeriods.Add(DateSetPeriodViewModel.Create(period, this));
				}
			}

			if(periodSet.CustomExpression != null)
			{
				var dateSet = PeriodToDateSetConverter.Convert(periodSet);
				var roundTripPeriodSet = DateSetToPeriodConverter.Convert(dateSet);
			}
		}

		public bool ShowTimePeriodEditor { get; set; }
		public bool ShowWeekDayEditor { get; set; }
		public bool ShowDateEditor { get; set; }
		public bool ShowNamedPeriodEditor { get; set; }
		public bool ShowPeriodEditor { get; set; }
		public bool ShowShiftWeekEditor { get; set; }
		public bool EnableFullEdit { get; set; }

		/// <summary>
		/// True when any of the three lists has at least one entry.
		/// </summary>
		public bool HasPeriods
		{
			get { return _periods.Any() || _mustIncludePeriods.Any() || _mustNotIncludePeriods.Any(); }
		}

		public ICommand AddTimePeriodCommand { get; private set; }
		public ICommand AddWeekDayCommand { get; private set; }
		public ICommand AddDateCommand { get; private set; }
		public ICommand AddPeriodCommand { get; private set; }
		public ICommand AddNamedPeriodCommand { get; private set; }
		public ICommand AddWeekShiftCommand { get; private set; }
		public ICommand RemoveSelectedPeriodCommand { get; private set; }


		/// <summary>
		/// Builds a new instance with only the three lists set; the PeriodSet held by this view
		/// model is not changed.
		/// </summary>
		public PeriodSet ToPeriodSet()
		{
			var periodSet = new PeriodSet
							{
								Periods = GetTimeRules(Periods),
								MustInclude = GetTimeRules(MustIncludePeriods),
								MustNotInclude = GetTimeRules(MustNotIncludePeriods)
							};
			return periodSet;
		}
	}
}
