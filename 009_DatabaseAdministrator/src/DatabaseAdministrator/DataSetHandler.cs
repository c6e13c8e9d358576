using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace DatabaseAdministrator {
public class DataSetHandler
{
	/// <summary>
	/// Open connections to providerSource and providerDestination and clone data there
	/// from source to destination.
	/// </summary>
	/// <param name="providerSource">Source for the data.</param>
	/// <param name="providerDestination">Where the data are sent to.</param>
	/// <param name="metadata">Information about what is to be copied.</param>
	/// <returns></returns>
	public static bool CloneData
		(DbProviderSpecifics providerSource, DbProviderSpecifics providerDestination,
		 Metadata metadata)
	{
		// Tables are copied one at a time in metadata order, and each copy goes to the destination
		// before the next read.
		foreach (MetadataTable mdt in metadata.Tables)
		{
			string schema = mdt.schema;
			string tableName = mdt.tableName;

			DatbaseObjectSpecification tableSpec = new DatbaseObjectSpecification (schema, tableName);

			// Upsert loads rows as Added, so the insert command writes every source row to the
			// destination.
			LoadOption loadOption = LoadOption.Upsert;
			DbCommandBuilder dbCb;
			
			DataTable sourceDataTable =
				DataTableHandler.ReadDataTable (providerSource, tableSpec, loadOption, out dbCb);

			DataTableHandler.DisplayDataTable
				("\n\n==== Have read this table from " + providerSource.ToString(), sourceDataTable,
				 true);

			DataTable dtDestination = sourceDataTable.Copy ();
			
			// Passing true makes the builder use source column names for parameters; the command
			// still comes from the source's builder, and UpdateDataTable applies it to the
			// destination.
			DbCommand insertCommand = (DbCommand) dbCb.GetInsertCommand (true);
			DataTableHandler.UpdateDataTable (providerDestination, dtDestination, insertCommand);

		}	// end foreach metadata.Tables

		// Always true; failures surface as exceptions.
		return true;
	}

    public static DataSet ReadDataSet(DbProviderSpecifics provider)
    {
        DatbaseObjectSpecification[] tableSpecs = null;
        return ReadDataSet(provider, tableSpecs);
    }

    public static DataSet ReadDataSet(DbProviderSpecifics provider,
                                         DatbaseObjectSpecification[] tableSpecs)
    {
        DbDataAdapter dataAdapter;
        DbCommandBuilder cmdBuilder;
        // PreserveChanges keeps pending edits in rows that are already loaded.
        LoadOption fillLoadOption = LoadOption.PreserveChanges;

        return ReadDataSet(provider, tableSpecs, null, fillLoadOption,
                                       out dataAdapter, out cmdBuilder);
    }

    public static DataSet ReadDataSet(DbProviderSpecifics provider,
        DatbaseObjectSpecification[] tableSpecs, String[] sqlSelectArray,
        LoadOption fillLoadOption, out DbDataAdapter dataAdapter,
        out DbCommandBuilder cmdBuilder)
    {
        DataSet ds = new DataSet();
        if (tableSpecs == null)
        {
            // A null spec list means every metadata table of the provider.
            tableSpecs = provider.GetListOfMetadataTables(null).ToArray();
        }

        // The construction must be made this way, else the Fill does not seem to work.
        DbCommand cmdSelectAll = provider.ProviderFactory.CreateCommand();
        cmdSelectAll.CommandTimeout = provider.CommandTimeout;
        cmdSelectAll.Connection = provider.Connection;
        cmdSelectAll.Transaction = provider.Transaction;

        dataAdapter = provider.ProviderFactory.CreateDataAdapter();
        dataAdapter.SelectCommand = cmdSelectAll;
        cmdBuilder = provider.ProviderFactory.CreateCommandBuilder();
        cmdBuilder.DataAdapter = dataAdapter;

        dataAdapter.FillLoadOption = fillLoadOption;
        // AddWithKey also loads primary keys, which the command builder needs to generate update
        // and delete commands.
        dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

        // do Select * from Table for each table, fill dataset
        for (int i = 0; i < tableSpecs.Length; i++)
        {
            DatbaseObjectSpecification tableSpec = tableSpecs[i];
            String tableName = tableSpec.name;

            String sqlSelect;
            if (sqlSelectArray == null)
            {
                String specifier = tableSpec.GetDelimitedSpecifier (provider);
                sqlSelect = DataTableHandler.GetSQLSelectAllColumns (specifier);
            }
            else
                sqlSelect = sqlSelectArray[i];
            cmdSelectAll.CommandText = sqlSelect;

            // Tables are named by the bare name without schema, so two schemas holding the same
            // table name fill one DataTable.
            dataAdapter.Fill(ds, tableName);
            DataTable dt = ds.Tables[tableName];
        }

        return ds;
    }   // end public static DataSet ReadDataSet
}   // end public class DataSetHandler
}   // end namespace DatabaseAdministrator
