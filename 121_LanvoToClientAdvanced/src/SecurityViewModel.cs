/*
 * Gives the view a sign-out command; executing it calls BocifModel.Clear, and the view model keeps
 * no state of its own.
 */
using System.Windows.Input;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced {
    public class SecurityViewModel : ViewModel {

        public SecurityViewModel(ViewModel parent) : base(parent) {
            this.SignOutCommand = new DelegateCommand(OnSignOut);
        }

        /// <summary>
        /// Interactaction logic for logging out
        /// </summary>
        private void OnSignOut() {
            BocifModel.Clear();
        }
        public ICommand SignOutCommand { get; private set; }

    }

}
