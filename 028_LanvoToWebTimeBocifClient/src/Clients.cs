/*
 * Maps each server resource to a typed client. Every class hands its HttpClient and a fixed
 * resource name to ResourceClient<T>, and each mapped operation is forwarded to an inherited Get,
 * GetAll, Post, Put or Delete. The interface-backed clients pass the organization identifier and
 * view period through, and turn identifier arrays into a single id string with
 * GetIdentifierString. Any interface member a client does not map throws NotSupportedException, so
 * callers of the service interfaces must use only the mapped ones. The classes after the
 * interface-backed ones add nothing but their resource name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Serialization;
using System.Net.Http.Headers;
using System.IO.Compression;

namespace LanvoTo.WebTime.Bocif.Client
{
	#region ResourceClients
	/// <summary>
	/// Implements IResourceMembershipService explicitly, so these members are reachable only
	/// through an interface reference. Create and update are forwarded to the base; the plain
	/// get-by-ids and delete throw NotSupportedException.
	/// </summary>
	public class ResourceMembershipClient: ResourceClient<ResourceMembership>, IResourceMembershipService
	{
		/// <summary>
		/// The string handed to the base constructor is fixed per class and is the resource name
		/// this client's inherited requests are built with.
		/// </summary>
		public ResourceMembershipClient( HttpClient httpClient ) : base( httpClient, "resourcemembership" )
		{
		}

		void IResourceMembershipService.CreateResourceMembership( OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period )
		{
            base.Post( oid, resourceMembership, period );
		}

		ResourceMembership[] IResourceMembershipService.GetResourceMemberships( OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		ResourceMembership[] IResourceMembershipService.GetResourceMembershipsWithInclude( OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period, string include )
		{
			// Whatever ids are passed, GetIdentifierString folds them into one id string for a
			// single-item Get, so the returned array always has exactly one element, even when
			// several ids were asked for.
			return new[] { base.Get( oid, period, include, base.GetIdentifierString( resourceMembershipIds ) ) };
		}

		void IResourceMembershipService.UpdateResourceMembership( OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period )
		{
            // Put receives null as its id string here, whereas the employment, planned schedule
            // and rights group updates pass the entity's own Id.
            base.Put( oid, resourceMembership, period, null );
		}

		void IResourceMembershipService.DeleteResourceMembership( OrganizationIdentifier oid, Identifier resourceMembershipId, ViewPeriod period )
		{
			throw new NotSupportedException();
		}
	}

	public class SubsidiaryClient : ResourceClient<Subsidiary>, ISubsidiaryService
	{
		public SubsidiaryClient( HttpClient httpClient ) : base( httpClient, "subsidiary" )
		{
		}

		#region ISubsidiaryService Members

		Subsidiary ISubsidiaryService.CreateSubsidiary( OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		Subsidiary[] ISubsidiaryService.GetSubsidiaries( OrganizationIdentifier oid, Identifier[] subsidiaryIds, ViewPeriod period )
		{
			// A null id array selects the list form of Get, which returns the whole array for the
			// period. Otherwise the ids become one id string and the single result is wrapped in a
			// one-element array. An empty include is sent in both cases.
			if( subsidiaryIds == null )
			{
				return base.Get( oid, period, string.Empty );
			}
			return new[] { base.Get( oid, period, string.Empty, base.GetIdentifierString( subsidiaryIds ) ) };
		}

		void ISubsidiaryService.UpdateSubsidiary( OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void ISubsidiaryService.DeleteSubsidiary( OrganizationIdentifier oid, Subsidiary subsidiaryId, ViewPeriod period )
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	/// <summary>
	/// Of the four get overloads, only the two GetEmploymentsWithInclude ones are mapped. The plain
	/// GetEmployments overloads, with or without the payroll flag, throw NotSupportedException.
	/// </summary>
	public class EmploymentClient : ResourceClient<Employment>, IEmploymentService
	{
		public EmploymentClient( HttpClient httpClient ) : base( httpClient, "employment" )
		{
		}

		#region IEmploymentService Members

		Employment IEmploymentService.CreateEmployment( OrganizationIdentifier oid, Employment employment, ViewPeriod period )
		{
			// After posting, the method returns the same Employment object it was given.
			base.Post( oid, employment, period );
			return employment;
		}

		Employment[] IEmploymentService.GetEmployments( OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		Employment[] IEmploymentService.GetEmploymentsWithInclude( OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, string include )
		{
			// Uses the same null-versus-ids split as GetSubsidiaries, but passes the caller's
			// include value on instead of an empty string.
			if( employmentIds == null )
			{
				return base.Get( oid, period, include );
			}
			return new[] { base.Get( oid, period, include, base.GetIdentifierString( employmentIds ) ) };
		}

		Employment[] IEmploymentService.GetEmployments( OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, bool isPayrollRequest )
		{
			throw new NotSupportedException();
		}

		Employment[] IEmploymentService.GetEmploymentsWithInclude( OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, string include, bool isPayrollRequest )
		{
			// The flag goes to the server's query context as "p=isPayrollRequest=true".
			var queryContext = isPayrollRequest ? new Dictionary<string, string> { { "isPayrollRequest", "true" } } : null;
			// This overload does not pass oid on. When isPayrollRequest is false the query context
			// is null, so no extra query entry is added.
			if( employmentIds == null )
			{
				// A null id array goes through GetAll, with null in the argument between include
				// and the query context.
				return base.GetAll( period, include, null, queryContext );
			}
			// For specific ids, the id string is the first argument of this Get overload rather
			// than oid. The result is still a one-element array.
			return new[] { base.Get( base.GetIdentifierString( employmentIds ), period, include, null, queryContext ) };
		}

		void IEmploymentService.UpdateEmployment( OrganizationIdentifier oid, Employment employment, ViewPeriod period )
		{
			// The id string comes from the employment's own Id, so the object passed in must carry
			// the identifier of the record to update.
			base.Put( oid, employment, period, base.GetIdentifierString( employment.Id ) );
		}

		void IEmploymentService.DeleteEmployment( OrganizationIdentifier oid, Identifier employmentId, ViewPeriod period )
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	/// <summary>
	/// Only CreateRegistration is mapped; the three registration queries throw
	/// NotSupportedException.
	/// </summary>
	public class RegistrationClient : ResourceClient<Registration>, IRegistrationService
	{
		public RegistrationClient( HttpClient client ) : base( client, "registration" ) { }

		#region IRegistrationService Members

		void IRegistrationService.CreateRegistration( OrganizationIdentifier oid, int? terminalSerialNo, Registration registration, ViewPeriod viewPeriod )
		{
			// terminalSerialNo is not passed on; only oid, the registration and the view period
			// reach Post.
			base.Post( oid, registration, viewPeriod );
		}

		Registration[] IRegistrationService.GetRegistrationsForEmployees( OrganizationIdentifier oid, Identifier[] employees, ViewPeriod viewPeriod )
		{
			throw new NotSupportedException();
		}

		Registration[] IRegistrationService.GetRegistrationsForTerminals( OrganizationIdentifier oid, Identifier[] terminals, ViewPeriod viewPeriod )
		{
			throw new NotSupportedException();
		}

		Dictionary<Identifier, Registration[]> IRegistrationService.GetRegistrationsPerEmployee( OrganizationIdentifier oid, Identifier[] employeeIds, ViewPeriod viewPeriod, bool serviceAuthorization )
		{
			throw new NotSupportedException();
		}

		#endregion
	}

	public class PlannedScheduleClient : ResourceClient<PlannedSchedule>, IPlannedScheduleService
	{
		public PlannedScheduleClient( HttpClient client ) : base( client, "plannedschedule" ) { }

		#region IPlannedScheduleService Members

		PlannedSchedule IPlannedScheduleService.CreatePlannedSchedule( OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period )
		{
			base.Post( oid, plannedSchedule, period );
			return new PlannedSchedule();
		}

		PlannedSchedule[] IPlannedScheduleService.GetPlannedSchedulesWithInclude( OrganizationIdentifier oid, Identifier[] plannedScheduleIds, string include, ViewPeriod period )
		{
			// plannedScheduleIds is not passed on. This returns the full list for the period with
			// the given include, whatever ids are asked for.
			return base.Get( oid, period, include );
		}

		PlannedSchedule[] IPlannedScheduleService.GetPlannedSchedules( OrganizationIdentifier oid, Identifier[] plannedScheduleIds, ViewPeriod period )
		{
			// Behaves like the include variant with an empty include; the ids are likewise not
			// passed on.
			return base.Get( oid, period, String.Empty );
		}

		void IPlannedScheduleService.UpdatePlannedSchedule( OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period )
		{
			// As with employments, the schedule's own Id supplies the id string that selects the
			// record to update.
			base.Put( oid, plannedSchedule, period, base.GetIdentifierString( plannedSchedule.Id ) );
		}

		void IPlannedScheduleService.DeletePlannedSchedule( OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		#endregion
	}

	public class ReportClient : ResourceClient<Report>, IReportService
	{
		public ReportClient( HttpClient client ) : base( client, "report" ) { }

		Report IReportService.GetReport( OrganizationIdentifier oid, string name, string parameter, ViewPeriod period )
		{
			// The id string is the report name, with the parameter appended after a semicolon when
			// one is given. Name "totals" with parameter "dept=4" becomes "totals;dept=4", while a
			// null or empty parameter sends just "totals". The include is null.
			return base.Get( oid, period, null, string.IsNullOrEmpty( parameter ) ? name : name + ";" + parameter );
		}
	}

	public class SearchClient : ResourceClient<SearchResultSet>, ISearchService
	{
		public SearchClient( HttpClient client ) : base( client, "search" ) { }

		SearchResultSet ISearchService.GetSearchResultSet( OrganizationIdentifier oid, string searchText, ViewPeriod period )
		{
			// The search text goes in the id-string position the other clients use for
			// identifiers, with an empty include; the result is a single SearchResultSet.
			return base.Get( oid, period, string.Empty, searchText );
		}
	}

	public class NamedPeriodClient : ResourceClient<NamedPeriod>, INamedPeriodService
	{
		public NamedPeriodClient( HttpClient client ) : base( client, "namedperiod" ) { }


		#region INamedPeriodService Members

		NamedPeriod[] INamedPeriodService.GetNamedPeriods( OrganizationIdentifier oid, ViewPeriod period )
		{
			// Only listing every named period for the view period is mapped. Each lookup, create,
			// update and delete member below throws NotSupportedException.
			return base.Get( oid, period, String.Empty );
		}

		NamedPeriod INamedPeriodService.GetNamedPeriod( OrganizationIdentifier oid, Identifier identifier, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		NamedPeriod INamedPeriodService.GetNamedPeriodByName( OrganizationIdentifier oid, string name, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		NamedPeriod INamedPeriodService.CreateNamedPeriod( OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void INamedPeriodService.CreateNamedPeriods( OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void INamedPeriodService.UpdateNamedPeriod( OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void INamedPeriodService.DeleteNamedPeriod( OrganizationIdentifier oid, Identifier identifier, ViewPeriod period )
		{
            throw new NotSupportedException();
		}

		#endregion
	}

	public class AccountGroupClient : ResourceClient<AccountGroup>, IAccountGroupService
	{
		public AccountGroupClient( HttpClient client ) : base( client, "accountgroup" ) { }

		#region IAccountGroupService Members

		/// <summary>
		/// Unlike the other interface-backed clients, these members are public rather than
		/// explicit, so they can also be called directly on an AccountGroupClient reference.
		/// </summary>
		public AccountGroup CreateAccountGroup( OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		public AccountGroup[] GetAccountGroups( OrganizationIdentifier oid, Identifier[] accountGroupIds, ViewPeriod period )
		{
            // The ids are not passed on. The string "account" goes in the include position; it is
            // the same string AccountClient uses as its resource name.
            return base.Get(oid, period, "account");
		}

		public void UpdateAccountGroup( OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		public void UpdateAccountGroupByName( OrganizationIdentifier oid, string nameEntryToUpdate, AccountGroup accountGroup, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		public void DeleteAccountGroup( OrganizationIdentifier oid, Identifier accountGroupId, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		#endregion
	}
	
	/// <summary>
	/// Rights groups map create, list, update by the group's Id and delete by the group's Id. The
	/// by-id lookup, by-name update and delete, batch update and delete-by-id members throw
	/// NotSupportedException.
	/// </summary>
	public class RightsGroupClient : ResourceClient<RightsGroup>, IRightsGroupService
	{
		public RightsGroupClient( HttpClient client ) : base( client, "rightsgroup" ) { }

		#region IRightsGroupService Members

		RightsGroup IRightsGroupService.CreateRightsGroup( OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period )
		{
			base.Post( oid, rightsGroup, period );
			return new RightsGroup();
		}

		RightsGroup[] IRightsGroupService.GetRightsGroups( OrganizationIdentifier oid, ViewPeriod viewPeriod )
		{
			// Fetches every rights group for the view period, passing null as the include.
			return base.Get( oid, viewPeriod, null );
		}

		RightsGroup[] IRightsGroupService.GetRightsGroupsById( OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod viewPeriod )
		{
			throw new NotSupportedException();
		}

		void IRightsGroupService.UpdateRightsGroup( OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period )
		{
			// The group's own Id supplies the id string for the update, as in the other Put-based
			// updates.
			base.Put( oid, rightsGroup, period, base.GetIdentifierString(rightsGroup.Id) );
		}

		void IRightsGroupService.UpdateRightsGroupByName( OrganizationIdentifier oid, string name, RightsGroup rightsGroup, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void IRightsGroupService.UpdateRightsGroups( OrganizationIdentifier oid, RightsGroup[] rightsGroups, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void IRightsGroupService.DeleteRightsGroupById( OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void IRightsGroupService.DeleteRightsGroupByName( OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period )
		{
			throw new NotSupportedException();
		}

		void IRightsGroupService.DeleteRightsGroup( OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period )
		{
			// Deletion is keyed on the Id of the rights group object passed in.
			// DeleteRightsGroupById, which takes a bare identifier, throws NotSupportedException
			// instead.
			base.Delete( oid, period, base.GetIdentifierString( rightsGroup.Id ) );
		}

		#endregion
	}

	/// <summary>
	/// From here to the end, each client only binds an entity type to a resource name and
	/// implements no service interface. All requests use the inherited ResourceClient&lt;T&gt;
	/// members directly.
	/// </summary>
	public class LocalizedTextClient : ResourceClient<LocalizedText>
	{
        public LocalizedTextClient(HttpClient client) : base(client, "text") { }
	}

    public class ProjectClient : ResourceClient<Project>
    {
        public ProjectClient(HttpClient client) : base(client, "project") { }
    }

    public class ActivityClient : ResourceClient<Activity>
    {
        public ActivityClient(HttpClient client) : base(client, "activity") { }
    }
    
    public class AccountDomainClient : ResourceClient<AccountDomain>
    {
        public AccountDomainClient(HttpClient client) : base(client, "accountdomain") { }
    }

    public class CostCentreClient : ResourceClient<CostCentre>
    {
        public CostCentreClient(HttpClient client) : base(client, "costcentre") { }
    }

    public class CostCentreRegistrationClient : ResourceClient<CostCentreRegistration>
    {
        public CostCentreRegistrationClient(HttpClient client) : base(client, "costcentreregistration") { }
    }

    public class ServerSettingsClient : ResourceClient<ServerSettings>
    {
        public ServerSettingsClient(HttpClient client) : base(client, "serversetting") { }
    }

    public class PayrollTransactionClient : ResourceClient<PayrollTransaction>
    {
        public PayrollTransactionClient(HttpClient client) : base(client, "payrolltransaction") { }
    }

    public class MessageClient : ResourceClient<Message>
    {
        public MessageClient(HttpClient client) : base(client, "message") { }
    }

    public class RegistrationReasonClient : ResourceClient<RegistrationReason>
    {
        public RegistrationReasonClient(HttpClient client) : base(client, "registrationreason") { }
    }

    public class RegistrationReasonGroupClient : ResourceClient<RegistrationReasonGroup>
    {
        public RegistrationReasonGroupClient(HttpClient client) : base(client, "registrationreasongroup") { }
    }

    public class ServerTimeClient : ResourceClient<ServerTime>
    {
        public ServerTimeClient(HttpClient client) : base(client, "servertime") { }
    }

    public class ApplicationLogoClient : ResourceClient<ApplicationLogo>
    {
        public ApplicationLogoClient(HttpClient client) : base(client, "applicationlogo") { }
    }

    public class ActivityProgressClient : ResourceClient<ActivityProgress>
    {
        public ActivityProgressClient(HttpClient client) : base(client, "activityprogress") { }
    }

    public class ActivityItemClient : ResourceClient<ActivityItem>
    {
        public ActivityItemClient(HttpClient client) : base(client, "activityitem") { }
    }

    public class ScheduleIntervalTypeClient : ResourceClient<ScheduleIntervalType>
    {
        public ScheduleIntervalTypeClient(HttpClient client) : base(client, "scheduleintervaltype") { }
    }

    /// <summary>
    /// "account" is also the include value that AccountGroupClient.GetAccountGroups sends.
    /// </summary>
    public class AccountClient : ResourceClient<Account>
    {
        public AccountClient(HttpClient client) : base(client, "account") { }
    }

    public class OnCallClient : ResourceClient<OnCall>
    {
        public OnCallClient(HttpClient client) : base(client, "oncall") { }
    }

    public class PersonnelLedgerClient : ResourceClient<PersonnelLedger>
    {
        public PersonnelLedgerClient(HttpClient client) : base(client, "personnelledger") { }
    }

    public class PersonnelLedgerRegistrationClient : ResourceClient<PersonnelLedgerRegistration>
    {
        public PersonnelLedgerRegistrationClient(HttpClient client) : base(client, "personnelledgerregistration") { }
    }

    public class PermissionCheckClient : ResourceClient<PermissionCheck>
    {
        public PermissionCheckClient(HttpClient client) : base(client, "permissioncheck") { }
    }

    public class FileExportClient : ResourceClient<FileExport>
    {
        public FileExportClient(HttpClient client) : base(client, "fileexport") { }
    }

    public class CalcQueueClient : ResourceClient<CalcQueue>
    {
        public CalcQueueClient(HttpClient client) : base(client, "calcqueue") { }
    }

    public class EventLogClient : ResourceClient<EventLog>
    {
        public EventLogClient(HttpClient client) : base(client, "eventlog") { }
    }

    public class MyMessagesStatusClient : ResourceClient<MyMessagesStatus>
    {
        public MyMessagesStatusClient(HttpClient client) : base(client, "mymessagesstatus") { }
    }

    public class ScheduleIntervalClient : ResourceClient<ScheduleInterval>
    {
        public ScheduleIntervalClient(HttpClient client) : base(client, "scheduleinterval") { }
    }

    public class AlertSummaryClient : ResourceClient<AlertSummary>
    {
        public AlertSummaryClient(HttpClient client) : base(client, "alertsummary") { }
    }

    public class TimePlanClient : ResourceClient<TimePlan>
    {
        public TimePlanClient(HttpClient client) : base(client, "timeplan") { }
    }

    public class TimePlanIntervalClient : ResourceClient<TimePlanInterval>
    {
        public TimePlanIntervalClient(HttpClient client) : base(client, "timeplaninterval") { }
    }

    public class TimePlanFavoriteClient : ResourceClient<TimePlanFavorite>
    {
        public TimePlanFavoriteClient(HttpClient client) : base(client, "timeplanfavorite") { }
    }
	#endregion
}
