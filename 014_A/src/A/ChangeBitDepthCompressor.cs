using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    /// <summary>
    /// Changes the bit depth per channel.
    /// </summary>
    internal class ChangeBitDepthCompressor : VCC.SCC
    {
        public ChangeBitDepthCompressor()
        { }

        // create and initialize the bit depth converter.
        public override VCC.TCC A(ImGearDIB dib, VCC.KCC ddesc, YDB ms, XY imageMetadata, WZ dodesc, ImGearSaveOptions options)
        {
            // A new VCC.UCC is created on every call, so returned converters never share one
            // instance.
            return new FDC(dib, ddesc, new VCC.UCC(), imageMetadata);
        }

        public override VCC.OCC B
        {
            // Differs from ChangeColorSpaceCompressor, which reports VCC.OCC.D.
            get { return VCC.OCC.C; }
        }
    }
}
