using System;
using System.Xml.Serialization;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Hogia
{
    /// <summary>
    /// Specifies options for Hogia payroll.
    /// </summary>
    public class HogiaPayrollOptions
    {
        /// <summary>
        /// Copied into the base options on every run.
        /// </summary>
        public int? dummyId;

        /// <summary>
        /// The name of this parameter instance.
        /// </summary>
        public String InstanceName;

        public PayrollBaseSelection UserSelection;

        public PayrollBaseConfig Config;

        /// <summary>
        /// Defines the transaction type.
        /// </summary>
        public HogiaTransaction TransactionType;


		/// <summary>
		/// Provides default values.
		/// </summary>
		public static HogiaPayrollOptions Default
		{
			get
			{
				// Do not replace the returned literal value since it is serialized.
                return new HogiaPayrollOptions()
				{
					InstanceName = "Parameters",
					Config = PayrollBaseConfig.Default,
					UserSelection = PayrollBaseSelection.Default,
                    TransactionType = HogiaTransaction.Default
                };
			}
		}
    }
}
