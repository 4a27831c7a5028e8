/*
 * Interaction mode for using marks rather than editing them. A left press on a mark runs its
 * action: playing an audio file, pressing a button, unlocking an encryption mark by password,
 * raising a hot spot event or opening popup text. activeMark records the mark in use from press
 * through move to release, and ActivateMark keeps the 3D toolbar in step with it. Releasing a
 * pressed button restores its normal state and raises OnGButtonPushed, and drags on a 3D mark are
 * passed to the toolbar.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    using ImageGear.Windows.Forms;
    #endregion using

    internal sealed class SelectMode : A.InteractionManager {
        #region Constructors
        public SelectMode(ImGearPageView pageView, ImGearARTPage artPage)
            : base(pageView, artPage) {
            FormBypass();
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// Setting a new page calls ActivateMark(null), so no mark from the old page stays active.
        /// </summary>
        public override ImGearARTPage ARTPage {
            get {
                return artPage;
            }
            set {
                artPage = value;
                ActivateMark(null);
            }
        }
        #endregion Properties
        #region Methods
        /// <summary>
        /// True only for image and embedded image marks that carry a page; these are the marks for
        /// which ActivateMark opens the 3D toolbar.
        /// </summary>
        private bool IsImageToolBar(ImGearARTMark mark) {
            ImGearPage page = null;
            if (mark is ImGearARTImage)
                page = ((ImGearARTImage)mark).Page;
            if (mark is ImGearARTImageEmb)
                page = ((ImGearARTImageEmb)mark).Page;
            return page != null ? true : false;
        }
        #endregion Methods

        #region Event Handlers

        /// <summary>
        /// The cursor shows a hand over any mark that HotSpotMarkIndex finds and an arrow
        /// elsewhere.
        /// </summary>
        public override void UpdateCursor(int x, int y) {
            if (HotSpotMarkIndex(x, y) >= 0) {
                pageView.Cursor = Cursors.Hand;
            }
            else {
                pageView.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The open 3D toolbar, or null. It is created, closed and cleared by ActivateMark, and
        /// press, move and release events are passed to it.
        /// </summary>
        private ImGearART3DToolBar image3DToolBar = null;

        public override void OnMouseDown(object sender, MouseEventArgs e) {
            int hotSpot = HotSpotMarkIndex(e.X, e.Y);
            bool res = FormBypass();
            // A press on empty space deactivates the current mark. Only left presses on a mark
            // act; other buttons are ignored.
            if (hotSpot < 0) {
                ActivateMark(null);
            }
            else {
                MouseButtons button = e.Button;
                switch (button) {
                    case MouseButtons.Left:
                        ImGearARTMark mark = ARTPage.MarkGet(hotSpot);
                        ImGearARTMarkType markType = mark.Type;
                        switch (markType) {
                            // A 3D mark is activated first so that its toolbar exists, and then
                            // the toolbar receives the press.
                            case ImGearARTMarkType.eAMT_3D:
                                ActivateMark(mark);
                                if (image3DToolBar != null) {
                                    image3DToolBar.OnMouseDown(e);
                                }
                                break;
                            case ImGearARTMarkType.AUDIO:
                                SoundPlayer.Play(((ImGearARTAudio)mark).FileName);
                                break;
                            // The button is drawn pressed and kept in activeMark until release,
                            // when OnMouseUp restores it. activeMark is set directly, bypassing
                            // ActivateMark, so an open toolbar is left as it is.
                            case ImGearARTMarkType.eAMT_BUTTON:
                                ((ImGearARTButton)mark).State = ImGearARTButtonState.PRESSED;
                                activeMark = mark;
                                this.pageView.Update();
                                break;
                            case ImGearARTMarkType.ENCRYPTION:
                                // A matching password removes the mark from the page and leaves
                                // activeMark null. A wrong password shows a warning and keeps the
                                // mark. A cancelled dialog changes nothing, but the mark still
                                // becomes active.
                                InputBox inputBox = new InputBox(ImGearART.Local[5055], ImGearART.Local[5054],
                                    string.Empty, true);
                                if (inputBox.ShowDialog() == DialogResult.OK) {
                                    if (((ImGearARTEncryption)mark).Password == inputBox.DlgText) {
                                        artPage.MarkRemove(mark);
                                        mark = null;
                                    }
                                    else {
                                        MessageBox.Show(ImGearART.Local[5318],
                                            ImGearART.Local[5055], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                                inputBox.Dispose();
                                activeMark = mark;
                                this.pageView.Update();
                                break;
                            // Hot spots only notify subscribers; with no subscriber, the press
                            // does nothing.
                            case ImGearARTMarkType.HOTSPOT:
                                if (OnHotSpotHit != null)
                                    OnHotSpotHit((ImGearARTHotSpot)mark);
                                break;
                            case ImGearARTMarkType.POPUPTEXT:
                                ((ImGearARTPopupText)mark).IsOpen = true;
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// An existing toolbar is closed first if it is hidden or belongs to a different mark.
        /// Then, for an image mark with a page, a new toolbar is opened unless that same mark still
        /// has one. Finally, if nothing was opened and the mark changed, any leftover toolbar is
        /// closed. Exceptions while creating or showing the toolbar are swallowed, and that last
        /// check then closes a partly made toolbar when the mark changed.
        /// </summary>
        private void ActivateMark(ImGearARTMark mark) {
            bool res = false;
            if (image3DToolBar != null) {
                if (!image3DToolBar.Visible || mark != activeMark) {
                    image3DToolBar.Close();
                    image3DToolBar = null;
                }
            }
            if (mark != null) {
                if (mark != activeMark || image3DToolBar == null) {
                    if (IsImageToolBar(mark)) {
                        // The mark's top-left corner goes from image to device to screen
                        // coordinates. The toolbar is then placed 64 pixels higher and kept on
                        // screen; for example, a corner at screen y 40 gives y 0.
                        ImGearPoint[] loc ={ new ImGearPoint(mark.Bounds.Left, mark.Bounds.Top) };
                        artPage.ConvertCoordinates((IImGearScrollableView)pageView, pageView.Display, DisplayRectangle, ImGearCoordConvModes.IMAGE_TO_DEVICE, loc);
                        Point pt = new Point(loc[0].X, loc[0].Y);
                        pt = pageView.PointToScreen(pt);
                        pt.Y -= 64;
                        if (pt.Y < 0)
                            pt.Y = 0;
                        try {
                            image3DToolBar = new ImGearART3DToolBar(PageView, mark);
                            image3DToolBar.SetBounds(pt.X, pt.Y, 0, 0, BoundsSpecified.Location);
                            image3DToolBar.Show();
                            res = true;
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
            if (!res && image3DToolBar != null && mark != activeMark) {
                image3DToolBar.Close();
                image3DToolBar = null;
            }
            activeMark = mark;
        }
        /// <summary>
        /// On a left release, a pressed button goes back to normal, the push event fires and
        /// activeMark is cleared. A 3D mark stays active, and its toolbar gets the release. The
        /// view is redrawn after every left release.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e) {
            MouseButtons button = e.Button;
            switch (button) {
                case MouseButtons.Left:
                    if (activeMark != null) {
                        switch (activeMark.Type) {
                            case ImGearARTMarkType.eAMT_BUTTON:
                                ((ImGearARTButton)activeMark).State = ImGearARTButtonState.NORMAL;
                                if (OnGButtonPushed != null)
                                    OnGButtonPushed((ImGearARTButton)activeMark);
                                activeMark = null;
                                break;
                            case ImGearARTMarkType.eAMT_3D:
                                if (image3DToolBar != null) {
                                    image3DToolBar.OnMouseUp();
                                }
                                break;
                        }
                    }
                    pageView.Update();
                    break;
            }
        }

        public override void OnMouseMove(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.None) {
                UpdateCursor(e.X, e.Y);
            }
            // The latest position is recorded on every move, while cursor updates happen only when
            // no button is held.
            mousePoints[mousePoints.Length - 1] = new Point(e.X, e.Y);
            switch (e.Button) {
                case MouseButtons.Left:
                    // A left drag acts only on an active 3D mark with an open toolbar, which
                    // receives the move, and the view is then redrawn.
                    if (activeMark == null)
                        return;
                    switch (activeMark.Type) {
                        case ImGearARTMarkType.eAMT_3D:
                            if (image3DToolBar != null) {
                                image3DToolBar.OnMouseMove(e);
                                this.pageView.Update();
                            }
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Detaching deactivates the current mark through ActivateMark, so its toolbar is handled
        /// as for a deselect.
        /// </summary>
        public override void Detach() {
            ActivateMark(null);
        }
        internal override void OnResetMode(object sender, EventArgs e) {
        }
        #endregion Event Handlers
    }
}
