using System;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// The server speaks a version of the Bocif service this client cannot use.
    /// </summary>
    public class InvalidServerVersionException : Exception
    {
        public InvalidServerVersionException(string message)
            : base(message)
        {
        }
    }
}
