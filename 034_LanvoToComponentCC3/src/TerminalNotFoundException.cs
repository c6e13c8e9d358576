// Thrown when a connecting terminal's serial number is not in the terminal register.
namespace LanvoTo.Component.CC3
{
    using System;

    public class TerminalNotFoundException : Exception
    {
        public TerminalNotFoundException(string message)
            : base(message)
        {
        }
    }
}
