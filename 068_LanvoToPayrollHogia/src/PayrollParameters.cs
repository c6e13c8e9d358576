using System;
using System.Xml.Serialization;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.Hogia
{
    /// <summary>
    /// Snapshot of one run's configuration, written next to the payroll file as compressed XML so
    /// the parameters that produced an export can be read back later.
    /// </summary>
    public class PayrollParameters
    {
        /// <summary>
        /// Payroll system's ID.
        /// </summary>
        public Identifier[] Id;

        /// <summary>
        /// The name of the payroll system.
        /// </summary>
        public String Name;

        /// <summary>
        /// The type of payroll system.
        /// </summary>
        public String Type;

        /// <summary>
        /// The payroll account codes.
        /// </summary>
        public PayrollAccountCode[] AccountCodes;

        /// <summary>
        /// Parameters used for Hogia payroll.
        /// </summary>
        public HogiaPayrollOptions Options;
    }
}
