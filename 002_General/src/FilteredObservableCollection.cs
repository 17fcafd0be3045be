/*
 * Presents a live, filtered view of an ObservableCollection: every read, index lookup and edit
 * walks the source and counts only items the Filter predicate accepts, so view indexes map to
 * source positions by skipping rejected items. A null Filter passes everything straight through to
 * the source. Source change events are re-raised with rejected items stripped out, and source
 * property notifications are forwarded with this view as sender. Changing Filter raises no event
 * by itself, so listeners see the new view only on a later source change or a fresh read.
 */
namespace General
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    public class FilteredObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private ObservableCollection<T> collection;
        /// <summary>
        /// Null means no filtering; otherwise the predicate decides which source items are visible,
        /// and it is read fresh on every call.
        /// </summary>
        private Predicate<T> filter;

        public FilteredObservableCollection(ObservableCollection<T> collection)
        {
            filter = null;
            this.collection = collection;

            // These subscriptions feed OnCollectionChanged and OnPropertyChanged; the cast is
            // needed because ObservableCollection exposes PropertyChanged only through the
            // interface.
            this.collection.CollectionChanged += OnCollectionChanged;
            ((INotifyPropertyChanged)collection).PropertyChanged += OnPropertyChanged;
        }

        public void Add(T item)
        {
            // An item the filter rejects cannot be added through the view; accepted items go to
            // the end of the source.
            if (filter != null && !filter(item)) throw new InvalidOperationException();
            collection.Add(item);
        }
        public int Add(object value)
        {
            Add((T)value);
            // The returned index comes from a fresh search, so with equal duplicates it is the
            // first visible match, not necessarily the item just added.
            return IndexOf(value);
        }
        public void Clear()
        {
            // With a filter only visible items are removed and hidden ones stay; i advances only
            // when an item is kept, because RemoveAt shifts the next item into slot i.
            if (filter == null) collection.Clear();
            else for (int i = 0; i < collection.Count; )
                {
                    T item = collection[i];
                    if (filter(item)) collection.RemoveAt(i);
                    else ++i;
                }
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Handlers attach to the private collectionchanged field, which OnCollectionChanged
            // raises with filtered arguments instead of passing the source's events through.
            add { collectionchanged += value; }
            remove { collectionchanged -= value; }
        }
        public bool Contains(T item)
        {
            if (filter != null && !filter(item)) return false;
            return collection.Contains(item);
        }
        public bool Contains(object value)
        {
            // With a filter set, the cast throws InvalidCastException when value is not a T.
            if (filter != null && !filter((T)value)) return false;
            return ((IList)collection).Contains(value);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (filter == null) collection.CopyTo(array, arrayIndex);
            else for (int i = 0; i < collection.Count; ++i)
                {
                    T item = collection[i];
                    // Visible items are packed into consecutive slots; for example, source
                    // [1,2,3,4] with an even-only filter writes 2 and 4 to array[arrayIndex] and
                    // array[arrayIndex+1].
                    if (filter(item)) array[arrayIndex++] = item;
                }
        }
        public void CopyTo(Array array, int index)
        {
            if (filter == null) ((ICollection)collection).CopyTo(array, index);
            else for (int i = 0; i < collection.Count; ++i)
                {
                    T item = collection[i];
                    if (filter(item)) array.SetValue(item, index++);
                }
        }

        public int Count
        {
            get
            {
                if (filter == null) return collection.Count;
                else
                {
                    // Each read scans the whole source and applies the filter to every item, so
                    // the cost grows with the source size.
                    int c = 0;
                    for (int i = 0; i < collection.Count; ++i)
                    {
                        T item = collection[i];
                        if (filter(item)) ++c;
                    }
                    return c;
                }
            }
        }

        public Predicate<T> Filter
        {
            get { return filter; }
            set { filter = value; }
        }
        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator reads Filter on each step rather than capturing it, so a filter
            // change mid-enumeration affects the remaining items.
            return new FilteredEnumerator(this, collection.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new FilteredEnumerator(this, collection.GetEnumerator());
        }

        public int IndexOf(T item)
        {
            if (filter == null) return collection.IndexOf(item);
            else
            {
                // c counts visible items before the match, which makes it the view index; for
                // example, source [1,2,3,4] with an even-only filter gives IndexOf(4) = 1.
                int c = 0;
                for (int i = 0; i < collection.Count; ++i)
                {
                    T sourceItem = collection[i];
                    if (filter(sourceItem))
                    {
                        if (sourceItem.Equals(item)) return c;
                        ++c;
                    }
                }
                return -1;
            }
        }
        public int IndexOf(object value)
        {
            // Values that are not a T, including null, give -1.
            if (value is T) return IndexOf((T)value);
            return -1;
        }

        public void Insert(int index, T item)
        {
            if (filter != null && !filter(item)) throw new InvalidOperationException();

            // View index 0 always maps to source index 0, even when hidden items come first.
            if (filter == null || index == 0) collection.Insert(index, item);
            else
            {
                for (int i = 0; i < collection.Count; ++i)
                {
                    T sourceItem = collection[i];
                    if (filter(sourceItem))
                    {
                        // For index n above 0 the item goes directly after the n-th visible item;
                        // for example, source [1,2,3,4], even-only filter, Insert(1, 6) finds 2 at
                        // source index 1 and inserts at 2, giving [1,2,6,3,4]. Index equal to
                        // Count appends after the last visible item, and larger or negative
                        // indexes never reach zero and throw.
                        if (--index == 0)
                        {
                            collection.Insert(i + 1, item);
                            return;
                        }
                    }
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        public void Insert(int index, object value)
        {
            Insert(index, (T)value);
        }
        /// <summary>
        /// These capability properties report the source's values and are not affected by the
        /// filter.
        /// </summary>
        public bool IsFixedSize
        {
            get { return ((IList)collection).IsFixedSize; }
        }
        public bool IsReadOnly
        {
            get { return ((IList)collection).IsReadOnly; }
        }
        public bool IsSynchronized
        {
            get { return ((ICollection)collection).IsSynchronized; }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertychanged += value; }
            remove { propertychanged -= value; }
        }

        public bool Remove(T item)
        {
            // An item the filter rejects counts as not in the view, so false is returned and the
            // source is left untouched.
            if (filter != null && !filter(item)) return false;
            return collection.Remove(item);
        }
        public void Remove(object value)
        {
            // Non-T values and values the filter rejects are ignored without any signal, since
            // this overload returns nothing.
            if (!(value is T && (filter == null || filter((T)value)))) return;
            ((IList)collection).Remove(value);
        }
        public void RemoveAt(int index)
        {
            if (filter == null) collection.RemoveAt(index);
            else
            {
                // Counts index down over visible items and removes the source item where it
                // reaches zero; for example, source [1,2,3,4] with an even-only filter,
                // RemoveAt(1) removes 4 at source index 3. Out-of-range indexes throw only after
                // the full scan.
                for (int i = 0; i < collection.Count; ++i)
                {
                    T item = collection[i];
                    if (filter(item))
                    {
                        if (index == 0)
                        {
                            collection.RemoveAt(i);
                            return;
                        }
                        --index;
                    }
                }
                throw new ArgumentOutOfRangeException();
            }
        }
        public object SyncRoot
        {
            get { return ((ICollection)collection).SyncRoot; }
        }

        public T this[int index]
        {
            get
            {
                // Without a filter, range checking is left to the source; with one, the view index
                // maps to a source position the same way RemoveAt does.
                if (filter == null) return collection[index];
                else
                    for (int i = 0; i < collection.Count; ++i)
                    {
                        T item = collection[i];
                        if (filter(item))
                        {
                            if (index == 0)
                            {
                                return item;
                            }
                            --index;
                        }
                    }
                throw new ArgumentOutOfRangeException();
            }
            set
            {
                if (filter == null) collection[index] = value;
                else
                {
                    // The new value must pass the filter, and the check comes before the scan, so
                    // a rejected value throws InvalidOperationException even when the index is out
                    // of range.
                    if (!filter(value)) throw new InvalidOperationException();
                    for (int i = 0; i < collection.Count; ++i)
                    {
                        T item = collection[i];
                        if (filter(item))
                        {
                            if (index == 0)
                            {
                                collection[i] = value;
                                return;
                            }
                            else --index;
                        }
                    }
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        object IList.this[int index]
        {
            get { return this[index]; }
            // The cast throws InvalidCastException for values that are not a T.
            set { this[index] = (T)value; }
        }

        /// <summary>
        /// Backing delegate for CollectionChanged; only OnCollectionChanged raises it.
        /// </summary>
        event NotifyCollectionChangedEventHandler collectionchanged;
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Nothing is computed unless a listener is attached.
            if (collectionchanged != null)
            {
                // The filter is applied at event time, so a removed item that passed when added
                // but fails now is left out of the forwarded Remove.
                List<T> added = new List<T>();
                if (e.NewItems != null)
                    foreach (T item in e.NewItems)
                        if (filter == null || filter(item)) added.Add(item);

                List<T> removed = new List<T>();
                if (e.OldItems != null)
                    foreach (T item in e.OldItems)
                        if (filter == null || filter(item)) removed.Add(item);

                List<T> add = new List<T>();
                List<T> remove = new List<T>();
                List<T> replace = new List<T>();

                // An item found in both lists becomes a Replace, and the rest split into Add and
                // Remove; for example, replacing 2 by 6 under an even-only filter gives add [6]
                // and remove [2], raised as two separate events.
                foreach (T item in added)
                    if (removed.Contains(item)) replace.Add(item);
                    else add.Add(item);

                foreach (T item in removed)
                    if (added.Contains(item)) continue;
                    else remove.Add(item);

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        // Events carry item lists without indexes and fire in the order Add,
                        // Replace, Remove; a Move puts the same item in both lists, so it is
                        // raised as a Replace of that item with itself.
                        if (add.Count > 0) collectionchanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, add));
                        if (replace.Count > 0) collectionchanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, replace, replace));
                        if (remove.Count > 0) collectionchanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, remove));
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset carries no item lists, so it is forwarded as is.
                        collectionchanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                        break;
                }
            }
        }
        /// <summary>
        /// Steps the source enumerator and skips items the current filter rejects.
        /// </summary>
        private class FilteredEnumerator : IEnumerator<T>
        {
            FilteredObservableCollection<T> _filteredcollection;
            IEnumerator<T> _enumerator;
            public FilteredEnumerator(FilteredObservableCollection<T> filteredcollection, IEnumerator<T> enumerator)
            {
                _filteredcollection = filteredcollection;
                _enumerator = enumerator;
            }
            public T Current
            {
                get
                {
                    if (_filteredcollection.Filter == null) return _enumerator.Current; else
                    {
                        // Current re-tests the filter, so if Filter changed after MoveNext and now
                        // rejects the current item, reading it throws.
                        if (!_filteredcollection.Filter(_enumerator.Current)) throw new InvalidOperationException();
                        return _enumerator.Current;
                    }
                }
            }
            public void Dispose()
            {
                _enumerator.Dispose();
            }
            object IEnumerator.Current
            {
                get { return this.Current; }
            }
            public bool MoveNext()
            {
                while (true)
                {
                    if (!_enumerator.MoveNext()) return false;
                    // Loops past rejected items and returns false only once the source is
                    // exhausted.
                    if (_filteredcollection.Filter == null || _filteredcollection.Filter(_enumerator.Current)) return true;
                }
            }
            public void Reset()
            {
                _enumerator.Reset();
            }
        }
        /// <summary>
        /// Backing delegate for PropertyChanged; only OnPropertyChanged raises it.
        /// </summary>
        event PropertyChangedEventHandler propertychanged;
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (propertychanged != null)
                propertychanged(this, e);
        }
    }
}
