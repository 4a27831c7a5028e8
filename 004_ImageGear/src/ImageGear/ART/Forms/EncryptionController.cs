/*
 * Creates encryption marks sized by a drag and resizes them. A clone of the annotator's encryption
 * template supplies the mark's other settings, such as its password.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class EncryptionController : ImGearARTFormsRectangleController {
        #region Constructors
        public EncryptionController() {
        }
        #endregion Constructors
        #region Methods

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            // Only the first two gathered points are used, and the rectangle spans both
            // inclusively. For example, two points both at (3,3) still give a 1x1 mark.
            ImGearPoint[] p = GetPoints(points);
            ImGearRectangle r = new ImGearRectangle(Math.Min(p[0].X, p[1].X),
                Math.Min(p[0].Y, p[1].Y),
                Math.Abs(p[1].X - p[0].X) + 1,
                Math.Abs(p[1].Y - p[0].Y) + 1);
            ImGearARTEncryption m = (ImGearARTEncryption)createData.Annotator.Templates.Encryption.Clone();
            m.X = r.Left;
            m.Width = r.Width;
            m.Y = r.Top;
            m.Height = r.Height;
            return m;
        }

        /// <summary>
        /// Applies the bounds as given, with no + 1 adjustment; the mark must be an
        /// ImGearARTEncryption or the cast throws.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTEncryption encryption = (ImGearARTEncryption)mark;
            encryption.X = newBounds.Left;
            encryption.Y = newBounds.Top;
            encryption.Width = newBounds.Width;
            encryption.Height = newBounds.Height;
        }
        #endregion Methods
    }
}
