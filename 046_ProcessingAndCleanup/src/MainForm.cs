/*
 * Runs a two-pane image editor: the first page of a loaded file is shown unchanged in the left
 * view, and every processing, rotate, flip and cleanup command edits a cloned working copy shown
 * in the right view. Each editing handler saves the working copy into a single undo slot, applies
 * an ImageGear operation to it in place, then rebuilds the right view with the left view's zoom so
 * both panes stay in step. Menu items are set twice in a row, first by the library's verifier
 * checks and then by a bit-depth test, so the order of those calls decides their final state. A
 * rectangle dragged in the left view is kept in source image coordinates, mapped through the
 * recorded rotations and flips, and drawn in red on both views after each repaint.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;
using ImageGear.Windows.Forms;


namespace ProcessingAndCleanup
{
    /// <summary>
    /// This is the main form of the Image Processing And Cleanup Demo application.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region Variables and Constants declaration Section

        /// <summary>
        /// Path of the file last loaded; the reopen command rebuilds from the page already in
        /// memory rather than reading this path again.
        /// </summary>
        private string inputFileName;
        /// <summary>
        /// This initializer is always replaced in the constructor, either by the sample Images
        /// folder or by the same My Pictures path when that folder is missing.
        /// </summary>
        private string fileOpenDialogInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);      
        /// <summary>
        /// The loaded document owns the source page; LoadDocument disposes it before the next file
        /// is opened, so its pages must not be used after a new load.
        /// </summary>
        private ImGearDocument igDocument;
        /// <summary>
        /// First page of the loaded document, shown unchanged in the left view; it is null before
        /// any successful load and after a failed one.
        /// </summary>
        public ImGearRasterPage igPage { get; set; }
        /// <summary>
        /// Working copy that every processing handler edits in place; it starts as a clone of
        /// igPage on each load or reopen.
        /// </summary>
        public ImGearRasterPage igPageDestination { get; set; }
        /// <summary>
        /// One-level undo slot holding a clone of the working copy as it was before the last
        /// operation; the undo handler swaps it with the working copy.
        /// </summary>
        public ImGearPage igPageUndo { get; set; }
        // magnify factors
        private const double zoomOutFactor = 0.5;
        /// <summary>
        /// Factors multiplied into both zoom axes per zoom step; 2 doubles and 0.5 halves, so one
        /// step in and one step out return to the starting zoom.
        /// </summary>
        private const double zoomInFactor = 2;
        #endregion

        #region Generation of new ImGearPageDisplay object and new display event handlerá

        /// <summary>
        /// File dialog filter built once in the constructor; the save handler maps the dialog's
        /// FilterIndex back to a format by the order of the entries appended here.
        /// </summary>
        private StringBuilder filters;
        /// <summary>
        /// True while selection mode is on: mouse down records an anchor and mouse moves with the
        /// left button held update the rectangle. Only ResetSelection sets it back to false.
        /// </summary>
        public bool isRegionOfInterestSelected = false;
        /// <summary>
        /// Selected area in source image pixels, normalized so its X and Y are its top-left corner
        /// and its size is never negative; all zeros means no selection.
        /// </summary>
        public System.Drawing.Rectangle sourceImageRegionOfInterest { get; set; }
        /// <summary>
        /// The same area expressed in the working copy's pixel frame after its rotations and flips;
        /// derived from the source rectangle and never set directly by the user.
        /// </summary>
        public System.Drawing.Rectangle destinationImageRegionOfInterest { get; set; }
        #endregion
        /// <summary>
        /// Combined rotation and flip applied to the working copy since the last ResetSelection;
        /// only the ROI mapping reads it.
        /// </summary>
        private ImGearOrientation currentDestinationOrientationRelativeToSource;
        /// <summary>
        /// Anchor of the current drag in view (device) coordinates, recorded on mouse down and
        /// converted to image pixels on every mouse move.
        /// </summary>
        public int x1, y1;
        /// <summary>
        /// Index 0 is used both to pick the page from the loaded document and as the page argument
        /// when saving.
        /// </summary>
        const int firstPage = 0;
        /// <summary>
        /// 3 x 3 structuring element shared by erode, dilate, open and close; the constructor fills
        /// it with a plus shape (centre, up, down, left and right set to 1, corners 0).
        /// </summary>
        private readonly int[,] morphoMatrix = new int[3, 3];

        public MainForm()
        {
            // Creates the menus and views first, because OpenDefaultImage below writes to them.
            InitializeComponent();

            // Looks for an Images folder two levels above the executable's directory and falls
            // back to My Pictures when that folder does not exist.
            string initDirName = AppDomain.CurrentDomain.BaseDirectory;
            initDirName = Path.GetFullPath(Path.Combine(initDirName, @"..\..\Images"));

            if (!Directory.Exists(initDirName))
            {
                initDirName = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
            }
            fileOpenDialogInitialDirectory = initDirName;

            // Rows are the first index, so the three rows read 0 1 0, 1 1 1 and 0 1 0.
            morphoMatrix[0, 0] = 0;
            morphoMatrix[0, 1] = 1;
            morphoMatrix[0, 2] = 0;
            morphoMatrix[1, 0] = 1;
            // The chained assignment sets both the centre and the right-middle cell to 1.
            morphoMatrix[1, 1] = morphoMatrix[1, 2] = 1;
            morphoMatrix[2, 0] = 0;
            morphoMatrix[2, 1] = 1;
            morphoMatrix[2, 2] = 0;

            // Registered before the library is initialized so that failures during the setup below
            // are reported through it.
            ImGearWinForms.RegisterExceptionHandler();
            try
            {
                // Initializing
                ImGearEvaluationManager.Initialize();

                // Runs the library in evaluation mode with the Changebar setting.
                ImGearEvaluationManager.Mode = ImGearEvaluationMode.Changebar;

                // Initializing ImGear Common Formats library. 
                ImGearCommonFormats.Initialize();

                // Register the JPEG loading format. It is used as the default
                // loading format and in this demo we prefer to use it as a loading format.
                ImGearFileFormats.Filters.Add(ImGearCommonFormats.CreateJpegFormat());

                // Setup the 'File Open' dialog with supported loading formats
                filters = new StringBuilder();
                // The first filter entry lists every extension, and the five saving filters follow
                // in the order Tiff, Jpeg, Bmp, Png, Gif; the save handler's format array depends
                // on this exact order, so both must change together.
                filters.Append("All Files(*.bmp; *.jpg; *.jpeg; *.png; *.tif; *.tiff) | *.bmp; *.jpg; *.jpeg; *.png; *.tif; *.tiff");
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Tiff));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Jpeg));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Bmp));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Png));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Gif));

                // In case when exception will be thrown - it will enable ImGearExceptionHandler.
                ImGearWinForms.RegisterExceptionHandler();
            }
            catch (Exception ex)
            {
                // A message box with the exception information is shown when exception is thrown.
                ImGearWinForms.ShowExceptionInfo(null, ex);
            }

            // Runs even when the setup above threw, since the catch only shows the error and falls
            // through.
            OpenDefaultImage();
        }       

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        private void OpenDefaultImage()
        {
            // The sample file is looked up in the chosen initial directory; when it is absent the
            // form opens with an empty view and the View, ROI, Processing and Save As menus stay
            // disabled as the designer left them.
            inputFileName = Path.Combine(fileOpenDialogInitialDirectory, @"Bitonal-Cleanup-Sample.tif");
            if (!File.Exists(inputFileName))
            {
                return;
            }

            // The bitonal check must follow the load because it reads the page that LoadDocument
            // just set.
            LoadDocument(inputFileName);
            CheckIfImageIsBitonal();
        }

        /// <summary>
        /// Opens the chosen file into both views; the starting folder follows the folder of the
        /// last file picked.
        /// </summary>
        private void OpenFileMenuItemClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = fileOpenDialogInitialDirectory;
                dlg.Filter = filters.ToString();
                // Show 'File Open' dialog
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Save selected location in the variable for the following file open dialog uses
                    fileOpenDialogInitialDirectory = Path.GetDirectoryName(dlg.FileName);

                    // Save the input File Name in the variable
                    inputFileName = dlg.FileName;

                    //Open the document
                    LoadDocument(inputFileName);
                }
            }
            // Runs even when the dialog was cancelled, which re-applies the bit-depth menu rules
            // to the current page.
            CheckIfImageIsBitonal();
        }

        /// <summary>
        /// The parameter hides the field of the same name; callers pass that field, so both hold
        /// the same path.
        /// </summary>
        private void LoadDocument(string inputFileName)
        {
            // close document has been opened
            if (igDocument != null)
            {
                // null page to indicate we have no current page
                igPage = null;

                // close the document and release any file handles associated with
                // it otherwise FileStream below won't be able to reopen the file
                igDocument.Dispose();
                // Clearing the field means a failed load below leaves no document and, with igPage
                // also null, no page.
                igDocument = null;
            }

            // FileShare.Read lets other readers keep the file open; the stream is closed when this
            // block ends.
            using (FileStream inputFile = new FileStream(inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Only ImGearException is caught here, so other exceptions from loading or from
                // the raster cast propagate to the caller after the finally block runs.
                try
                {
                    // Loading from the stream
                    // this may fail if the file is corrupt or password-protected
                    igDocument = ImGearFileFormats.LoadDocument(inputFile);

                    // The cast assumes the first page is raster; every later processing step
                    // relies on that type.
                    igPage = (ImGearRasterPage)igDocument.Pages[firstPage];

                    // Assigning the page to the source view is what the ROI code later reads
                    // through igPageViewSource.Page for the image width and height.
                    igPageViewSource.Page = igPage;

                    // so it can be drawn properly because
                    // the page may be smaller than the panel area
                    igPageViewSource.Invalidate();
                    // Reached only when loading and the cast succeeded.
                    toolStripStatusLabel.Text = string.Format("File loaded from: {0}", inputFileName);
                }
                catch (ImGearException exc)
                {
                    // The fallback text is shown in the message box in every failure case, while
                    // the status bar prefers the exception's own message when it has one.
                    string errText = string.Format("This demo does not support the format selected. Please review demo description and our documentation to find another demo that supports that format {0}.", inputFileName);
                    toolStripStatusLabel.Text = (string.IsNullOrEmpty(exc.Message)) ? errText : exc.Message;                     MessageBox.Show(errText, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    // Populate display
                    if (PopulateImageGearPageDisplay(igPage, igPageViewSource, null))
                    {
                        // These menus are enabled only when a page could be displayed, so a failed
                        // first load leaves them disabled; a failed later load leaves them as they
                        // were.
                        viewToolStripMenuItem.Enabled = true;
                        processingToolStripMenuItem.Enabled = true;
                        rOIToolStripMenuItem.Enabled = true;
                        saveAsToolStripMenuItem.Enabled = true;
                        reopenToolStripMenuItem.Enabled = true;

                        // The working copy is cloned from the source so edits never touch igPage;
                        // this is what the left view keeps showing.
                        igPageDestination = (ImGearRasterPage)igPage.Clone();
                        igPageUndo = igPage.Clone();

                        // A null zoom keeps the new display's default zoom rather than copying the
                        // left view's.
                        PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, null);
                        // The undo slot is overwritten from the working copy, so undo right after
                        // a load shows the unchanged image.
                        igPageUndo = igPageDestination.Clone();
                        // Must come after the clone above because ResetSelection writes the ROI of
                        // the new working copy and resets the recorded orientation to TopLeft.
                        ResetSelection();
                    }

                }
            }
        }

        private void ZoomInClick(object sender, EventArgs e)
        {
            ZoomPage(zoomInFactor);
        }

        private void ZoomOutClick(object sender, EventArgs e)
        {
            ZoomPage(zoomOutFactor);
        }

        private void ResetZoomClick(object sender, EventArgs e)
        {
            ResetZoom();
        }

        /// <summary>
        /// Handles KeyDown event of MainForm. Process ctrl+ and ctrl- to zoom.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A System.Windows.Forms.KeyEventArgs that contains the event data.</param>
        public void MainFormKeyDown(object sender, KeyEventArgs e)
        {
            // Some pages don't support zoom (for example, animations)
            if (igPage == null)
            {
                // Without a loaded page the left view has no display to read a zoom from, so zoom
                // keys are ignored.
                return;
            }
            // Ctrl +
            if (e.Modifiers == Keys.Control && (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add))
            {
                // Modifiers must equal Control exactly, so Ctrl+Shift with plus does not zoom;
                // both the main keyboard and keypad plus and minus keys are accepted.
                ZoomInClick(sender, e);
            }
            // Ctrl -
            else if (e.Modifiers == Keys.Control && (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract))
            {
                ZoomOutClick(sender, e);
            }
        }


        #region ImGearPageDisplay dispose section

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // We have to remove dependency between Display and Page because the Display may hold the page after form closing           
            igPageViewSource.Display = null;

            base.OnFormClosed(e);
        }
        #endregion

        /// <summary>
        /// Applies one zoom step to the left view, then copies the same zoom settings to the right
        /// view when it has a display.
        /// </summary>
        private void ZoomPage(double zoomCoeficient)
        {
            // Get zoom mode settings
            ImGearZoomInfo zoomInfo = igPageViewSource.Display.GetZoomInfo(igPageViewSource);

            // Zooming in is refused once either axis is above 10, and zooming out once either is
            // below 0.1. The check runs before scaling, so the last allowed step can overshoot: at
            // 8, zooming in gives 16, and only the next step is refused.
            if ((zoomInfo.Horizontal.Value > 10 || zoomInfo.Vertical.Value > 10) && zoomCoeficient > 1)
            {
                return;
            }
            else if ((zoomInfo.Horizontal.Value < 0.1 || zoomInfo.Vertical.Value < 0.1) && zoomCoeficient < 1)
            {
                return;
            }

            // Both axes are scaled by the same factor, so a non-square zoom keeps its aspect;
            // Fixed pins the zoom so the display keeps these values.
            zoomInfo.Vertical.Value *= zoomCoeficient;
            zoomInfo.Horizontal.Value *= zoomCoeficient;
            zoomInfo.Vertical.Fixed = true;
            zoomInfo.Horizontal.Fixed = true;

            // Change the zoom mode and then update the PageView
            igPageViewSource.Display.UpdateZoomFrom(zoomInfo);
            igPageViewSource.Update();

            // Change the zoom mode and then update the PageView
            if (igPageViewDestination.Display != null)
            {
                // Passing the same zoom object keeps the right view at the exact zoom of the left
                // one.
                igPageViewDestination.Display.UpdateZoomFrom(zoomInfo);
                igPageViewDestination.Update();
            }
        }

      
        /// <summary>
        /// Sets the items that depend on whether the image is 1 bit per pixel: the cleanup,
        /// morphology and despeckle items are on for bitonal images, while median, brightness,
        /// contrast and bitonal reduction are on only for deeper images.
        /// </summary>
        private void CheckIfImageIsBitonal()
        {
            // Before the right view has a display the source page is tested; after that the
            // working copy is tested, so a conversion to bitonal switches the menus.
            if (igPageViewDestination.Display == null)
            {
                // With no page loaded nothing is changed and the menus keep their designer
                // defaults.
                if (igPage == null)
                {
                    return;
                }
                // For example, a 1-bit TIFF enables Document Clean and disables Brightness Adjust,
                // while a 24-bit JPEG does the reverse.
                if (igPage.DIB.BitDepth == 1)
                {
                    imageCleanToolStripMenuItem.Enabled = true;
                    morphologyToolStripMenuItem.Enabled = true;
                    despeckleToolStripMenuItem.Enabled = true;
                    medianFilterToolStripMenuItem.Enabled = false;
                    brightnessAdjustToolStripMenuItem.Enabled = false;
                    contrastAdjustToolStripMenuItem.Enabled = false;
                    blackAndWhiteToolStripMenuItem.Enabled = false;
                }
                else
                {
                    imageCleanToolStripMenuItem.Enabled = false;
                    morphologyToolStripMenuItem.Enabled = false;
                    despeckleToolStripMenuItem.Enabled = false;
                    medianFilterToolStripMenuItem.Enabled = true;
                    brightnessAdjustToolStripMenuItem.Enabled = true;
                    contrastAdjustToolStripMenuItem.Enabled = true;
                    blackAndWhiteToolStripMenuItem.Enabled = true;
                }
            }
            else if (igPageDestination.DIB.BitDepth == 1)
            {
                imageCleanToolStripMenuItem.Enabled = true;
                morphologyToolStripMenuItem.Enabled = true;
                despeckleToolStripMenuItem.Enabled = true;
                medianFilterToolStripMenuItem.Enabled = false;
                brightnessAdjustToolStripMenuItem.Enabled = false;
                contrastAdjustToolStripMenuItem.Enabled = false;
                blackAndWhiteToolStripMenuItem.Enabled = false;
            }
            else
            {
                imageCleanToolStripMenuItem.Enabled = false;
                morphologyToolStripMenuItem.Enabled = false;
                despeckleToolStripMenuItem.Enabled = false;
                medianFilterToolStripMenuItem.Enabled = true;
                brightnessAdjustToolStripMenuItem.Enabled = true;
                contrastAdjustToolStripMenuItem.Enabled = true;
                blackAndWhiteToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Copies the left view's current zoom to the right view; the left view must already have a
        /// display because its zoom is read unconditionally.
        /// </summary>
        private void CopyZoom()
        {
            ImGearZoomInfo zoomInfo = igPageViewSource.Display.GetZoomInfo(igPageViewSource);

            // Change the zoom mode and then update the PageView
            if (igPageViewDestination.Display != null)
            {
                igPageViewDestination.Display.UpdateZoomFrom(zoomInfo);
                igPageViewDestination.Update();
            }
        }

        /// <summary>
        /// Returns both axes to 1:1 and clears the Fixed flags that ZoomPage sets, then mirrors the
        /// result into the right view.
        /// </summary>
        private void ResetZoom()
        {
            ImGearZoomInfo zoomInfo = igPageViewSource.Display.GetZoomInfo(igPageViewSource);
            zoomInfo.Vertical.Value = 1;
            zoomInfo.Horizontal.Value = 1;
            zoomInfo.Vertical.Fixed = false;
            zoomInfo.Horizontal.Fixed = false;

            // Change the zoom mode and then update the PageView
            igPageViewSource.Display.UpdateZoomFrom(zoomInfo);
            igPageViewSource.Update();
            CopyZoom();
        }

        /// <summary>
        /// Set up processing menu item enabled/disable based on the selected loaded image
        /// </summary>
        /// <param name="igPage">The selected image page loaded from a disk file</param>
        /// 
        private void SetUpProcessingMenuItems(ImGearPage igPage)
        {
            // A null page, as after a failed load, disables the raster and cleanup items; the
            // invert item is not set in this branch.
            if (igPage == null)
            {
                DeskewStripMenuItem.Enabled = false;
                autoCropToolStripMenuItem.Enabled = false;
                removeHolesToolStripMenuItem.Enabled = false;
                removeDotLinesToolStripMenuItem.Enabled = false;
                borderRemovalToolStripMenuItem.Enabled = false;
                despeckleToolStripMenuItem.Enabled = false;
                medianFilterToolStripMenuItem.Enabled = false;
                erodeToolStripMenuItem.Enabled = false;
                dilateToolStripMenuItem.Enabled = false;
                openToolStripMenuItem.Enabled = false;
                closeToolStripMenuItem.Enabled = false;
                blackAndWhiteToolStripMenuItem.Enabled = false;
                contrastAdjustToolStripMenuItem.Enabled = false;
                brightnessAdjustToolStripMenuItem.Enabled = false;
            }
            else
            {
                // Set status of all raster menu items
                if (igPage is ImGearRasterPage)
                {
                    // Each flag comes from the library's verifier for that page, so an operation
                    // is offered only when it can run on the page's format and bit depth.
                    DeskewStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyDeskew((ImGearRasterPage)igPage);
                    despeckleToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyDespeckle((ImGearRasterPage)igPage);
                    medianFilterToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyFilterWithMedian((ImGearRasterPage)igPage);
                    erodeToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyErode((ImGearRasterPage)igPage);
                    dilateToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyDilate((ImGearRasterPage)igPage);
                    openToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyOpen((ImGearRasterPage)igPage);
                    closeToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyClose((ImGearRasterPage)igPage);
                    blackAndWhiteToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyReduce((ImGearRasterPage)igPage, ImGearReductionMethods.BITONAL);
                    invertBlackAndWhiteToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyInvertContrast((ImGearRasterPage)igPage);
                    contrastAdjustToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyAdjustContrast((ImGearRasterPage)igPage);
                    // The brightness item takes its state from the same contrast verifier as the
                    // contrast item.
                    brightnessAdjustToolStripMenuItem.Enabled = ImGearRasterProcessing.Verifier.CanApplyAdjustContrast((ImGearRasterPage)igPage);
                }
                else
                {
                    // For a page that is not raster, every raster-only item is disabled; the
                    // invert item keeps whatever state it had.
                    DeskewStripMenuItem.Enabled = false;                   
                    despeckleToolStripMenuItem.Enabled = false;
                    medianFilterToolStripMenuItem.Enabled = false;
                    erodeToolStripMenuItem.Enabled = false;
                    dilateToolStripMenuItem.Enabled = false;
                    openToolStripMenuItem.Enabled = false;
                    closeToolStripMenuItem.Enabled = false;
                    blackAndWhiteToolStripMenuItem.Enabled = false;
                    contrastAdjustToolStripMenuItem.Enabled = false;
                    brightnessAdjustToolStripMenuItem.Enabled = false;
                }

                // Set status for common menu items (applied to both raster and vector pages)
                autoCropToolStripMenuItem.Enabled = ImGearIC.Verifier.CanApplyAutoCrop(igPage);
                // The cleanup verifiers take the base page type, so these four items are set for
                // both raster and non-raster pages.
                removeHolesToolStripMenuItem.Enabled = ImGearIC.Verifier.CanApplyRemovePunchHoles(igPage);
                removeDotLinesToolStripMenuItem.Enabled = ImGearIC.Verifier.CanApplyRemoveDotLines(igPage);
                borderRemovalToolStripMenuItem.Enabled = ImGearIC.Verifier.CanApplyCleanBorders(igPage);
            }
        }

        /// <summary>
        /// Shows the given page in the destination view using the zoom of the source view.
        /// </summary>
        /// <param name="page">The page to display.</param>
        public void UpdateImageGearPageDisplayFromOtherForm(ImGearPage page)
        {
            // Replaces only the right view's display and leaves igPageDestination untouched; the
            // undo handler depends on this to show the undo page before swapping the fields.
            PopulateImageGearPageDisplay(page, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
        }

        /// <summary>
        /// Rebuilds a page view's display for a page and returns true only when the page is not
        /// null.
        /// </summary>
        private bool PopulateImageGearPageDisplay(ImGearPage igPage, ImGearPageView igPageViewControl, ImGearZoomInfo? zoomInfo)
        {
            // Menus and the destination ROI are refreshed even for a null page, so a failed load
            // still disables the processing items.
            SetUpProcessingMenuItems(igPage);
            // Runs before the new display is set, so it maps the source ROI to the page the
            // destination view reported before this call.
            RecalculateDestinationRegionOfInterest();

            bool retVal = false;

            // Create new ImGearPageDisplay based on ImGearPage
            if (igPage != null)
            {
                // A new display is created on every call, so any earlier display settings are
                // dropped and only the zoom passed in is carried over.
                ImGearPageDisplay display = new ImGearPageDisplay(igPage);

                // Set new display for PageView control
                igPageViewControl.Display = display;

                // Set zoom mode from the function param
                if (zoomInfo.HasValue)
                    igPageViewControl.Display.UpdateZoomFrom(zoomInfo.Value);

                // Update control
                igPageViewControl.Update();

                // True tells LoadDocument that the source page is shown, which is the condition
                // for enabling the menus.
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Recalculates destination image ROI according actual source image ROI.
        /// </summary>
        private void RecalculateDestinationRegionOfInterest()
        {
            // Skipped until the right view reports a page, since the mapping needs the
            // destination's width and height.
            if( igPageViewDestination.Page != null )
            {
                // The source ROI becomes a top-left and a bottom-right corner, which are mapped
                // separately through the recorded orientation.
                ImGearPoint[] points = RectangleToIgPoints( sourceImageRegionOfInterest );

                // Mirroring can reverse the corners, for example under TOP_RIGHT with width 100
                // the X values 20 and 80 become 80 and 20. NormalizePoints then swaps them back
                // and clamps them to the destination size, whose width and height are swapped
                // after a quarter turn.
                ImGearPoint[] imageCoordinatesOrientedAsDestination = GetImageCoordinatesOrientedAsDestination( points, igPageViewSource.Page.DIB.Width, igPageViewSource.Page.DIB.Height );
                NormalizePoints( imageCoordinatesOrientedAsDestination, igPageViewDestination.Page.DIB.Width, igPageViewDestination.Page.DIB.Height );
                destinationImageRegionOfInterest = IgPointsToRectangle( imageCoordinatesOrientedAsDestination );

                // The ROI takes a corner plus a width and height; with no selection all four are 0
                // in the TopLeft case.
                ImGearROIRectangle imageRoi = new ImGearROIRectangle( imageCoordinatesOrientedAsDestination[ 0 ].X,
                    imageCoordinatesOrientedAsDestination[ 0 ].Y, imageCoordinatesOrientedAsDestination[ 1 ].X - imageCoordinatesOrientedAsDestination[ 0 ].X,
                    imageCoordinatesOrientedAsDestination[ 1 ].Y - imageCoordinatesOrientedAsDestination[ 0 ].Y );

                // Setting the ROI on the working copy is how the processing operations are limited
                // to the selected area.
                igPageDestination.ROI = imageRoi;
            }
        }

        /// <summary>
        /// Reduces the working copy to black and white using ordered dithering.
        /// </summary>
        private void blackAndWhiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each editing handler saves the undo copy first, before changing the working copy in
            // place.
            igPageUndo = igPageDestination.Clone();           
            int[] destinationBitPerPixel = new int[1];

            ImGearReductionOptions options = new ImGearReductionOptions();
            options.Bitonal.Mode = ImGearBitonalReductionModes.OrderedDither;
            ImGearRasterProcessing.Reduce(igPageDestination, new ImGearColorSpace(ImGearColorSpaceIDs.Rgb), destinationBitPerPixel, ImGearReductionMethods.BITONAL, options);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            
            // The page is now 1 bit, so the bit-depth check switches on the bitonal-only menus and
            // switches off the color ones.
            CheckIfImageIsBitonal();
            CopyZoom();
        }

        /// <summary>
        /// Converts the working copy to the grayscale color space; unlike bitonal reduction it does
        /// not re-run the bit-depth menu check.
        /// </summary>
        private void grayscaleToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearColorSpace grayScale = new ImGearColorSpace(ImGearColorSpaceIDs.Grayscale);
            ImGearRasterProcessing.ConvertColorSpace(igPageDestination, grayScale);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource)); 
            CopyZoom();
        }

        /// <summary>
        /// Re-sizing is done by a separate dialog that is given this form; ShowDialog blocks until
        /// it closes, after which the zoom is copied again.
        /// </summary>
        private void scalingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();

            // Dialog-based handlers make sure the right view has a display before the dialog
            // opens.
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }

            Resize resize = new Resize(this);
            resize.ShowDialog();
            CopyZoom();
        }

        /// <summary>
        /// The working copy turns by VALUE_270 while the recorded orientation turns by VALUE_90,
        /// the opposite pairing to the rotate-right handler; the ROI mapping depends on these pairs
        /// staying as they are.
        /// </summary>
        private void leftToolStripMenuItem_Click(object sender, EventArgs e)
        {   
            igPageUndo = igPageDestination.Clone();
            ImGearProcessing.Rotate(igPageDestination, ImGearRotationValues.VALUE_270);
            currentDestinationOrientationRelativeToSource.Rotate(ImGearRotationValues.VALUE_90);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
        }

        /// <summary>
        /// The same flip is applied to the page and recorded in the orientation so that the ROI
        /// drawn on the right view follows the mirrored image.
        /// </summary>
        private void horizontalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearProcessing.Flip(igPageDestination, ImGearFlipModes.HORIZONTAL);
            currentDestinationOrientationRelativeToSource.Flip(ImGearFlipModes.HORIZONTAL);
            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
        }

        private void verticalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearProcessing.Flip(igPageDestination, ImGearFlipModes.VERTICAL);
            currentDestinationOrientationRelativeToSource.Flip(ImGearFlipModes.VERTICAL);
            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
        }

        /// <summary>
        /// Applies the library's contrast inversion to the working copy.
        /// </summary>
        private void invertBlackAndWhiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearRasterProcessing.InvertContrast(igPageDestination);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        /// <summary>
        /// The brightness and contrast handlers create their dialog before the display check; the
        /// order does not matter because the dialog is shown only afterwards.
        /// </summary>
        private void brightnessAdjustToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            Brightness brightness = new Brightness(this);
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }
            brightness.ShowDialog();

            CopyZoom();
        }

        private void contrastAdjustToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            Contrast contrast = new Contrast(this);
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }
            contrast.ShowDialog();

            CopyZoom();
        }

        /// <summary>
        /// Despeckle and median filtering are run through their own dialogs, which are given this
        /// form.
        /// </summary>
        private void despeckleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }
            Despeckle despeckle = new Despeckle(this);
            despeckle.ShowDialog();
            CopyZoom();
        }

        private void medianFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }
            Median median = new Median(this);
            median.ShowDialog();
            CopyZoom();
        }

        private void erodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            // Erosion uses the plus-shaped structuring element filled in by the constructor;
            // dilate, open and close use the same element.
            ImGearRasterProcessing.Erode(igPageDestination, morphoMatrix);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        private void dilateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearRasterProcessing.Dilate(igPageDestination, morphoMatrix);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearRasterProcessing.Open(igPageDestination, morphoMatrix);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearRasterProcessing.Close(igPageDestination, morphoMatrix);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

     
        private void autoCropToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            // Auto crop needs no options, so it runs directly on the working copy without a
            // dialog.
            ImGearIC.AutoCrop(igPageDestination);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        /// <summary>
        /// Dot line, border and hole removal each use a dialog given this form; the undo copy is
        /// saved before the dialog opens.
        /// </summary>
        private void removeDotLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();

            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }

            RemoveDotLines removeDotLines = new RemoveDotLines(this);
            removeDotLines.ShowDialog();
            CopyZoom();
        }

        private void borderRemovalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }

            BorderRemoval borderRemoval = new BorderRemoval(this);
            borderRemoval.ShowDialog();
            CopyZoom();
        }

        private void removeHolesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();

            if (igPageViewDestination.Display == null)
            {
                PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            }

            HoleRemoval holeRemoval = new HoleRemoval(this);
            holeRemoval.ShowDialog();
            CopyZoom();
        }

        private void DeskewStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            // EXPAND lets the page grow so that corners turned by the deskew rotation stay on
            // the page.
            ImGearRasterProcessing.Deskew(igPageDestination, 0.1, ImGearRotationModes.EXPAND, null);

            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CopyZoom();
        }

        /// <summary>
        /// Toggles between the current and previous working copy: after A then B, undo shows the
        /// result of A and holds the result of B, so a second undo brings B back. The recorded
        /// orientation is not changed.
        /// </summary>
        private void undoLastOperationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the undo page first, then swaps the fields through clones so neither field
            // shares an object with the page now on screen.
            UpdateImageGearPageDisplayFromOtherForm(igPageUndo);
            ImGearPage temp = igPageDestination.Clone();
            igPageDestination = (ImGearRasterPage)igPageUndo.Clone();
            igPageUndo = temp.Clone();
            // The swapped page may have a different bit depth, so the bit-depth menus are
            // re-applied.
            CheckIfImageIsBitonal();
        }


        #region RegionOfInterest Selection Code
        /// <summary>
        /// Turns on selection mode: crosshair cursor, flag set, then four items disabled while
        /// selecting.
        /// </summary>
        private void selectAreaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageViewSource.Cursor = Cursors.Cross;
            isRegionOfInterestSelected = true;
            // The bit-depth check runs first because it can re-enable the bitonal reduction and
            // morphology items; the disables below must come after it to stick.
            CheckIfImageIsBitonal();
            blackAndWhiteToolStripMenuItem.Enabled = false;
            grayscaleToolStripMenuItem1.Enabled = false;
            scalingToolStripMenuItem.Enabled = false;
            morphologyToolStripMenuItem.Enabled = false;
        }

        private void igPageViewSource_MouseDown(object sender, MouseEventArgs e)
        {

            // Only the anchor is recorded here; the rectangle is built on mouse move.
            if (isRegionOfInterestSelected == true)
            {
                x1 = e.X;
                y1 = e.Y;
                igPageViewSource.Invalidate();
            }
        }

        private void igPageViewSource_MouseMove(object sender, MouseEventArgs e)
        {
            // Each move with the left button held rebuilds the whole rectangle from the fixed
            // anchor and the current pointer, so dragging in any direction works.
            if (e.Button == MouseButtons.Left && isRegionOfInterestSelected)
            {
                ImGearPoint[] points = new ImGearPoint[2];
                points[0].X = x1;
                points[0].Y = y1;
                points[1].X = e.X;
                points[1].Y = e.Y;

                // Converts both corners from view pixels to image pixels using the current zoom
                // and scroll.
                igPageViewSource.Display.ConvertCoordinates(igPageViewSource, igPageViewSource.CreateGraphics(), ImGearCoordConvModes.DEVICE_TO_IMAGE, points);
                // Clamping and ordering here keep a drag that leaves the image or goes up and left
                // a valid rectangle.
                NormalizePoints(points, igPageViewSource.Page.DIB.Width, igPageViewSource.Page.DIB.Height);
                sourceImageRegionOfInterest = IgPointsToRectangle(points);
                RecalculateDestinationRegionOfInterest();
                // Removing before adding keeps exactly one subscription per view even though this
                // runs on every mouse move.
                igPageViewSource.AfterDrawEvent -= redrawSourceRegionOfInterest;
                igPageViewDestination.AfterDrawEvent -= redrawDestinationRegionOfInterest;
                igPageViewSource.AfterDrawEvent += redrawSourceRegionOfInterest;
                igPageViewDestination.AfterDrawEvent += redrawDestinationRegionOfInterest;
                // Refresh repaints at once, so the red rectangle tracks the pointer during the
                // drag.
                igPageViewSource.Refresh();
                igPageViewDestination.Refresh();
            }

        }

      

        /// <summary>
        /// Clamps every point into 0..width and 0..height, then swaps coordinates so the first
        /// point is the top-left corner. For example, in a 100 x 50 image a drag from (80, 60) to
        /// (20, 10) becomes (20, 10) and (80, 50). At least two points are required.
        /// </summary>
        private void NormalizePoints(ImGearPoint[] points, int imageWidth, int imageHeight)
        {
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].X < 0)
                {
                    points[i].X = 0;
                }
                if (points[i].Y < 0)
                {
                    points[i].Y = 0;
                }
                if (points[i].X > imageWidth)
                {
                    points[i].X = imageWidth;
                }
                if (points[i].Y > imageHeight)
                {
                    points[i].Y = imageHeight;
                }
            }

            // Ordering is done per axis, so a drag from bottom-left to top-right also ends with a
            // top-left first point.
            if (points[0].X > points[1].X)
            {
                int swap = points[0].X;
                points[0].X = points[1].X;
                points[1].X = swap;
            }

            if (points[0].Y > points[1].Y)
            {
                int swap = points[0].Y;
                points[0].Y = points[1].Y;
                points[1].Y = swap;
            }
        }

        /// <summary>
        /// Maps ROI points from source page coordinates into the frame of the flipped or rotated
        /// working copy, using the orientation built up by the rotate and flip handlers. Each mode
        /// mirrors against the source width or height, or swaps X and Y. For example, with a 100 x
        /// 50 source under TOP_RIGHT (flipped), X = 30 becomes 70. Under LEFT_BOTTOM (turned right), (30, 10)
        /// becomes (50 - 10, 30) = (40, 30). Any mode not listed leaves the point unchanged.
        /// </summary>
        private ImGearPoint[] GetImageCoordinatesOrientedAsDestination(ImGearPoint[] points, int sourceImageWidth, int sourceImageHeight)
        {
            // A new array is returned, so the caller's points are left unchanged.
            ImGearPoint[] orientedImagePoints = new ImGearPoint[points.GetLength(0)];

            for (int i = 0; i < points.Length; i++)
            {

                int x = points[i].X;
                int y = points[i].Y;
                // Each case is the core orientation value the rotate and flip handlers record for the move its body makes.
                switch (currentDestinationOrientationRelativeToSource.Value)
                {
                    case ImGearOrientationModes.TOP_RIGHT:
                        {
                            int tmpX = sourceImageWidth - x;
                            x = tmpX;
                            break;
                        }
                    case ImGearOrientationModes.BOTTOM_RIGHT:
                        {
                            // BOTTOM_RIGHT mirrors both axes: in a 100 x 50 source, (30, 10)
                            // becomes (70, 40).
                            int tmpX = -x + sourceImageWidth;
                            int tmpY = -(y) + sourceImageHeight;
                            x = tmpX;
                            y = tmpY;                            
                            break;
                        }
                    case ImGearOrientationModes.BOTTOM_LEFT:
                        {
                            int tmpY = sourceImageHeight - y;
                            y = tmpY;
                            break;
                        }
                    case ImGearOrientationModes.LEFT_TOP:
                        {
                            // LEFT_TOP mirrors both axes and swaps them: in a 100 x 50 source,
                            // (30, 10) becomes (40, 70).
                            int tmpY = (sourceImageHeight - y);
                            int tmpX = (sourceImageWidth - x);
                            x = tmpY;
                            y = tmpX;                            
                            break;
                        }
                    case ImGearOrientationModes.RIGHT_TOP:
                        {
                            // RIGHT_TOP mirrors X and then swaps: in a 100 x 50 source, (30, 10)
                            // becomes (10, 70).
                            int tmpY = y;
                            int tmpX = -x + sourceImageWidth;
                            x = tmpY;
                            y = tmpX;                            
                            break;
                        }
                    case ImGearOrientationModes.RIGHT_BOTTOM:
                        {
                            // RIGHT_BOTTOM only swaps the axes: (30, 10) becomes (10, 30).
                            int tmpY = y;
                            int tmpX = x;
                            x = tmpY;
                            y = tmpX;
                            break;
                        }
                    case ImGearOrientationModes.LEFT_BOTTOM:
                        {
                            int tmpY = -y + sourceImageHeight;
                            int tmpX = x;
                            x = tmpY;
                            y = tmpX;
                            break;
                        }
                    case ImGearOrientationModes.TopLeft:
                        break;//nothings to do    
                }

                orientedImagePoints[i].X = x;
                orientedImagePoints[i].Y = y;
            }
            return orientedImagePoints;
        }

        /// <summary>
        /// Handles AfterDraw on the left view; the ROI is converted from image to view coordinates
        /// on every paint, so the box follows zoom and scrolling.
        /// </summary>
        private void redrawSourceRegionOfInterest(Object sender, ImGearAfterDrawEventArgs e)
        {
            // The pen is disposed at the end of each paint.
            using (Pen pen = new Pen(Color.Red, 2))
            {
                Rectangle roiInImageCoords = sourceImageRegionOfInterest;
                Rectangle roiInDisplayCoords = ImageRectangleToDeviceRectangle(igPageViewSource, roiInImageCoords);
                e.graphics.DrawRectangle(pen, roiInDisplayCoords);
            }
        }

        /// <summary>
        /// Handles AfterDraw on the right view, drawing the ROI already mapped into the working
        /// copy's frame.
        /// </summary>
        private void redrawDestinationRegionOfInterest(Object sender, ImGearAfterDrawEventArgs e)
        {
            using (Pen pen = new Pen(Color.Red, 2))
            {
                Rectangle roiInImageCoords = destinationImageRegionOfInterest;
                Rectangle roiInDisplayCoords = ImageRectangleToDeviceRectangle(igPageViewDestination, roiInImageCoords);
                e.graphics.DrawRectangle(pen, roiInDisplayCoords);
            }
        }

        /// <summary>
        /// Converts an image-space rectangle to view pixels through its two corners, using the
        /// view's display for the current zoom and scroll.
        /// </summary>
        private Rectangle ImageRectangleToDeviceRectangle(ImGearPageView pageView, Rectangle rectangle)
        {
            ImGearPoint[] points = RectangleToIgPoints(rectangle);
            pageView.Display.ConvertCoordinates(pageView, pageView.CreateGraphics(), ImGearCoordConvModes.IMAGE_TO_DEVICE, points);
            return IgPointsToRectangle(points);
        }

        /// <summary>
        /// Splits a rectangle into top-left and bottom-right corners; for example (10, 20, 30, 40)
        /// gives (10, 20) and (40, 60).
        /// </summary>
        private ImGearPoint[] RectangleToIgPoints(Rectangle rectangle)
        {
            ImGearPoint[] points = new ImGearPoint[2];
            points[0].X = rectangle.X;
            points[0].Y = rectangle.Y;
            points[1].X = rectangle.Right;
            points[1].Y = rectangle.Bottom;
            return points;
        }

        private Rectangle IgPointsToRectangle(ImGearPoint[] points)
        {
            // Rebuilds a rectangle from two corners, the inverse of RectangleToIgPoints; the first
            // point must be top-left, otherwise width or height come out negative.
            return new Rectangle(points[0].X, points[0].Y, points[1].X-points[0].X, points[1].Y-points[0].Y);
        }
        #endregion

        /// <summary>
        /// Turns the working copy by VALUE_90 and records VALUE_270 in the orientation, the
        /// opposite pairing to the rotate-left handler.
        /// </summary>
        private void rightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageUndo = igPageDestination.Clone();
            ImGearProcessing.Rotate(igPageDestination, ImGearRotationValues.VALUE_90);
            currentDestinationOrientationRelativeToSource.Rotate(ImGearRotationValues.VALUE_270);
            // Must update an existing ImGearDisplayPort instance, because it might contain non-default display properties
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
        }

        private void clearSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The four items disabled by selection mode are re-enabled first, then the bit-depth
            // check turns back off any that do not suit the current image.
            blackAndWhiteToolStripMenuItem.Enabled = true;
            grayscaleToolStripMenuItem1.Enabled = true;
            scalingToolStripMenuItem.Enabled = true;
            morphologyToolStripMenuItem.Enabled = true;
            CheckIfImageIsBitonal();
            // To clear region of interest clear
            ResetSelection();
            // Unsubscribe as not to draw ROI in __igPageViewSource
            igPageViewSource.AfterDrawEvent -= redrawSourceRegionOfInterest;
            // Invalidate followed by Update repaints each view at once without the ROI box.
            igPageViewSource.Invalidate();
            igPageViewSource.Update();
            // Unsubscribe as not to draw ROI in __igPageViewDestinaton
            igPageViewDestination.AfterDrawEvent -= redrawDestinationRegionOfInterest;
            igPageViewDestination.Invalidate();
            igPageViewDestination.Update();
        }

        /// <summary>
        /// Ends selection mode and clears the ROI on the working copy and both stored rectangles.
        /// It also sets the recorded orientation back to TopLeft, so the working copy must be
        /// non-null when this is called.
        /// </summary>
        private void ResetSelection()
        {
            isRegionOfInterestSelected = false;
            ImGearROIRectangle destinationRoi;
            destinationRoi = new ImGearROIRectangle(0, 0, 0, 0);
            igPageDestination.ROI = destinationRoi;
            currentDestinationOrientationRelativeToSource = new ImGearOrientation(ImGearOrientationModes.TopLeft);          

            sourceImageRegionOfInterest = new Rectangle(0, 0, 0, 0);
            destinationImageRegionOfInterest = new Rectangle(0, 0, 0, 0);

            igPageViewSource.Cursor = Cursors.Default;
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing to save before a page has been loaded.
            if (igPageDestination == null)
            {
                return;
            }
            string outputFileName = "";
            // For example, FilterIndex 5 picks Png, while index 1, the All Files entry, picks
            // UNKNOWN.
            ImGearSavingFormats saveFormat;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Save Document";
                dlg.OverwritePrompt = true;
                dlg.Filter = filters.ToString();
                dlg.InitialDirectory = fileOpenDialogInitialDirectory;

                // Show 'File Save' dialog
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Get the entered file name
                outputFileName = dlg.FileName;
                // The dialog lists All Files, then the formats in the order the constructor appends
                // them. Under All Files, UNKNOWN lets the core take the format from the extension.
                saveFormat = new[] { ImGearSavingFormats.UNKNOWN, ImGearSavingFormats.Tiff, ImGearSavingFormats.Jpeg, ImGearSavingFormats.Bmp, ImGearSavingFormats.Png, ImGearSavingFormats.Gif }[dlg.FilterIndex - 1];
            }

            // FileMode.Create truncates an existing file; opening the stream is outside the try,
            // so only the save call's failures reach the catch below.
            using (FileStream outputFile = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                try
                {
                    // Only the working copy is saved, including every edit made so far, and never
                    // the unchanged source page.
                    ImGearFileFormats.SavePage(igPageDestination, outputFile, firstPage, ImGearSavingModes.OVERWRITE, saveFormat, null);

                    // Show info in form
                    toolStripStatusLabel.Text = string.Format("File converted to {0}.", outputFileName);
                }
                catch (Exception exc)
                {
                    // A failed save is reported both in the status bar and in an error box naming
                    // the file.
                    toolStripStatusLabel.Text = exc.Message;
                    MessageBox.Show(string.Format("Could not save file {0}. {1}", outputFileName, exc.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Discards all edits by cloning the source page again into both the working copy and the
        /// undo slot, so undo right after reopening changes nothing. The menu is enabled only after
        /// a successful load, so igPage is not null here.
        /// </summary>
        private void reopenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            igPageDestination = (ImGearRasterPage)igPage.Clone();
            igPageUndo = igPage.Clone();
            // The zoom is reset before the right view is rebuilt, so the new display takes the
            // left view's 1:1 zoom.
            ResetZoom();
            PopulateImageGearPageDisplay(igPageDestination, igPageViewDestination, igPageViewSource.Display.GetZoomInfo(igPageViewSource));
            CheckIfImageIsBitonal();
        }
    }
}
