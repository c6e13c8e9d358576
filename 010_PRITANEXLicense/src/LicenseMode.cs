using System;

namespace PRITANEX.License
{
    /// <summary>
    /// These flags are used for determining the state of a licensed computer
    /// </summary>
    [Serializable]
    public enum LicenseMode
    {
        /// <summary>
        /// The computer are not licensed
        /// </summary>
        LM_NOLICENSE = 0,

        /// <summary>
        /// The computer are licensed, but running on demo-mode's
        /// </summary>
        LM_DEMO = 1,

        /// <summary>
        /// The computer are licensed, running on standard level
        /// </summary>
        LM_STANDARD = 2,

        /// <summary>
        /// The computer are licensed, running debit-mode
        /// </summary>
        LM_DEBIT = 3
    }
}
