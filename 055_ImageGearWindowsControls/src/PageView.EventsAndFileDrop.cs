namespace ImageGear.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using ImageGear.ART;
    using ImageGear.Core;
    using ImageGear.Display;
    using ImageGear.Formats;

    /// <summary>
    /// Represents a page view.
    /// </summary>
    public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
    {
        #region Methods

        #region Control Methods
        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        /// <seealso cref="System.Windows.FrameworkElement.OnApplyTemplate()"/>
        public override void OnApplyTemplate()
        {
            // The base implementation runs first, before the template parts are looked up.
            base.OnApplyTemplate();

            ElementHorizontalScrollBar = GetTemplateChild(C) as ScrollBar;
            if (ElementHorizontalScrollBar != null)
            {
                ElementHorizontalScrollBar.Scroll += new ScrollEventHandler(ElementHorizontalScrollBar_Scroll);
            }

            ElementVerticalScrollBar = GetTemplateChild(VerticalScrollBarElementTemplateName) as ScrollBar;
            if (ElementVerticalScrollBar != null)
            {
                ElementVerticalScrollBar.Scroll += new ScrollEventHandler(ElementVerticalScrollBar_Scroll);
            }

            ElementCanvas = this.GetTemplateChild(CanvasElementTemplateName) as Canvas;
            ElementInProgressMarkCanvas = this.GetTemplateChild(InProgressMarkCanvasElementTemplateName) as Canvas;

            if (ElementCanvas != null)
            {
                Panel canvas = ElementCanvas;
                Control ctrl = null;
                try
                {
                    // A temporary button is added to the canvas and always removed again in
                    // finally. Drop support is switched on only if the Add call does not throw,
                    // because any exception skips the next two lines.
                    ctrl = new Button();
                    ctrl.AllowDrop = true;
                    canvas.Children.Add(ctrl);
                    this.AllowDrop = true;
                    this.Drop += new DragEventHandler(PageView_Drop);
                }
                catch { }
                finally
                {
                    // If the Button constructor threw, ctrl is still null here.
                    canvas.Children.Remove(ctrl);
                }
            }

            // The context menu binds to this control, so its command bindings resolve against the
            // PageView.
            if (this.ContextMenu != null)
            {
                this.ContextMenu.DataContext = this;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Event that occurs when the content displayed in the <see cref="PageView"/> is scrolled.
        /// </summary>
        [Obsolete("Use the ScrollChanged event instead.")]
        public event EventHandler PageScrolled
        {
            add { RD += value; }
            remove { RD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="PageScrolled"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> object associated with the event.</param>
        [Obsolete("Use OnScrollChanged instead.")]
        protected void OnPageScrolled(EventArgs e)
        {
            // Off the UI thread, the raise is queued on the Dispatcher and returns at once. A null
            // delegate there is still passed to BeginInvoke.
            if (this.CheckAccess())
            {
                if (RD != null)
                {
                    RD(this, e);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, RD, this, e);
            }
        }


        /// <summary>
        /// Event that occurs when the content displayed in the <see cref="PageView"/> is scrolled.
        /// </summary>
        public event ImageGear.Display.ImGearScrollChangedEventHandler ScrollChanged
        {
            add { m_ScrollChanged += value; }
            remove { m_ScrollChanged -= value; }
        }

        /// <summary>
        /// Raises the <see cref="ScrollChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearScrollChangedEventArgs"/> object associated with the event.</param>
        protected void OnScrollChanged(ImageGear.Display.ImGearScrollChangedEventArgs e)
        {
            // On the UI thread, subscribers run first and the scroll bars are adjusted afterwards.
            // Off the UI thread, this whole method is queued on the Dispatcher, so the bar
            // handling below runs there too.
            if (this.CheckAccess())
            {
                if (m_ScrollChanged != null)
                {
                    m_ScrollChanged(this, e);
                }
                switch (e.ScrollChangeType)
                {
                    case ImageGear.Display.ImGearScrollChangeType.ScrollBarEnabledChanged:
                        switch (e.ScrollBarType)
                        {
                            case ImageGear.Display.ImGearScrollBarType.HORIZONTAL:
                                if (F)
                                {
                                    // Enabled changes are applied only when F (or G for the
                                    // vertical bar) is set. The bar reference is used without a
                                    // null check here.
                                    ElementHorizontalScrollBar.IsEnabled = e.IsEnabled;
                                }
                                break;
                            case ImageGear.Display.ImGearScrollBarType.VERTICAL:
                                if (G)
                                {
                                    ElementVerticalScrollBar.IsEnabled = e.IsEnabled;
                                }
                                break;
                        }
                        break;
                    case ImageGear.Display.ImGearScrollChangeType.ScrollBarVisibleChanged:
                        switch (e.ScrollBarType)
                        {
                            case ImageGear.Display.ImGearScrollBarType.HORIZONTAL:
                                if (ElementHorizontalScrollBar != null)
                                {
                                    if (e.IsVisible)
                                    {
                                        ElementHorizontalScrollBar.Visibility = Visibility.Visible;
                                        // When the horizontal bar is shown, the vertical bar gets
                                        // a margin equal to its height on the same edge, so the
                                        // two bars do not overlap. For example, a 17-unit bar at
                                        // the bottom gives Thickness(0,0,0,17). Hiding it resets
                                        // the margin to zero.
                                        if (ElementHorizontalScrollBar.VerticalAlignment == VerticalAlignment.Top)
                                        {
                                            ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, ElementHorizontalScrollBar.Height, 0, 0));
                                        }
                                        else
                                        {
                                            ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, ElementHorizontalScrollBar.Height));
                                        }
                                    }
                                    else
                                    {
                                        ElementHorizontalScrollBar.Visibility = Visibility.Collapsed;
                                        ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));
                                    }
                                }
                                break;
                            case ImageGear.Display.ImGearScrollBarType.VERTICAL:
                                if (ElementVerticalScrollBar != null)
                                {
                                    if (e.IsVisible)
                                    {
                                        ElementVerticalScrollBar.Visibility = Visibility.Visible;
                                        // This mirrors the horizontal case: the horizontal bar is
                                        // inset by the vertical bar's width on the side where that
                                        // bar sits.
                                        if (ElementVerticalScrollBar.HorizontalAlignment == HorizontalAlignment.Left)
                                        {
                                            ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(ElementVerticalScrollBar.Width, 0, 0, 0));
                                        }
                                        else
                                        {
                                            ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, ElementVerticalScrollBar.Width, 0));
                                        }
                                    }
                                    else
                                    {
                                        ElementVerticalScrollBar.Visibility = Visibility.Collapsed;
                                        ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));
                                    }
                                }
                                break;
                        }
                        // After a bar's visibility changes, the client area changes size. Both
                        // canvases are resized to the new ClientRectangle before a full Update.
                        if (ElementCanvas != null)
                        {
                            ImGearRectangle vr = ClientRectangle;
                            ElementCanvas.Width = vr.Width;
                            ElementCanvas.Height = vr.Height;
                            if (ElementInProgressMarkCanvas != null)
                            {
                                ElementInProgressMarkCanvas.Width = vr.Width;
                                ElementInProgressMarkCanvas.Height = vr.Height;
                            }
                            Update(true);
                        }
                        break;
                    case ImageGear.Display.ImGearScrollChangeType.PageScrolled:
                        SetScrollParams(e.ScrollBarType, e.ScrollInformation, e.Redraw);
                        // A redraw with annotations present also needs ManualUpdate to reposition
                        // the mark controls.
                        if (e.Redraw && this.AnnotationsAreAvailable())
                        {
                            ManualUpdate();
                        }
                        break;
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action<ImageGear.Display.ImGearScrollChangedEventArgs>(OnScrollChanged), e);
            }
        }

        /// <summary>
        /// Event that occurs when a mark has been added to the associated mark list.
        /// </summary>
        public event ImGearARTMarkEventHandler MarkAdded
        {
            add { TD += value; }
            remove { TD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkAdded"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearARTMarkEventArgs"/> object associated with the event.</param>
        protected void OnMarkAdded(ImGearARTMarkEventArgs e)
        {
            if (this.CheckAccess())
            {
                if (TD != null)
                {
                    TD(this, e);
                }
                // An add or remove passes false to AttachMarksToControls. Z-order, selection and
                // property changes pass true.
                AttachMarksToControls(false);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, TD, this, e);
            }
        }

        /// <summary>
        /// Event that occurs when the Z-order of one or more marks in the associated mark list has changed.
        /// </summary>
        public event ImGearARTMarkEventHandler MarkZOrderChanged
        {
            add { UD += value; }
            remove { UD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkZOrderChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearARTMarkEventArgs"/> object associated with the event.</param>
        protected void OnMarkZOrderChanged(ImGearARTMarkEventArgs e)
        {
            if (this.CheckAccess())
            {
                if (UD != null)
                {
                    UD(this, e);
                }
                AttachMarksToControls(true);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UD, this, e);
            }
        }

        /// <summary>
        /// Event that occurs when a mark has been removed from the associated mark list.
        /// </summary>
        public event ImGearARTMarkEventHandler MarkRemoved
        {
            add { VD += value; }
            remove { VD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkRemoved"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearARTMarkEventArgs"/> object associated with the event.</param>
        protected void OnMarkRemoved(ImGearARTMarkEventArgs e)
        {
            if (this.CheckAccess())
            {
                if (VD != null)
                {
                    VD(this, e);
                }
                AttachMarksToControls(false);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, VD, this, e);
            }
        }

        /// <summary>
        /// Event that occurs when the selection state of one or more marks in the associated mark list has changed.
        /// </summary>
        public event ImGearARTMarkEventHandler MarkSelectionChanged
        {
            add { WD += value; }
            remove { WD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkSelectionChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearARTMarkEventArgs"/> object associated with the event.</param>
        protected void OnMarkSelectionChanged(ImGearARTMarkEventArgs e)
        {
            if (this.CheckAccess())
            {
                if (WD != null)
                {
                    WD(this, e);
                }
                AttachMarksToControls(true);
            }
            else
            {
                // The returned operation is not awaited, so the raise finishes asynchronously like
                // the other events.
                DispatcherOperation dispatcherOp = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, WD, this, e);
            }
        }

        /// <summary>
        /// Event that occurs when the property of a mark in the associated mark list has changed.
        /// </summary>
        public event ImGearARTMarkEventHandler MarkChanged
        {
            add { XD += value; }
            remove { XD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearARTMarkEventArgs"/> object associated with the event.</param>
        protected void OnMarkChanged(ImGearARTMarkEventArgs e)
        {
            if (this.CheckAccess())
            {
                if (XD != null)
                {
                    XD(this, e);
                }
                AttachMarksToControls(true);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, XD, this, e);
            }
        }
        #endregion

        #region Command Support
        /// <summary>
        /// Event that occurs when the command manager determines that the current command execution state has changed, such as actions performed or the command data collection has been updated.
        /// </summary>
        public event EventHandler RequerySuggested
        {
            add { YD += value; }
            remove { YD -= value; }
        }

        /// <summary>
        /// Raises the <see cref="RequerySuggested"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> object associated with the event.</param>
        protected void OnRequerySuggested(EventArgs e)
        {
            // Unlike the other raisers, this one does not check the thread and invokes the
            // handlers on the caller's thread.
            if (YD != null)
            {
                YD(this, e);
            }
        }
        #endregion
        #region Event Support
        /// <summary>
        /// Event that occurs every time the mark control provider creates a new mark.
        /// </summary>
        public event ImGearMarkCreatingEventHandler MarkCreating
        {
            add { m_MarkCreating += value; }
            remove { m_MarkCreating -= value; }
        }

        /// <summary>
        /// Raises the <see cref="MarkCreating"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ImGearMarkCreatingEventArgs"/> object associated with the event.</param>
        internal void InternalMarkCreating(ImGearMarkCreatingEventArgs e)
        {
            // Handlers run synchronously on the calling thread, so changes they make to the args
            // are visible to the caller afterwards.
            if (m_MarkCreating != null)
            {
                m_MarkCreating(this, e);
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Gets the increment used for small changes of the horizontal scroll bar.
        /// </summary>
        public ScrollBarIncrement HorizontalSmallChange
        {
            get { return m_HorizontalSmallIncrement; }
        }

        /// <summary>
        /// Gets the increment used for large changes of the horizontal scroll bar.
        /// </summary>
        public ScrollBarIncrement HorizontalLargeChange
        {
            get { return m_HorizontalLargeIncrement; }
        }

        /// <summary>
        /// Gets the increment used for small changes of the vertical scroll bar.
        /// </summary>
        public ScrollBarIncrement VerticalSmallChange
        {
            get { return m_VerticalSmallIncrement; }
        }

        /// <summary>
        /// Gets the increment used for large changes of the vertical scroll bar.
        /// </summary>
        public ScrollBarIncrement VerticalLargeChange
        {
            get { return m_VerticalLargeIncrement; }
        }
        #endregion

        #region File Dropping

        #region Events
        /// <summary>
        /// Event that occurs when the <see cref="PageView"/> is opening the page and ART files.
        /// </summary>
        public event System.EventHandler<FileOpeningEventArgs> FileOpening
        {
            add { m_FileOpening += value; }
            remove { m_FileOpening -= value; }
        }

        /// <summary>
        /// Event that occurs when the <see cref="PageView"/> has opened the page and ART files.
        /// </summary>
        public event System.EventHandler<FileOpenedEventArgs> FileOpened
        {
            add { m_FileOpened += value; }
            remove { m_FileOpened -= value; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value that determines whether the user may drop files into the <see cref="PageView"/> control.
        /// </summary>
        [Category("File Open Options")]
        public bool DragDropOpen
        {
            get { return (bool)GetValue(DragDropOpenProperty); }
            set { SetValue(DragDropOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether or not to load a page.
        /// </summary>
        [Category("File Open Options")]
        public bool OpenImages
        {
            get { return (bool)GetValue(OpenImagesProperty); }
            set { SetValue(OpenImagesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether or not to load annotations.
        /// </summary>
        [Category("File Open Options")]
        public bool OpenAnnotations
        {
            get { return (bool)GetValue(OpenAnnotationsProperty); }
            set { SetValue(OpenAnnotationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default page number to open when dropping a file into the <see cref="PageView"/>.
        /// </summary>
        [Category("File Open Options")]
        public int DefaultPageNumber
        {
            get { return (int)GetValue(DefaultPageNumberProperty); }
            set { SetValue(DefaultPageNumberProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether or not to create a new <see cref="ImGearPresentationPageDisplay"/>
        /// when opening an image.  This only applies if the image was opened and not the annotations and the page to
        /// open is different from the current <see cref="ImGearPresentationPageDisplay"/> page.
        /// </summary>
        [Category("File Open Options")]
        public bool CreateNewPageDisplayForImage
        {
            get { return (bool)GetValue(CreateNewPageDisplayForImageProperty); }
            set { SetValue(CreateNewPageDisplayForImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether or not to load whole document.
        /// </summary>
        [Category("File Open Options")]
        public bool OpenDocument
        {
            get { return (bool)GetValue(OpenDocumentProperty); }
            set { SetValue(OpenDocumentProperty, value); }
        }
        #endregion
        #region Event Handlers
        private void PageView_Drop(object sender, DragEventArgs e)
        {
            // If a file is being dropped
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Check if we're allowing drag and drop
                if (this.DragDropOpen)
                {
                    // Only the first dropped file is used; any other paths in the FileDrop array
                    // are ignored.
                    FileInfo file = new FileInfo((e.Data.GetData(DataFormats.FileDrop) as string[])[0]);
                    // Make sure to notify the user that the file is being opened.
                    FileOpeningEventArgs fileOpeningEventArgs = new FileOpeningEventArgs(file);
                    fileOpeningEventArgs.OpenImages = this.OpenImages;
                    fileOpeningEventArgs.OpenAnnotations = this.OpenAnnotations;
                    fileOpeningEventArgs.OpenDocument = this.OpenDocument;
                    fileOpeningEventArgs.CreateNewPageDisplayForImage = this.CreateNewPageDisplayForImage;
                    fileOpeningEventArgs.PageNumber = this.DefaultPageNumber;
                    // Handlers see the option values copied from the dependency properties and may
                    // change them. Only Cancel stops the open; with no handler, the defaults are
                    // used as they are.
                    if (m_FileOpening != null)
                    {
                        m_FileOpening(this, fileOpeningEventArgs);
                        if (fileOpeningEventArgs.Cancel)
                        {
                            return;
                        }
                    }

                    // Try to open the image or PDF, if available
                    ImGearPage imagePage = null;
                    ImGearDocument imageDocument = null;
                    ImGearAnnotationPage annotationPage = null;
                    FileStream imageOrPdfFileStream;
                    // One stream serves both the image load and the annotation load. It is
                    // disposed before Display is touched, so the loaded objects must not need the
                    // stream afterwards.
                    using (imageOrPdfFileStream = file.OpenRead())
                    {
                        if (fileOpeningEventArgs.OpenImages)
                        {
                            try
                            {
                                IImGearFormat fileInformation = ImGearFileFormats.Detect(imageOrPdfFileStream);
                                if (fileInformation.FormatId != ImGearFormats.UNKNOWN || fileOpeningEventArgs.OpenImages)
                                {
                                    if (fileOpeningEventArgs.OpenDocument)
                                    {
                                        // Loading the whole document reads every page (0, -1), and
                                        // PageNumber then indexes into its Pages collection. In
                                        // the other branch, only that single page is read.
                                        imageDocument = ImGearFileFormats.LoadDocument(imageOrPdfFileStream, 0, -1);
                                        imagePage = imageDocument.Pages[fileOpeningEventArgs.PageNumber];
                                    }
                                    else
                                    {
                                        imagePage = ImGearFileFormats.LoadPage(imageOrPdfFileStream, fileOpeningEventArgs.PageNumber);
                                    }
                                }
                            }
                            catch (ImGearException) { }
                        }

                        if (fileOpeningEventArgs.OpenAnnotations)
                        {
                            // Check whether the annotation assembly of the current version can be found
                            Type type = Type.GetType(
                                "LEADTOOLS.ImageProcessing.ImGearExceptionImpl.ThrowError, LEADTOOLS.ImageProcessing.Core" +
                                ImGearVersion.Major.ToString() +
                                ".Net" +
                                ", Version=" +
                                string.Join(".", new string[]
                                {
                                    ImGearVersion.Major.ToString(),
                                    ImGearVersion.Minor.ToString(),
                                    ImGearVersion.Build.ToString(),
                                    ImGearVersion.Revision.ToString()
                                }) +
                                ", Culture=neutral" +
                                ", PublicKeyToken=null",
                                false);

                            // Check for error
                            if (type == null)
                            {
                                // This ImGearException is thrown outside the try below, so it
                                // leaves the Drop handler instead of being swallowed.
                                ImGearException.ThrowError(
                                    ImGearErrorCodes.EBadSequence,
                                    "Add reference to LEADTOOLS.ImageProcessing.ART.ImageGear" +
                                    ImGearVersion.Major.ToString() +
                                    ".Net.dll assembly from Bin\\Common.Net.Win4");
                            }

                            // Load annotations from the stream
                            try
                            {
                                // Annotation load errors are swallowed, leaving annotationPage
                                // null.
                                annotationPage = GetAnnotationPage(imageOrPdfFileStream, imagePage, fileOpeningEventArgs);
                            }
                            catch (ImGearException) { }
                        }
                    }

                    // If an image page has been loaded
                    if (imagePage != null)
                    {
                        // If we're creating a new page display or the page display has not been set
                        if (fileOpeningEventArgs.CreateNewPageDisplayForImage || this.Display == null)
                        {
                            // Make a new display using this page
                            this.Display = new ImGearPresentationPageDisplay(imagePage);
                        }
                        else
                        {
                            this.Display.Page = imagePage;
                        }
                    }

                    // If an annotation page has been loaded
                    if (annotationPage != null)
                    {
                        // An annotation page loaded with no display set is not shown, but it is
                        // still passed to FileOpened.
                        if (this.Display != null)
                        {
                            this.Display.ARTPage = annotationPage;
                        }
                    }

                    // Notify the user that the page has been opened
                    if (m_FileOpened != null)
                    {
                        FileOpenedEventArgs fileOpenedEventArgs = new FileOpenedEventArgs(file, fileOpeningEventArgs.PageNumber, imagePage, imageDocument, annotationPage);
                        m_FileOpened(this, fileOpenedEventArgs);
                    }

                    // Update the display
                    if (imagePage != null)
                    {
                        Update(false);
                    }
                    else if (annotationPage != null)
                    {
                        Update(true);
                    }
                }
            }
        }

        private ImGearAnnotationPage GetAnnotationPage(FileStream imageOrPdfFileStream, ImGearPage imagePage, FileOpeningEventArgs fileOpeningEventArgs)
        {
            // Annotations are read only when no image page was loaded. A file that produced an
            // image never gets its annotations loaded here.
            if (imagePage != null)
            {
                return null;
            }
            // The stream may already have been read by format detection or the image load, so it
            // is rewound before the annotation page is read.
            imageOrPdfFileStream.Seek(0, SeekOrigin.Begin);
            return ImGearART.LoadPage(imageOrPdfFileStream, fileOpeningEventArgs.PageNumber);
        }

        #endregion
        #endregion

        #region ImGearMouseTool
        #region Properties
        /// <summary>
        /// Indicates whether hand tool is enabled.
        /// </summary>
        [Obsolete("Set the MouseTool property to HandPan instead.")]
        public bool IsHandPanEnabled
        {
            get { return (bool)GetValue(IsHandPanEnabledProperty); }
            set { SetValue(IsHandPanEnabledProperty, value); }
        }
        #endregion

        #region Event Handlers
        private static void OnIsHandPanEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting true switches the tool to HandPan. Setting false clears the tool only if
            // HandPan is still the active tool, so a tool chosen since then is kept.
            if ((d != null) && (e.NewValue != null))
            {
                PageView pageView = (PageView)d;
                if ((bool)e.NewValue)
                {
                    pageView.MouseTool = ImGearMouseTool.HandPan;
                }
                else
                {
                    if (pageView.MouseTool == ImGearMouseTool.HandPan)
                    {
                        pageView.MouseTool = ImGearMouseTool.None;
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Non-inherited methods
        #region Methods
        /// <summary>
        /// Returns false when there is no display, page or DIB. Otherwise the device point is
        /// converted to image coordinates and rounded to the nearest pixel.
        /// </summary>
        private bool IsPointValid(Point p)
        {
            if (this.Display == null || this.Display.Page == null || this.Display.Page.DIB == null)
            {
                return false;
            }
            ImGearDoublePoint[] points = new ImGearDoublePoint[1] { new ImGearDoublePoint(p.X, p.Y) };
            this.Display.ConvertCoordinates(this, ImGearCoordConvModes.DEVICE_TO_IMAGE, points);
            // check whether double point is correct for ImGearPoint
            ImGearPoint[] temp = new ImGearPoint[1] { new ImGearPoint((int)Math.Round(points[0].X), (int)Math.Round(points[0].Y)) };

            int width = this.Display.Page.DIB.Width;
            int height = this.Display.Page.DIB.Height;
            for (int i = 0; i < temp.Length; i++)
            {
                // The bounds are inclusive of width and height, so a point exactly on the right or
                // bottom edge still counts as valid. For a 100x50 DIB, x=100 and y=50 pass, while
                // x=101 fails.
                if (temp[i].X > width)
                {
                    return false;
                }
                if (temp[i].Y > height)
                {
                    return false;
                }
                if (temp[i].X < 0)
                {
                    return false;
                }
                if (temp[i].Y < 0)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
        #endregion
    }

}
