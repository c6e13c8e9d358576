/*
 * Extends the base payroll selection with the unit and company codes written into the start
 * segment of every exported line; Default leaves both empty and takes the base selection's
 * defaults for everything else.
 */
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

using System.Xml.Serialization;

namespace LanvoTo.Payroll.PI_HR_PLUS
{
	public class PI_HR_PLUSPayrollSelection:
		PayrollBaseSelection
	{
		public string unit;
		public string company;

		public PI_HR_PLUSPayrollSelection()
		{ }

		private PI_HR_PLUSPayrollSelection(
			string unit,
			string company)
			: this(unit, company, PayrollBaseSelection.Default)
		{ }

		public PI_HR_PLUSPayrollSelection(
			string unit,
			string company,
			PayrollBaseSelection baseSelection)
			: base(baseSelection)
		{
			this.unit = unit;
			this.company = company;
		}
		public new static PI_HR_PLUSPayrollSelection Default
		{
			get
			{
				return new PI_HR_PLUSPayrollSelection("", "");
			}
		}
	}
}
