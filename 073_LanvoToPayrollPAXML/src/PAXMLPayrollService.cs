/*
 * Builds a paxml XML payroll export from account sums and schedule data. PayrollAction loads
 * resource memberships and passes them to the inherited MakePayrollFiles, and the overridden hooks
 * below build the document. InitialPayroll writes the declaration and header and puts an opening
 * tag in each of three line buffers. PutPayrollRecord and the schema hooks append to those
 * buffers. EndPayroll writes the buffers out and closes the root, so it must come last. Options
 * are parsed once in the constructor and feed SalaryPeriod, StoreParameters and each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.PAXML
{
    public class PAXMLPayrollService : PayrollBase, IPayrollSystem
    {
        IResourceMembershipService resourceMembershipService;
        IAccountGroupService accountGroupService;
        /// <summary>
        /// Buffered lines of the schematransaktioner section, filled by the schema hooks and
        /// written out only in EndPayroll, after the time and wage sections.
        /// </summary>
        List<string> listSchemaSection = new List<string>();
        /// <summary>
        /// Buffered tidtrans lines; the first entry is the opening section tag, so a count above 2
        /// after the closing tag is added means at least one record.
        /// </summary>
        List<string> tidTransar = new List<string>();
        /// <summary>
        /// Buffered lonetrans lines, kept like tidTransar with an opening tag first.
        /// </summary>
        List<string> loneTransar = new List<string>();

        /// <summary>
        /// Parsed from the configuration in the constructor, or PayrollBaseOptions.Default if
        /// parsing throws.
        /// </summary>
        PayrollBaseOptions Options;

        public PAXMLPayrollService(PayrollSystem configuration, 
               IResourceMembershipService resourceMembershipService,
               IAccountGroupService accountGroupService)
            : base(configuration)
        {
            this.Information("Löneöverföring initierad för " + configuration.Name);

            InitializeStandardAccountType2TransType();

            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            // A failed deserialization does not stop construction: the error is written to the
            // console and default options are used instead.
            try
            {
                Options = DeSerialize<PayrollBaseOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name);
                Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                Options = PayrollBaseOptions.Default;
            }
        }

        /// <summary>
        /// Maps standard account types to transaction type codes; a type that is not added falls
        /// through to the fallback text in TransType.
        /// </summary>
        private Dictionary<StandardAccountType, string> standardAccountType2TransType;

        void InitializeStandardAccountType2TransType()
        {
            standardAccountType2TransType = new Dictionary<StandardAccountType, string>();

            // Flextime alone maps to "3"; the other eight listed types all share "1".
            standardAccountType2TransType.Add(StandardAccountType.Flextime, "3"); //Flextidsersättning

            standardAccountType2TransType.Add(StandardAccountType.WorkHours, "1"); //Ordinarie tid
            standardAccountType2TransType.Add(StandardAccountType.Overtime, "1"); //Ordinarie timmar som ska övergå till övertid
            standardAccountType2TransType.Add(StandardAccountType.OvertimeWork, "1"); //Ordinarie timmar ökad med övertid
            standardAccountType2TransType.Add(StandardAccountType.NightWork, "1"); //Ordinarie timmar ökad med nattövertid
            standardAccountType2TransType.Add(StandardAccountType.WorkDays, "1"); //Ordinarie tid
            standardAccountType2TransType.Add(StandardAccountType.ContractOnCall, "1"); //Ordinarie tid
            standardAccountType2TransType.Add(StandardAccountType.WorkHoursOutside, "1"); //Ordinarie tid
            standardAccountType2TransType.Add(StandardAccountType.WorkDaysOutside, "1"); //Ordinarie tid
        }

        /// <summary>
        /// An unmapped type returns the literal "Unknown transaction" rather than an empty string
        /// or an exception.
        /// </summary>
        string TransType(StandardAccountType standardAccountType)
        {
            string ret = string.Empty;

            if (standardAccountType2TransType.TryGetValue(standardAccountType, out ret))
                return ret;

            return "Unknown transaction";
        }

        /// <summary>
        /// Shared formatters for the date and time halves of timestamps; their outputs are joined
        /// with a literal T wherever a full timestamp is written.
        /// </summary>
        DataField dateFld = new DataField("Date", 10, "D", '-');
        DataField timeFld = new DataField("Time", 8, "T", ':');

        /// <summary>
        /// Copies the configuration's account codes, id, name and type plus the current Options
        /// into a PayrollParameters and serializes it to a file name built from the period, the
        /// label Parameters, the .xml.gz suffix and the timestamp.
        /// </summary>
        void StoreParameters(ViewPeriod salaryPeriod, DateTime at)
        {
            string fName = CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);

            PayrollParameters ppSrc = new PayrollParameters
            {
                AccountCodes = configuration.AccountCodes,
                Id = configuration.Id,
                Name = configuration.Name,
                Type = configuration.Type,

                Options = Options
            };

            Serialize<PayrollParameters>(ppSrc, fName);
        }

        /// <summary>
        /// A new ViewPeriod is built on each read from the user-selected interval, so later changes
        /// to Options.UserSelection show up on the next read.
        /// </summary>
        public ViewPeriod SalaryPeriod
        {
            get 
            {
                return new ViewPeriod(Options.UserSelection.IntervalStart,
                                      Options.UserSelection.IntervalEnd);
            }
        }

        /// <summary>
        /// Fetches memberships for the ids over the period in the default organization, then asks
        /// MakePayrollFiles for detailed schema placement on every record and returns the label it
        /// gives back.
        /// </summary>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // Taken once so the whole run is passed a single timestamp.
            DateTime now = DateTime.Now;

            ResourceMembership[] rmArr = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default,
                                                                                                     ids,
                                                                                                     salaryPeriod,
                                                                                                     requestInclude);
            string lbl = "";
            Information(string.Format("Startar lönekörning för {0}", configuration.Name));
            lbl = MakePayrollFiles(rmArr, salaryPeriod, now, resourceMembershipService, PayrollSchemaPlacement.DetailedOnEveryRecord, Options);

            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return lbl;

        }

        /// <summary>
        /// Writes the declaration, root element and header straight to the stream; the transaction
        /// sections are only buffered here and reach the stream in EndPayroll.
        /// </summary>
        protected override void InitialPayroll(StreamWriter wr)
        {
            GetPayrollSystem();

            wr.WriteLine("<?xml version='1.0' encoding='ISO-8859-1'?>");
            wr.WriteLine("<paxml xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:noNamespaceSchemaLocation='http://www.paxml.se/1.0/paxml.xsd'>");

            // Header section
            wr.WriteLine("  <header>");
            wr.WriteLine("    <format/>");
            wr.WriteLine("    <version>'1.0'</version>");
            // The datum value joins the separately formatted date and time parts with T.
            wr.WriteLine("    <datum>" + dateFld.FormDate(DateTime.Now) + "T" + timeFld.FormTime(DateTime.Now) + "</datum>");
            wr.WriteLine("    <programnamn>'webTime'</programnamn>");
            wr.WriteLine("  </header>");

            // Clearing keeps lines from an earlier run out of this document; the schema buffer is
            // instead cleared at the end of EndPayroll.
            tidTransar.Clear();
            loneTransar.Clear();
            tidTransar.Add("  <tidtransaktioner>");
            loneTransar.Add("  <lonetransaktioner>");
            listSchemaSection.Add("  <schematransaktioner>");
        }

        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            DataField f = new DataField("Amount", 0, "R", ' ', ".");
            string am = string.Format("{0:0.00}", f.FormAccountTime(ag));
            // Make sure the amounts will have 2 decimals


            if (ag.AccountCode.Code.StartsWith("#")) // Lönetransaktioner
            { 
                // Leading zeros are trimmed from the employee number, so 00042 becomes
                // anstid='42'.
                loneTransar.Add("    <lonetrans anstid='" + r.Employment.Employee.EmployeeNumber.TrimStart('0') + "'>");
                loneTransar.Add("      <lonart>" + ag.AccountCode.Code.Substring(1) + "</lonart>");
                loneTransar.Add("      <datumfrom>" + dateFld.FormDate(ag.AccountStartDate) + "T" + timeFld.FormTime(ag.AccountStartDate) + "</datumfrom>");
                loneTransar.Add("      <datumtom>" + dateFld.FormDate(ag.AccountLastDate) + "T" + timeFld.FormTime(ag.AccountLastDate) + "</datumtom>");
                loneTransar.Add("      <antal>" + am + "</antal>");
                loneTransar.Add("    </lonetrans>");
            }else
            {
                tidTransar.Add("    <tidtrans anstid='" + r.Employment.Employee.EmployeeNumber.TrimStart('0') + "'>");
                tidTransar.Add("      <tidkod>" + ag.AccountCode.Code + "</tidkod>");
                // Percentage codes carry a from/to span with the value as omfattning; other units
                // get only the start date and the value as timmar.
                if (ag.AccountCode.Unit == PayrollAccountCodeUnit.Percentage)
                {
                    tidTransar.Add("      <datumfrom>" + dateFld.FormDate(ag.AccountStartDate) + "T" + timeFld.FormTime(ag.AccountStartDate) + "</datumfrom>");
                    tidTransar.Add("      <datumtom>" + dateFld.FormDate(ag.AccountLastDate) + "T" + timeFld.FormTime(ag.AccountLastDate) + "</datumtom>");
                    tidTransar.Add("      <omfattning>" + am + "</omfattning>");
                }
                else
                {
                    tidTransar.Add("      <datum>" + dateFld.FormDate(ag.AccountStartDate) + "</datum>");
                    tidTransar.Add("      <timmar>" + am + "</timmar>");
                }
                tidTransar.Add("    </tidtrans>");

            }

            // The details reuse the formatted string am, so the recorded amount matches the
            // exported text, and WageType keeps the code including any leading #.
            PayrollTransactionDetails ptd = new PayrollTransactionDetails();

            ptd.AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier();
            ptd.EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier();
            ptd.OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier();
            ptd.Amount = am;
            ptd.Unit = ag.AccountCode.Unit;
            ptd.WageType = ag.AccountCode.Code;
            ptd.From = ag.AccountStartDate;
            ptd.To = ag.AccountLastDate;
            return ptd;
        }

        /// <summary>
        /// Sections are written in a fixed order: tidtransaktioner, lonetransaktioner,
        /// schematransaktioner, then the root end tag.
        /// </summary>
        protected override void EndPayroll(StreamWriter wr)
        {
            tidTransar.Add("  </tidtransaktioner>");
            loneTransar.Add("  </lonetransaktioner>");
            // A count of 2 means only the opening and closing tags, so an empty time or wage
            // section is left out entirely, while the schema section is written even when empty.
            if (tidTransar.Count > 2)
                foreach (string s in tidTransar)
                    wr.WriteLine(s);
            if (loneTransar.Count > 2)
                foreach (string s in loneTransar)
                    wr.WriteLine(s);

            // Clearing after writing lets a later run on this instance start with empty buffers.
            tidTransar.Clear();
            loneTransar.Clear();

            listSchemaSection.Add("  </schematransaktioner>");

            foreach (string s in listSchemaSection)
                wr.WriteLine(s);

            listSchemaSection.Clear();

            wr.WriteLine("</paxml>");
        }

        /// <summary>
        /// Opens one schema element per employee. PutSchemaEndSchemaRecord closes it, so calls must
        /// come in begin, intervals, end order for the output to nest properly.
        /// </summary>
        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
              listSchemaSection.Add("    <schema anstid='" + r.Employment.Employee.EmployeeNumber.TrimStart('0') + "'>");

        }

        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {

            // Hours are rounded to two decimals and a comma becomes a dot, so 7.5 hours formatted
            // as 7,5 under a comma-decimal culture is still written as timmar='7.5'. Only the
            // start date is written.
            listSchemaSection.Add("      <dag datum='" + dateFld.FormDate(Start) 
                                                     + "' timmar='" + Math.Round(AmountTS.TotalHours, 2).ToString().Replace(",", ".") + "'/>");
        }

        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            listSchemaSection.Add("    </schema>");
        }

        /// <summary>
        /// Fails codes longer than 10 characters. For #-codes it also requires digits after the #
        /// and rejects the Percentage unit, since PutPayrollRecord gives only time codes an
        /// omfattning element.
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
        {
            bool ok = true;
            mess = "";
            // The length includes the #, so #123456789 (10 characters) passes and #1234567890
            // fails.
            if (ac.Code.Length > 10)
            {
                ok = false;
                mess = string.Format("Account code ({0}) is longer than the maximum of 10 characters!",
                    ac.Code);
            }
            else if (ac.Code.StartsWith("#"))
            {
                if (!DataField.IsNumeric(ac.Code.Substring(1)))
                {
                    ok = false;
                    mess = string.Format("Account code ({0}) must be numeric after '#'",
                        ac.Code);
                }

                // This check runs after the numeric one and overwrites its message, so a
                // non-numeric #-code with the Percentage unit reports only the percentage error.
                if (ac.Unit == PayrollAccountCodeUnit.Percentage) 
                {
                    ok = false;
                    mess = string.Format("Lönetransaktion ({0}) kan inte anges i procent. Använd PAXML Tidkod istället.",
                        ac.Code);
                }

            }
            return ok;
        }

        /// <summary>
        /// The explicit interface members pass through the inherited OUId and
        /// OrganizationalUnitList.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get
            {
                return OUId;
            }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get
            {
                return OrganizationalUnitList;
            }
        }
    }
}
