namespace PRITANEX.License
{
    /// <summary>
    /// An interface for scanning and check out licences
    /// </summary>
    public interface ILicenseRuntime
    {
        /// <summary>
        /// Checking accessing in class that has no parameters
        /// </summary>
        /// <param name="licenseId">The unique id for this object</param>
        /// <remarks>
        /// Uses uses this to check if the system should allows a user to access a special part of 
        /// the system or functionalitity
        /// </remarks>
        void LicenseObjectValid(int licenseId);

        /// <summary>
        /// Check a term of a parameter is equal to a value
        /// </summary>
        /// <param name="licenseId">The unique id of the object that holds the parameter</param>
        /// <param name="parameterId">The unique id of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val);

        /// <summary>
        /// Check a term of a parameter is greater to a value
        /// </summary>
        /// <param name="licenseId">The unique id of the object that holds the parameter</param>
        /// <param name="parameterId">The unique id of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val);

        /// <summary>
        /// Check a term of a parameter is less to a value
        /// </summary>
        /// <param name="licenseId">The unique id of the object that holds the parameter</param>
        /// <param name="parameterId">The unique id of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val);

        /// <summary>
        /// Checking accessing in class that has no parameters
        /// </summary>
        /// <param name="name">The name for this object</param>
        /// <remarks>
        /// Uses uses this to check if the system should allows a user to access a special part of 
        /// the system or functionalitity
        /// </remarks>
        void LicenseObjectValid(string name);

        /// <summary>
        /// Check a term of a parameter is equal to a value
        /// </summary>
        /// <param name="licenseName">The name of the object that holds the parameter</param>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val);

        /// <summary>
        /// Check a term of a parameter is greater to a value
        /// </summary>
        /// <param name="licenseName">The name of the object that holds the parameter</param>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val);

        /// <summary>
        /// Check a term of a parameter is less to a value
        /// </summary>
        /// <param name="licenseName">The name of the object that holds the parameter</param>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="val">The value to check</param>
        void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val);

        /// <summary>
        /// Gives a bool that this object are currently licensed 
        /// </summary> 
        /// <param name="name">The name for this object</param>
        bool IsLicenseObjectValid(string name);

        /// <summary>
        /// The number of users the license allows. Nothing here shows a value that means unlimited.
        /// </summary>
        int MaxUsers();

        /// <summary>
        /// The customer named in the loaded license.
        /// </summary>
        LicensedCustomer LicensedCustomer { get; }


        /// <summary>
        /// Return a LicenseSystemPeriod which holds information about the period the licence is valid.
        /// </summary>
        LicenseSystemPeriod LicensePeriod { get; }
    }
}
