/*
 * Pairs a project report account with a list of account transactions.
 */
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
    public class ProjectReportAccountSummary
    {
        public ProjectReportAccount    ProjectReportAccount;
        public List<AccountTransaction>    AccountTransactions;
    }
}
