/*
 * Maps WorkdayNote resources onto stored Note entities that belong to a resource membership,
 * covering lookup, creation, update, deletion and listing. The loader and the cache key both
 * identify a note by its time plus the resource membership id held in ResourceContext, so lookup
 * finds nothing unless both are present. Create and update keep only letters, digits, punctuation
 * and spaces from the submitted text. Each write checks a membership right first, then saves and
 * reports the note's own instant as changed for that membership. GetQuery scopes the listing by
 * the narrowest id in ResourceContext, and the nested query turns each Note back into a
 * WorkdayNote.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{

    public class WorkdayNoteEntityHandler : ManagedEntityHandler<Note, WorkdayNote, ResourceFilter>
    {

        public WorkdayNoteEntityHandler()
        {
            // The lookup needs an exact DateTime match within the current membership, and it
            // yields null when the time is unspecified or no membership is in context.
            Loader = new EntityLoader
            {
                LoadByOther = r => r.TimeSpecified && ResourceContext.ResourceMembershipId != null ? QueryContext.Entities.Note.Load(o => o.DateTime == r.Time & o.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId).FirstOrNull() : null
            };
        }

        protected override IEnumerable<string> GetCacheKeys(WorkdayNote resource)
        {
            if (resource.TimeSpecified && ResourceContext.ResourceMembershipId != null)
            {
                // This key uses the same two values as the loader lookup, for example the time
                // text followed by "#42" for membership 42.
                yield return CacheKey("Time+Resource", resource.Time + "#" + ResourceContext.ResourceMembershipId.Value);
            }
        }

        protected override Note CreateEntity(WorkdayNote resource)
        {
            var n = QueryContext.Entities.Note.New();
            if (ResourceContext.ResourceMembershipId == null)
            {
                throw ValueMissingException.ForResource<WorkdayNote>("ResourceMembership");
            }
            // The cast to int cannot meet null here, because a missing membership has already
            // thrown above.
            Authorization.AssertResourceMembershipRight((int)ResourceContext.ResourceMembershipId, RightsAttribute.ManageWork);
            n.Oid_ResourceMembershipId = (int)ResourceContext.ResourceMembershipId;
            if (resource.TimeSpecified)
            {
                n.DateTime = resource.Time;
            }
            else
            {
                // With no time given, the note is stamped with the server's local time. That time
                // is shifted into the query's time zone when that zone differs from the server's
                // own.
                DateTime dt = DateTime.Now;
                if (QueryContext.TimeZoneInfo != null && QueryContext.TimeZoneInfo.Id != TimeZoneInfo.Local.Id)
                {
                    DateTime utcNow = DateTime.UtcNow;
                    // The shift is the difference between the two UTC offsets right now. For
                    // example, a context offset of +2h against a local offset of +1h gives t =
                    // +1h, so one hour is added to local now.
                    TimeSpan t = (QueryContext.TimeZoneInfo.GetUtcOffset(utcNow) - TimeZoneInfo.Local.GetUtcOffset(utcNow));
                    dt = dt.Add(t);
                }
                n.DateTime = dt;
            }
            // Characters are appended one by one to NoteValue. If none pass the filter, NoteValue
            // keeps its starting value, which the check below depends on.
            foreach (char c in resource.Text)
            {
                if (Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || c == ' ')
                    n.NoteValue += c;
            }
            // Saving and notifying happen only when some text survived the filter. The entity is
            // returned either way.
            if (n.NoteValue != null)
            {
                n.Save();
                Notify.ResourceCreated(this, (int)n.Id);
                // The ViewPeriod starts and ends at the note's DateTime, so only that single
                // instant is reported as changed.
                Notify.SubResourceUpdated<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter, Note, WorkdayNote, ResourceFilter>(Resource.ResourceMembership, n.Oid_ResourceMembershipId, this, new ViewPeriod(n.DateTime, n.DateTime));
            }
            return n;
        }

        protected override void UpdateEntity(WorkdayNote resource,Note entity)
        {
            // A null Text leaves the stored value alone. Text equal to the stored value skips
            // refiltering.
            if (resource.Text != null && entity.NoteValue != resource.Text)
            {
                entity.NoteValue = null;
                foreach (char c in resource.Text)
                {
                    if (Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || c == ' ')
                        entity.NoteValue += c;
                }
            }
            // A note left without any text is removed rather than saved, and that removal goes
            // through DeleteEntity with its DeleteWork check.
            if (entity.NoteValue == null)
            {
                DeleteEntity(resource, entity);
                return; 
            }
            // The EditWork check, the save and the notifications run only when the entity actually
            // changed. The right is checked against the membership in ResourceContext.
            if (entity.IsDirty())
            {
                Authorization.AssertResourceMembershipRight((int)ResourceContext.ResourceMembershipId, RightsAttribute.EditWork);
                entity.Save();
                Notify.ResourceUpdated(this, (int)entity.Id);
                Notify.SubResourceUpdated<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter, Note, WorkdayNote, ResourceFilter>(Resource.ResourceMembership, entity.Oid_ResourceMembershipId, this, new ViewPeriod(entity.DateTime, entity.DateTime));
            }
        }

        protected override void DeleteEntity(WorkdayNote resourceToDelete, Note entityToDelete)
        {
            // The right is checked against the note's own membership. The id is read before Delete
            // so the notification can still use it.
            Authorization.AssertResourceMembershipRight(entityToDelete.Oid_ResourceMembershipId, RightsAttribute.DeleteWork);
            var id = (int)entityToDelete.Id;
            entityToDelete.Delete();
            Notify.ResourceDeleted(this, (int)id);
            Notify.SubResourceUpdated<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter, Note, WorkdayNote, ResourceFilter>(Resource.ResourceMembership, entityToDelete.Oid_ResourceMembershipId, this, new ViewPeriod(entityToDelete.DateTime, entityToDelete.DateTime));
        }


        /// <summary>
        /// Only the first id found in ResourceContext is used, in this order: membership,
        /// employment, employee, organizational unit. Each branch limits notes to the ViewPeriod,
        /// sorted by ascending time, and a refused read right gives EmptyQuery.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            var query = new WorkdayNodeEntityQuery();

            if (ResourceContext.ResourceMembershipId != null)
            {
                if (!Authorization.TryAssertResourceMembershipRight((int)ResourceContext.ResourceMembershipId, RightsAttribute.ReadWorkByResourceMembership))
                    return EmptyQuery;
                query.Query = QueryContext.Entities.Note.Load(o => o.Oid_ResourceMembershipId == (int)ResourceContext.ResourceMembershipId & o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending());
            }
            else if (ResourceContext.EmploymentId != null)
            {
                if (!Authorization.TryAssertEmploymentRight((int)ResourceContext.EmploymentId, RightsAttribute.ReadWorkByResourceMembership))
                    return EmptyQuery;
                query.Query = QueryContext.Entities.Note.Load(o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentId == (int)ResourceContext.EmploymentId & o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending());
            }
            else if (ResourceContext.EmployeeId != null)
            {
                if (!Authorization.TryAssertEmployeeRight((int)ResourceContext.EmployeeId, RightsAttribute.ReadWorkByResourceMembership))
                    return EmptyQuery;
                query.Query = QueryContext.Entities.Note.Load(o => o.Oid_ResourceMembership.Oid_Employment.EmpId == (int)ResourceContext.EmployeeId & o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending());
            }
            else if (ResourceContext.OrganizationalUnitId != null)
            {
                if (!Authorization.TryAssertOrganizationalUnitRight((int)ResourceContext.OrganizationalUnitId, RightsAttribute.ReadWorkByResourceMembership))
                    return EmptyQuery;
                var ouFilter = QueryContext.ViewFilter.GetFilter<Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);
                // When the view filter supplies a list of descendant units, notes from any of
                // those units are included. Otherwise only the unit itself is used.
                if (ouFilter.DescendantHint != null)
                {
                    query.Query = QueryContext.Entities.Note.Load(o => o.Oid_ResourceMembership.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.In(ouFilter.DescendantHint) & o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending());
                }
                else
                {
                    query.Query = QueryContext.Entities.Note.Load(o => o.Oid_ResourceMembership.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == (int)ResourceContext.OrganizationalUnitId & o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending());
                }
            }
            else
            {

                // With no scope in context, every note in the period is loaded. The read right is
                // then tested per note as the sequence is enumerated.
                query.Query = QueryContext.Entities.Note.Load(o => o.DateTime.InDateTimeRange(QueryContext.ViewPeriod), s => s.DateTime.Ascending())
                    .Where(n => Authorization.TryAssertResourceMembershipRight(n.Oid_ResourceMembershipId, RightsAttribute.ReadWorkByResourceMembership));
            }

            return query;
        }

        /// <summary>
        /// GetQuery sets Query before the query is returned. GetResultsInternal projects lazily and
        /// always sets TimeSpecified, so each result carries its time as the loader and the cache
        /// key expect.
        /// </summary>
        public class WorkdayNodeEntityQuery : EntityQuery
        {
            public IEnumerable<Note> Query { get; set; }

            protected override IEnumerable<KeyValuePair<Note, WorkdayNote>> GetResultsInternal()
            {
                return Query.Select(n => QueryResult(n, new WorkdayNote{ Text = n.NoteValue, Time = n.DateTime, TimeSpecified = true}));
            }

        }
    }
}
