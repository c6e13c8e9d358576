/*
 * Represents one group of alerts that share a violation description, holding its employee rows, an
 * expand flag and a command that sends a reminder to every eligible employee in the group. The raw
 * description is kept as Key so AlertDialogViewModel can restore the expanded state after a
 * reload, while Description is the display form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using System.Windows;
using System.Windows.Input;

namespace LanvoTo.Client.Advanced
{
    public class AlertTypeViewModel : ViewModel
    {
        private string key;
        private string description;
        private List<AlertEmployeeViewModel> employees;
        private bool isExpanded;
        private string sendReminderCompleteAnimation;
        private string sendReminderAnimation;

        public AlertTypeViewModel(string description, IEnumerable<AlertEmployeeViewModel> employees)
        {
            // Key keeps the description untouched because the dialog matches it against new
            // groups; only Description has leading and trailing dots and spaces removed.
            this.key = description;
            this.description = description.Trim('.', ' ');
            // Rows are sorted by the employees' own default ordering and stored as a new list,
            // which Employees and Count then read.
            this.employees = employees.OrderBy( e => e ).ToList();
            this.SendReminderToAllCommand = new DelegateCommand( OnSendReminderToAllCommand );
        }

        private void OnSendReminderToAllCommand()
        {
            // Nothing is sent unless the user confirms the question in the message box.
            var result = ViewService.GetService<IMessageBoxService>().ShowYesNo( this, "Skicka e-post till alla i listan?" );

            if(result == MessageBoxResult.OK)
            {
                // The animation values go Run, then Stop together with the completion Run; each
                // set raises a change event so a bound view can react.
                this.SendReminderAnimation = "Run";

                foreach(AlertEmployeeViewModel e in employees)
                {
                    // Employees without an email address, or whose own command cannot run now, are
                    // skipped; each other employee gets one reminder through their own
                    // SendReminderCommand.
                    if (e.HasEmail && e.SendReminderCommand.CanExecute(null))
                    {
                        e.SendReminderCommand.Execute( null );
                    }
                }

                this.SendReminderAnimation = "Stop";
                this.SendReminderCompleteAnimation = "Run";
            }
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;

                RaisePropertyChangedEvent( "IsExpanded" );
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        public int Count
        {
            get
            {
                // Sums each employee row's Count; AlertDialogViewModel.TotalCount adds these up
                // across all groups.
                return employees.Sum(e => e.Count);
            }
        }

        public IEnumerable<AlertEmployeeViewModel> Employees
        {
            get
            {
                return employees;
            }
        }

        public string SendReminderCompleteAnimation
        {
            get
            {
                return sendReminderCompleteAnimation;
            }
            private set
            {
                this.sendReminderCompleteAnimation = value;
                RaisePropertyChangedEvent( "SendReminderCompleteAnimation" );
            }
        }

        public string SendReminderAnimation
        {
            get
            {
                return sendReminderAnimation;
            }
            private set
            {
                this.sendReminderAnimation = value;
                RaisePropertyChangedEvent( "SendReminderAnimation" );
            }
        }


        /// <summary>
        /// Set once in the constructor to run OnSendReminderToAllCommand.
        /// </summary>
        public ICommand SendReminderToAllCommand
        {
            get;
            private set;
        }
    }
}
