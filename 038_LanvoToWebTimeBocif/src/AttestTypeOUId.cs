/*
 * Pairs an OU id with an attest duty type and supplies a comparer that treats two pairs as equal
 * when both fields match. This lets the pairs serve as keys in hash-based collections.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
    public class AttestTypeOUId
    {
        public int OUId { get; set; }
        public LanvoTo.Entities.AttestDuty Type { get; set; }
    }

    public class AttestTypeOUIdComparer : IEqualityComparer<AttestTypeOUId>
    {
        /// <summary>
        /// The private constructor leaves the static Instance as the only comparer.
        /// </summary>
        private AttestTypeOUIdComparer() { }

        public bool Equals(AttestTypeOUId x, AttestTypeOUId y)
        {
            return x.OUId == y.OUId && x.Type == y.Type;
        }

        public int GetHashCode(AttestTypeOUId obj)
        {
            // The result XORs both field hashes, so pairs that are equal under Equals always hash
            // alike.
            return obj.OUId.GetHashCode() ^ obj.Type.GetHashCode();
        }

        public static readonly IEqualityComparer<AttestTypeOUId> Instance = new AttestTypeOUIdComparer();
    }
}
