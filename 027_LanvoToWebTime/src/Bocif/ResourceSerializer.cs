/*
 * Turns Bocif resource objects into XML and back, optionally through gzip or deflate compression,
 * using serializers from a static factory shared by every instance. The static constructor loads
 * the embedded webTime.xsd, compiles it, wraps its name table read-only and starts with a
 * ReflectingResourceSerializer built from the schema. PrecompileSerializers can later swap that
 * factory for one taken from a serializer assembly generated in memory. Reading can validate
 * against the same schema, and every reader shares the read-only name table.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Reflection;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Web.Services.Protocols;
using System.IO.Compression; 

namespace LanvoTo.WebTime.Bocif
{
	public class ResourceSerializer
	{
		public static readonly string RootNamespace = "http://www.lanvoto.se/2008/webTime";
		/// <summary>
		/// Taken from the assembly that declares Organization.
		/// </summary>
		public static readonly string ResourceVersion = typeof(Organization).Assembly.GetName().Version.ToString();

		/// <summary>
		/// Guards the swap of serializerFactory inside PrecompileSerializers.
		/// </summary>
		static object initializationLock = new object();
		/// <summary>
		/// Read by every GetSerializer call; replaced once PrecompileSerializers has run.
		/// </summary>
		private static XmlSerializerImplementation serializerFactory;
		private static XmlSchemaSet schema;
		private static ReadOnlyNameTable nameTable;

		/// <summary>
		/// Acts only while the factory is still the reflecting one, so after one successful run
		/// later calls do nothing.
		/// </summary>
		public static void PrecompileSerializers()
		{
			if(serializerFactory is ReflectingResourceSerializer)
			{
				lock(initializationLock)
				{
					XmlReflectionImporter importer = new XmlReflectionImporter();
					List<XmlMapping> mappings = new List<XmlMapping>();
					List<Type> serializableTypes = new List<Type>();
					// Types and mappings are added in the same order because GenerateSerializer
					// pairs them by position; each root element takes the dictionary's name in
					// RootNamespace.
					foreach(KeyValuePair<Type, string> pair in ((ReflectingResourceSerializer)serializerFactory).SerializableTypes)
					{
						serializableTypes.Add(pair.Key);
						mappings.Add(importer.ImportTypeMapping(pair.Key, new XmlRootAttribute() { ElementName = pair.Value, Namespace = RootNamespace }));
					}

					CompilerParameters parameters = new CompilerParameters();
					parameters.TempFiles = new TempFileCollection();
					parameters.IncludeDebugInformation = false;
					parameters.GenerateInMemory = true;
					// A name of its own: under Mono, Assembly.Load finds an in-memory "LanvoTo.Bocif.XmlSerializers" and every
					// later new XmlSerializer(type) of these types (employee details, terminal parameters) then fails to write.
					parameters.OutputAssembly = Path.Combine(Path.GetTempPath(), "LanvoTo.Bocif.ResourceSerializers.dll");
					Assembly serializer = XmlSerializer.GenerateSerializer(serializableTypes.ToArray(), mappings.ToArray(), parameters);
					// The generated XmlSerializerContract becomes the new factory, so later
					// GetSerializer calls use the compiled serializers.
					serializerFactory = (XmlSerializerImplementation)Activator.CreateInstance(serializer.GetType("Microsoft.Xml.Serialization.GeneratedAssembly.XmlSerializerContract"));
				}
			}
		}

		/// <summary>
		/// Any exception here, such as an unreadable schema resource, surfaces as a
		/// TypeInitializationException on first use of the class.
		/// </summary>
		static ResourceSerializer() 
		{ 
			Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LanvoTo.Bocif.Schemas.webTime.xsd"); 
			schema = new XmlSchemaSet(); 
			schema.Add(XmlSchema.Read(schemaStream , null)); 
			// Compiled so the set can serve as the validation schemas in Deserialize.
			schema.Compile();
			nameTable = new ReadOnlyNameTable(schema.NameTable);
			serializerFactory = new ReflectingResourceSerializer(schema);
		} 

		/// <summary>
		/// A null from the factory means the type is unknown to it and becomes an ArgumentException
		/// naming the type.
		/// </summary>
		private static XmlSerializer GetSerializer(Type type)
		{ 
			XmlSerializer serializer = serializerFactory.GetSerializer(type);
			if(serializer == null)
			{
				throw new ArgumentException(string.Format("Serializer not found for type {0}.", type.FullName));
			}

			return serializer;
		}

		public string Serialize<T>(T obj)
		{
			Encoding encoding = Encoding.Unicode;
			MemoryStream buf = new MemoryStream();
			this.Serialize<T>(obj, buf, encoding, null);

			// ToArray still works after the writer has closed the MemoryStream, and decoding uses
			// the same encoding that wrote it.
			return encoding.GetString(buf.ToArray());
		}

		public void Serialize<T>(T obj, Stream output, Encoding encoding, string contentEncoding)
		{
			Serialize(typeof(T), obj, output, encoding, contentEncoding);
		}

		/// <summary>
		/// Accepts "gzip", "deflate", "identity", null or empty; any other value throws before
		/// anything is written.
		/// </summary>
		public void Serialize(Type type, object obj, Stream output, Encoding encoding, string contentEncoding)
		{
			if(contentEncoding == "gzip") 
			{
				output = new GZipStream(output, CompressionMode.Compress, false); 
			} 
			else if(contentEncoding == "deflate") 
			{ 
				output = new DeflateStream(output, CompressionMode.Compress, false); 
			} 
			else if((contentEncoding != "identity") && !string.IsNullOrEmpty(contentEncoding)) 
			{ 
				throw new ArgumentException("Invalid content encoding.", "contentEncoding"); 
			} 

			XmlWriterSettings settings = new XmlWriterSettings();
			// Disposing the writer closes the compression stream, which writes its trailer, and
			// that in turn closes the caller's stream.
			settings.CloseOutput = true;
			settings.Encoding = encoding;

			using(XmlWriter writer = XmlWriter.Create(output, settings))
			{
				GetSerializer(type).Serialize(writer, obj);
			}
		}

		public T Deserialize<T>(string xml)
		{
			Encoding encoding = Encoding.Unicode;
			// Strings are read without compression or validation.
			MemoryStream buf = new MemoryStream(encoding.GetBytes(xml));

			return (T)this.Deserialize(typeof(T), buf, null, false);
		}

		public T Deserialize<T>(Stream input, string contentEncoding, bool validate)
		{
			return (T)this.Deserialize(typeof(T), input, contentEncoding, validate);
		}

		public object Deserialize(Type type, Stream input, string contentEncoding, bool validate)
		{
			if(contentEncoding == "gzip") 
			{
				input = new GZipStream(input, CompressionMode.Decompress, false); 
			} 
			else if(contentEncoding == "deflate") 
			{ 
				input = new DeflateStream(input, CompressionMode.Decompress, false); 
			} 
			else if((contentEncoding != "identity") && !string.IsNullOrEmpty(contentEncoding)) 
			{ 
				throw new ArgumentException("Invalid content encoding", "contentEncoding"); 
			} 

			XmlReaderSettings settings = new XmlReaderSettings();
			// Disposing the reader closes the decompression stream and with it the caller's
			// stream.
			settings.CloseInput = true;
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			settings.XmlResolver = null;
			settings.NameTable = nameTable;
			if(validate)
			{
				settings.Schemas = schema;
				// Without a validation handler, schema errors surface as exceptions from
				// Deserialize.
				settings.ValidationType = ValidationType.Schema;
			}

			// The settings bring schema validation, the cleared resolver and the read-only name
			// table to this reader.
			using(XmlReader reader = XmlReader.Create(input, settings))
			{
				return GetSerializer(type).Deserialize(reader);
			}
		}
	} 
}

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Lookups go to the wrapped table. Add returns the name already present there, or else the
	/// name itself without storing it, so the shared table never grows.
	/// </summary>
	public class ReadOnlyNameTable : XmlNameTable
	{
		private XmlNameTable baseTable;
		public ReadOnlyNameTable(XmlNameTable baseTable)
		{
			this.baseTable = baseTable;
		}

		public override string Add(string array)
		{
			// A name already present comes back as the table's own instance, so reference
			// comparison with schema names works; an unknown name comes back unstored, a new
			// instance each time.
			return baseTable.Get(array) ?? array;
		}

		public override string Add(char[] array, int offset, int length)
		{
			return baseTable.Get(array, offset, length) ?? new string(array, offset, length);
		}

		public override string Get(string array)
		{
			return baseTable.Get(array);
		}

		public override string Get(char[] array, int offset, int length)
		{
			return baseTable.Get(array, offset, length);
		}
	} 
}
