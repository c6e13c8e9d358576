/*
 * Reads the file version of the file a type's assembly was loaded from, returning null if that
 * lookup throws.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;


namespace LanvoTo.Bocif
{
    internal static class VersionHelper
    {
        public static string GetAssemblyFileVersion(Type type)
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(type.Assembly.Location).FileVersion;
            }
            catch
            {
            }

            return null;
        }
    }
}
