using System;

namespace ImageGear.Vector
{
    /// <summary>Vector insertion entity.
    /// <seealso>ImGearVectorEntity, ImGearVectorEntityCont classes.</seealso></summary>
    public class ImGearVectorEntityInsertion : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityInsertion native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYINSERTION object.</param>
        internal ImGearVectorEntityInsertion(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Gets/sets the block that should be inserted with this entity.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorEntity BlockRef
        {
            get
            {
                IntPtr blockHandle = System.IntPtr.Zero;
                global::A.LPD.JF(A, ref blockHandle);
                // The getter always wraps the handle as a block, whatever entity type it holds.
                return ((blockHandle != IntPtr.Zero) ? (new ImGearVectorEntityBlock(blockHandle)) : (null));
            }

            set
            {
                // A null value throws here, unlike Layer, which accepts null.
                int status = global::A.LPD.KF(A, value.A);
                return;
            }
        }
    }
}
