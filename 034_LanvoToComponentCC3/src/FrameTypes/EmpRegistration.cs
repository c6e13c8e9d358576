/*
 * Two payloads with the same layout, employee id then time: one for a registration request and one
 * for a request to allow a registration. ToString shows only the id.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class EmpRegReq : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 time;

        public override string ToString()
        {
            String str = String.Format("empId:{0}", this.empId);
            return str;
        }
    }

    public class AllowEmpRegReq : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 time;

        public override string ToString()
        {
            String str = String.Format("empId:{0}", this.empId);
            return str;
        }
    }
}
