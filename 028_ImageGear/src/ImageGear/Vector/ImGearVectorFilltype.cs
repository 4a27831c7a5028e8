using System;

namespace ImageGear.Vector
{
    /// <summary>Vector filltype defines the solid pattern or the hatch fill lines to fill polygons.
    /// see Also ImGearVectorHatch, ImGearVectorGradient classes.</summary>
    public class ImGearVectorFilltype : ImGearVectorObject
    {
        /// <summary>ImGearVectorFilltype native initialization.</summary>
        /// <param name="handle"> - The native IMGVFILLTYPE object.</param>
        internal ImGearVectorFilltype(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Gets the pattern of hatch for specified filltype.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectFillPattern Pattern
        {
            get
            {
                // SOLID is only the initial value and is returned if the call fails.
                ImGearVectFillPattern pattern = (ImGearVectFillPattern)(ImGearVectFillPattern.SOLID);
                int status = global::A.LPD.CB(A, ref pattern);
                return ((ImGearVectFillPattern)(pattern));
            }
        }

        /// <summary>Gets the specified filltype if this filltype presents a hatch.</summary>
        /// <returns>Returns the specified filltype if this filltype presents a hatch.</returns>
        public ImGearVectorHatch GetHatch()
        {
            IntPtr hatchHandle = System.IntPtr.Zero;
            global::A.LPD.EB(A, ref hatchHandle);
            // Null means this filltype has no hatch.
            return ((hatchHandle != IntPtr.Zero) ? (new ImGearVectorHatch(hatchHandle)) : (null));
        }

        /// <summary>Gets the specified filltype if this filltype presents a gradient.</summary>
        /// <returns>Returns the specified filltype if this filltype presents a gradient.</returns>
        public ImGearVectorGradient GetGradient()
        {
            IntPtr gradientHandle = System.IntPtr.Zero;
            global::A.LPD.FB(A, ref gradientHandle);
            // Null means this filltype has no gradient; the type query is skipped in that case.
            if (gradientHandle == IntPtr.Zero)
            {
                return null;
            }

            ImGearVectGradientType gradientType = (ImGearVectGradientType)(ImGearVectGradientType.Linear);
            // The type is read from the gradient handle, not from the filltype handle.
            global::A.LPD.RB(gradientHandle, ref gradientType);
            if ((ImGearVectGradientType)(gradientType) == ImGearVectGradientType.Linear)
            {
                return (new ImGearVectorGradientLinear(gradientHandle));
            }

            // Any type other than Linear, including one left unread by a failed call, is wrapped
            // as radial.
            return (new ImGearVectorGradientRadial(gradientHandle));
        }
    }
}
