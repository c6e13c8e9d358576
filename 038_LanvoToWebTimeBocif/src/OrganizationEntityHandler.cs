/*
 * Turns one Organization document into writes to the separate resource handlers, and builds an
 * Organization back from their queries. On write, Create takes each nested collection that is not
 * null and passes its items one at a time to the matching handler under Resource. On read,
 * GetQuery first checks the caller's global organization rights. It then gathers whichever child
 * queries the view filter holds into an OrganizationEntityQuery. GetResultsInternal runs those
 * queries and combines their results with license data and employment counts into a single
 * Organization. That Organization has the fixed id 1.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Transformations;
using LanvoTo.Component;
using LanvoTo.Import;
using PRITANEX.License;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handler for the organization resource. The source key type is object because there is one
    /// organization, with no stored row of its own.
    /// </summary>
    public class OrganizationEntityHandler : EntityHandler<object, Organization, NameResourceFilter>
    {
        /// <summary>
        /// Calls the handlers in a fixed order: settings, named periods, interval types, planned
        /// schedules, account groups, account domains, salary periods, contracts, payroll systems,
        /// import systems, rights groups, subsidiaries and finally units. Reordering changes what
        /// already exists when each later handler runs. Any null collection, or null inner part, is
        /// skipped without error, so a partial document creates only what it carries. The return
        /// value is always 1, whatever was written.
        /// </summary>
        public override int Create(Organization organization)
        {
            if (organization.Settings != null)
            {
                // Settings is a single object rather than a collection, so it goes to the handler
                // in one call.
                Resource.Setting.CreateOrUpdate(organization.Settings);
            }

            if (organization.Schedules != null)
            {
                if(organization.Schedules.NamedPeriods != null)
                    Resource.NamedPeriod.CreateCollection(organization.Schedules.NamedPeriods);
                if (organization.Schedules.Intervals != null)
                {
                    foreach (var interval in organization.Schedules.Intervals)
                    {
                        Resource.ScheduleIntervalType.CreateOrUpdate(interval);
                    }
                }
                if (organization.Schedules.Items != null)
                {
                    foreach (var schedule in organization.Schedules.Items)
                    {
                        Resource.PlannedSchedule.CreateOrUpdate(schedule);
                    }
                }
            }

            if (organization.Accounts != null)
            {
                foreach (var accountGroup in organization.Accounts)
                {
                    Resource.AccountGroup.CreateOrUpdate(accountGroup);
                }
            }

            if (organization.AccountDomains != null)
            {
                foreach (var domain in organization.AccountDomains)
                {
                    Resource.AccountDomain.CreateOrUpdate(domain);
                }
            }

            if (organization.Contracts != null)
            {
                if (organization.Contracts.SalaryPeriods != null)
                {
                    foreach (var salaryperiod in organization.Contracts.SalaryPeriods)
                    {
                        // Salary periods are written before contracts within the same Contracts
                        // block.
                        Resource.SalaryPeriod.CreateOrUpdate(salaryperiod);
                    }
                }
                if (organization.Contracts.Contract != null)
                {
                    foreach (var contract in organization.Contracts.Contract)
                    {
                        Resource.Contract.CreateOrUpdate(contract);
                    }
                }
            }

            // Payroll and import systems each sit one level deeper, inside a wrapper object, so
            // both the wrapper and its inner array must be non-null before anything is written.
            if (organization.PayrollSystems != null && organization.PayrollSystems.PayrollSystem != null)
            {
                foreach (var payrollsystem in organization.PayrollSystems.PayrollSystem)
                {
                    Resource.PayrollSystem.CreateOrUpdate(payrollsystem);
                }
            }

            if (organization.ImportSystems != null && organization.ImportSystems.ImportSystem != null)
            {
                foreach (var importSystem in organization.ImportSystems.ImportSystem)
                {
                    Resource.ImportSystem.CreateOrUpdate(importSystem);
                }
            }

            if (organization.RightsGroups != null)
            {
                foreach (var rightsGroup in organization.RightsGroups)
                {
                    Resource.RightsGroup.CreateOrUpdate(rightsGroup);
                }
            }

            if (organization.Subsidiaries != null)
            {
                foreach (var rightsGroup in organization.Subsidiaries)
                {
                    Resource.Subsidiary.CreateOrUpdate(rightsGroup);
                }
            }

            if (organization.Units != null)
            {
                foreach (var ou in organization.Units)
                {
                    // Units go through Create, not CreateOrUpdate as every other collection here
                    // does.
                    Resource.OrganizationalUnit.Create(ou);
                }
            }

            // The constant 1 matches the id that GetResultsInternal and
            // OrganizationService.GetOrganizations assign to the organization.
            return 1;
        }

        public override EntityQuery GetQuery()
        {
            // When the caller lacks the global organization right, every sub-query is skipped and
            // EmptyQuery is returned in their place.
            if(!Authorization.TryAssertGlobalRight(RightsAttribute.OrganizationRights))
            {
                return EmptyQuery;
            }            

            // Each sub-query comes from TryGetQuery on the current view filter and may be null.
            // The results code treats a null query as a part that was not requested and leaves
            // that part of the Organization null.
            return new OrganizationEntityQuery
            {                
                SettingsQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(Resource.Setting),
                NamedPeriodQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.NamedDateSet, NamedPeriod, NameIdResourceFilter>(Resource.NamedPeriod),
                IntervalTypeQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>(Resource.ScheduleIntervalType),
                ScheduleQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule),
                AccountGroupQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup),
                AccountDomainQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.AccountDomain, AccountDomain, NameIdResourceFilter>(Resource.AccountDomain),
                SalaryPeriodQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.SalaryPeriods, SalaryPeriod, IdentifierResourceFilter>(Resource.SalaryPeriod),
                ContractTypeQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Contracts.ContractTypeIdentifier, ContractType, NameResourceFilter>(Resource.ContractType),
                ContractRuleTypeQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Contracts.RuleTypeIdentifier, ContractRuleType, NameResourceFilter>(Resource.ContractRuleType),
                ContractQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>(Resource.Contract),
                PayrollSystemTypeQuery = QueryContext.ViewFilter.TryGetQuery<object, PayrollSystemType, ResourceFilter>(Resource.PayrollSystemType),
                PayrollSystemQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>(Resource.PayrollSystem),
                ImportSystemTypeQuery = QueryContext.ViewFilter.TryGetQuery<object, ImportSystemType, ResourceFilter>(Resource.ImportSystemType),
                ImportSystemQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.ImportSystem, ImportSystem, NameIdResourceFilter>(Resource.ImportSystem),
                RightsGroupQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Role, RightsGroup, NameIdResourceFilter>(Resource.RightsGroup),
                SubsidiaryQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>(Resource.Subsidiary),
                OrganizationalUnitQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit)
            };        
        }

        /// <summary>
        /// Carries one optional child query per organization part and assembles the single
        /// Organization result from them. GetQuery fills the properties; GetResultsInternal reads
        /// them.
        /// </summary>
        public class OrganizationEntityQuery : EntityQuery
        {
            /// <summary>
            /// The generic arguments on each property match the ones GetQuery passes to TryGetQuery
            /// and the ones GetResultsInternal passes to the EntityHandlerExtensions helpers. All
            /// three places must be changed together.
            /// </summary>
            public EntityHandler<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>.EntityQuery SettingsQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.NamedDateSet, NamedPeriod, NameIdResourceFilter>.EntityQuery NamedPeriodQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery IntervalTypeQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>.EntityQuery ScheduleQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>.EntityQuery AccountGroupQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.AccountDomain, AccountDomain, NameIdResourceFilter>.EntityQuery AccountDomainQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.SalaryPeriods, SalaryPeriod, IdentifierResourceFilter>.EntityQuery SalaryPeriodQuery { get; set; }
            public EntityHandler<LanvoTo.Contracts.ContractTypeIdentifier, ContractType, NameResourceFilter>.EntityQuery ContractTypeQuery { get; set; }
            public EntityHandler<LanvoTo.Contracts.RuleTypeIdentifier, ContractRuleType, NameResourceFilter>.EntityQuery ContractRuleTypeQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>.EntityQuery ContractQuery { get; set; }
            public EntityHandler<object, PayrollSystemType, ResourceFilter>.EntityQuery PayrollSystemTypeQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>.EntityQuery PayrollSystemQuery { get; set; }
            public EntityHandler<object, ImportSystemType, ResourceFilter>.EntityQuery ImportSystemTypeQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.ImportSystem, ImportSystem, NameIdResourceFilter>.EntityQuery ImportSystemQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Role, RightsGroup, NameIdResourceFilter>.EntityQuery RightsGroupQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>.EntityQuery SubsidiaryQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery OrganizationalUnitQuery { get; set; }


            /// <summary>
            /// License figures and the user counts are filled in on every call, whatever
            /// sub-queries are present. The child parts are filled only from the sub-queries that
            /// exist.
            /// </summary>
            protected override IEnumerable<KeyValuePair<object, Organization>> GetResultsInternal()
            {
                // Counts distinct employment ids that have at least one row with no end date, or
                // an end date after today. For example, an id with one closed row and one open row
                // is counted once.
                int activeUserNbr = QueryContext.Entities.Employment
                                     .Load(o => o.To == null | o.To > DateTime.Today)
                                     .Distinct(o => o.Oid_EmploymentId).Count();
                // The inactive count works from employment ids, using each id's linked employment
                // rows, rather than from single rows.
                var storedEmployees = QueryContext.Entities.EmploymentOID.Load();
            
                // An id counts as inactive only when it has an ended row (To before today) and no
                // row that is open or ends after today. For example, rows ending last month and
                // last year make it inactive, while adding an open row removes it. An id whose
                // only row ends exactly today satisfies neither test, so it is counted in neither
                // total.
                int inactiveUserNbr = storedEmployees.Where(o => 
                    o.EmploymentByOid_EmploymentId.Any(e => e.To < DateTime.Today 
                                                            && e.To != null) 
                    && !o.EmploymentByOid_EmploymentId.Any(e => e.To > DateTime.Today 
                                                                || e.To == null )).Count();

                Organization organization = new Organization();
                // The id is always 1, the same id Create returns.
                organization.Id = IdentifierTransformations.ToIdentifierArray(1);
                organization.Name = LicenseRuntimeCaller.LicensedCustomer.CustomerName;
                // Every value below is paired with its Specified flag set to true, so that
                // XmlSerializer writes the optional element. Without the flag, the value would be
                // left out of the output.
                organization.Licensing = new OrganizationLicensing {
                    Period = new ViewPeriod {
                        StartSpecified = true,
                        Start = System.Xml.XmlConvert.ToDateTime(LicenseRuntimeCaller.LicensePeriod.ValidFrom, System.Xml.XmlDateTimeSerializationMode.RoundtripKind),
                        EndSpecified = true,
                        End = System.Xml.XmlConvert.ToDateTime(LicenseRuntimeCaller.LicensePeriod.ValidTo, System.Xml.XmlDateTimeSerializationMode.RoundtripKind),
                    },
                    CostCentreReportingSpecified = true,
                    CostCentreReporting = LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Kostnadsställesystemet"),

                    ProjectReportingSpecified = true,
                    ProjectReporting = LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Projektsystemet"),
                    Customer = LicenseRuntimeCaller.LicensedCustomer.CustomerName,
                    SchedulePlanSpecified=true,
                    SchedulePlan= LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Schemaplanering"),
                    PersonnelLedgerSpecified=true,
                    PersonnelLedger=LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Personalliggare"),
                    EmployeeLimit = LicenseRuntimeCaller.MaxUsers,
                    EmployeeLimitSpecified=true,
                    ActiveUsers=activeUserNbr,
                    ActiveUsersSpecified=true,
                    InactiveUsers=inactiveUserNbr,
                    InactiveUsersSpecified=true,
                };


                organization.Settings = EntityHandlerExtensions.GetFirstResourceOrNull<LanvoTo.Entities.Settings, Settings, IdentifierResourceFilter>(SettingsQuery);
                // Schedules gets a wrapper object whenever any of its three sub-queries is
                // present. Each member of the wrapper stays null when its own query is absent.
                organization.Schedules = (IntervalTypeQuery == null && NamedPeriodQuery == null && ScheduleQuery == null) ? null
                    : new OrganizationScheduleCollection
                    {
                        NamedPeriods = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.NamedDateSet, NamedPeriod, NameIdResourceFilter>(NamedPeriodQuery),
                        Intervals = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>(IntervalTypeQuery),
                        Items = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(ScheduleQuery)
                    };
                organization.Accounts = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(AccountGroupQuery);
                organization.AccountDomains = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.AccountDomain, AccountDomain, NameIdResourceFilter>(AccountDomainQuery);
                // The Contracts wrapper is created only when the contract type, rule type or
                // contract query is present. Inside it, SalaryPeriods is still filled from its own
                // query.
                organization.Contracts = (ContractTypeQuery == null && ContractRuleTypeQuery == null && ContractQuery == null) ? null
                    : new ContractCollection
                    {
                        SalaryPeriods = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.SalaryPeriods, SalaryPeriod, IdentifierResourceFilter>(SalaryPeriodQuery),
                        ContractTypes = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Contracts.ContractTypeIdentifier, ContractType, NameResourceFilter>(ContractTypeQuery),
                        RuleTypes = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Contracts.RuleTypeIdentifier, ContractRuleType, NameResourceFilter>(ContractRuleTypeQuery),
                        Contract = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>(ContractQuery)
                    };
                organization.PayrollSystems = (PayrollSystemTypeQuery == null && PayrollSystemQuery == null) ? null
                    : new PayrollSystemCollection
                    {
                        PayrollSystemTypes = EntityHandlerExtensions.GetResourceArrayOrNull<object, PayrollSystemType, ResourceFilter>(PayrollSystemTypeQuery),
                        PayrollSystem = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>(PayrollSystemQuery)
                    };
                organization.ImportSystems = (ImportSystemTypeQuery == null && ImportSystemQuery == null) ? null
                    : new ImportSystemCollection
                    {
                        ImportSystemTypes = EntityHandlerExtensions.GetResourceArrayOrNull<object, ImportSystemType, ResourceFilter>(ImportSystemTypeQuery),
                        ImportSystem = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.ImportSystem, ImportSystem, NameIdResourceFilter>(ImportSystemQuery)
                    };
                organization.RightsGroups = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.Role, RightsGroup, NameIdResourceFilter>(RightsGroupQuery);
                organization.Subsidiaries = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.Company, Subsidiary, NameIdResourceFilter>(SubsidiaryQuery);
                organization.Units = EntityHandlerExtensions.GetResourceArrayOrNull<LanvoTo.Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(OrganizationalUnitQuery);
                // Effective rights are evaluated for the query context's view period, so they can
                // differ between periods.
                organization.EffectiveRights = QueryContext.Authorization.GetEffectiveGlobalRights(QueryContext.ViewPeriod).Attributes;

                // Exactly one pair is yielded, with a null key, because the organization has no
                // stored source row.
                yield return new KeyValuePair<object, Organization>(null, organization);
            }

            /// <summary>
            /// Checks the license object named by the string, then returns the licensed maximum
            /// user count.
            /// </summary>
            private int GetNumberOfEmployees()
            {
                LicenseRuntimeCaller.LicenseObjectValid("Tidregistrering/Personregister");
                return LicenseRuntimeCaller.MaxUsers;
            }

        }
    }
}
