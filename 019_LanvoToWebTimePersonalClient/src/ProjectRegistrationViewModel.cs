/*
 * Tab for starting work on a project activity. An activity selector loaded for today supplies the
 * activity, and a command posts an ActivityProgress stamped with the server clock's time.
 * PersonalClientViewModel builds this tab only under a project reporting licence. The tab uses
 * that parent for the clock, and the view service to show the success notification.
 */
using System;
using System.Windows.Input;
using PRITANEX.Collections;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class ProjectRegistrationViewModel : ManualClientEmployeeViewModel
    {
        private ICommand _registerProjectCommand;
        private ActivitySelectorViewModel _activitySelectorViewModel;
        /// <summary>
        /// Kept as the concrete parent so the command can read its ServerClock.
        /// </summary>
        private PersonalClientViewModel _parent;

        public ProjectRegistrationViewModel(PersonalClientViewModel parent, bool inheritWorker,  Employee employee)
            : base(parent, inheritWorker, employee)
        {
            // Set as a literal rather than through SR, so it stays the same whatever language is
            // chosen.
            Title = "Registrera projekt";
            _parent = parent;
            _registerProjectCommand = new DelegateCommand(OnRegisterProjectCommand);
            _activitySelectorViewModel = new ActivitySelectorViewModel(this, true, true, false);
            // The date is set before Refresh, so the first refresh already sees the current local
            // date.
            _activitySelectorViewModel.ActivityDate = DateTime.Now;
            _activitySelectorViewModel.Refresh(true);
        }

        public ActivitySelectorViewModel ActivitySelectorViewModel
        {
            get { return _activitySelectorViewModel; }
        }

        public string Title { get; set; }
        
        public ICommand RegisterProjectCommand
        {
            get { return _registerProjectCommand; }
        }

        /// <summary>
        /// Does nothing when no activity is selected. Otherwise the progress entry uses the
        /// employee's first employment and its first resource membership, so the employee must have
        /// at least one of each. The activity is referenced only by a new Identifier built from the
        /// text of the selected activity's id.
        /// </summary>
        void OnRegisterProjectCommand()
        {
            if (_activitySelectorViewModel.Activity != null)
            {
                // Creation runs asynchronously, and the success notification is shown only from
                // the completion callback. StartOrTime is read from the parent's server clock
                // inside the work lambda, not from the local clock.
                DoAsyncWork(() =>
                            BocifModel.Current.ActivityProgress.Create(new ActivityProgress()
                                                                           {
                                                                               ResourceMembership =
                                                                                   Employee.Employments[0].
                                                                                   ResourceMemberships[0],
                                                                               Item =
                                                                                   new Activity()
                                                                                       {
                                                                                           Id =
                                                                                               new Identifier[]
                                                                                                   {
                                                                                                       new Identifier(null,
                                                                                                                      _activitySelectorViewModel.
                                                                                                                          Activity.
                                                                                                                          Id.
                                                                                                                          ToString())
                                                                                                   }
                                                                                       },
                                                                               StartOrTime =
                                                                                   _parent.ServerClock.CurrentTime
                                                                           }),
                            () =>
                            ViewService.GetService<INotificationService>().DisplayNotification(
                                SR.GetString("Text-RegistrationSuccessful")));
            }
        }
    }
}
