using System;

namespace ImageGear.Vector
{
    /// <summary>Vector list of float values is used by filltypes patterns to create filling hatch lines.
    /// All methods, which take the integer position as one of their parameters, are checked for validity when the ImagGear library is compiled in debug mode.
    /// The check is executed against the table size.
    /// Thus, for example, passing the incorrect position to the InsertValue method would not cause an unhandled exception, but this behavior is not deterministic.
    /// </summary>
    public class ImGearVectorFloatCont : ImGearVectorObject
    {
        /// <summary>ImGearVectorFloatCont native initialization.</summary>
        /// <param name="handle"> - The native IMGVFLOATCONT object.</param>
        internal ImGearVectorFloatCont(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>
        /// Gets the number of values contained in this vector float container.
        /// </summary>
        /// <returns>Count of values</returns>
        public int Count
        {
            get
            {
                int count = 0;
                // If the native call fails, the count is 0.
                int status = global::A.LPD.G(A, ref count);
                return (count);
            }
        }

        /// <summary>
        /// Adds a value to the ImGearVectorFloatCont instance.
        /// </summary>
        /// <param name="value">The value to add.</param>
        public void AddValue(float value)
        {
            int status = global::A.LPD.H(A, (float)value);
            return;
        }

        /// <summary>
        /// Inserts a value into the ImGearVectorFloatCont instance.
        /// </summary>
        /// <param name="position">The zero-based location in the ImGearVectorFloatCont instance where item is inserted.</param>
        /// <param name="value">The value to insert.</param>
        public void InsertValue(int position, float value)
        {
            // Position is passed without a check; as the summary says, only debug native builds
            // validate it.
            int status = global::A.LPD.I(A, position, (float)value);
            return;
        }

        /// <summary>
        /// Gets the value at the given position.
        /// </summary>
        /// <param name="position">The zero-based location ImGearVectorFloatCont instance.</param>
        /// <returns>The value.</returns>
        public float GetValue(int position)
        {
            float value = (float)0.0F;
            // Any failure leaves the value at 0.0F, which cannot be told apart from a stored zero.
            int status = global::A.LPD.J(A, position, ref value);
            return (value);
        }

        /// <summary>Sets the value at the given position.</summary>
        /// <param name="position">The zero-based location in the ImGearVectorFloatCont instance.</param>
        /// <param name="value">The new value.</param>
        public void SetValue(int position, float value)
        {
            int status = global::A.LPD.K(A, position, (float)value);
            return;
        }

        /// <summary>Removes the value from the ImGearVectorFloatCont instance.</summary>
        /// <param name="position">The zero-based location in the ImGearVectorFloatCont instance.</param>
        public void RemoveValue(int position)
        {
            // Removing an entry shifts the later positions if the native list is contiguous;
            // positions are not checked here.
            int status = global::A.LPD.L(A, position);
            return;
        }

        /// <summary>Removes all values from the ImGearVectorFloatCont instance.</summary>
        public void Clear()
        {
            int status = global::A.LPD.M(A);
            return;
        }
    }
}
