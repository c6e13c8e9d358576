/*
 * Turns resource memberships for a salary period into a three-part export: schedule type
 * definitions, one schedule line per employee per day, and wage transaction lines. The inherited
 * run calls the Put overrides, which format lines from the field lists parsed in the constructor
 * and buffer them in three string lists instead of writing to the stream. EndPayroll then writes
 * the types, the schedule lines and the transactions, in that order, and clears the buffers.
 * Schedule types are shared across employees and matched on start time of day, end time of day and
 * amount, so each distinct combination is defined once per run. PayrollAction resets the type list
 * and the schedule dictionary before each run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.SoftOne
{
    /// <summary>
    /// One schedule type definition: its id and the times it was first seen with. date is copied
    /// from StartTime, but matching in GetSchemaTypeId uses only the time-of-day parts and the
    /// amount.
    /// </summary>
    public class SoftOneSchemaType
    {
        public string typeId;
        public DateTime date;
        public DateTime startTime;
        public DateTime endTime;
        public TimeSpan amount;

        public SoftOneSchemaType(string TypeId, DateTime StartTime, DateTime EndTime, TimeSpan Amount)
        {
            typeId = TypeId;
            date = StartTime;
            startTime = StartTime;
            endTime = EndTime;
            amount = Amount;
        }

    }

    /// <summary>
    /// One day in an employee's buffered schedule; days without a recorded interval use
    /// DateTime.MinValue for start and end and a zero amount.
    /// </summary>
    public class SoftOneSchemaItem
    {
        public DateTime date;
        public DateTime startTime;
        public DateTime endTime;
        public TimeSpan amount;

        public SoftOneSchemaItem(DateTime date, DateTime start, DateTime end, TimeSpan a)
        {
            this.date = date;
            this.startTime = start;
            this.endTime = end;
            this.amount = a;
        }
    }

    public class SoftOnePayrollService : PayrollBase, IPayrollSystem 
    {
        private IResourceMembershipService resourceMembershipService; 
        private IAccountGroupService accountGroupService;
        /// <summary>
        /// Deserialized from the configuration in the constructor, or PayrollBaseOptions.Default
        /// when that throws; its UserSelection interval bounds the schedule padding and
        /// SalaryPeriod.
        /// </summary>
        private PayrollBaseOptions Options;

        /// <summary>
        /// Each entry's name selects a case in DefineSchemaType, and entries are processed in list
        /// order, so the order here is the column order of a type definition line.
        /// </summary>
        private const string fldlistSchemaType =
            "Identifierare;1;R;|" +
             "Dagkod;10;R;|" +
             "StartTid;5;T;.|" +
             "SlutTid;5;T;.|" +
             "ArbTid;5;T;.";
        /// <summary>
        /// Processed in order by FormatSchemaTrans, so Anstnr, Dagkod, Identifierare and Datum
        /// appear in that column order on each schedule line.
        /// </summary>
        private const string fldlistSchematrans =
            "Anstnr;10;R;|" +
            "Dagkod;10;R;|" +
            "Identifierare;1;R;|" +
            "Datum;10;D;-";
        /// <summary>
        /// Only Anstnr, Löneart, Antal, FromDate and TomDate get values in PutPayrollRecord;
        /// Omfattning adds nothing, and every other entry falls to the default case.
        /// </summary>
        private const string fldlistLonTrans =
            "Anstnr;10;R;|" +
            "Avdkod;0;R;|" +
            "Löneart;0;R;|" +
            "Antal;0;D;;.|" +
            "FromDate;8;D;|" +
            "TomDate;8;D;|" +
            "KalendDgr;0;|" +
            "ArbDgr;0;|" +
            "Pris;0;R;|" +
            "Kontering;0;R;|" +
            "BehRegel;0;R;|" +
            "Omfattning;0;D;";

        public SoftOnePayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService) :
            base(configuration)
        {
            this.Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            try
            {
                // A missing or malformed options text must not stop construction, so any exception
                // falls back to the defaults below.
                Options = this.DeSerialize<PayrollBaseOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name);
                Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                Options = PayrollBaseOptions.Default;
            }

            // Parsing runs after the field initializers, so the lists already exist when passed by
            // ref; a false result aborts construction with an exception.
            if (!DataField.LoadDataFields(fldlistSchemaType, ref flds_SchType))
                throw new Exception("Invalid field-list in payroll for schematypedefinition");
            if (!DataField.LoadDataFields(fldlistSchematrans, ref flds_SchTrans))
                throw new Exception("Invalid field-list in payroll for schematransaction");
            if (!DataField.LoadDataFields(fldlistLonTrans, ref this.flds_LonTrans))
                throw new Exception("Invalid field-list in payroll for transaction");

        }

        /// <summary>
        /// Snapshots the configuration's identity and account codes together with the effective
        /// Options, so a run's settings can be read back later; the name comes from
        /// CreateFileNameWithDir with the period, a Parameters tag, the .xml.gz suffix and the
        /// given time.
        /// </summary>
        private void StoreParameters(ViewPeriod salaryPeriod, DateTime at)
        {
            string fileName = CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);
            PayrollParameters p = new PayrollParameters
            {
                AccountCodes = this.configuration.AccountCodes,
                Id = this.configuration.Id,
                Name = this.configuration.Name,
                Type = this.configuration.Type,
                Options = this.Options
            };

            Serialize(p, fileName);
        }


        private List<DataField> flds_SchType = new List<DataField>();
        private List<DataField> flds_SchTrans = new List<DataField>();
        private List<DataField> flds_LonTrans = new List<DataField>();
        /// <summary>
        /// Output buffers filled by the Put methods and FormatSchemaTrans and emptied by
        /// EndPayroll, which writes them in this order.
        /// </summary>
        private List<string> schemaTypeList = new List<string>();
        private List<string> schemaTransList = new List<string>();
        private List<string> transList = new List<string>();
        /// <summary>
        /// Created fresh by PayrollAction; a type's position in this list is its id, so ids restart
        /// at "0" each run.
        /// </summary>
        private List<SoftOneSchemaType> schemaTypes;
        /// <summary>
        /// Keyed by membership; each list holds that employee's days in the order they were added,
        /// and gap filling continues from the last entry's date.
        /// </summary>
        private Dictionary<ResourceMembership, List<SoftOneSchemaItem>> schemas;

        public ViewPeriod SalaryPeriod
        {
            get
            {
                // A new period is built on every read from the options interval.
                return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
            }
        }

        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // Taken once and passed to MakePayrollFiles, so the whole run shares one timestamp.
            DateTime generateTime = System.DateTime.Now;
   
            ResourceMembership[] rs = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);

            string files = "";
            this.Information(String.Format("Startar lönekörning för {0}", this.configuration.Name));
            // Reset before the run so no schedule types or employee days carry over from an
            // earlier call; EndPayroll clears schemas but not schemaTypes.
            schemaTypes = new List<SoftOneSchemaType>();
            schemas = new Dictionary<ResourceMembership, List<SoftOneSchemaItem>>();

            files = this.MakePayrollFiles(rs, salaryPeriod, generateTime, resourceMembershipService, PayrollSchemaPlacement.SchemaAtStart, Options, null);
              

            this.Information(String.Format("Avslutar lönekörning för {0}", this.configuration.Name));

            return files;
        }
 

        /// <summary>
        /// Builds one wage transaction line for an account grouping and buffers it in transList;
        /// nothing is written to wr here. The returned details carry internal ids and the same
        /// amount text that was placed in the line.
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string amount = "";
            string lonTransLine = string.Empty;
            foreach (DataField field in this.flds_LonTrans)
            {
                switch (field.Name)
                {
                    case "Anstnr":
                        // TrimStart with an empty array removes leading white space, so a padded
                        // employee number starts at its first character.
                        lonTransLine += field.FormString(r.Employment.Employee.EmployeeNumber).TrimStart(new char[0]) + ",";
                        break;
                    case "Löneart":
                        lonTransLine += field.FormString(ag.AccountCode.Code) + ",";
                        break;
                    case "Antal":
                        // Day-based codes are formatted with a separately built field instead of
                        // the configured Antal entry. In both branches amount keeps the text with
                        // its trailing comma, and it stays empty if the list has no Antal entry.
                        if (ag.AccountCode.Unit == PayrollAccountCodeUnit.Day)
                        {
                            DataField newField = new DataField("amount", 0, "R", ' ', ".");
                            lonTransLine += (amount = newField.FormAccountTime(ag) + ",");
                        }
                        else
                        {
                            lonTransLine += (amount = field.FormAccountTime(ag).TrimStart(new char[0]) + ",");
                        }
                        break;
                    case "FromDate":
                        lonTransLine += field.FormDate(ag.AccountStartDate) + ",";
                        break;
                    case "TomDate":
                        lonTransLine += field.FormDate(ag.AccountLastDate) + ",";
                        break;
                    // Listed in the field list but contributes nothing, not even a separator.
                    case "Omfattning":
                        break;
                    default:
                        // Fields with no value of their own still add the output of FormString for
                        // a comma, so their position in the line follows the field list.
                        lonTransLine += field.FormString(",");
                        break;
                }
            }
            transList.Add(lonTransLine);
            
            PayrollTransactionDetails obj = new PayrollTransactionDetails();
            obj.AccountId = LanvoTo.Transformations.IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id);
            obj.EmployeeId = LanvoTo.Transformations.IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id);
            obj.OrganizationalUnitId = LanvoTo.Transformations.IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id);
            // Gets the exact text appended for Antal, trailing comma included.
            obj.Amount = amount;
            obj.Unit = ag.AccountCode.Unit;
            obj.WageType = ag.AccountCode.Code;
            obj.From = ag.AccountStartDate;
            obj.To = ag.AccountLastDate;
            return obj;
        }

        /// <summary>
        /// Writes the buffers so that every schedule type definition comes before the schedule
        /// lines that reference it, and those come before the wage lines; each buffer and the
        /// schedule dictionary are cleared afterwards.
        /// </summary>
        protected override void EndPayroll(StreamWriter wr)
        {
            foreach (string s in schemaTypeList)
            {
                wr.WriteLine(s);
            }

            schemaTypeList.Clear();

            foreach (string s in schemaTransList)
            {
                wr.WriteLine(s);
            }

            schemaTransList.Clear();

            foreach (string s in transList)
            {
                wr.WriteLine(s);
            }

            transList.Clear();

            // schemaTypes is not cleared here, so a type already defined earlier in the same run
            // is matched again and not written a second time.
            schemas.Clear();

        }

        /// <summary>
        /// Records one worked interval for an employee and emits schedule lines for it. Days
        /// between the employee's last buffered day and Start get zero-time lines first, so the day
        /// sequence has no holes; e.g. last day D and Start on D+3 adds empty lines for D+1 and D+2
        /// before the interval line.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            // find start schema for employee
            SoftOneSchemaItem si = null;
            DateTime dt = DateTime.MinValue;

            List<SoftOneSchemaItem> itemList = new List<SoftOneSchemaItem>();
            if (schemas.TryGetValue(r, out itemList))
            {
                // The day after the last one must be strictly before Start's date; a second
                // interval on the same day or on the next day adds no filler and is simply
                // appended.
                if (itemList.Count > 0 && itemList[itemList.Count - 1].date.AddDays(1) < Start.Date)
                {
                    dt = itemList[itemList.Count - 1].date.AddDays(1);
                    while (dt.Date < Start.Date)
                    {
                        si = new SoftOneSchemaItem(dt, DateTime.MinValue, DateTime.MinValue, new TimeSpan(0));
                        itemList.Add(si);
                        dt = dt.AddDays(1);
                        FormatSchemaTrans(si.date, si.startTime, si.endTime, si.amount, r);
                    }

                }

                si = new SoftOneSchemaItem(Start, Start, End, AmountTS);
                FormatSchemaTrans(si.date, si.startTime, si.endTime, si.amount, r);
                itemList.Add(si);
                return;
            }

            // first time - empty list
            List<SoftOneSchemaItem> newList = new List<SoftOneSchemaItem>();
            // For an employee's first interval, filler lines start at the options interval start;
            // e.g. IntervalStart on day 1 and Start on day 3 gives empty lines for days 1 and 2.
            if (Options.UserSelection.IntervalStart < Start.Date)
            {
                dt = Options.UserSelection.IntervalStart;
                while (dt.Date < Start.Date)
                {
                    si = new SoftOneSchemaItem(dt, DateTime.MinValue, DateTime.MinValue, new TimeSpan(0));
                    dt = dt.AddDays(1);
                    FormatSchemaTrans(si.date, si.startTime, si.endTime, si.amount, r);
                    newList.Add(si);
                }
            }

            si = new SoftOneSchemaItem(Start, Start, End, AmountTS);
            FormatSchemaTrans(si.date, si.startTime, si.endTime, si.amount, r);
            newList.Add(si);
            // Only this branch adds the key; later intervals for the same membership go through
            // the branch above.
            schemas.Add(r, newList);
        }

        /// <summary>
        /// Pads an employee's schedule from the day after the last buffered day up to, but not
        /// including, IntervalEnd; e.g. last day D and IntervalEnd D+4 adds empty lines for D+1 to
        /// D+3.
        /// </summary>
        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            // pad schemas with dates within intervall but withour record (no stamping)
            SoftOneSchemaItem si = null;
            DateTime dt = DateTime.MinValue;

            List<SoftOneSchemaItem> itemList = new List<SoftOneSchemaItem>();
            if (schemas.TryGetValue(r, out itemList))
            {
                // The fill only runs when the day after the last recorded one is still inside the
                // interval. An employee with no recorded intervals is not in the dictionary and
                // gets no lines.
                if (itemList.Count > 0 && itemList[itemList.Count - 1].date.AddDays(1) < Options.UserSelection.IntervalEnd)
                {
                    dt = itemList[itemList.Count - 1].date.AddDays(1);
                    while (dt < Options.UserSelection.IntervalEnd)
                    {
                        si = new SoftOneSchemaItem(dt, DateTime.MinValue, DateTime.MinValue, new TimeSpan(0));
                        itemList.Add(si);

                        dt = dt.AddDays(1);
                        FormatSchemaTrans(si.date, si.startTime, si.endTime, si.amount, r);
                    }
                }
            }
        }

        /// <summary>
        /// Formats one schedule line for a day and buffers it in schemaTransList. The day code is
        /// resolved through GetSchemaTypeId, which may define a new type as a side effect, so a
        /// type line is buffered no later than the first schedule line that uses it.
        /// </summary>
        protected void FormatSchemaTrans(DateTime Date, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            string schemaTransLine = string.Empty;
            foreach (DataField field in this.flds_SchTrans)
            {
                switch (field.Name)
                {
                    case "Anstnr":
                        schemaTransLine += field.FormString(r.Employment.Employee.EmployeeNumber).TrimStart(new char[0]) + ",";
                        break;
                    case "Dagkod":
                        string id = GetSchemaTypeId(Start, End, AmountTS);
                        schemaTransLine += field.FormString(id).Trim() + ",";
                        break;
                    case "Identifierare":
                        schemaTransLine += "@,";
                        break;
                    case "Datum":
                        // Datum adds no trailing comma, so with the current field list the line
                        // ends without a separator.
                        schemaTransLine += field.FormDate(Date);
                        break;
                }
            }

            schemaTransList.Add(schemaTransLine);
        }

        /// <summary>
        /// Linear search for a type with the same start and end time of day and the same amount.
        /// Dates are ignored, so the same shift on different days shares one id, and all empty
        /// filler days map to the single type with MinValue times and zero amount.
        /// </summary>
        private string GetSchemaTypeId(DateTime start, DateTime end, TimeSpan amount)
        {
            foreach (SoftOneSchemaType st in schemaTypes)
            {
                if (st.startTime.TimeOfDay == start.TimeOfDay && st.endTime.TimeOfDay == end.TimeOfDay &&
                    st.amount == amount)
                {
                    return st.typeId;
                }
            }

            // not found in definition - add it
            return DefineSchemaType(start, end, amount);
        }
        /// <summary>
        /// The new id is the list count before adding, so ids run "0", "1", "2" in order of first
        /// appearance; e.g. if the first day met is an empty filler day, the empty type becomes
        /// "0".
        /// </summary>
        private string DefineSchemaType(DateTime start, DateTime end, TimeSpan amount)
        {
            // definition needs to be added to the export file before the transactions using it
            string schemaTypeLine = string.Empty;
            string newId = String.Format("{0}", schemaTypes.Count.ToString());
            SoftOneSchemaType newSchemaType = new SoftOneSchemaType(newId, start, end, amount);
            schemaTypes.Add(newSchemaType);

            foreach (DataField field in this.flds_SchType)
            {
            string s = string.Empty;
                switch (field.Name)
                {
                    case "Identifierare":
                        schemaTypeLine += "@,";
                        break;
                    case "Dagkod":
                        s =  field.FormString(newId).Trim();
                        schemaTypeLine +=  s + ",";
                        break;
                    case "StartTid":
                        s = field.FormTime(start);
                        // Only one leading '0' character is removed from each formatted value; a
                        // value not starting with '0' is kept as is.
                        if (s.StartsWith("0"))
                        { s = s.Substring(1); } 
                        schemaTypeLine +=  s + ",";
                        break;
                    case "SlutTid":
                        s = field.FormTime(end);
                        if (s.StartsWith("0"))
                        { s = s.Substring(1); }
                        schemaTypeLine += s + ",";
                        break;
                    case "ArbTid":
                        s = field.FormTime(amount);
                        if (s.StartsWith("0"))
                        { s = s.Substring(1); }
                        // ArbTid adds no trailing comma, so the definition line ends without a
                        // separator.
                        schemaTypeLine += s;
                        break;
                }
            }
            schemaTypeList.Add(schemaTypeLine);

            return newId;
        }

        /// <summary>
        /// Two independent checks: a code longer than 10 characters, and a grouping that is set but
        /// is neither PerDay nor PerPeriod. Either one makes the result false. When both fail, mess
        /// holds only the grouping message because it is assigned last. An unset grouping passes.
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
        {
            bool ok = true;
            mess = "";

            if (ac.Code.Length > 10)
            {
                ok = false;
                mess = string.Format("Löneart ({0}) är längre än maximalt 10 tecken.", ac.Code);
            }

            if (ac.GroupingSpecified)
            {
                if (ac.Grouping != PayrollAccountCodeGrouping.PerDay &&
                    ac.Grouping != PayrollAccountCodeGrouping.PerPeriod)
                {
                    ok = false;
                    mess = string.Format("Välj gruppering per dag för löneart: {0}", ac.Code);
                }
            }

            return ok;
        }


        #region IPayrollSystem Members

        /// <summary>
        /// The explicit interface members forward to the inherited OUId and OrganizationalUnitList.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get { return this.OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get { return this.OrganizationalUnitList; }
        }
        #endregion
    }
}
