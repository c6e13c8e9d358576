using System;
using System.Collections.Generic;
using System.Reflection;

namespace PRITANEX.Shared.Orm {
	/// <summary>
	/// Describes the data structure of an entity object.
	/// </summary>
	public class TableDescription {

		/// <summary>
		/// Gets a table description from a cache, creating it if needed.
		/// </summary>
		/// <param name="type">Type to get a description for.</param>
		/// <returns>Description for the type.</returns>
		/// <exception cref="InvalidOperationException">The specified type does not have the correct attributes set.</exception>
		public static TableDescription Get(Type type) {
			// The cache is a plain Dictionary, so all access to it is done under a lock.
			TableDescription desc = null;
			lock (descriptions) {
				if (!descriptions.TryGetValue(type, out desc)) { 
					desc = CreateTableDescription(type);
					descriptions.Add(type, desc);
				}
			}
			return desc;
		}
		/// <summary>
		/// Create new table description from a type.
		/// </summary>
		/// <param name="type">Type to create a description for.</param>
		/// <returns>New description for the type.</returns>
		private static TableDescription CreateTableDescription(Type type) {
			// get the table information
			DataTableAttribute tableAttr = (DataTableAttribute)Attribute.GetCustomAttribute(type, typeof(DataTableAttribute));
			// A type without DataTable is rejected before any property is inspected.
			if (tableAttr == null) throw new InvalidOperationException("Type must have DataTable attribute set.");

			// keep track of the largest column index specified
			int max = 0;
			// keep track of the key column index and version column index
			int? key = null;
			int? version = null;
			// keep track of the column types
			List<DataColumnAttribute> attrs = new List<DataColumnAttribute>();
			// attrs and types run in parallel: entry i of each belongs to the same property.
			List<Type> types = new List<Type>();

			// go through the properties of the type
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				// only check columns with a DataColumnAttribute
				DataColumnAttribute colAttr = (DataColumnAttribute)Attribute.GetCustomAttribute(p, typeof(DataColumnAttribute));
				if (colAttr != null) {
					attrs.Add(colAttr);
					types.Add(p.PropertyType);
					// Array size follows the largest index, not the column count; indexes 0, 1 and
					// 4 give five slots, and 2 and 3 stay null.
					max = Math.Max(max, colAttr.Index);
					// When several columns claim identity or row version, the last property
					// enumerated wins.
					if (colAttr.IsIdentity) key = colAttr.Index;
					if (colAttr.IsRowVersion) version = colAttr.Index;
				}
			}

			// Both an identity and a row-version column are required, since updates and deletes
			// match on them.
			if (!key.HasValue) throw new InvalidOperationException(String.Format("Type {0} does not have an identity column.", type.Name));
			if (!version.HasValue) throw new InvalidOperationException(String.Format("Type {0} does not have a version column.", type.Name));

			// create the new column description list using the largest column index
			ColumnDescription[] columns = new ColumnDescription[max+1];
			for (int i=0; i<attrs.Count; i++) {
				// Two properties with the same index leave only the later one in the array.
				columns[attrs[i].Index] = new ColumnDescription(attrs[i], types[i]);
			}

			// create the new table description
			return new TableDescription(tableAttr.Name, key.Value, version.Value, columns);
		}
		/// <summary>
		/// Create a new table description.
		/// </summary>
		public TableDescription(string name, int keyIndex, int versionIndex, ColumnDescription[] columns) {
			this.name = name;
			// keyIndex and versionIndex must point at non-null slots, or Key and Version will be
			// null.
			key = columns[keyIndex];
			version = columns[versionIndex];
			this.columns = columns;
		}
		private string name;
		private ColumnDescription key;
		private ColumnDescription version;
		private ColumnDescription[] columns;
		private static Dictionary<Type, TableDescription> descriptions = new Dictionary<Type, TableDescription>();

		/// <summary>
		/// Name of the table.
		/// </summary>
		public string Name {
			get {
				return name;
			}
		}
		/// <summary>
		/// Key (identity) column.
		/// </summary>
		public ColumnDescription Key {
			get {
				return key;
			}
		}
		/// <summary>
		/// Version (row version) column.
		/// </summary>
		public ColumnDescription Version {
			get {
				return version;
			}
		}
		/// <summary>
		/// Array of columns.
		/// </summary>
		public ColumnDescription[] Columns {
			get {
				return columns;
			}
		}
	}
}
