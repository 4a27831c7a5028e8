using System;
using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Represents the ImageGear for Windows Forms Annotations Mark templates.
    /// </summary>
    public class ImGearARTMarkTemplates
    {
        private ImGearARTText text;
        private ImGearARTRichText rich;
        private ImGearARTTextCallout callout;
        private ImGearARTPinUpText pinup;
        private ImGearARTTypedText typewriter;
        private ImGearARTTextStamp stamp;
        private ImGearARTTextFromFile textfromfile;
        private ImGearARTNote note;
        private ImGearARTRectangle rectangle;
        private ImGearARTHighlighter highlighter;
        private ImGearARTRedaction redaction;
        private ImGearARTFilledRectangle filledrect;
        private ImGearARTHollowRectangle hollrect;
        private ImGearARTEllipse ellipse;
        private ImGearARTFilledEllipse filledellipse;
        private ImGearARTHollowEllipse hollellipse;
        private ImGearARTAudio audio;
        private ImGearARTHotSpot hotspot;
        private ImGearARTButton button;
        private ImGearARTEncryption encrypted;
        private ImGearARTLine line;
        private ImGearARTArrow arrow;
        private ImGearARTPolygon polygon;
        private ImGearARTFilledPolygon filledpoly;
        private ImGearARTHollowPolygon hollpoly;
        private ImGearARTPolyline polyline;
        private ImGearARTPolyRuler polyruler;
        private ImGearARTCurve curve;
        private ImGearARTPoint point;
        private ImGearARTPolyline freehand;
        private ImGearARTImage image;
        private ImGearARTImageRef imageref;
        private ImGearARTImageEmb imageemb;
        private ImGearARTRuler ruler;
        private ImGearARTProtractor protractor;
        private ImGearARTPopupText popuptext;

        /// <summary>
        /// Initializes a new instance of the ImGearARTMarkTemplates class.
        /// </summary>
        public ImGearARTMarkTemplates()
        {
            // setup text templates ...

            int _compatibilityFlags = ImGearART.IsLegacyAppearanceModeEnabled ? 230 : 127;
            // This value is passed only to the Point template.
            int defaultFontRevision = 1;

            string fontFace = "Arial";
            // 12 * 15 / 16 = 11.25. The float literal keeps the fraction, which integer division
            // would drop.
            float fontSize = 12 * 15 / 16.0f;
            // scaling font at 100% resolution
            ImGearARTFontStyles fontStyle = ImGearARTFontStyles.Regular;
            // One empty rectangle is passed to every rectangle-based template. Each template
            // therefore starts with no extent until a mark is drawn.
            ImGearRectangle rect = new ImGearRectangle();
            // The colour variables are reused and reassigned throughout this constructor. Each
            // template receives the values current at its call, so reordering these blocks changes
            // the default colours.
            ImGearRGBQuad backColor = new ImGearRGBQuad(255, 255, 0);
            ImGearRGBQuad borderColor = new ImGearRGBQuad(0, 0, 0);
            ImGearRGBQuad textColor = new ImGearRGBQuad(0, 0, 0);
            // text

            Text = new ImGearARTText(rect, "", textColor, ImGearARTTextType.Fixed, -1, backColor, new ImGearARTBorder(borderColor, 1, 0), false,
            _compatibilityFlags, fontFace, fontSize, fontStyle, null, null);

            // popup text
            PopupText = new ImGearARTPopupText(rect, "", textColor, ImGearARTTextType.Fixed, -1, backColor, new ImGearARTBorder(borderColor, 1, 0), false,
            255, fontFace, fontSize, fontStyle, null, null);

            // pin up
            PinUp = new ImGearARTPinUpText(rect, "PinUp text", textColor);
            // note
            Note = new ImGearARTNote(rect, String.Empty, textColor, backColor, fontFace, fontSize, fontStyle);
            // text callout

            Callout = new ImGearARTTextCallout(rect, String.Empty, textColor, fontFace, fontSize, fontStyle, null);
            // text stamp
            Stamp = new ImGearARTTextStamp(rect, DateTime.Now.ToString(), textColor, fontFace, fontSize, fontStyle);
            // typewriter
            TypedText = new ImGearARTTypedText(rect, String.Empty, textColor, fontFace, fontSize, fontStyle);
            // text from file
            TextFromFile = new ImGearARTTextFromFile(rect, @"C:\ImgDoc.txt", textColor, fontFace, fontSize, fontStyle);
            // rich text
            RichText = new ImGearARTRichText(rect, String.Empty, backColor,
                                              new ImGearARTBorder(borderColor, 1, 0), _compatibilityFlags);
            // encryption 
            Encryption = new ImGearARTEncryption(rect, "Confidential data");

            // rectangle
            backColor = new ImGearRGBQuad(255, 0, 0);
            // Rectangle, FilledRectangle and HollowRectangle all share the red fill and black
            // border set here.
            borderColor = new ImGearRGBQuad(0, 0, 0);
            Rectangle = new ImGearARTRectangle(rect, backColor, borderColor, 0, 1, _compatibilityFlags);
            // filled rectangle
            FilledRectangle = new ImGearARTFilledRectangle(rect, backColor);
            // hollow rectangle
            HollowRectangle = new ImGearARTHollowRectangle(rect, borderColor, 2, false);

            // highlighter
            backColor = new ImGearRGBQuad(255, 255, 0);
            // This restores yellow after the red rectangle colours.
            Highlight = new ImGearARTHighlighter(rect, backColor);

            // redaction
            backColor = new ImGearRGBQuad(0, 0, 0);
            // The fill is black. Redaction reuses backColor, so this assignment must come before
            // the Redaction call.
            Redaction = new ImGearARTRedaction(rect, backColor);

            // button
            Button = new ImGearARTButton(rect, "&Button");
            // audio
            Audio = new ImGearARTAudio(rect, @"");
            // hot spot
            backColor = new ImGearRGBQuad(255, 00, 0);
            // The hot spot takes the red assigned just above, not the black from the redaction.
            HotSpot = new ImGearARTHotSpot(rect, backColor, _compatibilityFlags);

            // ellipse
            backColor = new ImGearRGBQuad(255, 255, 00);
            borderColor = new ImGearRGBQuad(0, 0, 0);
            // Ellipse, FilledEllipse and HollowEllipse share the yellow fill and black border set
            // here.
            Ellipse = new ImGearARTEllipse(rect, backColor, borderColor, 0, 1, _compatibilityFlags);
            // filled ellipse
            FilledEllipse = new ImGearARTFilledEllipse(rect, backColor);
            // hollow ellipse
            HollowEllipse = new ImGearARTHollowEllipse(rect, borderColor, 2, false);

            // setup poly templates ...

            ImGearPoint[] points = new ImGearPoint[2];
            // ... we'll use the last element of the array to initialize the point

            // setup vector templates ...
            // line
            borderColor = new ImGearRGBQuad(255, 00, 255);
            // Both endpoints start at the default point until the mark is drawn.
            Line = new ImGearARTLine(new ImGearPoint(), new ImGearPoint(), borderColor, 0, 1, _compatibilityFlags);
            // arrow
            Arrow = new ImGearARTArrow(new ImGearPoint(), new ImGearPoint(), borderColor, 1, false);
            // polygon
            backColor = new ImGearRGBQuad(0, 00, 255);
            borderColor = new ImGearRGBQuad(0, 0, 0);
            // The same two-element points array is passed to every poly template here. Both
            // elements keep their default values.
            Polygon = new ImGearARTPolygon(points, backColor, borderColor, 0, 1, _compatibilityFlags);
            // filled polygon
            FilledPolygon = new ImGearARTFilledPolygon(points, backColor);
            // hollow polygon
            HollowPolygon = new ImGearARTHollowPolygon(points, borderColor, 2, false);
            // polyline
            borderColor = new ImGearRGBQuad(00, 255, 00);
            // Polyline and Freehand are built with identical arguments apart from colour.
            Polyline = new ImGearARTPolyline(points, borderColor, 0, 1, _compatibilityFlags, false);
            // polyruler
            borderColor = new ImGearRGBQuad(255, 255, 00);
            PolyRuler = new ImGearARTPolyRuler(points, borderColor);
            // curve
            borderColor = new ImGearRGBQuad(255, 255, 255);
            Curve = new ImGearARTCurve(points, borderColor, 0, 1, 0.6f, _compatibilityFlags);
            // point                              
            borderColor = new ImGearRGBQuad(128, 00, 00);
            // This uses the last element of the shared points array, as the earlier note says.
            // With two elements, that is points[1].
            Point = new ImGearARTPoint(points[points.Length - 1], borderColor, defaultFontRevision, _compatibilityFlags);
            // freehand
            borderColor = new ImGearRGBQuad(00, 255, 255);
            Freehand = new ImGearARTPolyline(points, borderColor, 0, 1, _compatibilityFlags, false);
            // image
            Image = new ImGearARTImage(rect);
            // image embedded
            ImageEmbedded = new ImGearARTImageEmb(rect);
            // image reference
            ImageReference = new ImGearARTImageRef(rect);

            // ruler
            borderColor = new ImGearRGBQuad(255, 255, 00);
            // Ruler and Protractor take their points from the same default array, so all the
            // endpoints coincide at first.
            Ruler = new ImGearARTRuler(points[0], points[1], borderColor);
            // protractor
            borderColor = new ImGearRGBQuad(255, 0, 0);
            Protractor = new ImGearARTProtractor(points[0], points[1], points[1], borderColor);
            // This is set after construction because the protractor constructor shown here takes
            // no radius.
            Protractor.ArcRadius = 20;
        }

        /// <summary>
        /// Gets or sets the ImGearARTText instance.
        /// </summary>
        public ImGearARTText Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTRichText instance.
        /// </summary>
        public ImGearARTRichText RichText
        {
            get
            {
                return rich;
            }
            set
            {
                rich = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTTextCallout instance.
        /// </summary>
        public ImGearARTTextCallout Callout
        {
            get
            {
                return callout;
            }
            set
            {
                callout = value;
            }
        }

        /// <summary>
        /// Gets or sets the ImGearARTPinUpText instance.
        /// </summary>
        public ImGearARTPinUpText PinUp
        {
            get
            {
                return pinup;
            }
            set
            {
                pinup = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTTypedText instance.
        /// </summary>
        public ImGearARTTypedText TypedText
        {
            get
            {
                return typewriter;
            }
            set
            {
                typewriter = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTTextStamp instance.
        /// </summary>
        public ImGearARTTextStamp Stamp
        {
            get
            {
                return stamp;
            }
            set
            {
                stamp = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTTextFromFile instance.
        /// </summary>
        public ImGearARTTextFromFile TextFromFile
        {
            get
            {
                return textfromfile;
            }
            set
            {
                textfromfile = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTNote instance.
        /// </summary>
        public ImGearARTNote Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTRectangle instance.
        /// </summary>
        public ImGearARTRectangle Rectangle
        {
            get
            {
                return rectangle;
            }
            set
            {
                rectangle = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTHighlighter instance.
        /// </summary>
        public ImGearARTHighlighter Highlight
        {
            get
            {
                return highlighter;
            }
            set
            {
                highlighter = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTRedaction instance.
        /// </summary>
        public ImGearARTRedaction Redaction
        {
            get
            {
                return redaction;
            }
            set
            {
                redaction = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTFilledRectangle instance.
        /// </summary>
        public ImGearARTFilledRectangle FilledRectangle
        {
            get
            {
                return filledrect;
            }
            set
            {
                filledrect = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTHollowRectangle instance.
        /// </summary>
        public ImGearARTHollowRectangle HollowRectangle
        {
            get
            {
                return hollrect;
            }
            set
            {
                hollrect = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTEllipse instance.
        /// </summary>
        public ImGearARTEllipse Ellipse
        {
            get
            {
                return ellipse;
            }
            set
            {
                ellipse = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTFilledEllipse instance.
        /// </summary>
        public ImGearARTFilledEllipse FilledEllipse
        {
            get
            {
                return filledellipse;
            }
            set
            {
                filledellipse = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTHollowEllipse instance.
        /// </summary>
        public ImGearARTHollowEllipse HollowEllipse
        {
            get
            {
                return hollellipse;
            }
            set
            {
                hollellipse = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTAudio instance.
        /// </summary>
        public ImGearARTAudio Audio
        {
            get
            {
                return audio;
            }
            set
            {
                audio = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTHotSpot instance.
        /// </summary>
        public ImGearARTHotSpot HotSpot
        {
            get
            {
                return hotspot;
            }
            set
            {
                hotspot = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTButton instance.
        /// </summary>
        public ImGearARTButton Button
        {
            get
            {
                return button;
            }
            set
            {
                button = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTEncryption instance.
        /// </summary>
        public ImGearARTEncryption Encryption
        {
            get
            {
                return encrypted;
            }
            set
            {
                encrypted = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTLine instance.
        /// </summary>
        public ImGearARTLine Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTArrow instance.
        /// </summary>
        public ImGearARTArrow Arrow
        {
            get
            {
                return arrow;
            }
            set
            {
                arrow = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPolygon instance.
        /// </summary>
        public ImGearARTPolygon Polygon
        {
            get
            {
                return polygon;
            }
            set
            {
                polygon = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTFilledPolygon instance.
        /// </summary>
        public ImGearARTFilledPolygon FilledPolygon
        {
            get
            {
                return filledpoly;
            }
            set
            {
                filledpoly = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTHollowPolygon instance.
        /// </summary>
        public ImGearARTHollowPolygon HollowPolygon
        {
            get
            {
                return hollpoly;
            }
            set
            {
                hollpoly = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPolyline instance.
        /// </summary>
        public ImGearARTPolyline Polyline
        {
            get
            {
                return polyline;
            }
            set
            {
                polyline = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPolyRuler instance.
        /// </summary>
        public ImGearARTPolyRuler PolyRuler
        {
            get
            {
                return polyruler;
            }
            set
            {
                polyruler = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTCurve instance.
        /// </summary>
        public ImGearARTCurve Curve
        {
            get
            {
                return curve;
            }
            set
            {
                curve = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPoint instance.
        /// </summary>
        public ImGearARTPoint Point
        {
            get
            {
                return point;
            }
            set
            {
                point = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPolyline instance.
        /// </summary>
        public ImGearARTPolyline Freehand
        {
            get
            {
                return freehand;
            }
            set
            {
                freehand = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTImage instance.
        /// </summary>
        public ImGearARTImage Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTImageRef instance.
        /// </summary>
        public ImGearARTImageRef ImageReference
        {
            get
            {
                return imageref;
            }
            set
            {
                imageref = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTImageEmb instance.
        /// </summary>
        public ImGearARTImageEmb ImageEmbedded
        {
            get
            {
                return imageemb;
            }
            set
            {
                imageemb = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTRuler instance.
        /// </summary>
        public ImGearARTRuler Ruler
        {
            get
            {
                return ruler;
            }
            set
            {
                ruler = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTProtractor instance.
        /// </summary>
        public ImGearARTProtractor Protractor
        {
            get
            {
                return protractor;
            }
            set
            {
                protractor = value;
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPopupText instance.
        /// </summary>
        public ImGearARTPopupText PopupText
        {
            get
            {
                return popuptext;
            }
            set
            {
                popuptext = value;
            }
        }
    }
}
