/*
 * Builds and reshapes arrow marks. CreateMark clones the annotator's arrow template and sets its
 * two ends from the first two gathered points. Resize moves whichever end the grabbed handle
 * names.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System.Drawing;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class ArrowController : A.LineMarkController {
        #region Constructors
        public ArrowController() : base() { }
        #endregion Constructors
        #region Methods
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData) {
            ImGearARTArrow arrow = (ImGearARTArrow)mark;
            // Point id 0 is the start handle and id 1 the end handle; any other id leaves the
            // arrow unchanged.
            if (markControllerData.PointId == 0) {
                arrow.StartPoint = point;
            }
            if (markControllerData.PointId == 1) {
                arrow.EndPoint = point;
            }
        }
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] bounds = GetPoints(points);
            // Cloning lets the new mark inherit the template's settings while the shared template
            // stays untouched.
            ImGearARTArrow arrow = (ImGearARTArrow)createData.Annotator.Templates.Arrow.Clone();
            arrow.StartPoint = bounds[0];
            arrow.EndPoint = bounds[1];
            // Legacy appearance mode replaces the template's color and head type with fixed
            // values.
            if (ImGearART.IsLegacyAppearanceModeEnabled) {
                arrow.Color = new ImGearRGBQuad(255, 0, 0);
                arrow.HeadType = ImGearARTLineHeadType.SOLID;
            }
            return arrow;
        }
        #endregion Methods
    }
}
