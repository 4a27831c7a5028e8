/*
 * Event data raised before an annotation mark is deleted, carrying that mark and a Cancel flag
 * that starts false; the class is marked Obsolete.
 */
using System;
using IG = ImageGear;
using IGWC = ImageGear.Windows.Controls;
using ARTW= ImageGear.ART.Windows;
using System.Windows;

#region ART_PACKAGE_FOR_EXTERNAL_API_ONLY
namespace ImageGear.ART.Windows.Controls
{
    [Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
    public class PreDeleteMarkEventArgs : EventArgs
    {
        private ImGearARTMark mark;
        private bool cancel;

        public PreDeleteMarkEventArgs(ImGearARTMark mark)
        {
            this.mark = mark;
            cancel = false;
        }

        public ImGearARTMark Mark { get { return this.mark; } }
        /// <summary>
        /// Cancel has a public setter, so any handler receiving these arguments can set or clear
        /// it.
        /// </summary>
        public bool Cancel { get { return this.cancel; } set { this.cancel = value; } }
    }
}
#endregion //ART_PACKAGE_FOR_EXTERNAL_API_ONLY
