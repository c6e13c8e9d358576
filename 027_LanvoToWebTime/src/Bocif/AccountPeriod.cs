using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeAccountPeriod))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitAccountPeriod))]
	public abstract class AccountPeriod
	{
		[XmlElement(Order=0, ElementName="Start")]
        public System.DateTime Start;

		[XmlElement(Order=1, ElementName="End")]
        public System.DateTime End;

		[XmlIgnore]
        public bool EndSpecified;

		public AccountPeriod()
		{}

		public AccountPeriod(System.DateTime start, System.DateTime end, bool endSpecified)
		{
			this.Start = start;
			this.End = end;
			this.EndSpecified = endSpecified;
		}
	}
}
