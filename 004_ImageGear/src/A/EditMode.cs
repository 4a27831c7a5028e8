/*
 * Drives annotation editing on a page view as a small state machine: the mouse down, move and up
 * handlers move localMode between START, CREATE, DRAG/MOVE, RESIZE and RUBBERBAND through SetMode,
 * and the current state decides what the next event does. Pointer positions collect in
 * currentMousePoints in device coordinates, and SlimCurrentMousePoints converts them to image
 * coordinates before marks are created, moved or picked by rubber band. A per-type mark
 * controller, chosen by LockToPoly from the mark's type name, draws previews, creates marks,
 * resizes them and picks cursors, and it keeps customData from one preview or creation call to the
 * next. The ActiveMark setter ends any text edit in progress before it switches marks, and
 * RenderWorkArea draws the creation preview or the rubber band after each repaint of the view.
 */
using System;

using ImageGear.Windows.Forms;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.Forms;
using ImageGear.Formats.Vector;

using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace A
{
    /// <summary>
    /// The ART support presents in the <see cref="ImGearPageView"/> using the ART Mode.
    /// </summary>
    internal sealed class EditMode : InteractionManager
    {
        #region Fields 

        /// <summary>
        /// Current interaction state. SetMode compares it with the requested mode to decide whether
        /// customData is dropped, and SetMode updates it only after its per-mode branch has run, so
        /// a branch can still see the state being left.
        /// </summary>
        private EditModeState localMode = EditModeState.START;
        /// <summary>
        /// Toolbar shown while a rich-text mark is being edited. The ActiveMark setter hides it
        /// when it moves away from a rich-text mark.
        /// </summary>
        private ImGearARTRTFToolBar rtfbar;
        private ImGearARTForms artForms;
        /// <summary>
        /// Controller for the mark type being created or hovered. While it is null, no preview is
        /// drawn, no mark is built by a controller and no resize step runs.
        /// </summary>
        private ImGearARTFormsMarkController markController;
        /// <summary>
        /// Carries the cursor for ManageCursor and the state for Resize. LockToPoly rebuilds it
        /// only when it installs a different, non-null controller.
        /// </summary>
        private ImGearARTFormsMarkControllerData controllerData;
        /// <summary>
        /// State owned by the controller, passed in through the preview and create data objects and
        /// read back after each call so the next call receives it. It is cleared when the mode
        /// changes or when no controller is found.
        /// </summary>
        private object customData;
        /// <summary>
        /// Static, so one flag is shared by every EditMode instance. It blocks OnResetMode from
        /// running while an earlier reset is still inside SetMode.
        /// </summary>
        private static bool isResetting;
        /// <summary>
        /// Pen color for the dotted rubber band rectangle.
        /// </summary>
        private Color fillColor = Color.White;

        #endregion // Fields

        #region Constructor 

        /// <summary>
        /// Stores the forms object that supplies templates and creation events, subscribes to
        /// repaints and puts the editor into its idle START state.
        /// </summary>
        public EditMode(ImGearPageView view, ImGearARTPage page, ImGearARTForms artForms)
            : base(view, page) 
        { 
            this.artForms = artForms;


            // After each draw of the view, RenderWorkArea paints the creation preview or the
            // rubber band over the page. Detach removes this handler.
            view.AfterDrawEvent += new EventHandler<ImGearAfterDrawEventArgs>(RenderWorkArea);

            // localMode already starts as START, so customData is not cleared here. The START
            // branch still drops the controller, restarts the point list, clears the active mark
            // and resets the toolbar button.
            SetMode(EditModeState.START, ImGearARTMarkType.NONE);

            ClearActiveMark();
        }

        #endregion // Constructor 

        #region Properties 

        #region ActiveMark 

        /// <summary>
        /// The getter returns the field directly. The setter first ends editing on the outgoing
        /// mark if it is a text-type mark and reports a TEXT_EDIT modification, and only then
        /// stores the new value. Setting the property to null, even to the same mark, is how
        /// callers end an edit in progress.
        /// </summary>
        private ImGearARTMark ActiveMark
        {
            get { return activeMark; }
            set
            {
                // Notify current mark that it is going to be de-activated.
                if (activeMark is ImGearARTRichText)
                {
                    // The rich-text toolbar exists only after a double-click or a rich-text
                    // creation, so it can be null here.
                    if (rtfbar != null)
                    {
                        rtfbar.Hide();
                    }
                    ((ImGearARTRichText)ActiveMark).EndEdit(View);

                    // Each notification runs before activeMark is replaced, so the callback
                    // receives the mark whose edit has just ended.
                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTText)
                {
                    ((ImGearARTText)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTTextCallout)
                {
                    ((ImGearARTTextCallout)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTTextFromFile)
                {
                    ((ImGearARTTextFromFile)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTTypedText)
                {
                    ((ImGearARTTypedText)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTTextStamp)
                {
                    ((ImGearARTTextStamp)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTNote)
                {
                    ((ImGearARTNote)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }
                if (activeMark is ImGearARTPopupText)
                {
                    ((ImGearARTPopupText)ActiveMark).EndEdit(View);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.TEXT_EDIT);
                    }
                }

                // Stored last so that every EndEdit call and notification above still works on the
                // previous mark.
                activeMark = value;
            }
        }

        #endregion // ActiveMark

        #endregion // Properties 

        #region Methods 

        #region RenderWorkArea 

        /// <summary>
        /// Runs after each repaint of the view. In CREATE mode with a controller, it draws the
        /// controller's preview of the points gathered so far. In RUBBERBAND mode, it draws the
        /// selection rectangle.
        /// </summary>
        private void RenderWorkArea(object sender, ImGearAfterDrawEventArgs e)
        {
            if (markController != null)
            {
                if (localMode == EditModeState.CREATE)
                {
                    // customData goes into the preview data and is read back after DrawPreview, so
                    // state the controller keeps between repaints reaches the eventual CreateMark
                    // call.
                    ImGearARTFormsPreviewData previewData = new ImGearARTFormsPreviewData(e.graphics, artForms, customData);
                    // Thins the raw device-space points, dropping any point within one pixel of
                    // the last kept point. At least two points must remain before a preview is
                    // drawn; for example, a single click with no movement shows no preview.
                    ImGearPoint[] points = SlimCurrentMousePoints(currentMousePoints.GetPoints());

                    if (points != null && points.Length > 1)
                    {
                        markController.DrawPreview(points, previewData);
                    }

                    customData = previewData.CustomData;
                    // Returning here means the rubber band is never drawn while a mark is being
                    // created with a controller.
                    return;
                }
            }

            if (localMode == EditModeState.RUBBERBAND)
            {
                RenderRubberBand(e.graphics);
            }
        }

        #endregion // RenderWorkArea

        #region ShowEncryption 

        /// <summary>
        /// Applies or lifts encryption for a single selected encryption mark. If no other applied
        /// encryption mark overlaps its bounds, the mark encrypts the page, and otherwise it
        /// decrypts. Marks of any other type, unselected marks and a null page cause no change.
        /// </summary>
        private void ShowEncryption(ImGearARTMark mark, ImGearPage page)
        {
            if (mark.Type != ImGearARTMarkType.ENCRYPTION) return;

            if (!artPage.MarkIsSelected(mark)) return;

            if (page == null) return;

            bool IsIntersected = false;
            ImGearARTEncryption fromEncryption = (ImGearARTEncryption)mark;

            // Find other intersected encryption marks.
            foreach (ImGearARTMark temp in artPage)
            {
                if (temp.Type == ImGearARTMarkType.ENCRYPTION)
                {
                    ImGearARTEncryption toEncryption = (ImGearARTEncryption)temp;
                    // Reference comparison keeps the mark from matching its own bounds.
                    if (toEncryption != fromEncryption) // exclude it self.
                    {
                        if (toEncryption.Applied)
                        {
                            // One overlapping applied mark is enough, so the loop stops at the
                            // first match.
                            if (toEncryption.Bounds.Intersect(((ImGearARTEncryption)mark).Bounds))
                            {
                                IsIntersected = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (!IsIntersected)
            {
                fromEncryption.Encrypt(page);
            }
            else
            {
                fromEncryption.Decrypt();
            }
        }

        #endregion // ShowEncryption

        #region IsPolyMarkCreationAllowed 

        /// <summary>
        /// True when the forms object has no toolbar or when its checkbox is checked.
        /// CreateMarkOnRelease uses the result to choose the controller that builds a freehand
        /// stroke.
        /// </summary>
        private static bool IsPolyMarkCreationAllowed(ImGearARTForms artForms)
        {
            if (artForms.ToolBar == null)
            {
                return true;
            }
            if (artForms.ToolBar.chbECold.Checked)
            {
                return true;
            }

            return false;
        }

        #endregion // IsPolyMarkCreationAllowed

        #region GetMarkType 

        /// <summary>
        /// Custom marks are keyed by their UserType, so a controller registered for that custom
        /// name is found. Every other mark is keyed by the name that the enum overload returns for
        /// its Type.
        /// </summary>
        private static String GetMarkType(ImGearARTMark mark)
        {
            string markType = string.Empty;
            if (mark is ImGearARTCustomMark)
            {
                markType = ((ImGearARTCustomMark)mark).UserType;
            }
            else
            {
                markType = GetMarkType(mark.Type);
            }
            return markType;
        }

        #endregion // GetMarkType

        #region MenuCustomMarkConfigureClick 

        /// <summary>
        /// Looks up the controller for the active mark's type and shows its properties window as a
        /// modal dialog over the view. ATTRIBUTE_CHANGE is reported only when the dialog returns
        /// OK. A double-click on a mark without a text editor also reaches this method. When no
        /// controller is found, nothing happens and ActiveMark is left as it was.
        /// </summary>
        private void MenuCustomMarkConfigureClick(object sender, System.EventArgs e)
        {
            ImGearARTFormsMarkController customController = ImGearARTFormsMarkController.GetCustomController(GetMarkType(ActiveMark));

            if (customController != null)
            {
                Form configureForm = customController.GetPropertiesWindow(ActiveMark, View);

                if (configureForm.ShowDialog(View) == DialogResult.OK)
                {
                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.ATTRIBUTE_CHANGE);
                    }
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here whatever the dialog result.
                configureForm.Dispose();

                // Clearing ActiveMark after the dialog means the next click starts from no active
                // mark.
                ActiveMark = null;
            }
        }

        #endregion // MenuCustomMarkConfigureClick

        #region MenuEditCut_Click 

        /// <summary>
        /// The selected marks are gathered into a list before CutMarks runs, so the page's mark
        /// collection is not changed while the foreach is still enumerating it.
        /// </summary>
        private void MenuEditCut_Click(object sender, System.EventArgs e)
        {
            ArrayList toCut = new ArrayList();
            foreach (ImGearARTMark mark in artPage)
            {
                if (artPage.MarkIsSelected(mark))
                {
                    toCut.Add(mark);
                }
            }

            artPage.CutMarks(toCut);
            // Cleared so ActiveMark no longer points at a mark that has been cut from the page,
            // and so any text edit on it is ended first.
            ActiveMark = null;

            View.Update();
        }

        #endregion // MenuEditCut_Click

        #region MenuEditCopy_Click 

        /// <summary>
        /// Copies the selected marks without changing the page, so ActiveMark and the selection
        /// stay as they are.
        /// </summary>
        private void MenuEditCopy_Click(object sender, System.EventArgs e)
        {
            ArrayList toCopy = new ArrayList();
            foreach (ImGearARTMark mark in artPage)
            {
                if (artPage.MarkIsSelected(mark))
                {
                    toCopy.Add(mark);
                }
            }

            artPage.CopyMarks(toCopy);

            View.Update();
        }

        #endregion // MenuEditCopy_Click

        #region MenuEditClear_Click 

        /// <summary>
        /// Deletes every selected mark. The delete callback runs for each mark while it is still on
        /// the page, before the single RemoveMarks call.
        /// </summary>
        private void MenuEditClear_Click(object sender, System.EventArgs e)
        {
            ArrayList toRemove = new ArrayList();
            foreach (ImGearARTMark mark in artPage)
            {
                if (artPage.MarkIsSelected(mark))
                {
                    toRemove.Add(mark);

                    if (artViewSettings.NotifyDeleteMark != null)
                        artViewSettings.NotifyDeleteMark(artPage, mark);
                }
            }

            artPage.RemoveMarks(toRemove);

            ActiveMark = null;
            View.Update();
        }

        #endregion // MenuEditClear_Click

        #region MenuEditBringToFront_Click 

        private void MenuEditBringToFront_Click(object sender, System.EventArgs e)
        {
            // Acts only on the mark stored by the right-click, not on the whole selection.
            artPage.MarkBringToFront(activeMark);

            View.Update();
        }

        #endregion // MenuEditBringToFront_Click

        #region MenuEditSendToBack_Click 

        private void MenuEditSendToBack_Click(object sender, System.EventArgs e)
        {
            // Like bring-to-front, this affects only the right-clicked mark.
            artPage.MarkSendToBack(activeMark);

            View.Update();
        }

        #endregion // MenuEditSendToBack_Click

        #region LockToPoly 

        /// <summary>
        /// Resolves the controller key for a toolbar button. NONE drops the controller and leaves
        /// controllerData and customData untouched. A non-empty userType takes priority over the
        /// enum's name.
        /// </summary>
        private void LockToPoly(ImGearARTMarkType markType, string userType)
        {
            if (markType ==
                ImGearARTMarkType.NONE)
            {
                markController = null;
                return;
            }


            string markTypeKey = userType;
            if (markTypeKey == null ||
                markTypeKey.Length == 0)
            {
                // For example, an empty userType with markType LINE falls back to the name
                // returned by GetMarkType(LINE).
                markTypeKey = GetMarkType(markType);
            }


            this.LockToPoly(markTypeKey);
        }

        #endregion // LockToPoly

        #region LockToPoly

        /// <summary>
        /// Used while hovering, so the controller follows the type of the mark under the pointer.
        /// </summary>
        private void LockToPoly(ImGearARTMark mark)
        {
            string userType = GetMarkType(mark);
            LockToPoly(userType);
        }

        #endregion

        #region LockToPoly

        /// <summary>
        /// The controller found for the key replaces markController only when it is a different
        /// reference. Hovering repeatedly over marks of the same type therefore keeps the existing
        /// controllerData and customData instead of rebuilding them on every mouse move.
        /// </summary>
        private void LockToPoly(string userType)
        {
            ImGearARTFormsMarkController customController = ImGearARTFormsMarkController.GetCustomController(userType);
            
            if (customController != markController)
            {
                markController = customController;

                if (customController != null)
                {
                    // The new data wraps the current customData, so state kept in the current mode
                    // carries over to the new controller.
                    controllerData = new ImGearARTFormsMarkControllerData(artForms, customData);
                    // Refreshes the closed-shape flag for freehand and polyline controllers right
                    // after they are installed.
                    UpdatePolyControllerMarkState();
                }
                else
                {
                    // With no controller, both kinds of shared state are dropped so no stale data
                    // reaches a later controller.
                    controllerData = null;
                    customData = null;
                }
            }
        }

        #endregion // LockToPoly

        #region UpdatePolyControllerMarkState

        /// <summary>
        /// Sets artForms.PolyMarkCurrentTemplateClosed from the freehand or polyline template's
        /// IsClosed, and to false when the template is missing. For any other controller type, the
        /// flag is left unchanged.
        /// </summary>
        private void UpdatePolyControllerMarkState()
        {
            if (markController is FreeHandController)
            {
                artForms.PolyMarkCurrentTemplateClosed = false;
                if (artForms.Templates.Freehand != null)
                {
                    artForms.PolyMarkCurrentTemplateClosed = artForms.Templates.Freehand.IsClosed;
                }
            }
            else if (markController is PolylineMarkController)
            {
                artForms.PolyMarkCurrentTemplateClosed = false;
                if (artForms.Templates.Polyline != null)
                {
                    artForms.PolyMarkCurrentTemplateClosed = artForms.Templates.Polyline.IsClosed;
                }
            }
        }

        #endregion // UpdatePolyControllerMarkState

        #region GetMarkType 

        /// <summary>
        /// Maps each listed mark type to the key returned by EG.B for its index. That key is what
        /// GetCustomController receives. A type not listed in the switch returns an empty string.
        /// </summary>
        private static String GetMarkType(
            ImGearARTMarkType markType)
        {
            string str = "";
            switch(markType)
            {
                case ImGearARTMarkType.AUDIO: 
                    str = EG.B(1229);
                    break;
                case ImGearARTMarkType.ARROW:
                    str = EG.B(1256);
                    break;
                case ImGearARTMarkType.REDACTION:
                    str = EG.B(884);
                    break;
                case ImGearARTMarkType.FILLED_RECTANGLE: 
                    str = EG.B(1079);
                    break;
                case ImGearARTMarkType.RULER: 
                    str = EG.B(813);
                    break;
                case ImGearARTMarkType.CURVE: 
                    str = EG.B(796);
                    break;
                case ImGearARTMarkType.ELLIPSE: 
                    str = EG.B(1157);
                    break;
                case ImGearARTMarkType.ENCRYPTION: 
                    str = EG.B(1172);
                    break;
                case ImGearARTMarkType.FREEHAND_LINE: 
                    str = EG.B(1193);
                    break;
                case ImGearARTMarkType.HIGHLIGHTER: 
                    str = EG.B(1006);
                    break;
                case ImGearARTMarkType.LINE: 
                    str = EG.B(975);
                    break;
                case ImGearARTMarkType.ATTACH_A_NOTE: 
                    str = EG.B(1309);
                    break;
                case ImGearARTMarkType.POINT: 
                    str = EG.B(1060);
                    break;
                case ImGearARTMarkType.POLYLINE: 
                    str = EG.B(1119);
                    break;
                case ImGearARTMarkType.RECTANGLE: 
                    str = EG.B(1092);
                    break;
                case ImGearARTMarkType.HOLLOW_RECTANGLE: 
                    str = EG.B(822);
                    break;
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                    str = EG.B(833);
                    break;
                case ImGearARTMarkType.FILLED_ELLIPSE:
                    str = EG.B(844);
                    break;
                case ImGearARTMarkType.BUTTON: 
                    str = EG.B(1146);
                    break;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    str = EG.B(895);
                    break;
	            case ImGearARTMarkType.POLYRULER:
                    str = EG.B(948); 
                    break;
	            case ImGearARTMarkType.PROTRACTOR:
                    str = EG.B(921); 
                    break;
                case ImGearARTMarkType.RICH_TEXT:
                    str = EG.B(1414);
                    break;
                case ImGearARTMarkType.TEXT:
                    str = EG.B(1285);
                    break;
                case ImGearARTMarkType.HOTSPOT:
                    str = EG.B(1037);
                    break;
                case ImGearARTMarkType.TEXT_FROM_FILE:
                    str = EG.B(1332);
                    break;
                case ImGearARTMarkType.TEXT_STAMP:
                    str = EG.B(1357);
                    break;
                case ImGearARTMarkType.TYPED_TEXT:
                    str = EG.B(1376);
                    break;
                case ImGearARTMarkType.CALLOUT:
                    str = EG.B(1294);
                    break;
                case ImGearARTMarkType.PIN_UP_TEXT:
                    str = EG.B(1395);
                    break;
                case ImGearARTMarkType.POPUPTEXT:
                    str = EG.B(1431);
                    break;
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                    str = EG.B(1218);
                    break;
                case ImGearARTMarkType.IMAGE:
                    str = EG.B(777);
                    break;
                case ImGearARTMarkType.IMAGE_REFERENCE:
                    str = EG.B(762);
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                    str = EG.B(865);
                    break;
                case ImGearARTMarkType.POLYGON:
                    str = EG.B(906);
                    break;
                case ImGearARTMarkType.CUSTOM:
                    str = EG.B(12710);
                    break;
                }
            return str;
        }

        #endregion // GetMarkType

        #region SetMode() 
        /// <summary>
        /// Passes an empty userType, so LockToPoly falls back to the enum's name when picking a
        /// controller.
        /// </summary>
        private void SetMode(
            EditModeState mode, ImGearARTMarkType button)
        {
            SetMode(mode, button, string.Empty);
        }

        /// <summary>
        /// Central state switch. customData is dropped only when the mode actually changes, so
        /// entering the same mode again keeps it. Every handler returns to START through this
        /// method, which also resets the toolbar button and the point list.
        /// </summary>
        private void SetMode(
            EditModeState mode, ImGearARTMarkType button, string userType)
        {
            if (localMode != mode)
            {
                customData = null;
            }

            switch (mode)
            {
                case EditModeState.START:
                    // Leaving RESIZE lets the controller finalize the bounds of the resized mark.
                    // This has to happen before ActiveMark is cleared a few lines below, or the
                    // controller would receive null.
                    if (localMode == EditModeState.RESIZE)
                    {
                        if (markController != null)
                        {
                            markController.FinalizeBounds(ActiveMark);
                        }
                        LockToPoly(button, userType);
                    }

                    markController = null;

                    // Restarts the point list, so the next mouse-down begins a fresh gesture
                    // instead of adding to points from the previous one.
                    currentMousePoints = new LineI(workArea, 1);
                    ActiveMark = null;

                    // Moves the toolbar back to its select state, so the next left click selects
                    // instead of creating, then gives keyboard focus back to the view.
                    if (artViewSettings != null)
                    {
                        if (artViewSettings.Button != ImGearARTMarkType.NONE)
                        {
                            artViewSettings.Button = ImGearARTMarkType.NONE;
                            artViewSettings.btnSelect.Focus();
                        }
                        View.Focus();
                    }

                    break;

                // DRAG and MOVE drop the controller, so no preview or resize runs while marks are
                // being moved.
                case EditModeState.DRAG: // transition only
                    markController = null;

                    break;

                case EditModeState.MOVE: // transition only
                    markController = null;

                    break;

                // Installs the controller for the chosen button or user type, which later previews
                // and builds the mark.
                case EditModeState.CREATE:
                    LockToPoly(button, userType);
                    break;

                default:
                    break;
            }

            localMode = mode;
        }
        #endregion

        #region SlimCurrentMousePoints 

        /// <summary>
        /// Copies the gathered points into an array and converts them in place from device to image
        /// coordinates. If there are more than two points and the last one equals the one before
        /// it, the last one is dropped. For example, (10,10),(40,30),(40,30) becomes two points.
        /// With exactly two equal points, both are kept.
        /// </summary>
        private ImGearPoint[] SlimCurrentMousePoints()
        {
            ImGearPoint[] points;

            int count = currentMousePoints.Count;

            if (count > 2)
            {
                if (currentMousePoints[count - 1].X == currentMousePoints[count - 2].X &&
                    currentMousePoints[count - 1].Y == currentMousePoints[count - 2].Y)
                {
                    count--;
                }
            }

            points = new ImGearPoint[count];

            for (int i = 0; i < count; i++)
            {
                points[i].X = currentMousePoints[i].X;
                points[i].Y = currentMousePoints[i].Y;
            }
            artPage.ConvertCoordinates(View, View.Display, DisplayRectangle, ImGearCoordConvModes.DEVICE_TO_IMAGE, points);

            return points;
        }

        #endregion // SlimCurrentMousePoints

        #region SlimCurrentMousePoints 

        /// <summary>
        /// Drops each point that lies within one unit on both axes of the last kept point. The
        /// first point is always kept because the starting test point is at Int32.MaxValue, and the
        /// long casts keep that subtraction from overflowing. Example: (0,0),(1,1),(2,0),(5,5)
        /// gives (0,0),(2,0),(5,5). An empty input gives an empty array.
        /// </summary>
        internal static ImGearPoint[] SlimCurrentMousePoints(IEnumerable<ImGearPoint> points)
        {
            List<ImGearPoint> mousePoints = new List<ImGearPoint>();

            ImGearPoint testPoint = new ImGearPoint(Int32.MaxValue, Int32.MaxValue);
            int reductionValue = 1;
            foreach (ImGearPoint currentPoint in points)
            {
                if (Math.Abs((long)testPoint.X - currentPoint.X) <= reductionValue &&
                    Math.Abs((long)testPoint.Y - currentPoint.Y) <= reductionValue)
                {
                    continue;
                }
                mousePoints.Add(new ImGearPoint(currentPoint));
                // The comparison is against the last kept point, not the previous input point. A
                // slow one-unit-per-step drift is therefore kept once it is two units from the
                // last kept point.
                testPoint = currentPoint;
            }

            return mousePoints.ToArray();
        }

        #endregion // SlimCurrentMousePoints

        #region RenderRect 

        /// <summary>
        /// Draws from the first two raw device points, with no coordinate conversion, because the
        /// drawing uses the view's graphics. Min and Abs make the rectangle correct whichever way
        /// the drag went, and the +1 covers both edge pixels. Example: (50,40) to (20,10) draws at
        /// (20,10), size 31 by 31.
        /// </summary>
        private void RenderRubberBand(Graphics gr)
        {
            if (currentMousePoints.Count > 1)
            {
                Pen pen = new Pen(fillColor);
                pen.DashStyle = DashStyle.Dot;
                gr.DrawRectangle(pen,
                    Math.Min(currentMousePoints[0].X, currentMousePoints[1].X),
                    Math.Min(currentMousePoints[0].Y, currentMousePoints[1].Y),
                    Math.Abs(currentMousePoints[1].X - currentMousePoints[0].X) + 1,
                    Math.Abs(currentMousePoints[1].Y - currentMousePoints[0].Y) + 1
                );
            }
        }

        #endregion // RenderRect

        #region UpdateCursor 

        /// <summary>
        /// Sets the hover cursor. A chosen creation tool shows a cross. Empty space, or an
        /// unselected mark on a page that is not internal, shows an arrow. Otherwise the mark's
        /// controller chooses the cursor, starting from SizeAll. OnMouseDown later reads this
        /// cursor to decide between drag and resize.
        /// </summary>
        public override void UpdateCursor(int x, int y)
        {
            if (artViewSettings.Button != ImGearARTMarkType.NONE)
            {
                View.Cursor = Cursors.Cross;
                return;
            }

            int markIndex = GetMarkIndexAt(x, y);
            if (markIndex < 0)
            {
                View.Cursor = Cursors.Arrow;
                return;
            }

            // When the display holds an internal ART page, a hovered mark gets controller cursors
            // even if it is not selected.
            bool isInternalPage = View.Display != null && View.Display.InternalARTPage is ImGearARTPage;
            if (artPage.MarkIsSelected(markIndex) || isInternalPage)
            {
                ImGearARTMark mark = artPage.MarkGet(markIndex);
                LockToPoly(mark);

                // SizeAll is the default, so ManageCursor only needs to change it when the pointer
                // is over a handle.
                if (controllerData != null)
                {
                    controllerData.Cursor = Cursors.SizeAll;
                }
                if (markController != null)
                {
                    markController.ManageCursor(mark, new ImGearPoint(x, y), controllerData);
                    // controllerData is set whenever LockToPoly installs a non-null controller, so
                    // it is present here.
                    PageView.Cursor = controllerData.Cursor;
                }
            }
            else
            {
                View.Cursor = Cursors.Arrow;
            }
        }

        #endregion // UpdateCursor

        #region OnMouseDown 

        /// <summary>
        /// A left press first records the pointer, then acts according to the mode: in START it
        /// selects, starts a drag, resize or rubber band, or enters CREATE, and in CREATE it passes
        /// the click to CreateMarkOnClick. A right press opens the mark menu in START, or abandons
        /// creation in CREATE.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            int markIndex = -1;

            if (e.Button == MouseButtons.Left)
            {
                if (e.Clicks == 1)
                {
                    // Click-built multi-point types let a click near an earlier vertex roll the
                    // path back to that vertex instead of adding another point.
                    if (localMode == EditModeState.CREATE &&
                        (artViewSettings.Button == ImGearARTMarkType.POLYGON ||
                         artViewSettings.Button == ImGearARTMarkType.CURVE ||
                         artViewSettings.Button == ImGearARTMarkType.FILLED_POLYGON ||
                         artViewSettings.Button == ImGearARTMarkType.HOLLOW_POLYGON ||
                         artViewSettings.Button == ImGearARTMarkType.POLYRULER ||
                         artViewSettings.Button == ImGearARTMarkType.PROTRACTOR))
                    {
                        if (!RollbackPolyPoints(e.X, e.Y))
                        {
                            currentMousePoints.AddPoint(new Point(e.X, e.Y));
                        }
                    }
                    else
                    {
                        currentMousePoints.AddPoint(new Point(e.X, e.Y));
                    }
                }
                else
                {
                    // A double click (Clicks > 1) finishes the point list: the trailing point that follows
                    // the cursor is dropped and no point is added.
                    currentMousePoints.RemoveLastPoint();
                }

                switch (localMode)
                {
                    case EditModeState.START:
                        // With no tool chosen, the press picks the mark under the pointer. With a
                        // tool chosen, control falls through to the code that starts creation.
                        if (artViewSettings.Button == ImGearARTMarkType.NONE)
                        {
                            markIndex = GetMarkIndexAt(e.X, e.Y);
                            ClearActiveMark();

                            if (markIndex != -1)
                            {
                                ActiveMark = artPage.MarkGet(markIndex);
                                // Without multiSelect, the old selection is cleared, so only the
                                // clicked mark ends up selected.
                                if (!multiSelect)
                                {
                                    artPage.SelectMarks(false);
                                }

                                ImGearARTPopupText popupText = ActiveMark as ImGearARTPopupText;
                                if (popupText != null)
                                {
                                    popupText.IsOpen = true;
                                }

                                artPage.MarkSelect(ActiveMark, true);
                                artPage.MarkBringToFront(ActiveMark);

                                // A double-click opens the inline editor for text-type marks, and
                                // opens the controller's properties dialog for any other type.
                                if (e.Clicks == 2)
                                {
                                    switch (ActiveMark.Type)
                                    {
                                        case ImGearARTMarkType.RICH_TEXT:
                                            rtfbar = new ImGearARTRTFToolBar(PageView, (ImGearARTRichText)ActiveMark);
                                            rtfbar.Show();
                                            ((ImGearARTRichText)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.TEXT:
                                            ((ImGearARTText)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.CALLOUT:
                                            ((ImGearARTTextCallout)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.ATTACH_A_NOTE:
                                            ((ImGearARTNote)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.TEXT_FROM_FILE:
                                            ((ImGearARTTextFromFile)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.TEXT_STAMP:
                                            ((ImGearARTTextStamp)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.TYPED_TEXT:
                                            ((ImGearARTTypedText)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        case ImGearARTMarkType.POPUPTEXT:
                                            ((ImGearARTPopupText)ActiveMark).BeginEdit(View, View.Display);
                                            break;
                                        default:
                                            MenuCustomMarkConfigureClick(sender, e);
                                            break;
                                    }
                                }
                                else if (View.Cursor == Cursors.SizeAll || View.Cursor == Cursors.Arrow)
                                {
                                    View.Cursor = Cursors.SizeAll;
                                    SetMode(EditModeState.DRAG, ImGearARTMarkType.NONE);
                                    // Anchors the drag at the press position, so the first move
                                    // measures its delta from here.
                                    currentMousePoints[0] = new Point(e.X, e.Y);
                                }
                                else
                                {
                                    SetMode(EditModeState.RESIZE, ImGearARTMarkType.NONE);
                                }
                            }
                            else if (!workArea.OuterPoint(new Point(e.X, e.Y)))
                            {
                                artPage.SelectMarks(false);
                                if (View.Display != null && View.Display.InternalARTPage is ImGearARTPage)
                                {
                                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                                }
                                else
                                {
                                    SetMode(EditModeState.RUBBERBAND, ImGearARTMarkType.NONE);
                                }
                            }
                            else
                            {
                                SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                            }

                            View.Update();
                            return;
                        }

                        // A tool is chosen: the selection is cleared and CREATE starts. The press
                        // point recorded above becomes the first point of the new mark.
                        artPage.SelectMarks(false);
                        ClearActiveMark();
                        SetMode(EditModeState.CREATE, artViewSettings.Button, artViewSettings.UserType);
                        return;

                    case EditModeState.CREATE:
                        // Later clicks in CREATE go to the click path, which serves marks
                        // completed by clicking.
                        CreateMarkOnClick(e);
                        return;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (localMode == EditModeState.START)
                {
                    // Right-clicking a mark selects it and stores it as ActiveMark, which the menu
                    // handlers then act on. Right-clicking empty space does nothing.
                    markIndex = GetMarkIndexAt(e.X, e.Y);
                    if (markIndex != -1)
                    {
                        ActiveMark = artPage.MarkGet(markIndex);
                        if (!multiSelect)
                        {
                            artPage.SelectMarks(false);
                        }
                        artPage.MarkSelect(ActiveMark, true);
                        if (ActiveMark is ImGearARTPopupText)
                        {
                            ((ImGearARTPopupText)ActiveMark).IsOpen = true;
                        }
                        View.Update();

                        // The menu is built anew on each right-click. Items added without a
                        // handler do nothing when chosen.
                        ContextMenu contextMenu = new ContextMenu();
                        contextMenu.MenuItems.Add(EG.B(8357), new EventHandler(MenuEditCut_Click));
                        contextMenu.MenuItems.Add(EG.B(8364), new EventHandler(MenuEditCopy_Click));
                        contextMenu.MenuItems.Add(EG.B(8384), new EventHandler(MenuEditClear_Click));
                        contextMenu.MenuItems.Add(EG.B(8033));
                        contextMenu.MenuItems.Add(EG.B(12723), new EventHandler(MenuEditBringToFront_Click));
                        contextMenu.MenuItems.Add(EG.B(12748), new EventHandler(MenuEditSendToBack_Click));
                        contextMenu.MenuItems.Add(EG.B(8033));
                        contextMenu.MenuItems.Add(EG.B(12769), new EventHandler(MenuCustomMarkConfigureClick));
                        contextMenu.MenuItems.Add(EG.B(8033));
                        contextMenu.MenuItems.Add(EG.B(12554));
                        contextMenu.Show(View, new Point(e.X, e.Y));
                    }
                }
                else if (localMode == EditModeState.CREATE)
                {
                    // A right-click during creation abandons the mark in progress and returns to
                    // START.
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                }
            }
        }

        #endregion // OnMouseDown

        #region CreateMarkOnClick 

        /// <summary>
        /// Converts the points to image coordinates and asks the controller twice, first with those
        /// points and then with a thinned copy. A mark is built only if both answers allow it. If
        /// the first answer refuses, the mode stays CREATE so more clicks can add points. If only
        /// the thinned check refuses, creation ends. A built mark then goes through the pre-create
        /// callback, the cancellable creating event, AddMark, selection, a return to START and the
        /// created notifications.
        /// </summary>
        private void CreateMarkOnClick(MouseEventArgs e)
        {
            ImGearARTMark newMark = null;
            ImGearPoint[] points = SlimCurrentMousePoints();
            ClearActiveMark();

            if (markController != null)
            {
                ImGearARTFormsCreateMarkData createData = new ImGearARTFormsCreateMarkData(new ImGearARTFormsMouseEventArgs(null, e), artForms, customData);
                if (markController.CanCreateMark(points, createData))
                {
                    ImGearPoint[] slimPoints = SlimCurrentMousePoints(points);
                    if (markController.CanCreateMark(slimPoints, createData))
                    {
                        newMark = markController.CreateMark(slimPoints, createData);
                    }
                    else
                    {
                        newMark = null;
                        SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                        View.Update();
                    }
                }
                // customData is written back even when no mark was built, so controller state
                // lasts across the clicks of a multi-point mark.
                customData = createData.CustomData;
            }

            if (newMark != null)
            {
                if (artViewSettings.NotifyPreCreateMark != null)
                {
                    artViewSettings.NotifyPreCreateMark(artPage, newMark);
                }

                ImGearARTFormsMarkCreatingEventArgs creatingArgs = new ImGearARTFormsMarkCreatingEventArgs(newMark);
                artForms.OnMarkCreating(creatingArgs);

                if (creatingArgs.Cancel)
                {
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                }
                else
                {
                    try
                    {
                        // AddMark returns an index, and MarkGet fetches the page's own instance,
                        // so selection and notifications use the mark as it is stored on the page.
                        newMark = artPage.MarkGet(artPage.AddMark(newMark, ImGearARTCoordinatesType.IMAGE_COORD));
                    }
                    catch (ImGearARTAccessDeniedException)
                    {
                        SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                        View.Update();
                        return;
                    }

                    // With no access controller, editing is allowed and the new mark is selected.
                    if (artPage.AccessController == null || artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.Edit))
                    {
                        artPage.MarkSelect(newMark, true);
                    }

                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();

                    if (artViewSettings.NotifyCreateMark != null)
                    {
                        artViewSettings.NotifyCreateMark(artPage, newMark);
                    }

                    artForms.OnMarkCreated(new ImGearARTFormsMarkCreatedEventArgs(newMark));
                }
            }
        }

        #endregion // CreateMarkOnClick

        #region OnMouseUp 

        /// <summary>
        /// Ends the gesture started by the press. DRAG means no move happened. MOVE and RESIZE
        /// re-check encryption and report the change. CREATE tries the release path. RUBBERBAND
        /// selects the marks that lie fully inside the band.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            ImGearPoint[] points = null;

            switch (localMode)
            {
                // OnMouseMove turns DRAG into MOVE on the first move, so DRAG here means a plain
                // click with nothing moved.
                case EditModeState.DRAG:
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                    return;

                case EditModeState.MOVE:
                    // Every selected encryption mark is decrypted before ShowEncryption runs on
                    // any of them, so each overlap test runs after all moved marks were decrypted.
                    foreach (ImGearARTMark mark in artPage)
                    {
                        if (mark.Type == ImGearARTMarkType.ENCRYPTION && artPage.MarkIsSelected(mark))
                        {
                            ((ImGearARTEncryption)mark).Decrypt();
                        }
                    }

                    foreach (ImGearARTMark mark in artPage)
                    {
                        if (mark.Type == ImGearARTMarkType.ENCRYPTION && artPage.MarkIsSelected(mark))
                        {
                            ShowEncryption(mark, PageView.Page);
                        }
                    }

                    // Only the active mark is reported, even when other selected marks moved with
                    // it.
                    if (artViewSettings.NotifyModifyMark != null && ActiveMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.MOVE);
                    }

                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                    return;

                case EditModeState.RESIZE:
                    // ShowEncryption returns at once for any mark that is not an encryption mark,
                    // so this affects only a resized encryption region.
                    ShowEncryption(ActiveMark, PageView.Page);

                    if (artViewSettings.NotifyModifyMark != null)
                    {
                        artViewSettings.NotifyModifyMark(artPage, ActiveMark, ImGearARTModifyReason.RESIZE);
                    }

                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                    return;

                case EditModeState.CREATE:
                    CreateMarkOnRelease(e);
                    break;

                case EditModeState.RUBBERBAND:
                    // The band's two corners are converted to image coordinates so they can be
                    // compared with mark bounds. Example: band (10,10)-(100,80) selects a mark
                    // spanning 20..50 by 20..40, but not one whose right edge is at 120.
                    points = SlimCurrentMousePoints();

                    foreach (ImGearARTMark mark in artPage)
                    {
                        if (points.Length > 1 &&
                            mark.Bounds.Left >= Math.Min(points[0].X, points[1].X) &&
                            mark.Bounds.Top >= Math.Min(points[0].Y, points[1].Y) &&
                            mark.Bounds.Right <= Math.Max(points[0].X, points[1].X) &&
                            mark.Bounds.Bottom <= Math.Max(points[0].Y, points[1].Y))
                        {
                            artPage.MarkSelect(mark, true);
                        }
                    }

                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    View.Update();
                    break;
            }
        }

        #endregion // OnMouseUp

        #region CreateMarkOnRelease 

        /// <summary>
        /// Builds drag-created marks when the button is released. If Create access is denied, the
        /// method returns and the mode stays CREATE. Otherwise the steps follow the click path,
        /// except that the mark in the creating event's arguments is the one added, and text-type
        /// marks go straight into editing.
        /// </summary>
        private void CreateMarkOnRelease(MouseEventArgs e)
        {
            ImGearARTMark newMark = null;

            if (artPage.AccessController != null && !artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.Create))
            {
                return;
            }

            ImGearPoint[] points = SlimCurrentMousePoints();

            if (markController != null)
            {
                ImGearARTFormsCreateMarkData createData = new ImGearARTFormsCreateMarkData(new ImGearARTFormsMouseEventArgs(null, e), artForms, customData);
                // Same two-step check as on click: the converted points first, then a thinned
                // copy.
                if (markController.CanCreateMark(points, createData))
                {
                    ImGearPoint[] slimPoints = SlimCurrentMousePoints(points);
                    if (markController.CanCreateMark(slimPoints, createData))
                    {
                        // When the toolbar option is checked, or when there is no toolbar, a
                        // freehand stroke is built by the controller looked up under the CURVE
                        // type name instead of the freehand controller.
                        if (markController is FreeHandController && IsPolyMarkCreationAllowed(artForms))
                        {
                            ImGearARTFormsMarkController polyController = ImGearARTFormsMarkController.GetCustomController(EG.B(796));
                            if (polyController != null)
                            {
                                newMark = polyController.CreateMark(slimPoints, createData);
                            }
                        }
                        else
                        {
                            newMark = markController.CreateMark(slimPoints, createData);
                        }
                    }
                    else
                    {
                        newMark = null;
                        SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                        View.Update();
                    }
                }
                // Kept for the next call, as on the click path.
                customData = createData.CustomData;
            }

            // No mark: unless the thinned check reset the mode, the mode stays CREATE, so
            // click-built types keep gathering points.
            if (newMark == null)
            {
                return;
            }

            if (artViewSettings.NotifyPreCreateMark != null)
            {
                artViewSettings.NotifyPreCreateMark(artPage, newMark);
            }

            ImGearARTFormsMarkCreatingEventArgs creatingArgs = new ImGearARTFormsMarkCreatingEventArgs(newMark);
            artForms.OnMarkCreating(creatingArgs);

            if (creatingArgs.Cancel)
            {
                SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                View.Update();
                return;
            }

            try
            {
                // Adds the mark held by the creating event's arguments, not the local newMark.
                newMark = artPage.MarkGet(artPage.AddMark(creatingArgs.Mark, ImGearARTCoordinatesType.IMAGE_COORD));
            }
            catch (ImGearARTAccessDeniedException)
            {
                SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                View.Update();
                return;
            }

            if (artPage.AccessController == null || artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.Edit))
            {
                artPage.MarkSelect(newMark, true);
            }

            // Button is read before any SetMode(START) call, because that call sets Button to
            // NONE.
            switch (artViewSettings.Button)
            {
                case ImGearARTMarkType.ENCRYPTION:
                    ((ImGearARTEncryption)newMark).Encrypt(PageView.Page);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    break;
                case ImGearARTMarkType.RICH_TEXT:
                    // For text types, the mark is deselected and SetMode(START) runs before
                    // BeginEdit, because SetMode sets ActiveMark to null, which would end an edit
                    // already started. Storing the mark afterwards lets the next change of
                    // ActiveMark end the edit and report it.
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    rtfbar = new ImGearARTRTFToolBar(PageView, (ImGearARTRichText)newMark);
                    rtfbar.Show();
                    ((ImGearARTRichText)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                case ImGearARTMarkType.TEXT:
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    ((ImGearARTText)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                case ImGearARTMarkType.CALLOUT:
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    ((ImGearARTTextCallout)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                case ImGearARTMarkType.ATTACH_A_NOTE:
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    ((ImGearARTNote)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                case ImGearARTMarkType.TYPED_TEXT:
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    ((ImGearARTTypedText)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                case ImGearARTMarkType.POPUPTEXT:
                    artPage.MarkSelect(newMark, false);
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    ((ImGearARTPopupText)newMark).BeginEdit(View, View.Display);
                    ActiveMark = newMark;
                    break;
                default:
                    SetMode(EditModeState.START, ImGearARTMarkType.NONE);
                    break;
            }

            // Repaints once after the mark is added and any editor has opened, before the created
            // notifications run.
            View.Update();

            if (artViewSettings.NotifyCreateMark != null)
            {
                artViewSettings.NotifyCreateMark(artPage, newMark);
            }

            artForms.OnMarkCreated(new ImGearARTFormsMarkCreatedEventArgs(newMark));
        }

        #endregion // CreateMarkOnRelease

        #region OnMouseMove 

        /// <summary>
        /// Updates the hover cursor when no button is held, moves the trailing point to the
        /// pointer, and then acts according to the mode. It moves the selection in DRAG/MOVE,
        /// resizes in RESIZE and adds freehand points in CREATE.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                UpdateCursor(e.X, e.Y);
            }

            // The last point of the list follows the cursor, which gives previews and the rubber
            // band their moving corner. A double-click removes this trailing point.
            currentMousePoints[currentMousePoints.Count - 1] = new Point(e.X, e.Y);

            IImGearRectangle updateRect = null;

            switch (localMode)
            {
                case EditModeState.START:
                    // In START, only the cursor and the trailing point change, and there is no
                    // repaint.
                    return;

                case EditModeState.DRAG:
                case EditModeState.MOVE:
                    // The first move turns DRAG into MOVE, so OnMouseUp reports a move.
                    localMode = EditModeState.MOVE;

                    // Point 0 is the anchor and point 1 is the pointer, both in image coordinates,
                    // so the delta is image-space. Example: anchor (100,100) and pointer (103,98)
                    // give dx 3 and dy -2.
                    ImGearPoint[] points = SlimCurrentMousePoints();
                    int dx = 0;
                    int dy = 0;
                    IImGearRectangle selectionBounds = null;

                    if (points.Length > 1)
                    {
                        dx = points[1].X - points[0].X;
                        dy = points[1].Y - points[0].Y;

                        // Builds the union of the render bounds of all selected marks, which is
                        // used for clamping and for the repaint area.
                        foreach (ImGearARTMark mark in artPage)
                        {
                            if (artPage.MarkIsSelected(mark))
                            {
                                IImGearRectangle markBounds = mark.GetRenderBounds(PageView.Display);
                                if (selectionBounds != null)
                                {
                                    selectionBounds.Join(new ImGearPoint(markBounds.Left, markBounds.Top));
                                    selectionBounds.Join(new ImGearPoint(markBounds.Right, markBounds.Bottom));
                                }
                                else
                                {
                                    selectionBounds = new ImGearRectangle(markBounds);
                                }
                            }
                        }

                        // In the Image area, the work area shrinks the delta so the selection
                        // stays inside. In the View area, the pointer is clamped and its offset is
                        // added only on axes that are moving. Example: pointer x 520 clamped to
                        // 500 gives offsetX -20, so a dx of 30 becomes 10.
                        if (interactionArea == ImGearARTInteractionArea.Image)
                        {
                            workArea.ConstrictDelta(selectionBounds, ref dx, ref dy);
                        }
                        else if (interactionArea == ImGearARTInteractionArea.View)
                        {
                            IImGearPoint clampedPoint = workArea.ConvertBounds(points[1]);
                            int offsetX = clampedPoint.X - points[1].X;
                            int offsetY = clampedPoint.Y - points[1].Y;

                            if (offsetX != 0 && dx != 0)
                            {
                                dx += offsetX;
                            }
                            if (offsetY != 0 && dy != 0)
                            {
                                dy += offsetY;
                            }
                        }
                    }

                    if (dx != 0 || dy != 0)
                    {
                        foreach (ImGearARTMark mark in artPage)
                        {
                            // Move rights are checked for each mark, so a mark the access
                            // controller refuses stays put while the other selected marks move.
                            if (artPage.AccessController == null || artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.Move, mark))
                            {
                                if (artPage.MarkIsSelected(mark))
                                {
                                    mark.Move(dx, dy);
                                }
                            }
                        }

                        // Repaints only the area covered by the selection before and after the
                        // move.
                        updateRect = GetMoveUpdateRect(selectionBounds, dx, dy);
                    }

                    // Moves the anchor to the pointer, so each move step applies only the delta
                    // since the previous step.
                    currentMousePoints[0] = new Point(e.X, e.Y);
                    break;

                case EditModeState.RESIZE:
                    // Auto-sized text marks are not resized by dragging. Point 1 is the pointer in
                    // image coordinates.
                    if (markController != null && !IsAutoSizeMark(ActiveMark))
                    {
                        ImGearPoint resizePoint = new ImGearPoint(SlimCurrentMousePoints()[1]);
                        markController.Resize(ActiveMark, resizePoint, controllerData);
                    }
                    break;

                case EditModeState.CREATE:
                    // Only freehand adds a point on each move. Every other creation type changes
                    // only the trailing point, through the assignment above.
                    if (artViewSettings.Button == ImGearARTMarkType.FREEHAND_LINE)
                    {
                        if (!RollbackPolyPoints(e.X, e.Y))
                        {
                            currentMousePoints.AddPoint(new Point(e.X, e.Y));
                        }
                    }
                    break;
            }

            // Only a move step supplies a rectangle, and every other case passes updateRect as
            // null.
            View.Update(updateRect);
        }

        #endregion // OnMouseMove

        #region GetMoveUpdateRect 

        /// <summary>
        /// Converts the selection's bounds before and after the dx/dy offset to device coordinates,
        /// joins the two rectangles and pads the result by eight pixels, with left and top not
        /// going below zero. The caller's bounds object is shifted by Offset. Example: old
        /// (100,100)-(200,150) and shifted (110,95)-(210,145) give (92,87)-(218,158).
        /// </summary>
        private IImGearRectangle GetMoveUpdateRect(IImGearRectangle bounds, int dx, int dy)
        {
            ImGearPoint[] corners = new ImGearPoint[]
            {
                new ImGearPoint(bounds.Left, bounds.Top),
                new ImGearPoint(bounds.Right, bounds.Bottom)
            };
            artPage.ConvertCoordinates(View, View.Display, ImGearCoordConvModes.IMAGE_TO_DEVICE, corners);
            IImGearRectangle boundsRect = new ImGearRectangle(corners[0], corners[1]);

            // bounds holds the selection before mark.Move(dx, dy) in these coordinates. The
            // dx/dy offset shifts the copy to the new position. The union of the two rectangles
            // then covers the old place as well as the new one.
            bounds.Offset(dx, dy);

            corners[0].X = bounds.Left;
            corners[0].Y = bounds.Top;
            corners[1].X = bounds.Right;
            corners[1].Y = bounds.Bottom;
            artPage.ConvertCoordinates(View, View.Display, ImGearCoordConvModes.IMAGE_TO_DEVICE, corners);
            IImGearRectangle shiftedRect = new ImGearRectangle(corners[0], corners[1]);

            int margin = 8;
            int left = Math.Max(0, Math.Min(boundsRect.Left, shiftedRect.Left) - margin);
            int top = Math.Max(0, Math.Min(boundsRect.Top, shiftedRect.Top) - margin);
            int right = Math.Max(boundsRect.Right, shiftedRect.Right) + margin;
            int bottom = Math.Max(boundsRect.Bottom, shiftedRect.Bottom) + margin;

            shiftedRect.Left = left;
            shiftedRect.Top = top;
            shiftedRect.Right = right;
            shiftedRect.Bottom = bottom;

            return shiftedRect;
        }

        #endregion // GetMoveUpdateRect

        #region RollbackPolyPoints 

        /// <summary>
        /// When auto-rollback is enabled, the points are checked from the newest back to index 1
        /// for one within the threshold of (x,y), measured as Manhattan distance. For such a point,
        /// the path from it to the end is measured as perimeter squared over enclosed area, and
        /// above the threshold the list is cut back with ChangePoints(i) and true is returned, so
        /// the caller adds no point. Point 0 is never tested.
        /// </summary>
        private bool RollbackPolyPoints(int x, int y)
        {
            bool rolledBack = false;

            if (artForms.IsPolyMarkAutoRollbackEnabled)
            {
                for (int i = currentMousePoints.Count - 1; i > 0; i--)
                {
                    if (Math.Abs(x - currentMousePoints[i].X) + Math.Abs(y - currentMousePoints[i].Y) <= artForms.PolyMarkPointRadiusThreshold)
                    {
                        double area = GetPolygonArea(i);
                        double length = GetPathLength(i);

                        // A near point whose ratio does not pass does not stop the scan, and older
                        // points are still checked. Zero area with positive length gives infinity,
                        // which passes. Zero length and zero area give NaN, which fails. Example:
                        // a 10-unit square from index 1 gives 400/100 = 4.
                        if (length * length / area > artForms.PolyMarkAutoRollbackThreshold)
                        {
                            rolledBack = true;
                            currentMousePoints.ChangePoints(i);
                            break;
                        }
                    }
                }
            }

            return rolledBack;
        }

        #endregion // RollbackPolyPoints

        #region IsAutoSizeMark 

        /// <summary>
        /// True for plain text or popup text marks whose AutoSize is on. Resize steps skip these
        /// marks.
        /// </summary>
        private bool IsAutoSizeMark(ImGearARTMark mark)
        {
            ImGearARTText text = mark as ImGearARTText;
            if (text != null && text.AutoSize)
            {
                return true;
            }

            ImGearARTPopupText popupText = mark as ImGearARTPopupText;
            if (popupText != null && popupText.AutoSize)
            {
                return true;
            }

            return false;
        }

        #endregion // IsAutoSizeMark

        #region GetPolygonArea 

        /// <summary>
        /// Shoelace sum taken relative to point 0 over consecutive pairs from startIndex to the
        /// last point. This is the area of the polygon formed by point 0 and points startIndex
        /// through last. Example: (0,0),(10,0),(10,10),(0,10) with startIndex 1 gives 100.
        /// </summary>
        private double GetPolygonArea(int startIndex)
        {
            double sum = 0d;

            for (int i = startIndex; i + 1 < currentMousePoints.Count; i++)
            {
                double x1 = currentMousePoints[i].X - currentMousePoints[0].X;
                double y1 = currentMousePoints[i].Y - currentMousePoints[0].Y;
                double x2 = currentMousePoints[i + 1].X - currentMousePoints[0].X;
                double y2 = currentMousePoints[i + 1].Y - currentMousePoints[0].Y;
                sum += x1 * y2 - x2 * y1;
            }

            return Math.Abs(sum / 2d);
        }

        #endregion // GetPolygonArea

        #region GetPathLength 

        /// <summary>
        /// Sum of the Euclidean lengths of the segments from startIndex to the last point. The
        /// closing segment back to startIndex is not counted.
        /// </summary>
        private double GetPathLength(int startIndex)
        {
            double length = 0d;

            for (int i = startIndex; i + 1 < currentMousePoints.Count; i++)
            {
                length += GetSegmentLength(i);
            }

            return length;
        }

        #endregion // GetPathLength

        #region GetSegmentLength 

        /// <summary>
        /// The caller must keep index + 1 below Count. Returns the straight-line distance between
        /// the two points.
        /// </summary>
        private double GetSegmentLength(int index)
        {
            double dx = currentMousePoints[index].X - currentMousePoints[index + 1].X;
            double dy = currentMousePoints[index].Y - currentMousePoints[index + 1].Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        #endregion // GetSegmentLength

        #region Detach 

        /// <summary>
        /// Drops the controller, ends any text edit by clearing ActiveMark, and removes the repaint
        /// handler. A newly created delegate can remove the earlier one because delegate equality
        /// compares target and method.
        /// </summary>
        public override void Detach()
        {
            markController = null;
            ActiveMark = null;
            PageView.AfterDrawEvent -= new EventHandler<ImGearAfterDrawEventArgs>(RenderWorkArea);
        }

        #endregion // Detach

        #region OnResetMode 

        /// <summary>
        /// A reset that arrives while SetMode from an earlier reset is still running returns at
        /// once. Because the flag is static, this applies across all instances.
        /// </summary>
        internal override void OnResetMode(object sender, EventArgs e)
        {
            if (isResetting)
            {
                return;
            }

            isResetting = true;
            SetMode(EditModeState.START, ImGearARTMarkType.NONE);
            isResetting = false;
        }

        #endregion // OnResetMode

        #endregion // Methods 
    }
}
