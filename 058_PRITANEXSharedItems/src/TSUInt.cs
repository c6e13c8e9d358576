using System;

namespace PRITANEX.Shared.Items
{
    
    /// <summary>
    /// Unsigned 32-bit value that tracks original and current.
    /// </summary>
    [Serializable]
    public class TSUInt : TSValueData<uint>
    {
        public TSUInt() { }


        public TSUInt(uint val) : base(val)
        { }
    }
}
