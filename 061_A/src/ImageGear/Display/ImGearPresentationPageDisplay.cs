/*
 * Wraps an ImGearPageDisplay as a WPF DependencyObject: nine dependency properties are bound to
 * the wrapped display's properties, and drawing, scrolling, zooming and LUT calls are forwarded to
 * it. DrawToCanvas and DrawToBitmapImage wrap their target in a device object and go through
 * DrawToDevice. DrawToDevice asks the wrapped display for layout rectangles, rescales them for
 * native-resolution output and draws the background. It then renders a vector or raster page and
 * finally the annotations. Annotation drawing and hit tests go through one static controller
 * shared by all instances, and Export renders the page through a second instance onto a canvas,
 * then rasterizes it into a new raster page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageGear.Core;
using A;
using ImageGear.ART;
using ImageGear.Display;
using System.Reflection;


namespace ImageGear.Display
{
    /// <summary>
    /// Derives from DependencyObject so its page and LUT settings can take part in WPF data
    /// binding. Nearly all state lives in m_PageDisplay, and the dependency properties mirror it
    /// through bindings rather than keeping separate values.
    /// </summary>
    public sealed class ImGearPresentationPageDisplay : DependencyObject, IImGearPageDisplay, System.ICloneable
    {
        /// <summary>
        /// Stays false for every instance the public constructors create. Only Export sets it true
        /// on its temporary display, which makes the raster and vector draw paths skip the
        /// ImGearLicense.G and ImGearLicense.H calls.
        /// </summary>
        private bool m_blnClientRendering = false;

        #region Private Members
        /// <summary>
        /// The wrapped display that does the layout math and holds page, LUT, channel and scroll
        /// state. Every constructor assigns it before SetDisplayBindings runs, because the bindings
        /// and event subscriptions use it as their source.
        /// </summary>
        private ImGearPageDisplay m_PageDisplay;
        /// <summary>
        /// Copied from renderSettings.ForceRasterize at the start of DrawToDevice when settings are
        /// given, and passed to both hit-test calls. A draw with null settings keeps the value from
        /// the previous draw.
        /// </summary>
        private bool m_blnIsRenderSettingsTransparencyColorSet = false;
        /// <summary>
        /// Static, so one controller serves every instance. It is set in the static constructor and
        /// can be replaced through AnnotationController, which affects all displays at once.
        /// </summary>
        private static IAnnotationController m_AnnotationController;
        /// <summary>
        /// Memory budget that GetStripHeight divides down to the number of rows that fit in one
        /// strip.
        /// </summary>
        private const int MAX_MEMORY_DIB_INTERNAL = 4194304;
        
        #region Dependency Properties

        /// <summary>
        /// DependencyProperty for the Page.
        /// </summary>
        public static readonly DependencyProperty PageProperty = System.Windows.DependencyProperty.Register(
        A.RXD.B(250), typeof(ImGearPage), typeof(ImGearPresentationPageDisplay), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the ARTPage.
        /// </summary>
        public static readonly DependencyProperty ARTPageProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(259), typeof(ImGearAnnotationPage), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the Channels.
        /// </summary>
        public static readonly DependencyProperty ChannelsProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(322), typeof(ImGearDisplayChannels),
            typeof(ImGearPresentationPageDisplay), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the DICOMSettings.
        /// </summary>
        public static readonly DependencyProperty DICOMDisplaySettingsProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(281), typeof(IImGearDICOMDisplaySettings), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the LUTApplied.
        /// </summary>
        public static readonly DependencyProperty LUTProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(274), typeof(ImGearMultichannelLUT), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the Orientation.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(339), typeof(IImGearOrientation),
            typeof(ImGearPresentationPageDisplay), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        /// <summary>
        /// DependencyProperty for the Contrast.
        /// </summary>
        public static readonly DependencyProperty ContrastProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(362), typeof(double), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata(1.0));

        /// <summary>
        /// DependencyProperty for the Brightness.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(379), typeof(double), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata(0.0));

        /// <summary>
        /// DependencyProperty for the Gamma.
        /// </summary>
        public static readonly DependencyProperty GammaProperty = System.Windows.DependencyProperty.Register(
            A.RXD.B(400), typeof(double), typeof(ImGearPresentationPageDisplay),
            new System.Windows.PropertyMetadata(1.0));
        #endregion
        /// <summary>
        /// Backing delegate for LUTUpdated; it is changed only through the CompareExchange loops in
        /// the event accessors.
        /// </summary>
        private EventHandler m_LUTUpdated;
        /// <summary>
        /// Exposed as ResizeFactor. DrawToDevice multiplies the annotation render threshold by it,
        /// and it is passed to every annotation controller call; the default of 1.0 leaves the
        /// threshold unchanged.
        /// </summary>
        private double m_dblTempDPI = 1.0d;

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Runs once before the first instance or static member is used, so the mark renderer on
        /// ImGearARTPage and the annotation controller are in place before any draw or hit test.
        /// </summary>
        static ImGearPresentationPageDisplay()
        {
            // Assigns a static property of ImGearARTPage, so it takes effect for all annotation
            // pages, not only those shown through this class.
            ImageGear.ART.ImGearARTPage.MarkRenderer = new WpfMarkRenderer();
            m_AnnotationController = new WpfAnnotationController();
            ImGearPresentation.Initialize();
        }

        /// <summary>
        /// Every constructor follows the same order: create or take the wrapped display, set its
        /// background mode to NONE, then bind the dependency properties to it. This one also passes
        /// a file path to the wrapped display.
        /// </summary>
        internal ImGearPresentationPageDisplay(ImGearPage page, string filePath)
            : base()
        {
            m_PageDisplay = new ImGearPageDisplay(page, filePath);
            // With the mode at NONE, DrawBackground and ApplyBackground draw nothing until a
            // caller sets BEYOND_IMAGE or UNDER_IMAGE on the layout background.
            m_PageDisplay.Background.Mode = ImGearBackgroundModes.NONE;
            SetDisplayBindings();
        }

        /// <summary>
        /// Builds the wrapped display with both the page and its annotation page, which the ARTPage
        /// property then reads back through its two-way binding.
        /// </summary>
        public ImGearPresentationPageDisplay(ImGearPage page, ImGearAnnotationPage artPage)
            : base()
        {
            m_PageDisplay = new ImGearPageDisplay(page, artPage);
            m_PageDisplay.Background.Mode = ImGearBackgroundModes.NONE;
            SetDisplayBindings();
        }

        /// <summary>
        /// No annotation page is given; DrawToDevice then draws annotations only if the wrapped
        /// display has an ART page or an internal one of its own.
        /// </summary>
        public ImGearPresentationPageDisplay(ImGearPage page)
            : base()
        {
            m_PageDisplay = new ImGearPageDisplay(page);
            m_PageDisplay.Background.Mode = ImGearBackgroundModes.NONE;
            SetDisplayBindings();
        }

        /// <summary>
        /// Parameterless form used by Clone and Export, which fill in the page state after
        /// construction.
        /// </summary>
        public ImGearPresentationPageDisplay() : base()
        {
            m_PageDisplay = new ImGearPageDisplay();
            m_PageDisplay.Background.Mode = ImGearBackgroundModes.NONE;
            SetDisplayBindings();
        }

        /// <summary>
        /// Adopts an existing wrapped display instead of creating one. A null argument falls back
        /// to a fresh display, so m_PageDisplay is non-null afterwards.
        /// </summary>
        internal ImGearPresentationPageDisplay(ImGearPageDisplay imgDisplay)
        {
            if (imgDisplay != null)
                m_PageDisplay = imgDisplay;
            else
                m_PageDisplay = new ImGearPageDisplay();
            m_PageDisplay.Background.Mode = ImGearBackgroundModes.NONE;
            SetDisplayBindings();

            if (imgDisplay != null)
            {
                m_PageDisplay.m_DoPrint = imgDisplay.m_DoPrint;
                m_PageDisplay.renderState = imgDisplay.renderState;
                m_PageDisplay.channels = imgDisplay.channels;
                m_PageDisplay.m_dicomDisplaySettings = imgDisplay.m_dicomDisplaySettings;
                m_PageDisplay.m_defaultLayout = imgDisplay.m_defaultLayout;
                m_PageDisplay.artpage = imgDisplay.artpage;
                m_PageDisplay.page = imgDisplay.page;
                m_PageDisplay.savedGraphicsPageUnit = imgDisplay.savedGraphicsPageUnit;
                m_PageDisplay.interpolationSelector = imgDisplay.interpolationSelector;
                m_PageDisplay.m_raster_lut = imgDisplay.m_raster_lut;
                m_PageDisplay.m_displaySettingsUniqueString = imgDisplay.m_displaySettingsUniqueString;
                m_PageDisplay.m_scrollInfo = imgDisplay.m_scrollInfo;
                m_PageDisplay.drawnImageBounds = imgDisplay.drawnImageBounds;
            }
        }
        #endregion

        #region Private Methods & Event Handling

        /// <summary>
        /// Binds each dependency property to the wrapped display, using the same A.RXD.B value as
        /// both the registered property name and the binding path, so a property and its source
        /// path must change together. Seven bindings are TwoWay, so setting Page, ARTPage, LUT,
        /// DICOMDisplaySettings, Contrast, Brightness or Gamma here writes into m_PageDisplay.
        /// Channels and Orientation are OneWay and read-only.
        /// </summary>
        private void SetDisplayBindings()
        {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            binding.Source = m_PageDisplay;
            binding.Path = new System.Windows.PropertyPath(A.RXD.B(250), new object[0]);
            binding.Mode = System.Windows.Data.BindingMode.TwoWay;
            // ClearValue drops any local value first, so the binding decides the property's value
            // rather than an earlier SetValue.
            ClearValue(PageProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase1 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, PageProperty, (System.Windows.Data.BindingBase)binding);
            System.Windows.Data.Binding binding2 = new System.Windows.Data.Binding();
            binding2.Source = m_PageDisplay;
            binding2.Path = new System.Windows.PropertyPath(A.RXD.B(259), new object[0]);
            binding2.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(ARTPageProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase2 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, ARTPageProperty, (System.Windows.Data.BindingBase)binding2);
            System.Windows.Data.Binding binding3 = new System.Windows.Data.Binding();
            binding3.Source = m_PageDisplay;
            binding3.Path = new System.Windows.PropertyPath(A.RXD.B(274), new object[0]);
            binding3.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(LUTProperty);
            System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, LUTProperty, (System.Windows.Data.BindingBase)binding3);
            System.Windows.Data.Binding binding4 = new System.Windows.Data.Binding();
            binding4.Source = m_PageDisplay;
            binding4.Path = new System.Windows.PropertyPath(A.RXD.B(281), new object[0]);
            binding4.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(DICOMDisplaySettingsProperty);
            System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, DICOMDisplaySettingsProperty, (System.Windows.Data.BindingBase)binding4);
            System.Windows.Data.Binding binding5 = new System.Windows.Data.Binding();
            binding5.Source = m_PageDisplay;
            binding5.Path = new System.Windows.PropertyPath(A.RXD.B(322), new object[0]);
            // OneWay because Channels has only a getter here; the value flows from the wrapped
            // display to this object and never back.
            binding5.Mode = System.Windows.Data.BindingMode.OneWay;
            ClearValue(ChannelsProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase3 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, ChannelsProperty, (System.Windows.Data.BindingBase)binding5);
            System.Windows.Data.Binding binding6 = new System.Windows.Data.Binding();
            binding6.Source = m_PageDisplay;
            binding6.Path = new System.Windows.PropertyPath(A.RXD.B(339), new object[0]);
            binding6.Mode = System.Windows.Data.BindingMode.OneWay;
            ClearValue(OrientationProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase4 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, OrientationProperty, (System.Windows.Data.BindingBase)binding6);
            System.Windows.Data.Binding binding7 = new System.Windows.Data.Binding();
            binding7.Source = m_PageDisplay;
            binding7.Path = new System.Windows.PropertyPath(A.RXD.B(362), new object[0]);
            binding7.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(ContrastProperty);
            System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, ContrastProperty, (System.Windows.Data.BindingBase)binding7);
            System.Windows.Data.Binding binding8 = new System.Windows.Data.Binding();
            binding8.Source = m_PageDisplay;
            binding8.Path = new System.Windows.PropertyPath(A.RXD.B(379), new object[0]);
            binding8.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(BrightnessProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase5 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, BrightnessProperty, (System.Windows.Data.BindingBase)binding8);
            System.Windows.Data.Binding binding9 = new System.Windows.Data.Binding();
            binding9.Source = m_PageDisplay;
            binding9.Path = new System.Windows.PropertyPath(A.RXD.B(400), new object[0]);
            binding9.Mode = System.Windows.Data.BindingMode.TwoWay;
            ClearValue(GammaProperty);
            System.Windows.Data.BindingExpressionBase bindingExpressionBase6 = System.Windows.Data.BindingOperations.SetBinding((DependencyObject)this, GammaProperty, (System.Windows.Data.BindingBase)binding9);
            // Removing before adding keeps at most one subscription per handler even if this
            // method runs again on the same wrapped display, so each scroll raises the forwarded
            // event once.
            m_PageDisplay.PageScrolled -= new System.EventHandler(m_PageDisplay_PageScrolled);
            m_PageDisplay.PageScrolled += new System.EventHandler(m_PageDisplay_PageScrolled);
            m_PageDisplay.ScrollChanged -= new ImageGear.Display.ImGearScrollChangedEventHandler(m_PageDisplay_ScrollChanged);
            m_PageDisplay.ScrollChanged += new ImageGear.Display.ImGearScrollChangedEventHandler(m_PageDisplay_ScrollChanged);
        }

        /// <summary>
        /// Re-raises the wrapped display's scroll event with this object as the sender and the
        /// original arguments.
        /// </summary>
        private void m_PageDisplay_ScrollChanged(object sender, ImageGear.Display.ImGearScrollChangedEventArgs e)
        {
            OnScrollChanged(e);
        }

        /// <summary>
        /// Forwards the older PageScrolled notification the same way.
        /// </summary>
        private void m_PageDisplay_PageScrolled(object sender, EventArgs e)
        {
            OnPageScrolled(e);
        }

        /// <summary>
        /// Internal static access to the shared controller; a new value is used by the next draw or
        /// hit test on any instance.
        /// </summary>
        internal static IAnnotationController AnnotationController
        {
            get { return m_AnnotationController; }
            set { m_AnnotationController = value; }
        }

        /// <summary>
        /// Makes a new default instance, whose constructor binds it to its own fresh wrapped
        /// display, then copies the state across with CopyFrom. Event subscribers, ResizeFactor and
        /// the client-rendering flag are not carried over, so the clone starts with no handlers, a
        /// factor of 1.0 and the flag false.
        /// </summary>
        public ImGearPresentationPageDisplay Clone()
        {
            ImGearPresentationPageDisplay pageDisplay = new ImGearPresentationPageDisplay();
            pageDisplay.m_PageDisplay.CopyFrom(m_PageDisplay);
            return pageDisplay;
        }

        /// <summary>
        /// Convenience overload: null render settings make DrawToDevice use a default
        /// ImGearRenderSettings.
        /// </summary>
        public void DrawToCanvas(IImGearScrollableView pageView, System.Windows.Controls.Canvas canvas)
        {
            DrawToCanvas(pageView, canvas, (ImGearRenderSettings)null);
        }

        public void DrawToBitmapImage(IImGearScrollableView pageView, System.Windows.Media.Imaging.BitmapImage bitmapImage)
        {
            DrawToBitmapImage(pageView, bitmapImage, (ImGearRenderSettings)null);
        }

        /// <summary>
        /// Wraps the view and canvas in an IVD device and renders through DrawToDevice. Because the
        /// device is an IVD, DrawAnnotations will draw annotations on it when the settings ask for
        /// them.
        /// </summary>
        public void DrawToCanvas(IImGearScrollableView pageView, System.Windows.Controls.Canvas canvas, ImGearRenderSettings renderSettings)
        {
            IVD canvasDevice = new IVD(pageView, canvas);
            DrawToDevice(pageView, canvasDevice, renderSettings, false);
        }

        /// <summary>
        /// Draws with no scrollable view, so DrawToDevice takes its client bounds from the layout
        /// clip rectangle or from the device instead of from a view.
        /// </summary>
        public void DrawToCanvas(System.Windows.Controls.Canvas canvas, ImGearRenderSettings renderSettings)
        {
            DrawToCanvas(null, canvas, renderSettings);
        }

        /// <summary>
        /// Draws into a BitmapImage through a JVD device. DrawAnnotations acts only on IVD devices,
        /// so this path draws the image without annotations.
        /// </summary>
        public void DrawToBitmapImage(IImGearScrollableView pageView, System.Windows.Media.Imaging.BitmapImage bitmapImage, ImGearRenderSettings settings)
        {
            ImGearRectangle clientRectangle = new ImGearRectangle();
            // Only Right and Bottom are taken from the view; the origin keeps its default. With no
            // view the whole rectangle stays at its default.
            if (pageView != null)
            {
                clientRectangle.Right = pageView.ClientRectangle.Right;
                clientRectangle.Bottom = pageView.ClientRectangle.Bottom;
            }
            JVD clientDevice = new JVD(clientRectangle, bitmapImage);
            ImGearRasterPage pageDrawn = DrawToDevice(pageView, clientDevice, settings, false);
        }

        /// <summary>
        /// Hit-tests annotations on a canvas by passing the point, offsets and DPI factor to the
        /// controller's C method. The transparency flag comes from the most recent DrawToDevice
        /// call, so drawing first keeps the test in step with what is shown.
        /// </summary>
        public int HitTestCanvas(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, Canvas context, int offsetLeft, int offsetTop)
        {
            IVD canvasDevice = new IVD(pageView, context);
            return m_AnnotationController.C(devicePoint, pageView, m_PageDisplay, canvasDevice, offsetLeft, offsetTop, m_blnIsRenderSettingsTransparencyColorSet, m_dblTempDPI);
        }

        /// <summary>
        /// Same inputs as HitTestCanvas but routed to the controller's D method; internal, so only
        /// code in this assembly can call it.
        /// </summary>
        internal int AnnotationHitTestCanvas(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, Canvas context, int offsetLeft, int offsetTop)
        {
            IVD canvasDevice = new IVD(pageView, context);
            return m_AnnotationController.D(devicePoint, pageView, m_PageDisplay, canvasDevice, offsetLeft, offsetTop, m_blnIsRenderSettingsTransparencyColorSet, m_dblTempDPI);
        }

        /// <summary>
        /// Scales a rectangle in place by pScale. The width is read before Left moves, and Right is
        /// then placed from the new Left. With pScale.X 2, Left 10 and Width 100: tempWidth is 200,
        /// Left becomes 20, and Right becomes (int)(20 + 200 - 1) = 219.
        /// </summary>
        private void ApplyExportFitToRectangleTransform(ref ImGearRectangle destRect, System.Windows.Point pScale)
        {
            //Account for the scaling caused by the resolution and apply to the rectangle.
            double tempWidth = destRect.Width * pScale.X;
            // The int cast truncates toward zero, so a scaled Left of 12.7 becomes 12.
            destRect.Left = (int)(destRect.Left * pScale.X);
            destRect.Right = (int)(destRect.Left + tempWidth - 1);

            // The vertical pass repeats the horizontal one with pScale.Y, again reading Height
            // before Top is changed.
            double tempHeight = destRect.Height * pScale.Y;
            destRect.Top = (int)(destRect.Top * pScale.Y);
            destRect.Bottom = (int)(destRect.Top + tempHeight - 1);

            return;
        }

        private ImGearRectangle GetAdjustedRectangle(ImGearDisplayScaleSettings scaleSettings, IImGearRectangle rect, ImGearColorSpace colorSpace)
        {
            return new ImGearRectangle(rect);
        }

        /// <summary>
        /// Works out how many output rows go in one strip so a strip stays within
        /// MAX_MEMORY_DIB_INTERNAL. lineSize comes from BK.DB, given the page's color space, its
        /// channel depths and the interpolation choices for the layout's anti-alias and resample
        /// settings.
        /// </summary>
        private int GetStripHeight(ref ImGearRectangle rect, ref DisplayLayout layoutInfo)
        {
            int stripHeight;
            int lineSize = BK.DB(m_PageDisplay.page.DIB.ColorSpace, m_PageDisplay.page.DIB.ChannelDepths,
                m_PageDisplay.interpolationSelector.GetInterpolationOptions(m_PageDisplay.page.DIB, layoutInfo.AntiAlias, layoutInfo.ColorAntiAlias), m_PageDisplay.interpolationSelector.GetScaleMode(layoutInfo.Resample));

            // Evaluated left to right with integer division, so each division truncates; a wide
            // rectangle or a large lineSize can bring the result down to zero before the clamps
            // below.
            stripHeight = MAX_MEMORY_DIB_INTERNAL * BK.A / lineSize / rect.Width;
                    
            // Clamped into 1..rect.Height. At least one row per strip lets the loop in
            // DrawRasterStrips advance, and no strip is taller than the area: with rect.Height 300
            // and a computed 5000 the result is 300, a single strip.
            if (stripHeight < 1)
                stripHeight = 1;
            if (stripHeight > rect.Height)
                stripHeight = rect.Height;

            return stripHeight;
        }

        /// <summary>
        /// Renders the raster in horizontal strips into one BitmapRasterizer buffer that covers the whole
        /// target, then hands that buffer to the device once at the end. It always returns null.
        /// </summary>
        private ImGearRasterPage DrawRasterStrips(MBB device, ImGearRenderSettings renderSettings, ref DisplayLayout layoutInfo, ref ImGearRectangle imageRect, ref ImGearRectangle fullImageRect, ref ImGearRectangle adjustedRect, ref ImGearRectangle clientBounds, System.Windows.Media.Transform transform, bool skipOutput)
        {
            ImGearRasterPage pageDrawn = null;
            HVD clientDevice = (device as HVD);

            // Only an ImGearWpfDisplayScaleSettings instance switches the strips to the page's
            // source rectangle; native or null settings use adjustedRect.
            bool isWpfScale = false;
            if (renderSettings.ImageScaleSettings != null && renderSettings.ImageScaleSettings is ImGearWpfDisplayScaleSettings)
                isWpfScale = true;

            ImGearRectangle sourceRect = new ImGearRectangle();
            sourceRect.CopyFrom(layoutInfo.ImageRectangle);
            // The strip rectangle and the rasterizer size follow the same choice, so the strips
            // cover exactly the buffer created below.
            ImGearRectangle stripRect = new ImGearRectangle(isWpfScale ? sourceRect : adjustedRect);

            int bottom = stripRect.Bottom;
            int stripHeight = stripRect.Height;

            clientDevice.X();

            // When skipOutput is true, stripHeight stays the full rectangle height and the loop
            // below runs once.
            if (!skipOutput)
                //Get the strip height from the total rectangle.
                stripHeight = GetStripHeight(ref stripRect, ref layoutInfo);

            BitmapRasterizer DIB_nvd;
            if (isWpfScale)
                DIB_nvd = new BitmapRasterizer(sourceRect.Width, sourceRect.Height);
            else
                DIB_nvd = new BitmapRasterizer(adjustedRect.Width, adjustedRect.Height);

            System.Windows.Media.TranslateTransform offset = new System.Windows.Media.TranslateTransform();

            ImGearRectangle intersectRect = new ImGearRectangle(imageRect);
            // A new render request is made on each call, with a band rectangle equal to
            // adjustedRect shifted by the image rectangle's origin. DrawRasterPage sets the
            // request back to null before building its own image.
            m_PageDisplay.renderState.Request = new ImageRenderer.RenderRequest();
            m_PageDisplay.renderState.Request.Band.Rectangle = new ImGearRectangle(adjustedRect);
            m_PageDisplay.renderState.Request.Band.Rectangle.Offset(intersectRect.Left, intersectRect.Top);

            intersectRect.Offset(intersectRect.Left, intersectRect.Top);

            bool needToDraw = m_PageDisplay.renderState.Request.Band.Rectangle.Intersect(intersectRect);

            // Band.Height starts at the strip height and is reduced only for a final, shorter
            // strip.
            m_PageDisplay.renderState.Request.Band.Height = stripHeight;
            // Starting one strip above the top lets the loop offset first and then draw. With Top
            // 0, Bottom 99 and stripHeight 40, the rectangle starts at -40..-1. The loop draws
            // 0..39, then 40..79, then 80..119 trimmed to 80..99 with a band height of 20, and
            // stops because Bottom equals 99.
            stripRect.Top -= stripHeight;
            stripRect.Bottom = stripRect.Top + stripHeight - 1;

            while (stripRect.Bottom < bottom)
            {
                stripRect.Offset(0, stripHeight);

                // The last strip is trimmed so it ends at the original bottom, and the band height
                // shrinks by the same number of rows.
                if (stripRect.Bottom > bottom)
                {
                    m_PageDisplay.renderState.Request.Band.Height -= stripRect.Bottom - bottom;
                    stripRect.Bottom = stripRect.Top + m_PageDisplay.renderState.Request.Band.Height - 1;
                }

                // Each call builds one band of the image. With WPF scaling the source rectangle is
                // also used as the destination; otherwise imageRect is.
                m_PageDisplay.renderState.BuildImage(m_PageDisplay.page.DIB, sourceRect, isWpfScale ? sourceRect : imageRect,
                    stripRect, m_PageDisplay.interpolationSelector.GetInterpolationOptions(m_PageDisplay.page.DIB, layoutInfo.AntiAlias, layoutInfo.ColorAntiAlias),
                    m_PageDisplay.interpolationSelector.GetScaleMode(layoutInfo.Resample), (int)device.L, (int)device.M);
                // The page's display LUT is used when the page is a raster page; for other pages
                // it stays null.
                ImGearLUT imGearLUT = null;
                if (m_PageDisplay.page is ImGearRasterPage)
                    imGearLUT = ((ImGearRasterPage)m_PageDisplay.page).DisplaySummaryLUT;

                BK imD = null;
                // 32-bit pages for which IsThisPageArt is true try the IS.F path first and draw in
                // the CieLabD50 color space. If IS.F gives null, the IS.E path below runs instead.
                if (m_PageDisplay.IsThisPageArt())
                    if (m_PageDisplay.page.DIB.BitDepth == 32)
                    {
                        imD = IS.F(m_PageDisplay.renderState, imGearLUT, m_PageDisplay.m_raster_lut, m_PageDisplay.channels);
                        if (imD != null)
                            DIB_nvd.Draw(imD.M, imD.V, imD.W, new ImGearColorSpace(ImGearColorSpaceIDs.CieLabD50), (int)offset.Y);
                    }
                // Path for every other page, and for art pages where IS.F produced nothing. It
                // also takes the layout background color and, for raster pages, the page's color
                // profile; nothing is drawn for the strip when imD.T() is true.
                if (imD == null)
                {
                    ImGearColorProfile imProfile = (m_PageDisplay.page is ImGearRasterPage) ? ((ImGearRasterPage)m_PageDisplay.page).ColorProfile : null;
                    imD = IS.E(m_PageDisplay.renderState, imGearLUT, m_PageDisplay.m_raster_lut, layoutInfo.Background.Color, m_PageDisplay.channels, imProfile);

                    if (!imD.T())
                        DIB_nvd.Draw(imD.M, (int)offset.Y, m_PageDisplay.page.Transparency);
                }

                // Band position and vertical draw offset advance together, so strip n is drawn n ×
                // stripHeight rows down in the shared buffer.
                m_PageDisplay.renderState.Request.Band.Position += stripHeight;
                offset.Y += stripHeight;
            }

            // With skipOutput the strips are built but nothing is sent to the device.
            if (!skipOutput)
            {
                DIB_nvd.Clear();
                // Only Export's temporary display sets m_blnClientRendering, so for normal
                // displays the buffer passes through ImGearLicense.G and ImGearLicense.H before
                // output.
                if (!m_blnClientRendering)
                {
                    ImGearLicense.G(false);
                    object licensed = ImGearLicense.H(DIB_nvd);
                }
                clientDevice.R(DIB_nvd.Bitmap, transform,
                    renderSettings.ImageScaleSettings,
                    clientBounds,
                    m_PageDisplay.Name);
            }

            return pageDrawn;
        }

        /// <summary>
        /// Only the BEYOND_IMAGE bit of the default layout's background mode matters here, and only
        /// pages that report NeedsBackground get it; with the constructors' NONE mode nothing is
        /// drawn.
        /// </summary>
        private void ApplyBackground(HVD device)
        {
            if ((m_PageDisplay.m_defaultLayout.Background.Mode & ImGearBackgroundModes.BEYOND_IMAGE) != 0)
            {
                if (m_PageDisplay.page.NeedsBackground())
                    device.T(m_PageDisplay.Background);
            }
        }

        /// <summary>
        /// The two flags are tested separately. A mode with both BEYOND_IMAGE and UNDER_IMAGE draws
        /// the page background around the image first and then the window background under it.
        /// </summary>
        private void DrawBackground(MBB device, ref DisplayLayout layoutInfo, ref ImGearRectangle backgroundRect, ref ImGearRectangle backgroundTRect)
        {
            //Drawing the background rect.
            if ((m_PageDisplay.m_defaultLayout.Background.Mode & ImGearBackgroundModes.BEYOND_IMAGE) != 0)
                if (m_PageDisplay.page.NeedsBackground())
                    m_PageDisplay._Draw_DrawPageBackground(device, layoutInfo, layoutInfo.Background.Color, backgroundRect, backgroundTRect);
            //Drawing the opaque background.
            if ((m_PageDisplay.m_defaultLayout.Background.Mode & ImGearBackgroundModes.UNDER_IMAGE) != 0)
                if (m_PageDisplay.page.NeedsBackground())
                    m_PageDisplay._Draw_DrawWindowBackground(device, layoutInfo.Background.Color, backgroundTRect);
        }

        /// <summary>
        /// Renders a vector page. It builds a GVD device for the clip rectangle and combined
        /// orientation and lets the page apply its options to it. It then outputs either the page's
        /// WPF content or a bitmap of the device buffer. Nothing happens when
        /// renderSettings.DrawImage is false.
        /// </summary>
        private void DrawVectorPage(IImGearScrollableView pageView, MBB device, ImGearRenderSettings renderSettings, ref DisplayLayout layoutInfo, ref System.Windows.Point imageScale, ref ImGearRectangle clipRect, ref ImGearRectangle backgroundRect, ref ImGearRectangle backgroundTRect)
        {
            if (renderSettings.DrawImage)
            {
                HVD clientDevice = (device as HVD);

                // Combining the layout orientation with the page's own orientation gives the
                // single mode that both the GVD device and the ImGearLicense.H call use.
                ImGearOrientation orientation = ImGearOrientation.Combine(m_PageDisplay.m_defaultLayout.Orientation, m_PageDisplay.page.Orientation);
                ImGearOrientationModes orientationMode = orientation.Value;
                GVD vectorDevice = new GVD(device, clipRect, orientationMode);
                
                //Added for image scaling to the canvas visual layer.
                vectorDevice.ScaleSettings = renderSettings.ImageScaleSettings;

                ImGearVectorPage vectorPage = (ImGearVectorPage)m_PageDisplay.page;
                System.Windows.Media.TransformGroup transformGroup = new System.Windows.Media.TransformGroup();
                vectorDevice.BB = vectorPage.ClearDocument();

                // With a view, the device covers the area from the origin to backgroundRect's
                // bottom-right corner and takes its colors from the layout background. Y is true
                // only when the background mode is not NONE, and a Windows Forms view also
                // supplies its window handle.
                if (pageView != null)
                {
                    vectorDevice.R.Left = 0;
                    vectorDevice.R.Top = 0;
                    vectorDevice.R.Right = backgroundRect.Right;
                    vectorDevice.R.Bottom = backgroundRect.Bottom;
                    vectorDevice.V = layoutInfo.Background.Color.Red;
                    vectorDevice.W = layoutInfo.Background.Color.Green;
                    vectorDevice.X = layoutInfo.Background.Color.Blue;
                    vectorDevice.Y = (layoutInfo.Background.Mode != ImGearBackgroundModes.NONE);
                    if (pageView is System.Windows.Forms.Control)
                    {
                        System.Windows.Forms.Control control = (System.Windows.Forms.Control)pageView;
                        vectorDevice.U = control.Handle;
                    }
                    // The translation moves the output to the transformed background rectangle's
                    // corner; it is added only for pages that need a background.
                    if (m_PageDisplay.page.NeedsBackground())
                        transformGroup.Children.Add(new System.Windows.Media.TranslateTransform(backgroundTRect.Left, backgroundTRect.Top));
                }
                else
                {
                    // Without a view, the device rectangle comes from the target device's Q
                    // rectangle and the three color values are fixed at 255.
                    vectorDevice.R.CopyFrom(device.Q);
                    vectorDevice.V = 255;
                    vectorDevice.W = 255;
                    vectorDevice.X = 255;
                    if (m_PageDisplay.page.NeedsBackground())
                        transformGroup.Children.Add(new System.Windows.Media.TranslateTransform(clipRect.Left, clipRect.Top));
                }

                // One entry per whole byte of BB, each set to 8; a BB of 24 gives three entries
                // and a BB of 12 gives one.
                int[] channelDepths = new int[vectorDevice.BB / 8];
                for (int index = 0; index < channelDepths.Length; index++)
                    channelDepths[index] = 8;

                int width;
                int height;

                // Pages that need a background get a buffer the size of the transformed background
                // rectangle; others use the device rectangle. S is set to whichever was chosen, so
                // size and region agree.
                if (m_PageDisplay.page.NeedsBackground())
                {
                    width = backgroundTRect.Width;
                    height = backgroundTRect.Height;
                    vectorDevice.S.CopyFrom(backgroundTRect);
                }
                else
                {
                    width = vectorDevice.R.Width;
                    height = vectorDevice.R.Height;
                    vectorDevice.S.CopyFrom(vectorDevice.R);
                }

                // The buffer uses the page's palette and the device's L and M values. Its M and N
                // values are cached on the vector device before ApplyOptions runs.
                BK dib = new BK(width, height, vectorDevice.BB, m_PageDisplay.page.DIB.Palette, (int)device.L, (int)device.M);

                //Caching properties
                vectorDevice.Z = dib.M;
                vectorDevice.AB = dib.N;
                vectorPage.ApplyOptions(vectorDevice);

                //Apply the orientation to the WPF element if needed.
                //Remember that scale is now taken evrolia of in the visual layer.
                if (vectorDevice.WpfContent != null)
                {
                    // Non-WPF or null scale settings are replaced with a default
                    // ImGearWpfDisplayScaleSettings, so the transform and the output call always
                    // get a WPF settings object.
                    ImGearWpfDisplayScaleSettings pScaleSettings = (renderSettings.ImageScaleSettings is ImGearWpfDisplayScaleSettings) ?
                        (ImGearWpfDisplayScaleSettings)renderSettings.ImageScaleSettings : (new ImGearWpfDisplayScaleSettings());
                  
                    // The content's render size is mapped onto the clip rectangle with the inverse
                    // of imageScale, so content sized at the export resolution is shrunk back: an
                    // imageScale of 3.125 gives a factor of 0.32.
                    System.Windows.Media.Transform wpfTransform = global::A.HVD.DB(vectorDevice.T,
                        new ImGearRectangle(0, 0, (int)vectorDevice.WpfContent.RenderSize.Width, (int)vectorDevice.WpfContent.RenderSize.Height),
                        new ImGearDoubleRectangle(clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height), pScaleSettings, new System.Windows.Point(1.0d / imageScale.X, 1.0d / imageScale.Y));

                    System.Windows.UIElement wpfElement = vectorDevice.WpfContent;
                    // For normal displays the WPF element is replaced by the result of
                    // ImGearLicense.H; if that result is not a UIElement, the as-cast gives null.
                    if (!m_blnClientRendering)
                    {
                        ImGearLicense.G(false);
                        wpfElement = ImGearLicense.H(wpfElement) as System.Windows.UIElement;
                    }

                    clientDevice.S(wpfElement, wpfTransform, pScaleSettings, clipRect, m_PageDisplay.Name);
                }
                else
                {

                    // The bitmap branch converts the device buffer using the page's transparency.
                    // A scale of 1/imageScale is appended after any translation, so WPF applies
                    // the translation first and then scales the whole result, offset included.
                    System.Windows.Media.Imaging.BitmapImage bitmap = clientDevice.V(dib.M, m_PageDisplay.page.Transparency);
                    transformGroup.Children.Add(new System.Windows.Media.ScaleTransform(1.0 / imageScale.X, 1.0 / imageScale.Y));

                    System.Windows.Media.Imaging.BitmapSource bitmapSource = bitmap;
                    // For normal displays the bitmap, the transformed background rectangle and the
                    // orientation go through ImGearLicense.H, and the result is cast to
                    // BitmapSource.
                    if (!m_blnClientRendering)
                    {
                        ImGearLicense.G(false);
                        bitmapSource = ImGearLicense.H(bitmap, backgroundTRect, orientationMode) as System.Windows.Media.Imaging.BitmapSource;
                    }
                    // Native scale settings are passed here whatever the caller asked for, because
                    // the scaling is already inside transformGroup.
                    clientDevice.R(bitmapSource, transformGroup, new ImGearNativeDisplayScaleSettings(), clipRect, m_PageDisplay.Name);
                }
            }
        }

        /// <summary>
        /// Renders the whole raster page in one pass and hands a single bitmap to the device; it
        /// returns null on every path. Native scale settings build from imageRect into
        /// fullImageRect; any other settings use adjustedRect for both.
        /// </summary>
        private ImGearRasterPage DrawRasterPage(MBB device, ImGearRenderSettings renderSettings, ref DisplayLayout layoutInfo, ref ImGearRectangle imageRect, ref ImGearRectangle fullImageRect, ref ImGearRectangle adjustedRect, ref ImGearRectangle clientBounds, System.Windows.Media.Transform transform, bool skipOutput)
        {
            HVD clientDevice = (device as HVD);

            ImGearRectangle sourceRect = new ImGearRectangle();
            sourceRect.CopyFrom(layoutInfo.ImageRectangle);
            // Clearing the request removes any band left by DrawRasterStrips, so BuildImage is
            // given only the rectangles passed in.
            m_PageDisplay.renderState.Request = null;
            m_PageDisplay.renderState.BuildImage(m_PageDisplay.page.DIB, sourceRect,
                (renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings) ? imageRect : adjustedRect,
                renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings ? fullImageRect : adjustedRect,
               m_PageDisplay.interpolationSelector.GetInterpolationOptions(m_PageDisplay.page.DIB, layoutInfo.AntiAlias, layoutInfo.ColorAntiAlias),
                m_PageDisplay.interpolationSelector.GetScaleMode(layoutInfo.Resample), (int)device.L, (int)device.M);
            ImGearLUT imGearLUT = null;
            if (m_PageDisplay.page is ImGearRasterPage)
                imGearLUT = ((ImGearRasterPage)m_PageDisplay.page).DisplaySummaryLUT;
            // DICOM display settings, when present, replace the page's display LUT.
            if (m_PageDisplay.m_dicomDisplaySettings != null)
                imGearLUT = m_PageDisplay.m_dicomDisplaySettings.DisplaySummaryLUT;
            System.Windows.Media.Imaging.BitmapSource pageBitmap = null;
            // 32-bit art pages try IS.F first. Its result is drawn at row 0, in the CieLabD50
            // color space, into a rasterizer sized to fullImageRect for native scaling or to
            // adjustedRect otherwise.
            if (m_PageDisplay.IsThisPageArt())
                if (m_PageDisplay.page.DIB.BitDepth == 32)
                {
                    BK imD = IS.F(m_PageDisplay.renderState, imGearLUT,
                        m_PageDisplay.m_raster_lut, m_PageDisplay.channels);
                    if (imD != null)
                    {
                        BitmapRasterizer DIB_nvd;
                        if (renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings)
                            DIB_nvd = new BitmapRasterizer(fullImageRect.Width, fullImageRect.Height);
                        else
                            DIB_nvd = new BitmapRasterizer(adjustedRect.Width, adjustedRect.Height);

                        DIB_nvd.Draw(imD.M, imD.V, imD.W, new ImGearColorSpace(ImGearColorSpaceIDs.CieLabD50), 0);
                        pageBitmap = DIB_nvd.Bitmap;
                    }
                }
            // If the art path produced no bitmap, IS.E builds one using the background color, the
            // channels and the raster color profile. When imD.T() is true, pageBitmap stays null
            // and null is what reaches the device.
            if (pageBitmap == null)
            {
                ImGearColorProfile imProfile = (m_PageDisplay.page is ImGearRasterPage) ? ((ImGearRasterPage)m_PageDisplay.page).ColorProfile : null;
                BK imD = IS.E(m_PageDisplay.renderState, imGearLUT,
                                m_PageDisplay.m_raster_lut, layoutInfo.Background.Color,
                                m_PageDisplay.channels, imProfile);
                if (!imD.T())
                    pageBitmap = clientDevice.V(imD.M, m_PageDisplay.page.Transparency);
            }

            // For normal displays the bitmap goes through ImGearLicense.G and ImGearLicense.H, and
            // a result that is not a BitmapSource becomes null.
            if (!m_blnClientRendering)
            {
                ImGearLicense.G(false);
                pageBitmap = ImGearLicense.H(pageBitmap) as System.Windows.Media.Imaging.BitmapSource;
            }

            // The device receives the bitmap with the caller's transform, scale settings and
            // client bounds, together with the wrapped display's Name.
            clientDevice.R(pageBitmap, transform,
                renderSettings.ImageScaleSettings,
                clientBounds,
                m_PageDisplay.Name);

            return null;
        }

        /// <summary>
        /// Central draw path for every public draw call. It measures the layout, rescales the
        /// rectangles for native-resolution output and draws the background. It then draws the
        /// vector or raster image, followed by the annotations. A null or empty raster page takes
        /// the final else branch instead, and the return value is null on every path.
        /// </summary>
        private ImGearRasterPage DrawToDevice(IImGearScrollableView pageView, MBB device, ImGearRenderSettings renderSettings, bool flag)
        {
            // Only non-null settings update the flag, so it is stored here, before the settings
            // are defaulted below.
            if (renderSettings != null)
                m_blnIsRenderSettingsTransparencyColorSet = renderSettings.ForceRasterize;

            //Ask it to calculate the clip rect, bitmap and transform.
            DisplayLayout lab = new DisplayLayout();
            lab.Init();

            ImGearRasterPage pageDrawn = null;
            HVD clientDevice = (device as HVD);
            ImGearRectangle maxImageRect = new ImGearRectangle();
            ImGearRectangle clipRect = new ImGearRectangle();
            ImGearRectangle backgroundRect = new ImGearRectangle();
            ImGearRectangle backgroundTRect = new ImGearRectangle();
            ImGearRectangle immutableMaxImageRect = new ImGearRectangle();
            // Defaulting comes after the flag is stored, so a null argument leaves the flag as it
            // was and still draws with a default ImGearRenderSettings.
            if (renderSettings == null)
                renderSettings = new ImGearRenderSettings();
            // True only for raster pages whose DIB reports empty; such pages take the same branch
            // as a missing page.
            bool shouldBeOpaque = false;
            if (m_PageDisplay.page is ImGearRasterPage)
                shouldBeOpaque = m_PageDisplay.page.DIB.IsEmpty();

            //If the page is not null and not empty.
            if (m_PageDisplay.page != null && !shouldBeOpaque)
            {
                // Fills lab with the current layout for this view and device; the drawing below
                // goes ahead only when lab's client rectangle is non-empty.
                bool doNotDraw = m_PageDisplay._Draw_GetCurrentDisplayInformation(m_PageDisplay.page, pageView, null, device, ref lab, false, 0L);
                if (!lab.ClientRectangle.IsEmpty())
                {
                    m_PageDisplay._Draw_UpdateRectangles(m_PageDisplay.page, pageView, device, ref lab, ref maxImageRect, ref clipRect,
                                        ref backgroundRect, ref backgroundTRect, ref immutableMaxImageRect);
                    System.Windows.Point imageScale = new System.Windows.Point(1.0d, 1.0d);
                    // Only native scale settings rescale the layout; WPF or null settings keep
                    // imageScale at 1.0 on both axes.
                    if (renderSettings.ImageScaleSettings != null)
                    {
                        if (renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings)
                        {
                            ImGearNativeDisplayScaleSettings Settings = (renderSettings.ImageScaleSettings as ImGearNativeDisplayScaleSettings) as ImGearNativeDisplayScaleSettings;

                            if (Settings.Resolution.Units != ImGearResolutionUnits.INCHES)
                                Settings.Resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
                            // The scale is the target resolution in dots per inch divided by WPF's
                            // 96 units per inch: 300 dpi gives 300 / 1 / 96 = 3.125, and 96 dpi
                            // gives 1.0. Units are converted to inches first, so a per-centimetre
                            // resolution yields the same factor.
                            imageScale.X = (double)Settings.Resolution.XNumerator / (double)Settings.Resolution.XDenominator / 96d;
                            imageScale.Y = (double)Settings.Resolution.YNumerator / (double)Settings.Resolution.YDenominator / 96d;

                            // All five rectangles are scaled by the same factor, so they stay
                            // aligned with each other at the export resolution.
                            ApplyExportFitToRectangleTransform(ref maxImageRect, imageScale);
                            ApplyExportFitToRectangleTransform(ref clipRect, imageScale);
                            ApplyExportFitToRectangleTransform(ref backgroundRect, imageScale);
                            ApplyExportFitToRectangleTransform(ref backgroundTRect, imageScale);
                            ApplyExportFitToRectangleTransform(ref immutableMaxImageRect, imageScale);
                        }
                    }
                    ImGearRectangle max_c_rect = new ImGearRectangle(lab.ImageRectangle);
                    // Native output is placed on the transformed background rectangle; every other
                    // mode uses the clip rectangle.
                    ImGearDoubleRectangle maxDstRect = (renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings) ? new ImGearDoubleRectangle(backgroundTRect.Left, backgroundTRect.Top, backgroundTRect.Width, backgroundTRect.Height) : new ImGearDoubleRectangle(clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height);
                    ImGearRectangle clientBounds = new ImGearRectangle();
                    // Client bounds come from the first available source: a non-empty layout clip
                    // rectangle, then the view's client rectangle, then the device's Q rectangle.
                    if (!Layout.ClipRect.IsEmpty())
                        clientBounds.CopyFrom(Layout.ClipRect);
                    else if (pageView != null)
                        clientBounds.CopyFrom(pageView.ClientRectangle);
                    else
                        clientBounds.CopyFrom(clientDevice.Q);

                    // An empty image rectangle skips background, image and annotations entirely.
                    if (!maxImageRect.IsEmpty())
                    {
                        DrawBackground(device, ref lab, ref backgroundRect, ref backgroundTRect);


                        // Vector pages, matched by exact base type or by assignability, go to
                        // DrawVectorPage. Every other page is drawn as a raster page, but only
                        // when DrawImage is set.
                        if (m_PageDisplay.page.GetType().BaseType == typeof(ImGearVectorPage) || typeof(ImGearVectorPage).IsAssignableFrom(m_PageDisplay.page.GetType()))
                            DrawVectorPage(pageView, device, renderSettings, ref lab, ref imageScale, ref clipRect, ref backgroundRect, ref backgroundTRect);
                        else
                            if (renderSettings.DrawImage)
                            {
                                ImGearRectangle adjustedMaxRect = GetAdjustedRectangle(renderSettings.ImageScaleSettings, max_c_rect, m_PageDisplay.page.DIB.ColorSpace);
                                System.Windows.Media.Transform transform = global::A.HVD.DB(lab.Orientation.Value, adjustedMaxRect, maxDstRect, renderSettings.ImageScaleSettings, new System.Windows.Point(1.0d / imageScale.X, 1.0d / imageScale.Y));
                                // Native scaling and full WPF scaling both apply the background
                                // and render a bitmap. Any other case, including null settings or
                                // a WPF setting with UpdateLayoutOnly, passes only the transform
                                // and bounds to clientDevice.U without building an image.
                                if (renderSettings.ImageScaleSettings is ImGearNativeDisplayScaleSettings)
                                {
                                    if (clientDevice != null)
                                        ApplyBackground(clientDevice);
                                    ImGearRasterPage rasterPage = DrawRasterPage(device, renderSettings, ref lab, ref maxImageRect, ref immutableMaxImageRect, ref adjustedMaxRect, ref clientBounds, transform, false);
                                }
                                else if (renderSettings.ImageScaleSettings is ImGearWpfDisplayScaleSettings && !(renderSettings.ImageScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly)
                                {
                                    if (clientDevice != null)
                                        ApplyBackground(clientDevice);
                                    DrawRasterPage(device, renderSettings, ref lab, ref maxImageRect, ref immutableMaxImageRect, ref adjustedMaxRect, ref clientBounds, transform, false);
                                }
                                else
                                    clientDevice.U(transform, clientBounds, m_PageDisplay.Name);
                            }
                        // Art pages get no separate annotation pass here. Other pages draw
                        // annotations at the transformed background's corner, with the threshold
                        // multiplied by ResizeFactor: a threshold of 2 and a factor of 1.5 give 3.
                        // With no annotation page, clientDevice.Y is called instead.
                        if (renderSettings.DrawAnnotations)
                            if (!m_PageDisplay.IsThisPageArt())
                            {
                                if (m_PageDisplay.artpage != null || m_PageDisplay.internalARTPage != null)
                                    DrawAnnotations(pageView, device, backgroundTRect.Left, backgroundTRect.Top, false, renderSettings.AnnotationScaleSettings, renderSettings.RenderThreshold * m_dblTempDPI, renderSettings.ForceRasterize);
                                else
                                    clientDevice.Y();
                            }
                    }
                }
            }
            else
            {
                // For a missing or empty page with DrawImage set, the background is applied and
                // the scroll bars are notified, so a view still gets scroll state.
                if (renderSettings.DrawImage)
                {
                    clientDevice.T(m_PageDisplay.Background);
                    clientDevice.X();
                    m_PageDisplay.raiseScrollBarNotification(pageView);
                }
                // Annotations on an empty page use offset 0,0 and the threshold without the
                // ResizeFactor multiplication, and only artpage is checked here.
                if (renderSettings.DrawAnnotations)
                    if (!m_PageDisplay.IsThisPageArt())
                    {
                        if (m_PageDisplay.artpage != null)
                            DrawAnnotations(pageView, device, 0, 0, false, renderSettings.AnnotationScaleSettings, renderSettings.RenderThreshold, renderSettings.ForceRasterize);
                        else
                            clientDevice.Y();
                    }
            }
            return pageDrawn;
        }

        /// <summary>
        /// Passes annotations to the controller only for IVD devices; other devices, such as the
        /// JVD used by DrawToBitmapImage, get none. A is called first with the given scale, then B
        /// with a scale of 0.
        /// </summary>
        private void DrawAnnotations(IImGearScrollableView pageView, MBB device, int offsetX, int offsetY, bool flag, ImGearDisplayScaleSettings scaleSettings, double scale, bool transparencyColorSet)
        {
            if (device is IVD)
            {
                m_AnnotationController.A(pageView, m_PageDisplay, device, offsetX, offsetY, flag, scaleSettings, scale, transparencyColorSet, m_dblTempDPI);
                m_AnnotationController.B(pageView, m_PageDisplay, device, offsetX, offsetY, flag, scaleSettings, 0, transparencyColorSet, m_dblTempDPI);
            }
            return;
        }

        /// <summary>
        /// Produces a new raster page showing Page as rendered, together with its annotation page.
        /// A temporary display is given the same pages and drawn at actual size onto a canvas sized
        /// for the page's orientation. The canvas is then rasterized through the inverse
        /// orientation transform. Resolution, orientation value and a clone of the metadata child
        /// are copied onto the result.
        /// </summary>
        public ImGearRasterPage Export()
        {
            int width = Page.DIB.Width;
            int height = Page.DIB.Height;

            int W;
            int H_out;
            // For an 800 × 600 page in a quarter-turn orientation such as LEFT_TOP, W becomes 600
            // and H_out 800; the four non-rotated modes keep 800 × 600.
            System.Windows.Media.Transform transform = GetTransform(width, height, Page.Orientation.Value, out W, out H_out);

            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
            canvas.Background = new SolidColorBrush();
            canvas.Width = W;
            canvas.Height = H_out;

            // A separate instance leaves this display's layout untouched while Export changes the
            // fit mode and the use of image resolution.
            ImGearPresentationPageDisplay pageDisplay = new ImGearPresentationPageDisplay();
            pageDisplay.Page = Page;
            pageDisplay.ARTPage = ARTPage;
            //We are rendering straight from WPF to WPF... no orientation or resolution adjustments needed.
            pageDisplay.Layout.FitMode = ImGearFitModes.ACTUAL_SIZE;
            pageDisplay.Layout.UseImageResolution = false;
            // Client rendering makes the draw skip the ImGearLicense calls, and the null render
            // settings make DrawToDevice use defaults.
            pageDisplay.m_blnClientRendering = true;
            pageDisplay.DrawToCanvas(null, canvas, null);

            ImGearRasterPage imPage = null;
            // The result depends on what the draw put first on the canvas: an Image element comes
            // from the raster path, and anything else is handled as WPF content.
            if (canvas.Children[0] is System.Windows.Controls.Image)
            {
                System.Windows.Controls.Image imgWpf = canvas.Children[0] as System.Windows.Controls.Image;
                // The Image is taken off the canvas, and the rasterizer is created from its bitmap
                // source, so the output takes that bitmap's size.
                canvas.Children.Remove(imgWpf);

                if (imgWpf.Source is BitmapSource)
                {
                    BitmapRasterizer DIB = new BitmapRasterizer(imgWpf.Source as BitmapSource);
                    DIB.Draw(canvas, transform);
                    DIB.Clear();
                    imPage = DIB.Extract();
                    // The exported page carries the source page's resolution and orientation
                    // value.
                    imPage.DIB.ImageResolution = Page.DIB.ImageResolution;
                    imPage.Orientation.Value = Page.Orientation.Value;
                    if (Page.Metadata.Child != null)
                        imPage.Metadata.Child = Page.Metadata.Child.Clone();
                    return imPage;
                }
            }
            else
            {
                UIElement element = canvas.Children[0];
                System.Windows.Size size = new System.Windows.Size(element.RenderSize.Width, element.RenderSize.Height);

                // Both dimensions are truncated to int before the test, so a render size of 0.4 ×
                // 0.6 also counts as empty and falls back to the page's pixel size.
                if ((int)size.Width == 0 && (int)size.Height == 0)
                {
                    size.Width = Page.DIB.Width;
                    size.Height = Page.DIB.Height;
                }

                BitmapRasterizer DIB = new BitmapRasterizer((int)size.Width, (int)size.Height);
                DIB.Draw(canvas, transform);
                DIB.Clear();
                imPage = DIB.Extract();
                imPage.DIB.ImageResolution = Page.DIB.ImageResolution;
                imPage.Orientation.Value = Page.Orientation.Value;
                if (Page.Metadata.Child != null)
                    imPage.Metadata.Child = Page.Metadata.Child.Clone();
                return imPage;
            }

            // Reached only when the first child is an Image whose Source is not a BitmapSource.
            return null;
        }

        /// <summary>
        /// Gets the transform at a given width and height.
        /// </summary>
        /// <param name="inW">Input width.</param>
        /// <param name="inH">Input height.</param>
        /// <param name="inOrientation">Orientation to apply.</param>
        /// <param name="W">Filled with the output width.</param>
        /// <param name="H_out">Filled with the output height.</param>
        /// <returns>System.Windows.Media.Transform describing the transform applied.</returns>
        private System.Windows.Media.Transform GetTransform(int inW, int inH, ImGearOrientationModes inOrientation, out int W, out int H_out)
        {
            // Returns the inverse of the HVD.DB result for the orientation, which maps an inW ×
            // inH rectangle to W × H_out at scale 1 with native settings. Any value outside the
            // four non-rotated modes, including unlisted ones, takes the swapped branch.
            switch (inOrientation)
            {
                case ImGearOrientationModes.TOP_LEFT:
                case ImGearOrientationModes.TOP_RIGHT:
                case ImGearOrientationModes.BOTTOM_LEFT:
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    W = inW;
                    H_out = inH;
                    break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                case ImGearOrientationModes.LEFT_TOP:
                case ImGearOrientationModes.RIGHT_BOTTOM:
                case ImGearOrientationModes.RIGHT_TOP:
                default:
                    W = inH;
                    H_out = inW;
                    break;
            }
            // Inverse is a GeneralTransform; null is returned when it is not also a Transform.
            System.Windows.Media.GeneralTransform inverse = global::A.HVD.DB(inOrientation, new ImGearRectangle(inW, inH), new ImGearDoubleRectangle(W, H_out), new ImGearNativeDisplayScaleSettings(), new System.Windows.Point(1.0, 1.0)).Inverse;
            if (inverse is System.Windows.Media.Transform)
                return inverse as System.Windows.Media.Transform;
            return null;
        }

        /// <summary>
        /// Converts points in place between device and image coordinates for a canvas, using an IVD
        /// device with no view. Arrays of other element types, and any other mode, are left
        /// untouched.
        /// </summary>
        public void ConvertCoordinates(Canvas canvas, ImGearCoordConvModes mode,
            Array array)
        {
            if (array is ImGearPoint[] || array is ImGearDoublePoint[])
            {
                IVD clientDevice = new IVD(null, canvas);
                if (mode == ImGearCoordConvModes.DEVICE_TO_IMAGE)
                    m_PageDisplay._Draw_ConvertDeviceToImage(null, clientDevice, array);
                else if (mode == ImGearCoordConvModes.IMAGE_TO_DEVICE)
                    m_PageDisplay._Draw_ConvertImageToDevice(null, clientDevice, array);
            }
        }
        #endregion

        #region Public Properties

        #region Advanced Settings

        /// <summary>
        /// Pass-through to the wrapped display's anti-alias settings. This and the next three
        /// properties are plain properties with no dependency property or binding behind them.
        /// </summary>
        public IImGearAntiAlias AntiAliasing
        {
            get { return m_PageDisplay.AntiAliasing; }
        }

        public IImGearColorAntiAlias ColorAntiAliasing
        {
            get { return m_PageDisplay.ColorAntiAliasing; }
        }

        public IImGearResample Resampling
        {
            get { return m_PageDisplay.Resampling; }
        }

        public IImGearBackground Background
        {
            get { return m_PageDisplay.Background; }
        }
        #endregion

        #region Page Properties
        /// <summary>
        /// Gets or sets the Page to be displayed.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public ImGearPage Page
        {
            // Stored through the TwoWay binding, so setting Page here also sets the wrapped
            // display's page that DrawToDevice draws.
            get { return (ImGearPage)GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ARTPage to be displayed.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public ImGearAnnotationPage ARTPage
        {
            get
            {
                return (ImGearAnnotationPage)GetValue(ARTPageProperty);
            }
            set
            {
                SetValue(ARTPageProperty, value);
            }
        }

        /// <summary>
        /// Gets the currently loaded channels and orientation.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public ImGearDisplayChannels Channels
        {
            // Read-only here; the OneWay binding keeps it in step with the wrapped display's
            // channels.
            get
            {
                return (ImGearDisplayChannels)GetValue(ChannelsProperty);
            }
        }

        /// <summary>
        /// Gets the ImGearLayout.
        /// </summary>
        public IImGearLayout Layout
        {
            // Read straight from the wrapped display. Export uses it to set fit mode and
            // resolution use on its temporary instance, and DrawToDevice reads its clip rectangle
            // for client bounds.
            get { return m_PageDisplay.Layout; }
        }

        /// <summary>
        /// Both overloads forward unchanged to the wrapped display; unlike the Canvas overload,
        /// they have no check on the array type here.
        /// </summary>
        public void ConvertCoordinates(IImGearScrollableView pageView, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, Array array)
        {
            m_PageDisplay.ConvertCoordinates(pageView, graphics, mode, array);
        }

        public void ConvertCoordinates(IImGearScrollableView pageView, ImGearCoordConvModes mode, Array array)
        {
            m_PageDisplay.ConvertCoordinates(pageView, mode, array);
        }
        #endregion

        #region Display Properties

        /// <summary>
        /// Gets or sets the DICOM display settings.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public IImGearDICOMDisplaySettings DICOMDisplaySettings
        {
            // Written to the wrapped display through the TwoWay binding; DrawRasterPage then takes
            // the display LUT from these settings in place of the page's.
            get { return (IImGearDICOMDisplaySettings)GetValue(DICOMDisplaySettingsProperty); }
            set { SetValue(DICOMDisplaySettingsProperty, value); }
        }

        /// <summary>
        /// Gets the color LUT applied to the Page when it was drawn.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public ImGearMultichannelLUT LUT
        {
            // Also TwoWay, so assigning LUT changes the wrapped display's LUT. Only UpdateLUT
            // raises LUTUpdated; setting this property does not.
            get { return (ImGearMultichannelLUT)GetValue(LUTProperty); }
            set { SetValue(LUTProperty, value); }
        }

        /// <summary>
        /// Gets the orientation used when the Page was drawn.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public IImGearOrientation Orientation
        {
            // OneWay binding with no setter; the value follows the wrapped display.
            get { return (IImGearOrientation)GetValue(OrientationProperty); }
        }
        #endregion

        #region LUT Properties

        /// <summary>
        /// Gets or sets the Contrast.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public double Contrast
        {
            // The metadata defaults of 1.0 for Contrast, 0.0 for Brightness and 1.0 for Gamma hold
            // only until the TwoWay binding supplies the wrapped display's values.
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brightness.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Gamma Amount.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public double Gamma
        {
            get { return (double)GetValue(GammaProperty); }
            set { SetValue(GammaProperty, value); }
        }
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// The scroll and zoom methods pass the given view straight to the wrapped display, which
        /// holds the scroll and zoom state.
        /// </summary>
        public ImGearScrollInfo GetScrollInfo(IImGearScrollableView pageView)
        {
            return m_PageDisplay.GetScrollInfo(pageView);
        }

        public void UpdateScrollFrom(IImGearScrollableView pageView, ImGearScrollInfo scrollInfo)
        {
            m_PageDisplay.UpdateScrollFrom(pageView, scrollInfo);
        }

        public ImGearScrollInfo ScrollTo(IImGearScrollableView pageView, int positionX, int positionY)
        {
            return m_PageDisplay.ScrollTo(pageView, positionX, positionY);
        }

        public void HandleScroll(IImGearScrollableView pageView, ImGearScrollBarType scrollBarType, int scrollValue)
        {
            m_PageDisplay.HandleScroll(pageView, scrollBarType, scrollValue);
        }

        public void HandleUpdate(IImGearScrollableView pageView)
        {
            m_PageDisplay.HandleUpdate(pageView);
        }

        /// <summary>
        /// PageZoomed is raised after the wrapped display has applied the zoom, so handlers see the
        /// new state.
        /// </summary>
        public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
        {
            m_PageDisplay.UpdateZoomFrom(zoomInfo);
            this.OnPageZoomed(System.EventArgs.Empty);
        }

        public void ZoomToRectangle(IImGearScrollableView pageView, ImGearRectangle rect)
        {
            m_PageDisplay.ZoomToRectangle(pageView, rect);
            this.OnPageZoomed(System.EventArgs.Empty);
        }

        public ImGearZoomInfo GetZoomInfo(IImGearScrollableView pageView)
        {
            return m_PageDisplay.GetZoomInfo(pageView);
        }

        /// <summary>
        /// LUTUpdated is raised after the update, so handlers reading LUT see the new table.
        /// </summary>
        public void UpdateLUT(ImGearMultichannelLUT colorLUT, IImGearContrastSettings contrastSettings)
        {
            m_PageDisplay.UpdateLUT(colorLUT, contrastSettings);
            this.OnLUTUpdated(System.EventArgs.Empty);
        }


        /// <summary>
        /// Explicit ICloneable form, returning the result of the typed Clone as an object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Returns the wrapped ImGearPageDisplay itself, giving callers access to state this class
        /// does not expose.
        /// </summary>
        public object InternalUseOnly()
        {
            return m_PageDisplay;
        }

        #endregion

        #region Events

        #region LUTUpdated
        /// <summary>
        /// Lock-free add: it reads the delegate, combines it with the new handler, then calls
        /// CompareExchange. If another thread changed the field in between, the value returned
        /// differs and the loop retries with it, so no subscription is lost. The remove accessor
        /// uses the same loop with Delegate.Remove.
        /// </summary>
        public event EventHandler LUTUpdated
        {
            add
            {
                EventHandler handler = this.m_LUTUpdated;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(
                        handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_LUTUpdated, handler2, handler1);
                } while (handler != handler1);
            }
            remove
            {
                EventHandler handler = this.m_LUTUpdated;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(handler1,
                        value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_LUTUpdated, handler2, handler1);
                } while (handler != handler1);
            }
        }

        /// <summary>
        /// Raises LUTUpdated only when at least one handler is subscribed.
        /// </summary>
        private void OnLUTUpdated(EventArgs eventArgs)
        {
            if (this.m_LUTUpdated != null)
                this.m_LUTUpdated(this, eventArgs);
        }
        #endregion

        #region PageZoomed
        /// <summary>
        /// Backing delegate for PageZoomed, changed only through the same CompareExchange pattern.
        /// </summary>
        private EventHandler m_PageZoomed;
        public event EventHandler PageZoomed
        {
            add
            {
                EventHandler handler = this.m_PageZoomed;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(
                        handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_PageZoomed, handler2, handler1);
                } while (handler != handler1);
            }
            remove
            {
                EventHandler handler = this.m_PageZoomed;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(handler1,
                        value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_PageZoomed, handler2, handler1);
                } while (handler != handler1);
            }
        }

        private void OnPageZoomed(EventArgs eventArgs)
        {
            if (this.m_PageZoomed != null)
                this.m_PageZoomed(this, eventArgs);
        }
        #endregion

        #region PageScrolled
        private EventHandler m_PageScrolled;
        /// <summary>
        /// Kept for the older scroll notification. It fires from m_PageDisplay's PageScrolled
        /// through the handler subscribed in SetDisplayBindings.
        /// </summary>
        [Obsolete("Use the ScrollChanged event instead.")]
        public event EventHandler PageScrolled
        {
            add
            {
                EventHandler handler = this.m_PageScrolled;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(
                        handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_PageScrolled, handler2, handler1);
                } while (handler != handler1);
            }
            remove
            {
                EventHandler handler = this.m_PageScrolled;
                EventHandler handler1;
                do
                {
                    handler1 = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(handler1,
                        value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.m_PageScrolled, handler2, handler1);
                } while (handler != handler1);
            }
        }

        private void OnPageScrolled(EventArgs eventArgs)
        {
            if (this.m_PageScrolled != null)
                this.m_PageScrolled(this, eventArgs);
        }
        #endregion

        #region ScrollChanged
        /// <summary>
        /// Backing delegate for ScrollChanged, changed only through the same CompareExchange
        /// pattern as the other events.
        /// </summary>
        private ImGearScrollChangedEventHandler m_ScrollChanged;
        public event ImGearScrollChangedEventHandler ScrollChanged
        {
            add
            {
                ImGearScrollChangedEventHandler handler = this.m_ScrollChanged;
                ImGearScrollChangedEventHandler handler1;
                do
                {
                    handler1 = handler;
                    ImGearScrollChangedEventHandler handler2 = (ImGearScrollChangedEventHandler)Delegate.Combine(
                        handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange<ImGearScrollChangedEventHandler>(
                        ref this.m_ScrollChanged, handler2, handler1);
                } while (handler != handler1);
            }
            remove
            {
                ImGearScrollChangedEventHandler handler = this.m_ScrollChanged;
                ImGearScrollChangedEventHandler handler1;
                do
                {
                    handler1 = handler;
                    ImGearScrollChangedEventHandler handler2 = (ImGearScrollChangedEventHandler)Delegate.Remove(handler1,
                        value);
                    handler = System.Threading.Interlocked.CompareExchange<ImGearScrollChangedEventHandler>(
                        ref this.m_ScrollChanged, handler2, handler1);
                } while (handler != handler1);
            }
        }

        /// <summary>
        /// Called from m_PageDisplay_ScrollChanged with the wrapped display's arguments unchanged.
        /// </summary>
        private void OnScrollChanged(ImGearScrollChangedEventArgs eventArgs)
        {
            if (this.m_ScrollChanged != null)
                this.m_ScrollChanged(this, eventArgs);
        }
        #endregion
        #endregion

        /// <summary>
        /// Internal accessor for m_dblTempDPI. A new value changes the annotation threshold and the
        /// factor passed to hit tests from the next call on.
        /// </summary>
        internal double ResizeFactor
        {
            get { return m_dblTempDPI; }
            set { m_dblTempDPI = value; }
        }

    }
}
