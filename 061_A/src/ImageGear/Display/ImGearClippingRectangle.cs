using ImageGear.Core;
using System.Windows;

namespace ImageGear.Display
{
    /// <summary>
    /// A display engine that renders vector pages: onto a display or into a buffer (Render), or into a new
    /// raster page (Export).
    /// </summary>
    internal interface IImGearDisplayEngine
    {
        void Render(ImGearVectorPage vectorPage, ImGearClippingRectangle clipRect);

        ImGearRasterPage Export(ImGearVectorPage vectorPage);

        ImGearRasterPage Export(ImGearVectorPage vectorPage, double width, double height, int bitDepth);

        ImGearRasterPage Export(ImGearVectorPage vectorPage, int bitDepth, double horRes, double vertRes);

        ImGearRasterPage Export(ImGearVectorPage vectorPage, ImGearDoublePoint location, ImGearSize imageSize, double width, double height, int bitDepth);
    }

    /// <summary>
    /// A native image a vector page is drawn onto: a GDI+ graphics with its resolution in pixels per meter.
    /// </summary>
    internal class ImGearNativeImage
    {
        private readonly System.Drawing.Graphics mGraphics;

        public ImGearNativeImage(System.Drawing.Graphics graphics)
        {
            mGraphics = graphics;
        }

        /// <summary>Horizontal resolution in pixels per meter.</summary>
        public double HorizontalResolution
        {
            get { return mGraphics.DpiX * 39.37; }
        }

        /// <summary>Vertical resolution in pixels per meter.</summary>
        public double VerticalResolution
        {
            get { return mGraphics.DpiY * 39.37; }
        }

        public void DrawImage(System.Drawing.Image image, int x, int y)
        {
            mGraphics.DrawImage(image, x, y);
        }
    }

    /// <summary>
    /// The native image of a display: the element that hosts the display's content.
    /// </summary>
    internal class ImGearNativeDisplayImage : ImGearNativeImage
    {
        public ImGearNativeDisplayImage(System.Drawing.Graphics graphics, FrameworkElement renderContent)
            : base(graphics)
        {
            RenderContent = renderContent;
        }

        public FrameworkElement RenderContent { get; set; }
    }

    /// <summary>
    /// Where a display engine renders a vector page: onto a native image (DisplayNativeImage) or, without one, into a
    /// bottom-up buffer (BaseBuffer from Offset, BitDepth bits a pixel). ClippingRectangle is the region promised to
    /// the caller, ExportRegion the region that may be drawn into (at first the clipping rectangle). A transparent
    /// target blends translucent pixels against the transparency key.
    /// </summary>
    internal class ImGearClippingRectangle
    {
        public ImGearClippingRectangle(ImGearNativeImage displayNativeImage, ImGearRectangle clippingRectangle, ImGearOrientationModes orientationMode)
        {
            DisplayNativeImage = displayNativeImage;
            ClippingRectangle = clippingRectangle;
            ExportRegion = new ImGearRectangle(clippingRectangle);
            OrientationMode = orientationMode;
        }

        public ImGearNativeImage DisplayNativeImage { get; set; }

        public ImGearRectangle ClippingRectangle;

        public ImGearRectangle ExportRegion;

        public ImGearOrientationModes OrientationMode { get; set; }

        public byte[] BaseBuffer { get; set; }

        public int Offset { get; set; }

        public int BitDepth { get; set; }

        public bool IsTransparent { get; set; }

        public uint TransparencyRed { get; set; }

        public uint TransparencyGreen { get; set; }

        public uint TransparencyBlue { get; set; }
    }

    /// <summary>
    /// The clipping rectangle of a display: its scale settings decide whether a vector page is shown as its WPF
    /// element (WpfContent) or rasterized.
    /// </summary>
    internal class ImGearDisplayClippingRectangle : ImGearClippingRectangle
    {
        public ImGearDisplayClippingRectangle(ImGearNativeImage displayNativeImage, ImGearRectangle clippingRectangle, ImGearOrientationModes orientationMode)
            : base(displayNativeImage, clippingRectangle, orientationMode)
        {
        }

        public ImGearDisplayScaleSettings ScaleSettings { get; set; }

        public UIElement WpfContent { get; set; }
    }
}
