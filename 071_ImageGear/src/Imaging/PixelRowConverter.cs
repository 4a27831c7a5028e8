/*
 * Writes one pixel of a straight or premultiplied RGBA image into a 4-byte blue, green, red, alpha
 * slot, then runs its colour bytes through up to two lookup tables. The constructor reads the
 * image's bytes, stride and layout once and keeps each table only if its depths fit 8-bit output.
 * After that, ConvertPixels can be called per pixel with no further checks. IsRgbColorSpace
 * accepts exactly the colour spaces ConvertPixels converts.
 */
using ImageGear.Core;
using Annotations.Model;

namespace Imaging
{
    /// <summary>
    /// Converts one alpha-bearing RGB pixel at a time into a 4-byte BGRA slot, optionally passing
    /// the colour through a single-channel table and then a per-channel RGB table.
    /// </summary>
    class PixelRowConverter
    {
        private byte[] pixels;
        private ImGearRGBLUT rgbLut;
        private ImGearLUT lut;
        private ImGearColorSpace colorSpace;
        private int stride;
        private int channelCount;

        public PixelRowConverter(AlignedDib dib, ImGearLUT lookupTable, ImGearMultichannelLUT multichannelLut, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
        {
            pixels = (byte[])dib.Pixels;
            colorSpace = dib.ColorSpace;
            stride = dib.GetStride();
            channelCount = dib.ChannelCount;
            lut = null;
            if (lookupTable != null)
            {
                // The single-channel table is kept only if it is a full or linear table whose
                // input depth equals the image's bit depth and whose output is 8 bits; otherwise
                // lut stays null and ConvertPixels skips that stage.
                if (lookupTable is ImGearFullLUT || lookupTable is ImGearLinearLUT)
                {
                    if (lookupTable.InputDepth == dib.BitDepth && lookupTable.OutputDepth == 8)
                    {
                        lut = lookupTable;
                    }
                }
            }
            rgbLut = null;
            if (multichannelLut != null && multichannelLut is ImGearRGBLUT)
            {
                ImGearRGBLUT candidate = (ImGearRGBLUT)multichannelLut;
                // All three channel tables must exist and map 8 bits to 8 bits; if any one fails,
                // the whole RGB table is dropped.
                if (candidate.BlueLUT != null && candidate.BlueLUT.InputDepth == 8 && candidate.BlueLUT.OutputDepth == 8 && (candidate.GreenLUT != null && candidate.GreenLUT.InputDepth == 8 && candidate.GreenLUT.OutputDepth == 8) && (candidate.RedLUT != null && candidate.RedLUT.InputDepth == 8 && candidate.RedLUT.OutputDepth == 8))
                {
                    rgbLut = candidate;
                }
            }
        }

        public void ConvertPixels(byte[] destination, int offset, int row, int column)
        {
            // Byte offset of the pixel with one byte per channel: stride 400, four channels, row
            // 2, column 5 gives 800 + 20 = 820.
            int source = row * stride + column * channelCount;
            switch (colorSpace.Value)
            {
                case ImGearColorSpaceIDs.RGBA:
                case ImGearColorSpaceIDs.RGBAEx:
                    destination[offset + 3] = pixels[source + 3];
                    destination[offset + 2] = pixels[source];
                    destination[offset + 1] = pixels[source + 1];
                    destination[offset] = pixels[source + 2];
                    break;
                case ImGearColorSpaceIDs.RGBPA:
                case ImGearColorSpaceIDs.RGBPAEx:
                    byte alpha = pixels[source + 3];
                    // Premultiplied colour is scaled back by 255 / alpha: alpha 128 and stored red
                    // 64 give about 127.5, truncated to 127. Alpha 0 is copied unscaled, which
                    // also avoids dividing by zero.
                    if (alpha != 255 && alpha != 0)
                    {
                        double factor = (double)(255) / (alpha);
                        destination[offset + 2] = (byte)(factor * pixels[source]);
                        destination[offset + 1] = (byte)(factor * pixels[source + 1]);
                        destination[offset] = (byte)(factor * pixels[source + 2]);
                    }
                    else
                    {
                        destination[offset + 2] = pixels[source];
                        destination[offset + 1] = pixels[source + 1];
                        destination[offset] = pixels[source + 2];
                    }
                    destination[offset + 3] = alpha;
                    break;
                default:
                    // Any other colour space returns before the tables run, leaving the
                    // destination slot untouched.
                    return;
            }

            // Like the RGB table below, this table runs over the colour bytes only; alpha is kept.
            if (lut != null)
            {
                destination[offset] = (byte)(lut[destination[offset]]);
                destination[offset + 1] = (byte)(lut[destination[offset + 1]]);
                destination[offset + 2] = (byte)(lut[destination[offset + 2]]);
            }

            // Runs after the single-channel table, so a pixel can pass through both; each table is
            // indexed by the byte in its own slot, blue at offset and red at offset + 2.
            if (rgbLut != null)
            {
                destination[offset] = (byte)(rgbLut.BlueLUT[destination[offset]]);
                destination[offset + 1] = (byte)(rgbLut.GreenLUT[destination[offset + 1]]);
                destination[offset + 2] = (byte)(rgbLut.RedLUT[destination[offset + 2]]);
            }
        }

        public static bool IsRgbColorSpace(ImGearColorSpace space)
        {
            switch (space.Value)
            {
                case ImGearColorSpaceIDs.RGBA:
                case ImGearColorSpaceIDs.RGBPA:
                case ImGearColorSpaceIDs.RGBAEx:
                case ImGearColorSpaceIDs.RGBPAEx:
                    return true;
                default:
                    return false;
            }
        }
    }
}
