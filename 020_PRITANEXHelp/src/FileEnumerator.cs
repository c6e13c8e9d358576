using System.Collections.Generic;
using System.IO;

namespace PRITANEX.Help
{
    /// <summary>
    /// The files matching a pattern in a folder and all its subfolders, found as they are walked.
    /// </summary>
    public static class FileEnumerator
    {
        public static IEnumerable<string> FindFiles(string directory, string pattern)
        {
            foreach (string file in Directory.GetFiles(directory, pattern))
                yield return file;
            foreach (string subdirectory in Directory.GetDirectories(directory))
                foreach (string file in FindFiles(subdirectory, pattern))
                    yield return file;
        }
    }
}
