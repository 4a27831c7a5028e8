using System;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Auxiliary class for ImGearARTFormsMarkCreating event.
    /// </summary>
    public class ImGearARTFormsMarkCreatingEventArgs : EventArgs
    {
        /// <summary>
        /// The mark about to be created. Handlers can veto it through Cancel but cannot replace it.
        /// </summary>
        private ImGearARTMark mark;
        /// <summary>
        /// Defaults to false, so creation goes ahead unless a handler sets Cancel.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Initializes a new instance of ImGearARTFormsMarkCreatingEventArgs.
        /// </summary>
        public ImGearARTFormsMarkCreatingEventArgs(ImGearARTMark mark)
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
