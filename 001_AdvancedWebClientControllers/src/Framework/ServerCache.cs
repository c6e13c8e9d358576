using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace AdvancedWebClient.Framework
{
    /// <summary>
    /// What the schedule actions last loaded for a signed-in employee, kept between requests.
    /// </summary>
    public class ServerCache
    {
        private static readonly Dictionary<int, ServerCache> caches = new Dictionary<int, ServerCache>();

        public static ServerCache GetCache(int employeeId)
        {
            lock (caches)
            {
                ServerCache cache;
                if (!caches.TryGetValue(employeeId, out cache))
                    caches[employeeId] = cache = new ServerCache();
                return cache;
            }
        }

        public ViewPeriod CurrentViewPeriod { get; set; }
        public Employee CurrentEmployee { get; set; }
        public ResourceMembership CurrentResourceMembership { get; set; }

        /// <summary>The absence types a planned absence may be saved with.</summary>
        public List<ScheduleIntervalType> CurrentAbsenceTypes { get; set; } = new List<ScheduleIntervalType>();

        /// <summary>The intervals of the employment's planned absence schedule.</summary>
        public List<ScheduleInterval> CurrentAbsenceIntervals { get; set; } = new List<ScheduleInterval>();
    }
}
