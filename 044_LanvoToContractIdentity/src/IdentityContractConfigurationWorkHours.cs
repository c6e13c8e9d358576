/*
 * Serializable holder for the weekly working hours as a decimal.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class IdentityContractConfigurationWorkHours
    {
        public Decimal WorkHoursPerWeek;
    }
}
