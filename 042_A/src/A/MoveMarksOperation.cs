using ImageGear.ART;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// This moves one given mark, or all selected marks that may be viewed and moved when no mark
    /// is given.
    /// </summary>
    internal class MoveMarksOperation : AnnotationOperation
    {
        #region Class data

        /// <summary>
        /// Annotation mark to modify.
        /// </summary>
        private ImGearARTMark mark;
        #endregion

        #region Constructor

        public MoveMarksOperation(AnnotationToolManager viewer, ImGearARTPage page, ImGearARTMark mark)
            : base(viewer, page)
        {
            this.mark = mark;
        }
        #endregion

        #region AnnotationOperation Methods

        /// <summary>
        /// Moves the given annotation mark or, if none is given, all selected annotation marks of the page.
        /// </summary>
        /// <param name="points">View points of the pointer movement.</param>
        /// <param name="doubleClick">Indicates whether the user double-clicked the mouse.</param>
        public override void Track(ImGearPoint[] points, bool doubleClick)
        {
            ImGearPoint[] imagePoints = this.ConvertToImagePoints(points);

            int dx = 0;
            int dy = 0;

            // Only the first two points are used: the move is the offset from the first to the
            // second.
            if (imagePoints.Length > 1)
            {
                dx = imagePoints[1].X - imagePoints[0].X;
                dy = imagePoints[1].Y - imagePoints[0].Y;

                if (null == this.mark)
                {
                    // Only a group move is limited to the image; a single given mark moves by the
                    // raw offset.
                    IImGearRectangle selectionBounds = this.GetSelectedMarksBounds();

                    this.InteractionLimiter.Clip(selectionBounds, ref dx, ref dy);
                }
            }

            // A zero offset does nothing and does not refresh the view.
            if ((dx != 0) || (dy != 0))
            {
                if (null != this.mark)
                {
                    if (this.IsAccessAllowed(
                            ImGearARTAccessRights.View | ImGearARTAccessRights.Move,
                            this.mark))
                    {
                        this.mark.Move(dx, dy);
                    }
                }
                else
                {
                    // The right checks come before the selection check, so a denied mark is never
                    // moved even when selected.
                    foreach (ImGearARTMark pageMark in this.page)
                    {
                        ImGearARTMark currentMark = pageMark;
                        if (this.IsAccessAllowed(
                                ImGearARTAccessRights.View | ImGearARTAccessRights.Move, currentMark))
                        {
                            if (this.page.MarkIsSelected(currentMark))
                            {
                                currentMark.Move(dx, dy);
                            }
                        }
                    }
                }

                this.viewer.J.KF(true);
            }
        }

        /// <summary>
        /// Finishes moving; nothing remains to be done.
        /// </summary>
        /// <param name="points">View points of the pointer movement.</param>
        /// <param name="doubleClick">Indicates whether the user double-clicked the mouse.</param>
        public override void Finish(ImGearPoint[] points, bool doubleClick)
        {
        }

        /// <summary>
        /// Gets the rectangle encompassing all selected annotation marks of the page.
        /// </summary>
        /// <returns>The rectangle bounds.</returns>
        private IImGearRectangle GetSelectedMarksBounds()
        {
            // This stays null when no viewable mark is selected.
            IImGearRectangle bounds = null;
            foreach (ImGearARTMark pageMark in this.page)
            {
                ImGearARTMark currentMark = pageMark;
                if (this.IsAccessAllowed(ImGearARTAccessRights.View, currentMark))
                {
                    if (this.page.MarkIsSelected(currentMark))
                    {
                        if (null != bounds)
                        {
                            // Joining both corners grows the rectangle to cover each mark.
                            bounds.Join(new ImGearPoint(currentMark.Bounds.Left, currentMark.Bounds.Top));
                            bounds.Join(new ImGearPoint(currentMark.Bounds.Right, currentMark.Bounds.Bottom));
                        }
                        else
                        {
                            // The first bounds are copied, so joining never changes that mark's
                            // own rectangle.
                            bounds = new ImGearRectangle(currentMark.Bounds);
                        }
                    }
                }
            }

            return bounds;
        }
        #endregion
    }
}
