using System;

namespace ImageGear.Vector
{
    /// <summary>Extend class of polyline entity with multi-contour support.</summary>
    public class ImGearVectorEntityPolylineEx : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityPolylineEx native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYPOLYLINEEX object.</param>
        internal ImGearVectorEntityPolylineEx(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets the number of contours.</summary>
        public int ContourCount
        {
            get
            {
                int count = 0;
                // The status is ignored, so a failure reads as 0 contours.
                global::A.LPD.RF(A, ref count);
                return (count);
            }
        }

        /// <summary>Sets the number of contour</summary>
        /// <param name="contour">Select the current count of contours</param>
        public void SetContour(int contour)
        {
            // The value goes to the native side without a check.
            global::A.LPD.SF(A, contour);
            return;
        }

        /// <summary>Gets the vertex container. This container is used to specify vertices for the polyline entity.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorVertexCont GetVertexCont()
        {
            IntPtr containerHandle = System.IntPtr.Zero;
            global::A.LPD.QF(A, ref containerHandle);
            // A zero handle maps to null.
            return ((containerHandle != IntPtr.Zero) ? (new ImGearVectorVertexCont(containerHandle)) : (null));
        }
    }
}
