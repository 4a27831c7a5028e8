/*
 * Creates filled polygon marks from the gathered vertices and, when a handle is dragged, moves the
 * single vertex that handle stands for.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class FilledPolygonController : A.PolygonMarkController {
        #region Constructors
        public FilledPolygonController() : base() {
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// PointId is used directly as the vertex index passed to SetPoint.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData) {
            ((ImGearARTFilledPolygon)mark).SetPoint(markControllerData.PointId, point);
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] pts = GetPoints(points);
            ImGearARTFilledPolygon m = (ImGearARTFilledPolygon)createData.Annotator.Templates.FilledPolygon.Clone();
            // The template's own vertices are removed so that the mark holds exactly the gathered
            // points, in gathering order.
            m.RemovePoints(0, m.Points.Length);
            foreach (ImGearPoint p in pts) {
                m.AddPoint(p);
            }
            // In legacy appearance mode, the template's fill color is replaced by a fixed one.
            if (ImGearART.IsLegacyAppearanceModeEnabled) {
                m.FillColor = new ImGearRGBQuad(255, 0, 0);
            }

            return m;
        }
        #endregion Methods
    }
}
