using System;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Auxiliary class for ImGearARTFormsMarkCreated event.
    /// </summary>
    public class ImGearARTFormsMarkCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// The mark that was just created. It is read-only because handlers may only inspect it or
        /// cancel it.
        /// </summary>
        private ImGearARTMark mark;
        /// <summary>
        /// Defaults to false, so the mark is kept unless a handler sets Cancel.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Initializes a new instance of ImGearARTFormsMarkCreatedEventArgs.
        /// </summary>
        public ImGearARTFormsMarkCreatedEventArgs(ImGearARTMark mark)
        {
            this.mark = mark;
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
        /// Gets or sets Cancel property.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }
    }
}
