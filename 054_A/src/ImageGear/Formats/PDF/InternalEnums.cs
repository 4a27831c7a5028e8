/*
 * Holds enumerations for PDF content elements, fonts, permissions, security, saving, page
 * selection and image compression. Many are bit sets without the [Flags] attribute that are
 * combined with casts and bitwise OR. Several members are aliases that share another member's
 * value. Some use zero or negative sentinels, which must be compared by equality rather than
 * masked.
 */
namespace ImageGear.Formats.PDF
{
    public enum ImGearPDETextFlags : int
    {
        RUN = 1,
        CHAR = 2,
        PAGE_SPACE = 4,
        GET_BOUNDS = 8,
        /// <summary>
        /// TEXT_RUN and NewRun both alias RUN (1), so any of the three names sets the same bit.
        /// </summary>
        TEXT_RUN = RUN,
        NewRun = RUN,
        // the exact bounds of the glyphs rather than of the font's box
        ExactBBox = 16,
    }

    public enum ImGearPDEImageAttrFlags : int
    {
        EXTERNAL = 1,
        MASK = 2,
        INTERPOLATE = 4,
        HAVE_DECODE = 8,
        INDEXED = 16,
        MASKED_BY_POSITION = 32,
        MASKED_BY_COLOR = 64,
        /// <summary>
        /// External, IsIndexed and HAS_DECODE are aliases of the upper-case members with the same
        /// values, not extra bits.
        /// </summary>
        External = EXTERNAL,
        IsIndexed = INDEXED,
        HAS_DECODE = HAVE_DECODE,
    }

    public enum ImGearPDEFontCreateNeedFlags : int
    {
        /// <summary>
        /// These flags start at bit 16 (65536), so they can share an int with values that use only
        /// the low 16 bits.
        /// </summary>
        WIDTHS = 65536,
        TO_UNICODE = 131072,
        EMBED = 262144,
    }

    public enum ImGearPDEPathOpFlags : int
    {
        /// <summary>
        /// INVISIBLE is 0, so it is not a bit: a path with no paint flags equals INVISIBLE, and
        /// masking for it always gives 0.
        /// </summary>
        INVISIBLE = 0,
        STROKE = 1,
        FILL = 2,
        EO_FILL = 4,
    }

    public enum ImGearPDEGraphicStateWasSetFlags : int
    {
        /// <summary>
        /// Each of the twelve bits from 1 to 2048 marks one graphic-state field as set, so 1 | 4
        /// marks both fill and stroke colour spaces.
        /// </summary>
        FILL_CSPACE = 1,
        FILL_CVALUE = 2,
        STROKE_CSPACE = 4,
        STROKE_CVALUE = 8,
        DASH = 16,
        LINE_WIDTH = 32,
        MITER_LIMIT = 64,
        FLATNESS = 128,
        LINE_CAP = 256,
        LINE_JOIN = 512,
        RENDER_INTENT = 1024,
        EXT_GSTATE = 2048,
    }

    public enum ImGearPDESoftMaskCreateFlags : int
    {
        LUMINOSITY = 1,
        ALPHA = 2,
    }

    public enum ImGearPDEXGroupCreateFlags : int
    {
        TRANSPARENCY = 1,
    }

    public enum ImGearPDEPathElementType : int
    {
        MOVE_TO = 0,
        LINE_TO = 1,
        CURVE_TO = 2,
        CURVE_TO_V = 3,
        CURVE_TO_Y = 4,
        RECT = 5,
        CLOSE_PATH = 6,
    }

    public enum ImGearPDEPSAttrFlags : int
    {
        INLINE = 0,
    }

    public enum ImGearPDEContentFlags : uint
    {
        NOT_SET = 0,
        SET_CACHE_DEVICE = 1,
        SET_CHAR_WIDTH = 2,
        FORM_MATRIX = 4,
    }

    public enum ImGearPDEFontCreateFlags : int
    {
        /// <summary>
        /// -1 has every bit set in two's complement, so it overlaps every other flag; compare it
        /// with equality, never with a mask.
        /// </summary>
        CREATE_NOT_ALLOWED = -1,
        CREATE_EMBEDDED = 1,
        WILL_SUBSET = 2,
        DO_NOT_EMBED = 4,
        ENCODE_BY_GID = 8,
        DEFER_WIDTHS = 16,
        /// <summary>
        /// Same value as WILL_SUBSET (2), and Subset aliases it too, so these three names cannot be
        /// told apart in a stored value.
        /// </summary>
        CREATE_SUBSET = 2,
        CREATE_GID_OVERRIDE = 32,
        CREATE_TO_UNICODE = 64,
        CREATE_ALL_WIDTHS = 128,
        None = 0,
        Embed = CREATE_EMBEDDED,
        Subset = CREATE_SUBSET,
        EncodeByGID = ENCODE_BY_GID,
        ToUnicode = CREATE_TO_UNICODE,
        Widths = CREATE_ALL_WIDTHS,
    }

    public enum ImGearPDEFontFlags : int
    {
        FIXED_WIDTH = 1,
        SERIF = 2,
        PI = 4,
        SCRIPT = 8,
        /// <summary>
        /// Bit 16 is unnamed between SCRIPT (8) and STD_ENCODING (32), and the capital and bold
        /// flags start at bit 16 (65536).
        /// </summary>
        STD_ENCODING = 32,
        ITALIC = 64,
        ALL_CAP = 65536,
        SMALL_CAP = 131072,
        FORCE_BOLD = 262144,
    }

    public enum ImGearPDESysFontMatchFlags : int
    {
        NAME_AND_CHARSET = 1,
        FONT_TYPE = 2,
        WRITING_MODE = 4,
        None = 0,
    }

    public enum ImGearPDESysFontPackageType : int
    {
        UNKNOWN = 0,
        TYPE1 = 1,
        TRUETYPE = 2,
        CID = 3,
        ATC = 4,
        OCF = 5,
        OPENTYPE_CFF = 6,
        OPENTYPE_CID = 7,
        OPENTYPE_TT = 8,
    }

    public enum ImGearPDEInsertElement : int
    {
        /// <summary>
        /// BEFORE_FIRST (-1) and AFTER_LAST (int.MaxValue minus 1) are sentinel positions outside
        /// any real element index.
        /// </summary>
        BEFORE_FIRST = -1,

        AFTER_LAST = 2147483646,
    }

    public enum ImGearPDFDestinationType : int
    {
        INVALID = 0,
        EXPLICIT = 1,
        NAMED = 2,
    }

    public enum ImGearPDFFixedValues : int
    {
        /// <summary>
        /// Values are 16.16 fixed point with ONE = 65536, truncated or rounded to an integer. For
        /// example, HALF is 0.5 × 65536 = 32768, THIRD is 65536 / 3 = 21845.33, stored as 21845,
        /// and PI2 is 1.5708 × 65536 = 102943.7, stored as 102944.
        /// </summary>
        HUNDREDTH = 655,
        TENTH = 6553,
        SIXTEENTH = 4096,
        EIGHTH = 8192,
        TWELFTH = 5461,
        QUARTER = 16384,
        THIRD = 21845,
        SIXTH = 10923,
        HALF = 32768,
        TWOTHIRDS = 43690,
        THREEQUARTERS = 49152,
        PI4 = 51472,
        SEVENEIGHTS = 57344,
        /// <summary>
        /// One step below ONE, the largest fixed value under 1.0.
        /// </summary>
        ONE1 = 65535,
        ONE = 65536,
        PI2 = 102944,
        GOLDEN = 106039,
        TEN = 655360,
        /// <summary>
        /// The infinities reuse the int extremes, so NEGATIVE_INFINITY equals MIN and
        /// POSITIVE_INFINITY equals MAX.
        /// </summary>
        NEGATIVE_INFINITY = -2147483648,
        POSITIVE_INFINITY = 2147483647,
        MIN = -2147483648,
        MAX = 2147483647,
        ZERO = 0,
    }

    public enum ImGearPDFPermsFlags : uint
    {
        NONE = 0,
        OPEN = 1,
        SECURE = 2,
        PRINT = 4,
        EDIT = 8,
        COPY = 16,
        EDIT_NOTES = 32,
        SAVE_AS = 64,
        EXT = 128,
        FILL_AND_SIGN = 256,
        ACCESSIBLE = 512,
        DOC_ASSEMBLY = 1024,
        HIGH_PRINT = 2048,
        OWNER = 32768,
        FORM_SUBMIT = 65536,
        FORM_SPAWN_TEMPL = 131072,
        /// <summary>
        /// ALL sets all 32 bits. SETTABLE is PRINT | EDIT | COPY | EDIT_NOTES = 4 + 8 + 16 + 32 =
        /// 60. USER is ALL with OPEN and SECURE cleared, 4294967295 − 3.
        /// </summary>
        ALL = 4294967295,
        SETTABLE = 60,
        USER = 4294967292,
    }

    public enum ImGearPDFBasicType : int
    {
        NULL = 0,
        INTEGER = 1,
        FIXED = 2,
        BOOLEAN = 3,
        NAME = 4,
        STRING = 5,
        DICTIONARY = 6,
        ARRAY = 7,
        STREAM = 8,
    }

    public enum ImGearPDFPermReqObj : uint
    {
        DOC = 1,
        PAGE = 2,
        LINK = 3,
        BOOKMARK = 4,
        THUMBNAIL = 5,
        ANNOT = 6,
        FORM = 7,
        SIGNATURE = 8,
        LAST = 9,
    }

    public enum ImGearPDFPermReqOpr : uint
    {
        ALL = 1,
        CREATE = 2,
        DELETE = 3,
        MODIFY = 4,
        COPY = 5,
        ACCESSIBLE = 6,
        SELECT = 7,
        OPEN = 8,
        SECURE = 9,
        PRINT_HIGH = 10,
        PRINT_LOW = 11,
        FILL_IN = 12,
        ROTATE = 13,
        CROP = 14,
        SUMMARIZE = 15,
        INSERT = 16,
        REPLACE = 17,
        REORDER = 18,
        FULL_SAVE = 19,
        IMPORT = 20,
        EXPORT = 21,
        ANY = 22,
        UNKNOWNOPR = 23,
        SUBMIT_STANDALONE = 24,
        SPAWN_TEMPLATE = 25,
        LAST = 26,
    }

    /// <summary>
    /// GRANTED is 0, so default(ImGearPDFPermReqStatus) is GRANTED, while DENIED is the only
    /// negative value.
    /// </summary>
    public enum ImGearPDFPermReqStatus : short
    {
        DENIED = -1,
        GRANTED = 0,
        UNKNOWN_OBJECT = 1,
        UNKNOWN_OPERATION = 2,
        OPERATION_NA = 3,
        PENDING = 4,
    }

    public enum ImGearPDFRevision : int
    {
        /// <summary>
        /// R2 to R6 alias REVISION_2 to REVISION_6, and each value equals its revision number.
        /// </summary>
        REVISION_2 = 2,
        REVISION_3 = 3,
        REVISION_4 = 4,
        REVISION_5 = 5,
        REVISION_6 = 6,
        R2 = REVISION_2,
        R3 = REVISION_3,
        R4 = REVISION_4,
        R5 = REVISION_5,
        R6 = REVISION_6,
    }

    public enum ImGearPDFSaveFlags : int
    {
        /// <summary>
        /// INCREMENTAL is 0, so HasFlag(INCREMENTAL) is true for every value; test it by equality.
        /// UNCOMPRESSED sits at bit 29, apart from the run of bits 16 to 24.
        /// </summary>
        INCREMENTAL = 0,
        FULL = 1,
        COPY = 2,
        LINEARIZED = 4,
        WITH_PS_HEADER = 8,
        BINARY_OK = 16,
        COLLECT_GARBAGE = 32,
        FORCE_INCREMENTAL = 64,
        KEEP_MODDATE = 128,
        UNCOMPRESSED = 536870912,
        COMPRESSED = 131072,
        COMPRESS_STRUCTURE_ONLY = 262144,
        REMOVE_ASCII_FILTERS = 524288,
        ADD_FLATE = 1048576,
        REPLACE_LZW = 2097152,
        OPTIMIZE_XOBJECTS = 4194304,
        OPTIMIZE_CONTENT_STREAMS = 8388608,
        OPTIMIZE_FONTS = 16777216,
        DO_NOT_SAVE_FILE_ATTRIBUTES = 65536,
    }

    public enum ImGearPDFSecurityInfoFlags : uint
    {
        HAS_USER_PW = 1,
        HAS_OWNER_PW = 2,
        CAN_PRINT = 4,
        CAN_EDIT = 8,
        CAN_COPY = 16,
        /// <summary>
        /// IS_ALLOWED_ASSEMBLE skips from bit 16 to bit 1024; bits 32 to 512 are unnamed here.
        /// </summary>
        IS_ALLOWED_ASSEMBLE = 1024,
        NONE = 0,
    }

    public enum ImGearPDFStdSecurityMethod : int
    {
        /// <summary>
        /// Method numbers are not consecutive (0, 2, 5, 6, 7), so 1, 3 and 4 name no method.
        /// </summary>
        RC4_V1 = 0,
        RC4_V2 = 2,
        AES_V1 = 5,
        AES_V2 = 6,
        AES_V3 = 7,
    }

    public enum ImGearPDFPreflightProfile : int
    {
        /// <summary>
        /// Value 2 is unnamed, so profiles cannot be iterated by incrementing.
        /// </summary>
        PDFA_1A_2005 = 0,
        PDFA_1B_2005 = 1,
        PDFA_2B_2011 = 3,
        PDFX3 = 4,
    }

    public enum ImGearJbig2CompressionLevel : int
    {
        LosslessGeneric = 0,
        LosslessText = 1,
        LossyText = 2,
    }

    public enum ImGearJpeg2kCompressionLevel : int
    {
        Lossless = 0,
        LossyMinimum = 1,
        LossyLow = 2,
        LossyMedium = 3,
        LossyHigh = 4,
        LossyMaximum = 5,
    }

    public enum ImGearJpegCompressionLevel : int
    {
        None = 0,
        LossyLow = 1,
        LossyMedium = 2,
        LossyHigh = 3,
        LossyMaximum = 4,
    }

    public enum ImGearPDEElementCopyFlags : int
    {
        FOR_CLIP = 1,
        CLIPPING = 2,
    }

    public enum ImGearPDEFontProtection : int
    {
        NO_EMBEDDING = 1,
        NO_EDITABLE_EMBEDDING = 2,
    }

    public enum ImGearPDEImageDataFlags : int
    {
        DECODED = 0,
        ENCODED = 1,
        /// <summary>
        /// None aliases DECODED, both 0.
        /// </summary>
        None = DECODED,
    }

    public enum ImGearPDFBookmarkFlags : int
    {
        FONT_ITALIC = 1,
        FONT_BOLD = 2,
    }

    public enum ImGearPDFCodePages : int
    {
        /// <summary>
        /// Windows members use the Windows code page numbers. Mac members are consecutive negatives
        /// from −9994 to −9986, so the two groups never collide.
        /// </summary>
        WIN_EAST_EUROPEAN_ROMAN = 1250,
        WIN_CYRILLIC = 1251,
        WIN_GREEK = 1253,
        WIN_TURKISH = 1254,
        WIN_HEBREW = 1255,
        WIN_ARABIC = 1256,
        WIN_BALTIC = 1257,
        MAC_CENTRAL_EUROPEAN = -9994,
        MAC_CROATIAN = -9993,
        MAC_ROMANIAN = -9992,
        MAC_CYRILLIC = -9991,
        MAC_UKRAINIAN = -9990,
        MAC_GREEK = -9989,
        MAC_TURKISH = -9988,
        MAC_HEBREW = -9987,
        MAC_ARABIC = -9986,
    }

    public enum ImGearPDFInsertFlags : int
    {
        DEFAULT = 0,
        BOOKMARKS = 1,
        /// <summary>
        /// ALL is its own bit (4096), not BOOKMARKS | THREADS, and INSERT_ALL aliases it.
        /// </summary>
        ALL = 4096,
        THREADS = 2,
        INSERT_ALL = ALL,
    }

    public enum ImGearPDFOCMDVisPolicy : int
    {
        ALL_ON = 0,
        ANY_ON = 1,
        ANY_OFF = 2,
        ALL_OFF = 3,
    }

    public enum ImGearPDFPageDrawMode : int
    {
        ENTIRE_PAGE = 1,
        VISIBLE_AREA = 2,
    }

    public enum ImGearPDFPageNumber : int
    {
        /// <summary>
        /// Page-number sentinels −1 and −2 and the range values −3 to −5 in the next enumeration
        /// are distinct negatives, so one int can carry a page index or any one of them.
        /// </summary>
        BEFORE_FIRST_PAGE = -1,
        LAST_PAGE = -2,
    }

    public enum ImGearPDFPageRange : int
    {
        ALL_PAGES = -3,
        ODD_PAGES = -4,
        EVEN_PAGES = -5,
    }

    public enum ImGearPDFSmoothFlags : int
    {
        NONE = 0,
        SMOOTH_TEXT = 1,
        SMOOTH_LINE_ART = 2,
        SMOOTH_IMAGE = 4,
        ENHANCE_THIN_LINES = 8,
        Text = SMOOTH_TEXT,
        Image = SMOOTH_IMAGE,
    }

    public enum ImGearPDFTextEncoding : int
    {
        NONE = 1,
        ASCII_85 = 2,
        ASCII_HEX = 3,
        /// <summary>
        /// Binary, ASCII85 and ASCIIHex alias the upper-case members with the same values, 1 to 3.
        /// </summary>
        Binary = NONE,
        ASCII85 = ASCII_85,
        ASCIIHex = ASCII_HEX,
    }

    public enum ImGearPDFWordFinderVersion : short
    {
        /// <summary>
        /// LATEST_VERSION and Current are both 0, and the numbered versions equal their version
        /// numbers, 2 to 4.
        /// </summary>
        LATEST_VERSION = 0,
        VERSION_2 = 2,
        VERSION_3 = 3,
        VERSION_4 = 4,
        Current = LATEST_VERSION,
        IMG_WORD_FINDER_VER2 = VERSION_2,
    }

    public enum ImGearPDFXFAContentTypes : int
    {
        NONE = 0,
        STATIC = 1,
        DYNAMIC = 2,
    }

    public enum ImGearPSLevel : int
    {
        LEVEL_1 = 1,
        LEVEL_2 = 2,
        LEVEL_3 = 3,
    }

    public enum ImGearPSType : int
    {
        POSTSCRIPT = 0,
        EPS_NO_PREVIEW = 1,
        EPS_STANDARD_PREVIEW = 2,
        EPS_EXTENDED_PREVIEW = 3,
    }
}
