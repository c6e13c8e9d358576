using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Contracts {
    /// <summary>
    /// A booking on one account: a time amount, or a unit amount for a unit account.
    /// </summary>
    [Serializable]
    public class AccountTransaction {
        public int? TransactionId { get; set; }
        public int? WorkpassId { get; set; }
        public int AccountId { get; set; }
        public int? ResourceMembershipId { get; set; }
        public int? ActivityId { get; set; }
        public DateTime Time { get; set; }
        public TimeSpan? TimeAmount { get; set; }
        public int? UnitAmount { get; set; }
        public bool IsManual { get; set; }

        public bool IsUnitAmount {
            get { return UnitAmount.HasValue; }
        }

        /// <summary>
        /// The time amount made positive, booked on another account.
        /// </summary>
        public AccountTransaction AbsoluteTimeAmount(int accountId) {
            return CopyTo(accountId, TimeAmount.HasValue ? TimeAmount.Value.Duration() : (TimeSpan?)null);
        }

        /// <summary>
        /// The time amount with its sign turned, booked on another account.
        /// </summary>
        public AccountTransaction NegatedTimeAmount(int accountId) {
            return CopyTo(accountId, TimeAmount.HasValue ? TimeAmount.Value.Negate() : (TimeSpan?)null);
        }

        private AccountTransaction CopyTo(int accountId, TimeSpan? timeAmount) {
            return new AccountTransaction { AccountId = accountId, ResourceMembershipId = ResourceMembershipId, ActivityId = ActivityId, Time = Time, TimeAmount = timeAmount, UnitAmount = UnitAmount, IsManual = IsManual };
        }

        internal static TimeSpan Scale(TimeSpan t, decimal factor) {
            return TimeSpan.FromTicks((long)Math.Round(t.Ticks * factor));
        }
    }

    /// <summary>
    /// An account booking that keeps the resulting intervals (with their factors) it was summed
    /// from, so it can be split, weighted or cut by time. Amounts added without an interval count
    /// in TimeAmount only.
    /// </summary>
    [Serializable]
    public class AccountTransactionWithOptIntervals : AccountTransaction {
        private List<ResultingIntervalOperand> optIntervals = new List<ResultingIntervalOperand>();

        public List<ResultingIntervalOperand> OptIntervals {
            get { return optIntervals; }
        }

        public AccountTransactionWithOptIntervals() {
        }

        /// <summary>
        /// Copies the booking, and the intervals when it has any.
        /// </summary>
        public AccountTransactionWithOptIntervals(AccountTransaction t) {
            TransactionId = t.TransactionId;
            WorkpassId = t.WorkpassId;
            AccountId = t.AccountId;
            ResourceMembershipId = t.ResourceMembershipId;
            ActivityId = t.ActivityId;
            Time = t.Time;
            TimeAmount = t.TimeAmount;
            UnitAmount = t.UnitAmount;
            IsManual = t.IsManual;
            var o = t as AccountTransactionWithOptIntervals;
            if(o != null) {
                optIntervals.AddRange(o.optIntervals);
            }
        }

        public static AccountTransactionWithOptIntervals CreateTimeAccount(int accountId, int? resourceMembershipId = null, DateTime time = default(DateTime), TimeSpan? timeAmount = null, int? activityId = null) {
            return new AccountTransactionWithOptIntervals { AccountId = accountId, ResourceMembershipId = resourceMembershipId, Time = time, TimeAmount = timeAmount ?? TimeSpan.Zero, ActivityId = activityId };
        }

        public static AccountTransactionWithOptIntervals CreateUnitAccount(int accountId, int? resourceMembershipId, DateTime time) {
            return new AccountTransactionWithOptIntervals { AccountId = accountId, ResourceMembershipId = resourceMembershipId, Time = time, UnitAmount = 0 };
        }

        /// <summary>
        /// The weighted time of an interval: its Length (or span) times its factor.
        /// </summary>
        public static TimeSpan Amount(ResultingIntervalOperand operand) {
            return Scale(operand.Length ?? operand.End.Subtract(operand.Start), operand.Factor);
        }

        public void Add(ResultingIntervalOperand operand) {
            optIntervals.Add(operand);
            TimeAmount = (TimeAmount ?? TimeSpan.Zero) + Amount(operand);
        }

        /// <summary>
        /// A fixed time amount at the given time (a zero-span interval carrying the amount).
        /// </summary>
        public void Add(DateTime time, TimeSpan amount) {
            Add(new ResultingIntervalOperand { Start = time, End = time, Length = amount, Factor = 1 });
        }

        /// <summary>
        /// Adds the other booking's amount of this account's kind (units to a unit account, time
        /// otherwise), and its intervals.
        /// </summary>
        public void Add(AccountTransaction t) {
            if(IsUnitAmount) {
                UnitAmount += t.UnitAmount ?? 0;
            } else {
                TimeAmount = (TimeAmount ?? TimeSpan.Zero) + (t.TimeAmount ?? TimeSpan.Zero);
            }
            var o = t as AccountTransactionWithOptIntervals;
            if(o != null) {
                optIntervals.AddRange(o.optIntervals);
            }
        }

        public void IncrementIfUnitAmount(DateTime time, int count) {
            if(IsUnitAmount) {
                UnitAmount += count;
            }
        }

        /// <summary>
        /// A copy with amount and interval factors multiplied.
        /// </summary>
        public AccountTransactionWithOptIntervals Multiply(decimal factor) {
            var r = CopyEmpty();
            r.TimeAmount = TimeAmount.HasValue ? Scale(TimeAmount.Value, factor) : (TimeSpan?)null;
            r.UnitAmount = UnitAmount.HasValue ? (int)Math.Round(UnitAmount.Value * factor) : (int?)null;
            foreach(var op in optIntervals) {
                var p = Part(op, 0, 1);
                p.Factor = op.Factor * factor;
                r.optIntervals.Add(p);
            }
            return r;
        }

        /// <summary>
        /// A time booking of the units times the given duration (3 units times 30 min give 1.5 h).
        /// </summary>
        public AccountTransactionWithOptIntervals Multiply(TimeSpan factor) {
            return CreateTimeAccount(AccountId, ResourceMembershipId, Time, TimeSpan.FromTicks(factor.Ticks * (UnitAmount ?? 0)), ActivityId);
        }

        /// <summary>
        /// Splits the time amount: First gets the given share of it, taken from the earliest
        /// intervals (the interval on the boundary is cut), Second gets the rest.
        /// </summary>
        public Tuple GetParts(decimal share) {
            var first = CopyEmpty();
            var second = CopyEmpty();
            TimeSpan total = TimeAmount ?? TimeSpan.Zero;
            TimeSpan wanted = Scale(total, share);
            long sign = total < TimeSpan.Zero ? -1 : 1;
            TimeSpan taken = TimeSpan.Zero;
            foreach(var op in optIntervals.OrderBy(o => o.Start)) {
                TimeSpan a = Amount(op);
                if(sign * (wanted - taken).Ticks <= 0) {
                    second.optIntervals.Add(op);
                } else if(sign * (wanted - taken - a).Ticks >= 0) {
                    first.optIntervals.Add(op);
                    taken += a;
                } else {
                    decimal f = (decimal)(wanted - taken).Ticks / a.Ticks;
                    first.optIntervals.Add(Part(op, 0, f));
                    second.optIntervals.Add(Part(op, f, 1));
                    taken = wanted;
                }
            }
            first.TimeAmount = wanted;
            second.TimeAmount = total - wanted;
            return new Tuple { First = first, Second = second };
        }

        /// <summary>
        /// The part of the booking whose intervals lie inside the entry, or null when none does.
        /// </summary>
        public AccountTransactionWithOptIntervals Intersect(TimeEntry entry) {
            var r = CopyEmpty();
            r.TimeAmount = TimeSpan.Zero;
            foreach(var op in optIntervals) {
                TimeSpan span = op.End.Subtract(op.Start);
                if(span <= TimeSpan.Zero) {
                    if(entry.D0 <= op.Start && op.Start < entry.D1) {
                        r.Add(Part(op, 0, 1));
                    }
                } else if(op.Start < entry.D1 && entry.D0 < op.End) {
                    DateTime d0 = op.Start < entry.D0 ? entry.D0 : op.Start;
                    DateTime d1 = op.End > entry.D1 ? entry.D1 : op.End;
                    r.Add(Part(op, (decimal)(d0 - op.Start).Ticks / span.Ticks, (decimal)(d1 - op.Start).Ticks / span.Ticks));
                }
            }
            return r.optIntervals.Count == 0 ? null : r;
        }

        private AccountTransactionWithOptIntervals CopyEmpty() {
            return new AccountTransactionWithOptIntervals { AccountId = AccountId, ResourceMembershipId = ResourceMembershipId, ActivityId = ActivityId, Time = Time, IsManual = IsManual, UnitAmount = IsUnitAmount ? 0 : (int?)null };
        }

        /// <summary>
        /// The piece of an interval between two fractions of its span; Length is shared out alike.
        /// </summary>
        private static ResultingIntervalOperand Part(ResultingIntervalOperand op, decimal f0, decimal f1) {
            TimeSpan span = op.End.Subtract(op.Start);
            return new ResultingIntervalOperand {
                Start = op.Start + Scale(span, f0),
                End = op.Start + Scale(span, f1),
                Length = op.Length.HasValue ? Scale(op.Length.Value, f1 - f0) : (TimeSpan?)null,
                Factor = op.Factor,
                IntervalSubTypeId = op.IntervalSubTypeId,
                IntervalStandardTypeId = op.IntervalStandardTypeId,
                ReasonId = op.ReasonId
            };
        }

        [Serializable]
        public class Tuple {
            public AccountTransactionWithOptIntervals First { get; set; }
            public AccountTransactionWithOptIntervals Second { get; set; }
        }
    }
}
