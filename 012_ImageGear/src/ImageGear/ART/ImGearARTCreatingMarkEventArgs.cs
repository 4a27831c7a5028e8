using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about the event <see cref="ImGearARTPage.CreatingMark"/>
    /// When a page is being parsed, this event will be fired once for each mark element being created.
    /// </summary>
    public class ImGearARTCreatingMarkEventArgs : EventArgs
    {
        private ImGearARTPage _page;
        private ImGearARTGroup _group;
        private ImGearARTMark _mark;
        /// <summary>
        /// The default is false, so each mark is created unless a handler opts out.
        /// </summary>
        private bool _ignoreMark = false;

        internal ImGearARTCreatingMarkEventArgs(ImGearARTPage page, ImGearARTGroup group, ImGearARTMark mark)
        {
            _page = page;
            _group = group;
            _mark = mark;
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
        /// Gets the mark being created.
        /// </summary>
        public ImGearARTMark Mark
        {
            get
            {
                return _mark;
            }
        }

        /// <summary>
        /// Whether or not to create this mark.
        /// </summary>
        /// <remarks>
        /// This value is initialized to false.
        /// Set this to true within the event handler if the mark element 
        /// should not be created.
        /// </remarks>
        public bool IgnoreMark
        {
            get
            {
                return _ignoreMark;
            }
            set
            {
                // The assigned value is stored, so setting true marks the
                // mark as ignored and setting false creates it again.
                _ignoreMark = value;
            }
        }
    }
}
