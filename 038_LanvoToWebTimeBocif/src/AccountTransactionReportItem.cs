/*
 * Pairs an account transaction with an employee as one report item.
 */
namespace LanvoTo.WebTime.Bocif
{
    public class AccountTransactionReportItem
    {
        public AccountTransaction    AccountTransaction{get;set;}
        public Employee    Employee{get;set;}
    }
}
