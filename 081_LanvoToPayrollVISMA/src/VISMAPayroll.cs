/*
 * Exports time data as an XML salary file. A service built from a stored payroll-system
 * configuration writes the file through the overrides below, and a control component registers
 * that service, its editors and its language resources. PayrollAction loads resource memberships
 * for the chosen ids and period, saves a compressed snapshot of the settings, and then passes the
 * memberships to the base MakePayrollFiles. The overrides share one StreamWriter, and their
 * elements only nest correctly when they are called in this order: the header, then for each
 * employee a begin record, the schedule records, the time records and an end record, then the
 * footer.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;
using System.IO;
using LanvoTo.WebTime.Bocif;
using System.Reflection;
using LanvoTo.Items.Rubberband;
using LanvoTo.FileExport.Formatting;

namespace LanvoTo.Payroll.VISMA
{
    //Simple class as a storage for payroll parameters at payroll (saved at payroll time).
    public class PayrollParameters
    {
        /// <summary>
        /// StoreParameters fills these fields from the configuration and the decoded options and
        /// serializes them, so each run leaves a copy of the settings it used.
        /// </summary>
        public WebTime.Bocif.Identifier[] Id;
        public string Name;
        public string Type;
        public WebTime.Bocif.PayrollAccountCode[] AccountCodes;
        public VISMAPayrollOptions Options;
    }

    public class VISMAPayroll
    {
        public VISMAPayroll() { }
    }

    public class VISMAPayrollService : PayrollBase, IPayrollSystem 
    {
        /// <summary>
        /// PayrollAction uses this to load memberships and also passes it on to MakePayrollFiles.
        /// </summary>
        private WebTime.Bocif.IResourceMembershipService resourceMembershipService = null;

        /// <summary>
        /// Set only when the options cannot be read in the current format and are read in the older
        /// base format instead.
        /// </summary>
        private PayrollBaseOptions OptionsOld;
        private VISMAPayrollOptions Options;

        /// <summary>
        /// Holds the value written into each TimeCode's AbsenceType attribute: "0" for absence and
        /// "1" for the other mapped standard account types.
        /// </summary>
        private Dictionary<StandardAccountType, string> standardAccountType2TransType;

        public VISMAPayrollService(WebTime.Bocif.PayrollSystem configuration, WebTime.Bocif.IResourceMembershipService resourceMembershipService) : base(configuration) 
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;

            InitializeStandardAccountType2TransType();

            try
            {
                // The options are decoded in up to three steps: the current format, then the older
                // base format converted to the current one, and finally the built-in defaults.
                // Options is therefore never left unset when the constructor ends.
                Options = DeSerialize<VISMAPayrollOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                Warning(string.Format("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name));
                try
                {
                    // An older configuration holds no company name or organisation number, so the
                    // converted selection gets empty strings for both.
                    OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);
                    Options = new VISMAPayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    //Next row included for backwards compability, in case a old version is installed in parallell
                    Options.UserSelection = new VISMAPayrollSelection("", "", OptionsOld.UserSelection);
                }
                catch (Exception e2)
                {
                    Information(string.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", e2.Message, configuration.Name));
                    // This is reached only when both formats fail to decode, so a corrupt
                    // configuration still yields a working service with default settings.
                    Options = VISMAPayrollOptions.Default;
                }
            }

            // These copies give the base class the same config and selection that the header and
            // employee records read from Options.
            payrollBaseConfig = Options.Config;
            payrollBaseSelection = Options.UserSelection;
        }


        private void InitializeStandardAccountType2TransType()
        {
            standardAccountType2TransType = new Dictionary<StandardAccountType, string>();

            // Absence is the only type mapped to "0". Any type missing from this table is handled
            // by TransType.
            standardAccountType2TransType.Add(StandardAccountType.Absence, "0");
            standardAccountType2TransType.Add(StandardAccountType.DayCompensation, "1");
            standardAccountType2TransType.Add(StandardAccountType.DayCompensationAfter, "1");
            standardAccountType2TransType.Add(StandardAccountType.DayCompensationBefore, "1");
            standardAccountType2TransType.Add(StandardAccountType.EveningCompensation, "1");
            standardAccountType2TransType.Add(StandardAccountType.NightCompensation, "1");
            standardAccountType2TransType.Add(StandardAccountType.OverTime, "1");
            standardAccountType2TransType.Add(StandardAccountType.Pay, "1");
            standardAccountType2TransType.Add(StandardAccountType.TelephoneFee, "1");

        }

        /// <summary>
        /// A type that is not in the map returns the literal text "Unknown transaction", and that
        /// text is written as the TimeCode's AbsenceType.
        /// </summary>
        private string TransType(StandardAccountType standardAccountType)
        {
            string res = string.Empty;
            if (standardAccountType2TransType.TryGetValue(standardAccountType, out res))
                return res;
            else
                return "Unknown transaction";
        }

        #region IPayrollSystem Members

        /// <summary>
        /// Built from the user selection's start and end, not from the period passed to
        /// PayrollAction.
        /// </summary>
        public WebTime.Bocif.ViewPeriod SalaryPeriod
        {
           get
            {
                return new WebTime.Bocif.ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
            }
        }
        public string PayrollAction(WebTime.Bocif.Identifier[] ids, WebTime.Bocif.ViewPeriod salaryPeriod)
        {
            // The same timestamp is given to both StoreParameters and MakePayrollFiles, so the
            // parameter file and the payroll files carry the same time.
            DateTime at = System.DateTime.Now;
            // Memberships are loaded for the requested ids and period before any file is written.
            WebTime.Bocif.ResourceMembership[] resourceMemberShips = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids,salaryPeriod,requestInclude);

            string res = "";
            Information(String.Format("Startar lönekörning för {0}", configuration.Name));

            //Change to new options class
            PayrollBaseOptions opts;
            // Copies the current options into the base options type that MakePayrollFiles expects.
            // If the copy throws, the message is logged and returned as the result, and no files
            // are written.
            try
            {
                opts = new PayrollBaseOptions();
                opts.Config = Options.Config;
                opts.dummyId = Options.dummyId;
                opts.InstanceName = Options.InstanceName;
                opts.UserSelection = Options.UserSelection;
            }
            catch (Exception e)
            {
                Error(e.Message);
                return (e.Message);
            }
            // The snapshot is written before the payroll files, so it exists even if the export
            // fails later.
            StoreParameters(salaryPeriod, at);


            // The return value of MakePayrollFiles becomes the result of the whole action.
            res = MakePayrollFiles(resourceMemberShips, salaryPeriod, at, resourceMembershipService, PayrollSchemaPlacement.Beginning, opts);

            Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
            return res;
        }

        private void StoreParameters(WebTime.Bocif.ViewPeriod saleryperiod, DateTime at)
        {
            // The file name is built from the period, the fixed base name "Parameters", the
            // ".xml.gz" extension and the run timestamp.
            var filename = CreateFileNameWithDir(saleryperiod, "Parameters", ".xml.gz", at);
            PayrollParameters pp = new PayrollParameters();
            pp.AccountCodes = configuration.AccountCodes;
            pp.Id = configuration.Id;
            pp.Name = configuration.Name;
            pp.Type = configuration.Type;
            pp.Options = Options;
            Serialize<PayrollParameters>(pp, filename);
        }

        /// <summary>
        /// Writes the document header and the TimeCodes list, with empty Projects and ResultUnits
        /// sections, and then opens SalaryDataEmployee. Its ToDate is IntervalEnd minus one day
        /// because the interval end is exclusive, so an end on the first of a month is written as
        /// the last day of the month before. EndPayroll closes this element.
        /// </summary>
        protected override void InitialPayroll(StreamWriter wr)
        {
            // hämta config info
            WebTime.Bocif.PayrollSystem pc = GetPayrollSystem();

            // hämta vad idag är
            DateTime d = System.DateTime.Now;

            // skriv första raden
            wr.WriteLine("<?xml version='1.0' encoding='ISO-8859-1'?>");
            // The Created date is the current date. The company name is escaped for XML because it
            // is user text inside a quoted attribute.
            wr.WriteLine("<SalaryData ProgramName='WebTime' Version='2.0  2005-07-06' ExportVersion='1.2' Created='{0:yyyy}-{0:MM}-{0:dd}' Type='SalaryData' Language='Swedish' CompanyName='{1}' OrgNo='{2}' Imported='0' >",
                d, System.Security.SecurityElement.Escape(Options.UserSelection.foretag), Options.UserSelection.orgnr);

            wr.WriteLine("  <TimeCodes>");
            foreach (WebTime.Bocif.PayrollAccountCode ac in pc.AccountCodes)
            {
                // Only codes whose active flag is both specified and true are listed. A code with
                // no flag set is left out.
                if (ac.IsActiveSpecified && ac.IsActive)
                {
                    //<TimeCode Code='380' TimeCodeName='Föräldraledighet' AbsenceType='0' ConversationFactorTime='' Active='1'/>
                    string transType = TransType(ac.Account.StandardType);
                    // The code's description is escaped because it goes inside a single-quoted
                    // attribute.
                    wr.WriteLine("    <TimeCode Code='{0}' TimeCodeName='{1}' AbsenceType='{2}' ConversationFactorTime='' Active='1'/>",
                        ac.Code, System.Security.SecurityElement.Escape(ac.Description), transType);
                }
            }
            wr.WriteLine("  </TimeCodes>");
            wr.WriteLine("  <Projects>");
            wr.WriteLine("  </Projects>");
            wr.WriteLine("  <ResultUnits>");
            wr.WriteLine("  </ResultUnits>");
            // sörje för rätt slut datum
            wr.WriteLine("  <SalaryDataEmployee FromDate='{0:yyyy}-{0:MM}-{0:dd}' ToDate='{1:yyyy}-{1:MM}-{1:dd}'>",
                Options.UserSelection.IntervalStart,Options.UserSelection.IntervalEnd.AddDays(-1));
        }

        /// <summary>
        /// Opens an Employee element that contains only the employee number and the same
        /// exclusive-end period as the header. The name fields and the hourly wage are written
        /// empty or zero.
        /// </summary>
        protected override void PutPayrollBeginResourceRecord(StreamWriter wr, WebTime.Bocif.Workday wd, WebTime.Bocif.ResourceMembership r)
        {
            wr.WriteLine("    <Employee EmploymentNo='{0}' Signature='' FirstName='' Name='' PersonalNo='' HourlyWage='0' FromDate='{1:yyyy}-{1:MM}-{1:dd}' ToDate='{2:yyyy}-{2:MM}-{2:dd}'>",
                r.Employment.Employee.EmployeeNumber.ToString(), Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd.AddDays(-1)); // allt ska med
        }

        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, WebTime.Bocif.ResourceMembership r)
        {
            string amount = "";
            // When AccountValue is negative, a minus sign is put in front of the formatted hours.
            // Both branches format the value the same way.
            if (ag.AccountValue.IsNeg)
            {
                DataField df = new DataField("SumOfHours", 0, "R", ' ', ".");

                amount = "-" + df.FormAccountTime(ag);
            }
            else
            {
                DataField df = new DataField("SumOfHours", 0, "R", ' ', ".");

                amount = df.FormAccountTime(ag);
            }
            // amount is already a string here, so the result of DataField.FormAccountTime is what
            // appears in SumOfHours.
            wr.WriteLine("        <Time DateOfReport='{0:yyyy}-{0:MM}-{0:dd}' TimeCode='{1}' SumOfHours='{2:0.00}' TimeStart='' TimeEnd='' ProjectCode='' ResultUnitCode=''/>",
                ag.AccountStartDate,ag.AccountCode.Code,amount);

            // Returns the details of the written line, including the same amount text, so the base
            // class can record the transaction.
            PayrollTransactionDetails ptd = new PayrollTransactionDetails();
            ptd.AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier();
            ptd.EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier();
            ptd.OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier();
            ptd.Amount = amount;
            ptd.Unit = ag.AccountCode.Unit;
            ptd.WageType = ag.AccountCode.Code;
            ptd.From = ag.AccountStartDate;
            ptd.To = ag.AccountLastDate;
            return ptd;
         }

        /// <summary>
        /// Closes the Times element that PutSchemaEndSchemaRecord opened. It then writes empty
        /// adjustment and outlay sections and a fixed balance line before closing Employee.
        /// </summary>
        protected override void PutPayrollEndResourceRecord(StreamWriter wr, WebTime.Bocif.ResourceMembership r)
        {
            wr.WriteLine("      </Times>");
            wr.WriteLine("      <TimeAdjustments>");
            wr.WriteLine("      </TimeAdjustments>");
            wr.WriteLine("      <TimeBalances>");
            wr.WriteLine("      <TimeBalance TimeCode='##SumComp##' PeriodRegHours='' ConvPeriodRegHours='0.00' AccRegHours='' ConvAccRegHours='0.00'/>");
            wr.WriteLine("      </TimeBalances>");
            wr.WriteLine("      <RegOutlays>");
            wr.WriteLine("      </RegOutlays>");
            wr.WriteLine("    </Employee>");
        }

        /// <summary>
        /// Each time line stands alone inside Times, so no wrapper is written around a single
        /// account code.
        /// </summary>
        protected override void PutPayrollBeginTimeRecord(StreamWriter wr, WebTime.Bocif.PayrollAccountCode payrollAccountCode, WebTime.Bocif.ResourceMembership r)
        { }

        protected override void PutPayrollEndTimeRecord(StreamWriter wr, WebTime.Bocif.ResourceMembership r)
        { }

        /// <summary>
        /// Closes the two elements that InitialPayroll left open.
        /// </summary>
        protected override void EndPayroll(StreamWriter wr)
        {
            wr.WriteLine("  </SalaryDataEmployee>");
            wr.WriteLine("</SalaryData>");
        }

        /// <summary>
        /// Opens the schedule section for one employee. Its matching close is in
        /// PutSchemaEndSchemaRecord.
        /// </summary>
        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, WebTime.Bocif.Workday wd, WebTime.Bocif.ResourceMembership r)
        {
            wr.WriteLine("      <NormalWorkingTimes>");
        }

        /// <summary>
        /// Writes one schedule row for each interval, dated by the interval's start day.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, WebTime.Bocif.ResourceMembership r)
        {
           string sDate = string.Format("{0:yyyy}-{0:MM}-{0:dd}",Start);

            // Duration() makes the span positive and the hours are rounded to two decimals. The
            // comma is then replaced so that cultures using a decimal comma still write a dot. For
            // example, 7 h 30 min becomes "7.50", and a span of -1 h 30 min also becomes "1.50".
            string sAmount = string.Format("{0:0.00}",Math.Round(AmountTS.Duration().TotalHours,2)).Replace(",",".");

            wr.WriteLine("        <NormalWorkingTime DateOfReport='{0}' NormalWorkingHours='{1}' FlexTimeHours='' />", sDate, sAmount);
        }

        /// <summary>
        /// Closes the schedule and opens Times for the time records that follow. This is why the
        /// schedule has to be written before any PutPayrollRecord for the same employee.
        /// </summary>
        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, WebTime.Bocif.ResourceMembership r)
        {
            wr.WriteLine("      </NormalWorkingTimes>");
            wr.WriteLine("      <Times>");
        }

        protected override bool PayrollVerifyAccountCode(WebTime.Bocif.PayrollAccountCode ac, out string mess)
        {
            bool ok = true;
            // Codes longer than ten characters fail, and a code of exactly ten passes. On success
            // mess is set to an empty string.
            if (ac.Code.Length > 10)
            {
                ok = false;
                mess = string.Format("Account code ({0}) is longer than the maximum of 10 characters!", ac.Code);
            }
            else
                mess = "";
            return ok;
        }

        /// <summary>
        /// These explicit interface members return the base class's OUId and
        /// OrganizationalUnitList.
        /// </summary>
        WebTime.Bocif.Identifier[] IPayrollSystem.OUId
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
        #endregion IPayrollSystem Members
    }

    public class VISMAPayrollOptions
    {
        public int? dummyId;
        public string InstanceName;
        public VISMAPayrollSelection UserSelection;
        public PayrollBaseConfig Config;

        /// <summary>
        /// Each read builds a new object, so callers can change the result without affecting later
        /// defaults.
        /// </summary>
        static public VISMAPayrollOptions Default
        {
            get
            {
                VISMAPayrollOptions _default = new VISMAPayrollOptions();
                // "Parameters" is the default instance name.
                _default.InstanceName = "Parameters";
                _default.Config = PayrollBaseConfig.Default;
                _default.UserSelection = VISMAPayrollSelection.Default;
                return _default;
            }
        }
    }

    /// <summary>
    /// Adds the organisation number and the company name, which InitialPayroll writes into the
    /// SalaryData header.
    /// </summary>
    public class VISMAPayrollSelection : PayrollBaseSelection
    {
        public string orgnr;
        public string foretag;

        public VISMAPayrollSelection()
        {

        }

        /// <summary>
        /// Chains to the public constructor with the base default selection. Default uses it to get
        /// empty company fields.
        /// </summary>
        private VISMAPayrollSelection(string orgnr, string foretag)
            : this(orgnr, foretag, PayrollBaseSelection.Default)
        {

        }

        /// <summary>
        /// The base constructor receives baseSelection, which is how a selection in the older
        /// format is carried over in the service constructor.
        /// </summary>
        public VISMAPayrollSelection(string orgnr, string foretag, PayrollBaseSelection baseSelection)
            : base(baseSelection)
        {
            this.orgnr = orgnr;
            this.foretag = foretag;
        }


        /// <summary>
        /// new hides the base Default, so reading it through this type gives the derived selection
        /// with empty strings.
        /// </summary>
        static public new VISMAPayrollSelection Default
        {
            get
            {
                VISMAPayrollSelection _default = new VISMAPayrollSelection("", "");
                return _default;
            }
        }

    }

    /// <summary>
    /// Registers the payroll type with the component host and creates service instances and editor
    /// interfaces for it.
    /// </summary>
    public class VISMAPayrollServiceControl : PayrollBaseControl
    {
        const string serviceUri = "LanvoTo.zalnebex.se/Payroll/VISMA";
        const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        
        public VISMAPayrollServiceControl() : base(serviceUri)
        {
            UriEditor = serviceUri + "/Editor";
            Menu = "Lönesystem/VISMA";
            MenuTextId = "Text_Editor_Helper_Menu_VISMA";

            // The editor's custom action runs the base PayrollAction.
            customAction = PayrollAction;
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// The sv-SE resources are yielded first, ahead of those from the base class.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = VISMA.VISMAPayrollTxt.ResourceManager
            };
            foreach (var val in base.GetLanguageResources())
                yield return val;

        }
        public override void start()
        {
            base.start();
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        /// <summary>
        /// The version reported is the version of the assembly that contains this control.
        /// </summary>
        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            return new PayrollSystemTypeIdentifier()
            {
                Name = "VISMA Lön",
                Uri = serviceUri,
                Version = this.GetType().Assembly.GetName().Version.ToString()
            };
        }

        public override IPayrollSystem CreatePayrollSystem(WebTime.Bocif.PayrollSystem configuration)
        {
            // Each service gets the membership service found at resourceUri, and its
            // PayrollTransactionService is set from a second local component.
            return new VISMAPayrollService(configuration, this.getLocalComponent<IResourceMembershipService>(resourceUri))
            {
                PayrollTransactionService = this.getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
            };
        }

        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)
        {

            SimpleClientEditor payrollEditor = VISMAPayrollEditor.Creator($"{UriEditor}/parameters", simpleClientUserSelectionEditor, configEditor);
            payrollEditor.DefaultTextDomain = VISMAPayrollTxt.ResourceManager.BaseName;

            // The new interface is stored in the base field clientInterfaceBaseConfiguration,
            // registered as localized and set up before it is returned.
            AddLocalizedClientInterface(clientInterfaceBaseConfiguration = new SimpleClientInterface(master, payrollEditor));
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
            return clientInterfaceBaseConfiguration;
        }

        /// <summary>
        /// Builds the selection editor and gives it this payroll type's text domain, so its labels
        /// come from the same resources.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            VISMAPayrollSelectionEditor configEditor = new VISMAPayrollSelectionEditor();

            SimpleClientEditor res = configEditor.Create(uri, customAction, organizationalUnitListEditor);
            res.DefaultTextDomain = VISMAPayrollTxt.ResourceManager.BaseName;
            return res;
        }

    }
}
