using System.Xml.Serialization;
using System;
using System.Xml;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class ScheduleInterval
	{
		[XmlElement(Order=0, ElementName="Id")]
        public Identifier Id;

		[XmlElement(Order=1, ElementName="Start")]
        public System.DateTime Start;

		[XmlElement(Order=2, ElementName="End")]
        public System.DateTime End;

		[XmlElement(DataType="duration", Order=3, ElementName="Length")]
        public string Length;

		[XmlElement(Order=4, ElementName="Type")]
        public ScheduleIntervalType Type;

		[XmlElement(Order=5, ElementName="StandardType")]
        public ScheduleStandardIntervalType StandardType;

		[XmlElement(Order=6, ElementName="IsVoluntarySubstitution")]
        public bool IsVoluntarySubstitution;

		[XmlIgnore]
        public bool IsVoluntarySubstitutionSpecified;

		[XmlElement(Order=7, ElementName="IsInvoluntarySubstitution")]
        public bool IsInvoluntarySubstitution;

		[XmlIgnore]
        public bool IsInvoluntarySubstitutionSpecified;

		[XmlElement(Order=8, ElementName="EmploymentId")]
        public Identifier EmploymentId;

		[XmlElement(Order=9, ElementName="ResourceMembershipId")]
        public Identifier ResourceMembershipId;

		public ScheduleInterval()
		{}

		public ScheduleInterval(Identifier id, System.DateTime start, System.DateTime end, string length, ScheduleIntervalType type, ScheduleStandardIntervalType standardType, bool isVoluntarySubstitution, bool isVoluntarySubstitutionSpecified, bool isInvoluntarySubstitution, bool isInvoluntarySubstitutionSpecified, Identifier employmentId, Identifier resourceMembershipId)
		{
			this.Id = id;
			this.Start = start;
			this.End = end;
			this.Length = length;
			this.Type = type;
			this.StandardType = standardType;
			this.IsVoluntarySubstitution = isVoluntarySubstitution;
			this.IsVoluntarySubstitutionSpecified = isVoluntarySubstitutionSpecified;
			this.IsInvoluntarySubstitution = isInvoluntarySubstitution;
			this.IsInvoluntarySubstitutionSpecified = isInvoluntarySubstitutionSpecified;
			this.EmploymentId = employmentId;
			this.ResourceMembershipId = resourceMembershipId;
		}
		#region - Extension properties -
		#region public TimeSpan? LengthTS {get...}
		/// <summary>
		///		Parsed value of <see cref="Length" />.
		/// </summary>
		public TimeSpan? LengthTS
		{
			get
			{
				if (!String.IsNullOrEmpty(this.Length))
				{
					return XmlConvert.ToTimeSpan(this.Length);
				}
				return null;
			}
		}
		#endregion
		#endregion
	}
}
