using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Contains information about the event <see cref="ImGearARTDocument.DroppedAttribute"/>.
    /// </summary>
    public class ImGearARTDroppedAttributeEventArgs : EventArgs
    {
        private ImGearARTMark _mark;
        private string _data;

        internal ImGearARTDroppedAttributeEventArgs(ImGearARTMark mark, string data)
        {
            _mark = mark;
            // This holds the raw text of the attribute that was dropped while loading, passed to
            // handlers without being parsed.
            _data = data;
        }

        /// <summary>
        /// Gets the mark.
        /// </summary>
        public ImGearARTMark Mark
        {
            get
            {
                return _mark;
            }
        }

        /// <summary>
        /// Gets the attribute data that has been dropped.
        /// </summary>
        public string AttributeData
        {
            get
            {
                return _data;
            }
        }
    }
}
