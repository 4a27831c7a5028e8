using System;
using System.Linq;
using System.Windows;
using ImageGear.ART;
using ImageGear.Windows.Controls;
using ImageGear.Display;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// This class is the base of the mouse handling of an annotator manager.
    /// </summary>
    /// <remarks> 
    /// It gives hit tests on the annotator and closes open popup texts.
    /// </remarks>
    internal abstract class KJE {
        // The annotator that will be managed
        private AIE m_manager;

        /// <summary>
        /// m_annCtrlData comes from its field initializer before this body runs, so it can be set
        /// here. obj must not be null.
        /// </summary>
        public KJE(AIE obj) {
            m_manager = obj;
            m_annCtrlData.PointInsertionTime = m_manager.AnnotatorManager.LG();
        }

        protected AIE Manager {
            get { return this.m_manager; }
        }

        // Returns the flag from Manager
        protected bool Modifiable {
            get { return this.m_manager.IsModifiable; }
        }

        /// <summary>
        /// Returns the control Manager manages, if any.
        /// </summary>
        public BIE Annotator {
            get {
                return this.m_manager.AnnotatorManager;
            }
        }

        /// <summary>
        /// Returns ARTPage , access to the annotation layer - if ImGearEditor is assigned.
        /// </summary>
        public virtual ImGearARTPage ArtPage {
            get {
                if (Annotator == null) {
                    return null;
                }
                else if (Annotator.ImageView == null) {
                    return null;
                }
                else {
                    return Annotator.ImageView.ARTPage as ImGearARTPage;
                }
            }
        }


        /// <summary>
        /// This method is meant to get hit point on associated ImGearAnnotator.
        /// </summary>
        /// <remarks> 
        /// It tests the point and the points up to two pixels left, right, above and below it.
        /// If none of them hits then it returns -1.
        /// </remarks>
        public int CheckHit(double x, double y) {
            // The order is centre, then 1 and 2 pixels horizontally, then 1 and 2 pixels
            // vertically. The first hit wins, so nearer offsets take priority.
            ImGearDoublePoint[] points = new ImGearDoublePoint[] {
                new ImGearDoublePoint(x, y),
                new ImGearDoublePoint(x - 1d, y),
                new ImGearDoublePoint(x + 1d, y),
                new ImGearDoublePoint(x - 2d, y),
                new ImGearDoublePoint(x + 2d, y),
                new ImGearDoublePoint(x, y - 1d),
                new ImGearDoublePoint(x, y + 1d),
                new ImGearDoublePoint(x, y - 2d),
                new ImGearDoublePoint(x, y + 2d)
            };
            int nHit = -1;
            // If access is denied, the result is -1, because nHit only changes after a call
            // returns.
            try {
                if (Annotator.ImageView != null) {
                    for (int i = 0; i < points.Length; i++) {
                        nHit = Annotator.ImageView.HitTestCanvas(points[i], Annotator, Annotator.UF, 0, 0);
                        if (nHit >= 0) {
                            break;
                        }
                    }
                }
            } catch (ImGearARTAccessDeniedException) {
            }
            return nHit;
        }

        /// <summary>
        /// This method is meant to get hit point on associated ImGearAnnotator with another hit test.
        /// </summary>
        /// <remarks> 
        /// It tests the point and the points up to two pixels left, right, above and below it.
        /// If none of them hits then it returns -1.
        /// </remarks>
        public int CheckHit2(double x, double y) {
            ImGearDoublePoint[] points = new ImGearDoublePoint[] {
                new ImGearDoublePoint(x, y),
                new ImGearDoublePoint(x - 1d, y),
                new ImGearDoublePoint(x + 1d, y),
                new ImGearDoublePoint(x - 2d, y),
                new ImGearDoublePoint(x + 2d, y),
                new ImGearDoublePoint(x, y - 1d),
                new ImGearDoublePoint(x, y + 1d),
                new ImGearDoublePoint(x, y - 2d),
                new ImGearDoublePoint(x, y + 2d)
            };
            int nHit = -1;
            // Unlike CheckHit, an access exception from LD is not caught here.
            if (Annotator.ImageView != null) {
                for (int i = 0; i < points.Length; i++) {
                    nHit = Annotator.ImageView.LD(points[i], Annotator, Annotator.UF, 0, 0);
                    if (nHit >= 0) {
                        break;
                    }
                }
            }
            return nHit;
        }

        /// <summary>
        /// This method updates the reference to a new control. It does nothing by default.
        /// </summary>
        public virtual void N() {
            // When overridden within a derived class, updates the reference to a new control when a
            // link has been broken (i.e. the control has been replaced by a new instance)
        }

        /// <summary>
        /// This method closes the open popup texts on the page. It returns true if any was open.
        /// </summary>
        protected bool ClosePopups() {
            bool bClose = false;
            if (this.ArtPage != null) {
                // Without View rights, no popup is touched and false is returned.
                if (!Utils.CheckARTDocument(ArtPage, ImGearARTAccessRights.View)) {
                    return bClose;
                }

                foreach (ImGearARTMark mark in this.ArtPage) {
                    ImGearARTMark tempMark = mark;
                    // Close popup mark's text
                    ImGearARTPopupText popupText = tempMark as ImGearARTPopupText;
                    if (popupText != null) {
                        // Only popups the page allows editing are closed. Others stay open and do
                        // not affect the result.
                        if (Utils.CheckARTDocument(ArtPage, ImGearARTAccessRights.Edit, tempMark)) {
                            if (popupText.IsOpen) {
                                bClose = true;
                            }
                            popupText.IsOpen = false;             
                        }
                    }
                }
            }
            return bClose;
        }

        #region Event Handlers

        // Handles mouse down at the given point
        public abstract void I(double x, double y);

        // Handles mouse up at the given point
        public abstract void J(double x, double y);

        // Handles mouse move to the given point
        public abstract void K(double x, double y);

        // Handles mouse double click at the given point
        public abstract void L(double x, double y);

        // Subscribes the method the can handle changes to Annotator
        internal abstract void M(object sender, EventArgs e);

        #endregion Event Handlers

        /// <summary>
        /// Keeps the points of the mark being drawn.
        /// </summary>
        protected EJE m_annCtrlData = new EJE();
    }
}
