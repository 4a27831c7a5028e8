using ImageGear.Core;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Display
{
    /// <summary>
    /// Contains the scale settings specific to each display engine.
    /// <para>
    /// Each renderer uses its own <see cref="ImGearDisplayScaleSettings"/> sub-class,
    /// which defines how the display should be sized at the time of rendering.
    /// Assign those scaling settings to <see cref="ImGearRenderSettings.ImageScaleSettings"/>
    /// and <see cref="ImGearRenderSettings.AnnotationScaleSettings"/>.
    /// </para>
    /// <example>
    /// <code>
    /// ImGearRenderSettings renderSettings = new ImGearRenderSettings();
    /// renderSettings.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
    /// renderSettings.AnnotationScaleSettings = new ImGearWpfDisplayScaleSettings();
    /// ImGearWpfDisplayScaleSettings ss = (ImGearWpfDisplayScaleSettings)renderSettings.AnnotationScaleSettings;
    /// ss.UpdateLayoutOnly = true;
    /// </code>
    /// </example>
    /// </summary>
    public abstract class ImGearDisplayScaleSettings
    {
        protected ImGearDisplayScaleSettings()
        {
        }
    }

    /// <summary>
    /// A <see cref="ImGearDisplayScaleSettings"/> derived class used for native rendering.
    /// <para>
    /// The default resolution is set to 96 DPI.
    /// </para>
    /// See Also <seealso cref="ImGearRenderSettings.ImageScaleSettings"/>.
    /// </summary>
    public class ImGearNativeDisplayScaleSettings : ImGearDisplayScaleSettings
    {
        // default screen resolution
        private IImGearResolution mResolution = new ImGearResolution(96, 1, 96, 1, ImGearResolutionUnits.INCHES);

        /// <summary>
        /// Constructs a ImGearNativeDisplayScaleSettings object.
        /// </summary>
        public ImGearNativeDisplayScaleSettings()
            : base()
        {
        }

        /// <summary>
        /// Gets the resolution used for the page.
        /// </summary>
        public IImGearResolution Resolution
        {
            get
            {
                return this.mResolution;
            }
        }

    }


    /// <summary>
    /// A <see cref="ImGearDisplayScaleSettings"/> derived class used for WPF rendering.
    /// </summary>
    public class ImGearWpfDisplayScaleSettings : ImGearDisplayScaleSettings
    {
        /// <summary>
        /// When true, the WPF display path is expected to update layout without redrawing content.
        /// </summary>
        private bool mUpdateLayoutOnly;

        /// <summary>
        /// Constructs a ImGearWpfDisplayScaleSettings object.
        /// </summary>
        public ImGearWpfDisplayScaleSettings()
            : base()
        {
            this.mUpdateLayoutOnly = false;
        }

        /// <summary>
        /// Gets or sets whether only the layout should be updated.
        /// <para>Default value is false.</para>
        /// </summary>
        public bool UpdateLayoutOnly
        {
            get
            {
                return this.mUpdateLayoutOnly;
            }
            set
            {
                this.mUpdateLayoutOnly = value;
            }
        }

    }

    /// <summary>
    /// Settings that control how a page's image and annotations are rendered.
    /// </summary>
    public class ImGearRenderSettings
    {
        private bool mForceRasterize;
        /// <summary>
        /// The image layer defaults to native scaling, so Render draws it into the buffer unless
        /// replaced by a WPF scale setting.
        /// </summary>
        private ImGearDisplayScaleSettings mImageScaleSettings = new ImGearNativeDisplayScaleSettings();
        /// <summary>
        /// Annotations default to WPF scaling, so Render hands their content to the display element
        /// instead of rasterizing it.
        /// </summary>
        private ImGearDisplayScaleSettings mAnnotationScaleSettings = new ImGearWpfDisplayScaleSettings();
        private bool mDrawImage = true;
        private bool mDrawAnnotations = true;
        /// <summary>
        /// Default threshold of 5.0; the rule that reads it is not part of this class.
        /// </summary>
        private double mRenderThreshold = 5.0;

        /// <summary>
        /// Constructs a ImGearRenderSettings object.
        /// </summary>
        public ImGearRenderSettings()
        {
        }

        /// <summary>
        /// Gets or sets the scale settings used for the image.
        /// </summary>
        public ImGearDisplayScaleSettings ImageScaleSettings
        {
            get
            {
                return this.mImageScaleSettings;
            }
            set
            {
                // Null is accepted; Render then treats the clipping rectangle as non-WPF and
                // rasterizes into the buffer.
                this.mImageScaleSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets the scale settings used for the annotations.
        /// </summary>
        public ImGearDisplayScaleSettings AnnotationScaleSettings
        {
            get
            {
                return this.mAnnotationScaleSettings;
            }
            set
            {
                this.mAnnotationScaleSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the image is drawn. Default value is true.
        /// </summary>
        public bool DrawImage
        {
            get
            {
                return this.mDrawImage;
            }
            set
            {
                this.mDrawImage = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the annotations are drawn. Default value is true.
        /// </summary>
        public bool DrawAnnotations
        {
            get
            {
                return this.mDrawAnnotations;
            }
            set
            {
                this.mDrawAnnotations = value;
            }
        }

        /// <summary>Whether the selection handles of the marks are to be drawn (the viewer control sets it).</summary>
        public bool HandlesEnabled { get; set; }

        /// <summary>The size of a selection handle in pixels (the viewer control sets it from its annotation tool).</summary>
        public double AnnotationHandleSize { get; set; }

        internal double RenderThreshold
        {
            get
            {
                return this.mRenderThreshold;
            }
            set
            {
                this.mRenderThreshold = value;
            }
        }

        /// <summary>
        /// Internal switch; what reads it lies outside this class.
        /// </summary>
        internal bool ForceRasterize
        {
            get
            {
                return this.mForceRasterize;
            }
            set
            {
                this.mForceRasterize = value;
            }
        }
    }

}
