/*
 * Builds display models for the accounts found in correction transactions, resource workday
 * transactions, resource balances and project transactions. Each static factory flattens its
 * source to Account objects, drops null accounts, removes duplicates with AccountEqualityComparer,
 * sorts by group and then by name, and wraps each account in a new model bound to the given
 * parent. A model exposes the wrapped account's name, group, standard type and kind, a highlight
 * flag that raises a change notification, and an isTotal flag fixed at construction. The factories
 * return deferred LINQ queries, so every enumeration reads the source again and creates fresh
 * model instances; a highlight set on one enumeration's items is not seen on the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PRITANEX.Collections;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels {
    public class CorrectionAccountModel : ViewModel {
        // Liefert ein kombiniertes Array aus allen aufgetauchten Transaktionskonten.
        public static IEnumerable<CorrectionAccountModel> FromTransactions(IEnumerable<CorrectionAccountTransactionViewModel> transactions, ViewModel parent) {
            // Only transactions that carry an account contribute. Every result is built as a
            // non-total model.
            return transactions
                .Where(t => t.Account != null)
                .Select(t => t.Account)
                .Distinct(AccountEqualityComparer.Instance)
                .OrderBy(a => a.Group)
                .ThenBy(a => a.Name)
                .Select(a => new CorrectionAccountModel(parent, a, false));
        }

        // Liefert ein kombiniertes Array aus allen aufgetauchten Ressourcenkonten.
        public static IEnumerable<CorrectionAccountModel> FromResourceTransactions(IEnumerable<ResourceMembership> resources, ViewModel parent) {
            // Walks resource, then workday, then interval, then transactions. Only each resource's
            // Workdays collection is null-checked, so the WorkdayIntervals and AccountTransactions
            // collections below it must not be null. Time and unit transaction accounts are
            // concatenated before Distinct, so they are deduplicated and sorted together as one
            // list.
            return resources
                .Where(r => r.Workdays != null)
                .SelectMany(r =>
                    r.Workdays
                        .SelectMany(wd =>
                            wd.WorkdayIntervals
                                .SelectMany(wi =>
                                    wi.AccountTransactions.OfType<TimeAccountTransaction>()
                                        .Where(at => at.Account != null)
                                        .Select<TimeAccountTransaction, Account>(at => at.Account)
                                        .Concat(
                                            wi.AccountTransactions.OfType<UnitAccountTransaction>()
                                                .Where(at => at.Account != null)
                                                .Select<UnitAccountTransaction, Account>(at => at.Account)
                                        )
                                )
                        )
                )
                .Distinct(AccountEqualityComparer.Instance)
                .OrderBy(a => a.Group)
                .ThenBy(a => a.Name)
                .Select(a => new CorrectionAccountModel(parent, a, false));
        }

        // Liefert ein kombiniertes Array aus allen aufgetauchten Gesamtsummenkonten. Bei isTotal == false werden Konten mit leerem Saldo herausgefiltert.
        public static IEnumerable<CorrectionAccountModel> FromResourceBalances(IEnumerable<ResourceMembership> resources, ViewModel parent, bool isTotal, Func<StandardAccountType, bool> filter) {
            // When isTotal is false, empty balances are dropped: time balances are parsed as XML
            // duration strings with XmlConvert.ToTimeSpan and kept only if not TimeSpan.Zero, and
            // unit balances are kept only if not 0. For example, a zero unit balance is skipped
            // for a normal list but kept for a total list. A balance string that XmlConvert cannot
            // parse throws FormatException when the query is enumerated. A null filter admits
            // every standard type; otherwise the account's StandardType must pass it. isTotal is
            // also passed on to every model.
            return resources
                .Where(r => r.AccountBalance != null)
                .SelectMany(r =>
                    r.AccountBalance.OfType<TimeAccountBalance>()
                        .Where(tb => tb.Account != null && (isTotal || XmlConvert.ToTimeSpan(tb.Balance) != TimeSpan.Zero) && (filter == null || filter(((Account)tb.Account).StandardType)))
                        .Select<TimeAccountBalance, Account>(tb => tb.Account)
                        .Concat(
                            r.AccountBalance.OfType<UnitAccountBalance>()
                                .Where(ub => ub.Account != null && (isTotal || ub.Balance != 0L) && (filter == null || filter(((Account)ub.Account).StandardType)))
                                .Select<UnitAccountBalance, Account>(ub => ub.Account)
                        )
                )
                .Distinct(AccountEqualityComparer.Instance)
                .OrderBy(a => a.Group)
                .ThenBy(a => a.Name)
                .Select(a => new CorrectionAccountModel(parent, a, isTotal));
        }
        
        // Liefert ein kombiniertes Array aus allen aufgetauchten Projektkonten.
        public static IEnumerable<CorrectionAccountModel> FromProjects(IEnumerable<ResourceMembership> resources, ViewModel parent) {
            // Only time transactions that have both an account and an Activity count here. Unit
            // transactions are ignored.
            return resources
                .Where(r => r.Workdays != null)
                .SelectMany(r =>
                    r.Workdays
                        .SelectMany(wd => 
                            wd.WorkdayIntervals
                                .SelectMany(wi => 
                                    wi.AccountTransactions.OfType<TimeAccountTransaction>()
                                        .Where(at => at.Account != null && at.Activity != null)
                                        .Select<TimeAccountTransaction, Account>(at => at.Account)
                                )
                        )
                )
                .Distinct(AccountEqualityComparer.Instance)
                .OrderBy(a => a.Group)
                .ThenBy(a => a.Name)
                .Select(a => new CorrectionAccountModel(parent, a, false));
        }
        
        /// <summary>
        /// Never null-checked, so constructing with a null account makes Name, Group, StandardType
        /// and Account fail. The factories filter null accounts out first.
        /// </summary>
        private Account account;
        private bool isHighlighed;
        private bool isTotal;

        // Erstellt ein neues Account-Model.
        // - parent: VM-Parent
        // - account: Das zu benutzende Konto
        // - isTotal: true: Benutzung als Total-Account, false: Benutzung als normal Sub-Account
        public CorrectionAccountModel(ViewModel parent, Account account, bool isTotal)
            : base(parent) {
            this.account = account;
            this.isTotal = isTotal;
        }

        /// <summary>
        /// IsUnitAccount and IsTimeAccount both return false for an account of neither subtype.
        /// </summary>
        public bool IsUnitAccount {
            get { return account is UnitAccount; }
        }
        
        public bool IsTimeAccount {
            get { return account is TimeAccount; }
        }

        public bool IsTotal {
            get { return isTotal; }
        }

        public bool IsHighlighed {
            get { return isHighlighed; }
            // Raises the notification on every set, even when the value has not changed. The name
            // string must stay spelled exactly like the property for bindings to update.
            set {
                isHighlighed = value;
                RaisePropertyChangedEvent("IsHighlighed");
            }
        }

        public string Name {
            get { return account.Name; }
        }
        
        public string Group {
            get { return account.Group; }
        }

        public StandardAccountType StandardType {
            get { return account.StandardType; }
        }
        
        public Account Account {
            get { return account; }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings do not see later changes
        /// to it.
        /// </summary>
        public int UnitAmount {
            get;
            set;
        }
    }
}
