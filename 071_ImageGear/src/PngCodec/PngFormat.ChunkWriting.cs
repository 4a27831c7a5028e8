/*
 * Compresses a page's image rows into a chunked PNG output stream, and builds the optional
 * metadata chunks from the page's PNG metadata tree and its pixels, palette and transparency.
 * EncodeImageData sets up an Inflater context with two callbacks and hands them one shared
 * ImageRowPumpState. PumpOutputBlock feeds image rows into the run. FlushScanlineCrc takes each
 * pending output span and writes it as one or more chunks. The order matters: configure the
 * context, call Begin, register the callbacks, pass the two header bytes, run, finish, call End,
 * then unregister. The other helpers turn leaves and sub-trees into big buffers for AppendChunk,
 * and on badly typed metadata they raise WRONG_METADATA_FORMAT warnings instead of failing.
 */
namespace PngCodec
{
    using App.ByteConversion;
    using App.Core;
    using Palettes;
    using ImageGear.Core;
    using ImageGear.Formats;
    using ColorTransforms;
    using System;
    using System.Collections.Generic;
    using Resources;

    internal partial class PngFormat : RasterCodecBase
    {
        //
        // Private Methods
        //
        private int EncodeImageData(BinaryStream p, ImGearPage q, ref EncodeInfo r, PngLoadOptions s, ConversionContext t, ImGearDIB u)
        {
            int num = 0;
            int num2 = 0;
            int capacity = 0;
            int num4 = 0;
            // Strip and FirstColumn are overwritten here whatever the caller passed. So the switch
            // below always takes the fixed-count branch with a FirstColumn of 1.
            s.StripLayout.Strip = ImGearPNGStrip.STRIP_FIXED_COUNT;
            s.StripLayout.FirstColumn = 1;
            // Any RowStep outside 0..9 becomes 6. The value is written back into the caller's
            // options and then passed to Inflater.A together with the block and code types.
            if ((s.StripLayout.RowStep < 0) || (s.StripLayout.RowStep > 9))
            {
                s.StripLayout.RowStep = 6;
            }
            switch (s.StripLayout.Strip)
            {
                case ImGearPNGStrip.STRIP_FIXED_COUNT:
                    // With a zero height, the Math.Min below would make num2 zero and the division
                    // would throw. Both values are set to 1 instead.
                    if (r.Height == 0)
                    {
                        num2 = 1;
                        num = 1;
                        break;
                    }
                    // Traced with FirstColumn = 1 and Height = 480: num2 = max(1,1) = 1, then
                    // min(1,480) = 1, so num = 480 / 1 = 480 rows in one strip.
                    num2 = Math.Max(s.StripLayout.FirstColumn, 1);
                    num2 = Math.Min(num2, r.Height);
                    num = r.Height / num2;
                    break;

                case ImGearPNGStrip.STRIP_FIXED_BUFFER:
                    num = Math.Max(s.StripLayout.FirstRow / this.RowByteCount(u.Width, u.BitDepth), 1);
                    num2 = (r.Height + num) - 1;
                    num2 /= num;
                    break;
            }
            // num4 is the byte count of one row. num5 is that count times the rows per strip, for
            // example 100 bytes × 480 rows = 48000, and it is the total handed to the compression
            // run.
            num4 = this.ComputeRowBytes(ref r, u, null);
            int num5 = num4 * num;
            // capacity is still 0 at this point, so the block is entered. The inner body runs only
            // when the configuring Inflater.A call also returns 0.
            if (capacity == 0)
            {
                short num8;
                byte[] buffer;
                ImageRowPumpState jval = new ImageRowPumpState();
                Inflater.ZlibOutputBuffer pval = new Inflater.ZlibOutputBuffer();
                Inflater.InflateContext gval2 = new Inflater.InflateContext();
                int num6 = 0;
                byte[] buffer2 = new byte[4];
                // The context is bound to the output stream p. Its return value becomes the
                // running result that the method returns.
                capacity = Inflater.A(ref gval2, p, Inflater.BlockType.acf, s.StripLayout.RowStep, Inflater.CodeType.aem, 0x4000, 5);
                if (capacity == 0)
                {
                    // Begin is called before the callbacks are registered, and End is called only
                    // after the run finishes. Both callbacks read this state, so it must stay
                    // valid for the whole span.
                    jval.Begin(p, ref r, u, 0x8000, t);
                    // bko points at pval during the run and is cleared again at the end. After
                    // that the context no longer holds a reference to the buffer.
                    gval2.bko = pval;
                    // Registers the row geometry, jval and PumpOutputBlock as the write callback.
                    // FlushScanlineCrc is registered as the flush callback on the next line, with
                    // jval as its state.
                    gval2.A(num4, 200, u.Height, u.Width, jval, new Inflater.ZlibWriteCallback(PngFormat.PumpOutputBlock), null, 0);
                    gval2.A(new Inflater.ZlibFlushCallback(PngFormat.FlushScanlineCrc), jval);
                    num8 = 0x7800;
                    // Rounds the two-byte value up to the next multiple of 31, as the zlib header
                    // check needs. Traced: 0x7800 = 30720, 30720 % 31 = 30, 31 − 30 = 1, giving
                    // 30721 = 0x7801 (991 × 31).
                    num8 = (short)(((int)num8) + ((short)((0x1f - (num8 % 0x1f)) & 0xffff)));
                    buffer = buffer2;
                    // The high byte goes first and the low byte second. Each is stored in the
                    // scratch array and then passed to gval2.A, so the stream begins with 0x78
                    // then 0x01.
                    buffer2[0] = (byte)(num8 >> 8);
                    gval2.A(buffer[0]);
                    buffer[1] = (byte)(num8 & 0xff);
                    gval2.A(buffer[1]);
                    // The run's result is added to capacity, so the method returns the sum of the
                    // configuring call and this call.
                    capacity += Inflater.A(ref gval2, num5, ref num6);
                    // pval.F is passed to B only after the run is done, once all row data has gone
                    // through the context.
                    gval2.B(pval.F);
                    Inflater.A(ref gval2);
                    jval.End();
                    // Removes the flush callback and clears bko. This keeps the context from
                    // reaching jval or pval after End.
                    gval2.A((Inflater.ZlibFlushCallback)null, null);
                    gval2.bko = null;
                }
            }
            // A data-less chunk is written straight to p after all compressed data. Its four type
            // bytes come from a resource string.
            PngChunk endChunk = new PngChunk();
            endChunk.Initialize(ByteStringCodec.A(ResourceStrings.wh()), null, 0);
            endChunk.Write(p);
            return capacity;
        }

        /// <summary>
        /// Write callback for the run. It unwraps the ImageRowPumpState kept in the buffer's bjk,
        /// gets an array reference from the page layout using index q, and returns the count that
        /// WriteImageRows reports. A null buffer yields 0.
        /// </summary>
        private static int PumpOutputBlock(ref Inflater.ZlibOutputBuffer p, int q, byte[] r, int s, int t)
        {
            int num = 0;
            if (p != null)
            {
                // The cast throws if bjk holds anything other than an ImageRowPumpState, so the
                // context must be registered with that state type.
                ImageRowPumpState bjk = (ImageRowPumpState) p.bjk;
                ImGearArrayRef ref2 = bjk.Page.Layout(bjk.Dib, q, bjk.Page);
                num += WriteImageRows(bjk.Settings, r, s, t, ref2);
            }
            return num;
        }

        /// <summary>
        /// Flush callback. It takes all bytes pending between p.b and p.bjp in p.bjq and writes
        /// them to p.bjm as chunks of at most bjs.Count data bytes each. Every chunk gets its own
        /// check value. The method always returns 1.
        /// </summary>
        private static int FlushScanlineCrc(ref Inflater.ScanlineFilterState p)
        {
            int num = 1;
            ImageRowPumpState bjs = (ImageRowPumpState) p.bjs;
            // The pending length is the distance from the consumed mark b to the fill mark bjp. If
            // it is zero or negative, no chunk is written.
            int capacity = p.bjp - p.b;
            byte[] bjq = p.bjq;
            int index = 0;
            int num3 = bjs.Count;
            int num4 = 0;
            int num5 = 0;
            byte[] buffer = ByteStringCodec.A(ResourceStrings.wH());
            // Example: 70000 pending bytes with Count 32768 give pieces of 32768, 32768 and 4464,
            // written in order as index advances.
            while (capacity > 0)
            {
                num4 = Math.Min(num3, capacity);
                // The check value is seeded with -1 over the four type bytes, then continued over
                // this piece only. So each chunk's value covers its type plus its own data.
                num5 = Inflater.a(-1, buffer, 0, 4);
                num5 = Inflater.a(num5, bjq, index, num4);
                // XOR with 0xFFFFFFFF inverts all 32 bits before the value is stored back as an
                // int.
                num5 = (int) (num5 ^ ((long) uint.MaxValue));
                WriteChunk(p.bjm, buffer, bjq, index, num4, num5);
                index += num4;
                capacity -= num4;
            }
            // Moving b up to bjp marks everything as consumed, and B is reset to 0, so the next
            // flush starts with an empty span.
            p.b = p.bjp;
            p.B = 0;
            return num;
        }

        /// <summary>
        /// Compresses a byte array in memory with the same Inflater setup and two-byte header as
        /// the image run. A value computed over the input, seeded with 1, is passed to B after the
        /// run, and the result is trimmed to what was written.
        /// </summary>
        private static byte[] CompressPngPayload(byte[] p, PngLoadOptions q)
        {
            // The output buffer is at least 8 KB and leaves room for incompressible input to
            // grow, plus the header and trailer. It is trimmed to the written length at the end.
            byte[] buffer = new byte[Math.Max(p.Length + (p.Length >> 3) + 64, 0x2000)];
            // Example sizes: a 100000-byte input gets 100000 + 12500 + 64 = 112564 bytes, while a
            // 1000-byte input gets the 8192 minimum.
            ArrayCodec.FillBytes(buffer, 0);
            int num = 0;
            int num2 = 0;
            byte[] buffer3 = new byte[4];
            // The stream writes into buffer, so the compressed bytes land there and the stream's
            // position later gives their length.
            BinaryStream items = BinaryStream.FromBuffer(buffer, 0, buffer.Length, Interpolation.a);
            items.ByteOrder(DrawMode.DrawAlt);
            Inflater.InflateContext gval = new Inflater.InflateContext();
            gval.A();

            int num3 = Inflater.A(
                ref gval, 
                items, 
                Inflater.BlockType.acf, 
                q.StripLayout.RowStep, 
                Inflater.CodeType.aem, 
                0x4000, 
                5);

            // Unlike EncodeImageData, no write callback is set. The whole input array and its
            // length are handed to the context directly.
            gval.A(0, 0, 0, 0, null, (Inflater.ZlibWriteCallback)null, p, p.Length);

            // The value is seeded with 1 over all of p before compression starts, and is passed to
            // B only after the run.
            int adler = 1;
            adler = Inflater.A(adler, p, 0, p.Length);

            // Same rounding as the image run: 0x7800 becomes 0x7801, emitted as the bytes 0x78
            // then 0x01.
            num2 = 0x7800;
            num2 = (short)(num2 + ((short)((0x1f - (num2 % 0x1f)) & 0xffff)));
            buffer3[0] = (byte)(num2 >> 8);
            gval.A(buffer3[0]);
            buffer3[1] = (byte)(num2 & 0xff);
            gval.A(buffer3[1]);
            Inflater.A(ref gval, p.Length, ref num);

            gval.B(adler);

            Inflater.A(ref gval);
            gval.A((Inflater.ZlibFlushCallback)null, null);
            gval.bko = null;
            // The stream position is the number of bytes written, so the resize drops the unused
            // tail of the oversized buffer.
            int len = (int)items.Position();
            
            buffer = (byte[])ArrayCodec.ResizeArray(buffer, len);
            return buffer;
        }

        /// <summary>
        /// Writes two 32-bit values from the two child leaves tagged 1883789700 and 1883789701 into
        /// q at offsets r and r + 4. A child that is missing, not a leaf, or holding an array
        /// leaves its four bytes untouched.
        /// </summary>
        private static void WriteOffsetPair(ImGearMetadataTree p, ref byte[] q, int r)
        {
            ImGearMetadataNode nNodeTmp = p.Children.LookUp(1883789700);
            ImGearMetadataLeaf nFirstLeaf = null;
            if (nNodeTmp != null && nNodeTmp is ImGearMetadataLeaf)
            {
                nFirstLeaf = (ImGearMetadataLeaf)nNodeTmp;

            }
            if ((nFirstLeaf != null) && (!(nFirstLeaf.Data is System.Array)))
            {
                EndianConverter.WriteInt32(ReadIntValue(nFirstLeaf.Data), q, r, DrawMode.DrawAlt);
            }

            nNodeTmp = p.Children.LookUp(1883789701);
            ImGearMetadataLeaf nSecondLeaf = null;
            if (nNodeTmp != null && nNodeTmp is ImGearMetadataLeaf)
            {
                nSecondLeaf = (ImGearMetadataLeaf)nNodeTmp;
            }
            if ((nSecondLeaf != null) && (!(nSecondLeaf.Data is System.Array)))
            {
                EndianConverter.WriteInt32(ReadIntValue(nSecondLeaf.Data), q, r + 4, DrawMode.DrawAlt);
            }
        }

        /// <summary>
        /// Copies a UINT16 array held under the HISTOGRAM tag into a chunk, two bytes per entry.
        /// For example, three entries give a six-byte payload. A leaf of any other type or shape
        /// raises a warning and writes nothing.
        /// </summary>
        private static void WriteHistogramChunk(ChunkList p, ImGearMetadataHead q)
        {
            if (((q != null) && (q.Format == ImGearMetadataFormats.PNG)) && ((q.Child != null) && (q.Child is ImGearMetadataTree)))
            {
                ImGearMetadataLeaf leaf = ((ImGearMetadataTree) q.Child).Children.A(ImGearPNGTagIDs.HISTOGRAM);
                if (leaf != null)
                {
                    if (((leaf.NativeType is ImGearNativeDataTypes) && (((ImGearNativeDataTypes) leaf.NativeType) == ImGearNativeDataTypes.UINT16)) && ((leaf.Data != null) && (leaf.Data is ushort[])))
                    {
                        ushort[] numArray = (ushort[]) leaf.Data;
                        byte[] buffer = new byte[numArray.Length * 2];
                        for (int i = 0; i < numArray.Length; i++)
                        {
                            EndianConverter.WriteUInt16(numArray[i], buffer, i * 2, DrawMode.DrawAlt);
                        }
                        byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oq());
                        AppendChunk(p, buffer2, buffer, buffer.Length);
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XO());
                    }
                }
            }
        }

        /// <summary>
        /// Builds a histogram chunk from the pixels themselves. This happens only for an indexed
        /// page with a palette whose PNG metadata tree already holds a HISTOGRAM leaf; the leaf's
        /// own data is not used here.
        /// </summary>
        private static void WritePaletteHistogram(ChunkList p, ImGearPage q)
        {
            if ((((q.Metadata != null) && (q.Metadata.Format == ImGearMetadataFormats.PNG)) && ((q.Metadata.Child != null) && (q.Metadata.Child.Format == ImGearMetadataFormats.PNG))) && (((q.Metadata.Child is ImGearMetadataTree) && (q.DIB != null)) && ((q.DIB.ColorSpace.Value == ImGearColorSpaceIDs.I) && (q.DIB.Palette != null))) && (((ImGearMetadataTree) q.Metadata.Child).Children.A(ImGearPNGTagIDs.HISTOGRAM) != null))
            {
                // One counter per palette entry. Each pixel is read as one byte from its row's
                // content at Offset + column.
                ulong[] numArray = new ulong[q.DIB.Palette.Length];
                for (int i = 0; i < q.DIB.Height; i++)
                {
                    ImGearArrayRef raster = q.DIB.GetRaster(i);
                    // A row whose content is not a byte array adds nothing to the counts.
                    byte[] content = raster.Content as byte[];
                    if (content != null)
                    {
                        for (int j = 0; j < q.DIB.Width; j++)
                        {
                            int num3 = raster.Offset + j;
                            // Positions outside the row array are skipped, and so are index bytes
                            // past the palette's end, so stray values never index out of range.
                            if ((num3 >= 0) && (num3 < content.Length))
                            {
                                byte index = content[num3];
                                if (index < numArray.Length)
                                {
                                    numArray[index] = (ulong) (numArray[index] + 1L);
                                }
                            }
                        }
                    }
                }
                ulong num5 = 0L;
                foreach (ulong num6 in numArray)
                {
                    if (num6 > num5)
                    {
                        num5 = num6;
                    }
                }
                double num7 = 1.0;
                // Counts are scaled down only when the largest exceeds 65535, so that it maps to
                // 65535. Example: max 200000 gives factor 0.327675, so a count of 100000 becomes
                // 32767 after truncation.
                if (num5 > 0xffffL)
                {
                    num7 = 65535.0 / num5;
                }
                byte[] buffer = new byte[numArray.Length * 2];
                for (int k = 0; k < numArray.Length; k++)
                {
                    EndianConverter.WriteUInt16((ushort) (numArray[k] * num7), buffer, k * 2, DrawMode.DrawAlt);
                }
                byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oq());
                AppendChunk(p, buffer2, buffer, buffer.Length);
            }
        }

        /// <summary>
        /// Returns the one-based position of the highest set bit, or 0 for 0. Example: 80 (binary
        /// 1010000) gives 7, 255 gives 8 and 1 gives 1.
        /// </summary>
        private static byte ReduceToSignificantBit(byte p)
        {
            byte num = 0;
            byte num2 = 0;
            while (num2 < 8)
            {
                if ((p & 1) == 1)
                {
                    num = (byte) (num2 + 1);
                }
                num2 = (byte) (num2 + 1);
                p = (byte) (p >> 1);
            }
            return num;
        }

        /// <summary>
        /// Returns, for red, green and blue, the largest bit width used by any palette entry. An
        /// empty palette gives three zeros.
        /// </summary>
        private static byte[] GetSignificantBitsPerChannel(ImGearRGBQuad[] p)
        {
            byte[] buffer = new byte[3];
            foreach (ImGearRGBQuad quad in p)
            {
                byte num = ReduceToSignificantBit(quad.Red);
                if (num > buffer[0])
                {
                    buffer[0] = num;
                }
                num = ReduceToSignificantBit(quad.Green);
                if (num > buffer[1])
                {
                    buffer[1] = num;
                }
                num = ReduceToSignificantBit(quad.Blue);
                if (num > buffer[2])
                {
                    buffer[2] = num;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Builds a chunk of per-channel significant bit counts from the DIB's channel depths, or
        /// from the palette for indexed images. It is skipped when every count equals the encoded
        /// bit depth.
        /// </summary>
        private static void WriteSignificantBits(EncodeInfo p, ImGearPage q, ImGearRGBQuad[] r)
        {
            byte[] src = null;
            switch (p.ColorType)
            {
                case ColorType.Grayscale:
                    // Grayscale writes a single byte only when the channel depth is below the
                    // encoded depth.
                    if (q.DIB.ChannelDepths[0] < p.BitDepth)
                    {
                        src = new byte[] { (byte) q.DIB.ChannelDepths[0] };
                    }
                    break;

                case ColorType.Truecolor:
                {
                    src = new byte[] { (byte) q.DIB.ChannelDepths[0], (byte) q.DIB.ChannelDepths[1], (byte) q.DIB.ChannelDepths[2] };
                    byte num = (byte) p.BitDepth;
                    if (((src[0] == num) && (src[1] == num)) && (src[2] == num))
                    {
                        src = null;
                    }
                    break;
                }
                // Example: with encoded depth 8, if no palette red uses more than 5 bits, red
                // becomes 5 and the chunk is written.
                case ColorType.IndexedColor:
                {
                    src = GetSignificantBitsPerChannel(r);
                    byte num2 = (byte) p.BitDepth;
                    if (((src[0] == num2) && (src[1] == num2)) && (src[2] == num2))
                    {
                        src = null;
                    }
                    break;
                }
                // Written when either the gray or the alpha depth is below the encoded depth, and
                // both depths are stored.
                case ColorType.GrayscaleAlpha:
                    if ((q.DIB.ChannelDepths[0] < p.BitDepth) || (q.DIB.ChannelDepths[1] < p.BitDepth))
                    {
                        src = new byte[] { (byte) q.DIB.ChannelDepths[0], (byte) q.DIB.ChannelDepths[1] };
                    }
                    break;

                case ColorType.TruecolorAlpha:
                {
                    src = new byte[] { (byte) q.DIB.ChannelDepths[0], (byte) q.DIB.ChannelDepths[1], (byte) q.DIB.ChannelDepths[2], (byte) q.DIB.ChannelDepths[3] };
                    byte num3 = (byte) p.BitDepth;
                    if ((((src[0] == num3) && (src[1] == num3)) && (src[2] == num3)) && (src[3] == num3))
                    {
                        src = null;
                    }
                    break;
                }
            }
            // Colour types not handled above leave src null, so no chunk is added.
            if (src != null)
            {
                byte[] buffer2 = ByteStringCodec.A(ResourceStrings.op());
                AppendChunk(p.Chunks, buffer2, src, src.Length);
            }
        }

        /// <summary>
        /// Builds a 32-byte chunk from the sub-tree tagged 1665684045. Its four child trees each
        /// fill one eight-byte pair at offsets 0, 8, 16 and 24. A missing child leaves its eight
        /// bytes zero.
        /// </summary>
        private static void WriteChromaticity(ChunkList p, ImGearMetadataHead q)
        {
            // q must not be null, and its Child must be a tree or null; any other child type makes
            // this cast throw.
            ImGearMetadataTree child = (ImGearMetadataTree) q.Child;
            if (child != null)
            {
                ImGearMetadataNode node;
                if (((node = child.Children.LookUp(1665684045)) != null) && ((node is ImGearMetadataTree) && (node.Format == ImGearMetadataFormats.PNG)))
                {
                    byte[] data = new byte[0x20];
                    ArrayCodec.FillBytes(data, 0);
                    ImGearMetadataTree tree2 = (ImGearMetadataTree) node;
                    if (((node = tree2.Children.LookUp(1883789696)) != null) && (node is ImGearMetadataTree))
                    {
                        WriteOffsetPair((ImGearMetadataTree) node, ref data, 0);
                    }
                    if (((node = tree2.Children.LookUp(1883789697)) != null) && (node is ImGearMetadataTree))
                    {
                        WriteOffsetPair((ImGearMetadataTree) node, ref data, 8);
                    }
                    if (((node = tree2.Children.LookUp(1883789698)) != null) && (node is ImGearMetadataTree))
                    {
                        WriteOffsetPair((ImGearMetadataTree) node, ref data, 0x10);
                    }
                    if (((node = tree2.Children.LookUp(1883789699)) != null) && (node is ImGearMetadataTree))
                    {
                        WriteOffsetPair((ImGearMetadataTree) node, ref data, 0x18);
                    }
                    byte[] buffer2 = ByteStringCodec.A(ResourceStrings.on());
                    AppendChunk(p, buffer2, data, data.Length);
                }
            }
        }

        /// <summary>
        /// Writes a four-byte chunk from the PNG leaf tagged 1732332865. Nothing is written if the
        /// leaf is missing, is not a PNG leaf, or holds an array.
        /// </summary>
        private static void WriteGamma(ChunkList p, ImGearMetadataHead q)
        {
            byte[] data = new byte[4];
            // As in WriteChromaticity, a Child that is not a tree makes the cast throw; a null
            // Child returns without writing.
            ImGearMetadataTree child = (ImGearMetadataTree) q.Child;
            if (child == null)
            {
                return;
            }
            ImGearMetadataNode node = child.Children.LookUp(1732332865);
            if (((node != null) && (node is ImGearMetadataLeaf)) && (node.Format == ImGearMetadataFormats.PNG))
            {
                ImGearMetadataLeaf leaf = (ImGearMetadataLeaf) node;
                if (!(leaf.Data is System.Array))
                {
                    EndianConverter.WriteInt32(ReadIntValue(leaf.Data), data, 0, DrawMode.DrawAlt);
                    byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oN());
                    AppendChunk(p, buffer2, data, data.Length);
                }
            }
        }

        /// <summary>
        /// Writes a one-byte chunk from the SRGB leaf. If that leaf is present but is not a UINT8
        /// byte, a warning is raised instead.
        /// </summary>
        private static void WriteSrgbIntent(ChunkList p, ImGearMetadataHead q)
        {
            if (((q != null) && (q.Format == ImGearMetadataFormats.PNG)) && ((q.Child != null) && (q.Child is ImGearMetadataTree)))
            {
                ImGearMetadataLeaf leaf = ((ImGearMetadataTree) q.Child).Children.A(ImGearPNGTagIDs.SRGB);
                if (leaf != null)
                {
                    if (((leaf.NativeType is ImGearNativeDataTypes) && (((ImGearNativeDataTypes) leaf.NativeType) == ImGearNativeDataTypes.UINT8)) && ((leaf.Data != null) && (leaf.Data is byte)))
                    {
                        byte[] data = new byte[] { (byte) leaf.Data };
                        byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oO());
                        AppendChunk(p, buffer2, data, 1);
                    }
                    else
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xo());
                    }
                }
            }
        }

        /// <summary>
        /// Shared warning for the background encoders below when a leaf's type or data does not
        /// match what the colour type needs.
        /// </summary>
        private static void ReportMetadataFormatWarning()
        {
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XP());
        }

        /// <summary>
        /// Encodes a single UINT16 leaf into two bytes. It returns null after a warning on any
        /// mismatch, so the caller must test for null.
        /// </summary>
        private static byte[] EncodeUInt16Value(ImGearMetadataLeaf p)
        {
            byte[] dst = null;
            // The unboxing cast throws unless NativeType holds an ImGearNativeDataTypes value.
            // WriteBackgroundChunk checks that before calling.
            if (((ImGearNativeDataTypes) p.NativeType) == ImGearNativeDataTypes.UINT16)
            {
                if (p.Data is ushort)
                {
                    ushort num = (ushort) p.Data;
                    dst = new byte[2];
                    EndianConverter.WriteUInt16(num, dst, 0, DrawMode.DrawAlt);
                    return dst;
                }
                ReportMetadataFormatWarning();
                return dst;
            }
            ReportMetadataFormatWarning();
            return dst;
        }

        /// <summary>
        /// Needs a UINT16 array of exactly three values, six bytes out. Any other length gives null
        /// and a warning.
        /// </summary>
        private static byte[] EncodeUInt16Triplet(ImGearMetadataLeaf p)
        {
            byte[] dst = null;
            if (((ImGearNativeDataTypes) p.NativeType) == ImGearNativeDataTypes.UINT16)
            {
                if ((p.Data is ushort[]) && (((ushort[]) p.Data).Length == 3))
                {
                    ushort[] numArray = (ushort[]) p.Data;
                    dst = new byte[6];
                    for (int i = 0; i < 3; i++)
                    {
                        EndianConverter.WriteUInt16(numArray[i], dst, i * 2, DrawMode.DrawAlt);
                    }
                    return dst;
                }
                ReportMetadataFormatWarning();
                return dst;
            }
            ReportMetadataFormatWarning();
            return dst;
        }

        /// <summary>
        /// Needs a UINT8 leaf whose data is a boxed byte. It returns a one-byte array, or null
        /// after a warning.
        /// </summary>
        private static byte[] EncodeByteValue(ImGearMetadataLeaf p)
        {
            byte[] buffer = null;
            if (((ImGearNativeDataTypes) p.NativeType) == ImGearNativeDataTypes.UINT8)
            {
                if ((p.Data != null) && (p.Data is byte))
                {
                    buffer = new byte[] { (byte) p.Data };
                    return buffer;
                }
                ReportMetadataFormatWarning();
                return buffer;
            }
            ReportMetadataFormatWarning();
            return buffer;
        }

        /// <summary>
        /// Chooses the payload layout of the BACKGROUND leaf from the colour type: one 16-bit value
        /// for gray, three for truecolor, one byte for indexed. The chunk is appended only if the
        /// chosen encoder returned bytes.
        /// </summary>
        private static void WriteBackgroundChunk(ChunkList p, ImGearMetadataHead q, ColorType r)
        {
            if (((q != null) && (q.Format == ImGearMetadataFormats.PNG)) && ((q.Child != null) && (q.Child is ImGearMetadataTree)))
            {
                ImGearMetadataLeaf leaf = ((ImGearMetadataTree) q.Child).Children.A(ImGearPNGTagIDs.BACKGROUND);
                if (((leaf != null) && (leaf.NativeType is ImGearNativeDataTypes)) && (leaf.Data != null))
                {
                    byte[] buffer = null;
                    // Colour types not listed leave buffer null, so nothing is written.
                    switch (r)
                    {
                        case ColorType.Grayscale:
                        case ColorType.GrayscaleAlpha:
                            buffer = EncodeUInt16Value(leaf);
                            break;

                        case ColorType.Truecolor:
                        case ColorType.TruecolorAlpha:
                            buffer = EncodeUInt16Triplet(leaf);
                            break;

                        case ColorType.IndexedColor:
                            buffer = EncodeByteValue(leaf);
                            break;
                    }
                    if ((buffer != null) && (buffer.Length != 0))
                    {
                        byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oP());
                        AppendChunk(p, buffer2, buffer, buffer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a STRING leaf to bytes, cutting it to at most q characters with a warning.
        /// Example: with q = 79, a 100-character string keeps its first 79. r prefixes each warning
        /// text.
        /// </summary>
        private static byte[] EncodeTextValue(ImGearMetadataLeaf p, int q, string r)
        {
            byte[] src = new byte[0];
            if (p != null)
            {
                if (((p.NativeType is ImGearNativeDataTypes) && (((ImGearNativeDataTypes) p.NativeType) == ImGearNativeDataTypes.STRING)) && ((p.Data != null) && (p.Data is string)))
                {
                    string str = (string) p.Data;
                    if (str.Length > q)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, r + ResourceStrings.Xp());
                        str = str.Substring(0, q);
                    }
                    return ByteStringCodec.A(str);
                }
                // On failure an empty array is returned, never null. So callers that test for null
                // will still go on with zero bytes.
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, r + ResourceStrings.XQ());
                return src;
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, r + ResourceStrings.Xq());
            return src;
        }

        /// <summary>
        /// Returns the leaf's byte array unchanged, with no copy made here. The leaf must be
        /// RAW_DATA holding a non-empty array; otherwise the result is null and a warning is
        /// raised.
        /// </summary>
        private static byte[] ExtractRawBytes(ImGearMetadataLeaf p)
        {
            byte[] buffer = null;
            if (p != null)
            {
                if (((p.NativeType is ImGearNativeDataTypes) && (((ImGearNativeDataTypes) p.NativeType) == ImGearNativeDataTypes.RAW_DATA)) && (((p.Data != null) && (p.Data is byte[])) && (((byte[]) p.Data).Length != 0)))
                {
                    buffer = (byte[]) p.Data;
                    return buffer;
                }
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XR());
                return buffer;
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xr());
            return buffer;
        }

        /// <summary>
        /// Emits one chunk for every child tree tagged 0x69434350, so several such trees give
        /// several chunks. Each payload is the name, two zero bytes, then the profile bytes after
        /// CompressPngPayload.
        /// </summary>
        private static void WriteIccProfileChunk(ChunkList p, ImGearMetadataHead q, PngLoadOptions r)
        {
            if (((q != null) && (q.Format == ImGearMetadataFormats.PNG)) && ((q.Child != null) && (q.Child is ImGearMetadataTree)))
            {
                foreach (ImGearMetadataNode node in ((ImGearMetadataTree) q.Child).Children)
                {
                    if ((node.Tag == 0x69434350) && (node is ImGearMetadataTree))
                    {
                        ImGearMetadataTree tree = (ImGearMetadataTree) node;
                        byte[] buffer;
                        byte[] nameBuffer;
                        // Only null raw data stops the chunk. The name text never comes back null,
                        // so an unusable name still produces a chunk with an empty name.
                        if (((buffer = ExtractRawBytes(tree.Children.A(ImGearPNGTagIDs.ICCP_DATA))) != null) && ((nameBuffer = EncodeTextValue(tree.Children.A(ImGearPNGTagIDs.ICCP_NAME), 0x4f, ResourceStrings.ls())) != null))
                        {
                            buffer = CompressPngPayload(buffer, r);
                            List<byte> list = new List<byte>();
                            list.AddRange(nameBuffer);
                            list.Add(0);
                            list.Add(0);
                            list.AddRange(buffer);
                            byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oo());
                            AppendChunk(p, buffer2, list.ToArray(), list.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same name, two zeros, compressed data layout from the context's colour
        /// profile, using the description as the name. Nothing is written when there is no profile
        /// or no profile data.
        /// </summary>
        private static void WriteIccFromColorProfile(ChunkList p, ConversionContext q, PngLoadOptions r)
        {
            if (q.Profile.ColorProfile != null && q.Profile.ColorProfile.ProfileData != null)
            {
                ImGearColorProfile profile = q.Profile.ColorProfile;
                byte[] array = ByteStringCodec.A(profile.Description);
                // Example: a 100-byte description is cut to 79, two zero bytes make it 81, and the
                // compressed profile is copied in from offset 81.
                if (array.Length > 79)
                {
                    array = (byte[])ArrayCodec.ResizeArray(array, 79);
                }
                array = (byte[])ArrayCodec.ResizeArray(array, array.Length + 2);
                ArrayCodec.FillByteRange(array, array.Length - 2, 2, 0);
                int num = array.Length;
                byte[] src = profile.ProfileData;
                src = PngFormat.CompressPngPayload(src, r);
                array = (byte[])ArrayCodec.ResizeArray(array, array.Length + src.Length);
                Array.Copy(src, 0, array, num, src.Length);
                if (array != null)
                {
                    byte[] buffer2 = ByteStringCodec.A(ResourceStrings.oo());
                    PngFormat.AppendChunk(p, buffer2, array, array.Length);
                }
            }
        }

        /// <summary>
        /// Writes a transparency chunk only when the page has transparency and q.IsDisposed is
        /// true. The layout depends on the colour space: a per-entry table for indexed, one 16-bit
        /// value for gray, three for RGB. Other colour spaces write nothing.
        /// </summary>
        private static void WriteTransparencyChunk(ChunkList p, ConversionContext q, ImGearPage r)
        {
            object obj;
            short num;
            if ((r.Transparency != null) && q.IsDisposed)
            {
                byte[] buffer = ByteStringCodec.A(ResourceStrings.om());
                if (r.DIB.ColorSpace.Value == ImGearColorSpaceIDs.I)
                {
                    if (r.DIB.Palette != null)
                    {
                        ImGearRGBQuad[] palette = r.DIB.Palette;
                        byte[] array = new byte[palette.Length];
                        int length = palette.Length;
                        bool found = false;
                        // Scans from the last entry back. Entries whose RGB matches the display
                        // colour get 0 and all others get 255. Example: 10 entries matching at 3
                        // and 7 give length 8, with bytes 3 and 7 zero.
                        for (int i = palette.Length - 1; i >= 0; i--)
                        {
                            if (r.Transparency.DisplayColor.Red == palette[i].Red &&
                                r.Transparency.DisplayColor.Green == palette[i].Green &&
                                r.Transparency.DisplayColor.Blue == palette[i].Blue)
                            {
                                array[i] = 0;
                                if (!found)
                                {
                                    // Only the first match found, which is the highest index, sets
                                    // the length, so trailing 255 entries past it are not written.
                                    length = i + 1;
                                    found = true;
                                }
                                continue;
                            }
                            array[i] = byte.MaxValue;
                        }
                        // If no entry matches, length stays at the palette size and every byte is
                        // 255.
                        AppendChunk(p, buffer, array, length);
                    }
                    return;
                }
                // The gray value is taken from the red channel of the display colour and scaled
                // with ScaleToShort against the first channel depth.
                if (r.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
                {
                    num = ScaleToShort(r.Transparency.DisplayColor.Red, r.DIB.ChannelDepths[0]);
                    obj = new byte[2];
                    EndianConverter.WriteInt16(num, (byte[])obj, 0, DrawMode.DrawAlt);
                    AppendChunk(p, buffer, (byte[]) obj, ((byte[])obj).Length);
                    return;
                }
                // Three 16-bit values follow at offsets 0, 2 and 4, each produced by ScaleToShort
                // from the display colour.
                if (r.DIB.ColorSpace.Value == ImGearColorSpaceIDs.RGB)
                {
                    obj = new byte[6];
                    EndianConverter.WriteInt16(ScaleToShort(r.Transparency.DisplayColor.Red, r.DIB.ChannelDepths[0]), (byte[])obj, 0, DrawMode.DrawAlt);
                    EndianConverter.WriteInt16(ScaleToShort(r.Transparency.DisplayColor.Green, r.DIB.ChannelDepths[1]), (byte[])obj, 2, DrawMode.DrawAlt);
                    EndianConverter.WriteInt16(ScaleToShort(r.Transparency.DisplayColor.Blue, r.DIB.ChannelDepths[0]), (byte[])obj, 4, DrawMode.DrawAlt);
                    AppendChunk(p, buffer, (byte[]) obj, ((byte[])obj).Length);
                }
            }
        }

        /// <summary>
        /// Returns the leaf's string, or a fixed default text after a warning when the leaf is
        /// missing or is not a STRING.
        /// </summary>
        private static string ReadStringValue(ImGearMetadataLeaf p)
        {
            string text = ResourceStrings.XS();
            if (p != null)
            {
                if (((p.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes)p.NativeType == ImGearNativeDataTypes.STRING) && (p.Data != null && p.Data is string))
                {
                    return (string) p.Data;
                }
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xs());
                return text;
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XT());
            return text;
        }

        /// <summary>
        /// Reduces the leaf to 8 or 16, with 16 as the default. Only a value that converts to
        /// exactly 8 yields 8.
        /// </summary>
        private static byte ReadBitDepthValue(ImGearMetadataLeaf p)
        {
            byte num = 0x10;
            if (p != null)
            {
                if (p.Data != null)
                {
                    // A type mismatch only raises a warning and conversion is still tried. So an
                    // int 8 gives 8, and a string that cannot convert falls to 16 in the catch.
                    if (!((p.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes)p.NativeType == ImGearNativeDataTypes.UINT8) || !(p.Data is byte))
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xt());
                    }
                    try
                    {
                        if (Convert.ToUInt64(p.Data) == 8L)
                        {
                            num = 8;
                        }
                        return num;
                    }
                    catch (Exception)
                    {
                        return num;
                    }
                }
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XU());
                return num;
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xu());
            return num;
        }

        /// <summary>
        /// Reads a leaf as a byte, clamped to 0..255. Example: 300 gives 255 and -5 gives 0. A
        /// wrong type warns but is still converted, and a failed conversion or a missing leaf gives
        /// 0.
        /// </summary>
        private static byte ReadByteTag(ImGearMetadataTree p, ImGearPNGTagIDs q)
        {
            byte num = 0;
            ImGearMetadataLeaf leaf = p.Children.A(q);
            if (leaf != null)
            {
                if ((!(leaf.NativeType is ImGearNativeDataTypes) || (((ImGearNativeDataTypes) leaf.NativeType) != ImGearNativeDataTypes.UINT8)) || ((leaf.Data == null) || !(leaf.Data is byte)))
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XV());
                }
                try
                {
                    long num2 = Convert.ToInt64(leaf.Data);
                    if (num2 < 0)
                    {
                        num2 = 0;
                    }
                    if (num2 > 0xff)
                    {
                        num2 = 0xff;
                    }
                    num = (byte) num2;
                    return num;
                }
                catch (Exception)
                {
                    return num;
                }
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Xv());
            return num;
        }

        /// <summary>
        /// Same as ReadByteTag but clamps to 0..65535 and expects UINT16. A missing leaf or failed
        /// conversion gives 0.
        /// </summary>
        private static ushort ReadUInt16Tag(ImGearMetadataTree p, ImGearPNGTagIDs q)
        {
            ushort num = 0;
            ImGearMetadataLeaf leaf = p.Children.A(q);
            if (leaf != null)
            {
                if ((!(leaf.NativeType is ImGearNativeDataTypes) || (((ImGearNativeDataTypes) leaf.NativeType) != ImGearNativeDataTypes.UINT16)) || ((leaf.Data == null) || !(leaf.Data is ushort)))
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XV());
                }
                try
                {
                    long num2 = Convert.ToInt64(leaf.Data);
                    if (num2 < 0L)
                    {
                        num2 = 0L;
                    }
                    if (num2 > 0xffffL)
                    {
                        num2 = 0xffffL;
                    }
                    num = (ushort) num2;
                    return num;
                }
                catch (Exception)
                {
                    return num;
                }
            }
            ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XW());
            return num;
        }

        /// <summary>
        /// Six-byte entry: red, green, blue and alpha as one byte each at offsets 0 to 3, then a
        /// two-byte frequency at offset 4. Missing tags become 0 with warnings.
        /// </summary>
        private static byte[] EncodeSuggestedPalette8(ImGearMetadataTree p)
        {
            byte[] buffer = new byte[6];
            buffer[0] = ReadByteTag(p, ImGearPNGTagIDs.SPLT_RED);
            buffer[1] = ReadByteTag(p, ImGearPNGTagIDs.SPLT_GREEN);
            buffer[2] = ReadByteTag(p, ImGearPNGTagIDs.SPLT_BLUE);
            buffer[3] = ReadByteTag(p, ImGearPNGTagIDs.SPLT_ALPHA);
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_FREQUENCY), buffer, 4, DrawMode.DrawAlt);
            return buffer;
        }

        /// <summary>
        /// Ten-byte entry: red, green, blue, alpha and frequency as two bytes each at offsets 0, 2,
        /// 4, 6 and 8.
        /// </summary>
        private static byte[] EncodeSuggestedPalette16(ImGearMetadataTree p)
        {
            byte[] buffer = new byte[10];
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_RED), buffer, 0, DrawMode.DrawAlt);
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_GREEN), buffer, 2, DrawMode.DrawAlt);
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_BLUE), buffer, 4, DrawMode.DrawAlt);
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_ALPHA), buffer, 6, DrawMode.DrawAlt);
            EndianConverter.WriteUInt16(ReadUInt16Tag(p, ImGearPNGTagIDs.SPLT_FREQUENCY), buffer, 8, DrawMode.DrawAlt);
            return buffer;
        }
    }
}
