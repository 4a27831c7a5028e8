using System;

namespace ImageGear.Vector
{
    /// <summary>Vector hatch line defines line hatch properties.
    /// see Also ImGearVectorLinetype class.
    /// </summary>
    public class ImGearVectorHatchline : ImGearVectorObject
    {
        /// <summary>ImGearVectorHatchline native initialization.</summary>
        /// <param name="handle"> - The native IMGVHATCHLINE object.</param>
        internal ImGearVectorHatchline(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Returns the base point 2D structure.</summary>
        /// <returns>Returns the base polint value.</returns>
        public ImGearVectorPoint2D GetBasePoint()
        {
            ImGearVectorPoint2D basePoint = (ImGearVectorPoint2D)(new ImGearVectorPoint2D());
            // The point struct is filled in place; the default is returned on failure.
            global::A.LPD.GB(A, ref basePoint);
            return (basePoint);
        }

        /// <summary>Sets the value of the home point for the hatch line.</summary>
        /// <param name="value"> - The new point value.</param>
        public void SetBasePoint(ImGearVectorPoint2D value)
        {
            global::A.LPD.HB(A, ref value);
            return;
        }

        /// <summary>Returns the offset 2D structure.</summary>
        /// <returns>Returns the offset value.</returns>
        public ImGearVectorPoint2D GetOffset()
        {
            ImGearVectorPoint2D offset = (ImGearVectorPoint2D)(new ImGearVectorPoint2D());
            global::A.LPD.IB(A, ref offset);
            return (offset);
        }

        /// <summary>Sets the value of the offset point for the hatch line.</summary>
        /// <param name="value"> - The new point value.</param>
        public void SetOffset(ImGearVectorPoint2D value)
        {
            global::A.LPD.JB(A, ref value);
            return;
        }

        /// <summary>Gets/sets the pattern line angle.</summary>
        /// <returns>Returns the angle of the pattern line.</returns>
        public float LineAngle
        {
            get
            {
                float angle = (float)0.0F;
                int status = global::A.LPD.KB(A, ref angle);
                return (angle);
            }

            set
            {
                int status = global::A.LPD.LB(A, (float)value);
                return;
            }
        }

        /// <summary>Gets the pattern of hatch.</summary>
        /// <returns>Returns the pattern of hatch.</returns>
        public ImGearVectorFloatCont GetPattern()
        {
            IntPtr patternHandle = System.IntPtr.Zero;
            // A zero handle maps to null, so callers must check for it before using the pattern.
            global::A.LPD.MB(A, ref patternHandle);
            return ((patternHandle != IntPtr.Zero) ? (new ImGearVectorFloatCont(patternHandle)) : (null));
        }
    }
}
