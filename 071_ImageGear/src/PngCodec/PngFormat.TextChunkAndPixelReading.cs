/*
 * Decodes PNG ancillary chunks into metadata nodes under FilterState.Metadata and reads the
 * image's compressed pixel rows into a DIB. The chunk readers walk a chunk with an index named
 * butter. The shown field readers advance it, or set it to -1 when too few bytes remain. Since
 * reading starts at 0, each later field is read and stored only while that index stays positive,
 * so a truncated chunk leaves a partial subtree. Compressed text goes through InflateChunkData,
 * which seeks the stream, checks a zlib header, inflates block by block and then restores the
 * stream's position and byte order. ApplyHeader seeks to the pixel data and calls
 * ReadInterlacedPixels, which inflates, unfilters and copies each row, buffering the even rows of
 * an interlaced image until pass 7 supplies the odd rows between them.
 */
namespace PngCodec {
    internal partial class PngFormat : global::ColorTransforms.RasterCodecBase {


        /// <summary>
        /// Attempts to decode gIFx chunks.
        /// </summary>
        void ReadInternationalText(FilterState ieProfile, byte[] chunk, int chunkLength) {
            // Check whether this image has any associated metadata.
            if (ieProfile.HasResolution) {
                // Create the toplevel metadata node.
                ImageGear.Core.ImGearMetadataTree xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855416);

                // Append it to the metadata result tree
                ieProfile.Metadata.Children.Add(xp);

                // Set the chunk index to the start of the chunk.
                int butter = 0;

                // Application identifier string.
                string keyword = ReadEightCharString(chunk, chunkLength, ref butter);

                // A positive butter here means the keyword read advanced past offset 0 without
                // failing; every later field check in this method relies on the same test.
                if (keyword != null && butter > 0) {
                    ImageGear.Core.ImGearMetadataLeaf xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789745, keyword, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
                    xp.Children.Add(xp5);

                    // Authentication code.
                    byte[] authCode = ReadThreeBytes(chunk, chunkLength, ref butter);

                    // The authentication leaf is added only after the three-byte read has kept the
                    // index positive.
                    if (butter > 0) {
                        xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789746, authCode, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                        xp.Children.Add(xp5);

                        // Real data, just need to store it as data.
                        // Check if this is an XMP packet then.
                        byte[] response = ReadRemainingBytes(chunk, chunkLength, ref butter);
                        if (butter > 0) {
                            // The payload is parsed as XMP only when all three hold: the profile's
                            // HasPhysical flag is set, the keyword equals the resource string bO,
                            // and the first three bytes of the authentication code are 'X', 'M',
                            // 'P'. Any other payload is kept as an opaque RAW_DATA leaf.
                            if (ieProfile.HasPhysical && keyword == Resources.ResourceStrings.bO() && authCode[0] == 'X' && authCode[1] == 'M' && authCode[2] == 'P') {
                                // The parsed XMP tree is appended directly under the chunk node in
                                // place of the raw bytes.
                                ImageGear.Core.ImGearMetadataTree xp7 = global::App.ByteConversion.XmpCodec.ReadMetadata(new System.IO.MemoryStream(response));
                                xp.Children.Add(xp7);
                            } else {
                                xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789747, response, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, false);
                                xp.Children.Add(xp5);
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Reads a 16-bit unsigned field, warning when the chunk is too short.
        /// </summary>
        private ushort ReadUInt16Field(byte[] chunk, int chunkLength, ref int chunkIndex, string error) {
            // The result is 0 whenever the bounds check fails, so callers must test chunkIndex
            // rather than the returned value.
            ushort xp = 0;
            // The two bytes must fit inside chunkLength, not just inside the array. With
            // chunkIndex 2 and chunkLength 4, bytes 2-3 are read and the index becomes 4. With
            // chunkLength 3, a warning is raised instead.
            if ((chunkIndex + 2) <= chunkLength) {
                xp = (ushort)global::App.ByteConversion.EndianConverter.ReadInt16(chunk, chunkIndex, global::App.ByteConversion.DrawMode.DrawNone);
                chunkIndex = chunkIndex + 2;
            } else {
                // The warning text wraps the caller's field description between two resource
                // strings; setting the index to -1 is what stops the caller's chain of later
                // fields.
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wT() + error + Resources.ResourceStrings.wt());
                chunkIndex = -1;
            }

            return xp;
        }

        /// <summary>
        /// Attempts to decode gIFg chunks.
        /// </summary>
        void ReadFlagsChunk(FilterState ieProfile, byte[] chunk, int chunkLength) {
            // Check whether this image has any associated metadata.
            if (ieProfile.HasResolution) {
                // Create the toplevel metadata node.
                ImageGear.Core.ImGearMetadataTree xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855399);

                // Append it to the metadata result tree
                ieProfile.Metadata.Children.Add(xp);

                // Set the chunk index to the start of the chunk.
                int butter = 0;

                // Fields follow in fixed order from offset 0: one byte, one flag byte, then a
                // 16-bit value; each leaf is added only if its read succeeded.
                byte b = ReadUInt8At(chunk, chunkLength, ref butter, Resources.ResourceStrings.Xa());

                if (butter > 0) {
                    ImageGear.Core.ImGearMetadataLeaf xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789742, b, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                    xp.Children.Add(xp5);

                    b = ReadUInt8At(chunk, chunkLength, ref butter, Resources.ResourceStrings.XB());

                    if (butter > 0) {
                        // The second byte is stored as a BOOL leaf, true for any nonzero value,
                        // rather than as its raw number.
                        xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789743, (b != 0), ImageGear.Formats.ImGearNativeDataTypes.BOOL, false);
                        xp.Children.Add(xp5);

                        // Read with DrawMode.DrawNone, the same ordering ReadCalibrationChunk uses
                        // for its integer fields, whereas ReadPhysicalDimensions reads with
                        // DrawAlt.
                        ushort compflag = ReadUInt16Field(chunk, chunkLength, ref butter, Resources.ResourceStrings.Xb());
                        if (butter > 0) {
                            xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789744, compflag, ImageGear.Formats.ImGearNativeDataTypes.UINT16, false);
                            xp.Children.Add(xp5);
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Attempts to decode oFFs chunks.
        /// </summary>
        void ReadPhysicalDimensions(FilterState ieProfile, byte[] chunk, int chunkLength) {
            // butter here holds decoded values, not a read position, because the offsets 0, 4 and
            // 8 are fixed.
            int butter = 0;
            ImageGear.Core.ImGearMetadataTree xp = null;

            // Nine bytes are needed: two 4-byte integers at offsets 0 and 4 plus a single byte at
            // offset 8. Shorter or missing chunks are ignored without a warning.
            if (chunk == null || chunkLength < 9 || chunk.Length < 9) {
                return;
            }

            // Unlike the other readers, the integers are decoded even when HasResolution is false.
            // xp stays null then, so every add below repeats the same HasResolution test.
            if (ieProfile.HasResolution) {
                xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1866876531);
                ieProfile.Metadata.Children.Add(xp);
            }

            // Both 32-bit values are read with DrawMode.DrawAlt and stored as signed INT32 leaves.
            butter = global::App.ByteConversion.EndianConverter.ReadInt32(chunk, 0, global::App.ByteConversion.DrawMode.DrawAlt);
            if (ieProfile.HasResolution) {
                xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789728, butter, ImageGear.Formats.ImGearNativeDataTypes.INT32, false));
            }

            butter = global::App.ByteConversion.EndianConverter.ReadInt32(chunk, 4, global::App.ByteConversion.DrawMode.DrawAlt);
            if (ieProfile.HasResolution) {
                xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789729, butter, ImageGear.Formats.ImGearNativeDataTypes.INT32, false));
            }

            if (ieProfile.HasResolution) {
                // The ninth byte is stored unchanged as a UINT8 leaf.
                xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789730, chunk[8], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
            }
        }

        /// <summary>
        /// Stores fRAc chunks as raw data.
        /// </summary>
        void ReadRawChunk(FilterState ieProfile, byte[] chunk, int chunkLength) {
            // The whole chunk becomes a single RAW_DATA leaf added straight to Metadata, with no
            // subtree of its own.
            if (ieProfile.HasResolution) {
                // Create a copy of the chunk so that we don't loose it after we process the next
                //  image data chunk
                byte[] chunkCopy = new byte[chunkLength];
                // Copies exactly chunkLength bytes, so chunkLength must not exceed chunk.Length or
                // Array.Copy throws.
                System.Array.Copy(chunk, chunkCopy, chunkLength);

                ImageGear.Core.ImGearMetadataLeaf xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1716666723, chunkCopy, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, false);

                ieProfile.Metadata.Children.Add(xp5);
            }
        }

        /// <summary>
        /// Reads a 32-bit unsigned field, warning when the chunk is too short.
        /// </summary>
        private static uint ReadUInt32Field(byte[] chunk, int chunkLength, ref int chunkIndex, string error, global::App.ByteConversion.DrawMode endian) {
            // Static counterpart of ReadUInt16Field for four bytes, with the byte order chosen by
            // the caller. It returns 0U and sets the index to -1 when the field would run past
            // chunkLength.
            uint xp = 0U;
            if ((chunkIndex + 4) <= chunkLength) {
                xp = global::App.ByteConversion.EndianConverter.ReadUInt32(chunk, chunkIndex, endian);
                chunkIndex = chunkIndex + 4;
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wT() + error + Resources.ResourceStrings.wt());
                chunkIndex = -1;
            }

            return xp;
        }

        /// <summary>
        /// Reads the rest of the chunk as a string.
        /// </summary>
        private string ReadTrailingString(byte[] chunk, int chunkLength, ref int chunkIndex) {
            string xp;
            xp = string.Empty;
            // Consumes everything from chunkIndex to chunkLength: with index 24 and length 30, a
            // 6-byte string is decoded and the index becomes 30. If the index is already at the
            // end, an empty string is returned and the index is left unchanged, so a caller's
            // positive-index test still passes.
            if (chunkIndex < chunkLength) {
                xp = global::App.ByteConversion.ByteStringCodec.A(chunkLength - chunkIndex, chunk, chunkIndex);
                chunkIndex = chunkLength;
            }

            return xp;
        }

        /// <summary>
        /// Attempts to decode gIFt chunks.
        /// </summary>
        void ReadCalibrationChunk(FilterState ieProfile, byte[] chunk, int chunkLength) {
            // Nine fields are read in order: two signed 32-bit values, two unsigned 32-bit values,
            // two single bytes, two 3-byte arrays and a trailing string, with DrawNone ordering
            // where byte order applies.
            if (ieProfile.HasResolution) {
                ImageGear.Core.ImGearMetadataTree xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855412);
                ieProfile.Metadata.Children.Add(xp);

                int butter = 0;
                // Each read gets its own resource string naming the field, which appears in the
                // too-short warning.
                int left = ReadInt32At(chunk, chunkLength, ref butter, Resources.ResourceStrings.XC(), global::App.ByteConversion.DrawMode.DrawNone);
                if (butter > 0) {
                    ImageGear.Core.ImGearMetadataLeaf xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789748, left, ImageGear.Formats.ImGearNativeDataTypes.INT32, false);
                    xp.Children.Add(xp5);

                    int top = ReadInt32At(chunk, chunkLength, ref butter, Resources.ResourceStrings.Xc(), global::App.ByteConversion.DrawMode.DrawNone);
                    if (butter > 0) {
                        xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789749, top, ImageGear.Formats.ImGearNativeDataTypes.INT32, false);
                        xp.Children.Add(xp5);

                        uint size = ReadUInt32Field(chunk, chunkLength, ref butter, Resources.ResourceStrings.XD(), global::App.ByteConversion.DrawMode.DrawNone);
                        if (butter > 0) {
                            xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789750, size, ImageGear.Formats.ImGearNativeDataTypes.UINT32, false);
                            xp.Children.Add(xp5);

                            size = ReadUInt32Field(chunk, chunkLength, ref butter, Resources.ResourceStrings.Xd(), global::App.ByteConversion.DrawMode.DrawNone);
                            if (butter > 0) {
                                xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789751, size, ImageGear.Formats.ImGearNativeDataTypes.UINT32, false);
                                xp.Children.Add(xp5);

                                byte cell = ReadUInt8At(chunk, chunkLength, ref butter, Resources.ResourceStrings.XE());
                                if (butter > 0) {
                                    xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789752, cell, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                                    xp.Children.Add(xp5);

                                    cell = ReadUInt8At(chunk, chunkLength, ref butter, Resources.ResourceStrings.Xe());
                                    if (butter > 0) {
                                        xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789753, cell, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                                        xp.Children.Add(xp5);

                                        byte[] color = ReadFixedBytes(chunk, chunkLength, ref butter, 3, Resources.ResourceStrings.XF());
                                        if (butter > 0) {
                                            // The whole 3-byte array is passed to a single UINT8
                                            // leaf rather than split into three leaves.
                                            xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789754, color, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                                            xp.Children.Add(xp5);

                                            color = ReadFixedBytes(chunk, chunkLength, ref butter, 3, Resources.ResourceStrings.Xf());
                                            if (butter > 0) {
                                                xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789755, color, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                                                xp.Children.Add(xp5);

                                                // ReadTrailingString does not fail at the end of the
                                                // chunk. So a chunk that ends right after the second
                                                // 3-byte array still gets a STRING leaf, holding an
                                                // empty string.
                                                string text = ReadTrailingString(chunk, chunkLength, ref butter);
                                                if (butter > 0) {
                                                    xp5 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789756, text, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
                                                    xp.Children.Add(xp5);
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
        }

        /// <summary>
        /// Stores an unknown chunk as raw data, tagged with its chunk type.
        /// </summary>
        void AddUnknownChunk(global::Palettes.BinaryStream gc, ref FilterState ieProfile, byte[] buffer, byte[] buffer2, int bufferSize) {
            int clength = 0;
            // The first four bytes are combined big-endian into the leaf tag: bytes 0x61 0x62 0x63
            // 0x64 give the tag 0x61626364.
            clength = ((buffer[0] << 24) | (buffer[1] << 16) | (buffer[2] << 8) | buffer[3]);
            global::App.ByteConversion.ByteStringCodec.A(4, buffer, 0);

            if (ieProfile.HasResolution) {
                // The payload stored is buffer2, not buffer; nothing is added when HasResolution
                // is false.
                ieProfile.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, clength, buffer2, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, false));
            }
        }

        /// <summary>
        /// Attempts to decode zTXt chunks.
        /// </summary>
        void ReadCompressedText(global::Palettes.BinaryStream gc, int chunkOffset, ref FilterState ieProfile, byte[] buffer, int bufferSize) {
            // 80 bytes leave room for the 79-byte keyword cap plus a zero byte; FillBytes clears
            // the array first.
            byte[] keyword = new byte[80];
            int i = 0;
            byte b = 0;
            byte[] response = null;
            int reslen = 0;
            int butter = 0;

            global::App.ByteConversion.ArrayCodec.FillBytes(keyword, 0);

            // The scan is bounded by both the declared size and the real array length, so a
            // bufferSize larger than the array cannot index past it.
            int limit = System.Math.Min(bufferSize, buffer.Length);

            // i and butter start at 0 and advance together, so buffer[i] is the byte at butter.
            // The scan stops at a zero byte, at the limit, or after 79 bytes.
            for (i = 0; butter < limit && buffer[butter] != 0 && i < 79; i++, butter++) {
                keyword[i] = buffer[i];
            }

            // The null terminator and the compression type must follow the keyword.
            if (butter + 1 >= limit) {
                return;
            }

            // los is the keyword length; it also fixes where the compressed data starts.
            int los = i;
            // Everything succeeded so skip over the null terminator.
            butter++;

            ImageGear.Core.ImGearMetadataTree xp = null;
            // The tree exists only with HasResolution, and each later add repeats that test, so xp
            // is never used while null.
            if (ieProfile.HasResolution) {
                xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 2052348020);
                ieProfile.Metadata.Children.Add(xp);
            }

            if (ieProfile.HasResolution) {
                // The keyword leaf is decoded from the first los bytes of the zero-filled copy.
                xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789704, global::App.ByteConversion.ByteStringCodec.A(los, keyword, 0), ImageGear.Formats.ImGearNativeDataTypes.STRING, false));
            }

            // Store the compression type
            b = buffer[butter++];
            // The compression byte is stored as read; its value is not checked before inflating.
            if (ieProfile.HasResolution) {
                xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789705, b, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
            }

            // Compressed data starts after the keyword, its terminator and the method byte: with
            // los 5 and bufferSize 40, it reads 33 bytes from chunkOffset + 7. A text leaf is
            // added only when inflation returns 0 and produced a non-empty buffer. Otherwise the
            // chunk keeps just its keyword and method leaves.
            if (InflateChunkData(gc, chunkOffset + los + 2, bufferSize - los - 2, ref response, ref reslen) == 0 && response != null && response.GetLength(0) != 0) {
                // Only reslen bytes are decoded, because the inflated buffer carries two spare
                // bytes beyond the data.
                string text = global::App.ByteConversion.ByteStringCodec.A(reslen, response, 0);
                if (ieProfile.HasResolution) {
                    xp.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789706, text, ImageGear.Formats.ImGearNativeDataTypes.STRING, false));
                }
            }
        }

        /// <summary>
        /// Decodes the keyword string in a text chunk buffer and checks for errors.
        /// </summary>
        int ReadKeyword(byte[] buffer, int buffsize, ref string keyword, ImageGear.Core.ImGearMetadataTree sv, bool collectXmp) {
            // Cleared first so that a failing call leaves an empty keyword for the caller's XMP
            // test.
            keyword = string.Empty;

            // buffsize acts as the scan position and stops at a zero byte or the 79-byte cap. The
            // keyword text below is always taken from offset 0, and the shown caller passes 0.
            for (; buffsize < 79 && buffsize < buffer.Length; buffsize++) {
                if (buffer[buffsize] == 0) {
                    break;
                }
            }

            // Stopping inside the buffer means either a zero byte was found or the 79-byte cap was
            // hit; the byte test below tells these apart.
            if (buffsize < buffer.Length) {
                keyword = global::App.ByteConversion.ByteStringCodec.A(buffsize, buffer, 0);
                // The leaf's last argument is true only when the keyword equals the resource
                // string bo and collectXmp is set. ReadTextChunk uses the same test to choose XMP
                // parsing.
                ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789707, keyword, ImageGear.Formats.ImGearNativeDataTypes.STRING, (keyword == Resources.ResourceStrings.bo()) & collectXmp);
                sv.Children.Add(xp);

                // A nonzero byte at the stop position means 79 bytes passed without a terminator,
                // which fails the chunk. Otherwise the returned index points just past the zero
                // byte; for example, keyword "Author" returns 7.
                if (buffer[buffsize++] != 0) {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XG());
                    buffsize = -1;
                }
            } else {
                // Reached when the buffer ended before either a terminator or the cap.
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xg());
                buffsize = -1;
            }

            return buffsize;
        }

        /// <summary>
        /// Reads the compression flag byte. A value above 1 raises a warning but is still stored
        /// and parsing continues, and any nonzero value later selects inflation in AddTextValue.
        /// </summary>
        int ReadByteField(byte[] buffer, int buffsize, ref byte b, ImageGear.Core.ImGearMetadataTree sv) {
            if (buffsize < buffer.Length) {
                b = buffer[buffsize++];

                if (b > 1) {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XH());
                }

                ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789708, b, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                sv.Children.Add(xp);
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xh());
                buffsize = -1;
            }

            return buffsize;
        }

        /// <summary>
        /// Reads the compression method byte. A nonzero value only raises a warning, so parsing
        /// continues and the leaf records the byte as found.
        /// </summary>
        int ReadZeroByte(byte[] buffer, int buffsize, ImageGear.Core.ImGearMetadataTree sv) {
            if (buffsize < buffer.Length) {
                byte tm = buffer[buffsize++];

                if (tm != 0) {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XI());
                }

                ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789709, tm, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
                sv.Children.Add(xp);
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xi());
                buffsize = -1;
            }

            return buffsize;
        }

        /// <summary>
        /// Reads the language tag up to the next zero byte with no length cap and decodes it with
        /// ByteStringCodec. It returns the index after the zero byte, or -1 with a warning if no
        /// zero byte remains or the start is already past the buffer.
        /// </summary>
        int ReadNullTerminatedText(byte[] buffer, int buffsize, ImageGear.Core.ImGearMetadataTree sv) {
            if (buffsize < buffer.Length) {
                int start = buffsize;
                for (; buffsize < buffer.Length; buffsize++) {
                    if (buffer[buffsize] == 0) {
                        break;
                    }
                }

                if (buffsize < buffer.Length) {
                    string translate = global::App.ByteConversion.ByteStringCodec.A(buffsize - start, buffer, start);
                    ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789710, translate, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
                    sv.Children.Add(xp);

                    if (buffer[buffsize++] != 0) {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XJ());
                        buffsize = -1;
                    }
                } else {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xj());
                    buffsize = -1;
                }
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XK());
                buffsize = -1;
            }

            return buffsize;
        }

        /// <summary>
        /// Same scan as ReadNullTerminatedText, but the translated keyword is decoded as UTF-8 and
        /// stored under its own tag.
        /// </summary>
        int ReadUtf8Text(byte[] buffer, int buffsize, ImageGear.Core.ImGearMetadataTree sv) {
            if (buffsize < buffer.Length) {
                int start = buffsize;
                for (; buffsize < buffer.Length; buffsize++) {
                    if (buffer[buffsize] == 0) {
                        break;
                    }
                }

                if (buffsize < buffer.Length) {
                    string translate = System.Text.Encoding.UTF8.GetString(buffer, start, buffsize - start);
                    ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789711, translate, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
                    sv.Children.Add(xp);

                    if (buffer[buffsize++] != 0) {
                        ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xk());
                        buffsize = -1;
                    }
                } else {
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XL());
                    buffsize = -1;
                }
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xl());
                buffsize = -1;
            }

            return buffsize;
        }

        /// <summary>
        /// Stores the text that follows the translated keyword. r selects whether it is
        /// deflate-compressed, and isXmp whether it is parsed as XMP instead of kept as a string.
        /// </summary>
        void AddTextValue(byte[] buffer, int buffsize, byte r, bool isXmp, ImageGear.Core.ImGearMetadataTree sv) {
            int lenz = 0;
            byte[] zV = null;

            global::Palettes.BinaryStream zz;

            if (buffsize < buffer.Length) {
                // The compressed bytes are wrapped in a stream that begins at buffsize, so
                // InflateChunkData can seek to offset 0 of that stream.
                if (r > 0) { // Decompress the text data.
                    zz = global::Palettes.BinaryStream.FromBuffer(buffer, buffsize, buffer.Length - buffsize, global::Palettes.Interpolation.A);
                    // Any inflation failure, including a rejected header that returns 0 with a
                    // null buffer, returns without adding a leaf.
                    if (InflateChunkData(zz, 0, buffer.Length - buffsize, ref zV, ref lenz) != 0 || zV == null) {
                        return;
                    }

                    // The inflated bytes start at index 0 of zV, so the read offset is reset.
                    buffsize = 0;
                } else {
                    // Uncompressed text is read in place from the chunk buffer, starting at
                    // buffsize.
                    lenz = buffer.Length - buffsize;
                    zV = buffer;
                }
            } else {
                // With nothing left after the translated keyword, an empty value is stored rather
                // than skipped.
                zV = new byte[0];
                buffsize = 0;
            }

            if (isXmp) {
                ImageGear.Core.ImGearMetadataTree xp;
                // The MemoryStream covers only the text range and is read-only.
                xp = global::App.ByteConversion.XmpCodec.ReadMetadata(new System.IO.MemoryStream(zV, buffsize, lenz, false));
                // The parsed tree is retagged as a PNG node with a fixed tag and a resource name,
                // so it sits under the chunk tree like the other leaves.
                xp.Format = ImageGear.Formats.ImGearMetadataFormats.PNG;
                xp.Tag = 1883789757;
                xp.Name = Resources.ResourceStrings.bP();
                sv.Children.Add(xp);
            } else {
                string translate = System.Text.Encoding.UTF8.GetString(zV, buffsize, lenz);
                ImageGear.Core.ImGearMetadataLeaf xp = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789712, translate, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
                sv.Children.Add(xp);
            }
        }
        /// <summary>
        /// Attempts to decode iTXt chunks and convert them to the appropriate tags.
        /// </summary>
        void ReadTextChunk(FilterState ieProfile, byte[] chunk) {
            // Unlike the other chunk readers, a profile without HasResolution raises a warning
            // here instead of being skipped silently.
            if (ieProfile.HasResolution) {
                if (chunk.Length != 0) {
                    ImageGear.Core.ImGearMetadataTree xp = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1767135348, Resources.ResourceStrings.os());
                    ieProfile.Metadata.Children.Add(xp);

                    int butter = 0;
                    string keyword = string.Empty;

                    // 1. Decode the keyword string.
                    butter = ReadKeyword(chunk, butter, ref keyword, xp, ieProfile.HasPhysical);

                    if (butter > 0) {
                        byte compressionFlag = 0;

                        // 2. Decode the compression flag.
                        butter = ReadByteField(chunk, butter, ref compressionFlag, xp);

                        if (butter > 0) {
                            // 3. Decode the compression method info.
                            butter = ReadZeroByte(chunk, butter, xp);

                            if (butter > 0) {
                                // 4. Decode the language tag.
                                butter = ReadNullTerminatedText(chunk, butter, xp);

                                // 5. Decode the translated keyword, then the text, uncompressing it if necessary.
                                if (butter > 0) {
                                    butter = ReadUtf8Text(chunk, butter, xp);

                                    if (butter > 0) {
                                        // XMP parsing needs both the matching keyword and
                                        // HasPhysical, the same condition used for the keyword
                                        // leaf's flag.
                                        bool isXmp = (keyword == Resources.ResourceStrings.bo()) && ieProfile.HasPhysical;

                                        AddTextValue(chunk, butter, compressionFlag, isXmp, xp);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // An empty chunk raises the same resource message that ReadKeyword uses when
                    // no terminator is found.
                    ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.Xg());
                    return;
                }
            } else {
                ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XM());
            }
        }

        /// <summary>
        /// Decompresses compressed data.
        /// </summary>
        int InflateChunkData(global::Palettes.BinaryStream gc, int offset, int len, ref byte[] databuff, ref int sizebuff) {
            // Returns the sum of the Inflater results, so 0 means every call succeeded, and
            // databuff and sizebuff are set only then. A rejected header also returns 0 but leaves
            // databuff null, which is why both callers test the buffer as well as the result.
            int population = 0;
            int badHeader = 0;
            int extra = 0;
            byte b1, b2;

            Inflater.CodeType codeType = Inflater.CodeType.E;
            global::App.ByteConversion.DrawMode order = global::App.ByteConversion.DrawMode.DrawAlt;
            Inflater.InflateContext inflateStream = new Inflater.InflateContext();
            inflateStream.A();
            long beh = 0;

            // The caller's position and, below, its byte order are saved so the seek to offset
            // does not disturb the caller's own reading.
            int offsetF = (int)gc.Position();

            int ndone = 0;
            byte[] obuffer = null;
            databuff = null;
            sizebuff = 0;

            gc.Seek((long)offset, global::Palettes.Compression.A);
            order = gc.ByteOrder();

            // The first two bytes form the zlib header.
            b1 = gc.ReadByte();
            b2 = gc.ReadByte();
            int headerLen = extra + 2;

            // Bit 0x20 of the second byte marks a preset dictionary, which this path rejects.
            if ((b2 & 0x20) != 0) {
                badHeader = 1;
            }

            // The 16-bit header value must be a multiple of 31: for 0x78 0x9C, 120 × 256 + 156 =
            // 30876 = 31 × 996, so it passes.
            if ((headerLen != 2) || ((b1 * 256 + b2) % 31 != 0)) {
                badHeader = 1;
            }

            // The low nibble of the first byte must be 8, the deflate method; for 0x78 it is 8.
            if ((b1 & 15) != 8) {
                badHeader = 1;
            }

            // The upper nibble plus 8 is passed on as the code type; for 0x78 that gives 7 + 8 =
            // 15.
            codeType = (Inflater.CodeType)(short)((b1 >> 4) + 8);

            inflateStream.A();
            // The input length excludes the two header bytes already consumed.
            inflateStream.blf = len - 2;

            if (badHeader == 0) {
                // Each Inflater result is added to population, so one nonzero result marks the
                // whole call failed and stops the later steps.
                population = population + Inflater.A(ref inflateStream, gc, Inflater.BlockType.A, 0, codeType, 16384, 0);
            }

            if ((population == 0) && (badHeader == 0)) {
                // beh receives the size of the next output block, requested in pieces of up to
                // 32768. The loop runs until it reports zero or a call fails.
                population = population + Inflater.A(ref inflateStream, 32768L, ref beh);

                while ((population == 0) && (beh != 0)) {
                    if (obuffer == null) {
                        // The output buffer keeps two spare bytes past the data. After a first
                        // block of 32768 it is 32770 bytes long with ndone 32768, and a following
                        // 1000-byte block grows it to 33770.
                        obuffer = new byte[beh + 2];
                    } else {
                        obuffer = (byte[])global::App.ByteConversion.ArrayCodec.ResizeArray(obuffer, (int)(ndone + beh + 2));
                    }

                    if (obuffer == null) {
                        population += 1;
                    } else {
                        // Only the newly added range is cleared before the next block is written
                        // at ndone.
                        global::App.ByteConversion.ArrayCodec.FillByteRange(obuffer, ndone, (int)beh + 2, 0);
                        population = population + Inflater.A(ref inflateStream, obuffer, (long)ndone, beh);
                        ndone = ndone + (int)beh;
                    }
                    population = population + Inflater.A(ref inflateStream, 32768L, ref beh);
                }
            }

            if ((population == 0) && (badHeader == 0)) {
                // sizebuff is the data length ndone, two less than the buffer length.
                databuff = obuffer;
                sizebuff = ndone;
            }

            // The inflate context is released on every path, including a rejected header.
            Inflater.A(ref inflateStream);

            // Restores the position and byte order saved at entry.
            gc.Seek((long)offsetF, global::Palettes.Compression.A);
            gc.ByteOrder(order);

            return population;
        }
        /// <summary>
        /// ProcessRawData
        /// </summary>
        public override void ApplyHeader(ImageGear.Core.ImGearRasterPage page, global::Palettes.BinaryStream stream, global::App.Core.ImageDataBase data) {
            // data must be a DeflateCompression; any other type throws at this cast.
            DeflateCompression rh = (DeflateCompression)data;
            ImageGear.Core.ImGearDIB bigDIB = page.DIB;
            // Info.RenderingIntent is used as the stream offset of the pixel data; zero leaves the
            // DIB untouched.
            if (rh.Info.RenderingIntent != 0) {
                stream.Seek((long)rh.Info.RenderingIntent, global::Palettes.Compression.A);
                ReadInterlacedPixels(stream, ref rh.Info.Header, ref rh.Info, ref bigDIB);
            }
        }

        /// <summary>
        /// Inflates the pixel data one row at a time, unfilters each row against the previous one
        /// and writes it to theDIB. When alpha is split off, colour and alpha travel in separate
        /// buffers. It always returns 0, even when the sequential path stops on an inflate error.
        /// </summary>
        int ReadInterlacedPixels(global::Palettes.BinaryStream gc, ref HeaderInfo header, ref FilterState state, ref ImageGear.Core.ImGearDIB theDIB) {
            //PNG Interlace information.
            //       1 2 3 4 5 6 7 8
            //    ---------------------
            // 1 | 1 6 4 6 2 6 4 6
            // 2 | 7 7 7 7 7 7 7 7
            // 3 | 5 6 5 6 5 6 5 6
            // 4 | 7 7 7 7 7 7 7 7
            // 5 | 3 6 4 6 3 6 4 6
            // 6 | 7 7 7 7 7 7 7 7
            // 7 | 5 6 5 6 5 6 5 6
            // 8 | 7 7 7 7 7 7 7 7
            //Values for each Pass are:
            InterlacePass[] passInfo;

            // The tables are indexed by pass number 1 to 7; the 15 at index 0 is never read. Rows
            // are counted in the temporary buffer ws, where buffer row k holds image row 2k. Pass
            // 3 covers image rows 4, 12, 20, so it starts at buffer row 2 with step 4; pass 6
            // covers every even image row, so its step is 1.
            byte[] passRowStart = { 15, 0, 0, 2, 0, 1, 0, 1 };
            byte[] passColumnStart = { 15, 0, 4, 0, 2, 0, 1, 0 };
            byte[] passRowStep = { 15, 4, 4, 4, 2, 2, 1, 1 };
            byte[] passColumnStep = { 15, 8, 8, 4, 4, 2, 2, 1 };

            byte bI = 0;
            short wt = 0;
            short wc = 0;
            short sample;
            byte dM;
            System.Array[] ws = null;
            System.Array[] wt2 = null;
            short wu = 0;
            byte[] wx, wv, wz, ww;

            int populationcount;
            int lowestY;
            short y;
            short vx = 0;
            int bV_len;
            int ey;
            int bqThreshold, height;
            Inflater.InflateContext inflateStream = new Inflater.InflateContext();
            inflateStream.A();
            // bo starts from state.HasTime and is recomputed below to mean that alpha is decoded
            // into its own buffer.
            bool bo = state.HasTime;
            int zz = 0;

            passInfo = new InterlacePass[8];
            // The full-width row size from the header sizes both raw row buffers; populationcount
            // keeps it for clearing the previous-row buffer at each pass.
            bqThreshold = ComputeRowSize(ref header);
            populationcount = bqThreshold;
            wx = new byte[bqThreshold];
            wz = new byte[bqThreshold];

            global::App.ByteConversion.ArrayCodec.FillByteRange(wz, 0, bqThreshold, 0);

            // Alpha is split off only for GyA or RGBA DIBs, and only when HasTime is set. lowestY
            // is then the byte count of one alpha row at the last channel's depth.
            if ((theDIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.GyA || theDIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.RGBA) && bo) {
                lowestY = RowByteCount(theDIB.Width, theDIB.ChannelDepths[theDIB.ChannelCount - 1]);
                wv = new byte[lowestY];
                bo = true;
            } else {
                lowestY = 0;
                wv = null;
                bo = false;
            }

            ey = RowByteCount(theDIB.Width, theDIB.BitDepth);

            // With alpha split off, the colour row ww is sized for the bit depth minus the alpha
            // depth; for 8-bit RGBA that is 32 - 8 = 24 bits per pixel.
            if (lowestY != 0) {
                ey = RowByteCount(theDIB.Width, theDIB.BitDepth - theDIB.ChannelDepths[theDIB.ChannelCount - 1]);
            }

            ww = new byte[ey];
            bV_len = (short)(theDIB.Height);

            {
                inflateStream.A();
                inflateStream.bjt = Inflater.BlockType.B;

                // InterlaceMethod 1 selects the pass-based path; any other value reads rows in
                // order.
                if (header.InterlaceMethod == 1) {
                    int psize;

                    // Create a temporary buffer to store the data in.
                    psize = (bV_len + 7) / 8 * 4;

                    ws = new System.Array[psize];
                    y = 0;
                    for (; y < psize; y++) {
                        ws[y] = new byte[ey];
                        // Buffered rows start as all 255 bytes, so any pixel that no pass writes
                        // keeps that value.
                        global::App.ByteConversion.ArrayCodec.FillBytes((byte[])ws[y], 255);
                    }

                    wt2 = new System.Array[psize];
                    y = 0;
                    for (; y < psize; y++) {
                        // Alpha rows are allocated only when alpha is split off; otherwise the
                        // entries stay null and are handed to CopyScanlineToDib as null.
                        if (bo) {
                            wt2[y] = new byte[lowestY];
                            global::App.ByteConversion.ArrayCodec.FillBytes((byte[])wt2[y], 255);
                        } else {
                            wt2[y] = null;
                        }
                    }

                    // Inflate each pass.
                    ComputeInterlacePasses(ref passInfo, ref header);

                    {
                        int ix;
                        ix = 1;

                        wu = 0;
                        // Passes 1 to 7 run in order. passInfo[bI].Red is used as the pass's row
                        // byte count, Green as its row count and Blue as its pixels per row; a
                        // pass whose Blue is zero is skipped.
                        for (bI = (byte)ix; bI <= 7; bI++) {
                            if (wu == 0) {
                                if (passInfo[bI].Blue == 0) {
                                    continue;
                                }

                                // Each pass starts with a zeroed previous row, since the first row
                                // of a pass has no earlier row to unfilter against.
                                for (int k = 0; k < populationcount; k++) {
                                    wz[k] = 0;
                                }

                                // wt is the buffer row the pass writes first; y and vx restart at
                                // 0 so pass 7 begins copying from buffer row 0 into image row 0.
                                bqThreshold = passInfo[bI].Red;
                                bV_len = passInfo[bI].Green;
                                wt = passRowStart[bI];
                                y = 0;
                                vx = 0;
                            }

                            wu = 0;
                            for (; bV_len > 0; bV_len--) {
                                // Check for end of stream.
                                zz = zz + InflateData(gc, ref inflateStream, ref wx, bqThreshold);

                                // dM is the byte step between pixels handed to UnfilterRow, never
                                // below 1. If a row is a filter byte plus ten 8-bit RGB pixels (31
                                // bytes), it is 30 / 10 = 3. For ten 1-bit pixels in 3 bytes, 2 /
                                // 10 = 0 is raised to 1.
                                dM = (byte)((bqThreshold - 1) / passInfo[bI].Blue);
                                if (dM == 0) {
                                    dM = 1;
                                }

                                // UnfilterRow is given the inflated row wx, the previous row wz
                                // and the output buffers ww and wv, which the copies below then
                                // read.
                                UnfilterRow(wx, wz, ww, wv, bqThreshold, dM, ref state, ref state.Header, bo);

                                // Passes 1 to 6 cover only even image rows, so their pixels are
                                // scattered into the buffered rows. Pass 7 rows are the odd image
                                // rows and go straight to the DIB.
                                if (bI < 7) {
                                    // Write the buffer to the subsampled image we've made.
                                    wc = passColumnStart[bI];
                                    y = 0;

                                    for (; y < passInfo[bI].Blue; y++) {
                                        // One- and two-channel images use ReadSample and
                                        // WriteSample at the first channel's depth, which handles
                                        // depths below 8 bits. Colour images copy three channels
                                        // of whole bytes per pixel; for 8-bit RGB, the 3 bytes at
                                        // ww[y*3] go to offset wc*3 of the buffered row.
                                        if (theDIB.ChannelCount <= 2) {
                                            sample = ReadSample(ww, (byte)theDIB.ChannelDepths[0], y);
                                            WriteSample((byte[])ws[wt], (byte)theDIB.ChannelDepths[0], wc, sample);
                                        } else {
                                            // noOfBits holds the byte count of three channels: 3
                                            // for 8-bit and 6 for 16-bit channels.
                                            int noOfBits = (theDIB.ChannelDepths[0] * 3) / 8; // Get the bytes
                                            int bytesPerPixel = theDIB.ChannelDepths[0] / 8; // Coz it's 8,16,32,bpp required 
                                            for (int counter = 0; counter < noOfBits; counter++) {
                                                ((byte[])ws[wt])[wc * bytesPerPixel * 3 + counter] = ww[y * bytesPerPixel * 3 + counter];
                                            }
                                        }


                                        // De-interlace the mask
                                        if (bo) {
                                            // Alpha is copied one byte per pixel when the first
                                            // channel is at most 8 bits deep, otherwise two bytes.
                                            if (theDIB.ChannelDepths[0] <= 8) {
                                                ((byte[])wt2[wt])[wc] = wv[y];
                                            } else {
                                                ((byte[])wt2[wt])[wc * 2]
                                                     = wv[y * 2];
                                                ((byte[])wt2[wt])[wc * 2 + 1]
                                                     = wv[y * 2 + 1];
                                            }
                                        }

                                        // Move to the next pixel in current pass
                                        wc += passColumnStep[bI];
                                    }

                                    // Prepare for the next output line
                                    wt += passRowStep[bI];
                                } else {
                                    // De-interlace the image:
                                    // Finish up by putting the modified buffer to the right place.
                                    if (vx < (short)header.Height) {
                                        // Before each odd row, the buffered even row above it is
                                        // written, so image rows reach the DIB in order: buffer
                                        // row y goes to image row vx, then the pass-7 row goes to
                                        // vx + 1.
                                        CopyScanlineToDib(theDIB, (int)vx, (byte[])ws[y], (byte[])wt2[y]);
                                        y++;
                                        vx++;
                                    }

                                    // Split line, so add on double.
                                    if (vx < (short)header.Height) {
                                        // Guarded separately because the buffered row just written
                                        // may have been the image's last row.
                                        CopyScanlineToDib(theDIB, (int)vx, ww, wv);
                                        vx++;
                                    }
                                }

                                // Last line is position starting for current line
                                byte[] temp;

                                // The row just passed as current becomes the previous row for the
                                // next one, and the old previous-row buffer is overwritten by the
                                // next inflate.
                                temp = wx;
                                wx = wz;
                                wz = temp;
                            }
                        }
                    }

                    // An odd height leaves one buffered even row with no pass-7 row after it. For
                    // height 5, pass 7 writes rows 0 to 3 and vx ends at 4 = Height - 1, so buffer
                    // row 2 becomes image row 4.
                    if ((bI >= 7) && (vx == header.Height - 1)) {
                        // Just finish off the last line.
                        CopyScanlineToDib(theDIB, (int)vx, (byte[])ws[y], (byte[])wt2[y]);
                        y++;
                        vx++;
                    }

                    // Destroy buffer of pointers
                    y = 0;
                    for (; y < (short)psize; y++) {
                        // Drops the references to the buffered rows.
                        ws[y] = null;
                    }
                } else {
                    height = (int)(header.Height);
                    // Non-interlaced rows are read top to bottom, each with one inflate, one
                    // unfilter and one copy into DIB row j.
                    for (int j = 0; j < height && zz == 0; j++) {
                        // Check for end of stream.
                        zz = zz + InflateData(gc, ref inflateStream, ref wx, bqThreshold);

                        // An inflate failure stops reading with a warning; rows already copied
                        // stay in the DIB.
                        if (zz != 0) {
                            ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_COMPRESSED_DATA, Resources.ResourceStrings.Xm());
                            return 0;
                        }

                        // The same pixel step as in the interlaced path, computed from the full
                        // image width.
                        dM = (byte)((bqThreshold - 1) / header.Width);
                        if (dM == 0) {
                            dM = 1;
                        }

                        // Decompress the data
                        UnfilterRow(wx, wz, ww, wv, bqThreshold, dM, ref state, ref state.Header, bo);

                        // Swap the buffers around.
                        byte[] klj;
                        // The same buffer swap as in the interlaced path.
                        klj = wx;
                        wx = wz;
                        wz = klj;

                        // Finish up by putting the buffer to the right place.
                        CopyScanlineToDib(theDIB, j, ww, wv);
                    }
                }
            }

            // The context's blh buffer is discarded before the context itself is released.
            if (inflateStream.blh != null) {
                Discard(inflateStream.blh);
            }
            Inflater.A(ref inflateStream);

            // The stream's byte order is set to DrawAlt on return, whatever it was on entry.
            gc.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
            gc.Position();

            return 0;
        }
    }
}
