/*
 * Turns resource memberships into fixed-layout text rows for a payroll export. The constructor
 * resolves options from the stored configuration, falling back first to the older base options
 * type and then to defaults, and parses three field-description lists that define the row layouts.
 * PayrollAction fetches memberships for the given ids and period, copies the options into a
 * PayrollBaseOptions and hands everything to the base MakePayrollFiles. PutPayrollRecord writes
 * one type 45 or 52 row per account grouping and returns its transaction details.
 * PutSchemaIntervalRecord only collects days in the shared schema list, and
 * PutSchemaEndSchemaRecord turns them into type 43 rows and clears the list, so a membership's
 * interval calls must come before its end call.
 */
namespace LanvoTo.Payroll.SvLon
{
    using Zalnebex.LanvoTo.Component;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using LanvoTo.FileExport.Formatting;
    using LanvoTo.Payroll.Base;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.Bocif;
    using System.IO;

    /// <summary>
    /// Class that interfaces the Svensk Lön payroll system
    /// </summary>
    public class SvLonPayrollService : PayrollBase , IPayrollSystem
    {

        /// <summary>
        /// Field list for the type 43 schema rows. Each pipe-separated entry starts with the field
        /// name that the writers' switch statements match on, so renaming an entry without changing
        /// its case label sends that field to the blank default branch.
        /// </summary>
        private const string descr43 = "Företagsnummer;4;R;0|Transaktionstyp;2;R;0|Årets slutsiffror;2;R;0|Period;2;R;0|Anställningsnummer;10;R;0|Begynnelsedatum;8;D;|Schemakod;4;R;|Slutdatum;8;D;|Dagkodsfält;64;L;|Reserv;6;R;|Företagsspecifik;40;R|Utfärdare;10;L;|Utfärdardatum;10;D;-|Utfärdartid;8;T;.|Reserv2;2;R; ";
        // Tidpost frånvaro
        private const string descr45 = "Företagsnummer;4;R;0|Transaktionstyp;2;R;0|Årets slutsiffror;2;R;0|Period;2;R;0|Anställningsnummer;10;R;0|Begynnelsedatum;8;D;|Frånvaroorsak;2;L;|Frånvarotid;5;R;0|Kalenderdagar;3;R;0|Slutdatum;8;D;0|Frånvaroprocent;2;R;0;;0|Frånvarotyp;1;R; |Reserv;61;R;|Företagsspecifik;40;R|Utfärdare;10;L;|Utfärdardatum;10;D;-|Utfärdartid;8;T;.";
        // Tidpost arbetstid
        private const string descr52 = "Företagsnummer;4;R;0|Transaktionstyp;2;R;0|Årets slutsiffror;2;R;0|Period;2;R;0|Anställningsnummer;10;R;0|Löneart;3;L;|Arbete nummer;10;YYMMDD;|Avvikande kostnadställe;30;L;|Kopplingskod;1;R;|Antal;7;R;0|A-pris;7;R;0|Belopp;9;R;0|Antal enheter;4;R;|Volymenhet;1;L;|Ställpris;7;R;0|Styckpris;5;R;0|Betalningsfaktor;5;R;0|Reserv;1;R;|Företagsspecifik;40;R|Utfärdare;10;L;|Utfärdardatum;10;D;-|Utfärdartid;8;T;.|Reserv2;2;R; ";
        private IResourceMembershipService resourceMembershipService;
        private IAccountGroupService accountGroupService;
        /// <summary>
        /// Only set when the stored options fail to deserialize as SvLonPayrollOptions but succeed
        /// as the older base type.
        /// </summary>
        private PayrollBaseOptions OptionsOld;
        private SvLonPayrollOptions Options;
        /// <summary>
        /// Maps each account type to the transaction code that picks the row layout in
        /// PutPayrollRecord.
        /// </summary>
        private Dictionary<StandardAccountType, String> standardAccountType2TransType;

        /// <summary>
        /// Reset at the start of each PayrollAction and written into the issue date and time fields
        /// of every row, so all rows from one run carry the same timestamp.
        /// </summary>
        private DateTime runTime = DateTime.Now;
        /// <summary>
        /// Day-by-day schedule for the membership being written: PutSchemaIntervalRecord appends to
        /// it, and PutSchemaEndSchemaRecord consumes and empties it.
        /// </summary>
        private List<SvLonSchemaItem> schema = new List<SvLonSchemaItem>();

        /// <summary>
        /// Parsed from the descr strings in the constructor; their order sets the field order of
        /// each written row.
        /// </summary>
        private List<DataField> flds43 = new List<DataField>();
        private List<DataField> flds45 = new List<DataField>();
        private List<DataField> flds52 = new List<DataField>();

        public SvLonPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            // The mapping is built before anything else so that TransType works for every record
            // written later.
            InitializeStandardAccountType2TransType();
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            try
            {
                // Options is never left null: this parse, the older-format conversion or the
                // defaults always supply it.
                Options = DeSerialize<SvLonPayrollOptions>(configuration.Options); // get the options from the DB
            }
            catch (Exception e1)
            {
                Warning(String.Format("Exception DeSerialize Options for {1} payroll system: {0}", e1.Message, configuration.Name));
                try
                {
                    // Converts the older options: config and instance name are copied, and year
                    // and period become "00", the same values the default selection uses.
                    OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options); // get the options old from the DB
                    Options = new SvLonPayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    Options.UserSelection = new SvLonPayrollSelection("00", "00", OptionsOld.UserSelection);
                }
                catch (Exception e2)
                {
                    Information(String.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", e2.Message, configuration.Name));
                    // Both formats failed, so the whole configuration falls back to the defaults,
                    // including the base config.
                    Options = SvLonPayrollOptions.Default;
                }
            }
            // The base class reads the config and selection from these fields, so they must be set
            // before any export runs.
            this.payrollBaseConfig = Options.Config;
            this.payrollBaseSelection = Options.UserSelection;
            // create the description lists
            if (!DataField.LoadDataFields(descr45, ref flds45))
            {
                // A descriptor that fails to parse aborts construction, so a broken layout shows
                // up when the payroll system is created and not halfway through an export.
                throw new Exception("Invalid field list for transaction code 45");
            }
            if (!DataField.LoadDataFields(descr52, ref flds52))
            {
                throw new Exception("Invalid field list for transaction code 52");
            }
            if (!DataField.LoadDataFields(descr43, ref flds43))
            {
                throw new Exception("Invalid field list for transaction code 43");
            }
        }

        /// <summary>
        /// Both absence types map to code 45 and every other listed type to 52. A type that is not
        /// listed here gets "Unknown transaction" from TransType, and PutPayrollRecord throws on
        /// it.
        /// </summary>
        private void InitializeStandardAccountType2TransType()
        {
            standardAccountType2TransType = new Dictionary<StandardAccountType, string>();
            standardAccountType2TransType.Add(StandardAccountType.Absence, "45");
            standardAccountType2TransType.Add(StandardAccountType.AbsencePartial, "45");
            standardAccountType2TransType.Add(StandardAccountType.Undefined, "52");
            standardAccountType2TransType.Add(StandardAccountType.Additive, "52");
            standardAccountType2TransType.Add(StandardAccountType.BalanceAuthorized, "52");
            standardAccountType2TransType.Add(StandardAccountType.BalanceBookkeeping, "52");
            standardAccountType2TransType.Add(StandardAccountType.Compensation, "52");
            standardAccountType2TransType.Add(StandardAccountType.Contract, "52");
            standardAccountType2TransType.Add(StandardAccountType.Expenditure, "52");
            standardAccountType2TransType.Add(StandardAccountType.Foreground, "52");
            standardAccountType2TransType.Add(StandardAccountType.Invoked, "52");
            standardAccountType2TransType.Add(StandardAccountType.OverTime, "52");
            standardAccountType2TransType.Add(StandardAccountType.ReversedFlex, "52");
            standardAccountType2TransType.Add(StandardAccountType.Supplementary, "52");
        }

        private String TransType(StandardAccountType standardAccountType)
        {
            String tt = String.Empty;
            if (standardAccountType2TransType.TryGetValue(standardAccountType, out tt))
            {
                return tt;
            }
            // A placeholder string is returned instead of throwing; the caller's switch rejects
            // it.
            return "Unknown transaction";
        }

        /// <summary>
        /// returns the period
        /// </summary>
        public ViewPeriod SalaryPeriod
        {
            get
            {
                // A new ViewPeriod is built on each read from the interval saved in the user
                // selection.
                ViewPeriod sp = new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
                return sp;
            }
        }

        /// <summary>
        /// executes the payroll plugin
        /// </summary>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            ResourceMembership[] rm;

            // requestInclude comes from the base class and decides which related data the
            // memberships are loaded with.
            rm = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
            // A fresh timestamp for this run, shared by every row written below.
            runTime = DateTime.Now;
            string mess = "";
            Information(String.Format("Startar lönekörning för {0}", configuration.Name));

            PayrollBaseOptions baseOptions;
            try
            {
                // The base MakePayrollFiles takes the base options type, so the SvLon options are
                // copied field by field and the SvLon selection is passed as its base type.
                baseOptions = new PayrollBaseOptions();
                baseOptions.Config = this.Options.Config;
                baseOptions.dummyId = this.Options.dummyId;
                baseOptions.InstanceName = this.Options.InstanceName;
                baseOptions.UserSelection = this.Options.UserSelection;
            }catch(Exception e)
            {
                Error(e.Message);
                // A failure here is logged and returned as the result message instead of being
                // thrown to the caller.
                return e.Message;
            }

            // The base writer drives the Put overrides; its message becomes this method's return
            // value.
            mess = MakePayrollFiles(rm, salaryPeriod, runTime, resourceMembershipService, PayrollSchemaPlacement.Default, baseOptions, null);
            Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
            return mess;
        }

        /// <summary>
        /// Makes the new payroll record for the account grouping
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            // Build and write a single pay record
            string accountTime = "";
            // Decides the row layout: "45" for absence, "52" for the rest.
            string transType = TransType(ag.AccountStandardType);
            string str = "";

            List<DataField> deflist;
            switch (transType)
            {
                case "45":
                    deflist = flds45;
                    break;
                case "52":
                    deflist = flds52;
                    break;
                // Reached for account types missing from the mapping, which ends the whole record
                // write with an exception.
                default:
                    throw new Exception("Invalid time transaction, not 45 or 52");
            }
            // Every field of the chosen layout is visited in descriptor order and each case
            // appends exactly one formatted field, so the row's layout follows the descriptor
            // string.
            foreach (DataField dfs in deflist)
            {
                switch (dfs.Name)
                {
                    case "Företagsnummer":
                        // Uses the employment number: a string longer than four characters is cut
                        // to its first four, e.g. "123456" gives "1234"; an empty string writes
                        // "0".
                        if (r.Employment.EmploymentNumber.ToString().Length > 0)
                        {
                            if (r.Employment.EmploymentNumber.ToString().Length > 4)
                            {
                                str += dfs.FormString(r.Employment.EmploymentNumber.ToString().Substring(0, 4));
                            }
                            else
                            {
                                str += dfs.FormString(r.Employment.EmploymentNumber);
                            }
                        }
                        else
                        {
                            str += dfs.FormString("0");
                        }
                        break;
                    case "Transaktionstyp":
                        str += dfs.FormString(transType);
                        break;
                    case "Årets slutsiffror":
                        // An empty year falls back to "00"; otherwise the saved text is formatted
                        // as it is.
                        if (String.IsNullOrEmpty(Options.UserSelection.year))
                        {
                            str += dfs.FormString("00");
                            break;
                        }
                        str += dfs.FormString(string.Format("{0}", Options.UserSelection.year));
                        break;
                    case "Period":
                        if (String.IsNullOrEmpty(Options.UserSelection.period))
                        {
                            str += dfs.FormString("00");
                            break;
                        }
                        str += dfs.FormString(string.Format("{0}", Options.UserSelection.period));
                        break;
                    case "Anställningsnummer":
                        str += dfs.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                        break;
                    case "Begynnelsedatum":
                        str += dfs.FormDate(ag.AccountStartDate);
                        break;
                    case "Slutdatum":
                        str += dfs.FormDate(ag.AccountLastDate);
                        break;
                    // Both layouts take the account code here; PayrollVerifyAccountCode keeps
                    // codes to at most three characters.
                    case "Frånvaroorsak":
                    case "Löneart":
                        str += dfs.FormString(ag.AccountCode.Code);
                        break;
                    case "Frånvarotid":
                        // The formatted amount is kept as the transaction's Amount.
                        accountTime = dfs.FormAccountTime(ag);
                        // The time is always kept for the transaction Amount, but the field is
                        // written blank when the value equals the scheduled work time or when the
                        // unit is Percent, which goes to Frånvaroprocent instead.
                        if (ag.AccountValue == ag.SchemaWorkTime)
                            str += dfs.FormString("");
                        else
                            if (ag.AccountCode.Unit != PayrollAccountCodeUnit.Percent)
                            str += dfs.FormAccountTime(ag);
                        else
                            str += dfs.FormString("");
                        break;
                    case "Antal":  // works for both formats....
                        // The chained assignment both appends the formatted time and stores it as
                        // the Amount for the details below.
                        str += accountTime = dfs.FormAccountTime(ag);
                        break;
                    case "Utfärdare":
                        str += dfs.FormString("webTime");
                        break;
                    case "Utfärdardatum":
                        str += dfs.FormDate(runTime);
                        break;
                    case "Utfärdartid":
                        str += dfs.FormTime(runTime);
                        break;
                    case "Frånvaroprocent":
                        // A percentage is written only for Percent units marked valid with a value
                        // strictly between 0 and 1, e.g. 0.5; a value of 0, 1 or none gives a
                        // blank field.
                        if (ag.AccountCode.Unit == PayrollAccountCodeUnit.Percent && ag.percentValid)
                        {
                            if (ag.percent.HasValue && ag.percent.Value < 1 && ag.percent.Value > 0)
                            {
                                str += dfs.FormAccountPercent(ag);
                            }
                            else
                            {
                                str += dfs.FormString("");
                            }
                        }
                        else
                        {
                            str += dfs.FormString("");
                        }
                        break;
                    case "Arbete nummer":
                        // Only on-call groupings in a type 52 row write their start date here;
                        // every other case leaves the field blank.
                        if (Object.ReferenceEquals(deflist, flds52) && ag.AccountCode.GroupingSpecified && ag.AccountCode.Grouping == PayrollAccountCodeGrouping.OnCall)
                        {
                            str += dfs.FormDate(ag.AccountStartDate);
                        }
                        else
                        {
                            str += dfs.FormString("");
                        }
                        break;
                    default:
                        // Reserve fields and any other field without its own case are written
                        // blank.
                        str += dfs.FormString("");
                        break;
                }
            }
            // One output line per account grouping.
            wr.WriteLine(str);
            PayrollTransactionDetails ptd = new PayrollTransactionDetails();
            ptd.AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id);
            ptd.EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id);
            ptd.OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id);
            // For type 45 rows this holds the Frånvarotid formatting even when the file field
            // itself was written blank.
            ptd.Amount = accountTime;
            ptd.Unit = ag.AccountCode.Unit;
            ptd.WageType = ag.AccountCode.Code;
            ptd.From = ag.AccountStartDate;
            ptd.To = ag.AccountLastDate;
            return ptd;
        }

        /// <summary>
        /// Writes nothing to wr; it only extends the schema list, filling any missing days with
        /// zero hours. Example: IntervalStart is 1 March and the first call has Start 3 March, so 1
        /// and 2 March are added with zero time and then 3 March with AmountTS; a following call
        /// for 6 March first adds 4 and 5 March at zero.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            // add to schema list
            // The files can only handle 16 schemav values in a single record so we saves up a max of 16 days for each record
            // so it is possible that we have to write several Schemaposter of Sifferkod 09

            SvLonSchemaItem item = null;
            DateTime dateMin = DateTime.MinValue;

            // The empty-list check depends on PutSchemaEndSchemaRecord clearing the list, so each
            // membership's padding starts again from IntervalStart.
            if ((schema.Count == 0) && (Options.UserSelection.IntervalStart < Start.Date)) // no schema so far?
            {
                dateMin = Options.UserSelection.IntervalStart;
                while (dateMin < Start.Date)                            // need to fill schemav with 0 number
                {
                    item = new SvLonSchemaItem(dateMin, new TimeSpan(0));
                    schema.Add(item);
                    dateMin = dateMin.AddDays(1);
                }
            }
            else
            {
                // Later calls pad only from the day after the last entry, so no calendar day
                // between entries is left out.
                if ((schema.Count > 0) && (schema[schema.Count - 1].date.AddDays(1) < Start.Date))  // schema OK but gap to preceding element?
                {
                    // need to fill schemav with 0 numbers
                    dateMin = schema[schema.Count - 1].date.AddDays(1);
                    while (dateMin < Start.Date)
                    {
                        item = new SvLonSchemaItem(dateMin, new TimeSpan(0));
                        schema.Add(item);
                        dateMin = dateMin.AddDays(1);
                    }
                }
            }
            // Start keeps its time of day here, while the padding compares and steps by whole
            // days.
            item = new SvLonSchemaItem(Start, AmountTS);
            schema.Add(item);
        }

        /// <summary>
        /// Splits the collected days into type 43 rows of at most 16 days each. Example: 20 days
        /// give one row for days 1 to 16 and a second row for days 17 to 20.
        /// </summary>
        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            // transform the schema list to schemaposter
            // The files can only handle 16 schemav values in a single record so we saves up a max of 16 days for each record
            // so it is possible that we have to write several Schemaposter of Sifferkod 09

            int ctr = 0;
            int i = 0;
            int startIndex = 0;
            string dayCodes = "";
            string outputRow = "";
            SvLonSchemaItem current = null;

            // The current culture's decimal separator, removed below together with commas and
            // dots.
            string culture = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            while (i < schema.Count)
            {
                current = schema[i];
                if (ctr == 0)
                {
                    startIndex = i;
                }
                // Each day becomes four digits of hours and hundredths: 7.5 hours formats as
                // "07.50" and becomes "0750", so 16 days fill 64 characters. Duration() turns
                // negative amounts positive.
                dayCodes += String.Format("{0:00.00}", Math.Round(current.amount.Duration().TotalHours, 2)).Replace(culture, "").Replace(",", "").Replace(".","");
                ctr++;
                i++;
                // A row is written when 16 days are collected or the list runs out, so the last
                // row may hold fewer days.
                if ((ctr >= 16) || (i >= schema.Count))
                {
                    foreach (DataField dfs in flds43)
                    {
                        switch (dfs.Name)
                        {
                            case "Företagsnummer":
                                if (r.Employment.EmploymentNumber.ToString().Length > 0)
                                {
                                    if (r.Employment.EmploymentNumber.ToString().Length > 4)
                                    {
                                        outputRow += dfs.FormString(r.Employment.EmploymentNumber.ToString().Substring(0, 4));
                                    }
                                    else
                                    {
                                        outputRow += dfs.FormString(r.Employment.EmploymentNumber);
                                    }
                                }
                                else
                                {
                                    outputRow += dfs.FormString("0");
                                }
                                break;
                            case "Transaktionstyp":
                                outputRow += dfs.FormString("43");
                                break;
                            case "Årets slutsiffror":
                                if (String.IsNullOrEmpty(Options.UserSelection.year))
                                {
                                    outputRow += dfs.FormString("00");
                                }
                                else
                                {
                                    outputRow += dfs.FormString(String.Format("{0}", Options.UserSelection.year));
                                }
                                break;
                            case "Period":
                                if (String.IsNullOrEmpty(Options.UserSelection.period))
                                {
                                    outputRow += dfs.FormString("00");
                                }
                                else
                                {
                                    outputRow += dfs.FormString(String.Format("{0}", Options.UserSelection.period));
                                }
                                break;
                            case "Anställningsnummer":
                                outputRow += dfs.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                                break;
                            case "Begynnelsedatum":
                                // The start and end dates cover just this chunk, from startIndex
                                // up to the last day added.
                                outputRow += dfs.FormDate(schema[startIndex].date);
                                break;
                            case "Slutdatum":
                                outputRow += dfs.FormDate(schema[i - 1].date);
                                break;
                            case "Dagkodsfält":
                                outputRow += dfs.FormString(dayCodes);
                                break;
                            case "Utfärdare":
                                outputRow += dfs.FormString("webTime");
                                break;
                            case "Utfärdardatum":
                                outputRow += dfs.FormDate(runTime);
                                break;
                            case "Utfärdartid":
                                outputRow += dfs.FormTime(runTime);
                                break;
                            default:
                                outputRow += dfs.FormString("");
                                break;
                        }
                    }
                    wr.WriteLine(outputRow);
                    // The counters are reset so the next chunk starts a new row.
                    ctr = 0;
                    dayCodes = "";
                    outputRow = "";
                }
            }
            if (ctr > 0)
            {
                wr.WriteLine();
            }
            // Emptying the list lets the next membership start its schedule from IntervalStart
            // again.
            schema.Clear();
        }
        
        /// <summary>
        /// Check payrollcode
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
        {
            // Fails codes longer than three characters, e.g. "1234"; a passing code returns an
            // empty message.
            bool pass = true;
            if (ac.Code.Length > 3)
            {
                pass = false;
                mess = String.Format("Account code ({0}) is longer than the maximum of 3 characters!", ac.Code);
            }
            else
            {
                mess = "";
            }
            return pass;
        }

        /// <summary>
        /// represents the top OU 
        /// </summary>
        Identifier[] IPayrollSystem. OUId
        {
            get
            {
                // The explicit interface member forwards to the base class property of the same
                // name.
                return OUId;
            }
        }
        /// <summary>
        /// Contains the OU list tot top OU
        /// </summary>
        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get
            {
                // Forwards to the base class list in the same way.
                return OrganizationalUnitList;
            }
        }
    }
}
