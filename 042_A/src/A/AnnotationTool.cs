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
    internal abstract class AnnotationTool {
        // The annotator that will be managed
        private AnnotationToolManager m_manager;

        /// <summary>
        /// m_annCtrlData comes from its field initializer before this body runs, so it can be set
        /// here. obj must not be null.
        /// </summary>
        public AnnotationTool(AnnotationToolManager obj) {
            m_manager = obj;
            B.PointInsertionTime = m_manager.AnnotatorManager.LG();
        }

        protected AnnotationToolManager O {
            get { return this.m_manager; }
        }

        // Returns the flag from Manager
        protected bool P {
            get { return this.m_manager.IsModifiable; }
        }

        /// <summary>
        /// Returns the control Manager manages, if any.
        /// </summary>
        public AnnotatorView Q {
            get {
                return this.m_manager.AnnotatorManager;
            }
        }

        /// <summary>
        /// Returns ARTPage , access to the annotation layer - if ImGearEditor is assigned.
        /// </summary>
        public virtual ImGearARTPage H {
            get {
                if (Q == null) {
                    return null;
                }
                else if (Q.ImageView == null) {
                    return null;
                }
                else {
                    return Q.ImageView.ARTPage as ImGearARTPage;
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
        public int R(double x, double y) {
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
                if (Q.ImageView != null) {
                    for (int i = 0; i < points.Length; i++) {
                        nHit = Q.ImageView.HitTestCanvas(points[i], Q, Q.UF, 0, 0);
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
        public int S(double x, double y) {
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
            // Unlike R, an access exception from LD is not caught here.
            if (Q.ImageView != null) {
                for (int i = 0; i < points.Length; i++) {
                    nHit = Q.ImageView.AnnotationHitTestCanvas(points[i], Q, Q.UF, 0, 0);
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
        protected bool T() {
            bool bClose = false;
            if (this.H != null) {
                // Without View rights, no popup is touched and false is returned.
                if (!WJE.A(H, ImGearARTAccessRights.View)) {
                    return bClose;
                }

                foreach (ImGearARTMark mark in this.H) {
                    ImGearARTMark tempMark = mark;
                    // Close popup mark's text
                    ImGearARTPopupText popupText = tempMark as ImGearARTPopupText;
                    if (popupText != null) {
                        // Only popups the page allows editing are closed. Others stay open and do
                        // not affect the result.
                        if (WJE.A(H, ImGearARTAccessRights.Edit, tempMark)) {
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
        protected MarkPointCollector B = new MarkPointCollector();
    }
}
