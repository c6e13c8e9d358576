/*
 * Pairs one calendar day with the scheduled working time recorded for it in a schema list.
 */
namespace LanvoTo.Payroll.SvLon
{
    using System;

    public class SvLonSchemaItem
    {

        public DateTime date;
        public TimeSpan amount;

        public SvLonSchemaItem(DateTime d, TimeSpan a)
        {
            date = d;
            amount = a;
        }
    }
}
