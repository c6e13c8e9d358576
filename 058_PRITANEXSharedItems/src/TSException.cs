/*
 * Keeps only the Message of an exception as Text, leaving out its type and inner exceptions.
 * ToString returns that Text.
 */
using System;

namespace PRITANEX.Shared.Items
{
    public class TSException
    {
        public static TSException FromException(Exception e)
        {
            TSException tsException = new TSException();
            tsException.Text = e.Message;
            return tsException;
        }


        public string Text { get; set; }


        public override string ToString()
        {
            return Text;
        }
    }
}
