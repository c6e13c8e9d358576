/*
 * Serializable tolerance settings: an active flag plus two ranges, T0 and T1, each holding plus
 * and minus durations as strings.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class IdentitiyContractRegistrationToleranceInterval
    { 
        public bool IsActive;
        public ToleranceRange T0;
        public ToleranceRange T1;
    }

    public class ToleranceRange
    {
        public String plus;
        public String minus;
    }
}
