namespace DatabaseAdministrator
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;

    /// <summary>
    /// The database provider depedent part. Used as a base for implementations for specific providers.
    /// See <see cref="DbProviderSpecificsSQLServer"/> for a provider specific implementation sample.
    /// </summary>
    public abstract class DbProviderSpecifics
    {
        /// <summary>
        /// List of server versions supported by the library.
        /// </summary>
        public enum ProviderServerVersion
        {
            ServerVersionUnknown = 0,

            SQLServerUnkonwn = 1,
            SQLServer2000 = 2,
            SQLServer2005 = 3,
            SQLServer2008 = 4,

            MySQLUnkonwn = 5, 
            MySQL_5 = 6,      

            OracleUnknown = 7,
            Oracle9i = 8,
            Oracle10g = 9
        }

        /// <summary>
        /// Gets or sets the server version.
        /// </summary>
        /// <value>The server version.</value>
        public abstract ProviderServerVersion ServerVersion { get; }

        /// <summary>If available: Holds a specific version of the database provider.</summary>
        protected ProviderServerVersion m_serverVersion;

        /// <summary>Used by 'CreateDbProviderSpecificInstance' to select implementing class.
        /// Used to specify which type of SQL/connection-parameters to use . UNCC resp In or Out-of-Process
        /// System.Data.SqlClient or System.Data.OleDb, etc.
        /// </summary>
        /// <see cref="System.Data.Common.DbProviderFactories.GetFactory(string)"/>
        protected string m_providerInvariantName;

        /// <summary>
        /// Gets the provider specific metadata reader.
        /// </summary>
        /// <param name="p">The provider specifics the metadata reader works on.</param>
        /// <returns>The provider specific metadata reader.</returns>
        protected abstract DbMetadataSpecifics GetMetadataSpecifics(DbProviderSpecifics p);

        /// <summary>
        /// Updates the connection string builder from the given database parameters.
        /// </summary>
        /// <param name="dbParams">The database parameters.</param>
        public abstract void UpdateConnectionStringBuilder(DatabaseParameters dbParams);

        /// <summary>
        /// Gets the name of the database worked on.
        /// </summary>
        /// <returns>Name of the database.</returns>
        public abstract string GetDatabaseName();

        /// <summary>
        /// Gets the provider specific SQL DDL statements.
        /// </summary>
        /// <returns>The provider specific DDL helper.</returns>
        public abstract DbDataDefinitionSQLSpecifics GetDbDataDefinitionSQLSpecifics();

        /// <summary>
        /// Gets the name of the provider invariant.
        /// </summary>
        /// <value>The name of the provider invariant.</value>
        public string ProviderInvariantName
        {
            get
            {
                return this.m_providerInvariantName;
            }
        }

        /// <summary>
        /// Gets or sets the command timeout. In seconds.
        /// </summary>
        /// <value>The command timeout.</value>
        public int CommandTimeout
        {
            get
            {
                return this.m_commandTimeout;
            }
            set
            {
                this.m_commandTimeout = value;
            }
        }

        private int m_commandTimeout;

        /// <summary>
        /// Used to create commands.
        /// </summary>
        /// <value>The provider factory.</value>
        public System.Data.Common.DbProviderFactory ProviderFactory
        {
            get
            {
                return this.m_providerFactory;
            }
        }

        private System.Data.Common.DbProviderFactory m_providerFactory;

        /// <summary>
        /// Connection used for doing normal work with the database.
        /// </summary>
        /// <value>The connection.</value>
        public System.Data.Common.DbConnection Connection
        {
            get
            {
                return this.m_connection;
            }
            set
            {
                // The old connection is closed if needed and then disposed before being replaced.
                // Callers must not keep using a connection they have swapped out.
                if (this.m_connection != null)
                {
                    if (this.m_connection.State != System.Data.ConnectionState.Closed)
                    {
                        this.m_connection.Close();
                    }
                    this.m_connection.Dispose();
                }
                this.m_connection = value;
            }
        }

        private System.Data.Common.DbConnection m_connection;

        /// <summary>
        /// Connectio used for admin tasks. E.g. to drop a constraint or an index. 
        /// This is due to transactions beeing not duplex. 
        /// If an admin task is performed during a running transaction, administrative 
        /// access/locks on the metadata table are 'piled up' inside the admin transaction.
        /// No locking problems inside the master transactions are detected if the metadata
        /// database changes is called while a data transaction is open.
        /// </summary>
        /// <value>The connection admin.</value>
        public System.Data.Common.DbConnection ConnectionAdmin
        {
            get
            {
                return this.m_connectionAdmin;
            }
        }

        private System.Data.Common.DbConnection m_connectionAdmin;

        private string m_masterConnectionString;

        /// <summary>
        /// Sets the connection string to <see cref="Connection"/> and <see cref="ConnectionAdmin"/>.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            set
            {
                // The same string is applied to both connections. A null connection is skipped.
                if (this.Connection != null)
                {
                    this.Connection.ConnectionString = value;
                }
                if (this.ConnectionAdmin != null)
                {
                    this.ConnectionAdmin.ConnectionString = value;
                }
            }
        }

        /// <summary>
        /// Gets the connection string builder. See <see cref="System.Data.Common.DbConnectionStringBuilder"/> and 
        /// <see cref="System.Data.SqlClient.SqlConnectionStringBuilder"/> for an example.
        /// </summary>
        /// <value>The connection string builder.</value>
        public System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                return this.m_connStringBuilder;
            }
        }

        /// <summary>
        /// The connection string builder. See <see cref="System.Data.Common.DbConnectionStringBuilder"/> and 
        /// <see cref="System.Data.SqlClient.SqlConnectionStringBuilder"/> for an example.
        /// </summary>
        protected System.Data.Common.DbConnectionStringBuilder m_connStringBuilder;

        private DbMetadataSpecifics m_dbMetadataSpecifics;

        /// <summary>
        /// Needed for handling some stuff with SQL Server instance name inside the connection string.
        /// Gets the database metadata specifics.
        /// </summary>
        /// <value>The database metadata specifics.</value>
        public DbMetadataSpecifics DbMetadataSpecifics
        {
            get
            {
                // The metadata reader is created lazily. CloseConnection sets it to null, so the
                // next access builds a new one.
                if (this.m_dbMetadataSpecifics == null)
                {
                    this.m_dbMetadataSpecifics = this.GetMetadataSpecifics(this);
                }
                return this.m_dbMetadataSpecifics;
            }
            set
            {
                this.m_dbMetadataSpecifics = value;
            }
        }

        /// <summary>
        /// Each instance of a provider has its own metadata set.
        /// The metadata represent either an existing database, or one to be created.
        /// </summary>
        /// <value>The metadata target.</value>
        public Metadata MetadataTarget
        {
            get
            {
                return this.m_metadataTarget;
            }
        }

        /// <summary>
        /// Gets the DDL.
        /// Holds provider specific SQL DDL (Data Definitions) statements.
        /// </summary>
        /// <value>The DDL.</value>
        public DbDataDefinitionSQLSpecifics DDL
        {
            get
            {
                if (this.m_ddl == null)
                {
                    this.m_ddl = this.GetDbDataDefinitionSQLSpecifics();
                }
                return this.m_ddl;
            }
        }

        private DbDataDefinitionSQLSpecifics m_ddl;

        /// <summary>
        /// Base folder where files that reside in the file system can be found, e.g. located by the <see cref="DatabaseSetupTool"/>.
        /// </summary>
        public string BaseFolder;

        /// <summary>
        /// Gets the database objects owner.
        /// Holds computeruser, schema name, authorized users, authorized roles.
        /// </summary>
        /// <value>The database objects owner.</value>
        public DatabaseObjectsOwner DatabaseObjectsOwner
        {
            get
            {
                if (this.m_databaseObjectsOwner == null)
                {
                    this.m_databaseObjectsOwner = this.CreateDatabaseObjectsOwner();
                }
                return this.m_databaseObjectsOwner;
            }
            set
            {
                this.m_databaseObjectsOwner = value;
            }
        }

        private DatabaseObjectsOwner m_databaseObjectsOwner;
        private string m_sqlFailure;
        private DbTransaction m_transaction;

        /// <summary>
        /// Gets or sets the transaction, holds transaction object if the provider operates on a transaction.
        /// </summary>
        /// <value>The transaction.</value>
        public System.Data.Common.DbTransaction Transaction
        {
            get
            {
                return this.m_transaction;
            }
            set
            {
                this.m_transaction = value;
            }
        }

        private DatabaseCreator m_databaseCreator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbProviderSpecifics"/> class.
        /// </summary>
        /// <param name="providerInvariantName">Name of the provider invariant.</param>
        /// <param name="masterConnectionString">The master connection string.</param>
        /// <param name="commandTimeout">The command timeout.</param>
        protected DbProviderSpecifics(
            string providerInvariantName,
            string masterConnectionString,
            int commandTimeout)
        {
            this.m_masterConnectionString = masterConnectionString;
            this.m_providerInvariantName = providerInvariantName;
            // GetFactory throws for a provider name that is not registered, so construction fails
            // before any connection exists.
            this.m_providerFactory = System.Data.Common.DbProviderFactories.GetFactory(this.m_providerInvariantName);
            this.m_connStringBuilder = this.m_providerFactory.CreateConnectionStringBuilder();
            // The builder and both connections start on the master connection string. The actual
            // target database is set later.
            this.m_connStringBuilder.ConnectionString = masterConnectionString;
            this.m_connection = this.m_providerFactory.CreateConnection();
            this.m_connection.ConnectionString = masterConnectionString;
            this.m_connectionAdmin = this.m_providerFactory.CreateConnection();
            this.m_connectionAdmin.ConnectionString = masterConnectionString;
            this.m_commandTimeout = commandTimeout;
            // The base folder defaults to the executing assembly's directory. The field is public
            // and may be reassigned.
            this.BaseFolder = Utilities.GetAssemblyDirectoryPath();  // default to directory where installer executes from.
        }

        /// <summary>
        /// Changes the database. Uses <see cref="Connection"/>. The connection must be open.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        public void ChangeDatabase(string databaseName)
        {
            // The builder is updated before the live connection switches. Later uses of
            // ConnectionStringBuilder, such as the metadata origin, then see the new catalog. The
            // base implementation throws, so providers must override it.
            this.UpdateConnectionStringBuilder(databaseName); // updates this.m_connStringBuilder,
            if (this.Connection.State != System.Data.ConnectionState.Open)
            {
                this.Connection.Open();
            }
            // but also the connection...
            this.Connection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// Changes the database to db-master. Inverse operation for <see cref="GetMasterDatabaseName"/>.
        /// </summary>
        public void ChangeDatabaseToMaster()
        {
            // Providers must override GetMasterDatabaseName, because the base version throws.
            string name = this.GetMasterDatabaseName();
            if (this.Connection.State != System.Data.ConnectionState.Open)
            {
                this.Connection.Open();
            }
            this.ChangeDatabase(name);
        }

        /// <summary>
        /// Creates the database objects. Unconditionally! Table creation will fail if database object or metadata tables exists.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseObjects(Metadata metadata)
        {
            bool previewOnly = false;
            return this.CreateDatabaseObjects(metadata, previewOnly);
        }

        /// <summary>
        /// Creates the database objects.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="previewOnly">if set to <c>true</c> [preview only].</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseObjects(Metadata metadata, bool previewOnly)
        {
            // Any cached model is disposed before creation, so a later GetMetadataFromDatabase
            // reads the newly created objects instead of stale ones.
            this.RemoveMetadataTarget();
            StringBuilder sb = this.DatabaseCreator.CreateDatabaseObjects(metadata, previewOnly);
            return sb;
        }

        /// <summary>
        /// Writes the database, i.e. creates database objects in the database and writes the system table.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder WriteDatabase(Metadata metadata)
        {
            DatabaseVersionInfo dbvi = null;
            return this.WriteDatabase(metadata, dbvi);
        }

        /// <summary>
        /// Writes the database.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="dbvi">The database version info.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder WriteDatabase(Metadata metadata, DatabaseVersionInfo dbvi)
        {
            InstallationData installationData = null;
            return this.WriteDatabase(metadata, dbvi, installationData);
        }

        /// <summary>
        /// Writes the database.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="dbvi">The database version info.</param>
        /// <param name="installationData">The installation data.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder WriteDatabase(Metadata metadata, DatabaseVersionInfo dbvi, InstallationData installationData)
        {
            bool previewOnly = false;
            return this.WriteDatabase(metadata, dbvi, installationData, previewOnly);
        }

        /// <summary>
        /// Writes the database.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="dbvi">The database version info.</param>
        /// <param name="installationData">The installation data.</param>
        /// <param name="previewOnly">if set to <c>true</c> [preview only].</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder WriteDatabase(
            Metadata metadata,
            DatabaseVersionInfo dbvi,
            InstallationData installationData,
            bool previewOnly)
        {
            StringBuilder sb = new StringBuilder();
            // Objects are created before the system table is written, because the system table
            // write checks the metadata for an existing system table.
            StringBuilder sbTmp = this.CreateDatabaseObjects(metadata, previewOnly);
            sb.Append(sbTmp);

            // The system table is written only when previewOnly is false.
            if (!previewOnly)
            {
                sbTmp = this.WriteSystemTable(metadata, dbvi, installationData);
                sb.Append(sbTmp);
            }

            return sb;
        }

        /// <summary>
        /// Private method to write system table.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="dbvi">The database version info.</param>
        /// <param name="installationData">The installation data.</param>
        /// <returns>StringBuilder with generated statements</returns>
        private StringBuilder WriteSystemTable(Metadata metadata, DatabaseVersionInfo dbvi, InstallationData installationData)
        {
            StringBuilder sb = new StringBuilder();

            //  write the md-table with extended info w/ those in code below.
            //  the md-table isprovider dependent, hence the factory
            SystemTable sd = new SystemTable(new MySystemTableEntry());

            // A null installation data is replaced by the default instance. The assert requires at
            // least one entry in either case.
            if (installationData == null)
            {
                installationData = InstallationData.GetDefaultInstance();
            }
            Utilities.Assert(installationData.NumEntries > 0);
            sd.Add(installationData); // object implements client
            sb.Append("-- Added installation data to system table: " + installationData.ToString() + Environment.NewLine);

            VersionInfo vi = metadata.VersionInfo;
            // A model without version info still gets a default version record, so the system
            // table always carries version info.
            if (vi == null)
            {
                vi = VersionInfo.GetDefaultInstance();
            }
            sd.Add(vi); // object implements client
            sb.Append("-- Added version info to system table: " + vi.ToString() + Environment.NewLine);

            // The database version record is optional and is added only when given.
            if (dbvi != null)
            {
                sd.Add(dbvi);
                sb.Append("-- Added database version info to system table: " + dbvi.ToString() + Environment.NewLine);
            }

            // The second argument is true only when the metadata lists no system table yet.
            // Presumably it selects creating the table rather than appending to it.
            sd.WriteSystemTable(this, !SystemTable.IsPresent(metadata));
            sb.Append("-- Written system table: " + sd.ToString() + Environment.NewLine);
            sb.Append(Environment.NewLine);

            return sb;
        }

        /// <summary>
        /// Creates the and authorize database login user. 
        /// Default roles "db_datareader", "db_datawriter", "db_ddladmin" are assigned.
        /// This method creates database logins and users in each database to be accessed by the current connection. 
        /// The logins and users are connected.
        /// Roles are not authorized on the database, but on the database objects.
        /// </summary>
        /// <param name="windowsDomainQualifiedUserName">Name of the windows domain qualified user.</param>
        /// <param name="databaseUserName">Name of the database user.</param>
        /// <returns>
        /// True for success.
        /// </returns>
        public bool CreateAndAuthorizeDatabaseLoginUser(string windowsDomainQualifiedUserName, string databaseUserName)
        {
            string password = null;
            string oldDb = null;
            // These three roles are the defaults used when no role list is passed in. The password
            // and the previous database are always passed as null.
            List<string> roleNames = new List<string>();
            roleNames.Add("db_datareader");
            roleNames.Add("db_datawriter");
            roleNames.Add("db_ddladmin");
            return this.DatabaseCreator.CreateAndAuthorizeDatabaseLoginUser(
                windowsDomainQualifiedUserName, 
                databaseUserName, 
                roleNames, 
                password, 
                oldDb);
        }

        /// <summary>
        /// Creates the and authorize database login user.
        /// This method creates database logins and users in each database to be accessed by the current connection. 
        /// The logins and users are connected.
        /// </summary>
        /// <param name="windowsDomainQualifiedUserName">Name of the windows domain qualified user.</param>
        /// <param name="databaseUserName">Name of the database user.</param>
        /// <param name="roleNames">The role names to be performed by user.</param>
        /// <returns>
        /// True for success.
        /// </returns>
        public bool CreateAndAuthorizeDatabaseLoginUser(string windowsDomainQualifiedUserName, string databaseUserName, List<string> roleNames)
        {
            string password = null;
            string oldDb = null;
            return this.DatabaseCreator.CreateAndAuthorizeDatabaseLoginUser(
                windowsDomainQualifiedUserName, 
                databaseUserName, 
                roleNames, 
                password, 
                oldDb);
        }

        /// <summary>
        /// Creates the database table. 
        /// Uses <see cref="Connection"/>. For transactions see <see cref="CreateDatabaseTable(DbTransaction, MetadataTable)"/> 
        /// and <see cref="CreateDatabaseTable(DbTransaction, MetadataTable, bool)"/>.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseTable(MetadataTable table)
        {
            DbTransaction transaction = null;
            return this.CreateDatabaseTable(transaction, table);
        }

        /// <summary>
        /// Creates the database table. Uses <see cref="Connection"/>.
        /// Does not create the table if it is already present.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="table">The table.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseTable(DbTransaction transaction, MetadataTable table)
        {
            bool previewOnly = false;
            return this.CreateDatabaseTable(transaction, table, previewOnly);
        }

        /// <summary>
        /// Creates the database table. Uses <see cref="Connection"/>. For transactions see <see cref="CreateDatabaseTable(MetadataTable)"/>.
        /// Does not create the table if it is already present.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="previewOnly">if set to <c>true</c> [preview only].</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseTable(MetadataTable table, bool previewOnly)
        {
            return this.CreateDatabaseTable(null, table, previewOnly);
        }

        /// <summary>
        /// Creates the database table. Does not create the table if it is already present.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="table">The table with schema, table and column names.</param>
        /// <param name="previewOnly">if set, no table is added to the database.</param>
        /// <returns>StringBuilder with generated statements</returns>
        public StringBuilder CreateDatabaseTable(System.Data.Common.DbTransaction transaction, MetadataTable table, bool previewOnly)
        {
            return this.DatabaseCreator.CreateDatabaseTable(transaction, table, previewOnly);
        }

        /// <summary>
        /// Creates the db provider specific instance from providerInvariantName. The connection string is 
        /// assigned to the master-db. Set it to the required database later on.
        /// </summary>
        /// <param name="providerInvariantName">Name of the provider invariant.</param>
        /// <returns>An instance of a provider-specific implementation.</returns>
        public static DbProviderSpecifics CreateProviderSpecificInstance(string providerInvariantName)
        {
            return DbProviderSpecifics.CreateProviderSpecificInstance(providerInvariantName, null);
        }

        /// <summary>
        /// Factory method to create provider specific implementations.
        /// Current supported providers are:
        /// System.Data.SqlClient, System.Data.OracleClient and MySql.Data.MySqlClient.
        /// Use <see cref="System.Data.Common.DbProviderFactories.GetFactory(string)"/>
        /// to get un-specific implementation for NV (NetworkVersion).
        /// This method returns null if no provider invariant name is given.
        /// </summary>
        /// <param name="providerInvariantName">Name of the provider invariant.</param>
        /// <param name="masterConnectionString">The master connection string.</param>
        /// <returns>An instance of a provider-specific implementation.</returns>
        public static DbProviderSpecifics CreateProviderSpecificInstance(string providerInvariantName, string masterConnectionString)
        {
            // A null provider name returns null without throwing. Every other name that is not
            // listed throws ArgumentException.
            DbProviderSpecifics rc = null;
            // Every provider instance starts with a 15-second command timeout. The CommandTimeout
            // setter can change it afterwards.
            int commandTimeout = 15;
            if (providerInvariantName != null)
            {
                string error = null;

                switch (providerInvariantName)
                {
                    case "System.Data.SqlClient":
                        rc = new DbProviderSpecificsSQLServer(providerInvariantName, masterConnectionString, commandTimeout);
                        break;
                    case "System.Data.OracleClient":
                        rc = new DbProviderSpecificsOracle(providerInvariantName, masterConnectionString, commandTimeout);
                        // Oracle and MySQL instances are constructed but never returned, because
                        // the warning text is thrown as an exception below. Only SqlClient yields
                        // an instance.
                        error = "WARNING: Provider handling not fully implemented";
                        break;
                    case "MySql.Data.MySqlClient":
                        rc = new DbProviderSpecificsMySQL(providerInvariantName, masterConnectionString, commandTimeout);
                        error = "WARNING: Provider handling not fully implemented";
                        break;
                    case "System.Data.Odbc":
                        error = "Provider not supported";
                        break;
                    case "System.Data.OleDb":
                        error = "Provider not supported";
                        break;
                    default:
                        error = "Provider unknown";
                        break;
                }

                if (error != null)
                {
                    throw new ArgumentException(error + " - " + providerInvariantName);
                }
            }

            return rc;
        }

        /// <summary>
        /// Builds the catalog properties (formerlu data source) from computer name 
        /// and server instance parameters.
        /// </summary>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="serverInstance">The server instance.</param>
        /// <returns>A default or server-specific parameter ready to be used inside a connection properties.</returns>
        protected string BuildDataSource(string computerName, string serverInstance)
        {
            string dataSource = null;
            // With no instance name the data source is just the computer name. Otherwise the two
            // parts are joined by the provider's separator, for example "srv" + "?" + "inst".
            if (serverInstance == null || serverInstance == string.Empty)
            {
                dataSource = computerName;
            }
            else
            {
                string dsSep = this.DataSourceSeparator;
                dataSource = computerName + dsSep + serverInstance;
            }
            return dataSource;
        }

        /// <summary>
        /// Splits the catalog properties e.g. see BuildDataSource() and other methods.
        /// </summary>
        /// <param name="dataSource">The catalog properties.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="serverInstance">The server instance.</param>
        /// <returns>Always true.</returns>
        protected bool SplitDataSource(string dataSource, out string computerName, out string serverInstance)
        {
            string[] sep = new string[] { this.DataSourceSeparator };
            // Empty parts are removed. With the default "?" separator, "srv?inst" gives computer
            // "srv" and instance "inst", and "srv" alone gives a null instance. An empty data
            // source makes the array empty, so index 0 throws.
            string[] dsParams = dataSource.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            computerName = dsParams[0];
            if (dsParams.Length > 1)
            {
                serverInstance = dsParams[1];
            }
            else
            {
                serverInstance = null;
            }

            return true;
        }

        /// <summary>
        /// Gets the data source separator.
        /// </summary>
        /// <value>The data source separator., i.e. what is to be inserted between DataSource-entries.</value>
        protected virtual string DataSourceSeparator
        {
            get
            {
                return "?";
            }
        }

        /// <summary>
        /// Determines whether the specified database object is present.
        /// Database object uniquely specifies a database object, such as a table and its schema (if exists).
        /// See version with MetadataTable parameter.
        /// </summary>
        /// <param name="spec">The database specifier.</param>
        /// <returns>
        /// 	<c>true</c> if the specified object is present; otherwise, <c>false</c>.
        /// </returns>
        public bool TableExists(DatbaseObjectSpecification spec)
        {
            return this.DbMetadataSpecifics.TableExists(spec);
        }

        /// <summary>
        /// Extends the transaction, i.e. begins a new transaction for the current connection.
        /// </summary>
        /// <returns>The transaction managing object.</returns>
        public DbTransaction TransactionBegin()
        {
            // Only one transaction per provider may be open at a time. A second begin without
            // commit or rollback fails the assert.
            Utilities.AssertNull(this.Transaction, "Transaction");
            this.Transaction = this.Connection.BeginTransaction();
            return this.Transaction;
        }

        /// <summary>
        /// Commits and effectively closes the open transaction inside <see cref="TransactionBegin()"/>.
        /// </summary>
        public void TransactionCommit()
        {
            // Commit and rollback require an open transaction, since a null Transaction throws
            // here. Clearing the field afterwards allows the next TransactionBegin.
            this.Transaction.Commit();
            this.Transaction = null;
        }

        /// <summary>
        /// Undo and effectively close the open transaction inside <see cref="TransactionBegin()"/>.
        /// </summary>
        public void TransactionRollback()
        {
            this.Transaction.Rollback();
            this.Transaction = null;
        }

        /// <summary>
        /// Updates the connection string builder.
        /// Set-up an initial connection string-builder with connection parameters
        /// normally given on a running platform. Example are:
        /// - Connection.Catalog
        /// - Connection.DataSource (Server)
        /// More parameters may be used than those specified here.
        /// </summary>
        /// <param name="catalog">Preferrably the (initial) database/catalog to be connected.</param>
        public virtual void UpdateConnectionStringBuilder(string catalog)
        {
            throw new ApplicationException("Not yet imple.");
        }

        /// <summary>
        /// Gets the connection, data-, database and server properties as a text.
        /// </summary>
        /// <value>The connection properties as text.</value>
        public virtual string GetConnectionProperties()
        {
            StringBuilder sb;
            // "..." is returned when no connection exists.
            string rc = "...";
            if (this.m_connection != null)
            {
                sb = new StringBuilder();
                try
                {
                    sb.Append(
                        "State=" + this.m_connection.State + Environment.NewLine);
                    sb.Append(
                        "DataSource=" + this.m_connection.DataSource + Environment.NewLine);
                    sb.Append(
                        "Database=" + this.m_connection.Database + Environment.NewLine);
                    // The connection timeout is listed only when positive. Server version is read
                    // only on an open connection, because reading it on a closed one can throw.
                    if (this.m_connection.ConnectionTimeout > 0)
                    {
                        sb.Append(
                            "ConnectionTimeout=" + this.m_connection.ConnectionTimeout + Environment.NewLine);
                    }
                    if (this.m_connection.State == System.Data.ConnectionState.Open)
                    {
                        sb.Append(
                            "ServerVersion=" + this.m_connection.ServerVersion + " (" + this.ServerVersion + ")" + Environment.NewLine);
                    }
                }
                catch (Exception)
                {
                    // This rethrows unchanged and keeps the original stack trace.
                    throw;
                }
                rc = sb.ToString();
            }
            return rc;
        }

        /// <summary>
        /// Gets the list of metadata tables.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <returns>List of table names, empty if none found.</returns>
        public List<DatbaseObjectSpecification> GetListOfMetadataTables(string schemaName)
        {
            List<DatbaseObjectSpecification> rc;
            string catalogName = this.GetDatabaseName();
            rc = this.DbMetadataSpecifics.GetListOfMetadataTables(catalogName, schemaName);
            return rc;
        }

        /// <summary>
        /// Get a Master database connection string that can be used to create other database connections.
        /// The connection string is formed by extracting the data-/computername from the string,
        /// and assigning the SQL-server default database (aka master database) to it.
        /// </summary>
        /// <returns>New connection string</returns>
        public abstract string GetMasterDatabaseConnectionString();

        /// <summary>
        /// Gets a master database connection string.
        /// </summary>
        /// <param name="normalConnStr">The normal connection string.</param>
        /// <returns>String to be used for connecting to system master database.</returns>
        public virtual string GetMasterDatabaseConnectionString(string normalConnStr)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a connection string to the a specific database. This database is the database that the connection string
        /// was created from.
        /// </summary>
        /// <returns>String to be used for connecting to database</returns>
        public virtual string GetDatabaseConnectionString(string databaseName)
        {
            // The base class returns null. Callers must expect null unless a provider overrides
            // this.
            return null;
        }

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        /// <param name="normalConnStr">The normal connection string.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>string to be used to connect to database</returns>
        public virtual string GetDatabaseConnectionString(string normalConnStr, string databaseName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the source of the data defining the database
        /// </summary>
        /// <returns>datasource identifier</returns>
        public virtual string GetDataSource()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens a connection to the associated server. Normal connection.
        /// If the connection is open, the method does nothing.
        /// If the connection has no connection string, the master connection string is used.
        /// </summary>
        /// <returns>
        /// true, if connection was opened by this method.
        /// False if open already - then connection state is not touched.
        /// </returns>
        public bool OpenDatabaseConnectionNormal()
        {
            return this.OpenDatabaseConnection(this.Connection);
        }

        /// <summary>
        /// Opens a connection to the associated server. Admin connection.
        /// If the connection is open, the method does nothing.
        /// If the connection has no connection string, the master connection string is used.
        /// </summary>
        /// <returns>
        /// true, if connection was opened by this method.
        /// False if open already - then connection state is not touched.
        /// </returns>
        public bool OpenDatabaseConnectionAdmin()
        {
            return this.OpenDatabaseConnection(this.ConnectionAdmin);
        }

        /// <summary>
        /// Opens a connection to the associated server. Specified connection.
        /// If the connection is open, the method does nothing.
        /// If the connection has no connection string, the master connection string is used.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        /// true, if connection was opened by this method.
        /// False if open already - then connection state is not touched.
        /// </returns>
        public bool OpenDatabaseConnection(DbConnection connection)
        {
            bool localOpen = false;
            if (connection.State != System.Data.ConnectionState.Open)
            {
                // A missing connection string falls back to the master string given at
                // construction. A connection string that is already set is left untouched.
                if (connection.ConnectionString == null || connection.ConnectionString.Length == 0)
                {
                    // without a connection string, the master connection string is used.
                    connection.ConnectionString = this.m_masterConnectionString;
                }
                connection.Open();
                localOpen = true;
            }
            return localOpen;
        }

        /// <summary>
        /// Opens a connection to the associated server (using the admin connection).
        /// </summary>
        /// <returns>true, if connection was opened by this method.</returns>
        public bool OpenDatabaseConnectionAndSetDatabaseNameAdmin()
        {
            return this.OpenDatabaseConnectionAndSetDatabaseName(this.ConnectionAdmin);
        }

        /// <summary>
        /// Opens a connection to the associated server.
        /// Prepares the connection for access to the specific database.
        /// Also checks the database to make sure it matches the database name in the Database parameters.
        /// The actual semantics of the method is that it checks and switches 
        /// database if a different database (than the one in this connection settings) is specified.
        /// </summary>
        /// <param name="connection">The specified connection.</param>
        /// <returns>
        /// true, if connection was opened by this method.
        /// False if open already - then connection is not touchet.
        /// </returns>
        public bool OpenDatabaseConnectionAndSetDatabaseName(DbConnection connection)
        {
            bool newOpen = false;

            string expectedDatabaseName = this.GetDatabaseName();
            // Opening first fills in the master connection string if none is set.
            // Connection.Database is therefore only meaningful after this call.
            newOpen = this.OpenDatabaseConnection(connection);

            // An empty database name or "master" counts as a neutral starting point and is
            // switched without complaint. Any other database that differs, compared
            // case-insensitively, is treated as a mismatch and throws.
            if (connection.Database != null && connection.Database.Length > 0 
                && connection.Database != "master" && string.Compare(connection.Database, expectedDatabaseName, true) != 0)
            {
                // Problem: database of specified connection does not match parameterized settings
                throw new ApplicationException("OpenDatabaseConnection: old=" + connection.Database + " , new=" + expectedDatabaseName);
            }

            // The switch runs even when the names already match, so the connection always ends up
            // on the parameterized database.
            connection.ChangeDatabase(expectedDatabaseName);

            return newOpen;
        }

        /// <summary>
        /// Closes the database connection admin.
        /// Does not close a connection if opened already.
        /// </summary>
        /// <param name="openedLocally">
        /// The value expected will either be the value 
        /// returned by the corresponding method
        /// CONNECTIONVALIDATE, which yield either true if connection was validated or false if not.
        /// or OPENDATABASECONNECTION, which yield either true if connection was opened or false if not.
        /// </param>
        public void CloseDatabaseConnectionAdmin(bool openedLocally)
        {
            this.CloseDatabaseConnection(this.ConnectionAdmin, openedLocally);
        }

        /// <summary>
        /// Closes the database connection normal.
        /// Does not close a connection if opened already.
        /// </summary>
        /// <param name="openedLocally">
        /// The value expected will either be the value 
        /// returned by the corresponding method,
        /// VALIDATECONNECTION/VALIDATEADMINCONNECTION, which yield either true if connection was validated or false if not,
        /// or OPENDATABASECONNECTION, which yield either true if connection was opened or false if not.
        /// </param>
        public void CloseDatabaseConnectionNormal(bool openedLocally)
        {
            this.CloseDatabaseConnection(this.Connection, openedLocally);
        }

        /// <summary>
        /// Closes the database connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="openedLocally">
        /// The value expected will either be the value 
        /// returned by the corresponding method,
        /// VALIDATECONNECTION/VALIDATEADMINCONNECTION, which yield either true if connection was validated or false if not,
        /// or OPENDATABASECONNECTION, which yield either true if connection was opened or false if not.
        /// </param>
        public void CloseDatabaseConnection(DbConnection connection, bool openedLocally)
        {
            // Only a connection opened by the matching Open call is closed. That keeps the
            // caller's own open connections open after nested use.
            if (openedLocally)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Gets the server address.
        /// </summary>
        /// <returns>Name of the computer/network.<see cref="GetDataSource()"/></returns>
        public string GetServerAddress()
        {
            string computerName, serverInstance;
            // GetDataSource throws in the base class, so this works only for providers that
            // override it.
            this.SplitDataSource(this.GetDataSource(), out computerName, out serverInstance);
            return computerName;
        }

        /// <summary>
        /// Gets the name of the master database.
        /// </summary>
        /// <returns>The master database to be connected.</returns>
        public virtual string GetMasterDatabaseName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the database creator. The helper class used to perform most complicated tasks,
        /// e.g. creating databases, database tables, rename, DDL, etc.
        /// </summary>
        /// <value>The database creator.</value>
        public DatabaseCreator DatabaseCreator
        {
            get
            {
                if (this.m_databaseCreator == null)
                {
                    // The creator gets its own DDL helper from GetDbDataDefinitionSQLSpecifics
                    // rather than the cached DDL property, so the two may be separate instances.
                    this.m_databaseCreator = new DatabaseCreator(this, this.GetDbDataDefinitionSQLSpecifics());
                }

                return this.m_databaseCreator;
            }
        }

        /// <summary>
        /// Warning: This method creates an empty database, but does not connect to or sets up database metadata. For this, use create-database method.
        /// Caller must use <see cref="OpenDatabaseConnectionNormal"/> prior to calling this method.
        /// </summary>
        /// <returns>True if database successfully created.</returns>
        public bool CreateEmptyDatabase()
        {
            bool rc;
            string databaseName = this.GetDatabaseName();
            rc = this.CreateEmptyDatabase(databaseName);
            return rc;
        }

        /// <summary>
        /// Warning: This method creates an empty database, but does not connect to or sets up database metadata. For this, use create-database method.
        /// Caller must use <see cref="OpenDatabaseConnectionNormal"/> prior to calling this method.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>True for success</returns>
        public bool CreateEmptyDatabase(string databaseName)
        {
            bool rc;
            string connStrMaster = this.GetMasterDatabaseConnectionString();
            rc = this.CreateEmptyDatabase(connStrMaster, databaseName);
            return rc;
        }

        /// <summary>
        /// Warning: This method creates an empty database, but does not connect to or sets up database metadata. For this, use create-database method.
        /// There is no transaction inside this method, it is performed implicitlu anytime the method finishes.
        /// It is completely independent of the member-transaction and -connection(objects).
        /// Caller must use <see cref="OpenDatabaseConnectionNormal"/> prior to calling this method.
        /// </summary>
        /// <param name="connStrMaster">String used to create database.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>True if database successfully created.</returns>
        public bool CreateEmptyDatabase(string connStrMaster, string databaseName)
        {
            bool rc = this.DatabaseCreator.CreateDatabase(connStrMaster, databaseName);
            return rc;
        }

        /// <summary>
        /// Gets the metadata from database. Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// The metadata represents an existing database in the list form.
        /// </summary>
        /// <returns>Created metadata</returns>
        public virtual Metadata GetMetadataFromDatabase()
        {
            // true means an already cached model is returned if one exists.
            return this.GetMetadataFromDatabase(true);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="useCache">boolean to indicate the aspiration of a consistent cache</param>
        /// <returns>Metadata</returns>
        public Metadata GetMetadataFromDatabase(bool useCache)
        {
            return this.GetMetadataFromDatabase(null, useCache);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="schema">schema/owner to limit reading to</param>
        /// <returns>Metadata</returns>
        public virtual Metadata GetMetadataFromDatabase(string schema)
        {
            string catalog = this.GetDatabaseName();
            return this.GetMetadataFromDatabase(catalog, schema, null);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="schema">schema/owner to limit reading to</param>
        /// <param name="useCache">boolean to indicate the aspiration of a consistent cache</param>
        /// <returns>Metadata</returns>
        public virtual Metadata GetMetadataFromDatabase(string schema, bool useCache)
        {
            string catalog = this.GetDatabaseName();
            return this.GetMetadataFromDatabase(catalog, schema, null, useCache);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="p">The database access parameters.</param>
        /// <returns>Metadata</returns>
        public virtual Metadata GetMetadataFromDatabase(DatabaseParameters p)
        {
            string catalog = p.Catalog;
            string schema = p.Schema;
            return this.GetMetadataFromDatabase(catalog, schema, p);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="catalog">Catalog/db to read from</param>
        /// <param name="schema">Schema/owner to limit reading to</param>
        /// <param name="dbp">Database access parameters</param>
        /// <returns>Metadata</returns>
        protected Metadata GetMetadataFromDatabase(string catalog, string schema, DatabaseParameters dbp)
        {
            return this.GetMetadataFromDatabase(catalog, schema, dbp, true);
        }

        /// <summary>
        /// Gets the metadata from database. The metadata represents an existing database in the list form.
        /// Use the <see cref="ExportMetadata"/> method to export it to XML.
        /// </summary>
        /// <param name="catalog">Catalog/db to read from</param>
        /// <param name="schema">Schema/owner to limit reading to</param>
        /// <param name="dbp">Database access parameters</param>
        /// <param name="useCache">boolean to indicate the aspiration of a consistent cache</param>
        /// <returns>Metadata</returns>
        protected Metadata GetMetadataFromDatabase(string catalog, string schema, DatabaseParameters dbp, bool useCache)
        {
            // The cached model is reused unless the caller asks for a fresh read or nothing has
            // been cached yet. A failed read stores null here, so the next cached call reads the
            // database again.
            if (!useCache || (this.m_metadataTarget == null)) // establish cache
            {
                this.m_metadataTarget = this.ReadMetadataFromDatabase(catalog, schema, dbp);
            }
            return this.m_metadataTarget;
        }

        /// <summary>
        /// Helper method to read Metadata from existing database. Opens the database connection,
        /// reads the metadata and, if present, the system table.
        /// </summary>
        /// <param name="catalog">Catalog/db to read from</param>
        /// <param name="schema">Schema/owner to limit reading to</param>
        /// <param name="dbp">Database access parameters</param>
        /// <returns>Metadata</returns>
        private Metadata ReadMetadataFromDatabase(string catalog, string schema, DatabaseParameters dbp)
        {
            Metadata md;

            // open database connection
            bool openedLocally = this.OpenDatabaseConnectionAndSetDatabaseNameAdmin();

            // The admin connection was opened above, but the provider-specific reader may use the
            // normal connection, so that one is opened here as well. It is not closed again at the
            // end of this method.
            if (this.Connection.State != ConnectionState.Open)
            {
                this.Connection.Open();
            }

            // read metadata to create an internal metadata structure
            md = this.ReadMetadataFromDatabase(catalog, schema, dbp, this.ConnectionStringBuilder.ConnectionString, this.DebugMode);

            // if metadata present, read system table (version info included)
            if (SystemTable.IsPresent(md))
            {
                // Version records are read only when the model shows a system table. A database
                // without one keeps the default version info and metadata version.
                md.VersionInfo = VersionInfo.Read(this);
                DatabaseVersionInfo dbvi = DatabaseVersionInfo.Read(this);
                if (dbvi != null)
                {
                    md.MetadataVersion = dbvi.MetadataVersion;
                }
            }

            // close database connection
            this.CloseDatabaseConnectionAdmin(openedLocally);

            return md;
        }

        /// <summary>
        /// Helper method to read Metadata from existing database using provider specific methods to read the metadata.
        /// </summary>
        /// <param name="catalog">Catalog/db to read from</param>
        /// <param name="schema">Schema/owner to limit reading to</param>
        /// <param name="dbp">Database access parameters</param>
        /// <param name="origin">Place of the db, descriptive string</param>
        /// <param name="debugMode">Debugging indicator</param>
        /// <returns>Metadata</returns>
        private Metadata ReadMetadataFromDatabase(
            string catalog,
            string schema,
            DatabaseParameters dbp,
            string origin,
            bool debugMode)
        {
            // schema(user) is not used to restrict reading
            if (schema != null)
            {
                schema = null;
            }

            if (catalog == null)
            {
                catalog = this.GetDatabaseName();
            }
            Metadata md = new Metadata();

            // save connection parameters used to establish metadata.
            if (dbp != null)
            {
                md.Root.facts = new Metadata.MetadataFacts(dbp);
            }

            md.Origin = origin;
            md.DebugMode = debugMode;
            bool success = this.DbMetadataSpecifics.ReadMetadataFromDatabase(catalog, schema, md);

            // A failed read yields null rather than a partial model. Callers of
            // GetMetadataFromDatabase must handle null.
            if (!success)
            {
                md.Dispose(); // relieve memory
                md = null;
            }

            return md;
        }

        /// <summary>
        /// Exports metadata to an xml-file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>True for success.</returns>
        public bool ExportMetadata(string filePath)
        {
            bool rc = false;
            // Export works only after a model has been read and cached. Otherwise it returns false
            // and writes no file.
            if (this.m_metadataTarget != null)
            {
                this.m_metadataTarget.ExportToFile(filePath);
                rc = true;
            }
            return rc;
        }

        /// <summary>
        /// Closes the connection and removes metadata cache, if any.
        /// </summary>
        public void CloseConnection()
        {
            // Close errors from either connection are ignored. If the first Close throws, the
            // admin connection is not closed. The caches are cleared in every case.
            try
            {
                this.Connection.Close();
                this.ConnectionAdmin.Close();
            }
            catch (DbException)
            {
            }
            finally
            {
                this.RemoveMetadataTarget();
                this.DbMetadataSpecifics = null;
                this.m_databaseCreator = null;
            }
        }

        /// <summary>
        /// Flags that exception shall be injected on next SQL use during programmer tests.
        /// SQL must be checked through <see cref="CheckSqlFailure"/> for this to take effect.
        /// </summary>
        public void InjectSqlFailure()
        {
            // The text is prefixed to the next checked SQL statement to make it invalid. It is
            // one-shot, because CheckSqlFailure clears it.
            this.m_sqlFailure = "FAIL ON PURPOSE! ";
        }

        /// <summary>
        /// Checks the SQL failure. To be used for programmer test. It is used in ExecuteSQLNonQuery.
        /// Issues an erroneous SQL-statement. Must be used on current / next sql-statement to DBMS.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>String with possibly added failure setup.</returns>
        internal string CheckSqlFailure(string input)
        {
            if (this.m_sqlFailure != null) // used for testing of exception handling
            {
                input = this.m_sqlFailure + input;
                this.m_sqlFailure = null;
            }
            return input;
        }

        /// <summary>
        /// Method to prepare database objects creation.
        /// Method to create login if not exists and to prepare login for connecting.
        /// Checks existence of windows names in active directory, and database logins and schema,
        /// such that object creation can succeed.
        /// May throw dbException. Requires and open database.
        /// Call CheckDatabaseObjectsOwner() to check properties are consistent.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="previewOnly">if set to true, do not create.</param>
        /// <returns>Explanation of action performed</returns>
        public string PrepareDatabaseObjectsOwner(string schemaName, bool previewOnly)
        {
            return this.PrepareDatabaseObjectsOwner(null, schemaName, previewOnly);
        }

        /// <summary>
        /// Method to prepare database objects creation.
        /// Method to create login if not exists and to prepare login for connecting.
        /// Checks existance of certain information, such that object creation can succeed.
        /// May throw dbException. Requires and open database.
        /// Call CheckDatabaseObjectsOwner() to check properties are consistent.
        /// </summary>
        /// <param name="computerUser">User defined as &lt;computer name&gt;"\"&lt;username&gt;</param>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="previewOnly">if set to true, do not create.</param>
        /// <returns>Explanation of action performed</returns>
        public string PrepareDatabaseObjectsOwner(string computerUser, string schemaName, bool previewOnly)
        {
            string rhs = this.DatabaseCreator.PrepareDatabaseObjectsOwner(this.DatabaseObjectsOwner, computerUser, schemaName, previewOnly);
            return rhs;
        }

        /// <summary>
        /// Creates an instance of <see cref="DatabaseObjectsOwner"/>.
        /// </summary>
        /// <returns>Prepared database objects owner info.</returns>
        protected virtual DatabaseObjectsOwner CreateDatabaseObjectsOwner()
        {
            return new DatabaseObjectsOwner(this);
        }

        /// <summary>
        /// Removes the metadata target. It can be regenerated with <see cref="GetMetadataFromDatabase()"/>.
        /// </summary>
        public void RemoveMetadataTarget()
        {
            if (this.m_metadataTarget != null)
            {
                this.m_metadataTarget.Dispose();
                this.m_metadataTarget = null;
            }
        }

        /// <summary>
        /// The metadata target, see <see cref="MetadataTarget"/>.
        /// </summary>
        protected Metadata m_metadataTarget;

        /// <summary>
        /// Renames the database table to another name <paramref name="tableNameNew"/>.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="tableNameOld">The table name old.</param>
        /// <param name="tableNameNew">The table name new.</param>
        /// <returns>StringBuilder with generated SQL statements</returns>
        public StringBuilder RenameDatabaseTable(string schemaName, string tableNameOld, string tableNameNew)
        {
            return this.RenameDatabaseTable(null, schemaName, tableNameOld, tableNameNew);
        }

        /// <summary>
        /// Renames the database table to another name <paramref name="tableNameNew"/>.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="tableNameOld">The table name old.</param>
        /// <param name="tableNameNew">The table name new.</param>
        /// <returns>StringBuilder with generated SQL statements</returns>
        public StringBuilder RenameDatabaseTable(
            DbTransaction transaction,
            string schemaName,
            string tableNameOld,
            string tableNameNew)
        {
            StringBuilder rc = null;
            bool previewOnly = false;
            rc = this.DatabaseCreator.RenameDatabaseTable(
                transaction, 
                schemaName, 
                tableNameOld, 
                tableNameNew, 
                previewOnly);
            return rc;
        }

        /// <summary>
        /// Gets the table specifier in database so that i correctly reflects what is worked on.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>string to be used in DDL statements</returns>
        public string GetTableSpecifier(MetadataTable table)
        {
            string schemaName = table.schema;
            string tableName = table.tableName;
            return this.GetTableSpecifier(schemaName, tableName);
        }

        /// <summary>
        /// Calls provider specific getter to create a catalog(database)-, schema- and
        /// a name-qualifying token from the inputs. Used for creating correct DDL.
        /// Usage: This function creates a catalog.schema.name-specifier, e.g. for using
        /// as SQL-names, such as MyDatabase.[dbo].MyTable.
        /// </summary>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <returns>String to be used in a delimited specifier and can be used in DDL statements</returns>
        public string GetDelimitedSpecifier(string catalogName, string schemaName, string objectName)
        {
            return this.DDL.GetDelimitedSpecifier(catalogName, schemaName, objectName);
        }

        /// <summary>
        /// Gets the delimited specifier. Calls 'GetDelimitedSpecifier(null, schemaName, objectName)'.
        /// </summary>
        /// <param name="schemaName">Name of the schema, never null.</param>
        /// <param name="objectName">Name of the object, never null.</param>
        /// <returns>String to be used in a delimited specifier and can be used in DDL statements</returns>
        public string GetDelimitedSpecifier(string schemaName, string objectName)
        {
            return this.GetDelimitedSpecifier(null, schemaName, objectName);
        }

        /// <summary>
        /// Gets the specifier to a database table. An uniquelu identification for a table. Same as GetDelimitedSpecifier(schemaName, tableName). .
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>string specifying database table name.</returns>
        public string GetTableSpecifier(string schemaName, string tableName)
        {
            return this.GetDelimitedSpecifier(schemaName, tableName);
        }

        /// <summary>
        /// Gets representation of a string that can be used as a SQL- constant in e.g.
        /// a WHERE operator (DML SQL).
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>delimited constant</returns>
        public string GetDelimitedSQLConstant(string input)
        {
            string rc = this.DDL.GetDelimitedSQLConstant(input);
            return rc;
        }

        /// <summary>
        /// Gets representation of a number that can be used as a SQL- constant in e.g.
        /// a WHERE operator (DML SQL).
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns>delimited number</returns>
        public string GetDelimitedSQLConstant(long number)
        {
            // Numbers need no quoting, so the invariant of a delimited constant holds with plain
            // ToString. The current culture has no effect on a long.
            return number.ToString();
        }

        /// <summary>
        /// Drops the databasetable indicated by Metadata.Table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>StringBuilder with generated SQL statements</returns>
        public StringBuilder DropTable(MetadataTable table)
        {
            StringBuilder sb = this.DropTable(this.Connection, table);
            return sb;
        }

        /// <summary>
        /// Drops the databasetable indicated by Metadata.Table.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="table">The table.</param>
        /// <returns>StringBuilder with generated SQL statements</returns>
        public StringBuilder DropTable(DbConnection connection, MetadataTable table)
        {
            StringBuilder sb = this.DatabaseCreator.DropTable(connection, table);
            return sb;
        }

        /// <summary>
        /// Executes the SQL scalar command.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <returns>Object from first col of first row in lresultset as outcome of query.</returns>
        public object ExecuteSQLScalarCommand(string sql)
        {
            DbCommand cmd = this.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.CommandTimeout;
            cmd.CommandText = sql;
            return this.ExecuteSQLScalarCommand(cmd);
        }

        /// <summary>
        /// Executes the SQL scalar command.
        /// Object from first col of first row in lresultset as outcome of query.
        /// </summary>
        /// <param name="cmd">The command. If it has no connection, <see cref="Connection"/> is used.</param>
        /// <returns>
        /// Object from first col of first row in result set as outcome of query.
        /// </returns>
        public object ExecuteSQLScalarCommand(DbCommand cmd)
        {
            return this.ExecuteSQLScalarCommand(null, cmd);
        }

        /// <summary>
        /// Executes the SQL scalar command.
        /// Object from first col of first row in result set as outcome of query.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="cmd">The command.</param>
        /// <returns>Object from first col of first row in result set as outcome of query.</returns>
        public object ExecuteSQLScalarCommand(DbConnection connection, DbCommand cmd)
        {
            // The member transaction is always attached, overwriting any transaction already on
            // the command. Running on the admin connection while a transaction is open may
            // therefore fail, because the transaction belongs to the normal connection.
            cmd.Transaction = this.Transaction;
            // An explicit connection wins. Otherwise a connection already on the command is kept,
            // and only a bare command gets the normal connection.
            if (connection != null)
            {
                cmd.Connection = connection;
            }
            else if (cmd.Connection == null)
            {
                cmd.Connection = this.m_connection;
            }

            // An injected failure prefix is consumed by the first command that passes through
            // here, then cleared.
            cmd.CommandText = this.CheckSqlFailure(cmd.CommandText);
            try
            {
                return cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                // The wrapper adds the command details to the message and keeps the provider
                // exception as the inner exception.
                throw new Exception(Utilities.GetDbCommandInfo(cmd), e);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // This calls GetDataSource, which throws in the base class.
            return this.GetDatabaseName() + " @ " + this.GetDataSource() + " - " + base.ToString();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [debug mode].
        /// </summary>
        /// <value><c>true</c> if [debug mode]; otherwise, <c>false</c>.</value>
        public bool DebugMode
        {
            get
            {
                return this.m_debugMode;
            }
            set
            {
                this.m_debugMode = value;
            }
        }

        private bool m_debugMode;
    }
}
