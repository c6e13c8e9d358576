#region

using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;

#endregion

namespace PRITANEX.Shared.Converters {
	/// <summary>
	/// Converts between a DateSet instance and its xml serialization stored as a string.
	/// </summary>
	public class DateSetConverter : IEntityValueConverter {
		/// <summary>
		/// XmlSerializer instances are not guaranteed thread-safe, so each thread builds and keeps
		/// its own on first use.
		/// </summary>
		[ThreadStatic]private static XmlSerializer serializer;

		#region IEntityValueConverter Members

		/// <summary>
		/// Converts from the xml serialization stored in the database to a DateSet instance.
		/// Returns null when the value is not a string.
		/// </summary>
		public object ConvertFromEntity(object value) {
			if (value == null) return null;
			var val = value as string;
			if (val == null) return null;
			// DTDs are prohibited and no resolver is set, so stored text cannot pull in external
			// entities.
			using (var reader = new System.IO.StringReader(val))
			using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })) {
				// Created lazily because a ThreadStatic initializer would run only on the first
				// thread.
				if (serializer == null) serializer = new XmlSerializer(typeof(DateSet.DateSet));
				return (DateSet.DateSet)serializer.Deserialize(xmlReader);
			}
		}

		/// <summary>Converts from a DateSet instance to its xml serialization.</summary>
		public object ConvertToEntity(object value) {
			var sb = new StringBuilder();
			using (var writer = new System.IO.StringWriter(sb)) {
				if (serializer == null) serializer = new XmlSerializer(typeof(DateSet.DateSet));
				// A non-DateSet value throws InvalidCastException here; a null value is serialized
				// as an empty element.
				serializer.Serialize(writer, (DateSet.DateSet)value);
			}
			return sb.ToString();
		}

		#endregion
	}
}
