/*
 * Exports time data from the Lanvo To system to the Norwegian Hogia payroll format as fixed-width
 * text lines, and stores a compressed XML snapshot of the settings used for each run.
 * NorskHogiaPayrollServiceControl registers the component, builds the editors and, for each
 * payroll configuration, creates a NorskHogiaPayrollService wired to locally looked-up services.
 * The service reads its NorskHogiaPayrollOptions when it is constructed and falls back to the
 * defaults if they cannot be read. PayrollAction first checks the transaction type, then stores
 * the parameters and then calls MakePayrollFiles. PutPayrollRecord and EndPayroll override
 * PayrollBase hooks that write one record line per employee account grouping and the closing line.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml.Schema;

using LanvoTo;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;

using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Transformations;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.NorskHogia
{
    public class NorskHogiaPayroll {
        public NorskHogiaPayroll() { }

    }

    // -------------------------------------------------------------------------
    public class PayrollParameters {
        /// <summary>
        /// Filled by StoreParameters from the service configuration and its options, then
        /// serialized, so that each run leaves a record of the settings it used.
        /// </summary>
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public NorskHogiaPayrollOptions Options;
    }
    // -------------------------------------------------------------------------
    public class NorskHogiaPayrollService : PayrollBase, IPayrollSystem
    {
        // field, Length, type  |........|........|........|..
        // ========================================================
        const string fldlist214005 = "Anställningsnummer;12;L; "+
                                     "|Löneartsnummer;3;R;0"+
                                     "|Resultatenhet;20;R; "+
                                     "|Projekt;20;R; "+
                                     "|Anmärkning;6;R; "+
                                     "|Antal;10;D;0;"+
                                     "|A-pris;10;R;0"+
                                     "|Belopp;17;R;0"+
                                     "|Fr o m datum;8;DN;0"+
                                     "|T o m datum;8;DN;0";

        /// <summary>
        /// Filled from fldlist214005 in the constructor. Each entry in that list is a name, a
        /// width, a type code and a default, and entries are separated by "|". PutPayrollRecord
        /// writes the fields in this list order.
        /// </summary>
        private List<DataField> flds_214005 = new List<DataField>();
        /// <summary>
        /// Set from the options on each PayrollAction. It is written as the first characters of
        /// every record line.
        /// </summary>
        public string transtyp = "";


        private IResourceMembershipService resourceMembershipService;
        private IAccountGroupService accountGroupService;
        

        /// <summary>
        /// Rebuilt from HogiaOptions on every PayrollAction and passed to MakePayrollFiles.
        /// </summary>
        private PayrollBaseOptions Options;

        /// <summary>
        /// Looked up only through TransType, which returns "Unknown transaction" for any account
        /// type that has no entry.
        /// </summary>
        private Dictionary<StandardAccountType, string> standardAccountType2TransType;

        NorskHogiaPayrollOptions HogiaOptions;

        private List<DataField> flds;
        /// <summary>
        /// Whole days between the interval start and end, because TimeSpan.Days drops any fraction.
        /// An end 30 days and 12 hours after the start gives 30.
        /// </summary>
        private int AntalDagar;

        /// <summary>
        /// Static, so all instances share it. It is first set when the type loads and is reset at
        /// the start of each PayrollAction.
        /// </summary>
        private static DateTime runTime = DateTime.Now;

        /// <summary>
        /// Formatted once per instance from runTime at construction, so a later reset of runTime
        /// does not change it. Hour 9, minute 5, second 3 become "09:05:03".
        /// </summary>
        private string runDateTime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                                                   runTime.Year, runTime.Month, runTime.Day, runTime.Hour, runTime.Minute, runTime.Second);

        public NorskHogiaPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
            : base(configuration)
        {

            Information("Löneöverföring initierad för " + configuration.Name);

            InitializeStandardAccountType2TransType();

            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            // A field list that cannot be parsed makes the constructor throw, so no service exists
            // without a valid record layout.
            if (!DataField.LoadDataFields(fldlist214005, ref flds_214005))
                throw new Exception("Invalid field-list in payroll for payroll and travel information");
            
            try
            {
                // payrollBaseConfig is assigned only when deserialization succeeds. On failure the
                // default options replace HogiaOptions, but payrollBaseConfig is left untouched.
                HogiaOptions = DeSerialize<NorskHogiaPayrollOptions>(configuration.Options);
                payrollBaseConfig = HogiaOptions.Config;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}",
                                  ex.Message, configuration.Name);
                Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values",
                                  configuration.Name);

                HogiaOptions = NorskHogiaPayrollOptions.Default;


                Error(ex.Message);
            }

            // Runs after the try/catch, so the selection comes from either the stored options or
            // the defaults.
            payrollBaseSelection = HogiaOptions.UserSelection;

            AntalDagar = (HogiaOptions.UserSelection.IntervalEnd - HogiaOptions.UserSelection.IntervalStart).Days;

        }

        void InitializeStandardAccountType2TransType()
        {
            standardAccountType2TransType = new Dictionary<StandardAccountType, string>();
            standardAccountType2TransType.Add(StandardAccountType.GivenTime_214005, "3");
            standardAccountType2TransType.Add(StandardAccountType.WorkTime_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.WorkTime, "1");
            standardAccountType2TransType.Add(StandardAccountType.OverTime_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.BalanceTime_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.Working_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.Salary_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.TotalTime_214005, "1");
            standardAccountType2TransType.Add(StandardAccountType.AverageTime_214005, "1");
        }

        /// <summary>
        /// Maps a standard account type to its transaction code through the dictionary filled in
        /// InitializeStandardAccountType2TransType.
        /// </summary>
        string TransType(StandardAccountType standardAccountType)
        {
            string transType = string.Empty;

            if (standardAccountType2TransType.TryGetValue(standardAccountType, out transType))
                return transType;
            else
                return "Unknown transaction";
        }

        private void StoreParameters(ViewPeriod salaryPeriod, DateTime at)
        {
            // The file name is built from the salary period, the "Parameters" tag and the run
            // time. Calling this with the same runTime as MakePayrollFiles ties the snapshot to
            // that run.
            string fileName = CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);

            PayrollParameters p = new PayrollParameters();
            p.AccountCodes = this.configuration.AccountCodes;
            p.Id = this.configuration.Id;
            p.Name = this.configuration.Name;
            p.Type = this.configuration.Type;
            p.Options = HogiaOptions;

            PayrollBase.Serialize<PayrollParameters>(p, fileName);
        }

        // ---------------------------------------------------------------------
        public ViewPeriod SalaryPeriod
        {
            get
            {
                // Returns a new ViewPeriod on every access, taken from the interval in the current
                // user selection.
                return new ViewPeriod(HogiaOptions.UserSelection.IntervalStart,
                                      HogiaOptions.UserSelection.IntervalEnd);
            }
        }

        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // Resets the shared timestamp so that the parameter file and the payroll files created
            // below carry the same run time.
            runTime = DateTime.Now;
            // Memberships are fetched before the transaction type is checked, so this call is also
            // made for runs that are rejected below.
            ResourceMembership[] resourceMemberships = resourceMembershipService.GetResourceMembershipsWithInclude(
                OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);

            string status = "";

            transtyp = HogiaOptions.TransactionType.TransactionType;

            try
            {
                // Copies the Hogia options into the generic base options. An exception here is
                // logged and its message is returned as the run status.
                Options = new PayrollBaseOptions();
                Options.Config = HogiaOptions.Config;
                Options.dummyId = HogiaOptions.dummyId;
                Options.InstanceName = HogiaOptions.InstanceName;
                Options.UserSelection = HogiaOptions.UserSelection;
            }
            catch (Exception e)
            {
                Error(e.Message);
                return e.Message;
            }

            Information(string.Format("Startar lönekörning för {0}", configuration.Name));

            // "214005" is the only accepted type. Any other value is logged, the run is aborted
            // before any file is written, and the Swedish error text is returned as the status.
            if (transtyp.Equals("214005"))
                flds = flds_214005;
            else
            {
                status = string.Format("Felaktig transaktionkod '{0}', support saknas!",transtyp);
                Error(status);
                Information(string.Format("Avbryter lönekörning för {0}", configuration.Name));
                return status;
            }
            
            // The parameters are stored before the payroll files, so the snapshot exists even if
            // file creation fails.
            StoreParameters(salaryPeriod, runTime);
            // No contracts are passed, and the status string from the base class becomes the
            // result of the action.
            status = MakePayrollFiles(resourceMemberships, 
                salaryPeriod, runTime, 
                resourceMembershipService, 
                PayrollSchemaPlacement.OHP, Options, (Contract[])null);

            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return status;
        }

        protected override PayrollTransactionDetails PutPayrollRecord(System.IO.StreamWriter wr,
            PayrollAccountGroupingSums ag,
            ResourceMembership r)
        {
            // Holds the formatted Antal text so that the same string is written to the file and
            // reported as Amount.
            string value = "";
            string line = transtyp;

            // Each field appends its fixed-width text in list order. Fields with no data source
            // (Resultatenhet, Projekt, Anmärkning, A-pris, Belopp) are formed from an empty
            // string.
            foreach (DataField fld in flds_214005)
            {
                switch (fld.Name)
                {
                    case "Anställningsnummer": line += fld.FormString(r.Employment.Employee.EmployeeNumber.ToString()); break;
                    case "Löneartsnummer": line += fld.FormString(ag.AccountCode.Code); break;
                    // Assigns the formatted time to value and appends it in the same expression.
                    case "Antal": line += value = fld.FormAccountTime(ag); break;
                    case "Fr o m datum": line += fld.FormDate(ag.AccountStartDate); break;
                    case "T o m datum": line += fld.FormDate(ag.AccountLastDate); break;
                    default: line += fld.FormString(""); break;
                }
            }
            wr.WriteLine(line);

            // Reports the written line as transaction details with internal identifiers and the
            // grouping's date range.
            return new PayrollTransactionDetails
            {
                AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier(),
                EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier(),
                OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier(),
                Amount = value,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate
            };
        }

        //======================================================
        protected override void EndPayroll(StreamWriter wr)
        {
             // Closing line written after all records.
             wr.WriteLine("999999");
        }


        //--------------------------------------------
        #region IPayrollSystem Members


        Identifier[] IPayrollSystem.OUId
        {
            // Explicit interface member that forwards to the base class property.
            get { return this.OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            // Explicit interface member that forwards to the base class list.
            get { return this.OrganizationalUnitList; }
        }

        #endregion
    }


    // -------------------------------------------------------------------------
    public class NorskHogiaPayrollOptions
    {
        // Hogia specifika parametrar
        public int? dummyId;
        /// <summary>
        /// Copied into PayrollBaseOptions.InstanceName on each run. The default is "Parameters".
        /// </summary>
        public string InstanceName;
        public PayrollBaseSelection UserSelection;
        public PayrollBaseConfig Config;
        /// <summary>
        /// Its TransactionType string decides whether PayrollAction accepts the run.
        /// </summary>
        public NorskHogiaTransaction TransactionType;

        /// <summary>
        /// Builds a new instance on every access, so callers can change it freely. dummyId is left
        /// null.
        /// </summary>
        public static NorskHogiaPayrollOptions Default
        {
            get
            {
                return new NorskHogiaPayrollOptions()
                {
                    InstanceName = "Parameters",
                    Config = PayrollBaseConfig.Default,
                    UserSelection = PayrollBaseSelection.Default,
                    TransactionType = NorskHogiaTransaction.Default

                };
            }
        }
    }

    // -------------------------------------------------------------------------
    public class NorskHogiaTransaction
    {
        public string TransactionType;
        public static NorskHogiaTransaction Default
        {
            get
            {
                return new NorskHogiaTransaction()
                {
                    TransactionType = "214005"
                };
            }
        }

        /// <summary>
        /// The transaction types the service writes (the editor's tool tip lists them).
        /// </summary>
        public static string ValidTypesString
        {
            // Returns the default type because "214005" is the only one that PayrollAction
            // accepts.
            get { return Default.TransactionType; }
        }
    }

    // -------------------------------------------------------------------------
    public class NorskHogiaPayrollServiceControl : PayrollBaseControl {
        /// <summary>
        /// Registration URI of this control, also reported by GetIdentifier.
        /// </summary>
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/NorskHogia";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        /// <summary>
        /// This and resourceUri are used by CreatePayrollSystem to look up the local services that
        /// the payroll service needs.
        /// </summary>
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public NorskHogiaPayrollServiceControl()
            : base(serviceUri) {
            this.UriEditor = "LanvoTo.zalnebex.se/Payroll/NorskHogia/Editor";
            this.Menu = "Lönesystem/Norsk Hogia";
            this.MenuTextId = "Text_Editor_Helper_Menu_NorskHogia";

            // Binds the base control's PayrollAction as the custom action of this component.
            this.customAction = new CustomAction(PayrollAction);
        }

        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask) {
            base.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Swedish texts are yielded before the base resources. The iterator is lazy, so
            // nothing runs until it is enumerated.
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = NorskHogiaPayrollTxt.ResourceManager
            };

            foreach (var resource in base.GetLanguageResources())
                yield return resource;
        }


        public override void start() {
            base.start();
        }

        public override void stop(bool forced) {
            base.stop(forced);
        }

        public override PayrollSystemTypeIdentifier GetIdentifier() {
            PayrollSystemTypeIdentifier psti = new PayrollSystemTypeIdentifier();

            psti.Name = "NorskHogia Lön";
            psti.Uri = serviceUri;
            // The reported version comes from the assembly that contains this control.
            psti.Version = this.GetType().Assembly.GetName().Version.ToString();

            return psti;
        }


        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            // A new service is created for each configuration. PayrollTransactionService is set by
            // the object initializer after the constructor has run, so the constructor cannot use
            // it.
            return new NorskHogiaPayrollService(
                    configuration,
                    getLocalComponent<IResourceMembershipService>(resourceUri),
                    getLocalComponent<IAccountGroupService>(accountGroupUri))
            {
                PayrollTransactionService
                    = getLocalComponent<IPayrollTransactionService>(
                    "LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
            };
        }


        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm,
                                                                            Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask,
                                                                            SimpleClientEditor simpleClientUserSelectionEditor,
                                                                            SimpleClientEditor configEditor)
        {
            SimpleClientEditor simpleClientEditorAdmin;

            // The editor lives under the editor URI with "/parameters" added and wraps the
            // user-selection and config editors that are passed in.
            simpleClientEditorAdmin = NorskHogiaPayrollEditor.Creator(UriEditor + "/parameters",
                                                                                               simpleClientUserSelectionEditor,
                                                                                               configEditor);
            simpleClientEditorAdmin.DefaultTextDomain = NorskHogiaPayrollTxt.ResourceManager.BaseName;

            // The interface is stored in clientInterfaceBaseConfiguration, registered for
            // localization and then set up before it is returned.
            AddLocalizedClientInterface(
            clientInterfaceBaseConfiguration = new SimpleClientInterface(master, simpleClientEditorAdmin)
                                                   );
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);

            return clientInterfaceBaseConfiguration;
        }
    }

}
