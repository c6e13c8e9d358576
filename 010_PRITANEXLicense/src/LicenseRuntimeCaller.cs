/*
 * Gives the application one process-wide entry point to a license runtime. Create stores an
 * ILicenseRuntime, either passed in or obtained as a remote proxy from a URI, and the static
 * members forward license checks and queries to it. Once an instance exists, later Create calls
 * return it and ignore their argument. The forwarding members read the static interface field
 * directly, so Create must run before any of them, while Get only hands back the instance Create
 * made.
 */
using System;

namespace PRITANEX.License
{
    public class LicenseRuntimeCaller
    {
        // COMPONENT activation
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/LicenseRuntime";

        static ILicenseRuntime licenseRuntimeInterface;

        static LicenseRuntimeCaller theInstance;

        /// <summary>
        ///     This is a singleton, so constructor is private
        /// </summary>
        /// <param name="licenseRuntimeInterface">The associated model, which is the license for this instance</param>
        private LicenseRuntimeCaller(ILicenseRuntime licenseRuntimeInterface)
        {
            // The constructor writes the shared static field, so the instance itself carries no
            // state.
            LicenseRuntimeCaller.licenseRuntimeInterface = licenseRuntimeInterface;
        }

        public static LicenseRuntimeCaller Create(ILicenseRuntime instance)
        {
            if (theInstance == null)
            {
                theInstance = new LicenseRuntimeCaller(instance);
            }

            return theInstance;
        }

        public static LicenseRuntimeCaller Create(String uriLicenseRuntime)
        {
            if (theInstance == null)
            {
                // The empty-URI check runs only while no instance exists; once one exists, any
                // string, even null, returns it.
                if (String.IsNullOrEmpty(uriLicenseRuntime))
                {
                    throw new LicenseRuntimeException("Component LanvoTo.Component.Licensing is not active.");
                }
                // Activator.GetObject builds a remoting proxy for the object at the URI without
                // contacting it, so an unreachable runtime surfaces on the first forwarded call.
                theInstance = new LicenseRuntimeCaller(
                    Activator.GetObject(typeof(ILicenseRuntime), uriLicenseRuntime) as ILicenseRuntime);
            }

            return theInstance;
        }

        public static LicenseRuntimeCaller Get()
        {
            // Get never creates an instance, so calling it before either Create throws
            // InvalidOperationException.
            if (theInstance == null)
            {
                throw new InvalidOperationException();
            }

            return theInstance;
        }

        #region IClient Members

        public static void LicenseObjectValid(int licenseId)
        {
            // These checks return void, so no result comes back through them; IsLicenseObjectValid
            // is the only check here that returns a bool.
            licenseRuntimeInterface.LicenseObjectValid(licenseId);
        }

        public static void LicenseObjectParameterEqualValid(int licenseId, int parameterId, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterEqualValid(licenseId, parameterId, val);
        }

        public static void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterGreaterValid(licenseId, parameterId, val);
        }

        public static void LicenseObjectParameterLessValid(int licenseId, int parameterId, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterLessValid(licenseId, parameterId, val);
        }

        public static void LicenseObjectValid(String name)
        {
            licenseRuntimeInterface.LicenseObjectValid(name);
        }

        public static void LicenseObjectParameterEqualValid(String licenseName, String parameterName, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterEqualValid(licenseName, parameterName, val);
        }

        public static void LicenseObjectParameterGreaterValid(String licenseName, String parameterName, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterGreaterValid(licenseName, parameterName, val);
        }

        public static void LicenseObjectParameterLessValid(String licenseName, String parameterName, Object val)
        {
            licenseRuntimeInterface.LicenseObjectParameterLessValid(licenseName, parameterName, val);
        }

        public static bool IsLicenseObjectValid(string name)
        {
            return licenseRuntimeInterface.IsLicenseObjectValid(name);
        }

        public static LicensedCustomer LicensedCustomer
        {
            get { return licenseRuntimeInterface.LicensedCustomer; }
        }

        public static LicenseSystemPeriod LicensePeriod
        {
            get { return licenseRuntimeInterface.LicensePeriod; }
        }

        public static int MaxUsers
        {
            // Each read calls the runtime again, and nothing is cached.
            get { return licenseRuntimeInterface.MaxUsers(); }
        }

        #endregion
    }
}
