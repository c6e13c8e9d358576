using System;
using System.Diagnostics;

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
            // The run's shared display (.ci/run and the README's test command), for this process only.
            if (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEST_DISPLAY")))
            {
                Environment.SetEnvironmentVariable("DISPLAY", Environment.GetEnvironmentVariable("TEST_DISPLAY"));
                return;
            }
            // The shell ends the Xvfb when this process ends and its input closes. Xvfb takes a free display itself (test
            // projects run side by side) and writes its number once it accepts connections.
            s_xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb -displayfd 1 -nolisten tcp 2>/dev/null & read x; kill $!\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            string display = s_xvfb.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
        }
    }
}
