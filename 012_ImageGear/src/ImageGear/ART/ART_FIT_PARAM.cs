using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <summary>
    /// The fit mode and alignment an image mark's page is laid out with on the display (Set): the
    /// mapping under the view orientation is the one <see cref="global::A.OrientedAlignment"/> makes.
    /// </summary>
    internal class ART_FIT_PARAM : global::A.OrientedAlignment
    {
        public void Set(ImGearOrientationModes viewOrientation, ImGearFitModes fitMode,
            ImGearAlignmentHModes alignmentH, ImGearAlignmentVModes alignmentV)
        {
            Apply(viewOrientation, fitMode, alignmentH, alignmentV);
        }
    }
}
