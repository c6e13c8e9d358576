/*
 * Answers per-employee questions about cost-centre settings by scanning EmploymentHistory. Each
 * check returns true as soon as one employment has the relevant flag and its span covers the given
 * period or date. An employment with a null From or To is treated as open-ended on that side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using Employment = LanvoTo.Entities.Employment;

namespace LanvoTo.Rule.Helpers
{
    public class CostCentreHelper
    {
        public List<Employment> EmploymentHistory { get; set; }
        public int EmployeeId { get; set; }
        public int HomeCostCentreId { get; set; }
        public bool IsAutoRegistrationActive { get; set; }

        /// <summary>
        /// Any single overlapping employment with the flag enabled is enough; a null period or a
        /// null or empty history gives false.
        /// </summary>
        public bool IsCostCentreEnabled(ViewPeriod period)
        {
            if ((period == null) || (EmploymentHistory == null) || (!EmploymentHistory.Any()))
            {
                return false;
            }

            foreach (var employment in EmploymentHistory)
            {
                // A null From becomes DateTime.MinValue, so an employment with only a To date
                // matches everything up to that To.
                DateTime from = employment.From ?? DateTime.MinValue;
                DateTime to = employment.To ?? DateTime.MaxValue;
                if (employment.IsCostCentreEnabled && (period.IsIntersecting(from, to)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both bounds are inclusive, so a date equal to From or To still counts as enabled.
        /// </summary>
        public bool IsCostCentreEnabled(DateTime date)
        {

            if ((EmploymentHistory == null) || (!EmploymentHistory.Any()))
            {
                return false;
            }

            foreach (var employment in EmploymentHistory)
            {
                DateTime from = employment.From ?? DateTime.MinValue;
                DateTime to = employment.To ?? DateTime.MaxValue;
                if (employment.IsCostCentreEnabled && (from <= date) && (to >= date))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same overlap test as IsCostCentreEnabled(ViewPeriod), but checks the
        /// AutoReturnToCostCentreHome flag instead.
        /// </summary>
        public bool AutoReturnToCostCentreHome(ViewPeriod period)
        {
            if ((period == null) || (EmploymentHistory == null) || (!EmploymentHistory.Any()))
            {
                return false;
            }

            foreach (var employment in EmploymentHistory)
            {
                DateTime from = employment.From ?? DateTime.MinValue;
                DateTime to = employment.To ?? DateTime.MaxValue;
                if (employment.AutoReturnToCostCentreHome && (period.IsIntersecting(from, to)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An employment with both From and To null covers every date, so its flag alone decides
        /// the result.
        /// </summary>
        public bool AutoReturnToCostCentreHome(DateTime date)
        {
            if ((EmploymentHistory == null) || (!EmploymentHistory.Any()))
            {
                return false;
            }

            foreach (var employment in EmploymentHistory)
            {
                DateTime from = employment.From ?? DateTime.MinValue;
                DateTime to = employment.To ?? DateTime.MaxValue;
                if (employment.AutoReturnToCostCentreHome && (from <= date) && (to >= date))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
