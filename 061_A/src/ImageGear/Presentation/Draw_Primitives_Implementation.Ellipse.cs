/*
 * Renders an ellipse mark as a WPF Ellipse and tests whether a point falls inside that mark. The
 * renderer converts the mark's logical bounds to device units, then places and sizes the shape,
 * and one opacity value feeds both the fill and the border color. The hit tester works on the
 * mark's integer X, Y, Width and Height, widens them by half the border width, and applies the
 * ellipse equation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ART = ImageGear.ART;
using Core = ImageGear.Core;

namespace ImageGear.Presentation
{
    internal class ImGearARTEllipsePresentationImpl :
        MarkShapeRenderer<ART.ImGearARTEllipse, object>
    {
        public ImGearARTEllipsePresentationImpl(ART.ImGearARTEllipse mark, DisplayDrawARTContext context, DrawGearContext paint)
            : base(mark, context, paint) { }

        /// <summary>
        /// Appends exactly one Ellipse to elements and returns null. Mark, Converter and
        /// SetDashPattern are not declared in this class, so they come from the base renderer.
        /// </summary>
        protected override object OnDrawDisplay(IList<UIElement> elements)
        {
            Ellipse ellipse = new Ellipse();

            // After this conversion, Left, Top, Width and Height are already in device units, so
            // no further scaling is applied below.
            Core.IImGearRectangle rect = Converter.ToDeviceRect(((ART.ImGearARTMark)Mark).Bounds);

            // Canvas.SetLeft and SetTop take effect only when the Ellipse ends up in a Canvas
            // parent.
            Canvas.SetLeft(ellipse, rect.Left);
            Canvas.SetTop(ellipse, rect.Top);

            ellipse.Width = rect.Width;
            ellipse.Height = rect.Height;

            // Highlighter marks use full opacity (255) whatever their Opacity is. The same value
            // is used for both the fill and the border.
            int opacity = Mark.IsHighlighter ? 255 : Mark.Opacity;

            Color color = Routine.TightLoop.ToColor(opacity, Mark.FillColor);
            ellipse.Fill = new SolidColorBrush(color);

            // Without a border the stroke stays transparent, so only the fill shows.
            Color bcolor = Colors.Transparent;

            if (Mark != null)
            {
                if (Mark.Border != null)
                {
                    bcolor = Routine.TightLoop.ToColor(opacity, Mark.Border.Color);
                    ellipse.StrokeThickness = Converter.ToDeviceInt32(Mark.Border.Width);
                    SetDashPattern(ellipse.StrokeDashArray,Mark.Border.Style);
                }
            }

            ellipse.Stroke = new SolidColorBrush(bcolor);

            elements.Add(ellipse);
            
            return null;
        }
    }

    internal class ImGearARTEllipseImpl
    {
        private Core.ImGearDoublePoint _point;
        private ART.ImGearARTEllipse _mark;
        private DrawARTContext _context;
        private DrawGearContext _drawContext;

        public ImGearARTEllipseImpl
        (
            Core.ImGearDoublePoint point, ART.ImGearARTEllipse mark,
            DrawARTContext context, DrawGearContext paint
        )
        {
            _point = point;
            _mark = mark;
            _context = context;
            _drawContext = paint;
        }

        /// <summary>
        /// Returns Hit when the point lies inside or on the ellipse inscribed in the mark
        /// rectangle, widened by half the border width on each side. Example: X=0, Y=0, Width=100,
        /// Height=50 and border width 10 give left=-5, right=105, top=-5, bottom=55, so cx=50,
        /// cy=25, rx=55, ry=30. The point (50,50) then gives 0 + (25/30)^2 ≈ 0.69, which is at most
        /// 1, so it is a Hit.
        /// </summary>
        public ART.ImGearARTMarkHitTest OnHitTest() 
        {
            Point point = Routine.TightLoop.ToPoint(this._point);
            int left = this._mark.X;
            int top = this._mark.Y;
            int right = this._mark.X + this._mark.Width;
            int bottom = this._mark.Y + this._mark.Height;

            if (this._mark.Border != null)
            {
                // Border.Width / 2 is integer division, so an odd width such as 5 widens each side
                // by 2.
                left -= this._mark.Border.Width / 2;
                top -= this._mark.Border.Width / 2;
                right += this._mark.Border.Width / 2;
                bottom += this._mark.Border.Width / 2;
            }

            // These values are integers, so odd spans lose half a unit. For example, left=0 and
            // right=101 give cx=50 and rx=50.
            int cx = (left + right) / 2;
            int cy = (top + bottom) / 2;
            int rx = (right - left) / 2;
            int ry = (bottom - top) / 2;

            // point.X is a double, so these divisions are done in floating point even though cx
            // and rx are int.
            if (Math.Pow((point.X - cx) / rx, 2) + Math.Pow((point.Y - cy) / ry, 2) <= 1.0)
            {
                return ART.ImGearARTMarkHitTest.Hit;
            }

            return ART.ImGearARTMarkHitTest.Miss;
        }
    }

}
