using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// The part of the page view the other partial files use and none declares: template part
    /// names, the state of the mouse tools, the annotation handlers and menus, event and command
    /// fields, the property watchers, and the small helpers they call.
    /// </summary>
    public partial class PageView
    {
        #region template parts

        private const string C = s_ElementHorizontalScrollBarName;
        private const string VerticalScrollBarElementTemplateName = s_ElementVerticalScrollBarName;
        private const string CanvasElementTemplateName = s_ElementCanvasName;
        private const string InProgressMarkCanvasElementTemplateName = s_ElementInProgressMarkCanvasName;

        #endregion

        #region mouse tool state

        /// <summary>Whether enabled changes from the display reach the horizontal (F) and vertical (G) bars.</summary>
        private bool F = true;
        private bool G = true;

        /// <summary>Whether the user may use the horizontal and vertical bars with the mouse.</summary>
        private bool horizontalScrollBarMouseEnabled = true;
        private bool verticalScrollBarMouseEnabled = true;

        /// <summary>Scroll position when hand panning started.</summary>
        private ImGearScrollInfo HE;

        /// <summary>Where a rectangle zoom or selection drag started, and whether one is in progress.</summary>
        private Point U;
        private bool T;

        /// <summary>Centre of the magnifier window.</summary>
        private Point V;

        /// <summary>Coalescing flags: a page render (J) and an annotation render (K) are queued; O keeps
        /// the in-progress mark's update to non-scaling objects.</summary>
        private bool J;
        private bool K;
        private bool O;

        private ImGearUpdateMode KE = ImGearUpdateMode.Automatic;

        #endregion

        #region annotations

        /// <summary>The mark handlers: P ties them to this view, Q takes the mouse input, Z edits the
        /// mark a menu was opened on.</summary>
        private Annotations.ART.EAHandlerMGR P;
        private Annotations.ART.InputHandlerMGR Q;
        private Annotations.ART.ClickHandlerMGR Z;

        /// <summary>The display that draws only the in-progress mark.</summary>
        private ImGearPresentationPageDisplay N;

        /// <summary>Whether the annotation set-up was tried (S) and worked (R).</summary>
        private bool R;
        private bool S;

        /// <summary>The menu built for a mark (X) and the element's own menu it replaced (Y).</summary>
        private ContextMenu X;
        private ContextMenu Y;

        /// <summary>Set when the context menu asked for its commands to be checked again.</summary>
        private bool AB;

        /// <summary>The inline mark editor popup (none is shown by this control).</summary>
        private System.Windows.Controls.Primitives.Popup markEditor;

        private Annotations.ART.MarkTool m_MarkTool;
        private Annotations.ART.PageArtConnector m_PageArtConnector;

        private Annotations.ART.MarkTool markTool
        {
            get
            {
                if (m_MarkTool == null && AnnotationsAreAvailable())
                    m_MarkTool = new Annotations.ART.MarkTool(P);
                return m_MarkTool;
            }
        }

        private Annotations.ART.PageArtConnector pageArtConnector
        {
            get
            {
                if (m_PageArtConnector == null && AnnotationsAreAvailable())
                    m_PageArtConnector = new Annotations.ART.PageArtConnector(P);
                return m_PageArtConnector;
            }
        }

        /// <summary>Whether the annotation page holds marks to paste.</summary>
        private bool CanPaste
        {
            get { return markTool != null && markTool.CanPaste; }
        }

        #endregion

        #region events

        private EventHandler RD;
        private ImGearARTMarkEventHandler TD;
        private ImGearARTMarkEventHandler UD;
        private ImGearARTMarkEventHandler VD;
        private ImGearARTMarkEventHandler WD;
        private ImGearARTMarkEventHandler XD;
        private EventHandler YD;

        #endregion

        #region commands

        private ImGearDelegateCommand _zoomCommand;
        private ImGearDelegateCommand _setFitModeCommand;
        private ImGearDelegateCommand _setAntialiasCommand;
        private ImGearDelegateCommand _setResampleCommand;
        private ImGearDelegateCommand _setImageGearScalingCommand;
        private ImGearDelegateCommand _setWpfScalingCommand;
        private ImGearDelegateCommand _markPropertiesCommand;
        private ImGearDelegateCommand _markCutCommand;
        private ImGearDelegateCommand _markCopyCommand;
        private ImGearDelegateCommand _markPasteCommand;
        private ImGearDelegateCommand _markDeleteCommand;
        private ImGearDelegateCommand _markBringToFrontCommand;
        private ImGearDelegateCommand _markSendToBackCommand;
        private ImGearDelegateCommand _markThicknessCommand;

        private ImGearDelegateCommand PB;
        private ImGearDelegateCommand QB;
        private ImGearDelegateCommand RB;
        private ImGearDelegateCommand SB;
        private ImGearDelegateCommand TB;
        private ImGearDelegateCommand UB;
        private ImGearDelegateCommand VB;
        private ImGearDelegateCommand WB;
        private ImGearDelegateCommand XB;
        private ImGearDelegateCommand YB;
        private ImGearDelegateCommand ZB;

        #endregion

        #region property watchers

        private PropertyWatcher pageWatcher;
        private PropertyWatcher artPageWatcher;
        private PropertyWatcher displayValueWatcher;
        private PropertyWatcher dicomWatcher;
        private PropertyWatcher orientationWatcher;
        private PropertyWatcher antiAliasingMethodWatcher;
        private PropertyWatcher displaySummaryLUTWatcher;
        private PropertyWatcher antiAliasingThresholdWatcher;
        private PropertyWatcher colorAntiAliasingMethodWatcher;
        private PropertyWatcher layoutFitModeWatcher;
        private PropertyWatcher layoutUseImageResolutionWatcher;
        private PropertyWatcher layoutAlignmentHorizontalWatcher;
        private PropertyWatcher layoutAlignmentVerticalWatcher;
        private PropertyWatcher layoutAspectRatioFixedWatcher;
        private PropertyWatcher layoutAspectRatioValueWatcher;
        private PropertyWatcher layoutClipRectangleBottomWatcher;
        private PropertyWatcher layoutClipRectangleLeftWatcher;
        private PropertyWatcher layoutClipRectangleRightWatcher;
        private PropertyWatcher layoutClipRectangleTopWatcher;
        private PropertyWatcher layoutDeviceRectangleBottomWatcher;
        private PropertyWatcher layoutDeviceRectangleLeftWatcher;
        private PropertyWatcher layoutDeviceRectangleRightWatcher;
        private PropertyWatcher layoutDeviceRectangleTopWatcher;
        private PropertyWatcher layoutImageRectangleBottomWatcher;
        private PropertyWatcher layoutImageRectangleLeftWatcher;
        private PropertyWatcher layoutImageRectangleRightWatcher;
        private PropertyWatcher layoutImageRectangleTopWatcher;
        private PropertyWatcher resamplingWatcher;
        private PropertyWatcher artPageBoundsWatcher;
        private PropertyWatcher artPageBoundsTopWatcher;
        private PropertyWatcher artPageBoundsBottomWatcher;
        private PropertyWatcher artPageBoundsLeftWatcher;
        private PropertyWatcher artPageBoundsRightWatcher;
        private PropertyWatcher artPageOrientationWatcher;
        private PropertyWatcher artPageOrientationValueWatcher;
        private PropertyWatcher artPageStartIndexWatcher;
        private PropertyWatcher scrollViewWatcher1;
        private PropertyWatcher scrollViewWatcher2;
        private PropertyWatcher scrollViewWatcher3;

        #endregion

        #region helpers

        /// <summary>
        /// Raises RequerySuggested and has WPF check the commands' states again.
        /// </summary>
        private void RequerySuggestedImpl()
        {
            OnRequerySuggested(EventArgs.Empty);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A menu parameter as a number: an Int32, or a string of a whole number; -1 otherwise.
        /// </summary>
        private static int GetInt(object param)
        {
            if (param is int)
                return (int)param;
            int value;
            if (param is string && int.TryParse((string)param, out value))
                return value;
            return -1;
        }

        /// <summary>
        /// A scroll bar's small change: one unit.
        /// </summary>
        private static double SMALLESTINCREMENT(double page)
        {
            return 1.0;
        }

        /// <summary>
        /// A scroll bar's large change: one page, at least one unit.
        /// </summary>
        private static double LARGESTINCREMENT(double page)
        {
            return Math.Max(1.0, page);
        }

        /// <summary>
        /// Redraws the marks after a mark was added or removed (false), or changed its order,
        /// selection or properties (true: layout only).
        /// </summary>
        private void AttachMarksToControls(bool updateLayoutOnly)
        {
            if (Display != null && Display.ARTPage != null && AnnotationsAreAvailable())
                UpdateAnnotations(updateLayoutOnly);
        }

        /// <summary>
        /// Shift held (true) or released (false) with the mark selection tool: mark edit mode.
        /// </summary>
        private void DynamicallyUpdateMarks(bool state)
        {
            SetEditMode(state);
        }

        /// <summary>
        /// Ctrl held (true) or released (false) with the mark selection tool: ask before mark
        /// changes are kept.
        /// </summary>
        private void DynamicallyUpdateMarkContents(bool state)
        {
            SetAskMarkChanges(state);
        }

        /// <summary>
        /// Repositions the marks after the display redrew on a scroll.
        /// </summary>
        private void ManualUpdate()
        {
            UpdateAnnotations(true);
        }

        /// <summary>
        /// Repositions the marks and the magnifier after the zoom changed.
        /// </summary>
        private void HandleZoomChanged()
        {
            if (Display != null && Display.ARTPage != null && AnnotationsAreAvailable())
                UpdateAnnotations(true);
            MoveMagnifier();
        }

        /// <summary>
        /// The annotation page of the display changed: its mark events are hooked, the marks redrawn.
        /// </summary>
        private void ProcessARTMarkImageChange()
        {
            if (Display == null || Display.ARTPage == null)
                return;
            HookARTPageEvents();
            if (AnnotationsAreAvailable())
                ConnectArtPage();
        }

        private void CreateDICOMDisplaySettingsHandlers()
        {
            HookDICOMDisplaySettingsEvents();
        }

        /// <summary>
        /// Watches the DICOM display summary LUT's own properties (when there is one).
        /// </summary>
        private void RefreshDisplaySummaryLUT()
        {
            CreateDisplaySummaryLUTPropertyChangedHandler();
            RequerySuggestedImpl();
        }

        /// <summary>
        /// Watches the display's channels and has the commands' states checked again.
        /// </summary>
        private void RefreshDisplayState()
        {
            AddPropertyChangedHandlers();
            RequerySuggestedImpl();
        }

        #endregion
    }
}
