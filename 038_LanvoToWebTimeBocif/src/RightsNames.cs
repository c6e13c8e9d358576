/*
 * Gives handlers alternative names for RightsAttribute values. The names sit in the partial Rights
 * struct with its nested Kontrakt and Administration classes, and in the static classes Right,
 * RightsValues and GlobalRights. Every field is a static readonly alias, so several names can
 * resolve to one attribute and grant exactly the same access. Retargeting one alias changes the
 * check only for the handlers that use that name. The other names for the same right are left
 * unchanged.
 */
namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// The other names the handlers give to rights, each one of the rights attributes.
	/// </summary>
	public partial struct Rights
	{
		/// <summary>
		/// The account-domain names map one-to-one onto the Account_* rights. Modify maps to
		/// Account_Update.
		/// </summary>
		public static readonly RightsAttribute AccountDomainsCreate = RightsAttribute.Account_Create;
		public static readonly RightsAttribute AccountDomainsDelete = RightsAttribute.Account_Delete;
		public static readonly RightsAttribute AccountDomainsModify = RightsAttribute.Account_Update;
		public static readonly RightsAttribute AccountDomainsRead = RightsAttribute.Account_Read;
		/// <summary>
		/// ChangeEmployeeOrSubsId and ChangeEmployments both resolve to Employment_UpdateDetails,
		/// so holding one grants both.
		/// </summary>
		public static readonly RightsAttribute ChangeEmployeeOrSubsId = RightsAttribute.Employment_UpdateDetails;
		public static readonly RightsAttribute ChangeEmploymentContract = RightsAttribute.Employment_UpdateContract;
		/// <summary>
		/// Employment dates map to the history rights: change uses Employment_UpdateHistory and
		/// view uses Employment_ReadHistory.
		/// </summary>
		public static readonly RightsAttribute ChangeEmploymentDates = RightsAttribute.Employment_UpdateHistory;
		public static readonly RightsAttribute ChangeEmploymentNumber = RightsAttribute.Employment_UpdateEmploymentNumber;
		public static readonly RightsAttribute ChangeEmployments = RightsAttribute.Employment_UpdateDetails;
		/// <summary>
		/// Contracts_Read, ViewContracts, Kontrakt.Læs and Right.ContractView are all
		/// Contract_Read.
		/// </summary>
		public static readonly RightsAttribute Contracts_Read = RightsAttribute.Contract_Read;
		public static readonly RightsAttribute Contracts_Update = RightsAttribute.Contract_Update;
		public static readonly RightsAttribute DeleteEmployment = RightsAttribute.Employment_Delete;
		/// <summary>
		/// Both are Organization-prefixed names for rights outside an Organization group: deputy
		/// attestants under Administration and approving time under Attest.
		/// </summary>
		public static readonly RightsAttribute OrganizationAdministrateDeputies = RightsAttribute.Administration_AddDeputyAttestant;
		public static readonly RightsAttribute OrganizationApproveTime = RightsAttribute.Attest_Approve;
		public static readonly RightsAttribute OrganizationViewPermissions = RightsAttribute.Permission_Read;
		public static readonly RightsAttribute PayrollSystemConfigRead = RightsAttribute.PayrollSystem_Read;
		public static readonly RightsAttribute PayrollSystemConfigRight = RightsAttribute.PayrollSystem_Update;
		/// <summary>
		/// Read, UseMyResourceApplications and ViewResources all resolve to Resource_Read.
		/// </summary>
		public static readonly RightsAttribute Read = RightsAttribute.Resource_Read;
		public static readonly RightsAttribute UseMyResourceApplications = RightsAttribute.Resource_Read;
		/// <summary>
		/// Equals Kalkylkön and Right.ViewCalcEngines, which are all CalcEngine_Read.
		/// </summary>
		public static readonly RightsAttribute ViewCalculationEngines = RightsAttribute.CalcEngine_Read;
		public static readonly RightsAttribute ViewContracts = RightsAttribute.Contract_Read;
		/// <summary>
		/// ChangeEmploymentContract and Right.ContractAssingment share Employment_UpdateContract.
		/// This read counterpart equals Right.ShowContractAssingment.
		/// </summary>
		public static readonly RightsAttribute ViewEmploymentContractAndTaxTable = RightsAttribute.Employment_ReadContract;
		public static readonly RightsAttribute ViewEmploymentDates = RightsAttribute.Employment_ReadHistory;
		/// <summary>
		/// ExternalIdentifier_Read is also reached through Right.GetExternalIdentifiers and
		/// GlobalRights.AllExternalReferences.
		/// </summary>
		public static readonly RightsAttribute ViewEmploymentExternalSystems = RightsAttribute.ExternalIdentifier_Read;
		public static readonly RightsAttribute ViewEmploymentOverview = RightsAttribute.Employment_ReadDetails;
		/// <summary>
		/// ViewEmployments and ViewSelfEmployment share Employment_Read, so one's own employment
		/// has no separate right.
		/// </summary>
		public static readonly RightsAttribute ViewEmployments = RightsAttribute.Employment_Read;
		/// <summary>
		/// Inactive employees are reached through the employee history read right.
		/// </summary>
		public static readonly RightsAttribute ViewInactiveEmployees = RightsAttribute.Employee_ReadHistory;
		public static readonly RightsAttribute ViewOrganization = RightsAttribute.Organization_Read;
		public static readonly RightsAttribute ViewResources = RightsAttribute.Resource_Read;
		public static readonly RightsAttribute ViewScheduleTemplate = RightsAttribute.PlannedSchedule_Read;
		/// <summary>
		/// ViewSchedules maps to the employment absence-schedule right. It does not map to
		/// PlannedSchedule_Read, which ViewScheduleTemplate uses.
		/// </summary>
		public static readonly RightsAttribute ViewSchedules = RightsAttribute.Employment_ReadAbsenceSchedule;
		public static readonly RightsAttribute ViewSelfEmployment = RightsAttribute.Employment_Read;
		// Cost centres (Swedish names): see, create, change, delete; the calculation queue.
		public static readonly RightsAttribute SeKostnadsställen = RightsAttribute.CostCentre_Read;
		public static readonly RightsAttribute SkapaKostnadsställe = RightsAttribute.CostCentre_Create;
		public static readonly RightsAttribute AndraKostnadsställe = RightsAttribute.CostCentre_Update;
		public static readonly RightsAttribute RaderaKostnadsställe = RightsAttribute.CostCentre_Delete;
		public static readonly RightsAttribute Kalkylkön = RightsAttribute.CalcEngine_Read;

		/// <summary>Contract rights (Danish names): edit, read.</summary>
		public static class Kontrakt
		{
			/// <summary>
			/// Ret and Læs equal Contracts_Update and Contracts_Read, and also
			/// Right.ContractManagement and Right.ContractView.
			/// </summary>
			public static readonly RightsAttribute Ret = RightsAttribute.Contract_Update;
			public static readonly RightsAttribute Læs = RightsAttribute.Contract_Read;
		}

		/// <summary>Registrations an administrator makes for others.</summary>
		public static class Administration
		{
			/// <summary>
			/// The four registration actions map onto Registration_Create, Update, Delete and Read.
			/// </summary>
			public static readonly RightsAttribute PERS_REGISTRATION_ADD = RightsAttribute.Registration_Create;
			public static readonly RightsAttribute PERS_REGISTRATION_CHANGE = RightsAttribute.Registration_Update;
			public static readonly RightsAttribute PERS_REGISTRATION_DELETE = RightsAttribute.Registration_Delete;
			public static readonly RightsAttribute PERS_REGISTRATION_VIEW = RightsAttribute.Registration_Read;
		}
	}

	/// <summary>
	/// The rights the contract, calculation-engine and schedule handlers name.
	/// </summary>
	public static class Right
	{
		/// <summary>
		/// ContractAssingment is spelt as it is used by the handlers that name it.
		/// </summary>
		public static readonly RightsAttribute ContractAssingment = RightsAttribute.Employment_UpdateContract;
		public static readonly RightsAttribute ShowContractAssingment = RightsAttribute.Employment_ReadContract;
		public static readonly RightsAttribute ContractManagement = RightsAttribute.Contract_Update;
		public static readonly RightsAttribute ContractView = RightsAttribute.Contract_Read;
		/// <summary>
		/// The calculation-engine names map onto CalcEngine_Create, Delete, Update and Read.
		/// </summary>
		public static readonly RightsAttribute CreateCalcEngine = RightsAttribute.CalcEngine_Create;
		public static readonly RightsAttribute DeleteCalcEngine = RightsAttribute.CalcEngine_Delete;
		public static readonly RightsAttribute EditCalcEngineSettings = RightsAttribute.CalcEngine_Update;
		public static readonly RightsAttribute ViewCalcEngines = RightsAttribute.CalcEngine_Read;
		/// <summary>
		/// Save guards settings through Setting_Update.
		/// </summary>
		public static readonly RightsAttribute Save = RightsAttribute.Setting_Update;
		/// <summary>
		/// Shared and global schedule names all map to PlannedSchedule rights. Reading global and
		/// organisation-unit schedules both use PlannedSchedule_Read, so the two have no separate
		/// rights.
		/// </summary>
		public static readonly RightsAttribute CreateSharedSchedule = RightsAttribute.PlannedSchedule_Create;
		public static readonly RightsAttribute DeleteGlobalSchedule = RightsAttribute.PlannedSchedule_Delete;
		public static readonly RightsAttribute UpdateGlobalSchedule = RightsAttribute.PlannedSchedule_Update;
		public static readonly RightsAttribute GetGlobalSchedules = RightsAttribute.PlannedSchedule_Read;
		public static readonly RightsAttribute GetOrganizationUnitSchedules = RightsAttribute.PlannedSchedule_Read;
		public static readonly RightsAttribute GetExternalIdentifiers = RightsAttribute.ExternalIdentifier_Read;
		/// <summary>
		/// Absence-schedule changes are an employment right. Regular and supplemental schedule
		/// changes are resource rights.
		/// </summary>
		public static readonly RightsAttribute UpdateEmploymentAbsenceSchedule = RightsAttribute.Employment_UpdateAbsenceSchedule;
		public static readonly RightsAttribute UpdateRegularIndividualSchedule = RightsAttribute.Resource_UpdateAttendenceSchedule;
		public static readonly RightsAttribute UpdateSupplementalIndividualSchedule = RightsAttribute.Resource_UpdateSupplementalSchedule;
	}

	/// <summary>The import-system rights of the import schedule handler.</summary>
	public static class RightsValues
	{
		/// <summary>
		/// Write maps to ImportSystem_Update. There is no separate create or delete right here.
		/// </summary>
		public static readonly RightsAttribute Read = RightsAttribute.ImportSystem_Read;
		public static readonly RightsAttribute Write = RightsAttribute.ImportSystem_Update;
	}

	/// <summary>The global rights of the named-period and external-reference handlers.</summary>
	public static class GlobalRights
	{
		/// <summary>
		/// WriteNamedPeriod maps to NamedPeriod_Update. Creating a period has its own right.
		/// </summary>
		public static readonly RightsAttribute CreateNamedPeriod = RightsAttribute.NamedPeriod_Create;
		public static readonly RightsAttribute ReadNamedPeriod = RightsAttribute.NamedPeriod_Read;
		public static readonly RightsAttribute WriteNamedPeriod = RightsAttribute.NamedPeriod_Update;
		public static readonly RightsAttribute AllExternalReferences = RightsAttribute.ExternalIdentifier_Read;
	}
}
