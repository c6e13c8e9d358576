using System;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Contracts.Server.Tests
{
    // An employee whose employment has the Identity contract (044) with its rules, a weekly schedule 08:00-17:00 and
    // stamps, stored in the database of the shipped server; the server's calc queue worker (038 EagerCalculationService
    // → WorkpassCalculator) calculates the day.
    public class WorkdayCalculationTests : IClassFixture<ContractServer>
    {
        readonly ShippedServer m_server;
        readonly LanvoToDataContext c;
        public WorkdayCalculationTests(ContractServer fixture)
        {
            m_server = fixture.Server;
            c = new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString());
        }

        int SubType(int type, string name)
        {
            var s = c.IntervalSubType.New();
            s.IntervalTypeId = type;
            s.Name = name;
            s.Save();
            return s.Id.Value;
        }

        // The rule instance on the contract; the configuration's ids stand for themselves (each subtype referenced by its own id).
        int m_account;

        // The standard interval type (the DefaultIntervalSubType rows 038's enum cache keeps by name).
        int Standard(string name)
        {
            var d = c.DefaultIntervalSubType.LoadSingleOrNull(o => o.Name == name);
            if (d == null)
            {
                d = c.DefaultIntervalSubType.New();
                d.Name = name;
                d.Save();
            }
            return d.Id.Value;
        }

        // A rule interval: the subtype booked on the account, of the standard type.
        void Interval(int rule, int subType, int? standard)
        {
            var i = c.RalnerelIntervalRule.New();
            i.RalnerelInstanceId = rule;
            i.IntervalSubTypeId = subType;
            i.AccountId = m_account;
            i.DefaultIntervalSubTypeId = standard;
            i.Save();
        }

        int Rule(LanvoTo.Entities.Contract contract, string uri, string config, params int[] subTypes)
        {
            var rule = c.RalnerelInstance.New();
            rule.Name = uri;
            rule.UriConfig = uri;
            rule.Config = config;
            rule.IsActive = true;
            rule.ContractId = contract.Id.Value;
            rule.Save();
            foreach (int id in subTypes)
            {
                var r = c.RalnerelInstance2IntervalSubType.New();
                r.RalnerelInstanceId = rule.Id.Value;
                r.IntervalSubTypeId = id;
                r.Value = id;
                r.Save();
            }
            return rule.Id.Value;
        }

        // A day stamped 07:30-18:30 against a plan of 08:00-17:00 gives attendance (103) over the stamped time.
        [Fact]
        public void StampedDayIsCalculatedThroughTheCalcQueue()
        {
            var type = c.IntervalType.New();
            type.Name = "Arbete";
            type.Save();
            int planned = SubType(type.Id.Value, "Ordinarie"), attendance = SubType(type.Id.Value, "Närvaro"), according = SubType(type.Id.Value, "Närvaro enligt plan");

            var contract = c.Contract.New();
            contract.Name = "Basavtal";
            contract.UriConfig = "LanvoTo.zalnebex.se/Contracts/Identity/Component";
            contract.IsHidden = false;
            contract.Save();
            var domain = c.AccountDomain.New();
            domain.Name = "Tid";
            domain.AllowMultipleAccountAssignmentsToActivityFromDomain = false;
            domain.Save();
            var group = c.AccountGroup.New();
            group.Name = "Tid";
            group.AccountDomainId = domain.Id.Value;
            group.Save();
            var account = c.Account.New();
            account.Name = "Närvaro";
            account.Unit = AccountUnit.Time;
            account.AccountGroupId = group.Id.Value;
            account.Properties = default(AccountPropterties);
            account.IsPrivileged = false;
            account.LockedByAttest = false;
            account.Save();
            m_account = account.Id.Value;

            int identity = Rule(contract, "LanvoTo.zalnebex.se/Rules/Identity/Component",
                "<IdentityRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendance>" + attendance +
                "</IntervalSubTypeIdAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + according + "</IntervalSubTypeIdAttendanceAccordingToPlan></Header></IdentityRuleConfiguration>",
                planned, attendance, according);
            Interval(identity, planned, Standard("Attendence"));
            Interval(identity, attendance, null);
            Interval(identity, according, null);

            var company = c.Company.New();
            company.Name = "Lanvo";
            company.Save();
            var absence = c.Schedule.New();
            absence.Name = "Frånvaro";
            absence.Valid = new DateSetStarting();
            absence.IsShared = false;
            absence.IsHidden = false;
            absence.ScheduleModel = ScheduleModel.IntervalsFlat;
            absence.Save();
            var week = c.Schedule.New();
            week.Name = "Vecka";
            week.Valid = new DateSetStarting();
            week.IsShared = false;
            week.IsHidden = false;
            week.ScheduleModel = ScheduleModel.IntervalsFlat;
            week.Save();
            var entry = c.ScheduleEntry.New();
            entry.ParentScheduleId = week.Id.Value;
            entry.IntervalSubTypeId = planned;
            entry.Schedule = new DateSetAnd(new DateSetDuringExclusive(new DateSetAnd(new DHour("8"), new HMin("0")), new DateSetAnd(new DHour("17"), new HMin("0"))), new WDay("mo,tu,we,th,fr"));
            entry.Save();

            var employee = c.EmployeeOID.New();
            employee.FirstName = "Anna";
            employee.LastName = "Berg";
            employee.Save();
            var employmentOid = c.EmploymentOID.New();
            employmentOid.EmpId = employee.Id.Value;
            employmentOid.CompanyId = company.Id.Value;
            employmentOid.ScheduleAbsenceId = absence.Id.Value;
            employmentOid.EmploymentNo = "E-1";
            employmentOid.Save();
            var unit = c.OUOID.New();
            unit.Save();
            var membershipOid = c.ResourceMembershipOID.New();
            membershipOid.Oid_EmploymentId = employmentOid.Id.Value;
            membershipOid.Save();
            var membership = c.ResourceMembership.New();
            membership.Oid_ResourceMembershipId = membershipOid.Id.Value;
            membership.Oid_OUId = unit.Id.Value;
            membership.ScheduleIdRegularId = week.Id.Value;
            membership.ScheduleIdSupplementalId = absence.Id.Value;
            membership.IsPrimary = true;
            membership.IsAttestDelegated = false;
            membership.IsPayrollDelegated = false;
            membership.IsOnCallEnabled = false;
            membership.Save();

            var source = c.RegistrationSource.New();
            source.Name = "Terminal";
            source.RegistrationSourceType = default(ReigstrationSourceType);
            source.Save();
            var day = new DateTime(2024, 3, 4);
            foreach (var time in new[] { day.AddHours(7.5), day.AddHours(18.5) })
            {
                var r = c.Registration.New();
                r.EmpId = employee.Id.Value;
                r.SourceId = source.Id.Value;
                r.Time = time;
                r.Deleted = false;
                r.Direction = default(RegistrationDirection);
                r.Save();
            }

            // The employment last: storing it puts the whole employment on the calc queue.
            var employment = c.Employment.New();
            employment.Oid_EmploymentId = employmentOid.Id.Value;
            employment.From = new DateTime(2024, 1, 1);
            employment.To = new DateTime(2024, 6, 30);
            employment.WeeklyWorkingHours = 40;
            employment.IsCostCentreEnabled = false;
            employment.AutoReturnToCostCentreHome = false;
            employment.ContractId = contract.Id.Value;
            employment.Save();
            var queued = c.CalcQueue.New();
            queued.Oid_EmploymentId = employmentOid.Id.Value;
            queued.From = day;
            queued.To = day.AddDays(1);
            queued.ExpireAt = DateTime.Now;
            queued.Save();

            Assert.True(m_server.WaitFor("Done for employment " + employmentOid.Id + " period[", 60) && !m_server.Output.Contains("Calculation error"), m_server.Output);
            // The plan, the stamped attendance and the attendance within the plan (103), each stored once for the day.
            Assert.Equal(new[] { planned + " 08:00-17:00 9", attendance + " 07:30-18:30 11", according + " 08:00-17:00 9" }.OrderBy(t => t),
                c.ResultingIntervals.Load(o => o.From >= day & o.From < day.AddDays(1)).Select(i => i.IntervalSubTypeId + " " + i.From.ToString("HH:mm") + "-" + i.To.ToString("HH:mm") + " " + i.Length.Value.TotalHours).OrderBy(t => t));
        }
    }
}
