/*
 * One half-open time span from From up to To, with granted and denied rights; a missing bound
 * becomes DateTime.MinValue or DateTime.MaxValue. Intersect clips the span and keeps both rights.
 * Sum clips to the overlap with another span and stores this span's effective rights plus that
 * span's granted minus its denied as granted, with an empty denied. Spans are ordered by start
 * only.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public class TemporalRights : IComparable<TemporalRights>
    {
        private DateTime from;
        private DateTime to;
        private Rights granted;
        private Rights denied;

        public TemporalRights(DateTime? from, DateTime? to, Rights granted, Rights denied)
        {
            this.from = from ?? DateTime.MinValue;
            this.to = to ?? DateTime.MaxValue;
            this.granted = granted;
            this.denied = denied;
        }
        public DateTime From { get { return from; } set { from = value; } }
        public DateTime To { get { return to; } set { to = value; } }
        public Rights Granted { get { return granted; } set { granted = value; } }
        public Rights Denied { get { return denied; } set { denied = value; } }
        public Rights Effective { get { return Rights.GetEffective(granted, denied); } }
        public TemporalRights Sum(TemporalRights rights)
        {
            if (!IsIntersecting(rights.from, rights.to)) return null;
            return new TemporalRights(rights.from > from ? rights.from : from, rights.to < to ? rights.to : to, Effective.Sum(rights.granted, rights.denied), Rights.Empty);
        }
        public TemporalRights Intersect(DateTime from, DateTime to)
        {
            if (!IsIntersecting(from, to)) return null;
            return new TemporalRights(from > this.from ? from : this.from, to < this.to ? to : this.to, granted, denied);
        }
        public bool IsIntersecting(DateTime from, DateTime to)
        {
            // A zero-length query counts when its point lies in [from, to): with this span [10,
            // 20), the query [10, 10) intersects, while [5, 10) and [20, 25) do not.
            if (from == to ? to < this.from : to <= this.from) return false; // If from == to then it should be included
            if (from >= this.to) return false;
            return true;
        }
        public override string ToString()
        {
            return $"{from} - {to} : Effective: {Effective}";
        }

        public int CompareTo(TemporalRights other)
        {
            // Spans with equal starts compare equal whatever their ends, which TemporalRightsSet's
            // binary search relies on.
            return from.CompareTo(other.from);
        }

        public TemporalRights Clone()
        {
            return new TemporalRights(from, to, granted, denied);
        }
    }
}
