/*
 * Reads and writes planar ILBM bitmaps held in IFF form and list containers. Loading runs in three
 * steps that must come in order. RP walks the chunk tree into an IlbmHeader, keeping header,
 * camera and palette values and the data offset of the body chosen by the page index. UP then
 * builds an empty page and picks a ReadRows decoder from the plane count and the HAM flag, and TP
 * runs that decoder from the recorded body offset, turning bit planes into packed 1-, 4-, 8- or
 * 24-bit rows. WO counts pages with the same walk. Saving in EQ writes the header with a zero body
 * size, then the plane rows (optionally RLE), then writes both size fields at offsets WriteHeader
 * recorded.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System.Collections;

namespace A
{
	internal class IlbmFormat : LY
	{
		/// <summary>
		/// Holds the header state for one image. On load the default constructor is used and the
		/// fields are filled by ReadForm or ReadList. On save the page constructor is used and the
		/// fields are filled by WriteHeader. The chunk members are structs, so their fields are
		/// assigned in place.
		/// </summary>
		private class IlbmHeader : IY
		{
			/// <summary>
			/// On load this is the size that bounds the chunk walk; ReadList also reuses it for
			/// each nested item's size. On save it is the fixed header byte total from WriteHeader,
			/// to which EQ adds the body length.
			/// </summary>
			public uint FormSize;

			public BitmapHeader Bmhd;

			public CameraChunk Camg;

			public ColorMapChunk Cmap;

			/// <summary>
			/// Only Body.DataOffset is used after the walk, by TP.
			/// </summary>
			public BodyChunk Body;

			/// <summary>
			/// Filled by RP from the two aspect bytes and copied onto the page by UP.
			/// </summary>
			public ImGearResolution Resolution;

			/// <summary>
			/// Row decoder chosen by UP and invoked by TP. It stays null until UP has run on this
			/// header.
			/// </summary>
			public ReadRowsHandler ReadRows;

			public IlbmHeader()
			{
				Camg.Mode = 0u;
				Resolution = default(ImGearResolution);
			}

			/// <summary>
			/// Seeds the header for saving. The int dimensions are cast to ushort, so a width or
			/// height above 65535 keeps only its low 16 bits (70000 becomes 4464). Planes,
			/// compression and aspect are set later by WriteHeader.
			/// </summary>
			public IlbmHeader(ImGearRasterPage page)
			{
				Bmhd.Width = (ushort)((ImGearPage)page).DIB.Width;
				Bmhd.Height = (ushort)((ImGearPage)page).DIB.Height;
				Bmhd.X = 0;
				Bmhd.Y = 0;
				Bmhd.Masking = 0;
				Bmhd.PageWidth = (ushort)((ImGearPage)page).DIB.Width;
				Bmhd.PageHeight = (ushort)((ImGearPage)page).DIB.Height;
				Camg.Mode = 0u;
				Bmhd.TransparentColor = 0;
			}

			/// <summary>
			/// Walks the chunks of one ILBM form until position reaches FormSize, filling the
			/// header structs. pageIndex drops by one at each body chunk, and only the body met
			/// while it is exactly 0 records DataOffset: pageIndex 2 selects the third body (seen
			/// at 2, 1, 0), and later bodies push it negative. Header, camera and color-map fields
			/// are overwritten by each such chunk, so they hold the last one read during the walk.
			/// </summary>
			public void ReadChunks(VDB stream, ref int pageIndex)
			{
				// Starts at 4 so that the four-byte form type, already read by the caller and
				// counted in an IFF form size, is included in the comparison with FormSize.
				uint position = 4u;
				uint chunkSize;
				// Each pass adds the chunk's payload length plus 8 for its id and size fields.
				for (; position < FormSize; position += chunkSize + 8u)
				{
					// Ends the walk quietly, keeping whatever was filled so far, once stream.JB -
					// stream.GB is below 4; no error is raised.
					if (stream.JB - stream.GB < 4)
					{
						return;
					}
					uint chunkId = (uint)stream.FC();
					switch (chunkId)
					{
					// BitmapHeader's seven ushort and six byte fields read here add up to 20
					// bytes, matching BitmapHeaderSize. That fixed value, not the stored Size, is
					// what advances position.
					case BitmapHeaderChunkId:
						Bmhd.Offset = (uint)(stream.GB - 4);
						Bmhd.Size = (uint)stream.FC();
						Bmhd.Width = (ushort)stream.DC();
						Bmhd.Height = (ushort)stream.DC();
						Bmhd.X = (ushort)stream.DC();
						Bmhd.Y = (ushort)stream.DC();
						Bmhd.Planes = stream.LB();
						Bmhd.Masking = stream.LB();
						Bmhd.Compression = stream.LB();
						Bmhd.Pad = stream.LB();
						Bmhd.TransparentColor = (ushort)stream.DC();
						Bmhd.XAspect = stream.LB();
						Bmhd.YAspect = stream.LB();
						Bmhd.PageWidth = (ushort)stream.DC();
						Bmhd.PageHeight = (ushort)stream.DC();
						chunkSize = BitmapHeaderSize;
						break;
					// The fixed CameraChunkSize advances position. Mode later sends UP to the HAM
					// decoder when its HamModeFlag bit is set.
					case CameraChunkId:
						Camg.Offset = (uint)(stream.GB - 4);
						Camg.Size = (uint)stream.FC();
						Camg.Mode = (uint)stream.FC();
						chunkSize = CameraChunkSize;
						break;
					case ColorMapChunkId:
					{
						Cmap.Offset = (uint)(stream.GB - 4);
						Cmap.Size = (uint)stream.FC();
						// A Size larger than stream.JB - stream.GB is rejected as corrupt before
						// the palette array is allocated.
						if (Cmap.Size > stream.JB - stream.GB)
						{
							ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserErrorCorrupt, "QIB.cs");
						}
						// One palette entry per full triple: a Size of 48 gives 16 entries. A
						// remainder of 1 or 2 bytes is counted neither in the array nor in
						// chunkSize.
						base.CL = new ImGearRGBQuad[(int)(Cmap.Size / 3u)];
						chunkSize = 0u;
						for (int i = 0; i < (int)Cmap.Size / 3; i++)
						{
							base.CL[i].Red = stream.LB();
							chunkSize += 1u;
							base.CL[i].Green = stream.LB();
							chunkSize += 1u;
							base.CL[i].Blue = stream.LB();
							chunkSize += 1u;
						}
						// Chunk payloads are padded to an even length. Nine bytes (three entries)
						// get one pad byte, which is stepped over and makes chunkSize 10.
						if (chunkSize % 2 == 1)
						{
							chunkSize += 1u;
							stream.OB(1L, RDB.Current);
						}
						break;
					}
					case BodyChunkId:
						Body.Offset = (uint)(stream.GB - 4);
						Body.Size = (uint)stream.FC();
						chunkSize = Body.Size;
						// DataOffset is taken from stream.GB after the size field, so TP starts
						// exactly at the first byte of the selected page's pixel data.
						if (pageIndex == 0)
						{
							Body.DataOffset = (uint)stream.GB;
						}
						// Decremented at every body, selected or not; WO relies on this to count
						// pages.
						pageIndex--;
						// The body payload is not read during the walk; it is stepped over using
						// its size, plus one pad byte when the size is odd.
						stream.OB(Body.Size, RDB.Current);
						if (Body.Size % 2 == 1)
						{
							stream.OB(1L, RDB.Current);
						}
						break;
					// Unknown chunks are stepped over by their own size, with the same pad rule
					// for odd sizes.
					default:
						chunkSize = (uint)stream.FC();
						stream.OB(chunkSize, RDB.Current);
						if (chunkSize % 2 == 1)
						{
							stream.OB(1L, RDB.Current);
						}
						break;
					}
				}
			}

			/// <summary>
			/// Reads the size and type of a form whose id the caller has already consumed. Only an
			/// ILBM form stores its size in FormSize and has its chunks walked.
			/// </summary>
			public void ReadForm(VDB stream, ref int pageIndex)
			{
				uint formSize = (uint)stream.FC();
				uint formType = (uint)stream.FC();
				// Any other form type leaves FormSize unchanged.
				if (formType == IlbmTypeId)
				{
					FormSize = formSize;
					ReadChunks(stream, ref pageIndex);
					return;
				}
				stream.OB(FormSize - 4u, RDB.Current);
			}

			/// <summary>
			/// Walks a list container, passing nested ILBM forms to ReadChunks with the same
			/// pageIndex countdown, so bodies in several forms are counted in file order. The
			/// switch branches on chunkId, which is read once after the list size and changes only
			/// in the 0 case. position counts the bytes consumed against FormSize.
			/// </summary>
			public void ReadList(VDB stream, ref int pageIndex)
			{
				// The list size becomes the loop bound first. Each branch then reuses FormSize for
				// the size of the nested item it handles.
				FormSize = (uint)stream.FC();
				uint chunkId = (uint)stream.FC();
				uint position = 4u;
				while (position < FormSize)
				{
					stream.FC();
					position += 4u;
					switch (chunkId)
					{
					case 0u:
						FormSize = (uint)stream.FC();
						position += 4u;
						chunkId = (uint)stream.FC();
						position += 4u;
						// A nested ILBM form is walked with ReadChunks, using the size just stored
						// in FormSize as that walk's bound. position then moves past the form:
						// FormSize less the type word, which was already counted.
						if (chunkId == IlbmTypeId)
						{
							ReadChunks(stream, ref pageIndex);
							position += FormSize - 4u;
						}
						else
						{
							// Other form types are stepped over by their size less the type word
							// already read.
							position += FormSize - 4u;
							stream.OB(FormSize - 4u, RDB.Current);
						}
						continue;
					case FormChunkId:
						ReadForm(stream, ref pageIndex);
						continue;
					default:
						// Any other item is stepped over by the size read here.
						FormSize = (uint)stream.FC();
						position += 4u;
						position += FormSize;
						stream.OB(FormSize, RDB.Current);
						continue;
					}
				}
			}

			/// <summary>
			/// Lets IFF metadata on the page override some header fields before saving. Only a tree
			/// with format XGdataformatIFF and tag 37 (the tag RP builds) is examined. Non-leaf
			/// children are skipped, and the first leaf of another format ends the scan. Each
			/// override applies only when the leaf's boxed data has the type tested, so an X origin
			/// stored as int rather than ushort is ignored.
			/// </summary>
			private void ApplyMetadata(ImGearMetadataNode node)
			{
				if (node != null && node is ImGearMetadataTree)
				{
					ImGearMetadataTree tree = (ImGearMetadataTree)node;
					// A null node, a lone leaf or a tree with another format or tag leaves the
					// header untouched.
					if (tree.Format == ImGearMetadataFormats.XGdataformatIFF && tree.Tag == 37)
					{
						foreach (ImGearMetadataNode child in tree.Children)
						{
							if (!(child is ImGearMetadataLeaf))
							{
								continue;
							}
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
							if (leaf.Format != ImGearMetadataFormats.XGdataformatIFF)
							{
								break;
							}
							switch ((ImGearIFFTagIDs)leaf.Tag)
							{
							// Compression comes from EQ's compression argument, so a stored value
							// is ignored.
							case ImGearIFFTagIDs.COMPRESSION:
								continue;
							case ImGearIFFTagIDs.XORG:
								if (leaf.Data is ushort)
								{
									Bmhd.X = (ushort)leaf.Data;
								}
								continue;
							case ImGearIFFTagIDs.YORG:
								if (leaf.Data is ushort)
								{
									Bmhd.Y = (ushort)leaf.Data;
								}
								continue;
							// Masking accepts either a char or a byte payload; a char is narrowed
							// to its low 8 bits.
							case ImGearIFFTagIDs.MASK:
								if (leaf.Data is char)
								{
									Bmhd.Masking = (byte)(char)leaf.Data;
								}
								else if (leaf.Data is byte)
								{
									Bmhd.Masking = (byte)leaf.Data;
								}
								continue;
							case ImGearIFFTagIDs.TRANSP_COLOR:
								if (leaf.Data is ushort)
								{
									Bmhd.TransparentColor = (ushort)leaf.Data;
								}
								continue;
							case ImGearIFFTagIDs.VIEW_MODE:
								if (leaf.Data is uint)
								{
									Camg.Mode = (uint)leaf.Data;
								}
								continue;
							}
						}
					}
				}
			}

			/// <summary>
			/// Writes, in this order: the form id, a placeholder form size and the ILBM type, then
			/// the bitmap-header chunk, the color-map chunk below 24 planes, the camera chunk, and
			/// the body id with a zero size. The two ref outputs return the stream.GB values where
			/// the two size fields start, so EQ can fill them in later. FormSize is left holding
			/// the fixed header total for EQ to extend.
			/// </summary>
			public void WriteHeader(ImGearRasterPage page, ImGearCompressions compression, XY saveInfo, VDB stream, ref long formSizeOffset, ref long bodySizeOffset)
			{
				int xAspect;
				int yAspect;
				// Both ref outputs and bodySize start at 0. bodySize is the placeholder written as
				// the body size.
				long bodySize = (long)(formSizeOffset = 0L);
				bodySizeOffset = 0L;
				ImGearResolution resolution = (ImGearResolution)((ImGearPage)page).DIB.ImageResolution;
				// Aspect bytes are derived from the resolution converted to inches. A zero
				// denominator uses the numerator alone rather than dividing.
				resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
				if (resolution.XDenominator != 0)
				{
					xAspect = resolution.XNumerator / resolution.XDenominator;
				}
				else
				{
					xAspect = resolution.XNumerator;
				}
				if (resolution.YDenominator != 0)
				{
					yAspect = resolution.YNumerator / resolution.YDenominator;
				}
				else
				{
					yAspect = resolution.YNumerator;
				}
				// Halves both values until each fits in a byte, roughly keeping their ratio: 600
				// by 300 becomes 300 by 150, then 150 by 75. Integer halving loses precision, so
				// 301 and 300 end as 150 and 150.
				while (xAspect > 255 || yAspect > 255)
				{
					xAspect /= 2;
					yAspect /= 2;
				}
				Bmhd.XAspect = (byte)xAspect;
				Bmhd.YAspect = (byte)yAspect;
				// One channel at a depth other than 1, 4 or 8 leaves Planes, Cmap.Size and
				// FormSize as they were.
				if (saveInfo.C.Length == 1)
				{
					switch (saveInfo.C[0])
					{
					// Each FormSize counts the bytes after the form size field up to the body
					// data: type 4, bitmap header 8 + 20, color map 8 + Cmap.Size, camera 8 + 4,
					// body id and size 8. For one plane that is 4 + 28 + 14 + 12 + 8 = 66.
					// Cmap.Size is 3 bytes for each of the 2^Planes colors.
					case 1:
						Bmhd.Planes = 1;
						Cmap.Size = 6u;
						FormSize = 66u;
						break;
					case 4:
						Bmhd.Planes = 4;
						Cmap.Size = 48u;
						FormSize = 108u;
						break;
					case 8:
						Bmhd.Planes = 8;
						Cmap.Size = 768u;
						FormSize = 828u;
						break;
					}
				}
				else if (saveInfo.C.Length == 3)
				{
					// No color map is written at 24 planes, so FormSize is 4 + 28 + 12 + 8 = 52.
					Bmhd.Planes = 24;
					FormSize = 52u;
				}
				Bmhd.Compression = 0;
				// Any compression other than RLE is written as 0, uncompressed.
				if (compression == ImGearCompressions.RLE)
				{
					Bmhd.Compression = 1;
				}
				// Metadata is applied after the computed fields and before anything is written. It
				// can change the origin, mask, transparent color and camera mode, but not planes,
				// compression or aspect.
				ApplyMetadata((((ImGearPage)page).Metadata != null) ? ((ImGearPage)page).Metadata.Child : null);
				stream.IB(FormChunkId);
				// This stream.GB value is where EQ later writes the final form size.
				formSizeOffset = stream.GB;
				stream.IB(FormSize);
				stream.IB(IlbmTypeId);
				stream.IB(BitmapHeaderChunkId);
				stream.IB(BitmapHeaderSize);
				stream.IB(Bmhd.Width);
				stream.IB(Bmhd.Height);
				stream.IB(Bmhd.X);
				stream.IB(Bmhd.Y);
				stream.IB(Bmhd.Planes);
				stream.IB(Bmhd.Masking);
				stream.IB(Bmhd.Compression);
				stream.IB(Bmhd.Pad);
				stream.IB(Bmhd.TransparentColor);
				stream.IB(Bmhd.XAspect);
				stream.IB(Bmhd.YAspect);
				stream.IB(Bmhd.PageWidth);
				stream.IB(Bmhd.PageHeight);
				// The palette is indexed up to Cmap.Size / 3 (2, 16 or 256 entries). When
				// checkPalette is set, GQ throws for a single-channel match whose palette is null.
				ImGearRGBQuad[] palette = saveInfo.B.B;
				if (Bmhd.Planes < 24)
				{
					stream.IB(ColorMapChunkId);
					stream.IB(Cmap.Size);
					for (int i = 0; i < (int)Cmap.Size / 3; i++)
					{
						stream.IB(palette[i].Red);
						stream.IB(palette[i].Green);
						stream.IB(palette[i].Blue);
					}
				}
				stream.IB(CameraChunkId);
				stream.IB(CameraChunkSize);
				// Camg.Mode, possibly replaced from metadata, is written as an int with the same
				// bits.
				stream.IB((int)Camg.Mode);
				stream.IB(BodyChunkId);
				// The body size placeholder is recorded here, and the pixel rows follow it
				// directly.
				bodySizeOffset = stream.GB;
				stream.IB((int)bodySize);
			}

			/// <summary>
			/// Any nonzero compression byte reads as RLE. The row readers themselves run the RLE
			/// decoder only when the byte equals 1.
			/// </summary>
			public override ImGearCompressions ZK
			{
				get
				{
					if (Bmhd.Compression > 0)
					{
						return ImGearCompressions.RLE;
					}
					return ImGearCompressions.NONE;
				}
			}
		}

		/// <summary>
		/// Mirrors the bitmap-header chunk field by field in stream order. Offset and Size record
		/// where the chunk was found on load and are not written on save.
		/// </summary>
		public struct BitmapHeader
		{
			public uint Offset;

			public uint Size;

			public ushort Width;

			public ushort Height;

			public ushort X;

			public ushort Y;

			/// <summary>
			/// Bit planes per pixel. UP maps this to a page layout, and WriteHeader sets it to 1,
			/// 4, 8 or 24.
			/// </summary>
			public byte Planes;

			public byte Masking;

			/// <summary>
			/// 0 for raw plane rows and 1 for RLE-packed rows, as written by WriteHeader.
			/// </summary>
			public byte Compression;

			public byte Pad;

			public ushort TransparentColor;

			/// <summary>
			/// Read by RP as a unitless aspect ratio, and derived from the page resolution by
			/// WriteHeader.
			/// </summary>
			public byte XAspect;

			public byte YAspect;

			public ushort PageWidth;

			public ushort PageHeight;
		}

		public struct CameraChunk
		{
			public uint Offset;

			public uint Size;

			/// <summary>
			/// Flags word. Its HamModeFlag bit sends UP to the HAM decoder for 6 or 8 planes.
			/// </summary>
			public uint Mode;
		}

		public struct ColorMapChunk
		{
			public uint Offset;

			public uint Size;
		}

		public struct BodyChunk
		{
			public uint Offset;

			public uint Size;

			/// <summary>
			/// Start of the selected page's pixel data. It is set only for the body reached while
			/// pageIndex is 0.
			/// </summary>
			public uint DataOffset;
		}

		/// <summary>
		/// Carries no settings of its own; PP returns null rather than an instance.
		/// </summary>
		private class IlbmOptions : BY
		{
			public IlbmOptions()
			{
			}
		}

		/// <summary>
		/// Signature shared by the ReadRows* decoders, so UP can store one in the header and TP can
		/// call it.
		/// </summary>
		private delegate void ReadRowsHandler(ImGearRasterPage page, VDB stream, IlbmHeader hdr);

		/// <summary>
		/// Chunk and type ids are compared against the whole 32-bit value, as an int here or as a
		/// uint in the header methods.
		/// </summary>
		private const int FormChunkId = 1179603533;

		private const int IlbmTypeId = 1229734477;

		private const int ListChunkId = 1279852544;

		private const int BitmapHeaderChunkId = 1112361028;

		private const int CameraChunkId = 1128353095;

		private const int ColorMapChunkId = 1129136464;

		private const int BodyChunkId = 1112491097;

		private const int NoCompression = 0;

		/// <summary>
		/// Payload length of the bitmap-header chunk, used both to advance the read walk and as the
		/// size written.
		/// </summary>
		private const int BitmapHeaderSize = 20;

		/// <summary>
		/// Payload length of the camera chunk: the single Mode word.
		/// </summary>
		private const int CameraChunkSize = 4;

		private const int PageLimit = 32768;

		private const byte MaxPackedPlanes = 4;

		private const int HamModeFlag = 2048;

		private const byte HighBitMask = 128;

		public IlbmFormat()
		{
			InitializeFormatInfo();
			InitializeOptions();
		}

		/// <summary>
		/// Builds the candidate layouts this writer handles: three entries with ImGearCSMonochrome
		/// and 1, 4 and 8, and one with ImGearCSRGB and 8. It hands them to GZ.U with the page.
		/// WriteHeader and WriteBody later dispatch on the channel count and depth of the match.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool checkPalette)
		{
			ArrayList formats = new ArrayList();
			formats.Add(new EZ(ImGearColorSpaceIDs.ImGearCSMonochrome, 1, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.ImGearCSMonochrome, 4, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.ImGearCSMonochrome, 8, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.ImGearCSRGB, 8, 0, null));
			XY saveInfo = GZ.U(page, formats, saveOptions, checkPalette);
			// When checkPalette is set, a single-channel match with no palette is refused, because
			// WriteHeader would have no colors for the color map.
			if (checkPalette && saveInfo != null && saveInfo.A.Value == ImGearColorSpaceIDs.ImGearCSMonochrome && saveInfo.B.B == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.XGerrorSaveSuperViewerNoColorPalette, "QIB.cs");
			}
			return saveInfo;
		}

		/// <summary>
		/// Creates the empty page for a parsed header and chooses its row decoder. The HAM test
		/// runs first, so a 6- or 8-plane image with HamModeFlag set becomes 8-8-8 RGB rather than
		/// indexed. Otherwise 1 plane gives a 1-bit page, 0 and 2 to 4 give 4-bit, 5 to 8 give
		/// 8-bit, and 24 gives RGB; any other count raises the corrupt-file error.
		/// </summary>
		public override ImGearRasterPage UP(IY header)
		{
			IlbmHeader ilbmHeader = (IlbmHeader)header;
			int[] channelDepths = null;
			ImGearRasterPage page = null;
			ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSUnknown);
			uint planes = ilbmHeader.Bmhd.Planes;
			// A HAM flag with 7 planes, or with 6 or 8 planes missing, falls through to the
			// indexed branches.
			if ((ilbmHeader.Camg.Mode & HamModeFlag) > 0 && (planes == 6 || planes == 8))
			{
				channelDepths = new int[3]
				{
					8,
					8,
					8
				};
				colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSRGB);
				ilbmHeader.ReadRows = ReadRowsHam;
			}
			else if (planes == 1)
			{
				channelDepths = new int[1] { 1 };
				colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSMonochrome);
				ilbmHeader.ReadRows = ReadRows1Bit;
			}
			else if (planes <= 4)
			{
				channelDepths = new int[1] { 4 };
				colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSMonochrome);
				ilbmHeader.ReadRows = ReadRows4Bit;
			}
			else if (planes <= 8)
			{
				channelDepths = new int[1] { 8 };
				colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSMonochrome);
				ilbmHeader.ReadRows = ReadRows8Bit;
			}
			else if (planes == 24)
			{
				channelDepths = new int[3]
				{
					8,
					8,
					8
				};
				colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ImGearCSRGB);
				ilbmHeader.ReadRows = ReadRows24Bit;
			}
			if (channelDepths != null)
			{
				page = new ImGearRasterPage((int)ilbmHeader.Bmhd.Width, (int)ilbmHeader.Bmhd.Height, colorSpace, channelDepths, false);
				// The resolution set by RP carries only the aspect ratio, with no physical units.
				page.DIB.ImageResolution = ilbmHeader.Resolution;
				// AL is assigned in RP only when loadMetadata is true.
				page.Metadata.Child = ilbmHeader.AL;
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserErrorCorrupt, "QIB.cs");
			}
			return page;
		}

		/// <summary>
		/// Accepts the stream only when stream.KB(4L) holds, the first value read is the form or
		/// list id, and one of the next 256 values from stream.LB exceeds 127. A matching id
		/// followed only by smaller values is refused.
		/// </summary>
		public override bool JP(VDB stream)
		{
			bool result = false;
			if (!stream.KB(4L))
			{
				return result;
			}
			// Set before the first id is read, as in RP, WO and EQ.
			stream.BC = ABB.B;
			int chunkId = stream.FC();
			if (chunkId == FormChunkId || chunkId == ListChunkId)
			{
				for (int i = 0; i < 256; i++)
				{
					if (stream.LB() > 127)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parses the container into a new IlbmHeader, using ReadForm or ReadList to select the
		/// body for pageIndex. A first id that is neither form nor list raises the corrupt-file
		/// error, and so does a zero width or height afterwards. With loadMetadata it also builds
		/// an IFF tree (tag 37) of leaves copied from the header fields; UP attaches this tree to
		/// the page.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options)
		{
			// A copy is used because ReadForm and ReadList count it down by reference.
			int remaining = pageIndex;
			stream.BC = ABB.B;
			IlbmHeader header = new IlbmHeader();
			switch (stream.FC())
			{
			case FormChunkId:
				header.ReadForm(stream, ref remaining);
				break;
			case ListChunkId:
				header.ReadList(stream, ref remaining);
				break;
			default:
				ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserErrorCorrupt, "QIB.cs");
				break;
			}
			// The check runs after the walk, so a stream with no bitmap-header chunk also fails
			// here: a default struct has zero width.
			if (header.Bmhd.Width == 0 || header.Bmhd.Height == 0)
			{
				ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserErrorCorrupt, "QIB.cs");
			}
			if (loadMetadata)
			{
				header.AL = new ImGearMetadataTree(ImGearMetadataFormats.XGdataformatIFF, 37);
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 0, header.Bmhd.Width, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 1, header.Bmhd.Height, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 2, header.Bmhd.X, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 3, header.Bmhd.Y, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 4, header.Bmhd.Planes, ImGearNativeDataTypes.XGdatatypeCharacter, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 5, header.Bmhd.Masking, ImGearNativeDataTypes.XGdatatypeCharacter, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 6, header.Bmhd.Compression, ImGearNativeDataTypes.XGdatatypeCharacter, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 11, header.Bmhd.TransparentColor, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 12, header.Bmhd.XAspect, ImGearNativeDataTypes.XGdatatypeCharacter, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 13, header.Bmhd.YAspect, ImGearNativeDataTypes.XGdatatypeCharacter, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 8, header.Bmhd.PageWidth, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 9, header.Bmhd.PageHeight, ImGearNativeDataTypes.IDreal4, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XGdataformatIFF, 10, header.Camg.Mode, ImGearNativeDataTypes.XGdatatypeRGB, true));
			}
			// The pixel aspect is stored as a unitless ratio: aspect bytes 10 and 11 give 10/1 by
			// 11/1. WriteHeader turns a resolution back into such bytes on save.
			header.Resolution.Units = ImGearResolutionUnits.NO_ABS;
			header.Resolution.XNumerator = (int)header.Bmhd.XAspect;
			header.Resolution.YNumerator = (int)header.Bmhd.YAspect;
			header.Resolution.YDenominator = 1;
			header.Resolution.XDenominator = 1;
			return header;
		}

		/// <summary>
		/// This format has no options object.
		/// </summary>
		public override BY PP()
		{
			return null;
		}

		/// <summary>
		/// Counts pages with the same walk used for loading. The countdown starts at 32767 and each
		/// body chunk lowers it by one, so three bodies leave 32764 and the result is 3.
		/// </summary>
		public override int WO(VDB stream, BY options)
		{
			stream.BC = ABB.B;
			IlbmHeader header = new IlbmHeader();
			// A countdown this large never reaches 0 in normal files, so no DataOffset is
			// recorded, which counting does not need.
			int remaining = 32767;
			switch (stream.FC())
			{
			case FormChunkId:
				header.ReadForm(stream, ref remaining);
				break;
			case ListChunkId:
				header.ReadList(stream, ref remaining);
				break;
			default:
				ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserErrorCorrupt, "QIB.cs");
				break;
			}
			return 32767 - remaining;
		}

		/// <summary>
		/// Dispatches on the same channel count and depth as WriteHeader, so the rows always match
		/// the plane count written in the header. A layout that neither handles writes no rows.
		/// </summary>
		private void WriteBody(IlbmHeader header, ImGearRasterPage page, VDB stream, XY saveInfo, ImGearCompressions compression)
		{
			if (saveInfo.C.Length == 1)
			{
				switch (saveInfo.C[0])
				{
				case 1:
					WriteRows1Bit(page, stream, saveInfo, compression);
					break;
				case 4:
					WriteRows4Bit(page, stream, saveInfo, compression);
					break;
				case 8:
					WriteRows8Bit(page, stream, saveInfo, compression);
					break;
				}
			}
			else if (saveInfo.C.Length == 3)
			{
				WriteRows24Bit(page, stream, saveInfo, compression);
			}
		}

		/// <summary>
		/// Saves one page. The header is written first with a zero body size, then the plane rows,
		/// and finally both size fields are written at the offsets WriteHeader recorded. For a 16
		/// by 2 one-plane image without RLE, each row is 2 bytes, so bodySize is 4 and the form
		/// size becomes 66 + 4 = 70.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions saveOptions, BY options)
		{
			using (XY saveInfo = base.GQ(page, options, compression, saveOptions))
			{
				if (saveInfo == null)
				{
					// A null saveInfo raises XGerrorBrowserParamMismatch carrying the compression
					// value.
					ImGearException.ThrowError(ImGearErrorCodes.XGerrorBrowserParamMismatch, "QIB.cs", 37, (int)compression);
				}
				stream.BC = ABB.B;
				long formSizeOffset = 0L;
				long bodySizeOffset = 0L;
				int bodySize = 0;
				IlbmHeader header = new IlbmHeader(page);
				header.WriteHeader(page, compression, saveInfo, stream, ref formSizeOffset, ref bodySizeOffset);
				WriteBody(header, page, stream, saveInfo, compression);
				// Subtracting 4 removes the body size field itself, which starts at
				// bodySizeOffset.
				bodySize = (int)(stream.GB - bodySizeOffset - 4);
				// FormSize already counts everything up to the body data, so adding the body
				// length gives the complete form size.
				header.FormSize += (uint)bodySize;
				stream.OB(formSizeOffset, RDB.Begin);
				stream.IB(header.FormSize);
				stream.OB(bodySizeOffset, RDB.Begin);
				stream.IB(bodySize);
			}
		}

		private void InitializeOptions()
		{
		}

		private void InitializeFormatInfo()
		{
			A = ImGearFormats.XGiffIFF;
			B = "IFF";
			C = "Amiga Graphical Data";
			D = "*.IFF";
		}

		/// <summary>
		/// Row length in bytes, rounded up to a multiple of 4. Width 10 at 1 bit gives (10 + 31)
		/// &amp; -32 = 32 bits, which is 4 bytes. Width 10 at 24 bits gives 271 &amp; -32 = 256
		/// bits, which is 32 bytes.
		/// </summary>
		private static int RowBytes(int width, int bitDepth)
		{
			return (width * bitDepth + 31 & -32) >> 3;
		}

		/// <summary>
		/// Single-plane rows: each image row is one plane row of planeRowBytes. It is run through
		/// the RLE decoder when Compression is 1 and read raw otherwise, then converted through
		/// GDB.R and GDB.P into dib.D[y].
		/// </summary>
		private void ReadRows1Bit(ImGearRasterPage page, VDB stream, IlbmHeader header)
		{
			KBB dib = (KBB)((ImGearPage)page).DIB;
			// Plane rows are padded to 16-bit words as ((width + 15) >> 4) << 1, so width 10 gives
			// 2 bytes and width 17 gives 4. The other readers and writers use the same width;
			// ReadRows24Bit computes it another way.
			int planeRowBytes = header.Bmhd.Width + 15 >> 4 << 1;
			byte[] row = new byte[RowBytes(dib.Width, 1)];
			IlbmRleDecoder decoder = new IlbmRleDecoder();
			int[] bits = GDB.O(dib.Width);
			for (int y = 0; y < dib.Height; y++)
			{
				if (header.Bmhd.Compression == 1)
				{
					decoder.DB(stream, row, 0, planeRowBytes);
				}
				else
				{
					row = stream.LC(planeRowBytes);
				}
				GDB.R(row, 0, bits, dib.Width);
				dib.D[y] = GDB.P(bits);
			}
		}

		/// <summary>
		/// Reads up to four planes into 4-bit packed pixels, two per byte with the left pixel in
		/// the high nibble. Each plane byte column is consumed two bits at a time. Plane p supplies
		/// bit p of each nibble, so plane 0 is the least significant bit, and fewer than four
		/// planes leave the upper nibble bits clear.
		/// </summary>
		private void ReadRows4Bit(ImGearRasterPage page, VDB stream, IlbmHeader header)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			int rowBytes = RowBytes(width, dib.BitDepth);
			int planeRowBytes = header.Bmhd.Width + 15 >> 4 << 1;
			int planes = header.Bmhd.Planes;
			byte[] planeBytes = new byte[planes];
			byte[] planeData = new byte[planes * planeRowBytes];
			byte[] packed = new byte[rowBytes];
			IlbmRleDecoder decoder = new IlbmRleDecoder();
			for (int y = 0; y < dib.Height; y++)
			{
				if (header.Bmhd.Compression == 1)
				{
					decoder.DB(stream, planeData, 0, planes * planeRowBytes);
				}
				else
				{
					planeData = stream.LC(planes * planeRowBytes);
				}
				for (int p = 0; p < planes; p++)
				{
					// Loads the first byte column of each plane; the loop below loads the next
					// column after every 8 bits.
					planeBytes[p] = planeData[p * planeRowBytes];
				}
				int bit = 0;
				int x = 0;
				int column = 0;
				int target = 0;
				while (x < width)
				{
					// Eight bits make four output bytes; after them every plane moves to its next
					// byte column.
					if (bit == 8)
					{
						bit = 0;
						column++;
						for (int p = 0; p < planes; p++)
						{
							planeBytes[p] = planeData[column + p * planeRowBytes];
						}
					}
					packed[target] = 0;
					for (int p = 0; p < planes; p++)
					{
						// For planeBytes[p] = 0x80 at bit 0, MoveBit puts that bit at position p +
						// 4. With p = 1 the left pixel gets 0x20, while the right pixel reads the
						// next bit, which is 0.
						packed[target] |= (byte)(MoveBit(planeBytes[p], bit, p + 4) | MoveBit(planeBytes[p], bit + 1, p));
					}
					// Pixels advance two at a time, so an odd width still computes a last low
					// nibble from a padding bit.
					x += 2;
					target++;
					bit += 2;
				}
				ImGearArrayRef raster = dib.GetRaster(y);
				GDB.EB(packed, 0, (byte[])raster.Content, raster.Offset, dib.Width);
			}
		}

		/// <summary>
		/// Takes bit number bit, counted from the most significant end (0 is mask 0x80), and
		/// returns it as 0 or 1 shifted left by shift. Example: MoveBit(0x40, 1, 4) masks 0x40,
		/// shifts right by 6 to get 1, then shifts left by 4 to get 0x10.
		/// </summary>
		private byte MoveBit(byte value, int bit, int shift)
		{
			return (byte)((value & (128 >> bit)) >> 7 - bit << shift);
		}

		/// <summary>
		/// Reads up to eight planes into one index byte per pixel, with plane p supplying bit p,
		/// read from the most significant bit of each plane byte. planeBytes always has 8 slots but
		/// only the first planes slots are loaded. With 5 planes, bits 5 to 7 stay 0 from
		/// allocation.
		/// </summary>
		private void ReadRows8Bit(ImGearRasterPage page, VDB stream, IlbmHeader header)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			byte[] planeBytes = new byte[8];
			int planeRowBytes = header.Bmhd.Width + 15 >> 4 << 1;
			int planes = header.Bmhd.Planes;
			int planeDataSize = planeRowBytes * planes;
			byte[] planeData = new byte[planeDataSize];
			IlbmRleDecoder decoder = new IlbmRleDecoder();
			for (int y = 0; y < dib.Height; y++)
			{
				if (header.Bmhd.Compression == 1)
				{
					decoder.DB(stream, planeData, 0, planeDataSize);
				}
				else
				{
					planeData = stream.LC(planeDataSize);
				}
				ImGearArrayRef raster = dib.GetRaster(y);
				byte[] target = (byte[])raster.Content;
				int p = 0;
				int index = 0;
				// Loads the first byte column of every plane; each plane row starts planeRowBytes
				// after the previous one.
				for (; p < planes; index += planeRowBytes)
				{
					planeBytes[p] = planeData[index];
					p++;
				}
				int x = 0;
				int bit = 0;
				int column = 0;
				while (x < width)
				{
					if (bit == 8)
					{
						column++;
						int planeOffset = 0;
						for (int l = 0; l < planes; l++)
						{
							planeBytes[l] = planeData[column + planeOffset];
							planeOffset += planeRowBytes;
						}
						bit = 0;
					}
					// If bit 0 is set only in planes 0 and 3, the pixel becomes 0x01 | 0x08 = 9.
					target[raster.Offset + x] = (byte)(MoveBit(planeBytes[0], bit, 0) | MoveBit(planeBytes[1], bit, 1) | MoveBit(planeBytes[2], bit, 2) | MoveBit(planeBytes[3], bit, 3) | MoveBit(planeBytes[4], bit, 4) | MoveBit(planeBytes[5], bit, 5) | MoveBit(planeBytes[6], bit, 6) | MoveBit(planeBytes[7], bit, 7));
					x++;
					bit++;
				}
			}
		}

		/// <summary>
		/// Decodes 6- or 8-plane hold-and-modify rows into 24-bit RGB. The top two planes give each
		/// pixel a 2-bit control and the others give a value. Control 0 looks the value up in
		/// dib.Palette. Controls 1, 2 and 3 copy the previous pixel and replace one component with
		/// the value scaled to 8 bits.
		/// </summary>
		private void ReadRowsHam(ImGearRasterPage page, VDB stream, IlbmHeader header)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			int planeRowBytes = header.Bmhd.Width + 15 >> 4 << 1;
			int planes = header.Bmhd.Planes;
			int planeDataSize = planeRowBytes * planes;
			int rowBytes = RowBytes(width, dib.BitDepth);
			byte[] planeBytes = new byte[planes];
			byte[] planeData = new byte[planeDataSize];
			IlbmRleDecoder decoder = new IlbmRleDecoder();
			for (int y = 0; y < dib.Height; y++)
			{
				if (header.Bmhd.Compression == 1)
				{
					decoder.DB(stream, planeData, 0, planeDataSize);
				}
				else
				{
					planeData = stream.LC(planeDataSize);
				}
				int p = 0;
				int index = 0;
				for (; p < planes; index += planeRowBytes)
				{
					planeBytes[p] = planeData[index];
					p++;
				}
				ImGearArrayRef raster = dib.GetRaster(y);
				byte[] target = (byte[])raster.Content;
				int position = raster.Offset;
				int bit = 0;
				int column = 0;
				for (int x = 0; x < width; x++, bit++)
				{
					if (bit == 8)
					{
						bit = 0;
						column++;
						p = 0;
						for (index = 0; p < planes; index += planeRowBytes)
						{
							planeBytes[p] = planeData[column + index];
							p++;
						}
					}
					byte control;
					// The first pixel of each row has no previous pixel to copy from, so it always
					// uses the palette.
					if (x == 0)
					{
						control = 0;
					}
					else
					{
						// Plane 6 (plane 4 with 6 planes) gives control bit 1, and plane 7 (plane
						// 5) gives bit 0.
						control = (planes == 8) ? (byte)(MoveBit(planeBytes[6], bit, 1) | MoveBit(planeBytes[7], bit, 0)) : (byte)(MoveBit(planeBytes[4], bit, 1) | MoveBit(planeBytes[5], bit, 0));
					}
					// The low four planes form the value, and 8-plane data adds planes 4 and 5 for
					// 6 bits. The value therefore runs 0 to 15 or 0 to 63, and the palette lookup
					// uses it directly as an index.
					byte color = (byte)(MoveBit(planeBytes[0], bit, 0) | MoveBit(planeBytes[1], bit, 1) | MoveBit(planeBytes[2], bit, 2) | MoveBit(planeBytes[3], bit, 3));
					if (planes == 8)
					{
						color |= (byte)(MoveBit(planeBytes[4], bit, 4) | MoveBit(planeBytes[5], bit, 5));
					}
					// While decoding, each triple is held blue, green, red, the order the palette
					// case writes. So control 1 sets the third byte (red), 2 the first (blue) and
					// 3 the second (green). position - 3 is the same byte of the previous pixel.
					switch (control)
					{
					case 1:
						target[position] = target[position - 3];
						position++;
						target[position] = target[position - 3];
						position++;
						// Scaling to 8 bits repeats the high bits in the low ones: a 6-bit 63
						// gives 252 | 3 = 255, and a 4-bit 8 gives 0x88.
						target[position] = (byte)((planes == 8) ? ((color << 2) | (color >> 4)) : ((color << 4) | color));
						position++;
						break;
					case 2:
						target[position] = (byte)((planes == 8) ? ((color << 2) | (color >> 4)) : ((color << 4) | color));
						position++;
						target[position] = target[position - 3];
						position++;
						target[position] = target[position - 3];
						position++;
						break;
					case 3:
						target[position] = target[position - 3];
						position++;
						target[position] = (byte)((planes == 8) ? ((color << 2) | (color >> 4)) : ((color << 4) | color));
						position++;
						target[position] = target[position - 3];
						position++;
						break;
					default:
						target[position] = dib.Palette[color].Blue;
						position++;
						target[position] = dib.Palette[color].Green;
						position++;
						target[position] = dib.Palette[color].Red;
						position++;
						break;
					}
				}
				// Swaps the first and third byte of every triple across the padded row, turning
				// blue-green-red into red-green-blue.
				for (int i = 0; i < rowBytes; i += 3)
				{
					byte swap = target[raster.Offset + i];
					target[raster.Offset + i] = target[raster.Offset + i + 2];
					target[raster.Offset + i + 2] = swap;
				}
			}
		}

		/// <summary>
		/// Decodes 24 planes eight pixels at a time. For each plane byte column, the byte at that
		/// column in all 24 planes is gathered, and Unpack24BitPlanes spreads them over 24 output
		/// bytes. The byte order of each triple is then reversed on the copy into the raster.
		/// </summary>
		private void ReadRows24Bit(ImGearRasterPage page, VDB stream, IlbmHeader header)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			// Gives the same even plane row width as the other readers, computed as whole bytes
			// and then rounded up to even: width 17 gives 3, then 4.
			int planeRowBytes = (width + 7) / 8;
			planeRowBytes += planeRowBytes % 2;
			int planes = header.Bmhd.Planes;
			int planeDataSize = planeRowBytes * planes;
			int rowBytes = RowBytes(width, dib.BitDepth);
			// pixels is sized in whole groups of 24 so the last partial group fits. Width 10 gives
			// RowBytes 32 and a 48-byte buffer for (10 + 7) / 8 = 2 groups.
			int bufferSize = (rowBytes + 23) / 24 * 24;
			byte[] planeBytes = new byte[24];
			byte[] planeData = new byte[planeDataSize];
			byte[] pixels = new byte[bufferSize];
			IlbmRleDecoder decoder = new IlbmRleDecoder();
			for (int y = 0; y < dib.Height; y++)
			{
				if (header.Bmhd.Compression == 1)
				{
					decoder.DB(stream, planeData, 0, planeDataSize);
				}
				else
				{
					planeData = stream.LC(planeDataSize);
				}
				// Unpack24BitPlanes only ORs bits into pixels, so any bits present when a row
				// starts would merge into that row's result.
				RAB.O(pixels, 0);
				int j = 0;
				int index = 0;
				int column = 0;
				int target = 0;
				while (j < (width + 7) / 8)
				{
					int p = 0;
					index = 0;
					while (p < 24)
					{
						planeBytes[p] = planeData[column + index];
						p++;
						index += planeRowBytes;
					}
					Unpack24BitPlanes(planeBytes, pixels, target);
					j++;
					column++;
					target += 24;
				}
				ImGearArrayRef raster = dib.GetRaster(y);
				byte[] content = (byte[])raster.Content;
				j = 0;
				while (j < width * 3)
				{
					// Planes 0 to 7 land in pixels[j + 2], so they become the first byte of each
					// raster triple; planes 8 to 15 become the second and planes 16 to 23 the
					// third.
					content[raster.Offset + j] = pixels[j + 2];
					content[raster.Offset + j + 1] = pixels[j + 1];
					content[raster.Offset + j + 2] = pixels[j];
					j += 3;
				}
			}
		}

		/// <summary>
		/// Scatters one byte from each of 24 planes over 8 pixels of 3 bytes, starting at offset.
		/// Pixel i takes bit 7 - i of every plane byte. Planes 0 to 7 build byte offset + 3i + 2
		/// (plane k gives bit k), planes 8 to 15 build byte + 1, and planes 16 to 23 build byte +
		/// 0. Example: planes[9] = 0x80 sets bit 1 of pixels[offset + 1].
		/// </summary>
		private void Unpack24BitPlanes(byte[] planes, byte[] pixels, int offset)
		{
			byte bits = planes[0];
			pixels[offset + 2] |= (byte)(bits >> 7);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 6);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) >> 5);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) >> 4);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) >> 3);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) >> 2);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) >> 1);
			pixels[offset + 21 + 2] |= (byte)(bits & 1);
			bits = planes[1];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 6);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 5);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) >> 4);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) >> 3);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) >> 2);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) >> 1);
			pixels[offset + 18 + 2] |= (byte)(bits & 2);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 1);
			bits = planes[2];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 5);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 4);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) >> 3);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) >> 2);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) >> 1);
			pixels[offset + 15 + 2] |= (byte)(bits & 4);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 1);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 2);
			bits = planes[3];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 4);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 3);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) >> 2);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) >> 1);
			pixels[offset + 12 + 2] |= (byte)(bits & 8);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) << 1);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 2);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 3);
			bits = planes[4];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 3);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 2);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) >> 1);
			pixels[offset + 9 + 2] |= (byte)(bits & 0x10);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) << 1);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) << 2);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 3);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 4);
			bits = planes[5];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 2);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) >> 1);
			pixels[offset + 6 + 2] |= (byte)(bits & 0x20);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) << 1);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) << 2);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) << 3);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 4);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 5);
			bits = planes[6];
			pixels[offset + 2] |= (byte)((bits & 0x80) >> 1);
			pixels[offset + 3 + 2] |= (byte)(bits & 0x40);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) << 1);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) << 2);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) << 3);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) << 4);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 5);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 6);
			bits = planes[7];
			pixels[offset + 2] |= (byte)(bits & 0x80);
			pixels[offset + 3 + 2] |= (byte)((bits & 0x40) << 1);
			pixels[offset + 6 + 2] |= (byte)((bits & 0x20) << 2);
			pixels[offset + 9 + 2] |= (byte)((bits & 0x10) << 3);
			pixels[offset + 12 + 2] |= (byte)((bits & 8) << 4);
			pixels[offset + 15 + 2] |= (byte)((bits & 4) << 5);
			pixels[offset + 18 + 2] |= (byte)((bits & 2) << 6);
			pixels[offset + 21 + 2] |= (byte)((bits & 1) << 7);
			bits = planes[8];
			pixels[offset + 1] |= (byte)(bits >> 7);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 6);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) >> 5);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) >> 4);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) >> 3);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) >> 2);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) >> 1);
			pixels[offset + 21 + 1] |= (byte)(bits & 1);
			bits = planes[9];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 6);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 5);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) >> 4);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) >> 3);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) >> 2);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) >> 1);
			pixels[offset + 18 + 1] |= (byte)(bits & 2);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 1);
			bits = planes[10];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 5);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 4);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) >> 3);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) >> 2);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) >> 1);
			pixels[offset + 15 + 1] |= (byte)(bits & 4);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 1);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 2);
			bits = planes[11];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 4);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 3);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) >> 2);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) >> 1);
			pixels[offset + 12 + 1] |= (byte)(bits & 8);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) << 1);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 2);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 3);
			bits = planes[12];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 3);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 2);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) >> 1);
			pixels[offset + 9 + 1] |= (byte)(bits & 0x10);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) << 1);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) << 2);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 3);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 4);
			bits = planes[13];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 2);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) >> 1);
			pixels[offset + 6 + 1] |= (byte)(bits & 0x20);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) << 1);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) << 2);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) << 3);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 4);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 5);
			bits = planes[14];
			pixels[offset + 1] |= (byte)((bits & 0x80) >> 1);
			pixels[offset + 3 + 1] |= (byte)(bits & 0x40);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) << 1);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) << 2);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) << 3);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) << 4);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 5);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 6);
			bits = planes[15];
			pixels[offset + 1] |= (byte)(bits & 0x80);
			pixels[offset + 3 + 1] |= (byte)((bits & 0x40) << 1);
			pixels[offset + 6 + 1] |= (byte)((bits & 0x20) << 2);
			pixels[offset + 9 + 1] |= (byte)((bits & 0x10) << 3);
			pixels[offset + 12 + 1] |= (byte)((bits & 8) << 4);
			pixels[offset + 15 + 1] |= (byte)((bits & 4) << 5);
			pixels[offset + 18 + 1] |= (byte)((bits & 2) << 6);
			pixels[offset + 21 + 1] |= (byte)((bits & 1) << 7);
			bits = planes[16];
			pixels[offset] |= (byte)(bits >> 7);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 6);
			pixels[offset + 6] |= (byte)((bits & 0x20) >> 5);
			pixels[offset + 9] |= (byte)((bits & 0x10) >> 4);
			pixels[offset + 12] |= (byte)((bits & 8) >> 3);
			pixels[offset + 15] |= (byte)((bits & 4) >> 2);
			pixels[offset + 18] |= (byte)((bits & 2) >> 1);
			pixels[offset + 21] |= (byte)(bits & 1);
			bits = planes[17];
			pixels[offset] |= (byte)((bits & 0x80) >> 6);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 5);
			pixels[offset + 6] |= (byte)((bits & 0x20) >> 4);
			pixels[offset + 9] |= (byte)((bits & 0x10) >> 3);
			pixels[offset + 12] |= (byte)((bits & 8) >> 2);
			pixels[offset + 15] |= (byte)((bits & 4) >> 1);
			pixels[offset + 18] |= (byte)(bits & 2);
			pixels[offset + 21] |= (byte)((bits & 1) << 1);
			bits = planes[18];
			pixels[offset] |= (byte)((bits & 0x80) >> 5);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 4);
			pixels[offset + 6] |= (byte)((bits & 0x20) >> 3);
			pixels[offset + 9] |= (byte)((bits & 0x10) >> 2);
			pixels[offset + 12] |= (byte)((bits & 8) >> 1);
			pixels[offset + 15] |= (byte)(bits & 4);
			pixels[offset + 18] |= (byte)((bits & 2) << 1);
			pixels[offset + 21] |= (byte)((bits & 1) << 2);
			bits = planes[19];
			pixels[offset] |= (byte)((bits & 0x80) >> 4);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 3);
			pixels[offset + 6] |= (byte)((bits & 0x20) >> 2);
			pixels[offset + 9] |= (byte)((bits & 0x10) >> 1);
			pixels[offset + 12] |= (byte)(bits & 8);
			pixels[offset + 15] |= (byte)((bits & 4) << 1);
			pixels[offset + 18] |= (byte)((bits & 2) << 2);
			pixels[offset + 21] |= (byte)((bits & 1) << 3);
			bits = planes[20];
			pixels[offset] |= (byte)((bits & 0x80) >> 3);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 2);
			pixels[offset + 6] |= (byte)((bits & 0x20) >> 1);
			pixels[offset + 9] |= (byte)(bits & 0x10);
			pixels[offset + 12] |= (byte)((bits & 8) << 1);
			pixels[offset + 15] |= (byte)((bits & 4) << 2);
			pixels[offset + 18] |= (byte)((bits & 2) << 3);
			pixels[offset + 21] |= (byte)((bits & 1) << 4);
			bits = planes[21];
			pixels[offset] |= (byte)((bits & 0x80) >> 2);
			pixels[offset + 3] |= (byte)((bits & 0x40) >> 1);
			pixels[offset + 6] |= (byte)(bits & 0x20);
			pixels[offset + 9] |= (byte)((bits & 0x10) << 1);
			pixels[offset + 12] |= (byte)((bits & 8) << 2);
			pixels[offset + 15] |= (byte)((bits & 4) << 3);
			pixels[offset + 18] |= (byte)((bits & 2) << 4);
			pixels[offset + 21] |= (byte)((bits & 1) << 5);
			bits = planes[22];
			pixels[offset] |= (byte)((bits & 0x80) >> 1);
			pixels[offset + 3] |= (byte)(bits & 0x40);
			pixels[offset + 6] |= (byte)((bits & 0x20) << 1);
			pixels[offset + 9] |= (byte)((bits & 0x10) << 2);
			pixels[offset + 12] |= (byte)((bits & 8) << 3);
			pixels[offset + 15] |= (byte)((bits & 4) << 4);
			pixels[offset + 18] |= (byte)((bits & 2) << 5);
			pixels[offset + 21] |= (byte)((bits & 1) << 6);
			bits = planes[23];
			pixels[offset] |= (byte)(bits & 0x80);
			pixels[offset + 3] |= (byte)((bits & 0x40) << 1);
			pixels[offset + 6] |= (byte)((bits & 0x20) << 2);
			pixels[offset + 9] |= (byte)((bits & 0x10) << 3);
			pixels[offset + 12] |= (byte)((bits & 8) << 4);
			pixels[offset + 15] |= (byte)((bits & 4) << 5);
			pixels[offset + 18] |= (byte)((bits & 2) << 6);
			pixels[offset + 21] |= (byte)((bits & 1) << 7);
		}

		/// <summary>
		/// Passes Body.DataOffset with RDB.Begin to stream.OB, then runs the decoder chosen by UP.
		/// If UP has not run on this header, ReadRows is null and invoking it throws
		/// NullReferenceException.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY header)
		{
			IlbmHeader ilbmHeader = (IlbmHeader)header;
			stream.OB(ilbmHeader.Body.DataOffset, RDB.Begin);
			ilbmHeader.ReadRows(page, stream, ilbmHeader);
		}

		/// <summary>
		/// Writes rows plane rows of rowLength bytes, stored one after another in data. With RLE
		/// each plane row is encoded on its own, starting at i * rowLength, so a run never crosses
		/// into another plane. Otherwise the first length bytes are written as they are.
		/// </summary>
		private void WritePlaneData(VDB stream, byte[] data, int length, int rows, int rowLength, ImGearCompressions compression)
		{
			if (compression == ImGearCompressions.RLE)
			{
				IlbmRleEncoder encoder = new IlbmRleEncoder();
				for (int i = 0; i < rows; i++)
				{
					// encoder.P receives the slice for plane row i only.
					encoder.P(stream, data, i * rowLength, rowLength);
				}
			}
			else
			{
				stream.IB(data, 0, length);
			}
		}

		/// <summary>
		/// Writes one plane row per image row. The row converted by GDB.S spans RowBytes, a
		/// multiple of 4, but only its first planeRowBytes, a multiple of 2, go to the file: width
		/// 10 gives 4 and 2.
		/// </summary>
		private void WriteRows1Bit(ImGearRasterPage page, VDB stream, XY saveInfo, ImGearCompressions compression)
		{
			int rowBytes = RowBytes(page.DIB.Width, saveInfo.C[0]);
			int planeRowBytes = page.DIB.Width + 15 >> 4 << 1;
			byte[] row = new byte[rowBytes];
			for (int y = 0; y < page.DIB.Height; y++)
			{
				ImGearArrayRef raster = saveInfo.K(page.DIB, y, saveInfo);
				GDB.S((int[])raster.Content, row, raster.Offset, rowBytes);
				WritePlaneData(stream, row, planeRowBytes, 1, planeRowBytes, compression);
			}
		}

		/// <summary>
		/// Inverse of ReadRows4Bit. Each packed byte holds two pixels, high nibble first. Bit p of
		/// the high nibble goes to plane p at position 7 - bit, and bit p of the low nibble goes to
		/// position 7 - bit - 1. After four source bytes (bit reaches 6), one byte per plane is
		/// stored at column and the four accumulators are cleared.
		/// </summary>
		private void WriteRows4Bit(ImGearRasterPage page, VDB stream, XY saveInfo, ImGearCompressions compression)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			int planeRowBytes = width + 15 >> 4 << 1;
			int rowBytes = RowBytes(page.DIB.Width, saveInfo.C[0]);
			int planeDataSize = planeRowBytes * 4;
			byte[] planeData = new byte[planeDataSize];
			byte[] packed = new byte[rowBytes];
			byte[] planeBytes = new byte[4];
			for (int y = 0; y < dib.Height; y++)
			{
				ImGearArrayRef raster = saveInfo.K(page.DIB, y, saveInfo);
				GDB.FB((byte[])raster.Content, raster.Offset, packed, rowBytes, dib.Width);
				int column = 0;
				// The accumulators are only ORed into, so they have to be clear at the start of
				// each row and after each store.
				RAB.O(planeBytes, 0);
				int x = 0;
				int bit = 0;
				int source = 0;
				while (x < width)
				{
					// MoveBit index 3 is mask 0x10, bit 0 of the high nibble; index 7 is mask
					// 0x01, bit 0 of the low nibble. Together they feed plane 0.
					planeBytes[0] |= (byte)(MoveBit(packed[source], 3, 7 - bit) | MoveBit(packed[source], 7, 7 - bit - 1));
					planeBytes[1] |= (byte)(MoveBit(packed[source], 2, 7 - bit) | MoveBit(packed[source], 6, 7 - bit - 1));
					planeBytes[2] |= (byte)(MoveBit(packed[source], 1, 7 - bit) | MoveBit(packed[source], 5, 7 - bit - 1));
					planeBytes[3] |= (byte)(MoveBit(packed[source], 0, 7 - bit) | MoveBit(packed[source], 4, 7 - bit - 1));
					if (bit == 6)
					{
						bit = 0;
						planeData[column] = planeBytes[0];
						planeData[column + planeRowBytes] = planeBytes[1];
						planeData[column + 2 * planeRowBytes] = planeBytes[2];
						planeData[column + 3 * planeRowBytes] = planeBytes[3];
						column++;
						planeBytes[0] = (planeBytes[1] = (planeBytes[2] = (planeBytes[3] = 0)));
					}
					else
					{
						bit += 2;
					}
					x += 2;
					source++;
				}
				// Stores a partial column when width is not a multiple of 8. Width 10 uses five
				// source bytes: four fill column 0, and the fifth sets the top two bits of column
				// 1.
				if (bit != 0)
				{
					planeData[column] = planeBytes[0];
					planeData[column + planeRowBytes] = planeBytes[1];
					planeData[column + 2 * planeRowBytes] = planeBytes[2];
					planeData[column + 3 * planeRowBytes] = planeBytes[3];
				}
				WritePlaneData(stream, planeData, planeDataSize, 4, planeRowBytes, compression);
			}
		}

		/// <summary>
		/// Inverse of ReadRows8Bit. Bit p of each index byte goes to plane p, eight pixels per
		/// plane byte, with the first pixel in the most significant bit. MoveBit index 7 is mask
		/// 0x01, so plane 0 gets the lowest index bit. All 8 planes are written whatever the
		/// palette size.
		/// </summary>
		private void WriteRows8Bit(ImGearRasterPage page, VDB stream, XY saveInfo, ImGearCompressions compression)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			int planeRowBytes = width + 15 >> 4 << 1;
			byte[] planeBytes = new byte[8];
			int planeDataSize = planeRowBytes * 8;
			byte[] planeData = new byte[planeDataSize];
			for (int y = 0; y < dib.Height; y++)
			{
				ImGearArrayRef raster = saveInfo.K(page.DIB, y, saveInfo);
				byte[] source = (byte[])raster.Content;
				int column = 0;
				RAB.O(planeBytes, 0);
				int x = 0;
				int bit = 0;
				int index = raster.Offset;
				while (x < width)
				{
					planeBytes[0] |= MoveBit(source[index], 7, 7 - bit);
					planeBytes[1] |= MoveBit(source[index], 6, 7 - bit);
					planeBytes[2] |= MoveBit(source[index], 5, 7 - bit);
					planeBytes[3] |= MoveBit(source[index], 4, 7 - bit);
					planeBytes[4] |= MoveBit(source[index], 3, 7 - bit);
					planeBytes[5] |= MoveBit(source[index], 2, 7 - bit);
					planeBytes[6] |= MoveBit(source[index], 1, 7 - bit);
					planeBytes[7] |= MoveBit(source[index], 0, 7 - bit);
					if (bit == 7)
					{
						int target = 0;
						for (int p = 0; p < 8; p++)
						{
							planeData[column + target] = planeBytes[p];
							planeBytes[p] = 0;
							target += planeRowBytes;
						}
						column++;
						bit = 0;
					}
					else
					{
						bit++;
					}
					x++;
					index++;
				}
				// For width 10, the first eight pixels fill column 0, and the last two set bits 7
				// and 6 of column 1, which is stored here.
				if (bit != 0)
				{
					int target = 0;
					for (int p = 0; p < 8; p++)
					{
						planeData[column + target] = planeBytes[p];
						target += planeRowBytes;
					}
				}
				WritePlaneData(stream, planeData, planeDataSize, 8, planeRowBytes, compression);
			}
		}

		/// <summary>
		/// Inverse of Unpack24BitPlanes for the 8 pixels starting at offset. Byte offset + 3i + 2
		/// of pixel i feeds planes 0 to 7, byte + 1 feeds planes 8 to 15, and byte + 0 feeds planes
		/// 16 to 23, each into bit 7 - i. Reads past the end of pixels count as 0, so a final
		/// partial group is padded with clear bits: for width 10 the buffer holds 32 bytes, and
		/// offsets 32 to 47 read as 0.
		/// </summary>
		private void Pack24BitPlanes(byte[] pixels, byte[] planes, int offset)
		{
			byte bits = (byte)((offset + 2 >= pixels.Length) ? 0 : pixels[offset + 2]);
			planes[0] |= (byte)((bits & 1) << 7);
			planes[1] |= (byte)((bits & 2) << 6);
			planes[2] |= (byte)((bits & 4) << 5);
			planes[3] |= (byte)((bits & 8) << 4);
			planes[4] |= (byte)((bits & 0x10) << 3);
			planes[5] |= (byte)((bits & 0x20) << 2);
			planes[6] |= (byte)((bits & 0x40) << 1);
			planes[7] |= (byte)(bits & 0x80);
			bits = (byte)((offset + 1 >= pixels.Length) ? 0 : pixels[offset + 1]);
			planes[8] |= (byte)((bits & 1) << 7);
			planes[9] |= (byte)((bits & 2) << 6);
			planes[10] |= (byte)((bits & 4) << 5);
			planes[11] |= (byte)((bits & 8) << 4);
			planes[12] |= (byte)((bits & 0x10) << 3);
			planes[13] |= (byte)((bits & 0x20) << 2);
			planes[14] |= (byte)((bits & 0x40) << 1);
			planes[15] |= (byte)(bits & 0x80);
			bits = (byte)((offset >= pixels.Length) ? 0 : pixels[offset]);
			planes[16] |= (byte)((bits & 1) << 7);
			planes[17] |= (byte)((bits & 2) << 6);
			planes[18] |= (byte)((bits & 4) << 5);
			planes[19] |= (byte)((bits & 8) << 4);
			planes[20] |= (byte)((bits & 0x10) << 3);
			planes[21] |= (byte)((bits & 0x20) << 2);
			planes[22] |= (byte)((bits & 0x40) << 1);
			planes[23] |= (byte)(bits & 0x80);
			bits = (byte)((offset + 5 >= pixels.Length) ? 0 : pixels[offset + 5]);
			planes[0] |= (byte)((bits & 1) << 6);
			planes[1] |= (byte)((bits & 2) << 5);
			planes[2] |= (byte)((bits & 4) << 4);
			planes[3] |= (byte)((bits & 8) << 3);
			planes[4] |= (byte)((bits & 0x10) << 2);
			planes[5] |= (byte)((bits & 0x20) << 1);
			planes[6] |= (byte)(bits & 0x40);
			planes[7] |= (byte)((bits & 0x80) >> 1);
			bits = (byte)((offset + 4 >= pixels.Length) ? 0 : pixels[offset + 4]);
			planes[8] |= (byte)((bits & 1) << 6);
			planes[9] |= (byte)((bits & 2) << 5);
			planes[10] |= (byte)((bits & 4) << 4);
			planes[11] |= (byte)((bits & 8) << 3);
			planes[12] |= (byte)((bits & 0x10) << 2);
			planes[13] |= (byte)((bits & 0x20) << 1);
			planes[14] |= (byte)(bits & 0x40);
			planes[15] |= (byte)((bits & 0x80) >> 1);
			bits = (byte)((offset + 3 >= pixels.Length) ? 0 : pixels[offset + 3]);
			planes[16] |= (byte)((bits & 1) << 6);
			planes[17] |= (byte)((bits & 2) << 5);
			planes[18] |= (byte)((bits & 4) << 4);
			planes[19] |= (byte)((bits & 8) << 3);
			planes[20] |= (byte)((bits & 0x10) << 2);
			planes[21] |= (byte)((bits & 0x20) << 1);
			planes[22] |= (byte)(bits & 0x40);
			planes[23] |= (byte)((bits & 0x80) >> 1);
			bits = (byte)((offset + 8 >= pixels.Length) ? 0 : pixels[offset + 8]);
			planes[0] |= (byte)((bits & 1) << 5);
			planes[1] |= (byte)((bits & 2) << 4);
			planes[2] |= (byte)((bits & 4) << 3);
			planes[3] |= (byte)((bits & 8) << 2);
			planes[4] |= (byte)((bits & 0x10) << 1);
			planes[5] |= (byte)(bits & 0x20);
			planes[6] |= (byte)((bits & 0x40) >> 1);
			planes[7] |= (byte)((bits & 0x80) >> 2);
			bits = (byte)((offset + 7 >= pixels.Length) ? 0 : pixels[offset + 7]);
			planes[8] |= (byte)((bits & 1) << 5);
			planes[9] |= (byte)((bits & 2) << 4);
			planes[10] |= (byte)((bits & 4) << 3);
			planes[11] |= (byte)((bits & 8) << 2);
			planes[12] |= (byte)((bits & 0x10) << 1);
			planes[13] |= (byte)(bits & 0x20);
			planes[14] |= (byte)((bits & 0x40) >> 1);
			planes[15] |= (byte)((bits & 0x80) >> 2);
			bits = (byte)((offset + 6 >= pixels.Length) ? 0 : pixels[offset + 6]);
			planes[16] |= (byte)((bits & 1) << 5);
			planes[17] |= (byte)((bits & 2) << 4);
			planes[18] |= (byte)((bits & 4) << 3);
			planes[19] |= (byte)((bits & 8) << 2);
			planes[20] |= (byte)((bits & 0x10) << 1);
			planes[21] |= (byte)(bits & 0x20);
			planes[22] |= (byte)((bits & 0x40) >> 1);
			planes[23] |= (byte)((bits & 0x80) >> 2);
			bits = (byte)((offset + 11 >= pixels.Length) ? 0 : pixels[offset + 11]);
			planes[0] |= (byte)((bits & 1) << 4);
			planes[1] |= (byte)((bits & 2) << 3);
			planes[2] |= (byte)((bits & 4) << 2);
			planes[3] |= (byte)((bits & 8) << 1);
			planes[4] |= (byte)(bits & 0x10);
			planes[5] |= (byte)((bits & 0x20) >> 1);
			planes[6] |= (byte)((bits & 0x40) >> 2);
			planes[7] |= (byte)((bits & 0x80) >> 3);
			bits = (byte)((offset + 10 >= pixels.Length) ? 0 : pixels[offset + 10]);
			planes[8] |= (byte)((bits & 1) << 4);
			planes[9] |= (byte)((bits & 2) << 3);
			planes[10] |= (byte)((bits & 4) << 2);
			planes[11] |= (byte)((bits & 8) << 1);
			planes[12] |= (byte)(bits & 0x10);
			planes[13] |= (byte)((bits & 0x20) >> 1);
			planes[14] |= (byte)((bits & 0x40) >> 2);
			planes[15] |= (byte)((bits & 0x80) >> 3);
			bits = (byte)((offset + 9 >= pixels.Length) ? 0 : pixels[offset + 9]);
			planes[16] |= (byte)((bits & 1) << 4);
			planes[17] |= (byte)((bits & 2) << 3);
			planes[18] |= (byte)((bits & 4) << 2);
			planes[19] |= (byte)((bits & 8) << 1);
			planes[20] |= (byte)(bits & 0x10);
			planes[21] |= (byte)((bits & 0x20) >> 1);
			planes[22] |= (byte)((bits & 0x40) >> 2);
			planes[23] |= (byte)((bits & 0x80) >> 3);
			bits = (byte)((offset + 14 >= pixels.Length) ? 0 : pixels[offset + 14]);
			planes[0] |= (byte)((bits & 1) << 3);
			planes[1] |= (byte)((bits & 2) << 2);
			planes[2] |= (byte)((bits & 4) << 1);
			planes[3] |= (byte)(bits & 8);
			planes[4] |= (byte)((bits & 0x10) >> 1);
			planes[5] |= (byte)((bits & 0x20) >> 2);
			planes[6] |= (byte)((bits & 0x40) >> 3);
			planes[7] |= (byte)((bits & 0x80) >> 4);
			bits = (byte)((offset + 13 >= pixels.Length) ? 0 : pixels[offset + 13]);
			planes[8] |= (byte)((bits & 1) << 3);
			planes[9] |= (byte)((bits & 2) << 2);
			planes[10] |= (byte)((bits & 4) << 1);
			planes[11] |= (byte)(bits & 8);
			planes[12] |= (byte)((bits & 0x10) >> 1);
			planes[13] |= (byte)((bits & 0x20) >> 2);
			planes[14] |= (byte)((bits & 0x40) >> 3);
			planes[15] |= (byte)((bits & 0x80) >> 4);
			bits = (byte)((offset + 12 >= pixels.Length) ? 0 : pixels[offset + 12]);
			planes[16] |= (byte)((bits & 1) << 3);
			planes[17] |= (byte)((bits & 2) << 2);
			planes[18] |= (byte)((bits & 4) << 1);
			planes[19] |= (byte)(bits & 8);
			planes[20] |= (byte)((bits & 0x10) >> 1);
			planes[21] |= (byte)((bits & 0x20) >> 2);
			planes[22] |= (byte)((bits & 0x40) >> 3);
			planes[23] |= (byte)((bits & 0x80) >> 4);
			bits = (byte)((offset + 17 >= pixels.Length) ? 0 : pixels[offset + 17]);
			planes[0] |= (byte)((bits & 1) << 2);
			planes[1] |= (byte)((bits & 2) << 1);
			planes[2] |= (byte)(bits & 4);
			planes[3] |= (byte)((bits & 8) >> 1);
			planes[4] |= (byte)((bits & 0x10) >> 2);
			planes[5] |= (byte)((bits & 0x20) >> 3);
			planes[6] |= (byte)((bits & 0x40) >> 4);
			planes[7] |= (byte)((bits & 0x80) >> 5);
			bits = (byte)((offset + 16 >= pixels.Length) ? 0 : pixels[offset + 16]);
			planes[8] |= (byte)((bits & 1) << 2);
			planes[9] |= (byte)((bits & 2) << 1);
			planes[10] |= (byte)(bits & 4);
			planes[11] |= (byte)((bits & 8) >> 1);
			planes[12] |= (byte)((bits & 0x10) >> 2);
			planes[13] |= (byte)((bits & 0x20) >> 3);
			planes[14] |= (byte)((bits & 0x40) >> 4);
			planes[15] |= (byte)((bits & 0x80) >> 5);
			bits = (byte)((offset + 15 >= pixels.Length) ? 0 : pixels[offset + 15]);
			planes[16] |= (byte)((bits & 1) << 2);
			planes[17] |= (byte)((bits & 2) << 1);
			planes[18] |= (byte)(bits & 4);
			planes[19] |= (byte)((bits & 8) >> 1);
			planes[20] |= (byte)((bits & 0x10) >> 2);
			planes[21] |= (byte)((bits & 0x20) >> 3);
			planes[22] |= (byte)((bits & 0x40) >> 4);
			planes[23] |= (byte)((bits & 0x80) >> 5);
			bits = (byte)((offset + 20 >= pixels.Length) ? 0 : pixels[offset + 20]);
			planes[0] |= (byte)((bits & 1) << 1);
			planes[1] |= (byte)(bits & 2);
			planes[2] |= (byte)((bits & 4) >> 1);
			planes[3] |= (byte)((bits & 8) >> 2);
			planes[4] |= (byte)((bits & 0x10) >> 3);
			planes[5] |= (byte)((bits & 0x20) >> 4);
			planes[6] |= (byte)((bits & 0x40) >> 5);
			planes[7] |= (byte)((bits & 0x80) >> 6);
			bits = (byte)((offset + 19 >= pixels.Length) ? 0 : pixels[offset + 19]);
			planes[8] |= (byte)((bits & 1) << 1);
			planes[9] |= (byte)(bits & 2);
			planes[10] |= (byte)((bits & 4) >> 1);
			planes[11] |= (byte)((bits & 8) >> 2);
			planes[12] |= (byte)((bits & 0x10) >> 3);
			planes[13] |= (byte)((bits & 0x20) >> 4);
			planes[14] |= (byte)((bits & 0x40) >> 5);
			planes[15] |= (byte)((bits & 0x80) >> 6);
			bits = (byte)((offset + 18 >= pixels.Length) ? 0 : pixels[offset + 18]);
			planes[16] |= (byte)((bits & 1) << 1);
			planes[17] |= (byte)(bits & 2);
			planes[18] |= (byte)((bits & 4) >> 1);
			planes[19] |= (byte)((bits & 8) >> 2);
			planes[20] |= (byte)((bits & 0x10) >> 3);
			planes[21] |= (byte)((bits & 0x20) >> 4);
			planes[22] |= (byte)((bits & 0x40) >> 5);
			planes[23] |= (byte)((bits & 0x80) >> 6);
			bits = (byte)((offset + 23 >= pixels.Length) ? 0 : pixels[offset + 23]);
			planes[0] |= (byte)(bits & 1);
			planes[1] |= (byte)((bits & 2) >> 1);
			planes[2] |= (byte)((bits & 4) >> 2);
			planes[3] |= (byte)((bits & 8) >> 3);
			planes[4] |= (byte)((bits & 0x10) >> 4);
			planes[5] |= (byte)((bits & 0x20) >> 5);
			planes[6] |= (byte)((bits & 0x40) >> 6);
			planes[7] |= (byte)((bits & 0x80) >> 7);
			bits = (byte)((offset + 22 >= pixels.Length) ? 0 : pixels[offset + 22]);
			planes[8] |= (byte)(bits & 1);
			planes[9] |= (byte)((bits & 2) >> 1);
			planes[10] |= (byte)((bits & 4) >> 2);
			planes[11] |= (byte)((bits & 8) >> 3);
			planes[12] |= (byte)((bits & 0x10) >> 4);
			planes[13] |= (byte)((bits & 0x20) >> 5);
			planes[14] |= (byte)((bits & 0x40) >> 6);
			planes[15] |= (byte)((bits & 0x80) >> 7);
			bits = (byte)((offset + 21 >= pixels.Length) ? 0 : pixels[offset + 21]);
			planes[16] |= (byte)(bits & 1);
			planes[17] |= (byte)((bits & 2) >> 1);
			planes[18] |= (byte)((bits & 4) >> 2);
			planes[19] |= (byte)((bits & 8) >> 3);
			planes[20] |= (byte)((bits & 0x10) >> 4);
			planes[21] |= (byte)((bits & 0x20) >> 5);
			planes[22] |= (byte)((bits & 0x40) >> 6);
			planes[23] |= (byte)((bits & 0x80) >> 7);
		}

		/// <summary>
		/// Reverses each raster triple into pixels, so raster byte 0 lands in pixels[j + 2] and
		/// feeds planes 0 to 7, matching the order ReadRows24Bit restores. Each group of 8 pixels
		/// then gives one byte per plane at the current column.
		/// </summary>
		private void WriteRows24Bit(ImGearRasterPage page, VDB stream, XY saveInfo, ImGearCompressions compression)
		{
			LBB dib = (LBB)((ImGearPage)page).DIB;
			int width = dib.Width;
			byte[] planeBytes = new byte[24];
			int planeRowBytes = width + 15 >> 4 << 1;
			int planeDataSize = planeRowBytes * 24;
			int rowBytes = RowBytes(width, 24);
			byte[] planeData = new byte[planeDataSize];
			// pixels is RowBytes long, which can be shorter than the groups read from it;
			// Pack24BitPlanes treats the missing bytes as 0.
			byte[] pixels = new byte[rowBytes];
			for (int y = 0; y < dib.Height; y++)
			{
				ImGearArrayRef raster = saveInfo.K(page.DIB, y, saveInfo);
				byte[] source = (byte[])raster.Content;
				int j = 0;
				// Only width * 3 bytes are refreshed per row; any padding bytes after them stay 0
				// from allocation.
				for (; j < width * 3; j += 3)
				{
					pixels[j] = source[raster.Offset + j + 2];
					pixels[j + 1] = source[raster.Offset + j + 1];
					pixels[j + 2] = source[raster.Offset + j];
				}
				int column = 0;
				RAB.O(planeBytes, 0);
				j = 0;
				int offset = 0;
				while (j < (width + 7) / 8)
				{
					Pack24BitPlanes(pixels, planeBytes, offset);
					int p = 0;
					int index = 0;
					while (p < 24)
					{
						planeData[column + index] = planeBytes[p];
						// Each accumulator is cleared right after it is stored, because
						// Pack24BitPlanes only ORs bits in.
						planeBytes[p] = 0;
						p++;
						index += planeRowBytes;
					}
					j++;
					column++;
					offset += 24;
				}
				WritePlaneData(stream, planeData, planeDataSize, 24, planeRowBytes, compression);
			}
		}
	}
}
