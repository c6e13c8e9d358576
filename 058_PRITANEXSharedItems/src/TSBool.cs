using System;

namespace PRITANEX.Shared.Items
{
    
    /// <summary>
    /// TSValueData specialised to bool, built empty or from a value.
    /// </summary>
    [Serializable]
    public class TSBool : TSValueData<bool>
    {
        public TSBool() { }


        public TSBool(bool val) : base(val)
        { }
    }
}
