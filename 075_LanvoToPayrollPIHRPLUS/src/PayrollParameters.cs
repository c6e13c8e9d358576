using System;

using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.PI_HR_PLUS

// The parameterlist for PI_HR_PLUS-system, to be contained in Options (XML)
// when the bas payroll service doesn't know which parameters are used.

{
    
    /// <summary>
    /// Serializable shape of a payroll system's settings, with the base options left generic so
    /// they can be read without knowing the PI_HR_PLUS-specific fields.
    /// </summary>
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public PayrollBaseOptions Options;
    }

}
