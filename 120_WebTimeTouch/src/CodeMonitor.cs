/*
 * Turns per-keyboard keystrokes into whole codes. Each key from InputDevice reaches OnKey with the
 * current time. OnKey keeps a separate buffer per device name, so keys from two devices typing at
 * once do not mix. Found flushes a buffer and raises FoundCode with the device's info when the
 * text is not empty.
 */
namespace PRITANEX.Localization.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using InputDevice = WebTimeTouch.InputDevice;

    /// <summary>
    /// A code read by a card/barcode reader and the keyboard device that typed it.
    /// </summary>
    public class FoundCodeEventArgs : EventArgs
    {
        public FoundCodeEventArgs(string code, InputDevice.DeviceInfo info)
        {
            Code = code;
            Info = info;
        }

        public string Code { get; private set; }
        public InputDevice.DeviceInfo Info { get; private set; }
    }

    /// <summary>
    /// Gathers the keys each keyboard device types into codes: a code ends at Return (endOnReturn)
    /// or when no key came for maxKeyInterval milliseconds (endOnPause); an empty code is dropped.
    /// </summary>
    public class CodeMonitor : IDisposable
    {
        private readonly int maxKeyInterval;
        private readonly bool endOnReturn;
        private readonly bool endOnPause;
        /// <summary>
        /// Buffers by device name. A device's entry is created on its first key and never removed.
        /// </summary>
        private readonly Dictionary<string, Pending> pending = new Dictionary<string, Pending>();
        private InputDevice device;

        private class Pending
        {
            public string Code = "";
            public DateTime Last;
        }

        public event EventHandler<FoundCodeEventArgs> FoundCode;

        public CodeMonitor(int maxKeyInterval, bool endOnReturn, bool endOnPause)
        {
            this.maxKeyInterval = maxKeyInterval;
            this.endOnReturn = endOnReturn;
            this.endOnPause = endOnPause;
            device = new InputDevice();
            device.KeyPressed += (s, e) => OnKey(e.Keyboard, DateTime.Now);
        }

        internal void OnKey(InputDevice.DeviceInfo info, DateTime time)
        {
            Pending code;
            if (!pending.TryGetValue(info.deviceName, out code))
                pending[info.deviceName] = code = new Pending();
            // The pause is measured from the previous key before this key is added. A code that
            // ended in a pause is therefore reported only when the same device sends another key.
            // Example with maxKeyInterval 50: keys 1 and 2 arrive at 0 and 10 ms, then 3 arrives
            // at 100 ms. The 90 ms gap flushes "12", and 3 starts the next code.
            if (endOnPause && code.Code.Length > 0 && (time - code.Last).TotalMilliseconds > maxKeyInterval)
                Found(code, info);
            // Set for every key, including Return and ignored keys.
            code.Last = time;
            var key = KeyInterop.KeyFromVirtualKey(info.key);
            if (key == Key.Return)
            {
                if (endOnReturn)
                    Found(code, info);
                // Return is never part of a code. Without endOnReturn it is simply dropped.
                return;
            }
            // Top-row digits and number-pad digits map to '0'–'9', and letters map to upper-case
            // 'A'–'Z', by their offset in the Key enumeration. Every other key adds nothing.
            if (key >= Key.D0 && key <= Key.D9)
                code.Code += (char)('0' + (key - Key.D0));
            else if (key >= Key.NumPad0 && key <= Key.NumPad9)
                code.Code += (char)('0' + (key - Key.NumPad0));
            else if (key >= Key.A && key <= Key.Z)
                code.Code += (char)('A' + (key - Key.A));
        }

        private void Found(Pending code, InputDevice.DeviceInfo info)
        {
            var text = code.Code;
            // The buffer is cleared before the event is raised, so it ends up empty even when no
            // handler is attached, and the text is then lost.
            code.Code = "";
            if (text.Length > 0 && FoundCode != null)
                FoundCode(this, new FoundCodeEventArgs(text, info));
        }

        public void Dispose()
        {
            // A second call finds device null and does nothing.
            if (device != null)
                device.Dispose();
            device = null;
        }
    }
}
