/*
 * Exposes event log entities as web resources and writes new log entries. GetQuery turns request
 * parameters into an EventLogEntityQuery: text, type and id filters become ORM predicates over
 * entries created in the view period, while the name and employee-number filters are stored and
 * applied later in memory. GetResultsInternal then resolves who created each entry and whom it
 * concerns, using the employee, employment and resource membership lookup queries, and builds the
 * web resource. The LogEvent overloads all lead to the five-argument version, which saves an entry
 * stamped with the current employee or -1. The two converters translate event types between the
 * entity and web enums.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRITANEX.Collections;
    using LanvoTo.Entities;

    public class EventLogEntityHandler : ManagedEntityHandler<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog, IdentifierResourceFilter>
    {
        /// <summary>
        /// Each optional parameter counts only when the dictionary exists, contains the key and the
        /// value is non-null. The ORM load and the three lookup queries are only assigned here;
        /// GetResultsInternal enumerates them.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // nameFilterGiven tests the empNr key and nrFilterGiven tests the name key. The
            // assignments below follow the keys, so empNr goes to EmployeeNumberFilterValue and
            // name goes to NameFilterValue.
            var nameFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("empNr") && Filter.Parameters["empNr"] != null;
            var nrFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("name") && Filter.Parameters["name"] != null;

            var eventTextFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("eventText") && Filter.Parameters["eventText"] != null;
            var typeFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("type") && Filter.Parameters["type"] != null;
            var empIdFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("empId") && Filter.Parameters["empId"] != null;
            var emtIdFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("emtId") && Filter.Parameters["emtId"] != null;
            var rmIdFilterGiven = Filter.Parameters != null && Filter.Parameters.ContainsKey("rmId") && Filter.Parameters["rmId"] != null;

            var queryRes = new EventLogEntityQuery();
            // Each predicate starts as a lambda returning null and is replaced only when its
            // parameter is present, so the Load expression below can always combine all five.
            var predicateEventText = new Func<LanvoTo.Entities.EventLog.Operands, PRITANEX.Shared.Orm.Operator>(o => null);
            var predicateType = new Func<LanvoTo.Entities.EventLog.Operands, PRITANEX.Shared.Orm.Operator>(o => null);
            var predicateEmployeeId = new Func<LanvoTo.Entities.EventLog.Operands, PRITANEX.Shared.Orm.Operator>(o => null);
            var predicateEmploymentId = new Func<LanvoTo.Entities.EventLog.Operands, PRITANEX.Shared.Orm.Operator>(o => null);
            var predicateResourceMembershipId = new Func<LanvoTo.Entities.EventLog.Operands, PRITANEX.Shared.Orm.Operator>(o => null);

            // Name and employee-number values are not ORM predicates; they are kept on the query
            // and checked per entry once the concerned employee is resolved.
            if (nameFilterGiven)
                queryRes.EmployeeNumberFilterValue = Filter.Parameters["empNr"];
            if (nrFilterGiven)
                queryRes.NameFilterValue = Filter.Parameters["name"];
            if (eventTextFilterGiven)
            {
                var eventTextFilter = new SearchFilter();
                // The eventText parameter is parsed by SearchFilter once, outside the lambda, and
                // the predicate applies that filter to the Event column.
                eventTextFilter.AssignFromString(Filter.Parameters["eventText"]);
                predicateEventText = o => eventTextFilter.ApplyTextFilter(o.Event);
            }
            if (typeFilterGiven)
            {
                // Convert.ToInt32 runs inside the lambda, so a non-numeric type value throws when
                // the predicate runs during Load, not at this assignment.
                predicateType = o => o.Type == Convert.ToInt32(Filter.Parameters["type"]);
            }
            if (empIdFilterGiven)
            {
                // The empId, emtId and rmId values are compared as given, without conversion,
                // against the user id columns.
                predicateEmployeeId = o => o.UserEmployeeId == Filter.Parameters["empId"];
            }
            if (emtIdFilterGiven)
            {
                predicateEmploymentId = o => o.UserEmploymentId == Filter.Parameters["emtId"];
            }
            if (rmIdFilterGiven)
            {
                predicateResourceMembershipId = o => o.UserResourceId == Filter.Parameters["rmId"];
            }

            // Entries are always limited to the view period; the optional predicates only narrow
            // that range.
            queryRes.Query = QueryContext.Entities.EventLog.Load(o => o.CreatedAt.InDateTimeRange(QueryContext.ViewPeriod) & predicateEventText(o) &
                predicateType(o) & predicateEmployeeId(o) & predicateEmploymentId(o) & predicateResourceMembershipId(o));
            // GetResultsInternal indexes these lookup results by Id to resolve the ids stored on
            // each entry.
            queryRes.EmployeeQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            queryRes.EmploymentQuery = QueryContext.ViewFilter.TryGetQuery<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment);
            queryRes.ResourceMembershipQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);

            return queryRes;
        }

        /// <summary>
        /// The numeric id is read before the entity is deleted and is then passed to the deletion
        /// notification.
        /// </summary>
        protected override void DeleteEntity(LanvoTo.WebTime.Bocif.EventLog resourceToDelete, LanvoTo.Entities.EventLog entityToDelete)
        {
            var id = entityToDelete.Id.Value;
            entityToDelete.Delete();
            Notify.ResourceDeleted<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog, IdentifierResourceFilter>(this, id);
        }

        /// <summary>
        /// Each shorter overload passes null for the next id and calls the next overload, ending at
        /// the five-argument version that saves the entry.
        /// </summary>
        public void LogEvent(string eventText,EventType type = EventType.Information)
        {
            this.LogEvent(eventText, type, null);
        }

        public void LogEvent(string eventText, EventType type, string employeeId)
        {
            this.LogEvent(eventText, type, employeeId, null);
        }

        public void LogEvent(string eventText, EventType type, string employeeId, string emplymentId)
        {
            this.LogEvent(eventText, type, employeeId, emplymentId, null);
        }

        /// <summary>
        /// Writes a single entry. Ids arrive as strings: null or empty becomes a null column, and
        /// any other value goes through Convert.ToInt32. A non-numeric id therefore throws before
        /// Save is reached, so nothing is saved.
        /// </summary>
        public void LogEvent(string eventText, EventType type, string employeeId = null, string emplymentId = null, string resourceId = null)
        {
            var log = QueryContext.Entities.EventLog.New();
            // DateTime.Now stores local time, and reads filter CreatedAt against the view period.
            log.CreatedAt = DateTime.Now;
            // GetResultsInternal renders the creator id -1 as a placeholder employee named System.
            log.CreatedByEmployeeId = Authorization.CurrentEmployeeId.HasValue ? Authorization.CurrentEmployeeId.Value : -1; // -1 just system
            log.Event = eventText;
            // ConvertEventType maps any type outside the four shared values to Information.
            log.Type = ConvertEventType(type);
            log.UserEmployeeId = string.IsNullOrEmpty(employeeId) ? (int?)null : Convert.ToInt32(employeeId);
            log.UserEmploymentId = string.IsNullOrEmpty(emplymentId) ? (int?)null : Convert.ToInt32(emplymentId);
            log.UserResourceId = string.IsNullOrEmpty(resourceId) ? (int?)null : Convert.ToInt32(resourceId);
            log.Save();
        }

        /// <summary>
        /// Carries the ORM result, the three lookup queries and the two in-memory filter values set
        /// by GetQuery, and builds web resources from them.
        /// </summary>
        public class EventLogEntityQuery : EntityHandler<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog, IdentifierResourceFilter>.EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.EventLog> Query { get; set; }

            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeQuery { get; set; }

            public EntityHandler<EmploymentOID, Employment, IdentifierResourceFilter>.EntityQuery EmploymentQuery { get; set; }

            public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceMembershipQuery { get; set; }

            public string NameFilterValue { get; set; }

            public string EmployeeNumberFilterValue { get; set; }

            /// <summary>
            /// Lazily yields one entity/resource pair for each entry that passes the name and
            /// number filters. The lookups are indexed once before the loop; each entry then
            /// resolves its creator and the employee it concerns.
            /// </summary>
            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog>> GetResultsInternal()
            {
                var employees = EmployeeQuery.GetIndexedDistinctResultsOrNull<int?, EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(o => o.Id);
                var employments = EmploymentQuery.GetIndexedDistinctResultsOrNull<int?, EmploymentOID, Employment, IdentifierResourceFilter>(o => o.Id);
                var resourcememberships = ResourceMembershipQuery.GetIndexedDistinctResultsOrNull<int?, ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(o => o.Id);

                foreach (var eventLog in Query)
                {
                    Employee createdBy;

                    // Creator ids 1 and -1 get placeholder employees named SysAdm and System
                    // instead of a lookup. Any other id is looked up, and the result may be null.
                    if (eventLog.CreatedByEmployeeId == 1) // SysAdm work around
                        createdBy = new Employee { Name = new EmployeeName { FirstName = "SysAdm" } };
                    else if (eventLog.CreatedByEmployeeId == -1) // System work around: -1 = in eventlog no logged on emp, therefore we have to look if we can do some workarounds
                        createdBy = new Employee { Name = new EmployeeName { FirstName = "System" } };
                    else
                        createdBy = EnumerableExtensions.GetValueOrNull(employees, eventLog.CreatedByEmployeeId);

                    Employee onBehave = null;
                    Employment employmentOnBehave = null;
                    ResourceMembership resourceMembershipOnBehave = null;

                    if (eventLog.UserEmployeeId != null)
                        onBehave = EnumerableExtensions.GetValueOrNull<int?, Employee>(employees, eventLog.UserEmployeeId);

                    if (eventLog.UserEmploymentId != null)
                    {
                        // An employment id missing from the lookup results still yields an
                        // Employment whose Identifier holds the stored id, so the resource keeps
                        // the reference.
                        employmentOnBehave = EnumerableExtensions.GetValueOrNull<int?, Employment>(employments, eventLog.UserEmploymentId);
                        if (employmentOnBehave == null)
                            employmentOnBehave = new Employment { Id = new[] { new Identifier("", eventLog.UserEmploymentId.ToString()) } };
                    }

                    if (eventLog.UserResourceId != null)
                    {
                        // A resource membership id missing from the lookup results is kept the
                        // same way, as an Identifier holding the stored id.
                        resourceMembershipOnBehave = EnumerableExtensions.GetValueOrNull<int?, ResourceMembership>(resourcememberships, eventLog.UserResourceId);
                        if (resourceMembershipOnBehave == null)
                            resourceMembershipOnBehave = new ResourceMembership { Id = new[] { new Identifier("", eventLog.UserResourceId.ToString()) } };
                    }

                    // The concerned employee is resolved in order: the direct employee id, then
                    // the employment's employee, then the resource membership's employment's
                    // employee. Example: an entry with only UserEmploymentId 7, which is not found
                    // in the lookup, gets an N/a placeholder at this step. The resource membership
                    // step is then skipped, even if UserResourceId is set.
                    if (onBehave == null)
                    {
                        if (eventLog.UserEmploymentId != null)
                        {
                            var emt = EnumerableExtensions.GetValueOrNull<int?, Employment>(employments, eventLog.UserEmploymentId);
                            onBehave = emt != null && emt.Employee != null ? emt.Employee : new Employee { Name = new EmployeeName { FirstName = "N/a" } };
                        }
                    }

                    if (onBehave == null)
                    {
                        if (eventLog.UserResourceId != null)
                        {
                            var rmb = EnumerableExtensions.GetValueOrNull<int?, ResourceMembership>(resourcememberships, eventLog.UserResourceId);
                            onBehave = rmb != null && rmb.Employment != null && rmb.Employment.Employee != null ? rmb.Employment.Employee : new Employee { Name = new EmployeeName { FirstName = "N/a" } };
                        }
                    }

                    // If no step found an employee, the N/a placeholder keeps the stored employee
                    // id, or has no id when that column is null.
                    if (onBehave == null)
                        onBehave = new Employee { Id = eventLog.UserEmployeeId == null ? null : new[] { new Identifier("", eventLog.UserEmployeeId.ToString()) }, Name = new EmployeeName { FirstName = "N/a" } };

                    // The name filter is a case-insensitive substring test on the formatted name.
                    // For example, NameFilterValue "ann" keeps an employee whose formatted name is
                    // "Anna Berg".
                    if (!string.IsNullOrEmpty(NameFilterValue) && onBehave != null && !onBehave.Name.Format().ToLower().Contains(NameFilterValue.ToLower()))
                        continue;

                    // The employee-number filter needs an exact, case-sensitive match with the
                    // resolved employee's number.
                    if (!string.IsNullOrEmpty(EmployeeNumberFilterValue) && onBehave != null && onBehave.EmployeeNumber != EmployeeNumberFilterValue)
                        continue;

                    // Fresh Employee, Employment and ResourceMembership objects copy only ids,
                    // names, numbers and primary flags, so the lookup objects' other properties
                    // are not carried over. The Specified flags are set true, so CreatedAt and
                    // Type are always present.
                    var result = new LanvoTo.WebTime.Bocif.EventLog
                    {
                        Id = new[] { new Identifier { Value = eventLog.Id.Value.ToString() } },
                        CreatedAt = eventLog.CreatedAt,
                        CreatedAtSpecified = true,
                        CreatedBy = createdBy == null ? null : new Employee { Id = createdBy.Id, Name = createdBy.Name, EmployeeNumber = createdBy.EmployeeNumber },
                        Employee = onBehave == null ? null : new Employee { Id = onBehave.Id, Name = onBehave.Name, EmployeeNumber = onBehave.EmployeeNumber },
                        Employment = employmentOnBehave == null ? null : new Employment { Id = employmentOnBehave.Id, EmploymentNumber = employmentOnBehave.EmploymentNumber },
                        ResourceMembership = resourceMembershipOnBehave == null ? null : new ResourceMembership { Id = resourceMembershipOnBehave.Id, IsPrimary = resourceMembershipOnBehave.IsPrimary, IsPrimarySpecified = resourceMembershipOnBehave.IsPrimarySpecified },
                        Event = eventLog.Event,
                        Type = ConvertEntityEventType(eventLog.Type),
                        TypeSpecified = true
                    };
                    yield return new KeyValuePair<LanvoTo.Entities.EventLog, LanvoTo.WebTime.Bocif.EventLog>(eventLog, result);
                }
            }
        }

        /// <summary>
        /// When killemall equals exactly "true", resourceToDelete is ignored. Otherwise only the
        /// entry whose id matches the first identifier's value, parsed as an int, is deleted.
        /// </summary>
        public override void Delete(EventLog resourceToDelete)
        {
            var killEmAll = Filter.Parameters != null && Filter.Parameters.ContainsKey("killemall") && Filter.Parameters["killemall"] == "true";
            if (killEmAll)
            {
                QueryContext.Entities.EventLog.Delete(o => o.CreatedAt.InDateTimeRange(QueryContext.ViewPeriod)); // we delete all entries within the view period
                return;
            }

            // Convert.ToInt32 throws on a non-numeric id, and Id[0] requires at least one
            // identifier.
            var idToDelete = Convert.ToInt32(resourceToDelete.Id[0].Value);
            QueryContext.Entities.EventLog.Delete(o => o.Id == idToDelete);
        }

        #region Converting

        /// <summary>
        /// Maps the four stored types to their web counterparts. Any other stored value throws
        /// ArgumentOutOfRangeException, so reading an entry with an unmapped type stops the result
        /// enumeration.
        /// </summary>
        public static EventType ConvertEntityEventType(LanvoTo.Entities.EventType type)
        {
            switch (type)
            {
                case LanvoTo.Entities.EventType.Error:
                    return EventType.Error;
                case LanvoTo.Entities.EventType.Information:
                    return EventType.Information;
                case LanvoTo.Entities.EventType.Warning:
                    return EventType.Warning;
                case LanvoTo.Entities.EventType.Debug:
                    return EventType.Debug;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Maps the four shared types back to the entity enum. Unlike the reverse direction it
        /// never throws, so any other web type is stored as Information and reads back as
        /// Information.
        /// </summary>
        public static LanvoTo.Entities.EventType ConvertEventType(EventType type)
        {
            switch (type)
            {
                case EventType.Error:
                    return LanvoTo.Entities.EventType.Error;
                case EventType.Information:
                    return LanvoTo.Entities.EventType.Information;
                case EventType.Warning:
                    return LanvoTo.Entities.EventType.Warning;
                case EventType.Debug:
                    return LanvoTo.Entities.EventType.Debug;
                default:
                    // The handlers log their changes (Change, Created, Deleted, ...) as information.
                    return LanvoTo.Entities.EventType.Information;
            }
        }

        #endregion
    }
}
