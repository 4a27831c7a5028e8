/*
 * Keeps the rectangles of an OCR page's zones in step with dotted rectangle marks on an ImageGear
 * page view, and lets the user draw, resize, move, select and delete zones with the mouse and the
 * Delete key. The marks live in one named ART group, and the mark at position i in that group
 * stands for zone i in ocrPage.Zones; every lookup and every event index relies on this pairing.
 * Callers assign PageView, then call Update to supply the pages, and after changing zones
 * themselves they call the matching On...Update method, which sets isUpdating so the selection
 * handler stays quiet. Mouse editing runs through shared fields: hovering (ValidateCursor) picks a
 * mark and a hit region and encodes the edit mode in the cursor shape, MouseDown records anchor
 * points for that mode, and MouseMove rebuilds the rectangle from them through UpdateMark, which
 * writes the zone and raises ZoneChanged. The mouse wheel zooms about the pointer.
 */
using System;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;

namespace ImageGear.OCR.Forms {
    /// <summary>
    /// This component supports the zoning of a page.
    /// </summary>
    public sealed class ImGearOcrZoneGuiController : System.ComponentModel.Component {
        #region arg classes
        /// <summary>
        /// Zone event arguments.
        /// </summary>
        public class ZoneEventArgs : EventArgs {
            /// <summary>
            /// Zone index.
            /// </summary>
            public readonly int ZoneIndex;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="zoneIndex">The zone index.</param>
            public ZoneEventArgs(int zoneIndex) {
                // The index is a position in ocrPage.Zones, which the controller keeps paired with
                // the same position in its mark group; for ZoneRemoved it is the position the zone
                // held before it was removed.
                this.ZoneIndex = zoneIndex;
            }
        }

        #endregion

        // art group unique name
        const string artGroupUniqueName = "OCR Zones";

        #region data

        /// <summary>
        /// Set through PageView so that the mouse, key and ART selection handlers are attached to
        /// one view at a time.
        /// </summary>
        ImGearPageView pageView;
        /// <summary>
        /// Page view to work with.
        /// </summary>
        public ImGearPageView PageView {
            get {
                return this.pageView;
            }

            set {
                // Assigning the current view again returns here, so handlers are not attached
                // twice to the same view.
                if (this.pageView == value)
                    return;

                // unsubscribe from page view events
                if (this.pageView != null) {
                    // Detaching uses new delegates over the same methods; delegate equality
                    // matches on target and method, so these remove the ones added when the view
                    // was assigned.
                    this.pageView.MouseWheel -= new System.Windows.Forms.MouseEventHandler(PageView_MouseWheel);
                    this.pageView.MouseDown -= new System.Windows.Forms.MouseEventHandler(PageView_MouseDown);
                    this.pageView.MouseMove -= new System.Windows.Forms.MouseEventHandler(PageView_MouseMove);
                    this.pageView.MouseUp -= new System.Windows.Forms.MouseEventHandler(PageView_MouseUp);
                    this.pageView.KeyUp -= new System.Windows.Forms.KeyEventHandler(PageView_KeyUp);
                    // Only an ART page that already exists at assignment time is hooked here; when
                    // Update later creates one, it attaches the same handler itself.
                    if (this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage)
                        ((ImGearARTPage)this.pageView.Display.ARTPage).MarkSelectionChanged -= new ImGearARTMarkEventHandler(artPage_MarkSelectionChanged);
                }

                this.pageView = value;

                // subscribe to page view events
                if (this.pageView != null) {
                    this.pageView.MouseWheel += new System.Windows.Forms.MouseEventHandler(PageView_MouseWheel);
                    this.pageView.MouseDown += new System.Windows.Forms.MouseEventHandler(PageView_MouseDown);
                    this.pageView.MouseMove += new System.Windows.Forms.MouseEventHandler(PageView_MouseMove);
                    this.pageView.MouseUp += new System.Windows.Forms.MouseEventHandler(PageView_MouseUp);
                    this.pageView.KeyUp += new System.Windows.Forms.KeyEventHandler(PageView_KeyUp);
                    // Same condition as the detach step, so the selection handler follows
                    // whichever ImGearARTPage the view shows at the moment it is assigned.
                    if (this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage)
                        ((ImGearARTPage)this.pageView.Display.ARTPage).MarkSelectionChanged += new ImGearARTMarkEventHandler(artPage_MarkSelectionChanged);
                }
            }
        }

        /// <summary>
        /// Source of the image size used to clamp dragging in PageView_MouseMove, so Update must
        /// have supplied it before the first drag.
        /// </summary>
        ImGearPage igPage;
        /// <summary>
        /// Holds the zones the marks mirror; most public members and the mouse-down handler do
        /// nothing while it is null.
        /// </summary>
        ImGearOCRPage ocrPage;
        /// <summary>
        /// Position, in both ocrPage.Zones and the mark group, of the zone being drawn or edited;
        /// -1 until the first mouse press, and UpdateMark writes to the zone at this index.
        /// </summary>
        int currentMarkIndex = -1;

        #endregion

        #region events

        /// <summary>
        /// Raised when a zone is selected.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneSelected;

        /// <summary>
        /// Raised when a zone is unselected.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneUnselected;

        /// <summary>
        /// Raised when a zone is added.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneAdded;

        /// <summary>
        /// Raised when a zone is removed.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneRemoved;

        /// <summary>
        /// Raised when a zone is changed.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneChanged;

        #endregion

        #region methods

        /// <summary>
        /// Updates the controller with new components to work with.
        /// </summary>
        /// <param name="ocrPage">OCR page containing OCR zones.</param>
        /// <param name="igPage">ImageGear page to work with.</param>
        public void Update(ImGearOCRPage ocrPage, ImGearPage igPage) {
            // The image page and the OCR page are compared separately, so supplying a new image
            // with the same OCR page only swaps the displayed page and leaves the marks alone.
            if (this.igPage != igPage) {
                this.igPage = igPage;
                if (this.pageView != null)
                    this.pageView.Page = igPage;
            }

            if (this.ocrPage != ocrPage) {
                // Marks are removed and re-added below; the flag makes
                // artPage_MarkSelectionChanged ignore any selection change this causes.
                isUpdating = true;

                this.ocrPage = ocrPage;
                // Without a page view the OCR page is still stored but no marks are built;
                // assigning a view later does not build them, only a later Update with a different
                // OCR page does.
                if (this.pageView != null) {
                    ImGearARTPage artPage = this.pageView.Display.ARTPage as ImGearARTPage;
                    // A view without an ImGearARTPage gets a new one, and its selection handler is
                    // attached here because the PageView setter had nothing to hook.
                    if (artPage == null) {
                        artPage = new ImGearARTPage();
                        artPage.MarkSelectionChanged += new ImGearARTMarkEventHandler(artPage_MarkSelectionChanged);
                    }

                    // Reusing the named group and emptying it keeps marks of any other groups on
                    // the page while this group is rebuilt from scratch.
                    ImGearARTGroup group = artPage.Groups[artGroupUniqueName];
                    if (group == null) {
                        group = new ImGearARTGroup(artGroupUniqueName, null);
                        artPage.Groups.Add(group);
                    }
                    else
                        group.RemoveAll();
                    // Marks are added in zone order, which sets up the pairing of group index and
                    // zone index that the other members depend on; a null OCR page leaves the
                    // group empty.
                    if (this.ocrPage != null)
                        foreach (ImGearOCRZone zone in this.ocrPage.Zones) {
                            // Zones are drawn as dotted one-pixel light red rectangles in image
                            // coordinates; PageView_MouseDown and OnZoneAddedUpdate use the same
                            // style, so all zone marks look alike.
                            ImGearARTRectangle rectMark = new ImGearARTRectangle(zone.Rect, new ImGearRGBQuad(255, 100, 100), ImGearARTPenStyle.DOT, 1);
                            artPage.AddMark(rectMark, ImGearARTCoordinatesType.IMAGE_COORD, artGroupUniqueName);
                        }
                    // Assigning the ART page back attaches a newly created one to the display; for
                    // an existing one it is the same object.
                    this.pageView.Display.ARTPage = artPage;

                    this.pageView.Refresh();
                }

                // Reached only when the OCR page changed; passing the same OCR page again does
                // nothing even if its zones were edited, so such edits go through the On...Update
                // methods.
                isUpdating = false;
            }
        }

        /// <summary>
        /// Gets or sets the selected zone.
        /// </summary>
        public ImGearOCRZone SelectedZone {
            get {
                ImGearOCRZone res = null;
                // Each condition must hold or the getter returns null; the cast below expects the
                // display's ART page to be an ImGearARTPage.
                if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage != null && ocrPage != null) {
                    ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                    ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                    if (artGroup != null) {
                        // Scans the group for the first selected mark and maps its position to the
                        // zone at the same position, so with several marks selected only the
                        // lowest index is reported.
                        int i = 0;
                        for (; i < artGroup.Count; i++)
                            if (artPage.MarkIsSelected(artGroup[i]))
                                break;
                        // Both bounds are checked, so if the group and the zone list differ in
                        // length, a selected mark past the end of the zones yields null.
                        if (i < artGroup.Count && i < ocrPage.Zones.Count)
                            res = ocrPage.Zones[i];
                    }
                }
                return res;
            }

            set {
                if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage != null && ocrPage != null) {
                    ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                    ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                    if (artGroup != null) {
                        // The selection is cleared first, so assigning null leaves nothing
                        // selected, and so does a zone that is not found in the list.
                        artPage.SelectMarks(false);
                        if (value != null) {
                            // The zone is found by reference, not by rectangle, and its position
                            // picks the mark to select. isUpdating stays false here, so any
                            // resulting MarkSelectionChanged is passed on as ZoneSelected or
                            // ZoneUnselected.
                            int i = 0;
                            for (; i < ocrPage.Zones.Count; i++)
                                if (value == ocrPage.Zones[i])
                                    break;
                            if (i < ocrPage.Zones.Count && i < artGroup.Count)
                                artPage.MarkSelect(artGroup[i], true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after a zone is selected from outside of the component to update the UI.
        /// </summary>
        /// <param name="zoneIndex">The zone index.</param>
        public void OnZoneSelectedUpdate(int zoneIndex) {
            // The index must be valid for ocrPage.Zones here and for the mark group below; a
            // negative or out-of-range index does nothing.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage && ocrPage != null && zoneIndex >= 0 && zoneIndex < ocrPage.Zones.Count) {
                isUpdating = true;

                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                if (artGroup != null && zoneIndex >= 0 && zoneIndex < artGroup.Count) {
                    // Marks already selected stay selected, so this adds to the selection rather
                    // than replacing it; the flag set above keeps the change from raising
                    // ZoneSelected back to the caller.
                    artPage.MarkSelect(artGroup[zoneIndex], true);
                    this.pageView.Refresh();
                }

                isUpdating = false;
            }
        }

        /// <summary>
        /// Called after a zone is unselected from outside of the component to update the UI.
        /// </summary>
        /// <param name="zoneIndex">The zone index.</param>
        public void OnZoneUnselectedUpdate(int zoneIndex) {
            // Same checks as OnZoneSelectedUpdate, but it clears the selection of the one mark.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage && ocrPage != null && zoneIndex >= 0 && zoneIndex < ocrPage.Zones.Count) {
                isUpdating = true;

                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                if (artGroup != null && zoneIndex >= 0 && zoneIndex < artGroup.Count) {
                    // Only this mark is deselected; the flag keeps the change from raising
                    // ZoneUnselected back to the caller.
                    artPage.MarkSelect(artGroup[zoneIndex], false);
                    this.pageView.Refresh();
                }

                isUpdating = false;
            }
        }

        /// <summary>
        /// Called after a zone is added from outside of the component to update the UI.
        /// </summary>
        /// <param name="zoneIndex">The zone index.</param>
        public void OnZoneAddedUpdate(int zoneIndex) {
            // The caller must already have added the zone to ocrPage.Zones, since zoneIndex is
            // checked against that list.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage && ocrPage != null && zoneIndex >= 0 && zoneIndex < ocrPage.Zones.Count) {
                isUpdating = true;

                // zoneIndex only chooses which zone's rectangle is copied; the new mark's position
                // in the group is decided by AddMark, not by this index.
                ImGearOCRZone zone = ocrPage.Zones[zoneIndex];
                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTRectangle rectMark = new ImGearARTRectangle(zone.Rect, new ImGearRGBQuad(255, 100, 100), ImGearARTPenStyle.DOT, 1);
                artPage.AddMark(rectMark, ImGearARTCoordinatesType.IMAGE_COORD, artGroupUniqueName);

                this.pageView.Refresh();

                isUpdating = false;
            }
        }

        /// <summary>
        /// Called after a zone is removed from outside of the component to update the UI.
        /// </summary>
        /// <param name="zoneIndex">The zone index.</param>
        public void OnZoneRemovedUpdate(int zoneIndex) {
            // Unlike the other update methods, zoneIndex is not checked against ocrPage.Zones,
            // because the zone is already gone and its old index can equal the new count. After
            // removing zone 2 of 3, Zones.Count is 2 while the group still holds 3 marks, and only
            // the group bound is tested.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage && ocrPage != null) {
                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                if (artGroup != null && zoneIndex >= 0 && zoneIndex < artGroup.Count) {
                    isUpdating = true;

                    // Removing the mark at the same index the caller removed from the zone list
                    // brings the group back to the same length as that list.
                    artPage.MarkRemove(artGroup[zoneIndex]);
                    this.pageView.Refresh();

                    isUpdating = false;
                }
            }
        }

        /// <summary>
        /// Called after a zone is changed from outside of the component to update the UI.
        /// </summary>
        /// <param name="zoneIndex">The zone index.</param>
        public void OnZoneChangedUpdate(int zoneIndex) {
            // The mark already exists, so it is moved and resized in place to the zone's current
            // rectangle rather than replaced.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage && ocrPage != null && zoneIndex >= 0 && zoneIndex < ocrPage.Zones.Count) {
                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                if (artGroup != null && zoneIndex >= 0 && zoneIndex < artGroup.Count) {
                    isUpdating = true;

                    // The cast expects every mark in the named group to be an ImGearARTRectangle,
                    // as all marks this controller adds are.
                    ImGearARTRectangle rectMark = (ImGearARTRectangle)artGroup[zoneIndex];
                    ImGearOCRZone zone = ocrPage.Zones[zoneIndex];
                    rectMark.X = zone.Rect.Left;
                    rectMark.Y = zone.Rect.Top;
                    rectMark.Width = zone.Rect.Width;
                    rectMark.Height = zone.Rect.Height;

                    this.pageView.Refresh();

                    isUpdating = false;
                }
            }
        }

        #endregion

        #region page view handlers

        /// <summary>
        /// Rectangle hit test results.
        /// </summary>
        private enum RectangleHitTestResults {
            /// <summary>
            /// The test point is outside of the rectangle.
            /// </summary>
            Outside,

            /// <summary>
            /// The test point is inside of the rectangle.
            /// </summary>
            Inside,

            /// <summary>
            /// The test point is on the top side of the rectangle, excluding the corners.
            /// </summary>
            TopInterval,

            /// <summary>
            /// The test point is on the left side of the rectangle, excluding the corners.
            /// </summary>
            LeftInterval,

            /// <summary>
            /// The test point is on the right side of the rectangle, excluding the corners.
            /// </summary>
            RightInterval,

            /// <summary>
            /// The test point is on the bottom side of the rectangle, excluding the corners.
            /// </summary>
            BottomInterval,

            /// <summary>
            /// The test point is at the left top cornet.
            /// </summary>
            LeftTopCorner,

            /// <summary>
            /// The test point is at the right top cornet.
            /// </summary>
            RightTopCorner,

            /// <summary>
            /// The test point is at the left bottom cornet.
            /// </summary>
            LeftBottomCorner,

            /// <summary>
            /// The test point is at the right bottom cornet.
            /// </summary>
            RightBottomCorner,
        }

        /// <summary>
        /// Gets the bounds of the points.
        /// </summary>
        /// <param name="points">Points to get bounds.</param>
        /// <returns>The bounds.</returns>
        private static ImGearRectangle GetPointsBounds(ImGearPoint[] points) {
            // The first point gives a zero-size rectangle and each further point widens its sides;
            // the array must hold at least one point. For (10, 40) and (5, 20) the result spans X
            // 5 to 10 and Y 20 to 40, in whichever order the points come.
            ImGearRectangle res = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 1; i < points.Length; i++) {
                if (points[i].X < res.Left)
                    res.Left = points[i].X;
                if (points[i].X > res.Right)
                    res.Right = points[i].X;
                if (points[i].Y < res.Top)
                    res.Top = points[i].Y;
                if (points[i].Y > res.Bottom)
                    res.Bottom = points[i].Y;
            }
            return res;
        }

        /// <summary>
        /// Finds distance from the point to the section.
        /// </summary>
        /// <param name="xStart">Section start point x-coordinate.</param>
        /// <param name="yStart">Section start point y-coordinate.</param>
        /// <param name="xEnd">Section end point x-coordinate.</param>
        /// <param name="yEnd">Section end point y-coordinate.</param>
        /// <param name="xPoint">Point x-coordinate.</param>
        /// <param name="yPoint">Point y-coordinate.</param>
        /// <param name="criterion">Where the perpendicular meets the section line: between 0 and 1 within the section, less than 0 before the section start, greater than 1 after the section end.</param>
        /// <returns>The distance.</returns>
        private static double GetDistanceFromPointToInterval(double xStart, double yStart, double xEnd, double yEnd, double xPoint, double yPoint, out double criterion) {
            double wDelta = xEnd - xStart;
            double hDelta = yEnd - yStart;
            double wMark = xPoint - xStart;
            double hMark = yPoint - yStart;
            // criterion is the projection of the point onto the section as a fraction of its
            // length: the dot product of start-to-point with start-to-end, divided by the squared
            // length. For the section (0, 0) to (10, 0) and the point (12, 1) it is 120 / 100 =
            // 1.2, past the end.
            criterion = (wMark * wDelta + hMark * hDelta) / (wDelta * wDelta + hDelta * hDelta);
            double tempCriterion = criterion;
            // The clamped copy picks the nearest point of the section, while the unclamped
            // criterion is returned so callers can tell which end the point lies beyond.
            if (tempCriterion < 0d) tempCriterion = 0d;
            if (tempCriterion > 1d) tempCriterion = 1d;
            // Vector from the point to that nearest point; in the example above the clamp gives 1,
            // so the vector is (10 - 12, 0 - 1) = (-2, -1) and the distance is the square root of
            // 5, about 2.24.
            double wPerp = wDelta * tempCriterion - wMark;
            double hPerp = hDelta * tempCriterion - hMark;
            // For a zero-length section the division above is 0 / 0, so criterion and the distance
            // are NaN, and a NaN distance fails every less-than test in RectangleHitTest.
            return Math.Sqrt(wPerp * wPerp + hPerp * hPerp);
        }

        /// <summary>
        /// Rectangle hit test.
        /// </summary>
        /// <param name="rectangle">Rectangle to hit test.</param>
        /// <param name="point">Test point.</param>
        /// <returns>Hit test result.</returns>
        private static RectangleHitTestResults RectangleHitTest(ImGearRectangle rectangle, ImGearPoint point) {
            // The sides are tested in the order top, bottom, left, right, each with a tolerance of
            // less than 2 units (device pixels as ValidateCursor calls it); the first side close
            // enough decides, and only a point near no side is classed inside or outside.
            RectangleHitTestResults res;
            double pos;
            if (GetDistanceFromPointToInterval(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top, point.X, point.Y, out pos) < 2) {
                // Corners come from the projection falling beyond an end of the side, not from
                // nearness to its end point. With Left 10, Right 110 and Top 20, the point (9, 20)
                // gives criterion -0.01 and LeftTopCorner, while (11, 20) gives 0.01 and
                // TopInterval.
                if (pos < 0d)
                    res = RectangleHitTestResults.LeftTopCorner;
                else if (pos > 1d)
                    res = RectangleHitTestResults.RightTopCorner;
                else
                    res = RectangleHitTestResults.TopInterval;
            }
            else if (GetDistanceFromPointToInterval(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom, point.X, point.Y, out pos) < 2) {
                // The bottom side is tested only when the top one missed, so on a rectangle under
                // about 4 units tall a point close to both is reported on the top.
                if (pos < 0d)
                    res = RectangleHitTestResults.LeftBottomCorner;
                else if (pos > 1d)
                    res = RectangleHitTestResults.RightBottomCorner;
                else
                    res = RectangleHitTestResults.BottomInterval;
            }
            else if (GetDistanceFromPointToInterval(rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom, point.X, point.Y, out pos) < 2) {
                // The left side runs from top to bottom, so a criterion before its start means the
                // top-left corner and one past its end the bottom-left corner.
                if (pos < 0d)
                    res = RectangleHitTestResults.LeftTopCorner;
                else if (pos > 1d)
                    res = RectangleHitTestResults.LeftBottomCorner;
                else
                    res = RectangleHitTestResults.LeftInterval;
            }
            else if (GetDistanceFromPointToInterval(rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom, point.X, point.Y, out pos) < 2) {
                // The right side likewise: before its start is the top-right corner, past its end
                // the bottom-right corner.
                if (pos < 0d)
                    res = RectangleHitTestResults.RightTopCorner;
                else if (pos > 1d)
                    res = RectangleHitTestResults.RightBottomCorner;
                else
                    res = RectangleHitTestResults.RightInterval;
            }
            else if (point.X < rectangle.Left || point.X > rectangle.Right || point.Y < rectangle.Top || point.Y > rectangle.Bottom)
                res = RectangleHitTestResults.Outside;
            else
                res = RectangleHitTestResults.Inside;
            return res;
        }

        /// <summary>
        /// Hit region of currentMark under the pointer, set by ValidateCursor while no button is
        /// held and read by PageView_MouseDown to choose the anchor points.
        /// </summary>
        RectangleHitTestResults currentHitTest = RectangleHitTestResults.Outside;
        /// <summary>
        /// Mark found under the pointer by ValidateCursor, or the mark just created by
        /// PageView_MouseDown; PageView_MouseMove edits only while it is not null.
        /// </summary>
        ImGearARTRectangle currentMark;
        /// <summary>
        /// Device-coordinate anchors recorded on press: currentPoint1 is the fixed corner or one
        /// end of the fixed side, currentPoint2 the free corner or the other end of that side, and
        /// currentPoint3 the moving edge point or, when moving a whole zone, the press position.
        /// </summary>
        ImGearPoint currentPoint1, currentPoint2, currentPoint3;

        /// <summary>
        /// Validates cursor.
        /// </summary>
        /// <param name="point">Cursor position.</param>
        private void ValidateCursor(ImGearPoint point) {
            // Both fields are reset first so that, when no mark is under the point, the next press
            // is treated as drawing a new zone.
            currentHitTest = RectangleHitTestResults.Outside;
            currentMark = null;
            // Marks are tested in group order and the first one hit wins, so where zones overlap
            // the earlier zone takes the pointer.
            if (this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage != null) {
                ImGearARTGroup artGroup = ((ImGearARTPage)this.pageView.Display.ARTPage).Groups[artGroupUniqueName];
                if (artGroup != null)
                    foreach (ImGearARTRectangle markRect in artGroup) {
                        // The second corner uses Width - 1 and Height - 1, so both points are
                        // pixels inside the mark; they go to device coordinates so the hit
                        // tolerance is in screen pixels at any zoom.
                        ImGearPoint[] points = new ImGearPoint[] { new ImGearPoint(markRect.X, markRect.Y), new ImGearPoint(markRect.X + markRect.Width - 1, markRect.Y + markRect.Height - 1) };
                        this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.IMAGE_TO_DEVICE, points);
                        ImGearRectangle bounds = GetPointsBounds(points);
                        currentHitTest = RectangleHitTest(bounds, point);
                        // The cursor shape is the edit mode: PageView_MouseDown and
                        // PageView_MouseMove read it back to decide between drawing, resizing an
                        // edge, resizing a corner and moving. Outside sets no cursor here and is
                        // handled after the loop.
                        switch (currentHitTest) {
                            case RectangleHitTestResults.TopInterval:
                            case RectangleHitTestResults.BottomInterval:
                                this.pageView.Cursor = System.Windows.Forms.Cursors.SizeNS;
                                break;
                            case RectangleHitTestResults.LeftInterval:
                            case RectangleHitTestResults.RightInterval:
                                this.pageView.Cursor = System.Windows.Forms.Cursors.SizeWE;
                                break;
                            case RectangleHitTestResults.LeftTopCorner:
                            case RectangleHitTestResults.RightBottomCorner:
                                this.pageView.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                                break;
                            case RectangleHitTestResults.RightTopCorner:
                            case RectangleHitTestResults.LeftBottomCorner:
                                this.pageView.Cursor = System.Windows.Forms.Cursors.SizeNESW;
                                break;
                            case RectangleHitTestResults.Inside:
                                this.pageView.Cursor = System.Windows.Forms.Cursors.Hand;
                                break;
                        }
                        // A hit stops the search and keeps this mark; a miss lets the next mark
                        // overwrite currentHitTest, so after the loop Outside means no mark was
                        // hit.
                        if (currentHitTest != RectangleHitTestResults.Outside) {
                            currentMark = markRect;
                            break;
                        }
                    }
            }
            // Arrow is the mode that makes the next left press draw a new zone.
            if (currentHitTest == RectangleHitTestResults.Outside)
                this.pageView.Cursor = System.Windows.Forms.Cursors.Arrow;
        }

        /// <summary>
        /// Updates current mark using points in window coordinates.
        /// </summary>
        /// <param name="array">Mark points.</param>
        private void UpdateMark(ImGearPoint[] array) {
            // The array is converted in place to image coordinates and its bounds become the new
            // rectangle, so the shape can be given as two opposite corners or as the two ends of
            // the fixed side plus a point on the dragged side.
            this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.DEVICE_TO_IMAGE, array);

            ImGearRectangle rectangle = GetPointsBounds(array);
            // currentMark and the zone at currentMarkIndex receive the same rectangle, so
            // PageView_MouseDown must have set both before a drag reaches here.
            currentMark.X = rectangle.Left;
            currentMark.Y = rectangle.Top;
            currentMark.Width = rectangle.Width;
            currentMark.Height = rectangle.Height;

            // The zone is written after the redraw and ZoneChanged is raised last, so handlers see
            // the updated zone rectangle.
            this.pageView.Refresh();

            // update OCR zone
            ocrPage.Zones[currentMarkIndex].Rect.CopyFrom(rectangle);

            // notify about zone change
            if (ZoneChanged != null)
                ZoneChanged(this, new ZoneEventArgs(currentMarkIndex));
        }

        /// <summary>
        /// Release needs no work: the edit mode lives in the cursor and is recomputed by
        /// ValidateCursor on the next move without a button held.
        /// </summary>
        private void PageView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            // nothing to do
        }

        private void PageView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Editing needs the left button held and a mark chosen on press; any other move only
            // reruns the hover test, so the cursor and mode stay fixed for the length of a drag.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && this.pageView.Display != null && this.pageView.Display.ARTPage != null && currentMark != null) {
                // center -- move
                // bounds -- scale

                // if out of bounds - move to the bounds
                ImGearPoint[] graph = new ImGearPoint[] { new ImGearPoint(0, 0), new ImGearPoint(igPage.DIB.Width - 1, igPage.DIB.Height - 1) };
                // The image's first and last pixels are converted to device coordinates to clamp
                // the pointer to the image; this reads igPage, which Update must have set.
                this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.IMAGE_TO_DEVICE, graph);
                ImGearRectangle bounds = GetPointsBounds(graph);
                ImGearPoint mousePoint = new ImGearPoint(e.X, e.Y);
                if (mousePoint.X < bounds.Left)
                    mousePoint.X = bounds.Left;
                if (mousePoint.X > bounds.Right)
                    mousePoint.X = bounds.Right;
                if (mousePoint.Y < bounds.Top)
                    mousePoint.Y = bounds.Top;
                if (mousePoint.Y > bounds.Bottom)
                    mousePoint.Y = bounds.Bottom;

                // Arrow here means a zone is being drawn, handled like a corner drag with the
                // press point as the fixed corner.
                if (this.pageView.Cursor == System.Windows.Forms.Cursors.Arrow ||
                    this.pageView.Cursor == System.Windows.Forms.Cursors.SizeNWSE ||
                    this.pageView.Cursor == System.Windows.Forms.Cursors.SizeNESW) {

                    // The pointer becomes the free corner and the rectangle is the bounds of both
                    // corners, so dragging past the fixed corner flips the zone rather than giving
                    // it a negative size.
                    currentPoint2 = mousePoint;

                    ImGearPoint[] points = new ImGearPoint[] { currentPoint1,
                        currentPoint2 
                    };
                    UpdateMark(points);

                    // The cursor is reset from the drag direction so it follows a flip across the
                    // fixed corner. For a fixed corner at (100, 100) and the pointer at (80, 130),
                    // width -20 and height 30 differ in sign, giving SizeNESW; a zero width or
                    // height also gives SizeNESW. Once set, later moves of a new drawing take this
                    // branch through the corner cursors.
                    int wMark = currentPoint2.X - currentPoint1.X;
                    int hMark = currentPoint2.Y - currentPoint1.Y;
                    if ((wMark < 0 && hMark < 0) || (wMark > 0 && hMark > 0))
                        this.pageView.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                    else
                        this.pageView.Cursor = System.Windows.Forms.Cursors.SizeNESW;

                    // do not return here
                }
                else if (this.pageView.Cursor == System.Windows.Forms.Cursors.SizeNS) {
                    // Horizontal edge: the fixed side's two ends keep the left and right sides,
                    // and a point at their middle X with the pointer's Y places the moving edge;
                    // dragging past the fixed side inverts the zone through the bounds.
                    currentPoint3 = new ImGearPoint((currentPoint1.X + currentPoint2.X) / 2, mousePoint.Y);

                    ImGearPoint[] points = new ImGearPoint[] { currentPoint1,
                        currentPoint2,
                        currentPoint3
                    };
                    UpdateMark(points);

                    return;
                }
                else if (this.pageView.Cursor == System.Windows.Forms.Cursors.SizeWE) {
                    // Vertical edge: the same with X and Y swapped, using the middle Y of the
                    // fixed side.
                    currentPoint3 = new ImGearPoint(mousePoint.X, (currentPoint1.Y + currentPoint2.Y) / 2);

                    ImGearPoint[] points = new ImGearPoint[] { currentPoint1,
                        currentPoint2,
                        currentPoint3
                    };
                    UpdateMark(points);

                    return;
                }
                else if (this.pageView.Cursor == System.Windows.Forms.Cursors.Hand) {
                    // The offset is measured from the press position stored in currentPoint3 and
                    // applied to the corners recorded at press.
                    ImGearPoint delta = new ImGearPoint(mousePoint.X - currentPoint3.X, mousePoint.Y - currentPoint3.Y);

                    ImGearPoint newPoint1 = currentPoint1;
                    newPoint1.Offset(delta.X, delta.Y);
                    ImGearPoint newPoint2 = currentPoint2;
                    newPoint2.Offset(delta.X, delta.Y);
                    ImGearPoint[] points = new ImGearPoint[] {  newPoint1,
                        newPoint2
                    };
                    UpdateMark(points);

                    return;
                }
            }
            else
                ValidateCursor(new ImGearPoint(e.X, e.Y));
        }

        private void PageView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Only a left press with an OCR page in place does anything; the cursor left by
            // ValidateCursor decides between starting a new zone and editing the one under the
            // pointer.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && this.pageView.Display != null && this.pageView.Display.ARTPage != null && ocrPage != null) {
                if (this.pageView.Cursor == System.Windows.Forms.Cursors.Arrow) {
                    // drawing new
                    ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                    // The press point is kept in device coordinates as the fixed corner for later
                    // moves, while the array converted to image coordinates seeds a 1 by 1 zone.
                    currentPoint1 = new ImGearPoint(e.X, e.Y);
                    ImGearPoint[] points = new ImGearPoint[] { currentPoint1 };
                    this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.DEVICE_TO_IMAGE, points);
                    ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 1, 1);
                    currentMark = new ImGearARTRectangle(bounds, new ImGearRGBQuad(255, 100, 100), ImGearARTPenStyle.DOT, 1);
                    artPage.AddMark(currentMark, ImGearARTCoordinatesType.IMAGE_COORD, artGroupUniqueName);

                    ImGearOCRZone zone = new ImGearOCRZone();
                    zone.Rect.CopyFrom(bounds);
                    // The count taken before Add is the new zone's position, which UpdateMark uses
                    // to write the zone while it edits currentMark directly.
                    currentMarkIndex = ocrPage.Zones.Count;
                    ocrPage.Zones.Add(zone);

                    // ZoneAdded is raised before the new mark is selected; isUpdating is not set,
                    // so the selection below can also reach artPage_MarkSelectionChanged.
                    if (ZoneAdded != null)
                        ZoneAdded(this, new ZoneEventArgs(currentMarkIndex));

                    artPage.SelectMarks(false);
                    artPage.MarkSelect(currentMark, true);
                    this.pageView.Refresh();
                }
                else {
                    // update selection status
                    ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                    // The mark under the pointer becomes the only selected one before the drag
                    // starts.
                    artPage.SelectMarks(false);
                    artPage.MarkSelect(currentMark, true);
                    this.pageView.Refresh();

                    // remember which zone is being edited
                    ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                    // The mark is found by reference in the group, and its position is the zone
                    // index UpdateMark writes to.
                    currentMarkIndex = 0;
                    while (artGroup != null && currentMarkIndex < artGroup.Count && (object)artGroup[currentMarkIndex] != (object)currentMark)
                        currentMarkIndex++;

                    // The mark's corners go to device coordinates because the anchors are combined
                    // with mouse positions during the drag.
                    ImGearPoint[] points = new ImGearPoint[] {
                    new ImGearPoint(currentMark.X, currentMark.Y),
                    new ImGearPoint(currentMark.X + currentMark.Width - 1, currentMark.Y + currentMark.Height - 1)
                };
                    this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.IMAGE_TO_DEVICE, points);
                    ImGearRectangle screenBounds = GetPointsBounds(points);

                    // Default anchor, replaced in each hit case listed below.
                    currentPoint1 = new ImGearPoint(e.X, e.Y);
                    // Each corner case fixes the diagonally opposite corner and leaves
                    // currentPoint2 to the pointer in PageView_MouseMove; each edge case fixes
                    // both ends of the opposite side.
                    switch (currentHitTest) {
                        case RectangleHitTestResults.LeftTopCorner:
                            currentPoint1 = new ImGearPoint(screenBounds.Right, screenBounds.Bottom);
                            break;
                        case RectangleHitTestResults.RightBottomCorner:
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Top);
                            break;
                        case RectangleHitTestResults.LeftBottomCorner:
                            currentPoint1 = new ImGearPoint(screenBounds.Right, screenBounds.Top);
                            break;
                        case RectangleHitTestResults.RightTopCorner:
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Bottom);
                            break;
                        case RectangleHitTestResults.TopInterval:
                            // Dragging the top edge keeps the bottom side, from its left end to
                            // its right end, as the fixed pair.
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Bottom);
                            currentPoint2 = new ImGearPoint(screenBounds.Right, screenBounds.Bottom);
                            break;
                        case RectangleHitTestResults.BottomInterval:
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Top);
                            currentPoint2 = new ImGearPoint(screenBounds.Right, screenBounds.Top);
                            break;
                        case RectangleHitTestResults.LeftInterval:
                            currentPoint1 = new ImGearPoint(screenBounds.Right, screenBounds.Top);
                            currentPoint2 = new ImGearPoint(screenBounds.Right, screenBounds.Bottom);
                            break;
                        case RectangleHitTestResults.RightInterval:
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Top);
                            currentPoint2 = new ImGearPoint(screenBounds.Left, screenBounds.Bottom);
                            break;
                        case RectangleHitTestResults.Inside:
                            // Moving stores both corners plus the press position, against which
                            // PageView_MouseMove measures the offset.
                            currentPoint1 = new ImGearPoint(screenBounds.Left, screenBounds.Top);
                            currentPoint2 = new ImGearPoint(screenBounds.Right, screenBounds.Bottom);
                            currentPoint3 = new ImGearPoint(e.X, e.Y);
                            break;
                    }
                }
            }
        }

        private void PageView_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Works only when the view shows a page; the point under the pointer is converted to
            // image coordinates before zooming so it can be mapped back afterwards.
            if (this.pageView.Page != null) {
                // update the zoom
                ImGearPoint point = new ImGearPoint(e.X, e.Y);
                ImGearPoint[] points = new ImGearPoint[] { point };
                this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.DEVICE_TO_IMAGE, points);

                ImGearZoomInfo zoomInfo = this.pageView.Display.GetZoomInfo(this.pageView);
                // Delta is read as a percentage: 120 gives a factor of 1.2 and -120 gives 1 / 1.2,
                // about 0.83, so one step each way cancels out.
                double scale = e.Delta < 0 ? 1d / (0.01 * (-e.Delta)) : 0.01 * e.Delta;
                // Both axes are marked fixed and multiplied by the same factor, so their ratio is
                // kept.
                zoomInfo.Horizontal.Fixed = true;
                zoomInfo.Horizontal.Value *= scale;
                zoomInfo.Vertical.Fixed = true;
                zoomInfo.Vertical.Value *= scale;
                this.pageView.Display.UpdateZoomFrom(zoomInfo);

                // scroll to keep point under mouse
                this.pageView.Display.ConvertCoordinates(this.pageView, ImGearCoordConvModes.IMAGE_TO_DEVICE, points);
                // The same image point is mapped back at the new zoom; scrolling by its shift from
                // the pointer brings it back under the pointer. If it lands at (240, 180) with the
                // pointer at (200, 150), the scroll positions grow by 40 and 30.
                point = points[0];
                ImGearScrollInfo scrollInfo = this.pageView.Display.GetScrollInfo(this.pageView);
                scrollInfo.Horizontal.Pos += point.X - e.X;
                scrollInfo.Vertical.Pos += point.Y - e.Y;
                this.pageView.Display.UpdateScrollFrom(this.pageView, scrollInfo);

                this.pageView.Refresh();
            }
        }

        private void PageView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Only the Delete key acts, and only on the first selected mark in the zone group.
            if (e.KeyCode == System.Windows.Forms.Keys.Delete && this.pageView != null && this.pageView.Display != null && this.pageView.Display.ARTPage is ImGearARTPage) {
                ImGearARTPage artPage = (ImGearARTPage)this.pageView.Display.ARTPage;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                if (artGroup != null) {
                    int i = 0;
                    for (; i < artGroup.Count; i++)
                        if (artPage.MarkIsSelected(artGroup[i]))
                            break;
                    if (i < artGroup.Count) {
                        if (ocrPage != null && i < ocrPage.Zones.Count) {
                            // The zone and the mark at the same index are removed together,
                            // keeping the two lists paired; later zones move down one index.
                            ocrPage.Zones.RemoveAt(i);
                            artPage.MarkRemove(artGroup[i]);
                            this.pageView.Refresh();

                            // ZoneUnselected comes before ZoneRemoved, and both carry the index
                            // the zone had before removal.
                            if (ZoneUnselected != null)
                                ZoneUnselected(this, new ZoneEventArgs(i));
                            if (ZoneRemoved != null)
                                ZoneRemoved(this, new ZoneEventArgs(i));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by Update and the On...Update methods while they change marks, so
        /// artPage_MarkSelectionChanged does not report those changes as user selections.
        /// </summary>
        bool isUpdating;

        void artPage_MarkSelectionChanged(object sender, ImGearARTMarkEventArgs e) {
            // Changes made while the flag is set are dropped; others are mapped to a zone index by
            // finding the mark's position in the group.
            if (!isUpdating) {
                ImGearARTPage artPage = (ImGearARTPage)sender;
                ImGearARTGroup artGroup = artPage.Groups[artGroupUniqueName];
                // Marks from other groups are not found, which leaves i at the count, and they are
                // ignored.
                int i = 0;
                for (; i < artGroup.Count; i++)
                    if (artGroup[i] == e.Mark)
                        break;
                if (i < artGroup.Count)
                    if (ocrPage != null && i < ocrPage.Zones.Count) {
                        // The mark's current selection state decides which of the two events is
                        // raised.
                        if (artPage.MarkIsSelected(e.Mark)) {
                            if (ZoneSelected != null)
                                ZoneSelected(this, new ZoneEventArgs(i));
                        }
                        else {
                            if (ZoneUnselected != null)
                                ZoneUnselected(this, new ZoneEventArgs(i));
                        }
                    }
            }
        }

        #endregion
    }
}
