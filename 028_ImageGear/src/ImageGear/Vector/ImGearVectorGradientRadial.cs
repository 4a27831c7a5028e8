using System;

namespace ImageGear.Vector
{
    /// <summary> Data structure to store radial gradient entity.</summary>
    public class ImGearVectorGradientRadial : ImGearVectorGradient
    {
        /// <summary>
        /// Empty private constructor to avoid inappropriate use of the class.
        /// </summary>
        private ImGearVectorGradientRadial() : base(System.IntPtr.Zero)
        {
            // Zero is passed to the base so that this constructor cannot produce a usable
            // gradient.
            return;
        }

        internal ImGearVectorGradientRadial(IntPtr handle) : base(handle)
        {
            return;
        }

        /// <summary>Gets the gradient inner circle center point and outer circle center point and radius</summary>
        /// <param name="innerPoint">   Inner circle center point</param>
        /// <param name="outerCenter">  Outer circle center point</param>
        /// <param name="outerRadius">  Outer circle radius</param>
        /// <param name="isAbsolute">   Specifies whether gradient points and radius are represented in ImGearVectorGradient coordinators
        ///  space or in absolute coordinators space</param>
        public void GetVector(ref ImGearVectorPoint3D innerPoint, ref ImGearVectorPoint3D outerCenter, ref float outerRadius, ref bool isAbsolute)
        {
            int absoluteFlag = 0;
            int status = global::A.LPD.GC(A, ref innerPoint, ref outerCenter, ref outerRadius, ref absoluteFlag);
            // Any non-zero value from the native side means absolute coordinates.
            isAbsolute = ((absoluteFlag != 0));
            return;
        }

        /// <summary>Sets the gradient inner circle center point and outer circle center pointand radius</summary>
        /// <param name="innerPoint">   Inner circle center point</param>
        /// <param name="outerCenter">  Outer circle center point</param>
        /// <param name="outerRadius">  Outer circle radius</param>
        /// <param name="isAbsolute">   Specifies whether the coordinates for gradient points and radius are represented in ImGearVectorGradient coordinators
        ///  space (false) or in absolute coordinators space (true)</param>
        public void SetVector(ImGearVectorPoint3D innerPoint, ImGearVectorPoint3D outerCenter, float outerRadius, bool isAbsolute)
        {
            // True is encoded as -1.
            int absoluteFlag = ((isAbsolute) ? (-1) : (0));
            int status = global::A.LPD.HC(A, (ImGearVectorPoint3D)(innerPoint), (ImGearVectorPoint3D)(outerCenter), (float)(outerRadius), (int)absoluteFlag);
            return;
        }
    }
}
