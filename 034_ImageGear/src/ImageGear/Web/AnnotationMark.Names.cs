namespace ImageGear.Web
{
    using System.Collections;
    using System.Drawing;
    using System.Text;
    using ImageGear.ART.XML;

    /// <summary>
    /// The mark classes were written against this base in several naming passes (PolygonMark and PolyLineMark:
    /// m_borderColor, SetBoundsData, GetBorderData...; EllipseMark and LineMark: BorderColor, SetBounds,
    /// GetMarkBorderXML...; RectangleMark: m_lineColor, GetBorderXML, VerifyGeometry...; TextMark: Visibility,
    /// SetMarkLocationrs, SetPrimiProperties...). Each name below is the base member it stands for.
    /// </summary>
    public partial class AnnotationMark
    {
        // visibility: V
        internal bool m_visible { get { return V; } set { V = value; } }
        internal bool Visible { get { return V; } set { V = value; } }
        internal bool Visibility { get { return V; } set { V = value; } }

        // opacity: O
        internal double m_opacity { get { return O; } set { O = value; } }
        internal double Opacity { get { return O; } set { O = value; } }
        internal double _markeropacity { get { return O; } set { O = value; } }

        // line or border colour, style and width: Lc, Ls, Lw
        internal string m_borderColor { get { return Lc; } set { Lc = value; } }
        internal string m_lineColor { get { return Lc; } set { Lc = value; } }
        internal string BorderColor { get { return Lc; } set { Lc = value; } }
        internal PenStyle m_borderStyle { get { return Ls; } set { Ls = value; } }
        internal PenStyle m_lineStyle { get { return Ls; } set { Ls = value; } }
        internal PenStyle BorderStyle { get { return Ls; } set { Ls = value; } }
        internal double m_borderWidth { get { return Lw; } set { Lw = value; } }
        internal double m_lineWidth { get { return Lw; } set { Lw = value; } }
        internal double BorderWidth { get { return Lw; } set { Lw = value; } }

        // bounding rectangle: R
        internal RectangleF m_boundingRectangle { get { return R; } set { R = value; } }
        internal RectangleF Bounds { get { return R; } set { R = value; } }
        internal RectangleF Orgn { get { return R; } set { R = value; } }

        // mark identifier: Mi
        internal string m_id { get { return Mi; } set { Mi = value; } }
        internal string MarkName { get { return Mi; } set { Mi = value; } }

        // the mark's tag (its user data): PB
        internal object m_userdata { get { return PB; } set { PB = value; } }
        internal object UserData { get { return PB; } set { PB = value; } }
        internal object _markerobject { get { return PB; } set { PB = value; } }

        // bounds from x, y, width, height: VB
        internal void SetBounds(int x, int y, int width, int height) { VB(x, y, width, height); }
        internal void SetBoundsData(int x, int y, int width, int height) { VB(x, y, width, height); }
        internal void SetMarkLocationrs(int x, int y, int width, int height) { VB(x, y, width, height); }

        // the shared values of a request's mark: WB
        internal void SetBasicDataFromList(SortedList values) { WB(values); }
        internal void SetBoundingRectangle(SortedList values) { WB(values); }
        internal void VerifyGeometry(SortedList values) { WB(values); }
        internal void SetPrimiProperties(SortedList values) { WB(values); }

        // the points of a request's mark: XB
        internal void SetDataFromPointsList(SortedList values, out PointF[] points) { XB(values, out points); }
        internal void SetLinePoints(SortedList values, out PointF[] points) { XB(values, out points); }

        // the points written to a request string: YB
        internal void FillPointData(ref StringBuilder builder, PointF[] points) { YB(ref builder, points); }
        internal void InternalAppendStringValuePoints(ref StringBuilder builder, PointF[] points) { YB(ref builder, points); }

        // the XML line of the border: ZB
        internal ImGearARTXMLline GetBorderData() { return ZB(); }
        internal ImGearARTXMLline GetBorder() { return ZB(); }
        internal ImGearARTXMLline GetBorderXML() { return ZB(); }
        internal ImGearARTXMLline GetMarkBorderXML() { return ZB(); }

        // the XML rectangle of the bounds: AC
        internal ImGearARTXMLrect GetBoundsData() { return AC(); }
        internal ImGearARTXMLrect GetBounds() { return AC(); }
        internal ImGearARTXMLrect GetXMLBounds() { return AC(); }
    }
}
