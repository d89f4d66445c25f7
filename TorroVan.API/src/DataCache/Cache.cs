/*
 * An in-memory map from key to item in which every method takes the lock on the one dictionary
 * before it reads or writes. Get, Contains and Remove return default, return false or do nothing
 * for a null key, while Put has no such check.
 */
using System.Collections.Generic;

namespace TorroVan.DataCache
{
    /// <summary>
    /// Items already loaded from the server, by key. Get gives default (null) for a key not held.
    /// </summary>
    public class Cache<K, V>
    {
        private readonly Dictionary<K, V> items = new Dictionary<K, V>();

        public V Get(K key)
        {
            V value;
            lock (items) {
                // A key stored with a null value gives the same result here as a key never put, so
                // only Contains can tell the two apart.
                return key != null && items.TryGetValue(key, out value) ? value : default(V);
            }
        }

        public void Put(K key, V value)
        {
            lock (items) {
                items[key] = value;
            }
        }

        public bool Contains(K key)
        {
            lock (items) {
                return key != null && items.ContainsKey(key);
            }
        }

        public void Clear()
        {
            lock (items) {
                items.Clear();
            }
        }

        public void Remove(K key)
        {
            lock (items) {
                if (key != null) {
                    items.Remove(key);
                }
            }
        }
    }
}
