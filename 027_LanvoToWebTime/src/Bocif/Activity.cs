using System.Xml.Serialization;
using System;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class Activity
	{
		[XmlElement("Id", Order=0)]
        public Identifier[] Id;

		[XmlElement(Order=1, ElementName="Type")]
        public ActivityType Type;

		[XmlIgnore]
        public bool TypeSpecified;

		[XmlElement(Order=2, ElementName="Code")]
        public int Code;

		[XmlIgnore]
        public bool CodeSpecified;

		[XmlElement(Order=3, ElementName="WbsCode")]
        public string WbsCode;

		[XmlElement(Order=4, ElementName="Status")]
        public ActivityStatus Status;

		[XmlIgnore]
        public bool StatusSpecified;

		[XmlElement(Order=5, ElementName="Scheduling")]
        public ActivitySchedulingModel Scheduling;

		[XmlIgnore]
        public bool SchedulingSpecified;

		[XmlElement(Order=6, ElementName="Start")]
        public System.DateTime Start;

		[XmlIgnore]
        public bool StartSpecified;

		[XmlElement(Order=7, ElementName="End")]
        public System.DateTime End;

		[XmlIgnore]
        public bool EndSpecified;

		[XmlElement(Order=8, ElementName="Position")]
        public int Position;

		[XmlIgnore]
        public bool PositionSpecified;

		[XmlElement(DataType="duration", Order=9, ElementName="Length")]
        public string Length;

		[XmlElement(Order=10, ElementName="Priority")]
        public int Priority;

		[XmlIgnore]
        public bool PrioritySpecified;

		[XmlElement(Order=11, ElementName="CompletionCondition")]
        public ActivityCompletionCondition CompletionCondition;

		[XmlIgnore]
        public bool CompletionConditionSpecified;

		[XmlElement(Order=12, ElementName="Project")]
        public Project Project;

		[XmlElement(Order=13, ElementName="CalcEngine")]
        public CalcEngine CalcEngine;

		[XmlArray(Order=14, ElementName="SubActivities")]
		[XmlArrayItem(IsNullable=false)]
        public Activity[] SubActivities;

		[XmlArray(Order=15, ElementName="AccountAssignments")]
		[XmlArrayItem("Assignment", IsNullable=false)]
        public ActivityAccountAssignment[] AccountAssignments;

		[XmlArray(Order=16, ElementName="Progress")]
		[XmlArrayItem("Progress", IsNullable=false)]
        public ActivityProgress[] Progress;

		[XmlElement(Order=17, ElementName="ActivityItem")]
        public ActivityItem ActivityItem;

		[XmlElement(Order=18, ElementName="ParentActivity")]
        public Activity ParentActivity;

		[XmlElement(DataType="duration", Order=19, ElementName="Amount")]
        public string Amount;

		[XmlArray(Order=20, ElementName="Employees")]
		[XmlArrayItem(IsNullable=false)]
        public EmployeeAccountTransaction[] Employees;

		[XmlElement(Order=21, ElementName="DeleteMe")]
        public bool DeleteMe;

		[XmlIgnore]
        public bool DeleteMeSpecified;

		public Activity()
		{}

		public Activity(Identifier[] id, ActivityType type, bool typeSpecified, int code, bool codeSpecified, string wbsCode, ActivityStatus status, bool statusSpecified, ActivitySchedulingModel scheduling, bool schedulingSpecified, System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, int position, bool positionSpecified, string length, int priority, bool prioritySpecified, ActivityCompletionCondition completionCondition, bool completionConditionSpecified, Project project, CalcEngine calcEngine, Activity[] subActivities, ActivityAccountAssignment[] accountAssignments, ActivityProgress[] progress, ActivityItem activityItem, Activity parentActivity, string amount, EmployeeAccountTransaction[] employees, bool deleteMe, bool deleteMeSpecified)
		{
			this.Id = id;
			this.Type = type;
			this.TypeSpecified = typeSpecified;
			this.Code = code;
			this.CodeSpecified = codeSpecified;
			this.WbsCode = wbsCode;
			this.Status = status;
			this.StatusSpecified = statusSpecified;
			this.Scheduling = scheduling;
			this.SchedulingSpecified = schedulingSpecified;
			this.Start = start;
			this.StartSpecified = startSpecified;
			this.End = end;
			this.EndSpecified = endSpecified;
			this.Position = position;
			this.PositionSpecified = positionSpecified;
			this.Length = length;
			this.Priority = priority;
			this.PrioritySpecified = prioritySpecified;
			this.CompletionCondition = completionCondition;
			this.CompletionConditionSpecified = completionConditionSpecified;
			this.Project = project;
			this.CalcEngine = calcEngine;
			this.SubActivities = subActivities;
			this.AccountAssignments = accountAssignments;
			this.Progress = progress;
			this.ActivityItem = activityItem;
			this.ParentActivity = parentActivity;
			this.Amount = amount;
			this.Employees = employees;
			this.DeleteMe = deleteMe;
			this.DeleteMeSpecified = deleteMeSpecified;
		}
		#region - Extension properties - 
		#region public string Name {get...}
		/// <summary>
		///		Name of this Activity. This equals the name of the Project if the Activity is 
		///		a Project.
		/// </summary>
		public string Name
		{
			get
			{
				if( this.IsProject )
					return this.Project.Name;
				else
					return this.ActivityItem.Name;
			}
		}
		#endregion
		public string TerminalCode
		{
			get
			{
				if( this.IsProject && this.Project != null && !String.IsNullOrEmpty( this.Project.TerminalCode ) )
					return this.Project.TerminalCode;
				else if( this.ActivityItem != null && !String.IsNullOrEmpty( this.ActivityItem.TerminalCode ) )
					return this.ActivityItem.TerminalCode;
				else
					return String.Empty;
			}
		}
		#region public string Description {get...}
		/// <summary>
		///		Description of this Activity. This is the description of its Project if it
		///		is a Project.
		/// </summary>
		public string Description
		{
			get
			{
				if( this.IsProject )
					return this.Project.Description;
				else
					return this.ActivityItem.Description;
			}
		}
		#endregion
		#region public bool IsProject {get...}
		/// <summary>
		///		Is this a project instead of an activity itself.
		/// </summary>
		public bool IsProject
		{
			get
			{
				return ( this.ActivityItem == null || this.ActivityItem.Id == null );
			}
		}
		#endregion
		#endregion
	}
}
