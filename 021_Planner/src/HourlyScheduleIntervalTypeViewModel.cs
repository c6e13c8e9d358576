/*
 * Turns a schedule interval type into a view model with a name, an internal id and a standard
 * kind. The kind is derived from the type's category text rather than taken from the record's own
 * type. The parent-only constructor leaves every field at its default, for callers to fill through
 * the setters.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace Planner
{
    public class HourlyScheduleIntervalTypeViewModel : ViewModel
    {
        string _name;
        ScheduleStandardIntervalType _standardType;
        int _id;

        public HourlyScheduleIntervalTypeViewModel(ViewModel parent)
            : base(parent)
        { }

        public HourlyScheduleIntervalTypeViewModel(ViewModel parent, ScheduleIntervalType type)
            : base(parent)
        {
            this._name = type.Name;
            this._standardType = type.Type;
            this._id = type.Id.ToInternalInt().Value;

            // Overwrites the kind just read from type.Type, so the category text alone decides the
            // result.
            this._standardType = MapCategory(type.Category);
        }

        /// <summary>
        /// Checks keywords in a fixed order on the lower-cased category and returns the first
        /// match, so the order matters. For example, a category containing both "flex" and
        /// "frånvaro" maps to FlextimeWithdrawal. Matching is by substring, so the short "ob" test
        /// matches any category containing those two letters.
        /// </summary>
        private ScheduleStandardIntervalType MapCategory(string category)
        {
            var cat = category.ToLower();
            if (cat.Contains("närvaro"))
                return ScheduleStandardIntervalType.Attendence;
            if (cat.Contains("flex"))
                return ScheduleStandardIntervalType.FlextimeWithdrawal;
            if (cat.Contains("frånvaro"))
                return ScheduleStandardIntervalType.Absence;
            if (cat.Contains("rast") || cat.Contains("paus"))
                return ScheduleStandardIntervalType.Break;
            if (cat.Contains("övertid"))
                return ScheduleStandardIntervalType.Overtime;
            if (cat.Contains("obekväm") || cat.Contains("ob"))
                return ScheduleStandardIntervalType.NightAndHoliday;
            if (cat.Contains("beredskap"))
                return ScheduleStandardIntervalType.OnCall;

            // Categories matching none of the words fall back to Unknown.
            return ScheduleStandardIntervalType.Unknown;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ScheduleStandardIntervalType StandardType
        {
            get { return _standardType; }
            set { _standardType = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }       
    }
}
