/*
 * Orders ImGearDoublePoint values by X and then by Y, for Array.Sort in UpdateCursor. Both
 * arguments must be ImGearDoublePoint values, otherwise the casts throw.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows;

using ImageGear.Core;
using ImageGear.ART;
using System.Windows.Controls;
using ImageGear.Display;

namespace A
{
    // Used to sort clicking points for the cursors.
    internal class PointComparer : IComparer
    {
        public PointComparer()
        {
        }

        #region IComparer Members

        /// <summary>
        /// (1,5) sorts before (2,0) because X decides first, and (1,2) sorts before (1,5) on Y.
        /// </summary>
        int IComparer.Compare(object ox, object oy)
        {
            ImGearDoublePoint x = (ImGearDoublePoint)ox;
            ImGearDoublePoint y = (ImGearDoublePoint)oy;

            if (x.X < y.X) { return -1; }
            if (x.X > y.X) { return 1; }

            if (x.Y < y.Y) { return -1; }
            if (x.Y > y.Y) { return 1; }

            return 0;
        }
        #endregion
    }
}
