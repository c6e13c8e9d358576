using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class WorkdayIntervalSelfAttestSummary
	{
		[XmlElement(Order=0, ElementName="Attested")]
        public int Attested;

		[XmlElement(Order=1, ElementName="Unattested")]
        public int Unattested;

		[XmlElement(Order=2, ElementName="Attestable")]
        public int Attestable;

		[XmlElement(Order=3, ElementName="Unattestable")]
        public int Unattestable;

		public WorkdayIntervalSelfAttestSummary()
		{}

		public WorkdayIntervalSelfAttestSummary(int attested, int unattested, int attestable, int unattestable)
		{
			this.Attested = attested;
			this.Unattested = unattested;
			this.Attestable = attestable;
			this.Unattestable = unattestable;
		}
	}
}
