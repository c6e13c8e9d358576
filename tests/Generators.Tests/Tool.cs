/*
 * Helpers shared by the generator tests: run a program from the test output folder under mono and
 * capture its standard output and exit code, make a fresh temporary folder, and compile C# source
 * in memory to see whether generated code builds.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;

namespace Generators.Tests
{
    /// <summary>Runs a generator program of the test folder under mono, as from the command line.</summary>
    static class Tool
    {
        /// <summary>
        /// The folder holding the test assembly, where the generator programs and the ORM assembly
        /// are looked up.
        /// </summary>
        public static string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public static int Run(string exe, out string output, params string[] args)
        {
            // Each argument is wrapped in double quotes so that paths with spaces reach the
            // program as single arguments.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                // Each run works in its own new temporary folder, so relative paths in a test
                // resolve there and not in the test folder.
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = TempDir()
            };
            using (var p = Process.Start(psi))
            {
                // Closing standard input at once gives a program that reads the console an end of
                // input instead of leaving it waiting.
                p.StandardInput.Close();
                // Reading all output before WaitForExit keeps a program from blocking on a full
                // output pipe.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public static string TempDir()
        {
            // The GUID in its N form, 32 hex digits without dashes, makes a folder name unique to
            // this call.
            string d = Path.Combine(Path.GetTempPath(), "gentests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Compiles C# source against the given assemblies; returns the compiler errors.</summary>
        public static string Compile(string[] sources, params string[] references)
        {
            var p = new CompilerParameters(new[] { "System.dll", "System.Xml.dll" }.Concat(references).ToArray()) { GenerateInMemory = false, OutputAssembly = Path.Combine(TempDir(), "out.dll") };
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p, sources);
            // Warnings are dropped and errors joined by line breaks, so an empty string means the
            // source compiled.
            return string.Join("\n", r.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
        }
    }
}
