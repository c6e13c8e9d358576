using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// Equals and GetHashCode both use only IntervalSubTypeId, so two objects with different
    /// standard types still compare and hash alike in
    /// a dictionary or set.
    /// </summary>
    [Serializable]
    public class ScheduleIntervalType {
        public int IntervalSubTypeId { get; set; }
        public int IntervalStandardTypeId { get; set; }
        public override bool Equals(object obj) {
            ScheduleIntervalType key = obj as ScheduleIntervalType;
            return key != null && this.IntervalSubTypeId == key.IntervalSubTypeId;
        }
        public override int GetHashCode() {
            return this.IntervalSubTypeId.GetHashCode();
        }
    }

    /// <summary>
    /// A planned schedule interval that can act as a work pass. Length is nullable and is kept
    /// apart from End minus Start.
    /// </summary>
    [Serializable]
    public class EffectiveScheduleInterval : IWorkPass {
        public int IntervalSubTypeId { get; set; }
        public int? IntervalStandardTypeId { get; set; }
        public int? ResourceMembershipId { get; set; }
        public DateTime Start {
            get;
            set;
        }
        public DateTime End {
            get;
            set;
        }
        public TimeSpan? Length { get; set; }
        /// <summary>
        /// Swap means that planned swap has been made
        /// </summary>
        public bool IsSwap { get; set; }
        ///<summary>
        /// True means that the interval is from combination with registrations
        ///</summary>
        public bool IsInvoluntarySwap { get; set; }

        /// <summary>
        /// Formats as start-end:subtype.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}-{1}:{2}", Start.ToString(), End.ToString(), IntervalSubTypeId);
        }
    }
}
