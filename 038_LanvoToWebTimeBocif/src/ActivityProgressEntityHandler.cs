/*
 * Converts stored project-reporting rows to ActivityProgress resources and back, and creates,
 * updates and deletes those rows under resource-membership rights checks. GetQuery picks the
 * source rows from the request context and its parameters. When an ActivityEntityHandler follows
 * in the view filter chain, GetQuery passes the chosen activity ids to it. The nested query class
 * then maps each visible row, joining activities and memberships that were included. On writes,
 * GetResourceId and GetActivityId resolve the membership and activity, and GetActivityId may find
 * or auto-create projects, activities and activity items from a terminal-code path or a partial
 * activity tree. Each write is followed by an event-log entry, change notifications and
 * invalidation of work-pass calculations from the row's start to the next open registration.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Contracts;
using LanvoTo.Transformations;
using System.Globalization;
using System.Xml;
using LanvoTo.Component;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;



namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handles ActivityProgress resources backed by ProjectReporting entities, filtered by
    /// identifier, with entity lifecycle handled by the ManagedEntityHandler base.
    /// </summary>
    public class ActivityProgressEntityHandler : ManagedEntityHandler<ProjectReporting, ActivityProgress, IdentifierResourceFilter>
    {
        public const PRITANEX.Shared.Orm.TableLock LockType = PRITANEX.Shared.Orm.TableLock.UpdLock;

        public ActivityProgressEntityHandler()
        {
            // LoadById finds a row by its primary key. LoadByOther lets a resource without an id
            // match an existing row that has the same membership and exactly the same start time.
            // It returns null when no membership can be resolved or StartOrTime is left at
            // DateTime.MinValue, so such resources are never matched.
            Loader = new EntityLoader()
            {
                LoadById = id => QueryContext.Entities.ProjectReporting.Load(o => o.Id == id).FirstOrNull()
                ,
                LoadByOther = r => { int? rmid = GetResourceId(r); return rmid != null && r.StartOrTime != DateTime.MinValue ? QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOId == rmid & o.From == r.StartOrTime).FirstOrNull() : null; }
            };

            // A row is identified by its own Id.
            GetIdentifiers = r => r.Id;
        }
        /// <summary>
        /// Holds the row sources prepared by GetQuery. ActivityQuery and ResourceQuery come from
        /// TryGetQuery and are set only when the view filter includes those resources.
        /// PreviousActiveQuery is set only for the getpreviousinside case.
        /// </summary>
        public class ActivityProgressEntityQuery : EntityQuery
        {



            public IEnumerable<ProjectReporting> Query { get; set; }
            public IEnumerable<ProjectReporting> PreviousActiveQuery { get; set; }
            public EntityHandler<Entities.Activity, Activity, IdentifierResourceFilter>.EntityQuery ActivityQuery { get; set; }
            public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceQuery { get; set; }

            protected override IEnumerable<KeyValuePair<ProjectReporting, ActivityProgress>> GetResultsInternal()
            {
                // Only registrations that have an activity, that are still open or end on or after
                // the view start, and whose resource membership the caller may read are returned.
                // The rights check runs per row, so rows without the right are silently dropped
                // rather than failing the query. Memberships and activities come when included.
                var resources = ResourceQuery.GetIndexedDistinctResultsOrNull(r => r.Id.Value);
                // Both lookups are keyed by internal id, matching ActivityId and
                // ResourceMembershipOId on each row.
                var activities = ActivityQuery.GetIndexedDistinctResultsOrNull(a => a.Id.Value);
                foreach (var pa in Query.Where(p => p.ActivityId.HasValue).Where(o => o.To == null || o.To >= QueryContext.ViewPeriod.Start).Where(p => Authorization.TryAssertResourceMembershipRight(p.ResourceMembershipOId, RightsAttribute.Read)))

                {
                    // Nullable columns become a default value with the matching Specified flag
                    // false. TimeAmount is written as an XML duration string, for example 1h30m
                    // becomes "PT1H30M". IsManualTransactionSpecified is always true and Progress
                    // is always "-1". Without an included membership, a stub carrying only the
                    // membership id is used.
                    var progress = new ActivityProgress
                    {
                        Id = pa.Id.ToIdentifierArray(),
                        Item = activities.GetValueOrNull(pa.ActivityId),
                        ResourceMembership = resources.GetValueOrNull(pa.ResourceMembershipOId) ?? new ResourceMembership { Id = pa.ResourceMembershipOId.ToIdentifierArray() },
                        StartOrTime = pa.From,
                        End = pa.To ?? default(DateTime),
                        EndSpecified = pa.To.HasValue,
                        TimeAmount = pa.TimeAmount.HasValue ? XmlConvert.ToString(pa.TimeAmount.Value) : null,
                        UnitAmount = pa.UnitAmount ?? 0,
                        UnitAmountSpecified = pa.UnitAmount.HasValue,
                        SecondUnitAmount = pa.SecondUnitAmount ?? 0,
                        SecondUnitAmountSpecified = pa.SecondUnitAmount.HasValue,
                        IsManualTransaction = pa.IsManualTransaction,
                        IsManualTransactionSpecified = true,
                        Progress = "-1"
                    };

                        // ToIdentifierArray gives null when the row id has no mapped identifier.
                        // The raw id is then exposed under the "UnMappedId" source, formatted with
                        // the invariant culture.
                        if (progress.Id == null)
                        {
                            progress.Id = new[] { new Identifier { Source = "UnMappedId", Value = pa.Id.Value.ToString(CultureInfo.InvariantCulture) } };
                        }

                        yield return new KeyValuePair<ProjectReporting, ActivityProgress>(pa, progress);
                }
            }
        }
      
        /// <summary>
        /// Prefers the membership id carried by the resource. Otherwise it falls back to the id of
        /// the resource-membership filter in the current view filter, for example when the request
        /// is scoped under a membership. The result can still be null, and callers reject that
        /// case.
        /// </summary>
        public static int? GetResourceId(ActivityProgress progress)
        {
            var resourcememberShipId = progress.ResourceMembership != null ? progress.ResourceMembership.Id.ToInternalId() : null;
            if (!resourcememberShipId.HasValue)
            {
                return QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id;
            }

            return resourcememberShipId;
        }


        /// <summary>
        /// Loads the membership valid at the progress start time, then its organizational unit
        /// valid at that time. It follows parent links, each also taken at that time, until a unit
        /// has no parent, and returns that root. Example: unit 7 with parent 3, and 3 with no
        /// parent, gives 3. Each step is a separate database load.
        /// </summary>
        private static int? FindRootOrganizationalUnitFromResource(int? resourceMembershipId, ActivityProgress progress)
        {
            var resourcememberShip = QueryContext.Entities.ResourceMembership.Load(r => r.Oid_ResourceMembershipId == resourceMembershipId & r.ValidAt(progress.StartOrTime)).FirstOrNull();
            var ou = QueryContext.Entities.OUHistory.Load(o => o.Oid_OUId == resourcememberShip.Oid_OUId & o.ValidAt(progress.StartOrTime)).FirstOrNull();

            while (ou.Oid_parentId != null)
            {
                ou = QueryContext.Entities.OUHistory.Load(o => o.Oid_OUId == ou.Oid_parentId & o.ValidAt(progress.StartOrTime)).FirstOrNull();
            }

            return ou.Oid_OUId;
        }

        /// <summary>
        /// Resolves the activity in four ways. A terminal-code path is looked up, or auto-created
        /// when the server setting allows it. An Activity with an id yields that id. An Activity
        /// given only by terminal codes is looked up by predicate. An Activity without an id is
        /// merged into its project's tree. When none of these returns, the activity filter at
        /// position 1 of the view filter chain supplies the id, which may be null.
        /// </summary>
        public static int? GetActivityId(int? resourcememberShipId, ActivityProgress progress)
        {
            if( progress.Item is TerminalCodePath)
            {
                var path = progress.Item as TerminalCodePath;

                Entities.Activity activity;
                if(TryGetActivity(path, out activity))
                {
                    if (activity.Id != null)
                        return activity.Id;
                }
                else
                {
                    // Server settings are read only when the path does not resolve to an existing
                    // activity.
                    var settings = Resource.ServerSetting.GetQuery().GetFirstResourceOrNull<Entities.Settings, ServerSettings, ResourceFilter>();
                    if(settings.UseAutomaticProjectCreation)
                    {
                        // CurrentProject gives null when no project has the first code.
                        // UpdateCurrentProject then builds a new project from the whole path, or
                        // else appends the unmatched tail of the path to the existing tree.
                        var currentProject = UpdateCurrentProject(CurrentProject(path.TerminalCodes[0]), path);

                        // The project's organizational unit is set to the root unit of the
                        // reporting membership at the progress start time. This also replaces the
                        // unit of an existing project.
                        currentProject.OrganizationalUnit = new OrganizationalUnit { Id = FindRootOrganizationalUnitFromResource(resourcememberShipId, progress).ToIdentifierArray() };

                        // After saving, the path is looked up again. If it still does not resolve,
                        // control falls through to the view-filter fallback at the end of the
                        // method.
                        Resource.Project.CreateOrUpdate(currentProject);


                        if (TryGetActivity(path, out activity))
                        {
                            if (activity.Id != null)
                                return activity.Id;
                        }
                    }
                    else
                    {
                        throw new NotSupportedException("Automatgenerering ej aktiverat");
                    }
                }

            }
            else
            {
                // The null-conditional chain yields null for items that are not an Activity or
                // that carry no mappable id.
                var activityId = (progress.Item as Activity)?.Id?.ToInternalId();
                if (activityId != null)
                    return activityId;

                // Applies only to an Activity with no item, its own terminal code and a project
                // with a terminal code. The predicate matches on the project terminal code, or
                // also on the activity item terminal code when one is given. LoadSingleOrNull
                // gives null when nothing matches.
                if(progress.Item is Activity && ((Activity)progress.Item).ActivityItem == null && !String.IsNullOrEmpty(((Activity)progress.Item).TerminalCode) && ((Activity)progress.Item).Project != null && !String.IsNullOrEmpty(((Activity)progress.Item).Project.TerminalCode))
                {
                    PRITANEX.Shared.Orm.Predicate<Entities.Activity.Operands> predicate = null;
                    if(((Activity)progress.Item).ActivityItem == null || String.IsNullOrEmpty(((Activity)progress.Item).ActivityItem.TerminalCode))
                    {
                        predicate = a => a.Project.TerminalCode == ((Activity)progress.Item).Project.TerminalCode;
                    }
                    else
                    {
                        predicate = a => a.ActivityItem.TerminalCode == ((Activity)progress.Item).ActivityItem.TerminalCode & a.Project.TerminalCode == ((Activity)progress.Item).Project.TerminalCode;
                    }

                    var act = QueryContext.Entities.Activity.LoadSingleOrNull(predicate);

                    if (act != null && act.Id != null)
                        return act.Id;
                }

                // An Activity without an id is placed in its project's tree. Existing levels are
                // reused by activity item id, and the first missing level is created. The project
                // must carry an id that converts to an internal id.
                if(progress.Item is Activity && ((Activity)progress.Item).Id == null)
                {
                    var currentActivity = (Activity)progress.Item;

                    // A project query expanded with activity/activityItem is appended to the view
                    // filter chain. Its project id is passed through the "projectIdInternal"
                    // parameter, which is added or overwritten so repeated calls do not fail on a
                    // duplicate key.
                    var projectQuery = QueryContext.ViewFilter.Current.AddNext<Entities.Project, Project, IdentifierResourceFilter>(Resource.Project);

                    projectQuery.AddFromString("activity/activityItem");

                    if (!QueryContext.Parameters.ContainsKey("projectIdInternal"))
                        QueryContext.Parameters.Add("projectIdInternal", currentActivity.Project.Id.ToInternalId().Value.ToString());
                    else
                        QueryContext.Parameters["projectIdInternal"] = currentActivity.Project.Id.ToInternalId().Value.ToString();

                    // hitta rätt projekt, kan vara ett projekt med delprojekt, ska det skapas ett projekt med delprojekt finns där redan funktionalitet för att skapa detta genom att anropa CreateOrUpdate
                    var project = QueryContext.ViewFilter.TryGetQuery<Entities.Project, Project, IdentifierResourceFilter>(Resource.Project).GetResources().FirstOrNull();
                    

                    // Walks up the ParentActivity chain and gives each parent a single-child
                    // SubActivities array, which turns the chain into a downward path. Example: C
                    // under B under A. The first pass sets B.Sub=[C] and parent1=C, and the second
                    // sets A.Sub=[B] and parent1=B. So parent1 ends up as the level directly under
                    // the top ancestor, or as the activity itself when it has no parent.
                    var level = currentActivity;
                    var nextLevel = currentActivity;
                    var parent1 = currentActivity;
                    Activity parent2 = null;
                    Activity parent3 = null;
                    Activity parent4 = null;
                    while (nextLevel.ParentActivity != null)
                    {
                        nextLevel = nextLevel.ParentActivity;
                        nextLevel.SubActivities = new Activity[] { level };
                        parent1 = level;
                        level = nextLevel;
                    }
                    // Takes up to three further levels down the single-child path below parent1.
                    // With C under B under A, parent2 becomes C, and parent3 comes from C's own
                    // SubActivities if the caller supplied any.
                    if(parent1.SubActivities != null && parent1.SubActivities.Any())
                    {
                        parent2 = parent1.SubActivities.First();

                        if(parent2.SubActivities != null && parent2.SubActivities.Any())
                        {
                            parent3 = parent2.SubActivities.First();

                            if(parent3.SubActivities != null && parent3.SubActivities.Any())
                            {
                                parent4 = parent3.SubActivities.First();
                            }
                        }
                    }

                    var resId = -1;
                    // The project's first activity is treated as the root, and parent1 is matched
                    // among its children by activity item id. Each level that matches is descended
                    // into. When the deepest given level exists, its id is returned directly.
                    var parentActivity = project.Activities.First().SubActivities.Where(o => o.ActivityItem.Id.ToInternalId().Value == parent1.ActivityItem.Id.ToInternalId().Value).FirstOrNull();
                    Activity parent1Present = null;
                    Activity parent2Present = null;
                    Activity parent3Present = null;
                    if (parentActivity != null)
                    {
                        if (parent2 != null)
                        {
                            parent1Present = parentActivity.SubActivities.Where(o => o.ActivityItem.Id.ToInternalId().Value == parent2.ActivityItem.Id.ToInternalId().Value).FirstOrNull();
                            if(parent1Present != null)
                            {
                                if(parent3 != null)
                                {
                                    parent2Present = parent1Present.SubActivities.Where(o => o.ActivityItem.Id.ToInternalId().Value == parent3.ActivityItem.Id.ToInternalId().Value).FirstOrNull();
                                    if(parent2Present != null)
                                    {
                                        if(parent4 != null)
                                        {
                                            parent3Present = parent2Present.SubActivities.Where(o => o.ActivityItem.Id.ToInternalId().Value == parent4.ActivityItem.Id.ToInternalId().Value).FirstOrNull();
                                            if (parent3Present != null)
                                            {
                                                return parent3Present.Id.ToInternalId().Value;
                                            }
                                            else
                                            {
                                                // At the first level that is missing, the given
                                                // activity is attached to the last existing match by
                                                // id and created. resId receives the new activity's
                                                // id.
                                                parent4.ParentActivity = new Activity { Id = parent2Present.Id };
                                                resId = Resource.Activity.CreateOrUpdate(parent4);
                                            }
                                        }
                                        else
                                        {
                                            return parent2Present.Id.ToInternalId().Value;
                                        }
                                    }
                                    else
                                    {
                                        parent3.ParentActivity = new Activity { Id = parent1Present.Id };
                                        resId = Resource.Activity.CreateOrUpdate(parent3);
                                    }

                                }
                                else
                                {
                                    return parent1Present.Id.ToInternalId().Value;
                                }
                            }
                            else
                            {
                                // Example: parent1 X exists under the root but parent2 Y does not.
                                // Y is re-parented onto the stored X and created, and resId is Y's
                                // new id.
                                parent2.ParentActivity = new Activity { Id = parentActivity.Id };
                                resId = Resource.Activity.CreateOrUpdate(parent2);
                            }
                        }
                        else
                        {
                            return parentActivity.Id.ToInternalId().Value;
                        }
                    }
                    else
                    {

                        // When even parent1 is missing under the root, it is created with the
                        // ParentActivity left by the walk, which is the top ancestor object.
                        resId = Resource.Activity.CreateOrUpdate(parent1);
                    }

                    // The project is loaded again with the same expansion so that the newly
                    // created activities are present in the tree.
                    var activityQuery = QueryContext.ViewFilter.Current.AddNext<Entities.Project, Project, IdentifierResourceFilter>(Resource.Project);

                    activityQuery.AddFromString("activity/activityItem");

                    var res = QueryContext.ViewFilter.TryGetQuery<Entities.Project, Project, IdentifierResourceFilter>(Resource.Project).GetResources().FirstOrNull();

                    // Finds the created activity by resId, then searches beneath it for the
                    // requested activity by name and item level. The requested activity must
                    // therefore have an ActivityItem.
                    var topActivity = GetActivityById(resId, res.Activities.First());

                    var foundActivityId = GetActivityIdByNameAndLevel(currentActivity.Name, currentActivity.ActivityItem.Level, topActivity);

                    return foundActivityId;
                }
            }

            return (int?)QueryContext.ViewFilter.GetFilterAt<Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity, 1).Id;
        }

        /// <summary>
        /// Depth-first, pre-order search by internal id. It returns the first node whose id
        /// matches, or null when no node in the subtree matches.
        /// </summary>
        private static Activity GetActivityById(int id, Activity activity)
        {
            if (activity == null)
                return null;

            if (activity.Id.ToInternalId().Value == id)
                return activity;

            if (activity.SubActivities != null)
            {
                foreach(var subActivtiy in activity.SubActivities)
                {
                    var foundAct = GetActivityById(id, subActivtiy);

                    if (foundAct != null)
                        return foundAct;
                }
            }

            return null;

        }

        /// <summary>
        /// Depth-first search for the first activity whose item level and name both match. Nodes
        /// without an item are not matched but their children are still searched. Every visited
        /// node needs a non-null SubActivities array.
        /// </summary>
        private static int? GetActivityIdByNameAndLevel(string name, int level, Activity activity)
        {
            if (activity == null)
                return null;

            if (activity.ActivityItem != null)
            {
                if(activity.ActivityItem.Level == level && activity.Name == name)
                    return activity.Id.ToInternalId().Value;
            }
            
            foreach (var subAct in activity.SubActivities)
            {
                var resActivityId = GetActivityIdByNameAndLevel(name, level, subAct);

                if (resActivityId != null)
                    return resActivityId;
            }

            return null;
        }

        /// <summary>
        /// Returns null for an empty code or when no project has that terminal code. Otherwise it
        /// builds a Project resource whose RootActivity is the current activity tree for that code.
        /// </summary>
        private static Project CurrentProject(string terminalCode)
        {
            if (String.IsNullOrEmpty(terminalCode))
                return null;

            var projectEntity = QueryContext.Entities.Project.LoadSingleOrNull(p => p.TerminalCode == terminalCode);

            if (projectEntity == null)
                return null;

            var project = new Project
            {
                Id = projectEntity.Id.ToIdentifierArray(),
                Name = projectEntity.Name,
                Description = projectEntity.Description,
                TerminalCode = projectEntity.TerminalCode,
                RootActivity = ActivityEntityHandler.CurrentActivities(terminalCode)
            };

            return project;
        }

        private static Project UpdateCurrentProject(Project currentProject, TerminalCodePath codePath)
        {
            if(currentProject == null)
            {
                var newProject = new Project();
                newProject.Name = codePath.TerminalCodes[0];
                newProject.TerminalCode = codePath.TerminalCodes[0];
                newProject.RootActivity = TerminalCodePathAsActivityTree(codePath.TerminalCodes, newProject, null, true);
                newProject.Description = "Autogenererad";
                newProject.IsAutoGenerated = true;
                newProject.IsAutoGeneratedSpecified = true;

                return newProject;
            }
            else
            {
                if (!currentProject.TerminalCode.Equals(codePath.TerminalCodes[0]))
                    throw new ArgumentException();


                // The first code must equal the root activity's terminal code, otherwise
                // ArgumentException is thrown. Later codes are matched against the children's item
                // terminal codes until one is missing. Example: path [P, A, B, C] against tree P→A
                // stops at B, with index at 2.
                Activity currentActivity = null;
                var index = 0;
                for (; index < codePath.TerminalCodes.Length; index++)
                {
                    var terminalCode = codePath.TerminalCodes[index];
                    if(currentActivity == null)
                    {
                        currentActivity = currentProject.RootActivity;

                        if (!currentActivity.TerminalCode.Equals(terminalCode))
                            throw new ArgumentException();

                    }
                    else
                    {


                        var activity = currentActivity.SubActivities.Where(a => a.ActivityItem.TerminalCode.Equals(terminalCode)).FirstOrNull();

                        if(activity == null)
                        {
                            break;
                        }
                        else
                        {
                            currentActivity = activity;
                        }
                    }
                }

                // The codes from the first unmatched one onward form a new branch under the last
                // matched activity. In the example that is [B, C], added under A.
                var activitesLeft = new List<string>();
                for (; index < codePath.TerminalCodes.Length; index++)
                {
                    activitesLeft.Add(codePath.TerminalCodes[index]);
                }

                var subActivities = currentActivity.SubActivities.ToList();
                subActivities.Add(TerminalCodePathAsActivityTree(activitesLeft.ToArray(), currentProject, currentActivity, false));
                
                currentActivity.SubActivities = subActivities.ToArray();

                return currentProject;

            }
        }

        /// <summary>
        /// Builds a single chain of activities, one per code, and returns its first node. Each node
        /// that receives a child is changed from Container to Final, so the last node stays
        /// Container. Example: [B, C] gives B (Final) with child C (Container). Every node's
        /// ParentActivity is the passed parentActivity, and nesting is expressed only through
        /// SubActivities.
        /// </summary>
        private static Activity TerminalCodePathAsActivityTree(string[] terminalCodes, Project currentProject, Activity parentActivity, bool isNewProject)
        {
            Activity rootActivity = null;

            Activity current = null;

            foreach (var terminalCode in terminalCodes)
            {
                if(current == null)
                {
                    // Only the root of a brand-new project gets a bare ActivityItem holding just
                    // the terminal code. Every other node gets a stored item found or created by
                    // terminal code.
                    current = new Activity{
                        ActivityItem = isNewProject ? new ActivityItem { TerminalCode = terminalCode } : GetOrCreateActivityItem(terminalCode),
                        Type = ActivityType.Container,
                        TypeSpecified = true,
                        SubActivities = new Activity[0],
                        Project = currentProject,
                        ParentActivity = parentActivity == null ? null : parentActivity
                    };
                }
                else
                {
                    var currentAux = current;
                    var currentSubActivities = current.SubActivities;
                    current = new Activity {
                        ActivityItem = GetOrCreateActivityItem(terminalCode),
                        Type = ActivityType.Container,
                        TypeSpecified = true,
                        SubActivities = new Activity[0],
                        Project = currentProject,
                        ParentActivity = parentActivity == null ? null : parentActivity
                    };
                    // The Add extension returns a new array with the child appended. Because the
                    // array started empty, index 0 is the child just created.
                    currentAux.SubActivities = currentSubActivities.Add(current);

                    currentAux.Type = ActivityType.Final;
                    current = currentAux.SubActivities[0];
                }

                if(rootActivity == null)
                {
                    rootActivity = current;
                }
            }

            return rootActivity;
        }

        private static ActivityItem GetOrCreateActivityItem(string terminalCode)
        {
            var entityActivityItem = QueryContext.Entities.ActivityItem.Load().Any(o => o.TerminalCode == terminalCode) ?  QueryContext.Entities.ActivityItem.Load(o => o.TerminalCode == terminalCode).First() : null;

            if (entityActivityItem == null)
            {
                entityActivityItem = QueryContext.Entities.ActivityItem.New();

                entityActivityItem.Name = terminalCode;
                entityActivityItem.TerminalCode = terminalCode;
                entityActivityItem.StartTime = DateTime.Today;
                entityActivityItem.EndTime = null;
                entityActivityItem.Description = "Autogenererad";
                entityActivityItem.CreatedTime = DateTime.Now;
                entityActivityItem.Oid_EmpIdOperatorId = 1;
                entityActivityItem.UseLevel = false;
                entityActivityItem.ActivityLevel = 0;
                entityActivityItem.IsAutoGenerated = true;
                entityActivityItem.AccountType = Entities.ActivityAccountType.Generic;

                entityActivityItem.Save();
            }

            return ActivityItemEntityHandler.ConvertToBocif(entityActivityItem);
        }

        private static bool TryGetActivity(TerminalCodePath codePath, out Entities.Activity activity)
        {
            // loopar igenom terminalkoderna i obligatorisk ordning i terminalkodpathen
            // laddar in aktiviteten som matchar den tidigare terminalkoden och aktiviteten med aktuell terminalkod
            var parentCode = String.Empty;
            // Example path [P, W, T]. P loads the project root activity, which has no parent and
            // no item. W loads the activity whose item code is W, whose parent's project code is P
            // and whose project is P. T loads the activity whose item code is T and whose parent's
            // item code is W. Only the result for the last code decides success, and an empty path
            // returns false.
            var projectTerminalCode = String.Empty;
            Entities.Activity result = null;
            var counter = 0;

            foreach (var currentCode in codePath.TerminalCodes)
            {
                if (String.IsNullOrEmpty(parentCode))
                {
                    // parentCode är inte satt, vi är med säkerhet på projektnivån,
                    // ladda in aktiviteten med det aktuella terminalkoden och ta den aktiviteten med en parentactivity som ej finns
                    projectTerminalCode = currentCode;
                    result = QueryContext.Entities.Activity.LoadSingleOrNull(a => a.ParentActivityId.IsNull() & a.ActivityItemId.IsNull() & a.Project.TerminalCode == projectTerminalCode);
                }
                else if (counter == 1)
                {
                    // vi är på en aktivitet som inte har något tasknummer, bara ett arbetsorder
                    // ladda in aktiviteten med terminalkoden för tasknr och dess förälader vars aktivitet har terminalkoden för arb.korder
                    result = QueryContext.Entities.Activity.LoadSingleOrNull(a => a.ActivityItem.TerminalCode == currentCode & a.ParentActivity.Project.TerminalCode == parentCode & a.Project.TerminalCode == projectTerminalCode);
                }
                else
                {
                    // vi är inte på aktiviteter varken med eller utan tasknr och aktvitiet med terminalkoden för ordnr har förälder 
                    // ladda in aktiviteten med terminalkod från ordernr och förälder med terminalkod från
                    result = QueryContext.Entities.Activity.LoadSingleOrNull(a => a.ActivityItem.TerminalCode == currentCode & a.ParentActivity.ActivityItem.TerminalCode == parentCode & a.Project.TerminalCode == projectTerminalCode);
                }

                parentCode = currentCode;
                counter++;
            }

            activity = result;

            return !ReferenceEquals(activity, null);
        }

        /// <summary>
        /// True only for an item that is set and is neither an Activity nor a TerminalCodePath.
        /// </summary>
        public static bool IsCurrentlyPlannedActivity(ActivityProgress progress)
        {
            return progress.Item != null && !(progress.Item is Activity) && !(progress.Item is TerminalCodePath);
        }

        /// <summary>
        /// Groups a percentage, a unit amount, a time amount and a reporting model as optional
        /// values.
        /// </summary>
        private struct ProgressValue
        {
            public int? Percentage;
            public int? UnitAmount;
            public TimeSpan? TimeAmount;
            public ProjectReportingModel ReportingModel;
        }
        /// <summary>
        /// Produces one cache key per identifier, and none when the resource has no identifiers.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(ActivityProgress resource)
        {
            if (resource.Id != null)
            {
                foreach (var id in resource.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }
        }

        /// <summary>
        /// The order matters. The membership is resolved first and the Execute right asserted
        /// before GetActivityId, so projects or activities are never auto-created without that
        /// right. An inactive project is rejected before any row is built.
        /// </summary>
        protected override Entities.ProjectReporting CreateEntity(ActivityProgress resource)
        {
            var resourceId = GetResourceId(resource);

            if (!resourceId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityProgress>("ResourceId");
            }

            Authorization.AssertResourceMembershipRight(resourceId.Value, RightsAttribute.Execute);

            var activityId = GetActivityId(resourceId, resource);

            if (!activityId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityProgress>("ActivityId");
            }

            if (!AllowRegistration(activityId.Value))
            {
                throw new ValueMissingException("Projektet är ej aktivt");
            }

            var entity = QueryContext.Entities.ProjectReporting.New();
            entity.ResourceMembershipOId = resourceId.Value;
            entity.From = resource.StartOrTime;
            // An end time is stored only when EndSpecified is set, otherwise the row stays open.
            entity.To = resource.EndSpecified ? resource.End : default(DateTime?);
            entity.ActivityId = activityId;
            entity.IsManualTransaction = resource.IsManualTransactionSpecified ? resource.IsManualTransaction : false;

            // Rejects a manual transaction without a time amount, and any time amount of zero
            // minutes. Example: "PT0S" is rejected, while "PT15M" passes.
            if ((resource.IsManualTransaction && resource.TimeAmount == null) || (resource.TimeAmount != null && XmlConvert.ToTimeSpan(resource.TimeAmount).TotalMinutes == 0))
                throw new InvalidValueException("Transaktionen måste ha ett värde över 0");

            // A time amount is stored only for manual transactions and is ignored otherwise. Unit
            // amounts are stored only when positive, so zero or negative values leave the column
            // null.
            if (resource.IsManualTransaction && XmlConvert.ToTimeSpan(resource.TimeAmount).TotalMinutes > 0)
            {
                entity.TimeAmount = XmlConvert.ToTimeSpan(resource.TimeAmount);
            }

            if (resource.UnitAmount > 0)
            {
                entity.UnitAmount = resource.UnitAmount;
            }

            if (resource.SecondUnitAmount > 0)
            {
                entity.SecondUnitAmount = resource.SecondUnitAmount;
            }

            entity.Save();

            Resource.EventLog.LogEvent(String.Format("Projekt registering {0} skapad.", entity.From.ToString("yyyy-MM-dd HH:mm")), EventType.Create, resourceId: resourceId.Value.ToString());

            Notify.ResourceCreated(this, entity.Id.Value);
            // Also signals a change on the employee that owns the membership, so views of that
            // employee refresh.
            Notify.SubResourceUpdated<EmployeeOID, Employee, EmployeeIdentifierResourceFilter, LanvoTo.Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>(Resource.Employee, entity.ResourceMembershipO.Oid_Employment.EmpId, this);


            // Finds the next later open registration of the same membership, meaning one with no
            // time amount. Invalidation runs from this row's start to that registration's start.
            // With none, it runs to now, or only to the start itself when the start lies in the
            // future. Example: a start tomorrow at 08:00 gives the period from that time to that
            // same time.
            var futurePa = QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOId == entity.ResourceMembershipOId & o.TimeAmount == null & o.From > entity.From, new PRITANEX.Shared.Orm.Sort<ProjectReporting.Operands>(o => o.From.Ascending()), 1).FirstOrNull();
            var periodEnd = futurePa == null ? (DateTime.Now < entity.From ? entity.From : DateTime.Now) : futurePa.From;
            WorkpassCalculator.InvalidatePeriodForResourceMembership(entity.ResourceMembershipOId, new ViewPeriod(entity.From, periodEnd), InvalidWorkpassPolicy.Throw);

            return entity;
        }

        /// <summary>
        /// Unlike create, this path checks the Edit right. Values are assigned only when they
        /// differ, so IsDirty reflects real changes. The follow-up work runs only when Save reports
        /// a write.
        /// </summary>
        protected override void UpdateEntity(ActivityProgress resource, Entities.ProjectReporting entity)
        {
            var resourceId = GetResourceId(resource);

            if (!resourceId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityProgress>("ResourceId");
            }

            // Resolving a path or an activity without an id may create projects, activities and
            // items, so the Edit right is asserted before that happens.
            if (resource.Item is TerminalCodePath || (resource.Item is Activity && ((Activity)resource.Item).Id == null))
                Authorization.AssertResourceMembershipRight(entity.ResourceMembershipOId, RightsAttribute.Edit);

            var activityId = GetActivityId(resourceId, resource);

            if (!activityId.HasValue)
            {
                throw ValueMissingException.ForResource<ActivityProgress>("ActivityId");
            }

            if (resource.StartOrTime != entity.From)
                entity.From = resource.StartOrTime;

            // The end changes when its presence differs, or when both ends exist and differ.
            // Example: a stored end of 17:00 with EndSpecified false clears To.
            if (resource.EndSpecified != (entity.To != null) || (resource.EndSpecified && resource.End != entity.To))
                entity.To = resource.EndSpecified ? resource.End : default(DateTime?);

            if (activityId != entity.ActivityId)
                entity.ActivityId = activityId;

            if ((resource.IsManualTransaction && resource.TimeAmount == null) || (resource.TimeAmount != null && XmlConvert.ToTimeSpan(resource.TimeAmount).TotalMinutes == 0))
                throw new InvalidValueException("Transaktionen måste ha ett värde över 0");

            // These amounts are only ever overwritten, never cleared. A non-manual update or a
            // zero unit amount keeps the stored values.
            if (resource.IsManualTransaction && XmlConvert.ToTimeSpan(resource.TimeAmount).TotalMinutes > 0)
            {
                entity.TimeAmount = XmlConvert.ToTimeSpan(resource.TimeAmount);
            }

            if (resource.UnitAmount > 0)
            {
                entity.UnitAmount = resource.UnitAmount;
            }

            if (resource.SecondUnitAmount > 0)
            {
                entity.SecondUnitAmount = resource.SecondUnitAmount;
            }

            // Otherwise the Edit right is required only when something actually changed.
            if (entity.IsDirty())
                Authorization.AssertResourceMembershipRight(entity.ResourceMembershipOId, RightsAttribute.Edit);

            // Notification, invalidation and logging happen only when Save actually wrote
            // something.
            if (entity.Save())
            {
                Notify.ResourceCreated(this, entity.Id.Value);
                Notify.SubResourceUpdated<EmployeeOID, Employee, EmployeeIdentifierResourceFilter, LanvoTo.Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>(Resource.Employee, entity.ResourceMembershipO.Oid_Employment.EmpId, this);

                var futurePa = QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOId == entity.ResourceMembershipOId & o.TimeAmount == null & o.From > entity.From, new PRITANEX.Shared.Orm.Sort<ProjectReporting.Operands>(o => o.From.Ascending()), 1).FirstOrNull();
                var periodEnd = futurePa == null ? (DateTime.Now < entity.From ? entity.From : DateTime.Now) : futurePa.From;
                WorkpassCalculator.InvalidatePeriodForResourceMembership(entity.ResourceMembershipOId, new ViewPeriod(entity.From, periodEnd), InvalidWorkpassPolicy.Throw);

                Resource.EventLog.LogEvent(String.Format("Projekt registering {0} ändrad.", entity.From.ToString("yyyy-MM-dd HH:mm")), EventType.Modify, resourceId: entity.ResourceMembershipOId.ToString());
            }
        }
        /// <summary>
        /// Requires the Delete right. The id is captured before deletion for the delete
        /// notification. Invalidation ends at the next open registration or now, with no clamp for
        /// a start in the future.
        /// </summary>
        protected override void DeleteEntity(ActivityProgress resourceToDelete, Entities.ProjectReporting entityToDelete)
        {
            Authorization.AssertResourceMembershipRight(entityToDelete.ResourceMembershipOId, RightsAttribute.Delete);

            var id = entityToDelete.Id.Value;

            Notify.SubResourceUpdated<EmployeeOID, Employee, EmployeeIdentifierResourceFilter, LanvoTo.Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>(Resource.Employee, entityToDelete.ResourceMembershipO.Oid_Employment.EmpId, this);

            entityToDelete.Delete();

            Resource.EventLog.LogEvent(String.Format("Projekt registering {0} raderad.", entityToDelete.From.ToString("yyyy-MM-dd HH:mm")), EventType.Remove, resourceId: entityToDelete.ResourceMembershipOId.ToString());
            Notify.ResourceDeleted(this, id);

            var futurePa = QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOId == entityToDelete.ResourceMembershipOId & o.TimeAmount == null & o.From > entityToDelete.From, new PRITANEX.Shared.Orm.Sort<ProjectReporting.Operands>(o => o.From.Ascending()), 1).FirstOrNull();
            var periodEnd = futurePa == null ? DateTime.Now : futurePa.From;
            WorkpassCalculator.InvalidatePeriodForResourceMembership(entityToDelete.ResourceMembershipOId, new ViewPeriod(entityToDelete.From, periodEnd), InvalidWorkpassPolicy.Throw);
        }

        /// <summary>
        /// Picks rows from the first context that is set, in this order: progress id, activity id,
        /// membership, employment, project, the rmids parameter, getlatest, and otherwise the view
        /// period. The getlatest flag is on only when the filter parameter is exactly "true".
        /// </summary>
        public override EntityQuery GetQuery()
        {
            var getlatest = Filter.HasParameters && Filter.Parameters.ContainsKey("getlatest")
                       && Filter.Parameters["getlatest"] == "true";
            var completeconstruct = false;

            var query = new ActivityProgressEntityQuery();
            PRITANEX.Shared.Orm.Predicate<ProjectReporting.Operands> predicate = null;

            if (ResourceContext.ActivityProgressId != null)
            {
                predicate = o => o.Id == ResourceContext.ActivityProgressId.Value;
                // Branches that set predicate make it available for the activity-id projection
                // further down. The activity and project branches leave it null.
                query.Query = QueryContext.Entities.ProjectReporting.Load(o => predicate(o));
            }
            else if (ResourceContext.ActivityId != null)
            {
                query.Query = QueryContext.Entities.ProjectReporting.Load(o => o.ActivityId == ResourceContext.ActivityId.Value & o.From.InDateTimeRange(QueryContext.ViewPeriod));
            }
            else if (ResourceContext.ResourceMembershipId != null)
            {
                if (getlatest)
                {
                    // With getlatest, every row of the membership is loaded regardless of period.
                    // The latest one is chosen later when activity ids are projected.
                    predicate = o => o.ResourceMembershipOId == ResourceContext.ResourceMembershipId.Value;
                    query.Query = QueryContext.Entities.ProjectReporting.Load(o => predicate(o));
                }
                else
                {
                    predicate = o => o.ResourceMembershipOId == ResourceContext.ResourceMembershipId.Value & o.From.InDateTimeRange(QueryContext.ViewPeriod);
                    query.Query = QueryContext.Entities.ProjectReporting.Load(o => predicate(o));
                }
            }
            else if (ResourceContext.EmploymentId != null)
            {
                predicate = o => o.ResourceMembershipOOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value & o.From.InDateTimeRange(QueryContext.ViewPeriod);
                query.Query = QueryContext.Entities.ProjectReporting.Load(o => predicate(o));
            }
            else if (ResourceContext.ProjectId != null)
            {
                query.Query = QueryContext.Entities.ProjectReporting.Load(o => o.ActivityOrNull.ProjectId == ResourceContext.ProjectId.Value & o.From.InDateTimeRange(QueryContext.ViewPeriod));
            }
            else if (QueryContext.Parameters != null && QueryContext.Parameters.ContainsKey("rmids") && QueryContext.Parameters["rmids"] != null)
            {
                // rmids is a comma-separated list of integers, for example "12,15" gives 12 and
                // 15. Convert.ToInt32 throws FormatException on an empty or non-numeric part, and
                // because Select is lazy this surfaces only when the ids are enumerated.
                var rmstring = QueryContext.Parameters["rmids"].Split(',');

                var rmIds = rmstring.Select(o => Convert.ToInt32(o));

                if (getlatest)
                {
                    // With getlatest, rows are ordered by From and one row is kept per membership:
                    // Distinct keeps the last row of each key, so the latest registration stays.
                    query.Query = QueryContext.Entities.ProjectReporting
                        .Load(o => o.ResourceMembershipOId.In(rmIds))
                        .OrderBy((a, b) => a.From.CompareTo(b.From))
                        .Distinct(o => o.ResourceMembershipOId);
                }
                else
                {
                    query.Query = QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOId.In(rmIds));
                }

                // Marks that the activity ids must be taken from the chosen rows, since this
                // branch sets no predicate.
                completeconstruct = true;
            }
            else if (getlatest)
            {
                // For each membership, keeps the rows whose start equals that membership's latest
                // start. Several rows sharing the same latest start are all returned.
                query.Query = QueryContext.Entities.ProjectReporting.Load("SELECT t0.* FROM [TSProjectReporting] t0 INNER JOIN" +
                                     "(SELECT fk_resourceMembershipOID, MAX([from]) as maxDate FROM [TSProjectReporting] GROUP BY fk_resourceMembershipOID)" +
                                     " t1 ON t0.fk_resourceMembershipOID = t1.fk_resourceMembershipOID and t1.maxDate = t0.[from]");
            }
            else
            {
                // The default case keeps rows starting within the view period.
                predicate = o => o.From.InDateTimeRange(QueryContext.ViewPeriod);
                query.Query = QueryContext.Entities.ProjectReporting.Load(o => predicate(o));
            }

            // Only with a specified period start, an employment context and
            // getpreviousinside=true. In that case it loads the single latest row of the
            // employment that starts before the period.
            if (QueryContext.ViewPeriod.StartSpecified && ResourceContext.EmploymentId != null && Filter.HasParameters && Filter.Parameters.ContainsKey("getpreviousinside")
                       && Filter.Parameters["getpreviousinside"] == "true")
            {
                query.PreviousActiveQuery = QueryContext.Entities.ProjectReporting.Load(o => o.ResourceMembershipOOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value & o.From < QueryContext.ViewPeriod.Start, new PRITANEX.Shared.Orm.Sort<ProjectReporting.Operands>(s => s.From.Descending()), 1);
            }


            // The chosen activity ids are handed to the following ActivityEntityHandler so that it
            // loads only those activities.
            if (predicate != null || completeconstruct )
            {
                if(QueryContext.ViewFilter.Current.Next != null)
                {

                    if(QueryContext.ViewFilter.Current.Next.Any(o => o.EntityHandler is ActivityEntityHandler))
                    {
                        List<int> activityIds;
                        if(getlatest && ResourceContext.ResourceMembershipId != null)
                        {
                            // For getlatest with a membership, it takes the activity of the most
                            // recent row that has one. The ids are at most one.
                            activityIds = QueryContext.Entities.ProjectReporting.Load<int>(v => v.ActivityId, o => predicate(o) & o.ActivityId != null, o => o.From.Descending(), 1, null, d => (int)d[0]).ToList();
                        }
                        else if (completeconstruct)
                        {
                            // rmids takes the activities of the rows already chosen. Rows
                            // without an activity are skipped.
                            activityIds = query.Query.Where(o => o.ActivityId.HasValue).Select(o => Convert.ToInt32(o.ActivityId.Value)).ToList();
                        }
                        else
                        {
                            // Otherwise it takes the distinct activity ids of all matching rows
                            // that have an activity, grouped by ActivityId.
                            activityIds = QueryContext.Entities.ProjectReporting.Load<int>(v => v.ActivityId, o => predicate(o) & o.ActivityId != null, null, null, g => g.ActivityId, d => (int)d[0]).ToList();
                        }

                        // Each id is appended after a comma, so ids 4 and 9 give
                        // "activityIds=,4,9". hasIds is "true" or "false" depending on whether any
                        // id was found.
                        var limitActivitiesOnIds = "limitActivitiesOnIds=true";
                        var hasParents = "hasParents=true";
                        var activitiesIdsString = "activityIds=";
                        var hasIds = "hasIds=";
                        if (activityIds.Any())
                        {
                            for (var i = 0; i < activityIds.Count; i++)
                            {
                                activitiesIdsString = activitiesIdsString + "," + activityIds[i];
                            }

                            hasIds = hasIds + "true";
                        }
                        else
                        {
                            hasIds = hasIds + "false";
                        }

                        

                        // Only the first ActivityEntityHandler in the next step receives these
                        // parameters.
                        QueryContext.ViewFilter.Current.Next.Where(o => o.EntityHandler is ActivityEntityHandler).First().EntityHandler.Filter.AddParameters(limitActivitiesOnIds, activitiesIdsString, hasIds, hasParents);
                    }
                }
            }

            // Either query stays null when the view filter does not include that resource.
            // GetResultsInternal then falls back to the stub membership and to no item.
            query.ActivityQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity);
            query.ResourceQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);

            return query;
        }

        /// <summary>
        /// Registration is allowed only when the activity belongs to a project whose status is
        /// Active. An activity without a project is refused.
        /// </summary>
        private bool AllowRegistration(int activityId)
        {
            var activity = QueryContext.Entities.Activity.LoadById(activityId);
            var project = activity.Project;

            return project != null && project.Status == Entities.ProjectStatus.Active;
        }

        
    }
}
