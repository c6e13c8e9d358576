using System;


namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// TSValueData specialised to Int64, built empty or from a value.
    /// </summary>
    [Serializable]
    public class TSInt64 : TSValueData<Int64>
    {
        public TSInt64() { }


        public TSInt64(Int64 val) : base(val)
        { }
    }
}
