using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Employments compare by their internal id.
    /// </summary>
    public class EmploymentEqualityComparer : IEqualityComparer<Employment>
    {
        public static readonly EmploymentEqualityComparer Instance = new EmploymentEqualityComparer();

        public bool Equals(Employment x, Employment y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null || x.Id == null || y.Id == null)
                return false;
            return x.Id.ToInternalIdentifier().Equals(y.Id.ToInternalIdentifier());
        }

        public int GetHashCode(Employment obj)
        {
            return obj == null || obj.Id == null ? 0 : obj.Id.ToInternalIdentifier().GetHashCode();
        }
    }

    /// <summary>
    /// Employees compare by their internal id.
    /// </summary>
    public class EmployeeComparer : IEqualityComparer<Employee>
    {
        public bool Equals(Employee x, Employee y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null || x.Id == null || y.Id == null)
                return false;
            return x.Id.ToInternalIdentifier().Equals(y.Id.ToInternalIdentifier());
        }

        public int GetHashCode(Employee obj)
        {
            return obj == null || obj.Id == null ? 0 : obj.Id.ToInternalIdentifier().GetHashCode();
        }
    }

    /// <summary>
    /// Opens a report the server made: its data is written to a file named after the report in
    /// the temp folder and opened with the program the system has for it (a PDF viewer).
    /// </summary>
    public static class ReportHelper
    {
        public static string SaveReport(Report report)
        {
            var name = string.IsNullOrEmpty(report.Name) ? "report" : report.Name;
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            if (string.IsNullOrEmpty(Path.GetExtension(name)))
                name += ".pdf";
            var path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(path, report.Data ?? new byte[0]);
            return path;
        }

        public static void ShowReport(Report report)
        {
            if (report == null)
                return;
            Process.Start(SaveReport(report));
        }
    }

    /// <summary>
    /// Which planned intervals the schedule rows show as attendance, absence or on-call.
    /// </summary>
    public static class ScheduleStandardIntervalTypeExtensions
    {
        public static bool IsPlannedAttendanceDisplayType(this ScheduleStandardIntervalType type)
        {
            return type == ScheduleStandardIntervalType.PlannedAttendence || type == ScheduleStandardIntervalType.Attendence;
        }

        public static bool IsAbsenceDisplayType(this ScheduleStandardIntervalType type)
        {
            switch (type)
            {
                case ScheduleStandardIntervalType.Absence:
                case ScheduleStandardIntervalType.IllegalAbsence:
                case ScheduleStandardIntervalType.SickLeave:
                case ScheduleStandardIntervalType.SickInitialPeriod:
                case ScheduleStandardIntervalType.ParentalLeave:
                case ScheduleStandardIntervalType.LeaveOfAbsence:
                case ScheduleStandardIntervalType.Vacation:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsPlannedOnCallDisplayType(this ScheduleStandardIntervalType type)
        {
            return type == ScheduleStandardIntervalType.OnCall || type == ScheduleStandardIntervalType.OnCallSchedule;
        }
    }

    /// <summary>
    /// Display names of the standard interval types, from the texts under "Text-IntervalType-" +
    /// the type's name; a type without a text shows its name.
    /// </summary>
    public static class ScheduleStandardIntervalTypeNames
    {
        public static string GetName(ScheduleStandardIntervalType type)
        {
            var key = "Text-IntervalType-" + type;
            var text = Localization.GetString(key);
            return string.IsNullOrEmpty(text) || text == key ? type.ToString() : text;
        }
    }
}
