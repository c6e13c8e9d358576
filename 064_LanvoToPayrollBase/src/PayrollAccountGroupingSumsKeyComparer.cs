using System.Collections.Generic;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// En typad IEqualityComparer för <see cref="PayrollAccountGroupingSums"/> överensstämmer med
    /// den för PayrollAccountGroupingSumsKey.
    /// </summary>
    public class PayrollAccountGroupingSumsKeyComparer : IEqualityComparer<PayrollAccountGroupingSumsKey>
    {
        /// <summary>
        /// En statisk instans av komparatorn.
        /// </summary>
        public static readonly IEqualityComparer<PayrollAccountGroupingSumsKey> Instance =

            // det är ok, använder inte några statics i Instance initializern

            new PayrollAccountGroupingSumsKeyComparer();

        /// <summary>
        /// Hämta en nyckel för ett visst element i listan i <see cref="PayrollAccountGroupingSums.Group"/>.
        /// </summary>
        /// <param name="accountGroupingSums"></param>
        /// <returns></returns>
        public static PayrollAccountGroupingSumsKey GetKeyFrom(PayrollAccountGroupingSums accountGroupingSums)
        {
            // The key pairs the external code with the internal account id, so sums are grouped
            // per code and per account together.
            return new PayrollAccountGroupingSumsKey()
                       {
                           Code = accountGroupingSums.AccountCode.Code,
                           AccountId = accountGroupingSums.AccountCode.Account.Id.ToInternalId()
                       };
        }

        /// <summary>
        /// Both keys must be non-null and x.Code must be non-null, or this throws; a null AccountId
        /// equals another null AccountId.
        /// </summary>
        public bool Equals(PayrollAccountGroupingSumsKey x, PayrollAccountGroupingSumsKey y)
        {
            return x.AccountId == y.AccountId && x.Code.Equals(y.Code);
        }

        /// <summary>
        /// XOR of the two hashes; keys that are equal under Equals always give the same hash here,
        /// and a null Code throws.
        /// </summary>
        public int GetHashCode(PayrollAccountGroupingSumsKey obj)
        {
            return obj.Code.GetHashCode() ^ obj.AccountId.GetHashCode();
        }
    }
}
