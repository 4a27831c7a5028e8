using System;

namespace ImageGear.Vector
{
    /// <summary>Vector rotation class.</summary>
    public class ImGearVectorRotation : ImGearVectorObject
    {
        /// <summary>ImGearVectorRotation native initialization.</summary>
        /// <param name="handle"> - The native IMGVROTATION object.</param>
        internal ImGearVectorRotation(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>
        /// Rotates the image about the specified axis with the specified angle.
        /// </summary>
        /// <param name="angle">The angle to rotate the image.</param>
        /// <param name="vectorX">The X component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        /// <param name="vectorY">The Y component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        /// <param name="vectorZ">The Z component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        public void Rotate(float angle, float vectorX, float vectorY, float vectorZ)
        {
            int status = global::A.LPD.V(A, (float)angle, (float)vectorX, (float)vectorY, (float)vectorZ);
            return;
        }

        /// <summary>Gets the rotation transformation matrix.</summary>
        /// <returns>Returns the rotation transformation matrix.</returns>
        public float[] GetMatrix()
        {
            // Nine floats hold the 3x3 rotation matrix, unlike the 16 used by views and entities.
            float[] matrix = new float[9];
            global::A.LPD.Y(A, matrix);
            return (matrix);
        }

        /// <summary>Sets the rotation transformation matrix.</summary>
        /// <param name="matrix"> - The 3x3 matrix of floats.</param>
        public void SetMatrix(float[] matrix)
        {
            // The array is passed unchecked, so it should hold 9 floats.
            global::A.LPD.Z(A, matrix);
            return;
        }

        /// <summary>Add the rotation transformation matrix to a previously set rotation transformation matrix.</summary>
        /// <param name="matrix"> - The 3x3 matrix of floats.</param>
        public void AddMatrix(float[] matrix)
        {
            // This combines the matrix with the current rotation rather than replacing it, which
            // SetMatrix does.
            global::A.LPD.X(A, matrix);
            return;
        }
    }
}
