/*
 * Loads raw pixel data whose layout comes entirely from ImGearRawLoadOptions rather than from the
 * stream. ReadHeaderWithState copies the options into a RawLoadState, CreatePage builds a page of
 * that size, color space and depth, and ApplyHeader validates the combination, seeks to Offset,
 * gets the bytes as stored or through LZW, or hands CCITT data to FaxDecoder, then unpacks rows
 * into the page's raster. Content detection never matches and saving is refused; ApplyHeader sets
 * bitPosition and fillOrderMsb before ReadBits uses them.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace PngCodec
{
	internal class RawFormatHandler : ColorTransforms.RasterCodecBase
	{
		public RawFormatHandler()
		{
			this.formatId = ImGearFormats.RAW;
			this.formatName = Resources.ResourceStrings.YE();
			this.fullFormatName = Resources.ResourceStrings.Ye();
			this.defaultExtension = Resources.ResourceStrings.YF();
			this.mimeType = string.Empty;
		}

		/// <summary>
		/// This path has no load options to describe the layout, so it raises INTERNAL_FAILURE; RAW
		/// headers come from ReadHeaderWithState.
		/// </summary>
		public override App.Core.ImageDataBase ReadHeader(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters state)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.Yf());
			return null;
		}

		public override App.Core.ImageDataBase ReadHeaderWithState(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters state, App.Core.MetadataHeadHolder metadataHeads, ImGearLoadOptions loadOptions)
		{
			RawFormatHandler.RawLoadState fileHeader_ = new RawFormatHandler.RawLoadState();
			ImGearRawLoadOptions imGearRawLoadOptions_ = loadOptions as ImGearRawLoadOptions;
			// Options that are null or of another type raise INTERNAL_FAILURE before any field is
			// copied.
			if (imGearRawLoadOptions_ == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.YG());
			}
			// Values are copied unchecked; ValidateHeader, called from ApplyHeader, is where bad
			// combinations are rejected.
			fileHeader_.ColorSpace = imGearRawLoadOptions_.ColorSpace;
			fileHeader_.Compression2 = imGearRawLoadOptions_.Compression;
			fileHeader_.Alignment = imGearRawLoadOptions_.Alignment;
			fileHeader_.BitsPerChannel = imGearRawLoadOptions_.BitsPerChannel;
			fileHeader_.FillOrder = imGearRawLoadOptions_.FillOrder;
			fileHeader_.Height = imGearRawLoadOptions_.Height;
			fileHeader_.Offset = imGearRawLoadOptions_.Offset;
			fileHeader_.Width = imGearRawLoadOptions_.Width;
			fileHeader_.IsRasterPacked = imGearRawLoadOptions_.IsRasterPacked;
			return fileHeader_;
		}

		private void ResetBitPosition()
		{
			this.bitPosition = 0;
		}

		/// <summary>
		/// Bit 0 is the most significant bit of the first byte; bitIndex 10 tests byte 1 with mask
		/// 32.
		/// </summary>
		private uint ReadBitMsbFirst(byte[] data, int bitIndex)
		{
			uint result;
			if ((data[bitIndex / 8] & this.msbMasks[bitIndex % 8]) <= 0)
			{
				result = 0U;
			}
			else
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Bit 0 is the least significant bit of the first byte; bitIndex 10 tests byte 1 with mask
		/// 4.
		/// </summary>
		private uint ReadBitLsbFirst(byte[] data, int bitIndex)
		{
			uint result;
			if ((data[bitIndex / 8] & this.lsbMasks[bitIndex % 8]) <= 0)
			{
				result = 0U;
			}
			else
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Reads bitCount bits from bitPosition and advances it. With fillOrderMsb set, bits are
		/// taken low bit first and the first one read becomes the lowest bit of the result;
		/// otherwise they are taken high bit first and the first becomes the highest. From byte
		/// 0xA5 at position 0, four bits give 5 in the first mode and 10 in the second.
		/// </summary>
		private uint ReadBits(byte[] data, int bitCount)
		{
			uint num = 0U;
			if (this.fillOrderMsb)
			{
				for (int i = 0; i < bitCount; i++)
				{
					num += this.ReadBitLsbFirst(data, this.bitPosition++) << i;
				}
			}
			else
			{
				for (int i = bitCount - 1; i >= 0; i--)
				{
					num += this.ReadBitMsbFirst(data, this.bitPosition++) << i;
				}
			}
			return num;
		}

		/// <summary>
		/// Gives the bytes in a packed row of rw samples at cn bits each, rounded up to a 32, 16 or
		/// 8 bit boundary: 10 samples at 4 bits are 40 bits, giving 8 bytes for DoubleWord, 6 for
		/// Word and 5 for Byte; any other alignment drops leftover bits.
		/// </summary>
		private int GetPackedRowBytes(int rw, int cn, ImGearRawAlignment alignment)
		{
			int num = rw * cn;
			if (alignment == ImGearRawAlignment.DoubleWord)
			{
				if (num % 32 != 0)
				{
					num += 32 - num % 32;
				}
			}
			else if (alignment == ImGearRawAlignment.Word)
			{
				if (num % 16 != 0)
				{
					num += 16 - num % 16;
				}
			}
			else if (alignment == ImGearRawAlignment.Byte && num % 8 != 0)
			{
				num += 8 - num % 8;
			}
			return num / 8;
		}

		private void ThrowInvalidCompression(RawFormatHandler.RawLoadState header)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.Yg() + header.Compression2.ToString() + Resources.ResourceStrings.YH());
		}

		private void ThrowInvalidColorSpace(RawFormatHandler.RawLoadState header)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Yh() + header.ColorSpace.Value.ToString() + Resources.ResourceStrings.YI() + header.Compression2.ToString() + Resources.ResourceStrings.Yi());
		}

		private void ThrowInvalidBitDepth(RawFormatHandler.RawLoadState header)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, header.BitsPerChannel.ToString() + Resources.ResourceStrings.YJ() + header.Compression2.ToString() + Resources.ResourceStrings.Yj() + header.ColorSpace.Value.ToString() + Resources.ResourceStrings.YK());
		}

		/// <summary>
		/// Accepts uncompressed or LZW data as gray at 1, 4, 8, 12 or 16 bits or as RGB, CMYK or
		/// RGBA at 8 or 16 bits, and CCITT data only as 1-bit gray; every other combination raises
		/// an error naming the compression, color space or bit depth.
		/// </summary>
		private void ValidateHeader(RawFormatHandler.RawLoadState header)
		{
			ImGearCompressions imGearCompressions_ = header.Compression2;
			switch (imGearCompressions_)
			{
			case ImGearCompressions.NONE:
			case ImGearCompressions.LZW:
			{
				ImGearColorSpaceIDs imGearColorSpaceIDs_ = header.ColorSpace.Value;
				switch (imGearColorSpaceIDs_)
				{
				case ImGearColorSpaceIDs.Gy:
				{
					int b = header.BitsPerChannel;
					if (b <= 4)
					{
						if (b == 1)
						{
							return;
						}
						if (b == 4)
						{
							return;
						}
					}
					else
					{
						if (b == 8)
						{
							return;
						}
						if (b == 12)
						{
							return;
						}
						if (b == 16)
						{
							return;
						}
					}
					this.ThrowInvalidBitDepth(header);
					return;
				}
				case ImGearColorSpaceIDs.RGB:
				case ImGearColorSpaceIDs.CMYK:
				case ImGearColorSpaceIDs.RGBA:
				{
					int b = header.BitsPerChannel;
					if (b == 8)
					{
						return;
					}
					if (b == 16)
					{
						return;
					}
					this.ThrowInvalidBitDepth(header);
					return;
				}
				}
				this.ThrowInvalidColorSpace(header);
				return;
			}
			case ImGearCompressions.CCITT_G3:
			case ImGearCompressions.CCITT_G4:
			case ImGearCompressions.CCITT_G32D:
				if (header.ColorSpace.Value != ImGearColorSpaceIDs.Gy)
				{
					this.ThrowInvalidColorSpace(header);
					return;
				}
				if (header.BitsPerChannel != 1)
				{
					this.ThrowInvalidBitDepth(header);
					return;
				}
				break;
			default:
				this.ThrowInvalidCompression(header);
				break;
			}
		}

		public override void ApplyHeader(ImGearRasterPage page, Palettes.BinaryStream stream, App.Core.ImageDataBase header)
		{
			if (page == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.Yk());
			}
			RawFormatHandler.RawLoadState fileHeader_ = header as RawFormatHandler.RawLoadState;
			if (fileHeader_ == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.YL());
			}
			// Validation runs before the stream moves, so a rejected layout reads nothing.
			this.ValidateHeader(fileHeader_);
			stream.Seek((long)fileHeader_.Offset, Palettes.Compression.A);
			byte[] array = null;
			ImGearCompressions imGearCompressions_ = fileHeader_.Compression;
			switch (imGearCompressions_)
			{
			case ImGearCompressions.NONE:
				// Uncompressed data is everything from Offset to the end of the stream, not only
				// the expected image size.
				array = stream.ReadBytes((int)(stream.Length() - (long)fileHeader_.Offset));
				break;
			case ImGearCompressions.LZW:
			{
				App.Core.LzwDecoder s = new App.Core.LzwDecoder(8, false);
				// The LZW output length is one byte per sample, doubled for a short raster and
				// quadrupled for an int raster; 100 by 50 RGB into short[] asks for 30000 bytes.
				uint c = (uint)(fileHeader_.Width * fileHeader_.Height * (fileHeader_.ColorSpace.ColorChannelCount + fileHeader_.ColorSpace.AlphaChannelCount));
				if (page.DIB.GetRaster(0).Content is short[])
				{
					c *= 2U;
				}
				if (page.DIB.GetRaster(0).Content is int[])
				{
					c *= 4U;
				}
				array = s.Decode(stream, c);
				break;
			}
			case ImGearCompressions.CCITT_G3:
			case ImGearCompressions.CCITT_G4:
			case ImGearCompressions.CCITT_G32D:
			{
				// CCITT data is decoded by FaxDecoder straight into page.DIB, given the fill order
				// flag, and the method returns without the unpacking below.
				Accessors.FaxDecoder t = new Accessors.FaxDecoder(fileHeader_.FillOrder == ImGearFillOrder.MSB, false);
				switch (fileHeader_.Compression)
				{
				case ImGearCompressions.CCITT_G3:
					t.Render(stream, 0, page.DIB, fileHeader_.Height, 0, false, false, false);
					return;
				case ImGearCompressions.CCITT_G32D:
					t.Redraw(stream, 0, page.DIB, fileHeader_.Height, 0);
					return;
				case ImGearCompressions.CCITT_G4:
					t.RenderRegion(stream, 0, page.DIB, fileHeader_.Height, 0);
					return;
				default:
					return;
				}
			}
			default:
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.Yl());
				break;
			}
			Array content = page.DIB.GetRaster(0).Content;
			// Set here, before the packed branch calls ReadBits; 1-bit rows take the next branch
			// whatever IsRasterPacked says.
			this.fillOrderMsb = (fileHeader_.FillOrder == ImGearFillOrder.MSB);
			if (fileHeader_.BitsPerChannel == 1)
			{
				Annotations.Model.DibBitmap w = (Annotations.Model.DibBitmap)page.DIB;
				int[] buffer = Palettes.BitRowHelper.b(w.Width);
				// XOR with 255 flips every bit of the source, swapping 0s and 1s before the rows
				// are handed on.
				for (int i = 0; i < array.Length; i++)
				{
					array[i] ^= byte.MaxValue;
				}
				for (int j = 0; j < fileHeader_.Height; j++)
				{
					// The row stride in bytes is the width rounded up to the alignment in bits:
					// width 100 gives 16 bytes for DoubleWord, 14 for Word and 13 for Byte.
					int num2 = fileHeader_.Width;
					if (fileHeader_.Alignment == ImGearRawAlignment.DoubleWord)
					{
						if (num2 % 32 != 0)
						{
							num2 += 32 - num2 % 32;
						}
					}
					else if (fileHeader_.Alignment == ImGearRawAlignment.Word)
					{
						if (num2 % 16 != 0)
						{
							num2 += 16 - num2 % 16;
						}
					}
					else if (fileHeader_.Alignment == ImGearRawAlignment.Byte && num2 % 8 != 0)
					{
						num2 += 8 - num2 % 8;
					}
					num2 /= 8;
					Palettes.BitRowHelper.A(array, j * num2, buffer, w.Width);
					w.cuv[j] = Palettes.BitRowHelper.b(buffer);
				}
				return;
			}
			// Packed samples are read BitsPerChannel bits at a time and stored one per element,
			// whatever the element type.
			if (fileHeader_.IsRasterPacked)
			{
				this.ResetBitPosition();
				int num3 = fileHeader_.Width * (fileHeader_.ColorSpace.ColorChannelCount + fileHeader_.ColorSpace.AlphaChannelCount);
				int num4 = this.GetPackedRowBytes(num3, fileHeader_.BitsPerChannel, fileHeader_.Alignment);
				for (int k = 0; k < page.DIB.Height; k++)
				{
					// bitPosition restarts at each row's first byte, so padding at a row's end is
					// skipped; with 10 RGB pixels at 4 bits and DoubleWord alignment a row is 16
					// bytes and row 2 starts at bit 256.
					this.bitPosition = k * num4 * 8;
					int offset = page.DIB.GetRaster(k).Offset;
					// Rows that would run past the raster or the source bytes are left unwritten.
					if (offset + num3 <= content.Length && this.bitPosition / 8 + num4 <= array.Length)
					{
						if (content is byte[])
						{
							for (int l = 0; l < num3; l++)
							{
								((byte[])content)[offset + l] = (byte)this.ReadBits(array, fileHeader_.BitsPerChannel);
							}
						}
						else if (content is short[])
						{
							for (int m = 0; m < num3; m++)
							{
								((short[])content)[offset + m] = (short)this.ReadBits(array, fileHeader_.BitsPerChannel);
							}
						}
						else if (content is int[])
						{
							for (int n = 0; n < num3; n++)
							{
								((int[])content)[offset + n] = (int)this.ReadBits(array, fileHeader_.BitsPerChannel);
							}
						}
					}
				}
				return;
			}
			if (content is byte[] || content is short[])
			{
				if (fileHeader_.BitsPerChannel == 1)
				{
					int num5 = (array.Length <= content.Length) ? array.Length : content.Length;
					for (int i = 0; i < num5; i++)
					{
						((byte[])content)[i] = array[i];
					}
					return;
				}
				// Unpacked rows are width times channel count bytes, doubled for 16-bit samples,
				// then padded to an even length for Word or a multiple of 4 for DoubleWord: 7 RGB
				// pixels at 8 bits are 21 bytes, 22 for Word and 24 for DoubleWord.
				int num6 = fileHeader_.Width * (fileHeader_.ColorSpace.ColorChannelCount + fileHeader_.ColorSpace.AlphaChannelCount);
				if (content is short[])
				{
					num6 *= 2;
				}
				if (fileHeader_.Alignment == ImGearRawAlignment.Word && num6 % 2 != 0)
				{
					num6++;
				}
				if (fileHeader_.Alignment == ImGearRawAlignment.DoubleWord && num6 % 4 != 0)
				{
					num6 += 4 - num6 % 4;
				}
				for (int k = 0; k < page.DIB.Height; k++)
				{
					content = page.DIB.GetRaster(k).Content;
					int num7 = num6 * k;
					int offset2 = page.DIB.GetRaster(k).Offset;
					int num8 = (fileHeader_.ColorSpace.ColorChannelCount + fileHeader_.ColorSpace.AlphaChannelCount) * page.DIB.Width;
					if (offset2 + num8 <= content.Length && num7 + num8 <= array.Length)
					{
						// 16-bit samples are stored high byte first, so bytes 0x12, 0x34 become
						// 0x1234.
						if (content is short[])
						{
							for (int o = 0; o < num8; o++)
							{
								((short[])content)[offset2++] = (short)(array[num7 + o * 2] * 256 + array[num7 + o * 2 + 1]);
							}
						}
						else
						{
							for (int p = 0; p < num8; p++)
							{
								((byte[])content)[offset2++] = array[num7++];
							}
						}
					}
				}
				return;
			}
			if (content is int[])
			{
				// Int samples ignore rows and alignment: every four source bytes form one value,
				// high byte first, up to the smaller of the two lengths; bytes 1, 2, 3, 4 become
				// 0x01020304.
				int num9 = (array.Length / 4 <= content.Length) ? (array.Length / 4) : content.Length;
				for (int i = 0; i < num9; i++)
				{
					((int[])content)[i] = (int)array[i * 4] * 256 * 65536 + (int)array[i * 4 + 1] * 65536 + (int)array[i * 4 + 2] * 256 + (int)array[i * 4 + 3];
				}
			}
		}

		public override ImGearRasterPage CreatePage(App.Core.ImageDataBase header)
		{
			RawFormatHandler.RawLoadState fileHeader_ = header as RawFormatHandler.RawLoadState;
			if (fileHeader_ == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.YL());
			}
			// Every channel gets the same depth, so three color channels and one alpha channel at
			// 8 bits give { 8, 8, 8, 8 }.
			int[] array = new int[fileHeader_.ColorSpace.ColorChannelCount + fileHeader_.ColorSpace.AlphaChannelCount];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = fileHeader_.BitsPerChannel;
			}
			return new ImGearRasterPage(fileHeader_.Width, fileHeader_.Height, fileHeader_.ColorSpace, array, true);
		}

		public override void SavePage(ImGearRasterPage page, Palettes.BinaryStream stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, App.Core.LoadParameters state)
		{
			// Saving is refused here: SavePage raises INTERNAL_FAILURE and CreateWriter returns
			// null.
			ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.YM());
		}

		public override App.Core.ConversionContext CreateWriter(ImGearRasterPage page, App.Core.LoadParameters state, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool append)
		{
			return null;
		}

		public override bool IsFormat(Palettes.BinaryStream stream)
		{
			// No stream is recognized as RAW by its content; LoadDetailed accepts a load only when
			// the options name RAW and are ImGearRawLoadOptions.
			return false;
		}

		public override bool LoadDetailed(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder metadataHeads, App.Core.LoadParameters state, ImGearLoadOptions loadOptions)
		{
			return loadOptions != null && loadOptions.Format == ImGearFormats.RAW && loadOptions is ImGearRawLoadOptions;
		}

		public override int GetPageCount(Palettes.BinaryStream stream, App.Core.LoadParameters state)
		{
			return 1;
		}

		public override App.Core.LoadParameters CreateLoadState()
		{
			return null;
		}

		/// <summary>
		/// Bit offset into the source bytes, advanced by ReadBits and reset for each row in
		/// ApplyHeader.
		/// </summary>
		private int bitPosition;

		private bool fillOrderMsb;

		/// <summary>
		/// Index i selects bit i counting from the most significant bit; lsbMasks counts from the
		/// least.
		/// </summary>
		private byte[] msbMasks = new byte[]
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

		private byte[] lsbMasks = new byte[]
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
		/// Carries the layout copied from the load options; Compression reports Compression2.
		/// </summary>
		public class RawLoadState : App.Core.ImageDataBase
		{
			public override ImGearCompressions Compression
			{
				get
				{
					return this.Compression2;
				}
			}

			public RawLoadState()
			{
			}

			public int Offset;

			public int Width;

			public int Height;

			public ImGearColorSpace ColorSpace;

			public int BitsPerChannel;

			public ImGearFillOrder FillOrder;

			public ImGearCompressions Compression2;

			public ImGearRawAlignment Alignment;

			public bool IsRasterPacked;
		}
	}
}
