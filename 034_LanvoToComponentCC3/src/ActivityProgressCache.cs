/*
 * Keeps the latest ActivityProgress for each employee id and pushes a new entry's StartOrTime
 * forward so that entries for the same employee fall in later minutes. A timer fires every three
 * minutes and drops entries whose StartOrTime is more than three minutes old. The timer thread and
 * the callers both lock the same dictionary.
 */
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.CC3
{
    public class ActivityProgressCache
    {
        private Dictionary<int, ActivityProgress> _values;
        private Timer _purgeTimer;

        public ActivityProgressCache()
        {
            _values = new Dictionary<int, ActivityProgress>();
            _purgeTimer = new Timer(60000 * 3);
            _purgeTimer.Elapsed += _purgeTimer_Elapsed;

            _purgeTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread. Each pass removes only entries that were already older than
        /// three minutes at that moment.
        /// </summary>
        private void _purgeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_values)
            {
                var keysToDelete = _values
                .Where(o => o.Value.StartOrTime < DateTime.Now.Subtract(TimeSpan.FromMinutes(3)))
                .Select(k => k.Key).ToList();

                foreach (var key in keysToDelete)
                {
                    _values.Remove(key);
                }
            }
        }

        public ActivityProgress AdjustToCache(int empId, ActivityProgress progress)
        {
            // Each terminal connection calls this on its own thread; the purge takes the same lock.
            lock (_values)
            {
                if (_values.ContainsKey(empId))
                {
                    var old = _values[empId];

                    // For example, if the old entry is 10:05:30 and the new one is 10:05:10, both
                    // truncate to 10:05, so the new entry becomes 10:06:30. The passed-in object
                    // is changed in place and then returned.
                    if (TruncateToMinute(old.StartOrTime) >= TruncateToMinute(progress.StartOrTime))
                    {
                        progress.StartOrTime = old.StartOrTime.AddMinutes(1);
                    }

                    _values[empId] = progress;
                }
                else
                {
                    _values.Add(empId, progress);
                }

                return progress;
            }
        }

        private static DateTime TruncateToMinute(DateTime value)
        {
            // Subtracts the ticks past the whole minute, so 10:05:42.5 becomes 10:05:00.
            return value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMinute));
        }
    }
}
