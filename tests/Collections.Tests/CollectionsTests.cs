/*
 * Exercises the collection helpers through small concrete cases: dependency ordering over chars
 * described by the nested Deps comparer, shuffling, an expiring cache, a blocking queue with
 * timeout and cancel, a parent-keyed tree, enum translation and parsing, grouping dictionaries,
 * and set diffs under each duplicate policy, including one where overlapping spans pair up. Each
 * test builds its own inputs, so no state is shared between tests. The queue, cache and shuffle
 * tests run real threads and sleeps, and their assertions rely on the waits being long enough for
 * the other side to act first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRITANEX.Collections;
using Xunit;

// This file imports System.Linq and PRITANEX.Collections side by side, as many callers do; it
// compiling is the check that the two sets of helpers do not make calls ambiguous.
namespace Collections.Tests
{
    public class CollectionsTests
    {
        /// <summary>Items are chars; a char depends on the chars listed for it.</summary>
        class Deps : IDependencyComparer<char>
        {
            /// <summary>
            /// Maps an item to the string of chars it depends on; a char missing from the map has
            /// no dependencies.
            /// </summary>
            readonly Dictionary<char, string> map;
            public Deps(Dictionary<char, string> map) { this.map = map; }
            /// <summary>
            /// The dependency string itself serves as the char sequence, and a missing key yields
            /// an empty one.
            /// </summary>
            public IEnumerable<char> GetDependencies(char item) { string d; return map.TryGetValue(item, out d) ? d : ""; }
            public bool Equals(char x, char y) { return x == y; }
            public int GetHashCode(char c) { return c; }
        }

        [Fact]
        public void DependencyResolver_OrdersEachItemAfterItsDependencies()
        {
            // a needs b and c, b needs c, and d needs x, which is not among the inputs.
            var deps = new Deps(new Dictionary<char, string> { { 'a', "bc" }, { 'b', "c" }, { 'd', "x" } });
            // Expected "cbad": c needs nothing, b follows c, a follows both, and d still comes out
            // although x is never supplied, so a dependency outside the input neither appears in
            // the result nor stops the ordering.
            Assert.Equal("cbad", new string("abcd".ToCharArray().OrderByDependency(deps).ToArray()));
            // The dependents of 'c' are b and a (directly and through b) plus 'c' itself, never d;
            // sorting and reversing makes the check independent of the order they are produced in.
            Assert.Equal("cba", new string('c'.GetDependents("abcd".ToCharArray(), deps).OrderBy(c => c).Reverse().ToArray()));
        }

        [Fact]
        public void Shuffle_MadeOnOneThreadEnumeratesOnAnother()
        {
            // Shuffle is called on the test thread, but its result is enumerated only on a second
            // thread.
            var shuffled = new[] { 1, 2, 3 }.Shuffle();
            int[] items = null;
            Exception error = null;
            // The exception is caught inside the thread because one escaping a raw thread would
            // end the test process instead of failing this test.
            var thread = new Thread(() => { try { items = shuffled.ToArray(); } catch (Exception e) { error = e; } });
            thread.Start();
            thread.Join();
            Assert.Null(error);
            // The order is random, so the result is sorted before comparing; it must still hold
            // each input exactly once.
            Assert.Equal(new[] { 1, 2, 3 }, items.OrderBy(i => i).ToArray());
        }

        [Fact]
        public void DependencyResolver_CircularDependencyThrowsWhenVerified()
        {
            // A three-item cycle: a needs b, b needs c, c needs a.
            var deps = new Deps(new Dictionary<char, string> { { 'a', "b" }, { 'b', "c" }, { 'c', "a" } });
            // Building the ordered sequence throws nothing; the cycle is reported only when it is
            // enumerated.
            var lazy = "abc".ToCharArray().OrderByDependency(deps);
            Assert.Throws<CircularDependencyException>(() => lazy.ToList());
            // VerifyDependencies reports the same cycle at once, with no enumeration by the
            // caller.
            Assert.Throws<CircularDependencyException>(() => "abc".ToCharArray().VerifyDependencies(deps));
        }

        [Fact]
        public void ExpiringCache_EvictsEntriesUnusedForTheTimeout()
        {
            // Entries expire after 500 ms without use; keys are compared ordinally.
            var cache = new ExpiringCache<string, int>(TimeSpan.FromMilliseconds(500), StringComparer.Ordinal);
            cache.Add("a", 1);
            cache.Add("b", 2);
            // Removal takes effect at once, apart from any timeout.
            cache.Remove("b");
            int v;
            Assert.True(cache.TryGetValue("a", out v));
            Assert.Equal(1, v);
            Assert.False(cache.TryGetValue("b", out v));
            // Three times the timeout passes with no access, leaving margin for when eviction
            // runs.
            Thread.Sleep(1500);
            // 'a' was last read before the sleep, so 1500 ms without use is enough for it to be
            // gone.
            Assert.False(cache.TryGetValue("a", out v));
        }

        [Fact]
        public void ConcurrentQueue_ReaderBlocksUntilAnItemArrives()
        {
            // System.Collections.Concurrent is not imported, so this is the library's own queue,
            // the one with timeouts and Cancel.
            var queue = new ConcurrentQueue<int>();
            var writer = new Thread(() => { Thread.Sleep(100); queue.Enqueue(7); });
            writer.Start();
            int item;
            // The writer waits 100 ms before enqueuing, so this call must block until the item
            // arrives rather than return false on the empty queue.
            Assert.True(queue.TryDequeue(out item));
            Assert.Equal(7, item);
            writer.Join();
        }

        [Fact]
        public void ConcurrentQueue_TimeoutAndCancelReturnFalse()
        {
            int item;
            // With a 50 ms timeout and nothing ever enqueued, the wait ends with false.
            Assert.False(new ConcurrentQueue<int>(TimeSpan.FromMilliseconds(50)).TryDequeue(out item));
            var queue = new ConcurrentQueue<int>();
            var canceller = new Thread(() => { Thread.Sleep(100); queue.Cancel(); });
            canceller.Start();
            // This queue has no timeout, so only the Cancel issued after 100 ms ends the wait; the
            // result is false and IsCancelled is set.
            Assert.False(queue.TryDequeue(out item));
            Assert.True(queue.IsCancelled);
            canceller.Join();
        }

        [Fact]
        public void ConcurrentQueue_ItemTakenAtOnceLeavesNoSignalForTheNextWait()
        {
            // The 5-second timeout bounds the test if the second wait never sees its item.
            var queue = new ConcurrentQueue<int>(TimeSpan.FromSeconds(5));
            queue.Enqueue(1);
            int item;
            Assert.True(queue.TryDequeue(out item));
            var writer = new Thread(() => { Thread.Sleep(200); queue.Enqueue(2); });
            writer.Start();
            // The writer enqueues 2 only after 200 ms; the earlier enqueue must leave nothing that
            // wakes this call to an empty queue, so it has to wait and return the new item.
            Assert.True(queue.TryDequeue(out item));
            Assert.Equal(2, item);
            writer.Join();
        }

        [Fact]
        public void ConcurrentQueue_CancelReleasesEveryBlockedReader()
        {
            var queue = new ConcurrentQueue<int>();
            // Three readers block on an empty queue; as background threads, one that never wakes
            // cannot keep the process alive.
            var readers = Enumerable.Range(0, 3).Select(i => new Thread(() => { int item; queue.TryDequeue(out item); }) { IsBackground = true }).ToList();
            readers.ForEach(r => r.Start());
            // The pause lets all three readers reach their wait before Cancel.
            Thread.Sleep(200);
            queue.Cancel();
            // Each reader gets up to 5 seconds to finish; All stops at the first one that does
            // not.
            Assert.True(readers.All(r => r.Join(TimeSpan.FromSeconds(5))));
        }

        [Fact]
        public void DependencyResolver_OrderedSequenceCanBeEnumeratedAgain()
        {
            var deps = new Deps(new Dictionary<char, string> { { 'a', "bc" }, { 'b', "c" } });
            var ordered = "abc".ToCharArray().OrderByDependency(deps);
            Assert.Equal("cba", new string(ordered.ToArray()));
            // A second enumeration of the same sequence gives the same order, so the result can be
            // kept and reused.
            Assert.Equal("cba", new string(ordered.ToArray()));
        }

        [Fact]
        public void Tree_BuiltFromParentKeysGivesPathsAndDescendants()
        {
            // Rows are (key, parent key, value): A sits under the root key 0, B and D under A, and
            // C under B.
            var rows = new[] { Tuple.Create(1, 0, "A"), Tuple.Create(2, 1, "B"), Tuple.Create(3, 2, "C"), Tuple.Create(4, 1, "D") };
            // Selectors for key, parent and value, then the root's own key and value.
            var tree = rows.AsTree(r => r.Item1, r => r.Item2, r => r.Item3, 0, "root");
            // These flags include the node itself and leave out the root, giving the path from the
            // top down: A, B, C.
            Assert.Equal(new[] { "A", "B", "C" }, tree.GetPath(3, true, false).ToArray());
            // The opposite flags drop C and put "root" first.
            Assert.Equal(new[] { "root", "A", "B" }, tree.GetPath(3, false, true).ToArray());
            // Descendants of A reach every level (C is a grandchild) and leave out A itself; their
            // order is not fixed, so they are sorted.
            Assert.Equal(new[] { "B", "C", "D" }, tree.GetDescendants(1, false).OrderBy(s => s).ToArray());
            Assert.Equal("C", tree.GetValueOrNull(3));
            Assert.Null(tree.GetValueOrNull(9));
            // Parent key 5 is not in the tree, so the add is refused.
            Assert.Throws<ArgumentException>(() => tree.Add(9, 5, "E"));
            // Unlike GetValueOrNull, GetChildren throws for an unknown key.
            Assert.Throws<ArgumentOutOfRangeException>(() => tree.GetChildren(9));
        }

        /// <summary>
        /// Red and Green have different numeric values in Colour and Farbe, so only matching by
        /// name gives the expected results; Short lacks Green.
        /// </summary>
        enum Colour { Red, Green }
        enum Farbe { Green, Red }
        enum Short { Red }

        [Fact]
        public void EnumTranslator_MapsValuesByNameBothWays()
        {
            var t = new EnumTranslator<Colour, Farbe>();
            Assert.Equal(Farbe.Red, t.Translate(Colour.Red));
            Assert.Equal(Colour.Green, t.Translate(Farbe.Green));
            // A name with no counterpart fails the constructor, before any translation.
            Assert.Throws<ArgumentException>(() => new EnumTranslator<Colour, Short>());
        }

        [Fact]
        public void EnumParser_ParsesMemberNamesWithChosenCaseRule()
        {
            Colour c;
            // The flag true ignores case, so "gREEN" parses.
            Assert.True(new EnumParser<Colour>(true).TryParse("gREEN", out c));
            Assert.Equal(Colour.Green, c);
            Assert.False(new EnumParser<Colour>(false).TryParse("green", out c));
            // A null string gives false, not an exception.
            Assert.False(new EnumParser<Colour>(true).TryParse(null, out c));
            Assert.Equal(new[] { Colour.Red, Colour.Green }, new EnumParser<Colour>(false).Values.ToArray());
        }

        [Fact]
        public void Index_GroupsEveryItemAndIndexDistinctKeepsTheLast()
        {
            var words = new[] { "ant", "bee", "asp", "cat" };
            // Every word is kept, grouped under its first letter in input order.
            ListDictionary<char, string> byLetter = words.Index(w => w[0]);
            Assert.Equal(new[] { "ant", "asp" }, byLetter['a']);
            Assert.Equal(new[] { "ant", "asp" }, byLetter.GetArrayOrEmpty('a'));
            // A missing key gives an empty array here and null from TryGetValue2.
            Assert.Empty(byLetter.GetArrayOrEmpty('z'));
            Assert.Null(byLetter.TryGetValue2('z'));
            // Count is the number of distinct keys (a, b, c), not of the four words.
            Assert.Equal(3, words.Index(w => w[0], w => w.Length).Count);
            // IndexDistinct keeps one value per key, the last: "asp" replaces "ant".
            Assert.Equal("asp", words.IndexDistinct(w => w[0])['a']);
            // The comparer comes first; keys are the upper-cased first letter and values the first
            // letter as written, so "bee" is found under "B" as "b".
            Assert.Equal("b", words.IndexDistinct(StringComparer.OrdinalIgnoreCase, w => w.Substring(0, 1).ToUpper(), w => w.Substring(0, 1))["B"]);
            // A null source gives null from both helpers instead of throwing.
            Assert.Null(((string[])null).Index(w => w[0]));
            Assert.Null(((string[])null).IndexDistinct(w => w[0], w => w));
            var pairs = new[] { KeyValuePair.New("x", 1), KeyValuePair.New("yy", 2), KeyValuePair.New("x", 3) };
            // The selector gets each pair's key string: "x" has length 1 and gathers the values 1
            // and 3, while "yy" goes under 2.
            Assert.Equal(new[] { 1, 3 }, pairs.ToListDictionary(k => k.Length)[1]);
            // Each item supplies a set of keys; only "ant" supplies any, so the keys are x and y
            // in that order.
            Assert.Equal(new[] { 'x', 'y' }, words.IndexKeySet(w => w == "ant" ? new[] { 'x', 'y' } : new char[0], w => w).Keys.ToArray());
        }

        [Fact]
        public void HashSetDictionary_RemovingTheLastValueDropsTheKey()
        {
            var d = new HashSetDictionary<int, string>();
            Assert.True(d.Add(1, "a"));
            Assert.False(d.Add(1, "a"));
            d.Add(1, "b");
            Assert.True(d.RemoveValue(1, "a"));
            Assert.True(d.ContainsKey(1));
            // Removing the last value also drops the key, and a further removal returns false.
            Assert.True(d.RemoveValue(1, "b"));
            Assert.False(d.ContainsKey(1));
            Assert.False(d.RemoveValue(1, "b"));
        }

        [Fact]
        public void SetComparer_SplitsTheSetsIntoAddedRemovedAndEqual()
        {
            // Current ints are keyed by themselves and updated strings by parsing; 4 exists only
            // in updated, 2 only in current, and 3 and 1 in both.
            var diff = SetComparer.Create(new[] { 1, 2, 3 }, new[] { "3", "4", "1" }, c => c, u => int.Parse(u), EqualityComparer<int>.Default, DuplicatePolicy.Ignore);
            Assert.Equal(new[] { "4" }, diff.Added.ToArray());
            Assert.Equal(new[] { 2 }, diff.Removed.ToArray());
            // Matched pairs follow the order of the updated sequence: 3, then 1.
            Assert.Equal(new[] { "3:3", "1:1" }, diff.Equal.Select(p => p.Current + ":" + p.Updated).ToArray());
        }

        [Theory]
        [InlineData(DuplicatePolicy.Ignore, "1a", "", "")]
        [InlineData(DuplicatePolicy.MarkAsRemoved, "1a", "1b", "")]
        [InlineData(DuplicatePolicy.Last, "1b", "", "")]
        [InlineData(DuplicatePolicy.Replace, "1b", "", "")]
        [InlineData(DuplicatePolicy.Separate, "1a", "", "")]
        public void SetComparer_DuplicatePolicyDecidesWhatHappensToRepeatedKeys(DuplicatePolicy policy, string matched, string removed, string added)
        {
            // Both current items share key '1', as do both updated items, so every policy meets
            // duplicates on both sides.
            var diff = SetComparer.Create(new[] { "1a", "1b" }, new[] { "1", "1" }, c => c[0], u => u[0], EqualityComparer<char>.Default, policy);
            // Only Separate pairs both current items, each with one updated "1"; the rest leave
            // one match: Ignore and MarkAsRemoved keep "1a", Last and Replace keep "1b", and only
            // MarkAsRemoved reports "1b" as removed. Nothing is ever added.
            if (policy == DuplicatePolicy.Separate)
                Assert.Equal(new[] { "1a", "1b" }, diff.Equal.Select(p => p.Current).ToArray());
            else
                Assert.Equal(matched, diff.Equal.Single().Current);
            Assert.Equal(removed, string.Concat(diff.Removed));
            Assert.Equal(added, string.Concat(diff.Added));
            // ThrowException refuses duplicate current keys even with no updated items.
            Assert.Throws<ArgumentException>(() => SetComparer.Create(new[] { "1a", "1b" }, new string[0], c => c[0], u => u[0], EqualityComparer<char>.Default, DuplicatePolicy.ThrowException));
        }

        /// <summary>Spans (start, end): equal when identical, matching when they overlap.</summary>
        class Spans : IOverlappingEqualityComparer<Tuple<int, int>>
        {
            /// <summary>
            /// Touching ends do not overlap: (8,12) against (13,15) gives -1 since 12 &lt;= 13,
            /// while (8,12) against (10,12) gives 0.
            /// </summary>
            public int CompareOverlap(Tuple<int, int> a, Tuple<int, int> b) { return a.Item2 <= b.Item1 ? -1 : b.Item2 <= a.Item1 ? 1 : 0; }
            public bool Equals(Tuple<int, int> x, Tuple<int, int> y) { return x.Equals(y); }
            /// <summary>
            /// Every span hashes alike, so equality rests wholly on Equals, which needs identical
            /// bounds.
            /// </summary>
            public int GetHashCode(Tuple<int, int> obj) { return 0; }
        }

        [Fact]
        public void OverlappingSetComparer_PairsOverlappingSpansAsUpdated()
        {
            var current = new[] { Tuple.Create(8, 12), Tuple.Create(13, 15) };
            var updated = new[] { Tuple.Create(10, 12), Tuple.Create(16, 17) };
            var diff = OverlappingSetComparer.Create(current, updated, c => c, u => u, new Spans(), DuplicatePolicy.Separate);
            // (8,12) and (10,12) overlap without being equal, so they form the single updated
            // pair.
            var pair = diff.Updated.Single();
            Assert.Equal(Tuple.Create(8, 12), pair.Current);
            Assert.Equal(Tuple.Create(10, 12), pair.Updated);
            // (13,15) overlaps neither updated span (12 <= 13 and 15 <= 16), so it is removed and
            // (16,17) is added.
            Assert.Equal(new[] { Tuple.Create(13, 15) }, diff.Removed.ToArray());
            Assert.Equal(new[] { Tuple.Create(16, 17) }, diff.Added.ToArray());
        }

        [Fact]
        public void LinqNamedHelpers_WithoutSystemLinqKeepTheirOwnRules()
        {
            int[] none = null;
            // Calling these as static methods keeps System.Linq out of the choice; a null source
            // counts as zero instead of throwing.
            Assert.Equal(0, EnumerableExtensions.Count(none));
            // A null first sequence acts as empty.
            Assert.Equal(new[] { 1, 2 }, EnumerableExtensions.Union(none, new[] { 1, 2 }).ToArray());
            var list = new List<int> { 1 };
            // A source that is already a List comes back as the same instance.
            Assert.Same(list, EnumerableExtensions.ToList(list));
            // Int sums come back as long: twice int.MaxValue is 4294967294, with no overflow.
            Assert.Equal(4294967294L, EnumerableExtensions.Sum(new[] { int.MaxValue, int.MaxValue }));
        }
    }
}
