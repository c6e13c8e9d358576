/*
 * Payload layouts for a list of culture codes. Each CultureEntry holds one 16-bit code, and
 * CultureList carries prog, a count and the entries. ToString prints the header and then each code
 * in hexadecimal, one per line.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class CultureEntry : Payload
    {
        [FieldOrder(1)]
        public UInt16 culture;

        public CultureEntry() { }

        public override string ToString()
        {
            String str = String.Format("{0:X}", this.culture);
            return str;
        }
    }

    public class CultureList : Payload
    {
        const UInt16 MAX_CULTURES = 10;

        [FieldOrder(1)]
        public UInt16 prog;

        /// <summary>
        /// nrCultures is set separately from list and is not taken from list.Count in this class.
        /// </summary>
        [FieldOrder(2)]
        public UInt16 nrCultures;

        [FieldOrder(3)]
        public List<CultureEntry> list;

        public CultureList()
        {
            list = new List<CultureEntry>();
        }

        public override string ToString()
        {
            String str = String.Format("Prog:{0} #:{1}\n", prog, nrCultures);

            foreach (var c in this.list)
            {
                str = str + c.ToString() + "\n";
            }

            return str;
        }
    }
}
