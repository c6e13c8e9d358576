/*
 * Holds the settings of one PI_HR_PLUS payroll instance as read from the configuration; Default
 * gives the instance name "Parameters", base config defaults and an empty unit and company.
 */
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;


namespace LanvoTo.Payroll.PI_HR_PLUS
{
	public class PI_HR_PLUSPayrollOptions
	{
		public int? dummyId;
		public string InstanceName;
		public PI_HR_PLUSPayrollSelection UserSelection;
		public PayrollBaseConfig Config;

		public static PI_HR_PLUSPayrollOptions Default
		{
			get
			{
				return new PI_HR_PLUSPayrollOptions()
				{
					InstanceName = "Parameters",
					Config = PayrollBaseConfig.Default,
					UserSelection = PI_HR_PLUSPayrollSelection.Default

				};
			}
		}
	}
}
