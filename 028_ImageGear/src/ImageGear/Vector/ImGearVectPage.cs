/*
 * Represents a page whose content is native vector data, paired with a DIB whose size, color space
 * and channel depths describe the page. Geometry changes (crop, resize, canvas resize and
 * rotation) first let the vector data adjust, then build a new DIB of the resulting size, pass the
 * old and new DIBs to ImGearDIB.N, and store the new one in VC. Rasterizing has the vector data
 * draw into an unmanaged buffer sized for a new raster page and copies the pixels in. The internal
 * overrides only forward to these Core methods, and VectorData.A holds the handle that the DWF
 * loader sets and the saver reads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Security;
using System.Security.Permissions;

using System.Runtime;
using System.Runtime.InteropServices;

using A;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

namespace ImageGear.Vector {
public sealed class ImGearVectPage :
ImGearVectorPage, System.ICloneable {
    /// <summary>
    /// Set to null when creating it fails and by the finalizer, which is why the Core methods test
    /// it before use.
    /// </summary>
    internal ImGearVectorData m_vectorData;

    #region Constructors and Destructors
    /// <summary>
    /// Constructs a new instance of the ImGearVectPage class with specified 
    /// page properties.
    /// </summary>
    /// <remarks>
    /// <p><b>Thread safety</b>: Any public static members of this type are thread safe.
    /// Any instance members are not guaranteed to be thread safe.</p>
    /// </remarks> 
    /// 
    /// <param name="width">
    /// Page width in pixels.
    /// </param> 
    /// 
    /// <param name="height">
    /// Page height in pixels.
    /// </param> 
    /// 
    /// <param name="colorSpace">
    /// Color space of vector page image.
    /// </param>
    /// <param name="channelDepths"> 
    /// Bit depth for each channel. 
    /// </param>
    public ImGearVectPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths) {
        // Also set by the field initializer; the internal constructor relies on the initializer
        // alone.
        syncRoot = new object();
        VC = ImGearDIB.M(width, height, colorSpace, channelDepths, false);

        try {
            // A failure while creating the vector data is rethrown as FRW_ERR_LIB_LAYER, carrying
            // the original message.
            m_vectorData = new ImGearVectorData();
        } catch (System.Exception ex) {
            m_vectorData = null;
            ImGearException.ThrowError(ImGearErrorCodes.FRW_ERR_LIB_LAYER, ex.Message);
        }        
    }
    
     readonly object syncRoot = new object();
    
    /// <summary>
    /// Used by CloneCore. The source DIB is cloned rather than shared, and the caller fills in the
    /// vector handle.
    /// </summary>
    internal ImGearVectPage(ImGearDIB dib) {
        VC = dib.Clone();
        
        try {
            m_vectorData = new ImGearVectorData();
        } catch (System.Exception ex) {
            m_vectorData = null;
            ImGearException.ThrowError(ImGearErrorCodes.FRW_ERR_LIB_LAYER, ex.Message);
        }        
    }


    /// <summary>
    /// Replaces the DIB with one of the new size but the same color space and depths; does nothing
    /// when there is no DIB.
    /// </summary>
    void CreateDIB(int width, int height) {
        if (DIB != null) {
            ImGearDIB tmpDIB = ImGearDIB.M(
                width, height,
                DIB.ColorSpace, DIB.ChannelDepths,
                false);

            ImGearDIB.N(tmpDIB, DIB);
            VC = tmpDIB;
        }
    }

    /// <summary>
    /// Synchronizes the size of current view with size of page DIB.
    /// </summary>
    public void SyncPageSizeWithActiveView() {
        // Keeps the DIB width and sets the height from the active view's extent ratio, rounded and
        // at least 1. For example, width 800 with extents of 1000 by 750 gives a ratio of 1.333
        // and a height of 600. The DIB is rebuilt only when the size differs, and nothing happens
        // when there is no view.
        ImGearVectorView view = m_vectorData.GetView(
            m_vectorData.ActiveViewIndex); 

        if (view != null) {
            ImGearVectorMinMax m = view.GetMinMax();

            int viewWidth = DIB.Width;
            double aspectRatio = ((double)(m.m_xmax - m.m_xmin)) / ((double)(m.m_ymax - m.m_ymin));
            int viewHeight = (int)(((double)viewWidth) / aspectRatio + 0.5);
            if (viewHeight <= 0)
                viewHeight = 1;

            if (DIB.Height != viewHeight || DIB.Width != viewWidth)
                CreateDIB(viewWidth, viewHeight);
        }
    }

    /// <summary>
    /// Gets count of views of this vector page.
    /// </summary>
    public int ViewCount {
        get {
            return m_vectorData.ViewCount;
        }
    }

    /// <summary>
    /// Gets or sets active view of this vector page. 
    /// <see cref="ImGearVectorView"/> active property will be changed with this property.
    /// </summary>
    public int ActiveViewIndex {
        get {
            return m_vectorData.ActiveViewIndex;
        }

        set {
            m_vectorData.ActiveViewIndex = value;
            // Changing the index resizes the DIB to the proportions of the newly active view.
            SyncPageSizeWithActiveView();
        }
    }

    /// <summary>
    /// Returns view by specified index. If index is wrong function returns <b>null</b>.
    /// </summary> 
    /// 
    /// <param name="index"> 
    /// Index of view in array.
    /// </param> 
    /// 
    /// <returns> 
    /// Return vector view by specified index. Returns <b>null</b> if index is invalid.
    /// </returns> 
    public ImGearVectorView GetView(int index) {
        return m_vectorData.GetView(index);
    }

    /// <summary>
    /// Releases the reference to the vector data.
    /// </summary>
    ~ImGearVectPage() {
        // Only drops the reference; nothing native is released here.
        m_vectorData = null;
    }
    #endregion
    #region helper functions

    #region virtual functions

    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override void SetBounds(Palettes.IRectangleSource Param) {
        CropCore(new CropParameters(Param.Bounds().Left, Param.Bounds().Top, Param.Bounds().Width, Param.Bounds().Height)); 
    }/* BC */
    /// <summary>
    /// Param must be an IPageDrawParameters, or the cast throws InvalidCastException.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override void ApplyOptions(Palettes.IRectangleProperties Param) {
        LoadSceneCore((IPageDrawParameters)Param);
    }/* CC */

    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public override ImGearRasterPage Rasterize() {
        return RasterizeCore(DIB.Width, DIB.Height);
    }/* Rasterize*/
    
    /// <summary>
    /// Resolutions are taken relative to 96 per inch. A 960 by 480 page at 300 by 300 scales by
    /// 3.125 to 3000 by 1500, and the result is tagged with 300 by 300 per inch.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public override ImGearRasterPage Rasterize(int bitDepth, 
        int resolutionX, int resolutionY) {
        const float standardVectorImageResolution = 96.0F;
        double fResXRatio = (double)resolutionX / standardVectorImageResolution;
        double fResYRatio = (double)resolutionY / standardVectorImageResolution;

        ImGearRasterPage page = RasterizeCore(
            (int)(DIB.Width * fResXRatio + 0.5),
            (int)(DIB.Height * fResYRatio + 0.5));

        page.DIB.ImageResolution = new ImGearResolution(
            resolutionX, 1, 
            resolutionY, 1,
            ImGearResolutionUnits.RESOLUTION_UNIT_INCH);

        return page;
    }/* Rasterize */

    /// <summary>
    /// Unlike Rasterize, ResX and ResY are used directly as scale factors (2.0 doubles each side),
    /// and no resolution is set on the result.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override ImGearRasterPage RasterizeAt(int BitDepth, double ResX, double ResY) {
        return RasterizeCore((int)(DIB.Width * ResX + 0.5), (int)(DIB.Height * ResY + 0.5));
    }

    /// <summary>
    /// Forwards to RotateCore: Param.Resolution() becomes the rotation parameter, and HasValue()
    /// sets D, which decides whether the DIB is resized.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override void SetResolution(Palettes.IFloatProperties Param) {
        RotateCore(new RotationParameters(Param.Resolution()) { D = Param.HasValue() });
    }/* DC */

    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public override ImGearPage Clone() {
        return CloneCore();
    }/* Clone */

    /// <summary>
    /// ResizeCore skips requests for the current size.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override void SetSize(int Width, int Height) {
        ResizeCore(Width, Height);
    }/* GC */

    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    internal override void SetRegion(int Width, int Height,
        int OffX, int OffY) {
        ResizeCanvasCore(Width, Height, OffX, OffY);
    }/* HC */
    #endregion
    #region public members
    /// <summary>
    /// Returns the live object, so setting its A changes this page's vector handle, as the DWF
    /// loader does.
    /// </summary>
    public ImGearVectorData VectorData {
        get {
            return m_vectorData;
        }
    }    

    // The vector data under the name the formats give it.
    internal ImGearVectorData HB {
        get {
            return m_vectorData;
        }
    }
    #endregion

    #endregion

    #region Support for the Core(s)
    internal Boolean YB() {
        return false;
    }/* YB */

    /// <summary>
    /// True only while ImGearLicense.I is set.
    /// </summary>
    internal Boolean ZB() {
        if (ImGearLicense.I)
            return true;
       
        return false;
    }/* ZB */

    internal override int ClearDocument() {
            return 32;
    }/* KC */

    internal override Palettes.Permissions Capabilities() {
            return Palettes.Permissions.None; 
    }/* LC */

    #endregion

    #region ICloneable Members

    object System.ICloneable.Clone() {
        return Clone();
    }

    #endregion

    #region private functions

    #region virtual functions

    /// <summary>
    /// Both paths draw the first view using source and destination rectangles taken from Q and R. A
    /// non-null Z selects DrawVectorImageDIB with AB; otherwise DrawVectorImage gets a scene handle
    /// from P, along with U. With no vector data nothing is drawn.
    /// </summary>
    void LoadSceneCore(IPageDrawParameters Param) {
        if (m_vectorData != null) {
            System.Drawing.Rectangle srcClip = new System.Drawing.Rectangle(
                Param.Q.Left, Param.Q.Top,
                Param.Q.Width, Param.Q.Height);
                
            System.Drawing.Rectangle dstPoint = new System.Drawing.Rectangle(
                Param.R.Left, Param.R.Top,
                Param.R.Width, Param.R.Height);

            if (Param.Z != null) {
                m_vectorData.DrawVectorImageDIB(
                    Param.Z,
                    Param.AB,
                    1,                          // always first view     
                    srcClip,
                    dstPoint,
                    (int)Param.T,
                    Param.V, 
                    Param.W, 
                    Param.X,
                    Param.Y);                
            } else {
                // The handle from O() is handed back through P() after loading. If drawing throws, that
                // call is skipped.
                IntPtr pSceneFile = Param.P.O();
                m_vectorData.DrawVectorImage(
                    pSceneFile,
                    Param.U, 
                    1,                          // always first view     
                    srcClip,
                    dstPoint,
                    (int)Param.T,
                    Param.V, 
                    Param.W, 
                    Param.X,
                    Param.Y);
                Param.P.P(pSceneFile);
            }
        }

        return;
    }/* LoadSceneCore */

    /// <summary>
    /// Draws the vector data into a new raster page of the given size in the layout the drawer
    /// writes: 8-bit in the DIB's color space when that is indexed, 24-bit RGB otherwise.
    /// With no vector data, the blank page is returned as it is.
    /// </summary>
    ImGearRasterPage RasterizeCore(int Width, int Height) {
        // Indexed pages keep their color space at 8 bits per pixel; any other color space is drawn
        // as 8-8-8 RGB.
        bool indexedL = (DIB.ColorSpace.Value & ImGearColorSpaceIDs.ICGEAR_COLOR_SPACE_BASE_MASK)
            == ImGearColorSpaceIDs.ICGEAR_COLOR_SPACE_INDEXED;
        ImGearRasterPage resultPage = new ImGearRasterPage(
            Width, Height,
            indexedL ? DIB.ColorSpace : new ImGearColorSpace(ImGearColorSpaceIDs.RGB),
            indexedL ? new int[] { 8 } : new int[] { 8, 8, 8 }, true);

        if (m_vectorData != null) {
            int i = 0;
            // A and B receive the output size, C the source color space value, F the vector handle
            // and G the pixel buffer; D and E are set below from the palette decision.
            VectorDrawParameters DrawParamL = new VectorDrawParameters();
            DrawParamL.A = Width;
            DrawParamL.B = Height; 
            DrawParamL.C = (int)DIB.ColorSpace.Value;        
            
            if ((DIB.ColorSpace.Value & ImGearColorSpaceIDs.ICGEAR_COLOR_SPACE_BASE_MASK)
                == ImGearColorSpaceIDs.ICGEAR_COLOR_SPACE_INDEXED) {             
                // 1024 bytes hold 256 entries of 4 bytes each, in blue, green, red, reserved
                // order; entry 5, for example, fills bytes 20 to 23.
                DrawParamL.E = new byte[1024];

                IntPtr DefaultPaletteRefL = m_vectorData.F();

                // With no palette from the drawing, the page's own palette is used. Entries it
                // lacks up to 256 stay zero.
                if (DefaultPaletteRefL == System.IntPtr.Zero) {
                    resultPage.DIB.Palette = (ImGearRGBQuad[])(DIB.Palette.Clone());

                    for (i = 0; i < Math.Min(256, resultPage.DIB.Palette.Length); i++) {                    
                        DrawParamL.E[i * 4 + 0] = resultPage.DIB.Palette[i].Blue;
                        DrawParamL.E[i * 4 + 1] = resultPage.DIB.Palette[i].Green;
                        DrawParamL.E[i * 4 + 2] = resultPage.DIB.Palette[i].Red;
                        DrawParamL.E[i * 4 + 3] = resultPage.DIB.Palette[i].Reserved;
                    }
                } else {               
                    byte[] paletteL = new byte[1024];
                    
                    resultPage.DIB.Palette = new ImGearRGBQuad[256];
                    // Exactly 1024 bytes are read from the non-zero pointer, and each value goes
                    // both into the result palette and into the drawing parameters.
                    Marshal.Copy(DefaultPaletteRefL, paletteL, 0, 1024);
                    
                    for (i = 0; i < 256; i++) {
                        resultPage.DIB.Palette[i].Blue = DrawParamL.E[i * 4 + 0] = paletteL[i * 4 + 0];
                        resultPage.DIB.Palette[i].Green = DrawParamL.E[i * 4 + 1] = paletteL[i * 4 + 1];
                        resultPage.DIB.Palette[i].Red = DrawParamL.E[i * 4 + 2] = paletteL[i * 4 + 2];
                        resultPage.DIB.Palette[i].Reserved = DrawParamL.E[i * 4 + 3] = paletteL[i * 4 + 3];                       
                    }
                }
                DrawParamL.D = 8;
            } else {
                DrawParamL.D = 24;
            };

            // The unmanaged buffer is sized to the result page's pixel content, so the drawn image
            // can be copied back in one call.
            DrawParamL.G = Marshal.AllocHGlobal(((ImGearDIB)resultPage.DIB).
                GetImage().Content.Length);
            
            DrawParamL.F = m_vectorData.A;
            
            // result of m_vectorData.G should be synchronized
            lock (syncRoot) {
                // The lock is per page instance, so it serializes drawing on this page only; two
                // different pages can draw at the same time.
                m_vectorData.G(ref DrawParamL);
            }

            IntPtr pImage = DrawParamL.G;
            
            byte[] outputBytes = (byte[])((ImGearDIB)resultPage.DIB).GetImage().Content;
            int zero = 0;
            
            // Copies the drawn pixels into the page's content array, then frees the unmanaged
            // buffer.
            Marshal.Copy(pImage, outputBytes,
                zero, 
                ((ImGearDIB)resultPage.DIB).GetImage().Content.Length);

            Marshal.FreeHGlobal(DrawParamL.G);
        }
        return resultPage;
    }/* RasterizeCore */

    /// <summary>
    /// The clone gets a copy of the DIB through the internal constructor and takes its vector
    /// handle from E() on this page's data, rather than reusing A.
    /// </summary>
    ImGearPage CloneCore() {
        ImGearVectPage clonePage = new ImGearVectPage(DIB);

        if (m_vectorData != null) {
            if (clonePage.m_vectorData != null)
                clonePage.m_vectorData.A = m_vectorData.E();
        }
        
        return clonePage;
    }/* CloneCore */

    /// <summary>
    /// The angle in Param.C is negated and converted to radians, so 90 becomes -π/2. cosval and
    /// sinval start at 1, so without vector data a resize keeps the current size.
    /// </summary>
    void RotateCore(IRotationParameters Param) {
        double cosval = 1;
        double sinval = 1;
        
        if (m_vectorData != null) {
            m_vectorData.D(
                -Param.C * Math.PI / 180,
                Param.D,
                ref cosval,
                ref sinval);
        }

        // When D is set, the DIB becomes width times cosval by height times sinval, rounded;
        // factors 1.5 and 0.5 turn 400 by 200 into 600 by 100.
        if (Param.D == true) {
            ImGearDIB tmpDIB2 = ImGearDIB.M(
                (int)((DIB.Width * cosval) + 0.5),
                (int)((DIB.Height * sinval) + 0.5),
                DIB.ColorSpace,
                DIB.ChannelDepths,
                false);

            ImGearDIB.N(tmpDIB2, DIB);
            VC = tmpDIB2;
        }
    }/* RotateCore */

    /// <summary>
    /// The vector data may change ClipRect through the ref argument, and the new DIB takes the
    /// rectangle's size after that call; without vector data the rectangle is used as given.
    /// </summary>
    void CropCore(ICropParameters Param) {
        System.Drawing.Rectangle ClipRect = new System.Drawing.Rectangle(
            Param.B.Left,
            Param.B.Top,
            Param.B.Width,
            Param.B.Height);

        if (m_vectorData != null) {
            m_vectorData.B(DIB.Width, DIB.Height, ref ClipRect);
        }

        ImGearDIB tmpDIB = ImGearDIB.M(
            ClipRect.Width, ClipRect.Height,
            DIB.ColorSpace, 
            DIB.ChannelDepths,
            false);
            
        ImGearDIB.N(tmpDIB, DIB);                        
        VC = tmpDIB;
    }/* CropCore */

    /// <summary>
    /// Nothing happens when the size is unchanged. The vector data receives the old size from DIB
    /// before VC is replaced, so this order must stay.
    /// </summary>
    void ResizeCore(int X, int Y) {
        if (DIB.Width != X || DIB.Height != Y) {
            if (m_vectorData != null) 
                m_vectorData.C(DIB.Width, DIB.Height, X, Y);

            ImGearDIB tmpDIB = ImGearDIB.M(
                X, Y,
                DIB.ColorSpace, 
                DIB.ChannelDepths,
                false);
            
            ImGearDIB.N(tmpDIB, DIB);
            VC = tmpDIB;
        }
        return;
    }/* ResizeCore */

    /// <summary>
    /// Runs when the size changes or either offset is non-zero; LPD.WO receives the handle, the old
    /// and new sizes and the offsets before the DIB is replaced.
    /// </summary>
    void ResizeCanvasCore(int X, int Y, int OffX, int OffY) {
        if ((DIB.Width != X) || (DIB.Height != Y) || 
            (OffX != 0) || (OffY != 0)) {
            if (m_vectorData != null) { 
                LPD.WO(
                    m_vectorData.A,
                    DIB.Width, DIB.Height,
                    X, Y,
                    OffX, OffY, 
                    0);
            }

            ImGearDIB tmpDIB = ImGearDIB.M(
                X, Y,
                DIB.ColorSpace, 
                DIB.ChannelDepths,
                false);

            ImGearDIB.N(tmpDIB, DIB);
            VC = tmpDIB;
        }
        return;
    }/* ResizeCanvasCore */

    #endregion

    #endregion
}/* ImageGear.Vector.ImGearVectPage */
}/* ImageGear.Vector */
