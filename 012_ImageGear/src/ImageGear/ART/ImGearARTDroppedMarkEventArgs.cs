using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about the event <see cref="ImGearARTPage.DroppedMark"/>
    /// </summary>
    public class ImGearARTDroppedMarkEventArgs : EventArgs
    {
        private ImGearARTPage _page;
        private ImGearARTGroup _group;
        private string _data;

        internal ImGearARTDroppedMarkEventArgs(ImGearARTPage page, ImGearARTGroup group, string data)
        {
            _page = page;
            _group = group;
            // The unrecognized mark content is passed as a string along with its page and parent
            // group, so a handler can tell where it came from.
            _data = data;
        }

        /// <summary>
        /// Gets the page.
        /// </summary>
        public ImGearARTPage Page
        {
            get
            {
                return _page;
            }
        }

        /// <summary>
        /// Gets a parent group of mark.
        /// </summary>
        public ImGearARTGroup Group
        {
            get
            {
                return _group;
            }
        }

        /// <summary>
        /// Gets the unrecognized mark data which has been dropped. For example HTML data, etc.
        /// </summary>
        public string MarkData
        {
            get
            {
                return _data;
            }
        }
    }
}
