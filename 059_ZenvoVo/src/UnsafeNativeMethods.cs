/*
 * P/Invoke signatures for Win32 LogonUser and CloseHandle. The logon type values follow the Win32
 * LOGON32_LOGON constants, and SetLastError lets callers read the failure code through
 * Marshal.GetLastWin32Error. A returned token handle is released with CloseHandle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZenvoVo
{
    public enum SecurityLogonType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        Proxy = 6,
        Unlock = 7
    }

    public static class UnsafeNativeMethods
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
            string lpszUsername,
            string lpszDomain,
            string lpszPassword,
            SecurityLogonType dwLogonType,
            int dwLogonProvider,
            out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hHandle);
    }



}
