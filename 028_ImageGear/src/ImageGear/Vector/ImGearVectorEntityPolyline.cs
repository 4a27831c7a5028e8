using System;

namespace ImageGear.Vector
{
    /// <summary>Vecrot polyline entity. Writable type specifies whether the polyline vertices can be changed in real-time after the layer is shown. If it is false, the vertices will be processed once and put to the internal structures for faster rendering. This parameter should be set to true when the polyline is the part of the drawing.
    /// </summary>
    public class ImGearVectorEntityPolyline : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityPolyline native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYPOLYLINE object.</param>
        internal ImGearVectorEntityPolyline(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets the vertex container. This container is used to specify vertices for the polyline entity.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorVertexCont GetVertexCont()
        {
            IntPtr containerHandle = System.IntPtr.Zero;
            global::A.LPD.PF(A, ref containerHandle);
            // Null is returned when the native side has no container.
            return ((containerHandle != IntPtr.Zero) ? (new ImGearVectorVertexCont(containerHandle)) : (null));
        }
    }
}
