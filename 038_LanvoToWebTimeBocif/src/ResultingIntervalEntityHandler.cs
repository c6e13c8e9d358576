/*
 * Turns schedule intervals into resulting-interval rows and reads them back. Each row is linked to
 * the current workday's workpass id, which is taken from the query context's view filter. Creating
 * and deleting both need that id and throw when it is absent, while CreateResultingInterval saves
 * a row from raw values the caller passes in. GetQuery chooses a filter by resource membership, by
 * employment or by neither, and checks the listing right before loading. It loads rows ordered by
 * From, together with their subtype and interval type, which the nested query needs when it maps
 * each row back to a ScheduleInterval.
 */
using PRITANEX.Shared.Orm;
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    public class ResultingIntervalEntityHandler : ManagedEntityHandler<ResultingIntervals, ScheduleInterval, ResourceFilter>
    {
        /// <summary>
        /// WorkpassId for current workday provided by query context.
        /// </summary>
        private int? WorkdayIntervalId
        {
            // Read again on every access; it is null when the view filter carries no workday
            // interval id.
            get { return QueryContext.ViewFilter.GetFilter<Workpass,WorkdayInterval,IdentifierResourceFilter>(Resource.WorkdayInterval).Id; }
        }

        protected override ResultingIntervals CreateEntity(ScheduleInterval scheduleInterval)
        {
            // Without a workpass id the new row could not be linked to a workday, so creation
            // fails before any entity is made.
            if (WorkdayIntervalId == null)
            {
                throw ValueMissingException.ForResource<ScheduleInterval>("WorkdayInterval");
            }
            ResultingIntervals entity = QueryContext.Entities.ResultingIntervals.New();

            entity.WorkPassId = WorkdayIntervalId.Value;
            entity.From = scheduleInterval.Start;
            entity.To = scheduleInterval.End;
            // Length is an XML duration string: "PT1H30M" parses to 1 h 30 min, and a null Length
            // stays null.
            entity.Length = scheduleInterval.Length != null ? XmlConvert.ToTimeSpan(scheduleInterval.Length) : (TimeSpan?)null;
            // The id returned by CreateOrUpdate for the incoming type becomes the row's subtype.
            entity.IntervalSubTypeId = Resource.ScheduleIntervalType.CreateOrUpdate(scheduleInterval.Type);
            entity.Save();
            return entity;
        }

        /// <summary>
        /// Unlike CreateEntity, the workpass id comes from the caller and not the view filter, the
        /// default subtype is also set, and the entity is not returned.
        /// </summary>
        public void CreateResultingInterval(int workpassId, DateTime from, DateTime to, TimeSpan? length, int intervalSubTypeId, int standardIntervalTypeId)
        {
            ResultingIntervals entity = QueryContext.Entities.ResultingIntervals.New();

            entity.WorkPassId = workpassId;
            entity.From = from;
            entity.To = to;
            entity.Length = length;
            entity.IntervalSubTypeId = intervalSubTypeId;
            entity.DefaultIntervalSubTypeId = standardIntervalTypeId;
            entity.Save();
        }

        protected override void DeleteEntities()
        {
            if (WorkdayIntervalId == null)
            {
                throw ValueMissingException.ForResource<ScheduleInterval>("WorkdayInterval");
            }
            // Removes every resulting interval whose WorkPassId is the current workpass id.
            QueryContext.Entities.ResultingIntervals.Delete(o => o.WorkPassId == WorkdayIntervalId.Value);
        }

        /// <summary>
        /// Query must be set before results are enumerated; GetQuery assigns it on every path that
        /// returns this type.
        /// </summary>
        public class ResultingIndervalEntityQuery : EntityHandler<ResultingIntervals, ScheduleInterval, ResourceFilter>.EntityQuery
        {
            public IEnumerable<ResultingIntervals> Query { get; set; }

            protected override IEnumerable<KeyValuePair<ResultingIntervals, ScheduleInterval>> GetResultsInternal()
            {
                ScheduleStandardIntervalTypeEnumHandler standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
                // Length is written back as an XML duration string, StandardType is looked up by
                // DefaultIntervalSubTypeId in the cached enum handler, and Type reads the subtype
                // and its interval type that GetQuery loads with each row.
                return Query.Select(i => QueryResult(i, new ScheduleInterval
                {
                    Start = i.From,
                    End = i.To,
                    Length = i.Length.HasValue ? XmlConvert.ToString((TimeSpan)i.Length) : null,
                    StandardType = standardTypes.GetValue(i.DefaultIntervalSubTypeId),
                    Type = new ScheduleIntervalType
                    {
                        Id = i.IntervalSubType.Id.Value.ToIdentifierArray(),
                        Name = i.IntervalSubType.Name,
                        Category = i.IntervalSubType.IntervalType.Name
                    }
                }));
            }
        }

        public override EntityHandler<ResultingIntervals, ScheduleInterval, ResourceFilter>.EntityQuery GetQuery()
        {
            ResultingIndervalEntityQuery query = new ResultingIndervalEntityQuery();

            // A resource membership id takes precedence over an employment id; both paths check
            // the same listing right and return EmptyQuery when it is denied.
            if (ResourceContext.ResourceMembershipId != null)
            {
                if (!Authorization.TryAssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, RightsAttribute.ListIndividualScheduleIntervals))
                {
                    return EmptyQuery;
                }
                // Matches rows whose workpass belongs to the membership and has a non-null
                // AccountDate within the view period.
                query.Query = QueryContext.Entities.ResultingIntervals.Load(
                    o => o.WorkPass.ResourceMembershipId == ResourceContext.ResourceMembershipId &
                    o.WorkPass.AccountDate != null &
                    o.WorkPass.AccountDate.InDateTimeRange(QueryContext.ViewPeriod.NullableStart, QueryContext.ViewPeriod.NullableEnd),
                    s => s.From.Ascending(),
                    i => i.IntervalSubTypeOrNull & i.IntervalSubTypeOrNull.IntervalTypeOrNull
                );
            }
            else if (ResourceContext.EmploymentId != null)
            {
                if (!Authorization.TryAssertEmploymentRight(ResourceContext.EmploymentId.Value, RightsAttribute.ListIndividualScheduleIntervals))
                {
                    return EmptyQuery;
                }
                // Matches rows whose workpass has a membership belonging to the given employment,
                // with the same AccountDate and period conditions.
                query.Query = QueryContext.Entities.ResultingIntervals.Load(
                    o => o.WorkPass.ResourceMembershipId != null &
                    o.WorkPass.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId &
                    o.WorkPass.AccountDate != null &
                    o.WorkPass.AccountDate.InDateTimeRange(QueryContext.ViewPeriod.NullableStart, QueryContext.ViewPeriod.NullableEnd),
                    s => s.From.Ascending(),
                    i => i.IntervalSubTypeOrNull & i.IntervalSubTypeOrNull.IntervalTypeOrNull
                );
            }
            else
            {
                // With neither id in the resource context, every row in the view period is loaded
                // and no right is checked.
                query.Query = QueryContext.Entities.ResultingIntervals.Load(
                    o => o.WorkPass.AccountDate != null &
                    o.WorkPass.AccountDate.InDateTimeRange(QueryContext.ViewPeriod.NullableStart, QueryContext.ViewPeriod.NullableEnd),
                    s => s.From.Ascending(),
                    i => i.IntervalSubTypeOrNull & i.IntervalSubTypeOrNull.IntervalTypeOrNull
                );
            }
            return query;
        }

    }
}
