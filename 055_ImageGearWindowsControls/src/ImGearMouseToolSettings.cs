using System.Windows;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides settings that allow you to customize each mouse tools behavior.
    /// Exposed by the <see cref="ImGearPageDisplayControl"/> and <see cref="ImGearPageDisplay"/> classes
    /// to set the behavior defaults for all the mouse tools, using the <see cref="MouseTool"/> class.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearMouseToolSettings</para>
    /// </summary>
    public class ImGearMouseToolSettings :
        DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="Annotation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(803), typeof(ImGearAnnotationSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="Select"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(824), typeof(ImGearSelectSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="RectangleZoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(837), typeof(ImGearRectangleZoomSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="ZoomIn"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomInProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(864), typeof(ImGearZoomInSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="ZoomOut"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomOutProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(877), typeof(ImGearZoomOutSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="Magnifier"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MagnifierProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(892), typeof(ImGearMagnifierSettings), typeof(ImGearMouseToolSettings), null);

        /// <summary>
        /// Identifies the <see cref="HandPan"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HandPanProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(911), typeof(ImGearHandPanSettings), typeof(ImGearMouseToolSettings), null);

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the ImGearMouseToolSettings class.
        /// </summary>
        public ImGearMouseToolSettings()
        {
            // Each instance gets its own settings objects, because the registrations have no
            // default value and would otherwise return null. Sharing a settings object between two
            // owners would share its changes.
            HandPan = new ImGearHandPanSettings();
            Select = new ImGearSelectSettings();
            ZoomIn = new ImGearZoomInSettings();
            ZoomOut = new ImGearZoomOutSettings();
            Magnifier = new ImGearMagnifierSettings();
            RectangleZoom = new ImGearRectangleZoomSettings();
            Annotation = new ImGearAnnotationSettings();
        }

        #endregion

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Annotations.
        /// </summary>
        public ImGearAnnotationSettings Annotation
        {
            get { return (ImGearAnnotationSettings)GetValue(AnnotationProperty); }
            set { SetValue(AnnotationProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Select tool.
        /// </summary>
        public ImGearSelectSettings Select
        {
            get { return (ImGearSelectSettings)GetValue(SelectProperty); }
            set { SetValue(SelectProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Rectangle Zoom tool.
        /// </summary>
        public ImGearRectangleZoomSettings RectangleZoom
        {
            get { return (ImGearRectangleZoomSettings)GetValue(RectangleZoomProperty); }
            set { SetValue(RectangleZoomProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Zoom In tool.
        /// </summary>
        public ImGearZoomInSettings ZoomIn
        {
            get { return (ImGearZoomInSettings)GetValue(ZoomInProperty); }
            set { SetValue(ZoomInProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Zoom Out tool.
        /// </summary>
        public ImGearZoomOutSettings ZoomOut
        {
            get { return (ImGearZoomOutSettings)GetValue(ZoomOutProperty); }
            set { SetValue(ZoomOutProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Magnifier tool.
        /// </summary>
        public ImGearMagnifierSettings Magnifier
        {
            get { return (ImGearMagnifierSettings)GetValue(MagnifierProperty); }
            set { SetValue(MagnifierProperty, value); }
        }

        /// <summary>
        /// Gets or sets settings use to customize the behavior of the Pan tool.
        /// </summary>
        public ImGearHandPanSettings HandPan
        {
            get { return (ImGearHandPanSettings)GetValue(HandPanProperty); }
            set { SetValue(HandPanProperty, value); }
        }
    }
}
