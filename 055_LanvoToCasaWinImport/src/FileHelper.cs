/*
 * Moves files that match a search pattern from the top level of one directory into another,
 * reporting progress on the console.
 */
using System;
using System.IO;

namespace LanvoTo.CasaWin.Import
{
    public class FileHelper
    {
        public static void Move(string sourceDirectory, string pattern, string destinationDirectory)
        {
            string[] filesToMove = Directory.GetFiles(sourceDirectory, pattern);
            if (filesToMove.Length == 0)
            {
                Console.WriteLine("No files to move");
                return;
            }

            // Because this check comes after the empty case, a missing destination is reported
            // only when there are files to move, and then nothing is moved.
            if(!Directory.Exists(destinationDirectory))
            {
                Console.WriteLine("Destination directory {0}, does not exist.", destinationDirectory);
                return;
            }
            foreach (string fileName in filesToMove)
            {
                // File.Move throws if a file of the same name is already in the destination, which
                // leaves the remaining files in place.
                File.Move(fileName, Path.Combine(destinationDirectory, Path.GetFileName(fileName)));
                Console.WriteLine("Moving file: {0}", fileName);
            }		
        }
    }
}
