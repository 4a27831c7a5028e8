/*
 * Detects, reads and writes XPM images, a text format in which each pixel is a short run of
 * characters that a color table in the header maps to a color. Reading runs through three
 * overrides that share one XpmHeaderInfo: RP parses the header and color table (ReadHeader,
 * ReadColormap, ParseColorEntry, BuildColorTable), UP creates the page and stores a row setter in
 * SetRasterMethod, and TP decodes each quoted row of symbols through GetModeColor and hands it to
 * that setter, so TP needs UP to have run on the same info. JP separately checks the first bytes
 * for one of three header forms. Writing goes through EQ, where WriteHeader builds a decimal
 * symbol for every palette index and WriteXpm then emits one quoted row of those symbols per image
 * line. Line reading is done by GetConvertLine and GetBufferEntry, which move the stream position
 * directly, and SplitString breaks the lines into tokens.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections;

namespace A
{
    /// <summary>
    /// Format filter for XPM; the static tables and stream helpers below are shared by the nested
    /// XpmHeaderInfo on the reading side and by WriteHeader and WriteXpm on the writing side.
    /// </summary>
    class XpmFormat : LY
    {
        #region  Constant strings for Xpm format.

        // '/'  '*'  ' '  'X' 'P'  'M'  
        const string PPM_HEADER = @"/* XPM */"; 

        // '/' '*' ' ' 'X' 'P' 'M' ' ' 'C'
        const string PPM_HEADER_C = @"/* XPM2 C */";

        // '!' ' ' 'X' 'P'  'M'  '2'
        const string PPM_HEADER2 = @"! XPM2";

        // '/' '*'
        const string COMMENT_START = @"/*";

        // '*' '/'
        const string COMMENT_END = @"*/";

        // '"' ' ' ','  '\t'
        const string TOKEN_DELIM = "\" ,\t";

        // Marks the presence of XPM extensions.
        const string HEADER_MODE_STRING = @"XPMEXT";

        const int AXIS_NUM = 8;

        // Quote that opens and closes every C-type entry.
        const string QUOTE = "\"";

        ////////////////////////////////////////////////////////
        public enum ModeType
        {
            /// <summary>
            /// ReadHeader picks ModeXpm1 whenever the first line matches none of the three header
            /// strings above.
            /// </summary>
            ModeXpm1 = 0,    // the #define based xpm format
            ModeXpm = 1,     // the regular xpm format
            /// <summary>
            /// For ModeXpm2, ReadHeader parses no fields, and TP widens each pixel symbol by one
            /// byte.
            /// </summary>
            ModeXpm2 = 2     // The xpm2 format.
        }
        
        // ColorKeys for the xpm format.
        public enum ColorKeysType 
        {
            /// <summary>
            /// Each value except KeyUnknown equals the position of its key in modeString, because
            /// GetColorKey casts the matched index straight to this enum; reordering either list
            /// changes how color lines are parsed.
            /// </summary>
            KeyMono = 0,      // Colormap is monochrome
            KeySymbol = 4,    // Pixel symbol
            KeyGray4 = 2,     // Colormap is gray4
            KeyGray = 3,      // Colormap is gray
            KeyColor = 1,     // Pixel color
            /// <summary>
            /// GetColorKey returns this for any key not in modeString, and ParseColorEntry then
            /// throws INVALID_FILE_FORMAT.
            /// </summary>
            KeyUnknown = 10   // Unknown option  (only error purpose)
        }

        // Color name.
        const string WHITE = "white";
        const string BLACK = "black";
        /// <summary>
        /// Compared case-insensitively on reading to mark the transparent entry, and written as the
        /// color text of palette entries that match the page's transparency color.
        /// </summary>
        const string NONE  = "none";

        // '#'   'd'  'e'  'f'  'i'  'n'  'e'
        const string DEFINE = @"#define";
        // 'w'  'i'  'd'  't'  'h'
        const string WIDTH = @"width";
        // 'h'  'e'  'i'  'g'  'h'
        const string HEIGHT = @"heigh";
        // 'n'  'c'  'o'  'l'  'o'  'r'  's'
        const string NCOLORS = @"ncolors";
        // 'c'  'h' 'a'  'r'  's'  '_'  'p'  'e'  'r'  '_'  'p'  'i'  'x'  'e'  'l'
        const string CHILD = @"chars_per_pixel";
        // 's'  't'  'a'  't'  'i'  'c'
        const string STATIC_TYPE = @"static";
        // 'c'  'h'  'a'  'r'
        const string CHAR_TYPE = @"char";
        // 's'  'h'  'o'  'r'  't'
        const string SHORT_TYPE = @"short";
        // "unsigned"
        const string UNSIGNED_SIGN = @"unsigned";
        //                               'x'
        const string HEX_SIGN = @"0x";
        // Base of hexadecimal numbers.
        const int HEX_MODE = 16;
        ////////////////////////////////////////////////////////////////////////

        #endregion

        public XpmFormat()
            : base()
        {
            // InitThis sets A to ImGearFormats.XPM and four more inherited fields from
            // MOB.GetString; InitDataStruct has an empty body.
            InitThis();
            InitDataStruct();
        }

        // Static stuff.
        protected static readonly byte[] EoleolBuf = { 13, 10 };
        /// <summary>
        /// The index order here defines the ColorKeysType values: "m" is KeyMono (0), "c" KeyColor
        /// (1), "g4" KeyGray4 (2), "g" KeyGray (3) and "s" KeySymbol (4); only lowercase is needed
        /// because GetColorKey lowercases the key.
        /// </summary>
        protected static String[] modeString = { "m",
                                                  "c",
                                                  "g4",
                                                  "g",
                                                  "s" };
        // Struct with default color information.
        public static ColorName[] s_ColorNames =   {
               new ColorName("AliceBlue", 240, 248, 255),
               new ColorName("AntiqueWhite", 250, 235, 215),
               new ColorName(MOB.GetString(8747), 50, 191, 193),
               new ColorName("azure", 240, 255, 255),
               new ColorName(MOB.GetString(8779), 245, 245, 220),
               new ColorName(MOB.GetString(8790), 255, 228, 196),
               new ColorName(BLACK, 0, 0, 0),
               new ColorName("BlanchedAlmond", 255, 235, 205),
               new ColorName("blue", 0, 0, 255),
               new ColorName("BlueViolet", 138, 43, 226),
               new ColorName("brown", 165, 42, 42),
               new ColorName("burlywood", 222, 184, 135),
               new ColorName("CadetBlue", 95, 146, 158),
               new ColorName("chartreuse", 127, 255, 0),
               new ColorName("chocolate", 210, 105, 30),
               new ColorName("coral", 255, 114, 86),
               new ColorName("CornflowerBlue", 34, 34, 152),
               new ColorName("cornsilk", 255, 248, 220),
               new ColorName("cyan", 0, 255, 255),
               new ColorName("DarkGoldenrod", 184, 134, 11),
               new ColorName("DarkGreen", 0, 86, 45),
               new ColorName("DarkKhaki", 189, 183, 107),
               new ColorName(MOB.GetString(9093), 85, 86, 47),
               new ColorName("DarkOrange", 255, 140, 0),
               new ColorName("DarkOrchid", 139, 32, 139),
               new ColorName("DarkSalmon", 233, 150, 122),
               new ColorName("DarkSeaGreen", 143, 188, 143),
               new ColorName("DarkSlateBlue", 56, 75, 102),
               new ColorName("DarkSlateGray", 47, 79, 79),
               new ColorName("DarkTurquoise", 0, 166, 166),
               new ColorName("DarkViolet", 148, 0, 211),
               new ColorName("DeepPink", 255, 20, 147),
               new ColorName("DeepSkyBlue", 0, 191, 255),
               new ColorName("DimGray", 84, 84, 84),
               new ColorName("DodgerBlue", 30, 144, 255),
               new ColorName("firebrick", 142, 35, 35),
               new ColorName(MOB.GetString(9407), 255, 250, 240),
               new ColorName("ForestGreen", 80, 159, 105),
               new ColorName(MOB.GetString(9453), 220, 220, 220),
               new ColorName(MOB.GetString(9472), 248, 248, 255),
               new ColorName("Gold", 218, 170, 0),
               new ColorName("goldenrod", 239, 223, 132),
               new ColorName("gray", 126, 126, 126),
               new ColorName("gray0", 0, 0, 0),
               new ColorName("gray1", 3, 3, 3),
               new ColorName("gray10", 26, 26, 26),
               new ColorName("gray100", 255, 255, 255),
               new ColorName("gray11", 28, 28, 28),
               new ColorName("gray12", 31, 31, 31),
               new ColorName("gray13", 33, 33, 33),
               new ColorName("gray14", 36, 36, 36),
               new ColorName("gray15", 38, 38, 38),
               new ColorName("gray16", 41, 41, 41),
               new ColorName("gray17", 43, 43, 43),
               new ColorName("gray18", 46, 46, 46),
               new ColorName("gray19", 48, 48, 48),
               new ColorName("gray2", 5, 5, 5),
               new ColorName("gray20", 51, 51, 51),
               new ColorName("gray21", 54, 54, 54),
               new ColorName("gray22", 56, 56, 56),
               new ColorName("gray23", 59, 59, 59),
               new ColorName("gray24", 61, 61, 61),
               new ColorName("gray25", 64, 64, 64),
               new ColorName("gray26", 66, 66, 66),
               new ColorName("gray27", 69, 69, 69),
               new ColorName("gray28", 71, 71, 71),
               new ColorName("gray29", 74, 74, 74),
               new ColorName("gray3", 8, 8, 8),
               new ColorName("gray30", 77, 77, 77),
               new ColorName("gray31", 79, 79, 79),
               new ColorName("gray32", 82, 82, 82),
               new ColorName("gray33", 84, 84, 84),
               new ColorName("gray34", 87, 87, 87),
               new ColorName("gray35", 89, 89, 89),
               new ColorName("gray36", 92, 92, 92),
               new ColorName("gray37", 94, 94, 94),
               new ColorName("gray38", 97, 97, 97),
               new ColorName("gray39", 99, 99, 99),
               new ColorName("gray4", 10, 10, 10),
               new ColorName("gray40", 102, 102, 102),
               new ColorName("gray41", 105, 105, 105),
               new ColorName("gray42", 107, 107, 107),
               new ColorName("gray43", 110, 110, 110),
               new ColorName("gray44", 112, 112, 112),
               new ColorName("gray45", 115, 115, 115),
               new ColorName("gray46", 117, 117, 117),
               new ColorName("gray47", 120, 120, 120),
               new ColorName("gray48", 122, 122, 122),
               new ColorName("gray49", 125, 125, 125),
               new ColorName("gray5", 13, 13, 13),
               new ColorName("gray50", 127, 127, 127),
               new ColorName("gray51", 130, 130, 130),
               new ColorName("gray52", 133, 133, 133),
               new ColorName("gray53", 135, 135, 135),
               new ColorName("gray54", 138, 138, 138),
               new ColorName("gray55", 140, 140, 140),
               new ColorName("gray56", 143, 143, 143),
               new ColorName("gray57", 145, 145, 145),
               new ColorName("gray58", 148, 148, 148),
               new ColorName("gray59", 150, 150, 150),
               new ColorName("gray6", 15, 15, 15),
               new ColorName("gray60", 153, 153, 153),
               new ColorName("gray61", 156, 156, 156),
               new ColorName("gray62", 158, 158, 158),
               new ColorName("gray63", 161, 161, 161),
               new ColorName("gray64", 163, 163, 163),
               new ColorName("gray65", 166, 166, 166),
               new ColorName("gray66", 168, 168, 168),
               new ColorName("gray67", 171, 171, 171),
               new ColorName("gray68", 173, 173, 173),
               new ColorName("gray69", 176, 176, 176),
               new ColorName("gray7", 18, 18, 18),
               new ColorName("gray70", 179, 179, 179),
               new ColorName("gray71", 181, 181, 181),
               new ColorName("gray72", 184, 184, 184),
               new ColorName("gray73", 186, 186, 186),
               new ColorName("gray74", 189, 189, 189),
               new ColorName("gray75", 191, 191, 191),
               new ColorName("gray76", 194, 194, 194),
               new ColorName("gray77", 196, 196, 196),
               new ColorName("gray78", 199, 199, 199),
               new ColorName("gray79", 201, 201, 201),
               new ColorName("gray8", 20, 20, 20),
               new ColorName("gray80", 204, 204, 204),
               new ColorName("gray81", 207, 207, 207),
               new ColorName("gray82", 209, 209, 209),
               new ColorName("gray83", 212, 212, 212),
               new ColorName("gray84", 214, 214, 214),
               new ColorName("gray85", 217, 217, 217),
               new ColorName("gray86", 219, 219, 219),
               new ColorName("gray87", 222, 222, 222),
               new ColorName("gray88", 224, 224, 224),
               new ColorName("gray89", 227, 227, 227),
               new ColorName("gray9", 23, 23, 23),
               new ColorName("gray90", 229, 229, 229),
               new ColorName("gray91", 232, 232, 232),
               new ColorName("gray92", 235, 235, 235),
               new ColorName("gray93", 237, 237, 237),
               new ColorName("gray94", 240, 240, 240),
               new ColorName("gray95", 242, 242, 242),
               new ColorName("gray96", 245, 245, 245),
               new ColorName("gray97", 247, 247, 247),
               new ColorName("gray98", 250, 250, 250),
               new ColorName("gray99", 252, 252, 252),
               new ColorName("green", 0, 255, 0),
               new ColorName("GreenYellow", 173, 255, 47),
               new ColorName("honeydew", 240, 255, 240),
               new ColorName("HotPink", 255, 105, 180),
               new ColorName("IndianRed", 107, 57, 57),
               new ColorName("ivory", 255, 255, 240),
               new ColorName("khaki", 179, 179, 126),
               new ColorName("lavender", 230, 230, 250),
               new ColorName("LavenderBlush", 255, 240, 245),
               new ColorName("LawnGreen", 124, 252, 0),
               new ColorName("LemonChiffon", 255, 250, 205),
               new ColorName("LightBlue", 176, 226, 255),
               new ColorName("LightCoral", 240, 128, 128),
               new ColorName("LightCyan", 224, 255, 255),
               new ColorName("LightGoldenrod", 238, 221, 130),
               new ColorName("LightGoldenrodYellow", 250, 250, 210),
               new ColorName("LightGray", 168, 168, 168),
               new ColorName("LightPink", 255, 182, 193),
               new ColorName("LightSalmon", 255, 160, 122),
               new ColorName("LightSeaGreen", 32, 178, 170),
               new ColorName("LightSkyBlue", 135, 206, 250),
               new ColorName("LightSlateBlue", 132, 112, 255),
               new ColorName("LightSlateGray", 119, 136, 153),
               new ColorName("LightSteelBlue", 124, 152, 211),
               new ColorName("LightYellow", 255, 255, 224),
               new ColorName("LimeGreen", 0, 175, 20),
               new ColorName("linen", 250, 240, 230),
               new ColorName("magenta", 255, 0, 255),
               new ColorName("maroon", 143, 0, 82),
               new ColorName("MediumAquamarine", 0, 147, 143),
               new ColorName("MediumBlue", 50, 50, 204),
               new ColorName("MediumForestGreen", 50, 129, 75),
               new ColorName("MediumGoldenrod", 209, 193, 102),
               new ColorName("MediumOrchid", 189, 82, 189),
               new ColorName("MediumPurple", 147, 112, 219),
               new ColorName("MediumSeaGreen", 52, 119, 102),
               new ColorName("MediumSlateGrey", 106, 106, 141),
               new ColorName("MediumSpringGreen", 35, 142, 35),
               new ColorName("MediumTurquoise", 0, 210, 210),
               new ColorName("MediumVioletRed", 213, 32, 121),
               new ColorName("MidnightBlue", 47, 47, 100),
               new ColorName("MintCream", 245, 255, 250),
               new ColorName("MistyRose", 255, 228, 225),
               new ColorName("moccasin", 255, 228, 181),
               new ColorName("NavajoWhite", 255, 222, 173),
               new ColorName("Navy", 35, 35, 117),
               new ColorName("NavyBlue", 35, 35, 117),
               new ColorName(NONE, 0, 0, 0),
               new ColorName("OldLace", 253, 245, 230),
               new ColorName("OliveDrab", 107, 142, 35),
               new ColorName("orange", 255, 135, 0),
               new ColorName(MOB.GetString(11933), 255, 69, 0),
               new ColorName("orchid", 239, 132, 239),
               new ColorName("PaleGoldenrod", 238, 232, 170),
               new ColorName("PaleGreen", 115, 222, 120),
               new ColorName("PaleTurquoise", 175, 238, 238),
               new ColorName("PaleVioletRed", 219, 112, 147),
               new ColorName("PapayaWhip", 255, 239, 213),
               new ColorName("PeachPuff", 255, 218, 185),
               new ColorName("peru", 205, 133, 63),
               new ColorName("pink", 255, 181, 197),
               new ColorName("plum", 197, 72, 155),
               new ColorName("PowderBlue", 176, 224, 230),
               new ColorName("purple", 160, 32, 240),
               new ColorName("red", 255, 0, 0),
               new ColorName("RosyBrown", 188, 143, 143),
               new ColorName("RoyalBlue", 65, 105, 225),
               new ColorName("SaddleBrown", 139, 69, 19),
               new ColorName("salmon", 233, 150, 122),
               new ColorName("SandyBrown", 244, 164, 96),
               new ColorName("SeaGreen", 82, 149, 132),
               new ColorName("seashell", 255, 245, 238),
               new ColorName("sienna", 150, 82, 45),
               new ColorName("SkyBlue", 114, 159, 255),
               new ColorName("SlateBlue", 126, 136, 171),
               new ColorName("SlateGray", 112, 128, 144),
               new ColorName("snow", 255, 250, 250),
               new ColorName("SpringGreen", 65, 172, 65),
               new ColorName("SteelBlue", 84, 112, 170),
               new ColorName("tan", 222, 184, 135),
               new ColorName("thistle", 216, 191, 216),
               new ColorName("tomato", 255, 99, 71),
               new ColorName(MOB.GetString(12454), 0, 0, 1),
               new ColorName("turquoise", 25, 204, 223),
               new ColorName("violet", 156, 62, 206),
               new ColorName("VioletRed", 243, 62, 150),
               new ColorName("wheat", 245, 222, 179),
               new ColorName(WHITE, 255, 255, 255),
               new ColorName("WhiteSmoke", 245, 245, 245),
               new ColorName("yellow", 255, 255, 0),
               new ColorName("YellowGreen", 50, 216, 56)
               };

        private void InitDataStruct()
        {
        }

        private void InitThis()
        {
            this.A = ImGearFormats.XPM;

            B = MOB.GetString(8364);
            F = MOB.GetString(8371);
            C = MOB.GetString(8388);
            D = MOB.GetString(8399);
        }

        // Reads lines until one holds a digit after its first character.
        private static String GetLineInXpmHeader(VDB src)
        {
            // GetBufferEntry skips a leading comment block, so comment lines before the values
            // line are never tested for digits.
            String editLine = GetBufferEntry(src);

            bool found = false;
            while (false == found)
            {
                // Lines of seven characters or fewer are skipped even if they hold digits; the
                // scan starts at index 1, so the opening quote is not tested, and the line "16 16
                // 2 1" with its quotes and comma (12 characters) is accepted on its second
                // character.
                if (editLine.Length > 7)
                {
                    for (int i = 1; i < editLine.Length; ++i)
                    {
                        if (Char.IsDigit(editLine[i]))
                            found = true;
                    }
                    if (false == found)
                        editLine = GetBufferEntry(src);

                }
                else
                    editLine = GetBufferEntry(src);
            }

            return editLine;
        }

        /// <summary>
        /// Reads the next pixel row as ASCII bytes; unlike GetBufferEntry it does not skip comment
        /// blocks, only empty lines such as the one GetConvertLine returns after a CR LF pair.
        /// </summary>
        private static byte[] GetBytesFromTextLine(VDB src)
        {
            string strRasterLine = GetConvertLine(src);

            // Skip empty lines.
            while (strRasterLine.Length == 0)
            {
                strRasterLine = GetConvertLine(src);
            }

            return (IBB.GetBytesFromAsciiString(strRasterLine));
        }

        // Copies a part of a string.
        private static String GetSubString(String inString,
                                           int index,
                                           int count)
        {
            // CopyTo throws ArgumentOutOfRangeException if index + count passes the end of
            // inString; with count 0 the loop never runs and the method returns null rather than
            // an empty string.
            Char[] chLine = new char[count];
            inString.CopyTo(index, chLine, 0, count);

            String chLineString = null;
            for (int i = 0; i < count; i++)
            {
                chLineString += chLine[i].ToString();
            }

            return chLineString;
        }

        // Reads the next line, skipping a comment block.
        private static String GetBufferEntry(VDB src)
        {
            String line = GetConvertLine(src);

            if (line.IndexOf(COMMENT_START) != -1)
            {
                // Look for comment_end.
                while (line.IndexOf(COMMENT_END) == -1)
                    line = GetConvertLine(src);

                line = GetConvertLine(src);
            }

            return line;
        }

        // Reads one line of text without its end of line.
        private static String GetConvertLine(VDB src)
        {
            // Returns the bytes from the current position up to the next CR or LF as a string,
            // leaving the position just after that terminator.
            long start = src.Position;
            byte current = 0;
            byte previous = 0;

            // The Position == start term forces at least one byte to be read; the loop then stops
            // on the first CR or LF or once Position reaches Length - 1, so the last byte of the
            // stream is never read here. Trace for "ab\r\n" from start 0: it reads a, b, then CR
            // and stops at Position 3.
            while (((current != EoleolBuf[0] && current != EoleolBuf[1]) || src.Position == start)
                   && src.Position < src.Length - 1)
            {
                previous = current;
                current = src.GetByte();
            }

            // The terminator was counted, so it is subtracted; eolLength is 2 only when the byte
            // before the terminator was a CR. In the trace, previous is 'b', the length is 3 - 0 -
            // 1 = 2 and the line is "ab"; the next call reads only the LF and returns an empty
            // string, which callers such as ReadColormap and GetBytesFromTextLine skip.
            int eolLength = (previous == EoleolBuf[0]) ? 2 : 1;
            long end = src.Position;
            // Rewinds to read the line bytes in one call, then seeks back to end so the next call
            // starts just after the terminator.
            src.Seek(start, RDB.Begin);
            byte[] lineBytes = src.GetBytes((int)(end - start) - eolLength);
            String line = IBB.GetStringFromByteArray(lineBytes.Length, lineBytes, 0);
            src.Seek(end, RDB.Begin);

            return line;
        }

        /// <summary>
        /// Combines two ASCII hex digits into one byte, high nibble first; any character outside
        /// 0-9, A-F and a-f counts as 0. Examples: ('F','f') gives 15 &lt;&lt; 4 + 15 = 255, and
        /// ('a',' ') gives 0xA0 = 160, which is how ParseColorEntry turns the short #RGB form into
        /// full bytes.
        /// </summary>
        private static byte GetHexByte(char ch1, char ch2)
        {
            byte value1;
            byte returnByte = 0;

            // After that we have two byte of hexadecimal value.
            byte v1 = IBB.GetBytesFromAsciiString(ch1.ToString())[0];
            byte v2 = IBB.GetBytesFromAsciiString(ch2.ToString())[0];

            // This part of hex value.
            if (v1 >= 0x30 && v1 <= 0x39)
            {
                value1 = (byte)(v1 - IBB.GetBytesFromAsciiString('0'.ToString())[0]);
            }
            else
            {
                if (v1 >= 'A' && v1 <= 'F')
                {
                    value1 = (byte)(v1 - IBB.GetBytesFromAsciiString('A'.ToString())[0] + 10);
                }
                else
                {
                    if (v1 >= 'a' && v1 <= 'f')
                    {
                        value1 = (byte)(v1 - IBB.GetBytesFromAsciiString('a'.ToString())[0] + 10);
                    }
                    else
                        value1 = (byte)0;
                }
            }

            value1 <<= 4;

            // Here we'll go for remains.
            if (v2 >= 0x30 && v2 <= 0x39)
            {
                value1 += (byte)(v2 - IBB.GetBytesFromAsciiString('0'.ToString())[0]);
            }
            else
            {
                if (v2 >= 'A' && v2 <= 'F')
                {
                    value1 += (byte)(v2 - IBB.GetBytesFromAsciiString('A'.ToString())[0] + 10);
                }
                else
                {
                    if (v2 >= 'a' && v2 <= 'f')
                    {
                        value1 += (byte)(v2 - IBB.GetBytesFromAsciiString('a'.ToString())[0] + 10);
                    }
                }
            }

            returnByte = value1;
            return returnByte;
        }

        /// <summary>
        /// Returns a fresh XpmOptions, which carries no settings; GQ casts the options it receives
        /// to this type.
        /// </summary>
        public override BY PP()
        {
            return new XpmOptions();
        }

        /// <summary>
        /// Returns 1 for every src and options.
        /// </summary>
        public override int WO(VDB src, BY options)
        {
            return 1;
        }

        public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool throwException)
        {
            // The cast throws InvalidCastException when options is a non-null object of another
            // type; its result is discarded.
            _ = (XpmOptions)options;

            // Indexed images with 1 to 8 bits per pixel are supported.
            ArrayList supported = new ArrayList();
            // Offers the indexed color space at every depth from 1 to 8 bits; GZ.U receives the
            // page together with this list.
            for (int depth = 1; depth <= 8; depth++)
                supported.Add(new EZ(ImGearColorSpaceIDs.I, depth, 0, null));

            XY info = GZ.U(page, supported, saveOptions, throwException);
            // When the caller asked for exceptions, a result without a palette is rejected with
            // INVALID_PARAMETER, because WriteHeader reads every color from info.B.Palette.
            if (throwException && info != null)
            {
                if (info.B.Palette == null)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, MOB.GetString(3987));
            }
            return info;
        }

        private void WriteString(VDB dest, string text)
        {
            byte[] bytes = IBB.GetBytesFromAsciiString(text);
            dest.PutBytes(bytes);
        }

        /// <summary>
        /// Despite its name, this produces the decimal text of decNumber, left-padded with spaces
        /// to size characters; a longer number is kept whole. Example: index 7 with size 2 gives "
        /// 7", index 12 gives "12".
        /// </summary>
        private String GetStringHexFromNumber(int decNumber, int size)
        {
            string strHex = Convert.ToString(decNumber);

            // Pad with leading spaces up to the size of an entry.
            for (int i = size - strHex.Length; i > 0; i--)
                strHex = " " + strHex;

            return strHex;
        }

        /// <summary>
        /// Writes the opening lines, the quoted values line and one quoted color line per palette
        /// entry, and fills colors.TableEntries with each index's symbol so that WriteXpm writes
        /// rows with the same symbols.
        /// </summary>
        private void WriteHeader(ImGearRasterPage src, VDB fsrc, XY inf, XpmHeaderInfo colors)
        {
            byte space = 0x20; //' ';

            byte[] first = IBB.GetBytesFromAsciiString(QUOTE);
            byte[] second = IBB.GetBytesFromAsciiString(MOB.GetString(8446));
            ImGearRGBQuad[] colorMap = inf.B.Palette;

            byte[] word;
            word = IBB.GetBytesFromAsciiString(PPM_HEADER);
            fsrc.PutBytes(word);
            fsrc.PutBytes(EoleolBuf);

            word = IBB.GetBytesFromAsciiString(MOB.GetString(8470));
            fsrc.PutBytes(word);
            fsrc.PutBytes(EoleolBuf);

            // Values line: quote, then width, height and color count each followed by a space,
            // then the symbol width; the closing text from MOB.GetString(8446) is the same one
            // that ends each color line and every pixel row but the last.
            fsrc.PutBytes(first);
            word = IBB.GetBytesFromNumber(src.DIB.Width);
            fsrc.PutBytes(word);
            fsrc.PutByte(space);

            word = IBB.GetBytesFromNumber(src.DIB.Height);
            fsrc.PutBytes(word);
            fsrc.PutByte(space);

            // Doing number of colors in colormap.
            colors.TableSize = colorMap.Length;
            word = IBB.GetBytesFromNumber(colors.TableSize);
            fsrc.PutBytes(word);
            fsrc.PutByte(space);

            int colorlen = 1;

            colors.TableRank = 0;
            // TableRank becomes the number of decimal digits in TableSize, so every index fits one
            // fixed-width symbol: for 16 colors the loop passes at colorlen 1 and 10 and stops at
            // 100, giving 2; 256 colors give 3 and 9 colors give 1.
            while (colors.TableSize >= colorlen)
            {
                colors.TableRank++;
                colorlen *= 10;
            }

            word = IBB.GetBytesFromNumber((int)colors.TableRank);
            fsrc.PutBytes(word);

            fsrc.PutBytes(second);
            fsrc.PutBytes(EoleolBuf);

            colors.TableEntries = new NameMapEntry[colors.TableSize];

            // Writing colormap.
            for (int idx = 0; idx < colorMap.Length; idx++)
            {
                // Symbols are the palette index in decimal, right-aligned with spaces to TableRank
                // characters, for example " 5" when TableRank is 2.
                colors.TableEntries[idx].Symbol = GetStringHexFromNumber(idx, colors.TableRank);
                // If we have background color then we
                // are up to convert it to transparent color.
                if (src.Transparency != null)
                    if (src.Transparency.DisplayColor != null)
                        if (inf.Transparency.Enabled == true)
                            if (src.Transparency.DisplayColor.Red == colorMap[idx].Red)
                                if (src.Transparency.DisplayColor.Green == colorMap[idx].Green)
                                    if (src.Transparency.DisplayColor.Blue == colorMap[idx].Blue)
                                    {
                                        colors.TableEntries[idx].ColorDef = NONE;
                                        continue;
                                    }

                // Find color def in the color names table.
                int DefColorPosition = 0;
                // Linear search for the first named color with the same RGB, so table order
                // settles ties: (0,0,0) is written as "black" rather than "gray0" or "none", and
                // (255,255,255) as "gray100", which comes before "white".
                for (DefColorPosition = 0; DefColorPosition < s_ColorNames.Length; DefColorPosition++)
                {
                    if (colorMap[idx].Red == s_ColorNames[DefColorPosition].Value.Red)
                        if (colorMap[idx].Green == s_ColorNames[DefColorPosition].Value.Green)
                            if (colorMap[idx].Blue == s_ColorNames[DefColorPosition].Value.Blue)
                                break;
                }

                // No name matched: the color is written as the MOB.GetString(8530) text followed
                // by six uppercase hex digits from ConvertHexDigit, so (18, 52, 86) becomes that
                // text plus "123456".
                if (DefColorPosition == s_ColorNames.Length)
                {
                    // No named color, write hex value.
                    colors.TableEntries[idx].ColorDef = MOB.GetString(8530);
                    colors.TableEntries[idx].ColorDef +=
                        IBB.GetStringFromByteArray(2, ConvertHexDigit(colorMap[idx].Red), 0);
                    colors.TableEntries[idx].ColorDef +=
                        IBB.GetStringFromByteArray(2, ConvertHexDigit(colorMap[idx].Green), 0);
                    colors.TableEntries[idx].ColorDef +=
                        IBB.GetStringFromByteArray(2, ConvertHexDigit(colorMap[idx].Blue), 0);
                }
                else
                {
                    // Write name of color.
                    colors.TableEntries[idx].ColorDef = s_ColorNames[DefColorPosition].Key;
                }
            }

            // Each color line is quote, symbol, space, the key "c", space, the color text, then
            // the closing text and CR LF; ParseColorEntry reads this back as one "c" key/value
            // pair.
            for (int i = 0; i < colors.TableEntries.Length; i++)
            {
                fsrc.PutBytes(first);
                fsrc.PutBytes(IBB.GetBytesFromAsciiString(
                                            colors.TableEntries[i].Symbol));
                fsrc.PutByte(space);
                fsrc.PutBytes(IBB.GetBytesFromAsciiString("c"));
                fsrc.PutByte(space);
                fsrc.PutBytes(IBB.GetBytesFromAsciiString(
                                            colors.TableEntries[i].ColorDef));
                // writing the end of C-type entry.
                fsrc.PutBytes(second);
                fsrc.PutBytes(EoleolBuf);
            }

            return;
        }

        /// <summary>
        /// Returns the two uppercase ASCII hex digits of a byte, high nibble first: 200 (0xC8)
        /// gives 'C' then '8'.
        /// </summary>
        private byte[] ConvertHexDigit(byte digit)
        {
            byte[] returnBytes = new byte[2];
            if ((digit >> 4) < 10)
                returnBytes[0] = (byte)((int)(byte)'0' + (digit >> 4));
            else
                returnBytes[0] = (byte)((int)(byte)'A' + (digit >> 4) - 10);

            if ((digit & 0x0F) < 10)
                returnBytes[1] = (byte)((int)(byte)'0' + (digit & 0x0F));
            else
                returnBytes[1] = (byte)((int)(byte)'A' + (digit & 0x0F) - 10);
            return returnBytes;
        }

        /// <summary>
        /// Case-insensitive equality through ToLower on both sides, so "None" matches "none";
        /// ToLower follows the current culture.
        /// </summary>
        private static bool Comparestrings(string word1, string word2)
        {
            bool retVal = false;
            String font1 = word1.ToLower();
            String font2 = word2.ToLower();

            if (font1.CompareTo(font2) == 0)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// Writes one quoted line per image row with TableEntries[index].Symbol for each pixel and
        /// closes the array with "};". It relies on WriteHeader having filled colors.TableEntries,
        /// and each pixel value must be below TableSize to index it.
        /// </summary>
        private void WriteXpm(ImGearRasterPage src, VDB fsrc, XY inf, XpmHeaderInfo colors)
        {
            int width = src.DIB.Width;
            // RowSize is the 32-bit-aligned byte count of a 1-bit row, e.g. 4 bytes for width 10;
            // dest is used only by the 1-bit case.
            int RowSize = GetAlign32(src.DIB.Width, 1);
            byte[] dest = new byte[RowSize];

            ImGearArrayRef source;
            byte[] ColorMap = null;

            for (int i = 0; i < src.DIB.Height; i++)
            {
                source = inf.K(src.DIB, i, inf);
                // The case is the product of inf.C.Length and inf.C[0]; for 1 the row content is
                // an int array that goes through GDB.S into dest, and for 2 to 8 the byte content
                // is read directly.
                switch (inf.C.Length * inf.C[0])
                {
                    case 1:
                        GDB.S((int[])source.Content,
                                           dest,
                                           source.Offset,
                                           RowSize);
                        ColorMap = dest;
                        break;

                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        ColorMap = (byte[])source.Content;
                        break;
                }

                fsrc.PutBytes(IBB.GetBytesFromAsciiString(QUOTE));

                for (int j = 0; j < width; j++)
                {
                    byte val = 0;
                    switch (inf.C.Length * inf.C[0])
                    {
                        case 1:
                            // 1-bit rows: pixel j is bit 7 - j % 8 of byte j / 8, most significant
                            // first; for j = 10 that is byte 1 shifted right by 5.
                            val = ColorMap[source.Offset + (j / 8)];
                            val = (byte)((val >> (7 - (j % 8))) & 0x01);
                            break;

                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                            // Other depths are read as one byte per pixel at source.Offset + j.
                            val = ColorMap[source.Offset + j];
                            break;

                        // A product of 24 gives index 0 for every pixel.
                        case 24:
                            val = (byte)0;
                            break;
                    }

                    fsrc.PutBytes(IBB.GetBytesFromAsciiString(colors.TableEntries[val].Symbol));
                }

                // Every row but the last ends with the MOB.GetString(8446) text also used after
                // the header lines; the last row gets only a closing quote before the "};" that
                // ends the array.
                if (i != src.DIB.Height - 1)
                    fsrc.PutBytes(IBB.GetBytesFromAsciiString(MOB.GetString(8446)));
                else
                    fsrc.PutBytes(IBB.GetBytesFromAsciiString(QUOTE));

                fsrc.PutBytes(EoleolBuf);
            }

            fsrc.PutBytes(IBB.GetBytesFromAsciiString("};"));

            return;
        }

        public override void EQ(ImGearRasterPage page, VDB dest, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
        {
            // The info from base.GQ is disposed when the using block ends; a null result throws
            // COMPRESSION_NOT_SUPPORTED with the format and compression as arguments.
            using (XY info = base.GQ(page, options, compression, saveOptions))
            {
                if (info == null)
                    ImGearException.ThrowError(ImGearErrorCodes.COMPRESSION_NOT_SUPPORTED, MOB.GetString(31), (int)ImGearFormats.XPM, (int)compression);

                // A fresh XpmHeaderInfo carries the symbol table from WriteHeader to WriteXpm, so
                // the header must be written first.
                XpmHeaderInfo colors = new XpmHeaderInfo();
                WriteHeader(page, dest, info, colors);
                WriteXpm(page, dest, info, colors);
            }
        }

        /// <summary>
        /// Creates the page from the parsed header and picks the row setter TP will call: TableSize
        /// up to 2 gives a 1-bit indexed page with SetTrueColorRaster, up to 256 an indexed page of
        /// BitDepth bits with SetGray8Raster, and larger tables an 8-8-8 RGB page with
        /// SetBilevelRaster.
        /// </summary>
        public override ImGearRasterPage UP(IY info)
        {
            XpmHeaderInfo ImageInfo = (XpmHeaderInfo)info;
            ImGearRasterPage pImage = null;

            int[] channelDepths = new int[1];
            channelDepths[0] = 1;
            // The Alpha color space and 1-bit depth set here are replaced in each of the three
            // branches below.
            ImGearColorSpace ImageColor = new ImGearColorSpace(ImGearColorSpaceIDs.Alpha);

            if (ImageInfo.TableSize <= 2)                       // monoType format
            {
                channelDepths = new int[1];
                channelDepths[0] = 1;
                ImageColor = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                ImageInfo.SetRasterMethod = new XpmAccessRasterMethod(SetTrueColorRaster);
            }
            else
            {
                if (ImageInfo.TableSize <= 256)                // indexed format
                {
                    channelDepths = new int[1];
                    // BitDepth comes from BuildColorTable: 5 colors give 3 bits, 256 colors give
                    // 8.
                    channelDepths[0] = ImageInfo.BitDepth;
                    ImageColor = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                    ImageInfo.SetRasterMethod = new XpmAccessRasterMethod(SetGray8Raster);
                }
                else
                {
                    channelDepths = new int[3];
                    channelDepths[0] = channelDepths[1] = channelDepths[2] = 8;
                    ImageColor = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                    ImageInfo.SetRasterMethod = new XpmAccessRasterMethod(SetBilevelRaster);
                }
            }
            pImage = new ImGearRasterPage(ImageInfo.Width,
                ImageInfo.Height,
                ImageColor,
                channelDepths,
                false);
            // define the transparency.

            if (ImageColor.Value == ImGearColorSpaceIDs.I)
                if (ImageInfo.CLRTable != null)
                {
                    // For indexed pages, any entry whose ColorDef is "none" in any letter case
                    // sets the page transparency to that entry's color, which BuildColorTable
                    // tries to move to a color no other entry uses; if several entries are "none",
                    // the last one wins.
                    for (int j = 0; j < ImageInfo.TableSize && j < ImageInfo.CLRTable.Length; ++j)
                    {
                        // test to see if None is the specified color
                        if (ImageInfo.TableEntries[j].ColorDef != null)
                        {
                            if ((Comparestrings(ImageInfo.TableEntries[j].ColorDef, NONE)))
                            {
                                pImage.Transparency = new ImGearTransparency(ImageInfo.TableEntries[j].ColormapEntry.Red,
                                                            ImageInfo.TableEntries[j].ColormapEntry.Green,
                                                            ImageInfo.TableEntries[j].ColormapEntry.Blue);
                            }
                        }
                    }
                }
            // Resolution is the 300 dpi default from the XpmHeaderInfo constructor, which
            // ReadHeader leaves as it is, and MetadataTree is null unless RP was asked for
            // metadata.
            pImage.DIB.ImageResolution = ImageInfo.Resolution;
            pImage.Metadata.Child = (ImGearMetadataNode)ImageInfo.MetadataTree;
            return pImage;
        }

        /// <summary>
        /// Slides a window of str.Length bytes through fsrc from its current position and reports
        /// whether str appears. defaultVal is a byte budget, where 0 means no budget and the search
        /// runs until Position reaches Length - 1. After fsrc.MB is called with headBuf, offset 1
        /// and Length - 1, each pass shifts the window left by one, appends the next byte and
        /// compares ordinally.
        /// </summary>
        public static bool IsXpmHeader(VDB fsrc, string str, int defaultVal)
        {
            int toRead = defaultVal;              // how many bytes we work with.
            bool bRes = false;
            byte[] headBuf = new byte[str.Length];
            bool mode = (toRead == 0 ? false : true);
            fsrc.MB(headBuf, 1, headBuf.Length - 1);
            // The Length - 1 bytes given to MB are charged to the budget first: for "#define" (7
            // bytes) and a budget of 250, 6 are charged and 244 single-byte steps remain.
            if (mode == true)
                toRead -= (headBuf.Length - 1);
            do
            {
                for (int i = 0; i < headBuf.Length - 1; ++i)
                    headBuf[i] = headBuf[i + 1];
                headBuf[headBuf.Length - 1] = fsrc.GetByte();
                if (String.CompareOrdinal(
                        IBB.GetStringFromByteArray(str.Length, headBuf, 0),
                        str) == 0)
                {
                    bRes = true;
                }
                // The budget check comes after the comparison, so a match on the last budgeted
                // byte still returns true; the stream is left just after the match, so a second
                // call continues from there.
                if (mode == true)
                {
                    toRead--;
                    if (toRead == 0) break;
                }
                if (bRes == true)
                    break;
            }
            while (fsrc.Position < fsrc.Length - 1);
            return bRes;
        }
        ////////////////////////////////////////////////////////////////////
        // Verifies that the buffer contains an XPM file

        public override bool JP(VDB src)
        {
            bool bRes = false;
            int toRead = 7;              // how many bytes we work with.            

            byte[] copiedBuf = new byte[toRead];

            RAB.O(copiedBuf, (byte)0);

            if (src.Length > toRead)
            {
                copiedBuf = src.GetBytes(toRead);
                if (copiedBuf[0] == '/'
                    && copiedBuf[1] == '*'
                    && copiedBuf[2] == ' '
                    && copiedBuf[3] == 'X'
                    && copiedBuf[4] == 'P'
                    && copiedBuf[5] == 'M')
                {
                    bRes = true;
                }
                else if (copiedBuf[0] == '!'
                    && copiedBuf[1] == ' '
                    && copiedBuf[2] == 'X'
                    && copiedBuf[3] == 'P'
                    && copiedBuf[4] == 'M')
                {
                    bRes = true;
                }
                else
                    if (copiedBuf[0] == '#'
                        && copiedBuf[1] == 'd'
                        && copiedBuf[2] == 'e'
                        && copiedBuf[3] == 'f'
                        && copiedBuf[4] == 'i'
                        && copiedBuf[5] == 'n'
                        && copiedBuf[6] == 'e')
                {
                    // Rewinds so the first search finds the "#define" just read; the search for
                    // MOB.GetString(8551) then starts where the first stopped and must succeed
                    // within its own 250 bytes.
                    long currentIdx = src.Seek(0, RDB.Begin);

                    String dw1 = DEFINE;
                    String dw2 = MOB.GetString(8551);
                    if (IsXpmHeader(src, dw1, 250)
                        && IsXpmHeader(src, dw2, 250))
                    {
                        bRes = true;
                    }
                }
            }
            return bRes;
        }
        //////////////////////////////////////////////////////////////
        ///////
        public override IY RP(VDB src, int pageIndex, bool getMetadata, BY options)
        {
            // ReadHeader seeks to the start itself, so the stream position on entry does not
            // matter; the metadata tree is created only when getMetadata is true.
            XpmHeaderInfo info = new XpmHeaderInfo();
            info.ReadHeader(src);
            if (getMetadata)
                info.MetadataTree = new ImGearMetadataTree(ImGearMetadataFormats.XPM, (int)ImGearFormats.XPM);
            return (info);
        }

        /// <summary>
        /// Splits on quote, space, comma and tab and drops the empty pieces that adjacent
        /// delimiters leave, so the line "16 16 2 1", with its quotes and trailing comma, yields
        /// 16, 16, 2 and 1. The first loop counts the non-empty pieces to size the result, and the
        /// second copies them in order.
        /// </summary>
        private static String[] SplitString(String source)
        {
            char[] delimeters = TOKEN_DELIM.ToCharArray();
            String[] strArray = source.Split(delimeters);
            int wordsNum = 0;
            for (int j = 0; j < strArray.Length; j++)
                if (strArray[j].Length > 0)
                    wordsNum++;

            String[] sArray = new String[wordsNum];
            int n = 0, k = 0;
            while (n < strArray.Length)
            {
                if (strArray[n].Length > 0)
                    sArray[k++] = strArray[n];
                n++;
            }

            return sArray;
        }

        /// <summary>
        /// Bytes in a row of count pixels at bitsPerPixel bits, rounded up to a multiple of 4
        /// bytes: 10 pixels at 1 bit gives (10 + 31) &amp; ~31 = 32 bits = 4 bytes, at 8 bits 111
        /// &amp; ~31 = 96 bits = 12 bytes, and 5 pixels at 24 bits give 16 bytes.
        /// </summary>
        private static int GetAlign32(int count, int bitsPerPixel)
        {
            return ((((count * bitsPerPixel) + 31) & (~31)) >> 3);
        }

        /// <summary>
        /// Row setter that UP picks for tables of at most 2 entries, where TP has packed one bit
        /// per pixel, most significant first. GDB.O(DIB.Width) gives the int row that GDB.R fills
        /// from buffer, and GDB.P's result on it replaces row rastNum in DIB.D.
        /// </summary>
        private void SetTrueColorRaster(ImGearRasterPage raster, int rastNum, byte[] buffer)
        {
            KBB DIB = (KBB)raster.DIB;

            int[] OneLine = GDB.O(DIB.Width);

            GDB.R(buffer, 0, OneLine, DIB.Width);

            DIB.D[rastNum] = GDB.P(OneLine);
        }

        /// <summary>
        /// Row setter for tables of 3 to 256 entries: it copies the whole padded buffer, one index
        /// byte per pixel, into row rastNum from its Offset, so that row must have room for
        /// buffer.Length bytes.
        /// </summary>
        private void SetGray8Raster(ImGearRasterPage raster, int rastNum, byte[] buffer)
        {
            ImGearArrayRef destRef = ((LBB)raster.DIB).GetRaster(rastNum);

            byte[] dest = (byte[])destRef.Content;

            for (int i = 0; i < buffer.Length; ++i)
                dest[destRef.Offset + i] = buffer[i];
        }

        /// <summary>
        /// Row setter for tables of more than 256 entries, where TP writes three bytes per pixel in
        /// blue, green, red order; after the same byte copy as SetGray8Raster, Palettes.BitPacker.A
        /// is applied to the row with its offset and DIB.Width.
        /// </summary>
        private void SetBilevelRaster(ImGearRasterPage raster, int rastNum, byte[] buffer)
        {
            LBB DIB = (LBB)raster.DIB;

            ImGearArrayRef destRef = DIB.GetRaster(rastNum);

            byte[] dest = (byte[])destRef.Content;

            for (int i = 0; i < buffer.Length; ++i)
                dest[destRef.Offset + i] = buffer[i];

            Palettes.BitPacker.A(dest, destRef.Offset, DIB.Width);
        }

        /// <summary>
        /// Finds the first table entry whose Symbol starts with the pixel's characters (IndexOf ==
        /// 0), which for equal lengths is plain equality. If none matches, a default entry with
        /// Count 0 and a zero color is returned, so an unknown symbol becomes palette index 0 or
        /// black.
        /// </summary>
        public NameMapEntry GetModeColor(byte[] theBuf, XpmHeaderInfo inf)
        {
            NameMapEntry pMap = default(NameMapEntry);
            pMap.Count = 0;

            String inString = IBB.GetStringFromByteArray(theBuf.Length,
                                                          theBuf,
                                                          0);

            // Compare the symbols.
            for (int i = 0; i < inf.TableSize; i++)
            {
                if (inf.TableEntries[i].Symbol.IndexOf(inString) == 0)
                {
                    return inf.TableEntries[i];
                }
            }
            return pMap;
        }

        /// <summary>
        /// Decodes every pixel row: each row is a quoted run of Width symbols of TableRank
        /// characters, each symbol is mapped through GetModeColor, and the filled buffer goes to
        /// InfoHeader.SetRasterMethod, which UP must already have set on the same info.
        /// </summary>
        public override void TP(ImGearRasterPage page, VDB src, IY info)
        {
            NameMapEntry modeInf = default(NameMapEntry);
            String editLine;

            XpmHeaderInfo InfoHeader = (XpmHeaderInfo)info;
            // The buffer follows the page layout, with 1 bit per pixel for 1-bit pages and
            // otherwise 8 bits per channel, e.g. an RGB page 5 pixels wide needs GetAlign32(5, 24)
            // = 16 bytes.
            int bitsPerChannel = (page.DIB.ChannelDepths[0] == 1) ? 1 : 8;
            byte[] buffer = new byte[GetAlign32(page.DIB.Width, bitsPerChannel * page.DIB.ChannelCount)];

            // In ModeXpm2, rows carry one more byte per symbol than TableRank.
            int iSymbolByteSize = (InfoHeader.Mode == ModeType.ModeXpm2 ? InfoHeader.TableRank + 1 : InfoHeader.TableRank);

            int pixelSpaces = iSymbolByteSize;
            byte[] pixel = new byte[pixelSpaces];
            byte[] lastBuf = new byte[pixelSpaces];
            // A zero first byte in lastBuf marks that no previous symbol is cached yet.
            RAB.O(lastBuf, (byte)0);

            modeInf.Count = 0;
            modeInf.ColormapEntry = default(ImGearRGBQuad);

            // jump to the beginning of the string
            if (InfoHeader.Mode == ModeType.ModeXpm1)
            {
                do
                {
                    editLine = GetConvertLine(src);
                } while (editLine.IndexOf(STATIC_TYPE) == 0);
            }

            // The first row may follow a comment block or empty lines, so it is read with
            // GetBufferEntry; later rows come from GetBytesFromTextLine.
            string headerEditLine = GetBufferEntry(src);

            while (headerEditLine.Length == 0)
                headerEditLine = GetBufferEntry(src);

            byte[] theBuf = IBB.GetBytesFromAsciiString(headerEditLine);

            // for each of the lines in the image run
            for (int h = 0; h < page.DIB.Height; h++)
            {
                int lIdx = 0;
                if (h > 0)
                    theBuf = GetBytesFromTextLine(src);

                // Outside ModeXpm2 every row must start with a quote, otherwise INTERNAL_ERROR is
                // thrown; lIdx = 1 skips that quote.
                if (InfoHeader.Mode != ModeType.ModeXpm2)
                    if (theBuf[0] != (IBB.GetBytesFromAsciiString(QUOTE))[0])
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, "Internal error.");
                    }
                    else
                        lIdx = 1;

                int lLastCol;
                int lBytesInLastRow = 0;

                lLastCol = 0;

                // the row must hold a symbol for every pixel
                if (theBuf.Length < lIdx + (long)page.DIB.Width * pixelSpaces)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13175));

                // clear the raster
                RAB.O(buffer, (byte)0);

                // loop around the whole width of the image
                for (int x = 0; x < page.DIB.Width; ++x)
                {
                    // put the bytes of pixel info into a string
                    for (int i = 0; i < pixelSpaces; i++)
                    {
                        pixel[i] = theBuf[lIdx + (x * pixelSpaces) + i];
                    }

                    bool bIsMatched;
                    bIsMatched = true;

                    // When this symbol equals the previous pixel's symbol, the earlier modeInf is
                    // reused and GetModeColor's linear search is skipped.
                    if (lastBuf[0] != 0)
                        for (int i = 0; i < lastBuf.Length && bIsMatched; ++i)
                        {
                            if (lastBuf[i] != pixel[i])
                                bIsMatched = false;
                        }
                    else
                        bIsMatched = false;

                    if (!bIsMatched)
                        modeInf = GetModeColor(pixel, InfoHeader);

                    switch (page.DIB.ColorSpace.Value)
                    {
                        case ImGearColorSpaceIDs.I:
                            switch (page.DIB.ChannelDepths[0])
                            {
                                case 1:
                                    // lLastCol counts the bits used in the current byte and moves
                                    // to the next byte after 8; Count (0 or 1 for these tables)
                                    // goes to bit 7 - lLastCol, so pixel 0 with Count 1 sets 0x80
                                    // and pixel 9 lands in byte 1 at 0x40.
                                    if (lLastCol >= 8)
                                    {
                                        lLastCol = 0;
                                        lBytesInLastRow++;
                                    }
                                    buffer[lBytesInLastRow] = (byte)(buffer[lBytesInLastRow] |
                                       ((modeInf.Count << (7 - lLastCol))));
                                    lLastCol++;
                                    break;

                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                    // Here the symbol is looked up again even when it matched the
                                    // cached one; Count, the palette index that BuildColorTable
                                    // assigned, is stored as one byte per pixel.
                                    modeInf = GetModeColor(pixel, InfoHeader);
                                    buffer[x] = (byte)modeInf.Count;
                                    break;
                            }
                            break;

                        case ImGearColorSpaceIDs.RGB:
                            // RGB pages take the entry's parsed color, stored as blue, green, red
                            // in three bytes per pixel.
                            buffer[x * 3 + 0] = modeInf.ColormapEntry.Blue;
                            buffer[x * 3 + 1] = modeInf.ColormapEntry.Green;
                            buffer[x * 3 + 2] = modeInf.ColormapEntry.Red;
                            break;
                    }

                    // Remember the last pixel symbol.
                    for (int i = 0; i < lastBuf.Length; ++i)
                        lastBuf[i] = pixel[i];
                }

                // Hands row h to the setter that UP chose for this page.
                InfoHeader.SetRasterMethod(page, h, buffer);
            }
        }

        /// <summary>
        /// One row of s_ColorNames, a color name with its RGB; ParseColorEntry matches the name
        /// case-insensitively and WriteHeader matches the RGB exactly.
        /// </summary>
        public class ColorName
        {
            public String Key;
            public RgbTriple Value;

            public ColorName(String _key, byte r, byte g, byte b)
            {
                Key = _key;
                // Value is a struct field of this object, so its bytes are set in place.
                Value.Red   = r;
                Value.Green = g;
                Value.Blue  = b;
            }
        }

        /// <summary>
        /// Header state passed from RP to UP and TP: image size, characters per pixel (TableRank),
        /// color count (TableSize), the symbol table, the palette and the row setter chosen by UP.
        /// </summary>
        public class XpmHeaderInfo : IY
        {
            // the header's palette and metadata tree under the names this filter uses
            public ImGearRGBQuad[] CLRTable { get { return CL; } set { CL = value; } }
            public ImGearMetadataTree MetadataTree { get { return AL; } set { AL = value; } }
            public int Width;
            public int Height;
            public int HotSpotX;
            public int HotSpotY;
            /// <summary>
            /// Characters per pixel symbol; it is read as a byte, so Convert.ToByte throws
            /// OverflowException for header values above 255.
            /// </summary>
            public byte TableRank;
            /// <summary>
            /// Color count from the header; ReadColormap rejects negative values and values larger
            /// than the stream length.
            /// </summary>
            public int TableSize;
            public NameMapEntry[] TableEntries;
            public XpmAccessRasterMethod SetRasterMethod;
            /// <summary>
            /// Bits per palette index, set by BuildColorTable, which runs only when TableSize is at
            /// most 256.
            /// </summary>
            public int BitDepth;
            public bool HasExtensions;
            public ModeType Mode;
            public ImGearResolution Resolution;
            public ColorKeysType ColorKey = ColorKeysType.KeyUnknown;

            /// <summary>
            /// Resolution defaults to 300 by 300 per inch.
            /// </summary>
            public XpmHeaderInfo()
            {
                Resolution = default(ImGearResolution);
                Resolution.Units = ImGearResolutionUnits.INCHES;
                Resolution.XNumerator = Resolution.YNumerator = 300;
                Resolution.XDenominator = Resolution.YDenominator = 1;
            }

            // Builds a number from all digits of the line.
            private int ParseNumber(string line)
            {
                int value = 0;
                string digit;
                foreach (char ch in line.ToCharArray())
                {
                    if (char.IsDigit(ch))
                    {
                        digit = ch.ToString();
                        value = value * 10 + Convert.ToInt32(digit);
                    }
                }
                return value;
            }

            private void ReadDefineHeader(VDB src)
            {
                // Reads consecutive lines containing "#define" and stops at the first line without
                // it, which is consumed. A name counts only when found past index 7; HEIGHT is
                // "heigh", so it also matches "height", and a line that matches width is not
                // tested for height.
                string line = GetConvertLine(src);
                while (line.IndexOf(DEFINE) != -1)
                {
                    if (line.IndexOf(WIDTH) > DEFINE.Length)
                        Width = ParseNumber(line);
                    else if (line.IndexOf(HEIGHT) > DEFINE.Length)
                        Height = ParseNumber(line);

                    if (line.IndexOf(NCOLORS) > DEFINE.Length)
                        TableSize = ParseNumber(line);

                    if (line.IndexOf(CHILD) > DEFINE.Length)
                        TableRank = (byte)ParseNumber(line);

                    line = GetConvertLine(src);
                }
            }

            private ColorKeysType GetColorKey(string key)
            {
                // The key is lowercased before comparison, so "C" and "c" both give KeyColor; keys
                // not in modeString give KeyUnknown.
                ColorKeysType result = ColorKeysType.KeyUnknown;
                for (int i = 0; i < modeString.Length; i++)
                {
                    if (modeString[i].CompareTo(key.ToLower()) == 0)
                    {
                        result = (ColorKeysType)i;
                        break;
                    }
                }
                return result;
            }

            private void ParseColorEntry(int index, string[] tokens)
            {
                // Resets the entry, then reads the tokens as key/value pairs at even and odd
                // positions; the three index fields start at 256, outside the 0 and 1 that an "m"
                // key sets.
                TableEntries[index].MonoIndex = 256;
                TableEntries[index].GrayIndex = 256;
                TableEntries[index].Gray4Index = 256;
                TableEntries[index].ColormapEntry = default(ImGearRGBQuad);
                TableEntries[index].HasColor = false;
                TableEntries[index].ColorDef = null;

                for (int i = 0; i < tokens.Length; i += 2)
                {
                    switch (GetColorKey(tokens[i]))
                    {
                        // Gray keys are accepted and their values ignored.
                        case ColorKeysType.KeyGray4:
                        case ColorKeysType.KeyGray:
                            break;

                        case ColorKeysType.KeySymbol:
                            TableEntries[index].ColorDef = tokens[i + 1];
                            break;

                        case ColorKeysType.KeyColor:
                            // Named colors match case-insensitively and only at equal length, and
                            // the first table hit is taken.
                            bool notFound = true;
                            TableEntries[index].HasColor = true;
                            for (int j = 0; j < s_ColorNames.Length && notFound; j++)
                            {
                                if (tokens[i + 1].Length == s_ColorNames[j].Key.Length
                                    && Comparestrings(tokens[i + 1], s_ColorNames[j].Key))
                                {
                                    TableEntries[index].ColormapEntry.Red = s_ColorNames[j].Value.Red;
                                    TableEntries[index].ColormapEntry.Green = s_ColorNames[j].Value.Green;
                                    TableEntries[index].ColormapEntry.Blue = s_ColorNames[j].Value.Blue;
                                    notFound = false;
                                }
                            }

                            if (notFound)
                            {
                                char[] chars = tokens[i + 1].ToCharArray();
                                // Unknown names that do not start with '#', or have 3 characters
                                // or fewer, leave the color at zero; this break leaves the switch,
                                // not the token loop.
                                if (chars[0] != '#' || tokens[i + 1].Length <= 3)
                                    break;

                                // #RGB (4 characters): each digit becomes a high nibble through
                                // GetHexByte with a space, so "#F80" gives 0xF0, 0x80, 0x00.
                                if (chars.Length < 5)
                                {
                                    TableEntries[index].ColormapEntry.Red = GetHexByte(chars[1], ' ');
                                    TableEntries[index].ColormapEntry.Green = GetHexByte(chars[2], ' ');
                                    TableEntries[index].ColormapEntry.Blue = GetHexByte(chars[3], ' ');
                                }
                                else if (chars.Length < 13)
                                {
                                    // #RRGGBB: two digits per channel, from positions 1 to 6.
                                    TableEntries[index].ColormapEntry.Red = GetHexByte(chars[1], chars[2]);
                                    TableEntries[index].ColormapEntry.Green = GetHexByte(chars[3], chars[4]);
                                    TableEntries[index].ColormapEntry.Blue = GetHexByte(chars[5], chars[6]);
                                }
                                else
                                {
                                    // 13 or more characters, as in #RRRRGGGGBBBB: only the first
                                    // two digits of each four-digit group are used, so
                                    // "#FFFF80800000" gives 0xFF, 0x80, 0x00.
                                    TableEntries[index].ColormapEntry.Red = GetHexByte(chars[1], chars[2]);
                                    TableEntries[index].ColormapEntry.Green = GetHexByte(chars[5], chars[6]);
                                    TableEntries[index].ColormapEntry.Blue = GetHexByte(chars[9], chars[10]);
                                }
                            }
                            else if (Comparestrings(NONE, tokens[i + 1]) && TableEntries[index].ColorDef == null)
                            {
                                TableEntries[index].ColorDef = tokens[i + 1];
                            }
                            break;

                        case ColorKeysType.KeyMono:
                            // Mono values compare case-sensitively: "white" sets MonoIndex 1,
                            // "black" and "none" set 0, and anything else leaves 256.
                            if (WHITE.CompareTo(tokens[i + 1]) == 0)
                                TableEntries[index].MonoIndex = 1;
                            else if (BLACK.CompareTo(tokens[i + 1]) == 0)
                                TableEntries[index].MonoIndex = 0;
                            else if (NONE.CompareTo(tokens[i + 1]) == 0)
                                TableEntries[index].MonoIndex = 0;
                            break;

                        case ColorKeysType.KeyUnknown:
                            ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13175));
                            break;
                    }
                }
            }

            /// <summary>
            /// Reads TableSize color lines, each a quote, TableRank symbol characters, key/value
            /// tokens, a closing quote and a comma, and builds the palette when there are at most
            /// 256 colors.
            /// </summary>
            private void ReadColormap(VDB src)
            {
                // Every color entry takes at least one line of the file.
                if (TableSize < 0 || TableSize > src.Length)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13175));

                TableEntries = new NameMapEntry[TableSize];
                // The first line may follow a comment block; later lines are read raw, and lines
                // under 3 characters, such as the empty line after a CR LF pair, are replaced by
                // the next entry.
                string line = GetBufferEntry(src);

                for (int c = 0; c < TableSize; c++)
                {
                    if (c > 0)
                        line = GetConvertLine(src);

                    while (line.Length < 3)
                        line = GetBufferEntry(src);

                    char[] chars = line.ToCharArray();
                    // Each color line must start with a quote and end with a comma, otherwise
                    // INVALID_FILE_FORMAT is thrown.
                    if (chars[0] != '"' || chars[chars.Length - 1] != ',')
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13175));

                    // With TableRank 1, the line "a c #FF0000" with its quotes and trailing comma
                    // gives Symbol "a", and the rest " c #FF0000" plus quote and comma splits into
                    // c and #FF0000; symbols may contain spaces, like the padded numbers
                    // WriteHeader writes.
                    TableEntries[c].Symbol = GetSubString(line, 1, TableRank);
                    line = GetSubString(line, 1 + TableRank, line.Length - 1 - TableRank);
                    string[] tokens = SplitString(line);
                    ParseColorEntry(c, tokens);
                }

                // Larger tables get no palette and no Count values, and UP then makes an RGB page.
                if (TableSize <= 256)
                    BuildColorTable();
            }

            public void BuildColorTable()
            {
                // BitDepth is the smallest power-of-two exponent covering TableSize, and CLRTable
                // gets 2^BitDepth slots: 5 colors give 8 slots and 3 bits, 1 color gives 1 slot
                // and 0 bits.
                BitDepth = 0;
                int colorCount = 1;
                while (colorCount < TableSize)
                {
                    colorCount *= 2;
                    BitDepth++;
                }
                CLRTable = new ImGearRGBQuad[colorCount];

                RgbTriple transparent;
                transparent.Blue = 0;
                transparent.Red = transparent.Green = 0;
                bool hasTransparent = false;
                int d;

                // Count records each entry's palette index, which TP uses as the pixel value; the
                // last "none" entry's parsed color becomes the first candidate for the transparent
                // color.
                for (d = 0; d < TableSize; d++)
                {
                    TableEntries[d].Count = d;
                    if (TableEntries[d].ColorDef != null)
                    {
                        if (Comparestrings(TableEntries[d].ColorDef, NONE))
                        {
                            hasTransparent = true;
                            transparent.Red = TableEntries[d].ColormapEntry.Red;
                            transparent.Green = TableEntries[d].ColormapEntry.Green;
                            transparent.Blue = TableEntries[d].ColormapEntry.Blue;
                        }
                    }
                }

                if (hasTransparent)
                {
                    // Look for a color not used by the image.
                    for (int f = 0; f < 256; f++)
                    {
                        RgbTriple candidate = transparent;
                        int red = transparent.Red + f;
                        if (red >= 256)
                        {
                            candidate.Red = 0;
                            candidate.Green++;
                        }
                        else
                            candidate.Red = (byte)red;

                        for (d = 0; d < TableSize; d++)
                        {
                            if (TableEntries[d].ColormapEntry.Red == candidate.Red
                                && TableEntries[d].ColormapEntry.Green == candidate.Green
                                && TableEntries[d].ColormapEntry.Blue == candidate.Blue)
                                break;
                        }

                        if (d == TableSize)
                        {
                            transparent = candidate;
                            break;
                        }
                    }

                    // Every none entry is recolored to the chosen color, and UP later marks that
                    // entry's color as the page transparency.
                    for (d = 0; d < TableSize; d++)
                    {
                        if (TableEntries[d].ColorDef != null)
                        {
                            if (Comparestrings(TableEntries[d].ColorDef, NONE))
                            {
                                TableEntries[d].ColormapEntry.Red = transparent.Red;
                                TableEntries[d].ColormapEntry.Green = transparent.Green;
                                TableEntries[d].ColormapEntry.Blue = transparent.Blue;
                            }
                        }
                    }
                }

                // Palette slots get the parsed color for entries with a "c" key, white for mono
                // "white" and black otherwise; slots past TableSize up to the power of two keep
                // their default zero value.
                for (d = 0; d < TableEntries.Length; d++)
                {
                    if (TableEntries[d].HasColor)
                    {
                        CLRTable[d].Red = TableEntries[d].ColormapEntry.Red;
                        CLRTable[d].Green = TableEntries[d].ColormapEntry.Green;
                        CLRTable[d].Blue = TableEntries[d].ColormapEntry.Blue;
                        CLRTable[d].Reserved = (byte)0;
                    }
                    else if (TableEntries[d].MonoIndex == 1)
                    {
                        CLRTable[d].Red = (byte)255;
                        CLRTable[d].Green = (byte)255;
                        CLRTable[d].Blue = (byte)255;
                        CLRTable[d].Reserved = (byte)0;
                    }
                    else
                    {
                        CLRTable[d].Red = (byte)0;
                        CLRTable[d].Green = (byte)0;
                        CLRTable[d].Blue = (byte)0;
                        CLRTable[d].Reserved = (byte)0;
                    }
                }
            }

            public void ReadHeader(VDB src)
            {
                // Identifies the mode from the exact first line, then parses the values line and
                // color table for ModeXpm, the #define lines for ModeXpm1 and no fields for
                // ModeXpm2, and finally checks the size.
                src.Seek(0, RDB.Begin);
                string line = GetConvertLine(src);

                if (PPM_HEADER.CompareTo(line) == 0)
                    Mode = ModeType.ModeXpm;
                else if (PPM_HEADER_C.CompareTo(line) == 0)
                    Mode = ModeType.ModeXpm;
                else if (PPM_HEADER2.CompareTo(line) == 0)
                    Mode = ModeType.ModeXpm2;
                else
                    Mode = ModeType.ModeXpm1;

                switch (Mode)
                {
                    case ModeType.ModeXpm1:
                        ReadDefineHeader(src);
                        break;

                    case ModeType.ModeXpm:
                        HasExtensions = false;
                        HotSpotX = HotSpotY = 0;

                        // Skips ahead to the first line containing "static"; the values line is
                        // then the next line with a digit past its first character.
                        line = GetConvertLine(src);
                        while (line.IndexOf(STATIC_TYPE) == -1)
                            line = GetConvertLine(src);

                        line = GetLineInXpmHeader(src);
                        // Values are width, height and color count, then optionally characters per
                        // pixel, a hotspot X or XPMEXT, hotspot Y, and XPMEXT; Convert.ToInt32
                        // throws FormatException on non-numeric text.
                        string[] values = SplitString(line);
                        Width = Convert.ToInt32(values[0]);
                        Height = Convert.ToInt32(values[1]);
                        TableSize = Convert.ToInt32(values[2]);
                        if (values.Length > 3)
                            TableRank = Convert.ToByte(values[3]);
                        if (values.Length > 4)
                        {
                            if (Comparestrings(values[4], HEADER_MODE_STRING))
                                HasExtensions = true;
                            else
                                HotSpotX = Convert.ToInt32(values[4]);
                        }
                        if (values.Length > 5)
                            HotSpotY = Convert.ToInt32(values[5]);
                        if (values.Length > 6)
                        {
                            if (Comparestrings(values[6], HEADER_MODE_STRING))
                                HasExtensions = true;
                        }

                        ReadColormap(src);
                        break;

                    case ModeType.ModeXpm2:
                        break;
                }

                // Zero sizes are rejected, including ModeXpm2 where nothing set them. Each pixel
                // then needs TableRank bytes, so 100 by 100 pixels with 2 characters need a stream
                // of at least 20000 bytes; the long product keeps Width * Height from overflowing,
                // and TableRank 0 skips that check.
                if (Height <= 0 || Width <= 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13019));

                // The pixel rows hold TableRank characters per pixel.
                if (TableRank > 0 && (long)Width * Height > src.Length / TableRank)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.GetString(13019));
            }

            /// <summary>
            /// Always reports UNCOMPRESSED.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get { return ImGearCompressions.UNCOMPRESSED; }
            }
        }

        /// <summary>
        /// Carries no settings; PP creates it and GQ only checks the options' type against it.
        /// </summary>
        public class XpmOptions : BY
        {
            public XpmOptions()
            {
            }
        }

        /// <summary>
        /// Fields are in blue, green, red order, and the code here sets and reads them by name.
        /// </summary>
        public struct RgbTriple
        {
            public byte Blue;
            public byte Green;
            public byte Red;
        }

        /// <summary>
        /// One color-table entry, used by both reader and writer. ColorDef holds an "s" name or
        /// "none" when reading and the written color text when writing; MonoIndex is 0, 1, or 256
        /// when unset; HasColor marks a "c" key; Count is the palette index that BuildColorTable
        /// assigns and TP stores per pixel.
        /// </summary>
        public struct NameMapEntry
        {
            public string Symbol;
            public string ColorDef;
            public uint MonoIndex;
            public uint Gray4Index;
            public uint GrayIndex;
            public ImGearRGBQuad ColormapEntry;
            public bool HasColor;
            public int Count;
        }

        /// <summary>
        /// Signature of the three row setters UP picks from; TP calls it with the page, the row
        /// index and the filled row buffer.
        /// </summary>
        public delegate void XpmAccessRasterMethod(ImGearRasterPage page, int rastNum, byte[] raster);
    }
}
