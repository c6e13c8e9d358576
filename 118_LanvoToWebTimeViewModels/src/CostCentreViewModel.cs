/*
 * Wraps a resource membership for display: the constructor copies its converted identifier, its
 * organizational unit and a command, and the name properties read the unit on each access to build
 * one combined label.
 */
using System;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class CostCentreViewModel : ViewModel
    {
        private Identifier id;
        private OrganizationalUnit unit;
        private ICommand submitCostCentreRegistration;

        public CostCentreViewModel(ViewModel parent, ResourceMembership resource,
            ICommand submitCostCentreRegistration)
        {
            id = resource.Id.ToInternalIdentifier();
            unit = resource.OrganizationalUnit;
            this.submitCostCentreRegistration = submitCostCentreRegistration;
        }

        public ICommand SubmitCostCentreRegistration { get { return submitCostCentreRegistration; } }
        public Identifier Id { get { return id; } }
        public String CostCentreName { get { return unit.CostCentre == null ? null : unit.CostCentre.Name; } }
        public String UnitName { get { return unit.Name; } }

        /// <summary>
        /// With a cost centre present, its name is bracketed before the unit name, e.g. cost centre
        /// "A" and unit "B" give "[A] B"; otherwise only the unit name is shown.
        /// </summary>
        public String Text { get { return (CostCentreName == null) ? UnitName : "[" + CostCentreName + "] " + UnitName; } }
    }
}
