/*
 * Reports whether the running Excel's major version, taken from its version string up to the first
 * dot, is at least the given OfficeVersion.
 */
using System;

namespace ExcelClient
{
    public static class CheckVersion
    {
        public static bool IsEqualOrOver(OfficeVersion version)
        {
            int v;
            return (int.TryParse(ExcelClient.Globals.ThisAddIn.Application.Version.Substring(0, ExcelClient.Globals.ThisAddIn.Application.Version.IndexOf('.')), out v) && (!(v < (int)version)));
        }
    }
}
