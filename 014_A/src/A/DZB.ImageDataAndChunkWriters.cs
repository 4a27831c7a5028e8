/*
 * Part of a PNG saver that writes pixel data and metadata records. NEB streams every pixel row
 * through a deflater: QIB is the row callback that packs raster rows into the deflater's input
 * buffer, and RIB is the output callback that cuts compressed bytes into length-limited chunks
 * with a CRC. Both callbacks reach the shared ZYB writer through fields on the deflater's source
 * and output objects. SIB makes a complete zlib stream in memory for profile and keyword text
 * payloads. The remaining methods read PNG metadata leaves, encode them big-endian through CBB.O
 * with (ABB)1, and hand each payload to REB with a type name taken from GFC.B.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	// PNG saver
	partial class DZB : LY
	{
		/// <summary>
		/// Compresses the page's rows as one strip and then writes a closing record. The deflater
		/// steps must run in this order: create it, attach the source and the writer, register the
		/// row and output callbacks, write the two header bytes, compress, write the checksum,
		/// finish, and then detach the callbacks.
		/// </summary>
		private int NEB(VDB stream, ImGearPage page, ref DZB.VYB header, DZB.BZB options, XY saveState, ImGearDIB dib)
		{
			int rowsPerStrip = 0;
			int stripCount = 0;
			int rowSize;
			int result = 0;
			// These overrides fix the strip mode to a fixed count of one, so the fixed-count case
			// below applies and a single strip spans the whole image.
			options.JB.A = ImGearPNGStrip.STRIP_FIXED_COUNT;
			options.JB.C = 1;
			// A compression level outside 0..9 is replaced with 6, so SVB.Z always receives a
			// level in range.
			if (options.JB.D < 0 || options.JB.D > 9)
			{
				options.JB.D = 6;
			}
			switch (options.JB.A)
			{
				case ImGearPNGStrip.STRIP_FIXED_COUNT:
				{
					if (header.B == 0)
					{
						stripCount = 1;
						rowsPerStrip = 1;
					}
					else
					{
						// With JB.C set to 1, stripCount is 1 and rowsPerStrip equals header.B.
						// For example, 480 rows give one strip of 480 rows.
						stripCount = Math.Max(options.JB.C, 1);
						stripCount = Math.Min(stripCount, header.B);
						rowsPerStrip = header.B / stripCount;
					}
					break;
				}
				case ImGearPNGStrip.STRIP_FIXED_BUFFER:
				{
					rowsPerStrip = Math.Max((int)options.JB.B / XHB(dib.Width, dib.BitDepth), 1);
					stripCount = (header.B + rowsPerStrip - 1) / rowsPerStrip;
					break;
				}
			}
			rowSize = ILB(ref header, dib, null);
			// Total number of bytes the deflater will pull through QIB. For example, a row size of
			// 1201 bytes and 480 rows give 576480.
			int stripSize = rowSize * rowsPerStrip;
			if (result == 0)
			{
				SVB.RVB deflater = new SVB.RVB();
				int consumed = 0;
				short zlibHeader = 0;
				byte[] headerBytes = new byte[4];
				result = SVB.Z(ref deflater, stream, SVB.EVB.A, options.JB.D, SVB.FVB.A, 16384, 5);
				Debug.Assert(0 == result);
				if (result == 0)
				{
					DZB.ZYB writer = new DZB.ZYB();

					SVB.PVB source = new SVB.PVB();

					// The writer must be set up before UC and IC store it as callback context,
					// because QIB and RIB cast that context back to ZYB.
					writer.F(stream, ref header, dib, DZB.FB, saveState);
					deflater.V = source;
					deflater.UC(
						rowSize,
						200,
						dib.Height,
						dib.Width,
						writer,
						new SVB.LVB(QIB),
						null,
						0
					);
					deflater.IC(new SVB.NVB(RIB), writer);
					// Builds the two-byte zlib stream header. 0x78C0 modulo 31 is 5, so 26 is
					// added to give 0x78DA, which is divisible by 31 as the zlib format requires.
					// The high byte is written first.
					zlibHeader = 0x7800 | 0x00C0;
					zlibHeader = (short)((zlibHeader & ushort.MaxValue) + (short)(31 - (zlibHeader % 31) & ushort.MaxValue));
					headerBytes[0] = (byte)((zlibHeader >> 8) & 0xff);
					bool firstWritten = deflater.NC(headerBytes[0]);
					headerBytes[1] = (byte)((zlibHeader >> 0) & 0xff);
					bool secondWritten = deflater.NC(headerBytes[1]);
					result += SVB.MB(ref deflater, stripSize, ref consumed);
					// The checksum accumulated on the source object during compression is written
					// after the data. AB then closes the deflater.
					bool checksumWritten = deflater.OC(deflater.V.O);
					SVB.AB(ref deflater);
					writer.G();
					// Clears the callbacks and the source so the deflater no longer holds the
					// writer or the row source.
					deflater.IC(null, null);
					deflater.V = null;
				}
			}
			// After the image data, a record with no payload is built from the type string and
			// written directly to the stream.
			DZB.TYB trailer = new DZB.TYB();
			trailer.E(IBB.A(GFC.B(6613)), null, 0);
			trailer.F(stream);
			return result;
		}

		/// <summary>
		/// Row callback used by the deflater: it fetches raster row `row` through the writer's K
		/// accessor, and HEB packs it into `buffer` at `offset`. It returns the value HEB reports,
		/// or 0 when there is no source.
		/// </summary>
		private static int QIB(ref SVB.PVB source, int row, byte[] buffer, int offset, int count)
		{
			int result = 0;
			Debug.Assert(null != source);
			if (source != null)
			{
				DZB.ZYB writer = (DZB.ZYB)source.N;
				int size = source.I;
				Debug.Assert(size == buffer.Length);
				ImGearArrayRef raster = writer.E.K(writer.C, row, writer.E);
				result += DZB.HEB(writer.B, buffer, offset, count, raster);
			}
			return result;
		}

		/// <summary>
		/// Output callback. It splits the bytes from index 0 up to D minus G of output.H into
		/// records of at most writer.D bytes. For example, 20000 bytes with a limit of 8192 become
		/// records of 8192, 8192 and 3616 bytes.
		/// </summary>
		private static int RIB(ref SVB.QVB output)
		{
			int result = 1;
			DZB.ZYB writer = (DZB.ZYB)output.J;
			int remaining = output.D - output.G;
			byte[] data = output.H;
			int offset = 0;
			int maxChunkSize = writer.D;
			int length = 0;
			int crc = 0;
			byte[] chunkType = IBB.A(GFC.B(6604));
			while (remaining > 0)
			{
				length = Math.Min(maxChunkSize, remaining);
				// The CRC starts with all bits set, runs over the four-byte type and then the
				// slice, and is inverted at the end. This is the PNG chunk CRC, which covers the
				// type and the data but not the length.
				crc = SVB.UB(-1, chunkType, 0, 4);
				crc = SVB.UB(crc, data, offset, length);
				crc = (int)(crc ^ 0xffffffff);
				SEB(output.A, chunkType, data, offset, length, crc);
				offset += length;
				remaining -= length;
			}
			// Marks the whole pending range as consumed, so the next callback call starts from a
			// fresh buffer.
			output.G = output.D;
			output.F = 0;
			return result;
		}

		/// <summary>
		/// Compresses a whole byte array into an in-memory zlib stream: the same header bytes as in
		/// NEB, the deflated data, and a checksum seeded with 1 computed over the input. The array
		/// returned is cut to the number of bytes actually written.
		/// </summary>
		private static byte[] SIB(byte[] data, BZB options)
		{
			// The work buffer holds at least 8 KiB and leaves room for incompressible input to
			// grow, plus the header and trailer.
			byte[] array = new byte[Math.Max(data.Length + (data.Length >> 3) + 64, 8 * 1024)];
			RAB.O(array, (Byte)0);
			int index = 0;
			short num = 0;
			byte[] buffer2 = new byte[4];
			VDB buffer = VDB.YB(array, 0, array.Length, (TDB)2);
			buffer.BC = (ABB)1;
			var taginfo = new SVB.RVB();
			taginfo.EC();
			int status = SVB.Z(ref taginfo, buffer, SVB.EVB.A, options.JB.D, SVB.FVB.A, 0x4000, 5);
			// The input is given directly as a byte array with no row callback or writer, unlike
			// NEB, which pulls rows through QIB.
			taginfo.UC(0, 0, 0, 0, null, null, data, data.Length);
			int num3 = 1;
			num3 = SVB.TB(num3, data, 0, data.Length);
			num = (short)(0x7800 | 0x00C0);
			num = (short)((num & ushort.MaxValue) + (short)(31 - (num % 31) & ushort.MaxValue));
			buffer2[0] = (byte)((num >> 8) & 0xff);
			bool flag = taginfo.NC(buffer2[0]);
			buffer2[1] = (byte)((num >> 0) & 0xff);
			bool flag2 = taginfo.NC(buffer2[1]);
			SVB.MB(ref taginfo, data.Length, ref index);
			bool flag3 = taginfo.OC(num3);
			SVB.AB(ref taginfo);
			taginfo.IC(null, null);
			taginfo.V = null;
			// GB holds the stream's write position, which is the length of the compressed result,
			// so the buffer is trimmed to that size.
			int length = (int)buffer.GB;
			array = (byte[])RAB.K(array, length);
			return array;
		}

		/// <summary>
		/// Writes up to two values from the metadata subtree into `buffer`, at `offset` and at
		/// `offset` + 4. A value is skipped, leaving the bytes unchanged, when its leaf is missing,
		/// is not a leaf, or holds an array.
		/// </summary>
		private static void TIB(ImGearMetadataTree tree, ref byte[] buffer, int offset)
		{
			//
			// chromaticities
			//
			ImGearMetadataLeaf Object = null;
			ImGearMetadataNode node = tree.Children.LookUp((int)ImGearPNGTagIDs.CHR_WHITE_X1I);
			if (null != node && (node is ImGearMetadataLeaf))
			{
				Object = (ImGearMetadataLeaf)(node);
			}
			if (null != Object)
			{
				if (!(Object.Data is Array))
				{
					CBB.O(DZB.WEB(Object.Data), buffer, offset, (ABB)1);
				}
			}
			node = tree.Children.LookUp((int)ImGearPNGTagIDs.CHR_WHITE_Y1I);
			Object = null;
			if (null != node && (node is ImGearMetadataLeaf))
			{
				Object = (ImGearMetadataLeaf)(node);
			}
			if (null != Object)
			{
				if (!(Object.Data is Array))
				{
					CBB.O(DZB.WEB(Object.Data), buffer, offset + 4, (ABB)1);
				}
			}
		}

		/// <summary>
		/// Writes a histogram stored in metadata: each UInt16 frequency becomes two big-endian
		/// bytes. It warns only when the leaf exists but is not a non-null UInt16 array of type
		/// UINT16.
		/// </summary>
		private static void UIB(UYB output, ImGearMetadataHead head)
		{
			//
			// histogram
			//
			if (null != head)
			{
				if (((ImGearMetadataNode)head).Format == ImGearMetadataFormats.PNG && null != head.Child)
				{
					if (head.Child is ImGearMetadataTree)
					{
						ImGearMetadataLeaf Object = ((ImGearMetadataTree)(head.Child)).Children.L((Enum)ImGearPNGTagIDs.HIST_FREQ2S);
						if (null != Object)
						{
							if ((Object.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes.UINT16 == (ImGearNativeDataTypes)(Object.NativeType)) && null != Object.Data)
							{
								if (Object.Data is UInt16[])
								{
									UInt16[] data = (UInt16[])(Object.Data);
									byte[] array = new byte[data.Length * 2];
									for (int i = 0; i < data.Length; i++)
									{
										CBB.O((ushort)data[i], array, i * 2, (ABB)1);
									}
									byte[] byteArray = IBB.A(GFC.B(6801));
									int written = DZB.REB(
										 output,
										 byteArray,
										 array,
										 array.Length
										);
									return;
								}
							}
							ImGearWarning.D(
								ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
								GFC.B(12718)
								);
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes a histogram from the actual pixels instead of the stored values. It runs only
		/// for PNG metadata that has the histogram tag and a paletted DIB with a palette, and it
		/// produces one two-byte count per palette entry.
		/// </summary>
		private static void UIB(UYB output, ImGearPage page)
		{
			if (null != page.Metadata)
			{
				if (((ImGearMetadataNode)page.Metadata).Format == ImGearMetadataFormats.PNG)
				{
					if (null != page.Metadata.Child)
					{
						if (ImGearMetadataFormats.PNG == page.Metadata.Child.Format)
						{
							if (page.Metadata.Child is ImGearMetadataTree)
							{
								if (null != page.DIB)
								{
									if (ImGearColorSpaceIDs.PAL == page.DIB.ColorSpace.Value)
									{
										if (null != page.DIB.Palette)
										{
											if (null != ((ImGearMetadataTree)(page.Metadata.Child)).Children.L((Enum)ImGearPNGTagIDs.HIST_FREQ2S))
											{
												ulong[] counts = new ulong[page.DIB.Palette.Length];
												int row = 0;
												while (row < page.DIB.Height)
												{
													int index = 0;
													ImGearArrayRef raster = page.DIB.GetRaster(row);
													// One byte is read per column as the palette index.
													// Rows whose content is not a byte array are
													// skipped, and so are offsets outside the content
													// and indices beyond the palette length.
													byte[] content = raster.Content as byte[];
													if ((content != null))
													{
														int column = 0;
														while (column < page.DIB.Width)
														{
															index = raster.Offset + column;
															if (index >= 0 && index < content.Length)
															{
																byte entry = content[index];
																if (entry < counts.Length)
																{
																	counts[entry]++;
																}
															}
															column++;
														}
													}
													row++;
												}
												ulong maxCount = 0;
												foreach (ulong o in counts)
												{
													if (o > maxCount)
													{
														maxCount = o;
													}
												}
												Double scale = 1;
												// Counts are scaled down only when the largest one
												// would overflow 16 bits. For example, with a
												// maximum of 131070 the scale is about 0.5, so that
												// entry is written as 65535 and the others shrink
												// proportionally.
												if (maxCount > 0xffff)
												{
													scale = 65535.0 / maxCount;
												}
												byte[] histogram = new byte[counts.Length * 2];
												for (int o = 0; o < counts.Length; o++)
												{
													CBB.O((ushort)(counts[o] * scale), histogram, o * 2, (ABB)1);
												}
												byte[] byteArray = IBB.A(GFC.B(6801));
												int written = DZB.REB(
													 output,
													 byteArray,
													 histogram,
													 histogram.Length
													);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the one-based position of the highest set bit, which is the number of bits
		/// needed to hold the value. 0x50 gives 7, 255 gives 8, and 0 gives 0.
		/// </summary>
		private static byte VIB(byte value)
		{
			byte result = 0;
			byte bit = 0;
			while (bit < 8)
			{
				if ((value & 1) == 1)
				{
					result = (byte)(bit + 1);
				}
				bit++;
				value >>= 1;
			}
			return result;
		}

		/// <summary>
		/// For each of red, green and blue, finds the most bits needed by any palette entry. An
		/// empty palette gives {0, 0, 0}.
		/// </summary>
		private static byte[] WIB(ImGearRGBQuad[] palette)
		{
			byte[] result = new byte[3];
			foreach (ImGearRGBQuad item in palette)
			{
				byte b = VIB(item.Red);
				if (b > result[0])
				{
					result[0] = b;
				}
				b = VIB(item.Green);
				if (b > result[1])
				{
					result[1] = b;
				}
				b = VIB(item.Blue);
				if (b > result[2])
				{
					result[2] = b;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes per-channel bit depths to header.H only when they differ from header.C. Types A
		/// and D write only when a channel is shallower than C. Types B, C and E skip the record
		/// when every channel equals C. For type C the depths come from the palette values through
		/// WIB.
		/// </summary>
		private static void XIB(DZB.VYB header, ImGearPage page, ImGearRGBQuad[] palette)
		{
			byte[] array = null;
			switch (header.G)
			{
				case DZB.YYB.A:
				{
					if (page.DIB.ChannelDepths[0] < header.C)
					{
						array = new byte[]
						{
							(byte)page.DIB.ChannelDepths[0]
						};
					}
					break;
				}
				case DZB.YYB.B:
				{
					array = new byte[]
					{
						(byte)page.DIB.ChannelDepths[0],
						(byte)page.DIB.ChannelDepths[1],
						(byte)page.DIB.ChannelDepths[2]
					};
					if (array[0] == header.C && array[1] == header.C && array[2] == header.C)
					{
						array = null;
					}
					break;
				}
				case DZB.YYB.C:
				{
					array = WIB(palette);
					if (array[0] == header.C && array[1] == header.C && array[2] == header.C)
					{
						array = null;
					}
					break;
				}
				case DZB.YYB.D:
				{
					if (page.DIB.ChannelDepths[0] < header.C || page.DIB.ChannelDepths[1] < header.C)
					{
						array = new byte[]
						{
							(byte)page.DIB.ChannelDepths[0],
							(byte)page.DIB.ChannelDepths[1]
						};
					}
					break;
				}
				case DZB.YYB.E:
				{
					array = new byte[]
					{
						(byte)page.DIB.ChannelDepths[0],
						(byte)page.DIB.ChannelDepths[1],
						(byte)page.DIB.ChannelDepths[2],
						(byte)page.DIB.ChannelDepths[3]
					};
					if (array[0] == header.C && array[1] == header.C && array[2] == header.C && array[3] == header.C)
					{
						array = null;
					}
					break;
				}
			}
			if (null != array)
			{
				byte[] byteArray = IBB.A(GFC.B(6783));
				int written = DZB.REB(
					 header.H,
					 byteArray,
					 array,
					 array.Length
					);
			}
		}

		/// <summary>
		/// Builds a 32-byte payload from four subtrees. Each is passed to TIB at offsets 0, 8, 16
		/// and 24, so each fills two 4-byte slots. A missing subtree leaves its 8 bytes zero.
		/// </summary>
		private static void YIB(UYB output, ImGearMetadataHead head)
		{
			// An explicit cast, so a child that is not a tree throws here rather than reaching the
			// null check.
			ImGearMetadataTree Object = (ImGearMetadataTree)head.Child;
			if (null == Object)
			{
				return;
			}
			ImGearMetadataNode node = Object.Children.LookUp((Int32)ImGearPNGTagIDs.PHYS);
			if (null != node && (node is ImGearMetadataTree) && (ImGearMetadataFormats.PNG == node.Format))
			{
				byte[] data = new byte[32];
				RAB.O(data, (Byte)0);
				ImGearMetadataTree tree = (ImGearMetadataTree)(node);
				node = tree.Children.LookUp((int)ImGearPNGTagIDs.PHYS_PIXELSPERUNITX1I);
				if (null != node)
				{
					if (node is ImGearMetadataTree)
					{
						DZB.TIB((ImGearMetadataTree)(node), ref data, 0);
					}
				}
				node = tree.Children.LookUp((int)ImGearPNGTagIDs.PHYS_PIXELSPERUNITY1I);
				if (null != node)
				{
					if (node is ImGearMetadataTree)
					{
						DZB.TIB((ImGearMetadataTree)(node), ref data, 8);
					}
				}
				node = tree.Children.LookUp((int)ImGearPNGTagIDs.PHYS_BASEUNIT1I);
				if (null != node)
				{
					if (node is ImGearMetadataTree)
					{
						DZB.TIB((ImGearMetadataTree)(node), ref data, 16);
					}
				}
				node = tree.Children.LookUp((int)ImGearPNGTagIDs.PHYS_PAD1V);
				if (null != node)
				{
					if (node is ImGearMetadataTree)
					{
						DZB.TIB((ImGearMetadataTree)(node), ref data, 24);
					}
				}
				byte[] byteArray = IBB.A(GFC.B(6747));
				int written = DZB.REB(
					output,
					byteArray,
					data,
					data.Length
					);
			}
		}

		/// <summary>
		/// Writes one 4-byte value taken from a non-array PNG leaf. Nothing is written when the
		/// leaf is missing, has another format, or holds an array.
		/// </summary>
		private static void ZIB(UYB output, ImGearMetadataHead head)
		{
			byte[] data = new byte[4];

			ImGearMetadataTree Object = (ImGearMetadataTree)head.Child;
			if (null == Object)
			{
				return;
			}
			ImGearMetadataNode node = Object.Children.LookUp((int)ImGearPNGTagIDs.SPRIVATE_PREQUANT);
			if (null != node && (node is ImGearMetadataLeaf) && ImGearMetadataFormats.PNG == (node.Format))
			{
				ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)(node);
				if (!(leaf.Data is Array))
				{
					CBB.O(
						 DZB.WEB(leaf.Data),
						 data,
						 0,
						 (ABB)1
						);
					byte[] byteArray = IBB.A(GFC.B(6738));
					int written = DZB.REB(
						output,
						byteArray,
						data,
						data.Length
						);
				}
			}
		}

		/// <summary>
		/// Writes one byte from a UINT8 leaf. When the leaf exists but has the wrong type or its
		/// data is null or not a Byte, a warning is raised and nothing is written.
		/// </summary>
		private static void AJB(UYB output, ImGearMetadataHead head)
		{
			if (null != head)
			{
				if (((ImGearMetadataNode)head).Format == ImGearMetadataFormats.PNG)
				{
					if (null != head.Child)
					{
						if (head.Child is ImGearMetadataTree)
						{
							ImGearMetadataLeaf Object = ((ImGearMetadataTree)(head.Child)).Children.L((Enum)ImGearPNGTagIDs.PRIVATE_PALETTE_USEDCOUNT);
							if (null != Object)
							{
								if ((Object.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes.UINT8 == (ImGearNativeDataTypes)(Object.NativeType)))
								{
									if (null != Object.Data)
									{
										if (Object.Data is Byte)
										{
											byte[] data = new byte[] { (byte)Object.Data };
											byte[] byteArray = IBB.A(GFC.B(6756));
											int written = DZB.REB(
												output,
												byteArray,
												data,
												1
												);
											return;
										}
									}
								}
								ImGearWarning.D(
									ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
									GFC.B(13026)
									);
							}
						}
					}
				}
			}
		}

		private static void BJB()
		{
			ImGearWarning.D(ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED, GFC.B(13306));
		}

		/// <summary>
		/// Background encoding used for color types A and D: a single UInt16 written as 2 bytes. On
		/// any type mismatch it warns through BJB and returns null.
		/// </summary>
		private static byte[] CJB(ImGearMetadataLeaf leaf)
		{
			byte[] result = null;
			if ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT16)
			{
				if (leaf.Data is ushort)
				{
					ushort value = (ushort)leaf.Data;
					result = new byte[2];
					CBB.O(
						 value,
						 result,
						 0,
						 (ABB)1
						);
				}
				else
				{
					BJB();
				}
			}
			else
			{
				BJB();
			}
			return result;
		}

		/// <summary>
		/// Background encoding used for color types B and E: exactly three UInt16 values written as
		/// 6 bytes. Any other count or type warns and gives null.
		/// </summary>
		private static byte[] DJB(ImGearMetadataLeaf leaf)
		{
			byte[] result = null;
			if ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT16)
			{
				if ((leaf.Data is ushort[]) && (3 == ((ushort[])(leaf.Data)).Length))
				{
					ushort[] values = (ushort[])leaf.Data;
					result = new byte[6];
					for (int i = 0; i < 3; i++)
					{
						CBB.O(values[i], result, i * 2, (ABB)1);
					}
				}
				else
				{
					BJB();
				}
			}
			else
			{
				BJB();
			}
			return result;
		}

		/// <summary>
		/// Background encoding used for palette type C: one byte. A mismatch warns and gives null.
		/// </summary>
		private static byte[] EJB(ImGearMetadataLeaf leaf)
		{
			byte[] result = null;
			if ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT8)
			{
				if (null != leaf.Data && leaf.Data is Byte)
				{
					result = new byte[] { (byte)leaf.Data };
				}
				else
				{
					BJB();
				}
			}
			else
			{
				BJB();
			}
			return result;
		}

		/// <summary>
		/// Chooses the encoder by color type. Nothing is written when the encoder returns null, or
		/// for a color type outside A to E.
		/// </summary>
		private static void FJB(UYB output, ImGearMetadataHead head, YYB colorType)
		{
			//
			// BackgroundColor
			//
			if (null != head)
			{
				if (((ImGearMetadataNode)head).Format == ImGearMetadataFormats.PNG)
				{
					if (null != head.Child)
					{
						if (head.Child is ImGearMetadataTree)
						{
							ImGearMetadataLeaf Object = ((ImGearMetadataTree)(head.Child)).Children.L((Enum)ImGearPNGTagIDs.BACKGROUND_COLOR);
							if (null != Object)
							{
								if (Object.NativeType is ImGearNativeDataTypes)
								{
									if (null != Object.Data)
									{
										byte[] data = null;
										switch (colorType)
										{
											case DZB.YYB.A:
											case DZB.YYB.D:
											{
												data = CJB(Object);
												break;
											}
											case DZB.YYB.B:
											case DZB.YYB.E:
											{
												data = DJB(Object);
												break;
											}
											case DZB.YYB.C:
											{
												data = EJB(Object);
												break;
											}
										}
										if (null != data)
										{
											if (0 < data.Length)
											{
												byte[] byteArray = IBB.A(GFC.B(6774));
												int written = DZB.REB(
													 output,
													 byteArray,
													 data,
													 data.Length
													);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the bytes of a string leaf, cut to maxLength characters with a warning. On a
		/// missing or non-string leaf it warns and returns an empty array, never null.
		/// </summary>
		private static byte[] GJB(ImGearMetadataLeaf leaf, Int32 maxLength, String name)
		{
			byte[] array = new byte[0];
			if (null != leaf)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes)
					&& ImGearNativeDataTypes.STRING == (ImGearNativeDataTypes)leaf.NativeType
					&& null != leaf.Data
					&& leaf.Data is String)
				{
					string Text = (string)leaf.Data;
					if (Text.Length > maxLength)
					{
						//
						// text is too long and gets truncated
						//
						ImGearWarning.D(
							ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
							name + GFC.B(13458)
							);
						Text = Text.Substring(0, maxLength);
					}
					array = IBB.A(Text);
				}
				else
				{
					//
					// native data type should be text
					//
					ImGearWarning.D(
						ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
						name + GFC.B(13612));
				}
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					name + GFC.B(13750)
					);
			}
			return array;
		}

		/// <summary>
		/// Returns the leaf's own byte array without copying it, but only when the type matches UM
		/// and the array is non-empty. In every other case it warns and returns null.
		/// </summary>
		private static byte[] HJB(ImGearMetadataLeaf leaf)
		{
			byte[] result = null;
			if (null != leaf)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == (ImGearNativeDataTypes)UM))
				{
					if (null != leaf.Data && (leaf.Data is byte[]) && ((byte[])leaf.Data).Length != 0)
					{
						result = (byte[])leaf.Data;
						return result;
					}
				}
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(13863)
					);
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(14015)
					);
			}
			return result;
		}

		/// <summary>
		/// Writes one record for each keyword subtree found among the PNG children. A subtree whose
		/// raw payload is missing or empty is skipped.
		/// </summary>
		private static void IJB(UYB output, ImGearMetadataHead head, BZB options)
		{
			if (null != head)
			{
				if (((ImGearMetadataNode)head).Format == ImGearMetadataFormats.PNG)
				{
					if (null != head.Child)
					{
						if (head.Child is ImGearMetadataTree)
						{
							foreach (ImGearMetadataNode Object in ((ImGearMetadataTree)(head.Child)).Children)
							{
								if (Object.Tag == (Int32)ImGearPNGTagIDs.PRIVATE_TEXT_KEYWORD && Object is ImGearMetadataTree)
								{
									ImGearMetadataTree tree = (ImGearMetadataTree)(Object);
									byte[] payload = HJB(tree.Children.L((Enum)ImGearPNGTagIDs.PRIVATE_TEXT_DATA_RAW1R));
									if (null != payload)
									{
										// The keyword is cut to QM characters. Since GJB returns
										// an empty array rather than null, a bad keyword still
										// produces a record that starts with the two zero bytes.
										byte[] name = GJB(tree.Children.L((Enum)ImGearPNGTagIDs.PRIVATE_TEXT_KEYWORD1S), QM, GFC.B(14136));

										if (null != name)
										{
											// The record is laid out as keyword bytes, two zero
											// bytes, then the zlib stream from SIB. For example, a
											// 5-character keyword gives 7 bytes before the
											// compressed data.
											payload = DZB.SIB(payload, options);
											List<Byte> list = new List<byte>();
											list.AddRange(name);
											list.Add(0);
											list.Add(0);
											list.AddRange(payload);
											byte[] byteArray = IBB.A(GFC.B(6765));
											int written = DZB.REB(
												 output,
												 byteArray,
												 list.ToArray(),
												 list.Count
												);
										}

									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Embeds the color profile in the same layout as keyword records: the profile name cut to
		/// QM bytes, two zero bytes, then the profile data compressed by SIB. Nothing is written
		/// without a profile or profile data.
		/// </summary>
		private static void IJB(UYB output, XY saveState, DZB.BZB options)
		{
			//
			// iCCP
			//
			if (null == saveState.B.A)
			{
				return;
			}
			if (null == saveState.B.A.ProfileData)
			{
				return;
			}
			ImGearColorProfile The_profile = saveState.B.A;
			byte[] array = IBB.A(The_profile.C);
			if (array.Length > DZB.QM)
			{
				array = (byte[])RAB.K(array, (int)DZB.QM);
			}
			// Grows the name by two bytes and zeroes them. `index` then records where the
			// compressed data is copied.
			array = (byte[])RAB.K(array, array.Length + 2);
			RAB.O(array, array.Length - 2, 2, (byte)0);
			int index = array.Length;
			byte[] data = The_profile.ProfileData;
			data = DZB.SIB(data, options);
			array = (byte[])RAB.K(array, array.Length + data.Length);
			System.Array.Copy(data, 0, array, index, data.Length);
			if (null != array)
			{
				byte[] byteArray = IBB.A(GFC.B(6765));
				int written = DZB.REB(
					 output,
					 byteArray,
					 array,
					 array.Length
					);
			}
		}

		/// <summary>
		/// Writes transparency only when the page has transparency and saveState.D is set. Color
		/// spaces other than palette, gray and RGB write nothing.
		/// </summary>
		private static void JJB(UYB output, XY saveState, ImGearPage page)
		{
			if (null != page.Transparency && saveState.D)
			{
				byte[] byteArray = IBB.A(GFC.B(6729));
				if (ImGearColorSpaceIDs.PAL == page.DIB.ColorSpace.Value && null != page.DIB.Palette)
				{
					ImGearRGBQuad[] Palette = page.DIB.Palette;
					byte[] array = new byte[Palette.Length];
					int count = Palette.Length;
					bool found = false;
					// The palette is scanned from the end so that the first match found is the
					// highest matching index. Matching entries get alpha 0 and the others 255. For
					// example, in a 16-entry palette with matches at 3 and 9, count becomes 10 and
					// only entries 0..9 are written. With no match, all entries are written as
					// 255.
					for (int i = Palette.Length - 1; i >= 0; i--)
					{
						ImGearRGBQuad color = Palette[i];
						if (page.Transparency.DisplayColor.Red == color.Red
							 && page.Transparency.DisplayColor.Green == color.Green
							 && page.Transparency.DisplayColor.Blue == color.Blue)
						{
							array[i] = 0;
							if (found)
							{
								continue;
							}
							count = i + 1;
							found = true;
						}
						else
						{
							array[i] = 255;
						}
					}
					byte[] a = array;
					int written = DZB.REB(
						 output,
						 byteArray,
						 a,
						 count
						);
					return;
				}
				if (ImGearColorSpaceIDs.GRAY == page.DIB.ColorSpace.Value)
				{
					// The red component of the display color is converted by UEB for the gray
					// channel's depth and stored as two big-endian bytes.
					short gray = DZB.UEB(page.Transparency.DisplayColor.Red, page.DIB.ChannelDepths[0]);
					byte[] array = new byte[2];
					CBB.O(
						 gray,
						 array,
						 0,
						 (ABB)1
						);
					int written = DZB.REB(
						 output,
						 byteArray,
						 array,
						 array.Length
						);
					return;
				}
				if (ImGearColorSpaceIDs.RGB == page.DIB.ColorSpace.Value)
				{
					// Three 16-bit samples, each converted by UEB for its own channel depth, at
					// offsets 0, 2 and 4.
					byte[] array = new byte[6];
					CBB.O(
						DZB.UEB(
							page.Transparency.DisplayColor.Red,
							page.DIB.ChannelDepths[0]),
						array,
						0,
						(ABB)1
					);
					CBB.O(
						DZB.UEB(
							page.Transparency.DisplayColor.Green,
							page.DIB.ChannelDepths[1]),
						array,
						2,
						(ABB)1
					);
					CBB.O(
						DZB.UEB(
							page.Transparency.DisplayColor.Blue,
							page.DIB.ChannelDepths[2]),
						array,
						4,
						(ABB)1
						);
					DZB.REB(output,
						byteArray,
						array,
						array.Length
					);
				}
			}
		}

		/// <summary>
		/// Returns the leaf's string. A missing or non-string leaf gives the default GFC.B(14145)
		/// and a warning.
		/// </summary>
		private static String KJB(ImGearMetadataLeaf leaf)
		{
			String result = GFC.B(14145);
			if (null != leaf)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes)
					&& ImGearNativeDataTypes.STRING == (ImGearNativeDataTypes)leaf.NativeType
					&& null != leaf.Data)
				{
					if (leaf.Data is string)
					{
						result = (string)leaf.Data;
						return result;
					}
				}
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(14158)
					);
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(14364)
					);
			}
			return result;
		}

		/// <summary>
		/// Returns 8 only when the leaf's data converts to exactly 8 and 16 otherwise. A type
		/// mismatch warns but conversion is still attempted, and conversion failures are ignored,
		/// so the result stays 16.
		/// </summary>
		private static byte LJB(ImGearMetadataLeaf leaf)
		{
			byte result = 16;
			if (null != leaf)
			{
				//
				// bit depth
				//
				if (null != leaf.Data)
				{
					if (!(leaf.NativeType is ImGearNativeDataTypes)
						 || !(ImGearNativeDataTypes.UINT8 == (ImGearNativeDataTypes)(leaf.NativeType))
						 || !(leaf.Data is Byte))
					{
						ImGearWarning.D(
							ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
							GFC.B(14550)
							);
					}
					try
					{
						if (8 == Convert.ToUInt64(leaf.Data))
						{
							result = 8;
						}
					}
					catch (Exception)
					{
					}
				}
				else
				{
					ImGearWarning.D(
						ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
						GFC.B(14774)
						);
				}
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(14922)
					);
			}
			return result;
		}

		/// <summary>
		/// Reads a leaf as a byte clamped to 0..255. For example, 300 gives 255 and -5 gives 0. A
		/// type mismatch only warns. A missing leaf or failed conversion gives 0.
		/// </summary>
		private static byte MJB(ImGearMetadataTree tree, ImGearPNGTagIDs tag)
		{
			byte result = 0;
			ImGearMetadataLeaf Object = tree.Children.L(tag);
			if (null != Object)
			{
				if (!(Object.NativeType is ImGearNativeDataTypes) || ImGearNativeDataTypes.UINT8
					!= (ImGearNativeDataTypes)(Object.NativeType)
					 || (null == Object.Data || !(Object.Data is Byte)))
				{
					ImGearWarning.D(
						ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
						GFC.B(15102)
						);
				}
				try
				{
					Int64 value = Convert.ToInt64(Object.Data);
					if (value < 0)
					{
						value = 0;
					}
					if (value > 255)
					{
						value = 255;
					}
					result = (byte)value;
				}
				catch (Exception)
				{
				}
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(15207)
					);
			}
			return result;
		}

		/// <summary>
		/// Same as MJB but clamped to 0..65535. For example, 70000 gives 65535.
		/// </summary>
		private static UInt16 NJB(ImGearMetadataTree tree, ImGearPNGTagIDs tag)
		{
			UInt16 result = 0;
			ImGearMetadataLeaf Object = tree.Children.L(tag);
			if (null != Object)
			{
				if (!(Object.NativeType is ImGearNativeDataTypes)
					 || ImGearNativeDataTypes.UINT16 != (ImGearNativeDataTypes)(Object.NativeType)
					 || (null == Object.Data
						  || !(Object.Data is UInt16)))
				{
					ImGearWarning.D(
						ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
						GFC.B(15102)
						);
				}
				try
				{
					Int64 value = Convert.ToInt64(Object.Data);
					if (value < 0)
					{
						value = 0;
					}
					if (value > ushort.MaxValue)
					{
						value = ushort.MaxValue;
					}
					result = (ushort)value;
				}
				catch (Exception)
				{
				}
			}
			else
			{
				ImGearWarning.D(
					ImGearErrorCodes.SAVE_METADATA_NOT_CONVERTED,
					GFC.B(15337)
					);
			}
			return result;
		}

		/// <summary>
		/// Six bytes: four single bytes read with MJB, then one 16-bit value read with NJB at
		/// offset 4.
		/// </summary>
		private static byte[] OJB(ImGearMetadataTree tree)
		{
			byte[] data = new byte[6];
			data[0] = DZB.MJB(tree, ImGearPNGTagIDs.EXIF_GPSVERSIONID_0B);
			data[1] = DZB.MJB(tree, ImGearPNGTagIDs.EXIF_GPSVERSIONID_1B);
			data[2] = DZB.MJB(tree, ImGearPNGTagIDs.EXIF_GPSVERSIONID_2B);
			data[3] = DZB.MJB(tree, ImGearPNGTagIDs.EXIF_GPSVERSIONID_3B);
			CBB.O(
				DZB.NJB(
					tree,
					ImGearPNGTagIDs.EXIF_GPSLATITUDEREF2I),
				data,
				4,
				(ABB)1
			);
			return data;
		}

		/// <summary>
		/// Ten bytes: the same five tags as OJB, but each read with NJB and stored as a 16-bit
		/// big-endian value at offsets 0, 2, 4, 6 and 8.
		/// </summary>
		private static byte[] PJB(ImGearMetadataTree tree)
		{
			byte[] data = new byte[10];
			CBB.O(
				NJB(tree, ImGearPNGTagIDs.EXIF_GPSVERSIONID_0B),
				data,
				0,
				(ABB)1
			);
			CBB.O(
				DZB.NJB(
					tree,
					ImGearPNGTagIDs.EXIF_GPSVERSIONID_1B),
				data,
				2,
				(ABB)1
			);
			CBB.O(
				DZB.NJB(
					tree,
					ImGearPNGTagIDs.EXIF_GPSVERSIONID_2B),
				data,
				4,
				(ABB)1
			);
			CBB.O(
				DZB.NJB(
					tree,
					ImGearPNGTagIDs.EXIF_GPSVERSIONID_3B),
				data,
				6,
				(ABB)1
			);
			CBB.O(
				DZB.NJB(
					tree,
					ImGearPNGTagIDs.EXIF_GPSLATITUDEREF2I),
				data,
				8,
				(ABB)1
			);
			return data;
		}

	} // class DZB
} // namespace A
