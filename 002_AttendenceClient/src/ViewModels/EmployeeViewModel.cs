/*
 * Wraps one already loaded Employee for a list row and computes its name, organisation, attendance
 * texts and image paths on every read. Unlike the detail model, it loads nothing and raises no
 * change notifications. Getters dereference Employee and Employments directly, so both must be
 * non-null before binding. ExpectedChange, AbsenceReson and, when EmployeeNumber is set,
 * UsesAutoRegistration also need at least one employment.
 */
using System;
using System.Windows;
using M3.Presentation.ViewModel;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace AttendenceClient.ViewModels
{
    public class EmployeeViewModel : ViewModel
    {
        EmployeeDetailViewModel _employeeDetails;

        public EmployeeViewModel(Employee employee)
        {
            this.Employee = employee;
        }

        #region Properties
        /// <summary>
        /// First resource membership of the first employment, or null when there is no employment
        /// or membership.
        /// </summary>
        ResourceMembership ResourceMembership
        {
            get
            {
                return (Employee.Employments.Any() && Employee.Employments.First().ResourceMemberships.Any()) ? Employee.Employments.First().ResourceMemberships.First() : null;
            }
        }

        public Employee Employee { get; set; }

        public string OrganizationalTree
        {
            // Adds a slash after each path element, so a path of "Sales" then "North" gives
            // "Sales/North/". Returns null when there is no membership or unit.
            get { return (ResourceMembership != null && ResourceMembership.OrganizationalUnit != null) ? string.Concat(ResourceMembership.OrganizationalUnit.Path.Select(p => p + "/").ToArray()) : null; }
        }

        public string OrganizationalUnit
        {
            get { return (ResourceMembership != null && ResourceMembership.OrganizationalUnit != null) ? ResourceMembership.OrganizationalUnit.Name : null; }
        }

        public string AttendanceStatusBigGraphics
        {
            get
            {
                // Full-size images, matching the detail model; gray auto takes precedence over
                // green and red.
                if (UsesAutoRegistration)
                    return "pack://application:,,/Resources/btnGrayAuto.png";
                return IsAttending ? "pack://application:,,/Resources/btnGreen.png" : "pack://application:,,/Resources/btnRed.png";
            }
        }

        public string AttendanceStatusGraphics
        {
            get
            {
                // Thumbnail versions of the same three images, chosen by the same rules.
                if (UsesAutoRegistration)
                    return "pack://application:,,/Resources/btnGrayAuto_thumb.png";
                return IsAttending ? "pack://application:,,/Resources/btnGreen_thumb.png" : "pack://application:,,/Resources/btnRed_thumb.png";
            }
        }

        public string AttendanceStatus
        {
            get
            {
                // Auto registration takes precedence, otherwise the text comes from the
                // application resources for inside or outside.
                if (UsesAutoRegistration) return "Auto";
                if (!IsAttending)
                    return Application.Current.Resources["Text-Outside"].ToString();
                return Application.Current.Resources["Text-Inside"].ToString();
            }
        }


        public bool IsAttending
        {
            // True only when the first employment's availability is Available; with no employment
            // or no attendance it is false.
            get { return Enumerable.FirstOrDefault<Employment>(Employee.Employments) != null && Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance != null && Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.Availability == Availability.Available; }
        }

        public bool UsesAutoRegistration
        {
            // A null employee number short-circuits to false before the first employment's
            // contract name is checked for "auto" case-insensitively.
            get { return Employee.EmployeeNumber != null && Enumerable.First<Employment>(Employee.Employments).Contract.Name.ToLower().Contains("auto"); }
        }

        public string ExpectedChange
        {
            get
            {
                string availibiltystring = "";
                // Returns empty text when there is no attendance or no expected change.
                if (Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance == null || Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.ExpectedChange == null)
                    return availibiltystring;
                // Any availability outside the four handled values throws
                // ArgumentOutOfRangeException.
                switch (Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.ExpectedChange.Availability)
                {
                    case Availability.Unknown:
                        availibiltystring = "Okänt";
                        break;
                    case Availability.Available:
                        availibiltystring = "Tillgänglig";
                        break;
                    case Availability.AvailableOffsite:
                        availibiltystring = "Tillgänglig(ute)";
                        break;
                    case Availability.Unavailable:
                        availibiltystring = "Ej tillgänglig";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                var intervaltype = Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.ExpectedChange.IntervalType;
                string retVal = string.Format("{0} kl: {1}. Orsak: {2}", availibiltystring, Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.ExpectedChange.TimeOfChange,
                    intervaltype != null ? intervaltype.Name : "Okänt");
                return retVal;
            }
        }

        public string AbsenceReson
        {
            get
            {
                // Falls back to "Okänt", whereas the detail model returns empty text in this case.
                if (Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance == null || Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.IntervalType == null)
                    return "Okänt";
                return Enumerable.FirstOrDefault<Employment>(Employee.Employments).Attendance.IntervalType.Name;
            }
        }

        public string Name
        {
            // Formats the name as "LastName, FirstName" without the employee number, which
            // EmployeeNumber exposes separately.
            get { return string.Format("{0}, {1}", Employee.Name.LastName, Employee.Name.FirstName); }
        }

        public string EmployeeNumber 
        {
            get { return Employee.EmployeeNumber; }
        }
        #endregion
    }
}
