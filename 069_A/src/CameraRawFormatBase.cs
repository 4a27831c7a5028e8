using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	/// <summary>
	/// Base of the camera RAW filters that identify the camera through a table of camera models
	/// (PhaseOneIiqFormat, CanonCr2Format, HasselbladRawFormat, SonyRawFormat, HeaderlessRawFormat, CanonCrwFormat). A filter reads the file's header into a CameraRawImageInfo (sensor size,
	/// margins, bit depth, data offset, white level, gains), CM completes it from the model's table
	/// entry (CameraModel), and the base loads the sensor data as a one-channel colour filter array (CFA)
	/// page of the visible area. These filters do not save.
	/// </summary>
	internal abstract class CameraRawFormatBase : LY
	{
		private static readonly string RawProcessingParameterName = BUB.B(153);
		private static readonly string ColorConversionParameterName = BUB.B(200);
		private static readonly string ToneCurveParameterName = BUB.B(251);

		/// <summary>Set by the Leaf filter (HeaderlessRawFormat) with its format names; nothing here reads it.</summary>
		protected bool E;

		protected CameraRawFormatBase()
		{
			this.G.B(new ImGearControlParameter(CameraRawFormatBase.RawProcessingParameterName, true));
			this.G.B(new ImGearControlParameter(CameraRawFormatBase.ColorConversionParameterName, true));
			this.G.B(new ImGearControlParameter(CameraRawFormatBase.ToneCurveParameterName, true));
		}

		public override BY PP()
		{
			CameraRawFormatBase.RawLoadOptions options = new CameraRawFormatBase.RawLoadOptions();
			options.J = (bool)this.G.GetByName(CameraRawFormatBase.RawProcessingParameterName).Value;
			options.K = (bool)this.G.GetByName(CameraRawFormatBase.ColorConversionParameterName).Value;
			options.L = (bool)this.G.GetByName(CameraRawFormatBase.ToneCurveParameterName).Value;
			return options;
		}

		public override int WO(VDB stream, BY options)
		{
			return 1;
		}

		/// <summary>
		/// Makes the page of the visible area (EE by DE): one CFA channel of JE bits.
		/// </summary>
		public override ImGearRasterPage UP(IY info)
		{
			CameraRawFormatBase.CameraRawImageInfo raw = (CameraRawFormatBase.CameraRawImageInfo)info;
			if (raw.EE <= 0 || raw.DE <= 0 || raw.JE <= 0 || raw.JE > 16)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317));
			}
			ImGearRasterPage page = new ImGearRasterPage(raw.EE, raw.DE, new ImGearColorSpace(ImGearColorSpaceIDs.CFA), new int[] { raw.JE }, true);
			if (raw.B != null)
			{
				page.Metadata.Child = raw.B;
			}
			return page;
		}

		/// <summary>
		/// Reads the sensor rows (GE samples of JE bits each, FE rows) from LE on and keeps the
		/// visible area: rows from HE, columns from IE. The samples are 16-bit words in the stream's
		/// byte order when the data holds two bytes a sample, else packed bits, most significant
		/// first.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY info)
		{
			CameraRawFormatBase.CameraRawImageInfo raw = (CameraRawFormatBase.CameraRawImageInfo)info;
			int rawWidth = raw.GE > 0 ? raw.GE : raw.EE;
			int rawHeight = raw.FE > 0 ? raw.FE : raw.DE;
			int bits = raw.JE;
			stream.OB((long)raw.LE, RDB.Begin);
			long available = stream.JB - raw.LE;
			bool words = bits > 8 && available >= (long)rawWidth * rawHeight * 2;
			long rowBytes = words ? (long)rawWidth * 2 : ((long)rawWidth * bits + 7) / 8;
			if (rowBytes * rawHeight > available || raw.HE + page.DIB.Height > rawHeight || raw.IE + page.DIB.Width > rawWidth)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317));
			}
			int[] samples = new int[rawWidth];
			stream.OB((long)raw.HE * rowBytes, RDB.Current);
			for (int row = 0; row < page.DIB.Height; row++)
			{
				byte[] data = stream.LC((int)rowBytes);
				if (words)
				{
					bool littleEndian = stream.BC == ABB.LittleEndian;
					for (int column = 0; column < rawWidth; column++)
					{
						int low = data[2 * column + (littleEndian ? 0 : 1)];
						int high = data[2 * column + (littleEndian ? 1 : 0)];
						samples[column] = ((high << 8) | low) & ((1 << bits) - 1);
					}
				}
				else
				{
					long bitPosition = 0;
					for (int column = 0; column < rawWidth; column++)
					{
						int value = 0;
						for (int bit = 0; bit < bits; bit++, bitPosition++)
						{
							value = (value << 1) | ((data[bitPosition >> 3] >> (7 - (int)(bitPosition & 7))) & 1);
						}
						samples[column] = value;
					}
				}
				ImGearArrayRef raster = page.DIB.GetRaster(row);
				if (raster.Content is short[])
				{
					short[] target = (short[])raster.Content;
					for (int column = 0; column < page.DIB.Width; column++)
					{
						target[raster.Offset + column] = (short)samples[raw.IE + column];
					}
				}
				else
				{
					byte[] target = (byte[])raster.Content;
					for (int column = 0; column < page.DIB.Width; column++)
					{
						target[raster.Offset + column] = (byte)samples[raw.IE + column];
					}
				}
			}
		}

		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
		{
			return null;
		}

		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
		{
		}

		/// <summary>
		/// The leaf with the given tag directly under the tree, or null.
		/// </summary>
		internal static ImGearMetadataLeaf JY(ImGearMetadataTree tree, int tag)
		{
			if (tree == null)
			{
				return null;
			}
			return tree.Children.LookUp(tag) as ImGearMetadataLeaf;
		}

		/// <summary>
		/// The maker note directory of a TIFF tree: the EXIF directory (1100), then its maker note
		/// directory (1104); null when either is missing.
		/// </summary>
		internal static ImGearMetadataTree KY(ImGearMetadataTree tree)
		{
			if (tree == null)
			{
				return null;
			}
			ImGearMetadataTree exif = tree.Children.LookUp(0x44C) as ImGearMetadataTree;
			if (exif == null)
			{
				return null;
			}
			return exif.Children.LookUp(0x450) as ImGearMetadataTree;
		}

		/// <summary>
		/// Called once a detection has put the TIFF metadata of the stream into the context: puts the
		/// stream back at the offset the TIFF header was read from, where the filter's load starts.
		/// </summary>
		internal static void LY(VDB stream, CY context, long offset)
		{
			stream.OB(offset, RDB.Begin);
		}

		/// <summary>
		/// Completes the image info from a camera's TIFF directory where the filter has not read a
		/// value itself: make (271) and model (272), width (256), height (257), bits per sample
		/// (258), samples per pixel (277) and the first strip offset (273).
		/// </summary>
		internal static void NY(CameraRawFormatBase.CameraRawImageInfo info, ImGearMetadataTree metadata)
		{
			ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(metadata, 271);
			if (leaf != null && string.IsNullOrEmpty(info.ME) && leaf.Data is string)
			{
				info.ME = ((string)leaf.Data).Trim();
			}
			leaf = CameraRawFormatBase.JY(metadata, 272);
			if (leaf != null && string.IsNullOrEmpty(info.NE) && leaf.Data is string)
			{
				info.NE = ((string)leaf.Data).Trim();
			}
			leaf = CameraRawFormatBase.JY(metadata, 256);
			if (leaf != null && info.GE == 0)
			{
				info.GE = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(metadata, 257);
			if (leaf != null && info.FE == 0)
			{
				info.FE = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(metadata, 258);
			if (leaf != null && info.JE == 0)
			{
				info.JE = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(metadata, 277);
			if (leaf != null && info.KE == 0)
			{
				info.KE = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(metadata, 273);
			if (leaf != null && info.LE == 0)
			{
				info.LE = SCC.WEB(leaf.Data);
			}
		}

		/// <summary>
		/// Loading parameters: J raw processing, K colour conversion, L tone curve.
		/// </summary>
		internal class RawLoadOptions : BY
		{
			public bool J;

			public bool K;

			public bool L;

			public RawLoadOptions()
			{
			}
		}

		/// <summary>
		/// Sensor layout of a camera model.
		/// </summary>
		internal enum SensorLayout
		{
			A,
			B,
			C,
			D,
			E,
			F,
			G,
			H,
			I,
			J,
			K
		}

		/// <summary>
		/// Camera model codes. A is the code of an unknown model.
		/// </summary>
		internal enum CameraModelCode
		{
			A = 0, B = 1, C = 2, D = 3, E = 4, F = 5, G = 6, H = 7, I = 8, J = 9, K = 10, L = 11, M = 12,
			N = 13, O = 14, P = 15, Q = 16, R = 17, S = 18, T = 19, U = 20, V = 21, W = 22, X = 23, Y = 24, Z = 25,
			AB = 26, BB = 27, CB = 28, DB = 29, EB = 30, FB = 31, GB = 32, HB = 33, IB = 34, JB = 35, KB = 36, LB = 37,
			MB = 38, NB = 39, PB = 41, SB = 44, TB = 45,
			LE = 115, ME = 116,
			CF = 132, EF = 134, FF = 135, GF = 136, HF = 137, IF = 138, JF = 139, KF = 140, LF = 141, MF = 142,
			NF = 143, OF = 144, PF = 145, QF = 146, RF = 147, SF = 148, TF = 149, UF = 150, VF = 151, WF = 152,
			XG = 179,
			HH = 189, IH = 190, JH = 191, KH = 192, LH = 193, MH = 194, NH = 195, OH = 196, PH = 197, QH = 198,
			RH = 199, SH = 200, TH = 201, UH = 202, VH = 203, WH = 204, XH = 205, YH = 206, ZH = 207,
			AI = 208, BI = 209, CI = 210, DI = 211, EI = 212, FI = 213, GI = 214, VI = 229, WI = 230, XI = 231,
			YI = 232, ZI = 233,
			AJ = 234, BJ = 235, CJ = 236, DJ = 237, EJ = 238, FJ = 239, GJ = 240, HJ = 241, IJ = 242, JJ = 243,
			KJ = 244, LJ = 245, MJ = 246, NJ = 247, OJ = 248, PJ = 249, QJ = 250, RJ = 251
		}

		/// <summary>
		/// One camera model of a filter's table: A name, B second name, C code, D bits per sample,
		/// E sensor layout, F height, G width, H raw height, I raw width, J top margin, K left
		/// margin, L black level, M second black level, N white level (0: from the file), O
		/// exposure shift.
		/// </summary>
		internal struct CameraModel
		{
			public string A;

			public string B;

			public CameraRawFormatBase.CameraModelCode C;

			public int D;

			public CameraRawFormatBase.SensorLayout E;

			public int F;

			public int G;

			public int H;

			public int I;

			public int J;

			public int K;

			public double L;

			public double M;

			public int N;

			public double O;

			public CameraModel(string A, string B, CameraRawFormatBase.CameraModelCode C, int D, CameraRawFormatBase.SensorLayout E, int F, int G, int H, int I, int J, int K, double L, double M, int N, double O)
			{
				this.A = A;
				this.B = B;
				this.C = C;
				this.D = D;
				this.E = E;
				this.F = F;
				this.G = G;
				this.H = H;
				this.I = I;
				this.J = J;
				this.K = K;
				this.L = L;
				this.M = M;
				this.N = N;
				this.O = O;
			}
		}

		/// <summary>
		/// Looks a camera model up in a filter's table, by name (case ignored) or by code; B is the
		/// entry of an unknown model, returned when nothing matches.
		/// </summary>
		internal class CameraModelTable
		{
			public static readonly CameraRawFormatBase.CameraModel B = new CameraRawFormatBase.CameraModel(string.Empty, string.Empty, CameraRawFormatBase.CameraModelCode.A, 0, CameraRawFormatBase.SensorLayout.A, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

			private readonly CameraRawFormatBase.CameraModel[] models;

			public CameraModelTable(CameraRawFormatBase.CameraModel[] models)
			{
				this.models = models;
			}

			public CameraRawFormatBase.CameraModel C(string name)
			{
				if (!string.IsNullOrEmpty(name))
				{
					string trimmed = name.Trim();
					foreach (CameraRawFormatBase.CameraModel model in this.models)
					{
						if (string.Equals(model.A, trimmed, StringComparison.OrdinalIgnoreCase))
						{
							return model;
						}
					}
				}
				return CameraRawFormatBase.CameraModelTable.B;
			}

			public CameraRawFormatBase.CameraModel C(CameraRawFormatBase.CameraModelCode code)
			{
				foreach (CameraRawFormatBase.CameraModel model in this.models)
				{
					if (model.C == code)
					{
						return model;
					}
				}
				return CameraRawFormatBase.CameraModelTable.B;
			}
		}

		/// <summary>
		/// What a filter reads about a RAW page: TE the camera model; GE/FE the raw width and
		/// height; IE/HE the left and top margins; EE/DE the visible width and height; JE bits per
		/// sample; KE samples per pixel; LE the data offset; SE the white level; QE the black levels;
		/// PE the colour gains; RE the masked (black) area; ME/NE/OE make, model and full name;
		/// UE/VE/WE raw processing, colour conversion and tone curve; B (IY) the page's metadata.
		/// </summary>
		internal abstract class CameraRawImageInfo : IY
		{
			public CameraRawFormatBase.CameraModel TE;

			public int DE;

			public int EE;

			public int FE;

			public int GE;

			public int HE;

			public int IE;

			public int JE;

			public int KE;

			public int LE;

			public int SE;

			public int[] QE;

			public double[] PE;

			public ImGearRectangle RE;

			public string ME = string.Empty;

			public string NE = string.Empty;

			public string OE = string.Empty;

			public bool UE;

			public bool VE;

			public bool WE;

			protected CameraRawImageInfo()
			{
			}

			/// <summary>
			/// Completes the values the file left open from the camera model's entry: sizes, margins,
			/// bits, white and black levels, and gains.
			/// </summary>
			public void CM()
			{
				if (this.TE.F != 0)
				{
					this.DE = this.TE.F;
				}
				if (this.TE.G != 0)
				{
					this.EE = this.TE.G;
				}
				if (this.TE.H != 0)
				{
					this.FE = this.TE.H;
				}
				if (this.TE.I != 0)
				{
					this.GE = this.TE.I;
				}
				if (this.TE.J != 0)
				{
					this.HE = this.TE.J;
				}
				if (this.TE.K != 0)
				{
					this.IE = this.TE.K;
				}
				if (this.JE == 0)
				{
					this.JE = this.TE.D;
				}
				if (this.TE.N != 0)
				{
					this.SE = this.TE.N;
				}
				else if (this.SE == 0 && this.JE > 0)
				{
					this.SE = (1 << this.JE) - 1;
				}
				if (this.QE == null)
				{
					this.QE = new int[] { (int)this.TE.L, (int)this.TE.M };
				}
				if (this.PE == null)
				{
					this.PE = CameraRawFormatBase.CameraRawImageInfo.BM(this.TE);
				}
				if (this.DE == 0)
				{
					this.DE = this.FE - this.HE;
				}
				if (this.EE == 0)
				{
					this.EE = this.GE - this.IE;
				}
			}

			/// <summary>
			/// The default colour gains of a model: one for each of red, green and blue.
			/// </summary>
			public static double[] BM(CameraRawFormatBase.CameraModel model)
			{
				return new double[] { 1.0, 1.0, 1.0 };
			}

			/// <summary>
			/// The page's common RAW values as a metadata tree (format 1300, the COMMON group).
			/// </summary>
			public ImGearMetadataTree FM(bool A)
			{
				ImGearMetadataFormats format = (ImGearMetadataFormats)ImGearDCRAWTagIDs.FORMAT;
				ImGearMetadataTree tree = new ImGearMetadataTree(format, (int)ImGearDCRAWTagIDs.COMMON);
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.IMAGEWIDTH, this.EE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.IMAGEHEIGHT, this.DE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.BITSPERSAMPLE, this.JE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.SAMPLESPERPIXEL, this.KE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.MAKE, this.ME, ImGearNativeDataTypes.STRING, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.MODEL, this.OE, ImGearNativeDataTypes.STRING, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.WHITELEVEL, this.SE, ImGearNativeDataTypes.INT32, true));
				if (this.PE != null)
				{
					tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.ASSHOTNEUTRAL, this.PE.Clone(), ImGearNativeDataTypes.DOUBLE, true));
				}
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.RAWLEFT, this.IE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.RAWTOP, this.HE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.RAWWIDTH, this.GE, ImGearNativeDataTypes.INT32, true));
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.RAWHEIGHT, this.FE, ImGearNativeDataTypes.INT32, true));
				return tree;
			}

			/// <summary>
			/// The black levels as a metadata tree (the STATISTICS group), or null when there are none.
			/// </summary>
			public ImGearMetadataTree ZL(ref int[] levels)
			{
				if (levels == null || levels.Length == 0)
				{
					return null;
				}
				ImGearMetadataFormats format = (ImGearMetadataFormats)ImGearDCRAWTagIDs.FORMAT;
				ImGearMetadataTree tree = new ImGearMetadataTree(format, (int)ImGearDCRAWTagIDs.STATISTICS);
				tree.Children.Add(new ImGearMetadataLeaf(format, (int)ImGearDCRAWTagIDs.BLACKLEVEL, levels.Clone(), ImGearNativeDataTypes.INT32, true));
				return tree;
			}
		}
	}
}
