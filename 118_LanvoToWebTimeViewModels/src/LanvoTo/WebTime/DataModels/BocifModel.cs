/*
 * Holds the single application-wide backend model and the abstract contract every backend model
 * implements. Create picks a remoting model for tcp and tcps URIs or a REST model for http and
 * https, stores it as Current and raises the static ModelChanged event; Clear drops it and raises
 * the event again. Subclasses must supply Organizations and every service getter. They may also
 * override the resource clients, credential update, notifications and disposal, whose base
 * versions throw NotSupportedException, return null or do nothing.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// The constructor is protected, so instances come from the concrete subclasses that Create
    /// builds.
    /// </summary>
    public abstract class BocifModel : IDisposable
    {
        /// <summary>
        /// Static, so handlers stay attached when the model is replaced. It is raised with a null
        /// sender and EventArgs.Empty on each Create and Clear, so handlers read Current to get the
        /// new model.
        /// </summary>
        public static event ModelChangedEventHandler ModelChanged;

        private static BocifModel current;
        /// <summary>
        /// Dispatches on the URI scheme; any other scheme throws before Current changes, so the
        /// previous model stays active. Assigning Current raises ModelChanged before this method
        /// returns.
        /// </summary>
        public static BocifModel Create(BocifModelSettings settings)
        {
            switch (settings.Uri.Scheme)
            {
                case "tcp":
                case "tcps":
                    Current = new BocifRemotingModel(settings);
                    break;
                case "http":
                case "https":
                    Current = new BocifRestModel(settings);
                    break;
                default:
                    throw new NotSupportedException("Only tcp, tcps, http and https schemes are supported.");
            }

            // Returns the field, which holds the model just built unless a ModelChanged handler
            // replaced or cleared it.
            return current;
        }

        /// <summary>
        /// Writes the field directly and then notifies listeners; the old model is not disposed
        /// here.
        /// </summary>
        public static void Clear()
        {
            current = null;
            RaiseModelChangedEvent();
        }

        public static BocifModel Current
        {
            get { return current; }
            private set
            {
                current = value;
                RaiseModelChangedEvent();
            }
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler unsubscribing between the null
        /// check and the call cannot cause a NullReferenceException.
        /// </summary>
        private static void RaiseModelChangedEvent()
        {
            var modelChanged = ModelChanged;
            if (modelChanged != null) modelChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Connection settings given to the constructor, kept for the model's lifetime and exposed
        /// read-only through Settings.
        /// </summary>
        private BocifModelSettings settings;
        protected BocifModel(BocifModelSettings settings)
        {
            this.settings = settings;
        }

        public BocifModelSettings Settings
        {
            get { return settings; }
        }

        public abstract IEnumerable<Organization> Organizations { get; }

        /// <summary>
        /// Each concrete model must return a service for every one of these areas; none has a
        /// default.
        /// </summary>
        public abstract IEmployeeService GetEmployeeService();
        public abstract IOrganizationService GetOrganizationService();
        public abstract IOrganizationalUnitService GetOrganizationalUnitService();
        public abstract ISubsidiaryService GetSubsidiaryService();
        public abstract ISalaryPeriodService GetSalaryPeriodService();
        public abstract IResourceMembershipService GetResourceMembershipService();
        public abstract IContractService GetContractService();
        public abstract IRegistrationService GetRegistrationService();
        public abstract IEmploymentService GetEmploymentService();
        public abstract IWorkdayIntervalAdministrationService GetWorkdayIntervalAdministrationService();
        public abstract IAlertService GetAlertService();
        public abstract IPlannedScheduleService GetPlannedScheduleService();
        public abstract IReportService GetReportService();
        public abstract ISearchService GetSearchService();
        public abstract INamedPeriodService GetNamedPeriodService();
        public abstract IAccountGroupService GetAccountGroupService();
        public abstract IRightsGroupService GetRightsGroupService();

        /// <summary>
        /// The base version does nothing, so disposing a model releases only what its subclass
        /// override releases.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Ignored unless a subclass overrides it; the base class stores no credentials.
        /// </summary>
        public virtual void UpdateCredentials(string username, string password)
        {
        }

        /// <summary>
        /// The base version does nothing and Notifications stays null, so callers check
        /// Notifications for null even after calling this.
        /// </summary>
        public virtual void EnableNotifications()
        {
        }

        public virtual NotificationClient Notifications
        {
            get { return null; }
        }

        /// <summary>
        /// Every ResourceClient property from here on throws NotSupportedException unless a
        /// subclass overrides it. A model lacking a resource therefore fails loudly, unlike
        /// Notifications, which returns null.
        /// </summary>
        public virtual ResourceClient<Employee> Employees
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<OrganizationalUnit> OrganizationalUnits
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Subsidiary> Subsidiaries
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<SalaryPeriod> SalaryPeriods
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ResourceMembership> ResourceMemberships
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Contract> Contracts
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Registration> Registrations
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Employment> Employments
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<WorkdayIntervalViolationAlert> Alerts
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<PlannedSchedule> PlannedSchedules
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Report> Reports
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Typed by SearchResultSet, so this client yields result sets rather than individual
        /// entities.
        /// </summary>
        public virtual ResourceClient<SearchResultSet> Search
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<NamedPeriod> NamedPeriods
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<AccountGroup> AccountGroups
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<RightsGroup> RightsGroups
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<LocalizedText> LocalizedText
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Project> Project
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Activity> Activity
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<AccountDomain> AccountDomain
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<CostCentre> CostCentre
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<CostCentreRegistration> CostCentreRegistration
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<PayrollTransaction> PayrollTransaction
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Message> Message
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<RegistrationReason> RegistrationReason
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<RegistrationReasonGroup> RegistrationReasonGroup
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// ServerTime and ServerSettings follow the same rule as the entity clients: they are
        /// available only where a subclass overrides them.
        /// </summary>
        public virtual ResourceClient<ServerTime> ServerTime
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ServerSettings> ServerSettings
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ApplicationLogo> ApplicationLogo
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ActivityProgress> ActivityProgress
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ActivityItem> ActivityItem
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Organization> Organization
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ScheduleIntervalType> ScheduleIntervalType
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<Account> Account
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<OnCall> OnCall
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<PersonnelLedger> PersonnelLedger
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<PersonnelLedgerRegistration> PersonnelLedgerRegistration
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Permission checks, file exports and the calculation queue are also exposed as resources,
        /// with the same throwing default.
        /// </summary>
        public virtual ResourceClient<PermissionCheck> PermissionCheck
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<FileExport> FileExport
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<CalcQueue> CalcQueue
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<EventLog> EventLog
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<MyMessagesStatus> MyMessagesStatus
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<ScheduleInterval> ScheduleInterval
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<AlertSummary> AlertSummary
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<TimePlan> TimePlan
        {
            get { throw new NotSupportedException(); }
        }

        public virtual ResourceClient<TimePlanInterval> TimePlanInterval
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// A resource added after this one with the same throwing default stays unavailable on a
        /// model until that model overrides it.
        /// </summary>
        public virtual ResourceClient<TimePlanFavorite> TimePlanFavorite
        {
            get { throw new NotSupportedException(); }
        }
    }
}
