using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about <see cref="ImGearARTPage.GetNotateXpressLayerPassword"/> event.
    /// </summary>
    public class ImGearARTGetNotateXpressLayerPasswordEventArgs : EventArgs
    {
        private string _layerName;
        private string _layerPassword;

        /// <summary>
        /// The password stays null until a handler sets LayerPassword; the raiser reads it back
        /// after the event.
        /// </summary>
        internal ImGearARTGetNotateXpressLayerPasswordEventArgs(string layerName)
        {
            _layerName = layerName;
        }

        /// <summary>
        /// Specifies layer name.
        /// </summary>
        public string LayerName
        {
            get
            {
                return _layerName;
            }
        }


        /// <summary>
        /// Gets or sets the password for the specified NotateXpress layer.
        /// </summary>
        public string LayerPassword
        {
            get
            {
                return _layerPassword;
            }
            set
            {
                _layerPassword = value;
            }
        }
    }
}
