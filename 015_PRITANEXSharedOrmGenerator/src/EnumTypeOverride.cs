/*
 * XML-serializable enum override: a TypeOverride whose Values list holds enum members, each
 * serialized with Name and Index attributes.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm.Generator
{
	public class EnumTypeOverride : TypeOverride
	{
		private List<EnumValue> values;

		public EnumTypeOverride()
		{
			// Starting with an empty list keeps Values non-null until a setter replaces it.
			this.values = new List<EnumValue>();
		}

		[System.Xml.Serialization.XmlArray]
		public List<EnumValue> Values
		{
			get { return this.values; }
			set { this.values = value; }
		}
	}

	public class EnumValue
	{
		string name;
		int index;

		[System.Xml.Serialization.XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[System.Xml.Serialization.XmlAttribute]
		public int Index
		{
			get { return index; }
			set { index = value; }
		}
	}
}
