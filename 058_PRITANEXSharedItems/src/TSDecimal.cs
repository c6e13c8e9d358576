using System;

namespace PRITANEX.Shared.Items
{
    
    /// <summary>
    /// TSValueData specialised to Decimal, built empty or from a value.
    /// </summary>
    [Serializable]
    public class TSDecimal : TSValueData<Decimal>
    {
        public TSDecimal() { }


        public TSDecimal(Decimal val) : base(val)
        { }
    }
}
