/*
 * Draws the text of a file made of length-prefixed records onto a raster page through the
 * ImageGear format-filter interface. JP recognises the file by three header bytes, WO counts its
 * pages, and RP walks the records up to the requested page. Along the way RP gathers the text
 * extents, font mappings and starting control settings into a PLB, together with a default
 * 256-colour palette. UP builds an empty 24-bit page sized from those extents. TP then reads the
 * stream again from the start and draws every text run onto a GDI+ bitmap through DrawTextRun, and
 * copies the bitmap's rows into the page. TP keeps the Graphics and the current font in instance
 * fields that DrawTextRun reads, while position, text buffer, byte table and font selection live
 * in the PLB's D state, which the control-sequence parser updates.
 */
namespace A
{
internal class QLB : LY
{
  /// <summary>
  /// Created by TP over its own bitmap; until then DrawTextRun returns without drawing, so runs met
  /// while RP parses control sequences are dropped.
  /// </summary>
  private System.Drawing.Graphics graphics;
  /// <summary>
  /// Current drawing font: TP sets a 24-unit Document default, DrawTextRun replaces it only when
  /// D.N is set, and otherwise the last font stays in use.
  /// </summary>
  private System.Drawing.Font font;

  /// <summary>
  /// InitializeControlParameters must run before PP, because PP looks up the parameter it registers
  /// by name and reads its value.
  /// </summary>
  public QLB()
  {
    this.InitializeFormatInfo();
    this.InitializeControlParameters();
  }

  /// <summary>
  /// Default value of D.F, the byte translation table; TP and the 218/219 control case index it
  /// with raw byte values, so every byte value from 0 to 255 has an entry.
  /// </summary>
  private static byte[] EbcdicToAscii = new byte[]
  {
    0,
    1,
    2,
    3,
    220,
    9,
    195,
    159,
    202,
    178,
    213,
    11,
    12,
    13,
    14,
    15,
    16,
    17,
    18,
    19,
    219,
    218,
    8,
    193,
    24,
    25,
    200,
    242,
    26,
    29,
    30,
    31,
    196,
    179,
    192,
    217,
    191,
    10,
    23,
    27,
    180,
    194,
    197,
    176,
    177,
    5,
    6,
    7,
    205,
    186,
    22,
    188,
    187,
    201,
    204,
    4,
    185,
    203,
    206,
    223,
    244,
    245,
    254,
    28,
    32,
    255,
    131,
    132,
    133,
    160,
    198,
    134,
    135,
    164,
    36,
    46,
    60,
    40,
    43,
    124,
    38,
    130,
    136,
    137,
    138,
    161,
    140,
    139,
    141,
    225,
    33,
    156,
    42,
    41,
    59,
    170,
    45,
    47,
    182,
    142,
    183,
    181,
    199,
    143,
    128,
    165,
    221,
    44,
    37,
    95,
    62,
    63,
    189,
    144,
    210,
    211,
    212,
    214,
    215,
    216,
    222,
    96,
    58,
    35,
    64,
    39,
    61,
    34,
    190,
    97,
    98,
    99,
    100,
    101,
    102,
    103,
    104,
    105,
    174,
    175,
    208,
    236,
    231,
    241,
    248,
    106,
    107,
    108,
    109,
    110,
    111,
    112,
    113,
    114,
    166,
    167,
    145,
    247,
    146,
    207,
    230,
    238,
    115,
    116,
    117,
    118,
    119,
    120,
    121,
    122,
    173,
    168,
    209,
    237,
    232,
    169,
    155,
    91,
    157,
    250,
    184,
    21,
    20,
    172,
    171,
    243,
    94,
    93,
    126,
    249,
    239,
    158,
    123,
    65,
    66,
    67,
    68,
    69,
    70,
    71,
    72,
    73,
    240,
    147,
    148,
    149,
    162,
    228,
    125,
    74,
    75,
    76,
    77,
    78,
    79,
    80,
    81,
    82,
    251,
    150,
    129,
    151,
    163,
    152,
    92,
    246,
    83,
    84,
    85,
    86,
    87,
    88,
    89,
    90,
    253,
    226,
    153,
    227,
    224,
    229,
    48,
    49,
    50,
    51,
    52,
    53,
    54,
    55,
    56,
    57,
    252,
    234,
    154,
    235,
    233,
    127,
    0,
    1,
    2,
    3,
    55,
    45,
    46,
    47,
    22,
    5,
    37,
    11,
    12,
    13,
    14,
    15,
    16,
    17,
    18,
    19,
    182,
    181,
    50,
    38,
    24,
    25,
    28,
    39,
    63,
    29,
    30,
    31,
    64,
    90,
    127,
    123,
    74,
    108,
    80,
    125,
    77,
    93,
    92,
    78,
    107,
    96,
    75,
    97,
    240,
    241,
    242,
    243,
    244,
    245,
    246,
    247,
    248,
    249,
    122,
    94,
    76,
    126,
    110,
    111,
    124,
    193,
    194,
    195,
    196,
    197,
    198,
    199,
    200,
    201,
    209,
    210,
    211,
    212,
    213,
    214,
    215,
    216,
    217,
    226,
    227,
    228,
    229,
    230,
    231,
    232,
    233,
    177,
    224,
    187,
    186,
    109,
    121,
    129,
    130,
    131,
    132,
    133,
    134,
    135,
    136,
    137,
    145,
    146,
    147,
    148,
    149,
    150,
    151,
    152,
    153,
    162,
    163,
    164,
    165,
    166,
    167,
    168,
    169,
    192,
    79,
    208,
    188,
    255,
    104,
    220,
    81,
    66,
    67,
    68,
    71,
    72,
    82,
    83,
    84,
    87,
    86,
    88,
    99,
    103,
    113,
    156,
    158,
    203,
    204,
    205,
    219,
    221,
    223,
    236,
    252,
    176,
    91,
    178,
    191,
    7,
    69,
    85,
    206,
    222,
    73,
    105,
    154,
    155,
    171,
    175,
    95,
    184,
    183,
    170,
    138,
    139,
    43,
    44,
    9,
    33,
    40,
    101,
    98,
    100,
    180,
    56,
    49,
    52,
    51,
    112,
    128,
    36,
    34,
    23,
    41,
    6,
    32,
    42,
    70,
    102,
    26,
    53,
    8,
    57,
    54,
    48,
    58,
    159,
    140,
    172,
    114,
    115,
    116,
    10,
    117,
    118,
    119,
    35,
    21,
    20,
    4,
    106,
    120,
    59,
    238,
    89,
    235,
    237,
    207,
    239,
    160,
    142,
    174,
    254,
    251,
    253,
    141,
    173,
    161,
    190,
    202,
    143,
    27,
    185,
    60,
    61,
    225,
    157,
    144,
    189,
    179,
    218,
    250,
    234,
    62,
    65
  };

  /// <summary>
  /// Consumed by RP as RGB triples: palette entry i takes red, green and blue from bytes 3i, 3i+1
  /// and 3i+2, for 256 entries.
  /// </summary>
  private static byte[] DefaultPalette = new byte[]
  {
    0,
    0,
    0,
    85,
    0,
    0,
    170,
    0,
    0,
    byte.MaxValue,
    0,
    0,
    0,
    36,
    0,
    85,
    36,
    0,
    170,
    36,
    0,
    byte.MaxValue,
    36,
    0,
    0,
    73,
    0,
    85,
    73,
    0,
    170,
    73,
    0,
    byte.MaxValue,
    73,
    0,
    0,
    109,
    0,
    85,
    109,
    0,
    170,
    109,
    0,
    byte.MaxValue,
    109,
    0,
    0,
    146,
    0,
    85,
    146,
    0,
    170,
    146,
    0,
    byte.MaxValue,
    146,
    0,
    0,
    182,
    0,
    85,
    182,
    0,
    170,
    182,
    0,
    byte.MaxValue,
    182,
    0,
    0,
    219,
    0,
    85,
    219,
    0,
    170,
    219,
    0,
    byte.MaxValue,
    219,
    0,
    0,
    byte.MaxValue,
    0,
    85,
    byte.MaxValue,
    0,
    170,
    byte.MaxValue,
    0,
    byte.MaxValue,
    byte.MaxValue,
    0,
    0,
    0,
    36,
    85,
    0,
    36,
    170,
    0,
    36,
    byte.MaxValue,
    0,
    36,
    0,
    36,
    36,
    85,
    36,
    36,
    170,
    36,
    36,
    byte.MaxValue,
    36,
    36,
    0,
    73,
    36,
    85,
    73,
    36,
    170,
    73,
    36,
    byte.MaxValue,
    73,
    36,
    0,
    109,
    36,
    85,
    109,
    36,
    170,
    109,
    36,
    byte.MaxValue,
    109,
    36,
    0,
    146,
    36,
    85,
    146,
    36,
    170,
    146,
    36,
    byte.MaxValue,
    146,
    36,
    0,
    182,
    36,
    85,
    182,
    36,
    170,
    182,
    36,
    byte.MaxValue,
    182,
    36,
    0,
    219,
    36,
    85,
    219,
    36,
    170,
    219,
    36,
    byte.MaxValue,
    219,
    36,
    0,
    byte.MaxValue,
    36,
    85,
    byte.MaxValue,
    36,
    170,
    byte.MaxValue,
    36,
    byte.MaxValue,
    byte.MaxValue,
    36,
    0,
    0,
    73,
    85,
    0,
    73,
    170,
    0,
    73,
    byte.MaxValue,
    0,
    73,
    0,
    36,
    73,
    85,
    36,
    73,
    170,
    36,
    73,
    byte.MaxValue,
    36,
    73,
    0,
    73,
    73,
    85,
    73,
    73,
    170,
    73,
    73,
    byte.MaxValue,
    73,
    73,
    0,
    109,
    73,
    85,
    109,
    73,
    170,
    109,
    73,
    byte.MaxValue,
    109,
    73,
    0,
    146,
    73,
    85,
    146,
    73,
    170,
    146,
    73,
    byte.MaxValue,
    146,
    73,
    0,
    182,
    73,
    85,
    182,
    73,
    170,
    182,
    73,
    byte.MaxValue,
    182,
    73,
    0,
    219,
    73,
    85,
    219,
    73,
    170,
    219,
    73,
    byte.MaxValue,
    219,
    73,
    0,
    byte.MaxValue,
    73,
    85,
    byte.MaxValue,
    73,
    170,
    byte.MaxValue,
    73,
    byte.MaxValue,
    byte.MaxValue,
    73,
    0,
    0,
    109,
    85,
    0,
    109,
    170,
    0,
    109,
    byte.MaxValue,
    0,
    109,
    0,
    36,
    109,
    85,
    36,
    109,
    170,
    36,
    109,
    byte.MaxValue,
    36,
    109,
    0,
    73,
    109,
    85,
    73,
    109,
    170,
    73,
    109,
    byte.MaxValue,
    73,
    109,
    0,
    109,
    109,
    85,
    109,
    109,
    170,
    109,
    109,
    byte.MaxValue,
    109,
    109,
    0,
    146,
    109,
    85,
    146,
    109,
    170,
    146,
    109,
    byte.MaxValue,
    146,
    109,
    0,
    182,
    109,
    85,
    182,
    109,
    170,
    182,
    109,
    byte.MaxValue,
    182,
    109,
    0,
    219,
    109,
    85,
    219,
    109,
    170,
    219,
    109,
    byte.MaxValue,
    219,
    109,
    0,
    byte.MaxValue,
    109,
    85,
    byte.MaxValue,
    109,
    170,
    byte.MaxValue,
    109,
    byte.MaxValue,
    byte.MaxValue,
    109,
    0,
    0,
    146,
    85,
    0,
    146,
    170,
    0,
    146,
    byte.MaxValue,
    0,
    146,
    0,
    36,
    146,
    85,
    36,
    146,
    170,
    36,
    146,
    byte.MaxValue,
    36,
    146,
    0,
    73,
    146,
    85,
    73,
    146,
    170,
    73,
    146,
    byte.MaxValue,
    73,
    146,
    0,
    109,
    146,
    85,
    109,
    146,
    170,
    109,
    146,
    byte.MaxValue,
    109,
    146,
    0,
    146,
    146,
    85,
    146,
    146,
    170,
    146,
    146,
    byte.MaxValue,
    146,
    146,
    0,
    182,
    146,
    85,
    182,
    146,
    170,
    182,
    146,
    byte.MaxValue,
    182,
    146,
    0,
    219,
    146,
    85,
    219,
    146,
    170,
    219,
    146,
    byte.MaxValue,
    219,
    146,
    0,
    byte.MaxValue,
    146,
    85,
    byte.MaxValue,
    146,
    170,
    byte.MaxValue,
    146,
    byte.MaxValue,
    byte.MaxValue,
    146,
    0,
    0,
    182,
    85,
    0,
    182,
    170,
    0,
    182,
    byte.MaxValue,
    0,
    182,
    0,
    36,
    182,
    85,
    36,
    182,
    170,
    36,
    182,
    byte.MaxValue,
    36,
    182,
    0,
    73,
    182,
    85,
    73,
    182,
    170,
    73,
    182,
    byte.MaxValue,
    73,
    182,
    0,
    109,
    182,
    85,
    109,
    182,
    170,
    109,
    182,
    byte.MaxValue,
    109,
    182,
    0,
    146,
    182,
    85,
    146,
    182,
    170,
    146,
    182,
    byte.MaxValue,
    146,
    182,
    0,
    182,
    182,
    85,
    182,
    182,
    170,
    182,
    182,
    byte.MaxValue,
    182,
    182,
    0,
    219,
    182,
    85,
    219,
    182,
    170,
    219,
    182,
    byte.MaxValue,
    219,
    182,
    0,
    byte.MaxValue,
    182,
    85,
    byte.MaxValue,
    182,
    170,
    byte.MaxValue,
    182,
    byte.MaxValue,
    byte.MaxValue,
    182,
    0,
    0,
    219,
    85,
    0,
    219,
    170,
    0,
    219,
    byte.MaxValue,
    0,
    219,
    0,
    36,
    219,
    85,
    36,
    219,
    170,
    36,
    219,
    byte.MaxValue,
    36,
    219,
    0,
    73,
    219,
    85,
    73,
    219,
    170,
    73,
    219,
    byte.MaxValue,
    73,
    219,
    0,
    109,
    219,
    85,
    109,
    219,
    170,
    109,
    219,
    byte.MaxValue,
    109,
    219,
    0,
    146,
    219,
    85,
    146,
    219,
    170,
    146,
    219,
    byte.MaxValue,
    146,
    219,
    0,
    182,
    219,
    85,
    182,
    219,
    170,
    182,
    219,
    byte.MaxValue,
    182,
    219,
    0,
    219,
    219,
    85,
    219,
    219,
    170,
    219,
    219,
    byte.MaxValue,
    219,
    219,
    0,
    byte.MaxValue,
    219,
    85,
    byte.MaxValue,
    219,
    170,
    byte.MaxValue,
    219,
    byte.MaxValue,
    byte.MaxValue,
    219,
    0,
    0,
    byte.MaxValue,
    85,
    0,
    byte.MaxValue,
    170,
    0,
    byte.MaxValue,
    byte.MaxValue,
    0,
    byte.MaxValue,
    0,
    36,
    byte.MaxValue,
    85,
    36,
    byte.MaxValue,
    170,
    36,
    byte.MaxValue,
    byte.MaxValue,
    36,
    byte.MaxValue,
    0,
    73,
    byte.MaxValue,
    85,
    73,
    byte.MaxValue,
    170,
    73,
    byte.MaxValue,
    byte.MaxValue,
    73,
    byte.MaxValue,
    0,
    109,
    byte.MaxValue,
    85,
    109,
    byte.MaxValue,
    170,
    109,
    byte.MaxValue,
    byte.MaxValue,
    109,
    byte.MaxValue,
    0,
    146,
    byte.MaxValue,
    85,
    146,
    byte.MaxValue,
    170,
    146,
    byte.MaxValue,
    byte.MaxValue,
    146,
    byte.MaxValue,
    0,
    182,
    byte.MaxValue,
    85,
    182,
    byte.MaxValue,
    170,
    182,
    byte.MaxValue,
    byte.MaxValue,
    182,
    byte.MaxValue,
    0,
    219,
    byte.MaxValue,
    85,
    219,
    byte.MaxValue,
    170,
    219,
    byte.MaxValue,
    byte.MaxValue,
    219,
    byte.MaxValue,
    0,
    byte.MaxValue,
    byte.MaxValue,
    85,
    byte.MaxValue,
    byte.MaxValue,
    170,
    byte.MaxValue,
    byte.MaxValue,
    byte.MaxValue,
    byte.MaxValue,
    byte.MaxValue
  };

  /// <summary>
  /// Sets the format identity fields from ImGearFormats value 8 and POB string lookups; nothing
  /// here reads the stream.
  /// </summary>
  private void InitializeFormatInfo()
  {
    this.A = (ImageGear.Formats.ImGearFormats)8;
    this.B = POB.B(6665);
    this.C = POB.B(6665);
    this.D = POB.B(6676);
  }

  /// <summary>
  /// Counts pages by walking the records from the current position and counting those of type S,
  /// skipping the body of each record without parsing it.
  /// </summary>
  public override int WO(YDB stream, BY options)
  {
    int pageCount = 0;
    // BC is set to the same value here, in TP and in RP before any record header is read.
    stream.BC = (DBB)1;
    new UJB.RJB();
    try
    {
      while (true)
      {
        // Each record starts with a length, a type and a reserved value; the code treats the
        // length as covering 8 header bytes, so fieldLength - 8 body bytes follow.
        ushort fieldLength = (ushort)stream.DC();
        UJB.PJB fieldType = (UJB.PJB)stream.FC();
        short reserved = stream.DC();
        // A length under 8 cannot even cover the header, so it is taken as the end of the data;
        // the value 0 read past the last record also stops here.
        if (fieldLength < 8)
        {
          break;
        }
        if (fieldType == UJB.PJB.S)
        {
          pageCount++;
          long pos = stream.OB((long)(fieldLength - 8), (UDB)1);
        }
        else
        {
          stream.OB((long)(fieldLength - 8), (UDB)1);
        }
      }
    }
    catch (System.Exception)
    {
    }
    // Any exception, including reading past the end, ends the count silently, so a truncated file
    // reports the pages seen before the cut.
    return pageCount;
  }

  /// <summary>
  /// Peeks at the next 16-bit value and seeks back two bytes, so the stream position is unchanged;
  /// TP relies on this to either read a plain data byte or hand the same position to
  /// ReadControlSequences.
  /// </summary>
  internal bool IsControlSequence(YDB stream)
  {
    ushort type = (ushort)stream.DC();
    stream.OB(-2L, (UDB)1);
    return type == 11219;
  }

  /// <summary>
  /// Draws the D.E bytes buffered in D.G at position (D.C, D.D), choosing a font from the mapping
  /// table when D.N is set; the position is not advanced here.
  /// </summary>
  internal void DrawTextRun(QLB.PLB info)
  {
    // graphics exists only during TP, so runs met while RP parses the first control sequences are
    // ignored.
    if (this.graphics == null)
    {
      return;
    }
    string name = POB.B(6687);
    System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
    // With D.N clear the previous font is reused unchanged, which at the start of TP is the
    // 24-unit default.
    if (info.D.N)
    {
      if (info.D.J != null && info.D.H < info.D.I && (int)info.D.H < info.D.J.Length)
      {
        // The mapping code picks name and style: 416, 420, 424 and 428 step by 4 through regular,
        // bold, italic and bold-italic with the default name. 2304–2307 and 2308–2311 do the same
        // with two other names, where the low two bits give the style. Any other code keeps the
        // default name, regular.
        switch (info.D.J[(int)info.D.H].C)
        {
        case 416:
          break;
        case 420:
          fontStyle = System.Drawing.FontStyle.Bold;
          break;
        case 424:
          fontStyle = System.Drawing.FontStyle.Italic;
          break;
        case 428:
          fontStyle = (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
          break;
        case 2304:
          name = POB.B(6710);
          break;
        case 2305:
          name = POB.B(6710);
          fontStyle = System.Drawing.FontStyle.Bold;
          break;
        case 2306:
          name = POB.B(6710);
          fontStyle = System.Drawing.FontStyle.Italic;
          break;
        case 2307:
          name = POB.B(6710);
          fontStyle = (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
          break;
        case 2308:
          name = POB.B(6729);
          break;
        case 2309:
          name = POB.B(6729);
          fontStyle = System.Drawing.FontStyle.Bold;
          break;
        case 2310:
          name = POB.B(6729);
          fontStyle = System.Drawing.FontStyle.Italic;
          break;
        case 2311:
          name = POB.B(6729);
          fontStyle = (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
          break;
        }
        // The size D is in 1/1440-inch units scaled to pixels by the vertical DPI and truncated to
        // an int; at 96 DPI a size of 240 gives 240 * 96 / 1440 = 16. The Font constructor here
        // takes that number as points.
        int emSize = (int)((long)info.D.J[(int)info.D.H].D * (long)((ulong)this.graphics.DpiY) / 1440L);
        this.font = new System.Drawing.Font(name, (float)emSize, fontStyle);
      }
      else
      {
        this.font = new System.Drawing.Font(POB.B(6687), 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
      }
    }
    // Position is converted from 1/1440-inch units to pixels per axis; at 96 DPI, C = 2880 gives x
    // = 2880 * 96 / 1440 = 192.
    System.Drawing.Point point = new System.Drawing.Point((int)((long)((ulong)info.D.C) * (long)((ulong)this.graphics.DpiX) / 1440L), (int)((long)((ulong)info.D.D) * (long)((ulong)this.graphics.DpiY) / 1440L));
    System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
    uint length = 0U;
    length = 0U;
    // Scans for the first zero byte so the drawn length never runs past a terminator left in the
    // buffer.
    while ((ulong)length < (ulong)((long)info.D.G.Length) && info.D.G[(int)length] != 0)
    {
      length++;
    }
    // Caps the count at the terminator: buffer "ABC" then 0 with E = 5 gives length 3, so E
    // becomes 3 and the stored count is also reduced.
    info.D.E = System.Math.Min(length, info.D.E);
    string text = LBB.E((int)info.D.E, info.D.G, 0);
    // GenericTypographic avoids GDI+'s default padding, so the text starts at the computed pixel
    // position.
    this.graphics.DrawString(text, this.font, brush, (float)point.X, (float)point.Y, System.Drawing.StringFormat.GenericTypographic);
  }

  /// <summary>
  /// Renders one page. It draws all text onto a white 24-bit bitmap the size of the page's DIB,
  /// then copies the bitmap row by row into the page.
  /// </summary>
  public override void TP(ImageGear.Core.ImGearRasterPage page, YDB stream, IY info)
  {
    QLB.PLB pageInfo = (QLB.PLB)info;
    ImageGear.Core.ImGearDIB dib = page.DIB;
    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(page.DIB.Width, page.DIB.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    // Stored in the field so DrawTextRun, also reached through ReadControlSequences, draws on this
    // bitmap.
    this.graphics = System.Drawing.Graphics.FromImage(bitmap);
    this.graphics.Clear(System.Drawing.Color.White);
    this.graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
    this.graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
    // Default font for runs drawn before any control sequence sets D.N.
    this.font = new System.Drawing.Font(POB.B(6687), 24f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Document);
    // Rewinds to the start, since RP left the stream positioned after the requested page's record.
    stream.OB(0L, (UDB)0);
    stream.BC = (DBB)1;
    try
    {
      for (;;)
      {
        ushort fieldLength = (ushort)stream.DC();
        UJB.PJB fieldType = (UJB.PJB)stream.FC();
        short reserved = stream.DC();
        if (fieldLength < 8)
        {
          break;
        }
        if (fieldType == UJB.PJB.S)
        {
          // Page-boundary records are skipped, so text from every page in the file ends up on this
          // one bitmap.
          stream.OB((long)(fieldLength - 8), (UDB)1);
        }
        else if (fieldType == UJB.PJB.T)
        {
          // offset counts body bytes consumed in this text record, both plain bytes and whole
          // control sequences, and the loop ends once it reaches fieldLength - 8.
          ushort offset = 0;
          while (offset < fieldLength - 8)
          {
            bool isControl = this.IsControlSequence(stream);
            // The buffer is flushed when it holds 256 bytes, which keeps the write at index E
            // inside a 256-byte buffer. It is also flushed when a control sequence starts with
            // text pending, so the text is drawn with the position and font in force before the
            // sequence changes them.
            if (pageInfo.D.E >= 256U || (isControl && pageInfo.D.E > 0U))
            {
              this.DrawTextRun(pageInfo);
              pageInfo.D.E = 0U;
              UAB.O(pageInfo.D.G, 0);
            }
            if (isControl)
            {
              // The remaining body length is the parser's budget; it returns the bytes it skipped,
              // which advances offset past whole sequences.
              offset += (ushort)this.ReadControlSequences(stream, pageInfo, (int)(fieldLength - 8 - offset));
            }
            else
            {
              byte value = stream.LB();
              // The 218/219 and 238/239 control cases replace D.G with a shorter array, so it is
              // enlarged back to 256 bytes before plain bytes are appended.
              if (pageInfo.D.G.Length < 256)
              {
                byte[] grown = new byte[256];
                System.Array.Copy(pageInfo.D.G, grown, pageInfo.D.G.Length);
                pageInfo.D.G = grown;
              }
              // Each plain byte is translated through the current table D.F before it is buffered.
              pageInfo.D.G[(int)pageInfo.D.E] = pageInfo.D.F[(int)value];
              pageInfo.D.E += 1U;
              offset += 1;
            }
          }
          // Draws whatever text remains at the end of the record, so runs do not carry over into
          // the next record.
          if (pageInfo.D.E > 0U)
          {
            this.DrawTextRun(pageInfo);
            pageInfo.D.E = 0U;
          }
        }
        else
        {
          long pos = stream.OB((long)(fieldLength - 8), (UDB)1);
        }
        // Stops at the physical end of the stream even when no short-length terminator record is
        // present.
        long position = stream.FB.Position;
        System.IO.Stream stm = stream.FB;
        if (position >= stm.Length)
        {
          break;
        }
      }
    }
    catch (System.IO.EndOfStreamException)
    {
    }
    // Converts the drawn bitmap into a raster page and copies each of its rows into the caller's
    // DIB, which UP sized from the same extents.
    ImageGear.Core.ImGearRasterPage renderedPage = RY.A(bitmap);
    OBB targetDib = (OBB)page.DIB;
    for (int i = 0; i < renderedPage.DIB.Height; i++)
    {
      targetDib.UpdateRowFrom(0, i, renderedPage.DIB.GetRowCopy(0, i, renderedPage.DIB.Width));
    }
  }

  /// <summary>
  /// Reads the text descriptor: two bytes, two 16-bit values, two 3-byte extents and a final 16-bit
  /// value. Both extents are multiplied by the scale D.B.
  /// </summary>
  private void ReadTextDescriptor(YDB stream, QLB.PLB info)
  {
    info.D.A.A = stream.LB();
    info.D.A.B = stream.LB();
    info.D.A.C = (ushort)stream.DC();
    info.D.A.D = (ushort)stream.DC();
    byte[] xExtent = stream.LC(3);
    // The three bytes combine most significant first: 0x00 0x2A 0x30 gives 42 * 256 + 48 = 10800.
    info.D.A.E = (uint)((uint)xExtent[0] << 16 | (uint)xExtent[1] << 8 | (uint)xExtent[2]);
    // D.B is the double read from the control parameter, so the product is truncated to uint; with
    // the default 1.0 the extent is unchanged.
    info.D.A.E = (uint)(info.D.A.E * info.D.B);
    byte[] yExtent = stream.LC(3);
    info.D.A.F = (uint)((uint)yExtent[0] << 16 | (uint)yExtent[1] << 8 | (uint)yExtent[2]);
    info.D.A.F = (uint)(info.D.A.F * info.D.B);
    info.D.A.G = stream.DC();
  }

  /// <summary>
  /// Parses a chain of control sequences starting at the current position. It stops when the budget
  /// maxLength is used up, when a length byte is 0, or when an unchained sequence is not followed
  /// by the control marker. It returns the bytes consumed.
  /// </summary>
  private uint ReadControlSequences(YDB stream, QLB.PLB info, int maxLength)
  {
    uint consumed = 0U;
    bool chained = false;
    byte length = 0;
    // On the first pass consumed and length are both 0, and a zero length breaks out before the
    // next check, so in effect the loop runs while consumed < maxLength.
    while ((long)consumed < (long)maxLength && (consumed == 0U && length == 0 || length > 0))
    {
      // An unchained sequence must begin with the two-byte marker that IsControlSequence checks,
      // and the marker is skipped. A chained sequence starts directly with its length byte.
      if (!chained)
      {
        if (!this.IsControlSequence(stream))
        {
          break;
        }
        long pos = stream.OB(2L, (UDB)1);
      }
      // The length byte counts from its own position, so the seek at the end lands on start +
      // length whatever a case read.
      long start = stream.GB;
      length = stream.LB();
      if (length == 0)
      {
        break;
      }
      byte code = stream.LB();
      // Each sequence is chained to the next by default. The even code of each pair handled below
      // clears chaining, as do 194 and 196, so the next sequence must carry the marker again.
      // Unlisted codes keep chaining.
      chained = true;
      switch (code)
      {
      case 192:
      case 193:
        if (code == 192)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          // 16-bit values above 32767 are ignored and keep the previous setting; 65535, for
          // example, leaves D.K as it was. Accepted values are scaled by D.B.
          if (value <= 32767)
          {
            info.D.K = (uint)(value * info.D.B);
          }
        }
        break;
      case 194:
        chained = false;
        break;
      case 195:
        break;
      case 196:
        chained = false;
        break;
      case 197:
        break;
      case 198:
      case 199:
        if (code == 198)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            info.D.C = (uint)(value * info.D.B);
          }
        }
        break;
      case 200:
      case 201:
        if (code == 200)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            info.D.C += (uint)(value * info.D.B);
          }
        }
        break;
      case 202:
      case 203:
      case 204:
      case 205:
      case 206:
      case 207:
        break;
      case 208:
      case 209:
        if (code == 208)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            info.D.L = (int)(value * info.D.B);
          }
        }
        break;
      case 210:
      case 211:
        if (code == 210)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            info.D.D = (uint)(value * info.D.B);
          }
        }
        break;
      case 212:
      case 213:
        if (code == 212)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            info.D.D += (uint)(value * info.D.B);
          }
        }
        break;
      case 214:
      case 215:
        break;
      case 216:
      case 217:
        if (code == 216)
        {
          chained = false;
        }
        // Moves the position back to the value K held by 192/193 and adds the step L held by
        // 208/209 to the vertical position.
        info.D.C = info.D.K;
        info.D.D = (uint)((ulong)info.D.D + (ulong)info.D.L);
        break;
      case 218:
      case 219:
        if (code == 218)
        {
          chained = false;
        }
        // The text run takes length - 4 bytes when that is positive and the KB check on the end
        // position passes; otherwise the buffer is handed to UAB.O with 0 and E keeps its value.
        if ((long)(length - 4) > 0L && stream.KB(stream.GB + (long)length - 4L))
        {
          info.D.G = stream.LC(length - 4);
          info.D.E = (uint)(length - 4);
        }
        else
        {
          UAB.O(info.D.G, 0);
        }
        // The run is translated through D.F only while the selected font index H is 2 or less; for
        // higher indices the bytes are drawn as read.
        if (info.D.H <= 2)
        {
          for (int i = 0; i < (int)(ulong)info.D.E; i++)
          {
            info.D.G[i] = info.D.F[(int)info.D.G[i]];
          }
        }
        // Draws the run at once and resets the count, so the run is not drawn again by TP's flush.
        if (info.D.E != 0U)
        {
          this.DrawTextRun(info);
          info.D.E = 0U;
        }
        break;
      case 220:
      case 221:
      case 222:
      case 223:
      case 224:
      case 225:
      case 226:
      case 227:
        break;
      case 228:
      case 229:
      case 230:
      case 231:
        if (code == 228)
        {
          chained = false;
        }
        if (code == 230)
        {
          chained = false;
        }
        break;
      case 232:
      case 233:
      case 234:
      case 235:
      case 236:
      case 237:
        break;
      case 238:
      case 239:
        if (code == 238)
        {
          chained = false;
        }
        {
          // Reads a repeat count, takes length - 6 bytes as the run and draws it until the drawn
          // byte total reaches the count. A count of 10 with a 3-byte run draws 4 times, after 0,
          // 3, 6 and 9 bytes.
          ushort repeatLength = (ushort)stream.DC();
          if (repeatLength <= 32767 && length >= 6)
          {
            info.D.G = stream.LC(length - 6);
            info.D.E = (uint)(length - 6);
            if (info.D.E != 0U)
            {
              int drawn = 0;
              while (drawn < (int)repeatLength)
              {
                this.DrawTextRun(info);
                drawn += length - 6;
              }
            }
          }
        }
        break;
      case 240:
      case 241:
        if (code == 240)
        {
          chained = false;
        }
        // Selects font mapping H. Without a loaded mapping at that index, the byte table is reset
        // to the default. Otherwise D.N is set, so the next DrawTextRun builds its font from the
        // mapping.
        info.D.H = stream.LB();
        if (info.D.I <= info.D.H)
        {
          info.D.F = QLB.EbcdicToAscii;
        }
        else
        {
          info.D.N = true;
        }
        break;
      case 242:
      case 243:
        if (code == 242)
        {
          chained = false;
        }
        break;
      case 244:
      case 245:
        if (code == 244)
        {
          chained = false;
        }
        break;
      case 246:
      case 247:
        if (code == 246)
        {
          chained = false;
        }
        {
          ushort value = (ushort)stream.DC();
          if (value <= 32767)
          {
            // Adds the scaled value to D.M and sets D.N, so the next run rebuilds its font.
            info.D.M += (int)(value * info.D.B);
            info.D.N = true;
          }
        }
        break;
      case 248:
      case 249:
        if (code == 248)
        {
          chained = false;
        }
        break;
      case 114:
      case 115:
        if (code == 114)
        {
          chained = false;
        }
        break;
      case 116:
      case 117:
        if (code == 116)
        {
          chained = false;
        }
        // Reads one 16-bit value and discards it; the final seek would skip it anyway.
        stream.DC();
        break;
      case 118:
      case 119:
        if (code == 118)
        {
          chained = false;
        }
        break;
      case 120:
      case 121:
        if (code == 120)
        {
          chained = false;
        }
        break;
      case 122:
      case 123:
      case 124:
      case 125:
      case 126:
      case 127:
        break;
      case 128:
      case 129:
        if (code == 128)
        {
          chained = false;
        }
        break;
      }
      // Absolute seek past the whole sequence, so cases that read less than its length, or
      // nothing, still leave the stream aligned on the next sequence.
      long pos2 = stream.OB(start + (long)length, (UDB)0);
      consumed += length;
    }
    return consumed;
  }

  /// <summary>
  /// Walks sub-records within length bytes. Type V sub-records are appended to D.J as font
  /// mappings, and others are skipped by their own length.
  /// </summary>
  private void ReadFontMappings(YDB stream, QLB.PLB info, int length)
  {
    int consumed = 0;
    while (consumed < length)
    {
      ushort fieldLength = (ushort)stream.DC();
      consumed += (int)fieldLength;
      UJB.PJB fieldType = (UJB.PJB)stream.FC();
      if (fieldType == UJB.PJB.V)
      {
        if (info.D.I % 5 == 0)
        {
          if (info.D.J == null)
          {
            info.D.J = new MLB[info.D.I + 5];
          }
          else
          {
            MLB[] previous = info.D.J;
            info.D.J = new MLB[(int)info.D.I + 5];
            previous.CopyTo(info.D.J, 0);
          }
        }
        info.D.J[(int)info.D.I].A = (ushort)stream.DC();
        info.D.J[(int)info.D.I].B = (ushort)stream.DC();
        info.D.J[(int)info.D.I].C = (ushort)stream.DC();
        info.D.J[(int)info.D.I].D = (ushort)stream.DC();
        // The mapping's size D is scaled by D.B like the other measurements, truncated back to 16
        // bits.
        info.D.J[(int)info.D.I].D = (ushort)(info.D.J[(int)info.D.I].D * info.D.B);
        info.D.I += 1U;
        // The code treats a V sub-record as 14 bytes of header and four values; any remaining
        // bytes are skipped.
        stream.OB((long)(fieldLength - 14), (UDB)1);
      }
      else
      {
        // Other sub-records are skipped as having 6 bytes already read.
        stream.OB((long)(fieldLength - 6), (UDB)1);
      }
    }
  }

  /// <summary>
  /// Builds the page info for pageIndex. It sets defaults, then walks the records, gathering the
  /// descriptor, font mappings and initial control settings until it reaches the page-boundary
  /// record chosen by the counter.
  /// </summary>
  public override IY RP(YDB stream, int pageIndex, bool loadMetadata, BY options)
  {
    QLB.OLB readOptions = (QLB.OLB)options;
    QLB.PLB pageInfo = new QLB.PLB();
    // The scale factor from the options multiplies every length value read from here on.
    pageInfo.D.B = readOptions.F;
    pageInfo.D.G = new byte[256];
    // D.F starts as the default table and D.N as clear, so text uses the default translation and
    // the current font until a 240/241 or 246/247 sequence changes them.
    pageInfo.D.F = QLB.EbcdicToAscii;
    pageInfo.D.O = System.Drawing.Color.FromArgb(0, 0, 0);
    pageInfo.D.N = false;
    int pageCounter = 0;
    stream.BC = (DBB)1;
    bool reading = true;
    UJB.PJB fieldType;
    do
    {
      ushort fieldLength = (ushort)stream.DC();
      fieldType = (UJB.PJB)stream.FC();
      short reserved = stream.DC();
      long start = stream.GB;
      if (fieldLength < 8)
      {
        break;
      }
      if (fieldType == UJB.PJB.M)
      {
        this.ReadTextDescriptor(stream, pageInfo);
      }
      else if (fieldType == UJB.PJB.S)
      {
        // Page-boundary records are counted from 0. pageIndex 0 stops at the first. pageIndex 2
        // advances the counter to 1 and then 2 on the first two, and stops at the third.
        if (pageIndex == 0 || pageIndex == pageCounter)
        {
          reading = false;
        }
        else
        {
          pageCounter++;
        }
      }
      else if (fieldType == UJB.PJB.U)
      {
        this.ReadFontMappings(stream, pageInfo, (int)fieldLength);
      }
      else if (fieldType == UJB.PJB.N)
      {
        this.ReadTextDescriptor(stream, pageInfo);
        this.ReadControlSequences(stream, pageInfo, (int)fieldLength);
      }
      // Absolute seek to the end of the record, so readers that consume more or less than the body
      // still leave the stream on the next header.
      long pos = stream.OB(start + (long)fieldLength - 8L, (UDB)0);
    }
    while (reading);
    // The extents are truncated to 16 bits and kept in P and Q; UP sizes the page from them and
    // the metadata leaves report them.
    pageInfo.D.P = (short)pageInfo.D.A.E;
    pageInfo.D.Q = (short)pageInfo.D.A.F;
    pageInfo.CL = new ImageGear.Core.ImGearRGBQuad[256];
    // Loads all 256 palette entries from the default triples, whatever the file contains.
    for (int i = 0; i < 256; i++)
    {
      int offset = i * 3;
      pageInfo.CL[i].Red = QLB.DefaultPalette[offset];
      pageInfo.CL[i].Green = QLB.DefaultPalette[offset + 1];
      pageInfo.CL[i].Blue = QLB.DefaultPalette[offset + 2];
    }
    pageInfo.D.R = new ImageGear.Core.ImGearResolution((ImageGear.Core.ImGearResolutionUnits)0);
    // When metadata is requested, P and Q are exposed as leaves 1001 and 1002 under a tree of
    // format 8.
    if (loadMetadata)
    {
      pageInfo.AL = new ImageGear.Core.ImGearMetadataTree((ImageGear.Formats.ImGearMetadataFormats)8, 8);
      pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)8, 1001, pageInfo.D.P, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
      pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)8, 1002, pageInfo.D.Q, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
    }
    return pageInfo;
  }

  /// <summary>
  /// Builds a single-entry list of supported colour spaces and leaves the save check to GZ.U.
  /// </summary>
  public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool check)
  {
    System.Collections.ArrayList colorSpaces = new System.Collections.ArrayList();
    int value = colorSpaces.Add(new EZ((ImageGear.Core.ImGearColorSpaceIDs)3, 1, 0, null));
    return GZ.U(page, colorSpaces, saveOptions, check);
  }

  /// <summary>
  /// Recognises the format by reading 5 bytes and testing bytes 2 to 4. Fewer than 5 available
  /// bytes means no match.
  /// </summary>
  public override bool JP(YDB stream)
  {
    if (!stream.KB(5L))
    {
      return false;
    }
    byte[] header = stream.LC(5);
    // The two accepted signatures share their first two tested bytes and differ only in the last.
    return (header[2] == 211 && header[3] == 168 && header[4] == 155) || (header[2] == 211 && header[3] == 168 && header[4] == 168);
  }

  /// <summary>
  /// Registers the scale parameter with default 1.0; PP reads it back and RP copies it into D.B.
  /// </summary>
  private void InitializeControlParameters()
  {
    this.G.B(new ImageGear.Formats.ImGearControlParameter(POB.B(6760), 1.0));
  }

  /// <summary>
  /// Returns read options holding the current value of the scale parameter; RP casts its options
  /// argument back to this type.
  /// </summary>
  public override BY PP()
  {
    QLB.OLB readOptions = new QLB.OLB();
    readOptions.F = (double)this.G.GetByName(POB.B(6760)).Value;
    return readOptions;
  }

  /// <summary>
  /// Creates an empty page for the info that RP returned. Its pixel size comes from the extents in
  /// 1/1440-inch units and the screen DPI.
  /// </summary>
  public override ImageGear.Core.ImGearRasterPage UP(IY info)
  {
    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(10, 10, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
    graphics.Clear(System.Drawing.Color.White);
    // The DPI is taken from a Graphics on a throwaway bitmap, and both are disposed once read.
    float dpiX = graphics.DpiX;
    float dpiY = graphics.DpiY;
    bitmap.Dispose();
    graphics.Dispose();
    QLB.PLB pageInfo = (QLB.PLB)info;
    int[] allocationArray = new int[]
    {
      8,
      8,
      8
    };
    // Each size is DPI * extent / 1440 rounded by adding 0.5; at 96 DPI an extent of 11520 gives
    // 768.5, truncated to 768. The page has three 8-bit channels.
    return new ImageGear.Core.ImGearRasterPage((int)((short)(dpiY * (float)pageInfo.D.P / 1440f + 0.5)), (int)((short)(dpiX * (float)pageInfo.D.Q / 1440f + 0.5)), new ImageGear.Core.ImGearColorSpace((ImageGear.Core.ImGearColorSpaceIDs)1), allocationArray, false)
    {
      DIB = 
      {
        ImageResolution = pageInfo.D.R
      },
      Metadata = 
      {
        Child = info.AL
      }
    };
  }

  public override void EQ(ImageGear.Core.ImGearRasterPage page, YDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY options)
  {
  }

  /// <summary>
  /// Read options carrying the scale factor that PP fills and RP reads.
  /// </summary>
  internal class OLB : BY
  {
    public double F;
  }

  /// <summary>
  /// Per-page information returned by RP and passed to UP and TP; D holds the parsing and drawing
  /// state that the methods above share.
  /// </summary>
  public class PLB : IY
  {
    public NLB D;

    /// <summary>
    /// Always reports compression value 1.
    /// </summary>
    public override ImageGear.Formats.ImGearCompressions ZK
    {
      get
      {
        return (ImageGear.Formats.ImGearCompressions)1;
      }
    }
  }
}
}
