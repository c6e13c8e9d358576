/*
 * Shows an employee overview that holds an account overview for the employee's first id and a
 * test-notification command. It refreshes time banks whenever a ResultChange is raised on
 * ViewState; NewDeviationViewModel raises that change type after each successful save.
 */
using System.Linq;
using System.Text;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class OverviewViewModel : ManualClientEmployeeViewModel
    {      
        AccountOverviewViewModel accountOverview;

        /// <summary>
        /// ICommand implementation for TestNotificationCommand.
        /// </summary>
        public ICommand TestNotificationCommand { get; private set; }

        public OverviewViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker, employee)
        {
            this.TestNotificationCommand = new DelegateCommand(() => { ViewService.GetService<INotificationService>().DisplayNotification("Testnotifiering, inget att se!"); });
            // Takes the first id regardless of Source; if the employee has no ids, AccountOverview
            // stays null.
            var employeeId = employee.Id.EmptyIfNull().FirstOrDefault();
            if (employeeId != null)
            {
                this.AccountOverview = new AccountOverviewViewModel(this, true, employeeId);
            }

            // ResultChange notifications on ViewState trigger RefreshTimeBanks.
            ViewState.RegisterOnChanged<ResultChange>((s, a) => RefreshTimeBanks());
        }
        public AccountOverviewViewModel AccountOverview { get { return accountOverview; } set { accountOverview = value; RaisePropertyChangedEvent("AccountOverview"); } }

              
        public string Title
        {
            get
            {
                return Localization.GetString("Text-OverviewView");
            }
        }        
    }
}
