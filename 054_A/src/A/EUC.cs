using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using ImageGear.Formats.PDF;
using ImageGear.Core;

namespace A
{
    internal class EUC
    {
        /// <summary>
        /// Text element whose characters K reads by index; every per-character query in K (codes,
        /// font, quad, states, matrices) goes through it.
        /// </summary>
        private ImGearPDEText pdeText;

        /// <summary>
        /// Its D method is applied to each character's text-matrix origin and to the previous
        /// character's bottom-right corner, and the X and Y of those results become the coordinate
        /// strings stored in the runs.
        /// </summary>
        private XTC converter;

        private YPC context;

        /// <summary>
        /// Text matrix from the previous call to I, kept for the movement test; it is replaced on
        /// every call, whether or not a new run is opened.
        /// </summary>
        private ImGearPDFFixedMatrix lastMatrix;

        private CUC representingPath;

        /// <summary>
        /// Run that receives characters; null until the first call to I, which always opens a run,
        /// so K can use it right after calling I.
        /// </summary>
        private DUC currentStroke;

        /// <summary>
        /// Every run opened, in creation order; runs are only ever added, and H returns this same
        /// list rather than a copy.
        /// </summary>
        private List<DUC> strokes = new List<DUC>();

        public EUC(YPC context, ImGearPDEText text, XTC converter)
        {
            this.context = context;
            this.pdeText = text;
            this.converter = converter;
        }

        public List<DUC> H
        {
            get
            {
                return strokes;
            }
        }

        public CUC RepresentingPath
        {
            get
            {
                return representingPath;
            }
            set
            {
                representingPath = value;
            }
        }

        /// <summary>
        /// Opens a new run when the character's state differs from the current run or its text
        /// moved; otherwise the current run is kept and the candidate is dropped. The first call
        /// always opens a run because currentStroke is null. When a run is opened, context.B.A is
        /// called with the font before the run becomes current and is appended to strokes.
        /// </summary>
        internal void I(ImGearPDEGraphicState graphicState, ImGearPDEFont font,
        ImGearPDETextState textState, ImGearPDFFixedMatrix textMatrix, ImGearPDFFixedMatrix strokeMatrix)
        {
            // A candidate with its full state XML is built for every character, even though it is
            // kept only when it differs from the current run.
            DUC stroke = new DUC(this.context.A, graphicState, font, textState, textMatrix, strokeMatrix, this.context.H, this.context.G.ToArray());
            bool moved = false;
            if (currentStroke != null)
            {
                if (this.lastMatrix != null)
                {
                    // Both coordinates must change. Example: last origin (100, 700) and new origin
                    // (150, 700) gives false, so text along one line never splits here; a new
                    // origin of (0, 680) gives true.
                    moved = (textMatrix.H != this.lastMatrix.H && textMatrix.V != this.lastMatrix.V);
                }
            }
            this.lastMatrix = textMatrix;
            if ((HasStateChanged(stroke) || moved))
            {
                this.context.B.A(font);
                currentStroke = stroke;
                strokes.Add(currentStroke);
            }
        }

        /// <summary>
        /// Compares the serialized state elements, so any difference in angle, font name, bold,
        /// height or colours opens a new run. BuildStateXml always sets attributes in the same
        /// order, so equal states give equal strings.
        /// </summary>
        private bool HasStateChanged(DUC stroke)
        {
            bool result;
            if (currentStroke == null)
            {
                result = true;
            }
            else
            {
                string innerXml = currentStroke.StateXml.OuterXml;
                string innerXml2 = stroke.StateXml.OuterXml;
                if (innerXml != innerXml2)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the runs for the whole text element in character order. Each run's X and Y
        /// builders get one newline-prefixed "F3" value per non-empty character and per inserted
        /// break, so their entries stay in step with what is appended to Text.
        /// </summary>
        internal void K()
        {
            int charCount = this.pdeText.CharCount;
            // Starts empty, so a newline at the very start of the element is skipped.
            string lastCharWritten = string.Empty;
            ImGearPDFFixedQuad lastCharQuad = null;
            for (int i = 0; i < charCount; i++)
            {
                byte[] cid = this.pdeText.IL(ImGearPDETextFlags.CHAR, i);
                ImGearPDEFont text = this.pdeText.GetFont(ImGearPDETextFlags.CHAR, i);
                string val = string.Empty;
                // A character with no code bytes keeps an empty value: it appends no text, but it
                // still takes part in run selection and still updates lastCharQuad.
                if (cid.Length != 0)
                {
                    val = this.GetCharText(text, cid);
                }
                // A newline that follows another newline, or follows an empty or missing value, is
                // dropped before any state work, so it neither opens a run nor moves lastCharQuad.
                if (val == "\n")
                {
                    if (lastCharWritten == "\n" || lastCharWritten == string.Empty)
                    {
                        continue;
                    }
                }

                ImGearPDFFixedQuad charQuad = this.pdeText.GetQuad(ImGearPDETextFlags.CHAR, i);
                ImGearPDEGraphicState gs = null;
                // Without a graphic state, null goes to I, and the run's state XML then leaves out
                // any fill or outline colour that would need it.
                if (this.pdeText.HasGState)
                {
                    gs = this.pdeText.GetGState(ImGearPDETextFlags.CHAR, i);
                }

                ImGearPDETextState textstate = this.pdeText.GetState(ImGearPDETextFlags.CHAR, i);
                
                ImGearPDFFixedMatrix textMatrix = this.pdeText.GetMatrix(ImGearPDETextFlags.CHAR, i);

                // The translation part (H, V) of the text matrix is the character's origin; its
                // converted form is the coordinate recorded for the character.
                ImGearPDFFixedPoint textMatrixPoint = new ImGearPDFFixedPoint(textMatrix.H, textMatrix.V);
                ImGearDoublePoint convertedPoint = this.converter.D(textMatrixPoint, false);
                ImGearPDFFixedMatrix strokeMatrix = this.pdeText.GetStrokeMatrix(ImGearPDETextFlags.CHAR, i);

                this.I(gs, text, textstate, textMatrix, strokeMatrix);

                if (gs != null)
                {
                    gs.Dispose();
                }

                // A run that has no text yet resets lastCharQuad, so no gap test crosses a run
                // boundary, and a newline at the start of a run is turned into nothing.
                if (this.currentStroke.Text.Length == 0)
                {
                    lastCharQuad = null;
                    if (val == "\n")
                    {
                        val = string.Empty;
                    }
                }
                
                // Decides whether a line break goes in before this character. On the same baseline
                // (equal bottom-left V), the gap from the previous right edge to this left edge
                // must exceed a fifth of the two widths' average. Example: widths 10 and 6 give an
                // average of 8 and a threshold of 1.6, so a gap of 2 breaks and a gap of 1 does
                // not. A different baseline always breaks.
                if (lastCharQuad != null)
                {
                    bool flag = false;
                    if (charQuad.BottomLeft.V == lastCharQuad.BottomLeft.V)
                    {
                        double num = ImGearPDF.FixedToDouble(
                            lastCharQuad.BottomRight.H - lastCharQuad.BottomLeft.H);
                        num += ImGearPDF.FixedToDouble(charQuad.BottomRight.H - charQuad.BottomLeft.H);
                        num /= 2.0;
                        if (ImGearPDF.FixedToDouble(charQuad.BottomLeft.H - lastCharQuad.BottomRight.H
                        ) > num / 5.0)
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        // No break is added next to a newline that is already there. The break's
                        // coordinate is the previous character's bottom-right corner, not this
                        // character's origin.
                        if (lastCharWritten != "\n" && val != "\n")
                        {
                            ImGearDoublePoint imGearDoublePoint = this.converter.D(lastCharQuad.BottomRight, false);
                            this.currentStroke.X.Append("\n" + imGearDoublePoint.X.ToString("F3",
                                CultureInfo.InvariantCulture));
                            this.currentStroke.Y.Append("\n" + imGearDoublePoint.Y.ToString("F3",
                                CultureInfo.InvariantCulture));
                            this.currentStroke.Text.Append("\n");
                            lastCharWritten = "\n";
                        }
                    }
                }
                // Updated even for empty values, so the next gap test measures from this
                // character's quad.
                lastCharQuad = charQuad;
                if (val != string.Empty)
                {
                    this.currentStroke.X.Append("\n" + convertedPoint.X.ToString("F3",
                        CultureInfo.InvariantCulture));
                    this.currentStroke.Y.Append("\n" + convertedPoint.Y.ToString("F3",
                        CultureInfo.InvariantCulture));
                    this.currentStroke.Text.Append(val);
                }
                // Set even when empty, which makes a newline right after an empty character get
                // skipped.
                lastCharWritten = val;
            }
        }

        /// <summary>
        /// The VTC returned by context.B.A for this font decides the decoding: when its G flag is
        /// set, font.YP turns the code bytes into text, otherwise font.WP does.
        /// </summary>
        private string GetCharText(ImGearPDEFont font, byte[] charCodes)
        {
            VTC vtc = context.B.A(font);
            string result;
            if (vtc.G)
            {
                result = font.YP(charCodes);
            }
            else
            {
                result = font.WP(charCodes);
            }
            return result;
        }

        internal class DUC
        {
            private StringBuilder text;

            private StringBuilder x;

            private StringBuilder y;

            private XmlElement stateXml;

            private bool isItalic;

            private bool isScript;

            private bool isBold;

            private bool isMonospaced;

            private bool isSerif;

            private bool isSansSerif;

            private bool isSymbolic;

            private string fontNameWithFallbacks;

            private ImGearPDEGraphicState graphicState;

            private ImGearPDEFont font;

            private ImGearPDETextState textState;

            private ImGearPDFFixedMatrix textMatrix;

            private ImGearPDFFixedMatrix strokeMatrix;

            private ImGearPDFPage page;

            /// <summary>
            /// InitializeFontFlags has to run before BuildStateXml, because the XML reads
            /// FontNameWithFallbacks and IsBold, and both are set while the fallback list is built.
            /// </summary>
            public DUC(LUC owner, ImGearPDEGraphicState graphicState, ImGearPDEFont font, ImGearPDETextState textState, 
            ImGearPDFFixedMatrix textMatrix, ImGearPDFFixedMatrix strokeMatrix, ImGearPDFPage page, 
            ImGearPDFFixedMatrix[] matrices)
            {
                GraphicState = graphicState;
                TextState = textState;
                Font = font;
                Text = new StringBuilder();
                X = new StringBuilder();
                Y = new StringBuilder();
                TextMatrix = textMatrix;
                StrokeMatrix = strokeMatrix;
                Page = page;
                InitializeFontFlags();
                BuildStateXml(owner, matrices);
            }

            public StringBuilder Text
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

            public StringBuilder X
            {
                get
                {
                    return x;
                }
                set
                {
                    x = value;
                }
            }

            public StringBuilder Y
            {
                get
                {
                    return y;
                }
                set
                {
                    y = value;
                }
            }

            public XmlElement StateXml
            {
                get
                {
                    return stateXml;
                }
                set
                {
                    stateXml = value;
                }
            }

            public bool IsItalic
            {
                get
                {
                    return isItalic;
                }
                set
                {
                    isItalic = value;
                }
            }

            public bool IsScript
            {
                get
                {
                    return isScript;
                }
                set
                {
                    isScript = value;
                }
            }

            public bool IsBold
            {
                get
                {
                    return isBold;
                }
                set
                {
                    isBold = value;
                }
            }

            public bool IsMonospaced
            {
                get
                {
                    return isMonospaced;
                }
                set
                {
                    isMonospaced = value;
                }
            }

            public bool IsSerif
            {
                get
                {
                    return isSerif;
                }
                set
                {
                    isSerif = value;
                }
            }

            public bool IsSansSerif
            {
                get
                {
                    return isSansSerif;
                }
                set
                {
                    isSansSerif = value;
                }
            }

            public bool IsSymbolic
            {
                get
                {
                    return isSymbolic;
                }
                set
                {
                    isSymbolic = value;
                }
            }

            public string FontNameWithFallbacks
            {
                get
                {
                    return fontNameWithFallbacks;
                }
                set
                {
                    fontNameWithFallbacks = value;
                }
            }

            /// <summary>
            /// The font's own name, or "Courier" when the name is empty, so unnamed fonts get the
            /// Courier fallbacks.
            /// </summary>
            public string S
            {
                get
                {
                    string @string = Font.GetAttributes().Name.String;
                    string result;
                    if (@string != string.Empty)
                    {
                        result = @string;
                    }
                    else
                    {
                        result = "Courier";
                    }
                    return result;
                }
            }

            public ImGearPDEGraphicState GraphicState
            {
                get
                {
                    return graphicState;
                }
                set
                {
                    graphicState = value;
                }
            }

            public ImGearPDEFont Font
            {
                get
                {
                    return font;
                }
                set
                {
                    font = value;
                }
            }

            public ImGearPDETextState TextState
            {
                get
                {
                    return textState;
                }
                set
                {
                    textState = value;
                }
            }

            public ImGearPDFFixedMatrix TextMatrix
            {
                get
                {
                    return textMatrix;
                }
                set
                {
                    textMatrix = value;
                }
            }

            public ImGearPDFFixedMatrix StrokeMatrix
            {
                get
                {
                    return strokeMatrix;
                }
                set
                {
                    strokeMatrix = value;
                }
            }

            public ImGearPDFPage Page
            {
                get
                {
                    return page;
                }
                set
                {
                    page = value;
                }
            }

            /// <summary>
            /// Font height as a whole number. FontSize is truncated, so any size from 1.0 to below
            /// 2.0 gives 1. In that case the height comes from the text matrix scale, sqrt(A² + B²)
            /// rounded. Example: A = 12, B = 0 gives 12; A = B = 7.07 gives 10. Results of zero or
            /// below become 1.
            /// </summary>
            public int T
            {
                get
                {
                    int num = (int)ImGearPDF.FixedToDouble(TextState.FontSize);
                    if (num == 1)
                    {
                        double num2 = ImGearPDF.FixedToDouble(TextMatrix.A);
                        num2 *= num2;
                        double num3 = ImGearPDF.FixedToDouble(TextMatrix.B);
                        num = (int)Math.Round(Math.Sqrt(num3 * num3 + num2));
                    }
                    if (num <= 0)
                    {
                        num = 1;
                    }
                    return num;
                }
            }

            /// <summary>
            /// The SERIF bit sets IsSerif, and its absence alone sets IsSansSerif, so exactly one
            /// of the two is true. IsBold is not read from the flags; it comes only from the font
            /// name, while the fallback list is built.
            /// </summary>
            private void InitializeFontFlags()
            {
                ImGearPDEFontFlags flags = Font.GetAttributes().Flags;
                IsMonospaced = ((flags
                    & ImGearPDEFontFlags.FIXED_WIDTH) != 0);
                IsSerif = ((flags & ImGearPDEFontFlags.SERIF) != 0);
                IsSansSerif = ((flags & ImGearPDEFontFlags.SERIF) == 0);
                IsItalic = ((flags & ImGearPDEFontFlags.ITALIC) != 0);
                IsScript = ((flags & ImGearPDEFontFlags.SCRIPT) != 0);
                FontNameWithFallbacks = this.GetFontNameWithFallbacks();
            }

            /// <summary>
            /// Builds the ImGearText element in the owner's SVG document, using the root element's
            /// namespace. For render modes, 0 means fill, 1 means stroke and 2 means both. A colour
            /// is written as "0" when its mode is off. When the mode is on but the graphic state or
            /// colour spec is missing, the attribute is left out. A null TextState turns both modes
            /// off.
            /// </summary>
            private void BuildStateXml(LUC owner, ImGearPDFFixedMatrix[] matrices)
            {
                NTC ntc = owner.B;
                XmlElement xmlElement = owner.SvgDocument.CreateElement("ImGearText", owner.SvgDocument.DocumentElement.NamespaceURI);
                double num = GetAngle(matrices);
                // Exactly 0 degrees writes no Angle attribute, so unrotated and rotated runs
                // differ in their serialized state.
                if (num != 0.0)
                {
                    xmlElement.SetAttribute("Angle", 
                    num.ToString("F3", CultureInfo.InvariantCulture));
                }
                xmlElement.SetAttribute("FontName", FontNameWithFallbacks);
                if (IsBold)
                {
                    xmlElement.SetAttribute("Bold", "1");
                }
                xmlElement.SetAttribute("FontHeight", T.ToString(CultureInfo.InvariantCulture));
                bool flag = false;
                bool flag2 = false;
                if (TextState != null)
                {
                    if (TextState.RenderMode == 0 || TextState.RenderMode == 2)
                    {
                        flag2 = true;
                    }
                    if (TextState.RenderMode == 1 || TextState.RenderMode == 2)
                    {
                        flag = true;
                    }
                }
                if (!flag2)
                {
                    xmlElement.SetAttribute("TAIPlotColor", "0");
                }
                else if (GraphicState != null && GraphicState.FillColorSpec != null)
                {
                    xmlElement.SetAttribute("TAIPlotColor", ntc.L(GraphicState.FillColorSpec));
                }
                if (!flag)
                {
                    xmlElement.SetAttribute("TAIText_OutlineColor", "0");
                }
                else if (GraphicState != null && GraphicState.StrokeColorSpec != null)
                {
                    if (GraphicState != null)
                    {
                        // The outline width is written only when a stroke matrix exists; the
                        // outline colour is written either way.
                        if (StrokeMatrix != null)
                        {
                            xmlElement.SetAttribute("TAIText_OutlineWidth", 
                            ImGearPDF.FixedToDouble(
                                GraphicState.LineWidth).ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    xmlElement.SetAttribute("TAIText_OutlineColor", ntc.L(GraphicState.StrokeColorSpec));
                }
                StateXml = xmlElement;
            }

            /// <summary>
            /// Builds a quoted, comma-separated list that starts with the font's own name. A
            /// standard-font match supplies the rest; otherwise the generic family follows from the
            /// flags, and "Black", "Bold", "Italic" or "Oblique" in the name can turn bold or
            /// italic on. Example: "Arial-BoldMT" with no SERIF or FIXED_WIDTH flag gives
            /// "'Arial-BoldMT', 'Dejavu Sans Mono', 'Arimo', 'Dejavu Sans', 'sans-serif" and IsBold
            /// true.
            /// </summary>
            private string GetFontNameWithFallbacks()
            {
                string text = this.S;
                string str = "'" + text;
                string text2 = this.GetStandardFontFallbacks(text);
                string result;
                if (text2 != string.Empty)
                {
                    result = str + text2;
                }
                else
                {
                    if (IsMonospaced)
                    {
                        if (IsSansSerif)
                        {
                            str += "', 'Dejavu Sans Mono', 'sans-serif";
                        }
                        else
                        {
                            str += "', 'Dejavu Sans Mono', 'serif";
                        }
                    }
                    else if (IsSymbolic)
                    {
                        str += "', 'Dejavu Sans Mono', 'Symbol";
                    }
                    else if (IsSansSerif || S.Contains("Sans"))
                    {
                        str += "', 'Dejavu Sans Mono', 'Arimo', 'Dejavu Sans', 'sans-serif";
                    }
                    else
                    {
                        str += "', 'Dejavu Sans Mono', 'Dejavu Serif', 'serif'";
                    }
                    if (text.Contains("Black") || text.Contains("Bold"))
                    {
                        IsBold = true;
                    }
                    if (text.Contains("Italic") || text.Contains("Oblique"))
                    {
                        IsItalic = true;
                    }
                    result = str;
                }
                return result;
            }

            /// <summary>
            /// Checks Times-Roman, Helvetica and Courier in that order. Each match resets bold and
            /// italic and sets them from the name, so a later match overrides an earlier one. With
            /// no match it returns an empty string and leaves the flags untouched.
            /// </summary>
            private string GetStandardFontFallbacks(string fontName)
            {
                string result = string.Empty;
                if (fontName.Contains("Times-Roman"))
                {
                    result = "', 'Dejavu Sans Mono', 'Dejavu Serif', 'serif'";
                    IsBold = false;
                    IsItalic = false;
                    if (fontName.Contains("Bold"))
                    {
                        IsBold = true;
                    }
                    if (fontName.Contains("Italic"))
                    {
                        IsItalic = true;
                    }
                }
                if (fontName.Contains("Helvetica"))
                {
                    result = "', 'Dejavu Sans Mono', 'Arimo', 'Dejavu Sans', 'sans-serif";
                    IsBold = false;
                    IsItalic = false;
                    if (fontName.Contains("Bold"))
                    {
                        IsBold = true;
                    }
                    if (fontName.Contains("Oblique"))
                    {
                        IsItalic = true;
                    }
                }
                if (fontName.Contains("Courier"))
                {
                    result = "', 'Dejavu Sans Mono', 'serif";
                    IsBold = false;
                    IsItalic = false;
                    if (fontName.Contains("Bold"))
                    {
                        IsBold = true;
                    }
                    if (fontName.Contains("Oblique"))
                    {
                        IsItalic = true;
                    }
                }
                return result;
            }

            /// <summary>
            /// Angle in degrees, in the range [0, 360), of the converted unit x-vector. The points
            /// (0,0) and (1,0) go through D of a new XTC built from the page, the matrices and this
            /// run's text matrix, and the angle comes from the difference of the results. Example:
            /// a difference of (0, 1) gives 90, (0, -1) gives -90 + 360 = 270, and (1, 0) gives
            /// 360, which becomes 0. A zero difference returns 0.
            /// </summary>
            private double GetAngle(ImGearPDFFixedMatrix[] matrices)
            {
                XTC ytc = new XTC(Page, matrices, TextMatrix);
                int v = ImGearPDF.DoubleToFixed(0.0);
                int fixedValue = ImGearPDF.DoubleToFixed(1.0);
                ImGearPDFFixedPoint p = new ImGearPDFFixedPoint(v, v);
                ImGearPDFFixedPoint p2 = new ImGearPDFFixedPoint(fixedValue, v);
                ImGearDoublePoint imGearDoublePoint = ytc.D(p, false);
                ImGearDoublePoint imGearDoublePoint2 = ytc.D(p2, false);
                double num = imGearDoublePoint2.X - imGearDoublePoint.X;
                double num2 = imGearDoublePoint2.Y - imGearDoublePoint.Y;
                double result;
                if (num != 0.0 || num2 != 0.0)
                {
                    double num3 = Math.Atan2(num2, num) / Math.PI * 180.0;
                    num3 += 360.0;
                    if (num3 >= 360.0)
                    {
                        num3 -= 360.0;
                    }
                    result = num3;
                }
                else
                {
                    result = 0.0;
                }
                return result;
            }
        }
    }
}
