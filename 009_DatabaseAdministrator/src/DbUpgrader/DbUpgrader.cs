using System;
using System.Diagnostics;
using System.Text;

using DatabaseAdministrator;
using WorkList;

namespace DbUpgrader
{
	/// <summary>
	/// The basic upgrader class.
	/// Contains references to the current DBMS and ADO interface,
	/// maintains a list of conversion steps for the upgrader,
	/// and that has the logic for orchestrating the entire process.
	/// The stream(s) of metadata associated with a particular 
	/// application are supplied by the DbVersionsGrid instance.
	/// </summary>
	public class DbUpgrader
	{
		/// <summary>
		/// Backing for Provider property
		/// </summary>
		protected DbProviderSpecifics m_provider;

		/// <summary>
		/// Backing for VersionsGrid property
		/// </summary>
		private DbVersionsGrid m_versionsGrid;

		/// <summary>
		/// Backing for WorkList property
		/// </summary>
		private WorkList.WorkList m_workList;

		/// <summary>
		/// Backing for UseTransaction property
		/// </summary>
		private bool m_useTransaction;

		/// <summary>
		/// Backing for PreviewOnly property
		/// </summary>
		private bool m_previewOnly;

		/// <summary>
		/// A list of changes detected by the last verify operation 
		/// </summary>
		public WorkList.WorkList WorkList
		{
			get
			{
				return m_workList;
			}
		}

		/// <summary>
		/// Initialization for upgrade derived types 
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="versionsGrid"></param>
		/// <param name="useTransaction"></param>
		/// <param name="previewOnly">When true, do NOT take any action that would tip out the results</param>
		protected DbUpgrader(DbProviderSpecifics provider, DbVersionsGrid versionsGrid, bool useTransaction, bool previewOnly)
		{
			m_provider = provider;
			m_versionsGrid = versionsGrid;
			m_useTransaction = useTransaction;
			m_previewOnly = previewOnly;

			// Zero disables the command timeout so that long conversion scripts and structural
			// changes are not cut off mid-step.
			m_provider.CommandTimeout = 0;
		}

		/// <summary>
		/// A ctor so used here to hide the basic ctor
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="versionsGrid"></param>
		public DbUpgrader(DbProviderSpecifics provider, DbVersionsGrid versionsGrid)
			: this(provider, versionsGrid, false, false)
		{
		}

		/// <summary>
		/// Another ctor so used here to hide the basic ctor
		/// </summary>
		/// <param name="providerInvariantName"></param>
		/// <param name="connectionString"></param>
		/// <param name="versionsGrid"></param>
		private DbUpgrader(string providerInvariantName, string connectionString, DbVersionsGrid versionsGrid)
			: this(DbProviderSpecifics.CreateProviderSpecificInstance(providerInvariantName, connectionString), versionsGrid)
		{
		}

		/// <summary>
		/// Ask the metadata collector to read the live database
		/// </summary>
		/// <returns></returns>
		protected virtual Metadata GetMetadataActual()
		{
			Metadata metadata = m_provider.GetMetadataFromDatabase(false);

			return metadata;
		}

		/// <summary>
		/// Access grid for versions 
		/// </summary>
		/// <returns></returns>
		protected Metadata GetMetadataExpected()
		{
			return m_versionsGrid.GetMetadataExpected();
		}

		/// <summary>
		/// Retrieve the database version information from an existing database "SystemTable"
		/// </summary>
		/// <returns></returns>
		public virtual DatabaseVersion GetDatabaseVersionActual()
		{
			DatabaseVersion dbv = null;
			// A missing version record gives null here, which callers treat as an unversioned
			// database.
			DatabaseVersionInfo info = DatabaseVersionInfo.Read(m_provider);
			if (info != null)
			{
				dbv = info.DatabaseVersion;
			}

			return dbv;
		}

		/// <summary>
		/// Retrieve the DatabaseVersionInfo instance that matches the current 
		/// application version info
		/// </summary>
		/// <returns></returns>
		public DatabaseVersion GetDatabaseVersionExpected()
		{
			return m_versionsGrid.GetDatabaseVersionExpected();
		}

		/// <summary>
		/// Try to match metadata Expected against Actual.  When they
		/// are the same then the databases are viewed as equivalent.
		/// </summary>
		/// <param name="dbvExpected"></param>
		/// <param name="dbvActual"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		private bool MatchActualDatabaseVersionToGrid(out DatabaseVersion dbvExpected, out DatabaseVersion dbvActual, out Metadata metadataExpected, out Metadata metadataActual, out string msg)
		{
			metadataExpected = null;
			msg = null;

			dbvActual = GetDatabaseVersionActual();
			bool b;

			if (dbvActual == null)
			{
				// No version record: report the database as unversioned
				dbvExpected = GetDatabaseVersionExpected();
				msg = BuildMessage(dbvExpected, dbvActual, null);
				metadataActual = GetMetadataActual();
				return false;
			}

			// Do program versions match?  we haven't gotten anywhere until they do
			Version version = dbvActual.ProgramVersion;
			// The expected version is looked up at the database's own program version, not at the
			// final release, so an older database can still match its grid row and be upgraded.
			dbvExpected = m_versionsGrid.GetDatabaseVersion(version);
			// Equality covers both program and metadata version, so a database at a known program
			// version but with a different metadata version fails here.
			b = (dbvActual.Equals(dbvExpected));
			if (b == false)
			{
				// Program versions didn't match, we're done 
				WorkList.WorkList workList = null;
				// The worklist is null on purpose; when versions differ the message only reports
				// the version mismatch.
				msg = BuildMessage(dbvExpected, dbvActual, workList);

				// Actual metadata is still read so the caller can include it in the failure
				// report.
				metadataActual = GetMetadataActual();
			}
			else
			{
				// Program versions matched, now compare metadata 
				b = MatchActualMetadataToGrid(dbvActual, out metadataExpected, out metadataActual, out msg);
			}

			return b;
		}

		/// <summary>
		/// Compare the actual database metadata to the artifact available from the DbVersionsGrid instance
		/// </summary>
		/// <param name="dbvActual"></param>
		/// <param name="metadataExpected"></param>
		/// <param name="metadataActual"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		private bool MatchActualMetadataToGrid(DatabaseVersion dbvActual, out Metadata metadataExpected, out Metadata metadataActual, out string msg)
		{
			bool b = false;
			msg = null;

			Version version = dbvActual.ProgramVersion;
			WorkList.WorkList workList = null;
			metadataActual = GetMetadataActual();

			// Zero out version information
			metadataActual.VersionInfo = null;

			metadataExpected = m_versionsGrid.GetMetadata(version);

			// Optional objects are ignored here, so a database missing only optional objects still
			// counts as matching its version.
			b = MatchMetadata(metadataExpected, metadataActual, out workList, true);
			if (b == false)
			{
				msg = BuildMessage(workList);
			}

			return b;
		}

		/// <summary>
		/// Format one or the other into something useful
		/// </summary>
		/// <param name="dbvExpected"></param>
		/// <param name="dbvActual"></param>
		/// <param name="workList"></param>
		/// <returns></returns>
		public string BuildMessage(DatabaseVersion dbvExpected, DatabaseVersion dbvActual, WorkList.WorkList workList)
		{
			string str = null;

			// Only when versions agree is the worklist worth reporting; otherwise the version
			// difference is the explanation.
			if (dbvActual != null && dbvActual.Equals(dbvExpected) == true)
			{
				str = BuildMessage(workList);
			}
			else
			{
				str = BuildMessage(dbvExpected, dbvActual);
			}

			return str;
		}

		/// <summary>
		/// Format what we know about database compare from workframe steps
		/// </summary>
		/// <param name="workList"></param>
		/// <returns></returns>
		private string BuildMessage(WorkList.WorkList workList)
		{
			string msg;

			if (workList == null)
			{
				msg = "(No worklist provided.)";
			}
			else
			{
				msg = "Skillnader i metadata: " + workList.Summary();
				msg += "\nFörklaring: " + workList.Explanation;
			}

			return msg;
		}

		/// <summary>
		/// Format the differences/similarities between version and metadata info
		/// </summary>
		/// <param name="dbvExpected"></param>
		/// <param name="dbvActual"></param>
		/// <returns></returns>
		private string BuildMessage(DatabaseVersion dbvExpected, DatabaseVersion dbvActual)
		{
			string msg = null;

			string strExpectedProgram = BuildVersionString(dbvExpected, true);
			string strActualProgram = BuildVersionString(dbvActual, true);

			if (!strExpectedProgram.Equals(strActualProgram))
			{
				// msg starts as null; string concatenation treats null as empty, so the result is
				// null only if neither version differs.
				msg += "Program version: expected " + strExpectedProgram + ", actual " + strActualProgram + Environment.NewLine;
			}

			strExpectedProgram = BuildVersionString(dbvExpected, false);
			strActualProgram = BuildVersionString(dbvActual, false);
			if (!strExpectedProgram.Equals(strActualProgram))
			{
				msg += "Metadata version: expected " + strExpectedProgram + ", actual " + strActualProgram + Environment.NewLine;
			}

			return msg;
		}

		/// <summary>
		/// Abstracted Helper for above; 
		/// </summary>
		/// <param name="dbv"></param>
		/// <param name="optionProgramVersion"></param>
		/// <returns></returns>
		private string BuildVersionString(DatabaseVersion dbv, bool optionProgramVersion)
		{
			// "---" marks a missing version or version part in the message.
			string ret = "---";
			if (optionProgramVersion)
			{
				if (dbv != null && dbv.ProgramVersion != null)
				{
					ret = dbv.ProgramVersion.ToString();
				}
			}
			else
			{
				if (dbv != null && dbv.MetadataVersion != null)
				{
					ret = dbv.MetadataVersion.ToString();
				}
			}

			return ret;
		}

		/// <summary>
		/// Overridable mechanism to update the system table (add new DatabaseVersionInfo, update existing, or remove existing)
		/// </summary>
		/// <param name="dbvi"></param>
		protected virtual void UpdateSystemTable(SystemTableClient dbvi)
		{
			SystemTableClient.Update(m_provider, dbvi);
		}

		/// <summary>
		/// UpgradeDatabase - process the entire database.
		/// Verify that the database is a known version
		/// Process the steps in the list, step by step until 
		/// getting to the high-water mark.  This method is 
		/// expected to be called immediately after a CreateEmptyDatabase...
		/// </summary>
		public bool UpgradeDatabase()
		{
			bool bRet;
			string msg;
			DatabaseVersion dbvExpected;
			DatabaseVersion dbvActual;
			Metadata metadataExpected;
			Metadata metadataActual;


			// On failure this overload throws with every piece of diagnostic data that is not
			// null, so callers get either true or an exception.
			bRet = UpgradeDatabase(out dbvExpected, out dbvActual, out metadataExpected, out metadataActual, out msg);
			if (bRet == false)
			{
				string errMsg = "UpgradeDatabase failed: ";
				errMsg += Environment.NewLine;
				errMsg += msg;
				errMsg += Environment.NewLine;

				if (dbvExpected != null)
				{
					errMsg += dbvExpected.ToString();
					errMsg += Environment.NewLine;
				}
				if (dbvActual != null)
				{
					errMsg += dbvActual;
					errMsg += Environment.NewLine;
				}

				if (metadataExpected != null)
				{
					errMsg += metadataExpected.ToString();
					errMsg += Environment.NewLine;
				}
				if (metadataActual != null)
				{
					errMsg += metadataActual.ToString();
					errMsg += Environment.NewLine;
				}


				throw new ApplicationException(errMsg);
			}

			return bRet;
		}

		/// <summary>
		/// UpgradeDatabase with optional handling
		/// </summary>
		/// <param name="dbvExpected"></param>
		/// <param name="dbvActual"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public bool UpgradeDatabase(out DatabaseVersion dbvExpected, out DatabaseVersion dbvActual, out Metadata metadataExpected, out Metadata metadataActual, out string msg)
		{
			bool b;
			StringBuilder sb = new StringBuilder();

			b = MatchActualDatabaseVersionToGrid(out dbvExpected, out dbvActual, out metadataExpected, out metadataActual, out msg);
			if (b == true)
			{
				// Final target is the last grid row's program version paired with the newest
				// metadata version.
				DatabaseVersion dbvExpectedFinal = GetDatabaseVersionExpected();

				// If the database is migratable upgrade it
				if (dbvExpectedFinal.Equals(dbvActual) && (this.WorkList != null) && (this.WorkList.ToBeRun == true))
				{
					UpgradeDatabaseStepOptTransaction(metadataActual, metadataExpected, null, null, ref sb);

					// RE-Compare ... 
					b = MatchActualDatabaseVersionToGrid(out dbvExpected, out dbvActual, out metadataExpected, out metadataActual, out msg);
				}
				else
				{
					// Each pass advances exactly one grid row, so every intermediate release's
					// converter and post step runs in order.
					while (dbvExpectedFinal.Equals(dbvActual) == false)
					{
						Version version = dbvActual.ProgramVersion;
						DbVersionsGridRow row = m_versionsGrid.GetGridRowNext(version);
						if (row == null)
						{
							// Shouldn't happen - data integrity error or logic error
							string errMsg = "Unexpected loop exit: " + dbvActual.ToString();
							throw new ApplicationException(errMsg);
						}
						else
						{
							Version postVersion = row.ProgramVersion;
							Metadata metadataNext = row.Metadata;
							DbConverter converter = row.Converter;
							DbConverter postStep = row.PostStep;

							// The step is applied against metadata read before the step, to the
							// next row's metadata, which may be null for a row that only converts
							// data.
							UpgradeDatabaseStepOptTransaction(metadataActual, metadataNext, converter, postStep, ref sb);

							// Update the version of the database
							DatabaseVersion databaseVersion = m_versionsGrid.GetDatabaseVersion(postVersion);
							DatabaseVersionInfo dbv = new DatabaseVersionInfo(databaseVersion);
							this.UpdateSystemTable(dbv);

							// Pick up from the new location
							b = MatchActualDatabaseVersionToGrid(out dbvExpected, out dbvActual, out metadataExpected, out metadataActual, out msg);
							if (b == false) break;
						}
					} // loop until Equal or Condition
				}
			}

			return b;
		}

		/// <summary>
		/// Refactoring for metadata since the UpgradeDatabase generates multiple
		/// steps that are similar.
		/// NOTE: This refers to intermediate steps that go from one thing to the 
		/// NEXT thing.  Actual -> Before, converter, UpdateTime, Metadata, After, Postconversion
		/// </summary>
		/// <param name="metadataActual"></param>
		/// <param name="metadataNext"></param>
		/// <param name="converter"></param>
		/// <param name="postStep"></param>
		/// <param name="sb"></param>
		protected virtual void UpgradeDatabaseStepOptTransaction(Metadata metadataActual, Metadata metadataNext, DbConverter converter, DbConverter postStep, ref StringBuilder sb)
		{
			if (m_useTransaction == false)
			{
				UpgradeDatabaseStep(metadataActual, metadataNext, converter, postStep, ref sb);
			}
			else
			{
				// When enabled, one transaction covers the converter, the structural changes and
				// the post step of a single version step; a failure rolls back that step only and
				// rethrows.
				m_provider.TransactionBegin();

				try
				{
					UpgradeDatabaseStep(metadataActual, metadataNext, converter, postStep, ref sb);
					m_provider.TransactionCommit();
				}
				catch (Exception)
				{
					m_provider.TransactionRollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Refactoring for metadata since the UpgradeDatabase generates multiple
		/// steps that are similar.
		/// NOTE: This refers to intermediate steps that go from one thing to the 
		/// NEXT thing.  Actual -> Before, converter, UpdateTime, Metadata, After, Postconversion
		/// </summary>
		/// <param name="metadataBefore"></param>
		/// <param name="metadataAfter"></param>
		/// <param name="converter"></param>
		/// <param name="postStep"></param>
		/// <param name="sb"></param>
		protected virtual void UpgradeDatabaseStep(Metadata metadataBefore, Metadata metadataAfter, DbConverter converter, DbConverter postStep, ref StringBuilder sb)
		{
			// After a converter runs, the metadata read earlier may be stale, so it must be read
			// again before computing structural changes.
			bool renormalizeMetadataBefore = false;

			// Apply conversion step when present
			if (converter != null)
			{
				sb.Append(converter.Process(m_provider));
				renormalizeMetadataBefore = true;
				metadataBefore = null;
			}

			// If we have been requested to have a postconversion metadata upgrade, make the adjustments
			if (metadataAfter != null)
			{
				// Use the internal worklist if at all possible
				WorkList.WorkList worklist = metadataAfter.MyWorkList;

				// Was worklist instance clipped or conversion requiring renormalization?
				if (renormalizeMetadataBefore == true || worklist == null)
				{
					if (metadataBefore == null)
					{
						// retrieve metadata from database again
						metadataBefore = GetMetadataActual();
					}

					// compare Metadata (CMDTables) to bring us back to normal
					MyWorkListContext workListContext = new MyWorkListContext(m_provider);
					worklist = new WorkList.WorkList(workListContext);

					// The target comes first and the current structure second, matching
					// MatchMetadata's expected-then-actual order.
					worklist.CompareDataObjects(metadataAfter, metadataBefore);
				}

				if (worklist.ToBeRun)
				{
					object obj;

					// Preview mode still computes the work and logs it but does not apply the
					// changes; converters and post steps are not affected by this flag.
					if (m_previewOnly == true)
					{
						obj = worklist.PerformWorkPreview();
					}
					else
					{
						obj = worklist.PerformWorkActually();
					}

					sb.Append(obj.ToString());
				}
			}

			// Run post-conversion step(s)
			if (postStep != null)
			{
				// Post steps run after the structure for this version is in place, so they can
				// rely on new tables and columns.
				sb.Append(postStep.Process(m_provider));
			}
		}

		/// <summary>
		/// Overload for the base class.  This is a "smart" method that understands what
		/// the expected database version for the application is.  The versions grid 
		/// does the load of all of the appropriate metadata.
		/// This method assumes that the caller just wants to know TRUE/FALSE
		/// </summary>
		/// <returns></returns>
		public bool VerifyDatabaseVersion()
		{
			DatabaseVersion dbvExpected;
			DatabaseVersion dbvActual;
			return VerifyDatabaseVersion(out dbvExpected, out dbvActual);
		}

		/// <summary>
		/// Driver for checking the version of the dbms instance content.
		/// Returns information on both the expected and actual version information
		/// for purposes of allowing a caller to produce a good error message for app debugging
		/// </summary>
		/// <returns></returns>
		public bool VerifyDatabaseVersion(out DatabaseVersion dbvExpected, out DatabaseVersion dbvActual)
		{
			WorkList.WorkList workList;
			Metadata metadataExpected;
			Metadata metadataActual;

			return VerifyDatabaseVersion(out dbvExpected, out dbvActual, out metadataExpected, out metadataActual, out workList);
		}

		/// <summary>
		/// Preferred API for "Get as much information as we can, and keep approaching
		/// the issue" operations.
		/// </summary>
		/// <param name="dbvExpected"></param>
		/// <param name="dbvActual"></param>
		/// <param name="workList"></param>
		/// <returns></returns>
		public bool VerifyDatabaseVersion(out DatabaseVersion dbvExpected, out DatabaseVersion dbvActual, out Metadata metadataExpected, out Metadata metadataActual, out WorkList.WorkList workList)
		{
			bool b = false;
			metadataExpected = metadataActual = null;
			workList = null;

			dbvExpected = GetDatabaseVersionExpected();
			dbvActual = GetDatabaseVersionActual();

			// See if versions are equal
			if (dbvActual != null && dbvActual.Equals(dbvExpected))
			{
				metadataExpected = GetMetadataExpected();
				metadataActual = GetMetadataActual();

				// See if metadata compares

				b = MatchMetadata(metadataExpected, metadataActual, out workList, false);
			}

			// The worklist is kept even when it is null, replacing the result of any earlier
			// verification.
			m_workList = workList;

			return b;
		}

		/// <summary>
		/// Dynamically create the missing subset of Version information.
		/// This method assumes that the caller wants to match historic expectations 
		/// to benefit from automating the method of identifying "transition from 
		/// non-version DB to version DB"
		/// </summary>
		public void AddDatabaseVersionIfMissing()
		{
			// Is existing present?
			DatabaseVersion dbvActual = this.GetDatabaseVersionActual();
			if (dbvActual != null)
			{
				// yes, do nothing
				return;
			}

			// Is it OK?
			Metadata metadataActual = GetMetadataActual();

			// Rows are tried in grid order and the first structural match wins, so if several
			// releases share a structure the earliest is recorded.
			foreach (DbVersionsGridRow row in m_versionsGrid.GridRows)
			{
				WorkList.WorkList workList = null;
				// Rows without metadata pass null as the expected structure.
				if (MatchMetadata(row.Metadata, metadataActual, out workList, true))
				{
					this.UpdateSystemTable(new DatabaseVersionInfo(new DatabaseVersion(row.ProgramVersion, row.MetadataVersion)));
					return;
				}
			}

			// If we got this far, we don't know what to do
			return;
		}

		/// <summary>
		/// Compare metadata
		/// </summary>
		/// <param name="metadataExpected"></param>
		/// <param name="metadataActual"></param>
		/// <param name="workList"></param>
		/// <param name="ignoreOptionalObjects"></param>
		/// <returns></returns>
		private bool MatchMetadata(Metadata metadataExpected, Metadata metadataActual, out WorkList.WorkList workList, bool ignoreOptionalObjects)
		{
			// The result is true only with no differences, or with only optional ones when
			// ignoreOptionalObjects is set.
			bool b = false;

			// Present results
			MyWorkListContext workListContext = new MyWorkListContext(m_provider);

			workList = new WorkList.WorkList(workListContext);

			workList.CompareDataObjects(metadataExpected, metadataActual);
			if (workList.NumWorkListItems == 0)
			{
				b = true; // everything is there!!
			}
			else if (ignoreOptionalObjects == true && workList.IsEqualOrOptionalDifferences == true)
			{
				b = true; // remaining differences are all "optional"
			}

			return b;
		}
	}
}
