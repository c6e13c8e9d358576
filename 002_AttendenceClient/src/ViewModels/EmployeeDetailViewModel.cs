/*
 * Presents one employee's details for a detail view by loading the employee record asynchronously
 * and exposing read-only texts, flags and an image computed from it. LoadDetails asks the Bocif
 * employee service for one employee, with a pipe-separated list of the related data to include.
 * OnEmployeeLoaded stores the result in _employee and raises change notifications so that bindings
 * read every getter again. Each getter computes its value from _employee on every read, and before
 * a load completes they return empty text, false or null. Most employment data comes from the
 * first employment and its first resource membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace AttendenceClient.ViewModels
{
    public class EmployeeDetailViewModel : ViewModel
    {
        public EmployeeDetailViewModel() { }

        #region Properties

        /// <summary>
        /// Set only by OnEmployeeLoaded and null until the first load completes; every getter
        /// treats null as no data.
        /// </summary>
        Employee _employee;
        public string WorkPhone
        {
            get
            {
                if (_employee == null || _employee.ContactInformation == null || _employee.ContactInformation.TelephoneNumber == null)
                    return string.Empty;
                if (!_employee.ContactInformation.TelephoneNumber.Any(nr => nr.Type == TelephoneNumberType.Office))
                    return string.Empty;
                // Single runs only after the Any check, so no office number gives empty text, one
                // gives its number, and two or more office numbers make Single throw.
                return _employee.ContactInformation.TelephoneNumber.Single(nr => nr.Type == TelephoneNumberType.Office).Number;
            }
        }
        public string MobilePhone
        {
            get
            {
                if (_employee == null || _employee.ContactInformation == null || _employee.ContactInformation.TelephoneNumber == null)
                    return string.Empty;
                if (!_employee.ContactInformation.TelephoneNumber.Any(nr => nr.Type == TelephoneNumberType.Mobile))
                    return string.Empty;
                // Same lookup as WorkPhone but for the mobile type; more than one mobile number
                // also makes Single throw.
                return _employee.ContactInformation.TelephoneNumber.Single(nr => nr.Type == TelephoneNumberType.Mobile).Number;
            }
        }
        public string Email
        {
            get
            {
                // Only the first e-mail address is shown, and an empty address list gives empty
                // text through the null-coalescing fallback.
                if (_employee == null || _employee.ContactInformation == null || _employee.ContactInformation.Email == null)
                    return string.Empty;
                else
                    return _employee.ContactInformation.Email.FirstOrDefault() ?? string.Empty;
            }
        }

        public string MailtoLink
        {
            // Email never returns null, so the result always starts with "mailto:".
            get { return (Email != null) ? string.Format("mailto:{0}", Email) : string.Empty; }
        }

        public ImageSource Image
        {
            get
            {
                if (_employee == null || _employee.Image == null)
                {
                    return null;
                }
                byte[] img = _employee.Image.Image;
                
                // Missing or zero-length image data gives null, which HasImage and ShowBackground
                // turn into false.
                if (img == null || img.Length <= 0)
                {
                    return null;
                }
                // Each read decodes the stored bytes into a new frame, and HasImage and
                // ShowBackground both call this getter, so each of their reads decodes the image
                // again.
                return BitmapFrame.Create(new MemoryStream(img));
            }

        }

        public bool HasImage
        {
            get { return Image != null; }
        }

        public bool ShowBackground
        {
            get { return Image != null; }
        }

        public string NationalIdentityNumber
        {
            get
            {
                if (_employee == null || _employee.PersonalInformation == null || _employee.PersonalInformation.NationalIdentityNumber == null)
                    return string.Empty;
                else
                    return _employee.PersonalInformation.NationalIdentityNumber;
            }
        }

        /// <summary>
        /// Walks up ParentActivity until it reaches null or a project activity, and prefixes each
        /// name with a backslash. For project P with child A and grandchild B, calling this on B
        /// gives "" for P, then "\A", then "\A\B".
        /// </summary>
        static string GetProjectTreeStartingAtLastLevel(Activity activity)
        {
            return (activity != null && !activity.IsProject) ? GetProjectTreeStartingAtLastLevel(activity.ParentActivity) + "\\" + activity.Name : "";
        }

        /// <summary>
        /// First resource membership of the first employment, or null when there is no employee or
        /// the first employment has no memberships.
        /// </summary>
        ResourceMembership ResourceMembership
        {
            get
            {
                return ((_employee != null) && Enumerable.Any<Employment>(_employee.Employments) && Enumerable.Any<ResourceMembership>(Enumerable.First<Employment>(_employee.Employments).ResourceMemberships)) ? Enumerable.First<ResourceMembership>(Enumerable.First<Employment>(_employee.Employments).ResourceMemberships) : null;
            }
        }
        public string Project
        {
            get
            {
                // Activity progress is fetched only when the license has project reporting, so
                // without it this returns empty text.
                if (ResourceMembership == null || (Enumerable.FirstOrDefault<ActivityProgress>(ResourceMembership.ActivityProgresses) == null))
                    return string.Empty;
                Activity activity = Enumerable.First<ActivityProgress>(ResourceMembership.ActivityProgresses).Item as Activity;
                if (activity == null)
                    return string.Empty;
                String retVal = GetProjectTreeStartingAtLastLevel(activity);
                // The project name is prepended to the activity path, so for P > A > B this
                // returns "P\A\B". Without a project, the path keeps its leading backslash.
                return (activity.Project == null) ? retVal : activity.Project.Name + retVal;
            }
        }


        public string CostCentre
        {
            get
            {
                // Returns the name of the first cost centre registration's cost centre.
                // Registrations are requested only when the license has cost centre reporting.
                return (((_employee != null) && (Enumerable.FirstOrDefault<CostCentreRegistration>(_employee.CostCentreRegistrations) != null)) && (Enumerable.FirstOrDefault<CostCentreRegistration>(_employee.CostCentreRegistrations).CostCentre != null)) ? Enumerable.First<CostCentreRegistration>(_employee.CostCentreRegistrations).CostCentre.Name : string.Empty;
            }
        }

        public string AttendanceStatus
        {
            get
            {
                // Auto registration takes precedence over attendance; the inside and outside texts
                // come from application resources.
                if (UsesAutoRegistration) return "Auto";
                if (!IsAttending)
                    return Application.Current.Resources["Text-Outside"].ToString();
                return Application.Current.Resources["Text-Inside"].ToString();
            }
        }

        public bool IsAttending
        {
            // True only when the first employment's availability is Available, so AvailableOffsite
            // and Unknown both count as not attending.
            get { return _employee != null && Enumerable.FirstOrDefault<Employment>(_employee.Employments) != null && Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance != null && Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.Availability == Availability.Available; }
        }

        public string CurrentPlannedSchedule
        {
            get
            {
                // The guard checks only that some resource membership exists; the lookup below
                // returns empty text when there is no primary membership or no workday dated today.
                if (((_employee != null) && (Enumerable.FirstOrDefault<Employment>(_employee.Employments) != null)) && (Enumerable.FirstOrDefault<ResourceMembership>(Enumerable.FirstOrDefault<Employment>(_employee.Employments).ResourceMemberships) != null))
                {
                    // Get Schedule for current workday
                    var primary = Enumerable.FirstOrDefault<ResourceMembership>(Enumerable.First<Employment>(_employee.Employments).ResourceMemberships, o => o.IsPrimary);
                    // The primary membership is used here, not the first one. The workday is
                    // matched on today's date, which the today-to-tomorrow period in LoadDetails
                    // makes available.
                    var workday = primary != null ? Enumerable.FirstOrDefault<Workday>(primary.Workdays, o => o.Date == DateTime.Today.Date) : null;
                    if (workday == null)
                        return string.Empty;
                    // Intervals are listed once and filtered twice: attendance intervals first,
                    // then breaks, each ordered by start. Both headings are written even when a
                    // group is empty.
                    var intervals = workday.Schedule.ToList();
                    StringBuilder retVal = new StringBuilder();
                    retVal.AppendLine("Planerad närvaro:");
                    foreach (
                        ScheduleInterval interval in
                            Enumerable.OrderBy(Enumerable.Where(intervals, o => o.StandardType == ScheduleStandardIntervalType.Attendence),
                                               o => o.Start))
                    {
                        // Writes one line per interval with short start and end times joined by "
                        // till ".
                        retVal.AppendLine(interval.Start.ToShortTimeString() + " till " + interval.End.ToShortTimeString());
                    }
                    retVal.AppendLine("Raster:");
                    foreach (
                        ScheduleInterval interval in
                            Enumerable.OrderBy(
                                Enumerable.Where(intervals, o => o.StandardType == ScheduleStandardIntervalType.Break), o => o.Start))
                    {
                        retVal.AppendLine(interval.Start.ToShortTimeString() + " till " + interval.End.ToShortTimeString());
                    }
                    return retVal.ToString();
                }
                return string.Empty;
            }
        }

        public bool UsesAutoRegistration
        {
            get
            {
                if (_employee == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments) == null) return false;
                // Lower-cases the first employment's contract name and checks it for "auto", so a
                // contract named "Automatic" also matches.
                return Enumerable.First<Employment>(_employee.Employments).Contract.Name.ToLower().Contains("auto");
            }
        }

        public string Name
        {
            // Appends the employee number in parentheses after the formatted name. Before a load
            // this returns null rather than empty text.
            get { return _employee != null ? _employee.Name.Format() + " (" + _employee.EmployeeNumber + ")" : null; }
        }

        public string AttendanceStatusBigGraphics
        {
            get
            {
                // The gray auto image takes precedence over the green (attending) and red (not
                // attending) images.
                if (UsesAutoRegistration)
                    return "pack://application:,,/Resources/btnGrayAuto.png";
                return IsAttending ? "pack://application:,,/Resources/btnGreen.png" : "pack://application:,,/Resources/btnRed.png";
            }
        }
       
        public string ExpectedChange
        {
            get
            {
                string availibiltystring = "";
                // This guard returns empty text when there is no employee, no first employment,
                // no attendance or no expected change.
                if (_employee == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments) == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.ExpectedChange == null)
                    return availibiltystring;
                // Maps each known availability to its Swedish label. Any other enum value throws
                // ArgumentOutOfRangeException.
                switch (Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.ExpectedChange.Availability)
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
                var intervaltype = Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.ExpectedChange.IntervalType;
                // Combines the label, the time of change and the interval type name into one line,
                // using "Okänt" when there is no interval type.
                string retVal = string.Format("{0} kl: {1}. Orsak: {2}", availibiltystring, Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.ExpectedChange.TimeOfChange,
                    intervaltype != null ? intervaltype.Name : "Okänt");
                return retVal;
            }
        }

        public string AbsenceReson
        {
            get
            {
                // Returns the name of the current attendance interval type, or empty text when any
                // link in the chain is missing.
                if (_employee == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments) == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance == null || Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.IntervalType == null)
                    return "";
                return Enumerable.FirstOrDefault<Employment>(_employee.Employments).Attendance.IntervalType.Name;
            }
        }
        #endregion

        public void LoadDetails(int empId)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("details", "true");
            // Each pipe-separated entry names a related path to include; ";getlatest=true" is
            // passed with the registration and progress paths.
            string include = "employeeimage|registration;getlatest=true|employment/attendancestatus|employment/contract|employment/resourcemembership/organizationalunit|employment/resourcemembership/workday/scheduleinterval";
            // The cost centre and project paths are added only when the license has those
            // features, and CostCentre and Project depend on them.
            if (LicenseViewModel.Current.HasCostCentreReporting) include += "|costcentreregistration;getlatest=true/resourcemembership/organizationalunit/costcentre";
            if (LicenseViewModel.Current.HasProjectReporting) include += "|employment/resourcemembership/activityprogress;getlatest=true/activity/activityItem";
            // Fetches data for the period from today to tomorrow, so only today's workdays come
            // back. DoAsyncWork passes the fetched employee to OnEmployeeLoaded.
            DoAsyncWork(() => BocifModel.Current.Employees.Get(empId.ToString(), new ViewPeriod(DateTime.Today, DateTime.Today.AddDays(1)), include, parameters), OnEmployeeLoaded);
        }

        void OnEmployeeLoaded(Employee emp)
        {
            _employee = emp;
            // The getters have no setters of their own, so each property must be named here for
            // bindings to refresh after a load.
            RaisePropertyChangedEvent(new[]
                                      {
                                          "Image", "HasImage", "AbsenceReson", "ExpectedChange", "AttendanceStatusBigGraphics",
                                          "LatestRegistration", "CostCentre", "Project", "NationalIdentityNumber", "Email", "MobilePhone",
                                          "WorkPhone", "CurrentPlannedSchedule", "Name",
                                          "AttendanceStatus", "MailtoLink", "ShowBackground", "IsAttending"
                                      });
        }
    }
}
