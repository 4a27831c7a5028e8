/*
 * Reads WPG bitmap images; GQ returns null, so no page is prepared for writing. JP checks fixed
 * signature bytes. RP runs WpgImageInfo.Read, which parses the file header and walks the record
 * list for a bitmap record (size, depth, resolution) and an optional color map for the palette,
 * remembering where the bitmap record's data starts. UP builds a one-channel page from those
 * values. TP then seeks back to that offset, re-reads the bitmap fields and decodes rows with
 * WpgRleDecoder for depths 1, 4 and 8.
 */
using System;
using System.Drawing;
using ImageGear.Formats;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Reads WPG (WordPerfect Graphics) bitmap images.
	/// </summary>
	internal class WpgFormat : LY
	{
		/// <summary>
		/// Record type codes matched during the record walk in Read; type 16 ends the walk.
		/// </summary>
		private const byte BitmapType1Record = 11;
		private const byte ColorMapRecord = 14;
		private const byte StartRecord = 15;
		private const byte EndRecord = 16;
		private const byte BitmapType2Record = 20;
		
		public WpgFormat()
		{
			InitializeFormat();
		}

		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool convert)
		{
			return null;
		} 
		public override ImGearRasterPage UP(IY info)
		{
			WpgImageInfo imageInfo = (WpgImageInfo)info;
			int[] channelDepths = new int[1];
			channelDepths[0] = imageInfo.Depth; 

			ImGearRasterPage page = new ImGearRasterPage( (int)imageInfo.Width, (int)imageInfo.Height,
				new ImGearColorSpace( ImGearColorSpaceIDs.I ), channelDepths, false);

			ImGearResolution   imRes = new ImGearResolution();
            imRes.Units        = ImGearResolutionUnits.INCH;
			// Resolution values come straight from the bitmap record and are taken as per inch.
			imRes.XNumerator       = (int)imageInfo.XResolution;
			imRes.YNumerator       = (int)imageInfo.YResolution;
			imRes.XDenominator     = imRes.YDenominator     = 1;

			((ImGearPage) page).DIB.ImageResolution = imRes;
      
			((ImGearPage) page).Metadata.Child   = imageInfo.AL;

			return page;
		}
		public override bool JP(YDB stream)
		{
			bool isWpg = false;
			byte[] signature = new byte[10];
			if (stream.KB(9))
			{
				signature = stream.LC(signature.Length);
				// Only bytes 0 to 3, 8 and 9 of the first ten are compared; the others may hold
				// any value.
				if (signature[0] == 255 && signature[1] == 87 && signature[2] == 80 && signature[3] == 67 && signature[8] == 1 && signature[9] == 22)
				{
					isWpg = true;
				}
			}
			return isWpg;
		}
		
		public override IY RP(YDB stream, int pageIndex, bool readMetadata, BY options)
		{
			WpgImageInfo imageInfo = new WpgImageInfo();
			imageInfo.Read(stream);
			if (readMetadata)
			{
                imageInfo.AL = new ImGearMetadataTree(ImGearMetadataFormats.WPG, (short) ImGearMetadataFormats.WPG);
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
		
		public override void EQ(ImGearRasterPage page, YDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
		{
			using (XY xy = base.GQ(page, options, compression, saveOptions))
			{
				if (xy == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.COMP_SCHEME_UNSUPPORTED, POB.B(31), (int)ImGearFormats.WPG, (int)compression);
				}
			}
		}
		
		private void InitializeFormat()
		{
			this.A = ImGearFormats.WPG;
			B = POB.B(7914);
			C = POB.B(7921);
			D = POB.B(7980);
		}

		/// <summary>
		/// Pixels per byte is 8 divided by depth, and a partial last byte rounds up. Depth 4 and
		/// width 5 give 5/2 = 2, plus 1 for the leftover pixel, so 3 bytes.
		/// </summary>
		private int GetBytesPerRow(WpgImageInfo info)
		{
			int rowBytes = info.Width / (8 / (int)info.Depth);
			if (info.Width % (8 / (int)info.Depth) > 0)
			{
				rowBytes++;
			}
			return rowBytes;
		}

		/// <summary>
		/// disarr keeps the last decoded row's converted values, so a repeat count stores that same
		/// row again for each repeated line, stopping at the image height. Bytes left in row by a
		/// repeat call are never converted.
		/// </summary>
		private void ReadMonochromeRows(YDB stream, NBB dib, WpgImageInfo info)
		{
			int rowBytes = this.GetBytesPerRow(info);
			WpgRleDecoder decoder = new WpgRleDecoder();
			byte[] row = new byte[rowBytes];
			int repeatCount = 0;
			int[] disarr = JDB.O(dib.Width);
			int y = 0;
			while (y < (int)info.Height)
			{
				decoder.DB(stream, row, 0, rowBytes, ref repeatCount);
				if (repeatCount > 0)
				{
					for (; y < (int)info.Height && repeatCount > 0; repeatCount--, y++)
					{
						dib.D[y] = JDB.P(disarr);
					}
				}
				else
				{
					JDB.R(row, 0, disarr, dib.Width);
					dib.D[y] = JDB.P(disarr);
					y++;
				}
			}
		}

		private void ReadFourBitRows(YDB stream, OBB dib, WpgImageInfo info)
		{
			int rowBytes = this.GetBytesPerRow(info);
			ImGearArrayRef current, previous;
			WpgRleDecoder decoder = new WpgRleDecoder();
			byte[] row = new byte[rowBytes];
			int repeatCount = 0;
			int y = 0;
			while (y < (int)info.Height)
			{
				decoder.DB(stream, row, 0, rowBytes, ref repeatCount);
				if (repeatCount > 0)
				{
					for (; y < (int)info.Height && repeatCount > 0; repeatCount--, y++)
					{
						// A repeat copies the previous raster into the current one within the same
						// Content array, using each raster's offset. dib.Width bytes are copied,
						// one per pixel.
						previous = dib.GetRaster(y - 1);
						current = dib.GetRaster(y);
						Array.Copy((byte[])current.Content, previous.Offset, (byte[])current.Content, current.Offset, dib.Width);
					}
				}
				else
				{
					current = dib.GetRaster(y);
					JDB.EB(row, 0, (byte[])current.Content, current.Offset, dib.Width);
					y++;
				}
			}
		}

		private void ReadEightBitRows(YDB stream, OBB dib, WpgImageInfo info)
		{
			int rowBytes = this.GetBytesPerRow(info);
			ImGearArrayRef current, previous;
			WpgRleDecoder decoder = new WpgRleDecoder();
			int repeatCount = 0;
			// pixels comes from raster 0's Content and is reused for every row, so rows are
			// decoded straight into page storage at each raster's offset. This depends on all
			// rasters sharing that array.
			current = dib.GetRaster(0);
			byte[] pixels = (byte[])current.Content;
			int y = 0;
			while (y < (int)info.Height)
			{
				current = dib.GetRaster(y);
				decoder.DB(stream, pixels, current.Offset, rowBytes, ref repeatCount);
				if (repeatCount > 0)
				{
					for (; y < (int)info.Height && repeatCount > 0; repeatCount--, y++)
					{
						previous = dib.GetRaster(y - 1);
						current = dib.GetRaster(y);
						Array.Copy(pixels, previous.Offset, pixels, current.Offset, rowBytes);
					}
				}
				else
				{
					y++;
				}
			}
		}

		public override void TP(ImGearRasterPage page, YDB stream, IY info)
		{
			WpgImageInfo imageInfo = (WpgImageInfo)info;
			// Seeking back to where the bitmap record's data begins and re-reading its fields
			// leaves the stream at the first packed row.
			stream.OB((long)((ulong)imageInfo.BitmapOffset), UDB.A);
			if (imageInfo.BitmapType == 1)
			{
				imageInfo.ReadBitmapType1(stream);
			}
			else
			{
				imageInfo.ReadBitmapType2(stream);
			}
			switch (page.DIB.ChannelDepths[0])
			{
				case 1:
				{
					this.ReadMonochromeRows(stream, (NBB)page.DIB, imageInfo);
					break;
				}
				case 4:
				{
					this.ReadFourBitRows(stream, (OBB)page.DIB, imageInfo);
					break;
				}
				case 8:
				{
					this.ReadEightBitRows(stream, (OBB)page.DIB, imageInfo);
					break;
				}
				// Depths other than 1, 4 and 8, such as 24, leave the page's pixels untouched.
				default:
					break;
			}
		}
		private class WpgImageInfo : IY
		{
			public WpgFormat.WpgImageInfo.FileHeader Header;
			public WpgFormat.WpgImageInfo.StartData  Start;
			public WpgFormat.WpgImageInfo.BitmapType1Data Bitmap1;
			public WpgFormat.WpgImageInfo.BitmapType2Data Bitmap2;
			public ushort Width;
			public ushort Height;
			public ushort Depth;
			public ushort XResolution;
			public ushort YResolution;
			public uint    BitmapOffset;
			public ushort BitmapType;

			public WpgImageInfo()
			{
				// Magic is allocated here because Read uses its length as the number of signature
				// bytes to take.
				this.Header.Magic = new byte[4];
			}
		
			public void ReadBitmapType1(YDB stream)
			{
				this.Bitmap1.Width = (ushort)stream.DC();
				this.Bitmap1.Height = (ushort)stream.DC();
				this.Bitmap1.Depth = (ushort)stream.DC();
				this.Bitmap1.HorizontalResolution = (ushort)stream.DC();
				this.Bitmap1.VerticalResolution = (ushort)stream.DC();
			}
			public void ReadBitmapType2(YDB stream)
			{
				this.Bitmap2.RotationAngle = (ushort)stream.DC();
				this.Bitmap2.Left = (ushort)stream.DC();
				this.Bitmap2.Bottom = (ushort)stream.DC();
				this.Bitmap2.Right = (ushort)stream.DC();
				this.Bitmap2.Top = (ushort)stream.DC();
				this.Bitmap2.Width = (ushort)stream.DC();
				this.Bitmap2.Height = (ushort)stream.DC();
				this.Bitmap2.Depth = (ushort)stream.DC();
				this.Bitmap2.HorizontalResolution = (ushort)stream.DC();
				this.Bitmap2.VerticalResolution = (ushort)stream.DC();
			}
			public void Read(YDB stream)
			{
				stream.BC                    = DBB.A;
				this.Header.Magic            = stream.LC(this.Header.Magic.Length);
				this.Header.DataOffset       = (uint)stream.FC();
				this.Header.ProductType      = stream.LB();
				this.Header.FileType         = stream.LB();
				this.Header.MajorVersion     = stream.LB();
				this.Header.MinorVersion     = stream.LB();
				this.Header.EncryptionKey    = (ushort)stream.DC();
				this.Header.Reserved         = (ushort)stream.DC();
				// position starts from GB after the header and advances by record-header and body
				// sizes. After each record's six header bytes are read, the stream is moved back
				// to position, so a body is read from where its length fields end.
				uint position                = (uint)stream.GB;
				this.BitmapType              = 0;
				uint recordLength            = 0;
				byte[] colorMap              = new byte[1];
				bool hasColorMap             = false;
				WpgFormat.WpgImageInfo.RecordHeader record = default(WpgFormat.WpgImageInfo.RecordHeader);
				while (stream.GB != stream.JB - 1L)
				{
					int lengthForm    = 0;
					record.Type       = stream.LB();
					if (record.Type == WpgFormat.EndRecord)
					{
						break;
					}
					record.ShortLength = stream.LB();
					record.Word1Low    = stream.LB();
					record.Word1High   = stream.LB();
					record.Word2Low    = stream.LB();
					record.Word2High   = stream.LB();
					// Six header bytes are always read, but a record header spans only two, type
					// and short length, plus any length words; position therefore counts these
					// separately.
					position          += 2u;
					// A short length of 255 means a two-byte length follows. If that word's top
					// bit is set, a second word follows too, giving a 31-bit length.
					if (record.ShortLength == 255)
					{
						lengthForm    = 1;
						position     += 2u;
						if (record.Word1High > 127)
						{
							lengthForm = 2;
							position  += 2u;
						}
					}
					switch (lengthForm)
					{
						case 0:
						{
							recordLength = (uint)record.ShortLength;
							break;
						}
						case 1:
						{
							// Example: low 0x10 and high 0x02 give 0x0210, so 528 bytes.
							recordLength = ((uint)record.Word1High << 8) + (uint)record.Word1Low;
							break;
						}
						case 2:
						{
							// The first word, with its top bit masked off, forms the high 16 bits.
							// For example, words 0x8001 and 0x0000 give 0x00010000, which is
							// 65536.
							recordLength = ((record.Word1High & 127u) << 24) + ((uint)record.Word1Low << 16) + ((uint)record.Word2High << 8) + (uint)record.Word2Low;
							break;
						}
						default:
							break;
					}
					stream.OB((long)((ulong)position), UDB.A);
				    switch (record.Type)
					{
						case WpgFormat.StartRecord:
						{
							this.Start.Value0 = (ushort)stream.DC();
							this.Start.Value1 = (ushort)stream.DC();
							this.Start.Value2 = (ushort)stream.DC();
							this.Start.Value3 = (ushort)stream.DC();
							break;
						}
						case WpgFormat.BitmapType1Record:
						{
							// BitmapOffset marks the start of this record's data and is used by TP
							// to find the rows.
							this.BitmapOffset = position;
							this.BitmapType   = 1;
							this.ReadBitmapType1(stream);
							this.Width        = this.Bitmap1.Width;
							this.Height       = this.Bitmap1.Height;
							this.Depth        = this.Bitmap1.Depth;
							this.XResolution  = this.Bitmap1.HorizontalResolution;
							this.YResolution  = this.Bitmap1.VerticalResolution;
							break;
						}
						case WpgFormat.BitmapType2Record:
						{
							this.BitmapOffset = position;
							this.BitmapType   = 2;
							this.ReadBitmapType2(stream);
							this.Width        = this.Bitmap2.Width;
							this.Height       = this.Bitmap2.Height;
							this.Depth        = this.Bitmap2.Depth;
							this.XResolution  = this.Bitmap2.HorizontalResolution;
							this.YResolution  = this.Bitmap2.VerticalResolution;
							break;
						}
						case WpgFormat.ColorMapRecord:
						{
							// Color maps of 780 bytes or more are skipped and leave no palette.
							if (recordLength < 780u)
							{
								colorMap = stream.LC((int)recordLength);
								hasColorMap = true;
							}
							break;
						}
						default:
							break;
					}
					// The walk stops at the end record, or once a bitmap is known and either has
					// depth 24 or a color map has been seen. A lower-depth bitmap met before its
					// color map keeps the walk going, and a later bitmap record overwrites the
					// earlier values.
					if (record.Type == WpgFormat.EndRecord || this.BitmapType > 0 && (((int)this.Depth < 24 && hasColorMap) || (int)this.Depth == 24))
					{
						break;
					}
					// Moves past the body so the next pass starts at the following record's type
					// byte.
					position += recordLength;
					stream.OB((long)((ulong)position), UDB.A);
				}
				// A missing bitmap record, or a zero depth, width or height, is reported as a
				// corrupt file.
				if (this.BitmapType == 0 || this.Depth == 0 || this.Width == 0 || this.Height == 0)
				{
					ImGearException.ThrowError(ImGearErrorCodes.FILE_CORRUPT, POB.B(12908));
					return;
				}
				switch (this.Depth)
				{
					case 1:
					{
						base.CL = new ImGearRGBQuad[2];
						base.CL[0].Red = (byte)0;
						base.CL[0].Green = (byte)0;
						base.CL[0].Blue = (byte)0;
						base.CL[1].Red = (byte)255;
						base.CL[1].Green = (byte)255;
						base.CL[1].Blue = (byte)255;
						break;
					}
					case 4:
					// Without a color map, depths 4 and 8 get no palette here.
					case 8:
					{
						if (hasColorMap)
						{
							base.CL = new ImGearRGBQuad[GDB.C((int)this.Depth)];
							// The first four bytes of the color map data are skipped, then each
							// entry takes three bytes as red, green and blue. Filling stops when
							// the palette is full or fewer than three bytes remain, so a 52-byte
							// map fills at most 16 entries.
							for (int i = 0, j = 4; i < base.CL.Length && colorMap.Length > j + 2; i++)
							{
								base.CL[i].Red   = colorMap[j++];
								base.CL[i].Green = colorMap[j++];
								base.CL[i].Blue  = colorMap[j++];
							}
						}
						break;
					}
					default:
						break;
				}
			}
			
			public struct FileHeader
			{
				public byte[] Magic;
				public uint DataOffset;
				public byte ProductType;
				public byte FileType;
				public byte MajorVersion;
				public byte MinorVersion;
				public ushort EncryptionKey;
				public ushort Reserved;
			}
			
			public struct StartData
			{
				public ushort Value0;
				public ushort Value1;
				public ushort Value2;
				public ushort Value3;
			}
			
			public struct BitmapType1Data
			{
				public ushort Width;
				public ushort Height;
				public ushort Depth;
				public ushort HorizontalResolution;
				public ushort VerticalResolution;
			}
			
			public struct BitmapType2Data
			{
				public ushort RotationAngle;
				public ushort Left;
				public ushort Bottom;
				public ushort Right;
				public ushort Top;
				public ushort Width;
				public ushort Height;
				public ushort Depth;
				public ushort HorizontalResolution;
				public ushort VerticalResolution;
			}
			
			public struct RecordHeader
			{
				public byte Type;
				public byte ShortLength;
				public byte Word1Low;
				public byte Word1High;
				public byte Word2Low;
				public byte Word2High;
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.RLE;
				}
			}
		}
	}
}
