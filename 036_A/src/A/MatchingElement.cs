/*
 * Pairs the original and new comparison items according to a list of change entries.
 * MatchingElement is the result of one step: an item, a change kind and a bounding box.
 * MatchingElementEnumerator keeps a position in each list and the indexes of the next DELETE and
 * next INSERT entries. On each MoveNext it either continues the change run in progress, starts a
 * run whose position matches, or pairs the two current items as unchanged. Reset fixes the number
 * of steps at the original count plus the lengths of all INSERT entries.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using System.Drawing;
using ImageGear.Comparison;

namespace A
{
    class MatchingElement
    {
        #region Change types
        /// <summary>
        /// The enumerator yields A for items taken by a DELETE entry, B for items taken by an
        /// INSERT entry, and C for an original item paired with a new one.
        /// </summary>
        internal enum ChangeType
        {
            A,
            B,
            C,
        }
        #endregion

        #region Properties

        ComparisonItem m_element;
        internal ComparisonItem Element
        {
            get { return m_element; }
            set { m_element = value; }
        }

        /// <summary>
        /// For C steps this is the bounding box of the paired new item. For A and B steps it is the
        /// item's own box.
        /// </summary>
        RectangleF m_newBoundingBox;
        internal RectangleF NewBBox
        {
            get { return m_newBoundingBox; }
            set { m_newBoundingBox = value; }
        }

        float m_spaceBefore;
        internal float SpaceBefore
        {
            get { return m_spaceBefore; }
            set { m_spaceBefore = value; }
        }

        ChangeType m_changeType;
        internal ChangeType Type
        {
            get { return m_changeType; }
            set { m_changeType = value; }
        }
        #endregion

        internal MatchingElement(ComparisonItem element, ChangeType type, RectangleF newBBox)
        {
            this.Element = element;
            this.Type = type;
            this.NewBBox = newBBox;
            // SpaceBefore starts at negative infinity until a caller assigns it.
            this.SpaceBefore = Single.NegativeInfinity;
        }
    }

    /// <summary>
    /// Walks the original and new element lists together and yields one MatchingElement per step. Change entries
    /// of type DELETE consume original elements as deletions. Entries of type INSERT consume new
    /// elements as insertions. Everything else is yielded as a matched pair. The object is its own
    /// enumerator, so GetEnumerator resets the shared state and two loops cannot run over it at
    /// once.
    /// </summary>
    class MatchingElementEnumerator : IEnumerator<MatchingElement>, IEnumerable<MatchingElement>
    {
        #region Construcrution
        // Constructor
        internal MatchingElementEnumerator(IList<ComparisonItem> originalElements, IList<ComparisonItem> newElements, IList<ChangeList> changes)
        {
            this.m_changes = changes;
            this.m_originalElements = originalElements;
            this.m_newElements = newElements;
            Reset();
        }
        #endregion

        #region Private variables
        private IList<ChangeList> m_changes;
        /// <summary>
        /// Indexes into m_changes of the next DELETE entry and the next INSERT entry. They are -1
        /// before the first search and m_changes.Count once no entry of that kind is left.
        /// </summary>
        private int m_currentChangeOldIndex;
        private int m_currentChangeNewIndex;

        private int m_nPositionInOriginal;
        private int m_nPositionInNew;
        private CListOp m_currentChangeType;
        /// <summary>
        /// Elements still to be yielded from the change run in progress. A value of 0 means no run
        /// is active.
        /// </summary>
        private int m_currentChangeLength;

        /// <summary>
        /// The fixed step count set by Reset. MoveEnumerator stops once m_moveNextCount reaches it.
        /// </summary>
        private int m_totalChangedEntriesCount = -1;

        private MatchingElement m_current;

        private int m_moveNextCount;
        #endregion

        #region Methods

        // Returns the number of items in collection "elementList" plus the lengths of all insertions
        private int GetSizeForChangelist(IList<ComparisonItem> elementList)
        {
            // Deleted and matched steps each use one original item, and insertions add steps that
            // use none, so this sum is the total step count. For example, 3 original items and one
            // INSERT of length 1 give 4 steps.
            int sum = elementList.Count;
            if (this.m_changes != null)
            {
                foreach (ChangeList change in this.m_changes)
                {
                    if (change.Type == CListOp.INSERT)
                    {
                        sum += change.Length;
                    }
                }
            }
            return sum;
        }

        // Finds the next change entry of the current change type ("DELETE" for the original collection,
        // "INSERT" for the new one). If no further entry exists, the index is set to the count of the change list.
        private void GetNextChange()
        {
            // DELETE searches from the old index and any other type searches from the new index,
            // so the caller must set m_currentChangeType first.
            int currentIndex = m_currentChangeType == CListOp.DELETE ? m_currentChangeOldIndex : m_currentChangeNewIndex;
            int result = -1;
            if (currentIndex >= m_changes.Count)
                result = currentIndex;
            else
            {
                // The scan starts after the current entry and runs one past the end. When no later
                // entry of the type exists, the result is m_changes.Count, and CurrentChangeOld or
                // CurrentChangeNew then returns null.
                for (int i = currentIndex + 1; i <= m_changes.Count; i++)
                {
                    if (((i >= m_changes.Count) || (m_changes[i].Type == m_currentChangeType)))
                    {
                        result = i;
                        break;
                    }
                }
            }
            if (m_currentChangeType == CListOp.DELETE)
                m_currentChangeOldIndex = result;
            else
                m_currentChangeNewIndex = result;
        }

        // Moves an enumerator one position forward
        private MatchingElement MoveEnumerator()
        {
            // Every path below counts one step, so the enumeration ends after TotalEntriesCount
            // steps.
            if (this.m_moveNextCount == this.TotalEntriesCount)
                return null;

            MatchingElement element = null;
            if (this.m_currentChangeLength == 0)
            {
                // A DELETE run starting at the current original position is taken first. An INSERT
                // run is checked only when no DELETE began.
                if (this.CurrentChangeOld != null)
                {
                    if (this.CurrentChangeOld.PositionOld == this.m_nPositionInOriginal)
                    {
                        this.m_currentChangeLength = this.CurrentChangeOld.Length;
                        this.m_currentChangeType = CListOp.DELETE;
                        element = this.NextMHForChangeEntry();
                    }
                }
                if ((this.CurrentChangeNew != null) && (this.m_currentChangeLength == 0) && (element == null))
                {
                    if (this.CurrentChangeNew.PositionNew == this.m_nPositionInNew)
                    {
                        this.m_currentChangeLength = this.CurrentChangeNew.Length;
                        this.m_currentChangeType = CListOp.INSERT;
                        element = this.NextMHForChangeEntry();
                    }
                }
                // Trace with originals o0 to o2, news n0 to n3 and one INSERT of length 1 at
                // PositionNew 1. Step 1 pairs o0 with n0, step 2 yields n1 as B, and steps 3 and 4
                // pair o1 with n2 and o2 with n3. The step count of 4 then ends the enumeration.
                if (element == null)
                {
                    // No change starts here,
                    // so we simply move to the next matching element
                    if(this.m_nPositionInOriginal >= this.m_originalElements.Count ||
                        this.m_nPositionInNew >= this.m_newElements.Count)
                        element = null;
                    else
                        element = new MatchingElement(this.m_originalElements[this.m_nPositionInOriginal],
                            MatchingElement.ChangeType.C, this.m_newElements[this.m_nPositionInNew].BBox);

                    this.m_nPositionInOriginal++;
                    this.m_nPositionInNew++;
                }
            }
            else
                element = this.NextMHForChangeEntry();
            m_moveNextCount++;
            return element;
        }

        // Gets the initial enumerator
        private void GetFirstMatchElement()
        {
            // Both indexes start at -1, so this finds the first INSERT entry and then the first DELETE
            // entry.
            this.m_currentChangeType = CListOp.INSERT;
            GetNextChange();

            // GetNextChange reads m_currentChangeType, so each type is set before its search. The
            // DELETE search runs last and leaves the type as DELETE.
            this.m_currentChangeType = CListOp.DELETE;
            GetNextChange();
        }

        // Moves forward for one element
        private MatchingElement NextMHForChangeEntry()
        {
            MatchingElement element = null;
            switch (this.m_currentChangeType)
            {
                case CListOp.DELETE:
                    // Arguments are evaluated left to right, so the item and its BBox come from
                    // the same index. The post-increment moves the position only after both reads.
                    element = new MatchingElement(this.m_originalElements[this.m_nPositionInOriginal], MatchingElement.ChangeType.A,
                        this.m_originalElements[this.m_nPositionInOriginal++].BBox);
                    break;
                case CListOp.INSERT:
                    element = new MatchingElement(this.m_newElements[this.m_nPositionInNew], MatchingElement.ChangeType.B,
                        this.m_newElements[this.m_nPositionInNew++].BBox);
                    break;
            }
            // When the run ends, the index for this run's type moves on to the next entry of that
            // type.
            this.m_currentChangeLength--;
            if (this.m_currentChangeLength == 0)
                GetNextChange();
            return element;
        }

        #endregion

        #region Properties
        ChangeList CurrentChangeOld
        {
            get
            {
                // An index of -1 or one past the end means no pending entry of this kind.
                if ((this.m_currentChangeOldIndex >= 0) && (this.m_currentChangeOldIndex < this.m_changes.Count))
                    return m_changes[m_currentChangeOldIndex];

                return null;
            }
        }

        ChangeList CurrentChangeNew
        {
            get
            {
                if ((this.m_currentChangeNewIndex >= 0) && (this.m_currentChangeNewIndex < this.m_changes.Count))
                    return m_changes[m_currentChangeNewIndex];

                return null;
            }
        }

        int TotalEntriesCount
        {
            get { return this.m_totalChangedEntriesCount; }
        }
        #endregion

        #region IEnumerator<Matchelement> Members

        public MatchingElement Current
        {
            get { return this.m_current; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region IEnumerator Members
        // Collections that are being compared
        private IList<ComparisonItem> m_originalElements;
        private IList<ComparisonItem> m_newElements;

        object System.Collections.IEnumerator.Current
        {
            get { return m_current; }
        }

        // Returns enumerator for a collection
        public IEnumerator<MatchingElement> GetEnumerator()
        {
            // The instance is its own enumerator, so every foreach restarts it from the first
            // step.
            this.Reset();
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            this.Reset();
            return this;
        }
        // Moves enumerator on one element
        public bool MoveNext()
        {
            // A null step ends the enumeration.
            this.m_current = this.MoveEnumerator();
            return this.m_current != null;

        }

        // Resets the enumerator
        public void Reset()
        {
            m_nPositionInOriginal = 0;
            m_nPositionInNew = 0;

            // The indexes start at -1 so the first search includes entry 0. The change list must
            // be non-null here, because GetNextChange reads m_changes.Count.
            this.m_currentChangeOldIndex = -1;
            this.m_currentChangeNewIndex = -1;
            this.GetFirstMatchElement();

            // The run length, step total and step counter are set after the searches. The total is
            // recomputed from the current lists on every reset.
            m_currentChangeLength = 0;
            this.m_totalChangedEntriesCount = this.GetSizeForChangelist(m_originalElements);
            this.m_current = null;
            this.m_moveNextCount = 0;
        }
        #endregion
    }
}
