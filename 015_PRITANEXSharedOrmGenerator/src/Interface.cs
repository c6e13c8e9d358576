/*
 * XML-serializable pairing of an interface name with a table name, both read and written as
 * element attributes.
 */
using System.Xml.Serialization;

namespace PRITANEX.Shared.Orm.Generator
{
	public class Interface
	{
		public Interface()
		{
		}

		string interfaceName;
		string tableName;

		[XmlAttribute]
		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		[XmlAttribute()]
		public string InterfaceName
		{
			get { return interfaceName; }
			set { interfaceName = value; }
		}
	}
}
