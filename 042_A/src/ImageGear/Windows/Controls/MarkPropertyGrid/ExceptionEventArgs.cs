using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// The MarkupPropertyGrid strips out exceptions to call MessageBox.Show
    /// else the exceptions would not surface out
    /// </summary>
    class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the exception raised while setting a value; editors show only its Message in a
        /// message box.
        /// </summary>
        public ExceptionEventArgs(Exception eventException)
        {
            this.EventException = eventException;
        }

        public Exception EventException { get; set; }
    }
}
