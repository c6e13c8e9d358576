/*
 * Extends AccountTransaction with an optional EndTime.
 */
using System;

namespace LanvoTo.Contracts {
    [Serializable]
    public class ProjectAccountTransaction : AccountTransaction {
        public DateTime?  EndTime { get; set; }
    }
}
