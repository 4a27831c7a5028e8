using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using A;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// A tool of the annotator base (AnnotatorBase): it gets the mouse in view coordinates and is told when it is
    /// replaced (OnExit). Annotator is the annotator view, Image the image page it shows.
    /// </summary>
    internal abstract class AnnotatorState
    {
        protected AnnotatorBase m_Annotator;

        protected AnnotatorState(AnnotatorBase annotator)
        {
            m_Annotator = annotator;
        }

        internal AnnotatorView Annotator
        {
            get { return m_Annotator != null ? m_Annotator.ImGearAnnotator : null; }
        }

        internal ImGearPage Image
        {
            get { return Annotator != null ? Annotator.MF : null; }
        }

        internal virtual void OnMouseDown(double x, double y)
        {
        }

        internal virtual void OnMouseMove(double x, double y)
        {
        }

        internal virtual void OnMouseUp(double x, double y)
        {
        }

        internal virtual void OnExit()
        {
        }
    }

    /// <summary>
    /// A tool that follows a drag over a page of marks: OnMove gets the point the drag started at and the current one,
    /// OnEnd the same at the end of the drag. The points are in view coordinates; getPointsArrayScaledBasedOnDisplayZoom
    /// gives them in image coordinates, and InteractionLimiter keeps them on the image.
    /// </summary>
    internal abstract class AnnotatorStateBase : AnnotatorState
    {
        protected ImGearARTPage m_Page;
        private ImGearPoint dragStart;
        private bool dragging;

        protected AnnotatorStateBase(AnnotatorBase annotator, ImGearARTPage page)
            : base(annotator)
        {
            m_Page = page;
            if (Annotator != null)
            {
                InteractionLimiter = new ImageAreaLimiter(Annotator.Manager, page);
            }
        }

        protected ImageAreaLimiter InteractionLimiter { get; private set; }

        public virtual void OnMove(ImGearPoint[] points, bool pIsCursorOverCanvas)
        {
        }

        public virtual void OnEnd(ImGearPoint[] points, bool pIsCursorOverCanvas)
        {
        }

        internal override void OnMouseDown(double x, double y)
        {
            dragStart = new ImGearPoint((int)x, (int)y);
            dragging = true;
        }

        internal override void OnMouseMove(double x, double y)
        {
            if (dragging)
            {
                OnMove(new ImGearPoint[] { dragStart, new ImGearPoint((int)x, (int)y) }, IsOverCanvas(x, y));
            }
        }

        internal override void OnMouseUp(double x, double y)
        {
            if (dragging)
            {
                dragging = false;
                OnEnd(new ImGearPoint[] { dragStart, new ImGearPoint((int)x, (int)y) }, IsOverCanvas(x, y));
            }
        }

        private bool IsOverCanvas(double x, double y)
        {
            AnnotatorView view = Annotator;
            return view != null && x >= 0 && y >= 0 && x < view.ActualWidth && y < view.ActualHeight;
        }

        /// <summary>The view points in image coordinates.</summary>
        protected ImGearPoint[] getPointsArrayScaledBasedOnDisplayZoom(ImGearPoint[] points)
        {
            ImGearPoint[] imagePoints = new ImGearPoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                imagePoints[i] = new ImGearPoint(points[i].X, points[i].Y);
            }
            AnnotatorView view = Annotator;
            if (view != null && view.NF != null)
            {
                view.NF.ConvertCoordinates((IImGearScrollableView)view, ImGearCoordConvModes.DEVICE_TO_IMAGE, imagePoints);
            }
            return imagePoints;
        }
    }

    /// <summary>
    /// A state of the annotator base that hands the mouse to one of the annotator's tools (an AnnotationTool state): a press to J,
    /// a move to L while the left button is held and to I otherwise, a release to K.
    /// </summary>
    internal abstract class AnnotatorToolState : AnnotatorState
    {
        protected AnnotationTool m_Tool;

        protected AnnotatorToolState(AnnotatorBase annotator)
            : base(annotator)
        {
        }

        internal override void OnMouseDown(double x, double y)
        {
            if (m_Tool != null)
                m_Tool.J(x, y);
        }

        internal override void OnMouseMove(double x, double y)
        {
            if (m_Tool == null)
                return;
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                m_Tool.L(x, y);
            else
                m_Tool.I(x, y);
        }

        internal override void OnMouseUp(double x, double y)
        {
            if (m_Tool != null)
                m_Tool.K(x, y);
        }
    }

    /// <summary>The default state: the annotator's mark tool (MarkEditingTool) creates marks of the chosen type and edits marks.</summary>
    internal class AnnotatorDefaultState : AnnotatorToolState
    {
        internal AnnotatorDefaultState(AnnotatorBase annotator, bool cancelEditing)
            : base(annotator)
        {
            if (Annotator != null)
            {
                m_Tool = new MarkEditingTool(Annotator.Manager, cancelEditing);
            }
        }

        /// <summary>Drops the mark being drawn.</summary>
        internal void cancelDrawing()
        {
            MarkEditingTool tool = m_Tool as MarkEditingTool;
            if (tool != null)
            {
                tool.CB();
            }
        }
    }

    /// <summary>The mark selection state: the mark tool with no mark type chosen, so clicks select and edit marks.</summary>
    internal class AnnotatorMarkSelectState : AnnotatorToolState
    {
        internal AnnotatorMarkSelectState(AnnotatorBase annotator)
            : base(annotator)
        {
            if (Annotator != null)
            {
                Annotator.DH = ImGearARTMarkType.SELECT;
                m_Tool = new MarkEditingTool(Annotator.Manager, false);
            }
        }
    }

    /// <summary>The view state: marks are not edited; a click opens or closes a popup text (PopupTextTool).</summary>
    internal class AnnotatorScrollSelectState : AnnotatorToolState
    {
        internal AnnotatorScrollSelectState(AnnotatorBase annotator)
            : base(annotator)
        {
            if (Annotator != null)
            {
                m_Tool = new PopupTextTool(Annotator.Manager);
            }
        }
    }
}
