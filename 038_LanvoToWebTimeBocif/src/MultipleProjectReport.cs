/*
 * Builds a per-project time report: one table for each project showing its activity tree with
 * hours, plus one or two unit-count columns when the server settings turn them on, and then a
 * final table with the grand total of project time. The constructor loads the server settings once
 * and sets two flags. LayoutDocumentXml, GetReportData and every row builder branch on these flags
 * so that the layout columns, the headers and the row widths match. For each project,
 * GetReportData resets the shared per-project state. It then runs StoreActivitySumsR to record
 * each employee's time on child activities in _empTransaction, and after that AddActivitySums
 * walks the same tree to emit rows, where PrintActivitySums subtracts that recorded child time
 * from a parent's employee time. Level-0 activity rows add up the unit totals shown in each
 * project's totals row.
 */
using PRITANEX.Collections;
using PRITANEX.License;
using PRITANEX.Localization;
using PRITANEX.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;


namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Each cell string starts with a style marker such as "[bold]", "[italic]" or
    /// "[bold,italic,underline]" followed by its text, and each row holds as many strings as the
    /// current layout has columns.
    /// </summary>
    public class MultipleProjectReport : HeaderedReportGenerator
    {
        private List<TransactionLevel> TransactionLevelList;
        /// <summary>
        /// Holds the server settings resource loaded in the constructor; only its two
        /// unit-registration flags are read afterwards.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// When true, a unit column headed "Antal" is added to every detail header, activity row,
        /// employee row and totals row.
        /// </summary>
        private bool _useProjectUnit;
        /// <summary>
        /// Adds the "Antal 2" column only when _useProjectUnit is also true; if it is set alone,
        /// every branch falls through to the two-column form because each test checks both flags or
        /// _useProjectUnit first.
        /// </summary>
        private bool _useProjectSecondUnit;
        /// <summary>
        /// Running unit sums for the current project, reset at the start of each project in
        /// GetReportData and increased only by level-0 rows in GetActivitySum.
        /// </summary>
        private int _projectUnitTotals;
        private int _projectSecondUnitTotals;

        public MultipleProjectReport(string parameter) : base(parameter)
        {
            // Registers a settings query restricted to the "serversetting" identifier; Commit must
            // run after TryGetQuery and before GetResourcesOrNull so the query has results to
            // read.
            QueryContext.ViewFilter.Current.AddNext<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(Resource.Setting)
                                .AddFromString("serversetting");

            var settingQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(Resource.Setting);
            QueryContext.Commit();
            // First() throws when the query yields nothing, so the report cannot be constructed
            // without a server settings resource.
            _settings = settingQuery.GetResourcesOrNull().First();

            _useProjectUnit = _settings.ServerSettings.UseProjectUnitRegistration;
            _useProjectSecondUnit = _settings.ServerSettings.UseProjectSecondUnitRegistration;
        }

        /// <summary>
        /// Returns one of three layouts based on the flags, with 4, 3 or 2 columns whose widths
        /// always add up to 175 (115+20+20+20, 135+20+20, 155+20), so the first column narrows as
        /// unit columns are added. The Details_* table inside the Project repeater matches the
        /// Details_1, Details_2 and later tables that GetReportData adds. Only the two-column
        /// layout declares a UnitTotals item.
        /// </summary>
        protected override string LayoutDocumentXml
        {
            get 
            {
                if (_useProjectUnit && _useProjectSecondUnit)
                {
                    return @"<?xml version='1.0' encoding='utf-8'?>
                            <ReportLayout>                  
                                <Item id='PageHeader'>
                                  <Item id='Company' type='Header' />                      
                                  <Item id='Period' type='Header' />
                                </Item>
                                <Item id='Project' type='Repeater'>
                                    <Item id='Details_*' type='Table' alternateRowColor='true'>
                                      <Column Width='115'/>
                                      <Column Width='20' Align='Right'/>
                                      <Column Width='20' Align='Right'/>
                                      <Column Width='20' Align='Right'/>
                                    </Item>
                                </Item>                                
                            </ReportLayout>
                            ";
                }
                else if (_useProjectUnit)
                {
                    return @"<?xml version='1.0' encoding='utf-8'?>
                            <ReportLayout>                  
                                <Item id='PageHeader'>
                                  <Item id='Company' type='Header' />                      
                                  <Item id='Period' type='Header' />
                                </Item>
                                <Item id='Project' type='Repeater'>
                                    <Item id='Details_*' type='Table' alternateRowColor='true'>
                                      <Column Width='135'/>
                                      <Column Width='20' Align='Right'/>
                                      <Column Width='20' Align='Right'/>
                                    </Item>
                                </Item>
                            </ReportLayout>
                            ";
                }
                else
                {
                    return @"<?xml version='1.0' encoding='utf-8'?>
                            <ReportLayout>                  
                                <Item id='PageHeader'>
                                  <Item id='Company' type='Header' />                      
                                  <Item id='Period' type='Header' />
                                </Item>
                                <Item id='Project' type='Repeater'>
                                    <Item id='Details_*' type='Table' alternateRowColor='true'>
                                      <Column Width='155'/>
                                      <Column Width='20' Align='Right'/>
                                    </Item>
                                </Item>
                                <Item id='UnitTotals' type='Table' alternateRowColor='true'>
                                    <Column Width='155'/>
                                    <Column Width='20' Align='Right'/>
                                </Item>
                            </ReportLayout>
                            ";
                }
            }
        }

        public override string ReportName
        {
            get { return "Projektrapport"; } 
        }

        /// <summary>
        /// Materialises the selection as a List because GetReportData casts the returned object
        /// back to List&lt;Project&gt;; any other collection type would make that cast throw.
        /// </summary>
        public override object GetData()
        {
            return Selection.GetProjects().ToList(); 
        }


        public override XmlReportData GetReportData()
        {
            List<Project> projects = (List<Project>)GetData();

            var reportData = new XmlReportData();

            // The company header comes from the licensed customer's name, and the period header
            // joins the localized prefix and the formatted ReportPeriod with a space.
            var ph = new XmlPageHeader("PageHeader");
            ph.AddHeader(new XmlReportHeader() { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            ph.AddHeader(new XmlReportHeader() { Id = "Name", Value = "Projekt/Anställd" });
            ph.AddHeader(new XmlReportHeader() { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod) });
            reportData.AddPageHeader(ph);
            // Numbers the detail tables starting at 1; it only advances for projects that pass the
            // transaction filter, so the ids stay consecutive.
            int xp = 1;

            // Grand total over all reported projects, built from each project's first-activity
            // amount rather than from the rows.
            TimeSpan totalTime = new TimeSpan();
            // Projects that ReportHelper reports as having no transactions produce no table and
            // add nothing to totalTime.
            foreach (Project project in projects.Where(ReportHelper.ProjectContainsTransactions))
            {
                // Both passes below write into these fields, so they must be reset here; otherwise
                // the previous project's keys and rows would mix into this one.
                _acticivtySums = new List<XmlReportTableRow>();
                _empTransaction = new Dictionary<string, List<TransactionLevel>>();
                _projectUnitTotals = 0;
                _projectSecondUnitTotals = 0;
                // The first activity's Amount is taken as the whole project's time. It is an XML
                // Schema duration parsed by XmlConvert.ToTimeSpan (for example "PT7H30M" becomes
                // 7:30), and a null value counts as zero. First() throws if the project has no
                // activities.
                var amount = project.Activities.First().Amount != null ? XmlConvert.ToTimeSpan(project.Activities.First().Amount) : TimeSpan.Zero; //get total project amount from first child
                totalTime = totalTime.Add(amount);

                // First pass: store employee time for the sub-activities before any rows are
                // built, because PrintActivitySums in the second pass compares against
                // _empTransaction. The first activity itself is not stored, and its children start
                // at level 0.
                if(project.Activities.First().SubActivities.Any())
                {
                    foreach (var activity in project.Activities.First().SubActivities)
                    {
                        StoreActivitySumsR(activity, 0, project.Name, activity.Name);
                    }
                }

                // Second pass: emit rows, calling with the same path, name and level arguments as
                // the first pass so the keys built in both passes match.
                if(project.Activities.First().SubActivities.Any())
                {
                    foreach (var activity in project.Activities.First().SubActivities)
                    {
                        AddActivitySums(activity, 0, project.Name, activity.Name);
                    }
                }
                else
                {
                    // With no sub-activities, the first activity itself becomes the only row
                    // source; it is first given a new Project carrying the project's name and
                    // description, and subName is left empty.
                    project.Activities.First().Project = new Project { Name = project.Name, Description = project.Description }; //hack to get projectname
                    AddActivitySums(project.Activities.First(), 0, project.Name, "");
                }


                // The totals row follows the layout's column count. Its hours come from the first
                // activity's amount, and its unit columns come from the level-0 sums collected by
                // GetActivitySum.
                string [] totalsRow;
                if (_useProjectSecondUnit && _useProjectUnit)
                {
                    totalsRow = new string[] { "[bold,italic,underline]" + Localization.GetText(Texts.Report_Total),
                                               "[bold,italic,underline]" + amount.FormatWithZero(Selection.DurationFormat),
                                               "[bold,italic,underline]" + _projectUnitTotals,
                                               "[bold,italic,underline]" + _projectSecondUnitTotals};
                }
                else if (_useProjectUnit)
                {
                    totalsRow = new string[] { "[bold,italic,underline]" + Localization.GetText(Texts.Report_Total),
                                               "[bold,italic,underline]" + amount.FormatWithZero(Selection.DurationFormat),
                                               "[bold,italic,underline]" + _projectUnitTotals};
                }
                else
                {
                    totalsRow = new string[] { "[bold,italic,underline]" + Localization.GetText(Texts.Report_Total),
                                               "[bold,italic,underline]" + amount.FormatWithZero(Selection.DurationFormat)};
                }

                _acticivtySums.Add(new XmlReportTableRow { column = totalsRow });

                // The description is appended in parentheses with no space, and only when it is
                // non-empty and differs from the name; name "P100" with description "Build" gives
                // "P100(Build)".
                var projTitle = project.Name;
                if (!string.IsNullOrEmpty(project.Description) && project.Name != project.Description)
                {
                    projTitle += "(" + project.Description + ")";
                }
                // The header count matches the totals row and every other row built under the same
                // flag combination; the unit headers "Antal" and "Antal 2" are literal, while the
                // hours header is localized.
                if (_useProjectUnit && _useProjectSecondUnit)
                {
                    reportData.AddTable(new XmlReportTable("Details_" + xp,
                                     new [] { projTitle, Localization.GetText(Texts.Report_Hours), "Antal", "Antal 2"})
                    {
                        Row = _acticivtySums.ToArray()
                    });
                }
                else if (_useProjectUnit)
                {
                    reportData.AddTable(new XmlReportTable("Details_" + xp,
                                     new [] { projTitle, Localization.GetText(Texts.Report_Hours), "Antal"})
                    {
                        Row = _acticivtySums.ToArray()
                    });
                }
                else
                {
                    reportData.AddTable(new XmlReportTable("Details_" + xp,
                                     new [] { projTitle, Localization.GetText(Texts.Report_Hours)})
                    {
                        Row = _acticivtySums.ToArray()
                    });

                }
                
                xp++;
            }

            // The final table holds a single bold row with the summed project time of every
            // reported project.
            var rows = new List<XmlReportTableRow>();
            rows.Add(new XmlReportTableRow
            {
                column = new string[] { "[bold,italic,underline]" + Localization.GetText(Texts.Report_Total), 
                                                      "[bold,italic,underline]" + totalTime.FormatWithZero(Selection.DurationFormat)}
            });

            reportData.AddTable(new XmlReportTable("UnitTotals",
                               new [] {"Total Projekttid", Localization.GetText(Texts.Report_Hours)})
            {
                Row = rows.ToArray()
            });

            return reportData;
        }

        /// <summary>
        /// Rows of the current project's detail table in output order; AddActivitySums,
        /// PrintActivitySums and the totals row all append to it.
        /// </summary>
        private List<XmlReportTableRow> _acticivtySums = new List<XmlReportTableRow>();
        /// <summary>
        /// Maps a key of the form path ":" employee internal id ":" level to the employee's figures
        /// on child activities at that level; the first pass writes it and PrintActivitySums reads
        /// it.
        /// </summary>
        private Dictionary<string,List<TransactionLevel>> _empTransaction = new Dictionary<string,List<TransactionLevel>>();

        /// <summary>
        /// Walks the activity tree in name order, mirroring AddActivitySums. When an activity has
        /// its own employee data and sub-activities, each direct child's figures are stored one
        /// level deeper under the parent's path extended with subName; a leaf with its own data is
        /// stored at its own level.
        /// </summary>
        private void StoreActivitySumsR(Activity activity, int level, string name, string subName)
        {
            // An activity with no own amount, no employees, or no employee with transactions
            // contributes nothing to the dictionary itself, but its sub-activities are visited
            // when ReportHelper finds transactions below it, as AddActivitySums does.
            if (string.IsNullOrEmpty(activity.Amount) || activity.Employees == null || !activity.Employees.Any() || !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                if (ReportHelper.ActivityContainsTransactions(activity))
                {
                    // Extends the path with the current subName, so child "C" of "B" in project
                    // "P" gets path "P:B" and subName "C".
                    foreach (var subActivity in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                    {
                        StoreActivitySumsR(subActivity, level + 1, name + ":" + subName, subActivity.Name);
                    }
                }
                return;
            }
            else
            {
                if (activity.SubActivities != null && activity.SubActivities.Any())
                {
                    // Raises the level once for all children, so it matches the level+1 that
                    // AddActivitySums passes to PrintActivitySums for this parent.
                    level ++;
                    foreach (var subActivity in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                    {
                        StoreActivitySumsR(subActivity, level, name + ":" + subName, subActivity.Name);
                        // For a leaf child with its own data, the recursive call above has already
                        // made this same StoreActivitySums call with the same arguments; the Name
                        // check in StoreActivitySums stops the second call from adding a
                        // duplicate.
                        StoreActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                    }
                    level --;
                }
                else
                {
                    StoreActivitySums(activity, level, name, subName);
                }
            }
        }

        /// <summary>
        /// For each employee with at least one transaction, sums the time transactions through
        /// AmountTS and both unit amounts, then files one TransactionLevel under a key built from
        /// path, employee and level. Path "P:B", employee internal id 42 and level 1 give the key
        /// "P:B:42:1".
        /// </summary>
        private void StoreActivitySums(Activity activity, int level, string name, string subName)
        {
            foreach (var t in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                var projKey = name + ":" + t.Employee.Id.ToInternalId().Value.ToString() + ":" + level.ToString();
                // An employee with only unit transactions gets a zero time amount here, and one
                // with only time transactions keeps both unit amounts at zero.
                var timeAmount     = t.AccountTransactions.Any(o => o is TimeAccountTransaction) ? t.AccountTransactions.Where(o => o is TimeAccountTransaction).Select(o => o.AmountTS()).Sum() : TimeSpan.Zero;
                var unitAmount     = 0;
                var secondUnitAmount = 0;
                var utransactions  = t.AccountTransactions.Any(o => o is UnitAccountTransaction) ? t.AccountTransactions.Where(a => a is UnitAccountTransaction).ToList() : null;
                if (utransactions != null && utransactions.Any())
                {
                    
                    unitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).Amount).Sum();
                    secondUnitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).SecondAmount).Sum();
                }

                var transactionLevel = new TransactionLevel() {Name = subName, Level = level, Amount = timeAmount, 
                                                               UnitAmount = unitAmount, SecondUnitAmount = secondUnitAmount, 
                                                               Transaction = t};

                // Entries under one key are unique by activity name: a second entry with the same
                // subName is dropped rather than added to the first.
                if (_empTransaction.ContainsKey(projKey))
                {
                    var list = _empTransaction[projKey];

                    var exists = false;
                    foreach (var elt in list)
                    {
                        if (elt.Name == subName)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        list.Add(transactionLevel);
                    }
                }
                else
                {
                    var transactions = new List<TransactionLevel>();
                    transactions.Add(transactionLevel);
                    _empTransaction.Add(projKey, transactions);
                }
            }
        }

        /// <summary>
        /// Emits one employee row for each employee with transactions on a parent activity, showing
        /// only time not already recorded on its children. If the parent shows 8:00 for an employee
        /// whose stored child entries under the same key sum to 5:00, the row shows 3:00. Equal
        /// sums produce no row, and a missing key produces the employee's full row.
        /// </summary>
        private void PrintActivitySums(Activity activity, int level, string name, string subName)
        {
            foreach (var t in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                var projKey = name + ":" + t.Employee.Id.ToInternalId().Value.ToString() + ":" + level.ToString();
                var timeAmount     = t.AccountTransactions.Any(o => o is TimeAccountTransaction) ? t.AccountTransactions.Where(o => o is TimeAccountTransaction).Select(o => o.AmountTS()).Sum() : TimeSpan.Zero;
                var unitAmount     = 0;
                var secondUnitAmount = 0;
                var utransactions  = t.AccountTransactions.Any(o => o is UnitAccountTransaction) ? t.AccountTransactions.Where(a => a is UnitAccountTransaction).ToList() : null;
                if (utransactions != null && utransactions.Any())
                {
                    
                    unitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).Amount).Sum();
                    secondUnitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).SecondAmount).Sum();
                }

                if (_empTransaction.ContainsKey(projKey))
                {
                    var list = _empTransaction[projKey];
                    // Adds up the stored child time for this employee, path and level, ignoring
                    // the stored unit amounts.
                    var entrySum = list.Select(o => o.Amount).Sum();
                    if (entrySum != timeAmount)
                    {
                        // Only the time is reduced by the child sum; the unit columns in this row
                        // carry the parent's full unit sums.
                        var transactionLevel = new TransactionLevel() { Name = subName, Level = level, Amount = timeAmount - entrySum, 
                                                                    UnitAmount = unitAmount, SecondUnitAmount = secondUnitAmount, 
                                                                    Transaction = t };
                        _acticivtySums.Add(GetEmployeeSum(transactionLevel));
                    }
                }
                else
                {
                    _acticivtySums.Add(GetEmployeeSum(t, level));
                }
            }
        }

        /// <summary>
        /// Appends rows for one activity and its subtree: a bold activity row, then the employees'
        /// remaining time on it, then its children in name order, indented one level per depth.
        /// </summary>
        private void AddActivitySums(Activity activity, int level, string name, string subName)
        {
            // Same test as in StoreActivitySumsR, so both passes take the same branch and their
            // levels stay in step.
            if (string.IsNullOrEmpty(activity.Amount) || activity.Employees == null || !activity.Employees.Any() || !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                if (ReportHelper.ActivityContainsTransactions(activity))
                {
                    // An activity without its own employee data still gets a header row, using its
                    // Amount or zero, before its children one level deeper; an activity without
                    // transactions emits nothing.
                    _acticivtySums.Add(GetActivitySum(activity, level));
                    level ++;
                    foreach (var subActivity in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                    {
                        AddActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                    }
                }
                return;
            }

            _acticivtySums.Add(GetActivitySum(activity, level));

            if(activity.SubActivities != null && activity.SubActivities.Any())
            {
                level ++;
                // Passes the parent's extended path and level+1, which is the same key
                // StoreActivitySumsR used when it stored this activity's children, so the lookup
                // finds their entries.
                PrintActivitySums(activity, level, name + ":" + subName, subName);

                foreach (var subActivity in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                {
                    AddActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                }
                level --;
            }
            else
            {    
                // For a leaf, each employee with transactions gets one italic row, indented one
                // level below the activity row.
                level++;
                foreach (var activityEmp in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
                {
                    _acticivtySums.Add(GetEmployeeSum(activityEmp, level));
                }
                level--;
            }
        }

        /// <summary>
        /// Builds the bold row for one activity: its duration parsed from Amount (zero when empty),
        /// its unit sums, and an indented label.
        /// </summary>
        private XmlReportTableRow GetActivitySum(Activity activity, int level)
        {
            TimeSpan activityAmount;
            if (string.IsNullOrEmpty(activity.Amount))
            {
                activityAmount = TimeSpan.Zero;
            }
            else
            {
                activityAmount = XmlConvert.ToTimeSpan(activity.Amount);
            }

            var unitAmount = 0;
            var secondUnitAmount = 0;
            // Every element returned by ReportHelper.GetActivityUnitTransactions is cast to
            // UnitAccountTransaction, so it must be one or the cast throws.
            var transactions = ReportHelper.GetActivityUnitTransactions(activity);
            
            if (transactions != null && transactions.Any())
            {
                unitAmount = transactions.Select(o => ((UnitAccountTransaction)o).Amount).Sum();
                secondUnitAmount = transactions.Select(o => ((UnitAccountTransaction)o).SecondAmount).Sum();
                // Only level-0 rows add to the project's unit totals; deeper rows show their sums
                // but add nothing.
                if(level == 0)
                {
                    _projectUnitTotals += unitAmount;
                    _projectSecondUnitTotals += secondUnitAmount;
                }
            }

            var prefix = "";
            var subname = "";
            if (!string.IsNullOrEmpty(activity.Description) && activity.Name != activity.Description)
            {
                subname = "(" + activity.Description + ")";
            }

            // Adds four spaces for each level, and a "-" before the name below level 0; at level
            // 2, name "Dev" with description "Development" gives "        -Dev(Development)".
            for (var i = 0; i < level; i++)
            {
                prefix += "    ";
            }

            if(level == 0)
            {
                prefix += activity.Name;
            }
            else
            {
                prefix += "-" + activity.Name;
            }

            string[] row;
            if (_useProjectSecondUnit && _useProjectUnit)
            {
                 row = new string[] { "[bold]" + prefix + subname,
                                           "[bold]" + activityAmount.FormatWithZero(Selection.DurationFormat),
                                           "[bold]" + unitAmount,
                                           "[bold]" + secondUnitAmount};
            }
            else if (_useProjectUnit)
            {
                row = new string[] { "[bold]" + prefix + subname,
                                           "[bold]" + activityAmount.FormatWithZero(Selection.DurationFormat),
                                           "[bold]" + unitAmount};
            }
            else
            {
                row = new string[] { "[bold]" + prefix + subname,
                                           "[bold]" + activityAmount.FormatWithZero(Selection.DurationFormat)};
            }

            return new XmlReportTableRow
                       {
                            column = row
                       };

        }

        /// <summary>
        /// Formats precomputed figures, including the reduced time from PrintActivitySums, as an
        /// italic employee row indented four spaces per level, with no "-" marker, unlike activity
        /// rows.
        /// </summary>
        private XmlReportTableRow GetEmployeeSum(TransactionLevel transactionLevel)
        {
            var timeAmount = transactionLevel.Amount;
            var unitAmount = transactionLevel.UnitAmount;
            var secondUnitAmount = transactionLevel.SecondUnitAmount;
            var level = transactionLevel.Level;

            var name = "";

            for (var i = 0; i < level; i++)
            {
                name += "    ";
            }

            name += transactionLevel.Transaction.Employee.Name.Format();

            string[] row;
            if (_useProjectSecondUnit && _useProjectUnit)
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat),
                               "[italic]" + unitAmount,
                               "[italic]" + secondUnitAmount
                           };
            }
            else if (_useProjectUnit)
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat),
                               "[italic]" + unitAmount
                           };
            }
            else
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat)
                           };
            }

            return new XmlReportTableRow { column = row };
        }

        /// <summary>
        /// Computes the employee's figures straight from the raw transactions, as StoreActivitySums
        /// does, and formats them like the other overload; missing time or unit transactions give
        /// zero in those columns.
        /// </summary>
        private XmlReportTableRow GetEmployeeSum(EmployeeAccountTransaction transaction, int level)
        {
            var timeAmount = transaction.AccountTransactions.Any(o => o is TimeAccountTransaction) ? transaction.AccountTransactions.Where(o => o is TimeAccountTransaction).Select(o => o.AmountTS()).Sum() : TimeSpan.Zero;
            var unitAmount = 0;
            var secondUnitAmount = 0;
            var utransactions = transaction.AccountTransactions.Any(o => o is UnitAccountTransaction) ? transaction.AccountTransactions.Where(a => a is UnitAccountTransaction).ToList() : null;
            if (utransactions != null && utransactions.Any())
            {
                unitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).Amount).Sum();
                secondUnitAmount = utransactions.Select(o => ((UnitAccountTransaction)o).SecondAmount).Sum();
                
            }
            var name = "";

            for (var i = 0; i < level; i++)
            {
                name += "    ";
            }

            name += transaction.Employee.Name.Format();

            string[] row;
            if (_useProjectSecondUnit && _useProjectUnit)
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat),
                               "[italic]" + unitAmount,
                               "[italic]" + secondUnitAmount
                           };
            }
            else if (_useProjectUnit)
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat),
                               "[italic]" + unitAmount
                           };
            }
            else
            {
                row = new string[]
                           {
                               "[italic]" + name,
                               "[italic]" + timeAmount.FormatWithZero(Selection.DurationFormat)
                           };
            }
            

            return new XmlReportTableRow { column = row };
        }
    }
}
