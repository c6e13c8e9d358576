// Timing log of one handler operation: gathers named timer values and writes them to the log.
using System;
using System.Collections.Generic;
using PRITANEX.Logger;

namespace LanvoTo.WebTime.Bocif
{
    public class Loggable
    {
        private static Log log = LogHandler.CreateLogger("timing");

        private readonly string resourceName;
        private readonly Dictionary<string, object> timerData = new Dictionary<string, object>();

        private Loggable(string resourceName)
        {
            this.resourceName = resourceName;
        }

        /// <summary>
        /// The log for the handler running now; null when there is none.
        /// </summary>
        public static Loggable ForCurrentResource(object entityHandler)
        {
            return entityHandler == null ? null : new Loggable(entityHandler.GetType().Name);
        }

        public void AddTimerData(IDictionary<string, object> data)
        {
            foreach (var pair in data)
                timerData[pair.Key] = pair.Value;
        }

        public void Log()
        {
            foreach (var pair in timerData)
                log.ElapsedTime(resourceName + "." + pair.Key, Convert.ToInt64(pair.Value));
        }
    }
}
