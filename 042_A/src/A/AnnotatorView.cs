using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Controls;

namespace A
{
    /// <summary>
    /// The annotator: the WPF view that shows a page display (NF) with its marks on an annotation canvas (UF) and
    /// hands mouse input to the current annotation tool (the AnnotationTool states, through its manager). It holds the tool
    /// settings the tools and the mark controllers read: the mark type being drawn (DH, or a custom mark by name,
    /// EH), the mark templates new marks start from, the page of marks in progress (FH), the menu commands of the
    /// mark context menus and the magnet and closing distances.
    /// </summary>
    internal class AnnotatorView : Grid, IImGearScrollableView
    {
        // the menu commands of the mark context menus, in the order of the menus' handlers (AnnotatorContextMenu.L .. AnnotatorContextMenu.W)
        private static readonly RoutedUICommand widthCommand = new RoutedUICommand("Width", "Width", typeof(AnnotatorView));
        private static readonly RoutedUICommand startHeadCommand = new RoutedUICommand("StartHead", "StartHead", typeof(AnnotatorView));
        private static readonly RoutedUICommand endHeadCommand = new RoutedUICommand("EndHead", "EndHead", typeof(AnnotatorView));
        private static readonly RoutedUICommand styleCommand = new RoutedUICommand("Style", "Style", typeof(AnnotatorView));
        private static readonly RoutedUICommand textCommand = new RoutedUICommand("Text", "Text", typeof(AnnotatorView));
        private static readonly RoutedUICommand orientationCommand = new RoutedUICommand("Orientation", "Orientation", typeof(AnnotatorView));
        private static readonly RoutedUICommand fitCommand = new RoutedUICommand("Fit", "Fit", typeof(AnnotatorView));
        private static readonly RoutedUICommand closedCommand = new RoutedUICommand("Closed", "Closed", typeof(AnnotatorView));
        private static readonly RoutedUICommand startLengthCommand = new RoutedUICommand("StartLength", "StartLength", typeof(AnnotatorView));
        private static readonly RoutedUICommand endLengthCommand = new RoutedUICommand("EndLength", "EndLength", typeof(AnnotatorView));
        private static readonly RoutedUICommand shadingCommand = new RoutedUICommand("Shading", "Shading", typeof(AnnotatorView));
        private static readonly RoutedUICommand pinCommand = new RoutedUICommand("Pin", "Pin", typeof(AnnotatorView));

        private readonly Canvas annotationCanvas = new Canvas();
        private readonly AnnotationToolManager manager;
        private ImGearPresentationPageDisplay display;
        private ImGearARTPage inProgressPage;
        private ImGearARTMarkType markType = ImGearARTMarkType.SELECT;
        private string customMarkName = string.Empty;
        private bool drawInProgressMarks = true;

        static AnnotatorView()
        {
            // the built-in controllers, by the short name of their mark class (as the annotator base registers them)
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTRectangle).Name, new RectangleController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTEllipse).Name, new AnnotatorEllipseMarkController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTImage).Name, new ImageController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTText).Name, new TextController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTPoint).Name, new PointController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTLine).Name, new LineController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTPolyline).Name, new PolylineController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTRuler).Name, new RulerController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTPolyRuler).Name, new PolyRulerController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTPolygon).Name, new PolygonController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTProtractor).Name, new ProtractorController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTCurve).Name, new AnnotatorCurveMarkController());
            ImGearAnnotatorMarkController.RegisterControllerIfMissing(typeof(ImGearARTPopupText).Name, new PopupTextController());
        }

        public AnnotatorView()
        {
            Children.Add(annotationCanvas);
            Focusable = true;
            Background = Brushes.Transparent;
            ClosingDistance = 5;
            MagnetDistance = 5;
            HandleSize = 8;
            PointInsertionTime = 250;
            ClosesToolAfterMark = true;
            manager = new AnnotationToolManager(this);
            manager.State = new MarkEditingTool(manager, false);
        }

        /// <summary>The manager of the annotation tools (the current tool and the modifier keys).</summary>
        internal AnnotationToolManager Manager
        {
            get { return manager; }
        }

        #region Display

        /// <summary>The page display shown.</summary>
        internal ImGearPresentationPageDisplay NF
        {
            get { return display; }
            set
            {
                display = value;
                inProgressPage = null;
                KF(true);
            }
        }

        /// <summary>The page display the tools hit-test marks on (the display shown).</summary>
        internal ImGearPresentationPageDisplay ImageView
        {
            get { return display; }
        }

        /// <summary>The page display shown (NF), as the annotator base's states call it.</summary>
        internal ImGearPresentationPageDisplay DisplayManager
        {
            get { return display; }
        }

        /// <summary>The canvas the marks are drawn on (UF), as the annotator base's states call it.</summary>
        internal Canvas AnnotationPanel
        {
            get { return annotationCanvas; }
        }

        /// <summary>KF, as the annotator base's states call it.</summary>
        internal void InvalidateVisual(bool marksChanged)
        {
            KF(marksChanged);
        }

        /// <summary>The style of the rubber-band rectangle a selection drag shows: a dashed outline.</summary>
        internal Style GetSelectionStyle()
        {
            Style style = new Style(typeof(System.Windows.Shapes.Rectangle));
            style.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeProperty, Brushes.Black));
            style.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeThicknessProperty, 1.0));
            style.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 4, 2 })));
            return style;
        }

        /// <summary>Whether a mouse-down was handled by a tool; the annotator base clears it on each move.</summary>
        internal bool MouseDownHandled { get; set; }

        internal void ResetMouseDownHandled()
        {
            MouseDownHandled = false;
        }

        /// <summary>The canvas the marks are drawn on.</summary>
        internal Canvas UF
        {
            get { return annotationCanvas; }
        }

        /// <summary>The image page shown, or null.</summary>
        internal ImGearPage MF
        {
            get { return display != null ? display.Page : null; }
        }

        /// <summary>The width of the view, the largest x a point may take.</summary>
        internal double VF
        {
            get { return ActualWidth; }
        }

        /// <summary>The height of the view, the largest y a point may take.</summary>
        internal double WF
        {
            get { return ActualHeight; }
        }

        /// <summary>The cursor shown over the view.</summary>
        internal Cursor YF
        {
            get { return Cursor; }
            set { Cursor = value; }
        }

        /// <summary>
        /// Redraws the page and its marks on the view; the marks in progress are drawn too unless an image mark is
        /// being placed (GH). The flag says whether the marks changed (the tools pass false where only the page of
        /// marks in progress did).
        /// </summary>
        internal void KF(bool marksChanged)
        {
            if (display == null)
                return;
            ImGearPageDisplay pageDisplay = (ImGearPageDisplay)display.InternalUseOnly();
            ImGearAnnotationPage internalPage = pageDisplay.InternalARTPage;
            if (!drawInProgressMarks)
                pageDisplay.InternalARTPage = null;
            display.DrawToCanvas(this, annotationCanvas);
            pageDisplay.InternalARTPage = internalPage;
            InvalidateVisual();
        }

        /// <summary>Whether the marks in progress are drawn (they are not while an image mark is placed).</summary>
        internal void GH(bool draw)
        {
            drawInProgressMarks = draw;
        }

        /// <summary>
        /// The page of the marks in progress: the display's internal page of marks, made on first use.
        /// </summary>
        internal ImGearARTPage FH()
        {
            if (inProgressPage == null)
            {
                inProgressPage = new ImGearARTPage();
                if (display != null)
                    ((ImGearPageDisplay)display.InternalUseOnly()).InternalARTPage = inProgressPage;
            }
            return inProgressPage;
        }

        #endregion

        #region Tool settings

        /// <summary>The type of the mark the tool draws; 0 selects and edits marks.</summary>
        internal ImGearARTMarkType DH
        {
            get { return markType; }
            set { markType = value; }
        }

        /// <summary>The name of the custom mark class the tool draws through its registered controller.</summary>
        internal string EH
        {
            get { return customMarkName; }
            set { customMarkName = value ?? string.Empty; }
        }

        /// <summary>Whether the tool goes back to selecting marks once a mark is drawn.</summary>
        internal bool ClosesToolAfterMark { get; set; }

        internal bool MG()
        {
            return ClosesToolAfterMark;
        }

        /// <summary>Whether new marks are previewed as plain WPF shapes (MarkCreationGraphics) rather than as marks.</summary>
        internal bool PreviewWithShapes { get; set; }

        internal bool DG()
        {
            return PreviewWithShapes;
        }

        /// <summary>The colour of the shape preview.</summary>
        internal Color PreviewColor { get; set; } = Colors.Red;

        internal Color BG()
        {
            return PreviewColor;
        }

        /// <summary>The transparency of the shape preview.</summary>
        internal byte PreviewTransparency { get; set; } = 127;

        internal byte CG()
        {
            return PreviewTransparency;
        }

        /// <summary>Whether a polyline closes when its last point comes within the closing distance of its first.</summary>
        internal bool AutoClose { get; set; }

        internal bool HG()
        {
            return AutoClose;
        }

        /// <summary>The closing (and magnet) distance in pixels.</summary>
        internal int ClosingDistance { get; set; }

        internal int JG()
        {
            return ClosingDistance;
        }

        /// <summary>Whether a new point snaps to the nearest point of a mark within the magnet distance.</summary>
        internal bool Magnetic { get; set; }

        internal bool IG()
        {
            return Magnetic;
        }

        internal int MagnetDistance { get; set; }

        internal int KG()
        {
            return MagnetDistance;
        }

        /// <summary>The size of a selection handle in pixels.</summary>
        internal double HandleSize { get; set; }

        internal double EG()
        {
            return HandleSize;
        }

        /// <summary>Whether points are kept inside the image.</summary>
        internal bool ClipToImage { get; set; }

        internal bool FG()
        {
            return ClipToImage;
        }

        /// <summary>The milliseconds within which a second click on the same point counts as a double click.</summary>
        internal long PointInsertionTime { get; set; }

        internal long LG()
        {
            return PointInsertionTime;
        }

        /// <summary>The page an image mark shows; null lets the image mark ask for a file.</summary>
        internal ImGearPage ImageMarkPage { get; set; }

        internal ImGearPage GG()
        {
            return ImageMarkPage;
        }

        #endregion

        #region Mark templates

        private static readonly ImGearPoint[] NoPoints = new ImGearPoint[0];

        private static IImGearRGBQuad Red
        {
            get { return new ImGearRGBQuad(255, 0, 0); }
        }

        internal ImGearARTPoint WG()
        {
            return new ImGearARTPoint(new ImGearPoint(0, 0), Red);
        }

        internal ImGearARTPolygon TG()
        {
            return new ImGearARTPolygon(NoPoints, Red, Red, ImGearARTPenStyle.SOLID, 1, 255);
        }

        internal ImGearARTPolyline UG()
        {
            return new ImGearARTPolyline(NoPoints, Red);
        }

        internal ImGearARTPolyRuler VG()
        {
            return new ImGearARTPolyRuler(NoPoints, Red);
        }

        internal ImGearARTPopupText CH()
        {
            return new ImGearARTPopupText(new ImGearRectangle(), string.Empty, new ImGearRGBQuad(0, 0, 0));
        }

        internal ImGearARTRectangle QG()
        {
            return new ImGearARTRectangle(new ImGearRectangle(), Red, Red, ImGearARTPenStyle.SOLID, 1, 255);
        }

        internal ImGearARTProtractor BH()
        {
            return new ImGearARTProtractor(new ImGearPoint(0, 0), new ImGearPoint(0, 0), new ImGearPoint(0, 0), Red);
        }

        internal ImGearARTRuler AH()
        {
            return new ImGearARTRuler(new ImGearPoint(0, 0), new ImGearPoint(0, 0), Red);
        }

        internal ImGearARTText PG()
        {
            return new ImGearARTText(new ImGearRectangle(), string.Empty, new ImGearRGBQuad(0, 0, 0));
        }

        internal ImGearARTLine SG()
        {
            return new ImGearARTLine(new ImGearPoint(0, 0), new ImGearPoint(0, 0), Red);
        }

        internal ImGearARTImage ZG()
        {
            return new ImGearARTImage(new ImGearRectangle());
        }

        #endregion

        #region Mark creation

        /// <summary>Raised before a new mark goes on the page: handlers may replace it or cancel it.</summary>
        public event EventHandler<ImGearMarkCreatingEventArgs> MarkCreating;

        internal void JF(ref ImGearMarkCreatingEventArgs args)
        {
            EventHandler<ImGearMarkCreatingEventArgs> handler = MarkCreating;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>Raised before a menu command changes the page (cut, copy), so the page can be saved for undo.</summary>
        public event EventHandler PageChanging;

        internal void PF()
        {
            EventHandler handler = PageChanging;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        #region Mark context menus

        internal RoutedUICommand SH { get { return widthCommand; } }
        internal RoutedUICommand TH { get { return startHeadCommand; } }
        internal RoutedUICommand UH { get { return endHeadCommand; } }
        internal RoutedUICommand VH { get { return styleCommand; } }
        internal RoutedUICommand WH { get { return textCommand; } }
        internal RoutedUICommand XH { get { return orientationCommand; } }
        internal RoutedUICommand YH { get { return fitCommand; } }
        internal RoutedUICommand ZH { get { return closedCommand; } }
        internal RoutedUICommand AI { get { return startLengthCommand; } }
        internal RoutedUICommand BI { get { return endLengthCommand; } }
        internal RoutedUICommand CI { get { return shadingCommand; } }
        internal RoutedUICommand DI { get { return pinCommand; } }

        /// <summary>The number a menu item's parameter gives (an int or a string of one), or -1.</summary>
        internal int TF(object parameter)
        {
            if (parameter is int)
                return (int)parameter;
            int value;
            if (parameter != null && int.TryParse(parameter.ToString(), out value))
                return value;
            return -1;
        }

        /// <summary>Sends the menu item's command to this view.</summary>
        internal void QF(ref MenuItem menuItem)
        {
            menuItem.CommandTarget = this;
        }

        /// <summary>The check state of an entry no mark menu handles: unchecked.</summary>
        internal void SF(ref MenuItem menuItem)
        {
            menuItem.IsChecked = false;
        }

        /// <summary>A copy of a menu element (an item with its header, command and parameter, or a separator).</summary>
        internal object RF(object element)
        {
            MenuItem item = element as MenuItem;
            if (item != null)
            {
                MenuItem copy = new MenuItem();
                copy.Header = item.Header;
                copy.Command = item.Command;
                copy.CommandParameter = item.CommandParameter;
                copy.IsCheckable = item.IsCheckable;
                return copy;
            }
            if (element is Separator)
                return new Separator();
            return element;
        }

        #endregion

        #region Mouse

        /// <summary>Takes the mouse when a button goes down.</summary>
        internal void XF()
        {
            CaptureMouse();
        }

        /// <summary>Gives the mouse back when the button goes up.</summary>
        internal void AG()
        {
            ReleaseMouseCapture();
        }

        /// <summary>Gives the keyboard focus back to the view (after a text edit).</summary>
        internal void ZF()
        {
            Focus();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point point = e.GetPosition(this);
            manager.UpdateKeys();
            manager.State.J(point.X, point.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point point = e.GetPosition(this);
            manager.UpdateKeys();
            if (e.LeftButton == MouseButtonState.Pressed)
                manager.State.L(point.X, point.Y);
            else
                manager.State.I(point.X, point.Y);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Point point = e.GetPosition(this);
            manager.UpdateKeys();
            manager.State.K(point.X, point.Y);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            manager.State.M(this, e);
        }

        #endregion

        #region IImGearScrollableView

        public ImGearRectangle ClientRectangle
        {
            get { return new ImGearRectangle(0, 0, (int)ActualWidth, (int)ActualHeight); }
        }

        public void GetScrollParams(ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo)
        {
        }

        public void SetScrollParams(ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw)
        {
        }

        public bool IsScrollBarVisible(ImGearScrollBarType scrollBarType)
        {
            return false;
        }

        public bool IsScrollBarEnabled(ImGearScrollBarType scrollBarType)
        {
            return false;
        }

        public void ShowScrollBar(ImGearScrollBarType scrollBarType, bool state)
        {
        }

        public void EnableScrollBar(ImGearScrollBarType scrollBarType, bool state)
        {
        }

        public ImGearSize GetScrollBarDimensions(ImGearScrollBarType scrollBarType)
        {
            return new ImGearSize();
        }

        #endregion
    }
}
