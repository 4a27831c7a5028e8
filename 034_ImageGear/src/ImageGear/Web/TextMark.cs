/*
 * Converts a text annotation between three forms and the common property set held here. The three
 * forms are an ART XML mark object, a live ImGearARTText mark and a SortedList of short-keyed
 * string parameters. Each constructor reads one of these forms into the private fields and into
 * members inherited from AnnotationMark (Lc, Lw, Ls, Visibility, Mi, _markeropacity). OB writes
 * the fields out as a parameter string, MB builds a new XML mark and NB builds a new
 * ImGearARTText. The short key names used by the SortedList constructor are the same names given
 * to the DataMember properties, so a value written under one key is read back under that key. The
 * nested CallOut class holds callout settings on its own, using the same member names as
 * TextMark's callout properties.
 */
using ImageGear.ART.XML;
using ImageGear.ART;
using System.Runtime.Serialization; 
using System.Text;
using System.Globalization;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System;
using System.Collections.Generic;
using System.Linq; 
using System.ServiceModel;
using System.ServiceModel.Web;

using ImageGear.Core;
using ImageGear.Display;  

using AlignmentVerticleModes = ImageGear.Display.ImGearAlignmentVModes;
using AlignmentHorizontalModes = ImageGear.Display.ImGearAlignmentHModes;

namespace ImageGear.Web
{
    #region Mark Classes
    /// <summary>
    /// Includes all the properties of an ART text mark
    /// </summary>
    [KnownType(typeof(TextMark))]
    [DataContract]
    public class TextMark : AnnotationMark
    {
        /// <summary>
        /// Text shown by the mark. OB writes EmptyTextFormat when this is null or empty, and the
        /// encoded text otherwise.
        /// </summary>
        private string _markertext;
        /// <summary>
        /// Horizontal alignment. In the XML form it shares one int with the vertical alignment,
        /// with horizontal in the high nibble and vertical in the low nibble.
        /// </summary>
        private AlignmentHorizontalModes _markertextalignment;
        private AlignmentVerticleModes _markertextverticalalignment;
        /// <summary>
        /// Six-digit hex color strings like this one are turned into bytes by
        /// EUtility.HexStringToRGB, whose result is read at indexes 0, 1 and 2 as red, green and
        /// blue.
        /// </summary>
        private string _markertextcolor;
        /// <summary>
        /// Text opacity. A value of -1 read from ART is replaced with 255, and OB writes
        /// DefaultTextOpacityFormat when the field still holds -1.
        /// </summary>
        private double _markertextopacity;
        private OrientationModes _markertextrotation;
        /// <summary>
        /// Fill color as a hex string. MB and NB apply a fill only when this is non-null and
        /// _fillvisibility is true.
        /// </summary>
        private string _fillcolor;
        private string _calloutcolor;
        /// <summary>
        /// True when the callout has a line. MB and NB build a callout when either this or
        /// _showcallout is true, and add the line only when this is true.
        /// </summary>
        private bool _callouthasline;
        private PenStyle _calloutstyle;
        /// <summary>
        /// Point the callout targets. It is rounded to ints with Convert.ToInt32 when written to
        /// XML or to a live mark.
        /// </summary>
        private PointF _callcoordinate;
        private CalloutType _calluttype;
        private bool _showcallout;
        /// <summary>
        /// Callout line width, kept as double here and rounded with Convert.ToInt32 on output,
        /// which rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private double _calloutwidth;
        private string _markerfontfamily;
        private double _markerfontsize;
        private FontStyles _markerfontstyle;
        /// <summary>
        /// Controls whether the border, taken from the base Lc, Lw and Ls, is written. It is
        /// exposed as Lv and also decides whether a callout with no line color borrows the border
        /// color.
        /// </summary>
        private bool _showlinecolor;
        private bool _fillvisibility;

        /// <summary>
        /// Default constructor of this class
        /// </summary>
        internal TextMark()
            : base(MarkType.Text)
        {
            // Font family and size are not assigned here, so they stay null and 0 until Fn and Fs
            // are set.
            _markertext = string.Empty;
            _markertextalignment = AlignmentHorizontalModes.LEFT;
            _markertextverticalalignment = AlignmentVerticleModes.TOP;
            _markertextcolor = "000000";
            _markertextopacity = 255;
            _markertextrotation = OrientationModes.Top_Left;
            _fillcolor = null;
            _markerfontstyle = FontStyles.Regular;
            _fillvisibility = true;
            _showcallout = false;
            _calloutwidth = 1;
            _calluttype = CalloutType.Triangle;
            _calloutcolor = "000000";
            _callouthasline = false;
            _calloutstyle = PenStyle.Solid;
        }

        /// <summary>
        /// Constructor to create text mark from XMl configuration
        /// </summary>
        internal TextMark(ImGearARTMarkObjectXML markobject)
            : base(MarkType.Text)
        {
            // Every callout field set here is reassigned by the callout block further down, in
            // both its branches.
            _showcallout = false;
            _calloutwidth = 1;
            _calluttype = CalloutType.Triangle;
            _calloutstyle = PenStyle.Solid;
            _calloutcolor = "000000";
            _callouthasline = false;

            // The explicit cast throws InvalidCastException if the mark object's Item holds a
            // different XML mark type.
            ImGearARTTextXML markerobject = (ImGearARTTextXML)(markobject.Item);

            // Missing bounds become a zero rectangle at the origin.
            if (markerobject.Bounds != null)
            {
                SetMarkLocationrs(markerobject.Bounds.X, markerobject.Bounds.Y, markerobject.Bounds.Width, markerobject.Bounds.Height);
            }
            else
            {
                SetMarkLocationrs(0, 0, 0, 0);
            }

            // The border counts as shown only when both the border and its color exist. Otherwise
            // it is hidden with black color, zero width and solid style.
            if (markerobject.Border != null)
            {
                if (markerobject.Border.Color != null)
                {
                    _showlinecolor = true;
                    // The border's RGB bytes are stored as a hex string so they match the string
                    // form used by the other color fields.
                    Lc = EUtility.RGBToHexString(markerobject.Border.Color.Red, markerobject.Border.Color.Green, markerobject.Border.Color.Blue);
                    Lw = markerobject.Border.Width;
                    Ls = (PenStyle)markerobject.Border.Style;
                }
                else
                {
                    _showlinecolor = false;
                    Lc = "000000";
                    Lw = 0.0;
                    Ls = PenStyle.Solid;
                }
            }
            else
            {
                _showlinecolor = false;
                Lc = "000000";
                Lw = 0.0;
                Ls = PenStyle.Solid;
            }
            // Without a fill color the fill is hidden and the color falls back to black, so MB and
            // NB leave the fill out.
            if (markerobject.FillColor != null)
            {
                _fillcolor = EUtility.RGBToHexString(markerobject.FillColor.Red, markerobject.FillColor.Green, markerobject.FillColor.Blue);
                _fillvisibility = true;
            }
            else
            {
                _fillcolor = "000000";
                _fillvisibility = false;
            }
            // Opacity is stored in the base class field that MB and NB later round to an int.
            _markeropacity = markerobject.Opacity;
            Visibility = markerobject.Mark.Visible;
            // The ID is formatted with invariant culture, so digits do not depend on the server
            // locale.
            Mi = markobject.ID.ToString(CultureInfo.InvariantCulture);
            
            _markertext = markerobject.Text;

            // One int holds both alignments: the mask 0xF0 keeps the horizontal part and 0xF keeps
            // the vertical part. For 0x21, horizontal becomes 0x20 and vertical 0x01. MB joins
            // them back with a bitwise OR.
            _markertextalignment = (AlignmentHorizontalModes)(markerobject.Alignment & 0xF0);
            _markertextverticalalignment = (AlignmentVerticleModes)(markerobject.Alignment & 0xF);
            _markertextcolor = EUtility.RGBToHexString(markerobject.TextColor.Red, markerobject.TextColor.Green, markerobject.TextColor.Blue);
            _markertextopacity = markerobject.TextOpacity;
            // A text opacity of -1 is read as fully opaque (255), so later output never carries -1
            // from this source.
            if (_markertextopacity == ((int)-1))
            {
                _markertextopacity = 255;
            }
            // Orientation and font style are cast straight from the stored ints into the local
            // enums, keeping their numeric values.
            _markertextrotation = (OrientationModes)markerobject.Orientation;
            _markerfontfamily = markerobject.Font.Name;
            _markerfontsize = markerobject.Font.Size;
            _markerfontstyle = (FontStyles)markerobject.Font.Style;

            // A callout with a line but no line color borrows the border color when the border is
            // shown. When the border is hidden, the color falls back to black and the line flag is
            // cleared again, while the line's style and width are still copied below.
            if (markerobject.Callout != null)
            {
                _showcallout = true;
                if (markerobject.Callout.Line != null)
                {
                    _callouthasline = true;
                    if (markerobject.Callout.Line.Color != null)
                    {
                        _calloutcolor = EUtility.RGBToHexString(markerobject.Callout.Line.Color.Red, markerobject.Callout.Line.Color.Green, markerobject.Callout.Line.Color.Blue);
                    }
                    else
                    {
                        if (_showlinecolor)
                        {
                            _calloutcolor = Lc;
                        }
                        else
                        {
                            _calloutcolor = "000000";
                            _callouthasline = false;
                        }
                    }
                    _calloutstyle = (PenStyle)markerobject.Callout.Line.Style;
                    _calloutwidth = markerobject.Callout.Line.Width;
                }
                else
                {
                    // A callout with no line keeps its type and target point but gets a zero-width
                    // black solid line setting.
                    _callouthasline = false;
                    _calloutcolor = "000000";
                    _calloutstyle = PenStyle.Solid;
                    _calloutwidth = 0;
                }
                _calluttype = (CalloutType)markerobject.Callout.Type;
                _callcoordinate = new PointF(markerobject.Callout.X, markerobject.Callout.Y);
            }
            else
            {
                // With no callout, the type falls back to Line, which differs from the Triangle
                // default used by the other constructors' starting values.
                _showcallout = false;
                _callouthasline = false;
                _calloutcolor = "000000";
                _callcoordinate = new PointF(0, 0);
                _calloutstyle = PenStyle.Solid;
                _calloutwidth = 0;
                _calluttype = CalloutType.Line;
            }
        }

        /// <summary>
        /// Constructor to init the text mark instance from ART mask
        /// </summary>
        internal TextMark(ImGearARTText markobject)
            : base(MarkType.Text)
        {
            // Like the XML constructor, these starting callout values are all replaced by the
            // callout block below.
            _showcallout = false;
            _calloutwidth = 1;
            _calluttype = CalloutType.Triangle;
            _calloutstyle = PenStyle.Solid;
            _calloutcolor = "000000";
            _callouthasline = false;
            // Position comes from the mark's X and Y, while width and height come from its Bounds.
            SetMarkLocationrs(markobject.X, markobject.Y, markobject.Bounds.Width, markobject.Bounds.Height);

            // Border handling follows the XML constructor: a missing border or a missing border
            // color hides the line and resets it to black, zero width and solid.
            if (markobject.Border != null)
            {
                if (markobject.Border.Color != null)
                {
                    _showlinecolor = true;
                    Lc = EUtility.RGBToHexString(markobject.Border.Color.Red, markobject.Border.Color.Green, markobject.Border.Color.Blue);
                    Lw = markobject.Border.Width;
                    Ls = (PenStyle)markobject.Border.Style;
                }
                else
                {
                    _showlinecolor = false;
                    Lc = "000000";
                    Lw = 0.0;
                    Ls = PenStyle.Solid;
                }
            }
            else
            {
                _showlinecolor = false;
                Lc = "000000";
                Lw = 0.0;
                Ls = PenStyle.Solid;
            }
            // A missing fill color gives a black, hidden fill, exactly as in the XML constructor.
            if (markobject.FillColor != null)
            {
                _fillcolor = EUtility.RGBToHexString(markobject.FillColor.Red, markobject.FillColor.Green, markobject.FillColor.Blue);
                _fillvisibility = true;
            }
            else
            {
                _fillcolor = "000000";
                _fillvisibility = false;
            }
            _markeropacity = markobject.Opacity;
            Visibility = markobject.Visible;
            Mi = markobject.Id.ToString();
            // The live mark's UserData is kept in the base field _markerobject.
            _markerobject = markobject.UserData;

            _markertext = markobject.Text;
            // The live mark already exposes the two alignments separately, so no nibble split is
            // needed.
            _markertextalignment = markobject.AlignmentH;
            _markertextverticalalignment = markobject.AlignmentV;
            _markertextcolor = EUtility.RGBToHexString(markobject.TextColor.Red, markobject.TextColor.Green, markobject.TextColor.Blue);
            _markertextopacity = markobject.TextOpacity;
            // -1 text opacity is replaced with 255, as in the XML constructor.
            if (_markertextopacity == ((int)-1))
            {
                _markertextopacity = 255;
            }
            _markertextrotation = (OrientationModes)markobject.Orientation;
            _markerfontfamily = markobject.FontName;
            _markerfontsize = markobject.FontSize;
            _markerfontstyle = (FontStyles)markobject.FontStyleART;

            // The callout rules match the XML constructor: a line with no color borrows the border
            // color only while the border is shown, and otherwise the line flag is cleared.
            if (markobject.Callout != null)
            {
                _showcallout = true;
                if (markobject.Callout.Line != null)
                {
                    _callouthasline = true;
                    if (markobject.Callout.Line.Color != null)
                    {
                        _calloutcolor = EUtility.RGBToHexString(markobject.Callout.Line.Color.Red, markobject.Callout.Line.Color.Green, markobject.Callout.Line.Color.Blue);
                    }
                    else
                    {
                        if (_showlinecolor)
                        {
                            _calloutcolor = Lc;
                        }
                        else
                        {
                            _calloutcolor = "000000";
                            _callouthasline = false;
                        }

                    }
                    _calloutstyle = (PenStyle)markobject.Callout.Line.Style;
                    _calloutwidth = markobject.Callout.Line.Width;
                }
                else
                {
                    _callouthasline = false;
                    _calloutcolor = "000000";
                    _calloutstyle = PenStyle.Solid;
                    _calloutwidth = 0;
                }

                // The callout type and target point are copied whether or not the callout has a
                // line.
                _calluttype = (CalloutType)markobject.Callout.Type;
                _callcoordinate = new PointF(markobject.Callout.X, markobject.Callout.Y);
            }
            else
            {
                _showcallout = false;
                _callouthasline = false;
                _calloutcolor = "000000";
                _callcoordinate = new PointF(0, 0);
                _calloutstyle = PenStyle.Solid;
                _calloutwidth = 0;
                _calluttype = CalloutType.Line;
            }
        }

        /// <summary>
        /// Constructor to initialize the instance of this class from Sorted list.
        /// </summary>
        internal TextMark(SortedList markobject)
            : base(MarkType.Text)
        {
            // Defaults for the parameter-list form: a white visible fill, Arial at 11.5, and a
            // shown border. Callout fields are not set here and keep their type defaults unless
            // callout keys are present.
            _markertext = string.Empty;
            _markertextalignment = AlignmentHorizontalModes.LEFT;
            _markertextverticalalignment = AlignmentVerticleModes.TOP;
            _markertextcolor = "000000";
            _markertextopacity = 255;
            _markertextrotation = OrientationModes.Top_Left;
            _fillvisibility = true;
            _fillcolor = "FFFFFF";
            _markerfontfamily = "Arial";
            _markerfontsize = 11.5;
            _markerfontstyle = FontStyles.Regular;
            _showlinecolor = true;

            // Passes the list to the base class's SetPrimiProperties before the text-specific keys
            // below are read.
            SetPrimiProperties(markobject);

            // Each value in the list is an ArrayList whose first element is the string value, and
            // only that element is read.
            if (markobject.ContainsKey("te"))
            {
                ArrayList parameter = (ArrayList)(markobject["te"]);
                _markertext = ((string)parameter[0]);
            }

            // The TryParse result is not checked. A value that fails to parse leaves xx at 0, so
            // "abc" sets the alignment to enum value 0.
            if (markobject.ContainsKey("tha"))
            {
                ArrayList parameter = (ArrayList)(markobject["tha"]);
                int xx;
                bool result = int.TryParse((string)parameter[0], out xx);
                _markertextalignment = (AlignmentHorizontalModes)(xx);
            }

            if (markobject.ContainsKey("tva"))
            {
                ArrayList parameter = (ArrayList)(markobject["tva"]);
                int xx;
                bool result = int.TryParse((string)parameter[0], out xx);
                _markertextverticalalignment = (AlignmentVerticleModes)(xx);
            }

            if (markobject.ContainsKey("tc"))
            {
                ArrayList parameter = (ArrayList)(markobject["tc"]);
                _markertextcolor = ((string)parameter[0]);
            }
            // 255 is passed as the second argument to Parse_Double, matching the default assigned
            // above.
            if (markobject.ContainsKey("to"))
            {
                ArrayList parameter = (ArrayList)(markobject["to"]);
                _markertextopacity = ImGearService.Parse_Double((string)parameter[0], 255);
            }

            // Orientation, like the alignments, becomes enum value 0 when its string does not
            // parse.
            if (markobject.ContainsKey("tor"))
            {
                ArrayList parameter = (ArrayList)(markobject["tor"]);
                int xx;
                bool result = int.TryParse((string)parameter[0], out xx);
                _markertextrotation = (OrientationModes)(xx);
            }

            if (markobject.ContainsKey("fn"))
            {
                ArrayList parameter = (ArrayList)(markobject["fn"]);
                _markerfontfamily = ((string)parameter[0]);
            }

            // 11.5 is passed to Parse_Double as the second argument, matching the default size
            // above.
            if (markobject.ContainsKey("fs"))
            {
                ArrayList parameter = (ArrayList)(markobject["fs"]);
                _markerfontsize = ImGearService.Parse_Double((string)parameter[0], 11.5);
            }

            // The font style is parsed as an int and cast, so unknown numbers still become enum
            // values.
            if (markobject.ContainsKey("fst"))
            {
                ArrayList parameter = (ArrayList)(markobject["fst"]);
                int xx;
                bool result = int.TryParse((string)parameter[0], out xx);
                _markerfontstyle = (FontStyles)(xx);
            }

            if (markobject.ContainsKey("fc"))
            {
                ArrayList parameter = (ArrayList)(markobject["fc"]);
                _fillcolor = ((string)parameter[0]);
            }

            // Callout keys are read only when "clid" or "cv" is present. Without both, the callout
            // flags stay false, the color stays null and the width, style and type stay zero, so
            // MB and NB build no callout.
            if (markobject.ContainsKey("clid") || markobject.ContainsKey("cv"))
            {
                if (markobject.ContainsKey("clid"))
                {
                    ArrayList parameter = (ArrayList)(markobject["clid"]);
                    // Only the text "true", compared after lowercasing and trimming, counts as
                    // true. " TRUE " gives true, while "1" or "yes" gives false.
                    if (((string)parameter[0]).ToLower(CultureInfo.InvariantCulture).Trim().Equals("true"))
                    {
                        _callouthasline = true;
                    }
                    else
                    {
                        _callouthasline = false;
                    }
                }

                if (markobject.ContainsKey("cv"))
                {
                    ArrayList parameter = (ArrayList)(markobject["cv"]);
                    if (((string)parameter[0]).ToLower(CultureInfo.InvariantCulture).Trim().Equals("true"))
                    {
                        _showcallout = true;
                    }
                    else
                    {
                        _showcallout = false;
                    }
                }

                if (markobject.ContainsKey("clc"))
                {
                    ArrayList parameter = (ArrayList)(markobject["clc"]);
                    _calloutcolor = ((string)parameter[0]);
                }

                if (markobject.ContainsKey("cls"))
                {
                    ArrayList parameter = (ArrayList)(markobject["cls"]);
                    int xx;
                    bool result = int.TryParse((string)parameter[0], out xx);
                    _calloutstyle = (PenStyle)(xx);
                }

                // Parse_Double is called here with no second argument, unlike the opacity and font
                // size parses above.
                if (markobject.ContainsKey("clw"))
                {
                    ArrayList parameter = (ArrayList)(markobject["clw"]);
                    _calloutwidth = ImGearService.Parse_Double((string)parameter[0]);
                }

                if (markobject.ContainsKey("ct"))
                {
                    ArrayList parameter = (ArrayList)(markobject["ct"]);
                    int xx;
                    bool result = int.TryParse((string)parameter[0], out xx);
                    _calluttype = (CalloutType)(xx);
                }

                // The target point is reset to the origin so it is defined even when "cp" is
                // missing.
                _callcoordinate = new PointF();
                if (markobject.ContainsKey("cp"))
                {
                    // "cp" holds a nested SortedList whose "x" and "y" keys each map to an
                    // ArrayList with one string coordinate.
                    SortedList ccc = (SortedList)(((ArrayList)(markobject["cp"]))[0]);

                    ArrayList asizeParams = (ArrayList)(ccc["x"]);
                    ArrayList wValParams = (ArrayList)(ccc["y"]);

                    _callcoordinate = new PointF(ImGearService.Parse_Float((string)asizeParams[0]), ImGearService.Parse_Float((string)wValParams[0]));
                }
            }
            // Line and fill visibility keys are read even when no callout keys exist, using the
            // same "true" test.
            if (markobject.ContainsKey("lv"))
            {
                ArrayList parameter = (ArrayList)(markobject["lv"]);
                if (((string)parameter[0]).ToLower(CultureInfo.InvariantCulture).Trim().Equals("true"))
                {
                    _showlinecolor = true;
                }
                else
                {
                    _showlinecolor = false;
                }
            }

            if (markobject.ContainsKey("fv"))
            {
                ArrayList parameter = (ArrayList)(markobject["fv"]);
                if (((string)parameter[0]).ToLower(CultureInfo.InvariantCulture).Trim().Equals("true"))
                {
                    _fillvisibility = true;
                }
                else
                {
                    _fillvisibility = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the fill color  
        /// </summary>
        [DataMember(Name = "fc")]
        public string Fc
        {
            // The fill color is returned as stored, in any letter case. OB lowercases it when
            // writing.
            get
            {
                return _fillcolor;
            }
            set
            {
                _fillcolor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the TextMark.
        /// </summary>
        [DataMember(Name = "te")]
        public string Te
        {
            get
            {
                return _markertext;
            }
            set
            {
                _markertext = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the text.
        /// </summary>
        [DataMember(Name = "tha")]
        public AlignmentHorizontalModes Tha
        {
            // This accessor exposes the horizontal part only. MB ORs it with Tva into the single
            // XML alignment int.
            get
            {
                return _markertextalignment;
            }
            set
            {
                _markertextalignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the text.
        /// </summary>
        [DataMember(Name = "tva")]
        public AlignmentVerticleModes Tva
        {
            get
            {
                return _markertextverticalalignment;
            }
            set
            {
                _markertextverticalalignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        [DataMember(Name = "tc")]
        public string Tc
        {
            get
            {
                return _markertextcolor;
            }
            set
            {
                _markertextcolor = value;
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the text.
        /// </summary>
        [DataMember(Name = "to")]
        public double To
        {
            // The opacity is returned raw, so a value of -1 set through this property reaches OB,
            // which then writes the default opacity format.
            get
            {
                return _markertextopacity;
            }
            set
            {
                _markertextopacity = value;
            }
        }

        /// <summary>
        /// Gets or sets the text rotation orientation of the mark.
        /// </summary>
        [DataMember(Name = "tor")]
        public OrientationModes Tor
        {
            get
            {
                return _markertextrotation;
            }
            set
            {
                _markertextrotation = value;
            }
        }

        /// <summary>
        /// Gets or sets the fill visibility of the mark.
        /// </summary>
        [DataMember(Name = "fv")]
        public bool Fv
        {
            get
            {
                return _fillvisibility;
            }
            set
            {
                _fillvisibility = value;
            }
        }

        /// <summary>
        /// Gets or sets the font family of the mark.
        /// </summary> 
        [DataMember(Name = "fn")]
        public string Fn
        {
            get
            {
                return _markerfontfamily;
            }
            set
            {
                _markerfontfamily = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        [DataMember(Name = "fs")]
        public double Fs
        {
            get
            {
                return _markerfontsize;
            }
            set
            {
                _markerfontsize = value;
            }
        }

        /// <summary>
        /// Gets or sets the style of the font.
        /// </summary>
        [DataMember(Name = "fst")]
        public FontStyles Fst
        {
            get
            {
                return _markerfontstyle;
            }
            set
            {
                _markerfontstyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the line.
        /// </summary>
        [DataMember(Name = "lv")]
        public bool Lv
        {
            // This flag governs the border, not a separate line: MB adds a border only when it is
            // true, and NB builds one from Lc, Lw and Ls.
            get
            {
                return _showlinecolor;
            }
            set
            {
                _showlinecolor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the callout line.
        /// </summary>
        [DataMember(Name = "clc")]
        public string Clc
        {
            get
            {
                return _calloutcolor;
            }
            set
            {
                _calloutcolor = value;
            }
        }


        /// <summary>
        /// Gets or sets the visibility of the callout marker.
        /// </summary>
        [DataMember(Name = "clid")]
        public bool Clid
        {
            // Backed by _callouthasline: true means the callout gets a line in MB and NB, and also
            // makes them build a callout even when Cv is false.
            get
            {
                return _callouthasline;
            }
            set
            {
                _callouthasline = value;
            }
        }

        /// <summary>
        /// Gets or set the pen style of the text callout marker.
        /// </summary>
        [DataMember(Name = "cls")]
        public PenStyle Cls
        {
            get
            {
                return _calloutstyle;
            }
            set
            {
                _calloutstyle = value;
            }
        }

        /// <summary>
        /// Gets or set the callout target point of the marker
        /// </summary>
        [DataMember(Name = "cp")]
        public PointF Cp
        {
            // Coordinates are floats here but are rounded to ints by MB and NB.
            get
            {
                return _callcoordinate;
            }
            set
            {
                _callcoordinate = value;
            }
        }

        /// <summary>
        /// Gets or set the callout type (Line | Rectangle | Triangle).
        /// </summary>
        [DataMember(Name = "ct")]
        public CalloutType Ct
        {
            get
            {
                return _calluttype;
            }
            set
            {
                _calluttype = value;
            }
        }

        /// <summary>
        /// Gets or set the visibility of the callout.
        /// </summary>
        [DataMember(Name = "cv")]
        public bool Cv
        {
            // Cv alone is enough for MB and NB to emit a callout, which then has no line unless
            // Clid is also true.
            get
            {
                return _showcallout;
            }
            set
            {
                _showcallout = value;
            }
        }

        /// <summary>
        /// Clw Gets or set the width of the callout line drawn from text mark.
        /// </summary>
        [DataMember(Name = "clw")]
        public double Clw
        {
            // The width is stored as a double; MB and NB round it half-to-even, so 0.5 becomes 0.
            get
            {
                return _calloutwidth;
            }
            set
            {
                _calloutwidth = value;
            }
        }

        /// <summary>
        /// Build a query as a string with all mark properties
        /// </summary>
        internal override void OB(ref StringBuilder queryString)
        {
            // The type header is appended first and base.OB second, so the shared mark properties
            // come before the text fields. The format strings come from InternalService.
            StringBuilder existingString = queryString.AppendFormat(InternalService.TypeFormat, InternalService.TextMarkTypeName, typeof(TextMark).Namespace.ToString());
            base.OB(ref queryString);
            // Booleans are written as lowercase "true" or "false", which the SortedList
            // constructor's "true" test reads back.
            queryString.AppendFormat(InternalService.LineVisibleFormat, _showlinecolor.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            StringBuilder ColorHex = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.FillColorFormat, new object[] { _fillcolor.ToLower(CultureInfo.InvariantCulture) });
            queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.FillVisibleFormat, new object[] { _fillvisibility.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture) });
            int xx = 0;
            // The text is encoded with EUtility.EncodeString before it is written. xx is passed by
            // reference for that call.
            string myStr = EUtility.EncodeString(_markertext, ref xx);
            if (!string.IsNullOrEmpty(_markertext))
            {
                StringBuilder existingColorHex = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.TextFormat, new object[] { myStr.ToString(CultureInfo.InvariantCulture) });
            }
            else
            {
                StringBuilder textopacity = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.EmptyTextFormat, new object[] { });
            }
            // Enum values are written as invariant ints, which the SortedList constructor reads
            // back through int.TryParse.
            StringBuilder  existing = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.HorizontalAlignmentFormat, new object[] { ((int)_markertextalignment).ToString(CultureInfo.InvariantCulture) });
            StringBuilder Existing = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.VerticalAlignmentFormat, new object[] { ((int)_markertextverticalalignment).ToString(CultureInfo.InvariantCulture) });
            StringBuilder Existingcolor = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.TextColorFormat, new object[] { _markertextcolor.ToLower(CultureInfo.InvariantCulture) });
            // -1 is the only opacity that gets DefaultTextOpacityFormat. Any other value, for
            // example 128, is written as its invariant number.
            if (_markertextopacity != -1)
            {
                StringBuilder www = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.TextOpacityFormat, new object[] { _markertextopacity.ToString(CultureInfo.InvariantCulture) });
            }
            else
            {
                StringBuilder Existingopacity = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.DefaultTextOpacityFormat, new object[] { });
            }
            StringBuilder aa = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.TextOrientationFormat, new object[] { ((int)_markertextrotation).ToString(CultureInfo.InvariantCulture) });
            StringBuilder Exist = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutColorFormat, new object[] { _calloutcolor.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture) });
            StringBuilder exist = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutLineFormat, new object[] { _callouthasline.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture) });
            StringBuilder styffgle = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutStyleFormat, new object[] { ((int)_calloutstyle).ToString(CultureInfo.InvariantCulture) });
            StringBuilder styffgle1 = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutWidthFormat, new object[] { _calloutwidth.ToString(CultureInfo.InvariantCulture) });
            StringBuilder styffgle2 = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutTypeFormat, new object[] { ((int)_calluttype).ToString(CultureInfo.InvariantCulture) });
            queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutVisibleFormat, new object[] { _showcallout.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture) });
            // Both coordinates use invariant culture, so 12.5 is written as "12.5" on every server
            // locale.
            StringBuilder Str = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.CalloutPointFormat, new object[] { _callcoordinate.X.ToString(CultureInfo.InvariantCulture), _callcoordinate.Y.ToString(CultureInfo.InvariantCulture) });
            StringBuilder fontFamily1 = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.FontNameFormat, new object[] { _markerfontfamily.ToString(CultureInfo.InvariantCulture) });
            // Font size uses invariant formatting, so 11.5 is not written with a comma decimal
            // separator.
            StringBuilder fontFamily = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.FontSizeFormat, new object[] { _markerfontsize.ToString(CultureInfo.InvariantCulture) });
            StringBuilder fontFamily2 = queryString.AppendFormat(CultureInfo.InvariantCulture, InternalService.FontStyleFormat, new object[] { ((int)_markerfontstyle).ToString(CultureInfo.InvariantCulture) });
            // If the last appended piece leaves a trailing comma, that comma is dropped. This only
            // checks the final character.
            if (queryString[queryString.Length - 1] == ',')
            {
                queryString.Remove(queryString.Length - 1, 1);
            }
        }

        /// <summary>
        /// Generates a new ART XML for this mark.
        /// </summary>
        internal override ImGearARTMarkObjectXML MB()
        {
            // base.MB creates the wrapper object. This method sets the item kind to TEXT and fills
            // a new text element.
            ImGearARTMarkObjectXML markObject = base.MB();
            markObject.ItemElementName = ItemChoiceType.TEXT;

            ImGearARTTextXML markLocation = new ImGearARTTextXML();
            byte[] clred = null;
            // GetBorder from the base class is used only while the border is shown, so a hidden
            // border leaves Border null.
            if (_showlinecolor)
            {
                markLocation.Border = GetBorder();
            }
            // The fill is written only when it is visible and has a color. The hex string is
            // turned into bytes 0, 1 and 2 for red, green and blue.
            if (_fillvisibility && _fillcolor != null)
            {
                markLocation.FillColor = new ImGearARTXMLrgb();
                clred = EUtility.HexStringToRGB(_fillcolor);
                markLocation.FillColor.Red = clred[0];
                markLocation.FillColor.Green = clred[1];
                markLocation.FillColor.Blue = clred[2];
                
            }
            // Bounds come from the base class's GetBounds.
            markLocation.Bounds = GetBounds();

            // A callout element is created when either flag is set. Its Line is added only when
            // the line flag is set, and the color is skipped when _calloutcolor is null.
            if (_showcallout || _callouthasline)
            {
                markLocation.Callout = new ImGearARTXMLcallout();
                if (_callouthasline)
                {
                    markLocation.Callout.Line = new ImGearARTXMLline();
                    if (_calloutcolor != null)
                    {
                        markLocation.Callout.Line.Color = new ImGearARTXMLrgb();

                        clred = EUtility.HexStringToRGB(_calloutcolor);
                        markLocation.Callout.Line.Color.Red = clred[0];
                        markLocation.Callout.Line.Color.Green = clred[1];
                        markLocation.Callout.Line.Color.Blue = clred[2];
                    }
                    markLocation.Callout.Line.Style = (int)_calloutstyle;
                    // Convert.ToInt32 rounds halves to even, so a width of 1.5 becomes 2 and 2.5
                    // becomes 2.
                    markLocation.Callout.Line.Width = Convert.ToInt32(_calloutwidth);
                }
                markLocation.Callout.Type = (int)_calluttype;
                // The target point is rounded the same way as the width.
                markLocation.Callout.X = Convert.ToInt32(_callcoordinate.X);
                markLocation.Callout.Y = Convert.ToInt32(_callcoordinate.Y);
            }

            markLocation.Font = new ImGearARTXMLfont();
            markLocation.Font.DisablePPM = false;
            markLocation.Font.Name = _markerfontfamily;
            markLocation.Font.Size = (float)_markerfontsize;
            markLocation.Font.Style = (int)_markerfontstyle;
            markLocation.Orientation = (int)_markertextrotation;
            // This reverses the split done in the XML constructor: horizontal 0x20 ORed with
            // vertical 0x01 gives 0x21.
            markLocation.Alignment = (int)_markertextalignment | (int)_markertextverticalalignment;
            markLocation.Pin = null;
            markLocation.Text = _markertext;

            // With a null text color no TextColor element is written.
            if (_markertextcolor != null)
            {
                markLocation.TextColor = new ImGearARTXMLrgb();
                clred = EUtility.HexStringToRGB(_markertextcolor);
                markLocation.TextColor.Red = clred[0];
                markLocation.TextColor.Green = clred[1];
                markLocation.TextColor.Blue = clred[2];
            }

            // Text opacity is rounded to an int, so -1 is written as -1.
            markLocation.TextOpacity = Convert.ToInt32(_markertextopacity);
            markLocation.TextType = 0;

            markLocation.Mark = new ImGearARTMarkXML();
            markLocation.Mark.Visible = Visibility;
            markLocation.Mark.Type = 605;
            markLocation.Mark.UserData = string.Empty;

            // The base opacity is rounded to an int for the XML element.
            markLocation.Opacity = Convert.ToInt32(_markeropacity);

            markObject.Item = markLocation;
            return markObject;
        }

        /// <summary>
        /// Generates and returns a new mark from this instance.
        /// </summary>
        internal override ImGearARTMark NB()
        {
            // Builds a live text mark. bounds is derived from the base Orgn rectangle, and the
            // text color starts as black with zero alpha.
            ImGearARTText markResult = null;
            ImGearRectangle bounds = new ImGearRectangle();
            ImGearRGBQuad MarkTextColor = new ImGearRGBQuad(0, 0, 0, 0);
            int cthickness = 0;
            int matkeropacity = 0;
            PenStyle style;
            ImGearARTCallout callout = null;
            ImGearARTBorder border = null;
            matkeropacity = Convert.ToInt32(_markeropacity);
            bounds.Left = Convert.ToInt32(Orgn.X);
            bounds.Top = Convert.ToInt32(Orgn.Y);
            // Right and bottom are left or top plus the rounded size. An origin X of 10 with width
            // 50 gives Left 10 and Right 60.
            bounds.Right = bounds.Left + Convert.ToInt32(Orgn.Width);
            bounds.Bottom = bounds.Top + Convert.ToInt32(Orgn.Height);

            // A null text color keeps the zeroed quad created above.
            if (_markertextcolor != null)
            {
                byte[] clred = EUtility.HexStringToRGB(_markertextcolor);
                MarkTextColor.Red = clred[0];
                MarkTextColor.Green = clred[1];
                MarkTextColor.Blue = clred[2];
            }
            markResult = new ImGearARTText(bounds, _markertext, MarkTextColor);

            markResult.FontName = _markerfontfamily;
            markResult.FontSize = (float)_markerfontsize;
            markResult.FontStyleART = (ImGearARTFontStyles)_markerfontstyle;
            markResult.Orientation = (ImGearOrientationModes)_markertextrotation;
            markResult.AlignmentH = _markertextalignment;
            markResult.AlignmentV = _markertextverticalalignment;
            // The text type is always DIRECT_TEXT for marks built here.
            markResult.TextType = ImGearARTTextType.DIRECT_TEXT;

            // Fill is applied whenever it is visible, independently of the border.
            if (_fillvisibility && _fillcolor != null)
            {
                byte[] clred = EUtility.HexStringToRGB(_fillcolor);
                ImGearRGBQuad fillColor = new ImGearRGBQuad(clred[0], clred[1], clred[2]);
                markResult.FillColor = fillColor;
            }

            // The border is built from the base class's Lc, Lw and Ls only while the border is
            // shown, and border shading is turned off.
            if (_showlinecolor)
            {
                style = Ls;
                cthickness = Convert.ToInt32(Lw);
                string linecolor = Lc;
                byte[] cl = EUtility.HexStringToRGB(linecolor);
                border = new ImGearARTBorder(new ImGearRGBQuad(cl[0], cl[1], cl[2]), cthickness, (ImGearARTPenStyle)style);
                markResult.Border = border;
                markResult.BorderShading = false;
            }

            /*Making callout object*/
            if (_showcallout || _callouthasline)
            {
                // The callout is built from its type and the rounded target point. Its line is
                // configured only when the line flag is set.
                callout = new ImGearARTCallout((ImGearARTCalloutType)_calluttype, Convert.ToInt32(_callcoordinate.X), Convert.ToInt32(_callcoordinate.Y));

                if (_callouthasline)
                {
                    byte[] cl;
                    if (_calloutcolor != null)
                    {
                        cl = EUtility.HexStringToRGB(_calloutcolor);
                    }
                    else
                    {
                        cl = EUtility.HexStringToRGB(null);
                    }
                    // This handles both cases: when the new callout has no Line, a border is
                    // created with the color and width; when it has one, that Line is updated in
                    // place.
                    if (callout.Line == null)
                    {
                        ImGearRGBQuad linecolor = new ImGearRGBQuad();
                        linecolor.Red = cl[0];
                        linecolor.Green = cl[1];
                        linecolor.Blue = cl[2];
                        callout.Line = new ImGearARTBorder(linecolor, Convert.ToInt32(_calloutwidth));
                    }
                    else
                    {
                        callout.Line.Color.Red = cl[0];
                        callout.Line.Color.Green = cl[1];
                        callout.Line.Color.Blue = cl[2];
                        callout.Line.Width = Convert.ToInt32(_calloutwidth);
                    }
                    // The pen style is applied after either branch, so it is set on both new and
                    // existing lines.
                    callout.Line.Style = (ImGearARTPenStyle)_calloutstyle;
                }
                markResult.Callout = callout;
            }
            // Only a positive rounded opacity is applied. Zero or negative leaves the mark's own
            // opacity as the constructor set it.
            if (matkeropacity > 0)
            {
                markResult.Opacity = matkeropacity;
            }

            markResult.Visible = Visibility;

            return markResult;
        }

        #region Call out

        /// <summary>
        /// Class to send as callout with TextMark class
        /// </summary>
        public class CallOut
        {
            /// <summary>
            /// A separate holder for callout settings. Its DataMember names match TextMark's
            /// callout properties: clid maps to _calloutvisibility and cv maps to _showcallout.
            /// </summary>
            private string _calloutcolor;
            private bool _calloutvisibility;
            private PenStyle _calloutstyle;
            private PointF _callcoordinate;
            private CalloutType _calluttype;
            private bool _showcallout;
            private double _calloutwidth;

            /// <summary>
            /// Creates Default call out with triangle type and black color
            /// </summary>
            internal CallOut()
            {
                // A new CallOut is shown but has no line. It starts as a black, solid, 1-wide
                // triangle.
                this._showcallout = true;
                this._calloutwidth = 1;
                this._calluttype = CalloutType.Triangle;
                this._calloutcolor = "000000";
                this._calloutvisibility = false;
                this._calloutstyle = PenStyle.Solid;
            }

            /// <summary>
            /// Gets or sets the hex value of callout line color
            /// </summary> 
            [DataMember(Name = "clc")]
            public string Clc
            {
                get
                {
                    return this._calloutcolor;
                }
                set
                {
                    this._calloutcolor = value;
                }
            }

            /// <summary>
            /// Gets or sets the callout visibility.
            /// <remarks>
            /// True for visible else false
            /// </remarks>
            /// </summary>
            [DataMember(Name = "clid")]
            public bool Clid
            {
                get
                {
                    // Clid reads _calloutvisibility, the flag the constructor sets false, not the
                    // shown flag behind Cv.
                    return this._calloutvisibility;
                }
                set
                {
                    this._calloutvisibility = value;
                }
            }

            /// <summary>
            /// Gets or sets the callout line style.
            /// </summary>
            [DataMember(Name = "cls")]
            public PenStyle Cls
            {
                get
                {
                    return this._calloutstyle;
                }
                set
                {
                    this._calloutstyle = value;
                }
            }

            /// <summary>
            /// Gets or sets callout target point of the marker
            /// </summary>
            [DataMember(Name = "cp")]
            public PointF Cp
            {
                get
                {
                    return this._callcoordinate;
                }
                set
                {
                    this._callcoordinate = value;
                }
            }

            /// <summary>
            /// Gets or sets the callout type.
            /// <remarks>
            /// Values can be [ Line | Triangle | Rectangle ]
            /// </remarks>
            /// </summary>
            [DataMember(Name = "ct")]
            public CalloutType Ct
            {
                get
                {
                    return this._calluttype;
                }
                set
                {
                    this._calluttype = value;
                }
            }

            /// <summary>
            /// Gets or sets the visibility of callout.
            /// </summary>
            [DataMember(Name = "cv")]
            public bool Cv
            {
                get
                {
                    // Cv reads _showcallout, which starts true in the constructor.
                    return this._showcallout;
                }
                set
                {
                    this._showcallout = value;
                }
            }

            /// <summary>
            /// Gets or sets the callout line width
            /// </summary>
            [DataMember(Name = "clw")]
            public double Clw
            {
                get
                {
                    // The width is stored as a double with no rounding or range check in this
                    // class.
                    return this._calloutwidth;
                }
                set
                {
                    this._calloutwidth = value;
                }
            }
        }

        #endregion
    }
    #endregion
}
