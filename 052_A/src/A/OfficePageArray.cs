/*
 * Page list for Office documents that fills its slots on first access. When a slot is null and B
 * is an ImGearPowerPointDocument, the indexer stores the page returned by OB(_basePage + index).
 * Indexer reads are serialized by _syncRoot, and every mutating member first checks the read-only
 * flag, which only assembly code can set. Enumeration through H goes via the indexer, so it loads
 * pages lazily too.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats.Office;

namespace A
{
    internal sealed class OfficePageArray : ImGearDocumentPageArray
    {
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Offset added to each index when a missing page is requested; with 3, index 2 requests
        /// page 5.
        /// </summary>
        private int _basePage;
        private bool _isReadOnly;

        internal OfficePageArray(int nBasePage)
            : this(new System.Collections.ArrayList(), nBasePage)
        {
        }

        private OfficePageArray(System.Collections.ArrayList pages, int nBasePage)
        {
            A = pages;
            _basePage = nBasePage;
        }

        public bool ReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// Declared with new, so code holding the base type reads the base member, not this flag.
        /// </summary>
        public new bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            internal set
            {
                _isReadOnly = value;
            }
        }

        internal override System.Collections.IEnumerator H
        {
            get
            {
                return new OfficePageArrayEnumerator(this);
            }
        }

        public override ImGearPage this[int index]
        {
            get
            {
                lock (_syncRoot)
                {
                    // A null slot is filled only when B is an ImGearPowerPointDocument; for any
                    // other B, the null is returned as is. The lock keeps two threads from
                    // requesting the same page at once.
                    if (base[index] == null)
                    {
                        var document = B as ImGearPowerPointDocument;
                        if (document != null)
                        {
                            base[index] = document.OB(_basePage + index);
                        }
                    }
                    return base[index];
                }
            }
            set
            {
                // The setter takes no lock; it only checks the read-only flag.
                CheckWritable();
                base[index] = value;
            }
        }

        /// <summary>
        /// Clones loaded pages one by one and keeps null slots null, so the copy still loads those
        /// lazily. B and the read-only flag are carried over.
        /// </summary>
        public ImGearDocumentPageArray CloneArray()
        {
            var arrayList = new System.Collections.ArrayList(A.Count);
            for (int i = 0; i < A.Count; i++)
            {
                var page = (ImGearPage)A[i];
                arrayList.Add(page != null ? page.Clone() : page);
            }
            return new OfficePageArray(arrayList, _basePage)
            {
                B = B, 
                IsReadOnly = IsReadOnly
            };
        }

        public override int Add(ImGearPage page)
        {
            CheckWritable();
            return base.Add(page);
        }

        public override void Clear()
        {
            CheckWritable();
            base.Clear();
        }

        public override void Insert(int index, ImGearPage page)
        {
            CheckWritable();
            base.Insert(index, page);
        }

        public override void Remove(ImGearPage value)
        {
            CheckWritable();
            base.Remove(value);
        }

        public override void RemoveAt(int index)
        {
            CheckWritable();
            base.RemoveAt(index);
        }

        /// <summary>
        /// Walks A directly instead of using the indexer, so slots that were never loaded are not
        /// fetched just to call XB on them.
        /// </summary>
        internal void ReleasePages()
        {
            foreach (ImGearPage page in A)
            {
                if (page != null)
                {
                    page.XB();
                }
            }
        }

        private void CheckWritable()
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException(OfficeResourceHelper.GetString(1985));
            }
        }
    }
}
