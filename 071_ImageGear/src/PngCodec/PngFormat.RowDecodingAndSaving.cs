/*
 * Decodes PNG scanlines into DIB rasters and writes PNG files and their metadata chunks. On the
 * read side, InflateData pulls inflated bytes through zlib headers parsed by ReadZlibHeader, which
 * installs InflateChunk as the context's read callback. UnfilterRow then reverses each row's
 * filter in place and reshapes the samples by color type and bit depth, either compositing alpha
 * over a background or splitting it into a separate array, and CopyScanlineToDib stores the result
 * in the DIB. ComputeRowSize, ComputeInterlacePasses and RowByteCount size rows and passes. On the
 * write side, SavePage picks a palette and calls WriteImageChunks, which collects header,
 * physical-size and palette chunks in a ChunkList before writing the signature and all chunks;
 * CopyPageMetadata re-emits an existing file's chunks with new metadata chunks inserted.
 */
namespace PngCodec
{
    using Annotations.Model;
    using App.ByteConversion;
    using App.Core;
    using ColorTransforms;
    using ImageGear.Core;
    using ImageGear.Formats;
    using Palettes;
    using Resources;
    using System;
    using System.IO;

    internal partial class PngFormat : RasterCodecBase
    {
        /// <summary>
        /// Stores one decoded scanline into row `row` of the DIB, choosing the layout from the
        /// first channel depth. samples holds color or index samples; alpha, when not null, holds
        /// matching alpha samples at the same bit depth. Depths other than 1, 4, 8 and 16 leave the
        /// row untouched.
        /// </summary>
        private static void CopyScanlineToDib(ImGearDIB dib, int row, byte[] samples, byte[] alpha)
        {
            ImGearArrayRef raster = dib.GetRaster(row);
            int length = samples.GetLength(0);
            bool hasAlpha = alpha != null;
            switch (dib.ChannelDepths[0])
            {
                case 1:
                {
                    // The 1-bit case works on a DibBitmap and assigns its result into
                    // bitmap.cuv[row] rather than into the raster fetched above.
                    DibBitmap bitmap = (DibBitmap) dib;
                    int[] bits = Palettes.D.b(bitmap.Width);
                    Palettes.D.A(samples, 0, bits, bitmap.Width);
                    bitmap.cuv[row] = Palettes.D.b(bits);
                    return;
                }
                case 4:
                {
                    AlignedDib aligned = (AlignedDib) dib;
                    if (!hasAlpha)
                    {
                        Palettes.D.b(samples, 0, (byte[]) raster.Content, raster.Offset, aligned.Width);
                        return;
                    }
                    // With alpha, a Width-byte scratch buffer goes through the same helper call
                    // used above, and its bytes are then interleaved with alpha as two bytes per
                    // pixel, so the raster row needs 2 * Width bytes. The stored alpha is
                    // inverted: an input alpha of 0x40 is written as 0xBF.
                    byte[] buffer = new byte[aligned.Width];
                    Palettes.D.b(samples, 0, buffer, 0, aligned.Width);
                    for (int i = 0; i < aligned.Width; i++)
                    {
                        ((byte[]) raster.Content)[raster.Offset + (i * 2)] = buffer[i];
                        ((byte[]) raster.Content)[(raster.Offset + (i * 2)) + 1] = (byte) (0xff - alpha[i]);
                    }
                    return;
                }
                case 8:
                {
                    // One or two channels means gray or index samples, one byte per pixel,
                    // optionally followed by an alpha byte. Here the pixel count comes from the
                    // size of samples, so that array must hold exactly one row.
                    if (dib.ChannelCount <= 2)
                    {
                        if (hasAlpha)
                        {
                            // Pixel i goes to offsets 2i and 2i+1; samples {10, 20} with alpha
                            // {255, 0} become 10, 255, 20, 0.
                            int index = 0;
                            int target = 0;
                            while (index < length)
                            {
                                ((byte[]) raster.Content)[raster.Offset + target] = samples[index];
                                ((byte[]) raster.Content)[(raster.Offset + target) + 1] = alpha[index];
                                index++;
                                target += 2;
                            }
                            return;
                        }
                        for (int i = 0; i < length; i++)
                        {
                            ((byte[]) raster.Content)[raster.Offset + i] = samples[i];
                        }
                        return;
                    }
                    // Three or more channels are RGB at three bytes per pixel. With alpha each
                    // pixel widens to four bytes, alpha last: pixel 2 reads samples[6..8] and
                    // alpha[2] and writes raster offsets 8 to 11.
                    AlignedDib aligned = (AlignedDib) dib;
                    if (hasAlpha)
                    {
                        for (int j = 0; j < aligned.Width; j++)
                        {
                            ((byte[]) raster.Content)[raster.Offset + (j * 4)] = samples[j * 3];
                            ((byte[]) raster.Content)[raster.Offset + (j * 4) + 1] = samples[(j * 3) + 1];
                            ((byte[]) raster.Content)[raster.Offset + (j * 4) + 2] = samples[(j * 3) + 2];
                            ((byte[]) raster.Content)[raster.Offset + (j * 4) + 3] = alpha[j];
                        }
                        return;
                    }
                    // Without alpha the samples are copied byte for byte, and the row then goes
                    // through a helper call with the row width.
                    for (int i = 0; i < length; i++)
                    {
                        ((byte[]) raster.Content)[raster.Offset + i] = samples[i];
                    }
                    Palettes.D.A((byte[]) raster.Content, raster.Offset, aligned.Width);
                    return;
                }
                case 0x10:
                {
                    // At 16 bits every sample in samples and alpha takes two bytes and is decoded
                    // with EndianConverter.ReadInt16 in DrawMode.DrawAlt order, the same order
                    // this class sets on PNG streams, into a short[] raster.
                    DrawMode order = DrawMode.DrawAlt;
                    if (dib.ChannelCount <= 2)
                    {
                        if (hasAlpha)
                        {
                            // Gray with alpha: pixel k reads bytes 2k of both arrays and writes
                            // shorts 2k and 2k+1.
                            for (int k = 0; k < dib.Width; k++)
                            {
                                ((short[]) raster.Content)[raster.Offset + (k * 2)] = EndianConverter.ReadInt16(samples, k * 2, order);
                                ((short[]) raster.Content)[raster.Offset + (k * 2) + 1] = EndianConverter.ReadInt16(alpha, k * 2, order);
                            }
                            return;
                        }
                        for (int m = 0; m < dib.Width; m++)
                        {
                            ((short[]) raster.Content)[raster.Offset + m] = EndianConverter.ReadInt16(samples, m * 2, order);
                        }
                        return;
                    }
                    AlignedDib aligned = (AlignedDib) dib;
                    if (hasAlpha)
                    {
                        // RGB with alpha: sampleIndex advances six bytes and alphaIndex two bytes
                        // per pixel, while the raster takes four shorts per pixel.
                        int alphaIndex = 0;
                        int sampleIndex = 0;
                        for (int n = 0; n < aligned.Width; n++)
                        {
                            ((short[]) raster.Content)[raster.Offset + (n * 4)] = EndianConverter.ReadInt16(samples, sampleIndex, order);
                            sampleIndex += 2;
                            ((short[]) raster.Content)[raster.Offset + (n * 4) + 1] = EndianConverter.ReadInt16(samples, sampleIndex, order);
                            sampleIndex += 2;
                            ((short[]) raster.Content)[raster.Offset + (n * 4) + 2] = EndianConverter.ReadInt16(samples, sampleIndex, order);
                            sampleIndex += 2;
                            ((short[]) raster.Content)[raster.Offset + (n * 4) + 3] = EndianConverter.ReadInt16(alpha, alphaIndex, order);
                            alphaIndex += 2;
                        }
                        return;
                    }
                    // Without alpha, every two source bytes make one short; a 12-byte row yields 6
                    // shorts, which is two RGB pixels.
                    int target16 = 0;
                    for (int source = 0; source < length; source += 2)
                    {
                        ((short[]) raster.Content)[raster.Offset + target16] = EndianConverter.ReadInt16(samples, source, order);
                        target16++;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Read callback that ReadZlibHeader installs in the inflate context. It reads up to count
        /// bytes from the ChunkDataStream held in context.blh into buffer at offset and returns the
        /// number read. It stores the stream back into blh afterwards, so the next call resumes
        /// from the stream's updated state.
        /// </summary>
        private static int InflateChunk(ref Inflater.InflateContext context, byte[] buffer, int offset, long count)
        {
            ChunkDataStream chunkStream = (ChunkDataStream) context.blh;
            int read = (int) chunkStream.Read(buffer, offset, count);
            context.blh = (Inflater.InflateWindow) chunkStream;
            return read;
        }

        /// <summary>
        /// Parses the two-byte zlib stream header (RFC 1950) at the start of the chunk data and,
        /// when it is valid, prepares context for inflating. Returns the number of errors found, so
        /// 0 means the context is ready. The source stream is wrapped in a ChunkDataStream opened
        /// with 0x8000.
        /// </summary>
        private static int ReadZlibHeader(BinaryStream stream, ref Inflater.InflateContext context)
        {
            byte first = 0;
            byte second = 0;
            Inflater.CodeType codeType = Inflater.CodeType.E;
            int errors = 0;
            byte value = 0;
            ChunkDataStream chunkStream = default(ChunkDataStream);
            chunkStream.Open(stream, 0x8000L);
            if (chunkStream.ReadByte(ref value))
            {
                first = value;
                if (chunkStream.ReadByte(ref value))
                {
                    second = value;
                    // Bit 0x20 of the second byte is the preset-dictionary flag. A header that
                    // sets it counts as an error and skips the remaining checks.
                    if ((second & 0x20) != 0)
                    {
                        errors++;
                    }
                    if (errors == 0)
                    {
                        // Read as a big-endian 16-bit number, the two bytes must be a multiple of
                        // 31. For example, 0x78 0x9C gives 0x789C = 30876 = 31 × 996, which
                        // passes; the low nibble of 0x78 is 8, and its high nibble 7 gives
                        // codeType 15.
                        if (((first * 0x100) + second) % 0x1f != 0)
                        {
                            errors++;
                        }
                        else
                        {
                            // The low nibble of the first byte is the compression method and must
                            // be 8. A mismatch is counted as an error, but codeType is still set;
                            // the errors test below then skips setup.
                            if ((first & 15) != 8)
                            {
                                errors++;
                            }
                            codeType = (Inflater.CodeType) ((first >> 4) + 8);
                        }
                    }
                    if (errors == 0)
                    {
                        // Reached only with zero errors. The context is reset through context.A(),
                        // 0x8000 goes into blf, InflateChunk becomes the callback, and a copy of
                        // the chunk stream is stored in blh so the callback can read from it.
                        // Inflater.A is then called with codeType, its returned count is added to
                        // errors, and blk is cleared.
                        context.A();
                        context.blf = 0x8000L;
                        context.bli = new Inflater.InflateCallback(InflateChunk);
                        context.blh = (Inflater.InflateWindow) new ChunkDataStream(ref chunkStream);
                        errors += Inflater.A(ref context, stream, (Inflater.BlockType) 1, 0, codeType, 0x4000, 0);
                        context.blk = false;
                    }
                }
                else
                {
                    // A missing second byte, like a missing first byte below, counts as one error
                    // and leaves the context untouched.
                    errors++;
                }
            }
            else
            {
                errors++;
            }
            return errors;
        }

        /// <summary>
        /// Fills buffer[0..length) with inflated bytes and returns the accumulated error count.
        /// Whenever context.bjt is not BlockType.a, a zlib header is parsed before reading, both at
        /// the start and between pieces of a split read.
        /// </summary>
        internal static int InflateData(BinaryStream stream, ref Inflater.InflateContext context, ref byte[] buffer, int length)
        {
            long available = 0L;
            int errors = 0;
            if (context.bjt != Inflater.BlockType.a)
            {
                errors += ReadZlibHeader(stream, ref context);
                if (errors != 0)
                {
                    return errors;
                }
            }
            // This Inflater.A overload reports through available how many bytes can be taken now.
            // Any error returns early, which can leave buffer partly filled.
            errors += Inflater.A(ref context, (long) length, ref available);
            if (errors != 0)
            {
                return errors;
            }
            // When enough bytes are available, a single call fills the whole buffer from offset 0.
            if (available >= length)
            {
                errors += Inflater.A(ref context, buffer, 0L, (long) length);
                return errors;
            }
            // Otherwise the loop takes `available` bytes at a time at an advancing position,
            // re-checks bjt and queries again until the rest fits, and the final call takes length
            // - position bytes. Example: length 100 with available 40, 30, then 50 reads 40 at 0
            // and 30 at 40; since 70 + 50 ≥ 100 the loop ends, and the last read takes 30 at 70.
            int position = 0;
            while ((position + available) < length)
            {
                errors += Inflater.A(ref context, buffer, (long) position, available);
                position += (int) available;
                if (context.bjt != Inflater.BlockType.a)
                {
                    errors += ReadZlibHeader(stream, ref context);
                    if (errors != 0)
                    {
                        return errors;
                    }
                }
                errors += Inflater.A(ref context, (long) length, ref available);
            }
            errors += Inflater.A(ref context, buffer, (long) position, (long) (length - position));
            return errors;
        }

        private static void Discard(object value)
        {
        }

        /// <summary>
        /// Reverses the row's filter in place, using row[0] as the filter type and priorRow as the
        /// previous, already unfiltered row. It then converts bytes 1 to length-1 into output, and
        /// into alpha when splitting, according to color type and bit depth. length counts the
        /// filter byte. Type 0 and any other value leave the bytes as they are. Because row is
        /// changed in place, it afterwards holds the restored bytes that a following row's Up,
        /// Average and Paeth filters use as priorRow.
        /// </summary>
        private void UnfilterRow(byte[] row, byte[] priorRow, byte[] output, byte[] alpha, int length, byte bytesPerPixel, ref FilterState state, ref HeaderInfo header, bool splitAlpha)
        {
            switch (row[0])
            {
                case 1:
                    this.UnfilterSub(row, length, bytesPerPixel);
                    break;

                case 2:
                    this.UnfilterUp(row, priorRow, length);
                    break;

                case 3:
                    this.UnfilterAverage(row, priorRow, length, (int) bytesPerPixel);
                    break;

                case 4:
                    this.UnfilterPaeth(row, priorRow, length, bytesPerPixel);
                    break;
            }
            // splitAlpha chooses between separating alpha into the alpha array and compositing it
            // over the background color held in state.PhysicalDimensions.
            switch (header.ColorType)
            {
                case ColorType.Grayscale:
                    // Grayscale: 2-bit data is repacked into 4-bit nibbles, 16-bit data is copied
                    // in byte pairs, and other depths are copied byte for byte after the filter
                    // byte.
                    switch (header.BitDepth)
                    {
                        case 2:
                            Expand2BitSamples(row, output, length);
                            break;

                        case 0x10:
                            CopyGrayAlphaSamples(row, output, length);
                            break;

                        default:
                            for (int i = 1; i < length; i++)
                            {
                                output[i - 1] = row[i];
                            }
                            break;
                    }
                    break;

                case ColorType.Truecolor:
                    // Truecolor: 8-bit data is reordered to B, G, R and 16-bit data is copied six
                    // bytes per pixel. Other depths write nothing to output.
                    switch (header.BitDepth)
                    {
                        case 8:
                            ConvertRgbaToBgr(row, output, length, 0);
                            break;

                        case 0x10:
                            CopyRgbSkipAlpha(row, output, length, 0);
                            break;
                    }
                    break;

                case ColorType.IndexedColor:
                    // Indexed: bytes after the filter byte are copied unchanged, except 2-bit
                    // data, which is repacked like grayscale.
                    if (header.BitDepth != 2)
                    {
                        Array.Copy(row, 1, output, 0, length - 1);
                        break;
                    }
                    Expand2BitSamples(row, output, length);
                    break;

                case ColorType.GrayscaleAlpha:
                    // Grayscale with alpha: each depth either composites to one gray byte per
                    // pixel or splits gray and alpha into their own arrays.
                    switch (header.BitDepth)
                    {
                        case 8:
                            if (!splitAlpha)
                            {
                                CompositeGrayAlphaLow(row, output, length, ref state.PhysicalDimensions);
                                break;
                            }
                            SplitSixteenBitSamples(row, output, alpha, length);
                            break;

                        case 0x10:
                            if (!splitAlpha)
                            {
                                CompositeGrayAlphaHigh(row, output, length, ref state.PhysicalDimensions);
                                break;
                            }
                            SplitRgba16Pairs(row, output, alpha, length);
                            break;
                    }
                    break;

                case ColorType.TruecolorAlpha:
                    switch (header.BitDepth)
                    {
                        case 8:
                            if (!splitAlpha)
                            {
                                CompositeRgbaOnKey(row, output, length, ref state.PhysicalDimensions);
                            }
                            else
                            {
                                SplitRgbaToRgbAndAlpha(row, output, alpha, length);
                            }
                            break;

                        case 0x10:
                            if (splitAlpha)
                            {
                                SplitRgba16ToRgbAndAlpha(row, output, alpha, length);
                            }
                            else
                            {
                                CompositeRgb16OnKey(row, output, length, ref state.PhysicalDimensions);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the byte bytesPerPixel positions to the left, which the left-to-right loop has
        /// already restored. The first bytesPerPixel bytes after the filter byte have a left
        /// neighbour of 0 and stay unchanged, so the loop starts at 1 + bytesPerPixel. With
        /// bytesPerPixel 3, row[4] += row[1]. The byte cast wraps the sum modulo 256.
        /// </summary>
        private void UnfilterSub(byte[] row, int length, byte bytesPerPixel)
        {
            for (int i = 1 + bytesPerPixel; i < length; i++)
            {
                row[i] = (byte) (row[i] + row[i - bytesPerPixel]);
            }
        }

        /// <summary>
        /// Adds the byte at the same index of the prior row, modulo 256. priorRow uses the same
        /// indexing as row, with its filter byte at 0.
        /// </summary>
        private void UnfilterUp(byte[] row, byte[] priorRow, int length)
        {
            for (int i = 1; i < length; i++)
            {
                row[i] = (byte) (row[i] + priorRow[i]);
            }
        }

        /// <summary>
        /// Adds the floor of the average of the left and above bytes. For the first bytesPerPixel
        /// bytes the left byte is 0, so only above &gt;&gt; 1 is added. The sum is formed in int
        /// before the shift, so 200 + 101 gives 301 &gt;&gt; 1 = 150 without byte overflow.
        /// </summary>
        private void UnfilterAverage(byte[] row, byte[] priorRow, int length, int bytesPerPixel)
        {
            for (int i = 1; i < length; i++)
            {
                if (i <= bytesPerPixel)
                {
                    row[i] = (byte) (row[i] + (priorRow[i] >> 1));
                }
                else
                {
                    row[i] = (byte) (row[i] + ((priorRow[i] + row[i - bytesPerPixel]) >> 1));
                }
            }
        }

        /// <summary>
        /// Computes the estimate p = left + above - upperLeft in int and returns the neighbour
        /// nearest to it, with ties going to left, then above. Example: left 50, above 60,
        /// upperLeft 40 gives p = 70 and distances 20, 10 and 30, so above (60) is returned.
        /// </summary>
        private byte PaethPredictor(byte left, byte above, byte upperLeft)
        {
            int val = (left + above) - upperLeft;
            int leftDistance = Math.Abs((int) (val - left));
            int aboveDistance = Math.Abs((int) (val - above));
            int upperLeftDistance = Math.Abs((int) (val - upperLeft));
            if ((leftDistance <= aboveDistance) && (leftDistance <= upperLeftDistance))
            {
                return left;
            }
            if (aboveDistance <= upperLeftDistance)
            {
                return above;
            }
            return upperLeft;
        }

        /// <summary>
        /// For the first bytesPerPixel bytes, left and upperLeft are both 0, so p equals above and
        /// the predictor returns above. From then on the predictor uses the restored left byte of
        /// this row and the byte bytesPerPixel before it in the prior row.
        /// </summary>
        private void UnfilterPaeth(byte[] row, byte[] priorRow, int length, byte bytesPerPixel)
        {
            for (int i = 1; i < length; i++)
            {
                byte current = row[i];
                byte above = priorRow[i];
                byte left;
                byte upperLeft;
                if (i > bytesPerPixel)
                {
                    left = row[i - bytesPerPixel];
                    upperLeft = priorRow[i - bytesPerPixel];
                }
                else
                {
                    byte zero = 0;
                    upperLeft = zero;
                    left = zero;
                }
                byte predictor = this.PaethPredictor(left, above, upperLeft);
                row[i] = (byte) (current + predictor);
            }
        }

        /// <summary>
        /// Byte count for width pixels of bitDepth bits, rounded up to a multiple of 4 bytes (32
        /// bits). Depths from 9 to 15 are counted as 16. Example: width 10 at depth 1 is 10 bits,
        /// which rounds to 32 bits, giving 4 bytes; width 5 at depth 24 is 120 bits, which rounds
        /// to 128 bits, giving 16 bytes.
        /// </summary>
        private int RowByteCount(int width, int bitDepth)
        {
            if ((bitDepth > 8) && (bitDepth < 0x10))
            {
                bitDepth = 0x10;
            }
            return (int) ((((width * bitDepth) + 0x1fL) & -32L) >> 3);
        }

        /// <summary>
        /// Copies the bytes after the filter byte two at a time, in unchanged order. UnfilterRow
        /// uses it for 16-bit grayscale.
        /// </summary>
        private static void CopyGrayAlphaSamples(byte[] row, byte[] output, int length)
        {
            int index = 1;
            int target = 0;
            while (index < length)
            {
                output[target++] = row[index];
                output[target++] = row[index + 1];
                index += 2;
            }
        }

        /// <summary>
        /// Repacks four 2-bit samples per input byte into two output bytes, putting each sample in
        /// the low two bits of its own nibble. So output is twice as long as the input data.
        /// Example: 0xE4 holds the samples 3, 2, 1, 0 and becomes 0x32, 0x10.
        /// </summary>
        private static void Expand2BitSamples(byte[] row, byte[] output, int length)
        {
            int target = 0;
            for (int i = 1; i < length; i++)
            {
                byte mask = 0xc0;
                int value = row[i];
                int expanded = 0;
                for (int j = 0; j < 4; j++)
                {
                    expanded |= (value & mask) << ((4 - (j + 1)) * 2);
                    mask = (byte) (mask >> 2);
                }
                output[target++] = (byte) ((expanded & 0xff00) >> 8);
                output[target++] = (byte) (expanded & 0xff);
            }
        }

        /// <summary>
        /// Writes each pixel in B, G, R order, advancing 3 + alphaCount input bytes per pixel. When
        /// alphaCount is 1, the fourth byte is alpha and each channel is blended onto the constant
        /// 0xeb. Example: red 200 at alpha 128 gives 200*128/255 = 100 plus 235 - 235*128/255 =
        /// 118, so 218.
        /// </summary>
        private static void ConvertRgbaToBgr(byte[] row, byte[] output, int length, byte alphaCount)
        {
            byte alpha = 0xff;
            int index = 1;
            int target = 0;
            while (index < length)
            {
                if (alphaCount == 1)
                {
                    alpha = row[index + 3];
                    int value = ((row[index + 2] * alpha) / 0xff) + (0xeb - ((0xeb * alpha) / 0xff));
                    output[target++] = (byte) value;
                    value = ((row[index + 1] * alpha) / 0xff) + (0xeb - ((0xeb * alpha) / 0xff));
                    output[target++] = (byte) value;
                    value = ((row[index] * alpha) / 0xff) + (0xeb - ((0xeb * alpha) / 0xff));
                    output[target++] = (byte) value;
                }
                else
                {
                    output[target++] = row[index + 2];
                    output[target++] = row[index + 1];
                    output[target++] = row[index];
                }
                index += 3 + alphaCount;
            }
        }

        /// <summary>
        /// Blends 8-bit RGBA over a background whose red, green and blue come from PixelsPerUnitX,
        /// PixelsPerUnitY and UnitSpecifier, writing B, G, R: four bytes in, three bytes out. Each
        /// term is truncated on its own, so alpha 255 gives the pixel, alpha 0 gives the
        /// background, and red 200 at alpha 128 over red 0 gives 100.
        /// </summary>
        private static void CompositeRgbaOnKey(byte[] row, byte[] output, int length, ref PhysicalSize background)
        {
            int index = 1;
            int target = 0;
            while (index < length)
            {
                int alpha = row[index + 3];
                output[target++] = (byte) (((row[index + 2] * alpha) / 0xff) + ((background.UnitSpecifier * (0xff - alpha)) / 0xff));
                output[target++] = (byte) (((row[index + 1] * alpha) / 0xff) + ((background.PixelsPerUnitY * (0xff - alpha)) / 0xff));
                output[target++] = (byte) (((row[index] * alpha) / 0xff) + ((background.PixelsPerUnitX * (0xff - alpha)) / 0xff));
                index += 4;
            }
        }

        /// <summary>
        /// Splits 8-bit gray/alpha pairs, putting gray into output[k] and alpha into alpha[k], with
        /// two input bytes per pixel.
        /// </summary>
        private static void SplitSixteenBitSamples(byte[] row, byte[] output, byte[] alpha, int length)
        {
            int index = 1;
            int target = 0;
            while (index < length)
            {
                output[target] = row[index];
                alpha[target] = row[index + 1];
                index += 2;
                target++;
            }
        }

        /// <summary>
        /// Splits 16-bit gray/alpha pixels of four bytes each: the first two bytes go to output and
        /// the next two to alpha, both at index 2k.
        /// </summary>
        private static void SplitRgba16Pairs(byte[] row, byte[] output, byte[] alpha, int length)
        {
            int index = 1;
            int target = 0;
            while (index < length)
            {
                alpha[target] = row[index + 2];
                alpha[target + 1] = row[index + 3];
                output[target] = row[index];
                output[target + 1] = row[index + 1];
                index += 4;
                target += 2;
            }
        }

        /// <summary>
        /// Composites 8-bit gray over the low byte of PixelsPerUnitX as background: (gray*alpha +
        /// (255-alpha)*bg) / 255. Example: gray 200, alpha 64 and background 100 give (12800 +
        /// 19100) / 255 = 125.
        /// </summary>
        private static void CompositeGrayAlphaLow(byte[] row, byte[] output, int length, ref PhysicalSize background)
        {
            int backgroundGray = background.PixelsPerUnitX & 0xff;
            int index = 1;
            int target = 0;
            while (index < length)
            {
                int alpha = row[index + 1];
                int value = ((row[index] * alpha) + ((0xff - alpha) * backgroundGray)) / 0xff;
                output[target] = (byte) value;
                index += 2;
                target++;
            }
        }

        /// <summary>
        /// Uses only the high bytes of the 16-bit gray and alpha values (offsets 0 and 2 of each
        /// four-byte pixel) and the high byte of PixelsPerUnitX as background, so the result is
        /// 8-bit. A gray of 0xC8xx at alpha 0xFFxx gives 0xC8.
        /// </summary>
        private static void CompositeGrayAlphaHigh(byte[] row, byte[] output, int length, ref PhysicalSize background)
        {
            int backgroundGray = background.PixelsPerUnitX >> 8;
            int index = 1;
            int target = 0;
            while (index < length)
            {
                int alpha = row[index + 2];
                int value = ((row[index] * alpha) + ((0xff - alpha) * backgroundGray)) / 0xff;
                output[target] = (byte) value;
                index += 4;
                target++;
            }
        }

        /// <summary>
        /// Keeps the R, G, B order, unlike the compositing helpers, which write B, G, R. Alpha is
        /// collected one byte per pixel.
        /// </summary>
        private static void SplitRgbaToRgbAndAlpha(byte[] row, byte[] output, byte[] alpha, int length)
        {
            int index = 1;
            int target = 0;
            int alphaIndex = 0;
            while (index < length)
            {
                alpha[alphaIndex++] = row[index + 3];
                output[target++] = row[index];
                output[target++] = row[index + 1];
                output[target++] = row[index + 2];
                index += 4;
            }
        }

        /// <summary>
        /// Each 8-byte pixel sends its first six bytes, the three 16-bit channels, unchanged to
        /// output and its last two bytes to alpha.
        /// </summary>
        private static void SplitRgba16ToRgbAndAlpha(byte[] row, byte[] output, byte[] alpha, int length)
        {
            int index = 1;
            int target = 0;
            int alphaIndex = 0;
            while (index < length)
            {
                alpha[alphaIndex++] = row[index + 6];
                alpha[alphaIndex++] = row[index + 7];
                output[target++] = row[index];
                output[target++] = row[index + 1];
                output[target++] = row[index + 2];
                output[target++] = row[index + 3];
                output[target++] = row[index + 4];
                output[target++] = row[index + 5];
                index += 8;
            }
        }

        /// <summary>
        /// Copies six color bytes per pixel and steps 6 + 2*alphaCount bytes, so an alphaCount of 1
        /// skips each 2-byte alpha.
        /// </summary>
        private static void CopyRgbSkipAlpha(byte[] row, byte[] output, int length, byte alphaCount)
        {
            int index = 1;
            int target = 0;
            while (index < length)
            {
                output[target++] = row[index];
                output[target++] = row[index + 1];
                output[target++] = row[index + 2];
                output[target++] = row[index + 3];
                output[target++] = row[index + 4];
                output[target++] = row[index + 5];
                index += 6 + (2 * alphaCount);
            }
        }

        /// <summary>
        /// Reads the high bytes of the 16-bit R, G, B and alpha values (offsets 0, 2, 4 and 6) and
        /// blends them over the high bytes of PixelsPerUnitX, PixelsPerUnitY and UnitSpecifier. It
        /// writes 8-bit B, G, R, three bytes out for every eight bytes in.
        /// </summary>
        private static void CompositeRgb16OnKey(byte[] row, byte[] output, int length, ref PhysicalSize background)
        {
            int[] backgroundColor = new int[] { background.PixelsPerUnitX >> 8, background.PixelsPerUnitY >> 8, background.UnitSpecifier >> 8 };
            int index = 1;
            int target = 0;
            while (index < length)
            {
                int alpha = row[index + 6];
                output[target++] = (byte) (((row[index + 4] * alpha) / 0xff) + ((backgroundColor[2] * (0xff - alpha)) / 0xff));
                output[target++] = (byte) (((row[index + 2] * alpha) / 0xff) + ((backgroundColor[1] * (0xff - alpha)) / 0xff));
                output[target++] = (byte) (((row[index] * alpha) / 0xff) + ((backgroundColor[0] * (0xff - alpha)) / 0xff));
                index += 8;
            }
        }

        /// <summary>
        /// Fills passes[1..7] with the Adam7 sub-image sizes: Red holds the row byte count
        /// including the filter byte (from ComputeRowSize), Green the row count and Blue the pixels
        /// per row. passes[0] is not touched. For a 10×10 image, pass 1 is 2 px by 2 rows and pass
        /// 7 is 10 px by 5 rows. A pass of zero width still gets Red = 1 from the filter byte.
        /// </summary>
        private void ComputeInterlacePasses(ref InterlacePass[] passes, ref HeaderInfo header)
        {
            HeaderInfo pass = new HeaderInfo {
                ColorType = header.ColorType,
                BitDepth = header.BitDepth,
                Width = (short) (header.Width + 7) / 8
            };
            passes[1].Red = (short) this.ComputeRowSize(ref pass);
            passes[1].Green = (short) ((header.Height + 7) / 8);
            passes[1].Blue = (short) pass.Width;
            pass.Width = (short) (header.Width + 3) / 8;
            passes[2].Red = (short) this.ComputeRowSize(ref pass);
            passes[2].Green = passes[1].Green;
            passes[2].Blue = (short) pass.Width;
            pass.Width = (short) (header.Width + 3) / 4;
            passes[3].Red = (short) this.ComputeRowSize(ref pass);
            passes[3].Green = (short) ((header.Height + 3) / 8);
            passes[3].Blue = (short) pass.Width;
            pass.Width = (short) (header.Width + 1) / 4;
            passes[4].Red = (short) this.ComputeRowSize(ref pass);
            passes[4].Green = (short) ((header.Height + 3) / 4);
            passes[4].Blue = (short) pass.Width;
            pass.Width = (short) (header.Width + 1) / 2;
            passes[5].Red = (short) this.ComputeRowSize(ref pass);
            passes[5].Green = (short) ((header.Height + 1) / 4);
            passes[5].Blue = (short) pass.Width;
            pass.Width = (short) (header.Width / 2);
            passes[6].Red = (short) this.ComputeRowSize(ref pass);
            passes[6].Green = (short) ((header.Height + 1) / 2);
            passes[6].Blue = (short) pass.Width;
            pass.Width = (short) header.Width;
            passes[7].Red = (short) this.ComputeRowSize(ref pass);
            passes[7].Green = (short) (header.Height / 2);
            passes[7].Blue = (short) pass.Width;
        }

        /// <summary>
        /// Returns sample sampleIndex from data packed most significant bit first. For depths up to
        /// 8, the left shift moves the sample to the top of the byte, the byte cast drops the bits
        /// above it, and the right shift brings it down. Example: depth 2 and index 5 give byte 1,
        /// shift 2, which is bits 5–4. Wider depths read two bytes with ReadInt16 in DrawAlt order.
        /// </summary>
        private short ReadSample(byte[] data, byte bitDepth, int sampleIndex)
        {
            if (bitDepth <= 8)
            {
                int index = (sampleIndex * bitDepth) >> 3;
                int shift = (sampleIndex * bitDepth) % 8;
                return (byte) ((byte) (data[index] << shift) >> (8 - bitDepth));
            }
            int offset = (sampleIndex * bitDepth) >> 3;
            return EndianConverter.ReadInt16(data, offset, DrawMode.DrawAlt);
        }

        /// <summary>
        /// Clears the target bits, then ORs in value, so value must fit in bitDepth bits or it
        /// spills into neighbouring samples. The index and shift are found as in ReadSample.
        /// </summary>
        private void WriteSample(byte[] data, byte bitDepth, int sampleIndex, short value)
        {
            int index = (sampleIndex * bitDepth) >> 3;
            int shift = (sampleIndex * bitDepth) % 8;
            byte bits = (byte) value;
            if (bitDepth <= 4)
            {
                switch (bitDepth)
                {
                    case 1:
                        // At depth 1 the mask clears bit 7 - shift, and value << (7 - shift) sets
                        // it; shift 3 uses mask 0xef and value << 4.
                        switch (shift)
                        {
                            case 0:
                                data[index] = (byte) (data[index] & 0x7f);
                                break;

                            case 1:
                                data[index] = (byte) (data[index] & 0xbf);
                                break;

                            case 2:
                                data[index] = (byte) (data[index] & 0xdf);
                                break;

                            case 3:
                                data[index] = (byte) (data[index] & 0xef);
                                break;

                            case 4:
                                data[index] = (byte) (data[index] & 0xf7);
                                break;

                            case 5:
                                data[index] = (byte) (data[index] & 0xfb);
                                break;

                            case 6:
                                data[index] = (byte) (data[index] & 0xfd);
                                break;

                            case 7:
                                data[index] = (byte) (data[index] & 0xfe);
                                break;
                        }
                        bits = (byte) (value << (7 - shift));
                        data[index] = (byte) (data[index] | bits);
                        return;

                    case 4:
                        // At depth 4, shift 4 is the low nibble: the high nibble is kept (& 240)
                        // and value is ORed unshifted. Shift 0 keeps the low nibble and ORs value
                        // << 4.
                        if (shift != 0)
                        {
                            data[index] = (byte) (data[index] & 240);
                        }
                        else
                        {
                            data[index] = (byte) (data[index] & 15);
                        }
                        bits = (byte) (value << (bitDepth - shift));
                        data[index] = (byte) (data[index] | bits);
                        return;
                }
            }
            else
            {
                switch (bitDepth)
                {
                    case 8:
                        data[index] = bits;
                        return;

                    case 0x10:
                        // At 16 bits the high byte is stored first: 0x1234 is written as 0x12,
                        // 0x34.
                        data[index + 1] = (byte) value;
                        data[index] = (byte) ((value >> 8) & 0xff);
                        return;
                }
            }
        }

        /// <summary>
        /// Bytes in one filtered row, including its leading filter byte, for the header's width,
        /// depth and color type. Example: grayscale 10 px at depth 1 gives (10 + 7) &gt;&gt; 3 = 2,
        /// plus 1, so 3; TruecolorAlpha 3 px at depth 8 gives 12 + 1 = 13. Any other color type
        /// returns 1.
        /// </summary>
        private int ComputeRowSize(ref HeaderInfo header)
        {
            int size = 0;
            switch (header.ColorType)
            {
                case ColorType.Grayscale:
                    size = ((header.Width * header.BitDepth) + 7) >> 3;
                    break;

                case ColorType.Truecolor:
                    size = ((header.Width * header.BitDepth) * 3) >> 3;
                    break;

                case ColorType.IndexedColor:
                    size = ((header.Width * header.BitDepth) + 7) >> 3;
                    break;

                case ColorType.GrayscaleAlpha:
                    size = ((header.Width * header.BitDepth) >> 3) * 2;
                    break;

                case ColorType.TruecolorAlpha:
                    size = ((header.Width * header.BitDepth) << 2) >> 3;
                    break;
            }
            size++;
            return size;
        }

        /// <summary>
        /// Writes count shorts high byte first; 0x1234 becomes 0x12, 0x34, and -1 becomes 0xFF,
        /// 0xFF through the 0xff masks.
        /// </summary>
        private static void PackSixteenBitSamples(short[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                target[targetOffset++] = (byte) ((source[sourceOffset + i] >> 8) & 0xff);
                target[targetOffset++] = (byte) (source[sourceOffset + i] & 0xff);
            }
        }

        /// <summary>
        /// Writes one row at offset: a 0 filter byte, then the raster row bytes for the color type
        /// and depth. Combinations with no case write only the filter byte. rowLength is used only
        /// by the 4-bit calls, 1-bit rows come from int[] content, and the method returns 0 in
        /// every path.
        /// </summary>
        private static int WriteImageRows(EncodeInfo info, byte[] buffer, int offset, int rowLength, ImGearArrayRef raster)
        {
            buffer[offset++] = 0;
            int sourceIndex = 0;
            switch (info.ColorType)
            {
                case ColorType.Grayscale:
                    switch (info.BitDepth)
                    {
                        case 1:
                            Palettes.D.A((int[]) raster.Content, buffer, offset, (info.Width + 7) >> 3);
                            break;

                        case 4:
                            Palettes.D.A((byte[]) raster.Content, raster.Offset, buffer, offset, rowLength, info.Width, false);
                            break;

                        case 8:
                            Array.Copy((byte[]) raster.Content, raster.Offset + sourceIndex, buffer, offset, info.Width);
                            break;

                        case 0x10:
                            PackSixteenBitSamples((short[]) raster.Content, raster.Offset, buffer, offset, info.Width);
                            break;
                    }
                    break;

                case ColorType.GrayscaleAlpha:
                    switch (info.BitDepth)
                    {
                        case 8:
                            Array.Copy((byte[]) raster.Content, raster.Offset + sourceIndex, buffer, offset, info.Width * 2);
                            break;

                        case 0x10:
                            PackSixteenBitSamples((short[]) raster.Content, raster.Offset, buffer, offset, info.Width * 2);
                            break;
                    }
                    break;

                case ColorType.IndexedColor:
                    switch (info.BitDepth)
                    {
                        case 1:
                            Palettes.D.A((int[]) raster.Content, buffer, offset, (info.Width + 7) >> 3);
                            break;

                        case 4:
                            Palettes.D.A((byte[]) raster.Content, raster.Offset, buffer, offset, rowLength, info.Width, false);
                            break;

                        case 8:
                            Array.Copy((byte[]) raster.Content, raster.Offset + sourceIndex, buffer, offset, info.Width);
                            break;
                    }
                    break;

                case ColorType.Truecolor:
                    switch (info.BitDepth)
                    {
                        case 8:
                            Array.Copy((byte[]) raster.Content, raster.Offset + sourceIndex, buffer, offset, info.Width * 3);
                            break;

                        case 0x10:
                            PackSixteenBitSamples((short[]) raster.Content, raster.Offset, buffer, offset, info.Width * 3);
                            break;
                    }
                    break;

                case ColorType.TruecolorAlpha:
                    switch (info.BitDepth)
                    {
                        case 8:
                            Array.Copy((byte[]) raster.Content, raster.Offset + sourceIndex, buffer, offset, info.Width * 4);
                            break;

                        case 0x10:
                            PackSixteenBitSamples((short[]) raster.Content, raster.Offset, buffer, offset, info.Width * 4);
                            break;
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Copies a single-page PNG from source to destination, replacing its metadata with chunks
        /// built from metadata. Only page 0 is accepted, and the metadata must be in PNG format.
        /// </summary>
        public override void CopyPageMetadata(BinaryStream source, BinaryStream destination, ImGearMetadataHead metadata, int pageNumber)
        {
            if (pageNumber != 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT);
            }
            if (metadata.Format != ImGearMetadataFormats.PNG)
            {
                ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.XN());
            }
            // The byte order is set before the 8-byte signature is skipped, so chunk lengths are
            // read in the same order that is used for writing.
            source.ByteOrder(DrawMode.DrawAlt);
            source.Seek(8L, Compression.a);
            PngLoadOptions options = (PngLoadOptions) this.CreateLoadState();
            ChunkList chunks = new ChunkList();
            HeaderInfo header = default(HeaderInfo);
            try
            {
                byte[] typeBytes = new byte[4];
                string chunkType = null;
                bool headWritten = false;
                do
                {
                    // Each chunk is a 4-byte length, a 4-byte type, its data and a trailing 4-byte
                    // value, which is read and dropped.
                    int length = source.ReadInt32();
                    source.ReadFully(typeBytes, 0, 4);
                    chunkType = ByteStringCodec.A(4, typeBytes, 0);
                    byte[] data;
                    try
                    {
                        data = ReadChunkData(source, length);
                    }
                    catch (OutOfMemoryException exception)
                    {
                        throw new OutOfMemoryException(ResourceStrings.wI() + typeBytes + ResourceStrings.wi(), exception);
                    }
                    source.ReadInt32();
                    // Three chunk types are copied unchanged. Types that match none of the
                    // branches are not copied, including the terminating type, which is rebuilt
                    // after the loop.
                    if ((chunkType == ResourceStrings.om()) || (chunkType == ResourceStrings.op()) || (chunkType == ResourceStrings.oq()))
                    {
                        AppendChunk(chunks, typeBytes, data, data.Length);
                    }
                    else if (chunkType == ResourceStrings.wJ())
                    {
                        // Chunks produced by WriteIccProfileChunk from the metadata are appended
                        // just before this chunk.
                        WriteIccProfileChunk(chunks, metadata, options);
                        AppendChunk(chunks, typeBytes, data, data.Length);
                    }
                    else if (chunkType == ResourceStrings.oM())
                    {
                        // The header chunk is parsed into header. WriteBackgroundChunk below
                        // depends on header.ColorType, which is set only if this chunk comes
                        // earlier in the file.
                        this.CreateHeaderMetadata(ref header, data, length, false);
                        AppendChunk(chunks, typeBytes, data, data.Length);
                    }
                    else if (chunkType == ResourceStrings.wH())
                    {
                        // headWritten makes the metadata-derived chunks appear once, before the
                        // first chunk of this type; later chunks of this type are just copied. The
                        // order of these calls fixes the order of the chunks, and xmpWritten from
                        // TryWriteXmpHeadChunk is passed on to WriteApplicationExtensions.
                        if (!headWritten)
                        {
                            this.WritePhysicalDimensions(chunks, metadata);
                            WriteBackgroundChunk(chunks, metadata, header.ColorType);
                            WriteGamma(chunks, metadata);
                            WriteSrgbIntent(chunks, metadata);
                            WriteChromaticity(chunks, metadata);
                            WriteTextChunks(chunks, metadata);
                            WriteCompressedTextChunks(chunks, metadata, options);
                            WriteInternationalTextFromHead(chunks, metadata, options);
                            bool xmpWritten = TryWriteXmpHeadChunk(chunks, metadata, options);
                            WriteSuggestedPalette(chunks, metadata);
                            WriteTime(chunks, metadata);
                            WriteCalibrationChunk(chunks, metadata);
                            WritePhysicalScale(chunks, metadata);
                            WriteApplicationExtensions(chunks, metadata, xmpWritten);
                            WriteGraphicControlExtension(chunks, metadata);
                            WriteOffsetChunk(chunks, metadata);
                            WriteFractalParameters(chunks, metadata);
                            WriteTextExtensions(chunks, metadata);
                            headWritten = true;
                        }
                        AppendChunk(chunks, typeBytes, data, data.Length);
                    }
                }
                while (chunkType != ResourceStrings.wh());
                // Only after the whole source has been read are the signature, the collected
                // chunks and a newly built end chunk with no data written.
                destination.ByteOrder(DrawMode.DrawAlt);
                destination.Write(PngSignature, 0, PngSignature.GetLength(0));
                foreach (PngChunk chunk in chunks)
                {
                    chunk.Write(destination);
                }
                PngChunk endChunk = default(PngChunk);
                endChunk.Initialize(ByteStringCodec.A(ResourceStrings.wh()), null, 0);
                endChunk.Write(destination);
            }
            catch (EndOfStreamException)
            {
                throw;
            }
        }

        /// <summary>
        /// Encodes one page as PNG. CreateWriter supplies the conversion context, which is disposed
        /// when the using block ends; a null context raises CANT_SAVE_FORMAT.
        /// </summary>
        public override void SavePage(ImGearRasterPage page, BinaryStream stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, LoadParameters codecOptions)
        {
            ImGearRGBQuad[] palette;
            ImGearDIB dib = page.DIB;
            PngLoadOptions options = (PngLoadOptions) codecOptions;
            using (ConversionContext context = this.CreateWriter(page, codecOptions, compression, saveOptions))
            {
                if (context == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.BL(), 14, (int) compression);
                }
                EncodeInfo info = default(EncodeInfo);
                // The DIB's own palette is copied only when the page has a transparency display
                // color, context.IsDisposed is true and the DIB has a palette. Otherwise the
                // context profile's palette is used.
                if (((page.Transparency != null) && (page.Transparency.DisplayColor != null)) && (context.IsDisposed && (dib.Palette != null)))
                {
                    palette = new ImGearRGBQuad[dib.Palette.GetLength(0)];
                    Array.Copy(dib.Palette, 0, palette, 0, dib.Palette.GetLength(0));
                }
                else
                {
                    palette = context.Profile.Palette;
                }
                // Image data is encoded only when WriteImageChunks reports zero errors. Otherwise
                // the method returns after those chunks have already been written to the stream.
                if (this.WriteImageChunks(stream, page, ref info, options, context, dib, palette) == 0)
                {
                    this.EncodeImageData(stream, page, ref info, options, context, dib);
                }
            }
        }

        /// <summary>
        /// Reads length bytes of chunk data. A negative length raises InvalidDataException, and a
        /// length of 0 returns an empty array. The buffer starts at no more than 64 KiB and
        /// doubles, capped at length, only as data actually arrives, so a large declared length
        /// does not allocate everything up front. Example: 200000 grows 65536 → 131072 → 200000.
        /// </summary>
        private static byte[] ReadChunkData(BinaryStream source, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            byte[] data = new byte[Math.Min(length, 0x10000)];
            int filled = 0;
            while (filled < length)
            {
                if (filled == data.Length)
                {
                    Array.Resize(ref data, (int) Math.Min((long) length, (long) data.Length * 2));
                }
                int count = data.Length - filled;
                source.ReadFully(data, filled, count);
                filled += count;
            }
            return data;
        }

        /// <summary>
        /// Writes value high byte first; 0x01020304 becomes 01 02 03 04.
        /// </summary>
        private static void WriteBigEndianInt32(byte[] buffer, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte) ((value >> ((3 - i) * 8)) & 0xff);
            }
        }

        /// <summary>
        /// Builds the header, physical-size and palette chunks into info.Chunks and calls
        /// WriteImage. It then writes the signature and every collected chunk to stream and returns
        /// the summed error count, which SavePage checks before encoding image data.
        /// </summary>
        private int WriteImageChunks(BinaryStream stream, ImGearPage page, ref EncodeInfo info, PngLoadOptions options, ConversionContext context, ImGearDIB dib, ImGearRGBQuad[] palette)
        {
            byte[] header = new byte[13];
            byte[] physical = new byte[9];
            byte[] paletteData = new byte[0x300];
            byte[] headerType = ByteStringCodec.A(ResourceStrings.oM());
            byte[] paletteType = ByteStringCodec.A(ResourceStrings.wJ());
            byte[] physicalType = ByteStringCodec.A(ResourceStrings.ow());
            int errors = 0;
            info.Chunks = new ChunkList();
            info.Width = dib.Width;
            info.Height = dib.Height;
            info.Pass = 0;
            info.Depth = 0;
            info.HasAlpha = false;
            // Maps the context color space to a PNG color type, taking the bit depth from the
            // first channel depth. Any other color space raises CANT_SAVE_FORMAT.
            switch (context.Space.Value)
            {
                case ImGearColorSpaceIDs.Gy:
                    info.ColorType = ColorType.Grayscale;
                    info.BitDepth = context.Depths[0];
                    break;

                case ImGearColorSpaceIDs.GyA:
                    info.ColorType = ColorType.GrayscaleAlpha;
                    info.BitDepth = context.Depths[0];
                    break;

                case ImGearColorSpaceIDs.I:
                    info.ColorType = ColorType.IndexedColor;
                    info.BitDepth = context.Depths[0];
                    break;

                case ImGearColorSpaceIDs.RGB:
                    info.ColorType = ColorType.Truecolor;
                    info.BitDepth = context.Depths[0];
                    break;

                case ImGearColorSpaceIDs.RGBA:
                    info.ColorType = ColorType.TruecolorAlpha;
                    info.BitDepth = context.Depths[0];
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.Xn(), 0, 0);
                    break;
            }
            // The 13-byte header holds width and height high byte first, then bit depth and color
            // type, then info.Pass, info.Depth and the HasAlpha flag, which are all zeroed above,
            // so the last three bytes are 0.
            WriteBigEndianInt32(header, 0, info.Width);
            WriteBigEndianInt32(header, 4, info.Height);
            header[8] = (byte) info.BitDepth;
            header[9] = (byte) info.ColorType;
            header[10] = (byte) info.Pass;
            header[11] = (byte) info.Depth;
            header[12] = (byte) (info.HasAlpha ? 1 : 0);
            errors += AppendChunk(info.Chunks, headerType, header, header.GetLength(0));
            ImGearResolution resolution = (ImGearResolution) dib.ImageResolution;
            int unitsX = 0;
            int unitsY = 0;
            int unitSpecifier = 0;
            // Without absolute units, only the aspect ratio is kept, with Y fixed at 10000 and
            // unit 0. Example: 300/1 by 150/1 gives unitsX = 20000 and unitsY = 10000. Otherwise
            // the resolution is converted to meters, each axis is rounded, and unit 1 is written.
            if (resolution.Units == ImGearResolutionUnits.NO_ABS)
            {
                if ((resolution.XNumerator != 0) && (resolution.YNumerator != 0))
                {
                    double resolutionX = (double) resolution.XNumerator / (double) resolution.XDenominator;
                    double resolutionY = (double) resolution.YNumerator / (double) resolution.YDenominator;
                    unitsX = (int) (((10000.0 * resolutionX) / resolutionY) + 0.5);
                    unitsY = 0x2710;
                }
                else
                {
                    unitsX = 0;
                    unitsY = 0;
                }
                unitSpecifier = 0;
            }
            else
            {
                resolution.ConvertUnits(ImGearResolutionUnits.METERS);
                unitsX = (int) (((double) resolution.XNumerator / (double) resolution.XDenominator) + 0.5);
                unitsY = (int) (((double) resolution.YNumerator / (double) resolution.YDenominator) + 0.5);
                unitSpecifier = 1;
            }
            // The physical-size chunk is omitted when either value is zero or negative, as with
            // the zero numerators above.
            if ((unitsX > 0) && (unitsY > 0))
            {
                WriteBigEndianInt32(physical, 0, unitsX);
                WriteBigEndianInt32(physical, 4, unitsY);
                physical[8] = (byte) unitSpecifier;
                errors += AppendChunk(info.Chunks, physicalType, physical, physical.GetLength(0));
            }
            WriteSignificantBits(info, page, palette);
            if (info.ColorType == ColorType.IndexedColor)
            {
                // Writes exactly 1 << BitDepth entries as R, G, B triplets: a depth of 4 gives 16
                // entries and 48 bytes. Entries beyond the palette's length stay zero from the new
                // array, and 0x300 bytes holds the 256 entries of depth 8.
                int length = 1 << info.BitDepth;
                int count = Math.Min(palette.Length, length);
                paletteData.Initialize();
                for (int i = 0; i < count; i++)
                {
                    paletteData[3 * i] = palette[i].Red;
                    paletteData[(3 * i) + 1] = palette[i].Green;
                    paletteData[(3 * i) + 2] = palette[i].Blue;
                }
                errors += AppendChunk(info.Chunks, paletteType, paletteData, length * 3);
                WritePaletteHistogram(info.Chunks, page);
            }
            // WriteImage runs before anything reaches the stream, so the chunks it adds are
            // written after the header, physical-size and palette chunks.
            errors += WriteImage(info, options, page, context);
            stream.ByteOrder(DrawMode.DrawAlt);
            stream.Write(PngSignature, 0, PngSignature.GetLength(0));
            foreach (PngChunk chunk in info.Chunks)
            {
                chunk.Write(stream);
            }
            return errors;
        }
    }
}
