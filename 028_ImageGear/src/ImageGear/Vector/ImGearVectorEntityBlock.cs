using System;

namespace ImageGear.Vector
{
    /// <summary>Vector block of entities.
    /// see Also ImGearVectorEntity, ImGearVectorEntityCont classes.</summary>
    public class ImGearVectorEntityBlock : ImGearVectorEntity
    {
        /// <summary>ImGearVectorEntityBlock native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYBLOCK object.</param>
        internal ImGearVectorEntityBlock(IntPtr handle) : base(handle)
        {
            // The entity base constructor stores the handle.
            return;
        }

        /// <summary>Returns containers of entities that are included into this block.</summary>
        public virtual ImGearVectorEntityCont GetEntityCont()
        {
            IntPtr containerHandle = System.IntPtr.Zero;
            global::A.LPD.GF(A, ref containerHandle);
            // Null is returned when the block has no container.
            return ((containerHandle != IntPtr.Zero) ? (new ImGearVectorEntityCont(containerHandle)) : (null));
        }

        /// <summary>Gets/sets the name of block.</summary>
        public string Name
        {
            get
            {
                byte[] buffer = new byte[1024];
                // The status is ignored; an empty buffer decodes as whatever NativeResultConverter.B makes of
                // all-zero bytes.
                global::A.LPD.HF(A, buffer, (int)buffer.Length);
                return global::A.NativeResultConverter.B(buffer);
            }

            set
            {
                int status = global::A.LPD.IF(A, value);
                return;
            }
        }
    }
}
