// Stand-in for the absent scanning SDK (namespace PixTools.PixDoc): a document collecting scanned pages,
// with only the members the scan-loop library 066 calls.
using System.Collections.Generic;
using PixTools.PixCore;

namespace PixTools.PixDoc
{
    public class PixDocument
    {
        private readonly List<PageSide> m_Pages = new List<PageSide>();

        public void Add(PageSide page)
        {
            m_Pages.Add(page);
        }

        public int Count
        {
            get { return m_Pages.Count; }
        }
    }
}
