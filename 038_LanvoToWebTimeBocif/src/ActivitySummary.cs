/*
 * Holds a time span and two integer unit amounts as one plain value.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public class ActivitySummary
    {
        public TimeSpan TimeAmount { get; set; }
        public int UnitAmount { get; set; }
        public int SecoundUnitAmount { get; set; }
    }
}
