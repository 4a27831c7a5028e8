using System;

namespace ImageGear.Vector
{
    /// <summary>Vector hatch defines a hatch pattern.
    /// All methods, which take the integer index as one of their parameters, are checked for validity when the ImagGear library is compiled in debug mode.
    /// The check is executed against the table size.
    /// Thus, for example, passing the incorrect index to the GetLine method would not cause an unhandled exception, but this behavior is not deterministic.
    /// see Also ImGearVectorFilltype class.
    /// </summary>
    public class ImGearVectorHatch : ImGearVectorObject
    {
        /// <summary>ImGearVectorHatch native initialization.</summary>
        /// <param name="handle"> - The native IMGVHATCH object.</param>
        internal ImGearVectorHatch(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Gets the line count for the hatch.</summary>
        /// <returns>Returns the line count for the hatch.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public int LineCount
        {
            get
            {
                int count = 0;
                int status = global::A.LPD.NB(A, ref count);
                return (count);
            }
        }

        /// <summary>Creates a new hatch line and add the line to hatch line container.</summary>
        /// <returns>Newly created and added vetor Structure of Hatch Line. Returns null on failure.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorHatchline CreateLine()
        {
            IntPtr lineHandle = System.IntPtr.Zero;
            // A zero handle after creation is returned as null rather than thrown.
            global::A.LPD.OB(A, ref lineHandle);
            return ((lineHandle != IntPtr.Zero) ? (new ImGearVectorHatchline(lineHandle)) : (null));
        }

        /// <summary>Gets the vector hatch line structure at the given index in the hatch container.</summary>
        /// <param name="index">Zero-based index of the item in the hatch container.</param>
        /// <returns>Vector hatch line structure or null on failure.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorHatchline GetLine(int index)
        {
            IntPtr lineHandle = System.IntPtr.Zero;
            int status = global::A.LPD.PB(A, index, ref lineHandle);
            // A bad index may yield a zero handle, which becomes null.
            return ((lineHandle != IntPtr.Zero) ? (new ImGearVectorHatchline(lineHandle)) : (null));
        }

        /// <summary>
        /// Deletes a hatch at the given index from the hatch container.
        /// </summary>
        /// <param name="index">Zero-based index of the item in the hatch container.</param>
        public void DeleteLine(int index)
        {
            // The index goes unchecked to the native side; later line indices may shift.
            global::A.LPD.QB(A, index);
            return;
        }
    }
}
