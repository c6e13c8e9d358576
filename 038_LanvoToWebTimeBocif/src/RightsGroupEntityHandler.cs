/*
 * Maps role entities to RightsGroup resources. The constructor sets up loaders that find a role by
 * id, by external id or by name, and handlers for its external identifiers, which are stored as
 * RoleExternalId rows. Create and update write the role's name and usage flags, then store each
 * granted or denied right as a RoleGrantedAttribute row marked by its Denied flag. Delete removes
 * those rows before the role itself. GetQuery checks read rights and returns a
 * RightsGroupEntityQuery, which joins roles with their attribute rows by role id to build
 * resources. Write paths assert a global role right before changing data and send a change
 * notification.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;
	using System.Collections.Generic;

	using PRITANEX.Collections;
	using PRITANEX.Shared.Orm;
	using LanvoTo.Entities;

	/// <summary>
	/// An <see cref="EntityHandler{TEntity,TResource,TResourceFilter}"/> for <see cref="LanvoTo.Entities.Role">Roles</see> operated on as <see cref="RightsGroup">RightsGroups</see>.
	/// </summary>
	public class RightsGroupEntityHandler : ManagedEntityHandler<LanvoTo.Entities.Role, RightsGroup, NameIdResourceFilter>
	{
		/// <summary>
		/// Include passed to the role loads in the loaders and in GetQuery, so the external id
		/// relation and its external system are loaded with each role.
		/// </summary>
		private Include<LanvoTo.Entities.Role.Operands> include = new Include<LanvoTo.Entities.Role.Operands>(i => (EntityOperands) i.RoleExternalIdOrNullByRole & (EntityOperands) i.RoleExternalIdOrNullByRole.ExternalSystemOrNull);

		/// <summary>
		/// Initializes a new instance of the <see cref="RightsGroupEntityHandler"/> class.
		/// </summary>
		public RightsGroupEntityHandler()
		{
			// LoadById and LoadByOther return the first match or null; LoadByExternalId returns
			// every role whose external identifier is in the given set.
			this.Loader = new EntityLoader
				{
					LoadById = (id) => QueryContext.Entities.Role.Load(o => o.Id == id, this.include).FirstOrNull(),
					LoadByExternalId = (ids) => QueryContext.Entities.Role.Load(o => o.RoleExternalIdOrNullByRole.ExternalIdentifierIn(ids), this.include),
					LoadByOther = (resource) =>
						{
							// Without a name there is nothing else to match on, so the lookup
							// gives no role rather than querying on an empty name.
							if (string.IsNullOrEmpty(resource.Name))
							{
								return null;
							}

							return QueryContext.Entities.Role.Load(o => o.Name == resource.Name, this.include).FirstOrNull();
						}
				};

			this.GetIdentifiers = resource => resource.Id;

			// External identifiers live in RoleExternalId rows keyed by role and external system;
			// Current reports each row with the system's name as its source.
			this.ExternalIdentifiers = new ExternalIdentifierHandler
				{
					Current = entity => entity.RoleExternalIdByRole.Select(e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),
					Load = (id, system) => QueryContext.Entities.RoleExternalId.LoadSingleOrNull(o => o.ExternalId == id && o.ExternalSystemId == system),
					Delete = (entity, system) => QueryContext.Entities.RoleExternalId.Delete(o => o.RoleId == entity.Id.Value && o.ExternalSystemId == system),
					Create = (entity, id, system) =>
						{
							// The row is added through the role's own collection and tied to
							// entity.Id.Value, so the role must already have an id.
							var externalId = entity.RoleExternalIdByRole.New();
							externalId.ExternalSystem = system;
							externalId.ExternalId = id;
							externalId.RoleId = entity.Id.Value;
							externalId.Save();
						}
				};
		}

		/// <summary>
		/// Gets the cache keys.
		/// </summary>
		/// <param name="resource">The resource.</param>
		/// <returns>Returns an enumerable of all cache keys that should be cleared on update.</returns>
		protected override IEnumerable<string> GetCacheKeys(RightsGroup resource)
		{
			// One key per identifier plus one for the name; a resource with two identifiers and
			// the name "Admin" yields three keys.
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

		/// <summary>
		/// Creates the entity.
		/// </summary>
		/// <param name="rightsGroup">The rights group.</param>
		/// <returns>Returns the created <see cref="Role"/> entity.</returns>
		protected override Role CreateEntity(RightsGroup rightsGroup)
		{
			// The right is checked before any row is written, so a refused caller leaves nothing
			// behind.
			Authorization.AssertGlobalRight(RightsAttribute.Role_Create);

			// A name is the only required field; ValueMissingException reports it as "Name".
			if (string.IsNullOrEmpty(rightsGroup.Name))
			{
				throw ValueMissingException.ForResource<RightsGroup>("Name");
			}

			var roleEntity = QueryContext.Entities.Role.New(new Include<LanvoTo.Entities.Role.Operands>(i => (EntityOperands) i.RoleExternalIdOrNullByRole));
			roleEntity.Name = rightsGroup.Name;
			// ToEntityType turns a null or empty array into 0, a role with no usage flags.
			roleEntity.Usage = rightsGroup.Usages.ToEntityType();
			// The role is saved first because each rights row below needs its id.
			roleEntity.Save();

			// Each right is stored as one row with Denied false, its attribute id looked up
			// through the attribute cache; a null list adds no rows.
			if (rightsGroup.Granted != null)
			{
				foreach (var right in rightsGroup.Granted)
				{
					var grantedRight = QueryContext.Entities.RoleGrantedAttribute.New();
					grantedRight.RoleId = roleEntity.Id.Value;
					grantedRight.Denied = false;
					grantedRight.AttributeId = QueryContext.AttributeCache.GetIdFromAttribute(right);
					grantedRight.Save();
				}
			}

			if (rightsGroup.Denied != null)
			{
				foreach (var right in rightsGroup.Denied)
				{
					var deniedRight = QueryContext.Entities.RoleGrantedAttribute.New();
					deniedRight.RoleId = roleEntity.Id.Value;
					deniedRight.Denied = true;
					deniedRight.AttributeId = QueryContext.AttributeCache.GetIdFromAttribute(right);
					deniedRight.Save();
				}
			}

			// Log and notify
			Resource.EventLog.LogEvent(string.Format("Roll {0} skapad.", roleEntity.Name), EventType.Information);
			// Sent only after the role and all its rights rows have been saved.
			Notify.ResourceCreated<Role, RightsGroup, NameIdResourceFilter>(this, roleEntity.Id.Value);

			return roleEntity;
		}

		/// <summary>
		/// Updates the entity.
		/// </summary>
		/// <param name="resource">The resource.</param>
		/// <param name="entity">The entity.</param>
		protected override void UpdateEntity(RightsGroup resource, Role entity)
		{
			// A null name means "leave unchanged"; a value is only assigned when it differs, so
			// IsDirty below reflects real changes.
			if (resource.Name != null && resource.Name != entity.Name)
			{
				entity.Name = resource.Name;
			}

			// A null array keeps the current usage, but an empty array converts to 0 and clears
			// all flags.
			if (resource.Usages != null && resource.Usages.ToEntityType() != entity.Usage)
			{
				entity.Usage = resource.Usages.ToEntityType();
			}

			// Role_Update is only asserted when a field changed, so sending an unchanged resource
			// needs no update right.
			if (entity.IsDirty())
			{
				Authorization.AssertGlobalRight(RightsAttribute.Role_Update);
				Resource.EventLog.LogEvent(string.Format("Roll {0} ändrad.", entity.Name), EventType.Modification);
				entity.Save();
			}

			// If either list is present, both sets of rows are replaced. Example: Granted null and
			// Denied [X] removes all granted rows and leaves X as the only denied right.
			if (resource.Granted != null || resource.Denied != null)
			{
				Authorization.AssertGlobalRight(RightsAttribute.Role_Update);

				QueryContext.Entities.RoleGrantedAttribute.Delete(r => r.RoleId == entity.Id.Value && r.Denied == false);
				if (resource.Granted != null)
				{
					foreach (var right in resource.Granted)
					{
						var grantedRight = QueryContext.Entities.RoleGrantedAttribute.New();
						grantedRight.RoleId = entity.Id.Value;
						grantedRight.Denied = false;
						grantedRight.AttributeId = QueryContext.AttributeCache.GetIdFromAttribute(right);
						grantedRight.Save();
					}
				}

				QueryContext.Entities.RoleGrantedAttribute.Delete(r => r.RoleId == entity.Id.Value && r.Denied == true);
				if (resource.Denied != null)
				{
					foreach (var right in resource.Denied)
					{
						var deniedRight = QueryContext.Entities.RoleGrantedAttribute.New();
						deniedRight.RoleId = entity.Id.Value;
						deniedRight.Denied = true;
						deniedRight.AttributeId = QueryContext.AttributeCache.GetIdFromAttribute(right);
						deniedRight.Save();
					}
				}
			}

			// Sent on every update, even when nothing was written.
			Notify.ResourceUpdated<Role, RightsGroup, NameIdResourceFilter>(this, entity.Id.Value);
		}

		/// <summary>
		/// Deletes the entity.
		/// </summary>
		/// <param name="resourceToDelete">The resource to delete.</param>
		/// <param name="entity">The entity.</param>
		protected override void DeleteEntity(RightsGroup resourceToDelete, Role entity)
		{
			Authorization.AssertGlobalRight(RightsAttribute.Role_Delete);

			// The id is kept in the filter so the notification below can still read it after the
			// entity is deleted.
			this.Filter.Id.Set(entity.Id.Value);

			// Rights rows reference the role by RoleId and are removed before the role itself.
			QueryContext.Entities.RoleGrantedAttribute.Delete(o => o.RoleId == entity.Id.Value);

			entity.Delete();
			// The log message uses the resource's name, not the entity's.
			Resource.EventLog.LogEvent(string.Format("Roll {0} raderad.", resourceToDelete.Name), EventType.Deletion);

			Notify.ResourceDeleted<Role, RightsGroup, NameIdResourceFilter>(this, this.Filter.Id.Value);
		}

		/// <summary>
		/// Gets an <see cref="EntityHandler{TEntity,TResource,TResourceFilter}.EntityQuery"/>.
		/// </summary>
		/// <returns>Returns an <see cref="EntityHandler{TEntity,TResource,TResourceFilter}.EntityQuery"/> with the <see cref="Role"/> entities.</returns>
		public override EntityHandler<Role, RightsGroup, NameIdResourceFilter>.EntityQuery GetQuery()
		{
			// A caller without the read right gets an empty result instead of an exception.
			if (!Authorization.TryAssertGlobalRight(RightsAttribute.Role_Read))
			{
				return EmptyQuery;
			}

			// Starts from all roles and all attribute rows; only the Id filter below narrows the
			// role set.
			var query = new RightsGroupEntityQuery
			{
				Query = QueryContext.Entities.Role.Load(null, this.include),
				AttributeQuery = QueryContext.Entities.RoleGrantedAttribute.Load(),
			};

			// The first parameter's key is parsed as an employee id and its value names an
			// employee right. Example: {"42": "Contract_Read"} checks Contract_Read for employee
			// 42. A non-numeric key makes int.Parse throw.
			if (this.Filter.HasParameters)
			{
				var key = this.Filter.Parameters.Values.First();
				var employeeId = int.Parse(this.Filter.Parameters.Keys.FirstOrNull());
				// A right name not listed here passes unchecked and the full query is returned.
				switch (key)
				{
					case "RegistrationReason_Read":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.RegistrationReason_Read))
						{
							return EmptyQuery;
						}

						break;
					case "Contract_Read":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.Contract_Read))
						{
							return EmptyQuery;
						}

						break;
					case "Deviation_Read":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.Deviation_Read))
						{
							return EmptyQuery;
						}

						break;
					case "DeviationEntry_Create":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.DeviationEntry_Create))
						{
							return EmptyQuery;
						}

						break;
					case "DeviationExit_Create":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.DeviationExit_Create))
						{
							return EmptyQuery;
						}

						break;
					case "DeviationFullDayAbsence_Create":
						if (!Authorization.TryAssertEmployeeRight(employeeId, RightsAttribute.DeviationFullDayAbsence_Create))
						{
							return EmptyQuery;
						}

						break;
				}

				// With parameters, the query is returned without applying Filter.Id.
				return query;
			}

			// Replaces the query that loads all roles with a load of the single requested role;
			// AttributeQuery still covers every role.
			if (this.Filter.Id.HasValue)
			{
				query.Query = QueryContext.Entities.Role.Load(o => o.Id == this.Filter.Id.Value, this.include);
			}

			return query;
		}

		/// <summary>
		/// Represent a queried set of <see cref="RightsGroup">RightsGroups</see>.
		/// </summary>
		public class RightsGroupEntityQuery : EntityHandler<Role, RightsGroup, NameIdResourceFilter>.EntityQuery
		{
			/// <summary>
			/// Gets or sets the query.
			/// </summary>
			public IEnumerable<Role> Query
			{
				get;
				set;
			}

			/// <summary>
			/// Gets or sets the attribute query.
			/// </summary>
			public IEnumerable<RoleGrantedAttribute> AttributeQuery
			{
				get;
				set;
			}

			/// <summary>
			/// Gets the results.
			/// </summary>
			/// <returns>Returns an <see cref="Role"/> entity together with the corresponding <see cref="RightsGroup"/> resource that can be stored in the cache.</returns>
			protected override IEnumerable<KeyValuePair<Role, RightsGroup>> GetResultsInternal()
			{
				// Roles are listed once and attribute rows are indexed by RoleId, so each role
				// finds its rows by lookup; a role with no rows gets an empty sequence.
				var roles = Query.ToList();
				var attributes = AttributeQuery.Index(a => a.RoleId);
				// Whether the caller holds RightsGroup_ReadWrite is passed to ToIdentifierArray.
				// Attribute ids the cache does not define are left out of Granted and Denied.
				return roles.Select(r => QueryResult(
					r,
					new RightsGroup
					{
						Id = r.ToIdentifierArray(eid => eid.RoleExternalIdByRole, e => e.ExternalId, s => s.ExternalSystem.Name, Authorization.TryAssertGlobalRight(RightsAttribute.RightsGroup_ReadWrite)),
						Name = r.Name,
						Usages = r.Usage.ToResourceType(),
						Granted = attributes.GetEnumerableOrEmpty(r.Id.Value).Where(a => !a.Denied && QueryContext.AttributeCache.IsDefined(a.AttributeId)).Select(a => QueryContext.AttributeCache.GetAttributeFromId(a.AttributeId)).ToList().ToArray(),
						Denied = attributes.GetEnumerableOrEmpty(r.Id.Value).Where(a => a.Denied && QueryContext.AttributeCache.IsDefined(a.AttributeId)).Select(a => QueryContext.AttributeCache.GetAttributeFromId(a.AttributeId)).ToList().ToArray()
					}));
			}
		}
	}
}
