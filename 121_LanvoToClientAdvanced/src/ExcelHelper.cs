/*
 * Starts Excel with a new workbook, connects a COM add-in inside it and returns an
 * ExcelApplication that forwards report requests to that add-in. OpenExcel checks the cached
 * IsExcelInstalled flag, switches the thread culture to en-US, registers the add-in for the
 * current user through EnsureExcelAddon, then creates Excel, finds and connects the add-in, and
 * polls until its automation object appears. The thread culture is restored in a finally block,
 * and Excel is quit if any startup step throws. ExcelApplication sends credentials from the
 * BocifModel settings once when it is built, and WebTimeAutomationWrapper calls the add-in's
 * methods by name through reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
	public class ExcelHelper
	{
		/// <summary>
		/// Registry paths tried under the current-user hive by IsExcelInstalled; the flag becomes
		/// true as soon as one TryOpenKey call returns true.
		/// </summary>
		private static readonly string Office2007Path = @"Software\Microsoft\Office\12.0";
		private static readonly string Office2010Path = @"Software\Microsoft\Office\14.0";
		/// <summary>
		/// Used as the lookup key in COMAddIns, as the registry subkey name and as the FriendlyName
		/// value, so all three stay in step.
		/// </summary>
		private static readonly string AddInName = "webTimeExcelAddIn";
		private static readonly CultureInfo enUsCulture = new CultureInfo("en-US");
		/// <summary>
		/// Null until IsExcelInstalled is first read, then it holds the result for the life of the
		/// process.
		/// </summary>
		private static bool? hasExcel;

		/// <summary>
		/// Returns <code>true</code> if Excel is installed on this system, otherwise
		/// <code>false</code> is returned.
		/// </summary>
		public static bool IsExcelInstalled
		{
			get
			{
				if (hasExcel == null) {
					RegistryKey key = null;
					try {
						// The || short-circuits, so the second path is tried only when the first
						// call returns false; key then holds whatever the last call opened, and
						// the finally block disposes it.
						hasExcel = TryOpenKey(Registry.CurrentUser, Office2007Path, out key) ||
						 TryOpenKey(Registry.CurrentUser, Office2010Path, out key);
					} finally {
						if (key != null) {
							key.Dispose();
						}
					}
				}

				return (bool)hasExcel;
			}
		}

		/// <summary>
		/// Any exception from OpenSubKey is swallowed and reported as false with a null key;
		/// otherwise the caller receives the key and must dispose it.
		/// </summary>
		private static bool TryOpenKey(
		 RegistryKey hive,
		 string path,
		 out RegistryKey key)
		{
			try {
				key = hive.OpenSubKey(path);
				return true;
			} catch {
			}

			key = null;
			return false;
		}

		/// <summary>
		/// Opens an Excel Workbook with a webTimeExcelAddIn connection
		/// already active and accesible with the <code>Automation</code>
		/// property.
		/// </summary>
		public static ExcelApplication OpenExcel()
		{
			// Throws before the culture or the registry is touched.
			if (!IsExcelInstalled) {
				throw new InvalidOperationException("Excel is not installed.");
			}

			Excel.Application xlApp = null;

			/*
			 * Microsoft Excel preserves the number format, language, and other
			 * international settings based on the computer on which it is installed.
			 * If the user manually changes the preferences or language settings
			 * of the computer, or if the computer is set to use a different code
			 * page than the one that is used on the computer on which Excel is
			 * installed, users may get incorrect results.
			 *
			 * Because the webTime code will be run on many different computers
			 * using settings different from those of the computer that Excel
			 * will be installed on, webTime has to override the locale settings to
			 * avoid incorrect results.
			 */

			CultureInfo currentCulture = null;

			WebTimeAutomationWrapper Automation = null;

			try {
				// The old culture is saved before it is swapped; if reading it throws,
				// currentCulture stays null and the finally block leaves the culture alone.
				currentCulture = Thread.CurrentThread.CurrentCulture;
				Thread.CurrentThread.CurrentCulture = enUsCulture;

				// Runs before the Excel instance exists, so if it throws, xlApp is still null and
				// the catch block has nothing to quit.
				EnsureExcelAddon();

				// Instantiate Excel and start a new workbook.

				xlApp = new Excel.ApplicationClass();
				xlApp.Visible = true;
				xlApp.Workbooks.Add(Excel.XlSheetType.xlWorksheet);

				// Grab the COM interface

				object name = AddInName;
				// COMAddIns.Item takes its index as a ref object, so the name is boxed into a
				// local first.
				Office.COMAddIn addIn = xlApp.COMAddIns.Item(ref name);

				if (addIn == null) {
					throw new ArgumentException("Could not find webTime Excel Add-in.");
				}

				// Connect the add-in

				if (!addIn.Connect) {
					// A failed connect is rethrown as UnauthorizedAccessException, with the
					// original kept as the inner exception.
					try {
						addIn.Connect = true;
					} catch (Exception e) {
						throw new UnauthorizedAccessException("Could not activate Add-in.", e);
					}
				}

				// One read, then at most 50 retries 100 ms apart: retries-- > 0 passes for 50 down
				// to 1, so the wait lasts about 5 seconds before giving up.
				int retries = 50;
				object automationObject = addIn.Object;
				while (automationObject == null && retries-- > 0) {
					Thread.Sleep(100);
					automationObject = addIn.Object;
				}

				if (automationObject == null) {
					throw new ArgumentException("Invalid Add-in automation object.");
				}

				Automation = new WebTimeAutomationWrapper(automationObject);
			} catch (Exception) {
				// Any failure after Excel was created closes it before the bare throw rethrows the
				// exception with its stack intact.
				if (xlApp != null) {
					xlApp.Quit();
				}

				throw;
			} finally {
				if (currentCulture != null) {
					Thread.CurrentThread.CurrentCulture = currentCulture;
				}
			}

			// Built after the culture is restored; its constructor sends the credentials to the
			// add-in at once.
			return new ExcelApplication(xlApp, Automation);
		}

		/// <summary>
		/// Copies the manifest to its .vsto name if needed, then creates or opens the add-in key
		/// under the current user and writes its four values; any exception in these steps is
		/// rethrown as ArgumentException.
		/// </summary>
		private static void EnsureExcelAddon()
		{
			RegistryKey key = null;
			// Both the copied file and the Manifest registry value are found next to the executing
			// assembly.
			string assemblyDirectory =
			 Path.GetDirectoryName(
			  Assembly.GetExecutingAssembly().Location);
			try {
				try {
					TryCopyFile(assemblyDirectory,
					 "webTimeExcelAddIn.vsto.manifest",
					 "webTimeExcelAddIn.vsto");

					string addInKeyName = @"Software\Microsoft\Office\Excel\Addins\" + AddInName;
					key = Registry.CurrentUser.CreateSubKey(addInKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);

					EnsureValue(key,
					 "Description",
					 "webTimeExcelAddIn - Excel add-in created with Visual Studio Tools for Office");

					EnsureValue(key,
					 "FriendlyName",
					 AddInName);

					EnsureValue(key,
					 "LoadBehavior",
					 3);

					// The value is the full path of the .vsto file followed by the literal
					// "|vstolocal" suffix.
					EnsureValue(key,
					 "Manifest",
					 Path.Combine(assemblyDirectory, "webTimeExcelAddIn.vsto") + "|vstolocal");
				} catch (Exception) {
					throw new ArgumentException("Error installing Excel Add-In.");
				}
			} finally {
				// Sits in the outer finally, so the key is disposed even when the inner catch has
				// rethrown.
				if (key != null) {
					key.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes only when the value is missing or differs by Equals: a stored LoadBehavior of 3
		/// is left alone, while a stored 2 is overwritten with 3.
		/// </summary>
		private static void EnsureValue(RegistryKey key, string name, object value)
		{
			object oldValue = key.GetValue(name);

			if (oldValue == null || !value.Equals(oldValue)) {
				key.SetValue(name, value);
			}
		}

		/// <summary>
		/// Copies only when the source exists and the destination does not, so an existing target
		/// is never overwritten and a missing source is skipped silently.
		/// </summary>
		private static void TryCopyFile(string directory,
		 string oldName,
		 string newName)
		{
			string sourceFileName = Path.Combine(directory, oldName);
			string destinationFileName = Path.Combine(directory, newName);

			if (File.Exists(sourceFileName) &&
			 !File.Exists(destinationFileName)) {
				File.Copy(sourceFileName, destinationFileName);
			}
		}
	}


	/// <summary>
	/// Holds the Excel instance together with its add-in wrapper; each Load method passes its
	/// arguments on to the wrapper.
	/// </summary>
	public class ExcelApplication
	{
		private Excel.Application excel;
		private WebTimeAutomationWrapper automation;

		public ExcelApplication(
		 Excel.Application excel,
		 WebTimeAutomationWrapper automation)
		{
			this.excel = excel;
			this.automation = automation;

			// We wrap the automation object in a strong-typed wrapper class,
			// which hides all reflection invokes.

			automation.SetCredentials(
			 BocifModel.Current.Settings.Uri.ToString(),
			 BocifModel.Current.Settings.Username,
			 BocifModel.Current.Settings.Password);
		}

		public void LoadEmployeeList(int? organizationalUnit,
			bool includeDescendants, LanvoTo.WebTime.Bocif.ViewPeriod viewPeriod)
		{
			// A null unit is sent as null, and any other value as its decimal text, so 42 becomes
			// "42"; the period is sent as its nullable start and end.
			automation.ShowEmployeeList(organizationalUnit == null ? null : organizationalUnit.ToString(),
				includeDescendants, viewPeriod.NullableStart, viewPeriod.NullableEnd);
		}

		public void LoadAccountBalanceList(int? organizationalUnit,
			bool includeDescendants, bool summarizeTime, LanvoTo.WebTime.Bocif.ViewPeriod viewPeriod)
		{
			automation.ShowAccountBalanceList(organizationalUnit == null ? null : organizationalUnit.ToString(),
				includeDescendants, summarizeTime, viewPeriod.NullableStart, viewPeriod.NullableEnd);
		}

		public void LoadCostCentreAccountBalanceList(int? organizationalUnit,
			bool includeDescendants, bool summarizeTime, LanvoTo.WebTime.Bocif.ViewPeriod viewPeriod)
		{
			automation.ShowCostCentreAccountBalanceList(organizationalUnit == null ? null : organizationalUnit.ToString(),
				includeDescendants, summarizeTime, viewPeriod.NullableStart, viewPeriod.NullableEnd);
		}

		public void LoadProjectAccountBalanceList(int? organizationalUnit,
			bool includeDescendants, bool summarizeTime, LanvoTo.WebTime.Bocif.ViewPeriod viewPeriod)
		{
			automation.ShowProjectAccountBalanceList(organizationalUnit == null ? null : organizationalUnit.ToString(),
				includeDescendants, summarizeTime, viewPeriod.NullableStart, viewPeriod.NullableEnd);
		}

		public void ShowRawTable(string header,
		 string[] columnHeaders, string[] rowHeaders, object[,] data)
		{
			automation.ShowRawTable(header, columnHeaders, rowHeaders, data);
		}
	}

	/// <summary>
	/// Makes late-bound calls on the add-in object through Type.InvokeMember, so each argument
	/// array must match the add-in method's parameter order and count; a missing member or a fault
	/// inside the add-in surfaces as an exception from InvokeMember.
	/// </summary>
	public class WebTimeAutomationWrapper
	{
		private object obj;
		private Type type;

		public WebTimeAutomationWrapper(object obj)
		{
			this.obj = obj;
			// The runtime type is read once here and reused for every call.
			this.type = obj.GetType();
		}

		public void SetCredentials(string baseUri, string username, string password)
		{
			type.InvokeMember("SetCredentials",
				BindingFlags.InvokeMethod, null, obj, new object[] { baseUri, username, password });
		}

		public void ShowEmployeeList(string organizationalUnit,
			bool includeDescendants, DateTime? from, DateTime? to)
		{
			type.InvokeMember("ShowEmployeeList",
				BindingFlags.InvokeMethod, null, obj, new object[]
				{ organizationalUnit, includeDescendants, from, to });
		}

		public void ShowAccountBalanceList(string organizationalUnit,
			bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
		{
			type.InvokeMember("ShowAccountBalanceList",
				BindingFlags.InvokeMethod, null, obj, new object[]
				 { organizationalUnit, includeDescendants, summarizeTime, from, to });
		}

		public void ShowCostCentreAccountBalanceList(string organizationalUnit,
			bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
		{
			type.InvokeMember("ShowCostCentreAccountBalanceList",
				BindingFlags.InvokeMethod, null, obj, new object[]
				 { organizationalUnit, includeDescendants, summarizeTime, from, to });
		}

		public void ShowProjectAccountBalanceList(string organizationalUnit,
			bool includeDescendants, bool summarizeTime, DateTime? from, DateTime? to)
		{
			type.InvokeMember("ShowProjectAccountBalanceList",
				BindingFlags.InvokeMethod, null, obj, new object[]
				 { organizationalUnit, includeDescendants, summarizeTime, from, to });
		}

		public void ShowRawTable(string header,
		 string[] columnHeaders, string[] rowHeaders, object[,] data)
		{
			type.InvokeMember("ShowRawTable",
				BindingFlags.InvokeMethod, null, obj, new object[]
				 { header, columnHeaders, rowHeaders, data });
		}
	}
}
