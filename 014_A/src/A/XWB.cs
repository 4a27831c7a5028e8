/*
 * Reads and writes a multi-image raster format. Its layout is a 6-byte global header (reserved,
 * type, count), then one 16-byte directory entry per image, then, at each entry's offset, an
 * 11-field bitmap info block, an optional palette, bottom-up pixel rows and a 1-bit-per-pixel mask
 * block. Loading runs RP, which parses header, entry, info block and palette into a WBMPHeader; UP
 * then builds an empty page from it, and TP fills that page row by row. Saving runs EQ and QDB,
 * then WriteHeader, then WriteImageData. TDB checks the signature, WO counts pages, CQ lists page
 * offsets, and IP copies a file while patching one page's info block from metadata.
 */
namespace A
{

	using B ;
	internal class XWB : LY
	{
		/// <summary>
		/// Entry width in bytes: four single bytes, two 16-bit values and two 32-bit values. It
		/// also serves as ImageDescriptor.Size and is passed to KB in WO and TDB before any header
		/// is parsed.
		/// </summary>
		private const int EntrySize = 16;

		/// <summary>
		/// Sets the format identity fields, then registers the single control parameter that PP
		/// later reads back under the same name.
		/// </summary>
		public XWB()
		{
			this.InitFormatInfo();
			this.InitControlParameters();
		}

		/// <summary>
		/// Offers four candidate pixel formats to GZ.U: palette at 1, 4 and 8 bits, and RGB at 8
		/// bits per channel.
		/// </summary>
		public override XY GQ(ImageGear.Core.ImGearRasterPage A, BY B, ImageGear.Formats.ImGearCompressions C, ImageGear.Formats.ImGearSaveOptions D, bool E)
		{
			System.Collections.ArrayList pixformats = new System.Collections.ArrayList();
			pixformats.Add(new EZ(ImageGear.Core.ImGearColorSpaceIDs.ImPalette, 1, 0, null));
			pixformats.Add(new EZ(ImageGear.Core.ImGearColorSpaceIDs.ImPalette, 4, 0, null));
			pixformats.Add(new EZ(ImageGear.Core.ImGearColorSpaceIDs.ImPalette, 8, 0, null));
			pixformats.Add(new EZ(ImageGear.Core.ImGearColorSpaceIDs.ImRGB, 8, 0, null));
			return GZ.U(A, pixformats, D, E);
		}

		private void InitControlParameters()
		{
			// The parameter starts false. PP casts its Value straight to bool, so it must keep
			// holding a bool.
			this.G.B(new ImageGear.Formats.ImGearControlParameter(JFC.B(3469), false));
		}

		private void InitFormatInfo()
		{
			base.A         = ImageGear.Formats.ImGearFormats.WBMP;
			base.B            = JFC.B(3490);
			base.C               = JFC.B(3497);
			base.D               = JFC.B(3524);
			this.F      = JFC.B(3535);
		}

		/// <summary>
		/// Builds new load options on every call, copying the named control parameter into T. UP
		/// and TP each call this, and both use T to choose between palette output and expanded RGB
		/// output. They therefore agree only if the parameter does not change between the two
		/// calls.
		/// </summary>
		public override BY PP()
		{
			BY OP = new TWB();
			((TWB) OP).T = (bool) this.G.GetByName(JFC.B(3469)).Value;
			return OP;
		}//CreateLoadOptions()

		/// <summary>
		/// Returns the image count from the 6-byte global header. When the KB check on EntrySize
		/// fails, the header is never read and the constructor's count of 0 is returned.
		/// </summary>
		public override int WO(YDB A, BY B)
		{
			A.BC         = DBB.BigEndian;
			A.OB(0, UDB.Begin);
			WBMPHeader header = new WBMPHeader();
			if (A.KB(EntrySize))
				header.ReadFileHeader(A);
			return header.ImageCount;
		}//GetPageCount()

		/// <summary>
		/// A null pixel format from base.GQ means the page cannot be written with the requested
		/// compression, and an error is raised. The header is written before the data because
		/// WriteImageData takes stream.GB, right after the palette, as the start of its pixel
		/// block.
		/// </summary>
		public void QDB(ImageGear.Core.ImGearRasterPage A, YDB B, ImageGear.Formats.ImGearCompressions C, BY D, QWB E, ImageGear.Formats.ImGearSaveOptions F)
		{
			B.BC = DBB.BigEndian;
			using (XY pixelFormat = base.GQ(A, D, C, F))
			{
				// The cast to object makes this a reference comparison, so any overloaded equality
				// operator on XY is bypassed.
				if (null == (object) pixelFormat)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.InvalidCompressionTypeForGivenFormat, JFC.B(1434), 19, (int) C);
				}

				WBMPHeader header = new WBMPHeader();

				this.WriteHeader(A, B, pixelFormat, header, E);
				this.WriteImageData(A, B, pixelFormat, header);
			}
		}//DoSaveImage()

		/// <summary>
		/// Every save through this entry point uses QWB.A, so the header's type field is written as
		/// 1.
		/// </summary>
		public override void EQ(ImageGear.Core.ImGearRasterPage A, YDB B, int C, ImageGear.Formats.ImGearCompressions D, ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G)
		{
			this.QDB(A, B, D, G, QWB.A, F);
		}//InternalSaveImage()

		/// <summary>
		/// Copies values from page metadata into the header, which is the reverse of
		/// CreateMetadata. Only child trees tagged 1 are searched. Inside them, only ICO-format
		/// leaves holding an int with tags 106 to 109 override BitmapInfo.H, I, J and K, so a page
		/// loaded with metadata keeps those fields on save. Leaves with any other tag, format or
		/// data type are ignored, and a null tree leaves the header untouched.
		/// </summary>
		private void ReadHeaderMetadata(WBMPHeader header, ImageGear.Core.ImGearMetadataTree metadata)
		{
			if ((object) metadata != null)
			{
				for (int i = 0; i < metadata.Children.Count; i++)
				{
					ImageGear.Core.ImGearMetadataNode node = metadata.Children[i];

					if (node.Tag == 1 && (object) node is ImageGear.Core.ImGearMetadataTree)
					{
						foreach (ImageGear.Core.ImGearMetadataNode child in ((ImageGear.Core.ImGearMetadataTree) node).Children)
						{
							ImageGear.Core.ImGearMetadataLeaf leaf = child as ImageGear.Core.ImGearMetadataLeaf;
							if ((object) leaf != null && leaf.Format == ImageGear.Formats.ImGearMetadataFormats.ICO && leaf.Data is int)
							{
								switch (leaf.Tag)
								{
									case 106:
										header.BitmapInfo.H = (int)leaf.Data;
										break;
									case 107:
										header.BitmapInfo.I = (int)leaf.Data;
										break;
									case 108:
										header.BitmapInfo.J = (int)leaf.Data;
										break;
									case 109:
										header.BitmapInfo.K = (int)leaf.Data;
										break;
								}
							}
						}
					}
				}
			}
		}//void ReadHeaderMetadata()

		/// <summary>
		/// Writes all pixel rows as one block and all mask rows as a second block after it. Rows go
		/// bottom-up and are padded to 4 bytes. A four-channel source is copied at 32 bits per
		/// pixel. Any other source is read as two bytes per pixel, the first an index and the
		/// second a mask flag, and packed at the first channel's bit depth.
		/// </summary>
		private void WriteImageData(ImageGear.Core.ImGearRasterPage page, YDB stream, XY pixelFormat, WBMPHeader header)
		{
			int height = page.DIB.Height;
			int width = page.DIB.Width;
			int x, y;

			// bitsPerPixel is 8 times the channel count, so the 32-bit path is taken only for
			// four-channel formats. All other formats pack at channelBits.
			int channelCount = (int)pixelFormat.C.Length;
			int bitsPerPixel = 8 * channelCount;
			int channelBits = pixelFormat.C[0];
			int sourceRowBytes = RowBytes(width, bitsPerPixel);
			int maskRowBytes = RowBytes(width, 1);

			int targetBits;
			if (bitsPerPixel == 32)
				targetBits = bitsPerPixel;
			else
				targetBits = channelBits;

			int targetRowBytes = RowBytes(width, targetBits);

			byte[] SourceBuffer  = new byte[sourceRowBytes];
			byte[] MaskBuffer    = new byte[maskRowBytes];
			byte[] TargetBuffer  = new byte[targetRowBytes];

			UAB.O(MaskBuffer, (byte)0);

			int targetIndex, maskIndex;
			byte targetMask, maskBit;
			int maskShift, targetShift;
			int dataPosition = (int)stream.GB;
			// The mask block starts right after height rows of data. For example, width 10 at 4
			// bits gives targetRowBytes = RowBytes(10,4) = 8, so with height 10 the mask starts 80
			// bytes after dataPosition, and each mask row takes RowBytes(10,1) = 4 bytes.
			int maskPosition = dataPosition + targetRowBytes * height;

			for (y=0; y<height; y++)
			{
				// Passing row height - 1 - y makes the first row written the page's last row,
				// which gives the bottom-up order TP reads back.
				ImageGear.Core.ImGearArrayRef ArrayRef = pixelFormat.K(page.DIB, height - 1 - y, pixelFormat);
				// Takes exactly sourceRowBytes bytes, starting at the row's Offset within its
				// content array.
				for (int i=0; i<SourceBuffer.Length; i++)
				{
					SourceBuffer[i] = ((byte[])ArrayRef.Content)[ArrayRef.Offset+i];
				}

				if (bitsPerPixel == 32)
				{
					for (x=0; x<width; x++)
					{
						// Swaps bytes 0 and 2 of each four-byte pixel and keeps bytes 1 and 3. The
						// mask buffer is left all zero at this depth.
						TargetBuffer[x * 4 + 0] = SourceBuffer[x * 4 + 2];
						TargetBuffer[x * 4 + 1] = SourceBuffer[x * 4 + 1];
						TargetBuffer[x * 4 + 2] = SourceBuffer[x * 4 + 0];
						TargetBuffer[x * 4 + 3] = SourceBuffer[x * 4 + 3];
					}
				}
				else
				{
					// Both bit packers restart at the top bit of byte 0 on each row. The first
					// byte is cleared here and every later byte is cleared as the packer reaches
					// it, so bits from the previous row cannot leak in.
					maskIndex = 0;
					targetIndex = 0;
					TargetBuffer[targetIndex] = 0;
					MaskBuffer[maskIndex] = 0;
					maskShift = 7;
					targetShift = 8 - channelBits;
					maskBit  = (byte)(0xFF << maskShift);
					targetMask   = (byte)(0xFF << targetShift);

					for (x=0; x<width; x++)
					{
						// The shift and mask keep only the low channelBits bits of the index. The
						// mask takes only the lowest bit of the second source byte.
						TargetBuffer[targetIndex] = (byte)((TargetBuffer[targetIndex]) | ((SourceBuffer[x * 2 + 0] << targetShift)&(targetMask)));
						MaskBuffer[maskIndex] = (byte)((MaskBuffer[maskIndex]) | ((SourceBuffer[x * 2 + 1] << maskShift)&(maskBit)));

						maskBit >>= 1;
						maskShift--;

						if (maskBit == 0)
						{
							maskShift = 7;
							maskIndex++;
							maskBit  = (byte)(0xFF << maskShift);
							// On a row that ends exactly on a byte boundary, maskIndex reaches
							// maskRowBytes, and this check stops the clear from writing past the
							// buffer.
							if (maskIndex < maskRowBytes)
								MaskBuffer[maskIndex] = (byte)(0);
						}
						targetMask >>= channelBits;
						targetShift -= channelBits;

						// At 4 bits, targetMask goes 0xF0, then 0x0F, then 0, so every second
						// pixel moves on to the next byte. At 8 bits every pixel moves on, and at
						// 1 bit every eighth does.
						if (targetMask == 0)
						{
							targetShift = 8 - channelBits;
							targetMask   = (byte)(0xFF << targetShift);
							targetIndex++;
							if (targetIndex < targetRowBytes)
								TargetBuffer[targetIndex] = (byte)(0);
						}
					}
				}

				// Both positions are read back from GB after each write, so the next row of each
				// block follows directly on.
				stream.OB((long)(dataPosition), UDB.Begin);
				stream.IB(TargetBuffer);
				dataPosition = (int)stream.GB;

				stream.OB((long)(maskPosition), UDB.Begin);
				stream.IB(MaskBuffer);
				maskPosition = (int)stream.GB;
			}
		}//WriteImageData()

		/// <summary>
		/// Only first-channel depths of 1, 4 and 8 pass the switch; anything else raises
		/// CannotSaveImage. It then writes a global header with a count of one and a single entry
		/// whose data starts at offset 22, which is 6 header bytes plus one 16-byte entry. Next
		/// comes the info block, whose height is doubled to cover data rows plus mask rows, and
		/// finally the palette in blue, green, red, reserved order.
		/// </summary>
		private void WriteHeader(ImageGear.Core.ImGearRasterPage page, YDB stream, XY pixelFormat, WBMPHeader header, QWB subFormat)
		{
			stream.BC = DBB.BigEndian;
			int bitsPerPixel = pixelFormat.C[0];
			int width = page.DIB.Width;
			int height = page.DIB.Height;
			ImageGear.Core.ImGearRGBQuad[]
			palette = pixelFormat.B.B;

			switch  (bitsPerPixel)
			{
				case 1:
				{
					#region Case#1

					break;

					#endregion
				}
				case 4:
				{
					#region Case#4

					break;

					#endregion
				}
				case 8:
				{
					#region Case#8

					break;

					#endregion
				}
				default:
				{
					#region Default

					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.CannotSaveImage, JFC.B(3584));
					break;

					#endregion
				}
			}//switch(BitsPerPixel)

			header.Reserved = 0x0;
			header.Type = (short)subFormat;
			header.ImageCount = 0x1;
			header.WriteFileHeader(stream);

			// These char values are narrowed to single bytes by WriteEntry, so sizes above 255
			// keep only their low byte. UP reads larger sizes from the info block instead.
			header.Entry.Width = (char)(width);
			header.Entry.Height = (char)(height);
			header.Entry.ColorCount = (palette == null ? (char)(0x0) : (char)(palette.Length));
			header.Entry.Reserved = (char)(0x0);
			header.Entry.Planes  = 0;
			header.Entry.BitCount  = 0;
			// Resource size is the 40-byte info block, plus 4 bytes per colour, plus the mask
			// rows, plus the data rows. For a 16x16 image at 4 bits with 16 colours: 40 + 64 +
			// 4*16 + 8*16 = 296.
			header.Entry.BytesInRes = (uint)(40 + 4 * header.Entry.ColorCount + RowBytes(width, 1) * height + RowBytes(width, (pixelFormat.C.Length == 4) ? (8 * pixelFormat.C.Length) : bitsPerPixel ) * height);
			header.Entry.ImageOffset = 22;
			header.WriteEntry(stream);

			// WriteEntry stops after BitCount, so the last two entry fields are passed to IB here,
			// in the order RP reads them back.
			stream.IB(header.Entry.BytesInRes);
			stream.IB(header.Entry.ImageOffset);
			header.BitmapInfo.A   = 40;
			header.BitmapInfo.B = width;
			header.BitmapInfo.C = height * 2;
			header.BitmapInfo.D    = 1;
			header.BitmapInfo.E = (short) ((pixelFormat.C.Length == 4) ? (8 * pixelFormat.C.Length) : bitsPerPixel);
			header.BitmapInfo.F    = 0;
			header.BitmapInfo.G    = 0;
			header.BitmapInfo.H   = 0;
			header.BitmapInfo.I   = 0;
			header.BitmapInfo.J  = 0;
			header.BitmapInfo.K  = 0;

			// This runs after the zero defaults so that metadata values for H, I, J and K can
			// replace them. The direct cast throws if Child is some other node type; a null passes
			// through and is ignored.
			this.ReadHeaderMetadata(header, (ImageGear.Core.ImGearMetadataTree) page.Metadata.Child);

			header.WriteBitmapInfo(stream);

			// Colours are written only when the entry count, taken from the palette length, is
			// nonzero.
			if (header.Entry.ColorCount > 0)
			{
				for (int i=0; i<(palette.Length); i++)
				{
					stream.IB(palette[i].Blue);
					stream.IB(palette[i].Green);
					stream.IB(palette[i].Red);
					stream.IB(palette[i].Reserved);
				}
			}

		}//WriteHeader()

		/// <summary>
		/// Copies images from A to B one at a time, rewriting the info block of image D from the
		/// READONLY subtree of metadata C. A D at or beyond the header count raises
		/// ProgressCanceled before anything is written. All positions are relative to each stream's
		/// starting GB. Each image is read as BytesInRes bytes and written at the same offset in B,
		/// so only image D can differ from the source.
		/// </summary>
		public override void IP(YDB A, YDB B, ImageGear.Core.ImGearMetadataHead C, int D)
		{
			A.BC = DBB.BigEndian;
			B.BC = DBB.BigEndian;
			long sourceStart = A.GB;
			long targetStart = B.GB;

			GlobalHeader globalHeader = GlobalHeader.Read(A);
			if (D >= globalHeader.Count)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ProgressCanceled);

			GlobalHeader.Write(B, globalHeader);

			for (ushort index = 0; index < globalHeader.Count; index++)
			{
				// Entries are located by index rather than read one after another, because each
				// pass moves both streams away to the image data.
				A.GB = sourceStart + GlobalHeader.Size + index * ImageDescriptor.Size;
				B.GB = targetStart + GlobalHeader.Size + index * ImageDescriptor.Size;

				ImageDescriptor descriptor = ImageDescriptor.Read(A);
				ImageDescriptor.Write(B, descriptor);

				A.GB = descriptor.ImageOffset + sourceStart;
				B.GB = descriptor.ImageOffset + targetStart;

				byte[]
				imageData = A.LC((int)descriptor.BytesInRes);
				// The image bytes are rewritten in place through RUB before being written, and
				// only when the metadata has both a tree root and the READONLY subtree.
				if (D == index)
				{
					ImageGear.Core.ImGearMetadataTree root = C.Child as ImageGear.Core.ImGearMetadataTree;
					if ((object) root != null)
					{
						ImageGear.Core.ImGearMetadataTree infoTree = root.Children.M(ImageGear.Formats.ImGearICOTagIDs.READONLY);
						if ((object) infoTree != null)
						{
						RUB.IUB bitmapInfo;
						using ( 
						YDB reader = YDB.YB (imageData)){ 

						bitmapInfo = RUB.PBB(reader);
						}

						bitmapInfo = RUB.TBB(bitmapInfo, infoTree);
						using ( 
						YDB writer = YDB.YB (imageData)){ 

						RUB.QBB(writer, bitmapInfo);
						}
						}
					}
				}
				B.IB(imageData);
			}

		}//void SetThumbnailPage()

		/// <summary>
		/// Builds the tree that UP attaches to the page. The root is tagged 26 and holds a header
		/// subtree tagged 2 (type, count) and an info subtree tagged 1 with BitmapInfo fields under
		/// tags 100 to 109. G is left out, and only the J and K leaves get false as their last
		/// argument. Tags 106 to 109 are the ones ReadHeaderMetadata reads back when saving.
		/// </summary>
		private void CreateMetadata(WBMPHeader header)
		{
			header.AL = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WBMP, 26);
			ImageGear.Core.ImGearMetadataTree headerTree     = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WBMP, 2);
			headerTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.WBMP, 3, header.Type, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));
			headerTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.WBMP, 4, header.ImageCount, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));
			ImageGear.Core.ImGearMetadataTree bitmapInfoTree    = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WBMP, 1);
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 100, header.BitmapInfo.A, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 101, header.BitmapInfo.B, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 102, header.BitmapInfo.C, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 103, header.BitmapInfo.D, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 104, header.BitmapInfo.E, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 105, header.BitmapInfo.F, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 106, header.BitmapInfo.H, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 107, header.BitmapInfo.I, ImageGear.Formats.ImGearNativeDataTypes.UINT, true));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 108, header.BitmapInfo.J, ImageGear.Formats.ImGearNativeDataTypes.UINT, false));
			bitmapInfoTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.ICO, 109, header.BitmapInfo.K, ImageGear.Formats.ImGearNativeDataTypes.UINT, false));
			header.AL.Children.Add(headerTree);
			header.AL.Children.Add(bitmapInfoTree);
		}

		/// <summary>
		/// P must run before Q, because Q builds metadata from the header that P has just read.
		/// </summary>
		public override KY CQ(YDB A, bool B, BY C)
		{
			WWB
			description    = new WWB();
			description.P(A);
			description.Q();
			return description;
		}//LoadSingleDescription()

		/// <summary>
		/// Reads the global header, then reads the entry for image B at B*EntrySize relative to
		/// UDB.Current (image 2 is 32 bytes on), then goes to ImageOffset for the info block and
		/// palette. A negative or out-of-range B raises ProgressCanceled. Metadata is built only
		/// when C is true.
		/// </summary>
		public override IY RP(YDB A, int B, bool C, BY D)
		{
			A.OB(0, UDB.Begin);
			A.BC         = DBB.BigEndian;

			WBMPHeader header     = new WBMPHeader();
			header.ReadFileHeader(A);
			if (B >= 0 && B < header.ImageCount)
			{
				int entryOffset = B * EntrySize;
				A.OB(entryOffset, UDB.Current);

				header.ReadEntry(A);
				header.Entry.BytesInRes = (uint)A.FC();
				header.Entry.ImageOffset = (uint)A.FC();

				A.OB(header.Entry.ImageOffset, UDB.Begin);

				header.ReadBitmapInfo(A);
				if (C)
					this.CreateMetadata(header);

				// An entry colour count of 4 is accepted only for 4-bit images, where it is
				// widened to 16 colours. Any other depth raises InvalidParameter.
				if (header.Entry.ColorCount == 4)
				{
					if (header.BitmapInfo.E == 4)
						header.Entry.ColorCount = (char)16;
					else
					{
						ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.InvalidParameter, JFC.B(3683));
					}
				}

				// With a zero entry count, the palette size is J when J is 1 to 256, otherwise
				// GDB.C of the bit depth. This block runs only for depths up to 8 or when J is
				// positive.
				if (header.Entry.ColorCount == 0)
				{
					if (header.BitmapInfo.E <= 8 || header.BitmapInfo.J > 0)
					{
						int colorCount;
						if (header.BitmapInfo.J > 0 && header.BitmapInfo.J <=  256)
						{
							colorCount = header.BitmapInfo.J;
						}
						else
						{
							colorCount = GDB.C( header.BitmapInfo.E);
						}

						header.CL = new ImageGear.Core.ImGearRGBQuad[colorCount];

						for (int i=0; i<(colorCount); i++)
						{
							(header.CL[i]).Blue = A.LB();
							(header.CL[i]).Green = A.LB();
							(header.CL[i]).Red = A.LB();
							(header.CL[i]).Reserved = A.LB();
						}

						// A 1-bit palette whose two colours are equal becomes black and white, so
						// the two indices stay distinct. A palette shorter than two is first
						// replaced by two zeroed entries, which then also turn black and white.
						if (header.BitmapInfo.E == 1)
						{
							if (header.CL.Length < 2)
								header.CL = new ImageGear.Core.ImGearRGBQuad[2];

							if (header.CL[0].Red == header.CL[1].Red)
							{
								if (header.CL[0].Green == header.CL[1].Green && header.CL[0].Blue == header.CL[1].Blue)
								{
									header.CL[0].Red = header.CL[0].Green = header.CL[0].Blue = 0x0;
									header.CL[1].Red = header.CL[1].Green = header.CL[1].Blue = 0xFF;
								}
							}
						}

						// For 16-bit images with F equal to 3, three masks follow the palette. If
						// any two of them overlap, the code falls back to 5-6-5 masks.
						if (header.BitmapInfo.E == 16 && header.BitmapInfo.F == 3)
						{
							header.RedMask = (uint)A.FC();
							header.GreenMask = (uint)A.FC();
							header.BlueMask = (uint)A.FC();
							if ((header.RedMask & header.GreenMask) != 0 || (header.RedMask & header.BlueMask) != 0 || (header.GreenMask & header.BlueMask) != 0)
							{
								header.RedMask = 0xF800;//r 5bits
								header.GreenMask = 0x7E0;//g 6bits
								header.BlueMask = 0x1F;//b 5bits
							}
						}

					}
				}
				else if (header.BitmapInfo.E <= 8)
				{
					header.CL = new ImageGear.Core.ImGearRGBQuad[header.Entry.ColorCount];

					for (int i=0; i<(header.Entry.ColorCount); i++)
					{
						(header.CL[i]).Blue = A.LB();
						(header.CL[i]).Green = A.LB();
						(header.CL[i]).Red = A.LB();
						(header.CL[i]).Reserved = A.LB();
					}
				}

			}//if (PageNumber < Image.ImageCount)
			else
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ProgressCanceled, JFC.B(3784));

			return header;
		}//LoadSingleImage()

		/// <summary>
		/// Must run straight after ReadEntry, since it reads the next entry fields. If the entry
		/// gives zero width or height, it reads BytesInRes and ImageOffset, goes to that offset,
		/// and takes the first three info values: size, width and height. Both width and height
		/// there must be positive.
		/// </summary>
		private bool HasValidDimensions(YDB stream, WBMPHeader header)
		{
			bool valid = (header.Entry.Height > 0 && header.Entry.Width > 0);
			if (!valid)
			{
				stream.BC         = DBB.BigEndian;

				header.Entry.BytesInRes = (uint)stream.FC();
				header.Entry.ImageOffset = (uint)stream.FC();
				stream.OB(header.Entry.ImageOffset, UDB.Begin);

				header.BitmapInfo.A  = stream.FC();
				header.BitmapInfo.B  = stream.FC();
				header.BitmapInfo.C  = stream.FC();
				valid = (header.BitmapInfo.B > 0 && header.BitmapInfo.C > 0);
			}
			return valid;
		}

		/// <summary>
		/// Accepts only when all of these hold: the reserved field is zero, the type equals B, the
		/// count is positive, the dimensions are valid, the entry colour count is 0, 2, 4, 8, 16 or
		/// 255, and the entry's reserved byte is zero. Only the first entry is checked.
		/// </summary>
		public bool TDB(YDB A, QWB B)
		{
			bool result = false;
			A.BC = DBB.BigEndian;
			A.OB(0, UDB.Begin);

			if (A.KB(EntrySize))
			{
				WBMPHeader
				header = new WBMPHeader();
				header.ReadFileHeader(A);
				header.ReadEntry(A);

				if (header.Reserved == 0 && header.Type == (short)B && header.ImageCount > 0)
				{
					if (this.HasValidDimensions(A, header))
					{
						if (header.Entry.ColorCount == 0 || header.Entry.ColorCount == 2 || header.Entry.ColorCount == 8 || header.Entry.ColorCount == 4 || header.Entry.ColorCount == 16 || header.Entry.ColorCount == 255)
						{
							if (header.Entry.Reserved == 0)
								result = true;
						}
					}
				}
			}
			return result;
		}//IdentifyFormatSignatures()

		public override bool JP(YDB A)
		{
			return this.TDB(A, QWB.A);
		}

		/// <summary>
		/// Returns the row size rounded up to a multiple of 4 bytes by adding 31 bits, clearing the
		/// low five bits, then dividing by 8. Width 10 at 1 bit gives 41 &amp; -32 = 32 bits = 4
		/// bytes. At 24 bits it gives 271 &amp; -32 = 256 bits = 32 bytes.
		/// </summary>
		private static int RowBytes(int width, int bitsPerPixel)
		{
			return (int)(((width * bitsPerPixel + 31) & (-32)) >> 3);
		}

		/// <summary>
		/// Fills page A from stream B using the header C returned by RP, taking the data block from
		/// the current GB and the mask block height data rows later. For depths up to 8 with T
		/// false, each page pixel gets two bytes: the index and its raw mask bit. Otherwise every
		/// pixel becomes four bytes. At 24 and 16 bits and at palette depths, the fourth byte comes
		/// from the mask; above 24 bits it is copied from the data.
		/// </summary>
		public override void TP(ImageGear.Core.ImGearRasterPage A, YDB B, IY C)
		{
			WBMPHeader
			header = (WBMPHeader) C;
			ImageGear.Core.ImGearDIB
			dib = A.DIB;
			int height = dib.Height;
			int width       = dib.Width;
			int x, y;
			int channelCount    = dib.ChannelCount;
			int bitsPerPixel      = header.BitmapInfo.E;
			int sourceChannels;
			// A 24-bit source lacks the page's fourth channel, so its stride is one byte narrower.
			// With channelCount 4, the source stride is 3.
			sourceChannels   = ((header.BitmapInfo.E == 24) ? (channelCount - 1) : channelCount);

			TWB options = (TWB) this.PP();

			int maskRowBytes = XWB.RowBytes(width, 1);
			int dataRowBytes = XWB.RowBytes(width, bitsPerPixel);

			ImageGear.Core.ImGearArrayRef ArrayRef;
			byte[]
			Dest;

			byte[] MaskBuffer = new byte[maskRowBytes];
			byte[] DataBuffer   = new byte[dataRowBytes];

			int dataPosition       = (int)B.GB;
			int maskPosition        = dataPosition + dataRowBytes * height;

			// 16-bit pixels are split by the bit-field masks, or by 5 bits a colour when the file gives none
			uint redMask = (header.RedMask != 0) ? header.RedMask : 0x7C00,
			greenMask = (header.GreenMask != 0) ? header.GreenMask : 0x03E0,
			blueMask = (header.BlueMask != 0) ? header.BlueMask : 0x001F;

			for (y=height - 1; y>=0; y--)
			{
				int maskShift   = 7;
				byte maskBit   = (byte)(0xFF << maskShift);
				int maskIndex   = 0;
				int dataIndex     = 0;
				int dataShift               = 8 - bitsPerPixel;
				byte dataMask   = (byte)(0xFF << dataShift);
				// Page row y is filled as y counts down from height - 1, so the first stored row
				// lands at the bottom of the page.
				ArrayRef = dib.GetRaster(y);
				Dest        = (byte[])ArrayRef.Content;

				B.OB((long)(dataPosition), UDB.Begin);
				DataBuffer = B.LC(dataRowBytes);
				dataPosition = (int)B.GB;

				B.OB((long)(maskPosition), UDB.Begin);
				MaskBuffer = B.LC(maskRowBytes);
				maskPosition = (int)B.GB;

				if (!(bitsPerPixel <= 8 && !options.T))
					for (x=0; x<width; x++)
					{
						if (header.BitmapInfo.E > 24)
						{
							Dest[ArrayRef.Offset + x * channelCount + 0] = DataBuffer[x * sourceChannels + 2];
							Dest[ArrayRef.Offset + x * channelCount + 1] = DataBuffer[x * sourceChannels + 1];
							Dest[ArrayRef.Offset + x * channelCount + 2] = DataBuffer[x * sourceChannels + 0];
							Dest[ArrayRef.Offset + x * channelCount + 3] = DataBuffer[x * sourceChannels + 3];
						}
						else
						{
							if (header.BitmapInfo.E == 24)
							{
								Dest[ArrayRef.Offset + x * channelCount + 0] = DataBuffer[x * sourceChannels + 2];
								Dest[ArrayRef.Offset + x * channelCount + 1] = DataBuffer[x * sourceChannels + 1];
								Dest[ArrayRef.Offset + x * channelCount + 2] = DataBuffer[x * sourceChannels + 0];
								// UP gives the fourth plane 1 bit at this depth, so alpha is 1
								// minus the mask bit: 1 where the mask is clear, 0 where it is
								// set.
								Dest[ArrayRef.Offset + x * channelCount + 3] = (byte)(1 - ((MaskBuffer[maskIndex] & maskBit) >> maskShift));
							}
							else if (header.BitmapInfo.E == 16)
							{
								// The first byte is the low half of the word. Each channel is
								// scaled as (word & mask)*255/mask. With the default red mask
								// 0x7C00, a word of 0x7C00 gives 255 and a word of 0x4000 gives
								// 131.
								uint word = (uint)(DataBuffer[x * 2] | (DataBuffer[x * 2 + 1] << 8));
								Dest[ArrayRef.Offset + x * channelCount + 0] = (byte)((word & redMask) * 255 / redMask);
								Dest[ArrayRef.Offset + x * channelCount + 1] = (byte)((word & greenMask) * 255 / greenMask);
								Dest[ArrayRef.Offset + x * channelCount + 2] = (byte)((word & blueMask) * 255 / blueMask);
								// Alpha is 255 where the mask bit is clear and 0 where it is set.
								Dest[ArrayRef.Offset + x * channelCount + 3] = (byte)(255 - ((MaskBuffer[maskIndex] & maskBit) >> maskShift) * 255);
							}
							else
							{
								// The index comes from the packed data bits under dataMask and is
								// looked up in the page DIB's palette.
								Dest[ArrayRef.Offset + x * channelCount + 0] = A.DIB.Palette[(int)((DataBuffer[dataIndex] & dataMask) >> dataShift)].Red;
								Dest[ArrayRef.Offset + x * channelCount + 1] = A.DIB.Palette[(int)((DataBuffer[dataIndex] & dataMask) >> dataShift)].Green;
								Dest[ArrayRef.Offset + x * channelCount + 2] = A.DIB.Palette[(int)((DataBuffer[dataIndex] & dataMask) >> dataShift)].Blue;
								Dest[ArrayRef.Offset + x * channelCount + 3] = (byte)(255 - ((MaskBuffer[maskIndex] & maskBit) >> maskShift) * 255);
							}
							// Cursors advance only in this branch. The above-24-bit path indexes
							// by x directly and never reads the mask.
							this.AdvanceBitMasks(bitsPerPixel, ref maskBit, ref maskShift, ref maskIndex, ref dataMask, ref dataShift, ref dataIndex);
						}

					}
				else
				for (x=0; x<width; x++)
				{
					// This gives the same index-and-mask byte pair that WriteImageData consumes
					// when saving.
					Dest[ArrayRef.Offset + 2 * x + 0] = (byte)((DataBuffer[dataIndex] & dataMask) >> dataShift);
					Dest[ArrayRef.Offset + 2 * x + 1] = (byte)((MaskBuffer[maskIndex] & maskBit) >> maskShift);

					this.AdvanceBitMasks(bitsPerPixel, ref maskBit, ref maskShift, ref maskIndex, ref dataMask, ref dataShift, ref dataIndex);
				}
			}
		}//GetImageData()

		/// <summary>
		/// Moves the 1-bit mask cursor and the bitsPerPixel-wide data cursor on by one pixel. Each
		/// cursor steps to the next byte once its mask shifts out to zero. The data cursor is only
		/// read for depths up to 8.
		/// </summary>
		private void AdvanceBitMasks(int bitsPerPixel, ref byte maskBit, ref int maskShift, ref int maskIndex, ref byte dataMask, ref int dataShift, ref int dataIndex)
		{
			maskBit = (byte)(maskBit >> 1);
			maskShift --;
			if (maskBit == 0)
			{
				maskShift = 7;
				maskIndex ++;
				maskBit = (byte)(0xFF << maskShift);
			}
			dataMask = (byte)(dataMask >> bitsPerPixel);
			dataShift -= bitsPerPixel;
			if (dataMask == 0)
			{
				dataShift = 8 - bitsPerPixel;
				dataMask = (byte)(0xFF << dataShift);
				dataIndex ++;
			}
		}

		/// <summary>
		/// Page size comes from the entry, unless the info block gives a width above 255, or half
		/// its height above 255 (its height counts data plus mask rows). Depths above 8, or T set,
		/// give RGB with four 8-bit planes, the last one 1 bit for 24-bit images. Otherwise the
		/// page is a palette page with two planes at the file depth. The resolution is 0/1 in
		/// metres, and header.AL, filled by CreateMetadata, becomes the page metadata.
		/// </summary>
		public override ImageGear.Core.ImGearRasterPage UP(IY A)
		{
			WBMPHeader
			header = (WBMPHeader) A;
			ImageGear.Core.ImGearResolution
			resolution;

			resolution = new ImageGear.Core.ImGearResolution();

			resolution.XDenominator = 1;
			resolution.YDenominator = 1;

			resolution.XNumerator = 0;
			resolution.YNumerator = 0;

			resolution.Units = ImageGear.Core.ImGearResolutionUnits.Meters;

			ImageGear.Core.ImGearColorSpaceIDs
			colorSpace;
			int [] BitsPerPlane;

			int width = header.Entry.Width;
			int height = header.Entry.Height;
			if (header.BitmapInfo.B > 255)
				width = header.BitmapInfo.B;

			if ((header.BitmapInfo.C/2)> 255)
				height = header.BitmapInfo.C / 2;

			TWB options = (TWB) this.PP();

			if (header.BitmapInfo.E > 8 || options.T)
			{
				BitsPerPlane = new int[]{8, 8, 8, 8};
				if (header.BitmapInfo.E == 24)
					BitsPerPlane[3] = 1;
				colorSpace = ImageGear.Core.ImGearColorSpaceIDs.ImRGB;
			}
			else
			{
				BitsPerPlane = new int[]{header.BitmapInfo.E, header.BitmapInfo.E};
				colorSpace = ImageGear.Core.ImGearColorSpaceIDs.ImPalette;
			}

			ImageGear.Core.ImGearRasterPage
			page = new ImageGear.Core.ImGearRasterPage(width, height, new ImageGear.Core.ImGearColorSpace(colorSpace), BitsPerPlane, false);
			page.DIB.ImageResolution = resolution;
			page.Metadata.Child = header.AL;
			return page;
		}//PreparePage()

		/// <summary>
		/// The char fields hold single bytes from ReadEntry and are narrowed back to bytes by
		/// WriteEntry.
		/// </summary>
		private struct DirectoryEntry
		{
			public char Width;
			public char Height;
			public char ColorCount;
			public char Reserved;
			public short Planes;
			public short BitCount;
			public uint BytesInRes;
			public uint ImageOffset;
		}

		/// <summary>
		/// Used by IP to copy the three 16-bit header fields unchanged. Size 6 is their total byte
		/// count.
		/// </summary>
		private class GlobalHeader
		{
			public ushort Reserved;
			public ushort Type;
			public ushort Count;

			public GlobalHeader()
			{
			}

 			public static GlobalHeader Read(YDB A)
			{
				GlobalHeader
				header = new GlobalHeader();

				header.Reserved    = (ushort) A.DC();
				header.Type    = (ushort) A.DC();
				header.Count    = (ushort) A.DC();
				return header;
			}//Read()

			public static void Write(YDB A, GlobalHeader B)
			{
				A.IB(B.Reserved);
				A.IB(B.Type);
				A.IB(B.Count);
			}//Write()

			public static int Size
			{
				get
				{
					return 6;
				}

			}
		}//BMPGlobalHeader

		/// <summary>
		/// Byte-typed copy of a full 16-byte entry that IP reads and writes whole, unlike
		/// WBMPHeader, which leaves the last two fields to its callers.
		/// </summary>
		private class ImageDescriptor
		{
			public byte Width;
			public byte Height;
			public byte ColorCount;
			public byte Reserved;
			public ushort Planes;
			public ushort BitCount;
			public uint BytesInRes;
			public uint ImageOffset;

			public ImageDescriptor()
			{
			}

 			public static ImageDescriptor Read(YDB A)
			{
				ImageDescriptor descriptor = new ImageDescriptor();
				descriptor.Width    = A.LB();
				descriptor.Height    = A.LB();
				descriptor.ColorCount    = A.LB();
				descriptor.Reserved    = A.LB();
				descriptor.Planes    = (ushort) A.DC();
				descriptor.BitCount    = (ushort) A.DC();
				descriptor.BytesInRes    = (uint) A.FC();
				descriptor.ImageOffset    = (uint) A.FC();

				return descriptor;
			}//Read()

			public static void Write(YDB A, ImageDescriptor B)
			{
				A.IB(B.Width);
				A.IB(B.Height);
				A.IB(B.ColorCount);
				A.IB(B.Reserved);
				A.IB(B.Planes);
				A.IB(B.BitCount);
				A.IB(B.BytesInRes);
				A.IB(B.ImageOffset);
			}//Write()

			public static int Size
			{
				get
				{
					return EntrySize;
				}

			}
		}//BMPImageDescriptor



		/// <summary>
		/// P reads the global header and stores each image's ImageOffset in B. Q then builds the N
		/// tree from the header P read, so the two must run in that order.
		/// </summary>
		public class WWB : KY
		{
			private WBMPHeader header     = new WBMPHeader();
			public WWB()
			{
			}//WBMPLoadSaveOption()

 			public void P(YDB A)
			{
				A.OB(0, UDB.Begin);

				A.BC    = DBB.BigEndian;
				this.header.ReadFileHeader(A);
				this.B = new int[this.header.ImageCount];

				for (int i=0; i<this.header.ImageCount; i++)
				{
					// Entries are addressed from the file start as 6 + i*16, so image 2's entry is
					// at 38.
					long entryOffset = GlobalHeader.Size + i * XWB.EntrySize;
					A.OB(entryOffset, UDB.Begin);
					this.header.ReadEntry(A);
					this.header.Entry.BytesInRes = (uint)A.FC();
					this.header.Entry.ImageOffset = (uint)A.FC();
					this.B[i] = (int)this.header.Entry.ImageOffset;
				}
			}//Read()

			public void Q()
			{
				this.N = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WBMP, 26);
				ImageGear.Core.ImGearMetadataTree
				headerTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.WBMP, 2);

				headerTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.WBMP, 3, this.header.Type, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));
				headerTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.WBMP, 4, this.header.ImageCount, ImageGear.Formats.ImGearNativeDataTypes.SHORT, true));

				this.N.Children.Add(headerTree);

			}//Finish()

			public void S(YDB A)
			{
			}
		}//WBMPLoadSaveOption

		/// <summary>
		/// The value is written straight into the header's type field and compared with it in TDB.
		/// </summary>
		public enum QWB
		{
			A = 1,
			B = 2
		}//WBMPSubFormat

		/// <summary>
		/// Holds what RP reads for one image and what WriteHeader writes: the file header, one
		/// entry, the info block, optional 16-bit masks, and a palette in CL. ImageCount starts at
		/// 0, which is what WO returns when the header is never read.
		/// </summary>
		private class WBMPHeader : IY
		{
			public short Reserved;
			public short Type;
			public short ImageCount;
			public DirectoryEntry Entry;
			public RUB.IUB BitmapInfo;
			public uint RedMask;
			public uint GreenMask;
			public uint BlueMask;

			public WBMPHeader()
			{
				this.ImageCount = 0;
			}

 			public void ReadFileHeader(YDB A)
			{
				this.Reserved                = A.DC();
				this.Type               = A.DC();
				this.ImageCount             = A.DC();
			}//Read()

 			public void WriteFileHeader(YDB A)
			{
				A.IB(this.Reserved);
				A.IB(this.Type);
				A.IB(this.ImageCount);
			}//Write()

			/// <summary>
			/// Reads only the first 8 bytes of an entry. Callers read BytesInRes and ImageOffset
			/// themselves.
			/// </summary>
			public void ReadEntry(YDB A)
			{
				this.Entry.Width  = (char) A.LB();
				this.Entry.Height  = (char) A.LB();
				this.Entry.ColorCount  = (char) A.LB();
				this.Entry.Reserved = (char) A.LB();
				this.Entry.Planes  = A.DC();
				this.Entry.BitCount = A.DC();
			}//Read()

 			public void WriteEntry(YDB A)
			{
				A.IB((byte) this.Entry.Width);
				A.IB((byte) this.Entry.Height);
				A.IB((byte) this.Entry.ColorCount);
				A.IB((byte) this.Entry.Reserved);
				A.IB(this.Entry.Planes);
				A.IB(this.Entry.BitCount);

			}//Write()

 			/// <summary>
 			/// Running out of stream during any of the eleven reads becomes an InvalidParameter
 			/// error, with the fields read so far left set.
 			/// </summary>
 			public void ReadBitmapInfo(YDB A)
			{
				try
				{
				this.BitmapInfo.A     = A.FC();
				this.BitmapInfo.B   = A.FC();
				this.BitmapInfo.C  = A.FC();
				this.BitmapInfo.D     = A.DC();
				this.BitmapInfo.E  = A.DC();
				this.BitmapInfo.F     = A.FC();
				this.BitmapInfo.G    = A.FC();
				this.BitmapInfo.H   = A.FC();
				this.BitmapInfo.I   = A.FC();
				this.BitmapInfo.J   = A.FC();
                this.BitmapInfo.K   = A.FC();
				}
				catch (System.IO.EndOfStreamException)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.InvalidParameter, JFC.B(32843));
				}

			}//Read()

			public void WriteBitmapInfo(YDB A)
			{
				A.IB(this.BitmapInfo.A);
				A.IB(this.BitmapInfo.B);
				A.IB(this.BitmapInfo.C);
				A.IB(this.BitmapInfo.D);
				A.IB(this.BitmapInfo.E);
				A.IB(this.BitmapInfo.F);
				A.IB(this.BitmapInfo.G);
				A.IB(this.BitmapInfo.H);
				A.IB(this.BitmapInfo.I);
				A.IB(this.BitmapInfo.J);
				A.IB(this.BitmapInfo.K);

			}//Write()

 			/// <summary>
 			/// Images are always reported as uncompressed.
 			/// </summary>
 			public override ImageGear.Formats.ImGearCompressions ZK
			{
				get
				{
					return ImageGear.Formats.ImGearCompressions.None;
				}//NativeCompression
			}
		}//WBMPHeader
		/// <summary>
		/// For depths up to 8, T chooses in UP and TP between palette pages with an index and mask
		/// pair per pixel (false) and four-channel RGB pages (true).
		/// </summary>
		public class TWB : BY
		{
			public bool T ;

			public TWB()
			{
			}//WBMPLoadOption()

		}//WBMPLoadOption
	}

}
