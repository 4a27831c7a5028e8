using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Line helper of the renderers (the ruler's and poly-ruler's dash segments).
    /// </summary>
    internal static class LineShapeHelper
    {
        /// <summary>
        /// Creates a WPF line between device points. A width of 1 becomes 0.5, and a null colour
        /// leaves it with no stroke.
        /// </summary>
        public static Line K(IImGearPoint p1, IImGearPoint p2, int lineWidth, int lineColorOpacity, IImGearRGBQuad lineColor)
        {
            Line line = new Line();
            line.X1 = p1.X;
            line.Y1 = p1.Y;
            line.X2 = p2.X;
            line.Y2 = p2.Y;
            line.StrokeThickness = lineWidth == 1 ? 0.5 : lineWidth;
            if (lineColor != null)
                line.Stroke = new SolidColorBrush(GeometryHelper.ToColor(lineColorOpacity, lineColor));
            return line;
        }
    }
}
