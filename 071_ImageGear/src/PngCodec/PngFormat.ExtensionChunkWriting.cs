/*
 * Turns PNG or GIF metadata trees into chunk payloads and passes each one, with its tag bytes, to
 * AppendChunk on a ChunkList. The Read helpers each take one leaf of a subtree. They check both
 * the declared NativeType and the runtime type of Data. When the leaf is missing or malformed,
 * they raise a WRONG_METADATA_FORMAT warning and return a default of fixed size, so the payload
 * layout stays the same. The Write methods check that the head's child is a tree of an accepted
 * format and concatenate the helper results in a fixed order into a List<byte>. All members are
 * static and share no state, so each Write method can run on its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.ByteConversion;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using Resources;

namespace PngCodec
{
    partial class PngFormat : RasterCodecBase
    {
        /// <summary>
        /// Returns the unit byte for the PHYSICAL_SCALE payload. The default is 1 when the
        /// SCAL_UNIT leaf is missing or has the wrong type.
        /// </summary>
        static byte ReadScaleUnit(ImGearMetadataTree psParentTree)
        {
            byte naScalMethod = 1;
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(ImGearPNGTagIDs.SCAL_UNIT);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 &&
                    null != loSubLeaf.Data && loSubLeaf.Data is byte)
                {
                    // The value is kept even when it fails the range check below. For example, a
                    // stored 3 raises a warning and 3 is still returned.
                    naScalMethod = (byte)(loSubLeaf.Data);

                    // Only 1 and 2 pass without a warning. A 0 or anything above 2 warns but is
                    // not replaced.
                    if (naScalMethod == 0 || naScalMethod > 2)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xN());
                    }
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xn());
                }
            }
            else
            {
                // After ImGearWarning.Raise returns, the default of 1 set above is what the caller
                // writes.
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xO());
            }
            return naScalMethod;
        }

        /// <summary>
        /// Returns the value as the bytes of its decimal string. The string form comes from
        /// double.ToString() under the invariant culture, so the decimal separator is always a dot.
        /// </summary>
        static byte[] EncodeScaleValue(ImGearMetadataTree psParentTree, ImGearPNGTagIDs nwTagScalWidth, string msWidthOffsetInfo)
        {
            // This fallback is returned unchanged when the leaf is missing or is not a DOUBLE
            // holding a boxed double.
            byte[] fbBytes = ByteStringCodec.A(ResourceStrings.xo());
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagScalWidth);
            if (null != loSubLeaf)
            {
                // Both checks must hold. A leaf typed DOUBLE whose Data is a boxed float or int
                // fails the 'is double' test and falls through to the warning.
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.DOUBLE &&
                    null != loSubLeaf.Data && loSubLeaf.Data is double)
                {
                    // For example, 2.5 becomes the string "2.5" before ByteStringCodec.A is
                    // applied. Under a culture with a comma separator, a plain ToString() would
                    // have given "2,5".
                    fbBytes = ByteStringCodec.A(((double)(loSubLeaf.Data)).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // msWidthOffsetInfo prefixes the message so that the warning names the field
                    // that failed.
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msWidthOffsetInfo + ResourceStrings.xP());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msWidthOffsetInfo + ResourceStrings.xp());
            }
            return fbBytes;
        }

        /// <summary>
        /// Writes nothing unless the head's child is a PNG-format tree and Children.a returns a
        /// PHYSICAL_SCALE subtree. GIF metadata is never used here.
        /// </summary>
        static void WritePhysicalScale(ChunkList wkSaver, ImGearMetadataHead roMetadataHead)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child.Format == ImGearMetadataFormats.PNG && roMetadataHead.Child is ImGearMetadataTree)
            {
                ImGearMetadataTree psParentTree = ((ImGearMetadataTree)roMetadataHead.Child).Children.a(ImGearPNGTagIDs.PHYSICAL_SCALE);

                if (null != psParentTree)
                {
                    // Payload order is unit byte, width text, one zero byte, height text, with no
                    // zero after the height. For example, unit 1, width 2.5 and height 3 give byte
                    // 1, the encoding of "2.5", a 0 byte, then the encoding of "3".
                    List<byte> msData = new List<byte>();
                    msData.Add(ReadScaleUnit(psParentTree));
                    msData.AddRange(EncodeScaleValue(psParentTree, ImGearPNGTagIDs.SCAL_WIDTH, ResourceStrings.Ep()));
                    // This single zero byte is the only separator between the two values. Without
                    // it the width and height texts would run together.
                    msData.Add((byte)(0));
                    msData.AddRange(EncodeScaleValue(psParentTree, ImGearPNGTagIDs.SCAL_HEIGHT, ResourceStrings.EQ()));

                    byte[] rsTag = ByteStringCodec.A(ResourceStrings.ot());
                    // The count passed is msData.Count, which equals the length of the array built
                    // from it.
                    AppendChunk(wkSaver, rsTag, msData.ToArray(), msData.Count);
                }
            }
        }

        /// <summary>
        /// The identifier is made exactly 8 characters long before encoding. bGif picks between the
        /// GIF and PNG tag for the same field.
        /// </summary>
        static byte[] ReadAppIdentifier(ImGearMetadataTree psParentTree, bool bGif)
        {
            byte[] fsAppId = ByteStringCodec.A(ResourceStrings.xQ());
            // The (Enum) cast gives both branches of the conditional operator a common type.
            // Otherwise the two different enum types would not compile in one expression.
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bGif ? ImGearGIFTagIDs.APP_IDENTIFIER : (Enum)ImGearPNGTagIDs.GIFX_APP_ID);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.STRING &&
                    null != loSubLeaf.Data && loSubLeaf.Data is string)
                {
                    string msId = (string)loSubLeaf.Data;
                    // Short identifiers are padded on the right with spaces and raise no warning.
                    // For example, "ABC" becomes "ABC" followed by five spaces.
                    if (msId.Length < 8)
                    {
                        msId = msId.PadRight(8);
                    }
                    else if (msId.Length > 8)
                    {
                        // Longer identifiers keep their first 8 characters and raise a warning.
                        // For example, "ABCDEFGHIJ" becomes "ABCDEFGH".
                        msId = msId.Substring(0, 8);
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xq());
                    }

                    fsAppId = ByteStringCodec.A(msId);
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xR());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xr());
            }
            return fsAppId;
        }

        /// <summary>
        /// Always returns 3 bytes. The default is three zero bytes when the leaf is missing or
        /// malformed.
        /// </summary>
        static byte[] ReadAppAuthCode(ImGearMetadataTree psParentTree, bool bGif)
        {
            byte[] fsAuthCode = new byte[3];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bGif ? ImGearGIFTagIDs.APP_AUTH_CODE : (Enum)ImGearPNGTagIDs.GIFX_AUTHENTICATION);
            if (null != loSubLeaf)
            {
                // The leaf is declared UINT8 but must hold a byte[], not a single byte. A lone
                // boxed byte fails the check.
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 &&
                    null != loSubLeaf.Data && loSubLeaf.Data is byte[])
                {
                    byte[] fsCode = (byte[])loSubLeaf.Data;
                    if (fsCode.Length < 3)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xS());
                        // A short code is copied into the zero-filled array, so the missing bytes
                        // stay zero. For example, {1, 2} becomes {1, 2, 0}.
                        Array.Copy(fsCode, fsAuthCode, fsCode.Length);
                    }
                    else if (fsCode.Length > 3)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xs());
                        // Only the first three bytes are copied. For example, {1, 2, 3, 4} becomes
                        // {1, 2, 3}.
                        Array.Copy(fsCode, fsAuthCode, fsAuthCode.Length);
                    }
                    else
                    {
                        // With exactly three bytes, the leaf's own array is returned rather than a
                        // copy.
                        fsAuthCode = fsCode;
                    }
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xT());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xt());
            }
            return fsAuthCode;
        }

        /// <summary>
        /// Returns the application data bytes, or an empty array when none can be found.
        /// </summary>
        static byte[] ReadAppData(ImGearMetadataTree psParentTree, bool bGif)
        {
            byte[] fsData = new byte[0];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bGif ? ImGearGIFTagIDs.APP_DATA : (Enum)ImGearPNGTagIDs.GIFX_APP_DATA);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.RAW_DATA &&
                    null != loSubLeaf.Data && loSubLeaf.Data is byte[])
                {
                    // The leaf's array itself is returned. A leaf that is present but malformed
                    // does not fall back to the XMP subtree below; it yields the empty array.
                    fsData = (byte[])loSubLeaf.Data;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xU());
                }
            }
            else
            {
                // The XMP subtree is tried only when the data leaf is absent altogether.
                ImGearMetadataTree psXMPTree = psParentTree.Children.a(bGif ? ImGearGIFTagIDs.XMP : (Enum)ImGearPNGTagIDs.XMP);
                if (null != psXMPTree)
                {
                    // XmpCodec.ToXmlBytes produces these bytes from the subtree. A warning is
                    // raised only when both the leaf and the subtree are missing.
                    fsData = XmpCodec.ToXmlBytes(psXMPTree);
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xu());
                }
            }
            return fsData;
        }

        /// <summary>
        /// Builds one chunk from the identifier, then the three authentication bytes, then the
        /// data. Each reader runs even when an earlier one warned, so one tree can raise up to
        /// three warnings and still be written with defaults.
        /// </summary>
        static void WriteApplicationExtension(ChunkList wkSaver, ImGearMetadataTree psParentTree, bool bGif)
        {
            List<byte> msData = new List<byte>();
            msData.AddRange(ReadAppIdentifier(psParentTree, bGif));
            msData.AddRange(ReadAppAuthCode(psParentTree, bGif));
            msData.AddRange(ReadAppData(psParentTree, bGif));
            byte[] fsTag = ByteStringCodec.A(ResourceStrings.oU());
            AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
        }

        /// <summary>
        /// Walks the root's direct children in order and writes one chunk per matching tree.
        /// Non-tree children are ignored.
        /// </summary>
        static void WriteApplicationExtensions(ChunkList wkSaver, ImGearMetadataHead roMetadataHead, bool bExctractGifCommExt)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child is ImGearMetadataTree)
            {
                bool bGif = roMetadataHead.Child.Format == ImGearMetadataFormats.GIF;
                bool bPng = roMetadataHead.Child.Format == ImGearMetadataFormats.PNG;
                if (bGif || bPng)
                {
                    // Chunks are appended in the order the children are enumerated. Two matching
                    // trees produce two chunks.
                    foreach (ImGearMetadataNode loMetadataNode in ((ImGearMetadataTree)roMetadataHead.Child).Children)
                    {
                        if (loMetadataNode is ImGearMetadataTree)
                        {
                            if (bGif)
                            {
                                ImGearMetadataTree psParentTree = (ImGearMetadataTree)loMetadataNode;
                                // For GIF, a tree with tag 255 at the top level is written
                                // directly.
                                if (255 == loMetadataNode.Tag)
                                {
                                    // When bExctractGifCommExt is true, trees for which
                                    // XmpCodec.FindGifXmpNode returns non-null are skipped. When
                                    // it is false, every tag-255 tree is written.
                                    if (!bExctractGifCommExt || null == XmpCodec.FindGifXmpNode(psParentTree))
                                    {
                                        WriteApplicationExtension(wkSaver, psParentTree, bGif);
                                    }
                                }
                                else if (768 + 3327 == loMetadataNode.Tag)
                                {
                                    foreach (ImGearMetadataNode loSubMetadataNode in psParentTree.Children)
                                    {
                                        if (loSubMetadataNode is ImGearMetadataTree && 255 == loSubMetadataNode.Tag)
                                        {
                                            // Reassigning psParentTree does not disturb the
                                            // enclosing loop. foreach read psParentTree.Children
                                            // once before the first iteration.
                                            psParentTree = (ImGearMetadataTree)loSubMetadataNode;

                                            if (!bExctractGifCommExt || null == XmpCodec.FindGifXmpNode(psParentTree))
                                            {
                                                WriteApplicationExtension(wkSaver, psParentTree, bGif);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (1732855416 == loMetadataNode.Tag)
                            {
                                WriteApplicationExtension(wkSaver, (ImGearMetadataTree)loMetadataNode, bGif);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the disposal byte exactly as stored, with no range check. The default is 0 when
        /// the leaf is missing or malformed.
        /// </summary>
        static byte ReadDisposalMethod(ImGearMetadataTree psParentTree, bool bIsGIF)
        {
            byte nbDisposalMethod = 0;
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bIsGIF ? ImGearGIFTagIDs.GCE_FLD_DISPOSAL_METHOD : (Enum)ImGearPNGTagIDs.GIFG_DISPOSAL_METHOD);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 &&
                    null != loSubLeaf.Data && loSubLeaf.Data is byte)
                {
                    nbDisposalMethod = (byte)loSubLeaf.Data;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xV());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xv());
            }
            return nbDisposalMethod;
        }

        /// <summary>
        /// Maps a stored bool to 1 for true and 0 for false. Missing or non-BOOL leaves give 0
        /// after a warning.
        /// </summary>
        static byte ReadUserInputFlag(ImGearMetadataTree psParentTree, bool bIsGIF)
        {
            byte nbUserInputFlag = 0;
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bIsGIF ? ImGearGIFTagIDs.GCE_FLD_USER_INPUT : (Enum)ImGearPNGTagIDs.GIFG_USER_INPUT_FLAG);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.BOOL && null != loSubLeaf.Data && loSubLeaf.Data is bool)
                {
                    nbUserInputFlag = ((bool)(loSubLeaf.Data)) ? (byte)1 : (byte)0;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xW());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xw());
            }
            return nbUserInputFlag;
        }

        /// <summary>
        /// Always returns a 2-byte array. It stays all zero when the leaf is missing or is not a
        /// UINT16 holding a ushort.
        /// </summary>
        static byte[] ReadDelayTime(ImGearMetadataTree psParentTree, bool bIsGIF)
        {
            byte[] fsDelayTime = new byte[2];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(bIsGIF ? ImGearGIFTagIDs.GCE_DELAY_TIME : (Enum)ImGearPNGTagIDs.GIFG_DELAY_TIME);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT16 &&
                    null != loSubLeaf.Data && loSubLeaf.Data is ushort)
                {
                    // The ushort is cast to short only to match the WriteInt16 signature, and the
                    // 16 bits are unchanged. For example, 65535 becomes -1, whose bit pattern is
                    // still all ones.
                    EndianConverter.WriteInt16((short)((ushort)loSubLeaf.Data), fsDelayTime, 0, DrawMode.DrawNone);
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xX());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xx());
            }
            return fsDelayTime;
        }

        /// <summary>
        /// Writes at most one chunk, from the GRAPHIC_CONTROL_EXT subtree for GIF or the
        /// GIF_CONTROL subtree for PNG. The payload is always 4 bytes: disposal, input flag, then
        /// the two delay bytes.
        /// </summary>
        static void WriteGraphicControlExtension(ChunkList wkSaver, ImGearMetadataHead roMetadataHead)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child is ImGearMetadataTree)
            {
                bool bGif = roMetadataHead.Child.Format == ImGearMetadataFormats.GIF;
                bool bPng = roMetadataHead.Child.Format == ImGearMetadataFormats.PNG;
                if (bGif || bPng)
                {
                    ImGearMetadataTree psGCETree = ((ImGearMetadataTree)roMetadataHead.Child).Children.a(bGif ? ImGearGIFTagIDs.GRAPHIC_CONTROL_EXT : (Enum)ImGearPNGTagIDs.GIF_CONTROL);
                    if (null != psGCETree)
                    {
                        byte[] fsTag = ByteStringCodec.A(ResourceStrings.ou());
                        if (bGif)
                        {
                            ImGearMetadataTree psGCEFieldsTree = psGCETree.Children.a(ImGearGIFTagIDs.GCE_FIELDS);
                            if (null != psGCEFieldsTree)
                            {
                                List<byte> msData = new List<byte>();
                                msData.Add(ReadDisposalMethod(psGCEFieldsTree, bGif));
                                msData.Add(ReadUserInputFlag(psGCEFieldsTree, bGif));
                                msData.AddRange(ReadDelayTime(psGCETree, bGif));
                                AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
                            }
                            else
                            {
                                // Without the GCE_FIELDS subtree no chunk is written at all,
                                // unlike a missing leaf, which only substitutes a default.
                                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xY());
                            }
                        }
                        else
                        {
                            // In PNG metadata all three fields are leaves of the same subtree, so
                            // no extra level is needed.
                            List<byte> msData = new List<byte>();
                            msData.Add(ReadDisposalMethod(psGCETree, bGif));
                            msData.Add(ReadUserInputFlag(psGCETree, bGif));
                            msData.AddRange(ReadDelayTime(psGCETree, bGif));
                            AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a 32-bit signed field most significant byte first (DrawAlt), as PNG stores
        /// integers and as ReadPhysicalDimensions reads oFFs back. A zero value is written when
        /// the leaf is missing or malformed.
        /// </summary>
        static byte[] ReadInt32Field(ImGearMetadataTree psParentTree, ImGearPNGTagIDs nwTagOffsetPosition, string msGifg)
        {
            // All-zero default, returned when the warning path is taken.
            byte[] fsOffsetPos = new byte[4];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagOffsetPosition);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.INT32 && null != loSubLeaf.Data && loSubLeaf.Data is int)
                {
                    EndianConverter.WriteInt32((int)loSubLeaf.Data, fsOffsetPos, 0, DrawMode.DrawAlt);
                }
                else
                {
                    // msGifg prefixes the message so the warning says which of the two offsets
                    // failed.
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msGifg + ResourceStrings.xy());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msGifg + ResourceStrings.xZ());
            }
            return fsOffsetPos;
        }

        /// <summary>
        /// Returns the unit byte as stored, with no range check. The default is 0 when the leaf is
        /// missing or malformed.
        /// </summary>
        static byte ReadOffsetUnit(ImGearMetadataTree psParentTree)
        {
            byte nbOffsetUnit = 0;
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(ImGearPNGTagIDs.OFFS_UNIT);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 && null != loSubLeaf.Data && loSubLeaf.Data is byte)
                {
                    nbOffsetUnit = (byte)loSubLeaf.Data;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.xz());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.YA());
            }
            return nbOffsetUnit;
        }

        /// <summary>
        /// Only PNG-format metadata with an IMAGE_OFFSET subtree produces a chunk.
        /// </summary>
        static void WriteOffsetChunk(ChunkList wkSaver, ImGearMetadataHead roMetadataHead)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child.Format == ImGearMetadataFormats.PNG && roMetadataHead.Child is ImGearMetadataTree)
            {
                ImGearMetadataTree psImageOffsetTree = ((ImGearMetadataTree)roMetadataHead.Child).Children.a(ImGearPNGTagIDs.IMAGE_OFFSET);

                if (null != psImageOffsetTree)
                {
                    // The payload is always 9 bytes: 4 for X, 4 for Y, then 1 unit byte. Each
                    // ReadInt32Field call returns a fixed 4-byte array even on failure.
                    List<byte> msData = new List<byte>();
                    msData.AddRange(ReadInt32Field(psImageOffsetTree, ImGearPNGTagIDs.OFFS_X_POSITION, ResourceStrings.Ya()));
                    msData.AddRange(ReadInt32Field(psImageOffsetTree, ImGearPNGTagIDs.OFFS_Y_POSITION, ResourceStrings.YB()));
                    msData.Add(ReadOffsetUnit(psImageOffsetTree));

                    byte[] fsTag = ByteStringCodec.A(ResourceStrings.oV());
                    AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
                }
            }
        }

        /// <summary>
        /// Copies the FRACTAL_PARAMETERS bytes into a chunk unchanged. A missing or malformed leaf
        /// is skipped silently, with no warning, unlike the other writers here.
        /// </summary>
        static void WriteFractalParameters(ChunkList wkSaver, ImGearMetadataHead roMetadataHead)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child.Format == ImGearMetadataFormats.PNG && roMetadataHead.Child is ImGearMetadataTree)
            {
                ImGearMetadataLeaf loSubLeaf = ((ImGearMetadataTree)roMetadataHead.Child).Children.A(ImGearPNGTagIDs.FRACTAL_PARAMETERS);
                if (null != loSubLeaf && loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.RAW_DATA && null != loSubLeaf.Data && loSubLeaf.Data is byte[])
                {
                    byte[] fsMetadata = (byte[])loSubLeaf.Data;
                    byte[] fsTag = ByteStringCodec.A(ResourceStrings.ov());
                    AppendChunk(wkSaver, fsTag, fsMetadata, fsMetadata.Length);
                }
            }
        }

        /// <summary>
        /// Returns a 4-byte signed field. The stored type depends on the format: a UINT16 ushort
        /// for GIF, an INT32 int for PNG.
        /// </summary>
        static byte[] ReadIntField(ImGearMetadataTree psParentTree, Enum nwTagLeft, string msLeftRightTop, bool bIsGIF)
        {
            byte[] fsLeftRightTop = new byte[4];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagLeft);
            if (null != loSubLeaf)
            {
                int npLRT = 0;
                if (bIsGIF)
                {
                    if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT16 && null != loSubLeaf.Data && loSubLeaf.Data is ushort)
                    {
                        // A GIF ushort widens to int without any change in value. For example, 300
                        // stays 300 and 65535 stays 65535.
                        npLRT = (ushort)loSubLeaf.Data;
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.Yb());
                    }
                }
                else
                {
                    if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.INT32 && null != loSubLeaf.Data && loSubLeaf.Data is int)
                    {
                        npLRT = (int)loSubLeaf.Data;
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.Yb());
                    }
                }
                // A wrong-typed leaf still reaches this write with npLRT at 0. The result is the
                // same four zero bytes a missing leaf leaves in place.
                EndianConverter.WriteInt32(npLRT, fsLeftRightTop, 0, DrawMode.DrawNone);
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.YC());
            }
            return fsLeftRightTop;
        }

        /// <summary>
        /// Unsigned counterpart of ReadIntField. GIF expects a UINT16 ushort and PNG a UINT32 uint,
        /// and both are written into 4 bytes.
        /// </summary>
        static byte[] ReadUIntField(ImGearMetadataTree psParentTree, Enum nwTagLeft, string msLeftRightTop, bool bIsGIF)
        {
            byte[] fsLeftRightTop = new byte[4];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagLeft);
            if (null != loSubLeaf)
            {
                uint npLRT = 0;
                if (bIsGIF)
                {
                    if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT16 && null != loSubLeaf.Data && loSubLeaf.Data is ushort)
                    {
                        npLRT = (ushort)loSubLeaf.Data;
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.Yb());
                    }
                }
                else
                {
                    if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT32 && null != loSubLeaf.Data && loSubLeaf.Data is uint)
                    {
                        npLRT = (uint)loSubLeaf.Data;
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.Yb());
                    }
                }
                // Reached for a malformed leaf as well, in which case it writes zero after the
                // warning.
                EndianConverter.WriteUInt32(npLRT, fsLeftRightTop, 0, DrawMode.DrawNone);
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msLeftRightTop + ResourceStrings.YC());
            }
            return fsLeftRightTop;
        }

        /// <summary>
        /// Returns one byte, 0 when the leaf is missing or is not a UINT8 holding a single boxed
        /// byte.
        /// </summary>
        static byte ReadByteField(ImGearMetadataTree psParentTree, Enum nwTagCellWHight, string msCellWHight)
        {
            byte nbCellWH = 0;
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagCellWHight);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 && null != loSubLeaf.Data && loSubLeaf.Data is byte)
                {
                    nbCellWH = (byte)loSubLeaf.Data;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msCellWHight + ResourceStrings.Yb());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msCellWHight + ResourceStrings.YC());
            }
            return nbCellWH;
        }

        /// <summary>
        /// Always returns 3 bytes, padded with zeros or truncated the same way as ReadAppAuthCode.
        /// For example, {10, 20} becomes {10, 20, 0}.
        /// </summary>
        static byte[] ReadRgbColor(ImGearMetadataTree psParentTree, Enum nwTagForeBackColor, string msForeBackColor)
        {
            byte[] fsForeBackColor = new byte[3];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagForeBackColor);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.UINT8 &&
                    null != loSubLeaf.Data && loSubLeaf.Data is byte[])
                {
                    byte[] fsFBC = (byte[])loSubLeaf.Data;

                    if (fsFBC.Length < 3)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msForeBackColor + ResourceStrings.Yc());
                        Array.Copy(fsFBC, fsForeBackColor, fsFBC.Length);
                    }
                    else if (fsFBC.Length > 3)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msForeBackColor + ResourceStrings.YD());
                        Array.Copy(fsFBC, fsForeBackColor, fsForeBackColor.Length);
                    }
                    else
                    {
                        // An exact 3-byte array is returned as is rather than copied.
                        fsForeBackColor = fsFBC;
                    }
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msForeBackColor + ResourceStrings.Yb());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msForeBackColor + ResourceStrings.YC());
            }

            return fsForeBackColor;
        }

        /// <summary>
        /// Returns an empty array when the leaf is missing or is not a STRING, so the text part of
        /// the payload is then empty.
        /// </summary>
        static byte[] ReadStringField(ImGearMetadataTree psParentTree, Enum nwTagTextData, string msTextData)
        {
            byte[] fsTextData = new byte[0];
            ImGearMetadataLeaf loSubLeaf = psParentTree.Children.A(nwTagTextData);
            if (null != loSubLeaf)
            {
                if (loSubLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)loSubLeaf.NativeType == ImGearNativeDataTypes.STRING &&
                    null != loSubLeaf.Data && loSubLeaf.Data is string)
                {
                    fsTextData = ByteStringCodec.A((string)loSubLeaf.Data);
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msTextData + ResourceStrings.Yb());
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, msTextData + ResourceStrings.YC());
            }
            return fsTextData;
        }

        /// <summary>
        /// Writes one chunk per matching text tree among the root's children. The fixed 24-byte
        /// prefix is four 4-byte grid fields, two cell bytes and two 3-byte colours, followed by
        /// the variable-length text.
        /// </summary>
        static void WriteTextExtensions(ChunkList wkSaver, ImGearMetadataHead roMetadataHead)
        {
            if (null != roMetadataHead && null != roMetadataHead.Child && roMetadataHead.Child is ImGearMetadataTree)
            {
                bool bGif = roMetadataHead.Child.Format == ImGearMetadataFormats.GIF;
                bool bPng = roMetadataHead.Child.Format == ImGearMetadataFormats.PNG;
                if (bGif || bPng)
                {
                    foreach (ImGearMetadataNode loMetadataNode in ((ImGearMetadataTree)roMetadataHead.Child).Children)
                    {
                        if (loMetadataNode is ImGearMetadataTree)
                        {
                            ImGearMetadataTree psParentTree = (ImGearMetadataTree)loMetadataNode;

                            if (bGif)
                            {
                                // For GIF, only trees with tag 0x01 are written. Their grid fields
                                // are read as UINT16 through the true flag.
                                if (0x01 == loMetadataNode.Tag)
                                {
                                    List<byte> msData = new List<byte>();
                                    msData.AddRange(ReadIntField(psParentTree, ImGearGIFTagIDs.TXT_GRID_LEFT, ResourceStrings.XC(), true));
                                    msData.AddRange(ReadIntField(psParentTree, ImGearGIFTagIDs.TXT_GRID_TOP, ResourceStrings.Xc(), true));
                                    msData.AddRange(ReadUIntField(psParentTree, ImGearGIFTagIDs.TXT_GRID_WIDTH, ResourceStrings.XD(), true));
                                    msData.AddRange(ReadUIntField(psParentTree, ImGearGIFTagIDs.TXT_GRID_HEIGHT, ResourceStrings.Xd(), true));
                                    msData.Add(ReadByteField(psParentTree, ImGearGIFTagIDs.TXT_CELL_WIDTH, ResourceStrings.XE()));
                                    msData.Add(ReadByteField(psParentTree, ImGearGIFTagIDs.TXT_CELL_HEIGHT, ResourceStrings.Xe()));
                                    msData.AddRange(ReadRgbColor(psParentTree, ImGearGIFTagIDs.TXT_FOREGROUND_COLOR, ResourceStrings.XF()));
                                    msData.AddRange(ReadRgbColor(psParentTree, ImGearGIFTagIDs.TXT_BACKGROUND_COLOR, ResourceStrings.Xf()));
                                    msData.AddRange(ReadStringField(psParentTree, ImGearGIFTagIDs.TXT_TEXT_DATA, ResourceStrings.Yd()));

                                    byte[] fsTag = ByteStringCodec.A(ResourceStrings.oW());
                                    AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
                                }
                            }
                            else
                            {
                                // For PNG, only trees with this tag are written. Their grid fields
                                // are read as INT32 and UINT32 through the false flag.
                                if (1732855412 == loMetadataNode.Tag)
                                {
                                    // The field order and the message prefixes match the GIF
                                    // branch exactly, so both sources produce the same payload
                                    // layout.
                                    List<byte> msData = new List<byte>();
                                    msData.AddRange(ReadIntField(psParentTree, ImGearPNGTagIDs.GIFT_LEFT_POSITION, ResourceStrings.XC(), false));
                                    msData.AddRange(ReadIntField(psParentTree, ImGearPNGTagIDs.GIFT_TOP_POSITION, ResourceStrings.Xc(), false));
                                    msData.AddRange(ReadUIntField(psParentTree, ImGearPNGTagIDs.GIFT_GRID_WIDTH, ResourceStrings.XD(), false));
                                    msData.AddRange(ReadUIntField(psParentTree, ImGearPNGTagIDs.GIFT_GRID_HEIGHT, ResourceStrings.Xd(), false));
                                    msData.Add(ReadByteField(psParentTree, ImGearPNGTagIDs.GIFT_CELL_WIDTH, ResourceStrings.XE()));
                                    msData.Add(ReadByteField(psParentTree, ImGearPNGTagIDs.GIFT_CELL_HEIGHT, ResourceStrings.Xe()));
                                    msData.AddRange(ReadRgbColor(psParentTree, ImGearPNGTagIDs.GIFT_FORE_COLOR, ResourceStrings.XF()));
                                    msData.AddRange(ReadRgbColor(psParentTree, ImGearPNGTagIDs.GIFT_BACK_COLOR, ResourceStrings.Xf()));
                                    msData.AddRange(ReadStringField(psParentTree, ImGearPNGTagIDs.GIFT_PLAIN_TEXT, ResourceStrings.Yd()));

                                    // Same tag as the GIF branch, so a chunk from either source
                                    // cannot be told apart by its tag.
                                    byte[] fsTag = ByteStringCodec.A(ResourceStrings.oW());

                                    AppendChunk(wkSaver, fsTag, msData.ToArray(), msData.Count);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
