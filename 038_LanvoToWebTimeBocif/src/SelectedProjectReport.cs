/*
 * Builds a project report: a page header for the selected project, then a two-column table of
 * indented activity rows with their hour amounts, italic per-employee rows beneath them, and a
 * final total row. GetReportData walks the first activity's sub-activities twice.
 * StoreActivitySumsR first fills _empTransaction with each employee's sums on child activities.
 * AddActivitySums then appends rows to _acticivtySums, and PrintActivitySums uses the stored sums
 * so a parent shows only the part of an employee's amount that its children do not already cover.
 * Both fields belong to the instance and are filled while GetReportData runs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LanvoTo.Component.Reports;
using LanvoTo.Transformations;
using PRITANEX.Collections;
using PRITANEX.License;

namespace LanvoTo.WebTime.Bocif
{
	public class SelectedProjectReport : HeaderedReportGenerator
	{
        /// <summary>
        /// Rows of the Details table, in print order; the total row is appended after every
        /// activity row.
        /// </summary>
        private List<XmlReportTableRow> _acticivtySums = new List<XmlReportTableRow>();
        /// <summary>
        /// Maps a key made of parent path, employee internal id and level, e.g. "P:A:7:1", to that
        /// employee's stored sums on the parent's child activities, one entry per child name;
        /// StoreActivitySums writes it and PrintActivitySums reads it.
        /// </summary>
        private Dictionary<string, List<TransactionLevel>> _empTransaction = new Dictionary<string, List<TransactionLevel>>();

		public SelectedProjectReport(string parameter)
			: base( parameter )
		{
		}

        /// <summary>
        /// The ids Company, Name, Period and Details must match the ids GetReportData uses; the
        /// second table column holds the right-aligned hours.
        /// </summary>
        protected override string LayoutDocumentXml
        {
            get
            {
                return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>                  
                    <Item id='PageHeader'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />
                      <Item id='Period' type='Header' />
                    </Item>
                    <Item id='Details' type='Table' alternateRowColor='true'>
                      <Column Width='155'/>
                      <Column Width='20' Align='Right'/>
                    </Item>   
                </ReportLayout>
                ";
            }
        }

		public override string ReportName
		{
			get { return "Projektrapport"; }
		}

		/// <summary>
		/// Looks up the project chosen in the report selection; GetReportData casts the result to
		/// Project.
		/// </summary>
		public override object GetData()
		{
			return Selection.GetProject(Selection.ReportProjectId);
		}

        public override XmlReportData GetReportData()
        {
            var project = (Project) GetData();

            var data = new XmlReportData();

            var pageHeader = new XmlPageHeader( "PageHeader" );
            pageHeader.AddHeader( new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName } );
            pageHeader.AddHeader( new XmlReportHeader { Id = "Name", Value = GetReportTitle(project.Name) } );
            pageHeader.AddHeader( new XmlReportHeader { Id = "Period", Value = Localization.GetText( Texts.Report_PeriodPrefix ) + " " + FormatPeriod( ReportPeriod ) } );
            data.AddPageHeader( pageHeader );

            TimeSpan projectSum;
            // The project total is the first activity's Amount, an xs:duration string such as
            // "PT7H30M" (7 h 30 min); an empty string counts as zero.
            if( String.IsNullOrEmpty( project.Activities.First().Amount ) )
                projectSum = TimeSpan.Zero;
            else
                projectSum = XmlConvert.ToTimeSpan( project.Activities.First().Amount );

            // With no hours the report has only the page header and no Details table.
            if( projectSum == TimeSpan.Zero )
                return data;

            // The store pass must finish before the add pass, because PrintActivitySums looks up
            // the per-child sums that it stores.
            if( project.Activities.First().SubActivities.Any() )
            {
                foreach( var sub in project.Activities.First().SubActivities )
                    StoreActivitySumsR( sub, 0, project.Name, sub.Name );
            }

            if( project.Activities.First().SubActivities.Any() )
            {
                foreach( var sub in project.Activities.First().SubActivities )
                    AddActivitySums( sub, 0, project.Name, sub.Name );
            }
            else
            {
                // Without sub-activities the root activity is reported itself at level 0 with an
                // empty sub-name, after being given a Project that holds only the project's name
                // and description.
                project.Activities.First().Project = new Project { Name = project.Name, Description = project.Description};
                AddActivitySums( project.Activities.First(), 0, project.Name, "" );
            }

            // add final sum row
            _acticivtySums.Add( new XmlReportTableRow { column = new[] { "[bold,italic,underline]" + Localization.GetText( Texts.Report_Total ), "[bold,italic,underline]" + projectSum.FormatWithZero( Selection.DurationFormat ) } } );

            // The first column heading is the project name, with the description in parentheses
            // when it differs, e.g. "P1(Website)".
            string nametext = project.Name;
            if( !String.IsNullOrEmpty( project.Description ) && project.Name != project.Description )
                nametext += "(" + project.Description + ")";

            data.AddTable( new XmlReportTable( "Details", new[] { nametext, Localization.GetText( Texts.Report_Hours ) } ) { Row = _acticivtySums.ToArray() } );

            return data;
        }

        /// <summary>
        /// Walks down to leaf activities and stores per-employee sums for them. Activities with no
        /// amount or no employee transactions store nothing themselves, but their children are
        /// walked when ReportHelper reports transactions in their subtree.
        /// </summary>
        private void StoreActivitySumsR( Activity activity, int level, string name, string subName )
        {
            if( String.IsNullOrEmpty( activity.Amount ) || activity.Employees==null ||
                !activity.Employees.Any() || !activity.Employees.Any( o => o.AccountTransactions != null && o.AccountTransactions.Any() ) )
            {
                if( ReportHelper.ActivityContainsTransactions( activity ) )
                {
                    level++;
                    // Children are walked in name order, and the path grows by the current
                    // sub-name, e.g. "P" with sub-name "A" becomes "P:A".
                    foreach (var sub in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                        StoreActivitySumsR( sub, level, name + ":" + subName, sub.Name );
                }
                return;
            }

            // When the activity has its own transactions and also has children, each child is
            // walked and then stored one level deeper under this activity's path. For a leaf child
            // both calls use the same key and name, so the Name check in StoreActivitySums keeps
            // it from being stored twice.
            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                level++;
                foreach (var sub in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                {                    
                    StoreActivitySumsR(sub, level, name + ":" + subName, sub.Name);                
                    // propagate outdata values to root
                    StoreActivitySums(sub, level, name + ":" + subName, sub.Name);
                }
                level--;
            }
            else
                StoreActivitySums(activity, level, name, subName);            
        }
        /// <summary>
        /// For each employee with transactions on the activity, records a TransactionLevel with the
        /// time sum and unit sums under the key of path, internal employee id and level. The first
        /// entry for a key creates the list; later entries are added only when the list has no
        /// entry with the same Name.
        /// </summary>
        private void StoreActivitySums(Activity activity, int level, string name, string subName)
        {
            foreach (var employee in
                activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {
                string key = name + ":" +employee.Employee.Id.ToInternalId().Value.ToString() + ":" + level.ToString();

                // Only TimeAccountTransaction amounts count toward the time sum; with none, the
                // sum is zero.
                var sum = employee.AccountTransactions.Any(o => o is TimeAccountTransaction)
                              ?
                                  employee.AccountTransactions.Where( o => o is TimeAccountTransaction ).Select( o => o.AmountTS() ).Sum()
                              : TimeSpan.Zero;

                int unitamount = 0;
                int secondunitamount = 0;
                var unit = employee.AccountTransactions.Any( o => o is UnitAccountTransaction ) ?
                    employee.AccountTransactions.Where( a => a is UnitAccountTransaction ).ToList() : null;
                if (unit != null && unit.Any())
                {                    
                    // Unit and second-unit amounts are summed separately and cast to int.
                    unitamount = (int) unit.Select( o => ((UnitAccountTransaction) o).Amount ).Sum();
                    secondunitamount = (int) unit.Select( o => ((UnitAccountTransaction) o).SecondAmount ).Sum();
                }

                var trans = new TransactionLevel {Name = subName, Level = level, Amount = sum, UnitAmount = unitamount, SecondUnitAmount = secondunitamount, Transaction = employee};
                
                if (_empTransaction.ContainsKey(key))
                {
                    // add only if following name != next level
                    var transLevels = _empTransaction[key];
                    bool found = false;
                    foreach (var t in transLevels)
                    {
                        if (t.Name == subName)
                            found = true;
                    }

                    if (!found)
                        transLevels.Add(trans);
                }
                else
                {
                    var transLevels = new List<TransactionLevel> {trans};
                    _empTransaction.Add(key, transLevels);
                }
            }
        }       
        
        /// <summary>
        /// Appends the activity's bold row and then, depth-first in name order, the rows beneath
        /// it; level sets the indent of each row.
        /// </summary>
        private void AddActivitySums( Activity activity, int level, string name, string subName )
        {
            // if no employee transactions - add name only
            if( String.IsNullOrEmpty( activity.Amount ) || activity.Employees == null ||
                !activity.Employees.Any() || !activity.Employees.Any( o => o.AccountTransactions != null && o.AccountTransactions.Any() ) )
            {
                // An activity without its own employee transactions still gets a row and has its
                // children walked when its subtree has transactions; otherwise it is left out.
                if( ReportHelper.ActivityContainsTransactions( activity ) )
                {
                    _acticivtySums.Add( GetActivitySum( activity, level ) );

                    level++;
                    foreach (var sub in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                        AddActivitySums( sub, level, name + ":" + subName, sub.Name );
                }

                return;
            }

            _acticivtySums.Add( GetActivitySum( activity, level ) );

            // A parent with children shows, one level deeper, each employee's remainder not
            // covered by the children, before the children's own rows.
            if( activity.SubActivities != null && activity.SubActivities.Any() )
            {
                level++;
                // print sums for lowest level
                PrintActivitySums( activity, level, name + ":" + subName, subName );
                foreach( var sub in activity.SubActivities.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
                    AddActivitySums( sub, level, name + ":" + subName, sub.Name );
            }
            else
            {
                // A leaf lists each employee's full time sum one level below the activity.
                level++;
                // print employee sums where activity points to rule.
                foreach( var employee in activity.Employees.Where( o => o.AccountTransactions != null && o.AccountTransactions.Any() ) )
                    _acticivtySums.Add( GetEmployeeSum( employee, level ) );

            }
            level--;
        }

        /// <summary>
        /// Formats a stored or remainder sum as an italic row indented four spaces per Level, so
        /// level 2 gives eight spaces before the employee name.
        /// </summary>
        private XmlReportTableRow GetEmployeeSum( TransactionLevel transactionLevel )
        {
            var sum = transactionLevel.Amount;
            var amountLevel = transactionLevel.Level;
            var name = "";
            for( var i = 0; i < amountLevel; i++ )
                name += "    ";
            name += transactionLevel.Transaction.Employee.Name.Format();

            return new XmlReportTableRow { column = new[] {"[italic]" + name, "[italic]" + sum.FormatWithZero( Selection.DurationFormat )}};
        }

        /// <summary>
        /// Same row shape as the TransactionLevel overload, but the amount is the sum of the
        /// employee's TimeAccountTransaction amounts, so unit transactions do not appear.
        /// </summary>
        private XmlReportTableRow GetEmployeeSum( EmployeeAccountTransaction transaction, int level )
        {
            var sum = transaction.AccountTransactions.Any(o=>o is TimeAccountTransaction) ? 
                        transaction.AccountTransactions.Where(o=>o is TimeAccountTransaction).Select( o => o.AmountTS() ).Sum() : TimeSpan.Zero;

            var name = "";
            for( var i = 0; i < level; i++ )
                name += "    ";
            name += transaction.Employee.Name.Format();

            return new XmlReportTableRow { column = new[] { "[italic]" + name, "[italic]" + sum.FormatWithZero( Selection.DurationFormat ) } };
        }

        /// <summary>
        /// Builds the bold activity row with four spaces per level, a leading "-" below level 0,
        /// and the description in parentheses when it differs from the name. For example, level 1
        /// "Design" with description "UI" gives "    -Design(UI)". An empty Amount prints as zero.
        /// </summary>
        private XmlReportTableRow GetActivitySum( Activity activity, int level )
        {
            TimeSpan actAmount;
            if( String.IsNullOrEmpty( activity.Amount ) )
                actAmount = TimeSpan.Zero;
            else
                actAmount = XmlConvert.ToTimeSpan( activity.Amount );

            var name = "";
            var desc = "";
            if( !String.IsNullOrEmpty( activity.Description ) && activity.Name != activity.Description )
                desc = "(" + activity.Description + ")";
            for( var i = 0; i < level; i++ )
                name += "    ";
            if( level == 0 )
                name += activity.Name;
            else
                name += "-" + activity.Name;            
            
            return new XmlReportTableRow { column = new[] { "[bold]" + name + desc, "[bold]" + actAmount.FormatWithZero( Selection.DurationFormat ) } };
        }

        /// <summary>
        /// For each employee with transactions on a parent activity, compares their time sum on it
        /// with the child sums stored under the same path, employee and level key. For example, 10
        /// h on the parent and children stored at 4 h and 3 h give a row of 3 h, and equal sums
        /// give no row. An employee with no stored child sums gets a row with the whole parent sum.
        /// </summary>
        private void PrintActivitySums( Activity activity, int level, string name, string subName )
        {
            foreach( var employee in activity.Employees.Where( o => o.AccountTransactions != null && o.AccountTransactions.Any() ) )
            {
                string key = name + ":" + employee.Employee.Id.ToInternalId().Value.ToString() + ":" + level.ToString();

                var sum = employee.AccountTransactions.Any(o=>o is TimeAccountTransaction) ? 
                    employee.AccountTransactions.Where(o=>o is TimeAccountTransaction).Select( o => o.AmountTS() ).Sum() : TimeSpan.Zero;
                if( _empTransaction.ContainsKey( key ) )
                {
                    // see if the sum of the corresponding activities is the same as activitySum ... differences in result since parent does not have to be the same as the sum of children's amounts.
                    var transLevels = _empTransaction[key];
                    var newamount = transLevels.Select( o => o.Amount ).Sum();
                    if( newamount != sum )
                    {
                        // The row carries only the time difference; the unit amounts are zero.
                        var transaction = new TransactionLevel { Name = subName, Level = level, Amount = sum - newamount, UnitAmount = 0, SecondUnitAmount = 0, Transaction = employee };
                        _acticivtySums.Add( GetEmployeeSum( transaction ) );
                    }
                }
                else
                    _acticivtySums.Add( GetEmployeeSum( employee, level ) );
            }
        }
	}

    /// <summary>
    /// One employee's sums on one activity as stored in _empTransaction: Name is the activity's
    /// sub-name used in the duplicate check, Level is its depth, and Transaction is the employee's
    /// transaction record.
    /// </summary>
    public class TransactionLevel
    {
        public string Name{ get; set; }
        public int Level{ get; set; }
        public TimeSpan Amount{ get; set; }
        public int UnitAmount { get; set; }
        public int SecondUnitAmount { get; set; }

        public EmployeeAccountTransaction Transaction { get; set; }        
    }
}
