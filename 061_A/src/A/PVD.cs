/*
 * Draws annotation marks and their selection adornments onto the WPF canvas of an MVD view, and
 * decides whether a pointer position hits a mark or one of its handles. Most Draw overloads hand
 * the mark to a per-type presentation helper, while rectangles, images, popups and selection
 * frames are built here from WPF shapes. The HitTestUnselected overloads first run a per-type hit
 * tester, then, when the mark is selected and handles are requested, narrow a Mark result to
 * Handle by testing squares around the selection points or corners. The handleSize field is
 * shared: Draw for a selected mark writes it and the hit tests read it. Image and popup drawing
 * take a page display by ref and may replace it, so the caller should keep the returned display
 * for the next call.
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

namespace A
{
    /// <summary>
    /// Every method reaches the canvas through a cast of the view to MVD, so the view passed in is
    /// expected to be an MVD.
    /// </summary>
    internal class PVD : J
    {
        /// <summary>
        /// Created on the first text hit test and reused afterwards; it is locked while
        /// ART_TextHitTest runs so that two text hit tests do not use it at the same time.
        /// </summary>
        System.Windows.Controls.TextBlock hitTestTextBlock;

        /// <summary>
        /// Shared by DrawHandle and DrawSelectionPoints, so a change here restyles both the frame
        /// handles and the point handles.
        /// </summary>
        public struct HandleStyle
        {
            public static readonly System.Windows.Media.Color Fill = System.Windows.Media.Colors.White;
            public static readonly System.Windows.Media.Color Stroke = System.Windows.Media.Colors.Blue;
            public static readonly int StrokeThickness = 1;
            public static readonly int Opacity = 0xff;
        }

        /// <summary>
        /// Side length of a handle square in canvas units; it starts at 8 and is replaced by the
        /// rounded size each time Draw for a selected mark runs, and the hit tests read whatever
        /// value was last stored.
        /// </summary>
        double handleSize = 8;

        private const int HalfOpacity = 127;
        /// <summary>
        /// White with alpha set to HalfOpacity, which is about half of the full 255.
        /// </summary>
        private System.Windows.Media.Color semiTransparentWhite = System.Windows.Media.Color.FromArgb(HalfOpacity, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B);

        /// <summary>
        /// obtains a stream to an embedded resource
        /// </summary>
        /// <param name="resourceName">resource name</param>
        /// <returns>stream containing the resource's data</returns>
        public static Stream GetResourceStream(string resourceName)
        {

            // Resources are searched in the assembly holding this code, not in the assembly that
            // calls it.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            String[] arrResources = currentAssembly.GetManifestResourceNames();


            // Manifest names carry a namespace prefix, so a suffix match lets a bare file name
            // such as "Tooltipborder.png" find it; when several names share the suffix, the first
            // in the array returned by GetManifestResourceNames is used.
            foreach (string resourceInAssembly in arrResources)
            {
                if (resourceInAssembly.EndsWith(resourceName))
                {
                    return currentAssembly.GetManifestResourceStream(resourceInAssembly);
                }
            }

            // No resource name ends with the requested text, so the caller gets null rather than
            // an exception.
            return null;

        }

        #region IMarkPresentation Members

        /// <summary>
        /// Builds the square that a handle drawn at the point covers. Example with handleSize 8 and
        /// point (100, 50): left 100 - 4 = 96, top 50 - 4 = 46, giving a rectangle (96, 46, 8, 8);
        /// the text hit test uses this square to test the callout handle.
        /// </summary>
        public IImGearRectangle GetHandleBounds(IImGearPoint point)
        {
            return new ImGearRectangle((int)Math.Round(point.X - handleSize / 2),
                                        (int)Math.Round(point.Y - handleSize / 2),
                                        (int)Math.Round(handleSize),
                                        (int)Math.Round(handleSize));
        }

        /// <summary>
        /// Adds one handle square, styled from HandleStyle, to the list; the list is only appended
        /// to, so the ref on it does not change which list the caller holds.
        /// </summary>
        private void DrawHandle(ref List<UIElement> items, ImGearPoint point)
        {
            Rectangle handle = new Rectangle();
            handle.Opacity = HandleStyle.Opacity;
            handle.Fill = new SolidColorBrush(HandleStyle.Fill);
            handle.Stroke = new SolidColorBrush(HandleStyle.Stroke);
            handle.StrokeThickness = HandleStyle.StrokeThickness;
            handle.Width = handleSize;
            handle.Height = handleSize;

            // Subtracting half the size moves the top-left corner so that the square's center, not
            // its corner, sits on the point.
            Canvas.SetLeft(handle, point.X - handleSize / 2);
            Canvas.SetTop(handle, point.Y - handleSize / 2);

            items.Add(handle);
        }

        /// <summary>
        /// Returns the shapes of a selection frame for the caller to add to the canvas. With
        /// handles it gives eight handle squares and adds a thin black outline to the view canvas
        /// itself; without handles it gives one rectangle stroked with a tiled image border.
        /// </summary>
        private IList<UIElement> DrawSelectionRectangle(IImGearRectangle selectionRect, ref MVD imageView, bool drawHandles)
        {

            List<UIElement> items = new List<UIElement>();

            if (drawHandles)
            {
                // Midpoints use Math.Round, which rounds halves to even: Left 10 and Width 21 give
                // 21 / 2.0 = 10.5, rounded to 10, so the midpoint is 20.
                int centreLeftRight = selectionRect.Left + (int)Math.Round(selectionRect.Width / 2.0);
                int centreTopBottom = selectionRect.Top + (int)Math.Round(selectionRect.Height / 2.0);

                // Eight handles go around the frame: the four corners and the midpoint of each
                // edge, starting at the left midpoint.
                DrawHandle(ref items, new ImGearPoint(selectionRect.Left, centreTopBottom));
                DrawHandle(ref items, new ImGearPoint(selectionRect.Left, selectionRect.Bottom));
                DrawHandle(ref items, new ImGearPoint(centreLeftRight, selectionRect.Bottom));
                DrawHandle(ref items, new ImGearPoint(selectionRect.Right, selectionRect.Bottom));
                DrawHandle(ref items, new ImGearPoint(selectionRect.Right, centreTopBottom));
                DrawHandle(ref items, new ImGearPoint(selectionRect.Right, selectionRect.Top));
                DrawHandle(ref items, new ImGearPoint(centreLeftRight, selectionRect.Top));
                DrawHandle(ref items, new ImGearPoint(selectionRect.Left, selectionRect.Top));

                Rectangle innerRect = new Rectangle();
                innerRect.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
                innerRect.StrokeThickness = 1.0;
                innerRect.Width = selectionRect.Width;
                innerRect.Height = selectionRect.Height;

                Canvas.SetLeft(innerRect, selectionRect.Left);
                Canvas.SetTop(innerRect, selectionRect.Top);

                // The outline goes onto the canvas during this call, before the caller adds the
                // returned handles, so it sits earlier in Children and the handles are drawn over
                // it.
                int index = imageView.canvas.Children.Add(innerRect);
            }
            else
            {
                // Frame used when handles are not wanted, for example for a mark that is shown but
                // not being edited.
                Rectangle noHandlesRect = new Rectangle();
                Canvas.SetLeft(noHandlesRect, selectionRect.Left);
                Canvas.SetTop(noHandlesRect, selectionRect.Top);
                // Odd sizes are rounded up to the next even number: a width of 21 becomes 22,
                // while 20 stays 20.
                noHandlesRect.Width = selectionRect.Width % 2 != 0 ? selectionRect.Width + 1 : selectionRect.Width;
                noHandlesRect.Height = selectionRect.Height % 2 != 0 ? selectionRect.Height + 1 : selectionRect.Height;

                // The border image is decoded from the embedded resource each time this branch
                // runs.
                BitmapImage bi = new BitmapImage();
                Stream stream = PVD.GetResourceStream("Tooltipborder.png");
                bi.BeginInit();
                bi.StreamSource = stream;
                bi.EndInit();

                ImageBrush brush = new ImageBrush();
                brush.ImageSource = bi;
                brush.TileMode = TileMode.Tile;
                // The image is repeated in fixed 4x4 tiles in canvas units rather than stretched
                // over the whole rectangle, which keeps the pattern the same size on frames of any
                // size; the stroke thickness of 4 matches the tile size.
                brush.Viewport = new Rect(0, 0, 4, 4);
                brush.ViewportUnits = BrushMappingMode.Absolute;
                brush.Stretch = Stretch.None;

                noHandlesRect.Stroke = brush;
                noHandlesRect.StrokeThickness = 4;

                items.Add(noHandlesRect);
            }

            return items;
        }
        /// <summary>
        /// Makes one handle square per point, in input order, styled the same way as DrawHandle; an
        /// empty array gives an empty list.
        /// </summary>
        private IList<UIElement> DrawSelectionPoints(ImGearPoint[] selectionPoints)
        {
            List<UIElement> items = new List<UIElement>();
            foreach (ImGearPoint p in selectionPoints)
            {
                Rectangle handle = new Rectangle();
                handle.Opacity = HandleStyle.Opacity;
                handle.Fill = new SolidColorBrush(HandleStyle.Fill);
                handle.Stroke = new SolidColorBrush(HandleStyle.Stroke);
                handle.StrokeThickness = HandleStyle.StrokeThickness;
                handle.Width = this.handleSize;
                handle.Height = this.handleSize;

                Canvas.SetLeft(handle, p.X - handleSize / 2);
                Canvas.SetTop(handle, p.Y - handleSize / 2);

                items.Add(handle);
            }

            return items;
        }
        /// <summary>
        /// Removes what earlier draw calls put on the view canvas before the next redraw.
        /// </summary>
        public void ClearSelectionPresentations(IMarkView view)
        {
            ImGearDisplayScaleSettings settings = ((MVD)view).settings;


            // When the scale settings ask only for a layout update, image display canvases are
            // kept so they need not be rendered again; in every other case the whole canvas is
            // cleared.
            if (settings is ImGearWpfDisplayScaleSettings && (settings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly)
            {
                Canvas canvas = ((MVD)view).canvas;

                // Walks backwards so that removing a child does not shift the index of a child not
                // yet visited.
                for (int childIndex = canvas.Children.Count - 1; childIndex >= 0; childIndex--)
                {
                    UIElement element = canvas.Children[childIndex];

                    // The exact-type test means only plain Canvas children survive this step; any
                    // other element, including a class derived from Canvas, is removed.
                    if (element.GetType() != typeof(Canvas)) // allow image features to remain.
                    {
                        canvas.Children.Remove(element);
                        continue;
                    }
                    Canvas pageDisplayCanvas = element as Canvas;
                    if (pageDisplayCanvas != null)
                    {
                        string tag = pageDisplayCanvas.Tag as string;
                        if (!string.IsNullOrEmpty(tag))
                        {
                            // Line, polyline, protractor, ruler and polyruler marks draw into
                            // their own Canvas tagged with their type name, and those canvases are
                            // removed while other tagged or untagged Canvas children stay.
                            if ((tag == typeof(ImageGear.ART.ImGearARTLine).Name) ||
                                (tag == typeof(ImageGear.ART.ImGearARTPolyline).Name) ||
                                (tag == typeof(ImageGear.ART.ImGearARTProtractor).Name) ||
                                (tag == typeof(ImageGear.ART.ImGearARTRuler).Name) ||
                                (tag == typeof(ImageGear.ART.ImGearARTPolyRuler).Name))
                            {
                                canvas.Children.Remove(element);
                            }
                        }
                    }
                }
            }
            else
            {
                ((MVD)view).canvas.Children.Clear();
            }
        }
        /// <summary>
        /// Affects only the children present now; elements added to the canvas later keep their
        /// default hit-test visibility.
        /// </summary>
        public void DisableHitTest(IMarkView view)
        {
            foreach (UIElement element in ((MVD)view).canvas.Children)
            {
                element.IsHitTestVisible = false;
            }
        }
        /// <summary>
        /// Draws the selection adornment of a mark, chosen by its SelectionType: a frame for
        /// Rectangle, handles on each point for Points, and nothing for any other type.
        /// </summary>
        public void Draw(ImGearARTMark artMark, IMarkView view, CoordinatesTransactions transactions, double handleSize, bool drawHandles)
        {
            // The rounded size is stored in the field so that the handle hit tests use the size
            // that was last drawn; 7.6 is stored as 8.
            this.handleSize = (int)Math.Round(handleSize);
            MVD mView = view as MVD;
            Canvas drawingCanvas = mView.canvas;

            // If the imageView control has been disposed, there should no longer be a canvas.
            if (drawingCanvas == null)
            {
                return;
            }

            ImGearARTSelectionType selType = artMark.SelectionType;
            switch (selType)
            {
                case ImGearARTSelectionType.Rectangle:
                    // A closed popup shows only its icon, so no selection frame is drawn for it.
                    ImGearARTPopupText markTry = artMark as ImGearARTPopupText;
                    if (markTry != null)
                    {
                        if (markTry.IsOpen == false)
                        {
                            return;
                        }
                    }
                    // The mark bounds are converted with the transactions object before drawing,
                    // so the frame is in the same coordinates as the canvas.
                    IImGearRectangle markRect = transactions.GetImageFromScreen(artMark.Bounds);
                    foreach (UIElement element in DrawSelectionRectangle(markRect, ref mView, drawHandles))
                    {
                        drawingCanvas.Children.Add(element);
                    }

                    // A text mark with a callout also gets one handle at the callout's tip.
                    if (artMark is ImGearARTText)
                    {
                        ImGearARTText text = (ImGearARTText)artMark;
                        if (text.Callout != null)
                        {
                            // The callout is stored relative to the text bounds' top-left corner:
                            // bounds at Left 100, Top 40 and a callout of (15, -20) give the point
                            // (115, 20) before conversion.
                            IImGearPoint callout = new ImGearPoint()
                            {
                                X = text.Callout.X + text.Bounds.Left,
                                Y = text.Callout.Y + text.Bounds.Top,
                            };

                            callout = transactions.GetImageFromScreen(callout);
                            ImGearPoint ip = new ImGearPoint(callout);
                            ImGearPoint[] pt = new ImGearPoint[]
                                {
                                    new ImGearPoint(ip)
                                };
                            IList<UIElement> elements = DrawSelectionPoints(pt);
                            // DrawSelectionPoints returns one element per point and exactly one
                            // point is passed, so the first element is the only one.
                            drawingCanvas.Children.Add(elements[0] as UIElement);
                        }

                    }

                    break;

                case ImGearARTSelectionType.Points:
                    if (artMark.SelectionPoints != null)
                    {
                        IList<ImGearPoint> ptList = artMark.SelectionPoints;
                        // The array has one slot per selection point and is filled in the same
                        // order, so handle i matches selection point i.
                        ImGearPoint[] selectedPoints = new ImGearPoint[ptList.Count];
                        for (int i = 0; i < ptList.Count; ++i)
                        {
                            IImGearPoint imagePoint = transactions.GetImageFromScreen(ptList[i]);
                            selectedPoints[i].X = imagePoint.X;
                            selectedPoints[i].Y = imagePoint.Y;
                        }

                        foreach (UIElement element in DrawSelectionPoints(selectedPoints))
                        {
                            drawingCanvas.Children.Add(element);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws a filled rectangle mark; the shape, its fill and its optional border come from
        /// ImGearWpfShapeFactory.
        /// </summary>
        public void Draw(ImGearARTRectangle rect, IMarkView view, CoordinatesTransactions transactions)
        {
            Canvas drawingCanvas = ((MVD)view).canvas;

            // If the imageView control has been disposed, there should no longer be a canvas.
            if (drawingCanvas == null)
            {
                return;
            }

            IImGearRectangle selection = transactions.GetImageFromScreen(rect.Bounds);

            // Without a border all three border values stay null, and that is what the shape
            // factory receives.
            int? borderWidth = null;
            IImGearRGBQuad borderColor = null;
            ImGearARTPenStyle? borderStyle = null;

            if (rect.Border != null)
            {
                // The border width is converted with the same transactions object as the bounds so
                // that it scales with them.
                borderWidth = transactions.GetImageFromScreen(rect.Border.Width);
                borderColor = rect.Border.Color;
                borderStyle = rect.Border.Style;
            }

            // A highlighter is always drawn at full opacity 255, whatever Opacity the mark holds.
            int opacity = rect.IsHighlighter ? 255 : rect.Opacity;

            Rectangle rectDisplay = ImGearWpfShapeFactory.GetRectElement(selection, opacity, rect.FillColor, borderWidth, borderColor, borderStyle);
            drawingCanvas.Children.Add(rectDisplay);
        }

        /// <summary>
        /// Text layout and drawing are done entirely by ART_TextPresentationBase.
        /// </summary>
        public void Draw(ImGearARTText text, IMarkView view, CoordinatesTransactions transactions)
        {
            var helper = new ART_TextPresentationBase(text, ((MVD)(object)view), transactions);
            helper.Draw();
        }

        #region Draw Image
        /// <summary>
        /// Moves a plain Canvas child to the end of Children, which draws it over its siblings when
        /// their ZIndex values are equal. With a null id the first plain Canvas is moved; otherwise
        /// the first one whose Name matches ordinally is moved, and if none matches nothing
        /// changes.
        /// </summary>
        private static void MoveCanvasToTop(Canvas canvas, string elementId)
        {
            Canvas imageMarkCanvas = null;

            foreach (var child in canvas.Children)
            {
                if (child.GetType() == typeof(Canvas))
                {
                    imageMarkCanvas = (Canvas)child;

                    // A Canvas whose name does not match is skipped and the search goes on.
                    if (elementId != null && String.CompareOrdinal(imageMarkCanvas.Name, elementId) != 0)
                    {
                        continue;
                    }

                    // Removing and adding again is how the child is placed at the end of the
                    // collection.
                    canvas.Children.Remove(imageMarkCanvas);
                    canvas.Children.Add(imageMarkCanvas);
                    return;
                }
            }
        }


        /// <summary>
        /// Draws an image mark through a page display held by the caller. With no display or no
        /// page a placeholder is drawn instead; otherwise the display is fitted to the mark bounds,
        /// drawn onto the canvas, and then given its border, transparency and visibility.
        /// </summary>
        public void Draw(ImGearARTImage image, IMarkView view, CoordinatesTransactions transactions,
            ref IImGearPageDisplay display)
        {
            MVD imageView = (MVD)view;

            IImGearRectangle destination = transactions.GetImageFromScreen(image.Bounds);

            // Without a page there is nothing to render, so a visible mark gets the hatched
            // placeholder and a hidden one draws nothing.
            if (display == null || display.Page == null)
            {
                if (image.Visible)
                {
                    var helper = new ImagePlaceholderPresentation(image, view, transactions);
                    helper.Draw();
                }

                return;
            }

            ImGearPresentationPageDisplay presentationPageDisplay;
            // A plain display is wrapped in a presentation display and written back through ref,
            // so the caller holds the wrapper and the next call uses it as it is.
            if (display is ImGearPresentationPageDisplay)
            {
                presentationPageDisplay = display as ImGearPresentationPageDisplay;
            }
            else
            {
                presentationPageDisplay = new ImGearPresentationPageDisplay((ImGearPageDisplay)(object)display);
                display = presentationPageDisplay;
            }

            // Device and clip rectangles both equal the converted mark bounds, so the image is
            // laid out inside the mark and nothing outside it is painted.
            presentationPageDisplay.Layout.DeviceRect.Left = destination.Left;
            presentationPageDisplay.Layout.DeviceRect.Top = destination.Top;
            presentationPageDisplay.Layout.DeviceRect.Right = destination.Right;
            presentationPageDisplay.Layout.DeviceRect.Bottom = destination.Bottom;
            presentationPageDisplay.Layout.ClipRect.Left = destination.Left;
            presentationPageDisplay.Layout.ClipRect.Top = destination.Top;
            presentationPageDisplay.Layout.ClipRect.Right = destination.Right;
            presentationPageDisplay.Layout.ClipRect.Bottom = destination.Bottom;

            // Get alignment and fit mode based on the mark and page
            ART_ImagePresentationBase baseClass = new ART_ImagePresentationBase();
            // Alignment and fit mode are worked out from the page and the mark's own settings,
            // then copied onto the display layout.
            baseClass.GetAlignmentAndFitMode(transactions.Page, image.FitMode, image.AlignmentH, image.AlignmentV);
            presentationPageDisplay.Layout.Alignment.Horizontal = baseClass.HorizontalAlignment;
            presentationPageDisplay.Layout.Alignment.Vertical = baseClass.VerticalAlignment;
            presentationPageDisplay.Layout.FitMode = baseClass.FitMode;

            // Clear background
            presentationPageDisplay.Background.Mode = ImGearBackgroundModes.None;

            // Set orientation of image display
            ImGearOrientation orientation = ImGearOrientation.Concatenate(transactions.Page, image.Orientation);

            ImGearRenderSettings renderingSettings = new ImGearRenderSettings();
            // Raster pages use the view's scale settings; other page kinds use native display
            // scale settings.
            renderingSettings.ImageScaleSettings = (display.Page is ImGearRasterPage) ? imageView.settings : new ImGearNativeDisplayScaleSettings();
            renderingSettings.DrawImage = true;

            // The canvas takes its size from the scrollable view's client area if there is one,
            // otherwise from a parent Canvas; if neither applies its size is left as it is.
            if (imageView.ScrollableView != null)
            {
                imageView.canvas.Width = imageView.ScrollableView.ClientRectangle.Width;
                imageView.canvas.Height = imageView.ScrollableView.ClientRectangle.Height;
            }

            else if (imageView.canvas.Parent is System.Windows.Controls.Canvas)
            {
                var parent = imageView.canvas.Parent as System.Windows.Controls.Canvas;

                imageView.canvas.Width = parent.Width;
                imageView.canvas.Height = parent.Height;
            }

            presentationPageDisplay.Orientation.Value = orientation.Value;
            // The display's own canvas is moved to the end before drawing, so the image is drawn
            // over the other children.
            MoveCanvasToTop(imageView.canvas, ((ImGearPageDisplay)presentationPageDisplay.InternalUseOnly()).Name);
            presentationPageDisplay.DrawToCanvas(imageView.canvas, renderingSettings);

            // Finds the canvas that DrawToCanvas filled, by the display's name, so that
            // transparency and visibility can be applied to it.
            Canvas imageMarkCanvas = GetImageMarkContainerCanvas(((MVD)view).canvas, ((ImGearPageDisplay)(object)display.InternalUseOnly()).Name);

            // Add rectangle stroke
            if (image.Border != null)
            {
                // A border is drawn only with a positive width and a color, and it goes onto the
                // view canvas rather than into the image's own canvas.
                if (image.Border.Width > 0 && image.Border.Color != null)
                {
                    Rectangle border = GetRectangleElement(destination, image.Border, transactions);
                    int index = imageView.canvas.Children.Add(border);
                }
            }

            if (imageMarkCanvas != null)
            {
                // Check if we actually need to render transparent image
                ImGearWpfDisplayScaleSettings settings = renderingSettings.ImageScaleSettings as ImGearWpfDisplayScaleSettings;

                // Transparency is applied only on a full render, not on a layout-only update, and
                // only when the page defines a transparency color and the container's first child
                // is the rendered Image.
                if (settings == null || (settings.UpdateLayoutOnly == false))
                {
                    if (presentationPageDisplay.Page.Transparency != null)
                    {
                        if (imageMarkCanvas.Children.Count > 0)
                        {
                            if (imageMarkCanvas.Children[0] is Image)
                            {
                                Image renderingImage = imageMarkCanvas.Children[0] as Image;
                                System.Windows.Media.Color transparencyColor = new System.Windows.Media.Color()
                                {
                                    R = display.Page.Transparency.DisplayColor.Red,
                                    G = display.Page.Transparency.DisplayColor.Green,
                                    B = display.Page.Transparency.DisplayColor.Blue,
                                };

                                bool success = new ImGearWpfTransparencyHelper(renderingImage, transparencyColor).ApplyTransparencyColor();
                            }
                        }
                    }
                }

                // Visibility is set after drawing, so a hidden image mark is still laid out but
                // collapsed.
                imageMarkCanvas.Visibility = image.Visible ? Visibility.Visible : Visibility.Collapsed;
            } // imageMarkCanvas != null
        }

        /// <summary>
        /// Builds the border rectangle of an image mark at the given bounds, with a converted
        /// stroke width, an opaque stroke color and the dash pattern of the pen style.
        /// </summary>
        private Rectangle GetRectangleElement(IImGearRectangle rect, ImGearARTBorder border, CoordinatesTransactions transactions)
        {
            Rectangle element = new Rectangle();
            double thickness = transactions.GetImageFromScreen(border.Width);

            // A converted width of exactly 1 is drawn as 0.5; every other width is used unchanged.
            if (thickness == 1)
            {
                thickness = .5;
            }

            element.Width = rect.Width;
            element.Height = rect.Height;
            Canvas.SetLeft(element, rect.Left);
            Canvas.SetTop(element, rect.Top);
            element.StrokeThickness = thickness;
            // The first argument 255 gives the border full opacity whatever the mark's own opacity
            // is.
            element.Stroke = new SolidColorBrush(ImGearWpfPresentationHelper.ColorBrush(255, border.Color));

            SetDashPattern(element.StrokeDashArray, border.Style);

            return element;
        }

        /// <summary>
        /// Applies the pen style's dash pattern to the collection: no pattern clears it, which
        /// gives a solid line, and a pattern is added onto whatever the collection already holds.
        /// </summary>
        private static void SetDashPattern(System.Windows.Media.DoubleCollection dashArray, ImGearARTPenStyle style)
        {
            double[] dashPattern = ImGearWpfPresentationHelper.DashPatternFromIndex(style);

            if (dashPattern == null)
            {
                dashArray.Clear();
            }
            else
            {
                for (int i = 0; i < dashPattern.Length; i++)
                {
                    dashArray.Add(dashPattern[i]);
                }
            }
        }

        /// <summary>
        /// Gets the Canvas element that corresponds to a page display with a name
        /// </summary>
        public static Canvas GetImageMarkContainerCanvas(Canvas drawingCanvas, string name)
        {
            Canvas pageDisplayCanvas = null;
            Canvas matchedCanvas = null;
            // Only children whose type is exactly Canvas are looked at; the first match ends the
            // search, and null is returned when none matches.
            foreach (var child in drawingCanvas.Children)
            {
                if (child.GetType() == typeof(Canvas))
                {
                    pageDisplayCanvas = child as Canvas;
                    // Without a name the first plain Canvas whose first child is an Image is taken
                    // as the image container.
                    if (name == null)
                    {
                        if (pageDisplayCanvas.Children[0] is Image)
                        {
                            matchedCanvas = pageDisplayCanvas;
                            break;
                        }
                    }
                    else if (String.CompareOrdinal(pageDisplayCanvas.Name, name) == 0)
                    {
                        matchedCanvas = pageDisplayCanvas;
                        break;
                    }
                }
            }
            return matchedCanvas;
        }
        #endregion
        #region Draw Basic Marks
        /// <summary>
        /// Each basic mark type is drawn by a new presentation helper made for one call, which
        /// receives the mark, the MVD view and the transactions.
        /// </summary>
        public void Draw(ImGearARTPolygon poly, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_PolygonPresentationBase(poly, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTPolyline line, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_PolylinePresentationBase(line, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTLine line, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_LinePresentationBase(line, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTEllipse ellipse, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_EllipsePresentationBase(ellipse, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTRuler line, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_RulerPresentationBase(line, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTPolyRuler line, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_PolyRulerPresentationBase(line, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTProtractor line, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_ProtractorPresentationBase(line, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTPoint point, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_PointPresentationBase(point, ((MVD)(object)view), transactions).Draw();
        }
        public void Draw(ImGearARTCurve curve, IMarkView view, CoordinatesTransactions transactions)
        {
            new ART_CurvePresentationBase(curve, ((MVD)(object)view), transactions).Draw();
        }
        /// <summary>
        /// Custom marks are drawn by the controller registered for their UserType; with no
        /// controller nothing is drawn.
        /// </summary>
        public void Draw(ImGearARTCustomMark mark, IMarkView view, CoordinatesTransactions transactions)
        {
            ImGearARTCustomPresentationController controller = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
            if (controller != null)
            {
                controller.DrawCustomMark(mark, view, transactions);
            }
        }

        #endregion
        #region HitTest for selected and unselected basic marks

        #region Unselected ART_Line
        /// <summary>
        /// Runs the line's own hit test; if the caller wants handles and the selected line was hit,
        /// the result becomes Handle when the point is near the start or end point, and stays Mark
        /// otherwise.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTLine line, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_LineHitTest(point, line, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            // Handle testing applies only to a selected mark whose body was hit; a miss is
            // returned unchanged.
            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(line.StartPoint, line.EndPoint, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Text
        /// <summary>
        /// Hit-tests a text mark, checking its callout handle first; a hit on the body of a
        /// selected text mark is then narrowed to a handle using the frame outline or its eight
        /// handle squares.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTText text, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            if (this.hitTestTextBlock == null)
            {
                this.hitTestTextBlock = new System.Windows.Controls.TextBlock();
            }

            if (view.IsMarkSelected)
            {
                if (text.Callout != null)
                {
                    // The probe point is truncated to whole units, so (10.9, 5.2) is tested as
                    // (10, 5).
                    ImGearPoint datapoint = new ImGearPoint((int)point.X, (int)point.Y);
                    IImGearPoint callout = new ImGearPoint()
                    {
                        X = text.Callout.X + text.Bounds.Left,
                        Y = text.Callout.Y + text.Bounds.Top,
                    };

                    // The callout tip is built from the bounds offset and converted as in Draw, so
                    // the tested square matches where the callout handle was drawn.
                    callout = transaction.GetImageFromScreen(callout);
                    IImGearRectangle r_callout = GetHandleBounds(callout);
                    if (r_callout.Contains(datapoint))
                    {
                        return ImGearARTMarkHitTest.Handle;
                    }
                }
            }

            ImGearARTMarkHitTest res = ImGearARTMarkHitTest.Mark;
            // The lock keeps any other hit test from using the shared TextBlock while this one
            // runs.
            lock (this.hitTestTextBlock)
            {
                res = new ART_TextHitTest(point, text, hitTestTextBlock, view, transaction).HitTest();
            }

            // Without handle testing, a selected text mark reports Handle when the point lies on
            // the frame outline, using the stored handleSize as its thickness.
            if (!requestHandleHitTest)
            {
                if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
                {
                    IImGearDoublePoint tranformedPoint = transaction.GetScreenFromImage(point);
                    ImGearPoint screenPoint = new ImGearPoint((int)tranformedPoint.X, (int)tranformedPoint.Y);
                    res = HitTestOnSelectionRectangle(text.Bounds, screenPoint, (int)Math.Round(handleSize));
                }
            }
            else
            {
                // With handle testing, a Handle result needs the point to fall inside one of the
                // eight squares at the frame's corners and edge midpoints.
                if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
                {
                    return HitTestSelectionRectangle(text.Bounds, point, transaction);
                }

            }

            return res;
        }
        #endregion

        #region Unselected ART_Ellipse
        /// <summary>
        /// Unlike most overloads here, a selected ellipse is checked against its frame even when
        /// handles are not requested: the squares test is used with handles and the outline test
        /// without them.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTEllipse ellipse, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_EllipseHitTest(point, ellipse, ((MVD)(object)view), transaction).HitTest();

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                if (requestHandleHitTest)
                {
                    return HitTestSelectionRectangle(ellipse.Bounds, point, transaction);
                }
                else
                {
                    var tranformedPoint = transaction.GetScreenFromImage(point);
                    ImGearPoint screenPoint = new ImGearPoint((int)tranformedPoint.X, (int)tranformedPoint.Y);
                    res = HitTestOnSelectionRectangle(ellipse.Bounds, screenPoint, (int)Math.Round(handleSize));
                }
            }

            return res;
        }
        #endregion

        #region Unselected ART_Polygon
        /// <summary>
        /// Selected polygons are tested against a square around every selection point, not just the
        /// first and last.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTPolygon polygon, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_PolygonHitTest(point, polygon, ((MVD)(object)view), transaction).HitTest();
            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(polygon.SelectionPoints, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Polyline
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTPolyline polyline, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_PolylineHitTest(point, polyline, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(polyline.SelectionPoints, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Rectangle
        /// <summary>
        /// Rectangles use the eight frame squares built from their bounds rather than their own
        /// selection points.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTRectangle rect, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_RectangleHitTest(point, rect, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionRectangle(rect.Bounds, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Ruler
        /// <summary>
        /// Only the ruler's two end points can be handles; a hit elsewhere on a selected ruler
        /// stays Mark.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTRuler ruler, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_RulerHitTest(point, ruler, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected)
            {
                if (res == ImGearARTMarkHitTest.Mark)
                {
                    return HitTestSelectionPoints(ruler.StartPoint, ruler.EndPoint, point, transaction);
                }
            }

            return res;
        }
        #endregion

        #region Unselected ART_PolyRuler
        /// <summary>
        /// Every selection point of the polyruler is tested as a possible handle.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTPolyRuler line, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_PolyRulerHitTest(point, line, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(line.SelectionPoints, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Protractor
        /// <summary>
        /// Only the protractor's start and end points are tested as handles.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTProtractor line, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_ProtractorHitTest(point, line, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(line.StartPoint, line.EndPoint, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Point
        /// <summary>
        /// Here the first argument is the point mark and tranformPt is the probe position; handles
        /// are tested on the eight squares of the mark's bounds.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTPoint point, ImGearDoublePoint tranformPt, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_PointHitTest(tranformPt, point, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected)
            {
                if (res == ImGearARTMarkHitTest.Mark)
                {
                    return HitTestSelectionRectangle(point.Bounds, tranformPt, transaction);
                }
            }

            return res;
        }
        #endregion

        #region Unselected ART_Curve
        /// <summary>
        /// Every selection point of the curve is tested as a possible handle.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTCurve curve, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest res = new ART_CurveHitTest(point, curve, ((MVD)(object)view), transaction).HitTest();

            if (!requestHandleHitTest)
            {
                return res;
            }

            if (view.IsMarkSelected && res == ImGearARTMarkHitTest.Mark)
            {
                return HitTestSelectionPoints(curve.SelectionPoints, point, transaction);
            }

            return res;
        }
        #endregion

        #region Unselected ART_Mark

        /// <summary>
        /// Fallback for mark types with no overload of their own: always the eight-square test on
        /// the bounds, with no body test first, so a miss reports Mark.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTMark mark, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            return HitTestSelectionRectangle(mark.Bounds, point, transaction);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns Handle for the first point whose square contains the probe, and Mark if none
        /// does or the array is empty.
        /// </summary>
        private ImGearARTMarkHitTest HitTestSelectionPoints(ImGearPoint[] ptArr, ImGearDoublePoint point, CoordinatesTransactions transaction)
        {
            foreach (ImGearPoint _pt in ptArr)
            {
                // The probe is converted and truncated to whole units on each pass; the value is
                // the same every time, since neither the probe nor the transactions change in the
                // loop.
                IImGearDoublePoint throwIgnore = transaction.GetScreenFromImage(point);

                ImGearPoint pt2 = new ImGearPoint((int)throwIgnore.X, (int)throwIgnore.Y);
                // Half the handle size is converted and rounded to give the margin: with
                // handleSize 8 and no scaling, margin 4 and side 8, so a point at (100, 50) gives
                // the square (96, 46, 8, 8).
                int margin = (int)Math.Round(transaction.GetScreenFromImage((double)handleSize / 2));

                int w = margin * 2;
                ImGearRectangle rect = new ImGearRectangle(_pt.X - margin, _pt.Y - margin, w, w);
                if (rect.Contains(pt2))
                {
                    return ImGearARTMarkHitTest.Handle;
                }
            }

            return ImGearARTMarkHitTest.Mark;
        }


        /// <summary>
        /// Same test as the array overload, for a list of points.
        /// </summary>
        private ImGearARTMarkHitTest HitTestSelectionPoints(IList<ImGearPoint> ptArr, ImGearDoublePoint point, CoordinatesTransactions transaction)
        {
            foreach (ImGearPoint _pt in ptArr)
            {
                IImGearDoublePoint throwIgnore = transaction.GetScreenFromImage(point);

                ImGearPoint pt2 = new ImGearPoint((int)throwIgnore.X, (int)throwIgnore.Y);
                int margin = (int)Math.Round(transaction.GetScreenFromImage((double)handleSize / 2));

                int w = margin * 2;
                ImGearRectangle rect = new ImGearRectangle(_pt.X - margin, _pt.Y - margin, w, w);
                if (rect.Contains(pt2))
                {
                    return ImGearARTMarkHitTest.Handle;
                }
            }

            return ImGearARTMarkHitTest.Mark;
        }

        /// <summary>
        /// Packs the two end points into an array so that lines, rulers and protractors share the
        /// array test.
        /// </summary>
        private ImGearARTMarkHitTest HitTestSelectionPoints(ImGearPoint lhs, ImGearPoint rhs, ImGearDoublePoint point, CoordinatesTransactions transaction)
        {
            ImGearPoint[] ptArr = new ImGearPoint[2] { lhs, rhs };
            return HitTestSelectionPoints(ptArr, point, transaction);
        }

        /// <summary>
        /// Tests the probe against squares at the four corners and the four edge midpoints of a
        /// rectangle.
        /// </summary>
        private ImGearARTMarkHitTest HitTestSelectionRectangle(IImGearRectangle selectionRect, ImGearDoublePoint point, CoordinatesTransactions transaction)
        {
            int centreLeftRight = (int)Math.Round((double)selectionRect.Left + (selectionRect.Width / 2));
            int centreTopBottom = (int)Math.Round((double)selectionRect.Top + (selectionRect.Height / 2));

            // The points go clockwise from the top-left corner; the order only decides which
            // square is tested first, and any match gives the same Handle result.
            ImGearPoint[] ptArr = new ImGearPoint[8];
            ptArr[0] = new ImGearPoint(selectionRect.Left, selectionRect.Top);
            ptArr[1] = new ImGearPoint(centreLeftRight, selectionRect.Top);
            ptArr[2] = new ImGearPoint(selectionRect.Right, selectionRect.Top);

            ptArr[3] = new ImGearPoint(selectionRect.Right, centreTopBottom);
            ptArr[4] = new ImGearPoint(selectionRect.Right, selectionRect.Bottom);
            ptArr[5] = new ImGearPoint(centreLeftRight, selectionRect.Bottom);
            ptArr[6] = new ImGearPoint(selectionRect.Left, selectionRect.Bottom);

            ptArr[7] = new ImGearPoint(selectionRect.Left, centreTopBottom);

            return HitTestSelectionPoints(ptArr, point, transaction);
        }
        #endregion
        #endregion


        /// <summary>
        /// A custom mark's controller decides handle hits; with no controller the mark is reported
        /// as hit, so Mark is the default.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTCustomMark mark, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTCustomPresentationController controller = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
            if (controller != null)
            {
                return controller.CustomHandleHitTest(mark, view, transaction, point);
            }

            // default
            return ImGearARTMarkHitTest.Mark;
        }

        #region POP-UP Functions for viewer presentation handlers

        /// <summary>
        /// Draws a popup text mark, using the view's PopupTextIcon as the icon page. The display
        /// passed by ref is wrapped, created or set to null as needed, so that the caller keeps the
        /// display that matches the current icon.
        /// </summary>
        public void Draw(ImGearARTPopupText popupText, IMarkView view, CoordinatesTransactions transactions, ref IImGearPageDisplay popupDisplay)
        {
            ImGearPresentationPageDisplay presentationDisplay = null;
            if (popupDisplay is ImGearPresentationPageDisplay)
            {
                presentationDisplay = popupDisplay as ImGearPresentationPageDisplay;
            }
            else if (popupDisplay != null)
            {
                presentationDisplay = new ImGearPresentationPageDisplay((ImGearPageDisplay)(object)popupDisplay);
                popupDisplay = presentationDisplay;
            }

            // With an icon the display must show it, so one is created if missing and its page is
            // replaced if different; without an icon the display is dropped and the helper gets
            // null.
            if (view.PopupTextIcon != null)
            {
                if (popupDisplay == null)
                {
                    presentationDisplay = new ImGearPresentationPageDisplay((ImGearPage)view.PopupTextIcon, ImGearPageDisplay.GetDefaultDisplaySettings());
                    popupDisplay = presentationDisplay;
                }
                // Reference comparison, so the page is replaced only when it is a different
                // object, not when it merely holds the same content.
                if ((object)presentationDisplay.Page != (object)view.PopupTextIcon)
                {
                    presentationDisplay.Page = view.PopupTextIcon;
                }
            }
            else
            {
                popupDisplay = null;
                presentationDisplay = null;
            }

            ART_PopupTextPresentationBase helper = new ART_PopupTextPresentationBase(popupText, ((MVD)(object)view), transactions, presentationDisplay);
            helper.Draw();

        }

        /// <summary>
        /// Hit-tests a popup text mark; when handles are requested and the selected popup's body
        /// was hit, the eight-square test runs on the rectangle of the open popup.
        /// </summary>
        public ImGearARTMarkHitTest HitTestUnselected(ImGearARTPopupText mark, ImGearDoublePoint point, IMarkView view, CoordinatesTransactions transaction, bool requestHandleHitTest)
        {
            ImGearARTMarkHitTest test = new ART_PopupTextHitTest(point, mark, ((MVD)(object)view), transaction).HitTest();
            if (requestHandleHitTest == false)
                return test;

            // The popup rectangle starts at the mark's X and Y and takes the size reported by
            // GetPopupSize; it is converted one way and then back, as the frame is drawn, before
            // the handle test.
            IImGearPoint popupPointGetData_ImageBased = transaction.GetImageFromScreen(new ImGearPoint() { X = mark.X, Y = mark.Y });
            IImGearSize size = mark.GetPopupSize();
            var tranformedRect = transaction.GetScreenFromImage((IImGearRectangle)new ImGearRectangle(popupPointGetData_ImageBased.X, popupPointGetData_ImageBased.Y, size.cX, size.cY));


            if (view.IsMarkSelected)
            {
                if (test == ImGearARTMarkHitTest.Mark)
                {
                    return HitTestSelectionRectangle(tranformedRect, point, transaction);
                }
            }

            return test;
        }

        /// <summary>
        /// Reports Handle when the point lies within a band of the given thickness around the
        /// rectangle's outline, anywhere along its four edges, and Mark otherwise.
        /// </summary>
        static ImGearARTMarkHitTest HitTestOnSelectionRectangle(ImGearRectangle rect, ImGearPoint point, int handleSize)
        {
            ImGearWpfPresentationHelper.HitTestSelectionRectangle hitTestSelectionRectangle = new ImGearWpfPresentationHelper.HitTestSelectionRectangle();

            hitTestSelectionRectangle.PointOfInterest = new System.Windows.Point(point.X, point.Y);

            // Five points with the first repeated at the end form a closed path, so the left edge
            // from bottom back to top is tested too.
            hitTestSelectionRectangle.PointsToBeTested = new System.Windows.Point[5]
                {
                 new System.Windows.Point(rect.Left,rect.Top),
                 new System.Windows.Point(rect.Right, rect.Top),
                 new System.Windows.Point(rect.Right, rect.Bottom),
                 new System.Windows.Point(rect.Left,rect.Bottom),
                 new System.Windows.Point(rect.Left,rect.Top),
                };

            hitTestSelectionRectangle.Thickness = handleSize;

            bool isHit = hitTestSelectionRectangle.HitTestOnSelectionRectangle();


            return (isHit) ? ImGearARTMarkHitTest.Handle : ImGearARTMarkHitTest.Mark;
        }

        #endregion
        #endregion

        /// <summary>
        /// Shows an image mark that has no page as a red hatched box with a centered caption, drawn
        /// on the MVD canvas.
        /// </summary>
        private class ImagePlaceholderPresentation
        {
            private System.Windows.Controls.Canvas canvas;
            private CoordinatesTransactions transactions;
            private IMarkView view;
            private IImGearRectangle imageBounds;
            private IImGearRectangle displayBounds;
            private ImGearOrientationModes orientation;
            /// <summary>
            /// Vertical distance in canvas units between neighbouring hatch lines.
            /// </summary>
            private double hatchSpacing = 8;
            private System.Windows.Media.Color hatchColor = System.Windows.Media.Colors.Red;

            public ImagePlaceholderPresentation(ImGearARTImage image, IMarkView view, CoordinatesTransactions transactions)
            {
                this.canvas = ((MVD)(object)view).canvas;
                this.transactions = transactions;
                this.view = view;
                // The unconverted bounds are kept for the caption, which is handed to the text
                // presenter together with the transactions; the converted bounds place the
                // hatching.
                imageBounds = image.Bounds;
                displayBounds = this.transactions.GetImageFromScreen(image.Bounds);
                this.orientation = image.Orientation;
            }

            /// <summary>
            /// Hatching is added before the caption, so the caption is drawn over the lines.
            /// </summary>
            public void Draw()
            {
                this.DrawHatching();
                this.DrawCaption();
            }

            private void DrawHatching()
            {
                List<KeyValuePair<System.Windows.Point, System.Windows.Point>> lines = new List<KeyValuePair<System.Windows.Point, System.Windows.Point>>();
                double left = displayBounds.Left;
                double top = displayBounds.Top;
                double right = displayBounds.Right;
                double bottom = displayBounds.Bottom;
                double width = displayBounds.Width;
                double height = displayBounds.Height;

                // The first set of lines runs from (left, y) to (right, y + width), a 45-degree
                // slope down to the right; starting at top minus width makes the lines cover the
                // top-left corner too. For bounds (0, 0, 16, 16) y takes -16, -8, 0 and 8, giving
                // four lines.
                double y = top - width;
                double end = bottom;
                while (y < end)
                {
                    lines.Add(new KeyValuePair<System.Windows.Point, System.Windows.Point>(new System.Windows.Point(left, y), new System.Windows.Point(right, y + width)));
                    y += this.hatchSpacing;
                }

                // The second set runs from (left, y) up to (right, y - width) and goes on until
                // bottom plus width so that the bottom-right corner is covered; for the same
                // bounds y takes 0, 8, 16 and 24.
                y = top;
                end = bottom + width;
                while (y < end)
                {
                    lines.Add(new KeyValuePair<System.Windows.Point, System.Windows.Point>(new System.Windows.Point(left, y), new System.Windows.Point(right, y - width)));
                    y += this.hatchSpacing;
                }

                foreach (KeyValuePair<System.Windows.Point, System.Windows.Point> segment in lines)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(this.hatchColor);
                    line.StrokeThickness = 1.0;
                    line.X1 = segment.Key.X;
                    line.Y1 = segment.Key.Y;
                    line.X2 = segment.Value.X;
                    line.Y2 = segment.Value.Y;
                    // Lines reach past the box by design, and each clip cuts them back to the
                    // image bounds.
                    line.Clip = new RectangleGeometry() { Rect = new Rect(left, top, width, height) };
                    this.canvas.Children.Add(line);
                }
            }

            private void DrawCaption()
            {
                // The caption covers the whole image area, is centered both ways, and follows the
                // image's orientation so that it rotates with the mark.
                ImGearARTText caption = new ImGearARTText(imageBounds, "", new ImGearRGBQuad(200))
                {
                    FontDisablePPM = true,
                    FontName = "",
                    FontSize = 16f,
                    AlignmentH = ImGearAlignmentHModes.CENTER,
                    AlignmentV = ImGearAlignmentVModes.CENTER,
                    Orientation = this.orientation
                };
                new ART_TextPresentationBase(caption, ((MVD)(object)view), transactions).Draw();
            }
        }
    }
}
