/*
 * Treats two accounts as equal when both their name and group match, ignoring any other fields,
 * and exposes one shared instance through a static field, since the constructor is private.
 */
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AccountEqualityComparer : IEqualityComparer<Account>
    {
        public static readonly IEqualityComparer<Account> Instance = new AccountEqualityComparer();

        private AccountEqualityComparer()
        {
            
        }

        #region IEqualityComparer<Account> Members

        public bool Equals(Account x, Account y)
        {
            return x.Name == y.Name && x.Group == y.Group;
        }

        public int GetHashCode(Account obj)
        {
            return obj.Name.GetHashCode() ^ obj.Group.GetHashCode();
        }

        #endregion
    }
}
