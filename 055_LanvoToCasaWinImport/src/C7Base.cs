/*
 * Runs one SQL query, loads its result into a DataSet and passes each row to a subclass through
 * Add. A subclass sets CommandText and DateSetName in its constructor. Select then fills the
 * DataSet, and Ds returns null until Select has run.
 */
using System;
using Zalnebex.LanvoTo.Component;
using System.Data.SqlClient;
using System.Data;

namespace LanvoTo.CasaWin.Import
{
    public abstract class C7Base
    {
        private string connectionString;
        protected IMaster master;
        protected SqlDataAdapter da;
        protected DataSet ds;
        private string commandText;

        public abstract void Add(DataRow row);

        protected string DateSetName
        {
            get;
            set;
        }

        protected string CommandText
        {
            get
            {
                // The whole command text is upper-cased on read, string literals included. The
                // getter throws if CommandText was never set.
                return commandText.ToUpper();
            }
            set
            {
                this.commandText = value;
            }
        }

        public C7Base(IMaster master, string connectionString)
        {
            this.connectionString = connectionString;
            this.master = master;
        }

        public virtual void Select()
        {
            using (SqlConnection con = new SqlConnection(this.connectionString))
            {
                ds = new DataSet(DateSetName);
                using (da = new SqlDataAdapter(CommandText, con))
                {
                    da.Fill(ds);
                    // Only the first result table is passed on. Rows of any further tables stay in
                    // Ds but never reach Add.
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        Add(row);
                    }
                }
            }
        }

        public DataSet Ds
        {
            get
            {
                return ds;
            }
        }
    }
}
