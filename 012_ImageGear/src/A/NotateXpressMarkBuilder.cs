/*
 * Turns one deserialized annotation object into an ImageGear ART mark and wraps it as a group
 * member. Load stores the source, and CreateMark picks a builder method from the runtime type's
 * simple name. Each builder casts the source to its annotation type, converts colours, pens, fonts
 * and points through XmlAnnotationConverter and XmlFontConverter, and copies the annotation's
 * Selected flag into isSelected. The password and the two resolutions are read during Load, by the
 * text, stamp, note, image and ruler builders, so set them before calling it. Mark and IsSelected
 * describe the most recent Load only.
 */
namespace A
{
    /// <summary>
    /// Builds one mark per Load call, reusing its fields between calls. Only Mark and isSelected
    /// are replaced on each load, so ImageDecodePassword and the resolutions carry over to later
    /// loads until changed.
    /// </summary>
    class NotateXpressMarkBuilder
    {
        /// <summary>
        /// Annotation given to the latest Load. Every Create method casts it to its own annotation
        /// type, so it must be assigned before CreateMark runs.
        /// </summary>
        private object source;
        /// <summary>
        /// Written by whichever builder ran, from the annotation's Selected flag. CreateMark sets
        /// it to false when no builder matches.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Result of the latest Load: the built mark wrapped with its index, or null when no
        /// builder matched.
        /// </summary>
        private ImageGear.ART.Internal.ImGearARTGroupMember mark;
        /// <summary>
        /// When null or empty, text, stamp and note strings are used as stored. The value is also
        /// passed unchanged to WPGetBstr for image data.
        /// </summary>
        private string imageDecodePassword;
        /// <summary>
        /// Pixels per inch along X for rulers. Zero or less leaves the X aspect at the measurement
        /// unit's own ratio.
        /// </summary>
        private int resolutionX;
        /// <summary>
        /// Same role as resolutionX, but for the ruler's Y aspect.
        /// </summary>
        private int resolutionY;

        public NotateXpressMarkBuilder()
        {
        }

        internal bool IsSelected
        {
            get { return this.isSelected; }
        }

        internal ImageGear.ART.Internal.ImGearARTGroupMember Mark
        {
            get { return this.mark; }
        }

        internal string ImageDecodePassword
        {
            get { return this.imageDecodePassword; }
            set { this.imageDecodePassword = value; }
        }

        internal int ResolutionX
        {
            get { return this.resolutionX; }
            set { this.resolutionX = value; }
        }

        internal int ResolutionY
        {
            get { return this.resolutionY; }
            set { this.resolutionY = value; }
        }

        /// <summary>
        /// Builds the mark for source and returns true, or returns false with Mark left null when
        /// the runtime type has no builder. Index is stored in the group member as given; it is not
        /// range-checked here.
        /// </summary>
        internal bool Load(object source, int index)
        {
            // Assigned before CreateMark because every builder reads this.source rather than
            // taking a parameter.
            this.source = source;
            ImageGear.ART.ImGearARTMark markClassObject = this.CreateMark();
            // Cleared after building, so a failed load does not leave the previous call's mark in
            // Mark.
            this.mark = null;
            if (markClassObject != null)
            {
                // ApplyState is called on the new mark before it is wrapped, so the group member
                // receives the mark after that call.
                markClassObject.ApplyState(null);
                // Coordinates are marked as image coordinates, matching the raw point values the
                // builders copied from the annotation.
                this.mark = new ImageGear.ART.Internal.ImGearARTGroupMember(markClassObject, ImageGear.ART.ImGearARTCoordinatesType.IMAGE_COORD, index);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Dispatches on the source's simple type name, ignoring its namespace. It returns the
        /// builder's mark, or null after resetting isSelected when nothing matches.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateMark()
        {
            string typeName = this.source.GetType().Name;

            // Each case first switches on the number returned by StringSwitchHash.C. Only the
            // exact string equality test inside the case decides the builder, so a name that lands
            // on a case but differs from the string falls through to the null return.
            switch (StringSwitchHash.C(typeName))
            {
                case 2540267144u:
                    if (typeName == DE.B(5286)) return this.CreateRectangle();
                    break;
                case 1073493220u:
                    if (typeName == DE.B(5369)) return this.CreateBlockHighlight();
                    break;
                case 1466872927u:
                    if (typeName == DE.B(5462)) return this.CreateEllipse();
                    break;
                case 1338219219u:
                    if (typeName == DE.B(5541)) return this.CreatePolygon();
                    break;
                case 3205895427u:
                    if (typeName == DE.B(5620)) return this.CreatePolyline();
                    break;
                case 4032721764u:
                    if (typeName == DE.B(5701)) return this.CreateFreehand();
                    break;
                case 1787003209u:
                    if (typeName == DE.B(5782)) return this.CreateLine();
                    break;
                case 158208093u:
                    if (typeName == DE.B(5855)) return this.CreateRuler();
                    break;
                case 2552879972u:
                    if (typeName == DE.B(5930)) return this.CreateText();
                    break;
                case 1851941795u:
                    if (typeName == DE.B(6003)) return this.CreateNote();
                    break;
                case 883939258u:
                    if (typeName == DE.B(6076)) return this.CreateStamp();
                    break;
                case 3497108792u:
                    if (typeName == DE.B(6151)) return this.CreateImage();
                    break;
                case 162230377u:
                    if (typeName == DE.B(6226)) return this.CreateProtractor();
                    break;
            }

            // Reached only when no case returned. Clearing the flag keeps IsSelected from
            // reporting a previous annotation's selection.
            this.isSelected = false;
            return null;
        }

        /// <summary>
        /// Rectangle with border, fill and opacity taken from the annotation.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateRectangle()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle)this.source;

            ImageGear.Core.IImGearRGBQuad fillColor = XmlAnnotationConverter.GetColorFromHex(annotation.FillColor);
            // Needs at least two BoundingRectangle entries. Entry 0 and entry 1 become the two
            // corners, each coordinate cast to int.
            ImageGear.ART.ImGearARTRectangle rectangle = new ImageGear.ART.ImGearARTRectangle(new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y)), fillColor);
            rectangle.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            // Opacity is set from BackStyle first. The Transparent check below then also removes
            // the fill, so a transparent rectangle shows only its border.
            rectangle.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            if (annotation.BackStyle == ImageGear.ART.NotateXpress.Xml.BackStyle.Transparent)
                rectangle.FillColor = null;
            rectangle.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return rectangle;
        }

        /// <summary>
        /// Block highlight reuses the rectangle mark with fill and opacity but no border.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateBlockHighlight()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight)this.source;

            ImageGear.Core.IImGearRGBQuad fillColor = XmlAnnotationConverter.GetColorFromHex(annotation.FillColor);
            ImageGear.ART.ImGearARTRectangle rectangle = new ImageGear.ART.ImGearARTRectangle(new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y)), fillColor);
            // The annotation's own BackStyle is ignored here. The opacity always comes from the
            // Translucent style, whatever the source says.
            rectangle.Opacity = XmlAnnotationConverter.WPGetBSForColor(ImageGear.ART.NotateXpress.Xml.BackStyle.Translucent);
            rectangle.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return rectangle;
        }

        /// <summary>
        /// Same conversion as CreateRectangle, but into an ellipse inscribed in the two corners.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateEllipse()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse)this.source;

            ImageGear.Core.IImGearRGBQuad fillColor = XmlAnnotationConverter.GetColorFromHex(annotation.FillColor);
            ImageGear.ART.ImGearARTEllipse ellipse = new ImageGear.ART.ImGearARTEllipse(new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y)), fillColor);
            ellipse.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            ellipse.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            // Done after Opacity, so a transparent ellipse keeps its border and loses only its
            // fill.
            if (annotation.BackStyle == ImageGear.ART.NotateXpress.Xml.BackStyle.Transparent)
                ellipse.FillColor = null;
            ellipse.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return ellipse;
        }

        /// <summary>
        /// Copies every annotation point, in order, into a filled polygon.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreatePolygon()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon)this.source;
            ImageGear.Core.IImGearRGBQuad fillColor = XmlAnnotationConverter.GetColorFromHex(annotation.FillColor);
            // Sized from the source array, so the loop fills every slot. An empty Points array
            // gives a polygon with no points.
            ImageGear.Core.ImGearPoint[] points = new ImageGear.Core.ImGearPoint[annotation.Points.Length];
            int pointIndex = 0;
            foreach (ImageGear.ART.NotateXpress.Xml.NotateXpressPointType point in annotation.Points)
                points[pointIndex++] = new ImageGear.Core.ImGearPoint((int)point.X, (int)point.Y);
            ImageGear.ART.ImGearARTPolygon polygon = new ImageGear.ART.ImGearARTPolygon(points, fillColor);
            polygon.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            polygon.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            // Fill rule is fixed to NonZero here rather than read from the annotation.
            polygon.FillRule = ImageGear.ART.ImGearARTFillRule.NonZero;
            if (annotation.BackStyle == ImageGear.ART.NotateXpress.Xml.BackStyle.Transparent)
                polygon.FillColor = null;
            polygon.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return polygon;
        }

        /// <summary>
        /// Open multi-point line. PenColor serves as both stroke colour and head fill.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreatePolyline()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine)this.source;

            ImageGear.Core.IImGearRGBQuad penColor = XmlAnnotationConverter.GetColorFromHex(annotation.PenColor);
            ImageGear.Core.ImGearPoint[] points = new ImageGear.Core.ImGearPoint[annotation.Points.Length];
            int pointIndex = 0;
            foreach (ImageGear.ART.NotateXpress.Xml.NotateXpressPointType point in annotation.Points)
                points[pointIndex++] = new ImageGear.Core.ImGearPoint((int)point.X, (int)point.Y);
            ImageGear.ART.ImGearARTPolyline polyline = new ImageGear.ART.ImGearARTPolyline(points, penColor);
            // PenWidth arrives as a string and is converted by TryParceInt.
            polyline.Width = XmlAnnotationConverter.TryParceInt(annotation.PenWidth);
            polyline.Style = XmlAnnotationConverter.GetPenStyle(annotation.PenStyle);
            // Line-type marks take opacity from PenFillStyle through WPGetPFSForColor. Filled
            // shapes use BackStyle through WPGetBSForColor.
            polyline.Opacity = XmlAnnotationConverter.WPGetPFSForColor(annotation.PenFillStyle);
            polyline.HeadFillColor = penColor;
            polyline.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return polyline;
        }

        /// <summary>
        /// Freehand strokes become the same polyline mark as CreatePolyline, built step for step
        /// the same way.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateFreehand()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand)this.source;

            ImageGear.Core.IImGearRGBQuad penColor = XmlAnnotationConverter.GetColorFromHex(annotation.PenColor);
            ImageGear.Core.ImGearPoint[] points = new ImageGear.Core.ImGearPoint[annotation.Points.Length];
            int pointIndex = 0;
            foreach (ImageGear.ART.NotateXpress.Xml.NotateXpressPointType point in annotation.Points)
                points[pointIndex++] = new ImageGear.Core.ImGearPoint((int)point.X, (int)point.Y);
            ImageGear.ART.ImGearARTPolyline polyline = new ImageGear.ART.ImGearARTPolyline(points, penColor);
            polyline.Width = XmlAnnotationConverter.TryParceInt(annotation.PenWidth);
            polyline.Style = XmlAnnotationConverter.GetPenStyle(annotation.PenStyle);
            polyline.Opacity = XmlAnnotationConverter.WPGetPFSForColor(annotation.PenFillStyle);
            polyline.HeadFillColor = penColor;
            polyline.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return polyline;
        }

        /// <summary>
        /// Straight line with optional heads at each end.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateLine()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine)this.source;

            ImageGear.Core.IImGearRGBQuad penColor = XmlAnnotationConverter.GetColorFromHex(annotation.PenColor);
            ImageGear.Core.ImGearPoint[] points = new ImageGear.Core.ImGearPoint[annotation.Points.Length];
            int pointIndex = 0;
            foreach (ImageGear.ART.NotateXpress.Xml.NotateXpressPointType point in annotation.Points)
                points[pointIndex++] = new ImageGear.Core.ImGearPoint((int)point.X, (int)point.Y);

            int headLength;
            int headAngle;
            // Needs at least two points. Only entries 0 and 1 are used, so any further points are
            // dropped.
            ImageGear.ART.ImGearARTLine line = new ImageGear.ART.ImGearARTLine(points[0], points[1], penColor);
            // GetLineEnds returns the head type and writes length and angle through out
            // parameters. The start values are copied before the second call reuses the same
            // variables for the end head.
            line.StartHeadType = XmlAnnotationConverter.GetLineEnds(annotation.BeginPointStyle, out headLength, out headAngle);
            line.StartHeadAngle = headAngle;
            line.StartHeadLength = headLength;
            line.HeadFillColor = penColor;
            line.EndHeadType = XmlAnnotationConverter.GetLineEnds(annotation.EndPointStyle, out headLength, out headAngle);
            line.EndHeadAngle = headAngle;
            line.EndHeadLength = headLength;
            line.Width = XmlAnnotationConverter.TryParceInt(annotation.PenWidth);
            line.Style = XmlAnnotationConverter.GetPenStyle(annotation.PenStyle);
            line.Opacity = XmlAnnotationConverter.WPGetPFSForColor(annotation.PenFillStyle);
            line.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return line;
        }

        /// <summary>
        /// Text box. The string may be passed through ND.B first, and the font falls back to the
        /// mark's default when the annotation names none.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateText()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText)this.source;

            ImageGear.Core.IImGearRGBQuad textColor = XmlAnnotationConverter.GetColorFromHex(annotation.TextColor);
            // Needs at least two BoundingRectangle entries, used as the box corners.
            ImageGear.Core.ImGearRectangle bounds = new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y));
            // The result of ND.B is written back into the source annotation's TextString, so the
            // source object holds that result after Load.
            if (!string.IsNullOrEmpty(this.ImageDecodePassword))
                annotation.TextString = ND.B(annotation.TextString, this.ImageDecodePassword);
            ImageGear.ART.ImGearARTText text = new ImageGear.ART.ImGearARTText(bounds, annotation.TextString, textColor);
            text.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            text.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            // Fill comes from BackColor here. The Transparent check further down can still null
            // it.
            text.FillColor = XmlAnnotationConverter.GetColorFromHex(annotation.BackColor);
            text.AlignmentH = XmlAnnotationConverter.GetHorzAlignmentFromType(annotation.TextJustification);
            text.Orientation = XmlAnnotationConverter.GetOrientation(annotation.TextOrientation);
            // An empty font name in the annotation is replaced, on the source object, with the
            // name the new mark already carries. XmlFontConverter then reads the patched font.
            if (string.IsNullOrEmpty(annotation.Font.Value))
                annotation.Font.Value = text.FontName;
            text.FontName = XmlFontConverter.GetText(annotation.Font);
            text.FontSize = XmlFontConverter.GetHeight(annotation.Font);
            text.FontStyleART = XmlFontConverter.GetFontStyle(annotation.Font);
            text.FontDisablePPM = false;
            // Auto-size is on only for SizeToContents. Every other AutoSize value leaves it off.
            text.AutoSize = annotation.AutoSize == ImageGear.ART.NotateXpress.Xml.AutoSize.SizeToContents;
            if (annotation.BackStyle == ImageGear.ART.NotateXpress.Xml.BackStyle.Transparent)
                text.FillColor = null;
            text.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return text;
        }

        /// <summary>
        /// Stamps are built as ImGearARTText marks, in the same steps as CreateText. The one
        /// difference is that an empty font name is passed to XmlFontConverter as is.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateStamp()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp)this.source;

            ImageGear.Core.IImGearRGBQuad textColor = XmlAnnotationConverter.GetColorFromHex(annotation.TextColor);
            ImageGear.Core.ImGearRectangle bounds = new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y));
            // As in CreateText, TextString is replaced on the source annotation when a password is
            // set.
            if (!string.IsNullOrEmpty(this.ImageDecodePassword))
                annotation.TextString = ND.B(annotation.TextString, this.ImageDecodePassword);
            ImageGear.ART.ImGearARTText stamp = new ImageGear.ART.ImGearARTText(bounds, annotation.TextString, textColor);
            stamp.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            stamp.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            stamp.FillColor = XmlAnnotationConverter.GetColorFromHex(annotation.BackColor);
            stamp.AlignmentH = XmlAnnotationConverter.GetHorzAlignmentFromType(annotation.TextJustification);
            stamp.Orientation = XmlAnnotationConverter.GetOrientation(annotation.TextOrientation);
            stamp.FontName = XmlFontConverter.GetText(annotation.Font);
            stamp.FontSize = XmlFontConverter.GetHeight(annotation.Font);
            stamp.FontStyleART = XmlFontConverter.GetFontStyle(annotation.Font);
            stamp.FontDisablePPM = false;
            stamp.AutoSize = annotation.AutoSize == ImageGear.ART.NotateXpress.Xml.AutoSize.SizeToContents;
            if (annotation.BackStyle == ImageGear.ART.NotateXpress.Xml.BackStyle.Transparent)
                stamp.FillColor = null;
            stamp.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return stamp;
        }

        /// <summary>
        /// Popup note. Only the first bounding corner is read, and the size, border, padding and
        /// auto-size are fixed values.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateNote()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote)this.source;

            ImageGear.Core.IImGearRGBQuad textColor = XmlAnnotationConverter.GetColorFromHex(annotation.TextColor);
            // The box always spans 150 by 100 from corner 0. For example, a corner at (10, 20)
            // gives a box from (10, 20) to (160, 120).
            ImageGear.Core.ImGearRectangle bounds = new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X + 150, (int)annotation.BoundingRectangle[0].Y + 100));

            if (!string.IsNullOrEmpty(this.ImageDecodePassword))
                annotation.TextString = ND.B(annotation.TextString, this.ImageDecodePassword);
            ImageGear.ART.ImGearARTPopupText note = new ImageGear.ART.ImGearARTPopupText(bounds, annotation.TextString, textColor);
            // Border width is fixed at 1 and uses a default-constructed RGB quad, rather than the
            // annotation's pen settings.
            note.Border = new ImageGear.ART.ImGearARTBorder(new ImageGear.Core.ImGearRGBQuad(), 1);
            note.FillColor = XmlAnnotationConverter.GetColorFromHex(annotation.BackColor);
            note.AlignmentH = XmlAnnotationConverter.GetHorzAlignmentFromType(annotation.TextJustification);
            note.FontName = XmlFontConverter.GetText(annotation.Font);
            note.FontSize = XmlFontConverter.GetHeight(annotation.Font);
            note.FontStyleART = XmlFontConverter.GetFontStyle(annotation.Font);
            note.FontDisablePPM = false;
            // Auto-size is forced on, whatever the annotation's AutoSize field holds.
            note.AutoSize = true;
            // Uniform padding of 20 on every side.
            note.Padding = new ImageGear.ART.ImGearARTThickness(20);
            note.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return note;
        }

        /// <summary>
        /// Measuring ruler between the first two annotation points, labelled with the chosen unit.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateRuler()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler)this.source;

            ImageGear.Core.IImGearRGBQuad penColor = XmlAnnotationConverter.GetColorFromHex(annotation.PenColor);
            // Needs at least two Points entries. Any further points are ignored.
            ImageGear.ART.ImGearARTRuler ruler = new ImageGear.ART.ImGearARTRuler(new ImageGear.Core.ImGearPoint((int)annotation.Points[0].X, (int)annotation.Points[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.Points[1].X, (int)annotation.Points[1].Y), penColor);
            int value;
            // One GaugeLength value sets both end-line lengths. A missing or unparsable value sets
            // both to 0; for example "12" gives 12 at each end.
            if (!string.IsNullOrEmpty(annotation.GaugeLength) && int.TryParse(annotation.GaugeLength, out value))
            {
                ruler.EndLineLength = value;
                ruler.StartLineLength = value;
            }
            else
            {
                ruler.EndLineLength = 0;
                ruler.StartLineLength = 0;
            }

            // When PenWidth is missing or not an integer, the ruler keeps its constructor's
            // default width rather than 0.
            if (!string.IsNullOrEmpty(annotation.PenWidth) && int.TryParse(annotation.PenWidth, out value))
                ruler.Width = value;

            // int.TryParse returns false for null or empty input, so no separate empty check is
            // needed. A failed parse keeps the default precision.
            if (int.TryParse(annotation.Precision, out value))
                ruler.Precision = value;

            ruler.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;
            ruler.Opacity = XmlAnnotationConverter.WPGetBSForColor(annotation.BackStyle);
            // Sets the label text and the scale ratios from the measurement choice and the stored
            // resolutions.
            this.ApplyMeasurement(ruler, annotation.MeasureChoice, annotation.ShowLength, annotation.ShowAbbreviations);
            ruler.FontName = XmlFontConverter.GetText(annotation.Font);
            ruler.FontSize = XmlFontConverter.GetHeight(annotation.Font);
            ruler.FontStyleART = XmlFontConverter.GetFontStyle(annotation.Font);
            ruler.FontDisablePPM = false;

            return ruler;
        }

        /// <summary>
        /// Sets the ruler's label and its X and Y aspect ratios from a measurement unit and the
        /// optional resolutions.
        /// </summary>
        private void ApplyMeasurement(ImageGear.ART.ImGearARTRuler ruler,
            ImageGear.ART.NotateXpress.Xml.Measurement measurement, bool showLength,
            bool showAbbreviations)
        {
            ImageGear.ART.ImGearARTMeasurementUnit unit = this.GetMeasurementUnit(measurement);
            ruler.IsLabelVisible = showLength;
            // With abbreviations on, the label is the unit's abbreviation. Otherwise the unit name
            // is adjusted below.
            if (showAbbreviations)
                ruler.Label = unit.Abbreviation;
            else
            {
                string name = unit.Name;
                // The name is compared with two fixed strings. The first match gets one suffix
                // appended, the second is replaced outright, and every other name gets a different
                // suffix appended.
                if (name == DE.B(1821))
                    name = name + DE.B(6311);
                else if (name == DE.B(1807))
                    name = DE.B(6316);
                else
                    name = name + DE.B(6325);
                ruler.Label = name;
            }
            // Both axes start at the unit's own ratio. These values stay only when the matching
            // resolution is zero or negative.
            ruler.AspectNumeratorX = unit.AspectNumerator;
            ruler.AspectDenominatorX = unit.AspectDenominator;
            ruler.AspectNumeratorY = unit.AspectNumerator;
            ruler.AspectDenominatorY = unit.AspectDenominator;
            // The numerator is kept and the denominator is scaled by the resolution times 39.37,
            // then truncated. For example, denominator 1 at 96 gives 96 * 39.37 = 3779.52, stored
            // as 3779.
            if (this.ResolutionX > 0)
            {
                ruler.AspectNumeratorX = unit.AspectNumerator;
                ruler.AspectDenominatorX = (int)(unit.AspectDenominator *
                    this.ResolutionX * 39.37);
            }
            // Same scaling for Y, so a non-square resolution gives the ruler different X and Y
            // ratios.
            if (this.ResolutionY > 0)
            {
                ruler.AspectNumeratorY = unit.AspectNumerator;
                ruler.AspectDenominatorY = (int)(unit.AspectDenominator *
                    this.ResolutionY * 39.37);
            }
        }

        /// <summary>
        /// Maps the annotation's measurement enum to the matching ART unit, one case per listed
        /// value.
        /// </summary>
        private ImageGear.ART.ImGearARTMeasurementUnit GetMeasurementUnit(
            ImageGear.ART.NotateXpress.Xml.Measurement measurement)
        {
            switch (measurement)
            {
                case ImageGear.ART.NotateXpress.Xml.Measurement.Inches:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Inch;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Feet:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Foot;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Yards:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Yard;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Miles:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Mile;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Micrometers:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Micrometer;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Millimeters:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Millimeter;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Centimeters:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Centimeter;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Decimeters:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Decimeter;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Meters:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Meter;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Dekameters:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Dekameter;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Kilometers:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Kilometer;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Pixels:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Pixel;
                case ImageGear.ART.NotateXpress.Xml.Measurement.Twips:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Twip;
                // Any value not listed above falls back to Pixel, the same unit as the explicit
                // Pixels case.
                default:
                    return ImageGear.ART.ImGearARTMeasurementUnit.Pixel;
            }
        }

        /// <summary>
        /// Embedded picture. Pixel data is decoded from the annotation's image data and placed in
        /// the bounding rectangle.
        /// </summary>
        private ImageGear.ART.ImGearARTMark CreateImage()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage)this.source;

            // Needs at least two BoundingRectangle entries, used as the image corners.
            ImageGear.ART.ImGearARTImage image =
                new ImageGear.ART.ImGearARTImage(new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[0].X, (int)annotation.BoundingRectangle[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.BoundingRectangle[1].X, (int)annotation.BoundingRectangle[1].Y)));
            // The password is passed as is, including null or empty, so WPGetBstr decides how to
            // handle a missing one.
            image.Page = XmlAnnotationConverter.WPGetBstr(annotation.ImageData, this.ImageDecodePassword);
            image.Border = XmlAnnotationConverter.GetImGearARTBorder(annotation.PenColor, annotation.PenWidth);
            image.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return image;
        }

        /// <summary>
        /// Angle-measuring mark from three points, with the label, arc radius and precision applied
        /// only when present and valid.
        /// </summary>
        private ImageGear.ART.ImGearARTProtractor CreateProtractor()
        {
            ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerProtractor annotation =
                (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerProtractor)this.source;

            ImageGear.Core.IImGearRGBQuad penColor = XmlAnnotationConverter.GetColorFromHex(annotation.PenColor);
            // Needs at least three Points entries. Entries 0, 1 and 2 are passed to the
            // constructor in that order.
            ImageGear.ART.ImGearARTProtractor protractor = new ImageGear.ART.ImGearARTProtractor(new ImageGear.Core.ImGearPoint((int)annotation.Points[0].X, (int)annotation.Points[0].Y), new ImageGear.Core.ImGearPoint((int)annotation.Points[1].X, (int)annotation.Points[1].Y), new ImageGear.Core.ImGearPoint((int)annotation.Points[2].X, (int)annotation.Points[2].Y), penColor);
            protractor.FontName = XmlFontConverter.GetText(annotation.Font);
            protractor.FontSize = XmlFontConverter.GetHeight(annotation.Font);
            protractor.FontStyleART = XmlFontConverter.GetFontStyle(annotation.Font);
            protractor.FontDisablePPM = false;
            protractor.Width = XmlAnnotationConverter.TryParceInt(annotation.PenWidth);
            protractor.Style = XmlAnnotationConverter.GetPenStyle(annotation.PenStyle);
            protractor.Opacity = XmlAnnotationConverter.WPGetPFSForColor(annotation.PenFillStyle);
            // The angle label shows only when ShowAngleSpecified is true and ShowAngle is true. An
            // unspecified flag hides it.
            protractor.IsLabelVisible = annotation.ShowAngleSpecified ? annotation.ShowAngle : false;
            // ArcRadius changes only when ShowGauge is set and GaugeLength parses. Otherwise the
            // constructor's radius stays.
            if (annotation.ShowGauge)
            {
                int gaugeLength = 0;
                if (!string.IsNullOrEmpty(annotation.GaugeLength))
                    if (int.TryParse(annotation.GaugeLength, out gaugeLength))
                        protractor.ArcRadius = gaugeLength;
            }
            // An empty or unparsable Precision keeps the protractor's default. For example, "2"
            // sets the precision to 2.
            int precision = 0;
            if (!string.IsNullOrEmpty(annotation.Precision))
                if (int.TryParse(annotation.Precision, out precision))
                    protractor.Precision = precision;
            protractor.Visible = annotation.Visible;
            this.isSelected = annotation.Selected;

            return protractor;
        }
    }
}
