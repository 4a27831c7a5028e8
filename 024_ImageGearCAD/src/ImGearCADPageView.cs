/*
 * Turns mouse and keyboard input into camera moves on the CAD page it displays. The wheel zooms, a
 * left drag orbits by horizontal motion, a right drag orbits by vertical motion, a middle drag
 * pans, and a left drag while R is held rolls. Down events set the button and key flags and up
 * events clear them, and MouseMove reads the flags to choose the camera call. Each move is
 * measured from the last pointer position, which MouseDown seeds and every MouseMove updates, so
 * the camera changes in small steps. Input is ignored while no page is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using ImageGear.Windows.Forms;
using ImageGear.Formats.CAD;

namespace ImageGear.CAD
{
    public class ImGearCADPageView : ImGearPageView
    {
        System.Drawing.Point startPoint = new System.Drawing.Point(0, 0);
        System.Drawing.Point currentPoint = new System.Drawing.Point(0, 0);
        bool leftDown = false;
        bool rightDown = false;
        bool middleDown = false;
        /// <summary>
        /// True while the R key is held, which turns a left drag from orbiting into rolling.
        /// </summary>
        bool rDown = false;

        public ImGearCADPageView()
            : base()
        {
            InitializeComponent();
            InitHandlers();
        }


        /// <summary>
        /// Null when no page is set, and every handler checks this before touching the camera.
        /// </summary>
        public ImGearCADPage CADPage
        {
            get
            {
                return (ImGearCADPage)Page;
            }
        }


        void InitHandlers()
        {
            MouseDown += new MouseEventHandler(PageView_MouseDown);
            MouseWheel += new MouseEventHandler(PageView_MouseWheel);
            MouseUp += new MouseEventHandler(PageView_MouseUp);
            MouseMove += new MouseEventHandler(PageView_MouseMove);
            KeyDown += new KeyEventHandler(ImGearCADPageView_KeyDown);
            KeyUp += new KeyEventHandler(ImGearCADPageView_KeyUp);
        }

        void ImGearCADPageView_KeyDown(object sender, KeyEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }

            if (e.KeyCode == Keys.R)
            {
                rDown = true;
            }
        }

        void ImGearCADPageView_KeyUp(object sender, KeyEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }

            if (e.KeyCode == Keys.R)
            {
                rDown = false;
            }
        }

        void PageView_MouseWheel(object sender, MouseEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }

            // A positive wheel delta passes a factor of 1.1 and any other delta passes 0.9,
            // together with the cursor position.
            CADPage.Camera.Zoom((e.Delta > 0) ? 1.1 : 0.9, (double)e.X, (double)e.Y);
            Invalidate();
        }

        void PageView_MouseUp(object sender, MouseEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }
            
            if (e.Button == MouseButtons.Left)
            {
                leftDown = false;
            }

            if (e.Button == MouseButtons.Right)
            {
                rightDown = false;
            }

            if (e.Button == MouseButtons.Middle)
            {
                middleDown = false;
            }
        }

        void PageView_MouseDown(object sender, MouseEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }
            
            if (e.Button == MouseButtons.Left)
            {
                leftDown = true;
            }

            if (e.Button == MouseButtons.Right)
            {
                rightDown = true;
            }

            if (e.Button == MouseButtons.Middle)
            {
                middleDown = true;
            }

            // Seeding currentPoint here stops the first move after a press from applying the
            // distance travelled since the last drag.
            startPoint.X = e.X;
            startPoint.Y = e.Y;

            currentPoint.X = e.X;
            currentPoint.Y = e.Y;
        }

        void PageView_MouseMove(object sender, MouseEventArgs e)
        {
            if (CADPage == null)
            {
                return;
            }
            
            /* Both controls and rotate camera around focus. */
            if (leftDown && !rDown)
            {
                // Horizontal motion is scaled by 1/100. Dragging 50 pixels left gives
                // currentPoint.X - e.X = 50, which is an orbit value of 0.5.
                CADPage.Camera.Orbit(0.0, (currentPoint.X - e.X) / 100.0);
            }
            if (rightDown && !rDown)
            {
                CADPage.Camera.Orbit((currentPoint.Y - e.Y)/100.0, 0);
            }
            if (leftDown && rDown)
            {
                // The roll is the change in the pointer's angle around the control's centre
                // between the previous and current positions. Atan2 takes the x offset first here,
                // and Width/2 and Height/2 use integer division.
                CADPage.Camera.Roll(Math.Atan2(currentPoint.X - Width/2, currentPoint.Y - Height/2) - 
                                    Math.Atan2(e.X - Width/2, e.Y - Height/2));
            }
            if(middleDown)
            {
                // Pan receives raw pixel deltas as new minus old, the opposite order from the
                // orbit calls.
                CADPage.Camera.Pan(e.X - currentPoint.X, e.Y - currentPoint.Y);
            }

            currentPoint.X = e.X;
            currentPoint.Y = e.Y;

            // Redraws on every move, whether or not any button is held.
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Created in InitializeComponent and freed in Dispose along with the control.
        /// </summary>
        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
