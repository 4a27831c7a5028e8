/*
 * Draws ART markup marks as WPF elements on the Canvas held by an OperationContext, and hit tests
 * them against a pointer position. Most Draw methods pass the mark to a per-type drawer object;
 * rectangles, images, image placeholders and selection handles are built here directly. Each hit
 * test first runs a per-type hit test object; when the mark is selected and that result is Filled,
 * a second pass checks small handle squares around the mark's points, or its outline, and returns
 * HitMarkUnit on a match. The handleSize field is shared state: DrawARTMarkSelection overwrites
 * it, and every later hit test sizes its handle squares from that value.
 */
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ImageGear.Presentation
{
    /// <summary>
    /// Defines an engine that draws <see cref="T:ImageGear.ART.ImGearARTMark">ART markup marks</see> in the WPF display engine and hit tests them.
    /// This component is the low-level WPF presentation engine specific component that provides the ability to draw any ART markup mark. It is internal and is not intended to be used directly by an application program.
    /// </summary>
    class WpfMarkDrawEngine : IMarkPresentationEngine
    {
        /// <summary>
        /// Side length, in device units, of a selection handle square. It starts at 8, is replaced
        /// by the rounded argument on each DrawARTMarkSelection call, and is read by the hit tests,
        /// so handle hit areas follow the size of the last selection drawn.
        /// </summary>
        double handleSize = 8d;
        /// <summary>
        /// Alpha value on the 0 to 255 scale, so 127 is roughly half transparent.
        /// </summary>
        const int HandleAlpha = 127;

        /// <summary>
        /// Created by the first HitTestARTText call and reused after that; the same instance is
        /// also the lock object that serializes text hit tests.
        /// </summary>
        System.Windows.Controls.TextBlock textBlock;

        // Gets the stream of the embedded resource whose name ends with the given name.
        public static System.IO.Stream ParseImageHandle(string strName)
        {
            // Walks the manifest resource names of the assembly that holds this code and opens the
            // first one whose name ends with strName. The first match in GetManifestResourceNames
            // order wins, so two resources with the same suffix resolve to whichever is listed
            // first.
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                // A suffix match finds a resource by its file name without knowing the namespace
                // and folder prefix that the full resource name carries.
                if (resourceName.EndsWith(strName))
                {
                    // The caller receives the open stream; here CreateSelectionHandles hands it to
                    // a BitmapImage as its StreamSource.
                    return assembly.GetManifestResourceStream(resourceName);
                }
            }
            // Reached only when no resource name ends with strName.
            return null;
        }

        // Semi-transparent white handle background.
        private System.Windows.Media.Color handleBackground = System.Windows.Media.Color.FromArgb(HandleAlpha, 
            System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B);

        // Transformation

        // Gets the mark unit selection rectangle.
        public IImGearRectangle ConvertToDeviceHandleRectangle(IImGearPoint ptSelectionPoint)
        {
            // Centers a square of side handleSize on the point, rounding each value to an int.
            // Example: point (100, 50) with handleSize 8 gives left 96, top 46, width 8, height 8.
            // Math.Round rounds halves to even, so with handleSize 7 the left edge 100 - 3.5 =
            // 96.5 becomes 96.
            return new ImGearRectangle((int)Math.Round(ptSelectionPoint.X - handleSize / 2), 
                (int)Math.Round(ptSelectionPoint.Y - handleSize / 2), 
                (int)Math.Round(handleSize), (int)Math.Round(handleSize));
        }
        // Convert Point to Handle
        private void AddHandle(ref List<System.Windows.UIElement> list, ImGearPoint pt)
        {
            // Builds one handle square styled from HandleSettings. It is centered on pt like
            // ConvertToDeviceHandleRectangle, but its position keeps fractional values instead of
            // rounding them.
            System.Windows.Shapes.Rectangle item = new Rectangle();
            item.Opacity = HandleSettings.HandleOpacity;
            item.Fill = new System.Windows.Media.SolidColorBrush(HandleSettings.HandleFill);
            item.Stroke = new System.Windows.Media.SolidColorBrush(HandleSettings.HandleColor);
            item.StrokeThickness = (double)HandleSettings.HandleStroke;
            item.Width = handleSize;
            item.Height = handleSize;
            // Offsetting left and top by half the size puts the square's center, not its corner,
            // on the point.
            System.Windows.Controls.Canvas.SetLeft(item, pt.X - handleSize / 2);
            System.Windows.Controls.Canvas.SetTop(item, pt.Y - handleSize / 2);
            list.Add(item);
        }
        // Draw Handles.
        private IList<System.Windows.UIElement> CreateSelectionHandles(IImGearRectangle subBounds, ref OperationContext editcontext, bool isPolygon)
        {
            // Handles returned in this list are added to the canvas by the caller; the polygon
            // outline below is added to the canvas here instead.
            List<System.Windows.UIElement> list = new List<UIElement>();
            // DrawARTMarkSelection passes its isMarkOnly flag here. When true, eight handle
            // squares and a thin black outline are drawn; otherwise a single outline is stroked
            // with a tiled image.
            if (isPolygon)
            {
                // Half the width and half the height, rounded, give the midpoints of the edges.
                // Math.Round rounds halves to even: a width of 101 gives 50, and a width of 103
                // gives 52.
                int num = (int)Math.Round((double)subBounds.Width / 2.0);
                int num2 = (int)Math.Round((double)subBounds.Height / 2.0);
                // Handles go in the order left-middle, bottom-left, bottom-middle, bottom-right,
                // right-middle, top-right, top-middle, top-left. The hit tests use their own point
                // lists, so changing this order does not affect hit testing.
                this.AddHandle(ref list, new ImGearPoint(subBounds.Left, subBounds.Top + num2));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Left, subBounds.Bottom));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Left + num, subBounds.Bottom));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Right, subBounds.Bottom));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Right, subBounds.Top + num2));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Right, subBounds.Top));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Left + num, subBounds.Top));
                this.AddHandle(ref list, new ImGearPoint(subBounds.Left, subBounds.Top));
                // The outline goes straight into the drawing canvas before the caller adds the
                // returned handles. Being earlier in Children, it is rendered beneath them.
                System.Windows.Shapes.Rectangle rectangle = new Rectangle();
                rectangle.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                rectangle.StrokeThickness = 1.0;
                rectangle.Width = (double)subBounds.Width;
                rectangle.Height = (double)subBounds.Height;
                System.Windows.Controls.Canvas.SetLeft(rectangle, (double)subBounds.Left);
                System.Windows.Controls.Canvas.SetTop(rectangle, (double)subBounds.Top);
                editcontext.DrawingCanvas.Children.Add(rectangle);
            }
            else
            {
                // The non-polygon path produces only an outline and no handle squares, so the
                // returned list has exactly one element.
                System.Windows.Shapes.Rectangle rectangle2 = new Rectangle();
                System.Windows.Controls.Canvas.SetLeft(rectangle2, (double)subBounds.Left);
                System.Windows.Controls.Canvas.SetTop(rectangle2, (double)subBounds.Top);
                // An odd width or height is raised by one to make it even. Example: a width of 35
                // becomes 36; a width of 36 stays 36.
                rectangle2.Width = ((subBounds.Width % 2 != 0) ? (subBounds.Width + 1) : subBounds.Width);
                rectangle2.Height = ((subBounds.Height % 2 != 0) ? (subBounds.Height + 1) : subBounds.Height);
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                // The handle image is read from the embedded resource and decoded into a new
                // BitmapImage each time a selection is drawn.
                Stream resumeData = WpfMarkDrawEngine.ParseImageHandle(QuiltResources.ART_handle);
                // StreamSource must be set between BeginInit and EndInit; EndInit is where the
                // image is loaded from the stream.
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = resumeData;
                bitmapImage.EndInit();
                System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush();
                brush.ImageSource = bitmapImage;
                brush.TileMode = System.Windows.Media.TileMode.Tile;
                // An absolute 4 by 4 viewport with Tile mode repeats the image every 4 device
                // units. That matches the stroke thickness of 4 set below, so one tile spans the
                // stroke's width.
                brush.Viewport = new Rect(0.0, 0.0, 4.0, 4.0);
                brush.ViewportUnits = System.Windows.Media.BrushMappingMode.Absolute;
                brush.Stretch = System.Windows.Media.Stretch.None;
                rectangle2.Stroke = brush;
                rectangle2.StrokeThickness = 4.0;
                list.Add(rectangle2);
            }
            return list;
        }
        // Draw Handles with points
        private IList<System.Windows.UIElement> CreateHandles(ImGearPoint[] points)
        {
            // Produces one handle square per point, styled like AddHandle and centered on each
            // point; an empty array gives an empty list.
            List<System.Windows.UIElement> list = new List<System.Windows.UIElement>();
            for (int i = 0; i < points.Length; i++)
            {
                System.Windows.Shapes.Rectangle item = new Rectangle();
                item.Opacity = HandleSettings.HandleOpacity;
                item.Fill = new System.Windows.Media.SolidColorBrush(HandleSettings.HandleFill);
                item.Stroke = new System.Windows.Media.SolidColorBrush(HandleSettings.HandleColor);
                item.StrokeThickness = HandleSettings.HandleStroke;
                item.Width = handleSize;
                item.Height = handleSize;
                // Positions keep fractional values; unlike ConvertToDeviceHandleRectangle, there
                // is no rounding here.
                System.Windows.Controls.Canvas.SetLeft(item, points[i].X - handleSize / 2);
                System.Windows.Controls.Canvas.SetTop(item, points[i].Y - handleSize / 2);
                list.Add(item);
            }
            return list;
        }
        // Marks Management

        // Removes ART mark units from the specified canvas control.
        public void ClearCanvas(IImGearDisplayObject imgdispObject)
        {
            // The display object is cast with as; anything other than an OperationContext yields
            // null, and the property access then throws a NullReferenceException.
            ImGearDisplayScaleSettings displaysetting = (imgdispObject as OperationContext).ScaleSettings;
            // For WPF scale settings with UpdateLayoutOnly set, only a partial clear is done:
            // plain elements go, and nested canvases go only when tagged with one of five mark
            // type names. Other nested canvases, such as the image canvases that FindImageCanvas
            // and BringCanvasToFront look up, stay in place. In every other case the canvas is
            // emptied.
            if (displaysetting is ImGearWpfDisplayScaleSettings && (displaysetting as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly)
            {
                System.Windows.Controls.Canvas canvas = (imgdispObject as OperationContext).DrawingCanvas;
                // The loop runs backward because each removal shifts later children down one
                // index; a forward loop would skip the element that follows every removed one.
                for (int i = canvas.Children.Count - 1; i >= 0; i--)
                {
                    System.Windows.UIElement uielementChildren = canvas.Children[i];
                    // GetType compares the exact type, so an element of a class derived from
                    // Canvas takes this branch and is removed like any other non-Canvas element.
                    if (uielementChildren.GetType() != typeof(System.Windows.Controls.Canvas))
                    {
                        canvas.Children.Remove(uielementChildren);
                    }
                    else
                    {
                        System.Windows.Controls.Canvas canvas2 = uielementChildren as System.Windows.Controls.Canvas;
                        if (canvas2 != null)
                        {
                            // Tags are compared with the simple class names of the line, polyline,
                            // protractor, ruler and poly ruler mark types. A missing or empty tag
                            // keeps the nested canvas.
                            string tag = canvas2.Tag as string;
                            if (!string.IsNullOrEmpty(tag) && 
                                (tag == typeof(ImGearARTLine).Name || tag == typeof(ImGearARTPolyline).Name 
                                ||tag == typeof(ImGearARTProtractor).Name || tag == typeof(ImGearARTRuler).Name 
                                ||tag == typeof(ImGearARTPolyRuler).Name))
                            {
                                canvas.Children.Remove(uielementChildren);
                            }
                        }
                    }
                }
            }
            else
            {
                (imgdispObject as OperationContext).DrawingCanvas.Children.Clear();
            }
        }
        // Disables hit tests of visual elements in mark canvases.
        public void DisableHitTesting(IImGearDisplayObject imgdispObject)
        {
            // Only the direct children of the drawing canvas are changed; each one becomes
            // invisible to WPF hit testing.
            foreach (UIElement uiElement in (imgdispObject as OperationContext).DrawingCanvas.Children)
            {
                uiElement.IsHitTestVisible = false;
            }
        }
        // Draws a unit of the ART mark that selects this ART mark.
        public void DrawARTMarkSelection(ImGearARTMark markl, IImGearDisplayObject canvas, IImGearPresentationController presentController, double handlesize, bool isMarkOnly)
        {
            // The handle size is rounded to whole device units before it is stored; 7.5 becomes 8
            // and 6.5 becomes 6 because halves round to even. Every later hit test uses this
            // stored value.
            this.handleSize = (int)Math.Round(handlesize);
            OperationContext operationContext = canvas as OperationContext;
            System.Windows.Controls.Canvas drawingcanvas = operationContext.DrawingCanvas;
            // Without a drawing canvas nothing is drawn, but the new handle size has already been
            // stored.
            if (drawingcanvas == null)
            {
                return;
            }
            // The mark must be an ImGearARTSelection, or the cast throws. Its selection type
            // decides between rectangle-style handles and one handle per selection point.
            switch (((ImGearARTSelection)markl).SelectionType)
            {
                // Draw handles to left top, right top, right bottom and left bottom rectangle coordinates.
                case ImGearARTSelectionType.Rectangle:
                {
                    // A popup text mark gets handles only while it is open. Any other mark fails
                    // the as cast, gives null, and always gets handles.
                    ImGearARTPopupText imgPopupText = markl as ImGearARTPopupText;
                    if (imgPopupText == null || imgPopupText.IsOpen)
                    {
                        // Mark bounds are converted to device coordinates so the handles line up
                        // with the rendered mark.
                        IImGearRectangle editcontextRec = presentController.ConvertToDeviceRectangle((IImGearRectangle)((ImGearARTMark)markl).Bounds);
                        IList<System.Windows.UIElement> list = this.CreateSelectionHandles(editcontextRec, ref operationContext, isMarkOnly);
                        foreach (System.Windows.UIElement subpanel in list)
                        {
                            drawingcanvas.Children.Add(subpanel);
                        }
                        // Callout coordinates are relative to the text mark's top-left corner, so
                        // the bounds offset is added before converting to device coordinates.
                        // Example: bounds at left 100, top 40 and a callout of (-30, 60) give the
                        // point (70, 100) before conversion.
                        if (markl is ImGearARTText)
                        {
                            ImGearARTText imgetext = (ImGearARTText)markl;
                            if (imgetext.Callout != null)
                            {
                                IImGearPoint imgcallpoint = new ImGearPoint
                                {
                                    X = imgetext.Callout.X + ((ImGearARTMark)imgetext).Bounds.Left,
                                    Y = imgetext.Callout.Y + ((ImGearARTMark)imgetext).Bounds.Top
                                };
                                imgcallpoint = presentController.ConvertToDevicePoint(imgcallpoint);
                                ImGearPoint[] points = new ImGearPoint[] { new ImGearPoint(imgcallpoint) };
                                IList<System.Windows.UIElement> list2 = this.CreateHandles(points);
                                // CreateHandles returns one element per point; with one point,
                                // list2[0] is the only handle.
                                drawingcanvas.Children.Add(list2[0]);
                            }
                        }
                    }
                    break;
                }
                // Draw handles to points coordinates.
                case ImGearARTSelectionType.Points:
                    // A null selection point collection draws nothing for this mark.
                    if (((ImGearARTSelection)markl).SelectionPoints != null)
                    {
                        System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> readonlycollection = ((ImGearARTSelection)markl).SelectionPoints;
                        ImGearPoint[] array = new ImGearPoint[readonlycollection.Count];
                        for (int i = 0; i < readonlycollection.Count; i++)
                        {
                            // Each selection point is converted to device coordinates and stored
                            // at the same index, keeping the count and order of the original
                            // points.
                            IImGearPoint igcpoint = presentController.ConvertToDevicePoint(readonlycollection[i]);
                            array[i].X = igcpoint.X;
                            array[i].Y = igcpoint.Y;
                        }
                        foreach (System.Windows.UIElement child in this.CreateHandles(array))
                        {
                            drawingcanvas.Children.Add(child);
                        }
                    }
                    break;
            }
        }

        // Draws an ART line.
        public void DrawARTLine(ImGearARTLine markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            // Like the other simple Draw methods here, this casts the display object to
            // OperationContext, builds a drawer for the mark type, and calls Draw once without
            // keeping the drawer.
            new LineDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }
        // Draws an ART polyline mark.
        public void DrawARTPolyline(ImGearARTPolyline markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new PolylineDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }

        // Draws an ART ellipse mark.
        public void DrawARTEllipse(ImGearARTEllipse markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new EllipseDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }

        // Draws an ART text mark.
        public void DrawARTText(ImGearARTText markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new TextDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }

        // Draws an ART ruler mark.
        public void DrawARTRuler(ImGearARTRuler markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new RulerDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }

        // Draws an ART poly ruler mark.
        public void DrawARTPolyRuler(ImGearARTPolyRuler markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new PolyRulerDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }

        // Draws an ART protractor mark.
        public void DrawARTProtractor(ImGearARTProtractor markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new ProtractorDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }
        // Draws an ART point mark.
        public void DrawARTPoint(ImGearARTPoint markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new PointDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }
        /// <summary>
        /// Curves follow the same pattern as the other marks: a CurveDrawer does all the work.
        /// </summary>
        public void DrawARTCurve(ImGearARTCurve markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new CurveDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }
        public void DrawARTCustomMark(ImGearARTCustomMark curv_mark, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            // Custom marks are drawn by a controller registered for the mark's UserType. When no
            // controller is registered, the mark is skipped silently.
            ImGearARTCustomPresentationController customController = ImGearARTCustomPresentationController.GetCustomController(curv_mark.UserType);
            if (customController != null)
            {
                customController.Draw(curv_mark, canvas, presentController);
            }
        }
        public void DrawARTPopupText(ImGearARTPopupText popupText, IImGearDisplayObject canvas, IImGearPresentationController presentController, ref IImGearPageDisplay pageDisplay)
        {
            // The page display is normalized to an ImGearPresentationPageDisplay. A plain display
            // is wrapped, and the wrapper is written back through the ref parameter so the caller
            // passes it in on the next call.
            ImGearPresentationPageDisplay display = null;
            if (pageDisplay is ImGearPresentationPageDisplay)
            {
                display = (pageDisplay as ImGearPresentationPageDisplay);
            }
            else if (pageDisplay != null)
            {
                // This cast throws an InvalidCastException for any IImGearPageDisplay that is
                // neither kind of display.
                display = new ImGearPresentationPageDisplay((ImGearPageDisplay)pageDisplay);
                pageDisplay = display;
            }
            // When the display object has a popup icon page, a display is created for it if
            // needed, using the default display settings, and pointed at the icon page.
            if (canvas.PopupTextIcon != null)
            {
                if (pageDisplay == null)
                {
                    display = new ImGearPresentationPageDisplay((ImGearPage)canvas.PopupTextIcon, ImGearPageDisplay.GetDefaultDisplay());
                    pageDisplay = display;
                }
                // The page is reassigned only when the display shows some other page.
                if (display.Page != canvas.PopupTextIcon)
                {
                    display.Page = canvas.PopupTextIcon;
                }
            }
            else
            {
                // With no icon, the caller's display is dropped through the ref parameter, and the
                // drawer receives a null display.
                pageDisplay = null;
                display = null;
            }
            new PopupTextDrawer(popupText, (OperationContext)canvas, presentController, display).Draw();
        }

        // Hit test methods
        // Checks if this ART line was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTLine(ImGearARTLine markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Without IsmarkOnly the shape test result is returned unchanged. With it, a Filled
            // result on a selected line is narrowed to a handle hit on the start or end point.
            ImGearARTMarkHitTest result = new LineHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return this.HitTestARTMark(markl.StartPoint, markl.EndPoint, pt, presentController);
            }
            return result;
        }
        // Checks if this ART text mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTText(ImGearARTText markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // The TextBlock is created once and kept for reuse by later text hit tests.
            if (this.textBlock == null)
            {
                this.textBlock = new System.Windows.Controls.TextBlock();
            }
            // On a selected text mark, the callout handle is checked before the text itself. The
            // pointer is truncated to ints, so 12.9 becomes 12, and compared as given against the
            // device-converted callout point.
            if (canvas.IsMarkSelected && markl.Callout != null)
            {
                ImGearPoint pt2 = new ImGearPoint((int)pt.X, (int)pt.Y);
                IImGearPoint callpoint = new ImGearPoint
                {
                    X = markl.Callout.X + ((ImGearARTMark)markl).Bounds.Left,
                    Y = markl.Callout.Y + ((ImGearARTMark)markl).Bounds.Top
                };
                callpoint = presentController.ConvertToDevicePoint(callpoint);
                // A hit inside the handle square around the callout point wins over any result
                // from the text hit test.
                if (this.ConvertToDeviceHandleRectangle(callpoint).Contains((IImGearPoint)pt2))
                {
                    return ImGearARTMarkHitTest.HitMarkUnit;
                }
            }
            ImGearARTMarkHitTest result = ImGearARTMarkHitTest.Filled;
            // Locking on the shared TextBlock keeps two concurrent text hit tests from using the
            // same instance at once.
            lock (this.textBlock)
            {
                result = new TextHitTest(pt, markl, this.textBlock, canvas, presentController).HitTest();
            }
            // Without IsmarkOnly, a selected text mark with a Filled result is tested against its
            // outline. The pointer is screen-converted and truncated, and the outline tolerance is
            // the rounded handle size.
            if (!IsmarkOnly)
            {
                if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
                {
                    IImGearDoublePoint imgdubpoint = presentController.ConvertToScreenPoint(pt);
                    ImGearPoint scrnDevPoint = new ImGearPoint((int)imgdubpoint.X, (int)imgdubpoint.Y);
                    // The mark bounds are passed to HitTestBounds as stored, while the pointer has
                    // been converted with ConvertToScreenPoint.
                    result = HitTestBounds(((ImGearARTMark)markl).Bounds, scrnDevPoint, (int)Math.Round(this.handleSize));
                }
            }
            else
            {
                // With IsmarkOnly a body hit on a selected text mark is refined by the
                // eight-handle test; a miss stays a miss.
                if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
                {
                    // The eight points of the mark bounds (corners and edge midpoints) are used as
                    // handle positions here.
                    return HitTestARTMark((IImGearRectangle)((ImGearARTMark)markl).Bounds, pt, presentController);
                }
            }
            return result;
        }
        // Checks if this ART ellipse was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTEllipse(ImGearARTEllipse markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Unlike most hit tests here, the ellipse refines a selected Filled result in both
            // modes: eight bound handles with IsmarkOnly, or an outline test without it.
            ImGearARTMarkHitTest result = new EllipseHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                if (IsmarkOnly)
                {
                    return HitTestARTMark((IImGearRectangle)((ImGearARTMark)markl).Bounds, pt, presentController);
                }
                // The pointer is converted to screen coordinates and truncated to ints before it
                // is compared with the ellipse bounds.
                IImGearDoublePoint imgdblpt = presentController.ConvertToScreenPoint(pt);
                ImGearPoint mkpoint = new ImGearPoint((int)imgdblpt.X, (int)imgdblpt.Y);
                result = HitTestBounds(((ImGearARTMark)markl).Bounds, mkpoint, (int)Math.Round(this.handleSize));
            }
            return result;
        }
        // Checks if this ART polygon was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTPolygon(ImGearARTPolygon markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // With IsmarkOnly on a selected polygon, a Filled result becomes HitMarkUnit only when
            // the pointer lies in a handle square around one of the polygon's selection points.
            ImGearARTMarkHitTest result = new PolygonHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                // SelectionPoints is walked with foreach, so a null collection would throw here.
                return HitTestARTMark(((ImGearARTSelection)markl).SelectionPoints, pt, presentController);
            }
            return result;
        }
        // Checks if this ART polyline segment was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTPolyline(ImGearARTPolyline markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Polylines use the same refinement as polygons: handle squares around every selection
            // point.
            ImGearARTMarkHitTest result = new PolyLineHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return HitTestARTMark(((ImGearARTSelection)markl).SelectionPoints, pt, presentController);
            }
            return result;
        }
        // Checks if this ART rectangle mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTRectangle(ImGearARTRectangle markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Rectangles are refined against the eight handle points of their bounds, which match
            // the handle positions drawn by CreateSelectionHandles.
            ImGearARTMarkHitTest result = new ARTRectangleHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected)
            {
                if (result == ImGearARTMarkHitTest.Filled)
                {
                    return HitTestARTMark((IImGearRectangle)((ImGearARTMark)markl).Bounds, pt, presentController);
                }
            }
            return result;
        }
        // Hit tests the ruler line segment of the given ruler.
        public ImGearARTMarkHitTest HitTestARTRuler(ImGearARTRuler markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Only the two end points of a ruler serve as handles during the refinement.
            ImGearARTMarkHitTest result = new RulerHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected)
            {
                if (result == ImGearARTMarkHitTest.Filled)
                {
                    return HitTestARTMark(markl.StartPoint, markl.EndPoint, pt, presentController);
                }
            }
            return result;
        }
        // Checks if this ART poly ruler mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTPolyRuler(ImGearARTPolyRuler markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Poly rulers use each of their selection points as a handle position.
            ImGearARTMarkHitTest result = new PolyRulerHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return HitTestARTMark(((ImGearARTSelection)markl).SelectionPoints, pt, presentController);
            }
            return result;
        }
        // Checks if this ART protractor mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTProtractor(ImGearARTProtractor markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Protractors are refined against their StartPoint and EndPoint only.
            ImGearARTMarkHitTest result = new ProtractorHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return HitTestARTMark(markl.StartPoint, markl.EndPoint, pt, presentController);
            }
            return result;
        }
        // Checks if this ART point was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTPoint(ImGearARTPoint markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // A point mark is refined against the eight handle points of its bounds, like a
            // rectangle.
            ImGearARTMarkHitTest result = new PointHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return HitTestARTMark((IImGearRectangle)((ImGearARTMark)markl).Bounds, pt, presentController);
            }
            return result;
        }
        // Checks if this ART curve mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTCurve(ImGearARTCurve markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Curves use every selection point as a handle position.
            ImGearARTMarkHitTest result = new CurveHitTest(pt, markl, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly)
            {
                return result;
            }
            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                return HitTestARTMark(((ImGearARTSelection)markl).SelectionPoints, pt, presentController);
            }
            return result;
        }
        // Checks if this ART mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTMark(ImGearARTMark markl, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // The generic overload skips any shape test and ignores the canvas and IsmarkOnly. The
            // result is HitMarkUnit when the pointer is on one of the eight bound handles, and
            // Filled otherwise, even when the pointer is far from the mark.
            return HitTestARTMark((IImGearRectangle)markl.Bounds, pt, presentController);
        }
        // Checks the mark bounds or mark handle intersection.
        private ImGearARTMarkHitTest HitTestARTMark(ImGearPoint[] SelectionPoints, ImGearDoublePoint pt, IImGearPresentationController presentController)
        {
            // Filled is returned when no handle square contains the pointer, including when the
            // array is empty.
            ImGearARTMarkHitTest result = ImGearARTMarkHitTest.Filled;
            for (int i = 0; i < SelectionPoints.Length; i++)
            {
                // The pointer is converted to screen coordinates and truncated to ints; the
                // selection points themselves are used as given.
                IImGearDoublePoint imgdbpoint = presentController.ConvertToScreenPoint(pt);
                ImGearPoint scrdevicepoint = new ImGearPoint((int)imgdbpoint.X, (int)imgdbpoint.Y);
                // The half-size of a handle is converted to screen units and rounded, and the
                // square around each point is twice that. Example: handleSize 8 at a scale where 4
                // stays 4 puts a point at (50, 50) inside the square at (46, 46) with side 8. A
                // pointer at (53.7, 49.2) truncates to (53, 49) and lands inside it.
                int num = (int)Math.Round(presentController.ConvertToScreen(this.handleSize / 2d));
                int num2 = num * 2;
                ImGearRectangle target = new ImGearRectangle
                    (SelectionPoints[i].X - num, SelectionPoints[i].Y - num, num2, num2);
                // The first point whose square holds the pointer decides the result, so
                // overlapping handles resolve to the earlier point in the array.
                if (target.Contains((IImGearPoint)scrdevicepoint))
                {
                    return ImGearARTMarkHitTest.HitMarkUnit;
                }
            }
            return result;
        }
        // Checks the mark bounds or mark handle intersection.
        private ImGearARTMarkHitTest HitTestARTMark(IList<ImGearPoint> SelectionPoints, ImGearDoublePoint pt, IImGearPresentationController presentController)
        {
            // This does the same test as the array overload, for read-only point collections; an
            // empty collection gives Filled.
            foreach (ImGearPoint selpoint in SelectionPoints)
            {
                IImGearDoublePoint imgdbpoint = presentController.ConvertToScreenPoint(pt);
                ImGearPoint scrdevicepoint = new ImGearPoint((int)imgdbpoint.X, (int)imgdbpoint.Y);
                int num = (int)Math.Round(presentController.ConvertToScreen(this.handleSize / 2d));
                int num2 = num * 2;
                ImGearRectangle target = new ImGearRectangle(selpoint.X - num, selpoint.Y - num, num2, num2);
                if (target.Contains((IImGearPoint)scrdevicepoint))
                {
                    return ImGearARTMarkHitTest.HitMarkUnit;
                }
            }
            return ImGearARTMarkHitTest.Filled;
        }
        // Checks the mark bounds or mark handle intersection.
        private ImGearARTMarkHitTest HitTestARTMark(ImGearPoint StartPoint, ImGearPoint EndPoint, ImGearDoublePoint pt, IImGearPresentationController presentController)
        {
            // The two end points are packed into a two-element array so that the array overload
            // can do the test.
            ImGearPoint[] SelectionPoints = new ImGearPoint[2];
            SelectionPoints[0] = StartPoint;
            SelectionPoints[1] = EndPoint;
            return this.HitTestARTMark(SelectionPoints, pt, presentController);
        }
        // Checks the mark bounds or mark handle intersection
        private ImGearARTMarkHitTest HitTestARTMark(IImGearRectangle markBound, ImGearDoublePoint pt, IImGearPresentationController presentController)
        {
            // These are the x coordinate of the middle of the top and bottom edges and the y
            // coordinate of the middle of the left and right edges. Example: left 10, top 20,
            // width 40, height 30 give 30 and 35.
            int num = (int)Math.Round(markBound.Left + (double)(markBound.Width / 2));
            int num2 = (int)Math.Round(markBound.Top + (double)(markBound.Height / 2));
            // The eight points run clockwise from the top-left corner, alternating corner and edge
            // midpoint.
            ImGearPoint[] SelectionPoints = new ImGearPoint[8];
            SelectionPoints[0] = new ImGearPoint(markBound.Left, markBound.Top);
            SelectionPoints[1] = new ImGearPoint(num, markBound.Top);
            SelectionPoints[2] = new ImGearPoint(markBound.Right, markBound.Top);
            SelectionPoints[3] = new ImGearPoint(markBound.Right, num2);
            SelectionPoints[4] = new ImGearPoint(markBound.Right, markBound.Bottom);
            SelectionPoints[5] = new ImGearPoint(num, markBound.Bottom);
            SelectionPoints[6] = new ImGearPoint(markBound.Left, markBound.Bottom);
            SelectionPoints[7] = new ImGearPoint(markBound.Left, num2);
            return this.HitTestARTMark(SelectionPoints, pt, presentController);
        }
        // Checks if this ART custom mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTCustomMark(ImGearARTCustomMark customMark, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Hit testing for custom marks is handed to the controller registered for the
            // UserType. When no controller is registered, the result is Filled.
            ImGearARTCustomPresentationController customController = ImGearARTCustomPresentationController.GetCustomController(customMark.UserType);
            if (customController != null)
            {
                return customController.HitTest(customMark, canvas, presentController, pt);
            }
            return ImGearARTMarkHitTest.Filled;
        }
        // Draws an ART image mark.
        public void DrawARTImage(ImGearARTImage artImageMark, IImGearDisplayObject canvas, IImGearPresentationController presentController, ref IImGearPageDisplay pageDisplay)
        {
            OperationContext operationContext = canvas as OperationContext;
            // The mark bounds are converted to device coordinates; they become the layout
            // rectangle for the image and for its border.
            IImGearRectangle imgrect = presentController.ConvertToDeviceRectangle((IImGearRectangle)((ImGearARTMark)artImageMark).Bounds);
            // With no page to show, a hatched placeholder with blocked text is drawn instead, but
            // only for a visible mark, and the method ends there.
            if (pageDisplay == null || pageDisplay.Page == null)
            {
                if (((ImGearARTMark)artImageMark).Visible)
                {
                    new ImagePlaceholder(artImageMark, canvas, presentController).Draw();
                }
                return;
            }
            ImGearPresentationPageDisplay presentationPageDisplay;
            // The display is normalized as in DrawARTPopupText; a wrapped display is written back
            // so the caller keeps reusing it.
            if (pageDisplay is ImGearPresentationPageDisplay)
            {
                presentationPageDisplay = (pageDisplay as ImGearPresentationPageDisplay);
            }
            else
            {
                presentationPageDisplay = new ImGearPresentationPageDisplay((ImGearPageDisplay)pageDisplay);
                pageDisplay = presentationPageDisplay;
            }
            // Device and clip rectangles both match the mark's device bounds, so the page is laid
            // out in the mark rectangle and clipped to it.
            presentationPageDisplay.Layout.DeviceRect.Left = imgrect.Left;
            presentationPageDisplay.Layout.DeviceRect.Top = imgrect.Top;
            presentationPageDisplay.Layout.DeviceRect.Right = imgrect.Right;
            presentationPageDisplay.Layout.DeviceRect.Bottom = imgrect.Bottom;
            presentationPageDisplay.Layout.ClipRect.Left = imgrect.Left;
            presentationPageDisplay.Layout.ClipRect.Top = imgrect.Top;
            presentationPageDisplay.Layout.ClipRect.Right = imgrect.Right;
            presentationPageDisplay.Layout.ClipRect.Bottom = imgrect.Bottom;
            // ARTImage translates the mark's fit mode and alignments into layout values through
            // the controller's internal system object; those values are copied onto the layout
            // below.
            ARTImage artimage = new ARTImage();
            artimage.Translate(presentController.InternalSystemObject, artImageMark.FitMode, artImageMark.AlignmentH, artImageMark.AlignmentV);
            presentationPageDisplay.Layout.Alignment.Horizontal = artimage.HorizontalAlignment;
            presentationPageDisplay.Layout.Alignment.Vertical = artimage.VerticalAlignment;
            presentationPageDisplay.Layout.FitMode = artimage.FitMode;
            // With no background, only the rendered image covers the mark area.
            presentationPageDisplay.Background.Mode = ImGearBackgroundModes.None;
            ImGearOrientation imgorientation = ImGearOrientation.Translate
                (presentController.InternalSystemObject, artImageMark.Orientation);
            ImGearRenderSettings rendersettings = new ImGearRenderSettings();
            // Raster pages are rendered with the operation context's scale settings; any other
            // page type gets native display scale settings.
            rendersettings.ImageScaleSettings = ((pageDisplay.Page is ImGearRasterPage) ? 
                operationContext.ScaleSettings : new ImGearNativeDisplayScaleSettings());
            rendersettings.DrawImage = true;
            // The drawing canvas is resized to the scrollable view's client area when there is
            // one, otherwise to its parent Canvas. With neither, its size is left unchanged.
            if (operationContext.ScrollableView != null)
            {
                operationContext.DrawingCanvas.Width = (double)operationContext.ScrollableView.ClientRectangle.Width;
                operationContext.DrawingCanvas.Height = (double)operationContext.ScrollableView.ClientRectangle.Height;
            }
            else if (operationContext.DrawingCanvas.Parent is System.Windows.Controls.Canvas)
            {
                System.Windows.Controls.Canvas canvas2 = operationContext.DrawingCanvas.Parent as System.Windows.Controls.Canvas;
                operationContext.DrawingCanvas.Width = canvas2.Width;
                operationContext.DrawingCanvas.Height = canvas2.Height;
            }
            presentationPageDisplay.Orientation.Value = imgorientation.Value;
            // BringCanvasToFront runs before drawing: a nested canvas already named after this
            // display is moved to the end of Children, so it renders above its siblings.
            WpfMarkDrawEngine.BringCanvasToFront(operationContext.DrawingCanvas, ((ImGearPageDisplay)presentationPageDisplay.InternalUseOnly()).Name);
            presentationPageDisplay.DrawToCanvas(operationContext.DrawingCanvas, rendersettings);
            // After drawing, the nested canvas carrying the display's name is looked up so that
            // transparency and visibility can be applied to it.
            System.Windows.Controls.Canvas canvasImage = WpfMarkDrawEngine.FindImageCanvas(((canvas as OperationContext).DrawingCanvas), ((ImGearPageDisplay)pageDisplay.InternalUseOnly()).Name);
            // A border is drawn only when it exists, has a positive width and has a color. It is
            // added after the image, so it renders on top.
            if (artImageMark.Border != null && artImageMark.Border.Width > 0 && artImageMark.Border.Color != null)
            {
                System.Windows.Shapes.Rectangle subrect = Convert(imgrect, artImageMark.Border, presentController);
                operationContext.DrawingCanvas.Children.Add(subrect);
            }
            if (canvasImage != null)
            {
                ImGearWpfDisplayScaleSettings wpfdisplaysetting = rendersettings.ImageScaleSettings as ImGearWpfDisplayScaleSettings;
                // Transparency processing is skipped for layout-only updates. It still runs when
                // the scale settings are not the WPF kind, because the as cast then gives null.
                if (wpfdisplaysetting == null || !wpfdisplaysetting.UpdateLayoutOnly) 
                {
                    // The image canvas's first child must be a WPF Image before its pixels are
                    // processed.
                    if (presentationPageDisplay.Page.Transparency != null && canvasImage.Children.Count > 0 && canvasImage.Children[0] is System.Windows.Controls.Image)
                    {
                        System.Windows.Controls.Image imageChild = canvasImage.Children[0] as System.Windows.Controls.Image;
                        // Only R, G and B are set from the page's transparency display color; A
                        // keeps the default of a new Color value.
                        System.Windows.Media.Color transparentColor = new System.Windows.Media.Color
                        {
                            R = pageDisplay.Page.Transparency.DisplayColor.Red,
                            G = pageDisplay.Page.Transparency.DisplayColor.Green,
                            B = pageDisplay.Page.Transparency.DisplayColor.Blue
                        };
                        bool hideTransparentColor = new ProcessTransparency(imageChild, transparentColor).ColorAsAlpha();
                    }
                }
                // The image canvas is collapsed rather than removed, so a hidden mark keeps its
                // element in the canvas.
                canvasImage.Visibility = (((ImGearARTMark)artImageMark).Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            }
        }
        /// <summary>
        /// Builds the border rectangle over the device bounds. The stroke color is taken from the
        /// border with alpha fixed at 255, and the dash pattern comes from the border style.
        /// </summary>
        private static System.Windows.Shapes.Rectangle Convert(IImGearRectangle smallbounds, ImGearARTBorder artborder, IImGearPresentationController presentController)
        {
            System.Windows.Shapes.Rectangle rectangle = new Rectangle();
            // The border width is converted to device units; a result of exactly 1.0 is drawn as
            // 0.5, and every other value is kept.
            double newthickness = presentController.ConvertToDevice(artborder.Width);
            if (newthickness == 1.0)
            {
                newthickness = 0.5;
            }
            rectangle.Width = (double)smallbounds.Width;
            rectangle.Height = (double)smallbounds.Height;
            System.Windows.Controls.Canvas.SetLeft(rectangle, (double)smallbounds.Left);
            System.Windows.Controls.Canvas.SetTop(rectangle, (double)smallbounds.Top);
            rectangle.StrokeThickness = newthickness;
            rectangle.Stroke = new System.Windows.Media.SolidColorBrush(MarkUtility.Convert(255, artborder.Color));
            // The rectangle was created above, so the dash collection receives only this border's
            // pattern.
            WpfMarkDrawEngine.SetDashPattern(rectangle.StrokeDashArray, artborder.Style);
            return rectangle;
        }
        private static void SetDashPattern(System.Windows.Media.DoubleCollection dashArray, ImGearARTPenStyle style)
        {
            // A null pattern means no dashes and clears the collection. Otherwise the pattern
            // values are appended to whatever the collection already holds.
            double[] pattern = MarkUtility.GetPattern(style);
            if (pattern == null)
            {
                dashArray.Clear();
                return;
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                dashArray.Add(pattern[i]);
            }
        }
        // Finds the nested image canvas whose name corresponds to the specified name.
        public static System.Windows.Controls.Canvas FindImageCanvas(System.Windows.Controls.Canvas drawingCanvas, string name)
        {
            // Returns null when no nested canvas matches.
            System.Windows.Controls.Canvas result = null;
            foreach (System.Windows.UIElement uiElement in drawingCanvas.Children)
            {
                // Only children whose exact type is Canvas are considered; other elements and
                // subclasses of Canvas are passed over.
                if (uiElement.GetType() == typeof(System.Windows.Controls.Canvas))
                {
                    System.Windows.Controls.Canvas canvas = uiElement as System.Windows.Controls.Canvas;
                    // With no name, the first nested canvas whose first child is a WPF Image is
                    // returned.
                    if (name == null)
                    {
                        if (!(canvas.Children[0] is System.Windows.Controls.Image))
                        {
                            continue;
                        }
                        result = canvas;
                        break;
                    }
                    else
                    {
                        // With a name, the first nested canvas whose Name matches exactly, using
                        // an ordinal comparison, is returned.
                        if (string.CompareOrdinal(canvas.Name, name) == 0)
                        {
                            result = canvas;
                            break;
                        }
                    }
                }
            }
            return result;
        }
        // Draws an ART polygon.
        public void DrawARTPolygon(ImGearARTPolygon markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            new PolygonDrawer(markl, (OperationContext)canvas, presentController).Draw();
        }
        // Draws an ART rectangle mark.
        public void DrawARTRectangle(ImGearARTRectangle markl, IImGearDisplayObject canvas, IImGearPresentationController presentController)
        {
            // Rectangles are built here with MarkShapes.CreateRectangle instead of a drawer
            // object; without a drawing canvas nothing is drawn.
            System.Windows.Controls.Canvas drawingcanvas = (canvas as OperationContext).DrawingCanvas;
            if (drawingcanvas == null)
            {
                return;
            }
            IImGearRectangle imgrect = presentController.ConvertToDeviceRectangle((IImGearRectangle)((ImGearARTMark)markl).Bounds);
            // These stay null when the mark has no border, so CreateRectangle receives no pen
            // width, color or style.
            int? penWidth = null;
            IImGearRGBQuad borderColor = null;
            ImGearARTPenStyle? ContextPenStyle = null;
            if (markl.Border != null)
            {
                // The pen width is converted to device units, so borders scale with the display.
                penWidth = new int?(presentController.ConvertToDevice(markl.Border.Width));
                borderColor = markl.Border.Color;
                ContextPenStyle = new ImGearARTPenStyle?(markl.Border.Style);
            }
            int opacity;
            // Highlighters are always drawn with opacity 255; other rectangles use the mark's
            // Opacity truncated to an int.
            if (!markl.IsHighlighter)
            {
                opacity = (int)markl.Opacity;
            }
            else
            {
                opacity = 255;
            }
            System.Windows.Shapes.Rectangle rectangle = MarkShapes.CreateRectangle(imgrect, 
                opacity, markl.FillColor, penWidth, borderColor, ContextPenStyle);
            drawingcanvas.Children.Add(rectangle);
        }

        // Appearance of the selection handles.
        public struct HandleSettings
        {
            /// <summary>
            /// Handle fill
            /// </summary>
            public static readonly System.Windows.Media.Color HandleFill = System.Windows.Media.Colors.White;

            /// <summary>
            /// Handle color
            /// </summary>
            public static readonly System.Windows.Media.Color HandleColor = System.Windows.Media.Colors.Blue;

            /// <summary>
            /// Handle stroke
            /// </summary>
            public static readonly int HandleStroke = 1;

            /// <summary>
            /// Handle opacity
            /// </summary>
            public static readonly int HandleOpacity = 255;
        }

        // Draws a placeholder for an ART image mark that has no image to display.
        private class ImagePlaceholder
        {
            /// <summary>
            /// The drawing canvas of the operation context, which receives the hatch lines.
            /// </summary>
            private System.Windows.Controls.Canvas canvas;
            private IImGearPresentationController controller;
            private IImGearDisplayObject displayObject;
            private IImGearRectangle bounds;
            /// <summary>
            /// Device-space bounds are used for the hatching, while bounds keeps the mark-space
            /// rectangle given to the blocked-text mark.
            /// </summary>
            private IImGearRectangle deviceBounds;
            private ImGearOrientationModes orientation;
            /// <summary>
            /// Vertical distance, in device units, between the start points of two neighboring
            /// hatch lines.
            /// </summary>
            private double lineSpacing = 8d;
            private System.Windows.Media.Color lineColor = System.Windows.Media.Colors.Red;

            /// <summary>
            /// Captures the canvas, both forms of the bounds and the orientation once, so Draw
            /// needs no arguments.
            /// </summary>
            public ImagePlaceholder(ImGearARTImage artImageMark, IImGearDisplayObject displayObject, IImGearPresentationController presentController)
            {
                this.canvas = ((OperationContext)displayObject).DrawingCanvas;
                this.controller = presentController;
                this.displayObject = displayObject;
                this.bounds = (IImGearRectangle)((ImGearARTMark)artImageMark).Bounds;
                this.deviceBounds = this.controller.ConvertToDeviceRectangle((IImGearRectangle)((ImGearARTMark)artImageMark).Bounds);
                this.orientation = artImageMark.Orientation;
            }

            // Draws the placeholder.
            public void Draw()
            {
                // Hatching is drawn first, so the text added afterwards sits above the lines.
                this.DrawHatching();
                this.DrawBlockedText();
            }
            // Draws diagonal hatch lines clipped to the image bounds.
            private void DrawHatching()
            {
                // store paired grid line point in a list
                List<KeyValuePair<System.Windows.Point, System.Windows.Point>> list = new List<KeyValuePair<System.Windows.Point, System.Windows.Point>>();
                // Builds two families of diagonal lines. Each line spans the full width
                // horizontally and rises or falls by the same width vertically, which makes it run
                // at 45 degrees.
                double left = this.deviceBounds.Left;
                double top = this.deviceBounds.Top;
                double right = this.deviceBounds.Right;
                double bottom = this.deviceBounds.Bottom;
                double width = this.deviceBounds.Width;
                double height = this.deviceBounds.Height;
                // The first family runs down to the right. Starting a full width above the top
                // covers the top-right corner. Example: top 0, bottom 10, width 20, spacing 8
                // gives lines starting at y = -20, -12, -4 and 4.
                for (double num = top - width; num < bottom; num += this.lineSpacing)
                {
                    KeyValuePair<System.Windows.Point, System.Windows.Point> item = new KeyValuePair<System.Windows.Point, System.Windows.Point>(new System.Windows.Point(left, num), 
                        new System.Windows.Point(right, num + width));
                    list.Add(item);
                }
                // The second family runs up to the right and continues a full width past the
                // bottom to cover the bottom-right corner. Example: top 0, bottom 10, width 20
                // gives lines starting at y = 0, 8, 16 and 24.
                for (double num = top; num < bottom + width; num += this.lineSpacing)
                {
                    KeyValuePair<System.Windows.Point, System.Windows.Point> item = new KeyValuePair<System.Windows.Point, System.Windows.Point>(
                        new System.Windows.Point(left, num), new System.Windows.Point(right, num - width));
                    list.Add(item);
                }
                System.Windows.Media.RectangleGeometry geometry = new System.Windows.Media.RectangleGeometry();
                geometry.Rect = new System.Windows.Rect(left, top, width, height);
                foreach (KeyValuePair<System.Windows.Point, System.Windows.Point> pointPair in list)
                {
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                    line.Stroke = new System.Windows.Media.SolidColorBrush(this.lineColor);
                    line.StrokeThickness = 1.0;
                    line.X1 = pointPair.Key.X;
                    line.Y1 = pointPair.Key.Y;
                    line.X2 = pointPair.Value.X;
                    line.Y2 = pointPair.Value.Y;
                    // Each line gets its own clip to the device bounds, so the parts that reach
                    // outside the image rectangle are not shown.
                    line.Clip = new System.Windows.Media.RectangleGeometry
                    {
                        Rect = new System.Windows.Rect(left, top, width, height)
                    };
                    this.canvas.Children.Add(line);
                }
            }

            // Draws the blocked image text.
            private void DrawBlockedText()
            {
                // The localized blocked-image text is drawn through a temporary text mark over the
                // mark-space bounds. The text uses font size 16, is centered horizontally at the
                // top, and takes the image mark's orientation.
                new TextDrawer(new ImGearARTText(this.bounds, Locale.MarkBlockedTextString,
                    new ImGearRGBQuad(200))
                {
                    FontDisablePPM = true,
                    FontName = Locale.MarkFontName,
                    FontSize = 16f,
                    AlignmentH = ImGearAlignmentHModes.Center,
                    AlignmentV = ImGearAlignmentVModes.Top,
                    Orientation = this.orientation
                }, (OperationContext)this.displayObject, this.controller).Draw();
            }
        }
        // Checks if this ART popup text mark was hit at the specified point.
        public ImGearARTMarkHitTest HitTestARTPopupText(ImGearARTPopupText popupText, ImGearDoublePoint pt, IImGearDisplayObject canvas, IImGearPresentationController presentController, bool IsmarkOnly)
        {
            // Without IsmarkOnly the popup's own hit test result is returned unchanged.
            ImGearARTMarkHitTest result = new PopupTextHitTest(pt, popupText, (OperationContext)canvas, presentController).Execute();
            if (!IsmarkOnly) return result;

            // The popup's anchor point is converted to device coordinates and combined with the
            // popup size; the resulting rectangle is then converted to screen coordinates.
            IImGearPoint anchorPoint = presentController.ConvertToDevicePoint(new ImGearPoint(popupText.X, popupText.Y));
            IImGearSize popSize = popupText.GetPopupSize();
            IImGearRectangle boundbox = presentController.ConvertToScreenRectangle(new ImGearRectangle(anchorPoint.X, anchorPoint.Y, popSize.cX, popSize.cY));

            if (canvas.IsMarkSelected && result == ImGearARTMarkHitTest.Filled)
            {
                // A selected popup with a Filled result is refined against the eight handle points
                // of that screen rectangle.
                return HitTestARTMark(boundbox, pt, presentController);
            }
            return result;
        }

        // Moves the nested canvas with the specified name to the top of the drawing canvas.
        private static void BringCanvasToFront(System.Windows.Controls.Canvas drawingCanvas, string name)
        {
            // Moves the first exact-type nested Canvas whose name matches (or the first one at all
            // when the name is null) by removing it and adding it back at the end of Children, so
            // it renders last.
            System.Windows.Controls.Canvas canvas = null;
            foreach (System.Windows.UIElement uiElement in drawingCanvas.Children)
            {
                if (uiElement.GetType() == typeof(System.Windows.Controls.Canvas))
                {
                    canvas = (System.Windows.Controls.Canvas)uiElement;
                    if (name != null && string.CompareOrdinal(canvas.Name, name) != 0)
                    {
                        continue;
                    }
                    // Returning right after the move keeps the foreach from continuing over the
                    // collection it has just changed. With no matching canvas, nothing moves.
                    drawingCanvas.Children.Remove(uiElement);
                    drawingCanvas.Children.Add(uiElement);
                    return;
                }
            }
        }

        // Checks if the point hits the outline of the specified bounds.
        private static ImGearARTMarkHitTest HitTestBounds(ImGearRectangle bounds, ImGearPoint screenDevicePoint, int handlesize)
        {

            // The outline is passed as a closed path of five points, with the top-left corner
            // repeated at the end so the left edge is included. HandleSize sets the tolerance
            // around the edges.
            MarkUtility.Locator locator = new MarkUtility.Locator
            {
                HandleSize = handlesize,
                ScreenMouse = new System.Windows.Point((double)screenDevicePoint.X, (double)screenDevicePoint.Y),
                BoundaryPoints = new System.Windows.Point[]
                {
                    new System.Windows.Point((double)bounds.Left, (double)bounds.Top),
                    new System.Windows.Point((double)bounds.Right, (double)bounds.Top),
                    new System.Windows.Point((double)bounds.Right, (double)bounds.Bottom),
                    new System.Windows.Point((double)bounds.Left, (double)bounds.Bottom),
                    new System.Windows.Point((double)bounds.Left, (double)bounds.Top)
                }
            };

            // The Locator's Execute result maps to HitMarkUnit when true and to Filled when false.
            return !locator.Execute() ? 
                ImGearARTMarkHitTest.Filled : ImGearARTMarkHitTest.HitMarkUnit;
        }
    }
}
