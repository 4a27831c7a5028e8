using System;

namespace ImageGear.Vector
{
    /// <summary>Vector layer objects are the basic structures for maintaining content information.
    /// see Also ImGearVectorView, ImGearVectorEntity classes.</summary>
    public class ImGearVectorLayer : ImGearVectorObject
    {
        /// <summary>ImGearVectorLayer native initialization.</summary>
        /// <param name="handle"> - The native IMGVLAYER object.</param>
        internal ImGearVectorLayer(IntPtr handle)
        {
            // The handle is stored unchecked, as in the other wrappers.
            A = handle;
            return;
        }

        /// <summary>Gets/sets the layer name.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public string Name
        {
            get
            {
                // The name is read through a fixed 1024-byte buffer and decoded by NativeResultConverter.B.
                byte[] buffer = new byte[1024];
                int status = global::A.LPD.RC(A, buffer, 1024);
                return global::A.NativeResultConverter.B(buffer);
            }

            set
            {
                // The string goes straight to the native setter, so its marshalling decides how
                // non-ASCII text is stored.
                int status = global::A.LPD.SC(A, value);
                return;
            }
        }

        /// <summary>Returns the layer draw color.</summary>
        /// <returns>Returns the layer draw color.</returns>
        public ImGearVectorColorEx GetDrawColor()
        {
            ImGearVectorColorEx color = (ImGearVectorColorEx)(new ImGearVectorColorEx());
            // The colour struct is filled in place; on failure the default struct is returned.
            int status = global::A.LPD.QP(A, ref color);
            return (color);
        }

        /// <summary>Sets the layer draw color.</summary>
        /// <param name="color"> - The new draw color for the vector layer.</param>
        public void SetDrawColor(ImGearVectorColorEx color)
        {
            int status = global::A.LPD.IP(A, ref color);
            return;
        }

        /// <summary>Returns the layer fill color.</summary>
        /// <returns>Returns the layer fill color.</returns>
        public ImGearVectorColorEx GetFillColor()
        {
            ImGearVectorColorEx color = (ImGearVectorColorEx)(new ImGearVectorColorEx());
            global::A.LPD.RP(A, ref color);
            return (color);
        }

        /// <summary>Sets the layer fill color.</summary>
        /// <param name="value"> - The layer fill color.</param>
        public void SetFillColor(ImGearVectorColorEx value)
        {
            global::A.LPD.JP(A, ref value);
            return;
        }

        /// <summary>Gets/sets the index of the layer line type in the parent entity.</summary>
        public int LinetypeIndex
        {
            get
            {
                int index = 0;
                global::A.LPD.SP(A, ref index);
                return (index);
            }

            set
            {
                // The index is not range-checked on this side.
                int status = global::A.LPD.KP(A, value);
                return;
            }
        }

        /// <summary>Gets/sets the layer filltype index into the document filltype table.</summary>
        public int FilltypeIndex
        {
            get
            {
                int index = 0;
                int status = global::A.LPD.TP(A, ref index);
                return (index);
            }

            set
            {
                int status = global::A.LPD.LP(A, value);
                return;
            }
        }

        /// <summary>Gets/sets the thickness of the line of the layer.</summary>
        public float LineThickness
        {
            get
            {
                float thickness = (float)0.0F;
                int status = global::A.LPD.UP(A, ref thickness);
                return (thickness);
            }

            set
            {
                int status = global::A.LPD.MP(A, (float)value);
                return;
            }
        }

        /// <summary>Gets/sets the flag that specifies if the layer is hidden.</summary>
        public bool Hidden
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.TC(A, ref flag);
                return ((flag != 0));
            }

            set
            {
                // Unlike most setters in this wrapper, true is sent as 1 rather than -1; the
                // getter accepts any non-zero value.
                global::A.LPD.UC(A, (value) ? (1) : 0);
                return;
            }
        }

        /// <summary>Copies the content of the source layer to the destination layer.</summary>
        /// <param name="destinationLayer"> - The target layer.</param>
        public void CopyTo(ImGearVectorLayer destinationLayer)
        {
            // A null destination throws here; the native call does the copying.
            int status = global::A.LPD.ZP(A, destinationLayer.A);
            return;
        }
    }
}
