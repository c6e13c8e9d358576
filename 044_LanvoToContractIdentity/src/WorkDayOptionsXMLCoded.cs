/*
 * Serializable workday limits, each stored as a duration string; Default fills them through
 * XmlConvert, for example 11 hours as PT11H.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class WorkDayOptionsXMLCoded
    {
        public String MaxFreePeriodDuringWorkDay;
        public String MaxWorkDayLength;
        public String MinDailyRestingPeriod;
        public String MinWeeklyRestPeriod;
    }
}
