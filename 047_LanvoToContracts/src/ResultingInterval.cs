/*
 * Defines calculation results and options. A ResultingInterval carries a span, nullable length,
 * interval types and reason, with a cached KeyIntervalReason; GetOperand copies it into a
 * ResultingIntervalOperand with a decimal factor, which can be clipped to a TimeEntry while
 * keeping its length rule. AccountBalance holds per-account amounts, and RegistrationOptions and
 * WorkDayOptions are plain option fields.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Contracts {
    [Serializable]
    public class AccountBalance {
        public int? ResourceMembershipId { get; set; }
        public int AccountId { get; set; }
        public int? UnitAmount { get; set; }
        public TimeSpan? TimeAmount { get; set; }
    }


    [Serializable]
    public class ResultingInterval {
        public DateTime Start {
            get;
            set;
        }
        public DateTime End {
            get;
            set;
        }
        public TimeSpan? Length {
            get;
            set;
        }
        public int IntervalSubTypeId { get; set; }
        public int? IntervalStandardTypeId {
            get;
            set;
        }
        public int? ReasonId { get; set; }
        private KeyIntervalReason key = null;
        /// <summary>
        /// Cached on first read; later changes to IntervalSubTypeId or ReasonId do not reach it.
        /// </summary>
        public KeyIntervalReason Key {
            get {
                if(object.ReferenceEquals(key, null)) {
                    key = new KeyIntervalReason(this.IntervalSubTypeId, this.ReasonId);
                }
                return key;
            }
        }

        /// <summary>
        /// Copies the private key field as it stands: if Key was never read it is null, and the
        /// operand builds its own on first read.
        /// </summary>
        public ResultingIntervalOperand GetOperand(decimal factor) {
            return new ResultingIntervalOperand() {
                Factor = factor,
                Start = this.Start,
                End = this.End,
                Length = this.Length,
                IntervalSubTypeId = this.IntervalSubTypeId,
                IntervalStandardTypeId = this.IntervalStandardTypeId,
                ReasonId = this.ReasonId,
                key = this.key
            };
        }
    }

    [Serializable]
    public class ResultingIntervalOperand : ResultingInterval {
        public decimal Factor;
        /// <summary>
        /// Returns null when TimeEntry reports no overlap; otherwise a copy clipped to the
        /// intersection, with Factor kept and key left to be rebuilt.
        /// </summary>
        public ResultingIntervalOperand Intersect(TimeEntry interval) {
            TimeEntry operand = new TimeEntry(this.Start, this.End);
            if(false == operand.IsIntersecting(interval)) {
                return null;
            }
            ResultingIntervalOperand a = new ResultingIntervalOperand() {
                Start = this.Start,
                End = this.End,
                Factor = this.Factor,
                IntervalStandardTypeId = this.IntervalStandardTypeId,
                IntervalSubTypeId = this.IntervalSubTypeId,
                Length = this.Length,
                ReasonId = this.ReasonId
            };
            TimeEntry intersection = operand.Intersect(interval);
            a.Start = intersection.D0;
            a.End = intersection.D1;
            // Length follows the clipped span in three cases: equal to End minus Start, so 08:00
            // to 12:00 with 4h clipped to 10:00 to 12:00 gives 2h; the negative of it, giving -2h;
            // or zero, staying zero. A null or any other Length throws RuleConfigurationException.
            if(this.Length != null && this.Length.Value == this.End.Subtract(this.Start)) {
                a.Length = a.End.Subtract(a.Start);
            } else if(this.Length != null && this.Length.Value.Duration() == this.End.Subtract(this.Start).Duration()) {
                a.Length = a.Start.Subtract(a.End);
            } else if(this.Length != null && this.Length.Value == TimeSpan.Zero) {
                a.Length = TimeSpan.Zero;
            } else {
                throw new RuleConfigurationException("Unsupported case");
            }
            return a;
        }

        public bool IsIntersecting(DateTime d0, DateTime d1) {
            // Strict comparisons: intervals that only touch, such as 08:00 to 10:00 and 10:00 to
            // 12:00, do not intersect.
            if(this.Start < d1 && d0 < this.End) {
                return true;
            } else {
                return false;
            }
        }
    }


    [Serializable]
    public class RegistrationOptions {
        public TimeSpan MinimumTimeBetweenRegistrations;
        public TimeSpan RangeBeforeInterval;
        public TimeSpan RangeAfterInterval;
        public TimeSpan RangeAfterRegistration;
        public bool ActivateCalcFromFirstWP;
    }
    [Serializable]
    public class WorkDayOptions {
        public TimeSpan MaxFreePeriodDuringWorkDay;
        public TimeSpan MaxWorkDayLength;
        public TimeSpan MinDailyRestingPeriod;
        public TimeSpan MinWeeklyRestPeriod;
        public TimeSpan ExtendFrom;
        public TimeSpan ExtendTo;
    }

}
