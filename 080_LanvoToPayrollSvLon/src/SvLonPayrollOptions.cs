namespace LanvoTo.Payroll.SvLon
{
    using LanvoTo.Payroll.Base;

    /// <summary>
    /// DTO class for saving options that SvLon uses
    /// </summary>
    public class SvLonPayrollOptions
    {
        /// <summary>
        /// Serialized alongside the other fields and copied into PayrollBaseOptions before each
        /// run.
        /// </summary>
        public int? dummyId;
        public string InstanceName;
        public SvLonPayrollSelection UserSelection;
        public PayrollBaseConfig Config;

        /// <summary>
        /// A default instance
        /// </summary>
        public static SvLonPayrollOptions Default
        {
            get
            {
                // Year and period default to "00" here, which matches what the record writers emit
                // when they are empty.
                return new SvLonPayrollOptions() { InstanceName = "Parameters", Config = PayrollBaseConfig.Default, UserSelection = SvLonPayrollSelection.Default };
            }
        }
    }
}
