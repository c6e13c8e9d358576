/*
 * Builds a read-only Excel report of time booked on project activities, with one row per employee
 * and activity path, and writes it to the add-in's current sheet next to the period dates. The
 * constructor drives everything. GetAccountRows loads projects and memberships through
 * GetProjects. For each project it then first records per-employee sums of child activities (the
 * Store methods) and afterwards emits rows (the Print methods), so a parent activity gets a row
 * only for time its children don't already cover. While rows are built, activity paths are split
 * into levels, and the deepest level seen sets how many activity columns the table gets.
 */
using ExcelClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvoTo.WebTime.DataModels;
using Microsoft.Office.Interop.Excel;
using WorksheetExtensions = ExcelClient.WorksheetExtensions;
using Model = LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;


namespace ExcelClient
{
    public class WebTimeProjectAccountList : IWebTimeExcelList
    {
        #region Fields

        /// <summary>
        /// Keyed by activity path, a "-" and the employee number, e.g. "P:A-1234". Each list holds
        /// one summed entry per child activity name; the store pass fills it and PrintActivitySums
        /// reads it. It is never cleared between projects, and the project name at the start of the
        /// key keeps projects apart.
        /// </summary>
        Dictionary<string, List<TransactionLevel>> _empTransaction = new Dictionary<string, List<TransactionLevel>>();
        private Dictionary<string, string> empOrganization = new Dictionary<string, string>();

        /// <summary>
        /// Set by GetProjects and read by GetOrganizationalUnit, so GetProjects must run before any
        /// row is built.
        /// </summary>
        private IEnumerable<Model.ResourceMembership> _resources;

        private string _organizationalUnit;
        private bool _includeDescendants;
        private bool _summarizeTime;
        private Model.ViewPeriod _period;

        private ExcelAccountTable _table;
        /// <summary>
        /// Highest zero-based activity level seen while splitting paths. -1 means no row has been
        /// built yet, which gives a table with no activity columns.
        /// </summary>
        private int _maxLevels = -1;

        #endregion

        #region WebTimeProjectAccountList

        public WebTimeProjectAccountList(string organizationalUnit, bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
        {
            _organizationalUnit = organizationalUnit;
            _includeDescendants = includeDescendants;
            _summarizeTime = summarizeTime;
            _period = new Model.ViewPeriod(from, to);

            // Screen updating and the cursor are saved here so the finally block can restore them
            // even if loading or writing throws.
            var ws = Globals.ThisAddIn.CurrentSheet;
            var screenUpdating = Globals.ThisAddIn.Application.ScreenUpdating;
            var oldCursor = Globals.ThisAddIn.Application.Cursor;

            try
            {
                Globals.ThisAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;

                // Rows must exist before the table is created, because building them raises
                // _maxLevels, which fixes the number of activity level columns.
                var report = GetAccountRows();
                _table = new ExcelAccountTable("Projektkontolista", !summarizeTime, _maxLevels);
                _table.AddRowRange(report);

                Globals.ThisAddIn.Application.ScreenUpdating = false;
                _table.WriteToSheet(ws, 1);
                // The period labels and dates go in the first column, rows 0 to 3, and that column
                // is auto-fitted afterwards.
                ws.SetValue(row: 0, column: 0, value: "Från:", format: "@");
                // A null from or to leaves its date cell empty, since the period itself accepts
                // null bounds.
                if (from.HasValue)
                    ws.SetValue(row: 1, column: 0, value: from.Value, format: "yyyy-mm-dd");
                ws.SetValue(row: 2, column: 0, value: "Till:", format: "@");
                // The end bound is written as the day before it, so a bound on the 1st of a month
                // shows the last day of the previous month.
                if (to.HasValue)
                    ws.SetValue(row: 3, column: 0, value: to.Value.AddDays(-1), format: "yyyy-mm-dd");
                ws.GetCell(0, 0).EntireColumn.AutoFit();
            }
            finally
            {
                Globals.ThisAddIn.Application.ScreenUpdating = screenUpdating;
                Globals.ThisAddIn.Application.Cursor = oldCursor;
            }
        }

        #endregion
        #region Account methods

        /// <summary>
        /// Walks the activity tree depth-first in child-name order and records each child's
        /// per-employee time under its parent's path, so PrintActivitySums can subtract it later.
        /// An activity where no employee has transactions ends the walk, children included. The
        /// path grows by ':' plus subName: name "P", subName "A" and child "B" store under "P:A"
        /// with Name "B".
        /// </summary>
        private void StoreActivitySumsR(Model.Activity activity, int level, string name, string subName)
        {
            if (activity.Employees == null || !activity.Employees.Any() || !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any())) return;

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                level++;
                foreach (var subActivity in activity.SubActivities.OrderBy(a => a.Name))
                {
                    // A child that has children is both walked and stored itself. A leaf child can
                    // reach StoreActivitySums twice with the same path and name, and the name
                    // check there keeps only the first entry.
                    StoreActivitySumsR(subActivity, level, name + ":" + subName, subActivity.Name);
                    StoreActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                }
                level--;
            }
            else
            {
                StoreActivitySums(activity, level, name, subName);
            }
        }
        /// <summary>
        /// Only TimeAccountTransaction amounts are summed per employee; other transaction types add
        /// nothing. One TransactionLevel is kept per child name under the key path-employeeNumber.
        /// </summary>
        private void StoreActivitySums(Model.Activity activity, int level, string name, string subName)
        {
            foreach (var emp in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                var sumKey = name + "-" + emp.Employee.EmployeeNumber;
                var timespans = emp.AccountTransactions.Where(o => o as Model.TimeAccountTransaction != null).Cast<Model.TimeAccountTransaction>().ToList();
                var ts = timespans == null || !timespans.Any() ? TimeSpan.Zero : timespans.Select(a => a.AmountTS).Sum();

                TransactionLevel transaction = new TransactionLevel()
                {
                    Name = subName,
                    Level = level,
                    Amount = ts,
                    Transaction = emp
                };

                // An entry with the same name already in the list wins, and later ones are dropped
                // instead of being added to the sum.
                if (_empTransaction.ContainsKey(sumKey))
                {
                    var l = _empTransaction[sumKey];
                    var be = false;
                    foreach (var a in l)
                    {
                        if (a.Name == subName)
                        {
                            be = true;
                            break;
                        }
                    }
                    if (be == false)
                    {
                        l.Add(transaction);
                    }
                }
                else
                {
                    var l = new List<TransactionLevel>();
                    l.Add(transaction);

                    _empTransaction.Add(sumKey, l);
                }
            }
        }

        /// <summary>
        /// Emits rows for time on an activity that its stored children don't account for. When the
        /// key exists, the activity's own sum is compared with the sum of the stored child amounts:
        /// 8h own and 5h in children gives a 3h row, and equal sums give no row. Without a key the
        /// whole sum is written. name must contain ':', because the text before the first ':'
        /// becomes the project and Substring throws on -1.
        /// </summary>
        private void PrintActivitySums(Model.Activity activity, int level, string name, string subName, List<AccountRow> rows)
        {
            foreach (var emp in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                var sumKey = name + "-" + emp.Employee.EmployeeNumber;
                var timespans = emp.AccountTransactions.Where(o => o as Model.TimeAccountTransaction != null).Cast<Model.TimeAccountTransaction>().ToList();
                var ts = timespans == null || !timespans.Any() ? TimeSpan.Zero : timespans.Select(a => a.AmountTS).Sum();

                if (_empTransaction.ContainsKey(sumKey))
                {
                    var l = _empTransaction[sumKey];
                    var t = TimeSpanExtensions.Sum(l.Select(o => o.Amount));
                    if (t != ts)
                    {
                        TransactionLevel transaction = new TransactionLevel();
                        transaction.Name = subName;
                        transaction.Level = level;
                        transaction.Amount = ts - t;
                        transaction.Transaction = emp;

                        var indexOf = name.IndexOf(":");
                        rows.Add(new AccountRow { Project = name.Substring(0, indexOf),
                            Activity = "Dummy", Activities = GetActivitiesByLevelsStartingAtLastLevel(name.Substring(indexOf + 1)),
                            OrganizationalUnit = GetOrganizationalUnit(emp.Employee.Id.ToInternalInt().Value),
                            EmployeeName = emp.Employee.Name.Format(), EmployeeNumber = emp.Employee.EmployeeNumber,
                            Balance = FormatDecimalHour(ts - t) });
                    }
                }
                else
                {
                    var indexOf = name.IndexOf(":");
                    rows.Add(new AccountRow { Project = name.Substring(0, indexOf), 
                        Activity = "Dummy", Activities = GetActivitiesByLevelsStartingAtLastLevel(name.Substring(indexOf + 1)),
                        OrganizationalUnit = GetOrganizationalUnit(emp.Employee.Id.ToInternalInt().Value),
                        EmployeeName = emp.Employee.Name.Format(), EmployeeNumber = emp.Employee.EmployeeNumber,
                        Balance = FormatDecimalHour(ts) });
                }
            }
        }

        /// <summary>
        /// Produces rows for one activity subtree in name order. An activity with children first
        /// gets its remainder rows from PrintActivitySums, and then each child is visited; a leaf
        /// gets one row per employee with its full time. Project "P" with top activity "A" and leaf
        /// "B" gives a row with Project "P" and levels {0: "A", 1: "B"}.
        /// </summary>
        private void PrintActivitySumsR(Model.Activity activity, int level, string name, string subName, List<AccountRow> rows)
        {
            if (activity.Employees == null || !activity.Employees.Any() || !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any())) return;

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                level++;
                PrintActivitySums(activity, level, name + ":" + subName, subName, rows);
                foreach (var subActivity in activity.SubActivities.OrderBy(a => a.Name))
                {
                    PrintActivitySumsR(subActivity, level, name + ":" + subName, subActivity.Name, rows);
                }
                level--;
            }
            else
            {
                level++;
                foreach (var emp in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
                {
                    // Here the key is the full path, not a per-employee key; it is only split into
                    // the project and the levels.
                    var sumKey = name + ":" + subName;
                    var timespans = emp.AccountTransactions.Where(o => o as Model.TimeAccountTransaction != null).Cast<Model.TimeAccountTransaction>().ToList();
                    var ts = timespans == null || !timespans.Any() ? TimeSpan.Zero : timespans.Select(a => a.AmountTS).Sum();

                    var indexOf = sumKey.IndexOf(":");
                    rows.Add(new AccountRow { Project = sumKey.Substring(0, indexOf), 
                        Activity = "Dummy", Activities = GetActivitiesByLevelsStartingAtLastLevel(sumKey.Substring(indexOf + 1)), 
                        OrganizationalUnit = GetOrganizationalUnit(emp.Employee.Id.ToInternalInt().Value),
                        EmployeeName = emp.Employee.Name.Format(), EmployeeNumber = emp.Employee.EmployeeNumber,
                        Balance = FormatDecimalHour(ts) });
                }
                level--;
            }
        }
        #endregion

        /// <summary>
        /// One stored child sum: the child activity's name, its depth, its total time and the
        /// employee transaction record it came from.
        /// </summary>
        public class TransactionLevel
        {
            public string Name { get; set; }
            public int Level { get; set; }
            public TimeSpan Amount { get; set; }

            public Model.EmployeeAccountTransaction Transaction { get; set; }
        }

        private class ProjectEmpEntry
        {
            public Model.Employee Emp { get; set; }
            public List<Model.Workday> Workdays { get; set; }
        }

        private class ProjectReportItem
        {
            public Model.Activity Activity { get; set; }
            public Model.Employee Emp { get; set; }
            public TimeSpan Balance { get; set; }
        }


        /// <summary>
        /// Only the project's first activity is checked; GetAccountRows also treats it as the root
        /// of the project's tree.
        /// </summary>
        public static bool ProjectContainsTransactions(Model.Project project)
        {
            if (project.Activities == null || !project.Activities.Any()) return false;

            return ActivityContainsTransactions(project.Activities.First());
        }

        /// <summary>
        /// True if this activity or any descendant has an employee with at least one transaction;
        /// the search stops at the first hit.
        /// </summary>
        public static bool ActivityContainsTransactions(Model.Activity activity)
        {
            if (activity.Employees != null)
            {
                if (activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
                {
                    return true;
                }
            }

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                foreach (var a in activity.SubActivities)
                {
                    if (ActivityContainsTransactions(a)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each project, the store pass over its top-level child activities runs to the end
        /// before the print pass, because the print pass reads the sums the store pass leaves in
        /// _empTransaction. GetProjects also fills _resources, which row building needs for unit
        /// names.
        /// </summary>
        private List<AccountRow> GetAccountRows()
        {
            var rows = new List<AccountRow>();

            var newProjects = GetProjects().Where(ProjectContainsTransactions).ToList();
            foreach (var p in newProjects)
            {
                if (p.Activities.First().SubActivities != null && p.Activities.First().SubActivities.Any())
                {
                    foreach (var a in p.Activities.First().SubActivities.Where(ActivityContainsTransactions))
                    {
                        StoreActivitySumsR(a, 0, p.Name, a.Name);
                    }
                }

                if (p.Activities.First().SubActivities != null && p.Activities.First().SubActivities.Any())
                {
                    foreach (var a in p.Activities.First().SubActivities.Where(ActivityContainsTransactions))
                    {
                        PrintActivitySumsR(a, 0, p.Name, a.Name, rows);
                    }
                }
                else
                {
                    // A root without children is printed itself with an empty subName, giving the
                    // path "P:". The project is then "P" and level 0 is empty.
                    p.Activities.First().Project = new Model.Project { Name = p.Name, Description = p.Description };

                    PrintActivitySumsR(p.Activities.First(), 0, p.Name, "", rows);
                }
            }
            return rows;
        }

        /// <summary>
        /// Looks up the employee's primary membership; non-primary ones never match. Returns that
        /// membership's unit path with leading and trailing backslashes removed, or "n/a" when no
        /// membership is found or it has no unit.
        /// </summary>
        private string GetOrganizationalUnit(int empId)
        {
            var res = _resources.Where(o =>
            {
                if (o.Employment.IsNotNull() && o.Employment.Employee.IsNotNull() && o.Employment.Employee.Id != null)
                {
                    if (o.Employment.Employee.Id.ToInternalInt().Value == empId)
                    {
                        return o.IsPrimary;
                    }
                }
                return false;
            }).FirstOrDefault();

            if (res.IsNotNull() && res.OrganizationalUnit.IsNotNull())
            {
                return res.GetUnitPath().Trim(new char[] { '\\' });
            }
            else
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Returns absolute hours as a decimal. The integer and fractional parts add back to
        /// TotalHours of Duration(), so -1h30m becomes 1.5 and the sign is lost.
        /// </summary>
        private double FormatDecimalHour(TimeSpan timespan)
        {
            var h = (int)timespan.Duration().TotalHours;
            var m = timespan.Duration().TotalHours - (int)timespan.Duration().TotalHours;
            var time = (double)h + m;

            return time;
        }

        /// <summary>
        /// Loads the named unit, or all units when none is named, with memberships expanded, and
        /// with sub-units too when descendants are included.
        /// </summary>
        public IEnumerable<Model.Project> GetProjects()
        {
            var ouIds = new List<int>();

            IEnumerable<Model.OrganizationalUnit> ous;
            string resExpr = "resourcemembership/employment/employee" + (_includeDescendants ? "|subunit" : "");
            if (!string.IsNullOrEmpty(_organizationalUnit))
            {
                ous = new[] { BocifModel.Current.OrganizationalUnits.Get(_organizationalUnit, _period, resExpr) };
            }
            else
            {
                ous = BocifModel.Current.OrganizationalUnits.GetAll(_period, resExpr);
            }

            // Declared before it is assigned so the lambda can call itself. It yields a unit and
            // then all its descendants, depth-first.
            Func<Model.OrganizationalUnit, IEnumerable<Model.OrganizationalUnit>> getSubUnits = null;
            getSubUnits = ou =>
                (ou.SubUnits == null)
                    ? new[] { ou }
                    : new[] { ou }.Concat(ou.SubUnits.SelectMany(c => getSubUnits(c)));

            var allOus = ous.SelectMany(ou => getSubUnits(ou)).ToList();

            // Each membership is tagged with the unit it was found under. Distinct keeps the first
            // membership per id, so a membership listed under several units keeps the first unit
            // in that order.
            _resources = allOus.Where(ou => ou.Resources != null).SelectMany(ou => ou.Resources.Select(r =>
            {
                r.OrganizationalUnit = ou;
                return r;
            })).Distinct(ResourceMembershipIdEqualityComparer.Instance).ToList();

            ouIds = allOus.Select(a => a.Id.ToInternalInt().Value).Distinct().ToList();

            string exp = "activity/activityitem|activity/accounttransaction/account|activity/accounttransaction/resourcemembership/employment/employee";
            var opt = new Dictionary<string, string> { { "isStatisticsQuery", "true" } };

            if (ouIds.Any())
            {
                // Builds a comma-separated id list: ids 3 and 7 give ",3,7", which is trimmed to
                // "3,7".
                string s = "";
                foreach (int id in ouIds)
                {
                    s += "," + id;
                }
                s = s.Trim(new char[] { ',' });
                opt.Add("sortOnOuIds", s);
            }

            // The expand expression pulls activity items, transactions with their accounts, and
            // the employees behind them, which the Store and Print methods read.
            return BocifModel.Current.Project.GetAll(_period, exp, parameters: null, queryContextParameters: opt);
        }

        public void Save()
        {

        }

        /// <summary>
        /// Columns are the project, one per activity level from 0 to numberOfAcktivities, then
        /// unit, name, employee number, and time with two decimals. A value of 1 creates "Aktivitet
        /// nivå 1" and "Aktivitet nivå 2"; -1 creates none.
        /// </summary>
        public class ExcelAccountTable : ExcelTable<AccountRow>
        {
            public ExcelAccountTable(string name, bool showDay, int numberOfAcktivities)
                : base(name)
            {
                AddReadOnlyColumn("Projekt", a => a.Project);
                for (int i = 0; i <= numberOfAcktivities; i++)
                {
                    var level = i + 1;
                    var c = AddReadOnlyColumn("Aktivitet nivå " + level, a => a.Activity);
                    c.Id = i;
                    // The placeholder getter is replaced by a level lookup. The lambda reads c.Id
                    // when it is called, and c.Id holds this column's level index.
                    c.ChangeGetter(a => a.GetActivityByLevel(c.Id));
                }
                AddReadOnlyColumn("Enhet", a => a.OrganizationalUnit);
                AddReadOnlyColumn("Namn", a => a.EmployeeName);
                AddReadOnlyColumn("Anstnr", a => a.EmployeeNumber);
                AddReadOnlyColumn("Tid", a => a.Balance, "0.00");
            }
        }

        public class AccountRow
        {
            public string Project { get; set; }
            public string Activity { get; set; }
            public Dictionary<int, string> Activities { get; set; }
            public string OrganizationalUnit { get; set; }
            public string EmployeeNumber { get; set; }
            public string EmployeeName { get; set; }
            public double Balance { get; set; }


            /// <summary>
            /// Rows with a shorter path return an empty string for deeper level columns. Activities
            /// must be set.
            /// </summary>
            public string GetActivityByLevel(int columnId)
            {
                if (!Activities.ContainsKey(columnId))
                {
                    return "";
                }
                return Activities[columnId];
            }
        }

        /// <summary>
        /// Splits a ':'-separated path into zero-based levels: "A:B" gives {0: "A", 1: "B"} and a
        /// top level of 1, and a path with no ':' is a single level 0, even when it is empty.
        /// Raises _maxLevels to the highest level seen, so every row must pass through here before
        /// the table is created.
        /// </summary>
        private Dictionary<int, string> GetActivitiesByLevelsStartingAtLastLevel(string name)
        {
            var list = new Dictionary<int, string>();

            var level = 0;
            var indexOf = name.IndexOf(":");

            while (indexOf >= 0)
            {
                list.Add(level++, name.Substring(0, indexOf));
                name = name.Substring(indexOf + 1);
                indexOf = name.IndexOf(":");
            }
            list.Add(level, name);

            if (_maxLevels < level)
            {
                _maxLevels = level;
            }

            return list;
        }
    }
}
