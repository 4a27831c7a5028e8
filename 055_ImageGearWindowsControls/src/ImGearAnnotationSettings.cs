namespace ImageGear.Windows.Controls
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using ImageGear.Core;

    /// <summary>
    /// A class that specifies settings for the annotation tools.
    /// </summary>
    [StyleTypedProperty(Property = "SelectionStyle", StyleTargetType = typeof(Rectangle))]
    public sealed class ImGearAnnotationSettings : DependencyObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearAnnotationSettings"/> class.
        /// </summary>
        public ImGearAnnotationSettings()
        {
            // The default selection outline is a 1-pixel gray stroke. It is set here, in the
            // constructor, because the SelectionStyle property is registered with no metadata
            // default.
            Style selectionStyle = new Style(typeof(Rectangle));
            selectionStyle.Setters.Add(new Setter(Rectangle.StrokeProperty, new SolidColorBrush(Colors.Gray)));
            selectionStyle.Setters.Add(new Setter(Rectangle.StrokeThicknessProperty, 1d));

            this.SelectionStyle = selectionStyle;

            // Templates are created per instance. A default in the property metadata would be one
            // object shared by every settings instance.
            this.Templates = new ImGearAnnotationTemplates();
        }

        /// <summary>
        /// Identifies the <see cref="CreatorColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CreatorColorProperty = DependencyProperty.Register(
            "CreatorColor",
            typeof(Color),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(Colors.Gray));

        /// <summary>
        /// Identifies the <see cref="CreatorOpacity"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CreatorOpacityProperty = DependencyProperty.Register(
            "CreatorOpacity",
            typeof(byte),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata((byte)0x7F));

        /// <summary>
        /// Identifies the <see cref="InteractionArea"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InteractionAreaProperty = DependencyProperty.Register(
            "InteractionArea",
            typeof(ImGearInteractionArea),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(ImGearInteractionArea.Device));

        /// <summary>
        /// Identifies the <see cref="DoubleClickThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DoubleClickThresholdProperty = DependencyProperty.Register(
            "DoubleClickThreshold",
            typeof(int),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(250));

        /// <summary>
        /// Identifies the <see cref="IsResetToolEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsResetToolEnabledProperty = DependencyProperty.Register(
            "IsResetToolEnabled",
            typeof(bool),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="SelectionStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty = DependencyProperty.Register(
            "SelectionStyle",
            typeof(Style),
            typeof(ImGearAnnotationSettings),
            null);

        /// <summary>
        /// Identifies the <see cref="IsTextClipboardEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTextClipboardEnabledProperty = DependencyProperty.Register(
            "IsTextClipboardEnabled",
            typeof(bool), 
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="HandleSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HandleSizeProperty = DependencyProperty.Register(
            "HandleSize",
            typeof(double),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(8.0));

        /// <summary>
        /// Identifies the <see cref="DrawPreview"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DrawPreviewProperty = DependencyProperty.Register(
            "DrawPreview",
            typeof(bool),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="DefaultImage"/> dependency property.
        /// </summary>
        [System.Obsolete("This property will be removed from the public API in a future release. " +
                         "Please use the PageView.MouseToolSettings.Annotation.Templates.Image property instead.")]
        public static readonly DependencyProperty DefaultImageProperty = DependencyProperty.Register(
            "DefaultImage",
            typeof(ImGearPage),
            typeof(ImGearAnnotationSettings),
            null);

        /// <summary>
        /// Identifies the <see cref="IsPolyMarkAutoRollbackEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPolyMarkAutoRollbackEnabledProperty = DependencyProperty.Register(
            "IsPolyMarkAutoRollbackEnabled",
            typeof(bool),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsPolylineAutoCloseEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPolylineAutoCloseEnabledProperty = DependencyProperty.Register(
            "IsPolylineAutoCloseEnabled",
            typeof(bool),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="PolyMarkPointRadiusThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolyMarkPointRadiusThresholdProperty = DependencyProperty.Register(
            "PolyMarkPointRadiusThreshold",
            typeof(int),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(50));

        /// <summary>
        /// Identifies the <see cref="PolyMarkAutoRollbackThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolyMarkAutoRollbackThresholdProperty = DependencyProperty.Register(
            "PolyMarkAutoRollbackThreshold",
            typeof(double),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(40 * System.Math.PI));

        /// <summary>
        /// Identifies the <see cref="Templates"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.Register(
            "Templates",
            typeof(ImGearAnnotationTemplates),
            typeof(ImGearAnnotationSettings),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color used to display annotations created by users with different IDs.
        /// </summary>
        public Color CreatorColor
        {
            get { return (Color)this.GetValue(CreatorColorProperty); }
            set { this.SetValue(CreatorColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the opacity value (between 0 and 255) of annotations created by users with different IDs.
        /// </summary>
        public byte CreatorOpacity
        {
            get { return (byte)this.GetValue(CreatorOpacityProperty); }
            set { this.SetValue(CreatorOpacityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that specifies how the mouse should interact with the image.
        /// </summary>
        public ImGearInteractionArea InteractionArea
        {
            get { return (ImGearInteractionArea)this.GetValue(InteractionAreaProperty); }
            set { this.SetValue(InteractionAreaProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the minimum duration (in milliseconds)
        /// between two mouse clicks/unclicks for a double-click event. 
        /// </summary>
        public int DoubleClickThreshold
        {
            get { return (int)this.GetValue(DoubleClickThresholdProperty); }
            set { this.SetValue(DoubleClickThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to execute reset button's Command when mouse right-button is clicked.
        /// </summary>
        public bool IsResetToolEnabled
        {
            get { return (bool)this.GetValue(IsResetToolEnabledProperty); }
            set { this.SetValue(IsResetToolEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selection style.
        /// </summary>
        public Style SelectionStyle
        {
            get { return (Style)this.GetValue(SelectionStyleProperty); }
            set { this.SetValue(SelectionStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to place the text selected with the highlight tool on the clipboard.
        /// </summary>
        public bool IsTextClipboardEnabled
        {
            get { return (bool)this.GetValue(IsTextClipboardEnabledProperty); }
            set { this.SetValue(IsTextClipboardEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the handles used by the annotation tools.
        /// </summary>
        public double HandleSize
        {
            get { return (double)this.GetValue(HandleSizeProperty); }
            set { this.SetValue(HandleSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the preview of the annotation should be drawn while the user is interacting with it.
        /// </summary>
        public bool DrawPreview
        {
            get { return (bool)this.GetValue(DrawPreviewProperty); }
            set { this.SetValue(DrawPreviewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default image to be used as the background when a new image.
        /// </summary>
        [System.Obsolete("This property will be removed from the public API in a future release. " +
                         "Please use the PageView.MouseToolSettings.Annotation.Templates.Image property instead.")]
        public ImGearPage DefaultImage
        {
            get { return (ImGearPage)this.GetValue(DefaultImageProperty); }
            set { this.SetValue(DefaultImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the last poly-mark point should be
        /// automatically removed if it is too close to the second-last poly-mark point.
        /// </summary>
        public bool IsPolyMarkAutoRollbackEnabled
        {
            get { return (bool)this.GetValue(IsPolyMarkAutoRollbackEnabledProperty); }
            set { this.SetValue(IsPolyMarkAutoRollbackEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the first and last points of a Polyline with 3 or More points
        /// should be automatically combined together.
        /// </summary>
        public bool IsPolylineAutoCloseEnabled
        {
            get { return (bool)this.GetValue(IsPolylineAutoCloseEnabledProperty); }
            set { this.SetValue(IsPolylineAutoCloseEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a pixel radius threshold for last poly-mark point auto-rollback reference.
        /// </summary>
        public int PolyMarkPointRadiusThreshold
        {
            get { return (int)this.GetValue(PolyMarkPointRadiusThresholdProperty); }
            set { this.SetValue(PolyMarkPointRadiusThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets an angle threshold in degrees for last poly-mark point auto-rollback reference.
        /// </summary>
        public double PolyMarkAutoRollbackThreshold
        {
            get { return (double)this.GetValue(PolyMarkAutoRollbackThresholdProperty); }
            set { this.SetValue(PolyMarkAutoRollbackThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets template of the annotation to be created.
        /// </summary>
        public ImGearAnnotationTemplates Templates
        {
            get { return (ImGearAnnotationTemplates)this.GetValue(TemplatesProperty); }
            set { this.SetValue(TemplatesProperty, value); }
        }
    }
}
