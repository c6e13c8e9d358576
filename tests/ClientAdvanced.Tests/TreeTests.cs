/*
 * Tests the unit tree and a unit's employee list against the LicensedServer fixture. Each test
 * issues the views' own server calls and feeds the answers into OrganizationalUnitModel and
 * ResourceListModel. Unit reads the whole tree again on every call, so a model read before a
 * change must be fetched again to see that change. Units are looked up by name on server state
 * that the tests share, so every test uses names of its own. The last two tests build their
 * memberships in memory and make no server calls beyond the sign-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The unit tree and a unit's employee list against the licensed server. OrganizationHierarchyModel's
    /// refresh makes a NewOrganizationalUnitModel (a WPF window field) and OrganizationResourceViewModel holds a
    /// ListCollectionView, so neither runs under Mono: their server calls are made as they make them and the answers fed
    /// to the models they build (OrganizationalUnitModel, ResourceListModel).
    /// </summary>
    [Collection("Signed in")]
    public class TreeTests : IClassFixture<LicensedServer>
    {
        /// <summary>
        /// This is a one-day period from today, with both Specified flags set so that Start and End
        /// are both sent.
        /// </summary>
        static readonly ViewPeriod Today = new ViewPeriod { Start = DateTime.Today, End = DateTime.Today.AddDays(1), StartSpecified = true, EndSpecified = true };
        readonly IOrganizationalUnitService units;

        public TreeTests(LicensedServer server)
        {
            // Every test instance signs in as the service user again, because BocifModel.Current
            // is shared by the whole collection.
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "service", Password = server.Password });
            units = BocifModel.Current.GetOrganizationalUnitService();
        }

        // OrganizationHierarchyModel.OnRefresh's query with ShowAttests on, as the tree's models.
        static OrganizationalUnitModel Unit(string name)
        {
            // The query reads every descendant of the default organization. The models are
            // flattened and looked up by name: a missing unit gives null, which the deletion
            // checks rely on, and a duplicate name throws.
            OrganizationalUnit[] ous = BocifModel.Current.GetOrganizationalUnitService().GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier.Default, null, Today,
                "subsidiary|costcentre|organizationalunitstatistics|organizationaluniteffectiverights|workdayintervaladministrationsummary");
            return OrganizationalUnitModel.CreateModels(null, null, ous, 0).Descendants().SingleOrDefault(u => u.Name == name);
        }

        OrganizationalUnitModel CreateUnit(string name, int? parent)
        {
            // A null parent makes a top-level unit. The unit starts at a fixed date with an open
            // end, and the helper then returns it as read from the tree.
            units.CreateOrganizationalUnit(OrganizationIdentifier.Default, parent == null ? null : parent.ToIdentifier(), new OrganizationalUnit { Name = name, Subsidiary = new Subsidiary { Name = "AB", Orgnr = "556000-0000" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            return Unit(name);
        }

        // NewResourceModel.OnSave's hire of a primary member of the unit.
        internal static void Hire(string first, string last, string number, int unit, Contract contract = null)
        {
            // The employment number equals the employee number, and the single primary membership
            // puts the person in the given unit; the contract may be null.
            BocifModel.Current.GetEmployeeService().CreateEmployee(OrganizationIdentifier.Default, null, new Employee
            {
                Name = new EmployeeName { FirstName = first, LastName = last },
                EmployeeNumber = number,
                Employments = new[] { new Employment { EmploymentNumber = number, Contract = contract, ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.ToIdentifierArray() }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule() } } } }
            }, new ViewPeriod(new DateTime(2026, 1, 1), null));
        }

        [Fact]
        public void UnitTree_ShowsTheUnitUnderItsParentWithItsStaff_AndDeletesIt()
        {
            var region = CreateUnit("Region", null);
            // NewOrganizationalUnitModel.OnSave's unit: subsidiary and cost centre by name, no start date.
            BocifModel.Current.CostCentre.Create(new CostCentre { Name = "K1" });
            // The cost centre is given by name only, so K1 has to be created first.
            units.CreateOrganizationalUnit(OrganizationIdentifier.Default, ((int?)region.Id).ToIdentifier(), new OrganizationalUnit { Name = "Kontor", IsAttestUnit = true, IsAttestUnitSpecified = true,
                IsSelfAttestUnitSpecified = true, Subsidiary = new Subsidiary { Name = "AB" }, CostCentre = new CostCentre { Name = "K1" } }, new ViewPeriod(DateTime.MinValue, false, DateTime.MaxValue, false));
            var kontor = Unit("Kontor");
            // The hire goes into the region, not the office, and the region is read again because
            // its counts were taken before the hire.
            Hire("Bo", "Ek", "3001", region.Id);
            region = Unit("Region");
            // The path joins the ancestor names with " · ".
            Assert.Equal("Region · Kontor", kontor.Path);
            Assert.Equal(new[] { "AB", "AB", "K1" }, new[] { region.Subsidiary, kontor.Subsidiary, kontor.CostCentre });
            Assert.True(kontor.IsAttestUnit);
            // The region counts its one hire and the office counts none, so the region's
            // descending total is 1 + 0 = 1.
            Assert.Equal(new int?[] { 1, 0 }, new[] { region.ResourceCount, kontor.ResourceCount });
            Assert.Equal(1, region.TotalDescendingResourceCount);

            // OnDeleteOuCommand's call.
            units.DeleteOrganizationalUnit(OrganizationIdentifier.Default, ((int?)kontor.Id).ToIdentifier(), ViewPeriod.Always);
            // After the delete, the office is gone from the tree, and its parent's Children is
            // null, not empty.
            Assert.Null(Unit("Kontor"));
            Assert.Null(Unit("Region").Children);
        }

        [Fact]
        public void UnitTree_AUnitWithStaff_IsNotDeleted()
        {
            var lager = CreateUnit("Förråd", null);
            Hire("Cilla", "Ek", "3002", lager.Id);
            // Deleting a unit that has staff is expected to fail with the server's message, and
            // the unit is expected to stay in the tree.
            var e = Assert.Throws<BocifRequestException>(() => units.DeleteOrganizationalUnit(OrganizationIdentifier.Default, ((int?)lager.Id).ToIdentifier(), ViewPeriod.Always));
            Assert.Contains("Organizaional unit have children", e.Message);
            Assert.NotNull(Unit("Förråd"));
        }

        // OrganizationResourceViewModel.CreateAccountModels' account columns and an employment's row.
        static ResourceListModel Row(List<ResourceMembership> members)
        {
            // The accounts are built in two passes. The first excludes the other-attendance and
            // other-absence types. The second, with its flag set and filtered by
            // ShowsTotalBalance, adds the total columns. The grouping then drops the
            // other-attendance group, and the levels come only from memberships that have an
            // administration summary.
            var accounts = CorrectionAccountModel.FromResourceBalances(members, null, false, t => t != StandardAccountType.OtherAttendance && t != StandardAccountType.OtherAbsence).Concat(
                CorrectionAccountModel.FromResourceBalances(members, null, true, CorrectionStandardAccountGroupModel.ShowsTotalBalance)).ToList();
            var standardAccounts = CorrectionStandardAccountGroupModel.Group(null, accounts, true).Where(a => a.Type != StandardAccountType.OtherAttendance).ToList();
            var levels = AdministrationLevels.FromWorkdayAdministrationSummary(null, members.Where(r => r.WorkdayAdministrationSummary != null).Select(r => r.WorkdayAdministrationSummary));
            // The row is built for the first membership's employment and is given all the
            // memberships.
            return new ResourceListModel(null, true, members[0].Employment, members, standardAccounts, levels, null, null, Today);
        }

        [Fact]
        public void EmployeeList_ListsTheUnitsCalculatedStaffWithTheirAttestState()
        {
            var centrum = CreateUnit("Centrum", null);
            // Butik sits under Centrum, so the attest check at the end can tell a unit apart from
            // its parent.
            var butik = CreateUnit("Butik", centrum.Id);
            BocifModel.Current.Contracts.Create(new Contract { Name = "Bas", Type = "Basavtal" });
            Hire("Anna", "Berg", "2001", butik.Id, new Contract { Id = BocifModel.Current.Contracts.GetAll().Single(c => c.Name == "Bas").Id });

            // OrganizationResourceViewModel.OnRefresh's query with details and accounts shown, and the row
            // OnOrganizationalUnitLoaded builds from it for the employment.
            Func<ResourceListModel> load = () => Row(BocifModel.Current.OrganizationalUnits.Get(butik.Id.ToString(), Today,
                "resourcemembership/employment/employee|resourcemembership/organizationalunit/costcentre|resourcemembership/oncall/plannedschedule|resourcemembership/workday/scheduleinterval" +
                "|resourcemembership/employment/contract|resourcemembership/plannedschedule|resourcemembership/accountbalance/account|resourcemembership/workdayintervaladministrationsummary")
                .Resources.Where(r => r.Employment != null && r.Employment.Employee != null).ToList());
            // Only memberships with an employment and an employee are kept, so the row has a
            // person to show.
            var row = load();

            // The hire queued the employment for calculation: the row is busy while the queue holds it, then loaded again.
            List<int> busy = null;
            // busy starts as null, so the queue is always read once. After that it is polled up to
            // 120 times, 500 ms apart, until the employment leaves the calculation queue; the
            // sleep runs in the increment, after each check.
            for (int i = 0; i < 120 && (busy == null || busy.Contains(row.EmploymentId)); i++, Thread.Sleep(500))
                busy = BocifModel.Current.CalcQueue.GetAll(Today).Select(q => q.EmploymentId.ToInternalInt().Value).ToList();
            // The assertion fails if the loop ran out while the employment was still queued. The
            // row is then loaded again so that it shows the calculated day.
            Assert.DoesNotContain(row.EmploymentId, busy);
            row = load();
            // The expected name is formatted as number, colon, last name, comma, first name.
            Assert.Equal("2001: Berg, Anna", row.FormattedName);
            Assert.Equal("Bas", row.ContractName);
            Assert.Equal(butik.Id, row.OrganizationalUnitId);
            // Today's calculated day is neither approved nor paid.
            Assert.Equal(new[] { "Approval Unfulfilled", "Payroll Unfulfilled" }, row.Administration.Status.Select(s => s.Type + " " + s.Fulfillment));
            // The tree with attests shown gives the day's attest state to its unit only.
            Assert.Equal(Fulfillment.Unfulfilled, Unit("Butik").Attests.Approval);
            Assert.Null(Unit("Centrum").Attests);
        }

        static TimeAccountBalance Balance(string name, StandardAccountType type, string balance)
        {
            // Each account gets an id from its name's hash, so the names differ as accounts within
            // a run. Balances are ISO 8601 durations, and the balance brought forward is zero.
            return new TimeAccountBalance { Account = new TimeAccount { Id = name.GetHashCode().ToIdentifierArray(), Name = name, Group = "G", StandardType = type, StandardTypeSpecified = true }, Balance = balance, BalanceForward = "PT0S" };
        }

        // A row's balance columns: zero balances are left out but for the total of a balance account.
        [Fact]
        public void EmployeeList_ShowsNonZeroBalancesAndTheBalanceTotal()
        {
            // Flex has 2 hours, Komp zero, Semester zero and Ledigt 1.5 hours (PT1H30M). Amounts
            // are in hours, so 1h30m appears as 1.5.
            var row = Row(new List<ResourceMembership> { new ResourceMembership
            {
                Id = 5.ToIdentifierArray(), IsPrimary = true, OrganizationalUnit = new OrganizationalUnit { Id = 1.ToIdentifierArray() },
                Employment = new Employment { Id = 4.ToIdentifierArray(), Employee = new Employee { Name = new EmployeeName { FirstName = "A", LastName = "B" }, EmployeeNumber = "1" } },
                AccountBalance = new AccountBalance[] { Balance("Flex", StandardAccountType.Balance, "PT2H"), Balance("Komp", StandardAccountType.Balance, "PT0S"), Balance("Semester", StandardAccountType.Vacation, "PT0S"), Balance("Ledigt", StandardAccountType.Free, "PT1H30M") }
            } });
            // The zero vacation balance is dropped. Komp adds no amount either, while the balance
            // total of 2 still appears.
            Assert.Equal(new[] { "Balance 2", "Free 1.5", "Balance total 2" }, row.AccountTransactions.Select(a => a.Account.Type + (a.Account.ShowTotal ? " total " : " ") + a.AmountAsDouble.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            // The plain balance column lists only Flex, and the total column lists Flex and also
            // the zero Komp. So the total keeps zero-balance accounts among its accounts.
            Assert.Equal(new[] { "Flex", "Flex", "Komp" }, row.AccountTransactions.Where(a => a.Account.Type == StandardAccountType.Balance).SelectMany(a => a.Account.Accounts).Select(a => a.Name));
        }

        // A row of two memberships of which only one carries balances shows that one's balances.
        [Fact]
        public void EmployeeList_ARowWithAMembershipWithoutBalances_ShowsTheOthersBalances()
        {
            // Both memberships share one employment, so they form a single row.
            var employment = new Employment { Id = 4.ToIdentifierArray(), Employee = new Employee { Name = new EmployeeName { FirstName = "A", LastName = "B" }, EmployeeNumber = "1" } };
            var row = Row(new List<ResourceMembership>
            {
                new ResourceMembership { Id = 5.ToIdentifierArray(), IsPrimary = true, OrganizationalUnit = new OrganizationalUnit { Id = 1.ToIdentifierArray() }, Employment = employment,
                    AccountBalance = new AccountBalance[] { Balance("Flex", StandardAccountType.Balance, "PT2H") } },
                new ResourceMembership { Id = 6.ToIdentifierArray(), OrganizationalUnit = new OrganizationalUnit { Id = 2.ToIdentifierArray() }, Employment = employment }
            });
            // The second membership has no balances, and the row shows the first one's 2 hours,
            // which are neither doubled nor cleared.
            Assert.Equal(new[] { "Balance 2", "Balance total 2" }, row.AccountTransactions.Select(a => a.Account.Type + (a.Account.ShowTotal ? " total " : " ") + a.AmountAsDouble.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
