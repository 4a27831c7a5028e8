/*
 * Creates button marks from a dragged rectangle and later applies new bounds to them. The position
 * and size are copied onto a clone of the annotator's button template, which supplies every other
 * setting.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class ButtonController : ImGearARTFormsRectangleController {
        #region Constructors
        public ButtonController() {
        }
        #endregion Constructors
        #region Methods

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] p = GetPoints(points);
            // Normalizes the two drag points into a rectangle whose size counts both end pixels.
            // For example, points (10,20) and (4,25) give left 4, top 20, width 7 and height 6.
            ImGearRectangle r = new ImGearRectangle(Math.Min(p[0].X, p[1].X),
                Math.Min(p[0].Y, p[1].Y),
                Math.Abs(p[1].X - p[0].X) + 1,
                Math.Abs(p[1].Y - p[0].Y) + 1);
            ImGearARTButton m = (ImGearARTButton)createData.Annotator.Templates.Button.Clone();
            m.X = r.Left;
            m.Width = r.Width;
            m.Y = r.Top;
            m.Height = r.Height;
            return m;
        }

        /// <summary>
        /// Bounds are copied as given, with no + 1 adjustment. The mark must be an ImGearARTButton
        /// or the cast throws.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTButton button = (ImGearARTButton)mark;
            button.X = newBounds.Left;
            button.Y = newBounds.Top;
            button.Width = newBounds.Width;
            button.Height = newBounds.Height;
        }
        #endregion Methods
    }
}
