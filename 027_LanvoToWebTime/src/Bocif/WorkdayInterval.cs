using System.Xml.Serialization;
using System;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class WorkdayInterval
	{
		[XmlElement(Order=0, ElementName="Time")]
        public System.DateTime Time;

		[XmlIgnore]
        public bool TimeSpecified;

		[XmlElement(Order=1, ElementName="Status")]
        public WorkdayStatus Status;

		[XmlIgnore]
        public bool StatusSpecified;

		[XmlElement(Order=2, ElementName="IsInvalid")]
        public bool IsInvalid;

		[XmlIgnore]
        public bool IsInvalidSpecified;

		[XmlElement(Order=3, ElementName="ViolationDescription")]
        public string ViolationDescription;

		[XmlElement(Order=4, ElementName="ViolationType")]
        public WorkdayViolationType ViolationType;

		[XmlIgnore]
        public bool ViolationTypeSpecified;

		[XmlElement(Order=5, ElementName="ViolationLevel")]
        public WorkdayViolationLevel ViolationLevel;

		[XmlIgnore]
        public bool ViolationLevelSpecified;

		[XmlArray(Order=6, ElementName="Registrations")]
		[XmlArrayItem(IsNullable=false)]
        public Registration[] Registrations;

		[XmlArray(Order=7, ElementName="ResultingIntervals")]
		[XmlArrayItem("Interval", IsNullable=false)]
        public ScheduleInterval[] ResultingIntervals;

		[XmlArray(Order=8, ElementName="AccountTransactions")]
		[XmlArrayItem("UnitTransaction", typeof(UnitAccountTransaction), IsNullable=false)]
		[XmlArrayItem("TimeTransaction", typeof(TimeAccountTransaction), IsNullable=false)]
        public AccountTransaction[] AccountTransactions;

		[XmlElement(Order=9, ElementName="Administration")]
        public WorkdayIntervalAdministration Administration;

		[XmlElement(Order=10, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;

		[XmlElement(Order=11, ElementName="IsEmpty")]
        public bool IsEmpty;

		[XmlIgnore]
        public bool IsEmptySpecified;

		public WorkdayInterval()
		{}

		public WorkdayInterval(System.DateTime time, bool timeSpecified, WorkdayStatus status, bool statusSpecified, bool isInvalid, bool isInvalidSpecified, string violationDescription, WorkdayViolationType violationType, bool violationTypeSpecified, WorkdayViolationLevel violationLevel, bool violationLevelSpecified, Registration[] registrations, ScheduleInterval[] resultingIntervals, AccountTransaction[] accountTransactions, WorkdayIntervalAdministration administration, OrganizationalUnit organizationalUnit, bool isEmpty, bool isEmptySpecified)
		{
			this.Time = time;
			this.TimeSpecified = timeSpecified;
			this.Status = status;
			this.StatusSpecified = statusSpecified;
			this.IsInvalid = isInvalid;
			this.IsInvalidSpecified = isInvalidSpecified;
			this.ViolationDescription = violationDescription;
			this.ViolationType = violationType;
			this.ViolationTypeSpecified = violationTypeSpecified;
			this.ViolationLevel = violationLevel;
			this.ViolationLevelSpecified = violationLevelSpecified;
			this.Registrations = registrations;
			this.ResultingIntervals = resultingIntervals;
			this.AccountTransactions = accountTransactions;
			this.Administration = administration;
			this.OrganizationalUnit = organizationalUnit;
			this.IsEmpty = isEmpty;
			this.IsEmptySpecified = isEmptySpecified;
		}
	}
}
