using System;
using System.Collections;
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm {
	/// <summary>
	/// Represents an unordered collection of related entities.
	/// </summary>
	/// <typeparam name="T">Type of the collection items.</typeparam>
	public class RelatedCollection<T> : IRelatedCollection<T> where T : DataEntity, new() {

		/// <summary>
		/// Null until the first add, so an untouched collection costs no list and enumerates as
		/// empty.
		/// </summary>
		private List<T> items;
		private PropertyKey property;
		private DataEntity owner;

		/// <summary>
		/// Create a new collection that cannot be enumerated yet.
		/// </summary>
		public RelatedCollection() {}
		/// <summary>
		/// Create a new item of the collection's items type.
		/// </summary>
		/// <remarks>
		/// New item will be added to the collection.
		/// </remarks>
		public T New() {
			// Same as New(true): the item is added and its foreign key set to the owner's
			// identity.
			return New(true);
		}
		/// <summary>
		/// Create a new item of the collection's items type.
		/// </summary>
		public T New(bool add) {
			// The new item shares the owner's context, so the owner must be set through SetContext
			// first.
			T item = (T)EntityOperands.Get<T>().CreateEntity();
			item.SetContext(owner.GetContext());
			// Data array length comes from the operand count of T, and every column starts null
			// and not dirty.
			item.SetData(new object[EntityOperands.Count<T>()]);
			if (add) Add(item);
			return item;
		}
		/// <summary>
		/// Add a new item to the collection.
		/// </summary>
		/// <param name="item"></param>
		public void Add(T item) {
			EnsureItems();
			items.Add(item);
			// Writes the owner's identity into the item's referencing column and marks it dirty;
			// throws if the owner has no identity.
			item.SetValue(property.PropertyIndex, owner.Id.Value);
		}
		/// <summary>
		/// Delete an item from the collection, and mark it for deletion.
		/// </summary>
		public void Delete(T item) {
			// Removal clears the foreign key first, then Delete runs against the data store with
			// the row-version check.
			Remove(item);
			item.Delete();
		}
		/// <summary>
		/// Remove an item from the collection.
		/// </summary>
		public void Remove(T item) {
			if (items == null) throw new ArgumentException("Item not in collection.");
			items.Remove(item);
			// Clearing the foreign key marks it dirty, so a later save detaches the item in the
			// data store.
			item.SetValue<int?>(property.PropertyIndex, null);
		}
		/// <summary>
		/// Used when filling from loaded rows; the foreign key is left untouched, so the item stays
		/// clean.
		/// </summary>
		void IRelatedCollection.Add(DataEntity entity) {
			EnsureItems();
			items.Add((T)entity);
		}
		void IRelatedCollection.Remove(DataEntity entity) {
			if (items == null) throw new ArgumentException("Item not in collection.");
			items.Remove((T)entity);
		}
		/// <summary>
		/// Every element must be a T, or the cast throws partway and leaves earlier elements added.
		/// </summary>
		void IRelatedCollection.AddRange(IEnumerable items) {
			EnsureItems();
			foreach (object item in items) this.items.Add((T)item);
		}
		void IRelatedCollection.SetContext(PropertyKey property, DataEntity owner) {
			this.property = property;
			this.owner = owner;
		}
		/// <summary>
		/// Lazily creates the list so enumeration before any add falls back to NullEnumerator.
		/// </summary>
		private void EnsureItems() {
			if (items == null) items = new List<T>();
		}



		#region IEnumerable Members

		IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			if (items != null) return items.GetEnumerator();
			else return new NullEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return ((IEnumerable<T>)this).GetEnumerator();
		}


		/// <summary>
		/// Enumerator over nothing, handed out while no list exists; MoveNext is always false.
		/// </summary>
		private class NullEnumerator : IEnumerator<T> {

			public T Current {
				get {
					return default(T);
				}
			}
			object IEnumerator.Current {
				get {
					return Current;
				}
			}
			public void Dispose() {}
			public bool MoveNext() {
				return false;
			}
			public void Reset() {}
		}



		#endregion
	}
}
