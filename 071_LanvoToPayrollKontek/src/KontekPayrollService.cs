/*
 * Turns time-reporting data into two XML rowset files for a payroll system: one with wage and
 * absence transactions, and one with hours per day. PayrollAction loads the resource memberships
 * for the chosen identifiers and period. It then hands them to the base class's file builders,
 * which call back into the overrides here for headers, rows, footers and checks. Options are read
 * once in the constructor and shared by SalaryPeriod and both file runs. The schema file is only
 * produced when the payroll file's result does not start with "*".
 */
using System;
using System.IO;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.Kontek
{
	/// <summary>
	/// PayrollSystem for Kontek Lön™
	/// </summary>
	public class KontekPayrollService : LanvoTo.Payroll.Base.PayrollBase, IPayrollSystem
	{
		/// <summary>
		/// Transaction-type codes written into the Transtyp attribute of each payroll row;
		/// TransType picks between them.
		/// </summary>
		private const string transABSENCE = "3";
		private const string transADDITIONAL = "1";

		// Global local variabels

		private IResourceMembershipService resourceMembershipService;
		private IAccountGroupService accountGroupService;
		/// <summary>
		/// Options deserialized from the configuration, or the defaults if that fails; SalaryPeriod
		/// and both file runs read it.
		/// </summary>
		private PayrollBaseOptions Options;

		#region Private methods

        public KontekPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
			: base( configuration)
		{
			Information("Löneöverföring initierad för " + configuration.Name);

			InitializeStandardAccountType2TransType();
			
			this.resourceMembershipService = resourceMembershipService;
			this.accountGroupService = accountGroupService;

			// When deserializing fails, the error goes to the console and the defaults are used;
			// only the success path assigns payrollBaseConfig.
			try
			{
				Options = base.DeSerialize<PayrollBaseOptions>(configuration.Options);
				payrollBaseConfig = Options.Config;
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name);
				Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
				Options = PayrollBaseOptions.Default;
			}
		}

		private void InitializeStandardAccountType2TransType()
		{
		}

		/// <summary>
		/// Sick and ParentalLeaveSick become the absence code "3"; every other standard account
		/// type becomes "1". For example, a Sick account gives Transtyp='3'.
		/// </summary>
		private string TransType(StandardAccountType standardAccountType)
		{
			if (standardAccountType == StandardAccountType.Sick || standardAccountType == StandardAccountType.ParentalLeaveSick)
				return transABSENCE;
			else
				return transADDITIONAL;
		}

		#endregion

		#region Implementation of IPayrollSystem

		/// <summary>
		/// Builds a new period from the user's saved interval on every read, so changes to Options
		/// show up at once.
		/// </summary>
		public ViewPeriod SalaryPeriod
		{
			get
			{
				return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
			}
		}

		public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
		{
			// One start timestamp is taken here and passed to both file builders, so the two files
			// share the same run time.
			DateTime StartCmp = System.DateTime.Now;

			ResourceMembership[] resourceMemberships = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);

			string ret = "";

			Information(string.Format("Startar lönekörning för {0}",this.configuration.Name));
			ret = MakePayrollFiles(resourceMemberships, salaryPeriod, StartCmp, resourceMembershipService, PayrollSchemaPlacement.Within, Options);
            // A result starting with "*" marks a failed payroll run, and the schema file is then
            // skipped. Otherwise the schema result is appended to the payroll result.
            if (!ret.StartsWith("*"))
            {
                ret += MakeSchemaFiles(resourceMemberships, salaryPeriod, StartCmp, resourceMembershipService, Options);
            }

			Information(string.Format("Avslutar lönekörning för {0}" , configuration.Name));

			return ret;
		}

		/// <summary>
		/// Explicit interface members that just forward to the base class values.
		/// </summary>
		Identifier[] IPayrollSystem.OUId
		{
			get
			{
				return base.OUId;
			}
		}

		OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
		{
			get
			{
				return base.OrganizationalUnitList;
			}
		}

		#endregion

		#region Overriden methods from class PayrollBase

		/// <summary>
		/// Writes the rowset header for the payroll file, declaring twelve attributes for each
		/// Tidtransar row, and opens rs:data. EndPayroll closes it, so the rows must be written
		/// between these two calls.
		/// </summary>
		protected override void InitialPayroll(StreamWriter wr)
		{
			wr.WriteLine("<?xml version='1.0' encoding='ISO-8859-1'?>");
			wr.WriteLine("<xml xmlns:s='uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882'");
			wr.WriteLine("     xmlns:dt='uuid:C2F41010-65B3-11d1-A29F-00AA00C14882'");
			wr.WriteLine("     xmlns:rs='urn:schemas-microsoft-com:rowset'");
			wr.WriteLine("     xmlns:z='#RowsetSchema'>");
			wr.WriteLine("  <s:Schema id='RowsetSchema'>");
			wr.WriteLine("    <s:ElementType name='Tidtransar' content='eltOnly'>");
			wr.WriteLine("      <s:AttributeType name='Transtyp' rs:number='1' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='AnstId' rs:number='2' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='string' dt:maxLength='4'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Kod' rs:number='3' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='DatumFrom' rs:number='4' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='DatumTom' rs:number='5' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Antal' rs:number='6' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='float' dt:maxLength='8' rs:precision='15'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Apris' rs:number='7' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='float' dt:maxLength='8' rs:precision='15'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Belopp' rs:number='8' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='float' dt:maxLength='8' rs:precision='15'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Konto' rs:number='9' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='string' dt:maxLength='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Kostnadsstalle' rs:number='10' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='string' dt:maxLength='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Objekt' rs:number='11' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='string' dt:maxLength='10'/>");
			wr.WriteLine("      </s:AttributeType>");
            wr.WriteLine("      <s:AttributeType name='Omfattning' rs:number='12' rs:nullable='true' rs:write='true'>");
            wr.WriteLine("        <s:datatype dt:type='float' dt:maxLength='8' rs:precision='15'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:extends type='rs:rowbase'/>");
			wr.WriteLine("    </s:ElementType>");
			wr.WriteLine("  </s:Schema>");
			wr.WriteLine("  <rs:data>");
		}

		protected override void EndPayroll(StreamWriter wr)
		{
			wr.WriteLine("  </rs:data>");
			wr.WriteLine("</xml>");
		}

		/// <summary>
		/// Writes one Tidtransar row for a summed account group and returns details describing the
		/// same transaction. Both dates use the eight-digit year-month-day form, which matches the
		/// int type declared for DatumFrom and DatumTom.
		/// </summary>
		protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter  wr, PayrollAccountGroupingSums ag, ResourceMembership r)
		{
			string obj = "";
			string strDatefrom = String.Format("{0:yyyyMMdd}", ag.AccountStartDate);
			string strDateTom = String.Format("{0:yyyyMMdd}", ag.AccountLastDate);
			string AntalStr = "";
			string omf = "";
			string transTyp = TransType( ag.AccountStandardType);
			
            string costCentre = "";
            // This first value is overwritten by every branch of the switch below that does not
            // throw.
            costCentre = r.GetCostCentre("XXXXXXXXXX");

			switch (ag.AccountCode.CostCentreMode)
			{
				// None clears the cost centre. OneInDay and OneInPeriod clear it only for the
				// employee's home cost centre, and otherwise take it from the membership. Split
				// always takes it from the membership. Any other mode throws, so no row is
				// written.
				case PayrollAccountCodeCostCentreCodeMode.None:         // 0 - Ingen hänsyn till kostnadsställe ska göras
                    costCentre = "";
					break;
				case PayrollAccountCodeCostCentreCodeMode.OneInDay:     // 1 - Max ett kostnadsställe ska ges per dag                                        
				case PayrollAccountCodeCostCentreCodeMode.OneInPeriod:  // 3 - Max ett kostnadsställe ska ges per löneperiod
					if (r.IsHomeCostCentre)
                        costCentre = "";
					else
                        costCentre = r.GetCostCentre("XXXXXXXXXX");
					break;
                case PayrollAccountCodeCostCentreCodeMode.Split:        // 2 - Kostnaden ska fördelas på flere kostnadsställen
                    costCentre = r.GetCostCentre("XXXXXXXXXX");
                    break;
				default:
					throw new ArgumentException("CostCentreMode value unknown.");
				}

			// Utifrån arbetat tid formar vi antal som ska skickas
			
			if (ag.AccountCode.Unit == PayrollAccountCodeUnit.Percent)	
			{
				// Percent accounts write Omfattning and no cost centre; the cost centre chosen
				// above is only used in the Antal branch.
				DataField Fld5 = new DataField("Omfattning",0,"D",' ',".");
				omf =  Fld5.FormAccountPercent(ag);
				wr.WriteLine("    <z:Tidtransar Transtyp='{0}' AnstId='{1}' Kod='{2}' DatumFrom='{3}' DatumTom='{4}' Omfattning='{5}' />", 
					transTyp, r.Employment.Employee.EmployeeNumber.ToString(), ag.AccountCode.Code, 
					strDatefrom, strDateTom, omf);
				obj = omf;
			}
			else
			{
				// All non-percent units write the formatted time as Antal, together with the cost
				// centre.
				DataField Fld2 = new DataField("Antal",0,"D",' ',".");
				AntalStr = Fld2.FormAccountTime(ag);
				wr.WriteLine("    <z:Tidtransar Transtyp='{0}' AnstId='{1}' Kod='{2}' DatumFrom='{3}' DatumTom='{4}' Antal='{5}' Kostnadsstalle='{6}' />", 
					transTyp, r.Employment.Employee.EmployeeNumber.ToString(), ag.AccountCode.Code, 
					strDatefrom, strDateTom, AntalStr, costCentre);
				obj = AntalStr;
			}
			// The returned details reuse the exact string written to the file as Amount, so the
			// recorded transaction matches the exported row.
			PayrollTransactionDetails p = new PayrollTransactionDetails();
			p.AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id);
			p.EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id);
			p.OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id);

			p.Amount = obj;
			p.Unit = ag.AccountCode.Unit;
			p.WageType = ag.AccountCode.Code;
			p.From = ag.AccountStartDate;
			p.To = ag.AccountLastDate;
			return p;
		}

		/// <summary>
		/// Header for the schema file, with four attributes per row: Transtyp, AnstId, Datum and
		/// Timmar. EndSchema closes it.
		/// </summary>
		protected override void InitialSchema(StreamWriter wr)
		{
			wr.WriteLine("<?xml version='1.0' encoding='ISO-8859-1'?>");
			wr.WriteLine("<xml xmlns:s='uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882'");
			wr.WriteLine("     xmlns:dt='uuid:C2F41010-65B3-11d1-A29F-00AA00C14882'");
			wr.WriteLine("     xmlns:rs='urn:schemas-microsoft-com:rowset'");
			wr.WriteLine("     xmlns:z='#RowsetSchema'>");
			wr.WriteLine("  <s:Schema id='RowsetSchema'>");
			wr.WriteLine("    <s:ElementType name='Tidtransar' content='eltOnly'>");
			wr.WriteLine("      <s:AttributeType name='Transtyp' rs:number='1' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='AnstId' rs:number='2' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='string' dt:maxLength='4'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Datum' rs:number='3' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='int' dt:maxLength='4' rs:precision='10'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:AttributeType name='Timmar' rs:number='4' rs:nullable='true' rs:write='true'>");
			wr.WriteLine("        <s:datatype dt:type='float' dt:maxLength='8' rs:precision='15'/>");
			wr.WriteLine("      </s:AttributeType>");
			wr.WriteLine("      <s:extends type='rs:rowbase'/>");
			wr.WriteLine("    </s:ElementType>");
			wr.WriteLine("  </s:Schema>");
			wr.WriteLine("  <rs:data>");
		}

		protected override void EndSchema(StreamWriter wr)
		{
			wr.WriteLine("  </rs:data>");
			wr.WriteLine("</xml>");
		}

        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            // Duration() makes the span positive. The hours are rounded to two decimals, and any
            // comma decimal separator is swapped for a dot. For example, a span of -1h30m becomes
            // 1.5 hours, formats as "1,50" under a comma culture, and ends up as "1.50".
            string Amount = String.Format("{0:0.00}", Math.Round(AmountTS.Duration().TotalHours, 2)).Replace(",", ".");
            PutSchemaIntervalRecord(wr, Start, End, Amount, r);
        }

		protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, string Length, ResourceMembership r)
		{
			string strDateFrom = String.Format("{0:yyyyMMdd}", Start);
			// Every schema row uses Transtyp 10 and only the date of Start; End is not written.
			wr.WriteLine("    <z:Tidtransar Transtyp='10' AnstId='{0}' Datum='{1}' Timmar='{2}'/>",
				r.Employment.Employee.EmployeeNumber.ToString(), strDateFrom, Length);
		}

		protected override bool GroupSchemaFileGroupPerDay()
		{
			// Asks the base class to group schema records per day.
			return true;
		}

		protected override void PayrollVerifyStatisticsReturnMessage(ref bool ret, ref string StatisticsMessage)
		{
			// A failed check whose message starts with "+" is turned into a pass. The text is
			// rewritten to say the run will continue and logged as a warning. Any other non-empty
			// message is logged as an error, even when ret is already true.
			if (ret == false && StatisticsMessage.StartsWith("+")) 
			{
				ret = true;
				StatisticsMessage = StatisticsMessage.Replace("will not continue", "will continue");
				Warning(StatisticsMessage);
			} 
			else
			{
				if (StatisticsMessage.Length > 0) 
					Error(StatisticsMessage);
			}
		}

		protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
		{
			bool OK = true;

			// Codes must be numeric because the Kod attribute is declared as int in the payroll
			// schema. The out message is set on both paths, and is empty when the code is
			// accepted.
			if (!DataField.IsNumeric(ac.Code))
			{
				OK = false;
                mess = string.Format("Account code ({0}) must be numeric!", ac.Code);
			}
			else
			{
				mess = "";
			}

			return OK;
		}


		#endregion
	}
}
