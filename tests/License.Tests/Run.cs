/*
 * Starts a program that sits next to the test assembly under mono, in a given folder, and returns
 * its exit code with everything it wrote to standard output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace License.Tests
{
    /// <summary>Runs a program of the repo under Mono, as its README start command does, in a fresh folder.</summary>
    static class Run
    {
        public static string NewDir()
        {
            // A dashless GUID in the name keeps the folders of parallel tests apart.
            string d = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        public static int Exe(string exe, string dir, out string output, params string[] args)
        {
            // Only the program path is quoted; the arguments are joined with single spaces, so an
            // argument containing a space would split.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + string.Join(" ", args))
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            // MONO_IOMAP=all makes mono match file paths without regard to case or slash
            // direction.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot stall the
                // child.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
