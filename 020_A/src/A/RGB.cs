/*
 * Reads and writes a bitonal, one-bit-per-pixel raster format registered under the ImGearSunRAS
 * format identifier. Loading starts with JP, which checks the leading signature. RP then parses
 * the fixed header into a RasterPageInfo with a black-and-white palette and optional metadata, UP
 * sizes the page from that header, and TP decodes pixel rows according to the header's Encoding
 * byte. Saving goes through EQ, which gets a row converter, writes the header first and then every
 * row with either the RLE or the uncompressed writer, and disposes of the converter at the end. RP
 * and WriteHeader handle the header fields in the same order, and that order must stay in step on
 * both sides.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace A {
	/// <summary>
	/// Derives from LY. RasterPageInfo carries each page's parsed header, and RasterSaveOptions is
	/// the options type that EQ casts to.
	/// </summary>
	internal class RGB:LY {
		/// <summary>
		/// Holds the header fields in the order RP reads them and WriteHeader writes them.
		/// Resolution is derived in RP and is never written to the stream.
		/// </summary>
		public struct RasterHeader {
			public byte Magic;
			public ushort Version;
			public byte Depth;
			public ushort XResolution;
			public ushort YResolution;
			public byte Flags;
			public ushort Width;
			public byte Encoding;
			public byte DictionaryLength;
			public byte[]Reserved1;
			public byte[]Reserved2;
			public ushort Height;
			public byte[]Padding;
			public ImGearResolution Resolution;
		}

		public class RasterPageInfo:IY {
			/// <summary>
			/// Encoding 2 reports RLE, and every other value, including 1, reports LZW. WriteHeader
			/// likewise writes LZW as encoding 1, so the two mappings agree.
			/// </summary>
			public override ImGearCompressions ZK {
				get
				{
					if (Header.Encoding == 2)
						return ImGearCompressions.RLE;
					return ImGearCompressions.LZW;
				}
			}

			/// <summary>
			/// RP fills this, and TP, UP and ZK read it.
			/// </summary>
			public RasterHeader Header;
		}

		/// <summary>
		/// Adds nothing to BY. PP returns a new instance, and EQ casts its options argument to this
		/// type.
		/// </summary>
		public class RasterSaveOptions:BY {
		}

		/// <summary>
		/// These are the values kept in RasterHeader.Encoding, though the reading and writing code
		/// compares against the literals 1 and 2.
		/// </summary>
		public const byte EncodingUncompressed = 1;
		public const byte EncodingRle = 2;

		public RGB()
		{
			Initialize();
		}

		private void Initialize()
		{
			A = ImGearFormats.ImGearSunRAS;
			B = MOB.B(1);
			C = MOB.B(1);
			D = MOB.B(8);
		}

		public override int WO(VDB stream, BY options)
		{
			return 1;
		}

		/// <summary>
		/// pageInfo is cast to RasterPageInfo, so it must be the object RP produced. Encoding 1
		/// goes to decoder.L and encoding 2 to decoder.P, both with the header's Height. Any other
		/// encoding returns without decoding, which leaves the page as UP created it.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY pageInfo)
		{
			RasterPageInfo info = (RasterPageInfo) pageInfo;
			ImGearDIB dib = page.DIB;
			GWB decoder = new GWB(false, false);
			if (1 == info.Header.Encoding) {
				decoder.L(stream, 0, page.DIB, info.Header.Height, 0, false, false, false);
				return;
			}

			if (2 == info.Header.Encoding) {
				decoder.P(stream, 0, page.DIB, info.Header.Height, 0);
			}
		}

		/// <summary>
		/// Returns true exactly for bytes 48 through 57, the ASCII codes of '0' to '9'.
		/// </summary>
		private bool IsDigit(byte value)
		{
			if (value >= 48 && value <= 57)
				return true;
			return false;
		}

		/// <summary>
		/// Compares the first pattern.Length bytes and stops after the first mismatch. An empty
		/// pattern gives true, and data shorter than a matching prefix of pattern throws
		/// IndexOutOfRangeException.
		/// </summary>
		private bool BytesMatch(byte[] data, byte[] pattern)
		{
			bool matches = true;
			for (int i = 0; i < pattern.Length & matches; i++) {
				if (data[i] != pattern[i]) {
					matches = false;
				}
			}

			return matches;
		}

		/// <summary>
		/// Fills the header in the fixed field order, then derives the resolution in inches with
		/// both denominators at 1. For example, an XResolution of 200 and a YResolution of 100 give
		/// 200/1 by 100/1.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options)
		{
			RasterPageInfo info = new RasterPageInfo();
			info.Header.Magic = stream.LB();
			info.Header.Version = (ushort) stream.DC();
			info.Header.Depth = stream.LB();
			info.Header.XResolution = (ushort) stream.DC();
			info.Header.YResolution = (ushort) stream.DC();
			info.Header.Flags = stream.LB();
			info.Header.Width = (ushort) stream.DC();
			info.Header.Encoding = stream.LB();
			info.Header.DictionaryLength = stream.LB();
			info.Header.Reserved1 = stream.LC(16);
			info.Header.Reserved2 = stream.LC(16);
			info.Header.Height = (ushort) stream.DC();
			info.Header.Padding = stream.LC(81);
			int power = info.Header.XResolution;

			int numerator = power;
			info.Header.Resolution = new ImGearResolution(numerator, 1, (int) info.Header.YResolution, 1, ImGearResolutionUnits.INCHES);
			info.Header.Resolution.XDenominator = info.Header.Resolution.YDenominator = 1;

			// A two-entry palette for the bitonal image: index 0 is black (0,0,0), index 1 is
			// white (255,255,255), and both have Reserved 0.
			info.CL = new ImGearRGBQuad[2];
			info.CL[0].Red = info.CL[0].Green = info.CL[0].Blue = 0;
			info.CL[1].Red = info.CL[1].Green = info.CL[1].Blue = 255;
			info.CL[0].Reserved = info.CL[1].Reserved = 0;
			// When readMetadata is set, each parsed scalar header field becomes a leaf in a SunRAS
			// tree. Tags run 900 to 908 in field order, and Height gets 911. The reserved and
			// padding arrays are not added, and 909 and 910 are the tags WriteHeader looks up for
			// the reserved fields.
			if (readMetadata) {
				info.AL = new ImGearMetadataTree (ImGearMetadataFormats.ImGearSunRAS,
				                                 (int) ImGearMetadataFormats.ImGearSunRAS);
				int num = info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                                       900,
				                                                       info.Header.Magic, ImGearNativeDataTypes.ImGByte, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             901, info.Header.Version,
				                                             ImGearNativeDataTypes.ImGUnsignedInt, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             902, info.Header.Depth,
				                                             ImGearNativeDataTypes.ImGByte, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             903, info.Header.XResolution,
				                                             ImGearNativeDataTypes.ImGUnsignedInt, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             904, info.Header.YResolution,
				                                             ImGearNativeDataTypes.ImGUnsignedInt, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             905, info.Header.Flags,
				                                             ImGearNativeDataTypes.ImGByte, false));
				int num2 = info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                                      906, info.Header.Width,
				                                                      ImGearNativeDataTypes.ImGUnsignedInt, false));
				int num3 = info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                                      907,
				                                                      info.Header.Encoding, ImGearNativeDataTypes.ImGByte, false));
				info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                             908, info.Header.DictionaryLength,
				                                             ImGearNativeDataTypes.ImGByte, false));
				int num4 = info.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.ImGearSunRAS,
				                                                      911, info.Header.Height,
				                                                      ImGearNativeDataTypes.ImGUnsignedInt, false));
			}

			return info;
		}

		/// <summary>
		/// GZ.U receives only one candidate, in the BITONAL colour space, so no other colour layout
		/// is offered for saving; force is passed straight through.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool force)
		{
			ArrayList formats = new ArrayList ();
			formats.Add (new EZ (ImGearColorSpaceIDs.BITONAL, 1, 0, null));
			return GZ.U (page, formats, saveOptions, force);
		}

		/// <summary>
		/// Returns false unless KB(2L) succeeds. After that it accepts only when the first two
		/// values read are 187 and then 1, the Magic and Version that WriteHeader writes first. If
		/// the first value does not match, it returns without reading the second.
		/// </summary>
		public override bool JP(VDB stream)
		{
			if (!stream.KB(2L))
				return false;
			byte first = stream.LB();
			if (187 == first) {
				byte second = stream.LB();
				if (1 == second)
					return true;
			}

			return false;
		}

		public override BY PP()
		{
			return new RasterSaveOptions();
		}

		/// <summary>
		/// Builds a bitonal page with a single 1-bit channel, sized from the header's Width and
		/// Height. It carries over the header resolution from RP and the page info's metadata tree.
		/// </summary>
		public override ImGearRasterPage UP(IY pageInfo)
		{
			RasterPageInfo info = (RasterPageInfo) pageInfo;
			int[] bitsPerChannel = {
				1
			};
			return new ImGearRasterPage (info.Header.Width, info.Header.Height, new ImGearColorSpace (
				ImGearColorSpaceIDs.BITONAL),
										bitsPerChannel, false)
			{ DIB = { ImageResolution = info.Header.Resolution }, Metadata = { Child = pageInfo.AL } };
		}

		/// <summary>
		/// Every compression other than RLE is written with the uncompressed writer. The header
		/// always goes out before any pixel rows, and options must be a RasterSaveOptions or the
		/// cast throws.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes mode,
		                       ImGearSaveOptions saveOptions, BY options)
		{
			RasterSaveOptions rasterOptions = (RasterSaveOptions) options;
			// A null converter is reported through ThrowError with ImGEXInvalidSaveBitsPerPixel
			// before WriteHeader runs.
			XY converter = base.GQ(page, options, compression, saveOptions);
			try {
				if (converter == null) {
					ImGearException.ThrowError (ImGearErrorCodes.ImGEXInvalidSaveBitsPerPixel,
					                           MOB.B(31), (int) ImGearFormats.ImGearSunRAS, (int) compression);
				}

				WriteHeader(page, stream, rasterOptions, converter, compression);
				if (compression == ImGearCompressions.RLE) {
					WriteRle(stream, page, converter);
				} else {
					WriteUncompressed(stream, page, converter);
				}
			} finally {
				// Runs even when a write throws, and skips disposal when no converter was
				// obtained.
				if (converter != null)
					((IDisposable) converter).Dispose();
			}
		}

		/// <summary>
		/// Calls Q on the writer once, then S for each row from 0 to Height - 1, then R(true). The
		/// last argument to S is true only for the final row, so a height of 3 gives the flags
		/// false, false, true. Each row is taken from converter.K(...).Content and must be an
		/// int[].
		/// </summary>
		private void WriteUncompressed(VDB stream, ImGearRasterPage page, XY converter)
		{
			MWB writer = new MWB(stream, false, false, page.DIB.Width, ZZ._1_D, false, false);
			((IWB)writer).Q();
			int i = 0;
			while (i < page.DIB.Height) {
				int[] row = (int[])converter.K(page.DIB, i, converter).Content;
				((IWB)writer).S(stream, row, page.DIB.Width, i == page.DIB.Height - 1);
				i++;
			}

			((IWB)writer).R(true);
		}

		/// <summary>
		/// Uses the same row loop as WriteUncompressed, but with an LWB writer built with
		/// ZK.ImGC32Bits and a width-based setup, and R is called without an argument.
		/// </summary>
		private void WriteRle(VDB stream, ImGearRasterPage page, XY converter)
		{
			LWB writer = new LWB(stream, ZZ.ImGC32Bits, false, false, page.DIB.Width, -1);
			((IWB)writer).Q();
			int i = 0;
			while (i < page.DIB.Height) {
				int[] row = (int[])converter.K(page.DIB, i, converter).Content;
				((IWB)writer).S(stream, row, page.DIB.Width, i == page.DIB.Height - 1);
				i++;
			}

			((IWB)writer).R();
		}

		/// <summary>
		/// Builds the header from the page rather than from any header read earlier. Magic 187 and
		/// Version 1 are the signature that JP checks.
		/// </summary>
		private void WriteHeader(ImGearRasterPage page, VDB stream, RasterSaveOptions options, XY converter, ImGearCompressions compression)
		{
			RasterPageInfo info = new RasterPageInfo();
			info.Header.Magic = 187;
			info.Header.Version = 1;
			info.Header.Depth = 1;
			info.Header.Flags = 1;
			info.Header.DictionaryLength = 0;
			ImGearResolution resolution = (ImGearResolution) page.DIB.ImageResolution;
			// The resolution is converted to inches, and each axis is truncated by integer
			// division, so both 400/2 and 401/2 give 200.
			resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
			info.Header.XResolution = (ushort) (resolution.XNumerator / resolution.XDenominator);
			info.Header.YResolution = (ushort) (resolution.YNumerator / resolution.YDenominator);
			// Only 200 is accepted horizontally, and only 100 or 200 vertically. Any other value
			// goes to ThrowError with ImGEXResolutionXOutOfRange.
			if (info.Header.XResolution != 200) {
				ImGearException.ThrowError(ImGearErrorCodes.ImGEXResolutionXOutOfRange, MOB.B(169),
				                          (int) ImGearFormats.ImGearSunRAS, info.Header.XResolution);
			}

			if (info.Header.YResolution != 100)
				if (info.Header.YResolution != 200)
					ImGearException.ThrowError(ImGearErrorCodes.ImGEXResolutionXOutOfRange, MOB.B(169),
					                          (int) ImGearFormats.ImGearSunRAS, info.Header.XResolution);
			info.Header.Width = (ushort) page.DIB.Width;
			info.Header.Height = (ushort) page.DIB.Height;
			// LZW and NONE both map to encoding 1, and RLE maps to 2. Any other compression leaves
			// Encoding at 0, because the new header starts zeroed.
			switch (compression) {
				case ImGearCompressions.LZW:
					info.Header.Encoding = 1;
					break;
				case ImGearCompressions.NONE:
					info.Header.Encoding = 1;
					break;
				case ImGearCompressions.RLE:
					info.Header.Encoding = 2;
					break;
			}

			// Tags 909 and 910 are looked up only in a tree whose Format and Tag both equal
			// ImGearSunRAS.
			ImGearMetadataNode node = page.Metadata != null ? page.Metadata.Child : null;
			if (node != null && node is ImGearMetadataTree) {
				ImGearMetadataTree tree = (ImGearMetadataTree) node;
				if (tree.Format == ImGearMetadataFormats.ImGearSunRAS && tree.Tag == (int) ImGearMetadataFormats.ImGearSunRAS) {
					ImGearMetadataNode leaf = tree.Children.LookUp (909);
					if (leaf != null && leaf is ImGearMetadataLeaf)
						info.Header.Reserved1 = (byte[]) ((ImGearMetadataLeaf) leaf).Data;
					leaf = tree.Children.LookUp (910);
					if (leaf != null && leaf is ImGearMetadataLeaf)
						info.Header.Reserved2 = (byte[]) ((ImGearMetadataLeaf) leaf).Data;
				}
			}

			// The reserved fields and the padding go out as zero-filled arrays of 16, 16 and 81
			// bytes, the same lengths RP reads.
			info.Header.Reserved1 = new byte[16];
			info.Header.Reserved2 = new byte[16];
			info.Header.Padding = new byte[81];
			// Fields are written in exactly RP's read order, so changing either side alone would
			// misalign every field after the change.
			stream.IB (info.Header.Magic);
			stream.IB (info.Header.Version);
			stream.IB (info.Header.Depth);
			stream.IB (info.Header.XResolution);
			stream.IB (info.Header.YResolution);
			stream.IB (info.Header.Flags);
			stream.IB (info.Header.Width);
			stream.IB (info.Header.Encoding);
			stream.IB (info.Header.DictionaryLength);
			stream.IB (info.Header.Reserved1);
			stream.IB (info.Header.Reserved2);
			stream.IB (info.Header.Height);
			stream.IB (info.Header.Padding);
		}
	}
}
