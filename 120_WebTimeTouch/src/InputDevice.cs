// The raw-input keyboard reader (Win32 RegisterRawInputDevices / WM_INPUT on the main window): tells which keyboard device sent each key.
namespace WebTimeTouch
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Interop;

    public class InputDevice : IDisposable
    {
        /// <summary>
        /// Values of the Win32 constants of the same names.
        /// </summary>
        private const int WM_INPUT = 0x00FF;
        private const int WM_KEYDOWN = 0x0100;
        private const uint RID_INPUT = 0x10000003;
        private const uint RIDI_DEVICENAME = 0x20000007;
        private const int RIM_TYPEKEYBOARD = 1;
        private const int RIDEV_INPUTSINK = 0x00000100;

        public class DeviceInfo
        {
            /// <summary>
            /// The raw-input device path from GetRawInputDeviceInfo. It is what tells two keyboards
            /// apart.
            /// </summary>
            public string deviceName;
            /// <summary>
            /// A Win32 virtual-key code, which CodeMonitor converts with KeyInterop.
            /// </summary>
            public ushort key;
        }

        public class KeyControlEventArgs : EventArgs
        {
            public KeyControlEventArgs(DeviceInfo keyboard)
            {
                Keyboard = keyboard;
            }

            public DeviceInfo Keyboard { get; private set; }
        }

        public delegate void DeviceEventHandler(object sender, KeyControlEventArgs e);

        public event DeviceEventHandler KeyPressed;

        /// <summary>
        /// The main window's HWND wrapper. Raw-input messages arrive through its message hook.
        /// </summary>
        private readonly HwndSource source;

        /// <summary>
        /// Listens to every keyboard through the application's main window (also when it has no focus).
        /// </summary>
        public InputDevice()
        {
            // The main window must already have a presentation source; FromVisual gives null for a
            // window that has none.
            source = (HwndSource)PresentationSource.FromVisual(Application.Current.MainWindow);
            // The usage page and usage pair choose the HID device class to register.
            // RIDEV_INPUTSINK delivers input to hwndTarget even when the window is not in the
            // foreground.
            var device = new RAWINPUTDEVICE { usUsagePage = 0x01, usUsage = 0x06, dwFlags = RIDEV_INPUTSINK, hwndTarget = source.Handle };
            // If registration fails, an ApplicationException is thrown and the hook is never
            // added.
            if (!RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf(typeof(RAWINPUTDEVICE))))
                throw new ApplicationException("Failed to register raw input device(s).");
            source.AddHook(Hook);
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returning zero with handled left false lets WPF go on processing every message,
            // WM_INPUT included.
            if (msg == WM_INPUT)
                ProcessInput(lParam);
            return IntPtr.Zero;
        }

        private void ProcessInput(IntPtr lParam)
        {
            uint size = 0;
            var headerSize = (uint)Marshal.SizeOf(typeof(RAWINPUTHEADER));
            // The first call passes no buffer and only writes the needed byte count into size. The
            // second call fills the buffer.
            GetRawInputData(lParam, RID_INPUT, IntPtr.Zero, ref size, headerSize);
            var buffer = Marshal.AllocHGlobal((int)size);
            try
            {
                // A read that returns any count other than the expected size drops the message.
                if (GetRawInputData(lParam, RID_INPUT, buffer, ref size, headerSize) != size)
                    return;
                var header = (RAWINPUTHEADER)Marshal.PtrToStructure(buffer, typeof(RAWINPUTHEADER));
                if (header.dwType != RIM_TYPEKEYBOARD)
                    return;
                // The RAWKEYBOARD data follows the header directly. headerSize comes from
                // Marshal.SizeOf because the header holds two pointer-sized fields, so its size
                // differs between 32-bit and 64-bit processes.
                var keyboard = (RAWKEYBOARD)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + headerSize), typeof(RAWKEYBOARD));
                // Only WM_KEYDOWN is forwarded, so key-up and WM_SYSKEYDOWN messages raise
                // nothing.
                if (keyboard.Message != WM_KEYDOWN || KeyPressed == null)
                    return;
                // The device name is looked up again for every key.
                KeyPressed(this, new KeyControlEventArgs(new DeviceInfo { deviceName = GetDeviceName(header.hDevice), key = keyboard.VKey }));
            }
            finally
            {
                // Freed on every path, including the early returns.
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static string GetDeviceName(IntPtr device)
        {
            uint chars = 0;
            // The first call gets the name's length in characters; the second copies the name into
            // a builder of that capacity.
            GetRawInputDeviceInfo(device, RIDI_DEVICENAME, null, ref chars);
            var name = new StringBuilder((int)chars);
            GetRawInputDeviceInfo(device, RIDI_DEVICENAME, name, ref chars);
            return name.ToString();
        }

        public void Dispose()
        {
            // After this, WM_INPUT no longer reaches ProcessInput.
            source.RemoveHook(Hook);
        }

        /// <summary>
        /// Field order and types must mirror the Win32 structure that RegisterRawInputDevices
        /// reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RAWINPUTDEVICE
        {
            public ushort usUsagePage;
            public ushort usUsage;
            public int dwFlags;
            public IntPtr hwndTarget;
        }

        /// <summary>
        /// Read out of the buffer with PtrToStructure. Its size also gives the offset of the
        /// keyboard data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RAWINPUTHEADER
        {
            public int dwType;
            public int dwSize;
            public IntPtr hDevice;
            public IntPtr wParam;
        }

        /// <summary>
        /// Mirrors the Win32 RAWKEYBOARD layout, of which only VKey and Message are read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RAWKEYBOARD
        {
            public ushort MakeCode;
            public ushort Flags;
            public ushort Reserved;
            public ushort VKey;
            public uint Message;
            public uint ExtraInformation;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, uint count, uint size);

        [DllImport("user32.dll")]
        private static extern uint GetRawInputData(IntPtr rawInput, uint command, IntPtr data, ref uint size, uint headerSize);

        /// <summary>
        /// CharSet.Unicode binds the wide-character variant, so size counts characters rather than
        /// bytes.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetRawInputDeviceInfo(IntPtr device, uint command, StringBuilder data, ref uint size);
    }
}
