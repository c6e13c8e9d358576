/*
 * Keeps rows in an observable list that it exposes as IList<T>, re-raises that list's change
 * events, and ties the rows to the owner's edit cycle. Beginning an edit records which rows are
 * present and in what order, then starts each editable row's edit. A save drops that record and
 * ends the rows' edits. A cancel reverts the rows and then puts the recorded rows back. Every
 * IList member writes straight through to the same inner collection, so every path raises the
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// An editable list of editable rows: the edit covers the list and each row; AddCommand
    /// appends a row made by CreateItem, RemoveCommand takes one out, CancelEdit restores both.
    /// </summary>
    public abstract class EditableCollectionViewModel<T> : EditableViewModel, IList<T>, INotifyCollectionChanged
        where T : class
    {
        private readonly ObservableCollection<T> items = new ObservableCollection<T>();
        /// <summary>
        /// Row order as of OnBeginEdit. It is null outside an edit, which makes OnCancelEdit leave
        /// the list as it is.
        /// </summary>
        private List<T> original;

        protected EditableCollectionViewModel(ViewModel parent)
            : this(parent, false)
        {
        }

        protected EditableCollectionViewModel(ViewModel parent, bool inheritWorker)
            : base(parent, inheritWorker)
        {
            // Every change to items is re-raised with this object as sender and followed by a
            // Count change. That includes changes made through the IList members and the rebuild
            // on cancel.
            items.CollectionChanged += (s, e) =>
            {
                var handler = CollectionChanged;
                if (handler != null)
                    handler(this, e);
                RaisePropertyChangedEvent("Count");
            };
            // The second lambda is true only while an edit is open. RemoveCommand's second lambda
            // also requires a non-null row.
            AddCommand = new DelegateCommand(() => Add(CreateItem()), () => IsEditing);
            RemoveCommand = new DelegateCommand<T>(item => Remove(item), item => IsEditing && item != null);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ICommand AddCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// A new row for AddCommand: by default a row made by its parameterless constructor.
        /// </summary>
        protected virtual T CreateItem()
        {
            // T needs a public parameterless constructor, or Activator throws; a subclass for any
            // other T has to override this.
            return (T)Activator.CreateInstance(typeof(T));
        }

        /// <summary>
        /// Adds one row at a time, so each row raises its own Add event and Count change.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
                items.Add(item);
        }

        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            // A shallow copy holding the same row objects. It restores membership and order; the
            // rows' own values are reverted by their CancelEdit.
            original = items.ToList();
            foreach (var editable in items.OfType<IEditableViewModel>())
                editable.BeginEdit();
        }

        protected override void OnEndSave()
        {
            original = null;
            // Filters on the EditableViewModel class, which offers EndEditAfterSave, and skips
            // rows whose edit is already over.
            foreach (var editable in items.OfType<EditableViewModel>().Where(e => e.IsEditing))
                editable.EndEditAfterSave();
            base.OnEndSave();
        }

        protected override void OnCancelEdit()
        {
            // Only rows in the list now are reverted, and that happens before the rebuild.
            // Example: begin an edit on [A, B], remove A and add C to get [B, C]; cancel reverts B
            // and C where they are editing, then Clear and AddRange rebuild [A, B].
            foreach (var editable in items.OfType<IEditableViewModel>().Where(e => e.IsEditing))
                editable.CancelEdit();
            if (original != null)
            {
                items.Clear();
                AddRange(original);
                original = null;
            }
            base.OnCancelEdit();
        }

        public int IndexOf(T item) { return items.IndexOf(item); }
        public void Insert(int index, T item) { items.Insert(index, item); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public T this[int index] { get { return items[index]; } set { items[index] = value; } }
        public void Add(T item) { items.Add(item); }
        public void Clear() { items.Clear(); }
        public bool Contains(T item) { return items.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool Remove(T item) { return items.Remove(item); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
