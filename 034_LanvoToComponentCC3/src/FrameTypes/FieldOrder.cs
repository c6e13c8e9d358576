/*
 * An attribute gives each serialized field its position, and a helper returns a type's public
 * fields sorted by that position. Payload.Buffer passes this order to the converter.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class FieldOrderAttribute : Attribute
    {
        int fieldOrder;

        public FieldOrderAttribute(int fieldOrder)
        {
            this.fieldOrder = fieldOrder;
        }
        public int Order
        {
            get
            {
                return fieldOrder;
            }
        }
    }

    public class FieldOrderReflection
    {
        public static FieldInfo[] GetFieldInfos(Type t)
        {
            SortedList<int, FieldInfo> fioList = new SortedList<int, FieldInfo>();

            // A null type gives an empty array.
            if (t != null)
            {
                // GetFields returns public fields, inherited ones included. Each must carry
                // FieldOrder, because FOA[0] is read without a check, and orders must be unique,
                // because SortedList.Add throws ArgumentException on a duplicate key.
                // EmpEntry3Ack_evt, for example, gives orders 1 to 23.
                FieldInfo[] fi = t.GetFields();

                foreach (FieldInfo fio in fi)
                {
                    FieldOrderAttribute[] FOA =
                        (FieldOrderAttribute[])fio.GetCustomAttributes(
                                                            typeof(FieldOrderAttribute), false);
                    fioList.Add(FOA[0].Order, fio);
                }
            }

            List<FieldInfo> list = new List<FieldInfo>();

            foreach (var v in fioList.Values)
            {
                list.Add(v);
            }

            return list.ToArray();
        }


    }
}
