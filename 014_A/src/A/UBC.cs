/*
 * Reads and writes Photoshop image resource blocks for the ImGear metadata tree. F walks a byte
 * range of signature-tagged blocks and turns each one into a child tree with a length leaf (tag
 * 2), an optional name leaf (tag 1008) and either raw bytes (tag 4) or a parsed subtree for the
 * IPTC resource (1028), adding a parsed JPEG2000 tree for resource 1060. G through P each decode
 * the payload of one resource type into leaves, and every reader method first switches the shared
 * reader to network byte order. C and D build a resolution resource (1005) from an
 * IImGearResolution. Q and WriteResourceBlocks serialise a tree back to the block layout, using
 * the same child tags F produces.
 */
using System;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;

namespace A {
	internal class UBC {

		// Class Constants

		private const string ResourceSignature = "8BIM";
		internal const string B = "PhotoshopImageResource";

		/// <summary>
		/// The private constructor leaves only the static members usable.
		/// </summary>
		private UBC() {
		}

		// *************************** Create Metadata ****************************
		// This section sync to Photoshop Image Resource Block spec

		#region Photoshop Image Resource Format
		internal struct QBC {
			/// <summary>
			/// Sixteen bytes in all (4+2+2+4+2+2), which is the buffer size C allocates; C fills
			/// and writes it and G reads it back in this same field order.
			/// </summary>
			public uint A;
			public ushort B;
			public ushort C;
			public uint D;
			public ushort E;
			public ushort F;
		}

		internal struct RBC {
			public uint A;
			public uint B;
			public uint C;
			public uint D;
			public uint E;
			public uint F;
			public ushort G;
			public ushort H;
			public int	 I;
		}

		/// <summary>
		/// Holds the values H reads: a uint, one byte, two length-prefixed strings and a trailing
		/// uint.
		/// </summary>
		internal class SBC {
			public uint A;
			public byte B;
			public string C;
			public string D;
			public uint E;
		}

		/// <summary>
		/// DB through PB carry the same numbers the methods below use as literal tags, for example
		/// DB 1005 for resolution in C, HB 1028 in F and WriteResourceBlocks, and PB 1060 in F.
		/// </summary>
		internal class TBC {
			public const int A = 1;
			public const int B = 2;
			public const int C = 0;
			public const int D = 1;
			public const int E = 2;
			public const int F = 3;
			public const int G = 4;
			public const int H = 5;
			public const int I = 6;
			public const int J = 7;
			public const int K = 8;
			public const int L = 9;
			public const int M = 1024;
			public const int N = 0;
			public const int O = 1;
			public const int P = 0;
			public const int Q = 1;
			public const int R = 2;
			public const int S = 0;
			public const int T = 1;
			public const int U = 2;
			public const int V = 3;
			public const int W = 0;
			public const int X = 1;
			public const int Y = 2;
			public const int Z = 65535;
			public const int AB = 65534;
			public const int BB = 26;
			public const int CB = 16;
			public const int DB = 1005;
			public const int EB = 1006;
			public const int FB = 1007;
			public const int GB = 1008;
			public const int HB = 1028;
			public const int IB = 1033;
			public const int JB = 1036;
			public const int KB = 1039;
			public const int LB = 1045;
			public const int MB = 1047;
			public const int NB = 1053;
			public const int OB = 1057;
			public const int PB = 1060;
			public const int VB = 1;
			public const int WB = 2;
			public const int XB = 1;
			public const int YB = 2;
			public const int ZB = 3;
			public const int AC = 4;
			public const int BC = 5;
			public const int CC = 65534;

			/// <summary>
			/// RB is built from JFC.B(27884), the same string F compares each block signature
			/// against and WriteResourceBlocks writes at the start of every block.
			/// </summary>
			public static byte[] QB = LBB.A(JFC.B(34206));
			public static byte[] RB = LBB.A(JFC.B(27884));
			public static byte[] SB = LBB.A(JFC.B(34215));
			public static byte[] TB = LBB.A(JFC.B(34224));
			public static byte[] UB = LBB.A(JFC.B(34233));

			/// <summary>
			/// Swaps the two bytes of a 16-bit value: for 0x1234, value&lt;&lt;8 gives 0x123400 and
			/// value&gt;&gt;8 gives 0x12, OR-ing gives 0x123412, and the ushort cast keeps 0x3412.
			/// </summary>
			public static ushort DC (ushort value) {
				return (ushort)((value<<8) | (value>>8));
			}
		}
		#endregion

		/// <summary>
		/// Builds a resolution resource tree tagged 1005 holding a 16-byte record in network byte
		/// order, with a tag 2 leaf giving the length 16 and a tag 4 leaf holding the bytes.
		/// </summary>
		public static ImGearMetadataTree C (IImGearResolution resolution) {
			ImGearMetadataTree tree = new ImGearMetadataTree(ImGearMetadataFormats.Photoshop, 1005, JFC.B(27810));
			byte[] buffer = new byte[16];

			// The writer covers exactly the 16-byte buffer, and the six writes below fill it with
			// nothing left over.
			YDB writer = YDB.YB(buffer, 0, buffer.Length, WDB.Big);
			writer.BC = DBB.Net;

			// Make sure the resolution is in inches
			resolution.ConvertUnits (ImGearResolutionUnits.Inch);

			QBC info = new QBC();
			// Rounds dots per inch to the nearest whole number and moves it into the upper 16
			// bits: 300/1 gives 300.5, truncated to 300, then 300<<16 = 0x012C0000; 72/1 gives
			// 0x00480000.
			info.A = (uint)((double)resolution.XNumerator / resolution.XDenominator + 0.5) << 16;
			info.D = (uint)((double)resolution.YNumerator / resolution.YDenominator + 0.5) << 16;
			info.B = 1; // inches
			info.E = 1; // inches
			info.C = 2; //cm
			info.F = 2; //cm

			// Writes the fields in struct order; G reads them back in the same order, so both must
			// change together.
			writer.IB ((int)info.A);
			writer.IB ((short)info.B);
			writer.IB ((short)info.C);
			writer.IB ((int)info.D);
			writer.IB ((short)info.E);
			writer.IB ((short)info.F);

			// Tag 2 carries the data length and tag 4 the payload, the two child tags
			// WriteResourceBlocks looks for when it serialises this resource.
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 2, (object)buffer.Length, (object)ImGearNativeDataTypes.Long, false, JFC.B(27831)));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 4, (object)buffer, (object)ImGearNativeDataTypes.Byte, false));

			return tree;
		}

		/// <summary>
		/// Replaces an existing resolution child of tree with a fresh one from C, so a found entry
		/// is swapped rather than a second one added; if none is found the new one is simply added.
		/// </summary>
		public static void D (ImGearMetadataTree tree, IImGearResolution resolution) {
			ImGearMetadataTree resolutionInfo = (ImGearMetadataTree)tree.Children.LookUp(ImGearPHOTOSHOPTagIDs.RESOLUTION_INFO);
			if (resolutionInfo != null) {
				tree.Children.Remove (resolutionInfo);
			}
			resolutionInfo = C (resolution);
			tree.Children.Add (resolutionInfo);
		}

		/// <summary>
		/// Called by F with the reader just past a resource's 4-byte length field; it steps back
		/// over that field, rereads it and parses that many bytes with YCC.O, marking the result as
		/// JPEG2000 with tag 2200. The caller restores the position afterwards.
		/// </summary>
		private static ImGearMetadataTree ReadJpeg2000Metadata (YDB reader) {
			reader.OB(-4, UDB.Current);
			int length = reader.FC();
			ImGearMetadataTree metadata = null;
			// A negative length, or one that runs past the reader's bound, gives null, and the
			// caller then adds no child for it.
			if (length >= 0 && reader.KB(reader.GB + length)) {
				using (Stream stream = new MemoryStream(reader.LC(length), false)) {
					metadata = YCC.O(stream);
					if (metadata != null) {
						metadata.Format = ImGearMetadataFormats.JPEG2000;
						metadata.Tag    = 2200;
					}
				}
			}
			return metadata;
		}

		/// <summary>
		/// Scans length bytes from the current position for signature-tagged blocks and adds one
		/// child tree to result for each accepted block.
		/// </summary>
		public static ImGearMetadataTree F (YDB reader, ImGearMetadataFormats format, int tag, int length) {
			//* Uses up all data in the current item
			ImGearMetadataTree result = new ImGearMetadataTree(format, tag);
			string signature;
			byte[] signatureBytes = new byte[4];
			ushort resourceId;
			byte[] data;
			int size = 0;
			int nameLength = 0;

			reader.BC = DBB.Net;
			// end bounds the scan, while each block's data size is checked against reader.JB
			// instead.
			long end = reader.GB + length;
			// Continues only while more than four bytes remain before end, enough for another
			// signature.
			while (reader.GB + signatureBytes.Length < end) {
				reader.MB (signatureBytes, 0, signatureBytes.Length);
				signature = LBB.E(signatureBytes.Length, signatureBytes, 0);
				// On a mismatch nothing more is read, so the next pass tests the following four
				// bytes; unmatched bytes are skipped four at a time.
				if (string.Compare(signature, 0, JFC.B(27884), 0, signature.Length) == 0) {

					// ID					2
					resourceId = (ushort)reader.DC();
					// Ids the dictionary knows get a null name; others get the name string from
					// JFC.B(27893).
					string name = ImGearMetadataDictionary.LookUp (ImGearMetadataFormats.Photoshop, resourceId).Tag == resourceId ? null : JFC.B(27893);

					// Name				variable
					int count = reader.LB();
					nameLength = count;
					size = count;
					// The length byte plus the name must total an even count, so after the length
					// byte already read: count 0 reads 1 pad byte, count 4 reads 5, count 5 reads
					// 5.
					int paddedLength = (size%2 == 0 ? size+1 : size);
					byte[] nameBytes = reader.LC(paddedLength);

					ImGearMetadataTree resource = new ImGearMetadataTree (ImGearMetadataFormats.Photoshop, resourceId, name);

					// Length				4
					size = reader.FC();
					// A zero, negative or overlong size drops the block: nothing is added and its
					// data is not skipped, so scanning resumes right after the length field.
					if(size > 0 && reader.GB + size <= reader.JB) {

						{
							if (nameLength > 0) {
								resource.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 1008, (object)(LBB.E(nameBytes)), (object)ImGearNativeDataTypes.String, false, JFC.B(27938)));
							}

							// The stored size is the unpadded length, which WriteResourceBlocks
							// writes back as the size field.
							resource.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 2, (object)(size), (object)ImGearNativeDataTypes.Long, false, JFC.B(27831)));

							// Data				variable
							if (resourceId == 1028) {
								data = reader.LC(size);
								// UZB.I works on a separate reader over the size bytes just read,
								// with WDB.None as its byte order setting.
								ImGearMetadataTree iptc = UZB.I(YDB.YB(data, 0, data.Length, WDB.None), ImGearMetadataFormats.Photoshop, 1028);
								if(iptc != null) {
									// A leaf tagged 33723 already in the resource is replaced by
									// the parsed tree; with none present the tree is just added.
									ImGearMetadataNode existing = (ImGearMetadataLeaf)resource.Children.LookUp(33723);
									if (existing == null) {
										resource.Children.Add (iptc);
									}
									else if (existing is ImGearMetadataLeaf) {
										resource.Children.Remove (existing);
										resource.Children.Add (iptc);
									}else {
										resource.Children.Add (iptc.Clone());
									}
								}
								// Data is padded to an even length in the stream: a size of 7
								// skips one pad byte, so the next signature starts 8 bytes after
								// the data began; an even size skips nothing.
								reader.OB((size%2 == 0 ? 0 : 1), UDB.Current);
							}else if(resourceId == 1060) {
								// start marks the data's first byte so the position can be
								// restored after ReadJpeg2000Metadata, which rereads the length
								// field and may stop anywhere in the data or return without
								// reading it.
								long start = reader.GB;
								ImGearMetadataTree xmp = ReadJpeg2000Metadata(reader);
								if (xmp != null) {
									resource.Children.Add (xmp);
								}
								// Seeking by start minus the current position returns to start, so
								// the same bytes are read again as the raw tag 4 leaf that
								// WriteResourceBlocks writes back; the parsed tree (tag 2200) is
								// not used when saving.
								reader.OB(start - reader.GB, UDB.Current);
								data = reader.LC(size);
								resource.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 4, (object)data, (object)ImGearNativeDataTypes.Byte, false));
								reader.OB((size%2 == 0 ? 0 : 1), UDB.Current);
							}else {
								data = reader.LC(size);
								resource.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 4, (object)data, (object)ImGearNativeDataTypes.Byte, false));
								reader.OB((long)(size%2 == 0 ? 0 : 1), UDB.Current);
							}
						}
						result.Children.Add (resource);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the 16-byte resolution record in the same field order C writes it, giving six
		/// PhotoshopResInfo leaves tagged 0 to 5.
		/// </summary>
		public static ImGearMetadataTree G (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all the data in the buffer
			reader.BC = DBB.Net;

			QBC info = new QBC();
			info.A = (uint)reader.FC();
			info.B = (ushort)reader.DC();
			info.C = (ushort)reader.DC();
			info.D = (uint)reader.FC();
			info.E = (ushort)reader.DC();
			info.F = (ushort)reader.DC();


			ImGearMetadataTree tree = new ImGearMetadataTree (format, tag);
			// Leaves 0 and 3 keep the raw values with the whole number in the upper 16 bits, for
			// example 0x012C0000 for 300.
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 0, (object)info.A, (object)ImGearNativeDataTypes.Unsigned, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 1, (object)info.B, (object)ImGearNativeDataTypes.Unsigned, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 2, (object)info.C, (object)ImGearNativeDataTypes.Unsigned, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 3, (object)info.D, (object)ImGearNativeDataTypes.Unsigned, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 4, (object)info.E, (object)ImGearNativeDataTypes.Unsigned, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopResInfo, 5, (object)info.F, (object)ImGearNativeDataTypes.Unsigned, false));

			return tree;
		}

		/// <summary>
		/// Decodes a record into five PhotoshopAlpha leaves; returns null unless reader.JB exceeds
		/// 28 and both string lengths fit within reader.JB.
		/// </summary>
		public static ImGearMetadataTree H (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataTree tree = null;

			reader.BC = DBB.Net;
			if (reader.JB > 28) {
				SBC info = new SBC();

				info.A = (uint)reader.FC();
				
				info.B = reader.LB();
				int count = reader.FC();
				// count is in characters at two bytes each, so a count of 5 needs 10 bytes; the
				// long multiply keeps a large count from overflowing int before the bound check.
				if (count < 0 || reader.GB + (long)count * sizeof(char) > reader.JB) {
					return tree;
				}
				byte[] bytes = reader.LC(count*sizeof(char));

				// Both strings are decoded with the encoding named by JFC.B(27953), two bytes per
				// character as counted above.
				Encoding encoding = Encoding.GetEncoding(JFC.B(27953));

				info.C = encoding.GetString (bytes, 0, bytes.Length);
				count = reader.FC();
				if (count < 0 || reader.GB + (long)count * sizeof(char) > reader.JB) {
					return tree;
				}
				bytes = reader.LC(count*sizeof(char));
				info.D = encoding.GetString (bytes, 0, bytes.Length);
				info.E = (uint)reader.FC();
				// The tree is created only after every field is read, so a failed length check
				// returns null rather than a partial tree.
				tree = new ImGearMetadataTree (format, tag);
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopAlpha, 0, (object)info.A, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopAlpha, 1, (object)info.B, (object)ImGearNativeDataTypes.Char, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopAlpha, 2, (object)info.C, (object)ImGearNativeDataTypes.String, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopAlpha, 3, (object)info.D, (object)ImGearNativeDataTypes.String, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopAlpha, 4, (object)info.E, (object)ImGearNativeDataTypes.Unsigned, false));
			}
			return tree;
		}

		/// <summary>
		/// Reads 28 bytes, six uints then two ushorts, into nine PhotoshopDisplayInfo leaves;
		/// returns null unless reader.JB exceeds 28.
		/// </summary>
		public static ImGearMetadataTree I (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataTree tree = null;
			reader.BC = DBB.Net;
			if (reader.JB > 28) {
				RBC info = new RBC();

				info.A = (uint)reader.FC();
				info.B = (uint)reader.FC();
				info.C = (uint)reader.FC();
				info.D = (uint)reader.FC();
				info.E = (uint)reader.FC();
				info.F = (uint)reader.FC();
				info.G = (ushort)reader.DC();
				info.H = (ushort)reader.DC();
				// The ninth value is the reader position after those 28 bytes, not a field from
				// the data; with reading started at position 0 it would be 28.
				info.I = (int)reader.GB;

				tree = new ImGearMetadataTree(format, tag);
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 0, (object)info.A, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 1, (object)info.B, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 2, (object)info.C, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 3, (object)info.D, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 4, (object)info.E, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 5, (object)info.F, (object)ImGearNativeDataTypes.Unsigned, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 6, (object)info.G, (object)ImGearNativeDataTypes.Long, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 7, (object)info.H, (object)ImGearNativeDataTypes.Long, false));
				tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopDisplayInfo, 8, (object)info.I, (object)ImGearNativeDataTypes.Int, false));
			}
			return tree;
		}

		/// <summary>
		/// Turns all remaining bytes into a string array via VCC.KCC.FP; the leaf always gets
		/// format Photoshop and tag 1045 whatever format and tag are passed, and empty input gives
		/// null.
		/// </summary>
		public static ImGearMetadataLeaf J (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataLeaf leaf = null;
			reader.BC = DBB.Net;
			if (reader.JB > 0) {
				string[] names = VCC.KCC.FP(reader.LC((int)reader.JB));
				leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Photoshop, 1045, (object)names, (object)ImGearNativeDataTypes.String, false, JFC.B(27964));
			}
			return leaf;
		}

		/// <summary>
		/// Works as J does but parses with VCC.KCC.EP and tags the leaf 1006.
		/// </summary>
		public static ImGearMetadataLeaf K (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataLeaf leaf = null;
			reader.BC = DBB.Net;
			if (reader.JB > 0) {
				string[] names = VCC.KCC.EP(reader.LC((int)reader.JB));
				leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Photoshop, 1006, (object)names, (object)ImGearNativeDataTypes.String, false, JFC.B(27999));
			}
			return leaf;
		}

		/// <summary>
		/// Reads just the first two bytes as a signed short into a leaf tagged 1047, so 0xFFFF
		/// comes out as -1.
		/// </summary>
		public static ImGearMetadataLeaf L (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataLeaf leaf = null;
			reader.BC = DBB.Net;
			if (reader.JB > 0) {
				short value = (short)reader.DC();
				leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Photoshop, 1047, (object)value, (object)ImGearNativeDataTypes.Short, false, JFC.B(28020));
			}
			return leaf;
		}

		/// <summary>
		/// Reads as many whole 4-byte ints as fit and leaves any remainder unread: a JB of 10 gives
		/// 2 ints with 2 bytes left. The leaf is tagged 1053 inside a tree with the given format
		/// and tag.
		/// </summary>
		public static ImGearMetadataTree M (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataTree tree = null; 
			reader.BC = DBB.Net;
			if (reader.JB >= 4) {
				int count = (int)reader.JB / sizeof(int);
				if (count > 0) {
					int[] values = new int[count];
					for (int index = 0; index < count; index++) {
						values[index] = reader.FC();
					}
					tree = new ImGearMetadataTree (format, tag);
					tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 1053, (object)values, (object)ImGearNativeDataTypes.Int, false, JFC.B(28055)));
				}
			}
			return tree;
		}

		/// <summary>
		/// Unlike the other readers this always returns a tree, even for empty input, with leaf 0
		/// holding the byte count and leaf 1 the bytes.
		/// </summary>
		public static ImGearMetadataTree N (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all the data in the buffer
			reader.BC = DBB.Net;
			byte[] data = reader.LC((int)reader.JB);
			ImGearMetadataTree tree = new ImGearMetadataTree (format, tag);
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopXMPMetadata, 0, (object)data.Length, (object)ImGearNativeDataTypes.Int, false));
			tree.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.PhotoshopXMPMetadata, 1, (object)data, (object)ImGearNativeDataTypes.Byte, false));
			return tree;
		}

		/// <summary>
		/// Keeps only the first string EP returns, as the 1008 name leaf; null when there are no
		/// bytes or no strings.
		/// </summary>
		public static ImGearMetadataLeaf O (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataLeaf leaf = null;
			reader.BC = DBB.Net;
			if (reader.JB > 0) {
				string[] names = VCC.KCC.EP(reader.LC((int)reader.JB));
				if (names.Length != 0) {
					leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Photoshop, 1008, (object)names[0], (object)ImGearNativeDataTypes.String, false, JFC.B(27938));
				}
			}
			return leaf;
		}

		/// <summary>
		/// An exception from the ImGearColorProfile constructor propagates out of P before the leaf
		/// is made; otherwise the raw bytes become a leaf tagged 1039.
		/// </summary>
		public static ImGearMetadataLeaf P (YDB reader, ImGearMetadataFormats format, int tag) {
			//* Uses up all data left in the buffer
			ImGearMetadataLeaf leaf = null;
			reader.BC = DBB.Net;
			if (reader.JB > 0) {
				byte[] data = reader.LC((int)reader.JB);
				ImGearColorProfile profile = new ImGearColorProfile(data);
				leaf = new ImGearMetadataLeaf (ImGearMetadataFormats.Photoshop, 1039, (object)data, (object)ImGearNativeDataTypes.Byte, false, JFC.B(28106));
			}
			return leaf;
		}

		// *************************** Save Metadata ****************************

		public static byte[] Q (ImGearMetadataTree tree) {
			// A null tree gives null, while a tree with no writable resources gives an empty array
			// from WriteResourceBlocks.
			byte[] result = null;
			if (tree != null) {
				result = WriteResourceBlocks (tree);
			}
			return result;
		}

		// This function writes a Photoshop Data Block.  The format for a
		// Photoshop Data Block is:
		//			0-3: '8BIM' (4 bytes) Photoshop's Constant ID
		//			4-5: ID (2 bytes) ID number of this data block
		//			6-n: Name  Zero-padded, length is string length
		//			     Stored as a Pascal String description
		//			n+1: size (4bytes) size of the following data buffer
		//				 Padded to even number of bytes (not included in size)
		//           + : Data Buffer
		private static byte[] WriteResourceBlocks (ImGearMetadataTree tree) {
			//* Create a byte array from whatever tags that have Photoshop as
			//* their format from a ImGearMetadataTree
			byte[] result = new byte[0]; 
			ImGearMetadataNode node;
			short resourceId = 0;
			int dataLength = 0;

			// Only subtrees directly under tree become blocks; leaves at this level are passed
			// over.
			for (int index = 0; index < tree.Children.Count; index++) {
				node = tree.Children [index];
				if (node is ImGearMetadataTree) {
					ImGearMetadataTree resource = (ImGearMetadataTree)node;
					ImGearMetadataNode child;
					// The short cast makes tags above 32767 negative, and the resourceId > 0 check
					// below then skips them.
					resourceId = (short)node.Tag;
					dataLength = 0;
					byte[] data = new byte[0];
					string name = null;
					// Later children overwrite earlier ones, so a tag 2 leaf that follows a 1028
					// subtree replaces the rebuilt length.
					for (int childIndex = 0; childIndex < resource.Children.Count; childIndex++) {
						child = resource.Children [childIndex];
						if (child is ImGearMetadataLeaf) {
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
							if ((leaf.NativeType != null) && leaf.NativeType is ImGearNativeDataTypes) {
								ImGearNativeDataTypes nativeType = (ImGearNativeDataTypes)leaf.NativeType;
								if (nativeType == ImGearNativeDataTypes.Byte && (child.Tag == 4)) {
									data = (byte[])leaf.Data;
								} else {
									if (nativeType == ImGearNativeDataTypes.Long || nativeType == ImGearNativeDataTypes.Short) {
										if (child.Tag == 2) {
											// The size comes from this leaf, not from data.Length;
											// the size field and the final padding use it, while
											// all of data is copied.
											dataLength = (int)((ImGearMetadataLeaf)child).Data;
											continue;
										}
									}
									if (nativeType == ImGearNativeDataTypes.String && (child.Tag == 1008)) {
										name = (string)((ImGearMetadataLeaf)child).Data;
										// Trimmed to 254 characters, keeping the length within the
										// one-byte Pascal length written below.
										if (name.Length > 254) {
											name = name.Substring(0, 254);
										}
									}
								}
							}
						} else {
							// A non-leaf child tagged 1028 is serialised with UZB.M and supplies
							// both the data and its length.
							if (child.Tag == 1028) {
								data = UZB.M((ImGearMetadataTree)child);
								dataLength = data.Length;
							}
						}
					}
					// A block is written only with a positive id, a positive size and non-empty
					// data; otherwise this resource adds no bytes.
					if (resourceId > 0 && dataLength > 0 && data.Length > 0) {
						int[] lengths = new int[1];
						lengths [0] = dataLength;
						short[] ids = new short[1];
						byte[] bytes = new byte[0];
						ids [0] = resourceId;

						// Signature
						result = (byte[])UAB.K (result, result.Length + JFC.B(27884).Length);
						// Copies the signature string's characters backwards into the new tail,
						// keeping only the low byte of each char.
						for (int source = JFC.B(27884).Length - 1, target = result.Length - 1; source >= 0; source--, target--) {
							result [target] = unchecked((byte)JFC.B(27884) [source]);
						}

						result = (byte[])UAB.K (result, result.Length + 2);

						// Resource ID
						bytes = UAB.A((int)2, ids, 0, DBB.Net);
						result [result.Length - 2] = bytes [0];
						result [result.Length - 1] = bytes [1];

						// Pascal String
						if (name != null) {
							// Length byte, name and padding total an even count: a 5-byte name
							// takes 6 bytes with no pad, a 2-byte name takes 4 with one pad byte
							// at the end.
							byte[] nameBytes = LBB.A(name);
							// Pad name section to an even length
							int padding = 1 - nameBytes.Length % 2;
							// Make room for the Pascal String (including padding)
							result = (byte[])UAB.K (result, result.Length + nameBytes.Length + 1 + padding);
							// create a byte at the front of the name of the name length
							// This is the Pascal String
							result[result.Length - 1 - nameBytes.Length - padding] = (byte)nameBytes.Length;
							// Add in the string
							for (int position = 0; position < nameBytes.Length; position++) {
								// Each name byte lands after the length byte, leaving any pad byte
								// as the last byte of the section.
								result[result.Length - nameBytes.Length + position - padding] = nameBytes[position];
							}
						} else {
							// Add in a zero length string and padding
							result = (byte[])UAB.K (result, result.Length + 2);
							// Two bytes, a zero length and its pad, matching the count 0 case that
							// F reads back as one pad byte.
							result [result.Length - 2] = result [result.Length - 1] = (byte)0;
						}

						// Data size
						result = (byte[])UAB.K (result, result.Length + 4);
						// Written in network order, so a size of 16 becomes 00 00 00 10.
						bytes = UAB.A((int)4, lengths, 0, DBB.Net);
						result [result.Length - 4] = bytes [0];
						result [result.Length - 3] = bytes [1];
						result [result.Length - 2] = bytes [2];
						result [result.Length - 1] = bytes [3];

						// Data
						result = (byte[])UAB.K (result, result.Length + data.Length);
						// Data is copied backwards so its last byte ends at the array's end.
						for (int source = data.Length - 1, target = result.Length - 1; source >= 0; source--, target--) {
							result [target] = data [source];
						}

						// pad to even number of bytes
						if (dataLength % 2 > 0) {
							// F skips one byte after odd-sized data, matching this extra byte.
							result = (byte[])UAB.K (result, result.Length + 1);
						}
					}
				}
			}
			return result;
		}
	}
}
