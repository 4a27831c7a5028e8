using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace A
{
    /// <summary>
    /// Resizes a mark through its controller: each tracked point (the last one of the drag) goes to the controller's
    /// Resize in image coordinates, with the handle the drag started on and the modifier keys held (HB).
    /// </summary>
    internal class ResizeMarkOperation : AnnotationOperation
    {
        private readonly ImGearARTMark mark;
        private readonly ImGearAnnotatorMarkController controller;
        private readonly ImGearAnnotatorMarkControllerData data;

        public ResizeMarkOperation(AnnotationToolManager viewer, ImGearARTPage page, ImGearARTMark mark, ImGearAnnotatorMarkController controller, ImGearAnnotatorMarkControllerData data)
            : base(viewer, page)
        {
            this.mark = mark;
            this.controller = controller;
            this.data = data;
            this.data.InitialMarkRectangle = new ImGearRectangle(mark.Bounds);
        }

        /// <summary>Sets the modifier keys the resize reads: Shift keeps the proportions, Control works from the centre.</summary>
        public void HB(bool holdingShift, bool holdingCtrl)
        {
            this.data.IsHoldingShift = holdingShift;
            this.data.IsHoldingCtrl = holdingCtrl;
        }

        public override void Track(ImGearPoint[] points, bool doubleClick)
        {
            Resize(points);
        }

        public override void Finish(ImGearPoint[] points, bool doubleClick)
        {
            Resize(points);
        }

        private void Resize(ImGearPoint[] points)
        {
            if (points == null || points.Length == 0)
            {
                return;
            }
            if (!this.IsAccessAllowed(ImGearARTAccessRights.View | ImGearARTAccessRights.Resize, this.mark))
            {
                return;
            }
            ImGearPoint[] imagePoints = this.ConvertToImagePoints(points);
            this.controller.Resize(this.mark, imagePoints[imagePoints.Length - 1], this.data);
            this.viewer.J.KF(true);
        }
    }
}
