/*
 * Wraps one reason group for the menu, keeping only reasons usable as TerminalAndManual or Both,
 * sorted by Position, each wrapped as a RegistrationReasonViewModel.
 */
namespace LanvoTo.Client.Advanced {
    using System.Collections.Generic;
    using System.Linq;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;

    public class RegistrationReasonGroupViewModel : ViewModel {

        private RegistrationReasonGroup group;
        private List<RegistrationReasonViewModel> reasons;

        public RegistrationReasonGroupViewModel(ViewModel parent, RegistrationReasonGroup group) : base(parent) {
            this.group = group;
            // A null Reason array leaves reasons null, which IsEnabled and Reasons treat as empty.
            if (group.Reason != null) {
                // Child view models get this view model's parent rather than this instance.
                this.reasons = group.Reason.Where(r => r.Usage == RegistrationUsage.TerminalAndManual || r.Usage == RegistrationUsage.Both).OrderBy(r => r.Position).Select(r => new RegistrationReasonViewModel(parent, r)).ToList();
            }
        }


        public string Text {
            get {
                return group.Text;
            }
        }

        public bool IsEnabled {
            // A group whose reasons were all filtered out by Usage also shows as disabled.
            get { return reasons != null && reasons.Count > 0; }
        }

        public IEnumerable<object> Reasons {
            get {
                if (this.reasons != null) {
                    foreach (var reason in this.reasons) {
                        yield return reason;
                    }
                }
            }
        }
    }
}
