using System;

namespace LanguageClient.Classes
{
    /// <summary>
    /// A step of a running job (mapping, database sync, export, import), as a line for the log.
    /// </summary>
    public class FlowChangeArgs : EventArgs
    {
        public FlowChangeArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The end of a job, with its closing line for the log.
    /// </summary>
    public class FlowCompleteArgs : EventArgs
    {
        public FlowCompleteArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public delegate void FlowChangeEventHandler(object sender, FlowChangeArgs e);

    public delegate void FlowCompleteEventHandler(object sender, FlowCompleteArgs e);
}
