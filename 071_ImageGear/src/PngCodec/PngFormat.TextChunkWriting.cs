/*
 * Turns PNG metadata trees into chunk payloads and appends each one to a ChunkList through
 * AppendChunk. It covers suggested-palette, time, text, compressed-text, international-text
 * (including XMP) and calibration chunks. The PNG writers first require the metadata head, or its
 * child, to be PNG format and a tree; the two XMP writers act only when the head is not PNG. Each
 * writer picks subtrees by tag, reads their leaves through small helpers, and joins the fields
 * with zero separators into a byte array or list. The helpers check both the declared native type
 * and the boxed data type, raise WRONG_METADATA_FORMAT warnings, and fall back to defaults, empty
 * values or null. The methods are static and share no state; chunk names, default texts and
 * warning messages all come from resource strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PngCodec
{
    internal partial class PngFormat : ColorTransforms.RasterCodecBase
    {
        /// <summary>
        /// Builds one chunk for every child subtree with the compared tag. The payload is the name,
        /// a zero byte, the depth byte, then the palette entries from that subtree's entry
        /// subtrees, encoded by the 8- or 16-bit helper.
        /// </summary>
        private static void WriteSuggestedPalette(ChunkList p, ImageGear.Core.ImGearMetadataHead q)
        {
            // The head must exist, be PNG format and have a tree as its child; otherwise nothing
            // is written.
            bool flag = q != null && q.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child != null && q.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                foreach (ImageGear.Core.ImGearMetadataNode node in ((ImageGear.Core.ImGearMetadataTree)q.Child).Children)
                {
                    // Each matching subtree appends its own chunk, so several matching subtrees
                    // produce several chunks in child order.
                    bool flag2 = node is ImageGear.Core.ImGearMetadataTree && node.Tag == 1934642260;
                    if (flag2)
                    {
                        List<byte> list = new List<byte>();
                        ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)node;
                        string text = PngFormat.ReadStringValue(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.SPLT_NAME));
                        // A null name skips this subtree entirely: no depth, no entries and no
                        // chunk.
                        bool flag3 = text != null;
                        if (flag3)
                        {
                            // Names longer than 79 characters are cut silently with no warning.
                            // For example, a 100-character name keeps its first 79 characters.
                            bool flag4 = text.Length > 79;
                            if (flag4)
                            {
                                text = text.Substring(0, 79);
                            }
                            list.AddRange(App.ByteConversion.ByteStringCodec.GetBytes(text));
                            // The zero byte ends the name so that the depth byte can be found
                            // after it.
                            list.Add(0);
                            byte b = PngFormat.ReadBitDepthValue(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.SPLT_DEPTH));
                            // With a depth of 0, neither the depth byte nor any entries are
                            // written. The chunk still goes out and holds only the name and its
                            // zero byte.
                            bool flag5 = b > 0;
                            if (flag5)
                            {
                                list.Add(b);
                                // Only a depth of exactly 8 uses the 8-bit encoder; any other
                                // nonzero depth, such as 16 or 4, goes to the 16-bit encoder.
                                bool flag6 = b == 8;
                                if (flag6)
                                {
                                    foreach (ImageGear.Core.ImGearMetadataNode node2 in imGearMetadataTree.Children)
                                    {
                                        // Entry subtrees are chosen by this tag, and their encoded
                                        // bytes are appended in the order they appear among the
                                        // children.
                                        bool flag7 = node2 is ImageGear.Core.ImGearMetadataTree && node2.Tag == 1883789716;
                                        if (flag7)
                                        {
                                            list.AddRange(PngFormat.EncodeSuggestedPalette8((ImageGear.Core.ImGearMetadataTree)node2));
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (ImageGear.Core.ImGearMetadataNode node3 in imGearMetadataTree.Children)
                                    {
                                        bool flag8 = node3 is ImageGear.Core.ImGearMetadataTree && node3.Tag == 1883789716;
                                        if (flag8)
                                        {
                                            list.AddRange(PngFormat.EncodeSuggestedPalette16((ImageGear.Core.ImGearMetadataTree)node3));
                                        }
                                    }
                                }
                            }
                            byte[] platform_identifier = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.SuggestedPaletteChunkName());
                            // The list length is passed as the payload length, so the whole
                            // assembled list becomes the chunk body.
                            PngFormat.AppendChunk(p, platform_identifier, list.ToArray(), list.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the year for the time chunk. If the leaf is missing or has the wrong type, it
        /// uses the current year in UTC and raises a warning.
        /// </summary>
        private static ushort ReadYear(ImageGear.Core.ImGearMetadataTree p)
        {
            // This fallback is computed before the lookup, so it is returned unchanged on either
            // failure path.
            ushort num = (ushort)DateTime.Now.ToUniversalTime().Year;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.TIME_YEAR);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                // The leaf must be declared UINT16 and also hold a boxed ushort; a leaf holding an
                // int fails this check even when its value would fit.
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT16 && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is ushort;
                if (flag2)
                {
                    num = (ushort)imGearMetadataLeaf.Data;
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeYearWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeYearMissing());
            }
            return num;
        }

        /// <summary>
        /// Reads a UINT8 leaf and clamps it to the range r through s, raising a warning whenever it
        /// clamps. A missing or wrongly typed leaf yields 1 after a warning.
        /// </summary>
        private static byte ReadByteInRange(ImageGear.Core.ImGearMetadataTree p, ImageGear.Formats.ImGearPNGTagIDs q, byte r, byte s)
        {
            // The default of 1 is returned without clamping, so a missing hour or minute is
            // written as 1, not 0.
            byte result = 1;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(q);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT8 && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte;
                if (flag2)
                {
                    result = (byte)imGearMetadataLeaf.Data;
                    // Example with month bounds 1 to 12: a value of 0 warns and becomes 1, 13
                    // warns and becomes 12, and 7 passes through. Each caller passes r no greater
                    // than s, so at most one of the two clamps can fire.
                    bool flag3 = result < r;
                    if (flag3)
                    {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeValueOutOfRange());
                        result = r;
                    }
                    bool flag4 = result > s;
                    if (flag4)
                    {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeValueOutOfRange());
                        result = s;
                    }
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeValueWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TimeValueMissing());
            }
            return result;
        }

        /// <summary>
        /// Writes the 7-byte time chunk from the head's time subtree, if that subtree exists. Every
        /// field is read through helpers, so bad values are replaced rather than stopping the
        /// write.
        /// </summary>
        private static void WriteTime(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q)
        {
            if (q != null && q.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child != null && q.Child is ImageGear.Core.ImGearMetadataTree)
            {
                // If there is no time subtree, no time chunk is produced.
                ImageGear.Core.ImGearMetadataTree Children = ((ImageGear.Core.ImGearMetadataTree)q.Child).Children.FindTree(ImageGear.Formats.ImGearPNGTagIDs.TIME);
                if (Children != null)
                {
                    // Layout: bytes 0 and 1 hold the year, then one byte each for month, day,
                    // hour, minute and second.
                    byte[] array = new byte[7];
                    // The year fills the first two bytes with the DrawAlt mode, which is why the
                    // month starts at index 2.
                    App.ByteConversion.EndianConverter.WriteUInt16(ReadYear(Children), array, 0, App.ByteConversion.DrawMode.DrawAlt);
                    array[2] = ReadByteInRange(Children, ImageGear.Formats.ImGearPNGTagIDs.TIME_MONTH, 1, 12);
                    array[3] = ReadByteInRange(Children, ImageGear.Formats.ImGearPNGTagIDs.TIME_DAY, 1, 31);
                    array[4] = ReadByteInRange(Children, ImageGear.Formats.ImGearPNGTagIDs.TIME_HOUR, 0, 23);
                    array[5] = ReadByteInRange(Children, ImageGear.Formats.ImGearPNGTagIDs.TIME_MINUTE, 0, 59);
                    // The second may reach 60, while the minute stops at 59.
                    array[6] = ReadByteInRange(Children, ImageGear.Formats.ImGearPNGTagIDs.TIME_SECOND, 0, 60);
                    byte[] platform_identifier = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.TimeChunkName());
                    PngFormat.AppendChunk(p, platform_identifier, array, array.Length);
                }
            }
        }

        /// <summary>
        /// Reads a STRING leaf as bytes through ByteStringCodec. A missing or wrongly typed leaf
        /// returns the bytes of the default resource text after a warning, so this method's own
        /// paths never return null.
        /// </summary>
        private static byte[] ReadRequiredString(ImageGear.Core.ImGearMetadataTree p, ImageGear.Formats.ImGearPNGTagIDs q)
        {
            byte[] result = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.DefaultText());
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(q);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string;
                if (flag2)
                {
                    result = App.ByteConversion.ByteStringCodec.GetBytes((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.RequiredStringWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.RequiredStringMissing());
            }
            return result;
        }

        /// <summary>
        /// Like ReadRequiredString, but a missing or wrongly typed leaf returns null after a
        /// warning, and callers then skip the chunk.
        /// </summary>
        private static byte[] ReadOptionalString(ImageGear.Core.ImGearMetadataTree p, ImageGear.Formats.ImGearPNGTagIDs q)
        {
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(q);
            bool flag = imGearMetadataLeaf != null;
            byte[] result;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string;
                if (flag2)
                {
                    result = App.ByteConversion.ByteStringCodec.GetBytes((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.OptionalStringWrongType());
                    result = null;
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.OptionalStringMissing());
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Writes one text chunk for each child subtree with the compared tag. The payload is the
        /// keyword, a zero byte, then the text, with no compression.
        /// </summary>
        private static void WriteTextChunks(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q)
        {
            bool flag = q != null && q.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child != null && q.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                foreach (ImageGear.Core.ImGearMetadataNode node in ((ImageGear.Core.ImGearMetadataTree)q.Child).Children)
                {
                    bool flag2 = node is ImageGear.Core.ImGearMetadataTree && node.Tag == 1950701684;
                    if (flag2)
                    {
                        ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)node;
                        byte[] array = PngFormat.ReadRequiredString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.TEXT_KEYWORD);
                        bool flag3 = array != null;
                        if (flag3)
                        {
                            // A missing text leaf drops this chunk, although a missing keyword
                            // only falls back to the default text.
                            byte[] array2 = PngFormat.ReadOptionalString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.TEXT_TEXT);
                            bool flag4 = array2 != null;
                            if (flag4)
                            {
                                // Example: a 5-byte keyword and 3-byte text give 5 + 1 + 3 = 9
                                // bytes, with the zero at index 5 and the text at indexes 6 to 8.
                                byte[] array3 = new byte[array.Length + 1 + array2.Length];
                                Array.Copy(array, array3, array.Length);
                                array3[array.Length] = 0;
                                Array.Copy(array2, 0, array3, array.Length + 1, array2.Length);
                                byte[] platform_identifier = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.TextChunkName());
                                PngFormat.AppendChunk(p, platform_identifier, array3, array3.Length);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the compression-method byte and defaults to 0. A nonzero value is still returned,
        /// with a warning; a missing or wrongly typed leaf also warns.
        /// </summary>
        private static byte ReadCompressionMethod(ImageGear.Core.ImGearMetadataTree p)
        {
            byte result = 0;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.CTXT_COMPR_METHOD);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT8 && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte;
                if (flag2)
                {
                    result = (byte)imGearMetadataLeaf.Data;
                    bool flag3 = result != 0;
                    if (flag3)
                    {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionMethodUnsupported());
                    }
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionMethodWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionMethodMissing());
            }
            return result;
        }

        /// <summary>
        /// Writes one compressed-text chunk for each child subtree with the compared tag. The
        /// payload is the keyword, a zero byte, the method byte, then the text compressed by
        /// CompressPngPayload with the given options.
        /// </summary>
        private static void WriteCompressedTextChunks(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q, PngFormat.PngLoadOptions r)
        {
            bool flag = q != null && q.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child != null && q.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                foreach (ImageGear.Core.ImGearMetadataNode imGearMetadataNode in ((ImageGear.Core.ImGearMetadataTree)q.Child).Children)
                {
                    bool flag2 = imGearMetadataNode is ImageGear.Core.ImGearMetadataTree && imGearMetadataNode.Tag == 2052348020;
                    if (flag2)
                    {
                        ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)imGearMetadataNode;
                        byte[] array = PngFormat.ReadRequiredString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.CTXT_KEYWORD);
                        bool flag3 = array != null;
                        if (flag3)
                        {
                            PngFormat.ReadCompressionMethod(imGearMetadataTree);
                            byte[] array2 = PngFormat.ReadOptionalString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.CTXT_TEXT);
                            bool flag4 = array2 != null;
                            if (flag4)
                            {
                                // A null result from compression skips this chunk; the original
                                // text is not written uncompressed instead.
                                array2 = PngFormat.CompressPngPayload(array2, r);
                                bool flag5 = array2 != null;
                                if (flag5)
                                {
                                    // Example: a 4-byte keyword and 20 compressed bytes give 4 + 2
                                    // + 20 = 26 bytes, with the data starting at index 6.
                                    byte[] array3 = new byte[array.Length + 2 + array2.Length];
                                    Array.Copy(array, array3, array.Length);
                                    array3[array.Length] = 0;
                                    // The second zero is the compression-method byte, written as 0
                                    // whatever the metadata holds.
                                    array3[array.Length + 1] = 0;
                                    Array.Copy(array2, 0, array3, array.Length + 2, array2.Length);
                                    byte[] platform_identifier = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.CompressedTextChunkName());
                                    PngFormat.AppendChunk(p, platform_identifier, array3, array3.Length);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the compression flag for an international-text chunk. Only 0 and 1 are kept: a
        /// larger value warns and becomes 0, and a missing leaf warns and yields 0.
        /// </summary>
        private static byte ReadFlag(ImageGear.Core.ImGearMetadataLeaf p)
        {
            byte result = 0;
            bool flag = p != null;
            if (flag)
            {
                // Only the declared native type is checked here, not the boxed type, unlike the
                // tree-based readers.
                bool flag2 = p.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)p.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT8;
                if (flag2)
                {
                    result = (byte)p.Data;
                    bool flag3 = result > 1;
                    if (flag3)
                    {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionFlagInvalid());
                        result = 0;
                    }
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionFlagWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CompressionFlagMissing());
            }
            return result;
        }

        /// <summary>
        /// Reads the compression-method byte for an international-text chunk. Any nonzero value
        /// warns and is replaced by 0, so a value read from the leaf always comes out as 0.
        /// </summary>
        private static byte ReadZeroByte(ImageGear.Core.ImGearMetadataLeaf p)
        {
            byte result = 0;
            bool flag = p != null;
            if (flag)
            {
                bool flag2 = p.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)p.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT8;
                if (flag2)
                {
                    result = (byte)p.Data;
                    bool flag3 = result != 0;
                    if (flag3)
                    {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TextCompressionMethodInvalid());
                        result = 0;
                    }
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TextCompressionMethodWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TextCompressionMethodMissing());
            }
            return result;
        }

        /// <summary>
        /// Reads the language tag. It falls back to an empty string on a missing or wrongly typed
        /// leaf, and it encodes with ByteStringCodec rather than UTF-8.
        /// </summary>
        private static byte[] ReadStringAsBytes(ImageGear.Core.ImGearMetadataLeaf p)
        {
            string s = string.Empty;
            bool flag = p != null;
            if (flag)
            {
                bool flag2 = p.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)p.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING;
                if (flag2)
                {
                    s = (string)p.Data;
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.LanguageTagWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.LanguageTagMissing());
            }
            return App.ByteConversion.ByteStringCodec.GetBytes(s);
        }

        /// <summary>
        /// Reads the translated keyword and encodes it as UTF-8. A missing or wrongly typed leaf
        /// gives an empty array after a warning.
        /// </summary>
        private static byte[] ReadUtf8Bytes(ImageGear.Core.ImGearMetadataLeaf p)
        {
            string @string = string.Empty;
            bool flag = p != null;
            if (flag)
            {
                bool flag2 = p.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)p.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING;
                if (flag2)
                {
                    @string = (string)p.Data;
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TranslatedKeywordWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.TranslatedKeywordMissing());
            }
            return System.Text.Encoding.UTF8.GetBytes(@string);
        }

        /// <summary>
        /// Reads the international text body and encodes it as UTF-8. It has the same empty
        /// fallback and warnings as ReadUtf8Bytes, but with the international-text messages.
        /// </summary>
        private static byte[] ReadUtf8Text(ImageGear.Core.ImGearMetadataLeaf p)
        {
            string @string = string.Empty;
            bool flag = p != null;
            if (flag)
            {
                bool flag2 = p.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)p.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING;
                if (flag2)
                {
                    @string = (string)p.Data;
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.InternationalTextWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.InternationalTextMissing());
            }
            return System.Text.Encoding.UTF8.GetBytes(@string);
        }

        /// <summary>
        /// Serialises an XMP tree to bytes through XmpCodec.ToXmlBytes. When a page and a context
        /// are both given, their properties are applied first.
        /// </summary>
        private static byte[] RenderXmp(ImageGear.Core.ImGearMetadataTree p, ImageGear.Core.ImGearPage q, App.Core.ConversionContext r)
        {
            // Page properties are applied to the object returned by Clone, not to the reference
            // the caller passed in.
            p = (ImageGear.Core.ImGearMetadataTree)p.Clone();
            // Both arguments are needed; the head-based callers pass nulls, so they write the tree
            // without page properties.
            bool flag = q != null && r != null;
            if (flag)
            {
                App.ByteConversion.XmpCodec.ApplyPageProperties(p, q, r);
            }
            return App.ByteConversion.XmpCodec.ToXmlBytes(p);
        }

        /// <summary>
        /// Produces the text field of an international-text chunk and compresses it when flag s is
        /// nonzero.
        /// </summary>
        private static byte[] GetXmpOrTextPayload(ImageGear.Core.ImGearMetadataTree p, ImageGear.Core.ImGearPage q, App.Core.ConversionContext r, byte s, PngFormat.PngLoadOptions t)
        {
            byte[] array = new byte[0];
            // A text leaf takes priority. The XMP subtree is used only when no text leaf exists,
            // and with neither one the field stays empty after a warning.
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_TEXT);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                array = PngFormat.ReadUtf8Text(imGearMetadataLeaf);
            }
            else
            {
                ImageGear.Core.ImGearMetadataTree imGearMetadataTree = p.Children.FindTree(ImageGear.Formats.ImGearPNGTagIDs.XMP);
                bool flag2 = imGearMetadataTree != null;
                if (flag2)
                {
                    array = PngFormat.RenderXmp(imGearMetadataTree, q, r);
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.InternationalTextMissing());
                }
            }
            // An empty payload is never compressed, so a set flag can go with an empty text field.
            // For example, with s = 1 and no text or XMP, the result is zero bytes.
            bool flag3 = s > 0 && array.Length != 0;
            if (flag3)
            {
                array = PngFormat.CompressPngPayload(array, t);
            }
            return array;
        }

        /// <summary>
        /// Writes page XMP as one international-text chunk when the page metadata is not PNG
        /// format. It returns true only if an XMP node was found and a chunk was written.
        /// </summary>
        private static bool TryWriteXmpChunk(PngFormat.ChunkList p, ImageGear.Core.ImGearPage q, App.Core.ConversionContext r, PngFormat.PngLoadOptions s)
        {
            bool flag = false;
            bool flag2 = q.Metadata.Format != ImageGear.Formats.ImGearMetadataFormats.PNG;
            if (flag2)
            {
                // With no XMP node, nothing is written and false is returned.
                ImageGear.Core.ImGearMetadataTree imGearMetadataTree = App.ByteConversion.XmpCodec.FindXmpNode(q.Metadata);
                bool flag3 = imGearMetadataTree != null;
                if (flag3)
                {
                    byte[] array = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.XmpKeyword());
                    byte[] array2 = PngFormat.RenderXmp(imGearMetadataTree, q, r);
                    bool flag4 = array2.Length != 0;
                    if (flag4)
                    {
                        // Nonempty XMP is always compressed here, regardless of any flag stored in
                        // metadata.
                        array2 = PngFormat.CompressPngPayload(array2, s);
                    }
                    // The flag is set from the length after compression. An empty rendering gives
                    // flag 0 and an empty text field.
                    byte b = (array2.Length != 0) ? (byte)1 : (byte)0;
                    byte pb = 0;
                    byte[] pc = new byte[0];
                    byte[] pd = new byte[0];
                    // Both the language tag and the translated keyword are written empty, and the
                    // method byte is 0.
                    PngFormat.WriteChunk(p, array, b, pb, pc, pd, array2);
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Head-based counterpart of TryWriteXmpChunk. It takes only a metadata head, so the XMP is
        /// rendered without page properties.
        /// </summary>
        private static bool TryWriteXmpHeadChunk(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q, PngFormat.PngLoadOptions r)
        {
            bool flag = false;
            bool flag2 = q.Format != ImageGear.Formats.ImGearMetadataFormats.PNG;
            if (flag2)
            {
                ImageGear.Core.ImGearMetadataTree imGearMetadataTree = App.ByteConversion.XmpCodec.FindXmpNode(q);
                bool flag3 = imGearMetadataTree != null;
                if (flag3)
                {
                    byte[] array = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.XmpKeyword());
                    // Null page and context make RenderXmp skip ApplyPageProperties.
                    byte[] array2 = PngFormat.RenderXmp(imGearMetadataTree, null, null);
                    bool flag4 = array2.Length != 0;
                    if (flag4)
                    {
                        array2 = PngFormat.CompressPngPayload(array2, r);
                    }
                    byte b = (array2.Length != 0) ? (byte)1 : (byte)0;
                    byte pb = 0;
                    byte[] pc = new byte[0];
                    byte[] pd = new byte[0];
                    PngFormat.WriteChunk(p, array, b, pb, pc, pd, array2);
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Assembles an international-text payload in this order: keyword r, a zero byte, flag s,
        /// method t, language u, a zero byte, translated keyword v, a zero byte, then text w.
        /// </summary>
        private static void WriteChunk(PngFormat.ChunkList q, byte[] r, byte s, byte t, byte[] u, byte[] v, byte[] w)
        {
            // Example: a 3-byte keyword, 2-byte language, empty translated keyword and 10-byte
            // text give 3 + 1 + 2 + 3 + 1 + 10 = 20 bytes.
            byte[] array = new byte[r.Length + 1 + 2 + (u.Length + 1) + (v.Length + 1) + w.Length];
            Array.Copy(r, array, r.Length);
            int i = r.Length;
            // Only the keyword and the two variable strings get zero terminators. The flag and
            // method take one byte each with no separator, and the text runs to the end.
            array[i++] = 0;
            array[i++] = s;
            array[i++] = t;
            Array.Copy(u, 0, array, i, u.Length);
            i += u.Length;
            array[i++] = 0;
            Array.Copy(v, 0, array, i, v.Length);
            i += v.Length;
            array[i++] = 0;
            Array.Copy(w, 0, array, i, w.Length);
            i += w.Length;
            // At this point the index i equals the array length, so the whole buffer is passed as
            // the chunk body.
            PngFormat.AppendChunk(q, App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.ItxtChunkName()), array, i);
        }

        /// <summary>
        /// Writes one international-text chunk for each PNG-format child subtree of the page
        /// metadata that has the compared tag. The page and context are passed on so that XMP text
        /// gets page properties.
        /// </summary>
        private static void WriteInternationalTextChunks(PngFormat.ChunkList p, ImageGear.Core.ImGearPage q, App.Core.ConversionContext r, PngFormat.PngLoadOptions s)
        {
            // q and its Metadata are dereferenced without a null check. The test looks at the
            // child's format, not the head's, unlike the text and time writers.
            bool flag = q.Metadata.Child != null && q.Metadata.Child.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Metadata.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                foreach (ImageGear.Core.ImGearMetadataNode imGearMetadataNode in ((ImageGear.Core.ImGearMetadataTree)q.Metadata.Child).Children)
                {
                    bool flag2 = imGearMetadataNode is ImageGear.Core.ImGearMetadataTree && imGearMetadataNode.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && imGearMetadataNode.Tag == 1767135348;
                    if (flag2)
                    {
                        ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)imGearMetadataNode;
                        byte[] array = PngFormat.ReadRequiredString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.ITXT_KEYWORD);
                        // This flag is both written into the chunk and used by GetXmpOrTextPayload
                        // to decide on compression, so the two always agree.
                        byte b = PngFormat.ReadFlag(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_COMPR_FLAG));
                        byte b2 = PngFormat.ReadZeroByte(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_COMPR_METHOD));
                        byte[] array2 = PngFormat.ReadStringAsBytes(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_LANGUAGE));
                        byte[] array3 = PngFormat.ReadUtf8Bytes(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_TRANSL_KEYWORD));
                        byte[] pc = PngFormat.GetXmpOrTextPayload(imGearMetadataTree, q, r, b, s);
                        PngFormat.WriteChunk(p, array, b, b2, array2, array3, pc);
                    }
                }
            }
        }

        /// <summary>
        /// Head-based counterpart of WriteInternationalTextChunks. It selects children by the
        /// same tag and passes no page or context for XMP.
        /// </summary>
        private static void WriteInternationalTextFromHead(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q, PngFormat.PngLoadOptions r)
        {
            bool flag = q != null && q.Child != null && q.Child.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                foreach (ImageGear.Core.ImGearMetadataNode imGearMetadataNode in ((ImageGear.Core.ImGearMetadataTree)q.Child).Children)
                {
                    bool flag2 = imGearMetadataNode is ImageGear.Core.ImGearMetadataTree && imGearMetadataNode.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && imGearMetadataNode.Tag == 1767135348;
                    if (flag2)
                    {
                        ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)imGearMetadataNode;
                        byte[] array = PngFormat.ReadRequiredString(imGearMetadataTree, ImageGear.Formats.ImGearPNGTagIDs.ITXT_KEYWORD);
                        byte b = PngFormat.ReadFlag(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_COMPR_FLAG));
                        byte b2 = PngFormat.ReadZeroByte(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_COMPR_METHOD));
                        byte[] array2 = PngFormat.ReadStringAsBytes(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_LANGUAGE));
                        byte[] array3 = PngFormat.ReadUtf8Bytes(imGearMetadataTree.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.ITXT_TRANSL_KEYWORD));
                        byte[] pc = PngFormat.GetXmpOrTextPayload(imGearMetadataTree, null, null, b, r);
                        PngFormat.WriteChunk(p, array, b, b2, array2, array3, pc);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the calibration name and keeps at most 79 characters. A longer name warns and is
        /// truncated, and a missing or wrongly typed leaf gives the default text.
        /// </summary>
        private static byte[] ReadCalibrationName(ImageGear.Core.ImGearMetadataTree p)
        {
            byte[] result;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.PCAL_NAME);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string;
                if (flag2)
                {
                    string text = (string)imGearMetadataLeaf.Data;
                    bool flag3 = text.Length > 79;
                    if (flag3)
                    {
                        // Unlike the palette name, truncation here raises a warning before the
                        // text is cut.
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationNameTooLong());
                        text = text.Substring(0, 79);
                    }
                    result = App.ByteConversion.ByteStringCodec.GetBytes(text);
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationNameWrongType());
                    result = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.DefaultText());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationNameMissing());
                result = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.DefaultText());
            }
            return result;
        }

        /// <summary>
        /// Reads an INT32 leaf and returns its bytes from GetBytesInt32 with DrawAlt. A missing or
        /// wrongly typed leaf yields the bytes for 0.
        /// </summary>
        private static byte[] ReadInt32Bytes(ImageGear.Core.ImGearMetadataTree p, ImageGear.Formats.ImGearPNGTagIDs q, string r)
        {
            int platform_identifier = 0;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(q);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.INT32 && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is int;
                if (flag2)
                {
                    platform_identifier = (int)imGearMetadataLeaf.Data;
                }
                else
                {
                    // r names the field and is placed in front of the shared suffix, so one
                    // message pattern serves both X0 and X1.
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, r + Resources.ResourceStrings.ValueWrongTypeSuffix());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, r + Resources.ResourceStrings.ValueMissingSuffix());
            }
            return App.ByteConversion.EndianConverter.GetBytesInt32(platform_identifier, App.ByteConversion.DrawMode.DrawAlt);
        }

        /// <summary>
        /// Reads a UINT8 leaf with no range check. A missing or wrongly typed leaf yields 0, and
        /// the warning is prefixed with the field name r.
        /// </summary>
        private static byte ReadByteValue(ImageGear.Core.ImGearMetadataTree p, ImageGear.Formats.ImGearPNGTagIDs q, string r)
        {
            byte result = 0;
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(q);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.UINT8 && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is byte;
                if (flag2)
                {
                    result = (byte)imGearMetadataLeaf.Data;
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, r + Resources.ResourceStrings.ValueWrongTypeSuffix());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, r + Resources.ResourceStrings.ValueMissingSuffix());
            }
            return result;
        }

        /// <summary>
        /// Reads a parameter's unit name. A missing or wrongly typed leaf falls back to the default
        /// text and shares the calibration-value warnings with the parameter reader.
        /// </summary>
        private static byte[] ReadCalibrationUnit(ImageGear.Core.ImGearMetadataTree p)
        {
            byte[] array = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.DefaultText());
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.PCAL_UNIT_NAME);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.STRING && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is string;
                if (flag2)
                {
                    array = App.ByteConversion.ByteStringCodec.GetBytes((string)imGearMetadataLeaf.Data);
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationValueWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationValueMissing());
            }
            return array;
        }

        /// <summary>
        /// The parameter is written as the double's text. double.ToString uses the invariant
        /// culture's number format.
        /// </summary>
        private static byte[] ReadCalibrationParameter(ImageGear.Core.ImGearMetadataTree p)
        {
            // The fallback is a separate default parameter resource, not the default text used for
            // names and units.
            byte[] array = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.DefaultCalibrationParameter());
            ImageGear.Core.ImGearMetadataLeaf imGearMetadataLeaf = p.Children.FindLeaf(ImageGear.Formats.ImGearPNGTagIDs.PCAL_PARAMETER);
            bool flag = imGearMetadataLeaf != null;
            if (flag)
            {
                bool flag2 = imGearMetadataLeaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)imGearMetadataLeaf.NativeType == ImageGear.Formats.ImGearNativeDataTypes.DOUBLE && imGearMetadataLeaf.Data != null && imGearMetadataLeaf.Data is double;
                if (flag2)
                {
                    array = App.ByteConversion.ByteStringCodec.GetBytes(((double)imGearMetadataLeaf.Data).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationValueWrongType());
                }
            }
            else
            {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.CalibrationValueMissing());
            }
            return array;
        }

        /// <summary>
        /// Writes the calibration chunk from the head's calibration subtree. Each field is read
        /// through a helper, so missing values become defaults with warnings instead of stopping
        /// the write.
        /// </summary>
        private static void WriteCalibrationChunk(PngFormat.ChunkList p, ImageGear.Core.ImGearMetadataHead q)
        {
            bool flag = q != null && q.Child != null && q.Child.Format == ImageGear.Formats.ImGearMetadataFormats.PNG && q.Child is ImageGear.Core.ImGearMetadataTree;
            if (flag)
            {
                ImageGear.Core.ImGearMetadataTree Children = ((ImageGear.Core.ImGearMetadataTree)q.Child).Children.FindTree(ImageGear.Formats.ImGearPNGTagIDs.CALIBRATION);
                bool flag2 = Children != null;
                if (flag2)
                {
                    // Layout: the name, a zero byte, X0 and X1, the equation byte, the
                    // parameter-count byte, then the unit and parameter strings.
                    List<byte> list = new List<byte>();
                    list.AddRange(ReadCalibrationName(Children));
                    list.Add(0);
                    list.AddRange(PngFormat.ReadInt32Bytes(Children, ImageGear.Formats.ImGearPNGTagIDs.PCAL_X0, Resources.ResourceStrings.CalibrationX0Name()));
                    list.AddRange(PngFormat.ReadInt32Bytes(Children, ImageGear.Formats.ImGearPNGTagIDs.PCAL_X1, Resources.ResourceStrings.CalibrationX1Name()));
                    list.Add(ReadByteValue(Children, ImageGear.Formats.ImGearPNGTagIDs.PCAL_EQUATION, Resources.ResourceStrings.CalibrationEquationName()));
                    list.Add(ReadByteValue(Children, ImageGear.Formats.ImGearPNGTagIDs.PCAL_PAR_COUNT, Resources.ResourceStrings.CalibrationParameterCountName()));
                    // start marks where the parameter section begins, so only entries after the
                    // first get a leading zero.
                    int start = list.Count;
                    foreach (ImageGear.Core.ImGearMetadataNode imGearMetadataNode in Children.Children)
                    {
                        // Only child subtrees with this tag count as parameter entries; leaves
                        // such as the name and X0 are skipped here.
                        bool flag3 = imGearMetadataNode is ImageGear.Core.ImGearMetadataTree && imGearMetadataNode.Tag == 1883789736;
                        if (flag3)
                        {
                            ImageGear.Core.ImGearMetadataTree imGearMetadataTree = (ImageGear.Core.ImGearMetadataTree)imGearMetadataNode;
                            // Unit and parameter bytes are appended with a zero separator between
                            // consecutive strings.
                            if (list.Count > start)
                            {
                                list.Add(0);
                            }
                            // Example with units "m" and "s" and parameters 1.5 and 2: the section
                            // becomes m, 0, 1.5, 0, m-less gap filled as 0, s, 0, 2, that is "m" 0
                            // "1.5" 0 "s" 0 "2", with no zero after the final parameter.
                            list.AddRange(PngFormat.ReadCalibrationUnit(imGearMetadataTree));
                            list.Add(0);
                            list.AddRange(PngFormat.ReadCalibrationParameter(imGearMetadataTree));
                        }
                    }
                    byte[] platform_identifier = App.ByteConversion.ByteStringCodec.GetBytes(Resources.ResourceStrings.CalibrationChunkName());
                    PngFormat.AppendChunk(p, platform_identifier, list.ToArray(), list.Count);
                }
            }
        }
    }
}
