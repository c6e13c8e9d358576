/*
 * Holds a project and activity name, a time amount, a WBS code and a time account for one report
 * entry.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public class ProjectReportAccount
    {
        public string    ProjectName;
        public string    ActivityName;
        public TimeSpan    Amount;
        public string    WbsCode;
        public TimeAccount    TimeTransaction;
    }
}
