/*
 * Turns a string-to-string dictionary into an XML string and back. Each entry is copied into a
 * mutable key/value object so that XmlSerializer can write and read a list of them. Null input, or
 * input of the wrong type, gives null in both directions.
 */
#region

using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using PRITANEX.Shared.Orm;

#endregion

namespace PRITANEX.Shared.Converters {
	/// <summary>Converts between a Dictionary&lt;string, string&gt; instance and its xml serialization.</summary>
	public class DictionaryConverter : IEntityValueConverter {
		#region IEntityValueConverter Members

		/// <summary>Converts from the xml serialization to a Dictionary&lt;string, string&gt; instance. </summary>
		public object ConvertFromEntity(object value) {
			if (value == null) return null;
			var xml = value as string;
			if (xml == null) return null;
			List<KeyValuePair> list;
			using (var reader = new System.IO.StringReader(xml))
			using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })) {
				var serializer = new XmlSerializer(typeof (List<KeyValuePair>));
				list = (List<KeyValuePair>)serializer.Deserialize(xmlReader);
			}
			{
				var ret = new Dictionary<string, string>();
				// The indexer is used instead of Add, so a repeated key in the XML does not throw:
				// if "a" appears twice, the later value wins.
				foreach (var item in list) ret[item.Key] = item.Value;
				return ret;
			}
		}

		/// <summary>Converts from a Dictionary&lt;string, string&gt; instance to its xml serialization.</summary>
		public object ConvertToEntity(object value) {
			var dictionary = value as Dictionary<string, string>;
			if (dictionary == null) return null;
			var result = new List<KeyValuePair>(dictionary.Count);
			foreach (var item in dictionary) result.Add(new KeyValuePair(item.Key, item.Value));
			var sb = new StringBuilder();
			using (var writer = new System.IO.StringWriter(sb)) {
				var serializer = new XmlSerializer(typeof (List<KeyValuePair>));
				serializer.Serialize(writer, result);
			}
			return sb.ToString();
		}

		#endregion

		/// <summary>Used instead of KeyValuePair which is immutable.</summary>
		public class KeyValuePair {
			private string key;
			private string value;

			/// <summary>
			/// XmlSerializer needs this parameterless constructor to create entries during
			/// deserialization.
			/// </summary>
			public KeyValuePair() {}

			public KeyValuePair(string key, string value) {
				this.key = key;
				this.value = value;
			}

			/// <summary>
			/// The public read/write properties are what XmlSerializer writes out and then fills
			/// back in.
			/// </summary>
			public string Key { get { return key; } set { key = value; } }

			public string Value { get { return value; } set { this.value = value; } }
		}
	}
}
