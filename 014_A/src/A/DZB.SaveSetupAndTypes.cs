/*
 * Prepares a page for saving in a chunked format and defines the private types that the writer and
 * reader use. GQ lists the color space and bit depth pairs the saver accepts and lets GZ.U choose
 * the image layout. HLB then runs the chunk builders in a fixed order on the chunk list held in
 * VYB.H, and GLB turns GIF or PNG extension metadata into one more chunk. TYB holds one finished
 * chunk with its checksum. CZB reads the data of consecutive chunks of one type back from a stream
 * as one buffered byte run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Security.Permissions;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class DZB : LY
	{
		/// <summary>
		/// Does nothing when metadata is null, when its child is not a metadata tree, or when the
		/// child format is neither GIF nor PNG. Otherwise each direct child that is itself a tree
		/// with the tag for that format (1 for GIF, 1732855412 for PNG) yields one chunk. Several
		/// matching nodes give several chunks, and no match adds nothing.
		/// </summary>
		private static void GLB(DZB.UYB chunks, ImGearMetadataHead metadata)
		{
			if (metadata != null)
			{
				if (metadata.Child != null && metadata.Child is ImGearMetadataTree)
				{
					bool isGif = metadata.Child.Format == ImGearMetadataFormats.FormatGIF;
					bool isPng = metadata.Child.Format == ImGearMetadataFormats.FormatPNG;
					if (isGif || isPng)
					{
						foreach (ImGearMetadataNode node in ((ImGearMetadataTree)metadata.Child).Children)
						{
							if (node is ImGearMetadataTree)
							{
								ImGearMetadataTree tree = (ImGearMetadataTree)node;
								if (isGif && node.Tag == 1)
								{
									// Fields are appended in a fixed order that sets the chunk
									// layout: two BLB fields, two CLB fields, two single bytes
									// from DLB, two ELB fields, then FLB.
									List<byte> gifData = new List<byte>();
									gifData.AddRange(DZB.BLB(tree, ImGearGIFTagIDs.GIFApplicationExtensionIdentifier, GFC.B(9852), false));
									gifData.AddRange(DZB.BLB(tree, ImGearGIFTagIDs.GIFApplicationExtensionAuthCode, GFC.B(9879), false));
									gifData.AddRange(DZB.CLB(tree, ImGearGIFTagIDs.GIFApplicationExtensionData, GFC.B(9904), false));
									gifData.AddRange(DZB.CLB(tree, ImGearGIFTagIDs.GIFCommentExtensionData, GFC.B(9925), false));
									gifData.Add(DZB.DLB(tree, ImGearGIFTagIDs.GIFGraphicControlExtensionPackedFields, GFC.B(9948)));
									gifData.Add(DZB.DLB(tree, ImGearGIFTagIDs.GIFGraphicControlExtensionTransparentColorIndex, GFC.B(9969)));
									gifData.AddRange(DZB.ELB(tree, ImGearGIFTagIDs.GIFPlainTextExtensionForegroundColorIndex, GFC.B(9992)));
									gifData.AddRange(DZB.ELB(tree, ImGearGIFTagIDs.GIFPlainTextExtensionBackgroundColorIndex, GFC.B(10025)));
									gifData.AddRange(DZB.FLB(tree, ImGearGIFTagIDs.GIFPlainTextExtensionData, GFC.B(25812)));
									// Both branches take the chunk type from the same string, and
									// REB receives the list's count as the data length.
									byte[] chunkType = IBB.A(GFC.B(6900));
									DZB.REB(chunks, chunkType, gifData.ToArray(), gifData.Count);
								}
								else if (isPng && node.Tag == 1732855412)
								{
									// Same layout as the GIF branch, filled from the PNG tag IDs.
									List<byte> pngData = new List<byte>();
									pngData.AddRange(DZB.BLB(tree, ImGearPNGTagIDs.PNGApplicationExtensionIdentifier, GFC.B(9852), false));
									pngData.AddRange(DZB.BLB(tree, ImGearPNGTagIDs.PNGApplicationExtensionAuthCode, GFC.B(9879), false));
									pngData.AddRange(DZB.CLB(tree, ImGearPNGTagIDs.PNGApplicationExtensionData, GFC.B(9904), false));
									pngData.AddRange(DZB.CLB(tree, ImGearPNGTagIDs.PNGCommentExtensionData, GFC.B(9925), false));
									pngData.Add(DZB.DLB(tree, ImGearPNGTagIDs.PNGGraphicControlExtensionPackedFields, GFC.B(9948)));
									pngData.Add(DZB.DLB(tree, ImGearPNGTagIDs.PNGGraphicControlExtensionTransparentColorIndex, GFC.B(9969)));
									pngData.AddRange(DZB.ELB(tree, ImGearPNGTagIDs.PNGPlainTextExtensionForegroundColorIndex, GFC.B(9992)));
									pngData.AddRange(DZB.ELB(tree, ImGearPNGTagIDs.PNGPlainTextExtensionBackgroundColorIndex, GFC.B(10025)));
									pngData.AddRange(DZB.FLB(tree, ImGearPNGTagIDs.PNGPlainTextExtensionData, GFC.B(25812)));
									byte[] chunkType = IBB.A(GFC.B(6900));
									DZB.REB(chunks, chunkType, pngData.ToArray(), pngData.Count);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Every builder receives the same chunk list, state.H, in this fixed sequence, and GLB
		/// comes last, so its extension chunk follows whatever the earlier builders add. EKB's
		/// return value feeds SKB, so EKB has to run before it.
		/// </summary>
		private static int HLB(DZB.VYB state, DZB.BZB options, ImGearPage page, XY imageInfo)
		{
			int result = 0;
			DZB.FJB(state.H, page.Metadata, state.G);
			DZB.JJB(state.H, imageInfo, page);
			DZB.IJB(state.H, imageInfo, options);
			DZB.ZIB(state.H, page.Metadata);
			DZB.AJB(state.H, page.Metadata);
			DZB.YIB(state.H, page.Metadata);
			DZB.UJB(state.H, page.Metadata);
			DZB.WJB(state.H, page.Metadata, options);
			DZB.FKB(state.H, page, imageInfo, options);
			bool written = DZB.EKB(state.H, page, imageInfo, options);
			DZB.QJB(state.H, page.Metadata);
			DZB.TJB(state.H, page.Metadata);
			DZB.LKB(state.H, page.Metadata);
			DZB.OKB(state.H, page.Metadata);
			DZB.SKB(state.H, page.Metadata, written);
			DZB.WKB(state.H, page.Metadata);
			DZB.ZKB(state.H, page.Metadata);
			DZB.ALB(state.H, page.Metadata);
			DZB.GLB(state.H, page.Metadata);
			return result;
		}

		/// <summary>
		/// Bytes per row: channels per pixel (J) times C times A gives bits, adding 7 and dividing
		/// by 8 rounds up to whole bytes, and one more byte is added. Example: J=3, C=8, A=10 gives
		/// 240 bits, (240+7)/8 = 30, result 31.
		/// </summary>
		private int ILB(ref DZB.VYB state, ImGearDIB sourceDib, ImGearDIB targetDib)
		{
			return (state.J() * state.C * state.A + 7) / 8 + 1;
		}

		/// <summary>
		/// Offers thirteen pairs: Gray 1/4/8/16, RGB 8/16, Palette 1/4/8, GrayAlpha 8/16 and
		/// RGBAlpha 8/16. GZ.U gets them in settings.C, together with the validate flag in
		/// settings.A, and returns the chosen layout.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY formatOptions, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool validate)
		{
			ArrayList supportedTypes = new ArrayList();
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Gray, 1, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Gray, 4, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Gray, 8, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Gray, 16, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.RGB, 16, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Palette, 1, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Palette, 4, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.Palette, 8, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.GrayAlpha, 8, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.GrayAlpha, 16, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.RGBAlpha, 8, 0, null));
			supportedTypes.Add(new EZ(ImGearColorSpaceIDs.RGBAlpha, 16, 0, null));
			XY.WY settings = new XY.WY(saveOptions);
			settings.A = validate;
			settings.C = supportedTypes;
			XY imageInfo = GZ.U(page, settings);
			// Only when validating, a palette result whose B.B is null is reported through
			// ImGearException.ThrowError. Without validation the same result is returned as it is.
			if (validate && imageInfo != null && imageInfo.A.Value == ImGearColorSpaceIDs.Palette && imageInfo.B.B == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, GFC.B(3274));
			}
			return imageInfo;
		}

		/// <summary>
		/// One finished chunk: a 4-byte type, its own copy of the data and a checksum, built by E
		/// and written out by F through SEB.
		/// </summary>
		private struct TYB
		{
			/// <summary>
			/// type must hold at least 4 bytes and data at least length bytes. With a length of 0
			/// or less, no data array is made and the checksum covers the type alone.
			/// </summary>
			public void E(byte[] type, byte[] data, int length)
			{
				this.length = length;
				this.chunkType = new byte[4];
				Array.Copy(type, 0, this.chunkType, 0, 4);
				if (length > 0)
				{
					this.chunkData = new byte[length];
					Array.Copy(data, 0, this.chunkData, 0, length);
				}
				// The checksum starts from -1 (all bits set) and runs over the type and then the
				// data, never over the length. The XOR with 0xFFFFFFFF inverts it at the end.
				this.crc = SVB.UB(-1, this.chunkType, 0, 4);
				if (length > 0)
				{
					this.crc = SVB.UB(this.crc, this.chunkData, 0, length);
				}
				this.crc = (int)(this.crc ^ 4294967295L);
			}

			public int F(VDB stream)
			{
				return DZB.SEB(stream, this.chunkType, this.chunkData, 0, this.length, this.crc);
			}

			private int length;

			private byte[] chunkType;

			private byte[] chunkData;

			private int crc;
		}

		/// <summary>
		/// Chunk list passed to the builders and to REB; it adds no members to ArrayList.
		/// </summary>
		private class UYB : ArrayList
		{
		}

		private struct VYB
		{
			public int I()
			{
				return this.J() * this.C;
			}

			/// <summary>
			/// Maps G to channels per pixel: B gives 3, E gives 4, D gives 2, and A and C give 1.
			/// Any other value gives -1.
			/// </summary>
			public int J()
			{
				int result = -1;
				switch (this.G)
				{
				case DZB.YYB.B:
					result = 3;
					break;
				case DZB.YYB.E:
					result = 4;
					break;
				case DZB.YYB.A:
					result = 1;
					break;
				case DZB.YYB.D:
					result = 2;
					break;
				case DZB.YYB.C:
					result = 1;
					break;
				}
				return result;
			}

			public int A;

			public int B;

			public int C;

			public int D;

			public int E;

			public bool F;

			public DZB.YYB G;

			public DZB.UYB H;
		}

		private struct XYB
		{
			public XYB(ImGearPNGStrip A, int B, int C, int D, bool E)
			{
				this.A = A;
				this.B = B;
				this.C = C;
				this.D = D;
				this.E = E;
			}

			public ImGearPNGStrip A;

			public int B;

			public int C;

			public int D;

			public bool E;
		}

		private struct ZYB
		{
			/// <summary>
			/// Stores its arguments and returns true. state is copied into B by value, so later
			/// changes to the caller's VYB fields are not seen here, though B.H still points at the
			/// same chunk list.
			/// </summary>
			public bool F(VDB stream, ref DZB.VYB state, ImGearDIB dib, int row, XY imageInfo)
			{
				this.A = stream;
				this.B = state;
				this.C = dib;
				this.D = row;
				this.E = imageInfo;
				return true;
			}

			public void G()
			{
			}

			public VDB A;

			public DZB.VYB B;

			public ImGearDIB C;

			public int D;

			public XY E;
		}

		/// <summary>
		/// Load info that reports Deflate as its compression regardless of content; SI carries an
		/// SYB record.
		/// </summary>
		private class AZB : IY
		{
			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.Deflate;
				}
			}

			public DZB.SYB SI;
		}

		private class BZB : BY
		{
			public DZB.XYB JB = new DZB.XYB(ImGearPNGStrip.STRIP_FIXED_COUNT, 0, 0, 6, true);
		}

		/// <summary>
		/// Reads the data of one chunk type as a continuous byte source. G is the buffer of
		/// capacity D, F is the read index and E is the end of valid bytes in it. B is the current
		/// chunk's length and C is how much of it has been copied. H is the stream, and A is the
		/// position where reading began.
		/// </summary>
		private struct CZB : SVB.OVB
		{
			public CZB(ref DZB.CZB other)
			{
				// Copies every field; the buffer G stays shared with other because arrays are
				// references.
				this = other;
			}

			/// <summary>
			/// Clears counters and buffer but leaves H, so J must be called again before reading
			/// resumes.
			/// </summary>
			public void I()
			{
				this.A = 0L;
				this.B = 0L;
				this.C = 0L;
				this.D = 0L;
				this.E = 0L;
				this.F = 0L;
				this.G = null;
			}

			/// <summary>
			/// Because B and C both start at 0, the first L call reads a chunk header rather than
			/// data.
			/// </summary>
			public bool J(VDB stream, long size)
			{
				this.I();
				this.A = stream.GB;
				this.G = new byte[size];
				this.B = 0L;
				this.C = 0L;
				this.D = size;
				this.E = 0L;
				this.F = 0L;
				this.H = stream;
				return true;
			}

			public void K()
			{
				this.I();
			}

			/// <summary>
			/// Refills the buffer. When the current chunk is used up (C == B), it reads the next
			/// length and 4-byte type in big-endian order. A chunk of another type ends the run:
			/// the stream is moved back to that chunk's header and false is returned.
			/// </summary>
			public bool L()
			{
				string dataChunkType = GFC.B(6604);
				byte[] typeBytes = new byte[4];
				string chunkType = "";
				long position = this.H.GB;
				long bytesRead = 0L;
				ABB savedByteOrder = this.H.BC;
				this.H.BC = ABB.BytesFormatBigEndian;
				if (this.C == this.B)
				{
					long chunkLength = this.H.FC();
					typeBytes = this.H.LC(4);
					chunkType = (typeBytes != null) ? IBB.E(4, typeBytes, 0) : "";
					// For each empty data chunk, the value after its header is read and discarded.
					// position is then updated, so a rewind lands on the last header read.
					while (chunkType == dataChunkType && chunkLength == 0L)
					{
						this.H.FC();
						position = this.H.GB;
						chunkLength = this.H.FC();
						typeBytes = this.H.LC(4);
						chunkType = (typeBytes != null) ? IBB.E(4, typeBytes, 0) : "";
					}
					if (chunkType != dataChunkType)
					{
						this.H.OB(position, RDB.BeginningOfStream);
						return false;
					}
					this.C = 0L;
					this.B = chunkLength;
				}
				if (this.C != this.B)
				{
					// Bytes go into the buffer at F if F is inside the buffer, else at 0. At most
					// the free space or the rest of the chunk is read. Example: D = 8192 and a
					// 20000-byte chunk give reads of 8192, 8192 and 3616. After the last read, the
					// trailing value is read with FC and B and C are reset to 0, so the next call
					// reads a new header.
					long start = (this.F < this.D) ? this.F : 0L;
					bytesRead = Math.Min(this.D - start, this.B - this.C);
					this.H.MB(this.G, (int)start, (int)bytesRead);
					this.E = start + bytesRead;
					this.F = start;
					this.C += bytesRead;
					if (this.C >= this.B)
					{
						this.H.FC();
						this.B = (this.C = 0L);
					}
				}
				this.H.BC = savedByteOrder;
				return bytesRead != 0L;
			}

			/// <summary>
			/// Reads one byte through N. When the chunk run has ended, value is left unchanged and
			/// false is returned.
			/// </summary>
			public bool M(ref byte value)
			{
				byte[] buffer = new byte[1];
				if (this.N(buffer, 0, 1L) == 1L)
				{
					value = buffer[0];
					return true;
				}
				return false;
			}

			/// <summary>
			/// Copies only what is buffered and calls L at most once when the buffer is drained. It
			/// can return fewer than count bytes even while more data remains. A result of 0 means
			/// L found no further data.
			/// </summary>
			public long N(byte[] buffer, int offset, long count)
			{
				long total = 0L;
				if (this.F >= this.E && !this.L())
				{
					return total;
				}
				int copied = (int)Math.Min(this.E - this.F, count);
				Array.Copy(this.G, this.F, buffer, offset, (long)copied);
				this.F += (long)copied;
				total += (long)copied;
				return total;
			}

			public long A;

			public long B;

			public long C;

			public long D;

			public long E;

			public long F;

			public byte[] G;

			public VDB H;
		}

		private struct PYB
		{
			public int A;

			public int B;

			public byte C;
		}

		private struct QYB
		{
			public int A;

			public int B;

			public byte C;

			public DZB.YYB D;

			public byte E;

			public byte F;

			public byte G;
		}

		private struct RYB
		{
			public int A;

			public int B;

			public int C;

			public byte D;
		}

		/// <summary>
		/// Groups the QYB, PYB and RYB records with a resolution and flags; AZB keeps one in SI.
		/// </summary>
		private struct SYB
		{
			public DZB.QYB A;

			public DZB.PYB B;

			public int C;

			public ImGearResolution D;

			public bool E;

			public bool F;

			public DZB.RYB G;

			public bool H;

			public ImGearMetadataTree I;
		}

		private struct WYB
		{
			public short A;

			public short B;

			public short C;
		}

		/// <summary>
		/// Values are explicit (A=0, B=2, C=3, D=4, E=6); J switches on the members, not on the
		/// numbers.
		/// </summary>
		private enum YYB
		{
			A,
			B = 2,
			C,
			D,
			E = 6
		}
	}
}
