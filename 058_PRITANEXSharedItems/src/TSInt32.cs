using System;

namespace PRITANEX.Shared.Items
{
    
    /// <summary>
    /// TSValueData for Int32. The implicit operator turns a plain Int32 into a new TSInt32.
    /// </summary>
    [Serializable]
    public class TSInt32 : TSValueData<Int32>
    {
        public TSInt32() { }


        public TSInt32(Int32 val) : base(val)
        { }


        public static implicit operator TSInt32(Int32 val)
        {
            return new TSInt32(val);
        }
    }
}
