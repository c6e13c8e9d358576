/*
 * Produces fixed-width payroll export lines for the POL Logica payroll system and builds the
 * editor for its settings. POL_LogicaPayrollService reads its options when it is constructed,
 * parses three field layout strings, and passes a run to the base class's MakePayrollFiles. The
 * Put... overrides share instance state: a begin call builds a header prefix, interval and record
 * calls queue entries in lists, and the matching end call writes the header plus queued entries
 * and clears the lists. The code relies on that begin–entries–end order for each resource.
 * POL_LogicaPayrollServiceControl creates service instances with their resolved components, and
 * POL_LogicaPayrollEditor describes the options object, including how to upgrade options saved in
 * the older base format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using LanvoTo.Payroll.Base;
using LanvoTo.FileExport.Formatting;

namespace LanvoTo.Payroll.POL_Logica
{
	/// <summary>
	/// Snapshot of the payroll configuration and current options that StoreParameters serializes to
	/// a file.
	/// </summary>
	public class PayrollParameters
	{
		public Identifier[] Id;
		public string Name;
		public string Type;
		public PayrollAccountCode[] AccountCodes;
		public POL_LogicaPayrollOptions Options;
	}
	
	public class POL_LogicaPayrollService : PayrollBase, IPayrollSystem
	{
		/// <summary>
		/// Parsed layouts, all filled once in the constructor: flds131 describes one time entry of
		/// a 131 line, and the other two describe the header prefixes of 131 and 128 lines.
		/// </summary>
		private List<DataField> flds131 = new List<DataField>();
		private List<DataField> fldsStart131 = new List<DataField>();
		private List<DataField> fldsStart128 = new List<DataField>();
		
		
		/// <summary>
		/// Each '|'-separated entry is a field name followed by ';'-separated settings that
		/// DataField.LoadDataFields parses. Names must match the case labels in
		/// FormatStartTransaction or PutPayrollRecord. An unmatched name gets an empty FormString
		/// in headers and adds nothing to time entries.
		/// </summary>
		private const string start131 = "Transaktionstyp;3;R;0|Företagsnummer;5;R;0|Tjänsteställe;7;R;|Anställningsnummer;10;R;0|År;2;R;0|Period;2;R;0|Konto;8;R;";
		private const string descr131 = "Tid;4;R|Löneart;3;R;|Dag;2;R;0|Kod;1;R;|Sluttecken;1;R;";
		private const string start128 = "Transaktionstyp;3;R;0|Företagsnummer;5;R;0|Tjänsteställe;7;R;|Anställningsnummer;10;R;0|År;2;R;0|Period;2;R;0|Avvikande;1;R;|Konto;7;R;";
		
		
		private IResourceMembershipService resourceMembershipService;
		private IAccountGroupService accountGroupService;
		

		private PayrollBaseOptions OptionsOld;
		private POL_LogicaPayrollOptions Options;

		/// <summary>
		/// Header prefixes rebuilt at each begin call and reused as the start of every line written
		/// at the matching end call.
		/// </summary>
		private string transStart128 = String.Empty;
		private string transStart131 = String.Empty;
		/// <summary>
		/// Holds only the last formatted interval; the list below is what gets written.
		/// </summary>
		private string schemaTrans = String.Empty;
		/// <summary>
		/// Pending entries for the current resource: schema intervals, non-L time entries and L
		/// wage entries. Each end call empties its lists.
		/// </summary>
		List<string> schemaTransList = new List<string>();
		List<string> trans1List = new List<string>();
		List<string> trans3List = new List<string>();

        /// <summary>
        /// Options are read in three steps: first as the current options type, then as a stored
        /// PayrollBaseOptions converted with empty year, period and company, and otherwise as the
        /// defaults. The first failure is logged as a warning and the second as information, so
        /// stored options that cannot be read do not stop construction.
        /// </summary>
        public POL_LogicaPayrollService(LanvoTo.WebTime.Bocif.PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);

            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            try
            {
                Options = DeSerialize<POL_LogicaPayrollOptions>(configuration.Options);
            }
            catch (Exception eop)
            {
                Warning(String.Format("Exception DeSerialize Options for {1} payroll system: {0}", eop.Message, configuration.Name));
                try
                {
                    this.OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);

                    Options = new POL_LogicaPayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    Options.UserSelection = new POL_LogicaPayrollSelection("", "", "", OptionsOld.UserSelection);
                }
                catch (Exception eop2)
                {
                    Information(String.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", eop2.Message, configuration.Name));
                    Options = POL_LogicaPayrollOptions.Default;
                }
            }
            
                
            // Gives the base class the config and selection before any run.
            payrollBaseConfig = Options.Config;
            payrollBaseSelection = Options.UserSelection;

            // A layout string that fails to parse throws, so no service is created with an
            // unusable layout.
            if ((DataField.LoadDataFields(start131, ref fldsStart131)) == false)
            {
                throw new Exception("Invalid field list for transaction type 131");
            }

            if ((DataField.LoadDataFields(descr131, ref flds131)) == false)
            {
                throw new Exception("Invalid field list for transaction type 131");
            }
            if ((DataField.LoadDataFields(start128, ref fldsStart128)) == false)
            {
                throw new Exception("Invalid field list for schematransaction type 128");
            }
		}


		/// <summary>
		/// Writes the configuration and options to a file that the base class names from the
		/// period, a 'Parameters' tag, the .xml.gz extension and the given time.
		/// </summary>
		private void StoreParameters(ViewPeriod salaryPeriod, DateTime at)
		{
			string nn = base.CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);
			PayrollParameters pp = new PayrollParameters()
				{
					AccountCodes = this.configuration.AccountCodes,
					Id = this.configuration.Id,
					Name = this.configuration.Name,
					Type = this.configuration.Type,
                    Options = this.Options
				};

			PayrollBase.Serialize<PayrollParameters>(pp, nn);
		}
		
		/// <summary>
		/// Built anew on every read from the selection's interval, so it follows later changes to
		/// Options.UserSelection.
		/// </summary>
		public ViewPeriod SalaryPeriod
		{
			get
			{
                 return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
			}
		}
	
		/// <summary>
		/// Fetches the memberships for the given ids over the period using the base class's include
		/// settings, then runs the base file generation with the schema placed first. The options
		/// are copied into the base options type for that call. A failure while copying is logged
		/// and returned as the result string instead of being thrown.
		/// </summary>
		public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
		{
			// The current time is passed on to MakePayrollFiles as the run time.
			DateTime yearMonth = DateTime.Now;
			ResourceMembership[] rml = this.resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
			string ret = "";
			Information(String.Format("Startar lönekörning för {0}", configuration.Name));
			PayrollBaseOptions o;
			
			try
			{
				o = new PayrollBaseOptions();
				o.Config = Options.Config;
				o.dummyId = Options.dummyId;
				o.InstanceName = Options.InstanceName;
				o.UserSelection = Options.UserSelection;
			}
			catch (Exception ex)
			{
				Error(ex.Message);
				return ex.Message;
			}
            ret = MakePayrollFiles(rml, salaryPeriod, yearMonth, resourceMembershipService, PayrollSchemaPlacement.First, o, null);
			Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
            return ret;
		}

		/// <summary>
		/// Starts a 128 schema line for the resource. The header is kept in transStart128 until
		/// PutSchemaEndSchemaRecord uses it.
		/// </summary>
		protected override void PutSchemaBeginSchemaRecord(System.IO.StreamWriter wr, Workday wd, ResourceMembership r)
		{
			this.FormatStartTransaction("128", ref transStart128, wd, r);
		}
		/// <summary>
		/// Queues one entry per interval: hours without padding, minutes as two digits, the start
		/// day as two digits, then '1+'. For 7 h 30 min starting on the 5th, the entry is '730' +
		/// '05' + '1+' = '730051+'; with 10 h it is one character longer. Intervals with zero hours
		/// and zero minutes are skipped.
		/// </summary>
		protected override void PutSchemaIntervalRecord(System.IO.StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
		{
			schemaTrans = String.Empty;
			if (AmountTS.Hours.ToString().Equals("0") && AmountTS.Minutes.ToString().Equals("0"))
			{
				return;
			}
			schemaTrans = String.Format("{0:0}{1:00}", AmountTS.Hours, AmountTS.Minutes);
            // Formatting a string with {0:00} leaves it unchanged, so PadLeft does the padding:
            // day 5 becomes '05'.
            string dd = String.Format("{0:00}", Start.Day.ToString());
            dd = dd.PadLeft(2, '0');
            schemaTrans = schemaTrans + dd + "1+";
            schemaTransList.Add(schemaTrans);
		}

		/// <summary>
		/// Writes the header followed by queued entries and starts a new line after the entry at
		/// index 10, 20 and so on. The first line therefore carries eleven entries and each later
		/// line ten. With 25 entries, entries 0–10, 11–20 and 21–24 go on three lines. The length
		/// check writes the last line only if it holds an entry, so nothing is written for a
		/// resource with no intervals.
		/// </summary>
		protected override void PutSchemaEndSchemaRecord(System.IO.StreamWriter wr, ResourceMembership r)
		{
			string tmp = transStart128;
			if (schemaTransList.Count > 0)
			{
				for (int i = 0; i < schemaTransList.Count; i++)
				{
					tmp += schemaTransList[i].ToString();
					if (i > 0 && i % 10 == 0)
					{
						wr.WriteLine(tmp);
						tmp = transStart128;
					}
				}
				if (tmp.Length > transStart128.Length)
				{
					wr.WriteLine(tmp);
				}
			}
            schemaTrans = String.Empty;
            schemaTransList.Clear();
		}
        /// <summary>
        /// Rebuilds the given header string from the chosen layout, walking its fields in order so
        /// the output follows the layout string. Company and employee number go through FormString.
        /// Every other field, including any name not listed, is formatted from empty text, except
        /// year and period.
        /// </summary>
        private void FormatStartTransaction(string transTyp, ref String trans, Workday wd, ResourceMembership r)
        {
            List<DataField> flds;
            if (transTyp == "128")
            {
                flds = fldsStart128;
            }
            else
            {
                flds = fldsStart131;
            }
            trans = String.Empty;

            foreach (DataField fld in flds)
            {
                switch (fld.Name)
                {
                    case "Transaktionstyp":
                        if (transTyp == "128")
                        {
                            trans += fld.FormString(String.Format("{0}", "128"));
                        }
                        else
                        {
                            trans += fld.FormString(String.Format("{0}", "131"));
                        }
                        break;
                    case "Företagsnummer":
                        trans += fld.FormString(String.Format("{0}", Options.UserSelection.company));
                        break;
                    case "Tjänsteställe":
                        trans += fld.FormString("");
                        break;
                    case "Anställningsnummer":
                        trans += fld.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                        break;
                    case "År":
                        // Year and period are appended without FormString, so the stored string's
                        // length sets their width. A null value adds nothing, because
                        // concatenating null yields an empty string.
                        trans += Options.UserSelection.year;
                        break;
                    case "Period":
                        trans += Options.UserSelection.period;
                        break;
                    case "Avvikande":
                        trans += fld.FormString("");
                        break;
                    case "Konto":
                        trans += fld.FormString("");
                        break;
                    default:
                        trans += fld.FormString("");
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the 131 header prefix for the resource; the end call uses it for both kinds of
        /// time entry.
        /// </summary>
        protected override void PutPayrollBeginResourceRecord(System.IO.StreamWriter wr, Workday wd, ResourceMembership r)
		{
            FormatStartTransaction("131", ref transStart131, wd, r);
		}

		/// <summary>
		/// Writes queued non-L entries first, then L entries, each group on its own lines behind
		/// the same 131 header. Non-L lines break after index 10, 20, …, giving eleven entries on
		/// the first line and ten after. L lines break after index 7, 14, …, giving eight on the
		/// first line and seven after. Both lists are cleared afterwards.
		/// </summary>
		protected override void PutPayrollEndResourceRecord(System.IO.StreamWriter wr, ResourceMembership r)
		{
			string tmp = transStart131;

			if (trans1List.Count > 0)
			{
				for (int i = 0; i < trans1List.Count; i++)
				{
					tmp += trans1List[i].ToString();
					if (i > 0 && i % 10 == 0)
					{
						wr.WriteLine(tmp);
						tmp = transStart131;
					}
				}
				if (tmp.Length > transStart131.Length)
				{
					wr.WriteLine(tmp);
				}
			}

			// Resetting here keeps L entries from sharing a line with non-L entries.
			tmp = transStart131;

			if (trans3List.Count > 0)
			{
				for (int i = 0; i < trans3List.Count; i++)
				{
					tmp += trans3List[i].ToString();
					if (i > 0 && i % 7 == 0)
					{
						wr.WriteLine(tmp);
						tmp = transStart131;
					}
				}
				if (tmp.Length > transStart131.Length)
				{
					wr.WriteLine(tmp);
				}
			}
			tmp = String.Empty;
			trans1List.Clear();
			trans3List.Clear();
		}

		/// <summary>
		/// Formats one account sum as a line entry, chosen by the first letter of the account code.
		/// A code starting with 'L' builds time, wage code, day, '3', '+' in trans3List; any other
		/// code builds time, day, '1', '+' in trans1List. Fields of flds131 with no case here add
		/// nothing. The returned details carry the time text, after the space trim, as Amount.
		/// </summary>
		protected override PayrollTransactionDetails PutPayrollRecord(System.IO.StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
		{
			string fulltime = "";
			List<DataField> flds = flds131;
			string foo = string.Empty;
			string foo2 = String.Empty;

	        foreach (DataField fld in flds)
            {
                switch (fld.Name)
                {
                    case "Tid":
                        // If the formatted time starts with a space, the space is dropped and the
                        // next three characters are kept, so ' 730' becomes '730'.
                        string s = fld.FormAccountTime(ag);
                        string tmp = s.Substring(0,1);
                        fulltime = s;

        		        if (tmp.Equals(" "))
                        {
                            s = fulltime = s.Substring(1, 3);
                        }

		                if( ag.AccountCode.Code.Substring(0,1) == "L")
		                {
			                foo2 += s;
		                }
		                else
		                {
			                foo += s;		
		                }
                    break;

                    case "Löneart":
		                // Only "L" items carry the wage code. It is the characters after the
		                // letter, at most three since codes are at most four characters long.
		                if( ag.AccountCode.Code.Substring(0,1) == "L")
		                {
			                foo2 += fld.FormString(ag.AccountCode.Code.Substring(1));
		                }
                    break;
                    
                    case "Dag":
		                // Day of AccountStartDate, for example the 5th, passed through FormString
		                // with the Dag field's settings.
		                if( ag.AccountCode.Code.Substring(0,1) == "L")
		                {
			                foo2 += fld.FormString(ag.AccountStartDate.Day.ToString());
		                }
                        else
		                {
			                foo += fld.FormString(ag.AccountStartDate.Day.ToString());		
		                }
                    break;
                    
                    // The code character is 3 for L entries and 1 for the others, matching the '1'
                    // that schema intervals carry.
                    case "Kod":
		                if( ag.AccountCode.Code.Substring(0,1) == "L")
		                {
			                foo2 += "3";
		                }
                        else
		                {
			                foo += "1";		
		                }
                    break;
                    
                    case "Sluttecken":
		                if( ag.AccountCode.Code.Substring(0,1) == "L")
		                {
			                foo2 += "+";
		                }
                        else
		                {
			                foo += "+";		
		                }
                    break;
                }
            }


			// The same first-letter test picks the list, so each entry lands in the group its
			// format was built for.
			if( ag.AccountCode.Code.Substring(0,1) == "L")
			{
				trans3List.Add(foo2);
			}
			else
			{
				trans1List.Add(foo);		
			}

			return new PayrollTransactionDetails()
			{
				AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier(),
				EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier(),
				OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier(),
				Amount = fulltime,
				Unit = ag.AccountCode.Unit,
				WageType = ag.AccountCode.Code,
				From = ag.AccountStartDate,
				To = ag.AccountLastDate
			};
		}

		/// <summary>
		/// Accepts codes of at most four characters that begin with 'N' or 'L' and whose remainder
		/// passes DataField.IsNumeric. Checks run in order and stop at the first failure, so
		/// 'X12345' reports the length error rather than the letter error. mess is set on every
		/// path.
		/// </summary>
		protected override bool PayrollVerifyAccountCode(LanvoTo.WebTime.Bocif.PayrollAccountCode ac, out string mess)
		{
            bool status = true;
            if (ac.Code.Length > 4)
            {
				status = false;
				mess = String.Format("Account code ({0}) is longer than the maximum of 4 characters!", ac.Code);
			}
            else if (ac.Code.Substring(0, 1) != "N" && ac.Code.Substring(0, 1) != "L")
            {
                status = false;
                mess = String.Format("Account code ({0}) must begin with 'N' or 'L'!", ac.Code);
            }
            else if (DataField.IsNumeric(ac.Code.Substring(1)) == false)
            {
                status = false;
                mess = String.Format("Account code ({0}) must be numeric after 'N' or 'L'!", ac.Code);
            }
            else
            {
                mess = "";
            }
            return status;
		}
		/// <summary>
		/// The explicit interface members return the base class values.
		/// </summary>
		Identifier[] IPayrollSystem.OUId
		{
			get { return base.OUId; }
		}

		OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
		{
			get { return base.OrganizationalUnitList; }
		}
	}


	/// <summary>
	/// Options of one configured instance. The editor's field descriptions name these members by
	/// string, so the two must stay in step.
	/// </summary>
	public class POL_LogicaPayrollOptions
	{
        public Int32? dummyId;
		public String InstanceName;
        public POL_LogicaPayrollSelection UserSelection;
        public PayrollBaseConfig Config;

		/// <summary>
		/// Returns a new object on each read: instance name 'Parameters', the base default config,
		/// and a selection with empty year, period and company.
		/// </summary>
		public static POL_LogicaPayrollOptions Default
		{
			get
			{
                return new POL_LogicaPayrollOptions()
				{
					InstanceName = "Parameters",
					Config = PayrollBaseConfig.Default,
                    UserSelection = POL_LogicaPayrollSelection.Default
				};
			}
		}
	}

    /// <summary>
    /// Adds year, period and company to the base selection. FormatStartTransaction writes company
    /// through the Företagsnummer field and appends year and period as stored.
    /// </summary>
    public class POL_LogicaPayrollSelection : PayrollBaseSelection
	{
        public string period;
   		public string year;
        public string company;

		/// <summary>
		/// Leaves year, period and company null.
		/// </summary>
		public POL_LogicaPayrollSelection()
		{
		}

		/// <summary>
		/// Used by Default; chains to the public constructor with the base default selection.
		/// </summary>
		private POL_LogicaPayrollSelection(string year, string period, string company)
            : this(year, period, company, PayrollBaseSelection.Default)
		{
		}

        /// <summary>
        /// Takes the base part from baseSelection through the base constructor. It is used when
        /// options saved in the older base format are upgraded.
        /// </summary>
        public POL_LogicaPayrollSelection(string year, string period, string company, PayrollBaseSelection baseSelection)
            : base(baseSelection)
		{
			this.year = year;
			this.period = period;
            this.company = company;
		}

        public static POL_LogicaPayrollSelection Default
		{
			get
			{
                return new POL_LogicaPayrollSelection("", "", "");
			}
		}
	}

	/// <summary>
	/// Registers the POL Logica payroll type under its service URI and builds service instances and
	/// editors for it.
	/// </summary>
	public class POL_LogicaPayrollServiceControl : PayrollBaseControl
	{
		const string serviceUri = "LanvoTo.zalnebex.se/Payroll/POL_Logica";
		const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
		const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

		public POL_LogicaPayrollServiceControl() : base(serviceUri)
		{
            UriEditor = "LanvoTo.zalnebex.se/Payroll/POL_Logica/Editor";
            Menu = "Lönesystem/POL Logica";
            MenuTextId = "Text_Editor_Helper_Menu_POL_Logica";
        
            customAction = new CustomAction(PayrollAction);
        }

        /// <summary>
        /// setup, start and stop only call the base class.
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

		/// <summary>
		/// The reported version comes from this assembly's version at run time.
		/// </summary>
		public override PayrollSystemTypeIdentifier GetIdentifier()
		{
			var psti = new PayrollSystemTypeIdentifier()
			{
				Name = "POL_Logica Lön",
				Uri = serviceUri,
				Version = this.GetType().Assembly.GetName().Version.ToString()
			};
			return psti;
		}

		/// <summary>
		/// Resolves the membership and account group services by their component URIs. The
		/// transaction service is set through an object initializer, so it is assigned after the
		/// constructor has run.
		/// </summary>
		public override IPayrollSystem CreatePayrollSystem(LanvoTo.WebTime.Bocif.PayrollSystem configuration)
		{
            return new POL_LogicaPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri), getLocalComponent<IAccountGroupService>(accountGroupUri))
			{
				PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService"),
			};
		}

        /// <summary>
        /// Builds the options editor under the editor URI with a '/parameters' suffix, wraps it in
        /// a client interface kept in clientInterfaceBaseConfiguration, and sets that interface up
        /// before returning it.
        /// </summary>
        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)
        {
            var editor = POL_LogicaPayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
            clientInterfaceBaseConfiguration = new SimpleClientInterface(master, editor);
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
            return clientInterfaceBaseConfiguration;
		}
        /// <summary>
        /// Delegates to POL_LogicaPayrollSelectionEditor, passing on the custom action and the
        /// organizational unit list editor.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            var edtr = new POL_LogicaPayrollSelectionEditor();
            return edtr.Create(uri, customAction, organizationalUnitListEditor);
        }
    }


	public class POL_LogicaPayrollEditor
	{
		/// <summary>
		/// Create the POL_LogicaPayroll service editor
		/// </summary>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			POL_LogicaPayrollEditor sce = new POL_LogicaPayrollEditor();
			return sce.Create(uri, userSelectionEditor, configEditor);
		}
        
        /// <summary>
        /// Uses the same two-step read as the service constructor: first the current options type,
        /// then a PayrollBaseOptions converted with empty year, period and company. Unlike the
        /// constructor, it returns null rather than the defaults when neither type can be read, and
        /// both failures are swallowed without logging.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            try
            {
                return editor.DeSerialize<POL_LogicaPayrollOptions>(s);
            }
            catch (Exception) { }
            try
            {
                var opt = editor.DeSerialize<PayrollBaseOptions>(s);
                return new POL_LogicaPayrollOptions()
                {
                    Config = opt.Config,
                    InstanceName = opt.InstanceName,
                    UserSelection = new POL_LogicaPayrollSelection("", "", "", opt.UserSelection)
                };
            }
            catch (Exception) { }
            return null;
        }
        
		/// <summary>
		/// Describes POL_LogicaPayrollOptions to the generic editor: how an item is named, upgraded
		/// and defaulted, its four fields, its two child editors and a save action.
		/// </summary>
		public SimpleClientEditor Create( string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			RegistrateExtraTypes.Registrate(typeof(POL_LogicaPayrollOptions));
			SimpleClientEditor sce = new SimpleClientEditor
			{
				ComponentUri = uri,
				Caption = "Löneöverföring Inställningar",
				ToolTip = "ToolTip",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription() { Key = "NameX" },
				ItemName = r => new PRITANEX.Shared.Items.TSString(((POL_LogicaPayrollOptions)r).InstanceName),
				ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions",
                TryUpgradeDeserialize = new TryUpgradeDeserialize( UpgradeUserSelection),
                NewDefaultValues = r => 
                {
                    // Defaults are produced only for a new item with null input; any other input
                    // throws ArgumentException.
                    if (r == null) return POL_LogicaPayrollOptions.Default;
                    throw new ArgumentException();
                }
			};
			sce.FieldGroupList = new List<SimpleClientEditorFieldGroup>()
			{
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Inställningar", 
					ToolTip = "toolTip",
					Collapsed = false,
					FieldList = new List<SimpleClientEditorFieldDescription>()
					{
				        new SimpleClientEditorFieldDescription 
						{
							// A hidden identity field. The service reads dummyId only to copy it
							// into the base options in PayrollAction.
							ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions", 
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
							ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions", 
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
								MaxLen = 4000 // Annars kan man inte skriva text-strängar i objektet
							}
						},
				        new SimpleClientEditorFieldDescription 
    					{
    						ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions", 
    						FieldName = "UserSelection", 
    						TSValueTypeName = "PRITANEX.Shared.Items.TSItemList", 
    						KeyValueList = "UserSelection", 
    						GetChildValues = r => 
    						{
    							// Exposes the selection as a list of zero or one item, empty when
    							// UserSelection is null.
    							List<object> l = new List<object>();
    							if (!object.ReferenceEquals(((POL_LogicaPayrollOptions) r).UserSelection, null))
    							{
									POL_LogicaPayrollSelection o = ((POL_LogicaPayrollOptions) r).UserSelection;
    								l.Add(o);
    							} 
    							return l;
    						},
    						ChildEditor = userSelectionEditor,
    						ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription
    						{
								Hidden=true,
								Predicate = new PRITANEX.Shared.Items.PredicateCollection()
    						}
    					},
				        new SimpleClientEditorFieldDescription 
    					{
    						ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions", 
    						FieldName = "Config", 
    						TSValueTypeName = "PRITANEX.Shared.Items.TSItemList", 
    						KeyValueList = "Config", 
    						GetChildValues = r => 
    						{
    							// Exposes the config as a list of zero or one item, empty when
    							// Config is null.
    							List<object> l = new List<object>();
    							if (!object.ReferenceEquals(((POL_LogicaPayrollOptions) r).Config, null))
    							{
									PayrollBaseConfig o=  ((POL_LogicaPayrollOptions) r).Config;
    								l.Add(o);
    							}
    							return l;
    						},
    						ChildEditor = configEditor,
    						ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription
    						{
								Hidden = true, 
								Predicate = new PRITANEX.Shared.Items.PredicateCollection()
    						}
    					}
					}
				},
			};

			// Fields in child editors
			sce.ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
			{
				new PRITANEX.Shared.Items.ReferenceValueDescription
				{
					// These KeyValueList names pair the two child editors with the UserSelection
					// and Config fields described above.
					Uri = userSelectionEditor.ComponentUri,
					KeyValueList = "UserSelection",
					One2Many = false,
					Predicate = new PRITANEX.Shared.Items.PredicateCollection()
				},
				new PRITANEX.Shared.Items.ReferenceValueDescription
				{
					Uri = configEditor.ComponentUri,
					KeyValueList = "Config",
					One2Many = false,
					Predicate = new PRITANEX.Shared.Items.PredicateCollection()
				}
			};

			// Fields in detailed child editors
			sce.DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
			{
			};

			// Actions
			sce.ActionList = new List<PRITANEX.Shared.Items.ActionDescription>
			{
				new PRITANEX.Shared.Items.ActionDescription
				{
					// The only action, a save, is offered to all members.
					Label = "Spara",
					Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.AllMember,
					ActOnPreloaded = true
				}
			};
			// Create the simple client editor and return it.
			return sce.CreateItemDescription();
		}
	}
}
