/*
 * Turns mouse input on a PageView into annotation work, with one processor per mode. EditProcessor
 * selects, moves, resizes and creates marks, RunProcessor only shows a hand cursor over marks, and
 * ViewProcessor only follows the pointer. Each processor owns a MouseTracker whose points it feeds
 * from MouseDown, MouseMove and MouseUp and hands to the current Action's Draw and Complete.
 * EditProcessor holds one Action at a time. ResetAction completes it, clears the trail and may
 * reset the tool; it runs on scroll, on right click, on finishing a mark and when the view updates
 * during polygon or protractor creation.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using IG = ImageGear.Core;
using ImageGear.Core;
using ARTW = ImageGear.ART.Windows;

namespace ImageGear.ART.Windows.Controls
{
    // ========================================
    // cursor state processor
    // ========================================
    abstract class Processor
    {
        // ==========================
        // data
        // ==========================
        private Annotator _annotator;
        protected Annotator Annotator { get { return _annotator; } }
        /// <summary>
        /// Reads and writes the annotator's tool directly, so setting it here changes the tool for
        /// the whole annotator.
        /// </summary>
        protected ImGearARTMarkType Tool { get { return _annotator.Tool; } set { _annotator.Tool = value; } }
        protected bool IsAggregateSelect { get { return _annotator.IsAggregateSelect; } }
        /// <summary>
        /// Each processor has its own tracker; the constructor hands it the annotator's settings so
        /// double-click checks can read them.
        /// </summary>
        protected MouseTracker _mouseTracker = new MouseTracker();
        protected Cursor _cursor;
        public ImageGear.Windows.Controls.PageView PageView { get { return _annotator.PageView; } }
        /// <summary>
        /// Null when there is no PageView or no display, or when the display's ART page is not an
        /// ImGearARTPage.
        /// </summary>
        public virtual ImGearARTPage Page
        {
            get
            {
                return
                    PageView == null ? null :
                    PageView.Display == null ? null :
                    PageView.Display.ARTPage as ImGearARTPage;
            }
        }

        // ==========================
        // functionality
        // ==========================
        public Processor(Annotator annotator)
        {
            _annotator = annotator;
            _cursor = new Cursor(PageView);
            _mouseTracker.Settings = annotator.Settings;
        }
        public abstract void UpdateCursor(double x, double y);
        public abstract void MouseDown(double x, double y, bool isRightButton);
        public abstract void MouseUp(double x, double y, bool isRightButton);
        public abstract void MouseMove(double x, double y);
        internal abstract void OnScroll(object sender, EventArgs e);

        // ............................................................
        public int HitTest(double x, double y)                          // check if given point (if considering also points near to it) belongs to any visible mark's area
                                                                        // retrns mark's index in collection
        {
            // Probes the point itself, then offsets of 1 and 2 left, right, up and down, in that
            // order, and returns the first mark index HitTestCanvas reports; e.g. if only (x+2, y)
            // lands on a mark, its index comes back on the fifth probe. Returns -1 when nothing is
            // hit or there is no display.
            int hit = -1;
            // classic treatment of the mouse input data can lead to unprecise mark selections; should additionally treat mark marginal values in more smart 
            // way:
            ImGearDoublePoint[] pt = new ImGearDoublePoint[] {
                new ImGearDoublePoint(x, y),
                new ImGearDoublePoint(x-1, y),
                new ImGearDoublePoint(x+1, y),
                new ImGearDoublePoint(x-2, y),
                new ImGearDoublePoint(x+2, y),
                new ImGearDoublePoint(x, y-1),
                new ImGearDoublePoint(x, y+1),
                new ImGearDoublePoint(x, y-2),
                new ImGearDoublePoint(x, y+2),
            };

            if (PageView.Display != null)
            {
                for (int i = 0; i < pt.Length; i++)
                {
                    hit = PageView.Display.HitTestCanvas(pt[i], PageView, PageView.Canvas, 0, 0);
                    if (hit >= 0)
                        break;
                }
            }
            return hit;
        }

        /// <summary>
        /// Does nothing here; EditProcessor overrides it to abandon polygon and protractor
        /// creation.
        /// </summary>
        public virtual void Stop()
        {
        }

    } // Processor



    // ========================================
    // processor for edit mode
    // ========================================
    sealed class EditProcessor : Processor
    {
        // ==========================
        // data
        // ==========================
        private Action _action;
        /// <summary>
        /// Set while a text mark is being edited in place; the next mouse down ends that edit and
        /// clears it.
        /// </summary>
        private TextEditor _textEditor;
        private MarkContextMenu _contextMenu;

        /// <summary>
        /// Static, so every EditProcessor shares it; it keeps a nested OnScroll call made while
        /// ResetAction runs from resetting a second time.
        /// </summary>
        private static bool bInOnScroll;

        // ==========================
        // functionality
        // ==========================
        void BeginSelection()
        {
            _action = new SelectAction(Annotator, Page);
        }

        // ............................................
        void BeginMove()
        {
            _action = new MoveAction(Annotator, Page);
        }

        // ............................................
        void BeginResize(ARTW.ImGearARTMark mark, ResizeType resizeType, int pointID)
        {
            _action = new ResizeAction(Annotator, Page, mark, resizeType, pointID);
        }

        // ............................................
        void BeginCreation(ImGearARTMarkType markType)
        {
            // Subscribes to CreateMark so that new text marks open an editor, and to
            // PageView.Updated so that any view update during creation stops polygon and
            // protractor input; ResetAction removes the Updated handler.
            _action = new CreateAction(Annotator, Page, markType);
            ((CreateAction)_action).CreateMark += EditProcessor_CreateMark;
            if (PageView != null)
                PageView.Updated += new EventHandler(PageView_Updated);
        }

        private void EditProcessor_CreateMark(object sender, CreateMarkEventArgs mce)
        {
            if (mce.Mark is ARTW.ImGearARTText)
            {
                _textEditor = new TextEditor(Annotator, (ARTW.ImGearARTText)mce.Mark, PageView, Page);
            }
        }

        // ............................................
        void ResetAction()
        {
            // Completes the current action with the tracked points, then empties the trail. The
            // tool drops back to none only if an action existed and IsResetToolEnabled is set, so
            // the call from the constructor leaves the tool unchanged.
            bool hadAction = _action != null;
            if (_action != null)
            {
                _action.Complete(_mouseTracker.Points);
                _action = null;
            }
            _mouseTracker.Reset();
            if (PageView != null)
                PageView.Updated -= new EventHandler(PageView_Updated);

            if (hadAction && Annotator.Settings.IsResetToolEnabled)
                Tool = ImGearARTMarkType.ART_MARK_NONE;
        }

        // ............................................
        public EditProcessor(Annotator annotator)
            : base(annotator)
        {
            ResetAction();
        }

        // ............................................................
        public override void UpdateCursor(double x, double y)
        {
            // The cursor is not changed while an action runs, so a move or resize keeps the cursor
            // it started with.
            if (_action != null)                                                                    // active action (creation etc.) in progress
                return;

            switch (Tool)                                                                           // hit test
            {
                case ImGearARTMarkType.ART_MARK_NONE:                                               // there is no active tool, or annotation selection tool
                    int pickId = HitTest(x, y);
                    if (pickId < 0)
                    {
                        _cursor.SetDefault();
                        break;
                    }
                    // Only a selected mark shows move and resize cursors; an unselected hit shows
                    // the default cursor.
                    if (Page.MarkIsSelected(pickId))
                    {
                        // Size-all is the starting cursor for a selected mark; the cursor calls
                        // below may replace it with a handle cursor. MouseDown later reads that
                        // cursor to choose between moving and resizing.
                        _cursor.SetSizeAll();

                        ImGearARTMark pickedMark = Page.MarkGet(pickId);
                        switch (pickedMark.Type)
                        {
                                // line-based
                            case ImGearARTMarkType.ART_MARK_LINE:
                                ARTW.ImGearARTLine l0 = pickedMark as ARTW.ImGearARTLine;
                                if (_cursor.SetForPoint(Page, 0, l0.StartPoint, x, y))
                                    break;
                                if (_cursor.SetForPoint(Page, 1, l0.EndPoint, x, y))
                                    break;
                                break;

                            case ImGearARTMarkType.ART_MARK_RULER:
                                ARTW.ImGearARTRuler l1 = pickedMark as ARTW.ImGearARTRuler;
                                if (_cursor.SetForPoint(Page, 0, l1.StartPoint, x, y))
                                    break;
                                if (_cursor.SetForPoint(Page, 1, l1.EndPoint, x, y))
                                    break;
                                break;

                            // polyline-based
                            case ImGearARTMarkType.ART_MARK_POLYGON:
                                ARTW.ImGearARTPolygon l2 = pickedMark as ARTW.ImGearARTPolygon;
                                // The break inside the loop only leaves the loop, at the first
                                // point for which SetForPoint returns true; the break after it
                                // leaves the switch.
                                for (int i = 0; i < l2.NumberOfPoints; i++)
                                    if (_cursor.SetForPoint(Page, i, l2.GetPoint(i), x, y))
                                        break;
                                break;
                            case ImGearARTMarkType.ART_MARK_POLYLINE:
                                ARTW.ImGearARTPolyline l3 = pickedMark as ARTW.ImGearARTPolyline;
                                for (int i = 0; i < l3.NumberOfPoints; i++)
                                    if (_cursor.SetForPoint(Page, i, l3.GetPoint(i), x, y))
                                        break;
                                break;

                            case ImGearARTMarkType.ART_MARK_POLY_RULER:
                                ARTW.ImGearARTPolyRuler l6 = pickedMark as ARTW.ImGearARTPolyRuler;
                                for (int i = 0; i < l6.NumberOfPoints; i++)
                                    if (_cursor.SetForPoint(Page, i, l6.GetPoint(i), x, y))
                                        break;
                                break;

                            case ImGearARTMarkType.ART_MARK_CURVE:
                                ARTW.ImGearARTCurve l7 = pickedMark as ARTW.ImGearARTCurve;
                                for (int i = 0; i < l7.NumberOfPoints; i++)
                                    if (_cursor.SetForPoint(Page, i, l7.GetPoint(i), x, y))
                                        break;
                                break;

                            case ImGearARTMarkType.ART_MARK_PROTRACTOR:
                                ARTW.ImGearARTProtractor l8 = pickedMark as ARTW.ImGearARTProtractor;
                                // Tries the start, head and end points in that order and stops at
                                // the first call that returns true.
                                if (_cursor.SetForPoint(Page, 0, l8.StartPoint, x, y) ||
                                _cursor.SetForPoint(Page, 1, l8.HeadPoint, x, y) ||
                                _cursor.SetForPoint(Page, 2, l8.EndPoint, x, y))
                                    break;
                                break;

                            case ImGearARTMarkType.ART_MARK_POINT:
                                ARTW.ImGearARTPoint l10 = pickedMark as ARTW.ImGearARTPoint;
                                ImGearPoint point = new ImGearPoint(l10.X, l10.Y);
                                _cursor.SetForPoint(Page, 0, point, x, y);
                                break;

                            case ImGearARTMarkType.ART_MARK_TEXT:
                                ARTW.ImGearARTText l12 = pickedMark as ARTW.ImGearARTText;
                                // The bounds are handled first, then the callout tip as point
                                // index 0, placed at the text position plus the callout offset.
                                _cursor.SetForBounds(Page, pickedMark.Bounds, x, y);
                                if (l12.Callout != null)
                                {
                                    point = new ImGearPoint(l12.X + l12.Callout.X, l12.Y + l12.Callout.Y);
                                    _cursor.SetForPoint(Page, 0, point, x, y);
                                }
                                break;

                            default:
                                _cursor.SetForBounds(Page, pickedMark.Bounds, x, y);
                                break;
                        }
                    }
                    else
                        _cursor.SetDefault();
                    break;

                default:                                                                            // there is an active annotation tool (stand-alone tool or tool from the annot. toolbar)
                    _cursor.SetCross();
                    break;
            }
        }

        // ............................................
        public override void MouseDown(double x, double y, bool isRightButton)
        {
            // Captures the mouse so that MouseMove and MouseUp keep arriving when the pointer
            // leaves the view.
            PageView.CaptureMouse();                                                                // active annotation tool or selection - active element picking

            // close user input fields
            if (_textEditor != null && _textEditor.IsActive)
            {
                // A click while editing text commits the edit and completes any action, then sets
                // point 0 of the fresh trail to the click.
                _textEditor.EndEdit();
                _textEditor = null;
                ResetAction();
                _mouseTracker.SetStart(x, y);
            }

            if (_contextMenu != null && _contextMenu.IsOpen)
            {
                _contextMenu.IsOpen = false;
                _contextMenu = null;
            }

            // Right-button work happens in MouseUp; a right press here only captures the mouse and
            // closes open editors.
            if (isRightButton)
                return;

            // update data
            if (_action is CreateAction)
            {
                // For polygon-type tools, a click that closes a loop rolls the trail back instead
                // of adding a point. Every other left press appends a point, or is flagged as a
                // double click and appends none.
                if (Tool == ImGearARTMarkType.ART_MARK_POLYGON ||
                    Tool == ImGearARTMarkType.ART_MARK_POLYLINE ||
                    Tool == ImGearARTMarkType.ART_MARK_POLY_RULER ||
                    Tool == ImGearARTMarkType.ART_MARK_HOLLOW_POLYGON ||
                    Tool == ImGearARTMarkType.ART_MARK_FILLED_POLYGON ||
                    Tool == ImGearARTMarkType.ART_MARK_CURVE)
                {
                    if (!PolyMarkCorrection(x, y))
                        _mouseTracker.Append(x, y, true);
                }
                else
                    _mouseTracker.Append(x, y, true);
            }
            else
                _mouseTracker.Append(x, y, true);

            int hit = HitTest(x, y);

            // A double click on a text mark with no tool active ends any action and opens an
            // in-place editor for that mark, and selection is skipped.
            if (_mouseTracker.IsDoubleClick &&
                Tool == ImGearARTMarkType.ART_MARK_NONE &&
                hit != -1)
            {
                ImGearARTMark targetMark = Page.MarkGet(hit);
                ARTW.ImGearARTText text = targetMark as ARTW.ImGearARTText;
                if (targetMark != null && text != null)
                {
                    ResetAction();
                    _textEditor = new TextEditor(Annotator, text, PageView, Page);
                    return;
                }
            }

            // A new action starts only when none is running, so later clicks during polygon
            // creation only add points.
            if (_action == null)
            {
                switch (Tool)
                {
                    case ImGearARTMarkType.ART_MARK_NONE:                                           // selection tool; check picked element
                        if (hit != -1)
                        {
                            ImGearARTMark mark = Page.MarkGet(hit);
                            // Without aggregate select, the current selection is cleared first, so
                            // the hit mark becomes the only selected mark.
                            if (!IsAggregateSelect)
                                Annotator.SelectMark(null, false);
                            Annotator.SelectMark(mark, IsAggregateSelect);
                            Page.MarkBringToFront(mark);
                            // The cursor set by UpdateCursor decides the action. Size-all or
                            // default starts a move from the click; any other cursor starts a
                            // resize with that cursor's resize type and point id.
                            if (_cursor.IsSizeAll() || _cursor.IsDefault())
                            {
                                _cursor.SetSizeAll();
                                BeginMove();
                                _mouseTracker.SetStart(x, y);
                            }
                            else
                                BeginResize(mark, _cursor.ResizeType, _cursor.PointId);
                        }
                        else
                        {
                            // A click on empty space clears the selection and starts a
                            // SelectAction.
                            Annotator.SelectMark(null, false);
                            BeginSelection();
                        }
                        PageView.UpdateAnnotations(true);
                        break;
                    default:                                                                        // creation tool
                        // Any other tool clears the selection and starts creating a mark of that
                        // type.
                        Annotator.SelectMark(null, false);
                        BeginCreation(Tool);
                        break;
                }
            }
        }

        // ............................................
        public override void MouseUp(double x, double y, bool isRightButton)
        {
            // Releases the capture taken in MouseDown.
            PageView.ReleaseMouseCapture();
            if (isRightButton == true)
            {
                // A right click ends any running action. If it lands on a mark and context menus
                // are enabled, it selects that mark and opens a new MarkContextMenu at the click
                // point, closing any menu that is already open.
                ResetAction();
                int hit = HitTest(x, y);
                if (hit != -1 && Annotator.Settings.IsContextMenuEnabled)
                {
                    ImGearARTMark mark = Page.MarkGet(hit);
                    if (mark != null)
                    {
                        if (_contextMenu != null && _contextMenu.IsOpen)
                        {
                            _contextMenu.IsOpen = false;
                        }
                        _contextMenu = new MarkContextMenu(PageView, Annotator, mark);
                        if (!IsAggregateSelect)
                            Annotator.SelectMark(null, false);
                        Annotator.SelectMark(mark, IsAggregateSelect);
                        PageView.UpdateAnnotations(true);
                        _contextMenu.Page = Page;
                        Point p = new Point(x, y);
                        _contextMenu.Left = p.X;
                        _contextMenu.Top = p.Y;
                        _contextMenu.IsOpen = true;
                    }
                }
            }
            else
            {
                if (_action == null)
                    return;
                // Stays true except for image marks, for which only the image is redrawn.
                bool updateCommon = true;
                if (_action is CreateAction)
                {
                    CreateAction ca = _action as CreateAction;
                    if (ca.IsPolymark)
                    {
                        // A polygon-type mark keeps taking clicks until a double click arrives
                        // with at least three points in the trail; until then, each release only
                        // moves the last point and redraws.
                        if (!_mouseTracker.IsDoubleClick || _mouseTracker.Points.Length < 3)
                        {
                            _mouseTracker.Track(x, y);
                            _action.Draw(_mouseTracker.Points);
                            return;
                        }
                        else
                        {
                            // Drops the last point, which the first click of the double click
                            // appended, before the mark is completed.
                            _mouseTracker.RemoveLast();
                        }
                    }
                    if (ca.IsFreeLine)
                    {
                        _mouseTracker.RemoveLast();
                    }

                    if (ca.IsImage == true)
                        updateCommon = false;

                    // A protractor needs three clicks. Reset leaves one point and each press
                    // appends one, so the trail holds 2, 3 and then 4 points, and only at 4 does
                    // the release complete the mark; a double click appends nothing and only
                    // redraws.
                    if (ca.IsProtractor)
                    {
                        if (_mouseTracker.Points.Length <= 3)
                        {
                            if (!_mouseTracker.IsDoubleClick)
                                _mouseTracker.Track(x, y);
                            _action.Draw(_mouseTracker.Points);
                            return;
                        }
                    }
                }
                // Completing the action also resets the trail and, when enabled, the tool.
                ResetAction();
                PageView.UpdateAnnotations(updateCommon);    //updateCommon should be false for image marks to redraw only image
            }
        }

        // ............................................
        public override void MouseMove(double x, double y)
        {
            // check for view bounds
            IG.ImGearPoint[] boundary = new ImageGear.Core.ImGearPoint[2];
            // Clamps the pointer to the view's size, truncated to whole units; e.g. with an
            // ActualWidth of 800.7, x = 805 becomes 800 and x = -3 becomes 0.
            boundary[0].X = 0; boundary[0].Y = 0;
            boundary[1].X = (int)(PageView.ActualWidth);
            boundary[1].Y = (int)(PageView.ActualHeight);
            if (x < boundary[0].X)
                x = boundary[0].X;
            if (y < boundary[0].Y)
                y = boundary[0].Y;
            if (x > boundary[1].X)
                x = boundary[1].X;
            if (y > boundary[1].Y)
                y = boundary[1].Y;

            UpdateCursor(x, y);

            // Tracking runs even with no action, so the last point holds the latest move position.
            _mouseTracker.Track(x, y);
            if (_action != null)
            {
                _action.Draw(_mouseTracker.Points);

                // Freehand lines add a point on every move, with no double-click check, unless the
                // move closes a loop and the trail is rolled back instead.
                if (_action is CreateAction && (_action as CreateAction).MarkType == ImGearARTMarkType.ART_MARK_FREEHAND_LINE)
                {
                    if (!PolyMarkCorrection(x, y))
                        _mouseTracker.Append(x, y, false);
                }

                // Point 0 follows the pointer after each draw, so the next Draw of a move gets the
                // previous position as the first point and the current one as the last.
                if (_action is MoveAction)
                {
                    _mouseTracker.SetStart(x, y);
                }
            }
        }

        /// <summary>
        /// Returns true only when auto rollback is enabled and CheckLoop found a loop and truncated
        /// the trail; callers then skip adding the point.
        /// </summary>
        private bool PolyMarkCorrection(double X, double Y)
        {
            bool Result = false;
            if (Annotator.Settings.IsPolyMarkAutoRollbackEnabled)
                Result = _mouseTracker.CheckLoop(
                    X, Y,
                    Annotator.Settings.PolyMarkPointRadiusThreshold,
                    Annotator.Settings.PolyMarkAutoRollbackThreshold
                );
            return Result;
        }

        public override void Stop()
        {
            StopPolymarkCreation();
            base.Stop();
        }

        internal override void OnScroll(object sender, EventArgs e)
        {
            // Scrolling abandons whatever action is in progress; the guard flag stops a re-entrant
            // call from doing it twice.
            if (bInOnScroll)
                return;
            bInOnScroll = true;
            ResetAction();
            bInOnScroll = false;
        }

        /// <summary>
        /// Subscribed only while a creation action is running.
        /// </summary>
        private void PageView_Updated(object sender, EventArgs e)
        {
            StopPolymarkCreation();
        }

        /// <summary>
        /// Only polygon-type and protractor creation are cut short. The last point, which follows
        /// the pointer, is dropped before the mark is completed, and the redraw passes false.
        /// </summary>
        private void StopPolymarkCreation()
        {
            CreateAction ca = _action as CreateAction;
            if (ca != null)
            {
                if (ca.IsPolymark || ca.IsProtractor)
                {
                    _mouseTracker.RemoveLast();
                    ResetAction();

                    PageView.UpdateAnnotations(false);
                }
            }
        }
    }

    // ========================================
    // Run mode processor
    // ========================================
    sealed class RunProcessor : Processor
    {
        // ==========================
        // functionality
        // ==========================
        public RunProcessor(Annotator annotator) : base(annotator) { }

        /// <summary>
        /// Shows a hand over any mark found by HitTest and the default cursor elsewhere; clicks do
        /// nothing in this mode.
        /// </summary>
        public override void UpdateCursor(double x, double y)
        {
            int pickId = HitTest(x, y);
            if (pickId >= 0)
            {
                _cursor.SetHand();
                return;
            }
            _cursor.SetDefault();
        }

        public override void MouseDown(double x, double y, bool isRightButton) { }

        public override void MouseUp(double x, double y, bool isRightButton) { }

        public override void MouseMove(double x, double y)
        {
            UpdateCursor(x, y);
            _mouseTracker.Track(x, y);
        }

        internal override void OnScroll(object sender, EventArgs e) { }

    } // RunProcessor


    // ========================================
    // Simple view mode processor
    // ========================================
    sealed class ViewProcessor : Processor
    {
        // ==========================
        // functionality
        // ==========================
        public ViewProcessor(Annotator annotator) : base(annotator) { }

        public override void UpdateCursor(double x, double y)
        {
        }

        public override void MouseDown(double x, double y, bool isRightButton)
        {
        }

        public override void MouseUp(double x, double y, bool isRightButton)
        {
        }

        /// <summary>
        /// Only the trail's last point is updated; view mode changes no cursor and touches no mark.
        /// </summary>
        public override void MouseMove(double x, double y)
        {
            _mouseTracker.Track(x, y);
        }

        internal override void OnScroll(object sender, EventArgs e) { }
    } // ViewProcessor
}
