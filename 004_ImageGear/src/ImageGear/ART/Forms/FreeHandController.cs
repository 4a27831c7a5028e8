/*
 * Creates freehand line marks from the traced points and moves single points on resize. A mark can
 * only be created once at least two points exist.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System.Drawing;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class FreeHandController : ImGearARTFormsPolyController {
        #region Constructors
        public FreeHandController() : base() {
        }
        #endregion Constructors
        #region Methods
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData) {
            ((ImGearARTFreeLine)mark).SetPoint(markControllerData.PointId, point);
        }
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] p = GetPoints(points);
            // The screen-space copy serves only to decide closure through IsTemplateClosed; the
            // mark itself stores the logical points.
            ImGearPoint[] dp = ConvertLogicalToScreen(createData.Annotator, p);
            ImGearARTPolyline line = (ImGearARTPolyline)createData.Annotator.Templates.Freehand.Clone();
            // A new ImGearARTFreeLine is built rather than a clone, so only color, width and
            // visibility carry over from the freehand template.
            ImGearARTFreeLine m = new ImGearARTFreeLine(p, line.Color, line.Width, false,
                                        IsTemplateClosed(createData.Annotator, dp));
            m.Visible = line.Visible;
            if (ImGearART.IsLegacyAppearanceModeEnabled) {
                m.Color = new ImGearRGBQuad(255, 0, 0);
                m.Width = 2;
            }
            return m;
        }
        /// <summary>
        /// A single click gives fewer than two points and so creates no mark.
        /// </summary>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            return GetPoints(points).Length >= 2;
        }
        #endregion Methods
    }
}
