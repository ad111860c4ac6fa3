namespace Allavik.Windows.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// 항목을 읽을 때 해당 구간만 <see cref="IVirtualizingSource{T}"/>에서 가져와 보관하는 읽기 전용 목록입니다.
    /// </summary>
    /// <typeparam name="T">항목의 형식입니다.</typeparam>
    public class VirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged
    {
        private const int PageSize = 20;

        private readonly IVirtualizingSource<T> source;
        private readonly Dictionary<int, T[]> pages = new Dictionary<int, T[]>();
        private int count = -1;

        /// <summary>
        /// <see cref="VirtualizingCollection{T}"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        public VirtualizingCollection(IVirtualizingSource<T> source)
        {
            if (source == null)
            {
                throw Error.ArgumentNull("source");
            }
            this.source = source;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                if (this.count < 0)
                {
                    this.count = this.source.QueryCount();
                }
                return this.count;
            }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= this.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                T[] page;
                int pageIndex = index / PageSize;
                if (!this.pages.TryGetValue(pageIndex, out page))
                {
                    // Materialised at once: the source may start work per enumerated item.
                    page = this.source.QueryRange(pageIndex * PageSize, PageSize).ToArray();
                    this.pages[pageIndex] = page;
                }
                return page[index % PageSize];
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 보관한 항목을 버리고 목록이 바뀌었음을 알립니다.
        /// </summary>
        public void Reset()
        {
            this.pages.Clear();
            this.count = -1;
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(T item)
        {
            foreach (var page in this.pages)
            {
                int i = Array.IndexOf(page.Value, item);
                if (i >= 0)
                {
                    return page.Key * PageSize + i;
                }
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < this.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public void Add(T item) { throw new NotSupportedException(); }
        public void Insert(int index, T item) { throw new NotSupportedException(); }
        public bool Remove(T item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }

        #region IList

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        int IList.Add(object value) { throw new NotSupportedException(); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < this.Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        #endregion
    }
}
