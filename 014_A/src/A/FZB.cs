/*
 * Loads headerless raster data whose layout comes entirely from the caller through
 * ImGearRawLoadOptions. JP accepts only such options, and a stream alone is never recognized. RP
 * copies the options into a RawImageInfo, UP builds an empty page from it, and TP checks the
 * combination, seeks to the offset, decodes None, RLW or CCITT data and unpacks it into that page.
 * The bit reader state (bitPosition, lowOrderBitFirst) lives on the instance and only has meaning
 * during one TP call. EQ reports an error for saving, and GQ returns null.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal class FZB : LY
	{
		public FZB()
		{
			this.A = ImGearFormats.RAW;
			this.B = GFC.B(26984);
			this.C = GFC.B(26991);
			this.D = GFC.B(27044);
			this.F = string.Empty;
		}

		/// <summary>
		/// Without load options no layout is known, so this overload reports an error every time.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool flag, BY formatOptions)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(25833));
			return null;
		}

		/// <summary>
		/// Copies every layout field from the options one to one and does not read the stream or
		/// detectInfo. Values are not checked here; ValidateOptions does that in TP.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool flag, BY formatOptions, CY detectInfo, ImGearLoadOptions loadOptions)
		{
			FZB.RawImageInfo info = new FZB.RawImageInfo();
			ImGearRawLoadOptions rawOptions = loadOptions as ImGearRawLoadOptions;
			if (rawOptions == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(25987));
			}
			info.ColorSpace = rawOptions.ColorSpace;
			info.Compression = rawOptions.Compression;
			info.Alignment = rawOptions.Alignment;
			info.BitsPerChannel = rawOptions.BitsPerChannel;
			info.FillOrder = rawOptions.FillOrder;
			info.Height = rawOptions.Height;
			info.Offset = rawOptions.Offset;
			info.Width = rawOptions.Width;
			info.IsRasterPacked = rawOptions.IsRasterPacked;
			return info;
		}

		private void ResetBitPosition()
		{
			this.bitPosition = 0;
		}

		/// <summary>
		/// position counts bits across the whole array: it reads byte position/8 at bit position%8,
		/// counted from the most significant bit. Example: position 10 reads byte 1 with mask 32.
		/// </summary>
		private uint ReadBitHighOrderFirst(byte[] data, int position)
		{
			if ((data[position / 8] & this.highOrderMasks[position % 8]) <= 0)
			{
				return 0U;
			}
			return 1U;
		}

		/// <summary>
		/// Same indexing, counted from the least significant bit: position 10 reads byte 1 with
		/// mask 4.
		/// </summary>
		private uint ReadBitLowOrderFirst(byte[] data, int position)
		{
			if ((data[position / 8] & this.lowOrderMasks[position % 8]) <= 0)
			{
				return 0U;
			}
			return 1U;
		}

		/// <summary>
		/// Reads count bits starting at bitPosition and advances bitPosition by count. With
		/// low-order-first, the first bit read becomes bit 0 of the result. Otherwise the first bit
		/// read becomes the top bit, so bits 1,0,1,1 give 11.
		/// </summary>
		private uint ReadBits(byte[] data, int count)
		{
			uint value = 0U;
			if (this.lowOrderBitFirst)
			{
				for (int i = 0; i < count; i++)
				{
					value += this.ReadBitLowOrderFirst(data, this.bitPosition++) << i;
				}
			}
			else
			{
				for (int j = count - 1; j >= 0; j--)
				{
					value += this.ReadBitHighOrderFirst(data, this.bitPosition++) << j;
				}
			}
			return value;
		}

		/// <summary>
		/// Rounds the row's bit count up to a multiple of 32, 16 or 8 for DoubleWord, Word or Byte,
		/// then divides by 8; any other alignment divides without rounding. Example: 3 samples of
		/// 12 bits = 36 bits give 8, 6 or 5 bytes, or 4 otherwise.
		/// </summary>
		private int GetAlignedRowSize(int samples, int bitsPerSample, ImGearRawAlignment alignment)
		{
			int bits = samples * bitsPerSample;
			if (alignment == ImGearRawAlignment.DoubleWord)
			{
				if (bits % 32 != 0)
				{
					bits += 32 - bits % 32;
				}
			}
			else if (alignment == ImGearRawAlignment.Word)
			{
				if (bits % 16 != 0)
				{
					bits += 16 - bits % 16;
				}
			}
			else if (alignment == ImGearRawAlignment.Byte && bits % 8 != 0)
			{
				bits += 8 - bits % 8;
			}
			return bits / 8;
		}

		private void ThrowBadCompression(FZB.RawImageInfo info)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FORMATS_BAD_COMPRESSION_TAG, GFC.B(26235) + info.Compression.ToString() + GFC.B(26260));
		}

		private void ThrowBadColorSpace(FZB.RawImageInfo info)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FORMATS_BAD_COLOR_MODE, GFC.B(26325) + info.ColorSpace.Value.ToString() + GFC.B(26348) + info.Compression.ToString() + GFC.B(26417));
		}

		private void ThrowBadBitDepth(FZB.RawImageInfo info)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FORMATS_BAD_DATA_BITS, info.BitsPerChannel.ToString() + GFC.B(26448) + info.Compression.ToString() + GFC.B(26580) + info.ColorSpace.Value.ToString() + GFC.B(26609));
		}

		/// <summary>
		/// Accepted combinations: None or RLW with Gray at 1, 4, 8, 12 or 16 bits, or with RGB, XYZ
		/// or RGBAlpha at 8 or 16 bits; CCITT3, CCITT4 and CCITT5 only with 1-bit Gray. Anything
		/// else goes to one of the Throw helpers, whose messages include the values given.
		/// </summary>
		private void ValidateOptions(FZB.RawImageInfo info)
		{
			switch (info.Compression)
			{
			case ImGearCompressions.None:
			case ImGearCompressions.RLW:
				switch (info.ColorSpace.Value)
				{
				case ImGearColorSpaceIDs.Gray:
					switch (info.BitsPerChannel)
					{
					case 1:
					case 4:
					case 8:
					case 12:
					case 16:
						return;
					}
					this.ThrowBadBitDepth(info);
					return;
				case ImGearColorSpaceIDs.RGB:
				case ImGearColorSpaceIDs.XYZ:
				case ImGearColorSpaceIDs.RGBAlpha:
					if (info.BitsPerChannel != 8 && info.BitsPerChannel != 16)
					{
						this.ThrowBadBitDepth(info);
					}
					return;
				default:
					this.ThrowBadColorSpace(info);
					return;
				}
			case ImGearCompressions.CCITT3:
			case ImGearCompressions.CCITT4:
			case ImGearCompressions.CCITT5:
				if (info.ColorSpace.Value != ImGearColorSpaceIDs.Gray)
				{
					this.ThrowBadColorSpace(info);
					return;
				}
				if (info.BitsPerChannel != 1)
				{
					this.ThrowBadBitDepth(info);
				}
				return;
			default:
				this.ThrowBadCompression(info);
				return;
			}
		}

		public override void TP(ImGearRasterPage page, VDB stream, IY loadInfo)
		{
			if (page == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(26642));
			}
			FZB.RawImageInfo info = loadInfo as FZB.RawImageInfo;
			if (info == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(26741));
			}
			this.ValidateOptions(info);
			// Data starts at info.Offset from the start of the stream, whatever the stream's
			// current position.
			stream.OB((long)info.Offset, RDB.BeginningOfStream);
			byte[] data = null;
			ImGearCompressions compression = info.ZK;
			if (compression == ImGearCompressions.None)
			{
				// Uncompressed input takes the bytes from the offset up to JB.
				data = stream.LC((int)(stream.JB - (long)info.Offset));
			}
			else if (compression == ImGearCompressions.RLW)
			{
				LzwDecoder decoder = new LzwDecoder(8, false);
				// The decoder is told the expected output size: width × height × channels, doubled
				// for short rasters and quadrupled for int rasters. Example: 100 × 50 RGB in a
				// short raster gives 15000 × 2 = 30000 bytes.
				int size = info.Width * info.Height * (info.ColorSpace.ColorChannelCount + info.ColorSpace.AlphaChannelCount);
				if (((ImGearPage)page).DIB.GetRaster(0).Content is short[])
				{
					size *= 2;
				}
				if (((ImGearPage)page).DIB.GetRaster(0).Content is int[])
				{
					size *= 4;
				}
				data = decoder.Decode(stream, (uint)size);
			}
			else if (compression == ImGearCompressions.CCITT3 || compression == ImGearCompressions.CCITT4 || compression == ImGearCompressions.CCITT5)
			{
				// CCITT data is decoded straight into the page's DIB using the fill order flag,
				// and each branch returns, so the unpacking below serves only None and RLW.
				GWB ccittDecoder = new GWB(info.FillOrder == ImGearFillOrder.StartFromLowOrderBit, false);
				compression = info.ZK;
				if (compression == ImGearCompressions.CCITT3)
				{
					ccittDecoder.L(stream, 0, ((ImGearPage)page).DIB, info.Height, 0, false, false, false);
					return;
				}
				if (compression == ImGearCompressions.CCITT5)
				{
					ccittDecoder.P(stream, 0, ((ImGearPage)page).DIB, info.Height, 0);
					return;
				}
				if (compression != ImGearCompressions.CCITT4)
				{
					return;
				}
				ccittDecoder.M(stream, 0, ((ImGearPage)page).DIB, info.Height, 0);
				return;
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, GFC.B(26850));
			}
			ImGearArrayRef raster = ((ImGearPage)page).DIB.GetRaster(0);
			Array content = raster.Content;
			// Set before any ReadBits call so the packed path reads bits in the requested order.
			this.lowOrderBitFirst = (info.FillOrder == ImGearFillOrder.StartFromLowOrderBit);
			// 1-bit data takes this path whatever IsRasterPacked says. Every byte is inverted
			// first, so set bits in the input become cleared bits before the rows are expanded.
			if (info.BitsPerChannel == 1)
			{
				KBB bilevelDib = (KBB)((ImGearPage)page).DIB;
				int[] rowBuffer = GDB.O(bilevelDib.Width);
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = (byte)(data[i] ^ byte.MaxValue);
				}
				for (int row = 0; row < info.Height; row++)
				{
					// Row size is worked out in bits from the width, padded to the alignment, then
					// turned into bytes. Example: width 50 gives 8 bytes for DoubleWord or Word
					// and 7 for Byte.
					int rowSize = info.Width;
					if (info.Alignment == ImGearRawAlignment.DoubleWord)
					{
						if (rowSize % 32 != 0)
						{
							rowSize += 32 - rowSize % 32;
						}
					}
					else if (info.Alignment == ImGearRawAlignment.Word)
					{
						if (rowSize % 16 != 0)
						{
							rowSize += 16 - rowSize % 16;
						}
					}
					else if (info.Alignment == ImGearRawAlignment.Byte && rowSize % 8 != 0)
					{
						rowSize += 8 - rowSize % 8;
					}
					rowSize /= 8;
					// GDB.R expands the row's bytes into rowBuffer for bilevelDib.Width pixels,
					// and GDB.P stores the result as that row of D.
					GDB.R(data, row * rowSize, rowBuffer, bilevelDib.Width);
					bilevelDib.D[row] = GDB.P(rowBuffer);
				}
				return;
			}
			if (info.IsRasterPacked)
			{
				this.ResetBitPosition();
				int samplesPerRow = info.Width * (info.ColorSpace.ColorChannelCount + info.ColorSpace.AlphaChannelCount);
				int rowSize = this.GetAlignedRowSize(samplesPerRow, info.BitsPerChannel, info.Alignment);
				for (int row = 0; row < ((ImGearPage)page).DIB.Height; row++)
				{
					// Each row restarts at its aligned byte boundary, so padding bits at the end
					// of a row are skipped rather than read as samples.
					this.bitPosition = row * rowSize * 8;
					int offset = ((ImGearPage)page).DIB.GetRaster(row).Offset;
					// A row whose target raster or source bytes are too short is left untouched,
					// without an error.
					if (offset + samplesPerRow <= content.Length && this.bitPosition / 8 + rowSize <= data.Length)
					{
						if (content is byte[])
						{
							for (int i = 0; i < samplesPerRow; i++)
							{
								((byte[])content)[offset + i] = (byte)this.ReadBits(data, info.BitsPerChannel);
							}
						}
						else if (content is short[])
						{
							for (int i = 0; i < samplesPerRow; i++)
							{
								((short[])content)[offset + i] = (short)this.ReadBits(data, info.BitsPerChannel);
							}
						}
						else if (content is int[])
						{
							for (int i = 0; i < samplesPerRow; i++)
							{
								((int[])content)[offset + i] = (int)this.ReadBits(data, info.BitsPerChannel);
							}
						}
					}
				}
				return;
			}
			if (!(content is byte[]) && !(content is short[]))
			{
				if (content is int[])
				{
					// int rasters take big-endian 4-byte groups, as many as both arrays allow:
					// bytes 0,0,1,2 give 258.
					int count = (data.Length / 4 > content.Length) ? content.Length : (data.Length / 4);
					for (int i = 0; i < count; i++)
					{
						((int[])content)[i] = data[i * 4] * 16777216 + (int)(data[i * 4 + 1] * 65536) + (int)(data[i * 4 + 2] * 256) + (int)data[i * 4 + 3];
					}
				}
				return;
			}
			if (info.BitsPerChannel == 1)
			{
				int count = (data.Length > content.Length) ? content.Length : data.Length;
				for (int i = 0; i < count; i++)
				{
					((byte[])content)[i] = data[i];
				}
				return;
			}
			// Bytes per source row: samples per row, doubled for short rasters, then padded to an
			// even count for Word or to a multiple of 4 for DoubleWord. Example: width 5 RGB at 8
			// bits gives 15, which becomes 16 with either Word or DoubleWord.
			int stride = info.Width * (info.ColorSpace.ColorChannelCount + info.ColorSpace.AlphaChannelCount);
			if (content is short[])
			{
				stride *= 2;
			}
			if (info.Alignment == ImGearRawAlignment.Word && stride % 2 != 0)
			{
				stride++;
			}
			if (info.Alignment == ImGearRawAlignment.DoubleWord && stride % 4 != 0)
			{
				stride += 4 - stride % 4;
			}
			for (int row = 0; row < ((ImGearPage)page).DIB.Height; row++)
			{
				content = ((ImGearPage)page).DIB.GetRaster(row).Content;
				int source = stride * row;
				ImGearArrayRef rowRaster = ((ImGearPage)page).DIB.GetRaster(row);
				int offset = rowRaster.Offset;
				int samples = ((ImGearPage)page).DIB.Width * (info.ColorSpace.ColorChannelCount + info.ColorSpace.AlphaChannelCount);
				// Rows that would run past either array are skipped.
				if (offset + samples <= content.Length && source + samples <= data.Length)
				{
					// 16-bit samples are read big-endian: bytes 1 and 2 give 258.
					if (content is short[])
					{
						for (int i = 0; i < samples; i++)
						{
							((short[])content)[offset++] = (short)((ushort)((int)data[source + i * 2] * 256 + (int)data[source + i * 2 + 1]));
						}
					}
					else
					{
						for (int i = 0; i < samples; i++)
						{
							((byte[])content)[offset++] = data[source++];
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a blank page sized from the info, with one depth entry per color and alpha
		/// channel, each equal to BitsPerChannel. TP later fills its rasters and picks its
		/// unpacking by their element type.
		/// </summary>
		public override ImGearRasterPage UP(IY loadInfo)
		{
			FZB.RawImageInfo info = loadInfo as FZB.RawImageInfo;
			if (info == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(26741));
			}
			int[] bitDepths = new int[info.ColorSpace.ColorChannelCount + info.ColorSpace.AlphaChannelCount];
			for (int i = 0; i < bitDepths.Length; i++)
			{
				bitDepths[i] = info.BitsPerChannel;
			}
			return new ImGearRasterPage(info.Width, info.Height, info.ColorSpace, bitDepths, true);
		}

		/// <summary>
		/// Raw saving is not offered: EQ reports an error on every call and GQ returns null.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY formatOptions)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FORMATS_INCORRECT_LOAD_OPTIONS_OR_SAVE_OPTIONS, GFC.B(26907));
		}

		public override XY GQ(ImGearRasterPage page, BY formatOptions, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool validate)
		{
			return null;
		}

		/// <summary>
		/// Detection here never looks at the stream, so a stream alone is not recognized.
		/// </summary>
		public override bool JP(VDB stream)
		{
			return false;
		}

		/// <summary>
		/// Accepted only when the caller asks for RAW explicitly with an ImGearRawLoadOptions
		/// object.
		/// </summary>
		public override bool JP(VDB stream, ref CY detectInfo, BY formatOptions, ImGearLoadOptions loadOptions)
		{
			return loadOptions != null && loadOptions.Format == ImGearFormats.RAW && loadOptions is ImGearRawLoadOptions;
		}

		public override int WO(VDB stream, BY formatOptions)
		{
			return 1;
		}

		public override BY PP()
		{
			return null;
		}

		/// <summary>
		/// Bit masks indexed by bit number within a byte, counted from the top bit (highOrderMasks)
		/// or from the bottom bit (lowOrderMasks).
		/// </summary>
		private byte[] highOrderMasks = new byte[]
		{
			128,
			64,
			32,
			16,
			8,
			4,
			2,
			1
		};

		private byte[] lowOrderMasks = new byte[]
		{
			1,
			2,
			4,
			8,
			16,
			32,
			64,
			128
		};

		/// <summary>
		/// Bit cursor into the source data for ReadBits; TP resets it per load and sets it again
		/// for each row.
		/// </summary>
		private int bitPosition;

		private bool lowOrderBitFirst;

		/// <summary>
		/// Carries the caller's layout from RP to UP and TP. ZK reports the requested Compression,
		/// which is what TP branches on.
		/// </summary>
		public class RawImageInfo : IY
		{
			public override ImGearCompressions ZK
			{
				get
				{
					return this.Compression;
				}
			}

			public int Offset;

			public int Width;

			public int Height;

			public ImGearColorSpace ColorSpace;

			public int BitsPerChannel;

			public ImGearFillOrder FillOrder;

			public ImGearCompressions Compression;

			public ImGearRawAlignment Alignment;

			public bool IsRasterPacked;
		}
	}
}
