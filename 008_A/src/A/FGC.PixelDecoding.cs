/*
 * Reads the pixel data of one frame from the stream EH into the rows of an ImageGear raster page,
 * for both raw and encapsulated data. The raw readers seek to CR.J plus CR.S times the frame's
 * byte size and read CR.C rows of CR.D samples with EH.MB. Each reader then reorders bytes,
 * expands samples or splits them into channels on the way into the raster. The encapsulated paths
 * call TQ, which uses QQ and AR to reach the frame's item and may wrap several fragments in an HGC
 * stream, before handing it to PBC, a registered JPEG 2000 filter or a GGC decoder. The readers
 * share EH, its byte order EH.BC and the geometry in CR; each one turns EndOfStreamException into
 * a warning and rewinds its stream to position 0 when it finishes.
 */
using A;
using System;
using System.Collections.Generic;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats.DICOM;
using ImageGear.Processing;
using ImageGear.Formats;

namespace A
{
    internal partial class FGC : LY
    {
        public partial class XFC : IY
        {
            /// <summary>
            /// Reads 16-bit samples like JQ, but passes each sample's high byte to GQ, which fills
            /// the overlay bit buffers as it advances counter. Afterwards it attaches every overlay
            /// that holds a nonzero word to dataSet.
            /// </summary>
            private void IQ(ImGearRasterPage page, ImGearMetadataTree dataSet, ushort[][] overlays)
            {
                // Shared with GQ through ref while pixels are read; it is reset further down and
                // reused to number the overlays that get attached.
                int counter = 0;
                try
                {
                    // Both stay null until the first byte-raster sample under two's complement
                    // needs them, so the mask is worked out at most once per call.
                    ushort? signMask = default(ushort?);
                    ushort? signExtension = default(ushort?);
                    ushort value = 0;
                    int position;
                    // Each sample takes two bytes in the stream, so one row of CR.D samples needs
                    // CR.D * 2 bytes.
                    byte[] buffer = new byte[this.CR.D * 2];
                    for (int i = 0; i < this.CR.C; i++)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(i);
                        this.EH.MB(buffer, 0, buffer.Length);
                        if (raster.Content is byte[])
                        {
                            byte[] bytes = (byte[])raster.Content;
                            for (int j = 0; j < this.CR.D; j++)
                            {
                                position = raster.Offset + j;
                                // Decodes the 16-bit sample at byte j * 2 of the row, using the
                                // stream's byte order EH.BC.
                                short sample = FBB.C(buffer, j << 1, this.EH.BC);
                                // A byte raster keeps only the low byte; the high byte goes to GQ
                                // as overlay bits.
                                bytes[position] = (byte)sample;
                                this.GQ((byte)(sample >> 8), overlays, ref counter);
                                if (this.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
                                {
                                    if (!signMask.HasValue)
                                    {
                                        signMask = 1;
                                        signExtension = 0;
                                        int bitDepth = page.DIB.BitDepth;
                                        if (bitDepth > 8 && bitDepth <= WJ)
                                        {
                                            // Example, if WJ is 16 and the bit depth is 12: the
                                            // mask is 1 << 11 = 2048. The four loop passes build
                                            // the extension 32768, 49152, 57344, 61440, which sets
                                            // the four bits above bit 11. At a bit depth of 8 or
                                            // less, the mask stays 1 and the extension stays 0.
                                            signMask = (ushort)(1 << bitDepth - 1);
                                            for (int k = bitDepth; k < WJ; k++)
                                            {
                                                signExtension = (ushort)((signExtension.Value >> 1) + 32768);
                                            }
                                        }
                                    }
                                    // The extension is added only when the sign bit is set. The
                                    // cast back to byte then keeps just the low 8 bits of the
                                    // result.
                                    value = bytes[position];
                                    if ((value & signMask) > 0)
                                    {
                                        value += signExtension.Value;
                                    }
                                    bytes[position] = (byte)value;
                                }
                            }
                        }
                        else
                        {
                            // A short raster keeps the full 16-bit sample and applies no sign
                            // extension in this branch.
                            short[] shorts = (short[])raster.Content;
                            for (int j = 0; j < this.CR.D; j++)
                            {
                                position = raster.Offset + j;
                                shorts[position] = FBB.C(buffer, j << 1, this.EH.BC);
                                this.GQ((byte)(shorts[position] >> 8), overlays, ref counter);
                            }
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    // Data that ends early is only a warning, so rows already read stay in the
                    // page. The second message is written only when FGC.EO is set.
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    // Runs on success and on failure, so EH is always left at position 0 when this
                    // method returns.
                    this.EH.OB(0L, UDB.UCB);
                }
                // From here on, counter numbers only the overlays that are attached, so they get
                // consecutive indexes even when empty slots are skipped.
                counter = 0;
                for (int l = 0; l < overlays.Length; l++)
                {
                    if (overlays[l] != null)
                    {
                        // The words are ushort and can't be negative, so sum becomes positive at
                        // the first nonzero word. The loop stops there; an all-zero overlay is
                        // skipped.
                        int sum = 0;
                        for (int m = 0; m < overlays[l].Length; m++)
                        {
                            sum += overlays[l][m];
                            if (sum > 0)
                            {
                                break;
                            }
                        }
                        if (sum > 0)
                        {
                            // Turns the overlay bit buffer into metadata sized to the page, then
                            // adds it to dataSet under the current index.
                            ImGearMetadataTree overlay = ImGearDICOM.S(page.DIB.Width, page.DIB.Height, overlays[l]);
                            ImGearDICOM.Q(overlay, dataSet, null, counter++);
                        }
                    }
                }
            }

            private void JQ(ImGearRasterPage page, NFC.MFC context)
            {
                // The frame offset is CR.J plus 2 bytes times CR.C times CR.D times the frame
                // index CR.S. For example, 512 by 512 at frame 2 gives CR.J + 1,048,576.
                this.EH.OB((long)this.CR.J + 2 * this.CR.C * this.CR.D * this.CR.S, UDB.UCB);
                // This sets the byte order that FBB.C and UAB use for every sample read below.
                this.EH.BC = this.XJ.I;
                ImGearMetadataNodeList children = (page.Metadata.Child as ImGearMetadataTree).Children;
                bool hasOverlays = false;
                ushort[][] overlays = new ushort[WJ][];
                ImGearMetadataTree dataSet = children.LookUp(ImGearDICOMTagsIDs.DataSet) as ImGearMetadataTree;
                // Slot 0 is never allocated, and slot i is tested with WJ - i. A slot left null is
                // skipped by IQ's final loop.
                for (int i = 1; i < overlays.Length; i++)
                {
                    if (this.HQ(dataSet, WJ - i))
                    {
                        hasOverlays = true;
                        // Holds CR.C * CR.D / WJ words, plus one so the division's remainder still
                        // fits.
                        overlays[i] = new ushort[this.CR.C * this.CR.D / WJ + 1];
                    }
                }
                if (hasOverlays)
                {
                    // IQ does all the reading when any overlay exists, including the final rewind,
                    // so this method returns at once.
                    this.IQ(page, dataSet, overlays);
                    return;
                }
                try
                {
                    ushort? signMask = default(ushort?);
                    ushort? signExtension = default(ushort?);
                    byte[] buffer = new byte[this.CR.D * 2];
                    // Unlike IQ, the mask is computed once before the loop. Both values stay null
                    // for other pixel representations, and UAB.L or UAB.M receive them as null.
                    if (this.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
                    {
                        signMask = 1;
                        signExtension = 0;
                        int bitDepth = page.DIB.BitDepth;
                        if (bitDepth > 8 && bitDepth <= WJ)
                        {
                            signMask = (ushort)(1 << bitDepth - 1);
                            for (int i = bitDepth; i < WJ; i++)
                            {
                                signExtension = (ushort)((signExtension.Value >> 1) + 32768);
                            }
                        }
                    }
                    for (int j = 0; j < this.CR.C; j++)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(j);
                        this.EH.MB(buffer, 0, buffer.Length);
                        if (raster.Content is byte[])
                        {
                            // The raster's element type picks the converter: UAB.L for byte rows,
                            // UAB.M for short rows. Both get the same row buffer and sign
                            // settings.
                            UAB.L((byte[])raster.Content, raster.Offset, this.CR.D, buffer, signMask, signExtension, this.EH.BC);
                        }
                        else
                        {
                            UAB.M((short[])raster.Content, raster.Offset, this.CR.D, buffer, signMask, signExtension, this.EH.BC);
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    this.EH.OB(0L, UDB.UCB);
                }
            }

            private void KQ(ImGearRasterPage page, NFC.MFC context)
            {
                // Same seek rule as JQ, but with 4 bytes per sample.
                this.EH.OB((long)this.CR.J + 4 * this.CR.C * this.CR.D * this.CR.S, UDB.UCB);
                this.EH.BC = this.XJ.I;
                try
                {
                    byte[] buffer = new byte[this.CR.D * 4];
                    for (int i = 0; i < this.CR.C; i++)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(i);
                        // This path expects int rows; a raster of any other type makes the cast
                        // throw InvalidCastException, which the catch below does not handle.
                        int[] content = (int[])raster.Content;
                        this.EH.MB(buffer, 0, buffer.Length);
                        UAB.N(content, raster.Offset, this.CR.D, buffer, this.EH.BC);
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    this.EH.OB(0L, UDB.UCB);
                }
            }

            /// <summary>
            /// Returns true only when checkRequired is set, child 7 is a tree, and its leaf
            /// 2145386512 carries the OtherWordString value representation. Every other case
            /// returns false.
            /// </summary>
            private bool LQ(bool checkRequired, ImGearMetadataTree metadata)
            {
                bool result = false;
                if (checkRequired)
                {
                    ImGearMetadataNode node = metadata.Children.LookUp(7);
                    if (node != null && node is ImGearMetadataTree)
                    {
                        node = ((ImGearMetadataTree)node).Children.LookUp(2145386512);
                        if (node != null && node is ImGearMetadataLeaf)
                        {
                            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                            if (leaf.NativeType is ImGearDICOMValueRepresentations && (ImGearDICOMValueRepresentations)leaf.NativeType == ImGearDICOMValueRepresentations.OtherWordString)
                            {
                                result = true;
                            }
                        }
                    }
                }
                return result;
            }

            private void MQ(ImGearRasterPage page, NFC.MFC context)
            {
                int rowLength = this.CR.D * 2;
                int frameLength = this.CR.C * rowLength;
                this.EH.OB((long)this.CR.J + frameLength * this.CR.S, UDB.UCB);
                // Bytes are swapped only for big-endian transfer when LQ confirms the value
                // representation. With any other combination the bytes are copied as read.
                bool swapBytes = this.LQ(this.XJ.I == DBB.BIG_ENDIAN_BYTE_ORDERING, (ImGearMetadataTree)page.Metadata.Child);
                int swapLength = 0;
                if (swapBytes)
                {
                    // rowLength is CR.D * 2 and so always even; the whole row is swapped pair by
                    // pair.
                    swapLength = ((rowLength % 2 != 0) ? (rowLength - 1) : rowLength);
                }
                try
                {
                    byte[] buffer = new byte[rowLength];
                    OBB dib = (OBB)page.DIB;
                    // Rows are counted by the DIB's Height, not CR.C. Each raster row must hold
                    // CR.D * 3 bytes for the expansion below.
                    for (int i = 0; i < dib.Height; i++)
                    {
                        ImGearArrayRef raster = dib.GetRaster(i);
                        int offset = raster.Offset;
                        byte[] content = (byte[])raster.Content;
                        this.EH.MB(buffer, 0, rowLength);
                        if (swapBytes)
                        {
                            byte temp = 0;
                            for (int j = 0; j < swapLength; j += 2)
                            {
                                temp = buffer[j];
                                buffer[j] = buffer[j + 1];
                                buffer[j + 1] = temp;
                            }
                        }
                        // Every 4 input bytes b0 b1 b2 b3 become 6 output bytes, b0 b2 b3 b1 b2
                        // b3. Each of the first two bytes starts its own 3-byte pixel, and the
                        // last two bytes are copied into both pixels.
                        for (int k = 0; k < rowLength; k++)
                        {
                            switch (k % 4)
                            {
                                case 0:
                                    content[k + offset] = buffer[k];
                                    break;
                                case 1:
                                    content[k + offset + 2] = buffer[k];
                                    break;
                                case 2:
                                    // With k at offset + 2, this writes the shared byte to
                                    // position 1 of the first pixel and position 1 of the second.
                                    content[k + offset - 1] = (content[k + offset + 2] = buffer[k]);
                                    break;
                                case 3:
                                    content[k + offset - 1] = (content[k + offset + 2] = buffer[k]);
                                    // Each group of 4 input bytes fills 6 output bytes. Moving
                                    // offset by 2 makes k + offset advance by 6 per group.
                                    offset += 2;
                                    break;
                            }
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    this.EH.OB(0L, UDB.UCB);
                }
            }

            private void NQ(ImGearRasterPage page, NFC.MFC context)
            {
                // Three bytes per sample, read with the same frame seek rule as MQ.
                int rowLength = this.CR.D * 3;
                int frameLength = this.CR.C * rowLength;
                this.EH.OB((long)this.CR.J + frameLength * this.CR.S, UDB.UCB);
                bool swapBytes = this.LQ(this.XJ.I == DBB.BIG_ENDIAN_BYTE_ORDERING, (ImGearMetadataTree)page.Metadata.Child);
                int swapLength = 0;
                if (swapBytes)
                {
                    // An odd row length leaves its last byte unswapped. For example, CR.D = 5
                    // gives rowLength 15 and swapLength 14.
                    swapLength = ((rowLength % 2 != 0) ? (rowLength - 1) : rowLength);
                }
                try
                {
                    OBB dib = (OBB)page.DIB;
                    for (int i = 0; i < dib.Height; i++)
                    {
                        ImGearArrayRef raster = dib.GetRaster(i);
                        byte[] content = (byte[])raster.Content;
                        // The row is read straight into the raster at its offset, so no separate
                        // buffer is needed.
                        this.EH.MB(content, raster.Offset, rowLength);
                        if (swapBytes)
                        {
                            byte temp = 0;
                            for (int j = 0; j < swapLength; j += 2)
                            {
                                temp = content[raster.Offset + j];
                                content[raster.Offset + j] = content[raster.Offset + j + 1];
                                content[raster.Offset + j + 1] = temp;
                            }
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    this.EH.OB(0L, UDB.UCB);
                }
            }

            /// <summary>
            /// Copies count bytes from source into target starting at offset + channel and stepping
            /// by stride. This turns one channel plane into interleaved pixels.
            /// </summary>
            private void OQ(byte[] source, int channel, byte[] target, int offset, int count, int stride)
            {
                int position = offset + channel;
                for (int i = 0; i < count; i++)
                {
                    target[position] = source[i];
                    position += stride;
                }
            }

            private void PQ(ImGearRasterPage page, NFC.MFC context)
            {
                int width = this.CR.D;
                byte[] buffer = new byte[width];
                // The stream holds three planes one after another, each CR.C rows of CR.D bytes,
                // so one frame takes 3 * CR.C * CR.D bytes.
                this.EH.OB((long)this.CR.J + 3 * this.CR.C * this.CR.D * this.CR.S, UDB.UCB);
                try
                {
                    // The outer loop goes over planes. A whole plane is read before the next, and
                    // plane i lands in channel i of every row.
                    for (int i = 0; i < 3; i++)
                    {
                        for (int j = 0; j < this.CR.C; j++)
                        {
                            ImGearArrayRef raster = page.DIB.GetRaster(j);
                            this.EH.MB(buffer, 0, width);
                            // With a stride CR.A of 3, for example, byte 2 of plane 1 lands at
                            // offset + 1 + 6.
                            this.OQ(buffer, i, (byte[])raster.Content, raster.Offset, this.CR.D, this.CR.A);
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    this.EH.OB(0L, UDB.UCB);
                }
            }

            /// <summary>
            /// Peeks at the next two bytes without consuming them and reports whether they are 255
            /// then 216.
            /// </summary>
            private bool QQ(YDB stream)
            {
                long position = stream.GB;
                byte first = 0;
                byte second = 0;
                if (stream.KB(position + 2L))
                {
                    first = stream.LB();
                    second = stream.LB();
                    // Seeks back to the saved position so the caller reads from where it was
                    // before the peek.
                    stream.OB(position, UDB.UCB);
                }
                else
                {
                    // Fewer than two bytes left is reported as FORMAT_INVALID instead of returning
                    // false.
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, THC.B(245582));
                }
                return first == 255 && second == 216;
            }

            private void RQ(ImGearRasterPage page, NFC.MFC context)
            {
                this.EH.OB((long)this.CR.J, UDB.UCB);
                YDB stream = this.TQ();
                // SQ moves the stream onto the byte pair 255, 216 before the decoder reads it.
                FGC.XFC.SQ(stream);
                if (this.CK != null)
                {
                    PBC.AB((OBB)page.DIB, stream, this.CK.YI);
                }
                else
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_LOAD_FORMAT_FILE);
                }
                // For CMYK results, the first channel depth is brought down to AK.F when it is
                // larger; shallower data is left as is.
                if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.CMYK)
                {
                    if (page.DIB.ChannelDepths[0] > this.AK.F)
                    {
                        ImGearRasterProcessing.ChangeChannelDepths(page, new int[]
                        {
                            (int)this.AK.F
                        }, true);
                    }
                }
            }

            /// <summary>
            /// Reads up to WJ non-overlapping byte pairs looking for 255 followed by 216. Only
            /// pairs that start an even distance from the starting position are compared.
            /// </summary>
            public static void SQ(YDB stream)
            {
                byte second = 0;
                bool found = false;
                for (int i = 0; i < WJ; i++)
                {
                    byte first = stream.LB();
                    second = stream.LB();
                    found = first == 255 && second == 216;
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                {
                    // Steps back over the matched pair so the stream is left on its first byte.
                    stream.OB(-2L, UDB.VCB);
                    return;
                }
                // When nothing matched, 2 * WJ bytes were read but only 32 are stepped back. This
                // returns to the start only if WJ is 16.
                stream.OB(-32L, UDB.VCB);
            }

            /// <summary>
            /// Positions EH at the current frame's encapsulated data and returns the stream the
            /// decoder should read. That is either EH after the item's length field, or an HGC over
            /// several fragments.
            /// </summary>
            public YDB TQ()
            {
                // If EH is not already on the byte pair 255, 216, AR seeks through the offset
                // table to the frame's item.
                if (!this.QQ(this.EH))
                {
                    this.AR();
                }
                // The next 4-byte value must be -73728, otherwise the data is reported as
                // FORMAT_INVALID.
                if (FGC.POB(this.EH) != -73728)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, THC.B(245582));
                }
                // Fragment gathering is tried only for frame 0; any other frame skips its item
                // length and reads from EH.
                if (this.CR.S == 0)
                {
                    long start = this.EH.GB;
                    List<KeyValuePair<long, int>> fragments = new List<KeyValuePair<long, int>>(2);
                    // start lies after the tag just read. Stepping back 4 bytes makes the loop
                    // read that same tag again as the first item.
                    this.EH.OB(-4L, UDB.VCB);
                    try
                    {
                        bool scanning = true;
                        while (scanning && this.EH.GB < this.EH.JB)
                        {
                            ImGearDICOMTagsIDs tag = (ImGearDICOMTagsIDs)FGC.POB(this.EH);
                            // A sequence delimiter ends the scan and keeps the fragments found.
                            // Any other non-item tag discards them all, so EH is used alone.
                            if (tag != ImGearDICOMTagsIDs.Item)
                            {
                                if (tag == ImGearDICOMTagsIDs.SequenceDelimitationItem)
                                {
                                    scanning = false;
                                }
                                else
                                {
                                    fragments.Clear();
                                    scanning = false;
                                }
                            }
                            else
                            {
                                int length = this.EH.FC();
                                // A negative length or one past the stream's end (JB) is
                                // re-encoded with FBB.O and read back with FBB.I or FBB.H
                                // according to EH.BC, then used as is.
                                if (length < 0 || (long)length > this.EH.JB - this.EH.GB)
                                {
                                    byte[] bytes = new byte[4];
                                    FBB.O(length, bytes, 0, this.EH.BC);
                                    if (this.EH.BC == DBB.LITTLE_ENDIAN_BYTE_ORDERING)
                                    {
                                        length = FBB.I(bytes, 0);
                                    }
                                    else
                                    {
                                        length = FBB.H(bytes, 0);
                                    }
                                }
                                // Each entry stores where a fragment's data begins and its length.
                                // The seek then jumps over that data to the next tag.
                                fragments.Add(new KeyValuePair<long, int>(this.EH.GB, length));
                                this.EH.OB((long)length, UDB.VCB);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while scanning drops the fragments, so a damaged sequence
                        // falls back to reading EH directly.
                        fragments.Clear();
                    }
                    // Returns to just past the first item's length field. This is the same
                    // position the non-zero frame branch reaches with FC.
                    this.EH.OB(start + 4L, UDB.UCB);
                    if (fragments.Count > 1)
                    {
                        // Only two or more fragments need joining; with one fragment or none, EH
                        // is returned as is.
                        return new HGC(fragments, this.EH);
                    }
                }
                else
                {
                    this.EH.FC();
                }
                return this.EH;
            }

            private void UQ(ImGearRasterPage page, NFC.MFC context)
            {
                this.EH.OB((long)this.CR.J, UDB.UCB);
                YDB stream = this.TQ();
                // The JPEG 2000 reader is looked up from the registered filters. Without it, or
                // without BK, loading fails with CANT_LOAD_EMBEDDED_JPEG2000.
                LY filter = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JPEG2000);
                if (filter != null && this.BK != null)
                {
                    filter.TP(page, stream, this.BK);
                }
                else
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_LOAD_EMBEDDED_JPEG2000, THC.B(245667));
                }
                if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.CMYK)
                {
                    if (page.DIB.ChannelDepths[0] > this.AK.F)
                    {
                        ImGearRasterProcessing.ChangeChannelDepths(page, new int[]
                        {
                            (int)this.AK.F
                        }, true);
                    }
                }
            }

            /// <summary>
            /// Adds each source byte, shifted left by 8 * byteIndex, into the short at the same
            /// index. The target row must start at zero. For example, 0x12 with index 1 then 0x34
            /// with index 0 gives 0x1234.
            /// </summary>
            private void VQ(short[] target, int offset, byte[] source, int byteIndex)
            {
                for (int i = 0; i < source.Length; i++)
                {
                    target[offset + i] += (short)((int)source[i] << 8 * byteIndex);
                }
            }

            /// <summary>
            /// Writes source byte i into channel channel of 3-byte pixel i, leaving the other two
            /// channels alone.
            /// </summary>
            private void VQ(byte[] target, int offset, byte[] source, int channel)
            {
                for (int i = 0; i < source.Length; i++)
                {
                    target[offset + i * 3 + channel] = source[i];
                }
            }

            /// <summary>
            /// Decodes one channel of each row with a GGC decoder and interleaves it into the byte
            /// raster. A caller fills all three channels with one call per channel.
            /// </summary>
            private void WQ(ImGearRasterPage page, YDB stream, int channel, NFC.MFC context)
            {
                JZ decoder = new GGC(context.FD, stream, this.CR.C, this.CR.Z);
                try
                {
                    // Holds a third of CR.Z bytes per row, which VQ then spreads over every third
                    // byte.
                    byte[] buffer = new byte[this.CR.Z / 3];
                    for (int i = 0; i < this.CR.C; i++)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(i);
                        byte[] content = (byte[])raster.Content;
                        ((TZ)decoder).DB(stream, buffer, 0, buffer.Length);
                        this.VQ(content, raster.Offset, buffer, channel);
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    // Rewinds the given stream to position 0, not EH, whether or not decoding
                    // succeeded.
                    stream.OB(0L, UDB.UCB);
                }
            }

            private void XQ(ImGearRasterPage page, YDB stream, int byteIndex, NFC.MFC context)
            {
                JZ decoder = new GGC(context.FD, stream, this.CR.C, this.CR.Z);
                try
                {
                    byte[] buffer = new byte[this.CR.D];
                    for (int i = 0; i < this.CR.C; i++)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(i);
                        short[] content = (short[])raster.Content;
                        ((TZ)decoder).DB(stream, buffer, 0, buffer.Length);
                        // Passing 1 - byteIndex means byteIndex 0 fills the high byte of each
                        // short and byteIndex 1 fills the low byte.
                        this.VQ(content, raster.Offset, buffer, 1 - byteIndex);
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    stream.OB(0L, UDB.UCB);
                }
            }

            /// <summary>
            /// Runs only when all three palette tables are set. It rebuilds them from node 7's
            /// descriptor and data tags when that node is a tree, then replaces each index sample
            /// with three shorts. Clearing the tables at the end stops a second expansion.
            /// </summary>
            private void YQ(ImGearDIB dib)
            {
                if (this.CR.T != null && this.CR.U != null && this.CR.V != null)
                {
                    ImGearMetadataNode node = B.Children.LookUp(7);
                    if (node is ImGearMetadataTree)
                    {
                        this.CR.T = new FGC.OFC((ImGearMetadataTree)node, ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.RedPaletteColorLookupTableData, true);
                        this.CR.U = new FGC.OFC((ImGearMetadataTree)node, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData, true);
                        this.CR.V = new FGC.OFC((ImGearMetadataTree)node, ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.BluePaletteColorLookupTableData, true);
                    }
                    // With no table data, identity tables are used, so index i maps to i in every
                    // channel.
                    if (this.CR.T.D == null)
                    {
                        this.CR.T.D = new ushort[65536];
                        this.CR.U.D = new ushort[65536];
                        this.CR.V.D = new ushort[65536];
                        for (int i = 0; i < 65536; i++)
                        {
                            this.CR.T.D[i] = (this.CR.U.D[i] = (this.CR.V.D[i] = (ushort)(i & 65535)));
                        }
                    }
                    for (int j = 0; j < this.CR.C; j++)
                    {
                        ImGearArrayRef raster = dib.GetRaster(j);
                        short[] content = (short[])raster.Content;
                        // Rows are walked from the last pixel down, because pixel k's three
                        // outputs land at 3k and above. Indexes below k that are still unread are
                        // never overwritten. Each row must hold 3 * CR.D shorts.
                        for (int k = this.CR.D - 1; k >= 0; k--)
                        {
                            ushort index = (ushort)content[raster.Offset + k];
                            // An index past a table's length gives 0 for that channel instead of
                            // an out-of-range read.
                            content[raster.Offset + 3 * k] = ((this.CR.T.D.Length > (int)index) ? ((short)this.CR.T.D[(int)index]) : (short)0);
                            content[raster.Offset + 3 * k + 1] = ((this.CR.U.D.Length > (int)index) ? ((short)this.CR.U.D[(int)index]) : (short)0);
                            content[raster.Offset + 3 * k + 2] = ((this.CR.V.D.Length > (int)index) ? ((short)this.CR.V.D[(int)index]) : (short)0);
                        }
                    }
                    // Clearing the tables means a second call does nothing until new tables are
                    // set.
                    this.CR.T = null;
                    this.CR.U = null;
                    this.CR.V = null;
                }
            }

            private void ZQ(ImGearRasterPage page, YDB stream, NFC.MFC context)
            {
                GGC decoder = new GGC(context.FD, stream, this.CR.C, this.CR.Z);
                try
                {
                    // When the decoder reports MB, a warning with code FGC.FO is added and the
                    // whole frame is decoded into row 0's buffer in one call. Otherwise rows are
                    // decoded one by one, CR.Z bytes each.
                    if (decoder.MB)
                    {
                        ImGearWarning.AddWarning(new ImGearWarning((ImGearErrorCodes)FGC.FO, THC.B(245780)));
                        ImGearArrayRef raster = page.DIB.GetRaster(0);
                        byte[] content = (byte[])raster.Content;
                        decoder.NB(stream, content, raster.Offset, content.Length);
                    }
                    else
                    {
                        for (int i = 0; i < this.CR.C; i++)
                        {
                            ImGearArrayRef raster = page.DIB.GetRaster(i);
                            byte[] content = (byte[])raster.Content;
                            ((TZ)decoder).DB(stream, content, raster.Offset, (int)this.CR.Z);
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.UNEXPECTED_END_OF_DATA, THC.B(245424));
                    if (FGC.EO)
                    {
                        FGC.MOB(ex.Message, THC.B(245511));
                    }
                }
                finally
                {
                    stream.OB(0L, UDB.UCB);
                }
            }

            /// <summary>
            /// Reads the basic offset table item and seeks EH to the item of the wanted frame. If
            /// the table is empty, it instead skips whole items one by one.
            /// </summary>
            public void AR()
            {
                int tag = FGC.POB(this.EH);
                int frameIndex;
                // CR.L of zero selects -1, which makes the code below use the first table entry or
                // skip no items.
                if (this.CR.L == 0U)
                {
                    frameIndex = -1;
                }
                else
                {
                    frameIndex = this.CR.S;
                }
                if (tag != -73728)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, THC.B(245582));
                    return;
                }
                // tableStart is the first byte of the table, and the frame items follow directly
                // after tableLength bytes.
                uint tableLength = (uint)this.EH.FC();
                long tableStart = this.EH.GB;
                if (tableLength == 0U)
                {
                    // With an empty table, each item tag before the wanted frame is checked and
                    // the item is skipped by its length. With frameIndex -1 the loop doesn't run,
                    // because uint 0 is never below -1.
                    for (uint i = 0U; (long)i < frameIndex; i++)
                    {
                        if (FGC.POB(this.EH) != -73728)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, THC.B(245928));
                            return;
                        }
                        uint itemLength = (uint)this.EH.FC();
                        this.EH.OB((long)itemLength, UDB.VCB);
                    }
                    return;
                }
                long entryPosition;
                if (frameIndex < 0)
                {
                    entryPosition = tableStart;
                }
                else
                {
                    // Each table entry is 4 bytes. For example, a 12-byte table has 3 entries:
                    // frame 2 reads at tableStart + 8, while frame 3 gives 12 and is rejected
                    // below.
                    entryPosition = tableStart + frameIndex * 4;
                }
                if (entryPosition - tableStart >= (long)tableLength)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, THC.B(245928));
                    return;
                }
                this.EH.OB(entryPosition, UDB.UCB);
                uint frameOffset = (uint)this.EH.FC();
                // The offset stored in the entry counts from the first byte after the table, so EH
                // lands on the frame's item tag, which TQ then reads.
                this.EH.OB(tableStart + tableLength + frameOffset, UDB.UCB);
            }
        }
    }
}
