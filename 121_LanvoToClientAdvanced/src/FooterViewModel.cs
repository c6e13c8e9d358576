/*
 * Backs the footer, which shows the organization name, the current time and the signed-in user's
 * name. While requests are in progress, the organization name is replaced by progress text. A
 * one-second timer refreshes Time and clears progress text after 15 seconds without a new progress
 * event. The constructor loads the current employee asynchronously and keeps its first employment,
 * resource membership and unit. It also publishes the employee's identifier to CurrentEmployee.
 * GotoCurrentEmployee uses these cached objects to send view-state messages that select the unit
 * and the employee.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using Bocif = LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.Windows.Threading;
using System.Globalization;
using LanvoTo.WebTime.Bocif.Client;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    public class FooterViewModel : ViewModel
    {
        /// <summary>
        /// Fixed to sv-SE, so Time is formatted the same way whatever the machine's culture is.
        /// </summary>
        private CultureInfo defaultCulture;
        /// <summary>
        /// Ticks every second at SystemIdle priority on ModelDispatcher; each tick drives Time
        /// updates and the progress timeout.
        /// </summary>
        private DispatcherTimer timer;

        private LanvoTo.WebTime.Bocif.Organization organization;
        private Employee employee;
        private Employment employment;
        private ResourceMembership resourceMembership;
        /// <summary>
        /// Set together by OnEmployeeChanged: unit, resourceMembership and employment are non-null
        /// only when a first employment with a first membership was found.
        /// </summary>
        private OrganizationalUnit unit;

        /// <summary>
        /// While non-null, this text is returned by OrganizationName in place of the name.
        /// </summary>
        private string progress;
        private DateTime? lastProgress;
        /// <summary>
        /// Progress text older than this is cleared by OnTimeTick, even if no completion event
        /// arrives.
        /// </summary>
        private static readonly TimeSpan progressTimeout = TimeSpan.FromSeconds(15);

        public ICommand GotoCurrentEmployeeCommand { get; private set; }

        public FooterViewModel(ViewModel parent)
            : base(parent)
        {
            defaultCulture = new CultureInfo("sv-SE");
            timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.SystemIdle,
                OnTimeTick, ModelDispatcher);
            timer.Start();

            // Only the first organization is used for the name.
            organization = BocifModel.Current.Organizations.FirstOrDefault();
            GotoCurrentEmployeeCommand = new DelegateCommand(GotoCurrentEmployee);

            // Loads the signed-in user's employee, including employment, resource membership and
            // unit, so the footer can link to the unit without further calls.
            DoAsyncWork(
                delegate
                {
                    return BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(
                        OrganizationIdentifier.Default,
                        new EmployeeIdentifier[]
                        {
                            new EmployeeIdentifier
                            {
                                ItemElementName = LanvoTo.WebTime.Bocif.EmployeeIdentifierType.CurrentEmployee,
                                Item = new Object()
                            }
                        },
                        ViewPeriod.Now,
                        "employment/resourcemembership/organizationalunit");
                },
                (emps) =>
                {
                    // Receives the first returned employee, or null if none came back.
                    OnEmployeeChanged(emps.FirstOrDefault());
                });

            // Progress events are subscribed to only when a Notifications source exists.
            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.RequestProgress += OnRequestProgress;
            }
        }

        private void OnRequestProgress(object sender, RequestProgressEventArgs e)
        {
            // Completed equal to Total clears the text; otherwise, e.g. Completed 3, Total 4 and
            // ProgressPercentage 0.75 give "3/4" and 0.75 × 100 = 75, which {2:0.} shows as "75%".
            if (e.Completed == e.Total)
            {
                this.progress = null;
                this.lastProgress = null;
            }
            else
            {
                this.progress = string.Format("Arbetar - {0}/{1} - {2:0.}%", e.Completed, e.Total, e.ProgressPercentage * 100);
                this.lastProgress = DateTime.Now;
            }

            // Progress is shown through OrganizationName, so that is the property reported as
            // changed.
            RaisePropertyChangedEvent("OrganizationName");
        }

        public string OrganizationName
        {
            get
            {
                if (progress != null)
                    return progress;

                if (organization == null)
                    return null;

                return organization.Name;
            }
        }

        private void OnTimeTick(Object sender, EventArgs args)
        {
            RaisePropertyChangedEvent("Time");

            if (lastProgress != null)
            {
                // E.g. a last event at 10:00:00 is cleared by the first tick after 10:00:15.
                if (lastProgress.Value.Add(progressTimeout) < DateTime.Now)
                {
                    lastProgress = null;
                    progress = null;
                    RaisePropertyChangedEvent("OrganizationName");
                }
            }
        }

        public String Time
        {
            get
            {
                // The "f" pattern gives the full date with a short time in the sv-SE culture.
                return String.Format(defaultCulture, "{0:f}", DateTime.Now);
            }
        }

        /// <summary>
        /// A null employee clears the employee field without raising UserName, and the cached
        /// employment, membership and unit are left as they were.
        /// </summary>
        private void OnEmployeeChanged(Employee employee)
        {
            this.employee = employee;

            if (employee != null)
            {

                RaisePropertyChangedEvent("UserName");

                if (employee.Employments != null && employee.Employments.Any())
                {
                    // Only the first employment and its first resource membership are used.
                    employment = employee.Employments.First();
                    if (employment.ResourceMemberships != null && employment.ResourceMemberships.Any())
                    {
                        resourceMembership = employment.ResourceMemberships.First();
                        unit = resourceMembership.OrganizationalUnit;
                    }
                }

                // Publishes the identifier through the static CurrentEmployee holder so that it
                // can be read from elsewhere.
                CurrentEmployee.SetCurrentEmployee(employee.Id.ToInternalIdentifier());

            }

        }

        public String UserName
        {
            get
            {
                // Falls back to the localized administrator text only when the configured user
                // name equals "sysadm" ignoring case; otherwise it returns null.
                if (employee != null && employee.Name != null)
                {
                    return employee.Name.Format();
                }
                else if (string.Compare(BocifModel.Current.Settings.Username, "sysadm", true) == 0)
                {
                    return Localization.GetString("Text-SystemAdministrator");
                }

                return null;
            }
        }

        public void GotoCurrentEmployee()
        {
            // Does nothing until the employee and its unit have loaded, or when the unit's
            // identifier has no internal int.
            if (unit == null)
                return;

            int? unitId = unit.Id.ToInternalInt();
            if (unitId == null)
                return;

            // The unit selection is raised first, then the employee selection with its membership,
            // employment and employee ids; membership and employment are non-null here because
            // they are set together with unit.
            ViewState.RaiseOnChanged(this, new SelectOrganizationalUnitViewstateCommand
            {
                Id = unitId.Value
            });

            ViewState.RaiseOnChanged(this, new SelectedEmployeeChangedMessage
            {
                ResourceMembershipId = resourceMembership.Id.ToInternalInt(),
                EmploymentId = employment.Id.ToInternalInt(),
                EmployeeId = employee.Id.ToInternalInt()
            });
        }

    }
}
