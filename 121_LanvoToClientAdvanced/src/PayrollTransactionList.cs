/*
 * Loads payroll transactions for a view period through the Bocif model on a background call and
 * exposes them as bindable rows, and a command fetches and shows one transaction's report. Refresh
 * stores the period it loads, and the report command reuses that stored period, so reports follow
 * the most recent Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;

using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.Client.Advanced
{
    public class PayrollTransactionList : ViewModel
    {
        private List<PayrollTransaction> _transactions = new List<PayrollTransaction>();
        /// <summary>
        /// Stays ViewPeriod.Now until Refresh is called.
        /// </summary>
        private ViewPeriod _viewPeriod = ViewPeriod.Now;
        public ICommand ShowPayrollTransactionReportCommand { get; private set; }


        public PayrollTransactionList(ViewModel parent)
            : base(parent)
        {
            // The parameter is a row's id, and the command is disabled while IsBusy is true.
            ShowPayrollTransactionReportCommand = new DelegateCommand<string>((p) => OnShowPayrollTransactionReportCommand(p), (p) => !IsBusy);
        }

        /// <summary>
        /// The loaded transactions as the view shows them (the report's id, created, from and to): the generated
        /// PayrollTransaction holds fields, which WPF does not bind.
        /// </summary>
        public IEnumerable<object> PayrollTransactions
        {
            // A new projection list is built on every read.
            get { return _transactions.Select(t => new { Id = t.Id.ToInternalIdentifier().Value, t.PayrollCreated, t.From, t.To }).ToList(); }
        }

        private void OnTransactionsLoaded(PayrollTransaction[] transactions)
        {
            // The old list is replaced rather than merged, and the change event makes the view
            // read the projection again.
            _transactions = new List<PayrollTransaction>(transactions);
            this.RaisePropertyChangedEvent("PayrollTransactions");
        }


        private void OnShowPayrollTransactionReportCommand(string id)
        {
            // The report is fetched for the period the list was loaded for.
            DoAsyncWork<Report>(() => BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, "payrolltransaction",
                id, _viewPeriod), ReportHelper.ShowReport);
        }

        internal void Refresh(ViewPeriod viewPeriod)
        {
            // The period is stored before the load starts, so it changes even if the load never
            // completes.
            _viewPeriod = viewPeriod;
            // The null filter and details=false are passed as they stand.
            DoAsyncWork<PayrollTransaction[]>(() => BocifModel.Current.PayrollTransaction.GetAll(viewPeriod, (string)null,
                new Dictionary<string, string> { { "details", "false" } }), OnTransactionsLoaded);
        }


    }
}
