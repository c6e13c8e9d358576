using System;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// TSValueData specialised to DateTime, built empty or from a value.
    /// </summary>
    [Serializable]
	public class TSDate:TSValueData<DateTime>
	{
        public TSDate() : base() { }


        public TSDate(DateTime val) : base(val)
        { }
    }
}
