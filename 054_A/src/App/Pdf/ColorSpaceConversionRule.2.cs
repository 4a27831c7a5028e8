using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf
{
    internal sealed partial class ColorSpaceConversionRule
    {
        /// <summary>
        /// Converts one colour given as PDF fixed-point components from one colour space to another: each
        /// component is scaled to a byte, a one-pixel transform of the core (A.PQ, A.LR) runs, and the result is scaled back;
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
            byte[] destBytes = new byte[destColorSpace.ColorChannelCount];
            for (int channel = 0; channel < destDepths.Length; channel++)
                destDepths[channel] = 8;
            ImGearArrayRef destRaster = new ImGearArrayRef(destBytes, 0);

            A.PQ.NQ transferOptions = new A.PQ.NQ();
            transferOptions.B = false;
            A.LR transform = (A.LR)A.PQ.D(sourceColorSpace, null, sourceDepths, destColorSpace, destDepths, transferOptions, default(A.SQ.QQ));
            transform.Q(sourceRaster, destRaster, 1);

            int[] result = new int[7];
            destBytes = (byte[])destRaster.Content;
            for (int channel = 0; channel < destDepths.Length; channel++)
                result[channel] = ImGearPDF.DoubleToFixed(destBytes[channel] / (double)0xFF);
            return result;
        }
    }
}
