/*
 * Configures the Windows HTTP Server API (http.sys) through httpapi.dll: it binds an SSL
 * certificate to an IP endpoint, removes that binding, and reserves or releases a URL prefix for
 * an account. Each public method opens an HttpHandle, which initializes the API in configuration
 * mode and terminates it on dispose. Each then builds a key/parameter set struct and passes it to
 * HttpSetServiceConfiguration or HttpDeleteServiceConfiguration, throwing Win32Exception on any
 * non-zero result. The SSL methods copy the endpoint into unmanaged memory and pin the certificate
 * hash so native code can read both through pointers, then free both in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TsMasterConfig
{
    /// <summary>
    /// Exposes the HTTP Server API function from httpapi.dll.
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364498(v=vs.85).aspx
    /// </summary>
    public class HttpListenerConfiguration
    {

        #region Constants
        /// <summary>
        /// Initializes http.sys for configuration.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364502.aspx
        /// </summary>
        private const uint HTTP_INITIALIZE_CONFIG = 0x00000002;
        #endregion
        #region http.sys enums
        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa366810.aspx
        /// </summary>
        private enum HTTP_SERVICE_CONFIG_ID
        {
            /// <summary>
            /// Values take implicit integers from declaration order starting at 0, and the native
            /// call reads them as configuration ids, so inserting or reordering members changes
            /// which configuration a call addresses.
            /// </summary>
            HttpServiceConfigIPListenList,
            HttpServiceConfigSSLCertInfo,
            HttpServiceConfigUrlAclInfo,
            HttpServiceConfigTimeout,
            HttpServiceConfigCache,
            HttpServiceConfigMax
        }

        #endregion
        #region http.sys structs

#pragma warning disable 0649
        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364501.aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct HTTPAPI_VERSION
        {
            public ushort HttpApiMajorVersion;
            public ushort HttpApiMinorVersion;
        }


        /// <summary>
        /// Holds only a pointer to a socket address that the caller allocates, so it stays valid
        /// only while that unmanaged block is alive.
        /// </summary>
        public struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            public IntPtr pIpPort;
        }



        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364605.aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            /// <summary>
            /// Byte count of the hash that pSslHash points to; SetUrlSslCertificate fills both from
            /// the same pinned array so they agree.
            /// </summary>
            public int SslHashLength;
            public IntPtr pSslHash;


            public Guid AppId;


            /// <summary>
            /// Marshaled as a pointer to a null-terminated UTF-16 copy of the string for the
            /// duration of the native call.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pSslCertStoreName;


            /// <summary>
            /// Callers never set these check, revocation and CTL fields, so they reach native code
            /// as zero or null.
            /// </summary>
            public uint DefaultCertCheckMode;
            public int DefaultRevocationFreshnessTime;
            public int DefaultRevocationUrlRetrievalTimeout;


            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlIdentifier;


            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlStoreName;


            /// <summary>
            /// SetUrlSslCertificate puts HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT here;
            /// RemoveUrlSslCertificate leaves it zero.
            /// </summary>
            public uint DefaultFlags;
        }


        /// <summary>
        /// No StructLayout attribute is needed because C# structs default to sequential layout,
        /// which keeps the key before the parameters as the native set expects.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
        }
        #endregion
        #region SSL cert/port/ACL binding
        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364654.aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct HTTP_SERVICE_CONFIG_URLACL_KEY
        {
            /// <summary>
            /// The URL prefix that identifies the reservation; it is the only field the delete path
            /// fills in.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pUrlPrefix;
        }


        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364656.aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_URLACL_PARAM
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pStringSecurityDescriptor;
        }


        /// <summary>
        /// Pairs the prefix key with its security descriptor string; the delete call sends this
        /// same struct with ParamDesc left null.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_URLACL_SET
        {
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/aa915312.aspx
        /// </summary>
        public struct SockAddr
        {
            /// <summary>
            /// Marshaled inline as exactly 16 bytes, which is why FromIPEndPoint accepts only
            /// 16-byte serialized addresses.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Address;


            public static SockAddr FromIPEndPoint(IPEndPoint endPoint)
            {
                // Serialize yields the socket address bytes: family, port and address; an IPv4
                // endpoint gives 16 bytes, while an IPv6 endpoint gives 28 and is rejected below.
                var addr = endPoint.Serialize();


                if (addr.Size != 16)
                {
                    throw new ArgumentException("Invalid endpoint size.");
                }


                byte[] byteAddr = new byte[addr.Size];


                // Copies through the SocketAddress indexer one byte at a time, because
                // SocketAddress does not expose its buffer as an array here.
                for (int i = 0; i < byteAddr.Length; i++)
                {
                    byteAddr[i] = addr[i];
                }


                return new SockAddr { Address = byteAddr };
            }
        }
#pragma warning restore 0649
        #endregion
        #region p/invoke
        /// <summary>
        /// Not all p/invokes are here - just the ones related to cert/port/ACL binding.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364503.aspx
            /// </summary>
            [DllImport("httpapi.dll", SetLastError = true)]
            public static extern int HttpInitialize(HTTPAPI_VERSION version, uint flags, IntPtr reserved);
            /// <summary>
            /// AsAny marshals the boxed set struct as its unmanaged layout; the separate length
            /// argument must be the unmanaged size, so callers pass Marshal.SizeOf of the same
            /// struct.
            /// </summary>
            [DllImport("httpapi.dll", SetLastError = true)]
            public static extern int HttpSetServiceConfiguration(IntPtr serviceHandle,
HTTP_SERVICE_CONFIG_ID configId,
[MarshalAs(UnmanagedType.AsAny)] object configInformation,
int configInformationLength,
IntPtr overlapped
);




            /// <summary>
            /// Same marshaling as HttpSetServiceConfiguration; only the key part of the passed set
            /// is filled by callers.
            /// </summary>
            [DllImport("httpapi.dll", SetLastError = true)]
            public static extern int HttpDeleteServiceConfiguration(IntPtr serviceHandle,
HTTP_SERVICE_CONFIG_ID configId,
[MarshalAs(UnmanagedType.AsAny)] object configInformation,
int configInformationLength,
IntPtr overlapped
);




            /// <summary>
            /// Flags must match those given to HttpInitialize, so HttpHandle passes
            /// HTTP_INITIALIZE_CONFIG to both.
            /// </summary>
            [DllImport("httpapi.dll", SetLastError = true)]
            public static extern int HttpTerminate(uint Flags, IntPtr pReserved);
        }

        #endregion
        #region SSL cert, IP:port binding
        /// <summary>
        /// Disposable wrapper around HTTP alloc/terminate.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364503(v=vs.85).aspx
        /// </summary>
        private class HttpHandle : IDisposable
        {
            /// <summary>
            /// True only after HttpInitialize returned 0, so HttpTerminate is paired with a
            /// successful initialize.
            /// </summary>
            bool isInitialized;

            /// <summary>
            /// Initializes a new instance of the <see cref="HttpHandle" /> class.
            /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364503(v=vs.85).aspx
            /// </summary>
            /// <exception cref="Win32Exception">message</exception>
            public HttpHandle()
            {
                // Requests API version 1.0 with the configuration flag only, which is enough for
                // the set and delete calls used in this class.
                var result = NativeMethods.HttpInitialize(
new HTTPAPI_VERSION { HttpApiMajorVersion = 1, HttpApiMinorVersion = 0 },
HTTP_INITIALIZE_CONFIG,
IntPtr.Zero
);

                // The function returns a Win32 error code rather than setting last error, so the
                // code goes straight into Win32Exception to give a readable message.
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                isInitialized = true;
            }


            /// <summary>
            /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364508.aspx
            /// </summary>
            void IDisposable.Dispose()
            {
                if (isInitialized)
                {
                    // The return value of HttpTerminate is ignored, so a failure here does not
                    // mask an exception already in flight from the using block.
                    NativeMethods.HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
                }
            }
        }


        private const uint HTTP_SERVICE_CONFIG_SSL_FLAG_USE_DS_MAPPER = 0x00000001;
        private const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 0x00000002;
        private const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 0x00000004;

        /// <summary>
        /// Associates the certificate with an application.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364616.aspx
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <param name="certHash">The certificate hash.</param>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="appid">The appid.</param>
        /// <exception cref="Win32Exception">message</exception>
        public static void SetUrlSslCertificate(IPEndPoint endPoint, byte[] certHash, string storeName, Guid appid)
        {
            // The handle wraps the whole operation and is disposed after the finally block has
            // released the pin and the unmanaged memory.
            using (var httpHandle = new HttpHandle())
            {
                // A default GCHandle is unallocated, so the finally block can test IsAllocated
                // even if Alloc never ran.
                var pinnedArray = new GCHandle();
                var sockAddrPtr = IntPtr.Zero;

                try
                {
                    // Pinning keeps the garbage collector from moving the hash array while native
                    // code reads it through pSslHash.
                    pinnedArray = GCHandle.Alloc(certHash, GCHandleType.Pinned);
                    // Throws ArgumentException for endpoints that do not serialize to 16 bytes,
                    // before any unmanaged memory is allocated; the pin taken above is still
                    // released in finally.
                    var sockAddr = SockAddr.FromIPEndPoint(endPoint);
                    // Allocates 16 bytes; fDeleteOld is false because the block is fresh and holds
                    // no earlier structure to release.
                    sockAddrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sockAddr));
                    Marshal.StructureToPtr(sockAddr, sockAddrPtr, false);
                    // Fields not named here default to zero or null, so only the app id, hash,
                    // store name and client-certificate flag are configured.
                    var configSet = new HTTP_SERVICE_CONFIG_SSL_SET()
                    {
                        KeyDesc = new HTTP_SERVICE_CONFIG_SSL_KEY() { pIpPort = sockAddrPtr },
                        ParamDesc = new HTTP_SERVICE_CONFIG_SSL_PARAM()
                        {
                            AppId = appid,
                            SslHashLength = certHash.Length,
                            pSslHash = pinnedArray.AddrOfPinnedObject(),
                            DefaultFlags = HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT,
                            pSslCertStoreName = storeName
                        }
                    };


                    // A zero service handle and no overlapped structure make this a synchronous,
                    // machine-wide configuration change.
                    var result
= NativeMethods.HttpSetServiceConfiguration(
IntPtr.Zero,
HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
configSet,
Marshal.SizeOf(configSet),
IntPtr.Zero
);


                    if (result != 0)
                    {
                        throw new Win32Exception(result);
                    }
                }
                finally
                {
                    // Releases the pin first and then the socket address; both checks let cleanup
                    // run correctly whichever step threw.
                    if (pinnedArray.IsAllocated)
                    {
                        pinnedArray.Free();
                    }


                    if (sockAddrPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(sockAddrPtr);
                    }
                }
            }
        }
        /// <summary>
        /// Remove SSL certificate bindings.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364607.aspx
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <exception cref="Win32Exception">message</exception>
        public static void RemoveUrlSslCertificate(IPEndPoint endPoint)
        {
            // Deletion is keyed only by the endpoint, so no certificate hash, store name or app id
            // is needed.
            using (var httpHandle = new HttpHandle())
            {
                var sockAddrPtr = IntPtr.Zero;

                try
                {
                    var sockAddr = SockAddr.FromIPEndPoint(endPoint);
                    sockAddrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sockAddr));
                    Marshal.StructureToPtr(sockAddr, sockAddrPtr, false);
                    // ParamDesc is left default, so only the pointer to the socket address
                    // identifies which binding to delete.
                    var configSet = new HTTP_SERVICE_CONFIG_SSL_SET()
                    {
                        KeyDesc = new HTTP_SERVICE_CONFIG_SSL_KEY() { pIpPort = sockAddrPtr }
                    };


                    var result
= NativeMethods.HttpDeleteServiceConfiguration(
IntPtr.Zero,
HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
configSet,
Marshal.SizeOf(configSet),
IntPtr.Zero
);


                    if (result != 0)
                    {
                        throw new Win32Exception(result);
                    }
                }
                finally
                {
                    if (sockAddrPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(sockAddrPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Associates the ACL list with the URL.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <param name="account">The account.</param>
        /// <exception cref="Win32Exception">message</exception>
        public static void SetUrlAccessControl(string prefix, string account)
        {
            using (var httpHandle = new HttpHandle())
            {
                // Resolves the account into an SDDL string before any native call, so an unknown
                // account throws here and nothing is written.
                var asdl = GetSsdl(account);
                // Both strings are marshaled to native UTF-16 pointers for the call, so no manual
                // pinning or freeing is needed.
                var configSet = new HTTP_SERVICE_CONFIG_URLACL_SET()
                {
                    KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY() { pUrlPrefix = prefix },
                    ParamDesc = new HTTP_SERVICE_CONFIG_URLACL_PARAM() { pStringSecurityDescriptor = asdl }
                };


                var result
= NativeMethods.HttpSetServiceConfiguration(
IntPtr.Zero,
HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
configSet,
Marshal.SizeOf(configSet),
IntPtr.Zero
);


                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
            }
        }


        /// <summary>
        /// Removes the URL access control association.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <exception cref="Win32Exception">message</exception>
        public static void RemoveUrlAccessControl(string prefix)
        {
            using (var httpHandle = new HttpHandle())
            {
                // Only the prefix is given; the reservation is found by matching this prefix
                // string.
                var configSet = new HTTP_SERVICE_CONFIG_URLACL_SET()
                {
                    KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY() { pUrlPrefix = prefix }
                };


                var result
= NativeMethods.HttpDeleteServiceConfiguration(
IntPtr.Zero,
HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
configSet,
Marshal.SizeOf(configSet),
IntPtr.Zero
);


                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
            }
        }


        /// <summary>
        /// Adds the account to the SSDL.
        /// </summary>
        /// <param name="account">The account.</param>
        private static string GetSsdl(string account)
        {
            // This is (Generic Execute)
            int accessMask = 0x20000000;  //GENERIC_EXECUTE


            // Build a DES with the required access type
            var dacl = new DiscretionaryAcl(false, false, 16);
            var user = new NTAccount(account);
            var id = (SecurityIdentifier)user.Translate(typeof(SecurityIdentifier));
            // Adds a single allow entry granting generic execute to the account's SID, with no
            // inheritance since the ACL is not for a container.
            dacl.AddAccess(AccessControlType.Allow, id, accessMask, InheritanceFlags.None, PropagationFlags.None);


            // Create a SD with the Dacl
            var sd
= new CommonSecurityDescriptor(false, false,
ControlFlags.GroupDefaulted | ControlFlags.OwnerDefaulted | ControlFlags.DiscretionaryAclPresent,
null, null, null, dacl);


            // Generate SD in string format
            return sd.GetSddlForm(AccessControlSections.Access);
        }
        #endregion



    }
}
