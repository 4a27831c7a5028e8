/*
 * Creates filled rectangle marks from two drag points and resizes them from new bounds. A clone of
 * the annotator's filled rectangle template supplies the other settings, and legacy appearance
 * mode swaps in a fixed fill color.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class FilledRectangleController : ImGearARTFormsRectangleController {
        #region Constructors
        public FilledRectangleController() {
        }
        #endregion Constructors
        #region Methods

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] p = GetPoints(points);
            // The corners are normalized so a drag in any direction works, and the size includes
            // both end pixels. For example, (30,8) to (12,20) gives X 12, Y 8, width 19 and height
            // 13.
            ImGearRectangle r = new ImGearRectangle(Math.Min(p[0].X, p[1].X),
                Math.Min(p[0].Y, p[1].Y),
                Math.Abs(p[1].X - p[0].X) + 1,
                Math.Abs(p[1].Y - p[0].Y) + 1);
            ImGearARTFilledRectangle m = (ImGearARTFilledRectangle)createData.Annotator.Templates.FilledRectangle.Clone();
            m.X = r.Left;
            m.Width = r.Width;
            m.Y = r.Top;
            m.Height = r.Height;
            // The fixed fill color overrides the template's color only while legacy appearance
            // mode is on.
            if (ImGearART.IsLegacyAppearanceModeEnabled) {
                m.FillColor = new ImGearRGBQuad(255, 0, 0);
            }
            return m;
        }

        /// <summary>
        /// The new bounds are copied as given; the mark must be an ImGearARTFilledRectangle or the
        /// cast throws.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTFilledRectangle fr = (ImGearARTFilledRectangle)mark;
            fr.X = newBounds.Left;
            fr.Y = newBounds.Top;
            fr.Width = newBounds.Width;
            fr.Height = newBounds.Height;
        }
        #endregion Methods
    }
}
