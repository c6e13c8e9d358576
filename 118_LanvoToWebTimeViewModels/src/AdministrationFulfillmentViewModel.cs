/*
 * Abstract base for a view model that shows and toggles one administration step on an interval:
 * approval, self-attest, attest or payroll. A derived class supplies Type and FulfillmentVerb and
 * fills the fulfillment state through the protected setters. Action combines Type and IsFulfilled
 * into a localized add or remove text. It appends a for-all text when HasSubFulfillments, which is
 * false in the base, is overridden to report children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using M3.Presentation.ViewModel;
using M3.Presentation;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public abstract class AdministrationFulfillmentViewModel : ViewModel
    {   
        public abstract AdministrationType Type
        {
            get;
        }
        
        public DateTime? IntervalDate
        {
            get;
            protected set;
        }
        
        public bool IsFulfilled
        {
            get;
            protected set;
        }
        
        public Employee Fulfiller
        {
            get;            
            protected set;
        }

        public bool IsDeputyFulfiller
        {
            get;
            protected set;
        }
        
        public DateTime? DateFulfilled
        {
            get;
            protected set;
        }


        public CorrectionAdministrationUnit OrganizationalUnit
        {
            get;         
            protected set;
        }

        public bool IsEnabled
        {
            get;
            protected set;
        }

        public int? ResourceMembershipId
        {
            get;      
            protected set;
        }


        public int? EmploymentId
        {
            get;      
            protected set;
        }

        public abstract string FulfillmentVerb
        {
            get;
        }
        
        public string FulfillerName
        {
            // This is null when no Fulfiller is set; otherwise it is the fulfiller's formatted
            // name.
            get { return (Fulfiller == null) ? null : Fulfiller.Name.Format(); }
        }

        public string Action
        {   
            get 
            { 
                // The result stays null for any Type outside the four cases below.
                var result = (string)null;                
                switch (this.Type)                 
                {
				case AdministrationType.Approval:
                    result = this.IsFulfilled ? Localization.GetString("Text-AdministrationRemoveApproval") : Localization.GetString("Text-AdministrationAddApproval");
                    break;
				case AdministrationType.SelfAttest:
                    result = this.IsFulfilled ? Localization.GetString("Text-AdministrationRemoveSelfAttest") : Localization.GetString("Text-AdministrationAddSelfAttest");
                    break;
				case AdministrationType.Attest:
                    result = this.IsFulfilled ? Localization.GetString("Text-AdministrationRemoveAttest") : Localization.GetString("Text-AdministrationAddAttest");
                    break;

				case AdministrationType.Payroll:
                    result = this.IsFulfilled ? Localization.GetString("Text-AdministrationRemovePayroll") : Localization.GetString("Text-AdministrationAddPayroll");
                    break;
                }

				// When result is still null, concatenation treats it as empty, so the text becomes
				// a leading space followed by the for-all text.
				if (this.HasSubFulfillments)
				{
					result = result + " " + Localization.GetString("Text-AdministrationActionForAll");
				}

                return result; 
            }
        }

		public IEnumerable<object> Fullfillments
		{
			get { return null; }
		}

        /// <summary>
        /// The base returns null here and false from HasSubFulfillments, so a derived class that
        /// exposes children must override both before Action adds the for-all text.
        /// </summary>
        public virtual IEnumerable<AdministrationFulfillmentViewModel> SubFulfillments
        {
            get { return null; }
        }

        public virtual bool HasSubFulfillments
        {
            get { return false;}
        }

        /// <summary>
        /// Only the interval date and the two ids are set here. IsFulfilled stays false, and
        /// Fulfiller, DateFulfilled and OrganizationalUnit stay null, until a derived class assigns
        /// them.
        /// </summary>
        protected AdministrationFulfillmentViewModel(ViewModel parent, DateTime? intervalDate, int? employment, int? resource)
            : base(parent)
		{
            this.IntervalDate = intervalDate;            
            this.EmploymentId = employment;
            this.ResourceMembershipId = resource;
		}
    }
}
