using System;

namespace PRITANEX.Shared.Orm {
	/// <summary>
	/// Describes the properties of a column in a entity object.
	/// </summary>
	public class ColumnDescription {
		/// <summary>
		/// Internal description constructor.
		/// </summary>
		/// <param name="attribute">Attribute to use for column information.</param>
		/// <param name="columnType">Type of the column.</param>
		internal ColumnDescription(DataColumnAttribute attribute, Type columnType) {
			// Values are copied once; later changes to the attribute instance are not seen here.
			name = attribute.Name;
			index = attribute.Index;
			// The type given in the attribute, which can differ from the property type kept in
			// type.
			originalType = attribute.Type;
			maxLength = attribute.MaxLength;
			isIdentity = attribute.IsIdentity;
			isRowVersion = attribute.IsRowVersion;
			isNullable = attribute.IsNullable;
			isForeign = attribute.IsForeign;
			foreignType = attribute.ForeignType;
			valueConverterType = attribute.ValueConverterType;
			// The type of the property, not the type given in the attribute.
			type = columnType;
		}
		private string name;
		private int index;
		private Type type;
		private long maxLength;
		private bool isIdentity;
		private bool isRowVersion;
		private bool isNullable;
		private bool isForeign;
		private Type foreignType;
		private Type valueConverterType;
		private Type originalType;

		/// <summary>
		/// Name of the column.
		/// </summary>
		public string Name {
			get {
				return name;
			}
		}
		/// <summary>
		/// Index of the column.
		/// </summary>
		/// <remarks>
		/// Specifies the order of the column.
		/// </remarks>
		public int Index {
			get {
				return index;
			}
		}
		/// <summary>
		/// .Net type of the column.
		/// </summary>
		public Type Type {
			get {
				return type;
			}
		}
		/// <summary>
		/// Maximum length of the column.
		/// </summary>
		public long MaxLength {
			get {
				return maxLength;
			}
		}
		/// <summary>
		/// Whether the column is an identity column.
		/// </summary>
		public bool IsIdentity {
			get {
				return isIdentity;
			}
		}
		/// <summary>
		/// Whether the column is a row version column.
		/// </summary>
		public bool IsRowVersion {
			get {
				return isRowVersion;
			}
		}
		/// <summary>
		/// Whether the column is nullable.
		/// </summary>
		public bool IsNullable {
			get {
				return isNullable;
			}
		}
		/// <summary>
		/// Whether the column (or table it belongs to) is a referencing table.
		/// </summary>
		/// <remarks>
		/// If true, the type of the column property will be <see cref="ForeignType">ForeignType.</see>
		/// </remarks>
		public bool IsForeign {
			// Tells the caller to read ForeignType rather than Type for the referenced entity.
			get {
				return isForeign;
			}
		}
		/// <summary>
		/// The foreign type of the column.
		/// </summary>
		public Type ForeignType {
			get {
				return foreignType;
			}
		}
		/// <summary>
		/// Converter type from the attribute; null when the column has none.
		/// </summary>
		public Type ValueConverterType {
			get {
				return valueConverterType;
			}
		}
		/// <summary>
		/// Holds the Type argument of the attribute rather than the property type.
		/// </summary>
		public Type OriginalType {
			get {
				return originalType;
			}
		}
	}
}
