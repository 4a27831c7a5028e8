/*
 * Adds JPEG 2000 support: it detects files by header bytes, reads page information and metadata,
 * builds a raster page, and saves pages through the ZJC class. Every ZJC call follows one pattern.
 * A ZJC.GIC context holding the stream, page or metadata is wrapped in a GCHandle and passed as an
 * IntPtr. The handle is freed and the context disposed in a finally block, even when the call
 * throws. Reading runs RP, which fills a PageInfo, then UP, which builds the page from it. Saving
 * runs EQ, which gets a colour target through GQ and hands the page to PageInfo.Write.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPEG2K;

namespace A
{
	internal class Jpeg2kFormat : LY
	{
		public Jpeg2kFormat()
		{
			this.InitializeFormatInfo();
			this.InitializeSettings();
		}

		public static IImGearFormat Create()
		{
			return new Jpeg2kFormat();
		}

		/// <summary>
		/// The format id and four display strings come from fixed offsets into the StringResources
		/// table.
		/// </summary>
		private void InitializeFormatInfo()
		{
			base.A = ImGearFormats.JPEG2K;
			this.B = StringResources.Get(781);
			this.C = StringResources.Get(788);
			this.D = StringResources.Get(829);
			this.F = StringResources.Get(840);
		}

		private void InitializeSettings()
		{
			ImGearJPEG2K.A(this.G);
		}

		public override BY PP()
		{
			return ImGearJPEG2K.B(this.G);
		}

		/// <summary>
		/// After A.JB is checked against 23, the first 23 bytes are read and seven fixed bytes at
		/// offsets 4–7 and 20–22 are compared. Any exception during the read counts as no match.
		/// </summary>
		public override bool JP(YDB A)
		{
			bool result = false;
			try
			{
				if (A.JB >= 23L)
				{
					byte[] array = A.LC(23);
					if (array[4] == 106 && array[5] == 80 && array[6] == 32 && array[7] == 32 && array[20] == 106 && array[21] == 112 && array[22] == 120)
					{
						result = true;
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns whatever ZJC.AC returns; the handle is freed even if AC throws.
		/// </summary>
		public override int WO(YDB A, BY B)
		{
			ImGearJPEG2K.YHC yhc = (ImGearJPEG2K.YHC)B;
			ImGearJPEG2K.ZHC zhc = new ImGearJPEG2K.ZHC(yhc, ImGearJPEG2KCompressions.LOSSY, 0);
			ZJC.GIC gic = new ZJC.GIC();
			IntPtr intPtr = IntPtr.Zero;
			int result;
			try
			{
				gic.B = A;
				intPtr = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic));
				result = ZJC.AC(intPtr, ref zhc);
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr).Free();
				}
				gic.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Fills a PageInfo from the header data that ZJC.YB reports. The settings object is kept
		/// on the PageInfo so that TP can reuse it later.
		/// </summary>
		public override IY RP(YDB A, int B, bool C, BY D)
		{
			ImGearJPEG2K.YHC yhc = (ImGearJPEG2K.YHC)D;
			Jpeg2kFormat.PageInfo dic = new Jpeg2kFormat.PageInfo();
			ZJC.GIC gic = new ZJC.GIC();
			IntPtr intPtr = IntPtr.Zero;
			IntPtr intPtr2 = IntPtr.Zero;
			dic.Settings = yhc;
			try
			{
				gic.B = A;
				gic.G = new ImGearMetadataHead(ImGearMetadataFormats.JPEG2K);
				ImGearJPEG2K.ZHC parameters = new ImGearJPEG2K.ZHC(yhc, ImGearJPEG2KCompressions.LOSSY, B);
				long gB = A.GB;
				int num = 0;
				int num2 = 1;
				int num3 = 0;
				intPtr = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic));
				ZJC.YB(intPtr, ref parameters, yhc.RD, out intPtr2);
				// The out value is a GCHandle IntPtr; its target holds the header fields copied
				// below.
				ZJC.HIC hic = (ZJC.HIC)System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr2).Target;
				dic.AL = (gic.G.Child as ImGearMetadataTree);
				dic.AL.M();
				num2 = hic.D;
				dic.BitsPerChannel = hic.E[0];
				// num stays 0, so the channel count is hic.D unchanged.
				dic.ChannelCount = num2 - num;
				dic.Width = hic.A;
				dic.Height = hic.B;
				dic.ColorSpace = hic.C;
				if (num3 != 0)
				{
					dic.Flag = true;
				}
				else
				{
					dic.Flag = false;
				}
				if (hic.H != null)
				{
					// The palette arrives as groups of 4 bytes ordered blue, green, red, reserved.
					// A 1024-byte array gives 256 entries, and entry i reads H[4i..4i+3].
					dic.CL = new ImGearRGBQuad[hic.H.Length / 4];
					for (int i = 0; i < dic.CL.Length; i++)
					{
						dic.CL[i].Red = hic.H[i * 4 + 2];
						dic.CL[i].Green = hic.H[i * 4 + 1];
						dic.CL[i].Blue = hic.H[i * 4];
						dic.CL[i].Reserved = hic.H[i * 4 + 3];
					}
				}
			}
			catch (ImGearException ex)
			{
				// Rethrows through ThrowError with the same code and message.
				ImGearException.ThrowError(ex.ErrorCode, ex.Message);
			}
			finally
			{
				// The header handle from YB goes to ZJC.FC before the context handle is freed.
				if (intPtr2 != IntPtr.Zero)
				{
					ZJC.FC(intPtr2);
				}
				if (intPtr != IntPtr.Zero)
				{
					System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr).Free();
				}
				gic.Dispose();
			}
			return dic;
		}

		/// <summary>
		/// Reads as above, then passes the page metadata and load options to ImGearJPEG2K.C with
		/// fixed arguments.
		/// </summary>
		public override IY RP(YDB A, int B, bool C, BY D, CY E, ImGearLoadOptions F)
		{
			IY iy = this.RP(A, B, C, D);
			ImGearJPEG2K.C(iy.AL, F, 28, 29, 30, ImGearMetadataFormats.JPEG2K, 31);
			return iy;
		}

		/// <summary>
		/// Every channel gets the same depth, so 3 channels at 8 bits give {8, 8, 8}. The palette
		/// is null when RP found none.
		/// </summary>
		public override ImGearRasterPage UP(IY A)
		{
			Jpeg2kFormat.PageInfo dic = (Jpeg2kFormat.PageInfo)A;
			int[] array = new int[dic.ChannelCount];
			for (int i = 0; i < dic.ChannelCount; i++)
			{
				array[i] = dic.BitsPerChannel;
			}
			ImGearRasterPage page = new ImGearRasterPage(dic.Width, dic.Height, new ImGearColorSpace(dic.ColorSpace), array, false);
			page.DIB.ImageResolution = new ImGearResolution(dic.ResolutionX, 1, dic.ResolutionY, 1, ImGearResolutionUnits.PIXELS_PER_INCH);
			page.DIB.Palette = dic.CL;
			page.Metadata.Child = dic.AL;
			return page;
		}

		/// <summary>
		/// Requires C to be a PageInfo whose Parameters and Settings are already set, because both
		/// go straight to ZJC.WB.
		/// </summary>
		public override void TP(ImGearRasterPage A, YDB B, IY C)
		{
			B.GB = 0L;
			Jpeg2kFormat.PageInfo dic = (Jpeg2kFormat.PageInfo)C;
			ZJC.GIC gic = new ZJC.GIC();
			IntPtr intPtr = IntPtr.Zero;
			gic.B = B;
			gic.I = A;
			gic.G = new ImGearMetadataHead(ImGearMetadataFormats.JPEG2K);
			long num = B.GB;
			try
			{
				intPtr = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic));
				ZJC.WB(intPtr, ref dic.Parameters, dic.Settings.RD, 1);
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr).Free();
				}
				gic.Dispose();
			}
		}

		/// <summary>
		/// Only a top-level JPEG2K tree tagged 47 is scanned, and only its direct children. The
		/// scan stops at the first leaf of another format. A later XML or UUID leaf overwrites an
		/// earlier one, and non-string data is skipped, so the fields stay null when nothing
		/// matches.
		/// </summary>
		private Jpeg2kFormat.MetadataInfo ReadMetadataInfo(ImGearRasterPage A)
		{
			Jpeg2kFormat.MetadataInfo result = new Jpeg2kFormat.MetadataInfo();
			ImGearMetadataNode child = A.Metadata.Child;
			if (child != null && child is ImGearMetadataTree)
			{
				ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)child;
				if (imGearMetadataTree.Format == ImGearMetadataFormats.JPEG2K && imGearMetadataTree.Tag == 47)
				{
					foreach (ImGearMetadataNode current in imGearMetadataTree.Children)
					{
						if (current is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf imGearMetadataLeaf = (ImGearMetadataLeaf)current;
							if (imGearMetadataLeaf.Format != ImGearMetadataFormats.JPEG2K)
							{
								break;
							}
							switch ((ImGearJPXTagIDs)imGearMetadataLeaf.Tag)
							{
							case ImGearJPXTagIDs.TAGID_XML:
								if (imGearMetadataLeaf.Data is string)
								{
									result.Xml = (string)imGearMetadataLeaf.Data;
								}
								break;
							case ImGearJPXTagIDs.TAGID_UUID:
								if (imGearMetadataLeaf.Data is string)
								{
									result.Uuid = (string)imGearMetadataLeaf.Data;
								}
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gray targets at 1, 4 and 8 bits are offered only when the settings ask for the file
		/// format. RGB 8 and 16, indexed 8 and CMYK 8 are always offered. GZ.U picks one for the
		/// page, and a null choice is returned as is.
		/// </summary>
		public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
		{
			ArrayList list = new ArrayList();
			if (((ImGearJPEG2K.YHC)B).KD == ImGearJPEG2KType.FILE_FORMAT)
			{
				list.Add(new EZ(ImGearColorSpaceIDs.G, 1, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Gray1)));
				list.Add(new EZ(ImGearColorSpaceIDs.G, 4, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Gray4)));
				list.Add(new EZ(ImGearColorSpaceIDs.G, 8, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Gray8)));
			}
			list.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Rgb8)));
			list.Add(new EZ(ImGearColorSpaceIDs.RGB, 16, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Rgb16)));
			list.Add(new EZ(ImGearColorSpaceIDs.INDEX_RGB, 8, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Indexed8)));
			list.Add(new EZ(ImGearColorSpaceIDs.CMYK, 8, 0, new Jpeg2kFormat.SaveTargetTag(Jpeg2kFormat.SaveTarget.Cmyk8)));
			XY xy = GZ.U(A, list, D, E);
			if (xy == null)
			{
				return null;
			}
			// Any tag outside the seven listed targets raises an internal error.
			switch (((Jpeg2kFormat.SaveTargetTag)xy.G).Target)
			{
			case Jpeg2kFormat.SaveTarget.Gray1:
			case Jpeg2kFormat.SaveTarget.Gray4:
			case Jpeg2kFormat.SaveTarget.Gray8:
			case Jpeg2kFormat.SaveTarget.Rgb8:
			case Jpeg2kFormat.SaveTarget.Rgb16:
			case Jpeg2kFormat.SaveTarget.Indexed8:
			case Jpeg2kFormat.SaveTarget.Cmyk8:
				break;
			default:
				ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INTERNAL, StringResources.Get(859));
				break;
			}
			return xy;
		}

		public override void EQ(ImGearRasterPage A, YDB B, int C, ImGearCompressions D, ImGearSavingModes E, ImGearSaveOptions F, BY G)
		{
			using (XY xy = base.GQ(A, G, D, F))
			{
				if (xy == null)
				{
					// A null target raises an internal error carrying the format and compression
					// ids.
					ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INTERNAL, StringResources.Get(93), (int)ImGearFormats.JPEG2K, (int)D);
				}
				ImGearJPEG2K.YHC yhc = (ImGearJPEG2K.YHC)G;
				Jpeg2kFormat.PageInfo dic = new Jpeg2kFormat.PageInfo();
				Jpeg2kFormat.MetadataInfo eic = this.ReadMetadataInfo(A);
				dic.IsWriting = true;
				int num = 0;
				// One box index is allocated: LastBoxIndex starts at -1, so the pre-increment
				// stores 0 in BoxIndices[0].
				dic.BoxCount = num + 1;
				dic.BoxIndices = new ushort[dic.BoxCount];
				dic.BoxIndices[num] = (ushort)(++dic.LastBoxIndex);
				// Metadata produced by ImGearJPEG2K.E before the write is passed to ImGearJPEG2K.F
				// after it, and the using block disposes the target at the end.
				ImGearMetadataNode child = ImGearJPEG2K.E(A, xy, 28, 29, 30, ImGearMetadataFormats.JPEG2K, ImGearFormats.JPEG2K, 31);
				dic.Write(A, eic, yhc, B, xy);
				ImGearJPEG2K.F(A, child);
				dic.IsWriting = true;
			}
		}

		/// <summary>
		/// Links source stream A and destination stream B, with C as the destination's metadata.
		/// C.Child is cast to ImGearMetadataTree, so it must be one or null. The destination
		/// context gets a raster page that carries only that metadata.
		/// </summary>
		public override void IP(YDB A, YDB B, ImGearMetadataHead C, int D)
		{
			ZJC.GIC gic = new ZJC.GIC();
			ZJC.GIC gic2 = new ZJC.GIC();
			IntPtr intPtr = IntPtr.Zero;
			IntPtr intPtr3 = IntPtr.Zero;
			try
			{
				gic.B = A;
				gic2.B = B;
				gic2.G = C;
				gic2.D = (ImGearMetadataTree)C.Child;
				gic2.I = new ImGearRasterPage((ImGearDIB)null, (ImGearROI)null, gic2.G, (IImGearOrientation)null, (IImGearDICOMDisplaySettings)null, (ImGearColorProfile)null);
				intPtr = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic));
				intPtr3 = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic2));
				ImGearJPEG2K.ZHC parameters = new ImGearJPEG2K.ZHC((ImGearJPEG2K.YHC)this.PP(), ImGearJPEG2KCompressions.LOSSY, 0)
				{
					C = 0
				};
				ZJC.ZB(intPtr, intPtr3, ref parameters, 0);
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr).Free();
				}
				gic.Dispose();
				if (intPtr3 != IntPtr.Zero)
				{
					System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr3).Free();
				}
				gic2.Dispose();
			}
		}

		/// <summary>
		/// Numbering starts at 1, so the default 0 never matches a valid target.
		/// </summary>
		private enum SaveTarget
		{
			Gray1 = 1,
			Gray4,
			Gray8,
			Rgb8,
			Rgb16,
			Indexed8,
			Cmyk8
		}

		private class SaveTargetTag
		{
			public SaveTargetTag(Jpeg2kFormat.SaveTarget target)
			{
				this.Target = target;
			}

			public Jpeg2kFormat.SaveTarget Target;
		}

		/// <summary>
		/// Carries one page between the read steps (dimensions, channel layout, colour space,
		/// palette, metadata) and the save steps (settings, parameters, box bookkeeping).
		/// </summary>
		private class PageInfo : IY
		{
			public bool Flag
			{
				get
				{
					return this.flag;
				}
				set
				{
					this.flag = value;
				}
			}

			public int LastBoxIndex
			{
				get
				{
					return this.lastBoxIndex;
				}
				set
				{
					this.lastBoxIndex = value;
				}
			}

			public int BitsPerChannel
			{
				get
				{
					return this.bitsPerChannel;
				}
				set
				{
					this.bitsPerChannel = value;
				}
			}

			public int ChannelCount
			{
				get
				{
					return this.channelCount;
				}
				set
				{
					this.channelCount = value;
				}
			}

			public int ResolutionX
			{
				get
				{
					return this.resolutionX;
				}
				set
				{
					this.resolutionX = value;
				}
			}

			public int ResolutionY
			{
				get
				{
					return this.resolutionY;
				}
				set
				{
					this.resolutionY = value;
				}
			}

			public int Width
			{
				get
				{
					return this.width;
				}
				set
				{
					this.width = value;
				}
			}

			public int Height
			{
				get
				{
					return this.height;
				}
				set
				{
					this.height = value;
				}
			}

			public int Reserved
			{
				get
				{
					return this.reserved;
				}
			}

			public bool Option
			{
				get
				{
					return this.option;
				}
				set
				{
					this.option = value;
				}
			}

			public bool IsWriting
			{
				get
				{
					return this.isWriting;
				}
				set
				{
					this.isWriting = value;
				}
			}

			public int BoxCount
			{
				get
				{
					return this.boxCount;
				}
				set
				{
					this.boxCount = value;
				}
			}

			public ushort[] BoxIndices
			{
				get
				{
					return this.boxIndices;
				}
				set
				{
					this.boxIndices = value;
				}
			}

			public ImGearColorSpaceIDs ColorSpace
			{
				get
				{
					return this.colorSpace;
				}
				set
				{
					this.colorSpace = value;
				}
			}

			/// <summary>
			/// Reports RLE for every page.
			/// </summary>
			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.RLE;
				}
			}

			/// <summary>
			/// Depths from 9 to 15 are raised to 16 and all others are kept; for example, {8, 12,
			/// 16} becomes {8, 16, 16}.
			/// </summary>
			private int[] ClampBitDepths(int[] depths)
			{
				int[] array = new int[depths.Length];
				for (int i = 0; i < depths.Length; i++)
				{
					array[i] = ((depths[i] > 8 && depths[i] < 16) ? 16 : depths[i]);
				}
				return array;
			}

			/// <summary>
			/// Passes the page, its metadata and the stream to ZJC.XB in one call, using lossy
			/// parameters built from the settings.
			/// </summary>
			public void Write(ImGearRasterPage page, Jpeg2kFormat.MetadataInfo info, ImGearJPEG2K.YHC settings, YDB stream, XY target)
			{
				ImGearJPEG2K.ZHC parameters = new ImGearJPEG2K.ZHC(settings, ImGearJPEG2KCompressions.LOSSY, 0);
				ZJC.GIC gic = new ZJC.GIC();
				IntPtr intPtr = IntPtr.Zero;
				try
				{
					gic.I = page;
					gic.B = stream;
					gic.G = page.Metadata;
					intPtr = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(gic));
					ZJC.XB(intPtr, ImGearJPEG2KCompressions.LOSSY, ref parameters, settings.RD, 0, 0);
				}
				finally
				{
					gic.Dispose();
					if (intPtr != IntPtr.Zero)
					{
						System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr).Free();
					}
				}
			}

			private int width;

			private int height;

			private int channelCount;

			private int bitsPerChannel;

			private int reserved;

			private int resolutionX;

			private int resolutionY;

			private ImGearColorSpaceIDs colorSpace;

			private bool option;

			private bool isWriting;

			private int boxCount;

			private ushort[] boxIndices;

			public ImGearJPEG2K.ZHC Parameters;

			public ImGearJPEG2K.YHC Settings;

			public byte[] Buffer;

			/// <summary>
			/// Starts at -1 so the first pre-increment in EQ yields 0.
			/// </summary>
			private int lastBoxIndex = -1;

			private bool flag;
		}

		/// <summary>
		/// Holds the last XML and UUID strings found by ReadMetadataInfo, or null.
		/// </summary>
		private class MetadataInfo
		{
			public object Xml;

			public object Uuid;
		}
	}
}
