using System;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// A TSString under another type name. It adds no behaviour of its own.
    /// </summary>
    [Serializable]
    public class TSEnum : TSString
    {
        public TSEnum() : base() { }


        public TSEnum(string val) : base(val)
        { }
    }
}
