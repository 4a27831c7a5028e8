/*
 * Base for the controllers of each mark type. It holds the annotator and page display, and offers
 * virtual defaults that do nothing, return null, or refuse creation until a subclass overrides
 * them. A static registry maps custom type names to controller instances. Static helpers copy or
 * remove repeats from point lists and test whether the mouse is over a handle. The
 * ImGearAnnotatorMarkControllerData constructor reads Annotator and PageDisplay when it runs, so
 * values set later do not reach data that was already created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using A;

namespace ImageGear.Windows.Controls
{
    // Base class for the controllers that create and edit each type of mark.
    public abstract class ImGearAnnotatorMarkController
    {
        private AnnotatorView annotator;
        private IImGearPageDisplay pageDisplay;

        protected ImGearAnnotatorMarkController()
        {
        }

        /// <summary>
        /// The registry is static, so it is shared by every controller. The methods that write to
        /// it lock it first.
        /// </summary>
        private static Dictionary<string, ImGearAnnotatorMarkController> customControllers = new Dictionary<string, ImGearAnnotatorMarkController>();

        public static void RegisterCustomController(string customTypeName, ImGearAnnotatorMarkController controller)
        {
            lock (customControllers)
            {
                // The duplicate check runs inside the lock, so two registrations of the same name
                // cannot both pass it. A second registration of a name raises an INVALID_PARAM
                // error.
                if (GetCustomController(customTypeName) != null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, YJE.B(178));
                }
                customControllers.Add(customTypeName, controller);
            }
        }

        // Registers a controller unless one is already registered for that name.
        internal static void RegisterControllerIfMissing(string customTypeName, ImGearAnnotatorMarkController controller)
        {
            lock (customControllers)
            {
                // Unlike RegisterCustomController, a name that is already registered keeps its
                // first controller, and no error is raised.
                if (GetCustomController(customTypeName) != null)
                {
                    return;
                }
                customControllers.Add(customTypeName, controller);
            }
        }

        /// <summary>
        /// Reads without taking the lock and returns null for an unknown name. A null name makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public static ImGearAnnotatorMarkController GetCustomController(string customTypeName)
        {
            if (customControllers.ContainsKey(customTypeName))
            {
                return customControllers[customTypeName];
            }
            return null;
        }

        internal AnnotatorView Annotator
        {
            get { return annotator; }
            set { annotator = value; }
        }

        // The controllers of the marks reach the annotator by this name.
        internal AnnotatorView F
        {
            get { return annotator; }
        }

        internal IImGearPageDisplay PageDisplay
        {
            get { return pageDisplay; }
            set { pageDisplay = value; }
        }

        /// <summary>
        /// The default does nothing, so a mark type without an override ignores handle drags.
        /// </summary>
        public virtual void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
        }

        public virtual void ManageCursor(ImGearARTMark mark, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
        }

        // Sets the hand cursor and returns true when the mouse is over the given handle point.
        protected static bool UpdateCursor(ImGearPoint point, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
            double mouseX = mousePoint.X;
            double mouseY = mousePoint.Y;
            ImGearARTPage page = (ImGearARTPage)markControllerData.Display.ARTPage;

            ImGearDoublePoint[] handlePoint = new ImGearDoublePoint[1];
            handlePoint[0].X = point.X;
            handlePoint[0].Y = point.Y;
            // The handle is converted from image to device coordinates, so it is compared with the
            // mouse in device units and ClickPrecision is measured in those units.
            page.ConvertCoordinates(markControllerData.View, markControllerData.Display, ImGearCoordConvModes.IMAGE_TO_DEVICE, handlePoint);

            ImGearDoublePoint[] corners = new ImGearDoublePoint[4];
            corners[0].X = handlePoint[0].X - markControllerData.ClickPrecision;
            corners[0].Y = handlePoint[0].Y - markControllerData.ClickPrecision;
            corners[1].X = handlePoint[0].X - markControllerData.ClickPrecision;
            corners[1].Y = handlePoint[0].Y + markControllerData.ClickPrecision;
            corners[2].X = handlePoint[0].X + markControllerData.ClickPrecision;
            corners[2].Y = handlePoint[0].Y - markControllerData.ClickPrecision;
            corners[3].X = handlePoint[0].X + markControllerData.ClickPrecision;
            corners[3].Y = handlePoint[0].Y + markControllerData.ClickPrecision;

            IComparer comparer = new PointComparer();
            // Sorting by X and then Y puts the smallest corner at index 0 and the largest at index
            // 3, even when ClickPrecision is negative.
            Array.Sort(corners, comparer);

            // The test includes the edges. For a handle at device (100,50) with precision 2, the
            // box spans 98 to 102 by 48 to 52, so (101,52) is a hit and (103,50) is not. The
            // cursor is only written on a hit.
            if (mouseX >= corners[0].X && mouseX <= corners[3].X && mouseY >= corners[0].Y && mouseY <= corners[3].Y)
            {
                markControllerData.Cursor = Cursors.Hand;
                return true;
            }
            return false;
        }

        public virtual IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return null;
        }

        public virtual ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return null;
        }

        public virtual ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            return null;
        }

        public virtual ImGearARTMark CreateMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            return mark;
        }

        /// <summary>
        /// Creation is refused unless a subclass overrides this.
        /// </summary>
        public virtual bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            return false;
        }

        // The points without the repeats: a point equal to the one before it is left out.
        internal static ImGearPoint[] GetUniqPoints(IEnumerable<ImGearPoint> points)
        {
            List<ImGearPoint> result = new List<ImGearPoint>();
            foreach (ImGearPoint point in points)
            {
                // Only a point equal to the one before it is dropped: (1,1),(1,1),(2,2),(1,1)
                // becomes (1,1),(2,2),(1,1). An empty input gives an empty array.
                if (result.Count > 0 && result[result.Count - 1].X == point.X && result[result.Count - 1].Y == point.Y)
                {
                    continue;
                }
                result.Add(new ImGearPoint(point));
            }
            return result.ToArray();
        }

        // Copies the points into a new array.
        internal static ImGearPoint[] CopyPoints(IEnumerable<ImGearPoint> points)
        {
            // Repeats and order are kept, and each element is a new ImGearPoint.
            List<ImGearPoint> result = new List<ImGearPoint>();
            foreach (ImGearPoint point in points)
            {
                result.Add(new ImGearPoint(point));
            }
            return result.ToArray();
        }
    }
}
