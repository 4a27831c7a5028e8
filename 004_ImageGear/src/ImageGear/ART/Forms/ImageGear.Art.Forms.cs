/*
 * Supplies the Windows Forms side of annotation mark handling. An abstract controller type defines
 * the hooks an annotator calls to test, preview, create and resize marks, plus the dialog it shows
 * for a mark. Controllers can be registered per user type string in a static table. A poly
 * controller implements these hooks for multi-point marks: hit-testing their selection points,
 * drawing a polyline preview and deciding when the shape should be closed. Two small data types
 * carry the annotator, drawing surface, cursor state and caller data into those hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.Core;
using System.Drawing;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Formats.Vector;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Base for mark controllers; every hook defaults to doing nothing, refusing creation or
    /// returning null, so subclasses override only what they support.
    /// </summary>
    public abstract class ImGearARTFormsMarkController
    {
        protected ImGearARTFormsMarkController()
        {
        }

        public virtual ImGearARTFormsToolbarButtonInfo ToolbarInfo
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Shared by all instances and keyed by user type; writes in RegisterCustomController
        /// happen under a lock on this dictionary.
        /// </summary>
        static Dictionary<string, ImGearARTFormsMarkController> s_customControllers = new Dictionary<string, ImGearARTFormsMarkController>();

        internal static IDictionary<string, ImGearARTFormsMarkController> CustomControllers
        {
            get
            {
                return ImGearARTFormsMarkController.s_customControllers;
            }
        }

        /// <summary>
        /// Alpha 0x7f (127 of 255) makes the gray preview roughly half transparent over the page.
        /// </summary>
        internal static Color PreviewColor
        {
            get
            {
                return Color.FromArgb(0x7f, Color.Gray);
            }
        }

        /// <summary>
        /// A second registration under a userType that already has a controller raises a
        /// ResourceAlreadyInUse error instead of replacing it; a null userType passes the check and
        /// is rejected by Dictionary.Add with an ArgumentNullException.
        /// </summary>
        public static void RegisterCustomController(string userType, ImGearARTFormsMarkController controller)
        {
            lock (ImGearARTFormsMarkController.s_customControllers)
            {
                if (GetCustomController(userType) != null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ResourceAlreadyInUse, global::A.EG.B(12605));
                }

                s_customControllers.Add(userType, controller);
            }
        }

        /// <summary>
        /// A null or unregistered userType yields null rather than throwing.
        /// </summary>
        public static ImGearARTFormsMarkController GetCustomController(string userType)
        {
            if (userType == null)
            {
                return null;
            }

            if (ImGearARTFormsMarkController.s_customControllers.ContainsKey(userType))
            {
                return ImGearARTFormsMarkController.s_customControllers[userType];
            }

            return null;
        }

        public virtual bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return false;
        }

        public virtual void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
        }

        public virtual void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
        }

        public virtual void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
        {
        }

        /// <summary>
        /// Point marks get no properties window; every other mark type gets a property dialog bound
        /// to the given view.
        /// </summary>
        public virtual Form GetPropertiesWindow(ImGearARTMark mark, ImGearPageView view)
        {
            if (mark.Type != ImGearARTMarkType.Point)
            {
                return new ImGearARTPropertyDialog(view, mark);
            }
            else
            {
                return null;
            }
        }

        public virtual ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return null;
        }

        /// <summary>
        /// Builds a new ImGearPoint from each input point and returns them as an array, so callers
        /// can index the sequence and read its Length.
        /// </summary>
        internal static ImGearPoint[] CreatePoints(IEnumerable<ImGearPoint> points)
        {
            List<ImGearPoint> result = new List<ImGearPoint>();

            foreach(ImGearPoint point in points)
            {
                result.Add(new ImGearPoint(point));
            }

            return result.ToArray();
        }

        // the names the mark controllers call CreatePoints and PreviewColor by
        internal static ImGearPoint[] E(IEnumerable<ImGearPoint> points) { return CreatePoints(points); }

        /// <summary>
        /// Same result as CreatePoints, under another name.
        /// </summary>
        internal static ImGearPoint[] GetPoints(IEnumerable<ImGearPoint> points) { return CreatePoints(points); }

        /// <summary>
        /// Same colour as PreviewColor.
        /// </summary>
        internal static Color D { get { return PreviewColor; } }

        /// <summary>
        /// Folds orientations together in order: page with display, then that result with the page
        /// view's own page, which falls back to TOP_LEFT when the view has no page.
        /// </summary>
        internal static ImGearOrientationModes GetCombinedOrientation(ImGearARTFormsMarkControllerData markControllerData)
        {
            ImGearOrientation combinedOrientation = ImGearOrientation.Combine(markControllerData.Annotator.Page.Orientation,
                markControllerData.Annotator.PageView.Display.Orientation);
            IImGearOrientation pageOrientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);

            if (markControllerData.Annotator.PageView.Page != null)
            {
                pageOrientation = markControllerData.Annotator.PageView.Page.Orientation;
            }

            return (ImGearOrientation.Combine(combinedOrientation, pageOrientation)).Value;
        }

        internal virtual void FinalizeBounds(ImGearARTMark mark)
        {
        }

        /// <summary>
        /// Hit test for one mark point: builds a square of half-width ClickPrecision around it in
        /// image coordinates, converts it to device coordinates and checks whether the mouse lies
        /// inside; on a hit it also sets the resize type and a hand cursor.
        /// </summary>
        protected static bool UpdateCursor(ImGearPoint point, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
        {
            // With point (100,50) and ClickPrecision 2 the corners are (98,48), (98,52), (102,48)
            // and (102,52).
            ImGearPoint[] points =
            {
                new ImGearPoint(point.X - markControllerData.ClickPrecision, point.Y - markControllerData.ClickPrecision),
                new ImGearPoint(point.X - markControllerData.ClickPrecision, point.Y + markControllerData.ClickPrecision),
                new ImGearPoint(point.X + markControllerData.ClickPrecision, point.Y - markControllerData.ClickPrecision),
                new ImGearPoint(point.X + markControllerData.ClickPrecision, point.Y + markControllerData.ClickPrecision)
            };

            // Conversion needs a Graphics from the view; it is disposed as soon as the points are
            // converted.
            using (Graphics graphics = markControllerData.Annotator.PageView.CreateGraphics())
                markControllerData.Annotator.Page.ConvertCoordinates((IImGearScrollableView)markControllerData.Annotator.PageView,
                    markControllerData.Annotator.PageView.Display, graphics, ImGearCoordConvModes.IMAGE_TO_DEVICE, points);
            IComparer comparer = new NameComparer();
            // Sorting lets the bounds test below use points[0] as the low corner and points[3] as
            // the high corner.
            Array.Sort(points, comparer);

            // Bounds are inclusive, so a mouse exactly on the square's edge counts as a hit.
            if (mousePoint.X >= points[0].X && mousePoint.X <= points[3].X &&
                mousePoint.Y >= points[0].Y && mousePoint.Y <= points[3].Y)
            {
                markControllerData.ResizeType = ImGearARTFormsResizeType.Point;
                markControllerData.Cursor = Cursors.Hand;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Per-interaction state passed to ManageCursor and Resize; controllers write ResizeType,
    /// PointId and Cursor here for the annotator to read back.
    /// </summary>
    public class ImGearARTFormsMarkControllerData
    {
        ImGearARTForms m_annotator;
        ImGearARTFormsResizeType m_resizeType;
        int m_pointId;
        int m_clickPrecision;
        Cursor m_cursor;
        object m_customData;

        /// <summary>
        /// Defaults: resize by point, no point selected (-1), a 2-unit click square half-width and
        /// the arrow cursor.
        /// </summary>
        internal ImGearARTFormsMarkControllerData(ImGearARTForms annotator, object customData)
        {
            this.ResizeType = ImGearARTFormsResizeType.Point;
            this.PointId = -1;
            this.ClickPrecision = 2;
            this.Cursor = Cursors.Arrow;

            this.Annotator = annotator;
            this.CustomData = customData;
        }

        public ImGearARTForms Annotator
        {
            get
            {
                return m_annotator;
            }

            private set
            {
                m_annotator = value;
            }
        }
        public ImGearARTFormsResizeType ResizeType
        {
            get
            {
                return m_resizeType;
            }

            set
            {
                m_resizeType = value;
            }
        }
        public int PointId
        {
            get
            {
                return m_pointId;
            }

            set
            {
                m_pointId = value;
            }
        }

        /// <summary>
        /// Half-width of the hit square UpdateCursor builds around each point, in image units
        /// before conversion to device coordinates.
        /// </summary>
        public int ClickPrecision
        {
            get
            {
                return m_clickPrecision;
            }

            set
            {
                m_clickPrecision = value;
            }
        }

        public Cursor Cursor
        {
            get
            {
                return m_cursor;
            }

            set
            {
                m_cursor = value;
            }
        }

        public object CustomData
        {
            get
            {
                return m_customData;
            }

            set
            {
                m_customData = value;
            }
        }
    }


    /// <summary>
    /// Controller base for marks made of many points, finished by a double click.
    /// </summary>
    public abstract class ImGearARTFormsPolyController : ImGearARTFormsMarkController
    {
        protected ImGearARTFormsPolyController()
        {
        }

        /// <summary>
        /// The mark must be an ImGearARTSelection or the cast throws; the first selection point hit
        /// wins and its index is stored in PointId, and with no hit PointId and the cursor are left
        /// as they were.
        /// </summary>
        public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
        {
            int currentPoint = 0;

            foreach(ImGearPoint point in ((ImGearARTSelection)mark).SelectionPoints)
            {
                if (UpdateCursor(point, mousePoint, markControllerData))
                {
                    markControllerData.PointId = currentPoint;
                    return;
                }

                currentPoint++;
            }
        }

        /// <summary>
        /// Copies the points into an array and draws them through the shared static DrawPreview.
        /// </summary>
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            DrawPreview(previewData.Graphics, previewData.Annotator, CreatePoints(points));
        }

        /// <summary>
        /// Creation needs at least two points and a mouse event with more than one click.
        /// </summary>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return CreatePoints(points).Length >= 2 && createData.MouseArgs.EventData.Clicks > 1;
        }

        /// <summary>
        /// Closed when the annotator flags the current template as closed, or when auto-close is on
        /// and the last point lies within PolyMarkPointRadiusThreshold of the first. Example: first
        /// (10,10), last (13,14) gives a distance of 5, which closes with a threshold of 5.
        /// </summary>
        internal static bool IsTemplateClosed(ImGearARTForms forms, IEnumerable<ImGearPoint> points)
        {
            if (forms.PolyMarkCurrentTemplateClosed)
            {
                return true;
            }

            if (forms.IsPolylineAutoCloseEnabled)
            {
                // With auto-close on, at least one point is needed; a single point is at distance
                // 0 from itself and so counts as closed.
                ImGearPoint[] currentPoints = CreatePoints(points);
                double xOffset = currentPoints[currentPoints.Length - 1].X - currentPoints[0].X;
                double yOffset = currentPoints[currentPoints.Length - 1].Y - currentPoints[0].Y;

                if (Math.Sqrt((xOffset * xOffset) + (yOffset * yOffset)) <= forms.PolyMarkPointRadiusThreshold)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works on a new array of points built from the inputs' X and Y, so the caller's array is
        /// not changed by the conversion; no Graphics is passed for this conversion.
        /// </summary>
        internal static ImGearPoint[] ConvertLogicalToScreen(ImGearARTForms forms, ImGearPoint[] points)
        {
            ImGearPoint[] resultPoints = new ImGearPoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                resultPoints[i] = new ImGearPoint(points[i].X, points[i].Y);
            }

            forms.Page.ConvertCoordinates(forms.PageView, forms.PageView.Display, null, ImGearCoordConvModes.IMAGE_TO_DEVICE, resultPoints);
            return resultPoints;
        }

        /// <summary>
        /// Draws the points as connected segments with the half-transparent preview pen, adding a
        /// closing segment from last to first when IsTemplateClosed says so. Graphics.DrawLines
        /// needs at least two points.
        /// </summary>
        internal static void DrawPreview(Graphics graphics, ImGearARTForms annotator, ImGearPoint[] points)
        {
            Pen pen = new Pen(PreviewColor);
            System.Drawing.Point[] lines = new System.Drawing.Point[points.Length];
            int index = 0;
            foreach (ImGearPoint point in points)
            {
                // Coordinates are used as given, with no conversion.
                lines[index++] = new System.Drawing.Point(point.X, point.Y);
            }
            graphics.DrawLines(pen, lines);

            if (IsTemplateClosed(annotator, points)) //close the polyline
            {
                graphics.DrawLine(pen, lines[points.Length - 1], lines[0]);
            }
        }
    }

    /// <summary>
    /// Holds what a preview drawing call needs: the target Graphics, the annotator and caller data;
    /// only CustomData can be changed after construction.
    /// </summary>
    public class ImGearARTFormsPreviewData
    {
        Graphics m_graphics;
        ImGearARTForms m_annotator;
        object m_customData;

        internal ImGearARTFormsPreviewData(Graphics graphics, ImGearARTForms annotator, object customData)
        {
            this.Graphics = graphics;
            this.Annotator = annotator;
            this.CustomData = customData;
        }

        public Graphics Graphics
        {
            get
            {
                return m_graphics;
            }

            private set
            {
                m_graphics = value;
            }
        }

        public ImGearARTForms Annotator
        {
            get
            {
                return m_annotator;
            }

            private set
            {
                m_annotator = value;
            }
        }

        public object CustomData
        {
            get
            {
                return m_customData;
            }

            set
            {
                m_customData = value;
            }
        }
    }
}
