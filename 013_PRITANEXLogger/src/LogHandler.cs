using System;



using System.Xml;

using System.Reflection;

using System.Diagnostics;



namespace PRITANEX.Logger

{
    /// <summary>

    /// Static log class used to let other libraies log without depending on log4net.

    /// </summary>

    public static class LogHandler

    {

        /// <summary>

        /// Configures logging using log4net.

        /// </summary>

        /// <param name="configuration">Log4net configuration file.</param>

        public static void Configure(string configuration)

        {

            // Every setup failure ends here and is only reported to the event log, so a bad
            // configuration never throws to the caller.
            try

            {

                // A null configuration leaves log4net unconfigured and only writes a warning.
                if (configuration == null)

                {

                    EventLog.WriteEntry("webTime", "Logging not configured, please reconfigure using WebTimeConfig", EventLogEntryType.Warning);

                }

                else

                {

                    XmlDocument doc = new XmlDocument();

                    // Invalid XML throws here, before log4net is touched, and is reported by the
                    // catch below.
                    doc.LoadXml(configuration);



                    log4net.Config.XmlConfigurator.Configure(doc.DocumentElement);



                    // Sets a global fallback for the "req" property; a value set with
                    // Log.BeginRequest in ThreadContext takes precedence on that thread.
                    log4net.GlobalContext.Properties["req"] = new Guid();

                }

            }

            catch (Exception e)

            {

                // Writing to the event log can fail too, for example when the source cannot be
                // created, and that error is swallowed.
                try

                {

                    EventLog.WriteEntry("webTime", "Error configuring logging, see exception for details. \r\n" + e.ToString(), EventLogEntryType.Error);

                }

                catch { }

            }

        }



        /// <summary>

        /// Creates a new logger.

        /// </summary>

        /// <param name="name">Name of the logger.</param>

        /// <returns>

        /// A logger object that is not null.

        /// </returns>

        public static Log CreateLogger(string name)

        {

            // Because ValidateLoggerName is [Conditional("DEBUG")], this call is compiled away in
            // release builds, so only debug builds check registration.
            ValidateLoggerName(name);

            return new Log(log4net.LogManager.GetLogger(name));

        }



        /// <summary>

        /// Validates the name of the logger. It should be registered in the AssemblyInfo.cs file.

        /// </summary>

        /// <param name="name">Name of the logger.</param>

        [Conditional("DEBUG")]

        private static void ValidateLoggerName(string name)

        {

            // Frame 0 is this method, 1 is CreateLogger and 2 is its caller, so the names come
            // from the calling assembly's Register attributes. Adding another wrapper method
            // changes which frame is needed.
            string[] names = RegisterAttribute.FromAssembly(new StackTrace(false).GetFrame(2).GetMethod().Module.Assembly);



            foreach (string n in names)

            {

                // The comparison is case-sensitive, so "Data" does not match "data".
                if (string.Compare(n, name, false) == 0)

                {

                    return;

                }

            }



            throw new ArgumentException(string.Format("Unknown logger. Please add the following attribute to AssemblyInfo.cs; [assembly: PRITANEX.Logger.Register(\"{0}\")]", name));

        }

    }

}
