/*
 * Sets one color or opacity property on an ART mark by switching on its Type and casting it to the
 * matching concrete ImageGear mark class. Each color method copies only the red, green and blue of
 * the System.Drawing.Color into a new ImGearRGBQuad, so alpha is dropped and transparency is set
 * separately through SetOpacity. Which property a call writes depends on the mark type, so the
 * same call can recolor a border on one mark and a fill or text on another. The methods share no
 * state and need no call order; a type a method does not list is left unchanged without error.
 */
using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.ART;

using ImGearColor = ImageGear.Core.ImGearRGBQuad;

namespace A
{
    /// <summary>
    /// Contains methods to change ART marks properties.
    /// </summary>
    internal class ArtMarkProperties
    {
        #region Fill and pin call-out colors

        /// <summary>
        /// Changes the color of the given ART mark.
        /// </summary>
        public static void SetColor(ImGearARTMark mark, Color color)
        {
            // Outlined Rectangle, Ellipse, Polygon, Text, RichText and PopupText marks get
            // Border.Color here, and their fill goes through SetFillColor. Hollow variants get
            // BorderColor. Filled variants, Button, HotSpot, Highlighter, Redaction and Note get
            // FillColor. Line-like and measuring marks get Color. Callout, file, stamp, typed and
            // pin-up text marks get TextColor. A null mark throws on reading Type.
            switch (mark.Type)
            {
                    //owner-fill
                case ImGearARTMarkType.Button:
                    ((ImGearARTButton)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.HotSpot:
                    ((ImGearARTHotSpot)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Rectangle:
                    ((ImGearARTRectangle)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.FilledRectangle:
                    ((ImGearARTFilledRectangle)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.HollowRectangle:
                    ((ImGearARTHollowRectangle)mark).BorderColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.HIGHLIGHTER:
                    ((ImGearARTHighlighter)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.REDACTION:
                    ((ImGearARTRedaction)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    
                case ImGearARTMarkType.Ellipse:
                    ((ImGearARTEllipse)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.FilledEllipse:
                    ((ImGearARTFilledEllipse)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.HollowEllipse:
                    ((ImGearARTHollowEllipse)mark).BorderColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Line:
                    ((ImGearARTLine)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Arrow:
                    ((ImGearARTArrow)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Polyline:
                    ((ImGearARTPolyline)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.FreeLine:
                    ((ImGearARTFreeLine)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Polygon:
                    ((ImGearARTPolygon)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.FilledPolygon:
                    ((ImGearARTFilledPolygon)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.HollowPolygon:
                    ((ImGearARTHollowPolygon)mark).BorderColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.TextCallout:
                    ((ImGearARTTextCallout)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Note:
                    ((ImGearARTNote)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.TEXT_FROM_FILE:
                    ((ImGearARTTextFromFile)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.TEXT_STAMP:
                    ((ImGearARTTextStamp)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.TYPED_TEXT:
                    ((ImGearARTTypedText)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.PinUpText:
                    ((ImGearARTPinUpText)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Ruler:
                    ((ImGearARTRuler)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.PolyRuler:
                    ((ImGearARTPolyRuler)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Protractor:
                    ((ImGearARTProtractor)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.RichText:
                    ((ImGearARTRichText)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Point:
                    ((ImGearARTPoint)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.Curve:
                    ((ImGearARTCurve)mark).Color = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.PopupText:
                    ((ImGearARTPopupText)mark).Border.Color = new ImGearColor(color.R, color.G, color.B);
                    break;
            }
        }

        /// <summary>
        /// Changes fill color of the given ART mark.
        /// </summary>
        public static void SetFillColor(ImGearARTMark mark, Color color)
        {
            // Writes the second color of a mark, complementing SetColor. Line and Polyline get the
            // fill of their head, and Button and Note get TextColor. PinUpText gets PinColor, and
            // the outlined Text, Polygon, Rectangle, Ellipse, RichText and PopupText get
            // FillColor. Filled and Hollow variants, Arrow and every other unlisted type reach
            // default and stay unchanged.
            switch (mark.Type)
            {
                    //line head owner-fill
                case ImGearARTMarkType.Line:
                    ((ImGearARTLine)mark).HeadFillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    //polyline head owner-fill
                case ImGearARTMarkType.Polyline:
                    ((ImGearARTPolyline)mark).HeadFillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                // SetColor already writes the Button fill, so the second color goes to the button
                // text.
                case ImGearARTMarkType.Button:
                    ((ImGearARTButton)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    //text owner-fill
                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    // Together with SetColor on the border, this lets a Text mark carry a separate
                    // border and interior color.
                    break;
                    //polygon owner-fill
                case ImGearARTMarkType.Polygon:
                    ((ImGearARTPolygon)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    //rectangle owner-fill
                case ImGearARTMarkType.Rectangle:
                    ((ImGearARTRectangle)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    //ellipse owner-fill
                case ImGearARTMarkType.Ellipse:
                    ((ImGearARTEllipse)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                    //pin up owner-fill
                case ImGearARTMarkType.PinUpText:
                    ((ImGearARTPinUpText)mark).PinColor = new ImGearColor(color.R, color.G, color.B);
                    // The pin-up mark has no fill case here, so the second color is used for its
                    // pin.
                    break;
                    //rich text owner-fill
                case ImGearARTMarkType.RichText:
                    ((ImGearARTRichText)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                // Note mirrors Button: SetColor writes the fill and this call writes the text.
                case ImGearARTMarkType.Note:
                    ((ImGearARTNote)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;
                // A case label's position does not affect matching in a C# switch, so PopupText
                // below still reaches its own case despite following default.
                default:
                    break;
                    //popup text owner-fill
                case ImGearARTMarkType.PopupText:
                    ((ImGearARTPopupText)mark).FillColor = new ImGearColor(color.R, color.G, color.B);
                    break;
            }
        }

        /// <summary>
        /// Changes text color of the given ART mark.
        /// </summary>
        public static void SetTextColor(ImGearARTMark mark, Color color)
        {
            // Only Text and PopupText get their text color through this method. Callout, file,
            // stamp, typed and pin-up text marks take theirs from SetColor, and all other types
            // are ignored.
            switch (mark.Type)
            {
                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;

                case ImGearARTMarkType.PopupText:
                    ((ImGearARTPopupText)mark).TextColor = new ImGearColor(color.R, color.G, color.B);
                    break;
            }
        }

        /// <summary>
        /// Changes pin render color of the given ART mark.
        /// </summary>
        public static void SetPinColor(ImGearARTMark mark, Color color)
        {
            switch (mark.Type)
            {
                // Only Text has a Pin object handled here; the pin-up text mark gets its pin color
                // through SetFillColor.
                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).Pin.Color = new ImGearColor(color.R, color.G, color.B);
                    break;
            }
        }

        /// <summary>
        /// Changes the callout line color of the given ART mark.
        /// </summary>
        public static void SetCalloutLineColor(ImGearARTMark mark, Color color)
        {
            switch (mark.Type)
            {
                // TextCallout and Text both expose Callout.Line, so both cases write the same
                // nested property path.
                case ImGearARTMarkType.TextCallout:
                    ((ImGearARTTextCallout)mark).Callout.Line.Color = new ImGearColor(color.R, color.G, color.B);
                    break;
                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).Callout.Line.Color = new ImGearColor(color.R, color.G, color.B);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Changes the opacity of the given ART mark.
        /// </summary>
        public static void SetOpacity(ImGearARTMark mark, int opacity)
        {
            // Handles two kinds of mark. Button, HotSpot, Rectangle, Ellipse, Line, Polyline,
            // Polygon, Text, Ruler, PolyRuler, Protractor, RichText, Point, Curve and PopupText
            // receive the integer unchanged, with no range check here. Filled and Hollow shapes,
            // Arrow and FreeLine get only a boolean Highlight. Highlighter, Redaction, Note,
            // TextCallout and the other text marks are left unchanged.
            switch (mark.Type)
            {
                case ImGearARTMarkType.Button:
                    ((ImGearARTButton)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.HotSpot:
                    ((ImGearARTHotSpot)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Rectangle:
                    ((ImGearARTRectangle)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.FilledRectangle:
                    ((ImGearARTFilledRectangle)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.HollowRectangle:
                    ((ImGearARTHollowRectangle)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.Ellipse:
                    ((ImGearARTEllipse)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.FilledEllipse:
                    ((ImGearARTFilledEllipse)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.HollowEllipse:
                    ((ImGearARTHollowEllipse)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.Line:
                    ((ImGearARTLine)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Arrow:
                    ((ImGearARTArrow)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.Polyline:
                    ((ImGearARTPolyline)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.FreeLine:
                    ((ImGearARTFreeLine)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.Polygon:
                    ((ImGearARTPolygon)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.FilledPolygon:
                    ((ImGearARTFilledPolygon)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.HollowPolygon:
                    ((ImGearARTHollowPolygon)mark).Highlight = (opacity == 0) ? true : false;
                    break;

                case ImGearARTMarkType.Text:
                    ((ImGearARTText)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Ruler:
                    ((ImGearARTRuler)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.PolyRuler:
                    ((ImGearARTPolyRuler)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Protractor:
                    ((ImGearARTProtractor)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.RichText:
                    ((ImGearARTRichText)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Point:
                    ((ImGearARTPoint)mark).Opacity = opacity;
                    break;

                case ImGearARTMarkType.Curve:
                    ((ImGearARTCurve)mark).Opacity = opacity;
                    break;

                // As in SetFillColor, default precedes the PopupText case without changing which
                // case a PopupText mark matches.
                default:
                    break;
                
                case ImGearARTMarkType.PopupText:
                    ((ImGearARTPopupText)mark).Opacity = opacity;
                    break;
            }
        }

        #endregion
    }
}
