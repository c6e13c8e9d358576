/*
 * Turns resource memberships (workdays, their intervals and account transactions) into payroll and
 * schedule text files. The record format comes from the protected virtual Initial/End/Put hooks,
 * which are empty here, so a subclass decides what is written. The Make* methods create
 * timestamped files under a folder per configuration and period, and check the run with
 * VerifyPayroll. They then walk every resource, active pay type and workday, folding matching
 * transactions into one shared grouping object and flushing it as records. Details returned by
 * flushed records collect in _transactions and go to PayrollTransactionService when the run report
 * succeeds. Selected intervals may be marked processed and written back per resource.
 */
#region using directives

using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Collections.Generic;

using LanvoTo.Items.Rubberband;

using LanvoTo.WebTime.Bocif;
using LanvoTo.Contracts;
using AccountTransaction = LanvoTo.WebTime.Bocif.AccountTransaction;

using TimeService = LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

using PRITANEX.Logger;
using PRITANEX.Collections;

using defConfig = LanvoTo.Payroll.Base.PayrollBaseConfig;

#endregion

namespace LanvoTo.Payroll.Base
{
	public class PayrollBase
	{
		public static Log logger = LogHandler.CreateLogger("payrollbase");

		/// <summary>
		/// Built once in the constructor from configuration.AccountCodes; HasAccountCode and
		/// GetAccountCodes only delegate to it.
		/// </summary>
		protected AccountCodeHelper		accountCodesHelper;
		/// <summary>
		/// The payroll system definition. Its Id and Name form the output folder and file names,
		/// and its AccountCodes drive both verification and the export loop.
		/// </summary>
		protected TimeService.PayrollSystem	configuration;
		/// <summary>
		/// Set only inside DeSerialize, when the deserialized object is a PayrollBaseOptions, and
		/// null until then. SaveTransactionToDb, WriteResourceSchemaFile, OrganizationalUnitList
		/// and OUId all dereference it.
		/// </summary>
		protected PayrollBaseSelection		payrollBaseSelection;
		protected defConfig			payrollBaseConfig;

		/// <summary>
		/// One transaction header per instance; SaveTransactionToDb fills in its times and details
		/// and sends it.
		/// </summary>
		private TimeService.PayrollTransaction       _currentPayrollTransaction;
		/// <summary>
		/// Receives every non-null PayrollTransactionDetails returned by PutPayrollRecord during
		/// writing. Nothing in this class clears it, so details from every run on the same instance
		/// end up in the next save.
		/// </summary>
		private List<TimeService.PayrollTransactionDetails>  _transactions;
		/// <summary>
		/// Must be assigned through the property before SaveTransactionToDb. A null service makes
		/// that call throw, and the throw is caught there and only logged as a warning.
		/// </summary>
		private IPayrollTransactionService          _payrollTransactionService;

		public IPayrollTransactionService PayrollTransactionService { get { return _payrollTransactionService; } set { _payrollTransactionService = value; } }

		/// <summary>
		/// Both paths stay empty until the matching CreatePayrollFile or CreateSchemaFile overload
		/// that takes a period has run; they then hold the last path it built.
		/// </summary>
		protected string InternalFullFileNameSalary      { get { return internalFullFileNameSalary; } }
		protected string InternalFullFileNameSchedule	 { get { return internalFullFileNameSchedule; } }

		/// <summary>
		/// Rooted at the process's current directory at the time of the call, so output lands
		/// wherever the working directory points then.
		/// </summary>
		protected string PayrollInternalDirectory { get {
			string path = Environment.CurrentDirectory+@"\Payroll";
			return path; } }

		protected string requestInclude = "Employment/Employee|Employment/Contract|OrganizationalUnit|OrganizationalUnit/CostCentre|workday/scheduleinterval|workday/workdayinterval/workdayintervaladministration|workday/workdayinterval/resultinginterval|workday/workdayinterval/accounttransaction/account";
		/// <summary>
		/// A single running group shared by all resources and pay types. Its state moves from empty
		/// to adding and then to format; it is cleared after each flush and on errors, so each pay
		/// type and resource starts empty.
		/// </summary>
		private PayrollAccountGroupingSums _accountGroupingSums = new PayrollAccountGroupingSums();
		private string internalFullFileNameSalary = string.Empty;
		private string internalFullFileNameSchedule = string.Empty;

		/// <summary>
		/// configuration must be non-null and carry AccountCodes, or the helper construction
		/// throws.
		/// </summary>
		public PayrollBase(TimeService.PayrollSystem configuration)
		{
			this.configuration = configuration;
			accountCodesHelper = new AccountCodeHelper(this.configuration.AccountCodes);
			_transactions = new List<PayrollTransactionDetails>();
			_currentPayrollTransaction = new PayrollTransaction();
		}

		/// <summary>
		/// Both properties dereference payrollBaseSelection, so they need DeSerialize to have run
		/// first. OUId returns null only when a selection exists but has no OrganizationalUnit.
		/// </summary>
		public OrganizationalUnitEntry[] OrganizationalUnitList { get { return payrollBaseSelection.OrganizationalUnits; } }
		public Identifier[] OUId { get { if (payrollBaseSelection.OrganizationalUnit == null) return null; return payrollBaseSelection.OrganizationalUnit.Id; } }

		public void Information(string message)
		{
			logger.Info(message);
		}

		public void Warning(string message)
		{
			logger.Warn(message);
		}

		public void Error(string message)
		{
			logger.Error(message);
		}

		/// <summary>
		/// Parses the XML text into T with XmlSerializer, which throws InvalidOperationException on
		/// malformed input. Deserializing a PayrollBaseOptions also stores its UserSelection, which
		/// makes this the call that gives the instance its interval and flags.
		/// </summary>
		protected T DeSerialize<T>(string xmlConfig)
		{
		    StringReader strReader = new StringReader(xmlConfig);
		    XmlSerializer ser = new XmlSerializer(typeof(T));
		    object o = ser.Deserialize(strReader);
		    if (o is PayrollBaseOptions)
		    {
		        PayrollBaseOptions options = (PayrollBaseOptions) o;
		        payrollBaseSelection = options.UserSelection;
		    }
		    return (T)o;
		}

		/// <summary>
		/// Writes plain XML to the given stream and leaves the stream open for the caller.
		/// </summary>
		public static void Serialize<T>(T entry, Stream outputStream)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			serializer.Serialize(outputStream, entry);
		}

		/// <summary>
		/// FileMode.CreateNew throws IOException if the file already exists. Disposing the
		/// GZipStream also closes the FileStream, so the compressed XML is flushed to disk when the
		/// using block ends.
		/// </summary>
		public static void Serialize<T>(T entry, string fileName)
		{
			using (GZipStream zip = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
				Serialize<T>(entry, zip);
		}

		/// <summary>
		/// Writes the same gzip-compressed XML as the two-argument overload; the file name alone
		/// decides where it goes.
		/// </summary>
		public static void Serialize<T>(T entry, string fileName, DateTime at)
		{
			using (GZipStream zip = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
				Serialize<T>(entry, zip);
		}

		/// <summary>
		/// Stamps the creation time, takes the period from the user selection and copies the
		/// collected details into an array. Any failure during the save is logged as a warning and
		/// swallowed, so a failed save never changes a run's result.
		/// </summary>
		public void SaveTransactionToDb()
		{
			this._currentPayrollTransaction.PayrollCreated = DateTime.Now;
			this._currentPayrollTransaction.From           = payrollBaseSelection.IntervalStart;
			this._currentPayrollTransaction.To             = payrollBaseSelection.IntervalEnd;

			this._currentPayrollTransaction.Details = this._transactions.ToArray();

			try
			{
				this._payrollTransactionService.CreatePayrollTransaction(OrganizationIdentifier.Default, this._currentPayrollTransaction, ViewPeriod.Now);
			}
			catch (Exception e)
			{
				logger.Warn("Could not save copy of payrolltransaction to database", e);
			}

		}

		/// <summary>
		/// The folder is "&lt;id&gt;-&lt;name&gt;" under Payroll, then "yyyyMMdd-yyyyMMdd" for the
		/// period start and end. For example, configuration 12 named Lon gives
		/// ...\Payroll\12-Lon\&lt;start&gt;-&lt;end&gt;. CreateDirectory also creates the missing
		/// parent folders.
		/// </summary>
		public string CreatePayrollPath(ViewPeriod salaryPeriod)
		{
		    string cfg = string.Format("{0}-{1}", configuration.Id.ToInternalId(), configuration.Name);
            string tp = string.Format("{0:yyyy}{0:MM}{0:dd}-{1:yyyy}{1:MM}{1:dd}", salaryPeriod.Start, salaryPeriod.End);

            string path = this.PayrollInternalDirectory + @"\" + cfg + @"\" + tp;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
		}

		/// <summary>
		/// The name is prefix_yyyyMMdd-HHmmss plus the suffix, inside the period folder. The time
		/// has one-second precision, so two calls with the same prefix, suffix and time give the
		/// same path.
		/// </summary>
		public string CreateFileNameWithDir(ViewPeriod salaryPeriod, string prefix, string suffix, DateTime at)
		{
		   string path    = CreatePayrollPath(salaryPeriod);
		   string timeStamp = string.Format("{0:yyyyMMdd}-{0:HHmmss}", at);
		   string fileName = path + @"\" + prefix + "_" + timeStamp + suffix;

			return fileName;
		}

		/// <summary>
		/// A null attest list counts as attested, and so does an empty one. Otherwise every entry
		/// must be both specified and fulfilled. Administration must be non-null.
		/// </summary>
		public bool IswiAttested(WorkdayInterval wi)
		{
			if (wi.Administration.Attest == null)
				return true;
			foreach (WorkdayIntervalAttest att in wi.Administration.Attest)
			{
				if (att.IsFulfilledSpecified == false || att.IsFulfilled == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds prefix_yyyyMMdd-HHmmss.xml.gz from the current local time, with no folder; the
		/// overload below uses the given time instead.
		/// </summary>
		private static string FileNameGZ(string fileNamePrefix)
		{
			string ext      = ".xml.gz";
			DateTime now    = DateTime.Now;
			string fileName = string.Format("{0}_{1:yyyyMMdd}-{1:HHmmss}{2}", fileNamePrefix, now, ext);
			return fileName;
		}

		private static string FileNameGZ(string fileNamePrefix, DateTime at)
		{
			string ext      = ".xml.gz";
			string fileName = string.Format("{0}_{1:yyyyMMdd}-{1:HHmmss}{2}", fileNamePrefix, at, ext);
			return fileName;
		}

		protected bool HasAccountCode(int accountId)
		{
			return accountCodesHelper.HasAccountCode(accountId);
		}

		protected List<PayrollAccountCode> GetAccountCodes(int accountId)
		{
			return accountCodesHelper.GetAccountCodes(accountId);
		}

		public PayrollSystem GetPayrollSystem()
		{
			return configuration;
		}

		/// <summary>
		/// Keeps a gzip XML copy of the input memberships in the period folder. Because Serialize
		/// uses CreateNew, a second call in the same second for the same period throws.
		/// </summary>
		public void PayrollStoreRawData(ResourceMembership[] resourceMemberships, ViewPeriod salaryPeriod, DateTime at)
		{
			string fileName  = CreateFileNameWithDir(salaryPeriod, "Rawdata", ".xml.gz", at);
			PayrollRawData nd = new PayrollRawData(resourceMemberships, salaryPeriod);
			Serialize<PayrollRawData>(nd, fileName, at);
		}

		/// <summary>
		/// A null encoding falls back to Encoding.Default. append is false, so an existing file is
		/// truncated.
		/// </summary>
		public StreamWriter CreatePayrollFile(string filename, System.Text.Encoding enc)
		{
			StreamWriter wr  = new StreamWriter(filename, false, enc == null ? System.Text.Encoding.Default : enc);
			return wr;
		}

		/// <summary>
		/// The assignment inside the argument stores the path in internalFullFileNameSalary before
		/// the file is opened. For example, configuration name ABC gives
		/// ABC_yyyyMMdd-HHmmss_Lon.txt in the period folder.
		/// </summary>
		public StreamWriter CreatePayrollFile(ViewPeriod salaryPeriod, DateTime at, System.Text.Encoding enc)
		{
			StreamWriter wr  = CreatePayrollFile(internalFullFileNameSalary = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Lon.txt", at), enc);
			return wr;
		}

		public StreamWriter CreateSchemaFile(string filename, System.Text.Encoding enc)
		{
			StreamWriter wr = new StreamWriter(filename, false, enc == null ? System.Text.Encoding.Default : enc);
			return wr;
		}

		/// <summary>
		/// Same pattern as the payroll file, with the suffix _Schema.txt, recording the path in
		/// internalFullFileNameSchedule.
		/// </summary>
		public StreamWriter CreateSchemaFile(ViewPeriod salaryPeriod, DateTime at, System.Text.Encoding enc)
		{
			StreamWriter wr = CreateSchemaFile(internalFullFileNameSchedule = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Schema.txt", at), enc);
			return wr;
		}

		/// <summary>
		/// The order is: open the payroll file, verify, write, close. Any exception, including a
		/// failed verification, is only logged, so the method still writes the statistics file and
		/// returns the run report message. A file opened before a failed verification stays on
		/// disk.
		/// </summary>
		public string MakePayrollFiles(ResourceMembership[] resourceMembership, ViewPeriod salaryPeriod, DateTime at, IResourceMembershipService resourceMembershipService, PayrollSchemaPlacement placement, 
			PayrollBaseOptions Options, Contract[] contracts = null)
		{
			PayrollStatistics ps = new PayrollStatistics();
			StreamWriter wr      = null;
	        string outErrorFilename = "";
	        string errorMessage;

	        try
			{
				wr = CreatePayrollFile(salaryPeriod, at, Options.Config.encode);
				if (!VerifyPayroll(wr, resourceMembership, ps, Options, at))
					throw new Exception("Invalid verification");
				// WritePayrollFile returns "-1" when a resource fails and "" otherwise, so the
				// path is kept for publishing only after a full run into a real file.
				if (WritePayrollFile(wr, resourceMembership, placement, Options.UserSelection, at, resourceMembershipService, ps, contracts).Equals("") &&
					wr.BaseStream.GetType().ToString().Equals("System.IO.FileStream"))
					outErrorFilename = ((FileStream)(wr.BaseStream)).Name; 

				// Closing here flushes the file before finally publishes it; the null marks it
				// closed so finally does not close it again.
				wr.Close();
				wr = null;
			}
			catch (Exception e)
			{
 				Error(e.Message);
			}
			finally
			{
				if (wr != null)
				{
					wr.Close();
					wr = null;
				}

				// Only the payroll file is published; an empty string is passed for the schema
				// file.
				if (!outErrorFilename.Equals(""))
				{
					PayrollPublication.PublishWrittenfiles(Options, outErrorFilename, "", at);
				}
				// statistik

				string fileName  = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Statistik_lon.txt", at);
				// The statistics file is written even when writing or verification failed. An
				// exception thrown here, in finally, propagates to the caller.
				wr  = new StreamWriter(fileName, false, Options.Config.encode == null ? System.Text.Encoding.Default : Options.Config.encode);
				ps.printStatistics(wr);
				wr.Close();
				wr = null;
			}

			// The report is built from the statistics collected during verification and writing,
			// and only a successful report saves the collected details.
			RunReport rr = ps.PayrollRunReport();
			if (rr.IsSuccessful)
				SaveTransactionToDb();

			errorMessage = rr.Message;
			return errorMessage;
		}

        /// <summary>
        /// No verification runs, and ps is never passed to the writer, so the statistics file
        /// prints a fresh, untouched object. The return value is the exception message, or empty
        /// when writing worked.
        /// </summary>
        public string MakeSchemaFiles(ResourceMembership[] resourceMembership, ViewPeriod salaryPeriod, DateTime at, IResourceMembershipService resourceMembershipService, PayrollBaseOptions Options)
		{
			PayrollStatistics ps = new PayrollStatistics();
			StreamWriter wr      = null;
            string outfile       = "";
			string errorMessage  = "";
			try
			{
				wr = CreateSchemaFile(salaryPeriod, at, Options.Config.encode);
				// Every path of WriteResourceSchemaFile shown returns an empty string, so this
				// test passes whenever no exception was thrown.
				if (WriteSchemaFile(wr, resourceMembership).Equals("") &&
					wr.BaseStream.GetType().ToString().Equals("System.IO.FileStream"))
					 outfile = ((FileStream)(wr.BaseStream)).Name; 
				wr.Close();
				wr = null;
			}
			catch (Exception e)
			{
 				Error(e.Message);
				errorMessage = e.Message;
			}
			finally
			{
				if (wr != null)
				{
					wr.Close();
					wr = null;
				}
					// Publishing runs on every call; after a failure outfile stays empty.
					PayrollPublication.PublishWrittenfiles(Options, "", outfile, at);
				
				// statistik
				string fileName  = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Statistik_schema.txt", at);
				wr  = new StreamWriter(fileName, false, Options.Config.encode == null ? System.Text.Encoding.Default : Options.Config.encode);
				ps.printStatistics(wr);
				wr.Close();
				wr = null;
			}
			return errorMessage;
		}

        /// <summary>
        /// Both files are created before verification. Contracts are not passed on, so
        /// WritePayrollFileInner sees null and uses no interval-to-account map.
        /// </summary>
        public string MakePayrollAndSchemaFiles(ResourceMembership[] resourceMembership, ViewPeriod salaryPeriod, DateTime at, IResourceMembershipService resourceMembershipService, PayrollSchemaPlacement placement, PayrollBaseOptions Options)
		{
			PayrollStatistics ps = new PayrollStatistics();
			StreamWriter wr      = null, wrschema = null;
            string outfile = "";
            string outfileSchema = "";
			string errorMessage;
            try
			{
				wr = CreatePayrollFile(salaryPeriod, at, Options.Config.encode);
				wrschema = CreateSchemaFile(salaryPeriod, at, Options.Config.encode);
				if (!VerifyPayroll(wr, resourceMembership, ps, Options, at))
					throw new Exception("Invalid verification");
				// Neither writer is closed inside try; finally closes the schema writer first and
				// then the payroll writer, before publishing both paths.
				if (WritePayrollAndSchemaFiles(wr, wrschema, resourceMembership, placement, Options.UserSelection, at, resourceMembershipService, ps).Equals(""))
				{           
					if (wr.BaseStream.GetType().ToString().Equals("System.IO.FileStream"))
						outfile = ((FileStream)(wr.BaseStream)).Name; 
					if (wrschema.BaseStream.GetType().ToString().Equals("System.IO.FileStream"))
						outfileSchema = ((FileStream)(wrschema.BaseStream)).Name; 
				}
			}
			catch (Exception e)
			{
 				Error(e.Message);
			}
			finally
			{
				if (wrschema != null)
				{
					wrschema.Close();
					wrschema = null;
				}
				if (wr != null)
				{
					wr.Close();
					wr = null;
				}

					PayrollPublication.PublishWrittenfiles(Options, outfile, outfileSchema, at);

				// statistik
				string fileName  = CreateFileNameWithDir(salaryPeriod, configuration.Name, "_Statistik_lon_schema.txt", at);
				wr  = new StreamWriter(fileName, false, Options.Config.encode == null ? System.Text.Encoding.Default : Options.Config.encode);
				ps.printStatistics(wr);
				wr.Close();
				wr = null;
			}
			RunReport rr = ps.PayrollRunReport();
			if (rr.IsSuccessful)
				SaveTransactionToDb();
			errorMessage = rr.Message; 
			return errorMessage;
		}

		// kontrollera om kontona i listan finns i tidtjänsten
		// summera data för statistiken
		public	bool VerifyPayroll(StreamWriter wr, ResourceMembership[] resourceMemberships, PayrollStatistics ps, PayrollBaseOptions Options, DateTime at)
		{
			bool success = true;
			if (success)
				success = VerifyPublication(wr, Options, ps, at);
			if (success)
				success = VerifyAccountCodes(wr, resourceMemberships, ps);
			if (success)
				success = VerifyResourceStatistics(wr, resourceMemberships, ps, Options.UserSelection);
			if (success)
				success = VerifyResourceData(wr, resourceMemberships, ps);
			return success;
		}

		/// <summary>
		/// Each active target (salary first, then schedule) goes through four checks: folder
		/// exists, name is valid, folder is accessible, and no existing file unless overwriting is
		/// allowed. Each check that passes sets its flag on ps. The first failure stores the
		/// message and skips every later check, including the whole schedule block.
		/// </summary>
		private bool VerifyPublication(StreamWriter wr, PayrollBaseOptions options, PayrollStatistics ps, DateTime runTime)
		{
			bool success = true;

			if (success && options.Config.IsPublishSalaryActive)
			{
				// The name is decorated with runTime when decoration is on, so the check uses the
				// same run time as the file later published.
				string name = PayrollPublication.DecorateFileName(options.Config.PublishFileName, options.Config.IsDecorateSalaryFileActive, runTime);

				if (success && !PayrollPublication.PathExists(options.Config.PublishPath))
				{
					ps.PublicationMessage = string.Format("Sökväg till lönefilen stämmer inte. '{0}'", options.Config.PublishPath);
					success = false;
				}
				else
					if (success == true)
						ps.bPayrollFilePathFound = true;

				if (success && !PayrollPublication.ValidateFileName(options.Config.PublishPath, name))
				{
					ps.PublicationMessage = string.Format("Lönefilens namn är inte korrekt: '{0}'", name);
					success = false;
				}
				else
					if (success == true)
						ps.bPayrollFileNameAcceptable = true;

				if (success && !PayrollPublication.ValidateAccessability(options.Config.PublishPath))
				{
					ps.PublicationMessage = string.Format("Åtkomst saknas för lönefilens sökväg: '{0}' Kontrollera behörighet.", options.Config.PublishPath);
					success = false;
				}
				else
					if (success == true)
						ps.bPayrollFilePathUseable = true;

				if (success && options.Config.OverwriteSalaryFile == false && PayrollPublication.FileExists(options.Config.PublishPath, name))
				{
					ps.PublicationMessage = string.Format("Det finns redan en fil med namnet: '{1}' för sökväg: '{0}'. Den kan inte skrivas över.", options.Config.PublishPath, name);
					success = false;
				}
				else
					if (success == true)
						ps.bPayrollFileNameAvailable = true;
			}

			if (success && options.Config.IsPublishScheduleActive)
			{
				string name = PayrollPublication.DecorateFileName(options.Config.PublishFileNameSchedule, options.Config.IsDecorateScheduleFileActive, runTime);

				if (success && !PayrollPublication.PathExists(options.Config.PublishPathSchedule))
				{
					ps.PublicationMessage = string.Format("Sökväg till schemafilen stämmer inte. '{0}'", options.Config.PublishPathSchedule);
					success = false;
				}
				else
					if (success == true)
						ps.bSchemaFilePathFound = true;

				if (success && !PayrollPublication.ValidateFileName(options.Config.PublishPathSchedule, name))
				{
					ps.PublicationMessage = string.Format("Schemafilens namn är inte korrekt: '{0}'", name);
					success = false;
				}
				else
					if (success == true)
						ps.bSchemaFileNameAcceptable = true;

				if (success && !PayrollPublication.ValidateAccessability(options.Config.PublishPathSchedule))
				{
					ps.PublicationMessage = string.Format("Åtkomst saknas för schemafilen sökväg: '{0}'. Kontrollera behörighet.", options.Config.PublishPathSchedule);
					success = false;
				}
				else
					if (success == true)
						ps.bPayrollFilePathUseable = true;

				if (success && options.Config.OverwriteScheduleFile == false && PayrollPublication.FileExists(options.Config.PublishPathSchedule, name))
				{
					ps.PublicationMessage = string.Format("Det finns redan en fil med namnet: '{1}' för sökväg: '{0}'. Den kan inte skrivas över.", options.Config.PublishPathSchedule, name);
					success = false;
				}
				else
					if (success == true)
						ps.bSchemaFileNameAvailable = true;
			}

			return success;
		}

		/// <summary>
		/// Counts active and inactive pay types and asks the PayrollVerifyAccountCode hook about
		/// each active one. The first failing message is kept. Here only IsActive is tested, while
		/// the export loop also needs IsActiveSpecified. Having no active pay types at all fails
		/// the run.
		/// </summary>
		private bool VerifyAccountCodes(StreamWriter wr, ResourceMembership[] resourceMemberships, PayrollStatistics ps)
		{
			bool success = true;
			bool code    = true;
			string smess = "";
			foreach (PayrollAccountCode acc in configuration.AccountCodes)
			{
				if (acc.IsActive == true)
				{
					ps.noActiveAccounts++;
					code = PayrollVerifyAccountCode(acc, out smess);
					if (code == true)
						ps.noGrantedAccounts++;
					else
					{
						if (success == true)
						{
							success = false;
							ps.AccountMessage = smess;
						}
					}
				}
				else
				{
					ps.noInactiveAccounts++; 
				}
			}
			if (ps.noActiveAccounts == 0)
			{
				success = false;
				smess = "Lönearter saknas. Löneöverföringen avbryts.";
				ps.AccountMessage = smess;
			}

			if (success == false)
			{
				Error(ps.AccountMessage);
			}
			return success;
		}

        /// <summary>
        /// Counts intervals by approval, payroll flag and attest state, for the statistics file and
        /// for the selection check below. An exception in one resource stores a message naming the
        /// employee and returns false at once, skipping the summary checks and the return-message
        /// hook.
        /// </summary>
        private bool VerifyResourceStatistics(StreamWriter wr, ResourceMembership[] resourceMemberships, PayrollStatistics ps, PayrollBaseSelection UserSelection)
		{
			bool success = true;
			foreach (ResourceMembership r in resourceMemberships) 
			{
				try
				{
					foreach (Workday wd in r.Workdays) 
					{
						if (wd.DateSpecified == true)
						{
							// The Where filter passes only intervals that have an Administration.
							foreach (WorkdayInterval w in wd.WorkdayIntervals.Where(o => o.Administration != null))
							{
								ps.WorkdayIntervals++;
                                if (w.Administration != null)
								{
									if (w.Administration.Approval == null)
										ps.nullApproval++;
									// A missing Approval counts as approved.
									if (w.Administration.Approval == null || 
										(w.Administration.Approval.IsFulfilledSpecified == true && w.Administration.Approval.IsFulfilled == true))
										ps.Approved++;
									else
										ps.notApproved++;
									if (w.Administration.Payroll != null)
									{
										if (w.Administration.Payroll.CanChangeIsProcessedSpecified == true && w.Administration.Payroll.CanChangeIsProcessed == true)
											ps.CanPayrollbeSet++;
										else
											ps.notCanPayrollbeSet++;

										if (w.Administration.Payroll.IsProcessedSpecified && w.Administration.Payroll.IsProcessed == true)
										{
											ps.PayrollSet++;
											if (w.Administration.Payroll.CanChangeIsProcessedSpecified && w.Administration.Payroll.CanChangeIsProcessed == true)
												ps.PayrollSetCanbeSet++;
											else
												ps.PayrollSetCantbeSet++;
										}
										else
										{
											ps.notPayrollSet++;
											if (w.Administration.Payroll.CanChangeIsProcessedSpecified && w.Administration.Payroll.CanChangeIsProcessed == true)
												ps.notPayrollSetCanbeSet++;
											else
												ps.notPayrollSetCantbeSet++;
										}
									}
									else
										ps.nullPayroll++;
									if (w.Administration.Attest != null)				
									{
										foreach (WorkdayIntervalAttest a in w.Administration.Attest)
										{
											if (a.IsFulfilledSpecified == true && a.IsFulfilled == true)
												ps.Attested++;
											else 
												ps.notAttested++;
										}
									}
									else
										ps.nullAttest++;

									// Runs once per counted interval over all of the resource's
									// transactions, so each transaction without an account id adds
									// to noAccountId once for every interval.
									foreach (AccountTransaction t in r.AccountTransactions)
									{
										if (t is TimeAccountTransaction)
										{
											TimeAccountTransaction tt1 = t as TimeAccountTransaction;
											int? accId = tt1.Account.Id.ToInternalId();
											if (accId == null)
												ps.noAccountId++;
										}
									}
								}
								else
								{
									ps.nullAdministration++;
									string message = string.Format("Felaktigheter i persondata/enhet saknas. [WorkdayIntervalAdministration saknas]. Datum: {0}", wd.Date.ToShortDateString());
									throw new Exception(message);
								}
							}
						}
						else
							ps.noDate++;
					}
				}
				catch (Exception e)
				{
					PayrollException(e, r);
					ps.prExceptions++;
					ps.AccountMessage = string.Format("Lönekörningen innehåller fel. Kontrollera: Anst.nr: {0}, ({1} {2}). \nFelmeddelande: {3}",
						string.IsNullOrEmpty(r.Employment.Employee.EmployeeNumber)? "-" : r.Employment.Employee.EmployeeNumber,
						string.IsNullOrEmpty(r.Employment.Employee.Name.FirstName)? "-" : r.Employment.Employee.Name.FirstName,
						string.IsNullOrEmpty(r.Employment.Employee.Name.LastName)? "-" : r.Employment.Employee.Name.LastName,
						e.Message
					);
					success = false;
					return false;
				}
			}

			// The failure checks run in a fixed priority order, and only the first matching one
			// sets StatisticsMessage.
			if (ps.noDate != 0)
			{
				ps.StatisticsMessage = "Date(s) missing in workday(s), System error";
				success = false;
			}
			else
				if (ps.noAccountId != 0)
				{
					ps.StatisticsMessage = "AccountId(s) missing in AccountTransactions, System error";
					success = false;
				}
				else
					if (ps.nullAdministration != 0)
					{
						ps.StatisticsMessage = "Administration object(s) missing in WorkdayInterval, System error";
						success = false;
					}
					else
						if (ps.nullPayroll != 0)
						{
							ps.StatisticsMessage = "Payroll object(s) missing in WorkdayInterval, System error";
							success = false;
						}
						else
							if (ps.nullAttest < 0 || ps.nullAttest > ps.WorkdayIntervals)
							{
								ps.StatisticsMessage = "Payroll object(s) missing in WorkdayInterval, System error";
								success = false;
							}
							else
							{
								// The three selection options form a bit mask: OnlyAttestedData is
								// 1, IfPayrollFlagSet is 2 and SetPayrollFlag is 4. For example,
								// attested-only plus set-flag gives 1 + 4 = 5, and the run stops
								// when no unprocessed interval may be changed.
								int internalFlags = 0;
								internalFlags += UserSelection.OnlyAttestedData	? 0x1: 0; 
								internalFlags += UserSelection.IfPayrollFlagSet	? 0x2: 0; 
								internalFlags += UserSelection.SetPayrollFlag	? 0x4: 0; 

								switch (internalFlags)
								{
									// With no options, the run stops only when every interval
									// already carries the processed flag.
									case 0:
										if (ps.notPayrollSet == 0)
										{
											ps.StatisticsMessage = "No more data to process, will not continue (0)";
											success = false;
										}
										break;
									case 1:
										if (ps.notPayrollSetCanbeSet == 0)
										{
											ps.StatisticsMessage = "+No more attested data to process, will not continue (1)";
											success = false;
										}
										break;
									case 2:
										if (ps.Approved == 0)
										{
											ps.StatisticsMessage = "+No approved data to process, will not continue (2)";
											success = false;
										}
										break;
									case 3:
										if (ps.Attested == 0)
										{
											ps.StatisticsMessage = "+No attested data to process, will not continue (3)";
											success = false;
										}
										break;
									case 4:
										if (ps.notPayrollSetCanbeSet == 0)
										{
											ps.StatisticsMessage = "+No more data to process, will not continue (4)";
											success = false;
										}
										break;
									case 5:
										if (ps.notPayrollSetCanbeSet == 0)
										{
											ps.StatisticsMessage = "+No more attested data to process, will not continue (5)";
											success = false;
										}
										break;
									case 6:
										if (ps.Attested == 0)
										{
											ps.StatisticsMessage = "+No attested data to process, will not continue (6)";
											success = false;
										}
										break;
									case 7:
										if (ps.Attested == 0)
										{
											ps.StatisticsMessage = "+No attested data to process, will not continue (7)";
											success = false;
										}
										break;
								}
							}
			// The default hook logs StatisticsMessage when success is false; overrides can change
			// both values.
			PayrollVerifyStatisticsReturnMessage(ref success, ref ps.StatisticsMessage);
			return success;
		}

		/// <summary>
		/// Asks the PayrollVerifyResourceData hook about every resource and keeps the first failing
		/// message while counting. After the first failure, success stays false, so that resource
		/// and every later one count as failed.
		/// </summary>
		private bool VerifyResourceData(StreamWriter wr, ResourceMembership[] resourceMemberships, PayrollStatistics ps)
		{
			bool success = true;
			bool grant   = true;
			string smess = "";
			foreach (ResourceMembership r in resourceMemberships)
			{
				ps.noResources++;
				grant = PayrollVerifyResourceData(r, out smess);
	
				if (grant == true)
					ps.noGratedResources++;
				else
				{
					if (success == true)
					{
						success = false;
						ps.DataMessage = smess;
					}
				}
				if (success == false)
					ps.noFailedResources++;
			}
			// DataMessage ends up holding the message of the last resource checked, and that
			// message is what gets logged.
			ps.DataMessage = smess;
			if (success == false)
			{
				Error(ps.DataMessage);
			}
				return success;
		}
 
		/// <summary>
		/// Maps each rule interval's (standard interval type, schedule interval id) pair to its
		/// item's account id. Items without an id are skipped, and on duplicate keys the first rule
		/// in order wins.
		/// </summary>
		private Dictionary<KeyIntervalReason, int> GetSubIntervalToAccountIds(Contract contract)
		{
			Dictionary<KeyIntervalReason, int> retVal = new Dictionary<KeyIntervalReason, int>();
			foreach (var rule in contract.Rules)
			{
				foreach (var interval in rule.RuleInterval)
				{
					var key = new KeyIntervalReason((int)interval.ScheduleStandardInterval,interval.ScheduleInterval.Id.ToInternalId());
					var id = interval.Item.Id.ToInternalId(); 
					if (id != null && !retVal.ContainsKey(key))
						retVal.Add(key, id.Value);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns "-1" as soon as one resource fails, which stops the remaining resources.
		/// Otherwise it returns the concatenated schema results, which are empty in every path
		/// shown.
		/// </summary>
		private string WritePayrollFileInner(StreamWriter wr, StreamWriter wrschema, ResourceMembership[] resourceMembership, PayrollSchemaPlacement placement, PayrollBaseSelection UserSelection, DateTime at, IResourceMembershipService resourceMembershipService, PayrollStatistics ps, Contract[] contracts)
		{
            string outErrorFilename = "";
			bool bTimeBlock = false;
			bool bTimeRecord = false;
			bool bResourceSave = false;
			PayrollSystem cfg = GetPayrollSystem();

			ViewPeriod resourceMembershipPeriod = new ViewPeriod(UserSelection.IntervalStart, UserSelection.IntervalEnd);
			Dictionary<int, Dictionary<KeyIntervalReason, int>> contractToKeyValues = new Dictionary<int, Dictionary<KeyIntervalReason, int>>();
			// Add throws on two contracts with the same id, and Value throws on a contract without
			// one. Neither is caught here, so the Make* caller logs it.
			if (contracts != null)
			{
				foreach (var contract in contracts)
				{
					contractToKeyValues.Add(contract.Id.ToInternalId().Value, this.GetSubIntervalToAccountIds(contract));
				}
			}
			// Reset for each resource, so a resource whose contract is not in the map gets null.
			Dictionary<KeyIntervalReason, int> toInternal = null;

			foreach (ResourceMembership rm in resourceMembership)
			{
				// Cleared per resource, so a resource whose contract is missing from the map
				// passes null to the grouping.
				toInternal = null;
				if (rm.Employment != null)
				{
					if (rm.Employment.Contract != null)
					{
						if (contractToKeyValues.ContainsKey(rm.Employment.Contract.Id.ToInternalId().Value))
							toInternal = contractToKeyValues[rm.Employment.Contract.Id.ToInternalId().Value];
					}

					// Collects every selected interval of this resource across all pay types, once
					// each, so the processed flag is set at most once per interval.
					Dictionary<WorkdayInterval, WorkdayInterval> attestWorkdayIntervals = new Dictionary<WorkdayInterval, WorkdayInterval>();
	// do not send data for oncall resources
					if (rm.IsOnCallEnabledSpecified == false || rm.IsOnCallEnabled == false)
					{
						// The time-record flag is not reset here; the second try block below
						// resets it at the end of each resource.
						bTimeBlock  = false;
						bResourceSave = false;
						ps.prResources++;
						ps.prWorkdays +=  rm.Workdays.Length;
						try
						{ 
							// With BeforeAccountCodes placement, primary resources get their
							// schema first. Because WriteResourceSchemaFile sets bTimeBlock on
							// success, no separate resource header is written for their
							// transactions.
							if (rm.IsPrimarySpecified == true && rm.IsPrimary == true && (int)placement == (int)PayrollSchemaPlacement.BeforeAccountCodes)
							{
								outErrorFilename += WriteResourceSchemaFile(wrschema, rm, ref bTimeBlock); 
							}

							// For each pay type the group runs across all days, so consecutive
							// days can merge into one record depending on the pay type's Grouping.
							foreach (PayrollAccountCode acc in cfg.AccountCodes)
							{
								if (acc.IsActiveSpecified == true && acc.IsActive== true)
								{
									// NotHome pay types are skipped for resources in their home
									// cost centre.
									if (acc.CostCentreModeSpecified == true && acc.CostCentreMode == PayrollAccountCodeCostCentreCodeMode.NotHome && rm.IsHomeCostCentre == true)
										continue;
									foreach (Workday wd in rm.Workdays)
									{
										if (wd.DateSpecified == true)
										{
											bool g = false;
											foreach (WorkdayInterval wi in wd.WorkdayIntervals.Where(o => o.Administration != null))
											{
												if (CheckIfUserSelectionAndAdministrationIsOk(wi, UserSelection) == true)
												{
													if (!attestWorkdayIntervals.ContainsKey(wi))
														attestWorkdayIntervals.Add(wi, wi);

													foreach (AccountTransaction tr in wi.AccountTransactions)
													{
														// A transaction without an account id throws, which
														// aborts this resource and the whole run with "-1".
														int? accId = tr.AccountId();
														if (accId != null)
														{
															if (accId == acc.Account.Id.ToInternalId())
															{
																if (bTimeBlock == false)
																{
																	// The resource header is written only at the first
																	// matching transaction, so a resource with nothing
																	// to export and no schema gets no header.
																	PutPayrollBeginResourceRecord(wr, wd, rm);
																	bTimeBlock = true;	
																	bTimeRecord = false;
																}
																GroupPayrollRecord(wr, _accountGroupingSums, acc, tr, wi, wd, rm, ps, toInternal, ref bTimeRecord);
																g = true;
															}
														}
														else
															throw new Exception("Missing accountID in transaction, (not specified)!");
													}
												}
												else
													ps.prNotSelectedWI++;
											}
											// After each day, GroupPayrollRecordBreak may flush an
											// interval-grouped record. This happens when the next
											// calendar day has no selected transaction for this
											// pay type, or when this day contributed none.
											if (CheckNextDayIfSameAccountCode(rm, wd.Date, acc, UserSelection) == false ||
												g == false)
											{
												GroupPayrollRecordBreak(wr, _accountGroupingSums, acc, wd, rm, ps, ref bTimeRecord);
											}
										}
										else
											throw new Exception("Missing date in workdays, (not specified)!");
									}	// end foreach
								}	// end acc.IsActiveSpecified == true && acc.IsActive== true)
								// export record
								if (_accountGroupingSums.state == PayrollAccountGroupingState.adding )
								{
									// Runs once per pay type after its day loop: whatever group is
									// still open is written as a final record, opening a time
									// record first if none is open.
									if (bTimeRecord == false)
									{
										PutPayrollBeginTimeRecord(wr, _accountGroupingSums.AccountCode, rm);
										bTimeRecord = true;
									}
									// A zero amount is written only when the group has no
									// scheduled work time. For example, a zero sum over days with
									// eight scheduled hours is dropped.
									if (!_accountGroupingSums.AccountValue.IsZero ||
										_accountGroupingSums.SchemaWorkTime == TimeSpan.Zero)
									{
										PayrollTransactionDetails transactionDetails = PutPayrollRecord(wr, _accountGroupingSums, rm);
										if (transactionDetails != null)
											this._transactions.Add(transactionDetails);

										ps.prAccountRecords++;
									}

									// Clearing here keeps the next pay type from continuing this
									// group.
									_accountGroupingSums.Clear();
								}
							} // end foreach (PayrollAccountCode acc in cfg.AccountCodes)

							// Sets the processed flag on the in-memory intervals and saves them
							// once per resource. This happens before the run ends, so flags
							// already saved stay set even if a later resource fails.
							foreach (WorkdayInterval wi in attestWorkdayIntervals.Values)
							{
								if (UserSelection.SetPayrollFlag && wi.Administration.Payroll.CanChangeIsProcessedSpecified == true && wi.Administration.Payroll.CanChangeIsProcessed == true && !wi.Administration.Payroll.IsProcessed)
								{
									wi.Administration.Payroll.IsProcessed = true;
									bResourceSave = true;
								}
							}
							if (bResourceSave == true)
							{
								specialUpdateResourceMembership(resourceMembershipService, rm, resourceMembershipPeriod);
								bResourceSave = false;
							}

						}	// try
						catch (Exception e)
						{
							// The message includes the pay type code and the group's last date
							// when known. The group is cleared so it cannot leak into another run
							// on this instance.
							PayrollException(e, rm);
							ps.prExceptions++;

							string syc = string.Empty;
							string scd = string.Empty;
							if (_accountGroupingSums.AccountCode != null && _accountGroupingSums.AccountCode.Code != null) syc = _accountGroupingSums.AccountCode.Code.ToString();
							if (_accountGroupingSums.AccountLastDate != DateTime.MinValue) scd = _accountGroupingSums.AccountLastDate.ToShortDateString();

							ps.AccountMessage = string.Format("Lönekörningen innehåller fel. Kontrollera: Anst.nr: {0} ({1} {2}) Löneart: {3} Datum: {4} \nFelmeddelande: {5}",
								string.IsNullOrEmpty(rm.Employment.Employee.EmployeeNumber)? "-" : rm.Employment.Employee.EmployeeNumber,
								string.IsNullOrEmpty(rm.Employment.Employee.Name.FirstName)? "-" : rm.Employment.Employee.Name.FirstName,
								string.IsNullOrEmpty(rm.Employment.Employee.Name.LastName)? "-" : rm.Employment.Employee.Name.LastName,
								syc, scd,
								e.Message
							);
							_accountGroupingSums.Clear();
							return "-1";
						}
						try
						{
							// Closes the open time record, writes the schema for AfterAccountCodes
							// placement, and closes the resource block if one was opened.
							if (bTimeRecord == true)
							{
								PutPayrollEndTimeRecord(wr, rm);
								bTimeRecord = false;
							}
							if (rm.IsPrimarySpecified == true && rm.IsPrimary == true && placement == PayrollSchemaPlacement.AfterAccountCodes)
							{
								outErrorFilename += WriteResourceSchemaFile(wrschema, rm, ref bTimeBlock); 
							}
							// When no header was opened for a primary resource, nothing was
							// exported, and it is only counted and logged.
							if (bTimeBlock == true)
							{
								PutPayrollEndResourceRecord(wr, rm);
								bTimeBlock = false;
							}
							else
								if (rm.IsPrimarySpecified == true && rm.IsPrimary == true)
								{
									ps.prResourcesUnprocessed++;
									if (!object.ReferenceEquals(rm.Employment, null) && !object.ReferenceEquals(rm.Employment.Employee, null))
									{
										logger.Info("Löneöverföringen hittar inga poster för person <{0}>", rm.Employment.Employee.ToString());
									}
									else if (!object.ReferenceEquals(rm.Id, null))
									{
										logger.Info("Löneöverföringen hittar inga poster för resourceMembershipId <{0}>", rm.Id.ToInternalId());
									}
									else 
									{
										logger.Info("Löneöverföringen hittar inga poster för resourceMembershipId <???>");
									}
								}
						}	// try
						catch (Exception e)
						{
							PayrollException(e, rm);
							ps.prExceptions++;

							ps.AccountMessage = string.Format("Lönekörningen innehåller fel. Felmeddelande: {0}", e.Message);
							return "-1";
						}
					}
				}
				
			} // end foreach (ResourceMembership rm in resourceMembership)
			return outErrorFilename;
		}

		/// <summary>
		/// Looks for the workday dated exactly one day later, comparing full DateTime values. Only
		/// the first such workday is checked. It returns true when one of its selected intervals
		/// has a transaction for this pay type's account; an unspecified date or no match gives
		/// false.
		/// </summary>
		public bool CheckNextDayIfSameAccountCode(ResourceMembership r, DateTime Date, PayrollAccountCode payrollAccountCode, PayrollBaseSelection UserSelection)
		{
			foreach (Workday wd in r.Workdays)
			{
				if (wd.Date == Date.AddDays(1))
				{
					if (wd.DateSpecified == false)
						break;
                    foreach (WorkdayInterval wi in wd.WorkdayIntervals.Where(o => o.Administration != null))
                    {
                        if (CheckIfUserSelectionAndAdministrationIsOk(wi, UserSelection) == true)
                        {
					        foreach (AccountTransaction tr in wi.AccountTransactions)
					        {
						        int? accId = tr.AccountId();
						        if (accId != null)
						        {
							        if (accId == payrollAccountCode.Account.Id.ToInternalId())
							        {
								        return true;
							        }
						        }
					        }
                        }
                    }
                    break;
				}
			}
			return false;
		}

		/// <summary>
		/// An interval is selected when it is attested (if only attested data is wanted), and not
		/// yet processed (unless already-processed data is included), and changeable (if the run
		/// sets the flag). Payroll is dereferenced unless IfPayrollFlagSet is true and
		/// SetPayrollFlag is false, so it must be non-null in the other cases.
		/// </summary>
		public bool CheckIfUserSelectionAndAdministrationIsOk(WorkdayInterval wi, PayrollBaseSelection UserSelection)
		{
			if (UserSelection.OnlyAttestedData == false || this.IswiAttested(wi) == true)
			{
				if (UserSelection.IfPayrollFlagSet == true || wi.Administration.Payroll.IsProcessedSpecified == false || wi.Administration.Payroll.IsProcessed == false)
				{
					if (UserSelection.SetPayrollFlag == false || (wi.Administration.Payroll.CanChangeIsProcessedSpecified == true && wi.Administration.Payroll.CanChangeIsProcessed == true))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The same writer serves as the schema writer, so schema records land inside the payroll
		/// file, and no schema header or footer is written.
		/// </summary>
		public string WritePayrollFile(StreamWriter wr, ResourceMembership[] resourceMembership, PayrollSchemaPlacement placement, PayrollBaseSelection UserSelection, DateTime at, IResourceMembershipService resourceMembershipService, PayrollStatistics ps, Contract[] contracts)
		{
            string outfile = "";
			InitialPayroll(wr);
			outfile = WritePayrollFileInner(wr, wr, resourceMembership, placement, UserSelection, at, resourceMembershipService, ps, contracts);
			EndPayroll(wr);
			return outfile;
		}

        /// <summary>
        /// The footers close in reverse order of the headers: schema first, then payroll.
        /// </summary>
        public string WritePayrollAndSchemaFiles(StreamWriter wr, StreamWriter wrschema, ResourceMembership[] resourceMembership, PayrollSchemaPlacement placement, PayrollBaseSelection UserSelection, DateTime at, IResourceMembershipService resourceMembershipService, PayrollStatistics ps, Contract[] contracts = null)
		{
			string outfile = "";
			InitialPayroll(wr);
			InitialSchema(wrschema);
			outfile = WritePayrollFileInner(wr, wrschema, resourceMembership, placement, UserSelection, at, resourceMembershipService, ps, contracts);
			EndSchema(wrschema);
			EndPayroll(wr);
			return outfile;
		}

		private void specialUpdateResourceMembership(IResourceMembershipService resourceMembershipService, ResourceMembership resourceMembership, ViewPeriod period) 
			// in order to bypass update-function
		{
			// The copy carries only the id, dates, interval times, status and administration. The
			// administration's Payroll, Attest, SelfAttest, Approval and Resource are the same
			// objects as in the source, not copies.
			ResourceMembership rm = new ResourceMembership()
				{
					Id          = resourceMembership.Id,
					Workdays    = PRITANEX.Collections.EnumerableExtensions.Select(resourceMembership.Workdays, w => new Workday()
												{
													Date = w.Date,
													DateSpecified = w.DateSpecified,
													WorkdayIntervals = PRITANEX.Collections.EnumerableExtensions.Select(w.WorkdayIntervals, wi => new WorkdayInterval                                                      
													   {
														   Time              = wi.Time,
														   TimeSpecified     = wi.TimeSpecified,
														   Status			 = wi.Status,
														   StatusSpecified	 = wi.StatusSpecified,
														   Administration    = new WorkdayIntervalAdministration
																				{
																					 WorkdayIntervalTime					= wi.Time,
																					 WorkdayIntervalTimeSpecified			= wi.TimeSpecified,
																					 Payroll							= wi.Administration.Payroll,
																					 Attest								= wi.Administration.Attest,
																					 SelfAttest							= wi.Administration.SelfAttest,
																					 Approval							= wi.Administration.Approval,
																					 Resource							= wi.Administration.Resource
																				} 
													    }).ToList().ToArray()
					}).ToList().ToArray()
				};
			resourceMembershipService.UpdateResourceMembership(OrganizationIdentifier.Default, rm, period);
		}

		/// <summary>
		/// Folds one transaction into the running group "ag" for the current pay type. An empty
		/// group starts with it. For Date/DateTime grouping, and for every grouping without a case
		/// of its own, a new date flushes the group as one record, clears it and recurses, so the
		/// transaction opens a fresh group; EachTransaction flushes on every transaction. The
		/// recursion is one level deep, because after Clear the state is empty again.
		/// </summary>
		private void GroupPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, PayrollAccountCode payrollAccountCode, AccountTransaction transaction, WorkdayInterval wi, Workday wd, ResourceMembership r, PayrollStatistics ps, Dictionary<KeyIntervalReason, int> accountToIntervalMap, ref bool bTimeblock)
		{
			int nowork = 0;
			TimeSpan schema       = TimeSpan.Zero;
			TimeSpan transval	  = TimeSpan.Zero;

			// The day's scheduled work time is used to decide whether a TimeInterval transaction
			// counts at all.
			schema  = PayrollAccountGroupingSums.GetSchemaWorkTime(wd, ref nowork);
			if (payrollAccountCode.Unit == PayrollAccountCodeUnit.TimeInterval)
				transval = transaction.AmountTS();
			// Non-TimeInterval units always go through. TimeInterval transactions need
			// UnitSpecified and either scheduled time or a non-zero amount. For example, an
			// unscheduled day with a zero amount is ignored.
			if (payrollAccountCode.Unit != PayrollAccountCodeUnit.TimeInterval ||
				(payrollAccountCode.UnitSpecified && payrollAccountCode.Unit == PayrollAccountCodeUnit.TimeInterval && 
				(schema != TimeSpan.Zero || transval != TimeSpan.Zero)))
			{
				switch (ag.state)
				{
					case PayrollAccountGroupingState.empty:
						ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
						break;
					case PayrollAccountGroupingState.adding:
						switch (payrollAccountCode.Grouping)
						{
							case PayrollAccountCodeGrouping.Date:
							case PayrollAccountCodeGrouping.DateTime:
							default:
								// Date, DateTime and every grouping without its own case share
								// this block. For example, with Date grouping, a group last dated
								// Monday takes a Monday transaction, but a Tuesday one flushes it
								// first.
								if (payrollAccountCode.Grouping != PayrollAccountCodeGrouping.EachTransaction && ag.AccountLastDate == wd.Date)
								{
									ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
									break;
								}
								else
								{
									ag.state = PayrollAccountGroupingState.format;

									if (bTimeblock == false)
									{
										PutPayrollBeginTimeRecord(wr, payrollAccountCode, r);
										bTimeblock = true;
									}

									// Same zero-amount rule as the per-pay-type flush in
									// WritePayrollFileInner.
									if (!ag.AccountValue.IsZero ||
										ag.SchemaWorkTime == TimeSpan.Zero)
									{
										PayrollTransactionDetails transactionDetails = PutPayrollRecord(wr, ag, r);
										if (transactionDetails != null)
											this._transactions.Add(transactionDetails);
										ps.prAccountRecords++;
									}

									ag.Clear();

									GroupPayrollRecord(wr, ag, payrollAccountCode, transaction, wi, wd, r, ps, accountToIntervalMap, ref bTimeblock);
									break;
								}
							// Both interval groupings keep adding; only GroupPayrollRecordBreak or
							// the end of the pay type flushes them.
							case PayrollAccountCodeGrouping.DateInterval_Interval_and_Day :
								ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
								break;
							case PayrollAccountCodeGrouping.DateInterval_Interval:
								ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
								break;
							case PayrollAccountCodeGrouping.DateInterval_and_Day:
								{
									TimeSpan now   = TimeSpan.Zero;
									int size  = 0;
									now       = PayrollAccountGroupingSums.GetSchemaWorkTime(wd, ref size);
									TimeSpan tranAmount  = transaction.AmountTS();
									TimeSpan tranDuration = tranAmount.Duration();
									// A transaction joins the group when its absolute length in
									// minutes equals the day's schedule and the group so far
									// equals its scheduled time. For example, 8 h on an 8 h day
									// extends a run of full days. Otherwise SamePercent decides.
									if (tranDuration.TotalMinutes == now.TotalMinutes &&
										ag.AccountValue == ag.SchemaWorkTime)
									{
										ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
									}
									else if (ag.SamePercent(transaction.AmountTS().Duration().TotalMinutes, now.TotalMinutes))
									{
										ag.Add(wd, payrollAccountCode, transaction, accountToIntervalMap);
									}
									else
									{
										if (bTimeblock == false)
										{
											PutPayrollBeginTimeRecord(wr, payrollAccountCode, r);
											bTimeblock = true;
										}

										// Unlike the Date branch, a group with a zero amount is
										// never written here.
										if (!ag.AccountValue.IsZero)
										{
										    PayrollTransactionDetails transactionDetails = PutPayrollRecord(wr, ag, r);
										    if (transactionDetails != null)
                                                this._transactions.Add(transactionDetails);
                                            ps.prAccountRecords++;
										}

										ag.Clear();
										GroupPayrollRecord(wr, ag, payrollAccountCode, transaction, wi, wd, r, ps, accountToIntervalMap, ref bTimeblock);
									}
								}
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Acts only on open DateInterval_Interval and DateInterval_and_Day groups, and only when
		/// this day differs from the group's last scheduled date. Other groupings flush in
		/// GroupPayrollRecord or at the end of the pay type.
		/// </summary>
		private void GroupPayrollRecordBreak(StreamWriter wr, PayrollAccountGroupingSums ag, PayrollAccountCode payrollAccountCode, Workday wd, ResourceMembership r, PayrollStatistics ps, ref bool bTimeblock)
		{
			if (ag.AccountCode != null && 
				(ag.AccountCode.Grouping == PayrollAccountCodeGrouping.DateInterval_Interval || 
				ag.AccountCode.Grouping == PayrollAccountCodeGrouping.DateInterval_and_Day) &&
				ag.state == PayrollAccountGroupingState.adding &&
				wd.Date != ag.SchemaLastDate)
			{
				int nowork = 0;		
				TimeSpan schema = PayrollAccountGroupingSums.GetSchemaWorkTime(wd, ref nowork);	

				// On a day with no scheduled time, the group is written directly. That record
				// opens no time record, is not counted, and its details are not collected. The
				// time-record flag is then reset.
				if (schema == TimeSpan.Zero)
				{
					PutPayrollRecord(wr, ag, r);				
					ag.Clear();
					bTimeblock = false;
					return;
				}

				ag.state = PayrollAccountGroupingState.format;

				if (bTimeblock == false)
				{
					PutPayrollBeginTimeRecord(wr, payrollAccountCode, r);
					bTimeblock = true;
				}

				if (!ag.AccountValue.IsZero)
				{
				    PayrollTransactionDetails transactionDetails = PutPayrollRecord(wr, ag, r);
				    if (transactionDetails != null)
                        this._transactions.Add(transactionDetails);
                    ps.prAccountRecords++;
				}
				ag.Clear();
			}
		}

		/// <summary>
		/// The empty virtual hooks below define the output format; a subclass overrides the ones it
		/// needs, and the defaults write nothing.
		/// </summary>
		protected virtual void InitialPayroll(StreamWriter wr)
		{
		}

		protected virtual void EndPayroll(StreamWriter wr)
		{
		}

		protected virtual void PutPayrollBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
		{
		}

		protected virtual void PutPayrollEndResourceRecord(StreamWriter wr, ResourceMembership r)
		{
		}

		protected virtual void PutPayrollBeginTimeRecord(StreamWriter wr, PayrollAccountCode payrollAccountCode, AccountTransaction transaction, WorkdayInterval wi, Workday wd, ResourceMembership r)
		{
		}

		/// <summary>
		/// Returning null by default means no details are collected and SaveTransactionToDb sends
		/// an empty list.
		/// </summary>
		protected virtual PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
		{
			return null;
		}

		protected virtual void PutPayrollBeginTimeRecord(StreamWriter wr, PayrollAccountCode AccountCode, ResourceMembership r)
		{
		}

		protected virtual void PutPayrollEndTimeRecord(StreamWriter wr, ResourceMembership r)
		{
		}

		/// <summary>
		/// Logs the failure with employment and employee numbers and name, using "-" for empty
		/// values. It needs r.Employment and its Employee to be non-null.
		/// </summary>
		protected virtual void PayrollException(Exception ex, ResourceMembership r)
		{
			Error(string.Format("Lönekörningen kan inte gå klart. Felmeddelande: {0}, employment number: {1}, employee number {2}, ({3} {4})",
									ex.Message,
									string.IsNullOrEmpty(r.Employment.EmploymentNumber)? "-" : r.Employment.EmploymentNumber,
									string.IsNullOrEmpty(r.Employment.Employee.EmployeeNumber)? "-" : r.Employment.Employee.EmployeeNumber,
									string.IsNullOrEmpty(r.Employment.Employee.Name.FirstName)? "-" : r.Employment.Employee.Name.FirstName,
									string.IsNullOrEmpty(r.Employment.Employee.Name.LastName)? "-" : r.Employment.Employee.Name.LastName
									));
		}

		public string WriteSchemaFile(StreamWriter wr, ResourceMembership[] resourceMembership)
		{
			string outErrorFilename = "";
			bool bResourceOK = false;
			InitialSchema(wr);
			foreach( ResourceMembership rm in resourceMembership)
			{
				// Together with the inner test, only resources explicitly flagged as primary are
				// written.
				if (rm.IsPrimarySpecified == true)
				{
					if (rm.IsPrimarySpecified == false || rm.IsPrimary == true)
					{
						bResourceOK = false;
						// The variable is overwritten for each resource, so the value returned is
						// the last resource's result.
						outErrorFilename = WriteResourceSchemaFile(wr, rm, ref bResourceOK);
						if (bResourceOK == true)
						{ 
							PutSchemaEndResourceRecord(wr, rm);
						}
					}
				}
			}
			EndSchema(wr);
			return outErrorFilename;
		}

		/// <summary>
		/// Skips days before the selection start and writes the resource and schema headers on the
		/// first included day. Each day's attendance intervals are written either as one record per
		/// day or as intervals with contiguous ones merged. bResource is set only after the schema
		/// end record is written.
		/// </summary>
		private string WriteResourceSchemaFile(StreamWriter wr, ResourceMembership r, ref bool bResource)
		{
			string outErrorFilename = "";
			bool bperday = GroupSchemaFileGroupPerDay();
			string day = "";
			bool bFirstResourceTime = true;
			DateTime lastEndTime = DateTime.MinValue;
			if (r.Employment == null)
				return outErrorFilename;
			try
			{
				foreach (Workday wd in r.Workdays) // foreach day in interval
				{
					if (wd.Date >= payrollBaseSelection.IntervalStart)
					{
						if (bFirstResourceTime == true)
						{
							PutSchemaBeginResourceRecord(wr, wd, r);
							PutSchemaBeginSchemaRecord(wr, wd, r);
							bFirstResourceTime = false;
						}
						day = wd.Date.ToShortDateString();

						// Only attendance-type intervals count, and a null schedule is treated as
						// empty.
						List<ScheduleInterval> intervals = (wd.Schedule ?? new ScheduleInterval[0]).Where(i => i.StandardType == ScheduleStandardIntervalType.Attendence).ToList();
						List<ScheduleInterval> resultingIntervals = new List<ScheduleInterval>();
						// A day with no attendance gets a zero-length record, unless an earlier
						// interval already ended on that date, such as a shift that crosses
						// midnight.
						if (!intervals.Any() && lastEndTime.Date != wd.Date.Date)
						{
							PutSchemaIntervalRecord(wr, wd.Date, wd.Date, TimeSpan.Zero, r);
						}
						else
						{
							// When the else branch runs with no intervals, the day's date is
							// used for start and end.
							DateTime sindate    = intervals.Any() ? intervals.Select(o => o.Start).Min() : wd.Date;
							// Start and end span from the earliest start to the latest end, and
							// the length adds each interval's LengthTS or End minus Start. For
							// example, 08:00–12:00 plus 13:00–17:00 gives a span of 08:00–17:00
							// with length 8 h.
							DateTime seindate   = intervals.Any() ? intervals.Select(o => o.End).Max() : wd.Date;
							TimeSpan sinlenght = TimeSpan.Zero;
							intervals.ForEach(o => sinlenght = sinlenght.Add(o.LengthTS ?? o.End - o.Start));
							if (bperday == true)
							{
								// if workday is not marked as worktime we have to fake it.
								if (!intervals.Any() && lastEndTime.Date == wd.Date.Date)
								{
									sindate = wd.Date;
									seindate = wd.Date;
									sinlenght = TimeSpan.Zero;
								}
								day = sindate.ToShortDateString(); 
								PutSchemaIntervalRecord(wr, sindate, seindate, sinlenght, r);
								PutSchemaIntervalEndRecord(wr, sindate, seindate, sinlenght, r);
								lastEndTime = seindate;
							}
							else
							{
								// check for none contiguous
								if (intervals.Count > 1)
								{
									// An interval whose start equals the previous kept interval's
									// end is merged into it. For example, 08:00–12:00 and
									// 12:00–16:00 become 08:00–16:00 with Length "PT8H0M". Only
									// the Hours and Minutes components are formatted, so a whole
									// day is not shown. The kept entries are the schedule's own
									// objects, so merging changes them in place.
									DateTime lastdate = DateTime.MinValue;
									DateTime curdate  = DateTime.MaxValue;
									TimeSpan tLength  = TimeSpan.Zero;
									int i = 0;
									foreach (var entry in intervals)
									{
										if (i > 0)
										{
											if (entry.Start == curdate)
											{
												resultingIntervals[i - 1].End = entry.End;
												tLength = (entry.LengthTS ?? entry.End - entry.Start) + (resultingIntervals[i - 1].LengthTS ?? entry.Start - resultingIntervals[i - 1].Start);
												resultingIntervals[i - 1].Length = string.Format("PT{0}H{1}M", tLength.Hours, tLength.Minutes);
											}
											else
											{
												resultingIntervals.Add(entry);
												lastdate = entry.Start;
												curdate = entry.End;
												i++;
											}
										}
										else
										{
											resultingIntervals.Add(entry);
											lastdate = entry.Start;
											curdate = entry.End;
											i++;
										}
									}
								}
								else
								{
									resultingIntervals = intervals;
								}

								foreach (var entry in resultingIntervals)
								{
									day = entry.Start.ToShortDateString(); 
									PutSchemaIntervalRecord(wr, entry.Start, entry.End, entry.Length, r);

									lastEndTime = entry.End;
								}
								// The closing interval record is written only when the day had
								// attendance intervals.
								if (intervals.Count > 0)
								{
									PutSchemaIntervalEndRecord(wr, sindate, seindate, sinlenght, r);
								}
							}
						}
					}
				}	// end foreach (Workday wd in r.Workdays)
				PutSchemaEndSchemaRecord(wr, r);
				bResource = true;
			}	// try
			catch (Exception e)
			{
				string s = string.Format("Fel vid skapande av schemafil. Kontrollera: Anst.nr: {0}, ({1} {2}), Datum/Intervall: {3}. \n\n [Felmeddelande: PayrollBase/WriteResourceSchemaFile(): {4}]",
					string.IsNullOrEmpty(r.Employment.Employee.EmployeeNumber)? "-" : r.Employment.Employee.EmployeeNumber,
					string.IsNullOrEmpty(r.Employment.Employee.Name.FirstName)? "-" : r.Employment.Employee.Name.FirstName,
					string.IsNullOrEmpty(r.Employment.Employee.Name.LastName)? "-" : r.Employment.Employee.Name.LastName,
					day, e.ToString()
				);
				// Rethrown as a plain Exception whose text holds the employee, the day being
				// processed and the full original exception text.
				throw new Exception(s);
			}
			return outErrorFilename;
		}

		protected virtual void InitialSchema(StreamWriter wr)
		{
		}

		protected virtual void EndSchema(StreamWriter wr)
		{
		}

		/// <summary>
		/// Returning true selects one schema record per day; overriding it to false selects
		/// per-interval records with merging.
		/// </summary>
		protected virtual bool GroupSchemaFileGroupPerDay()
		{
			return true;
		}

		/// <summary>
		/// Schema resource begin and end records use the payroll ones by default, so both files
		/// share the same resource framing.
		/// </summary>
		protected virtual void PutSchemaBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
		{
			PutPayrollBeginResourceRecord(wr, wd, r);
		}

		protected virtual void PutSchemaEndResourceRecord(StreamWriter wr, ResourceMembership r)
		{
			PutPayrollEndResourceRecord(wr, r);
		}

		protected virtual void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, string Length, ResourceMembership r)
		{
		} 

		protected virtual void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
		{
		} 

		protected virtual void PutSchemaIntervalEndRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
		{
		} 
 
		protected virtual void PutSchemaBeginSchemaRecord(StreamWriter wr, Workday wd, ResourceMembership r)
		{
		}

		protected virtual void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
		{
		}

		protected virtual void PayrollVerifyStatisticsReturnMessage(ref bool ret, ref string StatisticsMessage)
		{
			if (ret == false)
			{
				Error(StatisticsMessage);
			}
		}

		/// <summary>
		/// Both default checks accept everything with an empty message; overrides decide when
		/// verification fails.
		/// </summary>
		protected virtual bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
		{
			mess = "";
			return true;
		}

		protected virtual bool PayrollVerifyResourceData(ResourceMembership r, out string mess)
		{
			bool ok = true;
			mess = "";
			return ok;
		}
	}
}
