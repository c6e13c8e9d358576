using System;
using System.Threading;

namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// A log object.
   /// </summary>
   [Serializable]
   public class LogObject
   {
      /// <summary>
      /// The level of importance of the log entry.
      /// </summary>
      public enum Level
      {
         /// <summary>
         /// None is the first member, so it is the default value of an uninitialized Level field.
         /// </summary>
         None,
         /// <summary>
         /// Fatal or critical.
         /// </summary>
         Fatal,
         /// <summary>
         /// Serious problem that needs to be dealt with.
         /// </summary>
         Serious,
         /// <summary>
         /// Warning.
         /// </summary>
         Warning,
         /// <summary>
         /// Information / significant event.
         /// </summary>
         Info,
         /// <summary>
         /// All sorts of stuff that's generally for debugging purposes.
         /// </summary>
         Debug,
         /// <summary>
         /// The names the configuration program (122) writes for Serious and Warning.
         /// </summary>
         Error = Serious,
         Warn = Warning,
      }

      /// <summary>
      /// All logging bits should be on.
      /// </summary>
      public const ulong LOG_ALL = ~0UL;

      /// <summary>
      /// The log text.
      /// </summary>
      private String m_logText;

      /// <summary>
      /// The date and time the logging operation occurred.
      /// </summary>
      private DateTime m_dateTime;

      /// <summary>
      /// The id of the thread that created the message.
      /// </summary>
      private Int32 m_threadId;

      /// <summary>
      /// The text can be replaced after construction, but the time and thread id stay as they were
      /// when the object was created.
      /// </summary>
      public String text
      {
         get
         {
            return m_logText;
         }
         set
         {
            m_logText = value;
         }
      }

      public DateTime dateTime
      {
         get
         {
            return m_dateTime;
         }
      }

      public Int32 threadId
      {
         get
         {
            return m_threadId;
         }
      }

      /// <summary>
      /// Creates a log object.
      /// </summary>
      /// <param name="logText">The text that represents the log object.</param>
      public LogObject(String logText)
      {
         m_logText = logText;
         // This is local time, not UTC, so entries that come from different computers reflect each
         // machine's own clock and time zone.
         m_dateTime = DateTime.Now;
         // This is the managed thread id of the creating thread, which may differ from the thread
         // that later logs or serializes the entry.
         m_threadId = Thread.CurrentThread.ManagedThreadId;
      }

   }
}
