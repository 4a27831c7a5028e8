using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Display;

using ImageGear.Windows.Controls;

namespace A
{
  // AnnotationTool for editing existing marks and creating new marks
  internal sealed class MarkEditingTool : AnnotationTool
  {
    // Current mark editor
    private AnnotationOperation markEditor = null;

    // Current Popup Text Edit Box
    private TextEditPopup textEditor = null;

    // Resize type selected during Cursor Manage
    private ImGearResizeType selectedResizeType = ImGearResizeType.Point;

    // Selected mark point Id
    private int selectedPointId = -1;

    // Guards the focus handler against re-entry
    static bool isHandlingFocus = false;

    // Mark types handled by this tool
    private const ImGearARTMarkType NoMarkType = ImGearARTMarkType.SELECT;
    private const ImGearARTMarkType MagnetActionType = (ImGearARTMarkType)4;
    private const ImGearARTMarkType SelectionPointsMarkType = (ImGearARTMarkType)606;
    private const ImGearARTMarkType CustomMarkType = ImGearARTMarkType.CUSTOM;

    // Mark types that are drawn point by point
    private static readonly ImGearARTMarkType[] MultiPointMarkTypes = new ImGearARTMarkType[]
    {
      ImGearARTMarkType.POLYGON, ImGearARTMarkType.POLYLINE, ImGearARTMarkType.POLYRULER,
      ImGearARTMarkType.FILLED_POLYGON, ImGearARTMarkType.HOLLOW_POLYGON, ImGearARTMarkType.CURVE
    };

    // Initialize Edit Tool, optionally closing the current editor without saving
    public MarkEditingTool(AnnotationToolManager pnl, bool cancelEditing) : base(pnl)
    {
      if (cancelEditing == true)
      {
        CloseEditor(false);
      }
      T();
    }

    // Create an editor for the page
    private void CreatePageEditor(ImGearARTPage artPage)
    {
      // The page editor works on the whole page rather than on one mark.
      markEditor = new SelectMarksOperation(O, artPage);
    }

    // Create New Editor
    private void CreateMarkEditor(ImGearARTPage artPage, ImGearARTMark mark)
    {
      markEditor = new MoveMarksOperation(O, artPage, mark);
    }

    // Set the cursor resizer for the custom controller
    private bool CreateCustomEditor(ImGearARTMark mark, ImGearResizeType resizeType, int pointId, ImGearARTPage page)
    {
      // Auto-sized text marks get no custom editor. Returning false tells the caller to reset the
      // collected points.
      if (IsAutoSizeText(mark))
      {
        return false;
      }
      ImGearAnnotatorMarkController controller = ImGearAnnotatorMarkController.GetCustomController(mark.GetType().Name);
      // With no controller registered for this mark class, no editor is created and the method
      // still returns true.
      if (controller != null)
      {
        ImGearAnnotatorMarkControllerData data = new ImGearAnnotatorMarkControllerData(controller);
        data.ResizeType = resizeType;
        data.PointId = pointId;

        this.markEditor = new ResizeMarkOperation(O, page, mark, controller, data);
      }
      return true;
    }

    // Decides if action should be cancelled
    private bool IsAutoSizeText(ImGearARTMark mark)
    {
      ImGearARTText text = mark as ImGearARTText;
      if (text != null)
      {
        if (text.AutoSize == true)
          return true;
      }
      ImGearARTPopupText popup = mark as ImGearARTPopupText;
      if (popup != null && popup.AutoSize == true)
        return true;
      return false;
    }

    // Create New Editor
    private void CreateCustomMarkEditor(ImGearARTMarkType markType, ImGearPoint mousePressArgs)
    {
      // The controller is looked up by the current custom mark name. If none is found, markEditor
      // stays null.
      ImGearAnnotatorMarkController controller = ImGearAnnotatorMarkController.GetCustomController(Q.EH);
      if (controller != null)
      {
        controller.Annotator = Q;
        controller.PageDisplay = Q.NF;
        markEditor = new CreateMarkOperation(O, H, markType, mousePressArgs, controller);
        ((CreateMarkOperation)markEditor).MarkCreated += new CreateMarkOperation.MarkCreatedEventHandler(OnMarkPropertyChanged);
      }
    }

    // Handler for text property window event
    void OnMarkPropertyChanged(object sender, MarkCreatedEventArgs args)
    {
      if (args.Mark is ImGearARTText)
      {
        // Create an editor
        textEditor = new TextEditPopup(O, (ImGearARTText)args.Mark, Q, H);
      }
      else if (args.Mark is ImGearARTPopupText)
      {
        // Create an editor
        textEditor = new TextEditPopup(O, (ImGearARTPopupText)args.Mark, Q, H);
      }
    }

    // Close current editor
    private void CloseEditor(bool saveChanges)
    {
      if (markEditor != null)
      {
        // The editor receives the collected points before it is dropped.
        markEditor.Finish(B.G, B.H);
        markEditor = null;
      }
      // Points are cleared even when no editor was open.
      B.I();

      // Reset current mark type
      if (saveChanges == true)
      {
        // The drawing mark type is reset only when saving and O.J.MG() agrees. Otherwise the same
        // drawing tool stays active.
        if (O.J.MG())
        {
          Q.DH = NoMarkType;
        }
      }
    }

    /// <summary>
    /// Sets the cursor for the hovered mark or handle. It also stores the point id and resize type
    /// that J uses on the next press.
    /// </summary>
    public override void I(double x, double y)
    {
      // Don't do anything while editing
      if (markEditor != null)
        return;

      // Get current mark type
      ImGearARTMarkType type = Q.DH;

      // Find out which mark is hit, if any
      if (type == NoMarkType)
      {
        if (WJE.A(H, ImGearARTAccessRights.View))
        {
          bool markByPage = true;

          // Check the marks of the displayed page first
          int markIndexAtPoint = S(x, y);
          // Marks of the displayed page take priority. Only when none is hit is page H searched.
          if (markIndexAtPoint < 0)
          {
            // Check the rest of the marks on the page
            markIndexAtPoint = R(x, y);
            markByPage = false;
          }

          ImGearARTPage markPage = null;
          if (Q != null)
            if (Q.NF != null)
              markPage = markByPage ? ((ImGearPageDisplay)Q.NF.InternalUseOnly()).InternalARTPage as ImGearARTPage : H;

          if (markIndexAtPoint < 0)
          {
            Q.YF = Cursors.Arrow;
            return;
          }

          // On page H, only an already selected mark shows resize cursors. On the displayed page,
          // any hit does.
          if (markPage.MarkIsSelected(markIndexAtPoint) || markByPage)
          {
            ImGearARTMark m = markPage.MarkGet(markIndexAtPoint);

            ImGearAnnotatorMarkController controller = ImGearAnnotatorMarkController.GetCustomController(m.GetType().Name);
            if (controller == null)
            {
              return;
            }

            controller.Annotator = Q;
            controller.PageDisplay = Q.NF;

            // ManageCursor works through controller.PageDisplay.ARTPage, so it is pointed at the page that
            // owns the mark and restored afterwards.
            ImGearAnnotationPage storedAnnotationPage = controller.PageDisplay.ARTPage;
            controller.PageDisplay.ARTPage = (ImGearAnnotationPage)markPage;

            ImGearAnnotatorMarkControllerData data = new ImGearAnnotatorMarkControllerData(controller);
            // The hit tolerance is half of EG() plus 3. For example, EG() of 4 gives 5.
            data.ClickPrecision = Q.EG() / 2.0 + 3;
            controller.ManageCursor(m, new ImGearDoublePoint(x, y), data);
            Q.YF = data.Cursor;
            selectedPointId = data.PointId;
            selectedResizeType = data.ResizeType;

            controller.PageDisplay.ARTPage = storedAnnotationPage;
            return;
          }

          // Not selected - show the arrow cursor
          Q.YF = Cursors.Arrow;
          return;

        }
      }
      // Some drawing type is selected - always draw the Cross cursor
      else
      {
        Q.YF = Cursors.Cross;
        return;
      }
    }

    public override void J(double x, double y)
    {
      // An open popup text editor is closed and saved before the click is processed, so only one
      // editor is ever active.
      Q.XF();

      // Check if Edit is in the Popup Text mode - deactivate it
      if (textEditor != null)
      {
        if (textEditor.IsOpen == true)
        {
          textEditor.CommitAndClose();
          textEditor = null;
          CloseEditor(true);
          this.B.J(x, y);
        }
      }

      // Check if a mark is being drawn point by point
      if (markEditor is CreateMarkOperation)
      {
        // Multi-point marks add a point per click. A click accepted as the magnetic last point
        // ends the point list and passes it to the editor.
        if (Array.IndexOf(MultiPointMarkTypes, Q.DH) >= 0)
        {
          if (AcceptDoubleLeftButtonDownEvent(x, y) == false)
            this.B.P(x, y, true);
          else
          {
            this.B.Q();
            this.B.P(x, y, true);
            markEditor.Track(this.B.G, this.B.H);
          }
        }
        else
          this.B.P(x, y, true);
      }
      else
        this.B.P(x, y, true);

      // Hilight Selected Mark while starting Editing
      bool markByPage = true;
      int markAtIndex = S(x, y);
      if (markAtIndex < 0)
      {
        markAtIndex = R(x, y);
        markByPage = false;
      }

      // Check if trying to begin editing a popup text (or may be a text mark)
      if (this.B.H)
      {
        // A text or popup mark on page H can only enter text editing when no drawing type is
        // selected.
        if (Q.DH == NoMarkType && !markByPage && markAtIndex != -1)
        {
          // Get the mark at point
          ImGearARTMark mark = H.MarkGet(markAtIndex);
          ImGearARTText textMark = mark as ImGearARTText;
          ImGearARTPopupText popupMark = mark as ImGearARTPopupText;
          if (mark != null)
          {
            if (textMark != null)
            {
              CloseEditor(true);
              // Create an editor
              textEditor = new TextEditPopup(O, textMark, Q, H);
              return;
            }
            else if (popupMark != null)
            {
              CloseEditor(true);
              textEditor = new TextEditPopup(O, popupMark, Q, H);
              return;
            }
          }
        }
      }

      if (this.markEditor == null)
      {
        // We are definitely NOT editing

        if (Q.EH.Length <= 0)
        {
          // User has not defined a custom mark type so determine what the
          // users mouse is hovered over and decide what if any marks to edit

          try
          {
            // Handle what to do if hit existing mark
            if (markAtIndex != -1)
            {
              // Get the mark at point
              ImGearARTPage markPage = null;
              if (Q != null)
                if (Q.NF != null)
                  markPage = markByPage ? ((ImGearPageDisplay)Q.NF.InternalUseOnly()).InternalARTPage as ImGearARTPage : H;
              ImGearARTMark mark = markPage.MarkGet(markAtIndex);

              if (markByPage == false)
              {
                // Without P the selection is cleared first, so only the clicked mark ends up
                // selected. With P the mark is added to the selection.
                if (P == false)
                {
                  O.P(markPage, null, false);
                }

                O.P(markPage, mark, P);
              }

              // Mark is hit so make it active and bring to front for editing
              markPage.MarkBringToFront(mark);

              // An arrow or move cursor means the mark body was hit, so the mark is moved. Any
              // other cursor came from ManageCursor over a handle, so a custom resize editor is
              // used.
              if (Q.YF == Cursors.Arrow || Q.YF == Cursors.SizeAll)
              {
                // Add an editor for the mark
                Q.YF = Cursors.SizeAll;
                // Marks on the displayed page are handed over as null.
                CreateMarkEditor(markPage, markByPage ? mark : null);
                this.B.J(x, y);
              }
              else
              {
                if (!CreateCustomEditor(mark, selectedResizeType, selectedPointId, markPage))
                {
                  this.B.I();
                }
              }

              T();

              // Clicking a popup note opens it.
              ImGearARTPopupText popup = mark as ImGearARTPopupText;
              if (popup != null)
                popup.IsOpen = true;
            }
            else
            {
              T();

              if (Q != null)
                if (Q.NF != null)
                  if (((ImGearPageDisplay)Q.NF.InternalUseOnly()).InternalARTPage is ImGearARTPage)
                    // Restore current display image page
                    CloseEditor(false);

              if (Q != null)
                if (Q.NF != null)
                  if (Q.NF.ARTPage != null)
                  {
                    // An empty click clears the selection and starts a page editor, so a drag can
                    // still be tracked.
                    O.P(Q.NF.ARTPage as ImGearARTPage, null, false);
                    CreatePageEditor(H);
                  }
            }
          }
          catch (ImGearARTAccessDeniedException)
          {
            // Collected points are dropped when the page forbids editing.
            this.B.I();
          }
          // Redraw happens on both the hit and the miss path.
          Q.KF(true);
        }
        else
        {
          // Create a custom mark using the annotation
          if ((Q != null) && (Q.NF != null) && (Q.NF.ARTPage != null))
          {
            // Starting a custom mark clears the current selection.
            O.P(Q.NF.ARTPage as ImGearARTPage, null, false);
          }

          T();

          // Create a custom mark using the annotation
          CreateCustomMarkEditor(Q.DH, new ImGearPoint((int)x, (int)y));
        }
      }
    }

    public override void K(double x, double y)
    {
      Q.AG();

      // Abort if not editing
      if (markEditor == null)
        return;

      // Finish moving/resizing a selection
      bool Annotate = true;
      if (markEditor is CreateMarkOperation)
      {
        CreateMarkOperation EditorControl = markEditor as CreateMarkOperation;
        // False means the editor still expects more points, so the session stays open.
        if (EditorControl.CanCreateMark(this.B.G, this.B.H) == false)
          return;

        if (EditorControl.IsMultiPoint == true)
        {
          // A drawn mark with at least three points is finished on release.
          if (this.B.H == true && this.B.G.Length >= 3)
            this.B.Q();
        }

        if (EditorControl.IsFreehand == true)
        {
          this.B.Q();
        }

        if (EditorControl.IsImage == true)
          Annotate = false;

        if (Q.DG() == false ||
            Q.DH == CustomMarkType)
        {
          if (Q.DH != SelectionPointsMarkType)
            Q.KF(Annotate);
        }
      }

      // After closing, I() recomputes the cursor for the release point.
      CloseEditor(true);

      // Perform the MouseMove logic again to enter the right state
      I(x, y);

      if ((Q.DG() && Q.DH != CustomMarkType) || !(markEditor is CreateMarkOperation))
        Q.KF(Annotate);
    }

    public override void L(double doubleX, double doubleY)
    {
      // Get Boundaries
      ImGearPoint[] extremesRect = new ImGearPoint[2];
      // The pointer is clamped to 0..VF and 0..WF. For example, x = -3 becomes 0, and x = VF + 10
      // becomes VF.
      extremesRect[0].X = 0;
      extremesRect[0].Y = 0;
      extremesRect[1].X = (int)Q.VF;
      extremesRect[1].Y = (int)Q.WF;

      // Check Boundaries
      if (doubleX < extremesRect[0].X)
        doubleX = extremesRect[0].X;
      if (doubleY < extremesRect[0].Y)
        doubleY = extremesRect[0].Y;
      if (doubleX > extremesRect[1].X)
        doubleX = extremesRect[1].X;
      if (doubleY > extremesRect[1].Y)
        doubleY = extremesRect[1].Y;

      // I() only updates the cursor when no editor is open.
      I(doubleX, doubleY);

      // Repeated point - nothing to add
      if (this.B.G.Length > 0 && this.B.G[this.B.G.Length - 1].X == doubleX &&
          this.B.G[this.B.G.Length - 1].Y == doubleY)
        return;

      this.B.K(doubleX, doubleY);

      if (markEditor != null)
      {
        if (markEditor is ResizeMarkOperation)
        {
          ResizeMarkOperation xhe = markEditor as ResizeMarkOperation;
          // A custom editor gets O.M and O.L before each update.
          xhe.HB(O.M, O.L);
        }
        markEditor.Track(this.B.G, false);
        if (markEditor is CreateMarkOperation)
        {
          // For magnet actions, each move adds a point unless the point is accepted as the
          // magnetic last point.
          if (((CreateMarkOperation)markEditor).MarkType == MagnetActionType)
          {
            if (AcceptDoubleLeftButtonDownEvent(doubleX, doubleY) == false)
              this.B.P(doubleX, doubleY, false);
          }
        }

        if (markEditor is MoveMarksOperation)
        {
          this.B.J(doubleX, doubleY);
        }
      }
    }
    
    #region Helper method

    /// <summary>
    /// Returns true only when Q.IG() is set and B.L accepts the point as the magnetic end. When
    /// Q.DG() is false, mark 0 of FH() is passed as the reference.
    /// </summary>
    private bool AcceptDoubleLeftButtonDownEvent(double x, double y)
    {
      bool IsMagneticLastPoint = false;
      if (Q.IG())
      {
        ImGearARTMark mark = null;
        if (Q.DG() == false)
        {
          mark = Q.FH().MarkGet(0);
        }
        IsMagneticLastPoint = this.B.L(x, y, Q.JG(), Q.KG(), ref mark, Q.DH);
      }
      return IsMagneticLastPoint;
    }
    #endregion


    public override void N()
    {
      // Check if Edit control has to be closed
      // In this case point addition has to be finished - closing this
      // Edit session
      ChangeOfPointSettings();

      base.N();
    }

    // Cancels creation of the current custom mark
    public void CB()
    {
      CreateMarkOperation editor = markEditor as CreateMarkOperation;
      if (editor != null)
      {
        editor.Abort();
        markEditor = null;
        B.I();
        if (O.J.MG())
        {
          Q.DH = NoMarkType;
        }

        Q.KF(true);
      }
    }

    // Handles losing focus
    internal override void M(object sender, EventArgs e)
    {
      // The flag is static, so it blocks re-entry across all instances while CloseEditor runs.
      if (isHandlingFocus == true)
        return;

      isHandlingFocus = true;
      CloseEditor(true);
      isHandlingFocus = false;
    }

    // Check if Editing points are about to change
    private void ChangeOfPointSettings()
    {
      CreateMarkOperation editor = markEditor as CreateMarkOperation;
      if (editor != null)
      {
        // When X or Z is set, the points are finished and saved, then the view is redrawn.
        if (editor.IsMultiPoint || editor.IsProtractor)
        {
          B.Q();
          CloseEditor(true);
          Q.KF(true);
        }
      }
    }
  }
}
