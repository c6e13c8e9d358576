/*
 * Tracks whether help is shown; CanShow reads the static HelpViewModel.IsHelpAvailable without any
 * change notification.
 */
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced {
    public class ToggleHelpViewModel : ViewModel {

        private bool isVisible;

        public ToggleHelpViewModel(ViewModel parent) : base(parent) {
            
        }

        public bool CanShow {
            get { return HelpViewModel.IsHelpAvailable; }
        }

        public bool IsVisible {
            get {
                return isVisible;
            }
            // Every set, even to the same value, raises IsVisible and sends a HelpVisibleMessage
            // through ViewState.
            set {
                isVisible = value;
                RaisePropertyChangedEvent("IsVisible");
                ViewState.RaiseOnChanged(this, new HelpVisibleMessage { IsVisible = value } );
            }
        }

    }
}
