/*
 * Holds one interval-to-account setting for a rule: interval subtype, optional standard type and
 * reason, and target account, with a cached KeyIntervalReason for lookups; the Extra subtype adds
 * a schedule standard interval type.
 */
using System;

namespace LanvoTo.Contracts {
    [Serializable]
    public class RuleIntervalConfig {
        public int IntervalSubTypeId { get; set; }
        public int? IntervalStandardTypeId { get; set; }
        public int AccountId { get; set; }
        public int? ReasonId { get; set; }
        private KeyIntervalReason key;
        /// <summary>
        /// Built once on first read and cached, so changing IntervalSubTypeId or ReasonId
        /// afterwards does not change Key; set both before reading it.
        /// </summary>
        public KeyIntervalReason Key {
            get {
                if(object.ReferenceEquals(key,null)) {
                    key = new KeyIntervalReason(this.IntervalSubTypeId, this.ReasonId);
                }
                return key;
            }
        }
    }

    [Serializable()]
    public class RuleIntervalConfigExtra : RuleIntervalConfig {
        public WebTime.Bocif.ScheduleStandardIntervalType ScheduleStandardIntervalType { get; set; }
    }
}
