using System;
using System.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Class responsible for ImageGear for Windows Forms mouse events.
    /// </summary>
    public class ImGearARTFormsMouseEventArgs : EventArgs
    {
        /// <summary>
        /// The mark the mouse event applies to. It is stored as given, so it may be null when no
        /// mark is involved.
        /// </summary>
        private ImGearARTMark mark;
        private MouseEventArgs eventData;

        ///<overloads>
        /// Initializes a new instance of the ImGearARTFormsMouseEventArgs class.
        ///</overloads>
        ///<summary>
        /// Initializes a new instance of the ImGearARTFormsMouseEventArgs class.
        ///</summary>
        internal ImGearARTFormsMouseEventArgs(ImGearARTMark mark, MouseEventArgs eventData)
        {
            // Both values are captured once here. The properties are read-only, so handlers see
            // exactly what the raising code passed in.
            this.mark = mark;
            this.eventData = eventData;
        }

        /// <summary>
        /// Gets the mark.
        /// </summary>
        public ImGearARTMark Mark
        {
            get
            {
                return mark;
            }
        }

        /// <summary>
        /// Gets the Forms mouse event data
        /// </summary>
        public MouseEventArgs EventData
        {
            get
            {
                return eventData;
            }
        }
    }
}
