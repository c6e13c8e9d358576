namespace PRITANEX.License
{
    /// <summary>
    /// Interface used for retriving full information
    /// </summary>
    internal interface ILicenseInformation
    {
        /// <summary>
        /// Returns the customer this FindLicenseObject were created from
        /// </summary>
        /// <returns>The licensed customer if any</returns>
        LicensedCustomer GetCustomer();

        /// <summary>
        /// Returns the system period
        /// </summary>
        /// <returns>The system period</returns>
        LicenseSystemPeriod GetSystemPeriod();
    }
}
