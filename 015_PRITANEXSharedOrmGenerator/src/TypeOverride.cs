using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PRITANEX.Shared.Orm.Generator
{
	/// <summary>
	/// Gives one column (TableName, ColumnName) the property type TypeName, read and written
	/// through ConverterType when one is named.
	/// </summary>
	[XmlInclude(typeof(EnumTypeOverride))]
	public class TypeOverride
	{
		[XmlAttribute] public string TableName { get; set; }
		[XmlAttribute] public string ColumnName { get; set; }
		[XmlAttribute] public string TypeName { get; set; }
		[XmlAttribute] public string ConverterType { get; set; }
	}

	/// <summary>
	/// Root of the typedata file (TS_Types.xml): the column type overrides and the interfaces the
	/// entities carry.
	/// </summary>
	public class TypeData
	{
		[XmlArrayItem("TypeOverride", typeof(TypeOverride))]
		[XmlArrayItem("EnumTypeOverride", typeof(EnumTypeOverride))]
		public List<TypeOverride> TypeOverrides = new List<TypeOverride>();

		public List<Interface> Interfaces = new List<Interface>();

		public static TypeData Load(string fileName)
		{
			using (Stream s = File.OpenRead(fileName))
				return (TypeData)new XmlSerializer(typeof(TypeData)).Deserialize(s);
		}
	}
}
