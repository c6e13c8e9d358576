using System;
using System.Collections.Generic;
using PRITANEX.Logger;
using System.Collections.Specialized;
using System.Collections;

namespace PRITANEX.Shared.Orm {
	/// <summary>
	/// Base entity class that all entities must be derived from.
	/// </summary>
	public abstract class DataEntity {

		#region Internal default properties and methods
		/// <summary>
		/// Internal logger.
		/// </summary>
		private static Log log = LogHandler.CreateLogger("orm");
		/// <summary>
		/// Context that the entity is attached to.
		/// </summary>
		private DataContext context;
		/// <summary>
		/// Column data.
		/// </summary>
		protected object[] data;
		/// <summary>
		/// Bit flags indicating a columns data has been changed.
		/// </summary>
		protected BitArray dirty;
		/// <summary>
		/// Cache of loaded related entities and collections, keyed by property; created on first
		/// use.
		/// </summary>
		private ListDictionary relatedValues;

		/// <summary>
		/// Gets the unique identifier for the entity.
		/// </summary>
		/// <remarks>
		/// Every object must returns its identity column data to this method.
		/// </remarks>
		public abstract int? Id { get; }
		/// <summary>
		/// Gets the row version for the entity.
		/// </summary>
		/// <remarks>
		/// Every object must returns its row version column data to this method.
		/// </remarks>
		public abstract int? RowVersion { get; }
		/// <summary>
		/// Gets the entity operands.
		/// </summary>
		/// <remarks>
		/// Every object must returns its entity operands cell to this method.
		/// </remarks>
		protected abstract EntityOperands GetOperands();
		/// <summary>
		/// Sets column data to an bject.
		/// </summary>
		/// <remarks>
		/// Sets the data array and initializes the dirty bit flags.
		/// </remarks>
		internal void SetData(object[] data) {
			// The array is kept by reference, and a fresh dirty set of the same length marks every
			// column clean.
			this.data = data;
			this.dirty = new BitArray(data.Length);
		}
		/// <summary>
		/// Sets column data to an bject from an array starting at the given offset.
		/// </summary>
		internal void SetData(object[] data, int offset, int length) {
			// Copies length items from offset, so one wide row can fill several entities.
			this.data = new object[length];
			Array.Copy(data, offset, this.data, 0, length);
			this.dirty = new BitArray(length);
		}
		/// <summary>
		/// Sets the DataContext the entity is attached to.
		/// </summary>
		/// <param name="context">Context.</param>
		internal void SetContext(DataContext context) {
			this.context = context;
		}
		/// <summary>
		/// Gets the context.
		/// </summary>
		/// <returns>The context the entity is attached to.</returns>
		internal DataContext GetContext() {
			return context;
		}
		#endregion
		#region Common value column setters and getters
		/// <summary>
		/// Sets a raw column value.
		/// </summary>
		/// <typeparam name="T">Type of value to set.</typeparam>
		/// <param name="index">Column index to set value at.</param>
		/// <param name="value">Value to set.</param>
		public void SetValue<T>(int index, T value) {
			// Every set marks the column dirty, even when the value is unchanged.
			data[index] = value;
			dirty[index] = true;
		}
		/// <summary>
		/// Sets a converted column value.
		/// </summary>
		/// <typeparam name="T">Type of value to set.</typeparam>
		/// <param name="index">Column index to set value at.</param>
		/// <param name="value">Value to set.</param>
		public void SetConvertedValue<T>(int index, T value) {
			// Stores the converter's entity-side form and marks the column dirty.
			data[index] = GetOperands().GetProperty(index).ValueConverter.ConvertToEntity(value);
			dirty[index] = true;
		}
		/// <summary>
		/// Gets a raw column value.
		/// </summary>
		/// <typeparam name="T">Type of value to get.</typeparam>
		/// <param name="index">Column index of value to get.</param>
		/// <returns>Raw column value.</returns>
		public T GetValue<T>(int index) {
			// A cast to a non-nullable T throws on a null column.
			return (T)data[index];
		}
		/// <summary>
		/// Gets a converted column value.
		/// </summary>
		/// <typeparam name="T">Type of value to get.</typeparam>
		/// <param name="index">Column index of value to get.</param>
		/// <returns>Converted column value.</returns>
		public T GetConvertedValue<T>(int index) {
			return (T)GetOperands().GetProperty(index).ValueConverter.ConvertFromEntity(data[index]);
		}
		protected internal void SetIdentity(int? value) {
			// Writes without touching dirty, so values assigned by the store do not cause a later
			// update.
			data[GetOperands().Id.PropertyIndex] = value;
		}
		protected internal void SetVersion(int? value) {
			data[GetOperands().RowVersion.PropertyIndex] = value;
		}
		/// <summary>
		/// Gets whether a value is null.
		/// </summary>
		/// <param name="index">Index of value to get.</param>
		/// <returns>Whether an value is null.</returns>
		public bool IsNull(int index) {
			return data[index] == null;
		}
		/// <summary>
		/// Gets whether a value is dirty.
		/// </summary>
		/// <param name="index">Index of value to get.</param>
		/// <returns>Whether value is dirty.</returns>
		internal bool IsDirty(int index) {
			return dirty[index];
		}
		/// <summary>
		/// Gets whether any value is dirty.
		/// </summary>
		/// <returns>Whether any value is dirty.</returns>
		public bool IsDirty() {
			for (int i=0; i<dirty.Length; i++) {
				if (dirty[i]) return true;
			}
			return false;
		}
		/// <summary>
		/// Resets all dirty flags.
		/// </summary>
		protected void Clean() {
			dirty.SetAll(false);
		}
		/// <summary>
		/// Gets the number of values in the entity.
		/// </summary>
		protected int GetValueCount() {
			return data.Length;
		}
		#endregion
		#region Methods for handling related objects
		protected T GetRelatedValue<T, O>(int index) where T : DataEntity, new() where O : EntityOperands {
			// The column holds the referenced identity; null means there is no related entity.
			int? id = GetValue<int?>(index);
			if (id != null) {
				PropertyKey key = new PropertyKey(GetOperands().GetProperty(index));
				if (relatedValues != null && relatedValues.Contains(key)) {
					return (T)relatedValues[key];
				} else {
					// Not cached here, so each call without a prior set loads the entity again.
					return (T)context.GetTable<T, O>().LoadById((int)id);
				}
			} else {
				return null;
			}
		}
		protected void SetRelatedValue<T>(int index, T value) where T : DataEntity, new() {
			if (value == null) {
				SetValue<int?>(index, null);
			} else {
				// Only a saved entity can be referenced, since only its identity is stored in the
				// column.
				int? id = value.GetValue<int?>(EntityOperands.Identity<T>().PropertyIndex);
				if (id != null) {
					SetValue<int?>(index, id);
					SetRelatedValue(new PropertyKey(GetOperands().GetProperty(index)), value);
				} else {
					throw new EntityNotPersistedException("Entity must be saved before it is assigned to a property.");
				}
			}
		}
		/// <summary>
		/// A collection is built and cached per property once, so later calls return the same
		/// instance.
		/// </summary>
		protected IRelatedCollection<T> GetRelatedValues<T, O>(PropertyOperand property) where T : DataEntity, new() where O : EntityOperands {
			if (Id != null) {
				object value = null;
				if (relatedValues != null)
					if ((value = relatedValues[new PropertyKey(property)]) != null)
						return (IRelatedCollection<T>)value;
				IRelatedCollection coll = CreateRelatedCollection(typeof(T), property);
					// Loads rows whose referencing column equals this entity's identity.
					coll.AddRange(context.GetTable<T, O>().Load(o => (Operand)property == Id.Value));
				return (IRelatedCollection<T>) coll;
			} else {
				throw new EntityNotPersistedException("Entity must be saved before it can be used to retrieve or add related entities.");
			}
		}
		internal IRelatedCollection CreateRelatedCollection(Type type, PropertyOperand property) {
			// Built by reflection because only the Type of the items is known here.
			IRelatedCollection ret = (IRelatedCollection)Activator.CreateInstance(typeof(RelatedCollection<>).MakeGenericType(type));
			ret.SetContext(new PropertyKey(property), this);
			if (relatedValues == null) relatedValues = new ListDictionary();
			relatedValues[new PropertyKey(property)] = ret;
			return ret;
		}
		internal object GetRelatedValue(PropertyKey key) {
			if (relatedValues == null) return null;
			return relatedValues[key];
		}
		internal void SetRelatedValue(PropertyKey key, object value) {
			if (relatedValues == null) relatedValues = new ListDictionary();
			relatedValues[key] = value;
		}
		#endregion
		#region Entity save, delete, and other static operations
		/// <summary>
		/// Persists the entity to the data store.
		/// </summary>
		/// <returns>Whether any changes occured.</returns>
		public bool Save() {
			// cannot save if no context is set
			if (context == null) throw new EntityNotAttachedException("Entity must be attached to a table before it can be saved.");
			// if no identity, insert, otherwise update
			if (Id == null) {
				// An entity with no identity is treated as new, whatever its dirty flags.
				Insert();
				return true;
			} else {
				// A saved entity with no changes makes no round trip, and Save returns false.
				if (IsDirty()) {
					Update();
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Inserts the entity into the data store.
		/// </summary>
		private void Insert() {
			// execute the insert statements
			SetIdentity((int)context.Database.ExecuteScalar(GetInsertStatement(true)));
			// Matches the 0 written for the row-version column in the insert statement.
			SetVersion(0);
			// clean to mark as saved
			Clean();
		}
		/// <summary>
		/// Creates an insert statemend;
		/// </summary>
		/// <remarks>
		/// Useful for bulk inserts where all the statements can be outputted to a stream.
		/// </remarks>
		public Statement GetStatementForBulkInsert() {
			return GetInsertStatement(false);
		}
		private Statement GetInsertStatement(bool returnIdentity) {
			// get the value count and operand info
			int count = GetValueCount();
			EntityOperands operands = GetOperands();
			// create input array
			List<PropertyOperand> inputs = new List<PropertyOperand>(count-1);
			List<ValueOperand> values = new List<ValueOperand>(count-1);
			PropertyOperand[] allProps = operands.GetAll();
			// add values for each column except identity column
			for (int i=0; i<count; i++) {
				if (i != operands.Id.PropertyIndex) {
					inputs.Add(allProps[i]);
					if (i == operands.RowVersion.PropertyIndex) {
						// The row version is always inserted as 0, whatever the entity holds.
						values.Add(new LiteralOperand(0, allProps[i], false));
					} else {
						values.Add(new LiteralOperand(GetValue<object>(i), allProps[i], false));
					}
				}
			}
			// create and execute the statement
			return new InsertStatement(inputs, values, returnIdentity);
		}
		/// <summary>
		/// Updates the entity in the data store.
		/// </summary>
		/// <remarks>
		/// Only changes values to columns that have been modified.
		/// </remarks>
		public void Update() {
			List<BinaryOperator> values = new List<BinaryOperator>();
			EntityOperands operands = GetOperands();
			PropertyOperand[] allProps = operands.GetAll();
			// get the current version
			int curVers = GetValue<int>(operands.RowVersion.PropertyIndex);
			// The current version goes into the WHERE clause and the next one is written; version
			// 3 is matched and 4 stored.
			int newVers = curVers + 1;
			// setup update criteria
			Operand criteria =
				operands.Id == GetValue<int>(operands.Id.PropertyIndex) &
				operands.RowVersion == curVers;
			// add the new version
			values.Add(new BinaryOperator(BinaryOperatorType.Assign, operands.RowVersion, 
				new LiteralOperand(newVers, operands.RowVersion, false)));
			// check every value for modifictions
			for (int i=0; i<allProps.Length; i++) {
				// Identity and row version are never written from the data array here.
				if (i != operands.Id.PropertyIndex && i != operands.RowVersion.PropertyIndex) {
					if (IsDirty(i)) {
						values.Add(new BinaryOperator(BinaryOperatorType.Assign, allProps[i], 
							new LiteralOperand(GetValue<object>(i), allProps[i], false)));
					}
				}
			}
			// create and execute the update statement
			UpdateStatement stmt = new UpdateStatement(values, criteria);
			// The result is the number of matched rows; anything but 1 means the row version moved
			// or the row is gone.
			int changes = (int)context.Database.ExecuteScalar(stmt);
			if (changes != 1) throw new EntityChangedException("The entity was changed or may have been deleted since it was loaded, please reload and save it again.");
			// set changed values
			SetVersion(newVers);
			// clean to mark as saved
			Clean();
		}
		/// <summary>
		/// Deletes the entity from the data store.
		/// </summary>
		/// <remarks>
		/// Checks that the ID and row version still match db before deleting.
		/// </remarks>
		public void Delete() {
			Delete(true);
		}
		/// <summary>
		/// Deletes the entity from the data store and does not check row version.
		/// </summary>
		public void ForceDelete() {
			Delete(false);
		}
		/// <summary>
		/// Deletes the entity from the data store.
		/// </summary>
		/// <remarks>
		/// Optionally checks that the ID and row version still match db before deleting.
		/// </remarks>
		private void Delete(bool checkRowVersion) {
			// check assertions before commiting
			if (context == null) throw new EntityNotAttachedException("Entity must be attached to a table before it can be deleted.");
			EntityOperands operands = GetOperands();
			// Deleting needs an identity, since the criteria match on it.
			if (IsNull(operands.Id.PropertyIndex)) throw new EntityNotPersistedException("Entity must have an identity to be deleted.");
			// get property operands
			PropertyOperand[] allProps = operands.GetAll();
			// setup delete criteria
			Operator oper = operands.Id == GetValue<int>(operands.Id.PropertyIndex);
			// When false, a row changed by another writer is still deleted.
			if (checkRowVersion) {
				oper &= operands.RowVersion == GetValue<int>(operands.RowVersion.PropertyIndex);
			}
			// execute statement
			DeleteStatement stmt = new DeleteStatement(oper);
			int changes = (int)context.Database.ExecuteScalar(stmt);
			// A forced delete never throws on a zero count, even when the row was already gone.
			if (checkRowVersion && changes != 1) throw new EntityChangedException("The entity was changed or may have been deleted since it was loaded, please reload and delete it again.");
			// Clearing the identity makes a later Save insert the entity again.
			SetIdentity(null);
		}
		/// <summary>
		/// Refreshes changes to the entity from the data store (overriding pending changes).
		/// </summary>
		public void Refresh() {
			// check assertions before commiting
			if (context == null) throw new EntityNotAttachedException("Entity must be attached to a table before it can be refreshed.");
			EntityOperands operands = GetOperands();
			int? id = GetValue<int?>(operands.Id.PropertyIndex);
			if (id == null) throw new EntityNotPersistedException("Entity must have an identity to be refreshed.");
			// load the values from data store
			foreach (object[] values in context.Database.ExecuteRows(
				new SelectStatement(
					operands.GetValueOperands(),
					operands.Id == (int)id,
					null, 1, null), null)) {
				// Replaces all column data and clears the dirty flags, so pending changes are
				// lost.
				this.SetData(values);
				// return to set the values if any are found
				return;
			}
			// exception if no row returned
			throw new EntityChangedException("The entity was deleted since it was loaded.");
		}
		#endregion
	}
}
