using System;

namespace ImageGear.Vector
{
    /// <summary>Vector arc entity.
    /// <seealso>ImGearVectorEntity, ImGearVectorEntityCont classes.</seealso></summary>
    public class ImGearVectorEntityArc : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityArc native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYARC object.</param>
        internal ImGearVectorEntityArc(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets/sets the x radius of the arc.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float RadiusX
        {
            get
            {
                float radius = (float)0.0F;
                // The status is ignored, so a failure reads as 0.0F.
                global::A.LPD.XF(A, ref radius);
                return (radius);
            }

            set
            {
                int status = global::A.LPD.YF(A, (float)(value));
                return;
            }
        }

        /// <summary>
        /// Gets/sets the y radius of the arc.
        /// </summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float RadiusY
        {
            get
            {
                float radius = (float)0.0F;
                int status = global::A.LPD.ZF(A, ref radius);
                return (radius);
            }

            set
            {
                int status = global::A.LPD.AG(A, (float)(value));
                return;
            }
        }

        /// <summary>
        /// Gets/sets the value that starts angle of the arc.
        /// </summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float StartAngle
        {
            get
            {
                float angle = (float)0.0F;
                // The angle is passed through without conversion; the native side defines its
                // unit.
                int status = global::A.LPD.BG(A, ref angle);
                return (angle);
            }

            set
            {
                int status = global::A.LPD.CG(A, (float)(value));
                return;
            }
        }

        /// <summary>
        /// Gets/sets the value that represents the end angle of the arc.
        /// </summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public float EndAngle
        {
            get
            {
                float angle = (float)0.0F;
                int status = global::A.LPD.DG(A, ref angle);
                return (angle);
            }

            set
            {
                int status = global::A.LPD.EG(A, (float)(value));
                return;
            }
        }

        /// <summary>Gets/sets the arc value along the clockwise direction.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public bool Clockwise
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.FG(A, ref flag);
                // Any non-zero value means clockwise.
                return ((int)flag != 0);
            }

            set
            {
                // True is encoded as -1.
                int status = global::A.LPD.GG(A, (value) ? (-1) : (0));
                return;
            }
        }

        /// <summary>Gets/sets the close type of the arc.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectArcCloseType CloseType
        {
            get
            {
                // NONE is returned if the native call fails.
                ImGearVectArcCloseType closeType = (ImGearVectArcCloseType)(ImGearVectArcCloseType.NONE);
                int status = global::A.LPD.HG(A, ref closeType);
                return ((ImGearVectArcCloseType)(closeType));
            }

            set
            {
                int status = global::A.LPD.IG(A, (ImGearVectArcCloseType)(value));
                return;
            }
        }
    }
}
