/*
 * Writes rows straight through the data context and saves each one at once, so Id.Value is
 * available to the next row that refers to it. The constructor creates the shared rows: interval
 * types and subtypes, contract, accounts, Identity rule, company, unit and registration source. It
 * keeps their ids in public fields for the later calls. AbsenceAndFlex adds two more rules on top
 * of those ids. Add creates one employee with schedules, employment and unit membership. Absent
 * and Stamp then write that employee's schedule entries and registrations and queue the day for
 * calculation. So the order is: constructor first, then AbsenceAndFlex if needed, then Add before
 * any Absent or Stamp for that employee.
 */
using System;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;

namespace Server.Jobs
{
    // Employees of one unit stored as 038's services store them (employee creation is licence-guarded, so the rows go in
    // directly): interval types "Arbete - Normal" (planned attendance), "Arbete - Närvaro", "Arbete - Enligt plan" and
    // "Rast - rast", the Identity contract (044) with its rule (103), a time account "Flex" and one "Närvaro", a company
    // and a unit; each employee with number, employment on the contract, membership in the unit and hourly schedules.
    public sealed class Staff
    {
        readonly LanvoToDataContext c;
        /// <summary>
        /// Ids of rows the constructor saved; Vacation and Away stay 0 until AbsenceAndFlex runs.
        /// </summary>
        public int Planned, Attendance, According, Break, Contract, Company, Unit, Flex, Present, Source;
        // The employments added run from Hired to EmployedUntil (none: until further notice); the calculation covers them up to today.
        public DateTime Hired = new DateTime(2020, 1, 1);
        /// <summary>
        /// Add reads Hired and EmployedUntil when it runs, so they must be set before the employees
        /// they apply to are added; null leaves the employment open-ended.
        /// </summary>
        public DateTime? EmployedUntil;

        public Staff(LanvoToDataContext c)
        {
            this.c = c;
            // Each call saves a new row, so the two types are distinct even if rows with these
            // names already exist.
            int work = Type("Arbete"), rest = Type("Rast");
            Planned = SubType(work, "Normal");
            Attendance = SubType(work, "Närvaro");
            According = SubType(work, "Enligt plan");
            Break = SubType(rest, "rast");

            // The contract's id goes to every rule and every employment created here, which ties
            // them together.
            var contract = c.Contract.New();
            contract.Name = "Basavtal";
            contract.UriConfig = "LanvoTo.zalnebex.se/Contracts/Identity/Component";
            contract.IsHidden = false;
            contract.Save();
            Contract = contract.Id.Value;
            // Domain, group and accounts are chained by id; AbsenceAndFlex later adds the account
            // Away to the same group by loading Flex's group.
            var domain = c.AccountDomain.New();
            domain.Name = "Tid";
            domain.AllowMultipleAccountAssignmentsToActivityFromDomain = false;
            domain.Save();
            var group = c.AccountGroup.New();
            group.Name = "Tid";
            group.AccountDomainId = domain.Id.Value;
            group.Save();
            Flex = Account(group.Id.Value, "Flex");
            Present = Account(group.Id.Value, "Närvaro");

            var rule = c.RalnerelInstance.New();
            rule.Name = rule.UriConfig = "LanvoTo.zalnebex.se/Rules/Identity/Component";
            // The four subtype ids are concatenated into the XML as decimal text, so the
            // configuration refers to the rows just saved.
            rule.Config = "<IdentityRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendance>" + Attendance +
                "</IntervalSubTypeIdAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + According + "</IntervalSubTypeIdAttendanceAccordingToPlan><IntervalSubTypeIdBreak>" + Break +
                "</IntervalSubTypeIdBreak></Header></IdentityRuleConfiguration>";
            rule.IsActive = true;
            rule.ContractId = Contract;
            rule.Save();
            // Each subtype is linked to the rule with Value equal to its id, and gets an interval
            // rule that books it on the account Present.
            foreach (int id in new[] { Planned, Attendance, According, Break })
            {
                var r = c.RalnerelInstance2IntervalSubType.New();
                r.RalnerelInstanceId = rule.Id.Value;
                r.IntervalSubTypeId = id;
                r.Value = id;
                r.Save();
                var i = c.RalnerelIntervalRule.New();
                i.RalnerelInstanceId = rule.Id.Value;
                i.IntervalSubTypeId = id;
                i.AccountId = Present;
                // Only Planned and Break get a standard type ("Attendence" and "Break", spelled as
                // the rows are named); Attendance and According get none.
                i.DefaultIntervalSubTypeId = id == Planned ? Standard("Attendence") : id == Break ? Standard("Break") : (int?)null;
                i.Save();
            }

            var company = c.Company.New();
            company.Name = "Lanvo";
            company.Save();
            Company = company.Id.Value;
            // The unit row itself only carries the id; name, company and flags live in the dated
            // history row.
            var unit = c.OUOID.New();
            unit.Save();
            Unit = unit.Id.Value;
            var history = c.OUHistory.New();
            history.Oid_OUId = Unit;
            history.Name = "Lager";
            history.CompanyId = Company;
            history.From = new DateTime(2020, 1, 1);
            history.IsAttest = history.IsSelfAttest = history.IsPayroll = false;
            history.DisplayType = 0;
            history.Save();
            // Stamp uses this source for every registration it writes.
            var source = c.RegistrationSource.New();
            source.Name = "Terminal";
            source.RegistrationSourceType = default(ReigstrationSourceType);
            source.Save();
            Source = source.Id.Value;
        }

        /// <summary>
        /// Always creates a row, so two calls with the same name give two interval types.
        /// </summary>
        int Type(string name)
        {
            var t = c.IntervalType.New();
            t.Name = name;
            t.Save();
            return t.Id.Value;
        }

        /// <summary>
        /// Same as Type: no lookup, each call saves a new subtype under the given type.
        /// </summary>
        int SubType(int type, string name)
        {
            var s = c.IntervalSubType.New();
            s.IntervalTypeId = type;
            s.Name = name;
            s.Save();
            return s.Id.Value;
        }

        int Account(int group, string name)
        {
            var account = c.Account.New();
            account.Name = name;
            account.Unit = AccountUnit.Time;
            account.AccountGroupId = group;
            // Properties get the enum's default value.
            account.Properties = default(AccountPropterties);
            account.IsPrivileged = false;
            account.LockedByAttest = false;
            account.Save();
            return account.Id.Value;
        }

        // The standard interval type (the DefaultIntervalSubType rows 038's enum cache keeps by name).
        int Standard(string name)
        {
            // Reuses an existing row with the name, so calling Standard twice, or against a
            // database that already has the row, does not add a duplicate.
            var d = c.DefaultIntervalSubType.LoadSingleOrNull(o => o.Name == name);
            if (d == null)
            {
                d = c.DefaultIntervalSubType.New();
                d.Name = name;
                d.Save();
            }
            return d.Id.Value;
        }

        /// <summary>
        /// Returns the saved entity, so callers can use its Id at once.
        /// </summary>
        Schedule Schedule(string name, ScheduleModel model)
        {
            var s = c.Schedule.New();
            s.Name = name;
            s.Valid = new DateSetStarting();
            s.IsShared = false;
            s.IsHidden = false;
            s.ScheduleModel = model;
            s.Save();
            return s;
        }

        // An employee with the number; the regular schedule is hourly (empty) or, with a weekly plan 08:00-17:00, flat.
        public Employee Add(string number, string first, string last, bool weekly = false)
        {
            var employee = c.EmployeeOID.New();
            employee.FirstName = first;
            employee.LastName = last;
            employee.Save();
            var history = c.EmployeeHistory.New();
            history.Oid_EmpId = employee.Id.Value;
            history.From = new DateTime(2020, 1, 1);
            history.EmpNo = number;
            history.Save();
            // Both schedules take the employee number in their names, and use the flat model when
            // weekly and the hourly model otherwise.
            var absence = Schedule("Frånvaro " + number, weekly ? ScheduleModel.IntervalsFlat : ScheduleModel.Hourly);
            var regular = Schedule("Ordinarie " + number, weekly ? ScheduleModel.IntervalsFlat : ScheduleModel.Hourly);
            if (weekly)
            {
                var entry = c.ScheduleEntry.New();
                entry.ParentScheduleId = regular.Id.Value;
                entry.IntervalSubTypeId = Planned;
                // A time window from 08:00 up to 17:00, intersected with Monday to Friday, in the
                // Planned subtype, giving nine planned hours a weekday.
                entry.Schedule = new DateSetAnd(new DateSetDuringExclusive(new DateSetAnd(new DHour("8"), new HMin("0")), new DateSetAnd(new DHour("17"), new HMin("0"))), new WDay("mo,tu,we,th,fr"));
                entry.Save();
            }
            // The employment identity carries the absence schedule; the dated employment row
            // carries the period, 40 weekly hours and the contract.
            var employmentOid = c.EmploymentOID.New();
            employmentOid.EmpId = employee.Id.Value;
            employmentOid.CompanyId = Company;
            employmentOid.ScheduleAbsenceId = absence.Id.Value;
            employmentOid.EmploymentNo = number;
            employmentOid.Save();
            var employment = c.Employment.New();
            employment.Oid_EmploymentId = employmentOid.Id.Value;
            employment.From = Hired;
            employment.To = EmployedUntil;
            employment.WeeklyWorkingHours = 40;
            employment.IsCostCentreEnabled = false;
            employment.AutoReturnToCostCentreHome = false;
            employment.ContractId = Contract;
            employment.Save();
            // The membership puts the employment in the unit from Hired, with the regular schedule
            // and the absence schedule as its supplemental one; it is the primary membership.
            var membershipOid = c.ResourceMembershipOID.New();
            membershipOid.Oid_EmploymentId = employmentOid.Id.Value;
            membershipOid.Save();
            var membership = c.ResourceMembership.New();
            membership.Oid_ResourceMembershipId = membershipOid.Id.Value;
            membership.Oid_OUId = Unit;
            membership.From = Hired;
            membership.ScheduleIdRegularId = regular.Id.Value;
            membership.ScheduleIdSupplementalId = absence.Id.Value;
            membership.IsPrimary = true;
            membership.IsAttestDelegated = false;
            membership.IsPayrollDelegated = false;
            membership.IsOnCallEnabled = false;
            membership.Save();
            // Absent needs Absence and Stamp needs Id and Employment.
            return new Employee { Id = employee.Id.Value, Employment = employmentOid.Id.Value, Membership = membershipOid.Id.Value, Regular = regular.Id.Value, Absence = absence.Id.Value };
        }

        // The absence rule (082) with a subtype "Semester" and the flex rule (097) with a flex window of an hour either side of
        // the planned start, plus and minus flex (and the window) booked on the account Flex, the absences on an account "Frånvaro".
        public int Vacation, Away;
        public void AbsenceAndFlex()
        {
            // A new absence type, with an improper-absence subtype that only the absence rule's
            // configuration and account booking use.
            int absence = Type("Frånvaro"), improper = SubType(absence, "Otillåten frånvaro");
            Vacation = SubType(absence, "Semester");
            // Away is created in the same group as Flex.
            Away = Account(c.Account.LoadById(Flex).AccountGroupId, "Frånvaro");
            Rule("Absence", "<AbsenceRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + According +
                "</IntervalSubTypeIdAttendanceAccordingToPlan><IntervalSubTypeIdAttendance>" + Attendance + "</IntervalSubTypeIdAttendance><IntervalSubTypeIdImproperAbsence>" + improper +
                "</IntervalSubTypeIdImproperAbsence></Header></AbsenceRuleConfiguration>", Away, Planned, Attendance, According, Vacation, improper);
            // The three flex subtypes are created under the interval type of Planned, which is
            // looked up from Planned's row.
            int work = c.IntervalSubType.LoadById(Planned).IntervalTypeId, window = SubType(work, "Flexfönster"), plus = SubType(work, "Plusflex"), minus = SubType(work, "Minusflex");
            // Durations are ISO 8601: at most 10 h plus or minus flex overall, a window of 1 h
            // either side of the interval start and none at its end.
            Rule("Flex", "<FlexRuleConfiguration><Header><MaxMinFlexTime><plusFlex>PT10H</plusFlex><minusFlex>PT10H</minusFlex></MaxMinFlexTime><IntervalSubTypeIdPlannedAttendance>" + Planned +
                "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + According + "</IntervalSubTypeIdAttendanceAccordingToPlan><IntervalSubTypeIdAttendance>" + Attendance +
                "</IntervalSubTypeIdAttendance></Header><flexIntervals><FlexRuleInterval><intervalOrder>All</intervalOrder><IntervalSubTypeIdParent>" + Planned + "</IntervalSubTypeIdParent><IntervalSubTypeIdFlex>" + window +
                "</IntervalSubTypeIdFlex><StartInterval><plusFlex>PT1H</plusFlex><minusFlex>PT1H</minusFlex></StartInterval><EndInterval><plusFlex>PT0S</plusFlex><minusFlex>PT0S</minusFlex></EndInterval><IntervalSubTypeIdPlusFlex>" + plus +
                "</IntervalSubTypeIdPlusFlex><IntervalSubTypeIdMinusFlex>" + minus + "</IntervalSubTypeIdMinusFlex></FlexRuleInterval></flexIntervals></FlexRuleConfiguration>", Flex, Planned, Attendance, According, window, plus, minus);
        }

        // A rule of the contract referring to the subtypes; those not booked by the Identity rule are booked on the account.
        void Rule(string name, string config, int account, params int[] subTypes)
        {
            // Every given subtype is linked to the rule, but only those other than Planned,
            // Attendance and According get an interval rule on the account.
            var rule = c.RalnerelInstance.New();
            rule.Name = name;
            rule.UriConfig = "LanvoTo.zalnebex.se/Rules/" + name + "/Component";
            rule.Config = config;
            rule.IsActive = true;
            rule.ContractId = Contract;
            rule.Save();
            foreach (int id in subTypes)
            {
                var r = c.RalnerelInstance2IntervalSubType.New();
                r.RalnerelInstanceId = rule.Id.Value;
                r.IntervalSubTypeId = id;
                r.Value = id;
                r.Save();
                // These three are already booked on Present by the Identity rule's interval rules,
                // so they get no second booking here.
                if (id == Planned || id == Attendance || id == According)
                    continue;
                var i = c.RalnerelIntervalRule.New();
                i.RalnerelInstanceId = rule.Id.Value;
                i.IntervalSubTypeId = id;
                i.AccountId = account;
                i.Save();
            }
        }

        // A planned absence of the subtype 08:00-17:00 on the day in the employee's absence schedule, the day queued.
        public void Absent(Employee e, int subType, DateTime day)
        {
            var entry = c.ScheduleEntry.New();
            entry.ParentScheduleId = e.Absence;
            entry.IntervalSubTypeId = subType;
            // The offsets are added to day as given, so day must be midnight: a day value at 12:00
            // would give 20:00 to 05:00 the next day.
            entry.Schedule = new DateGreg { Start = day.AddHours(8), End = day.AddHours(17) };
            entry.Save();
            // Stamp without hours adds no registrations and only queues the day.
            Stamp(e, day);
        }

        // Stamps of one day and the day queued for the server's calc queue worker.
        public void Stamp(Employee e, DateTime day, params double[] hours)
        {
            // Hours may be fractional: 7.5 gives a registration at 07:30 and 16.25 one at 16:15;
            // every registration keeps the default direction.
            foreach (double h in hours)
            {
                var r = c.Registration.New();
                r.EmpId = e.Id;
                r.SourceId = Source;
                r.Time = day.AddHours(h);
                r.Deleted = false;
                r.Direction = default(RegistrationDirection);
                r.Save();
            }
            // One queue row per call covers from day to the next day, so stamping the same day
            // twice queues it twice.
            var queued = c.CalcQueue.New();
            queued.Oid_EmploymentId = e.Employment;
            queued.From = day;
            queued.To = day.AddDays(1);
            queued.ExpireAt = DateTime.Now;
            queued.Save();
        }

        /// <summary>
        /// Ids returned by Add.
        /// </summary>
        public sealed class Employee { public int Id, Employment, Membership, Regular, Absence; }
    }
}
