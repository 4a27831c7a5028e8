/*
 * Adds an evaluation watermark to raster pages, WPF bitmaps, page renderers and visuals whenever
 * the mode is Watermark; in every other mode each entry point returns its input unchanged. Raster
 * pages are handed to one background STA thread through two slot fields guarded by lockObj, and
 * the calling thread polls until the worker clears its slot. WPF inputs are watermarked on the
 * calling thread by rendering a BlackOnWhite visual into a PageRenderer. Each public entry point
 * first calls EnsureThread, which records the caller and restarts the worker if it has stopped.
 * The worker keeps looping only while at least one recorded caller thread is still alive.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using ImageGear.Core;
using ImageGear.Presentation;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using ImageGear.Evaluation;

namespace ImageGear.Evaluation
{
    /// <summary>
    /// Installed as the library's evaluation handler by ImGearInstall; the trial dialog mode
    /// derives from it and shares lockObj.
    /// </summary>
    internal class CImGearEvaluationHandler : ImGearEvaluationHandler
    {
        /// <summary>
        /// Worker that serves the two page slots; EnsureThread creates a new one whenever this is
        /// null or the previous thread has ended.
        /// </summary>
        Thread m_oThread;
        /// <summary>
        /// Guards the worker start-up, both page slots and every construction of a watermark
        /// visual; the derived trial class also holds it while its modal dialog is open.
        /// </summary>
        protected readonly object lockObj = new object();
        /// <summary>
        /// Threads that have called into the handler. It is locked on the set itself, not on
        /// lockObj, and the worker exits once every thread in it has died.
        /// </summary>
        HashSet<Thread> threadSet = new HashSet<Thread>();
        /// <summary>
        /// Slot for a mono or palette page waiting for the yellow watermark; non-null means a job
        /// is queued or running, and only the worker resets it to null.
        /// </summary>
        ImGearRasterPage m_oBlackOnYellowPage;
        /// <summary>
        /// Slot for a colour page waiting for the white watermark, with the same rule: non-null
        /// while queued or running, reset by the worker when done.
        /// </summary>
        ImGearRasterPage m_oBlackOnWhitePage;
        ImGearEvaluationMode m_mode;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CImGearEvaluationHandler()
        {
            // Watermark is the initial mode, so IsEvaluationExpired is true until a caller changes
            // the mode.
            m_mode = ImGearEvaluationMode.Watermark;
            // Records the constructing thread and starts the worker, so the worker keeps running
            // at least as long as that thread lives.
            EnsureThread();
        }

        /// <summary>
        /// Gets and sets evaluation mode
        /// </summary>
        public ImGearEvaluationMode EvaluationMode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        /// <summary>
        /// Gets whether evaluation has expired
        /// </summary>
        public override bool IsEvaluationExpired
        {
            // Expiry here means nothing more than being in Watermark mode.
            get { return m_mode == ImGearEvaluationMode.Watermark; }
        }

        /// <summary>
        /// Evaluate ImageGear
        /// </summary>
        public static void ImGearInstall()
        {
            ImGearLicense.ImGearLicenseEvaluationCreate(new CImGearEvaluationHandler());
        }

        /// <summary>
        /// Called on new operation start
        /// </summary>
        /// <param name="isOperationWithShape">Indicates if operation is with shape</param>
        public override void OnOperationStart(bool isOperationWithShape)
        {
        }

        /// <summary>
        /// Called when handler class should use its own resources to modify image
        /// </summary>
        /// <param name="p_oPage">An ImGearPage object that represents an image with applied operation</param>
        public override ImGearPage ModifyEvalImage(ImGearPage p_oPage)
        {
            // Records this thread and revives the worker before a job is queued; with no live
            // worker the polling in DrawImage and DrawImageColor would never end.
            EnsureThread();
            if (m_mode != ImGearEvaluationMode.Watermark) return p_oPage;

            if (p_oPage is ImGearRasterPage)
            {
                // The watermark is drawn on a clone, so the caller's page is left as it was and
                // the copy is returned.
                ImGearRasterPage oReturnPage = p_oPage.Clone() as ImGearRasterPage;
                // Masking keeps only the type bits of the colour-space id, so every variant of
                // mono or palette matches the test below.
                ImGearColorSpaceIDs colorSpace = p_oPage.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ID_TYPEMASK;

                // Mono and palette pages go to the yellow slot and all other colour spaces go to
                // the white slot; both calls block until the worker has finished the page.
                if (colorSpace == ImGearColorSpaceIDs.ID_MONO ||
                    colorSpace == ImGearColorSpaceIDs.ID_PALETTE)
                {
                    DrawImage(oReturnPage);
                }
                else
                {
                    DrawImageColor(oReturnPage);
                }
                return oReturnPage;
            }
            else
            {
                return p_oPage;
            }
        }

        /// <summary>
        /// Called when ImageGear require watermark for 
        /// regular image or visual.
        /// </summary>
        public override object ModifyEvalImage(object p_oPage)
        {
            EnsureThread();
            if (m_mode != ImGearEvaluationMode.Watermark) return p_oPage;

            // A PageRenderer is drawn on in place and returned as the same object. A BitmapSource
            // is wrapped in a new renderer, and that renderer's Source is returned instead of the
            // input.
            if (p_oPage is PageRenderer)
            {
                DrawImageColor(p_oPage as PageRenderer);
                return p_oPage;
            }
            else if (p_oPage is BitmapSource)
            {
                PageRenderer PageControl = new PageRenderer(p_oPage as BitmapSource);
                DrawImageColor(PageControl);
                return PageControl.Source;
            }
            else if (p_oPage is UIElement)
            {
                // A general UI element is not rasterised; it is returned wrapped in a Canvas that
                // has the watermark layered over it.
                return AddWatermarkToVisual(p_oPage as UIElement);
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_INVALIDPARAMETER, "@Argument '{0}' is invalid in method '{1}'.@@@p_oPage@Evaluation@@ModifyEvalImage");
                return null;
            }
        } 

        /// <summary>
        /// Called when ImageGear requires watermark for
        /// an area of an image or visual.
        /// </summary>
        public override object ModifyEvalImage(object p_oPage, ImGearRectangle p_oArea, ImGearOrientationModes p_eOrientation)
        {
            EnsureThread();
            if (m_mode != ImGearEvaluationMode.Watermark) return p_oPage;
            // Unlike the single-argument overload, this one has no PageRenderer branch, so a
            // renderer passed here reaches the error branch.
            if (p_oPage is BitmapSource)
            {
                PageRenderer PageControl = new PageRenderer(p_oPage as BitmapSource);
                DrawImageColor(PageControl, p_oArea, p_eOrientation);
                return PageControl.Source;
            }
            else if (p_oPage is ImGearVisual)
            {
                // An empty area leaves the visual untouched. Otherwise the watermark is rendered
                // to a bitmap the size of the area and drawn into the visual at the area's
                // top-left corner.
                if (p_oArea.IsEmpty()) return p_oPage;
                DrawVectorData data = new DrawVectorData(p_oPage as ImGearVisual, p_oArea, p_eOrientation);
                DrawVectorData(data);
                return p_oPage;
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_INVALIDPARAMETER, "@Argument '{0}' is invalid in method '{1}'.@@@p_oPage@Evaluation@@ModifyEvalImage");
                return null;
            }
        }

        /// <summary>
        /// Null is ignored, and because threadSet is a HashSet, repeated calls from the same thread
        /// add it only once.
        /// </summary>
        void AddThread(Thread theThread)
        {
            if (theThread != null)
                lock (threadSet) threadSet.Add(theThread);
        }

        void EnsureThread()
        {
            AddThread(Thread.CurrentThread);

            // The test before taking the lock skips locking in the usual case. It is repeated
            // inside the lock because another caller may have started a worker between the first
            // test and getting the lock.
            if (m_oThread == null || m_oThread.IsAlive == false)
            {
                lock (lockObj)
                {
                    if (m_oThread == null || m_oThread.IsAlive == false)
                    {
                        // Marked as background so it does not keep the process alive. It uses an
                        // STA apartment because it creates and renders WPF visuals, which need STA
                        // threads.
                        m_oThread = new Thread(WatermarkThreadProc) { Name = "Watermark Drawing " + this.ToString() + " Thread", IsBackground = true };
                        m_oThread.SetApartmentState(ApartmentState.STA);
                        m_oThread.Start();
                    }
                }
            }
        }

        bool RemoveThreads()
        {
            lock (threadSet)
            {
                // Drops dead threads, then reports whether any live caller remains; the worker
                // loop stops when this returns false.
                threadSet.RemoveWhere(theThread => !theThread.IsAlive);
                return threadSet.Count > 0;
            }
        }

        void WatermarkThreadProc()
        {
            BlackOnYellow blackOnYellow = null;
            BlackOnWhite blackOnWhite = null;

            // If either visual fails to build, it stays null. DrawImage then throws on
            // page.DesignWidth, the exception is swallowed, and the finally block still clears the
            // slot, so the caller gets its page back without a watermark instead of waiting
            // forever.
            lock (lockObj)
            {
                try
                {
                    blackOnYellow = new BlackOnYellow();
                }
                catch
                {
                    blackOnYellow = null;
                }

                try
                {
                    blackOnWhite = new BlackOnWhite();
                }
                catch (Exception)
                {
                    blackOnWhite = null;
                }
            }

            // Each pass serves both slots and then sleeps 10 ms. After the loop ends, the next
            // EnsureThread call starts a fresh worker.
            while (RemoveThreads())
            {
                DrawImage(blackOnYellow);
                DrawImage(blackOnWhite);
                
                Thread.Sleep(10);
            }
        }

        void DrawImage(BlackOnYellow page)
        {
            ImGearRasterPage oImage = null;
            // The slot is read under the lock and the work is done outside it, so callers can keep
            // polling while the page is processed.
            lock (lockObj) oImage = m_oBlackOnYellowPage;
            if (oImage == null) return;

            try
            {
                // TOP_LEFT orientation centres a watermark a third as wide as the image; the
                // page's design size sets its height.
                VisualInfo visualInfo = new VisualInfo(page.DesignWidth, page.DesignHeight, 0, 0, (int)oImage.DIB.Width, (int)oImage.DIB.Height, ImGearOrientationModes.TOP_LEFT);
                PageRenderer PageControl = new PageRenderer((int)visualInfo.RealSize.Width, (int)visualInfo.RealSize.Height);
                // The watermark is rendered at the renderer's origin rather than at the centred
                // position, because ApplyWatermark places it on the image using
                // visualInfo.Position.
                AddWatermark(PageControl, page as UIElement, visualInfo, new ImGearPoint(0, 0));

                ImGearRasterPage oWatermarkPage = PageControl.CreateRasterPage();
                // Yellow pages pass both a transparent and a bright colour to ApplyWatermark,
                // while the white variant passes only the transparent colour.
                MemoryUtils.ApplyWatermark(oImage, oWatermarkPage, page.TransparentColor, page.BrightColor, visualInfo.Position);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Clearing the slot is the completion signal the caller waits for. It runs in
                // finally so that a failed draw still releases the caller.
                lock (lockObj) m_oBlackOnYellowPage = null;
            }
        }

        void DrawImage(BlackOnWhite page)
        {
            ImGearRasterPage oImage = null;
            lock (lockObj) oImage = m_oBlackOnWhitePage;
            if (oImage == null) return;
            
            try
            {
                VisualInfo visualInfo = new VisualInfo(page.DesignWidth, page.DesignHeight, 0, 0, (int)oImage.DIB.Width, (int)oImage.DIB.Height, ImGearOrientationModes.TOP_LEFT);
                PageRenderer PageControl = new PageRenderer((int)visualInfo.RealSize.Width, (int)visualInfo.RealSize.Height);
                AddWatermark(PageControl, page as UIElement, visualInfo, new ImGearPoint(0, 0));

                ImGearRasterPage oWatermarkPage = PageControl.CreateRasterPage();
                // Any exception from here is swallowed, and the finally block still clears the
                // slot, so the page comes back without a watermark.
                MemoryUtils.ApplyWatermark(oImage, oWatermarkPage, page.TransparentColor, visualInfo.Position);
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (lockObj) m_oBlackOnWhitePage = null;
            }
        }

        /// <summary>
        /// Hands a page to the worker in two phases, each polling every 10 ms under lockObj: first
        /// wait for the slot to be free, then wait for the worker to clear it again. When this
        /// returns, the page has been watermarked in place or left unchanged on failure.
        /// </summary>
        void DrawImage(ImGearRasterPage p_oPage)
        {
            // Wait until thread has no work 
            while (true)
            {
                lock (lockObj)
                {
                    // The slot may still hold another caller's page, so this thread waits its turn
                    // instead of overwriting it.
                    if (m_oBlackOnYellowPage == null)
                    {
                        m_oBlackOnYellowPage = p_oPage;
                        break;
                    }
                }
                Thread.Sleep(10);
            }

            // Wait until last work is finished
            while (true)
            {
                lock (lockObj)
                {
                    if (m_oBlackOnYellowPage == null) break;
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Same two-phase handoff as DrawImage, using the colour slot served by the BlackOnWhite
        /// visual.
        /// </summary>
        void DrawImageColor(ImGearRasterPage p_oPage)
        {
            // Wait until thread has no work 
            while (true)
            {
                lock (lockObj)
                {
                    if (m_oBlackOnWhitePage == null)
                    {
                        m_oBlackOnWhitePage = p_oPage;
                        break;
                    }
                }
                Thread.Sleep(10);
            }

            // Wait until last work is finished
            while (true)
            {
                lock (lockObj)
                {
                    if (m_oBlackOnWhitePage == null) break;
                }

                Thread.Sleep(10);
            }
        }

        void DrawImageColor(PageRenderer p_oPage)
        {
            // Treats the renderer's whole pixel surface as the watermark area, in TOP_LEFT
            // orientation.
            ImGearRectangle rect = new ImGearRectangle(0, 0, p_oPage.Source.PixelWidth, p_oPage.Source.PixelHeight);
            DrawImageColor(p_oPage, rect, ImGearOrientationModes.TOP_LEFT);
        }

        UIElement AddWatermarkToVisual(UIElement p_oVisual)
        {
            BlackOnWhite oWatermarkVisual;
            lock (lockObj)
            {
                // The visual is built under lockObj, the same lock the worker holds while it
                // builds its own visuals.
                oWatermarkVisual = new BlackOnWhite();
            }
            Canvas oWatermarkContainer = new Canvas { Children = { p_oVisual } };
            // The original element is the first child and the watermark is added after it, so the
            // watermark is drawn on top.
            int watermarkZOrder = oWatermarkContainer.Children.Add(oWatermarkVisual);
            // Only a Rectangle has its Width and Height used to scale the watermark and centre it.
            // Any other element gets the watermark with no transform, sized by the canvas layout.
            if (p_oVisual is System.Windows.Shapes.Rectangle)
            {
                System.Windows.Shapes.Rectangle oParentShape = p_oVisual as System.Windows.Shapes.Rectangle;
                // For a 600 by 300 rectangle and a 300-wide design, ScaleRatio is 200/300, so the
                // watermark is scaled to a third of the rectangle's width and moved to the centred
                // Position.
                VisualInfo visualInfo = new VisualInfo(oWatermarkVisual.DesignWidth, oWatermarkVisual.DesignHeight, 0, 0, (int)oParentShape.Width, (int)oParentShape.Height, ImGearOrientationModes.TOP_LEFT);
                System.Windows.Media.ScaleTransform scaleTransform = new System.Windows.Media.ScaleTransform();
                scaleTransform.ScaleX = visualInfo.ScaleRatio;
                scaleTransform.ScaleY = visualInfo.ScaleRatio;
                System.Windows.Media.TranslateTransform translateTransform = new System.Windows.Media.TranslateTransform();
                translateTransform.X = visualInfo.Position.X;
                translateTransform.Y = visualInfo.Position.Y;
                System.Windows.Media.TransformGroup transformGroup = new System.Windows.Media.TransformGroup();
                transformGroup.Children.Add(scaleTransform);
                transformGroup.Children.Add(translateTransform);
                oWatermarkVisual.RenderTransform = transformGroup;
                oWatermarkVisual.Measure(visualInfo.RealSize);
                oWatermarkVisual.Arrange(new Rect(0, 0, visualInfo.RealSize.Width, visualInfo.RealSize.Height));
                oWatermarkVisual.UpdateLayout();
            }

            return oWatermarkContainer;
        }

        void DrawVectorData(Object p_oObject)
        {
            // Inputs that are not DrawVectorData are ignored without any error.
            if (p_oObject is DrawVectorData)
            {
                DrawVectorData vectorData = p_oObject as DrawVectorData;
                DrawImage(vectorData.Visual, vectorData.Area, vectorData.OrientationMode);
            }
        }

        void DrawImage(ImGearVisual p_oVisual, ImGearRectangle p_oArea, ImGearOrientationModes p_eOrientationMode)
        {
            // Renders the watermark into a temporary renderer the size of the area, with the area
            // moved to the origin so the renderer's own pixels are covered.
            ImGearRectangle oParentRect = new ImGearRectangle(0, 0, p_oArea.Width, p_oArea.Height);
            PageRenderer tempControl = new PageRenderer(p_oArea.Width, p_oArea.Height);
            DrawImageColor(tempControl, oParentRect, p_eOrientationMode);
            // 39.37 is the number of inches in a metre. The value is truncated to int, so a
            // resolution of 3780.5 gives 3780 / 39.37 ≈ 96.01, which becomes 96.
            int nTargetImageWidth = (int)((p_oVisual.XResolution - 0.5) / 39.37);
            int nTargetImageHeight = (int)((p_oVisual.YResolution - 0.5) / 39.37);
            int nWidth = (int)tempControl.Source.Width;
            int nHeight = (int)tempControl.Source.Height;
            // Four bytes per pixel with a row stride of nWidth * 4, matching the 32-bit GDI+
            // bitmap below.
            byte[] pBuffer = new byte[nWidth * 4 * nHeight];
            tempControl.Source.CopyPixels(pBuffer, nWidth * 4, 0);

            using (System.Drawing.Bitmap newSource = new System.Drawing.Bitmap(nWidth, nHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                System.Drawing.Imaging.BitmapData bitmapData = newSource.LockBits(new System.Drawing.Rectangle(0, 0, nWidth, nHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                System.Runtime.InteropServices.Marshal.Copy(pBuffer, 0, bitmapData.Scan0, pBuffer.Length);
                newSource.UnlockBits(bitmapData);
                // Black is made transparent so only the watermark's non-black pixels cover the
                // visual. The using block disposes the bitmap after it has been drawn.
                newSource.MakeTransparent(System.Drawing.Color.Black);
                newSource.SetResolution(nTargetImageWidth, nTargetImageHeight);
                p_oVisual.DrawImage(newSource, p_oArea.Left, p_oArea.Top);
            }
        }

        void DrawImageColor(PageRenderer p_oControl, ImGearRectangle p_oArea, ImGearOrientationModes p_eOrientationMode)
        {
            BlackOnWhite oWatermarkVisual;
            lock (lockObj)
            {
                // A new watermark visual is built for each call, under lockObj like every other
                // construction.
                oWatermarkVisual = new BlackOnWhite();
            }

            // A renderer with no Source is left as it is.
            if (p_oControl.Source != null)
            {
                // If the area covers the whole source, it is moved to the origin and keeps its
                // size. For example, (10,20)-(110,220) on a 100 by 200 source becomes
                // (0,0)-(100,200).
                if (p_oArea.Width >= p_oControl.Source.PixelWidth && p_oArea.Height >= p_oControl.Source.PixelHeight)
                {
                    p_oArea.Right = p_oArea.Right - p_oArea.Left;
                    p_oArea.Bottom = p_oArea.Bottom - p_oArea.Top;
                    p_oArea.Left = p_oArea.Top = 0;
                }
                VisualInfo visualInfo = new VisualInfo(oWatermarkVisual.DesignWidth, oWatermarkVisual.DesignHeight, p_oArea.Left, p_oArea.Top, p_oArea.Width, p_oArea.Height, p_eOrientationMode);
                p_oControl.BeginInit();
                AddWatermark(p_oControl, oWatermarkVisual as UIElement, visualInfo);
            }
        }

        void AddWatermark(PageRenderer p_oControl, UIElement p_oVisual, VisualInfo p_oVisualInfo)
        {
            // Places the watermark at the centred and oriented Position that VisualInfo computed.
            AddWatermark(p_oControl, p_oVisual, p_oVisualInfo, p_oVisualInfo.Position);
        }

        /// <summary>
        /// Fills a Rectangle of RealSize with a VisualBrush of the watermark and applies the flip
        /// or rotation as its RenderTransform. It then measures and arranges the rectangle at the
        /// given position so it has a layout without a visual tree, and renders it into the
        /// control.
        /// </summary>
        void AddWatermark(PageRenderer p_oControl, UIElement p_oVisual, VisualInfo p_oVisualInfo, ImGearPoint p_oShapePosition)
        {
            System.Windows.Media.VisualBrush visualBrush = new System.Windows.Media.VisualBrush(p_oVisual);
            Rect oRect = new Rect(p_oShapePosition.X, p_oShapePosition.Y, p_oVisualInfo.RealSize.Width, p_oVisualInfo.RealSize.Height);
            System.Windows.Shapes.Rectangle oWatermarkShape = new System.Windows.Shapes.Rectangle();
            oWatermarkShape.Stretch = System.Windows.Media.Stretch.Fill;
            oWatermarkShape.Width = p_oVisualInfo.RealSize.Width;
            oWatermarkShape.Height = p_oVisualInfo.RealSize.Height;
            oWatermarkShape.Fill = visualBrush;
            oWatermarkShape.RenderTransform = p_oVisualInfo.Transform;
            oWatermarkShape.Measure(p_oVisualInfo.RealSize);
            oWatermarkShape.Arrange(oRect);
            oWatermarkShape.UpdateLayout();
            p_oControl.RenderImage(oWatermarkShape, null);
        }
    }
}
