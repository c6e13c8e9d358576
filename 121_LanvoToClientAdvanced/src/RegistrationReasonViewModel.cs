/*
 * Presents one registration reason as a menu leaf: text from the wrapped reason, always enabled,
 * no children, and a new RegistrationReason holding only the reason's Id.
 */
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced {
    public class RegistrationReasonViewModel : ViewModel, IRegistrationReasonSource {

        private RegistrationReason reason;

        public RegistrationReasonViewModel(ViewModel parent, RegistrationReason reason) : base(parent) {
            this.reason = reason;
        }

        public RegistrationReason RegistrationReason {
            get {
                // Each read builds a fresh object; the Id is passed through ToInternalInt and
                // ToIdentifierArray instead of being copied.
                return new RegistrationReason() {
                    Id = reason.Id.ToInternalInt().ToIdentifierArray()
                };
            }
        }

        public bool IsEnabled {
            get { return true;  }
        }

        public string Text {
            get {  return reason.Text; }
        }

        public IEnumerable<object> Reasons {
            get { yield break; }
        }

    }

}
