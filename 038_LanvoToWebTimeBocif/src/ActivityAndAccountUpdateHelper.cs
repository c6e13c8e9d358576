/*
 * Keeps working copies of projects (each a tree of activities) and of account domains (flat lists
 * of accounts) so that an edited project can be compared with them and the changed projects and
 * domains reported. An activity at tree depth n is tied to an account in the domain whose concept
 * level is n; the constructor builds these links in both directions. UpdateActivitiesAndAccounts
 * and DeleteProject first mark which activities are kept, renamed or re-coded, then prune removed
 * activities and accounts, then set dirty flags. AccountDomainsToUpdate and ProjectsToUpdate then
 * yield the dirty items.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Create one instance per editing session; every public call changes the shared state held in
    /// the fields below.
    /// </summary>
    public class ActivityAndAccountUpdateHelper
    {
        /// <summary>
        /// Wraps one account domain together with the state of each account in its root group.
        /// </summary>
        private class AccountDomainState
        {
            public AccountDomain AccountDomain { get; set; }

            /// <summary>
            /// Set when an account in this domain was added, renamed or removed, so
            /// AccountDomainsToUpdate returns it.
            /// </summary>
            public bool IsDirty { get; set; }

            /// <summary>
            /// Mirrors RootAccountGroup.Items; RemoveUnreferencedAccounts and AddActivityState keep
            /// the two in step.
            /// </summary>
            public List<AccountState> Childs;

            public AccountDomainState()
            {
                this.IsDirty = false;
            }
        }

        /// <summary>
        /// Tracks one account and the activities that map to it.
        /// </summary>
        private class AccountState
        {
            /// <summary>
            /// Name the account had when loaded; the constructor links loaded activities to
            /// accounts by comparing their names with this value, not with Account.Name.
            /// </summary>
            public string CurrentName;

            /// <summary>
            /// Set when a user rename was copied onto Account.Name; makes MarkWhatToUpdate flag the
            /// domain.
            /// </summary>
            public bool IsNameChanged;

            /// <summary>
            /// Set for accounts created in AddActivityState; also makes the domain dirty.
            /// </summary>
            public bool IsNew;

            /// <summary>
            /// Set in RemoveUnreferencedAccounts just before such accounts are filtered out of the
            /// domain.
            /// </summary>
            public bool ToBeRemoved;

            public Account Account;

            /// <summary>
            /// Every activity, in any project, that maps to this account; used to spread renames
            /// and to find unreferenced accounts.
            /// </summary>
            public List<ActivityState> ReferedByActivities;
        }

        /// <summary>
        /// One project and the activity tree under its root activity.
        /// </summary>
        private class ProjectState
        {
            /// <summary>
            /// Depth 1 of the tree, matched against the account domain with concept level 1.
            /// </summary>
            public ActivityState rootActivity;

            public Project Project{ get; set;}
            public bool IsDirty { get; set; }
            public bool IsNew {get; set;}
        }

        /// <summary>
        /// Tracks one activity, its children and the flags the update passes set on it.
        /// </summary>
        private class ActivityState
        {
            public Activity Activity;

            /// <summary>
            /// Children, one level deeper; kept in step with Activity.SubActivities when children
            /// are added or pruned.
            /// </summary>
            public List<ActivityState> Childs;


            /// <summary>
            /// Set when this activity itself got a new name or terminal code, so spreading a change
            /// from a shared account skips it.
            /// </summary>
            public bool IsUserUpdated { get; set; }

            /// <summary>
            /// Set for new activities and for activities that share an account with a renamed or
            /// re-coded one; IsDirty walks these up to the project.
            /// </summary>
            public bool IsDirty { get; set; }

            public bool IsNew 
            {
                 get
                 {
                     if (this.Activity != null && this.Activity.Id == null)
                     {
                         // The Id does not really matter, but this is probably
                         // the most explicit way to tell if its a new node or
                         // just an edited one.
                         return true;
                     }

                     return false;
                 }
            }

            /// <summary>
            /// True means no pass reached this activity, and RemoveUnreferencedActivites drops it.
            /// </summary>
            public bool IsRemoved { get; set; }

            private AccountState referedAccountState;
            public AccountState ReferedAccount
            {
                get
                {
                    return this.referedAccountState;
                }

                set
                {
                    if(this.referedAccountState != null)
                    {
                        // The reference is set once and should not change
                        // afterwards since it should be a 'const'.
                        throw new ArgumentException();
                    }

                    referedAccountState = value;
                }
            }

            public ActivityState()
            {
                // Loaded activities start as removed; FindAndMarkUpdatedActivities and MarkUsed
                // clear the flag on every activity they reach, so anything the edited project no
                // longer holds stays marked.
                IsRemoved = true;
            }
        }

        /// <summary>
        /// Keyed by concept level, so a tree depth finds its domain with one lookup; depths with no
        /// key have no linked accounts.
        /// </summary>
        private Dictionary<int, AccountDomainState> _accountDomainState;

        /// <summary>
        /// Every known project, plus any added by UpdateActivitiesAndAccounts or removed by
        /// DeleteProject.
        /// </summary>
        private List<ProjectState> _projectState;

        /// <summary>
        /// When true no projects are loaded, no account links are built and accounts are never
        /// pruned.
        /// </summary>
        private bool _isNewProject;

        /// <summary>
        /// Holds the last project passed to UpdateActivitiesAndAccounts.
        /// </summary>
        private Project _currentProject;

        /// <summary>
        /// Loads the domains, then (unless the project is new) the projects of the given unit, and
        /// links them.
        /// </summary>
        public ActivityAndAccountUpdateHelper(int ouId, bool isNewProject)
        {
            _isNewProject = isNewProject;

            var accountDomains = CurrentAccountDomainsWithConceptLevelHelper.CurrentAccountDomainsWithConceptLevel();

            // Each domain's root group items become AccountStates with empty reference lists that
            // the linking pass fills in.
            _accountDomainState =(from ad in accountDomains.Values
                                  select new AccountDomainState
                                  {
                                      AccountDomain = ad,
                                      IsDirty = false,
                                      Childs = (from a in ad.RootAccountGroup.Items
                                                select new AccountState
                                                {
                                                    Account = a,
                                                    CurrentName=a.Name,
                                                    ReferedByActivities = new List<ActivityState>()
                                                }).ToList(),
                                  }).IndexDistinct(a => a.AccountDomain.ConceptLevel);

            // A new project has nothing stored to compare with, so linking is skipped.
            if (isNewProject)
            {
                _projectState = new List<ProjectState>();
                return;
            }

            // Loaded trees keep IsRemoved true on every activity until an update pass clears it.
            _projectState = (from p in CurrentProjectsWithActivitiesHelper.CurrentProjectsWithActivities(ouId)
                            select ProjectToProjectState(p, false)).ToList();

            // Must run after both collections exist; it throws if a loaded activity at a domain
            // level has no account with its name.
            CreateBiDirectionalReferencesBetweenAccountAndActivity(_accountDomainState, _projectState);
        }

        /// <summary>
        /// The order of steps matters: marking clears IsRemoved on activities still present, the
        /// pruning step relies on those flags, and MarkWhatToUpdate relies on the pruned lists.
        /// </summary>
        public void UpdateActivitiesAndAccounts(Project updatedProject)
        {
            _currentProject = updatedProject;

            // Looks the project up by name, or by terminal code when the name is empty; null means
            // it is not known yet.
            ProjectState projState = GetProjectToUpdate(updatedProject);

            // An unknown project gets a state with only its root activity; its subactivities are
            // added while walking the tree below.
            if (projState == null)
            {
                projState = CreateProjectAndRootActivity(updatedProject);

                _projectState.Add(projState);
            }
            else
            {
                // The root activity carries the project's name: a non-empty, different root name
                // is copied onto both the incoming and the stored project so later lookups by name
                // still match.
                if (updatedProject.RootActivity != null && (!string.IsNullOrEmpty(updatedProject.RootActivity.Name) && !updatedProject.RootActivity.Name.Equals(updatedProject.Name)))
                {
                    updatedProject.Name = projState.Project.Name = updatedProject.RootActivity.Name;
                    projState.IsDirty = true;
                }

                // Same rule for the terminal code, e.g. root code "B2" with project code "B1" sets
                // both projects to "B2" and marks the project dirty.
                if (updatedProject.RootActivity != null && (!string.IsNullOrEmpty(updatedProject.RootActivity.TerminalCode) && !updatedProject.RootActivity.TerminalCode.Equals(updatedProject.TerminalCode)))
                {
                    updatedProject.TerminalCode = projState.Project.TerminalCode = updatedProject.RootActivity.TerminalCode;
                    projState.IsDirty = true;
                }
            }

            // The root activity sits at level 1; each step down the tree adds one.
            int conceptLevel = 1;

            FindAndMarkUpdatedActivities(conceptLevel, projState.rootActivity, updatedProject.RootActivity);

            // Activities of other projects are always kept, so accounts they share are not pruned.
            MarkAllActivitiesAsUsedButTheActivitiesInTheUpdatedProject(updatedProject);

            // Drops activities of the edited project that the walk above did not reach.
            RemoveUnreferencedActivities(updatedProject);

            MarkWhatToUpdate();
        }

        /// <summary>
        /// Throws ArgumentException when the project is not known.
        /// </summary>
        public void DeleteProject(Project deletedProject)
        {
            ProjectState deletedProjectState = GetProjectToUpdate(deletedProject);
            if (deletedProjectState == null)
            {
                throw new ArgumentException();
            }

            // The deleted project's activities are no longer marked used, so accounts referred to
            // only by them are pruned in MarkWhatToUpdate.
            _projectState.Remove(deletedProjectState);

            // Null selects every remaining project.
            MarkAllActivitiesAsUsedButTheActivitiesInTheUpdatedProject(null);

            MarkWhatToUpdate();
        }

        /// <summary>
        /// Evaluated lazily: the result reflects the flags at the time it is enumerated.
        /// </summary>
        public IEnumerable<AccountDomain> AccountDomainsToUpdate
        {
            get 
            {
                return _accountDomainState.Values.Where(a => a.IsDirty).Select(a => a.AccountDomain);
            }
        }

        /// <summary>
        /// Lazy as well; projects become dirty through a root rename or re-code or through any
        /// dirty activity in their tree.
        /// </summary>
        public IEnumerable<Project> ProjectsToUpdate
        {
            get 
            {
                return _projectState.Where(p => p.IsDirty).Select(p => p.Project);
            }
        }

        /// <summary>
        /// Selects projects by name only; with null every project is marked.
        /// </summary>
        private void MarkAllActivitiesAsUsedButTheActivitiesInTheUpdatedProject(Project updatedProject)
        {
            // The cast gives the conditional expression a delegate type, which two lambdas alone
            // do not have.
            Func<ProjectState, bool> func = updatedProject != null ? (Func<ProjectState, bool>)(p => !p.Project.Name.Equals(updatedProject.Name)) : p => true;

            _projectState.Where(func).ToList().ForEach(MarkUsed);
        }

        private void MarkUsed(ProjectState projState)
        {
            MarkUsed(projState.rootActivity);
        }

        /// <summary>
        /// Clears IsRemoved on this activity and, depth first, on its whole subtree.
        /// </summary>
        private void MarkUsed(ActivityState activityState)
        {
            activityState.IsRemoved = false;

            foreach (var child in activityState.Childs)
            {
                MarkUsed(child);
            }
        }

        /// <summary>
        /// Must run after activities are pruned, since account pruning reads the IsRemoved flags.
        /// </summary>
        private void MarkWhatToUpdate()
        {
            if (!_isNewProject)
            {
                RemoveUnreferencedAccounts();
            }

            // set the dirty flag for all projects that have dirty activities
            foreach (var projectState in _projectState)
            {
                // The non-short-circuit OR keeps a flag that was already set and still walks the
                // tree.
                projectState.IsDirty = projectState.IsDirty | IsDirty(projectState.rootActivity);
            }

            // flag the account domains that hold renamed or new accounts as updated
            foreach (var accountDomainState in _accountDomainState.Values)
            {
                accountDomainState.IsDirty = accountDomainState.IsDirty | accountDomainState.Childs.Any(a => a.IsNameChanged || a.IsNew);
            }
        }

        /// <summary>
        /// Finds the project the same way as GetProjectToUpdate and throws ArgumentException when
        /// none matches.
        /// </summary>
        private void RemoveUnreferencedActivities(Project updatedProject)
        {
            ProjectState projectState;

            // The name was synchronised with the root activity earlier in
            // UpdateActivitiesAndAccounts, so it still finds the stored project.
            if (!string.IsNullOrEmpty(updatedProject.Name))
            {
                projectState = _projectState.Where(p => p.Project.Name.Equals(updatedProject.Name)).FirstOrNull();
            }
            else
            {
                projectState = _projectState.Where(p => p.Project.TerminalCode.Equals(updatedProject.TerminalCode)).FirstOrNull();
            }

            if (projectState == null)
            {
                throw new ArgumentException();
            }

            RemoveUnreferencedActivites(projectState.rootActivity);
        }

        /// <summary>
        /// Removes children marked IsRemoved from both the state tree and the underlying activity,
        /// then recurses into the children that remain; removed subtrees are not visited.
        /// </summary>
        private void RemoveUnreferencedActivites(ActivityState activityState)
        {
            // Removed children are collected first because Childs cannot change while it is being
            // enumerated.
            List<ActivityState> removees = new List<ActivityState>();

            foreach (var child in activityState.Childs)
            {
                if (child.IsRemoved)
                {
                    removees.Add(child);
                }

            }

            foreach (var removee in removees)
            {
                activityState.Childs.Remove(removee);

                // SubActivities is rebuilt without any activity whose name equals the removed
                // child's, so same-named siblings would go too.
                activityState.Activity.SubActivities = activityState.Activity.SubActivities.Where(ac => !ac.Name.Equals(removee.Activity.Name)).ToList().ToArray();


            }

            // Recursion runs after removal, so only children that survive are visited.
            foreach (var child in activityState.Childs)
            {
                RemoveUnreferencedActivites(child);
            }
        }

        /// <summary>
        /// An account is pruned only when it has references and every one of them is removed;
        /// accounts with no references stay.
        /// </summary>
        private void RemoveUnreferencedAccounts()
        {
            foreach (var accountDomainState in _accountDomainState.Values)
            {
                bool isDirty = false;
                foreach (var accountState in accountDomainState.Childs)
                {
                    // om det finns en eller flera referensen till kontot från en aktivitet och alla dessa aktiviteter 
                    // är borttagen så skall kontot också tas bort
                    if (accountState.ReferedByActivities.Any() && accountState.ReferedByActivities.All(activity=>activity.IsRemoved))
                    {
                        // E.g. an account referred to by two activities, one removed and one kept,
                        // stays; with both removed it goes.
                        isDirty = true;
                        accountState.ToBeRemoved = true;
                    }
                }

                // Only changed domains are rebuilt.
                if (isDirty)
                {
                    accountDomainState.IsDirty = true;

                    // Childs and RootAccountGroup.Items are rebuilt from the same survivors, so
                    // the two lists stay in step.
                    accountDomainState.Childs = accountDomainState.Childs.Where(c => !c.ToBeRemoved).ToList();

                    var accountDomain = accountDomainState.AccountDomain;

                    accountDomain.RootAccountGroup.Items = accountDomainState.Childs.Select(accountState=>accountState.Account).ToList().ToArray();
                }
            }
        }

        /// <summary>
        /// True when this activity or any descendant is dirty; Any stops at the first dirty child
        /// found.
        /// </summary>
        private bool IsDirty(ActivityState activityState)
        {
            bool isDirty = activityState.IsDirty;

            return isDirty || activityState.Childs.Any(a=>IsDirty(a));
        }

        /// <summary>
        /// Name wins over terminal code; a null result means no stored project matches.
        /// </summary>
        private ProjectState GetProjectToUpdate(Project updatedProject)
        {
            if (!string.IsNullOrEmpty(updatedProject.Name))
            {
                return _projectState.Where(p => p.Project.Name.Equals(updatedProject.Name)).FirstOrNull();
            }
            else
            {
                return _projectState.Where(p => p.Project.TerminalCode.Equals(updatedProject.TerminalCode)).FirstOrNull();
            }
        }

        /// <summary>
        /// Only the root is created here; its account link is made at level 1 without marking it
        /// dirty.
        /// </summary>
        private ProjectState CreateProjectAndRootActivity(Project newProject)
        {
            ProjectState projectState = new ProjectState()
            {
                IsDirty = false,
                IsNew = true,
                Project = newProject,
                rootActivity = AddActivityState(1, newProject.RootActivity, false),
            };

            return projectState;
        }

        /// <summary>
        /// Builds the whole activity tree from the stored project, without account links.
        /// </summary>
        private ProjectState ProjectToProjectState(Project project, bool isNew)
        {
            ProjectState projectState = new ProjectState()
            {
                IsDirty = false,
                IsNew = isNew,
                Project = project,
                rootActivity = CreateActivityStateTree(project.RootActivity),
            };

            return projectState;
        }

        /// <summary>
        /// Walks the edited tree alongside the stored one; a null state means the edited activity
        /// has no stored match.
        /// </summary>
        private void FindAndMarkUpdatedActivities(int conceptLevel, ActivityState rootActivityState, Activity updatedRootActivity)
        {
            // A null Id means the activity has not been stored yet.
            if (updatedRootActivity.Id == null)
            {
                // this is a new activity that does not exist in the database
                AddActivityState(conceptLevel, updatedRootActivity, true);
            }
            else
            {
                // The name is compared directly, so a null edited name would throw here.
                bool isNameChanged = !updatedRootActivity.Name.Equals(rootActivityState.Activity.Name);

                // Terminal codes are compared only when either side has one; two nulls count as
                // unchanged.
                bool isTerminalCodeChanged = false;
                if (updatedRootActivity.TerminalCode != null || rootActivityState.Activity.TerminalCode != null)
                {
                    isTerminalCodeChanged = !string.Equals(updatedRootActivity.TerminalCode, rootActivityState.Activity.TerminalCode);
                }

                // Uniqueness is checked before anything is changed, so a duplicate leaves the
                // state as it was.
                if (!rootActivityState.IsDirty && (isNameChanged || isTerminalCodeChanged))
                {
                    // Just evaluate the userUpdation if the activity is not dirty.... 
                    // if the activity is dirty it will in itself be populated as a new name 
                    // or terminal code on the update account that refers to this activity.
                    // The account is however the variable that will be set as dirty if this 
                    // one is set to be user updated

                    if (isNameChanged && NameUsed(conceptLevel, updatedRootActivity.Name))
                    {
                        throw new ArgumentException(string.Format("Namnet på aktiviteten måste vara unikt, namnet {0} används redan.", updatedRootActivity.Name));
                    }

                    if (isTerminalCodeChanged && TerminalCodeUsed(conceptLevel, updatedRootActivity.TerminalCode))
                    {
                        throw new ArgumentException(string.Format("Terminalkoden på aktiviteten måste vara unik, terminalkoden {0} används redan.", updatedRootActivity.TerminalCode));
                    }

                    // A rename is copied onto the shared account, and the other activities mapped
                    // to it that were not edited themselves are marked dirty to take the new name.
                    if (isNameChanged)
                    {
                        rootActivityState.IsUserUpdated = true;
                        if (rootActivityState.ReferedAccount != null)
                        {
                            rootActivityState.ReferedAccount.Account.Name = updatedRootActivity.Name;
                            rootActivityState.ReferedAccount.IsNameChanged = true;


                            rootActivityState.ReferedAccount.ReferedByActivities.Where(a => !a.IsUserUpdated).ToList().ForEach(a => { a.IsDirty = true; });
                        }
                    }

                    // A new terminal code only marks the other activities sharing the account as
                    // dirty; the account's name is left alone.
                    if (isTerminalCodeChanged)
                    {
                        rootActivityState.IsUserUpdated = true;


                        if (rootActivityState.ReferedAccount != null)
                        {
                            rootActivityState.ReferedAccount.ReferedByActivities.Where(a => !a.IsUserUpdated).ToList().ForEach(a => { a.IsDirty = true; });
                        }
                    }

                }
            }

            // Reset the remove flag. This flag will be set once marking which of the activities that are unreferenced
            if (rootActivityState != null)
            {
                rootActivityState.IsRemoved = false;
            }

            // Traverse the tree...
            if (updatedRootActivity.SubActivities != null)
            {
                foreach (var updatedActivity in updatedRootActivity.SubActivities)
                {
                    // Stays null for new activities, which makes the recursive call take the
                    // new-activity branch.
                    ActivityState subActivityState = null;

                    if (updatedActivity.Id != null)
                    {
                        // The activity exist in the database, so find the correct ActivityState
                        subActivityState = rootActivityState.Childs.Where(a =>
                            a.Activity.Id.ToInternalId() == updatedActivity.Id.ToInternalId()).FirstOrNull();
                    }

                    // Children are one concept level deeper than their parent.
                    FindAndMarkUpdatedActivities(conceptLevel + 1, subActivityState, updatedActivity);
                }
            }
        }

        /// <summary>
        /// At a level that has a domain, names are checked against the account names there;
        /// otherwise against activity names at that depth across all projects.
        /// </summary>
        private bool NameUsed(int conecptLevel, string name)
        {
            // Checked before indexing, because a missing key would throw.
            if (_accountDomainState.ContainsKey(conecptLevel))
            {
                AccountDomainState ads = _accountDomainState[conecptLevel];

                return ads.Childs.Any(a => a.Account.Name.Equals(name));
            }

            return _projectState.Any(p => NameUsedAtLevel(1, p.rootActivity, conecptLevel, name));
        }

        /// <summary>
        /// Terminal codes are always checked against activities at that depth across all projects,
        /// since accounts hold no terminal code.
        /// </summary>
        private bool TerminalCodeUsed(int conceptLevel, string terminalCode)
        {
            return _projectState.Any(p => TerminalCodeUsedAtLevel(1, p.rootActivity, conceptLevel, terminalCode));
        }

        private bool NameUsedAtLevel(int currentLevel, ActivityState activityState, int conecptLevel, string name)
        {
            Func<ActivityState, bool> nameMatchesF = a => a.Activity.Name.Equals(name);

            return UsedAtLevel(currentLevel, activityState, nameMatchesF, conecptLevel);
        }

        private bool TerminalCodeUsedAtLevel(int currentLevel, ActivityState activityState, int conecptLevel, string terminalCode)
        {
            Func<ActivityState, bool> terminalCodeMatchesF = a => a.Activity.TerminalCode != null && a.Activity.TerminalCode.Equals(terminalCode);

            return UsedAtLevel(currentLevel, activityState, terminalCodeMatchesF, conecptLevel);
        }

        /// <summary>
        /// Descends until the current depth equals the requested level, then applies the predicate
        /// there; e.g. level 2 tests each root's direct children.
        /// </summary>
        private bool UsedAtLevel(int currentLevel, ActivityState activityState, Func<ActivityState, bool> predicate, int conecptLevel)
        {
            if (currentLevel == conecptLevel)
            {
                return predicate(activityState);
            }

            // Any stops at the first match; a leaf above the requested level yields false.
            return activityState.Childs.Any(c => UsedAtLevel(currentLevel + 1, c, predicate, conecptLevel));
        }

        /// <summary>
        /// Finds the account at that level whose activities include the terminal code and returns
        /// its first referring activity, or null.
        /// </summary>
        private ActivityState GetActivityByTerminalCode(int conecptLevel, string terminalCode)
        {
            if (_accountDomainState.ContainsKey(conecptLevel))
            {
                AccountState accountState = GetAccountStateByActivityTerminalCode(_accountDomainState[conecptLevel], terminalCode);

                if (accountState == null)
                {
                    return null;
                }
                else
                {
                    return accountState.ReferedByActivities.FirstOrNull();
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a childless, non-removed activity state and, if its level has a domain, links it
        /// to an account, creating the account when none matches.
        /// </summary>
        private ActivityState AddActivityState(int conceptLevel, Activity newActivity, bool isDirty)
        {
            ActivityState activityState = new ActivityState()
            {
                Activity = newActivity,
                IsUserUpdated = false,
                IsRemoved = false,
                IsDirty = isDirty,
                Childs = new List<ActivityState>()
            };

            // Levels without a domain need no account.
            if (_accountDomainState.ContainsKey(conceptLevel))
            {
                AccountDomainState accountDomainState = _accountDomainState[conceptLevel];

                AccountState accountState = null;
                // Matching goes through activities already linked to each account: by terminal
                // code when the activity has no name, otherwise by name.
                if (string.IsNullOrEmpty(newActivity.Name))
                {
                    accountState = GetAccountStateByActivityTerminalCode(accountDomainState, newActivity.TerminalCode);
                }
                else
                {
                    accountState = GetAccountStateByActivityName(accountDomainState, newActivity.Name);
                }

                // No account matched, so a new one is created under the domain's root group.
                if (accountState == null)
                {
                    // The account takes the activity's name, or its terminal code when the name is
                    // empty.
                    string accountName = string.IsNullOrEmpty(newActivity.Name) ? newActivity.TerminalCode : newActivity.Name;
                    // A unit account is made only when the account type is specified and equals
                    // Unit; otherwise a time account with day resolution is made.
                    bool isUnitAccount = newActivity.ActivityItem.AccountTypeSpecified && newActivity.ActivityItem.AccountType == ActivityAccountType.Unit;

                    accountState = new AccountState()
                    {
                        CurrentName = accountName,
                        IsNameChanged = false,
                        IsNew = true,
                        ReferedByActivities = new List<ActivityState>(),
                        Account = isUnitAccount
                              ? (Account)new UnitAccount()
                              {
                                  Name = accountName,
                                  Domain = accountDomainState.AccountDomain.Name,
                                  Group = accountDomainState.AccountDomain.RootAccountGroup.Name,
                                  GroupDetails = accountDomainState.AccountDomain.RootAccountGroup,
                                  IsPrivileged = false,
                                  IsPrivilegedSpecified = true,
                                  LockedByAttest = false,
                                  LockedByAttestSpecified = true,
                                  StandardType = StandardAccountType.Activity,
                                  StandardTypeSpecified = true,
                              }
                              : new TimeAccount
                              {
                                  Name = accountName,
                                  Domain = accountDomainState.AccountDomain.Name,
                                  Group = accountDomainState.AccountDomain.RootAccountGroup.Name,
                                  GroupDetails = accountDomainState.AccountDomain.RootAccountGroup,
                                  IsPrivileged = false,
                                  IsPrivilegedSpecified = true,
                                  LockedByAttest = false,
                                  LockedByAttestSpecified = true,
                                  Resolution = TimeAccountResolution.Day,
                                  ResolutionSpecified = true,
                                  StandardType = StandardAccountType.Activity,
                                  StandardTypeSpecified = true,
                              }
                    };

                    // Add the new account to the tree

                    accountDomainState.AccountDomain.RootAccountGroup.Items = accountDomainState.AccountDomain.RootAccountGroup.Items.Add(accountState.Account);

                    // Remember the account state to be able to update it later
                    accountDomainState.Childs.Add(accountState);

                }

                // Add the new reference to this activity from the account
                accountState.ReferedByActivities.Add(activityState);



            }

            return activityState;
        }

        /// <summary>
        /// Adds a new, dirty child under a parent state.
        /// </summary>
        private ActivityState AddActivityState(int conceptLevel, ActivityState parentActivityState, Activity newActivity)
        {
            ActivityState activityState = AddActivityState(conceptLevel, newActivity, true);

            parentActivityState.Childs.Add(activityState);

            // The child is appended to the parent's SubActivities only when the parent is stored
            // and the child is new.
            if (!parentActivityState.IsNew && activityState.IsNew)
            {
                // If base activity is new all activities in the tree is new, so skip that part
                parentActivityState.Activity.SubActivities = parentActivityState.Activity.SubActivities.Add(newActivity);
            }

            return activityState;
        }

        /// <summary>
        /// Returns the account's name, throwing ArgumentException if any activity mapped to it
        /// carries a different name.
        /// </summary>
        private string GetAccountAndActivityNameByAccountState(AccountState accountState)
        {
            string accountName = accountState.Account.Name;

            if (accountState.ReferedByActivities.Any(act=>!act.Activity.Name.Equals(accountName)))
            {
                throw new ArgumentException();
            }

            return accountName;
        }

        /// <summary>
        /// Returns null for an empty code; otherwise the first account that has a referring
        /// activity with that terminal code.
        /// </summary>
        private AccountState GetAccountStateByActivityTerminalCode(AccountDomainState domainState, string activityTerminalCode)
        {
            if(string.IsNullOrEmpty(activityTerminalCode))
            {
                return null;
            }

            // The code is the receiver of Equals, so an activity with a null terminal code simply
            // fails to match.
            Func<AccountState, bool> predicate = accountState => 
                accountState.ReferedByActivities.Where(activity=>activityTerminalCode.Equals(activity.Activity.TerminalCode)).FirstOrNull() != null;

            return domainState.Childs.Where(a => predicate(a)).FirstOrNull();
        }

        /// <summary>
        /// Returns null for an empty name; otherwise the first account that has a referring
        /// activity with that name.
        /// </summary>
        private AccountState GetAccountStateByActivityName(AccountDomainState domainState, string activityName)
        {
            if (string.IsNullOrEmpty(activityName))
            {
                return null;
            }

            Func<AccountState, bool> predicate = accountState => 
                accountState.ReferedByActivities.Where(activity => activity.Activity.Name.Equals(activityName)).FirstOrNull() != null;

            return domainState.Childs.Where(a => predicate(a)).FirstOrNull();
        }

        /// <summary>
        /// Starts each project's tree at concept level 1.
        /// </summary>
        private void CreateBiDirectionalReferencesBetweenAccountAndActivity(Dictionary<int, AccountDomainState> accountDomainStates, List<ProjectState> projectStates)
        {
            foreach (var project in projectStates)
            {
                CreateBiDirectionalReferencesBetweenAccountAndActivity(accountDomainStates, 1, project.rootActivity);
            }
        }

        /// <summary>
        /// Links each activity at a level with a domain to one account, then recurses; children are
        /// visited even at levels with no domain.
        /// </summary>
        private void CreateBiDirectionalReferencesBetweenAccountAndActivity(Dictionary<int, AccountDomainState> accountDomainStates, int coneceptLevel, ActivityState activityState)
        {
            AccountDomainState accountDomainState = null;
            if (accountDomainStates.ContainsKey(coneceptLevel))
            {
                accountDomainState = accountDomainStates[coneceptLevel];

                AccountState accountState = null;

                // A new activity is matched through activities already linked to accounts; a
                // stored one by comparing the account's loaded name.
                if(activityState.IsNew)
                {
                    accountState = GetAccountStateByActivityName(accountDomainState, activityState.Activity.Name);
                }

                else
                {
                    accountState = accountDomainState.Childs.Where(a => a.CurrentName.Equals(activityState.Activity.Name)).FirstOrNull();
                }

                // Every activity at a domain level must have an account; otherwise a plain
                // Exception naming the activity is thrown.
                if (accountState == null)
                {
                    throw new Exception("Det finns inget konto som matchar projekt/aktivitet: " + activityState.Activity.Name);
                }

                accountState.ReferedByActivities.Add(activityState);

                // All activities sharing an account must agree on terminal code where both have
                // one; a mismatch throws ArgumentException.
                if (accountState.ReferedByActivities.Any(a => activityState.Activity.TerminalCode != null && a.Activity.TerminalCode != null && !a.Activity.TerminalCode.Equals(activityState.Activity.TerminalCode)))
                {
                    throw new ArgumentException();
                }

                // The setter throws if a link already exists, so each activity is linked at most
                // once.
                activityState.ReferedAccount = accountState;
            }

            foreach (var child in activityState.Childs)
            {
                CreateBiDirectionalReferencesBetweenAccountAndActivity(accountDomainStates, coneceptLevel + 1, child);
            }
        }

        /// <summary>
        /// Builds children first, depth first, so the returned state holds the full subtree.
        /// </summary>
        private ActivityState CreateActivityStateTree(Activity activity)
        {
            List<ActivityState> childs = new List<ActivityState>();

            // A null or empty SubActivities gives an empty Childs list rather than null.
            if (activity.SubActivities != null && activity.SubActivities.Length > 0)
            {
                foreach (var subActivity in activity.SubActivities)
                {
                    childs.Add(CreateActivityStateTree(subActivity));
                }
            }

            // IsRemoved stays true from the constructor.
            return new ActivityState()
            {
                Activity = activity,
                Childs = childs,
                IsDirty = false,
            };
        }
    }
}
