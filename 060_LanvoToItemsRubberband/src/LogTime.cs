using PRITANEX.Logger;
using System;
using System.Diagnostics;

namespace LanvoTo.Items.Rubberband
{
    /// <summary>
    /// This class helps to log the time usage 
    /// </summary>
    public class LogTime : IDisposable
    {
        private static Log log = PRITANEX.Logger.LogHandler.CreateLogger("SimpleClientInterface");
        private string name;
        private Stopwatch debugTimer;

        public LogTime(string name)
        {
            this.name = name;
            // Timing starts at construction, so a using block measures from creation until
            // Dispose.
            this.debugTimer = Stopwatch.StartNew();
        }

        /// <summary>
        /// Creates a elapsed time logger
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IDisposable Create(string name)
        {
            return new LogTime(name);
        }

        public void Dispose()
        {
            // A null or empty name falls back to the label LogTime, so the entry still has a
            // readable name.
            if(string.IsNullOrEmpty(name))
                log.ElapsedTime("LogTime", debugTimer.ElapsedMilliseconds);
            else
                log.ElapsedTime(name, debugTimer.ElapsedMilliseconds);
        }
    }
}
