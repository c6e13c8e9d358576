/*
 * Wraps one text message as EventArgs data for raising events.
 */
using System;

namespace LanvoTo.Export.File
{
    public class ExportStatusEventArgs : EventArgs
    {
        public ExportStatusEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The public setter lets the message be replaced after construction.
        /// </summary>
        public string Message { get; set; }
    }
}
