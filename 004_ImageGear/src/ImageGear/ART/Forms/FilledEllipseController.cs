/*
 * Creates filled ellipse marks whose bounding box comes from a drag, and resizes them by setting
 * that box. A clone of the annotator's filled ellipse template supplies the remaining settings.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class FilledEllipseController : A.EllipseMarkController {
        #region Constructors
        public FilledEllipseController() {
        }
        #endregion Constructors
        #region Methods

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] p = GetPoints(points);
            // The bounding box runs from the smaller to the larger drag coordinate and includes
            // both. For example, dragging from (50,40) back to (20,10) gives X 20, Y 10, width 31
            // and height 31.
            ImGearRectangle r = new ImGearRectangle(Math.Min(p[0].X, p[1].X),
                Math.Min(p[0].Y, p[1].Y),
                Math.Abs(p[1].X - p[0].X) + 1,
                Math.Abs(p[1].Y - p[0].Y) + 1);
            ImGearARTFilledEllipse m = (ImGearARTFilledEllipse)createData.Annotator.Templates.FilledEllipse.Clone();
            m.X = r.Left;
            m.Width = r.Width;
            m.Y = r.Top;
            m.Height = r.Height;
            return m;
        }

        /// <summary>
        /// The bounding box position and size are taken from the new bounds unchanged.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTFilledEllipse fe = (ImGearARTFilledEllipse)mark;
            fe.X = newBounds.Left;
            fe.Y = newBounds.Top;
            fe.Width = newBounds.Width;
            fe.Height = newBounds.Height;
        }
        #endregion Methods
    }
}
