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
        public static IDisposable WriteTime(string format, params object[] args)
        {
            return new TimeScope(args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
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
