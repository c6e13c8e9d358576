using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class WorkdayIntervalAttestSummary
	{
		[XmlElement(Order=0, ElementName="Attested")]
        public int Attested;

		[XmlElement(Order=1, ElementName="Unattested")]
        public int Unattested;

		[XmlElement(Order=2, ElementName="Attestable")]
        public int Attestable;

		[XmlElement(Order=3, ElementName="Unattestable")]
        public int Unattestable;

		[XmlElement(Order=4, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;

		public WorkdayIntervalAttestSummary()
		{}

		public WorkdayIntervalAttestSummary(int attested, int unattested, int attestable, int unattestable, OrganizationalUnit organizationalUnit)
		{
			this.Attested = attested;
			this.Unattested = unattested;
			this.Attestable = attestable;
			this.Unattestable = unattestable;
			this.OrganizationalUnit = organizationalUnit;
		}
	}
}
