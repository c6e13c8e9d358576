/*
 * Command-line entry point: parses -r, -w, -c and -k, runs one XML-to-SQL conversion, and exits
 * with 0 on success, 8 when the conversion fails and 10 for an unknown argument, printing usage in
 * that case or when no arguments are given.
 */
using System;
using System.Reflection;

namespace WebTimeDescriptionObjectsToSQL
{
    class Program
    {
        static int Main(string[] args)
        {
            string vers = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string appName = "WebTimeDescriptionObjectsToSQL";
            bool inputfile = false;
            bool outputfile = false;
            bool key = false;
            bool cmt = false;
            string filein = "";
            string fileout = "";
            int returncode = 0;

            // An argument right after -r or -w is taken as that file name, even if it starts with
            // a dash; if one of these flags is the last argument, no file name is set.
            foreach (string s in args)
            {
                if (inputfile)
                {
                    filein = s;
                    inputfile = false;
                }
                else if (outputfile)
                {
                    fileout = s;
                    outputfile = false;
                }
                else
                {
                    switch (s)
                    {
                        case "-r": inputfile = true; outputfile = false; break;
                        case "-w": inputfile = false; outputfile = true; break;
                        case "-k": key = true; break;
                        case "-c": cmt = true; break;
                        // An unknown argument does not stop parsing, but the conversion is skipped
                        // and usage is shown.
                        default: returncode = 10; break;
                    }
                }
            }
            // With valid switches but no input file, nothing runs and the exit code stays 0.
            if (returncode == 0 && String.Compare(filein, "") != 0)
            {
                if (key)
                {
                    Console.Write("Enter any key to start ...");
                    // Blocks until a key is pressed, so -k needs an interactive console.
                    Console.ReadKey();
                }
                DescriptionObjects objects = new DescriptionObjects();

                // Read xml-file and save a sql-script
                if (objects.XmlDescriptionToSQL(filein, fileout, cmt))
                {
                    // An empty fileout, when -w is absent, sends the script to the console.
                    returncode = 0;
                }
                else
                {
                    returncode = 8;
                }

                if (returncode != 0)
                {
                    // Shows the message of the last failure the converter recorded.
                    Console.WriteLine("** Error: " + objects.getErrorMessage());
                }
            }
            else if (returncode == 10 || args.Length == 0)
            {
                // Also shown when a bad switch is combined with -r, because the conversion branch
                // needs returncode 0.
                Console.WriteLine("---  WebTime Description Objects: " + appName + " " + vers);
                Console.WriteLine("-r <input xml-file>  : read WebTime Description Objects");
                Console.WriteLine("-w <output SQL-file> : write WebTime SQL-script");
                Console.WriteLine("-c                   : end SQL-script with 'COMMIT'");
                Console.WriteLine("-k                   : Wait for key input before processing (debug purpose)");
                Console.WriteLine("");
                Console.Write("Enter any key to exit ...");
                // Waits for a key before exiting, including after an argument error.
                Console.ReadKey();
            }
            // 0 success, 8 conversion failure, 10 unknown argument.
            return returncode;
        }
    }
}
