using System;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace A
{
    /// <summary>
    /// Base of the interaction managers ImGearARTForms switches between by mode: EditMode (edit),
    /// SelectMode (run) and NullMode (view). It holds the page view and annotation page, the
    /// toolbar settings, the interaction area and the mouse points of the gesture in progress, and
    /// passes the page view's mouse input on to the mode.
    /// </summary>
    internal abstract class InteractionManager
    {
        protected ImGearPageView pageView;

        protected ImGearARTPage artPage;

        protected ImGearARTMark activeMark;

        protected ImGearARTToolBar artViewSettings;

        protected ImGearARTInteractionArea interactionArea;

        protected bool multiSelect;

        protected LineI currentMousePoints;

        protected CoordinateConverter workArea;

        protected ImGearARTForms.DelegateHotSpotAction OnHotSpotHit;

        protected ImGearARTForms.DelegateButtonAction OnGButtonPushed;

        private Graphics viewGraphics;

        protected InteractionManager(ImGearPageView view, ImGearARTPage page)
        {
            pageView = view;
            viewGraphics = view.CreateGraphics();
            interactionArea = ImGearARTInteractionArea.Device;
            workArea = new CoordinateConverter(this);
            currentMousePoints = new LineI(workArea, 1);
            SetPage(page);
        }

        /// <summary>
        /// The annotation page; marks removed from it reset the mode (OnResetMode).
        /// </summary>
        public virtual ImGearARTPage ARTPage
        {
            get { return artPage; }
            set { SetPage(value); }
        }

        public ImGearARTPage U
        {
            get { return ARTPage; }
            set { ARTPage = value; }
        }

        public ImGearPageView PageView
        {
            get { return pageView; }
        }

        public ImGearPageView View
        {
            get { return pageView; }
        }

        public ImGearPageView CB
        {
            get { return pageView; }
            set { pageView = value; }
        }

        public ImGearARTInteractionArea InteractionArea
        {
            get { return interactionArea; }
            set { interactionArea = value; }
        }

        public ImGearARTInteractionArea V
        {
            get { return InteractionArea; }
            set { InteractionArea = value; }
        }

        /// <summary>
        /// The toolbar: the selected mark type and the notifications of mark changes.
        /// </summary>
        public ImGearARTToolBar K
        {
            get { return artViewSettings; }
            set { artViewSettings = value; }
        }

        /// <summary>
        /// Aggregate selection: a click adds the mark to the selection instead of replacing it.
        /// </summary>
        public bool J
        {
            get { return multiSelect; }
            set { multiSelect = value; }
        }

        public ImGearARTForms.DelegateHotSpotAction H
        {
            get { return OnHotSpotHit; }
            set { OnHotSpotHit = value; }
        }

        public ImGearARTForms.DelegateButtonAction I
        {
            get { return OnGButtonPushed; }
            set { OnGButtonPushed = value; }
        }

        /// <summary>
        /// Graphics of the page view, used for coordinate conversion and hit tests.
        /// </summary>
        internal Graphics DisplayRectangle
        {
            get { return viewGraphics; }
        }

        /// <summary>
        /// The mouse points of the gesture; the last one follows the cursor.
        /// </summary>
        protected LineI mousePoints
        {
            get { return currentMousePoints; }
        }

        public void X(object sender, MouseEventArgs e)
        {
            OnMouseDown(sender, e);
        }

        public void Y(object sender, MouseEventArgs e)
        {
            OnMouseUp(sender, e);
        }

        public void Z(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender, e);
        }

        /// <summary>
        /// Leaves the mode before ImGearARTForms switches to another one.
        /// </summary>
        public void AB()
        {
            if (artPage != null)
            {
                artPage.MarkRemoved -= new ImGearARTMarkEventHandler(OnResetMode);
            }
            Detach();
        }

        public int FB(int x, int y)
        {
            return GetMarkIndexAt(x, y);
        }

        /// <summary>
        /// Index of the mark under a view point, or -1.
        /// </summary>
        protected int GetMarkIndexAt(int x, int y)
        {
            return artPage.HitTest(new ImGearPoint(x, y), pageView, pageView.Display, viewGraphics, 0, 0);
        }

        /// <summary>
        /// Index of the mark under a view point that the run mode acts on, or -1.
        /// </summary>
        protected int HotSpotMarkIndex(int x, int y)
        {
            return GetMarkIndexAt(x, y);
        }

        /// <summary>
        /// Closes every open popup text on the page; true when one was open.
        /// </summary>
        protected bool FormBypass()
        {
            bool wasOpen = false;
            if (artPage != null)
            {
                foreach (ImGearARTMark mark in artPage)
                {
                    ImGearARTPopupText popupText = mark as ImGearARTPopupText;
                    if (popupText != null)
                    {
                        if (popupText.IsOpen)
                        {
                            wasOpen = true;
                        }
                        popupText.IsOpen = false;
                    }
                }
            }
            return wasOpen;
        }

        protected void ClearActiveMark()
        {
            FormBypass();
        }

        private void SetPage(ImGearARTPage page)
        {
            if (artPage != null)
            {
                artPage.MarkRemoved -= new ImGearARTMarkEventHandler(OnResetMode);
            }
            artPage = page;
            if (artPage != null)
            {
                artPage.MarkRemoved += new ImGearARTMarkEventHandler(OnResetMode);
            }
        }

        public virtual void UpdateCursor(int x, int y)
        {
        }

        public abstract void OnMouseDown(object sender, MouseEventArgs e);

        public abstract void OnMouseUp(object sender, MouseEventArgs e);

        public abstract void OnMouseMove(object sender, MouseEventArgs e);

        public abstract void Detach();

        internal abstract void OnResetMode(object sender, EventArgs e);
    }
}
