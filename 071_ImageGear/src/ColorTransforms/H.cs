/*
 * Turns image pixels held as byte, short or int arrays into output bytes, three per pixel in blue,
 * green, red order for most processors, optionally through a color profile, alpha blending and
 * lookup tables. PixelProcessor.CreateProcessor picks a subclass from the color space and channel
 * depths, and BeginRow and Process are the per-row and per-pixel entry points. Converter-based
 * processors pass the converter either the pixel (Transfer) or themselves as a reader (WriteTo).
 * The row-caching transforms convert a whole row the first time that row is seen and afterwards
 * only record the column, so Convert must follow Transfer or WriteTo for the same pixel. Alpha
 * readers without a converter scale each channel to a byte and blend it over the background, and
 * within any one processor the single LUT is applied in one place only.
 */
namespace ColorTransforms
{
    using System;

    /// <summary>
    /// Converts one source row at a time through the base Transform and keeps the result, so later
    /// pixels of the same row are served from LutBuffer without another transform call. Source
    /// pixels supply four bytes each, and the output keeps three per pixel.
    /// </summary>
    internal class Rgba32Transform : ColorSpaces.ProfileTransform
    {
        /// <summary>
        /// The row's input pixels packed into four-byte slots, rebuilt whenever a new row is
        /// converted.
        /// </summary>
        protected byte[] ScratchBuffer;
        /// <summary>
        /// Three converted bytes per pixel for the row last converted; Convert indexes it by Gap *
        /// 3.
        /// </summary>
        protected byte[] LutBuffer;

        public Rgba32Transform(ImageGear.Core.ImGearColorProfile sourceProfile, ImageGear.Core.ImGearColorProfile targetProfile)
            : base(sourceProfile, targetProfile)
        {
        }

        /// <summary>
        /// Converts the whole row only when row differs from the row recorded in Stride. Example:
        /// with Depth 100, the first call for row 7 converts all 100 pixels, and every later call
        /// for row 7 only stores the column.
        /// </summary>
        public override void Transfer(byte[] source, int offset, int row, int column)
        {
            if (this.Stride != row)
            {
                // offset points at the requested column, so stepping back column * Precision moves
                // it to the row's first pixel. Example: column 5 with Precision 4 moves it back 20
                // bytes.
                offset -= column * this.Precision;
                this.ScratchBuffer = new byte[this.Depth * 4];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 4;
                    // Source pixels are Precision bytes apart while the scratch slots are exactly
                    // four apart, so any source bytes past the fourth in a pixel are skipped.
                    int position = index * this.Precision;
                    this.ScratchBuffer[target] = source[offset + position];
                    this.ScratchBuffer[target + 1] = source[offset + position + 1];
                    this.ScratchBuffer[target + 2] = source[offset + position + 2];
                    this.ScratchBuffer[target + 3] = source[offset + position + 3];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                // Runs the transform over all Depth pixels at once, reading with a step of 4 and
                // writing with a step of 3.
                this.Transform.A(this.ScratchBuffer, 0, 4, this.LutBuffer, 0, 3, this.Depth);
                // Set only after the transform returns, so a conversion that throws leaves the row
                // marked as not yet converted and the next call retries it.
                this.Stride = row;
            }

            // Updated on every call, whether or not the row was cached, because Convert uses it to
            // pick this pixel's bytes.
            this.Gap = column;
        }

        /// <summary>
        /// Uses the same row caching as Transfer, but takes pixels from a BufferedPixelProcessor.
        /// offset is the row start and step is the element distance between pixels, so pixel index
        /// is read at offset + index * step.
        /// </summary>
        public override void WriteTo(Conversion.BufferedPixelProcessor reader, int offset, int step, int row, int column)
        {
            if (this.Stride != row)
            {
                this.ScratchBuffer = new byte[this.Depth * 4];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 4;
                    // ReadRow overwrites the reader's shared buffer, so the bytes must be copied
                    // before the next pixel is read. After the loop that buffer holds the row's
                    // last pixel.
                    reader.ReadRow(offset + index * step);
                    this.ScratchBuffer[target] = reader.Buffer()[0];
                    this.ScratchBuffer[target + 1] = reader.Buffer()[1];
                    this.ScratchBuffer[target + 2] = reader.Buffer()[2];
                    this.ScratchBuffer[target + 3] = reader.Buffer()[3];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                this.Transform.A(this.ScratchBuffer, 0, 4, this.LutBuffer, 0, 3, this.Depth);
                this.Stride = row;
            }

            this.Gap = column;
        }

        /// <summary>
        /// Copies the cached bytes for column Gap and does not read source. The order is reversed:
        /// LutBuffer's first byte lands at targetOffset + 2, the slot the processors map with
        /// RedLUT. Example: Gap 3 reads LutBuffer[9], [10] and [11].
        /// </summary>
        public override void Convert(byte[] source, int sourceOffset, byte[] target, int targetOffset)
        {
            int index = this.Gap * 3;
            target[targetOffset + 2] = this.LutBuffer[index];
            target[targetOffset + 1] = this.LutBuffer[index + 1];
            target[targetOffset] = this.LutBuffer[index + 2];
        }
    }

    /// <summary>
    /// Same row-caching scheme as Rgba32Transform, but it reads three bytes per source pixel, so
    /// the scratch row is Depth * 3 bytes.
    /// </summary>
    internal class Rgb24Transform : ColorSpaces.ProfileTransform
    {
        protected byte[] ScratchBuffer;
        protected byte[] LutBuffer;

        public Rgb24Transform(ImageGear.Core.ImGearColorProfile sourceProfile, ImageGear.Core.ImGearColorProfile targetProfile)
            : base(sourceProfile, targetProfile)
        {
        }

        public override void Transfer(byte[] source, int offset, int row, int column)
        {
            if (this.Stride != row)
            {
                // Rewinds from the requested column to the row start, as in Rgba32Transform.
                offset -= column * this.Precision;
                this.ScratchBuffer = new byte[this.Depth * 3];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 3;
                    int position = index * this.Precision;
                    this.ScratchBuffer[target] = source[offset + position];
                    this.ScratchBuffer[target + 1] = source[offset + position + 1];
                    this.ScratchBuffer[target + 2] = source[offset + position + 2];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                // Input and output steps are both 3 here.
                this.Transform.A(this.ScratchBuffer, 0, 3, this.LutBuffer, 0, 3, this.Depth);
                this.Stride = row;
            }

            this.Gap = column;
        }

        public override void WriteTo(Conversion.BufferedPixelProcessor reader, int offset, int step, int row, int column)
        {
            if (this.Stride != row)
            {
                this.ScratchBuffer = new byte[this.Depth * 3];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 3;
                    // Only the first three bytes of the reader's buffer are used, so any fourth
                    // channel such as alpha is not passed to the transform.
                    reader.ReadRow(offset + index * step);
                    this.ScratchBuffer[target] = reader.Buffer()[0];
                    this.ScratchBuffer[target + 1] = reader.Buffer()[1];
                    this.ScratchBuffer[target + 2] = reader.Buffer()[2];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                this.Transform.A(this.ScratchBuffer, 0, 3, this.LutBuffer, 0, 3, this.Depth);
                this.Stride = row;
            }

            this.Gap = column;
        }

        /// <summary>
        /// Same as Rgba32Transform.Convert: column Gap, reversed byte order, source unused.
        /// </summary>
        public override void Convert(byte[] source, int sourceOffset, byte[] target, int targetOffset)
        {
            int index = this.Gap * 3;
            target[targetOffset + 2] = this.LutBuffer[index];
            target[targetOffset + 1] = this.LutBuffer[index + 1];
            target[targetOffset] = this.LutBuffer[index + 2];
        }
    }

    /// <summary>
    /// Same code as Rgb24Transform. The two alpha compositing transforms derive from it, reuse its
    /// LutBuffer and Gap, and replace only Convert.
    /// </summary>
    internal class Rgb24LutTransform : ColorSpaces.ProfileTransform
    {
        protected byte[] ScratchBuffer;
        protected byte[] LutBuffer;

        public Rgb24LutTransform(ImageGear.Core.ImGearColorProfile sourceProfile, ImageGear.Core.ImGearColorProfile targetProfile)
            : base(sourceProfile, targetProfile)
        {
        }

        public override void Transfer(byte[] source, int offset, int row, int column)
        {
            if (this.Stride != row)
            {
                offset -= column * this.Precision;
                this.ScratchBuffer = new byte[this.Depth * 3];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 3;
                    int position = index * this.Precision;
                    this.ScratchBuffer[target] = source[offset + position];
                    this.ScratchBuffer[target + 1] = source[offset + position + 1];
                    this.ScratchBuffer[target + 2] = source[offset + position + 2];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                // Converts three bytes per pixel for the whole row; Gap then selects the column in
                // Convert.
                this.Transform.A(this.ScratchBuffer, 0, 3, this.LutBuffer, 0, 3, this.Depth);
                this.Stride = row;
            }

            this.Gap = column;
        }

        public override void WriteTo(Conversion.BufferedPixelProcessor reader, int offset, int step, int row, int column)
        {
            if (this.Stride != row)
            {
                this.ScratchBuffer = new byte[this.Depth * 3];
                for (int index = 0; index < this.Depth; index++)
                {
                    int target = index * 3;
                    // Reads one pixel per call through the reader and keeps its first three
                    // channel bytes.
                    reader.ReadRow(offset + index * step);
                    this.ScratchBuffer[target] = reader.Buffer()[0];
                    this.ScratchBuffer[target + 1] = reader.Buffer()[1];
                    this.ScratchBuffer[target + 2] = reader.Buffer()[2];
                }

                this.LutBuffer = new byte[this.Depth * 3];
                this.Transform.A(this.ScratchBuffer, 0, 3, this.LutBuffer, 0, 3, this.Depth);
                this.Stride = row;
            }

            this.Gap = column;
        }

        public override void Convert(byte[] source, int sourceOffset, byte[] target, int targetOffset)
        {
            int index = this.Gap * 3;
            target[targetOffset + 2] = this.LutBuffer[index];
            target[targetOffset + 1] = this.LutBuffer[index + 1];
            target[targetOffset] = this.LutBuffer[index + 2];
        }
    }
}

namespace PngCodec
{
    using ImageGear.Core;
    using ColorTransforms;

    /// <summary>
    /// Blends each converted pixel with FillColor using the alpha byte at source[sourceOffset + 3].
    /// The source must therefore hold a fourth byte per pixel, even though the base transform
    /// converts only the first three.
    /// </summary>
    internal class AlphaCompositeTransform : Rgb24LutTransform
    {
        public AlphaCompositeTransform(ImGearColorProfile sourceProfile, ImGearColorProfile targetProfile)
            : base(sourceProfile, targetProfile)
        {
        }

        public override void Convert(byte[] source, int sourceOffset, byte[] target, int targetOffset)
        {
            // Computes (128 + (255 - a) * fill + a * color) / 255 per channel. The two weights sum
            // to 255, so the result stays at or below 255 and needs no clamp.
            uint alpha = source[sourceOffset + 3];
            uint inverse = (uint)(255 - alpha);
            int index = this.Gap * 3;
            // Examples: a = 255 gives the color, a = 0 gives the fill, and a = 128 with color 200
            // over fill 0 gives (128 + 25600) / 255 = 100.
            target[targetOffset + 2] = (byte)((128 + inverse * this.FillColor.Red + alpha * this.LutBuffer[index]) / 255u);
            target[targetOffset + 1] = (byte)((128 + inverse * this.FillColor.Green + alpha * this.LutBuffer[index + 1]) / 255u);
            target[targetOffset] = (byte)((128 + inverse * this.FillColor.Blue + alpha * this.LutBuffer[index + 2]) / 255u);
        }
    }
}
namespace PngCodec
{
    using ImageGear.Core;
    using ColorTransforms;

    /// <summary>
    /// Adds FillColor, weighted by 255 minus alpha, to the converted color without scaling that
    /// color, which treats the color as already multiplied by alpha.
    /// </summary>
    internal class AlphaCompositeLutTransform : Rgb24LutTransform
    {
        public AlphaCompositeLutTransform(ImGearColorProfile sourceProfile, ImGearColorProfile targetProfile)
            : base(sourceProfile, targetProfile)
        {
        }

        public override void Convert(byte[] source, int sourceOffset, byte[] target, int targetOffset)
        {
            uint inverse = (uint)(255 - source[sourceOffset + 3]);
            int index = this.Gap * 3;
            // The sum can pass 255, so ClampToByte caps it. Example: alpha 128 and fill 255 add
            // (128 + 127 * 255) / 255 = 127, so color 100 becomes 227 and color 200 gives 327,
            // clamped to 255.
            target[targetOffset + 2] = this.ClampToByte(this.LutBuffer[index] + (128 + inverse * this.FillColor.Red) / 255u);
            target[targetOffset + 1] = this.ClampToByte(this.LutBuffer[index + 1] + (128 + inverse * this.FillColor.Green) / 255u);
            target[targetOffset] = this.ClampToByte(this.LutBuffer[index + 2] + (128 + inverse * this.FillColor.Blue) / 255u);
        }
    }
}
namespace Imaging
{
    using System;
    using ImageGear.Core;
    using App.ByteConversion;
    using BitmapCodec;
    using Conversion;
    using ColorSpaces;
    using Annotations.Model;

    /// <summary>
    /// Base for per-pixel converters. The constructor captures image layout and decides which LUTs
    /// are usable, and CreateProcessor selects the subclass.
    /// </summary>
    internal abstract class PixelProcessor
    {
        /// <summary>
        /// Set from image.GetStride() and multiplied by the row index in every offset below, so it
        /// acts as the distance in array elements between rows.
        /// </summary>
        protected int BytesPerPixel;
        protected int ChannelCount;
        protected int ColorChannelCount;
        protected ImGearLUT Lut;
        protected ImGearRGBLUT RgbLut;
        protected bool HasExtraChannels;
        protected ImGearExtraChannelInfo[] ExtraChannelInfo;
        /// <summary>
        /// Null unless the color space has extra channels and the image supplies info for them;
        /// each subclass that uses it checks for null first.
        /// </summary>
        protected ExtraChannelCompositor ExtraChannelProcessor;

        public PixelProcessor(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
        {
            this.BytesPerPixel = image.GetStride();
            this.ChannelCount = image.ChannelCount;
            this.ColorChannelCount = image.ColorSpace.ColorChannelCount;
            this.HasExtraChannels = image.ColorSpace.ContainsExtra;
            this.ExtraChannelInfo = image.ExtraChannelInfo;
            if (this.HasExtraChannels && this.ExtraChannelInfo != null)
            {
                this.ExtraChannelProcessor = new ExtraChannelCompositor(image.ColorSpace.ExtraStartIndex, this.ExtraChannelInfo, displayChannels, state);
            }

            // A LUT is kept only if it is a full or linear LUT whose input depth equals the image
            // bit depth and whose output depth is 8. Any other LUT is dropped without error, and
            // the readers then fall back to their scale and offset tables.
            this.Lut = null;
            if (lut != null && ((lut != null && lut is ImGearFullLUT) || (lut != null && lut is ImGearLinearLUT)) && lut.InputDepth == image.BitDepth && lut.OutputDepth == 8)
            {
                this.Lut = lut;
            }

            this.RgbLut = null;
            // The RGB LUT is used only when all three channel LUTs exist and each maps 8 bits to 8
            // bits; one missing or differently sized table disables all three.
            if (multichannelLut != null && multichannelLut is ImGearRGBLUT)
            {
                ImGearRGBLUT imGearRGBLUT = (ImGearRGBLUT)multichannelLut;
                if (imGearRGBLUT.BlueLUT != null && imGearRGBLUT.BlueLUT.InputDepth == 8 && imGearRGBLUT.BlueLUT.OutputDepth == 8 && imGearRGBLUT.GreenLUT != null && imGearRGBLUT.GreenLUT.InputDepth == 8 && imGearRGBLUT.GreenLUT.OutputDepth == 8 && imGearRGBLUT.RedLUT != null && imGearRGBLUT.RedLUT.InputDepth == 8 && imGearRGBLUT.RedLUT.OutputDepth == 8)
                {
                    this.RgbLut = imGearRGBLUT;
                }
            }
        }

        /// <summary>
        /// Called at the start of a row. Converter-based subclasses forward the row to their
        /// converter, and the default does nothing.
        /// </summary>
        public virtual void BeginRow(int row)
        {
        }

        /// <summary>
        /// Writes pixel (row, column) into target starting at offset.
        /// </summary>
        public abstract void Process(byte[] target, int offset, int row, int column);

        /// <summary>
        /// Routes by color space and channel depths. Example: an RGBA image passing the depth check
        /// gets RgbaPixelProcessor, while an image with alpha that fails it goes through
        /// QuadPixelProcessor.CreateReader, which chooses by depth.
        /// </summary>
        public static PixelProcessor CreateProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
        {
            ImGearColorSpace colorSpace = image.ColorSpace;
            // Only images passing this check on their channel depths and BmpWriter.BitsPerByte
            // reach the switch; all others are routed by alpha alone.
            if (LutDepthChecks.A(image.ChannelDepths, BmpWriter.BitsPerByte))
            {
                // Masking with -1025 clears only the 1024 bit of the ID, so IDs that differ in
                // that bit alone take the same case.
                switch (colorSpace.Value & (ImGearColorSpaceIDs)(-1025))
                {
                    case ImGearColorSpaceIDs.RGB:
                        return new RgbPixelProcessor(image, profile, lut, multichannelLut, displayChannels, state);
                    case ImGearColorSpaceIDs.RGBA:
                        return new RgbaPixelProcessor(image, profile, lut, multichannelLut, background, displayChannels, state);
                    case ImGearColorSpaceIDs.RGBPA:
                        return new RgbPremultipliedPixelProcessor(image, profile, lut, multichannelLut, background, displayChannels, state);
                    default:
                        // In this branch any remaining color space with alpha gets
                        // Gray8SampleReader, which reads a first channel, an alpha channel and
                        // then extras, all as bytes.
                        if (colorSpace.ContainsAlpha)
                        {
                            return new Gray8SampleReader(image, lut, multichannelLut, background, displayChannels);
                        }

                        return new RgbGenericPixelProcessor(image, profile, lut, multichannelLut, displayChannels, state);
                }
            }

            if (colorSpace.ContainsAlpha)
            {
                return QuadPixelProcessor.CreateReader(image, lut, multichannelLut, background, displayChannels);
            }

            return BufferedPixelProcessor.Create(image, profile, lut, multichannelLut, displayChannels, state);
        }

        /// <summary>
        /// Caps value at 255 before the byte cast; used after divisions whose result can exceed a
        /// byte.
        /// </summary>
        protected byte ClampToByte(uint value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }

        /// <summary>
        /// Same cap for the 64-bit results of the 32-bit sample paths.
        /// </summary>
        protected byte ClampToByteWide(ulong value)
        {
            return (byte)Math.Max(0UL, Math.Min(255UL, value));
        }
    }
}

namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Handles RGB images through a profiled ColorConverter, then optionally composites extra
    /// channels and applies the single LUT and the RGB LUT to the three output bytes.
    /// </summary>
    internal class RgbPixelProcessor : PixelProcessor
    {
        private ColorConverter converter;
        private byte[] pixels;

        public RgbPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
            // Built for the image width and channel count; state.Tiles is passed only when a
            // resample state is given.
            this.converter = ColorConverter.GetProfiledConverter(image.ColorSpace.Value, profile, image.Width, image.ChannelCount, state == null ? null : state.Tiles);
        }

        /// <summary>
        /// Forwards the row to the converter before any pixel of that row is processed.
        /// </summary>
        public override void BeginRow(int row)
        {
            this.converter.SetStride(row);
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            // Example: row 2, column 5, 300 elements per row and 3 channels gives position 2 * 300
            // + 5 * 3 = 615.
            int position = row * this.BytesPerPixel + column * this.ChannelCount;
            // Transfer must come first: it prepares the converter for this pixel, and Convert then
            // writes the result into target.
            this.converter.Transfer(this.pixels, position, row, column);
            this.converter.Convert(this.pixels, position, target, offset);
            if (this.ExtraChannelProcessor != null)
            {
                // Runs after conversion and before both LUTs, so the LUTs see the composited
                // bytes.
                this.ExtraChannelProcessor.Composite(this.pixels, row * this.BytesPerPixel + column * this.ChannelCount, target, offset);
            }

            if (this.Lut != null)
            {
                // Applied to all three bytes; when both LUTs are present, the RGB LUT below maps
                // this LUT's output.
                target[offset] = (byte)this.Lut[target[offset]];
                target[offset + 1] = (byte)this.Lut[target[offset + 1]];
                target[offset + 2] = (byte)this.Lut[target[offset + 2]];
            }

            if (this.RgbLut != null)
            {
                // Output is blue, green, red, so BlueLUT maps offset and RedLUT maps offset + 2.
                target[offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
                target[offset + 1] = (byte)this.RgbLut.GreenLUT[target[offset + 1]];
                target[offset + 2] = (byte)this.RgbLut.RedLUT[target[offset + 2]];
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Same pipeline as RgbPixelProcessor for RGBA images, with the background handed to the
    /// converter. It keeps the base BeginRow, which does nothing.
    /// </summary>
    internal class RgbaPixelProcessor : PixelProcessor
    {
        private ColorConverter converter;
        private byte[] pixels;

        public RgbaPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
            this.converter = ColorConverter.GetProfiledConverter(image.ColorSpace.Value, profile, image.Width, image.ChannelCount, state == null ? null : state.Tiles);
            // Set once here; the alpha compositing transforms read FillColor in every Convert
            // call.
            this.converter.FillColor = background;
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            int position = row * this.BytesPerPixel + column * this.ChannelCount;
            this.converter.Transfer(this.pixels, position, row, column);
            this.converter.Convert(this.pixels, position, target, offset);
            if (this.ExtraChannelProcessor != null)
            {
                this.ExtraChannelProcessor.Composite(this.pixels, row * this.BytesPerPixel + column * this.ChannelCount, target, offset);
            }

            if (this.Lut != null)
            {
                target[offset] = (byte)this.Lut[target[offset]];
                target[offset + 1] = (byte)this.Lut[target[offset + 1]];
                target[offset + 2] = (byte)this.Lut[target[offset + 2]];
            }

            if (this.RgbLut != null)
            {
                target[offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
                target[offset + 1] = (byte)this.RgbLut.GreenLUT[target[offset + 1]];
                target[offset + 2] = (byte)this.RgbLut.RedLUT[target[offset + 2]];
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Same pipeline for premultiplied RGBA; the blend used depends on the converter
    /// GetProfiledConverter returns for this color space.
    /// </summary>
    internal class RgbPremultipliedPixelProcessor : PixelProcessor
    {
        private ColorConverter converter;
        private byte[] pixels;

        public RgbPremultipliedPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
            this.converter = ColorConverter.GetProfiledConverter(image.ColorSpace.Value, profile, image.Width, image.ChannelCount, state == null ? null : state.Tiles);
            // The background reaches the converter as FillColor, as in RgbaPixelProcessor.
            this.converter.FillColor = background;
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            int position = row * this.BytesPerPixel + column * this.ChannelCount;
            this.converter.Transfer(this.pixels, position, row, column);
            this.converter.Convert(this.pixels, position, target, offset);
            if (this.ExtraChannelProcessor != null)
            {
                this.ExtraChannelProcessor.Composite(this.pixels, row * this.BytesPerPixel + column * this.ChannelCount, target, offset);
            }

            if (this.Lut != null)
            {
                target[offset] = (byte)this.Lut[target[offset]];
                target[offset + 1] = (byte)this.Lut[target[offset + 1]];
                target[offset + 2] = (byte)this.Lut[target[offset + 2]];
            }

            if (this.RgbLut != null)
            {
                target[offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
                target[offset + 1] = (byte)this.RgbLut.GreenLUT[target[offset + 1]];
                target[offset + 2] = (byte)this.RgbLut.RedLUT[target[offset + 2]];
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using ColorSpaces;
    using App.ByteConversion;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Base for images with alpha that are read without a color converter. ComputeSamples fills
    /// Samples with byte values, and Process blends the color over Background and writes blue,
    /// green, red.
    /// </summary>
    internal abstract class QuadPixelProcessor : PixelProcessor
    {
        /// <summary>
        /// Per-channel tables looked up by channel bit depth. Without a LUT each sample becomes
        /// (value * 255 + offset) / scale, capped at 255.
        /// </summary>
        protected uint[] ChannelScales;
        protected uint[] ChannelOffsets;
        /// <summary>
        /// Samples[0..2] hold color, Samples[3] alpha and Samples[4..] the extra channels, which is
        /// why the array is four bytes plus the extra channel count.
        /// </summary>
        protected byte[] Samples;
        protected int ExtraChannelCount;
        protected bool IsPremultiplied;
        protected IImGearRGBQuad Background;
        protected bool IsGrayscale;

        public QuadPixelProcessor(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, displayChannels, null)
        {
            int[] channelDepths = image.ChannelDepths;
            this.ChannelScales = new uint[image.ChannelCount];
            this.ChannelOffsets = new uint[image.ChannelCount];
            this.ExtraChannelCount = image.ColorSpace.GetExtraChannelCount(image.ChannelCount);
            this.Samples = new byte[4 + this.ExtraChannelCount];
            for (int index = 0; index < this.ChannelCount; index++)
            {
                this.ChannelScales[index] = MathUtil.cxg[channelDepths[index]];
                this.ChannelOffsets[index] = MathUtil.cxh[channelDepths[index]];
            }

            this.Background = background;
            this.IsPremultiplied = image.ColorSpace.IsPremultiplied;
            // Tested as a bit, so any ID with the Gy bit set counts as grayscale.
            this.IsGrayscale = (image.ColorSpace.Value & ImGearColorSpaceIDs.Gy) != 0;
        }

        protected abstract void ComputeSamples(int offset);

        public override void Process(byte[] target, int offset, int row, int column)
        {
            this.ComputeSamples(row * this.BytesPerPixel + column * this.ChannelCount);
            // For premultiplied data the color keeps full weight and only the background is
            // scaled. Example, alpha 128 over background 255: straight color 50 gives (128 * 50 +
            // 127 * 255) / 255 = 152, while premultiplied color 50 gives 50 + 127 = 177.
            uint alpha = (uint)(this.IsPremultiplied ? 255 : this.Samples[3]);
            uint inverse = (uint)(255 - this.Samples[3]);
            // Samples[2] goes to offset, the blue slot. The division truncates, and the clamp
            // matters for premultiplied sums above 255.
            target[offset++] = this.ClampToByte((alpha * (uint)this.Samples[2] + inverse * this.Background.Blue) / 255u);
            target[offset++] = this.ClampToByte((alpha * (uint)this.Samples[1] + inverse * this.Background.Green) / 255u);
            target[offset++] = this.ClampToByte((alpha * (uint)this.Samples[0] + inverse * this.Background.Red) / 255u);
            if (this.ExtraChannelProcessor != null)
            {
                // offset has advanced by 3, so offset - 3 is the pixel's first output byte; gray
                // images pass source index 2.
                this.ExtraChannelProcessor.Composite(this.Samples, this.IsGrayscale ? 2 : 0, target, offset - 3);
            }

            // No single-LUT step here, because ComputeSamples already applied Lut. Each --offset
            // is evaluated before target[offset] on the right is read, so RedLUT maps offset + 2,
            // GreenLUT offset + 1 and BlueLUT offset.
            if (this.RgbLut != null)
            {
                target[--offset] = (byte)this.RgbLut.RedLUT[target[offset]];
                target[--offset] = (byte)this.RgbLut.GreenLUT[target[offset]];
                target[--offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
            }
        }

        /// <summary>
        /// Chooses a sample reader by the depth computed from the channel depths. A gray image
        /// whose depth is not 8, 16 or 32 falls through to the RGB switch, which has no match
        /// either and raises the invalid-parameter error.
        /// </summary>
        public static QuadPixelProcessor CreateReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
        {
            int depth = LutDepthChecks.A(LutDepthChecks.B(image.ChannelDepths));
            if ((image.ColorSpace.Value & ImGearColorSpaceIDs.Gy) != 0)
            {
                switch (depth)
                {
                    case 8:
                        return new Gray8SampleReader(image, lut, multichannelLut, background, displayChannels);
                    case 16:
                        return new Gray16SampleReader(image, lut, multichannelLut, background, displayChannels);
                    case 32:
                        return new Gray32SampleReader(image, lut, multichannelLut, background, displayChannels);
                }
            }

            switch (depth)
            {
                case 8:
                    return new Rgb8SampleReader(image, lut, multichannelLut, background, displayChannels);
                case 16:
                    return new Rgb16SampleReader(image, lut, multichannelLut, background, displayChannels);
                case 32:
                    return new Rgb32SampleReader(image, lut, multichannelLut, background, displayChannels);
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.RJ(), LutDepthChecks.B(image.ChannelDepths));
                    return null;
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// Reads byte gray images laid out as gray, alpha, then extra channels, and copies the gray
    /// value into all three color samples.
    /// </summary>
    internal class Gray8SampleReader : QuadPixelProcessor
    {
        private byte[] pixels;

        public Gray8SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (byte[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            if (this.Lut == null)
            {
                // Without a LUT each channel uses its own scale and offset entry: channel 0 is
                // gray, channel 1 alpha, and channels 2 onward the extras.
                this.Samples[0] = (this.Samples[1] = (this.Samples[2] = this.ClampToByte((uint)(this.pixels[offset] * 255 + (int)this.ChannelOffsets[0]) / this.ChannelScales[0])));
                this.Samples[3] = this.ClampToByte((uint)(this.pixels[1 + offset] * 255 + (int)this.ChannelOffsets[1]) / this.ChannelScales[1]);
                for (int index = 0; index < this.ExtraChannelCount; index++)
                {
                    this.Samples[4 + index] = this.ClampToByte((uint)(this.pixels[2 + index + offset] * 255 + (int)this.ChannelOffsets[index + 2]) / this.ChannelScales[index + 2]);
                }

                return;
            }

            // With a LUT, the same LUT maps gray, alpha and extras alike.
            this.Samples[0] = (this.Samples[1] = (this.Samples[2] = (byte)this.Lut[this.pixels[offset]]));
            this.Samples[3] = (byte)this.Lut[this.pixels[offset + 1]];
            for (int index = 0; index < this.ExtraChannelCount; index++)
            {
                this.Samples[4 + index] = (byte)this.Lut[this.pixels[offset + 2 + index]];
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// 16-bit variant of the gray reader, reading a short array in the same gray, alpha, extras
    /// layout.
    /// </summary>
    internal class Gray16SampleReader : QuadPixelProcessor
    {
        private short[] pixels;

        public Gray16SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (short[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            if (this.Lut == null)
            {
                // The ushort cast keeps samples of 32768 and above positive, and 65535 * 255 =
                // 16,711,425 still fits in an int.
                this.Samples[0] = (this.Samples[1] = (this.Samples[2] = this.ClampToByte((uint)((ushort)this.pixels[offset] * 255 + (int)this.ChannelOffsets[0]) / this.ChannelScales[0])));
                this.Samples[3] = this.ClampToByte((uint)((ushort)this.pixels[1 + offset] * 255 + (int)this.ChannelOffsets[1]) / this.ChannelScales[1]);
                for (int index = 0; index < this.ExtraChannelCount; index++)
                {
                    this.Samples[4 + index] = this.ClampToByte((uint)((ushort)this.pixels[2 + index + offset] * 255 + (int)this.ChannelOffsets[index + 2]) / this.ChannelScales[index + 2]);
                }

                return;
            }

            // The LUT is indexed with the stored short value.
            this.Samples[0] = (this.Samples[1] = (this.Samples[2] = (byte)this.Lut[this.pixels[offset]]));
            this.Samples[3] = (byte)this.Lut[this.pixels[offset + 1]];
            for (int index = 0; index < this.ExtraChannelCount; index++)
            {
                this.Samples[4 + index] = (byte)this.Lut[this.pixels[offset + 2 + index]];
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// 32-bit variant of the gray reader over an int array.
    /// </summary>
    internal class Gray32SampleReader : QuadPixelProcessor
    {
        private int[] pixels;

        public Gray32SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (int[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            if (this.Lut == null)
            {
                // Computed in ulong because 4,294,967,295 * 255 does not fit in 32 bits; the uint
                // cast reads negative ints as large unsigned values.
                this.Samples[0] = (this.Samples[1] = (this.Samples[2] = this.ClampToByteWide(((uint)this.pixels[offset] * 255UL + this.ChannelOffsets[0]) / this.ChannelScales[0])));
                this.Samples[3] = this.ClampToByteWide(((uint)this.pixels[1 + offset] * 255UL + this.ChannelOffsets[1]) / this.ChannelScales[1]);
                for (int index = 0; index < this.ExtraChannelCount; index++)
                {
                    this.Samples[4 + index] = this.ClampToByteWide(((uint)this.pixels[2 + index + offset] * 255UL + this.ChannelOffsets[index + 2]) / this.ChannelScales[index + 2]);
                }

                return;
            }

            this.Samples[0] = (this.Samples[1] = (this.Samples[2] = (byte)this.Lut[this.pixels[offset]]));
            this.Samples[3] = (byte)this.Lut[this.pixels[offset + 1]];
            for (int index = 0; index < this.ExtraChannelCount; index++)
            {
                this.Samples[4 + index] = (byte)this.Lut[this.pixels[offset + 2 + index]];
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// Reads ChannelCount consecutive bytes into Samples in storage order, so Process takes the
    /// first three as red, green, blue and the fourth as alpha.
    /// </summary>
    internal class Rgb8SampleReader : QuadPixelProcessor
    {
        private byte[] pixels;

        public Rgb8SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (byte[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            // offset advances once per channel, so one call consumes exactly one pixel.
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    this.Samples[index] = this.ClampToByte((uint)(255 * this.pixels[offset++] + (int)this.ChannelOffsets[index]) / this.ChannelScales[index]);
                }
                else
                {
                    this.Samples[index] = (byte)this.Lut[this.pixels[offset++]];
                }
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// 16-bit variant of Rgb8SampleReader over a short array.
    /// </summary>
    internal class Rgb16SampleReader : QuadPixelProcessor
    {
        private short[] pixels;

        public Rgb16SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (short[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    // The ushort cast keeps high 16-bit samples positive before scaling.
                    this.Samples[index] = this.ClampToByte((uint)(255 * (ushort)this.pixels[offset++] + (int)this.ChannelOffsets[index]) / this.ChannelScales[index]);
                }
                else
                {
                    this.Samples[index] = (byte)this.Lut[this.pixels[offset++]];
                }
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Annotations.Model;

    /// <summary>
    /// 32-bit variant of Rgb8SampleReader over an int array.
    /// </summary>
    internal class Rgb32SampleReader : QuadPixelProcessor
    {
        private int[] pixels;

        public Rgb32SampleReader(AlignedDib image, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, IImGearRGBQuad background, ImGearDisplayChannels displayChannels)
            : base(image, lut, multichannelLut, background, displayChannels)
        {
            this.pixels = (int[])image.Pixels;
        }

        protected override void ComputeSamples(int offset)
        {
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    // Uses 64-bit arithmetic so that 255 times a full 32-bit sample cannot
                    // overflow, then caps the result at 255.
                    this.Samples[index] = this.ClampToByteWide((ulong)(255L * (uint)this.pixels[offset++] + (long)this.ChannelOffsets[index]) / this.ChannelScales[index]);
                }
                else
                {
                    this.Samples[index] = (byte)this.Lut[this.pixels[offset++]];
                }
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Used in CreateProcessor for color spaces without alpha that pass the depth check but are not
    /// RGB, RGBA or RGBPA.
    /// </summary>
    internal class RgbGenericPixelProcessor : PixelProcessor
    {
        private ColorConverter converter;
        private byte[] pixels;

        public RgbGenericPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
            // Signed images without a usable LUT get the plain converter with no profile; all
            // other images use the profiled converter.
            if (image.Signed && this.Lut == null)
            {
                this.converter = ColorConverter.GetConverter(image.ColorSpace.Value, state == null ? null : state.Tiles);
                return;
            }

            this.converter = ColorConverter.GetProfiledConverter(image.ColorSpace.Value, profile, image.Width, image.ChannelCount, state == null ? null : state.Tiles);
        }

        public override void BeginRow(int row)
        {
            this.converter.SetStride(row);
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            int position = row * this.BytesPerPixel + column * this.ChannelCount;
            this.converter.Transfer(this.pixels, position, row, column);
            this.converter.Convert(this.pixels, position, target, offset);
            if (this.ExtraChannelProcessor != null)
            {
                this.ExtraChannelProcessor.Composite(this.pixels, row * this.BytesPerPixel + column * this.ChannelCount, target, offset);
            }

            if (this.Lut != null)
            {
                target[offset] = (byte)this.Lut[target[offset]];
                target[offset + 1] = (byte)this.Lut[target[offset + 1]];
                target[offset + 2] = (byte)this.Lut[target[offset + 2]];
            }

            if (this.RgbLut != null)
            {
                target[offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
                target[offset + 1] = (byte)this.RgbLut.GreenLUT[target[offset + 1]];
                target[offset + 2] = (byte)this.RgbLut.RedLUT[target[offset + 2]];
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using App.ByteConversion;
    using ColorSpaces;
    using Annotations.Model;

    /// <summary>
    /// Base for images read one pixel at a time into Buffer2. Subclasses implement ReadRow to scale
    /// or LUT-map a pixel's channels into bytes, and the Writer's WriteTo pulls pixels through
    /// ReadRow to convert a row.
    /// </summary>
    internal abstract class BufferedPixelProcessor : PixelProcessor
    {
        protected ColorConverter Writer;
        protected uint[] BufferScales;
        protected uint[] BufferOffsets;
        /// <summary>
        /// One byte per channel, shared with the Writer through Buffer(); each ReadRow call
        /// overwrites it.
        /// </summary>
        protected byte[] Buffer2;

        public byte[] Buffer()
        {
            return this.Buffer2;
        }

        public BufferedPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.Buffer2 = new byte[this.ChannelCount];
            // Scale and offset tables chosen by the image's channel depths, used by ReadRow when
            // no LUT is set.
            this.BufferScales = WordChannelMapper.LookupForwardTable(image.ChannelDepths);
            this.BufferOffsets = WordChannelMapper.LookupInverseTable(image.ChannelDepths);
            // Same converter choice as RgbGenericPixelProcessor: signed images without a LUT get
            // no profile.
            if (image.Signed && this.Lut == null)
            {
                this.Writer = ColorConverter.GetConverter(image.ColorSpace.Value, state == null ? null : state.Tiles);
                return;
            }

            this.Writer = ColorConverter.GetProfiledConverter(image.ColorSpace.Value, profile, image.Width, image.ChannelCount, state == null ? null : state.Tiles);
        }

        /// <summary>
        /// Implementations read the ChannelCount samples starting at offset, one pixel, into
        /// Buffer2.
        /// </summary>
        public abstract void ReadRow(int offset);

        public override void BeginRow(int row)
        {
            if (this.Writer != null)
            {
                this.Writer.SetStride(row);
            }
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            // Passes the row start and ChannelCount as the step so WriteTo can reach every pixel
            // of the row. With the row-caching transforms, the row is converted once and later
            // calls only record the column.
            this.Writer.WriteTo(this, row * this.BytesPerPixel, this.ChannelCount, row, column);
            // Buffer2 is the source here; of the transforms above, only the alpha compositing ones
            // read it, at index 3.
            this.Writer.Convert(this.Buffer2, 0, target, offset);
            if (this.ExtraChannelProcessor != null)
            {
                // After WriteTo, Buffer2 may hold a different pixel of the row, so this pixel is
                // read again before its extra channels are composited.
                this.ReadRow(row * this.BytesPerPixel + column * this.ChannelCount);
                this.ExtraChannelProcessor.Composite(this.Buffer2, 0, target, offset);
            }

            // No single-LUT step here, because ReadRow already applied Lut to the samples.
            if (this.RgbLut != null)
            {
                target[offset] = (byte)this.RgbLut.BlueLUT[target[offset]];
                target[offset + 1] = (byte)this.RgbLut.GreenLUT[target[offset + 1]];
                target[offset + 2] = (byte)this.RgbLut.RedLUT[target[offset + 2]];
            }
        }

        /// <summary>
        /// Same depth routing as QuadPixelProcessor.CreateReader: 8, 16 or 32 select a reader, and
        /// any other value raises the invalid-parameter error.
        /// </summary>
        public static BufferedPixelProcessor Create(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
        {
            switch (LutDepthChecks.A(LutDepthChecks.B(image.ChannelDepths)))
            {
                case 8:
                    return new BufferedRgb8Reader(image, profile, lut, multichannelLut, displayChannels, state);
                case 16:
                    return new BufferedRgb16Reader(image, profile, lut, multichannelLut, displayChannels, state);
                case 32:
                    return new BufferedRgb32Reader(image, profile, lut, multichannelLut, displayChannels, state);
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.RJ(), LutDepthChecks.B(image.ChannelDepths));
                    return null;
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Byte variant of the buffered reader.
    /// </summary>
    internal class BufferedRgb8Reader : BufferedPixelProcessor
    {
        private byte[] pixels;

        public BufferedRgb8Reader(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, profile, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
        }

        public override void ReadRow(int offset)
        {
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    // Without a LUT: sample * 255 plus the channel's offset, divided by its scale,
                    // capped at 255.
                    this.Buffer2[index] = this.ClampToByte((uint)(255 * this.pixels[offset++] + (int)this.BufferOffsets[index]) / this.BufferScales[index]);
                }
                else
                {
                    this.Buffer2[index] = (byte)this.Lut[this.pixels[offset++]];
                }
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// 16-bit variant of the buffered reader over a short array.
    /// </summary>
    internal class BufferedRgb16Reader : BufferedPixelProcessor
    {
        private short[] pixels;

        public BufferedRgb16Reader(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, profile, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (short[])image.Pixels;
        }

        public override void ReadRow(int offset)
        {
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    // The ushort cast keeps samples of 32768 and above positive.
                    this.Buffer2[index] = this.ClampToByte((uint)(255 * (ushort)this.pixels[offset++] + (int)this.BufferOffsets[index]) / this.BufferScales[index]);
                }
                else
                {
                    this.Buffer2[index] = (byte)this.Lut[this.pixels[offset++]];
                }
            }
        }
    }
}
namespace ColorSpaces
{
    using ImageGear.Core;
    using Conversion;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// 32-bit variant of the buffered reader, with special LUT indexing for wide gray images.
    /// </summary>
    internal class BufferedRgb32Reader : BufferedPixelProcessor
    {
        private int[] pixels;
        private bool isSigned;
        private bool isWideGray;

        public BufferedRgb32Reader(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, profile, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (int[])image.Pixels;
            this.isSigned = image.Signed;
            // True only when the color bits equal Gy exactly and the bit depth exceeds 16.
            this.isWideGray = (image.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.Gy && image.BitDepth > 16;
        }

        public override void ReadRow(int offset)
        {
            for (int index = 0; index < this.ChannelCount; index++)
            {
                if (this.Lut == null)
                {
                    // 64-bit arithmetic keeps 255 times a full 32-bit sample from overflowing.
                    this.Buffer2[index] = this.ClampToByteWide((ulong)(255L * (uint)this.pixels[offset++] + (long)this.BufferOffsets[index]) / this.BufferScales[index]);
                    continue;
                }

                // For wide gray the LUT index is a long: signed images keep negative values (-1
                // stays -1), while unsigned images reinterpret the bits (-1 becomes
                // 4,294,967,295).
                if (this.isWideGray)
                {
                    if (this.isSigned)
                    {
                        this.Buffer2[index] = (byte)this.Lut[(long)this.pixels[offset++]];
                        continue;
                    }

                    this.Buffer2[index] = (byte)this.Lut[(long)(uint)this.pixels[offset++]];
                    continue;
                }

                // All other images index the LUT with the int as stored.
                this.Buffer2[index] = (byte)this.Lut[this.pixels[offset++]];
            }
        }
    }
}
namespace Conversion
{
    using ImageGear.Core;
    using Imaging;
    using Annotations.Model;

    /// <summary>
    /// Copies a single byte per pixel, the first element at the pixel's position, to target[offset]
    /// with no conversion, LUT or compositing.
    /// </summary>
    internal class PassThroughPixelProcessor : PixelProcessor
    {
        private byte[] pixels;

        public PassThroughPixelProcessor(AlignedDib image, ImGearColorProfile profile, ImGearLUT lut, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
            : base(image, lut, multichannelLut, displayChannels, state)
        {
            this.pixels = (byte[])image.Pixels;
        }

        /// <summary>
        /// No per-row work is needed, since nothing is cached between pixels.
        /// </summary>
        public override void BeginRow(int row)
        {
        }

        public override void Process(byte[] target, int offset, int row, int column)
        {
            target[offset] = this.pixels[row * this.BytesPerPixel + column * this.ChannelCount];
        }
    }
}
