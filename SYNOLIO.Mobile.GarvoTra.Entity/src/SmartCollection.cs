/*
 * Extends ObservableCollection with bulk changes that raise one Reset notification instead of one
 * event per item. It adds a locked replace-all and a locked snapshot copy, which share one
 * ReaderWriterLockSlim; AddRange and RemoveAll take no lock themselves. ResetWithDispatcher hands
 * Reset to the supplied dispatcher.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SmartCollection<T> : ObservableCollection<T>
    {
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        public void AddRange(IEnumerable<T> range)
        {
            // Writes to Items directly and so skips the per-item events. Listeners learn of the
            // change only from the Count, Item[] and Reset notifications below.
            foreach (var item in range)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            NotifyCollectionChanged();
        }

        public void RemoveAll(System.Predicate<T> match)
        {
            (Items as List<T>).RemoveAll(match);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            NotifyCollectionChanged();
        }

        public void Reset(IEnumerable<T> range)
        {
            try
            {
                // Event handlers run while this write lock is held, so a handler must not call
                // SafeCopy or Reset here; the lock's default no-recursion policy throws
                // LockRecursionException.
                readerWriterLock.EnterWriteLock();
                this.Items.Clear();
                AddRange(range);
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        public ICollection<T> SafeCopy()
        {
            try
            {
                readerWriterLock.EnterReadLock();
                // Returns a new List, so later changes to the collection do not affect the copy
                // the caller holds.
                return this.ToList();
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }

        public void NotifyCollectionChanged()
        {
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

		public void ResetWithDispatcher(IEnumerable<T> range, IUIDispatcher dispatcher)
		{
			if (dispatcher == null)
				throw new System.ArgumentNullException("dispatcher", "Dispatcher is null, consider using an overload method if you do not want to use the dispatcher for collection reset");

			// The range is enumerated only when the dispatcher runs this delegate, not at the time
			// of this call.
			dispatcher.CheckBeginInvokeOnUI(() =>
			{
				Reset(range);
			});
		}
	}
}
