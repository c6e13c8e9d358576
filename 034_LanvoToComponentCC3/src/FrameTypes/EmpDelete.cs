/*
 * Payload that carries the employee id to delete, with log text from ToString.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class EmpDelete : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;
             
        public override string ToString()
        {
            return String.Format("Deleting empId: {0}", this.empId);
        }
    }
}
