/*
 * Holds small helpers and the view model behind application-wide commands. The selectable wrappers
 * pair a contract or rule with an IsSelected flag, and the comparers let LINQ set operations and
 * dictionaries treat two items as equal when their names match, whatever the instances.
 * GlobalCommandViewModel keeps the MainWindowModel that owns it and forwards each command to a
 * sibling: next alert to the header's alert list, current employee to the footer, detail views
 * through the shared view state, and period steps to the organization view's salary period
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Collections.ObjectModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;
using System.Windows.Input;
using System.Windows;
using System.Collections;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Name reads through to the contract, so Contract must be set before Name is read; IsSelected
    /// is a plain property with no change notification.
    /// </summary>
    public class SelectableContract
    {
        public Contract Contract { get; set; }
        public ObservableCollection<SelectableRule> Rules { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get { return Contract.Name; } }
    }

    public class SelectableRule
    {
        public ContractRule Rule { get; set; }
        public string Name { get { return Rule.Name; } }
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Equality and hash both use Name alone, so two distinct objects with the same name count as
    /// one, and Name must be non-null for hashing.
    /// </summary>
    public class NamedPeriodComparer : IEqualityComparer<NamedPeriod>
    {
        public bool Equals( NamedPeriod x, NamedPeriod y )
        {
 	        return x.Name == y.Name;
        }

        public int GetHashCode( NamedPeriod obj )
        {
 	        return obj.Name.GetHashCode();
        }
    }

    public class ScheduleIntervalTypeComparer : IEqualityComparer<ScheduleIntervalType>
    {
        public bool Equals( ScheduleIntervalType x, ScheduleIntervalType y )
        {
            return x.Name == y.Name;
        }

        public int GetHashCode( ScheduleIntervalType obj )
        {
            return obj.Name.GetHashCode();
        }
    }

    public class PlannedScheduleComparer : IEqualityComparer<PlannedSchedule>
    {
        public bool Equals( PlannedSchedule x, PlannedSchedule y )
        {
            return x.Name == y.Name;
        }

        public int GetHashCode( PlannedSchedule obj )
        {
            return obj.Name.GetHashCode();
        }
    }

    public class AccountGroupComparer : IEqualityComparer<WebTime.Bocif.AccountGroup>
    {
        public bool Equals( WebTime.Bocif.AccountGroup x, WebTime.Bocif.AccountGroup y )
        {
            return x.Name == y.Name;
        }

        public int GetHashCode( WebTime.Bocif.AccountGroup obj )
        {
            return obj.Name.GetHashCode();
        }
    }

    public class AccountComparer : IEqualityComparer<WebTime.Bocif.Account>
    {
        public bool Equals(WebTime.Bocif.Account x, WebTime.Bocif.Account y)
        {
            // An account is matched on Name and Group together; the hash joins both into one
            // string, so equal accounts hash alike and any clash of joined strings is settled by
            // Equals.
            return x.Name == y.Name && x.Group == y.Group;
        }

        public int GetHashCode(WebTime.Bocif.Account obj)
        {
            return (obj.Name + obj.Group).GetHashCode();
        }
    }

    public class SalaryPeriodComparer : IEqualityComparer<SalaryPeriod>
    {
        public bool Equals( SalaryPeriod x, SalaryPeriod y )
        {
            return x.Name == y.Name;
        }

        public int GetHashCode( SalaryPeriod obj )
        {
            return obj.Name.GetHashCode();
        }
    }

    public class RightsGroupComparer : IEqualityComparer<WebTime.Bocif.RightsGroup>
    {
        public bool Equals( WebTime.Bocif.RightsGroup x, WebTime.Bocif.RightsGroup y )
        {
            return x.Name == y.Name;
        }

        public int GetHashCode( WebTime.Bocif.RightsGroup obj )
        {
            return obj.Name.GetHashCode();
        }
    }

    public class GlobalCommandViewModel : ViewModel
    {
        private MainWindowModel mainWindowModel;

        public System.Windows.Input.ICommand GotoNextAlertCommand
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand GotoCurrentEmployeeCommand
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand GotoDetailViewCommand
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand GotoViewPeriodCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The commands reach the header, selector and footer through the stored main window model
        /// only when they run, so those siblings need to exist by then, not at construction.
        /// </summary>
        public GlobalCommandViewModel( MainWindowModel mainWindowModel )
            : base( mainWindowModel )
        {
            this.mainWindowModel = mainWindowModel;

            GotoNextAlertCommand = new DelegateCommand( OnGotoNextAlert );
            GotoCurrentEmployeeCommand = new DelegateCommand( OnGotoCurrentEmployee );
            GotoDetailViewCommand = new DelegateCommand<String>( OnGotoDetailView );
            GotoViewPeriodCommand = new DelegateCommand<String>( OnGotoViewPeriod );
        }

        /// <summary>
        /// Moves to the first loaded alert; nothing happens when no alerts are loaded yet.
        /// </summary>
        private void OnGotoNextAlert()
        {
            mainWindowModel.HeaderViewModel.AlertListViewModel.GoToFirstAlert();
        }

        private void OnGotoCurrentEmployee()
        {
            mainWindowModel.FooterViewModel.GotoCurrentEmployee();
        }

        private void OnGotoDetailView(String viewName)
        {
            // The parameter must be the exact, case-sensitive name of a DetailView member, or
            // Enum.Parse throws.
            DetailView view = (DetailView) Enum.Parse( typeof( DetailView ), viewName );
            ViewState.RaiseOnChanged( this, new SelectedDetailView() { View = view } );
        }


        private void OnGotoViewPeriod( string period )
        {
            // Uses the first organization view among the selector's models; with none, or without
            // a salary period view model, the command does nothing, as it does for any period
            // string not listed below.
            OrganizationViewModel viewModel = mainWindowModel.SelectorViewModel.Models.OfType<OrganizationViewModel>().FirstOrDefault();

            if (viewModel == null) return;

            if (viewModel.SalaryPeriodViewModel != null)
            {
                switch( period )
                {
                    case "PreviousInterval":
                        viewModel.SalaryPeriodViewModel.SelectPreviousIntervalCommand.Execute( null );
                        break;

                    case "PreviousWeek":
                        viewModel.SalaryPeriodViewModel.SelectPreviousWeekCommand.Execute( null );
                        break;

                    case "NextInterval":
                        viewModel.SalaryPeriodViewModel.SelectNextIntervalCommand.Execute( null );
                        break;

                    case "NextWeek":
                        viewModel.SalaryPeriodViewModel.SelectNextWeekCommand.Execute( null );
                        break;
                }
            }
        }
    }
}
