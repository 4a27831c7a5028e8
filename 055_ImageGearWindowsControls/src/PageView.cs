/*
 * Defines a WPF control that shows one imaging page and turns mouse-tool and annotation-mode
 * changes into cursor, pan and annotation-editor state. The static constructor registers every
 * dependency property once, with its default value, and four of them get change callbacks. The
 * instance constructor creates the annotation editor and wires the input and size events. Changes
 * to MouseTool and AnnotationMode reach static callbacks that cast the sender back to PageView and
 * call instance handlers. Those handlers share m_cursorBeforeToolChange: it is written when a tool
 * is first chosen and read back when the tool is cleared or the annotation mode changes. The
 * Updated and PageZoomed events keep their handler lists with lock-free compare-and-swap loops,
 * and OnPageZoomed moves calls from other threads onto the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// This control provides a view of a single page in a .NET Windows Presentation Foundation
    /// (WPF) application.
    /// </summary>
    [TemplatePart(Name = "HorizontalScrollBarElement", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "VerticalScrollBarElement", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "InProgressMarkCanvasElement", Type = typeof(Canvas))]
    [TemplatePart(Name = "CanvasElement", Type = typeof(Canvas))]
    public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
    {
        /// <summary>
        /// Accesses the HorizontalScrollBar control for use in the event handler.
        /// </summary>
        private ScrollBar ElementHorizontalScrollBar
        {
            get
            {
                return m_ElementHorizontalScrollBar;
            }
            set
            {
                m_ElementHorizontalScrollBar = value;
            }
        }
        /// <summary>
        /// Backing field for the horizontal scroll bar template part. It can also be assigned from
        /// another PageView instance, because private members are visible across instances of the
        /// same class; the magnifier setup gives a new child view fresh ScrollBar objects this way.
        /// The part name constant below must stay equal to the Name in the TemplatePart attribute
        /// on the class.
        /// </summary>
        private ScrollBar m_ElementHorizontalScrollBar;

        /// <summary>
        /// Represents the HorizontalScrollbar member parameter of the OnApplyTemplate method.
        /// </summary>
        private const string s_ElementHorizontalScrollBarName = "HorizontalScrollBarElement";

        /// <summary>
        /// Accesses the VerticalScrollBar control for use in the event handler.
        /// </summary>
        private ScrollBar ElementVerticalScrollBar
        {
            get
            {
                return m_ElementVerticalScrollBar;
            }
            set
            {
                m_ElementVerticalScrollBar = value;
            }
        }
        /// <summary>
        /// Backing field for the vertical scroll bar part. Like the horizontal one, it is filled
        /// with a new ScrollBar for the magnifier child and set back to null when that child is
        /// torn down.
        /// </summary>
        private ScrollBar m_ElementVerticalScrollBar;

        /// <summary>
        /// Represents the VerticalScrollbar member parameter of the OnApplyTemplate method.
        /// </summary>
        private const string s_ElementVerticalScrollBarName = "VerticalScrollBarElement";

        private bool m_AutoHideScrollBars = true;
        private bool m_ScrollBarsEnabled = true;

        /// <summary>
        /// Accesses the CanvasView control for use in the event handler.
        /// </summary>
        private Canvas ElementCanvas
        {
            get
            {
                return m_ElementCanvas;
            }
            set
            {
                m_ElementCanvas = value;
            }
        }
        /// <summary>
        /// Backing field behind both ElementCanvas and the public Canvas property. It stays null
        /// until something assigns ElementCanvas, and HandleMouseToolChanged reads its Children
        /// when it removes the magnifier.
        /// </summary>
        private Canvas m_ElementCanvas;


        /// <summary>
        /// Represents the CanvasView member parameter of the OnApplyTemplate method.
        /// </summary>
        private const string s_ElementCanvasName = "CanvasElement";

        private bool m_ErrorDuringDrawingOrScrolling = false;
        private bool m_UsingMouse = false;

        private Canvas ElementInProgressMarkCanvas
        {
            get
            {
                return m_ElementInProgressMarkCanvas;
            }
            set
            {
                m_ElementInProgressMarkCanvas = value;
            }
        }
        private Canvas m_ElementInProgressMarkCanvas;

        /// <summary>
        /// Must match the Name given in the InProgressMarkCanvasElement TemplatePart attribute on
        /// the class, or the two will name different parts.
        /// </summary>
        private const string s_ElementInProgressMarkCanvasName = "InProgressMarkCanvasElement";

        private ImGearPresentationPageDisplay m_PresentationPageDisplay = null;
        private bool m_AutoUpdate = true;
        private DisplayServices m_DisplayServices = null;
        private ARTAnnotationEditor m_ARTAnnotationEditor = null;
        private bool m_MouseScrolling = false;
        private bool m_MouseScrollingHappened = false;
        private bool m_Resizing = false;
        private Point m_MouseStart = new Point(0, 0);
        private Point m_MouseDownAt = new Point(0, 0);
        /// <summary>
        /// Default scroll steps. Both small increments are Absolute with 1.0 and both large
        /// increments are Relative with 1.0, so the same number takes a different meaning depending
        /// on the increment type.
        /// </summary>
        private ScrollBarIncrement m_VerticalSmallIncrement = new ScrollBarIncrement(1.0, ScrollBarIncrementType.Absolute);
        private ScrollBarIncrement m_VerticalLargeIncrement = new ScrollBarIncrement(1.0, ScrollBarIncrementType.Relative);
        private ScrollBarIncrement m_HorizontalSmallIncrement = new ScrollBarIncrement(1.0, ScrollBarIncrementType.Absolute);
        private ScrollBarIncrement m_HorizontalLargeIncrement = new ScrollBarIncrement(1.0, ScrollBarIncrementType.Relative);
        /// <summary>
        /// Nested PageView used as the magnifier. It exists only while MouseTool is Magnifier,
        /// because HandleMouseToolChanged tears it down at the start of every tool change before
        /// deciding whether to build a new one.
        /// </summary>
        private PageView m_MagnifierWindow = null;
        private ContextMenu m_ContextMenu = null;
        private ContextMenu m_MagnifierMenu = null;
        private ImGearMark m_DrawMark = null;
        private bool m_CommandsCreated = false;
        private ImGearDelegateCommand m_OpenFile = null;
        private ImGearDelegateCommand m_NextPage = null;
        private ImGearDelegateCommand m_PreviousPage = null;
        private ImGearDelegateCommand m_ZoomIn = null;
        private ImGearDelegateCommand m_ZoomOut = null;
        private ImGearDelegateCommand m_TenPercent = null;
        private ImGearDelegateCommand m_FiftyPercent = null;
        private ImGearDelegateCommand m_SeventyFivePercent = null;
        private ImGearDelegateCommand m_OneHundredPercent = null;
        private ImGearDelegateCommand m_OneFiftyPercent = null;
        private ImGearDelegateCommand m_FitToWindow = null;
        private ImGearDelegateCommand m_FitToWidth = null;
        private ImGearDelegateCommand m_FitToHeight = null;
        private ImGearDelegateCommand m_ScrollUp = null;
        private ImGearDelegateCommand m_ScrollDown = null;
        private ImGearDelegateCommand m_ScrollLeft = null;
        private ImGearDelegateCommand m_ScrollRight = null;
        private ImGearDelegateCommand m_ScrollPageUp = null;
        private ImGearDelegateCommand m_ScrollPageDown = null;
        private ImGearDelegateCommand m_ScrollPageLeft = null;
        private ImGearDelegateCommand m_ScrollPageRight = null;
        private ImGearDelegateCommand m_ScrollLineUp = null;
        private ImGearDelegateCommand m_ScrollLineDown = null;
        private ImGearDelegateCommand m_ScrollLineLeft = null;
        private ImGearDelegateCommand m_ScrollLineRight = null;

        private KeyboardCommand AntiAliasingMethodProperty_DefaultValueChanged;
        private KeyboardCommand AntiAliasingThresholdProperty_DefaultValueChanged;
        private KeyboardCommand ColorAntiAliasingMethodProperty_DefaultValueChanged;
        private KeyboardCommand DICOMDisplaySummaryLUTProperty_DefaultValueChanged;
        private KeyboardCommand LayoutFitModeProperty_DefaultValueChanged;
        private KeyboardCommand LayoutUseImageResolutionProperty_DefaultValueChanged;
        private KeyboardCommand LayoutAlignmentHorizontalProperty_DefaultValueChanged;
        private KeyboardCommand LayoutAlignmentVerticalProperty_DefaultValueChanged;
        private KeyboardCommand LayoutAspectRatioFixedProperty_DefaultValueChanged;
        private KeyboardCommand LayoutAspectRatioValueProperty_DefaultValueChanged;
        private KeyboardCommand LayoutClipRectangleBottomProperty_DefaultValueChanged;
        private KeyboardCommand LayoutClipRectangleLeftProperty_DefaultValueChanged;
        private KeyboardCommand LayoutClipRectangleRightProperty_DefaultValueChanged;
        private KeyboardCommand LayoutClipRectangleTopProperty_DefaultValueChanged;
        private KeyboardCommand LayoutDeviceRectangleBottomProperty_DefaultValueChanged;
        private KeyboardCommand LayoutDeviceRectangleLeftProperty_DefaultValueChanged;
        private KeyboardCommand LayoutDeviceRectangleRightProperty_DefaultValueChanged;
        private KeyboardCommand LayoutDeviceRectangleTopProperty_DefaultValueChanged;
        private KeyboardCommand LayoutImageRectangleBottomProperty_DefaultValueChanged;
        private KeyboardCommand LayoutImageRectangleLeftProperty_DefaultValueChanged;
        private KeyboardCommand LayoutImageRectangleRightProperty_DefaultValueChanged;
        private KeyboardCommand LayoutImageRectangleTopProperty_DefaultValueChanged;
        private KeyboardCommand ResamplingProperty_DefaultValueChanged;
        private KeyboardCommand AnnotationProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageBoundsProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageBoundsTopProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageBoundsBottomProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageBoundsLeftProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageBoundsRightProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageOrientationProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageOrientationValueProperty_DefaultValueChanged;
        private KeyboardCommand ARTPageStartIndexProperty_DefaultValueChanged;
        private KeyboardCommand OrientationValueProperty_DefaultValueChanged;
        private KeyboardCommand DisplayProperty_DefaultValueChanged;
        private KeyboardCommand CustomMarkControllerProperty_DefaultValueChanged;
        private KeyboardCommand MouseToolProperty_DefaultValueChanged;
        private KeyboardCommand AnnotationModeProperty_DefaultValueChanged;
        private KeyboardCommand MouseToolSettingsProperty_DefaultValueChanged;
        private KeyboardCommand IsHandPanEnabledProperty_DefaultValueChanged;

        /// <summary>
        /// These properties are registered under public names, but their fields are private, so
        /// outside code cannot call GetValue or SetValue on them through these identifiers.
        /// </summary>
        private static readonly DependencyProperty AntiAliasingMethodProperty;
        private static readonly DependencyProperty AntiAliasingThresholdProperty;
        private static readonly DependencyProperty ColorAntiAliasingMethodProperty;
        private static readonly DependencyProperty DICOMDisplaySummaryLUTProperty;
        private static readonly DependencyProperty LayoutFitModeProperty;
        private static readonly DependencyProperty LayoutUseImageResolutionProperty;
        private static readonly DependencyProperty LayoutAlignmentHorizontalProperty;
        private static readonly DependencyProperty LayoutAlignmentVerticalProperty;
        private static readonly DependencyProperty LayoutAspectRatioFixedProperty;
        private static readonly DependencyProperty LayoutAspectRatioValueProperty;
        private static readonly DependencyProperty LayoutClipRectangleBottomProperty;
        private static readonly DependencyProperty LayoutClipRectangleLeftProperty;
        private static readonly DependencyProperty LayoutClipRectangleRightProperty;
        private static readonly DependencyProperty LayoutClipRectangleTopProperty;
        private static readonly DependencyProperty LayoutDeviceRectangleBottomProperty;
        private static readonly DependencyProperty LayoutDeviceRectangleLeftProperty;
        private static readonly DependencyProperty LayoutDeviceRectangleRightProperty;
        private static readonly DependencyProperty LayoutDeviceRectangleTopProperty;
        private static readonly DependencyProperty LayoutImageRectangleBottomProperty;
        private static readonly DependencyProperty LayoutImageRectangleLeftProperty;
        private static readonly DependencyProperty LayoutImageRectangleRightProperty;
        private static readonly DependencyProperty LayoutImageRectangleTopProperty;
        private static readonly DependencyProperty ResamplingProperty;
        private static readonly DependencyProperty ARTPageBoundsProperty;
        private static readonly DependencyProperty ARTPageBoundsTopProperty;
        private static readonly DependencyProperty ARTPageBoundsBottomProperty;
        private static readonly DependencyProperty ARTPageBoundsLeftProperty;
        private static readonly DependencyProperty ARTPageBoundsRightProperty;
        private static readonly DependencyProperty ARTPageOrientationProperty;
        private static readonly DependencyProperty ARTPageOrientationValueProperty;
        private static readonly DependencyProperty ARTPageStartIndexProperty;
        private static readonly DependencyProperty OrientationValueProperty;

        /// <summary>
        /// Public identifiers, so callers and bindings can set these values directly through
        /// SetValue or a binding.
        /// </summary>
        public static readonly DependencyProperty DisplayProperty;
        public static readonly DependencyProperty CustomMarkControllerProperty;
        public static readonly DependencyProperty MouseToolProperty;
        public static readonly DependencyProperty AnnotationModeProperty;
        public static readonly DependencyProperty MouseToolSettingsProperty;

        /// <summary>
        /// Backing delegates for the control's events. The Updated and PageZoomed accessors update
        /// their fields only through Interlocked.CompareExchange, so they never lose a handler when
        /// several threads subscribe at once.
        /// </summary>
        EventHandler m_Updated;
        EventHandler m_PageZoomed;
        EventHandler m_Paint;
        ImGearScrollChangedEventHandler m_ScrollChanged;
        ImGearARTMarkEventHandler m_MarkMouseDown;
        ImGearARTMarkEventHandler m_MarkMouseUp;
        ImGearARTMarkEventHandler m_MarkMouseMove;
        ImGearARTMarkEventHandler m_MarkMouseDoubleClicked;
        ImGearARTMarkEventHandler m_MarkMouseHover;
        EventHandler m_BoundsChanged;
        ImGearMarkCreatingEventHandler m_MarkCreating;
        EventHandler<FileOpeningEventArgs> m_FileOpening;
        EventHandler<FileOpenedEventArgs> m_FileOpened;

        public static readonly DependencyProperty DragDropOpenProperty;
        public static readonly DependencyProperty OpenImagesProperty;
        public static readonly DependencyProperty OpenAnnotationsProperty;
        public static readonly DependencyProperty DefaultPageNumberProperty;
        public static readonly DependencyProperty CreateNewPageDisplayForImageProperty;
        public static readonly DependencyProperty OpenDocumentProperty;
        /// <summary>
        /// The Obsolete attribute makes the compiler warn on any use of this identifier.
        /// HandleMouseToolChanged still writes IsHandPanEnabled, true for HandPan and false for
        /// every other tool, so the two stay in step.
        /// </summary>
        [Obsolete("Set the MouseTool property to HandPan instead.")]
        public static readonly DependencyProperty IsHandPanEnabledProperty;

        private bool m_DefalutStylesApplied = false;
        private ImGearScrollInfo m_ScrollInfo;
        private Point m_MousePosition;
        /// <summary>
        /// Cursor to restore when the tool is cleared or the annotation mode changes. It starts
        /// null, so clearing a tool before any tool was chosen sets Cursor to null and drops the
        /// control's own cursor.
        /// </summary>
        private Cursor m_cursorBeforeToolChange;
        public static readonly DependencyProperty IsMouseWheelScrollEnabledProperty;
        private ImGearUpdateMode m_UpdateMode;

        /// <summary>
        /// Image and annotation scaling start as different settings types, native for the image and
        /// WPF for annotations. Both can be replaced through the public properties below, whose
        /// setters store the value as given.
        /// </summary>
        private ImGearDisplayScaleSettings m_ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
        private ImGearDisplayScaleSettings m_AnnotationScaleSettings = new ImGearWpfDisplayScaleSettings();

        /// <summary>
        /// Runs once per AppDomain, before the first PageView is built or any static member is
        /// used, so every DependencyProperty field is set before instance code reads it. Only
        /// Display, MouseTool, AnnotationMode and IsHandPanEnabled register change callbacks; the
        /// rest are plain stores with defaults.
        /// </summary>
        static PageView()
        {
            AntiAliasingMethodProperty = DependencyProperty.Register("AntiAliasingMethod", typeof(ImGearAliasModes), typeof(PageView), new PropertyMetadata(ImGearAliasModes.SCALE_TO_GRAY));
            AntiAliasingThresholdProperty = DependencyProperty.Register("AntiAliasingThreshold", typeof(int), typeof(PageView), new PropertyMetadata(50));
            ColorAntiAliasingMethodProperty = DependencyProperty.Register("ColorAntiAliasingMethod", typeof(ImGearColorAliasModes), typeof(PageView), new PropertyMetadata(default(ImGearColorAliasModes)));
            DICOMDisplaySummaryLUTProperty = DependencyProperty.Register("DICOMDisplaySummaryLUT", typeof(ImGearLUT), typeof(PageView), new PropertyMetadata(null));
            LayoutFitModeProperty = DependencyProperty.Register("LayoutFitMode", typeof(ImGearFitModes), typeof(PageView), new PropertyMetadata(default(ImGearFitModes)));
            LayoutUseImageResolutionProperty = DependencyProperty.Register("LayoutUseImageResolution", typeof(bool), typeof(PageView), new PropertyMetadata(true));
            LayoutAlignmentHorizontalProperty = DependencyProperty.Register("LayoutAlignmentHorizontal", typeof(ImGearAlignmentHModes), typeof(PageView), new PropertyMetadata(ImGearAlignmentHModes.CENTER));
            LayoutAlignmentVerticalProperty = DependencyProperty.Register("LayoutAlignmentVertical", typeof(ImGearAlignmentVModes), typeof(PageView), new PropertyMetadata(ImGearAlignmentVModes.CENTER));
            LayoutAspectRatioFixedProperty = DependencyProperty.Register("LayoutAspectRatioFixed", typeof(bool), typeof(PageView), new PropertyMetadata(true));
            LayoutAspectRatioValueProperty = DependencyProperty.Register("LayoutAspectRatioValue", typeof(double), typeof(PageView), new PropertyMetadata(1.0));
            // Rectangle properties share one pattern: Left and Top default to 0 and Right and
            // Bottom to -1. The same holds for the clip, device and image rectangles below and for
            // the ART page bounds further down.
            LayoutClipRectangleBottomProperty = DependencyProperty.Register("LayoutClipRectangleBottom", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutClipRectangleLeftProperty = DependencyProperty.Register("LayoutClipRectangleLeft", typeof(int), typeof(PageView), new PropertyMetadata(0));
            LayoutClipRectangleRightProperty = DependencyProperty.Register("LayoutClipRectangleRight", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutClipRectangleTopProperty = DependencyProperty.Register("LayoutClipRectangleTop", typeof(int), typeof(PageView), new PropertyMetadata(0));
            LayoutDeviceRectangleBottomProperty = DependencyProperty.Register("LayoutDeviceRectangleBottom", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutDeviceRectangleLeftProperty = DependencyProperty.Register("LayoutDeviceRectangleLeft", typeof(int), typeof(PageView), new PropertyMetadata(0));
            LayoutDeviceRectangleRightProperty = DependencyProperty.Register("LayoutDeviceRectangleRight", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutDeviceRectangleTopProperty = DependencyProperty.Register("LayoutDeviceRectangleTop", typeof(int), typeof(PageView), new PropertyMetadata(0));
            LayoutImageRectangleBottomProperty = DependencyProperty.Register("LayoutImageRectangleBottom", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutImageRectangleLeftProperty = DependencyProperty.Register("LayoutImageRectangleLeft", typeof(int), typeof(PageView), new PropertyMetadata(0));
            LayoutImageRectangleRightProperty = DependencyProperty.Register("LayoutImageRectangleRight", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            LayoutImageRectangleTopProperty = DependencyProperty.Register("LayoutImageRectangleTop", typeof(int), typeof(PageView), new PropertyMetadata(0));
            ResamplingProperty = DependencyProperty.Register("Resampling", typeof(ImGearResampleModes), typeof(PageView), new PropertyMetadata(default(ImGearResampleModes)));
            ARTPageBoundsProperty = DependencyProperty.Register("ARTPageBounds", typeof(IImGearRectangle), typeof(PageView), new PropertyMetadata(null));
            ARTPageBoundsTopProperty = DependencyProperty.Register("ARTPageBoundsTop", typeof(int), typeof(PageView), new PropertyMetadata(0));
            ARTPageBoundsBottomProperty = DependencyProperty.Register("ARTPageBoundsBottom", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            ARTPageBoundsLeftProperty = DependencyProperty.Register("ARTPageBoundsLeft", typeof(int), typeof(PageView), new PropertyMetadata(0));
            ARTPageBoundsRightProperty = DependencyProperty.Register("ARTPageBoundsRight", typeof(int), typeof(PageView), new PropertyMetadata(-1));
            ARTPageOrientationProperty = DependencyProperty.Register("ARTPageOrientation", typeof(IImGearOrientation), typeof(PageView), new PropertyMetadata(null));
            ARTPageOrientationValueProperty = DependencyProperty.Register("ARTPageOrientationValue", typeof(ImGearOrientationModes), typeof(PageView), new PropertyMetadata(ImGearOrientationModes.TOP_LEFT));
            ARTPageStartIndexProperty = DependencyProperty.Register("ARTPageStartIndex", typeof(int), typeof(PageView), new PropertyMetadata(0));
            OrientationValueProperty = DependencyProperty.Register("OrientationValue", typeof(ImGearOrientationModes), typeof(PageView), new PropertyMetadata(ImGearOrientationModes.TOP_LEFT));
            DisplayProperty = DependencyProperty.Register("Display", typeof(ImGearPresentationPageDisplay), typeof(PageView), new PropertyMetadata(null, OnDisplayChanged));
            CustomMarkControllerProperty = DependencyProperty.Register("CustomMarkController", typeof(string), typeof(PageView), new PropertyMetadata(""));
            // MouseTool defaults to None. WPF calls OnMouseToolChanged only when the effective
            // value changes, so the handler never runs for this default, and setting None on a new
            // control does nothing.
            MouseToolProperty = DependencyProperty.Register("MouseTool", typeof(ImGearMouseTool), typeof(PageView), new PropertyMetadata(ImGearMouseTool.None, OnMouseToolChanged));
            // AnnotationMode defaults to Edit. Because the callback fires only on a real change,
            // the editor is not told about Edit at construction; it hears about Edit only after
            // the mode moves away and back.
            AnnotationModeProperty = DependencyProperty.Register("AnnotationMode", typeof(ImGearAnnotationMode), typeof(PageView), new PropertyMetadata(ImGearAnnotationMode.Edit, OnAnnotationModeChanged));
            // No metadata is given, so the default is null. That is why each tool case in
            // HandleMouseToolChanged checks MouseToolSettings before reading a cursor from it.
            MouseToolSettingsProperty = DependencyProperty.Register("MouseToolSettings", typeof(ImGearMouseToolSettings), typeof(PageView));
            DragDropOpenProperty = DependencyProperty.Register("DragDropOpen", typeof(bool), typeof(PageView), new PropertyMetadata(false));
            OpenImagesProperty = DependencyProperty.Register("OpenImages", typeof(bool), typeof(PageView), new PropertyMetadata(true));
            OpenAnnotationsProperty = DependencyProperty.Register("OpenAnnotations", typeof(bool), typeof(PageView), new PropertyMetadata(false));
            DefaultPageNumberProperty = DependencyProperty.Register("DefaultPageNumber", typeof(int), typeof(PageView), new PropertyMetadata(0));
            CreateNewPageDisplayForImageProperty = DependencyProperty.Register("CreateNewPageDisplayForImage", typeof(bool), typeof(PageView), new PropertyMetadata(true));
            OpenDocumentProperty = DependencyProperty.Register("OpenDocument", typeof(bool), typeof(PageView), new PropertyMetadata(false));
            IsHandPanEnabledProperty = DependencyProperty.Register("IsHandPanEnabled", typeof(bool), typeof(PageView), new PropertyMetadata(false, OnIsHandPanEnabledChanged));
            // Registered without metadata, so the type default is false. The instance constructor
            // then sets a local value of true, which takes precedence over the default.
            IsMouseWheelScrollEnabledProperty = DependencyProperty.Register("IsMouseWheelScrollEnabled", typeof(bool), typeof(PageView));
            // Makes WPF look up the implicit style keyed by typeof(PageView). That style supplies
            // the template whose named parts are listed in the TemplatePart attributes.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageView), new FrameworkPropertyMetadata(typeof(PageView)));
        }

        public PageView()
        {
            // Lets Tab navigation stop on the control, so it can hold keyboard focus and get the
            // KeyDown and KeyUp events wired below.
            IsTabStop = true;
            // The editor is built here with a reference back to this view. It is never null
            // afterward, so HandleAnnotationModeChanged can call it without checking.
            m_ARTAnnotationEditor = new ARTAnnotationEditor(this);
            SizeChanged += ImGearPageView_SizeChanged;
            KeyDown += ImGearPageView_KeyDown;
            KeyUp += ImGearPageView_KeyUp;
            MouseLeave += PageView_MouseLeave;
            MouseEnter += PageView_MouseEnter;
            MouseWheel += PageView_MouseWheel;
            // Overrides the registered default of false for each new instance. Because it is a
            // local value, only a direct set or a binding on the instance can change it.
            IsMouseWheelScrollEnabled = true;
            LostFocus += PageView_LostFocus;
            // Writes the same value as the registered default, false.
            DragDropOpen = false;
        }

        /// <summary>
        /// Gets the Canvas object inside of the PageView control.
        /// </summary>
        public Canvas Canvas
        {
            // Returns null until ElementCanvas has been assigned.
            get
            {
                return ElementCanvas;
            }
        }

        public ImGearDisplayScaleSettings ImageScaleSettings
        {
            get
            {
                return m_ImageScaleSettings;
            }
            set
            {
                m_ImageScaleSettings = value;
            }
        }

        public ImGearDisplayScaleSettings AnnotationScaleSettings
        {
            get
            {
                return m_AnnotationScaleSettings;
            }
            set
            {
                m_AnnotationScaleSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets an ImGearPresentationPageDisplay object that represents the
        /// visual properties of the current page.
        /// </summary>
        [Bindable(true)]
        public ImGearPresentationPageDisplay Display
        {
            get
            {
                return (ImGearPresentationPageDisplay)GetValue(DisplayProperty);
            }
            set
            {
                SetValue(DisplayProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the image displayed in this control.
        /// </summary>
        /// 
        /// <remarks>
        /// When no display exists yet, setting a page creates a new
        /// ImGearPresentationPageDisplay for it.
        /// </remarks>
        public ImGearPage Page
        {
            // Returns null when no Display is set. Otherwise it reads the page from the current
            // display.
            get
            {
                if (Display == null)
                {
                    return null;
                }
                return Display.Page;
            }
            // With no Display, a null page is ignored and a non-null page builds a new
            // ImGearPresentationPageDisplay; setting Display through DisplayProperty then raises
            // OnDisplayChanged. With a Display already present, the page is swapped on that same
            // display, so its other settings are kept. In that case null is passed straight
            // through to Display.Page.
            set
            {
                if (Display == null)
                {
                    if (value != null)
                    {
                        Display = new ImGearPresentationPageDisplay(value);
                    }
                }
                else
                {
                    Display.Page = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ART mark controller UID.
        /// </summary>
        public string CustomMarkController
        {
            get
            {
                return (string)GetValue(CustomMarkControllerProperty);
            }
            set
            {
                SetValue(CustomMarkControllerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the mouse tool currently in use.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// When MouseToolSettings is set, the cursor is set to the cursor of the
        /// settings object that corresponds to the selected mouse tool. For example, if
        /// you set the MouseTool property to ImGearMouseTool.HandPan, the Cursor property
        /// is set to the Cursor property of the MouseToolSettings.HandPan object.
        /// </para>
        ///
        /// <para>
        /// If the MouseTool property is set to ImGearMouseTool.Magnifier, a new PageView is
        /// created to serve as the magnifier window.
        /// </para>
        /// </remarks>
        public ImGearMouseTool MouseTool
        {
            get
            {
                return (ImGearMouseTool)GetValue(MouseToolProperty);
            }
            set
            {
                SetValue(MouseToolProperty, value);
            }
        }

        /// <summary>
        /// Works out whether the cursor should be saved before a new tool's cursor replaces it. If
        /// the old tool was one of the six that set their own cursor, saveCursor becomes false, so
        /// the cursor saved on first entry survives moves between tools. Example: None to HandPan
        /// saves the arrow cursor, HandPan to ZoomIn keeps that saved value, and ZoomIn to None
        /// restores the arrow.
        /// </summary>
        private static void OnMouseToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Guards against a non-PageView-backed call and a null new value. The is-checks below
            // also skip any value that is not an ImGearMouseTool.
            if (d == null || e.NewValue == null)
                return;

            bool saveCursor = true;
            if (e.OldValue != null)
            {
                if (e.OldValue is ImGearMouseTool)
                {
                    switch ((ImGearMouseTool)e.OldValue)
                    {
                        case ImGearMouseTool.HandPan:
                        case ImGearMouseTool.Magnifier:
                        case ImGearMouseTool.RectangleZoom:
                        case ImGearMouseTool.Select:
                        case ImGearMouseTool.ZoomIn:
                        case ImGearMouseTool.ZoomOut:
                            saveCursor = false;
                            break;
                    }
                }
            }

            if (e.NewValue is ImGearMouseTool)
                ((PageView)d).HandleMouseToolChanged((ImGearMouseTool)e.NewValue, saveCursor);
        }

        /// <summary>
        /// Handles the OnMouseToolChanged method.
        /// </summary>
        /// <param name="mt">Represents the ImGearMouseTool mt.</param>
        /// <param name="saveCursor">Whether the current cursor is remembered before it is changed.</param>
        private void HandleMouseToolChanged(ImGearMouseTool mt, bool saveCursor)
        {
            // Tears down the magnifier before any new tool is applied. The Contains check covers a
            // magnifier that was created but never added to the canvas. Unhooking Loaded, clearing
            // its Display and dropping its scroll bars means the discarded view no longer calls
            // pageView_Loaded or holds the page display.
            if (m_MagnifierWindow != null)
            {
                if (ElementCanvas.Children.Contains(m_MagnifierWindow))
                {
                    ElementCanvas.Children.Remove(m_MagnifierWindow);
                }
                m_MagnifierWindow.Loaded -= pageView_Loaded;
                m_MagnifierWindow.Display = null;
                m_MagnifierWindow.ElementHorizontalScrollBar = null;
                m_MagnifierWindow.ElementVerticalScrollBar = null;
                m_MagnifierWindow = null;
            }

            // Each tool case saves the cursor when allowed and takes the tool's cursor from
            // MouseToolSettings when that is set; otherwise the current cursor stays.
            // IsHandPanEnabled is true only for HandPan.
            switch (mt)
            {
                case ImGearMouseTool.HandPan:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.HandPan.Cursor;
                        IsHandPanEnabled = true;
                        break;
                    }
                case ImGearMouseTool.ZoomIn:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.ZoomIn.Cursor;
                        IsHandPanEnabled = false;
                        break;
                    }
                case ImGearMouseTool.ZoomOut:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.ZoomOut.Cursor;
                        IsHandPanEnabled = false;
                        break;
                    }
                case ImGearMouseTool.Magnifier:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.Magnifier.Cursor;
                        IsHandPanEnabled = false;
                        // Builds the magnifier as a separate PageView and hooks its Loaded event,
                        // but does not add it to ElementCanvas here. Its scroll bars are set
                        // directly through the private properties, since it is the same class.
                        m_MagnifierWindow = new PageView();
                        m_MagnifierWindow.Loaded += pageView_Loaded;
                        m_MagnifierWindow.ElementHorizontalScrollBar = new ScrollBar();
                        m_MagnifierWindow.ElementVerticalScrollBar = new ScrollBar();
                        break;
                    }
                case ImGearMouseTool.RectangleZoom:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.RectangleZoom.Cursor;
                        IsHandPanEnabled = false;
                        break;
                    }
                case ImGearMouseTool.Select:
                    {
                        if (saveCursor) m_cursorBeforeToolChange = Cursor;
                        if (MouseToolSettings != null)
                            Cursor = MouseToolSettings.Select.Cursor;
                        IsHandPanEnabled = false;
                        break;
                    }
                // Covers None and any value not listed above. It turns hand pan off and puts back
                // the saved cursor, which is null if no tool was ever chosen.
                default:
                    {
                        IsHandPanEnabled = false;
                        Cursor = m_cursorBeforeToolChange;
                        break;
                    }
            }
        }

        /// <summary>
        /// Gets or sets modes provided for annoation editing and control.
        /// </summary>
        /// <remarks>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Mode</term>
        ///     <description>Description</description>
        ///   </listheader>
        ///   <item>
        ///     <term>Edit</term>
        ///     <description>
        ///       The default mode, for annotation editing.
        ///     </description>
        ///   </item>
        ///   <item>
        ///     <term>Run</term>
        ///     <description>
        ///       The mode allows running mark content.
        ///     </description>
        ///   </item>
        ///   <item>
        ///     <term>View</term>
        ///     <description>
        ///       To only view annotations.
        ///     </description>
        ///   </item>
        /// </list>
        /// </remarks>
        public ImGearAnnotationMode AnnotationMode
        {
            get
            {
                return (ImGearAnnotationMode)GetValue(AnnotationModeProperty);
            }
            set
            {
                SetValue(AnnotationModeProperty, value);
            }
        }

        /// <summary>
        /// Handles the OnAnnotationModeChanged method.
        /// </summary>
        /// <param name="d">Represents the dependency property in OnAnnotationModeChanged method.</param>
        /// <param name="e">Represents the DependencyPropertyChangedEventArgs in OnAnnotationModeChanged method.</param>
        private static void OnAnnotationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when AnnotationsAreAvailable() returns true at the moment of the change; a
            // mode set while it returns false is not passed to the editor by this callback.
            // ImGearARTAccessDeniedException is caught and dropped, so the property still holds
            // the new value. By then HandleAnnotationModeChanged may already have reset the
            // cursor.
            if (d == null || e.NewValue == null)
                return;

            if (e.NewValue is ImGearAnnotationMode)
            {
                PageView pageView = (PageView)d;
                if (pageView.AnnotationsAreAvailable())
                {
                    try
                    {
                        pageView.HandleAnnotationModeChanged((ImGearAnnotationMode)e.NewValue);
                    }
                    catch (ImGearARTAccessDeniedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Handles the OnAnnotationModeChanged method.
        /// </summary>
        /// <param name="mode">Represents the mode for annotation editing and control.</param>
        private void HandleAnnotationModeChanged(ImGearAnnotationMode mode)
        {
            // Restores the saved cursor before the mode is applied, so any change of annotation
            // mode drops a tool's cursor while MouseTool keeps its value.
            this.Cursor = m_cursorBeforeToolChange;

            switch (mode)
            {
                case ImGearAnnotationMode.Edit:
                    m_ARTAnnotationEditor.HandleAnnotationModeEdit();
                    break;
                case ImGearAnnotationMode.Run:
                    m_ARTAnnotationEditor.HandleAnnotationModeRun();
                    break;
                case ImGearAnnotationMode.View:
                    m_ARTAnnotationEditor.HandleAnnotationModeView();
                    break;
                // Mode values outside Edit, Run and View change nothing beyond the cursor reset
                // above.
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets or sets the MouseToolSettings object that contains settings for the mouse cursor and
        /// its tools.
        /// </summary>
        public ImGearMouseToolSettings MouseToolSettings
        {
            get
            {
                return (ImGearMouseToolSettings)GetValue(MouseToolSettingsProperty);
            }
            set
            {
                SetValue(MouseToolSettingsProperty, value);
            }
        }

        /// <summary>
        /// Occurs whenever a page gets updated.
        /// </summary>
        public event EventHandler Updated
        {
            // Lock-free subscribe. The loop reads the current list, builds a new combined delegate
            // (delegates are immutable) and swaps it in only if the field still holds the value it
            // read. If another thread changed the field in between, CompareExchange returns that
            // newer value, the test fails and the loop retries on it. The object casts force
            // reference comparison, because delegate == compares invocation lists by value.
            add
            {
                EventHandler hnd;
                EventHandler org = m_Updated;
                do
                {
                    hnd = org;
                    EventHandler val = (EventHandler)System.Delegate.Combine(hnd, value);
                    org = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_Updated, val, hnd);
                } while ((object)org != (object)hnd);
            }
            // Same retry loop for unsubscribe. Delegate.Remove takes out the last matching entry
            // and returns the list unchanged if the handler is absent. It returns null when the
            // last handler is removed, which leaves the field null.
            remove
            {
                EventHandler hnd;
                EventHandler org = m_Updated;
                do
                {
                    hnd = org;
                    EventHandler val = (EventHandler)System.Delegate.Remove(hnd, value);
                    org = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_Updated, val, hnd);
                } while ((object)org != (object)hnd);
            }
        }

        /// <summary>
        /// Occurs whenever the user changes the zoom percentage.
        /// </summary>
        public event EventHandler PageZoomed
        {
            // Uses the same compare-and-swap loop as Updated, against m_PageZoomed.
            add
            {
                EventHandler hnd;
                EventHandler org = m_PageZoomed;
                do
                {
                    hnd = org;
                    EventHandler val = (EventHandler)System.Delegate.Combine(hnd, value);
                    org = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_PageZoomed, val, hnd);
                } while ((object)org != (object)hnd);
            }
            // Same loop with Delegate.Remove; removing the only handler sets m_PageZoomed back to
            // null.
            remove
            {
                EventHandler hnd;
                EventHandler org = m_PageZoomed;
                do
                {
                    hnd = org;
                    EventHandler val = (EventHandler)System.Delegate.Remove(hnd, value);
                    org = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_PageZoomed, val, hnd);
                } while ((object)org != (object)hnd);
            }
        }

        /// <summary>
        /// On the dispatcher thread, handlers run synchronously and HandleZoomChanged follows. From
        /// any other thread, only the handlers are queued, and only when some exist;
        /// HandleZoomChanged does not run on that path. When there are no handlers, a call from
        /// another thread does nothing.
        /// </summary>
        protected void OnPageZoomed(EventArgs e)
        {
            if (CheckAccess())
            {
                if (m_PageZoomed != null)
                    m_PageZoomed(this, e);

                HandleZoomChanged();
            }
            else if (m_PageZoomed != null)
            {
                // BeginInvoke returns at once and runs the delegate captured here later, at Normal
                // priority, with this and e as arguments. Handlers added after this point are not
                // called for this event, and their exceptions are raised on the dispatcher thread,
                // not to the caller.
                System.Windows.Threading.DispatcherOperation doZooomOp = Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, m_PageZoomed, this, e);
            }
        }
    }
}
