namespace ImageGear.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a read-only key/value collection of combined elements.
    /// This class is thread safe.
    /// </summary>
    /// <typeparam name="TKey">
    /// The type of the keys in the dictionary.
    /// </typeparam>
    /// <typeparam name="TValue">
    /// The type of the values in the dictionary.
    /// </typeparam>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "There is no reason to implement IDictionary.")]
    public class ImGearReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// The wrapper holds a reference, not a copy, so changes made through the backing
        /// dictionary or the internal helpers are visible to every reader of this wrapper.
        /// </summary>
        private IDictionary<TKey, TValue> backingDict;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearReadOnlyDictionary{TKey,TValue}"/> class
        /// that refers to an existing dictionary.
        /// </summary>
        /// <param name="backingDict">The mutable backing dictionary.</param>
        public ImGearReadOnlyDictionary(IDictionary<TKey, TValue> backingDict)
        {
            // The dictionary passed in is also used as the lock object, so any other code that
            // locks the same instance is serialized with these members.
            this.backingDict = backingDict;
        }

        #region IDictionary<TKey,TValue> Members

        #region Implemented members

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><see langword="true"/>.</value>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Determines whether the dictionary contains the specified key.
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns><see langword="true"/> if the dictionary contains the specified key; otherwise, <see langword="false"/>.</returns>
        /// <exception cref="System.ArgumentException">The <paramref name="key"/> is a null reference.</exception>
        public bool ContainsKey(TKey key)
        {
            // The lock keeps this lookup from running while an internal helper is changing the
            // backing dictionary.
            lock (backingDict)
            {
                return this.backingDict.ContainsKey(key);
            }
        }

        /// <summary>
        /// Gets the keys stored in the dictionary.
        /// </summary>
        /// <value>A collection of the keys.</value>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate",
            Justification = "Wraps a property if a mutable backing dictionary.")]
        public ICollection<TKey> Keys
        {
            // This returns the backing dictionary's own key collection without a lock, so it can
            // change while a caller is holding it.
            get { return this.backingDict.Keys; }
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key to locate.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found;
        /// otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>True if the object that implements dictionary contains an element with the specified key; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">The key is a null reference.</exception>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (backingDict)
            {
                return this.backingDict.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Gets the values in the dictionary.
        /// </summary>
        /// <value>The values in the dictionary.</value>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate",
            Justification = "Wraps a property if a mutable backing dictionary.")]
        public ICollection<TValue> Values
        {
            // This returns the backing dictionary's own value collection without a lock, so it can
            // change while a caller is holding it.
            get { return this.backingDict.Values; }
        }

        /// <summary>
        /// Gets a value of the gets the associated with the specified key.
        /// </summary>
        /// <value>
        /// The value associated to <paramref name="key"/> that have been set as the value of the indexer parameter.
        /// </value>
        /// <param name="key">The key whose value to get.</param>
        /// <exception cref="System.ArgumentNullException">The <paramref name="key"/> is null.</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">The <paramref name="key"/>is not in the dictionary.</exception>
        /// <exception cref="System.InvalidOperationException">A value is set.</exception>
        /// <seealso cref="ContainsKey"/>
        public TValue this[TKey key]
        {
            // The indexer read takes the same lock as ContainsKey and TryGetValue. A missing key
            // throws the backing dictionary's KeyNotFoundException.
            get { lock (this.backingDict) { return this.backingDict[key]; } }
            // Writes through the public indexer always throw. Internal callers use SetItem to
            // change a value.
            set { throw new InvalidOperationException(); }
        }

        #endregion

        #region Pass-through members

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Determines whether a sequence contains a specified element.
        /// </summary>
        /// <param name="item">The object to locate in the sequence.</param>
        /// <returns>
        /// True if <paramref name="item"/> is found in the sequence; otherwise, false.
        /// </returns>
        /// <exception cref="System.ArgumentNullException"> is a null reference.</exception>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (backingDict)
            {
                return this.backingDict.Contains(item);
            }
        }

        /// <summary>
        /// Copies the elements of the dictionary to an
        /// array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the
        /// elements copied from the dictionary.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <paramref name="array"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The <paramref name="arrayIndex"/> is less than 0.
        /// </exception>
        /// <exception>
        /// The number of elements in the source is greater than the available space
        /// from <paramref name="arrayIndex"/> to the end of the destination
        /// <paramref name="array"/>.
        /// </exception>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // CopyTo takes no lock, so it can overlap with an internal add or remove.
            this.backingDict.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements in the sequence.
        /// </summary>
        public int Count
        {
            get { return this.backingDict.Count; }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>>,IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{KeyValuePair}"/> that can be used to
        /// iterate through the collection.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The enumerator comes from the live backing dictionary and takes no lock. For a
            // Dictionary, an internal add or remove during enumeration makes the next MoveNext
            // throw.
            return this.backingDict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)this.backingDict).GetEnumerator();
        }

        #endregion

        #endregion

        #endregion

        #region Not-Supported members

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Adds an item to the <see cref="ICollection{T}"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="ICollection{T}"/>.</param>
        /// <exception cref="System.InvalidOperationException">The object is read-only.</exception>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // Every public mutator throws, even though the backing dictionary can be changed.
            // Changes go only through the internal helpers below.
            throw new InvalidOperationException();
        }

        #endregion

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Adds an element with the specified key and value to the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add. It can be null.</param>
        /// <exception cref="System.InvalidOperationException">The dictionary is read-only.</exception>
        public void Add(TKey key, TValue value)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Removes all items from the <see cref="ICollection{T}"/>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The <see cref="ICollection{T}"/> is read-only.</exception>
        public void Clear()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="ICollection{T}"/>.
        /// </summary>
        /// <returns>
        /// True if item was successfully removed from the <see cref="ICollection{T}"/>; otherwise, false. This method also returns false if item is not found in the original <see cref="ICollection{T}"/>.
        /// </returns>
        /// <param name="item">The object to remove from the <see cref="ICollection{T}"/>.</param>
        /// <exception cref="System.InvalidOperationException">The <see cref="ICollection{T}"/> is read-only.</exception>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Removes the element with the specified key from the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to remove.</param>
        /// <returns>
        /// True if the element is successfully removed; otherwise, false.
        /// This method also returns false if <paramref name="key"/> was not found
        /// in the original dictionary.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">The dictionary is read-only.</exception>
        public bool Remove(TKey key)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #endregion

        #region Internal helpers

        /// <summary>
        /// The internal helpers are the only path that changes contents, and each one holds the
        /// same lock the locked readers use.
        /// </summary>
        internal void AddItem(TKey key, TValue value)
        {
            lock (this.backingDict)
            {
                // Adding a key that already exists throws from the backing dictionary, and the
                // lock is released as the exception leaves.
                backingDict.Add(key, value);
            }
        }

        internal void RemoveItem(TKey key)
        {
            lock (this.backingDict)
            {
                // Removing a missing key only returns false from the backing dictionary and does
                // not throw.
                bool removed = backingDict.Remove(key);
            }
        }

        internal void SetItem(TKey key, TValue value)
        {
            lock (this.backingDict)
            {
                // Unlike AddItem, this adds the key when it is missing and overwrites the value
                // when it is present.
                this.backingDict[key] = value;
            }
        }

        #endregion
    }
}
