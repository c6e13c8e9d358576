using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanvoTo.WebTime;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Contains all the resources and their metadata.
	/// </summary>
	public static class Resource
	{
		/// <summary>
		/// Runs once, on first use of any member of Resource. C# runs the static field initializers
		/// before this body, so nameIndex and typeIndex already exist here even though they are
		/// declared further down.
		/// </summary>
		static Resource()
		{
			// Index all the available resources.
			foreach (PropertyInfo property in typeof(Resource).GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				// Every public static property of this class becomes a resource, so adding such a
				// property is all it takes to publish one. A property that fails to register
				// throws from here, and the class becomes unusable as a
				// TypeInitializationException.
				AddResourceFromProperty(property);
			}
		}

		/// <summary>
		/// The property name becomes the resource name, and the property type becomes the handler
		/// type. Both must be unique: Dictionary.Add throws on a duplicate. Names are compared
		/// ignoring case, so "Account" and "account" clash.
		/// </summary>
		private static void AddResourceFromProperty(PropertyInfo property)
		{
			// Create the resource description.
			var resource = new ResourceDescription()
				{
					Name = property.Name,
					HandlerType = property.PropertyType,
					Factory = (Func<IEntityHandler>)Delegate.CreateDelegate(typeof(Func<IEntityHandler>), property.GetGetMethod()),
					Operations = GetOperations(property.PropertyType),
					Converters = GetConverters(property),
				};

			// Index the resource.
			nameIndex.Add(property.Name, resource);
			// Two properties returning the same handler type would throw here, so each handler
			// type may back only one resource.
			typeIndex.Add(resource.HandlerType, resource);
		}

		/// <summary>
		/// Builds the converters declared on the property with ResourceTypeConverterAttribute,
		/// keyed by each converter's Type string, ignoring case. Returns null, not an empty
		/// dictionary, when the property has no such attribute. Callers of
		/// ResourceDescription.Converters must allow for that.
		/// </summary>
		private static Dictionary<string, IResourceTypeConverter> GetConverters(PropertyInfo property)
		{
			Dictionary<string, IResourceTypeConverter> result = null;

			foreach (ResourceTypeConverterAttribute attribute in property.GetCustomAttributes(typeof(ResourceTypeConverterAttribute), true))
			{
				// The converter type needs a public parameterless constructor and must implement
				// IResourceTypeConverter. Otherwise this throws during type initialisation.
				var converter = (IResourceTypeConverter)Activator.CreateInstance(attribute.TypeConverter);

				// The dictionary is created lazily, so that resources without converters keep a
				// null Converters.
				if (result == null)
				{
					result = new Dictionary<string, IResourceTypeConverter>(StringComparer.InvariantCultureIgnoreCase);
				}

				// Two converters reporting the same Type, ignoring case, would throw here.
				result.Add(converter.Type, converter);
			}

			return result;
		}

		/// <summary>
		/// Returns the operations that the specified resource handler supports.
		/// </summary>
		/// <param name="type">The resource handler type to obtain supported operations for.</param>
		/// <returns>Returns the supported operations for the specified resource.</returns>
		private static ResourceOperation GetOperations(Type type)
		{
			// Operations are inferred from the public instance method names declared on the
			// handler type itself. Because of DeclaredOnly, a method that is only inherited from a
			// base handler adds no operation.
			ResourceOperation result = ResourceOperation.None;

			// Any reflection failure is swallowed. Flags already set before the failure are kept,
			// and the rest are left out.
			try
			{
				// Inherit this operation supports from the type.
				foreach (MemberInfo member in type.GetMembers(BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public))
				{
					// Check if this is a method.
					if (member.MemberType == MemberTypes.Method)
					{
						// Overloads with the same name just set the same flag again. For example,
						// a handler declaring only GetQuery and DeleteEntity gets Read | Delete.
						switch (member.Name)
						{
							case "CreateEntity":
								result |= ResourceOperation.Create;
								break;
							case "UpdateEntity":
								result |= ResourceOperation.Update;
								break;
							case "DeleteEntity":
								result |= ResourceOperation.Delete;
								break;
							case "GetQuery":
								result |= ResourceOperation.Read;
								break;
						}
					}
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Dictionary of resources keyed by their name.
		/// </summary>
		private static Dictionary<string, ResourceDescription> nameIndex = new Dictionary<string, ResourceDescription>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Dictionary of resources keyed by their handler type.
		/// </summary>
		private static Dictionary<Type, ResourceDescription> typeIndex = new Dictionary<Type, ResourceDescription>();

		/// <summary>
		/// Returns the resource with the specified name.
		/// </summary>
		/// <param name="name">The name of the resource to return.</param>
		/// <returns>The resource with the specified name, or null if no such resource was found.</returns>
		public static ResourceDescription GetByName(string name)
		{
			// Handle multiple resource names delimited with ';' as the first one. Normally, this shouldn't happen,
			// however we've experienced the bug when uploading a resource that uses the upload handler.
			if (name.Contains(";"))
			{
				// Only the first name is used. For example, "Employee;Contract" is looked up as
				// "Employee". The lookup ignores case. A null name throws at the Contains call
				// above.
				name = name.Split(';')[0];
			}

			if (nameIndex.TryGetValue(name, out ResourceDescription result))
			{
				return result;
			}

			// Unknown names give null rather than throwing.
			return null;
		}

		/// <summary>
		/// Returns the resource representing the specified handler type.
		/// </summary>
		/// <param name="type">The entity handler type to search for.</param>
		/// <returns>The resource representing the specified entity handler type, or null if no such resource was found.</returns>
		public static ResourceDescription GetByType(Type type)
		{
			// Matches the exact handler type only. A subclass of a registered handler type is not
			// found and yields null.
			if (typeIndex.TryGetValue(type, out ResourceDescription result))
			{
				return result;
			}

			return null;
		}

		/// <summary>
		/// Returns the list of all resources.
		/// </summary>
		/// <returns>All the resources.</returns>
		public static IEnumerable<ResourceDescription> GetAllResources()
		{
			// This is the dictionary's live value collection, not a copy, and its order is not
			// guaranteed.
			return nameIndex.Values;
		}

		public static OrganizationEntityHandler Organization
		{
			// Each read builds a new handler, so handlers are never shared. The same holds for
			// Factory, which calls these getters.
			get { return new OrganizationEntityHandler(); }
		}
		
		public static ResourceEntityHandler ResourceMembership
		{
			get { return new ResourceEntityHandler(); }
		}
		
		public static SubsidiaryEntityHandler Subsidiary
		{
			get { return new SubsidiaryEntityHandler(); }
		}
		
		public static EmploymentEntityHandler Employment
		{
			get { return new EmploymentEntityHandler(); }
		}
		
		public static EmployeeEntityHandler Employee
		{
			get { return new EmployeeEntityHandler(); }
		}
		
		/// <summary>
		/// Only resources marked like this get a non-null Converters.
		/// </summary>
		[ResourceTypeConverter(typeof(EmployeeImageTypeConverter))]
		public static EmployeeImageEntityHandler EmployeeImage
		{
			get { return new EmployeeImageEntityHandler(); }
		}
		
		public static OrganizationalUnitEntityHandler OrganizationalUnit
		{
			get { return new OrganizationalUnitEntityHandler(); }
		}
		
		public static OrganizationalUnitSubUnitsEntityHandler SubUnit
		{
			get { return new OrganizationalUnitSubUnitsEntityHandler(); }
		}
		
		public static OrganizationalUnitStatisticsEntityHandler OrganizationalUnitStatistics
		{
			get { return new OrganizationalUnitStatisticsEntityHandler(); }
		}
		
		public static OrganizationalUnitEffectiveRightsEntityHandler OrganizationalUnitEffectiveRights
		{
			get { return new OrganizationalUnitEffectiveRightsEntityHandler(); }
		}
		
		public static AdministrationMembershipEntityHandler AdministrationMembership
		{
			get { return new AdministrationMembershipEntityHandler(); }
		}
		
		public static EmployeeGroupEntityHandler EmployeeGroup
		{
			get { return new EmployeeGroupEntityHandler(); }
		}
		
		public static TerminalEntityHandler Terminal
		{
			get { return new TerminalEntityHandler(); }
		}
		
		public static TerminalOsSoftwareEntityHandler TerminalOsSoftware
		{
			get { return new TerminalOsSoftwareEntityHandler(); }
		}
		
		public static TerminalAppSoftwareEntityHandler TerminalAppSoftware
		{
			get { return new TerminalAppSoftwareEntityHandler(); }
		}
		
		public static TerminalContractGroupEntityHandler TerminalContractGroup
		{
			get { return new TerminalContractGroupEntityHandler(); }
		}
		
		public static TerminalTimeZoneEntityHandler TerminalTimeZone
		{
			get { return new TerminalTimeZoneEntityHandler(); }
		}
		
		public static PermissionEntityHandler Permission
		{
			get { return new PermissionEntityHandler(); }
		}
		
		public static AccountDomainEntityHandler AccountDomain
		{
			get { return new AccountDomainEntityHandler(); }
		}
		
		public static AccountGroupEntityHandler AccountGroup
		{
			get { return new AccountGroupEntityHandler(); }
		}
		
		public static AccountGroupSubGroupsEntityHandler SubAccountGroup
		{
			get { return new AccountGroupSubGroupsEntityHandler(); }
		}
		
		public static AccountEntityHandler Account
		{
			get { return new AccountEntityHandler(); }
		}
		
		public static CalcEngineEntityHandler CalcEngine
		{
			get { return new CalcEngineEntityHandler(); }
		}
		
		public static CalcEngineScheduleIntervalTypeReferenceEntityHandler CalcEngineScheduleIntervalTypeReference
		{
			get { return new CalcEngineScheduleIntervalTypeReferenceEntityHandler(); }
		}
		
		public static ContractEntityHandler Contract
		{
			get { return new ContractEntityHandler(); }
		}
		
		public static ContractNamedPeriodReferenceEntityHandler ContractNamedPeriodReference
		{
			get { return new ContractNamedPeriodReferenceEntityHandler(); }
		}
		
		public static ContractScheduleIntervalTypeReferenceEntityHandler ContractScheduleIntervalTypeReference
		{
			get { return new ContractScheduleIntervalTypeReferenceEntityHandler(); }
		}
		
		public static ContractAccountReferenceEntityHandler ContractAccountReference
		{
			get { return new ContractAccountReferenceEntityHandler(); }
		}
		
		public static ContractRegistrationReasonReferenceEntityHandler ContractRegistrationReasonReference
		{
			get { return new ContractRegistrationReasonReferenceEntityHandler(); }
		}
		
		public static ContractReasonGroupEntityHandler ContractReason
		{
			get { return new ContractReasonGroupEntityHandler(); }
		}
		
		public static ContractRuleEntityHandler ContractRule
		{
			get { return new ContractRuleEntityHandler(); }
		}
		
		public static ContractRuleNamedPeriodReferenceEntityHandler ContractRuleNamedPeriodReference
		{
			get { return new ContractRuleNamedPeriodReferenceEntityHandler(); }
		}
		
		public static ContractRuleScheduleIntervalTypeReferenceEntityHandler ContractRuleScheduleIntervalTypeReference
		{
			get { return new ContractRuleScheduleIntervalTypeReferenceEntityHandler(); }
		}
		
		public static ContractRuleAccountReferenceEntityHandler ContractRuleAccountReference
		{
			get { return new ContractRuleAccountReferenceEntityHandler(); }
		}
		
		public static ContractRuleRegistrationReasonReferenceEntityHandler ContractRuleRegistrationReasonReference
		{
			get { return new ContractRuleRegistrationReasonReferenceEntityHandler(); }
		}
		
		public static ContractRuleIntervalEntityHandler ContractRuleInterval
		{
			get { return new ContractRuleIntervalEntityHandler(); }
		}
		
		public static ContractTypeEntityHandler ContractType
		{
			get { return new ContractTypeEntityHandler(); }
		}
		
		public static ContractRuleTypeEntityHandler ContractRuleType
		{
			get { return new ContractRuleTypeEntityHandler(); }
		}
		
		public static CostCentreEntityHandler CostCentre
		{
			get { return new CostCentreEntityHandler(); }
		}
		
		public static CostCentreRegistrationEntityHandler CostCentreRegistration
		{
			get { return new CostCentreRegistrationEntityHandler(); }
		}
		
		public static PlannedScheduleEntityHandler PlannedSchedule
		{
			get { return new PlannedScheduleEntityHandler(); }
		}
		
		public static PlannedScheduleDetailsEntityHandler PlannedScheduleDetails
		{
			get { return new PlannedScheduleDetailsEntityHandler(); }
		}
		
		public static ScheduleSubstitutionEntityHandler ScheduleSubstitution
		{
			get { return new ScheduleSubstitutionEntityHandler(); }
		}
		
		public static ScheduleIntervalTypeEntityHandler ScheduleIntervalType
		{
			get { return new ScheduleIntervalTypeEntityHandler(); }
		}
		
		public static ScheduleIntervalCategoryEntityHandler ScheduleIntervalCategory
		{
			get { return new ScheduleIntervalCategoryEntityHandler(); }
		}
		
		public static ResultingIntervalEntityHandler ResultingInterval
		{
			get { return new ResultingIntervalEntityHandler(); }
		}
		
		public static AccountTransactionEntityHandler AccountTransaction
		{
			get { return new AccountTransactionEntityHandler(); }
		}
		
		public static AccountBalanceEntityHandler AccountBalance
		{
			get { return new AccountBalanceEntityHandler(); }
		}
		
		public static ManualAccountTransactionEntityHandler ManualAccountTransaction
		{
			get { return new ManualAccountTransactionEntityHandler(); }
		}
		
		public static RightsGroupEntityHandler RightsGroup
		{
			get { return new RightsGroupEntityHandler(); }
		}
		
		public static RegistrationEntityHandler Registration
		{
			get { return new RegistrationEntityHandler(); }
		}
		
		public static RegistrationReasonEntityHandler RegistrationReason
		{
			get { return new RegistrationReasonEntityHandler(); }
		}
		
		public static RegistrationReasonGroupEntityHandler RegistrationReasonGroup
		{
			get { return new RegistrationReasonGroupEntityHandler(); }
		}
		
		public static NamedPeriodEntityHandler NamedPeriod
		{
			get { return new NamedPeriodEntityHandler(); }
		}
		
		public static SettingsEntityHandler Setting
		{
			get { return new SettingsEntityHandler(); }
		}
		
		public static ServerSettingsEntityHandler ServerSetting
		{
			get { return new ServerSettingsEntityHandler(); }
		}
		
		public static TerminalSettingsHandler TerminalSetting
		{
			get { return new TerminalSettingsHandler(); }
		}
		
		public static WorkdayEntityHandler Workday
		{
			get { return new WorkdayEntityHandler(); }
		}
		
		public static AlertEntityHandler Alert
		{
			get { return new AlertEntityHandler(); }
		}
		
		public static AllAlertsEntityHandler AllAlerts
		{
			get { return new AllAlertsEntityHandler(); }
		}
		
		public static WorkdayIntervalEntityHandler WorkdayInterval
		{
			get { return new WorkdayIntervalEntityHandler(); }
		}
		
		public static WorkdayIntervalAdministrationEntityHandler WorkdayIntervalAdministration
		{
			get { return new WorkdayIntervalAdministrationEntityHandler(); }
		}
		
		public static WorkdayIntervalAdministrationSummaryEntityHandler WorkdayIntervalAdministrationSummary
		{
			get { return new WorkdayIntervalAdministrationSummaryEntityHandler(); }
		}
		
		public static ScheduleIntervalEntityHandler ScheduleInterval
		{
			get { return new ScheduleIntervalEntityHandler(); }
		}
		
		public static SalaryPeriodEntityHandler SalaryPeriod
		{
			get { return new SalaryPeriodEntityHandler(); }
		}
		
		public static PayrollSystemEntityHandler PayrollSystem
		{
			get { return new PayrollSystemEntityHandler(); }
		}
		
		public static PayrollAccountCodeEntityHandler PayrollAccountCode
		{
			get { return new PayrollAccountCodeEntityHandler(); }
		}
		
		public static PayrollSystemTypeEntityHandler PayrollSystemType
		{
			get { return new PayrollSystemTypeEntityHandler(); }
		}
		
		public static ImportSystemEntityHandler ImportSystem
		{
			get { return new ImportSystemEntityHandler(); }
		}
		
		public static ImportScheduleIntervalEntityHandler ImportScheduleInterval
		{
			get { return new ImportScheduleIntervalEntityHandler(); }
		}
		
		public static ImportSystemTypeEntityHandler ImportSystemType
		{
			get { return new ImportSystemTypeEntityHandler(); }
		}
		
		/// <summary>
		/// The Report resource gets its converters from this attribute, keyed by the converter's
		/// Type string.
		/// </summary>
		[ResourceTypeConverter(typeof(ReportTypeConverter))]
		public static ReportEntityHandler Report
		{
			get { return new ReportEntityHandler(); }
		}
		
		public static WorkdayNoteEntityHandler WorkdayNote
		{
			get { return new WorkdayNoteEntityHandler(); }
		}
		
		public static SearchEntityHandler Search
		{
			get { return new SearchEntityHandler(); }
		}
		
		public static AttendanceStatusEntityHandler AttendanceStatus
		{
			get { return new AttendanceStatusEntityHandler(); }
		}
		
		public static TextEntityHandler Text
		{
			get { return new TextEntityHandler(); }
		}
		
		public static TextDomainEntityHandler TextDomain
		{
			get { return new TextDomainEntityHandler(); }
		}
		
		public static ProjectEntityHandler Project
		{
			get { return new ProjectEntityHandler(); }
		}
		
		public static ActivityEntityHandler Activity
		{
			get { return new ActivityEntityHandler(); }
		}
		
		public static ActivityRelationshipEntityHandler ActivityRelationship
		{
			get { return new ActivityRelationshipEntityHandler(); }
		}
		
		public static ActivityAccountAssignmentEntityHandler ActivityAccountAssignment
		{
			get { return new ActivityAccountAssignmentEntityHandler(); }
		}
		
		public static ActivityProgressEntityHandler ActivityProgress
		{
			get { return new ActivityProgressEntityHandler(); }
		}
		
		public static PayrollTransactionEntityHandler PayrollTransaction
		{
			get { return new PayrollTransactionEntityHandler(); }
		}
		
		public static MessageEntityHandler Message
		{
			get { return new MessageEntityHandler(); }
		}
		
		public static ServerTimeEntityHandler ServerTime
		{
			get { return new ServerTimeEntityHandler(); }
		}
		
		public static ApplicationLogoEntityHandler ApplicationLogo
		{
			get { return new ApplicationLogoEntityHandler(); }
		}
		
		public static ActivityItemEntityHandler ActivityItem
		{
			get { return new ActivityItemEntityHandler(); }
		}
		
		public static OnCallEntityHandler OnCall
		{
			get { return new OnCallEntityHandler(); }
		}
		
		public static PersonnelLedgerEntityHandler PersonnelLedger
		{
			get { return new PersonnelLedgerEntityHandler(); }
		}
		
		public static PersonnelLedgerRegistrationEntityHandler PersonnelLedgerRegistration
		{
			get { return new PersonnelLedgerRegistrationEntityHandler(); }
		}
		
		public static PermissionCheckEntityHandler PermissionCheck
		{
			get { return new PermissionCheckEntityHandler(); }
		}
		
		public static FileExportEntityHandler FileExport
		{
			get { return new FileExportEntityHandler(); }
		}
		
		public static CalcQueueEntityHandler CalcQueue
		{
			get { return new CalcQueueEntityHandler(); }
		}
		
		public static EventLogEntityHandler EventLog
		{
			get { return new EventLogEntityHandler(); }
		}
		
		public static MyMessagesStatusEntityHandler MyMessagesStatus
		{
			get { return new MyMessagesStatusEntityHandler(); }
		}
		
		public static AlertSummaryEntityHandler AlertSummary
		{
			get { return new AlertSummaryEntityHandler(); }
		}
		
		public static TimePlanEntityHandler TimePlan
		{
			get { return new TimePlanEntityHandler(); }
		}
		
		public static TimePlanIntervalEntityHandler TimePlanInterval
		{
			get { return new TimePlanIntervalEntityHandler(); }
		}
		
		public static TimePlanFavoriteEntityHandler TimePlanFavorite
		{
			get { return new TimePlanFavoriteEntityHandler(); }
		}
	}

	/// <summary>
	/// Describes a single resource and its metadata.
	/// </summary>
	public class ResourceDescription
	{
		/// <summary>
		/// Gets or sets the resource name.
		/// </summary>
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the resource handler type.
		/// </summary>
		public Type HandlerType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the resource supported opeartions.
		/// </summary>
		public ResourceOperation Operations
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the factory method to create an instance of the resource handler.
		/// </summary>
		public Func<IEntityHandler> Factory
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the list of supported type converters.
		/// </summary>
		public Dictionary<string, IResourceTypeConverter> Converters
		{
			get;
			set;
		}
	}

	/// <summary>
	/// An attribute for providing custom ResourceTypeConverter for resources
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ResourceTypeConverterAttribute : Attribute
	{
		private Type converter;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="converter"></param>
		public ResourceTypeConverterAttribute(Type converter)
		{
			// The type is stored as given and only instantiated when Resource indexes the
			// property. AttributeUsage leaves AllowMultiple false, so each property carries at
			// most one converter attribute.
			this.converter = converter;
		}

		/// <summary>
		/// Returns type converter type
		/// </summary>
		public Type TypeConverter
		{
			get { return converter; }
		}
	}

	/// <summary>
	/// Contains static properties for all resource contexts.
	/// </summary>
	public static class ResourceContext
	{
		/// <summary>
		/// Returns the account resource context.
		/// </summary>
		public static int? AccountId
		{
			// Each ResourceContext property reads the current query's view filter for its resource
			// and returns the id held there. The id is null when the query carries no such filter
			// value. The filter type given here must match the filter kind the resource is
			// filtered with.
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Account, LanvoTo.WebTime.Bocif.Account, NameIdResourceFilter>(Resource.Account).Id; }
		}

		/// <summary>
		/// Returns the account domain resource context.
		/// </summary>
		public static int? AccountDomainId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.AccountDomain, LanvoTo.WebTime.Bocif.AccountDomain, NameIdResourceFilter>(Resource.AccountDomain).Id; }
		}

		/// <summary>
		/// Returns the account group resource context.
		/// </summary>
		public static int? AccountGroupId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.AccountGroup, LanvoTo.WebTime.Bocif.AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup).Id; }
		}

		/// <summary>
		/// Returns the calc engine resource context.
		/// </summary>
		public static int? CalcEngineId
		{
			get { return QueryContext.ViewFilter.GetFilter<CalcEngineInstance, LanvoTo.WebTime.Bocif.CalcEngine, NameIdResourceFilter>(Resource.CalcEngine).Id; }
		}

		/// <summary>
		/// Returns the contract resource context.
		/// </summary>
		public static int? ContractId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Contract, LanvoTo.WebTime.Bocif.Contract, NameIdResourceFilter>(Resource.Contract).Id; }
		}

		/// <summary>
		/// Returns the contract rule resource context.
		/// </summary>
		public static int? ContractRuleId
		{
			get { return QueryContext.ViewFilter.GetFilter<RalnerelInstance, LanvoTo.WebTime.Bocif.ContractRule, IdentifierResourceFilter>(Resource.ContractRule).Id; }
		}

		/// <summary>
		/// Returns the cost centre resource context.
		/// </summary>
		public static int? CostCentreId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.CostCentre, LanvoTo.WebTime.Bocif.CostCentre, NameIdResourceFilter>(Resource.CostCentre).Id; }
		}

		/// <summary>
		/// Returns the employee resource context.
		/// </summary>
		public static int? EmployeeId
		{
			// Employee uses its own filter type and reads InternalIdentifier rather than Id.
			get { return QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).InternalIdentifier; }
		}

		/// <summary>
		/// Returns the employee group resource context.
		/// </summary>
		public static int? EmployeeGroupId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.EmployeeGroup, LanvoTo.WebTime.Bocif.EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup).Id; }
		}

		/// <summary>
		/// Returns the employement resource context.
		/// </summary>
		public static int? EmploymentId
		{
			get { return QueryContext.ViewFilter.GetFilter<EmploymentOID, LanvoTo.WebTime.Bocif.Employment, IdentifierResourceFilter>(Resource.Employment).Id; }
		}

		/// <summary>
		/// Returns the named period resource context.
		/// </summary>
		public static int? NamedPeriodId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.NamedDateSet, LanvoTo.WebTime.Bocif.NamedPeriod, NameIdResourceFilter>(Resource.NamedPeriod).Id; }
		}

		/// <summary>
		/// Returns the organizational unit resource context.
		/// </summary>
		public static int? OrganizationalUnitId
		{
            // OrganizationalUnit uses its own filter type and reads InternalId rather than Id.
            get { return QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).InternalId; }
		}

		/// <summary>
		/// Returns true if the full organizational unit tree query is to be returned.
		/// </summary>
		public static bool IsFullOrganizationalUnitTreeQuery
		{
            // An unset IncludeDescendants counts as false, so a full tree is returned only when it
            // is set to true explicitly.
            get { return (bool?)QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).IncludeDescendants ?? false; }
		}

		/// <summary>
		/// Returns the payrollsystem resource context.
		/// </summary>
		public static int? PayrollSystemId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.PayrollSystem, LanvoTo.WebTime.Bocif.PayrollSystem, NameIdResourceFilter>(Resource.PayrollSystem).Id; }
		}

		/// <summary>
		/// Returns the reason group resource context.
		/// </summary>
		public static int? RegistrationReasonGroupId
		{
            get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.ReasonGroup, LanvoTo.WebTime.Bocif.RegistrationReasonGroup, NameIdResourceFilter>(Resource.RegistrationReasonGroup).Id; }
		}

		/// <summary>
		/// Returns the resource membership resource context.
		/// </summary>
		public static int? ResourceMembershipId
		{
			get { return QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, LanvoTo.WebTime.Bocif.ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id; }
		}

		/// <summary>
		/// Returns the rights group resource context.
		/// </summary>
		public static int? RightsGroupId
		{
            get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Role, LanvoTo.WebTime.Bocif.RightsGroup, NameIdResourceFilter>(Resource.RightsGroup).Id; }
		}

		/// <summary>
		/// Returns the subsidiary resource context.
		/// </summary>
		public static int? SubsidiaryId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Company, LanvoTo.WebTime.Bocif.Subsidiary, NameIdResourceFilter>(Resource.Subsidiary).Id; }
		}

		/// <summary>
		/// Returns the terminal resource context.
		/// </summary>
		public static int? TerminalId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Terminal, TimeRTerminal, TerminalResourceFilter>(Resource.Terminal).Id; }
		}

		/// <summary>
		/// Returns the serial no of the terminal resource context
		/// </summary>
		public static int? TerminalSerialNo
		{
			// Reads the same terminal filter as TerminalId, but returns the serial number held in
			// it.
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Terminal, TimeRTerminal, TerminalResourceFilter>(Resource.Terminal).SerialNo; }
		}

		/// <summary>
		/// Returns the workday interval resource context.
		/// </summary>
		public static int? WorkdayIntervalId
		{
			get { return QueryContext.ViewFilter.GetFilter<Workpass, LanvoTo.WebTime.Bocif.WorkdayInterval, IdentifierResourceFilter>(Resource.WorkdayInterval).Id; }
		}

		/// <summary>
		/// Returns the project resource context.
		/// </summary>
		public static int? ProjectId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Project, LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>(Resource.Project).Id; }
		}

		/// <summary>
		/// Returns the activity resource context.
		/// </summary>
		public static int? ActivityId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>(Resource.Activity).Id; }
		}

		/// <summary>
		/// Returns the payroll transaction resource context.
		/// </summary>
		public static int? PayrollTransactionId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.PayrollTransaction, LanvoTo.WebTime.Bocif.PayrollTransaction, IdentifierResourceFilter>(Resource.PayrollTransaction).Id; }
		}

		/// <summary>
		/// Returns the message resource context.
		/// </summary>
		public static int? MessageId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Message, LanvoTo.WebTime.Bocif.Message, IdentifierResourceFilter>(Resource.Message).Id; }
		}

		/// <summary>
		/// Returns the planned schedule resource context.
		/// </summary>
		public static int? PlannedScheduleId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Schedule, LanvoTo.WebTime.Bocif.PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule).Id; }
		}

		/// <summary>
		/// Returns the OnCall resource context.
		/// </summary>
		public static int? OnCallId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.OnCall, LanvoTo.WebTime.Bocif.OnCall, IdentifierResourceFilter>(Resource.OnCall).Id; }
		}

		/// <summary>
		/// Returns the personnel ledger resource context.
		/// </summary>
		public static int? PersonnelLedgerId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.PersonnelLedger, LanvoTo.WebTime.Bocif.PersonnelLedger, NameIdResourceFilter>(Resource.PersonnelLedger).Id; }
		}

		/// <summary>
		/// Returns the fileexport resource context.
		/// </summary>
		public static int? FileExportId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.FileExport, LanvoTo.WebTime.Bocif.FileExport, IdentifierResourceFilter>(Resource.FileExport).Id; }
		}

		/// <summary>
		/// Returns the event log resource context.
		/// </summary>
		public static int? EventLogId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog, IdentifierResourceFilter>(Resource.EventLog).Id; }
		}

		/// <summary>
		/// Returns the schedule interval resource context.
		/// </summary>
		public static int? ScheduleIntervalId
		{
			get { return QueryContext.ViewFilter.GetFilter<PlannedIntervals, LanvoTo.WebTime.Bocif.ScheduleInterval, IdentifierResourceFilter>(Resource.ScheduleInterval).Id; }
		}

		/// <summary>
		/// Returns the ProjectRepore resource context.
		/// </summary>
		public static int? ActivityProgressId
		{
			get { return QueryContext.ViewFilter.GetFilter<ProjectReporting, LanvoTo.WebTime.Bocif.ActivityProgress, IdentifierResourceFilter>(Resource.ActivityProgress).Id; }
		}

        /// <summary>
		/// Returns the timeplan resource context.
		/// </summary>
        public static int? TimePlanId
        {
            get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.TimePlan, LanvoTo.WebTime.Bocif.TimePlan, IdentifierResourceFilter>(Resource.TimePlan).Id; }
        }

		/// <summary>
		/// Returns the timeplanfavorite resource context.
		/// </summary>
		public static int? TimePlanFavoriteId
		{
			get { return QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.TimePlanFavorite, LanvoTo.WebTime.Bocif.TimePlanFavorite, IdentifierResourceFilter>(Resource.TimePlanFavorite).Id; }
		}
	}

	/// <summary>
	/// A resource filter which allows filtering by internal identifier within a resource.
	/// </summary>
	public class IdentifierResourceFilter : ResourceFilter
	{
		/// <summary>
		/// Gets or sets the internal identifier of the resource to filter by.
		/// </summary>
		public ResourceInternalIdentifier Id
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a new instance of the IdentifierResourceContext class.
		/// </summary>
		public IdentifierResourceFilter()
		{
			// The identifier is created up front, so Id is never null after construction and
			// AssignFromString can parse into it directly.
			Id = new ResourceInternalIdentifier();
		}

		/// <summary>
		/// Returns the list of properties this resource context supports.
		/// </summary>
		protected override ResourceFilterPropertyOperand[] Properties
		{
			// A new array is built on every read, so changing it does not alter the filter.
			get { return new ResourceInternalIdentifier[] { Id }; }
		}

		/// <summary>
		/// Assigns internal identifier from the given string.
		/// </summary>
		/// <param name="filter">The internal identifier to assign.</param>
		public override void AssignFromString(string filter)
		{
			// A null or empty filter is accepted and leaves Id as it was. Any other text must
			// parse as an identifier, or an ArgumentException with a localized message is thrown.
			if (!string.IsNullOrEmpty(filter) && !Id.TryParse(filter))
            {
				throw new ArgumentException(Localization.GetText(Texts.InvalidIdentifierFormat));
            }
		}
	}

	/// <summary>
	/// A resource filter which allows filtering by name within a resource.
	/// </summary>
	public class NameResourceFilter : ResourceFilter
	{
		/// <summary>
		/// Gets or sets the name identifier of the resource to filter by.
		/// </summary>
		public ResourceStringIdentifier Name
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a new instance of the NameResourceFilter class.
		/// </summary>
		public NameResourceFilter()
		{
			Name = new ResourceStringIdentifier();
		}

		/// <summary>
		/// Returns the list of properties this resource context supports.
		/// </summary>
		protected override ResourceFilterPropertyOperand[] Properties
		{
			get { return new ResourceFilterPropertyOperand[] { Name }; }
		}

		/// <summary>
		/// Assigns name from the given string.
		/// </summary>
		/// <param name="filter">The name to assign.</param>
		public override void AssignFromString(string filter)
		{
			// Unlike IdentifierResourceFilter, there is no shortcut for empty input here. Whether
			// it is accepted depends only on Name.TryParse.
			if (Name.TryParse(filter))
            {
				return;
            }

			throw new ArgumentException(Localization.GetText(Texts.InvalidResourceFilterFormat));
		}
	}

	/// <summary>
	/// A resource filter which allows filtering by name and internal identifier within a resource.
	/// </summary>
	public class NameIdResourceFilter : ResourceFilter
	{
		/// <summary>
		/// Gets or sets the internal identifier of the resource to filter by.
		/// </summary>
		public ResourceInternalIdentifier Id
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name identifier of the resource to filter by.
		/// </summary>
		public ResourceStringIdentifier Name
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a new instance of the NameIdResourceFilter class.
		/// </summary>
		public NameIdResourceFilter()
		{
			Id = new ResourceInternalIdentifier();
			Name = new ResourceStringIdentifier();
		}

		/// <summary>
		/// Returns the list of properties this resource context supports.
		/// </summary>
		protected override ResourceFilterPropertyOperand[] Properties
		{
			get { return new ResourceFilterPropertyOperand[] { Id, Name }; }
		}

		/// <summary>
		/// Assigns internal identifier or name from the given string.
		/// </summary>
		/// <param name="filter">The internal identifier or name to assign.</param>
		public override void AssignFromString(string filter)
		{
			// The id is tried first, so text that parses as an identifier is never treated as a
			// name. Only text that fails as an id falls back to Name.
			if (Id.TryParse(filter))
				return;

			if (Name.TryParse(filter))
				return;

			// Reached only when the text is neither a valid id nor a valid name.
			throw new ArgumentException(Localization.GetText(Texts.InvalidResourceFilterFormat));
		}
	}

	#region Filter expressions

	/// <summary>
	/// Basic resource filter expression consisting of two operands.
	/// </summary>
	public class ResourceFilterExpression
	{
		/// <summary>
		/// Overloaded &amp; operator.
		/// </summary>
		public static ResourceFilterExpression operator &(ResourceFilterExpression left, ResourceFilterExpression right)
		{
			// Chained operators nest to the left without flattening. For example, a & b & c gives
			// And(And(a, b), c).
			return new ResourceFilterBinaryBooleanExpression() { Left = left, Right = right, Operator = ResourceFilterBinaryBooleanOperator.And };
		}

		/// <summary>
		/// Overloaded | operator.
		/// </summary>
		public static ResourceFilterExpression operator |(ResourceFilterExpression left, ResourceFilterExpression right)
		{
			// Mixing & and | follows C# precedence, where & binds tighter. So a | b & c gives
			// Or(a, And(b, c)).
			return new ResourceFilterBinaryBooleanExpression() { Left = left, Right = right, Operator = ResourceFilterBinaryBooleanOperator.Or };
		}

		/// <summary>
		/// Used as a condition (filter.Id != null), a comparison is evaluated against the filter's current values.
		/// </summary>
		public static implicit operator bool(ResourceFilterExpression expression)
		{
			return !object.ReferenceEquals(expression, null) && expression.Evaluate();
		}

		public static bool operator true(ResourceFilterExpression expression)
		{
			return expression.Evaluate();
		}

		public static bool operator false(ResourceFilterExpression expression)
		{
			return !expression.Evaluate();
		}

		internal virtual bool Evaluate()
		{
			var binary = this as ResourceFilterBinaryBooleanExpression;
			if (binary != null)
				return binary.Operator == ResourceFilterBinaryBooleanOperator.And
					? binary.Left.Evaluate() && binary.Right.Evaluate()
					: binary.Left.Evaluate() || binary.Right.Evaluate();

			var comparison = this as ResourceFilterBinaryOperandExpression;
			if (comparison == null)
				return false;
			bool equal = object.Equals(ValueOf(comparison.Left), ValueOf(comparison.Right));
			return comparison.Operator == ResourceFilterBinaryComparisonOperator.Equals ? equal : !equal;
		}

		private static object ValueOf(ResourceFilterOperand operand)
		{
			var literal = operand as ResourceFilterObjectLiteralOperand;
			// Reference tests: the operands' == and != build filter expressions.
			if (!object.ReferenceEquals(literal, null))
				return literal.Value;
			var property = operand as ResourceFilterPropertyOperand;
			if (object.ReferenceEquals(property, null) || !property.HasValue)
				return null;
			var value = property.GetType().GetProperty("Value");
			return value == null ? null : value.GetValue(property, null);
		}
	}

	/// <summary>
	/// A resource filter expression consisting of two operands and a binary operand.
	/// </summary>
	public class ResourceFilterBinaryOperandExpression : ResourceFilterExpression
	{
		/// <summary>
		/// Gets or sets the left operand of the boolean expression.
		/// </summary>
		public ResourceFilterOperand Left
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the right operand of the boolean expression.
		/// </summary>
		public ResourceFilterOperand Right
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the operator of the boolean expression.
		/// </summary>
		public ResourceFilterBinaryComparisonOperator Operator
		{
			get;
			set;
		}
	}

	/// <summary>
	/// A resource filter expression consisting of two expression and a binary operand.
	/// </summary>
	public class ResourceFilterBinaryBooleanExpression : ResourceFilterExpression
	{
		/// <summary>
		/// Gets or sets the left operand of the boolean expression.
		/// </summary>
		public ResourceFilterExpression Left
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the right operand of the boolean expression.
		/// </summary>
		public ResourceFilterExpression Right
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the operator of the boolean expression.
		/// </summary>
		public ResourceFilterBinaryBooleanOperator Operator
		{
			get;
			set;
		}
	}

	#endregion
}
