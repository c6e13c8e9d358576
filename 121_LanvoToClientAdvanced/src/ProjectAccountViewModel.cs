/*
 * Builds a pivot table of time-account transactions for a salary period and exports its visible
 * grid to Excel. A change of salary period or a time correction in the shared view state starts a
 * refresh. The refresh saves the current pivot layout to preferences, then loads organizational
 * units, account domains, resource memberships and projects asynchronously. OnLoaded builds date,
 * resource, project and per-domain dimensions, places each transaction group as a fact, and
 * reapplies the saved layout before replacing the old table. As a result, row, column,
 * sub-dimension, hide-empty and expansion choices survive every reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.Client.Advanced.Pivot;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Threading;
    using LanvoTo.WebTime.ViewModels;

    public class ProjectAccountViewModel : ViewModel
    {
        /// <summary>
        /// Both bounds default to DateTime.MinValue, so the period counts as invalid and refreshes
        /// do nothing until the first salary period arrives.
        /// </summary>
        private DateTime periodStart;
        private DateTime periodEnd;
        /// <summary>
        /// Stays null until the first load completes; ShowInExcelCommand and SavePivotState both
        /// check it.
        /// </summary>
        private PivotTable pivotTable;

        public ProjectAccountViewModel(ViewModel parent)
            : base(parent, false)
        {
            RefreshCommand = new DelegateCommand(OnRefresh, () => SalaryPeriodIsValid);
            ShowInExcelCommand = new DelegateCommand(OnShowInExcel, () => pivotTable != null);
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<TimeCorrectionUpdate>(OnTimeCorrectionUpdate);
        }

        /// <summary>
        /// The comparison is strict, so an interval whose end equals its start is treated as
        /// invalid.
        /// </summary>
        private bool SalaryPeriodIsValid
        {
            get { return periodEnd > periodStart; }
        }

        /// <summary>
        /// When false, OnLoaded skips every domain that IsWorktimeDomain recognises, so no
        /// time-account dimension is built for it.
        /// </summary>
        private bool includeWorktime = true;
        public ICommand RefreshCommand { get; private set; }
        public ICommand ShowInExcelCommand { get; private set; }

        public string SelectedColumnDimensionId
        {
            get { return Preferences.GetValueOrDefault<string>("ProjectAccount_LastColumnDimensionId", "resource"); }
            set { Preferences.SetValue("ProjectAccount_LastColumnDimensionId", value); }
        }

        public string SelectedRowDimensionId
        {
            // The default is the text "null", not a null reference; unless some dimension has that
            // id, LoadPivotState keeps the table's own row dimension.
            get { return Preferences.GetValueOrDefault<string>("ProjectAccount_LastRowDimensionId", "null"); }
            set { Preferences.SetValue("ProjectAccount_LastRowDimensionId", value); }
        }

        public string SelectedColumnSubDimensionId
        {
            get { return Preferences.GetValueOrDefault<string>("ProjectAccount_LastColumnSubDimensionId", "resource"); }
            set { Preferences.SetValue("ProjectAccount_LastColumnSubDimensionId", value); }
        }

        public string SelectedRowSubDimensionId
        {
            get { return Preferences.GetValueOrDefault<string>("ProjectAccount_LastRowSubDimensionId", "null"); }
            set { Preferences.SetValue("ProjectAccount_LastRowSubDimensionId", value); }
        }

        public bool HideEmptyDimensionPoints
        {
            get { return Preferences.GetValueOrDefault<bool>("ProjectAccount_HideEmptyDimensionPoints", true); }
            set { Preferences.SetValue("ProjectAccount_HideEmptyDimensionPoints", value); }
        }

        public PivotTable Pivot
        {
            get { return pivotTable; }
            set
            {
                // The change event is raised only when a different table instance is assigned.
                if (pivotTable != value)
                {
                    pivotTable = value;
                    RaisePropertyChangedEvent("Pivot");
                }
            }
        }

        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            // Both bounds are stored before OnRefresh runs, so its validity check and ViewPeriod
            // see the new interval.
            periodStart = args.NewValue.Start;
            periodEnd = args.NewValue.End;
            OnRefresh();
        }

        private void OnTimeCorrectionUpdate(object sender, ViewStateChangedEventArgs<TimeCorrectionUpdate> u)
        {
            OnRefresh();
        }


        private void OnRefresh()
        {
            // Refreshes with an invalid period return without loading anything or touching the
            // current table.
            if (!SalaryPeriodIsValid) return;
            var period = new ViewPeriod(periodStart, periodEnd);
            // Saving happens before the load, so OnLoaded's call to LoadPivotState reads the
            // layout the user had just before this refresh.
            SavePivotState();
            // The four queries run in the first delegate; their results reach OnLoaded through the
            // second. The include strings list related data paths separated by "|".
            DoAsyncWork(() => new
            {
                ous = BocifModel.Current.OrganizationalUnits.GetAll(period),
                domains = BocifModel.Current.AccountDomain.GetAll("accountgroup/account|accountgroup/subaccountgroup"),
                resources = BocifModel.Current.ResourceMemberships.GetAll(period, "employment/employee|workday/workdayinterval/accounttransaction/account"),
                projects = BocifModel.Current.Project.GetAll("activity")
            }, d => OnLoaded(d.ous, d.resources, d.projects, d.domains));
        }

        /// <summary>
        /// Writes the current table's layout to preferences and does nothing when no table exists
        /// yet.
        /// </summary>
        private void SavePivotState()
        {
            if (pivotTable == null) return;
            SelectedColumnDimensionId = pivotTable.ColumnDimension.Id;
            SelectedColumnSubDimensionId = pivotTable.ColumnDimension.ChildDimension.Id;
            SelectedRowDimensionId = pivotTable.RowDimension.Id;
            SelectedRowSubDimensionId = pivotTable.RowDimension.ChildDimension.Id;
            HideEmptyDimensionPoints = pivotTable.HideEmptyPoints;
            foreach (var dimension in pivotTable.Dimensions)
            {
                // Each dimension's expanded point ids are stored comma-joined under a key built
                // from its id, for example "O3,R7" for dimension "resource".
                Preferences.SetValue("ProjectAccount_Expanded_" + dimension.Id, string.Join(",", dimension.ExpandedPointIds));
            }
        }

        private void LoadPivotState(PivotTable pivot)
        {
            // Unmatched ids fall back to the table's current row and column dimensions, which
            // OnLoaded sets to time rows and resource columns. Unmatched sub-dimensions fall back
            // to Dimension.NullDimension.
            pivot.ColumnDimension = pivot.Dimensions.FirstOrDefault(d => d.Id == SelectedColumnDimensionId) ?? pivot.ColumnDimension;
            pivot.ColumnDimension.ChildDimension = pivot.Dimensions.FirstOrDefault(d => d.Id == SelectedColumnSubDimensionId) ?? Dimension.NullDimension;
            pivot.RowDimension = pivot.Dimensions.FirstOrDefault(d => d.Id == SelectedRowDimensionId) ?? pivot.RowDimension;
            pivot.RowDimension.ChildDimension =
                pivot.Dimensions.FirstOrDefault(d => d.Id == SelectedRowSubDimensionId) ?? Dimension.NullDimension;
            pivot.HideEmptyPoints = HideEmptyDimensionPoints;
            foreach (var dimension in pivot.Dimensions)
            {
                // A missing or empty preference splits into one empty string, so the set then
                // holds "" rather than being empty.
                dimension.ExpandedPointIds = new HashSet<string>(Preferences.GetValueOrDefault<string>("ProjectAccount_Expanded_" + dimension.Id, string.Empty).Split(','));
            }
        }

        /// <summary>
        /// Worktime domains are recognised only by this name prefix.
        /// </summary>
        private static bool IsWorktimeDomain(AccountDomain d)
        {
            return d.Name.StartsWith("ReservedAccountDomain - WebtimeTimeAccounts");
        }

        private void OnLoaded(IEnumerable<OrganizationalUnit> ous, IEnumerable<ResourceMembership> resources, IEnumerable<Project> projects, IEnumerable<AccountDomain> domains)
        {
            // Groups memberships by their unit's internal id, so the resource dimension can hang
            // each member under its unit.
            var resourceLookup = resources.ToLookup(r => r.OrganizationalUnit.Id.ToInternalInt().Value);
            // Flattens every project's activity tree into a map keyed by internal id; duplicate
            // ids would make ToDictionary throw.
            var activityDictionary = projects.SelectMany(p => p.Activities.Flatten(a => a.SubActivities).Select(a => a.Value)).ToDictionary(a => a.Id.ToInternalInt().Value);
            var pivot = new PivotTable();
            pivot.Data.Accumulator = new TimeSpanAccountFactAccumulator();
            var dateConverter = new LongDateConverter();
            // Days are counted from the start's midnight. A start on day 1 at 08:00 and an end on
            // day 3 at 12:00 give 2.5 days, rounded up to three points.
            var timeDimension = pivot.CreateDimension(Localization.GetString("Text-Dimension-Time"), "date");
            // One point per day from the start date. The day count is rounded up, so a day the
            // period only partly covers still gets a point.
            timeDimension.AddPointList(Enumerable.Range(0, (int)Math.Ceiling((periodEnd - periodStart.Date).TotalDays)).Select(i => periodStart.Date.AddDays(i)), d => new DimensionPointInfo
            {
                Name = (string)dateConverter.Convert(d, typeof(DateTime), null, Thread.CurrentThread.CurrentCulture),
                Id = d.Ticks.ToString()
            });

            // Units become nodes, recursing through SubUnits, and memberships become leaves.
            // Memberships lacking employment, employee or employee name are left out. The "O" and
            // "R" prefixes keep unit and member ids distinct.
            var resourceDimension = pivot.CreateDimension(Localization.GetString("Text-Dimension-Resources"), "resource");
            resourceDimension.AddNodeLeafHierarchy(ous, o => o.SubUnits, (OrganizationalUnit o) => resourceLookup[o.Id.ToInternalInt().Value].Where(r => r.Employment != null && r.Employment.Employee != null && r.Employment.Employee.Name != null),
   (OrganizationalUnit o) => new DimensionPointInfo { Name = o.Name, Id = "O" + o.Id.ToInternalInt() }, r => new DimensionPointInfo { Name = r.Employment.Employee.Name.Format(), Id = "R" + r.Id.ToInternalInt() });

            // Projects are group points with their activity trees nested below, prefixed "P" and
            // "A".
            var projectDimension = pivot.CreateDimension(Localization.GetString("Text-Dimension-Project"), "project");
            projectDimension.AddGroupNodeHierarchy(projects, p => p.Activities, a => a.SubActivities, p => new DimensionPointInfo { Name = p.Name, Id = "P" + p.Id.ToInternalInt() },
                a => new DimensionPointInfo { Name = a.Name, Id = "A" + a.Id.ToInternalInt() });

            // Maps each time account's internal id to its point in its domain dimension. The map
            // is used both to filter transaction groups and to place facts.
            var domainAccountDictionary = new Dictionary<int, DimensionPoint>();

            foreach (var d in domains)
            {
                if (IsWorktimeDomain(d) && !includeWorktime) continue;

                // Each domain gets its own dimension with id "domain-" plus its internal id.
                // Worktime domains take a localized name instead of the domain name.
                var domainDimension = pivot.CreateDimension(IsWorktimeDomain(d) ? Localization.GetString("Text-Dimension-TimeAccounts") : d.Name, "domain-" + d.Id.ToInternalInt());
                domainDimension.AddNodeLeafHierarchy(
                    d.Groups, g => g.SubGroups, g => g.Items.EmptyIfNull().OfType<TimeAccount>(),
                    g => new DimensionPointInfo
                        {
                            Name = g.Name,
                            Id = "G" + g.Id.ToInternalInt()
                        },
                    a => new DimensionPointInfo
                        {
                            Name = a.Name,
                            Id = "T" + a.Id.ToInternalInt()
                        });

                foreach (var g in d.Groups.Flatten(g => g.SubGroups).SelectMany(g => g.Value.Items.EmptyIfNull().OfType<TimeAccount>()))
                {
                    // Add throws if the same account id occurs twice across the domains that are
                    // loaded.
                    domainAccountDictionary.Add(g.Id.ToInternalInt().Value, domainDimension.LookupPoint(g));
                }
            }

            // Transactions are grouped per membership by amount, transaction time and activity id,
            // compared by value. Identical bookings on several accounts therefore form one group
            // holding several transactions.
            var facts = resources.SelectMany(r =>
                r.Workdays.SelectMany(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions))
                 .OfType<TimeAccountTransaction>()
                 .ToLookup(k => new { r, amount = k.AmountTS, k.TransactionTime, Activity = k.Activity == null ? (int?)null : k.Activity.Id.ToInternalInt() }));
            // Only groups with at least one account in a built domain become facts. Their points
            // are resource, day, the activity's project point (null when the activity is missing
            // or unknown) and one point per transaction account.
            var q = facts
                .Where(t => t.Any(tv=>domainAccountDictionary.ContainsKey(tv.Account.Id.ToInternalInt().Value)))
                .Select(t => new
                {
                amount = t.Key.amount,
                points = new[] { resourceDimension.LookupPoint(t.Key.r), timeDimension.LookupPoint(t.Key.TransactionTime.Date), t.Key.Activity.HasValue && activityDictionary.ContainsKey(t.Key.Activity.Value) ? projectDimension.LookupPoint(activityDictionary[t.Key.Activity.Value]) : null }.Concat(t.Select(tv => domainAccountDictionary.GetValueOrDefault(tv.Account.Id.ToInternalInt().Value)))
            });

            // These defaults are what LoadPivotState falls back to when no saved row or column id
            // matches.
            pivot.RowDimension = timeDimension;
            pivot.ColumnDimension = resourceDimension;

            foreach (var e in q)
            {
                // Each group adds a single fact carrying the amount from its key.
                pivot.Data.AddFact(new TimeSpanAccountFact(e.amount), e.points);
            }

            LoadPivotState(pivot);
            Pivot = pivot;
        }

        private void OnShowInExcel()
        {
            // The list names are used as they stand: "actions" holds the visible row points and
            // "days" the visible column points.
            var actions = pivotTable.RowDimension.VisiblePoints.ToList();
            var days = pivotTable.ColumnDimension.VisiblePoints.ToList();
            // The first index runs over column points and the second over row points. For example,
            // 2 column points and 3 row points give a 2×3 array.
            var data = new object[days.Count, actions.Count];
            for (int i = 0; i < days.Count; i++)
            {
                for (int j = 0; j < actions.Count; j++)
                {
                    // GetFact takes the row point first, then the column point.
                    var fact = pivotTable.Data.GetFact(actions[j], days[i]).Data;
                    data[i, j] = fact.GetNumericValue();
                }
            }
            // Headers are passed in the array's index order: column point paths first, then row
            // point paths.
            OpenExcel(String.Empty, days.Select(c=>c.NameWithPath).ToArray(), actions.Select(r=>r.NameWithPath).ToArray(), data);
        }

        /// <summary>
        /// Failures are not rethrown. An UnauthorizedAccessException shows the add-in activation
        /// message, and any other exception shows a generic error message.
        /// </summary>
        private void OpenExcel(string header, string[] columnHeaders, string[] rowHeaders, object[,] data)
        {
            try
            {
                var application = ExcelHelper.OpenExcel();
                application.ShowRawTable(header, columnHeaders, rowHeaders, data);
            }
            catch (UnauthorizedAccessException)
            {
                ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-ExcelAddinMustBeActivated"));
            }
            catch (Exception)
            {
                ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-ErrorOpeningExcel"));
            }
        }

    }
}
