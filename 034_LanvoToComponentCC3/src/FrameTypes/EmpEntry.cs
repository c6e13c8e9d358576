/*
 * Payload layouts for employee list requests and employee records. EmpListReq and EmpEntryListReq
 * ask for entries, the second by a counted list of ids. Each of the three ListAck classes returns
 * a count plus records of one version. EmpEntryAck_evt is the base record of ids, fixed-length
 * text fields and flags. EmpEntry2Ack_evt adds attendance, and EmpEntry3Ack_evt adds menu, price
 * and rep flags and a second signature, with FieldOrder numbers that continue the parent's. Copy
 * constructors assign fields, so a copy shares its byte arrays with the source.
 */
using System;
using System.Collections.Generic;


namespace LanvoTo.Component.CC3.FrameTypes
{
    public class EmpListReq : Payload
    {
        [FieldOrder(1)]
        public UInt16 entries; // Max no of entries to return

        public override string ToString()
        {
            String str = String.Format("entries {0} (Max no of entries to return)\n", entries);
            return str;
        }
    }

    public class EmpEntryListReq : Payload
    {
        /// <summary>
        /// nrOfEmpIds is set separately from list and is not kept equal to list.Count here.
        /// </summary>
        [FieldOrder(1)]
        public UInt16 nrOfEmpIds;

        [FieldOrder(2)]
        public List<EmpEntryReq> list;

        public EmpEntryListReq()
        {
            list = new List<EmpEntryReq>();
        }

        public override string ToString()
        {
            String str = String.Format("Nr of empIds: {0}\n", nrOfEmpIds);
            foreach (EmpEntryReq e in list)
            {
                str = str + String.Format("empId:{0}\n", e.empId);
            }
            return str;
        }
    }

    public class EmpEntryReq : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;
    }

    public class EmpEntryListAck : Payload
    {
        /// <summary>
        /// nrOf is set separately from list and is not kept equal to list.Count here.
        /// </summary>
        [FieldOrder(1)]
        public UInt16 nrOf;

        [FieldOrder(2)]
        public List<EmpEntryAck_evt> list;
 
        public EmpEntryListAck()
        {
            list = new List<EmpEntryAck_evt>();
        }

        public override string ToString()
        {
	        String str = String.Format("Nr of entries: {0}\n", nrOf);
            foreach (EmpEntryAck_evt e in list)
            {
                str = str + String.Format("{0}\n", e.ToString());
            }
            return str;
        }
    }

    public class EmpEntry2ListAck : Payload
    {
        [FieldOrder(1)]
        public UInt16 nrOf;

        [FieldOrder(2)]
        public List<EmpEntry2Ack_evt> list;

        public EmpEntry2ListAck()
        {
            list = new List<EmpEntry2Ack_evt>();
        }

        public override string ToString()
        {
            String str = String.Format("Nr of entries: {0}\n", nrOf);
            foreach (EmpEntry2Ack_evt e in list)
            {
                str = str + String.Format("{0}\n", e.ToString());
            }
            return str;
        }
    }

    public class EmpEntry3ListAck : Payload
    {
        [FieldOrder(1)]
        public UInt16 nrOf;

        [FieldOrder(2)]
        public List<EmpEntry3Ack_evt> list;

        public EmpEntry3ListAck()
        {
            list = new List<EmpEntry3Ack_evt>();
        }

        public override string ToString()
        {
            String str = String.Format("Nr of entries: {0}\n", nrOf);
            foreach (EmpEntry3Ack_evt e in list)
            {
                str = str + String.Format("{0}\n", e.ToString());
            }
            return str;
        }
    }

    public class EmpEntryAck_evt : Payload
    {
        const int EMP_NAME_LEN = 26;
        const int EMP_EMPNO_LEN = 12;
        const int EMP_CARDNO_LEN = 41;
        const int EMP_SIGNATURE_LEN = 5;
        const int EMP_WORKSYS_1_LEN = 16;
        const int EMP_WORKSYS_X_LEN = 9;
        const int EMP_LAST_REG = 17;
        const int EMP_TERMINALGROUP_LEN = 5;

        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 seqNo;
        
        [FieldOrder(6)]
        public byte cardVer;

        [FieldOrder(8)]
        public byte flex;

        /// <summary>
        /// flexTime and overTime are signed ints, unlike the unsigned ids.
        /// </summary>
        [FieldOrder(9)]
        public int flexTime;

        [FieldOrder(10)]
        public int overTime;

        [FieldOrder(11)]
        public byte memos;

        /// <summary>
        /// These fields are declared after memos but numbered 3 to 5, so once fields are sorted by
        /// FieldOrder, name, empNo and cardNo come between seqNo and cardVer.
        /// </summary>
        [FieldOrder(3)]
        public byte[] name = new byte[EMP_NAME_LEN];

        [FieldOrder(4)]
        public byte[] empNo = new byte[EMP_EMPNO_LEN];

        [FieldOrder(5)] 
        public byte[] cardNo = new byte[EMP_CARDNO_LEN];

        [FieldOrder(7)]
        public byte[] sign = new byte[EMP_SIGNATURE_LEN];

        [FieldOrder(12)]
        public byte[] workSys1 = new byte[EMP_WORKSYS_1_LEN];

        [FieldOrder(13)]
        public byte[] workSys2 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(14)]
        public byte[] workSys3 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(15)]
        public byte[] workSys4 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(16)]
        public byte[] workSys5 = new byte[EMP_WORKSYS_X_LEN];

        [FieldOrder(17)]
        public byte[] lastReg = new byte[EMP_LAST_REG];

        [FieldOrder(18)]
        public byte[] terminalGroup = new byte[EMP_TERMINALGROUP_LEN];

        public EmpEntryAck_evt() { }

        // copy constructor
        public EmpEntryAck_evt(EmpEntryAck_evt entry)
        {
            // Arrays are assigned by reference, so the copy and the source share name, cardNo and
            // the other buffers. For example, SetName on one writes into the other as well.
            this.cardNo = entry.cardNo;
            this.cardVer = entry.cardVer;
            this.empId = entry.empId;
            this.empNo = entry.empNo;
            this.flex = entry.flex;
            this.flexTime = entry.flexTime;
            this.lastReg = entry.lastReg;
            this.memos = entry.memos;
            this.name = entry.name;
            this.overTime = entry.overTime;
            this.seqNo = entry.seqNo;
            this.sign = entry.sign;
            this.terminalGroup = entry.terminalGroup;
            this.workSys1 = entry.workSys1;
            this.workSys2 = entry.workSys2;
            this.workSys3 = entry.workSys3;
            this.workSys4 = entry.workSys4;
            this.workSys5 = entry.workSys5;
        }

        public override string ToString()
        {
            String str = "EmpId: " + this.empId.ToString() + 
                         " EmpNo: " + Converter.BytesToString(this.empNo) +
                         " CardNo: " + Converter.BytesToString(this.cardNo) +
                         " Name: " + Converter.BytesToString(this.name);
            return str;
        }

        /// <summary>
        /// The setters copy text into the existing array through String2Byte, keeping at most its
        /// length minus one, e.g. 25 bytes of a name.
        /// </summary>
        public void SetName(String n)
        {
            String2Byte(n, this.name);
        }

        public void SetEmpNo(String n)
        {
            String2Byte(n, this.empNo);
        }

        public void SetCardNo(String no)
        {
            String2Byte(no, this.cardNo);
        }

        public void SetSign(String s)
        {
            String2Byte(s, this.sign);
        }

        public override int GetHashCode()
        {
            // Each array is folded by XOR of its bytes, and the four results are XORed, e.g. a
            // name of 0x41, 0x42 gives 0x03. All four fields also take part in Equals, so equal
            // records give equal hashes.
            return GetHashCode(this.name) ^ GetHashCode(this.cardNo) ^ GetHashCode(this.empNo) ^ GetHashCode(this.sign);
        }

        public override Boolean Equals(Object obj)
        {
            // obj must be an EmpEntryAck_evt, or the cast throws. Only name, cardNo, empNo, sign,
            // flex, flexTime and lastReg are compared, so records that differ only in empId,
            // seqNo, workSys fields or derived fields compare equal.
            EmpEntryAck_evt b = (EmpEntryAck_evt)obj;
            return (Equals(this.name, b.name) &&
                   Equals(this.cardNo, b.cardNo) &&
                   Equals(this.empNo, b.empNo) &&
                   Equals(this.sign, b.sign) &&
                   Object.Equals(this.flex, b.flex) &&
                   Object.Equals(this.flexTime, b.flexTime) &&
                   Equals(this.lastReg, b.lastReg));
        }

        private Boolean Equals(byte[] a, byte[] b)
        {
            int i;

            if (a.Length != b.Length)
            {
                return false;
            }

            // The scan stops at the first byte that differs: {1,2,3} against {1,9,3} stops at
            // index 1, so the arrays are unequal; equality needs the scan to reach the end.
            for (i = 0; i < a.Length && b[i] == a[i]; i++) ;

            return (i == a.Length);

        }
    }

    public class EmpEntry2Ack_evt : EmpEntryAck_evt    
    {
        /// <summary>
        /// Numbered 19 so it follows the base record's last field, 18.
        /// </summary>
        [FieldOrder(19)]
        public byte attendance;

        public EmpEntry2Ack_evt() { }

        // copy contructor
        public EmpEntry2Ack_evt(EmpEntryAck_evt entry) : base(entry) { }

        // copy contructor
        public EmpEntry2Ack_evt(EmpEntry2Ack_evt entry) : base(entry)
        {
            this.attendance = entry.attendance;
        }

    }

    public class EmpEntry3Ack_evt : EmpEntry2Ack_evt
    {
        const int EMP_SIGNLUNCH_LEN = 5;

        [FieldOrder(20)]
        public byte _flgMenu;

        [FieldOrder(21)]
        public byte _flgPrice;

        [FieldOrder(22)]
        public byte _flgRep;

        [FieldOrder(23)]
        public byte[] _sign = new byte[EMP_SIGNLUNCH_LEN];

        public EmpEntry3Ack_evt() { }

        // copy contructor
        public EmpEntry3Ack_evt(EmpEntry2Ack_evt entry) : base(entry) { }

        // copy contructor
        public EmpEntry3Ack_evt(EmpEntry3Ack_evt entry) : base(entry)
        {
            this._flgMenu = entry._flgMenu;
            this._flgPrice = entry._flgPrice;
            this._flgRep = entry._flgRep;
            // _sign is shared by reference with the source, like the base arrays.
            this._sign = entry._sign;
        }
    }
}
