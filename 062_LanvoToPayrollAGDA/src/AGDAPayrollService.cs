/*
 * Turns time-accounting sums for each resource membership into two fixed-width text outputs:
 * transaction lines for ordinary account types, and schedule/absence lines per day.
 * PutPayrollRecord writes transaction lines directly and sets aside sums whose standard type maps
 * to "F" in the absence list. PutSchemaBeginSchemaRecord sorts that list and hands it to AbsenceX,
 * which fills in percentages on zero-value days by editing those same entries.
 * PutSchemaIntervalRecord collects intervals per day, inserting zero-amount days for gaps.
 * PutSchemaEndSchemaRecord merges each day's intervals and writes them through WriteToSchemaFile,
 * then clears the per-resource state. AGDAPayrollServiceControl registers the service and builds
 * instances with their looked-up components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Transformations;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.Payroll.AGDA {
    /// <summary>
    /// Indexes a list of absence sums by start date and by grouping key, then fills in percentages
    /// on zero-value days of each key before any lookup is possible. Prepare edits the entries
    /// themselves, so the caller's list also sees the new percent, percentValid and zeroed times.
    /// </summary>
    public class AbsenceX {
        List<PayrollAccountGroupingSums> absenceList;
        /// <summary>
        /// Keyed by the exact AccountStartDate value, so lookups through IsAbsenceDate match only
        /// when the time part agrees too.
        /// </summary>
        Dictionary<DateTime, List<PayrollAccountGroupingSums>> absenceListPerDate;
        /// <summary>
        /// Groups entries that the grouping-key comparer treats as equal; each list is sorted and
        /// walked on its own in Prepare.
        /// </summary>
        Dictionary<PayrollAccountGroupingSumsKey, List<PayrollAccountGroupingSums>> absenceListPerCode;
        public AbsenceX(List<PayrollAccountGroupingSums> absenceList) {
            this.absenceList = absenceList;
            this.absenceListPerDate = new Dictionary<DateTime, List<PayrollAccountGroupingSums>>();
            this.absenceListPerCode = new Dictionary<PayrollAccountGroupingSumsKey, List<PayrollAccountGroupingSums>>(PayrollAccountGroupingSumsKeyComparer.Instance);
            foreach (var element in this.absenceList) {
                // The comparer given to the dictionary decides which keys count as the same code,
                // so separate key objects from different entries can share one list.
                if (!absenceListPerCode.ContainsKey(PayrollAccountGroupingSumsKeyComparer.GetKeyFrom(element))) {
                    this.absenceListPerCode.Add(PayrollAccountGroupingSumsKeyComparer.GetKeyFrom(element), new List<PayrollAccountGroupingSums>());
                }
                this.absenceListPerCode[PayrollAccountGroupingSumsKeyComparer.GetKeyFrom(element)].Add(element);

                // Entries with the same start date share one list, whatever their code.
                if (!absenceListPerDate.ContainsKey(element.AccountStartDate)) {
                    List<PayrollAccountGroupingSums> elist = new List<PayrollAccountGroupingSums>();
                    this.absenceListPerDate.Add(element.AccountStartDate, elist);
                }
                this.absenceListPerDate[element.AccountStartDate].Add(element);
            }
            // Must run after both indexes are filled, since it sorts and edits the per-code lists.
            Prepare();
        }
        /// <summary>
        /// For each code, walks entries in comparer order and treats an entry as a gap day when
        /// both its value and its schedule time are zero. pags0 holds the latest non-gap entry, and
        /// pagsseqlist holds the run of gap days seen before any non-gap entry. Gap days after a
        /// non-gap entry copy its percent at once. Gap days before the first one wait in the run
        /// and take the first non-gap entry's percent, but only if the run ends on the day just
        /// before it.
        /// </summary>
        private void Prepare() {
            foreach (var pagslist in absenceListPerCode.Values) {
                pagslist.Sort(PayrollAccountGroupingSumsComparer.Instance);
                PayrollAccountGroupingSums pags0 = null;
                var pagsseqlist = new List<PayrollAccountGroupingSums>();
                foreach (var pags in pagslist) {
                    if (pags.AccountValue.IsZero && pags.SchemaWorkTime.Equals(TimeSpan.Zero)) {
                        // No non-gap entry yet for this code, so the day joins the pending run.
                        if (ReferenceEquals(pags0, null)) {
                            PayrollAccountGroupingSums prev = null;
                            if (pagsseqlist.Count > 0)
                                prev = pagsseqlist[pagsseqlist.Count - 1];
                            if (!ReferenceEquals(prev, null)) {
                                // A jump of more than one day restarts the run: gap days 3 and 4
                                // followed by gap day 7 leave only day 7 in it.
                                if (prev.AccountStartDate.AddDays(1) < pags.AccountStartDate) {
                                    pagsseqlist.Clear();
                                }
                            }
                            pagsseqlist.Add(pags);
                        } else {
                            // Once a non-gap entry exists, every later gap day copies its
                            // percentage, with no check on how many days lie between them.
                            pags.percent = pags0.percent;
                            pags.percentValid = pags0.percentValid;
                            pags.AccountStartTime = TimeSpan.Zero;
                            pags.AccountLastTime = TimeSpan.Zero;
                        }
                    } else if (pagsseqlist.Count > 0) {
                        PayrollAccountGroupingSums prev = null;
                        if (pagsseqlist.Count > 0)
                            prev = pagsseqlist[pagsseqlist.Count - 1];
                        if (!ReferenceEquals(prev, null)) {
                            // Backfills only when the last gap day is exactly the day before: run
                            // days 1–2 and an entry on day 3 take day 3's percent, while an entry
                            // on day 5 leaves them untouched.
                            if (prev.AccountStartDate.AddDays(1).Equals(pags.AccountStartDate)) {
                                foreach (var pl in pagsseqlist) {
                                    // Every gap day in the run takes the percentage of the
                                    // entry being visited.
                                    pl.percent = pags.percent;
                                    pl.percentValid = pags.percentValid;
                                    pl.AccountStartTime = TimeSpan.Zero;
                                    pl.AccountLastTime = TimeSpan.Zero;
                                }
                            }
                        }
                        // The run is dropped either way, so a leading run that did not touch its
                        // entry keeps its own percentage values.
                        pagsseqlist.Clear();
                        pags0 = pags;
                    } else {
                        // From here on, gap days in this code inherit this entry's percentage
                        // until a later non-gap entry replaces it.
                        pags0 = pags;
                    }
                }
            }
        }
        /// <summary>
        /// Exact key match on the DateTime, time part included; a date with no absence entry
        /// returns false.
        /// </summary>
        public bool IsAbsenceDate(DateTime date) {
            return absenceListPerDate.ContainsKey(date);
        }
        /// <summary>
        /// Returns the stored per-date list itself, or null rather than an empty sequence when the
        /// date has none, so callers must test for null.
        /// </summary>
        public IEnumerable<PayrollAccountGroupingSums> AbsenceList(DateTime date) {
            if (absenceListPerDate.ContainsKey(date))
                return absenceListPerDate[date];
            else
                return null;
        }
    }
    /// <summary>
    /// Instance state covers one resource at a time: absence, schemaIntervals and absenceProcessed
    /// are filled during that resource's output and reset by the begin and end hooks.
    /// </summary>
    public class AGDAPayrollService: PayrollBase, IPayrollSystem {
        /// <summary>
        /// Sums of transaction type "F" set aside by PutPayrollRecord; read by index in
        /// WriteToSchemaFile and cleared in PutSchemaEndSchemaRecord.
        /// </summary>
        List<PayrollAccountGroupingSums> absence = new List<PayrollAccountGroupingSums>();
        /// <summary>
        /// Intervals collected per calendar day (Start.Date) for the current resource, merged into
        /// one line per day at the end.
        /// </summary>
        Dictionary<DateTime, List<SchemaIntervalRecord>> schemaIntervals = new Dictionary<DateTime, List<SchemaIntervalRecord>>();

        WebTime.Bocif.IResourceMembershipService resourceMembershipService;
        WebTime.Bocif.IAccountGroupService accountGroupService;

        private PayrollBaseOptions Options;
        /// <summary>
        /// Field descriptors for transaction lines, parsed into flds_lr; PutPayrollRecord switches
        /// on each field name and appends the fields in flds_lr order.
        /// </summary>
        const string descr_lr = "Företagsnummer;2;R;0|Datum;6;R;0|Anställningsnummer;10;R;0|Transaktionsmärke;1;R;|Löneart;3;L;0|Nummer/kostnadsställe;10;R;|Antal;8;R;0;|Pris;9;D;0|Belopp;9;D;0|Transaktionskod;1;L;|Ledigt;2;R;|Kostnadsställe;10;R;|Projekt;10;R;|Kostnadsslag;10;R;|Notering;20;R;|Formatkod;1;R;";
        /// <summary>
        /// Descriptors for the schedule/absence lines, used the same way by WriteToSchemaFile; any
        /// name its switch does not handle is written through FormString with an empty value.
        /// </summary>
        const string descr_fs = "Företagsnummer;2;R;0|Anställningsnummer;10;R;0|Datum;8;D;0|Schematid;3;R;0|Löneart;3;L;|Från kl;5;T;:|Till kl;5;T;:|Fortsatt;1;R;|Frånvarotid;5;R; ;.|Frånvarominuter;4;D;0;;0|Frånvaroprocent;3;D;0;;0";

        List<DataField> flds_lr = new List<DataField>();
        List<DataField> flds_fs = new List<DataField>();

        /// <summary>
        /// Decides per standard account type whether PutPayrollRecord writes a line ("N") or
        /// collects the sum as absence ("F").
        /// </summary>
        Dictionary<StandardAccountType, string> standardAccountType2TransType;
        /// <summary>
        /// Built in PutSchemaBeginSchemaRecord and set to null by the end hook;
        /// PutSchemaIntervalRecord reads it for zero-amount intervals, so those calls need the
        /// begin hook to have run.
        /// </summary>
        AbsenceX absenceProcessed;

        /// <summary>
        /// Last day already accounted for in the schedule; PutSchemaIntervalRecord measures gaps
        /// from it to insert zero-amount days.
        /// </summary>
        private DateTime Last_dt = DateTime.MinValue;
        
        public AGDAPayrollService(PayrollSystem configuration, WebTime.Bocif.IResourceMembershipService resourceMembershipService, WebTime.Bocif.IAccountGroupService accountGroupService)
            : base(configuration) {
            Information("Löneöverföring initierad för " + configuration.Name);
            InitializeStandardAccountType2TransType();
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            
            // Both descriptor strings must parse, otherwise construction fails before any options
            // are read.
            if (!DataField.LoadDataFields(descr_lr, ref flds_lr))
                throw new Exception("Invalid field-list in payroll for payroll and travel information");
            if (!DataField.LoadDataFields(descr_fs, ref flds_fs))
                throw new Exception("Invalid field-list in payroll for schema and absence information");

            // If deserialization fails the default options are used, and payrollBaseConfig is not
            // assigned on that path.
            try {
                this.Options = DeSerialize<PayrollBaseOptions>(configuration.Options);
                payrollBaseConfig = Options.Config;
            } catch (Exception exc) {
                Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", exc.Message, configuration.Name);
                Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                this.Options = PayrollBaseOptions.Default;
            }
        }
        /// <summary>
        /// Only the two overtime types map to "F" and are collected as absence; the other listed
        /// types map to "N" and are written as transaction lines.
        /// </summary>
        private void InitializeStandardAccountType2TransType() {
            standardAccountType2TransType = new Dictionary<StandardAccountType, string> {
                {StandardAccountType.OverTimeMinus, "F"},
                {StandardAccountType.OverTimePlus, "F"},
                {StandardAccountType.Unknown, "N"},
                {StandardAccountType.WorkTime, "N"},
                {StandardAccountType.WeekAccumulator, "N"},
                {StandardAccountType.DayAccumulator, "N"},
                {StandardAccountType.DayOverTimePlus, "N"},
                {StandardAccountType.AddBreakTime, "N"},
                {StandardAccountType.MultiplierDayOt50, "N"},
                {StandardAccountType.MultiplierDayOt100, "N"},
                {StandardAccountType.Context, "N"},
                {StandardAccountType.ContextUnaccounted, "N"},
                {StandardAccountType.DayOt50, "N"},
                {StandardAccountType.DayOt100, "N"}
            };
        }
        /// <summary>
        /// Types missing from the map yield a string that matches neither case in PutPayrollRecord,
        /// so such sums produce no line but still yield transaction details.
        /// </summary>
        private string TransType(StandardAccountType standardAccountType) {
            string result = string.Empty;
            if (standardAccountType2TransType.TryGetValue(standardAccountType, out result))
                return result;
            else
                return "Unknown transaction";
        }

        /// <summary>
        /// Built from the user-selected interval in Options, which is the default selection when
        /// deserialization failed.
        /// </summary>
        public ViewPeriod SalaryPeriod {
            get {
                return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
            }
        }
        /// <summary>
        /// The start time is taken before the membership lookup, and the message from
        /// MakePayrollAndSchemaFiles is returned unchanged.
        /// </summary>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod) {
            DateTime schedEntryTime = DateTime.Now;
            ResourceMembership[] resourceMemberships = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
            string message = "";
            Information(string.Format("Startar lönekörning för {0}", configuration.Name));
            message = MakePayrollAndSchemaFiles(resourceMemberships, salaryPeriod, schedEntryTime, resourceMembershipService, PayrollSchemaPlacement.PayrollFile, Options);
            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return message;
        }
        /// <summary>
        /// Starts each resource with no collected intervals; nothing is written here.
        /// </summary>
        protected override void PutPayrollBeginResourceRecord(System.IO.StreamWriter wr, Workday wd, ResourceMembership r) {
            schemaIntervals.Clear();
        }
        /// <summary>
        /// Writes one transaction line for "N" types and stores a new entry built from the sum for
        /// "F" types. In every case it returns details built from the sum.
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(System.IO.StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r) {
            string intStr = "";
            switch (TransType(ag.AccountStandardType)) {
                case "N":
                    string s = "";
                    // ts stays zero, so Pris and Belopp are always formatted from a zero time
                    // span.
                    TimeSpan ts = new TimeSpan();
                    foreach (DataField df in flds_lr) {
                        switch (df.Name) {
                            case "Företagsnummer":
                                s += df.FormString("0");
                                break;
                            case "Anställningsnummer":
                                s += df.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                                break;
                            case "Transaktionsmärke":
                                s += df.FormString("C");
                                break;
                            case "Löneart":
                                s += df.FormString(ag.AccountCode.Code);
                                break;
                            // A single space is appended before the formatted time, while intStr
                            // keeps the formatted time without it for details.Amount.
                            case "Antal":
                                s += " ";
                                s += intStr = df.FormAccountTime(ag);
                                break;
                            case "Pris":
                            case "Belopp":
                                s += df.FormTimeSpan(ts);
                                break;
                            case "Transaktionskod":
                                s += df.FormString(" ");
                                break;
                            // Fields not named above, such as Datum and Nummer/kostnadsställe, get
                            // an empty value.
                            default:
                                s += df.FormString("");
                                break;
                        }
                    }
                    wr.WriteLine(s);
                    break;
                case "F":
                    // Held until the schema phase; nothing is written for these here.
                    absence.Add(new PayrollAccountGroupingSums(ag));
                    break;
                default:
                    break;
            }
            PayrollTransactionDetails details = new PayrollTransactionDetails();
            details.AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id);
            details.EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id);
            details.OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id);
            // Empty for "F" and unmapped types, since intStr is set only in the "N" branch.
            details.Amount = intStr;
            details.Unit = ag.AccountCode.Unit;
            details.WageType = ag.AccountCode.Code;
            details.From = ag.AccountStartDate;
            details.To = ag.AccountLastDate;
            return details;
        }

        /// <summary>
        /// Sorts the collected absence and builds AbsenceX, whose Prepare edits the entries in that
        /// same list. It then records zero-amount intervals for every day from the selected
        /// interval start up to, but not including, the first workday. A start of day 1 and a first
        /// workday of day 4 add zero entries for days 1, 2 and 3.
        /// </summary>
        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            DateTime date = Options.UserSelection.IntervalStart;
            absence.Sort(PayrollAccountGroupingSumsComparer.Instance);
            absenceProcessed = new AbsenceX(absence);
            while(date < wd.Date) {
                PutSchemaIntervalRecord(wr, date, date, TimeSpan.Zero, r);
                date = date.AddDays(1);
            }
            // Later intervals fill gaps counting from this day.
            Last_dt = wd.Date;
        }
        /// <summary>
        /// Stores the interval under Start.Date; a nonzero interval first inserts zero-amount
        /// intervals for each skipped day after Last_dt. With Last_dt on day 3 and Start on day 6,
        /// recursive calls record zero entries for days 4 and 5, and Last_dt then becomes day 6.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            int absenceIdx = 0;
            TimeSpan ts = new TimeSpan(0);
            if (AmountTS.TotalMinutes != 0) {
                // The recursive calls pass zero, so they take the else branch and do not recurse
                // again.
                while(Last_dt.AddDays(1) < Start.Date) {
                    Last_dt = Last_dt.AddDays(1);
                    PutSchemaIntervalRecord(wr, Last_dt, Last_dt, ts, r);
                }
                this.Last_dt = Start.Date;
                if (absence.Count > 0) {
                    for (; absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate <= Start.Date; absenceIdx ++) {
                        if (absence[absenceIdx].AccountStartDate == Start.Date)
                            break;
                    }
                } else
                    absenceIdx = 1;
            } else {
                // A zero interval moves Last_dt only on a day that holds absence, so plain zero
                // days do not shift the gap baseline.
                if (absenceProcessed.IsAbsenceDate(Start)) {
                    this.Last_dt = Start.Date;
                    if (absence.Count > 0) {
                        for (; absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate <= Start.Date; absenceIdx++) {
                            if (absence[absenceIdx].AccountStartDate == Start.Date)
                                break;
                        }
                    } else
                        absenceIdx = 1;
                }
            }
            // Several intervals on one day accumulate in one list; zero-amount ones are kept too.
            List<SchemaIntervalRecord> found;
            if (schemaIntervals.TryGetValue(Start.Date, out found))
                found.Add(new SchemaIntervalRecord() { Start = Start, End = End, Amount = AmountTS});
            else {
                found = new List<SchemaIntervalRecord>();
                found.Add(new SchemaIntervalRecord() { Start = Start, End = End, Amount = AmountTS});
                schemaIntervals.Add(Start.Date, found);
            }
        }
        /// <summary>
        /// Collapses each day's intervals into one span from the earliest Start to the latest End,
        /// with the summed Amount, and writes that day. For example, 07:00–11:00 and 12:00–16:00
        /// become 07:00–16:00 with 480 minutes.
        /// </summary>
        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r) {
            
            foreach (var item in schemaIntervals) {
                SchemaIntervalRecord result = new SchemaIntervalRecord();
                result.Start = DateTime.MaxValue;
                result.End = DateTime.MinValue;
                result.Amount = TimeSpan.Zero;
                foreach (var element in item.Value) {
                    if (element.Start < result.Start) result.Start = element.Start;
                    if (element.End > result.End) result.End = element.End;
                    result.Amount = result.Amount + element.Amount;
                }
                this.WriteToSchemaFile(wr, result.Start, result.End, result.Amount, r);
            }
            // Resets the per-resource state so the next resource's absence and intervals do not
            // mix with these.
            schemaIntervals.Clear();
            absence.Clear();
            absenceProcessed = null;
        }
        /// <summary>
        /// Writes at least one line for the day, and one line per absence entry dated Start.Date
        /// when there are several; each line repeats the merged schedule minutes. On a day without
        /// matching absence, the absence fields are blank.
        /// </summary>
        private void WriteToSchemaFile(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r) {
            int absenceIdx = 0;
            string s;
            TimeSpan ts = new TimeSpan(0);
            // The scan stops at the first entry dated Start.Date or later, so it depends on the
            // order from the sort in the begin hook. Setting 1 for an empty list keeps every later
            // Count test false.
            if (absence.Count > 0) {
                for (; absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate <= Start.Date; absenceIdx ++) {
                    if (absence[absenceIdx].AccountStartDate == Start.Date)
                        break;
                }
            } else
                absenceIdx = 1;
            do {
                s = "";
                foreach (DataField df in flds_fs) {
                    switch (df.Name) {
                        case "Företagsnummer":
                            s += df.FormString("0");
                            break;
                        case "Anställningsnummer":
                            s += df.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                            break;
                        case "Datum":
                            s += df.FormDate(Start);
                            break;
                        case "Schematid":
                            // TotalMinutes is a double, so a fractional minute count is written
                            // with a decimal part, e.g. 480.5.
                            s += df.FormString(String.Format("{0}", AmountTS.TotalMinutes));
                            break;
                        case "Löneart":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date) {
                                PayrollAccountGroupingSums pagsc = absence[absenceIdx];
                                s += df.FormString(pagsc.AccountCode.Code);
                            }
                            else s += df.FormString("");
                            break;
                        case "Från kl":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date)
                                s += df.FormTime(absence[absenceIdx].AccountStartTime);
                            else s += df.FormString("");
                            break;
                        case "Till kl":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date)
                                s += df.FormTime(absence[absenceIdx].AccountLastTime);
                            else s += df.FormString("");
                            break;
                        case "Fortsatt":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date)
                                s += df.FormString("N");
                            else s += df.FormString("");
                            break;
                        case "Frånvarotid":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date) {
                                // Codes in decimal notation are written here as decimal hours,
                                // rounded to the field's decimals (the unit and rule FormHoursMinutes takes).
                                if (absence[absenceIdx].AccountCode.UnitSpecified && absence[absenceIdx].AccountCode.Unit == PayrollAccountCodeUnit.DecimalNotation) {
                                    s += df.FormHoursMinutes((TimeSpan)absence[absenceIdx].AccountValue, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2);
                                } else {
                                    // For other units a negative value aborts the whole write with
                                    // an exception.
                                    if (absence[absenceIdx].AccountValue.IsNeg) {
                                        string reason = string.Format("Negativt värde för planerad frånvaro stöds ej. ");
                                        throw new Exception(reason);
                                    }
                                    s += df.FormAccountTime(absence[absenceIdx]);
                                }
                            }
                            else s += df.FormDecimalHours(ts);
                            break;
                        case "Frånvarominuter":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date)
                                s += df.FormMinutes((TimeSpan)absence[absenceIdx].AccountValue);
                            else s += df.FormMinutes(ts);
                            break;
                        case "Frånvaroprocent":
                            if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date) {
                                PayrollAccountGroupingSums pag = absence[absenceIdx];
                                // A percent is written only for decimal-notation codes whose
                                // percentage is marked valid and is above zero, which includes
                                // values spread by Prepare.
                                if (pag.AccountCode.Unit == PayrollAccountCodeUnit.DecimalNotation && pag.percentValid && pag.percent.HasValue && pag.percent.Value > 0)
                                    s += df.FormAccountPercent(pag);
                                else s += df.FormString("");
                            } else s += df.FormString("");
                            break;
                        default:
                            s += df.FormString("");
                            break;
                    }
                }
                wr.WriteLine(s);
                // Moves to the next absence entry; the loop repeats while that entry is still on
                // the same day.
                if (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date) {
                    absenceIdx++;
                }
            } while (absence.Count > absenceIdx && absence[absenceIdx].AccountStartDate == Start.Date);
        }

        /// <summary>
        /// Rejects codes longer than three characters, matching the 3 given for Löneart in both
        /// descriptor strings.
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess) {
            bool b = true;
            if (ac.Code.Length > 3) {
                b = false; mess = string.Format("Account code ({0}) is longer than the maximum of 3 characters!", ac.Code);
            } else mess = "";
            return b;
        }

        /// <summary>
        /// Explicit interface members that return the base class values unchanged.
        /// </summary>
        Identifier[] IPayrollSystem.OUId {
            get {
                return base.OUId;
            }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList {
            get {
                return base.OrganizationalUnitList;
            }
        }

        private class SchemaIntervalRecord {
            public DateTime Start;
            public DateTime End;
            public TimeSpan Amount;
        };
    } // AGDAPayrollService

    /// <summary>
    /// Registers the service with the component host and creates configured service instances.
    /// </summary>
    public class AGDAPayrollServiceControl: PayrollBaseControl {
        const string serviceUri = "LanvoTo.zalnebex.se/Payroll/AGDA";
        const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        /// <summary>
        /// Sets the editor address and menu placement, and wires the host's custom action to
        /// PayrollAction.
        /// </summary>
        public AGDAPayrollServiceControl()
            : base(serviceUri) {
            UriEditor = serviceUri + "/Editor";
            Menu = "Lönesystem/AGDA";
            MenuTextId = "Text_Editor_Helper_Menu_Agda";
            customAction = new LanvoTo.Items.Rubberband.CustomAction(PayrollAction);
        }

        /// <summary>
        /// These lifecycle overrides add nothing to the base behaviour.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start() {
            base.start();
        }

        public override void stop(bool forced) {
            base.stop(forced);
        }

        /// <summary>
        /// The version reported is that of the runtime type's assembly.
        /// </summary>
        public override PayrollSystemTypeIdentifier GetIdentifier() {
            PayrollSystemTypeIdentifier id = new PayrollSystemTypeIdentifier();

            id.Name = "AGDA Lön";
            id.Uri = serviceUri;
            id.Version = GetType().Assembly.GetName().Version.ToString();

            return id;
        }

        /// <summary>
        /// Looks up the membership and account-group components before constructing, then sets the
        /// transaction-service component, so the instance has all three when returned.
        /// </summary>
        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration) {
            AGDAPayrollService result = new AGDAPayrollService(configuration
                , getLocalComponent<WebTime.Bocif.IResourceMembershipService>(resourceUri)
                , getLocalComponent<WebTime.Bocif.IAccountGroupService>(accountGroupUri));
            result.PayrollTransactionService = getLocalComponent<WebTime.Bocif.IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
            return result;
        }
    } // AGDAPayrollServiceControl
}
