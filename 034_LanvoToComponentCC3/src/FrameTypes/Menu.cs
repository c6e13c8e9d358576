/*
 * Payloads for lunch menus: a request by 7-byte menu id, and an entry with id, 4-byte alternative,
 * 101-byte text and a price. Each ToString turns the byte fields into text for logging.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class LunchMenuReq : Payload
    {
        [FieldOrder(1)]
        public byte[] menuId = new byte[7]; // MAX_LU_MENUID_LEN is 7

        public override string ToString()
        {
            String str = String.Format("MenuId: {0}", Converter.BytesToString(this.menuId));
            return str;
        }
    }

    public class MenuEntry : Payload
    {
        /// <summary>
        /// LunchMenuReq writes this same menuId length as a literal 7; keep the two equal.
        /// </summary>
        const int MAX_LU_MENUID_LEN = 7;
        const int MAX_LU_MENUALT_LEN = 4;
        const int MAX_LU_TEXT_LEN = 101;

        [FieldOrder(1)]
        public byte[] menuId = new byte[MAX_LU_MENUID_LEN];

        [FieldOrder(2)]
        public byte[] menuAlt = new byte[MAX_LU_MENUALT_LEN];

        [FieldOrder(3)]
        public byte[] text = new byte[MAX_LU_TEXT_LEN];

        [FieldOrder(4)]
        public UInt32 price;

        public override string ToString()
        {
            String str = String.Format("Id:{0} Alt:{1} Text:{2} Price:{3}", Converter.BytesToString(menuId), Converter.BytesToString(menuAlt), Converter.BytesToString(text), price);
            return str;
        }
    }
}
