/*
 * Turns a plotter command stream of two-letter mnemonics with numeric arguments into vector
 * entities through JPD calls. XC checks the leading bytes to decide whether a stream is in this
 * format. YC resets state, runs ParseCommands and, when the requested page was reached, sets the
 * output height from the drawing's extents and picks a background colour. ParseCommands maps each
 * mnemonic to its index in commandMnemonics and dispatches to a handler. Handlers read arguments
 * with ReadNumber and share the pen position TB/UB, text position JB/KB, pen-down flag NB, palette
 * N and scaling window P..W, creating entities only while IB is false.
 */
using System;
using System.Globalization;
using ImageGear.Core;
using ImageGear.Vector;
namespace A {
internal class SQD {
	public enum QQD {
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W,
		X, Y, Z, AB, BB, CB, DB, EB, FB, GB, HB, IB, JB, KB, LB, MB, NB, OB,
		PB, QB, RB, SB, TB, UB, VB, WB, XB, YB, ZB, AC, BC, CC, DC, EC, FC,
		GC, HC, IC, JC, KC, LC, MC, NC, OC, PC, QC, RC, SC, TC, UC
	}
	/// <summary>
	/// Outcome of ReadNumber. Callers cast it to int and test 0 (a comma or space followed, so more
	/// arguments may come), 1 (the number ended at ';', a line end, a letter or a full buffer) and
	/// 2 (no number was read), so the member order must not change.
	/// </summary>
	private enum ReadResult {
		Separated, Terminated, Missing
	}
	/// <summary>
	/// Decodes one signed integer from a run of bytes. Bytes below terminatorStart are digits,
	/// lowest weight first, and the first byte at or above it is the last and most significant
	/// digit. The 8-bit layout gives 6 bits per digit with terminators from 191; the 7-bit layout
	/// gives 5 bits per digit with terminators from 95.
	/// </summary>
	private class EncodedNumberReader {
		private int baseMultiplier;
		/// <summary>
		/// Holds at most 1023 digits; further digit bytes are still consumed from the reader but
		/// dropped.
		/// </summary>
		private byte[] digits = new byte[1024];
		private byte terminatorStart;
		/// <summary>
		/// Highest byte PolylineEncoded accepts as the start of a number; anything above it or
		/// below 63 acts as a pen-up separator there.
		/// </summary>
		private byte maxByte;
		private int bitsPerDigit;
		public EncodedNumberReader() {
			SetBits(8);
		}
		public byte MaxByte() {
			return maxByte;
		}
		/// <summary>
		/// Any value other than 8 selects the 5-bit layout. PolylineEncoded switches with 7 and
		/// builds a fresh reader on each call, so every encoded command starts in the 8-bit layout.
		/// </summary>
		public void SetBits(int bits) {
			if (bits == 8) {
				baseMultiplier = 64;
				terminatorStart = 191;
				maxByte = 254;
				bitsPerDigit = 6;
			} else {
				baseMultiplier = 32;
				terminatorStart = 95;
				maxByte = 126;
				bitsPerDigit = 5;
			}
		}
		/// <summary>
		/// current is the first byte, already taken by the caller; further bytes come from
		/// reader.LB() until one reaches terminatorStart. Digit bytes contribute current - 63, the
		/// terminator current - terminatorStart. In the 8-bit layout, bytes 65 then 193 give digits
		/// 2 and 2, sum 2 + 2*64 = 130, result 65; a lone 194 gives digit 3, which is odd, so the
		/// result is -(3-1)/2 = -1.
		/// </summary>
		public int ReadValue(VDB reader, byte current) {
			int value, half;
			int count;
			int multiplier;
			count = 0;
			while(current < terminatorStart) {
				if (count < digits.Length - 1) {
					digits[count++] = (byte)(current - 63);
				}
				current = reader.LB();
			}
			digits[count] = (byte)(current - terminatorStart);
			value = 0;
			// Starts one digit width above the top weight, so the shift at the head of each pass
			// gives 2^(bitsPerDigit*count) for the terminator digit and 1 for digits[0].
			multiplier = baseMultiplier << bitsPerDigit * count;
			for(; count >= 0; count--) {
				multiplier = multiplier >> bitsPerDigit;
				value += digits[count] * multiplier;
			}
			// The low bit carries the sign: even sums map to value/2 and odd sums to -(value-1)/2,
			// so sums 0, 1, 2, 3, 4 decode as 0, 0, 1, -1, 2.
			if ((value & 1) != 0) {
				return 0 - (value - 1) / 2;
			} else {
				half = value / 2;
				return half;
			}
		}
	}
	/// <summary>
	/// Document handle from the constructor. When it is zero, ResetState sets IB, so only positions
	/// are tracked and no entity is made.
	/// </summary>
	public IntPtr A;
	/// <summary>
	/// B is the block every handler passes to JPD.GF before attaching a new entity. Rotate can
	/// point it at a child block, and C keeps the top block made in ParseCommands so Rotate can
	/// return to it.
	/// </summary>
	public IntPtr B;
	public IntPtr C;
	/// <summary>
	/// Copied from settings.TC by ResetState. YC chooses its background colour search and PenColor
	/// chooses pen 0's colour depending on whether this is zero.
	/// </summary>
	public int D;
	/// <summary>
	/// E is the output width given to the constructor. F starts equal to it, and YC replaces it
	/// with a height scaled by the drawing's aspect ratio.
	/// </summary>
	public int E;
	public int F;
	public ImGearColorSpaceIDs G;
	/// <summary>
	/// Palette of 256 pens, filled from defaultPalette by ResetState and changed by PenColor; O
	/// selects the current entry.
	/// </summary>
	public ImGearRGBQuad[] N = new ImGearRGBQuad[256];
	public int H;
	public int I;
	/// <summary>
	/// Byte that ends label text in Label. ResetState sets it to 3, and mnemonic index 16 replaces
	/// it with the byte that follows the mnemonic.
	/// </summary>
	public byte J;
	/// <summary>
	/// When false, ParseCommands skips every letter, so no mnemonic runs until an escape sequence
	/// sets it again through HandleEscapeSequence.
	/// </summary>
	public bool K;
	/// <summary>
	/// L supplies the text sizes and angles that Label and CharacterPlot use; M receives the values
	/// ReadPictureInfo parses.
	/// </summary>
	public TQD L;
	public TQD M;
	/// <summary>
	/// Index of the current pen into N and SB. SelectPen only accepts values 0..255, Initialize
	/// sets 1, and PolylineEncoded may set it from an encoded value.
	/// </summary>
	public int O;
	/// <summary>
	/// P,Q and R,S are two corners in plotter units set by InputP1P2. T,U and V,W are the user-unit
	/// window that Scale sets and InputP1P2 resets to match, so (R-P)/(V-T) is the x scale used by
	/// Scale and PenWidth.
	/// </summary>
	public float P;
	public float Q;
	public float R;
	public float S;
	public float T;
	public float U;
	public float V;
	public float W;
	/// <summary>
	/// Tick lengths as multiples of |V-T| on the positive and negative side, set by TickLength and
	/// read by XTick and YTick.
	/// </summary>
	public float X;
	public float Y;
	/// <summary>
	/// Z is the current line type and AB the one LineType restores on 99; BB and CB are the
	/// matching pattern lengths passed to JPD.NN.
	/// </summary>
	public int Z;
	public int AB;
	public float BB;
	public float CB;
	/// <summary>
	/// True for absolute coordinates. PlotAbsolute sets it, PlotRelative clears it, and PenDown and
	/// PenUp interpret their numbers by whichever of the two ran last.
	/// </summary>
	public bool DB;
	/// <summary>
	/// Pen thickness set by PenThickness and reset to 0.35 by SelectPen and ResetDefaults.
	/// </summary>
	public float EB;
	/// <summary>
	/// FB selects the fill type for CreateFillPattern; GB is compared against angle thresholds
	/// there and HB is shifted into the pattern for type 10. Every fill that is drawn resets FB to
	/// 0, so a fill type lasts for one fill.
	/// </summary>
	public int FB;
	public float GB;
	public float HB;
	/// <summary>
	/// When true, handlers still consume arguments and move the position but create no entities. It
	/// is true for pages other than the requested one and whenever there is no document.
	/// </summary>
	public bool IB;
	/// <summary>
	/// Text position. SetPosition moves it together with the pen position, while Label and
	/// CharacterPlot move it alone.
	/// </summary>
	public float JB;
	public float KB;
	/// <summary>
	/// Start point of the last label, used by CharacterPlot to return to that column when it gets
	/// no numbers.
	/// </summary>
	public float LB;
	public float MB;
	/// <summary>
	/// Pen-down flag: geometry handlers draw only while it is true. PenDown sets it, PenUp and
	/// NextPage clear it.
	/// </summary>
	public bool NB;
	/// <summary>
	/// OB is the entity PolygonMode mode 0 creates and PB marks polygon mode as active. While both
	/// are set, drawing handlers add vertices to OB instead of making new polylines; QB/RB hold the
	/// pen position at the moment polygon mode began.
	/// </summary>
	public IntPtr OB;
	public int PB;
	public float QB;
	public float RB;
	/// <summary>
	/// Line width per pen, indexed by O and written by PenWidth. ResetState sets every slot to
	/// 0.35.
	/// </summary>
	public float[] SB = new float[1024];
	/// <summary>
	/// Current pen position in user units, moved through SetPosition; relative commands add their
	/// offsets to it.
	/// </summary>
	public float TB;
	public float UB;
	/// <summary>
	/// Width unit flag from WidthUnit: 0 or 1, selecting one of two width formulas in PenWidth.
	/// </summary>
	public int VB;
	/// <summary>
	/// Cleared by any command that draws. The conditional page advance, index 70, only advances
	/// while it is false, so repeated advances do not add empty pages.
	/// </summary>
	private bool pageEmpty;
	private const char EscapeChar = '\u001b';
	private const char CommandTerminator = ';';
	private const char LabelSeparator = ':';
	private const int MaxTokenLength = 1024;
	private const int DefaultP2X = 8128;
	private const int DefaultP2Y = 10160;
	private const float DefaultPenWidth = 0.35f;
	private const ushort LineType1Pattern = 0x8000;
	private const ushort LineType3Pattern = 0xfffc;
	private const ushort LineType2Pattern = 0xfff0;
	private const ushort LineType5Pattern = 0xff18;
	private const ushort LineType4Pattern = 0xff88;
	private const ushort LineType6Pattern = 0xffb6;
	private const ushort LineType7Pattern = 0xff24;
	private const ushort LineType8Pattern = 0xff5a;
	private char[] separators = new char[] {',', ' ', '\x0000'};
	private String escapeSequence = "1394583894";
	/// <summary>
	/// Shared scratch buffer for ReadNumber and ReadPictureInfo; each use ends its token with '\0'
	/// for TokenToString.
	/// </summary>
	private char[] tokenBuffer = new char[1024];
	/// <summary>
	/// Keeps the height equal to the width until YC computes it. The block handles stay zero until
	/// ParseCommands makes the top block.
	/// </summary>
	public SQD(IntPtr document, int width) {
		this.A = document;
		E = width;
		F = width;
		G = ImGearColorSpaceIDs.I;
		B = IntPtr.Zero;
		C = IntPtr.Zero;
		pageEmpty = true;
	}

	/// <summary>
	/// Strings XC and SkipPreamble compare against the start of a stream and the end of a preamble;
	/// SkipPreamble compares five characters of each.
	/// </summary>
	private static String preambleStart = ISD.B(38230);
	private static String preambleEnd = ISD.B(38241);
	/// <summary>
	/// 72 two-character mnemonics. LookupCommand returns the position of a match, and that position
	/// is the case number ParseCommands and XC switch on, so the entries must keep their order.
	/// </summary>
	private static String[] commandMnemonics = new String[] {
		ISD.B(38252), ISD.B(38257), ISD.B(38262), ISD.B(38267),
		ISD.B(38272), ISD.B(38277), ISD.B(38282), ISD.B(38287),
		ISD.B(38292), ISD.B(38297), ISD.B(38302), ISD.B(38307),
		ISD.B(38312), ISD.B(38317), ISD.B(38322), ISD.B(38327),
		ISD.B(38332), ISD.B(38337), ISD.B(38342), ISD.B(38347),
		ISD.B(38352), ISD.B(38357), ISD.B(38362), ISD.B(38367),
		ISD.B(38372), ISD.B(38377), ISD.B(38382), ISD.B(38387),
		ISD.B(38392), ISD.B(38397), ISD.B(38402), ISD.B(38407),
		ISD.B(38412), ISD.B(38417), ISD.B(38422), ISD.B(38427),
		ISD.B(38432), ISD.B(38437), ISD.B(38442), ISD.B(38447),
		ISD.B(38452), ISD.B(38457), ISD.B(38462), ISD.B(38467),
		ISD.B(38472), ISD.B(38477), ISD.B(38482), ISD.B(38487),
		ISD.B(38492), ISD.B(38497), ISD.B(38502), ISD.B(38507),
		ISD.B(38512), ISD.B(38517), ISD.B(38522), ISD.B(38527),
		ISD.B(38532), ISD.B(38537), ISD.B(38542), ISD.B(38547),
		ISD.B(38552), ISD.B(38557), ISD.B(38562), ISD.B(38567),
		ISD.B(38572), ISD.B(38577), ISD.B(38582), ISD.B(38587),
		ISD.B(38592), ISD.B(38597), ISD.B(38602), ISD.B(38607)
	};

	/// <summary>
	/// Restores the settings that ResetState, Initialize and SetDefaults share: tick lengths 1 and
	/// 0, line type 100 with pattern length 0.04 in both the current and saved slots, absolute
	/// coordinates and thickness 0.35.
	/// </summary>
	private void ResetDefaults() {
		X = 1;
		Y = 0;
		Z = 100;
		AB = 100;
		BB = 0.04f;
		CB = 0.04f;
		DB = true;
		EB = 0.35f;
	}

	/// <summary>
	/// Compares text against buffer from offset, one char to one byte. The caller must leave at
	/// least text.Length bytes after offset.
	/// </summary>
	private static bool MatchesAt(byte[] buffer, int offset, String text) {
		int index = 0;
		while(index < text.Length) {
			if (buffer[offset + index] != text[index]) {
				break;
			}
			index++;
		}
		if (index == text.Length) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Prepares every field for a fresh parse before ParseCommands: mnemonic parsing on, label
	/// terminator 3, default text sizes, both coordinate windows at 0,0 to 8128,10160, no fill, no
	/// polygon mode, the default palette and default pen widths. IB starts true only when there is
	/// no document; ParseCommands may set it for page selection.
	/// </summary>
	private void ResetState(NQD settings) {
		K = true;
		D = settings.TC;
		J = 3;
		L.B = 140;
		L.C = 116.66666f;
		ResetDefaults();
		P = Q = 0f;
		R = 8128;
		S = 10160;
		T = U = 0f;
		V = 8128;
		W = 10160;
		FB = 0;
		GB = 0;
		HB = 0;
		if (this.A == IntPtr.Zero) {
			IB = true;
		} else {
			IB = false;
		}
		JB = 0;
		KB = 0;
		LB = 0f;
		MB = 0f;
		NB = false;
		OB = IntPtr.Zero;
		PB = 0;
		QB = 0f;
		RB = 0f;
		SB[O] = 0f;
		TB = 0;
		UB = 0;
		VB = 0;
		// defaultPalette is consumed as blue, green, red triples, 768 bytes for the 256 pens, with
		// the reserved byte set to 0.
		int paletteIndex = 0;
		for(int entry = 0; entry < 256; entry++) {
			N[entry].Blue = (byte)defaultPalette[paletteIndex++];
			N[entry].Green = (byte)defaultPalette[paletteIndex++];
			N[entry].Red = (byte)defaultPalette[paletteIndex++];
			N[entry].Reserved = (byte)0;
		}
		pageEmpty = true;
		// Every pen starts at DefaultPenWidth.
		for(int pen = 0; pen < SB.Length; pen++) {
			SB[pen] = 0.35f;
		}
	}

	private static byte[] defaultPalette = new byte[] {0x00, 0x00, 0x00, 0xff,
		0xff, 0xff, 0x00, 0x00, 0xff, 0x00, 0xff, 0x00, 0x00, 0xff,
		0xff, 0xff, 0x00, 0x00, 0xff, 0x00, 0xff, 0xff, 0xff, 0x00,
		0xff, 0xff, 0xff, 0x00, 0x00, 0xff, 0x00, 0xff, 0x00, 0x00,
		0xff, 0xff, 0xff, 0x00, 0x00, 0xff, 0x00, 0xff, 0xff, 0xff,
		0x00, 0xff, 0xff, 0xff, 0xff, 0x00, 0x66, 0xcc, 0x00, 0x66,
		0x99, 0x33, 0x66, 0x66, 0x00, 0x66, 0x33, 0x00, 0x66, 0x00,
		0x00, 0x66, 0xff, 0xff, 0x33, 0xcc, 0xff, 0x66, 0x99, 0xff,
		0x33, 0x66, 0xff, 0x33, 0x33, 0xff, 0x33, 0xff, 0xcc, 0x66,
		0xcc, 0xcc, 0x33, 0x99, 0xcc, 0x33, 0x66, 0xcc, 0x33, 0x33,
		0xcc, 0x33, 0x00, 0xcc, 0x33, 0xff, 0x99, 0x33, 0xcc, 0x99,
		0x33, 0x99, 0x99, 0x66, 0x66, 0x99, 0x33, 0x33, 0x99, 0x33,
		0x00, 0x99, 0x66, 0xff, 0x66, 0x33, 0xcc, 0x66, 0x33, 0x99,
		0x66, 0x33, 0x66, 0x66, 0x33, 0x33, 0x66, 0x33, 0x00, 0x66,
		0x33, 0xff, 0x33, 0x33, 0xcc, 0x33, 0x33, 0x99, 0x33, 0x33,
		0x66, 0x33, 0x33, 0x33, 0x33, 0x33, 0x00, 0x33, 0x33, 0xff,
		0x00, 0x33, 0xcc, 0x00, 0x33, 0x99, 0x00, 0x66, 0x66, 0x00,
		0x33, 0x33, 0x00, 0x33, 0x00, 0x00, 0x33, 0xcc, 0xff, 0x33,
		0x99, 0xff, 0x00, 0x66, 0xff, 0x00, 0xff, 0xcc, 0x33, 0xcc,
		0xcc, 0x00, 0x99, 0xcc, 0x00, 0x66, 0xcc, 0x00, 0x33, 0xcc,
		0x00, 0x00, 0xcc, 0x00, 0xff, 0x99, 0x00, 0xcc, 0x99, 0x00,
		0x99, 0x99, 0x33, 0x66, 0x99, 0x00, 0x33, 0x99, 0x00, 0x00,
		0x99, 0x33, 0xff, 0x66, 0x00, 0xcc, 0x66, 0x00, 0x99, 0x66,
		0x00, 0x66, 0x66, 0x00, 0x33, 0x66, 0x00, 0x00, 0x66, 0x00,
		0xff, 0x33, 0x00, 0xcc, 0x33, 0x00, 0x99, 0x33, 0x00, 0x66,
		0x33, 0x00, 0x33, 0x33, 0x00, 0x00, 0x33, 0x00, 0xcc, 0x00,
		0x00, 0x99, 0x00, 0x33, 0x66, 0x00, 0x00, 0x33, 0x00, 0x00,
		0x00, 0x99, 0x99, 0x99, 0x00, 0x99, 0x00, 0x00, 0x99, 0x99,
		0x99, 0x00, 0x00, 0x99, 0x00, 0x99, 0x00, 0x00, 0x5a, 0xff,
		0xde, 0xa0, 0xa0, 0xa0, 0x88, 0x88, 0x88, 0x79, 0x79, 0x79,
		0x69, 0x69, 0x69, 0x34, 0x34, 0x34, 0x4d, 0x4d, 0x4d, 0x28,
		0x28, 0x28, 0x22, 0x22, 0x22, 0x1c, 0x1c, 0x1c, 0x15, 0x15,
		0x15, 0x0e, 0x0e, 0x0e, 0x59, 0x35, 0x0f, 0xff, 0xff, 0xcc,
		0xcc, 0xff, 0xff, 0xcc, 0xff, 0xcc, 0xff, 0xcc, 0xcc, 0xe9,
		0xe9, 0xe9, 0xe3, 0xe3, 0xe3, 0xdd, 0xdd, 0xdd, 0xd6, 0xd6,
		0xd6, 0xaa, 0xaa, 0xaa, 0xb2, 0xb2, 0xb2, 0xbd, 0xbd, 0xbd,
		0xc6, 0xc6, 0xc6, 0x00, 0x83, 0x7f, 0x00, 0xaf, 0xaf, 0x29,
		0xff, 0x6c, 0x33, 0x13, 0x00, 0x10, 0x29, 0x39, 0x18, 0x18,
		0x29, 0x52, 0x56, 0x6f, 0xcc, 0x00, 0xff, 0x99, 0xff, 0xff,
		0x66, 0xff, 0xff, 0x33, 0xff, 0xff, 0xff, 0xcc, 0xff, 0xcc,
		0xcc, 0xff, 0x99, 0xcc, 0xff, 0x66, 0xcc, 0xff, 0x33, 0xcc,
		0xff, 0x00, 0xcc, 0xff, 0xff, 0x99, 0xff, 0xcc, 0x99, 0xff,
		0x99, 0x99, 0xff, 0x66, 0x99, 0xff, 0x33, 0x99, 0xff, 0x00,
		0x99, 0xff, 0xff, 0x66, 0xff, 0xcc, 0x66, 0xff, 0x99, 0x66,
		0xff, 0x66, 0x66, 0xff, 0x33, 0x66, 0xff, 0x00, 0x66, 0xff,
		0xff, 0x33, 0xff, 0xcc, 0x33, 0xff, 0x99, 0x33, 0xff, 0x66,
		0x33, 0xff, 0x33, 0x33, 0xff, 0x00, 0x33, 0xff, 0x99, 0x00,
		0xff, 0x66, 0x00, 0xff, 0x33, 0x00, 0xff, 0xff, 0x00, 0xcc,
		0xcc, 0xff, 0x00, 0x99, 0xff, 0xcc, 0x66, 0xff, 0xcc, 0x33,
		0xff, 0xcc, 0x00, 0xff, 0xcc, 0xff, 0xcc, 0x00, 0xcc, 0xcc,
		0xcc, 0x99, 0xcc, 0xcc, 0x66, 0xcc, 0xcc, 0x33, 0xcc, 0xcc,
		0x00, 0xcc, 0xcc, 0xff, 0x99, 0xcc, 0xcc, 0x99, 0xcc, 0x99,
		0x99, 0xcc, 0x66, 0x99, 0xcc, 0x33, 0x99, 0xcc, 0x00, 0x99,
		0xcc, 0xff, 0x66, 0xcc, 0xcc, 0x66, 0xcc, 0x99, 0x66, 0xcc,
		0x66, 0x66, 0xcc, 0x33, 0x66, 0xcc, 0x00, 0x66, 0xcc, 0xff,
		0x33, 0xcc, 0xcc, 0x33, 0xcc, 0x99, 0x33, 0xcc, 0x66, 0x33,
		0xcc, 0x33, 0x33, 0xcc, 0x00, 0x33, 0xcc, 0xcc, 0x00, 0xcc,
		0x99, 0x00, 0xcc, 0x66, 0x00, 0xcc, 0x33, 0x00, 0xcc, 0x00,
		0x00, 0xcc, 0xff, 0xff, 0x99, 0xcc, 0xff, 0x99, 0x99, 0xff,
		0x99, 0x66, 0xff, 0x99, 0x33, 0xff, 0x99, 0x00, 0xff, 0x99,
		0xff, 0xcc, 0x99, 0xcc, 0xcc, 0x99, 0x99, 0xcc, 0x99, 0x66,
		0xcc, 0x99, 0x33, 0xcc, 0x99, 0x00, 0xcc, 0x99, 0xff, 0x99,
		0x99, 0xcc, 0x99, 0x99, 0x99, 0x99, 0x99, 0x66, 0x99, 0x99,
		0x33, 0x99, 0x99, 0xff, 0x66, 0x99, 0xcc, 0x66, 0x99, 0x99,
		0x66, 0x99, 0x66, 0x66, 0x99, 0x33, 0x66, 0x99, 0x00, 0x66,
		0x99, 0xff, 0x33, 0x99, 0xcc, 0x33, 0x99, 0x66, 0x33, 0x99,
		0x33, 0x33, 0x99, 0x00, 0x33, 0x99, 0xff, 0x00, 0x99, 0xcc,
		0x00, 0x99, 0x66, 0x00, 0x99, 0x33, 0x00, 0x99, 0x00, 0xff,
		0x33, 0x33, 0xff, 0x00, 0xff, 0x66, 0x66, 0x66, 0xcc, 0x66,
		0x66, 0xff, 0x66, 0x33, 0xff, 0x66, 0xff, 0xff, 0x66, 0xcc,
		0xcc, 0x66, 0x99, 0xff, 0x66, 0x33, 0xcc, 0x66, 0x00, 0xff,
		0x66, 0xff, 0x99, 0x66, 0xcc, 0x99, 0x66, 0x99, 0xcc, 0x66,
		0x66, 0x99, 0x66, 0x33, 0x99, 0x66, 0x00, 0xcc, 0x66, 0xcc,
		0x66, 0x66, 0x99, 0x66, 0x66, 0x66, 0x66, 0x66, 0x33, 0x66,
		0x66, 0x00, 0x66, 0x66, 0x00, 0x04, 0x0f, 0xc5, 0x91, 0x5a,
		0x7f, 0x7f, 0x7f, 0x00, 0xff, 0xff, 0x80, 0x80, 0x00, 0x00,
		0x00, 0xff, 0xff, 0xff, 0x00, 0x00, 0xff, 0x00, 0xff, 0x00,
		0x00, 0xff, 0xff, 0xff
	};

	/// <summary>
	/// Names XC tries after ESC %; a match on any entry but the first accepts the stream, while the
	/// first needs the extra line check there.
	/// </summary>
	private static String[] pclSignatures = new String[] { "YL", "GS", "!R!",
		"CP", "!E!", "WU" };

	/// <summary>
	/// value² &lt; 1e-12 means |value| &lt; 1e-6; used to drop arcs with no radius or sweep.
	/// </summary>
	internal bool IsNearZero(float value) {
		if (value * value < 1e-12) {
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Same test on the difference: true when |first - second| &lt; 1e-6.
	/// </summary>
	internal bool AreNearlyEqual(float first, float second) {
		if ((first - second) * (first - second) < 1e-12) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Decides from at most 256 leading bytes whether the stream is in this format. A preamble,
	/// some ESC sequences or a '?I%' marker give an immediate answer; otherwise it counts
	/// consecutive known mnemonics and needs at least four. reader.OB(0, 0) is called after the
	/// bytes are taken, before any test.
	/// </summary>
	public static bool XC(VDB reader) {
		int command, position;
		byte[] buffer;
		int commandCount = 0;
		position = 0;
		// reader.JB is capped at 256, so the buffer and every scan below are at most 256 bytes.
		int length = reader.JB < 256 ? (int)reader.JB : 256;
		buffer = new byte[length];
		reader.MB(buffer, 0, length);
		reader.OB(0, (RDB)0);
		byte terminator = 0;

		// Leading spaces are ignored before any test.
		for(; buffer[position] == (byte)' '; position++);

		if (MatchesAt(buffer, position, preambleStart)) {
			return true;
		}

		if (buffer[position] == (byte)EscapeChar) {
			if (buffer[position + 1] == (byte)'%') {
				for(int signature = 0; signature < pclSignatures.Length; signature++) {
					if (MatchesAt(buffer, position + 2, pclSignatures[signature])) {
						// For the first signature, the bytes of the first line, without spaces,
						// are turned into a string for the check below.
						if (signature == 0) {
							char[] line = new char[length - position];
							int offset, end;
							for(offset = 0, end = 0;
								offset < length - position
								&& (buffer[position + offset] != (byte)'\n'
								&& buffer[position + offset] != (byte)'\r'); offset++) {
								if (buffer[position + offset] != (byte)' ') {
									line[offset] = (char)buffer[position + offset];
								}
							}
							line[end] = '\0';
							var text = new String(line);
							// Rejected only when that line, uppercased, contains MANAGEDDATABASE.
							return !text.ToUpper().Contains("MANAGEDDATABASE");
						} else {
							return true;
						}
					}
				}
			} else if (buffer[position + 1] == (byte)'.' || buffer[position + 1] == (byte)'E') {
				return true;
			}
			return false;
		} else if (buffer[position] == (byte)'?' && buffer[position + 1] == (byte)'I'
			&& buffer[position + 2] == (byte)'%' && buffer[position + 3] == (byte)'\x0004') {
			return true;
		}

		// Stops two bytes short of the end, since each step reads a two-byte mnemonic at position.
		length -= 2;
		for(; buffer[position] == (byte)';'; position++);
		while(position < length) {
			// The first pair that is not a mnemonic ends the count. For example "IN;SP1;PA0,0;PD;"
			// gives four mnemonics if those pairs are in commandMnemonics, which is enough to
			// accept.
			command = LookupCommand(new byte[] { buffer[position], buffer[position + 1] });
			if (command == -1) {
				break;
			}
			commandCount++;
			position += 2;
			// Index 16 takes the next byte as the label terminator; index 27 skips its text up to
			// that terminator so the label's letters are not counted as mnemonics.
			if (command == 16) {
				terminator = buffer[position];
				position++;
			} else if (command == 27) {
				for(; position < length && buffer[position] != terminator; position++);
				position++;
			}
			// Skips arguments and separators up to the next letter, where the next mnemonic must
			// start.
			for(; position < length && ((buffer[position] < (byte)'A' || buffer[position] > (byte)'Z')
				&& (buffer[position] < (byte)'a' || buffer[position] > (byte)'z')); position++);
			if (position >= length) {
				break;
			}
		}
		if (commandCount >= 4)
			return true;
		else
			return false;
	}

	public void YC(VDB reader, int page, NQD settings) {
		H = page;
		I = 0;

		// Any exception escaping ResetState or ParseCommands is discarded, so a stream that fails
		// part-way keeps the entities built and the page count reached.
		try {
			ResetState(settings);
			ParseCommands(reader);
		} catch {
			;
		}

		if (I == page) {
			var layout = IntPtr.Zero;
			int result;
			result = JPD.XO(this.A);
			result = JPD.FN(this.A, ref layout);
			if (layout != IntPtr.Zero) {
				float aspect;
				var extents = new ImGearVectorMinMax();
				JPD.XL(layout, ref extents);
				// Width over height of the drawing's extents. For x 0..8128 and y 0..10160 the
				// aspect is 0.8, and with E = 1000, F = (int)(1250 + 0.5) = 1250.
				aspect = ((extents.m_xmax - extents.m_xmin) / (extents.m_ymax - extents.m_ymin));
				F = (int)((float)E / aspect + 0.5);
				// A very wide drawing can round the height to 0, so it is kept at least 1.
				if (F <= 0)
					F = 1;

				int colorIndex;
				var background = new ImGearVectorColor();
				// With D nonzero the background is the first pure white pen, or pen 255 when no
				// pen is white; with D zero it is always pen 0.
				if (D != 0) {
					for(colorIndex = 0; colorIndex < 256; colorIndex++) {
						var entry = N[colorIndex];
						if (entry.Red == 255 && entry.Green == 255 && entry.Blue == 255)
							break;
					}
					if (colorIndex >= 256)
						colorIndex = 255;
				} else {
					colorIndex = 0;
				}
				background.m_r = (N[colorIndex].Red);
				background.m_g = (N[colorIndex].Green);
				background.m_b = (N[colorIndex].Blue);
				background.m_a = (255);

				result = JPD.GM(layout, background);
			} else {
				// Reaching the page without a layout from JPD.FN is treated as a failure.
				throw new System.Exception();
			}
		} else if (page != 0xffff) {
			ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, "SaveCfgError");
		}
	}

	/// <summary>
	/// Returns true when the stream starts with preambleStart, after consuming bytes up to the
	/// first run of five that matches preambleEnd.
	/// </summary>
	private bool SkipPreamble(VDB reader) {
		byte[] header = new byte[6];
		int index;

		long start = reader.GB;
		reader.MB(header, 0, 5);
		header[5] = 0;
		if (MatchesAt(header, 0, preambleStart)) {
			// A mismatching byte is consumed and the match restarts from the first character, so
			// the loop ends only on five matching bytes in a row.
			do {
				for(index = 0; index < 5; index++) {
					if (reader.LB() != preambleEnd[index]) {
						break;
					}
				}
			} while(index != 5);
			if (index == 5) {
				return true;
			}
		}
		// Without a preamble, the offset saved before the five-byte read is passed to reader.OB
		// and false is returned.
		reader.OB(start, (RDB)0);
		return false;
	}

	private void ParseCommands(VDB reader) {
		bool running;
		byte[] mnemonic = new byte[2];
		int command;

		int commandCount = 0;
		running = true;
		bool preambleFound = SkipPreamble(reader);
		// The top block is made once, linked to the layout from JPD.BN, and used as both C and B.
		if (IB == false) {
			IntPtr layout;
			int result;
			layout = IntPtr.Zero;
			result = JPD.BN(this.A, ref layout);
			result = JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref this.C);
			result = JPD.WL(layout, this.C);
			this.B = this.C;
			// A page other than 0 was requested, so drawing stays off until NextPage reaches it;
			// for 0 or 0xffff drawing starts at once.
			if (H != 0 && H != 0xffff)
				IB = true;
		}

		try {
			for(; running;) {
				mnemonic[0] = reader.LB();
				mnemonic[0] = (byte)Char.ToUpper((Char)mnemonic[0]);
				// ESC needs no second byte; LookupCommand maps it to 69 for HandleEscapeSequence.
				if (mnemonic[0] == EscapeChar) {
					;
				} else if (mnemonic[0] == (byte)'@') {
					do {
						mnemonic[0] = reader.LB();
					} while (mnemonic[0] != (byte)'\n');
					continue;
				} else if (!K || mnemonic[0] < (byte)'A' || mnemonic[0] > (byte)'Z') {
					continue;
				} else {
					mnemonic[1] = reader.LB();
				}

				command = LookupCommand(mnemonic);
				// Counts every dispatch; the cases for unknown pairs, Initialize and escape
				// sequences undo the count, so a page holding only those still counts as empty.
				commandCount++;
				switch (command) {
				case 4:
					SkipToNextCommand(reader);
					break;

				case 5:
					RelativeBezier(reader);
					pageEmpty = false;
					break;

				case 6:
					pageEmpty = false;
					AbsoluteBezier(reader);
					break;

				case 13:
					SetDefaults(reader);
					break;

				case 14:
					DirectionAbsolute(reader);
					break;

				case 15:
					DirectionRelative(reader);
					break;

				case 16:
					J = reader.LB();
					break;

				case 17:
					EdgeRectangleAbsolute(reader);
					pageEmpty = false;
					break;

				case 18:
					EdgePolygon(reader);
					break;

				case 19:
					EdgeRectangleRelative(reader);
					pageEmpty = false;
					break;

				case 22:
					FillType(reader);
					break;

				case 21:
					FillPolygon(reader);
					break;

				case 24:
					Initialize(reader);
					commandCount--;
					break;

				case 25:
					InputP1P2(reader);
					break;

				case 53:
					Scale(reader);
					break;

				case 54:
					ReadPictureInfo(reader);
					break;

				case 55:
					CharacterSizeAbsolute(reader);
					break;

				case 59:
					CharacterSizeRelative(reader);
					break;

				case 56:
					CharacterSlant(reader);
					break;

				case 27:
					Label(reader);
					pageEmpty = false;
					break;

				case 69:
					HandleEscapeSequence(reader);
					commandCount--;
					break;

				case 39:
					PlotAbsolute(reader);
					pageEmpty = false;
					break;

				case 40:
					PenColor(reader);
					break;

				case 44:
					PlotRelative(reader);
					pageEmpty = false;
					break;

				case 45:
					PlotSize(reader);
					break;

				case 49:
					FillRectangleAbsolute(reader);
					pageEmpty = false;
					break;

				case 51:
					FillRectangleRelative(reader);
					pageEmpty = false;
					break;

				case 0:
					ArcAbsolute(reader);
					pageEmpty = false;
					break;

				case 70:
					if (pageEmpty == false) {
						NextPage(reader);
						if (H < I) {
							I--;
							running = false;
						} else {
							commandCount = 0;
						}
						pageEmpty = true;
					}
					break;

				// Unconditional page advance, with the same stop rule as case 70.
				case 1:
					NextPage(reader);
					if (H < I) {
						I--;
						running = false;
					} else {
						commandCount = 0;
					}
					pageEmpty = true;
					break;

				case 2:
					ArcRelative(reader);
					pageEmpty = false;
					break;

				case 3:
					ThreePointArc(reader);
					pageEmpty = false;
					break;

				case 8:
					Circle(reader);
					pageEmpty = false;
					break;

				case 9:
					CharacterPlot(reader);
					break;

				case 20:
					EdgeWedge(reader);
					pageEmpty = false;
					break;

				case 28:
					LineType(reader);
					break;

				case 41:
					PenDown(reader);
					break;

				case 42:
					PolylineEncoded(reader);
					pageEmpty = false;
					break;

				case 43:
					PolygonMode(reader);
					break;

				case 46:
					PenThickness(reader);
					break;

				case 47:
					PenUp(reader);
					break;

				case 48:
					PenWidth(reader);
					break;

				case 50:
					Rotate(reader);
					break;

				case 58:
					SelectPen(reader);
					break;

				case 61:
					TickLength(reader);
					break;

				case 63:
					UserLineType(reader);
					break;

				case 65:
					FillWedge(reader);
					pageEmpty = false;
					break;

				case 66:
					WidthUnit(reader);
					break;

				case 67:
					XTick(reader);
					pageEmpty = false;
					break;

				case 68:
					YTick(reader);
					pageEmpty = false;
					break;

				case 71:
					SkipUnsupportedCommand(reader);
					break;

				default:
					commandCount--;
					break;
				}
			}
		} catch {
			;
		}

		// A final page with no counted commands, such as the space after a closing page advance,
		// is not counted as a page.
		if (commandCount == 0) {
			I--;
		}
	}

	/// <summary>
	/// Returns the characters before the first '\0', or the whole array when there is none.
	/// </summary>
	private static String TokenToString(char[] token) {
		int length;
		for(length = 0; length < token.Length; length++) {
			if (token[length] == '\0') {
				break;
			}
			continue;
		}
		return new String(token, 0, length);
	}

	/// <summary>
	/// Case-insensitive linear search over the 72 mnemonics, comparing both characters. ESC returns
	/// 69 before the second byte is looked at, and -1 means the pair is unknown.
	/// </summary>
	private static int LookupCommand(byte[] mnemonic) {
		byte first, second;
		int index;
		first = (byte)Char.ToUpper((Char)mnemonic[0]);
		if (first == EscapeChar) {
			return 69;
		}
		second = (byte)Char.ToUpper((Char)mnemonic[1]);
		for(index = 0; index < 72; index++) {
			if (first == commandMnemonics[index][0]) {
				if (second == commandMnemonics[index][1]) {
					return index;
				}
			}
		};
		return -1;
	}

	/// <summary>
	/// Colour of the current pen O from the palette, fully opaque, with every bit of m_flags set.
	/// </summary>
	private ImGearVectorColorEx CurrentPenColor() {
		var color = new ImGearVectorColorEx();
		color.m_color.m_r = (N[O].Red);
		color.m_color.m_g = (N[O].Green);
		color.m_color.m_b = (N[O].Blue);
		color.m_color.m_a = (255);
		color.m_flags = (~0);
		return color;
	}

	/// <summary>
	/// Maps the absolute value of Z to a pattern word and passes it with the pattern length BB to
	/// JPD.NN. Types 0 and 1 share one pattern, 2 to 8 each have their own, and any other type,
	/// including the default 100, leaves the pattern 0. For example, Z = -3 gives 0xfffc.
	/// </summary>
	private int CreateLineStyle() {
		var pattern = 0;
		int result;
		int lineType;
		var style = 0;
		lineType = Z;
		if (lineType < 0) {
			lineType = -lineType;
		}
		switch (lineType) {
		case 1:
		case 0:
			pattern = 0x8000;
			break;

		case 2:
			pattern = 0xfff0;
			break;

		case 3:
			pattern = 0xfffc;
			break;

		case 4:
			pattern = 0xff88;
			break;

		case 5:
			pattern = 0xff18;
			break;

		case 6:
			pattern = 0xffb6;
			break;

		case 7:
			pattern = 0xff24;
			break;

		case 8:
			pattern = 0xff5a;
			break;

		default:
			if (lineType == 100) {
				pattern = 0;
			}
			break;
		}

		result = JPD.NN(this.A, pattern, BB, ref style);
		return style;
	}

	/// <summary>
	/// Chooses a fill pattern number from FB and passes it to JPD.PN. Type 3 picks among four
	/// patterns by the angle GB, type 4 among two, type 10 uses HB shifted left by 4, and any other
	/// type gives 0. For example, type 3 with GB = 45 gives 1, type 4 with GB = 90 gives 2, and
	/// type 10 with HB = 5 gives 80.
	/// </summary>
	private int CreateFillPattern() {
		var fill = 0;
		int pattern, result;
		pattern = 0;
		switch (FB) {
		case 3:
			if (GB < 22 || GB > 338) {
				pattern = 6;
			} else if (GB < 67) {
				pattern = 1;
			} else if (GB < 112) {
				pattern = 7;
			} else
				pattern = 4;
			break;

		case 4:
			if (GB < 22 || GB > 338 || (GB > 67 && GB < 112)) {
				pattern = 2;
			} else
				pattern = 3;
			break;

		case 10:
			pattern = (int)HB << 4;
			break;

		case 2:
			break;

		case 1:
			break;

		default:
			break;
		}

		result = JPD.PN(this.A, (ImGearVectFillPattern)pattern, 0, ref fill);
		return fill;
	}

	/// <summary>
	/// Reads one number. Leading spaces, tabs, line ends and commas are skipped, then characters
	/// collect until a separator, a line end, ';' or a letter, and the token is parsed with the
	/// invariant culture. For "12.5,7;" a first call gives Separated with 12.5 and a second gives
	/// Terminated with 7. Meeting ';' at once, or an unparsable token, gives Missing and leaves
	/// value unchanged.
	/// </summary>
	private ReadResult ReadNumber(VDB reader, ref float value) {

		char current = '\0';
		ReadResult result = ReadResult.Missing;

		for(; ; ) {
			current = (char)reader.LB();
			if (current == ' ') {
				;
			} else if (current == '\t') {
				;
			} else if (current == '\n') {
				;
			} else if (current == '\r') {
				;
			} else if (current == ',') {
				continue;
			} else
				break;
		}

		// Called once the skip loop has consumed the first non-blank character.
		reader.OB(-1, (RDB)1);

		int length;
		for(length = 0; length < MaxTokenLength; length++) {
			current = (char)reader.LB();
			current = Char.ToUpper(current);
			// A space before the first character is dropped by holding length at 0.
			if (current == ' ' && length == 0) {
				length--;
			} else if (current == ';') {
				break;
			} else if (current == ',') {
				break;
			} else if (current == ' ') {
				break;
			} else if (current == '\n') {
				break;
			} else if (current == '\r') {
				break;
			} else if (current >= 'A' && current <= 'Z') {
				var position = reader.OB(-1, (RDB)1);
				break;
			} else {
				tokenBuffer[length] = current;
			}
		}

		if (length != 0) {
			tokenBuffer[length] = '\0';
			try {
				value = (float)Convert.ToDouble(TokenToString(tokenBuffer), CultureInfo.InvariantCulture);
				// A comma or space after the number means more arguments may follow, which callers
				// use to keep reading pairs.
				if (current == ',' || current == ' ') {
					result = ReadResult.Separated;
				} else {
					result = ReadResult.Terminated;
				}
			} catch {
				;
			}

			return result;
		}

		return result;
	}

	/// <summary>
	/// Moves the pen position and the text position together to (x, y).
	/// </summary>
	private void SetPosition(float x, float y) {
		TB = JB = x;
		UB = KB = y;
	}

	/// <summary>
	/// Returns in deltaX/deltaY the step from the point at startAngle to the point at endAngle on
	/// an ellipse with radii radiusX, radiusY; deltaZ is always 0. Angles are brought into 0..2π,
	/// and each point's x comes from the tangent of its angle with the sign set by quadrant. Radius
	/// 10 from angle 0 to π/2 gives points (10, 0) and about (0, 10), so the delta is about (-10,
	/// 10).
	/// </summary>
	private void ArcEndOffset(float radiusX, float radiusY, float startAngle, float endAngle,
		ref float deltaX, ref float deltaY, ref float deltaZ) {

		// 6.2831855f is 2π as a float; negative angles are raised by whole turns before the
		// remainder.
		for(; startAngle < 0; startAngle += 6.2831855f) {
			;
		}

		for(; endAngle < 0; endAngle += 6.2831855f) {
			;
		}

		startAngle = (float)(startAngle % 6.2831855f);
		endAngle = (float)(endAngle % 6.2831855f);

		float slope, endY, startX, startY, startZ, endX, endZ;
		int quadrant;

		slope = (float)(Math.Tan(startAngle));
		if (slope < 0) {
			slope = -slope;
		}

		if (startAngle >= 0f && startAngle < Math.PI / 2d) {
			quadrant = 1;
		} else if (startAngle >= Math.PI / 2d && startAngle < Math.PI) {
			quadrant = 2;
			slope = -slope;
		} else if (startAngle >= Math.PI && startAngle < 3 * Math.PI / 2) {
			quadrant = 3;
		} else {
			quadrant = 4;
			slope = -slope;
		}

		// A tangent whose square exceeds 1e16 is taken as vertical, so the point sits straight
		// above or below the centre at radiusY.
		if (slope * slope > 1e+16f) {
			startX = 0;
			startY = quadrant == 1 || quadrant == 2 ? radiusY : -radiusY;
			startZ = 0;
		} else {
			// x = rx*ry / sqrt(rx²·m² + ry²) solves the ellipse for slope m; with equal radii r it
			// becomes r / sqrt(m² + 1).
			startX = radiusX * radiusY / (float)Math.Sqrt(radiusX * radiusX * slope * slope + radiusY * radiusY);
			if (quadrant == 2 || quadrant == 3)
				startX = -startX;
			startY = startX * slope;
			startZ = 0;
		}

		slope = (float)(Math.Tan(endAngle));
		if (slope < 0) {
			slope = -slope;
		}

		if (endAngle >= 0f && endAngle < Math.PI / 2d) {
			quadrant = 1;
		} else if (endAngle >= Math.PI / 2d && endAngle < Math.PI) {
			quadrant = 2;
			slope = -slope;
		} else if (endAngle >= Math.PI && endAngle < 3 * Math.PI / 2) {
			quadrant = 3;
		} else {
			quadrant = 4;
			slope = -slope;
		}

		if (slope * slope > 1e+16f) {
			endX = 0;
			endY = quadrant == 1 || quadrant == 2 ? radiusY : -radiusY;
			endZ = 0;
		} else {
			endX = radiusX * radiusY / (float)Math.Sqrt(radiusX * radiusX * slope * slope + radiusY * radiusY);
			if (quadrant == 2 || quadrant == 3)
				endX = -endX;
			endY = endX * slope;
			endZ = 0;
		}

		deltaX = endX - startX;
		deltaY = endY - startY;
		deltaZ = endZ - startZ;
	}

	/// <summary>
	/// Handles what follows ESC until 'E', ':' or a decision. A '%' followed by the digits of
	/// escapeSequence ends the sequence, skipping the rest of the line when '@' follows. Other '%'
	/// sequences are read as an optional '-', then '0' or '1', then 'A' to clear K or 'B' to set
	/// it, so "%-1B" turns mnemonic parsing back on. A second ESC ends the sequence at once, after
	/// a call to reader.OB(-1, 1).
	/// </summary>
	private void HandleEscapeSequence(VDB reader) {
		char current;
		int index;
		int length = escapeSequence.Length;
		int position;
		int done = 0;
		do {
			current = (char)reader.LB();
			current = Char.ToUpper(current);
			if (current == EscapeChar) {
				var offset = reader.OB(-1, (RDB)1);
				return;
			}

			if (current == 'E') {
				break;
			}

			if (current == '%') {
				position = (int)reader.GB;
				for(index = 0; index < length; index++) {
					current = (Char)reader.LB();
					current = Char.ToUpper(current);
					if (current != escapeSequence[index]) {
						break;
					}
				}
				if (index >= length) {
					current = (Char)reader.LB();
					current = Char.ToUpper(current);
					if (current == '@') {
						do {
							current = (Char)reader.LB();
						} while (current != '\n');
						done = 1;
					} else {
						done = 1;
						return;
					}
				} else {
					// On a mismatch, reader.OB is called with the position saved after '%' before
					// the mode characters are read.
					var offset = reader.OB(position, (RDB)0);
					current = (Char)reader.LB();
					current = Char.ToUpper(current);
					if (current == '-') {
						current = (Char)reader.LB();
						current = (Char)Char.ToUpper(current);
					}
					if (current == '1' || current == '0') {
						current = (Char)reader.LB();
						current = Char.ToUpper(current);
						if (current == 'A') {
							K = false;
							done = 1;
						} else if (current == 'B') {
							K = true;
							done = 1;
						}
					}
				}
			}
		} while (done == 0 && current != ':');
	}

	/// <summary>
	/// Reads key,value integer pairs separated by ',', ' ' or ';' until ';', storing keys 1, 3, 4,
	/// 5 and 6 in M. Key 3 stores 2.54 divided by the value. Key 7 names a picture format from a
	/// code, and an unknown code leaves M.H as it was. A token that Convert.ToInt32 cannot parse
	/// throws out of this method.
	/// </summary>
	private void ReadPictureInfo(VDB reader) {
		char current;
		int key = 0;
		String format = null;

		current = '\0';
		tokenBuffer[0] = '\0';
		int length = 0;
		int expectKey = 1;
		for(; ; ) {

			if (current == ';') {
				break;
			}
			current = (char)reader.LB();
			tokenBuffer[length] = current;
			length++;
			if (current == ',' || current == ' ' || current == ';') {
				tokenBuffer[length - 1] = '\0';
				length = 0;
				if (expectKey != 0) {
					key = Convert.ToInt32(TokenToString(tokenBuffer));
					expectKey = 0;
				} else {
					int value;
					value = Convert.ToInt32(TokenToString(tokenBuffer));
					expectKey = 1;
					switch (key) {
					case 1:
						M.A = value;
						break;

					case 2:
						break;

					case 3:
						M.C = (float)(2.54 / value);
						break;

					case 4:
						M.B = value;
						break;

					case 5:
						M.D = value;
						break;

					case 6:
						M.E = value;
						break;

					case 7: {
							switch (value) {
							case 4362:
								format = "Erdas";
								break;
							case 4168:
								format = "NTX";
								break;
							case 4140:
								format = "BMP";
								break;
							case 4116:
								format = "GIF";
								break;
							case 4099:
								format = "TIFF";
								break;
							case 4197:
								format = "DESQview";
								break;
							case 4102:
								format = "MSP";
								break;
							case 4297:
								format = "PCPaintBrush";
								break;
							case 4113:
								format = "PCX";
								break;
							case 4101:
								format = "PICT2";
								break;
							case 4148:
								format = "TGA";
								break;
							case 31402:
								format = "Windows RI";
								break;
							case 16602:
								format = "AutoCAD DWG";
								break;
							case 16686:
								format = "AutoCAD DXF";
								break;
							}
							if (format != null) {
								char[] name = new char[format.Length];
								for(int index = 0; index < format.Length; index++) {
									name[index] = format[index];
								}
								M.H = name;
							}
						}
						break;

					case 8:
						break;

					case 9:
						break;

					default:
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Lowers the pen and draws to each following point, absolute or relative according to DB. The
	/// first point of a call opens a polyline starting at the current position, or reuses OB in
	/// polygon mode, where the start vertex is skipped if the pen was already down. With no numbers
	/// it only sets NB, and the pen moves even when IB suppresses drawing.
	/// </summary>
	private void PenDown(VDB reader) {
		float x, y;
		ReadResult status;
		status = ReadResult.Missing;
		x = y = 0;
		var polyline = IntPtr.Zero;

		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;
		var vertex = new ImGearVectorVertex();
		var color = new ImGearVectorColorEx();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		int index;
		index = 0;
		int code;
		for(; ; ) {
			int result;
			status = ReadNumber(reader, ref x);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref y);
				if (DB == false) {
					x += TB;
					y += UB;
				}
				if (IB == false) {
					JPD.GF(this.B, ref block);
					if (polyline == IntPtr.Zero) {
						if (OB != IntPtr.Zero && PB != 0) {
							polyline = OB;
							code = JPD.QF(polyline, ref vertices);
						} else {
							code = JPD.HN(this.A, ImGearVectEntities.POLYLINE,
								"", ref polyline);
							code = JPD.CF(block, polyline);
							code = JPD.AP(polyline, CreateLineStyle());
							code = JPD.CP(polyline, SB[O]);
							color = CurrentPenColor();
							code = JPD.YO(polyline, ref color);
							code = JPD.PF(polyline, ref vertices);
						}
						// In polygon mode with the pen already down, OB already ends at the
						// current position, so only the new point is added.
						if (NB == false || PB == 0) {
							code = JPD.CQ(vertices, ref index);
							vertex.m_point.m_x = TB;
							vertex.m_point.m_y = UB;
							code = JPD.BQ(vertices, index, ref vertex);
						}
					}
					code = JPD.CQ(vertices, ref index);
					vertex.m_point.m_x = x;
					vertex.m_point.m_y = y;
					code = JPD.BQ(vertices, index, ref vertex);
				}
				SetPosition(x, y);
			}
			// Pairs repeat while the y number was followed by a separator.
			if (result == 0) {
				continue;
			} else
				break;
		}
		NB = true;
	}

	/// <summary>
	/// Lifts the pen and moves to each following point without drawing, relative when DB is false.
	/// In polygon mode, JPD.EQ is called with -1 on the last vertex of OB before the moves.
	/// </summary>
	private void PenUp(VDB reader) {
		float x, y;
		ReadResult status = ReadResult.Missing;
		x = y = 0;

		var vertices = IntPtr.Zero;
		int code = 0;
		NB = false;
		int count = 0;
		if (OB != IntPtr.Zero && PB != 0) {
			JPD.QF(OB, ref vertices);
			code = JPD.LC(vertices, ref count);
			if (count > 0)
				code = JPD.EQ(vertices, count - 1, -1);
		}
		int result;
		for(; ; ) {
			status = ReadNumber(reader, ref x);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref y);
				if (DB == false) {
					x += TB;
					y += UB;
				}
				SetPosition(x, y);
			}
			if (result == 0) {
				continue;
			} else
				break;
		}
	}

	/// <summary>
	/// Selects a pen; a missing or out-of-range number keeps the current pen but still resets the
	/// thickness to 0.35.
	/// </summary>
	private void SelectPen(VDB reader) {
		float pen = 0;
		ReadNumber(reader, ref pen);
		int selected = (int)pen;
		if (selected >= 0 && selected < N.Length) {
			O = selected;
		}
		EB = 0.35f;
	}

	/// <summary>
	/// Reads label text up to the terminator J or a line end, counting its bytes, and then takes
	/// the same bytes into a buffer after calling reader.OB with -(length + 1). When drawing, a
	/// TEXT entity at (JB, KB) gets sizes from L.B and L.C divided by 1.24, angles from L.F and
	/// L.G, and the pen colour. Afterwards LB/MB keep the start and JB/KB advance by the text width
	/// along L.F.
	/// </summary>
	private void Label(VDB reader) {
		byte current;
		byte terminator = J;
		byte[] text = null;
		float width = 0;
		long start = reader.GB;
		int length = 0;
		for(; ; ) {
			current = reader.LB();
			if (current == terminator || current == '\n' || current == '\r') {
				break;
			} else {
				length++;
			}
		}
		reader.OB(-(length + 1), (RDB)1);
		text = new byte[length + 1];
		reader.MB(text, 0, length);
		text[length] = 0;
		char[] characters = new char[length];
		for(int index = 0; index < characters.Length; index++) {
			characters[index] = (char)text[index];
		}
		String label = new String(characters);
		if (IB == false) {

			var textEntity = IntPtr.Zero;

			var block = this.B;
			var parent = IntPtr.Zero;
			var textItem = IntPtr.Zero;

			var position = new ImGearVectorPoint3D();

			var code = JPD.GF(block, ref parent);
			code = JPD.HN(this.A, ImGearVectEntities.TEXT, "", ref textEntity);
			code = JPD.CF(parent, textEntity);

			position.m_x = JB;
			position.m_y = KB;
			position.m_z = 0;
			code = JPD.WE(textEntity, position.m_x, position.m_y, position.m_z, 0);

			code = JPD.DH(textEntity, 0, ref textItem);
			code = JPD.QG(textItem, (float)(L.B / 1.24));
			code = JPD.OG(textItem, (float)(L.C / 1.24));
			code = JPD.KG(textItem, text);
			code = JPD.UG(textItem, -(L.F) + L.G);
			code = JPD.YG(textItem, CurrentPenColor());

			code = JPD.SG(textItem, L.F);
			code = JPD.MH(textEntity, L.F);

			code = JPD.AH(textItem, text, ref width);
		} else {
			// Without drawing there is no measured width, so each character is counted as L.C
			// wide.
			width = L.C * label.Length;
		}

		LB = JB;
		MB = KB;

		// With L.F = 0 and a width of 500, JB grows by 500 and KB stays put; the pen position
		// TB/UB is not moved.
		JB = JB + width * ((float)Math.Cos(L.F));
		KB = KB + width * ((float)Math.Sin(L.F));
	}

	/// <summary>
	/// Switches to absolute mode and moves to each following point, drawing a polyline from the
	/// current position while the pen is down. In polygon mode the points go into OB.
	/// </summary>
	private void PlotAbsolute(VDB reader) {
		float x, y;
		ReadResult status;

		x = y = 0;
		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;
		var vertex = new ImGearVectorVertex();
		var color = new ImGearVectorColorEx();
		var index = 0;

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		int result;
		DB = true;
		for(; ; ) {
			status = ReadNumber(reader, ref x);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref y);
				// A pair whose y is missing is neither drawn nor moved to.
				if (result != 2) {
					if (NB == true && IB == false) {
						var code = JPD.GF(this.B, ref block);
						if (polyline == IntPtr.Zero) {
							if (OB != IntPtr.Zero && PB != 0) {
								polyline = OB;
								code = JPD.QF(polyline, ref vertices);
							} else {
								code = JPD.HN(this.A, ImGearVectEntities.POLYLINE,
									"", ref polyline);
								code = JPD.CF(block, polyline);
								code = JPD.AP(polyline, CreateLineStyle());
								code = JPD.CP(polyline, SB[O]);
								color = CurrentPenColor();
								code = JPD.YO(polyline, ref color);
								code = JPD.PF(polyline, ref vertices);
							}
							code = JPD.CQ(vertices, ref index);
							vertex.m_point.m_x = TB;
							vertex.m_point.m_y = UB;
							code = JPD.BQ(vertices, index, ref vertex);
						}
						code = JPD.CQ(vertices, ref index);
						vertex.m_point.m_x = (float)x;
						vertex.m_point.m_y = (float)y;
						code = JPD.BQ(vertices, index, ref vertex);
					}
					SetPosition(x, y);
				}
			}
			if (result == 0) {
				continue;
			} else
				break;
		}
	}

	/// <summary>
	/// Switches to relative mode: each pair is an offset from the position reached by the previous
	/// pair. For offsets (10,0),(0,10) from (100,100), the vertices are (100,100), (110,100),
	/// (110,110).
	/// </summary>
	private void PlotRelative(VDB reader) {
		float dx, dy;
		ReadResult status;

		dx = dy = 0;
		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;
		var vertex = new ImGearVectorVertex();
		var color = new ImGearVectorColorEx();
		var index = 0;
		DB = false;
		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		int result;
		for(; ; ) {
			status = ReadNumber(reader, ref dx);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref dy);
				if (result != 2) {
					if (NB == true && IB == false) {
						var code = JPD.GF(this.B, ref block);
						if (polyline == IntPtr.Zero) {
							if (OB != IntPtr.Zero && PB != 0) {
								polyline = OB;
								code = JPD.QF(polyline, ref vertices);
							} else {
								code = JPD.HN(this.A,
									ImGearVectEntities.POLYLINE, "", ref polyline);
								code = JPD.CF(block, polyline);
								code = JPD.AP(polyline, CreateLineStyle());
								code = JPD.CP(polyline, SB[O]);
								color = CurrentPenColor();
								code = JPD.YO(polyline, ref color);
								code = JPD.PF(polyline, ref vertices);
							}
							code = JPD.CQ(vertices, ref index);
							vertex.m_point.m_x = TB;
							vertex.m_point.m_y = UB;
							code = JPD.BQ(vertices, index, ref vertex);
						}
						code = JPD.CQ(vertices, ref index);
						vertex.m_point.m_x = TB + dx;
						vertex.m_point.m_y = UB + dy;
						code = JPD.BQ(vertices, index, ref vertex);
					}
					SetPosition(TB + dx, UB + dy);
				}
			}
			if (result == 0) {
				continue;
			} else
				break;
		}
	}

	/// <summary>
	/// Arc around an absolute centre, starting at the current position and sweeping the third
	/// number in degrees, counter-clockwise for positive values. The radius is the distance from
	/// the centre to the pen, and the pen ends at the arc's end. In polygon mode only the end point
	/// is added to OB, after an optional fourth number is read.
	/// </summary>
	private void ArcAbsolute(VDB reader) {
		float centerX, centerY, sweep, dx, dy;
		ReadResult status;

		centerX = centerY = 0;
		sweep = 0;
		var arc = IntPtr.Zero;
		var block = IntPtr.Zero;
		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();
		var index = 0;

		ReadNumber(reader, ref centerX);
		status = ReadNumber(reader, ref centerY);
		int sweepResult = (int)ReadNumber(reader, ref sweep);
		dx = TB - centerX;
		dy = UB - centerY;

		var radius = (float)Math.Sqrt(dx * dx + dy * dy);
		// No radius or no sweep draws nothing and leaves the pen where it is.
		if (IsNearZero(radius) || IsNearZero(sweep)) {
			return;
		}
		var startAngle = (float)Math.Atan2(dy, dx);

		// The sweep turns from degrees into radians; 90 from a start of 0 gives an end of π/2.
		var endAngle = startAngle + (float)(sweep / 180.0f * Math.PI);

		if (NB == true && IB == false) {
			var code = JPD.GF(this.B, ref block);
			if (OB != IntPtr.Zero && PB != 0) {
				float chordAngle = 0;
				IntPtr vertices = IntPtr.Zero;
				var vertex = new ImGearVectorVertex();
				vertex.m_point.m_z = 0;
				vertex.m_flags = 0;
				arc = OB;
				code = JPD.QF(arc, ref vertices);

				if (sweepResult == 0) {
					status = ReadNumber(reader, ref chordAngle);
					chordAngle = (float)(chordAngle * Math.PI / 180.0);
				} else {
					chordAngle = 5.0f;
				}

				code = JPD.CQ(vertices, ref index);

				ArcEndOffset(radius, radius, startAngle, endAngle, ref vertex.m_point.m_x,
					ref vertex.m_point.m_y, ref vertex.m_point.m_z);
				vertex.m_point.m_x += TB;
				vertex.m_point.m_y += UB;
				code = JPD.BQ(vertices, index, ref vertex);
			} else {
				code = JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
				code = JPD.CF(block, arc);
				center.m_x = centerX;
				center.m_y = centerY;

				center.m_z = 0;
				code = JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
				code = JPD.YF(arc, radius);
				code = JPD.AG(arc, radius);

				// A negative sweep is marked with JPD.GG(arc, -1); the angles themselves stay as
				// computed.
				if (sweep < 0) {
					code = JPD.GG(arc, -1);
				}
				code = JPD.CG(arc, startAngle);
				code = JPD.EG(arc, endAngle);
				code = JPD.AP(arc, CreateLineStyle());
				code = JPD.CP(arc, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(arc, ref color);
			}
		}

		// The pen moves by the offset between the start and end points, so it lands on the arc's
		// end whether or not anything was drawn.
		float deltaX, deltaY, deltaZ;
		deltaX = deltaY = deltaZ = 0f;
		ArcEndOffset(radius, radius, startAngle, endAngle, ref deltaX, ref deltaY, ref deltaZ);
		SetPosition(TB + deltaX, UB + deltaY);

	}

	/// <summary>
	/// Like ArcAbsolute, but the first two numbers are the centre's offset from the pen. The start
	/// angle is the offset's direction plus π, the direction from the centre back to the pen. For
	/// an offset (0, 10) the centre is 10 above the pen and the start angle is π/2 + π.
	/// </summary>
	private void ArcRelative(VDB reader) {
		float sweep = 0;
		int sweepResult;

		float offsetX, offsetY;
		offsetX = offsetY = 0;
		ReadResult status;
		float radius, startAngle, endAngle;

		var arc = IntPtr.Zero;

		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();
		ReadResult firstStatus = ReadNumber(reader, ref offsetX);
		ReadNumber(reader, ref offsetY);
		sweepResult = (int)ReadNumber(reader, ref sweep);
		radius = (float)Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
		if (IsNearZero(radius) || IsNearZero(sweep)) {
			return;
		}
		startAngle = (float)(Math.Atan2(offsetY, offsetX) + Math.PI);
		endAngle = startAngle + (float)(sweep / 180.0 * Math.PI);

		if (NB == true && IB == false) {
			var code = JPD.GF(this.B, ref block);
			if (OB != IntPtr.Zero && PB != 0) {
				float chordAngle = 0;
				arc = OB;
				if (sweepResult == 0) {
					status = ReadNumber(reader, ref chordAngle);
					chordAngle = (float)(chordAngle * Math.PI / 180.0);
				} else {
					chordAngle = 5.0f;
				}

			} else {
				code = JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
				code = JPD.CF(block, arc);

				center.m_x = (TB + offsetX);
				center.m_y = (UB + offsetY);

				center.m_z = 0;
				code = JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);

				code = JPD.YF(arc, radius);
				code = JPD.AG(arc, radius);

				if (sweep < 0) {
					code = JPD.GG(arc, -1);
				}
				code = JPD.CG(arc, startAngle);

				code = JPD.EG(arc, endAngle);

				code = JPD.AP(arc, CreateLineStyle());
				code = JPD.CP(arc, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(arc, ref color);
			}
		}

		float deltaX, deltaY, deltaZ;
		deltaX = deltaY = deltaZ = 0f;
		ArcEndOffset(radius, radius, startAngle, endAngle, ref deltaX, ref deltaY, ref deltaZ);
		SetPosition(TB + deltaX, UB + deltaY);
	}

	/// <summary>
	/// Makes a polyline under the current block with the current line style, width and pen colour;
	/// when filled, JPD.BP and JPD.ZO are also called with pattern 0 and the pen colour.
	/// </summary>
	private IntPtr CreatePolyline(bool filled) {
		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var color = CurrentPenColor();

		var code = JPD.GF(this.B, ref block);
		code = JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
		code = JPD.CF(block, polyline);

		if (filled) {
			code = JPD.BP(polyline, 0);

			var fillCode = JPD.ZO(polyline, ref color);
		}

		code = JPD.AP(polyline, CreateLineStyle());
		code = JPD.CP(polyline, SB[O]);
		code = JPD.YO(polyline, ref color);
		return polyline;
	}

	/// <summary>
	/// Reads a compact coordinate list up to ';'. Control bytes are checked with the high bit
	/// ignored: 57 ('9') starts rectangle mode, 55 ('7') switches to 5-bit digits, 58 (':') selects
	/// a pen, 60 ('&lt;') lifts the pen for the next point, 62 ('&gt;') sets the fraction digits
	/// from the next byte, and 61 ('=') makes the next point absolute. Other bytes start an encoded
	/// x,y pair, relative to the pen unless marked absolute. NB is restored when the command ends.
	/// </summary>
	private void PolylineEncoded(VDB reader) {
		byte current;
		bool absolute = false;
		int fractionBits = 0;
		int valueX, valueY;
		float x = 0, y = 0;
		bool savedPenDown = NB;

		var polyline = IntPtr.Zero;

		var vertices = IntPtr.Zero;

		var vertex = new ImGearVectorVertex();

		var index = -1;
		var cornerIndex = 0;
		var skipDrawing = IB;
		var connect = true;
		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		var count = 0;
		int code;

		var decoder = new EncodedNumberReader();

		// In polygon mode the points extend OB's vertex list instead of a new polyline.
		if (PB != 0) {
			if (OB != IntPtr.Zero) {
				polyline = OB;
				JPD.QF(polyline, ref vertices);
			}
		}
		NB = true;
		bool rectangleMode = false;
		bool firstCorner = false;

		try {

			for(; ; ) {
				current = reader.LB();
				if (current == ';') {
					break;
				}

				switch (current & 0x7f) {

				case 57:
					rectangleMode = true;
					firstCorner = true;
					continue;

				case 55:
					decoder.SetBits(7);
					continue;

				case 58:
					current = reader.LB();
					valueX = decoder.ReadValue(reader, current);
					// A pen chosen inside the list is ignored in polygon mode; otherwise negative
					// values select pen 0 and values of 256 or more are ignored.
					if (PB != 0)
						continue;
					else if (valueX < N.Length)
						O = valueX < 0 ? (int)0 : valueX;
					continue;

				case 60:
					NB = false;
					connect = false;
					rectangleMode = false;
					continue;

				case 62:
					current = reader.LB();
					fractionBits = current;
					continue;

				case 61:
					absolute = true;
					continue;

				default:
					break;
				}

				// A byte outside the digit range cannot start a number, so it is treated like a
				// pen-up separator before the next pair.
				if (current > decoder.MaxByte() || current < 63) {
					NB = false;
					connect = false;
				} else {

					valueX = decoder.ReadValue(reader, current);
					if (fractionBits == 0) {
						x = valueX;
					} else {
						// With fractionBits 3, the divisor is 2^9.99, about 1017, so a decoded
						// 2034 becomes about 2.0.
						x = (float)((float)valueX / Math.Pow(2, (float)(fractionBits * 3.33)));
					}
					current = reader.LB();
					if (current > decoder.MaxByte() || current < 63) {
						NB = false;
					} else {
						valueY = decoder.ReadValue(reader, current);
						if (fractionBits == 0) {
							y = valueY;
						} else {
							y = (float)((float)valueY / Math.Pow(2, (float)(fractionBits * 3.33)));
						}
						if (!absolute) {
							x += TB;
							y += UB;
						}

						if (skipDrawing == false) {
							// The first point of a pair opens a filled polyline at one corner. The
							// second adds (TB, y), (x, y) and (x, UB), where TB/UB is still the
							// first corner, then puts the pen back on that corner and starts a new
							// rectangle.
							if (rectangleMode) {
								if (firstCorner) {

									polyline = CreatePolyline(true);
									JPD.PF(polyline, ref vertices);
									JPD.CQ(vertices, ref cornerIndex);
									vertex.m_point.m_x = x;
									vertex.m_point.m_y = y;
									JPD.BQ(vertices, cornerIndex, ref vertex);
									firstCorner = false;

								} else {

									JPD.CQ(vertices, ref cornerIndex);
									vertex.m_point.m_x = TB;
									vertex.m_point.m_y = y;
									JPD.BQ(vertices, cornerIndex, ref vertex);
									JPD.CQ(vertices, ref cornerIndex);
									vertex.m_point.m_x = x;
									vertex.m_point.m_y = y;
									JPD.BQ(vertices, cornerIndex, ref vertex);
									JPD.CQ(vertices, ref cornerIndex);
									vertex.m_point.m_x = x;
									vertex.m_point.m_y = UB;
									JPD.BQ(vertices, cornerIndex, ref vertex);
									firstCorner = true;
									x = TB;
									y = UB;
									connect = true;
									polyline = IntPtr.Zero;
									index = -1;
								}
							} else {
								if (polyline == IntPtr.Zero) {
									polyline = CreatePolyline(false);
									JPD.PF(polyline, ref vertices);
								}
								code = JPD.LC(vertices, ref count);
								// A polyline with no vertices starts at the current position
								// unless a pen-up was seen.
								if (count == 0 && connect) {
									JPD.CQ(vertices, ref index);
									vertex.m_point.m_x = TB;
									vertex.m_point.m_y = UB;
									JPD.BQ(vertices, index, ref vertex);
								}
								// After a pen-up, JPD.EQ is called with -1 on the previous vertex
								// before the next one is added.
								if (!NB && index >= 0) {
									JPD.EQ(vertices, index, -1);
								}
								JPD.CQ(vertices, ref index);
								vertex.m_point.m_x = x;
								vertex.m_point.m_y = y;
								JPD.BQ(vertices, index, ref vertex);
							}
							SetPosition(x, y);
						}
						NB = true;
						absolute = false;
					}
				}
			}
		} catch {
			;
		}

		NB = savedPenDown;
	}

	private void NextPage(VDB reader) {
		TB = UB = 0f;
		I++;
		NB = false;
		if (H == 0xffff || H == I) {
			IB = false;
		} else {
			IB = true;
		}
		SetPosition(0, 0);
	}

	/// <summary>
	/// Restores the shared defaults without touching scaling, palette or pen widths.
	/// </summary>
	private void SetDefaults(VDB reader) {
		ResetDefaults();
	}

	/// <summary>
	/// Consumes bytes until a letter or ESC, which ends the skip; text between double quotes is
	/// skipped whole, so its letters are not taken as the next mnemonic.
	/// </summary>
	private void SkipToNextCommand(VDB reader) {
		byte current;
		for(; ; ) {
			current = reader.LB();
			current = (byte)Char.ToUpper((Char)current);
			if ((current >= (byte)'A' && current <= (byte)'Z') || current == EscapeChar) {
				reader.OB(-1, (RDB)1);
				return;
			} else if (current == (byte)'\x22') {
				do {
					current = reader.LB();
				} while (current != (byte)'\x22');
			}
		}
	}

	/// <summary>
	/// Arc from the current position through an intermediate point to an end point. The centre
	/// comes from the slopes and midpoints of the two chords, with separate formulas when one chord
	/// has no x extent. The pen ends at the arc's end even when nothing is drawn.
	/// </summary>
	private void ThreePointArc(VDB reader) {
		float startX, startY, midX, midY, endX, endY;
		float dx1, dx2, dy1, dy2;
		float mid1X, mid1Y, mid2X, mid2Y;
		float centerX, centerY;
		startX = TB;
		startY = UB;
		midX = midY = endX = endY = 0;

		var arc = IntPtr.Zero;

		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();

		ReadResult firstStatus = ReadNumber(reader, ref midX);
		ReadNumber(reader, ref midY);
		ReadNumber(reader, ref endX);
		ReadResult lastStatus = ReadNumber(reader, ref endY);

		dx1 = midX - startX;
		dx2 = endX - midX;
		dy1 = midY - startY;
		dy2 = endY - midY;
		mid1X = (startX + midX) / 2;
		mid1Y = (startY + midY) / 2;
		mid2X = (midX + endX) / 2;
		mid2Y = (midY + endY) / 2;

		// Three points on one vertical or one horizontal line give no single centre, so the
		// command is dropped without moving the pen.
		if (dx1 * dx1 < 1e-32 && dx2 * dx2 < 1e-32 || dy1 * dy1 < 1e-32 && dy2 * dy2 < 1e-32) {
			return;
		}
		if (dx1 * dx1 < 1e-32) {
			float slope2;
			slope2 = dy2 / dx2;
			centerY = mid1Y + mid1X - startX;
			centerX = slope2 * (mid2Y + mid2X - centerY) + midY - slope2 * midX + mid2X - mid2Y;
		} else if (dx2 * dx2 < 1e-32) {
			float slope1;
			slope1 = dy1 / dx1;
			centerY = mid2Y + mid2X - midX;
			centerX = slope1 * (mid1Y + mid1X - centerY) + startY - slope1 * startX + mid1X - mid1Y;
		} else {
			float slope1, slope2, offset;
			slope1 = dy1 / dx1;
			slope2 = dy2 / dx2;
			offset = slope1 * (mid1Y + mid1X) + startY - slope1 * startX + mid1X - mid1Y;

			centerY = (slope2 * (mid2Y + mid2X) + midY - slope2 * midX + mid2X - mid2Y - offset) / (slope2 - slope1);

			centerX = -slope1 * centerY + offset;
		}

		float radius;
		radius = (float)Math.Sqrt((double)((startX - centerX) * (startX - centerX) + (startY - centerY) * (startY - centerY)));
		if (IsNearZero(radius)) {
			return;
		}
		float startAngle, endAngle;
		startAngle = (float)Math.Atan2(startY - centerY, startX - centerX);
		endAngle = (float)Math.Atan2(endY - centerY, endX - centerX);

		// Equal start and end angles would give an empty arc, so nothing happens.
		if (AreNearlyEqual(startAngle, endAngle))
			return;

		if (NB == true && IB == false) {

			var code = JPD.GF(this.B, ref block);

			code = JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
			code = JPD.CF(block, arc);
			center.m_x = centerX;
			center.m_y = centerY;

			center.m_z = 0;
			code = JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
			code = JPD.YF(arc, radius);
			code = JPD.AG(arc, radius);
			code = JPD.CG(arc, startAngle);
			code = JPD.EG(arc, endAngle);

			code = JPD.AP(arc, CreateLineStyle());
			code = JPD.CP(arc, SB[O]);
			color = CurrentPenColor();
			code = JPD.YO(arc, ref color);

			// The sign of this cross-product-like expression tells on which side of the chords the
			// centre lies; a negative value marks the arc with JPD.GG(arc, -1).
			if (endX * endY - centerX * (endY - midY) - centerY * (midX - endX) - endX * midY < 0) {
				code = JPD.GG(arc, -1);
			}
		}

		float deltaX, deltaY, deltaZ;
		deltaX = deltaY = deltaZ = 0;
		ArcEndOffset(radius, radius, startAngle, endAngle, ref deltaX, ref deltaY, ref deltaZ);
		SetPosition(TB + deltaX, UB + deltaY);
	}

	/// <summary>
	/// Circle around the current position with the absolute value of the first number as radius,
	/// drawn as an ELLIPSE with both radii equal. It does not check NB, and the pen does not move.
	/// In polygon mode an optional second number is read and nothing is added to OB.
	/// </summary>
	private void Circle(VDB reader) {
		float radius = 0;
		int status;

		var ellipse = IntPtr.Zero;

		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();

		status = (int)ReadNumber(reader, ref radius);
		if (radius < 0) {
			radius = -radius;
		}

		if (IB == false) {

			var code = JPD.GF(this.B, ref block);
			if (OB != IntPtr.Zero && PB != 0) {
				float chordAngle = 0;
				ellipse = OB;
				if (status == 0) {
					ReadNumber(reader, ref chordAngle);
					chordAngle = (float)(chordAngle * Math.PI / 180.0);
				} else {
					chordAngle = 5f;
				}

			} else {

				code = JPD.HN(this.A, ImGearVectEntities.ELLIPSE, "", ref ellipse);
				code = JPD.CF(block, ellipse);

				center.m_x = (float)(TB);
				center.m_y = (float)(UB);

				center.m_z = 0;
				code = JPD.WE(ellipse, center.m_x, center.m_y, center.m_z, 0);
				code = JPD.UF(ellipse, radius);
				code = JPD.WF(ellipse, radius);

				code = JPD.AP(ellipse, CreateLineStyle());
				code = JPD.CP(ellipse, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(ellipse, ref color);
			}
		}
	}

	/// <summary>
	/// Sets the line type. With no number it becomes 100, and 99 swaps back the saved type and
	/// pattern length. Any other type saves the current pair first, so one 99 undoes one change. A
	/// second number sets the pattern length as a fraction of the user window's diagonal: for 8128
	/// by 10160 the diagonal is about 13011, so 0.04 gives about 520.
	/// </summary>
	private void LineType(VDB reader) {
		float value;
		value = 0;
		int status = (int)ReadNumber(reader, ref value);
		if (status == 2) {
			Z = 100;
			return;
		}

		int lineType = (int)value;

		if (lineType == 99) {
			Z = AB;
			BB = CB;
			return;
		}
		AB = Z;
		CB = BB;
		Z = lineType;

		// Only a separator after the type means a pattern length follows; otherwise BB keeps its
		// value.
		if (status != 0) {
			return;
		}
		{
			var width = V - T;
			var height = W - U;
			var diagonal = (float)(Math.Sqrt(width * width + height * height));
			float patternLength = 0.04f;
			var lengthStatus = ReadNumber(reader, ref patternLength);
			BB = patternLength * diagonal;
		}
	}

	/// <summary>
	/// Consumes a user line-type definition: a number, then up to 20 values into a local array,
	/// then any further numbers while ReadNumber reports a separator.
	/// </summary>
	private void UserLineType(VDB reader) {
		float value = 0;
		float[] gaps = new float[20];
		int count = 0;

		int status;
		status = (int)ReadNumber(reader, ref value);
		if (status != 2) {
			if (status != 1) {
				for(count = 0; count < 20; count++) {
					status = (int)ReadNumber(reader, ref gaps[count]);
					if (status == 2) {
						break;
					}
					if (status == 1) {
						count++;
						break;
					}
				}
			}
			if (count >= 20) {
				do {
					status = (int)ReadNumber(reader, ref value);
				} while (status == 0);
			}
		}
	}

	/// <summary>
	/// Curve whose control points are offsets, each applied to the position reached by the previous
	/// one. When drawing, a NURBS_CURVE starts at the current position and every new pen position
	/// is added as a point; the pen ends on the last point either way.
	/// </summary>
	private void RelativeBezier(VDB reader) {

		var curve = IntPtr.Zero;
		var block = IntPtr.Zero;
		var points = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var vertex = new ImGearVectorVertex();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		float dx, dy;
		dx = dy = 0;
		ReadResult status;
		int pointCount, result;
		int index = 0;
		int code;
		if (NB == true && IB == false) {
			code = JPD.GF(this.B, ref block);
			code = JPD.HN(this.A, ImGearVectEntities.NURBS_CURVE, "", ref curve);
			code = JPD.CF(block, curve);

			code = JPD.AP(curve, CreateLineStyle());
			code = JPD.CP(curve, SB[O]);
			color = CurrentPenColor();
			code = JPD.YO(curve, ref color);

			code = JPD.GI(curve, ref points);
			code = JPD.CQ(points, ref index);

			vertex.m_point.m_x = TB;
			vertex.m_point.m_y = UB;
			code = JPD.BQ(points, index, ref vertex);
		}

		code = JPD.GI(curve, ref points);
		for(pointCount = 0; ; pointCount++) {
			status = ReadNumber(reader, ref dx);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref dy);
				SetPosition(TB + dx, UB + dy);
				if (NB == true && IB == false) {
					code = JPD.CQ(points, ref index);
					vertex.m_point.m_x = TB;
					vertex.m_point.m_y = UB;
					code = JPD.BQ(points, index, ref vertex);
				}
			}
			if (result == 0) {
				continue;
			} else
				break;
		}
	}

	/// <summary>
	/// Same as RelativeBezier with absolute points, drawn as a BEZIER_CURVE. After the points,
	/// JPD.VH, JPD.FI with the count minus one, and JPD.BI with 20 are called on the curve.
	/// </summary>
	private void AbsoluteBezier(VDB reader) {

		var curve = IntPtr.Zero;
		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var point = new ImGearVectorPoint3D();
		float x, y;
		x = y = 0;

		point.m_z = 0;

		ReadResult status;
		int pointCount, result;
		int count = 0;
		int code;
		if (NB == true) {

			if (IB == false) {

				code = JPD.GF(this.B, ref block);
				code = JPD.HN(this.A, ImGearVectEntities.
					BEZIER_CURVE, "", ref curve);
				code = JPD.CF(block, curve);

				code = JPD.AP(curve, CreateLineStyle());
				code = JPD.CP(curve, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(curve, ref color);

				point.m_x = TB;
				point.m_y = UB;
				code = JPD.WH(curve, ref point);
			}
		}

		for(pointCount = 0; ; pointCount++) {
			status = ReadNumber(reader, ref x);
			result = (int)status;
			if (result == 0) {
				result = (int)ReadNumber(reader, ref y);
				SetPosition(x, y);
				if (NB == true && IB == false) {
					point.m_x = TB;
					point.m_y = UB;
					code = JPD.WH(curve, ref point);
				}
			}
			if (result == 0) {
				continue;
			} else
				break;
		}

		code = JPD.VH(curve, ref count);
		code = JPD.FI(curve, count - 1);
		code = JPD.BI(curve, 20);

	}

	/// <summary>
	/// Outlines the rectangle between the current position and the corner (x, y) as a closed
	/// five-vertex polyline, going along x first. The pen does not move.
	/// </summary>
	private void EdgeRectangleAbsolute(VDB reader) {
		float cornerX, cornerY;
		cornerX = cornerY = 0;

		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var vertex = new ImGearVectorVertex();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		var index = 0;
		ReadResult status = ReadNumber(reader, ref cornerX);
		ReadNumber(reader, ref cornerY);
		if (NB == true) {
			if (IB == false) {
				var code = JPD.GF(this.B, ref block);

				code = JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
				code = JPD.CF(block, polyline);

				code = JPD.AP(polyline, CreateLineStyle());
				code = JPD.CP(polyline, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(polyline, ref color);

				code = JPD.PF(polyline, ref vertices);

				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;
				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = cornerX;
				vertex.m_point.m_y = UB;
				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = cornerX;
				vertex.m_point.m_y = cornerY;
				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = cornerY;

				code = JPD.BQ(vertices, index, ref vertex);
				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;

				code = JPD.BQ(vertices, index, ref vertex);
			}
		}
	}

	/// <summary>
	/// Outlines a rectangle of the given width and height from the current position; negative sizes
	/// extend left or down. The pen does not move.
	/// </summary>
	private void EdgeRectangleRelative(VDB reader) {

		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var vertex = new ImGearVectorVertex();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		var index = 0;
		float width = 0, height = 0;
		ReadResult status = ReadNumber(reader, ref width);
		ReadNumber(reader, ref height);
		if (NB == true) {

			if (IB == false) {

				var code = JPD.GF(this.B, ref block);

				code = JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
				code = JPD.CF(block, polyline);

				code = JPD.AP(polyline, CreateLineStyle());
				code = JPD.CP(polyline, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(polyline, ref color);

				code = JPD.PF(polyline, ref vertices);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;

				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB + width;
				vertex.m_point.m_y = UB;

				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB + width;
				vertex.m_point.m_y = UB + height;

				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB + height;

				code = JPD.BQ(vertices, index, ref vertex);

				code = JPD.CQ(vertices, ref index);
				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;

				code = JPD.BQ(vertices, index, ref vertex);
			}
		}
	}

	/// <summary>
	/// Filled rectangle of the given width and height from the current position, using the current
	/// fill pattern and pen colour. The fill type returns to 0 afterwards, and the pen does not
	/// move.
	/// </summary>
	private void FillRectangleRelative(VDB reader) {
		float width, height;
		width = height = 0;

		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var vertex = new ImGearVectorVertex();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		var index = 0;
		ReadResult widthStatus = ReadNumber(reader, ref width);
		ReadResult heightStatus = ReadNumber(reader, ref height);
		if (NB == true && IB == false) {

			var code = JPD.GF(this.B, ref block);
			code = JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
			code = JPD.CF(block, polyline);

			code = JPD.BP(polyline, CreateFillPattern());
			color = CurrentPenColor();
			code = JPD.ZO(polyline, ref color);
			code = JPD.PF(polyline, ref vertices);

			code = JPD.CQ(vertices, ref index);

			vertex.m_point.m_x = TB;
			vertex.m_point.m_y = UB;
			code = JPD.BQ(vertices, index, ref vertex);
			code = JPD.CQ(vertices, ref index);

			vertex.m_point.m_x = TB + width;
			vertex.m_point.m_y = UB;
			code = JPD.BQ(vertices, index, ref vertex);
			code = JPD.CQ(vertices, ref index);

			vertex.m_point.m_x = TB + width;
			vertex.m_point.m_y = UB + height;
			code = JPD.BQ(vertices, index, ref vertex);
			code = JPD.CQ(vertices, ref index);

			vertex.m_point.m_x = TB;
			vertex.m_point.m_y = UB + height;
			code = JPD.BQ(vertices, index, ref vertex);
			code = JPD.CQ(vertices, ref index);

			vertex.m_point.m_x = TB;
			vertex.m_point.m_y = UB;
			code = JPD.BQ(vertices, index, ref vertex);

			FB = 0;
		}
	}

	/// <summary>
	/// Filled rectangle from the current position to the absolute corner (x, y), with the same fill
	/// handling and vertex order as FillRectangleRelative.
	/// </summary>
	private void FillRectangleAbsolute(VDB reader) {
		float cornerX, cornerY;
		cornerX = cornerY = 0;

		var polyline = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var vertex = new ImGearVectorVertex();

		vertex.m_point.m_z = 0;
		vertex.m_flags = 0;
		var index = 0;
		ReadResult status = ReadNumber(reader, ref cornerX);
		ReadNumber(reader, ref cornerY);
		if (NB == true) {

			if (IB == false) {

				var code = JPD.GF(this.B, ref block);
				code = JPD.HN(this.A, ImGearVectEntities.
					POLYLINE, "", ref polyline);
				code = JPD.CF(block, polyline);

				code = JPD.BP(polyline, CreateFillPattern());
				color = CurrentPenColor();
				code = JPD.ZO(polyline, ref color);
				code = JPD.PF(polyline, ref vertices);

				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;
				code = JPD.BQ(vertices, index, ref vertex);
				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = cornerX;
				vertex.m_point.m_y = UB;
				code = JPD.BQ(vertices, index, ref vertex);
				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = cornerX;
				vertex.m_point.m_y = cornerY;
				code = JPD.BQ(vertices, index, ref vertex);
				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = cornerY;
				code = JPD.BQ(vertices, index, ref vertex);
				code = JPD.CQ(vertices, ref index);

				vertex.m_point.m_x = TB;
				vertex.m_point.m_y = UB;
				code = JPD.BQ(vertices, index, ref vertex);

				FB = 0;
			}
		}
	}

	/// <summary>
	/// Outlines the polygon-mode entity OB by giving it the current line style, width and pen
	/// colour; with no OB, or the pen up, nothing changes.
	/// </summary>
	private void EdgePolygon(VDB reader) {

		var color = new ImGearVectorColorEx();

		if (NB == true) {

			if (OB != IntPtr.Zero && IB == false) {

				var polygon = OB;
				{
					var code = JPD.AP(polygon, CreateLineStyle());
					code = JPD.CP(polygon, SB[O]);
					color = CurrentPenColor();
					code = JPD.YO(polygon, ref color);
				}
			}
		}
	}

	/// <summary>
	/// Rotation always restarts from the top block C, so rotations do not add up. A nonzero angle
	/// in degrees adds a child block rotated by it in radians, and later entities go into that
	/// block. A missing number or 0 leaves drawing in C.
	/// </summary>
	private void Rotate(VDB reader) {
		float angle;
		angle = 0;
		int status = (int)ReadNumber(reader, ref angle);

		var rotated = IntPtr.Zero;
		var parent = IntPtr.Zero;
		if (IB == false) {
			this.B = this.C;
			JPD.GF(this.B, ref parent);
			if (status != 2 && angle != 0) {

				var code = JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref rotated);
				code = JPD.CF(parent, rotated);
				this.B = rotated;
				code = JPD.YE(rotated, (float)(angle * Math.PI / 180.0), 0, 0, 1, -1);
			}
		}
	}

	/// <summary>
	/// Outlined pie slice centred on the pen with radius, start angle and sweep in degrees. The arc
	/// runs from start to start + sweep and is closed as a SECTOR. A fourth number is consumed when
	/// the sweep is followed by a separator.
	/// </summary>
	private void EdgeWedge(VDB reader) {
		float radius, startAngle, sweep, chord;
		radius = startAngle = sweep = chord = 0;

		var arc = IntPtr.Zero;
		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();

		ReadNumber(reader, ref radius);
		ReadResult startStatus = ReadNumber(reader, ref startAngle);
		if ((int)ReadNumber(reader, ref sweep) == 0) {
			ReadResult chordStatus = ReadNumber(reader, ref chord);
		}

		if (NB == true && IB == false) {
			var code = JPD.GF(this.B, ref block);

			code = JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
			code = JPD.CF(block, arc);

			code = JPD.AP(arc, CreateLineStyle());
			code = JPD.CP(arc, SB[O]);
			color = CurrentPenColor();
			code = JPD.YO(arc, ref color);

			center.m_x = TB;
			center.m_y = UB;

			center.m_z = 0;
			code = JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
			code = JPD.YF(arc, radius);
			code = JPD.AG(arc, radius);
			code = JPD.CG(arc, (float)(startAngle * Math.PI / 180.0));
			code = JPD.EG(arc, (float)((startAngle + sweep) * Math.PI / 180.0));

			code = JPD.IG(arc, ImGearVectArcCloseType.SECTOR);

		}
	}

	/// <summary>
	/// Filled pie slice with the same arguments as EdgeWedge, using the current fill pattern and
	/// pen colour. Unlike the fill rectangles it does not reset FB.
	/// </summary>
	private void FillWedge(VDB reader) {
		float radius, startAngle, sweep, chord;
		radius = startAngle = sweep = chord = 0;

		var arc = IntPtr.Zero;
		var block = IntPtr.Zero;

		var color = new ImGearVectorColorEx();
		var center = new ImGearVectorPoint3D();

		ReadNumber(reader, ref radius);
		ReadResult startStatus = ReadNumber(reader, ref startAngle);
		if ((int)ReadNumber(reader, ref sweep) == 0) {
			ReadResult chordStatus = ReadNumber(reader, ref chord);
		}

		if (NB == true && IB == false) {

			var code = JPD.GF(this.B, ref block);

			code = JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
			code = JPD.CF(block, arc);

			code = JPD.BP(arc, CreateFillPattern());
			color = CurrentPenColor();
			code = JPD.ZO(arc, ref color);

			center.m_x = TB;
			center.m_y = UB;

			center.m_z = 0;
			code = JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
			code = JPD.YF(arc, radius);
			code = JPD.AG(arc, radius);
			code = JPD.CG(arc, (float)(startAngle * Math.PI / 180.0));
			code = JPD.EG(arc, (float)((startAngle + sweep) * Math.PI / 180.0));

			code = JPD.IG(arc, ImGearVectArcCloseType.SECTOR);

		}
	}

	/// <summary>
	/// Sets the tick lengths on the positive and negative side as fractions of the user window
	/// width; with no numbers they return to 1 and 0.
	/// </summary>
	private void TickLength(VDB reader) {
		float positive, negative;
		positive = negative = 0;
		int status = (int)ReadNumber(reader, ref positive);
		if (status != 2) {
			X = positive;
			if (status == 0) {
				status = (int)ReadNumber(reader, ref negative);
				Y = negative;
			}
		} else {
			X = 1f;
			Y = 0;
		}
	}

	/// <summary>
	/// Text direction from a run and rise in any units: (1, 1) gives π/4, and missing numbers give
	/// atan2(0, 0) = 0.
	/// </summary>
	private void DirectionAbsolute(VDB reader) {
		float run = 0;
		float rise = 0;

		var runStatus = ReadNumber(reader, ref run);
		var riseStatus = ReadNumber(reader, ref rise);

		L.F = (float)Math.Atan2(rise, run);
	}

	/// <summary>
	/// Text direction with run and rise as fractions of the user window. With a window of 8128 by
	/// 10160, (1, 1) gives atan2(10160, 8128), about 0.896. Missing numbers keep run 1 and rise 0,
	/// giving 0 when the window width is nonzero.
	/// </summary>
	private void DirectionRelative(VDB reader) {
		float run = 1;
		float rise = 0;

		var runStatus = ReadNumber(reader, ref run);
		var riseStatus = ReadNumber(reader, ref rise);

		var width = V - T;
		var height = W - U;
		if (width < 0) {
			width = -width;
		}
		if (height < 0) {
			height = -height;
		}

		L.F = (float)Math.Atan2(height * rise, width * run);
	}

	/// <summary>
	/// Polygon mode control. 0 makes a POLYLINEEX as OB, turns polygon mode on and saves the pen
	/// position in QB/RB. 1 calls JPD.SF on OB's current subpath when it has vertices, and lifts
	/// the pen. 2 turns polygon mode off while keeping OB for EdgePolygon and FillPolygon.
	/// </summary>
	private void PolygonMode(VDB reader) {
		float mode;
		mode = 0;

		var polygon = IntPtr.Zero;
		var block = IntPtr.Zero;
		var vertices = IntPtr.Zero;

		var count = 0;

		var status = ReadNumber(reader, ref mode);
		if (IB == false) {
			JPD.GF(this.B, ref block);
			{
				var selector = (int)mode;
				switch (selector) {
				case 0:

					var createCode = JPD.HN(this.A,
						ImGearVectEntities.POLYLINEEX, "", ref polygon);
					var linkCode = JPD.CF(block, polygon);

					OB = polygon;
					PB = 1;
					QB = TB;
					RB = UB;
					break;

				case 1:
					if (OB != IntPtr.Zero) {

						var subpath = 0;

						polygon = OB;
						var code = JPD.RF(polygon, ref subpath);
						code = JPD.QF(polygon, ref vertices);
						code = JPD.LC(vertices, ref count);
						if (count != 0) {
							code = JPD.SF(polygon, subpath);
						}

						NB = false;
					}
					break;

				case 2:
					PB = 0;
					break;

				default:
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets the fill type. Types 3 and 4 read spacing into HB and an angle into GB when more
	/// numbers follow, type 10 reads HB, and other types read nothing more.
	/// </summary>
	private void FillType(VDB reader) {
		float type = 0;
		int status;

		status = (int)ReadNumber(reader, ref type);
		FB = (int)type;
		switch (FB) {
		case 3:
		case 4:
			if (status == 0) {
				ReadResult spacingStatus = ReadNumber(reader, ref HB);
			}
			if (status != 0) {
				break;
			}
			ReadNumber(reader, ref GB);
			break;

		case 10:
			if (status == 0) {
				ReadNumber(reader, ref HB);
			}
			break;

		case 1:
		case 2:
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Fills the polygon-mode entity OB with the current pattern and pen colour and resets the fill
	/// type; it acts whenever OB exists, even while drawing is suppressed.
	/// </summary>
	private void FillPolygon(VDB reader) {

		var color = new ImGearVectorColorEx();
		if (OB != IntPtr.Zero) {

			var polygon = OB;

			var code = JPD.BP(polygon, CreateFillPattern());
			color = CurrentPenColor();
			code = JPD.ZO(polygon, ref color);
			FB = 0;
		}
	}

	/// <summary>
	/// Moves the text position by whole character cells: columns times 1.5 × L.C across and lines
	/// times 2 × L.B up, starting a new label line there. With L.C at its default 116.66666, 2
	/// columns move 350 across. With no numbers it returns to the last label's start column and
	/// drops one line of 2 × L.B.
	/// </summary>
	private void CharacterPlot(VDB reader) {
		float columns, lines;
		columns = lines = 0;

		if (ReadNumber(reader, ref columns) != ReadResult.Missing) {

			float spacing;
			spacing = (float)(1.5f * L.C);
			ReadNumber(reader, ref lines);
			LB = JB = JB + columns * spacing;
			MB = KB = KB + (2.0f * lines) * L.B;
		} else {
			JB = LB;
			MB = KB = MB - (2.0f * L.B);
		}
	}

	/// <summary>
	/// Resets pen, position, text sizes, defaults and both windows. The width of the pen selected
	/// before it is reset first, then pen 1 is selected. Palette, K and the polygon-mode entity
	/// stay as they are, and ParseCommands does not count it as a command.
	/// </summary>
	private void Initialize(VDB reader) {
		NB = false;
		TB = UB = 0;
		VB = 0;
		SB[O] = DefaultPenWidth;
		O = 1;
		L.B = 140;
		L.C = 116.66666f;
		ResetDefaults();
		P = Q = 0;
		R = 8128;
		S = 10160;
		T = U = 0;
		V = 8128;
		W = 10160;
	}

	/// <summary>
	/// Sets the pen thickness; with no number it returns to 0.35.
	/// </summary>
	private void PenThickness(VDB reader) {
		ReadResult status = ReadNumber(reader, ref EB);
		if (status == ReadResult.Missing) {
			EB = DefaultPenWidth;
		}
	}

	/// <summary>
	/// Sets the plotter-unit corners and makes the user window equal to them, which undoes any
	/// Scale. With fewer than two numbers the defaults return; with only P1 given, P2 keeps its
	/// value. Skipped pages leave the numbers unread and the window unchanged.
	/// </summary>
	private void InputP1P2(VDB reader) {
		float p1x, p1y, p2x, p2y;
		p1x = p1y = p2x = p2y = 0;

		if (IB == false) {
			ReadResult p1xStatus = ReadNumber(reader, ref p1x);
			ReadResult p1yStatus = ReadNumber(reader, ref p1y);
			if (p1yStatus == ReadResult.Missing) {
				P = Q = 0f;
				R = 8128;
				S = 10160;
			} else {
				P = p1x;
				Q = p1y;
				ReadResult p2xStatus = ReadNumber(reader, ref p2x);
				ReadResult p2yStatus = ReadNumber(reader, ref p2y);
				if (p2yStatus != ReadResult.Missing) {
					R = p2x;
					S = p2y;
				}
			}

			T = P;
			U = Q;
			V = R;
			W = S;
		}
	}

	/// <summary>
	/// Reads a user window xmin, xmax, ymin, ymax and a type, and scales the current block by
	/// plotter span over user span on each axis. For P..R of 0..8128 and T..V of 0..100 the x
	/// factor is 81.28. Type 1 makes |scaleX| equal |scaleY|, keeping its sign; type 2 applies no
	/// scaling. Factors of 1 make no JPD.XE call.
	/// </summary>
	private void Scale(VDB reader) {
		float xMin, yMin, xMax, yMax, scaleType;
		xMin = yMin = xMax = yMax = scaleType = 0;

		if (IB == false) {

			ReadNumber(reader, ref xMin);
			if ((int)ReadNumber(reader, ref xMax) != 2) {
				T = xMin;
				V = xMax;
				ReadResult yMinStatus = ReadNumber(reader, ref yMin);
				if ((int)ReadNumber(reader, ref yMax) != 2) {
					U = yMin;
					W = yMax;
					ReadNumber(reader, ref scaleType);
				}
			}
			// With no arguments the windows match after InputP1P2, both factors are 1 and nothing
			// is applied.
			if (!AreNearlyEqual(scaleType, 2)) {
				float scaleX, scaleY;
				scaleX = (R - P) / (V - T);
				scaleY = (S - Q) / (W - U);
				if (AreNearlyEqual(scaleType, 1)) {
					float absoluteX, absoluteY;
					absoluteX = (float)Math.Abs(scaleX);
					absoluteY = (float)Math.Abs(scaleY);
					if (!AreNearlyEqual(absoluteX, absoluteY)) {
						scaleX *= absoluteY / absoluteX;
					}
				}
				if (!AreNearlyEqual(scaleX, 1)) {

					var code = JPD.XE(this.B, scaleX, 1, 1, -1);
				}
				if (!AreNearlyEqual(scaleY, 1)) {

					var code = JPD.XE(this.B, 1, scaleY, 1, -1);
				}
			}
		}
	}

	/// <summary>
	/// Draws a horizontal tick through the pen position, from Y × |V-T| to the left to X × |V-T| to
	/// the right, as an EASYLINE.
	/// </summary>
	private void XTick(VDB reader) {

		var tick = IntPtr.Zero;

		var block = IntPtr.Zero;
		var point = new ImGearVectorPoint3D();
		point.m_z = 0;
		var color = new ImGearVectorColorEx();

		int code;
		if (NB == true) {
			if (IB == false) {

				var result = JPD.GF(this.B, ref block);

				code = JPD.HN(this.A, ImGearVectEntities.EASYLINE, "", ref tick);
				code = JPD.CF(block, tick);

				code = JPD.AP(tick, CreateLineStyle());
				code = JPD.CP(tick, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(tick, ref color);

				float length = V - T;
				if (length < 0) {
					length = -length;
				}
				point.m_x = (TB - Y * length);
				point.m_y = UB;
				code = JPD.GQ(tick, ref point);

				point.m_x = (TB + X * length);
				point.m_y = UB;
				code = JPD.IQ(tick, ref point);
			}
		}
	}

	/// <summary>
	/// Draws a vertical tick through the pen position, Y × |V-T| below and X × |V-T| above; the
	/// length also uses the x span V-T.
	/// </summary>
	private void YTick(VDB reader) {

		var tick = IntPtr.Zero;

		var block = IntPtr.Zero;
		var point = new ImGearVectorPoint3D();
		point.m_z = 0;
		var color = new ImGearVectorColorEx();

		int code;
		if (NB == true) {
			if (IB == false) {

				var result = JPD.GF(this.B, ref block);

				code = JPD.HN(this.A, ImGearVectEntities.EASYLINE, "", ref tick);
				code = JPD.CF(block, tick);

				code = JPD.AP(tick, CreateLineStyle());
				code = JPD.CP(tick, SB[O]);
				color = CurrentPenColor();
				code = JPD.YO(tick, ref color);

				float length = V - T;
				if (length < 0) {
					length = -length;
				}
				point.m_x = TB;
				point.m_y = (UB - Y * length);
				code = JPD.GQ(tick, ref point);

				point.m_x = TB;
				point.m_y = (UB + X * length);
				code = JPD.IQ(tick, ref point);
			}
		}
	}

	/// <summary>
	/// Same skip as SkipToNextCommand: consumes bytes up to the next letter or ESC, jumping over
	/// double-quoted text, so the command's arguments are ignored.
	/// </summary>
	private void SkipUnsupportedCommand(VDB reader) {
		byte current;
		while(true) {
			current = reader.LB();
			current = (byte)Char.ToUpper((Char)current);
			if ((current >= (byte)'A' && current <= (byte)'Z') || current == EscapeChar) {
				var position = reader.OB(-1, (RDB)1);
				break;
			} else if (current == (byte)'\x22') {
				do {
					current = reader.LB();
				} while (current != (byte)'\x22');
			}
		}
	}

	/// <summary>
	/// Consumes a plot size's length and, when a separator follows it, a width; neither is stored.
	/// </summary>
	private void PlotSize(VDB reader) {
		float length, width;
		length = width = 0;

		int status = (int)ReadNumber(reader, ref length);
		if (status != 0) {
			;
		} else {
			ReadResult widthStatus = ReadNumber(reader, ref width);
		}
	}

	/// <summary>
	/// Sets a palette entry. Pen 0 takes no colour numbers and becomes white when D is nonzero,
	/// black otherwise. Other pens need at least red; green and blue are optional and keep their
	/// old values when missing. With D zero, a pen set to 0,0,0 becomes white, so "2,0,0,0" gives
	/// pen 2 white.
	/// </summary>
	private void PenColor(VDB reader) {
		float index, red, green, blue;
		index = red = green = blue = 0;

		ReadResult status = ReadNumber(reader, ref index);
		if (status == ReadResult.Missing) {
			return;
		}
		int pen = (int)index;
		if (pen < 0 || pen >= N.Length) {
			return;
		}
		if (pen == 0) {
			byte level = (byte)(D != 0 ? 0xFF : 0);
			N[pen].Red = level;
			N[pen].Green = level;
			N[pen].Blue = level;
		} else {
			if (ReadNumber(reader, ref red) == ReadResult.Missing) {
				return;
			}
			N[pen].Red = (byte)red;
			if (ReadNumber(reader, ref green) != ReadResult.Missing) {
				N[pen].Green = (byte)green;
				if (ReadNumber(reader, ref blue) != ReadResult.Missing) {
					N[pen].Blue = (byte)blue;
				}
			}

			if (N[pen].Red == 0 && N[pen].Green == 0 && N[pen].Blue == 0 &&
				D == 0) {
				N[pen].Red = (byte)0xFF;
				N[pen].Green = (byte)0xFF;
				N[pen].Blue = (byte)0xFF;
			}
		}
	}

	/// <summary>
	/// Sets the line width of the current pen, or of the pen given second, rounded to the nearest
	/// whole number. The width is scaled by 1/sqrt(sx² + sy²) of the plotter-to-user factors. With
	/// matching windows that factor is about 0.707, so 0.5 with VB 0 stores about 14.14. With no
	/// number the pen gets 0.35 when VB is 0, or 0.1 times the factor.
	/// </summary>
	private void PenWidth(VDB reader) {
		float width, penNumber;
		width = penNumber = 0;

		int status = (int)ReadNumber(reader, ref width);
		int pen = O;

		float plotterWidth = R - P;
		float plotterHeight = S - Q;
		float scaleX = plotterWidth / (V - T);
		float scaleY = plotterHeight / (W - U);
		float factor = (float)(1.0 / Math.Sqrt(scaleX * scaleX + scaleY * scaleY));

		if (status != 2) {
			if (status == 0) {
				ReadResult penStatus = ReadNumber(reader, ref penNumber);
				pen = (int)(penNumber + 0.5);
				// A pen number outside SB leaves every width unchanged.
				if (pen < 0 || pen >= SB.Length) {
					return;
				}
			}
			if (VB == 0) {
				SB[pen] = (float)(width * factor / 0.025);
			} else {
				SB[pen] = factor * width;
			}
			return;
		}
		if (VB == 0) {
			SB[pen] = DefaultPenWidth;
		} else {
			SB[pen] = factor * 0.1f;
		}
	}

	/// <summary>
	/// Sets text width and height in absolute units, both scaled by the y ratio of user to plotter
	/// span. With equal windows, a height of 0.3 gives L.B = 0.3 × 10 / 0.025 = 120. A missing
	/// width changes nothing.
	/// </summary>
	private void CharacterSizeAbsolute(VDB reader) {
		float width = 0, height = 0;

		var widthStatus = ReadNumber(reader, ref width);
		var status = (int)widthStatus;
		if (status == 0) {
			ReadResult heightStatus = ReadNumber(reader, ref height);
			float scaleX, scaleY;
			scaleX = (V - T) / (R - P);
			scaleY = (W - U) / (S - Q);

			L.B = height * scaleY * 10f / 0.025f;
			L.C = width * scaleY * 10f / 0.025f;
		}
	}

	/// <summary>
	/// Sets text size as percentages of the user window: width 1 with V-T = 8128 gives L.C = 81.28,
	/// and height 2 with W-U = 10160 gives L.B = 203.2.
	/// </summary>
	private void CharacterSizeRelative(VDB reader) {
		float width = 0, height = 0;

		var widthStatus = ReadNumber(reader, ref width);
		var status = (int)widthStatus;
		if (status == 0) {
			ReadResult heightStatus = ReadNumber(reader, ref height);
			L.B = height * (W - U) / 100f;
			L.C = width * (V - T) / 100f;
		}
	}

	/// <summary>
	/// Stores the slant as the angle whose tangent is the number, so 1 gives π/4; no number means
	/// no slant.
	/// </summary>
	private void CharacterSlant(VDB reader) {
		float slant;
		slant = 0;
		ReadResult status = ReadNumber(reader, ref slant);
		if (status == ReadResult.Missing) {
			L.G = 0;
		} else {
			L.G = (float)Math.Atan(slant);
		}
	}

	/// <summary>
	/// A missing number or one below 0.5 selects VB 0, and anything else 1; PenWidth reads it when
	/// it converts widths.
	/// </summary>
	private void WidthUnit(VDB reader) {
		float unit;
		unit = 0;
		ReadResult status = ReadNumber(reader, ref unit);
		if (status == ReadResult.Missing || unit < 0.5) {
			VB = 0;
		} else
			VB = 1;
	}
};
}
