/*
 * Writes a Flex v1.3 payroll export: a two-line header, then one tab-separated line per account
 * grouping, then semicolon-separated schedule interval lines. The constructor loads options and
 * parses the field list that drives the record layout. PayrollAction fetches resource memberships
 * for the requested ids and period, then hands them to the inherited MakePayrollFiles and
 * MakeSchemaFiles. Those call back into InitialPayroll, PutPayrollRecord and the PutSchema
 * overrides here. Option classes at the end carry the configuration, with the pay day added to the
 * base selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LanvoTo;
using LanvoTo.Payroll.Base;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Transformations;
using TimeRep = LanvoTo.WebTime.Bocif;
using ResMem = LanvoTo.WebTime.Bocif.ResourceMembership;

namespace LanvoTo.Payroll.Flex_v13 {
    
    public class Flex_v13PayrollService : PayrollBase, IPayrollSystem {

        /// <summary>
        /// Each entry separated by '|' is parsed by DataField.LoadDataFields into one element of
        /// flds, in this order. PutPayrollRecord walks flds and switches on each entry's name, so
        /// renaming an entry here also requires changing the matching case label.
        /// </summary>
        private const string fldlist =
             "AnstNr;10;R;|" + 			/* 0   Anställningsnummer. */
             "Löneart;3;R;|" +				/* 1   Lönearts kod. */
             "Konteringsnivå;15;R;|"+		/* 2   Konteringsplatsen. */
             "Antal;0;R;0;.|" +				/* 3   Antal. */
             "AntalEnhet;5;R;|" +			/* 4   Kan vara dgr, tim */
             "A-Pris;2;R;|" +				/* 5   Styckpris, blank. */
             "Belopp;2;R;|" + 				/* 6   blank. */
             "FromDatum;8;D;;|" +			/* 7   Datum på resultat. */
             "TomDatum;8;D;;|" + 			/* 8   -"- */
             "Meddelande;2;R;|" +			/* 9   blank. */
             "Omfattning;0;R;0;.|" +			/* 10  Omfattning i procent. */
             "LöneKod;10;R;|" +				/* 11  blank. */
             "Semesterkvot;2;R;|" +			/* 12  blank. */
             "Kalenderdagsfaktor;2;R;|" +		/* 13  blank. */
             "Barn;2;R;" ; 					/* 14  blank. */
        private TimeRep.IResourceMembershipService _resourceMembershipService;
        private TimeRep.IAccountGroupService _accountGroupService;
        private PayrollBaseOptions _optionsOld;
        private Flex_v13Options _options;

        private List<DataField> flds = new List<DataField>();
 
        /// <summary>
        /// Options are tried in three steps. First as Flex_v13Options. If that throws, as the older
        /// PayrollBaseOptions, upgraded with today as the pay day. If that also throws,
        /// Flex_v13Options.Default is used. Only the legacy path sets _optionsOld. An invalid field
        /// list makes construction throw, so no instance ever has an empty or half-parsed layout.
        /// </summary>
        public Flex_v13PayrollService(TimeRep.PayrollSystem configuration, TimeRep.IResourceMembershipService resourceMembershipService, TimeRep.IAccountGroupService accountGroupService) : base(configuration) {
			Information("Löneöverföring initierad för " + configuration.Name);
			_resourceMembershipService = resourceMembershipService;
			_accountGroupService = accountGroupService;
            try {
				_options = DeSerialize<Flex_v13Options>(configuration.Options);
            }
			catch (Exception ex) {
				Warning(string.Format("Exception DeSerialize Options for {1} payroll system: {0}", ex.Message, configuration.Name));
				try {
					_optionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);
					_options = new Flex_v13Options();
					_options.Config = _optionsOld.Config;
					_options.InstanceName = _optionsOld.InstanceName;
					_options.UserSelection = new Flex_v13Selection(DateTime.Today, _optionsOld.UserSelection);
				} catch (Exception ex2) {
					Information(string.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", ex2.Message, configuration.Name));
					_options = Flex_v13Options.Default;
				}
			}
			// The base class reads these two fields, so they must be set from whichever options
			// were loaded before any payroll run.
			payrollBaseConfig = _options.Config;
			payrollBaseSelection = _options.UserSelection;

			if (!DataField.LoadDataFields(fldlist, ref flds)){
                throw new Exception("Invalid field list in payroll transaction");
            }
        }
 
		private void StoreParameters(TimeRep.ViewPeriod salaryPeriod, DateTime at) {
			string path = CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);
			PayrollParameters parms = new PayrollParameters {
				AccountCodes = configuration.AccountCodes,
				Id = configuration.Id,
				Name = configuration.Name,
				Type = configuration.Type,
				Options = _optionsOld
			};
			Serialize(parms, path);
		}

		/// <summary>
		/// Built fresh on each call from the current user selection, so InitialPayroll's header
		/// dates follow the selection rather than the salaryPeriod passed to PayrollAction.
		/// </summary>
		public TimeRep.ViewPeriod SalaryPeriod { get { return new TimeRep.ViewPeriod(_options.UserSelection.IntervalStart, _options.UserSelection.IntervalEnd); ; } }
		
		/// <summary>
		/// Both the payroll files and the schema files are stamped with the same requestdt. Schema
		/// files are made only when the payroll result does not start with "*", and their result is
		/// appended to the returned text.
		/// </summary>
		public string PayrollAction(TimeRep.Identifier[] ids, TimeRep.ViewPeriod salaryPeriod) {
 			DateTime requestdt = DateTime.Now;
			TimeRep.ResourceMembership[] rs = _resourceMembershipService.GetResourceMembershipsWithInclude(TimeRep.OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
			string ret = "";
			Information(string.Format("Startar lönekörning för {0}", configuration.Name));
			PayrollBaseOptions configure;
			try {
				// PayrollBaseOptions is built from the Flex options for the base-class file
				// makers. The pay day is not carried over, since the base type has no field for
				// it.
				configure = new PayrollBaseOptions();
				configure.Config = _options.Config;
				configure.dummyId = _options.dummyId;
				configure.InstanceName = _options.InstanceName;
				configure.UserSelection = _options.UserSelection;
			} catch (Exception argex) {
				Error(argex.Message);
				return argex.Message;
			}

			ret = MakePayrollFiles(rs, salaryPeriod, requestdt, _resourceMembershipService, PayrollSchemaPlacement.InSameDirectory, configure);
			if (!ret.StartsWith("*")) {
				ret += MakeSchemaFiles(rs, salaryPeriod, requestdt, _resourceMembershipService, configure);
			}
			Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
			return ret;
        }

        /// <summary>
        /// Writes the version line, then pay day, period start and period end separated by tabs.
        /// The printed end is SalaryPeriod.End minus one day. So an End at midnight opening the
        /// next day prints as the last day inside the period.
        /// </summary>
        protected override void InitialPayroll(StreamWriter wr) {
			string periodstart = String.Format("{0:yyyyMMdd}", SalaryPeriod.Start);
			string	periodend = String.Format("{0:yyyyMMdd}", SalaryPeriod.End.Subtract(TimeSpan.FromDays(1.0)));
			string paydate = String.Format("{0:yyyyMMdd}", _options.UserSelection.PayDay.Date);

            wr.WriteLine("Version: 1.3 | Skapad av webTime");
			wr.WriteLine( string.Format("{0}\t{1}\t{2}", paydate, periodstart, periodend));
        }
 
        /// <summary>
        /// Builds one line by walking flds in order. Every field, including the last, is followed
        /// by a tab. The line is written to wr, and transaction details with the same account,
        /// employee, unit, wage type and dates are returned for the caller to record.
        /// </summary>
        protected override TimeRep.PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResMem r) {
			string lineRecord = string.Empty;
			string sep = "\t";
            foreach (DataField fl in flds) {
				switch(fl.Name) {
				case "AnstNr":
					lineRecord += fl.FormString(r.Employment.Employee.EmployeeNumber).Trim() + sep; 
					break;
                case "Löneart":
					lineRecord += fl.FormString(ag.AccountCode.Code).Trim() + sep;
					break;
				case "Konteringsnivå":
					{
						// Every branch emits exactly ten tab-separated columns: ten blanks, or a
						// blank, the cost centre and eight blanks. The column count stays fixed
						// whichever mode applies.
						switch(ag.AccountCode.CostCentreMode) {
							case TimeRep.PayrollAccountCodeCostCentreCodeMode.DontUse:
								for (int i = 0; i < 10; i++)
									lineRecord += fl.FormString("").Trim() + sep;
								break;
							case TimeRep.PayrollAccountCodeCostCentreCodeMode.UseOnlyOverriding:
								lineRecord += fl.FormString("").Trim() + sep;
								// In this branch the cost centre goes in the second column. The
								// cost centre, or the placeholder when there is none, is appended
								// as the column with its tab.
								lineRecord += r.GetCostCentre("XXXXXXXXXX") + sep;
								for (int i = 0; i < 8; i++)
									lineRecord += fl.FormString("").Trim() + sep;
								break;
							case TimeRep.PayrollAccountCodeCostCentreCodeMode.DontUseForOwn:
							case TimeRep.PayrollAccountCodeCostCentreCodeMode.PeriodSplitOnCC:
								// A home cost centre gets ten blank columns. Only a resource
								// outside its home cost centre writes the cost centre in the
								// second column.
								if (r.IsHomeCostCentre) {
									for (int i = 0; i < 10; i++)
										lineRecord += fl.FormString("").Trim() + sep;
									break;
								}
								lineRecord += fl.FormString("").Trim() + sep;
								lineRecord += r.GetCostCentre("XXXXXXXXXX") + sep;
								for (int i = 0; i < 8; i++)
									lineRecord += fl.FormString("").Trim() + sep;
								break;
							default:
								for (int i = 0; i < 10; i++)
									lineRecord += fl.FormString("").Trim() + sep;
								break;
						}
					}
					break;
				case "Antal":
					// For regular time that differs from the scheduled time, Dimension units give
					// whole days and other units give hours as "H.MM", where MM is minutes in
					// hundredths of an hour. For example, 7 h 30 min gives 30*100/60 = 50, so
					// "7.50". 7 h 20 min gives 33.33, rounded to "7.33". When the time equals the
					// schedule, Hours units use FormAccountTime and every other unit writes days.
					if (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.RegularTime) {
						if (ag.AccountValue.TotalMinutes != ag.SchemaWorkTime.TotalMinutes) {
							if (ag.AccountCode.Unit == TimeRep.PayrollAccountCodeUnit.Dimension) {
								int val = ag.AccountDays;
								string payVal = val.ToString();
								lineRecord += fl.FormString(payVal) + sep;
							} else {
								string payVal = string.Format("{0}.{1:00}", (int)ag.AccountValue.TotalHours,
														   (int)Math.Round((ag.AccountValue.Minutes * 100d) / 60d, MidpointRounding.ToEven)).ToString();

								lineRecord += fl.FormString(payVal) + sep;
							}
						} else {
							if (ag.AccountCode.Unit == TimeRep.PayrollAccountCodeUnit.Hours) {
							lineRecord += fl.FormAccountTime(ag) + sep;
								break;
							}
							int val = ag.AccountDays;
							string payVal = val.ToString();
							lineRecord += fl.FormString(payVal) + sep;
						}
					} else
						lineRecord += fl.FormAccountTime(ag) + sep;
					break;
				case "AntalEnhet":
					// Must choose the same branch as Antal, so the unit text "dgr" (days) or "tim"
					// (hours) matches the number written. Non-regular accounts leave the unit
					// blank.
					if (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.RegularTime) {
						if (ag.AccountValue.TotalMinutes != ag.SchemaWorkTime.TotalMinutes) {
							if (ag.AccountCode.Unit == TimeRep.PayrollAccountCodeUnit.Dimension) {
							lineRecord += fl.FormString("dgr").Trim() + sep;
								break;
							}
							lineRecord += fl.FormString("tim").Trim() + sep;
						} else {
							if (ag.AccountCode.Unit == TimeRep.PayrollAccountCodeUnit.Hours) {
								lineRecord +=  fl.FormString("tim").Trim() + sep;
								break;
							}
							lineRecord += fl.FormString("dgr").Trim() + sep;
						}
					} else
						lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "A-Pris":
					lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Belopp":
					lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "FromDatum":
					// Dates are written only for regular time, WorkIncomePer15 and absent time.
					// Every other account type gets a blank column.
					if ((ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.RegularTime) 
					 || (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.WorkIncomePer15)
					 || (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.AbsentTime))
							lineRecord += fl.FormDate(ag.AccountStartDate) + sep;
					else 
						lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "TomDatum":
					if ((ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.RegularTime) 
					 || (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.WorkIncomePer15)
					 || (ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.AbsentTime))
							lineRecord += fl.FormDate(ag.AccountLastDate) + sep;
					else 
						lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Meddelande":
							lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Omfattning":
					// Only regular time counted in Dimension units gets a percentage. With zero
					// scheduled minutes, "100.00" is written instead of calling
					// FormAccountPercent.
					if ((ag.AccountCode.Account.StandardType == TimeRep.StandardAccountType.RegularTime) && (ag.AccountCode.Unit) == TimeRep.PayrollAccountCodeUnit.Dimension) {
						if (ag.SchemaWorkTime.TotalMinutes == 0)
							lineRecord += fl.FormString("100.00").Trim() + sep;
						else
							lineRecord += fl.FormAccountPercent(ag) + sep;
					} else
						lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "LöneKod":
							lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Semesterkvot":
							lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Kalenderdagsfaktor":
							lineRecord += fl.FormString("").Trim() + sep;
					break;
				case "Barn":
							lineRecord += fl.FormString("").Trim() + sep;
					break;
				default:
					lineRecord += fl.FormString("").Trim() + sep;
						break;
				}
            }
			wr.WriteLine(lineRecord);
			// A separate field formats Amount, so the stored transaction amount does not depend on
			// the export columns in flds.
			DataField fl1 = new DataField("amount", 0, "R", ' ', ".", 2);
			return new TimeRep.PayrollTransactionDetails {
				AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier(),
				EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier(),
				OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier(),
				Amount = fl1.FormAccountTime(ag),
				Unit = ag.AccountCode.Unit,
				WageType = ag.AccountCode.Code,
				From = ag.AccountStartDate,
				To = ag.AccountLastDate
			};
       }

        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, TimeRep.Workday wd, ResMem r) {
		// Skapa inte denna post
        }
 
        /// <summary>
        /// Writes fields separated by semicolons. First the employee number with leading zeros
        /// stripped. Then the absolute hours rounded away from zero to two decimals with a comma,
        /// so 7.5 h prints "7,50". Then the start date. Because the condition tests only the Hours
        /// and Minutes components, an amount of whole days takes the branch with the four empty
        /// columns.
        /// </summary>
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResMem r) {
			string sep = ";";
			StringBuilder lsb = new StringBuilder();

 			lsb.Append(r.Employment.Employee.EmployeeNumber.TrimStart(new char[]{'0'})).Append(sep);
			double hours = Math.Round(AmountTS.Duration().TotalHours, 2, MidpointRounding.AwayFromZero);
			lsb.Append(string.Format("{0}{1}{2:00}", (int)hours, ',', (hours-(int)hours)*100)).Append(sep);
			lsb.Append(string.Format("{0:yyyyMMdd}",Start)).Append(sep);
			if ((AmountTS.Hours + AmountTS.Minutes) > 0) {
				int nAmountMin = 0;
				// This is the gap between the two clock times. If End's time is not later than
				// Start's, a full day is added. For example, 22:00 to 06:00 gives 360 + 1440 -
				// 1320 = 480 minutes. Equal clock times give 1440.
				if ((Start.Hour*60 + Start.Minute) < (End.Hour*60 + End.Minute))
					nAmountMin = End.Hour*60 + End.Minute - (Start.Hour*60 + Start.Minute);
				else
					nAmountMin = End.Hour*60 + End.Minute + 24*60 - (Start.Hour*60 + Start.Minute);
				// Subtracting the amount leaves the minutes in the interval that were not counted.
				// For example, 08:00 to 17:00 is 540 minutes; with 8 h counted, 60 is written.
				nAmountMin -= AmountTS.Hours*60 + AmountTS.Minutes;

				lsb.Append(string.Format("{0:D2}:{1:D2}",Start.Hour,Start.Minute)).Append(sep);
				lsb.Append(string.Format("{0:yyyyMMdd}",End)).Append(sep);
				lsb.Append(string.Format("{0:D2}:{1:D2}",End.Hour,End.Minute)).Append(sep);
				lsb.Append(string.Format("{0:D2}",nAmountMin)).Append(sep);
			} else {
				lsb.Append(string.Format(";;;;")); 
			}
			wr.WriteLine(lsb.ToString());
        }
        #region IPayrollSystem Members

        /// <summary>
        /// Both explicit interface members return the base-class values unchanged.
        /// </summary>
        TimeRep.Identifier[] IPayrollSystem.OUId {
            get { return base.OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList {
            get { return base.OrganizationalUnitList; }
        }
        #endregion
    }

	/// <summary>
	/// The serialized form of the Flex configuration. Default supplies "Parameters" as the instance
	/// name together with the base defaults.
	/// </summary>
	public class Flex_v13Options {
		public int? dummyId;
		public string InstanceName;
		public Flex_v13Selection UserSelection;
		public PayrollBaseConfig Config;

		public Flex_v13Options(){ }

		public static Flex_v13Options Default {
			get { 
				return new Flex_v13Options() {
					InstanceName = "Parameters",
					Config = PayrollBaseConfig.Default,
					UserSelection = Flex_v13Selection.Default
				};
			}
		}
	}

	/// <summary>
	/// Adds a pay day to the base selection. The two-argument constructor passes the base selection
	/// to the base constructor, and Default uses today as the pay day.
	/// </summary>
	public class Flex_v13Selection : PayrollBaseSelection {
        public DateTime PayDay;

         public Flex_v13Selection() { }
        
         public Flex_v13Selection(DateTime payDay) : this(payDay, PayrollBaseSelection.Default) { }

         public Flex_v13Selection(DateTime payDay, PayrollBaseSelection baseSelection) : base(baseSelection) {
            PayDay = payDay;
        }

         public new static Flex_v13Selection Default {
             get { return new Flex_v13Selection(DateTime.Today); }
        }
    }
}
