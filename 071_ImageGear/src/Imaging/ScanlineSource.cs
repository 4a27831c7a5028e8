/*
 * Presents an image one row at a time, either as its own raster or as a row built from it and
 * cached per row. Initialize must run first. It decides whether a gray image, or an indexed image
 * with a linear gray ramp palette, is expanded through the resampler into 8-bit channels, and it
 * sizes the row cache and channel depths to match. The Get* members then report depths, counts,
 * stride and colour space for whichever form GetRow hands out. Indexed images that are not
 * expanded become 3-byte RGB rows built from their palette, while expanded rows come from FillRow.
 */
using ImageGear.Core;
using ImageGear.Processing;
using Annotations.Model;
using BitmapCodec;
using Palettes;
using App.ByteConversion;

namespace Imaging
{
    class ScanlineSource
    {
        public AlignedDib source;
        /// <summary>
        /// One entry per source row, null until GetRow first builds that row; after that, the same
        /// ImGearArrayRef is returned on every call for it.
        /// </summary>
        public object[] rowCache;
        public int[] channelDepths;
        public ImGearColorSpace outputColorSpace;
        /// <summary>
        /// Set by Initialize from SupportsDirectMapping; when true, rows are rendered by FillRow
        /// instead of read from the source or palette.
        /// </summary>
        public bool expandsPalette;
        public Resampler.IResampleOperation interpolator;
        public IImGearRGBQuad blackQuad;
        public ImGearLUT lookupTable;
        private ImGearColorProfile colorProfile;

        public ScanlineSource()
        {
            outputColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
            source = null;
            interpolator = null;
            lookupTable = null;
            colorProfile = null;
        }

        public bool HasSource()
        {
            return (source != null);
        }

        public bool IsIndexed()
        {
            if (!HasSource())
            {
                return false;
            }

            return (source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I;
        }

        public void Initialize(AlignedDib dib, ImGearLUT lut, ImGearColorProfile profile)
        {
            source = dib;
            expandsPalette = SupportsDirectMapping(dib);
            bool noExtraChannels = true;
            if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra)
            {
                noExtraChannels = false;
            }

            // A gray or ramp image without alpha or extra channels gets one 8-bit gray channel;
            // every other case is described as three 8-bit channels in the RGB space set by the
            // constructor.
            channelDepths = new int[expandsPalette && noExtraChannels ? 1 : 3];
            if (expandsPalette && noExtraChannels)
                outputColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
            for (int i = 0; i < channelDepths.Length; i++)
                channelDepths[i] = 8;
            rowCache = new object[source.Height];
            for (int i = 0; i < rowCache.Length; i++)
                rowCache[i] = null;
            blackQuad = new ImGearRGBQuad(0, 0, 0);
            lookupTable = lut;
            colorProfile = profile;
        }

        /// <summary>
        /// Only the Red values are compared here, so grayness itself rests on PaletteHelper.
        /// Consecutive entries must differ by exactly one, up or down: a 256-entry palette 0, 1,
        /// ..., 255 passes, while a 16-entry ramp in steps of 17 stops at index 1 and fails. A null
        /// palette gives false.
        /// </summary>
        public static bool IsLinearRamp(ImGearRGBQuad[] palette)
        {
            bool result = false;
            if (palette != null)
            {
                bool ascending = PaletteHelper.IsAscendingGray(palette);
                bool descending = !ascending && PaletteHelper.IsDescendingGray(palette);
                int index = 0;
                if (ascending)
                {
                    index = 1;
                    for (; index < palette.Length; index++)
                        if (palette[index].Red != palette[index - 1].Red + 1)
                            break;
                }
                else if (descending)
                {
                    index = 1;
                    for (; index < palette.Length; index++)
                        if (palette[index].Red != palette[index - 1].Red - 1)
                            break;
                }
                result = index == palette.Length;
            }
            return result;
        }

        public static bool SupportsDirectMapping(AlignedDib dib)
        {
            bool result = false;
            if (dib != null)
            {
                ImGearColorSpaceIDs id = dib.ColorSpace.Value;
                if (id == ImGearColorSpaceIDs.I)
                    result = (dib.BitDepth > 1) && IsLinearRamp(dib.Palette);
                else if (id == ImGearColorSpaceIDs.Gy)
                    result = true;
            }
            return result;
        }

        public int GetChannelDepth(int channel)
        {
            int depth = 0;
            if (HasSource())
            {
                // Converted forms report channelDepths[0], which is 8 after Initialize, whatever
                // channel is asked for.
                if (IsIndexed() || expandsPalette)
                    depth = channelDepths[0];
                else
                    depth = source.ChannelDepths[channel];
            }
            return depth;
        }

        public int GetChannelCount()
        {
            int count = 0;
            if (HasSource())
            {
                if (IsIndexed() || expandsPalette)
                    count = channelDepths.Length;
                else
                    count = source.ChannelCount;
            }
            return count;
        }

        public int GetTotalBits()
        {
            int total = 0;
            // Adds the first entry's depth once per entry, giving 8 for one channel or 24 for
            // three after Initialize; it needs Initialize to have run.
            for (int i = 0; i < channelDepths.Length; i++)
                total += channelDepths[0];
            return total;
        }

        public bool IsSigned()
        {
            bool signed = false;
            if (HasSource())
            {
                if (IsIndexed())
                    signed = false;
                else
                    signed = source.Signed;
            }
            return signed;
        }

        public int GetBytesPerPixel()
        {
            int bytes = 0;
            if (HasSource())
            {
                if (IsIndexed() || expandsPalette)
                    bytes = (channelDepths[0] + 7) / 8;
                else
                    bytes = (source.BitsPerChannel + 7) / 8;
            }
            return bytes;
        }

        public int GetRowByteCount()
        {
            int count = 0;
            if (HasSource())
            {
                if (IsIndexed() || expandsPalette)
                    count = AlignedDib.ComputeStride(source.Width, channelDepths.Length, channelDepths[0]);
                else
                    count = source.GetStride();
            }
            return count;
        }

        public int GetWidth()
        {
            int width = 0;
            if (HasSource())
                width = source.Width;
            return width;
        }

        public ImGearArrayRef GetRow(int row)
        {
            ImGearArrayRef result = new ImGearArrayRef(null);
            if (HasSource())
            {
                if (IsIndexed() && !expandsPalette)
                {
                    if (rowCache[row] != null)
                    {
                        result = (ImGearArrayRef)rowCache[row];
                    }
                    else
                    {
                        ArrayAccessor accessor = ArrayAccessor.FromRef(source.GetRaster(row));
                        ImGearRGBQuad[] palette = source.Palette;
                        byte[] rgb = new byte[GetRowByteCount()];
                        // The row is cached before it is filled; the ImGearArrayRef wraps the same
                        // array, so the loop below fills the cached row.
                        rowCache[row] = new ImGearArrayRef(rgb);
                        int channelCount = source.ChannelCount;
                        for (int x = 0; x < source.Width; x++)
                        {
                            // Below 8 bits, indices are packed from the most significant bit: for
                            // 4 bits and x = 3, byte 12 / 8 = 1 is shifted by 8 - 4 - 4 = 0 and
                            // masked with 15, giving its low nibble. At 8 bits or more, the first
                            // byte of each pixel is the index.
                            int index = source.BitDepth < 8 ? (accessor.GetByte(x * source.BitDepth / 8) >> (8 - source.BitDepth - (x * source.BitDepth) % 8)) & ((1 << source.BitDepth) - 1) : accessor.GetByte(x * channelCount);
                            // Each palette entry becomes three bytes in red, green, blue order
                            // starting at 3 * x.
                            rgb[3 * x + 2] = palette[index].Blue;
                            rgb[3 * x + 1] = palette[index].Green;
                            rgb[3 * x] = palette[index].Red;
                        }
                        result = (ImGearArrayRef)rowCache[row];
                    }
                }
                else if (!expandsPalette)
                    result = source.GetRaster(row);
                else
                {
                    if (rowCache[row] == null)
                    {
                        int min = GetRowByteCount();
                        byte[] val = new byte[min];
                        // Expanded rows are rendered once at the total bit depth, 8 or 24, with no
                        // display channels.
                        FillRow(row, val, min, GetTotalBits(), null);
                        rowCache[row] = new ImGearArrayRef(val);
                    }
                    result = (ImGearArrayRef)rowCache[row];
                }
            }
            return result;
        }

        public void FillRow(int row, byte[] buffer, int length, int bitDepth, ImGearDisplayChannels displayChannels)
        {
            // All three rectangles span one full-width row; only the source rectangle moves with
            // row.
            ImGearRectangle destRect = new ImGearRectangle(0, 0, GetWidth(), 1), clipRect = new ImGearRectangle(0, 0, GetWidth(), 1);
            ImGearRectangle sourceRect = new ImGearRectangle(0, row, GetWidth(), 1);
            BmpWriter writer;

            if (interpolator == null)
            {
                // The first call sets the operation up on source with no interpolation. Later
                // calls only move its rectangles, so the operation stays tied to the image seen at
                // that first call.
                ImGearInterpolationOptions options = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE);
                interpolator = Resampler.CreateOperation();
                interpolator.ExecuteResample(source, sourceRect, clipRect, destRect, options, AlignMode.DefaultAlign, 0, 0);
            }
            else
            {
                interpolator.ResampleRectangles(sourceRect, clipRect, destRect);
            }

            writer = Resampler.Render(interpolator, lookupTable, null, blackQuad, displayChannels, colorProfile);
            if (writer.BytesPerPixel > 1 && bitDepth <= 8)
            {
                // if LUT changes the depth of the bitmap to 24bit we need to extract one color component
                byte[] wide = new byte[buffer.Length * 3];
                writer.CopyRowTo(wide, 0);

                for (int i = 0; i < buffer.Length; i++)
                    buffer[i] = wide[i * 3];
            }
            else
                writer.CopyRowTo(buffer, 0);

            // bitmap is BGR, we want RGB, so swap the first and last byte in each triplet
            if (bitDepth == 24)
                for (int i = 0; i + 2 < length && i < GetWidth() * 3; i += 3)
                {
                    byte swap = buffer[i];
                    buffer[i] = buffer[i + 2];
                    buffer[i + 2] = swap;
                }
        }

        public int[] GetChannelDepths()
        {
            // Converted forms report the 8-bit depths and the colour space set by Initialize
            // instead of the source's.
            if (HasSource() && !IsIndexed() && !expandsPalette)
                return source.ChannelDepths;
            else
                return channelDepths;
        }

        public ImGearColorSpace GetColorSpace()
        {
            if (HasSource() && !IsIndexed() && !expandsPalette)
                return source.ColorSpace;
            else
                return outputColorSpace;
        }
    }
}
