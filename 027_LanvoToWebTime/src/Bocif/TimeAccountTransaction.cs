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
	public class TimeAccountTransaction : AccountTransaction
	{
		[XmlElement(Order=0, ElementName="Period")]
        public TimeAccountPeriod Period;

		[XmlElement(DataType="duration", Order=1, ElementName="BalanceForward")]
        public string BalanceForward;

		[XmlElement(DataType="duration", Order=2, ElementName="Amount")]
        public string Amount;

		[XmlElement(Order=3, ElementName="Account")]
        public TimeAccount Account;

		public TimeAccountTransaction()
		{}

		public TimeAccountTransaction(TimeAccountPeriod period, string balanceForward, string amount, TimeAccount account)
		{
			this.Period = period;
			this.BalanceForward = balanceForward;
			this.Amount = amount;
			this.Account = account;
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
		#region public TimeSpan AmountTS {get...}
		/// <summary>
		///		Parsed value of <see cref="Amount" />.
		/// </summary>
		public TimeSpan AmountTS
		{
			get
			{
				return XmlConvert.ToTimeSpan(this.Amount);
			}
		}
		#endregion
		#endregion
	}
}
