/*
 * Carries the table and column named by a database foreign-key violation, together with the
 * message and inner exception. Both names survive serialization: GetObjectData writes them under
 * the keys "table" and "column", and the protected constructor reads the same keys back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace PRITANEX.Shared.Items
{
    [Serializable()]
    public class DBForeignKeyViolationException : ApplicationException
    {
        private string table;
        private string column;

        public DBForeignKeyViolationException(string message, string table, string column, Exception innerException) : base(message, innerException)
	    {
            this.table = table;
            this.column = column;
	    }

	    /// <summary>
	    /// Runs on deserialization. The key strings here must match those written in GetObjectData.
	    /// </summary>
	    protected DBForeignKeyViolationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            table = info.GetString("table");
            column = info.GetString("column");
        }

        public string Column
        {
            get { return column; }
        }


        public string Table
        {
            get { return table; }
        }


        [SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("table", table);
            info.AddValue("column", column);

            // The base call adds the message, the inner exception and the rest of the standard
            // exception state next to the two names.
            base.GetObjectData(info,context);
        }
    }
}
