/*
 * Bundles a callback with an id, a view period, an invalid-workpass policy and a recalculation
 * reason so that actions can be combined through Merge before running. Execute hands the action
 * itself to the callback, so the callback reads the merged Period, Policy and Reason. Equality and
 * hashing look only at the id and the closed generic type.
 */
using System;
using System.Linq;

namespace LanvoTo.WebTime.Bocif
{
    public class PeriodAction<T> : IMergeableAction
    {
        private int id;
        private InvalidWorkpassPolicy policy;
        private ViewPeriod period;
        private RecalculationReason reason;
        private Action<PeriodAction<T>> action;

        public PeriodAction(int id, ViewPeriod period, InvalidWorkpassPolicy policy, RecalculationReason reason, Action<PeriodAction<T>> action)
        {
            this.id = id;
            this.period = period;
            this.policy = policy;
            this.action = action;
            this.reason = reason;
        }

        public void Execute()
        {
            action(this);
        }

        public int Id
        {
            get { return id; }
        }

        public ViewPeriod Period
        {
            get { return period; }
        }

        public InvalidWorkpassPolicy Policy
        {
            get { return policy; }
        }

        public RecalculationReason Reason
        {
            get { return reason; }
        }

        public void Merge(IMergeableAction other)
        {
            // Throws InvalidCastException if other is not a PeriodAction of the same T.
            PeriodAction<T> oaction = (PeriodAction<T>)other;

            // A null period counts as unbounded, so merging with one makes the result unbounded
            // too.
            if (this.period == null || oaction.period == null)
            {
                this.period = null;
            }
            else
            {
                this.period = this.period.Union(
                    new ViewPeriod(oaction.period.NullableStart, oaction.period.NullableEnd));
            }

            // Recalc is sticky: if either side has it, the merged policy is Recalc.
            if (oaction.policy == InvalidWorkpassPolicy.Recalc)
            {
                this.policy = oaction.policy;
            }

            // The first known reason is kept; Unknown takes the other's reason, which may also be
            // Unknown.
            if (this.reason == RecalculationReason.Unknown)
            {
                this.reason = oaction.reason;
            }
        }

        public override bool Equals(object obj)
        {
            PeriodAction<T> other = obj as PeriodAction<T>;
            // Period, policy and reason are ignored, so two actions with id 3 are equal even with
            // different periods.
            return other != null && id == other.id;
        }

        public override int GetHashCode()
        {
            // Actions with equal ids get equal hashes, which keeps this consistent with Equals.
            return typeof(PeriodAction<T>).GetHashCode() ^ id;
        }
    }
}
