/*
 * Holds the event, result and error that a state machine shares with its state handlers during one
 * event.
 */
using System;

namespace ZenvoVo
{
    public class MachineContext
    {
        object @event, result;
        Exception error;
        public object Event { get { return @event; } set { @event = value; } }
        public object Result { get { return result; } set { result = value; } }
        public Exception Error { get { return error; } set { error = value; } }
    }
}
