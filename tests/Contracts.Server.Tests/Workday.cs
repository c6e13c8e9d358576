using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;

namespace Contracts.Server.Tests
{
    // One employee of the shipped server's database under a contract of the given type, with a weekly schedule
    // 08:00-17:00 (Monday to Friday), rules whose intervals each book on one account, stamps and the calc queue.
    public class Workday
    {
        public readonly LanvoToDataContext c;
        readonly ShippedServer m_server;
        public readonly LanvoTo.Entities.Contract Contract;
        public readonly int Account, IntervalType, Planned;
        public int Employee, EmploymentOid, Membership, MembershipOid, Unit;
        public bool CostCentres; // the employment books time on the cost centres stamped
        public Action<Workday> Seed; // what Hire stores before the employment (a day calculated is not calculated again)
        static int s_count;

        public Workday(ShippedServer server, string contractType = "Identity")
        {
            m_server = server;
            c = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString());
            Contract = c.Contract.New();
            Contract.Name = "Avtal " + ++s_count;
            Contract.UriConfig = "LanvoTo.zalnebex.se/Contracts/" + contractType + "/Component";
            Contract.IsHidden = false;
            Contract.Save();
            var type = c.IntervalType.New();
            type.Name = "Arbete " + s_count;
            type.Save();
            IntervalType = type.Id.Value;
            Account = NewAccount("Närvaro " + s_count);
            Planned = SubType("Ordinarie");
        }

        public int NewAccount(string name)
        {
            var domain = c.AccountDomain.New();
            domain.Name = name;
            domain.AllowMultipleAccountAssignmentsToActivityFromDomain = false;
            domain.Save();
            var group = c.AccountGroup.New();
            group.Name = name;
            group.AccountDomainId = domain.Id.Value;
            group.Save();
            var account = c.Account.New();
            account.Name = name;
            account.Unit = AccountUnit.Time;
            account.AccountGroupId = group.Id.Value;
            account.Properties = default(AccountPropterties);
            account.IsPrivileged = false;
            account.LockedByAttest = false;
            account.Save();
            return account.Id.Value;
        }

        readonly System.Collections.Generic.List<int> m_subTypes = new System.Collections.Generic.List<int>();
        public int SubType(string name)
        {
            var s = c.IntervalSubType.New();
            s.IntervalTypeId = IntervalType;
            s.Name = name;
            s.Save();
            m_subTypes.Add(s.Id.Value);
            return s.Id.Value;
        }

        // The standard interval type (the DefaultIntervalSubType rows 038's enum cache keeps by name).
        public int Standard(string name)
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

        public static string Xml<T>(T configuration)
        {
            var w = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(w, configuration);
            return w.ToString();
        }

        // The rule instance on the contract with its configuration; each subtype is referenced by its own id and booked
        // on the account (or the one BookedOn names for it) by the first rule that names it (the planned subtype as the standard
        // Attendence interval, another as the standard interval StandardOf names for it).
        readonly System.Collections.Generic.HashSet<int> m_booked = new System.Collections.Generic.HashSet<int>();
        public readonly System.Collections.Generic.Dictionary<int, int> BookedOn = new System.Collections.Generic.Dictionary<int, int>();
        public readonly System.Collections.Generic.Dictionary<int, string> StandardOf = new System.Collections.Generic.Dictionary<int, string>();
        public int Rule(string name, string config, params int[] subTypes)
        {
            var rule = c.RalnerelInstance.New();
            rule.Name = name;
            rule.UriConfig = "LanvoTo.zalnebex.se/Rules/" + name + "/Component";
            rule.Config = config;
            rule.IsActive = true;
            rule.ContractId = Contract.Id.Value;
            rule.Save();
            foreach (int id in subTypes.Distinct())
            {
                var r = c.RalnerelInstance2IntervalSubType.New();
                r.RalnerelInstanceId = rule.Id.Value;
                r.IntervalSubTypeId = id;
                r.Value = id;
                r.Save();
                if (!m_booked.Add(id))
                    continue;
                var i = c.RalnerelIntervalRule.New();
                i.RalnerelInstanceId = rule.Id.Value;
                i.IntervalSubTypeId = id;
                int account;
                i.AccountId = BookedOn.TryGetValue(id, out account) ? account : Account;
                string standard;
                i.DefaultIntervalSubTypeId = id == Planned ? Standard("Attendence") : StandardOf.TryGetValue(id, out standard) ? Standard(standard) : (int?)null;
                i.Save();
            }
            return rule.Id.Value;
        }

        // The accounts the rule's configuration names, each referenced by its own id.
        public void Refer(int rule, params int[] accounts)
        {
            foreach (int id in accounts)
            {
                var r = c.RalnerelInstance2Account.New();
                r.RalnerelInstanceId = rule;
                r.AccountId = id;
                r.Value = id;
                r.Save();
            }
        }

        public int Identity(out int attendance, out int according)
        {
            int a = attendance = SubType("Närvaro"), p = according = SubType("Närvaro enligt plan");
            return Rule("Identity", "<IdentityRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendance>" + a +
                "</IntervalSubTypeIdAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + p + "</IntervalSubTypeIdAttendanceAccordingToPlan></Header></IdentityRuleConfiguration>", Planned, a, p);
        }

        // The employee, employed in the first half of 2024 under the contract, member of a unit with the weekly schedule, with the stamps.
        public Workday Hire(params DateTime[] stamps)
        {
            var company = c.Company.New();
            company.Name = "Lanvo";
            company.Save();
            var absence = NewSchedule("Frånvaro");
            var week = NewSchedule("Vecka");
            var entry = c.ScheduleEntry.New();
            entry.ParentScheduleId = week;
            entry.IntervalSubTypeId = Planned;
            entry.Schedule = new DateSetAnd(new DateSetDuringExclusive(new DateSetAnd(new DHour("8"), new HMin("0")), new DateSetAnd(new DHour("17"), new HMin("0"))), new WDay("mo,tu,we,th,fr"));
            entry.Save();
            foreach (var p in m_planned)
            {
                var e = c.ScheduleEntry.New();
                e.ParentScheduleId = week;
                e.IntervalSubTypeId = p.Key;
                e.Schedule = p.Value;
                e.Save();
            }

            var employee = c.EmployeeOID.New();
            employee.FirstName = "Anna";
            employee.LastName = "Berg " + s_count;
            employee.Save();
            Employee = employee.Id.Value;
            var employeeHistory = c.EmployeeHistory.New();
            employeeHistory.Oid_EmpId = Employee;
            employeeHistory.From = new DateTime(2024, 1, 1);
            employeeHistory.EmpNo = "E-" + s_count;
            employeeHistory.Save();
            var employmentOid = c.EmploymentOID.New();
            employmentOid.EmpId = Employee;
            employmentOid.CompanyId = company.Id.Value;
            employmentOid.ScheduleAbsenceId = absence;
            employmentOid.EmploymentNo = "E-" + s_count;
            employmentOid.Save();
            EmploymentOid = employmentOid.Id.Value;
            var unit = c.OUOID.New();
            unit.Save();
            Unit = unit.Id.Value;
            var history = c.OUHistory.New();
            history.Oid_OUId = unit.Id.Value;
            history.Name = "Enhet " + s_count;
            history.CompanyId = company.Id.Value;
            history.IsAttest = true;
            history.IsSelfAttest = false;
            history.IsPayroll = false;
            history.DisplayType = 0;
            history.Save();
            var membershipOid = c.ResourceMembershipOID.New();
            membershipOid.Oid_EmploymentId = EmploymentOid;
            membershipOid.Save();
            MembershipOid = membershipOid.Id.Value;
            var membership = c.ResourceMembership.New();
            membership.Oid_ResourceMembershipId = membershipOid.Id.Value;
            membership.Oid_OUId = unit.Id.Value;
            membership.ScheduleIdRegularId = week;
            membership.ScheduleIdSupplementalId = absence;
            membership.IsPrimary = true;
            membership.IsAttestDelegated = false;
            membership.IsPayrollDelegated = false;
            membership.IsOnCallEnabled = false;
            membership.Save();
            Membership = membership.Id.Value;
            Stamp(stamps);
            foreach (var a in m_absent)
            {
                var e = c.ScheduleEntry.New();
                e.ParentScheduleId = absence;
                e.IntervalSubTypeId = a.Key;
                e.Schedule = new DateGreg { Start = a.Value.AddHours(8), End = a.Value.AddHours(17) };
                e.Save();
            }
            if (Seed != null)
                Seed(this);
            // The employment last: storing it puts the whole employment on the calc queue.
            var employment = c.Employment.New();
            employment.Oid_EmploymentId = EmploymentOid;
            employment.From = From;
            employment.To = To;
            employment.WeeklyWorkingHours = 40 * 3600; // seconds
            employment.IsCostCentreEnabled = CostCentres;
            employment.AutoReturnToCostCentreHome = false;
            employment.ContractId = Contract.Id.Value;
            employment.Save();
            return this;
        }

        // A further entry of the subtype in the weekly schedule Hire creates.
        readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, DateSet>> m_planned = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, DateSet>>();
        public Workday Plan(int subType, DateSet schedule)
        {
            m_planned.Add(new System.Collections.Generic.KeyValuePair<int, DateSet>(subType, schedule));
            return this;
        }

        // The employment's period, by default ended before today: a day still to come gets its status text, whose first lookup
        // seeds 038's texts inside the calculation's transaction, which the SQL Server stand-in's one write lock holds back (README).
        public DateTime From = new DateTime(2024, 1, 1), To = new DateTime(2024, 6, 30);

        // A planned absence of the subtype 08:00-17:00 on each day, in the absence schedule Hire creates.
        readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, DateTime>> m_absent = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, DateTime>>();
        public Workday Absent(int subType, params DateTime[] days)
        {
            foreach (var day in days)
                m_absent.Add(new System.Collections.Generic.KeyValuePair<int, DateTime>(subType, day));
            return this;
        }

        int NewSchedule(string name)
        {
            var s = c.Schedule.New();
            s.Name = name;
            s.Valid = new DateSetStarting();
            s.IsShared = false;
            s.IsHidden = false;
            s.ScheduleModel = ScheduleModel.IntervalsFlat;
            s.Save();
            return s.Id.Value;
        }

        public void Stamp(params DateTime[] times)
        {
            var source = c.RegistrationSource.New();
            source.Name = "Terminal";
            source.RegistrationSourceType = default(ReigstrationSourceType);
            source.Save();
            foreach (var time in times)
            {
                var r = c.Registration.New();
                r.EmpId = Employee;
                r.SourceId = source.Id.Value;
                r.Time = time;
                r.Deleted = false;
                r.Direction = default(RegistrationDirection);
                r.Save();
            }
        }

        // The calc queue merges the employment's own entry with the day's, so any period done counts.
        int Done { get { return Regex.Matches(m_server.Output, "Done for employment " + EmploymentOid + " period\\[").Count; } }

        // Puts the days on the calc queue and waits until the server's calculation has done them once more.
        public void Calculate(DateTime from, int days = 1)
        {
            int done = Done;
            Queue(from, days);
            WaitCalculated(done);
        }

        public void Queue(DateTime from, int days = 1)
        {
            var queued = c.CalcQueue.New();
            queued.Oid_EmploymentId = EmploymentOid;
            queued.From = from;
            queued.To = from.AddDays(days);
            queued.ExpireAt = DateTime.Now;
            queued.Save();
        }

        // Up to three minutes: under CI's load (test projects run side by side) a queued day once took longer than one.
        public void WaitCalculated(int done)
        {
            for (int i = 0; i < 1800 && Done <= done; i++)
                System.Threading.Thread.Sleep(100);
            if (Done <= done || m_server.Output.Contains("Calculation error"))
                throw new Exception("not calculated: " + m_server.Output.Substring(Math.Max(0, m_server.Output.Length - 6000)));
        }

        public int Calculations { get { return Done; } }

        // The hours the day's calculated transactions (038's account ledger) book on the account.
        public double Booked(DateTime day, int account)
        {
            return new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()).AccountLedger.Load(o => o.AccountId == account & o.TransactionTime >= day & o.TransactionTime < day.AddDays(1))
                .Sum(t => t.Amount) / 3600.0;
        }

        // The day's resulting intervals of this employee's subtypes (or of the given ones) as "subtype HH:mm-HH:mm hours", sorted.
        public string[] Results(DateTime day, params int[] subTypes)
        {
            return new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()).ResultingIntervals.Load(o => o.From >= day & o.From < day.AddDays(1)).ToArray()
                .Where(i => (subTypes.Length == 0 ? m_subTypes.ToArray() : subTypes).Contains(i.IntervalSubTypeId))
                .Select(i => i.IntervalSubTypeId + " " + i.From.ToString("HH:mm") + "-" + i.To.ToString("HH:mm") + " " + i.Length.Value.TotalHours).OrderBy(t => t, StringComparer.Ordinal).ToArray();
        }
    }
}
