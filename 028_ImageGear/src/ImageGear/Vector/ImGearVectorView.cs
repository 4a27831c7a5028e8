using System;
using System.Drawing;

namespace ImageGear.Vector
{
    /// <summary>
    /// Vector view presents the contents of a content readers resides in a document in a 2D space
    ///  or within a rectangular region (window).
    /// The view also contains methods to perform the transformations (scaling, rotation,
    ///  and isometric projection) required to visually manipulate (pan, zoom, and rotate) the
    ///  view of the image.
    /// see Also ImGearVectorGLView class.</summary>
    public class ImGearVectorView : ImGearVectorObject
    {
        /// <summary>ImGearVectorView native initialization.</summary>
        /// <param name="handle"> - The native IMGVVIEW object.</param>
        internal ImGearVectorView(IntPtr handle)
        {
            // The handle is stored as given, and no call here checks it against zero; every later
            // call on this view passes it straight to the native layer.
            A = handle;
            return;
        }

        /// <summary>
        /// Rotates the image about the specified axis with the specified angle.
        /// </summary>
        /// <param name="angle">The angle to rotate the image.</param>
        /// <param name="vectorX">The X component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        /// <param name="vectorY">The Y component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        /// <param name="vectorZ">The Z component of the axis about which to rotate the image. The value should be between -1.0F and 1.0F.</param>
        /// <param name="rotateAboutLookPoint">If true - rotate the image about the look point; otherwise - about origin.</param>
        public void Rotate(float angle, float vectorX, float vectorY, float vectorZ, bool rotateAboutLookPoint)
        {
            // True is passed as -1 (all bits set) and false as 0, the same encoding the other flag
            // setters in this file use.
            global::A.LPD.HR(A, angle, vectorX, vectorY, vectorZ, (rotateAboutLookPoint) ? (-1) : (0));
        }

        /// <summary>Moves the content to the new location.</summary>
        /// <param name="offsetX">The X offset for the position of the new origin (content starting point).</param>
        /// <param name="offsetY">The Y offset for the position of the new origin (content starting point).</param>
        /// <param name="offsetZ">The Z offset for the position of the new origin (content starting point).</param>
        public void Move(float offsetX, float offsetY, float offsetZ)
        {
            // The native status code is captured but never examined, so a failed move gives no
            // sign to the caller.
            int status = global::A.LPD.JM(A, (float)offsetX, (float)offsetY, (float)offsetZ);
            return;
        }

        internal void B(float offsetX, float offsetY, float offsetZ)
        {
            // This internal overload makes the same native call as Move, with the same arguments.
            int status = global::A.LPD.JM(A, (float)offsetX, (float)offsetY, (float)offsetZ);
            return;
        }

        /// <summary>Scales the content to a new size.</summary>
        /// <param name="scaleX">The X scale factor.</param>
        /// <param name="scaleY">The Y scale factor.</param>
        /// <param name="scaleZ">The Z scale factor.</param>
        public void Scale(float scaleX, float scaleY, float scaleZ)
        {
            int status = global::A.LPD.KM(A, (float)scaleX, (float)scaleY, (float)scaleZ);
            return;
        }

        /// <summary>Gets the content transformation matrix.</summary>
        /// <returns>Returns the content transformation matrix.</returns>
        public float[] GetMatrix()
        {
            // The native call fills a caller-owned array of 16 floats, one 4x4 matrix, so the
            // length must stay 16.
            float[] matrix = new float[16];
            global::A.LPD.DM(A, matrix);
            return (matrix);
        }

        /// <summary>Returns the vector look point.</summary>
        /// <returns>Returns the vector look point.</returns>
        public ImGearVectorPoint3D GetLookPoint()
        {
            // The struct is created here and filled in place by the native call; if that call does
            // not write it, the default value is returned.
            ImGearVectorPoint3D lookPoint = (ImGearVectorPoint3D)(new ImGearVectorPoint3D());
            global::A.LPD.SM(A, ref lookPoint);
            return (lookPoint);
        }

        /// <summary>Sets the vector look point.</summary>
        /// <param name="value"> - The new view look point.</param>
        public void SetLookPoint(ImGearVectorPoint3D value)
        {
            int status = global::A.LPD.TM(A, ref value);
            return;
        }

        /// <summary>
        /// Adjusts the contents ( image) view. For a rendering device this method is called automatically by the Device method NotifySizeChanged.
        /// </summary>
        public void Adjust()
        {
            int status = global::A.LPD.UM(A);
            return;
        }

        /// <summary>Sets the content matrix.</summary>
        /// <param name="matrix"> - The 4x4 matrix of floats.</param>
        public void SetMatrix(float[] matrix)
        {
            // The array is handed over as it is, so callers should pass 16 floats in the layout
            // GetMatrix returns.
            int status = global::A.LPD.EM(A, matrix);
            return;
        }

        /// <summary>Returns the background color.</summary>
        /// <returns>Returns the background color.</returns>
        public ImGearVectorColor GetBkGnd()
        {
            ImGearVectorColor backgroundColor = (ImGearVectorColor)(new ImGearVectorColor());
            global::A.LPD.FM(A, ref backgroundColor);
            return (backgroundColor);
        }

        /// <summary>Sets the view background color.</summary>
        /// <param name="backgroundColor">The new background color value for an ImGearVectorView instance.</param>
        public void SetBkGnd(ImGearVectorColor backgroundColor)
        {
            int status = global::A.LPD.GM(A, backgroundColor);
            return;
        }

        /// <summary> Returns the view name.</summary>
        /// <returns> Returns the content view name.</returns>
        public string GetName()
        {
            // The name is read into a fixed 1024-byte buffer; a longer name is cut to what the
            // native call writes.
            byte[] buffer = new byte[1024];
            char[] chars = new char[1024];
            global::A.LPD.BM(A, buffer, buffer.Length);
            int length;
            for (length = 0; length < buffer.Length; length = length + 1)
            {
                // Each byte maps to one char (Latin-1 style), so multibyte text does not
                // round-trip.
                chars[length] = (char)buffer[length];
                // The first zero byte ends the name and is not copied into the result.
                if ((sbyte)buffer[length] == 0)
                {
                    break;
                }

                continue;
            }

            // If no zero byte appears, length reaches 1024 and the whole buffer becomes the
            // string.
            return new string(chars, 0, length);
        }

        /// <summary>Sets the view name.</summary>
        /// <param name="viewName"> - The new view name for an ImGearVectorView instance.</param>
        public void SetName(string viewName)
        {
            // A null viewName throws here, before the native call is reached.
            char[] chars = viewName.ToCharArray();
            // One extra byte is reserved for the zero terminator; for example, "Top" needs 4
            // bytes.
            byte[] buffer = new byte[(int)chars.Length + 1];
            int index;
            for (index = 0; index < chars.Length; index = index + 1)
            {
                // The cast keeps only the low 8 bits of each char, so characters above 255 are
                // altered.
                buffer[index] = (byte)chars[index];
            }

            buffer[index] = 0;
            int status = global::A.LPD.CM(A, buffer);
            return;
        }

        /// <summary>Gets/sets the viewing frustum's focal length. Default value is 10.0F.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing an operation.</exception>
        public float Focus
        {
            get
            {
                // If the native call fails, the initial 0.0F is returned rather than an error.
                float focus = (float)0.0F;
                int status = global::A.LPD.ZL(A, ref focus);
                return (focus);
            }

            set
            {
                int status = global::A.LPD.AM(A, (float)value);
                return;
            }
        }

        /// <summary>Gets the view's X, Y, Z bounds.</summary>
        /// <returns>Returns the view 3D bounding box.</returns>
        public ImGearVectorMinMax GetMinMax()
        {
            ImGearVectorMinMax bounds = (ImGearVectorMinMax)(new ImGearVectorMinMax());
            global::A.LPD.XL(A, ref bounds);
            return (bounds);
        }

        /// <summary>Sets the view's X, Y, Z bounds.</summary>
        /// <param name="bounds">The new ImGearVectorView 3D bounding box for an instance.</param>
        public void SetMinMax(ImGearVectorMinMax bounds)
        {
            global::A.LPD.YL(A, ref bounds);
            return;
        }

        /// <summary>Gets/sets the option to display hidden layers.</summary>
        public bool DisplayHiddenLayers
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.HM(A, ref flag);
                // Any non-zero value counts as true, so both 1 and -1 read back as set.
                return ((flag != 0));
            }

            set
            {
                global::A.LPD.IM(A, (value) ? (-1) : 0);
                return;
            }
        }

        /// <summary>Gets/sets the entity that represents the content of the view.</summary>
        public ImGearVectorEntity Content
        {
            get
            {
                IntPtr entityHandle = System.IntPtr.Zero;
                global::A.LPD.VL(A, ref entityHandle);
                // Wrapping the handle is left to NativeResultConverter.A, which may choose a derived entity type
                // from it.
                return global::A.NativeResultConverter.A(entityHandle);
            }

            set
            {
                // A null value throws NullReferenceException here, before the native call.
                global::A.LPD.WL(A, value.A);
                return;
            }
        }

        /// <summary>Gets/sets the option to enable lighting.</summary>
        public bool LightingEnabled
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.NM(A, ref flag);
                return ((flag != 0));
            }

            set
            {
                int status = global::A.LPD.MM(A, (value) ? (-1) : 0);
                return;
            }
        }

        /// <summary>Gets the maximum number of lights present.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public int MaxLights
        {
            get
            {
                int maxLights = 0;
                global::A.LPD.OM(A, ref maxLights);
                return (maxLights);
            }
        }

        /// <summary>Returns the light source at the specified index in the view.</summary>
        /// <param name="index">Zero-based index of the light.</param>
        /// <returns>Light source for the given index.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorLightSource GetLightSource(int index)
        {
            IntPtr lightHandle = System.IntPtr.Zero;
            int status = global::A.LPD.PM(A, index, ref lightHandle);
            // A zero handle is returned as null, which covers an index outside the light table.
            return ((lightHandle != IntPtr.Zero) ? (new ImGearVectorLightSource(lightHandle)) : (null));
        }

        /// <summary>Gets or sets the ambient color.</summary>
        public float[] AmbientColor
        {
            get
            {
                // Three floats are allocated, one per colour component; a setter array shorter
                // than that is passed on unchanged.
                float[] color = new float[3];
                int status = global::A.LPD.RM(A, color);
                return (color);
            }

            set
            {
                int status = global::A.LPD.QM(A, value);
                return;
            }
        }

        /// <summary>
        /// Converts 3D world coordinates to 2D screen coordinates using current view settings.
        /// </summary>
        /// <param name="worldCoordinates">3D world point coordinates.</param>
        /// <returns>2D screen coordinates of the point</returns>
        /// <exception cref = "ImGearException">Thrown when there is ImgGear error while performing the operation.</exception>
        public Point[] ToScreen(ImGearVectorPoint3D[] worldCoordinates)
        {
            // The points are flattened to x, y, z triples; for example, 2 points produce 6 floats.
            float[] coordinates = new float[((int)worldCoordinates.Length) * 3];
            int pointIndex = 0;
            int valueIndex = 0;
            for (pointIndex = 0; pointIndex < ((int)worldCoordinates.Length); pointIndex = pointIndex + 1)
            {
                coordinates[valueIndex++] = (float)worldCoordinates[pointIndex].m_x;
                coordinates[valueIndex++] = (float)worldCoordinates[pointIndex].m_y;
                coordinates[valueIndex++] = (float)worldCoordinates[pointIndex].m_z;
            }

            // The array is sized at 3 ints per point, but only the first 2 per point are read back
            // as X and Y.
            int[] screenValues = new int[(int)coordinates.Length];
            // The point count is passed separately from the array, and the native call writes
            // pairs into screenValues.
            global::A.LPD.ZM(A, coordinates, (int)worldCoordinates.Length, screenValues);
            Point[] points = new Point[(int)worldCoordinates.Length];
            pointIndex = 0;
            valueIndex = 0;
            for (pointIndex = 0; pointIndex < ((int)worldCoordinates.Length); pointIndex = pointIndex + 1)
            {
                // X and Y are read from consecutive slots; for example, point 1 uses
                // screenValues[2] and [3].
                points[(int)pointIndex].X = screenValues[valueIndex++];
                points[(int)pointIndex].Y = screenValues[valueIndex++];
            }

            return (points);
        }

        /// <summary>Gets/sets the cull type for the specified 3D view.</summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectCullFace CullFace
        {
            get
            {
                ImGearVectCullFace cullFace;
                // The value comes only from the out parameter, and the status code is not
                // returned.
                global::A.LPD.VM(A, out cullFace);
                return (cullFace);
            }

            set
            {
                int status = global::A.LPD.WM(A, (ImGearVectCullFace)(value));
                return;
            }
        }

        /// <summary>Gets/sets the layout factor for the device.</summary>
        public float LayoutFactor
        {
            get
            {
                float layoutFactor;
                global::A.LPD.XM(A, out layoutFactor);
                return (layoutFactor);
            }

            set
            {
                int status = global::A.LPD.YM(A, (float)(value));
                return;
            }
        }
    }
}
