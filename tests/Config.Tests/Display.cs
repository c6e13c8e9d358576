using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Config.Tests
{
    // Windows need a display: without DISPLAY an Xvfb is started for this process (other test projects link this file).
    public static class Display
    {
        static Process s_xvfb;

        public static void Ensure()
        {
            if (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            int display = 90 + new Random().Next(9);
            // The shell ends the Xvfb when this process ends and its input closes.
            s_xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb :" + display + " -nolisten tcp 2>/dev/null & read x; kill $!\"") { UseShellExecute = false, RedirectStandardInput = true });
            for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + display); i++)
                Thread.Sleep(100);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
        }
    }
}
