/*
 * Panel subclass that makes the inherited protected VScroll flag public and clears HScroll when
 * constructed.
 */
using System.Windows.Forms;


namespace ImageGear.Windows.Forms.Thumbnails
{
    internal class ThumbPanel: System.Windows.Forms.Panel
    {
        /// <summary>
        /// Hides the protected base property so outside code can read or set it.
        /// </summary>
        public bool VScroll
        {
            get
            {
                return base.VScroll;
            }
            set
            {
                base.VScroll = value;
            }
        }

        public ThumbPanel()
        {
            HScroll = false;
        }

    }// End of ThumbPanel
}
