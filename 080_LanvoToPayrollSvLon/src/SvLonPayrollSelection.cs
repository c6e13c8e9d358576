namespace LanvoTo.Payroll.SvLon
{
    using LanvoTo.Payroll.Base;
    /// <summary>
    /// DTO class for saving the SvLon user selections
    /// </summary>
    public class SvLonPayrollSelection : PayrollBaseSelection
    {
        /// <summary>
        /// the period that the transactions belong to
        /// </summary>
        public string period;
        /// <summary>
        /// the year that the transactions belong to
        /// </summary>
        public string year;

        /// <summary>
        /// default
        /// </summary>
        public SvLonPayrollSelection()
        {
        }

        /// <summary>
        /// Private: only the Default property uses it, so the base selection always comes from
        /// PayrollBaseSelection.Default.
        /// </summary>
        private SvLonPayrollSelection(string year, string period)
            : this(year, period, PayrollBaseSelection.Default)
        {
        }

        /// <summary>
        /// normal
        /// </summary>
        public SvLonPayrollSelection(string year, string period, PayrollBaseSelection baseSelection)
            : base(baseSelection)
        {
            // Written verbatim into the two-character year and period fields of every record, so
            // callers should pass two digits.
            this.year = year;
            this.period = period;
        }

        /// <summary>
        /// Class default data
        /// </summary>
        public static SvLonPayrollSelection Default
        {
            // "00" keeps both fields numeric in the output when the user has not chosen a year or
            // period.
            get { return new SvLonPayrollSelection("00", "00");}
        }
    }
}
