using System;

namespace ImageGear.Vector
{
    /// <summary>Vector ellipse entity.
    /// see Also ImGearVectorEntity, ImGearVectorEntityCont classes.</summary>
    public class ImGearVectorEntityEllipse : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityEllipse native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYELLIPSE object.</param>
        internal ImGearVectorEntityEllipse(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets/sets the x radius of the ellipse.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float RadiusX
        {
            get
            {
                float radius = (float)0.0F;
                // A failure reads as 0.0F.
                int status = global::A.LPD.TF(A, ref radius);
                return (radius);
            }

            set
            {
                int status = global::A.LPD.UF(A, (float)(value));
                return;
            }
        }

        /// <summary>
        /// Gets/sets the y radius of the ellipse.
        /// </summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float RadiusY
        {
            get
            {
                float radius = (float)0.0F;
                int status = global::A.LPD.VF(A, ref radius);
                return (radius);
            }

            set
            {
                int status = global::A.LPD.WF(A, (float)(value));
                return;
            }
        }
    }
}
