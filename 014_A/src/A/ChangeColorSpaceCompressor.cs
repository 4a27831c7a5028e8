using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Converts from one color space to another.
    /// </summary>
    internal class ChangeColorSpaceCompressor : VCC.SCC
    {
        public ChangeColorSpaceCompressor()
        { }

        // create and initialize the converter.
        public override VCC.TCC A(ImGearDIB dib, VCC.KCC ddesc, YDB ms, XY imageMetadata, WZ dodesc, ImGearSaveOptions options)
        {
            // Unlike the bit depth variant, PDC gets no VCC.UCC; only the image, descriptor and
            // metadata are passed.
            return new PDC(dib, ddesc, imageMetadata);
        }

        public override VCC.OCC B
        {
            // Differs from ChangeBitDepthCompressor, which reports VCC.OCC.C.
            get { return VCC.OCC.D; }
        }
    }
}
