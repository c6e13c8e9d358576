/*
 * Pairs an interval subtype id with an optional reason id as a value key for hashing and
 * comparison.
 */
namespace LanvoTo.Contracts {
    [System.Serializable]
    public class KeyIntervalReason {
        private int intervalSubTypeId;
        /// <summary>
        /// An interval type id, Scheduled Interval
        /// </summary>
        public KeyIntervalReason(int intervalSubTypeId, int? reasonId) {
            this.intervalSubTypeId = intervalSubTypeId;
            this.reasonId = reasonId;
        }
        private int? reasonId;
        /// <summary>
        /// obj must be a non-null KeyIntervalReason: the cast throws for any other type, and null
        /// fails at the field read.
        /// </summary>
        public override bool Equals(object obj) {
            KeyIntervalReason key = (KeyIntervalReason)obj;
            if(this.intervalSubTypeId == key.intervalSubTypeId && (this.reasonId.HasValue == key.reasonId.HasValue)) {
                // Example: (5, 3) equals (5, 3) and (5, null) equals (5, null), while (5, 3) and
                // (5, null) are already split by the HasValue check above.
                if(this.reasonId.HasValue ? this.reasonId.Value == key.reasonId : true) {
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }
        public override int GetHashCode() {
            // A null reason hashes to 0, so (5, null) hashes to 5 and (5, 3) to 5 ^ 3 = 6; equal
            // keys always hash alike.
            return this.intervalSubTypeId.GetHashCode() ^ this.reasonId.GetHashCode();
        }

        public override string ToString() {
            return string.Format("K:{0}:{1}", this.intervalSubTypeId, this.reasonId.HasValue ? this.reasonId.Value.ToString() : "-");
        }
    }
}
