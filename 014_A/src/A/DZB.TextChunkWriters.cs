/*
 * Turns PNG-format metadata trees into chunk payloads and hands each one, with a chunk type built
 * from a GFC.B string through IBB.A, to REB along with its byte count. The writers QJB, TJB, UJB,
 * WJB, the FKB overloads and the EKB overloads each take a metadata head or page, pick matching
 * child trees, and assemble a byte layout from leaves read by small helpers. Each helper looks a
 * leaf up by tag ID, accepts it only when its NativeType and usually its boxed Data have the
 * expected type, and otherwise reports INVALID_METADATA through ImGearWarning.D and falls back to
 * a default instead of throwing. Some helpers clamp or reset out-of-range values. Compression goes
 * through SIB with the caller's BZB.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

#pragma warning disable 1591
namespace A
{
    internal partial class DZB : LY
    {
        /// <summary>
        /// Writes one chunk for each direct child tree tagged 1934642260, in child order. Nothing
        /// is written unless the head is non-null, in PNG format, and has a tree child.
        /// </summary>
        private static void QJB(UYB writer, ImGearMetadataHead head)
        {
            if (head != null && head.Format == ImGearMetadataFormats.PNG)
            {
                if (head.Child != null && head.Child is ImGearMetadataTree)
                {
                    foreach (object obj in ((ImGearMetadataTree)head.Child).Children)
                    {
                        ImGearMetadataNode imGearMetadataNode = (ImGearMetadataNode)obj;
                        if (imGearMetadataNode is ImGearMetadataTree && imGearMetadataNode.Tag == 1934642260)
                        {
                            List<byte> list = new List<byte>();
                            ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)imGearMetadataNode;
                            // A null name from KJB drops this entry completely, so no chunk is
                            // written for it.
                            string text = KJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.SPLT_PALETTE_NAME));
                            if (text != null)
                            {
                                // Names longer than QM characters are cut to their first QM
                                // characters. Unlike GKB, this gives no warning.
                                if (text.Length > QM)
                                {
                                    text = text.Substring(0, QM);
                                }
                                list.AddRange(IBB.A(text));
                                list.Add(0);
                                // The payload so far is the name bytes followed by one zero
                                // separator. The depth byte and any entries follow only when LJB
                                // returns a non-zero depth.
                                byte b = LJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.SPLT_SAMPLE_DEPTH));
                                // When the depth is zero, the chunk is still written, but it holds
                                // only the name and its zero separator.
                                if (b > 0)
                                {
                                    list.Add(b);
                                    // A depth of exactly 8 encodes entries with OJB. Any other
                                    // non-zero depth uses PJB. The depth byte is already in the
                                    // list, so the encoder choice must match it.
                                    if (b == 8)
                                    {
                                        foreach (object obj2 in imGearMetadataTree.Children)
                                        {
                                            ImGearMetadataNode imGearMetadataNode2 = (ImGearMetadataNode)obj2;
                                            // Only child trees tagged 1883789716 count as entries.
                                            // Other children of the tree are ignored, and entry
                                            // order follows child order.
                                            if (imGearMetadataNode2 is ImGearMetadataTree && imGearMetadataNode2.Tag == 1883789716)
                                            {
                                                list.AddRange(OJB((ImGearMetadataTree)imGearMetadataNode2));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (object obj3 in imGearMetadataTree.Children)
                                        {
                                            ImGearMetadataNode imGearMetadataNode3 = (ImGearMetadataNode)obj3;
                                            if (imGearMetadataNode3 is ImGearMetadataTree && imGearMetadataNode3.Tag == 1883789716)
                                            {
                                                list.AddRange(PJB((ImGearMetadataTree)imGearMetadataNode3));
                                            }
                                        }
                                    }
                                }
                                byte[] array = IBB.A(GFC.B(6792));
                                // The list's own count is passed as the payload length, so the
                                // payload size is whatever the name, depth and entries added up
                                // to.
                                REB(writer, array, list.ToArray(), list.Count);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the year from the TIME_YEAR leaf. The leaf is accepted only when both its native
        /// type and its boxed value are ushort.
        /// </summary>
        private static ushort RJB(ImGearMetadataTree timeTree)
        {
            // If the leaf is missing or has the wrong type, the current UTC year is used, so a
            // date is still produced after the warning.
            ushort num = (ushort)DateTime.Now.ToUniversalTime().Year;
            ImGearMetadataLeaf imGearMetadataLeaf = timeTree.Children.L(ImGearPNGTagIDs.TIME_YEAR);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.USHORT && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is ushort)
                {
                    num = (ushort)imGearMetadataLeaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(15462));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(15640));
            }
            return num;
        }

        /// <summary>
        /// Reads a byte leaf and clamps it into the range from minValue to maxValue, warning
        /// whenever it changes or rejects the value.
        /// </summary>
        private static byte SJB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId, byte minValue, byte maxValue)
        {
            // The fallback of 1 is returned as is, without clamping, when the leaf is missing or
            // not a byte. For example, a missing hour comes out as 1, not 0.
            byte b = 1;
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(tagId);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.BYTE && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte)
                {
                    b = (byte)imGearMetadataLeaf.Data;
                    // For example, with a range of 1 to 12, a stored month of 0 becomes 1 and a
                    // month of 13 becomes 12. Each case gives one warning.
                    if (b < minValue)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(15792));
                        b = minValue;
                    }
                    if (b > maxValue)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(15792));
                        b = maxValue;
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(15944));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16100));
            }
            return b;
        }

        /// <summary>
        /// Writes a single 7-byte chunk from the head's TIME subtree. Nothing is written if the
        /// head is not PNG-format or the subtree is absent.
        /// </summary>
        private static void TJB(UYB writer, ImGearMetadataHead head)
        {
            if (head != null && head.Format == ImGearMetadataFormats.PNG)
            {
                if (head.Child != null)
                {
                    if (head.Child is ImGearMetadataTree)
                    {
                        ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)head.Child;
                        // The root tree variable is replaced by the TIME subtree found by M. Null
                        // here means no chunk, not a warning.
                        imGearMetadataTree = imGearMetadataTree.Children.M(ImGearPNGTagIDs.TIME);
                        if (imGearMetadataTree != null)
                        {
                            // Indexes 0 and 1 take the year through CBB.O at offset 0 with
                            // ABB.BigEndian. Indexes 2 to 6 then take month, day, hour, minute and
                            // second, each clamped by SJB.
                            byte[] array = new byte[7];
                            CBB.O(RJB(imGearMetadataTree), array, 0, ABB.BigEndian);
                            array[2] = SJB(imGearMetadataTree, ImGearPNGTagIDs.TIME_MONTH, 1, 12);
                            array[3] = SJB(imGearMetadataTree, ImGearPNGTagIDs.TIME_DAY, 1, 31);
                            array[4] = SJB(imGearMetadataTree, ImGearPNGTagIDs.TIME_HOUR, 0, 23);
                            array[5] = SJB(imGearMetadataTree, ImGearPNGTagIDs.TIME_MINUTE, 0, 59);
                            // The upper bound for seconds is 60, not 59. A stored 60 passes
                            // through unchanged, while 75 is clamped to 60.
                            array[6] = SJB(imGearMetadataTree, ImGearPNGTagIDs.TIME_SECOND, 0, 60);
                            byte[] array2 = IBB.A(GFC.B(6810));
                            REB(writer, array2, array, array.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string leaf's text through IBB.A. When the leaf is missing or not a string, it
        /// warns and returns the bytes of GFC.B(4725), the same fallback GKB and JKB use.
        /// </summary>
        private static byte[] IEB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId)
        {
            byte[] array = IBB.A(GFC.B(4725));
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(tagId);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string)
                {
                    array = IBB.A((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(5654));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(5840));
            }
            return array;
        }

        /// <summary>
        /// Returns the same encoding as IEB for a valid string leaf. On a missing or mistyped leaf
        /// it returns null instead of a fallback, which makes the callers skip the chunk.
        /// </summary>
        private static byte[] JEB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId)
        {
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(tagId);
            byte[] result;
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string)
                {
                    result = IBB.A((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(5988));
                    result = null;
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(6166));
                result = null;
            }
            return result;
        }

        /// <summary>
        /// For every child tree tagged 1950701684, writes a chunk made of the keyword bytes, one
        /// zero byte, and the text bytes.
        /// </summary>
        private static void UJB(UYB writer, ImGearMetadataHead head)
        {
            if (head != null && head.Format == ImGearMetadataFormats.PNG)
            {
                if (head.Child != null)
                {
                    if (head.Child is ImGearMetadataTree)
                    {
                        foreach (object obj in ((ImGearMetadataTree)head.Child).Children)
                        {
                            ImGearMetadataNode imGearMetadataNode = (ImGearMetadataNode)obj;
                            if (imGearMetadataNode is ImGearMetadataTree && imGearMetadataNode.Tag == 1950701684)
                            {
                                ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)imGearMetadataNode;
                                byte[] array = DZB.IEB(imGearMetadataTree, ImGearPNGTagIDs.TEXT_KEYWORD);
                                if (array != null)
                                {
                                    // If JEB yields null because the text is missing or not a
                                    // string, this entry writes nothing, though the keyword was
                                    // already read.
                                    byte[] array2 = DZB.JEB(imGearMetadataTree, ImGearPNGTagIDs.TEXT_STRING);
                                    if (array2 != null)
                                    {
                                        // For example, a 5-byte keyword and 10 bytes of text give
                                        // a 16-byte buffer. The zero goes at index 5 and the text
                                        // fills indexes 6 to 15.
                                        byte[] array3 = new byte[array.Length + 1 + array2.Length];
                                        Array.Copy(array, array3, array.Length);
                                        array3[array.Length] = 0;
                                        Array.Copy(array2, 0, array3, array.Length + 1, array2.Length);
                                        byte[] array4 = IBB.A(GFC.B(6819));
                                        DZB.REB(writer, array4, array3, array3.Length);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the compression-method byte and warns on any non-zero value, but returns that
        /// value unchanged. The default is 0 when the leaf is missing or mistyped.
        /// </summary>
        private static byte VJB(ImGearMetadataTree tree)
        {
            byte b = 0;
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(ImGearPNGTagIDs.ZTXT_COMPRESSION_METHOD);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.BYTE && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte)
                {
                    b = (byte)imGearMetadataLeaf.Data;
                    if (b != 0)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16234));
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16376));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16518));
            }
            return b;
        }

        /// <summary>
        /// For every child tree tagged 2052348020, writes a chunk with the keyword, two zero bytes,
        /// and the text compressed through SIB with the given compressor.
        /// </summary>
        private static void WJB(UYB writer, ImGearMetadataHead head, BZB compressor)
        {
            if (head != null && head.Format == ImGearMetadataFormats.PNG)
            {
                if (head.Child != null && head.Child is ImGearMetadataTree)
                {
                    foreach (object obj in ((ImGearMetadataTree)head.Child).Children)
                    {
                        ImGearMetadataNode imGearMetadataNode = (ImGearMetadataNode)obj;
                        if (imGearMetadataNode is ImGearMetadataTree && imGearMetadataNode.Tag == 2052348020)
                        {
                            ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)imGearMetadataNode;
                            byte[] array = DZB.IEB(imGearMetadataTree, ImGearPNGTagIDs.ZTXT_KEYWORD);
                            if (array != null)
                            {
                                DZB.VJB(imGearMetadataTree);
                                byte[] array2 = DZB.JEB(imGearMetadataTree, ImGearPNGTagIDs.ZTXT_TEXT);
                                if (array2 != null)
                                {
                                    // The raw text is replaced by SIB's output. A null result
                                    // skips this entry.
                                    array2 = SIB(array2, compressor);
                                    if (array2 != null)
                                    {
                                        // For example, a 5-byte keyword and 20 compressed bytes
                                        // give 27 bytes. Indexes 5 and 6 are zero, and the
                                        // compressed data starts at index 7.
                                        byte[] array3 = new byte[array.Length + 2 + array2.Length];
                                        Array.Copy(array, array3, array.Length);
                                        array3[array.Length] = 0;
                                        array3[array.Length + 1] = 0;
                                        Array.Copy(array2, 0, array3, array.Length + 2, array2.Length);
                                        byte[] array4 = IBB.A(GFC.B(6828));
                                        int num = DZB.REB(writer, array4, array3, array3.Length);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the compression-flag byte. Only 0 and 1 pass: a value above 1, such as 2, warns
        /// and becomes 0. A missing or non-byte leaf also gives 0.
        /// </summary>
        private static byte XJB(ImGearMetadataLeaf leaf)
        {
            byte result = 0;
            if (leaf != null)
            {
                if (leaf.NativeType != null && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.BYTE)
                {
                    result = (byte)leaf.Data;
                    if (result > 1)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16652));
                        result = 0;
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(16882));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(17158));
            }
            return result;
        }

        /// <summary>
        /// Reads the compression-method byte and forces it to 0. Any non-zero value, for example 8,
        /// warns and is replaced with 0, so FKB always receives 0 from here.
        /// </summary>
        private static byte YJB(ImGearMetadataLeaf leaf)
        {
            byte result = 0;
            if (leaf != null)
            {
                if (leaf.NativeType != null && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.BYTE)
                {
                    result = (byte)leaf.Data;
                    if (result != 0)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(17392));
                        result = 0;
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(17608));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(17872));
            }
            return result;
        }

        /// <summary>
        /// Returns the language-tag text through IBB.A, starting from an empty string when the leaf
        /// is missing or not STRING-typed.
        /// </summary>
        private static byte[] ZJB(ImGearMetadataLeaf leaf)
        {
            string text = string.Empty;
            if (leaf != null)
            {
                if (leaf.NativeType != null && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING)
                {
                    text = (string)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(18094));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(18344));
            }
            return IBB.A(text);
        }

        /// <summary>
        /// Same lookup and fallback as ZJB, but encodes with UTF-8 instead of IBB.A.
        /// </summary>
        private static byte[] AKB(ImGearMetadataLeaf leaf)
        {
            string text = string.Empty;
            if (leaf != null)
            {
                if (leaf.NativeType != null && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING)
                {
                    text = (string)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(18548));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(18818));
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Used by DKB for the ITXT_TEXT leaf. It encodes as UTF-8 and falls back to an empty
        /// string's bytes after a warning.
        /// </summary>
        private static byte[] BKB(ImGearMetadataLeaf leaf)
        {
            string text = string.Empty;
            if (leaf != null)
            {
                if (leaf.NativeType != null && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING)
                {
                    text = (string)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19042));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19284));
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Serializes an XMP tree to bytes through XmpCodec.ToXmlBytes. Page properties are applied
        /// first only when both page and options are non-null.
        /// </summary>
        private static byte[] CKB(ImGearMetadataTree tree, ImGearPage page, XY options)
        {
            // The tree is cloned first, so that ApplyPageProperties changes only the copy and
            // never the metadata tree the caller passed in.
            tree = (ImGearMetadataTree)tree.Clone();
            if (page != null)
            {
                if (options != null)
                {
                    App.ByteConversion.XmpCodec.ApplyPageProperties(tree, page, options);
                }
            }
            return App.ByteConversion.XmpCodec.ToXmlBytes(tree);
        }

        /// <summary>
        /// Builds the text field of a chunk from the tree in DKB's parameters and compresses it
        /// when requested.
        /// </summary>
        private static byte[] DKB(ImGearMetadataTree tree, ImGearPage page, XY options, byte compressionFlag, BZB compressor)
        {
            byte[] array = new byte[0];
            // A plain ITXT_TEXT leaf takes precedence. The ITXT_XMP_DATA subtree is used only when
            // that leaf is absent. If neither exists, the result stays an empty array.
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(ImGearPNGTagIDs.ITXT_TEXT);
            if (imGearMetadataLeaf != null)
            {
                array = DZB.BKB(imGearMetadataLeaf);
            }
            else
            {
                ImGearMetadataTree imGearMetadataTree = tree.Children.M(ImGearPNGTagIDs.ITXT_XMP_DATA);
                if (imGearMetadataTree != null)
                {
                    array = DZB.CKB(imGearMetadataTree, page, options);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19284));
                }
            }
            // Compression happens only when the flag is positive and there are bytes to compress.
            // A flag of 1 with empty text therefore leaves an empty, uncompressed field.
            if (compressionFlag > 0 && array.Length != 0)
            {
                array = SIB(array, compressor);
            }
            return array;
        }

        /// <summary>
        /// Writes one chunk from the XMP node of non-PNG page metadata and returns true if it did.
        /// PNG-format metadata or a missing XMP node returns false and writes nothing. The page and
        /// its Metadata must be non-null.
        /// </summary>
        private static bool EKB(UYB writer, ImGearPage page, XY options, BZB compressor)
        {
            bool result = false;
            if (page.Metadata.Format != ImGearMetadataFormats.PNG)
            {
                ImGearMetadataTree imGearMetadataTree = App.ByteConversion.XmpCodec.FindXmpNode(page.Metadata);
                if (imGearMetadataTree != null)
                {
                    // The keyword bytes come from GFC.B(10058), shared with the head overload.
                    byte[] array = IBB.A(GFC.B(10058));
                    byte[] array2 = DZB.CKB(imGearMetadataTree, page, options);
                    if (array2.Length != 0)
                    {
                        array2 = SIB(array2, compressor);
                    }
                    // The flag is set to 1 only when the payload is non-empty, which matches the
                    // earlier condition that only non-empty data was passed through SIB.
                    byte b = (array2.Length != 0) ? (byte)1 : (byte)0;
                    byte b2 = 0;
                    byte[] bb = new byte[0];
                    byte[] bb2 = new byte[0];
                    // The method byte is 0, and the language tag and translated keyword are empty,
                    // so FKB writes only their zero terminators.
                    FKB(writer, array, b, b2, bb, bb2, array2);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the page overload, but works from a bare metadata head. Because no page or
        /// options are given, CKB serializes the XMP tree without page properties. The head must be
        /// non-null.
        /// </summary>
        private static bool EKB(UYB writer, ImGearMetadataHead head, BZB compressor)
        {
            bool result = false;
            if (head.Format != ImGearMetadataFormats.PNG)
            {
                ImGearMetadataTree imGearMetadataTree = App.ByteConversion.XmpCodec.FindXmpNode(head);
                if (imGearMetadataTree != null)
                {
                    byte[] array = IBB.A(GFC.B(10058));
                    byte[] array2 = DZB.CKB(imGearMetadataTree, null, null);
                    if (array2.Length != 0)
                    {
                        array2 = SIB(array2, compressor);
                    }
                    byte b = (array2.Length != 0) ? (byte)1 : (byte)0;
                    byte b2 = 0;
                    byte[] bb = new byte[0];
                    byte[] bb2 = new byte[0];
                    FKB(writer, array, b, b2, bb, bb2, array2);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Lays out the payload as keyword, a zero, the flag, the method, the language tag, a zero,
        /// the translated keyword, a zero, then the text. This layout is shared by every chunk
        /// written through EKB and the other FKB overloads.
        /// </summary>
        private static void FKB(UYB writer, byte[] keyword, byte compressionFlag, byte compressionMethod, byte[] languageTag, byte[] translatedKeyword, byte[] text)
        {
            // The size is the keyword plus 3 fixed bytes, the language tag plus its terminator,
            // the translated keyword plus its terminator, and the text. For example, keyword 4,
            // language 2, translated 0 and text 10 give 21 bytes.
            byte[] array = new byte[keyword.Length + 1 + 2 + (languageTag.Length + 1) + (translatedKeyword.Length + 1) + text.Length];
            Array.Copy(keyword, array, keyword.Length);
            int num = keyword.Length;
            array[num++] = 0;
            array[num++] = compressionFlag;
            array[num++] = compressionMethod;
            // Tracing that example: the keyword fills 0 to 3, the zero is at 4, the flag at 5 and
            // the method at 6. The language fills 7 and 8, with its zero at 9. The translated
            // keyword's zero is at 10, and the text fills 11 to 20.
            Array.Copy(languageTag, 0, array, num, languageTag.Length);
            num += languageTag.Length;
            array[num++] = 0;
            Array.Copy(translatedKeyword, 0, array, num, translatedKeyword.Length);
            num += translatedKeyword.Length;
            array[num++] = 0;
            Array.Copy(text, 0, array, num, text.Length);
            num += text.Length;
            // num has advanced to exactly the array length, so the whole buffer is passed as the
            // payload.
            int num2 = DZB.REB(writer, IBB.A(GFC.B(6837)), array, num);
        }

        /// <summary>
        /// Writes one chunk for each PNG-format child tree tagged 1767135348 under the page
        /// metadata's child. The page and its Metadata must be non-null.
        /// </summary>
        private static void FKB(UYB writer, ImGearPage page, XY options, BZB compressor)
        {
            if (page.Metadata.Child != null)
            {
                // The format test is on the metadata's child, not on page.Metadata itself as in
                // the EKB overload. This overload and EKB can therefore both act on the same page
                // only if the two formats differ accordingly.
                if (page.Metadata.Child.Format == ImGearMetadataFormats.PNG)
                {
                    if (page.Metadata.Child is ImGearMetadataTree)
                    {
                        foreach (object obj in ((ImGearMetadataTree)page.Metadata.Child).Children)
                        {
                            ImGearMetadataNode imGearMetadataNode = (ImGearMetadataNode)obj;
                            // The child itself must also be PNG-format. A child with the right tag
                            // but another format is skipped.
                            if (imGearMetadataNode is ImGearMetadataTree && imGearMetadataNode.Format == ImGearMetadataFormats.PNG && imGearMetadataNode.Tag == 1767135348)
                            {
                                ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)imGearMetadataNode;
                                byte[] array = DZB.IEB(imGearMetadataTree, ImGearPNGTagIDs.ITXT_KEYWORD);
                                byte b = DZB.XJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_COMPRESSION_FLAG));
                                byte b2 = DZB.YJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_COMPRESSION_METHOD));
                                byte[] bb = DZB.ZJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_LANGUAGE_TAG));
                                byte[] bb2 = DZB.AKB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_TRANSLATED_KEYWORD));
                                // The flag already normalized by XJB decides whether DKB
                                // compresses. The same flag is then written into the payload, so
                                // the stored flag and the data agree.
                                byte[] array2 = DZB.DKB(imGearMetadataTree, page, options, b, compressor);
                                DZB.FKB(writer, array, b, b2, bb, bb2, array2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same per-child chunk writing as the page overload, driven by a metadata head. A null
        /// head or child, or a non-PNG child, writes nothing.
        /// </summary>
        private static void FKB(UYB writer, ImGearMetadataHead head, BZB compressor)
        {
            if (head != null)
            {
                if (head.Child != null)
                {
                    if (head.Child.Format == ImGearMetadataFormats.PNG)
                    {
                        if (head.Child is ImGearMetadataTree)
                        {
                            foreach (object obj in ((ImGearMetadataTree)head.Child).Children)
                            {
                                ImGearMetadataNode imGearMetadataNode = (ImGearMetadataNode)obj;
                                // This matches the same tag as the page overload. No page or
                                // options are passed, so any XMP subtree is serialized without
                                // adjustment.
                                if (imGearMetadataNode is ImGearMetadataTree && imGearMetadataNode.Format == ImGearMetadataFormats.PNG && imGearMetadataNode.Tag == 1767135348)
                                {
                                    ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)imGearMetadataNode;
                                    byte[] array = DZB.IEB(imGearMetadataTree, ImGearPNGTagIDs.ITXT_KEYWORD);
                                    byte b = DZB.XJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_COMPRESSION_FLAG));
                                    byte b2 = DZB.YJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_COMPRESSION_METHOD));
                                    byte[] bb = DZB.ZJB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_LANGUAGE_TAG));
                                    byte[] bb2 = DZB.AKB(imGearMetadataTree.Children.L(ImGearPNGTagIDs.ITXT_TRANSLATED_KEYWORD));
                                    byte[] array2 = DZB.DKB(imGearMetadataTree, null, null, b, compressor);
                                    DZB.FKB(writer, array, b, b2, bb, bb2, array2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the calibration-name bytes. Strings longer than QM characters are truncated with
        /// a warning, and a missing or mistyped leaf gives the shared fallback from GFC.B(4725).
        /// </summary>
        private static byte[] GKB(ImGearMetadataTree tree)
        {
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(ImGearPNGTagIDs.PCAL_CALIBRATION_NAME);
            byte[] result;
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string)
                {
                    string text = (string)imGearMetadataLeaf.Data;
                    // For example, if the name is one character longer than QM, the last character
                    // is dropped and a single warning is raised.
                    if (text.Length > QM)
                    {
                        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19480));
                        text = text.Substring(0, QM);
                    }
                    result = IBB.A(text);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19682));
                    result = IBB.A(GFC.B(4725));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(19850));
                result = IBB.A(GFC.B(4725));
            }
            return result;
        }

        /// <summary>
        /// Reads an INT leaf and returns it through CBB.P with ABB.BigEndian.
        /// </summary>
        private static byte[] HKB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId, string fieldName)
        {
            int num = 0;
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(tagId);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.INT && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is int)
                {
                    // A missing or mistyped leaf leaves the value at 0. That 0 is still converted
                    // and returned, so callers always receive bytes.
                    num = (int)imGearMetadataLeaf.Data;
                }
                else
                {
                    // The fieldName argument is prefixed to the shared warning text, so one
                    // message template can name whichever field failed.
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, fieldName + GFC.B(20032));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, fieldName + GFC.B(20176));
            }
            return CBB.P(num, ABB.BigEndian);
        }

        /// <summary>
        /// Reads a BYTE leaf with no range check. A missing or mistyped leaf returns 0 after a
        /// warning prefixed with fieldName.
        /// </summary>
        private static byte IKB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId, string fieldName)
        {
            byte result = 0;
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(tagId);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.BYTE && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte)
                {
                    result = (byte)imGearMetadataLeaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, fieldName + GFC.B(20032));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, fieldName + GFC.B(20176));
            }
            return result;
        }

        /// <summary>
        /// Returns the unit-name bytes, or the same GFC.B(4725) fallback as IEB and GKB, with a
        /// warning, when the leaf is missing or not a string.
        /// </summary>
        private static byte[] JKB(ImGearMetadataTree tree)
        {
            byte[] array = IBB.A(GFC.B(4725));
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(ImGearPNGTagIDs.PCAL_UNIT_NAME);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string)
                {
                    array = IBB.A((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(20340));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(20510));
            }
            return array;
        }

        /// <summary>
        /// Turns a DOUBLE parameter leaf into text bytes. When the leaf is missing or not a double,
        /// it uses the bytes of GFC.B(20694) instead.
        /// </summary>
        private static byte[] KKB(ImGearMetadataTree tree)
        {
            byte[] array = IBB.A(GFC.B(20694));
            ImGearMetadataLeaf imGearMetadataLeaf = tree.Children.L(ImGearPNGTagIDs.PCAL_PARAMETER);
            if (imGearMetadataLeaf != null)
            {
                if (imGearMetadataLeaf.NativeType != null && imGearMetadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImGearNativeDataTypes.DOUBLE && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is double)
                {
                    // Formatting uses the invariant culture, so 1.5 always becomes "1.5", even
                    // when the current culture writes "1,5".
                    array = IBB.A(((double)imGearMetadataLeaf.Data).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(20340));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, GFC.B(20510));
            }
            return array;
        }
    }
}
#pragma warning restore 1591
