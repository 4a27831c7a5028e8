using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <summary>
    /// The fit mode and alignment an image mark's page is laid out with on the display (Set): the
    /// mark keeps them in its own frame; under a view orientation that swaps the axes, fitting to the
    /// width becomes fitting to the height and the horizontal alignment becomes the vertical one
    /// (left/top, center, right/bottom), and the other way round.
    /// </summary>
    internal class ART_FIT_PARAM
    {
        public ImGearFitModes FitMode;

        public ImGearAlignmentHModes HorizontalAlignment;

        public ImGearAlignmentVModes VerticalAlignment;

        public void Set(ImGearOrientationModes viewOrientation, ImGearFitModes fitMode,
            ImGearAlignmentHModes alignmentH, ImGearAlignmentVModes alignmentV)
        {
            if (!ImGearPageDisplay.IsTransposed(viewOrientation))
            {
                this.FitMode = fitMode;
                this.HorizontalAlignment = alignmentH;
                this.VerticalAlignment = alignmentV;
                return;
            }
            if (fitMode == ImGearFitModes.FIT_TO_WIDTH)
                this.FitMode = ImGearFitModes.FIT_TO_HEIGHT;
            else if (fitMode == ImGearFitModes.FIT_TO_HEIGHT)
                this.FitMode = ImGearFitModes.FIT_TO_WIDTH;
            else
                this.FitMode = fitMode;
            switch (alignmentV)
            {
                case ImGearAlignmentVModes.TOP:
                    this.HorizontalAlignment = ImGearAlignmentHModes.LEFT;
                    break;
                case ImGearAlignmentVModes.BOTTOM:
                    this.HorizontalAlignment = ImGearAlignmentHModes.RIGHT;
                    break;
                default:
                    this.HorizontalAlignment = ImGearAlignmentHModes.CENTER;
                    break;
            }
            switch (alignmentH)
            {
                case ImGearAlignmentHModes.LEFT:
                    this.VerticalAlignment = ImGearAlignmentVModes.TOP;
                    break;
                case ImGearAlignmentHModes.RIGHT:
                    this.VerticalAlignment = ImGearAlignmentVModes.BOTTOM;
                    break;
                default:
                    this.VerticalAlignment = ImGearAlignmentVModes.CENTER;
                    break;
            }
        }
    }
}
