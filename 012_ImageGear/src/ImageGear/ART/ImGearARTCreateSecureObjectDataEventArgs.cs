using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about <see cref="ImGearARTPage.CreateSecureObjectData"/> event.
    /// </summary>
    public class ImGearARTCreateSecureObjectDataEventArgs : EventArgs
    {
        private ImGearARTPage _page;
        private ImGearARTGroup _group;
        private ImGearARTMark _mark;
        private string _secureObjData;



        internal ImGearARTCreateSecureObjectDataEventArgs(ImGearARTPage page, ImGearARTGroup group, ImGearARTMark mark, string layerPassword)
        {
            _page = page;
            _group = group;
            _mark = mark;
            // The layerPassword argument is stored as the security string that SecureObjectData
            // returns, so handlers read it through that property.
            _secureObjData = layerPassword;
        }

        /// <summary>
        /// Gets the security string for a NotateXpress object for the specified page, group, and mark.
        /// </summary>
        public string SecureObjectData
        {
            get
            {
                return _secureObjData;
            }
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
        /// Gets a mark that is being created.
        /// </summary>
        public ImGearARTMark Mark
        {
            get
            {
                return _mark;
            }
        }
    }
}
