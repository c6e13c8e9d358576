/*
 * Builds ResourceMembership results for the resource-membership query. It starts from the preset
 * or loaded memberships. It drops those the caller may not read and those whose history does not
 * overlap the view period. Each remaining membership takes its history entry for the period and
 * gets its related entities from companion queries. Those entities are looked up in indexes built
 * once before the loop. An index is null when its companion query returned no index. The matching
 * result property then stays null, while an index that exists but has no match for a membership
 * gives an empty array.
 */
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
  public partial class ResourceEntityHandler
  {
    public partial class ResourceMembershipQuery
    {
      /// <summary>
      /// One membership resource per loaded membership valid in the view period (as of its history there), with the
      /// included resources joined by membership, unit, schedule and rights group id.
      /// </summary>
      protected override IEnumerable<KeyValuePair<ResourceMembershipOID, ResourceMembership>> GetResultsInternal()
      {
        // Resources, when set, is used as it stands and Query is not run.
        var list = Resources ?? Query.ToList();

        // The distinct indexes map one id to one entity. Substitutions, balances, progresses and
        // on-calls use non-distinct indexes that can hold several entries per membership.
        var employments = EmploymentQuery.GetIndexedDistinctResultsOrNull(e => e.Id.Value);
        var units = OrganizationalUnitQuery.GetIndexedDistinctResultsOrNull(o => o.Id.Value);
        var rightsGroups = RightsGroupQuery.GetIndexedDistinctResultsOrNull(r => r.Id.Value);
        var schedules = PlannedScheduleQuery.GetIndexedDistinctResultsOrNull(s => s.Id.Value);
        var substitutions = ScheduleSubstitutionQuery.GetIndexedResultsOrNull(s => s.Oid_ResourceMembershipId);
        var balances = AccountBalanceQuery.GetIndexedResultsOrNull(b => b.ResourceMembershipId);
        var summaries = AdministrationSummaryQuery.GetIndexedDistinctResultsOrNull(s => s.ResourceMembershipId);
        var workdays = WorkdayQuery.GetResourcesOrNull()?.Index(w => w.Resource.Id.ToInternalId().Value); // a workday has no entity: keyed by its membership
        var progresses = ActivityProgressQuery.GetIndexedResultsOrNull(p => p.ResourceMembershipOId);
        var onCalls = OnCallQuery.GetIndexedResultsOrNull(o => o.ResourceMembershipOId);

        foreach (var membership in list)
        {
          // A membership the caller may not read is skipped without error, so one missing right
          // does not fail the whole query.
          if (!Authorization.TryAssertResourceMembershipRight(membership.Id.Value, RightsAttribute.Read))
            continue;

          var table = new ResourceMembershipHistoryTable(membership);
          // An open start or end of the view period is widened to DateTime.MinValue or
          // DateTime.MaxValue, so an unbounded side accepts any history on that side.
          if (!table.IsPartiallyValidDuring(QueryContext.ViewPeriod.NullableStart ?? System.DateTime.MinValue, QueryContext.ViewPeriod.NullableEnd ?? System.DateTime.MaxValue))
            continue;

          // h can be null even after the overlap check. The code then leaves the unit null and
          // skips the flags, rights and schedules block below.
          var h = table.GetHistoryEntityInPeriod(QueryContext.ViewPeriod);

          // When the related employment or unit was not returned, a stub carrying only the id is
          // used instead.
          var result = new ResourceMembership
          {
            Id = membership.Id.ToIdentifierArray(),
            Employment = employments.GetValueOrNull(membership.Oid_EmploymentId) ?? new Employment { Id = membership.Oid_EmploymentId.ToIdentifierArray() },
            OrganizationalUnit = h == null ? null : (units.GetValueOrNull(h.Oid_OUId) ?? new OrganizationalUnit { Id = h.Oid_OUId.ToIdentifierArray() }),
            CreatedSpecified = true,
            Created = table.CreateTime,
            DeletedSpecified = true,
            Deleted = table.DeleteTime,
            History = ResolveHistoricSchedules(table.GetHistory(), schedules),
          };

          // Each *Specified flag is set only here, so these values are marked present only when a
          // history entry exists for the period.
          if (h != null)
          {
            result.IsPrimary = h.IsPrimary;
            result.IsPrimarySpecified = true;
            result.IsAttestationDelegated = h.IsAttestDelegated;
            result.IsAttestationDelegatedSpecified = true;
            result.IsPayrollDelegated = h.IsPayrollDelegated;
            result.IsPayrollDelegatedSpecified = true;
            result.IsOnCallEnabled = h.IsOnCallEnabled;
            result.IsOnCallEnabledSpecified = true;

            // A group id with no match in the index still yields a wrapper whose rights are null.
            if (rightsGroups != null)
            {
              // Personal rights come from the membership itself through SelfRoleId. Delegated
              // rights and rights from primary come from the period's history entry.
              result.PersonalRights = membership.SelfRoleId.HasValue ? new PersonalRights { Item = rightsGroups.GetValueOrNull(membership.SelfRoleId.Value) } : null;
              result.DelegatedRights = h.RoleMaskId.HasValue ? new DelegatedRights { Rights = rightsGroups.GetValueOrNull(h.RoleMaskId.Value) } : null;
              result.RightsFromPrimary = h.RoleMaskFromPrimaryId.HasValue ? new DelegatedRights { Rights = rightsGroups.GetValueOrNull(h.RoleMaskFromPrimaryId.Value) } : null;
            }

            // The planned schedule is built when either schedules or substitutions were included.
            if (schedules != null || substitutions != null)
            {
              result.PlannedSchedule = new ResourcePlannedSchedule
              {
                Attendance = GetSchedule(schedules, h.ScheduleIdRegularId),
                AttendanceSupplement = GetSchedule(schedules, h.ScheduleIdSupplementalId),
                Substitutions = substitutions == null ? null : substitutions.GetArrayOrEmpty(membership.Id.Value)
              };
            }
          }

          // Each of these is null when its query was not included, and an empty array when it was
          // included but has nothing for this membership.
          result.AccountBalance = balances == null ? null : balances.GetArrayOrEmpty(membership.Id.Value);
          // Holds at most one summary per membership, because the summaries index is distinct.
          result.WorkdayAdministrationSummary = summaries.GetValueOrNull(membership.Id.Value);
          result.Workdays = workdays == null ? null : workdays.GetArrayOrEmpty(membership.Id.Value);
          result.ActivityProgresses = progresses == null ? null : progresses.GetArrayOrEmpty(membership.Id.Value);
          result.OnCalls = onCalls == null ? null : onCalls.GetArrayOrEmpty(membership.Id.Value);

          // QueryResult pairs the source membership entity with the built resource.
          yield return QueryResult(membership, result);
        }
      }
    }
  }
}
