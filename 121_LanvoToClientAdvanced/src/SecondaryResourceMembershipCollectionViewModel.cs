/*
 * Edits an employment's secondary resource memberships, those that are neither primary nor
 * on-call, as SecondaryResourceMembershipViewModel rows. The constructor records the primary
 * membership's id and the ids of the other primary or on-call memberships, so a save can resend
 * them by id, unedited, beside the edited rows. CreateItem supplies new non-primary rows starting
 * today with no end date. OnBeginSave sends the assembled set to the employments service through
 * DoAsyncWork and then calls OnEndSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
	public class SecondaryResourceMembershipCollectionViewModel : EditableCollectionViewModel<ResourceMembershipViewModel>
	{
		/// <summary>
		/// Initializes a new instance of the SecondaryResourceMembershipCollectionViewModel class.
		/// </summary>
		public SecondaryResourceMembershipCollectionViewModel(ViewModel parent, Employment employment, IEnumerable<ResourceMembership> resourceMemberships)
			: base(parent, true)
		{
			this.employment = employment;

			var primaryResourceMembership = resourceMemberships.FirstOrDefault(r => (r.IsPrimarySpecified && r.IsPrimary));
			// This stays null when no membership is flagged primary with its Specified flag set;
			// the save still sends an entry carrying this id.
			this.primaryResourceMembershipId = primaryResourceMembership == null ? null : primaryResourceMembership.Id.ToInternalIdentifier();
			this.oncallResourceMembershipId = resourceMemberships.Where(r => (r.IsOnCallEnabledSpecified && r.IsOnCallEnabled)).Select(r => r.Id.ToInternalIdentifier()).FirstOrDefault();
			// Membership objects are compared by reference, so only the primary instance found
			// above is excluded. An on-call membership lands in this list, and so would a second
			// primary one.
			this.otherExcludedResourceMembershipIds = resourceMemberships.Where(r => r != primaryResourceMembership && (r.IsPrimary || r.IsOnCallEnabled)).Select(r => r.Id.ToInternalIdentifier()).ToList();

            // Rows are only the memberships that are neither primary nor on-call, judged by the
            // flags alone without their Specified counterparts.
            AddRange(resourceMemberships.Where(r => (!r.IsPrimary && !r.IsOnCallEnabled)).Select(r => new SecondaryResourceMembershipViewModel(this, r, employment)));
		}

		protected override ResourceMembershipViewModel CreateItem()
		{
			// With DeletedSpecified false the end date is marked as unset, even though Deleted
			// holds DateTime.MaxValue.
			var item = new ResourceMembership()
			{
				Created = DateTime.Today,
				CreatedSpecified = true,
				Deleted = DateTime.MaxValue,
				DeletedSpecified = false,
				IsPrimarySpecified = true,
				IsPrimary = false,
				IsAttestationDelegatedSpecified = true,
				IsAttestationDelegated = true,
				IsPayrollDelegatedSpecified = true,
				IsPayrollDelegated = false
			};

			return new SecondaryResourceMembershipViewModel(this, item, employment);
		}

		/// <summary>
		/// The update is sent as the full membership set: the primary id first, then every listed
		/// row, then the ids of every other primary or on-call membership.
		/// </summary>
		protected override void OnBeginSave()
		{
			Employment updatedEmployement = new Employment
			{
				Id = new Identifier[] {employment.Id.ToInternalIdentifier()},
				ResourceMemberships = new ResourceMembership[]
				{
					new ResourceMembership{Id = new Identifier[] {this.primaryResourceMembershipId}}
				}.Concat(this.Select(r => r.GetResourceMembership())).ToArray()
			};

            // Without other primary or on-call memberships nothing is appended for them.
            if (this.otherExcludedResourceMembershipIds.Count > 0)
                updatedEmployement.ResourceMemberships = updatedEmployement.ResourceMemberships.Concat(
					this.otherExcludedResourceMembershipIds.Select(id => new ResourceMembership{Id = new Identifier[] {id}})
				).ToArray();

			DoAsyncWork(() => BocifModel.Current.Employments.Update(updatedEmployement, employment.Id.ToInternalIdentifier().ToString(), ViewPeriod.Always), () => OnEndSave());
		}

		private Employment employment;
		private Identifier primaryResourceMembershipId;
		private Identifier oncallResourceMembershipId;
		private List<Identifier> otherExcludedResourceMembershipIds;
	}
}
