/*
 * Builds an Excel sheet of employees' account balances for one organizational unit, or all units,
 * over a period. It produces either one row per resource with summed balances, or one row per
 * resource and workday from account transactions. The constructor fetches resources through
 * GetResources, which walks the unit tree. MergeTransactions folds non-primary memberships into
 * primary ones, and GetAccountRows builds the rows and fills standardAccounts. That field must be
 * filled before ExcelAccountTable is built, because its columns and each row's Balances list both
 * follow its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelClient;
using LanvoTo.WebTime.Bocif;
using Microsoft.Office.Interop.Excel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace ExcelClient
{
	public class WebTimeResourceAccountList : IWebTimeExcelList
	{
		/// <summary>
		/// Built from the constructor's from/to and passed as viewPeriod to every unit fetch.
		/// </summary>
		ViewPeriod period;

		string organizationalUnit;
		bool includeDescendants;
		bool summarizeTime;

		/// <summary>
		/// Null until GetAccountRows runs; entry i here is the group that column set i and
		/// Balances[i] refer to.
		/// </summary>
		List<CorrectionStandardAccountGroupModel> standardAccounts;

		public class ExcelAccountTable : ExcelTable<AccountRow>
		{
			public ExcelAccountTable(string name, bool showDay, List<CorrectionStandardAccountGroupModel> accounts)
				: base(name, null)
			{
				// The constructor passes !summarizeTime, so only per-day rows get a date column.
				if (showDay)
					AddReadOnlyColumn<DateTime?>("Datum", a => a.Datum);

				AddReadOnlyColumn<string>("Namn", a => a.Name);
				AddReadOnlyColumn<string>("Anstnr", a => a.EmployeeNumber);
				AddReadOnlyColumn<string>("Personnummer", a => a.NationalIdentityNumber);
				AddReadOnlyColumn<string>("Enhet", a => a.OrganizationalUnit);
				AddReadOnlyColumn<string>("Plats", a => a.Location);
				AddReadOnlyColumn<string>("Schema", a => a.Schedule);
				AddReadOnlyColumn<string>("Avtal", a => a.Contract);

				// Hidden groups get no column, but their Balances entry still exists, so i stays
				// the index into Balances. The label uses i + 1, so if group 2 is hidden the
				// labels read Grupp 1, Grupp 3.
				for (int i = 0; i < accounts.Count; i++)
				{
					// A for loop shares one i across iterations, so a lambda capturing i would
					// read Balances[accounts.Count] once the loop ends; this per-iteration local
					// gives each column its own index.
					object idx = i;

					if (accounts[i].Type == StandardAccountType.Hidden)
						continue;

					// Groups showing a total read TotalBalanceAsDouble, others AmountAsDouble;
					// time accounts get two decimals.
					if (accounts[i].ShowTotal)
						AddReadOnlyColumn<double>("[Total] " + accounts[i].Name, a => a.Balances[(int)idx].TotalBalanceAsDouble, accounts[i].IsTimeAccount ? "0.00" : "0");
					else
						AddReadOnlyColumn<double>($"[Grupp {(i + 1).ToString()}] " + accounts[i].Name, a => a.Balances[(int)idx].AmountAsDouble, accounts[i].IsTimeAccount ? "0.00" : "0");

					// j indexes SubAccounts the same way i indexes Balances, so the sub-account
					// order in the group must match the order in the sum view model.
					for (int j = 0; j < accounts[i].Accounts.Count; j++)
					{
						object jdx = j;
						if (accounts[i].Accounts[j].IsTotal)
							AddReadOnlyColumn<double>("[Total]" + accounts[i].Accounts[j].Group + " - " + accounts[i].Accounts[j].Name,
								a => a.Balances[(int)idx].SubAccounts[(int)jdx].TotalBalanceAsDouble,
								accounts[i].Accounts[j].IsTimeAccount ? "0.00" : "0");
						else
							AddReadOnlyColumn<double>(accounts[i].Accounts[j].Group + " - " + accounts[i].Accounts[j].Name,
								a => a.Balances[(int)idx].SubAccounts[(int)jdx].AmountAsDouble,
								accounts[i].Accounts[j].IsTimeAccount ? "0.00" : "0");
					}
				}
			}
		}

		public class AccountRow
		{
			public DateTime? Datum { get; set; }
			public string Name { get; set; }
			public string EmployeeNumber { get; set; }
			public string NationalIdentityNumber { get; set; }
			public string Location { get; set; }
			public string OrganizationalUnit { get; set; }
			public string Schedule { get; set; }
			public string Contract { get; set; }

			/// <summary>
			/// One sum per entry of standardAccounts, in the same order.
			/// </summary>
			public List<CorrectionAccountSumViewModel> Balances { get; set; }
		}

		ExcelAccountTable table;

		public WebTimeResourceAccountList(string organizationalUnit, bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
		{
			this.organizationalUnit = organizationalUnit;
			this.includeDescendants = includeDescendants;
			this.summarizeTime = summarizeTime;
			this.period = new ViewPeriod(from, to);

			var sheet = Globals.ThisAddIn.CurrentSheet;

			// Both settings are saved so the finally block restores them even if fetching or
			// writing throws.
			var screenUpdating = Globals.ThisAddIn.Application.ScreenUpdating;
			var prevCursor = Globals.ThisAddIn.Application.Cursor;
			try
			{
				Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlWait;

				var accountRows = GetAccountRows();

				// Must follow GetAccountRows, which is what assigns standardAccounts.
				table = new ExcelAccountTable("Personallista", !summarizeTime, standardAccounts);
				table.AddRowRange(accountRows);

				// Turned off only around the sheet writes; the wait cursor already covers the
				// slower fetch above.
				Globals.ThisAddIn.Application.ScreenUpdating = false;

				table.WriteToSheet(sheet, 1);

				sheet.SetValue(0, 		0, "Från:", "@");
				// A null from or to leaves its date cell empty, since the period accepts null bounds.
				if (from.HasValue)
					sheet.SetValue(1, 		0, from.Value, "yyyy-mm-dd");

				sheet.SetValue(2, 		0, "Till:", "@");
				// Shows the day before the to value, so a to on the first of a month displays the
				// last day of the previous month.
				if (to.HasValue)
					sheet.SetValue(3, 		0, to.Value.AddDays(-1), "yyyy-mm-dd");

				sheet.GetCell(0, 0).EntireColumn.AutoFit();
			}
			finally
			{
				Globals.ThisAddIn.Application.ScreenUpdating = screenUpdating;
				Globals.ThisAddIn.Application.Cursor = prevCursor;
			}
		}

		private List<AccountRow> GetAccountRows()
		{
			var resources = GetResources().ToList();
			resources = MergeTransactions(resources); 
			var showZeroBalance = false;

			// Joins non-total accounts of every type except UnspecifiedType, with zero balances
			// left out, and total accounts whose type passes ShowsTotalBalance.
			var allAccounts = CorrectionAccountModel.FromResourceBalances(
				resources,
				null,
				showZeroBalance,
				t => t != StandardAccountType.UnspecifiedType).Concat(
			CorrectionAccountModel.FromResourceBalances(
				resources,
				null,
				isTotal: true,
				filter: CorrectionStandardAccountGroupModel.ShowsTotalBalance)).ToList();

			// Groups the combined list into the columns used by the table and by every row's
			// Balances.
			standardAccounts = CorrectionStandardAccountGroupModel.Group(null, allAccounts, isSummary: true).Where(s => s.Type != StandardAccountType.UnspecifiedType).ToList();

			var resultRows = new List<AccountRow>();

			foreach (var w in resources)
			{
				// Resources lacking any of these are skipped without a row; missing
				// PersonalInformation is allowed and yields empty strings.
				if (w.Employment != null && w.Employment.Contract != null && w.Employment.Employee != null && w.Employment.Employee.Name != null && w.PlannedSchedule != null && w.PlannedSchedule.Attendance != null && w.PlannedSchedule.Attendance.Item != null && w.OrganizationalUnit != null && w.OrganizationalUnit.Path != null)
				{
					if (summarizeTime)
					{
						// A balance is kept if its type shows a total, or if it is nonzero.
						var balances = w.AccountBalance.Select(b => CorrectionAccountBalanceViewModel.Create(null, b)).Where(b => CorrectionStandardAccountGroupModel.ShowsTotalBalance(b.Account.StandardType) || showZeroBalance || !b.IsZero).ToList();

						var sumResults = standardAccounts.Select(sa => CorrectionAccountSumViewModel.Create(null, sa, balances.Where(b => sa.IsBalanceInAccount(b)), null)).ToList();

						resultRows.Add(new AccountRow()
						{
							Name = w.Employment.Employee.Name.Format(),
							EmployeeNumber = w.Employment.Employee.EmployeeNumber,
							Contract = w.Employment.Contract.Name,
							Schedule = w.PlannedSchedule.Attendance.Item is HourlySchedule ? "Individuellt Timschema" : w.PlannedSchedule.Attendance.Item.Name,
							OrganizationalUnit = w.GetUnitPath(),
							Balances = sumResults,
							NationalIdentityNumber = w.Employment.Employee.PersonalInformation == null ? "" : w.Employment.Employee.PersonalInformation.NationalIdentityNumber,
							Location = w.Employment.Employee.PersonalInformation == null ? "" : w.Employment.Employee.PersonalInformation.Location
						});
					}
					else
					{
						// Workdays are fetched only in this mode (see the include string), and
						// days without any transaction produce no row.
						foreach (var d in w.Workdays.Where(o => o.WorkdayIntervals.SelectMany(i => i.AccountTransactions).Any()))
						{
							// Keeps only time transactions whose standard type occurs in some
							// group and whose amount is nonzero.
							var balances = d.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>()).Where(t => standardAccounts.Any(a => a.Accounts.Any(at => at.Account.StandardType == t.Account.StandardType)) && t.AmountTS != TimeSpan.Zero).Select(at => CorrectionAccountTransactionViewModel.Create(null, w, at)).ToList();

							// Matches by standard type rather than IsBalanceInAccount as the
							// summary branch does.
							var sumResults = standardAccounts.Select(sa => CorrectionAccountSumViewModel.Create(null, sa, balances.Where(b => sa.Accounts.Any(sb => sb.Account.StandardType == b.Account.StandardType)))).ToList();
							
							resultRows.Add(new AccountRow()
							{
								Datum = d.Date,

								Name = w.Employment.Employee.Name.Format(),
								EmployeeNumber = w.Employment.Employee.EmployeeNumber,
								Contract = w.Employment.Contract.Name,
								Schedule = w.PlannedSchedule.Attendance.Item is HourlySchedule ? "Individuellt Timschema" : w.PlannedSchedule.Attendance.Item.Name,
								OrganizationalUnit = w.GetUnitPath(),
								Balances = sumResults,
								NationalIdentityNumber = w.Employment.Employee.PersonalInformation == null ? "" : w.Employment.Employee.PersonalInformation.NationalIdentityNumber,
								Location = w.Employment.Employee.PersonalInformation == null ? "" : w.Employment.Employee.PersonalInformation.Location
							});
						}
					}
				}
			}
			return resultRows;
		}

		private List<ResourceMembership> MergeTransactions(List<ResourceMembership> resources)
		{
			// With no non-primary membership the list is returned unchanged, including resources
			// without an employment.
			if (!resources.Any(o => !o.IsPrimary))
			{
				return resources;
			}

			// Only primary resources with an employment are returned; non-primary ones without a
			// primary of the same employment id are dropped.
			var primaryResources = resources.Where(o => o.Employment != null && o.IsPrimary).ToList();
			var subResources = resources.Where(o => o.Employment != null && !o.IsPrimary).ToList();

			foreach (var primaryResource in primaryResources)
			{
				if (subResources.Any(o => o.Employment.Id.ToInternalInt().Value == primaryResource.Employment.Id.ToInternalInt().Value))
				{
					// Sub-resource balances come first, followed by the primary's own.
					var accountBalance = subResources.Where(o => o.Employment.Id.ToInternalInt().Value == primaryResource.Employment.Id.ToInternalInt().Value).Where(o => o.AccountBalance != null).SelectMany(o => o.AccountBalance).ToList();
					if (primaryResource.AccountBalance != null)
						accountBalance.AddRange(primaryResource.AccountBalance);
					primaryResource.AccountBalance = accountBalance.ToArray();

					// Each sub-resource workday's intervals are appended to the primary's workday
					// with the same date, replacing its interval array.
					foreach (var workday in subResources.Where(o => o.Workdays != null && o.Workdays.Any() && o.Employment.Id.ToInternalInt().Value == primaryResource.Employment.Id.ToInternalInt().Value).SelectMany(o => o.Workdays).ToList())
					{
						var workdayIntervals = primaryResource.Workdays.Where(o => o.Date == workday.Date).First().WorkdayIntervals.ToList();
						workdayIntervals.AddRange(workday.WorkdayIntervals);
						primaryResource.Workdays.Where(o => o.Date == workday.Date).First().WorkdayIntervals = workdayIntervals.ToArray();
					}
				}
			}

			return primaryResources;
		}

		IEnumerable<ResourceMembership> GetResources()
		{
			// Pipe-separated include paths; sub-units are requested only when descendants are
			// wanted, and transactions only for the per-day layout.
			var includes = "resourcemembership/accountbalance/account|" +
			  "resourcemembership/employment/employee;details=true|" +
			  "resourcemembership/employment/contract|" +
			  "resourcemembership/plannedschedule" +
			  (includeDescendants ? "|subunit" : "") +
			  (summarizeTime ? "" : "|resourcemembership/workday/workdayinterval/accounttransaction/account");

			
			IEnumerable<OrganizationalUnit> rootUnits;
			// A null or empty unit name fetches every unit for the period.
			if (!String.IsNullOrEmpty(organizationalUnit))
				rootUnits = new[] { BocifModel.Current.OrganizationalUnits.Get(organizationalUnit, include: includes, viewPeriod: period) };
			else
				rootUnits = BocifModel.Current.OrganizationalUnits.GetAll(viewPeriod: period, include: includes);

			// Declared before assignment so the lambda can call itself.
			Func<OrganizationalUnit, IEnumerable<OrganizationalUnit>> getSubUnits = null;
			
			getSubUnits = ou =>
			{
				// SubUnits stays null when sub-units were not included, so the walk then yields
				// only the root units.
				if (ou.SubUnits == null)
					return new[] { ou };

				return new[] { ou }.Concat(ou.SubUnits.SelectMany(c => getSubUnits(c)));
			};

			var subUnits = rootUnits.SelectMany(ou => getSubUnits(ou)).ToList();

			// Each resource is tagged with the unit it was found under, which GetAccountRows
			// checks and GetUnitPath uses. Distinct keeps the first occurrence of a membership id,
			// so a resource listed under several units appears once, with the first unit's tag.
			var resources = subUnits.Where(ou => ou.Resources != null)
				.SelectMany(ou => ou.Resources.Select(r => { r.OrganizationalUnit = ou; return r; } ))
				.Distinct(ResourceMembershipIdEqualityComparer.Instance).ToList();
			return resources;
		}

		public void Save()
		{
		}
	}
}
