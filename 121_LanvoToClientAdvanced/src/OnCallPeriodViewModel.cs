/*
 * Edits an employee's on-call period. The constructor takes the dates from the first
 * on-call-enabled resource membership, or from the employee's first employment when there is none,
 * and it records the primary membership's organizational unit. On save, the employment's
 * memberships are resent by id, without any on-call ones. When IsActive is set, a full on-call
 * membership built from FromDate, ToDate and that unit is appended. The update runs through
 * DoAsyncWork, and OnEndSave is the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
	public class OnCallPeriodViewModel : EditableViewModel
	{

        /// <summary>
        /// Initializes a new instance of the OnCallPeriodViewModel class.
        /// </summary>
        public OnCallPeriodViewModel(ViewModel parent, Identifier id, Employee employee, Employment employment, IEnumerable<ResourceMembership> resources)
            : base(parent, true)
        {
            this.id = id;
			// Only the first on-call-enabled membership counts; this is null when none is enabled,
			// which selects the inactive branch below.
			this.currentResource = resources.Where(o => o.IsOnCallEnabled).FirstOrDefault();
			this.employee = employee;
			this.employment = employment;
			if (this.currentResource != null)
			{
                FromDate = this.currentResource.Created;
                ToDate = this.currentResource.Deleted;
				IsActive = true;
			}
			else
			{
                // Without an on-call membership the dates default to the employee's first
                // employment. With IsActive false, saving adds no on-call membership unless the
                // user turns it on.
                FromDate = employee.Employments.First().Created;
                ToDate = employee.Employments.First().Deleted;
				IsActive = false;
			}
			// The primary membership's unit becomes the unit of the on-call membership that
			// GetResourceMembership builds.
			this.primaryUnit = resources.Where(o => o.IsPrimary).FirstOrDefault().OrganizationalUnit;
		}

		protected override void OnBeginSave()
        {
            Employment updatedEmployement = null;
			var res = GetResourceMembership();

			// Every non-on-call membership of the stored employment is sent as a reference holding
			// only its id. The existing on-call one is left out here, so it is either re-added
			// from the edited values or not sent at all.
			updatedEmployement = new Employment { 
				Id = new Identifier[] {this.employment.Id.ToInternalIdentifier()},
				ResourceMemberships = this.employment.ResourceMemberships.Where(o => !o.IsOnCallEnabled).Select(r => new ResourceMembership { Id = new Identifier[] { r.Id.ToInternalIdentifier() } }).ToArray()
            };


            if(IsActive)
			{
                updatedEmployement.ResourceMemberships = updatedEmployement.ResourceMemberships.Concat(new ResourceMembership[] { res }).ToArray();
            }


            DoAsyncWork(() => {BocifModel.Current.Employments.Update(updatedEmployement, this.employment.Id.ToInternalIdentifier().ToString(), ViewPeriod.Always);}, () => { OnEndSave(); });
		}

        private ResourceMembership GetResourceMembership()
        {

            // Reuses the current on-call membership's id, or a null id for a new one; only the
            // primary unit's Id is copied.
            var newitem = new ResourceMembership
            {
                Id = (this.currentResource != null ? this.currentResource.Id : null),
                PlannedSchedule = null,
                IsPrimarySpecified = true,
                IsPrimary = false,
                IsAttestationDelegatedSpecified = false,
                IsAttestationDelegated = false,
                Created = this.FromDate,
                CreatedSpecified = true,
                Deleted = this.ToDate,
                DeletedSpecified = true,
                IsOnCallEnabled = this.IsActive,
                IsOnCallEnabledSpecified = true,
                OrganizationalUnit = new OrganizationalUnit{ Id = this.primaryUnit.Id }
            };

            return newitem;

        }


        public bool IsActive { get; set; }

        public DateTime FromDate
		{
			get { return GetPropertyValue<DateTime>(FromDateProperty); }
			set { SetPropertyValue(FromDateProperty, value); }
		}

        public DateTime ToDate
		{
			get { return GetPropertyValue<DateTime>(ToDateProperty); }
			set { SetPropertyValue(ToDateProperty, value); }
		}

        /// <summary>
        /// Gets the IDynamicProperty instance which represents the FromDate property.
        /// </summary>
        private static readonly IDynamicProperty FromDateProperty = RegisterProperty<DateTime>("FromDate", typeof(OnCallPeriodViewModel), false);

        /// <summary>
        /// Gets the IDynamicProperty instance which represents the ToDate property.
        /// </summary>
        private static readonly IDynamicProperty ToDateProperty = RegisterProperty<DateTime>("ToDate", typeof(OnCallPeriodViewModel), false);

		private Employment employment;
        private ResourceMembership currentResource;
	
		private Identifier id;
		private Employee employee;

		private OrganizationalUnit primaryUnit;
	}
}
