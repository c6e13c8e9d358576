using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using PRITANEX.Localization;
using LanvoTo.WebTime;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// The row key of a AccountBalance
    /// </summary>
    public class AccountBalanceEntity
    {
        /// <summary>
        /// The id of the resource oid
        /// </summary>
        public int ResourceMembershipId { get; set; }

        /// <summary>
        /// The id of the account of this AccountBalance
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// The id of the organizational unit
        /// </summary>
        public int OrganizationalUnitId { get; set; }

        /// <summary>
        /// The Key fo this AccountBalance
        /// </summary>
        public AccountBalanceEntityHandler.AccountKey Key
        {
            get
            {
                // The key carries the unit id as well as the membership and account, so rows are
                // told apart by all three.
                return new AccountBalanceEntityHandler.AccountKey() { AccountId = AccountId, ResourceId = ResourceMembershipId, OrganizationalUnitId = OrganizationalUnitId };
            }
        }
    }
}
