/*
 * Keeps an in-memory set of employee entries, keyed by employee id, built from resource
 * memberships for transfer to a terminal. The two Update overloads check each employee and build
 * an EmployeeEntry holding a flex balance, the time of the last registration and up to five
 * activity codes. They merge it into the set, using the latest-registration maps filled by the
 * AddRegistrations and AddActivityRegistrations methods. A caller marks every entry with
 * PreUpdate, runs Update, then calls PostUpdate to split the entries into new or updated and
 * deleted lists. A static lock guards the employee-to-membership map, and the array Update holds
 * it for its whole run.
 */
namespace LanvoTo.Component.CC3
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    using LanvoTo.Component.Organization;
    using LanvoTo.Entities;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.Bocif;
    using Employment = LanvoTo.WebTime.Bocif.Employment;
    using ResourceMembership = LanvoTo.WebTime.Bocif.ResourceMembership;
    using Activity = LanvoTo.WebTime.Bocif.Activity;

    /// <summary>
    /// Callers follow the cycle PreUpdate, then one or more Update calls, then PostUpdate. Only
    /// after that are NewAndUpdatedList and DeletedList filled.
    /// </summary>
    public class EmployeeContainer
    {
        /// <summary>
        /// Static, so every EmployeeContainer instance shares this one lock. The array Update holds
        /// it for its whole run, so lookups through ResourceMembershipIdByEmpId and
        /// GetResourceMembershipId wait until the rebuild is done.
        /// </summary>
        private static object updateLock = new object();

        /// <summary>
        /// Current employee entries keyed by EmpId. PostUpdate removes entries from here that
        /// stayed marked as deleted.
        /// </summary>
        private Dictionary<uint, EmployeeEntry> collection;

        private Dictionary<uint, Employment> employmentCollection;

        private Dictionary<uint, AccountBalance> balanceCollection;

        /// <summary>
        /// Maps an employee id to the internal id of its resource membership. The array Update
        /// clears and rebuilds it, and the first membership stored for an employee wins.
        /// </summary>
        private Dictionary<uint, int?> dictionaryEmpId2ResourceMembershipId;

        /// <summary>
        /// Latest registration per employee id. A value may be null when the single-id
        /// AddRegistrations gets an empty array.
        /// </summary>
        private Dictionary<uint, WebTime.Bocif.Registration> employeeLastRegistration;

        /// <summary>
        /// Latest activity progress per resource membership id, not per employee id. Update looks
        /// it up with entry.RmId.
        /// </summary>
        private Dictionary<uint, WebTime.Bocif.ActivityProgress> employeeLastActivityRegistration;

        private List<EmployeeEntry> allEntries;

        /// <summary>
        /// Both result lists are null until the first PostUpdate call, since the constructor does
        /// not create them.
        /// </summary>
        private List<EmployeeEntry> newAndUpdatedEntries;

        private List<EmployeeEntry> deletedEntries;

        public EmployeeContainer()
        {
            this.collection = new Dictionary<uint, EmployeeEntry>();
            this.employmentCollection = new Dictionary<uint, Employment>();
            this.dictionaryEmpId2ResourceMembershipId = new Dictionary<uint, int?>();
            this.balanceCollection = new Dictionary<uint, AccountBalance>();
            this.employeeLastRegistration = new Dictionary<uint, WebTime.Bocif.Registration>();
            this.employeeLastActivityRegistration = new Dictionary<uint, WebTime.Bocif.ActivityProgress>();
        }

        #region Registrations
        // ! Save last registration on employee
        public void AddRegistrations(Dictionary<Identifier, WebTime.Bocif.Registration[]> regs)
        {
            // Each key is converted to its internal id and cast to uint, so it matches the EmpId
            // keys in collection.
            foreach (KeyValuePair<Identifier, WebTime.Bocif.Registration[]> kvp in regs)
            {
                // Employees with an empty array are skipped, so a last registration stored earlier
                // for them is kept.
                if (kvp.Value.Length > 0)
                {
                    if (employeeLastRegistration.ContainsKey((uint)kvp.Key.ToInternalId().Value))
                    {
                        this.employeeLastRegistration[(uint)kvp.Key.ToInternalId().Value] = FindLastReg(kvp.Value);
                    }
                    else
                    {
                        this.employeeLastRegistration.Add((uint)kvp.Key.ToInternalId().Value, FindLastReg(kvp.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the dictionary overload, an empty array is not skipped. FindLastReg then returns
        /// null, and that null overwrites any earlier value.
        /// </summary>
        public void AddRegistrations(Identifier id, WebTime.Bocif.Registration[] regs)
        {
            if (employeeLastRegistration.ContainsKey((uint)id.ToInternalId().Value))
            {
                this.employeeLastRegistration[(uint)id.ToInternalId().Value] = FindLastReg(regs);
            }
            else
            {
                this.employeeLastRegistration.Add((uint)id.ToInternalId().Value, FindLastReg(regs));
            }
        }

        /// <summary>
        /// Scans once and keeps the registration with the greatest Time among those not deleted.
        /// Returns null for an empty array.
        /// </summary>
        private WebTime.Bocif.Registration FindLastReg(WebTime.Bocif.Registration[] regs)
        {
            if (regs.Any())
            {
                // The seed is the first element whether or not it is deleted. For example, with
                // times 8:00 (deleted), 7:00 and 9:00, the 9:00 one wins. With only 8:00 (deleted)
                // and 7:00, the 8:00 one is returned, because 7:00 is not later.
                WebTime.Bocif.Registration last = regs[0];
                foreach (WebTime.Bocif.Registration reg in regs)
                {
                    if (!reg.IsDeleted)
                        if (reg.Time > last.Time)
                            last = reg;
                }

                return last;
            }

            return null;
        }
        #endregion

        #region Activity Registrations
        /// <summary>
        /// Keys come from a per-resource lookup, so the stored key is the resource membership id,
        /// which matches entry.RmId later on. Empty arrays leave the earlier value in place.
        /// </summary>
        public void AddActivityRegistrations(Dictionary<Identifier, WebTime.Bocif.ActivityProgress[]> regs)
        {
            foreach (KeyValuePair<Identifier, WebTime.Bocif.ActivityProgress[]> kvp in regs)
            {
                if (kvp.Value.Any())
                {
                    if (employeeLastActivityRegistration.ContainsKey((uint)kvp.Key.ToInternalId().Value))
                    {
                        this.employeeLastActivityRegistration[(uint)kvp.Key.ToInternalId().Value] = FindLastActivityReg(kvp.Value);
                    }
                    else
                    {
                        this.employeeLastActivityRegistration.Add((uint)kvp.Key.ToInternalId().Value, FindLastActivityReg(kvp.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty input leaves the stored value untouched.
        /// </summary>
        public void AddActivityRegistrations(Identifier id, WebTime.Bocif.ActivityProgress[] regs)
        {
            if (regs == null || !regs.Any())
                return;

            if (employeeLastActivityRegistration.ContainsKey((uint)id.ToInternalId().Value))
            {
                this.employeeLastActivityRegistration[(uint)id.ToInternalId().Value] = FindLastActivityReg(regs);
            }
            else
            {
                this.employeeLastActivityRegistration.Add((uint)id.ToInternalId().Value, FindLastActivityReg(regs));
            }
        }

        /// <summary>
        /// Returns the progress with the latest StartOrTime. When two or more share that time, it
        /// returns the second one in sorted order.
        /// </summary>
        private WebTime.Bocif.ActivityProgress FindLastActivityReg(WebTime.Bocif.ActivityProgress[] regs)
        {
            if (regs == null || !regs.Any())
                return null;

            // OrderByDescending is a stable sort, so ties keep their input order. For inputs A
            // 9:00, B 10:00, C 10:00 the list becomes B, C, A.
            var list = regs.OrderByDescending(t => t.StartOrTime).ToList();
            WebTime.Bocif.ActivityProgress last = list[0];
            int i = 0;
            // Continuing the example, i is 0 on B, so last becomes B. C has the same time as B, so
            // last becomes C and the loop stops. If the second item's time differs, no later item
            // can match the first, so the first item is returned.
            foreach (WebTime.Bocif.ActivityProgress a in list)
            {
                if (i == 0)
                {
                    last = a;
                }
                else if (a.StartOrTime == last.StartOrTime)
                {
                    last = a;
                    break;
                }

                i++;
            }

            return last;
        }
        
        #endregion

        /// <summary>
        /// The number of entries currently kept, including any still marked deleted before
        /// PostUpdate runs.
        /// </summary>
        public int Length
        {
            get
            {
                return this.collection.Count;
            }
        }

        /// <summary>
        /// A stored null membership id gives an empty string here, because ToString on an int? with
        /// no value returns "". An id that is absent gives null.
        /// </summary>
        public string ResourceMembershipIdByEmpId(int empId)
        {
            lock (updateLock)
            {
                if (this.dictionaryEmpId2ResourceMembershipId.ContainsKey((uint)empId))
                {
                    return this.dictionaryEmpId2ResourceMembershipId[(uint)empId].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Marks every entry as deleted. Update clears the mark on unchanged entries and replaces
        /// changed ones, so whatever is still marked when PostUpdate runs is treated as gone.
        /// </summary>
        public void PreUpdate()
        {
            foreach (EmployeeEntry e in this.collection.Values)
            {
                e.IsDeleted = true;
            }
        }

        /// <summary>
        /// With onlyUpdate set, entries still marked deleted are kept. Such an entry can still
        /// reach the new-and-updated list if its IsUpdated is set.
        /// </summary>
        public void PostUpdate(bool onlyUpdate)
        {
            this.deletedEntries = new List<EmployeeEntry>();
            this.newAndUpdatedEntries = new List<EmployeeEntry>();

            foreach (EmployeeEntry e in this.collection.Values)
            {
                // A deleted entry goes only to the deleted list, even if it is also flagged as
                // updated.
                if (e.IsDeleted && !onlyUpdate)
                {
                    this.deletedEntries.Add(e);
                    continue;
                }

                if (e.IsUpdated)
                {
                    this.newAndUpdatedEntries.Add(e);
                    continue;
                }
            }

            // Entries are removed in a second pass because changing a Dictionary while enumerating
            // its Values throws InvalidOperationException.
            foreach (EmployeeEntry e in this.deletedEntries)
            {
                this.collection.Remove(e.EmpId);
            }
        }

        /// <summary>
        /// Clears IsUpdated on every entry, so a later PostUpdate reports only entries that were
        /// flagged after this call.
        /// </summary>
        public void FirstUpdate()
        {
            foreach (EmployeeEntry e in this.collection.Values)
            {
                e.IsUpdated = false;
            }
        }

        /// <summary>
        /// Takes a snapshot copy of the current entries into allEntries.
        /// </summary>
        public void AllUpdate()
        {
            this.allEntries = new List<EmployeeEntry>(this.collection.Values);
        }
        
        /// <summary>
        /// Rebuilds entries for a whole array of memberships under the shared lock. It refreshes
        /// last registrations and last activity progress from the services first, so the
        /// per-membership loop can read them from the maps.
        /// </summary>
        public void Update(ResourceMembership[] reseources, int? empId)
        {
            // The service lookup window runs from midnight seven days before today to midnight
            // tomorrow, so it covers today in full.
            ViewPeriod viewPeriod = new ViewPeriod(System.DateTime.Today.Subtract(new System.TimeSpan(7, 0, 0, 0)), System.DateTime.Today.AddDays(1));
            
            lock (updateLock)
            {
                // With an employee id, only that entry is dropped in advance, and no registrations
                // are fetched.
                if (empId != null)
                {
                    collection.Remove((uint)empId);
                }
                else
                {
                    // Registrations are fetched only for memberships that have an employee, using
                    // the list from GetEmployeeIdentifiers.
                    AddRegistrations(CC3Service.RegistrationService.GetRegistrationsPerEmployee(OrganizationIdentifier.Default,GetEmployeeIdentifiers(reseources), viewPeriod, true));
                }
                
                // Activity progress is fetched for the ids of every membership, whether or not
                // empId was given, with the extra arguments passed as shown.
                System.Collections.Generic.Dictionary<Identifier, ActivityProgress[]> activityProgressResources = CC3Service.ActivityProgressService.GetPerResource(OrganizationIdentifier.Default, reseources.SelectMany(o => o.Id).ToArray(), viewPeriod, true, new System.Collections.Generic.Dictionary<string, string>() { { "getlatest", "true" } }, "activity/activityitem");
                AddActivityRegistrations(activityProgressResources);

                {
                    Terminal.logger.Info("dictionaryEmpId2ResourceMembershipId count before clear {0}", this.dictionaryEmpId2ResourceMembershipId.Count);
                    // The map is rebuilt from scratch by the loop below, so an employee skipped in
                    // this run has no membership id afterwards.
                    dictionaryEmpId2ResourceMembershipId.Clear();
                }

                // An exception skips only the membership being processed, and the loop goes on
                // with the remaining memberships.
                foreach (ResourceMembership s in reseources)
                {
                    try
                    {
                        // A membership without Employment or Employee produces no entry and no map
                        // entry.
                        Employee emp = null;

                        if (s.Employment != null)
                            if (s.Employment.Employee != null)
                            {
                                emp = s.Employment.Employee;

                                // Checks run in the order identification, first name, last name,
                                // employee number. The first failure logs and skips the employee.
                                // A skipped employee that existed before keeps the deleted mark
                                // from PreUpdate, so PostUpdate removes it.
                                if (string.IsNullOrEmpty(emp.Identification))
                                {
                                    if (object.ReferenceEquals(emp.Name, null))
                                    {
                                        Terminal.logger.Warn("Identification number missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                                    }
                                    else
                                    {
                                        Terminal.logger.Warn("Identification number missing for employee with Emp#: {0} Name: {1} {2} {3}, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber,
                                                                                                                                           string.IsNullOrEmpty(emp.Name.FirstName) ? "" : emp.Name.FirstName.ToString(),
                                                                                                                                           string.IsNullOrEmpty(emp.Name.MiddleName) ? "" : emp.Name.MiddleName.ToString(),
                                                                                                                                           string.IsNullOrEmpty(emp.Name.LastName) ? "" : emp.Name.LastName.ToString());
                                    }
                                    continue;
                                }

                                if (string.IsNullOrEmpty(emp.Name.FirstName))
                                {
                                    Terminal.logger.Warn("Name is missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                                    continue;
                                }

                                if (string.IsNullOrEmpty(emp.Name.LastName))
                                {
                                    Terminal.logger.Warn("Lastname is missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                                    continue;
                                }

                                if (string.IsNullOrEmpty(emp.EmployeeNumber))
                                {
                                    Terminal.logger.Warn("Employee number is missing for employee {0} (Id:{1}), not transfered to terminal.", string.IsNullOrEmpty(emp.Name.Format()) ? "Unknown" : emp.Name.Format(), emp.Id.ToInternalId().Value);
                                    continue;
                                }

                                // EmpId and RmId on the entry are the keys used below for the
                                // registration and activity maps.
                                EmployeeEntry entry = new EmployeeEntry(emp, s.Id.ToInternalId().Value);

                                // Only time balances on accounts of the standard flex type count,
                                // and only when the account is not marked privileged.
                                if (s.AccountBalance != null && s.AccountBalance.Length > 0)
                                {
                                    // Starts at zero, so the sum covers only the flex accounts
                                    // found.
                                    System.TimeSpan totalflex = new System.TimeSpan();

                                    foreach (object a in s.AccountBalance)
                                    {
                                        if (a is TimeAccountBalance)
                                        {
                                            TimeAccountBalance timeBalance = a as TimeAccountBalance;

                                            if (!timeBalance.Account.IsPrivilegedSpecified || !timeBalance.Account.IsPrivileged)
                                            {
                                                if (timeBalance.Account.StandardTypeSpecified)
                                                {
                                                    if (timeBalance.Account.StandardType == StandardAccountType.FlexTime)
                                                    {
                                                        // Any flex account sets the flag, even when the
                                                        // balances add up to zero.
                                                        entry.EmpEntry.flex = 1;
                                                        // BalanceForward is parsed as an XML duration. For
                                                        // example, PT1H30M plus -PT15M gives 1 hour 15
                                                        // minutes.
                                                        totalflex = totalflex.Add(XmlConvert.ToTimeSpan(timeBalance.BalanceForward));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Stored in whole minutes. Convert.ToInt32 on a double rounds
                                    // to the nearest integer, so the example above gives 75.
                                    entry.EmpEntry.flexTime =
                                        System.Convert.ToInt32(totalflex.TotalMinutes);
                                }

                                if (employeeLastRegistration.ContainsKey(entry.EmpId))
                                {
                                    if (employeeLastRegistration[entry.EmpId] != null)
                                    {
                                        // The format gives 12 digits, year through minute,
                                        // followed by four spaces. The converted bytes are copied
                                        // to the start of lastReg.
                                        Converter.StringToBytes(employeeLastRegistration[entry.EmpId].Time.ToString("yyyyMMddHHmm    ")).CopyTo(entry.EmpEntry.lastReg, 0);
                                    }
                                }

                                // The activity map is keyed by the resource membership id, so this
                                // uses RmId and not EmpId.
                                if (employeeLastActivityRegistration.ContainsKey(entry.RmId))
                                {
                                    var activityProgress = employeeLastActivityRegistration[entry.RmId];

                                    if (activityProgress == null)
                                    {
                                        Terminal.logger.Warn(string.Format("Projekt registrering couldn't be fetched, rmId {0}", activityProgress.ResourceMembership.Id.ToInternalId().Value));
                                        // This continue also skips storing the entry and its
                                        // membership id for this employee.
                                        continue;
                                    }

                                    // The progress item is cast to Activity. If it is not an
                                    // Activity, the cast throws, and the catch below skips this
                                    // membership.
                                    var activity = (Activity)activityProgress.Item;

                                    if (activity == null)
                                    {
                                        Terminal.logger.Warn(string.Format("Projekt registrering {0} på rmId {1} har ingen aktivitet", activityProgress.StartOrTime, activityProgress.ResourceMembership.Id.ToInternalId().Value));
                                        continue;
                                    }

                                    // A project activity supplies only workSys1. Otherwise
                                    // workSys1 gets the project's code and the chain below fills
                                    // workSys2 to workSys5.
                                    if (activity.IsProject)
                                    {
                                        if (!string.IsNullOrEmpty(activity.TerminalCode))
                                        {
                                            Converter.StringToBytes(activity.TerminalCode).CopyTo(entry.EmpEntry.workSys1, 0);
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(activity.Project.TerminalCode))
                                        {
                                            Converter.StringToBytes(activity.Project.TerminalCode).CopyTo(entry.EmpEntry.workSys1, 0);

                                            var activityProgresses = new List<Activity>();
                                            int aI = 0;
                                            // Walks up from the activity through its parents and
                                            // stops at the first project. The project itself is
                                            // not added to the list.
                                            while(activity != null && !activity.IsProject)
                                            {
                                                activityProgresses.Add(activity);
                                                activity = activity.ParentActivity;
                                                
                                                // aI is checked before it is incremented, so the
                                                // walk stops after at most 12 activities.
                                                if(aI++ > 10)
                                                {
                                                    Terminal.logger.Warn(string.Format("Activity parents seems to have circular references"));
                                                    break;
                                                }
                                            }
                                            
                                            // After reversing, the activity nearest the project
                                            // comes first. For example, task under phase under
                                            // project gives [phase, task], so phase goes to
                                            // workSys2 and task to workSys3.
                                            activityProgresses.Reverse();

                                            // Only the first four levels under the project are
                                            // copied, and any level with an empty code leaves its
                                            // slot as it was.
                                            if (activityProgresses.Count > 0 && activityProgresses[0] != null && !string.IsNullOrEmpty(activityProgresses[0].TerminalCode))
                                            {
                                                Converter.StringToBytes(activityProgresses[0].TerminalCode).CopyTo(entry.EmpEntry.workSys2, 0);
                                            }

                                            if (activityProgresses.Count > 1 && activityProgresses[1] != null && !string.IsNullOrEmpty(activityProgresses[1].TerminalCode))
                                            {
                                                Converter.StringToBytes(activityProgresses[1].TerminalCode).CopyTo(entry.EmpEntry.workSys3, 0);
                                            }

                                            if (activityProgresses.Count > 2 && activityProgresses[2] != null && !string.IsNullOrEmpty(activityProgresses[2].TerminalCode))
                                            {
                                                Converter.StringToBytes(activityProgresses[2].TerminalCode).CopyTo(entry.EmpEntry.workSys4, 0);
                                            }

                                            if (activityProgresses.Count > 3 && activityProgresses[3] != null && !string.IsNullOrEmpty(activityProgresses[3].TerminalCode))
                                            {
                                                Converter.StringToBytes(activityProgresses[3].TerminalCode).CopyTo(entry.EmpEntry.workSys5, 0);
                                            }
                                        }
                                    }
                                }

                                // An equal entry is kept and its deleted mark is cleared, so
                                // PostUpdate leaves it out of both lists. A different entry
                                // replaces the stored one.
                                if (this.collection.ContainsKey(entry.EmpId))
                                {
                                    EmployeeEntry current = this.collection[entry.EmpId];
                                    if (!entry.Equals(current))
                                    {
                                        this.collection.Remove(current.EmpId);
                                        this.collection.Add(entry.EmpId, entry);
                                    }
                                    else
                                    {
                                        current.IsDeleted = false;
                                    }
                                }
                                else
                                {
                                    this.collection.Add(entry.EmpId, entry);
                                }

                                // The first membership seen for an employee wins. Later
                                // memberships for the same employee are ignored.
                                if (!dictionaryEmpId2ResourceMembershipId.ContainsKey(entry.EmpId))
                                {
                                    dictionaryEmpId2ResourceMembershipId.Add(entry.EmpId, s.Id.ToInternalId());
                                }
                            }
                    }
                    catch(System.Exception ex)
                    {
                        // Any exception skips only the current membership.
                        Terminal.logger.Error("Exception: Error in EmployeeContainer.Update!! ", ex);
                    }
                }

                // Logged after the loop, so this count is the rebuilt size.
                Terminal.logger.Info("dictionaryEmpId2ResourceMembershipId count after clear {0}", this.dictionaryEmpId2ResourceMembershipId.Count);
            }
        }

        /// <summary>
        /// Refreshes one membership without calling the registration services. It uses the
        /// registrations and activity progress carried on the membership itself, and merges the
        /// result the same way as the array overload.
        /// </summary>
        public void Update(ResourceMembership resourceMembership, int? empId)
        {
            if (resourceMembership == null)
            {
                Terminal.logger.Warn("EmployeeContainer::Update() employee with Emp#: {0} Rally bad warning!!! resourceMembership == null!!!!.", empId == null ? "NULL" : empId.Value.ToString());
                return;
            }

            Employee emp = null;
            // With an employee id the entry is removed before validation, so an employee that fails
            // any check below ends up with no entry at all.
            if (empId != null)
                this.collection.Remove((uint)empId);
            
            if (resourceMembership.Employment != null)
                if (resourceMembership.Employment.Employee != null)
                {
                    emp = resourceMembership.Employment.Employee;

                    // Registrations are stored under the employee id passed in, or else the
                    // employee's own, which is the key later looked up as entry.EmpId.
                    AddRegistrations(empId != null ? LanvoTo.Transformations.IdentifierTransformations.ToIdentifier(empId) : emp.Id.ToInternalIdentifier(), emp.Registrations);
                }

            // Runs even when there is no employee. Null or empty progress leaves the stored value
            // untouched.
            AddActivityRegistrations(resourceMembership.Id.ToInternalIdentifier(), resourceMembership.ActivityProgresses);

            // Without an employee, only the maps were updated and no entry is built.
            if (emp == null)
            {
                return;
            }
                        
            if (string.IsNullOrEmpty(emp.Identification))
            {
                if (object.ReferenceEquals(emp.Name, null))
                {
                    Terminal.logger.Warn("Identification number missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                }
                else
                {
                    Terminal.logger.Warn("Identification number missing for employee with Emp#: {0} Name: {1} {2} {3}, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber,
                                                                                                                                           string.IsNullOrEmpty(emp.Name.FirstName) ? "" : emp.Name.FirstName.ToString(),
                                                                                                                                           string.IsNullOrEmpty(emp.Name.MiddleName) ? "" : emp.Name.MiddleName.ToString(),
                                                                                                                                           string.IsNullOrEmpty(emp.Name.LastName) ? "" : emp.Name.LastName.ToString());
                }
                return;
            }

            if (string.IsNullOrEmpty(emp.Name.FirstName))
            {
                Terminal.logger.Warn("Name is missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                return;
            }

            if (string.IsNullOrEmpty(emp.Name.LastName))
            {
                Terminal.logger.Warn("Lastname is missing for employee with Emp#: {0} Name: unknown, not transfered to terminal.", string.IsNullOrEmpty(emp.EmployeeNumber) ? "" : emp.EmployeeNumber);
                return;
            }

            if (string.IsNullOrEmpty(emp.EmployeeNumber))
            {
                Terminal.logger.Warn("Employee number is missing for employee {0} (Id:{1}), not transfered to terminal.", string.IsNullOrEmpty(emp.Name.Format()) ? "Unknown" : emp.Name.Format(), emp.Id.ToInternalId().Value);
                return;
            }

            // The steps from here to the merge mirror the array overload, using the single
            // membership.
            EmployeeEntry entry = new EmployeeEntry(emp, resourceMembership.Id.ToInternalId().Value);

            if (resourceMembership.AccountBalance != null && resourceMembership.AccountBalance.Length > 0)
            {
                System.TimeSpan totalflex = new System.TimeSpan();

                foreach (object a in resourceMembership.AccountBalance)
                {
                    if (a is TimeAccountBalance)
                    {
                        TimeAccountBalance timeBalance = a as TimeAccountBalance;

                        if (!timeBalance.Account.IsPrivilegedSpecified || !timeBalance.Account.IsPrivileged)
                        {
                            if (timeBalance.Account.StandardTypeSpecified)
                            {
                                if (timeBalance.Account.StandardType == StandardAccountType.FlexTime)
                                {
                                    entry.EmpEntry.flex = 1;
                                    totalflex = totalflex.Add(XmlConvert.ToTimeSpan(timeBalance.BalanceForward));
                                }
                            }
                        }
                    }
                }
                entry.EmpEntry.flexTime =
                    System.Convert.ToInt32(totalflex.TotalMinutes);
            }

            if (employeeLastRegistration.ContainsKey(entry.EmpId))
            {
                if (employeeLastRegistration[entry.EmpId] != null)
                    Converter.StringToBytes(employeeLastRegistration[entry.EmpId].Time.ToString("yyyyMMddHHmm    ")).CopyTo(entry.EmpEntry.lastReg, 0);
            }

            // Here the activity chain walk has no depth limit, unlike the array overload.
            if (employeeLastActivityRegistration.ContainsKey(entry.RmId))
            {
                var activityProgress = employeeLastActivityRegistration[entry.RmId];
                var activity = (Activity)activityProgress.Item;

                if (activity.IsProject)
                {
                    if (!string.IsNullOrEmpty(activity.TerminalCode))
                    {
                        Converter.StringToBytes(activity.TerminalCode).CopyTo(entry.EmpEntry.workSys1, 0);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(activity.Project.TerminalCode))
                    {
                        Converter.StringToBytes(activity.Project.TerminalCode).CopyTo(entry.EmpEntry.workSys1, 0);
                        var activityProgresses = new List<Activity>();
                        while (activity != null && !activity.IsProject)
                        {
                            activityProgresses.Add(activity);
                            activity = activity.ParentActivity;
                        }
                        activityProgresses.Reverse();

                        if (activityProgresses.Count > 0 && activityProgresses[0] != null && !string.IsNullOrEmpty(activityProgresses[0].TerminalCode))
                        {
                            Converter.StringToBytes(activityProgresses[0].TerminalCode).CopyTo(entry.EmpEntry.workSys2, 0);
                        }

                        if (activityProgresses.Count > 1 && activityProgresses[1] != null && !string.IsNullOrEmpty(activityProgresses[1].TerminalCode))
                        {
                            Converter.StringToBytes(activityProgresses[1].TerminalCode).CopyTo(entry.EmpEntry.workSys3, 0);
                        }

                        if (activityProgresses.Count > 2 && activityProgresses[2] != null && !string.IsNullOrEmpty(activityProgresses[2].TerminalCode))
                        {
                            Converter.StringToBytes(activityProgresses[2].TerminalCode).CopyTo(entry.EmpEntry.workSys4, 0);
                        }

                        if (activityProgresses.Count > 3 && activityProgresses[3] != null && !string.IsNullOrEmpty(activityProgresses[3].TerminalCode))
                        {
                            Converter.StringToBytes(activityProgresses[3].TerminalCode).CopyTo(entry.EmpEntry.workSys5, 0);
                        }
                    }
                }
            }

            // Same merge rule as the array overload: an equal entry is kept and unmarked, and a
            // different entry is replaced.
            if (this.collection.ContainsKey(entry.EmpId))
            {
                EmployeeEntry current = this.collection[entry.EmpId];
                if (!entry.Equals(current))
                {
                    this.collection.Remove(current.EmpId);
                    this.collection.Add(entry.EmpId, entry);
                }
                else
                {
                    current.IsDeleted = false;
                }
            }
            else
            {
                this.collection.Add(entry.EmpId, entry);
            }

            // Only the map insert takes the shared lock in this overload.
            lock (updateLock)
            {
                if (!this.dictionaryEmpId2ResourceMembershipId.ContainsKey(entry.EmpId))
                {
                    this.dictionaryEmpId2ResourceMembershipId.Add(entry.EmpId, resourceMembership.Id.ToInternalId());
                }
            }
        }

        /// <summary>
        /// Returns null when the employee has no mapping, and logs both counts to help spot a
        /// mismatch between the map and the entry set.
        /// </summary>
        public int? GetResourceMembershipId(uint empId)
        {
            lock (updateLock)
            {
                if (this.dictionaryEmpId2ResourceMembershipId.ContainsKey(empId))
                {
                    return this.dictionaryEmpId2ResourceMembershipId[empId];
                }

                Terminal.logger.Warn("dictionaryEmpId2ResourceMembershipId count: {0} vs EmployeeContainer count: {1}", this.dictionaryEmpId2ResourceMembershipId.Count, this.collection.Count);
            }

            return null;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that is not present.
        /// </summary>
        public EmployeeEntry GetEmp(uint empId)
        {
            return this.collection[empId];
        }

        /// <summary>
        /// Enumerates the live values, so adding or removing entries during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.IEnumerator<EmployeeEntry> GetEnumerator()
        {
            return this.collection.Values.GetEnumerator();
        }

        public List<EmployeeEntry> NewAndUpdatedList
        {
            get
            {
                return this.newAndUpdatedEntries;
            }
        }

        public List<EmployeeEntry> DeletedList
        {
            get
            {
                return this.deletedEntries;
            }
        }

        /// <summary>
        /// Returns a new list on each call, so changing it does not affect the container.
        /// </summary>
        public List<EmployeeEntry> AllList
        {
            get
            {
                return new List<EmployeeEntry>(this.collection.Values);
            }
        }

        /// <summary>
        /// Memberships without an Employment or an Employee are skipped. The order of the
        /// identifiers follows the input array.
        /// </summary>
        public Identifier[] GetEmployeeIdentifiers(ResourceMembership[] resources)
        {
            List<Identifier> ids = new List<Identifier>();
            foreach (var item in resources)
            {
                if (item.Employment == null || item.Employment.Employee == null)
                    continue;

                // The identifier is the employee's own, not the membership's, which matches the
                // employee keys used for registrations.
                ids.Add(item.Employment.Employee.Id.ToInternalIdentifier());

            }
            return ids.ToArray();
        }
    }
}
