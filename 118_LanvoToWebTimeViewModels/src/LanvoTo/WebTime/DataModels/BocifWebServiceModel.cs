/*
 * Sets up the HTTP client the same way BocifRestModel does, but without serializer precompilation.
 * It fetches the organization list in the constructor, so the model is created only once the
 * server returns one. Each service getter then wraps the shared client in a new service object,
 * and credential changes go to the HttpClient alone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// Reaches the Bocif services over HTTP through the service interfaces only (no resource
    /// collections, no notifications), with one HttpClient built from the settings.
    /// </summary>
    public class BocifWebServiceModel : BocifModel
    {
        /// <summary>
        /// Built once in the constructor and passed to every service client; UpdateCredentials
        /// changes it in place.
        /// </summary>
        HttpClient httpClient;
        Organization[] organizations;

        #region Constructors (1) 

        internal BocifWebServiceModel(BocifModelSettings settings)
            : base(settings)
        {
            // An empty or null username selects the constructor taking only the URI; otherwise the
            // overload taking username and password is used.
            httpClient = string.IsNullOrEmpty(settings.Username)
                ? new HttpClient(settings.Uri)
                : new HttpClient(settings.Uri, settings.Username, settings.Password);
            httpClient.IdentificationType = settings.IdentificationType;
            httpClient.Language = Thread.CurrentThread.CurrentUICulture;
            if (settings.UseProxy)
            {
                httpClient.UseProxy = true;
                httpClient.ProxyAddress = settings.ProxyAddress;
                // Empty port text means 0. Other text must parse as an integer, so "3128" gives
                // 3128; anything else makes Convert.ToInt32 throw and construction fails.
                httpClient.ProxyPort = !String.IsNullOrEmpty(settings.ProxyPort) ? Convert.ToInt32(settings.ProxyPort) : 0;
                httpClient.ProxyUser = settings.ProxyUser;
                httpClient.ProxyPassword = settings.ProxyPassword;
            }

            // Runs after all configuration, because GetOrganizationService wraps httpClient; only
            // a null result throws, and an empty array is accepted.
            organizations = GetOrganizationService().GetOrganizations(ViewPeriod.NowUntilForever);
            if (organizations == null)
                throw new NotFoundException();
        }

        #endregion Constructors 

        public override IEnumerable<Organization> Organizations
        {
            get { return organizations; }
        }

        public override void UpdateCredentials(string username, string password)
        {
            // With default credentials the given username and password are ignored, and there is
            // no notification client to update as well.
            if (!httpClient.IsUsingDefaultCredentials)
                httpClient.UpdateCredentials(username, password);
        }

        /// <summary>
        /// Every getter returns a new client object per call, and all of them share httpClient.
        /// </summary>
        public override IEmployeeService GetEmployeeService() { return new EmployeeClient(httpClient); }
        public override IOrganizationService GetOrganizationService() { return new OrganizationClient(httpClient); }
        public override IOrganizationalUnitService GetOrganizationalUnitService() { return new OrganizationalUnitClient(httpClient); }
        public override ISubsidiaryService GetSubsidiaryService() { return new SubsidiaryClient(httpClient); }
        public override ISalaryPeriodService GetSalaryPeriodService() { return new SalaryPeriodClient(httpClient); }
        public override IResourceMembershipService GetResourceMembershipService() { return new ResourceMembershipClient(httpClient); }
        public override IContractService GetContractService() { return new ContractClient(httpClient); }
        public override IRegistrationService GetRegistrationService() { return new RegistrationClient(httpClient); }
        public override IEmploymentService GetEmploymentService() { return new EmploymentClient(httpClient); }
        public override IWorkdayIntervalAdministrationService GetWorkdayIntervalAdministrationService() { return new WorkdayIntervalAdministrationClient(httpClient); }
        public override IAlertService GetAlertService() { return new AlertClient(httpClient); }
        public override IPlannedScheduleService GetPlannedScheduleService() { return new PlannedScheduleClient(httpClient); }
        public override IReportService GetReportService() { return new ReportClient(httpClient); }
        public override ISearchService GetSearchService() { return new SearchClient(httpClient); }
        public override INamedPeriodService GetNamedPeriodService() { return new NamedPeriodClient(httpClient); }
        public override IAccountGroupService GetAccountGroupService() { return new AccountGroupClient(httpClient); }
        public override IRightsGroupService GetRightsGroupService() { return new RightsGroupClient(httpClient); }
    }
}
