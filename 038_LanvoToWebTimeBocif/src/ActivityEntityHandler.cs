/*
 * Maps activity entities to and from their web resources. Create and update first call
 * LoadStandardAccounts, which caches the id of the reserved account group and the id of the
 * Project account type; HasAccount and CreateAccount then make sure an account named after the
 * activity exists. Delete removes child activities first, refuses activities that have ledger
 * rows, and may remove the matching project account. GetQuery chooses a filter from the parent
 * activity in the view filter, the project id or request parameters, then gathers related
 * subqueries. It returns an ActivityEntityQuery whose GetResultsInternal indexes the subquery
 * results and converts each activity, either as a flat list or as a tree. Static helpers walk
 * parent chains and build a whole project's activity tree.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using LanvoTo.Payroll;
using LanvoTo.Rule.Helpers;
using LanvoTo.Import;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Hierarchical handler for activities, filtered by identifier. It holds per-instance cached
    /// account ids that LoadStandardAccounts fills once and CreateAccount reads.
    /// </summary>
    public class ActivityEntityHandler : HierarchicalEntityHandler<Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>
    {
        /// <summary>
        /// One name is used to look up or create the account domain and also to find the account
        /// group whose id becomes the group of created accounts.
        /// </summary>
        private const string ReservedProjectAccountDomain = "ReservedAccountDomain - WebtimeTimeProjectAccounts";

        /// <summary>
        /// Id of the account group named by the constant. Every account made by CreateAccount gets
        /// this as its AccountGroupId; it is valid only after LoadStandardAccounts.
        /// </summary>
        private int _reservedProjectAccountDomainId;
        /// <summary>
        /// Numeric id of the Project standard account type. CreateAccount writes it as the
        /// account's default type.
        /// </summary>
        private int _projectStandardTypeId;
        /// <summary>
        /// Becomes true only after both ids above are loaded, so later LoadStandardAccounts calls
        /// on this instance skip the lookups.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Sets up loading by id and identifier extraction for the base handler.
        /// </summary>
        public ActivityEntityHandler()
        {
            // LoadById loads one activity together with its project, so code that reads
            // entity.Project, such as the right check in UpdateEntity, has it at hand; FirstOrNull
            // yields null when no row matches.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.Activity.Load(o => o.Id == id, i => i.ProjectOrNull).FirstOrNull()
            };
            // A resource's identifiers are its Id array as given.
            GetIdentifiers = o => o.Id;
        }

        /// <summary>
        /// Lazily resolves the two ids used when creating accounts. If no account domain has the
        /// reserved name, one is created that allows several account assignments from the domain to
        /// an activity. The group id is then read from AccountGroup by that same name, not from the
        /// domain loaded here.
        /// </summary>
        private void LoadStandardAccounts()
        {
            if (_isInitialized)
            {
                return;
            }
            // Looks up the domain by its exact name; null means it is not there yet.
            var reservedProjectAccountDomain = QueryContext.Entities.AccountDomain.Load(o => o.Name == ReservedProjectAccountDomain).FirstOrNull();
            if (reservedProjectAccountDomain == null)
            {
                // skapa kontodomän för timeprojekt + reservera
                Resource.AccountDomain.Create(new LanvoTo.WebTime.Bocif.AccountDomain
                {
                    Name = ReservedProjectAccountDomain, AllowMultipleAccountAssignmentsToActivityFromDomain = true, AllowMultipleAccountAssignmentsToActivityFromDomainSpecified = true
                });
            }
            // The id is read from the AccountGroup entity set by the same reserved name and cast
            // from its nullable form.
            _reservedProjectAccountDomainId = (int)QueryContext.Entities.AccountGroup.Load(o => o.Name == ReservedProjectAccountDomain).FirstOrNull().Id;

            {
                // The Project account type's numeric id comes from the standard account type enum
                // cache.
                var registry = EnumCache.Get<StandardAccountTypeEnumHandler>(true);
                this._projectStandardTypeId = registry.GetId(StandardAccountType.Project);
                // The flag is set last, so an exception in any lookup above leaves the handler
                // uninitialized and the next call tries again.
                this._isInitialized = true;
            }
        }

        /// <summary>
        /// Yields one cache key per identifier in the resource's Id array, for example two
        /// identifiers give two "Id" keys; a null Id array yields none.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(LanvoTo.WebTime.Bocif.Activity resource)
        {
            if (resource.Id != null)
            {
                foreach (var i in resource.Id)
                {
                    yield return CacheKey("Id", i);
                }
            }
        }

        /// <summary>
        /// Creates an activity in this order: load the account ids, resolve the project, check
        /// rights, ensure an account, build and save the entity, invalidate create operations,
        /// notify, point the filter at the new id, create sub-activities, and log the timings. The
        /// resolved project id decides which right is checked.
        /// </summary>
        protected override Entities.Activity CreateEntity(LanvoTo.WebTime.Bocif.Activity resource)
        {
            // Collects the elapsed time of the two timed steps below, keyed by step name, for the
            // timing log at the end.
            var timerData = new Dictionary<string, object>();

            // Must run before CreateAccount, which reads the cached group and type ids.
            this.LoadStandardAccounts();

            const string projectIdKey = "projectId";

            int projectId;
            // A project id from the resource context wins over the resource's own Project, so the
            // body's project is used only when the request carries no project context.
            if (ResourceContext.ProjectId.HasValue)
            {
                projectId = ResourceContext.ProjectId.Value;
            }
            else if (resource.Project != null)
            {
                // Falls back to the resource's project, converted to an internal id.
                projectId = resource.Project.Id.ToInternalId().Value;
            }
            else
            {
                // Neither a context project nor a resource project means the activity cannot be
                // placed, so a value-missing error naming "Project" is raised.
                throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.Activity>("Project");
            }

            // Reads only the project's OUOId column, limited to one row. A null result, whether
            // from no organizational unit or no project row, sends the check to the global right
            // below.
            var ouId = QueryContext.Entities.Project.LoadDirect(v => v.OUOId, o => o.Id == projectId, null, 1, factory: d => (int?)d[0]).FirstOrNull();
            if (ouId.HasValue)
            {
                // With an organizational unit, the ManageActivity right is checked on that unit
                // only.
                Authorization.AssertOrganizationalUnitRight(ouId.Value, RightsAttribute.ManageActivity);
            }
            else
            {
                Authorization.AssertGlobalRight(RightsAttribute.ManageActivity);
            }

            // The account check goes by activity name alone. If no account has that name, one is
            // created, and a false result from its Save aborts the create with an exception.
            if (!this.HasAccount(resource))
            {
                if (!this.CreateAccount(resource))
                {
                    throw new Exception("Kunde inte skapa ett konto till aktivitet " + resource.Name);
                }
            }

            var entity = QueryContext.Entities.Activity.New();

            // The parent comes first from the view filter one level up. The resource's
            // ParentActivity is used only when the filter gives none.
            int? parentActivityId = GetParentActivityId();
            if (parentActivityId == null && resource.ParentActivity != null)
            {
                parentActivityId = resource.ParentActivity.Id.ToInternalId().Value;
            }

            entity.ProjectId = projectId;
            // A missing ActivityItem leaves the item id null.
            entity.ActivityItemId = resource.ActivityItem == null ? null : resource.ActivityItem.Id.ToInternalId();
            // On create the type comes only from whether sub-activities were sent: any give
            // GroupLevel, none give LeafLevel. The resource's Type field is not read here, unlike
            // in UpdateEntity.
            entity.ActivityType = (resource.SubActivities != null && resource.SubActivities.Any()) ? Entities.ActivityType.GroupLevel : Entities.ActivityType.LeafLevel;
            entity.ParentActivityId = parentActivityId;
            // Each optional field applies only when its Specified flag is set; otherwise a default
            // is used.
            entity.ActivityCode = resource.CodeSpecified ? resource.Code.ToString() : null;
            // The default status is Active.
            entity.Status = resource.StatusSpecified ? resource.Status.ToEntityType() : Entities.ActivityStatus.Active;
            // The default scheduling is LinearSchedule.
            entity.ScheduleModel = resource.SchedulingSpecified ? resource.Scheduling.ToEntityType() : Entities.ActivitySchedulingModel.LinearSchedule;
            entity.StartTime = resource.StartSpecified ? (DateTime?)resource.Start : null;
            // Length is parsed as an XML duration, for example "PT1H30M" gives 1 hour 30 minutes;
            // a null or empty value gives zero.
            entity.Length = !string.IsNullOrEmpty(resource.Length) ? XmlConvert.ToTimeSpan(resource.Length) : TimeSpan.Zero;
            // Priority defaults to 500 when not specified.
            entity.Priority = resource.PrioritySpecified ? resource.Priority : 500;
            // The completion condition defaults to Progress100.
            entity.CompletionCondition = resource.CompletionConditionSpecified ? resource.CompletionCondition.ToEntityType() : Entities.ActivityCompletionCondition.Progress100;
            entity.ScheduleOptions = 0;
            // Position comes from the collection position and falls back to 0 when there is none.
            entity.Position = CollectionPosition ?? 0;

            // Saved before the steps below because they need entity.Id to have a value.
            entity.Save();

            {
                // Environment.TickCount gives the start in milliseconds. The finally block records
                // the timing entry even when the call throws.
                int isoStart = Environment.TickCount;
                try
                {
                    InvalidateResourceCreateOperations();
                }
                finally
                {
                    timerData.Add("InvalidateResourceCreateOperations", CalculateTicks(isoStart));
                }
            }

            // Subscribers learn of the new activity by its saved id.
            Notify.ResourceCreated<Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>(this, entity.Id.Value);
            //set the new object's id as filter
            Filter.Id.Set(entity.Id.Value);

            // if the created resource was a complex object (own url) the subresources were not created, do that now
            {
                // Times the creation of sub-activities the same way, after Filter.Id already holds
                // the new activity's id.
                int isoStart = Environment.TickCount;
                try
                {
                    // Sub-activities from the request body are passed to the activity collection
                    // with this handler's update context.
                    Resource.Activity.CreateSubCollection(resource.SubActivities, this.UpdateContext);
                }
                finally
                {
                    timerData.Add("SubResourceCreateOperations", CalculateTicks(isoStart));
                }
            }

            // Timings are logged only when a loggable exists for the current resource; otherwise
            // timerData is discarded.
            Loggable timingLog = Loggable.ForCurrentResource(this);
            if (timingLog != null)
            {
                timingLog.AddTimerData(timerData);
                timingLog.Log();
            }

            return entity;
        }

        /// <summary>
        /// True when any account, of any group or type, has exactly the activity's name.
        /// </summary>
        private bool HasAccount(LanvoTo.WebTime.Bocif.Activity activity)
        {
            LanvoTo.Entities.Account newAccount = QueryContext.Entities.Account.Load(o => o.Name == activity.Name).FirstOrNull();

            if (newAccount == null) return false;
            return true;
        }

        /// <summary>
        /// Builds a project account named after the activity, in the reserved group, with the
        /// Project default type. It is not locked by attest, has no properties and is not
        /// privileged. It returns whatever Save reports, and it relies on LoadStandardAccounts
        /// having run.
        /// </summary>
        private bool CreateAccount(LanvoTo.WebTime.Bocif.Activity activity)
        {
            var accountObj = QueryContext.Entities.Account.New();
            accountObj.AccountGroupId = this._reservedProjectAccountDomainId;
            accountObj.Name = activity.Name;
            accountObj.DefaultAccountTypeId = this._projectStandardTypeId;
            accountObj.LockedByAttest = false;
            // Without an activity item the unit is None; otherwise it comes from the item's
            // account type.
            accountObj.Unit = activity.ActivityItem != null ? this.GetAccountUnit(activity.ActivityItem.AccountType) : Entities.AccountUnit.None;
            accountObj.Properties = Entities.AccountPropterties.None;
            accountObj.IsPrivileged = false;
            return accountObj.Save();
        }

        /// <summary>
        /// Maps the item's account type to an account unit. Only Unit maps to Unit; None, Time and
        /// any other value give None.
        /// </summary>
        private Entities.AccountUnit GetAccountUnit(ActivityAccountType type)
        {
            switch (type)
            {
                case ActivityAccountType.None:
                    return Entities.AccountUnit.None;
                case ActivityAccountType.Time:
                    return Entities.AccountUnit.None;
                case ActivityAccountType.Unit:
                    return Entities.AccountUnit.Unit;
                default:
                    return Entities.AccountUnit.None;
            }
        }

        /// <summary>
        /// Updates an activity. Each field is assigned only when it differs, so IsDirty reflects
        /// real changes, and an update that changes nothing skips both the right check and the
        /// save. Sub-activities are updated in every case except deletion.
        /// </summary>
        protected override void UpdateEntity(LanvoTo.WebTime.Bocif.Activity resource, Entities.Activity entity)
        {
            this.LoadStandardAccounts();

            // The filter is set before any branch, so both the delete path and the sub-collection
            // update run with this activity's id.
            Filter.Id.Set(entity.Id.Value);

            // Deletion needs both flags: DeleteMe must be specified and true.
            if (resource.DeleteMeSpecified && resource.DeleteMe)
            {
                DeleteEntity(resource, entity);
                return;
            }

            // The same account check as on create. Renaming an activity therefore creates a new
            // account under the new name.
            if (!this.HasAccount(resource))
            {
                if (!this.CreateAccount(resource))
                {
                    throw new Exception("Kunde inte skapa ett konto till aktivitet " + resource.Name);
                }
            }

            // Position is reconciled only when nested under a project and a collection position is
            // known.
            if (ResourceContext.ProjectId != null && CollectionPosition != null)
            {
                if (entity.Position != CollectionPosition.Value)
                {
                    entity.Position = CollectionPosition.Value;
                }
            }

            // Unlike create, an explicit Type in the resource wins here; see GetActivityType.
            Entities.ActivityType activityType = this.GetActivityType(resource);
            if (entity.ActivityType != activityType)
            {
                entity.ActivityType = activityType;
            }

            // The parent is taken from the view filter only in a project context. A null from
            // GetParentActivityId clears the parent.
            if (ResourceContext.ProjectId != null)
            {
                if (entity.ParentActivityId != GetParentActivityId())
                {
                    entity.ParentActivityId = GetParentActivityId();
                }
            }
            // Codes are compared as strings, so Code 3 against ActivityCode "3" leaves the entity
            // unchanged.
            if (resource.CodeSpecified && resource.Code.ToString() != entity.ActivityCode)
            {
                entity.ActivityCode = resource.Code.ToString();
            }
            // Status is compared in resource form and converted back only when it differs.
            if (resource.StatusSpecified && resource.Status != entity.Status.ToResourceType())
            {
                entity.Status = resource.Status.ToEntityType();
            }
            // Priority is replaced only when it is specified and different.
            if (resource.PrioritySpecified && resource.Priority != entity.Priority)
            {
                entity.Priority = resource.Priority;
            }
            // The completion condition is compared in resource form and converted back only when
            // it differs.
            if (resource.CompletionConditionSpecified && resource.CompletionCondition != entity.CompletionCondition.ToResourceType())
            {
                entity.CompletionCondition = resource.CompletionCondition.ToEntityType();
            }

            // Only a real change triggers the right check, the save and the update notification.
            if (entity.IsDirty())
            {
                // Uses the project that the loader included. The right is checked on the project's
                // organizational unit before the save.
                Authorization.AssertOrganizationalUnitRight(entity.Project.OUOId, RightsAttribute.ManageActivity);
                entity.Save();
                Notify.ResourceUpdated<Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>(this, entity.Id.Value);
            }

            // if the created resource was a complex object (own url) the subresources were not created, do that now
            Resource.Activity.UpdateSubCollection(resource.SubActivities, this.UpdateContext);
        }

        /// <summary>
        /// Deletes an activity. Child activities in the filtered collection go first; then the
        /// activity is refused if any ledger row references it. Its project account, if found by
        /// name, is removed when nothing else uses it. Finally the entity is deleted and the
        /// deletion notified.
        /// </summary>
        protected override void DeleteEntity(LanvoTo.WebTime.Bocif.Activity resourceToDelete, Entities.Activity entityToDelete)
        {
            // Points the filter at this activity so DeleteCollection works on its children.
            Filter.Id.Set(entityToDelete.Id.Value);

            // Children are deleted before the usage check below, so an exception there comes after
            // they were processed.
            Resource.Activity.DeleteCollection();

            //Om aktiviteten används i något sammanhang
            var ledger = QueryContext.Entities.AccountLedger.Load(o => o.ActivityId == entityToDelete.Id.Value);

            // Any ledger row for the activity aborts the delete with an ArgumentException.
            if (ledger != null && ledger.Any())
            {
                throw new ArgumentException("Det går ej att ta bort en aktivitet som används");
            }

            // The Project type id is read directly from the enum cache here rather than from the
            // cached field, so the delete does not depend on LoadStandardAccounts.
            int projectAccountId = EnumCache.Get<StandardAccountTypeEnumHandler>(false).GetId(StandardAccountType.Project);
            // The account matches by the Project default type and the activity's name.
            LanvoTo.Entities.Account account = QueryContext.Entities.Account.Load(o => o.DefaultAccountTypeId == projectAccountId
                                                                      & o.Name == resourceToDelete.Name).FirstOrNull();
            if (account != null)
            {
                //raderar konto

                var activitys = QueryContext.Entities.Activity.Load(o => o.ActivityItemOrNull.Name == account.Name).ToList();

                // The account is kept when any activity's activity item has the account's name.
                if ((activitys == null) || !activitys.Any())
                {
                    // It is also kept when any ledger row is booked on it.
                    List<AccountLedger> accountLedgerRow = QueryContext.Entities.AccountLedger.Load(o => o.AccountId == account.Id.Value).ToList();

                    if ((accountLedgerRow == null) || !accountLedgerRow.Any())
                    {
                        // The account's periods are deleted before the account itself, and the
                        // removal is written to the event log.
                        QueryContext.Entities.AccountPeriod.Delete(o => o.AccountId == account.Id.Value);
                        account.Delete();
                        Resource.EventLog.LogEvent($"Konto {account.Name} raderat.", EventType.DeleteResource); 
                    }
                }
            }

            // The activity row goes last, after its children and its account.
            entityToDelete.Delete();

            // The deletion is notified with the id that the filter holds from the start of this
            // method.
            Notify.ResourceDeleted<Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>(this, this.Filter.Id.Value);
        }

        /// <summary>
        /// A specified Type wins. Otherwise the type is derived as on create: GroupLevel when
        /// sub-activities are present, else LeafLevel.
        /// </summary>
        private Entities.ActivityType GetActivityType(LanvoTo.WebTime.Bocif.Activity resource)
        {
            if (!resource.TypeSpecified)
            {
                return resource.SubActivities != null && resource.SubActivities.Any() ? Entities.ActivityType.GroupLevel : Entities.ActivityType.LeafLevel;
            }
            return resource.Type.ToEntityType();
        }

        /// <summary>
        /// Reads the activity filter one level up in the view filter, which holds the parent's id
        /// when activities are addressed under another activity, and null otherwise.
        /// </summary>
        private int? GetParentActivityId()
        {
            return QueryContext.ViewFilter.GetFilterAt<Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>(Resource.Activity, 1).Id;
        }

        /// <summary>
        /// Builds the activity query. The base set is chosen in this order: an id list when
        /// limitActivitiesOnIds is "true", otherwise the parent activity, then the project, then
        /// all activities. Subqueries for items, assignments, calc engines, progress, project and
        /// transactions are attached for the converter in GetResultsInternal.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            var q = new ActivityEntityQuery
            {
                IsStatisticsQuery = false
            };

            // Parent, project and activity item are loaded with each activity; the converters read
            // e.Project and e.ParentActivity.
            var include = new Include<Entities.Activity.Operands>(i => i.ParentActivityOrNull & i.ProjectOrNull & i.ActivityItemOrNull);

            var parentActivityId = GetParentActivityId();
            var projectId = ResourceContext.ProjectId;

            // Without a context project, the request parameter projectIdInternal is used.
            // Convert.ToInt32 parses it, and a value of 0 is treated as no project.
            if (!projectId.HasValue && QueryContext.Parameters != null)
            {
                if (QueryContext.Parameters.ContainsKey("projectIdInternal"))
                {
                    var pid = Convert.ToInt32(QueryContext.Parameters["projectIdInternal"]);
                    if (pid != 0)
                    {
                        projectId = pid;
                    }
                }
            }

            // special case for statistics query, we want to load everything with one big query
            if (QueryContext.Parameters != null
                    && QueryContext.Parameters.ContainsKey("isStatisticsQuery")
                    && QueryContext.Parameters["isStatisticsQuery"] == "true")
            {
                // Switches GetResultsInternal to the statistics converter, which adds amounts and
                // employee transactions.
                q.IsStatisticsQuery = true;
                if (QueryContext.Parameters.ContainsKey("sortOnOuIds"))
                {
                    if (QueryContext.Parameters["sortOnOuIds"] != null)
                    {
                        // Parses a comma list such as "3,7" into [3, 7]. Unlike activityIds below,
                        // empty entries are not dropped before conversion.
                        q.OuIds = QueryContext.Parameters["sortOnOuIds"].Split(',').Select(Convert.ToInt32).ToList();
                    }
                }
            }

            //aktiviteter ska filtreras fram på aktivtetens id och aktivitetens överordnade aktivitet
            if (Filter.HasParameters && Filter.Parameters.ContainsKey("limitActivitiesOnIds") && (Filter.Parameters["limitActivitiesOnIds"] == "true"))
            {
                // These start null, so each ?? below builds its predicate on first use.
                PRITANEX.Shared.Orm.Predicate<Entities.Activity.Operands> parentPredicate = null;
                PRITANEX.Shared.Orm.Predicate<Entities.Activity.Operands> projectPredicate = null;
                PRITANEX.Shared.Orm.Predicate<Entities.Activity.Operands> projectAndParentPredicate = null;

                // Select activities based on ids and include ancestor nodes/activities if specified
                var ids = new List<int>();
                // The id list is used only when hasIds is "true"; any other value returns
                // EmptyQuery.
                if (Filter.Parameters["hasIds"] == "true")
                {
                    // Empty entries are dropped before parsing, so "4,,9" gives [4, 9].
                    var idsInternal = Filter.Parameters["activityIds"].Split(',').Where(o => !String.IsNullOrEmpty(o)).Select(Convert.ToInt32).ToList();
                    ids.AddRange(idsInternal);

                    // Only the key's presence counts. Each id's full ancestor chain is added, and
                    // Distinct removes repeats: ids 12 and 13, both under 5 under root 1, give
                    // [12,13,12,5,1,13,5,1], which becomes [12,13,5,1].
                    if (Filter.Parameters.ContainsKey("hasParents"))
                    {
                        foreach (var activityId in idsInternal)
                        {
                            ids.AddRange(GetParentActivityIds(activityId));
                        }
                        ids = ids.Distinct().ToList();
                    }


                    // A parent activity in the filter narrows the id list to its direct children;
                    // otherwise the project narrows it; otherwise the list alone decides.
                    if (parentActivityId.HasValue)
                    {
                        q.Query = QueryContext.Entities.Activity.Load(parentPredicate ?? (parentPredicate = o => o.ParentActivityId == parentActivityId & o.Id.In(ids)), include);
                        // Subtree results are returned as a flat list, not as a tree.
                        q.IsSubtreeQuery = true;
                    }
                    else if (projectId.HasValue)
                    {
                        q.Query = QueryContext.Entities.Activity.Load(projectPredicate ?? (projectPredicate = o => o.ProjectId == projectId & o.Id.In(ids)), include);
                    }
                    else
                    {
                        q.Query = QueryContext.Entities.Activity.Load(projectAndParentPredicate ?? (projectAndParentPredicate = o => o.Id.In(ids)), include);
                    }
                }
                else
                {
                    // Don't select anything if there are no selected activities
                    return EmptyQuery;
                }

            }
            else if (parentActivityId.HasValue)
            {
                // Nested under an activity, only its direct children are loaded, and they are
                // returned flat.
                q.Query = QueryContext.Entities.Activity.Load(o => o.ParentActivityId == parentActivityId, include);
                q.IsSubtreeQuery = true;
            }
            else if (projectId.HasValue)
            {
                // Under a project, all of that project's activities are loaded and later assembled
                // into a tree.
                q.Query = QueryContext.Entities.Activity.Load(o => o.ProjectId == projectId, include);
            }
            else
            {
                // A null predicate loads every activity.
                q.Query = QueryContext.Entities.Activity.Load(null, include);
            }

            // Adds the activity item resource as a next view-filter level only when no such level
            // exists yet, so repeated calls do not add it twice.
            if (QueryContext.ViewFilter.Current.Next == null || !QueryContext.ViewFilter.Current.Next.Any(o => o.EntityHandler is ActivityItemEntityHandler))
            {
                QueryContext.ViewFilter.Current.AddNext(Resource.ActivityItem);
            }
            // Each related query is taken from the view filter. GetResultsInternal indexes the
            // results by id or by activity id.
            q.ActivityItemQuery = QueryContext.ViewFilter.TryGetQuery<Entities.ActivityItem, LanvoTo.WebTime.Bocif.ActivityItem, IdentifierResourceFilter>(Resource.ActivityItem);
            q.ActivityAccountAssignmentQuery = QueryContext.ViewFilter.TryGetQuery<Entities.ActivityAccountAssignment, LanvoTo.WebTime.Bocif.ActivityAccountAssignment, ResourceFilter>(Resource.ActivityAccountAssignment);
            q.CalcEngineQuery = QueryContext.ViewFilter.TryGetQuery<Entities.CalcEngineInstance, LanvoTo.WebTime.Bocif.CalcEngine, NameIdResourceFilter>(Resource.CalcEngine);
            q.ActivityProgressQuery = QueryContext.ViewFilter.TryGetQuery<Entities.ProjectReporting, LanvoTo.WebTime.Bocif.ActivityProgress, IdentifierResourceFilter>(Resource.ActivityProgress);

            q.ProjectQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Project, LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>(Resource.Project);
            q.AccountTransactionsQuery = QueryContext.ViewFilter.TryGetQuery<Entities.AccountLedger, LanvoTo.WebTime.Bocif.AccountTransaction, ResourceFilter>(Resource.AccountTransaction);

            return q;
        }

        /// <summary>
        /// Returns null when there are no transactions. Otherwise it sums AmountTS over time
        /// transactions only and ignores unit transactions, then formats the total as an XML
        /// duration: 1 hour plus 30 minutes gives "PT1H30M".
        /// </summary>
        private static string GetAmount(IEnumerable<LanvoTo.WebTime.Bocif.AccountTransaction> accountTransactions)
        {
            if (accountTransactions == null || !accountTransactions.Any())
            {
                return null;
            }

            var totalDuration = accountTransactions.Where(o => o is LanvoTo.WebTime.Bocif.TimeAccountTransaction).Select(o => o.AmountTS()).Sum();

            return XmlConvert.ToString(totalDuration);
        }

        /// <summary>
        /// Groups transactions by employee. Memberships come from account transactions and from
        /// registrations, filtered by organizational unit when ouIds is non-empty. For each
        /// membership that has an employee, copied time transactions and unit transactions built
        /// from registrations are combined into one EmployeeAccountTransaction.
        /// </summary>
        private static LanvoTo.WebTime.Bocif.EmployeeAccountTransaction[] GetEmployeeTransactions(
                IList<LanvoTo.WebTime.Bocif.AccountTransaction> accountTransactions,
                IEnumerable<LanvoTo.WebTime.Bocif.ActivityProgress> registrations, IList<int> ouIds)
        {
            // When both inputs are null or empty, the result is an empty array.
            if ((accountTransactions == null || !accountTransactions.Any())
                && (registrations == null || !registrations.Any())
                )
            {
                return new LanvoTo.WebTime.Bocif.EmployeeAccountTransaction[0];
            }

            // A null OU list becomes an empty one, which means no unit filtering below.
            if (ouIds == null)
            {
                ouIds = new List<int>();
            }

            var empTrans = new List<LanvoTo.WebTime.Bocif.EmployeeAccountTransaction>();

            List<LanvoTo.WebTime.Bocif.ResourceMembership> resources;

            if (ouIds.Any())
            {
                // Keeps memberships whose unit's internal id is in ouIds, de-duplicated by
                // membership Id.
                resources = !accountTransactions.AnyAndNotNull() ? new List<LanvoTo.WebTime.Bocif.ResourceMembership>()
                        : accountTransactions.Where(o => o.ResourceMembership != null
                                                                && ouIds.Contains(o.ResourceMembership.OrganizationalUnit.Id.ToInternalId().Value))
                                .Select(o => o.ResourceMembership)
                          .DistinctOrNull(o => o.Id).ToList();
            }
            else
            {
                // Without an OU list, every non-null membership is kept, de-duplicated by Id.
                resources = accountTransactions.AnyAndNotNull()
                            ? accountTransactions.Where(o => o.ResourceMembership != null).Select(o => o.ResourceMembership).DistinctOrNull(o => o.Id).ToList()
                            : new List<LanvoTo.WebTime.Bocif.ResourceMembership>();
            }

            if (registrations != null && registrations.Any())
            {

                foreach (var reg in registrations)
                {
                    if (ouIds.Any())
                    {
                        // Registrations whose membership unit is not in a non-empty ouIds are
                        // skipped.
                        if (!ouIds.Contains(reg.ResourceMembership.OrganizationalUnit.Id.ToInternalId().Value))
                        {
                            continue;
                        }
                    }
                    
                    // A registration's membership is added only when no membership with the same
                    // internal id is present, so someone who has both transactions and
                    // registrations appears once.
                    if (!resources.Any(o => o.Id.ToInternalId().Value == reg.ResourceMembership.Id.ToInternalId().Value))
                    {
                        resources.Add(reg.ResourceMembership);
                    }
                }
            }

            // Memberships without an employment or employee produce no entry.
            foreach (var resource in resources)
            {
                if (resource.Employment != null && resource.Employment.Employee != null)
                {
                    var transactions = new List<LanvoTo.WebTime.Bocif.AccountTransaction>();

                    if ((accountTransactions != null) && accountTransactions.Any())
                    {
                        // Transactions are matched to the membership by reference, and each is
                        // copied into a new TimeAccountTransaction with its amount, period, time
                        // and manual flag.
                        transactions = accountTransactions.Where(o => o.ResourceMembership == resource).Select(o => (LanvoTo.WebTime.Bocif.AccountTransaction)new LanvoTo.WebTime.Bocif.TimeAccountTransaction
                        {
                            Amount = ((LanvoTo.WebTime.Bocif.TimeAccountTransaction) o).Amount,
                            Period = ((LanvoTo.WebTime.Bocif.TimeAccountTransaction) o).Period,
                            TransactionTime = o.TransactionTime,
                            IsManual = o.IsManual,
                            IsManualSpecified = o.IsManualSpecified
                        }).ToList();
                    }

                    if ((registrations != null) && registrations.Any())
                    {
                        // A registration becomes a unit transaction when either amount is positive
                        // and its membership has the same internal id. For example, UnitAmount 0
                        // and SecondUnitAmount 2 is included.
                        var unitTransactions = registrations.Where(o => (o.UnitAmount > 0 || o.SecondUnitAmount > 0) && o.ResourceMembership.Id.ToInternalId().Value == resource.Id.ToInternalId().Value)
                            .Select(o => new LanvoTo.WebTime.Bocif.UnitAccountTransaction
                        {
                            Amount = o.UnitAmount,
                            SecondAmount = o.SecondUnitAmount,
                            TransactionTime = o.StartOrTime
                        }).ToList().ToArray();

                        transactions.AddRange(unitTransactions.Select(o => (LanvoTo.WebTime.Bocif.AccountTransaction)o));
                    }

                    // One entry per membership that has an employee, even when it ends up with no
                    // transactions.
                    var et = new LanvoTo.WebTime.Bocif.EmployeeAccountTransaction
                    {
                        Employee = resource.Employment.Employee,
                        AccountTransactions = transactions.ToList().ToArray()
                    };

                    empTrans.Add(et);
                }
            }

            // When no membership had an employee, an empty array is returned rather than an empty
            // list.
            if (!empTrans.Any())
            {
                return new LanvoTo.WebTime.Bocif.EmployeeAccountTransaction[0];
            }


            return empTrans.ToArray();
        }

        /// <summary>
        /// Create a list of activity with parent path.
        /// </summary>
        /// <param name="childId">The activity id of the most child activity.</param>
        /// <returns>List of activity where the first element is the most child and the last is the most parent.</returns>
        public static List<LanvoTo.WebTime.Bocif.Activity> GetParentActivities(int childId)
        {
            Include<Entities.Activity.Operands> include = new Include<Entities.Activity.Operands>(i => i.ParentActivityOrNull &
                                                                                                        i.ProjectOrNull &
                                                                                                        i.ActivityItemOrNull);

            List<LanvoTo.WebTime.Bocif.Activity> returnResources = new List<LanvoTo.WebTime.Bocif.Activity>();
            // Loads the starting activity with its parent, project and item.
            Entities.Activity activity = QueryContext.Entities.Activity.Load(a => a.Id == childId, include).FirstOrNull();

            // A root start returns one entry with id, type and project, and no activity item.
            if (activity.ParentActivityId == null)
            {
                returnResources.Add(new LanvoTo.WebTime.Bocif.Activity
                {
                    Id = activity.Id.ToIdentifierArray(),
                    Type = activity.ActivityType.ToResourceType(),
                    TypeSpecified = true,
                    Project = new LanvoTo.WebTime.Bocif.Project
                    {
                        Id = activity.Project.Id.ToIdentifierArray(),
                        Name = activity.Project.Name,
                        Description = activity.Project.Description
                    }
                });

                return returnResources;
            }
            
            // For a non-root start, the item fields are copied directly. Only the ancestors added
            // in the loop fall back to an empty ActivityItem when they have none.
            returnResources.Add(new LanvoTo.WebTime.Bocif.Activity
            {
                Id = activity.Id.ToIdentifierArray(),
                ActivityItem = new LanvoTo.WebTime.Bocif.ActivityItem
                {
                    CreatedAt = activity.ActivityItem.CreatedTime,
                    Id = activity.ActivityItem.Id.ToIdentifierArray(),
                    Name = activity.ActivityItem.Name,
                    Description = activity.ActivityItem.Description,
                    CreatedBy = new LanvoTo.WebTime.Bocif.Employee { Id = activity.ActivityItem.Oid_EmpIdOperatorId.ToIdentifierArray() },
                    StartTime = activity.ActivityItem.StartTime.HasValue ? activity.ActivityItem.StartTime.Value : DateTime.MinValue,
                    EndTime = activity.ActivityItem.EndTime.HasValue ? activity.ActivityItem.EndTime.Value : DateTime.MaxValue,
                    StartTimeSpecified = true,
                    EndTimeSpecified = true,
                    Level = activity.ActivityItem.ActivityLevel.Value,
                    UseLevel = activity.ActivityItem.UseLevel,
                    TerminalCode = activity.ActivityItem.TerminalCode,
                    AccountType = activity.ActivityItem.AccountType.ToResourceType(),
                    AccountTypeSpecified = true,
                    OrganizationalUnit = new LanvoTo.WebTime.Bocif.OrganizationalUnit
                    {
                        Id = activity.ActivityItem.OUOId.ToIdentifierArray()
                    }
                },
                Type = activity.ActivityType.ToResourceType(),
                TypeSpecified = true,
                Project = new LanvoTo.WebTime.Bocif.Project
                {
                    Id = activity.Project.Id.ToIdentifierArray(),
                    Name = activity.Project.Name,
                    Description = activity.Project.Description
                }
            });

            
            // Each pass loads the parent with one query and appends it, so the root ends up last.
            // Start 12 with parent 5 and root 1 gives entries for 12, 5 and 1.
            while (activity.ParentActivityId != null)
            {
                activity = QueryContext.Entities.Activity.Load(a => a.Id == activity.ParentActivityId.Value, include).FirstOrNull();
                returnResources.Add(new LanvoTo.WebTime.Bocif.Activity
                {
                    Id = activity.Id.ToIdentifierArray(),
                    ActivityItem = activity.ActivityItem != null ? new LanvoTo.WebTime.Bocif.ActivityItem
                                   {
                                       CreatedAt = activity.ActivityItem.CreatedTime,
                                       Id = activity.ActivityItem.Id.ToIdentifierArray(),
                                       Name = activity.ActivityItem.Name,
                                       Description = activity.ActivityItem.Description,
                                       CreatedBy = new LanvoTo.WebTime.Bocif.Employee { Id = activity.ActivityItem.Oid_EmpIdOperatorId.ToIdentifierArray() },
                                       StartTime = activity.ActivityItem.StartTime.HasValue ? activity.ActivityItem.StartTime.Value : DateTime.MinValue,
                                       EndTime = activity.ActivityItem.EndTime.HasValue ? activity.ActivityItem.EndTime.Value : DateTime.MaxValue,
                                       StartTimeSpecified = true,
                                       EndTimeSpecified = true,
                                       Level = activity.ActivityItem.ActivityLevel.Value,
                                       UseLevel = activity.ActivityItem.UseLevel,
                                       TerminalCode = activity.ActivityItem.TerminalCode,
                                       AccountType = activity.ActivityItem.AccountType.ToResourceType(),
                                       AccountTypeSpecified = true,
                                       OrganizationalUnit = new LanvoTo.WebTime.Bocif.OrganizationalUnit
                                       {
                                           Id = activity.ActivityItem.OUOId.ToIdentifierArray()
                                       }
                } : new LanvoTo.WebTime.Bocif.ActivityItem(),
                    Type = activity.ActivityType.ToResourceType(),
                    TypeSpecified = true,
                    Project = new LanvoTo.WebTime.Bocif.Project
                    {
                        Id = activity.Project.Id.ToIdentifierArray(),
                        Name = activity.Project.Name,
                        Description = activity.Project.Description
                    }
                });
            }
            return returnResources;
        }
        /// <summary>
        /// Create a list of activity ids with parent path.
        /// </summary>
        /// <param name="childId">The activity id of the most child activity.</param>
        /// <returns>List of activity ids where the first element is the most child and the last is the most parent.</returns>
        public static List<int> GetParentActivityIds(int childId)
        {
            // The include is used only for the first load; parents in the loop are loaded without
            // it.
            Include<Entities.Activity.Operands> include = new Include<Entities.Activity.Operands>(i => i.ParentActivityOrNull &
                                                                                                        i.ProjectOrNull &
                                                                                                        i.ActivityItemOrNull);
            
            var idList = new List<int>();
                var activity = QueryContext.Entities.Activity.Load(a => a.Id == childId, include).FirstOrNull();


            // The child id is added without checking the loaded row, so it is always the first
            // element.
            idList.Add(childId);

            // Adds the parent id, then moves to the parent row. Start 12 with parent 5 and root 1
            // gives [12, 5, 1].
            while (activity.ParentActivityId != null)
            {
                idList.Add(activity.ParentActivityId.Value);
                activity = QueryContext.Entities.Activity.Load(a => a.Id == activity.ParentActivityId.Value).FirstOrNull();
            }


            return idList;
        }

        /// <summary>
        /// Starts the recursion with an empty path.
        /// </summary>
        private static Dictionary<LanvoTo.WebTime.Bocif.Activity, List<LanvoTo.WebTime.Bocif.Activity>> GetSubTreeLeafsWithParentPath(LanvoTo.WebTime.Bocif.Activity activity)
        {
            return GetSubTreeLeafsWithParentPath(activity, new List<LanvoTo.WebTime.Bocif.Activity>());
        }

        /// <summary>
        /// Generate a dict where the key is activity with leaf (no children) and the value is the list of activities back to the top parent.
        /// For example if you call this method on a parent acivity and the parent acivity only has one child and that child only has one child
        /// then there will be one entry in the dict - the last child as key and a list containing the parent, child and the last child as the value.
        /// </summary>
        /// <param name="activity">An activity with potential children and parents.</param>
        /// <param name="parentPath">For the first call you should only pass an empty list but in recursion the collected path will be passed.</param>
        private static Dictionary<LanvoTo.WebTime.Bocif.Activity, List<LanvoTo.WebTime.Bocif.Activity>> GetSubTreeLeafsWithParentPath(LanvoTo.WebTime.Bocif.Activity activity, List<LanvoTo.WebTime.Bocif.Activity> parentPath)
        {
            // Each call copies the path before appending, so sibling branches never share or
            // change one another's lists.
            List<LanvoTo.WebTime.Bocif.Activity> newParentPath = new List<LanvoTo.WebTime.Bocif.Activity>(parentPath);
            newParentPath.Add(activity);

            Dictionary<LanvoTo.WebTime.Bocif.Activity, List<LanvoTo.WebTime.Bocif.Activity>> returnDict = new Dictionary<LanvoTo.WebTime.Bocif.Activity, List<LanvoTo.WebTime.Bocif.Activity>>();

            // A null or empty SubActivities marks a leaf, whose path runs from the top caller down
            // to and including the leaf.
            if ((activity.SubActivities == null) || (0 == activity.SubActivities.Length))
            {
                returnDict.Add(activity, newParentPath);
            }
            else
            {
                foreach (LanvoTo.WebTime.Bocif.Activity subActivity in activity.SubActivities)
                {
                    foreach (KeyValuePair<LanvoTo.WebTime.Bocif.Activity, List<LanvoTo.WebTime.Bocif.Activity>> resultPair in GetSubTreeLeafsWithParentPath(subActivity, newParentPath))
                    {
                        // Dictionary.Add throws if the same activity object appears as a leaf in
                        // two branches.
                        returnDict.Add(resultPair.Key, resultPair.Value);
                    }
                }
            }
            return returnDict;
        }
        
        /// <summary>
        /// Loads every activity of the project with its project and item, indexed by id, and builds
        /// the tree.
        /// </summary>
        public static LanvoTo.WebTime.Bocif.Activity CurrentActivities(int projectId)
        {
            Dictionary<int?, Entities.Activity> dict = QueryContext.Entities.Activity.Load(a => a.ProjectId == projectId, i => i.ProjectOrNull & i.ActivityItemOrNull).IndexDistinct(v => v.Id);
            return CurrentActivities(dict);
        }

        /// <summary>
        /// Same as above, with the project selected by its terminal code.
        /// </summary>
        public static LanvoTo.WebTime.Bocif.Activity CurrentActivities(string projectTerminalCode)
        {
            Dictionary<int?, Entities.Activity> dict = QueryContext.Entities.Activity.Load(a => a.Project.TerminalCode == projectTerminalCode, i => i.ProjectOrNull & i.ActivityItemOrNull).IndexDistinct(v => v.Id);
            return CurrentActivities(dict);
        }

        /// <summary>
        /// Builds one resource tree from the given activities. The first activity without a parent
        /// is the root; all others go to Tree.Create, keyed by id and parent id, with
        /// Int64.MaxValue standing for a missing parent. AsResource converts each node and attaches
        /// its children as SubActivities.
        /// </summary>
        private static LanvoTo.WebTime.Bocif.Activity CurrentActivities(Dictionary<int?, Entities.Activity> activities)
        {
            // first, find toplevel parent (e.g. no parent)
            Entities.Activity root = activities.Values.Where(a => !a.ParentActivityId.HasValue).FirstOrNull();

            // rest will be used to build descendants tree
            IEnumerable<Entities.Activity> rest = activities.Values.Where(a => a.ParentActivityId.HasValue);

            // let Tree help finding children to parent activities

            var tree = Tree<long?, Entities.Activity>.Create(rest,
                      a => a.Id.HasValue ? (long)(a.Id ?? 0) : (long?)null,
                      a => a.ParentActivityId ?? Int64.MaxValue,
                      a => a,
                      root.Id.HasValue ? (long)(root.Id ?? 0) : (long?)null,
                      root);

            // Now convert tree back to Resource object
            LanvoTo.WebTime.Bocif.Activity activity = tree.AsResource(new Func<Entities.Activity, LanvoTo.WebTime.Bocif.Activity>(e =>
            {
                // An activity without an item still gets an empty ActivityItem, along with its id
                // and project.
                if (e.ActivityItem == null)
                {
                    return new LanvoTo.WebTime.Bocif.Activity
                    {
                        ActivityItem = new LanvoTo.WebTime.Bocif.ActivityItem(),
                        Id = e.Id.ToIdentifierArray(),
                        Project = new LanvoTo.WebTime.Bocif.Project
                        {
                            Id = new[] { new Identifier { Value = e.Project.Id.Value.ToString() } },
                            Name = e.Project.Name,
                            Description = e.Project.Description,
                            TerminalCode = e.Project.TerminalCode
                        }
                    };
                }
                // Otherwise the item is copied with defaults: MinValue start, MaxValue end and
                // level 0 when absent. The organizational unit is set only when OUOId has a value.
                return new LanvoTo.WebTime.Bocif.Activity
                {
                    Id = e.Id.ToIdentifierArray(),
                    ActivityItem = new LanvoTo.WebTime.Bocif.ActivityItem
                    {
                        Id = e.ActivityItem.Id.ToIdentifierArray(),
                        Name = e.ActivityItem.Name,
                        Description = e.ActivityItem.Description,
                        CreatedBy = new LanvoTo.WebTime.Bocif.Employee { Id = e.ActivityItem.Oid_EmpIdOperatorId.ToIdentifierArray() },
                        StartTime = e.ActivityItem.StartTime ?? DateTime.MinValue,
                        EndTime = e.ActivityItem.EndTime ?? DateTime.MaxValue,
                        StartTimeSpecified = true,
                        EndTimeSpecified = true,
                        Level = e.ActivityItem.ActivityLevel ?? 0,
                        UseLevel = e.ActivityItem.UseLevel,
                        AccountType = e.ActivityItem.AccountType.ToResourceType(),
                        AccountTypeSpecified = true,
                        TerminalCode = e.ActivityItem.TerminalCode,
                        OrganizationalUnit = e.ActivityItem.OUOId.HasValue ? new LanvoTo.WebTime.Bocif.OrganizationalUnit { Id = e.ActivityItem.OUOId.ToIdentifierArray() } : null
                    },
                    Project = new LanvoTo.WebTime.Bocif.Project
                    {
                        Id = new[] { new Identifier { Value = e.Project.Id.Value.ToString() } },
                        Name = e.Project.Name,
                        Description = e.Project.Description,
                        TerminalCode = e.Project.TerminalCode
                    }
                };
            }), (a, s) => { a.SubActivities = s; });
            // The returned resource is the converted root with its descendants nested below.
            return activity;
        }

        /// <summary>
        /// Holds the main activity sequence, the related subqueries and the output flags set by
        /// GetQuery. GetResultsInternal materializes and converts them.
        /// </summary>
        public class ActivityEntityQuery : EntityQuery
        {
            /// <summary>
            /// Enumerated once, through ToList, at the start of GetResultsInternal.
            /// </summary>
            public IEnumerable<Entities.Activity> Query { get; set; }

            public EntityHandler<Entities.ActivityAccountAssignment, LanvoTo.WebTime.Bocif.ActivityAccountAssignment, ResourceFilter>.EntityQuery ActivityAccountAssignmentQuery { get; set; }

            public EntityHandler<Entities.CalcEngineInstance, LanvoTo.WebTime.Bocif.CalcEngine, NameIdResourceFilter>.EntityQuery CalcEngineQuery { get; set; }

            public EntityHandler<Entities.ProjectReporting, LanvoTo.WebTime.Bocif.ActivityProgress, IdentifierResourceFilter>.EntityQuery ActivityProgressQuery { get; set; }

            public EntityHandler<Entities.Project, LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>.EntityQuery ProjectQuery { get; set; }

            public EntityHandler<Entities.ActivityItem, LanvoTo.WebTime.Bocif.ActivityItem, IdentifierResourceFilter>.EntityQuery ActivityItemQuery { get; set; }

            public EntityHandler<Entities.AccountLedger, LanvoTo.WebTime.Bocif.AccountTransaction, ResourceFilter>.EntityQuery AccountTransactionsQuery { get; set; }

            /// <summary>
            /// Organizational unit ids that limit employee transactions in statistics mode; null
            /// means no limit.
            /// </summary>
            public List<int> OuIds { get; set; }

            /// <summary>
            /// True when GetQuery filtered by a parent activity; results are then flat and ordered
            /// by position.
            /// </summary>
            public bool IsSubtreeQuery { get; set; }

            /// <summary>
            /// Selects the statistics converter, which adds amounts and per-employee transactions.
            /// </summary>
            public bool IsStatisticsQuery { get; set; }

            /// <summary>
            /// Orders activities by Position, both for flat results and for siblings in a tree.
            /// </summary>
            private static Comparison<Entities.Activity> positionComparer = (a, b) => a.Position.CompareTo(b.Position);

            /// <summary>
            /// Materializes the activities and indexes related results by id: calc engines,
            /// progress and transactions by activity, items by item id. It then picks a converter
            /// and returns a flat list for subtree queries or a tree otherwise. Activities without
            /// ViewReportingForManage on their project's unit convert to null.
            /// </summary>
            protected override IEnumerable<KeyValuePair<Entities.Activity, LanvoTo.WebTime.Bocif.Activity>> GetResultsInternal()
            {
                var activities = Query.ToList();

                {
                    Func<LanvoTo.WebTime.Bocif.Activity, Entities.Activity, LanvoTo.WebTime.Bocif.Activity> converter;

                    {
                        // Calc engines are indexed by engine id and looked up by
                        // CalculationEngineId.
                        var calcEngines = CalcEngineQuery.GetIndexedDistinctResultsOrNull(c => c.Id.Value);

                        // Progress rows are grouped by activity id; an activity may have several.
                        var progress = ActivityProgressQuery.GetIndexedResultsOrNull(p => p.ActivityId);

                        // Items are indexed by item id; both the activity and its ancestors read
                        // from this index.
                        var activityItem = ActivityItemQuery.GetIndexedDistinctResultsOrNull(p => p.Id.Value);

                        // Ledger rows are grouped by activity for the employee transactions in
                        // statistics mode.
                        var accounttransactions = AccountTransactionsQuery.GetIndexedResultsOrNull(o => o.ActivityId);

                        // Holds the most recently converted activity at each depth 0 to 4. It is
                        // filled while activities convert, so an ancestor is served from here only
                        // when it was converted earlier.
                        Entities.Activity[] activityCache = new Entities.Activity[5];

                        // short resource for an ancestor activity
                        Func<Entities.Activity, int?, LanvoTo.WebTime.Bocif.Activity> toAncestorResource = (ancestor, ancestorId) => ancestor == null ? null : new LanvoTo.WebTime.Bocif.Activity
                        {
                            Id = ancestorId.ToIdentifierArray(),
                            ActivityItem = activityItem.GetValueOrNull(ancestor.ActivityItemId),
                            Type = ancestor.ActivityType.ToResourceType(),
                            TypeSpecified = true
                        };

                        // The statistics form has no code, status, project or ancestors. It
                        // carries the total amount, per-employee transactions and progress.
                        if (IsStatisticsQuery)
                        {
                            converter = (p, e) =>
                            {
                                // Without the view right on the project's unit, the activity
                                // converts to null.
                                if (!Authorization.TryAssertOrganizationalUnitRight(e.Project.OUOId, RightsAttribute.ViewReportingForManage))
                                {
                                    return null;
                                }
                                // GetEmployeeTransactions runs twice per activity with the same
                                // inputs: once to build Amount from the employees' transactions
                                // and once for Employees.
                                return new LanvoTo.WebTime.Bocif.Activity
                                {
                                    Id = e.Id.ToIdentifierArray(),
                                    ActivityItem = activityItem.GetValueOrNull(e.ActivityItemId),
                                    Type = e.ActivityType.ToResourceType(),
                                    TypeSpecified = true,
                                    Amount = GetAmount(GetEmployeeTransactions(accounttransactions.GetValueOrNull(e.Id), progress.GetValueOrNull(e.Id), OuIds).Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()).SelectMany(o => o.AccountTransactions)),
                                    Employees = GetEmployeeTransactions(accounttransactions.GetValueOrNull(e.Id), progress.GetValueOrNull(e.Id), OuIds),
                                    DeleteMe = false,
                                    DeleteMeSpecified = true,
                                    Progress = progress.GetArrayOrEmpty(e.Id)
                                };
                            };
                        }
                        else
                        {
                            // The standard form adds code, status, start, project, calc engine and
                            // up to three ancestor levels.
                            converter = (p, e) =>
                            {
                                if (!Authorization.TryAssertOrganizationalUnitRight(e.Project.OUOId, RightsAttribute.ViewReportingForManage))
                                {
                                    return null;
                                }
                                LanvoTo.WebTime.Bocif.Activity wa;

                                {
                                    // An empty ActivityCode falls back to Position + 1, so
                                    // Position 2 gives Code 3; otherwise the stored code is parsed
                                    // with Int32.Parse.
                                    wa = new LanvoTo.WebTime.Bocif.Activity
                                    {
                                        Id = e.Id.ToIdentifierArray(),
                                        ActivityItem = activityItem.GetValueOrNull(e.ActivityItemId),
                                        Type = e.ActivityType.ToResourceType(),
                                        TypeSpecified = true,
                                        Code = string.IsNullOrEmpty(e.ActivityCode) ? (int)e.Position + 1 : Int32.Parse(e.ActivityCode),
                                        CodeSpecified = true,
                                        Status = e.Status.ToResourceType(),
                                        StatusSpecified = true,
                                        Start = e.StartTime ?? DateTime.MinValue,
                                        StartSpecified = e.StartTime.HasValue,
                                        Project = new LanvoTo.WebTime.Bocif.Project { Id = e.ProjectId.ToIdentifierArray(), Name = e.Project.Name, TerminalCode = e.Project.TerminalCode },
                                        CalcEngine = calcEngines.GetValueOrNull(e.CalculationEngineId),
                                        Progress = progress.GetArrayOrEmpty(e.Id),
                                        DeleteMe = false,
                                        DeleteMeSpecified = true
                                    };
                                }

                                // The activity's depth in activityCache; it stays -1 when its
                                // parent is not among the cached entries.
                                int level = -1;
                                if (e.ParentActivityId == null)
                                {
                                    // A root resets depth 0, so later children compare against
                                    // this root.
                                    activityCache[0] = e;
                                    level = 0;
                                }
                                else
                                {
                                    // Only indices 0 to 3 are searched, so cached children land at
                                    // depths 1 to 4. For example, root A at 0 and child B of A
                                    // give cache[1] = B and level 1.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (activityCache[i] == null)
                                            continue;
                                        if (activityCache[i].Id.Value == e.ParentActivityId.Value)
                                        {
                                            activityCache[i + 1] = e;
                                            level = i + 1;
                                            break;
                                        }
                                    }
                                }

                                // The parent summary comes from the included ParentActivity and is
                                // null for a root.
                                wa.ParentActivity = toAncestorResource(e.ParentActivity, e.ParentActivityId);
                                if (wa.ParentActivity != null)
                                {
                                    // grandparent, taken from the cache when it is there
                                    level -= 2;
                                    int? ancestorId = e.ParentActivity.ParentActivityId;
                                    int cacheIndex = -1;
                                    Entities.Activity ancestor;
                                    // The cache is used only when the slot holds the grandparent's
                                    // id. A negative level short-circuits before ancestorId is
                                    // read, and a root parent yields a null grandparent that
                                    // converts to null.
                                    if (level >= 0 && ancestorId.Value == activityCache[level].Id.Value)
                                    {
                                        // cacheIndex records that the grandparent came from this
                                        // slot; 0 means it is the root.
                                        cacheIndex = level;
                                        ancestor = activityCache[cacheIndex];
                                    }
                                    else
                                    {
                                        // Otherwise the grandparent is reached through the
                                        // parent's navigation property.
                                        ancestor = e.ParentActivity.ParentActivity;
                                    }
                                    wa.ParentActivity.ParentActivity = toAncestorResource(ancestor, ancestorId);

                                    // great-grandparent, unless the grandparent is the root
                                    if (wa.ParentActivity.ParentActivity != null && cacheIndex != 0)
                                    {
                                        // Moves one more level up for the great-grandparent. This
                                        // step is skipped when the grandparent came from cache
                                        // slot 0, since a root has no parent. For D at level 3:
                                        // the grandparent is at 1, the great-grandparent at 0.
                                        level--;
                                        ancestorId = ancestor.ParentActivityId;
                                        // The same cache test as for the grandparent, one slot
                                        // higher up.
                                        if (level >= 0 && ancestorId.Value == activityCache[level].Id.Value)
                                        {
                                            ancestor = activityCache[level];
                                        }
                                        else
                                        {
                                            // Falls back to walking the navigation properties from
                                            // the parent.
                                            ancestor = e.ParentActivity.ParentActivity.ParentActivity;
                                        }
                                        wa.ParentActivity.ParentActivity.ParentActivity = toAncestorResource(ancestor, ancestorId);
                                    }
                                }
                                // The resource now carries up to three ancestor levels.
                                return wa;
                            };
                        }

                        // Subtree results are flat: ordered by position, converted without a
                        // parent resource, and given no SubActivities.
                        if (IsSubtreeQuery)
                        {
                            return activities.OrderBy(positionComparer).Select(a => QueryResult(a, converter(null, a)));
                        }
                        // Otherwise ToHierarchy groups activities by ParentActivityId, orders
                        // siblings by position and assigns each node's children to SubActivities.
                        return activities.ToHierarchy(e => e.ParentActivityId, (a, c) => { a.SubActivities = c; }, positionComparer, converter);
                    }
                }
            }
        }
    }
}
