/*
 * Keeps the header's alert indicator in step with the selected salary period. A new period
 * interval or a time correction from the shared view state triggers a reload of alerts and
 * summaries, after which change notifications make bindings re-read the list, the flag and the
 * colour. The list yields a header row and at most 50 alerts. Choosing an alert broadcasts
 * view-state messages that move the rest of the UI to that employee and date, while the header row
 * or the show command opens one shared alert dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
	public class AlertListViewModel : ViewModel
	{
		/// <summary>
		/// Caps only the rows yielded after the header; the header still shows the full loaded
		/// count, so 80 loaded alerts show 80 in the header but only 50 rows.
		/// </summary>
		private const Int32 MaxDisplayAlerts = 50;

		private List<AlertViewModel> alerts;

		private ViewPeriod period;

		private System.Windows.Window alertWindow;

		private AlertLevel alertLevel;

		public Boolean HasAlerts { get; set; }

		public IEnumerable<AlertViewModel> Alerts
		{
			get
			{
				if ( HasAlerts )
				{
					yield return new AlertHeaderViewModel( this, alerts.Count );

					Int32 index = 0;

					foreach ( AlertViewModel alert in alerts )
					{
						yield return alert;

						// The counter is bumped after each yield, so the loop stops right after
						// the 50th alert; each enumeration starts over from the current list.
						if ( ( ++index ) == MaxDisplayAlerts )
						{
							break;
						}
					}
				}
			}
		}

		public String AlertColor
		{
			get
			{
				if ( !HasAlerts )
				{
					return "#ffffffff";
				}

				switch ( alertLevel )
				{
					case AlertLevel.Low:
						return "#F7F7F7";
					case AlertLevel.Medium:
						return "#F7931E";
					case AlertLevel.High:
						return "#F73E1E";
					default:
						return "#F7931E";
				}
			}
		}

		public ICommand GoToCommand { get; private set; }

		public ICommand ShowAlertWindowCommand { get; private set; }

		public AlertListViewModel( ViewModel parent )
			: base( parent )
		{
			ViewState.RegisterOnChanged<SalaryPeriodInterval>( OnViewStateChanged );
			// A time correction reloads with the period already held, without changing it.
			ViewState.RegisterOnChanged<TimeCorrectionUpdate>( ( object s, ViewStateChangedEventArgs<TimeCorrectionUpdate> e ) => OnRefresh() );
			GoToCommand = new DelegateCommand<AlertViewModel>( OnGoToAlert );
			ShowAlertWindowCommand = new DelegateCommand( OnOpenAlertWindow );
		}

		private void OnRefresh()
		{
			// Loads the period's alerts (capped at 101) and summaries in the background, and the result goes to
			// OnAlertsChanged.
			DoAsyncWork<AlertSummary[]>( () =>
			{
				// The whole list is replaced and assigned before the summaries return, so it is in
				// place when OnAlertsChanged raises notifications.
				alerts = BocifModel.Current.Alerts.GetAll( period ).Select( a => (AlertViewModel) new WorkdayIntervalViolationAlertViewModel( this, a ) ).ToList();
				return BocifModel.Current.AlertSummary.GetAll( period );
			}, OnAlertsChanged );
		}

		public void GoToFirstAlert()
		{
			if ( alerts != null && alerts.Any() )
			{
				OnGoToAlert( alerts.First() );
			}
		}

		private void OnAlertsChanged( AlertSummary[] alertSummary )
		{
			// Only the first summary is read, so the loaded array must hold at least one entry;
			// HasAlerts follows that summary, not the length of the list.
			HasAlerts = alertSummary.First().HasViolation;
			alertLevel = alertSummary.First().CurrentMaxLevel;
			RaisePropertyChangedEvent( "Alerts", "HasAlerts", "AlertColor" );
		}

		private void OnViewStateChanged( Object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> salaryPeriod )
		{
			period = new ViewPeriod( salaryPeriod.NewValue.Start, salaryPeriod.NewValue.End );
			OnRefresh();
		}

		private void OnGoToAlert( AlertViewModel alert )
		{
			if ( alert is WorkdayIntervalViolationAlertViewModel )
			{
				OnGoToAlertInternal( (WorkdayIntervalViolationAlertViewModel) alert );
			}
			else if ( alert is AlertHeaderViewModel )
			{
				OnOpenAlertWindow();
			}
		}

		private void OnGoToAlertInternal( WorkdayIntervalViolationAlertViewModel alert )
		{
			ViewState.RaiseOnChanged( this, new SelectOrganizationalUnitViewstateCommand { Id = alert.OrganizationalUnitId } );
			ViewState.RaiseOnChanged( this, new SelectedEmployeeChangedMessage { ResourceMembershipId = alert.ResourceMembershipId, EmploymentId = alert.EmploymentId, EmployeeId = alert.EmployeeId } );
			ViewState.RaiseOnChanged( this, new SelectedDetailView { View = DetailView.TimeCorrection } );
			ViewState.RaiseOnChanged( this, new HighlightedTime { Time = alert.Date } );
		}

		private void OnOpenAlertWindow()
		{
			// Only one dialog is kept: the Closed handler clears the field so the next call builds
			// a new one, and until then a repeat call just brings the open one forward.
			if ( alertWindow == null )
			{
				AlertDialogViewModel viewModel = new AlertDialogViewModel( period );

				alertWindow = ViewService.GetService<IDialogService>().CreateResizableDialog( viewModel, Localization.GetString( "Text-Alerts" ) );
				alertWindow.Closed += ( object s, EventArgs a ) => alertWindow = null;
				alertWindow.Show();
			}
			else
			{
				alertWindow.Activate();
			}
		}
	}
}
