using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class UnitAccountPeriod : AccountPeriod
	{
		[XmlElement(Order=0, ElementName="BalanceForward")]
        public long BalanceForward;

		public UnitAccountPeriod()
		{}

		public UnitAccountPeriod(long balanceForward)
		{
			this.BalanceForward = balanceForward;
		}
	}
}
