using System;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// String value that tracks original and current.
    /// </summary>
    [Serializable]
    public class TSString : TSValueData<string>
    {
        public TSString() { }


        public TSString(string val) : base(val)
        { }


        public static implicit operator TSString(string val)
        {
            return new TSString(val);
        }
    }
}
