/*
 * Builds payroll export files for a group of resource memberships: semicolon-separated time lines,
 * a separate absence file and per-day schema rows, with settings read from serialized
 * configuration. PayrollAction drives a run by calling the base MakePayrollFiles. The overridden
 * record hooks write time lines at once, collect absence entries per start date, and chain them
 * into clock intervals when a resource ends. It then writes the collected absence lines to their
 * own file and may publish a copy. Schema intervals are buffered, folded into two rows per day,
 * padded with empty days and written in date order.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using System.IO;
using System.Windows.Forms;
using LanvoTo.Transformations;
using System.Xml.Serialization;

namespace LanvoTo.Payroll.Agresso
{
    // Used to serialize and deserialize rubberband options in Nova
    public class PayrollParameters
    {
		/// <summary>
		/// Public fields, so XmlSerializer, imported above, can read and write them.
		/// </summary>
		public Identifier[] Id;
		public String Name;
		public String Type;
		public PayrollAccountCode[] AccountCodes;
		public PayrollBaseOptions Options;		
    }
   
    /// <summary>
    /// Keeps per-resource working state in instance fields (absenceIntervals, schemaPassList,
    /// schemaRows), so the override hooks rely on being called in begin, record and end order for
    /// one resource at a time.
    /// </summary>
    public class AgressoPayrollService : PayrollBase, IPayrollSystem
    {
    #region Fixed data fields
		/// <summary>
		/// Column layout for time lines, parsed by DataField.LoadDataFields. Entries are split by
		/// '|' and each reads name;width;kind, followed by fill and decimal parts. Only names
		/// handled in PutTimeToFile get values; Tjanst and Kont1 to Kont7 fall to its default case
		/// and produce empty columns.
		/// </summary>
		const String tidDescr = "Foretag;25;L; |" +	// Företag	Fast värde, definerat i inställningarna
								"AnstNr;25;L; |" +	// Anställningsnummer	
								"Tjanst;25;L; |" +	// Tjänst	Fast värde, definerat i inställningarna
								"Art;25;L; |" +		// Artikel, unik kod för varje tidskod som anges i inställningarna i tidssystemet			
								"Kont1;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont2;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont3;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont4;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont5;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont6;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont7;25;L; |" +	// Fast värde, definerat i inställningarna
								"Tim;17;R;;.|" +	// Timmar per artikel, decimal tecken "."	
								"From;8;D;|" +		// Startdatum
								"Tom;8;D;";			// Slutdatum

		/// <summary>
		/// Column layout for absence lines written by PutAbsenceToFile. Period, Tjanst and the Kont
		/// columns hit the default case and stay empty, while TidFrom and TidTom take the clock
		/// times computed in PutPayrollEndResourceRecord.
		/// </summary>
		const String franvDescr = "Foretag;25;L; |" +	// Företag	Fast värde, definerat i inställningarna
								"AnstNr;25;L; |" +	// Anställningsnummer	
								"Tjanst;25;L; |" +	// Tjänst	Fast värde, definerat i inställningarna
								"Art;25;L; |" +		// Artikel, unik kod för varje tidskod som anges i inställningarna i tidssystemet			
								"Kont1;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont2;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont3;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont4;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont5;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont6;25;L; |" +	// Fast värde, definerat i inställningarna
								"Kont7;25;L; |" +	// Fast värde, definerat i inställningarna
								"Tim;17;R;;.|" +	// Värde: 00,00 , decimal tecken "."	
								"Period;6;D; |" +	// Period (YYYYMM),	
								"From;8;D; |" +		// Startdatum
								"Tom;8;D; |" +		// Slutdatum
								"TidFrom;4;T;|" +	// Starttid
								"TidTom;4;T;|" +		// Sluttid
								"Tot;17;R;;.|" +	// Summa i timmar, heltal används, decimal tecken;.
								"Proc;6;R;;."; 		// Procent 

		/// <summary>
		/// Layout behind FormatStartTrans, which builds the "company;employee;;" prefix that every
		/// schema row starts with.
		/// </summary>
		const String schStartDescr = "Foretag;25;L|" +
									"AnstNr;25;L";

        #endregion

        #region Setup

	    /// <summary>
	    /// Used only to fetch the memberships for the requested ids and period, and passed on to
	    /// the base file builders.
	    /// </summary>
	    IResourceMembershipService resourceMembershipService;
        IAccountGroupService accountGroupService;

		/// <summary>
		/// Holds the legacy options only when the new format fails to deserialize; the constructor
		/// converts it into Options.
		/// </summary>
		PayrollBaseOptions OptionsOld;
		/// <summary>
		/// Active settings for every method here; never null after construction because the
		/// constructor falls back to defaults.
		/// </summary>
		AgressoPayrollOptions Options;

		// Transactions absense
		List<string> franvTransList = new List<string>();
		// Transactions schema start
		List<SchemaIntervalRecord> schemaPassList = new List<SchemaIntervalRecord>();

		/// <summary>
		/// One entry per calendar date, holding exactly two rows (index 0 and index 1). Being
		/// sorted, it writes the schema rows in date order in PutSchemaEndSchemaRecord.
		/// </summary>
		SortedDictionary<DateTime, List<String>> schemaRows = new SortedDictionary<DateTime, List<String>>();
		
		/// <summary>
		/// Parsed column lists, filled once in the constructor from the layout strings above and
		/// read on every line written.
		/// </summary>
		List<DataField> fldsTid = new List<DataField>();
		List<DataField> fldsFranv = new List<DataField>();
		List<DataField> fldsSchStart = new List<DataField>();

		/// <summary>
		/// Width-8 date field used to append the date to the second schema row of each day.
		/// </summary>
		DataField fldDate = new DataField("Date", 8, "D", ' ', "");

		/// <summary>
		/// Absence entries of the current resource keyed by start date, in arrival order. It is
		/// cleared at each resource begin and consumed at resource end.
		/// </summary>
		Dictionary<DateTime, List<PayrollAccountGroupingSums>> absenceIntervals = new Dictionary<DateTime, List<PayrollAccountGroupingSums>>();

		/// <summary>
		/// Settings come from configuration.Options in three tiers. The current format is tried
		/// first, then the older base format is converted with empty unit, company and file names,
		/// and defaults are used as a last resort. The three layout strings are then parsed, and a
		/// malformed layout stops construction with an exception.
		/// </summary>
		public AgressoPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
			: base(configuration)

		{
			Information("Löneöverföring initierad för " + configuration.Name);

			this.resourceMembershipService = resourceMembershipService;
			this.accountGroupService = accountGroupService;

			try
			{
				Options = DeSerialize<AgressoPayrollOptions>(configuration.Options);
			}
			catch (Exception e)
			{
				Warning(String.Format("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name));

				try
				{
					// Try the old class
					OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);

					// If we got here we have converted old config into new, so do the transform here...
					Options = new AgressoPayrollOptions();
					// The converted config keeps the old base settings but gets empty time and
					// absence file names.
					Options.Config = new AgressoPayrollConfig("", "", OptionsOld.Config);
					Options.InstanceName = OptionsOld.InstanceName;
					Options.UserSelection = new AgressoPayrollSelection("", "", OptionsOld.UserSelection);
				}
				catch (Exception ex)
				{
					Information(String.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", ex.Message, configuration.Name));

					Options = AgressoPayrollOptions.Default;
				}
			}
	
			// Put contents of Options in base class to be sure that common structures are also there
			payrollBaseConfig = Options.Config;
			// The base class reads its shared settings from these two fields, so they must point
			// at the same objects as Options.
			payrollBaseSelection = Options.UserSelection;

			// LoadDataFields fills the list passed by ref and reports failure through its return
			// value.
			if (!DataField.LoadDataFields(tidDescr, ref fldsTid))
			{
				throw new Exception("Invalid field list for time transactions.");
			}

			if (!DataField.LoadDataFields(franvDescr, ref fldsFranv))
			{
				throw new Exception("Invalid field list for absence transactions.");
			}

			if (!DataField.LoadDataFields(schStartDescr, ref fldsSchStart))
			{
				throw new Exception("Invalid field list for schema transactions.");
			}
		}
		#endregion

		#region Interface towards Bocif
		public ViewPeriod SalaryPeriod
		{
			get
			{
				// Built anew on each read from the user selection, so changes to the selection
				// show up in the schema padding period.
				return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
			}
		}

		/// <summary>
		/// Runs one export. The status returned by MakePayrollFiles gates the later steps: a status
		/// beginning with '*' skips both the absence file and the schema files. Otherwise the
		/// schema result is appended to the status that is returned.
		/// </summary>
		public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
		{
			DateTime runTime = DateTime.Now;
			ResourceMembership[] resourceMemberships = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
			String stat = "";

			Information(String.Format("Startar lönekörning för {0}", configuration.Name));

			// Transform selected options for more compatability
			PayrollBaseOptions tmpOptions;
			try
			{
				// The base builders take the base options type, so the current settings are copied
				// field by field into one; config and selection are shared references, not copies.
				tmpOptions = new PayrollBaseOptions();
				tmpOptions.Config = Options.Config;
				tmpOptions.dummyId = Options.dummyId;
				tmpOptions.InstanceName = Options.InstanceName;
				tmpOptions.UserSelection = Options.UserSelection;
			}
			catch (Exception ex)
			{
				Error(ex.Message);
				return ex.Message;
			}

			// Schema rows go into the flex-time file, and the record overrides below fill
			// franvTransList while this runs.
			stat = MakePayrollFiles(resourceMemberships, salaryPeriod, runTime, resourceMembershipService, PayrollSchemaPlacement.IntoFlexTimeFile, tmpOptions);

			if (!stat.StartsWith("*"))
			{
				// Must come after MakePayrollFiles, because the list it writes is filled by
				// PutAbsenceToFile during that run.
				MakeAbsenceFile(salaryPeriod, runTime);
			}

			if (!stat.StartsWith("*"))
			{
				stat += MakeSchemaFiles(resourceMemberships, salaryPeriod, runTime, resourceMembershipService, tmpOptions);
			}

			Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
			return stat;
		}

        /// <summary>
        /// Writes every collected absence line to "&lt;period and name&gt;_Absence.txt" using the
        /// configured encoding. It then copies that file to the publish path when both the publish
        /// name and path are set. A validation message is logged and shown, and publishing is still
        /// attempted afterwards; a failed publish is only logged.
        /// </summary>
        private void MakeAbsenceFile(ViewPeriod salaryPeriod, DateTime runTime)
        {
            string filePath = "";
            string fileName = "";
			string tmp = "";
            string encodeFile = "";
            string publishFile = "";
            StreamWriter wr = null;

			// Create output file. Handle export location from configuration.
			// ==========================================================
			fileName = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Absence.txt", runTime);

			// Writer is closed before publishing so the copied file holds all lines.
			wr = CreatePayrollFile(fileName, Options.Config.encode);
			foreach (string str in  franvTransList)
			{
				wr.WriteLine(str);
			}
			wr.Close();
			wr = null;

            // Kontrollera skrivbarhet.
            // Copy file to publication path!
            // ==========================================================
            if (!fileName.Equals("") &&
                Options.Config.IsPublishAbsensenceActive)
            {
                encodeFile = Path.GetFileName(fileName);
                // Directory is the full name minus the file name and one separator:
                // "dir\run_Absence.txt" gives "dir".
                filePath = fileName.Substring(0, fileName.Length - encodeFile.Length - 1);
                

                // Skapa namn för fil som skall publiceras
                // ==========================================================
				publishFile = PayrollPublication.DecorateFileName(Options.Config.PublishFileNameAbsence,
																Options.Config.DecorateAbsenceFile,
																runTime);				

                // Kontrollera sökväg och behörigheter för den
                // ==========================================================
				tmp = ValidateAbsenceFile(publishFile);

                if (!tmp.Equals(""))
                {
                    Error(tmp);
                    MessageBox.Show(tmp);
                }

				if (!PayrollPublication.PublishFile(filePath,
									encodeFile,
									Options.Config.PublishPathAbsence,
									publishFile,
									Options.Config.OverwriteAbsenceFile))
				{
					PayrollBase.logger.Error(String.Format("Could not publish payroll absence file to path: '{0}' with name: '{1}'!", Options.Config.PublishPathAbsence, publishFile));
				}
            }
        }

		/// <summary>
		/// Runs the checks in order: path exists, file name valid, path accessible, and no existing
		/// file unless overwriting is allowed. Only the first failing check sets the message, and
		/// the later ones are skipped once it is set. An empty string means all checks passed.
		/// </summary>
		public string ValidateAbsenceFile(string filename)
		{
			string stat = "";

			if (stat.Equals("") && !PayrollPublication.PathExists(Options.Config.PublishPathAbsence))
			{
				stat = String.Format("Sökväg till lönefilen stämmer inte. '{0}'", Options.Config.PublishPathAbsence);
			}

			if (stat.Equals("") && !PayrollPublication.ValidateFileName(Options.Config.PublishPathAbsence, filename))
			{
				stat = String.Format("Lönefilens namn är inte korrekt: '{0}'", filename);
			}

			if (stat.Equals("") && !PayrollPublication.ValidateAccessability(Options.Config.PublishPathAbsence))
			{
				stat = String.Format("Åtkomst saknas för lönefilens sökväg: '{0}' Kontrollera behörighet.", Options.Config.PublishPathAbsence);
			}

			// An existing file is only an error when OverwriteAbsenceFile is false.
			if (stat.Equals("") && !Options.Config.OverwriteAbsenceFile && PayrollPublication.FileExists(Options.Config.PublishPathAbsence, filename))
			{
				stat = String.Format("Det finns redan en fil med namnet: '{1}' för sökväg: '{0}'. Den kan inte skrivas över.", Options.Config.PublishPathAbsence, filename);
			}

			return stat;
		}
		#endregion

		#region Abstract overrides
		/// <summary>
		/// Writes no header line. Its only job is to start each resource with an empty
		/// absenceIntervals, so entries never carry over between employees.
		/// </summary>
		protected override void PutPayrollBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
		{
			// Skip this feature in these payroll files!
			// ==========================================================
			absenceIntervals.Clear();
		}

        // This method is overrided so we can collect absence date...
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string amount = "";
            DataField AmountField = new DataField("Amount", 17, "R", ' ', ".");
            // A copy is stored, so the clock times set later on the stored entry leave the
            // caller's grouping unchanged.
            PayrollAccountGroupingSums smallAg = new PayrollAccountGroupingSums(ag);

            // Absence entries are not written to the time file here. They are stored by start date
            // and written at resource end once their clock intervals are known. All other types go
            // straight to the time file.
            if (smallAg.AccountStandardType == StandardAccountType.Absence)
            {
                List<PayrollAccountGroupingSums> subAList;
                if (absenceIntervals.TryGetValue(smallAg.AccountStartDate, out subAList))
                {
                    subAList.Add(smallAg);
                }
                else
                {
                    subAList = new List<PayrollAccountGroupingSums>();
                    subAList.Add(smallAg);
                    //Add the new date subvalue
                    absenceIntervals.Add(smallAg.AccountStartDate, subAList);
                }

				// Format amount in right format
				amount = String.Format("{0:0.00}", AmountField.FormAccountTime(ag).Trim()) + ";";
            }
            else
            {
                amount = PutTimeToFile(wr, ag, r);
            }

			// Every entry, absence or not, produces transaction details; Amount carries the text
			// produced above.
			return new PayrollTransactionDetails()
			{
				AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
				EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
				OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
				Amount = amount,
				Unit = ag.AccountCode.Unit,
				WageType = ag.AccountCode.Code,
				From = ag.AccountStartDate,
				To = ag.AccountLastDate
			};
		}

        /// <summary>
        /// Builds one time line by walking fldsTid in layout order and switching on each field
        /// name. The line is written directly to the given writer. The return value is the
        /// formatted hours text with its trailing separators, or "" if the layout has no Tim field.
        /// </summary>
        private String PutTimeToFile(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string formattedTime = "";
            DataField fld = null;
            List<DataField> flds = fldsTid;
            string transLine = string.Empty; ;
            string itemSeparator = ";";

            foreach (DataField fld2 in flds)
            {
				fld = fld2;

                switch (fld.Name)
                {
                    case "Foretag":
                        transLine = transLine + fld.FormString(Options.UserSelection.company).Trim() + itemSeparator;
                        break;
                    case "AnstNr":
                        transLine = transLine + fld.FormString(r.Employment.Employee.EmployeeNumber.ToString()).Trim() + itemSeparator;
                        break;
                    case "Art":
                        transLine = transLine + fld.FormString(ag.AccountCode.Code).Trim() + itemSeparator;
                        break;
                    case "Tim":
						// Tim is followed by two separators, and Tom is likewise followed by two,
						// so the line gets an extra empty column after each.
						transLine = transLine + (formattedTime = String.Format("{0:0.00}", fld.FormAccountTime(ag).Trim()) + itemSeparator + itemSeparator);
                        break;
					case "From":
						transLine = transLine + fld.FormDate(ag.AccountStartDate).Trim() + itemSeparator;
						break;
					case "Tom":
						transLine = transLine + fld.FormDate(ag.AccountLastDate).Trim() + itemSeparator + itemSeparator;
                        break;
                    default:
                        transLine = transLine + fld.FormString("").Trim() + itemSeparator;
                        break;
                }
            }

            wr.WriteLine(transLine);

			return formattedTime;
        }

		/// <summary>
		/// Works in two passes over the stored absence. First, within each start date, the entries
		/// are chained from the first entry's AbsenceStart: with a start of 08:00 and values of 2h
		/// and 1.5h, they become 08:00–10:00 and 10:00–11:30. Second, entries with a non-zero value
		/// are written. Any failure is rethrown with the employee and date added.
		/// </summary>
		protected override void PutPayrollEndResourceRecord(StreamWriter wr, ResourceMembership r)
        {
            DateTime date = DateTime.MinValue;
            DateTime absStart;
            string msg = "";

            try
            {
                //Changing the day based times for everyday in the dictionary
                foreach (KeyValuePair<DateTime, List<PayrollAccountGroupingSums>> subAList in absenceIntervals)
                {
					date = subAList.Key;
                    absStart = subAList.Value[0].AbsenceStart;
                    foreach (PayrollAccountGroupingSums subAGroup in subAList.Value)
                    {
                        subAGroup.AbsenceStart = absStart;
                        // AbsenceEnd becomes the next entry's start, so the order in each date's
                        // list sets the order of the intervals.
                        subAGroup.AbsenceEnd = absStart.Add(subAGroup.AccountValue);
                        absStart = subAGroup.AbsenceEnd;
                    }
                }

                //Insert the absence intervals in the files (for every date)
                foreach (KeyValuePair<DateTime, List<PayrollAccountGroupingSums>> subAList in absenceIntervals)
                {
                    date = subAList.Key;

                    foreach (PayrollAccountGroupingSums subAGroup in subAList.Value)
                    {
                        // Zero-hour entries still move the chain forward by nothing but get no
                        // line.
                        if (subAGroup.AccountValue.TotalHours != 0)
                        {
                            PutAbsenceToFile(subAGroup, r);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                msg = String.Format("Fel vid skapande av frånvaro klockslag för: {0} datum: {1}", r.Employment.EmploymentNumber + " " + r.Employment.Employee.Name.FirstName + " " + r.Employment.Employee.Name.LastName, date.ToShortDateString() + "\n")
                    + e.Message;

                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Builds one absence line in the fldsFranv layout and adds it to franvTransList rather
        /// than writing it, since those lines go to the separate absence file. It returns the text
        /// of the last Tim or Tot field handled.
        /// </summary>
        String PutAbsenceToFile(PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string formattedTime = "";
            DataField fld = null;
            List<DataField> flds = fldsFranv;
			string transLine = string.Empty; ;
            string itemSeparator = ";";
            string timeStr = string.Empty;

            foreach (DataField fld2 in flds)
            {
				fld = fld2;

                switch (fld.Name)
                {
                    case "Foretag":
                        transLine = transLine + fld.FormString(Options.UserSelection.company).Trim() + itemSeparator;
                        break;
                    case "AnstNr":
                        transLine = transLine + fld.FormString(r.Employment.Employee.EmployeeNumber.ToString()).Trim() + itemSeparator;
                        break;
                    case "Art":
                        transLine = transLine + fld.FormString(ag.AccountCode.Code).Trim() + itemSeparator;
                        break;
                    case "Tim":
						transLine = transLine + (formattedTime = String.Format("{0:0.00}", fld.FormAccountTime(ag).Trim()) + itemSeparator);
                        break;
					case "From":
						transLine = transLine + fld.FormDate(ag.AccountStartDate).Trim() + itemSeparator;
						break;
					case "Tom":
						transLine = transLine + fld.FormDate(ag.AccountLastDate).Trim() + itemSeparator;
                        break;
                    case "TidFrom":
                        timeStr = fld.FormTime(ag.AbsenceStart.TimeOfDay).Trim();
                        // Drops one leading zero by keeping the next three characters: "0830"
                        // becomes "830". This assumes the trimmed time has at least four
                        // characters.
                        if (timeStr.StartsWith("0"))
                        {
                            timeStr = timeStr.Substring(1, 3);
                        }
                        transLine = transLine + timeStr + itemSeparator;
                        break;
                    case "TidTom":
                        timeStr = fld.FormTime(ag.AbsenceEnd.TimeOfDay).Trim();
                        if (timeStr.StartsWith("0"))
                        {
                            timeStr = timeStr.Substring(1, 3);
                        }
                        // TidTom adds three separators, leaving two empty columns before Tot.
                        transLine = transLine + timeStr + itemSeparator + itemSeparator + itemSeparator;
                        break;
                    case "Tot":
						transLine = transLine + (formattedTime = String.Format("{0:0.00}", fld.FormAccountTime(ag).Trim()) + itemSeparator);
                        break;
                    case "Proc":
						// Without a stored percent, the last-day percent is used instead. Proc is
						// the last field, so no separator follows it.
						if (!ag.percent.HasValue)
						{
							transLine = transLine + fld.FormLastDayPercent(ag).Trim();
						}
						else
						{
							transLine = transLine + fld.FormAccountPercent(ag).Trim();
						}
                        break;

                    default:
                        transLine = transLine + fld.FormString("").Trim() + itemSeparator;
                        break;
                }
            }

            // We collect this second file too
            franvTransList.Add(transLine);

			return formattedTime;
        }

        protected override bool GroupSchemaFileGroupPerDay()
        {
            return false;
        }

        //Saves the schema intervals until new go or end schema is sent
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, string Length, ResourceMembership r)
        {
            if (Start == End)
            {
                return;
            }

            schemaPassList.Add(new SchemaIntervalRecord()
            {
                Start = Start,
                End = End,
                Length = Length
            });
        }

        //Prints the schema intervals collected into one row
        protected override void PutSchemaIntervalEndRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            string startTrans = string.Empty;
            string itemSeparator = ";";
			List<String> schemaValueList = null;

            //Fills the variables with default values
            FormatStartTrans(r, ref startTrans);
            string schemaRow1 = startTrans;
            string schemaRow2 = startTrans;

            //Formats the schema row 1 using the intervals saved
			if (schemaRows.TryGetValue(Start.Date, out schemaValueList))
            {
				List<String> localSchemaValueList = schemaValueList;
                // Removing first lets the merged pair be re-added below, since
                // SortedDictionary.Add throws on a duplicate key.
                schemaRows.Remove(Start.Date);

                schemaRow1 = localSchemaValueList[0].TrimEnd(';') + " ";
                FormatSchemaRow1(r, ref schemaRow1);

				//format and concatena row 1 and 2
                string[] split = localSchemaValueList[1].Split(';');

                // A stored row 2 looks like "C;E;;0800-1700;;date", so split[3] is the range and
                // its first five characters ("0800-") keep the earlier start. A new End of 02:00
                // then gives "C;E;;0800-0200;;date".
                string extraPeriode = split[3].ToString().Substring(0, 5);
                schemaRow2 = startTrans + extraPeriode + FormatSchemaTime(End) + itemSeparator + itemSeparator + fldDate.FormDate(Start);
            }
            else
            {
                //Formats the schema row 1 using only the intervals given as parameters
                FormatSchemaRow1(r, ref schemaRow1);

                //format and concatena row 1 and 2
                schemaRow2 = schemaRow2 + FormatSchemaTime(Start) + "-" + FormatSchemaTime(End) + itemSeparator
                    + itemSeparator + fldDate.FormDate(Start);
            }

			// Adding complete row 1 and 2 to list
			schemaValueList = new List<String>();
			schemaValueList.Add(schemaRow1);
			schemaValueList.Add(schemaRow2);

            // Saving row 1 and 2 in list
			schemaRows.Add(Start.Date, schemaValueList);

            //Clearing the stored intervals
            schemaPassList.Clear();
        }

        //Prints out the schema rows and adds extra nightly rows if necessary
        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            DateTime date = SalaryPeriod.Start;
            DateTime endDate = SalaryPeriod.End;
			List<string> schemaValueList;
            string itemSeparator = ";";
            int days = 0;
            string startTrans = string.Empty;

            FormatStartTrans(r, ref startTrans);

            if (r.Deleted < endDate)
            {
                endDate = r.Deleted;
            }

            days = (endDate - date).Days;

            //adding missing days
            for (int i = 0; i < days; i++)
            {
                if (!schemaRows.TryGetValue(date.Date, out schemaValueList))
                {
                    string schemaRow1 = startTrans + "0000-0000" + itemSeparator + itemSeparator;
                    string schemaRow2 = startTrans + "0000-0000" + itemSeparator + itemSeparator + fldDate.FormDate(date);

					schemaValueList = new List<String>();

					schemaValueList.Add(schemaRow1);
					schemaValueList.Add(schemaRow2);

					schemaRows.Add(date.Date, schemaValueList);
                }
                date = date.AddDays(1);
            }

            //Printing out
			foreach (KeyValuePair<DateTime, List<String>> kvp in schemaRows)
            {
                string schemaRow1 = kvp.Value[0];
                string schemaRow2 = kvp.Value[1];

                wr.WriteLine(schemaRow1);
                wr.WriteLine(schemaRow2);
            }

            schemaRows.Clear();
        }

        //Forms default trans rows
        private void FormatStartTrans(ResourceMembership r, ref string startTrans)
        {
            List<DataField> flds = fldsSchStart;
            startTrans = string.Empty;
            string itemSeparator = ";";

            foreach (DataField fld in flds)
            {
                switch (fld.Name)
                {
                    case "Foretag":
                        startTrans = startTrans + fld.FormString(Options.UserSelection.company).Trim() + itemSeparator;
                        break;
                    case "AnstNr":
                        startTrans = startTrans + fld.FormString(r.Employment.Employee.EmployeeNumber.ToString()).Trim() + itemSeparator + itemSeparator;
                        break;
                    default:
                        startTrans = startTrans + fld.FormString("").Trim() + itemSeparator;
                        break;
                }
            }
        }

        //Forms the string for first schema row
        private void FormatSchemaRow1(ResourceMembership r, ref string schemaRow1)
        {
            DateTime start = schemaPassList[0].Start;
            DateTime end = schemaPassList[0].Start;
            string itemSeparator = ";";

            //Concat as many intervalls as possible (not 12 hours sequence!) 
            foreach (var pass in schemaPassList)
            {
                if (pass.Start == start)
                {
                    start = pass.End;
                }
                else
                {
                    // A gap closes the current span and opens a new one at the interval's start.
                    schemaRow1 = schemaRow1 + FormatSchemaTime(end) + "-" + FormatSchemaTime(start) + " ";
                    start = pass.End;
                    end = pass.Start;
                }
            }
            
            // The last span is never closed inside the loop, so it is appended here.
            schemaRow1 = schemaRow1 + FormatSchemaTime(end) + "-" + FormatSchemaTime(start) + " ";
            schemaRow1 = schemaRow1.Trim() + itemSeparator + itemSeparator; 
        }

        //Formats the time as a string
        private string FormatSchemaTime(DateTime time)
        {
            // Seconds and the date are ignored; 07:05 gives "0705".
            int h = time.Hour;
            int m = time.Minute;

            return String.Format("{0:00}{1:00}", h, m).Trim();
        }
		#endregion

		#region Interface towards Nova
		// Implementation of interface IPayrollSystem. Transfer Nova adapted syntax to Optima base structures.
		Identifier[] IPayrollSystem.OUId
		{
			get
			{
				// Explicit interface members forward to the base class members of the same name.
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
		#endregion

		#region Support
		/// <summary>
		/// One buffered schema interval, as passed to PutSchemaIntervalRecord.
		/// </summary>
		class SchemaIntervalRecord
		{
            public DateTime Start;
            public DateTime End;
            public string Length;
		}
		#endregion

	}

	// Used to serialize and deserialize agresso options in Nova
	public class AgressoPayrollOptions
	{
		/// <summary>
		/// Copied into the base options in PayrollAction together with the other three fields.
		/// </summary>
		public int? dummyId;
		public string InstanceName;
		public AgressoPayrollSelection UserSelection;
		public AgressoPayrollConfig Config;

		/// <summary>
		/// Fallback used when neither config format deserializes: empty unit, company and file
		/// names, with the base defaults underneath.
		/// </summary>
		public static AgressoPayrollOptions Default
		{
			get
			{
				AgressoPayrollOptions o = new AgressoPayrollOptions();

				o.InstanceName = "Parameters";
				o.Config = AgressoPayrollConfig.Default;
				o.UserSelection = AgressoPayrollSelection.Default;

				return o;
			}
		}
	}

	// Used to serialize and deserialize Agresso options in Nova
	public class AgressoPayrollSelection : PayrollBaseSelection
	{
		public string unit;
		public string company;

		public AgressoPayrollSelection() : base()
		{

		}

		/// <summary>
		/// Private shortcut that layers unit and company on top of the base default selection.
		/// </summary>
		AgressoPayrollSelection(String unit, String company) : this(unit, company, PayrollBaseSelection.Default)
		{

		}

		public AgressoPayrollSelection(String unit, String company, PayrollBaseSelection baseSelection) : base(baseSelection)
		{
			this.unit = unit;
			this.company = company;
		}

		/// <summary>
		/// "new" hides the base Default, so this type's Default is reached only through this type,
		/// not through a base-typed reference.
		/// </summary>
		public static new AgressoPayrollSelection Default
		{
			get
			{
				return new AgressoPayrollSelection("", "");
			}
		}
	}

	// Used to serialize and deserialize agresso config in Nova
	public class AgressoPayrollConfig : PayrollBaseConfig
	{
		// These are filenames too but can't be named as PayrollBaseConfig ones...
		public string TimeFile;
		/// <summary>
		/// Set only through the constructors; the absence file actually written is named by
		/// MakeAbsenceFile, not by this field.
		/// </summary>
		public string AbsenceFile;

		// Extra filenames for the absence intervals
		public string PublishPathAbsence;
		/// <summary>
		/// Publishing of the absence file is active only when both this and PublishPathAbsence are
		/// non-empty; see IsPublishAbsensenceActive.
		/// </summary>
		public string PublishFileNameAbsence;

		//Special settings for the absence file
		public bool OverwriteAbsenceFile;
		/// <summary>
		/// Passed with the run time to DecorateFileName when the published absence file name is
		/// built.
		/// </summary>
		public bool DecorateAbsenceFile;

		public AgressoPayrollConfig() : base()
		{

		}

		public AgressoPayrollConfig(string timeFile, string absenceFile) : this(timeFile, absenceFile, PayrollBaseConfig.Default)
		{

		}

		/// <summary>
		/// Copies the base settings from baseConfig, then sets the two file names.
		/// </summary>
		public AgressoPayrollConfig(string timeFile, string absenceFile, PayrollBaseConfig baseConfig) : base(baseConfig)
		{
			TimeFile = timeFile;
			AbsenceFile = absenceFile;
		}

		public static new AgressoPayrollConfig Default
		{
			get
			{
				return new AgressoPayrollConfig("", "");
			}
		}

		public bool IsPublishAbsensenceActive
		{
			get
			{
				// A null and an empty value count the same; either one turns publishing off.
				return !String.IsNullOrEmpty(PublishFileNameAbsence) && !String.IsNullOrEmpty(PublishPathAbsence);
			}
		}
	}
}
