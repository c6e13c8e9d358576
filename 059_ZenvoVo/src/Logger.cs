using System;
using System.Diagnostics;
using PRITANEX.Logger;

namespace ZenvoVo
{
    /// <summary>
    /// Times a block: WriteTime returns a scope whose Dispose logs the elapsed milliseconds under
    /// the formatted name.
    /// </summary>
    static class Logger
    {
        static readonly Log log = LogHandler.CreateLogger("ZenvoVo");

        public static IDisposable WriteTime(string format, params object[] args)
        {
            return new Scope(args.Length == 0 ? format : string.Format(format, args));
        }

        sealed class Scope : IDisposable
        {
            readonly string name;
            readonly Stopwatch watch = Stopwatch.StartNew();

            public Scope(string name) { this.name = name; }

            public void Dispose()
            {
                log.ElapsedTime(name, watch.ElapsedMilliseconds);
            }
        }
    }
}
