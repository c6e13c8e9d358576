/*
 * Command-line entry point that turns a metadata file and an optional type-data file into one
 * generated C# source file with a chosen namespace and data-context name. ParseArgs first
 * overwrites the static defaults from switches. Main then builds an EntityGenerator from the two
 * input paths and calls Generate with the output settings. It returns 0 on success, 1 after
 * printing usage for bad arguments, and 2 if generation throws. Separate helpers copy both inputs
 * into an obj directory and treat the inputs as unchanged when the last-write times match.
 */
using System;

using DatabaseAdministrator;

namespace PRITANEX.Shared.Orm.Generator
{
	public delegate void GeneratorProgressEventHandler(
		object sender, 
		GeneratorProgressEventArgs args);

	class Program
	{
		/// <summary>
		/// These defaults are relative paths resolved against the current working directory.
		/// ParseArgs may replace any of these five values, so it must run before Main reads them.
		/// </summary>
		static string metadataFilename = @"..\..\..\SampleApplication\Metadata\TS_Metadata.xml";
		static string typedataFilename = @"..\..\..\SampleApplication\Metadata\TS_Types.xml";
		static string outputFilename   = @"..\..\..\SampleApplication\LanvoToEntities.cs";
		static string generatedContext = "LanvoToDataContext";
		static string generatedNamespace = "LanvoTo.Entities";

		static int Main(string[] args)
		{
			if (ParseArgs(args))
			{
				try
				{
					EntityGenerator generator = new EntityGenerator(metadataFilename, typedataFilename);
					generator.Generate(outputFilename, generatedContext,generatedNamespace);
				}
				catch (Exception e)
				{
					Console.WriteLine("Error during type generation:");

					Console.WriteLine(e);

					// Exit code 2 separates failures during generation from argument errors, which
					// return 1.
					return 2;
				}

				return 0;
			}

			PrintUsage();
			return 1;
		}

        /// <summary>
        /// Reports the inputs as unchanged only when both files exist in the object directory with
        /// the same UTC last-write time as their sources. A missing directory, a missing copy or
        /// any mismatch returns false.
        /// </summary>
        private static bool IsSourceUnchanged()
        {
            if (ObjectDirectory == null || !System.IO.Directory.Exists(ObjectDirectory))
            {
                Console.WriteLine("Object directory not found.");
                return false;
            }

            if (!CompareFiles(metadataFilename, System.IO.Path.Combine(ObjectDirectory, System.IO.Path.GetFileName(metadataFilename))))
            {
                Console.WriteLine("Metadata file is new or updated.");
                return false;
            }

            if (!CompareFiles(typedataFilename, System.IO.Path.Combine(ObjectDirectory, System.IO.Path.GetFileName(typedataFilename))))
            {
                Console.WriteLine("Typedata file is new or updated.");
                return false;
            }

            return true;
        }
        private static void CopySourceToObjectDirectory()
        {
            if (ObjectDirectory == null || !System.IO.Directory.Exists(ObjectDirectory))
                return;

            // Copy failures are swallowed, so this step never stops the program.
            try
            {
                Overwrite(
                    metadataFilename, 
                    System.IO.Path.Combine(ObjectDirectory, System.IO.Path.GetFileName(metadataFilename)));

                Overwrite(
                    typedataFilename, 
                    System.IO.Path.Combine(ObjectDirectory, System.IO.Path.GetFileName(typedataFilename)));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clearing the attributes first matters because File.Copy with overwrite fails on a
        /// read-only target.
        /// </summary>
        private static void Overwrite(string source, string target)
        {
            if (System.IO.File.Exists(target))
                System.IO.File.SetAttributes(target, System.IO.FileAttributes.Normal);

            System.IO.File.Copy(source, target, true);
        }
        private static bool CompareFiles(string file1, string file2)
        {
            if (!System.IO.File.Exists(file1) || !System.IO.File.Exists(file2))
                return false;

            // Only timestamps are compared, not file contents.
            return (System.IO.File.GetLastWriteTimeUtc(file1) == System.IO.File.GetLastWriteTimeUtc(file2));
        }
        private static bool ParseArgs(string[] args)
        {
            foreach (string s in args)
            {
                // Splitting at the first colon only keeps later colons in the value, so
                // "/o:C:\out.cs" gives "/o" and "C:\out.cs". An argument such as "/m:" yields one
                // part and is rejected below.
                string[] strings = s.Split(new char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);

                // The switch part must be exactly two characters: a prefix and a letter.
                if (strings.Length != 2 || strings[0].Length != 2)
                {
                    Console.WriteLine("Invalid argument {0}", s);
                    return false;
                }

                switch (strings[0][0])
                {
                    case '/':
                    case '-':
                        // The inner continue statements advance the foreach loop. Letters other
                        // than m, t, o, n and c are silently ignored. A first character other than
                        // '/' or '-' falls out of the switch to the error below.
                        switch (char.ToLower(strings[0][1])) // look at the next char
                        {
                            case 'm':
                                metadataFilename = strings[1];
                                continue;
                            case 't':
                                typedataFilename = strings[1];
                                continue;
                            case 'o':
                                outputFilename = strings[1];
                                continue;
                            case 'n':
                                generatedNamespace = strings[1];
                                continue;
                            case 'c':
                                generatedContext = strings[1];
                                continue;
                            default:
                                continue;
                        }

                }
                Console.WriteLine("Invalid argument {0}", s);
                return false;
            }

            if (metadataFilename == null)
            {
                Console.WriteLine("No metadata filename specified.");
                return false;
            }

            if (outputFilename == null)
            {
                Console.WriteLine("No output filename specified.");
                return false;
            }

            if (generatedNamespace == null)
            {
                Console.WriteLine("No output namespace specified.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Places the working directory's last segment under ..\..\obj, so C:\proj\bin\Debug gives
        /// C:\proj\obj\Debug. Any failure yields null, which both callers treat as no object
        /// directory.
        /// </summary>
        private static string ObjectDirectory
        {
            get
            {
                try
                {
                    string s = System.IO.Directory.GetCurrentDirectory();
                    return 
                        System.IO.Path.GetFullPath(
                            System.IO.Path.Combine(
                                "..\\..\\obj", 
                                s.Substring(s.LastIndexOf('\\') + 1)));
                }
                catch
                {
                    return null;
                }
            }
        }
		private static void PrintUsage()
		{
            Console.WriteLine("EntityGenerator - Code generator for PRITANEX.Shared.Orm");
            Console.WriteLine("Usage: EntityGenerator.exe /m:<metadata file> [/t:<typedata file>] /o:<output filename> /n:<output namespace>");
		}
	}
}
