/*
 * Produces Hogia-format payroll transaction files from workday account sums, and for two
 * transaction codes also person schedule files. The constructor reads the serialized options,
 * falling back to defaults, and parses four fixed field lists. PayrollAction loads employments and
 * keeps resource memberships on attest units that have workdays. It then picks the field list for
 * the configured transaction code, stores the run parameters and calls the base class's
 * MakePayrollFiles and MakeSchemaFiles. The overridden PayrollBase hooks write header and trailer
 * lines, one fixed-field line per grouped account sum, and the Filhuvud/Pstart/Arbetspass schedule
 * text. Those hooks read flds and transtyp, which PayrollAction sets before it calls the base
 * writers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Hogia
{
    /// <summary>
    /// Exports payroll events in a format adapted for Hogia payroll system.
    /// </summary>
    /// <remarks>
    /// Payroll export for Hogia
    /// : "Förklarande dokument 2007-01-16.doc"
    /// </remarks>
    public class HogiaPayrollService : PayrollBase, IPayrollSystem
    {
        /// <summary>
        /// Shared by all instances and reassigned at the start of each PayrollAction.
        /// StoreParameters, MakePayrollFiles and MakeSchemaFiles all receive this same value, so
        /// one run's files carry one timestamp.
        /// </summary>
        private static DateTime runTime = DateTime.Now;

        /// <summary>
        /// Dataformat for Lönestöd
        /// Transaktionskod 214002 "KO_201"
        /// måste ha samma alternativ
        /// </summary>
        private const string fldlist214002 = "Anställningsnummer;10;R;0|Löneartsnummer;3;R;0|"
            + "Resultatenhet;6;R;0|Projekt;6;R;0|Anmärkning;6;R;0|"
            + "Antal;10;D;0;|A-pris;10;R;0|Belopp;17;R;0|"
            + "Fr o m datum;6;D; |T o m datum;6;D; ";

        /// <summary>
        /// Dataformat for Lönestöd
        /// Transaktionskod 214005 "KO_201_utökad"
        /// måste ha samma alternativ
        /// </summary>
        private const string fldlist214005 = "Anställningsnummer;12;R;0|Löneartsnummer;3;R;0|"
            + "Resultatenhet;20;R;0|Projekt;20;R;0|Anmärkning;6;R; |"
            + "Antal;10;D;0;|A-pris;10;R;0|Belopp;17;R;0|"
            + "Fr o m datum;8;DN; |T o m datum;8;DN; ";

        /// <summary>
        /// Dataformat for Lönestöd
        /// Transaktionskod 214006 "KO_LÖNE_203 utökad version 1"
        /// måste ha samma alternativ
        /// </summary>
        private const string fldlist214006 = "Anställningsnummer;11;R;0|Löneart/Avvikelseart;1;R;0|Löneartsnummer;3;R;0|"
            + "Antal;10;D;0;|A-pris;10;R;0|Belopp;17;R;0|"
            + "Fr o m datum;8;D; |Fr o m kl;5;T;:|T o m datum;8;D; |T o m kl;5;T;:|"
            + "Fr o m datum avvikelse;8;D; |T o m datum avvikelse;8;D; |"
            + "Källa;3;R;0|Attesterad;2;R;0|Behandlad;1;R;0|"
            + "Resultatenhet;20;L; |Projekt;20;R; |Konto;12;R; |Kostnadsbärare;20;R; |Omfattning;6;R;0;.;2|"
            + "Anmärkning;6;R; ";

        /// <summary>
        /// Dataformat for Lönestöd
        /// Transaktionskod 214007 "KO_LÖNE_203 utökad version 2"
        /// måste ha samma alternativ
        /// </summary>
        private const string fldlist214007 = "Anställningsnummer;13;R;0|Löneart/Avvikelseart;1;R;0|Löneartsnummer;3;R;0|"
            + "Antal;10;D;0;|A-pris;10;R;0|Belopp;17;R;0|"
            + "Fr o m datum;8;D; |Fr o m kl;5;T;:|T o m datum;8;D; |T o m kl;5;T;:|"
            + "Fr o m datum avvikelse;8;D; |T o m datum avvikelse;8;D; |"
            + "Källa;3;R;0|Attesterad;2;R;0|Behandlad;1;R;0|"
            + "Resultatenhet;20;L; |Projekt;20;R; |Konto;12;R; |Kostnadsbärare;20;R; |Omfattning;6;R;0;.;2|"
            + "Anmärkning;6;R; ";

        /// <summary>
        /// Deserialized from configuration.Options in the constructor, or
        /// HogiaPayrollOptions.Default if that fails. Every later read of the selection,
        /// transaction code and config comes from here.
        /// </summary>
        private HogiaPayrollOptions HogiaOptions;

        /// <summary>
        /// Rebuilt by each PayrollAction from HogiaOptions and passed to the base file writers.
        /// </summary>
        public PayrollBaseOptions Options;

        /// <summary>
        /// Filled once by InitializeStandardAccountType2TransType; TransType reads it to class
        /// account sums as absence, attendance or other.
        /// </summary>
        private Dictionary<StandardAccountType, String> _standardAccountType2TransType;

        /// <summary>
        /// Injected through the constructor. PayrollAction loads data through the employment and
        /// contract services and passes the membership service on to the base file writers.
        /// </summary>
        private IResourceMembershipService _resourceMembershipService;

        private IEmploymentService _employmentService;

        private IContractService _contractService;

        /// <summary>
        /// Points at one of the four parsed field lists, chosen by PayrollAction from transtyp.
        /// PutPayrollRecord appends one value per entry, in list order, so this must be set before
        /// any payroll line is written.
        /// </summary>
        private List<DataField> flds;

        /// <summary>
        /// Whole days between the selection's IntervalStart and IntervalEnd, written as Längd in
        /// each person schedule header. TimeSpan.Days drops a partial day, so a span of 14 days and
        /// 12 hours gives 14.
        /// </summary>
        private int AntalDagar;

        /// <summary>Initializes a new instance of the HogiaPayrollService
        ///	class using the specified information.</summary>
        /// <param name="configuration">Payroll system configuration</param>
        public HogiaPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IEmploymentService employmentService, IContractService contractService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this._resourceMembershipService = resourceMembershipService;
            this._employmentService = employmentService;
            this._contractService = contractService;
            // A deserialization failure is logged and replaced by defaults instead of aborting
            // construction; payrollBaseConfig is only assigned on the success path.
            try
            {
                HogiaOptions = DeSerialize<HogiaPayrollOptions>(configuration.Options);
                //Build the helper object
                payrollBaseConfig = HogiaOptions.Config;
            }
            catch (Exception x)
            {
                System.Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", x.Message, configuration.Name);
                System.Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                HogiaOptions = HogiaPayrollOptions.Default;
                Error(x.Message);
            }

            //Build the helper object
            payrollBaseSelection = HogiaOptions.UserSelection;
            // Runs after the try/catch, so the selection and AntalDagar come from the defaults
            // when deserialization failed.
            AntalDagar = (HogiaOptions.UserSelection.IntervalEnd - HogiaOptions.UserSelection.IntervalStart).Days;

            // Each constant field list is parsed into its own list through ref; those lists
            // already exist because field initializers run before this body. A false result from
            // any parse aborts construction with an exception naming the transaction code.
            if (!DataField.LoadDataFields(fldlist214002, ref flds_214002))
            {
                throw new Exception("Invalid field-list in payroll for transaction 214002");
            }
            if (!DataField.LoadDataFields(fldlist214005, ref flds_214005))
            {
                throw new Exception("Invalid field-list in payroll for transaction 214005");
            }
            if (!DataField.LoadDataFields(fldlist214006, ref flds_214006))
            {
                throw new Exception("Invalid field-list in payroll for transaction 214006");
            }
            if (!DataField.LoadDataFields(fldlist214007, ref flds_214007))
            {
                throw new Exception("Invalid field-list in payroll for transaction 214007");
            }

            // Built last. TransType, which PutPayrollRecord calls for every account sum, depends
            // on this map.
            InitializeStandardAccountType2TransType();
        }

        #region IPayrollSystem Members

        /// <summary>Create and return an instance of
        ///	the time interval for salary.</summary>
        /// <returns>The time interval for salary</returns>
        public ViewPeriod SalaryPeriod
        {
            get
            {
                // A new ViewPeriod is built on each read from the option's user selection, not
                // from the salaryPeriod passed to PayrollAction.
                return new ViewPeriod(HogiaOptions.UserSelection.IntervalStart, HogiaOptions.UserSelection.IntervalEnd);
            }
        }

        /// <summary>
        /// Parsed field layouts, one per supported transaction code, filled by the constructor.
        /// </summary>
        private List<DataField> flds_214002 = new List<DataField>();
        private List<DataField> flds_214005 = new List<DataField>();
        private List<DataField> flds_214006 = new List<DataField>();
        private List<DataField> flds_214007 = new List<DataField>();
        /// <summary>
        /// The current run's transaction code, copied from the options by PayrollAction. It
        /// prefixes every transaction line and decides whether a 000000 header line is written and
        /// whether schedule files are produced.
        /// </summary>
        public string transtyp = "";
        /// <summary>
        /// Loads the supplied resource memberships and responses to the user and creates a payroll file formatted according to the user's demands (as specified in methods SchemaBegin() and SchemaEnd()).
        /// </summary>
        /// <param name="ids">Employee identities.</param>
        /// <param name="salaryPeriod">The salary period.</param>
        /// <returns>Path name of the generated file.</returns>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // Load the relevent objekt resource membership for this employee
            requestInclude = "employee|Contract"
                + "|resourcemembership/organizationalUnit|resourcemembership/organizationalUnit/costCentre"
                + "|resourcemembership/workday/scheduleinterval"
                + "|resourcemembership/workday/workdayinterval/workdayintervaladministration"
                + "|resourcemembership/workday/workdayinterval/resultinginterval"
                + "|resourcemembership/workday/workdayinterval/accounttransaction/account";
            // Loads employments for the given ids and period together with the related objects
            // named in requestInclude, such as cost centres, workdays, intervals and account
            // transactions.
            Employment[] employments = _employmentService.GetEmploymentsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
            var resourceMemberships = new List<ResourceMembership>();

            foreach (Employment e in employments)
            {
                // A membership is exported only when its organizational unit is an attest unit and
                // it has at least one workday; null or empty workday collections are skipped.
                foreach (ResourceMembership r in e.ResourceMemberships.Where(r => r.OrganizationalUnit.IsAttestUnit && r.Workdays != null && r.Workdays.Any()))
                {
                    // Each kept membership gets a back reference to a new Employment holding only
                    // Id, number, employee and contract. PutPayrollRecord and the schedule writers
                    // reach the employee through r.Employment.
                    r.Employment = new Employment() { Id = e.Id, EmploymentNumber = e.EmploymentNumber, Employee = e.Employee, Contract = e.Contract };
                    resourceMemberships.Add(r);
                }
            }
            ResourceMembership[] resourceMemberships2 = resourceMemberships.ToArray();


            // Generate the resulting payroll file
            String mess = "";

            // Resets the shared timestamp for this run. runDateTime, used in the schedule header,
            // was formatted when the instance was created and is not refreshed here.
            runTime = DateTime.Now;
            transtyp = HogiaOptions.TransactionType.TransactionType;
            //Set up the helpfunctionality
            try
			{
                // Copies the Hogia options into the base option type that the base file writers
                // accept. Any exception here ends the run, and its message becomes the return
                // value.
                Options = new PayrollBaseOptions();
                Options.Config = HogiaOptions.Config;
                Options.dummyId = HogiaOptions.dummyId;
                Options.InstanceName = HogiaOptions.InstanceName;
                Options.UserSelection = HogiaOptions.UserSelection;
            }
            catch (Exception x)
            {
                Error(x.Message);
                return x.Message;
            }
            Information(String.Format("Startar lönekörning för {0}", configuration.Name));
            // Alla kontrakt för perioden hämtas och ges till lönesystemsanropet
            Contract[] AllContracts = _contractService.GetContracts(OrganizationIdentifier.Default, null, salaryPeriod);
            // Selects the field layout for the configured code. Any other code, including an empty
            // one, logs an error and returns the message before parameters or files are written.
            // Contracts have already been loaded by then.
            if (transtyp.Equals("214002"))
                { flds = flds_214002; }
            else if (transtyp.Equals("214005"))
                { flds = flds_214005; }
            else if (transtyp.Equals("214006"))
                { flds = flds_214006; }
            else if (transtyp.Equals("214007"))
                { flds = flds_214007; }
            else { 
                // The same Swedish message is logged as an error and returned to the caller as the
                // run's result.
                mess = String.Format("Felaktig transaktionkod '{0}', support saknas!", transtyp);
                Error(mess);
                Information(String.Format("Avbryter lönekörning för {0}", configuration.Name));
                return mess; 
            }

            // Parameters are stored only once the code is accepted, stamped with the same runTime
            // as the payroll files.
            StoreParameters(salaryPeriod, runTime);

            // Get a file with transactions
            mess = MakePayrollFiles(resourceMemberships2, salaryPeriod, runTime, _resourceMembershipService, PayrollSchemaPlacement.PayrollSchemaInFile, Options, AllContracts);

            // If we are generating a 'Lönebilaga' for the recieving payroll system, generate it after the payroll file has been processed.
            if (transtyp.Equals("214006") && !mess.StartsWith("*"))
            {
                // For 214006 the schedule-file result is appended to the payroll-file message, and
                // only when that message does not begin with '*'.
                mess += MakeSchemaFiles(resourceMemberships2, salaryPeriod, runTime, _resourceMembershipService, Options);
            }
            // 214007 follows the same rule; 214002 and 214005 produce only the payroll file.
            if (transtyp.Equals("214007") && !mess.StartsWith("*"))
            {
                mess += MakeSchemaFiles(resourceMemberships2, salaryPeriod, runTime, _resourceMembershipService, Options);
            }
            Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
            // Returns the text gathered from the base writers; the early exits above return an
            // error message instead.
            return mess;
        }

        /// <summary>
        /// Serializes the configuration's id, name, type and account codes together with the full
        /// Hogia options. The file name is built by CreateFileNameWithDir from the period, the
        /// fixed stem "Parameters", the ".xml.gz" suffix and the run time.
        /// </summary>
        private void StoreParameters(ViewPeriod saleryperiod, DateTime at)
        {
            String path = CreateFileNameWithDir(saleryperiod, "Parameters", ".xml.gz", at);
            PayrollParameters p = new PayrollParameters()
            {
                AccountCodes = configuration.AccountCodes,
                Id = configuration.Id,
                Name = configuration.Name,
                Type = configuration.Type,
                Options = this.HogiaOptions
            };

            Serialize(p, path);
        }


        /// <summary>
        /// Writes a 000000 line first for every transaction code except 214005; EndPayroll always
        /// closes with 999999.
        /// </summary>
        protected override void InitialPayroll(StreamWriter wr)
        {
            if (!transtyp.Equals("214005")) //om inte styckkörning vill man ha Fältladdning 756 och vi har en rad med txnkod000000 först i varje fil (om grupperad på anst)
                wr.WriteLine("000000");

        }
        protected override void EndPayroll(StreamWriter wr)
        {
            wr.WriteLine("999999");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each StandardAccountType may appear only
        /// once here.
        /// </summary>
        private void InitializeStandardAccountType2TransType()
        {
            _standardAccountType2TransType = new Dictionary<StandardAccountType, string>();
            _standardAccountType2TransType.Add(StandardAccountType.Absence, "absence");
            _standardAccountType2TransType.Add(StandardAccountType.SkPeMi, "absence");
            _standardAccountType2TransType.Add(StandardAccountType.General, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Activity, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Transporter, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Overtime, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Mertid, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Attendance, "attendance");
            _standardAccountType2TransType.Add(StandardAccountType.Other, "other");
            _standardAccountType2TransType.Add(StandardAccountType.Scheduletime, "other");
            _standardAccountType2TransType.Add(StandardAccountType.Undefined, "other");
            _standardAccountType2TransType.Add(StandardAccountType.Balance, "other");
            _standardAccountType2TransType.Add(StandardAccountType.ExpensesToBePaid, "other");
            _standardAccountType2TransType.Add(StandardAccountType.ExpensesBeingPaid, "other");
        }

        /// <summary>
        /// Account types missing from the map give "Unknown transaction", which never equals
        /// "attendance". Only the "attendance" value is tested in this class, in PutPayrollRecord.
        /// </summary>
        string TransType(StandardAccountType standardAccountType)
        {
            string res = string.Empty;
            if (_standardAccountType2TransType.TryGetValue(standardAccountType, out res))
                return res;
            else
                return "Unknown transaction";
        }

		#region Add Payroll output files

        /// <summary>
        /// Builds one fixed-layout line for one grouped account sum: the line starts with transtyp,
        /// then each entry of flds appends its formatted value, and the line is written to wr.
        /// Returns details of the written transaction, or null when the sum is skipped.
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            //The transaction can be an absense of work by choise or by compensation, or it can be a work with extra output (different time/salary or right to overtime).
            //The transaction data is destructured into data fields before written to output.

			// Närvaro som går 0 tid skriver vi inte ut i exportfilen
			if (TransType(ag.AccountStandardType).Equals("attendance") && (ag.AccountValue.TotalMinutes == 0))
				return null;

            // amount stays empty unless flds has an Antal entry; whatever that field writes is
            // also reported as the transaction's Amount.
            String amount = "";
            String line = transtyp;
            Int32 percent = 0;

            // percent only decides which start and end values the date and time fields use. A
            // fraction of 0.5 becomes 50, and the cast truncates, so 0.755 becomes 75.
            if (ag.percent != null)
                percent = (Int32)(ag.percent * 100);
            // No scheduled work time forces 0, and codes starting with L or P force 100. Only
            // other codes, with scheduled time and a fraction giving 1 to 99, reach the
            // schedule-linked branches below.
            if (ag.SchemaWorkTime.TotalMinutes == 0)
            {
                // Detta händer tex vid helgdagar.
                // Schemaposter för övertid(löne/forträde) planeras ALLTID annars ej förrän regeln körts
                percent = 0;
            }
            // LÖN & PLAN skall ha 100%
            else if (ag.AccountCode.Code.Substring(0, 1) == "L" || ag.AccountCode.Code.Substring(0, 1) == "P")
                percent = 100;

            foreach (DataField f in flds)
            {
                switch (f.Name)
                {
                    case "Anställningsnummer"://      anstnr
                        line += f.FormString(r.Employment.Employee.EmployeeNumber);
                        break;
                    case "Löneartsnummer":
                        // The code without its first letter: L123 gives 123, P045 gives 045.
                        line += f.FormString(ag.AccountCode.Code.Substring(1));
                        break;
                    case "Löneart/Avvikelseart":
                        // Writes the code's first letter, except that P codes are sent as A: L123
                        // gives L, P045 gives A, A210 gives A.
                        if (ag.AccountCode.Code.Substring(0, 1) == "P")		//Plan
                            line += f.FormString("A");				//Avvikelse
                        else
                            line += f.FormString(ag.AccountCode.Code.Substring(0, 1));
                        break;
                    case "Antal":
                        line += amount = f.FormAccountTime(ag);
                        break;
                    // With percent 50 the schedule start is written; with 0 or 100 the account
                    // sum's own first date is used. The deviation date fields share the same
                    // choice, and the end-date and time fields below follow the same rule.
                    case "Fr o m datum":
                    case "Fr o m datum avvikelse":
                        if (percent > 0 && percent < 100)		//Lönestöd
                            line += f.FormDate(ag.scheduleStart);	//Schemakopplad del
                        else
                            line += f.FormDate(ag.AccountStartDate);	//Ej schemakopplad del
                        break;
                    case "T o m datum":
                    case "T o m datum avvikelse":
                        if (percent > 0 && percent < 100)
                            line += f.FormDate(ag.scheduleEnd);
                        else
                            line += f.FormDate(ag.AccountLastDate);
                        break;
                    case "Fr o m kl":
                        if (percent > 0 && percent < 100)
                            line += f.FormTime(ag.scheduleStart.TimeOfDay); //Schemakopplad del
                        else
                            line += f.FormTime(ag.AccountStartTime);	//Ej schemakopplad del
                        break;
                    // An end time of exactly 00:00 is written literally as 24:00 instead of going
                    // through FormTime. A schedule end at midnight after a 22:00 start therefore
                    // reads 24:00.
                    case "T o m kl":
                        if (percent > 0 && percent < 100)		//Schemakopplad del
                        {
                            //24:00 används som sluttid vid midnatt
                            if ((ag.scheduleEnd.TimeOfDay.Hours == 0) && (ag.scheduleEnd.TimeOfDay.Minutes == 0))
                                line += String.Format("{0:00}:{1:00}", 24, 0);
                            else
                                line += f.FormTime(ag.scheduleEnd.TimeOfDay);
                        }
                        else							//Ej schemakopplad del
                            if ((ag.AccountLastTime.Hours == 0) && (ag.AccountLastTime.Minutes == 0))
                            line += String.Format("{0:00}:{1:00}", 24, 0);
                        else
                            line += f.FormTime(ag.AccountLastTime);
                        break;
                    // The cost centre depends on the account code's CostCentreMode, and
                    // GetCostCentre receives "MissingCostCentre" as its argument. Any mode not
                    // listed throws ArgumentException, so no line is written for that sum.
                    case "Resultatenhet":					//Tjänstestället (Fakturanivå)
                        if (ag == null)
                        {
                            line += f.FormString("");
                        }
                        else
                            switch (ag.AccountCode.CostCentreMode)
                            {
                                case PayrollAccountCodeCostCentreCodeMode.ContractorCostCentre:
                                    line += f.FormString("");		//Ska ej med :)
                                    break;
                                case PayrollAccountCodeCostCentreCodeMode.AbsenceCostCentre:
                                    line += f.FormString(r.GetCostCentre("MissingCostCentre"));
                                    break;
                                // Both substitute modes leave the field empty when the membership
                                // is the home cost centre and otherwise write the membership's
                                // cost centre.
                                case PayrollAccountCodeCostCentreCodeMode.AbsenceCostCentreNoSubstitute:
                                case PayrollAccountCodeCostCentreCodeMode.AbsenceCostCentreSubstitute:
                                    if (r.IsHomeCostCentre)
                                        line += f.FormString("");	// Ska ej med vid hemmaenhet
                                    else
                                        line += f.FormString(r.GetCostCentre("MissingCostCentre"));	// Skicka alltid ut titulära enhet
                                    break;
                                default:
                                    throw new ArgumentException("CostCentreMode value unknown.");
                            }
                        break;
                    // Empty without scheduled time, 100.00 for L and P codes, and otherwise the
                    // value from FormAccountPercent. This matches the percent rules above.
                    case "Omfattning":
                        if (ag.SchemaWorkTime.TotalMinutes == 0) //Detta händer tex vid helgdagar.  Schemaposter för övertid(löne/forträde) planeras ALLTID annars ej fören regeln körts
                            line += f.FormString("");
                        else
                            if (((ag.AccountCode.Code.Substring(0, 1) == "L") || (ag.AccountCode.Code.Substring(0, 1) == "P")))
                            line += f.FormString("100.00");
                        else
                            line += f.FormAccountPercent(ag);
                        break;
                    // Fields with no case here, such as A-pris, Belopp, Projekt, Konto, Källa and
                    // Anmärkning, are still emitted as formatted empty values.
                    default:
                        line += f.FormString("");
                        break;
                }
            }
            wr.WriteLine(line);

            // The returned details always carry the account sum's own start and last dates, even
            // when the line above used schedule dates.
            return new PayrollTransactionDetails()
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = amount,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate,
            };
        }

        /// <summary>
        /// Starts the schedule file with a Filhuvud block; DatumTid takes runDateTime in yyyy-MM-dd
        /// HH:mm:ss form.
        /// </summary>
        protected override void InitialSchema(StreamWriter wr)
        {
            wr.WriteLine("Filhuvud");
            wr.WriteLine("  Typ=\"Personschema\"");
            wr.WriteLine("  SkapadAv=\"Allevia\"");
            wr.WriteLine("  DatumTid=#" + runDateTime + "#");
        }

        /// <summary>
        /// Formatted from the static runTime when this instance is created; later assignments to
        /// runTime in PayrollAction do not change it.
        /// </summary>
        private string runDateTime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", runTime.Year, runTime.Month, runTime.Day, runTime.Hour, runTime.Minute, runTime.Second);
        /// <summary>
        /// Writes nothing, so the schedule file gets no trailer from this class.
        /// </summary>
        protected override void EndSchema(StreamWriter wr)
        {
        }

        /// <summary>
        /// Opens one person's schedule with Pstart, the employee number, the workday's date as
        /// StartDatum and AntalDagar as Längd; PutSchemaEndResourceRecord closes it with Pslut.
        /// </summary>
        protected override void PutSchemaBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            string startdatum = string.Format("{0:D4}-{1:D2}-{2:D2}", wd.Date.Year, wd.Date.Month, wd.Date.Day);
            wr.WriteLine(" Pstart");
            wr.WriteLine("\tTyp=\"Personschema\"");
            wr.WriteLine("\t\tAnställningsnummer=" + r.Employment.Employee.EmployeeNumber.ToString());
            wr.WriteLine("\t\tStartDatum=#" + startdatum + "#");
            wr.WriteLine("\t\tLängd={0}", AntalDagar);
        }

        protected override void PutSchemaEndResourceRecord(StreamWriter wr, ResourceMembership r)
        {
            wr.WriteLine(" Pslut");
        }

        /// <summary>
        /// Writes one Arbetspass block. An end at exactly 00:00 is written as 24:00, and when it
        /// falls on a later date the day is moved back one: 22:00 to midnight of the next day
        /// becomes SlutDag of the start day with SlutTid 24:00. Längd prints AmountTS's Hours and
        /// Minutes as hh:mm, so 7 h 30 min becomes 07:30.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            DateTime WriteEnd = End;
            int EndHour = WriteEnd.Hour;
            if (WriteEnd.Hour == 0 && WriteEnd.Minute == 0)
            {
                if (WriteEnd.Date > Start.Date)
                    WriteEnd = WriteEnd.Subtract(TimeSpan.FromDays(1));
                EndHour = 24;
            }
            string Amount = String.Format("{0:00}:{1:00}", AmountTS.Hours, AmountTS.Minutes);

            wr.WriteLine("\t\tArbetspass");
            wr.WriteLine("\t\t StartDag=#{0:D4}-{1:D2}-{2:D2}#", Start.Year, Start.Month, Start.Day);
            wr.WriteLine("\t\t StartTid=#{0:D2}:{1:D2}#", Start.Hour, Start.Minute);
            wr.WriteLine("\t\t SlutDag=#{0:D4}-{1:D2}-{2:D2}#", WriteEnd.Year, WriteEnd.Month, WriteEnd.Day);
            wr.WriteLine("\t\t SlutTid=#{0:D2}:{1:D2}#", EndHour, WriteEnd.Minute);
            wr.WriteLine("\t\t Längd=#{0}#", Amount);

        }

        /// <summary>
        /// Turns an XML duration length such as PT8H into one or two Arbetspass blocks. A null or
        /// empty Length uses the full span from Start to End.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, string Length, ResourceMembership r)
        {
            if (string.IsNullOrEmpty(Length))
            {
                PutSchemaIntervalRecord(wr, Start, End, End.Subtract(Start), r);
                return;
            }
            TimeSpan LengthTs = XmlConvert.ToTimeSpan(Length);
            // When the paid length differs from the span, the difference is treated as an unpaid
            // break placed after the first part. Example: 08:00 to 17:00 with PT8H gives a
            // 60-minute break and a first part of round((540 - 60) / 2) = 240 minutes. The result
            // is 08:00-12:00 and 13:00-17:00, each 4 hours long.
            if (LengthTs != End.Subtract(Start))
            {	//prorating by length
                TimeSpan Unpaid = End.Subtract(Start);
                TimeSpan UnpaidBreak = Unpaid - LengthTs;
                TimeSpan FirstpartTS = TimeSpan.FromMinutes(Math.Round((Unpaid.TotalMinutes - UnpaidBreak.TotalMinutes) / 2.0, 0));
                PutSchemaIntervalRecord(wr, Start, Start + FirstpartTS, FirstpartTS, r);
                DateTime EndOfFirstpart = Start + FirstpartTS + UnpaidBreak;
                PutSchemaIntervalRecord(wr, EndOfFirstpart, End, (End - EndOfFirstpart), r);
            }
            else if (LengthTs.TotalHours >= 24) //Split the work interval into a morning and an evening section
            {
                // Reached only when the length equals the span and is at least 24 hours. A 24-hour
                // TimeSpan is one whole day with Hours 0, so both DateTimes below are built at
                // 00:00 of Start's and End's dates. NightPart1TS is 24 hours minus Start's time of
                // day, for example 4 hours for a 20:00 start.
                TimeSpan HogiasDayChangeOverTS = new TimeSpan(24, 0, 0);
                TimeSpan NightPart1TS = HogiasDayChangeOverTS.Subtract(Start.TimeOfDay);
                TimeSpan NightPart2TS = LengthTs - NightPart1TS;
                DateTime NightPart1LastTime = new DateTime(Start.Year, Start.Month, Start.Day, HogiasDayChangeOverTS.Hours, HogiasDayChangeOverTS.Minutes, HogiasDayChangeOverTS.Seconds);
                DateTime NightPart2FirstTime = new DateTime(End.Year, End.Month, End.Day, HogiasDayChangeOverTS.Hours, HogiasDayChangeOverTS.Minutes, HogiasDayChangeOverTS.Seconds);
                TimeSpan tspan = Start.TimeOfDay;
                // When Start or End falls in hour 0, the length is split into halves meeting at
                // Start plus half the length. For example, 24 hours from 00:00 gives two 12-hour
                // blocks meeting at 12:00. Math.Round rounds halves to even, so 25 minutes splits
                // into 12 and 13.
                if (tspan.Hours == 0 || End.TimeOfDay.Hours == 0)
                {	//prorating to half for cases when changeOverDayDate = middle of the interval
                    NightPart1TS = TimeSpan.FromMinutes(Math.Round((LengthTs.TotalMinutes / 2), 0));
                    NightPart1LastTime = Start + NightPart1TS;
                    NightPart2FirstTime = Start + NightPart1TS;
                    NightPart2TS = LengthTs - NightPart1TS;
                }

                PutSchemaIntervalRecord(wr, Start, NightPart1LastTime, NightPart1TS, r);
                PutSchemaIntervalRecord(wr, NightPart2FirstTime, End, NightPart2TS, r);
            }
            else
            {	//no prorating needed, just put the length given as parameter
                // A length under 24 hours that matches the span is written unchanged as one block.
                PutSchemaIntervalRecord(wr, Start, End, LengthTs, r);
            }
        }
        /// <summary>
        /// Answers false to the base class's per-day grouping switch for schedule files.
        /// </summary>
        protected override Boolean GroupSchemaFileGroupPerDay()
        {
            return false;
        }
        #endregion
        #region Verify Payroll system

        /// <summary>
        /// Accepts a code of at most four characters that starts with A, L or P and is followed by
        /// text DataField.IsNumeric accepts. mess is empty on success; otherwise it explains the
        /// first rule that failed. L1234 fails on length and X123 on the prefix. PutPayrollRecord
        /// relies on the same first-letter convention.
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
        {
            bool ret = true;
            if (ac.Code.Length > 4)
            {
                ret = false;
                mess = String.Format("Account code ({0}) is longer than the maximum of 4 characters!", ac.Code);
            }
            else if (ac.Code.Substring(0, 1) != "A"
                && ac.Code.Substring(0, 1) != "L"
                && ac.Code.Substring(0, 1) != "P")
            {
                ret = false;
                mess = String.Format("Account code ({0}) must begin with 'A', 'L' or 'P'!", ac.Code);
            }
            else if (!DataField.IsNumeric(ac.Code.Substring(1)))
            {
                ret = false;
                mess = String.Format("Account code ({0}) must be numeric after 'A', 'L' or 'P'!", ac.Code);
            }
            else
            {
                mess = "";
            }
            return ret;
        }

        /// <summary>
        /// Explicit interface members that forward to the base class's OUId and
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
            get { return this.OrganizationalUnitList; }
        }
        #endregion
        #endregion
    }
}
