using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using System.Linq;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Read-only row for one workday interval that needs attention.
    /// </summary>
    public class CorrectionAlertModel
    {
        private DateTime time;
        private String text;
        private WorkdayViolationLevel level;

        public static IEnumerable<CorrectionAlertModel> FromResource(ResourceMembership resource,M3.Presentation.ViewModel.ViewModel parent)
        {
            return FromResourcesInternal(new[] { resource },parent);
        }

        public static IEnumerable<CorrectionAlertModel> FromEmployment(Employment employment, M3.Presentation.ViewModel.ViewModel parent)
        {
            return FromResourcesInternal(employment.ResourceMemberships,parent);
        }

        /// <summary>
        /// Keeps intervals that are Invalid or Alert, have administration data and are not yet
        /// approved. Intervals without Administration are skipped, and null workday or interval
        /// lists yield nothing.
        /// </summary>
        private static IEnumerable<CorrectionAlertModel> FromResourcesInternal(IEnumerable<ResourceMembership> resources, M3.Presentation.ViewModel.ViewModel parent)
        {
            // Generate alert list
            return resources
                .SelectMany(r => (r.Workdays).EmptyIfNull())
                .SelectMany(wi => (wi.WorkdayIntervals).EmptyIfNull()
                    .Where(w => (w.Status == WorkdayStatus.Invalid || w.Status == WorkdayStatus.Alert) && w.Administration != null && (w.Administration.Approval == null || !w.Administration.Approval.IsFulfilled))
                    .Select(w => new CorrectionAlertModel(w.Time, w.ViolationDescription, w.ViolationLevel)));
        }

        public CorrectionAlertModel(DateTime time, String text, WorkdayViolationLevel level)
        {
            this.time = time;
            this.text = text;
            this.level = level;
        }

        public DateTime Time
        {
            get
            {
                return time;
            }
        }

        public String Text
        {
            get
            {
                return text;

            }
        }

        public WorkdayViolationLevel Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// Hex colour for binding. Any level not listed takes the warning colour.
        /// </summary>
        public String Color
        {
            get
            {
                switch (Level)
                {
                    case WorkdayViolationLevel.Regular:
                        return "#F7F7F7";
                    case WorkdayViolationLevel.Warning:
                        return "#F7931E";
                    case WorkdayViolationLevel.Error:
                        return "#F73E1E";
                    default:
                        return "#F7931E";
                }
            }
        }
    }
}
