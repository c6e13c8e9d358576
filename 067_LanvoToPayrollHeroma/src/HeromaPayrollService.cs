/*
 * Turns payroll account groupings for each resource membership into two semicolon-separated export
 * files. Presence rows go to the stream the base class supplies, and absence rows go to a second
 * schedule file that this class opens and closes itself. The constructor reads the serialized
 * options and parses two field descriptor strings, which fix the columns and their order.
 * PayrollAction fetches the memberships and hands them to the base MakePayrollFiles.
 * InitialPayroll must run before any absence row is written, because it opens the second file.
 * EndPayroll closes that file and writes a closing record carrying _count, the number of presence
 * rows written in the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using LanvoTo.Items;
using LanvoTo.Payroll.Base;
using LanvoTo.FileExport.Formatting;
using System.Windows.Forms;

namespace LanvoTo.Payroll.Heroma
{
	/// <summary>
	/// Implements the payroll export by overriding the base class's InitialPayroll,
	/// PutPayrollRecord and EndPayroll hooks, and exposes the base OU data through IPayrollSystem.
	/// </summary>
	class HeromaPayrollService: PayrollBase, IPayrollSystem
	{
		/// <summary>
		/// Reset at the start of each PayrollAction and passed to MakePayrollFiles; the timestamps
		/// inside rows use DateTime.Now instead.
		/// </summary>
		private DateTime runTime = DateTime.Now;
		/// <summary>
		/// Parsed once by the constructor into Narvaroflds; the order of entries here is the column
		/// order of every presence row.
		/// </summary>
		private const string Narvarodescr = "Personnummer;12;R;0|IdNummer;4;R;0|Info;30;R;|Löneart;4;R;0|Antal;0;R;0;.|Apris;1;R;0|Belopp;1;R;0|FromDatum;10;D;-|TomDatum;10;D;-|Omgångsnummer;6;R;|SkapadTidpunkt;26;R;|Anmärkning;7;R;|Kontering;1;R;|Företag;10;R;|Bolag;10;R;|Tillägg;1;R;|Reseid;1;R;|Omfattning;1;R;|ATLTid;1;R;|LASdagar;1;R;|ArbIntyg;64;R;";
		/// <summary>
		/// Parsed once into Fronvaroflds; its eleven entries line up with the eleven header titles
		/// that InitialPayroll writes.
		/// </summary>
		private const string Fronvarodescr = "Personnummer;12;R;0|Namn;26;R;|Löneart;4;R;0|Benämning;31;L;|FromDatum;10;D;-|TomDatum;10;D;-|Omfattning;0;R;0;.|Arbetsdagar;5;R;|Timmar;0;R;0;.|TimmarMinuter;5;T;:|TimmarHundradel;0;R;0;.";
		private List<DataField> Narvaroflds = new List<DataField>();
		private List<DataField> Fronvaroflds = new List<DataField>();
		private IResourceMembershipService resourceMembershipService;
		private IAccountGroupService accountGroupService;
      private Dictionary<StandardAccountType, string> standardAccountType2TransType;
		private HeromaOptions _heromaOptions;
		/// <summary>
		/// Open only between InitialPayroll and EndPayroll; absence rows written outside that
		/// window have no open stream.
		/// </summary>
		private StreamWriter _extraWriter;
		/// <summary>
		/// Incremented once per presence row, when the SkapadTidpunkt field is formed, and reported
		/// in the closing record.
		/// </summary>
		private int _count;

		public HeromaPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
			: base(configuration)
		{
			Information(string.Format("Löneöverföring initierad för {0}", configuration.Name));
			// Builds the lookup before the options are read, so TransType works even if
			// deserialization fails below.
			InitializeStandardAccountType2TransType();
			this.resourceMembershipService = resourceMembershipService;
			this.accountGroupService = accountGroupService;

			// A failure here is only logged to the console, and construction continues.
			try
			{
				_heromaOptions = base.DeSerialize<HeromaOptions>(configuration.Options);
				this.payrollBaseConfig = _heromaOptions.Config;
				this.payrollBaseSelection = _heromaOptions.UserSelection;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", ex.Message, configuration.Name);
				System.Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
			}
			// A descriptor that DataField cannot parse makes the service impossible to construct,
			// instead of failing later during a run.
			if (!DataField.LoadDataFields(Narvarodescr, ref Narvaroflds))
			{
				throw new Exception("Invalid field list for transaction Narvarodescr");
			}
			if (!DataField.LoadDataFields(Fronvarodescr, ref Fronvaroflds))
			{
				throw new Exception("Invalid field list for transaction Fronvarodescr");
			}
			_count = 0;
		}

		/// <summary>
		/// Semester types become absence rows in the separate file; the listed remaining types
		/// become presence rows; any type not listed falls through to neither.
		/// </summary>
		private void InitializeStandardAccountType2TransType()
		{
			standardAccountType2TransType = new Dictionary<StandardAccountType, string>();
			standardAccountType2TransType.Add(StandardAccountType.Semester, "Frånvaro");
			standardAccountType2TransType.Add(StandardAccountType.Semester_VB, "Frånvaro");
			standardAccountType2TransType.Add(StandardAccountType.Full_Time, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Average_Based_Flex, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Flex, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Credit_Flex, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Debit_Flex, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Overtime, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Overtime_30, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Overtime_70, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.None, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Overtime_Non_Payable, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Leave_of_Absence, "Närvaro");
			standardAccountType2TransType.Add(StandardAccountType.Saldo_Day, "Närvaro");
		}

		/// <summary>
		/// Returns the mapped transaction kind, or a marker string that matches neither branch in
		/// PutPayrollRecord.
		/// </summary>
		private string TransType(StandardAccountType standardAccountType)
		{
			string transType = string.Empty;
			if (standardAccountType2TransType.TryGetValue(standardAccountType, out transType))
				return transType;
			return "Unknown transaction";
		}

		public ViewPeriod SalaryPeriod
		{
			get
			{
				// Built from the deserialized user selection, so it depends on the constructor
				// having read the options.
				return new ViewPeriod(_heromaOptions.UserSelection.IntervalStart,_heromaOptions.UserSelection.IntervalEnd);
			}
		}
		/// <summary>
		/// Returns whatever MakePayrollFiles reports, or the exception message if the options
		/// cannot be copied.
		/// </summary>
		public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
		{
			ResourceMembership[] ra = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
			// Resetting both here lets one service instance run several times, with each closing
			// record counting only its own rows.
			runTime = DateTime.Now;
			_count = 0;
			string payrollFiles = "";

			Information(string.Format("Startar lönekörning för {0}", configuration.Name));
			PayrollBaseOptions pbo;
			try
			{
				// Copies the Heroma-specific options into the base options type that
				// MakePayrollFiles expects.
				pbo = new PayrollBaseOptions();
				pbo.Config = _heromaOptions.Config;
				pbo.dummyId = _heromaOptions.dummyId;
				pbo.InstanceName = _heromaOptions.InstanceName;
				pbo.UserSelection = _heromaOptions.UserSelection;
			}
			catch (Exception ex)
			{
				Error(ex.Message);
				return ex.Message;
			}
			payrollFiles = MakePayrollFiles(ra, salaryPeriod, runTime, resourceMembershipService, PayrollSchemaPlacement.Default, pbo);
			Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));

			return payrollFiles;
		}

		/// <summary>
		/// The absence file path comes from the schedule publish settings, not from the stream the
		/// base class passes to the hooks.
		/// </summary>
		private void OpenExtraWriter()
		{
			System.Text.Encoding en = null;
			try
			{
				// The absence file is always overwritten, never appended to. Since en is always
				// null here, Encoding.Default is used. If opening fails, the user is told and
				// the run is ended with the original error.
				_extraWriter = new StreamWriter(Path.Combine(_heromaOptions.Config.PublishPathSchedule, _heromaOptions.Config.PublishFileNameSchedule), false, en == null ? System.Text.Encoding.Default : en);
			}
			catch (Exception e)
			{
				Error(e.Message);
				Information(string.Format("Felaktig sökväg till frånvarofil. Error:{0}, Lönekörningen avslutas", e.Message));
				MessageBox.Show(string.Format("Felaktig sökväg till frånvarofil. Error:{0}, Lönekörningen avslutas", e.Message));
				throw;
			}
		}

		/// <summary>
		/// Opens the absence file and writes its header. The main stream gets no header; each title
		/// ends with the separator, as the data rows do.
		/// </summary>
		protected override void InitialPayroll(StreamWriter wr)
		{
			string hRowR = "";
			string sR = ";";
			OpenExtraWriter();
			hRowR = hRowR + string.Format("Personnr") + sR;
			hRowR = hRowR + string.Format("Namn") + sR;
			hRowR = hRowR + string.Format("Löneart") + sR;
			hRowR = hRowR + string.Format("Benämning") + sR;
			hRowR = hRowR + string.Format("From") + sR;
			hRowR = hRowR + string.Format("Tom") + sR;
			hRowR = hRowR + string.Format("Omf") + sR;
			hRowR = hRowR + string.Format("Arbdgr") + sR;
			hRowR = hRowR + string.Format("Timmar") + sR;
			hRowR = hRowR + string.Format("Timmar/Minuter del av dag") + sR;
			hRowR = hRowR + string.Format("Timmar/Hundradelar del av dag") + sR;
			_extraWriter.WriteLine(hRowR);
		}

		/// <summary>
		/// Must run last, after every record; it writes the trailer to the main stream and closes
		/// the absence file.
		/// </summary>
		protected override void EndPayroll(StreamWriter wr)
		{
			// With 42 presence rows the trailer is "999999999999;9999;SLUTPOST;SLUT;42;".
			string totRow = string.Format("999999999999;9999;SLUTPOST;SLUT;{0};", _count);
			wr.WriteLine(totRow);
			_extraWriter.Close();
		}

		/// <summary>
		/// Writes one row for one grouping, to the main stream for presence and to the absence file
		/// for absence, and writes nothing for unmapped types; details are returned in every case.
		/// </summary>
		protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
		{
			string PrefType = TransType(ag.AccountStandardType);

			// Holds the last formatted time value, separator included, and becomes Amount in the
			// returned details; it stays empty if no time field was formed.
			string t = "";
			if (PrefType == "Närvaro")
			{
				string hRow = "";
				string n = ";";
				// Fields are visited in descriptor order, and each appends its value followed by
				// ";".
				foreach (DataField field in Narvaroflds)
				{
					switch (field.Name)
					{
						case "Personnummer":
							int shortWhat = 29;
							int today = 2016;
							string persnr = r.Employment.Employee.EmployeeNumber;
							// The cutoff moves with the current year: in 2024 it is 29 + 2024 -
							// 2016 = 37.
							shortWhat = shortWhat + Convert.ToInt32(string.Format("{0:yyyy}", DateTime.Now)) - today;
							// Only 10-character numbers get a prefix. With a cutoff of 37,
							// "0512..." becomes "200512..." and "8512..." becomes "198512...". A
							// non-numeric first pair makes Convert.ToInt32 throw; other lengths
							// pass through unchanged.
							if (r.Employment.Employee.EmployeeNumber.Length == 10 && Convert.ToInt32(r.Employment.Employee.EmployeeNumber.Substring(0, 2)) < shortWhat)
							{
								persnr = "20" + r.Employment.Employee.EmployeeNumber;
							}
							else if (r.Employment.Employee.EmployeeNumber.Length == 10)
							{
								persnr = "19" + r.Employment.Employee.EmployeeNumber;
							}
							hRow = hRow + field.FormString(persnr).Trim() + n;
							break;
						case "IdNummer":
							hRow = hRow + field.FormString(_heromaOptions.UserSelection.IdNumber).Trim() + n;
							break;
						case "Info":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "Löneart":
							hRow = hRow + field.FormString(ag.AccountCode.Code).Trim() + n;
							break;
						case "Antal":
							// Unlike most fields this value is not trimmed, and it is also
							// captured in t.
							hRow = hRow + (t = field.FormAccountTime(ag) + n);
							break;
						case "Apris":
							hRow = hRow + field.FormString("0").Trim() + n;
							break;
						case "Belopp":
							hRow = hRow + field.FormString("0").Trim() + n;
							break;
						case "FromDatum":
							hRow = hRow + field.FormDate(ag.AccountStartDate) + n;
							break;
						case "TomDatum":
							hRow = hRow + field.FormDate(ag.AccountLastDate) + n;
							break;
						case "Omgångsnummer":
							// Year and month of the moment the row is written, then the round
							// number from the user selection; in March 2024 with Omgnr "1" this
							// gives "24031".
							string omgn = string.Format("{0:yyMM}{1}", DateTime.Now, _heromaOptions.UserSelection.Omgnr);
							hRow = hRow + field.FormString(omgn) + n;
							break;
						case "SkapadTidpunkt":
							_count++;
							// The counter suffix keeps rows written within the same second
							// distinct, e.g. "2024-03-05-14.07.09.000012" for the twelfth row.
							string man = string.Format("{0:yyyy-MM-dd-HH.mm.ss}.{1:D6}", DateTime.Now, _count);
							hRow = hRow + field.FormString(man) + n;
							break;
						case "Anmärkning":
							hRow = hRow + field.FormString("webTime").Trim() + n;
							break;
						case "Kontering":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "Företag":
							hRow = hRow + field.FormString(_heromaOptions.UserSelection.Company).Trim() + n;
							break;
						case "Bolag":
							hRow = hRow + field.FormString(_heromaOptions.UserSelection.Corporation).Trim() + n;
							break;
						case "Tillägg":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "Reseid":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "Omfattning":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "ATLTid":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "LASdagar":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						case "ArbIntyg":
							hRow = hRow + field.FormString("").Trim() + n;
							break;
						default:
							hRow = hRow + field.FormString("").Trim() + n;
							break;
					}
				}
				// Presence rows always end with a trailing separator after the last field.
				wr.WriteLine(hRow);
			}
			else if (PrefType == "Frånvaro")
			{
				string rowName = "";
				string rowAmount = "";
				string rowFull = "";
				string n = ";";

				foreach (DataField field in Fronvaroflds)
				{
					switch (field.Name)
					{
						case "Personnummer":
							int shortWhat = 29;
							int today = 2016;
							string persnr = r.Employment.Employee.EmployeeNumber;
							shortWhat = shortWhat + Convert.ToInt32(string.Format("{0:yyyy}", DateTime.Now)) - today;
							if (r.Employment.Employee.EmployeeNumber.Length == 10 && Convert.ToInt32(r.Employment.Employee.EmployeeNumber.Substring(0, 2)) < shortWhat)
							{
								persnr = "20" + r.Employment.Employee.EmployeeNumber;
							}
							else if (r.Employment.Employee.EmployeeNumber.Length == 10)
							{
								persnr = "19" + r.Employment.Employee.EmployeeNumber;
							}
							rowFull = rowFull + field.FormString(persnr).Trim() + n;
							break;
						case "Namn":
							// Last name first, cut to at most 25 characters before formatting.
							rowName = string.Format("{0} {1}", r.Employment.Employee.Name.LastName, r.Employment.Employee.Name.FirstName);
							if (rowName.Length > 25)
							{
								rowName = rowName.Substring(0, 25);
							}
							rowFull = rowFull + field.FormString(rowName).Trim() + n;
							break;
						case "Löneart":
							rowFull = rowFull + field.FormString(ag.AccountCode.Code).Trim() + n;
							break;
						case "Benämning":
							// The account description is cut to at most 30 characters.
							string ralt2 = string.Format(ag.AccountCode.Description);
							if (ralt2.Length > 30)
							{
								ralt2 = ralt2.Substring(0, 30);
							}
							rowFull = rowFull + field.FormString(ralt2).Trim() + n;
							break;
						case "FromDatum":
							rowFull = rowFull + field.FormDate(ag.AccountStartDate) + n;
							break;
						case "TomDatum":
							rowFull = rowFull + field.FormDate(ag.AccountLastDate) + n;
							break;
						case "Omfattning":
							// Booked time equal to a nonzero scheduled time gives a formatted
							// percentage, and both being zero gives "100.00". Any partial day
							// leaves the field empty.
							if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes && ag.SchemaWorkTime.TotalMinutes != 0)
							{
								rowFull = rowFull + field.FormAccountPercent(ag) + n;
							}
							else if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
							{
								rowFull = rowFull + field.FormString("100.00").Trim() + n;
							}
							else
							{
								rowFull = rowFull + field.FormString("").Trim() + n;
							}
							break;
						case "Arbetsdagar":
							if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
							{
								// Inclusive day count: start Mar 4 and last date Mar 8 give (Mar 9
								// - Mar 4).Days = 5.
								int days = (ag.AccountLastDate.AddDays(1) - ag.AccountStartDate).Days;
								string dys = days.ToString();
								rowFull = rowFull + field.FormString(dys) + n;
							}
							else
							{
								rowFull = rowFull + field.FormString("").Trim() + n;
							}
							break;
						case "Timmar":
							// Full-day rows fill Omfattning, Arbetsdagar and Timmar, while
							// partial-day rows leave them empty and fill the two fields that
							// follow instead.
							if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
							{
								rowFull = rowFull + (t = field.FormAccountTime(ag) + n);
							}
							else
							{
								rowFull = rowFull + field.FormString("").Trim() + n;
							}
							break;
						case "TimmarMinuter":
							// For a partial day the booked time appears twice, once as
							// hours:minutes here and once in hundredths in TimmarHundradel.
							if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
							{
								rowFull = rowFull + field.FormString("").Trim() + n;
							}
							else
							{
								rowFull = rowFull + (t = field.FormTime(ag.AccountValue) + n);
							}
							break;
						case "TimmarHundradel":
							if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
							{
								rowFull = rowFull + field.FormString("").Trim() + n;
							}
							else
							{
								rowFull = rowFull + (t = field.FormAccountTime(ag) + n);
							}
							break;
						default:
							rowFull += field.FormString("");
							break;
					}
				}
				// Absence rows go only to the separate file and are never counted in _count.
				_extraWriter.WriteLine(rowFull);
			}

			// The identifiers are converted to internal form. Amount is t, so it reflects the last
			// time field written, or is empty for unmapped types.
			return new PayrollTransactionDetails() { AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier(), EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier(), OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier(), Amount = t, Unit = ag.AccountCode.Unit, WageType = ag.AccountCode.Code, From = ag.AccountStartDate, To = ag.AccountLastDate };
		}

		#region Export to Payroll System properties
		/// <summary>
		/// Explicit interface members that forward to the base class, so callers see the same OU
		/// data through IPayrollSystem.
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
		#endregion Export to Payroll System properties
	}
}
