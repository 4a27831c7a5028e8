/*
 * Walks a DocumentObjectList by index so it can be enumerated as IDocumentObject values. It reads
 * the list live and checks Count afresh on each MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvroLia.DocumentObjects.Generic
{
    public class DocumentObjectEnumerator<T> : IEnumerator<IDocumentObject>
        where T: IDocumentObject
    {
        private DocumentObjectList<T> m_List;

        private int m_Index;

        internal DocumentObjectEnumerator(DocumentObjectList<T> list)
        {
            m_List = list;
            // -1 places the cursor before the first item. Reading Current before the first
            // MoveNext or after Reset hits index -1, which the List indexer rejects.
            m_Index = -1;
        }

        #region IEnumerator<IDocumentObject> Members

        public void Dispose()
        {
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return m_List[m_Index];
            }
        }

        public IDocumentObject Current
        {
            get
            {
                return m_List[m_Index];
            }
        }

        public bool MoveNext()
        {
            if (m_Index + 1 >= m_List.Count)
                return false;
            m_Index++;
            return true;
        }

        public void Reset()
        {
            m_Index = -1;
        }

        #endregion
    }
}
