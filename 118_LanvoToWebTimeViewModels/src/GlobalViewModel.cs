using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using PRITANEX.Shared.Remoting;
using M3.Presentation;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Process-wide holder of the signed-in employee and their permission checks. Instance stays
    /// null until Init runs, so callers must call Init after a BocifModel exists.
    /// </summary>
    public class GlobalViewModel : M3.Presentation.ViewModel.ViewModel
    {
        #region Fields

        /// <summary>
        /// Comma-separated list sent as the "attributes" parameter, so only these rights come back
        /// in PermissionChecks.
        /// </summary>
        private const string PermissionsToCheck = "PersonalMessage_Create,PersonalMessage_Delete,PersonalMessage_Read,Inquiry_Create,Inquiry_Delete,Inquiry_Read,Inquiry_Approve,Inquiry_Deny,ToolsTab_Read";
        /// <summary>
        /// Pipe-separated dependency paths loaded together with the employee in a single request.
        /// </summary>
        private const string EmployeeDependencies = "employment/resourcemembership|employment/plannedschedule/scheduleintervaltype";
        private static GlobalViewModel _instance;
        private static DateTime _lastRefresh;
        #endregion

        #region Public Methods


        /// <summary>
        /// Safe to call again, for example after a new sign-in: the instance is kept and only the
        /// employee and permissions are reloaded. _lastRefresh is reset only on first creation.
        /// </summary>
        public static void Init()
        {
            if (_instance == null)
            {
                _instance = new GlobalViewModel();
                _lastRefresh = DateTime.MinValue;
            }

            // "!" is the key passed to request the signed-in employee.
            _instance.LoggedInEmployee = BocifModel.Current.Employees.Get("!", EmployeeDependencies);

            if (_instance.LoggedInEmployee == null)
            {
                // With no employee, one synthetic granted check is used so the tools tab and time
                // creation stay usable.
                _instance.PermissionChecks = new List<PermissionCheck>() {
                    new PermissionCheck() {
                        RightsAttribute = RightsAttribute.ToolsTab_Read | RightsAttribute.Times_Create,
                        RightsAttributeSpecified = true,
                        HasPermission = true,
                        HasPermissionSpecified = true
                    }
                };

            }
            else
            {
                var dictParameters = new Dictionary<string, string> {
                    {"attributes",PermissionsToCheck}
                };

                _instance.PermissionChecks = BocifModel.Current.PermissionCheck.GetAll(null, null, dictParameters).ToList();
                if (BocifModel.Current.Notifications != null)
                {
                    // Each call with an employee subscribes again and adds the handler again.
                    // Repeated Init calls can therefore run the handler more than once per
                    // notification.
                    BocifModel.Current.Notifications.Subscribe("employee", _instance.LoggedInEmployee.Id.ToString(), null);
                    BocifModel.Current.Notifications.ResourceChanged += new EventHandler<ResourceChangedEventArgs>(Notifications_ResourceChanged);
                }
            }
        }

        /// <summary>
        /// Only permission changes on an employee trigger a reload. Other notifications are
        /// ignored.
        /// </summary>
        static void Notifications_ResourceChanged(object sender, ResourceChangedEventArgs e)
        {
            if (e.Resource == "Employee" && e.SubResource == "Permission")
            {
                // Changes arriving within 2 seconds of the last refresh are dropped. For example,
                // a refresh at 10:00:00 makes a change at 10:00:01.5 skip, while one at 10:00:02.1
                // reloads.
                if ((DateTime.Now - _lastRefresh).TotalSeconds > 2)
                    GlobalViewModel.Refresh();
            }
        }

        /// <summary>
        /// Stamps the time before the server calls, so notifications arriving while the reload is
        /// in progress are throttled too.
        /// </summary>
        private static void Refresh()
        {
            _lastRefresh = DateTime.Now;
            _instance.LoggedInEmployee = BocifModel.Current.Employees.Get("!", EmployeeDependencies);
            var dictParameters = new Dictionary<string, string> {
                {"attributes",PermissionsToCheck}
            };

            _instance.PermissionChecks = BocifModel.Current.PermissionCheck.GetAll(null, null, dictParameters).ToList();
        }
        #endregion

        #region Public Properties
        public List<PermissionCheck> PermissionChecks
        {
            get;
            set;
        }

        public Employee LoggedInEmployee
        {
            get;
            set;
        }

        public static GlobalViewModel Instance
        {
            get { return _instance; }
        }

        #endregion

    }
}
