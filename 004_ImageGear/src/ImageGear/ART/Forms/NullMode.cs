/*
 * Interaction mode that ignores presses and releases. The cursor stays an arrow, and mouse moves
 * only record the latest position, so marks are shown but can't be used or edited.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ImageGear.ART;
    using ImageGear.Windows.Forms;
    #endregion using

    internal sealed class NullMode : A.InteractionManager {
        public NullMode(ImGearPageView pageView, ImGearARTPage artPage)
            : base(pageView, artPage) {
            FormBypass();
        }

        public override void UpdateCursor(int x, int y) {
            pageView.Cursor = Cursors.Arrow;
        }

        public override void OnMouseDown(object sender, MouseEventArgs e) {
        }

        public override void OnMouseUp(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// The last slot of mousePoints holds the newest pointer position whether or not a button
        /// is held; the cursor is reset only while no button is held.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.None) {
                UpdateCursor(e.X, e.Y);
            }
            mousePoints[mousePoints.Length - 1] = new Point(e.X, e.Y);
        }

        public override void Detach() {
        }
        internal override void OnResetMode(object sender, EventArgs e) {
        }
    }
}
