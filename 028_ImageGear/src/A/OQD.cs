/*
 * Wraps a loaded SVG document (SHD) as an ImageGear vector page. LF probes a stream for SVG, MF
 * loads it and sizes the page from the rendered canvas, and NF writes the document back out as
 * indented XML. The WPF canvas (WVC) is built lazily by MC, or up front by MF. CreateCanvas builds
 * it on a dispatcher thread because WPF objects need one. Drawing and every rasterize overload go
 * through the shared WpfRenderer after CheckRenderer confirms it exists. Crop, rotation and HC are
 * rejected as not supported.
 */
namespace A {
    using System;
    using System.IO;
    using System.Xml;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ImageGear.Core;
    using SharpVectors.Dom.Svg;
    using ImageGear.Formats.SVG;

    internal class OQD : ImageGearVectorPage {
        /// <summary>
        /// The parsed SVG document; set once by the constructor.
        /// </summary>
        private SHD content;
        /// <summary>
        /// Cached canvas built from content; null until MF supplies it or MC first builds it.
        /// </summary>
        private WVC canvas;

        /// <summary>
        /// A null document leaves the page without a DIB. Otherwise the DIB is 8-bit-per-channel
        /// RGB, and its size is rounded from II: 640.4 becomes 640 and 640.5 becomes 641.
        /// </summary>
        public OQD(SHD document) {
            Content = document;
            Canvas = null;
            if (Content != null) {
                base.VC = ImGearDIB.M((int)(Content.II.I + 0.5), (int)(Content.II.J + 0.5), new ImGearColorSpace(ImGearColorSpaceIDs.ICS_RGB), new int[] { 8, 8, 8 }, false);
                base.DIB.ImageResolution.Units = ImGearResolutionUnits.Inch;
                base.DIB.ImageResolution.XNumerator = 96;
                base.DIB.ImageResolution.XDenominator = 1;
                base.DIB.ImageResolution.YNumerator = 96;
                base.DIB.ImageResolution.YDenominator = 1;
            }

        }

        public SHD Content {
            get {
                return content;
            }
            private set {
                content = value;
            }
        }

        public WVC Canvas {
            get {
                return canvas;
            }
            private set {
                canvas = value;
            }
        }

        internal override EEB LC {
            get {
                return EEB.EEB_Rendering_NoWait;
            }
        }

        /// <summary>
        /// Getter builds and caches the canvas on first use, and returns null when there is no
        /// document. The setter stores null for anything that is not a WVC, so the next read
        /// rebuilds it.
        /// </summary>
        internal override object MC {
            get {
                if (Content == null) {
                    return null;
                }
                if (Canvas == null) {
                    Canvas = OQD.CreateCanvas(Content);
                }
                return Canvas;
            }
            set {
                Canvas = value as WVC;
            }
        }

        internal override ImGearVectorPage NC {
            get {
                return this;
            }
        }

        /// <summary>
        /// Reports whether the stream holds XML containing the element named by KSD.B(3826). DTDs
        /// are ignored and no resolver is set, so the probe fetches nothing external. Any exception
        /// counts as "no".
        /// </summary>
        public static bool LF(VDB stream) {
            if (stream == null || stream.FB == null) {
                return false;
            }
            long position;
            position = stream.FB.Position;
            try {
                XmlReaderSettings settings;
                settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream.FB, settings)) {
                    // ReadToFollowing scans forward through the whole document, so a match at any
                    // depth returns true.
                    if (reader.ReadToFollowing(KSD.B(3826))) {
                        return true;
                    }
                }
            } catch (Exception) {
                return false;
            } finally {
                // Restores the original position on every exit path, so the caller can reread the
                // stream from where it was.
                stream.FB.Position = position;
            }
            return false;
        }

        /// <summary>
        /// Starts the document at a 640x480 default size, loads it, and builds the canvas. When a
        /// canvas results, its bounds replace that size, so the constructor sizes the DIB to the
        /// rendered drawing. XML and IO failures become SVGInvalidForm errors; other exceptions
        /// pass through unchanged. Unlike LF, this leaves the stream wherever loading stopped.
        /// </summary>
        public static OQD MF(VDB stream) {
            if (stream == null || stream.FB == null) {
                return null;
            }
            WVC loadedCanvas;
            SHD document;
            loadedCanvas = null;
            document = new SHD(new FXC(640.0d, 480.0d, null));
            document.MQ = new XmlReaderSettings();
            document.MQ.DtdProcessing = DtdProcessing.Ignore;
            document.MQ.XmlResolver = null;
            try {
                document.Load(stream.FB);
                loadedCanvas = OQD.CreateCanvas(document);
                if (loadedCanvas != null) {
                    double width, height;
                    width = 0.0;
                    height = 0.0;
                    Interlocked.Exchange(ref width, loadedCanvas.BB.Width);
                    Interlocked.Exchange(ref height, loadedCanvas.BB.Height);
                    document.II.I = width;
                    document.II.J = height;
                }
            } catch (XmlException xmlException) {
                ImGearException.ThrowError(ImGearErrorCodes.ImGearError_SVGInvalidForm, String.Format(KSD.B(37024), xmlException.Message));
                return null;
            } catch (IOException ioException) {
                ImGearException.ThrowError(ImGearErrorCodes.ImGearError_SVGInvalidForm, String.Format(KSD.B(37024), ioException.Message));
                return null;
            }
            // The initializer runs after the constructor, which has already sized the DIB from II.
            // Handing over the canvas here spares MC from converting the document a second time.
            return new OQD(document) { Canvas = loadedCanvas };
        }

        /// <summary>
        /// Does nothing without a stream or document. Disposing the writer flushes it, but the
        /// stream stays open, because XmlWriterSettings.CloseOutput defaults to false.
        /// </summary>
        public void NF(VDB stream) {
            if (stream == null || stream.FB == null || Content == null) {
                return;
            }
            XmlWriterSettings settings;
            settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = Environment.NewLine;
            using (XmlWriter writer = XmlWriter.Create(stream.FB, settings)) {
                Content.Save(writer);
            }
        }

        /// <summary>
        /// The clone gets Content.QQ() but no canvas, so it builds its own on first MC read.
        /// </summary>
        public override ImGearPage Clone() {
            return new OQD(Content.QQ());
        }

        internal override void BC(ICropParameters value) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported, KSD.B(37085));
        }

        internal override void DC(IRotationParameters value) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported, KSD.B(37192));
        }

        internal override void HC(int x, int y, int width, int height) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported, KSD.B(37303));
        }

        /// <summary>
        /// A null target is ignored without touching the renderer.
        /// </summary>
        internal override void CC(IPageDrawParameters target) {
            if (target == null) {
                return;
            }
            CheckRenderer();
            ImGearVectorPage.WpfRenderer.B(this, target);
        }

        public override ImGearRasterPage Rasterize() {
            CheckRenderer();
            return ImGearVectorPage.WpfRenderer.C(this);
        }

        public override ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY) {
            CheckRenderer();
            return ImGearVectorPage.WpfRenderer.C(this, (double)resolutionX, (double)resolutionY, bitDepth);
        }

        /// <summary>
        /// Always renders at 24 bits per pixel.
        /// </summary>
        public ImGearRasterPage GD(double resolutionX, double resolutionY) {
            CheckRenderer();
            return ImGearVectorPage.WpfRenderer.C(this, resolutionX, resolutionY, 24);
        }

        public ImGearRasterPage GD(ImGearDoublePoint origin, ImGearSize size, double resolutionX, double resolutionY, int bitDepth) {
            CheckRenderer();
            return ImGearVectorPage.WpfRenderer.C(this, origin, size, resolutionX, resolutionY, bitDepth);
        }

        internal override ImGearRasterPage EC(int bitDepth, double resolutionX, double resolutionY) {
            CheckRenderer();
            return ImGearVectorPage.WpfRenderer.C(this, bitDepth, resolutionX, resolutionY);
        }

        /// <summary>
        /// Raises SVGInvalidForm when no WPF renderer is registered; every render path calls this
        /// first.
        /// </summary>
        private static void CheckRenderer() {
            if (ImGearVectorPage.WpfRenderer == null) {
                ImGearException.ThrowError(ImGearErrorCodes.ImGearError_SVGInvalidForm, KSD.B(37428));
            }
        }

        /// <summary>
        /// Converts the document to a DrawingGroup through FWC and hosts it in a WVC laid out to
        /// its own bounds. When the caller is already on the application's dispatcher thread, the
        /// work runs inline. Otherwise it is marshalled synchronously to the dispatcher of the
        /// ImGearSVG.C thread, and any failure there is rethrown on the calling thread.
        /// </summary>
        private static WVC CreateCanvas(SHD document) {
            Func<WVC> render;
            render = delegate {
                GWC settings;
                FWC converter;
                DrawingGroup drawing;
                WVC result;
                settings = new GWC();
                settings.O = settings.P;
                converter = new FWC(settings) {
                    P = new MOD(),
                    Q = new FOD(),
                    R = new IOD(),
                    J = SvgRectF.A
                };
                converter.I(document);
                drawing = converter.N as DrawingGroup;
                // No drawing means no canvas; MF then keeps the 640x480 default size.
                if (drawing == null) {
                    return null;
                }
                result = new WVC();
                result.GB(drawing);
                // Measure, Arrange and UpdateLayout run against the canvas's own bounds, so layout
                // is complete before the canvas is rendered or measured.
                result.Measure(result.BB.Size);
                result.Arrange(result.BB);
                result.UpdateLayout();
                return result;
            };
            if ((Application.Current != null) && (Application.Current.Dispatcher != null) && (Application.Current.Dispatcher.Thread == Thread.CurrentThread)) {
                return render();
            }
            Dispatcher dispatcher;
            Exception error;
            dispatcher = Dispatcher.FromThread(ImGearSVG.C);
            error = null;
            Func<Object> invoke;
            invoke = delegate {
                try {
                    // DynamicInvoke wraps a thrown exception in TargetInvocationException, so that
                    // wrapper is what gets captured as error.
                    return render.DynamicInvoke(null);
                } catch (Exception exception) {
                    Interlocked.Exchange(ref error, exception);
                }
                return null;
            };
            WVC created;
            // Invoke blocks until the delegate finishes, so error is settled by the time it is
            // checked below.
            created = dispatcher.Invoke(DispatcherPriority.Normal, invoke) as WVC;
            if (error != null) {
                // The captured exception becomes the inner exception of the SVGInvalidForm error.
                ImGearException.H(ImGearErrorCodes.ImGearError_SVGInvalidForm, KSD.B(37547), error);
            }
            return created;
        }
    }
}
