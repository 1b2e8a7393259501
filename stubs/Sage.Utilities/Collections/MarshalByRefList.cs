// Stand-in for the maker's Sage.Utilities.Collections library: only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sage.Utilities.Collections
{
    /// <summary>
    /// A list that is passed by reference across application domains.
    /// </summary>
    public class MarshalByRefList<T> : MarshalByRefObject, IEnumerable<T>, IList
    {
        private readonly List<T> _items = new List<T>();

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            _items.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        object IList.this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = (T)value; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            return ((IList)_items).Add(value);
        }

        bool IList.Contains(object value)
        {
            return ((IList)_items).Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return ((IList)_items).IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            ((IList)_items).Insert(index, value);
        }

        void IList.Remove(object value)
        {
            ((IList)_items).Remove(value);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)_items).SyncRoot; }
        }
    }
}
