/*
 * Sizes sample buffers for strips and rows, reads strip entries through an NCC reader, and moves
 * decoded samples between buffers and ImGearDIB rows: inverting samples, undoing horizontal
 * differencing when header.OJ is BCC.B, then copying or expanding by bit depth. The reverse
 * helpers pull one channel or a run of pixels out of a DIB row into a target array, packing 12-bit
 * samples and complementing values when header.VJ is set. UP turns an HCC header into an
 * ImGearRasterPage. It picks a color space from the sample count, the extra samples in header.IJ
 * and the photometric interpretation, then sets resolution, orientation, an optional ICC profile
 * and extra-channel descriptions. FNB builds those channel descriptions from 14-byte records,
 * using DNB for one color code and ImGearColorBooks for spot colors. Most sample helpers branch on
 * header.JE[0] compared with dib.BitsPerChannel.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    internal partial class SCC : LY
    {
        /// <summary>
        /// Returns true only when the value from DC at offset, cast to ushort, equals 65496
        /// (0xFFD8). The GB value is saved first and passed back to OB before returning, so the
        /// check ends at the position it started from.
        /// </summary>
        internal static bool NMB(VDB stream, int offset)
        {
            bool isJpeg = false;
            long position = stream.GB;
            stream.OB((long)offset, RDB.A);
            if ((ushort)stream.DC() == 65496)
            {
                isJpeg = true;
            }
            stream.OB(position, RDB.A);
            return isJpeg;
        }

        /// <summary>
        /// Sizes a buffer for count items. storedBits / sampleBits is integer division, so 16 and 4
        /// give 4, and that ratio goes to HCB.F with count. For interleaved data (planar false) the
        /// result is then multiplied by samplesPerPixel, so the caller gets one element slot per
        /// sample.
        /// </summary>
        internal static int OMB(int storedBits, int count, int sampleBits, int samplesPerPixel, bool planar)
        {
            // 12-bit samples cannot be sized here and are rejected.
            if (sampleBits == 12)
            {
                ImGearException.ThrowError(ImGearErrorCodes.NotSupported, GFC.B(29676));
            }
            int size = HCB.F(count, storedBits / sampleBits);
            if (!planar)
            {
                size *= samplesPerPixel;
            }
            return size;
        }

        /// <summary>
        /// Sizes one row of width pixels. For 12-bit samples the packed byte count is computed
        /// directly and rounded up, and planar is ignored: width 5 with 3 samples is 5*12*3 = 180
        /// bits, and (180+7)/8 = 23 bytes. Any other depth follows OMB's rule with width in place
        /// of count.
        /// </summary>
        internal static int PMB(int storedBits, int width, int sampleBits, int samplesPerPixel, bool planar)
        {
            int size;
            if (sampleBits == 12)
            {
                size = (width * sampleBits * samplesPerPixel + 7) / 8;
            }
            else
            {
                size = HCB.F(width, storedBits / sampleBits);
                if (!planar)
                {
                    size *= samplesPerPixel;
                }
            }
            return size;
        }

        /// <summary>
        /// Allocates a row or strip buffer whose element type follows the width DBB.G returns for
        /// DBB.M(info.C): bytes for 8 bits or any 12-bit sample, ints for 32, shorts otherwise. A
        /// count of zero sizes one row of dib.Width through PMB; any other count goes through OMB,
        /// which throws for 12-bit samples.
        /// </summary>
        internal static Array QMB(XY info, ImGearDIB dib, int count, int sampleBits, int samplesPerPixel, bool planar)
        {
            int size;
            int bits = DBB.G(DBB.M(info.C));
            if (count == 0)
            {
                size = SCC.PMB(bits, dib.Width, sampleBits, samplesPerPixel, planar);
            }
            else
            {
                size = SCC.OMB(bits, count, sampleBits, samplesPerPixel, planar);
            }
            Array buffer = null;
            // 12-bit samples get a byte array because PMB sized them as packed bytes, not as one
            // element per sample.
            if (bits == 8 || sampleBits == 12)
            {
                buffer = new byte[size];
            }
            else if (bits == 32)
            {
                buffer = new int[size];
            }
            else
            {
                buffer = new short[size];
            }
            return buffer;
        }

        /// <summary>
        /// Same allocation rule as QMB, except that the stored width comes from dib.BitsPerChannel
        /// rather than from the info descriptor.
        /// </summary>
        internal static Array RMB(ImGearDIB dib, int count, int sampleBits, int samplesPerPixel, bool planar)
        {
            int size;
            if (count == 0)
            {
                size = SCC.PMB(dib.BitsPerChannel, dib.Width, sampleBits, samplesPerPixel, planar);
            }
            else
            {
                size = SCC.OMB(dib.BitsPerChannel, count, sampleBits, samplesPerPixel, planar);
            }
            Array buffer = null;
            if (dib.BitsPerChannel == 8 || sampleBits == 12)
            {
                buffer = new byte[size];
            }
            else if (dib.BitsPerChannel == 32)
            {
                buffer = new int[size];
            }
            else
            {
                buffer = new short[size];
            }
            return buffer;
        }

        /// <summary>
        /// Walks header.XG in order. Each positive entry is handed to OB as a position, then
        /// reader.X is called with the running row and plane, and its return value becomes the next
        /// row. Entries of zero or less are skipped and leave row and plane unchanged.
        /// </summary>
        private static void SMB(ImGearDIB dib, VDB stream, HCC header, NCC reader)
        {
            int stripCount = header.XG.Length;
            bool separatePlanes = header.FJ == VBC.A;
            int row = 0;
            int plane = 0;
            for (int i = 0; i < stripCount; i++)
            {
                if (header.XG[i] > 0)
                {
                    stream.OB((long)header.XG[i], RDB.A);
                    row = reader.X(stream, row, plane);
                    // Only when header.FJ equals VBC.A does reaching dib.Height roll over to the
                    // next plane, with Height 100 moving row 100 to plane 1, row 0. Otherwise
                    // plane stays 0 and row keeps growing across all entries.
                    if (separatePlanes && row == dib.Height)
                    {
                        plane++;
                        row = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Post-processes count decoded bytes at offset in place, then stores them into DIB row
        /// row. The order matters: inversion runs before the differencing sum, and swapping them
        /// changes the bytes. For 1 then 2, inverting first gives 254+253, which wraps to 251,
        /// while summing first gives 3, which inverts to 252.
        /// </summary>
        internal static void TMB(HCC header, ImGearDIB dib, byte[] buffer, int offset, int count, int row, ABB order)
        {
            byte[] samples = buffer;
            if (header.BJ == ImGearPhotoInterpretations.WhiteIsZero)
            {
                for (int i = 0; i < count; i++)
                {
                    // XOR with 255 flips each 8-bit sample, so 0 becomes 255 and 200 becomes 55.
                    samples[offset + i] = (byte)(samples[offset + i] ^ 255);
                }
            }
            int samplesPerPixel = header.AJ;
            if (header.OJ == BCC.B)
            {
                // Starting at the second pixel, each sample gets the same channel of the previous,
                // already restored pixel added, so a running sum rebuilds absolute values. The
                // signed-byte sum wraps modulo 256: 250 followed by a difference of 10 gives 4.
                for (int i = samplesPerPixel; i < count; i += samplesPerPixel)
                {
                    for (int j = 0; j < samplesPerPixel; j++)
                    {
                        samples[offset + i + j] = (byte)((sbyte)samples[offset + i + j] + (sbyte)samples[offset + i + j - samplesPerPixel]);
                    }
                }
            }
            ImGearArrayRef raster = dib.GetRaster(row);
            if (header.BJ == ImGearPhotoInterpretations.CIELab)
            {
                // CIELab samples are passed to GDB.NB with the sample count, the DIB's channel
                // depths and header.E before any copy. The call takes buffer, so it sees the
                // already inverted and summed values.
                GDB.NB(samplesPerPixel, dib.ChannelDepths, header.E, buffer, offset);
            }
            // Matching depths copy count elements straight into the raster and return. Otherwise
            // the first depth in header.JE selects a GDB routine for 2, 4 or 12 bits, each given
            // dib.Width * dib.ChannelCount values. Any other depth leaves the raster untouched.
            if (dib.BitsPerChannel == header.JE[0])
            {
                Array.Copy(buffer, offset, raster.Content, raster.Offset, count);
                return;
            }
            if (header.JE[0] == 2)
            {
                GDB.DB(buffer, offset, (byte[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
                return;
            }
            if (header.JE[0] == 4)
            {
                GDB.EB(buffer, offset, (byte[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
                return;
            }
            if (header.JE[0] == 12)
            {
                // The 12-bit branch writes into the raster as short[], so the DIB row must hold
                // 16-bit elements.
                GDB.BB(buffer, offset, (short[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
            }
        }

        /// <summary>
        /// Int overload of the same steps. It has no CIELab or depth-expansion branch, so the
        /// raster receives the samples only when dib.BitsPerChannel equals header.JE[0].
        /// </summary>
        internal static void TMB(HCC header, ImGearDIB dib, int[] buffer, int offset, int count, int row, ABB order)
        {
            if (header.BJ == ImGearPhotoInterpretations.WhiteIsZero)
            {
                for (int i = 0; i < count; i++)
                {
                    // XOR with 255 flips only the low eight bits of each value, and the result
                    // passes through a short cast before being stored.
                    buffer[offset + i] = (short)(buffer[offset + i] ^ 255);
                }
            }
            int samplesPerPixel = header.AJ;
            if (header.OJ == BCC.B)
            {
                for (int i = samplesPerPixel; i < count; i += samplesPerPixel)
                {
                    for (int j = 0; j < samplesPerPixel; j++)
                    {
                        // Each sum passes through a short cast before being stored back, so it
                        // wraps at 16 bits rather than 32.
                        buffer[offset + i + j] = (short)(buffer[offset + i + j] + buffer[offset + i + j - samplesPerPixel]);
                    }
                }
            }
            ImGearArrayRef raster = dib.GetRaster(row);
            if (dib.BitsPerChannel == header.JE[0])
            {
                Array.Copy(buffer, offset, raster.Content, raster.Offset, count);
            }
        }

        /// <summary>
        /// Short overload for 16-bit element buffers. It keeps the CIELab call to GDB.NB but has no
        /// expansion branch, so the row is filled only when the depths match.
        /// </summary>
        internal static void TMB(HCC header, ImGearDIB dib, short[] buffer, int offset, int count, int row, ABB order)
        {
            if (header.BJ == ImGearPhotoInterpretations.WhiteIsZero)
            {
                for (int i = 0; i < count; i++)
                {
                    // As in the other overloads, XOR with 255 changes only the low eight bits of
                    // each 16-bit value.
                    buffer[offset + i] = (short)(buffer[offset + i] ^ 255);
                }
            }
            int samplesPerPixel = header.AJ;
            if (header.OJ == BCC.B)
            {
                for (int i = samplesPerPixel; i < count; i += samplesPerPixel)
                {
                    for (int j = 0; j < samplesPerPixel; j++)
                    {
                        buffer[offset + i + j] = (short)(buffer[offset + i + j] + buffer[offset + i + j - samplesPerPixel]);
                    }
                }
            }
            ImGearArrayRef raster = dib.GetRaster(row);
            if (header.BJ == ImGearPhotoInterpretations.CIELab)
            {
                GDB.NB(samplesPerPixel, dib.ChannelDepths, header.E, buffer, offset);
            }
            if (dib.BitsPerChannel == header.JE[0])
            {
                Array.Copy(buffer, offset, raster.Content, raster.Offset, count);
            }
        }

        /// <summary>
        /// Replicates one channel of interleaved source pixels across every channel of the matching
        /// target pixel. For pixel i, source index i*channelCount+channel feeds target indices
        /// i*channelCount to i*channelCount+channelCount-1. With channelCount 3 and channel 1,
        /// source (10,20,30) becomes target (20,20,20). The target needs pixelCount*channelCount
        /// elements past targetOffset.
        /// </summary>
        internal static void UMB(byte[] source, int sourceOffset, byte[] target, int targetOffset, int pixelCount, int channel, int channelCount)
        {
            for (int i = 0; i < pixelCount; i++)
            {
                for (int j = 0; j < channelCount; j++)
                {
                    target[targetOffset + i * channelCount + j] = source[sourceOffset + i * channelCount + channel];
                }
            }
        }

        /// <summary>
        /// Extracts one channel of count pixels, starting at pixel start of DIB row row, into
        /// target. The source span comes from header.RJ.L, and header.RJ.C.Length is the interleave
        /// step. Source indices run channel, channel+step and so on below count*step, and copying
        /// stops once target is full.
        /// </summary>
        internal static void VMB(HCC header, ImGearDIB dib, Array target, int row, ABB order, int start, int count, int channel)
        {
            ImGearArrayRef source = header.RJ.L(dib, row, start, count, header.RJ);
            int step = header.RJ.C.Length;
            int end = count * step;

            if (dib.BitsPerChannel == header.JE[0])
            {
                // Equal depths copy one element per pixel with Array.Copy, so the source and
                // target element types must be compatible or the copy throws.
                for (int i = channel, j = 0; i < end && j < target.Length; i += step, j++)
                {
                    Array.Copy(source.Content, source.Offset + i, target, j, 1);
                }
            }
            else if (header.JE[0] == 12)
            {
                // 12-bit samples are packed two into three bytes. The first sample writes its high
                // 8 bits and leaves its low 4 bits in the top of the next byte, where j stays. The
                // second adds its top 4 bits to that byte and writes its low 8. Samples 0xABC then
                // 0x123 give bytes AB, C1, 23.
                bool highPart = true;
                int j = 0;
                for (int i = channel; i < end && j < target.Length; i += step)
                {
                    short sample = ((short[])source.Content)[source.Offset + i];
                    byte[] bytes = (byte[])target;
                    if (highPart)
                    {
                        bytes[j++] = (byte)(sample >> 4);
                        bytes[j] = (byte)(sample << 4);
                    }
                    else
                    {
                        bytes[j++] += (byte)(sample >> 8 & 15);
                        bytes[j++] = (byte)sample;
                    }
                    highPart = !highPart;
                }
            }
        }

        /// <summary>
        /// Bitwise-complements every element in place, choosing byte or short handling from the
        /// runtime type of element 0. Arrays of other element types are left unchanged, and values
        /// must hold at least one element because GetValue(0) is read first. Byte 0x0F becomes
        /// 0xF0, and short 0 becomes -1.
        /// </summary>
        internal static void WMB(Array values)
        {
            if (values.GetValue(0) is byte)
            {
                byte[] bytes = (byte[])values;
                for (int i = 0; i < values.Length; i++)
                {
                    bytes[i] = (byte)~bytes[i];
                }
                return;
            }
            if (values.GetValue(0) is short)
            {
                short[] shorts = (short[])values;
                for (int i = 0; i < values.Length; i++)
                {
                    shorts[i] = (short)~shorts[i];
                }
            }
        }

        /// <summary>
        /// Copies count pixels of DIB row row, from pixel start, into target. The copy length is
        /// count times header.RJ.C.Length, capped at target.Length, so 100 pixels of 3 channels
        /// into a 250-element target copies 250.
        /// </summary>
        internal static void XMB(HCC header, ImGearDIB dib, Array target, int row, ABB order, int start, int count)
        {
            ImGearArrayRef source = header.RJ.L(dib, row, start, count, header.RJ);
            int length = Math.Min(count * header.RJ.C.Length, target.Length);
            if (DBB.G(header.RJ.C) == header.JE[0])
            {
                Array.Copy(source.Content, source.Offset, target, 0, length);
                if (header.BJ == ImGearPhotoInterpretations.CIELab)
                {
                    // A first header.RJ.C entry below 9 routes to the byte[] overload of GDB.MB
                    // and anything larger to the short[] one, so target must have the matching
                    // element type or the cast throws.
                    if (header.RJ.C[0] < 9)
                    {
                        GDB.MB(header.RJ.C.Length, header.RJ.C, count, (byte[])target, 0);
                    }
                    else
                    {
                        GDB.MB(header.RJ.C.Length, header.RJ.C, count, (short[])target, 0);
                    }
                }
            }
            else if (header.JE[0] == 4)
            {
                // 4-bit and 12-bit depths go through GDB routines that receive the whole target
                // length. Any other mismatched depth copies nothing, leaving target as the caller
                // passed it.
                GDB.FB((byte[])source.Content, source.Offset, (byte[])target, target.Length, count);
            }
            else if (header.JE[0] == 12)
            {
                GDB.CB((short[])source.Content, source.Offset, (byte[])target, target.Length, count * header.RJ.C.Length);
            }
            // When header.VJ is set, WMB complements the whole target after whichever branch ran,
            // including the case where no branch wrote anything.
            if (header.VJ)
            {
                SCC.WMB(target);
            }
        }

        /// <summary>
        /// Scatters count 16-bit samples of one plane into channel channel of DIB row row.
        /// Differencing runs between neighbouring elements (i-1) because a plane holds one sample
        /// per pixel. The destination starts at raster.Offset + channel and steps by header.AJ. It
        /// stops at the value ((LBB)dib).X() returns or at the buffer end, whichever comes first.
        /// </summary>
        internal static void YMB(HCC header, ImGearDIB dib, short[] buffer, int offset, int count, int row, ABB order, int channel)
        {
            if (header.OJ == BCC.B)
            {
                for (int i = 1; i < count; i++)
                {
                    buffer[offset + i] = (short)(buffer[offset + i] + buffer[offset + i - 1]);
                }
            }
            ImGearArrayRef raster = dib.GetRaster(row);
            short[] destination = (short[])raster.Content;
            int position = raster.Offset + channel;
            int step = header.AJ;
            // The cast requires dib to be an LBB at runtime and throws otherwise.
            int rowLength = ((LBB)(object)dib).X();
            // end caps reads at buffer.Length even when offset + count runs past it.
            int end = Math.Min(buffer.Length, offset + count);
            if (header.JE[0] == 16)
            {
                for (int i = 0, j = offset; i < rowLength && j < end; i += step, j++)
                {
                    destination[position + i] = buffer[j];
                }
            }
            else
            {
                // Any first-channel depth other than 16 throws InvalidBitDepth for this overload.
                ImGearException.ThrowError(ImGearErrorCodes.InvalidBitDepth, GFC.B(29797));
            }
        }

        /// <summary>
        /// Byte overload of the plane scatter, handling 8, 4 and 1 bit samples. Its differencing
        /// wraps modulo 256 through signed-byte addition; any other depth writes nothing and does
        /// not throw.
        /// </summary>
        internal static void YMB(HCC header, ImGearDIB dib, byte[] buffer, int offset, int count, int row, ABB order, int channel)
        {
            if (header.OJ == BCC.B)
            {
                for (int i = 1; i < count; i++)
                {
                    buffer[offset + i] = (byte)((sbyte)buffer[offset + i] + (sbyte)buffer[offset + i - 1]);
                }
            }
            ImGearArrayRef raster = dib.GetRaster(row);
            byte[] destination = (byte[])raster.Content;
            int position = raster.Offset + channel;
            int step = header.AJ;
            int rowLength = ((LBB)(object)dib).X();
            int end = Math.Min(buffer.Length, offset + count);
            if (header.JE[0] == 8)
            {
                for (int i = 0, j = offset; i < rowLength && j < end; i += step, j++)
                {
                    destination[position + i] = buffer[j];
                }
            }
            else if (header.JE[0] == 4)
            {
                // After CBB.O is called with the source byte, pair and order, pair[0] goes to
                // pixel i and pair[1] to the next pixel of the channel at i+step. The second write
                // is skipped when it would fall at or past rowLength, as for the last pixel of an
                // odd-width row.
                byte[] pair = new byte[2];
                for (int i = 0, j = offset; i < rowLength && j < end; i += step * 2, j++)
                {
                    CBB.O((short)buffer[j], pair, 0, order);
                    destination[position + i] = pair[0];
                    if (i + step < rowLength)
                    {
                        destination[position + i + step] = pair[1];
                    }
                }
            }
            else if (header.JE[0] == 1)
            {
                // Each source byte yields eight pixels, most significant bit first, each stored as
                // 0 or 1, so 0xA0 gives 1,0,1,0,0,0,0,0. i advances by step for every bit, and the
                // inner guard drops bits that would land past rowLength or the destination array.
                for (int i = 0, j = offset; i < rowLength && j < end; j++)
                {
                    byte packed = buffer[j];
                    byte sample = 0;
                    for (int bit = 7; bit >= 0; bit--)
                    {
                        sample = (byte)(packed >> bit & 1);
                        if (i < rowLength && j < end && position + i < destination.Length)
                        {
                            destination[position + i] = sample;
                        }
                        i += step;
                    }
                }
            }
        }

        /// <summary>
        /// Processes the whole buffer from index 0.
        /// </summary>
        internal static void YMB(HCC header, ImGearDIB dib, byte[] buffer, int row, ABB order, int channel)
        {
            SCC.YMB(header, dib, buffer, 0, buffer.Length, row, order, channel);
        }

        /// <summary>
        /// Prepares count bytes at offset in place. WhiteIsZero data is inverted first. Then, only
        /// for uncompressed data with header.VI equal to YBC.B and header.GJ false, each byte value
        /// is used as an index into IZ.A and replaced by that entry, so the lookup sees the
        /// inverted values.
        /// </summary>
        internal static void ZMB(HCC header, byte[] buffer, int offset, int count)
        {
            if (header.BJ == ImGearPhotoInterpretations.WhiteIsZero)
            {
                for (int i = 0; i < count; i++)
                {
                    buffer[offset + i] = (byte)(buffer[offset + i] ^ 255);
                }
            }
            if (header.RG == ImGearTIFFCompression.Uncompressed && header.VI == YBC.B && !header.GJ)
            {
                for (int i = 0; i < count; i++)
                {
                    buffer[offset + i] = IZ.A[(int)buffer[offset + i]];
                }
            }
        }

        /// <summary>
        /// Whole-buffer variant of ZMB. Here inversion is keyed on header.VJ rather than the
        /// photometric interpretation, and the IZ.A lookup has no header.GJ condition.
        /// </summary>
        internal static void ANB(HCC header, ImGearDIB dib, byte[] buffer, int row, ABB order)
        {
            if (header.VJ)
            {
                int length = buffer.GetLength(0);
                for (int i = 0; i < length; i++)
                {
                    buffer[i] = (byte)(buffer[i] ^ 255);
                }
            }
            if (header.RG == ImGearTIFFCompression.Uncompressed && header.VI == YBC.B)
            {
                int length = buffer.GetLength(0);
                for (int i = 0; i < length; i++)
                {
                    buffer[i] = IZ.A[(int)buffer[i]];
                }
            }
        }

        /// <summary>
        /// Keeps a resolution ratio representable as two non-negative ints. If either value is
        /// negative as an int, both are reread as unsigned. The larger is pinned to int.MaxValue
        /// and the other scaled by the same factor, then rounded. Numerator 3000000000 over 1
        /// becomes 2147483647 over round(0.716), which is 1. Non-negative pairs pass through
        /// unchanged.
        /// </summary>
        private void BNB(ref int numerator, ref int denominator)
        {
            if (numerator < 0 || denominator < 0)
            {
                double unsignedNumerator = (double)((uint)numerator);
                double unsignedDenominator = (double)((uint)denominator);
                if (unsignedNumerator > unsignedDenominator)
                {
                    numerator = int.MaxValue;
                    denominator = (int)((double)numerator / unsignedNumerator * unsignedDenominator + 0.5);
                }
                else
                {
                    denominator = int.MaxValue;
                    numerator = (int)(unsignedNumerator / unsignedDenominator * (double)denominator + 0.5);
                }
            }
        }

        public override ImGearRasterPage UP(IY info)
        {
            // The cast requires info to be an HCC and throws otherwise. The header is also
            // modified below (HJ, JE, XE).
            HCC header = (HCC)info;
            ImGearRasterPage page = null;
            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Extra);
            // extraCount is zero when header.IJ is null. AJ minus extraCount gives the color
            // samples, so AJ 4 with one IJ entry is treated as three-sample color.
            int extraCount = header.IJ != null ? header.IJ.Length : 0;
            // One sample at one bit is bilevel whatever the interpretation says.
            if (header.AJ == 1 && header.JE[0] == 1)
            {
                colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.BW);
            }
            else if (header.AJ - extraCount == 1)
            {
                ImGearPhotoInterpretations interpretation = header.BJ;
                // With one color sample, WhiteIsZero or BlackIsZero deeper than 8 bits, and
                // BlackIsZero or CFA at any depth, become intensity with extra samples added by
                // CNB. Everything else, including WhiteIsZero at 8 bits or less, becomes BW, plus
                // Extra when extra samples exist.
                if ((interpretation == ImGearPhotoInterpretations.WhiteIsZero || interpretation == ImGearPhotoInterpretations.BlackIsZero) && header.JE[0] > 8)
                {
                    colorSpace = SCC.CNB(ImGearColorSpaceIDs.I, header.IJ);
                }
                else if (interpretation == ImGearPhotoInterpretations.BlackIsZero || interpretation == ImGearPhotoInterpretations.CFA)
                {
                    colorSpace = SCC.CNB(ImGearColorSpaceIDs.I, header.IJ);
                }
                else if (extraCount == 0)
                {
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.BW);
                }
                else
                {
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.BW | ImGearColorSpaceIDs.Extra);
                }
            }
            else
            {
                ImGearPhotoInterpretations interpretation = header.BJ;
                // Multi-sample CFA is handled only at 16 bits. There the space becomes intensity,
                // a two-entry header.JE is replaced by RAB.K(header.JE, 1), and more than two
                // samples throws. CFA at other depths keeps the initial Extra color space.
                if (interpretation == ImGearPhotoInterpretations.CFA)
                {
                    if (header.JE[0] == 16)
                    {
                        colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                        if (header.JE.Length == 2)
                        {
                            header.JE = (int[])RAB.K(header.JE, 1);
                        }
                        if (header.AJ > 2)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.InvalidFormat, GFC.B(29880), (int)header.BJ);
                        }
                    }
                }
                else
                {
                    switch (interpretation)
                    {
                    case ImGearPhotoInterpretations.LinearRaw:
                    case ImGearPhotoInterpretations.RGB:
                    case ImGearPhotoInterpretations.YCbCr:
                        colorSpace = SCC.CNB(ImGearColorSpaceIDs.RGB, header.IJ);
                        break;
                    case ImGearPhotoInterpretations.Separated:
                        if (extraCount == 0)
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
                        }
                        else
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK | ImGearColorSpaceIDs.Extra);
                        }
                        break;
                    case ImGearPhotoInterpretations.CIELab:
                        if (extraCount == 0)
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CIELab);
                        }
                        else
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CIELab | ImGearColorSpaceIDs.Extra);
                        }
                        break;
                    default:
                        // Any other interpretation with several samples throws InvalidFormat with
                        // the interpretation's numeric value.
                        ImGearException.ThrowError(ImGearErrorCodes.InvalidFormat, GFC.B(29880), (int)header.BJ);
                        break;
                    }
                }
            }
            // YCbCr is accepted only with JPEG or JPEG_2 compression. The check runs after the
            // color space has already been chosen.
            if (header.BJ == ImGearPhotoInterpretations.YCbCr && header.RG != ImGearTIFFCompression.JPEG && header.RG != ImGearTIFFCompression.JPEG_2)
            {
                ImGearException.ThrowError(ImGearErrorCodes.NotSupported, GFC.B(29981));
            }
            // For 16-bit CFA or LinearRaw data in JPEG_2, header.HJ is cleared only while the page
            // is constructed, so the page takes header.E and header.F. It is then set to true
            // regardless of its earlier value.
            bool rawJpeg = (header.BJ == ImGearPhotoInterpretations.CFA || header.BJ == ImGearPhotoInterpretations.LinearRaw) && header.JE[0] == 16 && header.RG == ImGearTIFFCompression.JPEG_2;
            if (rawJpeg)
            {
                header.HJ = false;
            }
            // header.HJ selects the page dimensions: header.JJ and header.KJ when set, header.E
            // and header.F otherwise.
            if (header.HJ)
            {
                page = new ImGearRasterPage(header.JJ, header.KJ, colorSpace, header.JE, false);
            }
            else
            {
                page = new ImGearRasterPage(header.E, header.F, colorSpace, header.JE, false);
            }
            if (rawJpeg)
            {
                header.HJ = true;
            }
            ((ImGearPage)page).Metadata.Child = header.AL;
            // Resolution parts are copied to locals so BNB can rescale them by reference before
            // the ImGearResolution is built.
            int xNumerator = header.OD.XNumerator;
            int xDenominator = header.OD.XDenominator;
            int yNumerator = header.OD.YNumerator;
            int yDenominator = header.OD.YDenominator;
            this.BNB(ref xNumerator, ref xDenominator);
            this.BNB(ref yNumerator, ref yDenominator);
            ((ImGearPage)page).DIB.ImageResolution = new ImGearResolution(xNumerator, xDenominator, yNumerator, yDenominator, header.OD.Units);
            // Orientation codes outside 1 to 8 become TopLeft with a warning instead of failing
            // the load. header.XE itself is overwritten, so later code sees the corrected value.
            if ((int)header.XE < 1 || (int)header.XE > 8)
            {
                header.XE = ImGearOrientationModes.TopLeft;
                ImGearWarning.D(ImGearErrorCodes.InvalidFormat, GFC.B(30080));
            }
            ((ImGearPage)page).Orientation = new ImGearOrientation(header.XE);
            ImGearMetadataLeaf profileLeaf = header.AL.Children.L(ImGearTIFTagIDs.ICCProfileTagID);
            if (profileLeaf != null)
            {
                // A profile that fails to construct only raises a warning carrying the exception
                // message, and the page is returned without a profile.
                try
                {
                    page.ColorProfile = new ImGearColorProfile((byte[])profileLeaf.Data);
                }
                catch (Exception ex)
                {
                    ImGearWarning.D(ImGearErrorCodes.InvalidColorProfile, ex.Message);
                }
            }
            ImGearExtraChannelInfo[] channels = null;
            if (header.PJ != null)
            {
                // When header.PJ is present, the channels come from its records via FNB. A first
                // IJ entry of 1 picks ECC.B, which makes FNB skip its first record; anything else
                // picks ECC.A.
                ECC channelKind = ((header.IJ != null && header.IJ.Length != 0 && header.IJ[0] == 1) ? ECC.B : ECC.A);
                channels = SCC.FNB(header.PJ, header.QJ, channelKind);
            }
            else
            {
                // Without PJ, one default channel is made per extra sample, less one when the
                // color space already contains alpha. Two extra samples in an alpha color space
                // therefore give one default channel.
                int channelCount = extraCount;
                if (colorSpace.ContainsAlpha)
                {
                    channelCount--;
                }
                if (channelCount > 0)
                {
                    channels = SCC.ENB(channelCount);
                }
            }
            // Channels are assigned only when the page's DIB is an LBB; otherwise they are
            // dropped.
            if (((ImGearPage)page).DIB is LBB)
            {
                ((ImGearPage)page).DIB.ExtraChannelInfo = channels;
            }
            return page;
        }

        /// <summary>
        /// Adds flags from the first extra-sample code: 1 gives PremultipliedAlpha, 2 Alpha, and
        /// any other value Extra. A second entry also adds Extra. Null or empty arrays return the
        /// base space unchanged, and RGB with {2, 0} yields RGB | Alpha | Extra.
        /// </summary>
        public static ImGearColorSpace CNB(ImGearColorSpaceIDs baseSpace, short[] extraSamples)
        {
            ImGearColorSpaceIDs colorSpaceIds = baseSpace;
            if (extraSamples != null && extraSamples.Length != 0)
            {
                short firstSample = extraSamples[0];
                if (firstSample == 1)
                {
                    colorSpaceIds |= ImGearColorSpaceIDs.PremultipliedAlpha;
                }
                else if (firstSample == 2)
                {
                    colorSpaceIds |= ImGearColorSpaceIDs.Alpha;
                }
                else
                {
                    colorSpaceIds |= ImGearColorSpaceIDs.Extra;
                }
                if (extraSamples.Length > 1)
                {
                    colorSpaceIds |= ImGearColorSpaceIDs.Extra;
                }
            }
            return new ImGearColorSpace(colorSpaceIds);
        }

        /// <summary>
        /// Converts the first three components of pixel in place from hue, saturation and value to
        /// red, green and blue. Each component is first reduced to 0..255 through the HCB.C and
        /// HCB.D entries for 8 and 16, and the results are widened back the same way. Hue 0..255
        /// maps to 0..360 degrees, and value 0 gives black.
        /// </summary>
        internal static void DNB(ImGearPixel pixel)
        {
            int[] components = new int[3];
            for (int i = 0; i < 3; i++)
            {
                components[i] = (byte)(((int)((ushort)pixel[i]) * HCB.C[8] + HCB.D[16]) / HCB.C[16]);
            }
            double hue = components[0];
            double saturation = components[1];
            double brightness = components[2];
            double red = 0.0;
            double green = 0.0;
            double blue = 0.0;
            hue = hue * 360.0 / 255.0;
            saturation /= 255.0;
            brightness /= 255.0;
            if (brightness == 0.0)
            {
                red = green = blue = 0.0;
            }
            else if (saturation == 0.0)
            {
                red = green = blue = brightness;
            }
            else
            {
                // The hue circle splits into six 60-degree sectors, and fraction is the position
                // within one. At hue 90 degrees with saturation and value 1, the pixel is in
                // sector 1 with fraction 0.5. That gives q = 0.5 and p = 0, so the result is (0.5,
                // 1, 0), which is 127, 255, 0 after scaling and truncation.
                double sector = hue / 60.0;
                int sectorIndex = (int)sector;
                double fraction = sector - sectorIndex;
                double p = brightness * (1.0 - saturation);
                double q = brightness * (1.0 - saturation * fraction);
                double t = brightness * (1.0 - saturation * (1.0 - fraction));
                switch (sectorIndex)
                {
                case 0:
                    red = brightness;
                    green = t;
                    blue = p;
                    break;
                case 1:
                    red = q;
                    green = brightness;
                    blue = p;
                    break;
                case 2:
                    red = p;
                    green = brightness;
                    blue = t;
                    break;
                case 3:
                    red = p;
                    green = q;
                    blue = brightness;
                    break;
                case 4:
                    red = t;
                    green = p;
                    blue = brightness;
                    break;
                case 5:
                case -1:
                    red = brightness;
                    green = p;
                    blue = q;
                    break;
                // Case 6 is reached only at a full 360-degree hue (component 255) and matches
                // sector 0.
                case 6:
                    red = brightness;
                    green = t;
                    blue = p;
                    break;
                }
            }
            red *= 255.0;
            green *= 255.0;
            blue *= 255.0;
            components[0] = (int)red;
            components[1] = (int)green;
            components[2] = (int)blue;
            for (int i = 0; i < 3; i++)
            {
                pixel[i] = (short)((uint)(components[i] * (int)HCB.C[16] + (int)HCB.D[8]) / HCB.C[8]);
            }
        }

        /// <summary>
        /// Looks up a child by tag id through LookUp and casts the result to ImGearMetadataLeaf.
        /// </summary>
        public static ImGearMetadataLeaf JY(ImGearMetadataTree tree, ImGearTIFTagIDs tagId)
        {
            return (ImGearMetadataLeaf)tree.Children.LookUp((int)tagId);
        }

        /// <summary>
        /// Creates count default mask channels, each a straight RGB mask at 50 percent opacity with
        /// 16-bit color (65535, 0, 0). Each is named with GFC.B(30284) followed by its 1-based
        /// number. A count of 0 returns an empty array.
        /// </summary>
        public static ImGearExtraChannelInfo[] ENB(int count)
        {
            ImGearExtraChannelInfo[] channels = new ImGearExtraChannelInfo[count];
            for (int i = 0; i < count; i++)
            {
                ImGearPixel maskColor = new ImGearPixel(3, 16);
                maskColor[0] = 65535;
                maskColor[1] = 0;
                maskColor[2] = 0;
                channels[i] = new ImGearMaskColorChannelInfo(ImGearMaskChannelModes.RGBStraight, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), maskColor);
                (channels[i] as ImGearMaskColorChannelInfo).Opacity = 50;
                channels[i].Name = GFC.B(30284) + (i + 1).ToString();
            }
            return channels;
        }

        public static ImGearExtraChannelInfo[] FNB(byte[] data, string[] names, ECC kind)
        {
            // data is read as consecutive 14-byte records, one per channel, and trailing bytes
            // short of a full record are ignored. Bytes 0-1 hold a big-endian color code, bytes
            // 2-9 color values or a spot id, bytes 10-11 a big-endian opacity and byte 12 the
            // channel kind.
            int recordCount = data.GetLength(0) / 14;
            // With ECC.B the first record is skipped and the array is one shorter, never below
            // zero, while names[i] still lines up with record i. With ECC.C, record 0 becomes a
            // plain ImGearExtraChannelInfo that carries only its name.
            bool skipFirst = kind == ECC.B;
            ImGearExtraChannelInfo[] channels = new ImGearExtraChannelInfo[skipFirst ? Math.Max(0, recordCount - 1) : recordCount];
            for (int i = (skipFirst ? 1 : 0); i < recordCount; i++)
            {
                int index = (skipFirst ? (i - 1) : i);
                if (kind == ECC.C && i == 0)
                {
                    channels[index] = new ImGearExtraChannelInfo();
                    if (names != null && names.Length > i)
                    {
                        channels[index].Name = names[i];
                    }
                }
                else
                {
                    byte channelKind = data[i * 14 + 12];
                    short colorSpaceKind = (short)(data[i * 14] << 8 | data[i * 14 + 1]);
                    short opacity = (short)(data[i * 14 + 10] << 8 | data[i * 14 + 11]);
                    // Codes 0, 1, 2, 7 and 8 read 16-bit big-endian components from bytes 2, 4 and
                    // 6: three by default, four for CMYK and one for intensity.
                    if (colorSpaceKind == 0 || colorSpaceKind == 1 || colorSpaceKind == 2 || colorSpaceKind == 7 || colorSpaceKind == 8)
                    {
                        int componentCount = 3;
                        ImGearColorSpaceIDs colorSpaceIds = ImGearColorSpaceIDs.Extra;
                        switch (colorSpaceKind)
                        {
                        case 0:
                            colorSpaceIds = ImGearColorSpaceIDs.RGB;
                            break;
                        case 1:
                            colorSpaceIds = ImGearColorSpaceIDs.RGB;
                            break;
                        case 2:
                            colorSpaceIds = ImGearColorSpaceIDs.CMYK;
                            componentCount = 4;
                            break;
                        case 7:
                            colorSpaceIds = ImGearColorSpaceIDs.CIELab;
                            break;
                        case 8:
                            colorSpaceIds = ImGearColorSpaceIDs.I;
                            componentCount = 1;
                            break;
                        }
                        ImGearPixel color = new ImGearPixel(componentCount, 16);
                        for (int j = 0; j < componentCount; j++)
                        {
                            color[j] = data[i * 14 + 2 + j * 2] << 8 | data[i * 14 + 3 + j * 2];
                        }
                        if (colorSpaceIds == ImGearColorSpaceIDs.CIELab)
                        {
                            // CIELab values are rescaled: L from 0..10000 to 0..65535, and a and b
                            // times 255/100 plus 32767. L 5000 becomes 32767, and a or b of 0
                            // becomes 32767.
                            color[0] = color[0] * 65535 / 10000;
                            color[1] = color[1] * 255 / 100 + 32767;
                            color[2] = color[2] * 255 / 100 + 32767;
                        }
                        // Code 1 components go through DNB, so the channel is built with the RGB
                        // result under the RGB color space.
                        if (colorSpaceKind == 1)
                        {
                            SCC.DNB(color);
                        }
                        ImGearColorSpace colorSpace = new ImGearColorSpace(colorSpaceIds);
                        // Channel kind 0 makes a straight mask and 1 an alpha mask, both with
                        // opacity; 2 makes a color channel with opacity. Any other kind gives a
                        // plain ImGearExtraChannelInfo with no color or opacity.
                        if (channelKind == 0 || channelKind == 1)
                        {
                            ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.RGBStraight;
                            if (channelKind == 1)
                            {
                                maskMode = ImGearMaskChannelModes.RGBAlpha;
                            }
                            channels[index] = new ImGearMaskColorChannelInfo(maskMode, colorSpace, color);
                            (channels[index] as ImGearMaskColorChannelInfo).Opacity = (int)opacity;
                        }
                        else if (channelKind == 2)
                        {
                            channels[index] = new ImGearColorChannelInfo(colorSpace, color);
                            (channels[index] as ImGearColorChannelInfo).Opacity = (int)opacity;
                        }
                        else
                        {
                            channels[index] = new ImGearExtraChannelInfo();
                        }
                    }
                    else
                    {
                        // Any other code names a spot-color vendor. Bytes 2-3 form the high part
                        // and bytes 4-7 the low 32 bits of the color id, big-endian, so bytes 00
                        // 01 00 00 00 02 give 4294967298.
                        long colorId = 0L;
                        uint lowPart = 0U;
                        uint highPart = 0U;
                        for (byte j = 0; j < 2; j += 1)
                        {
                            highPart |= (uint)data[i * 14 + 2 + j] << 8 * (1 - j);
                        }
                        for (byte j = 0; j < 4; j += 1)
                        {
                            lowPart |= (uint)data[i * 14 + 4 + j] << 8 * (3 - j);
                        }
                        colorId = (long)highPart << 32 | lowPart;
                        ImGearSpotColorVendorID vendorId = (ImGearSpotColorVendorID)colorSpaceKind;
                        ImGearColorBook colorBook = ImGearColorBooks.Get(vendorId);
                        ImGearColorBookColor bookColor = null;
                        // Without a book for the vendor, its synonyms are tried in order and the
                        // first book found does the lookup. A missing book or color only raises a
                        // warning, and the channel is still built from the vendor code and id.
                        if (colorBook == null)
                        {
                            foreach (ImGearSpotColorVendorID synonym in ImGearColorBooks.GetSynonyms(vendorId))
                            {
                                colorBook = ImGearColorBooks.Get(synonym);
                                if (colorBook != null)
                                {
                                    bookColor = colorBook.Get(colorId);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bookColor = colorBook.Get(colorId);
                        }
                        if (bookColor == null)
                        {
                            ImGearWarning.D(ImGearErrorCodes.ColorNotFound, GFC.B(30297));
                        }
                        if (channelKind == 0 || channelKind == 1)
                        {
                            ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.RGBStraight;
                            if (channelKind == 1)
                            {
                                maskMode = ImGearMaskChannelModes.RGBAlpha;
                            }
                            channels[index] = new ImGearMaskSpotChannelInfo(maskMode, (ImGearSpotColorVendorID)colorSpaceKind, colorId);
                            (channels[index] as ImGearMaskSpotChannelInfo).Opacity = (int)opacity;
                        }
                        else if (channelKind == 2)
                        {
                            channels[index] = new ImGearSpotChannelInfo((ImGearSpotColorVendorID)colorSpaceKind, colorId);
                            (channels[index] as ImGearSpotChannelInfo).Opacity = (int)opacity;
                        }
                        else
                        {
                            channels[index] = new ImGearExtraChannelInfo();
                        }
                    }
                    // Names are matched by record index i, not by array slot, and apply only when
                    // names has that many entries.
                    if (names != null && names.Length > i)
                    {
                        channels[index].Name = names[i];
                    }
                }
            }
            return channels;
        }

        /// <summary>
        /// Defaults the units to inches and delegates to the two-argument overload.
        /// </summary>
        public static ImGearResolution GNB(ImGearMetadataTree tree)
        {
            return SCC.GNB(tree, ImGearResolutionUnits.Inch);
        }
    }
}
