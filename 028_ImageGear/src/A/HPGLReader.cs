using System;
using System.Globalization;
using ImageGear.Core;
using ImageGear.Vector;

namespace A
{
    /// <summary>
    /// Keeps all parser state in public fields, so every handler reads and writes the same
    /// instance. Each YC call runs Initialize again before parsing, which means a reused instance
    /// starts every page from the same defaults.
    /// </summary>
    internal class HPGLReader
    {
        /// <summary>
        /// Drawing handle given to the constructor. Initialize sets IB to true when this handle is
        /// zero, so a reader without a drawing only tracks positions and sizes and never requests
        /// entities.
        /// </summary>
        public nint A;
        /// <summary>
        /// Block that new entities hang from: each handler passes it to LPD.GF and attaches the
        /// entity to the handle that comes back. It starts equal to C, and RotateCoordinates may
        /// replace it with a rotated child block.
        /// </summary>
        public nint B;
        /// <summary>
        /// Top-level block requested in ParseCommands. RotateCoordinates sets B back to it before
        /// adding a new rotation, so rotations never nest.
        /// </summary>
        public nint C;
        /// <summary>
        /// Copied from options.TC. When nonzero, SetPenColor makes pen 0 white and keeps black pens
        /// black, and YC looks for the first white palette entry to use as background.
        /// </summary>
        public int D;
        /// <summary>
        /// Output width from the constructor. YC derives the height F from it and the model's
        /// aspect ratio.
        /// </summary>
        public int E;
        /// <summary>
        /// Output height. It starts equal to the width and YC replaces it with width / aspect,
        /// clamped to at least 1.
        /// </summary>
        public int F;
        public ImGearColorSpaceIDs G;
        /// <summary>
        /// Requested page number. BeginPage enables drawing when the page counter equals it or when
        /// it is 65535; 0 also lets content before the first page command be drawn.
        /// </summary>
        public int H;
        /// <summary>
        /// Pages counted so far. BeginPage increments it, ParseCommands steps it back when it stops
        /// past the wanted page or when the last page has no content, and YC compares it with the
        /// requested page.
        /// </summary>
        public int I;
        /// <summary>
        /// Label terminator byte. Initialize sets it to 3, command 16 replaces it with the byte
        /// that follows the mnemonic, and DrawLabel stops at it.
        /// </summary>
        public byte J;
        /// <summary>
        /// Whether letters are read as commands at all. While it is false, ParseCommands skips
        /// letters, so only escape sequences are still processed; HandleEscape switches it off and
        /// on.
        /// </summary>
        public bool K;
        /// <summary>
        /// Text state as used here: B is character height, C is character width, F is the label
        /// direction in radians and G is the slant angle in radians.
        /// </summary>
        public VQD L;
        /// <summary>
        /// Written only by ReadPictureInfo from key/value pairs.
        /// </summary>
        public VQD M;
        /// <summary>
        /// Pen palette indexed by pen number, 256 entries. Initialize loads it from DefaultPalette
        /// and SetPenColor changes single entries.
        /// </summary>
        public ImGearRGBQuad[] N = new ImGearRGBQuad[256];
        /// <summary>
        /// Current pen. It indexes both N (color) and SB (width); SelectPen and PolylineEncoded
        /// keep it inside N's range.
        /// </summary>
        public int O;
        /// <summary>
        /// P, Q, R and S are the input window corners (x1, y1, x2, y2). Initialize, InitializePlot
        /// and SetInputPoints with no arguments set them to 0,0 and 8128,10160.
        /// </summary>
        public float P;
        public float Q;
        public float R;
        public float S;
        /// <summary>
        /// T, U, V and W are the scaling window (xmin, ymin, xmax, ymax). SetInputPoints copies P
        /// to S into them and SetScale replaces them; relative sizes, tick lengths and line pattern
        /// length are measured against this window.
        /// </summary>
        public float T;
        public float U;
        public float V;
        public float W;
        /// <summary>
        /// Tick lengths as fractions of the scaling window width, X on the positive side and Y on
        /// the negative side; the defaults are 1 and 0.
        /// </summary>
        public float X;
        public float Y;
        /// <summary>
        /// Current line type. 100 means solid (pattern 0 in CreateLineStyle), and AB keeps the
        /// previous type so that type 99 can restore it.
        /// </summary>
        public int Z;
        public int AB;
        /// <summary>
        /// Line pattern length in plot units, passed with the pattern to LPD.NN. CB keeps the
        /// previous length for the type-99 restore.
        /// </summary>
        public float BB;
        public float CB;
        /// <summary>
        /// True after absolute plotting and false after relative plotting. PenDown and PenUp add
        /// the current point to their coordinates while it is false.
        /// </summary>
        public bool DB;
        /// <summary>
        /// Pen thickness value. SetPenThickness reads it, and SelectPen and ApplyDefaultSettings
        /// reset it to DefaultPenWidth.
        /// </summary>
        public float EB;
        /// <summary>
        /// Fill type from SetFillType that CreateFillStyle turns into a pattern. Filled rectangles
        /// and FillPolygon set it back to 0 after use.
        /// </summary>
        public int FB;
        /// <summary>
        /// Fill angle in degrees, used by CreateFillStyle to pick hatch patterns for fill types 3
        /// and 4.
        /// </summary>
        public float GB;
        /// <summary>
        /// Second fill parameter. For fill type 10 CreateFillStyle truncates it and shifts it left
        /// by 4 to form the pattern value.
        /// </summary>
        public float HB;
        /// <summary>
        /// When true, handlers still read arguments and move the pen but skip every LPD call that
        /// builds entities. BeginPage sets it for pages other than the requested one.
        /// </summary>
        public bool IB;
        /// <summary>
        /// Label position (JB, KB). MoveTo resets it to every new point, and DrawLabel and
        /// CharacterPlot move it along the text.
        /// </summary>
        public float JB;
        public float KB;
        /// <summary>
        /// Start of the current label line (LB, MB). CharacterPlot with no arguments returns JB to
        /// LB and steps MB down one line.
        /// </summary>
        public float LB;
        public float MB;
        /// <summary>
        /// Pen-down flag. Most drawing handlers emit entities only while it is true, and PenDown,
        /// PenUp, BeginPage and polygon mode 1 change it.
        /// </summary>
        public bool NB;
        /// <summary>
        /// Open polygon handle from polygon mode 0. While PB is nonzero, drawing handlers append to
        /// this handle instead of creating their own polylines.
        /// </summary>
        public nint OB;
        public int PB;
        /// <summary>
        /// Current point saved when polygon mode 0 starts (QB, RB).
        /// </summary>
        public float QB;
        public float RB;
        /// <summary>
        /// Pen widths indexed by pen number, 1024 entries, all DefaultPenWidth after Initialize.
        /// Every stroked entity is given SB[O].
        /// </summary>
        public float[] SB = new float[1024];
        /// <summary>
        /// Current pen position (TB, UB). MoveTo updates it together with the label position.
        /// </summary>
        public float TB;
        public float UB;
        /// <summary>
        /// Pen width unit selected by SetPenWidthUnit. With 0, SetPenWidth divides by 0.025; with
        /// 1, it uses the window scale factor alone.
        /// </summary>
        public int VB;
        /// <summary>
        /// True until a drawing command runs on the current page. Command 70 starts a new page only
        /// when this is false, so repeated page commands on an empty page count once.
        /// </summary>
        private bool pageIsEmpty;
        private const char EscapeChar = '\u001B';
        private const char TerminatorChar = ';';
        private const char ColonChar = ':';
        private char[] numberSeparators = new char[]
        {
            ',',
            ' ',
            '\0'
        };
        /// <summary>
        /// The sequence that HandleEscape compares, upper-cased and one character at a time, after
        /// a '%'.
        /// </summary>
        private string languageSwitchTag = KSD.B(38215);
        /// <summary>
        /// Upper bound on the characters ReadNumber copies into tokenBuffer; ReadPictureInfo uses
        /// the same buffer.
        /// </summary>
        private const int MaxTokenLength = 1024;
        /// <summary>
        /// Default plot size of 8128 by 10160 units. Initialize and InitializePlot use these values
        /// for both windows, and ApplyDefaultSettings takes 4% of their diagonal as the default
        /// pattern length.
        /// </summary>
        private const int DefaultPlotWidth = 8128;
        private const int DefaultPlotHeight = 10160;
        private const float DefaultPenWidth = 0.35f;
        /// <summary>
        /// Shared scratch buffer for number and picture-info tokens, terminated with '\0' before
        /// TerminatedString reads it.
        /// </summary>
        private char[] tokenBuffer = new char[1024];
        /// <summary>
        /// 16-bit dash masks that CreateLineStyle passes to LPD.NN. Line types 0 and 1 both use
        /// LinePatternType1, and types 2 to 8 use the constant with the matching number.
        /// </summary>
        private const ushort LinePatternType1 = 32768;
        private const ushort LinePatternType3 = 65532;
        private const ushort LinePatternType2 = 65520;
        private const ushort LinePatternType5 = 65304;
        private const ushort LinePatternType4 = 65416;
        private const ushort LinePatternType6 = 65462;
        private const ushort LinePatternType7 = 65316;
        private const ushort LinePatternType8 = 65370;
        /// <summary>
        /// Compared at the start of the data by XC and by SkipHeader.
        /// </summary>
        private static string HeaderPrefix = KSD.B(38230);
        /// <summary>
        /// SkipHeader compares its first five characters with the bytes that follow a matched
        /// HeaderPrefix.
        /// </summary>
        private static string VersionKeyword = KSD.B(38241);
        /// <summary>
        /// 72 two-character mnemonics. The index LookupCommand returns is the case label used by
        /// ParseCommands and the command number XC checks for 16 and 27.
        /// </summary>
        private static string[] CommandNames = new string[]
        {
            KSD.B(38252),
            KSD.B(38257),
            KSD.B(38262),
            KSD.B(38267),
            KSD.B(38272),
            KSD.B(38277),
            KSD.B(38282),
            KSD.B(38287),
            KSD.B(38292),
            KSD.B(38297),
            KSD.B(38302),
            KSD.B(38307),
            KSD.B(38312),
            KSD.B(38317),
            KSD.B(38322),
            KSD.B(38327),
            KSD.B(38332),
            KSD.B(38337),
            KSD.B(38342),
            KSD.B(38347),
            KSD.B(38352),
            KSD.B(38357),
            KSD.B(38362),
            KSD.B(38367),
            KSD.B(38372),
            KSD.B(38377),
            KSD.B(38382),
            KSD.B(38387),
            KSD.B(38392),
            KSD.B(38397),
            KSD.B(38402),
            KSD.B(38407),
            KSD.B(38412),
            KSD.B(38417),
            KSD.B(38422),
            KSD.B(38427),
            KSD.B(38432),
            KSD.B(38437),
            KSD.B(38442),
            KSD.B(38447),
            KSD.B(38452),
            KSD.B(38457),
            KSD.B(38462),
            KSD.B(38467),
            KSD.B(38472),
            KSD.B(38477),
            KSD.B(38482),
            KSD.B(38487),
            KSD.B(38492),
            KSD.B(38497),
            KSD.B(38502),
            KSD.B(38507),
            KSD.B(38512),
            KSD.B(38517),
            KSD.B(38522),
            KSD.B(38527),
            KSD.B(38532),
            KSD.B(38537),
            KSD.B(38542),
            KSD.B(38547),
            KSD.B(38552),
            KSD.B(38557),
            KSD.B(38562),
            KSD.B(38567),
            KSD.B(38572),
            KSD.B(38577),
            KSD.B(38582),
            KSD.B(38587),
            KSD.B(38592),
            KSD.B(38597),
            KSD.B(38602),
            KSD.B(38607)
        };
        /// <summary>
        /// Six sequences XC tests after an ESC '%' pair. A match on index 0 gets an additional
        /// check of the rest of the line.
        /// </summary>
        private static string[] EscapeSignatures = new string[]
        {
            KSD.B(38612),
            KSD.B(38639),
            KSD.B(38650),
            KSD.B(38659),
            KSD.B(38668),
            KSD.B(38677)
        };
        /// <summary>
        /// Initial palette, read by Initialize three bytes per pen in blue, green, red order, 256
        /// pens in all. It starts with pen 0 as 0,0,0 and pen 1 as 255,255,255.
        /// </summary>
        private static byte[] DefaultPalette = new byte[]
        {
            0,
            0,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            0,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            0,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            102,
            204,
            0,
            102,
            153,
            51,
            102,
            102,
            0,
            102,
            51,
            0,
            102,
            0,
            0,
            102,
            byte.MaxValue,
            byte.MaxValue,
            51,
            204,
            byte.MaxValue,
            102,
            153,
            byte.MaxValue,
            51,
            102,
            byte.MaxValue,
            51,
            51,
            byte.MaxValue,
            51,
            byte.MaxValue,
            204,
            102,
            204,
            204,
            51,
            153,
            204,
            51,
            102,
            204,
            51,
            51,
            204,
            51,
            0,
            204,
            51,
            byte.MaxValue,
            153,
            51,
            204,
            153,
            51,
            153,
            153,
            102,
            102,
            153,
            51,
            51,
            153,
            51,
            0,
            153,
            102,
            byte.MaxValue,
            102,
            51,
            204,
            102,
            51,
            153,
            102,
            51,
            102,
            102,
            51,
            51,
            102,
            51,
            0,
            102,
            51,
            byte.MaxValue,
            51,
            51,
            204,
            51,
            51,
            153,
            51,
            51,
            102,
            51,
            51,
            51,
            51,
            51,
            0,
            51,
            51,
            byte.MaxValue,
            0,
            51,
            204,
            0,
            51,
            153,
            0,
            102,
            102,
            0,
            51,
            51,
            0,
            51,
            0,
            0,
            51,
            204,
            byte.MaxValue,
            51,
            153,
            byte.MaxValue,
            0,
            102,
            byte.MaxValue,
            0,
            byte.MaxValue,
            204,
            51,
            204,
            204,
            0,
            153,
            204,
            0,
            102,
            204,
            0,
            51,
            204,
            0,
            0,
            204,
            0,
            byte.MaxValue,
            153,
            0,
            204,
            153,
            0,
            153,
            153,
            51,
            102,
            153,
            0,
            51,
            153,
            0,
            0,
            153,
            51,
            byte.MaxValue,
            102,
            0,
            204,
            102,
            0,
            153,
            102,
            0,
            102,
            102,
            0,
            51,
            102,
            0,
            0,
            102,
            0,
            byte.MaxValue,
            51,
            0,
            204,
            51,
            0,
            153,
            51,
            0,
            102,
            51,
            0,
            51,
            51,
            0,
            0,
            51,
            0,
            204,
            0,
            0,
            153,
            0,
            51,
            102,
            0,
            0,
            51,
            0,
            0,
            0,
            153,
            153,
            153,
            0,
            153,
            0,
            0,
            153,
            153,
            153,
            0,
            0,
            153,
            0,
            153,
            0,
            0,
            90,
            byte.MaxValue,
            222,
            160,
            160,
            160,
            136,
            136,
            136,
            121,
            121,
            121,
            105,
            105,
            105,
            52,
            52,
            52,
            77,
            77,
            77,
            40,
            40,
            40,
            34,
            34,
            34,
            28,
            28,
            28,
            21,
            21,
            21,
            14,
            14,
            14,
            89,
            53,
            15,
            byte.MaxValue,
            byte.MaxValue,
            204,
            204,
            byte.MaxValue,
            byte.MaxValue,
            204,
            byte.MaxValue,
            204,
            byte.MaxValue,
            204,
            204,
            233,
            233,
            233,
            227,
            227,
            227,
            221,
            221,
            221,
            214,
            214,
            214,
            170,
            170,
            170,
            178,
            178,
            178,
            189,
            189,
            189,
            198,
            198,
            198,
            0,
            131,
            127,
            0,
            175,
            175,
            41,
            byte.MaxValue,
            108,
            51,
            19,
            0,
            16,
            41,
            57,
            24,
            24,
            41,
            82,
            86,
            111,
            204,
            0,
            byte.MaxValue,
            153,
            byte.MaxValue,
            byte.MaxValue,
            102,
            byte.MaxValue,
            byte.MaxValue,
            51,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            204,
            byte.MaxValue,
            204,
            204,
            byte.MaxValue,
            153,
            204,
            byte.MaxValue,
            102,
            204,
            byte.MaxValue,
            51,
            204,
            byte.MaxValue,
            0,
            204,
            byte.MaxValue,
            byte.MaxValue,
            153,
            byte.MaxValue,
            204,
            153,
            byte.MaxValue,
            153,
            153,
            byte.MaxValue,
            102,
            153,
            byte.MaxValue,
            51,
            153,
            byte.MaxValue,
            0,
            153,
            byte.MaxValue,
            byte.MaxValue,
            102,
            byte.MaxValue,
            204,
            102,
            byte.MaxValue,
            153,
            102,
            byte.MaxValue,
            102,
            102,
            byte.MaxValue,
            51,
            102,
            byte.MaxValue,
            0,
            102,
            byte.MaxValue,
            byte.MaxValue,
            51,
            byte.MaxValue,
            204,
            51,
            byte.MaxValue,
            153,
            51,
            byte.MaxValue,
            102,
            51,
            byte.MaxValue,
            51,
            51,
            byte.MaxValue,
            0,
            51,
            byte.MaxValue,
            153,
            0,
            byte.MaxValue,
            102,
            0,
            byte.MaxValue,
            51,
            0,
            byte.MaxValue,
            byte.MaxValue,
            0,
            204,
            204,
            byte.MaxValue,
            0,
            153,
            byte.MaxValue,
            204,
            102,
            byte.MaxValue,
            204,
            51,
            byte.MaxValue,
            204,
            0,
            byte.MaxValue,
            204,
            byte.MaxValue,
            204,
            0,
            204,
            204,
            204,
            153,
            204,
            204,
            102,
            204,
            204,
            51,
            204,
            204,
            0,
            204,
            204,
            byte.MaxValue,
            153,
            204,
            204,
            153,
            204,
            153,
            153,
            204,
            102,
            153,
            204,
            51,
            153,
            204,
            0,
            153,
            204,
            byte.MaxValue,
            102,
            204,
            204,
            102,
            204,
            153,
            102,
            204,
            102,
            102,
            204,
            51,
            102,
            204,
            0,
            102,
            204,
            byte.MaxValue,
            51,
            204,
            204,
            51,
            204,
            153,
            51,
            204,
            102,
            51,
            204,
            51,
            51,
            204,
            0,
            51,
            204,
            204,
            0,
            204,
            153,
            0,
            204,
            102,
            0,
            204,
            51,
            0,
            204,
            0,
            0,
            204,
            byte.MaxValue,
            byte.MaxValue,
            153,
            204,
            byte.MaxValue,
            153,
            153,
            byte.MaxValue,
            153,
            102,
            byte.MaxValue,
            153,
            51,
            byte.MaxValue,
            153,
            0,
            byte.MaxValue,
            153,
            byte.MaxValue,
            204,
            153,
            204,
            204,
            153,
            153,
            204,
            153,
            102,
            204,
            153,
            51,
            204,
            153,
            0,
            204,
            153,
            byte.MaxValue,
            153,
            153,
            204,
            153,
            153,
            153,
            153,
            153,
            102,
            153,
            153,
            51,
            153,
            153,
            byte.MaxValue,
            102,
            153,
            204,
            102,
            153,
            153,
            102,
            153,
            102,
            102,
            153,
            51,
            102,
            153,
            0,
            102,
            153,
            byte.MaxValue,
            51,
            153,
            204,
            51,
            153,
            102,
            51,
            153,
            51,
            51,
            153,
            0,
            51,
            153,
            byte.MaxValue,
            0,
            153,
            204,
            0,
            153,
            102,
            0,
            153,
            51,
            0,
            153,
            0,
            byte.MaxValue,
            51,
            51,
            byte.MaxValue,
            0,
            byte.MaxValue,
            102,
            102,
            102,
            204,
            102,
            102,
            byte.MaxValue,
            102,
            51,
            byte.MaxValue,
            102,
            byte.MaxValue,
            byte.MaxValue,
            102,
            204,
            204,
            102,
            153,
            byte.MaxValue,
            102,
            51,
            204,
            102,
            0,
            byte.MaxValue,
            102,
            byte.MaxValue,
            153,
            102,
            204,
            153,
            102,
            153,
            204,
            102,
            102,
            153,
            102,
            51,
            153,
            102,
            0,
            204,
            102,
            204,
            102,
            102,
            153,
            102,
            102,
            102,
            102,
            102,
            51,
            102,
            102,
            0,
            102,
            102,
            0,
            4,
            15,
            197,
            145,
            90,
            127,
            127,
            127,
            0,
            byte.MaxValue,
            byte.MaxValue,
            128,
            128,
            0,
            0,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            0,
            byte.MaxValue,
            0,
            0,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue
        };

        /// <summary>
        /// Stores the drawing handle and uses the width for both E and F until YC derives F from
        /// the model. No drawing state is set here; Initialize does that on every YC call.
        /// </summary>
        public HPGLReader(nint drawing, int width)
        {
            this.A = drawing;
            this.E = width;
            this.F = width;
            this.G = ImGearColorSpaceIDs.I;
            this.B = IntPtr.Zero;
            this.C = IntPtr.Zero;
            this.pageIsEmpty = true;
        }

        /// <summary>
        /// Resets the tick lengths, solid line type, pattern length, absolute mode and pen
        /// thickness. Initialize, ResetDefaults and InitializePlot all call it.
        /// </summary>
        private void ApplyDefaultSettings()
        {
            this.X = 1f;
            this.Y = 0f;
            this.Z = 100;
            this.AB = 100;
            // 4% of the default plot diagonal: sqrt(8128² + 10160²) is about 13011.2, so BB is
            // about 520.4 units.
            this.BB = 0.04f * (float)Math.Sqrt((double)DefaultPlotWidth * DefaultPlotWidth + (double)DefaultPlotHeight * DefaultPlotHeight);
            this.CB = this.BB;
            this.DB = true;
            this.EB = DefaultPenWidth;
        }

        /// <summary>
        /// Compares each character of text, narrowed to a byte, with buffer starting at offset, and
        /// stops at the first mismatch. It returns true only when every character matched. Callers
        /// must leave offset + text.Length bytes in the buffer.
        /// </summary>
        private static bool MatchesAt(byte[] buffer, int offset, string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                if (buffer[offset + i] != (byte)text[i])
                {
                    break;
                }
                i++;
            }

            if (i == text.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Brings all per-parse state to its defaults before ParseCommands runs: text size 140 by
        /// 116.67, both windows at full default size, no fill, no polygon, origin position, width
        /// unit 0, the default palette and DefaultPenWidth for every pen.
        /// </summary>
        private void Initialize(HPGLFormatParameters options)
        {
            this.K = true;
            this.D = options.TC;
            this.J = 3;
            this.L.B = 140f;
            this.L.C = 116.666664f;
            this.ApplyDefaultSettings();
            this.P = 0f;
            this.Q = 0f;
            this.R = 8128f;
            this.S = 10160f;
            this.T = 0f;
            this.U = 0f;
            this.V = 8128f;
            this.W = 10160f;
            this.FB = 0;
            this.GB = 0f;
            this.HB = 0f;
            // With no drawing handle, nothing is ever drawn. BeginPage can still clear the flag
            // later, but ParseCommands creates no block in that case.
            this.IB = this.A == IntPtr.Zero;
            this.JB = 0f;
            this.KB = 0f;
            this.LB = 0f;
            this.MB = 0f;
            this.NB = false;
            this.OB = IntPtr.Zero;
            this.PB = 0;
            this.QB = 0f;
            this.RB = 0f;
            this.SB[this.O] = 0f;
            this.TB = 0f;
            this.UB = 0f;
            this.VB = 0;
            // Copies the palette three bytes per pen: blue, then green, then red. paletteOffset
            // ends at 768.
            int index = 0;
            int paletteOffset = 0;
            while (index < 256)
            {
                this.N[index].Blue = HPGLReader.DefaultPalette[paletteOffset++];
                this.N[index].Green = HPGLReader.DefaultPalette[paletteOffset++];
                this.N[index].Red = HPGLReader.DefaultPalette[paletteOffset++];
                this.N[index].Reserved = 0;
                index++;
            }
            this.pageIsEmpty = true;
            index = 0;
            while (index < this.SB.Length)
            {
                this.SB[index] = DefaultPenWidth;
                index++;
            }
        }

        /// <summary>
        /// Decides whether a stream looks like this format from its first bytes. It accepts a
        /// HeaderPrefix match, a recognised escape sequence, a fixed four-byte prefix, or at least
        /// four recognisable two-letter commands in a row. The leading check only reads a buffer;
        /// the reader is repositioned with RDB.Begin right after the read.
        /// </summary>
        public static bool XC(VDB reader)
        {
            int command;
            int commandCount = 0;
            int position = 0;
            // A stream shorter than 256 bytes fills only part of the buffer. The buffer is padded
            // with zeros past the bytes read, so the look-ahead reads below stay inside it.
            int length = (reader.JB < 256L) ? ((int)reader.JB) : 256;
            byte[] buffer = new byte[length + 256];
            reader.MB(buffer, 0, length);
            reader.OB(0L, RDB.Begin);
            // Set when command 16 is seen; command 27 then skips ahead to this byte. It is 0 if
            // command 16 never appears.
            byte labelTerminator = 0;

            // Leading spaces are ignored. The zero padding ends the scan on a buffer of spaces.
            while (buffer[position] == 32)
            {
                position++;
            }

            if (HPGLReader.MatchesAt(buffer, position, HPGLReader.HeaderPrefix))
            {
                return true;
            }

            // Byte 27 is ESC. Only the escape checks below decide the answer for streams that
            // start with it.
            if (buffer[position] == 27)
            {
                // ESC followed by byte 37 is tested against each EscapeSignatures entry. With no
                // match, the loop ends and the method returns false.
                if (buffer[position + 1] == 37)
                {
                    for (int i = 0; i < HPGLReader.EscapeSignatures.Length; i++)
                    {
                        if (HPGLReader.MatchesAt(buffer, position, HPGLReader.EscapeSignatures[i]))
                        {
                            // For the first signature, the rest of the line up to CR or LF is
                            // copied. Spaces stay as '\0' slots, and slot 0 (the ESC) is cleared.
                            // The stream is rejected when the upper-cased copy contains the
                            // KSD.B(37886) string.
                            if (i == 0)
                            {
                                char[] line = new char[length - position];
                                int j = 0;
                                while (j < length - position && buffer[position + j] != 10 && buffer[position + j] != 13)
                                {
                                    if (buffer[position + j] != 32)
                                    {
                                        line[j] = (char)buffer[position + j];
                                    }

                                    j++;
                                }
                                line[0] = '\0';
                                return !new string(line).ToUpper().Contains(KSD.B(37886));
                            }
                            return true;
                        }
                    }
                }
                else if (buffer[position + 1] == 46 || buffer[position + 1] == 69)
                {
                    // ESC followed by byte 46 or 69 is accepted without further checks.
                    return true;
                }
                // Any other byte after ESC rejects the stream.
                return false;
            }

            // A fixed four-byte prefix is also accepted as this format.
            if (buffer[position] == 63 && buffer[position + 1] == 73 && buffer[position + 2] == 37 && buffer[position + 3] == 4)
            {
                return true;
            }

            // Trimming two bytes keeps position + 1 inside the read data when a two-byte mnemonic
            // is taken at the loop bound.
            length -= 2;
            while (buffer[position] == 59)
            {
                position++;
            }

            // Counts mnemonics that follow each other, each one separated only by non-letter
            // argument bytes. The first unknown pair stops the count, so letters that are not a
            // known pair end the scan.
            while (position < length)
            {
                command = HPGLReader.LookupCommand(new byte[] { buffer[position], buffer[position + 1] });
                if (command == -1)
                {
                    break;
                }
                commandCount++;
                position += 2;
                // Command 16 takes the byte right after its mnemonic as the label terminator, so
                // that byte must not be parsed as an argument.
                if (command == 16)
                {
                    labelTerminator = buffer[position];
                    position++;
                }
                else if (command == 27)
                {
                    // Command 27 carries free text. Skipping to the terminator keeps the letters
                    // inside the label from being read as commands.
                    while (position < length && buffer[position] != labelTerminator)
                    {
                        position++;
                    }
                    position++;
                }
                // Skips argument bytes up to the next ASCII letter in either case.
                while (position < length && ((buffer[position] < 65 || buffer[position] > 90) && (buffer[position] < 97 || buffer[position] > 122)))
                {
                    position++;
                }

                if (position >= length)
                {
                    break;
                }
            }

            // Four matched commands are enough. For example, four known pairs separated by numeric
            // arguments give commandCount 4 and return true.
            if (commandCount >= 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the stream for one page and, if that page was reached, sizes the output and sets
        /// a background color. Exceptions from Initialize or ParseCommands are swallowed, so
        /// whatever entities were built before an error are kept. It throws when the page was
        /// reached but no model handle comes back, and it reports an error when the page was not
        /// reached unless the page is 65535.
        /// </summary>
        public void YC(VDB reader, int page, HPGLFormatParameters options)
        {
            this.H = page;
            this.I = 0;
            try
            {
                this.Initialize(options);
                this.ParseCommands(reader);
            }
            catch
            {
            }
            if (this.I == page)
            {
                IntPtr model = IntPtr.Zero;
                LPD.XO(this.A);
                LPD.FN(this.A, ref model);
                if (model != IntPtr.Zero)
                {
                    ImGearVectorMinMax extents = default(ImGearVectorMinMax);
                    LPD.XL(model, ref extents);
                    // Aspect of the model extents, width over height. For example, extents 8128
                    // wide and 10160 tall give 0.8.
                    float aspect = (extents.m_xmax - extents.m_xmin) / (extents.m_ymax - extents.m_ymin);
                    // Height rounded to nearest: with E = 800 and aspect 0.8, F = (int)(1000 +
                    // 0.5) = 1000. The clamp below keeps F at least 1.
                    this.F = (int)((float)this.E / aspect + 0.5);
                    if (this.F <= 0)
                    {
                        this.F = 1;
                    }
                    int backgroundPen;
                    // When D is nonzero, the background is the first palette entry that is exactly
                    // white, or pen 255 if none is white. When D is zero, it is pen 0.
                    if (this.D != 0)
                    {
                        backgroundPen = 0;
                        while (backgroundPen < 256)
                        {
                            ImGearRGBQuad entry = this.N[backgroundPen];
                            if (entry.Red == 255)
                            {
                                if (entry.Green == 255 && entry.Blue == 255)
                                {
                                    break;
                                }
                            }
                            backgroundPen++;
                        }

                        if (backgroundPen >= 256)
                        {
                            backgroundPen = 255;
                        }
                    }
                    else
                    {
                        backgroundPen = 0;
                    }
                    ImGearVectorColor background;
                    background.m_r = this.N[backgroundPen].Red;
                    background.m_g = this.N[backgroundPen].Green;
                    background.m_b = this.N[backgroundPen].Blue;
                    // Background alpha is always opaque.
                    background.m_a = 255;
                    LPD.GM(model, background);
                    return;
                }

                // Reached only when the page matched but LPD.FN returned no model handle.
                throw new Exception();
            }

            // When the page was not found, 65535 returns quietly (the counter only matches it
            // after 65535 pages). Any other page number is reported through
            // ImGearException.ThrowError.
            if (page != 65535)
            {
                ImGearException.ThrowError(ImGearErrorCodes.int_51F98BF7, KSD.B(37925));
            }
        }

        /// <summary>
        /// Checks for a header at the current position. If the five bytes match HeaderPrefix, it
        /// reads on until the five VersionKeyword characters appear in a row and returns true.
        /// Otherwise it restores the saved position from reader.GB and returns false, so the first
        /// command is not lost.
        /// </summary>
        private bool SkipHeader(VDB reader)
        {
            byte[] header = new byte[6];
            long start = reader.GB;
            reader.MB(header, 0, 5);
            header[5] = 0;
            if (HPGLReader.MatchesAt(header, 0, HPGLReader.HeaderPrefix))
            {
                int i;
                // On a mismatch the byte that failed is consumed and the comparison starts again
                // from the first keyword character.
                do
                {
                    i = 0;
                    while (i < 5)
                    {
                        if (reader.LB() != HPGLReader.VersionKeyword[i])
                        {
                            break;
                        }
                        i++;
                    }
                }
                while (i != 5);
                if (i == 5)
                {
                    return true;
                }
            }
            reader.OB(start, RDB.Begin);
            return false;
        }

        /// <summary>
        /// True when |value| &lt; 1e-6, because the square is compared with 1e-12. For example,
        /// 5e-7 counts as zero and 2e-6 does not.
        /// </summary>
        internal bool IsZero(float value)
        {
            return value * value < 1e-12;
        }

        /// <summary>
        /// True when the two values differ by less than 1e-6, by squaring the difference as IsZero
        /// does.
        /// </summary>
        internal bool AreEqual(float first, float second)
        {
            return (first - second) * (first - second) < 1e-12;
        }

        /// <summary>
        /// Main command loop. It reads a mnemonic, looks it up, and calls the handler for that
        /// index, tracking pages and whether anything was drawn since the last page break. Each
        /// handler reads its own arguments, so after a handler returns, the loop continues at
        /// whatever byte the handler left next. The loop ends when the requested page has been
        /// passed or an exception is thrown.
        /// </summary>
        private void ParseCommands(VDB reader)
        {
            byte[] mnemonic = new byte[2];
            bool keepParsing = true;
            int commandCount = 0;
            // The result is not used: with or without a header, parsing starts from wherever
            // SkipHeader leaves the reader.
            this.SkipHeader(reader);
            // The top-level block is only requested when a drawing exists. All later entities hang
            // from it or from a rotated child of it.
            if (!this.IB)
            {
                IntPtr root = IntPtr.Zero;
                LPD.BN(this.A, ref root);
                LPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref this.C);
                LPD.WL(root, this.C);
                this.B = this.C;
                // Only page 0 draws the content that comes before the first page command. Any
                // other request waits for BeginPage to enable drawing.
                if (this.H != 0)
                {
                    this.IB = true;
                }
            }
            try
            {
                // Each pass consumes one byte, or two for a mnemonic, and upper-cases the first so
                // that lower-case commands match too.
                while (keepParsing)
                {
                    mnemonic[0] = reader.LB();
                    mnemonic[0] = (byte)char.ToUpper((char)mnemonic[0]);
                    // ESC skips the second byte: LookupCommand maps 27 to 69 and HandleEscape
                    // reads the rest of the sequence.
                    if (mnemonic[0] != 27)
                    {
                        // Byte 64 starts a line that is skipped up to its line feed.
                        if (mnemonic[0] == 64)
                        {
                            do
                            {
                                mnemonic[0] = reader.LB();
                            }
                            while (mnemonic[0] != 10);
                        }
                        else
                        {
                            // Non-letters and, while K is false, letters are dropped one byte at a
                            // time. This is how argument remnants that a handler left unread get
                            // skipped.
                            if (!this.K || mnemonic[0] < 65 || mnemonic[0] > 90)
                            {
                                continue;
                            }

                            mnemonic[1] = reader.LB();
                        }
                    }
                    // commandCount counts handled commands since the last page break. The default
                    // case, 24 and 69 undo their increment, so unknown pairs, plot resets and
                    // escapes do not make a page count as having content.
                    int command = HPGLReader.LookupCommand(mnemonic);
                    commandCount++;
                    switch (command)
                    {
                        case 0:
                            this.ArcAbsolute(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 1:
                            this.BeginPage(reader);
                            if (this.H < this.I)
                            {
                                this.I--;
                                keepParsing = false;
                            }
                            else
                            {
                                commandCount = 0;
                            }
                            this.pageIsEmpty = true;
                            break;
                        case 2:
                            this.ArcRelative(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 3:
                            this.ArcThreePoint(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 4:
                            this.SkipParameters(reader);
                            break;
                        case 5:
                            this.AddRelativeCurve(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 6:
                            this.pageIsEmpty = false;
                            this.AddAbsoluteCurve(reader);
                            break;
                        case 8:
                            this.Circle(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 9:
                            this.CharacterPlot(reader);
                            break;
                        case 13:
                            this.ResetDefaults(reader);
                            break;
                        case 14:
                            this.SetAbsoluteDirection(reader);
                            break;
                        case 15:
                            this.SetRelativeDirection(reader);
                            break;
                        // Takes the single byte after the mnemonic as the new label terminator,
                        // with no argument parsing.
                        case 16:
                            this.J = reader.LB();
                            break;
                        case 17:
                            this.EdgeRectangleAbsolute(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 18:
                            this.EdgePolygon(reader);
                            break;
                        case 19:
                            this.EdgeRectangleRelative(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 20:
                            this.EdgeWedge(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 21:
                            this.FillPolygon(reader);
                            break;
                        case 22:
                            this.SetFillType(reader);
                            break;
                        // Resets position and windows but keeps the palette. It is not counted as
                        // content.
                        case 24:
                            this.InitializePlot(reader);
                            commandCount--;
                            break;
                        case 25:
                            this.SetInputPoints(reader);
                            break;
                        case 27:
                            this.DrawLabel(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 28:
                            this.SetLineType(reader);
                            break;
                        case 39:
                            this.PlotAbsolute(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 40:
                            this.SetPenColor(reader);
                            break;
                        case 41:
                            this.PenDown(reader);
                            break;
                        case 42:
                            this.PolylineEncoded(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 43:
                            this.PolygonMode(reader);
                            break;
                        case 44:
                            this.PlotRelative(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 45:
                            this.SkipPointPair(reader);
                            break;
                        case 46:
                            this.SetPenThickness(reader);
                            break;
                        case 47:
                            this.PenUp(reader);
                            break;
                        case 48:
                            this.SetPenWidth(reader);
                            break;
                        case 49:
                            this.FillRectangleAbsolute(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 50:
                            this.RotateCoordinates(reader);
                            break;
                        case 51:
                            this.FillRectangleRelative(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 53:
                            this.SetScale(reader);
                            break;
                        case 54:
                            this.ReadPictureInfo(reader);
                            break;
                        case 55:
                            this.SetAbsoluteCharSize(reader);
                            break;
                        case 56:
                            this.SetCharSlant(reader);
                            break;
                        case 58:
                            this.SelectPen(reader);
                            break;
                        case 59:
                            this.SetRelativeCharSize(reader);
                            break;
                        case 61:
                            this.SetTickLength(reader);
                            break;
                        case 63:
                            this.SkipLineTypeDefinition(reader);
                            break;
                        case 65:
                            this.FillWedge(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 66:
                            this.SetPenWidthUnit(reader);
                            break;
                        case 67:
                            this.DrawXTick(reader);
                            this.pageIsEmpty = false;
                            break;
                        case 68:
                            this.DrawYTick(reader);
                            this.pageIsEmpty = false;
                            break;
                        // Escape sequences may switch K or skip lines. They are not counted as
                        // content.
                        case 69:
                            this.HandleEscape(reader);
                            commandCount--;
                            break;
                        // Conditional page break: it acts like case 1 only when something was
                        // drawn since the last break, so back-to-back breaks do not create empty
                        // pages.
                        case 70:
                            if (!this.pageIsEmpty)
                            {
                                this.BeginPage(reader);
                                if (this.H < this.I)
                                {
                                    this.I--;
                                    keepParsing = false;
                                }
                                else
                                {
                                    commandCount = 0;
                                }
                                this.pageIsEmpty = true;
                            }
                            break;
                        case 71:
                            this.SkipUnsupported(reader);
                            break;
                        // Unknown mnemonics, including -1, are ignored and their count increment
                        // is undone.
                        default:
                            commandCount--;
                            break;
                    }
                }
            }
            catch
            {
            }
            if (commandCount == 0)
            {
                this.I--;
            }
        }

        /// <summary>
        /// Builds a string from the characters before the first '\0', or from the whole array if it
        /// has none.
        /// </summary>
        private static string TerminatedString(char[] chars)
        {
            int i = 0;
            while (i < chars.Length)
            {
                if (chars[i] == '\0')
                {
                    break;
                }
                i++;
            }
            return new string(chars, 0, i);
        }

        /// <summary>
        /// Linear search over all 72 CommandNames entries, comparing the upper-cased first and
        /// second bytes. It returns the matching index or -1. ESC returns 69 at once, without
        /// looking at the second byte.
        /// </summary>
        private static int LookupCommand(byte[] mnemonic)
        {
            int i;
            byte first = (byte)char.ToUpper((char)mnemonic[0]);
            if (first == 27)
            {
                return 69;
            }
            byte second = (byte)char.ToUpper((char)mnemonic[1]);
            // The loop bound matches the 72 entries in CommandNames. Adding a name needs this
            // bound and the ParseCommands switch updated too.
            for (i = 0; i < 72; i++)
            {
                if (first == (byte)HPGLReader.CommandNames[i][0] && second == (byte)HPGLReader.CommandNames[i][1])
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds an opaque color from palette entry O, with m_flags set to -1. Every stroke and
        /// fill color passed to LPD comes from here.
        /// </summary>
        private ImGearVectorColorEx CurrentPenColor()
        {
            ImGearVectorColorEx result = default;
            result.m_color.m_r = this.N[this.O].Red;
            result.m_color.m_g = this.N[this.O].Green;
            result.m_color.m_b = this.N[this.O].Blue;
            result.m_color.m_a = byte.MaxValue;
            result.m_flags = -1;
            return result;
        }

        /// <summary>
        /// Maps the absolute value of the line type to a 16-bit dash mask and passes it with the
        /// pattern length BB to LPD.NN. The handle that comes back is returned.
        /// </summary>
        private int CreateLineStyle()
        {
            int pattern = 0;
            int lineType = this.Z;
            int result = 0;
            // Negative types reuse the pattern of the positive type. For example, -3 gives
            // LinePatternType3 (65532).
            if (lineType < 0)
            {
                lineType = -lineType;
            }

            switch (lineType)
            {
                case 0: pattern = HPGLReader.LinePatternType1; break;
                case 1: pattern = HPGLReader.LinePatternType1; break;
                case 2: pattern = HPGLReader.LinePatternType2; break;
                case 3: pattern = HPGLReader.LinePatternType3; break;
                case 4: pattern = HPGLReader.LinePatternType4; break;
                case 5: pattern = HPGLReader.LinePatternType5; break;
                case 6: pattern = HPGLReader.LinePatternType6; break;
                case 7: pattern = HPGLReader.LinePatternType7; break;
                case 8: pattern = HPGLReader.LinePatternType8; break;
                // 100 and any type without a mask give pattern 0, because pattern keeps its
                // initial value.
                default:
                    if (lineType == 100)
                    {
                        pattern = 0;
                    }
                    break;
            }
            // The same pattern length is used whatever the line type.
            LPD.NN(this.A, pattern, this.BB, ref result);
            return result;
        }

        /// <summary>
        /// Turns the fill type and its angle into an ImGearVectFillPattern value for LPD.PN and
        /// returns the handle from it. Fill types other than 3, 4 and 10 leave the pattern at 0.
        /// </summary>
        private int CreateFillStyle()
        {
            int pattern = 0;
            int result = 0;
            switch (this.FB)
            {
                case 1:
                    break;
                case 2:
                    break;
                // Type 3 sorts the angle GB into bands: under 22 or over 338 gives 6, under 67
                // gives 1, under 112 gives 7, and everything else up to 338 gives 4. For example,
                // 45 gives 1.
                case 3:
                    if (this.GB < 22f || this.GB > 338f)
                    {
                        pattern = 6;
                    }
                    else if (this.GB < 67f)
                    {
                        pattern = 1;
                    }
                    else if (this.GB < 112f)
                    {
                        pattern = 7;
                    }
                    else
                    {
                        pattern = 4;
                    }
                    break;
                // Type 4 gives 2 near 0 or 90 degrees (under 22, over 338, or between 67 and 112)
                // and 3 otherwise. For example, 90 gives 2 and 45 gives 3.
                case 4:
                    if (this.GB < 22f || this.GB > 338f || (this.GB > 67f && this.GB < 112f))
                    {
                        pattern = 2;
                    }
                    else
                    {
                        pattern = 3;
                    }
                    break;
                // The cast truncates before the shift. For example, HB 5.9 becomes 5 << 4 = 80.
                case 10:
                    pattern = (int)this.HB << 4;
                    break;
            }

            // The fill handle is requested whatever the type, so callers always get a value to
            // pass to LPD.BP.
            LPD.PN(this.A, (ImGearVectFillPattern)pattern, 0, ref result);
            return result;
        }

        /// <summary>
        /// Reads one numeric argument and reports how it ended. It returns Separated after a comma
        /// or space, Terminated after ';', CR, LF or a letter, and Missing when no characters were
        /// collected or conversion failed. On Missing, value is left as passed, so each caller's
        /// initial value acts as its default. For example, " 10.5,20;" gives 10.5 Separated, then
        /// 20 Terminated.
        /// </summary>
        private HPGLReader.NumberStatus ReadNumber(VDB reader, ref float value)
        {
            char c;
            HPGLReader.NumberStatus result = HPGLReader.NumberStatus.Missing;
            // Leading tabs, line breaks, spaces and commas are passed over; OB(-1, Current)
            // follows before the token is read.
            do
            {
                c = (char)reader.LB();
            }
            while (c == '\t' || c == '\n' || c == '\r' || c == ' ' || c == ',');

            reader.OB(-1L, RDB.Current);
            int i;
            // Collects up to MaxTokenLength characters, upper-cased, into tokenBuffer.
            for (i = 0; i < MaxTokenLength; i++)
            {
                c = (char)reader.LB();
                c = char.ToUpper(c);
                // A space in the first slot is not stored and does not end the token.
                if (c == ' ' && i == 0)
                {
                    i--;
                }
                else
                {
                    // The separator or terminator is consumed and decides Separated or Terminated
                    // below.
                    if (c == ';' || c == ',' || c == ' ' || c == '\n' || c == '\r')
                    {
                        break;
                    }
                    // A letter ends the number without being consumed, so the next mnemonic stays
                    // for the main loop. This also means "1E5" reads as 1 and leaves the 'E'.
                    if (c >= 'A' && c <= 'Z')
                    {
                        reader.OB(-1L, RDB.Current);
                        break;
                    }
                    this.tokenBuffer[i] = c;
                }
            }

            // An empty token (for example ';' straight after a mnemonic) returns Missing, with the
            // ';' already consumed.
            if (i != 0)
            {
                this.tokenBuffer[i] = '\0';
                try
                {
                    // InvariantCulture makes '.' the decimal point whatever the current culture. A
                    // failed conversion is swallowed and returns Missing.
                    value = (float)Convert.ToDouble(HPGLReader.TerminatedString(this.tokenBuffer), CultureInfo.InvariantCulture);
                    // c still holds the character that ended the token; letters and line ends
                    // count as terminated.
                    if (c == ',' || c == ' ')
                    {
                        result = HPGLReader.NumberStatus.Separated;
                    }
                    else
                    {
                        result = HPGLReader.NumberStatus.Terminated;
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Every move also resets the label position, so a label always starts at the last point
        /// plotted.
        /// </summary>
        private void MoveTo(float x, float y)
        {
            this.TB = x;
            this.UB = y;
            this.JB = x;
            this.KB = y;
        }

        /// <summary>
        /// Returns how far a point moves between two angles on an ellipse with the given radii. It
        /// does this by computing each point from its angle's slope and quadrant and subtracting.
        /// The z offset is always 0. For example, with radius 100, a sweep from 0 to π gives an
        /// offset of (-200, 0).
        /// </summary>
        private void ArcEndOffset(float radiusX, float radiusY, float startAngle, float endAngle, ref float offsetX, ref float offsetY, ref float offsetZ)
        {
            // Angles are brought into [0, 2π): first by adding full turns until non-negative, then
            // by taking the remainder.
            while (startAngle < 0f)
            {
                startAngle += 6.2831855f;
            }

            while (endAngle < 0f)
            {
                endAngle += 6.2831855f;
            }

            // A start angle of 7 radians becomes about 0.717 after the remainder.
            startAngle = startAngle % 6.2831855f;
            endAngle = endAngle % 6.2831855f;
            // The slope is taken as positive and then given the sign of its quadrant: negative in
            // quadrants 2 and 4, so that x times slope has the right sign for y.
            float slope = (float)Math.Tan((double)startAngle);
            if (slope < 0f)
            {
                slope = -slope;
            }

            float startX;
            float startY;
            float startZ;
            int quadrant;
            // Quadrants split at π/2, π and 3π/2. Quadrants 2 and 3 negate x below.
            if (startAngle >= 0f && (double)startAngle < 1.5707963267948966)
            {
                quadrant = 1;
            }
            else if ((double)startAngle >= 1.5707963267948966 && (double)startAngle < 3.141592653589793)
            {
                quadrant = 2;
                slope = -slope;
            }
            else if ((double)startAngle >= 3.141592653589793 && (double)startAngle < 4.71238898038469)
            {
                quadrant = 3;
            }
            else
            {
                quadrant = 4;
                slope = -slope;
            }

            // A squared slope over 1e16 is treated as vertical: x is 0 and y is +radiusY or
            // -radiusY depending on the quadrant.
            if (slope * slope > 1E+16f)
            {
                startX = 0f;
                startY = ((quadrant == 1 || quadrant == 2) ? radiusY : (-radiusY));
                startZ = 0f;
            }
            else
            {
                // x on the ellipse for slope s is rx·ry / sqrt(rx²s² + ry²). With equal radii r
                // this is r·|cos θ|; for example, radius 100 at θ = 0 gives x = 100 and y = 0.
                startX = radiusX * radiusY / (float)Math.Sqrt((double)(radiusX * radiusX * slope * slope + radiusY * radiusY));
                if (quadrant == 2 || quadrant == 3)
                {
                    startX = -startX;
                }

                startY = startX * slope;
                startZ = 0f;
            }

            // The end point is found the same way as the start point.
            slope = (float)Math.Tan((double)endAngle);
            if (slope < 0f)
            {
                slope = -slope;
            }

            float endX;
            float endY;
            float endZ;
            if (endAngle >= 0f && (double)endAngle < 1.5707963267948966)
            {
                quadrant = 1;
            }
            else if ((double)endAngle >= 1.5707963267948966 && (double)endAngle < 3.141592653589793)
            {
                quadrant = 2;
                slope = -slope;
            }
            else if ((double)endAngle >= 3.141592653589793 && (double)endAngle < 4.71238898038469)
            {
                quadrant = 3;
            }
            else
            {
                quadrant = 4;
                slope = -slope;
            }

            if (slope * slope > 1E+16f)
            {
                endX = 0f;
                endY = ((quadrant == 1 || quadrant == 2) ? radiusY : (-radiusY));
                endZ = 0f;
            }
            else
            {
                endX = radiusX * radiusY / (float)Math.Sqrt((double)(radiusX * radiusX * slope * slope + radiusY * radiusY));
                if (quadrant == 2 || quadrant == 3)
                {
                    endX = -endX;
                }

                endY = endX * slope;
                endZ = 0f;
            }

            // The difference of the two points is what callers add to the current point to reach
            // the arc end.
            offsetX = endX - startX;
            offsetY = endY - startY;
            offsetZ = endZ - startZ;
        }

        /// <summary>
        /// Handles the bytes after ESC. Another ESC ends the handler early, and 'E' ends the scan.
        /// '%' is followed either by languageSwitchTag (and then '@' skips the rest of that line)
        /// or by an optional '-', '0' or '1', and 'A' or 'B', which sets K false or true. Any other
        /// bytes are read through until ':' or one of those endings.
        /// </summary>
        private void HandleEscape(VDB reader)
        {
            int tagLength = this.languageSwitchTag.Length;
            bool done = false;
            char c;
            // Stops at ':', after a handled '%' sequence, at 'E', or by returning early on ESC.
            do
            {
                c = (char)reader.LB();
                c = char.ToUpper(c);
                // A second ESC is left for ParseCommands so that it starts its own escape.
                if (c == EscapeChar)
                {
                    reader.OB(-1L, RDB.Current);
                    return;
                }

                // The scan ends on 'E' in either case, because characters are upper-cased first.
                if (c == 'E')
                {
                    break;
                }

                // The position just after '%' is saved, so the mode-switch form can be checked if
                // the tag does not match.
                if (c == '%')
                {
                    int position = (int)reader.GB;
                    int i = 0;
                    while (i < tagLength)
                    {
                        c = (char)reader.LB();
                        c = char.ToUpper(c);
                        if (c != this.languageSwitchTag[i])
                        {
                            break;
                        }
                        i++;
                    }

                    // The full tag matched; only '@' after it is handled, and it skips to the end
                    // of the line.
                    if (i >= tagLength)
                    {
                        c = (char)reader.LB();
                        c = char.ToUpper(c);
                        if (c == '@')
                        {
                            do
                            {
                                c = (char)reader.LB();
                            }
                            while (c != '\n');
                            done = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // After a failed tag match, the characters just after '%' are checked
                        // again for an optional '-', then '0' or '1', then 'A' or 'B'.
                        reader.OB((long)position, RDB.Begin);
                        c = (char)reader.LB();
                        c = char.ToUpper(c);
                        if (c == '-')
                        {
                            c = (char)reader.LB();
                            c = char.ToUpper(c);
                        }

                        // 'A' turns letter commands off and 'B' turns them back on. Other letters
                        // leave K unchanged and the scan goes on.
                        if (c == '1' || c == '0')
                        {
                            c = (char)reader.LB();
                            c = char.ToUpper(c);
                            if (c == 'A')
                            {
                                this.K = false;
                                done = true;
                            }
                            else if (c == 'B')
                            {
                                this.K = true;
                                done = true;
                            }
                        }
                    }
                }
            }
            while (!done && c != ColonChar);
        }

        /// <summary>
        /// Reads comma- or space-separated integer pairs up to ';' and stores known keys in M. Key
        /// 3 becomes 2.54 / value, and key 7 maps a fixed set of codes to names. A non-integer
        /// token makes Convert.ToInt32 throw, and ParseCommands' catch ends parsing.
        /// </summary>
        private void ReadPictureInfo(VDB reader)
        {
            char c = '\0';
            this.tokenBuffer[0] = '\0';
            int length = 0;
            bool readingKey = true;
            int key = 0;
            string name = null;
            while (true)
            {
                // The ';' check is at the top, so the pair that ';' ends is still stored before
                // the loop exits.
                if (c == ';')
                {
                    break;
                }
                c = (char)reader.LB();
                this.tokenBuffer[length++] = c;
                // Characters other than ',', ' ' and ';' keep building the current token.
                if (c != ',' && c != ' ')
                {
                    if (c != ';')
                    {
                        continue;
                    }
                }

                // A separator right after another gives a one-character token, which is dropped,
                // so runs of separators are allowed.
                if (length == 1)
                {
                    length = 0;
                    continue;
                }
                this.tokenBuffer[length - 1] = '\0';
                length = 0;
                // Tokens alternate key, value, key, value. A key without a value before ';' is
                // dropped.
                if (readingKey)
                {
                    key = Convert.ToInt32(HPGLReader.TerminatedString(this.tokenBuffer));
                    readingKey = false;
                    continue;
                }
                int value = Convert.ToInt32(HPGLReader.TerminatedString(this.tokenBuffer));
                readingKey = true;
                switch (key)
                {
                    case 1:
                        this.M.A = value;
                        continue;
                    case 2:
                        continue;
                    case 3:
                        // For example, a value of 1016 gives 2.54 / 1016 = 0.0025. A value of 0
                        // does integer-to-double division, which gives infinity, not an exception.
                        this.M.C = (float)(2.54 / (double)value);
                        continue;
                    case 4:
                        this.M.B = value;
                        continue;
                    case 5:
                        this.M.D = value;
                        continue;
                    case 6:
                        this.M.E = value;
                        continue;
                    // Unlisted codes keep whatever name an earlier key 7 set, because name is
                    // shared across pairs.
                    case 7:
                        switch (value)
                        {
                            case 4099:
                                name = KSD.B(38042);
                                break;
                            case 4101:
                                name = KSD.B(38151);
                                break;
                            case 4102:
                                name = KSD.B(38090);
                                break;
                            case 4113:
                                name = KSD.B(38134);
                                break;
                            case 4116:
                                name = KSD.B(38027);
                                break;
                            case 4140:
                                name = KSD.B(38008);
                                break;
                            case 4148:
                                name = KSD.B(38168);
                                break;
                            case 4168:
                                name = KSD.B(37981);
                                break;
                            case 4197:
                                name = KSD.B(38057);
                                break;
                            case 4297:
                                name = KSD.B(38117);
                                break;
                            case 4362:
                                name = KSD.B(37964);
                                break;
                            case 16602:
                                name = KSD.B(27226);
                                break;
                            case 16686:
                                name = KSD.B(38183);
                                break;
                            case 31402:
                                name = KSD.B(38196);
                                break;
                        }
                        if (name != null)
                        {
                            this.M.H = name.ToCharArray(0, name.Length);
                        }

                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Reads coordinate pairs and, while drawing is on, adds each one to a polyline that starts
        /// at the current point. The pen ends at the last pair and NB is set even when no pairs
        /// were given. For example, from (5,5) in relative mode, pairs 10,20 and 30,40 add (15,25)
        /// and then (45,65), because each pair moves the point before the next one.
        /// </summary>
        private void PenDown(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            int count = 0;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            HPGLReader.NumberStatus status;
            // The loop runs while the y value was followed by a separator. An x with no y ends it
            // without moving.
            do
            {
                status = this.ReadNumber(reader, ref x);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref y);
                    // Relative mode (DB false) offsets each pair from the point as it stands after
                    // the previous pair.
                    if (!this.DB)
                    {
                        x += this.TB;
                        y += this.UB;
                    }

                    // On skipped pages only MoveTo runs, so positions stay correct for the page
                    // that is wanted.
                    if (!this.IB)
                    {
                        LPD.GF(this.B, ref parent);
                        if (polyline == IntPtr.Zero)
                        {
                            // In polygon mode the points go into the open polygon's list.
                            // Otherwise a POLYLINE handle is requested and given CreateLineStyle,
                            // SB[O] and the pen color.
                            if (this.OB != IntPtr.Zero && this.PB != 0)
                            {
                                polyline = this.OB;
                                LPD.QF(polyline, ref points);
                            }
                            else
                            {
                                LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                                LPD.CF(parent, polyline);
                                LPD.AP(polyline, this.CreateLineStyle());
                                LPD.CP(polyline, this.SB[this.O]);
                                color = this.CurrentPenColor();
                                LPD.YO(polyline, ref color);
                                LPD.PF(polyline, ref points);
                            }

                            // The current point starts the line. When appending to a polygon, it is
                            // only added after a pen-up; with the pen already down the polygon holds it.
                            if (!this.NB || this.PB == 0)
                            {
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = this.TB;
                                vertex.m_point.m_y = this.UB;
                                LPD.BQ(points, count, ref vertex);
                            }
                        }
                        // Each pair appends one vertex at the end of the list, at the index that
                        // LPD.CQ returns.
                        LPD.CQ(points, ref count);
                        vertex.m_point.m_x = x;
                        vertex.m_point.m_y = y;
                        LPD.BQ(points, count, ref vertex);
                    }
                    this.MoveTo(x, y);
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
            // The pen stays down for later plotting commands.
            this.NB = true;
        }

        /// <summary>
        /// Lifts the pen and moves through any coordinate pairs without drawing; only the last pair
        /// decides the new position. In polygon mode, the last vertex index and -1 go to LPD.EQ, as
        /// PolylineEncoded does when the pen lifts in the middle of its data.
        /// </summary>
        private void PenUp(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            IntPtr points = IntPtr.Zero;
            this.NB = false;
            int count = 0;
            // Skipped when the polygon has no points.
            if (this.OB != IntPtr.Zero && this.PB != 0)
            {
                LPD.QF(this.OB, ref points);
                LPD.LC(points, ref count);
                if (count > 0)
                {
                    LPD.EQ(points, count - 1, -1);
                }
            }

            HPGLReader.NumberStatus status;
            // Relative mode adds each pair to the point left by the previous pair, as in PenDown.
            do
            {
                status = this.ReadNumber(reader, ref x);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref y);
                    if (!this.DB)
                    {
                        x += this.TB;
                        y += this.UB;
                    }

                    this.MoveTo(x, y);
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
        }

        /// <summary>
        /// Selects the pen by truncating the argument: 3.7 picks pen 3. A missing argument leaves 0
        /// and picks pen 0.
        /// </summary>
        private void SelectPen(VDB reader)
        {
            float pen = 0f;
            this.ReadNumber(reader, ref pen);
            int index = (int)pen;
            // Out-of-range pens keep the current pen, but the thickness reset below still happens.
            if (index >= 0 && index < this.N.Length)
            {
                this.O = index;
            }
            // Every pen selection resets the pen thickness to the default.
            this.EB = DefaultPenWidth;
        }

        /// <summary>
        /// Reads the label text up to the terminator J, CR or LF, and places it as a TEXT entity at
        /// the label position. It then moves the label position along direction L.F by the text's
        /// advance. When drawing is off, the advance is estimated as character width times length.
        /// For example, width 116.67 and 6 characters at direction 0 move JB by 700.
        /// </summary>
        private void DrawLabel(VDB reader)
        {
            byte terminator = this.J;
            float advance = 0f;
            int length = 0;
            // The first pass only counts bytes; the terminator ends it and is not counted.
            while (true)
            {
                byte b = reader.LB();
                if (b == terminator || b == 10 || b == 13)
                {
                    break;
                }

                length++;
            }
            // Steps back over the counted bytes and the terminator so that MB can read the text
            // bytes.
            reader.OB((long)(-(length + 1)), RDB.Current);
            byte[] bytes = new byte[length + 1];
            reader.MB(bytes, 0, length);
            bytes[length] = 0;
            char[] chars = new char[length];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)bytes[i];
            }

            string text = new string(chars);
            // Each byte becomes one char directly, so the text keeps the raw byte values.
            if (!this.IB)
            {
                IntPtr label = IntPtr.Zero;
                IntPtr parent = IntPtr.Zero;
                IntPtr textStyle = IntPtr.Zero;
                ImGearVectorPoint3D position = default(ImGearVectorPoint3D);
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.TEXT, "", ref label);
                LPD.CF(parent, label);
                position.m_x = this.JB;
                position.m_y = this.KB;
                position.m_z = 0f;
                LPD.WE(label, position.m_x, position.m_y, position.m_z, 0);
                LPD.DH(label, 0, ref textStyle);
                // The text height and width are divided by 1.24 before they are passed to the
                // style.
                LPD.QG(textStyle, (float)(this.L.B / 1.24));
                LPD.OG(textStyle, (float)(this.L.C / 1.24));
                LPD.KG(textStyle, bytes);
                LPD.UG(textStyle, -this.L.F + this.L.G);
                LPD.YG(textStyle, this.CurrentPenColor());
                LPD.SG(textStyle, this.L.F);
                LPD.MH(label, this.L.F);
                LPD.AH(textStyle, bytes, ref advance);
            }
            else
            {
                // Without a drawing there is no measured advance, so the plain width times length
                // estimate is used.
                advance = this.L.C * (float)text.Length;
            }
            // The line start is saved before the move, so that a following newline from
            // CharacterPlot returns here.
            this.LB = this.JB;
            this.MB = this.KB;
            // The advance follows the label direction. At F = π/2 the whole advance goes into KB.
            this.JB += advance * (float)Math.Cos((double)this.L.F);
            this.KB += advance * (float)Math.Sin((double)this.L.F);
        }

        /// <summary>
        /// Sets absolute mode and moves to each coordinate pair in turn. While the pen is down and
        /// drawing is on, it adds the points to one polyline per call, starting from the current
        /// point. For example, from (0,0) with pairs 100,0 and 100,100, the vertices are (0,0),
        /// (100,0), (100,100).
        /// </summary>
        private void PlotAbsolute(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            int count = 0;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            // The mode stays absolute for later PenDown and PenUp calls.
            this.DB = true;
            HPGLReader.NumberStatus status;
            do
            {
                status = this.ReadNumber(reader, ref x);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref y);
                    // A pair is used only when its y value was present.
                    if (status != HPGLReader.NumberStatus.Missing)
                    {
                        // Pen-up calls only move the point. Skipped pages also just move it.
                        if (this.NB && !this.IB)
                        {
                            LPD.GF(this.B, ref parent);
                            if (polyline == IntPtr.Zero)
                            {
                                if (this.OB != IntPtr.Zero && this.PB != 0)
                                {
                                    polyline = this.OB;
                                    LPD.QF(polyline, ref points);
                                }
                                else
                                {
                                    LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                                    LPD.CF(parent, polyline);
                                    LPD.AP(polyline, this.CreateLineStyle());
                                    LPD.CP(polyline, this.SB[this.O]);
                                    color = this.CurrentPenColor();
                                    LPD.YO(polyline, ref color);
                                    LPD.PF(polyline, ref points);
                                }
                                // The current point always starts the polyline, in polygon mode
                                // too, unlike PenDown.
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = this.TB;
                                vertex.m_point.m_y = this.UB;
                                LPD.BQ(points, count, ref vertex);
                            }
                            LPD.CQ(points, ref count);
                            vertex.m_point.m_x = x;
                            vertex.m_point.m_y = y;
                            LPD.BQ(points, count, ref vertex);
                        }
                        this.MoveTo(x, y);
                    }
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
        }

        /// <summary>
        /// Like PlotAbsolute, but each pair is an offset from the point as it stands after the
        /// previous pair, and relative mode is set for PenDown and PenUp. For example, from
        /// (100,100), offsets 50,0 and 0,50 reach (150,100) and then (150,150).
        /// </summary>
        private void PlotRelative(VDB reader)
        {
            float dx = 0f;
            float dy = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            int count = 0;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            this.DB = false;
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            HPGLReader.NumberStatus status;
            do
            {
                status = this.ReadNumber(reader, ref dx);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref dy);
                    if (status != HPGLReader.NumberStatus.Missing)
                    {
                        if (this.NB && !this.IB)
                        {
                            LPD.GF(this.B, ref parent);
                            if (polyline == IntPtr.Zero)
                            {
                                if (this.OB != IntPtr.Zero && this.PB != 0)
                                {
                                    polyline = this.OB;
                                    LPD.QF(polyline, ref points);
                                }
                                else
                                {
                                    LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                                    LPD.CF(parent, polyline);
                                    LPD.AP(polyline, this.CreateLineStyle());
                                    LPD.CP(polyline, this.SB[this.O]);
                                    color = this.CurrentPenColor();
                                    LPD.YO(polyline, ref color);
                                    LPD.PF(polyline, ref points);
                                }
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = this.TB;
                                vertex.m_point.m_y = this.UB;
                                LPD.BQ(points, count, ref vertex);
                            }
                            LPD.CQ(points, ref count);
                            // The vertex and the move both use the point before the move plus the
                            // offset.
                            vertex.m_point.m_x = this.TB + dx;
                            vertex.m_point.m_y = this.UB + dy;
                            LPD.BQ(points, count, ref vertex);
                        }
                        this.MoveTo(this.TB + dx, this.UB + dy);
                    }
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
        }

        /// <summary>
        /// Draws an arc around an absolute center, starting at the current point and sweeping the
        /// given number of degrees. The radius is the distance from the center to the current
        /// point. The pen always moves to the arc's end. For example, current point (100,0), center
        /// (0,0) and sweep 180 give radius 100, angles 0 to π, and a new point of (-100,0).
        /// </summary>
        private void ArcAbsolute(VDB reader)
        {
            float centerX = 0f;
            float centerY = 0f;
            float sweep = 0f;
            IntPtr arc = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            int count = 0;
            this.ReadNumber(reader, ref centerX);
            this.ReadNumber(reader, ref centerY);
            HPGLReader.NumberStatus sweepStatus = this.ReadNumber(reader, ref sweep);
            // The vector from the center to the current point gives both the radius and the start
            // angle.
            float dx = this.TB - centerX;
            float dy = this.UB - centerY;
            float radius = (float)Math.Sqrt((double)(dx * dx + dy * dy));
            // A zero radius or a zero sweep draws nothing and leaves the pen where it is.
            if (this.IsZero(radius) || this.IsZero(sweep))
            {
                return;
            }

            float startAngle = (float)Math.Atan2((double)dy, (double)dx);
            // The sweep in degrees is converted to radians. A negative sweep gives an end angle
            // below the start.
            float endAngle = startAngle + (float)(sweep / 180f * 3.141592653589793);
            if (this.NB)
            {
                if (!this.IB)
                {
                    LPD.GF(this.B, ref parent);
                    // In polygon mode only the arc's end point is added to the open polygon. A
                    // fourth value is read here, and only here.
                    if (this.OB != IntPtr.Zero && this.PB != 0)
                    {
                        float tolerance = 0f;
                        IntPtr points = IntPtr.Zero;
                        ImGearVectorVertex vertex = default(ImGearVectorVertex);
                        vertex.m_point.m_z = 0f;
                        vertex.m_flags = 0u;
                        arc = this.OB;
                        LPD.QF(arc, ref points);
                        // The fourth value is in degrees and becomes radians. 5 is the value used
                        // when it is absent.
                        if (sweepStatus == HPGLReader.NumberStatus.Separated)
                        {
                            this.ReadNumber(reader, ref tolerance);
                            tolerance = (float)((double)tolerance * 3.141592653589793 / 180.0);
                        }
                        else
                        {
                            tolerance = 5f;
                        }
                        LPD.CQ(points, ref count);
                        // The end vertex is the current point plus the offset ArcEndOffset
                        // returns, which stays on the same circle.
                        this.ArcEndOffset(radius, radius, startAngle, endAngle, ref vertex.m_point.m_x, ref vertex.m_point.m_y, ref vertex.m_point.m_z);
                        vertex.m_point.m_x += this.TB;
                        vertex.m_point.m_y += this.UB;
                        LPD.BQ(points, count, ref vertex);
                    }
                    else
                    {
                        // Outside polygon mode an ARC handle is requested, with the center, the
                        // radius passed twice, the start and end angles in radians, and the
                        // current line style, width and color.
                        LPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
                        LPD.CF(parent, arc);
                        center.m_x = centerX;
                        center.m_y = centerY;
                        center.m_z = 0f;
                        LPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
                        LPD.YF(arc, radius);
                        LPD.AG(arc, radius);
                        // A negative sweep makes a call to LPD.GG with -1 on the arc.
                        if (sweep < 0f)
                        {
                            LPD.GG(arc, -1);
                        }
                        LPD.CG(arc, startAngle);
                        LPD.EG(arc, endAngle);
                        LPD.AP(arc, this.CreateLineStyle());
                        LPD.CP(arc, this.SB[this.O]);
                        color = this.CurrentPenColor();
                        LPD.YO(arc, ref color);
                    }
                }
            }

            float offsetX = 0f;
            float offsetY = 0f;
            float offsetZ = 0f;
            // The move happens even when the pen is up or drawing is off, so the position stays
            // correct.
            this.ArcEndOffset(radius, radius, startAngle, endAngle, ref offsetX, ref offsetY, ref offsetZ);
            this.MoveTo(this.TB + offsetX, this.UB + offsetY);
        }

        /// <summary>
        /// Draws an arc whose center lies at an offset from the current point. The start angle
        /// points from that center back to the current point. For example, offset (-100,0) gives
        /// radius 100 and start angle atan2(0,-100) + π = 2π; a sweep of 90 then ends at 2π + π/2,
        /// and ArcEndOffset takes that end angle modulo 2π to get the offset.
        /// </summary>
        private void ArcRelative(VDB reader)
        {
            float sweep = 0f;
            float centerOffsetX = 0f;
            float centerOffsetY = 0f;
            IntPtr arc = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            this.ReadNumber(reader, ref centerOffsetX);
            this.ReadNumber(reader, ref centerOffsetY);
            HPGLReader.NumberStatus sweepStatus = this.ReadNumber(reader, ref sweep);
            // The radius is the length of the center offset.
            float radius = (float)Math.Sqrt((double)(centerOffsetX * centerOffsetX + centerOffsetY * centerOffsetY));
            if (this.IsZero(radius) || this.IsZero(sweep))
            {
                return;
            }

            // Adding π reverses the offset direction, because the current point lies opposite the
            // offset as seen from the center.
            float startAngle = (float)(Math.Atan2((double)centerOffsetY, (double)centerOffsetX) + 3.141592653589793);
            float endAngle = startAngle + (float)(sweep / 180f * 3.141592653589793);
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                // In polygon mode the fourth value is read, and converted as in ArcAbsolute,
                // before the move.
                if (this.OB != IntPtr.Zero && this.PB != 0)
                {
                    float tolerance = 0f;
                    arc = this.OB;
                    if (sweepStatus == HPGLReader.NumberStatus.Separated)
                    {
                        this.ReadNumber(reader, ref tolerance);
                        tolerance = (float)((double)tolerance * 3.141592653589793 / 180.0);
                    }
                    else
                    {
                        tolerance = 5f;
                    }
                }
                else
                {
                    LPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
                    LPD.CF(parent, arc);
                    // The absolute center is the current point plus the offset.
                    center.m_x = this.TB + centerOffsetX;
                    center.m_y = this.UB + centerOffsetY;
                    center.m_z = 0f;
                    LPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
                    LPD.YF(arc, radius);
                    LPD.AG(arc, radius);
                    if (sweep < 0f)
                    {
                        LPD.GG(arc, -1);
                    }
                    LPD.CG(arc, startAngle);
                    LPD.EG(arc, endAngle);
                    LPD.AP(arc, this.CreateLineStyle());
                    LPD.CP(arc, this.SB[this.O]);
                    color = this.CurrentPenColor();
                    LPD.YO(arc, ref color);
                }
            }

            float offsetX = 0f;
            float offsetY = 0f;
            float offsetZ = 0f;
            // As in ArcAbsolute, the pen moves to the arc end whether or not anything was drawn.
            this.ArcEndOffset(radius, radius, startAngle, endAngle, ref offsetX, ref offsetY, ref offsetZ);
            this.MoveTo(this.TB + offsetX, this.UB + offsetY);
        }

        /// <summary>
        /// Requests a POLYLINE under the current block with the current line style, width and pen
        /// color. When filled, it also passes fill value 0 to LPD.BP and the pen color to LPD.ZO.
        /// Only PolylineEncoded uses it.
        /// </summary>
        private nint CreatePolyline(bool filled)
        {
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = this.CurrentPenColor();
            LPD.GF(this.B, ref parent);
            LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
            LPD.CF(parent, polyline);
            // Filled polylines use the same color for fill and for stroke.
            if (filled)
            {
                LPD.BP(polyline, 0);
                LPD.ZO(polyline, ref color);
            }
            LPD.AP(polyline, this.CreateLineStyle());
            LPD.CP(polyline, this.SB[this.O]);
            LPD.YO(polyline, ref color);
            return polyline;
        }

        /// <summary>
        /// Decodes compact polyline data up to ';'. Bytes 55, 57, 58, 60, 61 and 62 (compared with
        /// the high bit masked off) switch 7-bit mode, rectangle mode, pen select, pen up, absolute
        /// next pair and fraction bits. Every other byte between 63 and the decoder's maximum
        /// starts an x value, and the y value follows. Any exception from the reader ends decoding
        /// quietly and restores the pen flag.
        /// </summary>
        private void PolylineEncoded(VDB reader)
        {
            bool absolute = false;
            int fractionBits = 0;
            // NB is used inside as the per-point pen state, and the caller's value is restored at
            // the end.
            bool savedPenDown = this.NB;
            IntPtr polyline = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            int lastIndex = -1;
            int pointCount = 0;
            // The drawing flag is captured once, and each point is checked against it.
            bool skipDrawing = this.IB;
            bool connectToCurrent = true;
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            int count = 0;
            HPGLReader.EncodedNumberReader decoder = new HPGLReader.EncodedNumberReader();
            // In polygon mode points continue the open polygon rather than a new polyline.
            if (this.PB != 0 && this.OB != IntPtr.Zero)
            {
                polyline = this.OB;
                LPD.QF(polyline, ref points);
            }

            // Points are drawn unless a pen-up code comes before them.
            this.NB = true;
            bool rectangleMode = false;
            bool rectangleStart = false;
            try
            {
                // Runs until a ';' byte. Each coordinate pair sets the pen down again and clears
                // absolute mode.
                while (true)
                {
                    byte b = reader.LB();
                    if (b == 59)
                    {
                        break;
                    }
                    // Control codes are matched with the high bit masked off, so a code byte with
                    // bit 7 set works the same way.
                    switch (b & 127)
                    {
                        // Switches to 7-bit digits for every following number in this command.
                        case 55:
                            decoder.SetBits(7);
                            continue;
                        // Rectangle mode: the next pair is a start corner and the pair after it
                        // the opposite corner.
                        case 57:
                            rectangleMode = true;
                            rectangleStart = true;
                            continue;
                        // Pen numbers use the same digit encoding as coordinates. They are honored
                        // only outside polygon mode, negative numbers give pen 0, and 256 or more
                        // are ignored.
                        case 58:
                            b = reader.LB();
                            {
                                int pen = decoder.Read(reader, b);

                                if (this.PB == 0 && pen < this.N.Length)
                                {
                                    this.O = ((pen < 0) ? 0 : pen);
                                }
                                continue;
                            }
                        // The next point starts a new stroke. It also ends rectangle mode and
                        // stops the first point joining to the current point.
                        case 60:
                            this.NB = false;
                            connectToCurrent = false;
                            rectangleMode = false;
                            continue;
                        // Only the very next pair is absolute, because the flag is cleared after
                        // every pair.
                        case 61:
                            absolute = true;
                            continue;
                        // The next byte is taken raw as the fraction-bit count for all later
                        // coordinates in this command.
                        case 62:
                            b = reader.LB();
                            fractionBits = (int)b;
                            continue;
                    }

                    // A byte outside 63 to the decoder's maximum cannot start a number and is
                    // treated as a pen-up.
                    if (b > decoder.MaxValue() || b < 63)
                    {
                        this.NB = false;
                        connectToCurrent = false;
                        continue;
                    }

                    int rawX = decoder.Read(reader, b);
                    float x;
                    if (fractionBits == 0)
                    {
                        x = rawX;
                    }
                    else
                    {
                        // Fractions divide by 2^(bits × 3.33). For example, 3 fraction bits divide
                        // by 2^9.99, about 1017.
                        x = (float)((float)rawX / Math.Pow(2.0, (double)(float)(fractionBits * 3.33)));
                    }
                    b = reader.LB();
                    // A bad first byte for y drops the x just decoded and lifts the pen.
                    if (b > decoder.MaxValue() || b < 63)
                    {
                        this.NB = false;
                        continue;
                    }

                    int rawY = decoder.Read(reader, b);
                    float y;
                    if (fractionBits == 0)
                    {
                        y = rawY;
                    }
                    else
                    {
                        y = (float)((float)rawY / Math.Pow(2.0, (double)(float)(fractionBits * 3.33)));
                    }
                    // Pairs are offsets from the current point unless the absolute code came just
                    // before them.
                    if (!absolute)
                    {
                        x += this.TB;
                        y += this.UB;
                    }
                    if (!skipDrawing)
                    {
                        // Rectangle mode alternates between start and end pairs.
                        if (rectangleMode)
                        {
                            // The start pair opens a new filled polyline with its corner as the
                            // first vertex. The MoveTo below then makes it the current point.
                            if (rectangleStart)
                            {
                                polyline = this.CreatePolyline(true);
                                LPD.PF(polyline, ref points);
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = x;
                                vertex.m_point.m_y = y;
                                LPD.BQ(points, count, ref vertex);
                                rectangleStart = false;
                            }
                            else
                            {
                                // The end pair adds the other three corners from the start corner
                                // (TB, UB). For example, start (0,0) and relative (100,50) give
                                // (0,0), (0,50), (100,50), (100,0).
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = this.TB;
                                vertex.m_point.m_y = y;
                                LPD.BQ(points, count, ref vertex);
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = x;
                                vertex.m_point.m_y = y;
                                LPD.BQ(points, count, ref vertex);
                                LPD.CQ(points, ref count);
                                vertex.m_point.m_x = x;
                                vertex.m_point.m_y = this.UB;
                                LPD.BQ(points, count, ref vertex);
                                // The pen goes back to the start corner, and the next pair opens a
                                // new rectangle.
                                rectangleStart = true;
                                x = this.TB;
                                y = this.UB;
                                connectToCurrent = true;
                                polyline = IntPtr.Zero;
                                lastIndex = -1;
                            }
                        }
                        else
                        {
                            // One polyline is shared by all points of the command until a
                            // rectangle resets it.
                            if (polyline == IntPtr.Zero)
                            {
                                polyline = this.CreatePolyline(false);
                                LPD.PF(polyline, ref points);
                            }
                            LPD.LC(points, ref pointCount);
                            // The current point is added once, as the first vertex, unless a
                            // pen-up code came before any point.
                            if (pointCount == 0 && connectToCurrent)
                            {
                                LPD.CQ(points, ref lastIndex);
                                vertex.m_point.m_x = this.TB;
                                vertex.m_point.m_y = this.UB;
                                LPD.BQ(points, lastIndex, ref vertex);
                            }
                            // After a pen-up, the previous vertex index and -1 are passed to
                            // LPD.EQ before the new point is added.
                            if (!this.NB && lastIndex >= 0)
                            {
                                LPD.EQ(points, lastIndex, -1);
                            }
                            LPD.CQ(points, ref lastIndex);
                            vertex.m_point.m_x = x;
                            vertex.m_point.m_y = y;
                            LPD.BQ(points, lastIndex, ref vertex);
                        }
                        this.MoveTo(x, y);
                    }
                    // Each decoded point puts the pen down again, so a pen-up code affects only
                    // the point that follows it.
                    this.NB = true;
                    absolute = false;
                }
            }
            catch
            {
            }
            // Decoding never changes the caller's pen state for later commands.
            this.NB = savedPenDown;
        }

        /// <summary>
        /// Starts the next page: origin position, pen up, page counter plus one. Drawing is turned
        /// on only for the requested page, or for every page when 65535 was requested.
        /// </summary>
        private void BeginPage(VDB reader)
        {
            this.TB = 0f;
            this.UB = 0f;
            this.I++;
            this.NB = false;
            // For example, with H = 2 the first page leaves IB true and the second clears it.
            if (this.H == 65535 || this.H == this.I)
            {
                this.IB = false;
            }
            else
            {
                this.IB = true;
            }

            this.MoveTo(0f, 0f);
        }

        /// <summary>
        /// Resets only what ApplyDefaultSettings covers. Windows, palette and position are kept.
        /// </summary>
        private void ResetDefaults(VDB reader)
        {
            this.ApplyDefaultSettings();
        }

        /// <summary>
        /// Skips a command's arguments up to the next letter or ESC and leaves that byte unread for
        /// the main loop. Quoted parts are skipped whole, so letters inside quotes do not end the
        /// arguments.
        /// </summary>
        private void SkipParameters(VDB reader)
        {
            while (true)
            {
                byte b = reader.LB();
                b = (byte)char.ToUpper((char)b);
                if ((b >= 65 && b <= 90) || b == 27)
                {
                    break;
                }
                // A quote is read through up to its closing quote.
                if (b == 34)
                {
                    byte quoted;
                    do
                    {
                        quoted = reader.LB();
                    }
                    while (quoted != 34);
                }
            }
            // The letter or ESC that ended the scan was consumed, and OB(-1, Current) comes right
            // after it.
            reader.OB(-1L, RDB.Current);
        }

        /// <summary>
        /// Draws the arc that passes through the current point, a middle point and an end point.
        /// The center is where the perpendicular bisectors of the two chords meet. For example,
        /// (100,0), (0,100) and (-100,0) give center (0,0) and radius 100. The pen then moves by
        /// the arc's end offset, here to (-100,0).
        /// </summary>
        private void ArcThreePoint(VDB reader)
        {
            float startX = this.TB;
            float startY = this.UB;
            float midX = 0f;
            float midY = 0f;
            float endX = 0f;
            float endY = 0f;
            IntPtr arc = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            this.ReadNumber(reader, ref midX);
            this.ReadNumber(reader, ref midY);
            this.ReadNumber(reader, ref endX);
            this.ReadNumber(reader, ref endY);
            float dx1 = midX - startX;
            float dx2 = endX - midX;
            float dy1 = midY - startY;
            float dy2 = endY - midY;
            float mid1X = (startX + midX) / 2f;
            float mid1Y = (startY + midY) / 2f;
            float mid2X = (midX + endX) / 2f;
            float mid2Y = (midY + endY) / 2f;
            // Both chords vertical or both horizontal means no single circle, so nothing is drawn
            // and the pen stays put.
            if ((dx1 * dx1 < 1e-32 && dx2 * dx2 < 1e-32) || (dy1 * dy1 < 1e-32 && dy2 * dy2 < 1e-32))
            {
                return;
            }
            float centerX;
            float centerY;
            // A vertical first chord has a horizontal bisector, y = mid1Y, because mid1X - startX
            // is half of a near-zero dx1. The second bisector then gives x.
            if (dx1 * dx1 < 1e-32)
            {
                float slope2 = dy2 / dx2;
                centerY = mid1Y + mid1X - startX;
                centerX = slope2 * (mid2Y + mid2X - centerY) + midY - slope2 * midX + mid2X - mid2Y;
            }
            else if (dx2 * dx2 < 1e-32)
            {
                // A vertical second chord is the mirror case: y comes from the second midpoint and
                // x from the first bisector.
                float slope1 = dy1 / dx1;
                centerY = mid2Y + mid2X - midX;
                centerX = slope1 * (mid1Y + mid1X - centerY) + startY - slope1 * startX + mid1X - mid1Y;
            }
            else
            {
                // Each bisector is written as x = -slope·y + intercept. Setting the two equal
                // gives y = (intercept2 - intercept1) / (slope2 - slope1). In the example, both
                // intercepts are 0, so the center is at y = 0 and x = 0.
                float slope1 = dy1 / dx1;
                float slope2 = dy2 / dx2;
                float intercept = slope1 * (mid1Y + mid1X) + startY - slope1 * startX + mid1X - mid1Y;
                centerY = (slope2 * (mid2Y + mid2X) + midY - slope2 * midX + mid2X - mid2Y - intercept) / (slope2 - slope1);
                centerX = -slope1 * centerY + intercept;
            }
            // The radius is the distance from the center to the start point.
            float radius = (float)Math.Sqrt((double)((startX - centerX) * (startX - centerX) + (startY - centerY) * (startY - centerY)));
            if (this.IsZero(radius))
            {
                return;
            }
            float startAngle = (float)Math.Atan2((double)(startY - centerY), (double)(startX - centerX));
            float endAngle = (float)Math.Atan2((double)(endY - centerY), (double)(endX - centerX));
            // Equal start and end angles draw nothing. The pen does not move.
            if (this.AreEqual(startAngle, endAngle))
            {
                return;
            }
            // Only a pen-down stroke on a drawing page gets an ARC entity. The move below happens
            // either way.
            if (this.NB && !this.IB)
            {
                IntPtr parent = IntPtr.Zero;
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
                LPD.CF(parent, arc);
                center.m_x = centerX;
                center.m_y = centerY;
                center.m_z = 0f;
                LPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
                LPD.YF(arc, radius);
                LPD.AG(arc, radius);
                LPD.CG(arc, startAngle);
                LPD.EG(arc, endAngle);
                LPD.AP(arc, this.CreateLineStyle());
                LPD.CP(arc, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(arc, ref color);
                // The sign of this cross-product-style term gives the turn direction of the three
                // points. When it is negative, LPD.GG gets -1, as in ArcAbsolute for a negative
                // sweep. In the example the term is 10000, so no call is made.
                if (endX * endY - centerX * (endY - midY) - centerY * (midX - endX) - endX * midY < 0f)
                {
                    LPD.GG(arc, -1);
                }
            }
            float offsetX = 0f;
            float offsetY = 0f;
            float offsetZ = 0f;
            // The end offset is measured from the start and end angles, so the pen lands on the
            // end point.
            this.ArcEndOffset(radius, radius, startAngle, endAngle, ref offsetX, ref offsetY, ref offsetZ);
            this.MoveTo(this.TB + offsetX, this.UB + offsetY);
        }

        /// <summary>
        /// Draws a circle of the given radius centered on the current point. It does not check NB
        /// and never moves the pen. In polygon mode it reads the optional fourth value and adds
        /// nothing.
        /// </summary>
        private void Circle(VDB reader)
        {
            float radius = 0f;
            IntPtr circle = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref radius);
            // A negative radius draws the same circle as its absolute value.
            if (radius < 0f)
            {
                radius = -radius;
            }
            // On skipped pages nothing is read past the radius.
            if (!this.IB)
            {
                IntPtr parent = IntPtr.Zero;
                LPD.GF(this.B, ref parent);
                // In polygon mode the method returns here in both branches.
                if (this.OB != IntPtr.Zero && this.PB != 0)
                {
                    float tolerance = 0f;
                    circle = this.OB;
                    if (status == HPGLReader.NumberStatus.Separated)
                    {
                        this.ReadNumber(reader, ref tolerance);
                        tolerance = (float)((double)tolerance * 3.141592653589793 / 180.0);
                        return;
                    }
                    tolerance = 5f;
                    return;
                }
                else
                {
                    // The ELLIPSE is given the same value for both radii, with the center at the
                    // current point.
                    LPD.HN(this.A, ImGearVectEntities.ELLIPSE, "", ref circle);
                    LPD.CF(parent, circle);
                    center.m_x = this.TB;
                    center.m_y = this.UB;
                    center.m_z = 0f;
                    LPD.WE(circle, center.m_x, center.m_y, center.m_z, 0);
                    LPD.UF(circle, radius);
                    LPD.WF(circle, radius);
                    LPD.AP(circle, this.CreateLineStyle());
                    LPD.CP(circle, this.SB[this.O]);
                    color = this.CurrentPenColor();
                    LPD.YO(circle, ref color);
                }
            }
        }

        /// <summary>
        /// Sets the line type and, optionally, the pattern length as a fraction of the scaling
        /// window's diagonal. No argument means solid (100); 99 restores the type and length saved
        /// by the previous change.
        /// </summary>
        private void SetLineType(VDB reader)
        {
            float value = 0f;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref value);
            // A missing type sets solid and leaves the saved values alone.
            if (status == HPGLReader.NumberStatus.Missing)
            {
                this.Z = 100;
                return;
            }

            int lineType = (int)value;
            // 99 swaps nothing: it copies the saved type and length back and keeps them saved.
            if (lineType == 99)
            {
                this.Z = this.AB;
                this.BB = this.CB;
                return;
            }
            // Any other type saves the current pair first, so a later 99 can return to it.
            this.AB = this.Z;
            this.CB = this.BB;
            this.Z = lineType;
            // With a second value the length is value × window diagonal. For example, 0.02 on the
            // default window gives 0.02 × 13011.2 ≈ 260.2. If the second value is missing, 0.04 is
            // used, which gives about 520.4.
            if (status == HPGLReader.NumberStatus.Separated)
            {
                float width = this.V - this.T;
                float height = this.W - this.U;
                float diagonal = (float)Math.Sqrt((double)(width * width + height * height));
                float patternLength = 0.04f;
                this.ReadNumber(reader, ref patternLength);
                this.BB = patternLength * diagonal;
            }
        }

        /// <summary>
        /// Reads a line-type definition and discards it: a first value, up to 20 more, and any
        /// beyond that. Only where the reader stops matters.
        /// </summary>
        private void SkipLineTypeDefinition(VDB reader)
        {
            float[] values = new float[20];
            float value = 0f;
            int i = 0;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref value);
            if (status != HPGLReader.NumberStatus.Missing)
            {
                // A first value followed by a separator means more values come, read into values
                // until one ends without a separator.
                if (status != HPGLReader.NumberStatus.Terminated)
                {
                    for (i = 0; i < 20; i++)
                    {
                        status = this.ReadNumber(reader, ref values[i]);
                        if (status == HPGLReader.NumberStatus.Missing)
                        {
                            break;
                        }
                        if (status == HPGLReader.NumberStatus.Terminated)
                        {
                            i++;
                            break;
                        }
                    }
                }
                // After 20 values, any further separated values are read and dropped.
                if (i >= 20)
                {
                    do
                    {
                        status = this.ReadNumber(reader, ref value);
                    }
                    while (status == HPGLReader.NumberStatus.Separated);
                }
            }
        }

        /// <summary>
        /// Starts a NURBS_CURVE at the current point and adds one control point per relative pair,
        /// moving the pen each time. The pen moves even when nothing is drawn.
        /// </summary>
        private void AddRelativeCurve(VDB reader)
        {
            IntPtr curve = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            float dx = 0f;
            float dy = 0f;
            int count = 0;
            // The curve handle is only requested while the pen is down on a drawing page.
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.NURBS_CURVE, "", ref curve);
                LPD.CF(parent, curve);
                LPD.AP(curve, this.CreateLineStyle());
                LPD.CP(curve, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(curve, ref color);
                LPD.GI(curve, ref points);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
            }
            LPD.GI(curve, ref points);
            HPGLReader.NumberStatus status;
            do
            {
                status = this.ReadNumber(reader, ref dx);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref dy);
                    // The move comes before the append, so each appended point is the new current
                    // point.
                    this.MoveTo(this.TB + dx, this.UB + dy);
                    if (this.NB && !this.IB)
                    {
                        LPD.CQ(points, ref count);
                        vertex.m_point.m_x = this.TB;
                        vertex.m_point.m_y = this.UB;
                        LPD.BQ(points, count, ref vertex);
                    }
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
        }

        /// <summary>
        /// Starts a BEZIER_CURVE at the current point and adds one point per absolute pair through
        /// LPD.WH, moving the pen to each.
        /// </summary>
        private void AddAbsoluteCurve(VDB reader)
        {
            IntPtr curve = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D point = default(ImGearVectorPoint3D);
            point.m_z = 0f;
            float x = 0f;
            float y = 0f;
            int count = 0;
            // The curve handle is only requested while the pen is down on a drawing page.
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.BEZIER_CURVE, "", ref curve);
                LPD.CF(parent, curve);
                LPD.AP(curve, this.CreateLineStyle());
                LPD.CP(curve, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(curve, ref color);
                point.m_x = this.TB;
                point.m_y = this.UB;
                LPD.WH(curve, ref point);
            }
            HPGLReader.NumberStatus status;
            do
            {
                status = this.ReadNumber(reader, ref x);
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    status = this.ReadNumber(reader, ref y);
                    this.MoveTo(x, y);
                    if (this.NB && !this.IB)
                    {
                        point.m_x = this.TB;
                        point.m_y = this.UB;
                        LPD.WH(curve, ref point);
                    }
                }
            }
            while (status == HPGLReader.NumberStatus.Separated);
            // After the points, the count from LPD.VH minus one goes to LPD.FI, and 20 goes to
            // LPD.BI.
            LPD.VH(curve, ref count);
            LPD.FI(curve, count - 1);
            LPD.BI(curve, 20);
        }

        /// <summary>
        /// Outlines the rectangle from the current point to the absolute corner (x, y) as a
        /// five-vertex closed polyline. The pen does not move. For example, (0,0) to (100,50) gives
        /// (0,0), (100,0), (100,50), (0,50), (0,0).
        /// </summary>
        private void EdgeRectangleAbsolute(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            int count = 0;
            this.ReadNumber(reader, ref x);
            this.ReadNumber(reader, ref y);
            // Only drawn while the pen is down on a drawing page. The arguments are read either
            // way, so the stream stays aligned.
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                LPD.CF(parent, polyline);
                LPD.AP(polyline, this.CreateLineStyle());
                LPD.CP(polyline, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(polyline, ref color);
                LPD.PF(polyline, ref points);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = y;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = y;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
            }
        }

        /// <summary>
        /// Same outline as EdgeRectangleAbsolute, but the opposite corner is the current point plus
        /// (width, height). The pen does not move.
        /// </summary>
        private void EdgeRectangleRelative(VDB reader)
        {
            float width = 0f;
            float height = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            int count = 0;
            this.ReadNumber(reader, ref width);
            this.ReadNumber(reader, ref height);
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                LPD.CF(parent, polyline);
                LPD.AP(polyline, this.CreateLineStyle());
                LPD.CP(polyline, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(polyline, ref color);
                LPD.PF(polyline, ref points);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB + width;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB + width;
                vertex.m_point.m_y = this.UB + height;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB + height;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
            }
        }

        /// <summary>
        /// Fills the rectangle spanned by the current point and the relative corner, using the fill
        /// from CreateFillStyle and the pen color. It adds no line style or width. Arguments are
        /// read before the pen check, so the stream stays aligned.
        /// </summary>
        private void FillRectangleRelative(VDB reader)
        {
            float width = 0f;
            float height = 0f;
            this.ReadNumber(reader, ref width);
            this.ReadNumber(reader, ref height);
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            int count = 0;
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                LPD.CF(parent, polyline);
                // The fill type is used for this one rectangle and then reset to 0 below.
                LPD.BP(polyline, this.CreateFillStyle());
                color = this.CurrentPenColor();
                LPD.ZO(polyline, ref color);
                LPD.PF(polyline, ref points);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB + width;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB + width;
                vertex.m_point.m_y = this.UB + height;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB + height;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                // After a filled rectangle, later fills use type 0 until SetFillType runs again.
                this.FB = 0;
            }
        }

        /// <summary>
        /// Absolute-corner version of FillRectangleRelative. It also resets the fill type after
        /// drawing.
        /// </summary>
        private void FillRectangleAbsolute(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            IntPtr polyline = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0u;
            int count = 0;
            this.ReadNumber(reader, ref x);
            this.ReadNumber(reader, ref y);
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
                LPD.CF(parent, polyline);
                LPD.BP(polyline, this.CreateFillStyle());
                color = this.CurrentPenColor();
                LPD.ZO(polyline, ref color);
                LPD.PF(polyline, ref points);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = y;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = y;
                LPD.BQ(points, count, ref vertex);
                LPD.CQ(points, ref count);
                vertex.m_point.m_x = this.TB;
                vertex.m_point.m_y = this.UB;
                LPD.BQ(points, count, ref vertex);
                this.FB = 0;
            }
        }

        /// <summary>
        /// Applies the current line style, width and color to the open polygon. It reads no
        /// arguments and adds no points.
        /// </summary>
        private void EdgePolygon(VDB reader)
        {
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            if (this.NB)
            {
                if (this.OB != IntPtr.Zero && !this.IB)
                {
                    IntPtr polygon = this.OB;
                    LPD.AP(polygon, this.CreateLineStyle());
                    LPD.CP(polygon, this.SB[this.O]);
                    color = this.CurrentPenColor();
                    LPD.YO(polygon, ref color);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier rotation. B goes back to C, and a nonzero angle requests a new
        /// BLOCK from the parent that LPD.GF returns for C; that block becomes B and gets the
        /// angle. Rotations do not accumulate: 90 then 45 leaves only the 45-degree block active.
        /// </summary>
        private void RotateCoordinates(VDB reader)
        {
            float angle = 0f;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref angle);
            IntPtr block = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            if (!this.IB)
            {
                // Entities that come later go to the unrotated block unless a new angle follows.
                this.B = this.C;
                LPD.GF(this.B, ref parent);
                // A missing or zero angle leaves B at C.
                if (status != HPGLReader.NumberStatus.Missing && angle != 0f)
                {
                    LPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
                    LPD.CF(parent, block);
                    this.B = block;
                    // Degrees become radians: 90 gives about 1.5708.
                    LPD.YE(block, (float)((double)angle * 3.141592653589793 / 180.0), 0f, 0f, 1f, -1);
                }
            }
        }

        /// <summary>
        /// Draws a wedge outline: an ARC centered on the current point from startAngle to
        /// startAngle + sweep degrees, closed as a SECTOR. The fourth value is read only after a
        /// separator, and the pen does not move.
        /// </summary>
        private void EdgeWedge(VDB reader)
        {
            float radius = 0f;
            float startAngle = 0f;
            float sweep = 0f;
            float chordAngle = 0f;
            IntPtr wedge = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            this.ReadNumber(reader, ref radius);
            this.ReadNumber(reader, ref startAngle);
            // The optional fourth value follows the sweep only when the sweep ended with a
            // separator.
            if (this.ReadNumber(reader, ref sweep) == HPGLReader.NumberStatus.Separated)
            {
                this.ReadNumber(reader, ref chordAngle);
            }
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.ARC, "", ref wedge);
                LPD.CF(parent, wedge);
                LPD.AP(wedge, this.CreateLineStyle());
                LPD.CP(wedge, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(wedge, ref color);
                center.m_x = this.TB;
                center.m_y = this.UB;
                center.m_z = 0f;
                LPD.WE(wedge, center.m_x, center.m_y, center.m_z, 0);
                LPD.YF(wedge, radius);
                LPD.AG(wedge, radius);
                // Both angles are converted from degrees. For example, start 0 with sweep 90
                // covers 0 to π/2.
                LPD.CG(wedge, (float)(startAngle * 3.141592653589793 / 180.0));
                LPD.EG(wedge, (float)((startAngle + sweep) * 3.141592653589793 / 180.0));
                LPD.IG(wedge, ImGearVectArcCloseType.SECTOR);
            }
        }

        /// <summary>
        /// Filled version of EdgeWedge: the same sector geometry, with the fill and fill color
        /// instead of a stroke.
        /// </summary>
        private void FillWedge(VDB reader)
        {
            float radius = 0f;
            float startAngle = 0f;
            float sweep = 0f;
            float chordAngle = 0f;
            IntPtr wedge = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            ImGearVectorPoint3D center = default(ImGearVectorPoint3D);
            this.ReadNumber(reader, ref radius);
            this.ReadNumber(reader, ref startAngle);
            if (this.ReadNumber(reader, ref sweep) == HPGLReader.NumberStatus.Separated)
            {
                this.ReadNumber(reader, ref chordAngle);
            }
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.ARC, "", ref wedge);
                LPD.CF(parent, wedge);
                // The fill is set from CreateFillStyle.
                LPD.BP(wedge, this.CreateFillStyle());
                color = this.CurrentPenColor();
                LPD.ZO(wedge, ref color);
                center.m_x = this.TB;
                center.m_y = this.UB;
                center.m_z = 0f;
                LPD.WE(wedge, center.m_x, center.m_y, center.m_z, 0);
                LPD.YF(wedge, radius);
                LPD.AG(wedge, radius);
                LPD.CG(wedge, (float)(startAngle * 3.141592653589793 / 180.0));
                LPD.EG(wedge, (float)((startAngle + sweep) * 3.141592653589793 / 180.0));
                LPD.IG(wedge, ImGearVectArcCloseType.SECTOR);
            }
        }

        /// <summary>
        /// Sets the positive and negative tick lengths. No arguments restore 1 and 0. One argument
        /// changes only the positive length.
        /// </summary>
        private void SetTickLength(VDB reader)
        {
            float positive = 0f;
            float negative = 0f;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref positive);
            if (status != HPGLReader.NumberStatus.Missing)
            {
                this.X = positive;
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    this.ReadNumber(reader, ref negative);
                    this.Y = negative;
                    return;
                }
                return;
            }
            else
            {
                // Defaults apply only when the first value is missing.
                this.X = 1f;
                this.Y = 0f;
            }
        }

        /// <summary>
        /// Sets the label direction from run and rise as atan2(rise, run). For example, 0,1 gives
        /// π/2; missing values leave 0,0, which gives 0.
        /// </summary>
        private void SetAbsoluteDirection(VDB reader)
        {
            float run = 0f;
            float rise = 0f;
            this.ReadNumber(reader, ref run);
            this.ReadNumber(reader, ref rise);
            this.L.F = (float)Math.Atan2((double)rise, (double)run);
        }

        /// <summary>
        /// Direction relative to the scaled area. Run and rise are weighted by the area's width
        /// and height before atan2.
        /// </summary>
        private void SetRelativeDirection(VDB reader)
        {
            float run = 1f;
            float rise = 0f;
            this.ReadNumber(reader, ref run);
            this.ReadNumber(reader, ref rise);
            float width = this.V - this.T;
            float height = this.W - this.U;
            if (width < 0f)
            {
                width = -width;
            }
            if (height < 0f)
            {
                height = -height;
            }
            // For example, run 1 and rise 1 on the default window give atan2(10160, 8128), about
            // 0.896 radians. If nothing is read, run defaults to 1 and the angle is 0.
            this.L.F = (float)Math.Atan2((double)(height * rise), (double)(width * run));
        }

        /// <summary>
        /// Polygon mode control. Mode 0 (also when the argument is missing) opens a POLYLINEEX as
        /// OB and records the start point. Mode 1 closes the current subpath when it has points and
        /// lifts the pen. Mode 2 leaves polygon mode but keeps OB, so EdgePolygon and FillPolygon
        /// can still style it. On skipped pages only the argument is read.
        /// </summary>
        private void PolygonMode(VDB reader)
        {
            float mode = 0f;
            IntPtr polygon = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            IntPtr points = IntPtr.Zero;
            int count = 0;
            this.ReadNumber(reader, ref mode);
            if (!this.IB)
            {
                LPD.GF(this.B, ref parent);
                switch ((int)mode)
                {
                    // Opening a polygon replaces any earlier OB, and later drawing commands append
                    // to this one.
                    case 0:
                        LPD.HN(this.A, ImGearVectEntities.POLYLINEEX, "", ref polygon);
                        LPD.CF(parent, polygon);
                        this.OB = polygon;
                        this.PB = 1;
                        this.QB = this.TB;
                        this.RB = this.UB;
                        return;
                    // The subpath index from LPD.RF goes to LPD.SF only when the point list is not
                    // empty.
                    case 1:
                        if (this.OB != IntPtr.Zero)
                        {
                            int subpath = 0;
                            polygon = this.OB;
                            LPD.RF(polygon, ref subpath);
                            LPD.QF(polygon, ref points);
                            LPD.LC(points, ref count);
                            if (count != 0)
                            {
                                LPD.SF(polygon, subpath);
                            }
                            this.NB = false;
                        }
                        return;
                    // Drawing commands create their own entities again. OB is still set for a
                    // later fill or edge.
                    case 2:
                        this.PB = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the fill type and its parameters. Types 3 and 4 take a second value into HB and a
        /// third into GB (the angle CreateFillStyle uses); type 10 takes one value into HB. Other
        /// types ignore anything that follows.
        /// </summary>
        private void SetFillType(VDB reader)
        {
            float type = 0f;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref type);
            this.FB = (int)type;
            switch (this.FB)
            {
                case 3:
                case 4:
                    // Parameters are read only when the type was followed by a separator.
                    // Otherwise HB and GB keep their old values.
                    if (status == HPGLReader.NumberStatus.Separated)
                    {
                        this.ReadNumber(reader, ref this.HB);
                        this.ReadNumber(reader, ref this.GB);
                    }
                    return;
                // Type 10 has a single parameter, which CreateFillStyle shifts into the pattern
                // value.
                case 10:
                    if (status == HPGLReader.NumberStatus.Separated)
                    {
                        this.ReadNumber(reader, ref this.HB);
                    }
                    return;
            }
        }

        /// <summary>
        /// Fills the open polygon with the current fill and pen color, then resets the fill type.
        /// It runs whatever NB and IB are, as long as a polygon handle exists.
        /// </summary>
        private void FillPolygon(VDB reader)
        {
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            if (this.OB != IntPtr.Zero)
            {
                IntPtr polygon = this.OB;
                LPD.BP(polygon, this.CreateFillStyle());
                color = this.CurrentPenColor();
                LPD.ZO(polygon, ref color);
                this.FB = 0;
            }
        }

        /// <summary>
        /// Moves the label position by character cells. With arguments, it moves by columns × 1.5 ×
        /// width and lines × 2 × height, and that becomes the new line start. With none, it returns
        /// to the line start one line (2 × height) lower. For example, 2 columns at width 116.67
        /// move 350 units, and a bare call at height 140 moves down 280.
        /// </summary>
        private void CharacterPlot(VDB reader)
        {
            float columns = 0f;
            float lines = 0f;
            if (this.ReadNumber(reader, ref columns) != HPGLReader.NumberStatus.Missing)
            {
                // One column is 1.5 times the character width.
                float characterWidth = (float)(1.5 * (double)this.L.C);
                this.ReadNumber(reader, ref lines);

                // The moved position is also saved as the line start, so a later bare call returns
                // here.
                this.LB = this.JB += columns * characterWidth;
                this.MB = (this.KB += 2f * lines * this.L.B);
                return;
            }

            // Without arguments, JB returns to the saved start and both KB and MB drop by two
            // character heights.
            this.JB = this.LB;

            this.MB = (this.KB = this.MB - 2f * this.L.B);
        }

        /// <summary>
        /// Resets position, pen state, width unit, text size and both windows, and selects pen 1.
        /// The palette, fill settings and polygon state are kept. Only the previously current pen
        /// gets its width reset.
        /// </summary>
        private void InitializePlot(VDB reader)
        {
            this.NB = false;
            this.TB = 0f;
            this.UB = 0f;
            this.VB = 0;
            // The width reset happens before the switch to pen 1, so it applies to the old pen.
            this.SB[this.O] = DefaultPenWidth;
            this.O = 1;
            this.L.B = 140f;
            this.L.C = 116.666664f;
            this.ApplyDefaultSettings();
            this.P = 0f;
            this.Q = 0f;
            this.R = 8128f;
            this.S = 10160f;
            this.T = 0f;
            this.U = 0f;
            this.V = 8128f;
            this.W = 10160f;
        }

        /// <summary>
        /// Reads straight into EB. A missing value restores DefaultPenWidth.
        /// </summary>
        private void SetPenThickness(VDB reader)
        {
            if (this.ReadNumber(reader, ref this.EB) == HPGLReader.NumberStatus.Missing)
            {
                this.EB = DefaultPenWidth;
            }
        }

        /// <summary>
        /// Sets the input window and copies it to the scaling window. No arguments restore 0,0 to
        /// 8128,10160. A single pair changes only the first corner. On skipped pages no arguments
        /// are read and nothing changes.
        /// </summary>
        private void SetInputPoints(VDB reader)
        {
            float x1 = 0f;
            float y1 = 0f;
            float x2 = 0f;
            float y2 = 0f;
            // The arguments are read only on drawing pages.
            if (!this.IB)
            {
                this.ReadNumber(reader, ref x1);
                // Defaults apply when y1 is missing, even if x1 was read.
                if (this.ReadNumber(reader, ref y1) == HPGLReader.NumberStatus.Missing)
                {
                    this.P = 0f;
                    this.Q = 0f;
                    this.R = 8128f;
                    this.S = 10160f;
                }
                else
                {
                    this.P = x1;
                    this.Q = y1;
                    this.ReadNumber(reader, ref x2);
                    // The second corner changes only when both of its values are present.
                    if (this.ReadNumber(reader, ref y2) != HPGLReader.NumberStatus.Missing)
                    {
                        this.R = x2;
                        this.S = y2;
                    }
                }
                // The scaling window is always reset to the input window, so any user scaling is
                // dropped.
                this.T = this.P;
                this.U = this.Q;
                this.V = this.R;
                this.W = this.S;
            }
        }

        /// <summary>
        /// Sets the scaling window and scales block B to match. Arguments come as xmin, xmax, ymin,
        /// ymax, type; type 2 skips scaling. Each factor is input-window size over scaling-window
        /// size and is applied only when it differs from 1. For example, input 0 to 8128 against
        /// scale 0 to 1000 gives 8.128.
        /// </summary>
        private void SetScale(VDB reader)
        {
            float xMin = 0f;
            float yMin = 0f;
            float xMax = 0f;
            float yMax = 0f;
            float scaleType = 0f;
            // On skipped pages nothing is read or applied.
            if (!this.IB)
            {
                this.ReadNumber(reader, ref xMin);
                if (this.ReadNumber(reader, ref xMax) != HPGLReader.NumberStatus.Missing)
                {
                    this.T = xMin;
                    this.V = xMax;
                    this.ReadNumber(reader, ref yMin);
                    if (this.ReadNumber(reader, ref yMax) != HPGLReader.NumberStatus.Missing)
                    {
                        this.U = yMin;
                        this.W = yMax;
                        this.ReadNumber(reader, ref scaleType);
                    }
                }
                // Missing arguments leave the windows as they were, and the scale is still
                // computed from them.
                if (!this.AreEqual(scaleType, 2f))
                {
                    // Right after SetInputPoints both windows are equal, so both factors are 1 and
                    // no scaling is applied.
                    float scaleX = (this.R - this.P) / (this.V - this.T);
                    float scaleY = (this.S - this.Q) / (this.W - this.U);
                    // Type 1 makes the two factors equal in size by giving x the size of y while x
                    // keeps its sign. For example, 8.128 and 10.16 both end up at 10.16.
                    if (this.AreEqual(scaleType, 1f))
                    {
                        float absScaleX = (float)Math.Abs((double)scaleX);
                        float absScaleY = (float)Math.Abs((double)scaleY);
                        if (!this.AreEqual(absScaleX, absScaleY))
                        {
                            scaleX *= absScaleY / absScaleX;
                        }
                    }
                    // Each axis is scaled with its own call, and a factor of 1 is skipped.
                    if (!this.AreEqual(scaleX, 1f))
                    {
                        LPD.XE(this.B, scaleX, 1f, 1f, -1);
                    }
                    if (!this.AreEqual(scaleY, 1f))
                    {
                        LPD.XE(this.B, 1f, scaleY, 1f, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a horizontal tick through the current point, from TB - Y·span to TB + X·span,
        /// where span is the scaling window width. It draws only while the pen is down on a drawing
        /// page.
        /// </summary>
        private void DrawXTick(VDB reader)
        {
            IntPtr tick = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorPoint3D point = default(ImGearVectorPoint3D);
            point.m_z = 0f;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            if (this.NB)
            {
                if (!this.IB)
                {
                    LPD.GF(this.B, ref parent);
                    LPD.HN(this.A, ImGearVectEntities.EASYLINE, "", ref tick);
                    LPD.CF(parent, tick);
                    LPD.AP(tick, this.CreateLineStyle());
                    LPD.CP(tick, this.SB[this.O]);
                    color = this.CurrentPenColor();
                    LPD.YO(tick, ref color);
                    // The span is taken as positive, so a reversed window does not flip the tick.
                    float span = this.V - this.T;
                    if (span < 0f)
                    {
                        span = -span;
                    }
                    // For example, X = 0.015 and Y = 0 on a window 8128 wide give a tick from TB
                    // to TB + 121.9.
                    point.m_x = this.TB - this.Y * span;
                    point.m_y = this.UB;
                    LPD.GQ(tick, ref point);
                    point.m_x = this.TB + this.X * span;
                    point.m_y = this.UB;
                    LPD.IQ(tick, ref point);
                }
            }
        }

        /// <summary>
        /// Vertical version of DrawXTick: from UB - Y·span to UB + X·span, with span again the
        /// scaling window width V - T.
        /// </summary>
        private void DrawYTick(VDB reader)
        {
            IntPtr tick = IntPtr.Zero;
            IntPtr parent = IntPtr.Zero;
            ImGearVectorPoint3D point = default(ImGearVectorPoint3D);
            point.m_z = 0f;
            ImGearVectorColorEx color = default(ImGearVectorColorEx);
            if (this.NB && !this.IB)
            {
                LPD.GF(this.B, ref parent);
                LPD.HN(this.A, ImGearVectEntities.EASYLINE, "", ref tick);
                LPD.CF(parent, tick);
                LPD.AP(tick, this.CreateLineStyle());
                LPD.CP(tick, this.SB[this.O]);
                color = this.CurrentPenColor();
                LPD.YO(tick, ref color);
                float span = this.V - this.T;
                if (span < 0f)
                {
                    span = -span;
                }
                point.m_x = this.TB;
                point.m_y = this.UB - this.Y * span;
                LPD.GQ(tick, ref point);
                point.m_x = this.TB;
                point.m_y = this.UB + this.X * span;
                LPD.IQ(tick, ref point);
            }
        }

        /// <summary>
        /// Skips the arguments of command 71, the same way SkipParameters does for command 4:
        /// quoted parts are passed whole, and the stop letter or ESC is left for the main loop.
        /// </summary>
        private void SkipUnsupported(VDB reader)
        {
            while (true)
            {
                byte b = reader.LB();
                b = (byte)char.ToUpper((char)b);
                if ((b >= 65 && b <= 90) || b == 27)
                {
                    break;
                }
                if (b == 34)
                {
                    byte quoted;
                    do
                    {
                        quoted = reader.LB();
                    }
                    while (quoted != 34);
                }
            }
            reader.OB(-1L, RDB.Current);
        }

        /// <summary>
        /// Reads and discards an optional coordinate pair. The y value is read only when x was
        /// followed by a separator.
        /// </summary>
        private void SkipPointPair(VDB reader)
        {
            float x = 0f;
            float y = 0f;
            if (this.ReadNumber(reader, ref x) == HPGLReader.NumberStatus.Separated)
            {
                this.ReadNumber(reader, ref y);
            }
        }

        /// <summary>
        /// Sets the RGB of one palette pen from up to three values, each truncated to a byte. Pen 0
        /// ignores the values and becomes white when D is nonzero and black otherwise. When D is
        /// zero, any other pen set to black becomes white.
        /// </summary>
        private void SetPenColor(VDB reader)
        {
            float pen = 0f;
            float red = 0f;
            float green = 0f;
            float blue = 0f;
            if (this.ReadNumber(reader, ref pen) != HPGLReader.NumberStatus.Missing)
            {
                int index = (int)pen;
                // Pens outside 0 to 255 are ignored.
                if (index < 0 || index >= this.N.Length)
                {
                    return;
                }

                // The color values after pen 0 are not read here, so the main loop skips them as
                // non-letters.
                if (index == 0)
                {
                    byte shade = (this.D != 0) ? byte.MaxValue : byte.MinValue;
                    this.N[index].Red = shade;
                    this.N[index].Green = shade;
                    this.N[index].Blue = shade;
                    return;
                }
                // Components are set in order as long as they are present. For example, only a red
                // value changes red and keeps green and blue.
                if (this.ReadNumber(reader, ref red) != HPGLReader.NumberStatus.Missing)
                {
                    this.N[index].Red = (byte)red;
                    if (this.ReadNumber(reader, ref green) != HPGLReader.NumberStatus.Missing)
                    {
                        this.N[index].Green = (byte)green;
                        if (this.ReadNumber(reader, ref blue) != HPGLReader.NumberStatus.Missing)
                        {
                            this.N[index].Blue = (byte)blue;
                        }
                    }
                    // Black is turned into white when D is zero.
                    if (this.N[index].Red == 0)
                    {
                        if (this.N[index].Green == 0)
                        {
                            if (this.N[index].Blue == 0 && this.D == 0)
                            {
                                this.N[index].Red = byte.MaxValue;
                                this.N[index].Green = byte.MaxValue;
                                this.N[index].Blue = byte.MaxValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets one pen's width, scaled by the window mapping. scale is 1 / sqrt(unitsX² +
        /// unitsY²); with equal windows it is 1/√2 ≈ 0.7071. In unit 0 the width is width × scale /
        /// 0.025, so 0.35 gives about 9.9; in unit 1 it is scale × width.
        /// </summary>
        private void SetPenWidth(VDB reader)
        {
            float width = 0f;
            float penNumber = 0f;
            HPGLReader.NumberStatus status = this.ReadNumber(reader, ref width);
            int pen = this.O;
            float plotWidth = this.R - this.P;
            float plotHeight = this.S - this.Q;
            // Input-window size per scaling-window unit on each axis. These are 1 while the
            // windows are equal.
            float unitsX = plotWidth / (this.V - this.T);
            float unitsY = plotHeight / (this.W - this.U);
            float scale = (float)(1.0 / Math.Sqrt((double)(unitsX * unitsX + unitsY * unitsY)));
            if (status != HPGLReader.NumberStatus.Missing)
            {
                if (status == HPGLReader.NumberStatus.Separated)
                {
                    this.ReadNumber(reader, ref penNumber);
                    // A pen number after the width picks the pen, rounded to nearest: 2.6 picks
                    // pen 3.
                    pen = (int)(penNumber + 0.5);
                }
                if (pen < 0 || pen >= this.SB.Length)
                {
                    return;
                }
                // Invalid pen numbers return before any width is written.
                if (this.VB == 0)
                {
                    this.SB[pen] = (float)(width * scale / 0.025);
                    return;
                }
                this.SB[pen] = scale * width;
                return;
            }
            else
            {
                // A missing width restores the default: 0.35 in unit 0, or scale × 0.1 in unit 1.
                if (this.VB == 0)
                {
                    this.SB[pen] = DefaultPenWidth;
                    return;
                }
                this.SB[pen] = (float)((double)scale * 0.1);
                return;
            }
        }

        /// <summary>
        /// Sets absolute character width and height and needs both values. Each is multiplied by
        /// the scaling-to-input y ratio and by 10 / 0.025 = 400. For example, width 0.19 and height
        /// 0.27 on equal windows give 76 and 108.
        /// </summary>
        private void SetAbsoluteCharSize(VDB reader)
        {
            float width = 0f;
            float height = 0f;
            if (this.ReadNumber(reader, ref width) == HPGLReader.NumberStatus.Separated)
            {
                this.ReadNumber(reader, ref height);
                // The y ratio is used for both width and height.
                float unitsY = (this.W - this.U) / (this.S - this.Q);
                this.L.B = (float)(height * unitsY * 10f / 0.025);
                this.L.C = (float)(width * unitsY * 10f / 0.025);
            }
        }

        /// <summary>
        /// Sets character size as a percentage of the scaling window and needs both values. For
        /// example, 0.75 and 1.5 on the default window give a width of 60.96 and a height of 152.4.
        /// </summary>
        private void SetRelativeCharSize(VDB reader)
        {
            float width = 0f;
            float height = 0f;
            if (this.ReadNumber(reader, ref width) == HPGLReader.NumberStatus.Separated)
            {
                this.ReadNumber(reader, ref height);
                this.L.B = (float)((double)(height * (this.W - this.U) / 100f));
                this.L.C = (float)((double)(width * (this.V - this.T) / 100f));
            }
        }

        /// <summary>
        /// Stores the slant as an angle: 1 gives atan(1) ≈ 0.785 radians. A missing value gives 0.
        /// </summary>
        private void SetCharSlant(VDB reader)
        {
            float slant = 0f;
            if (this.ReadNumber(reader, ref slant) == HPGLReader.NumberStatus.Missing)
            {
                this.L.G = 0f;
            }
            else
            {
                this.L.G = (float)Math.Atan((double)slant);
            }
        }

        /// <summary>
        /// Values of 0.5 or more select unit 1. Smaller values or a missing value select unit 0, so
        /// 0.4 gives 0.
        /// </summary>
        private void SetPenWidthUnit(VDB reader)
        {
            float unit = 0f;
            if (this.ReadNumber(reader, ref unit) == HPGLReader.NumberStatus.Missing || (double)unit < 0.5)
            {
                this.VB = 0;
                return;
            }
            this.VB = 1;
        }

        /// <summary>
        /// How ReadNumber's token ended: Separated means another value may follow, Terminated means
        /// the argument list is done, and Missing means no value was read.
        /// </summary>
        private enum NumberStatus
        {
            Separated = 0,
            Terminated = 1,
            Missing = 2
        }

        public enum SQD
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            E = 4,
            F = 5,
            G = 6,
            H = 7,
            I = 8,
            J = 9,
            K = 10,
            L = 11,
            M = 12,
            N = 13,
            O = 14,
            P = 15,
            Q = 16,
            R = 17,
            S = 18,
            T = 19,
            U = 20,
            V = 21,
            W = 22,
            X = 23,
            Y = 24,
            Z = 25,
            AB = 26,
            BB = 27,
            CB = 28,
            DB = 29,
            EB = 30,
            FB = 31,
            GB = 32,
            HB = 33,
            IB = 34,
            JB = 35,
            KB = 36,
            LB = 37,
            MB = 38,
            NB = 39,
            OB = 40,
            PB = 41,
            QB = 42,
            RB = 43,
            SB = 44,
            TB = 45,
            UB = 46,
            VB = 47,
            WB = 48,
            XB = 49,
            YB = 50,
            ZB = 51,
            AC = 52,
            BC = 53,
            CC = 54,
            DC = 55,
            EC = 56,
            FC = 57,
            GC = 58,
            HC = 59,
            IC = 60,
            JC = 61,
            KC = 62,
            LC = 63,
            MC = 64,
            NC = 65,
            OC = 66,
            PC = 67,
            QC = 68,
            RC = 69,
            SC = 70,
            TC = 71,
            UC = 72
        }

        /// <summary>
        /// Decodes the variable-length numbers of compact polyline data. Each number is a run of
        /// digit bytes, least significant first, with the last byte at or above
        /// terminatorThreshold. The sum is a zigzag value: odd results are negative. For example,
        /// in 8-bit mode bytes 70 and 195 give digits 7 and 4, which make 7 + 4·64 = 263, decoded
        /// as -131.
        /// </summary>
        private class EncodedNumberReader
        {
            /// <summary>
            /// Holds the digits of one number. A number longer than 1024 bytes does not fit.
            /// </summary>
            private byte[] digits = new byte[1024];
            /// <summary>
            /// Digit radix: 64 in 8-bit mode and 32 in 7-bit mode, which is 1 &lt;&lt;
            /// bitsPerDigit.
            /// </summary>
            private int baseValue;
            /// <summary>
            /// Bytes below this value are continuation digits (value - 63); the byte at or above it
            /// ends the number (value - threshold).
            /// </summary>
            private byte terminatorThreshold;
            /// <summary>
            /// Largest byte PolylineEncoded accepts as a number start: 254 in 8-bit mode and 126 in
            /// 7-bit mode.
            /// </summary>
            private byte maxValue;
            private int bitsPerDigit;

            public EncodedNumberReader()
            {
                this.SetBits(8);
            }

            public byte MaxValue()
            {
                return this.maxValue;
            }

            /// <summary>
            /// 8 selects 6-bit digits, and any other value selects the 5-bit set.
            /// </summary>
            public void SetBits(int bits)
            {
                if (bits == 8)
                {
                    this.baseValue = 64;
                    this.terminatorThreshold = 191;
                    this.maxValue = 254;
                    this.bitsPerDigit = 6;
                    return;
                }
                this.baseValue = 32;
                this.terminatorThreshold = 95;
                this.maxValue = 126;
                this.bitsPerDigit = 5;
            }

            /// <summary>
            /// Takes the first digit byte from the caller and reads the rest from the stream until
            /// the final byte.
            /// </summary>
            public int Read(VDB reader, byte first)
            {
                int count = 0;
                // Continuation bytes store value - 63. For example, 70 stores 7.
                while (first < this.terminatorThreshold)
                {
                    this.digits[count++] = (byte)((int)first - 63);
                    first = reader.LB();
                }
                // The final byte stores its value minus the threshold. For example, 195 - 191 = 4.
                this.digits[count] = (byte)((int)first - (int)this.terminatorThreshold);
                int result = 0;
                // weight starts one digit place above the most significant digit and shifts down
                // before each use. With 2 digits in 8-bit mode, 64 << 6 = 4096 becomes 64 for
                // digit 1 and 1 for digit 0.
                int weight = this.baseValue << this.bitsPerDigit * count;
                while (count >= 0)
                {
                    weight >>= this.bitsPerDigit;
                    result += (int)this.digits[count] * weight;
                    count--;
                }
                // Zigzag decoding: odd results give -(result - 1) / 2 and even results give result
                // / 2, so 9 decodes to -4 and 6 to 3.
                if ((result & 1) != 0)
                {
                    return -(result - 1) / 2;
                }
                return result / 2;
            }
        }
    }
}
