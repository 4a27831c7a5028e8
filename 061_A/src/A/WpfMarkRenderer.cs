using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
    /// <summary>
    /// The WPF mark renderer the page display installs as ImGearARTPage.MarkRenderer: each mark
    /// hands itself to the overload of its type, which builds that type's MarkShapeRenderer on the
    /// context's layer canvas, or its hit tester. Mark types with no WPF renderer (line, ellipse,
    /// image, curve) draw nothing and are never hit.
    /// </summary>
    internal class WpfMarkRenderer : IMarkRenderer
    {
        /// <summary>
        /// Opens an embedded resource of this assembly by the end of its name (manifest names
        /// carry a namespace prefix); the first match wins, null when nothing matches.
        /// </summary>
        public static Stream J(string resourceName)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            foreach (string resourceInAssembly in currentAssembly.GetManifestResourceNames())
            {
                if (resourceInAssembly.EndsWith(resourceName))
                    return currentAssembly.GetManifestResourceStream(resourceInAssembly);
            }
            return null;
        }

        /// <summary>
        /// Gets the child canvas of a page display by its name; with no name, the first child
        /// canvas whose first child is an image.
        /// </summary>
        public static Canvas O(Canvas drawingCanvas, string name)
        {
            foreach (var child in drawingCanvas.Children)
            {
                if (child.GetType() == typeof(Canvas))
                {
                    Canvas pageDisplayCanvas = child as Canvas;
                    if (name == null)
                    {
                        if (pageDisplayCanvas.Children[0] is System.Windows.Controls.Image)
                            return pageDisplayCanvas;
                    }
                    else if (String.CompareOrdinal(pageDisplayCanvas.Name, name) == 0)
                        return pageDisplayCanvas;
                }
            }
            return null;
        }

        public void BeginDraw(K context)
        {
            // Each pass draws the marks again, so the layer starts empty.
            ReferenceLayerContext parameters = context as ReferenceLayerContext;
            if (parameters != null && parameters.K != null)
                parameters.K.Children.Clear();
        }

        public void EndDraw(K context)
        {
        }

        public void DrawSelection(ImGearARTMark mark, K context, G converter, double scale, bool isSelected)
        {
            ReferenceLayerContext parameters = context as ReferenceLayerContext;
            if (!isSelected || parameters == null || parameters.K == null)
                return;
            IImGearRectangle bounds = converter.K(mark.Bounds);
            System.Windows.Shapes.Rectangle selection = new System.Windows.Shapes.Rectangle();
            selection.Width = bounds.Width;
            selection.Height = bounds.Height;
            selection.Stroke = Brushes.Blue;
            selection.StrokeThickness = 1;
            selection.StrokeDashArray.Add(2);
            selection.StrokeDashArray.Add(2);
            Canvas.SetLeft(selection, bounds.Left);
            Canvas.SetTop(selection, bounds.Top);
            parameters.K.Children.Add(selection);
        }

        public void Draw(ImGearARTRectangle mark, K context, G converter)
        {
            new RectangleRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTText mark, K context, G converter)
        {
            new TextMarkRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTImage mark, K context, G converter, ref IImGearPageDisplay pageDisplay)
        {
        }

        public void Draw(ImGearARTPolygon mark, K context, G converter)
        {
            new PolygonRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTPolyline mark, K context, G converter)
        {
            new PolylineRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTLine mark, K context, G converter)
        {
        }

        public void Draw(ImGearARTEllipse mark, K context, G converter)
        {
        }

        public void Draw(ImGearARTRuler mark, K context, G converter)
        {
            new RulerRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTPolyRuler mark, K context, G converter)
        {
            new PolyRulerRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTProtractor mark, K context, G converter)
        {
            new ProtractorRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTPoint mark, K context, G converter)
        {
            new PointRenderer(mark, (ReferenceLayerContext)context, converter).E();
        }

        public void Draw(ImGearARTCurve mark, K context, G converter)
        {
        }

        public void Draw(ImGearARTCustomMark mark, K context, G converter)
        {
            // A user type with no registered controller is not drawn.
            ImGearARTCustomPresentationController controller = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
            if (controller != null)
                controller.Internal_Draw(mark, context, converter);
        }

        public void Draw(ImGearARTPopupText mark, K context, G converter, ref IImGearPageDisplay pageDisplay)
        {
            new PopupTextRenderer(mark, (ReferenceLayerContext)context, converter, pageDisplay as ImGearPresentationPageDisplay).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTLine mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTText mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new TextMarkHitTester(point, mark, new TextBlock(), context, converter).F();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTEllipse mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTPolygon mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new PolygonMarkHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTPolyline mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new PolylineMarkHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTRectangle mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new RectangleHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTRuler mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new RulerHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTPolyRuler mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new PolyRulerHitTester(point, mark, context, converter).HitTest();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTProtractor mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new ProtractorHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTPoint mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new PointHitTester(point, mark, context, converter).E();
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTCurve mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTMark mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            ImGearARTCustomPresentationController controller = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
            if (controller == null)
                return ImGearARTMarkHitTest.OUTSIDE;
            return controller.Internal_HitTest(mark, context, converter, point);
        }

        public ImGearARTMarkHitTest HitTest(ImGearARTPopupText mark, ImGearDoublePoint point, K context, G converter, bool isSelected)
        {
            return new PopupTextHitTester(point, mark, context, converter).HitTest();
        }
    }
}
