using System;

namespace ImageGear.Vector
{
    /// <summary>Contains main abstract entity properties.
    /// See derived entities: ImGearVectorEntityArc, ImGearVectorEntityBlock, ImGearVectorEntityEasyline, ImGearVectorEntityEllipse, ImGearVectorEntityInsertion, ImGearVectorEntityPolyline.
    /// see ImGearVectorEntityCont, ImGearVectorLayer, ImGearVectorView classes.</summary>
    public class ImGearVectorEntity : ImGearVectorObject
    {
        /// <summary>ImGearVectorEntity native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITY object.</param>
        internal ImGearVectorEntity(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Gets the entity type (default for this class is Unknown).</summary>
        /// <returns>Returns the entity type.</returns>
        public ImGearVectEntities Type
        {
            get
            {
                ImGearVectEntities entityType = (ImGearVectEntities)(ImGearVectEntities.UNKNOWN);
                // UNKNOWN is returned if the native call fails.
                global::A.LPD.AE(A, ref entityType);
                return ((ImGearVectEntities)(entityType));
            }
        }

        /// <summary>Gets/sets the entity id.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public string Id
        {
            get
            {
                byte[] buffer = new byte[1024];
                // The id is read through a fixed 1024-byte buffer and decoded by NativeResultConverter.B.
                int status = global::A.LPD.BE(A, buffer, 1024);
                return global::A.NativeResultConverter.B(buffer);
            }

            set
            {
                int status = global::A.LPD.CE(A, value);
                return;
            }
        }

        /// <summary>Gets/sets the entity selection flag (default value is ImGear.False).</summary>
        /// <remarks>This property indirectly can be associated with UI selection. For example, select, move, scale, rotate and delete with figures using MouseLeftButtonDown, MouseLeftButtonUp and MouseMouve events through SelectEntity.</remarks>
        public bool Selected
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.IE(A, ref flag);
                return ((flag != 0));
            }

            set
            {
                int status = global::A.LPD.JE(A, (value) ? (-1) : 0);
                return;
            }
        }

        /// <summary>Gets/sets the entity deleted flag (default value is ImGear.False).</summary>
        public bool Deleted
        {
            get
            {
                int flag = 0;
                // The status is ignored, so a failure reads as not deleted.
                global::A.LPD.KE(A, ref flag);
                return ((flag != 0));
            }

            set
            {
                int status = global::A.LPD.LE(A, (value) ? (-1) : 0);
                return;
            }
        }

        /// <summary>Gets/sets the entity's layer.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorLayer Layer
        {
            get
            {
                IntPtr layerHandle = System.IntPtr.Zero;
                int status = global::A.LPD.DE(A, ref layerHandle);
                // A zero handle maps to null when the entity has no layer.
                return ((layerHandle != IntPtr.Zero) ? (new ImGearVectorLayer(layerHandle)) : (null));
            }

            set
            {
                // Null is sent as a zero handle, which the native side uses to detach the layer.
                int status = global::A.LPD.EE(A, (value == null) ? (System.IntPtr.Zero) : (value.A));
                return;
            }
        }

        /// <summary>Gets the 3D bounding box for the entity.</summary>
        /// <returns>Returns the 3D bounding box for the entity.</returns>
        public ImGearVectorMinMax GetMinMax()
        {
            ImGearVectorMinMax bounds = (ImGearVectorMinMax)(new ImGearVectorMinMax());
            global::A.LPD.FE(A, ref bounds);
            return (bounds);
        }

        /// <summary>Copies the content of the source entity to the destination entity.</summary>
        /// <param name="destinationEntity"> - The target entity.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void CopyTo(ImGearVectorEntity destinationEntity)
        {
            // A null destination throws before the native call.
            int status = global::A.LPD.GE(A, destinationEntity.A);
            return;
        }

        /// <summary>Marks the entity as dirty: vertices or attributes were changed.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetDirty()
        {
            // Call this after editing vertices or attributes so that the native side processes the
            // change.
            global::A.LPD.HE(A);
            return;
        }

        /// <summary>
        /// Gets entity's attribute type bit flags
        /// </summary>
        public int AttribFlags
        {
            get
            {
                int flags = 0;
                // The flags form a bit set; test individual bits rather than comparing the whole
                // value.
                int status = global::A.LPD.ME(A, ref flags);
                return (flags);
            }
        }

        /// <summary>Removes the specified attribute from the entity.</summary>
        /// <param name="attributeType"> - The attribute type to remove.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void RemoveAttrib(ImGearVectAttrib attributeType)
        {
            int status = global::A.LPD.PE(A, (ImGearVectAttrib)(attributeType));
            return;
        }

        /// <summary>Returns the entity's draw color.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        /// <returns>Returns the color of the entity.</returns>
        public ImGearVectorColorEx GetDrawColor()
        {
            ImGearVectorColorEx color = (ImGearVectorColorEx)(new ImGearVectorColorEx());
            int status = global::A.LPD.DP(A, ref color);
            return (color);
        }

        /// <summary>Sets the entity's draw color.</summary>
        /// <param name="value">The new color of the entity.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetDrawColor(ImGearVectorColorEx value)
        {
            // The colour is passed by ref as a struct copy; the caller's value is not changed by
            // this wrapper.
            global::A.LPD.YO(A, ref value);
            return;
        }

        /// <summary>Returns the entity's fill color.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        /// <returns>Returns the fill color of the entity.</returns>
        public ImGearVectorColorEx GetFillColor()
        {
            ImGearVectorColorEx color = (ImGearVectorColorEx)(new ImGearVectorColorEx());
            int status = global::A.LPD.EP(A, ref color);
            return (color);
        }

        /// <summary>Sets the entity's fill color.</summary>
        /// <param name="value">The new fill color of the entity.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetFillColor(ImGearVectorColorEx value)
        {
            int status = global::A.LPD.ZO(A, ref value);
            return;
        }

        /// <summary>Gets the linetype index in the document linetype table.</summary>
        /// <returns>Returns the linetype index.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public int GetLinetypeIndex()
        {
            int index = 0;
            // The status is ignored, so a failure reads as index 0.
            global::A.LPD.FP(A, ref index);
            return (index);
        }

        /// <summary>Sets the linetype index in the document linetype table.</summary>
        /// <param name="index"> - The linetype index.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetLinetypeIndex(int index)
        {
            global::A.LPD.AP(A, index);
            return;
        }

        /// <summary>Gets the filltype index in the document filltype table.</summary>
        /// <returns>Returns the filltype index.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public int GetFilltypeIndex()
        {
            int index = 0;
            int status = global::A.LPD.GP(A, ref index);
            return (index);
        }

        /// <summary>Sets the filltype index in the document filltype table.</summary>
        /// <param name="index"> - The filltype index.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetFilltypeIndex(int index)
        {
            global::A.LPD.BP(A, index);
            return;
        }

        /// <summary>Gets the entity line thickness.</summary>
        /// <returns>Returns the line thickness.</returns>
        public float GetLineThickness()
        {
            float thickness = (float)0.0F;
            int status = global::A.LPD.HP(A, ref thickness);
            return (thickness);
        }

        /// <summary>Sets the entity line thickness.</summary>
        /// <param name="value">The new line thickness of the entity.</param>
        public void SetLineThickness(float value)
        {
            global::A.LPD.CP(A, (float)(value));
            return;
        }

        /// <summary>Moves the entity to the specified position along the x, y, z axes.</summary>
        /// <param name="offsetX">The X offset for the new position of the entity.</param>
        /// <param name="offsetY">The Y offset for the new position of the entity.</param>
        /// <param name="offsetZ">The Z offset for the new position of the entity.</param>
        /// <param name="transformBeforeMoving">Indicates whether to move the entity before applying transformation.</param>
        public void Move(float offsetX, float offsetY, float offsetZ, bool transformBeforeMoving)
        {
            // True is encoded as -1.
            int status = global::A.LPD.WE(A, (float)offsetX, (float)offsetY, (float)offsetZ, (transformBeforeMoving) ? (-1) : (0));
            return;
        }

        /// <summary>Scales the entity by the specified scale factors in the x, y, z planes.</summary>
        /// <param name="scaleX">The X scale factor.</param>
        /// <param name="scaleY">The Y scale factor.</param>
        /// <param name="scaleZ">The Z scale factor.</param>
        /// <param name="transformBeforeScaling">Indicates whether to scale the entity before applying transformation.</param>
        public void Scale(float scaleX, float scaleY, float scaleZ, bool transformBeforeScaling)
        {
            int status = global::A.LPD.XE(A, (float)scaleX, (float)scaleY, (float)scaleZ, (transformBeforeScaling) ? (-1) : (0));
            return;
        }

        /// <summary>Rotates the specified entity.</summary>
        /// <param name="angle">The rotating angle value.</param>
        /// <param name="vectorX">The X component of the rotation axis.</param>
        /// <param name="vectorY">The Y component of the rotation axis.</param>
        /// <param name="vectorZ">The Z component of the rotation axis.</param>
        /// <param name="transformBeforeRotating">Indicates whether to rotate the entity before applying transformation.</param>
        public void Rotate(float angle, float vectorX, float vectorY, float vectorZ, bool transformBeforeRotating)
        {
            int status = global::A.LPD.YE(A, (float)angle, (float)vectorX, (float)vectorY, (float)vectorZ, (transformBeforeRotating) ? (-1) : (0));
            return;
        }

        /// <summary>Gets the transformation matrix for the specified entity.</summary>
        /// <returns>Returns the transformed matrix.</returns>
        public float[] GetMatrix()
        {
            // A 4x4 matrix is filled into a caller-owned array of 16 floats.
            float[] matrix = new float[16];
            global::A.LPD.VE(A, matrix);
            return (matrix);
        }

        /// <summary>Sets the transformation matrix for the specified entity.</summary>
        /// <param name="matrix"> - The 4x4 matrix of floats.</param>
        public void SetMatrix(float[] matrix)
        {
            // The array is passed unchecked, so it should hold 16 floats.
            int status = global::A.LPD.UE(A, matrix);
            return;
        }
    }
}
