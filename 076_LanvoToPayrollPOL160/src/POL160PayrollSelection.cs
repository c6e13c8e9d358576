/*
 * Holds the POL160 run selection: the base payroll selection plus period and company strings,
 * which the service writes into each record. The three-argument constructor copies a given base
 * selection. Default starts from PayrollBaseSelection.Default with both strings empty.
 */
using System;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.POL160
{
    [Serializable]
    public class POL160PayrollSelection : PayrollBaseSelection
    {
        /// <summary>
        /// The period written in each record
        /// </summary>
        public string period;
        /// <summary>
        /// The company number written in each record
        /// </summary>
        public string company;

        public POL160PayrollSelection()
        { }
        private POL160PayrollSelection(string period, string company)
            : this(period, company, PayrollBaseSelection.Default)
        { }
        public POL160PayrollSelection(string period, string company, PayrollBaseSelection baseSelection)
            : base(baseSelection)
        {
            this.period = period; 
            this.company = company; 
        }

        public static POL160PayrollSelection Default
        {
            get { return new POL160PayrollSelection("", ""); }
        }
    }
}
