/*
 * Looks up payroll system types through a payroll manager service. The service is fetched into a
 * static field on first construction and shared by every instance. Each name or URI lookup reads
 * the full type list again; name matching ignores case, while URI matching is exact.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.WebTime;
using LanvoTo.Payroll;

namespace LanvoTo.WebTime.Bocif
{
	public class PayrollSystemCache
	{
		static IPayrollManager payrollManager;

		static void Initialize() {
			if (payrollManager == null) {
				payrollManager = QueryContext.GetService<IPayrollManager>("LanvoTo.zalnebex.se/PayrollManager");
			}
		}

		public PayrollSystemCache() {
			Initialize();
		}

		public IEnumerable<PayrollSystemTypeIdentifier> Types {
			get {
				return payrollManager.GetTypes();
			}
		}

		public string GetNameFromUri(string uri) {
			return payrollManager.GetTypes().Where(t => t.Uri == uri).Select(t => t.Name).FirstOrNull();
		}

		public string GetUriFromName(string name) {
			return payrollManager.GetTypes().Where(t => string.Compare(t.Name, name, true) == 0).Select(t => t.Uri).FirstOrNull();
		}
	}
}
