/*
 * Exception that records which table and column a failing entity value belongs to, keeps both
 * across serialization and appends them to its message.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Orm {
	[Serializable]
	public class EntityValueException : DataContextException {
		private string table;
		private string column;

		public EntityValueException(string message, string table, string column, Exception innerException) : base(message, innerException) {
			this.table = table;
			this.column = column;
		}
		/// <summary>
		/// Reads the same "table" and "column" keys that GetObjectData writes, so renaming a key on
		/// one side alone breaks deserialization.
		/// </summary>
		public EntityValueException(SerializationInfo info, StreamingContext context) : base(info, context) {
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
				// Example: base message "Bad value." with table users and column name gives "Bad
				// value. Table: users, Column: name".
				return base.Message + String.Format(" Table: {0}, Column: {1}", table, column);
			}
		}
	}
}
