/*
 * Wraps XmlSerializer to write objects to strings or files and read them back. The root element
 * can optionally be renamed and placed in a fixed namespace through GetRootOverride, and a new
 * serializer is built on every call. XmlRoundtrip serializes and deserializes in memory, and
 * ToStringWithDefault is a null-safe ToString.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System.Xml.Serialization;
	using System.IO;

    public static class SerializationExtensions
    {
        /// <summary>
        /// Overrides only the root of T. Example: rootName "Contract" writes the root as Contract
        /// in that namespace, and reading needs the same name.
        /// </summary>
        private static XmlAttributeOverrides GetRootOverride<T>(string rootName)
        {
            var overRideParams = new XmlAttributeOverrides();
            var attribs = new XmlAttributes();
            const string nameSpace = "http://www.vendor.example/2008/webTime";
            attribs.XmlRoot = new XmlRootAttribute(rootName) { Namespace = nameSpace };
            overRideParams.Add(typeof(T), attribs);
            return overRideParams;
        }

		public static string ToXml<T>(this T item)
		{
			var serializer = new XmlSerializer(typeof(T));
	        var writer = new StringWriter();
			serializer.Serialize(writer, item);
	        // StringWriter reports UTF-16, so the returned text declares encoding utf-16.
	        return writer.GetStringBuilder().ToString();
		}
		
		public static string ToXmlWithRootName<T>(this T item, string rootName)
		{
            var overRideParams = GetRootOverride<T>(rootName);
		
			var serializer = new XmlSerializer(typeof(T), overRideParams);
	        var writer = new StringWriter();
			serializer.Serialize(writer, item);
	        return writer.GetStringBuilder().ToString();
		}
		
		public static void ToXml<T>(this T item, string path)
		{
		    var serializer = new XmlSerializer(typeof(T));
			// File.CreateText overwrites an existing file and writes UTF-8.
			using (TextWriter streamer = File.CreateText(path))
			{
				serializer.Serialize(streamer, item);
			}
		}

		public static void ToXml<T>(this T item, string path, string rootName)
		{
            var overRideParams = GetRootOverride<T>(rootName);

			var serializer = new XmlSerializer(typeof(T), overRideParams);
			using (TextWriter streamer = File.CreateText(path))
			{
				serializer.Serialize(streamer, item);
			}
		}
		
		/// <summary>
		/// Not an extension method. rootName must match the file's root element, or XmlSerializer
		/// throws InvalidOperationException.
		/// </summary>
		public static T FromXml<T>(string path, string rootName)
		{
            var overRideParams = GetRootOverride<T>(rootName);

			var serializer = new XmlSerializer(typeof(T), overRideParams);
			using (TextReader streamer = new StreamReader(path))
			{
				return (T) serializer.Deserialize(streamer);
			}
		}
		
		public static string ToStringWithDefault(this object @object, string @default)
		{
			if (@object == null)
			{
				return @default;
			}
			return @object.ToString();
		}

		/// <summary>
		/// Serializes an object and deserializes it,
		/// for tests and debugging.
		/// </summary>
		public static T XmlRoundtrip<T>(this T item)
		{
			// Passing null for both uses the plain serializer and skips debug output.
			return XmlRoundtrip(item, null, null);
		}
		
		/// <summary>
		/// Serializes an object and deserializes it,
		/// for tests and debugging.
		/// </summary>
		public static T XmlRoundtrip<T>(this T item, string rootName, TextWriter debugOutput)
		{
			XmlSerializer serializer = null;
			if (rootName != null)
			{
                var overRideParams = GetRootOverride<T>(rootName);

				serializer = new XmlSerializer(typeof(T), overRideParams);
			}
			else
			{
				serializer = new XmlSerializer(typeof(T));
			}
	        var writer = new StringWriter();
			serializer.Serialize(writer, item);
			if (debugOutput != null)
			{
				debugOutput.WriteLine(writer.GetStringBuilder().ToString());
			}
			// Returns a new object rebuilt from the text, so only the public read/write members
			// that XmlSerializer handles carry over.
			return (T) serializer.Deserialize(new StringReader(writer.GetStringBuilder().ToString()));
		}
    }
}
