/*
 * Wraps a native vector-document handle, m_ptr, in a disposable managed class, and forwards nearly
 * every member to an ImVct function with that handle as its first argument. Results come back
 * through ref arguments preset to a default, so the default is returned if the native side leaves
 * the argument untouched. Booleans are sent as -1 or 0, and Rectangles are turned into native rect
 * structs. Returned native pointers are wrapped in managed wrapper objects, with a zero pointer
 * mapped to null by most getters. Init creates the document and Dispose or the finalizer closes
 * it; the two static helpers copy a raster page's pixels, one pixel per entry, into colour arrays
 * for native calls.
 */
using System;
using System.Text;
using ImageGear.Core;
using System.Drawing;
using System.Windows;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Vector
{
    /// <summary>
    /// The FullTrust assert lets the native calls proceed under code access security even when
    /// callers further up the stack lack that permission.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public class ImGearVectorData : IDisposable
    {
        /// <summary>
        /// The native document handle used by every instance member; Zero means no document, it is
        /// set by Init or through the A setter, and Dispose resets it to Zero.
        /// </summary>
        internal IntPtr m_ptr = System.IntPtr.Zero;

        public ImGearVectorData()
        {
            ImErr.THROW("");
        }

        ~ImGearVectorData()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both the finalizer and Dispose() pass true, so either path closes the native document
        /// and clears m_ptr.
        /// </summary>
        protected void Dispose(bool deleteData)
        {
            if (deleteData)
            {
                int ret = ImVct.IMGEAR_VCT_CloseVect(m_ptr);
                m_ptr = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the explicit close keeps the finalizer from running
            // Dispose(true) again later.
            GC.SuppressFinalize(this);
        }

        public void Init()
        {
            // An existing document is closed before the new one is created, so calling Init again
            // replaces the document instead of keeping two.
            if (m_ptr != System.IntPtr.Zero)
            {
                int ret = ImVct.IMGEAR_VCT_CloseVect(m_ptr);
            }

            m_ptr = IntPtr.Zero;

            // CreateVect writes the new handle straight into m_ptr through the ref argument.
            int ret2 = ImVct.IMGEAR_VCT_CreateVect(ref m_ptr);
        }

        public ImGearVectGraphics GraphicsType
        {
            get
            {
                // AUTO is what the getter returns if the native call does not write graphicsType.
                ImGearVectGraphics graphicsType = ImGearVectGraphics.AUTO;
                ImVct.IMGEAR_VCT_GetGraphicsType(m_ptr, ref graphicsType);
                return graphicsType;
            }
            set
            {
                int ret = ImVct.IMGEAR_VCT_SetGraphicsType(m_ptr, value);
            }
        }

        public ImGearVectorEntity GetContent()
        {
            IntPtr ent = System.IntPtr.Zero;
            // Unlike the linetype, view and layer getters, the entity getters do no zero check
            // here; the pointer goes to ConvertNativeToEntity exactly as returned.
            ImVct.IMGEAR_VCT_GetContent(m_ptr, ref ent);
            return ImVct.ConvertNativeToEntity(ent);
        }

        public ImGearVectorEntity CreateEntity(ImGearVectEntities entityType)
        {
            IntPtr ent = System.IntPtr.Zero;
            string entityId = "";
            int ret = ImVct.IMGEAR_VCT_CreateEntity(m_ptr, entityType, entityId, ref ent);

            return ImVct.ConvertNativeToEntity(ent);
        }

        public int FindEntityIndex(string entityId, int startIndex)
        {
            // -1 is the result if the native search does not write an index.
            int index = -1;
            ImVct.IMGEAR_VCT_FindEntityIndex(m_ptr, entityId, startIndex, ref index);
            return index;
        }

        public ImGearVectorEntity GetEntity(int index)
        {
            IntPtr ent = System.IntPtr.Zero;
            ImVct.IMGEAR_VCT_GetEntity(m_ptr, index, ref ent);
            return ImVct.ConvertNativeToEntity(ent);
        }

        public int LinetypeCount
        {
            get
            {
                int count = 0;
                int ret = ImVct.IMGEAR_VCT_GetLinetypeCount(m_ptr, ref count);
                return count;
            }
        }

        public int FilltypeCount
        {
            get
            {
                int count = 0;
                int ret = ImVct.IMGEAR_VCT_GetFilltypeCount(m_ptr, ref count);
                return count;
            }
        }

        public int GetLinetypeIndex(int pattern, float patternLength)
        {
            int nIndex = 0;
            ImVct.IMGEAR_VCT_GetLinetypeIndex(m_ptr, pattern, patternLength, ref nIndex);
            return nIndex;
        }

        public ImGearVectorLinetype GetLinetype(int index)
        {
            IntPtr lineType = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_GetLinetype(m_ptr, index, ref lineType);
            // A zero pointer from the native side becomes null rather than a wrapper around Zero;
            // the other typed getters below follow the same rule.
            if (lineType == System.IntPtr.Zero)
                return null;
            return new ImGearVectorLinetype(lineType);
        }

        public int GetFilltypeIndex(ImGearVectFillPattern pattern)
        {
            int nIndex = 0;
            int ret = ImVct.IMGEAR_VCT_GetFilltypeIndex(m_ptr, pattern, 0, ref nIndex);
            return nIndex;
        }

        public ImGearVectorFilltype GetFilltype(int index)
        {
            IntPtr fillType = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_GetFilltype(m_ptr, index, ref fillType);
            if (fillType == System.IntPtr.Zero)
                return null;
            return new ImGearVectorFilltype(fillType);
        }

        public int GetHatchFilltypeIndex(string hatchName)
        {
            int nIndex = 0;
            ImVct.IMGEAR_VCT_GetHatchFilltypeIndex(m_ptr, hatchName, ref nIndex);
            return nIndex;
        }

        public int GetGradientFilltypeIndex(string gradientName)
        {
            int nIndex = 0;
            int ret = ImVct.IMGEAR_VCT_GetGradientFilltypeIndex(m_ptr, gradientName, ref nIndex);
            return nIndex;
        }

        public int CreateGradientFilltype(string gradientName, ImGearVectGradientType gradientType)
        {
            int nIndex = 0;
            // The native call takes the gradient type before the name, which is the reverse of
            // this method's parameter order.
            int ret = ImVct.IMGEAR_VCT_CreateGradientFilltype(m_ptr, gradientType, gradientName, ref nIndex);
            return nIndex;
        }

        public int ViewCount
        {
            get
            {
                int count = 0;
                ImVct.IMGEAR_VCT_GetViewCount(m_ptr, ref count);
                return count;
            }
        }

        public int ActiveViewIndex
        {
            get
            {
                int index = 0;
                ImVct.IMGEAR_VCT_GetActiveView(m_ptr, ref index);
                return index;
            }
            set
            {
                int ret = ImVct.IMGEAR_VCT_SetActiveView(m_ptr, value);
            }
        }

        public ImGearVectorView GetView(int index)
        {
            IntPtr view = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_GetView(m_ptr, index, ref view);
            if (view == System.IntPtr.Zero)
                return null;
            return new ImGearVectorView(view);
        }

        public ImGearVectGraphics GetActualGraphics(IntPtr context)
        {
            // OPENGL is the fallback if the native call does not fill graphics for the given
            // context.
            ImGearVectGraphics graphics = ImGearVectGraphics.OPENGL;
            ImVct.IMGEAR_VCT_GetActualGraphics(m_ptr, context, ref graphics);
            return graphics;
        }

        public bool Transparency
        {
            get
            {
                int nValue = 0;
                ImVct.IMGEAR_VCT_GetTransparency(m_ptr, ref nValue);
                // Any nonzero native value reads as true, so both -1 and 1 give true.
                return nValue != 0 ? true : false;
            }
            set
            {
                // True is written as -1 and false as 0, the same convention used for the other
                // boolean arguments in this class.
                int ret = ImVct.IMGEAR_VCT_SetTransparency(m_ptr, value == true ? -1 : 0);
            }
        }

        public ImGearVectorView CreateView()
        {
            IntPtr view = System.IntPtr.Zero;
            ImVct.IMGEAR_VCT_CreateView(m_ptr, ref view);
            if (view == System.IntPtr.Zero)
                return null;
            return new ImGearVectorView(view);
        }

        public void DeleteView(int index)
        {
            ImVct.IMGEAR_VCT_DeleteView(m_ptr, index);
        }

        public ImGearVectorEntityCont GetSelection(int pointX, int pointY)
        {
            IntPtr cont = System.IntPtr.Zero;
            // The hit test at (pointX, pointY) runs first, and the selection container is read
            // only after it.
            ImVct.IMGEAR_VCT_GetEntityByPoint(m_ptr, pointX, pointY);
            int ret = ImVct.IMGEAR_VCT_GetSelection(m_ptr, ref cont);
            if (cont == System.IntPtr.Zero)
                return null;
            return new ImGearVectorEntityCont(cont);
        }

        public ImGearVectorColor GetSelectionColor()
        {
            ImGearVectorColor color = new ImGearVectorColor();
            int ret = ImVct.IMGEAR_VCT_GetSelectionColor(m_ptr, ref color);
            return color;
        }

        public void SetSelectionColor(ImGearVectorColor value)
        {
            int ret = ImVct.IMGEAR_VCT_SetSelectionColor(m_ptr, value);
        }

        public float SelectionThickness
        {
            get
            {
                float thickness = (float)0.0;
                int ret = ImVct.IMGEAR_VCT_GetSelectionThickness(m_ptr, ref thickness);
                return thickness;
            }
            set
            {
                int ret = ImVct.IMGEAR_VCT_SetSelectionThickness(m_ptr, value);
            }
        }

        public int LayerCount
        {
            get
            {
                int count = 0;
                int ret = ImVct.IMGEAR_VCT_GetLayerCount(m_ptr, ref count);
                return count;
            }
        }

        public ImGearVectorLayer GetLayer(int index)
        {
            IntPtr layer = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_GetLayer(m_ptr, index, ref layer);
            if (layer == System.IntPtr.Zero)
                return null;

            return new ImGearVectorLayer(layer);
        }

        public ImGearVectorLayer FindLayer(string layerName)
        {
            IntPtr layer = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_FindLayer(m_ptr, layerName, ref layer);
            if (layer == System.IntPtr.Zero)
                return null;

            return new ImGearVectorLayer(layer);
        }

        public ImGearVectorLayer CreateLayer(string layerName)
        {
            IntPtr layer = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_CreateLayer(m_ptr, layerName, ref layer);
            if (layer == System.IntPtr.Zero)
                return null;

            return new ImGearVectorLayer(layer);
        }

        public int FontCount
        {
            get
            {
                int count = 0;
                int ret = ImVct.IMGEAR_VCT_GetFontCount(m_ptr, ref count);
                return count;
            }
        }

        public ImGearVectorFont CreateFont(string typeface, int weight, bool isVector)
        {
            IntPtr font = IntPtr.Zero;
            // isVector is sent as -1 or 0; the fixed 0 argument before it is passed unchanged by
            // both CreateFont and FindFont.
            int ret = ImVct.IMGEAR_VCT_CreateFont(m_ptr, typeface, weight, 0, isVector ? -1 : 0, ref font);
            if (font == IntPtr.Zero)
                return null;

            return new ImGearVectorFont(font);
        }

        public ImGearVectorFont FindFont(string typeface, int weight, bool isVector)
        {
            IntPtr font = IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_FindFont(m_ptr, typeface, weight, 0, isVector ? -1 : 0, ref font);
            if (font == IntPtr.Zero)
                return null;

            return new ImGearVectorFont(font);
        }

        public int GetFontIndex(ImGearVectorFont font)
        {
            int nCount = 0;
            IntPtr natFont = IntPtr.Zero;

            // The font count is read once, and each index is then fetched and compared by native
            // handle, not by typeface or weight. With no fonts the loop is skipped and -1 is
            // returned. With fonts present, a null font throws NullReferenceException at
            // font.Handle.
            ImVct.IMGEAR_VCT_GetFontCount(m_ptr, ref nCount);
            for (int i = 0; i < nCount; i++)
            {
                int ret = ImVct.IMGEAR_VCT_GetFont(m_ptr, i, ref natFont);
                // Identity is by pointer, so a different wrapper holding the same native handle
                // still matches, while a separate font with equal attributes does not.
                if (natFont == font.Handle)
                    return i;
            }

            return -1;
        }

        public ImGearVectorFont GetFont(int index)
        {
            IntPtr font = System.IntPtr.Zero;
            int ret = ImVct.IMGEAR_VCT_GetFont(m_ptr, index, ref font);
            if (font == System.IntPtr.Zero)
                return null;

            return new ImGearVectorFont(font);
        }

        public ImGearVectMeasurementUnits Units
        {
            get
            {
                ImGearVectMeasurementUnits units = ImGearVectMeasurementUnits.UNKNOWN;
                double factor = 0.0;
                int ret = ImVct.IMGEAR_VCT_GetUnits(m_ptr, ref units, ref factor);
                return units;
            }
            set
            {
                ImGearVectMeasurementUnits units = ImGearVectMeasurementUnits.UNKNOWN;
                double factor = 0.0;
                // SetUnits takes the unit and the factor together, so the current factor is read
                // first and written back unchanged with the new unit.
                int ret1 = ImVct.IMGEAR_VCT_GetUnits(m_ptr, ref units, ref factor);
                int ret2 = ImVct.IMGEAR_VCT_SetUnits(m_ptr, value, factor);
            }
        }

        public double UnitsFactor
        {
            get
            {
                ImGearVectMeasurementUnits units = ImGearVectMeasurementUnits.UNKNOWN;
                double factor = 0.0;
                int ret = ImVct.IMGEAR_VCT_GetUnits(m_ptr, ref units, ref factor);
                return factor;
            }
            set
            {
                ImGearVectMeasurementUnits units = ImGearVectMeasurementUnits.UNKNOWN;
                double factor = 0.0;
                // This mirrors the Units setter: the current unit is read first and passed back,
                // so only the factor changes.
                int ret1 = ImVct.IMGEAR_VCT_GetUnits(m_ptr, ref units, ref factor);
                int ret2 = ImVct.IMGEAR_VCT_SetUnits(m_ptr, units, value);
            }
        }

        //--------------------------------------------------------------------------
        // Interop methods.
        //--------------------------------------------------------------------------
        internal void SetViewRectangle(int index, int viewMode, ref Rectangle rect)
        {
            // The native rect is inclusive on right and bottom: Rectangle(10, 20, 100, 50) becomes
            // left 10, top 20, right 109, bottom 69.
            ImVct.IMGEAR_VCT_RECT rect32 = new ImVct.IMGEAR_VCT_RECT();
            rect32.left = (IntPtr)rect.Left;
            rect32.top = (IntPtr)rect.Top;
            rect32.right = (IntPtr)(rect.Left + rect.Width - 1);
            rect32.bottom = (IntPtr)(rect.Top + rect.Height - 1);
            int ret = ImVct.IMGEAR_VCT_SetViewRectangle(m_ptr, index, viewMode, ref rect32);
        }

        internal void UpdateViewRectangle(int index, int viewMode, int width, int height)
        {
            // Only the view index, mode and size come from the caller; the last three native
            // arguments are fixed.
            int ret = ImVct.IMGEAR_VCT_SetViewPort(m_ptr, index, viewMode, width, height, 0, 0, 1);
        }

        internal void FromDocumentPoint(double docX, double docY, bool useCurrentView, ref double tranX, ref double tranY)
        {
            // useCurrentView goes across as -1 or 0, and the transformed coordinates are written
            // into tranX and tranY.
            int ret = ImVct.IMGEAR_VCT_FromDocumentPoint(m_ptr, docX, docY, useCurrentView ? -1 : 0, ref tranX, ref tranY);
        }

        internal IntPtr GetNative()
        {
            IntPtr native = System.IntPtr.Zero;
            int result = ImVct.IMGEAR_VCT_GetNativeObject(m_ptr, ref native);
            return native;
        }

        internal IntPtr GetDocument()
        {
            return ImVct.IMGEAR_VCT_GetDocument(m_ptr);
        }

        internal void GetDocDrawing(ref ImDIB.IMGEAR_DIB_RECT32 newRect)
        {
            // The native side fills newRect in place through the ref argument.
            int ret = ImVct.IMGEAR_VCT_GetDocDrawing(m_ptr, ref newRect);
        }

        internal void DrawVectorImage(IntPtr hWnd, IntPtr hMemDC, int viewIndex, Rectangle draw, Rectangle update, int viewMode, byte fRed, byte fGreen, byte fBlue, bool fIgnoreDocClipping)
        {
            ImVct.IMGEAR_VCT_DRAW_RECT drawRect;
            // This struct carries width and height, not the inclusive right and bottom used by
            // SetViewRectangle, so draw and update are copied field for field.
            drawRect.left = (IntPtr)draw.Left;
            drawRect.top = (IntPtr)draw.Top;
            drawRect.width = (IntPtr)draw.Width;
            drawRect.height = (IntPtr)draw.Height;

            ImVct.IMGEAR_VCT_DRAW_RECT updateRect;
            updateRect.left = (IntPtr)update.Left;
            updateRect.top = (IntPtr)update.Top;
            updateRect.width = (IntPtr)update.Width;
            updateRect.height = (IntPtr)update.Height;

            // The native order puts the clipping flag (-1 or 0) before the three colour bytes,
            // unlike this method's parameter list.
            int ret = ImVct.IMGEAR_VCT_DrawVectorImage(m_ptr, hWnd, hMemDC, viewIndex, ref drawRect, ref updateRect, viewMode, fIgnoreDocClipping == true ? -1 : 0, fRed, fGreen, fBlue);
        }

        internal void DrawVectorImageDIB(byte[] hDIB, int hDIBSize, int viewIndex, Rectangle draw, Rectangle update, int viewMode, byte fRed, byte fGreen, byte fBlue, bool fIgnoreDocClipping)
        {
            ImVct.IMGEAR_VCT_DRAW_RECT drawRect;
            drawRect.left = (IntPtr)draw.Left;
            drawRect.top = (IntPtr)draw.Top;
            drawRect.width = (IntPtr)draw.Width;
            drawRect.height = (IntPtr)draw.Height;

            ImVct.IMGEAR_VCT_DRAW_RECT updateRect;
            updateRect.left = (IntPtr)update.Left;
            updateRect.top = (IntPtr)update.Top;
            updateRect.width = (IntPtr)update.Width;
            updateRect.height = (IntPtr)update.Height;

            // This is the same call shape as DrawVectorImage, but it draws into the caller's byte
            // array of hDIBSize bytes instead of a window and memory DC.
            int ret = ImVct.IMGEAR_VCT_DrawVectorImageDIB(m_ptr, hDIB, hDIBSize, viewIndex, ref drawRect, ref updateRect, viewMode, fIgnoreDocClipping == true ? -1 : 0, fRed, fGreen, fBlue);
        }

        // The handle under the names the pages and the 3D visualization give it.
        internal IntPtr A { get { return m_ptr; } set { m_ptr = value; } }
        internal IntPtr m_handle { get { return m_ptr; } }

        /// <summary>Crops the document's drawing of a width by height page to the clip rectangle (adjusted to what it keeps).</summary>
        internal void B(int width, int height, ref Rectangle clip)
        {
            // The clip rectangle goes to the native side in inclusive form, as in
            // SetViewRectangle.
            ImVct.IMGEAR_VCT_RECT rect32 = new ImVct.IMGEAR_VCT_RECT();
            rect32.left = (IntPtr)clip.Left;
            rect32.top = (IntPtr)clip.Top;
            rect32.right = (IntPtr)(clip.Left + clip.Width - 1);
            rect32.bottom = (IntPtr)(clip.Top + clip.Height - 1);
            int ret = ImVct.IMGEAR_VCT_CropVect(m_ptr, width, height, ref rect32);
            // Adding 1 turns the inclusive bounds back into a Rectangle: left 10, right 109 gives
            // Width 100, so an unchanged crop round-trips exactly.
            clip = Rectangle.FromLTRB((int)rect32.left, (int)rect32.top, (int)rect32.right + 1, (int)rect32.bottom + 1);
        }

        /// <summary>Scales the document's drawing from the old page size to the new one.</summary>
        internal void C(int oldWidth, int oldHeight, int newWidth, int newHeight)
        {
            int ret = ImVct.IMGEAR_VCT_ResizeVect(m_ptr, oldWidth, oldHeight, newWidth, newHeight);
        }

        /// <summary>Rotates the document's drawing by the angle (radians); with resize the page grows to hold it; gives back the scale factors.</summary>
        internal void D(double angle, bool resize, ref double cos, ref double sin)
        {
            int ret = ImVct.IMGEAR_VCT_RotateVect(m_ptr, angle, resize, ref cos, ref sin);
        }

        /// <summary>A copy of the vector document (for a cloned page).</summary>
        internal IntPtr E()
        {
            IntPtr copy = IntPtr.Zero;
            // The copy's handle is returned raw, without wrapping it in a new ImGearVectorData.
            int ret = ImVct.IMGEAR_VCT_CopyVect(m_ptr, ref copy);
            return copy;
        }

        /// <summary>The document's default palette (256 BGRA entries), or zero when it has none.</summary>
        internal IntPtr F()
        {
            return ImVct.IMGEAR_VCT_GetDefaultPalette(m_ptr);
        }

        /// <summary>Draws the document (parameters.F) into parameters.G at the size, colour space and depth given.</summary>
        internal void G(ref global::A.VectorDrawParameters parameters)
        {
            // m_ptr is not passed, so the document drawn is whichever handle the caller placed in
            // parameters.
            int ret = ImVct.IMGEAR_VCT_DrawToBuffer(ref parameters);
        }

        /// <summary>
        /// Gives a raster entity the pixels of a page: the entity takes the page's size and its pixels as
        /// opaque RGB colours, row by row (the CGM reader's cell arrays and tiles).
        /// </summary>
        internal static void J(IntPtr raster, ImGearPage page)
        {
            int width = page.DIB.Width;
            // There is one colour per pixel in row-major order, so pixel (i, j) lands at j * width
            // + i; for width 4, row 2, column 1 that is index 9.
            ImGearVectorColor[] pColor = new ImGearVectorColor[width * page.DIB.Height];
            // The map converts the page's own colour space to packed 8-bit RGB, three bytes per
            // pixel.
            ImColorMap cm = ImColorMap.AllocMapForBmpImage((ImGearRasterPage)page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
            byte[] arr = new byte[width * 3];
            ImGearArrayRef destArray = new ImGearArrayRef(arr, 0);
            int stride = 0;
            // Only interleaved pages need a stride, because their rows share one buffer and row j
            // starts at byte j * stride.
            if (page.DIB is global::A.InterleavedDIB)
                stride = (int)((global::A.InterleavedDIB)(page.DIB)).GetRowStride();

            int index = 0;
            if (cm != null)
            {
                for (int j = 0; j < page.DIB.Height; j++)
                {
                    ImGearArrayRef pSrc;
                    // Any page that is not interleaved is cast to BilevelRunLengthDIB and read
                    // through its per-row array.
                    if (page.DIB is global::A.InterleavedDIB)
                        pSrc = new ImGearArrayRef(((global::A.InterleavedDIB)(page.DIB)).ImageData, j * stride);
                    else
                        pSrc = new ImGearArrayRef(((global::A.BilevelRunLengthDIB)(page.DIB)).Rows[j], 0);
                    // Each source row is converted into the same width * 3 byte buffer, which is
                    // reused for every row.
                    cm.Convert(pSrc, destArray, width);

                    // k walks the buffer in RGB triplets: for width 2, bytes r0 g0 b0 r1 g1 b1
                    // fill two colours, each with alpha set to 255.
                    for (int i = 0, k = 0; i < width; ++i)
                    {
                        pColor[index].m_r = arr[k++];
                        pColor[index].m_g = arr[k++];
                        pColor[index].m_b = arr[k++];
                        pColor[index].m_a = 255;
                        index++;
                    }
                }
            }

            // The raster is sized and filled even when no colour map could be made; in that case
            // every colour keeps its default zero value.
            ImGearVectorMethod.ImGearVectorEntityRasterInit(raster, width, page.DIB.Height);
            ImGearVectorMethod.ImGearVectorEntityRasterSetData(raster, pColor);
        }

        internal static void UpdatePageWithSelection(IntPtr pVector, ImGearPage page)
        {
            ImGearVectorColor[] pColor = new ImGearVectorColor[page.DIB.Width * page.DIB.Height];
            // The native selection bitmap is requested at exactly the page's width and height, the
            // same size as pColor.
            int ret2 = ImVct.IMGEAR_VCT_GetSelectionBitmap(pVector, page.DIB.Width, page.DIB.Height);

            ImGearColorSpaceIDs colorModel = page.DIB.ColorSpace.Value;
            ImGearColorSpaceIDs colorSpace = 0;
            int count = 0;

            // A colour model with the MASK bit set is converted to RGBA at four bytes per pixel,
            // so the page's alpha is carried through; otherwise it is converted to RGB at three
            // bytes per pixel.
            if ((colorModel & ImGearColorSpaceIDs.MASK) != 0)
            {
                colorSpace = ImGearColorSpaceIDs.RGBA;
                count = 4;

                ImGearVectorColorEx color = new ImGearVectorColorEx();
                color.m_color.m_a = 0;
                // The mask colour starts with alpha 0 before the native call fills it.
                int ret = ImVct.IMGEAR_VCT_GetImageMask(pVector, ref color);
            }
            else
            {
                colorSpace = ImGearColorSpaceIDs.RGB;
                count = 3;
            }

            ImGearColorSpace conversionColorSpace = new ImGearColorSpace(colorSpace);

            // The map's target is the RGB or RGBA space chosen above, which fixes the byte count
            // per pixel in arr.
            ImColorMap cm = ImColorMap.AllocMapForBmpImage((ImGearRasterPage)page, conversionColorSpace);

            int len = page.DIB.Width;
            byte[] arr = new byte[len * count];
            ImGearArrayRef destArray = new ImGearArrayRef(arr, 0);

            // Stride stays 0 for pages that are not interleaved; those are read line by line through
            // Rows, so the stride is only needed for the single contiguous pixel buffer.
            int stride = 0;
            if (page.DIB is global::A.InterleavedDIB)
                stride = (int)((global::A.InterleavedDIB)(page.DIB)).GetRowStride();

            int index = 0;
            if (cm != null)
            {

                int i, j = 0;
                for (j = 0; j < page.DIB.Height; j++)
                {
                    // k restarts at zero for each row because arr holds only one converted row at
                    // a time.
                    int k = 0;
                    ImGearArrayRef pSrc;
                    if (page.DIB is global::A.InterleavedDIB)                    
                        pSrc = new ImGearArrayRef(((global::A.InterleavedDIB)(page.DIB)).ImageData, j * stride);                    
                    else                    
                        pSrc = new ImGearArrayRef(((global::A.BilevelRunLengthDIB)(page.DIB)).Rows[j], 0);
                    
                    // len pixels are converted per row, giving len * count bytes in arr.
                    cm.Convert(pSrc, destArray, (len));

                    for (i = 0; i < len; ++i)
                    {
                        pColor[index].m_r = arr[k++];
                        pColor[index].m_g = arr[k++];
                        pColor[index].m_b = arr[k++];
                        // With three bytes per pixel the alpha is fixed at 255; with four, the
                        // fourth byte of each group is the converted alpha.
                        pColor[index].m_a = (count == 3) ? (byte)(255) : arr[k++];
                        index++;
                    }
                }

            }

            // The filled array goes back as the selection bitmap; if no colour map was made, every
            // entry still holds its default zero value.
            int ret3 = ImVct.IMGEAR_VCT_SetSelectionBitmap(pVector, pColor);
        }
    }
}
