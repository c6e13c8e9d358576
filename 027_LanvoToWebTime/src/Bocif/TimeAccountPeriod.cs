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
	public class TimeAccountPeriod : AccountPeriod
	{
		[XmlElement(DataType="duration", Order=0, ElementName="BalanceForward")]
        public string BalanceForward;

		public TimeAccountPeriod()
		{}

		public TimeAccountPeriod(string balanceForward)
		{
			this.BalanceForward = balanceForward;
		}
		#region - Extension properties -
		#region public TimeSpan BalanceForwardTS {get...}
		/// <summary>
		///		Parsed value of <see cref="BalanceForward" />.
		/// </summary>
		public TimeSpan BalanceForwardTS
		{
			get
			{
				return XmlConvert.ToTimeSpan(this.BalanceForward);
			}
		}
		#endregion
		#endregion
	}
}
