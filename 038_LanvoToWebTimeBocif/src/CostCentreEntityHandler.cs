/*
 * Manages cost centres as resources that can be created, renamed, deleted and listed. An entity is
 * found by its id, or by Name when that is given. CreateEntity, UpdateEntity and DeleteEntity each
 * check a global right, save or delete, and write an event log entry. Each then sets Filter.Id and
 * sends a notification with that id. GetQuery lists every cost centre, but only when the
 * SeKostnadsställen right is held.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using System.Collections;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class CostCentreEntityHandler : ManagedEntityHandler<LanvoTo.Entities.CostCentre,LanvoTo.WebTime.Bocif.CostCentre, NameIdResourceFilter>
	{
		public CostCentreEntityHandler()
		{
			// LoadByOther looks the entity up by Name. An empty or null Name gives null, so it
			// never matches on an empty name.
			Loader = new EntityLoader() { LoadById = id => QueryContext.Entities.CostCentre.Load(o => o.Id == id).FirstOrNull(),
				LoadByOther = resource => string.IsNullOrEmpty(resource.Name) ? null : QueryContext.Entities.CostCentre.Load(o => o.Name == resource.Name).FirstOrNull() };
			GetIdentifiers = resource => resource.Id;
		}

		/// <summary>
		/// Yields one key per identifier plus one for a non-empty Name. For example, Id ["5"] with
		/// Name "A" gives two keys.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(LanvoTo.WebTime.Bocif.CostCentre resource)
		{
			if (resource.Id != null)
			{
				foreach (var id in resource.Id)
				{
					yield return CacheKey("Id", id);
				}
			}

			if (!string.IsNullOrEmpty(resource.Name))
			{
				yield return CacheKey("Name", resource.Name);
			}
		}

		protected override LanvoTo.Entities.CostCentre CreateEntity(CostCentre resource)
		{
			Authorization.AssertGlobalRight(Rights.SkapaKostnadsställe);
			LanvoTo.Entities.CostCentre entity = QueryContext.Entities.CostCentre.New();
			// A missing Name throws before anything is saved.
			if (string.IsNullOrEmpty(resource.Name))
			{
				throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.CostCentre>("Name");
			}
			entity.Name = resource.Name;
			// The log entry is written only when Save returns true. Filter.Id and the notification
			// happen either way.
			if (entity.Save())
			{
				Resource.EventLog.LogEvent(string.Format("Kostnadsställe {0} skapat." , entity.Name), EventType.Information);
			}
			Filter.Id.Set(entity.Id);
			Notify.ResourceCreated(this, Filter.Id.Value);

			return entity;
		}

		protected override void UpdateEntity(CostCentre resource, LanvoTo.Entities.CostCentre entity)
		{
			// A null Name leaves the name unchanged. The log records the old and new names before
			// the old one is overwritten.
			if (resource.Name != null && entity.Name != resource.Name)
			{
				Resource.EventLog.LogEvent(string.Format("Kostnadsställe {0} har bytt namn till {1}.", entity.Name, resource.Name), EventType.Message);
				entity.Name = resource.Name;
			}

			// The change right is needed only when something changed. An unchanged update still
			// saves and notifies.
			if (entity.IsDirty())
			{
				Authorization.AssertGlobalRight(Rights.AndraKostnadsställe);
			}

			entity.Save();
			Filter.Id.Set(entity.Id);
			Notify.ResourceUpdated(this, Filter.Id.Value);
		}

		protected override void DeleteEntity(CostCentre resourceToDelete, LanvoTo.Entities.CostCentre entityToDelete)
		{
			Authorization.AssertGlobalRight(Rights.RaderaKostnadsställe);

			// The id is taken before Delete, so the notification can still carry it. The log uses
			// the resource's Name.
			Filter.Id.Set(entityToDelete.Id);
			entityToDelete.Delete();
			Resource.EventLog.LogEvent(string.Format("Kostnadsställe {0} raderat.", resourceToDelete.Name), EventType.Error);
			Notify.ResourceDeleted(this, Filter.Id.Value);
		}

		public override EntityQuery GetQuery()
		{
			if (!Authorization.TryAssertGlobalRight(Rights.SeKostnadsställen)) return EmptyQuery;
			// Load with no condition returns all cost centres, and this code applies no ordering.
			return new CostCentreQuery() { Query = QueryContext.Entities.CostCentre.Load() };
		}

		private class CostCentreQuery : EntityQuery
		{
			public IEnumerable<LanvoTo.Entities.CostCentre> Query { get; set; }

			protected override IEnumerable<KeyValuePair<LanvoTo.Entities.CostCentre, LanvoTo.WebTime.Bocif.CostCentre>> GetResultsInternal()
			{
				foreach (LanvoTo.Entities.CostCentre entity in Query)
				{
					LanvoTo.WebTime.Bocif.CostCentre resource = new LanvoTo.WebTime.Bocif.CostCentre()
					{
						Id = IdentifierTransformations.ToIdentifierArray(entity.Id),
						Name = entity.Name
					};
					yield return new KeyValuePair<LanvoTo.Entities.CostCentre, LanvoTo.WebTime.Bocif.CostCentre>(entity, resource);
				}
			}
		}
	}
}
