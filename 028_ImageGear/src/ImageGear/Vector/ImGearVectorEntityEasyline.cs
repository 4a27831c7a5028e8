using System;
using System.Runtime.InteropServices;

namespace ImageGear.Vector
{
    /// <summary>A vector easy line entity.
    /// The start and end lines of an entity are always declared in 3D. In a case of the 2D entity, the Z coordinate will be 0.0.
    /// see Also ImGearVectorEntity, ImGearVectorEntityCont classes.
    /// </summary>
    public class ImGearVectorEntityEasyline : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityEasyLine native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYEASYLINE object.</param>
        internal ImGearVectorEntityEasyline(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets the easy line's starting point</summary>
        /// <returns>Returns the easy line's starting point</returns>
        public ImGearVectorPoint3D GetStartPoint()
        {
            ImGearVectorPoint3D point = (ImGearVectorPoint3D)(new ImGearVectorPoint3D());
            // For 2D lines, Z reads as 0.0.
            int status = global::A.LPD.FQ(A, ref point);
            return (point);
        }

        /// <summary>Sets the easy line's starting point</summary>
        /// <param name="point">New starting point value</param>
        public void SetStartPoint(ImGearVectorPoint3D point)
        {
            // After changing points, SetDirty may be needed for the change to reach rendering.
            int status = global::A.LPD.GQ(A, ref point);
            return;
        }

        /// <summary>
        /// Gets the easy line's end point
        /// </summary>
        /// <returns>Returns the easy line's end point value</returns>
        public ImGearVectorPoint3D GetEndPoint()
        {
            ImGearVectorPoint3D point = (ImGearVectorPoint3D)(new ImGearVectorPoint3D());
            int status = global::A.LPD.HQ(A, ref point);
            return (point);
        }

        /// <summary>Sets the easy line's end point</summary>
        /// <param name="point">New end point value</param>
        public void SetEndPoint(ImGearVectorPoint3D point)
        {
            int status = global::A.LPD.IQ(A, ref point);
            return;
        }
    }
}
