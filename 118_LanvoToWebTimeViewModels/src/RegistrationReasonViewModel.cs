/*
 * Holds a registration reason's text, one selected identifier and a submit command for binding;
 * all three are fixed at construction.
 */
using System;
using System.Linq;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class RegistrationReasonViewModel
    {
        private String text;
        private Identifier id;
        private ICommand submitRegistration;

        public RegistrationReasonViewModel(RegistrationReason reason, ICommand submitRegistration)
        {
            text = reason.Text;
            // Takes the first identifier whose Source is null; First throws if none qualifies.
            id = reason.Id.Where(i => i.Source == null).First();
            this.submitRegistration = submitRegistration;
        }

        public ICommand SubmitRegistration { get { return submitRegistration; } }
        public String Text {get {return text;}}
        public Identifier Id {get{return id;}}
    }
}
