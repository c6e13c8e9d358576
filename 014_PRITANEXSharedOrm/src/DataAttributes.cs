using System;

namespace PRITANEX.Shared.Orm {
	/// <summary>
	/// Used to specify another class is containing classes representation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class DataTableAttribute : Attribute {
		/// <summary>
		/// Defaul constructor.
		/// </summary>
		/// <param name="name">Name of the table.</param>
		public DataTableAttribute(string name) {
			this.name = name;
		}
		private string name;
		/// <summary>
		/// Name of the table.
		/// </summary>
		public string Name {
			get { return name; }
		}
	}
	/// <summary>
	/// Used to specify a property corresponds to a column in an entity class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class DataColumnAttribute : Attribute {
		/// <summary>
		/// Index is the slot in the entity's data array, and the array grows to the largest index
		/// plus one.
		/// </summary>
		public DataColumnAttribute(string name, int index, Type data_type) {
			this.name = name;
			this.index = index;
			this.type = data_type;
		}
		string name;
		int index;
		bool isIdentity;
		bool isNullable;
		bool isRowVersion;
		long maxLength;
		bool isForeign;
		Type foreignType;
		Type valueConverterType;
		Type type;
		public string Name {
			get {
				return name;
			}
		}
		public int Index {
			get {
				return index;
			}
		}
		public Type Type {
			get {
				return type;
			}
		}
		/// <summary>
		/// Exactly one column per table should set this; TableDescription needs one and keeps the
		/// last found.
		/// </summary>
		public bool IsIdentity {
			get {
				return isIdentity;
			}
			set {
				isIdentity = value;
			}
		}
		/// <summary>
		/// Required once per table too; its value guards updates and deletes.
		/// </summary>
		public bool IsRowVersion {
			get {
				return isRowVersion;
			}
			set {
				isRowVersion = value;
			}
		}
		public bool IsNullable {
			get {
				return isNullable;
			}
			set {
				isNullable = value;
			}
		}
		/// <summary>
		/// Left at 0 unless set in the attribute usage.
		/// </summary>
		public long MaxLength {
			get {
				return maxLength;
			}
			set {
				maxLength = value;
			}
		}
		public bool IsForeign {
			get {
				return isForeign;
			}
			set {
				isForeign = value;
			}
		}
		/// <summary>
		/// Only meaningful when IsForeign is set.
		/// </summary>
		public Type ForeignType {
			get {
				return foreignType;
			}
			set {
				foreignType = value;
			}
		}
		public Type ValueConverterType {
			get {
				return valueConverterType;
			}
			set {
				valueConverterType = value;
			}
		}
	}
}
