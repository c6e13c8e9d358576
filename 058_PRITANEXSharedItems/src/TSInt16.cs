using System;

namespace PRITANEX.Shared.Items
{
    
    /// <summary>
    /// TSValueData for Int16. The implicit operator turns a plain Int16 into a new TSInt16.
    /// </summary>
    [Serializable]
    public class TSInt16 : TSValueData<Int16>
    {
        public TSInt16() { }


        public TSInt16(Int16 val) : base(val)
        { }


        public static implicit operator TSInt16(Int16 val)
        {
            return new TSInt16(val);
        }
    }
}
