using System;

namespace ImageGear.Vector
{
    /// <summary>Data structure to store linear gradient entity.</summary>
    public class ImGearVectorGradientLinear : ImGearVectorGradient
    {
        /// <summary>
        /// Empty private constructor to avoid inappropriate use of the class.
        /// </summary>
        private ImGearVectorGradientLinear() : base(System.IntPtr.Zero)
        {
            // Zero is passed to the base so that this constructor cannot produce a usable
            // gradient.
            return;
        }

        internal ImGearVectorGradientLinear(IntPtr handle) : base(handle)
        {
            return;
        }

        /// <summary>Gets the gradient start point in linear gradient.</summary>
        /// <param name="gradientStart">Gradient start point</param>
        /// <param name="gradientEnd">Gradient end point</param>
        /// <param name="isAbsolute">   Specifies whether gradient points are represented in ImGearVectorGradient coordinators
        ///  space or in absolute coordinators space</param>
        public void GetVector(ref ImGearVectorPoint3D gradientStart, ref ImGearVectorPoint3D gradientEnd, ref bool isAbsolute)
        {
            // The flag is read as an int and converted to bool after the call.
            int absoluteFlag = 0;
            int status = global::A.LPD.EC(A, ref gradientStart, ref gradientEnd, ref absoluteFlag);
            // Any non-zero value from the native side means absolute coordinates.
            isAbsolute = ((absoluteFlag != 0));
            return;
        }

        /// <summary>Sets the gradient start point in linear gradient.</summary>
        /// <param name="gradientStart">Gradient start point</param>
        /// <param name="gradientEnd">Gradient end point</param>
        /// <param name="isAbsolute">  Specifies whether the coordinates for gradient points are represented in ImGearVectorGradient coordinators
        ///  space (false) or in absolute coordinators space (true)</param>
        public void SetVector(ImGearVectorPoint3D gradientStart, ImGearVectorPoint3D gradientEnd, bool isAbsolute)
        {
            // True is encoded as -1, matching the flag convention used elsewhere.
            int absoluteFlag = ((isAbsolute) ? (-1) : (0));
            int status = global::A.LPD.FC(A, (ImGearVectorPoint3D)(gradientStart), (ImGearVectorPoint3D)(gradientEnd), (int)absoluteFlag);
            return;
        }
    }
}
