/*
 * Carries the mark that a finished creation stored on the page to MarkCreated handlers. The
 * constructor stores the mark through the Mark property.
 */
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Windows;

namespace A
{
    internal class MarkCreatedEventArgs : EventArgs
    {
        #region Class data

        /// <summary>
        /// Created annotation mark.
        /// </summary>
        private ImGearARTMark mark;
        #endregion

        #region Constructor

        internal MarkCreatedEventArgs(ImGearARTMark mark)
        {
            this.Mark = mark;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get the created annotation mark.
        /// </summary>
        internal ImGearARTMark Mark
        {
            get
            {
                return this.mark;
            }

            // Code in this assembly can replace the stored mark through this setter.
            set
            {
                this.mark = value;
            }
        }
        #endregion
    }
}
