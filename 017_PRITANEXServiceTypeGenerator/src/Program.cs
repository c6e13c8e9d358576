/*
 * Reads a WSDL file, runs the Thinktecture WebServiceCodeGenerator to produce C# stub code with an
 * interface, optionally renames choice enum types using a mapping file, and writes one generated
 * source to the output file. ParseArgs must run first because it fills the static fields that Main
 * then reads. MapChoice rewrites that source through the itemChoicePatterns templates. Main
 * returns 1 for bad arguments, 2 for any generation or I/O failure and 0 on success.
 */
using System;
using System.IO;
using Thinktecture.Tools.Web.Services.CodeGeneration;

namespace PRITANEX.ServiceTypeGenerator
{
    class Program
    {
        /// <summary>
        /// These are set only by ParseArgs; null means the switch was not given, and ParseArgs
        /// requires all but choiceMappingFilename.
        /// </summary>
        private static string wsdlFilename;
        private static string outputFilename;
        private static string generatedNamespace;
        private static string choiceMappingFilename;

        /// <summary>
        /// Expects a "From=To" line; anything that splits into other than exactly two non-empty
        /// parts (for example "A", "A=" or "A=B=C") leaves the source unchanged. With
        /// "ItemChoiceType=FooChoice", "ItemChoiceType ItemElementName" becomes "FooChoice
        /// ItemElementName", and every other pattern is rewritten the same way.
        /// </summary>
        private static string MapChoice(string source, string mapping)
        {
            var bits = mapping.Split(new [] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            if (bits.Length == 2)
            {
                var from = bits[0].Trim();
                var to = bits[1].Trim();

                foreach (var pattern in itemChoicePatterns)
                {
                    // The "public enum {0}\r\n" pattern only matches when the source uses CRLF
                    // line endings.
                    source = source.Replace(String.Format(pattern, from), String.Format(pattern, to));
                }
            }

            return source;
        }

        static int Main(string[] args)
        {
            if (!ParseArgs(args))
            {
                PrintUsage();
                return 1;
            }

            try
            {
                // The configuration directory is taken from the output file's location, and the
                // WSDL is passed both as a full path and as its text.
                var opts = new WebServicesCodeGenerationOptions
                {
                    ConfigurationFile = Path.GetDirectoryName(Path.GetFullPath(outputFilename)),
                    CodeLanguage = "cs",
                    OrderIdentifiers = true,
                    GenerateSerializableTypes = true,
                    EnableValidation = false,
                    WsdlLocation = Path.GetFullPath(wsdlFilename),
                    WsdlContents = File.ReadAllText(wsdlFilename),
                    GenerateInterface = true
                };

                var gen = new WebServiceCodeGenerator(opts, null);
                var sourceFiles = gen.GenerateStubCode(generatedNamespace);
                foreach (var warning in gen.Warnings)
                {
                    Console.WriteLine("Warning: " + warning);
                }

                // Output the code for the service interface.
                var contractSource = sourceFiles[1];
                // Index 1 assumes the generator returns at least two source files; fewer raises an
                // exception that ends in exit code 2.
                var source = contractSource.SourceCode;
                if (choiceMappingFilename != null)
                {
                    using (var mappings = File.OpenText(choiceMappingFilename))
                    {
                        string mapping;
                        // Reading stops at the first empty line as well as at end of file, so
                        // mappings after a blank line are ignored.
                        while (!String.IsNullOrEmpty(mapping = mappings.ReadLine()))
                        {
                            // Mappings are applied in file order, each to the output of the
                            // previous one.
                            source = MapChoice(source, mapping);
                        }
                    }
                }

                File.WriteAllText(outputFilename, source);

                Console.WriteLine("{0} generated sucessfully.", Path.GetFileName(outputFilename));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during type generation:");
                Console.WriteLine(ex);
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Pattern for enums generated for XSD choice elements.
        /// </summary>
        private static string[] itemChoicePatterns = new[] { "{0} ItemElementName", "{0} itemElementName", "{0}[] ItemsElementName", "{0}[] itemsElementName", @"TypeName=""{0}""", "public enum {0}\r\n" };

        private static bool ParseArgs(string[] args)
        {
            foreach (var arg in args)
            {
                // Splitting only at the first ':' keeps paths like "/w:C:\a.wsdl" intact. "/w:"
                // leaves one part after empty entries are removed and is rejected.
                var bits = arg.Split(new [] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // The key needs a prefix character plus at least one more character.
                if (bits.Length == 2 && bits[0].Length > 1)
                {
                    if (bits[0][0] == '/' || bits[0][0] == '-')
                    {
                        // An unrecognised switch such as "/x:1" matches no case but still reaches
                        // continue, so it is silently ignored.
                        switch (bits[0].Substring(1).ToLower())
                        {
                            case "w":
                                wsdlFilename = bits[1];
                                break;

                            case "o":
                                outputFilename = bits[1];
                                break;

                            case "n":
                                generatedNamespace = bits[1];
                                break;

                            case "c":
                                choiceMappingFilename = bits[1];
                                break;
                        }

                        continue;
                    }
                }
                
                Console.WriteLine("Invalid argument {0}", arg);
                return false;
            }

            if (wsdlFilename == null)
            {
                Console.WriteLine("No WSDL filename specified.");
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

            // The mapping file is optional, but when it is given it must exist before generation
            // starts.
            if (choiceMappingFilename != null && !File.Exists(choiceMappingFilename))
            {
                Console.WriteLine("ItemChoice mapping file not found.");
                return false;
            }

            return true;
        }

        private static void PrintUsage()
        {
            Console.WriteLine("PRITANEX.ServiceTypeGenerator - Code generator for service types");
            Console.WriteLine("Usage: PRITANEX.ServiceTypeGenerator.exe /w:<wsdl file> [/c:<item choice mapping>] /o:<output filename> /n:<output namespace>");
        }
    }
}
