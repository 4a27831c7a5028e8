/*
 * Wraps page-level native calls and carries the helpers they need. EPC converts between rotation
 * values and orientation modes and rotates fixed points inside page bounds. The drawing, matrix
 * and content methods each pass the page handle S to a native entry point, call ER(false), and
 * route any exception to DR. EZ and LZ save or print this page by building a temporary CPC
 * document that contains it. FPC holds one styled text run and converts it to and from a style
 * string, and GPC with its subclasses wraps an annotation whose change flags decide how it is
 * refreshed.
 */
namespace A
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Windows.Forms;

    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using ImageGear.ART.XML;

    internal partial class QPC : ImGearPDFObject
    {
        /// <summary>
        /// Rotation helpers: the arithmetic treats RQC integer values as angles in degrees.
        /// </summary>
        private class EPC
        {
            /// <summary>
            /// Returns first minus second, normalized into 0..359 by one wrap. For example, values
            /// 90 and 270 give -180, plus 360, which is 180. Inputs outside 0..359 are not
            /// normalized further.
            /// </summary>
            public static RQC A(RQC first, RQC second) 
            {
                int diff = (int)first - (int)second;

                if (diff < 0)
                {
                    diff += 360;
                }

                return (RQC)diff;
            }

            /// <summary>
            /// Rotates point about the origin by the rotation angle, then shifts it by a
            /// per-rotation offset taken from bounds so the result stays in positive space.
            /// </summary>
            public static ImGearPDFFixedPoint B(ImGearPDFFixedPoint point, RQC rotation, ImGearPDFFixedRect bounds)
            {
                ImGearPDFFixedPoint result = new ImGearPDFFixedPoint();

                // The value of pi is approximate, so cos and sin of right angles come out as tiny
                // non-zero values rather than exact 0 or 1.
                double rad = ((int)rotation * 3.14159265359) / 180.0;
                
                double cos = Math.Cos(rad);
                double sin = Math.Sin(rad);

                double mSin = -Math.Sin(rad);
                double mCos = Math.Cos(rad);

                int dx = 0;
                int dy = 0;

                // Any rotation value other than the four listed members leaves dx and dy at 0 and
                // only rotates.
                switch (rotation)
                {
                    case RQC.A: break;
                    case RQC.B: dx = bounds.Right; break;
                    case RQC.C: dx = bounds.Right; dy = bounds.Top; break;
                    case RQC.D: dy = bounds.Top; break;
                }

                // The casts truncate toward zero. For example, with angle 90, point (10, 20) and
                // bounds.Right 100: H = -20 + 100 = 80, V = 10.
                result.H = (int)(cos * point.H + mSin * point.V) + dx;
                result.V = (int)(sin * point.H + mCos * point.V) + dy;

                return result;
            }

            /// <summary>
            /// Maps an orientation mode to a rotation. Clockwise swaps the results for RightTop and
            /// LeftBottom, and any other mode falls back to RQC.A.
            /// </summary>
            public static RQC C(ImGearOrientationModes orientation, bool clockwise)
            {
                RQC orientationModeVal = RQC.A;

                switch(orientation)
                {
                    case ImGearOrientationModes.TopLeft: orientationModeVal = RQC.A; break;
                    case ImGearOrientationModes.BottomRight: orientationModeVal = RQC.C; break;
                    case ImGearOrientationModes.RightTop: orientationModeVal = clockwise ? RQC.B : RQC.D; break;
                    case ImGearOrientationModes.LeftBottom: orientationModeVal = clockwise ? RQC.D : RQC.B; break;
                }

                return orientationModeVal;
            }

            /// <summary>
            /// Integer overload: the int is cast to ImGearOrientationModes unchecked, so unknown
            /// values end in the fallback branch of the other overload.
            /// </summary>
            public static RQC C(int orientation, bool clockwise)
            {
                return C((ImGearOrientationModes)orientation, clockwise);
            }

            /// <summary>
            /// Inverse of C for the four handled cases: with the same clockwise flag, D(C(m, cw),
            /// cw) returns m. Unlisted rotations give TopLeft.
            /// </summary>
            public static ImGearOrientationModes D(RQC rotation, bool clockwise)
            {
                ImGearOrientationModes orientationMode = ImGearOrientationModes.TopLeft;

                switch (rotation)
                {
                    case RQC.A: orientationMode = ImGearOrientationModes.TopLeft; break;
                    case RQC.B: orientationMode = clockwise ? ImGearOrientationModes.RightTop : ImGearOrientationModes.LeftBottom; break;
                    case RQC.C: orientationMode = ImGearOrientationModes.BottomRight; break;
                    case RQC.D: orientationMode = clockwise ? ImGearOrientationModes.LeftBottom : ImGearOrientationModes.RightTop; break;
                }

                return orientationMode;
            }

            public static ImGearOrientationModes D(int rotation, bool clockwise)
            {
                return D((RQC)rotation, clockwise);
            }
        }

        /// <summary>
        /// Draws the page to a device context. Both rectangles are copied into interop structs, and
        /// any exception is passed to DR rather than thrown.
        /// </summary>
        public void VFB(IImGearRectangle nrc, IImGearRectangle rrc, UInt32 flags, IntPtr hDC, IntPtr hdcAttr, UInt32 uMsg, byte red, byte green, byte blue, bool bHighQuality, ImGearPDFPageDrawMode pageDrawMode, uint drawOptions, ImGearPDFSmoothFlags smoothFlags)
        {
            ImGearRectangle newNrc = new ImGearRectangle(nrc);
            ImGearRectangle newRrc = new ImGearRectangle(rrc);

            ImGearRect innerNrc = new ImGearRect();
            ImGearRect innerRrc = new ImGearRect();

            try 
            {
                // The interop rectangle carries width and height in its Right and Bottom fields,
                // not edge coordinates, so these values must not be changed to Left+Width or
                // Top+Height.
                int right = newNrc.Width;
                int bottom = newNrc.Height;
                innerNrc.Left = (IntPtr)newNrc.Left;
                innerNrc.Top = (IntPtr)newNrc.Top;
                innerNrc.Right = (IntPtr)right;
                innerNrc.Bottom = (IntPtr)bottom;

                right = newRrc.Width;
                bottom = newRrc.Height;
                innerRrc.Left = (IntPtr)newRrc.Left;
                innerRrc.Top = (IntPtr)newRrc.Top;
                innerRrc.Right = (IntPtr)right;
                innerRrc.Bottom = (IntPtr)bottom;

                // IntPtr.Zero fills a native argument that this wrapper never supplies. The enum
                // flags are passed as raw uint values.
                WFB(S, ref innerNrc, ref innerRrc, flags, hDC, hdcAttr, IntPtr.Zero, uMsg,
                    red, green, blue, bHighQuality, (uint)pageDrawMode, drawOptions, (uint)smoothFlags);

                ER(false);
            } 
            catch (Exception e) 
            { 
                DR(e); 
            }
        }
        /// <summary>
        /// Renders the page into a DIB or byte buffer. It picks the clipped native call only when
        /// clip is non-empty. A null clip throws on IsEmpty, and that exception reaches DR.
        /// </summary>
        public void XFB(IImGearRectangle nrc, IImGearRectangle rrc, IImGearRectangle clip, uint flags, IntPtr dib, byte[] buffer, int bufferLength, uint uMsg, byte red, byte green, byte blue, bool bHighQuality, ImGearPDFPageDrawMode pageDrawMode, uint drawOptions)
        {
            ImGearRectangle newNrc = new ImGearRectangle(nrc);
            ImGearRectangle newRrc = new ImGearRectangle(rrc);

            ImGearRect innerNrc = new ImGearRect();
            ImGearRect innerRrc = new ImGearRect();

            try 
            {
                int right = newNrc.Width;
                int bottom = newNrc.Height;
                innerNrc.Left = (IntPtr)newNrc.Left;
                innerNrc.Top = (IntPtr)newNrc.Top;
                innerNrc.Right = (IntPtr)right;
                innerNrc.Bottom = (IntPtr)bottom;

                right = newRrc.Width;
                bottom = newRrc.Height;
                innerRrc.Left = (IntPtr)newRrc.Left;
                innerRrc.Top = (IntPtr)newRrc.Top;
                innerRrc.Right = (IntPtr)right;
                innerRrc.Bottom = (IntPtr)bottom;

                if (clip.IsEmpty())
                {
                    YFB(S, ref innerNrc, ref innerRrc, flags, dib, buffer, bufferLength, IntPtr.Zero, uMsg,
                        red, green, blue, bHighQuality, (uint)pageDrawMode, drawOptions);
                }
                else
                {
                    // The clip rectangle uses the same left, top, width, height layout as the
                    // other two rectangles.
                    ImGearRect innerClip = new ImGearRect();
                    innerClip.Left = (IntPtr)clip.Left;
                    innerClip.Top = (IntPtr)clip.Top;
                    innerClip.Right = (IntPtr)clip.Width;
                    innerClip.Bottom = (IntPtr)clip.Height;

                    ZFB(S, ref innerNrc, ref innerRrc, ref innerClip, flags, dib, buffer, bufferLength, IntPtr.Zero, uMsg,
                        red, green, blue, bHighQuality, (uint)pageDrawMode, drawOptions);
                }

                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }
        /// <summary>
        /// Creates an empty matrix and has BGB fill it. If DR returns normally after a failure, the
        /// caller gets the matrix as it was constructed.
        /// </summary>
        public ImGearPDFFixedMatrix AGB()
        {
            ImGearPDFFixedMatrix mtrx = new ImGearPDFFixedMatrix();

            try
            {
                BGB(S, mtrx);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }

            return mtrx;
        }

        /// <summary>
        /// Same pattern as AGB, but DGB fills the matrix.
        /// </summary>
        public ImGearPDFFixedMatrix CGB()
        {
            ImGearPDFFixedMatrix mtrx = new ImGearPDFFixedMatrix();

            try
            {
                DGB(S, mtrx);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }

            return mtrx;
        }

        public void EGB()
        {
            try
            {
                FGB(S);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }
        /// <summary>
        /// Returns null when the native call yields a zero handle, or when an exception reaches DR
        /// and DR returns.
        /// </summary>
        public ImGearPDEContent GGB()
        {
            ImGearPDEContent res = null;

            try
            {
                IntPtr contentHandle = HGB(S);
                ER(false);

                if(contentHandle != IntPtr.Zero)
                {
                    res = new ImGearPDEContent(contentHandle);
                }
            }
            catch (Exception e)
            {
                DR(e);
            }

            return res;
        }

        /// <summary>
        /// Returns false when an exception is caught and DR returns, so false does not tell failure
        /// apart from a real false result.
        /// </summary>
        public bool IGB()
        {
            bool result = false;

            try
            {
                result = JGB(S);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }

            return result;
        }
        public void KGB()
        {
            try
            {
                LGB(S);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        /// <summary>
        /// NGB writes the handle through ref. The handle is wrapped without a zero check, unlike
        /// GGB.
        /// </summary>
        public ImGearPDFBasDict MGB()
        {
            ImGearPDFBasDict dict = null;

            try
            {
                IntPtr dictHandle = IntPtr.Zero;
                NGB(S, ref dictHandle);
                ER(false);

                dict = new ImGearPDFBasDict(dictHandle);
            }
            catch (Exception e)
            {
                DR(e);
            }

            return dict;
        }
        /// <summary>
        /// Saves through a temporary single-page document that receives this page. When the
        /// AsImages flag is set, OY runs first and OGB runs afterwards in finally, so it runs even
        /// if saving throws.
        /// </summary>
        public void EZ(ImGearPDFSaveFlags saveFlags, int saveMode, int flags, VDB firstPage)
        {
            try
            {
                if ((saveFlags & ImGearPDFSaveFlags.AsImages) > 0)
                {
                    OY();
                }

                // Size of the placeholder page created below.
                ImGearRectangle nrc = new ImGearRectangle(612, 792);

                using CPC pdf = CPC.TE();
                // SX creates the placeholder page at index -1, and the object it returns is
                // disposed right away.
                pdf.SX(-1, nrc).Dispose();

                // KY is given LAB and KAB, the same pair used in finally to obtain the handle
                // passed to OGB.
                pdf.KY(0, LAB, KAB, 1, true);

                pdf.EZ(saveFlags, saveMode, flags, firstPage);
            }
            finally
            {
                // The same flag test as at the start, so OGB only runs when OY ran.
                if ((saveFlags & ImGearPDFSaveFlags.AsImages) > 0)
                {
                    OGB(LAB.QY(KAB));
                }
            }
        }
        /// <summary>
        /// Passes the given page handle together with this page's handle S to PGB. Errors go to DR.
        /// </summary>
        public void OGB(IntPtr pageHandle)
        {
            try
            {
                PGB(S, pageHandle);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }
        /// <summary>
        /// Same temporary-document setup as EZ, without the AsImages steps. It has no catch, so
        /// exceptions reach the caller after pdf is disposed.
        /// </summary>
        public void LZ(ImGearPSType psType, ImGearPSLevel lvl, ImGearPDFTextEncoding encoding, VDB firstPage)
        {
            ImGearRectangle nrc = new ImGearRectangle(612, 792);

            using CPC pdf = CPC.TE();
            pdf.SX(-1, nrc).Dispose();

            pdf.KY(0, LAB, KAB, 1, true);

            pdf.LZ(psType, lvl, encoding, firstPage);
        }
        public void QGB()
        {
            try
            {
                RGB(S);
                ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        /// <summary>
        /// One text run with font B, color C, horizontal alignment D and offset E. E is set to -6,
        /// 0 or 6 by the style parser.
        /// </summary>
        private class FPC
        {
            public string A;
            public ImGearARTXMLfont B = new ImGearARTXMLfont();
            public ImGearARTXMLrgb C = new ImGearARTXMLrgb();
            public System.Windows.Forms.HorizontalAlignment D;
            public int E;

            /// <summary>
            /// Default run: the font name comes from AVC.B(32894), size 11 and style 0. D and E
            /// keep their defaults, Left and 0.
            /// </summary>
            public FPC(string text)
            {
                this.A = text;

                B.Name = AVC.B(32894);
                B.Size = 11F;
                B.Style = 0;
            }

            /// <summary>
            /// Font and color are taken as given, so C may be null here, which I() checks for.
            /// </summary>
            public FPC(string text, ImGearARTXMLfont font, ImGearARTXMLrgb color)
            {
                this.A = text;
                this.B = font;
                this.C = color;
            }

            public FPC(string text, Font font, Color color, HorizontalAlignment alignment, int offset)
            {
                this.A = text;
                this.B.Name = font.Name;
                this.B.Size = font.Size;
                this.B.Style = (int)font.Style;
                this.C.Red = color.R;
                this.C.Green = color.G;
                this.C.Blue = color.B;
                this.D = alignment;
                this.E = offset;
            }

            /// <summary>
            /// True when the run needs anything beyond left alignment with no offset.
            /// </summary>
            public bool F()
            {
                if (D != System.Windows.Forms.HorizontalAlignment.Left)
                {
                    return true;
                }

                if (E != 0)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Compares formatting only; the text A is not compared. Font size is compared as float
            /// with exact equality.
            /// </summary>
            public bool G(Font font, Color color, HorizontalAlignment alignment, int offset)
            {
                if (this.B.Name != font.Name)
                {
                    return false;
                }

                if (this.B.Size != font.Size)
                {
                    return false;
                }

                if (this.B.Style != (int)font.Style)
                {
                    return false;
                }

                if (this.C.Red != color.R)
                {
                    return false;
                }

                if (this.C.Green != color.G)
                {
                    return false;
                }

                if (this.C.Blue != color.B)
                {
                    return false;
                }

                if (this.D != alignment)
                {
                    return false;
                }

                if (E != offset)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Same field-by-field formatting comparison against another run. Text and C.Reserved
            /// are ignored.
            /// </summary>
            public bool G(FPC other)
            {
                if (B.Name != other.B.Name)
                {
                    return false;
                }

                if (B.Size != other.B.Size)
                {
                    return false;
                }

                if (B.Style != other.B.Style)
                {
                    return false;
                }

                if (C.Red != other.C.Red)
                {
                    return false;
                }

                if (C.Green != other.C.Green)
                {
                    return false;
                }

                if (C.Blue != other.C.Blue)
                {
                    return false;
                }

                if (D != other.D)
                {
                    return false;
                }

                if (E != other.E)
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Parses a style string split on ':' and ';' into alternating key and value tokens.
            /// Each recognized key consumes the following token through i++, and unknown tokens are
            /// skipped one at a time. A null style leaves the run unchanged.
            /// </summary>
            public void H(string style)
            {
                if(style == null)
                {
                    return;
                }

                char[] separators = new char[] { ':', ';' };

                string[] parts = style.Split(separators);

                for(int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i];

                    if (part == AVC.B(23325))
                    {
                        // The font name is converted by J, which falls back to the raw value if
                        // native conversion fails.
                        i++; B.Name = J(parts[i]);
                    }
                    else if (part == AVC.B(23348))
                    {
                        // Only the text before the first 'p' is parsed, with invariant culture.
                        // For example, "12.5pt" gives 12.5.
                        i++; B.Size = Convert.ToSingle(parts[i].Split(new char[] { 'p' })[0], System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else if (part == AVC.B(23413))
                    {
                        i++;
                        // Style bits are added with += to the current Style rather than replacing
                        // it, so parsing builds on the run's existing style.
                        if (parts[i] == AVC.B(32338)) { B.Style += 1; }
                    }
                    else if (part == AVC.B(23392))
                    {
                        i++;
                        if (parts[i] == AVC.B(32347)) { B.Style += 2; }
                    }
                    else if (part == AVC.B(32246))
                    {
                        i++;
                        // Either bit 4 or bit 8 may be added, depending on the value token.
                        if (parts[i] == AVC.B(32360)) { B.Style += 4; }
                        if (parts[i] == AVC.B(23579)) { B.Style += 8; }
                    }
                    else if (part == AVC.B(32277))
                    {
                        // C is replaced before the format check, so a value matching neither
                        // prefix leaves a default color.
                        i++; C = new ImGearARTXMLrgb(); 
                        if(parts[i].StartsWith(AVC.B(23024)))
                        {
                            // Hex form: characters 1-2, 3-4 and 5-6 are parsed as hex pairs. For
                            // example, 1A2B3C gives 26, 43, 60.
                            C.Red = ParseColorComponent(parts[i].Substring(1, 2));
                            C.Green = ParseColorComponent(parts[i].Substring(3, 2));
                            C.Blue = ParseColorComponent(parts[i].Substring(5, 2));
                        } 
                        else if(parts[i].StartsWith(AVC.B(23015)))
                        {
                            // Decimal form: three-character fields start at indexes 4, 8 and 12.
                            // For example, fields "255", "128" and "000" give 255, 128, 0.
                            C.Red = ParseColorComponent(parts[i].Substring(4, 3));
                            C.Green = ParseColorComponent(parts[i].Substring(8, 3));
                            C.Blue = ParseColorComponent(parts[i].Substring(12, 3));
                        }
                    }
                    else if (part == AVC.B(32288))
                    {
                        i++;
                        // A value matching none of the three strings leaves D unchanged.
                        if(parts[i] == AVC.B(32379)) { D = System.Windows.Forms.HorizontalAlignment.Left; }
                        if (parts[i] == AVC.B(32388)) { D = System.Windows.Forms.HorizontalAlignment.Right; }
                        if (parts[i] == AVC.B(32399)) { D = System.Windows.Forms.HorizontalAlignment.Center; }
                    }
                    else if (part == AVC.B(32309))
                    {
                        i++;
                        // The offset is only ever set to -6 or 6. Other values leave E as it was.
                        if(parts[i].StartsWith(AVC.B(6529))) { E = -6; }
                        if(parts[i].StartsWith(AVC.B(32412))) { E = 6; }
                    }
                }
            }

            /// <summary>
            /// Builds a style string from color, alignment, offset, style bits (highest bit first),
            /// size and font name, in that order. Color and font parts are left out when C or B is
            /// null.
            /// </summary>
            public string I()
            {
                string result = "";

                if(C != null)
                {
                    result += string.Format(AVC.B(32415), C.Red, C.Green, C.Blue);
                }

                if(D == System.Windows.Forms.HorizontalAlignment.Center)
                {                
                    result += string.Format(AVC.B(32468));
                }
                else if(D == System.Windows.Forms.HorizontalAlignment.Right)
                {
                    result += string.Format(AVC.B(32505));
                }

                if(E < 0)
                {
                    result += string.Format(AVC.B(32540));
                }
                else if(E > 0)
                {
                    result += string.Format(AVC.B(32585));
                }

                if(B != null)
                {
                    if(E != 0)
                    {
                        // This writes CBB's result back into B.Size, so it changes the run's state
                        // as well as the output.
                        B.Size = CBB(B.Size);
                    }

                    if((B.Style & 8) > 0)
                    {
                        result += string.Format(AVC.B(32630));
                    }

                    if ((B.Style & 4) > 0)
                    {
                        result += string.Format(AVC.B(32689));
                    }

                    if ((B.Style & 2) > 0)
                    {
                        result += string.Format(AVC.B(32742));
                    }

                    if ((B.Style & 1) > 0)
                    {
                        result += string.Format(AVC.B(32779));
                    }

                    // Invariant formatting keeps the decimal separator independent of the current
                    // culture.
                    result += string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, AVC.B(32814), B.Size);

                    // The name goes through L, the reverse of the conversion J applies when
                    // parsing.
                    result += string.Format(AVC.B(32853), L(B.Name));                
                }

                return result;
            }

            /// <summary>
            /// Converts a font name through the native library into a 256-character buffer. Any
            /// exception, including a missing library or entry point, returns the input unchanged.
            /// </summary>
            public string J(string fontName)
            {
                StringBuilder converted = new StringBuilder(256);

                try
                {
                    CPDFFontNameConverter_FromDict(fontName, converted);
                }
                catch(Exception)
                {
                    return fontName;
                }

                return converted.ToString();
            }

            /// <summary>
            /// Reverse direction of J, with the same buffer size and the same fallback to the
            /// input.
            /// </summary>
            public string L(string fontName)
            {
                StringBuilder converted = new StringBuilder(256);
                
                try
                {
                    CPDFFontNameConverter_ToDict(fontName, converted);
                }
                catch (Exception)
                {
                    return fontName;
                }

                return converted.ToString();
            }
            /// <summary>
            /// Two-character values are hex, except that two specific strings map to 0. Any other
            /// length is parsed as decimal, and a value above 255 throws OverflowException.
            /// </summary>
            private byte ParseColorComponent(string value)
            {
                if(value.Length == 2)
                {
                    if (value == AVC.B(32884) || value == AVC.B(32889))
                    {
                        return 0;
                    }

                    return Convert.ToByte(value, 16);
                }

                return Convert.ToByte(value);
            }

            /// <summary>
            /// Copies the run with new font and color objects whose fields are copied, including
            /// Reserved, so later changes to the copy do not reach this run. It assumes C is not
            /// null.
            /// </summary>
            public FPC O()
            {
                FPC result = new FPC(A);

                result.B = new ImGearARTXMLfont();
                result.B.Name = B.Name;
                result.B.Size = B.Size;
                result.B.Style = B.Style;

                result.C = new ImGearARTXMLrgb();
                result.C.Red = C.Red;
                result.C.Green = C.Green;
                result.C.Blue = C.Blue;
                result.C.Reserved = C.Reserved;

                result.D = D;
                result.E = E;

                return result;
            }

            [DllImport("igPDFnu", CallingConvention = CallingConvention.Cdecl)] private static extern
                void CPDFFontNameConverter_FromDict([MarshalAs(UnmanagedType.LPStr)] string fontName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder converted);
            [DllImport("igPDFnu", CallingConvention = CallingConvention.Cdecl)] private static extern
                void CPDFFontNameConverter_ToDict([MarshalAs(UnmanagedType.LPStr)] string fontName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder converted);
        }

        /// <summary>
        /// Base for annotation wrappers. A keeps the annotation, and B and C record whether the
        /// flags VQC.A and VQC.B were set before construction.
        /// </summary>
        internal abstract class GPC
        {
            public readonly ImGearPDFAnnotation A;
            public readonly bool B;
            public readonly bool C;

            public GPC(ImGearPDFAnnotation annotation, QPC page)
            {
                // The original state is captured first, because both flags are forced on right
                // after.
                VQC flags = annotation.MHB;

                this.A = annotation;
                this.B = ((flags & VQC.A) == VQC.A);
                this.C = ((flags & VQC.B) == VQC.B);

                // The flags are written back to the annotation, so building a wrapper changes it.
                flags |= VQC.A | VQC.B;
                annotation.MHB = flags;

                // Makes sure the annotation dictionary holds a non-empty string under this key. A
                // missing key, a non-string value, or an empty string is replaced with a new GUID
                // string, and an existing non-empty string is kept.
                ImGearPDFAtom atom = new ImGearPDFAtom(AVC.B(2833));
                using (ImGearPDFBasDict dict = (ImGearPDFBasDict)annotation.SHB())
                {
                    if (dict.Known(atom))
                    {
                        using (ImGearPDFBasObj obj = dict.Get(atom))
                        {
                            if (obj is ImGearPDFBasString)
                            {
                                if (string.IsNullOrEmpty(((ImGearPDFBasString)obj).Value))
                                {
                                    dict.Put(atom, new ImGearPDFBasString(page.Z, false, Guid.NewGuid().ToString()));
                                }
                            }
                            else
                            {
                                dict.Put(atom, new ImGearPDFBasString(page.Z, false, Guid.NewGuid().ToString()));
                            }
                        }
                    }
                    else
                    {
                        dict.Put(atom, new ImGearPDFBasString(page.Z, false, Guid.NewGuid().ToString()));
                    }
                }


            }

            /// <summary>
            /// Factory from integer type codes to wrapper subclasses. A code that is not listed
            /// throws ArgumentOutOfRangeException.
            /// </summary>
            internal static GPC KB(int annotationType, ImGearPDFAnnotation annotation, QPC page)
            {
                switch (annotationType)
                {
                    case 601: return new JPC(annotation, page);
                    case 502: return new LPC(annotation, page);
                    case 3: return new KPC(annotation, page);
                    case 600: return new IPC(annotation, page);
                    case 604: return new MPC(annotation, page);
                    case 515: return new OPC(annotation, page);
                    case 605: return new NPC(annotation, page);
                    case 606: return new HPC(annotation, page);
                    default: throw new ArgumentOutOfRangeException(AVC.B(32905), string.Format(AVC.B(32914), annotationType));
                }
            }
        }

        /// <summary>
        /// Wrapper whose LB reports whether any of its nine change flags is set.
        /// </summary>
        internal class HPC : GPC, WC
        {
            public HPC(ImGearPDFAnnotation annotation, QPC page) : base(annotation, page)
            {
            }

            public bool LB
            {
                get
                {
                    return (IsVisibilityChanged ||
                        IsPositionChanged ||
                        IsSizeChanged ||
                        IsFitModeChanged ||
                        IsAlignmentChanged ||
                        IsBorderChanged ||
                        IsOrientationChanged ||
                        IsContentChanged ||
                        IsAspectRatioChanged);
                }
            }

            public bool IsVisibilityChanged { get; set; }
            public bool IsPositionChanged { get; set; }
            public bool IsSizeChanged { get; set; }
            public bool IsFitModeChanged { get; set; }
            public bool IsAlignmentChanged { get; set; }
            public bool IsBorderChanged { get; set; }
            public bool IsOrientationChanged { get; set; }
            public bool IsContentChanged { get; set; }
            public bool IsAspectRatioChanged { get; set; }
        }

        internal class IPC : GPC, ED
        {
            public IPC(ImGearPDFAnnotation annotation, QPC page) : base(annotation, page)
            {
            }

            /// <summary>
            /// True if any of the six listed change flags is set.
            /// </summary>
            public bool LB
            {
                get
                {
                    return (IsVisibilityChanged ||
                        IsPositionChanged ||
                        IsSizeChanged ||
                        IsBorderChanged ||
                        IsFillColorChanged ||
                        IsOpacityChanged);
                }
            }

            /// <summary>
            /// True only when visibility changed and none of the other five listed properties did.
            /// </summary>
            public bool MB
            {
                get
                {
                    return (IsVisibilityChanged &&
                        !(IsPositionChanged ||
                        IsSizeChanged ||
                        IsBorderChanged ||
                        IsFillColorChanged ||
                        IsOpacityChanged));
                }
            }

            public bool IsVisibilityChanged { get; set; }
            public bool IsPositionChanged { get; set; }
            public bool IsSizeChanged { get; set; }
            public bool IsBorderChanged { get; set; }
            public bool IsFillColorChanged { get; set; }
            public bool IsOpacityChanged { get; set; }
        }

        internal partial class JPC : GPC, TC
        {
            public JPC(ImGearPDFAnnotation annotation, QPC page) : base(annotation, page)
            {
            }

            /// <summary>
            /// Same test as in IPC over the same six flags. IsOpacityChanged is read here but not
            /// declared in this part of the partial class.
            /// </summary>
            public bool LB
            {
                get
                {
                    return (IsVisibilityChanged ||
                        IsPositionChanged ||
                        IsSizeChanged ||
                        IsBorderChanged ||
                        IsFillColorChanged ||
                        IsOpacityChanged);
                }
            }

            /// <summary>
            /// True only when visibility changed and none of the five other listed properties did.
            /// </summary>
            public bool MB
            {
                get
                {
                    return (IsVisibilityChanged &&
                        !(IsPositionChanged ||
                        IsSizeChanged ||
                        IsBorderChanged ||
                        IsFillColorChanged ||
                        IsOpacityChanged));
                }
            }

            public bool IsVisibilityChanged { get; set; }
            public bool IsPositionChanged { get; set; }
            public bool IsSizeChanged { get; set; }
            public bool IsBorderChanged { get; set; }
            public bool IsFillColorChanged { get; set; }
        }
    }
}
