/*
 * Copies the TIFF directories of one stream into another while replacing selected metadata tags
 * for one image, reads resolution values from TIFF metadata, and drives saving of a raster page
 * with an optional thumbnail. IP checks the metadata head and hands off to XNB. XNB reads every
 * directory of the source, then writes each one through UNB, except the directory of the requested
 * image, which goes through WNB so that tags from the metadata tree are merged in. UNB and WNB
 * both reserve the entry table first, let the per-entry methods write out-of-line values after it,
 * then go back to fill in the table and the next-directory link. Strip or tile offsets get zero
 * placeholders during the entry pass and are filled by SNB once all other values are written. EQ
 * reads the directory-index state from the stream's property dictionary through YNB before writing
 * and stores the updated state through ZNB afterwards.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections.Generic;

namespace A
{
    internal partial class SCC : LY
    {
        /// <summary>
        /// Builds an ImGearResolution from the RES_UNIT, X_RES and Y_RES leaves that JY returns for
        /// tree. A part that is missing, or has a type not handled here, keeps its starting value
        /// (numerator 0, denominator 1). A zero denominator on either axis resets the whole result,
        /// so the returned denominators are never zero.
        /// </summary>
        public static ImGearResolution GNB(ImGearMetadataTree tree, ImGearResolutionUnits defaultUnits)
        {
            var result = new ImGearResolution(0);
            // Stays at default(WBC) when RES_UNIT is absent or its data is neither a short, an int
            // nor a non-empty array, and the mapping below then works from that default.
            var resolutionUnit = default(WBC);
            var imGearMetadataLeaf = JY(tree, ImGearTIFTagIDs.RES_UNIT);
            if (imGearMetadataLeaf != null)
            {
                // The unit may be boxed as a short, an int or an array; each form is narrowed
                // through short and ushort before becoming WBC.
                if (imGearMetadataLeaf.Data is short)
                {
                    resolutionUnit = (WBC)(ushort)(short)imGearMetadataLeaf.Data;
                }
                else if (imGearMetadataLeaf.Data is int)
                {
                    var obj = imGearMetadataLeaf.Data;
                    resolutionUnit = (WBC)(ushort)(short)(int)obj;
                }
                else
                {
                    var obj2 = imGearMetadataLeaf.Data as Array;
                    if (obj2 != null)
                    {
                        var obj3 = imGearMetadataLeaf.Data;
                        // FMB turns the array into int values. Only the first element is used, and
                        // a null or empty result leaves the unit unset.
                        int[] array = FMB(obj3, null);
                        if (array != null && array.Length != 0)
                        {
                            resolutionUnit = (WBC)(ushort)(short)array[0];
                        }
                    }
                }
            }
            // WBC.A maps to 0, WBC.B to 2, WBC.C to 3, and any other value falls back to
            // defaultUnits. For example, WBC.B gives Units 2 whatever defaultUnits is.
            int units;
            if (resolutionUnit != WBC.A)
            {
                if (resolutionUnit != WBC.B)
                {
                    if (resolutionUnit != WBC.C)
                    {
                        units = (int)defaultUnits;
                    }
                    else
                    {
                        units = 3;
                    }
                }
                else
                {
                    units = 2;
                }
            }
            else
            {
                units = 0;
            }
            result.Units = (ImGearResolutionUnits)units;
            // Both axes start at 0/1, so a missing X_RES or Y_RES still leaves a valid
            // denominator.
            result.YNumerator = 0;
            result.XNumerator = 0;
            result.YDenominator = 1;
            result.XDenominator = 1;
            ImGearMetadataLeaf imGearMetadataLeaf2 = JY(tree, ImGearTIFTagIDs.X_RES);
            if (imGearMetadataLeaf2 != null)
            {
                if (imGearMetadataLeaf2.Data is ImGearRationalInt)
                {
                    var rationalInt = (ImGearRationalInt)imGearMetadataLeaf2.Data;

                    result.XNumerator = rationalInt.Numerator;
                    result.XDenominator = rationalInt.Denominator;
                }
                else if (imGearMetadataLeaf2.Data is Array)
                {
                    // An array holds either an ImGearRationalInt in its first slot or two plain
                    // ints, numerator then denominator; for example {300, 1} gives XNumerator 300
                    // and XDenominator 1. The int casts throw if the elements are boxed as another
                    // type.
                    var arr = (Array)imGearMetadataLeaf2.Data;
                    if (arr.GetValue(0) is ImGearRationalInt)
                    {
                        var otherValue = (ImGearRationalInt)arr.GetValue(0);

                        result.XNumerator = otherValue.Numerator;
                        result.XDenominator = otherValue.Denominator;
                    }
                    else
                    {
                        result.XNumerator = (int)arr.GetValue(0);
                        object val = arr.GetValue(1);
                        result.XDenominator = (int)val;
                    }
                }
            }
            // Y_RES is read by the same rules as X_RES.
            imGearMetadataLeaf2 = JY(tree, ImGearTIFTagIDs.Y_RES);
            if (imGearMetadataLeaf2 != null)
            {
                if (imGearMetadataLeaf2.Data is ImGearRationalInt)
                {
                    var data = imGearMetadataLeaf2.Data;
                    var imGearRationalInt = (ImGearRationalInt)data;

                    result.YNumerator = imGearRationalInt.Numerator;
                    result.YDenominator = imGearRationalInt.Denominator;
                }
                else
                {
                    var obj5 = imGearMetadataLeaf2.Data as Array;
                    if (obj5 != null)
                    {
                        var data = imGearMetadataLeaf2.Data;
                        var arr = (Array)data;
                        if (arr.GetValue(0) is ImGearRationalInt)
                        {
                            var otherValue = (ImGearRationalInt)arr.GetValue(0);

                            result.YNumerator = otherValue.Numerator;
                            result.YDenominator = otherValue.Denominator;
                        }
                        else
                        {
                            object val2 = arr.GetValue(0);
                            result.YNumerator = (int)val2;
                            result.YDenominator = (int)arr.GetValue(1);
                        }
                    }
                }
            }
            // A zero denominator on either axis discards both axes and the units. For example, X
            // 300/1 with Y 300/0 returns 0/1 on both axes with Units 0.
            if (result.YDenominator == 0 || result.XDenominator == 0)
            {
                result.YNumerator = 0;
                result.XNumerator = 0;
                result.YDenominator = 1;
                result.XDenominator = 1;
                result.Units = 0;
            }
            return result;
        }

        /// <summary>
        /// True when tagId occurs in SCC.QN. Array.BinarySearch needs QN sorted ascending,
        /// otherwise the answer is unreliable. VNB and PNB use this test to decide which tags come
        /// from the metadata tree instead of the source directory.
        /// </summary>
        private static bool HNB(ImGearTIFTagIDs tagId)
        {
            return Array.BinarySearch<ImGearTIFTagIDs>(SCC.QN, tagId) >= 0;
        }

        /// <summary>
        /// Same test against SCC.RN, which also has to stay sorted ascending.
        /// </summary>
        private static bool INB(ImGearTIFTagIDs tagId)
        {
            return Array.BinarySearch<ImGearTIFTagIDs>(SCC.RN, tagId) >= 0;
        }

        /// <summary>
        /// Copies one directory entry from source to target, keeping B, C and D. When entry.J is 4
        /// or less, E is kept as is. Otherwise entry.E plus sourceBase is range-checked, entry.J
        /// bytes are taken through source.LC and written to target, and E is rebased onto the
        /// target. The source.GB saved at the start is passed back to source.OB at the end, as the
        /// directory loops that call this expect.
        /// </summary>
        private SCC.ICC JNB(long sourceBase, long targetBase, SCC.ICC entry, VDB source, VDB target)
        {
            SCC.ICC result = default(SCC.ICC);
            result.B = entry.B;
            result.C = entry.C;
            result.D = entry.D;
            bool flag = entry.J <= 4;
            if (flag)
            {
                result.E = entry.E;
            }
            else
            {
                // Taken before the write, relative to targetBase, so the new E refers to the bytes
                // copied next.
                result.E = (int)(target.GB - targetBase);
                long gb = source.GB;
                // Throws INVALID_HEADER_FOR_FORMAT when entry.E plus sourceBase and entry.J fall
                // outside the source.
                CheckSourceRange(source, entry.E + sourceBase, entry.J, "TIFF file");
                source.OB(entry.E + sourceBase, 0);
                target.IB(source.LC(entry.J));
                // When target.GB minus targetBase is odd, one zero byte is added so that the next
                // out-of-line value starts at an even offset; for example, 5 bytes copied at an
                // even offset gain a sixth zero byte.
                bool flag2 = (target.GB - targetBase & 1L) == 1L;
                if (flag2)
                {
                    target.IB((byte)0);
                }
                long num = source.OB(gb, 0);
            }
            return result;
        }

        /// <summary>
        /// Builds a type 2 entry for a string tag taken from the metadata node. If node is not a
        /// leaf holding a string, the entry comes back with count 1 and E 0, and nothing is written
        /// to target.
        /// </summary>
        private SCC.ICC KNB(ImGearTIFTagIDs tagId, long targetBase, ImGearMetadataNode node, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = (ushort)tagId;
            result.D = 1;
            result.C = 2;
            var imGearMetadataLeaf = node as ImGearMetadataLeaf;
            bool flag = imGearMetadataLeaf == null;
            if (!flag)
            {
                bool flag2 = imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string;
                if (flag2)
                {
                    var text = (string)imGearMetadataLeaf.Data;
                    // A terminating NUL is appended unless the string already ends with one, so an
                    // empty string becomes a lone NUL.
                    bool flag3 = text.Length == 0 || text[text.Length - 1] > '\0';
                    if (flag3)
                    {
                        text += "\0";
                    }
                    // D counts the bytes that IBB.A returns, including the NUL.
                    byte[] array = IBB.A(text);
                    result.D = array.Length;
                    // Values of at most 4 bytes go into E itself: a shorter array is widened to 4
                    // with trailing zeros, then passed to CBB.G with target.BC. Longer values are
                    // written out of line at target.GB minus targetBase and padded to an even
                    // length.
                    bool flag4 = array.Length <= 4;
                    if (flag4)
                    {
                        bool flag5 = array.Length < 4;
                        if (flag5)
                        {
                            var array2 = new byte[4];
                            for (int i = 0; i < array.Length; i++)
                            {
                                array2[i] = array[i];
                            }
                            array = array2;
                        }
                        result.E = CBB.G(array, 0, target.BC);
                    }
                    else
                    {
                        result.E = (int)(target.GB - targetBase);
                        target.IB(array);
                        bool flag6 = (target.GB - targetBase & 1L) == 1L;
                        if (flag6)
                        {
                            target.IB((byte)0);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds entry 700 of type 1 from the tree serialized by XmpCodec.ToXmlBytes, using the
        /// same 4-byte inline rule as KNB but with no padding byte after a long value. A node that
        /// is not a tree yields count 1, E 0 and no output.
        /// </summary>
        private SCC.ICC LNB(long targetBase, ImGearMetadataNode node, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = 700;
            result.D = 1;
            result.C = 1;
            var imGearMetadataTree = node as ImGearMetadataTree;
            bool flag = imGearMetadataTree != null;
            if (flag)
            {
                byte[] array = App.ByteConversion.XmpCodec.ToXmlBytes(imGearMetadataTree);
                result.D = array.Length;
                bool flag2 = array.Length <= 4;
                if (flag2)
                {
                    bool flag3 = array.Length < 4;
                    if (flag3)
                    {
                        var array2 = new byte[4];
                        for (int i = 0; i < array.Length; i++)
                        {
                            array2[i] = array[i];
                        }
                        array = array2;
                    }
                    result.E = CBB.G(array, 0, target.BC);
                }
                else
                {
                    result.E = (int)(target.GB - targetBase);
                    target.IB(array);
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the LNB pattern for tag 33723, with bytes from IptcSerializer.GetBytes.
        /// </summary>
        private SCC.ICC MNB(long targetBase, ImGearMetadataNode node, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = 33723;
            result.D = 1;
            result.C = 1;
            var imGearMetadataTree = node as ImGearMetadataTree;
            bool flag = imGearMetadataTree != null;
            if (flag)
            {
                byte[] array = App.Core.IptcSerializer.GetBytes(imGearMetadataTree);
                result.D = array.Length;
                bool flag2 = array.Length <= 4;
                if (flag2)
                {
                    bool flag3 = array.Length < 4;
                    if (flag3)
                    {
                        var array2 = new byte[4];
                        for (int i = 0; i < array.Length; i++)
                        {
                            array2[i] = array[i];
                        }
                        array = array2;
                    }
                    result.E = CBB.G(array, 0, target.BC);
                }
                else
                {
                    result.E = (int)(target.GB - targetBase);
                    target.IB(array);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes an EXIF tree and the sub-trees split from it, and returns a type 4 entry. E is
        /// target.GB minus targetBase taken before anything is written, so it refers to the first
        /// tree. When node is not a tree, nothing is written, but E still holds that value.
        /// </summary>
        private SCC.ICC NNB(long targetBase, ImGearMetadataNode node, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = 34665;
            result.C = 4;
            result.D = 1;
            result.E = (int)(target.GB - targetBase);
            var imGearMetadataTree = node as ImGearMetadataTree;
            bool flag = imGearMetadataTree != null;
            if (flag)
            {
                int num = (int)(target.GB - targetBase);
                ImGearMetadataTree imGearMetadataTree2 = null;
                ImGearMetadataTree imGearMetadataTree3 = null;
                ImGearMetadataTree imGearMetadataTree4 = null;
                // CopyTree with EXIF and 20 produces the tree that SplitSubDirectories divides
                // into a main part and up to three sub-trees, which come back through the ref
                // arguments.
                ImGearMetadataTree imGearMetadataTree5 = ExifReaderWriter.CopyTree(imGearMetadataTree, ImGearMetadataFormats.EXIF, 20);
                ExifReaderWriter.SplitSubDirectories(imGearMetadataTree5, ref num, ref imGearMetadataTree2, ref imGearMetadataTree3, ref imGearMetadataTree4);
                // num is the link value passed to JCC.Z with each tree. For the main tree it
                // becomes JCC.Y of the first sub-tree plus target.GB minus targetBase when the
                // first or third sub-tree exists, and 0 otherwise.
                bool flag2 = imGearMetadataTree2 != null || imGearMetadataTree4 != null;
                if (flag2)
                {
                    num = (int)(JCC.Y(imGearMetadataTree2) - targetBase + target.GB);
                }
                else
                {
                    num = 0;
                }
                long num2 = JCC.Z(imGearMetadataTree5, target, (int)targetBase, num);
                bool flag3 = imGearMetadataTree2 != null;
                // Sub-trees go out in the order 2, 3, 4. Before the second and third are passed to
                // JCC.Z, num is advanced by JCC.Y of that same sub-tree when a later one exists,
                // or set to 0 otherwise. The fourth reuses num unchanged and is only written when
                // the second exists.
                if (flag3)
                {
                    bool flag4 = imGearMetadataTree3 != null || imGearMetadataTree4 != null;
                    if (flag4)
                    {
                        num += JCC.Y(imGearMetadataTree2);
                    }
                    else
                    {
                        num = 0;
                    }
                    JCC.Z(imGearMetadataTree2, target, (int)targetBase, num);
                    bool flag5 = imGearMetadataTree3 != null;
                    if (flag5)
                    {
                        bool flag6 = imGearMetadataTree4 != null;
                        if (flag6)
                        {
                            num += JCC.Y(imGearMetadataTree3);
                        }
                        else
                        {
                            num = 0;
                        }
                        JCC.Z(imGearMetadataTree3, target, (int)targetBase, num);
                    }
                    bool flag7 = imGearMetadataTree4 != null;
                    if (flag7)
                    {
                        long num3 = JCC.Z(imGearMetadataTree4, target, (int)targetBase, num);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds entry 34377 of type 1 from the Photoshop resource tree. A null or empty result
        /// from SerializeResourceTree leaves count 1 and E 0 with nothing written; otherwise the
        /// inline rule of LNB applies.
        /// </summary>
        private SCC.ICC ONB(long targetBase, ImGearMetadataNode node, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = 34377;
            result.D = 1;
            result.C = 1;
            result.E = 0;
            var imGearMetadataTree = node as ImGearMetadataTree;
            bool flag = imGearMetadataTree != null;
            if (flag)
            {
                byte[] array = App.Core.PhotoshopResourceCodec.SerializeResourceTree(imGearMetadataTree);
                bool flag2 = array != null && array.Length != 0;
                if (flag2)
                {
                    result.D = array.Length;
                    bool flag3 = array.Length <= 4;
                    if (flag3)
                    {
                        bool flag4 = array.Length < 4;
                        if (flag4)
                        {
                            var array2 = new byte[4];
                            for (int i = 0; i < array.Length; i++)
                            {
                                array2[i] = array[i];
                            }
                            array = array2;
                        }
                        result.E = CBB.G(array, 0, target.BC);
                    }
                    else
                    {
                        result.E = (int)(target.GB - targetBase);
                        target.IB(array);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Decides how one merged entry is produced. Tags in QN are rebuilt from the metadata node
        /// in entry.C by the matching serializer, and any QN tag not named in the switch is written
        /// as a string by KNB. All other tags are copied from the source entry entry.A by JNB.
        /// </summary>
        private SCC.ICC PNB(long sourceBase, long targetBase, SCC.OCC entry, VDB source, VDB target)
        {
            SCC.ICC result;
            if (HNB(entry.B.H))
            {
                switch (entry.B.H)
                {
                    case ImGearTIFTagIDs.XMP:
                        result = LNB(targetBase, entry.C, target);
                        break;
                    case ImGearTIFTagIDs.IPTC_NAA:
                        result = MNB(targetBase, entry.C, target);
                        break;
                    // Tag value 1100 is handled exactly like EXIF_IFDPOINTER.
                    case (ImGearTIFTagIDs)1100:
                    case ImGearTIFTagIDs.EXIF_IFDPOINTER:
                        result = NNB(targetBase, entry.C, target);
                        break;
                    case ImGearTIFTagIDs.PHOTOSHOP_RESOURCES:
                        result = ONB(targetBase, entry.C, target);
                        break;
                    default:
                        result = KNB(entry.B.H, targetBase, entry.C, target);
                        break;
                }
            }
            else
            {
                result = JNB(sourceBase, targetBase, entry.A, source, target);
            }
            return result;
        }

        /// <summary>
        /// Copies the sub-directory that an EXIF_IFDPOINTER entry refers to. E is set to target.GB
        /// minus targetBase before anything is written. source.GB is moved to entry.E plus
        /// sourceBase before JCC.M is called, and UNB rewrites the sub-directory with a zero link.
        /// source.GB is then set back so that the loop in TNB continues unchanged. UNB can call
        /// back into this method for nested pointers.
        /// </summary>
        private SCC.ICC QNB(long sourceBase, long targetBase, SCC.ICC entry, VDB source, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = entry.B;
            result.C = entry.C;
            result.D = entry.D;
            result.E = (int)(target.GB - targetBase);
            long gb = source.GB;
            source.GB = (long)entry.E + sourceBase;
            var jcc = new JCC((int)sourceBase);
            jcc.M(source);
            UNB(targetBase, jcc, source, target, true);
            source.GB = gb;
            return result;
        }

        /// <summary>
        /// Produces the placeholder for strip or tile offsets: type 4, the source count D, and E
        /// set to target.GB minus targetBase. target.IB(0) is called D times. The zeros stay unless
        /// SNB later hands the real values to L, which only happens when a byte-count entry also
        /// exists.
        /// </summary>
        private SCC.ICC RNB(long sourceBase, long targetBase, SCC.ICC entry, VDB source, VDB target)
        {
            var result = default(SCC.ICC);
            result.B = entry.B;
            result.C = 4;
            result.D = entry.D;
            result.E = (int)(target.GB - targetBase);
            for (int i = 0; i < entry.D; i++)
            {
                target.IB(0);
            }
            return result;
        }

        /// <summary>
        /// Copies the data that each strip or tile offset refers to and records its new offset. The
        /// counts D of both entries must match, or INVALID_HEADER_FOR_FORMAT is thrown. For each
        /// index, K supplies the byte count and the offset, and L receives target.GB minus
        /// targetBase taken before the copy; for example, strips of 100 and 60 bytes copied from
        /// relative offset 500 get 500 and 600.
        /// </summary>
        private SCC.ICC SNB(long sourceBase, long targetBase, SCC.ICC byteCounts, SCC.ICC offsets, SCC.ICC targetOffsets, VDB source, VDB target)
        {
            bool flag = byteCounts.D != offsets.D;
            if (flag)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "StripOffsets and StripByteCounts.");
            }
            long gb = source.GB;
            for (int i = 0; i < offsets.D; i++)
            {
                uint num = byteCounts.K(source, sourceBase, i);
                uint num2 = offsets.K(source, sourceBase, i);
                CheckSourceRange(source, num2 + sourceBase, num, "StripOffsets and StripByteCounts.");
                source.OB(num2 + sourceBase, 0);
                targetOffsets.L(target, targetBase, i, (uint)(target.GB - targetBase));
                target.IB(source.LC((int)num));
            }
            // The source.GB saved at the start is passed back to OB once all the data is copied.
            long num3 = source.OB(gb, 0);
            return targetOffsets;
        }

        /// <summary>
        /// Throws INVALID_HEADER_FOR_FORMAT with name when position and count do not fit within the
        /// value that OB(0, (RDB)2) returns. source.GB is passed back to OB before the test.
        /// Position is compared with length minus count instead of adding the two, so a huge count
        /// cannot overflow; for example, length 100, position 90 and count 20 fail because 90 &gt;
        /// 80.
        /// </summary>
        private static void CheckSourceRange(VDB source, long position, long count, string name)
        {
            long gb = source.GB;
            long length = source.OB(0L, (RDB)2);
            source.OB(gb, 0);
            if (position < 0L || count < 0L || count > int.MaxValue || position > length - count)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, name);
            }
        }

        /// <summary>
        /// Fills entries, in directory order, for a directory copied without metadata changes.
        /// Byte-count entries are copied as they are, offset entries get placeholders from RNB,
        /// EXIF pointers are followed through QNB, and every other entry goes through JNB. Only the
        /// first byte-count entry and the first offset entry are remembered; later ones raise a
        /// warning but are still written.
        /// </summary>
        private void TNB(long targetBase, SCC.JCC directory, SCC.ICC[] entries, VDB source, VDB target)
        {
            int byteCountsIndex = -1;
            int offsetsIndex = -1;
            for (int i = 0; i < directory.B.Length; i++)
            {
                switch ((ImGearTIFTagIDs)directory.B[i].B)
                {
                    case ImGearTIFTagIDs.STRIP_BYTE_COUNT:
                    case ImGearTIFTagIDs.TILE_BYTE_COUNT:
                        if (byteCountsIndex < 0)
                        {
                            byteCountsIndex = i;
                        }
                        else
                        {
                            ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "TileOffsets");
                        }
                        entries[i] = JNB(directory.H, targetBase, directory.B[i], source, target);
                        continue;
                    case ImGearTIFTagIDs.STRIP_OFFSETS:
                    case ImGearTIFTagIDs.TILE_OFFSETS:
                        if (offsetsIndex < 0)
                        {
                            offsetsIndex = i;
                        }
                        else
                        {
                            ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "StripByteCounts");
                        }
                        entries[i] = RNB(directory.H, targetBase, directory.B[i], source, target);
                        continue;
                    case ImGearTIFTagIDs.EXIF_IFDPOINTER:
                        entries[i] = QNB(directory.H, targetBase, directory.B[i], source, target);
                        continue;
                }
                entries[i] = JNB(directory.H, targetBase, directory.B[i], source, target);
            }
            // The strip or tile data is copied last, after every other out-of-line value, and only
            // when both entries were found.
            bool flag = byteCountsIndex >= 0 && offsetsIndex >= 0;
            if (flag)
            {
                entries[offsetsIndex] = SNB(directory.H, targetBase, directory.B[byteCountsIndex], directory.B[offsetsIndex], entries[offsetsIndex], source, target);
            }
        }

        /// <summary>
        /// Writes one directory to target: the entry count, the entry table, the next link, then
        /// the out-of-line data. The table is written first as 12-byte zero slots because each
        /// entry's E is known only after TNB has written its data. The method then returns to the
        /// saved GB, writes the real entries, and sets the link.
        /// </summary>
        private void UNB(long targetBase, SCC.JCC directory, VDB source, VDB target, bool isLast)
        {
            target.IB((ushort)directory.B.Length);
            long gb = target.GB;
            byte[] array = new byte[12];
            for (int i = 0; i < directory.B.Length; i++)
            {
                target.IB(array);
            }
            // Reserves the next-directory link, which the final write below replaces.
            target.IB(0u);
            SCC.ICC[] array2 = new SCC.ICC[directory.B.Length];
            TNB(targetBase, directory, array2, source, target);
            long gb2 = target.GB;
            long num = target.OB(gb, 0);
            for (int j = 0; j < array2.Length; j++)
            {
                SCC.ICC icc = array2[j];
                target.IB(icc.B);
                target.IB(icc.C);
                target.IB((uint)icc.D);
                target.IB((uint)icc.E);
            }
            // A zero link ends the chain. Otherwise the link is the point where this directory's
            // data ends, relative to targetBase, and that is where XNB writes the next directory.
            target.IB(isLast ? 0u : ((uint)(gb2 - targetBase)));
            target.OB(gb2, 0);
        }

        /// <summary>
        /// Builds the entry list for the directory that is merged with metadata. Source entries
        /// keep their order. An entry whose tag is in QN survives only if metadata has a child for
        /// that tag, and it then carries that node in C; tags outside QN are kept with no node.
        /// </summary>
        private SCC.OCC[] VNB(SCC.JCC directory, ImGearMetadataTree metadata)
        {
            var list = new List<SCC.OCC>();
            for (int i = 0; i < directory.B.Length; i++)
            {
                bool flag = HNB(directory.B[i].H);
                if (flag)
                {
                    var imGearMetadataNode = metadata.Children.LookUp(directory.B[i].H);
                    bool flag2 = imGearMetadataNode != null;
                    if (flag2)
                    {
                        var occ = default(SCC.OCC);
                        occ.A = directory.B[i];
                        occ.B = directory.B[i];
                        occ.C = imGearMetadataNode;
                        list.Add(occ);
                    }
                }
                else
                {
                    var occ2 = default(SCC.OCC);
                    occ2.A = directory.B[i];
                    occ2.B = directory.B[i];
                    list.Add(occ2);
                }
            }
            // Each QN tag that metadata holds but the directory lacks is appended in QN order,
            // with only its tag set. For example, a QN tag found only in metadata is added, and a
            // QN tag found only in the directory is dropped.
            for (int j = 0; j < SCC.QN.Length; j++)
            {
                var imGearMetadataNode2 = metadata.Children.LookUp(SCC.QN[j]);
                bool flag3 = imGearMetadataNode2 != null;
                if (flag3)
                {
                    bool flag4 = false;
                    for (int k = 0; k < directory.B.Length; k++)
                    {
                        bool flag5 = directory.B[k].H == SCC.QN[j];
                        if (flag5)
                        {
                            flag4 = true;
                            break;
                        }
                    }
                    bool flag6 = !flag4;
                    if (flag6)
                    {
                        var occ3 = default(SCC.OCC);
                        occ3.B = default(SCC.ICC);
                        occ3.B.B = (ushort)SCC.QN[j];
                        occ3.C = imGearMetadataNode2;
                        list.Add(occ3);
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Uses the same layout as UNB but with the entries from VNB, so the count written may
        /// differ from the source. Byte counts and offsets are handled as in TNB, using the source
        /// entry in A, and everything else goes through PNB. EXIF pointers are not passed to QNB
        /// here; PNB rebuilds them from metadata when their tag is in QN.
        /// </summary>
        private void WNB(long targetBase, SCC.JCC directory, VDB source, VDB target, ImGearMetadataTree metadata, bool isLast)
        {
            SCC.OCC[] array = VNB(directory, metadata);
            target.IB((ushort)array.Length);
            long gb = target.GB;
            byte[] array2 = new byte[12];
            for (int i = 0; i < array.Length; i++)
            {
                target.IB(array2);
            }
            target.IB(0u);
            int byteCountsIndex = -1;
            int offsetsIndex = -1;
            for (int j = 0; j < array.Length; j++)
            {
                switch (array[j].B.H)
                {
                    case ImGearTIFTagIDs.STRIP_BYTE_COUNT:
                    case ImGearTIFTagIDs.TILE_BYTE_COUNT:
                        if (byteCountsIndex < 0)
                        {
                            byteCountsIndex = j;
                        }
                        else
                        {
                            ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "TileOffsets");
                        }
                        array[j].B = JNB(directory.H, targetBase, array[j].A, source, target);
                        continue;
                    case ImGearTIFTagIDs.STRIP_OFFSETS:
                    case ImGearTIFTagIDs.TILE_OFFSETS:
                        if (offsetsIndex < 0)
                        {
                            offsetsIndex = j;
                        }
                        else
                        {
                            ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "StripByteCounts");
                        }
                        array[j].B = RNB(directory.H, targetBase, array[j].A, source, target);
                        continue;
                }
                array[j].B = PNB(directory.H, targetBase, array[j], source, target);
            }
            bool flag = byteCountsIndex >= 0 && offsetsIndex >= 0;
            if (flag)
            {
                // As in TNB, the data is copied after all other values, and the RNB placeholder
                // kept in B is the one updated.
                array[offsetsIndex].B = SNB(directory.H, targetBase, array[byteCountsIndex].A, array[offsetsIndex].A, array[offsetsIndex].B, source, target);
            }
            long gb2 = target.GB;
            target.OB(gb, 0);
            for (int k = 0; k < array.Length; k++)
            {
                SCC.ICC icc = array[k].B;
                target.IB(icc.B);
                target.IB(icc.C);
                target.IB((uint)icc.D);
                target.IB((uint)icc.E);
            }
            target.IB(isLast ? 0u : ((uint)(gb2 - targetBase)));
            target.OB(gb2, 0);
        }

        /// <summary>
        /// Rewrites the full TIFF stream from source into target, applying metadata to the
        /// directory of image imageIndex.
        /// </summary>
        private void XNB(VDB source, VDB target, ImGearMetadataTree metadata, int imageIndex)
        {
            var fcc = new FCC((int)source.GB);
            fcc.O(source);
            // 42 is the fixed value in every TIFF header; any other value is rejected.
            bool flag = fcc.T != 42;
            if (flag)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, "TIFF file");
            }
            // num holds the next directory offset, relative to fcc.W. The list holds every offset
            // seen, kept sorted for BinarySearch by inserting at ~num2. A repeated offset ends the
            // walk, so a chain 8 → 200 → 8 yields two directories; a zero link also ends it.
            var num = (uint)source.FC();
            var list = new List<uint>();
            var list2 = new List<JCC>();
            list.Add(num);
            do
            {
                source.OB((long)((ulong)(num + fcc.W)), 0);
                var jcc = new JCC((int)fcc.W);
                jcc.M(source);
                list2.Add(jcc);
                int num2 = list.BinarySearch(jcc.I);
                bool flag2 = num2 < 0;
                if (flag2)
                {
                    num = jcc.I;
                    list.Insert(~num2, num);
                }
                else
                {
                    num = 0u;
                }
            }
            while (num > 0u);
            // The header repeats BC, U and T from the source. The first link is the distance from
            // gb to just past the uint that holds it, so the first directory follows the header
            // directly.
            long gb = target.GB;
            target.BC = source.BC;
            target.IB(fcc.U);
            target.IB(fcc.T);
            target.IB((uint)(target.GB + 4L - gb));
            // i counts the directories for which JCC.W returns true. The loop stops at the one
            // whose count equals imageIndex, before writing it. For example, with imageIndex 1 and
            // W true for all, directory 0 is copied, directory 1 receives the metadata, and
            // directory 2 onward is copied.
            int i = -1;
            int j = 0;
            while (j < list2.Count)
            {
                bool flag3 = JCC.W(list2[j], false, false);
                if (flag3)
                {
                    i++;
                    bool flag4 = i == imageIndex;
                    if (flag4)
                    {
                        break;
                    }
                }
                UNB(gb, list2[j], source, target, j == list2.Count - 1);
                j++;
            }
            // If imageIndex is never reached and metadata was given, PAGE_NOT_PRESENT is thrown.
            bool flag5 = j == list2.Count && metadata != null;
            if (flag5)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, "HeaderMetadata");
            }
            bool flag7 = metadata == null;
            if (flag7)
            {
                UNB(gb, list2[j], source, target, j == list2.Count - 1);
            }
            else
            {
                WNB(gb, list2[j], source, target, metadata, j == list2.Count - 1);
            }
            j++;
            // Directories after the chosen one are copied unchanged, and only the last in the list
            // gets a zero link.
            while (j < list2.Count)
            {
                UNB(gb, list2[j], source, target, j == list2.Count - 1);
                j++;
            }
        }

        /// <summary>
        /// Accepts only a TIF-format head whose child is an ImGearMetadataTree, and throws
        /// WRONG_METADATA_FORMAT otherwise.
        /// </summary>
        public override void IP(VDB source, VDB target, ImGearMetadataHead metadataHead, int imageIndex)
        {
            bool flag = ((ImGearMetadataNode)metadataHead).Format != ImGearMetadataFormats.TIF || metadataHead.Child == null || !(metadataHead.Child is ImGearMetadataTree);
            if (flag)
            {
                ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT, "white_byte");
            }
            this.XNB(source, target, (ImGearMetadataTree)metadataHead.Child, imageIndex);
        }

        /// <summary>
        /// Saves one raster page into stream, optionally followed by a thumbnail page. APPEND
        /// writes the page at index pageCount, REPLACE keeps the page count, and any other mode
        /// adds one page.
        /// </summary>
        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY formatOptions)
        {
            var kcc = (KCC)formatOptions;
            int pageCount = 0;
            int newPageCount = 0;
            int indexValue = -1;
            int writeMode = -1;
            int indexCount = -1;
            bool hasIndexState = false;
            // A compression value of 0 is saved as NONE.
            if (compression == 0)
            {
                compression = ImGearCompressions.NONE;
            }
            var cy = new CY();
            // Reads the directory-index state kept in stream.O; outputs that are not set stay -1.
            hasIndexState = YNB(stream, out indexValue, out writeMode, out indexCount);
            if (savingMode != 0 && this.JP(stream, out cy))
            {
                // A positive stored index value is used instead of counting through WO; for
                // example, a value of 3 left by an earlier call sets pageCount to 3.
                pageCount = ((indexValue > 0) ? indexValue : this.WO(stream, formatOptions));
                stream.OB(0L, (RDB)2);
            }
            else
            {
                // When savingMode is 0 or JP rejects the stream, a new FCC chosen by kcc.UB is
                // written through S.
                var fcc = new FCC(kcc.UB ? (ABB)1 : (ABB)0);
                fcc.S(stream);
            }
            if (savingMode == ImGearSavingModes.APPEND)
            {
                pageIndex = pageCount;
            }
            if (savingMode == ImGearSavingModes.REPLACE)
            {
                newPageCount = pageCount;
            }
            else
            {
                newPageCount = pageCount + 1;
            }
            int directoryResult = this.AOB(page, stream, pageIndex, newPageCount, compression, formatOptions, 0, true, options);
            this.DOB(stream, pageIndex, pageCount, directoryResult, savingMode, writeMode);
            // EOB runs only when kcc.XB is set and either no index state exists or the count is
            // exactly 1. Because ZNB stores the count minus one, counts 3, 2, 1 over three calls
            // run it only on the third.
            if (kcc.XB)
            {
                if (!hasIndexState || indexCount == 1)
                {
                    this.EOB(stream, pageIndex, pageCount, savingMode);
                }
            }
            // A thumbnail is added only when this is the first page (newPageCount 1), BOB agrees
            // and PQ builds a page from options.Thumbnail. It is appended uncompressed as the next
            // page, so every page counter moves up by one.
            if (this.BOB(kcc, ((ImGearPage)page).Metadata) && newPageCount == 1)
            {
                ImGearRasterPage thumbnailPage = null;
                if (options != null)
                {
                    thumbnailPage = LY.PQ(page, options.Thumbnail);
                }
                if (thumbnailPage != null)
                {
                    stream.OB(0L, (RDB)2);
                    pageIndex++;
                    pageCount++;
                    newPageCount++;
                    directoryResult = this.AOB(thumbnailPage, stream, pageIndex, newPageCount, ImGearCompressions.NONE, kcc, 0, false, ImGearSaveOptions.H);
                    this.DOB(stream, pageIndex, pageCount, directoryResult, ImGearSavingModes.APPEND, -1);
                }
            }
            // Stores newPageCount, directoryResult and indexCount minus 1 for the next call, which
            // YNB reads back as the index value, write mode and count.
            if (hasIndexState)
            {
                this.ZNB(stream, newPageCount, directoryResult, indexCount - 1);
            }
        }

        /// <summary>
        /// Returns true only when TIFF_DIRECTORY_INDEX_STATE exists in stream.O and is true. A
        /// false or missing state returns false with all outputs -1, and each missing value key
        /// leaves its output at -1. The unboxing casts throw unless the dictionary holds exactly a
        /// bool and ints.
        /// </summary>
        private bool YNB(VDB stream, out int indexValue, out int writeMode, out int indexCount)
        {
            indexValue = -1;
            writeMode = -1;
            indexCount = -1;
            var properties = (Dictionary<string, object>)stream.O;
            string key = "TIFF_DIRECTORY_INDEX_STATE";
            bool flag = properties.ContainsKey(key);
            if (flag)
            {
                var obj = properties[key];
                if (!(bool)obj)
                {
                    return false;
                }
                string key2 = "TIFF_DIRECTORY_INDEX_VALUE";
                bool flag2 = properties.ContainsKey(key2);
                if (flag2)
                {
                    indexValue = (int)properties[key2];
                }
                string key3 = "TIFF_DIRECTORY_INDEX_COUNT";
                bool flag3 = properties.ContainsKey(key3);
                if (flag3)
                {
                    indexCount = (int)properties[key3];
                }
                string key4 = "TIFF_DIRECTORY_WRITE_MODE";
                bool flag4 = properties.ContainsKey(key4);
                if (flag4)
                {
                    writeMode = (int)properties[key4];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the three values back into stream.O only when the state key exists and is true,
        /// so a stream without index state is left as it was.
        /// </summary>
        private void ZNB(VDB stream, int indexValue, int writeMode, int indexCount)
        {
            var properties = (Dictionary<string, object>)stream.O;
            string key = "TIFF_DIRECTORY_INDEX_STATE";
            bool flag = properties.ContainsKey(key);
            if (flag)
            {
                var obj = properties[key];
                bool flag2 = ((bool)obj) == false;
                if (!flag2)
                {
                    properties["TIFF_DIRECTORY_INDEX_VALUE"] = indexValue;
                    properties["TIFF_DIRECTORY_WRITE_MODE"] = writeMode;
                    properties["TIFF_DIRECTORY_INDEX_COUNT"] = indexCount;
                }
            }
        }
    }
}
