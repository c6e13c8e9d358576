/*
 * Implements the ORM's database layer for SQL Server through SqlClient, covering both schema
 * management and statement execution. Schema operations (verify, create, delete, upgrade,
 * authorize) each open a provider connection and close it again in a finally block. Statement
 * execution turns Statement trees into T-SQL text plus parameters, caches the generated text, and
 * runs it on either a fresh connection or the connection of the calling thread's transaction. Two
 * thread-static scopes shape how commands run: a transaction scope that nests through savepoints,
 * and a batch scope that joins prepared SELECTs into one command and hands out each result set in
 * order. Deadlocked reads are retried, and known SqlException numbers become ORM exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

using DbUpgrader;

using DatabaseAdministrator;
using TableLockHint = PRITANEX.Shared.Orm.TableLock;

namespace PRITANEX.Shared.Orm
{
	using PRITANEX.Logger;

	/// <summary>
	/// SQL affinity layer the MS SQL Server database provider.
	/// </summary>
	public class MsSqlDatabase : Database
	{
		private static Log log = LogHandler.CreateLogger("orm.mssql");
		public override string GetServerVersion()
		{
			SqlCommand command = null;
			try
			{
				command = this.GetCommand(true);
				command.CommandText = "select @@version";

				return command.ExecuteScalar() as string;
			}
			catch (SqlException ex)
			{
				log.Warn("Unable to retrieve database server version.", ex);
				return null;
			}
			finally
			{
				ReleaseCommand(command);
			}
		}

		/// <summary>
		/// Extra attempts allowed after error 1205. The check reRunCnt++ &lt; 5 passes for counts 0
		/// through 4, so a command runs at most six times: the first attempt plus five retries. A
		/// sixth deadlock is translated and thrown.
		/// </summary>
		private const int ReRunsAtDeadLock = 5;

		#region Database metadata interface

		/// <summary>
		/// Parsed lazily from metadataStream by EnsureMetadata. Once loaded it is never replaced,
		/// so a later SetMetadata call has no effect on it.
		/// </summary>
		Metadata loadedMetadata;
		Stream metadataStream;

		/// <summary>
		/// Only stores the stream; nothing reads it until the first call that needs metadata.
		/// </summary>
		public override void SetMetadata(Stream metadataStream)
		{
			this.metadataStream = metadataStream;
		}

		/// <summary>
		/// Precondition for every provider-based operation. It throws NotSupportedException when no
		/// metadata has been parsed and no stream has been set.
		/// </summary>
		void EnsureMetadata()
		{
			if (loadedMetadata == null)
			{
				if (metadataStream != null)
				{
					loadedMetadata = new Metadata(metadataStream);
				}
				else
				{
					throw new NotSupportedException("MetadataStream not available.");
				}
			}
		}

		/// <summary>
		/// Writes the live schema read from the database, not the loaded metadata. Because
		/// LoadMetadataFromDatabase goes through GetDatabaseProvider, a metadata stream must still
		/// have been set beforehand.
		/// </summary>
		public override void GetMetadata(Stream metadataStream)
		{
			Metadata metadata = LoadMetadataFromDatabase();
			metadata.ExportToStream(metadataStream);
		}

		/// <summary>
		/// Ignores differences in optional objects by default.
		/// </summary>
		public override void Verify(bool ignoreVersionInformation)
		{
			Verify(ignoreVersionInformation, true);
		}

		public override void Verify(bool ignoreVersionInformation, bool ignoreOptionalObject)
		{
			DbProviderSpecifics provider = null;

			try
			{
				EnsureMetadata();
				
				provider = this.GetDatabaseProvider(false);
				// GetServerVersion opens its own command and connection, separate from the
				// provider connection opened here.
				log.Info("Verifying database metadata. Server: {0}, Database: {1}, Server version:\r\n{2}", provider.ConnectionStringBuilder["Data Source"], provider.ConnectionStringBuilder["Initial Catalog"], GetServerVersion());

				if (!ignoreVersionInformation)
				{
					// The version row is read only when requested. The check compares the loaded
					// metadata's version string with the database value's string form, so the two
					// must match textually.
					var actualVersionInfo = DatabaseVersionInfo.Read(provider);
					if (actualVersionInfo == null)
					{
						throw new EntitySchemaMismatchException("Version information not found in database.");
					}

					if (!this.loadedMetadata.VersionInfo.version.Equals(actualVersionInfo.MetadataVersion.ToString()))
					{
						throw new EntitySchemaMismatchException("Database version not supported.", string.Format("Database version is {0}, expected {1}.", actualVersionInfo.MetadataVersion, this.loadedMetadata.VersionInfo.version));
					}
				}

				// Opens a second provider connection to read the actual schema, which is then
				// compared against the loaded metadata.
				Metadata actualMetadata = this.LoadMetadataFromDatabase();

				var worklist = new WorkList.WorkList();
				bool matching = false;
				WorkList.WorkListItem item = worklist.CompareDataObjects(this.loadedMetadata, actualMetadata, ref matching);

				// A mismatch is ignored only when ignoreOptionalObject is true and the work list
				// reports equality or only optional differences. In every other case a
				// non-matching comparison throws, and the exception carries the work list summary.
				if (!ignoreOptionalObject || !worklist.IsEqualOrOptionalDifferences)
				{
					if (!matching)
						throw new EntitySchemaMismatchException("Database does not contain the expected schema.", item.MyWorkList.Summary());
				}

				log.Info("Database metadata version {0} verified successfully.", this.loadedMetadata.VersionInfo.version);
			}
			finally
			{
				// Tolerates a null provider, for example when GetDatabaseProvider threw before
				// returning.
				this.FinalizeProvider(provider);
			}
		}

		/// <summary>
		/// Connects to the configured database rather than master. It inserts a version record if
		/// none exists, then runs the upgrade only when the stored version does not verify against
		/// the grid.
		/// </summary>
		public override void Upgrade(DbVersionsGrid dbVersionGrid)
		{
			DbProviderSpecifics provider = this.GetDatabaseProvider(false);

			try
			{
				var dbu = new DbUpgrader.DbUpgrader(provider, dbVersionGrid);

				dbu.AddDatabaseVersionIfMissing();

				if (!dbu.VerifyDatabaseVersion())
				{
					dbu.UpgradeDatabase();
				}
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		/// <summary>
		/// Writes the grid's expected version into the system table without running any upgrade
		/// steps, so the stored version can be made to claim a schema the database may not have.
		/// </summary>
		public override void SetDatabaseVersion(DbVersionsGrid dbVersionGrid)
		{
			DbProviderSpecifics provider = this.GetDatabaseProvider(false);
			try 
			{
				DatabaseVersion expectedDBVersion = dbVersionGrid.GetDatabaseVersionExpected();
				SystemTableClient.Update(provider, new DatabaseVersionInfo(expectedDBVersion));
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		/// <summary>
		/// Opens and closes its own provider connection; each call therefore costs a full connect
		/// and a pool clear.
		/// </summary>
		Metadata LoadMetadataFromDatabase()
		{
			DbProviderSpecifics provider = null;
			try
			{
				provider = this.GetDatabaseProvider(false);
				return provider.GetMetadataFromDatabase();
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		/// <summary>
		/// Creates the database from the loaded metadata.
		/// </summary>
		public override void Create()
		{
			// Connects to master because the target database does not exist yet. The same
			// connection is then switched to the new database before objects are created from the
			// loaded metadata.
			DbProviderSpecifics provider = this.GetDatabaseProvider(true);

			try
			{
				this.EnsureMetadata();
				provider.DatabaseCreator.CreateDatabase(provider.Connection, this.GetDatabaseName());
				provider.ChangeDatabase(this.GetDatabaseName());
				provider.DatabaseCreator.CreateDatabaseObjects(this.loadedMetadata, false);
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		public override void Delete()
		{
			// Uses a master connection, so this connection is not using the database being
			// dropped.
			DbProviderSpecifics provider = this.GetDatabaseProvider(true);

			try
			{
				provider.DatabaseCreator.DropDatabase(provider.Connection, this.GetDatabaseName());
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		public override void AuthorizeUser(string user)
		{
			DbProviderSpecifics provider = this.GetDatabaseProvider(false);

			try
			{
				// Passes the same name for both the login and the database user.
				provider.CreateAndAuthorizeDatabaseLoginUser(user, user);
			}
			finally
			{
				this.FinalizeProvider(provider);
			}
		}

		/// <summary>
		/// Gets the name of the connected database.
		/// </summary>
		/// <returns></returns>
		string GetDatabaseName()
		{
			var csb = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ConnectionString);

			return csb.InitialCatalog;
		}

		/// <summary>
		/// Requires loaded metadata even for master connections. It copies the configured
		/// connection string, optionally redirects it to master, sets a command timeout of 300 and
		/// opens the connection. Every caller must pass the result to FinalizeProvider in a finally
		/// block.
		/// </summary>
		DbProviderSpecifics GetDatabaseProvider(bool forMaster)
		{
			this.EnsureMetadata();

			if (this.loadedMetadata == null)
				throw new InvalidOperationException("No metadata available.");

			var csb = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ConnectionString);

			//if the connection is for the master database, then change the
			//database to 'master'
			if (forMaster)
			{
				csb.InitialCatalog = "master";
			}


			DbProviderSpecifics provider = DbProviderSpecifics.CreateProviderSpecificInstance("System.Data.SqlClient", csb.ConnectionString);
			provider.CommandTimeout = 300;

			provider.Connection.Open();

			return provider;
		}

		/// <summary>
		/// Closes the connection only if it is open. SqlConnection.ClearAllPools empties every
		/// SqlClient pool in the process, so later commands anywhere, including those from
		/// GetCommand, must establish new physical connections.
		/// </summary>
		void FinalizeProvider(DbProviderSpecifics provider)
		{
			if (provider != null)
			{
				if (provider.Connection != null)
				{
					if (provider.Connection.State == ConnectionState.Open)
					{
						provider.Connection.Close();
						SqlConnection.ClearAllPools(); //Connection Objects
					}
				}
			}
		}

		#endregion

		#region Batch operations

		/// <summary>
		/// Each thread has its own batch, and only one batch per thread can be active at a time.
		/// Disposing the scope clears this field through ResetBatchScope.
		/// </summary>
		[ThreadStatic]
		static BatchScope batchScope;

		/// <summary>
		/// Throws if this thread already has an open batch. The returned scope must be disposed to
		/// release its reader, command and connection.
		/// </summary>
		public override IDisposable BeginBatch()
		{
			if (batchScope != null) throw new InvalidOperationException("Cannot start a batch operation when one is already in progress.");

			return batchScope = new BatchScope(this);
		}

		/// <summary>
		/// Queues the statement only while a batch is open and no transaction is active. Inside a
		/// transaction statements are never queued and run one by one.
		/// </summary>
		public override void BatchPrepareRows(Statement statement)
		{
			if (batchScope != null && !IsInTransaction)
			{
				batchScope.Prepare(statement);
			}
		}

		/// <summary>
		/// Same as the other overload, but a non-null commandText replaces the generated SQL for
		/// this queued query.
		/// </summary>
		public override void BatchPrepareRows(Statement statement, string commandText = null)
		{
			if (batchScope != null && !IsInTransaction)
			{
				batchScope.Prepare(statement, commandText);
			}
		}

		internal void ResetBatchScope()
		{
			batchScope = null;
		}

		#endregion

		#region Transaction handling

		/// <summary>
		/// The transaction of the current thread. Nested BeginTransaction calls return the same
		/// object, and each Dispose unwinds one level.
		/// </summary>
		[ThreadStatic]
		static TransactionScope transactionScope;

		/// <summary>
		/// Starts a transaction that ends when the returned disposable is disposed.
		/// </summary>
		/// <remarks>
		/// <para>When the returned IDisposable is disposed, the transaction 
		/// is automatically rolled back unless you call <see cref="Commit"/>.</para>
		/// <para>Nested calls to this method results in sub-transactions.</para>
		/// </remarks>
		/// <returns></returns>
		public override IDisposable BeginTransaction()
		{
			// With no scope, or with one whose Commit has already been called, a new scope is
			// created on a new connection. Otherwise a savepoint is added to the existing
			// transaction.
			if (transactionScope == null)
			{
				transactionScope = new TransactionScope(this, new SqlConnection(this.connectionString));
			}
			else if (transactionScope.Commited)
			{
				transactionScope = new TransactionScope(this, new SqlConnection(this.connectionString));
			}
			else
			{
				transactionScope.BeginSubTransaction();
				log.Warn("Starting sub-transaction");
			}

			return transactionScope;
		}

		/// <summary>
		/// Commits pending operations on the database.
		/// </summary>
		/// <remarks>
		/// This method does nothing if no transaction has been started with
		/// a call to <see cref="BeginTransaction"/>.
		/// </remarks>
		public override void Commit()
		{
			// Commit without a transaction is logged and ignored rather than thrown.
			if (transactionScope == null)
			{
				log.Warn("Unable to commit when no transaction is in progress.");
				return;
			}

			transactionScope.Commit();
		}

		/// <summary>
		/// Indicates whether a transaction is in progress.
		/// </summary>
		public override bool IsInTransaction
		{
			// Stays true from BeginTransaction until the root scope is disposed, including after a
			// commit that has not yet been disposed.
			get { return transactionScope != null; }
		}

		internal void ResetTransactionScope()
		{
			transactionScope = null;
		}

		#endregion

		#region Statement execution

		/// <summary>
		/// A statement goes to the batch only if a batch is open and the statement still carries a
		/// batch index, meaning it was prepared and its rows have not been taken yet.
		/// </summary>
		public override IEnumerable<object[]> ExecuteRows(Statement statement, string commandText = null)
		{
			IEnumerable<object[]> results = null;

			// Batch is initiated
			if (batchScope != null && batchScope.IsPrepared(statement))
			{
				results = batchScope.ExecuteRows(statement, commandText);
			}
			else
			{
				results = ExecuteRowsInternal(statement, commandText);
			}

			return results;
		}
		
		/// <summary>
		/// Being an iterator, nothing here runs until enumeration starts: the connection, the
		/// command and the query all wait for the first MoveNext. The command is released when
		/// enumeration completes or the enumerator is disposed.
		/// </summary>
		private IEnumerable<object[]> ExecuteRowsInternal(Statement statement, string commandText = null)
		{
			SqlCommand command = null;

			try
			{
				int reRunCnt = 0;
				command = this.GetCommand(true);

				QueryState queryState = QueryState.Create(statement);

				// The QueryState is still built from the statement, so its parameters are bound
				// even when commandText replaces the generated text.
				command.CommandText = (commandText == null) ? queryState.CommmandText : commandText;
				command.Parameters.AddRange(queryState.Parameters);
				this.DumpCommand(command);

				IEnumerable<object[]> results;

				while (true)
				{
					try
					{
						SqlDataReader reader = command.ExecuteReader(CommandBehavior.SequentialAccess);

						results = this.EnumerateReader(reader);

						// Materializes the list so the the resource is coupled to to execute rather than to the enumeration.
						results = new List<object[]>(results);

						break;
					}
					catch (SqlException sqlException)
					{
						// Error 1205 reruns the same command with the same parameters. Any other
						// error, or a deadlock after the retries are used up, is translated or
						// rethrown.
						if (sqlException.Number == 1205)
						{
							if (reRunCnt++ < ReRunsAtDeadLock) 
							{
								continue;
							} 
						}
						
						DataContextException translatedException = TranslateException(sqlException);
						if (translatedException != null) throw translatedException;
						throw;
					}
				}
				
				foreach (object[] row in results)
				{
					yield return row;
				}
			}
			finally
			{
				this.ReleaseCommand(command);
			}
		}
		
		/// <summary>
		/// Disposes the reader when enumeration finishes. Database nulls stay null in the row
		/// array. Columns are read in ascending order, which SequentialAccess requires.
		/// </summary>
		IEnumerable<object[]> EnumerateReader(SqlDataReader reader)
		{
			using (reader)
			{
				while (reader.Read())
				{
					int fields = reader.FieldCount;
					object[] values = new object[fields];

					for (int field = 0; field < values.Length; field++)
					{
						if (!reader.IsDBNull(field))
						{
							values[field] = reader.GetValue(field);
						}
					}

					yield return values;
				}
			}
		}

		/// <summary>
		/// Returns null both for a database null and for an empty result set. Deadlocks are retried
		/// like reads in ExecuteRowsInternal.
		/// </summary>
		public override object ExecuteScalar(Statement statement)
		{
			SqlCommand command = null;

			try
			{
				int reRunCnt = 0;
				command = this.GetCommand(true);

				QueryState queryState = QueryState.Create(statement);

				command.CommandText = queryState.CommmandText;
				command.Parameters.AddRange(queryState.Parameters);
				this.DumpCommand(command);

				while (true)
				{
					try
					{
						object value = command.ExecuteScalar();
						return (value == DBNull.Value) ? null : value;
					}
					catch (SqlException sqlException)
					{
						if (sqlException.Number == 1205)
						{
							if (reRunCnt++ < ReRunsAtDeadLock) 
							{
								continue;
							}
						}

						DataContextException translatedException = TranslateException(sqlException);
						if (translatedException != null) throw translatedException;
						throw;
					}
				}
			}
			finally
			{
				this.ReleaseCommand(command);
			}
		}

		/// <summary>
		/// Unlike the read paths, there is no deadlock retry here: a 1205 error is translated to
		/// DeadlockException at once.
		/// </summary>
		public override void ExecuteNonQuery(Statement statement)
		{
			SqlCommand command = null;
			try
			{
				command = this.GetCommand(true);
				QueryState queryState = QueryState.Create(statement);

				command.CommandText = queryState.CommmandText;
				command.Parameters.AddRange(queryState.Parameters);
				this.DumpCommand(command);

				command.ExecuteNonQuery();
			}
			catch (SqlException sqlException)
			{
				DataContextException translatedException = TranslateException(sqlException);
				if (translatedException != null) throw translatedException;
				throw;
			}
			finally
			{
				this.ReleaseCommand(command);
			}
		}

		public override void ExecuteNonQuery(IEnumerable<Statement> statements)
		{
			var parameters = new List<SqlParameter>();
			var builder = new StringBuilder();

			foreach (Statement statement in statements)
			{
				QueryState queryState = QueryState.Create(statement, parameters);
				builder.AppendLine(queryState.CommmandText);
			}

			SqlCommand command = null;
			try
			{
				command = this.GetCommand(true);
				command.CommandText = builder.ToString();
				command.Parameters.AddRange(parameters.ToArray());
				this.DumpCommand(command);
				command.ExecuteNonQuery();
			}
			catch (SqlException sqlException)
			{
				DataContextException translatedException = TranslateException(sqlException);
				if (translatedException != null) throw translatedException;
				throw;
			}
			finally
			{
				this.ReleaseCommand(command);
			}
		}

		/// <summary>
		/// Maps SQL Server error numbers to ORM exceptions. Error 547 is split into delete and
		/// insert/update cases by the message prefix. Table and constraint names are pulled from
		/// the message text, and become null when the pattern does not match. Unknown numbers
		/// return null so callers rethrow the original exception.
		/// </summary>
		static DataContextException TranslateException(SqlException sqlException)
		{
			string message = sqlException.Message;
			switch (sqlException.Number)
			{
				case 515: return new EntityValueException("Value cannot be null.", ParseValue(message, "table '([^']*)'", 1), ParseValue(message, "column '([^']*)'", 1), sqlException);
				case 547: return message.StartsWith("The DELETE")
		               	? new ForeignKeyViolationException("Delete violates a foreign key.", ParseValue(message, "table \"([^']*)\"", 1), ParseValue(message, "column '([^']*)'", 1), sqlException)
		               	: new ForeignKeyViolationException("Value does not match a foreign key.", ParseValue(message, "table \"([^']*)\"", 1), ParseValue(message, "column '([^']*)'", 1), sqlException);
				case 1205: return new DeadlockException("The transaction was deadlocked.", sqlException);
				case 2627: return new UniqueValueViolationException("Value must be unique.", ParseValue(message, "object '([^']*)'", 1), ParseValue(message, "constraint '([^']*)'", 1), sqlException);
				default: return null;
			}
		}

		/// <summary>
		/// Returns the requested capture group of the first match, or null when the pattern fails.
		/// </summary>
		static string ParseValue(string input, string pattern, int groupIndex)
		{
			Match match = Regex.Match(input, pattern);
			if (match.Success && match.Groups.Count > groupIndex)
			{
				return match.Groups[groupIndex].Value;
			}

			return null;
		}

		SqlCommand GetCommand(bool honorTransaction)
		{
			SqlConnection connection;
			SqlCommand command;
			// Passing false forces a private connection even during a transaction; BatchScope
			// relies on this.
			if (IsInTransaction && honorTransaction != false)
			{
				connection = transactionScope.Connection;

				// Masks the Open, Connecting, Executing and Fetching flags. For example, Broken
				// (16) or Closed (0) masked with 15 gives 0, so the connection is disposed and a
				// new one is opened.
				int state = (int)(connection.State & (ConnectionState.Open | ConnectionState.Connecting | ConnectionState.Executing | ConnectionState.Fetching));

				if (state == 0)
				{
					connection.Dispose();

					connection = new SqlConnection(this.connectionString);
					connection.Open();
					log.Warn("Broken database connection, trying to recreate a connection!");
				}

				command = new SqlCommand();
				command.Transaction = transactionScope.Transaction;
			}
			else
			{
				// Outside a transaction every command gets its own freshly opened connection,
				// which ReleaseCommand disposes.
				connection = new SqlConnection(this.connectionString);
				connection.Open();
				command = new SqlCommand();
			}

			command.Connection = connection;
			return command;
		}

		/// <summary>
		/// Sets the CommandTimeOut
		/// </summary>
		[Conditional("DEBUG")]
		private void SetCommandTimeOut(SqlCommand command)
		{
			command.CommandTimeout = 0; // Unlimited
		}

		/// <summary>
		/// The connection is disposed only outside a transaction, because a transaction's
		/// connection is owned by TransactionScope and disposed there.
		/// </summary>
		void ReleaseCommand(SqlCommand command)
		{
			if (command != null)
			{
				command.Dispose();
				if (!IsInTransaction)
				{
					command.Connection.Dispose();
				}
			}
		}


		#endregion
		
		#region Command debugging and logging

		void DumpCommand(SqlCommand command)
		{
			if (this.debug != null)
			{
				int count = command.Parameters.Count;
				foreach (object o in command.Parameters)
				{
					SqlParameter parameter = (SqlParameter)o;
				}
			}
		}
		#endregion

		#region Inner classes

		/// <summary>
		/// Represents a batch scope of database operations.
		/// </summary>
		class BatchScope : IDisposable
		{
			#region Constructor
			/// <summary>
			/// The parameter list is shared by all queued queries, so parameter names stay unique
			/// across the combined command.
			/// </summary>
			public BatchScope(MsSqlDatabase database)
			{
				this.database = database;
				this.queries = new List<QueryState>();
				this.parameters = new List<SqlParameter>();
			}
			#endregion

			#region Database operations

			/// <summary>
			/// Prepares the scope for execution of the specified statement.
			/// </summary>
			/// <remarks>
			/// The same batch scope can be used to execute several operations. If a second operation is executed as
			/// part of the scope, then the resulting rows of the previous operation cannot be consumed. This method
			/// prepares the batch scope so that all query operations are executed in a batch. The second operation is
			/// only activated once the first connection is disposed.
			/// </remarks>
			/// <param name="statement">The statement to be included in the same batch.</param>
			public void Prepare(Statement statement, string commandText = null)
			{
				// Once the batch has executed and a reader exists, further Prepare calls are
				// ignored. Such statements keep their BatchIndex unchanged and are not added to
				// the command.
				if (this.reader == null)
				{
					QueryState query = QueryState.Create(statement, parameters, commandText);
					this.queries.Add(query);
					// The batch index equals the statement's result set position in the combined
					// command.
					statement.BatchIndex = this.statementCount++;
				}
			}

			public bool IsPrepared(Statement statement)
			{
				// Only the batch index is checked; -1 means the statement was never queued or its
				// rows were already handed out.
				if (statement.BatchIndex == -1)
				{
					return false;
				}

				return true;
			}

			string GetCommandText()
			{
				int length = 0;
				for (int queryIndex = 0; queryIndex < this.queries.Count; queryIndex++)
				{
					// Capacity estimate: each text plus 2 for the line break AppendLine adds. For
					// example, texts of 10 and 20 characters give a capacity of 34.
					length += this.queries[queryIndex].CommmandText.Length + 2;
				}

				var text = new StringBuilder(length);

				for (int queryIndex = 0; queryIndex < this.queries.Count; queryIndex++)
				{
					text.AppendLine(this.queries[queryIndex].CommmandText);
				}

				return text.ToString();
			}

			public IEnumerable<object[]> ExecuteRows(Statement statement, string commandText = null)
			{
				// The first request executes the whole batch on a private connection. Setting
				// currentResultSet to 0 marks the reader as positioned on the first result set,
				// not yet consumed.
				if (this.reader == null)
				{
					int reRunCnt = 0;
					this.command = this.database.GetCommand(false);

					this.command.CommandText = (commandText == null) ? GetCommandText() : commandText;
					this.command.Parameters.AddRange(this.parameters.ToArray());
					this.database.DumpCommand(this.command);

					while (true)
					{
						try
						{
							this.reader = this.command.ExecuteReader(CommandBehavior.SequentialAccess);
						}
						catch (SqlException sqlException)
						{
							if (sqlException.Number == 1205)
							{
								if (reRunCnt++ < ReRunsAtDeadLock) 
								{
									continue;
								}
							} 

							DataContextException translatedException = TranslateException(sqlException);
							if (translatedException != null) throw translatedException;
							throw;
						}

						break;
					}

					this.currentResultSet = 0;
				}

				IEnumerable<object[]> rows;
				// An earlier index is served from the buffer, the current index is streamed, and a
				// later index first buffers the sets in between. For example, with three queries,
				// asking for index 2 buffers sets 0 and 1, so a later request for index 0 reads
				// results[0].
				if (statement.BatchIndex < this.currentResultSet)
				{
					rows = this.results[statement.BatchIndex];
				}
				else if (statement.BatchIndex == this.currentResultSet)
				{
					rows = ReadCurrent();
				}
				else
				{
					rows = ReadTo(statement.BatchIndex);
				}

				// Marks the statement as consumed so IsPrepared reports false and later calls do
				// not route it to the batch.
				statement.BatchIndex = -1;
				return rows;
			}

			/// <summary>
			/// Buffers each skipped set fully, which advances the reader, then returns a lazy
			/// iterator over the target set.
			/// </summary>
			IEnumerable<object[]> ReadTo(int resultSet)
			{
				while (this.currentResultSet < resultSet)
				{
					if (this.results == null)
					{
						this.results = new Dictionary<int, List<object[]>>();
					}

					int index = this.currentResultSet;
					this.results[index] = new List<object[]>(ReadCurrent());
				}

				return ReadCurrent();
			}

			/// <summary>
			/// As an iterator, the counter increment and NextResult run only when enumeration
			/// begins, so the results of the current set must be enumerated before another set is
			/// requested. The first set needs no NextResult because ExecuteReader already positions
			/// the reader on it.
			/// </summary>
			IEnumerable<object[]> ReadCurrent()
			{
				if (this.currentResultSet++ != 0)
				{
					if (!this.reader.NextResult())
					{
						// Thrown when the command returned fewer result sets than statements were
						// queued.
						throw new DataContextException("Unexpected end of result set reached.");
					}
				}

				while (this.reader.Read())
				{
					int fields = this.reader.FieldCount;
					object[] values = new object[fields];

					for (int field = 0; field < values.Length; field++)
					{
						if (!this.reader.IsDBNull(field))
						{
							values[field] = this.reader.GetValue(field);
						}
					}

					yield return values;
				}
			}

			#endregion

			/// <summary>
			/// Disposes the reader before the command and connection, then clears this thread's
			/// batch so BeginBatch can run again.
			/// </summary>
			void IDisposable.Dispose()
			{
				if (this.reader != null)
				{
					this.reader.Dispose();
				}

				if (this.command != null)
				{
					this.database.ReleaseCommand(this.command);
				}
				this.database.ResetBatchScope();
			}

			/// <summary>
			/// Holds result sets that were read past while an index further on was requested.
			/// </summary>
			Dictionary<int, List<object[]>> results;
			SqlDataReader reader;
			MsSqlDatabase database;
			List<QueryState> queries;
			List<SqlParameter> parameters;
			SqlCommand command;
			/// <summary>
			/// Index of the next result set to hand out; -1 until the batch command has executed.
			/// </summary>
			int currentResultSet = -1;
			int statementCount;
		}

		class TransactionScope : IDisposable
		{
			/// <summary>
			/// Opens the connection and starts the root transaction immediately, so a scope always
			/// holds a live transaction.
			/// </summary>
			public TransactionScope(MsSqlDatabase database, SqlConnection connection)
			{
				this.database = database;
				this.connection = connection;
				this.connection.Open();
				this.transaction = connection.BeginTransaction();
			}

			public SqlConnection Connection
			{
				get { return this.connection; }
			}

			public bool Commited
			{
				get { return this.committed; }
			}

			public SqlTransaction Transaction
			{
				get { return this.transaction; }
			}

			/// <summary>
			/// Savepoint names are s0, s1 and so on. The index only grows, so names stay unique
			/// within the transaction even after earlier savepoints have been popped.
			/// </summary>
			public void BeginSubTransaction()
			{
				if (this.savepoints == null)
				{
					this.savepoints = new Stack<string>();
				}

				string name = string.Format("s{0}", this.savepointIndex++);
				this.transaction.Save(name);

				this.savepoints.Push(name);
			}

			/// <summary>
			/// Only the root level commits on the server. A nested Commit only sets the flag, which
			/// the matching Dispose reads and then clears.
			/// </summary>
			public void Commit()
			{
				//root transaction?
				if (this.savepoints == null || this.savepoints.Count == 0)
				{
					this.transaction.Commit();
				}

				this.committed = true;
			}

			/// <summary>
			/// Example: root begin, nested begin (s0), Commit, Dispose keeps the work of s0 and
			/// resets the flag. The next Commit then finds no savepoints and commits for real, and
			/// the final Dispose closes everything. A nested level disposed without Commit rolls
			/// back to its savepoint.
			/// </summary>
			public void Dispose()
			{
				if (this.savepoints != null && this.savepoints.Count > 0)
				{
					string name = this.savepoints.Pop();

					if (!this.committed)
					{
						this.transaction.Rollback(name);
					}

					//reset for each sub-transaction
					this.committed = false;
				}
				else
				{
					if (!this.committed)
					{
						this.transaction.Rollback();
					}

					// The root level owns the transaction and connection and clears this thread's
					// scope, so IsInTransaction becomes false.
					this.transaction.Dispose();
					this.connection.Dispose();

					database.ResetTransactionScope();
				}
			}

			MsSqlDatabase database;
			SqlConnection connection;
			SqlTransaction transaction;
			Stack<string> savepoints;
			int savepointIndex;
			bool committed;
		}

		/// <summary>
		/// Converts one Statement into T-SQL and collects its parameters. Converted text is cached
		/// per statement and starting parameter count, so repeated statements only rebind literal
		/// values.
		/// </summary>
		class QueryState
		{
			public static QueryState Create(Statement statement)
			{
				// A fresh list makes parameter names start at @p0.
				return Create(statement, new List<SqlParameter>());
			}

			/// <summary>
			/// Shared by all threads and guarded by lock(statements). Entries are only ever added
			/// here.
			/// </summary>
			static Dictionary<StatementCacheKey, QueryStateCacheValue> statements = new Dictionary<StatementCacheKey, QueryStateCacheValue>();

			struct StatementCacheKey
			{
				Statement statement;
				int startIndex;

				public StatementCacheKey(Statement statement, int startIndex)
				{
					this.startIndex = startIndex;
					this.statement = statement;
				}

				public override bool Equals(object obj)
				{
					return obj is StatementCacheKey 
						&& ((StatementCacheKey)obj).statement.Equals(this.statement)
						&& ((StatementCacheKey)obj).startIndex == this.startIndex;
				}

				public override int GetHashCode()
				{
					// The start index is shifted into the high bits; for example, a start index of
					// 1 flips bit 22 (0x400000) of the statement hash.
					return this.statement.GetHashCode() ^ (this.startIndex << 22);
				}
			}

			/// <summary>
			/// Stores the generated text and the non-constant literals in the order they became
			/// parameters, so a cache hit can recreate the parameters under the same names.
			/// </summary>
			public struct QueryStateCacheValue
			{
				public string CommandText;
				public List<LiteralOperand> Parameters;

				public QueryStateCacheValue(QueryState queryState)
				{
					this.CommandText = queryState.commandText;
					this.Parameters = queryState.parameterLiterals;

				}
			}

			public static QueryState Create(Statement statement, List<SqlParameter> parameters, string commandText = null)
			{
				// With explicit text nothing is converted or cached, and the caller's parameter
				// list is not touched.
				if (commandText != null)
				{
					return new QueryState(commandText, null);
				}

				QueryState queryState;

				lock (statements)
				{
					var key = new StatementCacheKey(statement, parameters.Count);
					var parameterValues = new Dictionary<string, object>();
					QueryStateCacheValue value;
					
					// The cached path looks up values in parameterValues by the stored parameter
					// names, so the capture scope around the lookup is what supplies the current
					// literal values.
					using (Statement.CaptureLiterals(parameterValues))
					{
						statements.TryGetValue(key, out value);
					}

					// A default struct has a null CommandText, which signals a cache miss.
					if (value.CommandText != null)
					{
						queryState = new QueryState(value.CommandText, parameters);

						foreach (var p in value.Parameters)
						{
							// Appends parameters in their cached order, so the names match the
							// cached text.
							queryState.SetParameter(p.Name, parameterValues[p.Name], p.TypeHint);
						}
					}
					else
					{
						// On a miss the statement is converted, and the text and literal list are
						// stored for later calls.
						queryState = new QueryState(statement, parameters);
						statements[key] = new QueryStateCacheValue(queryState);
					}
				}

				return queryState;
			}

			QueryState(Statement statement, List<SqlParameter> parameters)
			{
				this.parameters = parameters;
				this.tableAliases = new Dictionary<EntityOperands, string>();
				this.rootTables = new List<EntityOperands>();
				this.relatedTables = new List<EntityOperands>();
				this.parameterLiterals = new List<LiteralOperand>();

				this.commandText = ConvertStatement(this, statement);
			}

			QueryState(string commandText, List<SqlParameter> parameters)
			{
				this.parameters = parameters;
				this.commandText = commandText;
			}

			public SqlParameter[] Parameters
			{
				get 
				{ 
					// Returns every parameter in the list, which in a shared list includes those
					// of earlier statements.
					return this.parameters.ToArray();
				}
			}

			public string CommmandText
			{
				get { return this.commandText; }
				set { this.commandText = value; }
			}

			public void SupressTableNames()
			{
				// Used for update, insert and delete: columns are written without aliases, and
				// only one root table is allowed.
				this.noTableNames = true;
			}

			public string GetPropertyName(PropertyOperand property)
			{
				return GetPropertyName(property, property.EntityOperands);
			}

			/// <summary>
			/// GetTableAlias runs even when names are suppressed, so the table is registered as a
			/// root and relations are rejected. The result is "[t0].[Col]" with aliases or "[Col]"
			/// without them.
			/// </summary>
			public string GetPropertyName(PropertyOperand property, EntityOperands entityOperands)
			{
				string alias = GetTableAlias(entityOperands);

				if (noTableNames)
				{
					return "[" + entityOperands.GetTableDescription().Columns[property.PropertyIndex].Name + "]";
				}

				return alias + ".[" + entityOperands.GetTableDescription().Columns[property.PropertyIndex].Name + "]";
			}

			/// <summary>
			/// Aliases are given in first-seen order as "[t0]", "[t1]" and so on. A table with
			/// neither relation nor filter goes into the FROM list; any other table becomes a JOIN,
			/// after registering the relation's source and its own source first.
			/// </summary>
			string GetTableAlias(EntityOperands entityOperands)
			{
				string alias;

				if (!this.tableAliases.TryGetValue(entityOperands, out alias))
				{
					PropertyOperand relation = entityOperands.GetRelation();
					Operator filter = entityOperands.GetFilter();
					EntityOperands source = entityOperands.GetSource();

					if (object.ReferenceEquals(relation, null) && object.ReferenceEquals(filter, null))
					{
						this.rootTables.Add(entityOperands);
					}
					else
					{
						if (noTableNames)
						{
							throw new InvalidOperationException("Relations can not be used when table names are suppressed.");
						}

						if (!object.ReferenceEquals(relation, null) && !object.ReferenceEquals(relation.EntityOperands.GetSource(), null))
						{
							GetTableAlias(relation.EntityOperands.GetSource());
						}

						if (!object.ReferenceEquals(source, null))
						{
							GetTableAlias(source);
						}

						this.relatedTables.Add(entityOperands);
					}

					alias = "[t" + this.tableAliases.Count.ToString() + "]";
					this.tableAliases.Add(entityOperands, alias);
				}

				return alias;
			}

			/// <summary>
			/// Gets the single root table.
			/// </summary>
			/// <returns>The root table if it exists.</returns>
			/// <exception href="InvalidOperationException">Thrown if there is not exactly one root table.</exception>
			public TableOperator GetRootTable()
			{
				// Valid only in suppressed mode, with exactly one root table. The operator carries
				// no alias, so the table is written as a plain bracketed name.
				if (!noTableNames) throw new InvalidOperationException("Cannot get single root table when table names are enabled.");
				if (this.rootTables.Count != 1) throw new InvalidOperationException("Root table not found.");

				return new TableOperator(this.rootTables[0].GetTableDescription().Name, null, this.rootTables[0].GetLockHint());
			}

			/// <summary>
			/// Lazy: in ConvertStatement it is enumerated only after the select list and the
			/// predicate are converted, so every table they reference already has an alias.
			/// </summary>
			public IEnumerable<TableOperator> GetRootTables()
			{
				// This operation is not longer valid since all tables names need to be aliased because
				// columns are always prefixed with a table name when joining tables
				if (noTableNames) throw new InvalidOperationException("Cannot enumerate root tables when table names are suppressed.");

				foreach (var entity in this.rootTables)
				{
					yield return new TableOperator(entity.GetTableDescription().Name, this.tableAliases[entity], entity.GetLockHint());
				}
			}

			public IEnumerable<JoinOperator> GetJoinOperators()
			{
				// The count is captured before the loop. Tables registered during recursion are
				// emitted by CreateJoinOperator itself and would otherwise be joined twice.
				int count = this.relatedTables.Count;
				for (int index = 0; index < count; index++)
				{
					foreach (var join in CreateJoinOperator(this.relatedTables[index]))
					{
						yield return join;
					}
				}
			}

			/// <summary>
			/// Without a source, the join condition is "relation property = this table's Id"; with
			/// a source, it is "this table's property at the relation's column index = source Id".
			/// Tables on either side that are not yet registered are joined first, so a JOIN only
			/// refers to earlier tables. The table's filter is combined with "and".
			/// </summary>
			IEnumerable<JoinOperator> CreateJoinOperator(EntityOperands table)
			{
				PropertyOperand relation = table.GetRelation();
				EntityOperands source = table.GetSource();
				Operator filter = table.GetFilter();

				Operator joinFilter = null;

				if (!object.ReferenceEquals(relation, null))
				{
					PropertyOperand left = object.ReferenceEquals(source, null) ? relation : table.GetProperty(relation.ColumnDescription.Index);
					PropertyOperand right = object.ReferenceEquals(source, null) ? table.Id : source.Id;

					if (!this.tableAliases.ContainsKey(left.EntityOperands))
					{
						GetTableAlias(left.EntityOperands);

						foreach (JoinOperator join in this.CreateJoinOperator(left.EntityOperands))
						{
							yield return join;
						}
					}

					if (!this.tableAliases.ContainsKey(right.EntityOperands))
					{
						GetTableAlias(right.EntityOperands);

						foreach (JoinOperator join in this.CreateJoinOperator(right.EntityOperands))
						{
							yield return join;
						}
					}

					joinFilter = new BinaryOperator(BinaryOperatorType.Equals, left, right);
				}

				if (!object.ReferenceEquals(filter, null))
				{
					if (object.ReferenceEquals(joinFilter, null))
					{
						joinFilter = filter;
					}
					else
					{
						joinFilter = new BinaryOperator(BinaryOperatorType.And, joinFilter, filter);
					}
				}

				TableOperator tableOperator = new TableOperator(table.GetTableDescription().Name, (string)this.tableAliases[table], table.GetLockHint());

				yield return new JoinOperator(table.IsOuterJoin(), tableOperator, joinFilter);
			}

			public string AddParameter(object value, Type typeHint)
			{
				// Names continue from the list size; for example, with two parameters already
				// present the name is "@p2".
				string name = "@p" + this.parameters.Count;
				SetParameter(name, value, typeHint);
				return name;
			}

			public void SetParameter(string name, object value, Type typeHint)
			{
                bool isNull = object.ReferenceEquals(value, null);
				// A null value is sent as DBNull.Value.
				object parameterValue = isNull ? DBNull.Value : value;

				// A byte[] hint forces VarBinary with the array length as size (0 for null); any
				// other value lets SqlParameter infer the type.
				if (typeHint == typeof(byte[]))
				    this.parameters.Add(new SqlParameter(name, SqlDbType.VarBinary, isNull ? 0 : ((byte[])value).Length, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Default, parameterValue));
				else
					this.parameters.Add(new SqlParameter(name, parameterValue));
			}

			/// <summary>
			/// Builds the SQL text for one statement, registering tables and parameters in state as
			/// operands are converted.
			/// </summary>
			static string ConvertStatement(QueryState state, Statement statement)
			{
				switch (statement.StatementType)
				{
					case StatementType.Select:
						{
							SelectStatement select = (SelectStatement)statement;

							#region SELECT Clause
							StringBuilder text = new StringBuilder();

							// TOP
							if (select.Count.HasValue)
							{
								// The row count is written into the text, not passed as a
								// parameter.
								text.AppendFormat("select top "+select.Count.Value.ToString()+" ");
								Concatenate(text, select.Values, "", ",", delegate(ValueOperand valueOperand) { text.Append(ConvertOperand(state, valueOperand)); });
							}
							else
							{
								Concatenate(text, select.Values, "select ", ",", delegate(ValueOperand valueOperand) { text.Append(ConvertOperand(state, valueOperand)); });
							}
							#endregion

							#region WHERE Clause
							string clause = null;
							// The predicate is converted before the FROM and JOIN clauses are
							// written, so tables it references get aliases and joins, but it is
							// appended after the joins.
							if (!object.ReferenceEquals(select.Predicate, null))
							{
								clause = " where " + ConvertOperand(state, select.Predicate);
							}
							#endregion

							#region FROM Clause
							Concatenate(text, state.GetRootTables(), " from ", ",", delegate(TableOperator table) { text.Append(ConvertOperand(state, table)); });
							#endregion

							#region JOIN Clause
							Concatenate(text, state.GetJoinOperators(), " ", " ", delegate(JoinOperator join) { text.Append(ConvertOperand(state, join)); });
							#endregion

							#region GROUP BY clause
							text.Append(clause);
							Concatenate(text, select.Groups, " group by ", ",", delegate(ValueOperand value) { text.Append(ConvertOperand(state, value)); });
							#endregion

							#region ORDER BY Clause
							Concatenate(text, select.SortOperators, " order by ", ",", delegate(SortOperator sort) { text.Append(ConvertOperand(state, sort)); });
							#endregion

							// The terminating semicolon lets several statements be concatenated
							// into one batch command.
							text.Append(";");
							return text.ToString();
						}

					case StatementType.Update:
						{
							UpdateStatement update = (UpdateStatement)statement;
							// Suppression must come before the predicate is converted, so that no
							// column gets an alias.
							state.SupressTableNames();

							StringBuilder text = new StringBuilder();

							string clause = " where " + ConvertOperand(state, update.Predicate);

							text.Append("update ");
							text.Append(ConvertOperand(state, state.GetRootTable()));
							Concatenate(text, update.Updates, " set ", ",", delegate(BinaryOperator value) { text.Append(ConvertOperand(state, value)); });
							text.Append(clause);
							// Returns the number of affected rows as an int result for
							// ExecuteScalar.
							text.Append(" select convert(int, @@rowcount);");

							return text.ToString();
						}

					case StatementType.Insert:
						{
							InsertStatement insert = (InsertStatement)statement;
							state.SupressTableNames();

							StringBuilder columns = new StringBuilder();
							// The column list is converted first, which registers the root table
							// that GetRootTable then needs. The result looks like "insert into
							// [T]([A],[B]) values(@p0,@p1);".
							Concatenate(columns, insert.Properties, "(", ",", delegate(PropertyOperand property) { columns.Append(ConvertOperand(state, property)); });

							StringBuilder text = new StringBuilder();
							text.Append("insert into ");
							text.Append(ConvertOperand(state, state.GetRootTable()));
							text.Append(columns);
							Concatenate(text, insert.Values, ") values(", ",", delegate(ValueOperand value) { text.Append(ConvertOperand(state, value)); });
							text.Append(");");
							if (insert.ReturnIdentity)
							{
								// SCOPE_IDENTITY returns the identity generated in the current
								// scope; it is converted to int for ExecuteScalar.
								text.Append(" select convert(int, SCOPE_IDENTITY());");
							}

							return text.ToString();
						}
					case StatementType.Delete:
						{
							DeleteStatement delete = (DeleteStatement)statement;
							state.SupressTableNames();

							string clause = null;
							// Without a predicate no where clause is written.
							if (!object.ReferenceEquals(delete.Predicate, null))
							{
								clause = " where " + ConvertOperand(state, delete.Predicate);
							}

							StringBuilder text = new StringBuilder();
							text.Append("delete from ");
							text.Append(ConvertOperand(state, state.GetRootTable()));
							text.Append(clause);
							text.Append(" select convert(int, @@rowcount);");
							return text.ToString();
						}

					default: throw new ArgumentException(string.Format("Statement {0} not supported.", statement.StatementType));
				}
			}
			
			delegate void FormatHandler<T>(T item);

			/// <summary>
			/// Recursively renders one operand tree node as T-SQL, registering parameters and table
			/// aliases on the way.
			/// </summary>
			static string ConvertOperand(QueryState state, Operand operand)
			{
				switch (operand.OperandType)
				{
					case OperandType.Sort:
						SortOperator sort = (SortOperator)operand;
						string result = ConvertOperand(state, sort.Operand);
						switch (sort.Order)
						{
							case SortOrder.Ascending: return result + " asc";
							case SortOrder.Descending: return result + " desc";
							default: throw new ArgumentException(string.Format("Sort order {0} not supported.", sort.Order));
						}

					case OperandType.Join:
						JoinOperator join = (JoinOperator)operand;
						string table = ConvertOperand(state, join.Table);
						string predicate = ConvertOperand(state, join.Filter);

						switch (join.Type)
						{
							case JoinType.Inner: return "join " + table + " on " + predicate;
							case JoinType.LeftOuter: return "left outer join " + table + " on " + predicate;
							default: throw new ArgumentException(string.Format("Join type {0} not supported.", join.Type));
						}

					case OperandType.Table:
						TableOperator tableOperator = (TableOperator)operand;
						string hint = string.Empty;
						// Each flag appends a hint followed by a comma, and the last comma is
						// replaced by ')'. For example, UpdateExclusive with RowGranularity gives
						// " with(updlock,rowlock)".
						if (tableOperator.LockHint != TableLockHint.NoLock)
						{
							StringBuilder lockhint = new StringBuilder(" with(");

							if ((tableOperator.LockHint & TableLockHint.UpdateExclusive) > 0)
								lockhint.Append("updlock,");
							if ((tableOperator.LockHint & TableLockHint.RepeatableRead) > 0)
								lockhint.Append("serializable,");
							if ((tableOperator.LockHint & TableLockHint.ReadExclusive) > 0)
								lockhint.Append("xlock,");
							if ((tableOperator.LockHint & TableLockHint.DoNotBlock) > 0)
								lockhint.Append("nolock,");
							if ((tableOperator.LockHint & TableLockHint.RowGranularity) > 0)
								lockhint.Append("rowlock,");
							if ((tableOperator.LockHint & TableLockHint.DoNotBlockAndIgnoreLocked) > 0) 
								lockhint.Append("readpast,");
							if ((tableOperator.LockHint & TableLockHint.TableSharedLock) > 0)
								lockhint.Append("tablock,");
							if ((tableOperator.LockHint & TableLockHint.ReadDoNotOverwrite) > 0)
								lockhint.Append("tablockx,");

							lockhint[lockhint.Length-1] = ')';
							hint = lockhint.ToString();
						}

						if (string.IsNullOrEmpty(tableOperator.Alias))
                            return "[" + tableOperator.Name + "]" + hint;
						
						return "[" + tableOperator.Name + "] " + tableOperator.Alias + hint;

					case OperandType.Literal:
						LiteralOperand literalOperand = (LiteralOperand)operand;

						// Constants are written inline: strings are quoted with single quotes
						// doubled (O'Brien becomes 'O''Brien'), ints as digits and bools as 1 or
						// 0. Any other constant type throws.
						if (literalOperand.IsConstant)
						{
							if (literalOperand.Value is string)
							{
								return "'" + ((string)literalOperand.Value).Replace("'", "''") + "'";
							}
							else if (literalOperand.Value is int)
							{
								return literalOperand.Value.ToString();
							}
							else if (literalOperand.Value is bool)
							{
								return ((bool)literalOperand.Value) ? "1" : "0";
							}

							throw new ArgumentException(string.Format("Literal constant type {0} not supported.", ReferenceEquals(literalOperand.Value, null) ? "<null>" : literalOperand.Value.GetType().Name));
						}

						// A non-constant literal becomes a parameter and is recorded so a cache
						// hit can rebind its value by name.
						literalOperand.SetNameAndClear(state.AddParameter(literalOperand.Value, literalOperand.TypeHint));
						state.parameterLiterals.Add(literalOperand);
						return literalOperand.Name;

					case OperandType.Property:
						return state.GetPropertyName((PropertyOperand)operand);

					case OperandType.NullProperty:
						return "null";

					case OperandType.Unary:
						UnaryOperator unary = (UnaryOperator)operand;
						string inner = ConvertOperand(state, unary.Operand);
						switch (unary.OperatorType)
						{
							case UnaryOperatorType.Not: return "not(" + inner + ")";
							case UnaryOperatorType.IsNull: return "(" + inner + ") is null";
							case UnaryOperatorType.IsNotNull: return "(" + inner + ") is not null";
							default: throw new ArgumentException(string.Format("Unary operator {0} not supported.", unary.OperatorType));
						}

					// The operands of And and Or are parenthesized, while comparison operands are
					// not. Assign renders as "=" for update set lists.
					case OperandType.Binary:
						{
                            BinaryOperator binary = (BinaryOperator)operand;
                            string left = null;
                            string right = null;

                            left = ConvertOperand(state, binary.Left);
                            right = ConvertOperand(state, binary.Right);

							switch (binary.Type)
							{
								case BinaryOperatorType.And: return "(" + left + ") and (" + right + ")";
								case BinaryOperatorType.Or: return "(" + left + ") or (" + right + ")";
								case BinaryOperatorType.Equals: return left + " = " + right;
								case BinaryOperatorType.LessThan: return left + " < " + right;
								case BinaryOperatorType.LessThanOrEquals: return left + " <= " + right;
								case BinaryOperatorType.GreaterThan: return left + " > " + right;
								case BinaryOperatorType.GreatherThanOrEquals: return left + " >= " + right;
								case BinaryOperatorType.NotEquals: return left + " != " + right;
                                case BinaryOperatorType.Assign: return left + " = " + right;
								case BinaryOperatorType.Like: return left + " like " + right;
								case BinaryOperatorType.Add: return left + " + " + right;
								case BinaryOperatorType.Subtract: return left + " - " + right;

								default: throw new ArgumentException(string.Format("Binary operator {0} not supported.", binary.Type));
							}
						}

					case OperandType.Nary:
						NaryOperator nary = (NaryOperator)operand;

						switch (nary.Type)
						{
							// Renders as "x in(@p0,@p1)", with each element converted in turn.
							case NaryOperatorType.In:
								{
									StringBuilder text = new StringBuilder();
									text.Append(ConvertOperand(state, nary.Left));
									Concatenate(text, nary.Operands, " in(", ",", delegate(Operand op) { text.Append(ConvertOperand(state, op)); });
									text.Append(")");
									
									return text.ToString();
								}

							case NaryOperatorType.NotIn:
								{
									StringBuilder text = new StringBuilder();
									text.Append(ConvertOperand(state, nary.Left));
									Concatenate(text, nary.Operands, " not in(", ",", delegate(Operand op) { text.Append(ConvertOperand(state, op)); });
									text.Append(")");
									return text.ToString();
								}
							default: throw new ArgumentException(string.Format("N-Ary operator {0} not supported.", nary.Type));
						}
					#region Function operator

					case OperandType.ValueFunction:
						ValueFunctionOperand function = (ValueFunctionOperand)operand;
						string innerFunction = ConvertOperand(state, function.Operand);
						switch (function.Type)
						{
							case ValueFunctionType.Count:
								return "count(" + innerFunction + ")";
							case ValueFunctionType.Min:
								return "min(" + innerFunction + ")";
							case ValueFunctionType.Max:
								return "max(" + innerFunction + ")";
							case ValueFunctionType.Sum:
								return "sum(" + innerFunction + ")";
							case ValueFunctionType.Average:
								return "avg(" + innerFunction + ")";
							default: throw new ArgumentException(string.Format("Function operator {0} not supported.", function.Type));
						}
					#endregion

					#region Binary Value

					case OperandType.BinaryValue:
						{
							BinaryValueOperand binaryValue = (BinaryValueOperand)operand;
							string leftBinaryValue = null;
							string rightBinaryValue = null;

							leftBinaryValue = ConvertOperand(state, binaryValue.Left);
							rightBinaryValue = ConvertOperand(state, binaryValue.Right);

							switch (binaryValue.Type)
							{
								case BinaryValueOperandType.Coalesce: return "coalesce(" + leftBinaryValue + "," + rightBinaryValue + ")";
								default: throw new ArgumentException(string.Format("Binary value operator {0} not supported.", binaryValue.Type));
							}
						}
						#endregion


					default: throw new ArgumentException(string.Format("Operand {0} not supported.", operand.OperandType));
				}
			}

			/// <summary>
			/// The prefix is written only before the first item, so a null or empty sequence writes
			/// nothing. That is how optional clauses such as group by and order by disappear. Items
			/// ["a","b"] with prefix " order by " give " order by a,b".
			/// </summary>
			static void Concatenate<T>(StringBuilder text, IEnumerable<T> items, string prefix, string separator, FormatHandler<T> formatter)
			{
				if (items != null)
				{
					int item = 0;
					foreach (T op in items)
					{
						if (item == 0)
						{
							text.Append(prefix);
						}
						else
						{
							text.Append(separator);
						}

						formatter.Invoke(op);
						item++;
					}
				}
			}

			/// <summary>
			/// Map from each entity to its alias; together with rootTables and relatedTables it
			/// decides the FROM and JOIN output.
			/// </summary>
			Dictionary<EntityOperands, string> tableAliases;
			List<EntityOperands> rootTables;
			List<EntityOperands> relatedTables;
			/// <summary>
			/// May be shared with other QueryStates in a batch or multi-statement command.
			/// </summary>
			List<SqlParameter> parameters;
			/// <summary>
			/// The non-constant literals in conversion order, stored in the cache value.
			/// </summary>
			List<LiteralOperand> parameterLiterals;
			bool noTableNames;

			string commandText;
		}

		#endregion
	}
}
