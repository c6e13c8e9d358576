/*
 * Wraps a log4net ILog so callers can log at fatal, error, warning, info and debug levels without
 * referencing log4net themselves. The constructor is internal, so instances come from
 * LogHandler.CreateLogger. Verbose, ElapsedTime and Debug all write at log4net's debug level, but
 * only the Debug calls are compiled away in builds without DEBUG. Request and the thread-context
 * methods store values in log4net's per-thread properties, so a request id set by BeginRequest
 * stays with that thread until it is replaced or cleared.
 */
using System;





using System.Diagnostics;

using log4net;



namespace PRITANEX.Logger

{
    public class Log

    {

        ILog instance;



        internal Log(ILog instance)

        {

            this.instance = instance;

        }



        public void Fatal(string message)

        {

            instance.FatalFormat(message);

        }

        public void Fatal(string format, params object[] args)

        {

            instance.FatalFormat(format, args);

        }

        public void Fatal(string message, Exception exception)

        {

            instance.Fatal(message, exception);

        }



        public void Error(string message)

        {

            instance.ErrorFormat(message);

        }

        public void Error(string format, params object[] args)

        {

            instance.ErrorFormat(format, args);

        }

        public void Error(string message, Exception exception)

        {

            instance.Error(message, exception);

        }



        public void Warn(string message)

        {

            instance.WarnFormat(message);

        }

        public void Warn(string format, params object[] args)

        {

            instance.WarnFormat(format, args);

        }

        public void Warn(string message, Exception exception)

        {

            instance.Warn(message, exception);

        }



        public void Info(string message)

        {

            instance.InfoFormat(message);

        }

        public void Info(string format, params object[] args)

        {

            instance.InfoFormat(format, args);

        }



        public void Verbose(string message)

        {

            instance.DebugFormat(message);

        }

        public void Verbose(string format, params object[] args)

        {

            instance.DebugFormat(format, args);

        }

        /// <summary>
        /// Writes at debug level, so ElapsedTime("query", 42) produces "query: 42 ms".
        /// </summary>
        public void ElapsedTime(string name, long milliseconds)

        {

            instance.DebugFormat("{0}: {1} ms", name, milliseconds);

        }



        /// <summary>
        /// Calls to this method are removed at compile time from callers built without DEBUG,
        /// whereas Verbose calls always remain.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]

        public void Debug(string message)

        {

            instance.DebugFormat(message);

        }



        [System.Diagnostics.Conditional("DEBUG")]

        public void Debug(string format, params object[] args)

        {

            instance.DebugFormat(format, args);

        }



        public void BeginRequest()

        {

            this.Request = Guid.NewGuid();

        }



        public Guid? Request

        {

            // Reads the per-thread "req" value and yields null when it is unset or holds something
            // other than a Guid.
            get { return log4net.ThreadContext.Properties["req"] as Guid?; }

            set { log4net.ThreadContext.Properties["req"] = value; }

        }



        public void SetThreadContext(string key, object value)

        {

            log4net.ThreadContext.Properties[key] = value;

        }

        public void ClearThreadContext(string key)

        {

            log4net.ThreadContext.Properties[key] = null;

        }

    }

}
