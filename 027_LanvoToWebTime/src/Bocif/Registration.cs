using System.Xml.Serialization;
using System;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class Registration
	{
		[XmlElement(Order=0, ElementName="Type")]
        public RegistrationType Type;

		[XmlIgnore]
        public bool TypeSpecified;

		[XmlElement(Order=1, ElementName="Time")]
        public System.DateTime Time;

		[XmlIgnore]
        public bool TimeSpecified;

		[XmlElement(Order=2, ElementName="Reason")]
        public RegistrationReason Reason;

		[XmlElement(Order=3, ElementName="Employee")]
        public Employee Employee;

		[XmlElement(Order=4, ElementName="Source")]
        public RegistrationSource Source;

		[XmlElement(Order=5, ElementName="IsDeleted")]
        public bool IsDeleted;

		[XmlIgnore]
        public bool IsDeletedSpecified;

		public Registration()
		{}

		public Registration(RegistrationType type, bool typeSpecified, System.DateTime time, bool timeSpecified, RegistrationReason reason, Employee employee, RegistrationSource source, bool isDeleted, bool isDeletedSpecified)
		{
			this.Type = type;
			this.TypeSpecified = typeSpecified;
			this.Time = time;
			this.TimeSpecified = timeSpecified;
			this.Reason = reason;
			this.Employee = employee;
			this.Source = source;
			this.IsDeleted = isDeleted;
			this.IsDeletedSpecified = isDeletedSpecified;
		}
	}
}
