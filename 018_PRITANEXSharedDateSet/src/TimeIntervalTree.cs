using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet
{
    public class TreeInterval
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>
    /// A fixed interval tree: the intervals sorted by start form an implicit balanced tree whose
    /// nodes also hold the latest end in their subtree, so a range query skips whole subtrees.
    /// </summary>
    public class TimeIntervalTree
    {
        private TreeInterval[] items;
        private DateTime[] maxEnd;

        public TimeIntervalTree(IEnumerable<TreeInterval> intervals)
        {
            items = new List<TreeInterval>(intervals).ToArray();
            Array.Sort(items, (a, b) => a.Start.CompareTo(b.Start));
            maxEnd = new DateTime[items.Length];
            Build(0, items.Length - 1);
        }

        private DateTime Build(int lo, int hi)
        {
            if (lo > hi) return DateTime.MinValue;
            int mid = (lo + hi) / 2;
            DateTime m = items[mid].End;
            DateTime l = Build(lo, mid - 1), r = Build(mid + 1, hi);
            if (l > m) m = l;
            if (r > m) m = r;
            maxEnd[mid] = m;
            return m;
        }

        /// <summary>
        /// The intervals overlapping start..end, in start order. As in TimeEntry.IsIntersecting,
        /// intervals that only touch the range are left out.
        /// </summary>
        public IEnumerable<TreeInterval> Intersect(DateTime start, DateTime end)
        {
            List<TreeInterval> result = new List<TreeInterval>();
            Collect(0, items.Length - 1, start, end, result);
            return result;
        }

        private void Collect(int lo, int hi, DateTime start, DateTime end, List<TreeInterval> result)
        {
            if (lo > hi) return;
            int mid = (lo + hi) / 2;
            if (maxEnd[mid] <= start) return;
            Collect(lo, mid - 1, start, end, result);
            if (items[mid].Start >= end) return;
            if (items[mid].End > start) result.Add(items[mid]);
            Collect(mid + 1, hi, start, end, result);
        }
    }
}
