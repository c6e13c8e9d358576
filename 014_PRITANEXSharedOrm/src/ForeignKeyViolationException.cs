/*
 * Exception for a foreign key violation that names the table and column involved, carries both
 * through serialization and adds them to the message.
 */
using System;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Orm {
	[Serializable]
	public class ForeignKeyViolationException : DataContextException {
		private string table;
		private string column;
		public ForeignKeyViolationException(string message, string table, string column, Exception innerException) : base(message, innerException) {
			this.table = table;
			this.column = column;
		}
		/// <summary>
		/// Restores table and column from the keys GetObjectData stores; both sides must keep the
		/// same key names.
		/// </summary>
		public ForeignKeyViolationException(SerializationInfo info, StreamingContext context) : base(info, context) {
			table = info.GetString("table");
			column = info.GetString("column");
		}
		public string Column {
			get {
				return column;
			}
		}
		public string Table {
			get {
				return table;
			}
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("table", table);
			info.AddValue("column", column);
			base.GetObjectData(info, context);
		}
		public override string Message {
			get {
				// Example: base message "Insert failed." with table orders and column customer
				// gives "Insert failed. Table: orders, Column: customer".
				return base.Message + String.Format(" Table: {0}, Column: {1}", table, column);
			}
		}	
	}
}
