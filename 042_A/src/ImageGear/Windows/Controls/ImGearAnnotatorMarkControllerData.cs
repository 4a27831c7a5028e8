/*
 * State passed between the annotator and a mark controller while a mark is edited. Controllers
 * read it and write to it, for example the grabbed handle in PointId and the cursor to show. The
 * constructor takes the view and display from the controller and fills in defaults.
 */
using System.Windows.Input;

using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    // State shared between the annotator and a mark controller while a mark is edited.
    public class ImGearAnnotatorMarkControllerData
    {
        private IImGearScrollableView view;
        private IImGearPageDisplay display;
        private ImGearResizeType resizeType;
        private int pointId;
        private double clickPrecision;
        private Cursor cursor;
        private ImGearRectangle initialMarkRectangle;
        private ImGearPoint initialOppositePoint;
        private bool isHoldingShift;
        private bool isHoldingCtrl;
        private object customData;

        internal ImGearAnnotatorMarkControllerData(ImGearAnnotatorMarkController controller)
        {
            // The controller's Annotator is used as the view, so its annotator must be set before
            // this data is created.
            View = controller.Annotator;
            this.Display = controller.PageDisplay;
            ResizeType = ImGearResizeType.Point;
            // -1 means no handle is grabbed, the same value the poly base's ManageCursor resets
            // to.
            PointId = -1;
            // With 2, UpdateCursor's hit box reaches 2 device units on each side of a handle.
            ClickPrecision = 2d;
            Cursor = Cursors.Arrow;
        }

        public IImGearScrollableView View
        {
            get { return view; }
            set { view = value; }
        }

        public IImGearPageDisplay Display
        {
            get { return display; }
            set { display = value; }
        }

        public ImGearResizeType ResizeType
        {
            get { return resizeType; }
            set { resizeType = value; }
        }

        public int PointId
        {
            get { return pointId; }
            set { pointId = value; }
        }

        public double ClickPrecision
        {
            get { return clickPrecision; }
            set { clickPrecision = value; }
        }

        /// <summary>
        /// UpdateCursor writes Hand here on a hit, and the poly base's ManageCursor first sets
        /// SizeAll.
        /// </summary>
        public Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

        public ImGearRectangle InitialMarkRectangle
        {
            get { return initialMarkRectangle; }
            set { initialMarkRectangle = value; }
        }

        public ImGearPoint InitialOppositePoint
        {
            get { return initialOppositePoint; }
            set { initialOppositePoint = value; }
        }

        public bool IsHoldingShift
        {
            get { return isHoldingShift; }
            set { isHoldingShift = value; }
        }

        public bool IsHoldingCtrl
        {
            get { return isHoldingCtrl; }
            set { isHoldingCtrl = value; }
        }

        public object CustomData
        {
            get { return customData; }
            set { customData = value; }
        }
    }
}
