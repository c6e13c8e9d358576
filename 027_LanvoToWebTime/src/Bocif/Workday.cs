using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class Workday
	{
		[XmlElement(DataType="date", Order=0, ElementName="Date")]
        public System.DateTime Date;

		[XmlIgnore]
        public bool DateSpecified;

		[XmlElement(Order=1, ElementName="Resource")]
        public ResourceMembership Resource;

		[XmlArray(Order=2, ElementName="Schedule")]
		[XmlArrayItem("Interval", IsNullable=false)]
        public ScheduleInterval[] Schedule;

		[XmlArray(Order=3, ElementName="WorkdayIntervals")]
		[XmlArrayItem(IsNullable=false)]
        public WorkdayInterval[] WorkdayIntervals;

		[XmlArray(Order=4, ElementName="Notes")]
		[XmlArrayItem("Note", IsNullable=false)]
        public WorkdayNote[] Notes;

		[XmlArray(Order=5, ElementName="ManualTransactions")]
		[XmlArrayItem("TimeTransaction", typeof(TimeAccountTransaction), IsNullable=false)]
		[XmlArrayItem("UnitTransaction", typeof(UnitAccountTransaction), IsNullable=false)]
        public AccountTransaction[] ManualTransactions;

		[XmlArray(Order=6, ElementName="ActivityProgress")]
		[XmlArrayItem("Progress", IsNullable=false)]
        public ActivityProgress[] ActivityProgress;

		public Workday()
		{}

		public Workday(System.DateTime date, bool dateSpecified, ResourceMembership resource, ScheduleInterval[] schedule, WorkdayInterval[] workdayIntervals, WorkdayNote[] notes, AccountTransaction[] manualTransactions, ActivityProgress[] activityProgress)
		{
			this.Date = date;
			this.DateSpecified = dateSpecified;
			this.Resource = resource;
			this.Schedule = schedule;
			this.WorkdayIntervals = workdayIntervals;
			this.Notes = notes;
			this.ManualTransactions = manualTransactions;
			this.ActivityProgress = activityProgress;
		}
	}
}
