using System;
using System.Diagnostics;
using System.Globalization;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Timing trace of the clients: WriteTime returns a scope that writes the text and the time it
    /// took to the trace listeners when disposed.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The text of the last timing scope begun, handed on with queued work.
        /// </summary>
        public static object LastTag { get; private set; }

        public static IDisposable WriteTime(string format, params object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            LastTag = text;
            return new TimeScope(text);
        }

        private sealed class TimeScope : IDisposable
        {
            private readonly string text;
            private readonly Stopwatch watch = Stopwatch.StartNew();

            public TimeScope(string text)
            {
                this.text = text;
            }

            public void Dispose()
            {
                watch.Stop();
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} ms", text, watch.ElapsedMilliseconds));
            }
        }
    }
}
