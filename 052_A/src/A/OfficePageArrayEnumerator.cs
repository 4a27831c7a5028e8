/*
 * Non-generic enumerator over an OfficePageArray. Current reads through the array's indexer, so
 * stepping through loads any page not yet loaded. MoveNext compares against Count on every call,
 * so it follows the list's current length rather than a snapshot taken at the start.
 */
#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace A
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "This is logical groupping.")]
    internal sealed class OfficePageArrayEnumerator : IEnumerator
    {
        private OfficePageArray _pageArray;
        /// <summary>
        /// -1 stands before the first page; Reset returns here.
        /// </summary>
        private int _position = -1;

        internal OfficePageArrayEnumerator(OfficePageArray array)
        {
            _pageArray = array;
        }

        #region IEnumerator Members

        public Object Current
        {
            get
            {
                return _pageArray[_position];
            }
        }

        public Boolean MoveNext()
        {
            if (_position < _pageArray.Count - 1)
            {
                _position++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            _position = -1;
        }

        #endregion
    }
}
