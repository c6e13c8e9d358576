using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class RegistrationSource
	{
		[XmlElement(Order=0, ElementName="Type")]
        public RegistrationSourceType Type;

		[XmlElement(Order=1, ElementName="Name")]
        public string Name;

		[XmlElement(Order=2, ElementName="Location")]
        public RegistrationLocation Location;

		public RegistrationSource()
		{}

		public RegistrationSource(RegistrationSourceType type, string name, RegistrationLocation location)
		{
			this.Type = type;
			this.Name = name;
			this.Location = location;
		}
	}
}
