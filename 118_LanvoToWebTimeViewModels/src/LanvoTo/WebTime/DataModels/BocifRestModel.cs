/*
 * Talks to the Bocif REST server through one HttpClient set up from the settings. Every call hands
 * out a fresh service or ResourceClient object wrapped around that shared client. The constructor
 * configures the HttpClient and then uses it at once to fetch the organizations, so an instance
 * exists only after the server has answered with a list. Notifications are opt-in:
 * EnableNotifications creates a NotificationClient and hands it NotificationDispatcher, which
 * queues delegates onto the WPF dispatcher. UpdateCredentials and Dispose act on that notification
 * client as well as the HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Settings = LanvoTo.WebTime.DataModels.BocifModelSettings;

namespace LanvoTo.WebTime.DataModels
{
    public class BocifRestModel : BocifModel
    {
        #region Fields (3) 

        /// <summary>
        /// Passed to every service and resource client this model creates; UpdateCredentials
        /// changes it in place instead of replacing it.
        /// </summary>
        HttpClient httpClient;
        /// <summary>
        /// Null until EnableNotifications runs, and Notifications returns it as it is, null
        /// included.
        /// </summary>
        NotificationClient notificationClient;
        /// <summary>
        /// Assigned only in the constructor, with the period from now onward, and not reassigned
        /// afterwards.
        /// </summary>
        Organization[] organizations;

        #endregion Fields 

        #region Constructors (1) 

        internal BocifRestModel(Settings settings)
            : base(settings)
        {
            // Serializers are prepared inside the Logger.WriteTime scope before any request below
            // is made.
            using (Logger.WriteTime("Precompiling XmlSerializers")) ResourceSerializer.PrecompileSerializers();

            // Init http client.
            httpClient = string.IsNullOrEmpty(settings.Username)
                ? new HttpClient(settings.Uri)
                : new HttpClient(settings.Uri, settings.Username, settings.Password);
            
            // Configure http client.
            httpClient.IdentificationType = settings.IdentificationType;
            // The UI culture of the constructing thread is captured once; a later culture change
            // on that thread does not reach this client.
            httpClient.Language = Thread.CurrentThread.CurrentUICulture;

            // Proxy values are set only when UseProxy is on; otherwise the HttpClient keeps
            // whatever defaults it has.
            if (settings.UseProxy)
            {
                httpClient.UseProxy = true;
                httpClient.ProxyAddress = settings.ProxyAddress;
                // Empty or null port text becomes 0, and "8080" becomes 8080. Text that is not a
                // number makes Convert.ToInt32 throw a FormatException, which leaves the
                // constructor.
                httpClient.ProxyPort = !String.IsNullOrEmpty(settings.ProxyPort) ? Convert.ToInt32(settings.ProxyPort) : 0;
                httpClient.ProxyUser = settings.ProxyUser;
                httpClient.ProxyPassword = settings.ProxyPassword;
            }

            // This is the first call over the configured client, so it must come after all the
            // settings above; anything it throws leaves the constructor.
            organizations = GetOrganizationService().GetOrganizations(ViewPeriod.NowUntilForever);
            if (organizations == null)
            {
                // Only null is rejected; an empty array is kept, and Organizations then yields
                // nothing.
                throw new NotFoundException();
            }
        }

        #endregion Constructors 

        #region Methods (8) 

        // Private Methods (2) 

        private void NotificationDispatcher(Delegate action)
        {
            // Application.Current is null when no WPF Application object exists, and then the
            // delegate is dropped rather than run on the calling thread.
            if (Application.Current != null)
            {
                // BeginInvoke queues the action at Normal priority and returns at once, so the
                // handler runs later on the dispatcher's thread, not on the caller's.
                Application.Current.Dispatcher.BeginInvoke(action, DispatcherPriority.Normal);
            }
        }

        // Public Methods (6) 

        public override void EnableNotifications()
        {
            // Repeated calls do nothing, so each model creates at most one NotificationClient.
            if (notificationClient == null)
            {
                // Connect is called right after construction, and Notifications stays null until
                // this line has run.
                notificationClient = new NotificationClient(httpClient, NotificationDispatcher);
                notificationClient.Connect();
            }
        }

        public override void UpdateCredentials(string username, string password)
        {
            // Only update the credentials if they are already set (as basic auth), not when using NTLM/IWA, etc.
            if (!httpClient.IsUsingDefaultCredentials)
            {
                // The HTTP client is updated first; the notification client's BoshClient is
                // updated separately below, and only if notifications were enabled.
                httpClient.UpdateCredentials(username, password);

                if (notificationClient != null)
                {
                    notificationClient.BoshClient.UpdateCredentials(username, password);
                }
            }
        }

        /// <summary>
        /// Does nothing if EnableNotifications was never called; only the notification client is
        /// disposed here, and httpClient is left alone.
        /// </summary>
        public override void Dispose()
        {
            if (notificationClient != null)
            {
                notificationClient.Dispose();
            }
        }

        #endregion Methods 

        #region Properties (2) 

        /// <summary>
        /// Null until EnableNotifications is called; CachedModelCollection checks for that null
        /// before it caches anything.
        /// </summary>
        public override NotificationClient Notifications
        {
            get { return notificationClient; }
        }

        /// <summary>
        /// Returns the array fetched in the constructor, so it shows no organization added on the
        /// server later.
        /// </summary>
        public override IEnumerable<Organization> Organizations
        {
            get { return organizations; }
        }

        #endregion Properties 

        #region Services (12) 

        /// <summary>
        /// Each service getter builds a new client on the shared httpClient per call; keep the
        /// returned object to reuse one client for several calls.
        /// </summary>
        public override IEmployeeService GetEmployeeService()
        {
            return new EmployeeClient(httpClient);
        }

        public override IOrganizationService GetOrganizationService()
        {
            // The constructor also uses this getter to fetch organizations, which is why
            // httpClient must be fully configured before that call.
            return new OrganizationClient(httpClient);
        }

        public override IOrganizationalUnitService GetOrganizationalUnitService()
        {
            return new OrganizationalUnitClient(httpClient);
        }

        public override ISubsidiaryService GetSubsidiaryService()
        {
            return new SubsidiaryClient(httpClient);
        }

        public override ISalaryPeriodService GetSalaryPeriodService()
        {
            return new SalaryPeriodClient(httpClient);
        }

        public override IResourceMembershipService GetResourceMembershipService()
        {
            return new ResourceMembershipClient(httpClient);
        }

        public override IContractService GetContractService()
        {
            return new ContractClient(httpClient);
        }

        public override IRegistrationService GetRegistrationService()
        {
            return new RegistrationClient(httpClient);
        }

        public override IEmploymentService GetEmploymentService()
        {
            return new EmploymentClient(httpClient);
        }

        public override IWorkdayIntervalAdministrationService GetWorkdayIntervalAdministrationService()
        {
            return new WorkdayIntervalAdministrationClient(httpClient);
        }

        public override IAlertService GetAlertService()
        {
            return new AlertClient(httpClient);
        }

        public override IPlannedScheduleService GetPlannedScheduleService()
        {
            return new PlannedScheduleClient(httpClient);
        }

        public override IReportService GetReportService()
        {
            return new ReportClient(httpClient);
        }

        public override ISearchService GetSearchService()
        {
            return new SearchClient(httpClient);
        }

        public override IAccountGroupService GetAccountGroupService()
        {
            return new AccountGroupClient(httpClient);
        }

        public override INamedPeriodService GetNamedPeriodService()
        {
            return new NamedPeriodClient(httpClient);
        }

        public override IRightsGroupService GetRightsGroupService()
        {
            return new RightsGroupClient(httpClient);
        }

        #endregion Services

        #region Collections (28)

        /// <summary>
        /// Each collection property also builds a new client on every read: reading Employees twice
        /// gives two distinct EmployeeClient objects over the same httpClient. So a factory such as
        /// () =&gt; model.Employees yields a fresh client each time it is invoked.
        /// </summary>
        public override ResourceClient<Employee> Employees
        {
            get { return new EmployeeClient(httpClient); }
        }

        public override ResourceClient<OrganizationalUnit> OrganizationalUnits
        {
            get { return new OrganizationalUnitClient(httpClient); }
        }

        public override ResourceClient<Subsidiary> Subsidiaries
        {
            get { return new SubsidiaryClient(httpClient); }
        }

        public override ResourceClient<SalaryPeriod> SalaryPeriods
        {
            get { return new SalaryPeriodClient(httpClient); }
        }

        public override ResourceClient<ResourceMembership> ResourceMemberships
        {
            get { return new ResourceMembershipClient(httpClient); }
        }
        public override ResourceClient<Contract> Contracts
        {
            get { return new ContractClient(httpClient); }
        }

        public override ResourceClient<Registration> Registrations
        {
            get { return new RegistrationClient(httpClient); }
        }

        public override ResourceClient<Employment> Employments
        {
            get { return new EmploymentClient(httpClient); }
        }

        /// <summary>
        /// Typed by WorkdayIntervalViolationAlert, yet it builds an AlertClient, the same class
        /// GetAlertService returns as IAlertService.
        /// </summary>
        public override ResourceClient<WorkdayIntervalViolationAlert> Alerts
        {
            get { return new AlertClient(httpClient); }
        }

        public override ResourceClient<PlannedSchedule> PlannedSchedules
        {
            get { return new PlannedScheduleClient(httpClient); }
        }

        public override ResourceClient<Report> Reports
        {
            get { return new ReportClient(httpClient); }
        }


        /// <summary>
        /// Search and GetSearchService both build a SearchClient, one seen as a ResourceClient of
        /// SearchResultSet, the other as ISearchService.
        /// </summary>
        public override ResourceClient<SearchResultSet> Search
        {
            get { return new SearchClient(httpClient); }
        }

        public override ResourceClient<NamedPeriod> NamedPeriods
        {
            get { return new NamedPeriodClient(httpClient); }
        }

        public override ResourceClient<AccountGroup> AccountGroups
        {
            get { return new AccountGroupClient(httpClient); }
        }

        public override ResourceClient<RightsGroup> RightsGroups
        {
            get { return new RightsGroupClient(httpClient);  }
        }

        public override ResourceClient<LocalizedText> LocalizedText
        {
            get { return new LocalizedTextClient(httpClient); }
        }

        public override ResourceClient<Project> Project
        {
            get { return new ProjectClient(httpClient);  }
        }

        public override ResourceClient<Activity> Activity
        {
            get { return new ActivityClient(httpClient);  }
        }

        public override ResourceClient<AccountDomain> AccountDomain
        {
            get { return new AccountDomainClient(httpClient);  }
        }

        public override ResourceClient<CostCentre> CostCentre
        {
            get { return new CostCentreClient(httpClient);  }
        }

        public override ResourceClient<CostCentreRegistration> CostCentreRegistration
        {
            get { return new CostCentreRegistrationClient(httpClient); }
        }

        public override ResourceClient<PayrollTransaction> PayrollTransaction
        {
            get { return new PayrollTransactionClient(httpClient); }
        }

        public override ResourceClient<PersonnelLedger> PersonnelLedger
        {
            get { return new PersonnelLedgerClient(httpClient); }
        }

        public override ResourceClient<PersonnelLedgerRegistration> PersonnelLedgerRegistration
        {
            get { return new PersonnelLedgerRegistrationClient(httpClient); }
        }

        public override ResourceClient<Message> Message
        {
            get { return new MessageClient(httpClient); }
        }

        public override ResourceClient<RegistrationReason> RegistrationReason
        {
            get { return new RegistrationReasonClient(httpClient); }
        }

        public override ResourceClient<RegistrationReasonGroup> RegistrationReasonGroup
        {
            get { return new RegistrationReasonGroupClient(httpClient); }
        }

        public override ResourceClient<ServerTime> ServerTime
        {
            get { return new ServerTimeClient(httpClient); }
        }

        public override ResourceClient<ServerSettings> ServerSettings
        {
            get { return new ServerSettingsClient(httpClient); }
        }

        public override ResourceClient<ApplicationLogo> ApplicationLogo
        {
            get { return new ApplicationLogoClient(httpClient); }
        }

        public override ResourceClient<ActivityProgress> ActivityProgress
        {
            get { return new ActivityProgressClient(httpClient); }
        }

        public override ResourceClient<ActivityItem> ActivityItem
        {
            get { return new ActivityItemClient(httpClient); }
        }

        /// <summary>
        /// Builds a new OrganizationClient for resource access, while the Organizations property
        /// returns the list cached at construction.
        /// </summary>
        public override ResourceClient<Organization> Organization
        {
            get { return new OrganizationClient(httpClient); }
        }

        public override ResourceClient<ScheduleIntervalType> ScheduleIntervalType
        {
            get { return new ScheduleIntervalTypeClient(httpClient); }
        }

        public override ResourceClient<Account> Account
        {
            get { return new AccountClient(httpClient); }
        }

        public override ResourceClient<OnCall> OnCall
        {
            get { return new OnCallClient(httpClient); }
        }

        public override ResourceClient<PermissionCheck> PermissionCheck
        {
            get { return new PermissionCheckClient(httpClient); }
        }

        public override ResourceClient<FileExport> FileExport
        {
            get { return new FileExportClient(httpClient); }
        }

        public override ResourceClient<CalcQueue> CalcQueue
        {
            get { return new CalcQueueClient(httpClient); }
        }

        public override ResourceClient<EventLog> EventLog
        {
            get { return new EventLogClient(httpClient); }
        }

        public override ResourceClient<MyMessagesStatus> MyMessagesStatus
        {
            get { return new MyMessagesStatusClient(httpClient); }
        }

        public override ResourceClient<ScheduleInterval> ScheduleInterval
        {
            get { return new ScheduleIntervalClient(httpClient); }
        }

        public override ResourceClient<AlertSummary> AlertSummary
        {
            get { return new AlertSummaryClient(httpClient); }
        }

        /// <summary>
        /// TimePlan, TimePlanInterval and TimePlanFavorite each get their own client class, all
        /// wrapping the same httpClient.
        /// </summary>
        public override ResourceClient<TimePlan> TimePlan
        {
            get { return new TimePlanClient(httpClient); }
        }

        public override ResourceClient<TimePlanInterval> TimePlanInterval
        {
            get { return new TimePlanIntervalClient(httpClient); }
        }

        public override ResourceClient<TimePlanFavorite> TimePlanFavorite
        {
            get { return new TimePlanFavoriteClient(httpClient); }
        }



        #endregion Collections
    }
}
