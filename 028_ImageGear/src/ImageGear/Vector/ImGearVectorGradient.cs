using System;

namespace ImageGear.Vector
{
    /// <summary>Data structure to store gradient entity.</summary>
    public abstract class ImGearVectorGradient : ImGearVectorObject
    {
        /// <summary>ImGearVectorGradient native initialization.</summary>
        /// <param name="handle"> - The native IMGVGRADIENT object.</param>
        internal ImGearVectorGradient(IntPtr handle)
        {
            // This base constructor is shared by the linear and radial subclasses, and the private
            // parameterless constructors pass zero here.
            A = handle;
            return;
        }

        /// <summary>Gets the name of the gradient.</summary>
        /// <returns>Returns the name of the gradient.</returns>
        public string GetName()
        {
            byte[] buffer = new byte[1024];
            char[] chars = new char[1024];
            // The name is read through a fixed 1024-byte buffer and converted one byte per char,
            // up to the first zero.
            int status = global::A.LPD.SB(A, buffer, (int)buffer.Length);
            int length;
            for (length = 0; length < ((int)buffer.Length); length = length + 1)
            {
                chars[length] = (char)buffer[length];
                if ((sbyte)buffer[length] == 0)
                {
                    break;
                }

                continue;
            }

            // Without a zero byte, all 1024 bytes become the name.
            return new string(chars, 0, length);
        }

        /// <summary>Gets the number of gradient stops for an ImGearVectorGradient derived object.</summary>
        /// <returns>Returns the number of gradient stops.</returns>
        public int GetStopCount()
        {
            int count = 0;
            int status = global::A.LPD.TB(A, ref count);
            return (count);
        }

        /// <summary>Gets/sets the gradient spread method used when drawing outside the gradient vector.
        /// Default value is ImGearVectGradientSpreadMethod.Pad .</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectGradientSpreadMethod SpreadMethod
        {
            get
            {
                // Pad is only the initial value; a failed call returns Pad.
                ImGearVectGradientSpreadMethod spreadMethod = (ImGearVectGradientSpreadMethod)(ImGearVectGradientSpreadMethod.Pad);
                int status = global::A.LPD.UB(A, ref spreadMethod);
                return ((ImGearVectGradientSpreadMethod)(spreadMethod));
            }

            set
            {
                int status = global::A.LPD.VB(A, value);
                return;
            }
        }

        /// <summary>Gets the matrix used by the ImGearVectorGradient instance to transform the gradient when rendering.</summary>
        /// <returns>Returns the transformation matrix.</returns>
        public float[] GetMatrix()
        {
            // The array is allocated with 16 floats for the 4x4 gradient matrix.
            float[] matrix = new float[16];
            global::A.LPD.WB(A, matrix);
            return (matrix);
        }

        /// <summary>Sets the matrix used by an ImGearVectorGradient instance to transform the gradient when rendering.</summary>
        /// <param name="matrix"> - The 4x4 matrix of floats.</param>
        public void SetMatrix(float[] matrix)
        {
            // The array is passed unchecked, so callers should supply 16 floats.
            global::A.LPD.XB(A, matrix);
            return;
        }

        /// <summary>Adds a stop to the ImGearVectorGradient object.</summary>
        /// <param name="offset">New stop's offset value</param>
        /// <param name="color">New stop's color value</param>
        public void AddStop(float offset, ImGearVectorColorEx color)
        {
            // The offset is passed unvalidated; any range rule is enforced, if at all, by the
            // native side.
            global::A.LPD.YB(A, (float)(offset), color);
            return;
        }

        /// <summary>Removes a stop from the ImGearVectorGradient object</summary>
        /// <param name="index">Index of the stop to be removed</param>
        public void RemoveStop(int index)
        {
            global::A.LPD.ZB(A, index);
            return;
        }

        /// <summary>
        /// Gets the offset for stop from the ImGearVectorGradient object.
        /// </summary>
        /// <returns>Returns the stop offset value.</returns>
        public float GetStopOffset(int index)
        {
            float offset = (float)0.0F;
            // A bad index leaves the offset at 0.0F.
            int status = global::A.LPD.AC(A, index, ref offset);
            return (offset);
        }

        /// <summary>
        /// Sets the offset for stop in the ImGearVectorGradient object.
        /// </summary>
        /// <param name="index">Index of the stop to be set</param>
        /// <param name="offset">New offset value to be set</param>
        public void SetStopOffset(int index, float offset)
        {
            int status = global::A.LPD.BC(A, index, (float)(offset));
            return;
        }

        /// <summary>
        /// Gets the color for stop from the ImGearVectorGradient object.
        /// </summary>
        /// <param name="index">Index of the stop for which to get the color value</param>
        /// <returns>Returns the stop color.</returns>
        public ImGearVectorColorEx GetStopColor(int index)
        {
            ImGearVectorColorEx color = (ImGearVectorColorEx)(new ImGearVectorColorEx());
            int status = global::A.LPD.CC(A, index, ref color);
            return (color);
        }

        /// <summary>
        /// Sets the color for stop in the ImGearVectorGradient object.
        /// </summary>
        /// <param name="index">Index of the stop for which to set the color value</param>
        /// <param name="color">New stop color to be set</param>
        public void SetStopColor(int index, ImGearVectorColorEx color)
        {
            int status = global::A.LPD.DC(A, index, color);
            return;
        }
    }
}
