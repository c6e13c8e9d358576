/*
 * An observable collection whose bulk operations write to the inner Items list directly, so no
 * per-item change events fire. Each bulk change is then announced with one Count, one indexer and
 * one Reset notification. ReplaceWithRange clears and refills through AddRange and sets
 * IsReplacing meanwhile, so handlers of that Reset can tell a replacement from a plain append.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// An observable collection that takes many items with one Reset notice.
    /// </summary>
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        public BulkObservableCollection()
        {
        }

        public BulkObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// True while ReplaceWithRange swaps the items.
        /// </summary>
        public bool IsReplacing { get; private set; }

        public void ReplaceWithRange(IEnumerable<T> items)
        {
            IsReplacing = true;
            try
            {
                // Clearing the inner list raises nothing; the single Reset comes from AddRange
                // while IsReplacing is still true, and the finally clears the flag even if
                // enumerating items throws.
                Items.Clear();
                AddRange(items);
            }
            finally
            {
                IsReplacing = false;
            }
        }

        public int RemoveAll(System.Predicate<T> match)
        {
            var removed = 0;
            // Walking backwards keeps the indices of unvisited items valid after RemoveAt; for
            // example, removing b at index 1 from a, b, c leaves a untouched at 0.
            for (var i = Items.Count - 1; i >= 0; i--)
                if (match(Items[i]))
                {
                    Items.RemoveAt(i);
                    removed++;
                }
            if (removed > 0)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            return removed;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Raised even when items was empty.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
