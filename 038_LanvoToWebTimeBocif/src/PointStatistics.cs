/*
 * Measures consecutive named intervals: Start begins timing, each Record stores the time since the
 * previous mark under a name and restarts the stopwatch, and ToString reports the sum and every
 * interval. Start must be called before the first Record, which reads the stopwatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace LanvoTo.WebTime.Bocif {
    public class PointStatistics {
        private Stopwatch stopwatch;
        private List<KeyValuePair<string, TimeSpan>> points;

        public PointStatistics() {
            points = new List<KeyValuePair<string, TimeSpan>>();
        }

        public void Start() {
            stopwatch = Stopwatch.StartNew();
        }

        public void Record(string name) {
            points.Add(new KeyValuePair<string, TimeSpan>(name, stopwatch.Elapsed));
            stopwatch = Stopwatch.StartNew();
        }

        public override string ToString() {
            var sb = new StringBuilder();
            TimeSpan total = TimeSpan.Zero;
            foreach (var kvp in points) {
                if (sb.Length > 0) sb.Append(" ");
                sb.AppendFormat("{0}:{1:0.}", kvp.Key, kvp.Value.TotalMilliseconds);
                total += kvp.Value;
            }
            // Milliseconds are rounded to whole numbers by the "0." format, so points a:12 and
            // b:30 give "42 [a:12 b:30]"; with no points the result is "0 []".
            return string.Format("{0:0.} [{1}]", total.TotalMilliseconds, sb);
        }
    }
}
