/*
 * Payload for an employee's cost centre registration. It holds employee id, time, and fixed byte
 * arrays of 9, 4 and 4 bytes for account, team and form, in that field order.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class CostCentreRegistrationReq : Payload
    {
        const int MAX_COST_ACCOUNT_LEN = 9;
        const int MAX_COST_TEAM_LEN = 4;
        const int MAX_COST_FORM_LEN = 4;

        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)] 
        public UInt32 time;

        [FieldOrder(3)] 
        public byte[] account = new byte[MAX_COST_ACCOUNT_LEN];

        [FieldOrder(4)]
        public byte[] team = new byte[MAX_COST_TEAM_LEN];

        [FieldOrder(5)]
        public byte[] form = new byte[MAX_COST_FORM_LEN];

        public override string ToString()
        {
            String str = String.Format("empId:{0} cost centre:{1}", empId, this.account.ToString());
            return str;
        }
    }
}
