/*
 * Orders ImGearDoublePoint values by X and then, for equal X, by Y, through the non-generic
 * IComparer; both arguments are cast to ImGearDoublePoint.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls
{
    using System.Collections;

    /// <summary>
    /// Implements IComparer for use with List.Sort
    /// </summary>
    internal class ImGearDoublePointComparer : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {

            ImGearDoublePoint p1 = (ImGearDoublePoint)x;
            ImGearDoublePoint p2 = (ImGearDoublePoint)y;

            if (p1.X < p2.X)
            {
                return -1;
            }
            else if (p1.X > p2.X)
            {
                return 1;
            }
            else
            {
                // Y is only consulted on a tie in X: (3,4) against (3,2) returns 1, while (1,9)
                // against (2,0) returned -1 above.
                if (p1.Y < p2.Y)
                {
                    return -1;
                }
                else if (p1.Y > p2.Y)
                {
                    return 1;
                }
            }
            // Reached only when both X and Y are equal.
            return 0;
        }  // Compare
    }
}
