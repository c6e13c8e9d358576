/*
 * Exception for a unique value violation that names the table and the violated constraint, carries
 * both through serialization and appends them to the message text.
 */
using System;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Orm {
	[Serializable]
	public class UniqueValueViolationException : DataContextException {
		private string table;
		private string constraint;

		public UniqueValueViolationException(string message, string table, string constraint, Exception innerException) : base(message, innerException) {
			this.table = table;
			this.constraint = constraint;
		}
		/// <summary>
		/// Reads the "table" and "constraint" keys written by GetObjectData; renaming either key on
		/// only one side breaks deserialization.
		/// </summary>
		public UniqueValueViolationException(SerializationInfo info, StreamingContext context) : base(info, context) {
			table = info.GetString("table");
			constraint = info.GetString("constraint");
		}
		public string Table {
			get {
				return table;
			}
		}
		public string Constraint {
			get {
				return constraint;
			}
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("table", table);
			info.AddValue("constraint", constraint);
			base.GetObjectData(info, context);
		}
		public override string Message {
			get {
				// Example: base message "Duplicate." with table users and constraint uq_email
				// gives "Duplicate. Table: users, Constraint: uq_email".
				return base.Message + String.Format(" Table: {0}, Constraint: {1}", table, constraint);
			}
		}
	}
}
