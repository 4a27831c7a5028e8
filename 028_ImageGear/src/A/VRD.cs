using System;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Vector;

namespace A
{
	/// <summary>
	/// The CGM state shared by the reader (WRD) and the writer (ZRD): page size and colour space, the current and
	/// default attributes, the metafile descriptor values (precisions, modes), fonts, bundles, text segments and the
	/// colour table. The readable twin CGMData (ImGearCGMFormat.cs, left out) holds the same members in the same
	/// order; here they stand under the short names the reader and writer use.
	/// </summary>
	internal class VRD
	{
		/// <summary>The element codes (class and id packed as in the binary encoding's command header).</summary>
		internal enum ARD : int
		{
			A = 0,	// NoOp
			B = 32,	// BeginMetafile
			C = 4128,	// MetafileVersion
			D = 4448,	// MetafileElementList
			E = 4160,	// MetafileDescription
			F = 4512,	// FontList
			G = 4192,	// VdcType
			H = 4224,	// IntegerPrecision
			I = 4256,	// RealPrecision
			J = 4288,	// IndexPrecision
			K = 4320,	// ColorPrecision
			L = 4352,	// ColorIndexPrecision
			M = 4384,	// MaximumColorIndex
			N = 4480,	// MetafileDefaultsReplacement
			O = 4704,	// ColorModel
			P = 12320,	// VdcIntegerPrecision
			Q = 12352,	// VdcRealPrecision
			R = 12928,	// TransparentCellColor
			S = 96,	// BeginPicture
			T = 8224,	// ScalingMode
			U = 256,	// BeginFigure
			V = 288,	// EndFigure
			W = 8256,	// ColorSelectionMode
			X = 8416,	// BackgroundColor
			Y = 8704,	// InteriorStyleSpecificationMode
			Z = 8736,	// LineAndEdgeTypeDefinition
			AB = 8352,	// EdgeWidthSpecificationMode
			BB = 8288,	// LineWidthSpecificationMode
			CB = 8320,	// MarkerSizeSpecificationMode
			DB = 8544,	// LineRepresentation
			EB = 8576,	// MarkerRepresentation
			FB = 8608,	// TextRepresentation
			GB = 8640,	// FillRepresentation
			HB = 8672,	// EdgeRepresentation
			IB = 8384,	// VdcExtent
			JB = 128,	// BeginPictureBody
			KB = 12448,	// ClipRectangle
			LB = 12608,	// NewRegion
			MB = 20768,	// TextBundleIndex
			NB = 20928,	// TextColor
			OB = 20960,	// CharacterHeight
			PB = 20800,	// TextFontIndex
			QB = 20864,	// CharacterExpansionFactor
			RB = 20896,	// CharacterSpacing
			SB = 20992,	// CharacterOrientation
			TB = 21024,	// TextPath
			UB = 21056,	// TextAlignment
			VB = 21824,	// RestrictedTextType
			WB = 16512,	// Text
			XB = 16544,	// RestrictedText
			YB = 16576,	// AppendText
			ZB = 21152,	// FillBundleIndex
			AC = 21184,	// InteriorStyle
			BC = 21216,	// FillColor
			CC = 21248,	// HatchIndex
			DC = 21312,	// EdgeBundleIndex
			EC = 21344,	// EdgeType
			FC = 21376,	// EdgeWidth
			GC = 21408,	// EdgeColor
			HC = 21440,	// EdgeVisibility
			IC = 21504,	// PatternTable
			JC = 20640,	// MarkerBundleIndex
			KC = 20672,	// MarkerType
			LC = 20704,	// MarkerSize
			MC = 20736,	// MarkerColor
			NC = 16480,	// Polymarker
			OC = 16608,	// Polygon
			PC = 16640,	// PolygonSet
			QC = 16704,	// GeneralizedDrawingPrimitive
			RC = 16736,	// Rectangle
			SC = 16768,	// Circle
			TC = 16800,	// CircularArc3Point
			UC = 16832,	// CircularArc3PointClose
			VC = 16864,	// CircularArcCenter
			WC = 16896,	// CircularArcCenterClose
			XC = 16928,	// Ellipse
			YC = 16960,	// EllipticalArc
			ZC = 16992,	// EllipticalArcClose
			AD = 17024,	// CircularArcCenterReversed
			BD = 17056,	// ConnectingEdge
			CD = 20512,	// LineBundleIndex
			DD = 20544,	// LineType
			ED = 20576,	// LineWidth
			FD = 20608,	// LineColor
			GD = 16416,	// Polyline
			HD = 16448,	// DisjointPolyline
			ID = 21568,	// ColorTable
			JD = 21600,	// AspectSourceFlags
			KD = 16672,	// CellArray
			LD = 17280,	// BitonalTile
			MD = 17312,	// Tile
			ND = 608,	// BeginTileArray
			OD = 640,	// EndTileArray
			PD = 192,	// BeginSegment
			QD = 32960,	// SegmentDisplayPriority
			RD = 32992,	// SegmentPickPriority
			SD = 32800,	// CopySegment
			TD = 224,	// EndSegment
			UD = 17152,	// NonUniformBSpline
			VD = 17184,	// NonUniformRationalBSpline
			WD = 17216,	// Polybezier
			XD = 160,	// EndPicture
			YD = 64,	// EndMetafile
		}

		/// <summary>The bundle tables: line, marker, fill, edge and text bundles with their counts.</summary>
		internal class BRD
		{
			public DRD[] A;
			public int B;
			public ERD[] C;
			public int D;
			public FRD[] E;
			public int F;
			public GRD[] G;
			public int H;
			public HRD[] I;
			public int J;
		}

		/// <summary>A named graphic block: its name, its block name, and the index it resolves to (-1 none).</summary>
		internal struct CRD
		{
			public string A;
			public string B;
			public int C;
		}

		/// <summary>Line bundle: width, type, colour.</summary>
		internal struct DRD
		{
			public float A;
			public int B;
			public KRD C;
		}

		/// <summary>Marker bundle: size, type, colour.</summary>
		internal struct ERD
		{
			public float A;
			public int B;
			public KRD C;
		}

		/// <summary>Fill bundle: interior style, colour, hatch index, pattern index.</summary>
		internal struct FRD
		{
			public short A;
			public KRD B;
			public int C;
			public int D;
		}

		/// <summary>Edge bundle: width, type, colour.</summary>
		internal struct GRD
		{
			public float A;
			public int B;
			public KRD C;
		}

		/// <summary>Text bundle: font index, precision, spacing, expansion, colour.</summary>
		internal struct HRD
		{
			public int A;
			public short B;
			public float C;
			public float D;
			public KRD E;
		}

		/// <summary>A text segment: type, length, character set.</summary>
		internal struct IRD
		{
			public int A;
			public float B;
			public ushort C;
		}

		/// <summary>The drawing context of a cell array or tile: target block, flags, placement, scale, counts.</summary>
		internal struct JRD
		{
			public IntPtr A;
			public ushort B;
			public int C;
			public int D;
			public int E;
			public int F;
			public float G;
			public float H;
			public int I;
			public int J;
			public int K;
			public int L;
			public int M;
		}

		/// <summary>A colour as given: the colour itself and its index (direct colours keep the index they map to).</summary>
		internal struct KRD
		{
			public ImGearVectorColor A;
			public int B;
		}

		/// <summary>Attributes: clip rectangle, line, fill and edge, text, marker.</summary>
		internal struct LRD
		{
			public MRD A;
			public NRD B;
			public ORD C;
			public PRD D;
			public QRD E;
		}

		/// <summary>Clip rectangle: left, top, right, bottom.</summary>
		internal struct MRD
		{
			public float A;
			public float B;
			public float C;
			public float D;
		}

		/// <summary>Line: type, width, width mode, colour.</summary>
		internal struct NRD
		{
			public int A;
			public float B;
			public int C;
			public KRD D;
		}

		/// <summary>Fill and edge: interior style, hatch index, colour, pattern index, edge type, edge visibility,
		/// edge width, edge width mode, edge colour.</summary>
		internal struct ORD
		{
			public int A;
			public int B;
			public KRD C;
			public int D;
			public ushort E;
			public ushort F;
			public float G;
			public int H;
			public KRD I;
		}

		/// <summary>Text: character height, font index, colour, expansion factor, precision, orientation (up x, up
		/// y, base x, base y), horizontal and vertical alignment, continuous alignments, path, spacing, character
		/// set.</summary>
		internal struct PRD
		{
			public float A;
			public int B;
			public KRD C;
			public float D;
			public int E;
			public float F;
			public float G;
			public float H;
			public float I;
			public ushort J;
			public ushort K;
			public float L;
			public float M;
			public short N;
			public float O;
			public ushort P;
		}

		/// <summary>Marker: type, size mode, size, colour.</summary>
		internal struct QRD
		{
			public int A;
			public int B;
			public float C;
			public KRD D;
		}

		/// <summary>A 16-bit word and its two bytes (low, high).</summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct RRD
		{
			[FieldOffset(0)]
			public byte A;
			[FieldOffset(1)]
			public byte B;
			[FieldOffset(0)]
			public ushort C;
		}

		/// <summary>A 32-bit word and its four bytes.</summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct SRD
		{
			[FieldOffset(0)]
			public byte A;
			[FieldOffset(1)]
			public byte B;
			[FieldOffset(2)]
			public byte C;
			[FieldOffset(3)]
			public byte D;
			[FieldOffset(0)]
			public uint E;
		}

		/// <summary>The bits of a float.</summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct TRD
		{
			[FieldOffset(0)]
			public uint A;
			[FieldOffset(0)]
			public float B;
		}

		/// <summary>The bits of a double, as two 32-bit halves.</summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct URD
		{
			[FieldOffset(0)]
			public uint A;
			[FieldOffset(4)]
			public uint B;
			[FieldOffset(0)]
			public double C;
		}

		/// <summary>The vector document the page is read into or written from.</summary>
		internal IntPtr A;
		/// <summary>The colour for indexes the colour table does not map.</summary>
		public ImGearVectorColor B;
		/// <summary>Page width and height.</summary>
		public int C;
		public int D;
		/// <summary>Page colour space.</summary>
		public ImGearColorSpaceIDs E;
		/// <summary>The current attributes, and the defaults they start from.</summary>
		internal LRD F;
		internal LRD G;
		/// <summary>The buffer a header or number is read into.</summary>
		internal byte[] H = new byte[12];
		internal int I;
		internal bool J;
		internal bool K;
		internal bool L;
		/// <summary>The metafile descriptor values: precisions, modes, maximum colour index.</summary>
		internal int M;
		internal int N;
		internal int O;
		internal int P;
		internal int Q;
		internal int R;
		internal int S;
		internal int T;
		internal int U;
		internal int V;
		internal int W;
		internal int X;
		internal bool Y;
		internal bool Z;
		internal bool AB;
		/// <summary>The colour table, 256 entries.</summary>
		public ImGearRGBQuad[] BB = new ImGearRGBQuad[256];
		internal int CB;
		internal int DB;
		internal int EB;
		internal int FB;
		/// <summary>The current colour; flags -1 while the file has set none.</summary>
		internal ImGearVectorColorEx GB;
		/// <summary>The text segments and their count.</summary>
		internal int HB;
		internal IRD[] IB;
		/// <summary>The font names and their count.</summary>
		internal string[] JB;
		internal int KB;
		internal BRD LB = new BRD();
		/// <summary>The page asked for.</summary>
		internal int MB;
		/// <summary>The figure being read or written (zero at the root).</summary>
		internal IntPtr NB;
		/// <summary>The aspect source flags (18).</summary>
		internal ushort[] OB = new ushort[18];
		internal IntPtr PB = IntPtr.Zero;
		/// <summary>The named graphic blocks and their count.</summary>
		internal CRD[] QB;
		internal int RB;
		internal JRD TB;

		/// <summary>The default colour table: 256 entries of blue, green, red.</summary>
		internal static byte[] UB = new byte[]
		{
            255, 255, 255, 0, 0, 0, 0, 0, 255, 0, 255, 0,
            0, 255, 255, 0, 255, 0, 255, 0, 255, 255, 255, 0,
            255, 255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255,
            255, 0, 0, 255, 0, 255, 255, 255, 0, 255, 255, 255,
            255, 0, 102, 204, 0, 102, 153, 51, 102, 102, 0, 102,
            51, 0, 102, 0, 0, 102, 255, 255, 51, 204, 255, 102,
            153, 255, 51, 102, 255, 51, 51, 255, 51, 255, 204, 102,
            204, 204, 51, 153, 204, 51, 102, 204, 51, 51, 204, 51,
            0, 204, 51, 255, 153, 51, 204, 153, 51, 153, 153, 102,
            102, 153, 51, 51, 153, 51, 0, 153, 102, 255, 102, 51,
            204, 102, 51, 153, 102, 51, 102, 102, 51, 51, 102, 51,
            0, 102, 51, 255, 51, 51, 204, 51, 51, 153, 51, 51,
            102, 51, 51, 51, 51, 51, 0, 51, 51, 255, 0, 51,
            204, 0, 51, 153, 0, 102, 102, 0, 51, 51, 0, 51,
            0, 0, 51, 204, 255, 51, 153, 255, 0, 102, 255, 0,
            255, 204, 51, 204, 204, 0, 153, 204, 0, 102, 204, 0,
            51, 204, 0, 0, 204, 0, 255, 153, 0, 204, 153, 0,
            153, 153, 51, 102, 153, 0, 51, 153, 0, 0, 153, 51,
            255, 102, 0, 204, 102, 0, 153, 102, 0, 102, 102, 0,
            51, 102, 0, 0, 102, 0, 255, 51, 0, 204, 51, 0,
            153, 51, 0, 102, 51, 0, 51, 51, 0, 0, 51, 0,
            204, 0, 0, 153, 0, 51, 102, 0, 0, 51, 0, 0,
            0, 153, 153, 153, 0, 153, 0, 0, 153, 153, 153, 0,
            0, 153, 0, 153, 0, 0, 90, 255, 222, 160, 160, 160,
            136, 136, 136, 121, 121, 121, 105, 105, 105, 52, 52, 52,
            77, 77, 77, 40, 40, 40, 34, 34, 34, 28, 28, 28,
            21, 21, 21, 14, 14, 14, 89, 53, 15, 255, 255, 204,
            204, 255, 255, 204, 255, 204, 255, 204, 204, 233, 233, 233,
            227, 227, 227, 221, 221, 221, 214, 214, 214, 170, 170, 170,
            178, 178, 178, 189, 189, 189, 198, 198, 198, 0, 131, 127,
            0, 175, 175, 41, 255, 108, 51, 19, 0, 16, 41, 57,
            24, 24, 41, 82, 86, 111, 204, 0, 255, 153, 255, 255,
            102, 255, 255, 51, 255, 255, 255, 204, 255, 204, 204, 255,
            153, 204, 255, 102, 204, 255, 51, 204, 255, 0, 204, 255,
            255, 153, 255, 204, 153, 255, 153, 153, 255, 102, 153, 255,
            51, 153, 255, 0, 153, 255, 255, 102, 255, 204, 102, 255,
            153, 102, 255, 102, 102, 255, 51, 102, 255, 0, 102, 255,
            255, 51, 255, 204, 51, 255, 153, 51, 255, 102, 51, 255,
            51, 51, 255, 0, 51, 255, 153, 0, 255, 102, 0, 255,
            51, 0, 255, 255, 0, 204, 204, 255, 0, 153, 255, 204,
            102, 255, 204, 51, 255, 204, 0, 255, 204, 255, 204, 0,
            204, 204, 204, 153, 204, 204, 102, 204, 204, 51, 204, 204,
            0, 204, 204, 255, 153, 204, 204, 153, 204, 153, 153, 204,
            102, 153, 204, 51, 153, 204, 0, 153, 204, 255, 102, 204,
            204, 102, 204, 153, 102, 204, 102, 102, 204, 51, 102, 204,
            0, 102, 204, 255, 51, 204, 204, 51, 204, 153, 51, 204,
            102, 51, 204, 51, 51, 204, 0, 51, 204, 204, 0, 204,
            153, 0, 204, 102, 0, 204, 51, 0, 204, 0, 0, 204,
            255, 255, 153, 204, 255, 153, 153, 255, 153, 102, 255, 153,
            51, 255, 153, 0, 255, 153, 255, 204, 153, 204, 204, 153,
            153, 204, 153, 102, 204, 153, 51, 204, 153, 0, 204, 153,
            255, 153, 153, 204, 153, 153, 153, 153, 153, 102, 153, 153,
            51, 153, 153, 255, 102, 153, 204, 102, 153, 153, 102, 153,
            102, 102, 153, 51, 102, 153, 0, 102, 153, 255, 51, 153,
            204, 51, 153, 102, 51, 153, 51, 51, 153, 0, 51, 153,
            255, 0, 153, 204, 0, 153, 102, 0, 153, 51, 0, 153,
            0, 255, 51, 51, 255, 0, 255, 102, 102, 102, 204, 102,
            102, 255, 102, 51, 255, 102, 255, 255, 102, 204, 204, 102,
            153, 255, 102, 51, 204, 102, 0, 255, 102, 255, 153, 102,
            204, 153, 102, 153, 204, 102, 102, 153, 102, 51, 153, 102,
            0, 204, 102, 204, 102, 102, 153, 102, 102, 102, 102, 102,
            51, 102, 102, 0, 102, 102, 0, 4, 15, 197, 145, 90,
            127, 127, 127, 0, 255, 255, 128, 128, 0, 0, 0, 255,
            255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255, 255
        };

		/// <summary>size sets both width and height, so the page starts square until parsing changes it.</summary>
		public VRD(IntPtr page, int size)
		{
			this.A = page;
			this.C = size;
			this.D = size;
			this.E = ImGearColorSpaceIDs.I;
		}

		/// <summary>
		/// Sets the values every read or write starts from: the page's default colour, the current colour (not
		/// yet set), the default colour table.
		/// </summary>
		public virtual void IC()
		{
			IntPtr page = IntPtr.Zero;
			LPD.FN(this.A, ref page);
			LPD.FM(page, ref this.B);

			this.GB.m_color.m_b = 0;
			this.GB.m_color.m_r = this.GB.m_color.m_g = 0;
			this.GB.m_color.m_a = 255;
			// A flags value of -1 marks the current colour as not yet set by the file.
			this.GB.m_flags = -1;

			int j = 0;
			// UB is read three bytes per entry in blue, green, red order; 256 entries use 768 bytes.
			for (int i = 0; i < 256; i++)
			{
				this.BB[i].Blue = UB[j++];
				this.BB[i].Green = UB[j++];
				this.BB[i].Red = UB[j++];
				this.BB[i].Reserved = (byte)0;
			}
		}

		/// <summary>The average character width of a font relative to its height, over 40.</summary>
		internal float JC(string fontName, int weight)
		{
			System.Drawing.Font font;
			try
			{
				// Fonts are measured at 48 pixels; weights above 400 count as bold.
				font = new System.Drawing.Font(fontName, 48f,
					(weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
			}
			catch
			{
				font = new System.Drawing.Font(KSD.B(20435), 48f,
					(weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
			}

			// A null window handle gives a screen graphics context, disposed after measuring.
			using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				System.Drawing.SizeF avgGlyphSize = graph.MeasureString(KSD.B(38802), font);
				return avgGlyphSize.Width / avgGlyphSize.Height / 40f;
			}
		}

		/// <summary>The size of a colour in bytes: the index precision in indexed mode, else by colour model.</summary>
		internal int KC()
		{
			if (this.W == 0)
			{
				return this.P >> 3;
			}
			else
			{
				switch (this.V)
				{
					case 0:
					case 2:
						return 4;
					case 1:
					case 3:
						return 8;
					default:
						return 0;
				}
			}
		}

		/// <summary>Appends a text segment; the array grows by 16.</summary>
		internal void LC(int type, float length, ushort characterSet)
		{
			if ((this.HB & 0xF) == 0)
			{
				IRD[] newElements = new IRD[this.HB + 16];
				if (this.IB != null)
					Array.Copy(this.IB, 0, newElements, 0, this.HB);
				this.IB = newElements;
			}

			this.IB[this.HB].A = type;
			this.IB[this.HB].B = length;
			this.IB[this.HB].C = characterSet;
			this.HB++;
		}

		/// <summary>The length stops at the first zero byte, or at the array end when there is none.</summary>
		internal int OC(byte[] array)
		{
			int index = 0;
			while (index < array.Length && array[index] != 0)
				index++;
			return index;
		}

		/// <summary>Values with magnitude below 1e-6 count as zero.</summary>
		internal bool MC(float value)
		{
			return (value * value) < 1.0E-12;
		}

		/// <summary>Two values count as equal when they differ by less than 1e-6.</summary>
		internal bool NC(float first, float second)
		{
			return ((first - second) * (first - second)) < 1.0E-12;
		}

		/// <summary>The angle of (x, y) = Atan2(a, b), mapped into [0, 2 pi).</summary>
		internal static double PC(double a, double b)
		{
			double value = System.Math.Atan2(a, b);
			if (value < 0)
				value += 2 * System.Math.PI;
			return value;
		}

		/// <summary>Each byte becomes one char by value, up to the first zero byte.</summary>
		internal static char[] QC(byte[] array)
		{
			int length = 0;
			while (length < array.Length && array[length] != 0)
				length++;

			char[] chars = new char[length];
			for (int i = 0; i < length; i++)
				chars[i] = (char)array[i];
			return chars;
		}
	}
}
