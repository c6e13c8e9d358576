using System.Collections.Generic;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Hjälpklass som underlättar om man har behov av att söka upp
    /// de koder som ett konto skall konverteras till i en viss översättningsregim.
    /// </summary>
    public class AccountCodeHelper
    {
        /// <summary>
        /// Maps an internal account id to every pay code it converts to; one account can map to
        /// several codes, kept in input order.
        /// </summary>
        private readonly Dictionary<int, List<WebTime.Bocif.PayrollAccountCode>>
            mapWebTimeAccountId2ExternalAccountCode;

        /// <summary>
        /// Skapa en ny hjälpklass, skall konstrolleras med en instans av
        /// alla payroll coder i systemet.
        /// </summary>
        /// <param name="payrollAccountCodes"></param>
        public AccountCodeHelper(WebTime.Bocif.PayrollAccountCode[] payrollAccountCodes)
        {
            mapWebTimeAccountId2ExternalAccountCode = new Dictionary<int, List<WebTime.Bocif.PayrollAccountCode>>();
            foreach (var payrollAccountCode in payrollAccountCodes)
            {
                // Read before the type check, so a code whose Account is null throws here even
                // though it would be skipped anyway.
                var accountId = payrollAccountCode.Account.Id.ToInternalId();

                // Only time and unit accounts are indexed; codes on any other account kind are
                // dropped and later look like "no code".
                if (payrollAccountCode.Account is WebTime.Bocif.TimeAccount ||
                    payrollAccountCode.Account is WebTime.Bocif.UnitAccount)
                {
                    // Codes whose account id has no internal form are skipped silently rather than
                    // failing construction.
                    if (accountId.HasValue)
                    {
                        List<WebTime.Bocif.PayrollAccountCode> list = null;
                        // The first code seen for an account creates its list; later codes for the
                        // same account append to it, so duplicates are kept.
                        if (!mapWebTimeAccountId2ExternalAccountCode.TryGetValue(accountId.Value, out list))
                        {
                            list = new List<WebTime.Bocif.PayrollAccountCode>();
                            mapWebTimeAccountId2ExternalAccountCode.Add(accountId.Value, list);
                        }
                        list.Add(payrollAccountCode);
                    }
                }
            }
        }

        /// <summary>
        /// Sök om konto-id:t finns registrerat för översättning
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public bool HasAccountCode(int accountId)
        {
            return mapWebTimeAccountId2ExternalAccountCode.ContainsKey(accountId);
        }

        /// <summary>
        /// Hämta alla de koder som aktuellt konto skall översättas till.
        /// Om det INTE finns en matchning retuneras en tom lista.
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public List<WebTime.Bocif.PayrollAccountCode> GetAccountCodes(int accountId)
        {
            // An unknown id gives a fresh empty list instead of null or an exception, so callers
            // can iterate without checking.
            if (!HasAccountCode(accountId))
            {
                return new List<WebTime.Bocif.PayrollAccountCode>(0);
            }

            // The stored list itself is returned, so anything a caller adds or removes changes
            // what later lookups see.
            return mapWebTimeAccountId2ExternalAccountCode[accountId];
        }
    }
}
