/*
 * Maps reason groups between the ORM entity and the RegistrationReasonGroup resource through the
 * ManagedEntityHandler base. The constructor supplies the loaders and identifier getter, and the
 * base calls the cache-key, create, update and delete overrides. Each write checks a global right,
 * saves, logs an event and notifies. It then sets Filter.Id to the group's id before passing the
 * nested reasons to the RegistrationReason handler. GetQuery returns a query that pairs each group
 * with its reasons, indexed by ReasonGroupId.
 */
using System.Collections.Generic;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;

namespace LanvoTo.WebTime.Bocif
{
	public class RegistrationReasonGroupEntityHandler : ManagedEntityHandler<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>
	{
		/// <summary>
		/// Loading by id also fetches the group's related reasons.
		/// </summary>
		private Include<ReasonGroup.Operands> include = new Include<ReasonGroup.Operands>(i => i.RegistrationReasonOrNullByReasonGroup);

		public RegistrationReasonGroupEntityHandler()
		{
			Loader = new EntityLoader
			{
				LoadById = id => QueryContext.Entities.ReasonGroup.Load(o => o.Id == id, include).FirstOrNull(),
				LoadByOther = r => !string.IsNullOrEmpty(r.Name) ? QueryContext.Entities.ReasonGroup.LoadSingleOrNull(o => o.Name == r.Name) : null
			};

			GetIdentifiers = resource => resource.Id;
		}

		/// <summary>
		/// Yields one key per identifier plus one for the name, so a resource with neither yields
		/// no keys.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(RegistrationReasonGroup resource)
		{
			if(resource.Id != null)
			{
				foreach(Identifier id in resource.Id)
				{
					yield return CacheKey("Id", id);
				}
			}

			if(resource.Name != null)
			{
				yield return CacheKey("Name", resource.Name);
			}
		}

		protected override ReasonGroup CreateEntity(RegistrationReasonGroup resource)
		{
			// Checked before any entity is created, so a caller without the right gets nothing.
			Authorization.AssertGlobalRight(RightsAttribute.RegistrationReasonGroupCreate);

			ReasonGroup group = QueryContext.Entities.ReasonGroup.New();

			if(string.IsNullOrEmpty(resource.Name))
			{
				// Thrown before Save, so the new entity is not persisted.
				throw ValueMissingException.ForResource<RegistrationReasonGroup>("Name");
			}

			group.Name = resource.Name;
			if(string.IsNullOrEmpty(resource.Text))
			{
				group.Text = "<saknas>";
			}
			else
			{
				group.Text = resource.Text;
			}

			// An unset function becomes NotSet, and an unmapped one throws before Save.
			group.ReasonGroupFunction = resource.FunctionSpecified ? resource.Function.ToEntity() : ReasonGroupFunction.NotSet;
			group.Save();

			// The new id exists only after Save, and it is set here before the reasons are
			// created.
			Filter.Id.Set(group.Id);

			Notify.ResourceCreated(this, group.Id.Value);
			Resource.EventLog.LogEvent(string.Format("Registreringskodgrupp {0} skapad.", group.Name), EventType.Create);

			Resource.RegistrationReason.CreateCollection(resource.Reason);

			return group;
		}

		protected override void UpdateEntity(RegistrationReasonGroup resource, ReasonGroup entity)
		{
			if(resource.Name != null && resource.Name != entity.Name)
			{
				entity.Name = resource.Name;
			}
			if(resource.Text != null && resource.Text != entity.Text)
			{
				entity.Text = resource.Text;
			}
			// Fields are assigned only when they differ, so an unchanged resource leaves the
			// entity clean.
			if(resource.FunctionSpecified && entity.ReasonGroupFunction != resource.Function.ToEntity())
			{
				entity.ReasonGroupFunction = resource.Function.ToEntity();
			}

			// The edit right is required only if something changed, so resending the stored name
			// and text passes without it.
			if(entity.IsDirty())
			{
				Authorization.AssertGlobalRight(RightsAttribute.RegistrationReasonGroupEdit);
			}

			// Logging and notification happen only when Save returns true.
			if(entity.Save())
			{
				Resource.EventLog.LogEvent(string.Format("Registreringskodgrupp {0} ändrad.", entity.Name), EventType.Update);
				Notify.ResourceUpdated(this, entity.Id.Value);
			}

			// This runs whether or not the group changed, so nested reasons are always updated.
			Filter.Id.Set(entity.Id);
			Resource.RegistrationReason.UpdateCollection(resource.Reason);
		}

		protected override void DeleteEntity(RegistrationReasonGroup resourceToDelete, ReasonGroup entityToDelete)
		{
			// Deletion needs the edit right, since there is no separate delete right.
			Authorization.AssertGlobalRight(RightsAttribute.RegistrationReasonGroupEdit);

			// The id is stored before deletion and is later read back from Filter for the
			// notification.
			Filter.Id.Set(entityToDelete.Id.Value);
			entityToDelete.Delete();

			Resource.EventLog.LogEvent(string.Format("Registreringskodgrupp {0} raderad.", resourceToDelete.Name), EventType.Delete);
			Notify.ResourceDeleted(this, Filter.Id.Value);
		}

		public override EntityQuery GetQuery()
		{
			// With no view right the result is an empty query, not an exception.
			if(!Authorization.TryAssertGlobalRight(RightsAttribute.RegistrationReasonGroupView))
			{
				return EmptyQuery;
			}

			RegistrationReasonGroupEntityQuery query = new RegistrationReasonGroupEntityQuery();

			// Only the exact value "true" counts, and it skips the contract filter.
			if(Filter.HasParameters && Filter.Parameters.ContainsKey("import") && Filter.Parameters["import"] == "true")
			{
				query.Query = QueryContext.Entities.ReasonGroup.Load(
					null, s => s.Name.Ascending() | s.RegistrationReasonOrNullByReasonGroup.Position.Ascending() |
					          s.RegistrationReasonOrNullByReasonGroup.Text.Ascending(),
					i => i.RegistrationReasonOrNullByReasonGroup);

				query.RegistrationReasonQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.RegistrationReason, RegistrationReason, NameResourceFilter>(Resource.RegistrationReason);

				return query;
			}

			int? contractId = QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>(Resource.Contract).Id;

			if(contractId != null)
			{
				// Groups linked to the contract come first in the order given by the link's
				// Position, then by name.
				query.Query = QueryContext.Entities.ReasonGroup.Load(o => o.Contract2ReasonGroupOrNullByReasonGroup.ContractId == contractId.Value,
					s => s.Contract2ReasonGroupOrNullByReasonGroup.Position.Ascending() | s.Name.Ascending() | s.RegistrationReasonOrNullByReasonGroup.Position.Ascending() |
					     s.RegistrationReasonOrNullByReasonGroup.Text.Ascending(),
					i => i.RegistrationReasonOrNullByReasonGroup);
			}
			else
			{
				query.Query = QueryContext.Entities.ReasonGroup.Load(
					null, s => s.Name.Ascending() | s.RegistrationReasonOrNullByReasonGroup.Position.Ascending() |
					          s.RegistrationReasonOrNullByReasonGroup.Text.Ascending(),
					i => i.RegistrationReasonOrNullByReasonGroup);
			}

			query.RegistrationReasonQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.RegistrationReason, RegistrationReason, NameResourceFilter>(Resource.RegistrationReason);

			return query;
		}

		public class RegistrationReasonGroupEntityQuery : EntityQuery
		{
			public IEnumerable<ReasonGroup> Query { get; set; }
			public EntityHandler<LanvoTo.Entities.RegistrationReason, RegistrationReason, NameResourceFilter>.EntityQuery RegistrationReasonQuery { get; set; }

			protected override IEnumerable<KeyValuePair<ReasonGroup, RegistrationReasonGroup>> GetResultsInternal()
			{
				List<ReasonGroup> groups = Query.ToList();

				// Reasons are indexed by their group id, so groups without reasons get an empty
				// array.
				ListDictionary<int, RegistrationReason> reasons = RegistrationReasonQuery.GetIndexedResultsOrNull<int, LanvoTo.Entities.RegistrationReason, RegistrationReason, NameResourceFilter>(r => r.ReasonGroupId);

				return groups.Select(g => QueryResult(g, new RegistrationReasonGroup
				{
					Id = g.Id.Value.ToIdentifierArray(),
					Name = g.Name,
					Text = g.Text,
					Function = g.ReasonGroupFunction.ToResource(),
					FunctionSpecified = true,
					Reason = reasons.GetArrayOrEmpty(g.Id.Value)
				}));
			}
		}
	}
}
