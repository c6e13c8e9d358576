/*
 * Exposes license checks to the component framework by forwarding every ILicenseRuntime call to
 * one inner LicenseRuntime. The inner runtime is built during setup, and building it reads and
 * validates the license file at that moment. Setup must therefore run before any license call:
 * until then the field is null and each forwarding member would throw NullReferenceException.
 * Start and stop add nothing beyond the base component behaviour.
 */
using System;

namespace LanvoTo.Component.Licensing
{
    using Zalnebex.LanvoTo.ComponentBase;
    using Zalnebex.LanvoTo.Component;
    using PRITANEX.License;


    //
    //  Component wrapping a LicenseRuntime, exposing the ILicenseRuntime functionality
    //  through the component framework.
    //

    public class ComponentLicenseRuntime : ComponentBase, ILicenseRuntime, IComponentControl
    {
        /// <summary>
        /// Created in the five-argument setup and used by every ILicenseRuntime member; it stays
        /// null between construction and setup.
        /// </summary>
        private LicenseRuntime
            licenseRuntime = null;          // This is the inner controlled Component

        public ComponentLicenseRuntime() : base("LanvoTo.zalnebex.se/LicenseRuntime", ComponentBase.Type.ComponentDoWorkFile, 1000, 1000)
        {

        }

        public override void setup( Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            // Forwards with null parameters so both setup overloads share the one path that
            // creates the license runtime.
            setup(master, cm, logLevel, logMask, null);
        }

        public override void setup( Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // Built before base.setup. The LicenseRuntime constructor reads and validates the
            // license file, so a missing or invalid file throws here and base.setup is never
            // reached.
            licenseRuntime = new LicenseRuntime();

            base.setup(master, cm, logLevel, logMask, parameters);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop( bool forced)
        {
            base.stop(forced);
        }

    #region ILicenseRuntime

        /// <summary>
        /// Each member in this region passes its arguments through unchanged and returns the inner
        /// result. Validation failures therefore reach the caller as the inner runtime's own
        /// exceptions, since none are caught here.
        /// </summary>
        public void LicenseObjectValid(int licenseId)
        {
            licenseRuntime.LicenseObjectValid(licenseId);
        }

        public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val)
        {
            licenseRuntime.LicenseObjectParameterEqualValid(licenseId, parameterId, val);
        }

        public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val)
        {
            licenseRuntime.LicenseObjectParameterGreaterValid(licenseId, parameterId, val);
        }

        public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val)
        {
            licenseRuntime.LicenseObjectParameterLessValid(licenseId, parameterId, val);
        }


        public void LicenseObjectValid(string name)
        {
            licenseRuntime.LicenseObjectValid(name);
        }

        public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val)
        {
            licenseRuntime.LicenseObjectParameterEqualValid(licenseName, parameterName, val);
        }

        public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val)
        {
            licenseRuntime.LicenseObjectParameterGreaterValid(licenseName, parameterName, val);
        }

        public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val)
        {
            licenseRuntime.LicenseObjectParameterLessValid(licenseName, parameterName, val);
        }

        public bool IsLicenseObjectValid(string name)
        {
            return licenseRuntime.IsLicenseObjectValid(name);
        }

        /// <summary>
        /// Returns the numeric limit taken from the inner runtime's license; any lookup or
        /// conversion failure there propagates to the caller.
        /// </summary>
        public int MaxUsers()
        {
            return licenseRuntime.MaxUsers();
        }

        public LicensedCustomer LicensedCustomer
        {
            get
            {
                return licenseRuntime.LicensedCustomer;
            }
        }

        public LicenseSystemPeriod LicensePeriod
        {
            get
            {
                return licenseRuntime.LicensePeriod;
            }
        }


    #endregion


    }
}
