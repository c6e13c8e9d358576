using PRITANEX.Logger;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Entities;
using LanvoTo.Import;
using LanvoTo.Payroll;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.OnCall;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Used in the AccountTransactionDistribution report to allow us to indent transactions.
    /// </summary>
    public class AccountTransactionLevel
    {
        /// <summary>
        /// The hierarchical level of this account, indicated by an integer.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// The account transaction associated with this line of the report
        /// </summary>
        public AccountTransaction Transaction { get; set; }

    }
}
