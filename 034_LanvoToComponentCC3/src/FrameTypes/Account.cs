/*
 * Payload layouts for account information: a request with employee id and time, a fixed 41-byte
 * text row, and a reply that holds a list of such rows. The FieldOrder attributes set the order of
 * fields for serialization.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class AccountInfoReq : Payload
    {
        [FieldOrder(1)]
        public UInt32 empId;

        [FieldOrder(2)]
        public UInt32 time;

        public AccountInfoReq() { }

        public override string ToString()
        {
            String str = String.Format("AccountInfoReq(empId:{0})", this.empId);
            return str;
        }
    }


    public class AccountInfoEntryAck : Payload
    {
        const int ACCOUNTINFO_ROW_LEN = 41;

        [FieldOrder(1)]
        public byte[] accountInfoRow = new byte[ACCOUNTINFO_ROW_LEN];

        /// <summary>
        /// String2Byte keeps at most 40 bytes of the text, so the last byte of the row stays as it
        /// was, which is zero in a new entry.
        /// </summary>
        public void SetAccountInfoRow(String row)
        {
            String2Byte(row, accountInfoRow);
        }

        public AccountInfoEntryAck() { }
      
    }

    public class AccountInfoAck : Payload
    {
        [FieldOrder(1)]
        public List<AccountInfoEntryAck> rows;

        public AccountInfoAck() {
            rows = new List<AccountInfoEntryAck>();
        }

    }



}
