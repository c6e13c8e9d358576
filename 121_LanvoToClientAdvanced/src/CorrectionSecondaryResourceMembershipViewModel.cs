/*
 * Presents one resource membership as a display item, built either from the membership itself or
 * from a unit, primary flag and id. Equals and GetHashCode rest only on the membership id, while
 * IsSimilar matches items by their unit and cost centre name.
 */
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class CorrectionSecondaryResourceMembershipViewModel
    {
        int resourceMembershipId;
        bool isPrimary;
        private OrganizationalUnit organizationalUnit;
        ResourceMembership resourceMembership;

        public CorrectionSecondaryResourceMembershipViewModel(ViewModel parent, ResourceMembership _resourceMembership)
        {
            resourceMembership = _resourceMembership;
            // A missing Id becomes 0, so all memberships without an id count as equal to one
            // another.
            resourceMembershipId = (_resourceMembership.Id!= null? _resourceMembership.Id.ToInternalInt().Value :0);
            // Primary only when the flag is both specified and true.
            isPrimary = ( _resourceMembership.IsPrimarySpecified &&_resourceMembership.IsPrimary);
            organizationalUnit = _resourceMembership.OrganizationalUnit;
        }

        /// <summary>
        /// No membership is kept, so GetResourceMembership returns null for items built this way.
        /// </summary>
        public CorrectionSecondaryResourceMembershipViewModel(OrganizationalUnit unit, bool isPrimary, int resourceMembershipId)
        {
            this.resourceMembershipId = resourceMembershipId;
            this.isPrimary = isPrimary;
            this.organizationalUnit = unit;
        }


        public bool IsPrimary { get => isPrimary;   }

        public string OrganizationalUnitName { get => organizationalUnit == null? null : organizationalUnit.Name; }

        /// <summary>
        /// For a non-primary unit with a cost centre this shows only the cost centre name; without
        /// one it falls back to the unit name.
        /// </summary>
        public string ShortDescription { get =>IsPrimary ? Localization.GetString("Text-HomeCostCentre") : CostCentreName?? OrganizationalUnitName; }

        public string CostCentreName { get => organizationalUnit == null || organizationalUnit.CostCentre == null ? null : organizationalUnit.CostCentre.Name; }

        /// <summary>
        /// The id is also the hash code, so changing it while the item sits in a hashed collection
        /// makes it unfindable there.
        /// </summary>
        public int ResourceMembershipId { get => resourceMembershipId; set => resourceMembershipId = value; }

        public ResourceMembership GetResourceMembership
        {
            get => resourceMembership;
        }

        public override string ToString()
        {
            // Example: unit Ward A with cost centre 4100 gives "Ward A (4100)"; a primary
            // membership shows the localized home cost centre text instead.
            if (!IsPrimary)
                return CostCentreName == null ? OrganizationalUnitName :$"{OrganizationalUnitName} ({CostCentreName})";
            return Localization.GetString("Text-HomeCostCentre");
        }

        public override bool Equals(object obj)
        {
            return obj is CorrectionSecondaryResourceMembershipViewModel &&
                      ((CorrectionSecondaryResourceMembershipViewModel)obj).resourceMembershipId == resourceMembershipId;
        }

        public override int GetHashCode()
        {
            return resourceMembershipId;
        }

        /// <summary>
        /// Unlike Equals, ignores the id and primary flag and compares composed names, so two
        /// memberships in the same unit are similar.
        /// </summary>
        public bool IsSimilar(object obj)
        {
            if (obj is CorrectionSecondaryResourceMembershipViewModel)
            {
                string a = GetRealName();
                string b = ((CorrectionSecondaryResourceMembershipViewModel)obj).GetRealName();
                return  a == b;
            }
            return false;
        }

        private string GetRealName()
        {
            return CostCentreName == null ? OrganizationalUnitName : $"{OrganizationalUnitName} ({CostCentreName})";
        }
    }
}
