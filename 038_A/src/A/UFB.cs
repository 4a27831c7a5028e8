/*
 * Defines a two-point line annotation (WFB) for ImageGear ART pages. UFB draws and hit-tests it in
 * device coordinates, and VFB lets users drag its endpoints along the axes its resize mode allows.
 * Each of the axial, sagittal and coronal MPR controllers keeps three page-view collections, one
 * per other view type; a collection's handler adds a line mark when the first view appears and
 * removes it when the last view goes, storing the mark's index (or -1) in a field that FB reads.
 * The controllers also derive the page count and initial page size from the source pages'
 * dimensions and view type. Persistence keys and property names come from CGB.B, which reads
 * length-prefixed UTF-16 strings from a byte table loaded once from an embedded resource.
 */
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Dicom.Forms;
using ImageGear.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System;
namespace A
{
    /// <summary>
    /// Rendering and hit-testing for WFB marks; both methods ignore any mark that isn't a WFB,
    /// drawing nothing or reporting no hit.
    /// </summary>
    class UFB : ImGearARTCustomDrawingController
    {
        public override void Draw(ImGearARTCustomMark mark, ImGearARTDrawingState state)
        {
            WFB obj = mark as WFB;
            if (obj == null)
            {
                return;
            }
            // Device pixels per mark unit along X, found by converting two points one unit apart;
            // it becomes the pen width, so the line follows the horizontal scale. If the two
            // points land 3 pixels apart, the pen is 3 pixels wide.
            float floatScale = state.ConvertMarkToDevicePoint(new ImGearPoint(2, 1)).X -
                state.ConvertMarkToDevicePoint(new ImGearPoint(1, 1)).X;
            ImGearPoint imGPoint = state.ConvertMarkToDevicePoint(obj.StartPoint);
            ImGearPoint imGPoint2 = state.ConvertMarkToDevicePoint(obj.EndPoint);
            // Alpha isn't taken from the mark, so FromArgb with three channels yields an opaque
            // color; the same color fills the endpoint handles.
            Color colorLine = Color.FromArgb(obj.Color.Red, obj.Color.Green, obj.Color.Blue);
            ImGearPoint[] selectionPoints;
            // The pen is disposed right after the single line is drawn, before the handles are
            // drawn with their own brush.
            using (Pen pen = new Pen(colorLine, floatScale))
            {
                state.Graphics.DrawLine(pen, imGPoint.X, imGPoint.Y, imGPoint2.X, imGPoint2.Y);
            }
            // Handles come from SelectionPoints (start, then end), each converted to device
            // coordinates the same way as the line.
            selectionPoints = new ImGearPoint[obj.SelectionPoints.Count];
            for (int i = 0; i < selectionPoints.Length; i++)
            {
                selectionPoints[i] = state.ConvertMarkToDevicePoint(obj.SelectionPoints[i]);
            }
            DrawSelectionPoints(state, selectionPoints, colorLine);
        }
        /// <summary>
        /// Works wholly in device pixels with a tolerance of under 3 pixels and reports only Mark
        /// or None, never a single handle. The ends are ordered so x1 &lt;= x2, then one of three
        /// cases applies: nearly horizontal, nearly vertical, or sloped.
        /// </summary>
        public override ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, ImGearARTDrawingState state, ImGearPoint devicePoint)
        {
            WFB obj = mark as WFB;

            if (obj == null)
            {
                return ImGearARTMarkHitTest.None;
            }
            ImGearPoint startPoint = state.ConvertMarkToDevicePoint(obj.StartPoint);
            ImGearPoint endPoint = state.ConvertMarkToDevicePoint(obj.EndPoint);
            int x1 = startPoint.X;
            int y1 = startPoint.Y;
            int x2 = endPoint.X;
            int y2 = endPoint.Y;
            // Swapping both coordinates of the two ends keeps each X with its Y while ordering by
            // X, which the sloped case relies on so t lies between 0 and 1 for points within the
            // segment's X range.
            if (x1 > x2)
            {
                int tmp = x1;
                x1 = x2;
                x2 = tmp;
                tmp = y1;
                y1 = y2;
                y2 = tmp;
            }
            int x = devicePoint.X;
            int y = devicePoint.Y;
            // Nearly horizontal: when the ends differ by less than 3 pixels in Y, the point must
            // be within 3 pixels of y1 and inside the X span, ends included.
            if (Math.Abs(y1 - y2) < 3)
            {
                if (Math.Abs(y - y1) < 3)
                {
                    if ((x >= Math.Min(x1, x2)) && (x <= Math.Max(x1, x2)))
                    {
                        return ImGearARTMarkHitTest.Mark;
                    }
                    else
                    {
                        return ImGearARTMarkHitTest.None;
                    }
                }
                else
                {
                    return ImGearARTMarkHitTest.None;
                }
            }
            else if (Math.Abs(x1 - x2) < 3)
            {
                // Nearly vertical: the ends differ by less than 3 pixels in X (and, to reach here,
                // by at least 3 in Y), so the test uses the distance from x1 and the Y span.
                if (Math.Abs(x - x1) < 3 && (y >= Math.Min(y1, y2) && y <= Math.Max(y1, y2)))
                {
                    return ImGearARTMarkHitTest.Mark;
                }
                else
                {
                    return ImGearARTMarkHitTest.None;
                }
            }
            else
            {
                // Sloped case: both spreads are at least 3, so x2 - x1 is never zero. t is 1 at x1
                // and 0 at x2, and linePoint is the line's Y at the point's X. Example: ends (0,0)
                // and (10,20), point (5,11) give t = 0.5, linePoint = 10, a gap of 1, so a hit.
                double t = ((double)(x2 - x) / (double)(x2 - x1));
                double linePoint = t * y1 + (1 - t) * y2;
                // t outside 0..1 means the point's X lies beyond an end, so it misses even on the
                // line's extension. The gap is measured vertically, not perpendicular to the line.
                if (t >= 0 && t <= 1)
                {
                    if (Math.Abs(y - linePoint) < 3)
                    {
                        return ImGearARTMarkHitTest.Mark;
                    }
                    else
                    {
                        return ImGearARTMarkHitTest.None;
                    }
                }
                else
                {
                    return ImGearARTMarkHitTest.None;
                }
            }
        }
        /// <summary>
        /// Fills an 8-pixel circle centered on each device point; the integer half-width 4 puts the
        /// bounding square from point - 4 to point + 4 on both axes.
        /// </summary>
        private static void DrawSelectionPoints(ImGearARTDrawingState state, IEnumerable<ImGearPoint> points, Color color)
        {
            using (Brush brush = new SolidBrush(color))
            {
                int width = 8;
                foreach (ImGearPoint point in points)
                {
                    Rectangle ellipseRect = new Rectangle(new Point(point.X - width / 2, point.Y - width / 2),
                      new Size(width, width));
                    state.Graphics.FillEllipse(brush, ellipseRect);
                }
            }
        }
    }
    /// <summary>
    /// Attribute taking one string; the constructor keeps no state.
    /// </summary>
    public class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
namespace ImageGear.Dicom.Forms
{
    /// <summary>
    /// Controller for an axial view that tracks which coronal, sagittal and oblique page views are
    /// linked to it. Each linked set owns at most one line mark on this controller's page, whose
    /// index lives in the matching Line field, with -1 meaning no mark.
    /// </summary>
    public class ImGearMprAxialController : ImGearMprController
    {
        /// <summary>
        /// Callers reach these collections through the public properties; the handlers subscribed
        /// to their B events add or remove the matching line mark by checking Count.
        /// </summary>
        private readonly A.AGB coronalViews = new A.AGB();

        private readonly A.AGB sagittalViews = new A.AGB();

        private readonly A.AGB obliqueViews = new A.AGB();

        /// <summary>
        /// Index passed to OB by FB and to MarkRemove when the coronal set empties; -1 while no
        /// coronal line mark exists. The sagittal and oblique fields follow the same rule.
        /// </summary>
        private int coronalLine = -1;

        private int sagittalLine = -1;

        private int obliqueLine = -1;

        /// <summary>
        /// One handler per collection, so each set manages only its own line and index.
        /// </summary>
        public ImGearMprAxialController(ImageGear.Windows.Forms.ImGearPageView pageView)
            : base(pageView)
        {
            coronalViews.B += new A.AGB.ZFB(this.OnCoronalViewsChanged);
            sagittalViews.B += new A.AGB.ZFB(this.OnSagittalViewsChanged);
            obliqueViews.B += new A.AGB.ZFB(this.OnObliqueViewsChanged);
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> CoronalViews
        {
            get { return coronalViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> SagittalViews
        {
            get { return sagittalViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> ObliqueViews
        {
            get { return obliqueViews; }
        }

        protected override ImageGear.Formats.DICOM.ImGearMprViewType ControllerType
        {
            get { return ImageGear.Formats.DICOM.ImGearMprViewType.Axial; }
        }

        /// <summary>
        /// Maps a view type to its stored mark index and hands that to OB; returns null for Axial,
        /// any unlisted type, or a set whose line hasn't been created (index -1).
        /// </summary>
        internal override A.WFB FB(IGMprViewType viewType)
        {
            int lineIndex;
            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    lineIndex = coronalLine;
                    break;
                case IGMprViewType.Sagittal:
                    lineIndex = sagittalLine;
                    break;
                case IGMprViewType.Oblique:
                    lineIndex = obliqueLine;
                    break;
                default:
                    lineIndex = -1;
                    break;
            }

            if (lineIndex < 0)
            {
                return null;
            }

            return OB(lineIndex);
        }

        /// <summary>
        /// Returns the linked-view collection for a view type, or null for Axial and any unlisted
        /// type, covering the same cases as FB.
        /// </summary>
        internal override System.Collections.Generic.ICollection<ImGearPageView> GB(IGMprViewType viewType)
        {
            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    return coronalViews;
                case IGMprViewType.Sagittal:
                    return sagittalViews;
                case IGMprViewType.Oblique:
                    return obliqueViews;
                default:
                    return null;
            }
        }

        /// <summary>
        /// When the source pages are coronal or sagittal, the page count is the source image
        /// height; otherwise there is one page per source page. Example: 100 coronal pages of 256
        /// by 200 pixels give 200 pages. The first branch reads Pages[0], so it needs at least one
        /// page.
        /// </summary>
        protected internal override int CalculatePageCount()
        {
            ImageGear.Formats.DICOM.ImGearMprViewType imGearMprViewType;

            imGearMprViewType = PagesViewType;

            if (imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Coronal
              || imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Sagittal)
            {
                return Pages[0].DIB.Height;
            }
            else
            {
                return Pages.Count;
            }
        }

        /// <summary>
        /// Sets pageCount as CalculatePageCount does and returns a page size. For coronal or
        /// sagittal sources each page is the source width by the number of source pages, so 100
        /// pages of 256 by 200 yield 200 pages of 256 by 100. Otherwise the source page size is
        /// kept. Both branches read Pages[0].
        /// </summary>
        protected internal override ImageGear.Core.IImGearSize CalculateInitialSize(out int pageCount)
        {
            ImageGear.Formats.DICOM.ImGearMprViewType imGearMprViewType;
            ImageGear.Core.ImGearSize size;

            imGearMprViewType = PagesViewType;

            if (imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Coronal
              || imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Sagittal)
            {
                pageCount = Pages[0].DIB.Height;
                size = new ImageGear.Core.ImGearSize();
                size.cX = Pages[0].DIB.Width;
                size.cY = Pages.Count;

                return size;

            }
            else
            {
                pageCount = Pages.Count;
                size = new ImageGear.Core.ImGearSize();
                size.cX = Pages[0].DIB.Width;
                size.cY = Pages[0].DIB.Height;

                return size;
            }
        }

        /// <summary>
        /// Does nothing while the page view has no page. The create check runs before the remove
        /// check, so one call either adds a line for the first coronal view or removes it once the
        /// set is empty, never both; the stored index stops a second line being added.
        /// </summary>
        private void OnCoronalViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (coronalLine < 0)
                if (coronalViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    // The mark is built with the coronal line color from Settings and its ViewType
                    // is set before it goes to PB; PB's return value becomes the stored index.
                    imGearARTCustomMark = QB(Settings.CoronalLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Coronal;
                    coronalLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            // Resetting the index to -1 after removal lets a later non-empty set create a fresh
            // mark.
            if (coronalLine >= 0)
                if (coronalViews.Count == 0)
                {
                    LB.Page.MarkRemove(coronalLine);
                    coronalLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Same pattern as the coronal handler, using RB, the sagittal line color and sagittalLine.
        /// </summary>
        private void OnSagittalViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (sagittalLine < 0)
                if (sagittalViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = RB(Settings.SagittalLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Sagittal;
                    sagittalLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            if (sagittalLine >= 0)
                if (sagittalViews.Count == 0)
                {
                    LB.Page.MarkRemove(sagittalLine);
                    sagittalLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Same pattern again, using SB, the oblique line color and obliqueLine.
        /// </summary>
        private void OnObliqueViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (obliqueLine < 0)
                if (obliqueViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = SB(Settings.ObliqueLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Oblique;
                    obliqueLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            if (obliqueLine >= 0)
                if (obliqueViews.Count == 0)
                {
                    LB.Page.MarkRemove(obliqueLine);
                    obliqueLine = -1;

                    PageView.Update();
                }
        }
    }
}
namespace A
{
    /// <summary>
    /// Forms controller for WFB marks that supports only dragging endpoints: no toolbar button, no
    /// preview, no properties window, and it refuses to create marks, so this controller never
    /// produces a WFB.
    /// </summary>
    class VFB : ImGearARTFormsPolyController
    {
        public override ImGearARTFormsToolbarButtonInfo ToolbarInfo
        {
            get { return null; }
        }

        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
        }

        /// <summary>
        /// Moves one endpoint to the pointer along the axes ResizeMode allows; does nothing for
        /// non-WFB marks or mode None. PointId 0 picks the start point, any other value the end
        /// point.
        /// </summary>
        public override void Resize(
          ImGearARTMark mark,
          ImGearPoint point,
          ImGearARTFormsMarkControllerData markControllerData)
        {
            WFB line = mark as WFB;
            if (line == null || line.ResizeMode == IGMprLineResizeMode.None)
            {
                return;
            }
            // Starting from the current coordinates keeps any axis ResizeMode doesn't allow.
            // Example: Horizontal only, start (10,20), pointer (30,50) gives start (30,20).
            int resPointX;
            int resPointY;
            if (markControllerData.PointId == 0)
            {
                resPointX = line.StartPoint.X;
                resPointY = line.StartPoint.Y;
            }
            else
            {
                resPointX = line.EndPoint.X;
                resPointY = line.EndPoint.Y;
            }
            if ((line.ResizeMode & IGMprLineResizeMode.Horizontal) != 0)
            {
                resPointX = point.X;
            }
            if ((line.ResizeMode & IGMprLineResizeMode.Vertical) != 0)
            {
                resPointY = point.Y;
            }
            // Assigning through the property setter rather than the field raises the property
            // change and sets CoordChanged.
            if (markControllerData.PointId == 0)
            {
                line.StartPoint = new ImGearPoint(resPointX, resPointY);
            }
            else
            {
                line.EndPoint = new ImGearPoint(resPointX, resPointY);
            }

        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return false;
        }

        public override System.Windows.Forms.Form GetPropertiesWindow(ImGearARTMark mark, ImGearPageView view)
        {
            return null;
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return null;
        }
    }
    /// <summary>
    /// A two-point line mark with color, view type and resize mode. Its saved form is the base
    /// UserDataAttributes dictionary, written by SavePropertiesToUserData and read back by the
    /// dictionary constructor; coordinate changes raise property-change notifications and set
    /// CoordChanged.
    /// </summary>
    class WFB : ImGearARTCustomMark
    {
        private ImGearPoint lineStart;
        private ImGearPoint lineEnd;

        private IImGearRGBQuad lineColor;

        private IGMprViewType viewType;
        private IGMprLineResizeMode resizeMode;
        /// <summary>
        /// Set by each endpoint setter and by any non-zero Move; nothing in this class clears it.
        /// </summary>
        private bool coordChanged;
        private int z1;
        private int z2;

        /// <summary>
        /// Rebuilds a mark from saved user data using the same CGB.B offsets as
        /// SavePropertiesToUserData, so each property reads back the value written for it. Enum
        /// values parse case-insensitively; a value that isn't a valid enum name or number makes
        /// Parse throw. Fields are assigned directly, so no property change is raised and
        /// CoordChanged stays false.
        /// </summary>
        public WFB(System.Collections.Generic.IDictionary<string, string> userData)
          : base(userData)
        {
            ViewType = (ImageGear.Dicom.Forms.IGMprViewType)System.Enum.Parse(typeof(IGMprViewType),
              base.UserDataAttributes[CGB.B(50)], true);
            ResizeMode = (ImageGear.Dicom.Forms.IGMprLineResizeMode)System.Enum.Parse(typeof(IGMprLineResizeMode),
              base.UserDataAttributes[CGB.B(67)], true);
            lineStart = new ImGearPoint(int.Parse(base.UserDataAttributes[CGB.B(88)]),
              int.Parse(base.UserDataAttributes[CGB.B(101)]));
            lineEnd = new ImGearPoint(int.Parse(base.UserDataAttributes[CGB.B(114)]),
              int.Parse(base.UserDataAttributes[CGB.B(123)]));

            // Each channel must parse as 0 to 255, or byte.Parse throws.
            byte red = byte.Parse(base.UserDataAttributes[CGB.B(132)]);
            byte green = byte.Parse(base.UserDataAttributes[CGB.B(149)]);
            byte blue = byte.Parse(base.UserDataAttributes[CGB.B(170)]);

            lineColor = new ImGearRGBQuad(red, green, blue);
        }

        /// <summary>
        /// Builds a new mark with no user data, copying the coordinates into new ImGearPoint
        /// values. Setting them through the properties raises change notifications and leaves
        /// CoordChanged true. ViewType starts as Oblique.
        /// </summary>
        public WFB(
          ImGearPoint startPoint,
          ImGearPoint endPoint,
          IImGearRGBQuad color,
          IGMprLineResizeMode resizeMode)
          : base((System.Collections.Generic.IDictionary<string, string>)null)
        {
            StartPoint = new ImGearPoint(startPoint.X, startPoint.Y);
            EndPoint = new ImGearPoint(endPoint.X, endPoint.Y);
            Color = color;
            ResizeMode = resizeMode;
            ViewType = IGMprViewType.Oblique;
        }

        public IGMprViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }
        public IGMprLineResizeMode ResizeMode
        {
            get { return resizeMode; }
            set { resizeMode = value; }
        }
        /// <summary>
        /// Reports the class name as the user type, so renaming the class changes this value.
        /// </summary>
        public override string UserType
        {
            get { return typeof(WFB).Name; }
        }

        public override ImGearRectangle Bounds
        {
            get { return new ImGearRectangle(StartPoint, EndPoint); }
        }

        public override ImGearARTSelectionType SelectionType
        {
            get { return ImGearARTSelectionType.PointList; }
        }

        /// <summary>
        /// Builds a new read-only list on each call, start point first and end point second; UFB
        /// converts these to draw the handles.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint>(new System.Collections.Generic.List<ImGearPoint>()
      {
        StartPoint,
        EndPoint
      });
            }
        }

        /// <summary>
        /// The setter raises the change named by CGB.B(1) and sets CoordChanged; EndPoint does the
        /// same with CGB.B(22), and Color raises CGB.B(39) without touching CoordChanged.
        /// </summary>
        public ImGearPoint StartPoint
        {
            get { return lineStart; }
            set
            {
                lineStart = value;
                base.OnPropertyChanged(CGB.B(1));
                CoordChanged = true;
            }
        }

        public ImGearPoint EndPoint
        {
            get { return lineEnd; }
            set
            {
                lineEnd = value;
                base.OnPropertyChanged(CGB.B(22));
                CoordChanged = true;
            }
        }

        public IImGearRGBQuad Color
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                base.OnPropertyChanged(CGB.B(39));
            }
        }

        internal bool CoordChanged
        {
            get { return coordChanged; }
            set { coordChanged = value; }
        }

        internal int Z1
        {
            get { return z1; }
            set { z1 = value; }
        }
        internal int Z2
        {
            get { return z2; }
            set { z2 = value; }
        }

        /// <summary>
        /// Shifts both endpoints on the fields, bypassing the setters, then raises both point
        /// notifications and sets CoordChanged; a zero offset raises nothing.
        /// </summary>
        public override void Move(int offsetX, int offsetY)
        {
            lineStart.Offset(offsetX, offsetY);
            lineEnd.Offset(offsetX, offsetY);

            if (offsetX != 0 || offsetY != 0)
            {
                base.OnPropertyChanged(CGB.B(1));
                base.OnPropertyChanged(CGB.B(22));
                CoordChanged = true;
            }
        }

        /// <summary>
        /// Writes each saved property as a string under its CGB.B key: view type and resize mode by
        /// enum name, then start X and Y, end X and Y, then red, green and blue. The dictionary
        /// constructor parses these same keys back.
        /// </summary>
        protected override void SavePropertiesToUserData()
        {
            base.UserDataAttributes[CGB.B(50)] = ViewType.ToString();
            base.UserDataAttributes[CGB.B(67)] = ResizeMode.ToString();
            base.UserDataAttributes[CGB.B(88)] = lineStart.X.ToString();
            base.UserDataAttributes[CGB.B(101)] = lineStart.Y.ToString();
            base.UserDataAttributes[CGB.B(114)] = lineEnd.X.ToString();
            base.UserDataAttributes[CGB.B(123)] = lineEnd.Y.ToString();

            base.UserDataAttributes[CGB.B(132)] = lineColor.Red.ToString();
            base.UserDataAttributes[CGB.B(149)] = lineColor.Green.ToString();
            base.UserDataAttributes[CGB.B(170)] = lineColor.Blue.ToString();
        }
    }
    /// <summary>
    /// Event arguments carrying one view type in Line.
    /// </summary>
    class XFB : System.EventArgs
    {
        private IGMprViewType line;
        internal XFB(IGMprViewType line)
        {
            Line = line;
        }
        internal IGMprViewType Line
        {
            get { return line; }
            set { line = value; }
        }
    }
    /// <summary>
    /// Supplies strings by byte offset from a single table. The static constructor runs once before
    /// B is first used; it decodes a Base64, UTF-8 resource name, opens that embedded resource from
    /// the executing assembly, passes the stream to BGB.H and keeps the result in A.
    /// </summary>
    class CGB
    {
        internal static readonly byte[] A;

        static CGB()
        {
            if (CGB.A == null)
            {
                string str = "SW1hZ2VHZWFyLkRpY29tLkZvcm1zSW1hZ2VHZWFyLkRpY29tLkZvcm1z";
                byte[] tmpBuf = Convert.FromBase64String(str);
                str = System.Text.Encoding.UTF8.GetString(tmpBuf, 0, tmpBuf.Length);
                System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(str);
                CGB.A = BGB.H(stream);
            }
        }

        /// <summary>
        /// Reads a length prefix at the given offset, then that many bytes as UTF-16 little-endian
        /// text. A first byte below 0x80 is the length itself; 10 in the top two bits gives a
        /// 14-bit length over two bytes, 11 a 30-bit length over four. Example: 0x81 0x02 gives
        /// (0x01 &lt;&lt; 8) | 0x02 = 258 bytes, 129 characters.
        /// </summary>
        internal static string B(int index)
        {
            int i = 0;
            if ((CGB.A[index] & 0x80) == 0x00)
            {
                i = (int)(CGB.A[index]);
                index = index + 1;
            }
            else if ((CGB.A[index] & 0x40) == 0x00)
            {
                i = (int)(CGB.A[index] & ~0x80) << 8;
                i |= (int)CGB.A[index + 1];
                index = index + 2;
            }
            else
            {
                i = (int)(CGB.A[index] & ~0xC0) << 24;
                i |= (int)(CGB.A[index + 1]) << 16;
                i |= (int)(CGB.A[index + 2]) << 8;
                i |= (int)(CGB.A[index + 3]);
                index = index + 4;
            }

            // A zero length yields the empty string without reading further.
            if (i < 1)
                return string.Empty;

            string res = System.Text.Encoding.Unicode.GetString(CGB.A, index, i);

            // Interning makes repeated lookups of the same entry return one shared string
            // instance.
            return string.Intern(res);
        }
    }
}
namespace ImageGear.Dicom.Forms
{
    /// <summary>
    /// Sagittal counterpart of the axial controller: it links coronal, axial and oblique view sets,
    /// each with at most one line mark indexed by its Line field (-1 when absent).
    /// </summary>
    public class ImGearMprSagittalController : ImGearMprController
    {
        private readonly A.AGB coronalViews = new A.AGB();

        private readonly A.AGB axialViews = new A.AGB();

        private readonly A.AGB obliqueViews = new A.AGB();

        private int coronalLine = -1;

        private int axialLine = -1;

        private int obliqueLine = -1;

        public ImGearMprSagittalController(ImageGear.Windows.Forms.ImGearPageView pageView)
            : base(pageView)
        {
            coronalViews.B += new A.AGB.ZFB(this.OnCoronalViewsChanged);
            axialViews.B += new A.AGB.ZFB(this.OnAxialViewsChanged);
            obliqueViews.B += new A.AGB.ZFB(this.OnObliqueViewsChanged);
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> CoronalViews
        {
            get { return coronalViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> AxialViews
        {
            get { return axialViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> ObliqueViews
        {
            get { return obliqueViews; }
        }

        protected override ImageGear.Formats.DICOM.ImGearMprViewType ControllerType
        {
            get { return ImageGear.Formats.DICOM.ImGearMprViewType.Sagittal; }
        }

        /// <summary>
        /// Same lookup as the axial controller's FB but over coronal, axial and oblique; Sagittal
        /// and unlisted types give null.
        /// </summary>
        internal override A.WFB FB(IGMprViewType viewType)
        {
            int lineIndex;

            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    lineIndex = coronalLine;
                    break;
                case IGMprViewType.Axial:
                    lineIndex = axialLine;
                    break;
                case IGMprViewType.Oblique:
                    lineIndex = obliqueLine;
                    break;
                default:
                    lineIndex = -1;
                    break;
            }

            if (lineIndex < 0)
            {
                return null;
            }

            return OB(lineIndex);
        }

        /// <summary>
        /// Collection for a linked view type, or null for Sagittal and any unlisted type.
        /// </summary>
        internal override System.Collections.Generic.ICollection<ImGearPageView> GB(IGMprViewType viewType)
        {
            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    return coronalViews;
                case IGMprViewType.Axial:
                    return axialViews;
                case IGMprViewType.Oblique:
                    return obliqueViews;
                default:
                    return null;
            }
        }

        /// <summary>
        /// For axial or coronal sources, pages run across the source image width; otherwise there
        /// is one page per source page. Example: 120 axial pages of 512 by 400 give 512 pages.
        /// </summary>
        protected internal override int CalculatePageCount()
        {
            ImageGear.Formats.DICOM.ImGearMprViewType imGearMprViewType;

            imGearMprViewType = PagesViewType;

            if (imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Axial ||
              imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Coronal)
            {
                return Pages[0].DIB.Width;
            }
            else
            {
                return Pages.Count;
            }
        }

        /// <summary>
        /// For axial or coronal sources, each page is the source height by the number of source
        /// pages, so 120 pages of 512 by 400 give 512 pages of 400 by 120. Otherwise the source
        /// page size stays. Both branches read Pages[0].
        /// </summary>
        protected internal override ImageGear.Core.IImGearSize CalculateInitialSize(out int pageCount)
        {
            ImageGear.Formats.DICOM.ImGearMprViewType imGearMprViewType;
            ImageGear.Core.ImGearSize size;

            imGearMprViewType = PagesViewType;

            if (imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Axial
              || imGearMprViewType == ImageGear.Formats.DICOM.ImGearMprViewType.Coronal)
            {
                pageCount = Pages[0].DIB.Width;
                size = new ImageGear.Core.ImGearSize();
                size.cX = Pages[0].DIB.Height;
                size.cY = Pages.Count;

                return size;

            }
            else
            {
                pageCount = Pages.Count;
                size = new ImageGear.Core.ImGearSize();
                size.cX = Pages[0].DIB.Width;
                size.cY = Pages[0].DIB.Height;

                return size;
            }
        }

        /// <summary>
        /// Coronal lines here are built with RB and the coronal line color; the create-then-remove
        /// order matches the other handlers.
        /// </summary>
        private void OnCoronalViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (coronalLine < 0)
                if (coronalViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = RB(Settings.CoronalLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Coronal;
                    coronalLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            if (coronalLine >= 0)
                if (coronalViews.Count == 0)
                {
                    LB.Page.MarkRemove(coronalLine);
                    coronalLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Axial set handler, built with QB and the axial line color.
        /// </summary>
        private void OnAxialViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (axialLine < 0)
                if (axialViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = QB(Settings.AxialLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Axial;
                    axialLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }
            if (axialLine >= 0)
                if (axialViews.Count == 0)
                {
                    LB.Page.MarkRemove(axialLine);
                    axialLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Oblique set handler, using SB and the oblique line color as in every controller.
        /// </summary>
        private void OnObliqueViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (obliqueLine < 0)
                if (obliqueViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = SB(Settings.ObliqueLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Oblique;
                    obliqueLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }
            if (obliqueLine >= 0)
                if (obliqueViews.Count == 0)
                {
                    LB.Page.MarkRemove(obliqueLine);
                    obliqueLine = -1;

                    PageView.Update();
                }
        }
    }
    /// <summary>
    /// Coronal counterpart linking axial, sagittal and oblique view sets; its size calculations use
    /// a switch because axial and sagittal sources are cut along different source dimensions.
    /// </summary>
    public class ImGearMprCoronalController : ImGearMprController
    {
        private readonly A.AGB axialViews = new A.AGB();
        private readonly A.AGB sagittalViews = new A.AGB();
        private readonly A.AGB obliqueViews = new A.AGB();

        private int axialLine = -1;

        private int sagittalLine = -1;

        private int obliqueLine = -1;

        public ImGearMprCoronalController(ImageGear.Windows.Forms.ImGearPageView pageView)
            : base(pageView)
        {
            axialViews.B += new A.AGB.ZFB(this.OnAxialViewsChanged);
            sagittalViews.B += new A.AGB.ZFB(this.OnSagittalViewsChanged);
            obliqueViews.B += new A.AGB.ZFB(this.OnObliqueViewsChanged);
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> AxialViews
        {
            get { return axialViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> SagittalViews
        {
            get { return sagittalViews; }
        }

        public System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView> ObliqueViews
        {
            get { return obliqueViews; }
        }

        protected override ImageGear.Formats.DICOM.ImGearMprViewType ControllerType
        {
            get { return ImageGear.Formats.DICOM.ImGearMprViewType.Coronal; }
        }

        /// <summary>
        /// Index lookup over axial, sagittal and oblique; Coronal and unlisted types, or an
        /// uncreated line, give null.
        /// </summary>
        internal override A.WFB FB(IGMprViewType viewType)
        {
            int lineIndex;

            switch (viewType)
            {
                case IGMprViewType.Axial:
                    lineIndex = axialLine;
                    break;
                case IGMprViewType.Sagittal:
                    lineIndex = sagittalLine;
                    break;
                case IGMprViewType.Oblique:
                    lineIndex = obliqueLine;
                    break;
                default:
                    lineIndex = -1;
                    break;
            }

            if (lineIndex < 0)
            {
                return null;
            }

            return OB(lineIndex);
        }

        /// <summary>
        /// Collection for a linked view type, or null for Coronal and any unlisted type.
        /// </summary>
        internal override System.Collections.Generic.ICollection<ImageGear.Windows.Forms.ImGearPageView>
          GB(IGMprViewType viewType)
        {
            switch (viewType)
            {
                case IGMprViewType.Axial:
                    return axialViews;
                case IGMprViewType.Sagittal:
                    return sagittalViews;
                case IGMprViewType.Oblique:
                    return obliqueViews;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Axial sources give one page per source image row (height), sagittal sources one per
        /// source column (width), and any other source one page per source page.
        /// </summary>
        protected internal override int CalculatePageCount()
        {
            switch (PagesViewType)
            {
                case ImageGear.Formats.DICOM.ImGearMprViewType.Axial:
                    return Pages[0].DIB.Height;

                case ImageGear.Formats.DICOM.ImGearMprViewType.Sagittal:
                    return Pages[0].DIB.Width;

                default:
                    return Pages.Count;
            }
        }

        /// <summary>
        /// Axial sources give pages of source width by source page count; sagittal sources give
        /// source height by source page count. Example: 60 sagittal pages of 300 by 250 give 300
        /// pages of 250 by 60. pageCount matches CalculatePageCount in each branch, and every
        /// branch reads Pages[0].
        /// </summary>
        protected internal override ImageGear.Core.IImGearSize CalculateInitialSize(out int pageCount)
        {
            ImageGear.Formats.DICOM.ImGearMprViewType imGearMprViewType;
            ImageGear.Core.ImGearSize size;

            imGearMprViewType = PagesViewType;

            switch (imGearMprViewType)
            {
                case ImageGear.Formats.DICOM.ImGearMprViewType.Axial:
                    pageCount = Pages[0].DIB.Height;
                    size = new ImageGear.Core.ImGearSize();
                    size.cX = Pages[0].DIB.Width;
                    size.cY = Pages.Count;

                    return size;

                case ImageGear.Formats.DICOM.ImGearMprViewType.Sagittal:
                    pageCount = Pages[0].DIB.Width;
                    size = new ImageGear.Core.ImGearSize();
                    size.cX = Pages[0].DIB.Height;
                    size.cY = Pages.Count;

                    return size;

                default:
                    pageCount = Pages.Count;
                    size = new ImageGear.Core.ImGearSize();
                    size.cX = Pages[0].DIB.Width;
                    size.cY = Pages[0].DIB.Height;

                    return size;
            }
        }

        /// <summary>
        /// Uses QB with the axial line color, as the sagittal controller does for its axial set.
        /// </summary>
        private void OnAxialViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (axialLine < 0)
                if (axialViews.Count > 0)
                {
                    A.WFB vw;

                    vw = QB(Settings.AxialLineColor);
                    vw.ViewType = IGMprViewType.Axial;
                    axialLine = PB(vw);

                    PageView.Update();
                }

            if (axialLine >= 0)
                if (axialViews.Count == 0)
                {
                    LB.Page.MarkRemove(axialLine);
                    axialLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Sagittal set handler using RB, matching the axial controller's sagittal handler.
        /// </summary>
        private void OnSagittalViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (sagittalLine < 0)
                if (sagittalViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = RB(Settings.SagittalLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Sagittal;
                    sagittalLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            if (sagittalLine >= 0)
                if (sagittalViews.Count == 0)
                {
                    LB.Page.MarkRemove(sagittalLine);
                    sagittalLine = -1;

                    PageView.Update();
                }
        }

        /// <summary>
        /// Oblique set handler using SB; removal resets obliqueLine to -1 like the others.
        /// </summary>
        private void OnObliqueViewsChanged(Object sender, System.EventArgs e)
        {
            if (PageView.Page == null)
                return;

            if (obliqueLine < 0)
                if (obliqueViews.Count > 0)
                {
                    A.WFB imGearARTCustomMark;

                    imGearARTCustomMark = SB(Settings.ObliqueLineColor);
                    imGearARTCustomMark.ViewType = IGMprViewType.Oblique;
                    obliqueLine = PB(imGearARTCustomMark);

                    PageView.Update();
                }

            if (obliqueLine >= 0)
                if (obliqueViews.Count == 0)
                {
                    LB.Page.MarkRemove(obliqueLine);
                    obliqueLine = -1;

                    PageView.Update();
                }
        }
    }
}
