using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// Mark editor of a curve mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class CurveEA : ClickHandlerMGR
    {
        public CurveEA(EAHandlerMGR manager, ImGearARTCurve mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTCurve Mark
        {
            get { return (ImGearARTCurve)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a ellipse mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class EllipseEA : ClickHandlerMGR
    {
        public EllipseEA(EAHandlerMGR manager, ImGearARTEllipse mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTEllipse Mark
        {
            get { return (ImGearARTEllipse)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Border = WithStyle(Mark.Border, value);
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a rectangle mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class RectangleEA : ClickHandlerMGR
    {
        public RectangleEA(EAHandlerMGR manager, ImGearARTRectangle mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTRectangle Mark
        {
            get { return (ImGearARTRectangle)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Border = WithStyle(Mark.Border, value);
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a polygon mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class PolygonEA : ClickHandlerMGR
    {
        public PolygonEA(EAHandlerMGR manager, ImGearARTPolygon mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTPolygon Mark
        {
            get { return (ImGearARTPolygon)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Border = WithStyle(Mark.Border, value);
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a image mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class ImageEA : ClickHandlerMGR
    {
        public ImageEA(EAHandlerMGR manager, ImGearARTImage mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTImage Mark
        {
            get { return (ImGearARTImage)base.Mark; }
        }

        public override ImGearOrientationModes MarkOrientation
        {
            set
            {
                Mark.Orientation = value;
                Changed();
            }
        }

        public override ImGearFitModes MarkImageFitMode
        {
            set
            {
                Mark.FitMode = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a line mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class LineEA : ClickHandlerMGR
    {
        public LineEA(EAHandlerMGR manager, ImGearARTLine mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTLine Mark
        {
            get { return (ImGearARTLine)base.Mark; }
        }

        public override ImGearARTLineHeadType MarkStartHeadType
        {
            set
            {
                Mark.StartHeadType = value;
                Changed();
            }
        }

        public override ImGearARTLineHeadType MarkEndHeadType
        {
            set
            {
                Mark.EndHeadType = value;
                Changed();
            }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a polyline mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class PolylineEA : ClickHandlerMGR
    {
        public PolylineEA(EAHandlerMGR manager, ImGearARTPolyline mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTPolyline Mark
        {
            get { return (ImGearARTPolyline)base.Mark; }
        }

        public override ImGearARTLineHeadType MarkStartHeadType
        {
            set
            {
                Mark.StartHeadType = value;
                Changed();
            }
        }

        public override ImGearARTLineHeadType MarkEndHeadType
        {
            set
            {
                Mark.EndHeadType = value;
                Changed();
            }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }

        public override bool MarkClosed
        {
            set
            {
                Mark.IsClosed = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a ruler mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class RulerEA : ClickHandlerMGR
    {
        public RulerEA(EAHandlerMGR manager, ImGearARTRuler mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTRuler Mark
        {
            get { return (ImGearARTRuler)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }

        public override int MarkPrecision
        {
            set
            {
                Mark.Precision = value;
                Changed();
            }
        }

        public override int MarkStartLength
        {
            set
            {
                Mark.StartLineLength = value;
                Changed();
            }
        }

        public override int MarkEndLength
        {
            set
            {
                Mark.EndLineLength = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a polyruler mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class PolyRulerEA : ClickHandlerMGR
    {
        public PolyRulerEA(EAHandlerMGR manager, ImGearARTPolyRuler mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTPolyRuler Mark
        {
            get { return (ImGearARTPolyRuler)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }

        public override int MarkPrecision
        {
            set
            {
                Mark.Precision = value;
                Changed();
            }
        }

        public override int MarkStartLength
        {
            set
            {
                Mark.StartLineLength = value;
                Changed();
            }
        }

        public override int MarkEndLength
        {
            set
            {
                Mark.EndLineLength = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a protractor mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class ProtractorEA : ClickHandlerMGR
    {
        public ProtractorEA(EAHandlerMGR manager, ImGearARTProtractor mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTProtractor Mark
        {
            get { return (ImGearARTProtractor)base.Mark; }
        }

        public override ImGearARTPenStyle MarkPenStyle
        {
            set
            {
                Mark.Style = value;
                Changed();
            }
        }

        public override int MarkPrecision
        {
            set
            {
                Mark.Precision = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a text mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class TextEA : ClickHandlerMGR
    {
        public TextEA(EAHandlerMGR manager, ImGearARTText mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTText Mark
        {
            get { return (ImGearARTText)base.Mark; }
        }

        public override ImGearOrientationModes MarkOrientation
        {
            set
            {
                Mark.Orientation = value;
                Changed();
            }
        }

        public override bool MarkTextBorderShading
        {
            set
            {
                Mark.BorderShading = value;
                Changed();
            }
        }

        public override ImGearARTPinAlignment MarkPinAlignment
        {
            set
            {
                Mark.Pin.Alignment = value;
                Changed();
            }
        }
    }

    /// <summary>
    /// Mark editor of a popuptext mark: applies the menu's commands for the properties it has.
    /// </summary>
    internal class PopupTextEA : ClickHandlerMGR
    {
        public PopupTextEA(EAHandlerMGR manager, ImGearARTPopupText mark)
            : base(manager, mark)
        {
        }

        public new ImGearARTPopupText Mark
        {
            get { return (ImGearARTPopupText)base.Mark; }
        }

        public override ImGearOrientationModes MarkOrientation
        {
            set
            {
                Mark.Orientation = value;
                Changed();
            }
        }
    }
}
