/*
 * Clamps pointer positions and mark bounds to the area the interaction manager allows. In Image
 * mode that area is the image's pixel extent; in View mode it is the part of the image visible in
 * the page view. Device points are turned into image coordinates through the ART page, clamped by
 * ConvertBounds, and turned back. ConstrictDelta uses the same clamp to shorten a drag, and
 * OuterPoint reports whether a device point falls outside the area. For any other area, points and
 * deltas come back unchanged and OuterPoint answers false.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System;
    using System.Drawing;
    using ImageGear.Core;
    using ImageGear.ART;
    using ImageGear.Display;
    #endregion using

    internal class CoordinateConverter {
        /// <summary>
        /// Supplies the interaction area, page view, ART page and display rectangle, which are read
        /// fresh on every call, so results follow the manager's current state.
        /// </summary>
        private A.InteractionManager _mm;
        internal CoordinateConverter(A.InteractionManager mm) {
            _mm = mm;
        }
        /// <summary>
        /// Works in image coordinates and returns a new point, leaving the argument as it was. In
        /// Image mode each axis is clamped to 0..width or 0..height inclusive; for example, (-5,
        /// 300) on a 200x250 image becomes (0, 250).
        /// </summary>
        internal IImGearPoint ConvertBounds(IImGearPoint p) {
            IImGearPoint res = new ImGearPoint(p);
            if (_mm.InteractionArea == ImGearARTInteractionArea.Image) {
                int w = _mm.PageView.Display.Page.DIB.Width;
                int h = _mm.PageView.Display.Page.DIB.Height;
                if (p.X > w)
                    res.X = w;
                if (p.Y > h)
                    res.Y = h;
                if (p.X < 0)
                    res.X = 0;
                if (p.Y < 0)
                    res.Y = 0;
            }
            else {
                if (_mm.InteractionArea == ImGearARTInteractionArea.View) {
                    // In View mode the view's corners (0,0) and (Width,Height) are mapped to image
                    // coordinates, giving the visible image rectangle that the point is clamped
                    // into.
                    ImGearPoint[] ptsSrc ={ new ImGearPoint(p.X, p.Y) };
                    ImGearPoint[] ptsDst ={ new ImGearPoint(0, 0), 
                        new ImGearPoint(_mm.PageView.Width, _mm.PageView.Height)
                    };
                    _mm.ARTPage.ConvertCoordinates((IImGearScrollableView)(_mm.PageView), _mm.PageView.Display, _mm.DisplayRectangle,
                        ImGearCoordConvModes.DEVICE_TO_IMAGE, ptsDst);
                    // Taking Min and Max keeps the clamp correct whichever converted corner ends
                    // up larger on each axis.
                    int xMin = Math.Min(ptsDst[0].X, ptsDst[1].X);
                    int xMax = Math.Max(ptsDst[0].X, ptsDst[1].X);
                    int yMin = Math.Min(ptsDst[0].Y, ptsDst[1].Y);
                    int yMax = Math.Max(ptsDst[0].Y, ptsDst[1].Y);
                    if (ptsSrc[0].X < xMin)
                        ptsSrc[0].X = xMin;
                    if (ptsSrc[0].Y < yMin)
                        ptsSrc[0].Y = yMin;
                    if (ptsSrc[0].X > xMax)
                        ptsSrc[0].X = xMax;
                    if (ptsSrc[0].Y > yMax)
                        ptsSrc[0].Y = yMax;
                    res.X = ptsSrc[0].X;
                    res.Y = ptsSrc[0].Y;
                }
            }
            return res;
        }
        /// <summary>
        /// Shrinks a move so the bounds stay inside the area. This assumes bounds are taken before
        /// moving by dx,dy, and leaves them there. For example, right 90, dx 20
        /// and limit 100 give dx 10.
        /// </summary>
        internal void ConstrictDelta(IImGearRectangle bounds, ref int dx, ref int dy) {
            // A null bounds leaves dx and dy untouched.
            if (bounds == null)
                return;
            if (_mm.InteractionArea != ImGearARTInteractionArea.Image
                && _mm.InteractionArea != ImGearARTInteractionArea.View)
                return;
            int left = bounds.Left;
            int top = bounds.Top;
            int right = bounds.Right;
            int bottom = bounds.Bottom;
            ImGearRectangle moved = new ImGearRectangle(bounds);
            moved.Offset(dx, dy);
            IImGearRectangle newBounds = ConvertBounds(moved);
            // A move right is limited by the clamped right edge; a move left, or no move, by the
            // clamped left edge. For example, left 5 and dx -20 in Image mode moves the left edge
            // to -15, which clamps to 0, so dx becomes -5. With dx 0 and the left edge already
            // inside, dx stays 0.
            dx = dx > 0 ? (newBounds.Right - right) : (newBounds.Left - left);
            dy = dy > 0 ? (newBounds.Bottom - bottom) : (newBounds.Top - top);
        }
        /// <summary>
        /// Each corner is clamped separately, so a rectangle partly outside is trimmed to the area,
        /// and one wholly past an edge has both corners land on that edge.
        /// </summary>
        internal IImGearRectangle ConvertBounds(IImGearRectangle r) {
            IImGearPoint ptnew1 = ConvertBounds((IImGearPoint)new ImGearPoint(r.Left, r.Top));
            IImGearPoint ptnew2 = ConvertBounds((IImGearPoint)new ImGearPoint(r.Right, r.Bottom));
            return new ImGearRectangle(ptnew1, ptnew2);
        }
        /// <summary>
        /// Round-trips a device point through image coordinates so that it snaps to the allowed
        /// area while staying in device pixels; in View mode this keeps it over the visible part of
        /// the image.
        /// </summary>
        internal Point ConvertCoord(Point p) {
            if (_mm.InteractionArea == ImGearARTInteractionArea.Image
                || _mm.InteractionArea == ImGearARTInteractionArea.View) {
                ImGearPoint[] pts ={ new ImGearPoint(p.X, p.Y) };
                _mm.ARTPage.ConvertCoordinates((IImGearScrollableView)(_mm.PageView), _mm.PageView.Display, _mm.DisplayRectangle,
                        ImGearCoordConvModes.DEVICE_TO_IMAGE, pts);
                pts[0] = (ImGearPoint)ConvertBounds((IImGearPoint)pts[0]);
                _mm.ARTPage.ConvertCoordinates((IImGearScrollableView)(_mm.PageView), _mm.PageView.Display, _mm.DisplayRectangle,
                     ImGearCoordConvModes.IMAGE_TO_DEVICE, pts);

                return new Point(pts[0].X, pts[0].Y);
            }
            return p;
        }
        /// <summary>
        /// In Image mode the device point is converted and tested against the image size; in View
        /// mode it is tested directly against the view size in device pixels. Edges count as
        /// inside, so an x equal to the width is not outer.
        /// </summary>
        internal bool OuterPoint(Point p) {
            if (_mm.InteractionArea == ImGearARTInteractionArea.Image) {
                int w = _mm.PageView.Display.Page.DIB.Width;
                int h = _mm.PageView.Display.Page.DIB.Height;
                ImGearPoint[] ptsSrc ={ new ImGearPoint(p.X, p.Y) };
                _mm.ARTPage.ConvertCoordinates((IImGearScrollableView)(_mm.PageView), _mm.PageView.Display, _mm.DisplayRectangle,
                    ImGearCoordConvModes.DEVICE_TO_IMAGE, ptsSrc);
                if (ptsSrc[0].X < 0 || ptsSrc[0].Y < 0 || ptsSrc[0].X > w || ptsSrc[0].Y > h)
                    return true;
                else
                    return false;
            }
            else {
                if (_mm.InteractionArea == ImGearARTInteractionArea.View) {
                    int w = _mm.PageView.Width;
                    int h = _mm.PageView.Height;
                    if (p.X < 0 || p.Y < 0 || p.X > w || p.Y > h)
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }
    }
}
