/*
 * Implements the licence runtime interface as a server component that a test can load. setup takes
 * the component parameters, reads the first as the user limit and the rest as the names of valid
 * licence objects, and registers the object under LicenseRuntimeCaller.ServiceUri. The name checks
 * and the less-than parameter check answer from those parameters, and the customer and period are
 * fixed values. The overloads by number and the other comparisons throw NotSupportedException.
 */
using System;
using PRITANEX.License;
using Zalnebex.LanvoTo.Component;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// The licence runtime a test hands to the server (loaded from this assembly as a component, registered under
	/// LicenseRuntimeCaller.ServiceUri): the licence objects named in its parameters are valid, the first parameter
	/// is the employee limit ("Antal personer").
	/// </summary>
	public class LicenceStandIn : MarshalByRefObject, IComponentControl, ILicenseRuntime
	{
		string[] m_valid = new string[0];
		int m_maxUsers;

		public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { setup(master, cm, logLevel, logMask, null); }
		public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
		{
			// Null parameters give an empty list and a limit of 0; a non-numeric first parameter
			// makes int.Parse throw.
			m_valid = parameters ?? new string[0];
			m_maxUsers = m_valid.Length > 0 ? int.Parse(m_valid[0]) : 0;
			master.registerComponent(this, Environment.MachineName, LicenseRuntimeCaller.ServiceUri);
		}
		public void start() { }
		public void secondStart() { }
		public void stop(bool forced) { }
		public string name { get { return LicenseRuntimeCaller.ServiceUri; } }
		/// <summary>
		/// Returning null keeps this remoted object alive as long as its domain lives, instead of
		/// letting its lease expire.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		/// <summary>
		/// The search starts at index 1, so the limit itself never counts as a licence name; with
		/// parameters 5 and Report, only Report is valid.
		/// </summary>
		public bool IsLicenseObjectValid(string name) { return Array.IndexOf(m_valid, name, 1) >= 0; }
		public void LicenseObjectValid(string name) { if (!IsLicenseObjectValid(name)) throw new LicenseRuntimeException(name); }
		public int MaxUsers() { return m_maxUsers; }
		public LicensedCustomer LicensedCustomer { get { return new LicensedCustomer { CustomerName = "Testkund" }; } }
		public LicenseSystemPeriod LicensePeriod { get { return new LicenseSystemPeriod { ValidFrom = "2000-01-01T00:00:00", ValidTo = "2099-12-31T00:00:00" }; } }
		public void LicenseObjectValid(int licenseId) { throw new NotSupportedException(); }
		public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
		public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
		public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
		public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val) { throw new NotSupportedException(); }
		public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val) { throw new NotSupportedException(); }
		public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val)
		{
			LicenseObjectValid(licenseName);
			// The licence name is checked first, then the value must stay strictly below the
			// limit: with a limit of 5, a value of 4 passes and 5 throws
			// LicenseParameterException.
			if (Convert.ToInt32(val) >= m_maxUsers) throw new LicenseParameterException(parameterName);
		}
	}
}
