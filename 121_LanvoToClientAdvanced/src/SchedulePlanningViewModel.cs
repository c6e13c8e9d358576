/*
 * Lets the user plan schedules for chosen days of the listed employees: replace them with a
 * selected schedule, with new working hours and breaks, or with no working time. Each save command
 * checks its input, sets _selectedPlanScheduleMode and calls SaveResources. SaveResources splits
 * each employee's selected days into runs of consecutive dates, builds one membership update per
 * employee, and sends them in background work. Successful employment ids go into _recentUpdates,
 * which also serves as the lock for _updatesRunning. The resource list stays busy until
 * ResourceChanged has seen the calculation queue empty for each of those ids, and then it is
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// The parent passed to the constructor must be an OrganizationViewModel, because the
	/// constructor and several properties cast ParentModel to that type.
	/// </summary>
	public class SchedulePlanningViewModel : ViewModel
	{
		#region Fields

		OrganizationResourceViewModel _orgResource;
		/// <summary>
		/// Chooses which kind of substitution SaveResources builds; each command sets it just
		/// before saving.
		/// </summary>
		PlanScheduleMode _selectedPlanScheduleMode;
		TimeSpan _planFromTime;
		TimeSpan _planToTime;
		ObservableCollection<PlanScheduleBreakInterval> _breakIntervals;
		MessageBoxHelper _messageBox;

		/// <summary>
		/// Filled by the background update loop with the updates that threw, and emptied once
		/// OnUpdatesComplete has listed them.
		/// </summary>
		List<UpdateResourceMembershipContainer> _faildUpdates;
		/// <summary>
		/// Employment ids whose update succeeded and whose recalculation has not yet been seen to
		/// finish; also the lock object for _updatesRunning.
		/// </summary>
		List<int?> _recentUpdates;
		/// <summary>
		/// True while the background loop may still add ids, so ResourceChanged must not treat an
		/// empty _recentUpdates as the end of the batch.
		/// </summary>
		bool _updatesRunning;

		#endregion

		#region Constructor

		public SchedulePlanningViewModel(ViewModel parent) : base(parent)
		{
			_selectedPlanScheduleMode = PlanScheduleMode.ScheduleChange;

			_orgResource = ((OrganizationViewModel)parent).ResourceViewModel;
			_breakIntervals = new ObservableCollection<PlanScheduleBreakInterval>();
			_messageBox = new MessageBoxHelper();

			_faildUpdates = new List<UpdateResourceMembershipContainer>();
			_recentUpdates = new List<int?>();

			this.SaveScheduleCommand = new DelegateCommand(this.OnSaveScheduleCommand);
			this.SaveNewScheduleCommand = new DelegateCommand(this.OnSaveNewScheduleCommand);
			this.RemoveScheduleCommand = new DelegateCommand(this.OnRemoveScheduleCommand);
			this.SelectPlanDayCommand = new DelegateCommand<ResourceScheduleDayViewModel>(this.OnSelectPlanDay);
			this.AddBreakIntervalCommand = new DelegateCommand(this.OnAddBreakInterval);
			this.RemoveBreakIntervalCommand = new DelegateCommand(this.OnRemoveBreakInterval);
			this.RefreshCommand = new DelegateCommand(this.OnRefreshCommand);

			// Default break values for the break input fields, 12:00 to 13:00.
			this.PlanBreakFromTime = new TimeSpan(0, 12, 0, 0);
			this.PlanBreakToTime = new TimeSpan(0, 13, 0, 0);

			ViewState.RegisterOnChanged<OrganizationalunitResourcesChanged>(OnOrganizationalunitResourcesChanged);
			// Change notifications are subscribed only when a notification source exists; without
			// it, a successful batch leaves the resource list busy, because only ResourceChanged
			// clears that state.
			if (BocifModel.Current.Notifications != null)
			{
				BocifModel.Current.Notifications.ResourceChanged += new EventHandler<ResourceChangedEventArgs>(ResourceChanged);
			}
			
		}

		#endregion

		#region Commands

		public System.Windows.Input.ICommand RemoveScheduleCommand { get; private set; }
		public System.Windows.Input.ICommand SaveNewScheduleCommand { get; private set; }
		public System.Windows.Input.ICommand SaveScheduleCommand { get; private set; }
		public System.Windows.Input.ICommand SelectPlanDayCommand { get; private set; }
		public System.Windows.Input.ICommand AddBreakIntervalCommand { get; private set; }
		public System.Windows.Input.ICommand RemoveBreakIntervalCommand { get; set; }
		public System.Windows.Input.ICommand RefreshCommand { get; private set; }

		private void OnRemoveScheduleCommand()
		{
			if (!Employees.Any(o => o.Schedule.Days.Any(d => d.IsSelected)))
			{
				_messageBox.ShowOk(this, "Det finns inga valda dagar");
				return;
			}

			// Saves each selected run of days as a substitution with an empty hourly schedule, so
			// those days carry no planned time.
			_selectedPlanScheduleMode = PlanScheduleMode.NoWorkday;

			SaveResources();	
		}

		private void OnSaveNewScheduleCommand()
		{
			// Rejects an end time at or before the start time, for example 17:00 to 08:00.
			if ((PlanToTime - PlanFromTime).TotalMinutes <= 0)
			{
				_messageBox.ShowOk(this, "Ingen tid planerad");
				return;
			}

			if (!Employees.Any(o => o.Schedule.Days.Any(d => d.IsSelected)))
			{
				_messageBox.ShowOk(this, "Det finns inga valda dagar");
				return;
			}

			if (_breakIntervals.Any())
			{
				// Only the earliest break start and the latest break end are compared with the
				// planned hours.
				if (_breakIntervals.Min(o => o.Start) < PlanFromTime || 
					_breakIntervals.Max(o => o.End) > PlanToTime)
				{
					_messageBox.ShowOk(this, "Det ligger rastinterval utanför planerad tid");
					return;
				}
			}

			_selectedPlanScheduleMode = PlanScheduleMode.NewAttendance;

			SaveResources();
		}
		private void OnSaveScheduleCommand()
		{
			if (SelectedPlannedSchedule == null)
			{
				_messageBox.ShowOk(this, "Inget schema valt");
				return;
			}

			if (!Employees.Any(o => o.Schedule.Days.Any(d => d.IsSelected)))
			{
				_messageBox.ShowOk(this, "Det finns inga valda dagar");
				return;
			}

			_selectedPlanScheduleMode = PlanScheduleMode.ScheduleChange;

			SaveResources();
		}

		private void SaveResources()
		{
			// Only employees with at least one selected day get an update; each of them is sent as
			// one unit.
			List<ResourceListModel> selectedResources = Employees.Where(o => o.Schedule.Days.Any(d => d.IsSelected)).ToList();
			List<UpdateResourceMembershipContainer> resourcesToUpdate = new List<UpdateResourceMembershipContainer>();

			foreach (ResourceListModel resourceListModel in selectedResources)
			{
				List<ViewPeriod> periodsToUpdate = new List<ViewPeriod>();

				// Sorting by the date part gives GetSequencialViewPeriod the ascending order it
				// needs to find consecutive days.
				List<DateTime> selectedDates = resourceListModel.Schedule.Days.Where(o => o.IsSelected).Select(o => o.Date).OrderBy(o => o.Date).ToList();

				while (selectedDates.Any())
				{
					ViewPeriod period = this.GetSequencialViewPeriod(selectedDates);

					// A period's length in days equals the number of dates it covers, so removing
					// that many from the front leaves the next run. For dates 3, 4 and 6, the
					// first period is 3 to 5, so two dates are removed and 6 is left.
					int keepIndex = (int)(period.End - period.Start).TotalDays;
					periodsToUpdate.Add(period);
					selectedDates.RemoveRange(0, keepIndex);
				}

                List<ScheduleSubstitution> scheduleSubstitutionsToUpdate = new List<ScheduleSubstitution>();
                List<HourlySchedule> absencePeriodsToUpdate = new List<HourlySchedule>();
				foreach (ViewPeriod period in periodsToUpdate)
				{
					switch (_selectedPlanScheduleMode)
					{
						case PlanScheduleMode.NewAttendance:
							scheduleSubstitutionsToUpdate.Add(this.GetNewPlannedSchedule(period));
							break;
						case PlanScheduleMode.ScheduleChange:
							scheduleSubstitutionsToUpdate.Add(new ScheduleSubstitution()
							{
								Start = period.Start,
								StartSpecified = true,
								End = period.End,
								EndSpecified = true,
								Attendance = new ScheduleCollection()
								{
									Item = this.SelectedPlannedSchedule.GetReference()
								}
							});
							break;
						case PlanScheduleMode.NoWorkday:
                            scheduleSubstitutionsToUpdate.Add(new ScheduleSubstitution()
							{
								Start = period.Start,
								StartSpecified = true,
								End = period.End,
								EndSpecified = true,
								Attendance = new ScheduleCollection()
								{
									Item = new HourlySchedule((ViewPeriod)null, new HourlyScheduleInterval[]{})
								}
							});
							break;
						case PlanScheduleMode.NewAbsence:
							absencePeriodsToUpdate.Add(this.GetNewPlannedAbsence(period));
							break;
					}
				}

				// Absence becomes one update per run of days, each limited to its own interval
				// range. The other modes put all of the employee's substitutions into a single
				// update.
				if (_selectedPlanScheduleMode == PlanScheduleMode.NewAbsence)
				{
                    foreach (HourlySchedule absencePeriodToUpdate in absencePeriodsToUpdate)
					{
						ResourceMembership membershipToUpdate = new ResourceMembership()
						{
							Id = resourceListModel.ResourceId.ToIdentifierArray(),

							Employment = new Employment()
							{
								Id = resourceListModel.EmploymentId.ToIdentifierArray(),

								PlannedSchedule = new EmploymentPlannedSchedule()
								{
									Absence = new ScheduleCollection()
									{
										Item = absencePeriodToUpdate
									}
								}
							}
						};
                        ViewPeriod periodToUpdate = new ViewPeriod(absencePeriodToUpdate.Intervals.Min(o => o.Start), absencePeriodToUpdate.Intervals.Max(o => o.End));
						resourcesToUpdate.Add(new UpdateResourceMembershipContainer(membershipToUpdate, periodToUpdate, resourceListModel.FormattedName, resourceListModel.EmploymentId));
					}
				}
				else
				{
					ResourceMembership membershipToUpdate = new ResourceMembership()
					{
						Id = resourceListModel.ResourceId.ToIdentifierArray(),

						PlannedSchedule = new ResourcePlannedSchedule()
						{
							Substitutions = scheduleSubstitutionsToUpdate.ToArray(),
							Attendance = null,
							AttendanceSupplement = null
						}
					};
					// The update period runs from the earliest run start to the latest run end, so
					// it also covers the unselected gaps between runs.
					ViewPeriod periodToUpdate = new ViewPeriod(periodsToUpdate.Min(o => o.Start), periodsToUpdate.Max(o => o.End));
					resourcesToUpdate.Add(new UpdateResourceMembershipContainer(membershipToUpdate, periodToUpdate, resourceListModel.FormattedName, resourceListModel.EmploymentId));
				}
			}

			// Clearing and setting the flag together under the lock keeps ResourceChanged from
			// seeing a half-reset state.
			lock (_recentUpdates)
			{
				_recentUpdates.Clear();
				_updatesRunning = true;
			}

			// The updates are sent one at a time on background work. A failure is recorded and the
			// loop moves on to the next employee. OnUpdatesComplete runs after the loop.
			this.DoAsyncWork(() =>
				{
					foreach (UpdateResourceMembershipContainer resourceData in resourcesToUpdate)
					{
						try
						{
							BocifModel.Current.ResourceMemberships.Update(
								resourceData.ResourceToUpdate,
								resourceData.ResourceToUpdate.Id.ToInternalInt().ToString(),
								resourceData.PeriodToUpdate);
							lock (_recentUpdates)
							{
								_recentUpdates.Add(resourceData.EmployeeId);
							}
						}
						catch
						{
							_faildUpdates.Add(resourceData);
						}
					}
				},
				this.OnUpdatesComplete);


		}

		/// <summary>
		/// When no update succeeded, there is nothing to wait for, so the list is reloaded at once.
		/// Otherwise it is marked busy until ResourceChanged sees the last recalculation finish.
		/// </summary>
		private void OnUpdatesComplete()
		{
			// Notify when updates done 
			if (this._faildUpdates.Any())
			{
				string faildUpdates = String.Empty;
				// Builds the message from display names, one per line, each after a line break.
				_faildUpdates.ForEach(o => faildUpdates = faildUpdates + Environment.NewLine + o.Employee);
				_messageBox.ShowOk(
					this,
					"Anställda som inte gick att spara (attesterade?): " + faildUpdates);
				this._faildUpdates.Clear();
			}

			bool refresh;
			lock (_recentUpdates)
			{
				_updatesRunning = false;
				refresh = !this._recentUpdates.Any();
				if (!refresh)
				{
					_orgResource.SetIsBusy(true);
				}
			}
			if (refresh)
			{
				OnRefreshCommand();
			}
		}

		/// <summary>
		/// Handles change notifications only while updates from this view are pending. A
		/// calculation queue entry that is deleted or fails for an employment makes it check
		/// whether that employment still has queued entries in the current view period.
		/// </summary>
		private void ResourceChanged(object sender, ResourceChangedEventArgs e)
		{
			lock (_recentUpdates)
			{
				if(!_recentUpdates.Any())
					return;
			}

			if (e.Resource == "CalcQueue")
			{
				if (e.Type == "Delete" || e.Type == "Error")
				{
					var calcQueueResult = BocifModel.Current.CalcQueue.GetAll(
						new ViewPeriod(_orgResource.ViewPeriodStart, true, _orgResource.ViewPeriodEnd, true),
						null,
						new Dictionary<string, string> { { "employmentid", e.Identifier } },
						null);
					if (calcQueueResult == null || !calcQueueResult.Any())
					{
						bool refresh = false;
						lock (_recentUpdates)
						{
							// Ids are compared as strings, because the notification identifier is
							// text. The reload is called outside the lock.
							int removed = _recentUpdates.RemoveAll(o => o.HasValue && o.Value.ToString() == e.Identifier);
							// The reload happens only when this call removed the last pending id
							// and the background loop has finished adding ids.
							if (removed > 0 && _recentUpdates.Count == 0 && !_updatesRunning)
							{
								refresh = true;
								_orgResource.SetIsBusy(false);
							}
						}
						if (refresh)
						{
							this.OnRefreshCommand();
						}
					}
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Null when the employee detail has no primary membership.
		/// </summary>
		public ObservableCollection<ScheduleSelectorModelItem> EmployeeSchedules
		{
			get
			{
				if (((OrganizationViewModel)ParentModel).EmployeeDetailViewModel.PrimaryResourceMembership == null)
					return null;
				return ((OrganizationViewModel)ParentModel).EmployeeDetailViewModel.PrimaryResourceMembership.Schedules.Schedules;
			}
		}
		public ScheduleSelectorModelItem SelectedPlannedSchedule { get; set; }

		public DateTime PlanFromDate { get; set; }

		public DateTime PlanToDate { get; set; }

		public TimeSpan PlanBreakFromTime{ get; set; }

		public TimeSpan PlanBreakToTime{ get; set; }

		public PlanScheduleBreakInterval SelectedBreakInterval { get; set; }

		public ObservableCollection<PlanScheduleBreakInterval> BreakIntervals
		{
			get { return _breakIntervals; }
			set
			{
				_breakIntervals = value;
				this.RaisePropertyChangedEvent("BreakIntervals");
			}
		}

		/// <summary>
		/// Builds a new list of group entries sorted by full name on each read, and is null unless
		/// the schedule plan view is selected.
		/// </summary>
		public List<ResourceListModel> Employees
		{
			get 
			{
				if (((OrganizationViewModel)ParentModel).IsSchedulePlanViewSelected)
				{
					return _orgResource.Employees.Where(o => o.IsGroup).OrderBy(o => o.FullName).ToList();
				}
				return null; 
			}
		}
		public OrganizationResourceViewModel ResourceViewModel
		{
			get { return _orgResource; }
		}

		/// <summary>
		/// Makes bound views read Employees again, which rebuilds the list from the resource view
		/// model.
		/// </summary>
		public void Reload()
		{
			this.RaisePropertyChangedEvent("Employees");
		}

		public TimeSpan PlanFromTime
		{
			get { return _planFromTime; }
			set { 
				_planFromTime = value;
			}
		}

		public TimeSpan PlanToTime
		{
			get { return _planToTime; }
			set { 
				_planToTime = value;
			}
		}

		#endregion

		#region Private methods



		/// <summary>
		/// Returns the first run of consecutive days in the sorted list, with an exclusive end on
		/// the day after the run's last date. For 3, 4 and 6 the check fails at index 2 (3+2 is 5,
		/// not 6), so it returns 3 to 5. A single date d gives d to d+1.
		/// </summary>
		private ViewPeriod GetSequencialViewPeriod(List<DateTime> dates)
		{
			DateTime startDate = DateTime.MinValue;
			for (int i = 0; i < dates.Count; i++)
			{
				if (i == 0)
				{
					startDate = dates[i];
				}

				if (startDate.AddDays(i) != dates[i])
				{
					return new ViewPeriod(startDate, dates[i - 1].AddDays(1));
				}
				else if (i == dates.Count - 1)
				{
					return new ViewPeriod(startDate, dates[i].AddDays(1));
				}
			}
			// Reached only with an empty list, when the start stays DateTime.MinValue.
			return new ViewPeriod(startDate, startDate.AddDays(1));
		}

		/// <summary>
		/// One absence interval covers the whole period, so it spans full days from start to end.
		/// </summary>
		private HourlySchedule GetNewPlannedAbsence(ViewPeriod period)
		{
			var intervals = new List<HourlyScheduleInterval>();

			intervals.Add(new HourlyScheduleInterval(
				period.Start,
				period.End,
				null,
				ScheduleStandardIntervalType.Absence));

			return new HourlySchedule(
				period,
				intervals.ToArray());
		}

		/// <summary>
		/// For each day the schedule is split into work and break intervals. With hours 08:00–17:00
		/// and a break 12:00–13:00, a day gives work 08–12, break 12–13 and work 13–17. Break times
		/// are put on that day's date, so the planned hours must fall within one day.
		/// </summary>
		private ScheduleSubstitution GetNewPlannedSchedule(ViewPeriod period)
		{
			var intervals = new List<HourlyScheduleInterval>();

			DateTime intervalStart = period.Start.Add(PlanFromTime);
			int days = (int)(period.End - period.Start).TotalDays;
			for (int i = 0; i < days; i++)
			{
				DateTime periodFromDay = intervalStart;

				if (BreakIntervals.Any())
				{
					// Breaks are taken in start order, so each work interval ends where the next
					// break begins.
					foreach (PlanScheduleBreakInterval breakIntervall in BreakIntervals.OrderBy(o => o.Start))
					{
						intervals.Add(new HourlyScheduleInterval(
							periodFromDay,
							periodFromDay.Date.Add(breakIntervall.Start),
							null,
							ScheduleStandardIntervalType.MustWork));

						intervals.Add(new HourlyScheduleInterval(
							periodFromDay.Date.Add(breakIntervall.Start),
							periodFromDay.Date.Add(breakIntervall.End),
							null,
							ScheduleStandardIntervalType.Break));

						periodFromDay = periodFromDay.Date.Add(breakIntervall.End);
					}

					intervals.Add(new HourlyScheduleInterval(
							periodFromDay,
							periodFromDay.Date.Add(PlanToTime),
							null,
							ScheduleStandardIntervalType.MustWork));
				}
				else
				{
					intervals.Add(new HourlyScheduleInterval(
								periodFromDay,
								periodFromDay.Date.Add(PlanToTime),
								null,
								ScheduleStandardIntervalType.MustWork));
				}

				// Moves the start time to the next day at the same time of day.
				intervalStart = intervalStart.AddDays(1);
			}

			// Sort intervals
			intervals.Sort((a, b) => a.Start.CompareTo(b.Start));

			return new ScheduleSubstitution()
			{
				Start = period.Start,
				StartSpecified = true,
				End = period.End,
				EndSpecified = true,
				Attendance = new ScheduleCollection()
				{
					Item = new HourlySchedule(period, intervals.ToArray())
				}
			};
		}

		private void OnOrganizationalunitResourcesChanged(object sender, ViewStateChangedEventArgs<OrganizationalunitResourcesChanged> e)
		{
			// A change to the unit's resources can change both the employee list and the primary
			// member's schedules.
			this.RaisePropertyChangedEvent("Employees", "EmployeeSchedules");
		}




		private void OnRefreshCommand()
		{
			_orgResource.Reload();
		}

		private void OnAddBreakInterval()
		{
			// A break is added only when both times are after midnight. The order of start and end
			// is not checked here.
			if (PlanBreakFromTime.TotalMinutes > 0)
			{
				if (PlanBreakToTime.TotalMinutes > 0)
				{
					_breakIntervals.Add(new PlanScheduleBreakInterval()
						{
							Start = PlanBreakFromTime,
							End = PlanBreakToTime
						});
				}
			}
		}

		private void OnRemoveBreakInterval()
		{
			_breakIntervals.Remove(SelectedBreakInterval);
		}

		/// <summary>
		/// Toggles the clicked day's selection. Selected days are what the save and remove commands
		/// act on.
		/// </summary>
		private void OnSelectPlanDay(ResourceScheduleDayViewModel day)
		{
			if (day.IsSelected)
			{
				day.IsSelected = false;
			}
			else
			{
				day.IsSelected = true;
			}
		}

		#endregion

		#region Private container class

		/// <summary>
		/// Include data needed to perform a failed updates.
		/// </summary>
		private class UpdateResourceMembershipContainer
		{
			/// <summary>
			/// Keeps what the background loop sends, plus the display name for the failure message
			/// and the employment id that is matched against change notifications.
			/// </summary>
			public UpdateResourceMembershipContainer(ResourceMembership resourceToUpdate, ViewPeriod periodToUpdate, string employee, int id)
			{
				this.ResourceToUpdate = resourceToUpdate;
				this.PeriodToUpdate = periodToUpdate;
				this.Employee = employee;
				this.EmployeeId = id;
			}

			public ResourceMembership ResourceToUpdate { get; private set; }
			public ViewPeriod PeriodToUpdate { get; private set; }
			public string Employee { get; private set; }
			public int EmployeeId { get; private set; }
		}
		#endregion
	}
}
