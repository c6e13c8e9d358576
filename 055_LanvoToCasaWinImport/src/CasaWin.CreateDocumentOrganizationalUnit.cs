/*
 * Builds the import document for one company as a WebTime.Bocif Organization graph, using the
 * person, rights, terminal, authority and plan registers passed to the constructor. Create is the
 * entry point. It first builds the rights groups and subsidiaries. It then walks every unit,
 * turning each current employee into an Employment with its history and schedules, and derives the
 * unit's administrators and permissions. Next it builds a second root holding one unit per
 * terminal group. Finally it assembles the schedule interval types, contracts and salary period
 * around both roots. The rights group collection and the contract store are created once in the
 * constructor and shared by every step.
 */
namespace LanvoTo.CasaWin.Import {

  using System.Diagnostics;
  using System.Collections.Generic;
  using System;

  using Zalnebex.LanvoTo.Component;

  using Identifier = WebTime.Bocif.Identifier;
  using OrganizationalUnit = WebTime.Bocif.OrganizationalUnit;
  using OrganizationalUnitOrRoot = WebTime.Bocif.OrganizationalUnitOrRoot;
  using TimeRTerminal = WebTime.Bocif.TimeRTerminal;

  using Employee = WebTime.Bocif.Employee;
  using Contract = WebTime.Bocif.Contract;
  using ContractCollection = WebTime.Bocif.ContractCollection;
  using RightsGroup = WebTime.Bocif.RightsGroup;
  using DelegatedRights = WebTime.Bocif.DelegatedRights;
  using Permission = WebTime.Bocif.Permission;
  using AdministrationMembership = WebTime.Bocif.AdministrationMembership;
  using AdministrationDuty = WebTime.Bocif.AdministrationDuty;
  using ResourceMembership = WebTime.Bocif.ResourceMembership;
  using Subsidiary = WebTime.Bocif.Subsidiary;
  using Organization = WebTime.Bocif.Organization;
  using Schedule = WebTime.Bocif.Schedule;
  using OrganizationScheduleCollection = WebTime.Bocif.OrganizationScheduleCollection;
  using Employment = WebTime.Bocif.Employment;
  using ResourceHistory = WebTime.Bocif.ResourceHistory;
  using OrganizationalUnitHistory = WebTime.Bocif.OrganizationalUnitHistory;
  using HistoricEvent = WebTime.Bocif.HistoricEvent;
  using HistoricCreateEvent = WebTime.Bocif.HistoricCreateEvent;
  using ResourceMembershipHistoryType = WebTime.Bocif.ResourceMembershipHistoryType;
  using EmploymentHistory = WebTime.Bocif.EmploymentHistory;
  using EmployeeGroup = WebTime.Bocif.EmployeeGroup;

  using ResourcePlannedSchedule = WebTime.Bocif.ResourcePlannedSchedule;
  using EmploymentPlannedSchedule = WebTime.Bocif.EmploymentPlannedSchedule;
  using ScheduleCollection = WebTime.Bocif.ScheduleCollection;
  using SeasonalSchedule = WebTime.Bocif.SeasonalSchedule;
  using ScheduleIntervalType = WebTime.Bocif.ScheduleIntervalType;
  using ScheduleStandardIntervalType = WebTime.Bocif.ScheduleStandardIntervalType;

  using SalaryPeriod = WebTime.Bocif.SalaryPeriod;
  using CalendarEvent = WebTime.Bocif.CalendarEvent;
  using CalendarEventInterval = WebTime.Bocif.CalendarEventInterval;
  using CalendarEventUnit = WebTime.Bocif.CalendarEventUnit;
  using CalendarEventIndexOrder = WebTime.Bocif.CalendarEventIndexOrder;
  using CalendarEventType = WebTime.Bocif.CalendarEventType;
  using CalendarPeriod = WebTime.Bocif.CalendarPeriod;
  using AccountGroup = WebTime.Bocif.AccountGroup;


  using HistoricMoveEvent = WebTime.Bocif.HistoricMoveEvent;

  using EmploymentHistoryType = WebTime.Bocif.EmploymentHistoryType;


  /// <summary>
  /// Builds one Organization per Create call from the registers handed to its constructor; the same
  /// instance keeps its registers, so repeated calls read the same input.
  /// </summary>
  public class CreateDocumentOrganizationalUnit {

    /// <summary>
    /// Rights groups from RightsGroupCollection.GetCollection(), indexed both by role constants and
    /// by the ID of an authority entry from behor.BehorList.
    /// </summary>
    RightsGroupCollection rightsGroupCollection;

    /// <summary>
    /// Person register: employees by Pid (SortedList), units, employees per unit and per group, and
    /// subsidiaries.
    /// </summary>
    C7PersBehor persBehor;
    /// <summary>
    /// Rights rows grouped by unit key; each row carries Pid, AttestLevel, Behor code and an IsRoot
    /// flag.
    /// </summary>
    C7Rights rights;
    C7TermReg termReg;
    C7Behor behor;
    C7Plantid plantid;
    C7TermByte termByte;
    /// <summary>
    /// Contracts built once from termByte by CreateContracts and looked up by the CreateContracts
    /// name constants.
    /// </summary>
    ContractStore contractsCollection;
    /// <summary>
    /// Started at the top of Create and stopped just before it returns, so after Create it holds
    /// the build time; it is null until Create has run once.
    /// </summary>
    System.Diagnostics.Stopwatch stopwatchBuild;
    string companyName;
    IMaster master;

    /// <summary>
    /// Only stores the registers; the rights group collection and contract store are built here so
    /// every later step of Create reads the same instances.
    /// </summary>
    public CreateDocumentOrganizationalUnit(
      IMaster master,
      C7PersBehor persBehor, 
      C7Rights rights, 
      C7TermReg termReg, 
      C7Behor behor, 
      C7Plantid plantid,
      C7TermByte termByte,
      string companyName) {

      this.master = master;
      this.persBehor = persBehor;
      this.rights = rights;
      this.termReg = termReg;
      this.behor = behor;
      this.plantid = plantid;
      this.termByte = termByte;
      this.companyName = companyName;

      rightsGroupCollection = RightsGroupCollection.GetCollection();

      // The contract store is derived from the terminal byte register, so hourly and clerk
      // contracts exist before Create looks them up.
      CreateContracts cc = new CreateContracts(termByte);
      contractsCollection = cc.Contracts;

    }
    /// <summary>
    /// Formats with string.Format and sends the text to the master's log; callers that pre-format
    /// their text pass no args.
    /// </summary>
    void Log(string format, params object[] args)
    {
      master.log(new LogObject(string.Format(format, args)));
    }

    /// <returns><see cref="WebTime.Bocif.Organization"/> object.</returns>
    public Organization Create(WebTime.Bocif.NamedPeriod[] namedPeriods) {

      // StartNew restarts timing for every Create call, replacing any earlier stopwatch.
      stopwatchBuild = System.Diagnostics.Stopwatch.StartNew();

      // ouChildrenList ends up holding the two top-level roots (units, then terminals); ouChildren
      // collects the per-unit subtrees under the units root.
      List<OrganizationalUnit> ouChildrenList = new List<OrganizationalUnit>();
      List<OrganizationalUnit> tChildrenList = new List<OrganizationalUnit>();

      List<OrganizationalUnit> ouChildren = new List<OrganizationalUnit>();

      // Create the companies RightsGroups
      RightsGroup[] rightsGroups = CreateRightsGroup();

      // Both contracts are fetched here so they can be listed in the organization's contract
      // collection; employments below always use the clerk contract.
      Contract hourlyContract = contractsCollection[CreateContracts.Hourly_Contract];
      Contract clerkContract = contractsCollection[CreateContracts.Clerk_Contract];

      // Create Subidiaries.
      var subsidiaries = new List<Subsidiary>();
      // Every subsidiary in the person register is converted and later published in
      // Organization.Subsidiaries, separately from the single company subsidiary used on the
      // units.
      foreach (SubsidiaryEntry subs in persBehor.SubsidiaryList.Values) {
        subsidiaries.Add(subs.CreateSubsidiary());
      }

      Subsidiary resourceSubsidiary;
      Subsidiary oukSubsidiary;

      // create the root for the Units
      OrganizationalUnit docRootOu = new OrganizationalUnit {
        Id = new Identifier[] { new Identifier("CasaWin", "Organisations Root") },
        Name = "Organisation",
        ParentUnit = null,
        Path = null
      };

      // create initial tags
      docRootOu.IsAttestUnit = false;
      // Each flag is set to false and marked Specified so the false value is written out rather
      // than left unspecified.
      docRootOu.IsAttestUnitSpecified = true;

      docRootOu.IsSelfAttestUnit = false;
      docRootOu.IsSelfAttestUnitSpecified = true;

      docRootOu.IsPayrollUnit = false;
      docRootOu.IsPayrollUnitSpecified = true;

      // One synthetic subsidiary ("Company","1", named after companyName) serves both as the
      // units' subsidiary and as the fallback passed when an employment's own company subsidiary
      // is built.
      resourceSubsidiary = oukSubsidiary = new Subsidiary(new Identifier[] { new Identifier("Company","1") },
                                                          companyName, 
                                                          null, null, null);
      docRootOu.Subsidiary = oukSubsidiary;
      docRootOu.Resources = null;
      docRootOu.Administration = null;
      docRootOu.EmployeeGroups = null;
      docRootOu.Permissions = null;
      docRootOu.Terminals = null;

      List<OrganizationalUnit> unitTodos = new List<OrganizationalUnit>();

      // Runs before the unit loop; its effect here is the global permission it attaches to each
      // root-rights employee through AddGlobalPermission, since the returned list is not kept.
      CreateRootPermissions();

      // Units are taken in the register's sorted order, which fixes the order of the subunits
      // under the units root.
      foreach (Unit u in persBehor.Units.SortedItems.Values) {

        List<ResourceMembership> employments = new List<ResourceMembership>();
        List<AdministrationMembership> adminMemberships = new List<AdministrationMembership>();

        // Every employee linked to the unit is visited, but only those whose current unit is this
        // one produce a resource membership here.
        foreach (EmployeeWithUnitList empUnit in persBehor.EmpListInUnit[u.Key].Values) {

          if (empUnit.IsCurrentUnit(u.Key)) {

            // One Employment per employee: it is built from the first qualifying interval and
            // reused, while history events keep accumulating over all intervals.
            Employment employment = null;
            ResourceHistory resourceHistory = null;
            ResourcePlannedSchedule plannedSchedule = null;

            List<HistoricEvent> historicEvents = new List<HistoricEvent>();
            List<ResourceMembershipHistoryType> membershipHistoryTypes = new List<ResourceMembershipHistoryType>();

            // construct employment information if needed and valid
            OrganizationalUnitOrRoot lastResourceOrganizationalUnit = null;


            // Intervals are taken in sorted order; this ordering makes the first dated interval
            // become the create event and each later one a move.
            foreach (Employee2Unit epu in empUnit.SortedList.Values) {

              System.DateTime startDateTime = epu.Interval.From.Value;
              System.DateTime endDateTime = epu.Interval.To.Value;

              // Deleted employees and those flagged IsPlanNOTime get no employment, so they
              // produce no resource membership in this unit.
              if (empUnit.C7Pers.IsDeleted == false && empUnit.C7Pers.IsPlanNOTime == false) {

                // An empty StartDate leaves the employment start at StartOfTime, which makes the
                // synchronisation below a no-op.
                System.DateTime startOfEmploymentTime = string.IsNullOrEmpty(empUnit.C7Pers.StartDate)
                  ? WebTimeDate.StartOfTime
                  : ConvertCasaWinDate.CasaWinDate2DateTime(empUnit.C7Pers.StartDate);

                // lets synchronize startOfEmployementTime with the first rightsgroup time
                if (startDateTime == WebTimeDate.StartOfTime)
                {
                  // Example: an interval running from StartOfTime to E, with StartDate S earlier
                  // than E, starts at S instead; if S is on or after E the open start is kept.
                  if (startOfEmploymentTime < endDateTime)
                    startDateTime = startOfEmploymentTime;
                }

                // Check if special start/end dates
                if (startDateTime != WebTimeDate.StartOfTime || endDateTime != WebTimeDate.EndOfTime) {

                  #region EmpHistory

                  // Only a real start produces an event; an interval that is open at the start but
                  // closed at the end contributes none.
                  if (startDateTime != WebTimeDate.StartOfTime) {

                    // SpecifyKind marks the value as UTC without shifting its clock time.
                    startDateTime = DateTime.SpecifyKind(startDateTime, DateTimeKind.Utc);

                    //historics are handled separately
                    if (lastResourceOrganizationalUnit == null) {

                      // The first dated interval records a create event in the subtree built for
                      // its unit.
                      lastResourceOrganizationalUnit = OrganizationalUnitHelper.CreateSubTree(epu.Unit, persBehor, oukSubsidiary);

                      HistoricCreateEvent createEvent = new HistoricCreateEvent { Time = startDateTime, InheritedFrom = null, Parent = null };
                      historicEvents.Add(createEvent);
                      membershipHistoryTypes.Add(ResourceMembershipHistoryType.Create);
                    }// create move entry
                    else {
                      // A later dated interval records a move from the previous subtree to this
                      // one, then becomes the new previous subtree. For intervals starting at T1
                      // in unit A and T2 in unit B, the result is [Create at T1, Move A→B at T2].
                      var thisOrganizationalUnit = OrganizationalUnitHelper.CreateSubTree(epu.Unit, persBehor, oukSubsidiary);

                      HistoricMoveEvent moveEvent = new HistoricMoveEvent
                                                      {
                                                        Time = startDateTime,
                                                        Source = lastResourceOrganizationalUnit,
                                                        Destination = thisOrganizationalUnit,
                                                        InheritedFrom = null
                                                      };

                      lastResourceOrganizationalUnit = thisOrganizationalUnit;
                      historicEvents.Add(moveEvent);
                      membershipHistoryTypes.Add(ResourceMembershipHistoryType.Move);
                    }
                  }

                // Rebuilt on each dated interval from the full lists so far; the final value is
                // replaced again after the loop when an employment exists.
                resourceHistory = new ResourceHistory(historicEvents.ToArray(), membershipHistoryTypes.ToArray());
                  #endregion
                } else
                  resourceHistory = new ResourceHistory(null, null);

                DelegatedRights delegatedRightsEmployee = new DelegatedRights(this.rightsGroupCollection[RightsGroupCollection.Role_Employee]);

                Contract contract;

                {
                  // Every employment gets the clerk contract regardless of the employee's data.
                  contract = contractsCollection[CreateContracts.Clerk_Contract];

                  if (employment == null) {

                    EmploymentHistory employmentHistory = null;

                    // An undated start is replaced by DateTime.MinValue and gets an empty
                    // employment history; that MinValue start is also passed to the absence
                    // schedule below.
                    if (startDateTime.CompareTo(WebTimeDate.StartOfTime) == 0) {
                      // start of time  denna ska inte vara med!
                      startDateTime = DateTime.MinValue;
                      employmentHistory = new EmploymentHistory { };
                    } else {
                      List<HistoricEvent> historicEmpEvents = new List<HistoricEvent>();
                      // A dated start becomes the single Create event of the employment history,
                      // paired one to one with EmploymentHistoryType.Create.
                      HistoricCreateEvent createFirstEmploymentEvent = new HistoricCreateEvent { Time = startDateTime };

                      historicEmpEvents.Add(createFirstEmploymentEvent);

                      employmentHistory = new EmploymentHistory(historicEmpEvents.ToArray(), new[] { EmploymentHistoryType.Create });
                    }

                    // Create the schedule for the employment - only AbsenceSchedule is included here.
                    var scheduleColl = new ScheduleCollection(plantid.CreateAbsenceSchedule(empUnit.C7Pers.EmpId, startDateTime, endDateTime));
                    var empSchedule = new EmploymentPlannedSchedule(scheduleColl);

                    // The employee's own company subsidiary is resolved through the person
                    // register, with the synthetic company subsidiary passed as the reference.
                    employment = new Employment {
                      Id = new Identifier[0],
                      Employee = empUnit.CreateEmployee(),
                      EmploymentNumber = epu.EmploymentNo,
                      Subsidiary = persBehor.CreateSubsidiary(empUnit.C7Pers.Company, resourceSubsidiary),    // THIS IS CORRECT SUBSIDIARY FOR A MEMBER
                      Contract = contract,
                      PlannedSchedule = empSchedule,
                      ResourceMemberships = null,
                      History = employmentHistory
                    };
                  }
                }
              }
            }

            // endFor

            if (employment != null) {

              // Each membership points at the shared seasonal attendance schedule by name; no
              // per-employee attendance is built.
              plannedSchedule = new ResourcePlannedSchedule {
                Attendance = new ScheduleCollection { Item = new SeasonalSchedule { Name = "Tjänsteman", IsSharedSpecified = true, IsShared = true } },
                AttendanceSupplement = null,
                Substitutions = null
              };

              // The history here covers every dated interval of the employee, with events and
              // their element types kept in matching order.
              resourceHistory = new ResourceHistory { Items = historicEvents.ToArray(), ItemsElementName = membershipHistoryTypes.ToArray() };
              // Marked as the primary membership with attestation and payroll not delegated; the
              // organizational unit is left null and set by where the membership is placed.
              ResourceMembership resource = new ResourceMembership {
                Id = new Identifier[0],
                Employment = employment,
                OrganizationalUnit = null,
                IsPrimary = true,
                IsPrimarySpecified = true,
                IsAttestationDelegated = false,
                IsAttestationDelegatedSpecified = true,
                IsPayrollDelegated = false,
                IsPayrollDelegatedSpecified = true,
                DelegatedRights = null,
                PlannedSchedule = plannedSchedule,
                Workdays = null,
                History = resourceHistory
              };

              // Only employees with a built employment become resources of the unit.
              employments.Add(resource);          
            }
          }
        }

        //Add permissions to Persons - utifrån viss behörighetsnivå så blir de administratörer...
        List<Permission> unitPermissions = CreatePermissionsForUnit(u, adminMemberships);

        // The helper receives ouChildren, the list that becomes the units root's SubUnits after
        // the loop.
        OrganizationalUnitHelper.AddOrganizationalUnit(persBehor, oukSubsidiary, ouChildren, u, employments, adminMemberships, unitPermissions);
      }

      // The units root gets an empty history object rather than null.
      docRootOu.SubUnits = ouChildren.ToArray();
      docRootOu.Statistics = null;
      docRootOu.EffectiveRights = null;

      docRootOu.History = new OrganizationalUnitHistory();

      // next step is to create terminal groups
      OrganizationalUnit theOrgUnitTerminals = new OrganizationalUnit {
        Id = new Identifier[1] { new Identifier("CasaWin", "Terminal Root")},
        Name = "Terminalregister",
        ParentUnit = null,
        Path = null
      };

      // create initial tags
      theOrgUnitTerminals.IsAttestUnit = false;
      theOrgUnitTerminals.IsAttestUnitSpecified = true;

      theOrgUnitTerminals.IsSelfAttestUnit = false;
      theOrgUnitTerminals.IsSelfAttestUnitSpecified = true;

      theOrgUnitTerminals.IsPayrollUnit = false;
      theOrgUnitTerminals.IsPayrollUnitSpecified = true;

      theOrgUnitTerminals.Subsidiary = oukSubsidiary;
      theOrgUnitTerminals.Resources = null;
      theOrgUnitTerminals.Administration = null;
      theOrgUnitTerminals.EmployeeGroups = null;
      theOrgUnitTerminals.Permissions = null;
      theOrgUnitTerminals.Terminals = null;

      // One subunit per terminal group key.
      tChildrenList = CreateTerminalGroups(termReg, persBehor, oukSubsidiary);

      theOrgUnitTerminals.SubUnits = tChildrenList.ToArray();
      theOrgUnitTerminals.Statistics = null;
      theOrgUnitTerminals.EffectiveRights = null;

      theOrgUnitTerminals.History = new OrganizationalUnitHistory();

      // Build OrganizationalUnitList
      ouChildrenList.Add(docRootOu);
      ouChildrenList.Add(theOrgUnitTerminals);

      // Create scheduleInterval for Vacation/Presence
      List<ScheduleIntervalType> scheduleIntervalList = new List<ScheduleIntervalType>();

      // Absence interval types: the fixed vacation type first, then each absence code from the
      // plan register.
      string cat = C7Plantid.CategoryAbsence;

      scheduleIntervalList.Add(
        new ScheduleIntervalType(null, C7Plantid.intervalTypeVacation, cat, ScheduleStandardIntervalType.Unknown, false));

      foreach (string code in plantid.AbsenceCodeList.Values) {
        // Empty codes are skipped so they do not become interval types.
        if (code.Length > 0) {
          scheduleIntervalList.Add(new ScheduleIntervalType(null, code, cat, ScheduleStandardIntervalType.Unknown, false));
        }
      }

      // Presence interval types follow the same pattern: planned presence first, then each
      // non-empty presence code.
      cat = C7Plantid.CategoryPresence;

      scheduleIntervalList.Add(
        new ScheduleIntervalType(null, C7Plantid.intervalTypePlannedPresence, cat, ScheduleStandardIntervalType.Unknown, false));

      foreach (string code in plantid.PresenceCodeList.Values) {
        if (code.Length > 0) {
          scheduleIntervalList.Add(new ScheduleIntervalType(null, code, cat, ScheduleStandardIntervalType.Unknown, false));
        }
      }

      // Create contracts list
      List<Contract> contractList = new List<Contract>();
      // Add Contracts hourly and clerk
      contractList.Add(hourlyContract);
      contractList.Add(clerkContract);

      // A single monthly salary period, running from the first unit counted from the start to the
      // first counted from the end.
      SalaryPeriod[] salaryPeriods = new SalaryPeriod[] {
        new SalaryPeriod {
          Name = "Månadslön",
          Period = new CalendarPeriod {
            Start = new CalendarEvent {
              Index = 1, IndexOrder = CalendarEventIndexOrder.FromStart,
              Interval = new CalendarEventInterval { Item = new object(), ItemElementName = default(CalendarEventType) },
              Unit = new CalendarEventUnit { Item = new object() }
            },
            End = new CalendarEvent {
              Index = 1, IndexOrder = CalendarEventIndexOrder.FromEnd,
              Interval = new CalendarEventInterval { Item = new object(), ItemElementName = default(CalendarEventType) },
              Unit = new CalendarEventUnit { Item = new object() }
            }
          }
        }
      };

      // Organization Schedule
      var orgSchedule = new OrganizationScheduleCollection { 
        Intervals = scheduleIntervalList.ToArray(), 
        NamedPeriods = namedPeriods 
      };

      // The contract list holds the hourly and clerk contracts, in that order, with the monthly
      // salary period attached.
      ContractCollection contracts = contracts = new ContractCollection{ Contract = contractList.ToArray() };

      contracts.SalaryPeriods = salaryPeriods;

      // The named periods from the caller go into the schedule collection unchanged; accounts are
      // an empty array.
      Organization root = new Organization {
        Id = new Identifier[1] { new Identifier("CasaWin", "root") },
        Name = companyName,
        Schedules = orgSchedule,
        Accounts = new AccountGroup[0],
        Contracts = contracts,
        Subsidiaries = subsidiaries.ToArray(),
        Units = ouChildrenList.ToArray()
      };

      root.RightsGroups = rightsGroups;

      stopwatchBuild.Stop();

      return root;
    }

    /// <summary>
    /// Strips the schedule intervals and named periods, contracts and rights groups from an
    /// organization built by Create; Schedules must not be null or the first assignment throws.
    /// </summary>
    public void RemoveEntries(Organization theRoot) {
      theRoot.Schedules.NamedPeriods = null;
      theRoot.Schedules.Intervals = null;
      theRoot.Contracts = null;
      theRoot.RightsGroups = null;
    }

    /// <summary>
    /// For every unit's rights rows, the first root row per Pid that exists in the person register
    /// gets one global permission with the rights group of its Behor code. The permission is
    /// attached to the employee entry and returned; later root rows for the same Pid in any unit
    /// are skipped.
    /// </summary>
    private List<Permission> CreateRootPermissions() {

      var createdPermissions = new Dictionary<string, Permission>();
      var permissions = new List<Permission>();

      Log("+++++++++++++++++++++");
      
      foreach (var ouk in rights.List) {

        Log("---------------------");
        Log(string.Format("Unit: {0}", ouk.Key.ToString()));

        foreach (var uk in ouk.Value) {
          // Rows whose Pid is missing from the person register are logged and skipped.
          var empExists = persBehor.SortedList.ContainsKey(uk.Pid);

          if (!empExists) {
            Log(string.Format("Pid: {0} not found in emp reg.", uk.Pid));
            continue;
          }
          var isRoot = uk.IsRoot; // Check if RootCreation

          if (isRoot) {

            if (!createdPermissions.ContainsKey(uk.Pid)) {
              Log(string.Format("Adding: id:{0} lvl:{1} rights:{2}", uk.Pid, uk.AttestLevel, uk.Behor));

              // Looks up the authority entry for the Behor code, then the rights group with that
              // entry's ID.
              var entry = behor.BehorList[uk.Behor];

              var wtrg = rightsGroupCollection[entry.ID];

              var emp = persBehor.SortedList[uk.Pid];

              var permission = new Permission { IsGlobal = true, IsGlobalSpecified = true, Rights = wtrg };

              emp.AddGlobalPermission(permission);

              permissions.Add(permission);
              // Remembering the Pid keeps one global permission per employee even when several
              // units list root rights for them.
              createdPermissions.Add(uk.Pid, permission);
            }
          }
        }
      }

      return permissions;
    }


    /// <summary>
    /// A set of values of type T held as dictionary keys; InTuple tests membership. The params
    /// constructor uses Dictionary.Add, so a repeated value throws ArgumentException.
    /// </summary>
    class NTuple<T>
    {
      Dictionary<T,T> tuples;
      public NTuple(Dictionary<T,T> tuples)
      {
        this.tuples = tuples;
      }
      public NTuple(params T[] tuples)
      {
        this.tuples = new Dictionary<T,T>();
        foreach (T t in tuples)
          this.tuples.Add(t, t);
      }
      public bool InTuple(T v)
      {
        if (tuples.ContainsKey(v))
          return true;
        return false;
      }
    }

    /// <summary>
    /// Turns the rights rows of one unit into attestant memberships, which are appended to the
    /// caller's list, and unit permissions, which are returned. A unit with no rights entry yields
    /// no permissions and adds no memberships.
    /// </summary>
    private List<Permission> CreatePermissionsForUnit(Unit unit, List<AdministrationMembership> administrationMemberships) {

      var permissions = new List<Permission>();

      if (rights.List.ContainsKey(unit.Key)) {

        List<AdministrationMembership> administrationMemberships2 = new List<AdministrationMembership>();
        List<AdministrationMembership> administrationMemberships0 = new List<AdministrationMembership>();

        List<AdministrationMembership> administrationMemberships3 = new List<AdministrationMembership>();

        // The rows are scanned once per group in this order, so level 2 and 3 entries are
        // processed before level 1, 4 and 0 entries. Levels 1 and 4 match rows, but no branch
        // below acts on them.
        NTuple<int>[] levelSearch =
            new NTuple<int>[]
              {
                new NTuple<int>(2, 3),
                new NTuple<int>(1),
                new NTuple<int>(4),
                new NTuple<int>(0)
              };

        foreach (var levels in levelSearch)
        {
          var theRights = rights.List[unit.Key];
          foreach (var tr in theRights)
          {
            // AttestLevel is parsed with int.Parse, so a non-numeric level throws FormatException.
            // Rows whose Pid is not in the person register are skipped.
            if (levels.InTuple(int.Parse(tr.AttestLevel)) && persBehor.SortedList.ContainsKey(tr.Pid))
            {
              var rootRight = false;
              if (tr.IsRoot) {
                  rootRight = true;
              }
              var emp = persBehor.SortedList[tr.Pid];

              // Om attestnivå 2
              if (tr.AttestLevel == "2")
              {
                Employee employeex;
                AdministrationMembership administrationMembership;
                {
                  employeex = emp.CreateEmployee();
                  administrationMembership = new AdministrationMembership { Duty = AdministrationDuty.Attestant, DutySpecified = true, StartSpecified = false, EndSpecified = false, IsDeputy = false, IsDeputySpecified = true, Employee = employeex, OrganizationalUnit = null };
                  administrationMemberships2.Add(administrationMembership);
                  // only if not root, since root has access to all of the hierarchy
                  if (!rootRight)
                  {
                    employeex = emp.CreateEmployee();
                    var wtrg = behor.BehorList[tr.Behor];
                    var permission = new Permission(employeex, false, false, null, this.rightsGroupCollection[wtrg.ID]);
                    permissions.Add(permission);
                  }
                }
              }
              // Level 3 makes the employee a deputy attestant; the membership goes into the same
              // list as level 2 and follows the same root rule.
              if (tr.AttestLevel == "3")
              {
                Employee employeex;
                AdministrationMembership administrationMembership;
                {

                  employeex = emp.CreateEmployee();
                  administrationMembership = new AdministrationMembership { Duty = AdministrationDuty.Attestant, DutySpecified = true, StartSpecified = false, EndSpecified = false, IsDeputy = true, IsDeputySpecified = true, Employee = employeex, OrganizationalUnit = null };
                  administrationMemberships2.Add(administrationMembership);

                  // only if not root, since root has access to all of the hierarchy
                  if (!rootRight)
                  {
                    employeex = emp.CreateEmployee();
                    var wtrg = behor.BehorList[tr.Behor];
                    var rg = rightsGroupCollection[wtrg.ID];
                    var permission = new Permission(employeex, false, false, null, rg);
                    permissions.Add(permission);
                  }
                }
              }
              // Level 0 adds a unit permission only, with no membership, and only when the Behor
              // code exists in the authority register and the row is not root.
              if (tr.AttestLevel == "0" && behor.BehorList.ContainsKey(tr.Behor) && !rootRight)
              {
                {
                  var employeex = emp.CreateEmployee();
                  var wtrg = behor.BehorList[tr.Behor];
                  var rg = rightsGroupCollection[wtrg.ID];
                  var permission = new Permission(employeex, false, false, null, rg);
                    permissions.Add(permission);

                }
              }
            }
          }
        }



        // Memberships are appended in group order (2 and 3, then 3, then 0); only the first group
        // is filled above.
        administrationMemberships.AddRange(administrationMemberships2);
        administrationMemberships.AddRange(administrationMemberships3);
        administrationMemberships.AddRange(administrationMemberships0);
      }

      return permissions;
    }

    /// <summary>
    /// Copies the group from each entry of a freshly fetched RightsGroupCollection into an array,
    /// in the collection's list order, for Organization.RightsGroups.
    /// </summary>
    private RightsGroup[] CreateRightsGroup() {

      var rightsList = new List<RightsGroup>();

      foreach (var x in RightsGroupCollection.GetCollection().List )
      {
        var wtrg = x.Get;
        rightsList.Add(wtrg);
      }

      return rightsList.ToArray();
    }

    /// <summary>
    /// Builds one unit per terminal group key. Each unit holds the terminals of that key and, for
    /// each group name in the key, an employee group with every employee registered in that group.
    /// Each employee group carries one permission for the registration role and no specific
    /// employee.
    /// </summary>
    private List<OrganizationalUnit> CreateTerminalGroups(C7TermReg termReg, C7PersBehor persBehor, Subsidiary refSubsidiary) {

          List<OrganizationalUnit> tChildrenList = new List<OrganizationalUnit>();

          foreach (TerminalGroupKey key in termReg.EnumerateGroupKeys()) {
          List<C7TermRegRow> t = termReg.GetTerminalsByKey(key);
          List<TimeRTerminal> terminals = new List<TimeRTerminal>();
          foreach (C7TermRegRow row in t) {
            terminals.Add(row.CreateTerminal());
          }

          List<EmployeeGroup> employeeGroupList = new List<EmployeeGroup>();
          foreach (string k in key.Keys) {

            List<Employee> employeesList = new List<Employee>();
            // A group name unknown to the person register still yields an employee group, with no
            // employees.
            if (persBehor.EmpListInGroup.ContainsKey(k)) {

              foreach (EmployeeWithUnitList emp in persBehor.EmpListInGroup[k].Values) {
                employeesList.Add(emp.CreateEmployee());
              }
            }

            RightsGroup wtrg = rightsGroupCollection[RightsGroupCollection.Role_Registrate];
            Permission p = new Permission(null, false, false, null, wtrg);
            EmployeeGroup employeeGroup = new EmployeeGroup { Employees = employeesList.ToArray(), Name = "Employee group " + k, Permissions = new Permission[] { p }, Id = null };
            employeeGroupList.Add(employeeGroup);
          }

          OrganizationalUnit ou = new OrganizationalUnit
                                    {
                                      Id = new Identifier[1] {new Identifier("CasaWin", key.Name)},
                                      Name = "Terminal grupp " + key.Name,
                                      ParentUnit = null,
                                      Path = null,
                                    };

          // create initial tags
          ou.IsAttestUnit = false;
          ou.IsAttestUnitSpecified = true;

          ou.IsSelfAttestUnit = false;
          ou.IsSelfAttestUnitSpecified = true;

          ou.IsPayrollUnit = false;
          ou.IsPayrollUnitSpecified = true;

          ou.Subsidiary = refSubsidiary;
          ou.Resources = null;
          ou.Administration = null;
          ou.EmployeeGroups = employeeGroupList.ToArray();
          ou.Permissions = null;
          ou.Terminals = terminals.ToArray();
          ou.SubUnits = null;
          ou.Statistics = null;
          ou.EffectiveRights = null;
          ou.History = new OrganizationalUnitHistory();

          tChildrenList.Add(ou);
        }
      return tChildrenList;
    }

    /// <summary>
    /// Builds one permission per root admin whose Pid is in the given person register, using the
    /// rights group of the row's Behor code and the admin's Employee object. Admins missing from
    /// the register are skipped silently.
    /// </summary>
    private List<Permission> CreateRootPermissions(SortedDictionary<string, EmployeeRights> rootAdmins, C7PersBehor persBehor, C7Behor behor) {
      List<Permission> permissions = new List<Permission>();

      foreach (EmployeeRights er in rootAdmins.Values) {
        C7RightsRow c7Row = er.RightsRow;
        if (persBehor.SortedList.ContainsKey(c7Row.Pid)) {

          var c7Right = behor.BehorList[c7Row.Behor];
          WebTime.Bocif.RightsGroup wtrg = rightsGroupCollection[c7Right.ID];
          Permission wtPermission = new Permission(er.Employee, true, true, null, wtrg);
          permissions.Add(wtPermission);
        }
      }

      return permissions;
    }

    /// <summary>
    /// Returns the stopwatch of the last Create call, or null before Create has run.
    /// </summary>
    public Stopwatch StopwatchBuild {
      get {
        return stopwatchBuild;
      }
    }
  }
}
