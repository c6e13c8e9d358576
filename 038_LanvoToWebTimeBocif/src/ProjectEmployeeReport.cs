/*
 * Builds a per-employee project report. Each selected employee gets one table listing the selected
 * projects where they have transactions, with rows for activities, their transactions and a
 * closing total per project. The constructor reads two server settings, and the layout, table
 * headers and every row builder follow them to produce two, three or four columns. When a
 * project's root activity has sub-activities, StoreActivitySumsR first records the level each
 * transaction sits at. AddActivitySums then walks the same tree and uses those levels to print
 * each transaction under its own activity. Running totals live in fields that are reset per
 * project and raised only by the transaction and progress row builders.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Component.Reports;
using PRITANEX.Collections;
using System.Xml;
using System.Runtime.Serialization;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.License;

#pragma warning disable 1591           // activate if we ever need XML-comments

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Rows and totals are kept in fields shared by the recursive helpers rather than passed as
    /// arguments, and GetReportData resets them per employee and per project.
    /// </summary>
    public class ProjectEmployeeReport : HeaderedReportGenerator
    {
        /// <summary>
        /// Maps a transaction, keyed by its object id from _transactionIds, to the deepest activity
        /// level at which StoreActivitySumsR met it. Each transaction object has its own entry.
        /// The map is filled for every employee and project in the run and is never cleared.
        /// </summary>
        private Dictionary<string, AccountTransactionLevel> _empTransaction = new Dictionary<string,AccountTransactionLevel>();
        /// <summary>
        /// Gives each transaction object a stable id for as long as this generator lives. The same
        /// object met in StoreActivitySums and later in PrintActivitySums therefore maps to the
        /// same key in _empTransaction.
        /// </summary>
        private ObjectIDGenerator _transactionIds = new ObjectIDGenerator();
        /// <summary>
        /// Rows of the table being built for the current employee. It is replaced with a new list
        /// per employee, and the row helpers append to it in the order they are reached.
        /// </summary>
        private List<XmlReportTableRow> _acticivtySums;
        /// <summary>
        /// Time total of the current project, reset per project. Only GetTransactionSum and
        /// GetProgressSum raise it, so it sums the printed transaction or progress rows, not the
        /// activity rows.
        /// </summary>
        private TimeSpan _projectTotal;
        private Settings _settings;

        /// <summary>
        /// Set from server settings in the constructor. The unit flag adds a count column, and both
        /// flags together add a second count column; the second flag alone changes nothing.
        /// </summary>
        private bool _useProjectUnit;
        private bool _useProjectSecondUnit;

        /// <summary>
        /// Unit and second-unit counts of the current project, reset together with _projectTotal
        /// and summed from unit transactions as their rows are built.
        /// </summary>
        private int _projectUnitTotals;
        private int _projectSecondUnitTotals;


        public ProjectEmployeeReport(string parameter)
            : base(parameter)
        {
            // Registers a settings filter for "serversetting" in the current view filter before
            // the matching query is fetched.
            QueryContext.ViewFilter.Current.AddNext<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(Resource.Setting).AddFromString("serversetting");

            var query = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(Resource.Setting);
            // Commit comes before any resources are read from the query.
            QueryContext.Commit();
            // Takes the first settings resource found; both column flags are fixed here for the
            // rest of the report.
            this._settings = query.GetResourcesOrNull().First();
            this._useProjectUnit = _settings.ServerSettings.UseProjectUnitRegistration;
            this._useProjectSecondUnit = _settings.ServerSettings.UseProjectSecondUnitRegistration;
        }

        /// <summary>
        /// Chooses one of three layouts. Both flags give a 115-wide name column plus three
        /// right-aligned 20-wide columns, units only gives 135 plus two, and otherwise it is 155
        /// plus one. Each adds up to 175, and the column count matches the rows built below.
        /// </summary>
        protected override string LayoutDocumentXml
        {
            get
            {
                // A second-unit flag without the unit flag falls through to the two-column layout,
                // the same combination the row builders check.
                if (_useProjectUnit && _useProjectSecondUnit)
                {
                    return @"<?xml version='1.0' encoding='utf-8'?>
                            <ReportLayout>
                                <Item id='PageHeader'>
                                  <Item id='Company' type='Header' />
                                  <Item id='Name' type='Header' />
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
                                  <Item id='Name' type='Header' />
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
                                  <Item id='Name' type='Header' />
                                  <Item id='Period' type='Header' />
                                </Item>
                                <Item id='Project' type='Repeater'>
                                    <Item id='Details_*' type='Table' alternateRowColor='true'>
                                      <Column Width='155'/>
                                      <Column Width='20' Align='Right'/>
                                </Item>
                                </Item>
                            </ReportLayout>
                            ";
                }
            }
        }

        public override string ReportName
        {
            get { return "Projektrapport för anställd"; }
        }

        public override XmlReportData GetReportData()
        {
            // Each membership in this list becomes its own table, so a membership listed twice
            // yields two tables.
            var resourceMemberships = Selection.GetResourceMemberships("employment/employee").ToList();
                
            var reportData = new XmlReportData();

            var pageHeader = new XmlPageHeader("PageHeader");
            pageHeader.AddHeader(new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            pageHeader.AddHeader(new XmlReportHeader { Id = "Name", Value = ReportName });
            // The period header joins the localized prefix and the formatted report period with
            // one space.
            pageHeader.AddHeader(new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod) });
            reportData.AddPageHeader(pageHeader);

            var projects = Selection.GetProjects().ToList();
            // With no selected projects the report holds only the page header and no tables.
            if (projects == null || !projects.AnyAndNotNull())
                return reportData;

            // Only projects that the helper reports as holding transactions are considered for any
            // employee.
            var projectwithActivities = projects.Where(ReportHelper.ProjectContainsTransactions).ToList();
            // Numbers the tables 1, 2, 3 and so on, giving ids Details_1, Details_2 that match the
            // Details_* item in the layout.
            int reportTable = 1;
            var resIds = resourceMemberships.Select(r => r.Employment.Employee.Id.ToInternalId().Value).Distinct().ToList();

           foreach (var resourceMembership in resourceMemberships)
            {
                // Each project's first activity serves as the root of its tree. The project is
                // kept for this employee when that root, or any activity below it, holds a
                // transaction of theirs.
                var projectsForEmployee = new List<Project>();
                foreach (var project in projectwithActivities)
                {
                    if(ActivityContainsEmployee(project.Activities.First(), resourceMembership.Employment.Employee))
                        projectsForEmployee.Add(project);
                }

                // A fresh row list per employee, so no table shares rows with another.
                _acticivtySums = new List<XmlReportTableRow>();
                foreach (var project in projectsForEmployee)
                {
                    // Totals start at zero for every project, so each total row counts only its
                    // own project.
                    _projectTotal = new TimeSpan();
                    _projectUnitTotals = 0;
                    _projectSecondUnitTotals = 0;

                    // The level pass must run before AddActivitySums, because PrintActivitySums
                    // prints only transactions whose recorded level matches. Starting at 1 makes
                    // the root's children record at level 2, the same level they are printed at
                    // below.
                    if (project.Activities.First().SubActivities.Any())
                        StoreActivitySumsR(project.Activities.First(), resourceMembership.Employment.Employee, 1, project.Name,""); 

                    if (project.Activities.First().SubActivities.Any())
                    {
                        var projectName = project.Name;

                        // The description is added in parentheses only when it is non-empty and
                        // differs from the name. For example, name "P1" with description "Build"
                        // gives "P1(Build)".
                        if (!String.IsNullOrEmpty(project.Description) && project.Name != project.Description)
                            projectName = projectName + "(" + project.Description + ")";
                        
                        // The project heading row always has two cells, whatever the column flags.
                        _acticivtySums.Add(new XmlReportTableRow{column = new[]{"[Bold]" + projectName, ""}});
                        foreach (var activity in project.Activities.First().SubActivities)
                        {
                            // Only sub-activities with this employee's transactions somewhere
                            // below them are printed, each at level 2, which is eight spaces of
                            // indent.
                            if (ActivityContainsEmployee(activity, resourceMembership.Employment.Employee))
                                AddActivitySums(activity, resourceMembership.Employment.Employee, 2);
                        }
                    }
                    else
                    {
                        // A project whose root has no sub-activities is printed as one activity at
                        // level 0, with no indent or dash, and its transactions follow at level 1.
                        // No level pass is needed, since the leaf branch prints all transactions
                        // directly.
                        if (ActivityContainsEmployee(project.Activities.First(), resourceMembership.Employment.Employee))
                        {
                            // Before it is printed, the root activity gets a new Project holding
                            // only the project's name and description.
                            project.Activities.First().Project = new Project { Name = project.Name, Description = project.Description};
                            AddActivitySums(project.Activities.First(), resourceMembership.Employment.Employee, 0);
                        }
                    }

                    string[] cols;
                    // The total row's cells follow the same flag combinations as the layout, so
                    // its column count matches the table.
                    if (_useProjectUnit && _useProjectSecondUnit)
                        cols = new[]{"[Bold,Italic,Underline]Total", "[Bold,Italic,Underline]" + _projectTotal.FormatWithZero(Selection.DurationFormat),
                                     "[Bold,Italic,Underline]" + _projectUnitTotals,
                                     "[Bold,Italic,Underline]" + _projectSecondUnitTotals
                        };
                    else if (_useProjectUnit)
                        cols = new[]{"[Bold,Italic,Underline]Total", "[Bold,Italic,Underline]" + _projectTotal.FormatWithZero(Selection.DurationFormat),
                                     "[Bold,Italic,Underline]" + _projectUnitTotals
                        };
                    else
                        cols = new[]{"[Bold,Italic,Underline]Total", "[Bold,Italic,Underline]" + _projectTotal.FormatWithZero(Selection.DurationFormat)
                        };
                    _acticivtySums.Add(new XmlReportTableRow { column = cols });
                    // An empty row separates one project's block from the next.
                    _acticivtySums.Add(new XmlReportTableRow { column = new[] { "", "" } });
                }
                if (_useProjectUnit && _useProjectSecondUnit)
                {
                    // Header cells are the employee name, localized hours, "Antal" and "Antal 2",
                    // one for each layout column.
                    var table = new XmlReportTable("Details_" + reportTable, new[]{resourceMembership.Employment.Employee.Name.Format(),
                                                        Localization.GetText(Texts.Report_Hours), "Antal", "Antal 2"
                    });
                    table.Row = _acticivtySums.ToArray();
                    reportData.AddTable(table);
                }
                else if (_useProjectUnit)
                {
                    var table = new XmlReportTable("Details_" + reportTable, new[]{resourceMembership.Employment.Employee.Name.Format(),
                                                         Localization.GetText(Texts.Report_Hours), "Antal"}
                    );
                    table.Row = _acticivtySums.ToArray();
                    reportData.AddTable(table);
                }
                else
                {
                    var table = new XmlReportTable("Details_" + reportTable, new[]{resourceMembership.Employment.Employee.Name.Format(),
                                                         Localization.GetText(Texts.Report_Hours)});
                    table.Row = _acticivtySums.ToArray();
                    reportData.AddTable(table);
                }
                // Advances the table number once per membership, even when no project rows were
                // added for it.
                reportTable++;
           }
            return reportData;
       }

        private bool ActivityContainsEmployee(Activity activity, Employee employee)
        {
            // An activity with a null or empty employee list returns false at once, without
            // looking at its sub-activities. Otherwise the result is true when this employee,
            // matched by internal id, has at least one transaction on the activity or on any
            // descendant.
            if (activity == null || activity.Employees == null || !activity.Employees.Any())
                return false;
            if (activity.Employees.Any(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value && 
                    o.AccountTransactions != null && o.AccountTransactions.Any()))
                return true;

            if (activity.SubActivities != null && activity.SubActivities.Any())
                foreach (var sub in activity.SubActivities)
                    if (ActivityContainsEmployee(sub, employee))
                        return true;

            return false;
        }

       /// <summary>
       /// Walks the tree in name order and records, for each of the employee's transactions, the
       /// deepest level it was seen at. A level is entered when an activity has sub-activities.
       /// Leaf activities without an Amount or without any transactions are skipped.
       /// </summary>
       private void StoreActivitySumsR(Activity activity, Employee employee, int level, string name, string subName)
       {
           // Returns early only for a leaf that has no Amount or whose employees hold no
           // transactions at all. This check looks at any employee's transactions, not only this
           // employee's.
           if ((activity.SubActivities == null || !activity.SubActivities.Any()) &&
                   (string.IsNullOrEmpty(activity.Amount) ||
                   activity.Employees == null ||
                   !activity.Employees.Any() ||
                   !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any())))
               return;
           if (activity.SubActivities != null && activity.SubActivities.Any())
           {
               // Children are recorded one level deeper: each child's subtree is walked first,
               // then the child's own transactions are recorded. Example: root at 1 has child A
               // with transaction t1, and A has child A1 with t2. Then t2 is recorded at level 3
               // and t1 at level 2.
               level++;
               foreach (var sub in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
               {
                   StoreActivitySumsR(sub, employee, level, name + ":" + subName, sub.Name);
                   // For a leaf child both calls record at the same level, so the second call
                   // finds the keys already present and changes nothing.
                   StoreActivitySums(sub, employee, level, name + ":" + subName, sub.Name);
               }
               level--;
           }
           else
           {
               // Reached only for a leaf that passed the check; its transactions are recorded at
               // the level given by the caller.
               StoreActivitySums(activity, employee, level, name, subName);
           }
       }

       /// <summary>
       /// Looks at this activity's own employee entries only, not its descendants. A transaction
       /// already in the map keeps the larger of its stored and new level.
       /// </summary>
       private void StoreActivitySums(Activity activity, Employee employee, int level, string name, string subName)
       {
           if (activity.Employees == null)
               return;
           foreach (var interestingAccount in activity.Employees.Where(o => 
                       o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value &&
                       o.AccountTransactions != null && o.AccountTransactions.Any()))
           {
               foreach ( var transaction in interestingAccount.AccountTransactions.OrderBy((a, b) => a.TransactionTime.CompareTo(b.TransactionTime)))
               {
                   bool firstTime;
                   string trKey = _transactionIds.GetId(transaction, out firstTime).ToString();
                   if (!_empTransaction.ContainsKey(trKey))
                   {
                       _empTransaction[trKey] = new AccountTransactionLevel { Level = level, Transaction = transaction };
                   }
                   else if (_empTransaction[trKey].Level < level)
                         _empTransaction[trKey].Level = level; 
               }
           }
       }

       /// <summary>
       /// Prints, one level deeper, this employee's transactions on the activity whose recorded
       /// level equals the given level; transactions missing from the map are not printed. In the
       /// example, PrintActivitySums(A, 2) prints t1 with twelve spaces of indent.
       /// </summary>
       private void PrintActivitySums(Activity activity, Employee employee, int level)
       {
           foreach (var interestingAccount in activity.Employees.Where(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value &&
                    o.AccountTransactions != null && o.AccountTransactions.Any()))
           {
               foreach (var transaction in interestingAccount.AccountTransactions.OrderBy((a, b) => a.TransactionTime.CompareTo(b.TransactionTime)))
               {
                   bool firstTime;
                   string trKey = _transactionIds.GetId(transaction, out firstTime).ToString();
                   if (_empTransaction.ContainsKey(trKey))
                   {
                       if (_empTransaction[trKey].Level == level)
                           _acticivtySums.Add(GetTransactionSum(transaction, level + 1));
                   }
               }
           }
       }

       /// <summary>
       /// Rows come in tree order: the activity row, then its own transactions, then its children
       /// sorted by name.
       /// </summary>
       private void AddActivitySums(Activity activity, Employee employee, int level)
       {
           // This branch handles activities with no Amount or no transactions on any employee. If
           // the helper finds transactions for them they get a summary row, and all their
           // sub-activities are visited by name one level deeper, without the employee check.
           if(string.IsNullOrEmpty(activity.Amount) ||
               activity.Employees == null ||
               !activity.Employees.Any() ||
               !activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
           {
               if (ReportHelper.ActivityContainsTransactions(activity))
               {
                   _acticivtySums.Add(GetActivitySum(activity, employee, level));
                   level++;
                   foreach (var subActivity in activity.SubActivities.OrderBy((o1, o2) => o1.Name.CompareTo(o2.Name)))
                   {
                        AddActivitySums(subActivity, employee, level);
                    }
               }
           }
           else
           {
                // Here the activity has its own Amount and transactions, so its row is followed by
                // them.
                _acticivtySums.Add(GetActivitySum(activity, employee, level));
                if (activity.SubActivities != null && activity.SubActivities.Any())
                {
                    // Own transactions come before the children, so they sit directly under the
                    // activity row. In the example, A1 is then printed at level 3 and its t2 at
                    // level 4, sixteen spaces in.
                    PrintActivitySums(activity, employee, level);
                    level++;
                    foreach (var subActivity in activity.SubActivities.OrderBy((o1, o2) => o1.Name.CompareTo(o2.Name)))
                        if (ActivityContainsEmployee(subActivity, employee))
                            AddActivitySums(subActivity, employee, level);
                    level--;
                }
                else
                {
                    // A leaf's transactions for this employee are listed in time order, one level
                    // deeper than its row.
                    level++;
                    foreach (var interestingAccount in activity.Employees.Where(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value &&
                        o.AccountTransactions != null && o.AccountTransactions.Any()))
                    {
                        foreach (var transaction in interestingAccount.AccountTransactions.OrderBy((o1, o2) => o1.TransactionTime.CompareTo(o2.TransactionTime)))
                        {
                            _acticivtySums.Add(GetTransactionSum(transaction, level));
                        }
                    }
                    level--;
                }
           }
       }

       /// <summary>
       /// Builds the bold summary row of one activity. Time is the sum of this employee's time
       /// transactions on this activity alone, and unit counts come from the helper. None of it is
       /// added to the project totals, which grow only from transaction and progress rows.
       /// </summary>
       private XmlReportTableRow GetActivitySum(Activity activity, Employee employee, int level)
       {
           var totalTime = new TimeSpan();
           int unitSum = 0;
           int secondUnitSum = 0;

           if (activity.Employees != null && activity.Employees.Any(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value &&
                    o.AccountTransactions.Any(a => a is TimeAccountTransaction)))
           {
               foreach (var transaction in activity.Employees.Where(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value).SelectMany(o => o.AccountTransactions).Where(a => a is TimeAccountTransaction))
               {
                   totalTime = totalTime.Add(transaction.AmountTS());
               }
           }

           var unitTransactions = ReportHelper.GetActivityUnitTransactionsForEmployee(activity, employee);
           if (unitTransactions != null && unitTransactions.Any())
           {
               // Both counts are summed over the helper's transactions, each cast to
               // UnitAccountTransaction.
               unitSum = (int)unitTransactions.Select(o => ((UnitAccountTransaction)o).Amount).Sum();
               secondUnitSum = (int)unitTransactions.Select(o => ((UnitAccountTransaction)o).SecondAmount).Sum();
           }

           var indent = "";
           string tagg = "";
           //Add name and descritiop.
           if (!String.IsNullOrEmpty(activity.Description) && activity.Name != activity.Description)
               tagg = "(" + activity.Description + ")";
           // Adds four spaces per level. At level 0 the name follows directly; otherwise a dash
           // comes first, so level 2 gives eight spaces, "-", the name and any "(description)".
           for (int l = 0; l < level; l++)
               indent += "    ";
            if(level == 0)
                indent += activity.Name;
            else
                indent = indent + "-" + activity.Name;

            string[] cols; 
            if (_useProjectSecondUnit && _useProjectUnit)
                cols = new[]{"[bold]" + indent + tagg, "[bold]" + totalTime.FormatWithZero(Selection.DurationFormat),
                            "[bold]" + unitSum,
                            "[bold]" + secondUnitSum};
            else if (_useProjectUnit)
                cols = new[]{"[bold]" + indent + tagg, "[bold]" + totalTime.FormatWithZero(Selection.DurationFormat),
                            "[bold]" + unitSum};
            else
                cols = new[]{"[bold]" + indent + tagg, "[bold]" + totalTime.FormatWithZero(Selection.DurationFormat)};

           return new XmlReportTableRow {column = cols};
       }

       /// <summary>
       /// Builds an italic dated row from a progress entry and adds its time and counts to the
       /// project totals. TimeAmount is an XML duration string converted with XmlConvert, so
       /// "PT1H30M" becomes 1:30; a null amount counts as zero.
       /// </summary>
       private XmlReportTableRow GetProgressSum(ActivityProgress progress, Employee employee, int level)
       {
           var ts = progress.TimeAmount != null
                        ? XmlConvert.ToTimeSpan(progress.TimeAmount)
                        : new TimeSpan();
           _projectTotal = _projectTotal.Add(ts);

           int unitAmount = progress.UnitAmount;
           int secondUnitAmount = progress.SecondUnitAmount;
           _projectUnitTotals += unitAmount;
           _projectSecondUnitTotals += secondUnitAmount;

           var indent = "";
           for (int l = 0; l < level; l++)
               indent += "    ";

           // The date is written as yyyy-MM-dd after the indent.
           indent = indent + progress.StartOrTime.ToString("yyyy-MM-dd");

           string[] cols;
           if (_useProjectUnit && _useProjectSecondUnit)
               cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat),
                            "[italic]" + unitAmount,
                            "[italic]" + secondUnitAmount}; 
            else if (_useProjectUnit)
               cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat),
                            "[italic]" + unitAmount}; 
            else
                cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat)}; 
           return new XmlReportTableRow { column = cols };
       }

       /// <summary>
       /// Builds the italic dated row for one transaction and adds to the project totals. A time
       /// transaction adds its duration and a unit transaction adds both counts; any cell not
       /// filled this way shows zero.
       /// </summary>
       private XmlReportTableRow GetTransactionSum(AccountTransaction transaction, int level)
       {
           TimeSpan ts;
           int unitAmount = 0;
           int secondUnitAmount=0;

           if (transaction is TimeAccountTransaction)
           {
               ts = transaction.AmountTS();
               _projectTotal = _projectTotal.Add(ts);
           }
           else
           {
               ts = new TimeSpan();
           }
           if (transaction is UnitAccountTransaction)
           {
               unitAmount = ((UnitAccountTransaction)transaction).Amount;
               secondUnitAmount = ((UnitAccountTransaction)transaction).SecondAmount;
               _projectUnitTotals += unitAmount;
               _projectSecondUnitTotals += secondUnitAmount;
           }

           
           var indent = "";
           for (int l = 0; l < level; l++)
               indent += "    ";

           // The date follows the indent in yyyy-MM-dd form, so a level 3 transaction shows twelve
           // spaces and then its date.
           indent = indent + transaction.TransactionTime.ToString("yyyy-MM-dd");

           string[] cols;
           // The same flag combinations as the layout choose the cell count.
           if(_useProjectUnit && _useProjectSecondUnit) 
               cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat),
                            "[italic]" + unitAmount,
                            "[italic]" + secondUnitAmount
                           }; 
            else if (_useProjectUnit)
               cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat),
                            "[italic]" + unitAmount}; 
            else
                cols = new[]{"[italic]" + indent, "[italic]" + ts.FormatWithZero(Selection.DurationFormat)}; 
          
           return new XmlReportTableRow { column = cols };
       }
    }
}
