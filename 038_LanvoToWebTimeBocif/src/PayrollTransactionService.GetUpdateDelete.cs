/*
 * Reads, updates and deletes payroll transactions for one organisation and view period. Each
 * method opens a query context labelled with its service operation name and then a database scope.
 * Reads use a batch. Writes use a transaction in which the resource change is applied, the query
 * context is committed, and then the database transaction is committed.
 */
using System.Collections.Generic;
using LanvoTo.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Reading, changing and deleting payroll transactions (the rest of the service).
    /// </summary>
    public partial class PayrollTransactionService
    {
        /// <summary>
        /// Looks up the transactions by the given identifiers through the shared resource lookup,
        /// inside one batch.
        /// </summary>
        public PayrollTransaction[] GetPayrollTransactions(OrganizationIdentifier oid, Identifier[] payrollTransactionIds, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollTransactionService.GetPayrollTransactions"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                return ServiceResourceCalls.GetByIdentifiers<PayrollTransaction>(Resource.PayrollTransaction, payrollTransactionIds, null);
            }
        }

        public void UpdatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollTransactionService.UpdatePayrollTransaction"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.PayrollTransaction.Update(payrollTransaction);
                // The query context is committed while the database transaction is still open, and
                // the database commit follows it. Keep this order within the transaction scope.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeletePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollTransactionService.DeletePayrollTransaction"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Follows the same sequence as UpdatePayrollTransaction: change the resource,
                // commit the query context, then commit the database.
                Resource.PayrollTransaction.Delete(payrollTransaction);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
