/*
 * Shows a numbered console menu and runs the one import the user picks, asking again until the
 * input is 1, 2 or 3; each choice builds a new importer and calls its RunImport.
 */
using System;
using LanvoTo.Bocif;

namespace ProjectBatchMaker
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.SetWindowSize(150,50);
            Console.WriteLine("Välj import:");
            Console.WriteLine("1:Zalnebex");
            Console.WriteLine("2:Prinotia");
            Console.WriteLine("3:PerformanceTest");

            var import = "";

            // A recognized choice leaves import non-empty, so the loop ends after exactly one run.
            while (import == "")
            {
                import = Console.ReadLine();

                switch (import)
                {
                    case "1":
                        var zalnebexImport = new ZalnebexImport();

                        zalnebexImport.RunImport();
                            
                        break;

                    case "2":
                        var prinotiaImport = new PrinotiaImport();

                        prinotiaImport.RunImport();

                        break;

                    case "3":
                        var performanceTest = new PerformanceTest();

                        performanceTest.RunImport();

                        break;
                    // Any other input, including an empty line, shows the menu again and resets
                    // import so the loop reads another line.
                    default:
                        Console.WriteLine("Välj import:");
                        Console.WriteLine("1:Zalnebex");
                        Console.WriteLine("2:Prinotia");
                        Console.WriteLine("3:PerformanceTest");
                        import = "";
                        break;
                }
            }
        }
    }
}
