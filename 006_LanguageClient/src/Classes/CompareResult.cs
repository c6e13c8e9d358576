/*
 * Holds the texts that differ after a comparison; HasDiff and DiffCount are read live from
 * SyncDiff, which starts empty.
 */
using System.Collections.Generic;

namespace LanguageClient.Classes
{
    public class CompareResult
    {
        public bool HasDiff
        {
            get { return DiffCount > 0; }
        }

        public List<TextClone> SyncDiff { get; set; }
        public int DiffCount { get { return SyncDiff.Count; } }

        public CompareResult()
        {
            SyncDiff = new List<TextClone>();
        }
    }
}
