using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// The marks the curve and ellipse controllers start a new mark from: empty, red, as the annotator's templates
    /// of the other marks are.
    /// </summary>
    internal static class ImGearARTMarkCreator
    {
        internal static ImGearARTCurve CreateMarkCurve()
        {
            return new ImGearARTCurve(new ImGearPoint[0], new ImGearRGBQuad(255, 0, 0));
        }

        internal static ImGearARTEllipse CreateMarkEllipse()
        {
            return new ImGearARTEllipse(new ImGearRectangle(), new ImGearRGBQuad(255, 0, 0));
        }
    }
}
