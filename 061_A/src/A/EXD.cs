/*
 * Provides WPF drawing devices and their helpers. FVD runs a delegate on a dispatcher and can
 * capture what it throws. GVD holds drawing parameters and exposes its inherited fields through
 * Palettes.IRectangleProperties. HVD gives fixed or empty results for the GDI-style members,
 * converts raster pages or encoded bytes into BitmapImage objects, and builds the
 * orientation-aware transform (DB) that maps a source rectangle onto a destination rectangle. IVD
 * draws into a caller-supplied host Canvas, keeping bitmaps in named layer canvases that are
 * clipped to a rectangle. JVD renders into one BitmapImage it was given.
 */
using System;
using System.Windows.Threading;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ImageGear.Display;
using ImageGear.Core;
using System.Drawing.Imaging;
using A;
namespace A
{
    /// <summary>
    /// Extension helper for running a delegate synchronously on a WPF dispatcher.
    /// </summary>
    internal static class FVD
    {
        /// <summary>
        /// Calls method with no arguments at the given priority and returns its result. When
        /// wrapExceptions is set, a throw inside the delegate is caught on the dispatcher thread
        /// and the result becomes null. The captured exception is then handed to ImGearException.H
        /// with UnsuccessfulOperation on the calling thread. Because DynamicInvoke reports a
        /// throwing delegate as a TargetInvocationException, that wrapper is what gets captured.
        /// </summary>
        public static object A(this Dispatcher dispatcher, bool wrapExceptions, DispatcherPriority priority, Delegate method)
        {
            if (wrapExceptions)
            {
                Exception error = null;
                // Runs on the dispatcher thread and swallows the exception there, so the captured
                // error variable is the only way it reaches the caller.
                Func<object> invoker = () =>
                {
                    try
                    {
                        return method.DynamicInvoke(null);
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Interlocked.Exchange(ref error, ex);
                    }
                    return null;
                };
                object result = dispatcher.Invoke(priority, invoker);
                // Dispatcher.Invoke is synchronous, so by this point error holds whatever the
                // delegate threw, or null if it returned normally.
                if (error != null)
                {
                    ImGearException.H(ImGearErrorCodes.UnsuccessfulOperation, RXD.B(46), error);
                }
                return result;
            }
            return dispatcher.Invoke(priority, method);
        }
    }
    /// <summary>
    /// Drawing parameters that add WPF content and scale settings to PageDrawParameters. Through
    /// Palettes.IRectangleProperties, ClipRectangle, SourceRectangle and DestinationRectangle map
    /// to Q, S and R, and the other members map to T through Z.
    /// </summary>
    internal class GVD : PageDrawParameters, Palettes.IRectangleProperties
    {
        // the drawing parameters as a vector page takes them (ImGearVectorPage.ApplyOptions), over the bitmap descriptor's own
        private int width;
        private int height;
        /// <summary>
        /// The three rectangles are read-only through the interface; every other interface member
        /// writes straight back to the field it maps to.
        /// </summary>
        IImGearRectangle Palettes.IRectangleProperties.ClipRectangle { get { return Q; } }
        IImGearRectangle Palettes.IRectangleProperties.SourceRectangle { get { return S; } }
        IImGearRectangle Palettes.IRectangleProperties.DestinationRectangle { get { return R; } }
        ImGearOrientationModes Palettes.IRectangleProperties.OrientationMode { get { return T; } set { T = value; } }
        System.IntPtr Palettes.IRectangleProperties.DeviceContext { get { return U; } set { U = value; } }
        byte Palettes.IRectangleProperties.Red { get { return V; } set { V = value; } }
        byte Palettes.IRectangleProperties.Green { get { return W; } set { W = value; } }
        byte Palettes.IRectangleProperties.Blue { get { return X; } set { X = value; } }
        bool Palettes.IRectangleProperties.UseBackground { get { return Y; } set { Y = value; } }
        byte[] Palettes.IRectangleProperties.Data { get { return Z; } set { Z = value; } }
        /// <summary>
        /// Width and Height are the only interface members backed by fields declared in this class
        /// rather than inherited ones.
        /// </summary>
        int Palettes.IRectangleProperties.Width { get { return width; } set { width = value; } }
        int Palettes.IRectangleProperties.Height { get { return height; } set { height = value; } }
        private UIElement wpfContent;
        private ImGearDisplayScaleSettings scaleSettings;
        /// <summary>
        /// WpfContent and ScaleSettings start null and are only filled through their setters.
        /// </summary>
        public GVD(MBB device, ImGearRectangle rectangle, ImGearOrientationModes orientation) : base(device, rectangle, orientation)
        {
        }
        public UIElement WpfContent
        {
            get
            {
                return this.wpfContent;
            }
            set
            {
                this.wpfContent = value;
            }
        }
        public ImGearDisplayScaleSettings ScaleSettings
        {
            get
            {
                return this.scaleSettings;
            }
            set
            {
                this.scaleSettings = value;
            }
        }
    }

    /// <summary>
    /// Base device that draws through WPF elements. Its GDI-style members return fixed or empty
    /// results, and its virtual drawing hooks do nothing or return null until a subclass overrides
    /// them.
    /// </summary>
    internal abstract class HVD : MBB
    {
        /// <summary>
        /// Fixed bounds returned by Q; IVD overrides Q and never reads this value.
        /// </summary>
        private ImGearRectangle bounds;
        public HVD(ImGearRectangle bounds)
        {
            this.bounds = bounds;
        }
        /// <summary>
        /// Used by IVD, which computes its bounds from its view or canvas instead.
        /// </summary>
        public HVD() : this(default(ImGearRectangle))
        {
        }
        /// <summary>
        /// A WPF device draws through WPF elements and has no GDI+ Graphics.
        /// </summary>
        public Graphics Z()
        {
            return null;
        }
        /// <summary>
        /// Always reports World; assignments are ignored.
        /// </summary>
        public GraphicsUnit K
        {
            get
            {
                return GraphicsUnit.World;
            }
            set
            {
            }
        }
        /// <summary>
        /// Drawing a GDI+ image has no effect on these devices.
        /// </summary>
        public void N(System.Drawing.Image image, int x, int y)
        {
        }
        /// Returns a new PNG stream in which the display color of the <paramref name="transparency"/> is transparent,
        /// or the source <see cref="MemoryStream"/> when no display color is set.
        protected MemoryStream BB(MemoryStream source, ImGearTransparency transparency)
        {
            if (transparency == null || transparency.DisplayColor == null)
            {
                return source;
            }

            // Decoding into a GDI+ Bitmap and re-encoding as PNG keeps the alpha channel that
            // MakeTransparent adds. For example, a display color of (255, 255, 255) makes every
            // white pixel fully transparent.
            Bitmap b = new Bitmap(source);
            b.MakeTransparent(System.Drawing.Color.FromArgb(255, transparency.DisplayColor.Red, transparency.DisplayColor.Green, transparency.DisplayColor.Blue));
            MemoryStream r = new MemoryStream();
            b.Save(r, ImageFormat.Png);
            // Rewound so BitmapImage reads the PNG from its first byte.
            r.Position = 0;
            return r;
        }
        /// <summary>
        /// Returns null for any page that is not an ImGearRasterPage, including a null page,
        /// because the type test fails. Otherwise it wraps the bytes from BK's M in a new stream.
        /// </summary>
        protected MemoryStream BB(ImGearPage page)
        {
            if (!((page) is ImGearRasterPage))
            {
                return null;
            }
            return new MemoryStream(new BK(page as ImGearRasterPage).M);
        }
        /// <summary>
        /// BitmapImage accepts StreamSource only between BeginInit and EndInit, and EndInit is
        /// where the stream is decoded.
        /// </summary>
        protected void CB(BitmapImage image, MemoryStream stream, ImGearTransparency transparency)
        {
            image.BeginInit();
            image.StreamSource = BB(stream, transparency);
            image.EndInit();
        }
        protected void CB(BitmapImage image, ImGearPage page)
        {
            image.BeginInit();
            image.StreamSource = BB(page);
            image.EndInit();
        }
        /// <summary>
        /// Builds a transform group applied in this order: an optional stretch from source size to
        /// destination size, a move of the image centre to the origin, a mirror, a rotation, a move
        /// to the destination centre, then a final scale. Example: source 200x100, destination Left
        /// 10, Top 20, 400x200, TOP_LEFT, WPF settings, scale (1,1). The stretch is 2x2, the first
        /// move is (-200,-100), with no flip or turn, and the second move is (+210,+120). The
        /// source point (0,0) therefore lands at (10,20).
        /// </summary>
        public static Transform DB(ImGearOrientationModes orientation, ImGearRectangle sourceRectangle, ImGearDoubleRectangle destinationRectangle, ImGearDisplayScaleSettings scaleSettings, System.Windows.Point scale)
        {
            TransformGroup transformGroup = new TransformGroup();
            double num = destinationRectangle.Width;
            double num2 = destinationRectangle.Height;
            // For the four quarter-turn orientations, the stretch targets the destination with
            // width and height swapped, so the image fills the destination after it is turned 90
            // degrees.
            if (orientation == ImGearOrientationModes.LEFT_TOP || orientation == ImGearOrientationModes.RIGHT_TOP || orientation == ImGearOrientationModes.RIGHT_BOTTOM || orientation == ImGearOrientationModes.LEFT_BOTTOM)
            {
                num = destinationRectangle.Height;
                num2 = destinationRectangle.Width;
            }
            // Only WPF scale settings stretch the source into the destination; with other settings
            // the image keeps its source pixel size apart from the final scale.
            if (scaleSettings is ImGearWpfDisplayScaleSettings)
            {
                ScaleTransform scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = num / (double)sourceRectangle.Width;
                scaleTransform.ScaleY = num2 / (double)sourceRectangle.Height;
                transformGroup.Children.Add(scaleTransform);
            }
            ScaleTransform scaleTransform2 = new ScaleTransform();
            scaleTransform2.ScaleX = 1.0;
            scaleTransform2.ScaleY = 1.0;
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = 0.0;
            TranslateTransform translateTransform = new TranslateTransform();
            // Centres the image on the origin, using the possibly swapped size, so that mirroring
            // and rotation pivot on its middle.
            translateTransform.X = -num / 2.0;
            translateTransform.Y = -num2 / 2.0;
            transformGroup.Children.Add(translateTransform);
            // TOP_LEFT and any value not listed keep the identity mirror and a 0 degree rotation.
            switch (orientation)
            {
                case ImGearOrientationModes.TOP_RIGHT:
                    scaleTransform2.ScaleX = -scaleTransform2.ScaleX;
                    break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    rotateTransform.Angle = 180.0;
                    break;
                case ImGearOrientationModes.BOTTOM_LEFT:
                    scaleTransform2.ScaleY = -scaleTransform2.ScaleY;
                    break;
                // The mirror is added to the group before the rotation, so X is flipped first and
                // then turned by -90 degrees.
                case ImGearOrientationModes.LEFT_TOP:
                    scaleTransform2.ScaleX = -scaleTransform2.ScaleX;
                    rotateTransform.Angle = -90.0;
                    break;
                case ImGearOrientationModes.RIGHT_TOP:
                    rotateTransform.Angle = 90.0;
                    break;
                case ImGearOrientationModes.RIGHT_BOTTOM:
                    // A new ScaleTransform has ScaleX 1, so this still gives ScaleX -1, a
                    // horizontal mirror combined with a +90 degree turn.
                    scaleTransform2 = new ScaleTransform();
                    scaleTransform2.ScaleX = -scaleTransform2.ScaleX;
                    rotateTransform.Angle = 90.0;
                    break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                    rotateTransform.Angle = -90.0;
                    break;
            }
            transformGroup.Children.Add(scaleTransform2);
            transformGroup.Children.Add(rotateTransform);
            translateTransform = new TranslateTransform();
            // Uses the unswapped destination size, because after any rotation the image's extents
            // already match the destination's orientation.
            translateTransform.X = destinationRectangle.Width / 2.0 + destinationRectangle.Left;
            translateTransform.Y = destinationRectangle.Height / 2.0 + destinationRectangle.Top;
            transformGroup.Children.Add(translateTransform);
            // Added last, so it also scales the destination offsets. For example, scale (0.5, 0.5)
            // moves a Left of 10 to 5.
            ScaleTransform scaleTransform3 = new ScaleTransform();
            scaleTransform3.ScaleX = scale.X;
            scaleTransform3.ScaleY = scale.Y;
            transformGroup.Children.Add(scaleTransform3);
            return transformGroup;
        }

        /// <summary>
        /// Hooks for drawing a bitmap (R), WPF content (S), a background (T) and, in IVD,
        /// re-transforming an already drawn bitmap (U). A device that does not override one of them
        /// silently ignores that call.
        /// </summary>
        public virtual void R(BitmapSource bitmap, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
        }
        public virtual void S(UIElement content, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
        }
        public virtual void T(IImGearBackground background)
        {
        }
        public virtual void U(Transform transform, ImGearRectangle clipRectangle, string layerName)
        {
        }
        /// <summary>
        /// The base versions of V create no image and return null.
        /// </summary>
        public virtual BitmapImage V(byte[] data, ImGearTransparency transparency)
        {
            return null;
        }
        public virtual BitmapImage V(ImGearPage page)
        {
            return null;
        }
        public virtual ImGearRectangle Q
        {
            get
            {
                return this.bounds;
            }
        }
        /// <summary>
        /// No host element unless a subclass supplies one.
        /// </summary>
        public virtual FrameworkElement W
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// There is no native handle: O returns zero and P ignores what it is given.
        /// </summary>
        public IntPtr O()
        {
            return IntPtr.Zero;
        }
        public void P(IntPtr handle)
        {
        }
        /// <summary>
        /// L and M return the same fixed constant, regardless of the actual display.
        /// </summary>
        public float L
        {
            get
            {
                return 3779.5276f;
            }
        }
        public float M
        {
            get
            {
                return 3779.5276f;
            }
        }
        /// <summary>
        /// Colour fills through J have no effect on these devices.
        /// </summary>
        public void J(System.Drawing.Color color, int x, int y, int width, int height)
        {
        }
        public virtual void X()
        {
        }
        public virtual void Y()
        {
        }
    }
    /// <summary>
    /// Device that draws onto a host Canvas. When a scrollable view is given, the view's client
    /// area sets the bounds and the clip. Every drawing method returns at once if no canvas was
    /// supplied.
    /// </summary>
    internal class IVD : HVD
    {
        private Canvas hostCanvas;
        private IImGearScrollableView scrollableView;
        public IVD(IImGearScrollableView view, Canvas canvas)
        {
            this.hostCanvas = canvas;
            this.scrollableView = view;
        }
        /// <summary>
        /// Gives inclusive bounds starting at 0,0. A view with an 800x600 client area gives Right
        /// 799, Bottom 599. Without a view, a canvas whose Width and Height are both above 0 gives
        /// the same, truncated: a width of 300.7 gives Right 299. An unsized canvas (Width is NaN
        /// until set, and NaN &gt; 0 is false) or no canvas at all gives the default rectangle.
        /// </summary>
        private static ImGearRectangle ComputeRectangle(IImGearScrollableView view, Canvas canvas)
        {
            ImGearRectangle rectangle = new ImGearRectangle();
            if (view != null)
            {
                rectangle.Right = view.ClientRectangle.Width - 1;
                rectangle.Bottom = view.ClientRectangle.Height - 1;
            }
            else if (canvas != null)
            {
                if (canvas.Width > 0.0)
                {
                    if (canvas.Height > 0.0)
                    {
                        rectangle.Right = (int)(canvas.Width - 1.0);
                        rectangle.Bottom = (int)(canvas.Height - 1.0);
                    }
                }
            }
            return rectangle;
        }
        public override BitmapImage V(byte[] data, ImGearTransparency transparency)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.CreateOptions = BitmapCreateOptions.None;
            CB(bitmapImage, new MemoryStream(data), transparency);
            return bitmapImage;
        }
        public override BitmapImage V(ImGearPage page)
        {
            BitmapImage bitmapImage = new BitmapImage();
            CB(bitmapImage, page);
            return bitmapImage;
        }
        /// <summary>
        /// Recomputed on every read, so it follows changes to the view or canvas size.
        /// </summary>
        public override ImGearRectangle Q
        {
            get
            {
                return IVD.ComputeRectangle(this.scrollableView, this.hostCanvas);
            }
        }
        public override FrameworkElement W
        {
            get
            {
                return this.hostCanvas;
            }
        }
        /// <summary>
        /// Draws on the host canvas when layerName is null. Otherwise it uses the child canvas with
        /// that name, creating and appending one if none exists. It then reuses the first Image in
        /// that canvas or adds one, and sets the bitmap, transform, clip and size on it.
        /// </summary>
        public override void R(BitmapSource bitmap, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
            if (this.hostCanvas == null)
            {
                return;
            }
            Canvas canvas = null;
            if (layerName == null)
            {
                canvas = this.hostCanvas;
            }
            else
            {
                canvas = this.FindCanvas(layerName);
                if (canvas == null)
                {
                    canvas = new Canvas();
                    if (layerName != null)
                    {
                        canvas.Name = layerName;
                    }
                    this.hostCanvas.Children.Add(canvas);
                }
            }
            // Keeps Image children and named elements, such as layer canvases, and drops
            // everything else. For example, unnamed content inserted by S is removed when a bitmap
            // is drawn to the host canvas.
            this.RemoveUnnamedChildren(canvas);
            System.Windows.Controls.Image image = FindImage(canvas);
            if (image == null)
            {
                image = new System.Windows.Controls.Image();
                canvas.Children.Add(image);
            }
            image.Source = bitmap;
            image.RenderTransform = transform;
            // Combined with the stretch that DB adds for WPF settings, this keeps the bitmap's
            // aspect ratio inside its box.
            if (scaleSettings is ImGearWpfDisplayScaleSettings)
            {
                image.Stretch = Stretch.Uniform;
            }
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            // The clip goes on the layer canvas, not the image, so it is in canvas coordinates and
            // unaffected by the image's transform.
            rectangleGeometry.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
            canvas.Clip = rectangleGeometry;
            // A 640x480 bitmap occupies 640x480 units before the transform, which matches the
            // source-pixel space that DB maps from.
            image.Width = bitmap.PixelWidth;
            image.Height = bitmap.PixelHeight;
        }
        /// <summary>
        /// Always draws on the host canvas itself, whatever the layer name. If the canvas has
        /// children, the one at index 0, where earlier S calls put their content, is removed along
        /// with every direct Image child. Named layer canvases survive, and the new content goes in
        /// at index 0.
        /// </summary>
        public override void S(UIElement content, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
            if (this.hostCanvas == null)
            {
                return;
            }
            Canvas canvas = this.hostCanvas;
            content.RenderTransform = transform;
            if ((((canvas.Children) == null ? false : canvas.Children.Count > 0)))
            {
                canvas.Children.RemoveAt(0);
                // Runs backwards so that RemoveAt does not shift the indices still to be visited;
                // hostCanvas and canvas are the same object here.
                for (int i = canvas.Children.Count - 1; i >= 0; i--)
                {
                    if (this.hostCanvas.Children[i] is System.Windows.Controls.Image)
                    {
                        this.hostCanvas.Children.RemoveAt(i);
                    }
                }
            }
            canvas.Children.Insert(0, content);
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
            canvas.Clip = rectangleGeometry;
        }
        /// <summary>
        /// A null background clears the canvas background. The colour is always opaque, and an
        /// existing solid brush of the same colour is kept rather than replaced.
        /// </summary>
        public override void T(IImGearBackground background)
        {
            if (this.hostCanvas == null)
            {
                return;
            }
            if (background == null)
            {
                this.hostCanvas.Background = null;
                return;
            }
            System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb((byte)255, background.Color.Red, background.Color.Green, background.Color.Blue);
            SolidColorBrush solidColorBrush = this.hostCanvas.Background as SolidColorBrush;
            if (solidColorBrush != null && solidColorBrush.Color == color)
            {
                return;
            }
            this.hostCanvas.Background = new SolidColorBrush(color);
        }
        /// <summary>
        /// Updates the transform and clip of a bitmap already drawn by R without loading a new one.
        /// Unlike R, it never creates a layer; it returns quietly if the layer canvas or its Image
        /// is missing.
        /// </summary>
        public override void U(Transform transform, ImGearRectangle clipRectangle, string layerName)
        {
            if (this.hostCanvas == null)
            {
                return;
            }
            Canvas canvas = null;
            if (layerName == null)
            {
                canvas = this.hostCanvas;
            }
            else
            {
                canvas = this.FindCanvas(layerName);
            }
            if (canvas == null)
            {
                return;
            }
            System.Windows.Controls.Image image = FindImage(canvas);
            if (image == null)
            {
                return;
            }
            image.RenderTransform = transform;
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
            canvas.Clip = rectangleGeometry;
        }

        public Canvas FB
        {
            get
            {
                return this.hostCanvas;
            }
        }

        /// <summary>
        /// Removes every host child that is not a Canvas with a non-empty Name, so only named layer
        /// canvases remain. It then clips the host to the view's client rectangle, or clears the
        /// clip when there is no view.
        /// </summary>
        public override void X()
        {
            int i;
            if (this.hostCanvas == null)
            {
                return;
            }
            for (i = 0; i < this.hostCanvas.Children.Count; i++)
            {
                if (this.hostCanvas.Children[i] is System.Windows.Controls.Image || !(this.hostCanvas.Children[i] is Canvas) || string.IsNullOrEmpty((this.hostCanvas.Children[i] as Canvas).Name))
                {
                    this.hostCanvas.Children.RemoveAt(i);
                    // Steps back so the element that shifted into slot i is checked as well.
                    i--;
                }
            }
            if (this.scrollableView == null)
            {
                this.hostCanvas.Clip = null;
                return;
            }
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            ImGearRectangle clientRectangle = this.scrollableView.ClientRectangle;
            rectangleGeometry.Rect = new Rect(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, clientRectangle.Height);
            this.hostCanvas.Clip = rectangleGeometry;
        }
        /// <summary>
        /// Removes every Canvas child, named or not, including subclasses of Canvas, and leaves
        /// other elements in place.
        /// </summary>
        public override void Y()
        {
            if (this.hostCanvas == null)
            {
                return;
            }
            for (int i = 0; i < this.hostCanvas.Children.Count; i++)
            {
                if (this.hostCanvas.Children[i] is Canvas)
                {
                    this.hostCanvas.Children.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Linear search of the host's children whose exact type is Canvas, so subclasses are
        /// skipped; the first ordinal name match wins. The null-name branch returns the first such
        /// canvas whose first child is an Image. R and U only call this with non-null names.
        /// </summary>
        private Canvas FindCanvas(string name)
        {
            Canvas retVal = null;
            Canvas canvas = null;
            foreach (UIElement uiPgesElement in this.hostCanvas.Children)
            {
                if (uiPgesElement.GetType() == typeof(Canvas))
                {
                    canvas = uiPgesElement as Canvas;
                    if (name == null)
                    {
                        if (canvas.Children[0] is System.Windows.Controls.Image)
                        {
                            retVal = canvas;
                            break;
                        }

                        continue;
                    }

                    if (string.CompareOrdinal(canvas.Name, name) == 0)
                    {
                        retVal = canvas;
                        break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Returns the first direct child whose exact type is Image, or null; nested canvases are
        /// not searched.
        /// </summary>
        private static System.Windows.Controls.Image FindImage(Canvas canvas)
        {
            System.Windows.Controls.Image retVal = null;
            foreach (UIElement uIElement in canvas.Children)
            {
                if (uIElement.GetType() == typeof(System.Windows.Controls.Image))
                {
                    retVal = (uIElement as System.Windows.Controls.Image);
                    break;
                }
            }
            return retVal;
        }
        private void RemoveUnnamedChildren(Canvas canvas)
        {
            // Walks backwards so removals do not disturb the remaining indices. It keeps Images
            // and any FrameworkElement with a non-empty Name.
            for (int i = canvas.Children.Count - 1; i > -1; i--)
            {
                UIElement uIElement = canvas.Children[i];
                if (!(uIElement is System.Windows.Controls.Image) && !(uIElement is FrameworkElement && !string.IsNullOrEmpty((uIElement as FrameworkElement).Name)))
                {
                    canvas.Children.RemoveAt(i);
                }
            }
        }
    }
    /// <summary>
    /// Device that renders into a BitmapImage given at construction rather than into a visual tree;
    /// R and U do nothing here.
    /// </summary>
    internal class JVD : HVD
    {
        private BitmapImage targetImage;
        public JVD(ImGearRectangle bounds, BitmapImage image) : base(bounds)
        {
            this.targetImage = image;
        }
        /// <summary>
        /// Loads the data into the target image and returns that same instance; returns null when
        /// no target image was given.
        /// </summary>
        public override BitmapImage V(byte[] data, ImGearTransparency transparency)
        {
            if (this.targetImage != null)
            {
                CB(this.targetImage, new MemoryStream(data), transparency);
                return this.targetImage;
            }
            return null;
        }
        public override BitmapImage V(ImGearPage page)
        {
            if (this.targetImage != null)
            {
                CB(this.targetImage, page);
                return this.targetImage;
            }
            return null;
        }
        public override void R(BitmapSource bitmap, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
        }
        /// <summary>
        /// Maps the content's top-left and bottom-right corners through the transform to get the
        /// output size. If the rounded aspect ratio differs from the content's, a quarter turn is
        /// assumed and the sides are swapped. Example: 200x100 content under a 90 degree turn with
        /// scale 2 maps to a 200x400 box. Its ratio is 0.5 against 2.0, so the size becomes
        /// 400x200.
        /// </summary>
        public override void S(UIElement content, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string layerName)
        {
            System.Windows.Point point = transform.Transform(new System.Windows.Point(0.0, 0.0));
            System.Windows.Point point2 = transform.Transform(new System.Windows.Point(content.RenderSize.Width, content.RenderSize.Height));
            double num = Math.Abs(point2.X - point.X);
            double num2 = Math.Abs(point2.Y - point.Y);
            if (Math.Round(content.RenderSize.Width / content.RenderSize.Height, 2) != Math.Round(num / num2, 2))
            {
                double num3 = num;
                num = num2;
                num2 = num3;
            }

            // Replaces the given transform with a pure scale, 2 by 2 in the example. Measure and
            // Arrange at the current size give the content a valid layout before it is rasterized.
            content.RenderTransform = new ScaleTransform(num / content.RenderSize.Width, num2 / content.RenderSize.Height);
            content.Measure(new System.Windows.Size(content.RenderSize.Width, content.RenderSize.Height));
            content.Arrange(new Rect(0.0, 0.0, content.RenderSize.Width, content.RenderSize.Height));
            // The int casts truncate the size, so 400.6 becomes 400.
            BitmapRasterizer nVD = new BitmapRasterizer((int)num, (int)num2);
            nVD.Draw(content, null);
            BmpBitmapEncoder bmpBitmapEncoder = new BmpBitmapEncoder();
            MemoryStream memoryStream = new MemoryStream();
            bmpBitmapEncoder.Frames.Add(BitmapFrame.Create(nVD.Bitmap));
            bmpBitmapEncoder.Save(memoryStream);
            memoryStream.Seek(0L, SeekOrigin.Begin);
            // Encoded as BMP and rewound before loading into the target image; the null
            // transparency means no colour is keyed out.
            CB(this.targetImage, memoryStream, null);
        }
        public override void U(Transform transform, ImGearRectangle clipRectangle, string layerName)
        {
        }
    }
}
