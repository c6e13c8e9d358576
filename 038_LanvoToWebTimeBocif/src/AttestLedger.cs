/*
 * Data holder tying workpassId, empAttestId and OUId to an AttestDuty type and a time.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public class AttestLedger
    {
        public int workpassId { get; set; }
        public int empAttestId { get; set; }
        public int OUId { get; set; }
        public LanvoTo.Entities.AttestDuty type { get; set; }
        public DateTime time { get; set; }
    }
}
