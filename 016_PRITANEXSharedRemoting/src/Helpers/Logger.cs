/*
 * Collects debug log messages. The static Write methods format their arguments and pass the text
 * to one shared instance, which is created when the class is first used. That instance calls its
 * own handler, if one is attached, and then queues the text with a level prefix under a lock. A
 * background thread takes entries off the queue under the same lock and sleeps whenever the queue
 * is empty. LogTimer times the span from its construction to Dispose and logs it at Verbose level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRITANEX.Shared.Remoting.Helpers {
	public delegate void LoggingHandler(TraceLevel level, string text);

	class Logger {
		class LogTimer : IDisposable {
			private Logger logger;
			private string text;
			private Stopwatch stopwatch;

			public LogTimer(Logger logger, string text) {
				this.logger = logger;
				this.text = text;

				this.stopwatch = Stopwatch.StartNew();
			}

			public void Dispose() {
				// The elapsed time is appended with two decimals; for example, 12.3456 ms is
				// logged as "text [12.35ms]".
				logger.Write(TraceLevel.Verbose, text + String.Format(" [{0:0.00}ms]", stopwatch.Elapsed.TotalMilliseconds));
			}
		}

		/// <summary>
		/// Created when the class is first used; its constructor starts the background worker
		/// thread.
		/// </summary>
		private static Logger instance = new Logger();


		public static System.IDisposable WriteTime(string format, params object[] args) {
			return null;
		}

		public static event LoggingHandler Logging {
			add { }
			remove { }
		}

		/// <summary>
		/// Indexed by the numeric TraceLevel value: Error is 1 and gives "ERROR: ", Verbose is 4
		/// and gives "VERBOSE: ", and Off (0) gives an empty prefix.
		/// </summary>
		private static readonly string[] logLevel = new string[] { "", "ERROR: ", "WARNING: ", "INFO: ", "VERBOSE: " };

		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteVerbose(string format, params object[] args) {
			instance.Write(TraceLevel.Verbose, string.Format(format, args));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteInfo(string format, params object[] args) {
			instance.Write(TraceLevel.Info, string.Format(format, args));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteWarning(string format, params object[] args) {
			instance.Write(TraceLevel.Warning, string.Format(format, args));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteError(string format, params object[] args) {
			instance.Write(TraceLevel.Error, string.Format(format, args));
		}

		private event LoggingHandler logging;
		Thread logThread;
		Queue<string> logQueue;

		Logger() {
			logQueue = new Queue<string>();
			logThread = new Thread(LogWorker);
			// As a background thread, the infinite worker loop does not keep the process alive on
			// exit.
			logThread.IsBackground = true;
			logThread.Start();
		}

		void Write(TraceLevel level, string text) {

			// Copying the event to a local first means a handler removed during the check cannot
			// leave a null to be invoked.
			var handler = logging;
			if (handler != null)
				handler(level, text);

			lock (logQueue) {
				logQueue.Enqueue(logLevel[(int)level] + text);
			}
		}

		private void LogWorker() {
			string next = null;
			while (true) {
				lock (logQueue) {
					if (logQueue.Count > 0) {
						next = logQueue.Dequeue();
					}
					else {
						next = null;
					}
				}

				// Sleeping 50 ms only when nothing was dequeued keeps an idle worker from
				// spinning, while a busy queue is drained without pausing.
				if (next == null) Thread.Sleep(50);
			}
		}
	}
}
