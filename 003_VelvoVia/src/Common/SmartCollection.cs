using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

namespace Common
{
    /// <summary>
    /// ObservableCollection that can apply bulk changes with a single Reset notification instead of
    /// one event per item.
    /// </summary>
    public class SmartCollection<T>
        : ObservableCollection<T>
    {
        public SmartCollection()
            : base()
        {
        }

        public SmartCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public SmartCollection(List<T> list)
            : base(list)
        {
        }

        public void AddRange(IEnumerable<T> range, bool sendNotification = false)
        {
            // Lets a caller force the notifications even when the range is empty, for example
            // after the items were cleared.
            var changed = sendNotification;

            foreach (var item in range)
            {
                // Adding to Items directly skips the per-item CollectionChanged events.
                Items.Add(item);
                changed = true;
            }

            if (changed)
            {
                // Count and Item[] are raised before Reset, as ObservableCollection does for its
                // own changes.
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Synchronizes the items in this collection with a desired range. A single reset is notified when anything changed.
        /// It is not recommended when sync order is important.
        /// </summary>
        /// <param name="range">The desired items in the collection.</param>
        public void SyncWith(IEnumerable<T> range)
        {
            var changed = false;
            
            // Lazy, so Contains sees items added earlier in this loop, and a duplicate in range is
            // added only once.
            var left = range.Where(elem => !Items.Contains(elem));

            foreach (var item in left)
            {
                Items.Add(item);
                changed = true;
            }

            // Materialised first because removing from Items while enumerating this collection
            // would throw.
            var remove = this.Where(elem => !range.Contains(elem)).ToList();

            foreach (var item in remove)
            {
                Items.Remove(item);
                changed = true;
            }

            if (changed)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Notifies listeners of count and item array changes, as well as a general change.
        /// </summary>
        public void Notify()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Resets the items in this collection to a desired range.
        /// </summary>
        /// <param name="range">The range of items that should be in the collection.</param>
        public void Reset(IEnumerable<T> range)
        {
            // Notification is needed if items were cleared, even when the new range is empty.
            var sendNotification = Items.Any();

            Items.Clear();
            AddRange(range, sendNotification);
        }
    }
}
