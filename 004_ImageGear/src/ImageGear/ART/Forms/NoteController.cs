/*
 * Creates note marks from a dragged rectangle and resizes them by setting position and size. The
 * other settings come from a clone of the annotator's note template.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class NoteController : A.BoxMarkController {
        #region Constructors
        public NoteController() {
        }
        #endregion Constructors

        #region Methods
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] p = GetPoints(points);
            // The rectangle is normalized and inclusive of both end pixels; for example, (0,0) to
            // (99,49) gives a 100x50 note at (0,0).
            ImGearRectangle r = new ImGearRectangle(Math.Min(p[0].X, p[1].X),
                Math.Min(p[0].Y, p[1].Y),
                Math.Abs(p[1].X - p[0].X) + 1,
                Math.Abs(p[1].Y - p[0].Y) + 1);
            ImGearARTNote m = (ImGearARTNote)createData.Annotator.Templates.Note.Clone();
            m.X = r.Left;
            m.Width = r.Width;
            m.Y = r.Top;
            m.Height = r.Height;
            return m;
        }

        /// <summary>
        /// The bounds are applied unchanged; the mark must be an ImGearARTNote or the cast throws.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTNote note = (ImGearARTNote)mark;
            note.X = newBounds.Left;
            note.Y = newBounds.Top;
            note.Width = newBounds.Width;
            note.Height = newBounds.Height;
        }
        #endregion Methods
    }
}
