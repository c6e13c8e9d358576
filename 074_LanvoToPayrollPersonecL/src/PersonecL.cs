/*
 * Exports payroll transactions and per-day schedule amounts as fixed-width text lines, and hooks
 * the export into the host component framework together with an options editor. The service reads
 * its options when it is built, trying the extended options type first, then the base options,
 * then defaults. It also parses the two field layouts that every written line follows.
 * PayrollAction fetches resource memberships for the period and runs the payroll pass and then the
 * schedule pass, sharing one timestamp and one options copy. The schedule overrides share the
 * schemaTransar dictionary: a begin call clears it, interval calls add one line per day, and the
 * end call fills the missing days and writes them in date order. The control class creates
 * services from configurations, and the editor class describes how stored options are shown,
 * defaulted and upgraded.
 */
using Zalnebex.LanvoTo.Component;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using System.IO;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.PersonecL
{
    //***************************************** Payroll Parameters *************************
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public PayrollBaseOptions Options;
    }

    //***************************************** Payroll Service *************************
    public class PersonecLPayrollService : PayrollBase, IPayrollSystem
    {

        /// <summary>
        /// Layout of every transaction line. Fields are separated by '|' and each field's parts by
        /// ';', starting with the name PutPayrollRecord switches on and the field's character
        /// width. Names with no case there, such as Tim, Belopp, ArbDgr and Filler, still pass
        /// through FormString with an empty value, so each column keeps its place in the line.
        /// </summary>
        private const string transDescr =
             "Foretag;5;L; |" +
             "AnstNr;12;L; |" +
             "Art;5;L; |" +
             "From;10;D;-;|" +
             "Tom;10;D;-;|" +
             "Tim;9;L;0|" +
             "Proc;5;R;0|" +
             "Belopp;14;L;0|" +
             "ArbDgr;7;L;0|" +
             "KalDgr;7;L;0|" +
             "Antal;14;R;0|" +
             "Apris;9;L;0|" +
             "Filler;212;R;";

        /// <summary>
        /// Layout of every schedule line. Foretag, AnstNr and Date take 5 + 12 + 10 = 27
        /// characters, which is why PutSchemaIntervalRecord reads a stored amount from offset 27.
        /// The Amount column is not produced through its descriptor: FormatSchemaTransaction writes
        /// it directly as four HHMM digits.
        /// </summary>
        private const string schDescr =
            "Foretag;5;L; |" +
            "AnstNr;12;L; |" +
            "Date;10;D;-;|" +
            "Amount;4;R;0|" +
            "Filler;1;R;";

        /// <summary>
        /// Supplies the memberships that PayrollAction exports and is passed on to both file
        /// passes.
        /// </summary>
        private IResourceMembershipService resourceMembershipService;
        private IAccountGroupService accountGroupService;

        /// <summary>
        /// Set only when the extended options fail to deserialize and the base options are read
        /// instead; otherwise it stays null.
        /// </summary>
        PayrollBaseOptions OptionsOld;
        /// <summary>
        /// Active options for this service: UserSelection.company fills the Foretag column of every
        /// line, and the interval bounds define SalaryPeriod.
        /// </summary>
        PersonecLPayrollOptions Options;

        /// <summary>
        /// Filled once in the constructor from transDescr and schDescr. Each line is built by
        /// appending fields in list order, so this order is the column order of the output.
        /// </summary>
        System.Collections.Generic.List<DataField> fldsTrans = new System.Collections.Generic.List<DataField>();
        System.Collections.Generic.List<DataField> fldsSch = new System.Collections.Generic.List<DataField>();

        public PersonecLPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            // Options are read in three steps: the extended type, then the base type wrapped in
            // the extended one, then built-in defaults. Only the first failure is logged as a
            // warning.
            try
            {
                Options = DeSerialize<PersonecLPayrollOptions>(configuration.Options);
            }
            catch (Exception ex)
            {
                Warning(string.Format("Exception DeSerialize Options for {1} payroll system: {0}", ex.Message, configuration.Name));
                try
                {
                    OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);
                    Options = new PersonecLPayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    // The wrapped selection gets an empty unit and company, so lines built from
                    // these options format Foretag from an empty string.
                    Options.UserSelection = new PersonecLPayrollSelection("", "", OptionsOld.UserSelection);
                }
                catch (Exception ex2)
                {
                    Information(string.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", ex2.Message, configuration.Name));
                    Options = PersonecLPayrollOptions.Default;
                }
            }

            // Hands the resolved config and selection to the base-class fields before any file
            // pass can run.
            payrollBaseConfig = Options.Config;
            payrollBaseSelection = Options.UserSelection;

            // A descriptor that does not parse stops construction with an exception, so no service
            // is ever left without its field layouts.
            if (!DataField.LoadDataFields(transDescr, ref fldsTrans))
                throw new Exception("Invalid field list for transactions.");

            if (!DataField.LoadDataFields(schDescr, ref fldsSch))
                throw new Exception("Invalid field list for schema transactions.");
        }

        #region LanvoTo.Payroll.PersonecL.IPayrollSystem Members

        public ViewPeriod SalaryPeriod
        {
            // Built anew on each read from the current selection. PutSchemaEndSchemaRecord uses it
            // to decide which days get a line.
            get { return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd); }
        }


        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // Read once so the payroll pass and the schedule pass receive the same timestamp.
            DateTime now = DateTime.Now;
            ResourceMembership[] resourceMemberships;

            // The memberships fetched here for the given ids and period feed both the payroll pass
            // and the schedule pass.
            resourceMemberships = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);

            string result = string.Empty;
            Information(string.Format("Startar lönekörning för {0}", configuration.Name));

            // Must exist before either pass runs, because the schedule overrides use it without a
            // null check. A fresh dictionary per run keeps days from an earlier run out of this
            // one.
            schemaTransar = new SortedDictionary<DateTime, string>();

            PayrollBaseOptions options;
            // The base-class passes take a plain base options object, so one is copied from the
            // extended options. If the copy fails, the exception message is logged and returned as
            // the run result.
            try
            {
                options = new PayrollBaseOptions();
                options.Config = Options.Config;
                options.dummyId = Options.dummyId;
                options.InstanceName = Options.InstanceName;
                options.UserSelection = Options.UserSelection;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                return ex.Message;
            }

            result = MakePayrollFiles(resourceMemberships, salaryPeriod, now, resourceMembershipService, PayrollSchemaPlacement.AfterAll, options, null);
            // A result starting with '*' skips the schedule pass and is returned unchanged.
            // Otherwise the schedule result is appended to the payroll result.
            if (!result.StartsWith("*"))
            {
                result += MakeSchemaFiles(resourceMemberships, salaryPeriod, now, resourceMembershipService, options);
            }
            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return result;
        }

        protected override LanvoTo.WebTime.Bocif.PayrollTransactionDetails PutPayrollRecord(StreamWriter wr,
            LanvoTo.Payroll.Base.PayrollAccountGroupingSums ag,
            LanvoTo.WebTime.Bocif.ResourceMembership r)
        {
            // Filled from the Antal column and returned in the details, so the recorded amount is
            // the same text written in that column.
            string Amount = "";

            string resultLine = "";
            System.Collections.Generic.List<DataField> fldLst;
            fldLst = fldsTrans;
            // Every transaction line starts with the record tag LON02, followed by the fields in
            // layout order.
            resultLine = "LON02";
            foreach (DataField fld in fldLst)
            {
                switch (fld.Name)
                {
                    case "Foretag":
                        resultLine += fld.FormString(Options.UserSelection.company);
                        break;
                    case "AnstNr":
                        // Leading zeros are dropped before formatting, so employee number 000123
                        // is written as 123, and a number made only of zeros becomes an empty
                        // string.
                        resultLine += fld.FormString(r.Employment.Employee.EmployeeNumber.TrimStart(new char[] { '0' }));
                        break;
                    case "Art":
                        resultLine += fld.FormString(ag.AccountCode.Code);
                        break;
                    case "From":
                        resultLine += fld.FormDate(ag.AccountStartDate);
                        break;
                    case "Tom":
                        resultLine += fld.FormDate(ag.AccountLastDate);
                        break;
                    case "Proc":
                        // A percent is written only for percent-unit codes whose percent is
                        // present and below 1.0, such as 0.5. A missing percent, or one of 1.0 or
                        // more, leaves the column blank.
                        if (ag.AccountCode.Unit == PayrollAccountCodeUnit.percent && ag.percent.HasValue &&
                            ag.percent.Value < 1.0)
                            resultLine += fld.FormAndApproximatePercent(ag);
                        else
                            resultLine += fld.FormString("");
                        break;
                    case "Antal":
                        // Antal is blank for every percent-unit code and for overtime with a
                        // percent of 1.0 or more; otherwise the grouped time is written. For
                        // example, overtime with percent 1.5 gets no Antal, while overtime with no
                        // percent gets its time.
                        if ((ag.AccountStandardType == StandardAccountType.Overtime && ag.percent.HasValue && ag.percent.Value >= 1.0) || ag.AccountCode.Unit == PayrollAccountCodeUnit.percent)
                            resultLine += Amount = fld.FormString(""); // Not used here
                        else
                            resultLine += Amount = fld.FormAccountTime(ag);
                        break;
                    default:
                        resultLine += fld.FormString("");
                        break;
                }
            }
            // Written at once, one line per call, unlike the schedule lines, which are held until
            // the end hook.
            wr.WriteLine(resultLine);

            // Describes the line just written using internal identifiers for the account, the
            // employee and the organizational unit, along with the code, unit and date range.
            return new PayrollTransactionDetails
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = Amount,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate
            };
        }

        /// <summary>
        /// Maps a date to its finished schedule line for the current employee. Keys are dates
        /// without a time of day, so each day has at most one line, and the sorted order makes the
        /// end hook write the days in ascending order.
        /// </summary>
        SortedDictionary<DateTime, string> schemaTransar;
        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            // Drops lines left over from the previous employee. Nothing is written to the stream
            // here.
            schemaTransar.Clear();
        }

        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            string resultLine = string.Empty;
            // A second interval on the same day is merged: the stored line's HHMM amount is parsed
            // and added to the new amount. For example, a stored 04:00 plus a 3 h 30 min interval
            // gives 07:30, written as 0730.
            if (schemaTransar.TryGetValue(Start.Date, out resultLine))
            {
                // Removed first because the Add below throws when the key already exists.
                schemaTransar.Remove(Start.Date);
                {
                    // Offset 27 is where the Amount column starts, after the 5, 12 and 10
                    // character Foretag, AnstNr and Date columns. The first two characters are
                    // hours and the next two are minutes.
                    string time = resultLine.Substring(27);
                    string hh = time.Substring(0, 2);
                    string mm = time.Substring(2, 2);
                    TimeSpan timeOnly = new TimeSpan(Int32.Parse(hh), Int32.Parse(mm), 0);
                    TimeSpan sum = timeOnly + AmountTS;
                    resultLine = FormatSchemaTransaction(Start, Start, sum, r);
                }
            }
            else
            {
                // End is passed through, but FormatSchemaTransaction uses only Start, so each line
                // is dated by the day its interval starts.
                resultLine = FormatSchemaTransaction(Start, End, AmountTS, r);
            }
            schemaTransar.Add(Start.Date, resultLine);
        }

        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            // Walks each day of the salary period and adds a zero line, 0000, for any day without
            // intervals, so every day of the period appears in the output. For example, a Start on
            // the 1st and an End on the 1st of the next month gives 30 days for a 30-day month.
            DateTime d = SalaryPeriod.Start;
            DateTime end = SalaryPeriod.End;
            int days = (end - d).Days; // End is actually one day more - they represent boundaries of one day
            string resultLine = string.Empty;

            for (int i = 0; i < days; i++)
            {
                if (!schemaTransar.TryGetValue(d, out resultLine))
                {
                    resultLine = FormatSchemaTransaction(d, d, TimeSpan.Zero, r);
                    schemaTransar.Add(d.Date, resultLine);
                }
                d = d.AddDays(1);
            }
            // Writes every collected day in ascending date order, including days outside the
            // period that received intervals, and then clears the dictionary for the next
            // employee.
            foreach (KeyValuePair<DateTime, string> kvp in schemaTransar)
            {
                wr.WriteLine(kvp.Value);
            }
            schemaTransar.Clear();
        }

        /// <summary>
        /// Builds one schedule line: the company and the trimmed employee number as key columns,
        /// Start as the date, and the amount as HHMM. End and the rest of the membership do not
        /// affect the result.
        /// </summary>
        string FormatSchemaTransaction(DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            List<DataField> fldLst = fldsSch;
            string resultLine = string.Empty;

            foreach (DataField fld in fldLst)
            {
                switch (fld.Name)
                {
                    case "Foretag":
                        resultLine += fld.FormString(Options.UserSelection.company);
                        break;
                    case "AnstNr":
                        resultLine += fld.FormString(r.Employment.Employee.EmployeeNumber.TrimStart(new char[] { '0' }));
                        break;
                    case "Date":
                        resultLine += fld.FormDate(Start);
                        break;
                    case "Amount": //HH:MM
                        {
                            // TotalHours is truncated toward zero and Minutes is the minute part,
                            // so 7 h 30 min gives 0730 and 1 day 2 h gives 2600. The format {0:00}
                            // pads each value to at least two digits.
                            Int32 HH = (Int32)AmountTS.TotalHours;
                            Int32 MM = AmountTS.Minutes;
                            resultLine += String.Format("{0:00}{1:00}", HH, MM);
                            break;
                        }
                    default:
                        resultLine += fld.FormString("");
                        break;
                }
            }

            return resultLine;
        }

        // Vi kan inte hantera löneartskoder längre än 5 tecken eftersom "Proc" innebar 
        // att procent i relation till 100 procent sparades tillsammans med 
        // den viktiga informationen om procenttyp (percent, certainpercent, monthinpercent).
        // Övriga löneartskoder ska i princip inte vara längre än 5 tecken.
        protected override bool PayrollVerifyAccountCode(LanvoTo.WebTime.Bocif.PayrollAccountCode ac, out string mess)
        {
            // A six-character code such as ABCDE1 fails, with a message naming it. A code of five
            // or fewer characters passes with mess set to empty, so the out parameter is assigned
            // on both paths.
            bool result = true;
            if (ac.Code.Length > 5)
            {
                result = false;
                mess = string.Format("Löneart ({0}) får inte vara längre än 5 tecken.", ac.Code);
            }
            else
                mess = "";

            return result;
        }

        #endregion

        #region IPayrollSystem Members

        /// <summary>
        /// These explicit interface members forward to the base-class members of the same name.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get { return OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get { return OrganizationalUnitList; }
        }

        #endregion

    }

    public class PersonecLPayrollOptions
    {
        /// <summary>
        /// Not set by Default. The editor shows it as a hidden identity field.
        /// </summary>
        public int? dummyId;
        public string InstanceName;
        public PersonecLPayrollSelection UserSelection;
        public PayrollBaseConfig Config;

        /// <summary>
        /// Returns a new object on each read, so changing one default never alters the next.
        /// </summary>
        public static PersonecLPayrollOptions Default
        {
            get
            {
                return new PersonecLPayrollOptions
                {
                    InstanceName = "Parameters",
                    Config = PayrollBaseConfig.Default,
                    UserSelection = PersonecLPayrollSelection.Default,
                };
            }
        }

    }
    public class PersonecLPayrollSelection : PayrollBaseSelection
    {
        public string unit;
        /// <summary>
        /// Written into the Foretag column of every transaction and schedule line.
        /// </summary>
        public string company;

        public PersonecLPayrollSelection() : base() { }

        /// <summary>
        /// Private shortcut that starts from the base-selection defaults. Default uses it.
        /// </summary>
        PersonecLPayrollSelection(string unit, string company) : this(unit, company, PayrollBaseSelection.Default) { }

        public PersonecLPayrollSelection(string unit, string company, PayrollBaseSelection baseSelection)
            : base(baseSelection)
        {
            this.unit = unit;
            this.company = company;
        }

        /// <summary>
        /// Hides the base Default, so reading Default here yields the extended selection with an
        /// empty unit and company.
        /// </summary>
        public static new PersonecLPayrollSelection Default
        {
            get { return new PersonecLPayrollSelection("", ""); }
        }

    }

    public class PersonecLPayrollServiceControl : PayrollBaseControl
    {
        /// <summary>
        /// serviceUri registers this control and its editors. The other two URIs look up the
        /// services handed to each created payroll system.
        /// </summary>
        const string serviceUri = "LanvoTo.zalnebex.se/Payroll/PersonecL";
        const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public PersonecLPayrollServiceControl() : base(serviceUri)
        {
            // The editor URI is the service URI with /Editor appended.
            // CreateBaseConfigurationEditor adds /parameters to it.
            UriEditor = serviceUri + "/Editor";
            Menu = "Lönesystem/PersonecL";
            MenuTextId = "Text_Editor_Helper_Menu_PersonecL";

            customAction = new CustomAction(PayrollAction);
        }

        /// <summary>
        /// These lifecycle overrides only delegate to the base control.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            // Version is taken from this class's assembly at run time rather than being fixed in
            // the code.
            return new PayrollSystemTypeIdentifier()
            {
                Name = "PersonecL Lön",
                Uri = serviceUri,
                Version = GetType().Assembly.GetName().Version.ToString()
            };

        }

        public override IPayrollSystem CreatePayrollSystem(LanvoTo.WebTime.Bocif.PayrollSystem configuration)
        {
            // Each configuration gets its own service with its own options. The transaction
            // service is assigned through the object initializer after the constructor has run, so
            // it is not yet set while the constructor executes.
            return new PersonecLPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri), getLocalComponent<IAccountGroupService>(accountGroupUri))
            {
                PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
            };
        }

        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)
        {
            // Builds the options editor under UriEditor/parameters, with the selection and config
            // editors as its children. The editor is wrapped in a client interface that is stored
            // on the base field and set up before being returned.
            SimpleClientEditor payrollBaseEditor = PersonecLPayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);

            clientInterfaceBaseConfiguration = new SimpleClientInterface(master, payrollBaseEditor);
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);

            return clientInterfaceBaseConfiguration;
        }

        protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            PersonecLPayrollSelectionEditor editor = new PersonecLPayrollSelectionEditor();
            return editor.Create(uri, customAction, organizationalUnitListEditor);
        }
    }

    public class PersonecLPayrollEditor
    {

        /// <summary>
        /// Creator for the set of editors responsible for selecting and configuring.
        /// </summary>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            // Static entry point that makes an instance and returns the description that Create
            // builds.
            PersonecLPayrollEditor creator = new PersonecLPayrollEditor();
            return creator.Create(uri, userSelectionEditor, configEditor);
        }

        //Upgrade function to allow older payroll system options to be upgraded to be extended variants.
        object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            // Uses the same upgrade order as the service constructor: extended options first, then
            // base options wrapped with an empty unit and company. When both fail it returns null
            // instead of defaults.
            try
            {
                return editor.DeSerialize<PersonecLPayrollOptions>(s);
            }
            catch (Exception)
            {
                try
                {
                    var oldOptions = editor.DeSerialize<PayrollBaseOptions>(s);
                    return new PersonecLPayrollOptions
                    {
                        Config = oldOptions.Config,
                        InstanceName = oldOptions.InstanceName,
                        UserSelection = new PersonecLPayrollSelection("", "", oldOptions.UserSelection)
                    };
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            RegistrateExtraTypes.Registrate(new Type[] {typeof(PersonecLPayrollOptions)});

            SimpleClientEditor itemDescription;

            // Each field description binds to a member of the options class by its FieldName
            // string. Renaming dummyId, InstanceName, UserSelection or Config therefore also needs
            // the matching string here changed.
            SimpleClientEditor payrollBaseEditor = new SimpleClientEditor
                {
                    ComponentUri = uri,
                    Caption = "Löneöverföring Inställningar",
                    ToolTip = "ToolTip",
                    DescriptionName = new PRITANEX.Shared.Items.StringValueDescription
                    {
                        Key = "NameX"
                    },

                    ItemName = delegate(object ao)
                                    {
                                        // Stored options are listed by their InstanceName.
                                        return new PRITANEX.Shared.Items.TSString(((PersonecLPayrollOptions)ao).InstanceName);
                                    },
                    ResourceTypeName = typeof(PersonecLPayrollOptions).FullName,
                    TryUpgradeDeserialize = UpgradeUserSelection,

                    NewDefaultValues = delegate(object o)
                    {
                        // Defaults are produced only for a null argument; any other value throws
                        // ArgumentException.
                        if (o == null)
                            return PersonecLPayrollOptions.Default;
                        throw new ArgumentException();
                    },

                    FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            GroupName = "Inställningar",
                            ToolTip = "toolTip",
                            Collapsed = false,
                            FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                {
                                    // dummyId is hidden and marked as the identity of each stored
                                    // options object.
                                    ResourceTypeName = typeof(PersonecLPayrollOptions).FullName,
                                    FieldName = "dummyId",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription
                                    {
                                        Hidden = true,
                                        IsIdentity = true
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(PersonecLPayrollOptions).FullName,
                                    FieldName = "InstanceName",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                    ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                    {
                                        IsIdentity = false,
                                        ToolTip = "toolTip",
                                        Label = "Namn",
                                        Hidden = false,
                                        Nullable = false,
                                        DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                        MinLen = 0,
                                        MaxLen = 4000
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(PersonecLPayrollOptions).FullName,
                                    FieldName = "UserSelection",

                                    TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                    KeyValueList = "UserSelection",

                                    GetChildValues = delegate(object ao)
                                        {
                                            // Returns a one-item list holding the selection, or an
                                            // empty list when it is null, so the child editor
                                            // receives zero or one item.
                                            var values = new System.Collections.Generic.List<object>();
                                            if (!object.ReferenceEquals(((PersonecLPayrollOptions)ao).UserSelection, null))
                                            {
                                                var userSelection = ((PersonecLPayrollOptions)ao).UserSelection;
                                                values.Add(userSelection);
                                            }
                                            return values;
                                        },
                                    ChildEditor = userSelectionEditor,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription
                                    {
                                        Hidden = true,
                                        Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(PersonecLPayrollOptions).FullName,
                                    FieldName = "Config",

                                    TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                    KeyValueList = "Config",

                                    GetChildValues = delegate(object ao)
                                        {
                                            // Same pattern as for the selection: Config becomes a
                                            // one-item list, or an empty list when it is null.
                                            var values = new System.Collections.Generic.List<object>();
                                            if (!object.ReferenceEquals(((PersonecLPayrollOptions)ao).Config, null))
                                            {
                                                var cfg = ((PersonecLPayrollOptions)ao).Config;
                                                values.Add(cfg);
                                            }
                                            return values;
                                        },
                                    ChildEditor = configEditor,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription
                                    {
                                        Hidden = true,
                                        Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                    }
                                }
                            }
                        }
                    },
                    ChildEditors = new System.Collections.Generic.List<PRITANEX.Shared.Items.ReferenceValueDescription>
                    {
                        new PRITANEX.Shared.Items.ReferenceValueDescription
                        {
                            // These KeyValueList names match the ones on the UserSelection and
                            // Config fields above. One2Many is false because each field yields at
                            // most one child.
                            Uri = userSelectionEditor.ComponentUri, KeyValueList = "UserSelection", One2Many = false,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                        },
                        new PRITANEX.Shared.Items.ReferenceValueDescription
                        {
                            Uri = configEditor.ComponentUri, KeyValueList = "Config", One2Many = false,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                        }
                    },
                    DetailedChildEditors = new System.Collections.Generic.List<PRITANEX.Shared.Items.ReferenceValueDescription>
                        {
                        },
                    ActionList = new System.Collections.Generic.List<PRITANEX.Shared.Items.ActionDescription>
                    {
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            Label = "Spara",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Save,
                            ActOnPreloaded = true
                        }
                    }
                };

            // The caller receives the description created from the editor, not the editor object
            // itself.
            itemDescription = payrollBaseEditor.CreateItemDescription();
            return itemDescription;
        }
    }
}
