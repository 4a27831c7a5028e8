/*
 * Reads and writes WBMP images as one-channel 1-bit pages. The layout is two single-byte header
 * fields, then width and height as multi-byte integers, then rows packed eight pixels per byte
 * with each row rounded up to a whole byte. JP accepts a stream only when the bytes left after the
 * header exactly match the size implied by width and height. RP parses the header into
 * WbmpImageInfo, UP builds an empty page from it, and TP then fills that page's rows. EQ writes
 * the header first and then each row.
 */
using System;
using System.Collections;
using ImageGear.Formats;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Reads and writes WBMP images.
	/// </summary>
	internal class WbmpFormat : LY
	{
		public WbmpFormat()
		{
			InitializeFormat();
		}

		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool convert)
		{
			ArrayList supportedSpaces = new ArrayList();
			supportedSpaces.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));
			return GZ.U(page, supportedSpaces, saveOptions, convert);
		}
		
		public override ImGearRasterPage UP(IY info)
		{
			WbmpImageInfo imageInfo = (WbmpImageInfo)info;
			int[] channelDepths = new int[1];
			channelDepths[0] = 1; 

			ImGearRasterPage page = new ImGearRasterPage( (int)imageInfo.Width, (int)imageInfo.Height,
				new ImGearColorSpace( ImGearColorSpaceIDs.I ), channelDepths, false);

			ImGearResolution   imRes = new ImGearResolution();
            imRes.Units = ImGearResolutionUnits.INCH;
            // Resolution is fixed at 3780 per inch for every decoded page, since the header fields
            // read here carry none.
            imRes.XNumerator       = imRes.YNumerator       = 3780;
			imRes.XDenominator     = imRes.YDenominator     = 1;

			((ImGearPage) page).DIB.ImageResolution = imRes;
      
			((ImGearPage) page).Metadata.Child   = imageInfo.AL;
		
			return page;
		}

		/// <summary>
		/// Each octet adds its low seven bits, and a set high bit means another octet follows, so
		/// the sum so far is shifted left by seven. For 0x81 0x00 this gives 1, shifted to 128,
		/// plus 0, so 128. The loop also ends once GB is no longer below JB, returning the partial
		/// value. Bits shifted past 32 are dropped.
		/// </summary>
		private static UInt32 ReadMultiByteInteger(YDB stream)
		{
			UInt32 value = 0;
			byte octet = 0;
			do
			{
				octet = stream.LB();
				value += octet & 127u;
				if ((octet & 128) != 128)
				{
					break;
				}
				value = value << 7;
			}
			while (stream.GB < stream.JB);
			return value;
		}
		public override bool JP(YDB stream)
		{
			bool isWbmp = false;
			if (stream.JB > 2L)
			{
				stream.BC = DBB.B;
                // Skips the two leading header bytes so the next reads start at the width.
                stream.OB(2, UDB.A);
				UInt32 width = WbmpFormat.ReadMultiByteInteger(stream);
				UInt32 height = WbmpFormat.ReadMultiByteInteger(stream);
				long remaining = stream.JB - stream.GB;
				ulong rowBytes = width / 8;
				if ((width % 8) > 0) rowBytes++;
				// Example: width 10 and height 3 give 2 bytes per row, so exactly 6 bytes must
				// remain; extra or missing bytes reject the stream.
				if ((long)(rowBytes * (ulong)height) == remaining)
				{
					isWbmp = true;
				}
			}
			return isWbmp;
		}
		
		public override IY RP(YDB stream, int pageIndex, bool readMetadata, BY options)
		{
			WbmpImageInfo imageInfo = new WbmpImageInfo();
			imageInfo.Read(stream);
			if (readMetadata)
			{
				imageInfo.AL = new ImGearMetadataTree(ImGearMetadataFormats.WBMP, (short) ImGearMetadataFormats.WBMP);
			}
			return imageInfo;
		}

		public override BY PP()
		{
			return null;
		}

		public override int WO(YDB stream, BY options)
		{
			return 1;
		}
		private void WriteHeader(ImGearRasterPage page, YDB stream)
		{
			new WbmpImageInfo
			{
				TypeField = 0,
				FixHeader = 0,
				Width = (uint)((ImGearPage) page).DIB.Width,
				Height = (uint)((ImGearPage) page).DIB.Height
			}.Write(stream);
		}

		private void WriteRows(ImGearRasterPage page, YDB stream, XY converter)
		{
			// paddedBytes rounds the width up to 32 bits (width 10 gives 4), while rowBytes is the
			// byte-rounded size (2). The buffer holds the padded row, but only rowBytes are
			// written, so output rows carry no 32-bit padding.
			int paddedBytes = ((((ImGearPage) page).DIB.Width + 31) & -32) >> 3;
			int wholeBytes = ((ImGearPage) page).DIB.Width / 8;
			int extraByte = ((((ImGearPage) page).DIB.Width % 8) > 0 ? 1 : 0);
			int rowBytes = wholeBytes + extraByte;
			byte[] row = new byte[paddedBytes];
			for (int y = 0; y < ((ImGearPage) page).DIB.Height; y++)
			{
				ImGearArrayRef imageLine = converter.K(((ImGearPage) page).DIB, y, converter);

				JDB.S((int[]) imageLine.Content, row, imageLine.Offset, paddedBytes);
				stream.IB(row, 0, rowBytes);
			}
		}
		
		public override void EQ(ImGearRasterPage page, YDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
		{
			// A null result from base.GQ raises an unsupported-compression error. The finally
			// block disposes a non-null result however the write ends.
			XY xy = base.GQ(page, options, compression, saveOptions);
			try
			{
				if (xy == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.COMP_SCHEME_UNSUPPORTED, POB.B(31), (int)ImGearFormats.WBMP, (int)compression);
				}
				this.WriteHeader(page, stream);
				this.WriteRows(page, stream, xy);
			}
			finally
			{
				if (xy != null)
				{
					((IDisposable)xy).Dispose();
				}
			}
		}
		private void InitializeFormat()
		{
			this.A = ImGearFormats.WBMP;
			B = POB.B(7755);
			C = POB.B(7764);
			D = POB.B(7797);
			F = POB.B(7810);
		}
		
		public override void TP(ImGearRasterPage page, YDB stream, IY info)
		{
			WbmpImageInfo imageInfo = (WbmpImageInfo)info;
			NBB dib = (NBB)((ImGearPage) page).DIB;
			// The row buffer is padded to 32 bits like the writer's, but each line reads only the
			// byte-rounded count from the stream.
			byte[] row = new byte[(imageInfo.Width + 31 & 4294967264u) >> 3];
			uint wholeBytes = imageInfo.Width / 8;
			int extraByte = ((imageInfo.Width % 8) > 0 ? 1 : 0);
			int rowBytes = (int)((ulong)wholeBytes + (ulong)extraByte);
			int[] disarr = JDB.O(dib.Width);
			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					stream.MB(row, 0, rowBytes);
					JDB.R(row, 0, disarr, dib.Width);
					dib.D[y] = JDB.P(disarr);
				}
			}
			catch (System.IO.EndOfStreamException)
			{
				// Running out of data mid-image gives a warning instead of an error, and rows
				// stored before that point stay on the page.
				ImGearWarning.D(ImGearErrorCodes.READ_ERROR, POB.B(7847));
			}
			finally
			{
				stream.OB(0, UDB.A);
			}
		}
		private class WbmpImageInfo : IY
		{
			public byte TypeField;
			public byte FixHeader;
			public UInt32 Width;
			public UInt32 Height;
			public WbmpImageInfo()
			{
			}
			/// <summary>
			/// Writes the fewest seven-bit groups, most significant first, with the high bit set on
			/// all but the last. For 200 (8 bits), ceil(8/7) gives 2 octets: 0x81 then 0x48. A
			/// value of zero writes no octet.
			/// </summary>
			private void WriteMultiByteInteger(YDB stream, UInt32 value)
			{
				if (value != 0)
				{
					int count = (int)System.Math.Ceiling((((int)(Math.Log((double)value) / Math.Log(2)) + 1) / 7d));
					while (--count > -1)
					{
						int part = (int)(value >> 7 * count & 127);
						if (count != 0)
						{
							part |= 128;
						}
						byte b = (byte)part;
						stream.IB(b);
					}
				}
			}
			public void Write(YDB stream)
			{
				stream.IB(this.TypeField);
				stream.IB(this.FixHeader);
				this.WriteMultiByteInteger(stream, this.Width);
				this.WriteMultiByteInteger(stream, this.Height);
			}
			public void Read(YDB stream)
			{
				stream.BC = DBB.B;
				this.TypeField = stream.LB();
				this.FixHeader = stream.LB();
				this.Width = WbmpFormat.ReadMultiByteInteger(stream);
				this.Height = WbmpFormat.ReadMultiByteInteger(stream);
				// The two-entry palette maps index 0 to black and 1 to white.
				base.CL = new ImGearRGBQuad[2];
				base.CL[0].Red = (byte)0;
				base.CL[0].Green = (byte)0;
				base.CL[0].Blue = (byte)0;
				base.CL[1].Red = (byte)255;
				base.CL[1].Green = (byte)255;
				base.CL[1].Blue = (byte)255;
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.UNCOMPRESSED;
				}
			}
		}
	}
}
