/*
 * Supplies the fixed in/out choice for the registration menu: always enabled, with no sub-reasons
 * and a null RegistrationReason, so a registration made from it carries no reason.
 */
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced {

    public class InOutRegistrationReasonViewModel : ViewModel, IRegistrationReasonSource {

        public InOutRegistrationReasonViewModel(ViewModel parent) : base(parent) {
        }
        
        public RegistrationReason RegistrationReason {
            get { return null; }
        }

        public bool IsEnabled {
            get { return true; }
        }

        public string Text {
            get { return "Kom / Gå"; }
        }

        public IEnumerable<object> Reasons {
            get { yield break; }
        }

    }
}
