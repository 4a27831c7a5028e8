using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about the event <see cref="ImGearARTPage.CreatingGroup"/>.
    /// </summary>
    public class ImGearARTCreatingGroupEventArgs : EventArgs
    {
        private ImGearARTPage _page;
        private ImGearARTGroup _group;
        /// <summary>
        /// The default is false, so the group is created unless a handler opts out.
        /// </summary>
        private bool _ignoreGroup = false;

        internal ImGearARTCreatingGroupEventArgs(ImGearARTPage page, ImGearARTGroup group)
        {
            _page = page;
            _group = group;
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
        /// Gets the group being created.
        /// </summary>
        public ImGearARTGroup Group
        {
            get
            {
                return _group;
            }
        }

        /// <summary>
        /// Whether or not to create this group.
        /// </summary>
        /// <remarks>
        /// This value is initialized to false.
        /// Set this to true within the event handler if the group element 
        /// should not be created.
        /// </remarks>
        public bool IgnoreGroup
        {
            get
            {
                return _ignoreGroup;
            }
            set
            {
                // The setter stores the given value, so a later handler may set it back to false
                // to keep the group.
                _ignoreGroup = value;
            }
        }
    }
}
