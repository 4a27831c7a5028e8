/*
 * Holds a set of UTF-16 char values in a private HashSet, so duplicates collapse and insertion
 * order is not kept. The constructors start it empty, filled, from one or more inclusive code
 * intervals, or from a list. After that it can be queried, enumerated and merged with another set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvroLia.CharacterSetTools
{
    /// <summary>
    /// An inclusive range of chars: the constructors that take it add both ends, and a Min above
    /// Max adds nothing.
    /// </summary>
    public struct CodeInterval
    {
        public char Min;
        public char Max;
        public CodeInterval(char min, char max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
    [Serializable]
    public class CharacterSet
    {
        private HashSet<char> _characterHashSet;
        #region Constructors
        public CharacterSet(bool empty)
        {
            this._characterHashSet = new HashSet<char>();
            if(!empty)
                for (char c = '\u0000'; c < '\uFFFF'; c = (char)(c + '\u0001'))
                {
                    this._characterHashSet.Add(c);
                }
        }
        public CharacterSet(char min, char max)
        {
            this._characterHashSet = new HashSet<char>();
            for (int c = min; c <= max; c++)
            {
                this._characterHashSet.Add((char)c);
            }
        }
        public CharacterSet(CodeInterval interval)
        {
            this._characterHashSet = new HashSet<char>();
            for (int c = interval.Min; c <= interval.Max; c++)
            {
                this._characterHashSet.Add((char)c);
            }
        }
        public CharacterSet(List<CodeInterval> intervals)
        {
            this._characterHashSet = new HashSet<char>();
            foreach (CodeInterval interval in intervals)
            {
                for (int c = interval.Min; c <= interval.Max; c++)
                {
                    this._characterHashSet.Add((char)c);
                }
            }
        }
        public CharacterSet(List<char> characterSet)
        {
            this._characterHashSet = new HashSet<char>();
            foreach (char character in characterSet)
            {
                this._characterHashSet.Add(character);
            }
        }


        #endregion
        public int Count
        {
            get { return _characterHashSet.Count; }
        }
        public void Add(char character) {
            this._characterHashSet.Add(character);
        }
        public bool Contains(char character) {
            return this._characterHashSet.Contains(character);
        }
        /// <summary>
        /// Yields boxed chars in HashSet order, which is not sorted by code value.
        /// </summary>
        public IEnumerable CharSetIterator() {
            foreach (char character in _characterHashSet) {
                yield return character;
            }
        }
        /// <summary>
        /// Adds every char of other to this set: chars already present stay only once, and other is
        /// not changed.
        /// </summary>
        public void ExtendWith(CharacterSet other) {
            foreach (char character in other._characterHashSet) {
                this._characterHashSet.Add(character);
            }
        }
    }
}
