/*
 * Provides the same checked, offset-based window as ArraySlice, but over any IList, so a list can
 * be cut into sub-ranges without copying. Each index is checked against Count and then shifted by
 * the view's start. Writes through the indexer go straight into the shared list.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.Comparison;

namespace A
{
    class KParray<T>
    {
        /// <summary>
        /// This is the same sub-range view as ArraySlice, but over an IList. Changes to the source list's
        /// length after construction are not tracked, so Count can become stale.
        /// </summary>
        private readonly IList<T> _array;
        private readonly int _start;
        public readonly int Count;

        /// <summary>
        /// An empty view with no list. Count is 0, so every index throws.
        /// </summary>
        public KParray()
        {
            this._array = null;
            this._start = 0;
            this.Count = 0;
        }

        public KParray(IList<T> array, int start)
        {
            // start equal to array.Count is accepted and gives an empty view.
            if (start < 0 || start > array.Count)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = array;
            this._start = start;
            this.Count = array.Count - start;
        }

        public KParray(IList<T> array, int start, int count)
        {
            if (count < 0 || start < 0 || start + count > array.Count)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = array;
            this._start = start;
            this.Count = count;
        }

        /// <summary>
        /// A view of a view adds offsets. For a list of 10, a view at 2 with count 6 covers 2 to 7,
        /// and a view of that at 3 gets start 5 and Count 3, ending at the parent's last element.
        /// </summary>
        public KParray(KParray<T> other, int start)
        {
            if (start < 0 || start > other.Count)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = other._array;
            this._start = other._start + start;
            this.Count = other.Count - start;
        }

        public KParray(KParray<T> other, int start, int count)
        {
            if (count < 0 || start < 0 || start + count > other.Count)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = other._array;
            this._start = other._start + start;
            this.Count = count;
        }

        public T this[int index]
        {
            get
            {
                // The bounds are those of the view, 0 up to Count, not those of the underlying list.
                if (index < 0 || index >= this.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                return this._array[this._start + index];
            }

            set
            {
                if (index < 0 || index >= this.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                this._array[this._start + index] = value;
            }
        }
    }
}
