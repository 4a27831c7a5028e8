/*
 * Converts values from NotateXpress XML annotation data into ImageGear ART settings: hex colour
 * strings, integer strings, back and pen fill styles, base64 image data, ruler units, line ends,
 * pen styles, text justification and orientation. Each method is static and stands alone, so they
 * can be called in any order, and GetImGearARTBorder just chains GetColorFromHex and TryParceInt.
 * The only shared state is the static UnitTable, which TagDSSizeUnitMode reads. Every enum mapping
 * falls back to a fixed default for an unlisted value instead of throwing.
 */
using System;

namespace A
{
	using ImageGear.ART;
	using System.Globalization;
	using ImageGear.ART.NotateXpress.Xml;
	using ImageGear.Core;
	using ImageGear.Display;
	using ImageGear.Formats;

    #region XmlAnnotationConverter

    internal class XmlAnnotationConverter
    {
        #region bang don vi do

        /// <summary>
        /// Created once for the type and shared by all calls; only TagDSSizeUnitMode looks entries
        /// up in it.
        /// </summary>
        static RulerUnitTable UnitTable = new RulerUnitTable();

        #endregion

        #region ham

        /// <summary>
        /// chuyen doi chuoi sang gia tri mau
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        internal static IImGearRGBQuad GetColorFromHex(string color)
        {
            // Reads the first six characters as hex pairs in red, green, blue order, so "FF8000"
            // gives 255, 128, 0. Characters after the sixth are ignored, a shorter string makes
            // Substring throw ArgumentOutOfRangeException, and non-hex digits make byte.Parse
            // throw FormatException.
            const NumberStyles NS_HEX = NumberStyles.HexNumber;
            return new ImGearRGBQuad()
            {
                Red = byte.Parse(color.Substring(0, 2), NS_HEX),
                Green = byte.Parse(color.Substring(2, 2), NS_HEX),
                Blue = byte.Parse(color.Substring(4, 2), NS_HEX),
            };
        }

        /// <summary>
        /// lay du lieu tu chuoi
        /// </summary>
        /// <param name="Color"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        internal static ImGearARTBorder GetImGearARTBorder(string Color, string Size)
        {
            // An unreadable Size gives a width of 0 through TryParceInt rather than an exception,
            // while a bad Color still throws.
            return new ImGearARTBorder(XmlAnnotationConverter.GetColorFromHex(Color), XmlAnnotationConverter.TryParceInt(Size));
        }

        /// <summary>
        /// chuyen doi kieu du lieu
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static int TryParceInt(string value)
        {
            // int.TryParse always assigns its out value, so the starting 1 never survives: "12"
            // returns 12, while null or "abc" return 0. The success flag is not used.
            int d = 1;
            bool b = int.TryParse(value, out d);
            return d;
        }

        /// <summary>
        /// chuyen doi kieu du lieu
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static int WPGetBSForColor(BackStyle type)
        {
            // Only Translucent gives the half value 127; Opaque, Transparent and any other value
            // give 255.
            switch (type)
            {
                case BackStyle.Opaque:
                    return 255;
                case BackStyle.Translucent:
                    return 127;
                case BackStyle.Transparent:
                    return 255;
                default:
                    return 255;
            }
        }

        /// <summary>
        /// chuyen doi kieu du lieu
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static int WPGetPFSForColor(PenFillStyle type)
        {
            // Opaque gives 255, Translucent and Invert both give 127, and any other value gives 0.
            switch (type)
            {
                case PenFillStyle.Opaque:
                    return 255;
                case PenFillStyle.Translucent:
                    return 127;
                case PenFillStyle.Invert:
                    return 127;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// tai anh
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        internal static ImGearRasterPage WPGetBstr(string Data, string Name)
        {
            // Throws FormatException if Data is not valid base64; the decoded array and Name then
            // go to ND.B before the buffer steps use the same array.
            byte[] bytesD = Convert.FromBase64String(Data);
            ND.B(bytesD, Name);
            // load buffer
            VDB buff = VDB.YB(new byte[bytesD.Length]);
            buff.IB(bytesD, 0, bytesD.Length);
            buff.GB = 0;
            // load image
            return (ImGearRasterPage)ImGearFileFormats.LoadPage(buff.FB, 0);
        }

        /// <summary>
        /// dinh dang kich thuoc
        /// </summary>
        /// <param name="ImGearRulerAttr"></param>
        /// <param name="Measure"></param>
        /// <param name="_rulerBars"></param>
        /// <param name="_isRulerFloat"></param>
        /// <param name="_InputResolution"></param>
        internal static void TagDSSizeUnitMode(ImGearARTRuler ImGearRulerAttr, Measurement Measure, bool _rulerBars, bool _isRulerFloat, IImGearResolution _InputResolution)
        {
            RulerUnit UnitDescr1;
            // If Measure has no entry in UnitTable nothing is written, so the ruler keeps its
            // earlier aspect values and label.
            if (XmlAnnotationConverter.UnitTable.TryGetValue(Measure, out UnitDescr1))
            {
                // Pixels use the entry's E and F for both axes and ignore the input resolution;
                // other units go through RulerUnitScale, so X and Y can differ.
                if (Measure == Measurement.Pixels)
                {
                    ImGearRulerAttr.AspectNumeratorX = ImGearRulerAttr.AspectNumeratorY = UnitDescr1.E;
                    ImGearRulerAttr.AspectDenominatorX = ImGearRulerAttr.AspectDenominatorY = UnitDescr1.F;
                }
                else
                {
                    RulerUnitScale UnitDescr2 = new RulerUnitScale();
                    UnitDescr2.L = _InputResolution;
                    UnitDescr2.K = UnitDescr1;
                    UnitDescr2.M();

                    ImGearRulerAttr.AspectNumeratorX = UnitDescr2.G;
                    ImGearRulerAttr.AspectNumeratorY = UnitDescr2.H;
                    ImGearRulerAttr.AspectDenominatorX = UnitDescr2.I;
                    ImGearRulerAttr.AspectDenominatorY = UnitDescr2.J;
                }
                // Once the unit is found the label is always set: empty when _rulerBars is false,
                // otherwise G of the entry when _isRulerFloat is true and H when it is false.
                if (_rulerBars)
                {
                    if (_isRulerFloat)
                    {
                        ImGearRulerAttr.Label = UnitDescr1.G;
                    }
                    else
                    {
                        ImGearRulerAttr.Label = UnitDescr1.H;
                    }
                }
                else
                {
                    ImGearRulerAttr.Label = "";
                }
            }
        }

        /// <summary>
        /// lay kieu dau mui ten
        /// </summary>
        /// <param name="Ls"></param>
        /// <returns></returns>
        internal static ImGearARTLineHeadType GetLineEnds(LineEndStyle Ls, out int AngleTo, out int AngleFrom)
        {
            // The starting angles, AngleFrom 45 and AngleTo 20, stay for most styles. Reverse
            // arrows change only AngleFrom, to 135, and Butt sets it to 90. An unknown style
            // zeroes both and returns NONE.
            AngleFrom = 45;
            AngleTo = 20;
            switch (Ls)
            {
                case LineEndStyle.Arrow:
                    return ImGearARTLineHeadType.POINTER;
                // Closed arrows map to OPEN and plain arrows to POINTER, so reverse forms differ
                // from their plain ones only in AngleFrom.
                case LineEndStyle.ClosedArrow:
                    return ImGearARTLineHeadType.OPEN;
                case LineEndStyle.ReverseArrow:
                    AngleFrom = 135;
                    return ImGearARTLineHeadType.POINTER;
                case LineEndStyle.ReverseClosedArrow:
                    AngleFrom = 135;
                    return ImGearARTLineHeadType.OPEN;
                // Butt and Slash both give SLASH and differ only by AngleFrom 90 against 45.
                case LineEndStyle.Butt:
                    AngleFrom = 90;
                    return ImGearARTLineHeadType.SLASH;
                case LineEndStyle.Circle:
                    return ImGearARTLineHeadType.CIRCLE;
                case LineEndStyle.Diamond:
                    return ImGearARTLineHeadType.DIAMOND;
                case LineEndStyle.Slash:
                    return ImGearARTLineHeadType.SLASH;
                case LineEndStyle.Square:
                    return ImGearARTLineHeadType.SQUARE;
                default:
                    AngleFrom = AngleTo = 0;
                    return ImGearARTLineHeadType.NONE;
            }
        }

        /// <summary>
        /// kieu but ve
        /// </summary>
        /// <param name="Ps"></param>
        /// <returns></returns>
        internal static ImGearARTPenStyle GetPenStyle(PenStyle Ps)
        {
            switch (Ps)
            {
                case PenStyle.Solid:
                    return ImGearARTPenStyle.SOLID;
                case PenStyle.Dash:
                    return ImGearARTPenStyle.DASH;
                case PenStyle.Dot:
                    return ImGearARTPenStyle.DOT;
                case PenStyle.DashDot:
                    return ImGearARTPenStyle.DASHDOT;
                case PenStyle.DashDotDot:
                    return ImGearARTPenStyle.DASHDOTDOT;
                default:
                    return ImGearARTPenStyle.SOLID;
            }
        }

        /// <summary>
        /// can le van ban
        /// </summary>
        /// <param name="tj"></param>
        /// <returns></returns>
        static internal ImGearAlignmentHModes GetHorzAlignmentFromType(TextJustification tj)
        {
            switch (tj)
            {
                case TextJustification.LeftJustify:
                    return ImGearAlignmentHModes.LEFT;
                case TextJustification.CenterJustify:
                    return ImGearAlignmentHModes.CENTER;
                case TextJustification.RightJustify:
                    return ImGearAlignmentHModes.RIGHT;
                default:
                    return ImGearAlignmentHModes.LEFT;
            }
        }

        /// <summary>
        /// chuyen doi huong hien thi
        /// </summary>
        /// <param name="ori"></param>
        /// <returns></returns>
        static internal ImGearOrientationModes GetOrientation(TextOrientation ori)
        {
            // Any unlisted orientation falls back to LEFT_TOP, which none of the four listed cases
            // returns.
            switch (ori)
            {
                case TextOrientation.Item0:
                    return ImGearOrientationModes.TOP_LEFT;
                case TextOrientation.Item2700:
                    return ImGearOrientationModes.RIGHT_TOP;
                case TextOrientation.Item1800:
                    return ImGearOrientationModes.BOTTOM_RIGHT;
                case TextOrientation.Item900:
                    return ImGearOrientationModes.LEFT_BOTTOM;
                default:
                    return ImGearOrientationModes.LEFT_TOP;
            }
        }


        #endregion
    }

    #endregion
}
