/*
 * Payload for a work registration: employee id, time, five work-system codes (the first 16 bytes,
 * the rest 9), and a 6-byte work number.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class WorkRegReq : Payload
    {
        const int EMP_WORKSYS_1_LEN = 16;
        const int EMP_WORKSYS_X_LEN = 9;
        const int EMP_WORKSYS_NUM_LEN = 6;

        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 time;

        [FieldOrder(3)]
        public byte[] workSys1 = new byte[EMP_WORKSYS_1_LEN];

        [FieldOrder(4)]
        public byte[] workSys2 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(5)]
        public byte[] workSys3 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(6)]
        public byte[] workSys4 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(7)]
        public byte[] workSys5 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(8)]
        public byte[] workNumber = new byte[EMP_WORKSYS_NUM_LEN];

        public override string ToString()
        {
            // Gives the base text "<No payload>".
            return base.ToString();
        }

        /// <summary>
        /// Returns the filled work-system fields in order and stops at the first whose first byte
        /// is zero. With workSys1 and workSys2 set and workSys3 empty, it returns two arrays even
        /// if workSys4 is filled. As an iterator, it checks the arrays during enumeration, not when
        /// called.
        /// </summary>
        public IEnumerable<byte[]> Concept()
        {
            if (workSys1[0] != 0)
            {
                yield return workSys1;
                if (workSys2[0] != 0)
                {
                    yield return workSys2;
                    if (workSys3[0] != 0)
                    {
                        yield return workSys3;
                        if (workSys4[0] != 0)
                        {
                            yield return workSys4;
                            if (workSys5[0] != 0)
                            {
                                yield return workSys5;
                            }
                        }
                    }
                }
            }
        }
    }
}
