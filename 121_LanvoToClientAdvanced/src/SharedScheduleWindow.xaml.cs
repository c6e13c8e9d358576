/*
 * Loads shared weekly schedules and named periods for the current period into two observable
 * collections, and opens an edit dialog for a chosen schedule. The schedule list ends with a
 * separator and an "add" entry. Choosing that entry creates a new weekly schedule view model
 * instead of editing it. The date-set collection is passed to every schedule view model, so they
 * all see the same seven weekday entries and named-period entries. Saving closes the open dialog
 * and reloads both lists, and closing the dialog without saving reloads them as well.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Printing;
using System.Windows.Xps;
using LanvoTo.Client;
using LanvoTo.WebTime.Bocif;
using System.Collections.ObjectModel;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using System.Windows.Input;

namespace LanvoTo.Client.Advanced
{
	public static class SharedScheduleDefaults
	{
		public static readonly String AttendanceIntervalName = "Planerad närvaro";
		public static readonly String AttendanceIntervalCategory = "Närvaro";
		public static readonly String HolidaySetName = "Lediga Dagar";
	}

	public class SharedScheduleCollectionViewModel : M3.Presentation.ViewModel.ViewModel
	{
		private ObservableCollection<Object> schedules;
        private ObservableCollection<WeeklyScheduleDateSetViewModel> weeklyDateSets;
		/// <summary>
		/// The dialog opened by OnEditSchedule, or null when none is open; OnScheduleSaved closes
		/// it and clears it.
		/// </summary>
		private Window window;

		public ICommand EditScheduleCommand { get; private set; }

		public SharedScheduleCollectionViewModel( M3.Presentation.ViewModel.ViewModel parent ) : base(parent)
        {
			EditScheduleCommand = new M3.Presentation.ViewModel.DelegateCommand<SharedSheduleViewModel>( OnEditSchedule );
			schedules = new ObservableCollection<Object>();
            weeklyDateSets = new ObservableCollection<WeeklyScheduleDateSetViewModel>();
			
            OnRefresh();
        }

        /// <summary>
        /// The two loads start independently and append in their callbacks, so schedule view models
        /// may receive the date-set collection before it has been filled.
        /// </summary>
        private void OnRefresh()
		{
			schedules.Clear();
            DoAsyncWork( () => BocifModel.Current.GetPlannedScheduleService()
                .GetPlannedSchedulesWithInclude( OrganizationIdentifier.Default, (Identifier[])null, "plannedscheduledetails", ViewPeriod.Now ),
                    ( PlannedSchedule[] s ) => OnSchedulesLoaded( s ) );

            weeklyDateSets.Clear();
            DoAsyncWork( () => BocifModel.Current.GetNamedPeriodService()
                .GetNamedPeriods( OrganizationIdentifier.Default, ViewPeriod.Now ),
                    ( NamedPeriod[] n ) => OnNamedPeriodsLoaded( n ) );
        }

		private void OnSchedulesLoaded( PlannedSchedule[] plannedSchedules )
		{
			if ( plannedSchedules != null )
			{
				// Only WeeklySchedule instances are listed. The separator and "add" entry are
				// appended only when the service returned a non-null array.
				foreach ( WeeklySchedule p in plannedSchedules.OfType<WeeklySchedule>() )
				{
					schedules.Add( new WeeklyScheduleViewModel( this, p, weeklyDateSets ) );
				}
                schedules.Add( new Separator() );
                schedules.Add( new NewSharedSheduleViewModel( this ) );
            }
		}

        private void OnNamedPeriodsLoaded( NamedPeriod[] periods )
        {
            // Adds seven day entries numbered 1 to 7 with no name, followed by one entry per
            // matching named period, which has a name and no number.
            for ( int i = 1; i <= 7; i++ )
            {
                weeklyDateSets.Add( new WeeklyScheduleDateSetViewModel( this, i, null ) );
            }
            // A named period is kept only if its category is flagged as specified and is
            // FlexGroup, Team or Schedule.
            foreach ( NamedPeriod np in periods.Where( p => p.CategorySpecified && IsWeeklyNamedPeriodCategory( p.Category ) ) )
            {
                weeklyDateSets.Add( new WeeklyScheduleDateSetViewModel( this, null, np.Name ) );
            }
        }

        private static Boolean IsWeeklyNamedPeriodCategory( NamedPeriodCategory category )
        {
            switch ( category )
            {
                case NamedPeriodCategory.FlexGroup:
                case NamedPeriodCategory.Team:
                    return true;
                default:
                    return category == NamedPeriodCategory.Schedule;
            }
        }

		public void OnScheduleSaved()
		{
			if ( window != null )
			{
				// Setting DialogResult to true makes ShowDialog in OnEditSchedule return true, so
				// that method skips its own refresh; this method refreshes instead.
				window.DialogResult = true;
				window.Close();
				window = null;
			}

			OnRefresh();
		}

        private void OnEditSchedule(SharedSheduleViewModel schedule)
        {

			if ( schedule is NewSharedSheduleViewModel )
			{
				// The "add" entry is replaced by a fresh weekly schedule with a default name, so
				// the "add" entry itself is never edited.
				schedule = new WeeklyScheduleViewModel( this, "Nytt schema", weeklyDateSets );
			}

			window = ViewService.GetService<IDialogService>().CreateDialog(  schedule, Localization.GetString("Text-EditSchedule") );
             // Any result other than true, such as closing the dialog, reloads both lists from the
             // services.
             if ( window.ShowDialog() != true )
            {
				OnRefresh();
			}
		}

		public ObservableCollection<Object> Schedules
		{
			get { return schedules; }
		}

        public ObservableCollection<WeeklyScheduleDateSetViewModel> WeeklyDateSets
        {
            get { return weeklyDateSets; }
        }
	}

	public abstract class SharedSheduleViewModel : M3.Presentation.ViewModel.ViewModel
	{
		/// <summary>
		/// Stays null for a schedule created through the "add" entry.
		/// </summary>
		private Nullable<int> id;
		private String name;

		public ICommand SaveCommand { get; protected set; }

		public SharedSheduleViewModel( M3.Presentation.ViewModel.ViewModel parent, Nullable<int> id, String name )
			: base(parent)
		{
			this.id = id;
			this.name = name;

			// Save uses the virtual hooks; in this base class saving does nothing and is always
			// allowed.
			SaveCommand = new DelegateCommand( OnSave, OnCanSave );
		}

		protected virtual void OnSave()
		{
		}

		protected virtual Boolean OnCanSave()
		{
			return true;
		}

		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				RaisePropertyChangedEvent( "Name" );
			}
		}

		protected Nullable<int> Id
		{
			get { return id; }
			set { id = value; }
		}
	}

	/// <summary>
	/// Stands for the "add" action in the list and is recognised by type in OnEditSchedule.
	/// </summary>
	public class NewSharedSheduleViewModel : SharedSheduleViewModel
	{
		public NewSharedSheduleViewModel( M3.Presentation.ViewModel.ViewModel parent )
			: base( parent, null, "Lägg till" )
		{
		}
	}
}
