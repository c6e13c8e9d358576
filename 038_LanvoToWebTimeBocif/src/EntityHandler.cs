/*
 * Generic base classes for handlers that pair stored entities (E) with resources (R) and carry a
 * filter object (F). EntityHandler exposes a query whose results are entity-resource pairs, and it
 * throws NotSupportedException for every write that a subclass does not override. Its non-generic
 * IEntityHandler members cast objects to R and forward to the typed methods. ManagedEntityHandler
 * implements those writes. Each public operation pushes the handler onto QueryContext.ViewFilter
 * for its duration, then finds the target entity first in a per-handler-type cache keyed by
 * GetCacheKeys strings, then through Loader. It then creates or updates the entity through
 * overridable hooks, syncs external identifiers and caches the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

using EmployeeGroup = LanvoTo.Entities.EmployeeGroup;
using ExternalSystem = LanvoTo.Entities.ExternalSystem;
using IExternalIdentifierEntity = LanvoTo.Entities.IExternalIdentifierEntity;
using Role = LanvoTo.Entities.Role;

using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
	// ----------------------------------------------------------------------

	/// <summary>
	/// The base class for readonly entity handlers.
	/// </summary>
	public abstract class EntityHandler<E, R, F> : IEntityHandler
		where R : class
		where F : ResourceFilter, new()
	{
		protected EntityHandler()
		{
			// Built through the new() constraint so WithFilter and the IEntityHandler filter
			// members can use it without a null check.
			this.Filter = new F();
		}

		public virtual F Filter { get; protected set; }

		// -------------------------------------------------------------------

        public abstract class EntityQuery : IEntityQuery
        {
            /// <summary>
            /// The node is only installed in QueryContext.ViewFilter.Current while GetResults
            /// advances the inner enumerator; without this call the ambient filter is left
            /// untouched.
            /// </summary>
            public void SetViewFilter(ViewFilterNode filterNode)
            {
                this.filterNode = filterNode;
            }

            /// <summary>
            /// Implementing classes must override this for executing the EntityQuery.
            /// </summary>
			protected abstract IEnumerable<KeyValuePair<E, R>> GetResultsInternal();

			/// <summary>
            /// Materializes the EntityQuery and returns the Entity-Resource pairs as an IEnumerable.
            /// NOTE: The Entity element in the KeyValuePair must be an ID or other identifier that
            /// uniquely identifies the entity and is NOT IEnumerable.
            /// </summary>
			public IEnumerable<KeyValuePair<E, R>> GetResults()
            {
                // Remembered so it can be restored after every step, which keeps the consumer's
                // own code between yields running under its outer filter instead of this query's.
                var current = QueryContext.ViewFilter.Current;
                IEnumerator<KeyValuePair<E, R>> results = null;

                try
                {
                    if(filterNode != null)
                    {
                        // Installed before GetEnumerator so any work GetResultsInternal does when
                        // called already sees this query's filter.
                        QueryContext.ViewFilter.Current = filterNode;
                    }

                    results = GetResultsInternal().GetEnumerator();

                    // The filter is set and restored around each MoveNext rather than around the
                    // whole loop, because a yield inside the swapped region would leak this filter
                    // to the caller.
                    while (true)
                    {
                        KeyValuePair<E, R> item;

                        try
                        {
                            if (filterNode != null)
                            {
                                QueryContext.ViewFilter.Current = filterNode;
                            }

                            if (!results.MoveNext())
                                break;

                            item = results.Current;
                        }
                        finally
                        {
                            if (filterNode != null)
                            {
                                QueryContext.ViewFilter.Current = current;
                            }
                        }

                        // Yielded only after the finally above has put the caller's filter back.
                        yield return item;
                    }
                }
                finally
                {
                    // Runs on normal completion, on break, or when the consumer disposes early, so
                    // the inner iterator is always released once it was obtained.
                    if (results != null)
                        results.Dispose();
                }
            }

			/// <summary>
			/// Lazy projection: each enumeration runs GetResults again and thus reruns the query.
			/// </summary>
			public virtual IEnumerable<R> GetResources()
            {
                foreach (var pair in GetResults())
                    yield return pair.Value;
            }

			public R[] GetResourceArray()
            {
                // Materializes the whole query at once.
                return GetResources().ToList().ToArray();
            }

			/// <summary>
			/// The key selector sees only the entity half of each pair, which is why the summary
			/// above asks for an identifier there.
			/// </summary>
			public virtual IListDictionary<K, R> GetIndexedResults<K>(Func<E, K> keySelector)
            {
                return GetResults().Index(o => keySelector(o.Key), o => o.Value);
            }

			public virtual IListDictionary<K, V> GetIndexedResults<K, V>(Func<E, K> keySelector, Func<KeyValuePair<E, R>, V> valueSelector)
            {
                return GetResults().Index(o => keySelector(o.Key), o => valueSelector(o));
            }

			public virtual IDictionary<K, R> GetIndexedDistinctResults<K>(Func<E, K> keySelector)
            {
                return GetResults().IndexDistinct(o => keySelector(o.Key), o => o.Value);
            }

			/// <summary>
			/// Each entity may supply several keys, so one resource can be indexed under more than
			/// one key.
			/// </summary>
			public virtual IListDictionary<K, R> GetIndexedKeySetResults<K>(Func<E, IEnumerable<K>> keySelector)
            {
                return GetResults().IndexKeySet(o => keySelector(o.Key), o => o.Value);
            }

			protected KeyValuePair<E, R> QueryResult(E key, R value)
			{
				return new KeyValuePair<E, R>(key, value);
			}

			/// <summary>
			/// Because R is a reference type, R[] converts to object[] by array covariance without
			/// copying elements.
			/// </summary>
			object[] IEntityQuery.GetResults()
            {
                return GetResourceArray();
            }

            private ViewFilterNode filterNode;
        }

		// -------------------------------------------------------------------

		public virtual EntityQuery GetQuery()
		{
			// Also reached through IEntityHandler.GetQuery, so a handler that does not override
			// this cannot be queried at all.
			throw new NotSupportedException();
		}

		private class EmptyEntityQuery : EntityQuery
		{
			protected override IEnumerable<KeyValuePair<E, R>> GetResultsInternal()
			{
				return empty;
			}

			/// <summary>
			/// One shared empty array serves every instance, since it is never written.
			/// </summary>
			private static KeyValuePair<E, R>[] empty = { };
		}

		protected EntityQuery EmptyQuery
		{
			// A new instance per access, so SetViewFilter on one empty query does not affect
			// another.
			get { return new EmptyEntityQuery(); }
		}

		public virtual int CreateActivity(R resource)
		{
			// Every write method here throws unless overridden; ManagedEntityHandler overrides all
			// of them.
			throw new NotSupportedException();
		}

		public virtual int Create(R resource)
		{
			throw new NotSupportedException();
		}

		public virtual int CreateOrUpdate(R resource)
		{
			throw new NotSupportedException();
		}

		public virtual int Update(R resource)
		{
			throw new NotSupportedException();
		}

		public virtual int Update(R resourceToUpdate, R resource)
		{
			throw new NotSupportedException();
		}

		public virtual void Delete(R resourceToDelete)
		{
			throw new NotSupportedException();
		}

		public virtual void CreateCollection(IEnumerable<R> resources)
		{
		}

		public virtual void UpdateCollection(IEnumerable<R> resources)
		{
		}

		public virtual void DeleteCollection()
		{
		}

		/// <summary>
		/// Convenience for calling the Action delegate on the resource filter. Can be used if no customizations of the filter is needed.
		/// </summary>
		public EntityHandler<E, R, F> WithFilter(Action<F> filter)
		{
			// Mutates the existing Filter in place and returns the same handler so calls can be
			// chained.
			filter(this.Filter);
			return this;
		}

		void IEntityHandler.ApplyFilter(string filter)
		{
			// A null or empty string leaves the filter unchanged.
			if (!string.IsNullOrEmpty(filter))
			{
				//just apply the filter
				this.Filter.AssignFromString(filter);
			}
		}

		void IEntityHandler.ApplyParameters(string[] parameters)
		{
			// A null or empty array leaves the filter unchanged.
			if (parameters != null && parameters.Count() > 0)
			{
				this.Filter.AddParameters(parameters);
			}
		}

		Type IEntityHandler.ResourceType
		{
			get { return typeof(R); }
		}

		IEntityQuery IEntityHandler.GetQuery()
		{
			return GetQuery();
		}

		int IEntityHandler.Create(object resource)
		{
			// A non-R object raises InvalidCastException; null passes through as null because R is
			// a class.
			return Create((R)resource);
		}

		int IEntityHandler.CreateActivity(object resource)
		{
			return CreateActivity((R)resource);
		}

		int IEntityHandler.CreateOrUpdate(object resource)
		{
			return CreateOrUpdate((R)resource);
		}

		int IEntityHandler.Update(object resource)
		{
			return Update((R)resource);
		}

		void IEntityHandler.Delete(object resource)
		{
			Delete((R)resource);
		}

		void IEntityHandler.CreateOrUpdateCollection(IEnumerable resources)
		{
			// OfType drops null elements and any that are not R. In ManagedEntityHandler this path
			// creates or updates each item.
			CreateCollection(resources.OfType<R>());
		}

		void IEntityHandler.DeleteCollection()
		{
			DeleteCollection();
		}

		ResourceFilter IEntityHandler.Filter
		{
			get { return Filter; }
		}
	}

	// ----------------------------------------------------------------------

	/// <summary>
	/// The base class for read-write entity handlers with built-in caching and duplicate identification.
	/// </summary>
	public abstract class ManagedEntityHandler<E, R, F> : EntityHandler<E, R, F>
		where E : class
		where R : class
		where F : ResourceFilter, new()
	{
		protected int? CollectionPosition { get; set; }

		public override void CreateCollection(IEnumerable<R> resources)
		{
			// Null input does nothing, not even pushing the handler.
			if (resources != null)
			{
				// The using block pops the handler even if an item throws.
				using (PushCurrent())
				{
					// Zero-based index of the item being processed, readable by overridden hooks;
					// null outside collection operations.
					CollectionPosition = 0;

					foreach (R resource in resources)
					{
						// Both creation and update are allowed, so each item is upserted.
						CreateOrUpdateInternal(null, resource, true, true);
						CollectionPosition = CollectionPosition + 1;
					}

					CollectionPosition = null;
				}
			}
		}

		public override void UpdateCollection(IEnumerable<R> resources)
		{
			if (resources != null)
			{
				using (PushCurrent())
				{
					// items maps each cache key to a current resource; available holds current
					// resources not yet matched, and whatever remains at the end is deleted.
					var items = new Dictionary<string, R>();
					var available = new HashSet<R>();

					{
						// Materialized before any write so the changes below cannot disturb the
						// enumeration.
						List<KeyValuePair<E, R>> current = GetQuery().GetResults().ToList();

						foreach (var pair in current)
						{
							// index the current resources by their cache keys
							AddAllCacheKeys(items, pair.Value, true);

							// cache the deleteable candidates
							StoreInCache(pair.Value, pair.Key);
							available.Add(pair.Value);
						}
					}

					CollectionPosition = 0;

					foreach (var resource in resources)
					{
						R existing;

						// Example: current A with key k1 and B with k2, incoming items keyed k1
						// and k3: k1 updates A, k3 is created, and B is deleted. A miss is created
						// with update disallowed, so if Loader still finds the item in the
						// database, ResourceAlreadyExistsException is thrown.
						if (TryFindAnyCacheKey(items, resource, out existing, false))
						{
							// only update existing resources
							CreateOrUpdateInternal(null, resource, false, true);
							// existing is the very object placed in items, so the set finds it and
							// it is spared from deletion.
							available.Remove(existing);
						}
						else
						{
							// allow creation for new resources
							CreateOrUpdateInternal(null, resource, true, false);
						}

						CollectionPosition = CollectionPosition + 1;
					}

					CollectionPosition = null;

					// Deletions run only after every incoming item has been handled.
					foreach (var toDelete in available)
					{
						DeleteInternal(toDelete);
					}
				}
			}
		}

		public override void DeleteCollection()
		{
			using (PushCurrent())
			{
				DeleteEntities();
			}
		}

		public override int CreateActivity(R resource)
		{
			using (PushCurrent())
			{
				// The activity variant skips the database lookup; see
				// CreateOrUpdateInternalActivity.
				return CreateOrUpdateInternalActivity(null, resource, true, false);
			}
		}

		public override int Create(R resource)
		{
			using (PushCurrent())
			{
				// Create only: a found entity raises ResourceAlreadyExistsException.
				return CreateOrUpdateInternal(null, resource, true, false);
			}
		}

		public override int CreateOrUpdate(R resource)
		{
			using (PushCurrent())
			{
				return CreateOrUpdateInternal(null, resource, true, true);
			}
		}

		public override int Update(R resource)
		{
			using (PushCurrent())
			{
				// Update only: a missing entity raises ResourceDoesNotExistException.
				return CreateOrUpdateInternal(null, resource, false, true);
			}
		}

		public override int Update(R resourceToUpdate, R resource)
		{
			using (PushCurrent())
			{
				// resourceToUpdate identifies the target while resource supplies the new values,
				// so identifying fields can change.
				return CreateOrUpdateInternal(resourceToUpdate, resource, false, true);
			}
		}

		public override void Delete(R resourceToDelete)
		{
			using (PushCurrent())
			{
				DeleteInternal(resourceToDelete);
			}
		}

		public class ExternalIdentifierHandler
		{
			/// <summary>
			/// Given an identifier value and an external system id, returns the stored identifier
			/// or null.
			/// </summary>
			public Func<string, int, IExternalIdentifierEntity> Load { get; set; }
			public Action<E, string, ExternalSystem> Create { get; set; }
			public Action<E, int> Delete { get; set; }
			/// <summary>
			/// Yields the identifiers the entity already has; compared with Contains when syncing.
			/// </summary>
			public Func<E, IEnumerable<Identifier>> Current { get; set; }
		}

		protected Func<R, Identifier[]> GetIdentifiers;
		protected ExternalIdentifierHandler ExternalIdentifiers;

		public class EntityLoader
		{
			/// <summary>
			/// Used when the resource's identifiers map to an internal id; a null result raises
			/// ResourceDoesNotExistException.
			/// </summary>
			public Func<int, E> LoadById { get; set; }

			/// <summary>
			/// Must yield at most one entity; more raises a duplicate error.
			/// </summary>
			public Func<IEnumerable<Identifier>, IEnumerable<E>> LoadByExternalId { get; set; }

			/// <summary>
			/// Fallback used when no id-based lookup returned an entity.
			/// </summary>
			public Func<R, E> LoadByOther { get; set; }
		}

		protected EntityLoader Loader;

		protected int CreateOrUpdateInternal(R resourceToUpdate, R resource, bool allowCreate, bool allowUpdate)
		{
			// load the instance that is to be updated, otherwise use the resource itself as an instance
			// this is to be able to identify what is being updated in cases where identifiers might
			// be part of the resource
			if (resourceToUpdate == null)
				resourceToUpdate = resource;

			// The cache is probed with resourceToUpdate's keys, the same keys the entity is stored
			// under at the end.
			E instance = TryLoadFromCache(resourceToUpdate);

			// do a second lookup through database if not found in cache
			if (instance == null)
			{
				instance = TryLoadFromDatabase(resourceToUpdate);
			}

			// Runs after lookup but before any write; the default does nothing.
			VerifyResource(resource);

			// Captured before CreateEntity replaces the null instance, so identifier syncing knows
			// the entity is new.
			bool isNew = instance == null;

			if (instance == null)
			{
				if (allowCreate)
					instance = CreateEntity(resource);
				else
					throw ResourceDoesNotExistException.Create<R>();
			}
			else
			{
				if (allowUpdate)
					UpdateEntity(resource, instance);
				else
					throw ResourceAlreadyExistsException.Create<R>();
			}

			CreateExternalIdentifiers(resource, instance, isNew);
			// Stored under resourceToUpdate's keys, so later lookups in the same context skip the
			// database.
			StoreInCache(resourceToUpdate, instance);

			// E is generic, hence the cast through object; returns 0 when the entity is not a
			// DataEntity or has no Id.
			return instance is DataEntity && ((DataEntity)(object)instance).Id.HasValue ? ((DataEntity)(object)instance).Id.Value : 0;
		}

		protected int CreateOrUpdateInternalActivity(R resourceToUpdate, R resource, bool allowCreate, bool allowUpdate)
		{
			// load the instance that is to be updated, otherwise use the resource itself as an instance
			// this is to be able to identify what is being updated in cases where identifiers might
			// be part of the resource
			if (resourceToUpdate == null)
				resourceToUpdate = resource;

			// Only the cache is consulted, so an uncached entity is created when allowed even if
			// it exists in the database.
			E instance = TryLoadFromCache(resourceToUpdate);

			VerifyResource(resource);

			bool isNew = instance == null;

			if (instance == null)
			{
				if (allowCreate)
					instance = CreateEntity(resource);
				else
					throw ResourceDoesNotExistException.Create<R>();
			}
			else
			{
				if (allowUpdate)
					UpdateEntity(resource, instance);
				else
					throw ResourceAlreadyExistsException.Create<R>();
			}

			CreateExternalIdentifiers(resource, instance, isNew);
			StoreInCache(resourceToUpdate, instance);

			return instance is DataEntity && ((DataEntity)(object)instance).Id.HasValue ? ((DataEntity)(object)instance).Id.Value : 0;
		}

		protected void DeleteInternal(R resourceToDelete)
		{
			try
			{
				E instance = TryLoadFromCache(resourceToDelete);

				if (instance == null)
				{
					instance = TryLoadFromDatabase(resourceToDelete);
				}

				// Neither cache nor database found it.
				if (instance == null)
					throw ResourceDoesNotExistException.Create<R>();

				DeleteEntity(resourceToDelete, instance);
				RemoveFromCache(resourceToDelete);
			}
			catch (ForeignKeyViolationException)
			{
				// A foreign key violation is reported as the resource being locked.
				throw ResourceLockedException.Create<R>();
			}
		}

		protected virtual E TryLoadFromDatabase(R resource)
		{
			// Without a Loader there is no database lookup, so the resource counts as new.
			if (Loader == null)
				return null;

			var identifiers = GetIdentifiers == null ? null : GetIdentifiers(resource);

			if (identifiers != null)
			{
				// Order is internal id, then external id, then LoadByOther; an internal id lookup
				// that finds nothing throws instead of falling through.
				int? internalId = Transformations.IdentifierTransformations.ToInternalId(identifiers);

				if (internalId != null && Loader.LoadById != null)
				{
					E value;

					value = Loader.LoadById(internalId.Value);

					if (value == null)
						throw ResourceDoesNotExistException.ForId<R>(internalId.Value);

					return value;
				}

				if (Transformations.IdentifierTransformations.HasExternalId(identifiers) && Loader.LoadByExternalId != null)
				{
					// External ids were supplied to a handler that has no ExternalIdentifiers
					// configured.
					if (!HasExternalIdentifiers)
						throw new ArgumentException(Localization.GetText(Texts.ExternalIdentifierNotSupportedFor_1, Localization.ExpandTerm(typeof(R).Name)));

					List<E> values;

					values = new List<E>(Loader.LoadByExternalId(Transformations.IdentifierTransformations.GetExternalIdentifiers(identifiers)));

						// Zero matches fall through to LoadByOther.
						if (values.Count > 1)
						{
							throw new ArgumentException(Localization.GetText(Texts.ExternalIdentifierDuplicate));
						}

						if (values.Count == 1)
						{
							return values[0];
						}
				}
			}

			// Also reached when there are no identifiers or neither id lookup applied.
			if (Loader.LoadByOther != null)
			{
				return Loader.LoadByOther(resource);
			}

			return null;
		}

		protected virtual E CreateEntity(R resource)
		{
			// CreateEntity, UpdateEntity and DeleteEntity throw unless a subclass overrides them.
			throw new NotSupportedException();
		}

		protected virtual void UpdateEntity(R resource, E entity)
		{
			throw new NotSupportedException();
		}

		protected virtual void DeleteEntity(R resourceToDelete, E entityToDelete)
		{
			throw new NotSupportedException();
		}

		protected virtual void DeleteEntities()
		{
			// Materialized before deleting so the deletes do not disturb the query enumeration.
			foreach (KeyValuePair<E, R> pair in GetQuery().GetResults().ToList())
			{
				DeleteEntity(pair.Value, pair.Key);
				RemoveFromCache(pair.Value);
			}
		}

		protected virtual void VerifyResource(R resource)
		{
		}

		protected virtual void CreateExternalIdentifiers(R resource, E entity, bool isNew)
		{
			// Returns early with no handler, no identifiers, or an entity that is not a
			// DataEntity.
			if (ExternalIdentifiers == null)
				return;

			var identifiers = GetIdentifiers == null ? null : GetIdentifiers(resource);

			if (identifiers == null)
				return;

			DataEntity dataentity = entity as DataEntity;

			if (dataentity == null)
				return;

			int entityId = dataentity.Id.Value;

			List<Identifier> current = null;

			// For a new entity current stays null; only an existing entity is compared against
			// what it already has.
			if (!isNew && ExternalIdentifiers.Current != null)
				current = new List<Identifier>(ExternalIdentifiers.Current(entity));

			foreach (Identifier identifier in Transformations.IdentifierTransformations.GetExternalIdentifiers(identifiers))
			{
				// The source name is resolved to an ExternalSystem, which is created if missing.
				ExternalSystem external = GetOrCreateExternalSystem(identifier.Source);

				// An empty value means removal for an existing entity, after checking the delete
				// right; for a new entity it is simply skipped.
				if (string.IsNullOrEmpty(identifier.Value))
				{
					if (!isNew)
					{
						// delete
						Authorization.AssertGlobalRight(RightsAttribute.ExternalIdentifierDelete);
						ExternalIdentifiers.Delete(entity, external.Id.Value);
					}
					else
					{
						// do not create
					}
				}
				else
				{
					if (isNew)
					{
						// new...
						if (ExternalIdentifiers.Load != null && external.Id != null && ExternalIdentifiers.Load(identifier.Value, external.Id.Value) != null)
						{
							// nothing to do
						}
						else
						{
							// create
							Authorization.AssertGlobalRight(RightsAttribute.ExternalIdentifierCreate);
							ExternalIdentifiers.Create(entity, identifier.Value, external);
						}
					}
					else
					{
						// existing...
						if (current != null && current.Contains(identifier))
						{
							// nothing to do
						}
						else
						{
							// create
							if (ExternalIdentifiers.Load(identifier.Value, external.Id.Value) == null)
							{
								// Reached only when the entity lacks this identifier and Load
								// finds no record of the value in that system.
								Authorization.AssertGlobalRight(RightsAttribute.ExternalIdentifierCreate);
								ExternalIdentifiers.Create(entity, identifier.Value, external);
							}
						}
					}
				}
			}
		}

		private ExternalSystem GetOrCreateExternalSystem(string system)
		{
			// This cache is keyed by typeof(ExternalSystem), not this.GetType(), so every handler
			// type shares it; system "HR" is stored under "Name$HR".
			IDictionary<string, ExternalSystem> systems = QueryContext.EntityCache.GetCache<ExternalSystem>(typeof(ExternalSystem));
			string key = CacheKey("Name", system);
			ExternalSystem value;

			if (!systems.TryGetValue(key, out value))
			{
				value = QueryContext.Entities.ExternalSystem.LoadSingleOrNull(o => o.Name == system);

				if (value == null)
				{
					value = QueryContext.Entities.ExternalSystem.New();
					value.Name = system;
					// Saved at once so it has an Id for the Load, Create and Delete calls above.
					value.Save();
				}

				systems[key] = value;
			}

			return value;
		}

		private bool HasExternalIdentifiers
		{
			get { return ExternalIdentifiers != null; }
		}

		private IDictionary<string, E> cache;

		public virtual E TryLoadFromCache(R resource)
		{
			// Fetched lazily, one cache per handler class within the query context, so handlers of
			// the same class share entries.
			if (cache == null)
				cache = QueryContext.EntityCache.GetCache<E>(this.GetType());
			// The first key that hits wins. The default GetCacheKeys yields nothing, so lookups
			// never hit unless overridden.
			foreach (var key in GetCacheKeys(resource))
			{
				E entity;
				if (cache.TryGetValue(key, out entity))
					return entity;
			}

			return null;
		}

		protected virtual void StoreInCache(R resource, E entity)
		{
			foreach (var key in GetCacheKeys(resource))
			{
				if (cache == null)
					cache = QueryContext.EntityCache.GetCache<E>(this.GetType());
				cache[key] = entity;
			}
		}

		/// <summary>
		/// Drops the entities this handler cached for its create and update lookups, so later
		/// lookups in the same query context read the database again.
		/// </summary>
		protected void InvalidateResourceCreateOperations()
		{
			// Goes through QueryContext.EntityCache, so it works even before the cache field has
			// been set.
			QueryContext.EntityCache.GetCache<E>(this.GetType()).Clear();
		}

		/// <summary>
		/// Milliseconds passed since a value read from Environment.TickCount.
		/// </summary>
		protected static int CalculateTicks(int start)
		{
			// unchecked keeps the difference right across TickCount wraparound: start
			// int.MaxValue-5, now int.MinValue+4 gives 10.
			return unchecked(Environment.TickCount - start);
		}

		protected virtual void RemoveFromCache(R resource)
		{
			if (cache == null)
				cache = QueryContext.EntityCache.GetCache<E>(this.GetType());
			foreach (var key in GetCacheKeys(resource))
			{
				cache.Remove(key);
			}
		}

		protected virtual IEnumerable<string> GetCacheKeys(R resource)
		{
			// No keys by default, which disables caching and makes UpdateCollection throw through
			// AddAllCacheKeys.
			yield break;
		}

		protected static string CacheKey(string key, Identifier value)
		{
			// Example: key "Id", source "S", value "7" gives "Id$S$7".
			return key + "$" + value.Source + "$" + value.Value;
		}

		protected static string CacheKey(string key, string value)
		{
			return key + "$" + value;
		}

		protected static string CacheKey(string key, params object[] values)
		{
			// build a string of keys

			StringBuilder builder = new StringBuilder();

			// Example: CacheKey("Pair", 3, null, "a") gives "Pair$3##a"; nulls become empty parts,
			// and no values give "Pair$".
			builder.Append(key);
			builder.Append("$");

			for (int i = 0; i < values.Length; i++)
			{
				builder.Append(values[i] != null ? values[i].ToString() : string.Empty);

				if (i != values.Length - 1)
					builder.Append("#");
			}

			return builder.ToString();
		}

		protected void AddAllCacheKeys(Dictionary<string, R> items, R keyItem, bool requireKeys)
		{
			var keys = GetCacheKeys(keyItem);
			var count = 0;

			foreach (var key in keys)
			{
				++count;
				// A later resource with the same key replaces the earlier entry.
				items[key] = keyItem;
			}

			// Only a resource that produced no keys at all can fail here.
			if (count == 0)
			{
				if (requireKeys)
					throw new InvalidOperationException(Localization.GetText(Texts.ResourceContainsNoCacheKeys));
			}
		}

		protected void RemoveAllCacheKeys(Dictionary<string, R> items, R keyItem, bool requireKeys)
		{
			var keys = GetCacheKeys(keyItem);
			var count = 0;

			foreach (var key in keys)
			{
				++count;
				items.Remove(key);
			}

			if (count == 0)
			{
				if (requireKeys)
					throw new InvalidOperationException(Localization.GetText(Texts.ResourceContainsNoCacheKeys));
			}
		}

		protected bool TryFindAnyCacheKey(Dictionary<string, R> items, R keyItem, out R valueItem, bool requireKeys)
		{
			var keys = GetCacheKeys(keyItem);
			var count = 0;

			valueItem = null;

			foreach (var key in keys)
			{
				++count;
				// Stops at the first key present, so count only reaches zero when there were no
				// keys.
				if (items.TryGetValue(key, out valueItem))
					return true;
			}

			if (count == 0)
			{
				if (requireKeys)
					throw new InvalidOperationException(Localization.GetText(Texts.ResourceContainsNoCacheKeys));
			}

			return false;
		}

		protected IDisposable PushCurrent()
		{
			// Callers wrap this in using so the matching Pop runs even when the operation throws.
			return new InternalPushContext(this);
		}

		private class InternalPushContext : IDisposable
		{
			private EntityHandler<E, R, F> handler;

			public InternalPushContext(EntityHandler<E, R, F> handler)
			{
				this.handler = handler;
				// Pushed here and popped with the same handler in Dispose.
				QueryContext.ViewFilter.Push(this.handler);
			}

			#region IDisposable Members

			public void Dispose()
			{
				QueryContext.ViewFilter.Pop(handler);
			}

			#endregion
		}
	}
}
