/*
 * Builds a read-only Excel list of employees' account sums per cost centre for a period. The
 * constructor calls GetAccountRows, which loads organizational units and their resources through
 * GetResources, turns each resource into either one summed row or one row per workday, and fills
 * standardAccounts as a side effect. Only after that can the table be built, because its columns
 * come from standardAccounts. The table is written to the current sheet together with the period
 * labels, and the Excel cursor and screen-updating state are restored afterwards.
 */
using MSExcel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.ViewModels;
using System.Xml;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace ExcelClient
{
	public class CostCentreAccountList : IWebTimeExcelList
	{
		public class ExcelCostCentreAccountTable : ExcelTable<CostCentreAccountRow>
		{
			/// <summary>
			/// Columns are derived from the account groups, so a row's Balances list must follow
			/// the same order as accounts: Balances[gidx] belongs to accounts[g]. Summary groups
			/// get no column but keep their index, so later groups still line up.
			/// </summary>
			public ExcelCostCentreAccountTable(string name, bool showDay, List<CorrectionStandardAccountGroupModel> accounts) : base(name, null)
			{
				if (showDay)
				{
					AddReadOnlyColumn("Datum", a => a.Datum);
				}
				AddReadOnlyColumn("Namn", a => a.Name);
				AddReadOnlyColumn("Anstnr", a => a.EmployeeNumber);
				AddReadOnlyColumn("Personnummer", a => a.NationalIdentityNumber);
				AddReadOnlyColumn("Enhet", a => a.OrganizationalUnit);
				AddReadOnlyColumn("Kostnadsställe", a => a.CostCentre);
				AddReadOnlyColumn("Hemma/Avvikande", a => a.IsPrimary);
				for (int g = 0; g < accounts.Count; g++)
				{
					// gidx and j copy the loop counters because the lambdas run later, when the
					// table is written; a captured for-loop variable would by then hold its final
					// value.
					int gidx = g;
					if (accounts[g].Type == StandardAccountType.Summary)
					{
						// Ingen summering i denna listan av kostnadsställe
						continue;
					}
					// Groups showing a total read TotalBalanceAsDouble, the others read
					// AmountAsDouble and get a one-based prefix, so the third group is headed
					// "[Grupp 3] ". Time accounts are formatted with two decimals, others as whole
					// numbers.
					if (accounts[g].ShowTotal)
						AddReadOnlyColumn("[Total] " + accounts[g].Name, a => a.Balances[gidx].TotalBalanceAsDouble, accounts[g].IsTimeAccount ? "0.00" : "0");
					else
					{
						string prefix = ("[Grupp " + (g + 1).ToString() + "] ");
						AddReadOnlyColumn(prefix + accounts[g].Name, a => a.Balances[gidx].AmountAsDouble, accounts[g].IsTimeAccount ? "0.00" : "0");
					}

					for (int i = 0; i < accounts[g].Accounts.Count; i++)
					{
						int j = i;
						if (accounts[g].Accounts[i].IsTotal)
							AddReadOnlyColumn("[Total]" + accounts[g].Accounts[i].Group + " - " + accounts[g].Accounts[i].Name, a => a.Balances[gidx].SubAccounts[j].TotalBalanceAsDouble, accounts[g].Accounts[i].IsTimeAccount ? "0.00" : "0");
						else
							AddReadOnlyColumn(accounts[g].Accounts[i].Group + " - " + accounts[g].Accounts[i].Name, a => a.Balances[gidx].SubAccounts[j].AmountAsDouble, accounts[g].Accounts[i].IsTimeAccount ? "0.00" : "0");
					}
				}
			}
		}

		public class CostCentreAccountRow
		{
			public DateTime? Datum { get; set; }
			public string Name { get; set; }
			public string EmployeeNumber { get; set; }
			public string NationalIdentityNumber { get; set; }
			public string OrganizationalUnit { get; set; }
			public string CostCentre { get; set; }
			public string IsPrimary { get; set; }
			public List<CorrectionAccountSumViewModel> Balances { get; set; }
		}

		string organizationalUnit;
		bool includeDescendants;
		bool summarizeTime;

		ViewPeriod period;
		ExcelCostCentreAccountTable table;
		List<CorrectionStandardAccountGroupModel> standardAccounts;

		public CostCentreAccountList(string organizationalUnit, bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
		{
			this.organizationalUnit = organizationalUnit;
			this.includeDescendants = includeDescendants;
			this.summarizeTime = summarizeTime;

			this.period = new ViewPeriod(from, to);

			MSExcel.Worksheet sheet = Globals.ThisAddIn.CurrentSheet;
			bool old_screenUpdating = Globals.ThisAddIn.Application.ScreenUpdating;
			MSExcel.XlMousePointer old_cursor = Globals.ThisAddIn.Application.Cursor;
			try
			{
				Globals.ThisAddIn.Application.Cursor = MSExcel.XlMousePointer.xlWait;

				List<CostCentreAccountRow> rows = GetAccountRows();
				// Must follow GetAccountRows, which sets standardAccounts. The date column appears
				// only when rows are per workday.
				table = new ExcelCostCentreAccountTable("Kostnadsställelista", !summarizeTime, standardAccounts);
				table.AddRowRange(rows);

				Globals.ThisAddIn.Application.ScreenUpdating = false;

				table.WriteToSheet(sheet, 1);

				sheet.SetValue(0, 0, "Från:", "@");
				if (from.HasValue)
					sheet.SetValue(1, 0, from.Value, "yyyy-mm-dd");
				sheet.SetValue(2, 0, "Till:", "@");
				// The end date is shown one day earlier, so an exclusive end on the first of a
				// month is displayed as the last day of the previous month.
				if (to.HasValue)
					sheet.SetValue(3, 0, to.Value.AddDays(-1), "yyyy-mm-dd");

				sheet.GetCell(0, 0).EntireColumn.AutoFit();
			}
			finally
			{
				// Runs even if loading or writing throws, so Excel is never left with a wait
				// cursor or screen updating switched off.
				Globals.ThisAddIn.Application.ScreenUpdating = old_screenUpdating;
				Globals.ThisAddIn.Application.Cursor = old_cursor;
			}
		}

		private List<CostCentreAccountRow> GetAccountRows()
		{
			List<ResourceMembership> resources = GetResources().ToList();
			bool showZeroBalance = false;
			// The first pass leaves out Meeting accounts and zero balances. The second pass keeps
			// zero balances, but only for the types for which ShowsTotalBalance holds. Meeting
			// groups are then dropped after grouping.
			List<CorrectionAccountModel> correctionAccounts = CorrectionAccountModel.FromResourceBalances(
				resources, null, showZeroBalance, t => t != StandardAccountType.Meeting)
					.Concat(CorrectionAccountModel.FromResourceBalances(resources, null, true, CorrectionStandardAccountGroupModel.ShowsTotalBalance))
					.ToList();

			standardAccounts = CorrectionStandardAccountGroupModel.Group(null, correctionAccounts, true)
				.Where(s => s.Type != StandardAccountType.Meeting).ToList();

			List<CostCentreAccountRow> rows = new List<CostCentreAccountRow>();
			foreach (ResourceMembership resource in resources)
			{
				var timeBalances = resource.AccountBalance.Where(o => o is TimeAccountBalance).Cast<TimeAccountBalance>();
				if (timeBalances == null)
					continue;
				// Skips resources whose time balances are all zero, and also those with no time
				// balances at all, since All is true on an empty sequence.
				if (timeBalances.All(o => XmlConvert.ToTimeSpan(o.Balance) == TimeSpan.Zero))
					continue;

				// CostCentre needs no check here because GetResources only returns resources of
				// units that have a cost centre.
				if (resource.Employment == null || resource.Employment.Employee == null || resource.Employment.Employee.Name == null || resource.OrganizationalUnit == null || resource.OrganizationalUnit.Path == null)
					continue;
				
				if (summarizeTime)
				{
					// A balance is kept if its type shows a total or it is non-zero. The sums are
					// built in standardAccounts order, which keeps them matched to the columns.
					var balances = resource.AccountBalance.Select(b => CorrectionAccountBalanceViewModel.Create(null, b)).Where(o => CorrectionStandardAccountGroupModel.ShowsTotalBalance(o.Account.StandardType) || showZeroBalance || !o.IsZero).ToList();
					var sums = standardAccounts.Select(sa => CorrectionAccountSumViewModel.Create(null, sa, balances.Where(b => sa.IsBalanceInAccount(b)))).ToList();
					rows.Add(new CostCentreAccountRow()
					{
						Name = resource.Employment.Employee.Name.Format(),
						EmployeeNumber = resource.Employment.Employee.EmployeeNumber,
						OrganizationalUnit = resource.GetUnitPath(),
						CostCentre = resource.OrganizationalUnit.CostCentre.Name,
						IsPrimary = resource.IsPrimary ? "Hemma" : "Avvikande",
						Balances = sums,
						NationalIdentityNumber = resource.Employment.Employee.PersonalInformation == null ? "" : resource.Employment.Employee.PersonalInformation.NationalIdentityNumber
					});
				}
				else
				{
					// Only workdays with at least one account transaction produce a row.
					foreach (Workday workday in resource.Workdays.Where(o => o.WorkdayIntervals.SelectMany(i => i.AccountTransactions).Any()))
					{
						// Keeps time transactions with a non-zero amount whose standard type
						// occurs in some account group. These are then summed per group in
						// standardAccounts order.
						var balances = workday.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>())
								.Where(t => standardAccounts.Any(a => a.Accounts.Any(at => at.Account.StandardType == t.Account.StandardType)) && t.AmountTS != System.TimeSpan.Zero)
								.Select(at => CorrectionAccountTransactionViewModel.Create(null, resource, at))
								.ToList();
						var sums = standardAccounts.Select(sa => CorrectionAccountSumViewModel.Create(null, sa, balances.Where(b => sa.Accounts.Any(sb => sb.Account.StandardType == b.Account.StandardType)))).ToList();

						rows.Add(new CostCentreAccountRow()
						{
							Datum = workday.Date,
							Name = resource.Employment.Employee.Name.Format(),
							EmployeeNumber = resource.Employment.Employee.EmployeeNumber,
							OrganizationalUnit = resource.GetUnitPath(),
							CostCentre = resource.OrganizationalUnit.CostCentre.Name,
							IsPrimary = resource.IsPrimary ? "Hemma" : "Avvikande",
							Balances = sums,
							NationalIdentityNumber = resource.Employment.Employee.PersonalInformation == null ? "" : resource.Employment.Employee.PersonalInformation.NationalIdentityNumber
						});
					}

				}
			}

			return rows;
		}
		
		private IEnumerable<ResourceMembership> GetResources()
		{
			// The view string decides which related data the load includes: subunits only when
			// descendants are wanted, and workday transactions only when rows are per day.
			string resourceViews = "costcentre|resourcemembership/organizationalunit/costcentre|resourcemembership/accountbalance/account|resourcemembership/employment/employee" +
				";details=true" +
				(includeDescendants ? "|subunit" : "") +
				(summarizeTime ? "" : "|resourcemembership/workday/workdayinterval/accounttransaction/account");

			IEnumerable<OrganizationalUnit> orgUnits;
			// An empty or null unit name loads every organizational unit.
			if (!String.IsNullOrEmpty(organizationalUnit))
			{
				// Get selected org unit
				orgUnits = new OrganizationalUnit[] { BocifModel.Current.OrganizationalUnits.Get(organizationalUnit, period, resourceViews) };
			}
			else
				orgUnits = BocifModel.Current.OrganizationalUnits.GetAll(period, resourceViews);

			// Declared as null first so that the lambda can call itself recursively.
			Func<OrganizationalUnit, IEnumerable<OrganizationalUnit>> getSubUnits = null;

			// Flattens the tree depth-first, with each unit placed before its subunits.
			getSubUnits = ou => (ou.SubUnits == null) ? new OrganizationalUnit[] { ou } :
				new OrganizationalUnit[] { ou }.Concat(ou.SubUnits.SelectMany(c => getSubUnits(c)));

			var allUnits = orgUnits.SelectMany(ou => getSubUnits(ou)).ToList();
			// Each resource gets the unit it was found in as its OrganizationalUnit. Distinct by
			// id then keeps the first occurrence, so a resource listed under several units yields
			// only one membership.
			var resources = allUnits
				.Where(ou => ou.Resources != null && ou.CostCentre != null)
				.SelectMany(ou => ou.Resources.Select(r => { r.OrganizationalUnit = ou; return r; }))
				.Distinct(ResourceMembershipIdEqualityComparer.Instance)
				.ToList();

			return resources;
		}

		public void Save()
		{
		}
	}
}
