/*
 * Previews, creates and reshapes curve marks. The preview draws a smooth curve through the
 * gathered points in the preview color. CreateMark fills a cloned template with those points, and
 * Resize moves the point whose index the handle id gives.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System.Drawing;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class CurveController : ImGearARTFormsPolyController {
        #region Constructors
        public CurveController() : base() {
        }
        #endregion Constructors
        #region Methods
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData) {
            DrawCurve(previewData.Graphics, GetPoints(points));
        }
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData) {
            ((ImGearARTCurve)mark).SetPoint(markControllerData.PointId, point);
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] pts = GetPoints(points);
            ImGearARTCurve curve = (ImGearARTCurve)createData.Annotator.Templates.Curve.Clone();
            // Clearing first ensures that points stored in the template don't precede the gathered
            // ones, so the mark holds exactly the user's points in order.
            curve.RemovePoints(0, curve.Points.Length);
            foreach (ImGearPoint p in pts) {
                curve.AddPoint(p);
            }

            return curve;
        }
        #endregion Methods

        #region Helpers
        /// <summary>
        /// Copies the points into System.Drawing points for Graphics.DrawCurve, which draws a
        /// cardinal spline through them. The pen is made on each call and disposed after drawing.
        /// </summary>
        private static void DrawCurve(Graphics g, ImGearPoint[] points) {
            Pen pen = new Pen(PreviewColor);
            Point[] pts = new Point[points.Length];
            int cnt = 0;
            foreach (ImGearPoint p in points) {
                pts[cnt++] = new Point(p.X, p.Y);
            }
            g.DrawCurve(pen, pts);
            pen.Dispose();
        }
        #endregion Helpers
    }
}
