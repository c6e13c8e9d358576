using System.Linq;
using System.Windows.Forms;
using PRITANEX.Shared.Orm;
using PRITANEX.Logger;
using PRITANEX.Localization;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using System.Data.Linq;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Class that implements servers-side payroll transaction service methods.
    /// </summary>
    public partial class PayrollTransactionService : BocifService, IPayrollTransactionService
    {
        /// <summary>
        /// Short class name and service uri.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService";

        /// <summary>
        /// Constructor
        /// Creates a ServiceUri.
        /// </summary>
        public PayrollTransactionService()
            : base(ServiceUri)
        {
        }
        /// <summary>
        /// Creates payroll transaction from bocif argument.
        /// </summary>
        /// <param name="oid">The organization identifier.</param>
        /// <param name="payrollTransaction">PayrollTransaction object containing PayrollTransaction to create.</param>
        /// <param name="period">The view period.</param>
        /// <returns>The given PayrollTransaction.</returns>
        public PayrollTransaction CreatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period)
        {
            // As with the other write methods, the transaction is opened on the data context, not
            // by the query context.
            using (QueryContext.Create(this, oid, period, "IPayrollTransactionService.CreatePayrollTransaction"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {

                Resource.PayrollTransaction.Create(payrollTransaction);
                // Queued actions run here, before the database commit on the next line.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }

            // Returned after the context is disposed; it is the same object the caller passed in.
            return payrollTransaction;
        }
    }
}
