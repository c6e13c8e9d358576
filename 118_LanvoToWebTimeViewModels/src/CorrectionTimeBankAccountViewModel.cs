/*
 * Builds one summary line for each time account whose standard type shows a total balance, merging
 * all balances of the same account and giving its name and overall amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;


namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionTimeBankAccountViewModel : ViewModel
    {
        public static IEnumerable<CorrectionTimeBankAccountViewModel> FromResource(ResourceMembership resource, ViewModel parent)
        {
            // Balances are grouped by internal account id and ordered by group, then by the name
            // of each group's first balance. The query is deferred, so each enumeration builds new
            // view models.
            if (resource != null && resource.AccountBalance != null)
                return from a in resource.AccountBalance.OfType<TimeAccountBalance>()
                       where a.Account != null && CorrectionStandardAccountGroupModel.ShowsTotalBalance(a.Account.StandardType) 
                       group a by a.Account.Id.ToInternalInt().Value into g
                       orderby g.First().Account.Group, g.First().Account.Name
                       select new CorrectionTimeBankAccountViewModel(g, parent);
            return new CorrectionTimeBankAccountViewModel[0];
        }

        private IEnumerable<TimeAccountBalance> balances;

        public CorrectionTimeBankAccountViewModel(IEnumerable<TimeAccountBalance> balances, ViewModel parent)
            : base(parent, true)
        {
            this.balances = balances;
        }


        public string Name
        {
            // Uses the first balance's account name with a colon appended.
            get { return balances.First().Account.Name + ":"; }
        }

        public TimeSpan TotalAmount
        {
            get { return (from b in balances select XmlConvert.ToTimeSpan(b.Balance) + XmlConvert.ToTimeSpan(b.BalanceForward)).Sum(); }
        }
    }
}
