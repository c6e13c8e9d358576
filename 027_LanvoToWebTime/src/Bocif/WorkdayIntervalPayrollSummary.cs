using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class WorkdayIntervalPayrollSummary
	{
		[XmlElement(Order=0, ElementName="Processed")]
        public int Processed;

		[XmlElement(Order=1, ElementName="Unprocessed")]
        public int Unprocessed;

		[XmlElement(Order=2, ElementName="Processable")]
        public int Processable;

		[XmlElement(Order=3, ElementName="Unprocessable")]
        public int Unprocessable;

		public WorkdayIntervalPayrollSummary()
		{}

		public WorkdayIntervalPayrollSummary(int processed, int unprocessed, int processable, int unprocessable)
		{
			this.Processed = processed;
			this.Unprocessed = unprocessed;
			this.Processable = processable;
			this.Unprocessable = unprocessable;
		}
	}
}
