using System.Collections;
using ImageGear.ART.Internal;

namespace ImageGear.ART
{
    /// <summary>
    /// Walks the IDs of a page's marks (the page's own mark list, in its order); Current is the mark
    /// ID as an int.
    /// </summary>
    internal class ImGearARTMarkIDEnumerator : IImGearARTMarkIDEnumerator
    {
        private readonly ImGearARTPage mPage;

        private int mIndex = -1;

        public ImGearARTMarkIDEnumerator(ImGearARTPage page)
        {
            this.mPage = page;
        }

        public object Current
        {
            get { return ((ImGearARTGroupMember)this.mPage.markList.items[this.mIndex]).ID; }
        }

        public bool MoveNext()
        {
            this.mIndex++;
            return this.mIndex < this.mPage.markList.items.Count;
        }

        public void Reset()
        {
            this.mIndex = -1;
        }
    }
}
