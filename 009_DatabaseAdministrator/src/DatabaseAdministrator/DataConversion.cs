/*
 * Base class for one database conversion step that runs in passes. Convert sends each
 * WorkList.WorkPass value to a per-pass hook, and every hook returns true by default, so a
 * subclass overrides only the passes it needs. ModifyDataTable(provider, tableIndex) reads a
 * table, passes it to the DataTable overload, and then writes it back. The one-argument Modify
 * overloads forward null to their two-argument forms, which do nothing by default.
 * MyTableConversion builds an output table from a metadata schema and fills it with one
 * MyRowConversion call per input row.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DatabaseAdministrator {
    [Serializable]
    public abstract class DataConversion : IDataConversion
    {
        public DataConversion()
        {
        }

        public virtual String Description
        {
            get { return null; }
        }

        public virtual bool Convert(DbProviderSpecifics provider, WorkList.WorkPass workPass)
        {
            bool rc;
            // Undefined or any unlisted pass throws NotSupportedException instead of returning
            // false.
            switch (workPass)
            {
            case WorkList.WorkPass.First:
                rc = ConvertFirstPass(provider);
                break;
            case WorkList.WorkPass.Second:
                rc = ConvertSecondPass(provider);
                break;
            case WorkList.WorkPass.Third:
                rc = ConvertThirdPass(provider);
                break;
            default:
                throw new System.NotSupportedException("Workpass not supported: " + workPass);
            }
            return rc;
        }

        #region -- Convert --
        /// <summary>
        /// Each pass hook returns true when it has nothing to do, so an unused pass reports
        /// success.
        /// </summary>
        public virtual bool ConvertFirstPass(DbProviderSpecifics provider)
        {
            return true;
        }

        public virtual bool ConvertSecondPass(DbProviderSpecifics provider)
        {
            return true;
        }

        public virtual bool ConvertThirdPass(DbProviderSpecifics provider)
        {
            return true;
        }

		protected void DebugWriteLineNoAction (WorkList.WorkPass wp)
		{
			ToString();
		}
        #endregion

        #region -- ModifyDataTable/CTor etc. --
        // ModifyDataTable-metoder används normalt bara om båda tabellerna har samma
        // MetadataTable-format. Annars krävs istället MyTableConversion etc.
        protected virtual void ModifyDataTable(DbProviderSpecifics provider, int tableIndex)
        {
             
            DbCommandBuilder cmdBuilder;
            DbDataAdapter dataAdapter;
            
            // The adapter returned here is reused by UpdateDataTable, so the order must stay read,
            // modify, then update for the changes to be written back.
            DataTable dt = DataTableHandler.ReadDataTable (provider,
                tableIndex, out dataAdapter, out cmdBuilder);
            ModifyDataTable (dt);
            DataTableHandler.UpdateDataTable (dataAdapter, dt);
        }

        /// <summary>
        /// Subclasses override the two-argument overloads, because these overloads only forward
        /// null as the extra object.
        /// </summary>
        protected virtual void ModifyDataSet(DataSet ds)
        {
            ModifyDataSet (ds, null);
        }

        protected virtual void ModifyDataSet(DataSet ds, Object obj)
        {
            // nothing to do, subclass should implement...    
        }

        protected virtual void ModifyDataTable(DataTable dt)
        {
            ModifyDataTable (dt, null);
        }

        protected virtual void ModifyDataTable(DataTable dt, Object obj)
        {
            // nothing to do, subclass should implement...    
        }

        protected virtual void ModifyDataRow(DataRow dr)
        {
            ModifyDataRow (dr, null);
        }

        protected virtual void ModifyDataRow(DataRow dr, Object obj)
        {
            // nothing to do, subclass should implement...    
        }
        #endregion

        protected virtual void MyTableConversion(DataTable dtInput, MetadataTable tableOutput, out DataTable dtOutput)
        {
            // dtOutput gets its columns from the output metadata, not from dtInput, so the two
            // layouts may differ; an empty dtInput yields an empty table with that schema.
            dtOutput = tableOutput.GetSchema();

            DataTableHandler.DisplayDataTable("MyTableConversion input: ", dtInput);

            foreach (DataRow drInput in dtInput.Rows)
            {
                DataRow drOutput = dtOutput.NewRow();
                // The row is filled before Rows.Add, so constraints on the output table are
                // checked against the converted values.
                MyRowConversion(drInput, drOutput);
                dtOutput.Rows.Add(drOutput);
            }

            DataTableHandler.DisplayDataTable("MyTableConversion output: ", dtOutput);
        }

        protected virtual void MyRowConversion(DataRow drInput, DataRow drOutput)
        {
            // Default row assignment uses original column names
            foreach (DataColumn dc in drInput.Table.Columns)
            {
                String columnName = dc.ColumnName;
                // Every input column name must exist in the output schema, or the DataRow indexer
                // throws; output-only columns keep their defaults.
                drOutput[columnName] = drInput[dc];
            }
        }
    }
}
