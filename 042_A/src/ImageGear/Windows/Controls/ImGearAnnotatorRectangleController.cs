/*
 * Shared resize and cursor logic for annotation marks shaped like rectangles. While the mouse
 * hovers, ManageCursor tests it against eight handles on the mark's bounds. It records in the
 * controller data which edge or corner is grabbed, and picks a cursor adjusted for the combined
 * page and display orientation. During a drag, Resize turns the grabbed handle, the cursor
 * position and the Ctrl and Shift flags into new bounds through ResizeRectangle, then passes them
 * to UpdateBounds, which derived controllers override to write the mark. The controller data
 * carries the state from hover to drag: ResizeType, PointId, the initial rectangle and the
 * opposite point.
 */
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Controller for mark that has rectangle-like shape.
    /// </summary>
    public abstract class ImGearAnnotatorRectangleController : ImGearAnnotatorMarkController
    {
        /// <summary>
        /// Initializes instance of class.
        /// </summary>
        protected ImGearAnnotatorRectangleController()
            : base()
        {

        }

        /// <summary>
        /// Updates the mark bounds.
        /// </summary>
        /// <param name="mark">The mark.</param>
        /// <param name="rect">The rectangle.</param>
        public virtual void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
        {

        }

        /// <inheritdoc/>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // Starts from the mark's current bounds. ResizeRectangle rewrites only the fields that
            // the grabbed handle controls, so the other axis keeps its current values; an East
            // drag, for example, leaves Top and Bottom as they are.
            ImGearRectangle rectangle = mark.Bounds;
            ImGearRectangle imGearRectangle = ResizeRectangle(point, rectangle, markControllerData);

            // A mark that refuses the change raises ImGearARTAccessDeniedException. The exception
            // is swallowed, so the drag goes on and the mark keeps its old bounds.
            try
            {
                // The base UpdateBounds has an empty body, so a derived controller must override
                // it for the new rectangle to reach the mark.
                UpdateBounds(mark, imGearRectangle);
            }
            catch (ImGearARTAccessDeniedException) { }
        }

        /// <summary>
        /// Computes new bounds from the cursor point and the drag state, writes them into rect and
        /// returns it. Edge handles change one axis and corner handles change both. Without
        /// modifiers the grabbed side follows the cursor while InitialOppositePoint stays fixed.
        /// Ctrl keeps the initial rectangle's center fixed instead, and Shift (corners only) keeps
        /// the initial width-to-height ratio. Min and Max order the edges, so dragging past the
        /// opposite side flips the box instead of giving it a negative size. Any ResizeType not
        /// listed leaves rect as passed in.
        /// </summary>
        internal static ImGearRectangle ResizeRectangle(ImGearPoint point, ImGearRectangle rect, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // Works on a new point, so the caller's point is not changed by anything below.
            ImGearPoint ptCurPoint = new ImGearPoint(point.X, point.Y);

            // The handle chosen by DefineMarkPoints during hover decides which branch runs.
            switch (markControllerData.ResizeType)
            {
                case ImGearResizeType.West:
                case ImGearResizeType.East:
                    // Ctrl gives a symmetric resize about the center of the rectangle as it was
                    // when the drag began. The width becomes twice the cursor's horizontal
                    // distance from that center, and Left is then set half that width before the
                    // center. For example, initial Left 100 and Width 50 give center 125; a cursor
                    // at X 140 then gives width 30 and Left 110.
                    if (markControllerData.IsHoldingCtrl)
                    {
                        // Math.Round rounds halves to even, so an odd initial width can put the
                        // center half a pixel to the left; for example, 100 + 25 / 2.0 = 112.5
                        // rounds to 112.
                        int ptCenter = (int)System.Math.Round(markControllerData.InitialMarkRectangle.Left + markControllerData.InitialMarkRectangle.Width / 2.0);
                        rect.Right = System.Math.Abs(ptCurPoint.X - ptCenter) * 2 + rect.Left;
                        rect.Left = ptCenter - (int)System.Math.Round(rect.Width / 2.0);
                    }
                    else
                    {
                        // Without Ctrl the far edge stays at InitialOppositePoint.X. For example,
                        // with the opposite edge at 200, a cursor at 150 gives Left 150 and Right
                        // 200, and a cursor at 230 gives Left 200 and Right 230.
                        rect.Left = System.Math.Min(ptCurPoint.X, markControllerData.InitialOppositePoint.X);
                        rect.Right = System.Math.Max(ptCurPoint.X, markControllerData.InitialOppositePoint.X);
                    }
                    break;

                case ImGearResizeType.North:
                case ImGearResizeType.South:
                    // Same as the horizontal case on the Y axis: Ctrl keeps the initial vertical
                    // center fixed and makes the height twice the cursor's distance from it.
                    if (markControllerData.IsHoldingCtrl)
                    {
                        int ptCenter = (int)System.Math.Round(markControllerData.InitialMarkRectangle.Top + markControllerData.InitialMarkRectangle.Height / 2.0);
                        rect.Bottom = System.Math.Abs(ptCurPoint.Y - ptCenter) * 2 + rect.Top;
                        rect.Top = ptCenter - (int)System.Math.Round(rect.Height / 2.0);
                    }
                    else
                    {
                        // Top and Bottom span from the fixed opposite Y to the cursor Y, in
                        // whichever order they fall.
                        rect.Top = System.Math.Min(ptCurPoint.Y, markControllerData.InitialOppositePoint.Y);
                        rect.Bottom = System.Math.Max(ptCurPoint.Y, markControllerData.InitialOppositePoint.Y);
                    }
                    break;

                case ImGearResizeType.NorthWest:
                case ImGearResizeType.SouthWest:
                case ImGearResizeType.NorthEast:
                case ImGearResizeType.SouthEast:
                    // ptInitialPoint starts as the cursor position and is the corner that moves.
                    // ptOpposite is the anchor that the deltas are measured from.
                    ImGearPoint ptInitialPoint = new ImGearPoint(ptCurPoint.X, ptCurPoint.Y);
                    ImGearPoint ptOpposite = new ImGearPoint(markControllerData.InitialOppositePoint.X, markControllerData.InitialOppositePoint.Y);
                    if (markControllerData.IsHoldingCtrl)
                    {
                        // With Ctrl the anchor becomes the initial rectangle's rounded center. The
                        // deltas below are then measured from the center, and the box is mirrored
                        // around it further down.
                        ptOpposite.X = (int)System.Math.Round(markControllerData.InitialMarkRectangle.Left + markControllerData.InitialMarkRectangle.Width / 2.0);
                        ptOpposite.Y = (int)System.Math.Round(markControllerData.InitialMarkRectangle.Top + markControllerData.InitialMarkRectangle.Height / 2.0);
                    }
                    // Shift keeps the initial rectangle's aspect ratio by stretching the
                    // relatively shorter delta to match the longer one.
                    if (markControllerData.IsHoldingShift)
                    {
                        int deltaY = System.Math.Abs(ptInitialPoint.Y - ptOpposite.Y);
                        int deltaX = System.Math.Abs(ptInitialPoint.X - ptOpposite.X);

                        // This is the cross-multiplied form of deltaX / deltaY < Width / Height,
                        // which avoids dividing by a zero delta. For example, initial size 200 by
                        // 100, anchor (0,0) and cursor (50,80) give 50*100 < 80*200. So deltaX
                        // becomes 80*200/100 = 160, and the corner moves to (160,80).
                        if (deltaX * markControllerData.InitialMarkRectangle.Height < deltaY * markControllerData.InitialMarkRectangle.Width)
                        {
                            // The rescale is skipped when the initial height is zero, so deltaX
                            // stays as measured and no division by zero occurs.
                            if (markControllerData.InitialMarkRectangle.Height > 0.001)
                                deltaX = deltaY * markControllerData.InitialMarkRectangle.Width / markControllerData.InitialMarkRectangle.Height;
                        }
                        else
                        {
                            // Same guard for a zero initial width; deltaY is then left as
                            // measured.
                            if (markControllerData.InitialMarkRectangle.Width > 0.001)
                                deltaY = deltaX * markControllerData.InitialMarkRectangle.Height / markControllerData.InitialMarkRectangle.Width;
                        }
                        // The deltas were taken as absolute values, so each sign is restored from
                        // the side of the anchor the cursor is on. This keeps the corner in the
                        // same quadrant relative to the anchor.
                        if (ptInitialPoint.X < ptOpposite.X)
                            deltaX = -deltaX;
                        if (ptInitialPoint.Y < ptOpposite.Y)
                            deltaY = -deltaY;

                        // The moved corner now lies on the ratio line through the anchor.
                        ptInitialPoint.X = ptOpposite.X + deltaX;
                        ptInitialPoint.Y = ptOpposite.Y + deltaY;

                    }
                    // With Ctrl, ptOpposite still holds the center, so reflecting the corner
                    // through it gives the other corner. For example, center (100,100) and corner
                    // (130,120) give (70,80), and the box stays centered.
                    if (markControllerData.IsHoldingCtrl)
                    {
                        ptOpposite = new ImGearPoint(ptOpposite.X * 2 - ptInitialPoint.X, ptOpposite.Y * 2 - ptInitialPoint.Y);
                    }

                    // Ordering the two corners makes Left <= Right and Top <= Bottom, whichever
                    // way the corner was dragged.
                    rect.Left = System.Math.Min(ptOpposite.X, ptInitialPoint.X);
                    rect.Right = System.Math.Max(ptOpposite.X, ptInitialPoint.X);
                    rect.Top = System.Math.Min(ptOpposite.Y, ptInitialPoint.Y);
                    rect.Bottom = System.Math.Max(ptOpposite.Y, ptInitialPoint.Y);
                    break;
            }

            return rect;
        }

        /// <inheritdoc/>
        public override void ManageCursor(ImGearARTMark mark, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // SizeAll is the default move cursor. DefineMarkPoints replaces it only when the mouse
            // is on a handle.
            markControllerData.Cursor = System.Windows.Input.Cursors.SizeAll;

            // The bool result is not used. When no handle matches, ResizeType is not written here
            // and keeps whatever value it already had.
            DefineMarkPoints(mark.Bounds, mousePoint, markControllerData);

            // Set after the handle test, so every bounds handle reports -1. TextController's
            // Resize reads -1 as a box resize, and its ManageCursor may override the value
            // afterwards.
            markControllerData.PointId = -1;
        }

        /// <summary>
        /// Combines the ART page orientation with the display's orientation, then with the display
        /// page's own orientation. When the display has no page, a default ImGearOrientation is
        /// combined instead. The resulting mode chooses which cursor shape matches how the mark
        /// appears on screen.
        /// </summary>
        private static ImGearOrientationModes GetOrientationMode(ImGearARTPage page, ImGearAnnotatorMarkControllerData markControllerData)
        {
            ImGearOrientation artPageOrientation = ImGearOrientation.Combine(page.Orientation, markControllerData.Display.Orientation);
            IImGearOrientation pageOrientation = new ImGearOrientation();
            if (markControllerData.Display.Page != null)
                pageOrientation = markControllerData.Display.Page.Orientation;

            return ImGearOrientation.Combine(artPageOrientation, pageOrientation).Value;

        }

        /// <summary>
        /// Tests the mouse against eight handles on rect. For the first handle that UpdateCursor
        /// accepts, it records the ResizeType and a cursor and returns true; it returns false when
        /// none match. Tests run clockwise from the top-left corner, so where handles overlap on a
        /// very small mark, the earlier handle wins.
        /// </summary>
        private static bool DefineMarkPoints(ImGearRectangle rect, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // Direct cast: Display.ARTPage must be an ImGearARTPage here.
            ImGearARTPage page = (ImGearARTPage)(markControllerData.Display.ARTPage);

            // rcRight is the rounded horizontal midpoint and rcCenter the rounded vertical
            // midpoint; they place the four edge handles. Halves round to even, so Left 10 with
            // Width 25 gives 10 + 12 = 22.
            int rcRight = rect.Left + (int)System.Math.Round(rect.Width / 2.0);
            int rcCenter = rect.Top + (int)System.Math.Round(rect.Height / 2.0);
            ImGearPoint leftTop = new ImGearPoint(rect.Left, rect.Top);
            ImGearPoint centerTop = new ImGearPoint(rcRight, rect.Top);
            ImGearPoint rightTop = new ImGearPoint(rect.Right, rect.Top);
            ImGearPoint leftMid = new ImGearPoint(rect.Left, rcCenter);
            ImGearPoint rightMid = new ImGearPoint(rect.Right, rcCenter);
            ImGearPoint leftBottom = new ImGearPoint(rect.Left, rect.Bottom);
            ImGearPoint centerBottom = new ImGearPoint(rcRight, rect.Bottom);
            ImGearPoint rightBottom = new ImGearPoint(rect.Right, rect.Bottom);

            // ResizeType is the same in every orientation branch, so orientation changes only the
            // cursor shape, never which edge the drag moves. At this corner the four botTop_ and
            // topBot_ modes get SizeNESW, and every other mode gets SizeNWSE.
            if (UpdateCursor(leftTop, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.NorthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.NorthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.topBot_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.NorthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.topBot_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.NorthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.NorthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;
                }

                return true;
            }

            // Edge handles use a different set of modes. The two botTop_ modes and the two
            // leftRight_ modes get SizeWE, and all others get SizeNS.
            if (UpdateCursor(centerTop, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.North;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.North;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.leftRight_botTop:
                        markControllerData.ResizeType = ImGearResizeType.North;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.leftRight_topBot:
                        markControllerData.ResizeType = ImGearResizeType.North;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.North;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;
                }

                return true;
            }

            // Top-right corner: the same four modes as at the top-left get SizeNWSE here, and the
            // default is SizeNESW.
            if (UpdateCursor(rightTop, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.NorthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.NorthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    case ImGearOrientationModes.topBot_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.NorthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;


                    case ImGearOrientationModes.topBot_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.NorthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.NorthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;
                }

                return true;
            }

            // Right edge: the four modes that gave the top edge SizeWE give SizeNS here, and the
            // default is SizeWE.
            if (UpdateCursor(rightMid, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.East;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.East;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.leftRight_botTop:
                        markControllerData.ResizeType = ImGearResizeType.East;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.leftRight_topBot:
                        markControllerData.ResizeType = ImGearResizeType.East;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.East;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;
                }

                return true;
            }

            // Bottom-right corner mirrors the top-left: the four botTop_ and topBot_ modes get
            // SizeNESW, and the default is SizeNWSE.
            if (UpdateCursor(rightBottom, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.SouthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.SouthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.topBot_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.SouthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    case ImGearOrientationModes.topBot_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.SouthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.SouthEast;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;
                }

                return true;
            }

            // Bottom edge uses the same mode set and cursors as the top edge.
            if (UpdateCursor(centerBottom, mousePoint, markControllerData))
            {

                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.South;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.South;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.leftRight_botTop:
                        markControllerData.ResizeType = ImGearResizeType.South;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    case ImGearOrientationModes.leftRight_topBot:
                        markControllerData.ResizeType = ImGearResizeType.South;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.South;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;
                }
                return true;
            }

            // Bottom-left corner mirrors the top-right: the four listed modes get SizeNWSE, and
            // the default is SizeNESW.
            if (UpdateCursor(leftBottom, mousePoint, markControllerData))
            {

                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.SouthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.SouthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    case ImGearOrientationModes.topBot_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.SouthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    case ImGearOrientationModes.topBot_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.SouthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.SouthWest;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;
                }
                return true;
            }

            // Left edge, tested last, uses the same mode set and cursors as the right edge.
            if (UpdateCursor(leftMid, mousePoint, markControllerData))
            {
                switch (GetOrientationMode(page, markControllerData))
                {
                    case ImGearOrientationModes.botTop_leftRight:
                        markControllerData.ResizeType = ImGearResizeType.West;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.botTop_rightLeft:
                        markControllerData.ResizeType = ImGearResizeType.West;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.leftRight_botTop:
                        markControllerData.ResizeType = ImGearResizeType.West;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    case ImGearOrientationModes.leftRight_topBot:
                        markControllerData.ResizeType = ImGearResizeType.West;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;

                    default:
                        markControllerData.ResizeType = ImGearResizeType.West;
                        markControllerData.Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;
                }

                return true;
            }

            // No handle is under the mouse, so the caller keeps the SizeAll cursor.
            return false;
        }

        /// <inheritdoc/>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            // Duplicates are dropped by GetUniqPoints from the base class. At least two remaining
            // points are needed to give the rectangle opposite corners, so fewer points return
            // false.
            ImGearPoint[] ptArray = GetUniqPoints(points);
            if (ptArray.Length < 2)
                return false;
            return true;
        }

    }
}
