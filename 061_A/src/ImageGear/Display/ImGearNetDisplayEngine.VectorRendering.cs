/*
 * Turns a vector page whose content is a WPF UIElement into pixels: it hands the element to a WPF
 * display, draws it onto a native display image, or rasterizes it into a byte buffer or a new
 * ImGearRasterPage. The public Render and Export methods all lead to the private Rasterize.
 * Rasterize paints the element through a VisualBrush-filled rectangle that carries the orientation
 * transform built by AngleFromShapeTransform and CreateTransform. It returns a BitmapRasterizer
 * holding a 96-DPI premultiplied BGRA bitmap, which the private Render or CopyToPage then copies
 * row by row into the target, swapping byte order or blending with a transparency key. Work that
 * touches the element runs on the element's dispatcher thread, and the finished bitmap is frozen
 * so it can be read afterwards from the caller's thread.
 */
using ImageGear.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ImageGear.Display
{
    /// <summary>
    /// Renders a vector page built from WPF elements into a display or into a <see cref="ImGearRasterPage"/>.
    /// </summary>
    internal class ImGearNetDisplayEngine : IImGearDisplayEngine
    {
        /// <summary>
        /// WPF lays out in device-independent units of 1/96 inch, so dividing a DPI value by this
        /// gives the scale factor against the page's pixel size, e.g. 192 / 96 = 2.
        /// </summary>
        private readonly double cWPF96Resolution = 96.0;

        /// <summary>
        /// Constructs a ImGearNetDisplayEngine object.
        /// </summary>
        public ImGearNetDisplayEngine()
            : base()
        {

        }

        /// <summary>
        /// Picks one of three targets from the clipping rectangle: a WPF display that hosts the
        /// element itself, a native display image drawn onto as a bitmap, or the clip's byte
        /// buffer. A null page or clip does nothing.
        /// </summary>
        public void Render(ImGearVectorPage vectorPage, ImGearClippingRectangle clipRect)
        {
            if (vectorPage == null || clipRect == null)
            {
                return;
            }

            // Determine if vectorPage should be drawn onto the display or into the buffer
            bool useWpfContext = true;
            // A null display image or an ImGearNativeDisplayImage leads to either the WPF hand-off
            // or the buffer; any other display image keeps useWpfContext true and is drawn onto as
            // a bitmap.
            if (clipRect.DisplayNativeImage == null || clipRect.DisplayNativeImage is ImGearNativeDisplayImage)
            {
                // if the vectorPage is our display,
                // we need to pay attention to the ScaleSettings
                // to see if we are testing against the WPF scaling or NATIVE scaling.
                ImGearDisplayClippingRectangle clippingRectangleView =
                    clipRect as ImGearDisplayClippingRectangle;
                if (clippingRectangleView != null)
                {
                    // With WPF scale settings nothing is rasterized: the element becomes the
                    // clip's WpfContent and the method returns before Render is reached.
                    if (clippingRectangleView.ScaleSettings is ImGearWpfDisplayScaleSettings)
                    {
                        clippingRectangleView.WpfContent = vectorPage.RenderContent as UIElement;
                        if (clipRect.DisplayNativeImage != null)
                        {
                            // release the content if it is hosted by another element
                            FrameworkElement image =
                                (clipRect.DisplayNativeImage as ImGearNativeDisplayImage).RenderContent;
                            FrameworkElement vectorPageContent = clippingRectangleView.WpfContent as FrameworkElement;
                            if (image != null && vectorPageContent != null)
                            {
                                // An element that already has a parent other than the display
                                // image's content cannot be added to a second parent in WPF, so
                                // both the page's RenderContent and the clip's WpfContent are set
                                // to null instead.
                                if (vectorPageContent.Parent != null)
                                {
                                    if (vectorPageContent.Parent != image)
                                    {
                                        vectorPage.RenderContent = null;
                                        clippingRectangleView.WpfContent = vectorPage.RenderContent as UIElement;
                                    }
                                }
                            }
                        }
                        return; // done with display in the WPF context
                    }
                }

                // else
                useWpfContext = false; // render into the buffer
            }

            // Reached with show false for a display clip without WPF scale settings or any other
            // clip type, and with show true for a foreign display image.
            Render(vectorPage, clipRect, useWpfContext);
        }

        /// <summary>
        /// Exports the whole page at the size ImGearPresentationPageDisplay chooses. A null page,
        /// or content that is not a UIElement, returns null.
        /// </summary>
        public ImGearRasterPage Export(ImGearVectorPage vectorPage)
        {
            ImGearRasterPage result;

            if (vectorPage == null)
            {
                return null;
            }

            UIElement ue = vectorPage.RenderContent as UIElement;
            if (ue == null)
            {
                return null;
            }

            // The export touches the WPF element, so it is wrapped in a delegate that can be run
            // on the element's own dispatcher thread.
            Func<ImGearRasterPage> d1 = () =>
                {
                    ImGearPresentationPageDisplay exportEngine =
                        new ImGearPresentationPageDisplay(vectorPage);
                    return exportEngine.Export();
                };

            // if not in the same thread, call it via the thread's dispatcher and wait
            if (!ue.Dispatcher.CheckAccess())
            {
                // The as cast yields null if the returned object is not an ImGearRasterPage.
                result =
                    global::A.FVD.A(ue.Dispatcher, true, DispatcherPriority.Normal, d1) as ImGearRasterPage;
            }
            else
            {
                result = d1();
            }

            return result;
        }

        /// <summary>
        /// Treats width and height as horizontal and vertical DPI. With a 100 x 50 DIB and width =
        /// height = 192 the scale is 2 and the exported image is 200 x 100, placed at the origin;
        /// the int casts truncate fractional pixel sizes.
        /// </summary>
        public ImGearRasterPage Export(ImGearVectorPage vectorPage, double width, double height, int bitDepth)
        {
            if (vectorPage == null)
            {
                return null;
            }

            double realWidth = width / cWPF96Resolution;
            double realHeight = height / cWPF96Resolution;
            ImGearSize imageSize = new ImGearSize() { cX = (int)(vectorPage.DIB.Width * realWidth), cY = (int)(vectorPage.DIB.Height * realHeight) };

            return Export(vectorPage, new ImGearDoublePoint(0, 0), imageSize, width, height, bitDepth);
        }

        /// <summary>
        /// Here horRes and vertRes are scale factors, not DPI: a 100 x 50 DIB with horRes = vertRes
        /// = 1.5 becomes 150 x 75, and the resolution passed on is 1.5 * 96 = 144 DPI.
        /// </summary>
        public ImGearRasterPage Export(ImGearVectorPage vectorPage, int bitDepth, double horRes, double vertRes)
        {
            if (vectorPage == null)
            {
                return null;
            }

            ImGearSize imageSize = new ImGearSize() { cX = (int)(vectorPage.DIB.Width * horRes), cY = (int)(vectorPage.DIB.Height * vertRes) };

            return Export(vectorPage, new ImGearDoublePoint(0, 0), imageSize, horRes * cWPF96Resolution,
                vertRes * cWPF96Resolution, bitDepth);
        }

        /// <summary>
        /// Creates an empty page of imageSize, rasterizes the part of the scaled page that falls
        /// inside the window starting at location, and copies it into the page's top-left corner.
        /// Non-positive sizes or resolutions raise INVALID_PARAMETER.
        /// </summary>
        public ImGearRasterPage Export(ImGearVectorPage vectorPage, ImGearDoublePoint location, ImGearSize imageSize, double width, double height, int bitDepth)
        {
            if (vectorPage == null)
            {
                return null;
            }

            if (imageSize.cX <= 0 || imageSize.cY <= 0)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, "imageSize");
            if (width <= 0.0 || height <= 0.0)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, "resolution");

            ImGearRasterPage page = null;
            // Only 32 gives an RGBA page; every other value yields 24-bit RGB, and bitDepth is
            // rewritten to 24 so the clip agrees with the page.
            switch (bitDepth)
            {
                case 32:
                    page =
                        new ImGearRasterPage(imageSize.cX, imageSize.cY,
                                             new ImGearColorSpace(ImGearColorSpaceIDs.RGBA), new int[] { 8, 8, 8, 8 },
                                             true);
                    break;
                default:
                    page = new ImGearRasterPage(imageSize.cX, imageSize.cY, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, true);
                    bitDepth = 24;
                    break;
            }

            double realWidth = width / cWPF96Resolution;
            double realHeight = height / cWPF96Resolution;

            // The full page scaled to the target DPI; it becomes the clip's ClippingRectangle, the
            // area the rendered page occupies.
            ImGearRectangle pageRect = new ImGearRectangle(0, 0, (int)(vectorPage.DIB.Width * realWidth),
                (int)(vectorPage.DIB.Height * realHeight));
            ImGearDisplayClippingRectangle clipRect = new ImGearDisplayClippingRectangle(null, pageRect, ImGearOrientationModes.TOP_LEFT)
            {
                ScaleSettings = new ImGearNativeDisplayScaleSettings(),
                BitDepth = bitDepth
            };

            // clipRect.ExportRegion is the general region that we can draw into
            // we must restrict to the intersection with clipRect.ClippingRectangle
            // (the region that we promised to the caller)

            clipRect.ExportRegion.Left = (int)location.X;
            clipRect.ExportRegion.Top = (int)location.Y;
            // Right and Bottom are set to the last pixel of the window: location (0,0) with
            // imageSize 200 x 100 gives Right 199 and Bottom 99.
            clipRect.ExportRegion.Right = (int)location.X + imageSize.cX - 1;
            clipRect.ExportRegion.Bottom = (int)location.Y + imageSize.cY - 1;

            // The rasterized bitmap is sized to this intersection, so a window lying partly
            // outside the scaled page yields a bitmap smaller than the page.
            ImGearRectangle clientRegion = new ImGearRectangle(clipRect.ExportRegion);
            clientRegion.Intersect(clipRect.ClippingRectangle);

            // if no intersection, just return the created and empty raster
            if (clientRegion.Width == 0 || clientRegion.Height == 0)
            {
                return page;
            }

            // BaseBuffer and Offset point at the page's pixel memory; the copy below still goes
            // through CopyToPage, which writes row by row via GetRaster.
            clipRect.BaseBuffer = (byte[])page.DIB.GetImage().Content;
            clipRect.Offset = page.DIB.GetImage().Offset;

            // fix resolution
            int x = GetAccuracy(width);
            int y = GetAccuracy(height);
            // The resolution is stored as numerator and denominator; GetAccuracy picks the
            // denominator that keeps the fraction, so 72.5 DPI becomes 725 / 10 and 96 DPI stays
            // 96 / 1.
            page.DIB.ImageResolution = new ImGearResolution((int)(width * x), x, (int)(height * y), y,
                                                            ImGearResolutionUnits.INCHES);

            // A null rasterizer means the content is not a UIElement; the page is then returned
            // blank.
            BitmapRasterizer rasterizer = Rasterize(vectorPage, clipRect);
            if (rasterizer != null)
            {
                CopyToPage(page, rasterizer);
            }

            return page;
        }

        /// <summary>
        /// Rasterizes the page, then either draws the bitmap onto the clip's display image when
        /// show is true or writes it into the clip's BaseBuffer as bottom-up rows when show is
        /// false.
        /// </summary>
        private static void Render(ImGearVectorPage vectorPage, ImGearClippingRectangle clipRect, bool show)
        {
            BitmapRasterizer rasterizer = Rasterize(vectorPage, clipRect);
            if (rasterizer == null)
            {
                return;
            }

            int width = rasterizer.Bitmap.PixelWidth;
            int height = rasterizer.Bitmap.PixelHeight;

            // have to distinguish if drawing onto the display or rasterizing down to the buffer
            if (show)
            {
                // convert pixels per meter to dots per inch
                int horizontalDpi = (int)((clipRect.DisplayNativeImage.HorizontalResolution - 0.5) / 39.37);
                int verticalDpi = (int)((clipRect.DisplayNativeImage.VerticalResolution - 0.5) / 39.37);
                // The WPF bitmap is premultiplied BGRA; with transparency the GDI+ bitmap keeps
                // the alpha byte, otherwise Format32bppRgb ignores the fourth byte.
                System.Drawing.Imaging.PixelFormat pixelFormat = clipRect.IsTransparent
                    ? System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    : System.Drawing.Imaging.PixelFormat.Format32bppRgb;

                // A 32-bit GDI+ bitmap has a stride of exactly width * 4 bytes, so this tightly
                // packed array matches it row for row and one Marshal.Copy fills the locked bits.
                byte[] pixels = new byte[width * 4 * height];
                rasterizer.Bitmap.CopyPixels(pixels, width * 4, 0);

                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, pixelFormat))
                {
                    System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
                        new System.Drawing.Rectangle(0, 0, width, height),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, pixelFormat);
                    Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
                    bitmap.UnlockBits(bitmapData);
                    bitmap.SetResolution(horizontalDpi, verticalDpi);

                    // The bitmap covers only the intersection of the export region and the
                    // clipping rectangle, so it is drawn at that intersection's top-left corner.
                    ImGearRectangle clientRegion = new ImGearRectangle(clipRect.ExportRegion);
                    clientRegion.Intersect(clipRect.ClippingRectangle);
                    clipRect.DisplayNativeImage.DrawImage(bitmap, clientRegion.Left, clientRegion.Top);
                }
            }
            else
            {
                byte[] destBuffer = clipRect.BaseBuffer;
                byte[] scanLine = new byte[width * 4];
                int outputBitDepth = clipRect.BitDepth;
                int offset = clipRect.Offset;
                // Since + binds tighter than &, this rounds the row's bit count up to a multiple
                // of 32: width 10 at 24 bits is 240 bits, rounded to 256, giving 32 bytes per row.
                int pitch = (width * outputBitDepth + 31 & ~31) >> 3;

                // the buffer is bottom-up, so start with the last scan line
                Int32Rect workRectangle = new Int32Rect(0, height - 1, width, 1);

                // Each pixel is written as three bytes B, G, R whatever BitDepth is, since
                // BitDepth only enters the pitch; the first buffer row receives the bitmap's
                // bottom row.
                if (clipRect.IsTransparent)
                {
                    uint keyBlue = clipRect.TransparencyBlue;
                    uint keyGreen = clipRect.TransparencyGreen;
                    uint keyRed = clipRect.TransparencyRed;

                    while (workRectangle.Y >= 0)
                    {
                        rasterizer.Bitmap.CopyPixels(workRectangle, scanLine, width * 4, 0);
                        for (int col = 0; col < width; col++)
                        {
                            uint opacity = scanLine[col * 4 + 3]; // Alpha channel
                            // A pixel that is not fully opaque is mixed with the key color by its
                            // alpha: opacity 128, blue 200 and key blue 0 give (200 * 128 + 0 *
                            // 127) / 255 = 100. The largest sum, 130050, fits easily in a uint.
                            if (opacity < 255)
                            {
                                // blend the pixel with the key color
                                uint blue = scanLine[col * 4];
                                uint green = scanLine[col * 4 + 1];
                                uint red = scanLine[col * 4 + 2];

                                blue = blue * opacity + keyBlue * (255 - opacity);
                                green = green * opacity + keyGreen * (255 - opacity);
                                red = red * opacity + keyRed * (255 - opacity);

                                destBuffer[offset + col * 3] = (byte)(blue / 255);
                                destBuffer[offset + col * 3 + 1] = (byte)(green / 255);
                                destBuffer[offset + col * 3 + 2] = (byte)(red / 255);
                            }
                            else
                            {
                                destBuffer[offset + col * 3] = scanLine[col * 4];
                                destBuffer[offset + col * 3 + 1] = scanLine[col * 4 + 1];
                                destBuffer[offset + col * 3 + 2] = scanLine[col * 4 + 2];
                            }
                        }
                        // Advance one padded row in the destination while moving up one row in the
                        // bitmap.
                        offset += pitch;
                        workRectangle.Y--;
                    }
                    return;
                }

                // Without transparency the alpha byte is simply dropped.
                while (workRectangle.Y >= 0)
                {
                    rasterizer.Bitmap.CopyPixels(workRectangle, scanLine, width * 4, 0);
                    for (int col = 0; col < width; col++)
                    {
                        destBuffer[offset + col * 3] = scanLine[col * 4];
                        destBuffer[offset + col * 3 + 1] = scanLine[col * 4 + 1];
                        destBuffer[offset + col * 3 + 2] = scanLine[col * 4 + 2];
                    }
                    offset += pitch;
                    workRectangle.Y--;
                }
            }
        }

        /// <summary>
        /// Returns null when the content is not a UIElement; otherwise a bitmap the size of the
        /// intersection of ExportRegion and ClippingRectangle, holding that part of the page.
        /// </summary>
        private static BitmapRasterizer Rasterize(ImGearVectorPage vectorPage, ImGearClippingRectangle clipRect)
        {
            UIElement content = vectorPage.RenderContent as UIElement;
            if (content == null)
            {
                return null;
            }

            Func<BitmapRasterizer> rasterize = () =>
                {
                    // For the four rotated orientations width and height are swapped, so the
                    // content is laid out upright and the transform's quarter turn brings it back
                    // to the clipping rectangle's shape.
                    Size desiredSize = new Size(clipRect.ClippingRectangle.Width, clipRect.ClippingRectangle.Height);
                    desiredSize = VisualSizeTransform(clipRect.OrientationMode, desiredSize);

                    // defines where to further more selectivelly render the vector page
                    Rect desiredRect = new Rect(new Point(0, 0), desiredSize);
                    // The element is painted through a VisualBrush on a throwaway rectangle, so it
                    // need not be re-parented into a new tree to be rendered.
                    System.Windows.Shapes.Rectangle tempRect = new System.Windows.Shapes.Rectangle();
                    tempRect.Stretch = Stretch.Fill;
                    tempRect.Fill = new VisualBrush(content);
                    tempRect.RenderTransform = AngleFromShapeTransform(clipRect.OrientationMode, desiredSize);
                    tempRect.Clip = new RectangleGeometry(desiredRect);
                    tempRect.Width = desiredSize.Width;
                    tempRect.Height = desiredSize.Height;

                    tempRect.Measure(desiredSize); // prepares the item that is non-visually sized/shaped to results in a valid size/shape
                    tempRect.Arrange(desiredRect); // positions the final valid location for the object
                    tempRect.UpdateLayout();       // final correct size and location

                    // When the export window starts right of or below the clipping rectangle, the
                    // drawing is shifted left or up by the difference: ClippingRectangle.Left 0
                    // and ExportRegion.Left 50 add a shift of -50, so the window's corner lands at
                    // bitmap pixel (0,0). The cast holds because AngleFromShapeTransform always
                    // returns a TransformGroup.
                    if (clipRect.ClippingRectangle.Left < clipRect.ExportRegion.Left)
                    {
                        // move by representative horizontal axis
                        (tempRect.RenderTransform as TransformGroup).Children.Add(
                            new TranslateTransform(clipRect.ClippingRectangle.Left - clipRect.ExportRegion.Left, 0));
                    }
                    if (clipRect.ClippingRectangle.Top < clipRect.ExportRegion.Top)
                    {
                        // move by representative vertical axis
                        (tempRect.RenderTransform as TransformGroup).Children.Add(
                            new TranslateTransform(0, clipRect.ClippingRectangle.Top - clipRect.ExportRegion.Top));
                    }

                    ImGearRectangle clientRegion = new ImGearRectangle(clipRect.ExportRegion);
                    clientRegion.Intersect(clipRect.ClippingRectangle);

                    // The render target is sized to the visible window only, so drawing beyond it
                    // is cut off.
                    BitmapRasterizer bitmap = new BitmapRasterizer(clientRegion.Width, clientRegion.Height);
                    bitmap.Draw(tempRect, null);
                    // Freezing lets the bitmap be read from a thread other than the one that
                    // rendered it, which matters when the delegate ran on the content's
                    // dispatcher.
                    bitmap.Bitmap.Freeze();
                    return bitmap;
                };

            // if not in the same thread, call it via the thread's dispatcher and wait
            if (!content.Dispatcher.CheckAccess())
            {
                // The as cast yields null if the returned object is not a BitmapRasterizer.
                return global::A.FVD.A(content.Dispatcher, true, DispatcherPriority.Normal, rasterize) as BitmapRasterizer;
            }

            return rasterize();
        }

        /// <summary>
        /// Copies the bitmap top-down into the page starting at row 0, column 0, turning WPF's B,
        /// G, R, A byte order into R, G, B, plus A for 32-bit pages. Only the bitmap's width and
        /// height are copied; page pixels beyond them keep their initial contents.
        /// </summary>
        private static void CopyToPage(ImGearRasterPage page, BitmapRasterizer rasterizer)
        {
            int colWidth = rasterizer.Bitmap.PixelWidth;
            int rasterHeight = rasterizer.Bitmap.PixelHeight;
            byte[] scanLine = new byte[colWidth * 4];
            Int32Rect workRectangle = new Int32Rect(0, 0, colWidth, 1);

            // A 32-bit page also takes the alpha byte; any other depth is written as three bytes
            // per pixel.
            if (page.DIB.BitDepth == 32)
            {
                for (int row = 0; row < rasterHeight; row++)
                {
                    ImGearArrayRef buffer = page.DIB.GetRaster(row);
                    byte[] rasterBuffer = (byte[])buffer.Content;
                    int offset = buffer.Offset;
                    rasterizer.Bitmap.CopyPixels(workRectangle, scanLine, colWidth * 4, 0);
                    for (int col = 0; col < colWidth; col++)
                    {
                        // swap scanLine R and B
                        rasterBuffer[offset + col * 4 + 2] = scanLine[col * 4];
                        rasterBuffer[offset + col * 4 + 1] = scanLine[col * 4 + 1];
                        rasterBuffer[offset + col * 4] = scanLine[col * 4 + 2];
                        rasterBuffer[offset + col * 4 + 3] = scanLine[col * 4 + 3];
                    }
                    workRectangle.Y++;
                }
                return;
            }

            for (int row = 0; row < rasterHeight; row++)
            {
                ImGearArrayRef buffer = page.DIB.GetRaster(row);
                byte[] rasterBuffer = (byte[])buffer.Content;
                int offset = buffer.Offset;
                rasterizer.Bitmap.CopyPixels(workRectangle, scanLine, colWidth * 4, 0);
                for (int col = 0; col < colWidth; col++)
                {
                    // swap scanLine R and B
                    rasterBuffer[offset + col * 3 + 2] = scanLine[col * 4];
                    rasterBuffer[offset + col * 3 + 1] = scanLine[col * 4 + 1];
                    rasterBuffer[offset + col * 3] = scanLine[col * 4 + 2];
                }
                workRectangle.Y++;
            }
        }

        /// <summary>
        /// Example: a 200 x 100 clipping rectangle with LEFT_BOTTOM is laid out as 100 x 200 before
        /// the 270 degree turn.
        /// </summary>
        private static Size VisualSizeTransform(ImGearOrientationModes orientationMode, Size size)
        {
            switch (orientationMode)
            {
                case ImGearOrientationModes.LEFT_TOP:
                case ImGearOrientationModes.RIGHT_TOP:
                case ImGearOrientationModes.RIGHT_BOTTOM:
                case ImGearOrientationModes.LEFT_BOTTOM:
                    return new Size(size.Height, size.Width);
                default:
                    return size;
            }
        }

        /// <summary>
        /// Maps each orientation to a horizontal flip, a vertical flip and a rotation; TOP_LEFT and
        /// any unlisted value give an empty group, which is the identity.
        /// </summary>
        private static TransformGroup AngleFromShapeTransform(ImGearOrientationModes orientationMode, Size size)
        {
            bool flipHorizontal = false;
            bool flipVertical = false;
            double angle = 0.0;
            switch (orientationMode)
            {
                case ImGearOrientationModes.LEFT_TOP:
                    flipHorizontal = true;
                    angle = 270.0;
                    break;
                case ImGearOrientationModes.RIGHT_TOP:
                    angle = 90.0;
                    break;
                case ImGearOrientationModes.TOP_RIGHT:
                    flipHorizontal = true;
                    break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    flipHorizontal = true;
                    flipVertical = true;
                    break;
                case ImGearOrientationModes.RIGHT_BOTTOM:
                    flipHorizontal = true;
                    angle = 90.0;
                    break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                    angle = 270.0;
                    break;
                case ImGearOrientationModes.BOTTOM_LEFT:
                    flipVertical = true;
                    break;
                case ImGearOrientationModes.TOP_LEFT:
                    break;
            }
            return CreateTransform(flipHorizontal, flipVertical, angle, size.Width, size.Height);
        }

        /// <summary>
        /// Children apply in order, flips first and then the rotation. Each flip or quarter turn is
        /// followed by a translation that moves the result back into positive coordinates: turning
        /// a width x height box 90 degrees about the origin puts x in [-height, 0], and the shift
        /// by height returns it to [0, height]. Only angles that reduce to exactly 90, 180 or 270
        /// add a rotation.
        /// </summary>
        private static TransformGroup CreateTransform(bool flipHorizontal, bool flipVertical, double angle, double width, double height)
        {
            double normalizedAngle = angle % 360.0;
            TransformGroup transform = new TransformGroup();
            if (flipHorizontal)
            {
                transform.Children.Add(new ScaleTransform(-1.0, 1.0));
                transform.Children.Add(new TranslateTransform(width, 0.0));
            }
            if (flipVertical)
            {
                transform.Children.Add(new ScaleTransform(1.0, -1.0));
                transform.Children.Add(new TranslateTransform(0.0, height));
            }
            if (normalizedAngle == 90.0)
            {
                transform.Children.Add(new RotateTransform(90.0));
                transform.Children.Add(new TranslateTransform(height, 0.0));
            }
            if (normalizedAngle == 180.0)
            {
                // A half turn about the centre keeps the box in place, so no translation follows.
                transform.Children.Add(new RotateTransform(180.0, width / 2.0, height / 2.0));
            }
            if (normalizedAngle == 270.0)
            {
                // A 270 degree turn about the origin puts y in [-width, 0]; shifting by width
                // brings it back.
                transform.Children.Add(new RotateTransform(270.0));
                transform.Children.Add(new TranslateTransform(0.0, width));
            }
            return transform;
        }

        /// <summary>
        /// Returns the smallest power of ten that makes value nearly whole, with a fraction below
        /// 0.0001: 96 gives 1, 72.5 gives 10, 96.25 gives 100. The loop also stops when the next
        /// step would pass int.MaxValue and returns the multiplier reached so far; only running all
        /// 20 steps raises INVALID_RESOLUTION.
        /// </summary>
        private static int GetAccuracy(double value)
        {
            double multiplier = 1.0;
            int maxDigits = 20;
            double epsilon = 0.0001;
            int digits = 0;
            for (; digits < maxDigits; multiplier *= 10.0, digits++)
            {
                if (value * multiplier - Math.Floor(value * multiplier) < epsilon)
                {
                    break;
                }
                // Stop before the scaled value or the multiplier would leave the int range.
                if (Math.Max(value, 1.0) * multiplier * 10.0 > int.MaxValue)
                {
                    break;
                }
            }
            if (digits >= maxDigits)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_RESOLUTION, "resolution accuracy", (int)value);
            }
            return (int)multiplier;
        }
    }

    /// <summary>
    /// Wraps a 96-DPI Pbgra32 RenderTargetBitmap onto which WPF elements, bitmap-file bytes and raw
    /// BGRA pixels are drawn; each Draw composites on top of what the target already holds.
    /// </summary>
    internal class BitmapRasterizer
    {
        private const double cDefaultResolution = 96.0;

        private WriteableBitmap mSourceBitmap;
        private RenderTargetBitmap mTargetBitmap;

        public BitmapRasterizer(int width, int height)
        {
            mTargetBitmap = new RenderTargetBitmap(
                width, height, cDefaultResolution, cDefaultResolution, PixelFormats.Pbgra32);
        }

        /// <summary>
        /// A RenderTargetBitmap source is kept as the target itself, so later draws change the
        /// caller's bitmap; any other source is rendered onto a new target through an Image
        /// element.
        /// </summary>
        public BitmapRasterizer(BitmapSource source)
        {
            if (source is RenderTargetBitmap)
            {
                mTargetBitmap = source as RenderTargetBitmap;
                return;
            }

            mTargetBitmap = new RenderTargetBitmap(
                source.PixelWidth, source.PixelHeight, cDefaultResolution,
                cDefaultResolution, PixelFormats.Pbgra32);

            Image fromImage = new Image();
            fromImage.Source = source;
            Draw(fromImage, null);
        }

        public BitmapSource Bitmap
        {
            get
            {
                return mTargetBitmap;
            }
        }

        /// <summary>
        /// Copies the target into a new 24-bit RGB page, top row first, swapping B and R and
        /// dropping alpha.
        /// </summary>
        public ImGearRasterPage Extract()
        {
            int rows, cols;
            int colWidth = mTargetBitmap.PixelWidth;
            int rasterHeight = mTargetBitmap.PixelHeight;
            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
            ImGearRasterPage result =
                new ImGearRasterPage(colWidth, rasterHeight, colorSpace, new int[] { 8, 8, 8 } , true);
            byte[] scanLine = new byte[colWidth * 4];
            System.Windows.Int32Rect workRectangle = new System.Windows.Int32Rect(0, 0, colWidth, 1);
            for (rows = 0; rows < rasterHeight; rows++)
            {
                ImGearArrayRef buffer = result.DIB.GetRaster(rows);
                byte[] rasterBuffer = (byte[])buffer.Content;
                var offset = buffer.Offset;
                mTargetBitmap.CopyPixels(workRectangle, scanLine, colWidth * 4, 0);
                for (cols = 0; cols < colWidth; cols++)
                {
                    // swap scanLine R and B
                    rasterBuffer[offset + cols * 3 + 2] = scanLine[cols * 4];
                    rasterBuffer[offset + cols * 3 + 1] = scanLine[cols * 4 + 1];
                    rasterBuffer[offset + cols * 3] = scanLine[cols * 4 + 2];
                }
                ++workRectangle.Y;
            }
            return result;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Reads dib as a BMP file: width at bytes 18-21, height at 22-25 and bit depth at 28-29,
        /// all little-endian. Pixels start after the 54 header bytes for 24-bit images, or after a
        /// further 256-entry, 4-byte palette (54 + 1024 = 1078) for 8-bit ones.
        /// </summary>
        public void Draw(byte[] dib, int start, ImGearTransparency key)
        {
            if (mTargetBitmap == null)
                return;

            // read the bitmap header
            int depth = dib[28] + (dib[29] << 8);
            int width = dib[18] + (dib[19] << 8) + (dib[20] << 16) + (dib[21] << 24);
            int height = dib[22] + (dib[23] << 8) + (dib[24] << 16) + (dib[25] << 24);
            int pitch = (width * depth + 31 & ~31) >> 3; // padding added to nearest 4 byte
            int palOffset = depth == 24 ? 0 : 54;
            int dataOffset = depth == 24 ? 54 : 1078;

            // The source bitmap is created on the first call only; later calls write into it with
            // the first call's size, format and palette, so every DIB passed to one rasterizer has
            // to match them.
            if (mSourceBitmap == null)
            {
                BitmapPalette palette;
                PixelFormat format;
                if (depth == 8)
                {
                    List<Color> colorTable = new List<Color>();
                    for (int i = 0; i < 256; i++)
                    {
                        colorTable.Add(Color.FromRgb(dib[palOffset + i * 4 + 2], dib[palOffset + i * 4 + 1], dib[palOffset + i * 4]));
                    }
                    palette = new BitmapPalette(colorTable);
                    format = PixelFormats.Indexed8;
                }
                else
                {
                    palette = null;
                    format = PixelFormats.Bgr24;
                }
                mSourceBitmap = new WriteableBitmap(width, height, cDefaultResolution, cDefaultResolution, format, palette);
            }

            // Stored rows are bottom-up, so the first stored row goes to the bitmap's last row and
            // each later one moves up a row.
            Int32Rect rect = new Int32Rect(0, height - 1, width, 1);

            for (int i = 0; i < height; i++)
            {
                mSourceBitmap.WritePixels(rect, dib, pitch, dataOffset);
                --rect.Y;
                dataOffset += pitch; // next line
            }

            Image fromImage = new Image();
            // start moves the image down by that many pixels in the target.
            fromImage.RenderTransform = new TranslateTransform(0, start); // act as offset
            fromImage.Source = mSourceBitmap;
            fromImage.Arrange(new Rect(0, 0, width, height));

            mTargetBitmap.Render(fromImage);
        }

        /// <summary>
        /// Adds the optional transform after the element's own RenderTransform for this one render
        /// and restores the original afterwards. An element without a valid arrangement is arranged
        /// at the Canvas's Width and Height, or else at the full target size.
        /// </summary>
        public void Draw(UIElement image, Transform transform)
        {
            if (mTargetBitmap == null)
                return;

            Transform savedTransform = image.RenderTransform;
            if (transform != null)
            {
                TransformGroup newTransform = new TransformGroup();
                newTransform.Children.Add(savedTransform);
                newTransform.Children.Add(transform);

                image.RenderTransform = newTransform;
            }
            
            if (!image.IsArrangeValid)
            {
                if (image is Canvas)
                {
                    Canvas canvas = image as Canvas;
                    image.Arrange(new Rect(0, 0, canvas.Width, canvas.Height));
                }
                else
                    image.Arrange(new Rect(0, 0, mTargetBitmap.PixelWidth, mTargetBitmap.PixelHeight));
            }
            
            mTargetBitmap.Render(image);
            image.RenderTransform = savedTransform;
        }

        /// <summary>
        /// Treats pixels as tightly packed 32-bit BGRA rows, a stride of width * 4 such as 40 bytes
        /// for width 10, and renders them start pixels down from the target's top.
        /// </summary>
        public void Draw(byte[] pixels, int width, int height, 
            ImGearColorSpace colorSpace, int start)
        {
            int imageColDepth = 32;
            int imgCols = width;
            int imgRows = height;

            int pitch = (imgCols * imageColDepth + 31 & ~31) >> 3;

            WriteableBitmap className = new WriteableBitmap(imgCols, imgRows, cDefaultResolution,
                cDefaultResolution, PixelFormats.Bgra32, null);
            System.Windows.Int32Rect rText = new System.Windows.Int32Rect(0, 0, imgCols, imgRows);
            className.WritePixels(rText, pixels, pitch, 0); // arranges them into a big rectangle

            Image noncopyable = new Image();
            noncopyable.RenderTransform = new TranslateTransform(0, start);
            noncopyable.Source = className;
            noncopyable.Arrange(new Rect(0, 0, imgCols, imgRows));

            mTargetBitmap.Render(noncopyable);
        }
    }
}
