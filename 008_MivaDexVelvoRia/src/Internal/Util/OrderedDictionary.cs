/*
 * A dictionary that keeps its entries in insertion order. A list holds the key-value pairs in
 * order, and a map gives each key's position in that list; every change keeps
 * indexByKey[entries[i].Key] equal to i. Lookups go through the map and then the list, while
 * enumeration and copying walk the list. Overwriting a key keeps its position, and removal shifts
 * later entries down and renumbers them; Count comes from the map.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    internal class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Maps each key to its list position and holds the key comparer used by all lookups.
        /// </summary>
        private readonly Dictionary<TKey, int> indexByKey;

        private readonly List<KeyValuePair<TKey, TValue>> entries;

        public OrderedDictionary()
        {
            this.indexByKey = new Dictionary<TKey, int>();
            this.entries = new List<KeyValuePair<TKey, TValue>>();
        }

        public OrderedDictionary(OrderedDictionary<TKey, TValue> other)
        {
            // The map and the list are both copied and the comparer is reused, so the copy changes
            // independently of the original; reference-type values are shared, not cloned.
            this.indexByKey = new Dictionary<TKey, int>(other.indexByKey, other.indexByKey.Comparer);
            this.entries = new List<KeyValuePair<TKey, TValue>>(other.entries);
        }

        public OrderedDictionary(IEqualityComparer<TKey> comparer)
        {
            this.indexByKey = new Dictionary<TKey, int>(comparer);
            this.entries = new List<KeyValuePair<TKey, TValue>>();
        }

        public OrderedDictionary(int capacity)
        {
            this.indexByKey = new Dictionary<TKey, int>(capacity);
            this.entries = new List<KeyValuePair<TKey, TValue>>(capacity);
        }

        public OrderedDictionary(int capacity, IEqualityComparer<TKey> comparer)
        {
            this.indexByKey = new Dictionary<TKey, int>(capacity, comparer);
            this.entries = new List<KeyValuePair<TKey, TValue>>(capacity);
        }

        public OrderedDictionary(IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Only a non-generic ICollection supplies a count to presize both stores; any other
            // source starts at default capacity.
            var collection = source as ICollection;
            if (collection != null)
            {
                this.indexByKey = new Dictionary<TKey, int>(collection.Count);
                this.entries = new List<KeyValuePair<TKey, TValue>>(collection.Count);
            }
            else
            {
                this.indexByKey = new Dictionary<TKey, int>();
                this.entries = new List<KeyValuePair<TKey, TValue>>();
            }

            // Because this goes through the indexer, a key repeated in source does not throw: the
            // later value wins and the key keeps its first position. For example,
            // (a,1),(b,2),(a,3) yields a=3 then b=2.
            foreach (var pair in source)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public OrderedDictionary(IEnumerable<KeyValuePair<TKey, TValue>> source, IEqualityComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            var collection = source as ICollection;
            if (collection != null)
            {
                this.indexByKey = new Dictionary<TKey, int>(collection.Count, comparer);
                this.entries = new List<KeyValuePair<TKey, TValue>>(collection.Count);
            }
            else
            {
                this.indexByKey = new Dictionary<TKey, int>(comparer);
                this.entries = new List<KeyValuePair<TKey, TValue>>();
            }

            // Repeated keys are handled as in the constructor above, compared with the given
            // comparer.
            foreach (var pair in source)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public bool ContainsKey(TKey key)
        {
            return this.indexByKey.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            this.AddEntry(key, value);
        }

        private void AddEntry(TKey key, TValue value)
        {
            var entry = new KeyValuePair<TKey, TValue>(key, value);
            // Dictionary.Add throws on a duplicate key before the entry is appended to the list,
            // so the list and the index stay in step.
            this.indexByKey.Add(key, this.entries.Count);
            this.entries.Add(entry);
        }

        public bool Remove(TKey key)
        {
            var index = default(int);
            if (!this.indexByKey.TryGetValue(key, out index))
            {
                return false;
            }

            this.RemoveEntryAt(index, key);
            return true;
        }

        /// <summary>
        /// The caller passes the key stored at index. For example, with entries a,b,c, removing a
        /// leaves b,c, and then b is renumbered 0 and c 1; the cost grows with the number of
        /// entries after index.
        /// </summary>
        private void RemoveEntryAt(int index, TKey key)
        {
            this.entries.RemoveAt(index);
            this.indexByKey.Remove(key);

            for (var i = index; i < this.entries.Count; i++)
            {
                var entry = this.entries[i];
                this.indexByKey[entry.Key] = i;
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (this.indexByKey.TryGetValue(key, out var index))
            {
                value = this.entries[index].Value;
                return true;
            }

            value = default(TValue);
            return false;
        }

        /// <summary>
        /// Returns the key's position only when the stored value also equals value under TValue's
        /// default comparer, and -1 otherwise; the pair-based Contains and Remove use this.
        /// </summary>
        private int IndexOf(TKey key, TValue value)
        {
            if (this.indexByKey.TryGetValue(key, out var index))
            {
                if (EqualityComparer<TValue>.Default.Equals(value, this.entries[index].Value))
                {
                    return index;
                }
            }

            return -1;
        }

        public TValue this[TKey key]
        {
            get
            {
                // A missing key throws KeyNotFoundException from the map.
                var index = this.indexByKey[key];
                return this.entries[index].Value;
            }

            // An existing key is replaced in place, so its order is kept, while a new key is
            // appended.
            set
            {
                if (!this.indexByKey.TryGetValue(key, out var index))
                {
                    this.AddEntry(key, value);
                }
                else
                {
                    this.SetEntry(index, key, value);
                }
            }
        }

        private void SetEntry(int index, TKey key, TValue value)
        {
            var entry = new KeyValuePair<TKey, TValue>(key, value);
            this.entries[index] = entry;
        }

        /// <summary>
        /// Each read builds a new array in the current order, so later changes do not show in it.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                return this.entries.Select(pair => pair.Key).ToArray();
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                return this.entries.Select(pair => pair.Value).ToArray();
            }
        }

        public void Clear()
        {
            this.indexByKey.Clear();
            this.entries.Clear();
        }

        public int Count
        {
            get { return this.indexByKey.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Enumerates in insertion order; changing the dictionary during enumeration makes the list
        /// enumerator throw.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return this.IndexOf(item.Key, item.Value) >= 0;
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Copies the pairs in insertion order.
            this.entries.CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            var index = this.IndexOf(item.Key, item.Value);
            if (index < 0)
            {
                return false;
            }

            this.RemoveEntryAt(index, item.Key);
            return true;
        }
    }
}
