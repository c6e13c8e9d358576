using System;
using System.Collections.Generic;
using PRITANEX.Logger;

namespace PRITANEX.Shared.Orm
{
	public class DataTable<T, O> where T : DataEntity, new() where O : EntityOperands
	{
		private static Log log = LogHandler.CreateLogger("orm");

		private DataContext context;
		private O operands;
		
		public DataTable(DataContext context, O operands)
		{
			this.context = context;
			this.operands = operands;

            new T();
		}

		public TResult LoadSingleOrDefault<TResult>(EntityValue<O> value, Predicate<O> predicate,
                                                    Sort<O> sort)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			var select = new SelectStatement((ValueOperandCollection) value(operands), 
				predicate != null ? predicate(operands) : null, sort != null ? sort(operands) : null, 1, null);
			var result = context.Database.ExecuteScalar(select);
			// A scalar load always selects a single value, so Values[0] is its converter.
			return result == null ? default(TResult) : (TResult) select.Values[0].ConvertFromEntity(result);
		}

		public TResult LoadSingleOrDefault<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> sort,
			EntityValues<O> groups, TypeFactory<TResult> typeFactory)
		{
			// Only the first result is taken. Batching is off because just one row is read.
			foreach (var value in Load(values, null, predicate, sort, 1, groups, typeFactory, false))
				return value;
			return default(TResult);
		}

		public IEnumerable<TResult> Load<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> ordering = null,
            int? take = null, EntityValues<O> withValues = null, TypeFactory<TResult> factory = null, string commandText = null, int? first = null,
            TypeFactory<TResult> m = null)
		{
			// Callers name the row count take or first, and the factory factory or m.
			return Load(values, null, predicate, ordering, take ?? first, withValues, factory ?? m, true); 
		}

		public IEnumerable<TResult> Load<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> sort,
			EntityValues<O> groups, TypeFactory<TResult> typeFactory)
		{
			return Load(values, null, predicate, sort, null, groups, typeFactory, true);
		}

        public IEnumerable<TResult> LoadForUpdate<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> sort, 
            int? count, EntityValues<O> groups, TypeFactory<TResult> typeFactory)
        {
			return Load(values, TableLock.Update, predicate, sort, count, groups, typeFactory, true); 
        }

		public IEnumerable<TResult> LoadDirect<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> sort,
			int? count, EntityValues<O> groups, TypeFactory<TResult> typeFactory)
		{
			return Load(values, null, predicate, sort, count, groups, typeFactory, false); 
		}

		private IEnumerable<TResult> Load<TResult>(EntityValues<O> values, TableLock? tableLock, Predicate<O> predicate, Sort<O> sort,
            int? count, EntityValues<O> groups, TypeFactory<TResult> typeFactory, bool allowBatch)
		{
			if (values == null)
				throw new ArgumentNullException("value");

            O o = this.operands;
            if (tableLock.HasValue) {
                // The shared operands are cloned before the lock hint is set. The hint then
                // applies to this query only and does not stick to later loads through this table.
                o = (O)this.operands.Clone();
                o.SetLockHint(tableLock.Value);
            }
			
            var query = values(o);
			var predicateOperator = predicate != null ? predicate(o) : null;
			var sortOperatorCollection = sort != null ? sort(o) : null;
			
			var setCount = count;
			var groupCollection = groups != null ? groups(o) : null;
			var select = new SelectStatement(query, predicateOperator, sortOperatorCollection, setCount, groupCollection);

			if (allowBatch)
				context.Database.BatchPrepareRows(select);

			return ExecuteLoadInternal(select, typeFactory);
		}

		private IEnumerable<TResult> ExecuteLoadInternal<TResult>(SelectStatement select, TypeFactory<TResult> typeFactory)
		{
            // Values are converted in place, and the same array is handed to the factory.
            foreach (var values in context.Database.ExecuteRows(select, null)) {
				for (var i = 0; i < values.Length; i++)
					values[i] = select.Values[i].ConvertFromEntity(values[i]);
				yield return typeFactory(values);
			}
		}

		public T LoadById(int id)
		{
			return LoadById(id, false);
		}

		public T LoadById(int id, bool throwOnError)
		{
			return LoadById(id, throwOnError, null);
		}

		public T LoadById(int id, bool throwOnError, Include<O> include)
		{
            IEnumerable<T> result;
            if (include == null) {
                // The plain path caps the query at one row. The including path cannot use a row
                // cap, because one root may span several rows.
                result = LoadInternal(o => o.Id == id, null, null, 1, null, null);
            } else {
                result = LoadInternalIncluding(o => o.Id == id, null, null, null, include, null);
            }
			foreach (var instance in result)
				return instance;

			if (throwOnError)
				throw new EntityNotFoundException(string.Format("Type {0} with key {1} not found.", typeof(T).Name, id));

			return null;
		}

		public T LoadByIdForUpdate(int id)
		{
			return LoadByIdForUpdate(id, false);
		}

		public T LoadByIdForUpdate(int id, bool throwOnError)
		{
			foreach (var instance in LoadInternal(o => o.Id == id, TableLock.Update, null, 1, null, null))
				return instance;

			if (throwOnError)
				throw new EntityNotFoundException(string.Format("Type {0} with key {1} not found.", typeof(T).Name, id));

			return null;
		}

		public T LoadSingleOrNull(Predicate<O> predicate)
		{
			return LoadSingleOrNull(predicate, null);
		}

		public T LoadSingleOrNullForUpdate(Predicate<O> predicate)
		{
			return LoadSingleOrNull(predicate, TableLock.Update);
		}

		public T LoadSingleOrNullWithReadPast(Predicate<O> predicate, Sort<O> sort)
		{
			// The lock combination is meant for queue-style reads: the first matching row that is
			// not locked is taken and held for update.
			foreach (var instance in LoadInternal(predicate, TableLock.Update | TableLock.RowLock | TableLock.ReadPast, sort, 1, null, null))
				return instance;
			return null;
		}

		private T LoadSingleOrNull(Predicate<O> predicate, TableLock? tableLock)
		{
			foreach (var instance in LoadInternal(predicate, tableLock, null, 1, null, null))
				return instance;
			return null;
		}

        public IEnumerable<T> Load()
        {
            return LoadInternal(null, null, null, null, null, null);
        }

        public IEnumerable<T> Load(Predicate<O> predicate)
        {
            return LoadInternal(predicate, null, null, null, null, null);
        }

		public IEnumerable<T> LoadExcluding(Predicate<O> predicate, Exclude<O> exclude)
		{
			return LoadInternal(predicate, null, null, null, null, exclude);
		}

        public IEnumerable<T> Load(Predicate<O> predicate, Sort<O> sort)
        {
            return LoadInternal(predicate, null, sort, null, null, null);
        }

        public IEnumerable<T> LoadForUpdate(Predicate<O> predicate = null)
        {
			return LoadInternal(predicate, TableLock.Update, null, null, null, null);
        }

		public IEnumerable<T> LoadWithLock(Predicate<O> predicate, TableLock tableLock)
		{
			return LoadInternal(predicate, tableLock, null, null, null, null);
		}

        public IEnumerable<T> LoadForUpdate(Predicate<O> predicate, Sort<O> sort)
        {
			return LoadInternal(predicate, TableLock.Update, sort, null, null, null);
        }

		public IEnumerable<T> LoadForUpdateWithRowlock(Predicate<O> predicate, Sort<O> sort)
		{
			return LoadInternal(predicate, TableLock.Update | TableLock.RowLock, sort, null, null, null);
		}

        public IEnumerable<T> LoadForUpdate(Predicate<O> predicate, Include<O> include)
        {
            return LoadInternalIncluding(predicate, TableLock.Update, null, null, include, null);
        }

		public IEnumerable<T> Load(string commandText)
		{
			return LoadInternal(null, null, null, null, null, null, commandText);
		}

        private IEnumerable<T> LoadInternal(Predicate<O> predicate, TableLock? tableLock, Sort<O> sort, int? count, 
            ValueOperandCollection groups, Exclude<O> exclude, string commandText = null)
        {
            O o = this.operands;
            if (tableLock.HasValue) {
                o = (O)this.operands.Clone();
                o.SetLockHint(tableLock.Value);
            }

            ValueOperandCollection query = o.GetValueOperands();
			if (exclude != null) {
	            var excludeMap = exclude(o);
	            var projection = new ValueOperandCollection(query.Count);
	            // Excluded columns are replaced by a null placeholder rather than removed. Column
	            // positions then still line up with the property indexes SetData uses.
	            foreach (var op in query)
	                if (excludeMap.Contains(op))
	                    projection.Add(NullPropertyOperand.Value);
	                else
	                    projection.Add(op);
	            query = projection;
			}

            var sortOperatorCollection = sort != null ? sort(o) : null;
            var predicateOperator = predicate != null ? predicate(o) : null;

			if (commandText != null)
				count = commandText.GetHashCode();

            var select = new SelectStatement(query, predicateOperator, sortOperatorCollection, count, groups);

            context.Database.BatchPrepareRows(select, commandText);

            return ExecuteLoadInternal(select, commandText);
        }

		private IEnumerable<T> ExecuteLoadInternal(SelectStatement select, string commandText = null)
		{
			var operands = EntityOperands.Get<T>();
			foreach (var values in context.Database.ExecuteRows(select, commandText)) {
                var item = (T)operands.CreateEntity();
                item.SetData(values);
                item.SetContext(context);
				yield return item;
			}
		}

        public IEnumerable<T> Load(Predicate<O> predicate, Include<O> include)
        {
            return Load(predicate, null, null, null, include, null);
        }

        public IEnumerable<T> Load(Predicate<O> predicate, Sort<O> sort, Include<O> include)
        {
            return Load(predicate, null, sort, null, include, null);
        }

        public IEnumerable<T> LoadForUpdate(Predicate<O> predicate, Sort<O> sort, Include<O> include)
        {
            return Load(predicate, TableLock.Update, sort, null, include, null);
        }

        public IEnumerable<T> Load(Predicate<O> predicate, Sort<O> sort, int? count, Include<O> include)
        {
            return Load(predicate, null, sort, count, include, null);
        }

		public IEnumerable<T> Load(Predicate<O> predicate, Sort<O> sort, int? count, Include<O> include, Exclude<O> exclude)
        {
            return Load(predicate, null, sort, count, include, exclude);
        }

		// The forms the business layer (038) calls: positional lock and sort, named include/exclude, and value
		// loads with named ordering/take/withValues/factory; each passes on to the full load.
		public IEnumerable<T> Load(Predicate<O> predicate, TableLock tableLock)
		{
			return LoadWithLock(predicate, tableLock);
		}

		public IEnumerable<T> Load(Predicate<O> predicate, TableLock? tableLock, Sort<O> sort)
		{
			return Load(predicate, tableLock, sort, null, null, null);
		}

		public IEnumerable<T> Load(Predicate<O> predicate, TableLock? tableLock, Sort<O> sort, int? count, Include<O> include)
		{
			return Load(predicate, tableLock, sort, count, include, null);
		}

		public IEnumerable<T> Load(Predicate<O> predicate, Sort<O> sort, int count)
		{
			return Load(predicate, null, sort, count, null, null);
		}

		public IEnumerable<T> Load(Predicate<O> predicate = null, Include<O> include = null, Exclude<O> exclude = null)
		{
			return Load(predicate, null, null, null, include, exclude);
		}


		public IEnumerable<TResult> Load<TResult>(EntityValues<O> values, Predicate<O> predicate, TypeFactory<TResult> typeFactory)
		{
			return Load(values, null, predicate, null, null, null, typeFactory, true);
		}

		public IEnumerable<TResult> Load<TResult>(EntityValues<O> values, Predicate<O> predicate, Sort<O> sort, TypeFactory<TResult> typeFactory)
		{
			return Load(values, null, predicate, sort, null, null, typeFactory, true);
		}

        public IEnumerable<T> Load(Predicate<O> predicate, TableLock? tableLock, Sort<O> sort, 
			int? count, Include<O> include, Exclude<O> exclude)
        {
            if (include != null)
                return LoadInternalIncluding(predicate, tableLock, sort, count, include, exclude);

			return LoadInternal(predicate, tableLock, sort, count, null, exclude, null);
        }

		public IEnumerable<T> LoadInternalIncluding(Predicate<O> predicate, TableLock? tableLock, Sort<O> sort, 
            int? count, Include<O> include, Exclude<O> exclude)
        {
            O o = this.operands;
            if (tableLock.HasValue) {
                o = (O)this.operands.Clone();
                o.SetLockHint(tableLock.Value);
            }

            Dictionary<ValueOperand, object> excludeMap = null;

	        if (exclude != null) {
                excludeMap = new Dictionary<ValueOperand, object>();
		        foreach (var valueOperand in exclude(o))
			        excludeMap[valueOperand] = null;
            }

            ValueOperandCollection query = new ValueOperandCollection();
            // Exclusion is checked against child columns as well, which keeps every context's
            // DataOffset aligned.
            foreach (var op in o.GetValueOperands()) {
                if (excludeMap != null && excludeMap.ContainsKey(op))
                    query.Add(NullPropertyOperand.Value);
                else
                    query.Add(op);
            }

            var includeContext = new IncludeContext();
		    includeContext.Operands = o;

            var childContexts = include(o);
            var contextChilds = new IncludeContext[childContexts.Count];
            for (int i = 0; i < childContexts.Count; ++i) {
                contextChilds[i] = new IncludeContext();
                contextChilds[i].Operands = childContexts[i];
                // Each included entity's columns are appended after everything before it. For
                // example, a root with 5 columns and children with 3 and 4 columns give offsets 5
                // and 8, and 12 columns in total.
                contextChilds[i].DataOffset = query.Count;
                // Slot 0 of the include key is reserved for the root, so child contexts take slots
                // 1 and up. Total slots are children + 1, as passed below.
                contextChilds[i].KeyIndex = i + 1;
                foreach (var op in contextChilds[i].Operands.GetValueOperands()) {
                    if (excludeMap != null && excludeMap.ContainsKey(op))
                        query.Add(NullPropertyOperand.Value);
                    else
                        query.Add(op);
                }
            }
            
            foreach (var child in contextChilds) {
                // A collection include names its owning operands through GetSource. A single
                // relation is reached through its relation's operands instead.
                var source = !ReferenceEquals(child.Operands.GetSource(), null) ? child.Operands.GetSource() : child.Operands.GetRelation().EntityOperands;
                // Parents are matched by reference against the operands instances produced here.
                // An include whose source matches none of them is attached nowhere and its columns
                // are only read.
                if (includeContext.Operands == source) {
                    includeContext.AddChildContext(child);
                    continue;
                }

                foreach (var other in contextChilds) {
                    if (other.Operands == source) {
                        other.AddChildContext(child);
                        break;
                    }
                }
            }

            var sortOperatorCollection = sort != null ? sort(o) : null;
            var predicateOperator = predicate != null ? predicate(o) : null;
            var select = new SelectStatement(query, predicateOperator, sortOperatorCollection, count, null);

            context.Database.BatchPrepareRows(select);
            
            return ExecuteLoadInternalIncluding2(select, includeContext, contextChilds.Length + 1);
        }

        class IncludeContext
        {
            public EntityOperands Operands;
            public int KeyIndex;
            public int DataOffset;
            public IncludeContext ParentContext;
            public List<IncludeContext> ChildContexts;

            public DataEntity CreateOneToOneRow(DataContext context, object[] values)
            {
                DataEntity entity = null;
                
                // The same null-id rule applies here. A missing related record leaves the property
                // null and its children are not built.
                if (values[DataOffset + Operands.Id.PropertyIndex] != null) {
                    entity = (DataEntity)Activator.CreateInstance(Operands.GetEntityType());
                    entity.SetData(values, DataOffset, Operands.GetValueOperands().Count);
                    entity.SetContext(context);
                    
                    if (ChildContexts != null) {
                        foreach (var child in ChildContexts)
                            entity.SetRelatedValue(child.PropertyKey, child.CreateOneToOneRow(context, values));
                    }
                }

                return entity;
            }

            public void CreateOneToManyRow(DataContext context, object[] values, int contextCount, Dictionary<Key, DataEntity> index, 
                                            DataEntity parent, Key parentKey, List<T> roots)
            {
                // A null id in this context's columns means the row has no related record here.
                // That branch is skipped, along with its descendants.
                if (values[DataOffset + Operands.Id.PropertyIndex] != null) {
                    DataEntity entity;
                    var key = GetIncludeKey(values, contextCount);

                    // A row repeats the root and parent columns for every child row it carries.
                    // The index makes sure each distinct entity is created and attached once.
                    if (!index.TryGetValue(key, out entity)) {
                        entity = CreateEntity(context, values);
                        index.Add(key, entity);
                        // Only the root context receives the real roots list. Children get null,
                        // which is safe because their parent key always has slot 0 set.
                        if (parentKey.IsRoot)
                            roots.Add((T)entity);
                        else
                        if (IsCollection)
                            ((IRelatedCollection)parent.GetRelatedValue(PropertyKey)).Add(entity);    
                        else
                            parent.SetRelatedValue(PropertyKey, entity);
                    }

                    if (ChildContexts != null) {
                        foreach (var child in ChildContexts) {
                            // Children are visited on every row, even when this entity already
                            // existed, so that siblings spread over later rows are still
                            // collected.
                            child.CreateOneToManyRow(context, values, contextCount, index, entity, key, null);
                        }
                    }
                }
            }

            private Key GetIncludeKey(object[] values, int contextCount)
            {
                // The key holds one slot per context, and only this context and its ancestors are
                // filled. For example, root id 7 with child id 12 in slot 1 of three gives [7, 12,
                // null]. The same child id under another root therefore gets a separate entry.
                int?[] kv = new int?[contextCount];
                for (IncludeContext c = this; c != null; c = c.ParentContext) {
                    kv[c.KeyIndex] = (int?)values[c.DataOffset + c.Operands.Id.PropertyIndex];
                }

                return new Key(kv);
            }

            private DataEntity CreateEntity(DataContext context, object[] values)
            {
                DataEntity entity = Operands.CreateEntity();
                entity.SetData(values, DataOffset, Operands.GetValueOperands().Count);
                entity.SetContext(context);
                
                if (ChildContexts != null) {
                    foreach (var child in ChildContexts) {
                        if (child.IsCollection) {
                            // Collection properties get an empty collection up front so that later
                            // rows can add to it. Single relations start as null and are set when
                            // a row supplies them.
                            IRelatedCollection collection = child.Operands.CreateRelatedCollection();
                            collection.SetContext(child.PropertyKey, entity);
                            entity.SetRelatedValue(child.PropertyKey, collection);
                        } else {
                            entity.SetRelatedValue(child.PropertyKey,  null);
                        }
                    }
                }

                return entity;
            }

            public void AddChildContext(IncludeContext context)
            {
                if (ChildContexts == null)
                    ChildContexts = new List<IncludeContext>();

                ChildContexts.Add(context);
                // ParentContext is what GetIncludeKey walks, so it has to be set for every nested
                // context.
                context.ParentContext = this;
            }

            public bool IsOneToOne { 
                get { 
                    if (IsCollection)
                        return false;
                    
                    if (ChildContexts != null) {
                        foreach (var child in ChildContexts)
                            if (!child.IsOneToOne)
                                return false;
                    }

                    return true;
                }
            }
            public bool IsCollection { get { return !ReferenceEquals(Operands.GetSource(), null); } }
            public PropertyKey PropertyKey { get { return new PropertyKey(Operands.GetRelation()); } }

            public struct Key
            {
                private int?[] keys;

                public static Key Zero(int count)
                {
                    return new Key(new int?[count]);
                }

                public Key(int?[] keys)
                {
                    this.keys = keys;
                }

                /// <summary>
                /// Slot 0 holds the root id. It is empty only in the starting key passed for the
                /// root context.
                /// </summary>
                public bool IsRoot { get { return !keys[0].HasValue; } }

                public override bool Equals(object obj)
                {
                    Key key = (Key)obj;
                    for (int i = 0; i < keys.Length; ++i) {
                        var key1 = keys[i];
                        var key2 = key.keys[i];

                        // Two slots are equal only when both are empty or both hold the same
                        // value. An empty slot and a slot holding 0 differ.
                        if (key1.GetValueOrDefault() != key2.GetValueOrDefault() || (key1.HasValue == key2.HasValue) == false)
                            return false;
                    }
                    
                    return true;
                }

                public override int GetHashCode()
                {
                    // Empty slots count as 0 in the hash. That is consistent with Equals because
                    // equal keys still hash equally.
                    int hashCode = -1047578147;
                    for (int i = 0; i < keys.Length; ++i)
                        hashCode = hashCode * (-1521134295 + (keys[i].HasValue ? keys[i].Value : 0));
                    
                    return hashCode;
                }
            }
        }

        private IEnumerable<T> ExecuteLoadInternalIncluding2(SelectStatement select, IncludeContext includeContext, int contexts)
        {
            // The flat path is used only when no included relation, at any depth, is a collection.
            // Each database row then maps to exactly one root and can be yielded as it is read.
            if (includeContext.IsOneToOne) {
				foreach (var values in context.Database.ExecuteRows(select, null)) {
                    yield return (T)includeContext.CreateOneToOneRow(context, values);
                }
            } else {
				// With a collection anywhere in the tree, one root spans several rows. All rows
				// are read before any root is returned, because a later row can still add children
				// to an earlier root.
				var objects = new Dictionary<IncludeContext.Key, DataEntity>();
                var roots = new List<T>();
				foreach (var values in context.Database.ExecuteRows(select, null)) {
                    // The starting parent key is all nulls, so slot 0 is empty and IsRoot is true
                    // for the top level.
                    includeContext.CreateOneToManyRow(context, values, contexts, objects, null, IncludeContext.Key.Zero(contexts), roots);
				}

                // Roots come out in the order their first row appeared, so the sort order of the
                // select holds for roots only.
                foreach (var instance in roots)
                    yield return instance;
            }
        }

        public void DeleteById(int id)
        {
            DeleteById(id, false);
        }

        public void DeleteById(int id, bool throwOnError)
        {
            // The delete statement is expected to return the affected row count as an int. With
            // throwOnError, both zero rows and more than one row raise the not-found exception.
            int rows = (int)context.Database.ExecuteScalar(new DeleteStatement(EntityOperands.Identity<T>() == id));
			if (throwOnError && rows != 1)
				throw new EntityNotFoundException(string.Format("Type {0} with key {1} not found.", typeof(T).Name, id));
        }

        public int Delete()
        {
            return Delete((Operator)null);
        }

        public int Delete(Operator predicate)
        {
            // With no predicate, every row whose identity is not null is deleted, which means
            // every row in the table.
            if (ReferenceEquals(predicate, null))
                predicate = EntityOperands.Identity<T>().IsNotNull();

            return (int)context.Database.ExecuteScalar(new DeleteStatement(predicate));
        }

        public int Delete(Predicate<O> predicate)
        {
            return (int)context.Database.ExecuteScalar(new DeleteStatement(predicate(operands)));
        }

        public void Attach(T item)
        {
            item.SetContext(context);
        }

        public T New()
        {
            T container = (T)EntityOperands.Get<T>().CreateEntity();
            container.SetContext(context);
            // The data array has one slot per column, all null, so a new entity has no loaded
            // values.
            container.SetData(new object[EntityOperands.Count<T>()]);

            return container;            
        }

        public T New(Include<O> include)
        {
            T entity = New();

            foreach (var localOperator in include(operands)) {
                var relation = localOperator.GetRelation();
                // Only includes that carry a relation get a collection. Other operands are
                // ignored.
                if (!ReferenceEquals(relation, null))
                    entity.CreateRelatedCollection(localOperator.GetEntityType(), relation);
            }

            return entity;
        }

        public int Update(Predicate<O> predicate, params Setter<O>[] setters)
        {
            List<BinaryOperator> sets = new List<BinaryOperator>();
            // Null setters are skipped, so callers can pass optional assignments inline.
            foreach (var setter in setters)
                if (setter != null)
                    sets.Add(setter(operands));

			var update = new UpdateStatement(sets, predicate != null ? predicate(operands) : null);
            return (int)context.Database.ExecuteScalar(update);
        }

        public bool IsDirty(T entity, EntityValues<O> values)
        {
            // Every value must be a PropertyOperand, or the cast in the loop throws. The result is
            // true as soon as any listed column is dirty.
            foreach (PropertyOperand op in values(operands)) {
                if (entity.IsDirty(op.ColumnDescription.Index))
                    return true;
            }

            return false;
        }
	}
}
