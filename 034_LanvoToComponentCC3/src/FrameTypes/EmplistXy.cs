/*
 * Payloads for the employee list reply. Each EmplistEntry pairs an employee id with its sequence
 * number, and EmplistXyAck carries a count and the entries. ToString prints the entries field,
 * which is set apart from list.Count, then one id/seqNo line per list item.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class EmplistEntry : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 seqNo;
    }

    public class EmplistXyAck : Payload
    {
        [FieldOrder(1)]
        public UInt16 entries; 

        [FieldOrder(2)]
        public List<EmplistEntry> list;

        public EmplistXyAck()
        {
            list = new List<EmplistEntry>();
        }

        public override string ToString()
        {
            String str = String.Format("Nr of entries: {0}\n", entries);
            foreach (EmplistEntry e in list)
            {
                str = str + String.Format("empId:{0} - seqNo:{1}\n", e.empId, e.seqNo);
            }

            return str;
        }
    }
}
