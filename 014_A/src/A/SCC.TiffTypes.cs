/*
 * Measures and writes TIFF image file directories (IFDs) from ImageGear metadata trees, and
 * declares the option, entry and saver types the TIFF codec uses. JCC.V looks up one directory
 * entry by tag, and JCC.W uses those lookups to decide whether a directory holds image data the
 * caller accepts. JCC.Z makes two passes over the same filtered leaves: the first writes the entry
 * table and gives each large value an even offset, and the second writes those values in the same
 * order so that the bytes land at the offsets already written. When no writer is passed, only the
 * size is computed.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    // This class represents the TIFF file format extension codec.

    internal partial class SCC : LY
    {
        #region TIFF-specific types

        public partial class JCC
        {
            /// <summary>
            /// Linear scan of B that returns the first entry whose tag equals tag, so duplicates
            /// after it are never seen. With no match it returns a fresh ICC, and callers read B !=
            /// 0 as "found".
            /// </summary>
            public ICC V(ushort tag)
            {
                ICC result = new ICC();
                for (int i = 0; i < B.Length; i++)
                {
                    if (B[i].B == tag)
                    {
                        result = B[i];
                        break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns true only when the directory has image data (strip offsets, tile offsets or
            /// JPEG interchange data) and is not a reduced image or mask the caller has ruled out.
            /// A directory without image data gives false whatever the flags say.
            /// </summary>
            public static bool W(JCC directory, bool allowReduced, bool allowMask)
            {
                bool hasColorChannels = false;
                bool isReducedImage = false;
                bool isMask = false;

                // StripOffsets, TileOffsets, JPEGInterchangeFormat
                ICC stripOffsets = directory.V(273);
                if ((stripOffsets.B != 0) ||
                    (directory.V(324).B != 0) ||
                    (directory.V(513).B != 0))
                {
                    hasColorChannels = true;
                }

                // NewSubfileType
                ICC subfileType = directory.V(254);
                if (subfileType.B != 0)
                {
                    // Bit 0 (value 1) marks a reduced-resolution image and bit 2 (value 4) a
                    // transparency mask, so a value of 5 sets both flags.
                    int value = subfileType.E;
                    if ((value & 1) != 0)
                        isReducedImage = true;
                    if ((value & 4) != 0)
                        isMask = true;
                }
                else
                {
                    // SubfileType
                    subfileType = directory.V(255);
                    // The older SubfileType tag is read only when NewSubfileType is absent, and
                    // only its value 2 counts as reduced.
                    if (subfileType.B != 0)
                    {
                        if ((ushort)subfileType.E == 2)
                        {
                            isReducedImage = true;
                        }
                    }
                }

                if (hasColorChannels)
                {
                    if (!allowReduced && isReducedImage)
                        return false;
                    if (!allowMask && isMask)
                        return false;

                    return true;
                }

                return false;
            }

            #region Help functions

            /// <summary>
            /// Byte length of a directory header from offset: 2 bytes of entry count, 12 per entry,
            /// 4 for the next-directory offset. For example, offset 0 with 3 entries gives 0 + 2 +
            /// 36 + 4 = 42.
            /// </summary>
            private static int X(int offset, int entriesNumber)
            {
                return offset + 2 + entriesNumber * 12 + 4;
            }

            /// <summary>
            /// Size-only call: a null writer makes Z count bytes without writing anything.
            /// </summary>
            public static int Y(ImGearMetadataTree tree)
            {
                return Z(tree, (VDB)null);
            }

            public static int Z(ImGearMetadataTree tree, VDB writer)
            {
                return Z(tree, writer, 0, 0);
            }

            /// <summary>
            /// Counts a string's characters plus one terminating NUL unless the last character is
            /// already 0. "abc" and "abc\0" both give 4, and an empty string gives 0.
            /// </summary>
            private static int AB(string text)
            {
                int result = text.Length;
                if (result > 0)
                {
                    if (text[result - 1] != 0)
                        result++;
                }
                return result;
            }

            /// <summary>
            /// Counts the leaves that Z will write. It must use the same filter (non-Void type, not
            /// rejected by INB) as both passes in Z, or the written entry count will not match the
            /// entries that follow it.
            /// </summary>
            private static int BB(ImGearMetadataTree tree)
            {
                int val = 0;

                foreach (ImGearMetadataNode node in tree.Children)
                {
                    if (node is ImGearMetadataLeaf)
                    {
                        ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                        if (leaf.NativeType != ImGearNativeDataTypes.Void)
                        {
                            if (!INB((ImGearTIFTagIDs)leaf.Tag))
                            {
                                val++;
                            }
                        }
                    }
                }

                return val;
            }

            /// <summary>
            /// Returns the size in bytes of one meta-node that could be written in TIFF's
            /// IFD.  This includes 12 bytes for each entry, and four bytes for the directory
            /// offset uint32_t.  The total size is rounded up to an even number of bytes.  Also,
            /// if the data takes more than 4 bytes, then the aggregate space enlarges the
            /// current requirements.
            /// </summary>
            /// <param name="tree">Metadata tree holding the directory entries.</param>
            /// <param name="writer">Stream to write into, or null to compute the size only.</param>
            /// <param name="baseOffset">Offset that the written positions are relative to.</param>
            /// <param name="nextDirectoryOffset">Offset of the next directory.</param>
            /// <returns>The size of the directory with its data.</returns>
            public static int Z(ImGearMetadataTree tree, VDB writer, int baseOffset, int nextDirectoryOffset)
            {
                if (tree == null)
                    return 0;

                // Entry count written at the head of the directory, taken in advance because it
                // precedes the entries.
                int directoryEntriesNumber = BB(tree);
                ICC entry = new ICC();
                int dataSize;
                UBC typeInfo;
                // Offsets are relative to baseOffset. Without a writer they start at 0, so the
                // returned size does not depend on position.
                int startOffset = (writer != null) ? (int)writer.GB - baseOffset : 0;
                // Data too large for an entry goes right after the header, so the first such value
                // starts at the offset X returns.
                int offset = X(startOffset, directoryEntriesNumber);
                ABB byteOrder = (writer != null) ? writer.BC : default(ABB);
                // The entry count comes first, as a short.
                writer?.IB((short)directoryEntriesNumber);
                for (int j = 0; j < tree.Children.Count; j++)
                {
                    if (tree.Children[j] is ImGearMetadataLeaf)
                    {
                        ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)tree.Children[j];
                        if (leaf.NativeType != ImGearNativeDataTypes.Void)
                        {
                            if (!INB((ImGearTIFTagIDs)leaf.Tag))
                            {
                                entry.B = (ushort)leaf.Tag;

                                typeInfo = AMB(leaf.NativeType);

                                entry.C = (short)typeInfo.A;

                                if (leaf.Data is Array)
                                {
                                    entry.D = ((Array)leaf.Data).Length;
                                }
                                else if (leaf.Data is string)
                                {
                                    entry.D = AB((string)leaf.Data);
                                }
                                else
                                {
                                    entry.D = 1;
                                }

                                // typeInfo.C acts as the byte size of one element, so the total is
                                // count times element size. The 4-byte check picks between storing
                                // the value inline and storing an offset.
                                dataSize = entry.D * typeInfo.C;
                                if (dataSize > 4)
                                {
                                    // Adds the low bit of offset, rounding an odd offset up to
                                    // even: 35 becomes 36, while 30 stays 30.
                                    offset += offset - (offset >> 1 << 1);
                                    entry.E = offset;
                                    offset += dataSize;
                                }
                                else
                                {
                                    // Values of 4 bytes or less are packed into the entry's own
                                    // value field in the stream's byte order. In the size-only
                                    // pass the byte order is a default, which does not affect the
                                    // size.
                                    entry.E = CMB(typeInfo.A, entry.D, byteOrder, leaf.Data);
                                }

                                if (writer != null)
                                {
                                    // ImageSourceData is written as UNDEFINED
                                    if (entry.B == 37724)
                                        entry.C = 7;
                                    // Tag, type, count and value/offset are written in that order,
                                    // which are the 12 bytes per entry that X counts.
                                    writer.IB(entry.B);
                                    writer.IB(entry.C);
                                    writer.IB(entry.D);
                                    writer.IB(entry.E);
                                }
                            }
                        }
                    }
                }

                // The next-directory link closes the entry table, so the data area starts at the
                // offset X gave.
                writer?.IB(nextDirectoryOffset);
                if (writer != null)
                {
                    // Resets offset to replay the first pass exactly. Each padding byte and data
                    // block must match the offsets already written into the entries.
                    offset = X(startOffset, directoryEntriesNumber);
                    for (int j = 0; j < tree.Children.Count; j++)
                    {
                        ImGearMetadataLeaf leaf = tree.Children[j] as ImGearMetadataLeaf;
                        if (leaf == null)
                            continue;
                        if (leaf.NativeType != ImGearNativeDataTypes.Void)
                        {
                            if (!INB((ImGearTIFTagIDs)leaf.Tag))
                            {
                                entry.B = (ushort)leaf.Tag;
                                typeInfo = AMB(leaf.NativeType);

                                entry.C = (short)typeInfo.A;

                                if (leaf.Data is Array)
                                {
                                    entry.D = ((Array)leaf.Data).Length;
                                }
                                else if (leaf.Data is string)
                                {
                                    entry.D = AB((string)leaf.Data);
                                }
                                else
                                {
                                    entry.D = 1;
                                }

                                dataSize = entry.D * typeInfo.C;
                                if (dataSize > 4)
                                {
                                    // An odd position gets one zero byte, the same rounding the
                                    // first pass applied when it assigned this value's offset.
                                    if (offset - (offset >> 1 << 1) > 0)
                                    {
                                        offset++;
                                        byte padding = 0;
                                        writer.IB(padding);
                                    }

                                    // Only the values over 4 bytes are written here, because the
                                    // smaller ones are already stored inline in their entries.
                                    byte[] values = DMB(typeInfo.A, entry.D, byteOrder, leaf.Data);
                                    writer.IB(values);
                                    offset += dataSize;
                                }
                            }
                        }
                    }
                }

                // Total bytes from the directory start through its last data block. For example, 2
                // entries at start 0 give a header end of 30, a 10-byte value at 30 to 40 and a
                // 4-byte inline value, for a size of 40.
                int size = offset - startOffset;
                // An odd total is rounded to even with one trailing zero byte, and the byte is
                // written only when a writer is present.
                if (size - (size >> 1 << 1) > 0)
                {
                    byte padding = 0;
                    size++;
                    writer?.IB(padding);
                }

                return size;
            }
            #endregion
        }

        /// <summary>
        /// Public option fields with set defaults, such as fill order MSB_TO_LSB, compression AUTO
        /// and ZB of 32768. Nothing in this class checks or derives them.
        /// </summary>
        public class KCC : BY
        {
            #region Instance variables

            public ImGearFillOrder VB = ImGearFillOrder.MSB_TO_LSB;
            public bool UB = false;
            public bool XB = true;
            public ImGearPhotoInterpretations WB;
            public int ZB = 32768;
            public ImGearStripModes YB;
            public int AC = 1;
            public ImGearCompressions BC = ImGearCompressions.AUTO;
            public bool CC = false;
            public bool DC = false;
            public bool EC = false;
            public bool FC = false;
            public bool GC = true;
            public bool HC = false;
            public int IC;
            public int JC;
            public int KC;
            public int LC;
            public string NC = String.Empty;
            public bool MC = false;
            public bool MB = false;
            public bool NB = true;
            public ImGearTIFFBitonalPaletteMode PC;
            public bool OC = true;
            public bool QC = false;
            #endregion
        }

        #endregion

        #region Written frame data types

        /// <summary>
        /// Groups two directory entries with the metadata node they belong to.
        /// </summary>
        private struct OCC
        {
            public ICC A;
            public ICC B;
            public ImGearMetadataNode C;
        }

        /// <summary>
        /// Five unnumbered members, so their values are 0 to 4 in declaration order. MCC.B and
        /// PCC.B report one of them.
        /// </summary>
        internal enum LCC
        {
            A,
            B,
            C,
            D,
            E
        }

        #endregion

        #region Internal Image Handling structures

        /// <summary>
		/// DIBHandling class is an abstract class which provides means to handle DIB
		/// uniformly while reading.
		/// </summary>
		internal abstract class MCC
		{
            /// <summary>
            /// Produces a data unit (NCC) from a DIB and the given stream and helper objects, and B
            /// reports which LCC kind the handler is.
            /// </summary>
            public abstract NCC A(ImGearDIB A, HCC B, VDB C, TZ D);
			public abstract LCC B { get; }
		}

		/// <summary>
		/// DataUnit class is an abstract class which provides means to hold raw data
		/// in a unified fashion and to be able to convert these units to connected image.
		/// </summary>
		internal abstract class NCC
		{
			/// <summary>
			/// Abstract; each subclass decides how the unit uses the stream and the two ints and
			/// what it returns.
			/// </summary>
			public abstract int X(VDB A, int B, int C);
		}

		/// <summary>
		/// DIBSaving class is an abstract class which provides saving facilities
		/// related to a particular DIB being saved.
		/// </summary>
		internal abstract class PCC
		{
            /// <summary>
            /// Produces a QCC saver for one DIB and the given save options. B reports the handler's
            /// LCC kind, as in MCC.
            /// </summary>
            public abstract QCC A(ImGearDIB A, HCC B, VDB C, XY D, WZ E, ImGearSaveOptions F);
			public abstract LCC B { get; }
		}

		/// <summary>
		/// DataUnitExportingSaver class is an abstract class which provides saving of
		/// DataUnit connected image into a connected container.
		/// </summary>
		internal abstract class QCC
		{
            /// <summary>
            /// Abstract pair: AB takes the stream and four ints and returns an int, and BB takes no
            /// arguments.
            /// </summary>
            public abstract int AB(VDB A, int B, int C, int D, int E);
            public abstract void BB();
		}

		// class RCC represents the connected structure saver.
		// This is used to save connected image into a given connected container
		public class RCC : WZ
		{
			#region WZ overridables

			/// <summary>
			/// Passes the byte array and both ints straight to the stream's IB overload, so RCC
			/// adds no buffering or conversion.
			/// </summary>
			public override void P(VDB A, byte[] B, int C, int D)
			{
				A.IB(B, C, D);
			}

			/// <summary>
			/// Same forwarding for short arrays.
			/// </summary>
			public override void P(VDB A, short[] B, int C, int D)
			{
				A.IB(B, C, D);
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// These enums carry only explicit numbers. Code that casts stored values into them depends
		/// on those numbers, not on declaration order.
		/// </summary>
		public enum ACC
		{
			A = 1,
			B = 2,
			C = 4,
		}

		public enum BCC
		{
			A = 1,
			B = 2,
		}

		public enum CCC
		{
			A = 2,
			B = 3,
			C = 4,
			D = 10,
			E = 11,
			F = 12,
		}

		public enum DCC : ushort
		{
			A = 0,
			B = 1,
			C = 2,
		}

		public enum ECC : ushort
		{
			A = 0,
			B = 1,
			C = 2,
		}

		/// <summary>
		/// A is 2 and B is 1, so declaration order here runs against numeric order.
		/// </summary>
		public enum VBC : ushort
		{
			A = 2,
			B = 1,
		}

		public enum WBC : ushort
		{
			A = 1,
			B = 2,
			C = 3,
		}

		public enum XBC : ushort
		{
			A = 1,
			B = 2,
			C = 3,
			D = 4,
			E = 5,
			F = 6,
			G = 7,
			H = 8,
			I = 9,
			J = 10,
			K = 11,
			L = 12,
			M = 13,
		}

		public enum YBC : ushort
		{
			A = 1,
			B = 2,
		}

		public enum ZBC : ushort
		{
			A = 1,
			B = 2,
			C = 3,
		}
	}
}
