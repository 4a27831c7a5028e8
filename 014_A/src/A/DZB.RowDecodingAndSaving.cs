/*
 * Decodes PNG rows and writes PNG output for the DZB codec. On the read side, OHB checks a zlib
 * header and starts SVB inflation. PHB then pulls a requested number of inflated bytes, RHB undoes
 * the row filter and repacks the samples by color type and depth, and MHB stores the result in one
 * DIB row. On the save side, EQ settles the settings and palette, PIB builds and writes the
 * signature and the leading chunks, and NEB runs only when PIB reports no errors. IP copies chunks
 * from one PNG stream to another and inserts chunks built from a metadata tree.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ImageGear.Core;
using ImageGear.Formats;

namespace A;

internal partial class DZB : LY
{
    /// <summary>
    /// Stores one decoded row in the DIB at rowIndex, choosing a layout from the first channel
    /// depth and channel count. With alpha, the samples and alpha are interleaved per pixel. For a
    /// three-channel, 8-bit row, pixel k reads samples 3k to 3k+2 and writes slots 4k to 4k+3. The
    /// no-alpha loops run over the whole samples array, so the raster row must hold at least that
    /// many entries.
    /// </summary>
    private static void MHB(ImGearDIB dib, int rowIndex, byte[] samples, byte[] alpha)
    {
        ImGearArrayRef pixelReference = dib.GetRaster(rowIndex);
        int count = samples.GetLength(0);
        bool hasAlpha = alpha != null;
        switch (dib.ChannelDepths[0])
        {
            case 1:
                {
                    // One-bit rows skip the raster reference: the row is unpacked into an int
                    // array and repacked by GDB, then assigned into the bilevel DIB's D table.
                    KBB bilevelDib = (KBB)(object)dib;
                    int[] bits = GDB.O(bilevelDib.Width);
                    GDB.R(samples, 0, bits, bilevelDib.Width);
                    bilevelDib.D[rowIndex] = GDB.P(bits);
                    break;
                }
            case 4:
                {
                    LBB rasterDib = (LBB)(object)dib;
                    if (!hasAlpha)
                    {
                        GDB.EB(samples, 0, (byte[])(object)pixelReference.Content, pixelReference.Offset, rasterDib.Width);
                        break;
                    }
                    // With alpha, the 4-bit samples are first unpacked into one byte per pixel, so
                    // each can be paired with 255 minus its alpha value in two-byte pixels.
                    byte[] unpacked = new byte[rasterDib.Width];
                    GDB.EB(samples, 0, unpacked, 0, rasterDib.Width);
                    for (int i = 0; i < rasterDib.Width; i++)
                    {
                        ((byte[])pixelReference.Content)[pixelReference.Offset + i * 2] = unpacked[i];
                        ((byte[])pixelReference.Content)[pixelReference.Offset + i * 2 + 1] = (byte)(255 - alpha[i]);
                    }
                    break;
                }
            case 8:
                if (dib.ChannelCount > 2)
                {
                    LBB rasterDib = (LBB)(object)dib;
                    if (!hasAlpha)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            ((byte[])pixelReference.Content)[pixelReference.Offset + j] = samples[j];
                        }
                        // After the straight copy, GDB.X is run over the finished raster row, so
                        // it sees the copied samples.
                        GDB.X((byte[])pixelReference.Content, pixelReference.Offset, rasterDib.Width);
                    }
                    else
                    {
                        for (int k = 0; k < rasterDib.Width; k++)
                        {
                            ((byte[])pixelReference.Content)[pixelReference.Offset + k * 4] = samples[k * 3];
                            ((byte[])pixelReference.Content)[pixelReference.Offset + k * 4 + 1] = samples[k * 3 + 1];
                            ((byte[])pixelReference.Content)[pixelReference.Offset + k * 4 + 2] = samples[k * 3 + 2];
                            ((byte[])pixelReference.Content)[pixelReference.Offset + k * 4 + 3] = alpha[k];
                        }
                    }
                }
                else if (!hasAlpha)
                {
                    for (int l = 0; l < count; l++)
                    {
                        ((byte[])pixelReference.Content)[pixelReference.Offset + l] = samples[l];
                    }
                }
                else
                {
                    // Gray plus alpha: pixel m goes to slots 2m and 2m+1.
                    int target = 0;
                    for (int m = 0; m < count; m++)
                    {
                        ((byte[])pixelReference.Content)[pixelReference.Offset + target] = samples[m];
                        ((byte[])pixelReference.Content)[pixelReference.Offset + target + 1] = alpha[m];
                        target += 2;
                    }
                }
                break;
            case 16:
                {
                    // ABB.B is the same value set as BC on the streams in this class. Every 16-bit
                    // sample here is built from two bytes by CBB.C with it.
                    ABB depth = ABB.B;
                    if (dib.ChannelCount > 2)
                    {
                        LBB rasterDib = (LBB)(object)dib;
                        if (!hasAlpha)
                        {
                            int target = 0;
                            // The loop steps two bytes per sample and writes one short per step,
                            // so a 12-byte row gives 6 shorts.
                            for (int i = 0; i < count; i += 2)
                            {
                                ((short[])pixelReference.Content)[pixelReference.Offset + target] = CBB.C(samples, i, depth);
                                target++;
                            }
                        }
                        else
                        {
                            // The color samples advance 6 bytes per pixel and the alpha advances
                            // 2. For pixel n, these become shorts 4n to 4n+3.
                            int alphaOffset = 0;
                            int sampleOffset = 0;
                            for (int n = 0; n < rasterDib.Width; n++)
                            {
                                ((short[])pixelReference.Content)[pixelReference.Offset + n * 4] = CBB.C(samples, sampleOffset, depth);
                                sampleOffset += 2;
                                ((short[])pixelReference.Content)[pixelReference.Offset + n * 4 + 1] = CBB.C(samples, sampleOffset, depth);
                                sampleOffset += 2;
                                ((short[])pixelReference.Content)[pixelReference.Offset + n * 4 + 2] = CBB.C(samples, sampleOffset, depth);
                                sampleOffset += 2;
                                ((short[])pixelReference.Content)[pixelReference.Offset + n * 4 + 3] = CBB.C(alpha, alphaOffset, depth);
                                alphaOffset += 2;
                            }
                        }
                    }
                    else if (!hasAlpha)
                    {
                        for (int x = 0; x < dib.Width; x++)
                        {
                            ((short[])pixelReference.Content)[pixelReference.Offset + x] = CBB.C(samples, x * 2, depth);
                        }
                    }
                    else
                    {
                        for (int x = 0; x < dib.Width; x++)
                        {
                            ((short[])pixelReference.Content)[pixelReference.Offset + x * 2] = CBB.C(samples, x * 2, depth);
                            ((short[])pixelReference.Content)[pixelReference.Offset + x * 2 + 1] = CBB.C(alpha, x * 2, depth);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Read callback that SVB calls for more compressed bytes. CZB is a value type kept boxed in
    /// stream.QB, so the cast gives a copy. The copy must be stored back after N, or the read
    /// position it advanced would be lost.
    /// </summary>
    private static int NHB(ref SVB.RVB stream, byte[] buffer, int offset, long count)
    {
        CZB reader = (CZB)stream.QB;
        int result = (int)reader.N(buffer, offset, count);
        stream.QB = reader;
        return result;
    }

    /// <summary>
    /// Reads the two zlib header bytes and, when they pass, sets up the SVB stream to inflate from
    /// source through NHB. It returns an error count, and zero means the stream is ready. For
    /// example, CMF 0x78 and FLG 0x9C pass: 0x789C is 30876, which is 31 times 996; FLG bit 0x20 is
    /// clear; the low nibble of CMF is 8; and the window bits become 7 + 8 = 15.
    /// </summary>
    private static int OHB(VDB source, ref SVB.RVB stream)
    {
        byte cmf = 0;
        byte flg = 0;
        SVB.FVB windowBits = SVB.FVB.I;
        int errors = 0;
        byte value = 0;
        CZB reader = default(CZB);
        // The reader is opened on source with a 32768-byte buffer, the same size later given to
        // the stream as OB.
        bool opened = reader.J(source, 32768L);
        if (reader.M(ref value))
        {
            cmf = value;
            if (reader.M(ref value))
            {
                flg = value;
                // A set 0x20 bit in FLG is counted as an error, so a header that asks for a preset
                // dictionary is rejected.
                if ((flg & 0x20) != 0)
                {
                    errors++;
                }
                if (errors == 0)
                {
                    // Per the zlib header rule, the two bytes read as a big-endian 16-bit number
                    // must be a multiple of 31.
                    if (((cmf << 8) + flg) % 31 != 0)
                    {
                        errors++;
                    }
                    else
                    {
                        if ((cmf & 0xF) != 8)
                        {
                            errors++;
                        }
                        // The window size exponent is the high nibble of CMF plus 8.
                        windowBits = (SVB.FVB)((short)(cmf >> 4) + 8);
                    }
                }
                if (errors == 0)
                {
                    // The stream is reset before the callback and the reader are attached. The
                    // reader, having already used the two header bytes, is handed over to NHB
                    // through QB so inflation continues right after them.
                    stream.EC();
                    stream.OB = 32768L;
                    stream.RB = NHB;
                    stream.QB = new CZB(ref reader);
                    errors += SVB.Z(ref stream, source, SVB.EVB.B, 0, windowBits, 16384, 0);
                    stream.TB = false;
                }
            }
            else
            {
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
    /// Fills buffer with exactly length inflated bytes and returns the summed error count. When the
    /// stream is not in state EVB.B, OHB sets it up first. Any setup error returns at once, and the
    /// buffer may then be part-filled.
    /// </summary>
    internal static int PHB(VDB source, ref SVB.RVB stream, ref byte[] buffer, int length)
    {
        long available = 0L;
        int errors = 0;
        if (stream.A != SVB.EVB.B)
        {
            errors += OHB(source, ref stream);
            if (errors != 0)
            {
                return errors;
            }
        }
        // KB reports in available how many bytes can be taken now, given the request length.
        errors += SVB.KB(ref stream, length, ref available);
        if (errors != 0)
        {
            return errors;
        }
        int offset;
        // If less is available than asked for, the loop copies what there is, moves offset
        // forward, sets the stream up again if it has left EVB.B, and asks again. The last copy
        // takes only the remainder. For example, with 100 asked for, 60 and then 50 available, it
        // reads 60 bytes, then 40.
        if (available < length)
        {
            offset = 0;
            while (offset + available < length)
            {
                errors += SVB.LB(ref stream, buffer, offset, available);
                offset += (int)available;
                if (stream.A != SVB.EVB.B)
                {
                    errors += OHB(source, ref stream);
                    if (errors != 0)
                    {
                        return errors;
                    }
                }
                errors += SVB.KB(ref stream, length, ref available);
            }
            errors += SVB.LB(ref stream, buffer, offset, length - offset);
        }
        else
        {
            errors += SVB.LB(ref stream, buffer, 0L, length);
        }
        return errors;
    }

    private static void QHB(object state)
    {
    }

    /// <summary>
    /// Turns one raw row into output samples in place. row[0] is the filter type byte and length
    /// counts it, so the sample bytes are row[1] to row[length-1]. First the filter is undone
    /// against previousRow, which must already hold the previous decoded row. Then the bytes are
    /// repacked by color type header.D and depth header.C. separateAlpha selects whether alpha goes
    /// to its own array or is blended over state.G.
    /// </summary>
    private void RHB(byte[] row, byte[] previousRow, byte[] output, byte[] alpha, int length, byte bytesPerPixel, ref SYB state, ref QYB header, bool separateAlpha)
    {
        // Filter types 1 to 4 are Sub, Up, Average and Paeth. Type 0 and any other value leave the
        // bytes as they are.
        switch (row[0])
        {
            case 1:
                SHB(row, length, bytesPerPixel);
                break;
            case 2:
                THB(row, previousRow, length);
                break;
            case 3:
                UHB(row, previousRow, length, bytesPerPixel);
                break;
            case 4:
                WHB(row, previousRow, length, bytesPerPixel);
                break;
        }
        switch (header.D)
        {
            // For YYB.A, 2-bit rows are widened to 4 bits and 16-bit rows are copied in pairs. Any
            // other depth is a straight copy without the filter byte.
            case YYB.A:
                switch (header.C)
                {
                    case 1:
                        for (int i = 1; i < length; i++)
                        {
                            output[i - 1] = row[i];
                        }
                        break;
                    case 2:
                        ZHB(row, output, length);
                        break;
                    case 4:
                        for (int i = 1; i < length; i++)
                        {
                            output[i - 1] = row[i];
                        }
                        break;
                    case 16:
                        YHB(row, output, length);
                        break;
                    default:
                        for (int i = 1; i < length; i++)
                        {
                            output[i - 1] = row[i];
                        }
                        break;
                }
                break;
            case YYB.B:
                {
                    // For YYB.B, only depths 8 and 16 are handled. AIB gets zero alpha bytes, so
                    // it just reverses the three samples of each pixel.
                    byte bitDepth = header.C;
                    if (bitDepth == 8)
                    {
                        AIB(row, output, length, 0);
                    }
                    else if (bitDepth == 16)
                    {
                        IIB(row, output, length, 0);
                    }
                    break;
                }
            case YYB.C:
                {
                    byte bitDepth = header.C;
                    // For YYB.C, 2-bit indexes are widened to 4 bits. Other depths are copied
                    // unchanged.
                    if (bitDepth == 2)
                    {
                        ZHB(row, output, length);
                    }
                    else
                    {
                        Array.Copy(row, 1, output, 0, length - 1);
                    }
                    break;
                }
            case YYB.D:
                switch (header.C)
                {
                    case 8:
                        if (separateAlpha)
                        {
                            CIB(row, output, alpha, length);
                        }
                        else
                        {
                            EIB(row, output, length, ref state.G);
                        }
                        break;
                    case 16:
                        if (separateAlpha)
                        {
                            DIB(row, output, alpha, length);
                        }
                        else
                        {
                            FIB(row, output, length, ref state.G);
                        }
                        break;
                }
                break;
            case YYB.E:
                if (header.C == 8)
                {
                    if (separateAlpha)
                    {
                        GIB(row, output, alpha, length);
                    }
                    else
                    {
                        BIB(row, output, length, ref state.G);
                    }
                }
                else if (header.C == 16)
                {
                    if (separateAlpha)
                    {
                        HIB(row, output, alpha, length);
                    }
                    else
                    {
                        JIB(row, output, length, ref state.G);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Undoes the Sub filter: each byte adds the byte one pixel to its left. It starts at 1 +
    /// bytesPerPixel because the first pixel has no left neighbour and is stored raw. The % 256
    /// gives the same wrap-around as the byte cast.
    /// </summary>
    private void SHB(byte[] row, int length, byte bytesPerPixel)
    {
        for (int i = 1 + bytesPerPixel; i < length; i++)
        {
            row[i] = (byte)((int)(row[i] + row[i - (int)bytesPerPixel]) % 256);
        }
    }

    /// <summary>
    /// Undoes the Up filter by adding the byte at the same index in previousRow. For the first row,
    /// previousRow has to be all zeros.
    /// </summary>
    private void THB(byte[] row, byte[] previousRow, int length)
    {
        for (int i = 1; i < length; i++)
        {
            row[i] = (byte)((int)(row[i] + previousRow[i]) % 256);
        }
    }

    /// <summary>
    /// Undoes the Average filter. The prediction is the floor of the mean of left and above, and
    /// left counts as zero for the first pixel. For example, raw 10 with above 7 and left 20 gives
    /// 10 + 13 = 23.
    /// </summary>
    private void UHB(byte[] row, byte[] previousRow, int length, int bytesPerPixel)
    {
        for (int i = 1; i < length; i++)
        {
            if (i <= bytesPerPixel)
            {
                row[i] = (byte)((int)(row[i] + previousRow[i] / 2) % 256);
            }
            else
            {
                row[i] = (byte)((int)(row[i] + (previousRow[i] + row[i - bytesPerPixel]) / 2) % 256);
            }
        }
    }

    /// <summary>
    /// Paeth predictor: it picks whichever of left, above and upperLeft is closest to left + above
    /// - upperLeft, and ties favour left, then above. For example, left 50, above 60 and upperLeft
    /// 40 give an estimate of 70 and distances 20, 10 and 30, so it returns 60.
    /// </summary>
    private byte VHB(byte left, byte above, byte upperLeft)
    {
        int estimate = left + above - upperLeft;
        int distanceLeft = Math.Abs(estimate - left);
        int distanceAbove = Math.Abs(estimate - above);
        int distanceUpperLeft = Math.Abs(estimate - upperLeft);
        if (distanceLeft <= distanceAbove && distanceLeft <= distanceUpperLeft)
        {
            return left;
        }
        if (distanceAbove <= distanceUpperLeft)
        {
            return above;
        }
        return upperLeft;
    }

    /// <summary>
    /// Undoes the Paeth filter, reading left and upperLeft from bytes already decoded. For the
    /// first pixel both are zero, so VHB returns above.
    /// </summary>
    private void WHB(byte[] row, byte[] previousRow, int length, byte bytesPerPixel)
    {
        for (int i = 1; i < length; i++)
        {
            byte raw = row[i];
            byte above = previousRow[i];
            byte left;
            byte upperLeft;
            if (i > bytesPerPixel)
            {
                left = row[i - bytesPerPixel];
                upperLeft = previousRow[i - bytesPerPixel];
            }
            else
            {
                byte zero = 0;
                upperLeft = zero;
                left = zero;
            }
            byte predictor = VHB(left, above, upperLeft);
            row[i] = (byte)((int)(predictor + raw) % 256);
        }
    }

    /// <summary>
    /// Returns the byte count of a row padded to a 32-bit boundary, with depths 9 to 15 rounded up
    /// to 16. For example, width 10 at 24 bits gives 240 bits, rounded to 256 bits, which is 32
    /// bytes.
    /// </summary>
    private int XHB(int width, int bitCount)
    {
        if (bitCount > 8 && bitCount < 16)
        {
            bitCount = 16;
        }
        // The sum is done in long, and & -32 clears the low five bits, rounding up to a multiple
        // of 32 bits before >> 3 turns bits into bytes.
        return (int)((width * bitCount + 31L & -32) >> 3);
    }

    /// <summary>
    /// Copies 16-bit samples two bytes at a time without the filter byte. It reads source[i + 1],
    /// so length - 1 has to be even.
    /// </summary>
    private static void YHB(byte[] source, byte[] destination, int length)
    {
        int i = 1;
        int target = 0;
        while (i < length)
        {
            destination[target++] = source[i];
            destination[target++] = source[i + 1];
            i += 2;
        }
    }

    /// <summary>
    /// Widens 2-bit samples to 4 bits, each byte in source giving two bytes out. Each 2-bit field
    /// moves to the low two bits of its own nibble, so values stay the same. For example, 0xE4
    /// holds the samples 3, 2, 1 and 0 and becomes 0x32 and 0x10.
    /// </summary>
    private static void ZHB(byte[] source, byte[] destination, int length)
    {
        int target = 0;
        for (int j = 1; j < length; j++)
        {
            byte mask = 192;
            int value = source[j];
            int expanded = 0;
            for (int k = 0; k < 4; k++)
            {
                expanded |= (value & mask) << (4 - (k + 1)) * 2;
                mask = (byte)(mask >> 2);
            }
            destination[target++] = (byte)((expanded & 0xFF00) >> 8);
            destination[target++] = (byte)(expanded & 0xFF);
        }
    }

    /// <summary>
    /// Reverses the order of three 8-bit samples per pixel, skipping the filter byte. With
    /// alphaBytes 1 it steps 4 bytes and blends each sample over a fixed level of 235. At alpha
    /// 128, a sample s becomes s*128/255 + 118.
    /// </summary>
    private static void AIB(byte[] source, byte[] destination, int length, byte alphaBytes)
    {
        byte alphaValue = byte.MaxValue;
        int i = 1;
        int target = 0;
        while (i < length)
        {
            if (alphaBytes == 1)
            {
                alphaValue = source[i + 3];
                int value = source[i + 2] * alphaValue / 255 + (235 - 235 * alphaValue / 255);
                destination[target++] = (byte)value;
                value = source[i + 1] * alphaValue / 255 + (235 - 235 * alphaValue / 255);
                destination[target++] = (byte)value;
                value = source[i] * alphaValue / 255 + (235 - 235 * alphaValue / 255);
                destination[target++] = (byte)value;
            }
            else
            {
                destination[target++] = source[i + 2];
                destination[target++] = source[i + 1];
                destination[target++] = source[i];
            }
            i += 3 + alphaBytes;
        }
    }

    /// <summary>
    /// Blends four-byte pixels over background and writes three bytes in reverse order. The third
    /// output pairs source[i] with background.A. Each term is divided by 255 separately, so results
    /// may come out one below exact rounding. At alpha 255 the pixel 200, 100, 50 becomes 50, 100,
    /// 200.
    /// </summary>
    private static void BIB(byte[] source, byte[] destination, int length, ref RYB background)
    {
        int alphaValue = 255;
        int i = 1;
        int target = 0;
        while (i < length)
        {
            alphaValue = source[i + 3];
            destination[target++] = (byte)(source[i + 2] * alphaValue / 255 + background.C * (255 - alphaValue) / 255);
            destination[target++] = (byte)(source[i + 1] * alphaValue / 255 + background.B * (255 - alphaValue) / 255);
            destination[target++] = (byte)(source[i] * alphaValue / 255 + background.A * (255 - alphaValue) / 255);
            i += 4;
        }
    }

    /// <summary>
    /// Splits 8-bit gray-plus-alpha pairs: the first byte goes to destination and the second to
    /// alpha, at the same pixel index.
    /// </summary>
    private static void CIB(byte[] source, byte[] destination, byte[] alpha, int length)
    {
        int i = 1;
        int target = 0;
        while (i < length)
        {
            destination[target] = source[i];
            alpha[target] = source[i + 1];
            i += 2;
            target++;
        }
    }

    /// <summary>
    /// Splits 16-bit gray-plus-alpha pixels of four bytes: bytes 0 and 1 go to destination and
    /// bytes 2 and 3 go to alpha, two bytes per pixel in each.
    /// </summary>
    private static void DIB(byte[] source, byte[] destination, byte[] alpha, int length)
    {
        int i = 1;
        int target = 0;
        while (i < length)
        {
            alpha[target] = source[i + 2];
            alpha[target + 1] = source[i + 3];
            destination[target] = source[i];
            destination[target + 1] = source[i + 1];
            i += 4;
            target += 2;
        }
    }

    /// <summary>
    /// Blends 8-bit gray-plus-alpha over the low byte of background.A, one output byte per pixel.
    /// For example, gray 200 at alpha 128 over background 0 gives 25600 / 255 = 100.
    /// </summary>
    private static void EIB(byte[] source, byte[] destination, int length, ref RYB background)
    {
        int backgroundValue = background.A & 255;
        int i = 1;
        int target = 0;
        while (i < length)
        {
            int alphaValue = source[i + 1];
            int value = (source[i] * alphaValue + (255 - alphaValue) * backgroundValue) / 255;
            destination[target] = (byte)value;
            i += 2;
            target++;
        }
    }

    /// <summary>
    /// Blends 16-bit gray-plus-alpha into 8-bit gray. Only the first byte of the gray sample and of
    /// the alpha sample is used, and the background is background.A shifted right by 8.
    /// </summary>
    private static void FIB(byte[] source, byte[] destination, int length, ref RYB background)
    {
        int backgroundValue = background.A >> 8;
        int i = 1;
        int target = 0;
        while (i < length)
        {
            int alphaValue = source[i + 2];
            int value = (source[i] * alphaValue + (255 - alphaValue) * backgroundValue) / 255;
            destination[target] = (byte)value;
            i += 4;
            target++;
        }
    }

    /// <summary>
    /// Splits four-byte pixels into three color bytes, which keep their order, and one alpha byte.
    /// </summary>
    private static void GIB(byte[] source, byte[] destination, byte[] alpha, int length)
    {
        int i = 1;
        int target = 0;
        int alphaTarget = 0;
        while (i < length)
        {
            alpha[alphaTarget++] = source[i + 3];
            destination[target++] = source[i];
            destination[target++] = source[i + 1];
            destination[target++] = source[i + 2];
            i += 4;
        }
    }

    /// <summary>
    /// Splits eight-byte pixels into six color bytes and two alpha bytes, with destination and
    /// alpha advancing 6 and 2 bytes per pixel.
    /// </summary>
    private static void HIB(byte[] source, byte[] destination, byte[] alpha, int length)
    {
        int i = 1;
        int target = 0;
        int alphaTarget = 0;
        while (i < length)
        {
            alpha[alphaTarget++] = source[i + 6];
            alpha[alphaTarget++] = source[i + 7];
            destination[target++] = source[i];
            destination[target++] = source[i + 1];
            destination[target++] = source[i + 2];
            destination[target++] = source[i + 3];
            destination[target++] = source[i + 4];
            destination[target++] = source[i + 5];
            i += 8;
        }
    }

    /// <summary>
    /// Copies six color bytes per pixel. With alphaBytes 1 the stride is 8 and the two trailing
    /// bytes are read but not copied.
    /// </summary>
    private static void IIB(byte[] source, byte[] destination, int length, byte alphaBytes)
    {
        int i = 1;
        int target = 0;
        while (i < length)
        {
            if (alphaBytes == 1)
            {
                _ = source[i + 6];
                _ = source[i + 7];
            }
            destination[target++] = source[i];
            destination[target++] = source[i + 1];
            destination[target++] = source[i + 2];
            destination[target++] = source[i + 3];
            destination[target++] = source[i + 4];
            destination[target++] = source[i + 5];
            i += 6 + alphaBytes * 2;
        }
    }

    /// <summary>
    /// Blends 16-bit four-channel pixels into 8-bit, three-byte pixels in reversed channel order.
    /// Only the first byte of each sample and of the alpha is used, and each background value is
    /// shifted right by 8.
    /// </summary>
    private static void JIB(byte[] source, byte[] destination, int length, ref RYB background)
    {
        byte alphaValue = byte.MaxValue;
        int[] backgroundValues = new int[3];
        backgroundValues[0] = background.A >> 8;
        backgroundValues[1] = background.B >> 8;
        backgroundValues[2] = background.C >> 8;
        int i = 1;
        int target = 0;
        while (i < length)
        {
            alphaValue = source[i + 6];
            destination[target++] = (byte)(source[i + 4] * alphaValue / 255 + backgroundValues[2] * (255 - alphaValue) / 255);
            destination[target++] = (byte)(source[i + 2] * alphaValue / 255 + backgroundValues[1] * (255 - alphaValue) / 255);
            destination[target++] = (byte)(source[i] * alphaValue / 255 + backgroundValues[0] * (255 - alphaValue) / 255);
            i += 8;
        }
    }

    /// <summary>
    /// Fills passes 1 to 7 with Adam7 interlace sizes: A is the row byte count, filter byte
    /// included, from NIB; B is the row count; C is the pixel count. passes[0] is not used, so the
    /// array needs at least eight entries. For width 10, the pass widths are 2, 1, 3, 2, 5, 5 and
    /// 10.
    /// </summary>
    private void KIB(ref WYB[] passes, ref QYB header)
    {
        QYB pass = default(QYB);
        pass.D = header.D;
        pass.C = header.C;
        // The int result of the division is stored back into pass.A, so NIB works out each pass's
        // row length from that pass's own width.
        pass.A = (short)(header.A + 7) / 8;
        passes[1].A = (short)NIB(ref pass);
        ref WYB reference = ref passes[1];
        reference.B = (short)((header.B + 7) / 8);
        passes[1].C = (short)pass.A;
        pass.A = (short)(header.A + 3) / 8;
        passes[2].A = (short)NIB(ref pass);
        ref WYB reference2 = ref passes[2];
        reference2.B = passes[1].B;
        passes[2].C = (short)pass.A;
        pass.A = (short)(header.A + 3) / 4;
        passes[3].A = (short)NIB(ref pass);
        passes[3].B = (short)((header.B + 3) / 8);
        passes[3].C = (short)pass.A;
        pass.A = (short)(header.A + 1) / 4;
        passes[4].A = (short)NIB(ref pass);
        ref WYB reference3 = ref passes[4];
        reference3.B = (short)((header.B + 3) / 4);
        passes[4].C = (short)pass.A;
        pass.A = (short)(header.A + 1) / 2;
        passes[5].A = (short)NIB(ref pass);
        passes[5].B = (short)((header.B + 1) / 4);
        passes[5].C = (short)pass.A;
        pass.A = (short)(header.A / 2);
        passes[6].A = (short)NIB(ref pass);
        ref WYB reference4 = ref passes[6];
        reference4.B = (short)((header.B + 1) / 2);
        passes[6].C = (short)pass.A;
        pass.A = (short)header.A;
        passes[7].A = (short)NIB(ref pass);
        ref WYB reference5 = ref passes[7];
        reference5.B = (short)(header.B / 2);
        passes[7].C = (short)pass.A;
    }

    /// <summary>
    /// Reads sample index from a packed row. Up to 8 bits, the byte cast after &lt;&lt; drops
    /// higher bits and &gt;&gt; keeps the top bitCount bits. For 2-bit index 5, it reads byte 1 at
    /// bit offset 2, which gives bits 5 and 4 of that byte. Deeper samples are read by CBB.C at the
    /// byte offset.
    /// </summary>
    private short LIB(byte[] row, byte bitCount, int index)
    {
        if (bitCount <= 8)
        {
            int byteIndex = index * bitCount / 8;
            int bitOffset = index * bitCount % 8;
            return (byte)((byte)(row[byteIndex] << bitOffset) >> 8 - (int)bitCount);
        }
        int sampleIndex = index * bitCount / 8;
        int sampleBitOffset = index * bitCount % 8;
        return CBB.C(row, sampleIndex, ABB.B);
    }

    /// <summary>
    /// Writes a sample into a packed row: the target bits are cleared with a mask, then the sample
    /// is ORed in. For 4-bit index 3, the byte is 1 and the offset 4, so &amp;240 keeps the high
    /// nibble and the sample goes into the low nibble. 16-bit values are stored high byte first.
    /// </summary>
    private void MIB(byte[] row, byte bitCount, int index, short value)
    {
        byte sample = (byte)value;
        int byteIndex = index * bitCount / 8;
        int bitOffset = index * bitCount % 8;
        byte bits;
        switch (bitCount)
        {
            case 1:
                switch (bitOffset)
                {
                    case 0:
                        row[byteIndex] &= 127;
                        break;
                    case 1:
                        row[byteIndex] &= 191;
                        break;
                    case 2:
                        row[byteIndex] &= 223;
                        break;
                    case 3:
                        row[byteIndex] &= 239;
                        break;
                    case 4:
                        row[byteIndex] &= 247;
                        break;
                    case 5:
                        row[byteIndex] &= 251;
                        break;
                    case 6:
                        row[byteIndex] &= 253;
                        break;
                    case 7:
                        row[byteIndex] &= 254;
                        break;
                }
                bits = (byte)(sample << 7 - bitOffset);
                row[byteIndex] |= bits;
                break;
            case 4:
                if (bitOffset == 0)
                {
                    row[byteIndex] &= 15;
                }
                else
                {
                    row[byteIndex] &= 240;
                }
                bits = (byte)(sample << 4 - bitOffset);
                row[byteIndex] |= bits;
                break;
            case 8:
                row[byteIndex] = sample;
                break;
            case 16:
                row[byteIndex + 1] = (byte)value;
                row[byteIndex] = (byte)(value >> 8 & 0xFF);
                break;
        }
    }

    /// <summary>
    /// Returns the byte length of one filtered row: the packed sample bytes for width A and depth
    /// C, plus one for the filter byte. Gray 2-bit at width 10 gives 3 + 1 = 4, and YYB.B 8-bit at
    /// width 10 gives 30 + 1 = 31.
    /// </summary>
    private int NIB(ref QYB header)
    {
        int size = 0;
        switch (header.D)
        {
            case YYB.A:
                size = (header.A * header.C + 7) / 8;
                break;
            case YYB.B:
                size = header.A * header.C * 3 / 8;
                break;
            case YYB.C:
                size = (header.A * header.C + 7) / 8;
                break;
            case YYB.D:
                size = header.A * header.C / 8 * 2;
                break;
            case YYB.E:
                size = header.A * header.C * 4 / 8;
                break;
        }
        return size + 1;
    }

    /// <summary>
    /// Writes each short as high byte, then low byte, so 0x1234 becomes 0x12, 0x34.
    /// </summary>
    private static void GEB(short[] source, int sourceOffset, byte[] destination, int destinationOffset, int count)
    {
        for (int i = 0; i < count; i++)
        {
            destination[destinationOffset++] = (byte)((uint)(source[sourceOffset + i] >> 8) & 0xFFu);
            destination[destinationOffset++] = (byte)(source[sourceOffset + i] & 0xFF);
        }
    }

    /// <summary>
    /// Builds one output row at offset: a filter type 0 byte, then the pixel data copied from the
    /// raster by color type G and depth C. start stays 0, so each copy begins at pixels.Offset.
    /// </summary>
    private static int HEB(VYB header, byte[] row, int offset, int length, ImGearArrayRef pixels)
    {
        row[offset++] = 0;
        int start = 0;
        switch (header.G)
        {
            case YYB.A:
                switch (header.C)
                {
                    case 1:
                        GDB.S((int[])(object)pixels.Content, row, offset, (header.A + 7) / 8);
                        break;
                    case 2:
                        break;
                    case 4:
                        GDB.FB((byte[])(object)pixels.Content, pixels.Offset, row, offset, length, header.A, false);
                        break;
                    case 8:
                        Array.Copy((byte[])(object)pixels.Content, pixels.Offset + start, row, offset, header.A);
                        break;
                    case 16:
                        GEB((short[])(object)pixels.Content, pixels.Offset, row, offset, header.A);
                        break;
                }
                break;
            case YYB.B:
                switch (header.C)
                {
                    case 8:
                        Array.Copy((byte[])(object)pixels.Content, pixels.Offset + start, row, offset, header.A * 3);
                        break;
                    case 16:
                        GEB((short[])(object)pixels.Content, pixels.Offset, row, offset, header.A * 3);
                        break;
                }
                break;
            case YYB.C:
                switch (header.C)
                {
                    case 1:
                        GDB.S((int[])(object)pixels.Content, row, offset, (header.A + 7) / 8);
                        break;
                    case 2:
                        break;
                    case 4:
                        GDB.FB((byte[])(object)pixels.Content, pixels.Offset, row, offset, length, header.A, false);
                        break;
                    case 8:
                        Array.Copy((byte[])(object)pixels.Content, pixels.Offset + start, row, offset, header.A);
                        break;
                }
                break;
            case YYB.D:
                switch (header.C)
                {
                    case 8:
                        Array.Copy((byte[])(object)pixels.Content, pixels.Offset + start, row, offset, header.A * 2);
                        break;
                    case 16:
                        GEB((short[])(object)pixels.Content, pixels.Offset, row, offset, header.A * 2);
                        break;
                }
                break;
            case YYB.E:
                switch (header.C)
                {
                    case 8:
                        Array.Copy((byte[])(object)pixels.Content, pixels.Offset + start, row, offset, header.A * 4);
                        break;
                    case 16:
                        GEB((short[])(object)pixels.Content, pixels.Offset, row, offset, header.A * 4);
                        break;
                }
                break;
        }
        return 0;
    }

    /// <summary>
    /// Copies a PNG from source to destination chunk by chunk and inserts chunks built from
    /// metadata. It throws when options is non-zero or the metadata tree is not PNG. Chunks of
    /// unlisted types are dropped. Chunks of three listed types are copied as they are. A fourth
    /// type runs IJB before its copy. The header chunk is parsed into header before it is copied.
    /// </summary>
    public override void IP(VDB source, VDB destination, ImGearMetadataHead metadata, int options)
    {
        if (options != 0)
        {
            ImGearException.ThrowError(ImGearErrorCodes.FormatOptionError);
        }
        if (((ImGearMetadataNode)metadata).Format != ImGearMetadataFormats.PNG)
        {
            ImGearException.ThrowError(ImGearErrorCodes.MetadataFormatBad, GFC.B(4360));
        }
        source.BC = ABB.B;
        // Chunk reading starts at offset 8, past the 8-byte PNG signature. The destination gets
        // its own signature from DN.
        source.OB(8L, RDB.B);
        BZB formatOptions = (BZB)(object)PP();
        UYB chunks = new UYB();
        QYB header = default(QYB);
        try
        {
            byte[] chunkTypeBytes = new byte[4];
            string chunkType = null;
            bool metadataWritten = false;
            do
            {
                int chunkLength = source.FC();
                source.MB(chunkTypeBytes, 0, 4);
                chunkType = IBB.E(4, chunkTypeBytes, 0);
                byte[] chunkData;
                try
                {
                    chunkData = ReadChunkData(source, chunkLength);
                }
                catch (OutOfMemoryException innerException)
                {
                    throw new OutOfMemoryException(GFC.B(6622) + chunkType + GFC.B(6697), innerException);
                }
                // The stored CRC is read to move past it, and its value is not used further.
                int crc = source.FC();
                if (chunkType == GFC.B(6729) || chunkType == GFC.B(6783) || chunkType == GFC.B(6801))
                {
                    int copied = REB(chunks, chunkTypeBytes, chunkData, chunkData.Length);
                    continue;
                }
                if (chunkType == GFC.B(6720))
                {
                    IJB(chunks, metadata, formatOptions);
                    int copied = REB(chunks, chunkTypeBytes, chunkData, chunkData.Length);
                    continue;
                }
                if (chunkType == GFC.B(6702))
                {
                    ImGearMetadataTree tree = AFB(ref header, chunkData, chunkLength, false);
                    int copied = REB(chunks, chunkTypeBytes, chunkData, chunkData.Length);
                    continue;
                }
                // A continue inside do-while goes to the loop condition. So the chunk type that
                // ends the loop is also skipped there, and a fresh empty one is written after the
                // collected chunks.
                if (chunkType != GFC.B(6604))
                {
                    continue;
                }
                // The metadata chunks are built only once, just before the first chunk of this
                // type, and the chunk itself is still appended each time. FJB gets header.D, so
                // the header chunk must come earlier in the source for it to hold the parsed
                // value.
                if (!metadataWritten)
                {
                    HFB(chunks, metadata);
                    FJB(chunks, metadata, header.D);
                    ZIB(chunks, metadata);
                    AJB(chunks, metadata);
                    YIB(chunks, metadata);
                    UJB(chunks, metadata);
                    WJB(chunks, metadata, formatOptions);
                    FKB(chunks, metadata, formatOptions);
                    bool written = EKB(chunks, metadata, formatOptions);
                    QJB(chunks, metadata);
                    TJB(chunks, metadata);
                    LKB(chunks, metadata);
                    OKB(chunks, metadata);
                    SKB(chunks, metadata, written);
                    WKB(chunks, metadata);
                    ZKB(chunks, metadata);
                    ALB(chunks, metadata);
                    GLB(chunks, metadata);
                    metadataWritten = true;
                }
                int dataCopied = REB(chunks, chunkTypeBytes, chunkData, chunkData.Length);
            }
            while (chunkType != GFC.B(6613));
            destination.BC = ABB.B;
            destination.IB(DN, 0, DN.GetLength(0));
            foreach (TYB item in chunks)
            {
                int result = item.F(destination);
            }
            TYB endChunk = default(TYB);
            endChunk.E(IBB.A(GFC.B(6613)), null, 0);
            endChunk.F(destination);
        }
        catch (EndOfStreamException)
        {
            throw;
        }
    }

    /// <summary>
    /// Saves a raster page as PNG. It gets save settings from GQ, throwing if there are none, and
    /// picks a palette. Then PIB writes the leading chunks, and NEB writes the image data only when
    /// PIB returns zero. The settings are disposed when the method ends.
    /// </summary>
    public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY formatOptions)
    {
        ImGearDIB dib = ((ImGearPage)page).DIB;
        BZB options = (BZB)(object)formatOptions;
        using (XY settings = base.GQ(page, formatOptions, compression, saveOptions))
        {
            if (settings == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.FormatOptionBad, GFC.B(1434), 14, (int)compression);
            }
            VYB info = default(VYB);
            ImGearRGBQuad[] palette;
            // A copy of the DIB's own palette is used only when the page has a transparency
            // display color, settings.D is set and the DIB has a palette. In every other case the
            // palette comes from settings.B.B.
            if (((ImGearPage)page).Transparency != null && ((ImGearPage)page).Transparency.DisplayColor != null && settings.D)
            {
                if (dib.Palette != null)
                {
                    palette = new ImGearRGBQuad[dib.Palette.GetLength(0)];
                    Array.Copy(dib.Palette, 0, palette, 0, dib.Palette.GetLength(0));
                }
                else
                {
                    palette = settings.B.B;
                }
            }
            else
            {
                palette = settings.B.B;
            }
            if (PIB(stream, page, ref info, options, settings, dib, palette) == 0)
            {
                NEB(stream, page, ref info, options, settings, dib);
            }
        }
    }

    /// <summary>
    /// Reads exactly length bytes of chunk data. The buffer starts at no more than 65536 bytes and
    /// doubles, capped at length, each time it fills, so a large declared length is not allocated
    /// all at once before any data arrives. For 200000 bytes the sizes are 65536, 131072 and then
    /// 200000. A length of 0 returns an empty array.
    /// </summary>
    private static byte[] ReadChunkData(VDB source, int length)
    {
        byte[] data = new byte[Math.Min(length, 65536)];
        int read = 0;
        while (read < length)
        {
            if (read == data.Length)
            {
                Array.Resize(ref data, (int)Math.Min((long)length, (long)data.Length * 2));
            }
            int count = data.Length - read;
            source.MB(data, read, count);
            read += count;
        }
        return data;
    }

    /// <summary>
    /// Writes value as four bytes, high byte first, so 0x01020304 becomes 01 02 03 04.
    /// </summary>
    private static void OIB(byte[] buffer, int offset, int value)
    {
        for (int i = 0; i < 4; i++)
        {
            buffer[offset + i] = (byte)(value >> (3 - i) * 8 & 0xFF);
        }
    }

    /// <summary>
    /// Builds the header, resolution and palette chunks in info.H, plus whatever UIB and HLB add.
    /// It then writes the DN signature and every collected chunk to stream and returns the summed
    /// REB and HLB results. Color space and depth come from settings. Compression, filter and
    /// interlace are always 0.
    /// </summary>
    private int PIB(VDB stream, ImGearPage page, ref VYB info, BZB options, XY settings, ImGearDIB dib, ImGearRGBQuad[] palette)
    {
        byte[] headerChunk = new byte[13];
        byte[] resolutionChunk = new byte[9];
        byte[] paletteChunk = new byte[768];
        byte[] headerId = IBB.A(GFC.B(6702));
        byte[] paletteId = IBB.A(GFC.B(6720));
        byte[] resolutionId = IBB.A(GFC.B(6711));
        int result = 0;
        info.H = new UYB();
        info.A = dib.Width;
        info.B = dib.Height;
        _ = dib.BitDepth;
        info.D = 0;
        info.E = 0;
        info.F = false;
        // Each supported color space is paired with a YYB value and the first channel depth from
        // settings. Any other color space throws.
        switch (settings.A.Value)
        {
            case ImGearColorSpaceIDs.I:
                info.G = YYB.A;
                info.C = settings.C[0];
                break;
            case ImGearColorSpaceIDs.I | ImGearColorSpaceIDs.A:
                info.G = YYB.D;
                info.C = settings.C[0];
                break;
            case ImGearColorSpaceIDs.Indexed:
                info.G = YYB.C;
                info.C = settings.C[0];
                break;
            case ImGearColorSpaceIDs.RGB:
                info.G = YYB.B;
                info.C = settings.C[0];
                break;
            case ImGearColorSpaceIDs.RGB | ImGearColorSpaceIDs.A:
                info.G = YYB.E;
                info.C = settings.C[0];
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.FormatOptionBad, GFC.B(5595), 0, 0);
                break;
        }
        // The 13-byte header holds width and height as big-endian 32-bit values, then depth, color
        // type, compression, filter and interlace, one byte each.
        OIB(headerChunk, 0, info.A);
        OIB(headerChunk, 4, info.B);
        headerChunk[8] = (byte)info.C;
        headerChunk[9] = (byte)info.G;
        headerChunk[10] = (byte)info.D;
        headerChunk[11] = (byte)info.E;
        headerChunk[12] = (byte)(info.F ? 1 : 0);
        result += REB(info.H, headerId, headerChunk, headerChunk.GetLength(0));
        ImGearResolution resolution = (ImGearResolution)(object)dib.ImageResolution;
        int xDensity;
        int yDensity;
        int unit;
        // Without absolute units only the aspect ratio is kept: y is fixed at 10000 and x is
        // scaled to match, with unit 0. For example, x 2/1 and y 1/1 give 20000 and 10000.
        // Otherwise both values are converted to meters and rounded, with unit 1.
        if (resolution.Units == ImGearResolutionUnits.NO_ABS)
        {
            if (resolution.XNumerator == 0 || resolution.YNumerator == 0)
            {
                xDensity = 0;
                yDensity = 0;
            }
            else
            {
                double xResolution = (double)resolution.XNumerator / (double)resolution.XDenominator;
                double yResolution = (double)resolution.YNumerator / (double)resolution.YDenominator;
                xDensity = (int)(10000.0 * xResolution / yResolution + 0.5);
                yDensity = 10000;
            }
            unit = 0;
        }
        else
        {
            resolution.ConvertUnits(ImGearResolutionUnits.METERS);
            xDensity = (int)((double)resolution.XNumerator / (double)resolution.XDenominator + 0.5);
            yDensity = (int)((double)resolution.YNumerator / (double)resolution.YDenominator + 0.5);
            unit = 1;
        }
        // The resolution chunk is added only when both densities are positive, so a zero or
        // missing numerator leaves it out.
        if (xDensity > 0 && yDensity > 0)
        {
            OIB(resolutionChunk, 0, xDensity);
            OIB(resolutionChunk, 4, yDensity);
            resolutionChunk[8] = (byte)unit;
            result += REB(info.H, resolutionId, resolutionChunk, resolutionChunk.GetLength(0));
        }
        XIB(info, page, palette);
        if (info.G == YYB.C)
        {
            // The palette chunk has 1 << depth entries of three bytes. If the source palette is
            // shorter, the new array's zero bytes fill the rest. At depth 4 it holds 16 entries in
            // 48 bytes. The 768-byte buffer holds 256 entries, so depth can be at most 8.
            int paletteSize = 1 << info.C;
            int colorCount = Math.Min(palette.Length, paletteSize);
            paletteChunk.Initialize();
            for (int i = 0; i < colorCount; i++)
            {
                paletteChunk[3 * i] = palette[i].Red;
                paletteChunk[3 * i + 1] = palette[i].Green;
                paletteChunk[3 * i + 2] = palette[i].Blue;
            }
            result += REB(info.H, paletteId, paletteChunk, paletteSize * 3);
            UIB(info.H, page);
        }
        result += HLB(info, options, page, settings);
        // All chunks collected in info.H are written only after the DN signature, which is why
        // chunk building and stream writing are kept separate here.
        stream.BC = ABB.B;
        stream.IB(DN, 0, DN.GetLength(0));
        foreach (TYB item in info.H)
        {
            int written = item.F(stream);
        }
        return result;
    }
}
