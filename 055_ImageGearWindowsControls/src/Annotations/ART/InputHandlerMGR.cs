using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// Mouse input of the page view's annotation page in Edit mode: a press
    /// selects the topmost mark under the pointer (or clears the selection on empty space), a drag
    /// moves the selected marks, a release ends the drag. Coordinates come in as device (control)
    /// points and are turned into image points through the view's display.
    /// </summary>
    internal class InputHandlerMGR
    {
        private readonly EAHandlerMGR manager;
        private bool dragging;
        private ImGearPoint last;

        public InputHandlerMGR(EAHandlerMGR manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Whether the user is asked before mark changes are kept (set on focus changes).
        /// </summary>
        public bool L { get; set; }

        /// <summary>
        /// Whether marks are in edit mode (set on focus changes).
        /// </summary>
        public bool M { get; set; }

        /// <summary>
        /// Mouse down at (x, y).
        /// </summary>
        public void K(double x, double y)
        {
            ImGearARTPage page = manager.Page;
            if (page == null || manager.View.AnnotationMode != ImGearAnnotationMode.Edit)
                return;

            ImGearPoint p = ToImage(x, y);
            ImGearARTMark hit = null;
            foreach (ImGearARTMark mark in page)
            {
                ImGearRectangle b = mark.Bounds;
                if (p.X >= b.Left && p.X <= b.Right && p.Y >= b.Top && p.Y <= b.Bottom)
                    hit = mark;
            }

            if (hit == null)
            {
                page.SelectMarks(false);
                dragging = false;
            }
            else
            {
                if (!page.MarkIsSelected(hit))
                {
                    page.SelectMarks(false);
                    page.MarkSelect(hit, true);
                }
                dragging = true;
                last = p;
            }
            manager.Refresh();
        }

        /// <summary>
        /// Mouse move to (x, y).
        /// </summary>
        public void O(double x, double y)
        {
            ImGearARTPage page = manager.Page;
            if (!dragging || page == null)
                return;

            ImGearPoint p = ToImage(x, y);
            int dx = p.X - last.X;
            int dy = p.Y - last.Y;
            if (dx == 0 && dy == 0)
                return;

            foreach (ImGearARTMark mark in page)
            {
                if (page.MarkIsSelected(mark))
                    mark.Move(dx, dy);
            }
            last = p;
            manager.Refresh();
        }

        /// <summary>
        /// Mouse up at (x, y).
        /// </summary>
        public void N(double x, double y)
        {
            if (dragging)
            {
                O(x, y);
                dragging = false;
            }
        }

        private ImGearPoint ToImage(double x, double y)
        {
            ImGearPoint[] pts = new ImGearPoint[1];
            pts[0].X = (int)x;
            pts[0].Y = (int)y;
            manager.View.Display.ConvertCoordinates(manager.View, ImGearCoordConvModes.DEVICE_TO_IMAGE, pts);
            return pts[0];
        }
    }
}
