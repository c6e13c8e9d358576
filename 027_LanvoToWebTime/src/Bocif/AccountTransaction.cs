using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeAccountTransaction))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitAccountTransaction))]
	public abstract class AccountTransaction
	{
		[XmlElement(Order=0, ElementName="TransactionTime")]
        public System.DateTime TransactionTime;

		[XmlElement(Order=1, ElementName="IsManual")]
        public bool IsManual;

		[XmlIgnore]
        public bool IsManualSpecified;

		[XmlElement(Order=2, ElementName="Activity")]
        public Activity Activity;

		[XmlElement(Order=3, ElementName="TransactionEndTime")]
        public System.DateTime TransactionEndTime;

		[XmlIgnore]
        public bool TransactionEndTimeSpecified;

		[XmlElement(Order=4, ElementName="ResourceMembership")]
        public ResourceMembership ResourceMembership;

		[XmlElement(Order=5, ElementName="OperatorEmployee")]
        public string OperatorEmployee;

		public AccountTransaction()
		{}

		public AccountTransaction(System.DateTime transactionTime, bool isManual, bool isManualSpecified, Activity activity, System.DateTime transactionEndTime, bool transactionEndTimeSpecified, ResourceMembership resourceMembership, string operatorEmployee)
		{
			this.TransactionTime = transactionTime;
			this.IsManual = isManual;
			this.IsManualSpecified = isManualSpecified;
			this.Activity = activity;
			this.TransactionEndTime = transactionEndTime;
			this.TransactionEndTimeSpecified = transactionEndTimeSpecified;
			this.ResourceMembership = resourceMembership;
			this.OperatorEmployee = operatorEmployee;
		}
	}
}
