/*
 * Event data that hands subscribers the XML elements of a received message; GetData returns the
 * array given at construction.
 */
using System;
using System.Xml;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class MessageRecievedEventArgs : EventArgs
    {
        XmlElement[] data;

        internal MessageRecievedEventArgs(XmlElement[] data)
        {
            this.data = data;
        }

        public XmlElement[] GetData()
        {
            return data;
        }
    }
}
