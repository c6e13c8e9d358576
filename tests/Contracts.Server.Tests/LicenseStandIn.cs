using System;
using PRITANEX.License;
using Zalnebex.LanvoTo.Component;

namespace Contracts.Server.Tests
{
    // The licence runtime this test hands to LicenseRuntimeCaller inside the server (a component of this assembly loaded
    // in place of 037): a licensed customer and period, every licence object valid, 100 users.
    public class LicenseStandIn : MarshalByRefObject, IComponentControl, ILicenseRuntime
    {
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { setup(master, cm, logLevel, logMask, new string[0]); }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            master.registerComponent(this, Environment.MachineName, LicenseRuntimeCaller.ServiceUri);
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return LicenseRuntimeCaller.ServiceUri; } }
        public override object InitializeLifetimeService() { return null; }

        public bool IsLicenseObjectValid(string name) { return true; }
        public void LicenseObjectValid(int licenseId) { }
        public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val) { }
        public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val) { }
        public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val) { }
        public void LicenseObjectValid(string name) { }
        public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val) { }
        public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val) { }
        public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val) { }
        public int MaxUsers() { return 100; }
        public LicensedCustomer LicensedCustomer { get { return new LicensedCustomer { CustomerName = "Lanvo", CustomerId = "1" }; } }
        public LicenseSystemPeriod LicensePeriod { get { return new LicenseSystemPeriod { ValidFrom = "2000-01-01", ValidTo = "2099-12-31" }; } }
    }
}
