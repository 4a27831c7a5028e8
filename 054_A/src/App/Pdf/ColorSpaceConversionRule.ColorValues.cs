using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats.PDF;

namespace App.Pdf
{
    internal sealed partial class ColorSpaceConversionRule
    {
        /// <summary>
        /// Converts one colour given as PDF fixed-point components from one colour space to another: each
        /// component is scaled to a byte, the core's raster colour conversion runs on a one-pixel page, and the result is scaled back;
        /// e.g. a fixed value of 0.5 becomes byte 127.
        /// </summary>
        private int[] ConvertColorValues(int[] color, ImGearColorSpaceIDs sourceSpace, ImGearColorSpaceIDs destSpace)
        {
            ImGearColorSpace sourceColorSpace = new ImGearColorSpace(sourceSpace);
            ImGearColorSpace destColorSpace = new ImGearColorSpace(destSpace);

            int[] sourceDepths = new int[sourceColorSpace.ColorChannelCount];
            byte[] sourceBytes = new byte[sourceColorSpace.ColorChannelCount];
            for (int channel = 0; channel < sourceDepths.Length; channel++)
            {
                sourceDepths[channel] = 8;
                // The cast truncates, so 1.0 maps to 255 but values just below a step round down.
                sourceBytes[channel] = (byte)(ImGearPDF.FixedToDouble(color[channel]) * 0xFF);
            }
            ImGearArrayRef sourceRaster = new ImGearArrayRef(sourceBytes, 0);

            int[] destDepths = new int[destColorSpace.ColorChannelCount];
            for (int channel = 0; channel < destDepths.Length; channel++)
                destDepths[channel] = 8;

            // A one-pixel page lets the core's raster colour conversion run on a single colour.
            ImGearRasterPage page = new ImGearRasterPage(1, 1, sourceColorSpace, sourceDepths, true);
            ImGearPixel pixel = new ImGearPixel(sourceDepths.Length, 8);
            for (int channel = 0; channel < sourceDepths.Length; channel++)
                pixel[channel] = sourceBytes[channel];
            page.DIB.UpdatePixelFrom(0, 0, pixel);
            ImGearRasterProcessing.ConvertColorSpace(page, destColorSpace, false);
            ImGearRasterProcessing.ChangeChannelDepths(page, destDepths);
            pixel = page.DIB.GetPixelCopy(0, 0);
            byte[] destBytes = new byte[destDepths.Length];
            for (int channel = 0; channel < destDepths.Length; channel++)
                destBytes[channel] = (byte)pixel[channel];

            int[] result = new int[7];
            for (int channel = 0; channel < destDepths.Length; channel++)
                result[channel] = ImGearPDF.DoubleToFixed(destBytes[channel] / (double)0xFF);
            return result;
        }
    }
}
