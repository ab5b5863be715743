// Stand-in for Realm .NET 10.x (not served here): the live list a managed object's IList property returns.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Realms
{
    internal interface IRealmList
    {
    }

    /// <summary>A list whose items live in a stored array; RealmObject items are stored inline as rows.</summary>
    internal sealed class RealmList<T> : IList<T>, IRealmList
    {
        /// <summary>
        /// Unlike Realm's lists, this one raises no collection-changed or property-changed
        /// notifications.
        /// </summary>
        private readonly Realm _realm;
        private readonly JArray _array;

        public RealmList(Realm realm, JArray array)
        {
            _realm = realm;
            _array = array;
        }

        public T this[int index]
        {
            get => (T)_realm.FromToken(typeof(T), _array[index]);
            set
            {
                _realm.EnsureInWrite();
                _array[index] = _realm.ToToken(value);
            }
        }

        public int Count => _array.Count;

        public bool IsReadOnly => false;

        public void Add(T item) => Insert(_array.Count, item);

        public void Insert(int index, T item)
        {
            _realm.EnsureInWrite();
            _array.Insert(index, _realm.ToToken(item));
        }

        public void RemoveAt(int index)
        {
            _realm.EnsureInWrite();
            _array.RemoveAt(index);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            _realm.EnsureInWrite();
            _array.Clear();
        }

        public int IndexOf(T item)
        {
            for (int i = 0; i < _array.Count; i++)
            {
                if (Equals(this[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(T item) => IndexOf(item) >= 0;

        public void CopyTo(T[] array, int arrayIndex)
        {
            // No bounds check comes first, so a short array throws IndexOutOfRangeException
            // partway through copying; Realm checks up front and throws an argument exception.
            for (int i = 0; i < _array.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _array.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
