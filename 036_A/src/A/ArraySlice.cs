/*
 * Gives a read-and-write window onto a run of a shared array without copying it. Each index is
 * checked against the slice count C and then shifted by the slice start. Slices of slices add
 * their offsets: for an array of length 10, new ArraySlice(array, 2, 5) covers elements 2 to 6,
 * and new ArraySlice(that, 1, 3) gets start 3 and count 3, covering 3 to 5.
 */
using System;

using ImageGear.Core;
using ImageGear.Comparison;

namespace A
{
    // Helper class to chop list in halves
    class ArraySlice<T>
    {
        private readonly T[] _array;
        private readonly int _start;
        public readonly int C;

        /// <summary>
        /// An empty slice with no array. C is 0, so every index throws before the null array is
        /// reached.
        /// </summary>
        public ArraySlice()
        {
            this._array = null;
            this._start = 0;
            this.C = 0;
        }

        public ArraySlice(T[] array, int start)
        {
            // start may equal array.Length, which gives an empty slice with C of 0.
            if (start < 0 || start > array.Length)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = array;
            this._start = start;
            this.C = array.Length - start;
        }

        public ArraySlice(T[] array, int start, int count)
        {
            // start + count may equal array.Length, so a slice can end exactly at the array end.
            if (count < 0 || start < 0 || start + count > array.Length)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = array;
            this._start = start;
            this.C = count;
        }

        public ArraySlice(ArraySlice<T> other, int start)
        {
            if (start < 0 || start > other.C)
            {
                throw new IndexOutOfRangeException();
            }

            // Shares the parent's array. Bounds are checked against the parent's count, not the
            // whole array.
            this._array = other._array;
            this._start = other._start + start;
            this.C = other.C - start;
        }

        public ArraySlice(ArraySlice<T> other, int start, int count)
        {
            if (count < 0 || start < 0 || start + count > other.C)
            {
                throw new IndexOutOfRangeException();
            }

            this._array = other._array;
            this._start = other._start + start;
            this.C = count;
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= this.C)
                {
                    throw new IndexOutOfRangeException();
                }

                return this._array[this._start + index];
            }

            set
            {
                if (index < 0 || index >= this.C)
                {
                    throw new IndexOutOfRangeException();
                }

                this._array[this._start + index] = value;
            }
        }
    }
}
