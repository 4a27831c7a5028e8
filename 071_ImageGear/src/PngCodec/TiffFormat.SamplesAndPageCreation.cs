/*
 * Reads and writes TIFF raster samples and builds raster pages from parsed TIFF tags. GetRowBytes
 * and GetRowBytesChecked size one row. CreateSampleBuffer and CreateDibBuffer use that size to
 * allocate a byte, short or int buffer. The Unpredict and Write...Rows methods undo inversion and
 * predictor sums in such buffers and place the samples into a DIB channel raster.
 * ReadRasterSamples and CopyChannelSamples go the other way, pulling samples out of a DIB through
 * the mapper held in the settings. CreatePage turns a TagWriter's photometric, sample and
 * extra-sample tags into a color space, page size, resolution, orientation, ICC profile and
 * extra-channel descriptions, and it also changes some of that TagWriter's fields.
 */
using System;
using App.ByteConversion;
using App.Core;
using Annotations.Model;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using Palettes;
using Resources;

namespace PngCodec
{
    internal partial class TiffFormat : RasterCodecBase
    {
        /// <summary>
        /// Checks whether the 16-bit value at an absolute offset equals 0xFFD8, the JPEG
        /// start-of-image marker, then seeks back to the saved position so callers can probe
        /// without losing their place. The ushort cast is needed because ReadInt16 returns a signed
        /// value, which could never equal 0xFFD8 when compared as a short.
        /// </summary>
        internal static bool IsJpegStream(BinaryStream stream, int offset)
        {
            bool flag = false;
            long position = stream.Position();
            stream.Seek(offset, Palettes.Compression.Begin);
            if ((ushort)stream.ReadInt16() == 0xffd8)
            {
                flag = true;
            }
            stream.Seek(position, Palettes.Compression.Begin);
            return flag;
        }

        /// <summary>
        /// Element count for one row when the sample count is given directly. The ratio
        /// bitsPerChannel / bitsPerSample uses integer division, and interleaved data multiplies by
        /// channels, while planar data holds one channel per row. Example: bitsPerChannel 16,
        /// sampleCount 50, bitsPerSample 16, channels 4, interleaved gives 50 * 1 * 4 = 200.
        /// </summary>
        internal static int GetRowBytesChecked(int bitsPerChannel, int sampleCount, int bitsPerSample, int channels, bool planar)
        {
            // 12-bit samples are rejected here; GetRowBytes is the path that sizes 12-bit rows.
            if (bitsPerSample == 12)
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.TwelveBitNotSupported());
            }

            int size = MathUtil.CheckedMultiply(sampleCount, bitsPerChannel / bitsPerSample);

            if (!planar)
            {
                size *= channels;
            }

            return size;
        }

        /// <summary>
        /// Same sizing as GetRowBytesChecked but from the image width, with a packed-byte formula
        /// for 12-bit samples. Example: width 100 with 3 channels of 12 bits gives (3600 + 7) / 8 =
        /// 450 bytes; width 100 with 8-bit channels and samples and 3 interleaved channels gives
        /// 300.
        /// </summary>
        internal static int GetRowBytes(int bitsPerChannel, int width, int bitsPerSample, int channels, bool planar)
        {
            int size;

            if (bitsPerSample == 12)
            {
                // Adding 7 before dividing by 8 rounds the bit count up to whole bytes; planar is
                // not checked on this branch, so channels always count.
                size = (width * bitsPerSample * channels + 7) / 8;
            }
            else
            {
                size = MathUtil.CheckedMultiply(width, bitsPerChannel / bitsPerSample);

                if (!planar)
                {
                    size *= channels;
                }
            }

            return size;
        }

        /// <summary>
        /// Allocates the working buffer for one row of file samples, sized in elements of the array
        /// type it returns. The depth comes from the conversion context's depth list, not from the
        /// DIB, and sampleCount 0 means the size is taken from dib.Width. 12-bit samples always get
        /// a byte array because they stay packed; otherwise depth 8 gives bytes, 32 gives ints and
        /// any other depth gives shorts.
        /// </summary>
        internal static Array CreateSampleBuffer(ConversionContext context, ImGearDIB dib, int sampleCount, int bitsPerSample, int channels, bool planar)
        {
            int size;
            int depth = LutDepthChecks.GetSystemBitCount(LutDepthChecks.GetBitCount(context.Depths));

            if (sampleCount == 0)
            {
                size = GetRowBytes(depth, dib.Width, bitsPerSample, channels, planar);
            }
            else
            {
                size = GetRowBytesChecked(depth, sampleCount, bitsPerSample, channels, planar);
            }

            Array buffer = null;

            if (depth == 8 || bitsPerSample == 12)
            {
                buffer = new byte[size];
            }
            else if (depth == 32)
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
        /// Counterpart of CreateSampleBuffer that takes its channel depth from dib.BitsPerChannel;
        /// the sizing and element-type rules are otherwise the same.
        /// </summary>
        internal static Array CreateDibBuffer(ImGearDIB dib, int sampleCount, int bitsPerSample, int channels, bool planar)
        {
            int size;

            if (sampleCount == 0)
            {
                size = GetRowBytes(dib.BitsPerChannel, dib.Width, bitsPerSample, channels, planar);
            }
            else
            {
                size = GetRowBytesChecked(dib.BitsPerChannel, sampleCount, bitsPerSample, channels, planar);
            }

            Array buffer = null;

            if (dib.BitsPerChannel == 8 || bitsPerSample == 12)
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
        /// Walks the strip offsets in order, seeking to each one and letting the processor consume
        /// rows from there. The processor returns the next row index, which carries over from one
        /// strip to the next. Strips whose offset is not positive are skipped without advancing the
        /// row. When planes are stored separately, reaching dib.Height moves on to the next plane
        /// and restarts at row 0.
        /// </summary>
        private static void WriteStripRows(ImGearDIB dib, BinaryStream stream, TagWriter settings, RowProcessor processor)
        {
            int stripCount = settings.StripOffsets.GetLength(0);
            bool separatePlanes = settings.PlanarConfig == PlanarConfigMode.Forward;
            int row = 0;
            int plane = 0;

            for (int strip = 0; strip < stripCount; strip++)
            {
                if (settings.StripOffsets[strip] > 0)
                {
                    stream.Seek((long)settings.StripOffsets[strip], Palettes.Compression.Begin);
                    row = processor.ProcessRow(stream, row, plane);

                    if (separatePlanes && row == dib.Height)
                    {
                        plane++;
                        row = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Turns one decoded run of bytes into raster samples for a channel in four steps: optional
        /// inversion, predictor undo, CIELAB quantizing, then a straight copy or a depth expansion
        /// into the DIB raster. The steps run in this order, so the inversion acts on the stored
        /// values before they are summed.
        /// </summary>
        internal static void UnpredictBytes(TagWriter settings, ImGearDIB dib, byte[] data, int offset, int count, int channel, DrawMode byteOrder)
        {
            // A raw photometric value of 0 flips every byte of the run with XOR 0xFF before
            // anything else happens.
            if ((short)settings.PhotoInterpretation == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    data[offset + i] = (byte)(data[offset + i] ^ 0xFF);
                }
            }

            int channels = settings.SamplesPerPixel;

            // Turns differences into running sums: each sample adds the same sample one pixel
            // earlier, working left to right so the earlier sample is already restored. The first
            // pixel (positions below channels) is left as it is. Casting both values to sbyte and
            // back to byte keeps the low eight bits, so sums wrap modulo 256: 250 + 10 becomes -6
            // + 10 = 4.
            if (settings.PredictorMode == Alignment.Center)
            {
                for (int position = channels; position < count; position += channels)
                {
                    for (int sample = 0; sample < channels; sample++)
                    {
                        data[offset + position + sample] = (byte)((sbyte)data[offset + position + sample] + (sbyte)data[offset + position + sample - channels]);
                    }
                }
            }

            ImGearArrayRef raster = dib.GetRaster(channel);

            if (settings.PhotoInterpretation == ImGearPhotoInterpretations.CIELAB)
            {
                DataQuantizer.QuantizeCIEL_AB(channels, dib.ChannelDepths, settings.ImageWidth, data, offset);
            }

            // The run is copied unchanged only when the file and DIB depths match. 2-bit and 4-bit
            // samples expand into the byte raster and 12-bit samples into the short raster,
            // converting dib.Width * dib.ChannelCount samples rather than count.
            if (dib.BitsPerChannel == settings.BitsPerSample[0])
            {
                Array.Copy(data, offset, raster.Content, raster.Offset, count);
            }
            else if (settings.BitsPerSample[0] == 2)
            {
                DataQuantizer.Convert2To8(data, offset, (byte[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
            }
            else if (settings.BitsPerSample[0] == 4)
            {
                DataQuantizer.Convert4To8(data, offset, (byte[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
            }
            else if (settings.BitsPerSample[0] == 12)
            {
                DataQuantizer.Convert12To16(data, offset, (short[])raster.Content, raster.Offset, dib.Width * dib.ChannelCount);
            }
        }

        /// <summary>
        /// Int-array variant of UnpredictBytes with the same inversion and predictor steps but no
        /// CIELAB handling and no depth conversion. Both the XOR and the predictor sum are cast to
        /// short before being stored, so results stay within the short range.
        /// </summary>
        internal static void UnpredictInts(TagWriter settings, ImGearDIB dib, int[] data, int offset, int count, int channel, DrawMode byteOrder)
        {
            int channels;

            if ((short)settings.PhotoInterpretation == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    data[offset + i] = (short)(data[offset + i] ^ 0xFF);
                }
            }

            channels = settings.SamplesPerPixel;

            if (settings.PredictorMode == Alignment.Center)
            {
                for (int position = channels; position < count; position += channels)
                {
                    for (int sample = 0; sample < channels; sample++)
                    {
                        data[offset + position + sample] = (short)(data[offset + position + sample] + data[offset + position + sample - channels]);
                    }
                }
            }

            ImGearArrayRef raster = dib.GetRaster(channel);

            if (dib.BitsPerChannel == settings.BitsPerSample[0])
            {
                Array.Copy(data, offset, raster.Content, raster.Offset, count);
            }
        }

        /// <summary>
        /// Short-array variant for samples wider than 8 bits. It applies the same inversion,
        /// predictor and CIELAB steps as UnpredictBytes and copies into the raster only when the
        /// depths match.
        /// </summary>
        internal static void UnpredictShorts(TagWriter settings, ImGearDIB dib, short[] data, int offset, int count, int channel, DrawMode byteOrder)
        {
            int channels;

            if ((short)settings.PhotoInterpretation == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    data[offset + i] = (short)(data[offset + i] ^ 0xFF);
                }
            }

            channels = settings.SamplesPerPixel;

            if (settings.PredictorMode == Alignment.Center)
            {
                for (int position = channels; position < count; position += channels)
                {
                    for (int sample = 0; sample < channels; sample++)
                    {
                        data[offset + position + sample] = (short)(data[offset + position + sample] + data[offset + position + sample - channels]);
                    }
                }
            }

            ImGearArrayRef raster = dib.GetRaster(channel);

            if (settings.PhotoInterpretation == ImGearPhotoInterpretations.CIELAB)
            {
                DataQuantizer.QuantizeCIEL_AB(channels, dib.ChannelDepths, settings.ImageWidth, data, offset);
            }

            if (dib.BitsPerChannel == settings.BitsPerSample[0])
            {
                Array.Copy(data, offset, raster.Content, raster.Offset, count);
            }
        }

        /// <summary>
        /// Replicates one sample of each group into every slot of that group. Example with step 3,
        /// sampleIndex 1 and count 2: source a b c d e f becomes b b b e e e. Source and target use
        /// the same index layout, so both need at least count * step elements past their offsets.
        /// </summary>
        internal static void CopyInterleavedRows(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count, int sampleIndex, int step)
        {
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < step; j++)
                {
                    target[targetOffset + i * step + j] = source[sourceOffset + i * step + sampleIndex];
                }
            }
        }

        /// <summary>
        /// Pulls one channel out of interleaved DIB samples into a buffer for writing. The mapper
        /// supplies the raster for the requested rows, start picks the channel within each pixel,
        /// and the source index advances by the channel count taken from SourceData.Depths.
        /// Matching depths copy one element per sample; 12-bit output packs two shorts into three
        /// bytes. Any other depth leaves the buffer as it was.
        /// </summary>
        internal static void CopyChannelSamples(TagWriter settings, ImGearDIB dib, Array buffer, int channel, DrawMode byteOrder, int row, int count, int start)
        {
            ImGearArrayRef raster = settings.SourceData.Mapper(dib, channel, row, count, settings.SourceData);
            int channels = settings.SourceData.Depths.Length;
            // Upper bound in elements: count pixels times the channels per pixel. The loops stop
            // at the end of the mapped rows or at the end of the buffer, whichever comes first.
            int limit = count * channels;

            if (dib.BitsPerChannel == settings.BitsPerSample[0])
            {
                int target = 0;
                int source = start;

                while (source < limit && target < buffer.Length)
                {
                    Array.Copy(raster.Content, raster.Offset + source, buffer, target, 1);
                    source += channels;
                    target++;
                }
            }
            else if (settings.BitsPerSample[0] == 12)
            {
                // Packing alternates between two halves. The first value puts its high eight bits
                // in one byte and its low four bits in the high nibble of the next byte. The
                // second value adds its top four bits into that byte's low nibble and writes its
                // low eight bits to the following byte. Example: 0xABC then 0x123 produce AB C1
                // 23.
                bool firstHalf = true;
                int target = 0;
                int source = start;
                byte[] packed = (byte[])buffer;

                while (source < limit && target < buffer.Length)
                {
                    short value = ((short[])raster.Content)[raster.Offset + source];

                    if (firstHalf)
                    {
                        packed[target++] = (byte)(value >> 4);
                        // target is not advanced here, so the second value of the pair adds into
                        // this same byte with +=.
                        packed[target] = (byte)(value << 4);
                    }
                    else
                    {
                        packed[target++] += (byte)(value >> 8 & 15);
                        packed[target++] = (byte)value;
                    }

                    firstHalf = !firstHalf;
                    source += channels;
                }
            }
        }

        /// <summary>
        /// Inverts every element in place, choosing byte or short handling by the runtime type of
        /// element 0, so the array must hold at least one element. Arrays of any other element type
        /// are left unchanged.
        /// </summary>
        internal static void InvertArrayValues(Array data)
        {
            if (data.GetValue(0) is byte)
            {
                byte[] bytes = (byte[])data;

                int index;

                for (index = 0; index < data.Length; index++)
                {
                    bytes[index] = (byte)(~bytes[index]);
                }
            }
            else if (data.GetValue(0) is short)
            {
                short[] shorts = (short[])data;

                int index;

                for (index = 0; index < data.Length; index++)
                {
                    shorts[index] = (short)(~shorts[index]);
                }
            }
        }

        /// <summary>
        /// Copies rows of samples from the DIB into an output buffer for writing, converting the
        /// depth or applying CIELAB encoding as needed. The copy length is capped by the buffer
        /// size. The final inversion runs after any conversion whenever PhotoInterpChanged is set.
        /// </summary>
        internal static void ReadRasterSamples(TagWriter settings, ImGearDIB dib, Array buffer, int channel, DrawMode byteOrder, int row, int count)
        {
            ImGearArrayRef raster = settings.SourceData.Mapper(dib, channel, row, count, settings.SourceData);
            int length = System.Math.Min(count * settings.SourceData.Depths.Length, buffer.Length);

            if (LutDepthChecks.GetTiffBitCount(settings.SourceData.Depths) == settings.BitsPerSample[0])
            {
                Array.Copy(raster.Content, raster.Offset, buffer, 0, length);

                if (settings.PhotoInterpretation == ImGearPhotoInterpretations.CIELAB)
                {
                    // A first depth of 8 bits or less means the buffer is treated as bytes; wider
                    // depths mean it is treated as shorts.
                    if (settings.SourceData.Depths[0] < 9)
                    {
                        DataQuantizer.EncodeCIEL_AB(settings.SourceData.Depths.Length, settings.SourceData.Depths, count, (byte[])buffer, 0);
                    }
                    else
                    {
                        DataQuantizer.EncodeCIEL_AB(settings.SourceData.Depths.Length, settings.SourceData.Depths, count, (short[])buffer, 0);
                    }
                }
            }
            else if (settings.BitsPerSample[0] == 4)
            {
                // 4-bit output is packed from the byte raster and 12-bit output from the short
                // raster, both by DataQuantizer writing into the byte buffer.
                DataQuantizer.Convert8To4((byte[])raster.Content, raster.Offset, (byte[])buffer, buffer.Length, count);
            }
            else if (settings.BitsPerSample[0] == 12)
            {
                DataQuantizer.Convert16To12((short[])raster.Content, raster.Offset, (byte[])buffer, buffer.Length, count * settings.SourceData.Depths.Length);
            }

            if (settings.PhotoInterpChanged)
            {
                InvertArrayValues(buffer);
            }
        }

        /// <summary>
        /// Undoes the predictor on one channel's run and scatters the result into the DIB raster
        /// every SamplesPerPixel elements, starting at start. The predictor here adds the element
        /// just before (i - 1), since the run holds one channel only. Writing stops at the DIB
        /// stride or at the end of the run. Only 16-bit samples are accepted; any other depth
        /// raises INTERNAL_FAILURE after the predictor has already changed data.
        /// </summary>
        internal static void WriteShortRows(TagWriter settings, ImGearDIB dib, short[] data, int offset, int count, int channel, DrawMode byteOrder, int start)
        {
            if (settings.PredictorMode == Alignment.Center)
            {
                for (int i = 1; i < count; i++)
                {
                    data[offset + i] = (short)(data[offset + i] + data[offset + i - 1]);
                }
            }

            ImGearArrayRef raster = dib.GetRaster(channel);
            short[] target = (short[])raster.Content;
            int targetOffset = raster.Offset + start;
            int step = settings.SamplesPerPixel;
            // Positions are bounded by the stride from AlignedDib.GetStride, measured from
            // targetOffset; the cast requires the DIB to be an AlignedDib and throws
            // InvalidCastException otherwise.
            int stride = ((AlignedDib)dib).GetStride();
            int limit = System.Math.Min(data.Length, offset + count);

            if (settings.BitsPerSample[0] == 16)
            {
                int position = 0;
                int index = offset;

                while (position < stride && index < limit)
                {
                    target[targetOffset + position] = data[index];
                    position += step;
                    index++;
                }
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, ResourceStrings.UnsupportedBitDepth());
            }
        }

        /// <summary>
        /// Byte counterpart of WriteShortRows that handles 8-bit, 4-bit and 1-bit runs; its
        /// predictor sum wraps modulo 256 as in UnpredictBytes. Depths other than these three write
        /// nothing.
        /// </summary>
        internal static void WriteByteRows(TagWriter settings, ImGearDIB dib, byte[] data, int offset, int count, int channel, DrawMode byteOrder, int start)
        {
            if (settings.PredictorMode == Alignment.Center)
            {
                for (int i = 1; i < count; i++)
                {
                    data[offset + i] = (byte)((sbyte)(data[offset + i]) + (sbyte)(data[offset + i - 1]));
                }
            }

            ImGearArrayRef raster = dib.GetRaster(channel);
            byte[] target = (byte[])raster.Content;
            int targetOffset = raster.Offset + start;
            int step = settings.SamplesPerPixel;
            int stride = ((AlignedDib)dib).GetStride();
            int limit = System.Math.Min(data.Length, offset + count);

            if (settings.BitsPerSample[0] == 8)
            {
                int position = 0;
                int index = offset;
                while (position < stride && index < limit)
                {
                    target[targetOffset + position] = data[index];
                    position += step;
                    index++;
                }
            }
            else if (settings.BitsPerSample[0] == 4)
            {
                // Each input byte is written as a 16-bit value, in the given byte order, into a
                // two-byte scratch array. The two bytes go to consecutive pixel positions one step
                // apart, and the second is dropped if it would pass the stride.
                byte[] pair = new byte[2];
                int position = 0;
                int index = offset;

                while (position < stride && index < limit)
                {
                    EndianConverter.WriteInt16((short)data[index], pair, 0, byteOrder);
                    target[targetOffset + position] = pair[0];
                    if (position + step < stride)
                    {
                        target[targetOffset + position + step] = pair[1];
                    }

                    position += step * 2;
                    index++;
                }
            }
            else if (settings.BitsPerSample[0] == 1)
            {
                // Each input byte expands to eight samples of 0 or 1, most significant bit first,
                // one per pixel position. Example: 0xA0 gives 1 0 1 0 0 0 0 0. The inner check
                // also guards the raster length, because the last byte can run past the stride.
                for (int position = 0, index = offset; position < stride && index < limit; index++)
                {
                    int bit;
                    byte packed = data[index];
                    byte value = 0;

                    for (bit = 7; bit >= 0; bit--)
                    {
                        value = (byte)((packed >> bit) & 0x01);

                        if (position < stride && index < limit && targetOffset + position < target.Length)
                        {
                            target[targetOffset + position] = value;
                        }

                        position += step;
                    }
                }
            }
        }

        /// <summary>
        /// Convenience form that treats the whole array as the run, starting at offset 0.
        /// </summary>
        internal static void WriteByteRowsFull(TagWriter settings, ImGearDIB dib, byte[] data, int channel, DrawMode byteOrder, int start)
        {
            WriteByteRows(settings, dib, data, 0, data.Length, channel, byteOrder, start);
        }

        /// <summary>
        /// Prepares a strip of bytes after decoding. A raw photometric value of 0 inverts every
        /// byte. Then uncompressed data with FillOrder Separated is mapped byte by byte through
        /// BitReversal.Table, unless IsKnownSoftware is set. Only the count bytes starting at
        /// offset are touched.
        /// </summary>
        internal static void PostProcessStrip(TagWriter settings, byte[] data, int offset, int count)
        {
            if ((short)settings.PhotoInterpretation == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    data[offset + i] = (byte)(data[offset + i] ^ 0xFF);
                }
            }

            if (settings.Compression3 == ImGearTIFFCompression.Uncompressed && settings.FillOrder == ChannelLayout.Separated && !settings.IsKnownSoftware)
            {
                for (int i = 0; i < count; i++)
                {
                    data[offset + i] = BitReversal.Table[data[offset + i]];
                }
            }
        }

        /// <summary>
        /// Whole-array variant that inverts on PhotoInterpChanged instead of on the raw photometric
        /// value, and applies the BitReversal.Table mapping without the IsKnownSoftware check.
        /// </summary>
        internal static void PostProcessBytes(TagWriter settings, ImGearDIB dib, byte[] data, int channel, DrawMode byteOrder)
        {
            if (settings.PhotoInterpChanged)
            {
                for (int length = data.GetLength(0), i = 0; i < length; i++)
                {
                    data[i] = (byte)(data[i] ^ 0xFF);
                }
            }

            if (settings.Compression3 == ImGearTIFFCompression.Uncompressed && settings.FillOrder == ChannelLayout.Separated)
            {
                for (int length = data.GetLength(0), i = 0; i < length; i++)
                {
                    data[i] = BitReversal.Table[data[i]];
                }
            }
        }

        /// <summary>
        /// Both parts are reinterpreted as unsigned, so a negative int stands for a value above
        /// int.MaxValue. In that case the larger part is set to int.MaxValue and the other is
        /// scaled by the same ratio, rounding to the nearest integer. Example: numerator
        /// 3,000,000,000 and denominator 1,000,000,000 become 2,147,483,647 and 715,827,882.
        /// </summary>
        private void ScaleResolution(ref int numerator, ref int denominator)
        {
            if (numerator < 0 || denominator < 0)
            {
                double unsignedNumerator = (uint)numerator;
                double unsignedDenominator = (uint)denominator;

                if (unsignedNumerator > unsignedDenominator)
                {
                    numerator = int.MaxValue;
                    denominator = (int)(numerator / unsignedNumerator * unsignedDenominator + 0.5);
                    return;
                }

                denominator = int.MaxValue;
                numerator = (int)(unsignedNumerator / unsignedDenominator * denominator + 0.5);
            }
        }

        /// <summary>
        /// Builds an empty raster page matching the tags in a TagWriter: color space from the
        /// photometric value and sample layout, then size, resolution, orientation, ICC profile and
        /// extra-channel descriptions. The settings object is changed on the way: BitsPerSample may
        /// be trimmed, IsTiled may be toggled and restored, and Orientation may be reset.
        /// </summary>
        public override ImGearRasterPage CreatePage(ImageDataBase data)
        {
            TagWriter settings = (TagWriter)data;
            ImGearRasterPage page = null;
            // Ex is the fallback color space; a multi-sample CFA image whose depth is not 16 keeps
            // it.
            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Ex);
            int extraCount = settings.ExtraSamples != null ? settings.ExtraSamples.Length : 0;
            int xNumerator, xDenominator, yNumerator, yDenominator;
            ImGearMetadataLeaf profileLeaf;
            ImGearExtraChannelInfo[] extraChannels;

            if (settings.SamplesPerPixel == 1 && settings.BitsPerSample[0] == 1)
            {
                colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
            }
            else if (settings.SamplesPerPixel - extraCount == 1)
            {
                if (((short)settings.PhotoInterpretation == 0 || settings.PhotoInterpretation == ImGearPhotoInterpretations.BLACKZERO) && settings.BitsPerSample[0] > 8)
                {
                    colorSpace = GetColorSpace(ImGearColorSpaceIDs.Gy, settings.ExtraSamples);
                }
                else if (settings.PhotoInterpretation == ImGearPhotoInterpretations.BLACKZERO || settings.PhotoInterpretation == ImGearPhotoInterpretations.CFA)
                {
                    colorSpace = GetColorSpace(ImGearColorSpaceIDs.Gy, settings.ExtraSamples);
                }
                else if (extraCount == 0)
                {
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                }
                else
                {
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I | ImGearColorSpaceIDs.Ex);
                }
            }
            else
            {
                switch (settings.PhotoInterpretation)
                {
                    case ImGearPhotoInterpretations.CFA:
                        // 16-bit CFA with several samples becomes Gy. A two-entry BitsPerSample is
                        // cut to one entry, and more than two samples per pixel is rejected as a
                        // bad header.
                        if (settings.BitsPerSample[0] == 16)
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);

                            if (settings.BitsPerSample.Length == 2)
                            {
                                settings.BitsPerSample = (int[])ArrayCodec.ResizeArray(settings.BitsPerSample, 1);
                            }

                            if (settings.SamplesPerPixel > 2)
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidPhotometricInterpretation(), (int)(short)settings.PhotoInterpretation);
                            }
                        }
                        break;
                    case ImGearPhotoInterpretations.YUV:
                    case ImGearPhotoInterpretations.RGB:
                    case ImGearPhotoInterpretations.YCBCR:
                        // YUV, RGB and YCbCr all map to RGB, with the extra-sample roles added by
                        // GetColorSpace.
                        colorSpace = GetColorSpace(ImGearColorSpaceIDs.RGB, settings.ExtraSamples);
                        break;
                    case ImGearPhotoInterpretations.CMYK:
                        if (extraCount == 0)
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
                        }
                        else
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYKEx);
                        }
                        break;
                    case ImGearPhotoInterpretations.CIELAB:
                        if (extraCount == 0)
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.LAB);
                        }
                        else
                        {
                            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.LAB | ImGearColorSpaceIDs.Ex);
                        }
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidPhotometricInterpretation(), (int)(short)settings.PhotoInterpretation);
                        break;
                }
            }

            // YCbCr data is accepted only with the two JPEG compressions; other compressions fail
            // here, after the color space has been chosen.
            if (settings.PhotoInterpretation == ImGearPhotoInterpretations.YCBCR && settings.Compression3 != ImGearTIFFCompression.JPEG && settings.Compression3 != ImGearTIFFCompression.JPEG_2)
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.YCbCrNotSupported());
            }

            // For 16-bit CFA or YUV data with JPEG_2 compression, the page gets the full image
            // size even when the file is tiled. To do this, IsTiled is cleared only while the page
            // is built and then set back, so other code still sees the tiled layout.
            bool rawJpegTiles = (settings.PhotoInterpretation == ImGearPhotoInterpretations.CFA || settings.PhotoInterpretation == ImGearPhotoInterpretations.YUV) && settings.BitsPerSample[0] == 16 && settings.Compression3 == ImGearTIFFCompression.JPEG_2;

            if (rawJpegTiles)
            {
                settings.IsTiled = false;
            }

            // Tiled files get a page the size of one tile; others get the full image width and
            // height.
            if (settings.IsTiled)
            {
                page = new ImGearRasterPage(settings.TileWidth, settings.TileHeight, colorSpace, settings.BitsPerSample, false);
            }
            else
            {
                page = new ImGearRasterPage(settings.ImageWidth, settings.ImageHeight, colorSpace, settings.BitsPerSample, false);
            }

            if (rawJpegTiles)
            {
                settings.IsTiled = true;
            }

            // The page's metadata child is the tag tree built from the settings; GetMetadata is
            // called again below to look for the ICC profile leaf.
            page.Metadata.Child = ((ImageDataBase)settings).GetMetadata();
            xNumerator = settings.Resolution.XNumerator;
            xDenominator = settings.Resolution.XDenominator;
            yNumerator = settings.Resolution.YNumerator;
            yDenominator = settings.Resolution.YDenominator;
            // Each axis is brought into int range separately, keeping its own ratio.
            this.ScaleResolution(ref xNumerator, ref xDenominator);
            this.ScaleResolution(ref yNumerator, ref yDenominator);
            page.DIB.ImageResolution = new ImGearResolution(xNumerator, xDenominator, yNumerator, yDenominator, settings.Resolution.Units);

            // Orientation values outside 1 to 8 are replaced with TOP_LEFT and a warning, rather
            // than failing the load.
            if ((int)settings.Orientation < 1 || (int)settings.Orientation > 8)
            {
                settings.Orientation = ImGearOrientationModes.TOP_LEFT;
                ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidOrientation());
            }

            page.Orientation = new ImGearOrientation(settings.Orientation);
            profileLeaf = ((ImageDataBase)settings).GetMetadata().Children.FindLeaf(ImGearTIFTagIDs.ICC_PROFILE);

            // A profile that cannot be parsed only raises CANT_READ_PROFILE as a warning, so the
            // page is still returned, without a profile.
            if (profileLeaf != null)
            {
                try
                {
                    page.ColorProfile = new ImGearColorProfile((byte[])profileLeaf.Data);
                }
                catch (Exception exception)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PROFILE, exception.Message);
                }
            }

            extraChannels = null;

            // When display info is present, the channel descriptions come from its records, and
            // Gray mode (first extra sample equal to 1) skips the first record. Without display
            // info, default channels are made for the extras not already counted as alpha in the
            // color space. Example: 2 extras with alpha in the space give 1 default channel.
            if (settings.DisplayInfoData != null)
            {
                ColorMode mode = settings.ExtraSamples != null && settings.ExtraSamples.Length != 0 && settings.ExtraSamples[0] == 1 ? ColorMode.Gray : ColorMode.None;
                extraChannels = ParseExtraChannels(settings.DisplayInfoData, settings.AlphaChannelNames, mode);
            }
            else
            {
                int channelCount = extraCount;

                if (colorSpace.ContainsAlpha)
                {
                    channelCount--;
                }

                if (channelCount > 0)
                {
                    extraChannels = CreateDefaultExtraChannels(channelCount);
                }
            }

            // Extra-channel info is attached only to AlignedDib pages; other DIB types get none.
            if (page.DIB is AlignedDib)
            {
                page.DIB.ExtraChannelInfo = extraChannels;
            }

            return page;
        }

        /// <summary>
        /// Adds the first extra sample's role to a base color space id: 1 adds P, 2 adds A, and any
        /// other value adds Ex. Having more than one extra sample also adds Ex. Example: RGB with
        /// extras {2, 0} gives RGB | A | Ex; null or empty extras give the base id alone.
        /// </summary>
        public static ImGearColorSpace GetColorSpace(ImGearColorSpaceIDs baseId, short[] extraSamples)
        {
            ImGearColorSpaceIDs id = baseId;

            if (extraSamples != null && extraSamples.Length != 0)
            {
                if (extraSamples[0] == 1)
                {
                    id |= ImGearColorSpaceIDs.P;
                }
                else if (extraSamples[0] == 2)
                {
                    id |= ImGearColorSpaceIDs.A;
                }
                else
                {
                    id |= ImGearColorSpaceIDs.Ex;
                }

                if (extraSamples.Length > 1)
                {
                    id |= ImGearColorSpaceIDs.Ex;
                }
            }

            return new ImGearColorSpace(id);
        }

        /// <summary>
        /// Converts a 16-bit HSV pixel to RGB in place. Each component is scaled down, the
        /// six-sector HSV formula is applied in doubles, and the results are scaled back up.
        /// </summary>
        internal static void ConvertHsvToRgb(ImGearPixel pixel)
        {
            int[] values = new int[3];
            double hue, saturation, value, red, green, blue;

            for (int i = 0; i < 3; i++)
            {
                // The byte cast keeps the scaled values in 0 to 255, so the hue maps into 0 to 360
                // degrees below.
                values[i] = (byte)(((ushort)pixel[i] * MathUtil.MaxValues[8] + MathUtil.HalfValues[16]) / MathUtil.MaxValues[16]);
            }

            hue = values[0];
            saturation = values[1];
            value = values[2];
            red = 0d;
            green = 0d;
            blue = 0d;
            hue = hue * 360d / 255d;
            saturation /= 255d;
            value /= 255d;

            if (value == 0d)
            {
                red = 0d;
                green = 0d;
                blue = 0d;
            }
            else if (saturation == 0d)
            {
                red = value;
                green = value;
                blue = value;
            }
            else
            {
                // The sector is the whole part of hue / 60 and fraction is the remainder; p, q and
                // t are the three mixed levels. Example: hue byte 128 is about 180.7 degrees,
                // sector 3, so red = p, green = q and blue = value.
                double position = hue / 60d;
                int sector = (int)position;
                double fraction = position - sector;
                double p = value * (1d - saturation);
                double q = value * (1d - saturation * fraction);
                double t = value * (1d - saturation * (1d - fraction));

                switch (sector)
                {
                    case 0:
                        red = value;
                        green = t;
                        blue = p;
                        break;
                    case 1:
                        red = q;
                        green = value;
                        blue = p;
                        break;
                    case 2:
                        red = p;
                        green = value;
                        blue = t;
                        break;
                    case 3:
                        red = p;
                        green = q;
                        blue = value;
                        break;
                    case 4:
                        red = t;
                        green = p;
                        blue = value;
                        break;
                    case 5:
                        red = value;
                        green = p;
                        blue = q;
                        break;
                    // A hue byte of 255 maps to 360 degrees and sector 6, which gets the same
                    // result as sector 0.
                    case 6:
                        red = value;
                        green = t;
                        blue = p;
                        break;
                    case -1:
                        red = value;
                        green = p;
                        blue = q;
                        break;
                }
            }

            red *= 255d;
            green *= 255d;
            blue *= 255d;
            // Truncation rather than rounding drops the fractional part of each channel before
            // scaling back.
            values[0] = (int)red;
            values[1] = (int)green;
            values[2] = (int)blue;

            for (int i = 0; i < 3; i++)
            {
                pixel[i] = (short)((uint)(values[i] * (int)MathUtil.MaxValues[16] + (int)MathUtil.HalfValues[8]) / MathUtil.MaxValues[8]);
            }
        }

        /// <summary>
        /// Looks up a direct child of the tree by numeric tag id. A null result passes through the
        /// cast, but a found node that is not a leaf throws InvalidCastException.
        /// </summary>
        public static ImGearMetadataLeaf FindTagLeaf(ImGearMetadataTree tree, ImGearTIFTagIDs tag)
        {
            return (ImGearMetadataLeaf)tree.Children.LookUp((int)tag);
        }

        /// <summary>
        /// Builds count mask channels with the same defaults: a 16-bit RGB color of 65535, 0, 0,
        /// ColorIndicatesSelectedArea mode and opacity 50. Names carry a one-based suffix, so count
        /// 2 gives the prefix followed by 1 and by 2.
        /// </summary>
        public static ImGearExtraChannelInfo[] CreateDefaultExtraChannels(int count)
        {
            ImGearExtraChannelInfo[] channels = new ImGearExtraChannelInfo[count];

            for (int index = 0; index < count; index++)
            {
                ImGearPixel color = new ImGearPixel(3, 16);
                color[0] = 65535;
                color[1] = 0;
                color[2] = 0;
                channels[index] = new ImGearMaskColorChannelInfo(ImGearMaskChannelModes.ColorIndicatesSelectedArea, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), color);
                (channels[index] as ImGearMaskColorChannelInfo).Opacity = 50;
                channels[index].Name = ResourceStrings.ChannelNamePrefix() + (index + 1).ToString();
            }

            return channels;
        }

        /// <summary>
        /// Reads channel descriptions from display-info records of 14 bytes each; bytes past the
        /// last full record are ignored. Bytes 0-1 hold a big-endian color-space code, the color
        /// starts at byte 2, bytes 10-11 hold the opacity and byte 12 the kind. Names are taken by
        /// record index, so in Gray mode the first record and the first name are both skipped and
        /// the output is one entry shorter.
        /// </summary>
        public static ImGearExtraChannelInfo[] ParseExtraChannels(byte[] displayInfo, string[] names, ColorMode mode)
        {
            int recordCount = displayInfo.GetLength(0) / 14;
            bool skipFirst = mode == ColorMode.Gray;
            ImGearExtraChannelInfo[] channels = new ImGearExtraChannelInfo[skipFirst ? recordCount - 1 : recordCount];

            for (int record = skipFirst ? 1 : 0; record < recordCount; record++)
            {
                int index = skipFirst ? record - 1 : record;

                /// <summary>
                /// In Rgb mode, record 0 becomes a plain channel that carries only its name; its
                /// color bytes are not read.
                /// </summary>
                if (mode == ColorMode.Rgb && record == 0)
                {
                    channels[index] = new ImGearExtraChannelInfo();

                    if (names != null && names.Length > record)
                    {
                        channels[index].Name = names[record];
                    }
                }
                else
                {
                    byte kind = displayInfo[record * 14 + 12];
                    short colorSpaceCode = (short)(displayInfo[record * 14] << 8 | displayInfo[record * 14 + 1]);
                    short opacity = (short)(displayInfo[record * 14 + 10] << 8 | displayInfo[record * 14 + 11]);

                    // Codes 0, 1, 2, 7 and 8 are component colors read as 16-bit big-endian
                    // values; every other code is treated as a spot-color vendor id.
                    if (colorSpaceCode == 0 || colorSpaceCode == 1 || colorSpaceCode == 2 || colorSpaceCode == 7 || colorSpaceCode == 8)
                    {
                        int componentCount = 3;
                        ImGearColorSpaceIDs colorSpaceId = ImGearColorSpaceIDs.Ex;

                        switch (colorSpaceCode)
                        {
                            case 0:
                                colorSpaceId = ImGearColorSpaceIDs.RGB;
                                break;
                            case 1:
                                colorSpaceId = ImGearColorSpaceIDs.RGB;
                                break;
                            case 2:
                                colorSpaceId = ImGearColorSpaceIDs.CMYK;
                                componentCount = 4;
                                break;
                            case 7:
                                colorSpaceId = ImGearColorSpaceIDs.LAB;
                                break;
                            case 8:
                                colorSpaceId = ImGearColorSpaceIDs.Gy;
                                componentCount = 1;
                                break;
                        }

                        ImGearPixel color = new ImGearPixel(componentCount, 16);
                        ImGearColorSpace colorSpace;

                        for (int component = 0; component < componentCount; component++)
                        {
                            color[component] = displayInfo[record * 14 + 2 + component * 2] << 8 | displayInfo[record * 14 + 3 + component * 2];
                        }

                        // LAB components are rescaled: L goes from 0 to 10000 into 0 to 65535, and
                        // a and b are scaled by 255 / 100 around 32767. Example: L 5000 gives
                        // 32767, and a 100 gives 33022.
                        if (colorSpaceId == ImGearColorSpaceIDs.LAB)
                        {
                            color[0] = color[0] * 65535 / 10000;
                            color[1] = color[1] * 255 / 100 + 32767;
                            color[2] = color[2] * 255 / 100 + 32767;
                        }

                        // Code 1 is converted from HSV, so the channel color matches the RGB id
                        // chosen for it.
                        if (colorSpaceCode == 1)
                        {
                            ConvertHsvToRgb(color);
                        }

                        colorSpace = new ImGearColorSpace(colorSpaceId);

                        // Kinds 0 and 1 give mask channels that differ only in whether the color
                        // marks the selected or the masked area. Kind 2 gives a color channel, and
                        // any other kind gives a plain channel with no color.
                        if (kind == 0 || kind == 1)
                        {
                            ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.ColorIndicatesSelectedArea;

                            if (kind == 1)
                            {
                                maskMode = ImGearMaskChannelModes.ColorIndicatesMaskedArea;
                            }

                            channels[index] = new ImGearMaskColorChannelInfo(maskMode, colorSpace, color);
                            (channels[index] as ImGearMaskColorChannelInfo).Opacity = opacity;
                        }
                        else if (kind == 2)
                        {
                            channels[index] = new ImGearColorChannelInfo(colorSpace, color);
                            (channels[index] as ImGearColorChannelInfo).Opacity = opacity;
                        }
                        else
                        {
                            channels[index] = new ImGearExtraChannelInfo();
                        }
                    }
                    else
                    {
                        long colorId = 0L;
                        uint lowPart = 0u;
                        uint highPart = 0u;
                        ImGearSpotColorVendorID vendor;
                        ImGearColorBook book;
                        ImGearColorBookColor bookColor;

                        // The spot-color id is a 48-bit big-endian number from bytes 2-7: two high
                        // bytes, then four low bytes. Example: 00 01 00 00 00 2A gives 4294967296
                        // + 42 = 4294967338.
                        for (byte i = 0; i < 2; i++)
                        {
                            highPart |= (uint)displayInfo[record * 14 + 2 + i] << 8 * (1 - i);
                        }

                        for (byte i = 0; i < 4; i++)
                        {
                            lowPart |= (uint)displayInfo[record * 14 + 4 + i] << 8 * (3 - i);
                        }

                        colorId = (long)highPart << 32 | lowPart;
                        vendor = (ImGearSpotColorVendorID)colorSpaceCode;
                        book = ImGearColorBooks.Get(vendor);
                        bookColor = null;

                        // When the vendor has no color book, its synonyms are tried in order and
                        // the first one that has a book is used. An id not found in any book only
                        // raises a warning, and the channel is still created from the vendor code
                        // and id.
                        if (book == null)
                        {
                            foreach (ImGearSpotColorVendorID synonym in ImGearColorBooks.GetSynonyms(vendor))
                            {
                                book = ImGearColorBooks.Get(synonym);

                                if (book != null)
                                {
                                    bookColor = book.Get(colorId);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bookColor = book.Get(colorId);
                        }

                        if (bookColor == null)
                        {
                            ImGearWarning.Raise(ImGearErrorCodes.SPOT_COLOR_IS_UNKNOWN, ResourceStrings.UnknownSpotColor());
                        }

                        if (kind == 0 || kind == 1)
                        {
                            ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.ColorIndicatesSelectedArea;

                            if (kind == 1)
                            {
                                maskMode = ImGearMaskChannelModes.ColorIndicatesMaskedArea;
                            }

                            channels[index] = new ImGearMaskSpotChannelInfo(maskMode, (ImGearSpotColorVendorID)(int)colorSpaceCode, colorId);
                            (channels[index] as ImGearMaskSpotChannelInfo).Opacity = opacity;
                        }
                        else if (kind == 2)
                        {
                            channels[index] = new ImGearSpotChannelInfo((ImGearSpotColorVendorID)(int)colorSpaceCode, colorId);
                            (channels[index] as ImGearSpotChannelInfo).Opacity = opacity;
                        }
                        else
                        {
                            channels[index] = new ImGearExtraChannelInfo();
                        }
                    }

                    if (names != null && names.Length > record)
                    {
                        channels[index].Name = names[record];
                    }
                }
            }

            return channels;
        }

        /// <summary>
        /// Brings a resolution to units a TIFF file can state (inches, centimetres or none): metres
        /// and tens of inches or centimetres become inches.
        /// </summary>
        public static void UpdateResolution(ref ImGearResolution resolution)
        {
            if (resolution.Units != ImGearResolutionUnits.INCHES && resolution.Units != ImGearResolutionUnits.CENTIMETERS && resolution.Units != ImGearResolutionUnits.NO_ABS)
            {
                resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            }
        }

        /// <summary>
        /// Delegates to BuildResolution, passing INCHES as the units argument.
        /// </summary>
        public static ImGearResolution GetResolution(ImGearMetadataTree tree)
        {
            return BuildResolution(tree, ImGearResolutionUnits.INCHES);
        }
    }
}
