/*
 * Presents a CAD drawing as a vector page that renders through a graphics device picked by
 * SetRenderer, and adds CADLinearRuler, which mirrors an aligned dimension's points and sizes and
 * writes them back in CustomUpdate. Display requests enter DrawInternal. It either hands the
 * target's HDC to the device or renders offscreen through _GetBitmap, _DrawToBitmap and _GetBGRA.
 * Rasterize, ExportSVG and SavePDF reuse the same SetupDevice step. Device creation, offscreen
 * rendering and export take the static CADManager.SyncRoot lock and stop their memory transactions
 * in finally blocks. SetRenderer must run first: while odaDevice is null, DrawInternal draws
 * nothing.
 */
using System;
using ImageGear.Core;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Drawing.Printing;
using Teigha.Core;
using CADManager = A.CADSettings;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// Copies an aligned dimension's scale, arrowhead size, oblique-stroke size and its three
    /// defining points into managed fields. CustomUpdate pushes them back onto the native entity.
    /// </summary>
    public class CADLinearRuler : CADEntity
    {
        private double dimScale;

        private double[] point0 = new double[3];

        private double[] point1 = new double[3];

        private double[] dimLine = new double[3];

        private double arrowheadSize = 1;

        private double obliqueStrokeSize = 0;

        /// <summary>
        /// The constructor writes arrowheadSize and obliqueStrokeSize straight to the fields, so
        /// values read from the entity skip the non-negative checks in their setters.
        /// </summary>
        internal CADLinearRuler(Teigha.TD.OdDbAlignedDimension entity) : base(entity)
        {
            this.DimensionScale = entity.dimscale();
            this.arrowheadSize = entity.dimasz();
            this.obliqueStrokeSize = entity.dimtsz();

            Teigha.Core.OdGePoint3d dimlinepoint = entity.dimLinePoint();
            this.dimLine[0] = dimlinepoint.x;
            this.dimLine[1] = dimlinepoint.y;
            this.dimLine[2] = dimlinepoint.z;

            Teigha.Core.OdGePoint3d extline1 = entity.xLine1Point();
            this.point0[0] = extline1.x;
            this.point0[1] = extline1.y;
            this.point0[2] = extline1.z;

            Teigha.Core.OdGePoint3d extline2 = entity.xLine2Point();
            this.point1[0] = extline2.x;
            this.point1[1] = extline2.y;
            this.point1[2] = extline2.z;
        }

        public double DimensionScale
        {
            get
            {
                return dimScale;
            }
            set
            {
                dimScale = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, so element writes through it take effect at
        /// the next CustomUpdate. The setter copies exactly three values.
        /// </summary>
        public double[] Point0
        {
            get
            {
                return point0;
            }
            set
            {
                Array.Copy(value, point0, point0.Length);
            }
        }

        public double[] Point1
        {
            get
            {
                return point1;
            }
            set
            {
                Array.Copy(value, point1, point1.Length);
            }
        }

        public double[] DimensionLine
        {
            get
            {
                return dimLine;
            }
            set
            {
                Array.Copy(value, dimLine, dimLine.Length);
            }
        }

        public double ArrowheadSize
        {
            get
            {
                return arrowheadSize;
            }
            set
            {
                // Zero is accepted; only negative sizes are rejected.
                if (value < 0)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALIDARGVALUE, "ArrowheadSize must be non-negative");
                arrowheadSize = value;
            }
        }

        public double ObliqueStrokeSize
        {
            get
            {
                return obliqueStrokeSize;
            }
            set
            {
                if (value < 0)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALIDARGVALUE, "ObliqueStrokeSize must be non-negative");
                obliqueStrokeSize = value;
            }
        }

        /// <summary>
        /// The order matters: the three points and the size settings are written first, and
        /// recomputeDimBlock runs last so the regenerated dimension graphics reflect them.
        /// useDefaultTextPosition resets the label placement for the new geometry.
        /// </summary>
        internal protected override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbAlignedDimension Dimension = entity as Teigha.TD.OdDbAlignedDimension;

            Teigha.Core.OdGePoint3d point0 = new Teigha.Core.OdGePoint3d(this.Point0[0], this.Point0[1], this.Point0[2]);
            Teigha.Core.OdGePoint3d point1 = new Teigha.Core.OdGePoint3d(this.Point1[0], this.Point1[1], this.Point1[2]);
            Teigha.Core.OdGePoint3d dimLine = new Teigha.Core.OdGePoint3d(this.DimensionLine[0], this.DimensionLine[1], this.DimensionLine[2]);

            Dimension.setXLine1Point(point0);
            Dimension.setXLine2Point(point1);
            Dimension.setDimLinePoint(dimLine);
            Dimension.useDefaultTextPosition();
            Dimension.setDimasz(this.ArrowheadSize);
            Dimension.setDimtsz(this.ObliqueStrokeSize);
            Dimension.setDimscale(this.DimensionScale);
            Dimension.recomputeDimBlock();
        }
    }

    public abstract class ImGearCADPage : ImGearVectorPage, IDisposable
    {
        /// <summary>
        /// SetRenderer maps each value to a device module on the manager: OPENGL to OpenGL, DIRECTX
        /// to Direct2D, BITMAP to Bitmap and WINGDI to WinGDI.
        /// </summary>
        public enum CADRenderer
        {
            OPENGL = 0,
            DIRECTX = 1,
            BITMAP = 2,
            WINGDI = 3
        }

        public enum CADWorkingSpace
        {
            MODELSPACE = 0,
            PAPERSPACE = 1,
            ACTIVELAYOUT = 2,
        }

        /// <summary>
        /// SyncRoot is reached through the type name, so one lock is shared by every page and
        /// serialises their device and memory-manager calls.
        /// </summary>
        internal CADManager manager;
        internal CADDeviceModule device;
        protected internal OdGsDevice odaDevice;
        protected internal CADCamera camera;
        protected internal CADRenderer renderer;
        private Dictionary<string, object> saveOptions;

        /// <summary>
        /// Opened in the constructor and kept until Dispose. deviceMemTransaction is replaced on
        /// every ResetDevices, so each device's native allocations belong to their own transaction.
        /// </summary>
        protected internal MemoryTransaction pageMemTransaction;
        protected internal MemoryTransaction deviceMemTransaction;

        /// <summary>
        /// There is one 32-bit value per colour index, 0 to 255. It is seeded from the dark palette
        /// and changed only through UpdatePalette.
        /// </summary>
        protected internal uint[] palette = new uint[256];

        internal ImGearCADPage(CADManager manager) : base()
        {
            saveOptions = new Dictionary<string, object>();
            // The page-lifetime transaction starts under the shared lock because the memory
            // manager is used by all pages.
            lock (CADManager.SyncRoot)
            {
                pageMemTransaction = MemoryManager.GetMemoryManager().StartTransaction();
            }
            AllPalettes.getDarkPalette().CopyTo(palette, 0);

            // The page's DIB starts as a 0×0 RGB image with 8 bits per channel.
            this.DIB = ImGearDIB.Create(0, 0, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 });
            this.manager = manager;
            this.camera = new CADCamera(this);
        }

        public abstract override ImGearPage Clone();

        public Dictionary<string, object> SaveOptions
        {
            get
            {
                return this.saveOptions;
            }
        }

        public CADCamera Camera
        {
            get
            {
                return camera;
            }
        }

        /// <summary>
        /// The renderer value is stored even when no case matches. In that case device and
        /// odaDevice keep their previous values and nothing is rebuilt.
        /// </summary>
        public void SetRenderer(CADRenderer renderEngine)
        {
            this.renderer = renderEngine;
            switch (renderEngine)
            {
                case CADRenderer.OPENGL:
                    this.device = manager.OpenGL;
                    ResetDevices();
                    break;
                case CADRenderer.WINGDI:
                    this.device = manager.WinGDI;
                    ResetDevices();
                    break;
                case CADRenderer.DIRECTX:
                    this.device = manager.Direct2D;
                    ResetDevices();
                    break;
                case CADRenderer.BITMAP:
                    this.device = manager.Bitmap;
                    ResetDevices();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Stops the previous device transaction before starting a new one, then builds a fresh
        /// device inside it with reset set to true. Palette changes and renderer switches both come
        /// through here.
        /// </summary>
        internal protected void ResetDevices()
        {
            lock(CADManager.SyncRoot)
            {
                if (this.deviceMemTransaction != null)
                    MemoryManager.GetMemoryManager().StopTransaction(this.deviceMemTransaction);
                this.deviceMemTransaction = Teigha.Core.MemoryManager.GetMemoryManager().StartTransaction();
                OdGsDevice preDevice = device.gsBitmapDevice.createDevice();
                this.odaDevice = SetupDevice(preDevice, true, false);
            }
        }

        /// <summary>
        /// A request that carries encoded image bytes is rendered into those bytes. Otherwise the
        /// device's capabilities decide between the bitmap path and the window path. If neither is
        /// enabled, nothing is drawn.
        /// </summary>
        internal void DrawInternal(VectorDrawRequest res)
        {
            if (odaDevice == null) return;
            // The camera takes the request bounds before any path runs, so every path renders at
            // the requested size.
            camera.ViewRect = (ImGearRectangle)res.Bounds;
            if (res.ImageData != null)
            {
                _DrawToFakeInvokePaintCallback(res);
            }
            else
            {
                if (device.enableBitmap())
                    _DrawBitmap(res);
                else if (device.enableWindows())
                    _DrawText(res);
            }

        }

        /// <summary>
        /// Any exception from the native update is turned into an ImGear DLL error, so callers only
        /// see ImGear exceptions.
        /// </summary>
        internal protected void updateDevice(OdGsDevice device)
        {
            try
            {
                device.update();
            }
            catch (Exception)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_DLL, string.Format(StringResources.Get(33187)));
            }
        }


        /// <summary>
        /// Decodes the bytes into a Bitmap, renders the drawing over it, then rewinds the stream
        /// and writes the result back as BMP into the same buffer.
        /// </summary>
        private void _DrawToFakeInvokePaintCallback(VectorDrawRequest res)
        {
            MemoryStream ms = new MemoryStream(res.ImageData);
            Bitmap bitmap = new Bitmap(ms);
            _DrawToBitmap(bitmap);
            ms.Seek(0, SeekOrigin.Begin);
            bitmap.Save(ms, ImageFormat.Bmp);
        }

        private void _DrawText(VectorDrawRequest res)
        {
            // When ImGearLicense.I is false under OpenGL, the drawing is rendered offscreen and
            // blitted at (0,0) instead of being drawn on the HDC. CanDraw checks the same
            // condition.
            if (!Core.ImGearLicense.I && renderer == CADRenderer.OPENGL)
            {
                using (Bitmap bitmap = _GetBitmap())
                {
                    res.Target.DrawImage(bitmap, 0, 0);
                }
                return;
            }
            try
            {
                using (OdRxDictionary properties = odaDevice.properties())
                {
                    // The HDC is passed only if the device declares that property, and as a 32-bit
                    // integer taken from the handle.
                    if (properties.has(StringResources.Get(33357)))
                    {
                        Teigha.Core.OdRxObject prev = properties.putAt(StringResources.Get(33357),
                            new OdRxVariantValue(((IntPtr)res.Hdc).ToInt32()));
                    }
                    CustomPropertySetting(properties);
                }
                updateDevice(odaDevice);
            }
            catch
            {
                IntPtr HDC = res.Target.GetHdc();
                try
                {
                    _RealDrawTextToHDC(res, HDC);
                }
                finally
                {
                    res.Target.ReleaseHdc(HDC);
                }
            }
        }

        private void _DrawBitmap(VectorDrawRequest res)
        {
            IntPtr hdc = IntPtr.Zero;
            try
            {
                // GetHdc sits inside the try, and hdc starts at Zero, so the finally releases the
                // HDC only when one was obtained.
                hdc = res.Target.GetHdc();

                OdRxDictionary properties = odaDevice.properties();
                try
                {
                    if (properties.has(StringResources.Get(33378)))
                    {
                        Teigha.Core.OdRxObject prev = properties.putAt(StringResources.Get(33378),
                            new OdRxVariantValue(hdc.ToInt32()));
                    }
                    CustomPropertySetting(properties);
                }
                finally
                {
                    // The property dictionary is disposed before updateDevice, so the device reads
                    // the new HDC from its own state.
                    properties?.Dispose();
                }
                updateDevice(odaDevice);
            }
            catch
            {
                // Fallback: the same HDC receives the message drawing before the finally releases
                // it.
                _RealDrawTextToHDC(res, hdc);
            }
            finally
            {
                if (hdc != IntPtr.Zero)
                {
                    res.Target.ReleaseHdc(hdc);
                }
            }
        }

        /// <summary>
        /// Sets each of three boolean device properties to true, but only when the device declares
        /// that property. Devices without them are left as they are.
        /// </summary>
        private void CustomPropertySetting(OdRxDictionary properties)
        {
            if (properties.has(StringResources.Get(33397)))
            {
                properties.putAt(StringResources.Get(33397), new OdRxVariantValue(true));
            }
            if (properties.has(StringResources.Get(33436)))
            {
                properties.putAt(StringResources.Get(33436), new OdRxVariantValue(true));
            }
            if (properties.has(StringResources.Get(33471)))
            {
                properties.putAt(StringResources.Get(33471), new OdRxVariantValue(true));
            }
        }

        // HDC always written over with the same text
        // Helper function to re-use code
        private void _RealDrawTextToHDC(VectorDrawRequest res, IntPtr hdc)
        {
            
            // Fills the bounds black and centres the resource message in white. The font starts at
            // the bounds height in pixels-as-points and is shrunk until the text fits.
            Graphics g = Graphics.FromHdc(hdc);
            try
            {
                string str = StringResources.Get(33504);
                Font font = new Font(FontFamily.GenericSansSerif, res.Bounds.Height, FontStyle.Regular);
                // The using disposes the font that _ResizeFont returns. That method has already
                // disposed every font it replaced, including the first one whenever it shrank at
                // least once.
                using(font = _ResizeFont(g, str, font, res.Bounds))
                {
                    SizeF size = g.MeasureString(str, font);
                    // Draw the String
                    using (Brush blackBrush = new SolidBrush(System.Drawing.Color.Black))
                    {
                        using (Brush whiteBrush = new SolidBrush(System.Drawing.Color.White))
                        {
                            g.FillRectangle(blackBrush, 0, 0, res.Bounds.Width, res.Bounds.Height);
                            // Centring offsets are (bounds − measured size) / 2. For example, a
                            // 200-wide box with text 120 wide starts the text at x = 40.
                            g.DrawString(str, font, whiteBrush, (res.Bounds.Width - size.Width) / 2, (res.Bounds.Height - size.Height) / 2);
                        }
                    }
                }
            }
            finally
            {
                g?.Dispose();
            }
        }

        /// <summary>
        /// Each pass measures the text and multiplies the size by 0.9 if it overflows the rectangle
        /// in either direction, for example 50 → 45 → 40.5. After 100 shrinks, the last font is
        /// returned even if it still does not fit. The caller owns the returned font.
        /// </summary>
        private Font _ResizeFont(Graphics g, string str, Font font, IImGearRectangle elementRect)
        {
            for (int i = 0; i < 100; ++i)
            {
                SizeF size = g.MeasureString(str, font);
                if (size.Height <= elementRect.Height && size.Width <= elementRect.Width)
                    break;
                // Decrement font size and try again.
                Font oldFont = font;
                font = new Font(font.Name, (float)(font.Size * 0.9), font.Style);
                oldFont.Dispose();
            }

            return font;
        }

        private Bitmap _GetBitmap()
        {
            return _GetBitmap(24);
        }

        /// <summary>
        /// Maps 8, 16, 24 and 32 bits to indexed, RGB555, RGB and 32-bit RGB pixel formats; any
        /// other depth raises an error. The bitmap takes the camera's current view size, so callers
        /// resize the view first.
        /// </summary>
        private Bitmap _GetBitmap(int bitDepth)
        {
            lock (CADManager.SyncRoot)
            {
                MemoryTransaction Dda = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    PixelFormat eFormat = PixelFormat.Format24bppRgb;
                    switch (bitDepth)
                    {
                        case 8:
                            eFormat = PixelFormat.Format8bppIndexed;
                            break;
                        case 16:
                            eFormat = PixelFormat.Format16bppRgb555;
                            break;
                        case 24:
                            eFormat = PixelFormat.Format24bppRgb;
                            break;
                        case 32:
                            eFormat = PixelFormat.Format32bppRgb;
                            break;
                        default:
                            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_OUTOFMEMORY, StringResources.Get(33543));
                            return null;
                    }
                    Bitmap bitmap = new Bitmap(camera.ViewRect.Width, camera.ViewRect.Height, eFormat);
                    _DrawToBitmap(bitmap);
                    return bitmap;
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(Dda);
                }
            }
        }

        /// <summary>
        /// An OpenGL device renders in place: the requested bit depth is set on it and the raster
        /// image is read back after the update. Other renderers get a temporary bitmap device. It
        /// is set up without reset, receives the camera's view properties and is disposed after the
        /// image is read.
        /// </summary>
        private OdGiRasterImage _GetBGRA(int bitDepth)
        {
            OdGiRasterImage image;
            lock(CADManager.SyncRoot)
            {
                if (device.enableOpenGL())
                {
                    // The bit depth is written before updateDevice so the raster that is produced
                    // has the requested pixel size.
                    odaDevice.properties().putAt(StringResources.Get(33632), new OdRxVariantValue(bitDepth));
                    updateDevice(odaDevice);
                    image = odaDevice.properties().getAt(StringResources.Get(33655)) as OdGiRasterImage;
                }
                else
                {
                    // Fake out the device;  create bitmap device that draws to memory
                    OdGsDevice preDevice = device.gsBitmapDevice.createBitmapDevice();
                    try
                    {
                        using (var dev = SetupDevice(preDevice, false, false))
                        {
                            camera.UpdateDeviceViewProperties(dev);
                            dev.properties().putAt(StringResources.Get(33632), new OdRxVariantValue(bitDepth));
                            updateDevice(dev);
                            image = dev.properties().getAt(StringResources.Get(33655)) as OdGiRasterImage;
                        }
                    }
                    finally
                    {
                        preDevice?.Dispose();
                    }
                }
            }
            
            return image;
        }

        /// <summary>
        /// Setting the view to the bitmap's size makes the device's raster match the bitmap byte
        /// for byte before it is copied in.
        /// </summary>
        private void _DrawToBitmap(Bitmap baseBitmap)
        {
            BitmapData bitmapData = null;
            MemoryTransaction transaction = MemoryManager.GetMemoryManager().StartTransaction();
            try
            {
                camera.ViewRect = new ImGearRectangle(baseBitmap.Width, baseBitmap.Height);

                int bitDepth = Image.GetPixelFormatSize(baseBitmap.PixelFormat);
                var image = _GetBGRA(bitDepth);

                int win = baseBitmap.Width;
                int hin = baseBitmap.Height;
                byte[] pixels = image.scanLines();
                bitmapData = baseBitmap.LockBits(new System.Drawing.Rectangle(0, 0, win, hin), ImageLockMode.ReadWrite,
                    baseBitmap.PixelFormat);
                // The raster must hold exactly stride × height bytes. For example, a 24-bit bitmap
                // 10 pixels wide has rows of 30 bytes padded to a stride of 32, so 5 rows need 160
                // bytes.
                if (pixels.Length != (bitmapData.Stride * hin))
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_OUTOFMEMORY,
                        string.Format(StringResources.Get(33678), bitDepth));
                // On 32-bit processes the scan pointer is read as Int32, and as Int64 otherwise.
                // Rows are then copied one stride at a time at the same offset in source and
                // destination.
                long ptr = (IntPtr.Size == 4) ? bitmapData.Scan0.ToInt32() : bitmapData.Scan0.ToInt64();
                long pin = ptr;
                int pos = 0;
                for (int yOffset = 0; yOffset < hin; ++yOffset)
                {
                    System.Runtime.InteropServices.Marshal.Copy(pixels, pos, new IntPtr(pin + pos), bitmapData.Stride);
                    pos += bitmapData.Stride;
                }
            }
            finally
            {
                MemoryManager.GetMemoryManager().StopTransaction(transaction);
                // The memory transaction is stopped before UnlockBits, and the lock is released
                // even if the size check raises an error.
                if (bitmapData != null)
                {
                    baseBitmap.UnlockBits(bitmapData);
                }
            }

            // Rotate the bitmap so that it is right-side-up
            baseBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        internal override bool HandlesRegion(Palettes.BinaryStream file, int pageIndex, int options, int formatId)
        {
            // SVG
            if (formatId == 49)
            {
                // Any other format id returns false, so the caller handles that format itself.
                ExportSVG(file.BaseStream());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the page as SVG to a stream.
        /// </summary>
        /// <param name="outStream">
        /// The stream to write out the result to
        /// </param>
        internal protected void ExportSVG(Stream outStream)
        {
            // The SVG device is set up with forSvg set to true. Its output property receives an
            // in-memory stream, and two more properties are set. The camera view is applied before
            // updateDevice, which performs the export. The stream is then copied to outStream.
            lock (CADManager.SyncRoot)
            {
                MemoryTransaction memTransaction = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    using (OdGsDevice svgDevice = manager.SvgExport.createDevice())
                    {
                        OdGsDevice dev = SetupDevice(svgDevice, false, true);
                        try
                        {
                            using (OdMemoryStream tStream = OdMemoryStream.createNew())
                            {
                                OdRxDictionary properties = dev.properties();
                                OdRxObject output = properties.putAt(StringResources.Get(33763), tStream);
                                properties.putAt(StringResources.Get(33776), new OdRxVariantValue(1.0));
                                properties.putAt(StringResources.Get(33807), new OdRxVariantValue(StringResources.Get(33824)));
                                camera.UpdateDeviceViewProperties(dev);
                                updateDevice(dev);
                                CopyStream(tStream, outStream);
                            }
                        }
                        finally
                        {
                            dev?.Dispose();
                        }
                    }
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(memTransaction);
                }
            }
        }

        /// <summary>
        /// Valid indexes are 0 to 255. After a successful write the device is rebuilt through
        /// ResetDevices, so later drawing uses a device created after the change.
        /// </summary>
        public void UpdatePalette(int index, uint value)
        {
            if (index < 0 || index > 255)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALIDARGVALUE, string.Format(StringResources.Get(33829)));
            }
            else
            {
                palette[index] = value;
            }

            ResetDevices();
        }

        /// <summary>
        /// The replacement must have exactly 256 entries. It is copied into the existing array
        /// rather than stored, so later changes to the caller's array do not reach the page.
        /// </summary>
        public void UpdatePalette(uint[] newPalette)
        {
            if (newPalette.Length != 256)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALIDARGVALUE, string.Format(StringResources.Get(33912)));
            }
            else
            {
                newPalette.CopyTo(palette, 0);
            }

            ResetDevices();
        }

        /// <summary>
        /// Returns a copy, so edits by the caller do not change the page until they are passed to
        /// UpdatePalette.
        /// </summary>
        public uint[] GetPalette()
        {
            uint[] temp = new uint[256];
            palette.CopyTo(temp, 0);
            return temp;
        }

        /// <summary>
        /// Renders at the current view size and 24 bits. The resolution is set from the view width
        /// and height per one meter.
        /// </summary>
        public override ImGearRasterPage Rasterize()
        {
            Bitmap bitmap = _GetBitmap();
            var page = ImGearRasterPage.CreateFromImage(bitmap);
            page.DIB.ImageResolution = new ImGearResolution(this.Camera.ViewRect.Width, 1, this.Camera.ViewRect.Height, 1, ImGearResolutionUnits.METERS);
            return page;
        }

        public override ImGearRasterPage Rasterize(Int32 bitDepth, Int32 resolutionX, Int32 resolutionY)
        {
            // Only 8, 16, 24 and 32 pass: for example, 12 fails the multiple-of-8 test and 40
            // fails the upper bound.
            if (bitDepth < 8 || bitDepth > 32 || bitDepth % 8 != 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_OUTOFMEMORY, StringResources.Get(33543));
            }

            // The view is temporarily set to the requested pixel size so _GetBitmap renders at
            // that size. It is restored after the page is built.
            ImGearRectangle originalRectangle = this.Camera.ViewRect;
            this.Camera.ViewRect = new ImGearRectangle(resolutionX, resolutionY);
            Bitmap bitmap = _GetBitmap(bitDepth);

            var page = ImGearRasterPage.CreateFromImage(bitmap);
            page.DIB.ImageResolution = new ImGearResolution(resolutionX, 1, resolutionY, 1, ImGearResolutionUnits.METERS);
            this.Camera.ViewRect = originalRectangle;
            return page;
        }

        internal override void SetSize(int width, int height)
        {
            this.Camera.ViewRect = new ImGearRectangle(width, height);
        }

        /// <summary>
        /// SaveOptions must contain a CADPDFSaveOptions under the resource key, which fills the
        /// export parameters. One page-params entry is allocated per layout, with at least one: no
        /// layouts gives 1 entry, and 3 layouts give 3.
        /// </summary>
        internal void SavePDF(Palettes.BinaryStream file, OdRxObject OdaDatabase, string[] layouts)
        {
            lock(CADManager.SyncRoot)
            {
                MemoryTransaction memTransaction = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    if (!this.SaveOptions.ContainsKey(StringResources.Get(34013)))
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTINITIALIZED, StringResources.Get(34042));

                    PDFExportParams pdfParams = new PDFExportParams();
                    pdfParams.setDatabase(OdaDatabase);
                    ((CADPDFSaveOptions)(this.SaveOptions[StringResources.Get(34013)])).PopulateParams(pdfParams);
                    pdfParams.setLayouts(new OdStringArray(layouts));

                    OdGsPageParamsArray arr = pdfParams.pageParams();
                    UInt32 length = (UInt32)(layouts.Length == 0 ? 1 : layouts.Length);
                    arr.resize(length);
                    pdfParams.setPageParams(arr);

                    OdMemoryStream mstream = OdMemoryStream.createNew();
                    pdfParams.setOutput(mstream);
                    OdPdfExport pdfCreator = manager.PdfExport.create();
                    uint errorCode = pdfCreator.exportPdf(pdfParams);
                    // A non-zero export code becomes an export-failed error carrying the
                    // exporter's text for that code. Nothing is written to the file in that case.
                    if (errorCode != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_OBJECTEXPORTFAILED, 
                            string.Format(StringResources.Get(34123),pdfCreator.exportPdfErrorCode(errorCode)));
                    }
                    CopyStream(mstream, file.BaseStream());
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(memTransaction);
                }
            }
        }

        internal override ImGearRasterPage RasterizeAt(int bitDepth, double resX, double resY)
        {
            return ImGearRasterPage.CreateFromImage(_GetBitmap(bitDepth));
        }

        /// <summary>
        /// Mirrors DrawInternal: true for a bitmap-capable device, or for the OpenGL offscreen path
        /// that _DrawText takes when ImGearLicense.I is false.
        /// </summary>
        internal bool CanDraw()
        {
            return device.enableBitmap() || (!Core.ImGearLicense.I && renderer == CADRenderer.OPENGL);

        }

        internal bool ImplementsVisible()
        {
            return device.enableBitmap();
        }

        /// <summary>
        /// Stops the device and page transactions under the shared lock. Any exception from
        /// stopping them is swallowed, so the finalizer can call this as well.
        /// </summary>
        public virtual void Dispose()
        {
            lock (CADManager.SyncRoot)
            {
                try
                {
                    MemoryManager.GetMemoryManager().StopTransaction(deviceMemTransaction);
                    MemoryManager.GetMemoryManager().StopTransaction(pageMemTransaction);
                }
                catch(Exception)
                {

                }
                
            }
        }

        ~ImGearCADPage()
        {
            Dispose();
        }

        protected internal abstract OdGsDevice SetupDevice(OdGsDevice device, bool reset, bool forSvg);

        /// <summary>
        /// Reads the native stream in 2048-byte chunks from a running offset until a read returns
        /// zero. For example, 5000 bytes are written as 2048, 2048 and 904.
        /// </summary>
        protected internal void CopyStream(Teigha.Core.OdMemoryStream tStream, Stream outStream)
        {
            OdUInt8Array oData = new OdUInt8Array(2048, false);
            int iPos = 0, readBytes;
            while((readBytes=(int)tStream.getBytesByNum(oData, (ulong)iPos, 2048))>0)
            {
                outStream.Write(oData.ToArray(), 0, readBytes);
                iPos += readBytes;
            }
        }

        internal void SetAspect(ImGearVector vec)
        {
            // Always raises a not-supported error; the camera sets the framing instead.
            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTSUPPORTED, StringResources.Get(34180));
        }


        internal void SetCenter(ImGearVectorPoint point)
        {
            // Always raises a not-supported error, as SetAspect does.
            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTSUPPORTED, StringResources.Get(34255));
        }

        /// <summary>
        /// Always reports no plane.
        /// </summary>
        internal ImGearVectorPlane VectorPlane
        {
            get
            {
                return ImGearVectorPlane.NONE;
            }
        }

        // The display draws the page through the request it makes of its device.
        internal override void DrawVector(ImageGear.Display.VectorParams parameters)
        {
            DrawInternal(new VectorDrawRequest(parameters));
        }

        // A CAD page is neither cropped, redacted nor rotated: its camera frames the drawing.
        internal override Palettes.Permissions Capabilities()
        {
            return Palettes.Permissions.None;
        }

        internal override void SetBounds(Palettes.IRectangleSource bounds)
        {
            // This override and the two below always raise not-supported, which matches
            // Capabilities returning None.
            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTSUPPORTED);
        }

        internal override void ApplyOptions(Palettes.IRectangleProperties options)
        {
            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTSUPPORTED);
        }

        internal override void SetResolution(Palettes.IFloatProperties resolution)
        {
            ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_NOTSUPPORTED);
        }

        // Whether the graphics-system model of the page's device can be invalidated: once a device is set up.
        protected internal CADGsModelState gsModelState
        {
            get { return new CADGsModelState(odaDevice != null); }
        }

        /// <summary>
        /// Wraps one flag fixed at construction; IsValid returns it unchanged.
        /// </summary>
        protected internal struct CADGsModelState
        {
            private readonly bool valid;

            internal CADGsModelState(bool valid)
            {
                this.valid = valid;
            }

            internal bool IsValid()
            {
                return valid;
            }
        }
    }
}
