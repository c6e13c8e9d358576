/*
 * Ordered list of TemporalRights spans for one employment or org unit. Union cuts the spans of
 * several sets into contiguous, non-overlapping slices. Where slices overlap, the granted rights
 * are ORed and the denied ones ANDed. Union then throws on gaps or empty slices and merges
 * neighbours with equal rights. Sum clips this set's spans to each span of a child set, and the
 * remaining members answer queries, clip or mask spans, or OR all effective rights together,
 * ignoring time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.WebTime.Bocif
{
    public class TemporalRightsSet : IEnumerable<TemporalRights>
    {
        private List<TemporalRights> rights;

        public static TemporalRightsSet Union(TemporalRightsSet first, TemporalRightsSet second, int? employmentId, int? orgUnitId)
        {
            if (second == null) return first;
            return Union(new[] { first, second }, employmentId, orgUnitId);
        }
        public static TemporalRightsSet Union(IEnumerable<TemporalRightsSet> rightsSets, int? employmentId, int? orgUnitId)
        {
            // Clones are needed because the sweep moves cur.From forward and changes slice bounds
            // in place.
            var shadow = rightsSets.SelectMany(r => r.rights).Where(r => r != null).Select(r => r.Clone()).ToList();
            var sweep = new List<TemporalRights>();

            foreach (var cur in shadow)
            {
                for (int index = 0; index < sweep.Count; index++)
                {
                    // Skips when cur has no length left or does not overlap this slice.
                    if ((cur.To <= cur.From || cur.To <= sweep[index].From || sweep[index].To <= cur.From)) continue;

                    // The part of cur before the slice becomes its own slice with cur's rights;
                    // index++ then points back at the slice being overlapped.
                    if (cur.From < sweep[index].From)
                    {
                        var tmp = sweep[index].From;
                        sweep.Insert(index, new TemporalRights(cur.From, tmp, cur.Granted, cur.Denied));
                        cur.From = tmp;
                        index++;
                    }
                    // cur starts inside the slice, so the slice is split at cur.From: the head
                    // keeps the slice's rights at index, and the next loop step reaches the tail,
                    // where the starts are equal. Example: slice [0,10) a with cur [5,15) b gives
                    // [0,5) a, [5,10) a|b, and [10,15) b added after the loop.
                    if (cur.From > sweep[index].From)
                    {
                        var tmp = sweep[index].From;
                        sweep[index].From = cur.From;
                        sweep.Insert(index, new TemporalRights(tmp, cur.From, sweep[index].Granted, sweep[index].Denied));
                    }
                    else
                    {
                        // cur ends inside the slice, so the slice's tail from cur.To is split off
                        // after it with the slice's own rights.
                        if (cur.To < sweep[index].To)
                        {
                            sweep.Insert(index + 1, new TemporalRights(cur.To, sweep[index].To, sweep[index].Granted, sweep[index].Denied));
                            sweep[index].To = cur.To;
                            cur.From = sweep[index].To;
                        }
                        sweep[index].Granted = sweep[index].Granted.Or(cur.Granted);
                        // An attribute stays denied only if every overlapping span denies it; a
                        // side with no denied mask leaves the slice with none.
                        sweep[index].Denied = sweep[index].Denied.And(cur.Denied);
                        // Moves cur past this slice so any leftover is matched against later
                        // slices.
                        cur.From = sweep[index].To;
                    }
                }
                // Leftover with no slice left to overlap is inserted by start; if a slice with the
                // same start exists, the search result is not negative and cur is not inserted.
                if (cur.To > cur.From)
                {
                    if (sweep.Count == 0) sweep.Add(cur);
                    else
                    {
                        var index = sweep.BinarySearch(cur);
                        if (index < 0)
                            sweep.Insert(~index, cur);
                    }
                }
            }

            var empString = employmentId.HasValue ? employmentId.ToString() : "";
            var orgString = orgUnitId.HasValue ? orgUnitId.ToString() : "";
            // Neighbouring slices must meet exactly; any hole between the input spans throws here
            // with the ids in the message.
            for (int i = 1; i < sweep.Count; i++)
                if (sweep[i - 1].To != sweep[i].From)
                    throw new InvalidOperationException($"Rightssets gap or overlap {sweep[i - 1].To.ToShortDateString()} : {sweep[i].From.ToShortDateString()}. EmploymentId: {empString} or orgUnitId: {orgString}");

            for (int i = 0; i < sweep.Count; i++)
                if (sweep[i].From == sweep[i].To)
                    throw new InvalidOperationException($"Empty rights set: {sweep[i].From.ToShortDateString()}. EmploymentId: {empString} or orgUnitId: {orgString}");

            Normalize(sweep);
            return new TemporalRightsSet(sweep);
        }

        private static int CompareTemporalRights(TemporalRights a, TemporalRights b)
        {
            int cmp = 0;

            if ((cmp = a.From.CompareTo(b.From)) != 0)
                return cmp;

            return a.To.CompareTo(b.To);
        }
        private static void Normalize(List<TemporalRights> rights)
        {
            // i is not advanced after a merge, so three adjacent equal spans collapse into one.
            for (int i = 1; i < rights.Count;)
            {
                var first = rights[i - 1];
                var second = rights[i];
                // Rights are compared with Equals, so an allocated all-zero mask and a null mask
                // keep two spans apart.
                if (first.To == second.From && first.Granted == second.Granted && first.Denied == second.Denied)
                {
                    rights[i - 1] = new TemporalRights(first.From, second.To, first.Granted, first.Denied);
                    rights.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Copies the sequence into a new list, while the List overload keeps the given list
        /// itself.
        /// </summary>
        private TemporalRightsSet(IEnumerable<TemporalRights> rights)
        {
            this.rights = rights.ToList();
        }

        private TemporalRightsSet(List<TemporalRights> rights)
        {
            this.rights = rights;
        }

        public TemporalRightsSet(TemporalRights rights)
        {
            this.rights = new List<TemporalRights>();
            // A null span gives an empty set.
            if (rights != null) this.rights.Add(rights);
        }

        public TemporalRightsSet Sum(TemporalRightsSet childSet)
        {
            // An empty or null child set returns this set itself.
            if (childSet == null || childSet.rights.Count == 0) return this;

            // Results are ordered child span by child span, then by this set's span order;
            // Normalize only merges direct neighbours.
            var results = new List<TemporalRights>();
            foreach (var child in childSet)
                Sum(child, results);
            Normalize(results);
            return new TemporalRightsSet(results);
        }

        private void Sum(TemporalRights child, List<TemporalRights> results)
        {
            results.AddRange(rights.Select(r => r.Sum(child)).Where(r => r != null));
        }

        public bool TryAssertDuringAny(RightsAttribute attribute, DateTime? from, DateTime? to)
        {
            // A missing bound is open; true when any overlapping span has the attribute in its
            // effective rights.
            return rights.Any(r => r.IsIntersecting(from ?? DateTime.MinValue, to ?? DateTime.MaxValue) && r.Effective[attribute]);
        }
        /// <summary>
        /// Compares against the effective rights of the whole set without regard to time: true when
        /// nothing effective in the argument is missing from them.
        /// </summary>
        public bool IsSupersetOf(TemporalRights rights)
        {
            var notEffective = EffectiveRights.Not();
            var bad = notEffective.And(rights.Effective);
            return bad.IsEmpty;
        }
        public TemporalRightsSet Mask(Rights rightsMask)
        {
            // Each span keeps only effective rights also present in the mask, with denied cleared.
            return new TemporalRightsSet(rights.Select(r => new TemporalRights(r.From, r.To, r.Effective.And(rightsMask), Rights.Empty)));
        }
        public TemporalRightsSet Intersect(DateTime from, DateTime to)
        {
            // Spans that do not overlap the range are dropped and the others are clipped.
            return new TemporalRightsSet(rights.Select(r => r.Intersect(from, to)).Where(r => r != null));
        }

        public IEnumerator<TemporalRights> GetEnumerator() { return rights.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return rights.GetEnumerator(); }
        public Rights EffectiveRights
        {
            get
            {
                // ORs the effective rights of every span; an empty set yields Empty.
                Rights result = Rights.Empty;
                for (int i = 0; i < rights.Count; i++)
                    result = result.Or(rights[i].Effective);
                return result;
            }
        }

        /// <summary>
        /// The cast selects the copying IEnumerable constructor rather than the List one.
        /// </summary>
        public static readonly TemporalRightsSet Empty = new TemporalRightsSet((IEnumerable<TemporalRights>)new TemporalRights[0]);
    }
}
