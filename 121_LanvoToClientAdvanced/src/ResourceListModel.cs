/*
 * A list-row view model for either one resource membership or a group of memberships that share
 * one employment. The constructor stores the memberships, then groups their account balances into
 * one sum per standard account and builds the attendance and on-call schedule models. Account
 * transactions are loaded later, on request, and waiting callbacks are queued until the load
 * finishes. Employee data is exposed for binding. The sort-key properties wrap a comparison in a
 * struct that keeps rows of one employment together. Equality and Set let a refreshed row update
 * the equal row already in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using M3.Presentation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using System.ComponentModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif.Client;
using PRITANEX.Collections;
using LanvoTo.WebTime.DataModels;
using System.Globalization;
using PRITANEX.Localization;
using System.Windows;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Implements IAccountTransactionSource and passes itself as the source to each
    /// CorrectionAccountSumViewModel, so those sums can ask it for transactions through
    /// GetTransactions.
    /// </summary>
    public class ResourceListModel : ViewModel, IAccountTransactionSource
    {
        /// <summary>
        /// Resource id of the primary membership, or of the first membership when none is primary.
        /// </summary>
        int id;
        List<ResourceMembership> resources;
        Employment employment;
        ResourceOrganizationalUnitViewModel ou;
        List<CorrectionStandardAccountGroupModel> standardAccounts;
        List<CorrectionAccountSumViewModel> accountTransactions;
        AdministrationLevels adminLevels;
        AdministrationViewModel administration;
        /// <summary>
        /// Queue of callbacks waiting for transactions. It is null before the first request and
        /// again after a load that yields nothing; a non-null queue means a load has been started.
        /// </summary>
        List<Action<IEnumerable<CorrectionAccountTransactionViewModel>>> transactionFutures;
        /// <summary>
        /// Cached result of a successful transaction load; once set, GetTransactions answers from
        /// it at once.
        /// </summary>
        List<CorrectionAccountTransactionViewModel> transactions;

        ResourceScheduleDaysViewModel scheduleDays;
        ResourceScheduleViewModel schedule, onCallSchedule;
        ScheduleSelectorModel baseSchedules;

        ViewPeriod viewPeriod;

        bool showZeroBalance, isGroup, isExpanded, isBusy;

        public ResourceListModel(ViewModel parent, bool isGroup, Employment employment, List<ResourceMembership> resources, List<CorrectionStandardAccountGroupModel> standardAccounts, AdministrationLevels adminLevels, ResourceScheduleDaysViewModel scheduleDays, ScheduleSelectorModel baseSchedules, ViewPeriod viewPeriod)
            : base(parent)
        {
            // Resources must be non-empty, because First throws on an empty list. Each chosen
            // membership id must also convert to a value, or Value throws.
            if (resources.Any(o => o.IsPrimary))
            {
                id = resources.First(o => o.IsPrimary).Id.ToInternalInt().Value;
                ou = new ResourceOrganizationalUnitViewModel(this, resources.First(o => o.IsPrimary).OrganizationalUnit);
                
            }
            else
            {
                id = resources.First().Id.ToInternalInt().Value;
                ou = new ResourceOrganizationalUnitViewModel(this, resources.First().OrganizationalUnit);

            }

            this.isGroup = isGroup;

            this.employment = employment;
            this.resources = resources;
            this.standardAccounts = standardAccounts;
            this.adminLevels = adminLevels;
            this.scheduleDays = scheduleDays;
            this.baseSchedules = baseSchedules;
            this.viewPeriod = viewPeriod;

            // Runs after the fields are assigned, because indexing reads resources and
            // standardAccounts, and the schedule models read scheduleDays and baseSchedules.
            IndexTransactions();
            CreateScheduleModels();
        }

        /// <summary>
        /// Cast of ParentModel; it throws if the parent passed to the constructor is of another
        /// type. ResourceSorter reads the sort direction through it.
        /// </summary>
        OrganizationResourceViewModel Parent
        {
            get
            {
                return (OrganizationResourceViewModel)ParentModel;
            }
        }

        /// <summary>
        /// Leaves accountTransactions null unless some membership carries balances and standard
        /// accounts were given. A balance is kept if its account type shows total balance, if zero
        /// balances are shown, or if it is non-zero. Each standard account then gets a sum of the
        /// kept balances it accepts, so one balance can appear in several sums or in none.
        /// </summary>
        void IndexTransactions()
        {
            if (resources.Any(r => r.AccountBalance != null) && standardAccounts != null)
            {
                // Memberships without balances are skipped before SelectMany.
                var balances = (from b in resources.Where(r => r.AccountBalance != null).SelectMany(r => r.AccountBalance)
                                select CorrectionAccountBalanceViewModel.Create(this, b)
                                into vm
                                where CorrectionStandardAccountGroupModel.ShowsTotalBalance(vm.Account.StandardType) || showZeroBalance || !vm.IsZero
                                select vm).ToList();

                accountTransactions = (from sa in standardAccounts
                                       select CorrectionAccountSumViewModel.Create(this, sa, from b in balances where sa.IsBalanceInAccount(b) select b, this)).ToList();
            }
        }


        /// <summary>
        /// Has three paths. With a cached result, the callback runs at once. On the first request,
        /// the queue is created and one async load is started. While a load is pending, the
        /// callback is only queued, so concurrent requests share a single load.
        /// </summary>
        public void GetTransactions(Action<IEnumerable<CorrectionAccountTransactionViewModel>> onResults)
        {
            if (transactions != null)
            {
                onResults(transactions);
                return;
            }

            if (transactionFutures == null)
            {
                transactionFutures = new List<Action<IEnumerable<CorrectionAccountTransactionViewModel>>>();
                // Requests the employment for the view period, expanded down to memberships,
                // workdays, intervals, transactions and their accounts. OnTransactionsLoaded
                // handles the result.
                this.DoAsyncWork<Employment>(() => BocifModel.Current.Employments.Get(employment.Id.ToInternalInt().ToString(), viewPeriod, "resourcemembership/workday/workdayinterval/accounttransaction/account"),
                    OnTransactionsLoaded);
            }

            transactionFutures.Add(onResults);
        }

        void OnTransactionsLoaded(Employment employment)
        {
            // If the result is null or has no workdays, transactions stays null, the waiting
            // callbacks receive an empty list and the queue is dropped, so a later caller starts a
            // new load.
            if (employment != null && employment.ResourceMemberships != null)
            {
                if (employment.ResourceMemberships.Any(r => r.Workdays != null))
                {
                    // The loaded employment can hold memberships this row does not represent.
                    // Matching on internal ids keeps only transactions from this row's
                    // memberships.
                    var ids = new HashSet<int>(resources.Select(r => r.Id.ToInternalInt().Value));
                    transactions = CorrectionAccountTransactionViewModel.FromResources(from r in employment.ResourceMemberships
                                                                                       where ids.Contains(r.Id.ToInternalInt().Value)
                                                                                       select r, this, false).ToList();

                    foreach (var future in transactionFutures)
                        future(transactions);
                    // After success the queue is emptied but kept non-null. Later calls never
                    // reach it, because the cache check comes first.
                    transactionFutures.Clear();
                }
            }

            if (transactions == null && transactionFutures != null)
            {
                // The queue is detached before the callbacks run. If a callback calls
                // GetTransactions again, it starts a new load with a fresh queue instead of adding
                // to the list being iterated.
                var waiting = transactionFutures;
                transactionFutures = null;
                foreach (var future in waiting)
                    future(Enumerable.Empty<CorrectionAccountTransactionViewModel>());
            }
        }

        public IEnumerable<CorrectionAccountSumViewModel> AccountTransactions
        {
            get
            {
                return accountTransactions;
            }
        }

        /// <summary>
        /// Built lazily, once, from the memberships that have a workday administration summary. It
        /// returns null when there are no admin levels or no summaries. A group row passes no
        /// resource id, so its administration covers the employment. Set can replace the cached
        /// instance.
        /// </summary>
        public AdministrationViewModel Administration
        {
            get
            {
                if (adminLevels != null)
                {
                    if (resources.Any(r => r.WorkdayAdministrationSummary != null))
                    {
                        if (administration == null)
                        {
                            var summaries = from r in resources
                                            where r.WorkdayAdministrationSummary != null
                                            select r.WorkdayAdministrationSummary;

                            administration = new AdministrationViewModel(this, summaries, adminLevels, false, false, EmploymentId, IsGroup ? (int?)null : (int?)ResourceId);
                        }
                        
                        return administration;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// With no schedule days, both schedule models stay null. The two models share days,
        /// memberships, base schedules and selected day, and differ only in base type: planned
        /// attendance or planned on-call.
        /// </summary>
        void CreateScheduleModels()
        {
            if (scheduleDays != null)
            {
                schedule = new ResourceScheduleViewModel(this, scheduleDays.Days, resources, baseSchedules, scheduleDays.SelectedDay, ResourceScheduleViewModel.BaseType.PlannedAttendance);
                onCallSchedule = new ResourceScheduleViewModel(this, scheduleDays.Days, resources, baseSchedules, scheduleDays.SelectedDay, ResourceScheduleViewModel.BaseType.PlannedOnCall);
            }
            
        }

        /// <summary>
        /// Moves both schedule windows to the date. The null checks cover rows built without
        /// schedule days.
        /// </summary>
        public void SetScheduleWindow(DateTime date)
        {
            if (schedule != null) schedule.SetWindow(date);
            if (onCallSchedule != null) onCallSchedule.SetWindow(date);
        }

        #region Data properties

        public ResourceScheduleViewModel Schedule
        {
            get
            {
                return schedule;
            }
        }

        public ResourceScheduleDaysViewModel ScheduleDays
        {
            get
            {
                return scheduleDays;
            }
        }

        public ResourceScheduleViewModel OnCallSchedule
        {
            get
            {
                return onCallSchedule;
            }
        }

        public ResourceOrganizationalUnitViewModel OrganizationalUnit
        {
            get
            {
                return ou;
            }
        }

        public List<ResourceMembership> Resources
        {
            get
            {
                return resources;
            }
        }

        public Employment Employment
        {
            get
            {
                return employment;
            }
        }

        public ViewPeriod ViewPeriod
        {
            get
            {
                return viewPeriod;
            }
        }

        /// <summary>
        /// A single row uses its first membership's unit. A group row uses the primary membership's
        /// unit, so a group with no primary membership throws here.
        /// </summary>
        public int OrganizationalUnitId
        {
            get
            {
                if (!isGroup)
                    return resources.First().OrganizationalUnit.Id.ToInternalInt().Value;

                return resources.First(o => o.IsPrimary).OrganizationalUnit.Id.ToInternalInt().Value;
            }
        }

        public int ResourceId
        {
            get
            {
                return id;
            }
        }

        public int EmploymentId
        {
            get
            {
                return employment.Id.ToInternalInt().Value;
            }
        }

        public int EmployeeId
        {
            get
            {
                return employment.Employee.Id.ToInternalInt().Value;
            }
        }

        public string FirstName
        {
            get
            {
                return employment.Employee.Name.FirstName;
            }
        }

        public string MiddleName
        {
            get
            {
                return employment.Employee.Name.MiddleName;
            }
        }

        public string LastName
        {
            get
            {
                return employment.Employee.Name.LastName;
            }
        }

        /// <summary>
        /// Puts the middle name before the first name: middle "M" and first "F" give "M F". An
        /// empty or null middle name yields the first name alone.
        /// </summary>
        public string FirstNames
        {
            get
            {
                return string.IsNullOrEmpty(employment.Employee.Name.MiddleName) ? employment.Employee.Name.FirstName : employment.Employee.Name.MiddleName + " " + employment.Employee.Name.FirstName;
            }
        }

        /// <summary>
        /// Last name, comma, first name; the middle name is left out. With last "L" and first "F"
        /// it gives "L, F".
        /// </summary>
        public string FullName
        {
            get
            {
                return LastName + ", " + FirstName;
            }
        }

        public string FormattedName
        {
            get
            {
                // Employee number, colon, last name, comma, FirstNames. For example, "17: L, M F".
                return EmployeeNumber + ": " + LastName + ", " + FirstNames;
            }
        }

        public string EmployeeNumber
        {
            get
            {
                return employment.Employee.EmployeeNumber;
            }
        }

        public string Identification
        {
            get
            {
                return employment.Employee.Identification;
            }
        }

        public DateTime? ResourceStartDate
        {
            get
            {
                // Time of the create event in the employment's history; null when the employment
                // has no history.
                return employment.History != null ? HistoryModelOperations.GetEventTime<HistoricCreateEvent>(employment.History.Items) : null;
            }
        }

        public DateTime? ResourceEndDate
        {
            get
            {
                // Time of the delete event in the employment's history; null without history, as
                // for the start date.
                return employment.History != null ? HistoryModelOperations.GetEventTime<HistoricDeleteEvent>(employment.History.Items) : null;
            }
        }

        public string ContractName
        {
            get
            {
                // Empty string when the employment has no contract, so binding and sorting never
                // see null here.
                return employment.Contract == null ? string.Empty : employment.Contract.Name;
            }
        }

        public string ScheduleName
        {
            get
            {
                // Uses the first membership that has a planned attendance schedule item. Hourly
                // schedules show a localized label instead of an item name, and no such membership
                // gives an empty string.
                var resource = resources.FirstOrDefault(o => o.PlannedSchedule != null && o.PlannedSchedule.Attendance != null && o.PlannedSchedule.Attendance.Item != null);
                if (resource != null && resource.PlannedSchedule.Attendance.Item != null)
                {
                    var item = resource.PlannedSchedule.Attendance.Item;

                    if (item is HourlySchedule)
                        return Localization.GetString("Text-HourlySchedule");
                    else
                        return item.Name;
                }
                return string.Empty;
            }
        }

        public bool IsPrimary
        {
            get
            {
                return resources.Any(r => r.IsPrimary);
            }
        }

        public bool IsAttestationDelegated
        {
            get
            {
                return resources.Any(r => r.IsAttestationDelegated);
            }
        }

        /// <summary>
        /// True if any membership is primary or has delegated attestation. A group row counts if
        /// any one of its memberships qualifies.
        /// </summary>
        public bool IsAttestationHere
        {
            get
            {
                return IsPrimary || IsAttestationDelegated;
            }
        }

        public bool IsPayrollDelegated
        {
            get
            {
                return resources.Any(r => r.IsPayrollDelegated);
            }
        }

        public bool IsPayrollHere
        {
            get
            {
                // True if any membership is primary or has delegated payroll, by the same
                // any-membership rule as attestation.
                return IsPrimary || IsPayrollDelegated;
            }
        }

        public bool IsGroup
        {
            get
            {
                return isGroup;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }

            // Setting the same value does nothing. A change raises the notification first and then
            // tells the parent to expand or contract this row.
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    RaisePropertyChangedEvent("IsExpanded");

                    OnIsExpandedChanged();
                }
            }
        }

        public bool IsOnCallEnabled
        {
            get
            {
                return resources.Any(r => r.IsOnCallEnabled);
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }

            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChangedEvent("IsBusy");
                }
            }
        }

        /// <summary>
        /// Casts ParentModel directly, so the parent must be an OrganizationResourceViewModel, as
        /// for the Parent property.
        /// </summary>
        void OnIsExpandedChanged()
        {
            if(isExpanded)
                ((OrganizationResourceViewModel)ParentModel).ExpandResourceListItem(this);
            else
                ((OrganizationResourceViewModel)ParentModel).ContractResourceListItem(this);
        }

        #endregion

        #region Refresh and equality members

        /// <summary>
        /// Raises change notifications for the values Set can replace and the values read from the
        /// employment. Names, schedules and the organizational unit are not included.
        /// </summary>
        public void RefreshItem()
        {
            RaisePropertyChangedEvent("AccountTransactions", "Administration",
                                "IsBusy",
                                "EmployeeNumber", "Identification",
                                "ScheduleName", "ContractName",
                                "ResourceStartDate", "ResourceEndDate");
        }

        /// <summary>
        /// Does nothing unless obj is equal to this row, meaning the same employment for groups or
        /// the same resource id otherwise. The id comes from the other row's first membership.
        /// Schedules, unit, standard accounts, view period and the transaction cache are kept as
        /// they are.
        /// </summary>
        public void Set(ResourceListModel obj)
        {
            if (!Equals(obj))
                return;

            id = obj.resources.First().Id.ToInternalInt().Value;
            employment = obj.employment;
            resources = obj.resources;
            
            accountTransactions = obj.accountTransactions;
            administration = obj.administration;
            adminLevels = obj.adminLevels;

            RefreshItem();
        }

        /// <summary>
        /// A group row never equals a single row. Group rows match on employment id and single rows
        /// on resource id, so a group row and the single row of its primary membership stay
        /// distinct.
        /// </summary>
        public override bool Equals(object obj)
        {
            var r = obj as ResourceListModel;
            if (r == null)
                return false;

            if (IsGroup != r.IsGroup)
                return false;

            if (IsGroup && r.IsGroup)
                return EmploymentId == r.EmploymentId;
            else
                return ResourceId == r.ResourceId;
        }

        public override int GetHashCode()
        {
            // Hashes on the same key Equals compares, so equal rows share a hash.
            return IsGroup ? EmploymentId : ResourceId;
        }

        /// <summary>
        /// Compares last name, then first name, then middle name, with the current culture and
        /// ignoring case. The last branch returns the middle-name result, which is 0 there.
        /// </summary>
        static int CompareEmployeeName(ResourceListModel a, ResourceListModel b)
        {
            int i;
            if ((i = string.Compare(a.LastName, b.LastName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase)) != 0)
                return i;
            else if ((i = string.Compare(a.FirstName, b.FirstName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase)) != 0)
                return i;
            else if ((i = string.Compare(a.MiddleName, b.MiddleName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase)) != 0)
                return i;
            else
                return i;
        }

        public IComparable IsPrimarySortKey
        {
            get
            {
                // The primary flag is compared only when both rows are groups. The negation puts
                // primary groups first: true vs false gives -1. All other pairs fall back to name
                // order.
                return GetComparer((a, b) =>
                {
                    if (a.IsGroup && b.IsGroup)
                    {
                        int i;
                        if ((i = -a.IsPrimary.CompareTo(b.IsPrimary)) != 0)
                            return i;
                    }
                    return CompareEmployeeName(a, b);
                });
            }
        }

        public IComparable NameSortKey
        {
            get
            {
                return GetComparer(CompareEmployeeName);
            }
        }

        public IComparable EmployeeNumberSortKey
        {
            get
            {
                return GetComparer(r => r.EmployeeNumber);
            }
        }

        public IComparable IdentificationSortKey
        {
            get
            {
                return GetComparer(r => r.Identification);
            }
        }

        public IComparable ScheduleNameSortKey
        {
            get
            {
                return GetComparer(r => r.ScheduleName);
            }
        }

        public IComparable ContractNameSortKey
        {
            get
            {
                return GetComparer(r => r.ContractName);
            }
        }

        public IComparable ResourceStartDateSortKey
        {
            get
            {
                // A missing start date counts as DateTime.MinValue, so undated rows sort before
                // all dated ones when compared ascending.
                return GetComparer((a, b) => (a.ResourceStartDate ?? DateTime.MinValue).CompareTo((b.ResourceStartDate ?? DateTime.MinValue)));
            }
        }

        public IComparable ResourceEndDateSortKey
        {
            get
            {
                // A missing end date is treated the same way, as DateTime.MinValue.
                return GetComparer((a, b) => (a.ResourceEndDate ?? DateTime.MinValue).CompareTo((b.ResourceEndDate ?? DateTime.MinValue)));
            }
        }
        /// <summary>
        /// Used as a sort key. CompareTo casts its argument to ResourceSorter, so comparing with
        /// any other key type throws. Rows of different employments are ordered by the key
        /// comparison, with name order as the tie-breaker. Rows of one employment stay together:
        /// the group row comes before its members when m is 1, and members are ordered by unit
        /// short name.
        /// </summary>
        struct ResourceSorter : IComparable
        {
            public ResourceListModel Resource;
            public Comparison<ResourceListModel> Comparison;

            public int CompareTo(object obj)
            {
                var that = ((ResourceSorter)obj).Resource;

                var k = Comparison(this.Resource, that);
                // The sign comes from the parent's sort direction, with ascending when none is
                // set: 1 for ascending, -1 for descending. Only the tie-breaks and the
                // within-employment order are multiplied by it; a non-zero key result is returned
                // as is.
                var m = (Resource.Parent.GetSortDirection() ?? ListSortDirection.Ascending) == ListSortDirection.Ascending ? 1 : -1;

                if (this.Resource.EmploymentId != that.EmploymentId)
                {
                    if (k != 0)
                        return k;
                    else
                        return m * CompareEmployeeName(this.Resource, that);
                }
                else if (this.Resource.IsGroup && that.IsGroup)
                    return 0;
                else if (this.Resource.IsGroup)
                    return -m;
                else if (that.isGroup)
                    return m;
                else
                    return m * string.Compare(this.Resource.OrganizationalUnit.ShortName, that.OrganizationalUnit.ShortName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// Wraps an arbitrary comparison together with this row. Each sort-key property returns a
        /// new struct on every read.
        /// </summary>
        IComparable GetComparer(Comparison<ResourceListModel> comparison)
        {
            return new ResourceSorter
            {
                Resource = this,
                Comparison = comparison
            };
        }

        /// <summary>
        /// Text overload. It compares the selected strings with the current culture and ignoring
        /// case; string.Compare places null before any other string.
        /// </summary>
        IComparable GetComparer(Func<ResourceListModel, string> getText)
        {
            return new ResourceSorter
            {
                Resource = this,
                Comparison = (a, b) => string.Compare(getText(a), getText(b), CultureInfo.CurrentCulture, CompareOptions.IgnoreCase)
            };
        }

        #endregion
    }
}
