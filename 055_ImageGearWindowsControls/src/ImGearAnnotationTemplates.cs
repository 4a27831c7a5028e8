namespace ImageGear.Windows.Controls
{
    using System;
    using System.Windows;

    using ImageGear.ART;
    using ImageGear.Core;

    /// <summary>
    /// A class that specifies templates for the annotation tools.
    /// </summary>
    public class ImGearAnnotationTemplates : DependencyObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearAnnotationTemplates"/> class.
        /// </summary>
        public ImGearAnnotationTemplates()
        {
            // Create some default text.

            const int BorderOpacity = 127;
            // Both opacity values are on a 0 to 255 scale, and 127 is about half.
            const int FillOpacity = 127;
            const int LineWidth = 1;

            const string FontName = "System";
            const float FontSize = 11.25F;

            // Despite its name, this variable is reassigned below to several different colors, and
            // each shape reads whatever value it holds at that point.
            ImGearRGBQuad blue = new ImGearRGBQuad(255, 255, 0);
            ImGearRGBQuad color = new ImGearRGBQuad(0, 0, 0);
            ImGearRGBQuad fillColor = new ImGearRGBQuad(0, 0, 0);

            const ImGearARTTextType TextType = ImGearARTTextType.DIRECT_TEXT;
            const ImGearARTPenStyle PenStyle = ImGearARTPenStyle.Solid;

            ImGearARTFontStyles fontStyles = ImGearARTFontStyles.Regular;

            // The rectangle and the two-point array are shared by several templates, so they start
            // out empty or at default positions. Changing one of these objects in place could
            // affect every template built from it.
            ImGearRectangle rect = new ImGearRectangle();
            ImGearPoint[] points = new ImGearPoint[]
                                       {
                                           new ImGearPoint(),
                                           new ImGearPoint()
                                       };

            this.Text = new ImGearARTText(
                rect,
                String.Empty,
                fillColor,
                TextType,
                -1,
                blue,
                new ImGearARTBorder(color, LineWidth, PenStyle),
                false,
                FillOpacity,
                FontName,
                FontSize,
                fontStyles, null, null);

            // Unlike Text, which uses FillOpacity, the popup text is created with an opacity of
            // 255, which is fully opaque.
            this.PopupText = new ImGearARTPopupText(
                rect,
                String.Empty,
                fillColor,
                TextType,
                -1,
                blue,
                new ImGearARTBorder(color, LineWidth, PenStyle),
                false,
                255,
                FontName,
                FontSize,
                fontStyles, null, null);

            // Each shape's colors must be assigned before the constructor that reads them, so this
            // reassignment order matters.
            blue = new ImGearRGBQuad(255, 0, 0);
            color = new ImGearRGBQuad(0, 0, 0);

            this.Rectangle = new ImGearARTRectangle(rect, blue, color, PenStyle, LineWidth, BorderOpacity);

            blue = new ImGearRGBQuad(255, 255, 0);
            color = new ImGearRGBQuad(0, 0, 0);

            this.Ellipse = new ImGearARTEllipse(rect, blue, color, PenStyle, LineWidth, BorderOpacity);

            color = new ImGearRGBQuad(255, 0, 255);

            this.Line = new ImGearARTLine(new ImGearPoint(), new ImGearPoint(), color, PenStyle, LineWidth, BorderOpacity);

            blue = new ImGearRGBQuad(0, 0, 255);
            color = new ImGearRGBQuad(0, 0, 0);

            this.Polygon = new ImGearARTPolygon(points, blue, color, PenStyle, LineWidth, BorderOpacity);

            color = new ImGearRGBQuad(0, 255, 0);

            this.Polyline = new ImGearARTPolyline(points, color, PenStyle, LineWidth, BorderOpacity, false);

            color = new ImGearRGBQuad(255, 255, 0);

            this.PolyRuler = new ImGearARTPolyRuler(points, color);

            color = new ImGearRGBQuad(255, 255, 255);

            this.Curve = new ImGearARTCurve(points, color, PenStyle, LineWidth, 0.6f, BorderOpacity);

            color = new ImGearRGBQuad(128, 0, 0);

            // This uses the last element of the shared point array, which is the same object as
            // points[1].
            this.Point = new ImGearARTPoint(points[points.Length - 1], color, LineWidth, BorderOpacity);

            color = new ImGearRGBQuad(0, 255, 255);

            this.Freehand = new ImGearARTPolyline(points, color, PenStyle, LineWidth, BorderOpacity, false);

            this.Image = new ImGearARTImage(rect);

            color = new ImGearRGBQuad(255, 255, 0);

            this.Ruler = new ImGearARTRuler(points[0], points[1], color);

            color = new ImGearRGBQuad(255, 0, 0);

            // The second point is passed twice, so both arms start at the same location until the
            // user edits them.
            this.Protractor = new ImGearARTProtractor(points[0], points[1], points[1], color);

            this.Protractor.ArcRadius = 20;
        }

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(ImGearARTText),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Rectangle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleProperty = DependencyProperty.Register(
            "Rectangle",
            typeof(ImGearARTRectangle),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Ellipse"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EllipseProperty = DependencyProperty.Register(
            "Ellipse",
            typeof(ImGearARTEllipse),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Line"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineProperty = DependencyProperty.Register(
            "Line",
            typeof(ImGearARTLine),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Polygon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolygonProperty = DependencyProperty.Register(
            "Polygon",
            typeof(ImGearARTPolygon),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Polyline"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolylineProperty = DependencyProperty.Register(
            "Polyline",
            typeof(ImGearARTPolyline),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PolyRuler"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolyRulerProperty = DependencyProperty.Register(
            "PolyRuler",
            typeof(ImGearARTPolyRuler),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Curve"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurveProperty = DependencyProperty.Register(
            "Curve",
            typeof(ImGearARTCurve),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Point"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty = DependencyProperty.Register(
            "Point",
            typeof(ImGearARTPoint),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Freehand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FreehandProperty = DependencyProperty.Register(
            "Freehand",
            typeof(ImGearARTPolyline),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Image"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image",
            typeof(ImGearARTImage),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Ruler"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RulerProperty = DependencyProperty.Register(
            "Ruler",
            typeof(ImGearARTRuler),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Protractor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProtractorProperty = DependencyProperty.Register(
            "Protractor",
            typeof(ImGearARTProtractor),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PopupText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupTextProperty = DependencyProperty.Register(
            "PopupText",
            typeof(ImGearARTPopupText),
            typeof(ImGearAnnotationTemplates),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the default text template.
        /// </summary>
        public ImGearARTText Text
        {
            get { return (ImGearARTText)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default rectangle template.
        /// </summary>
        public ImGearARTRectangle Rectangle
        {
            get { return (ImGearARTRectangle)this.GetValue(RectangleProperty); }
            set { this.SetValue(RectangleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default ellipse template.
        /// </summary>
        public ImGearARTEllipse Ellipse
        {
            get { return (ImGearARTEllipse)this.GetValue(EllipseProperty); }
            set { this.SetValue(EllipseProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default line template.
        /// </summary>
        public ImGearARTLine Line
        {
            get { return (ImGearARTLine)this.GetValue(LineProperty); }
            set { this.SetValue(LineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default polygon template.
        /// </summary>
        public ImGearARTPolygon Polygon
        {
            get { return (ImGearARTPolygon)this.GetValue(PolygonProperty); }
            set { this.SetValue(PolygonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default polyline template.
        /// </summary>
        public ImGearARTPolyline Polyline
        {
            get { return (ImGearARTPolyline)this.GetValue(PolylineProperty); }
            set { this.SetValue(PolylineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default polyruler template.
        /// </summary>
        public ImGearARTPolyRuler PolyRuler
        {
            get { return (ImGearARTPolyRuler)this.GetValue(PolyRulerProperty); }
            set { this.SetValue(PolyRulerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default polycurve template.
        /// </summary>
        public ImGearARTCurve Curve
        {
            get { return (ImGearARTCurve)this.GetValue(CurveProperty); }
            set { this.SetValue(CurveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default point template.
        /// </summary>
        public ImGearARTPoint Point
        {
            get { return (ImGearARTPoint)this.GetValue(PointProperty); }
            set { this.SetValue(PointProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default freehand template.
        /// </summary>
        public ImGearARTPolyline Freehand
        {
            get { return (ImGearARTPolyline)this.GetValue(FreehandProperty); }
            set { this.SetValue(FreehandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default image template.
        /// </summary>
        public ImGearARTImage Image
        {
            get { return (ImGearARTImage)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default ruler template.
        /// </summary>
        public ImGearARTRuler Ruler
        {
            get { return (ImGearARTRuler)this.GetValue(RulerProperty); }
            set { this.SetValue(RulerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default protractor template.
        /// </summary>
        public ImGearARTProtractor Protractor
        {
            get { return (ImGearARTProtractor)this.GetValue(ProtractorProperty); }
            set { this.SetValue(ProtractorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default popup text template.
        /// </summary>
        public ImGearARTPopupText PopupText
        {
            get { return (ImGearARTPopupText)this.GetValue(PopupTextProperty); }
            set { this.SetValue(PopupTextProperty, value); }
        }
    }
}
