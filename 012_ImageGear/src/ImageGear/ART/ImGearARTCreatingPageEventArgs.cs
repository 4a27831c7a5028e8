using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about the event <see cref="ImGearARTDocument.CreatingPage"/>.
    /// When an ImGearARTDocument is being parsed, this event will be fired once for each page element being created.
    /// </summary>
    public class ImGearARTCreatingPageEventArgs : EventArgs
    {
        private ImGearARTPage _page;
        private bool _ignorePage = false;

        internal ImGearARTCreatingPageEventArgs(ImGearARTPage page)
        {
            _page = page;
        }

        /// <summary>
        /// Gets the page being created.
        /// </summary>
        public ImGearARTPage Page
        {
            get
            {
                return _page;
            }
        }

        /// <summary>
        /// Whether or not to create this page.
        /// </summary>
        /// <remarks>
        /// This value is initialized to false.
        /// Set this to true within the event handler if the page element 
        /// should not be created.
        /// </remarks>
        public bool IgnorePage
        {
            get
            {
                return _ignorePage;
            }
            set
            {
                // Stores the value assigned by the event handler.
                _ignorePage = value;
            }
        }
    }
}
