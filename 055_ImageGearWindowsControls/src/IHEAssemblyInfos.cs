namespace ImageGear.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using ImageGear.Core;

    /// <summary>
    /// Carries descriptive information about an assembly.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">The information text.</param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    /// <summary>
    /// The cache tracks a running byte or unit total against a fixed budget. When an insert would
    /// exceed the budget, it evicts keys in insertion order, oldest first.
    /// </summary>
    internal class LruCache<TKey,TValue>
    {
        /// <summary>
        /// This is the budget that cacheUsage is compared against. It is set once in the
        /// constructor.
        /// </summary>
        private int cacheSize;
        private int cacheUsage;

        /// <summary>
        /// Index 0 holds the oldest insertion. Get does not reorder this list, so eviction follows
        /// insertion order, not access order.
        /// </summary>
        private List<TKey> proximityList;
        private ImGearReadOnlyDictionary<TKey,CacheLine> cacheLineMap;

        public LruCache(int size)
        {
            cacheSize = size;
            proximityList = new List<TKey>();
            cacheLineMap = new ImGearReadOnlyDictionary<TKey,CacheLine>(new Dictionary<TKey,CacheLine>());
        }

        /// <summary>
        /// Get the item in the cache line
        /// </summary>
        public TValue Get(TKey key)
        {
            // Reading a missing key throws KeyNotFoundException. Call Contains first.
            return cacheLineMap[key].Value;
        }

        public bool Contains(TKey key)
        {
            return cacheLineMap.ContainsKey(key);
        }

        /// <summary>
        /// Put the item in the cache.
        /// </summary>
        /// <param name="key">
        /// The Key for the Item
        /// </param>
        /// <param name="value">
        /// The Value for the item
        /// </param>
        /// <param name="size">
        /// The size of the item
        /// </param>
        public void Add(TKey key, TValue value, int size)
        {
            // Entries are evicted until the new item fits or the list is empty. For example, with
            // a budget of 100, a usage of 90 and a new size of 30, entries are removed until usage
            // is 70 or less. An item larger than the whole budget still goes in once everything is
            // evicted, and cacheUsage then exceeds cacheSize.
            while (cacheUsage + size > cacheSize && proximityList.Count > 0)
            {
                TKey oldestKey = proximityList[0];

                proximityList.RemoveAt(0);

                // The size is read before the entry is removed from the map, because it is needed
                // to reduce the usage total.
                CacheLine oldestLine = cacheLineMap[oldestKey];

                cacheUsage -= oldestLine.Size;

                cacheLineMap.RemoveItem(oldestKey);
            }

            CacheLine newLine = new CacheLine
            {
                Value = value,
                Size = size
            };

            // A key that is already cached makes AddItem throw. Eviction has already run by then,
            // so earlier entries may be lost.
            cacheLineMap.AddItem(key, newLine);
            proximityList.Add(key);
            cacheUsage += size;
        }

        public void Remove(TKey key)
        {
            bool removed = proximityList.Remove(key);
            
            // A key that is not cached throws here, after the proximity list has already been
            // updated.
            CacheLine line = cacheLineMap[key];

            cacheUsage -= line.Size;

            cacheLineMap.RemoveItem(key);
        }

        public struct CacheLine
        {
            public TValue Value;
            public int Size;
        }
    }
}
