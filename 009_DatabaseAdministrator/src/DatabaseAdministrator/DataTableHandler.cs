/*
 * Static helpers that read one table through DataSetHandler.ReadDataSet, write a DataTable's
 * changes back through a data adapter, and send a table's columns and rows to Trace. The read
 * overloads narrow down to the five-argument ReadDataTable and return the adapter and command
 * builder it created. A caller can later pass that adapter to UpdateDataTable for the same table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Reads one database table into a DataTable, writes DataTable changes back and traces table contents.
    /// </summary>
    public class DataTableHandler
    {
        public static string GetSQLSelectAllColumns(string tableSpecifier)
        {
            // The specifier is inserted exactly as given, so callers pass an already delimited
            // name such as the one from GetDelimitedSpecifier.
            return "SELECT * FROM " + tableSpecifier;
        }

        public static DataTable ReadDataTable(DbProviderSpecifics provider, DatbaseObjectSpecification tableSpec,
            LoadOption loadOption, out DbCommandBuilder cmdBuilder)
        {
            DbDataAdapter dataAdapter;
            // The adapter is discarded, and only the command builder reaches the caller.
            return ReadDataTable(provider, tableSpec, loadOption, out dataAdapter, out cmdBuilder);
        }

        public static DataTable ReadDataTable(DbProviderSpecifics provider, DatbaseObjectSpecification tableSpec,
            LoadOption loadOption, out DbDataAdapter dataAdapter, out DbCommandBuilder cmdBuilder)
        {
            DataSet ds = DataSetHandler.ReadDataSet(provider, new DatbaseObjectSpecification[] { tableSpec }, null,
                loadOption, out dataAdapter, out cmdBuilder);
            // The table is looked up by its bare name, without catalog or schema. The result is
            // null if the DataSet holds no table with that name.
            return ds.Tables[tableSpec.name];
        }

        /// <summary>
        /// Reads the table at tableIndex of the provider's target metadata.
        /// </summary>
        public static DataTable ReadDataTable(DbProviderSpecifics provider, int tableIndex,
            out DbDataAdapter dataAdapter, out DbCommandBuilder cmdBuilder)
        {
            // tableIndex is an index into MetadataTarget.Tables. PreserveChanges keeps the current
            // values of rows already changed in memory when the table is loaded.
            MetadataTable table = provider.MetadataTarget.Tables[tableIndex];
            return ReadDataTable(provider, table.TableSpecification, LoadOption.PreserveChanges, out dataAdapter, out cmdBuilder);
        }

        /// <summary>
        /// Runs insertCommand on the destination's connection and transaction for each added row.
        /// </summary>
        public static int UpdateDataTable(DbProviderSpecifics provider, DataTable dt, DbCommand insertCommand)
        {
            // The insert command joins the provider's connection and transaction, and it uses the
            // provider's timeout.
            insertCommand.Connection = provider.Connection;
            insertCommand.Transaction = provider.Transaction;
            insertCommand.CommandTimeout = provider.CommandTimeout;
            DbDataAdapter dataAdapter = provider.ProviderFactory.CreateDataAdapter();
            // Only InsertCommand is set, so dt is expected to hold only Added rows. Update throws
            // if it meets a modified or deleted row that needs another command.
            dataAdapter.InsertCommand = insertCommand;
            return dataAdapter.Update(dt);
        }

        public static int UpdateDataTable(DbDataAdapter dataAdapter, DataTable dt)
        {
            return dataAdapter.Update(dt);
        }

        public static void DisplayDataTable(string title, DataTable dt)
        {
            DisplayDataTable(title, dt, false);
        }

        public static void DisplayDataTable(string title, DataTable dt, bool showRows)
        {
            StringBuilder sb = new StringBuilder(title);
            // The header reads, for example, "Read Users (12 rows)", followed by a line of
            // tab-separated column names. The row count includes deleted rows.
            sb.Append(" ").Append(dt.TableName).Append(" (").Append(dt.Rows.Count).Append(" rows)");
            sb.Append(Environment.NewLine);
            foreach (DataColumn dc in dt.Columns)
            {
                sb.Append(dc.ColumnName).Append("\t");
            }
            if (showRows)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sb.Append(Environment.NewLine);
                    // A deleted row leaves only an empty line, because reading its ItemArray would
                    // throw.
                    if (dr.RowState == DataRowState.Deleted) continue;
                    foreach (object value in dr.ItemArray)
                    {
                        sb.Append(value).Append("\t");
                    }
                }
            }
            Trace.WriteLine(sb.ToString());
        }
    }
}
