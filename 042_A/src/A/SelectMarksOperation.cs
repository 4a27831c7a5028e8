using ImageGear.ART;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Works on the whole page: a drag over the page selects the marks that lie inside the dragged rectangle.
    /// </summary>
    internal class SelectMarksOperation : AnnotationOperation
    {
        private ImGearPoint start;
        private bool started;

        public SelectMarksOperation(AnnotationToolManager viewer, ImGearARTPage page)
            : base(viewer, page)
        {
        }

        public override void Track(ImGearPoint[] points, bool doubleClick)
        {
            if (!started && points != null && points.Length > 0)
            {
                start = this.ConvertToImagePoints(new ImGearPoint[] { points[0] })[0];
                started = true;
            }
        }

        public override void Finish(ImGearPoint[] points, bool doubleClick)
        {
            Track(points, doubleClick);
            if (!started || points == null || points.Length == 0 || this.page == null)
            {
                return;
            }
            ImGearPoint end = this.ConvertToImagePoints(new ImGearPoint[] { points[points.Length - 1] })[0];
            ImGearRectangle area = new ImGearRectangle(
                System.Math.Min(start.X, end.X), System.Math.Min(start.Y, end.Y),
                System.Math.Abs(end.X - start.X) + 1, System.Math.Abs(end.Y - start.Y) + 1);
            if (area.Width <= 1 && area.Height <= 1)
            {
                return;
            }
            foreach (ImGearARTMark pageMark in this.page)
            {
                ImGearARTMark currentMark = pageMark;
                if (!this.IsAccessAllowed(ImGearARTAccessRights.View, currentMark))
                {
                    continue;
                }
                ImGearRectangle bounds = currentMark.Bounds;
                if (bounds.Left >= area.Left && bounds.Right <= area.Right && bounds.Top >= area.Top && bounds.Bottom <= area.Bottom)
                {
                    this.page.MarkSelect(currentMark, true);
                }
            }
            this.viewer.J.KF(true);
        }
    }
}
