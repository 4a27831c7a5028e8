using System;

namespace ImageGear.ART.Windows.Controls
{
    /// <summary>
    /// Provides data for <see cref="MarkView"/>.ModifyMark event.
    /// </summary>
    [Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
    public class ModifyMarkEventArgs : System.EventArgs
    {
        /// <summary>
        /// Held as given; no copy is made, so it refers to the same mark the event was raised for.
        /// </summary>
        private ImGearARTMark mark;
        private ModifyReason reason;

        /// <summary>
		/// Constructs a new ModifyMarkEventArgs object.
		/// </summary>
        /// <param name="mark">Modifyed mark.</param>
        /// <param name="reason">All reasons for modify a mark.</param>
        public ModifyMarkEventArgs(ImGearARTMark mark, ModifyReason reason)
        {
            this.mark = mark;
            this.reason = reason;
        }

        /// <summary>
		/// Returns the modified mark.
		/// Since it's already a pointer to a mark unamanaged object, it's impossible to set it to other value.
		/// </summary>
        public ImGearARTMark Mark
        {
            get { return this.mark; }
        }

        /// <summary>
		/// Returns reason of the mark modification.
		/// </summary>
        public ModifyReason Reason
        {
            get { return this.reason; }
        }
    }
}
