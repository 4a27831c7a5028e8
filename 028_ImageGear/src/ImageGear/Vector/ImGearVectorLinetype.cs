using System;

namespace ImageGear.Vector
{
    /// <summary>Vector linetype defines line appearance properties.
    /// see Also ImGearVectorHatchline class.
    /// </summary>
    public class ImGearVectorLinetype : ImGearVectorObject
    {
        /// <summary>ImGearVectorLinetype native initialization.</summary>
        /// <param name="handle"> - The native IMGVLINETYPE object.</param>
        internal ImGearVectorLinetype(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>
        /// Gets a value that defines the pattern used in this ImGearVectorLinetype instance.
        /// </summary>
        public int Pattern
        {
            get
            {
                int pattern = 0;
                // The status is ignored, so a failure reads as pattern 0.
                global::A.LPD.AB(A, ref pattern);
                return (pattern);
            }
        }

        /// <summary>Gets the linetype pattern length.</summary>
        /// <returns>Returns the linetype pattern length.</returns>
        public float Patternlen
        {
            get
            {
                float length = (float)0.0F;
                int status = global::A.LPD.BB(A, ref length);
                return (length);
            }
        }
    }
}
