using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// A period of time where an account accumulation is an flow.
    /// For example, weekly accounts, monthly accounts, yearly accounts.
    /// </summary>
    [Serializable]
    public class AccountPeriod {
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
    }

}
