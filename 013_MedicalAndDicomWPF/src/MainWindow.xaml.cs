/*
 * Runs the main window of an imaging viewer that loads a DICOM, JPEG or JPEG 2000 file into a page
 * view with an annotation layer. From there it lets the user save, print, rotate, zoom, burn in
 * marks, adjust DICOM windowing, and import or export annotations. The constructor registers the
 * file formats and builds the open-dialog filter, then loads a default image. LoadImageFromFile
 * replaces igDocument and igPage and sets isDICOM and savingFormat before it calls
 * AddDefaultAnnotations, which reads isDICOM. The command handlers then act on those shared
 * fields, on the page view's display and on its ART page. Multi-planar viewing loads every file of
 * a directory into a temporary document and hands its pages to a modal visualizer window.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using ImageGear.Formats.JPEG2K;
using ImageGear.Processing;
using ImageGear.Windows.Controls;
using ImageGear.Windows.Forms;

namespace MedicalAndDicom_WPF
{
    public partial class MainWindow : Window
    {
        #region Data Members

        /// <summary>
        /// Shared routed commands for the menus. Three of them, zoomIn, zoomOut and undo, are given
        /// Ctrl+Plus, Ctrl+Minus and Ctrl+Z gestures in the constructor.
        /// </summary>
        public static RoutedCommand open = new RoutedCommand();
        public static RoutedCommand print = new RoutedCommand();
        public static RoutedCommand import = new RoutedCommand();
        public static RoutedCommand export = new RoutedCommand();
        public static RoutedCommand save = new RoutedCommand();
        public static RoutedCommand zoomIn = new RoutedCommand();
        public static RoutedCommand zoomOut = new RoutedCommand();        
        public static RoutedCommand zoomReset = new RoutedCommand();       
        public static RoutedCommand metadata = new RoutedCommand();
        public static RoutedCommand undo = new RoutedCommand();
        public static RoutedCommand burnIn = new RoutedCommand();
        public static RoutedCommand rotateLeft = new RoutedCommand();
        public static RoutedCommand rotateRight = new RoutedCommand();
        public static RoutedCommand selectAll = new RoutedCommand();
        public static RoutedCommand setAutoWindowLevel = new RoutedCommand();
        public static RoutedCommand invert = new RoutedCommand();
        public static RoutedCommand setWindowLevelAndRescale = new RoutedCommand();
        public static RoutedCommand mprDefault = new RoutedCommand();
        public static RoutedCommand mprSelected = new RoutedCommand();

        /// <summary>
        /// Represents open imaging document.
        /// </summary>
        private ImGearDocument igDocument;

        /// <summary>
        /// Represents the current imaging page. It's igDocument.Pages[0].
        /// </summary>
        private ImGearPage igPage;
        
        /// <summary>
        /// Common directory where images are stored
        /// </summary>
        private string commonImagesDirectory;

        /// <summary>
        /// The initial directory when the demo opens and saves image files. It is set to commonImagesDirectory at first.
        /// </summary>
        private string fileOpenDialogInitialDirectory;
        /// <summary>
        /// Starts at the common images directory and is replaced by the folder of each file saved
        /// successfully through Save_Executed, independently of the open-dialog directory.
        /// </summary>
        private string fileSaveDialogInitialDirectory;
        /// <summary>
        /// Full path chosen in the open dialog and passed to LoadImageFromFile; the default image
        /// loaded by the constructor does not set it.
        /// </summary>
        private string inputFileName;

        /// <summary>
        /// First page number to select. Only one page is supported in this demo.
        /// </summary>
        private const int firstPage = 0;

        /// <summary>
        /// Build the opening file dialog with DICOM and all the ImageGear supported file formats
        /// </summary>
        private StringBuilder filters;

        /// <summary>
        /// To know if Metadata are enabled.
        /// </summary>
        private bool isDICOM;

        /// <summary>
        /// Saving format of the page
        /// </summary>
        private ImGearSavingFormats savingFormat;

        #endregion

        
        #region Constructors
               
        /// <summary>
        /// Creates the instance of the application
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent creates the named XAML elements, so it has to run before any
            // code below touches igPageView1, textBlockStatus or the menu items.
            InitializeComponent();
            // Routes every ImageGear warning through AddAndShowWarning, which both records the
            // warning and displays it at once.
            ImGearWarning.AddWarning = AddAndShowWarning;

            // The gestures are added to the static commands, so they apply wherever those commands
            // are bound.
            zoomIn.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
            zoomOut.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));
            undo.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control));

            // Locate the directory with the sample images and use it for the open and save file dialogs
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Resolves an Images folder two levels above the executable folder, for example
            // X:\demo\bin\Debug\ becomes X:\demo\Images.
            commonImagesDirectory = Path.GetFullPath(Path.Combine(baseDir, @"..\..\Images"));

            // When the sample folder is absent, the user's Pictures folder becomes the base for
            // both dialogs and for the default image path.
            if (!Directory.Exists(commonImagesDirectory))
            {
                commonImagesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // Both dialogs start in the same folder, and after that each is updated separately by
            // its own handler.
            fileOpenDialogInitialDirectory = fileSaveDialogInitialDirectory = commonImagesDirectory;

            try
            {
                // The evaluation manager is set up before any format or metadata support is
                // initialized or registered.
                ImGearEvaluationManager.Initialize();
                ImGearEvaluationManager.Mode = ImGearEvaluationMode.Demo;

                ImGearCommonFormats.Initialize();
                ImGearSimplifiedMetadata.Initialize();
                
                // Initialize supported all formats it supports.
                ImGearFileFormats.Filters.Add(ImGearCommonFormats.CreateJpegFormat());
                // DICOM registration sits in its own try so that a licensing failure can be told
                // apart from other setup errors.
                try
                {
                    ImGearFileFormats.Filters.Add(ImGearDICOM.CreateDICOMFormat());
                }
                catch (ImGearException ex)
                {
                    // if the user doesn't have the DICOM license they will notice it here
                    if (ex.ErrorCode == ImGearErrorCodes.ImGearErrorNotLicensed)
                    {
                        // When the licence is missing, the user is warned and application shutdown
                        // is requested, and the exception is still rethrown below.
                        MessageBox.Show("You are not licensed to use the DICOM feature.", "Unlicensed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        Application.Current.Shutdown();
                    }
                    // Every ImageGear exception from DICOM registration continues to the outer
                    // catch. That skips the remaining setup, including the filter string and the
                    // exception handler, but the default image load below still runs.
                    throw ex;
                }
                ImGearFileFormats.Filters.Add(ImGearCommonFormats.CreateJpegFormat());
                ImGearFileFormats.Filters.Add(ImGearJPEG2K.CreateJP2Format());
                ImGearFileFormats.Filters.Add(ImGearJPEG2K.CreateJPXFormat());

                // Build the filter array that is used amongst all the opening file dialogs
                this.filters = new StringBuilder();
                // Dialog filters alternate description and pattern separated by '|', with ';'
                // between patterns. Each '|' appended between entries keeps that pairing, and a
                // filter string with unpaired parts makes the dialog throw when it is assigned.
                filters.Append("All Files( *.dcm; *.dicm; *.jpg; *.jpeg *.jp2, *.jpc, *.j2k, *.j2c) | *.dicm; *.dcm; *.jpg; *.jpeg; *.jp2; *.jpc; *.j2k; *.j2c");
                filters.Append('|');

                // The DICOM entry comes from the registered format's own saving filter and is then
                // extended with the upper-case DICM extension.
                string dicomFilter = ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.ImGearFormatDICOM);
                int dicomIndex = dicomFilter.IndexOf('(');
                // Inserts the extra pattern seven characters past the first '(' in the
                // description. The next insert works on the already modified string, so it finds
                // the '|' after the description and adds the same pattern to the pattern half.
                dicomFilter = dicomFilter.Insert(dicomIndex + 7, "*.DICM;");
                int dicomPipeIndex = dicomFilter.IndexOf('|');
                dicomFilter = dicomFilter.Insert(dicomPipeIndex + 7, "*.DICM;");
                filters.Append(dicomFilter);
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.ImGearFormatJFIF));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.ImGearFormatJP2));
                filters.Append('|');
                filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.ImGearFormatJPX));

                // Registers the ImageGear exception handler, the last setup step in this try
                // block.
                ImGearWinForms.RegisterExceptionHandler();

                // we get flicker when scrolling in Refresh mode
                this.igPageView1.UpdateMode = ImGearUpdateMode.Automatic;
            }
            catch (Exception ex)
            {
                // Setup errors are shown but not rethrown, so the window still opens and tries to
                // load the default image.
                ImGearWinForms.ShowExceptionInfo(null, ex);
            }

            // Load an image
            string fileName = Path.Combine(commonImagesDirectory, "ct00001.dcm");
            try
            {
                // Any exception from loading, including a missing file or an extension outside the
                // supported list, is reported here instead of stopping the window from opening.
                LoadImageFromFile(fileName);
            }
            catch (Exception ex)
            {
                string message = String.Format("Unable to load default image at: {0}", fileName);
                // The status bar prefers the exception's own text and falls back to the path
                // message, while the message box always shows the path message.
                this.textBlockStatus.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;
                MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Registers an ImageGear warning and shows it to the user.
        /// </summary>
        private static void AddAndShowWarning(ImGearWarning warning)
        {
            // Records the warning with the shared warning list and then shows the warning
            // information with no owner window.
            ImGearWinForms.AddWarning(warning);
            ImGearWinForms.ShowWarningInfo(null);
        }

        /// <summary>
        /// Select All, Undo and Burn In are enabled or disabled together, since all three act on
        /// the marks of the ART page.
        /// </summary>
        private void DisplayAnnotationMenuItems(bool isEnabled)
        {
            selectAllMenuItem.IsEnabled = isEnabled;
            undoMenuItem.IsEnabled = isEnabled;
            burnInMenuItem.IsEnabled = isEnabled;
        }

        #region Events

        /// <summary>
        /// Any mark added, whether by the user or by AddDefaultAnnotations, enables the annotation
        /// menu items.
        /// </summary>
        private void MainWindow_MarkAdded(object sender, ImGearARTMarkEventArgs e)
        {
            this.DisplayAnnotationMenuItems(true);
        }

        private void MainWindow_MarkRemoved(object sender, ImGearARTMarkEventArgs e)
        {
            // The items are disabled only when the last mark is gone; removing one of several
            // marks leaves them enabled.
            if (((ImGearARTPage)this.igPageView1.Display.ARTPage).MarkCount == 0)
            {
                this.DisplayAnnotationMenuItems(false);
            }
        }

        private static bool PageIsTooBigForWpfScale(ImGearPage page)
        {
            // Estimates storage as one byte per pixel for a single channel and three bytes for any
            // other channel count.
            int bytesPerPixel = (page.DIB.ChannelCount == 1) ? 1: 3;

            // Limit is 104,857,600 bytes. An 8000 by 6000 colour image needs 144,000,000 and is
            // too big, while a 512 by 512 grey image needs 262,144.
            return page.DIB.Width * page.DIB.Height * bytesPerPixel > 100 * 1024 * 1024;
        }

        private bool IsHighlighterPresent(ImGearAnnotationPage page)
        {
            // Pages that are not ImGearARTPage instances count as having no highlighter.
            ImGearARTPage artPage = page as ImGearARTPage;
            if (artPage != null)
            {
                // The loop returns at the first mark that is a rectangle, ellipse, line, polygon
                // or polyline, so that mark's flag alone decides the result. Marks of other types
                // are passed over, and false comes back when none of these kinds is present.
                foreach (ImGearARTMark tempMark in artPage)
                {
                    if (tempMark is ImGearARTRectangle)
                    {
                        return (tempMark as ImGearARTRectangle).IsHighlighter;
                    }
                    else if (tempMark is ImGearARTEllipse)
                    {
                        return (tempMark as ImGearARTEllipse).IsHighlighter;
                    }
                    else if (tempMark is ImGearARTLine)
                    {
                        return (tempMark as ImGearARTLine).IsHighlighter;
                    }
                    else if (tempMark is ImGearARTPolygon)
                    {
                        return (tempMark as ImGearARTPolygon).IsHighlighter;
                    }
                    else if (tempMark is ImGearARTPolyline)
                    {
                        return (tempMark as ImGearARTPolyline).IsHighlighter;
                    }
                }
            }
            return false;
        }

        private void SetupPrintResolution(PrintTicket printTicket, IImGearResolution resolution)
        {
            // A null ticket resolution or an unset quality both count as Default, and that leads
            // to the 300 dpi fallback below.
            PageQualitativeResolution qualitativeResolution = printTicket.PageResolution == null ? PageQualitativeResolution.Default : (printTicket.PageResolution.QualitativeResolution ?? PageQualitativeResolution.Default);  
            
            // native mode requires square pixels
            double xy = 0;
            // Draft maps to 150, Normal to 300, High to 600, and anything else to 300. The same
            // value serves both axes.
            switch (qualitativeResolution)
            {
                case PageQualitativeResolution.Draft:
                    xy = 150.0;
                    break;
                case PageQualitativeResolution.Normal:
                    xy = 300.0;
                    break;
                case PageQualitativeResolution.High:
                    xy = 600.0;
                    break;
                default:
                    xy = 300.0;
                    break;
            }
           
            
            
            // The ticket's explicit X dpi wins only when the ticket also names a quality. For
            // example, High with X 1200 gives 1200, while Default with X 1200 still gives 300.
            if (printTicket.PageResolution != null && 
                printTicket.PageResolution.X.HasValue && 
                qualitativeResolution != PageQualitativeResolution.Default)
            {
                resolution.XNumerator = printTicket.PageResolution.X.Value;
            }
            else
            {
                resolution.XNumerator = (int)xy;
            }

            if (printTicket.PageResolution != null && 
                printTicket.PageResolution.Y.HasValue && 
                qualitativeResolution != PageQualitativeResolution.Default)
            {
                resolution.YNumerator = printTicket.PageResolution.Y.Value;
            }
            else
            {
                resolution.YNumerator = (int)xy;
            }

            // The numerators set above are interpreted as dots per inch.
            resolution.Units = ImGearResolutionUnits.INCHES;
        }

        /// <summary>
        /// Scales the current zoom by zoomCoef when isFixed is true. When it is false it sets the
        /// zoom to 1.0 and unfixed, and zoomCoef is ignored.
        /// </summary>
        private void ZoomPage(double zoomCoef, bool isFixed)
        {
            ImGearZoomInfo zoomInfo = this.igPageView1.Display.GetZoomInfo(this.igPageView1);
            if (isFixed)
            {
                // Both axes scale together, so from 1.0 one zoom-in gives 1.25 and a following
                // zoom-out gives 1.25 times 0.8, which is 1.0.
                zoomInfo.Vertical.Value *= zoomCoef;
                zoomInfo.Horizontal.Value *= zoomCoef;
            }
            else
            {
                // With Fixed cleared, the display is free to apply its layout fit mode again
                // instead of the stored zoom value.
                zoomInfo.Vertical.Value = 1.0;
                zoomInfo.Horizontal.Value = 1.0;
            }
            // The updated zoom takes effect only once UpdateZoomFrom pushes it back into the
            // display.
            zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = isFixed;
            this.igPageView1.Display.UpdateZoomFrom(zoomInfo);
        }

        private void GetNotateXpressLayerPassword(Object sender, ImGearARTGetNotateXpressLayerPasswordEventArgs e)
        {
            // Called by the annotation loader when a layer is protected; the dialog is shown with
            // the layer name.
            LayerPasswordWindow dialog = new LayerPasswordWindow(e.LayerName);
            try
            {
                dialog.Owner = this;

                if (dialog.ShowDialog() == true)
                {
                    // If the dialog is cancelled, LayerPassword is left as the loader supplied it.
                    e.LayerPassword = dialog.Password;
                }
            }
            finally
            {
                // The dialog is closed even if ShowDialog or the assignment throws.
                dialog.Close();
            }
        }

        /// <summary>
        /// Rotates the page together with its annotations.
        /// </summary>
        /// <param name="rotationValue">The direction of the rotation</param>
        private void RotatePage(ImGearRotationValues rotationValue)
        {
            // Without an ART page nothing is rotated, neither the marks nor the image.
            ImGearARTPage artPage = this.igPageView1.Display.ARTPage as ImGearARTPage;
            if (artPage != null)
            {
                // The centre uses integer halves of the current pixel size, for example 512 by 511
                // gives (256, 255).
                ImGearPoint rotationCenter = new ImGearPoint(this.igPageView1.Page.DIB.Width / 2, this.igPageView1.Page.DIB.Height / 2);
                // The marks are rotated before the image, so the centre comes from the dimensions
                // before ImGearProcessing.Rotate swaps width and height.
                artPage.Rotate(rotationCenter, rotationValue);
                ImGearProcessing.Rotate(this.igPageView1.Display.Page, rotationValue);
                igPageView1.Update();
            }
        }
        #endregion

        #region Commands

        #region Open

        private void OpenImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog opens in the last folder used for opening and offers the filter string
            // built in the constructor.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = this.fileOpenDialogInitialDirectory;
            openFileDialog.Filter = filters.ToString();
            // Only a confirmed choice updates the remembered folder and triggers a load.
            if(openFileDialog.ShowDialog(this) == true)
            {
                // Store the path you browsed, to be used as the default path for next opening file dialog. 
                // Only the directory is saved.
                this.fileOpenDialogInitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                // Store the input file name which is the complete file path
                this.inputFileName = openFileDialog.FileName;
                // Exceptions other than ImGearException from loading are not caught here and leave
                // this handler.
                LoadImageFromFile(this.inputFileName);
            }                
        }

        /// <summary>
        /// Handles the work to open an image and put it to a page view
        /// </summary>
        private void LoadImageFromFile(string filename)
        {
            // Load the document and decode the opened image
            using (FileStream inputFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    // The new document is loaded before the old one is disposed, so an
                    // ImGearException while loading leaves the current image and display
                    // untouched.
                    ImGearDocument newDocument = ImGearFileFormats.LoadDocument(inputFileStream);
                    // Dispose the IGDocument if it not NULL, once the new one has loaded.
                    if (igDocument != null)
                    {
                        igDocument.Dispose();
                    }

                    igDocument = newDocument;
                    // Only the first page is used, even for multi-page files.
                    igPage = igDocument.Pages[firstPage];

                    // If the loaded formats had any annotations on them, a non-null ART Page would be returned
                    ImGearAnnotationPage artPage = null;
                    // Annotations stored in the file's metadata are loaded when present; otherwise
                    // an empty ART page is created so the display always has one.
                    if (igPage != null && igPage.Metadata != null)
                    {
                        artPage = ImGearART.LoadPage(igPage);
                    }
                    if (artPage == null)
                    {
                        artPage = new ImGearARTPage();
                    }
                    // The ART page takes the image's resolution so that mark coordinates and sizes
                    // match the pixels.
                    if (igPage != null)
                    {
                        ((ImGearARTPage)artPage).Resolution = igPage.DIB.ImageResolution;
                    }
                    // Colour profile mismatch is checked for the new page before it is shown.
                    ImGearColorProfileSettings.CheckColorMismatch(igPage);
                    igPageView1.Page = igPage;
                    // A new presentation display is built for every load. The handlers are removed
                    // before being added, so each ART page carries exactly one subscription of
                    // each.
                    igPageView1.Display = new ImGearPresentationPageDisplay(igPageView1.Page, artPage);
                    ((ImGearARTPage)igPageView1.Display.ARTPage).MarkAdded -= MainWindow_MarkAdded;
                    ((ImGearARTPage)igPageView1.Display.ARTPage).MarkAdded += MainWindow_MarkAdded;
                    ((ImGearARTPage)igPageView1.Display.ARTPage).MarkRemoved -= MainWindow_MarkRemoved;
                    ((ImGearARTPage)igPageView1.Display.ARTPage).MarkRemoved += MainWindow_MarkRemoved;

                    // When the view is in WPF scaling and the page exceeds the size limit, the
                    // view is switched to native scaling; later loads keep native scaling.
                    if (this.igPageView1.ImageScaleSettings is ImGearWpfDisplayScaleSettings &&
                        PageIsTooBigForWpfScale(igPageView1.Page)) 
                    {
                        MessageBox.Show("Image is too big for WPF scale mode. The demo will now switch to Native scale mode.", "Warning");
                        igPageView1.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
                    }

                    // Printing, saving, annotations, view and multi-planar menus all stay disabled
                    // until the first successful load.
                    printMenuItem.IsEnabled = true;
                    saveMenuItem.IsEnabled = true;
                    annotationsMenuItem.IsEnabled = true;
                    annotationsMenu.IsEnabled = true;
                    viewMenu.IsEnabled = true;
                    mprMenu.IsEnabled = true;
                    // isDICOM is reset here and then set only by the DICOM extensions below, so it
                    // follows the file name and not the file's content.
                    this.isDICOM = false;

                    // The extension is compared in lower case, so "scan.DCM" matches ".dcm". A
                    // name with no extension gives an empty string and falls to the default case.
                    string extension = Path.GetExtension(filename);
                    switch(extension.ToLower())
                    {
                        case ".jpg":
                        case ".jpeg":
                            savingFormat = ImGearSavingFormats.ImGearFormatJFIF;
                            break;
                        
                        case ".dicm":
                        case ".dcm":
                            savingFormat = ImGearSavingFormats.ImGearFormatDICOMUncompressed;
                            this.isDICOM = true;
                            break;
                        
                        case ".jp2":
                        case ".jpc":
                        case ".j2k":
                        case ".j2c":
                            savingFormat = ImGearSavingFormats.ImGearFormatJP2;
                            break;

                        case ".jpx":
                            savingFormat = ImGearSavingFormats.ImGearFormatJPX;
                            break;

                        default:
                            // This plain Exception is not an ImGearException, so it goes past the
                            // catch below to the caller, after the new page has already been
                            // placed in the view.
                            throw new Exception("Format not supported for this demo");
                    }
                    // Window-level, invert and rescale commands are offered only for files opened
                    // with a DICOM extension.
                    processingMenu.IsEnabled = isDICOM;

                    // Runs after the display exists and isDICOM is set, because the header text is
                    // added as a mark on the display's ART page.
                    this.AddDefaultAnnotations();
                    igPageView1.Update();
                    this.textBlockStatus.Text = String.Format("File loaded from: {0}", filename);
                }
                catch (ImGearException ex)
                {
                    // The status bar prefers the library's message; the message box always shows
                    // this generic text.
                    string message = String
                                        .Format("This demo does not support the format selected. "+
                                        "Please review demo description and our documentation to find another demo that supports that format {0}."
                                        , filename);
                    this.textBlockStatus.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;
                    MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }            
        }
        #endregion

        private void OpenMPRDefault_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the sample series folder under the common images directory.
            string mprPath = Path.Combine(commonImagesDirectory, @"DICOM\brain");
            OpenMPRFromDirectory(mprPath);
        }

        private void OpenMPRSelectedDirectory_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A Windows Forms folder picker is used, preselected on the sample series folder.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = Path.Combine(commonImagesDirectory, @"DICOM\brain");
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string directory = dialog.SelectedPath;
                try
                {
                    // Only ImageGear failures from loading the slices are reported here; other
                    // exceptions leave the handler.
                    this.OpenMPRFromDirectory(directory);
                }
                catch (ImGearException ex)
                {
                    string message = String.Format("Unable to load MPR files at {0}.", directory);
                    this.textBlockStatus.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;
                    MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        #region Save

        private void Save_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            string filePath = string.Empty;
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "Save File";
                // The save dialog offers only the format chosen from the loaded file's extension,
                // for example DICOM uncompressed for a .dcm file.
                saveFileDialog.Filter = ImGearFileFormats.GetSavingFilter(this.savingFormat);
                saveFileDialog.InitialDirectory = this.fileSaveDialogInitialDirectory;
                saveFileDialog.OverwritePrompt = true;

                if (saveFileDialog.ShowDialog(this) != true)
                {
                    return;
                }

                ImGearSaveOptions saveOptions = new ImGearSaveOptions();

                filePath = saveFileDialog.FileName;

                // Store the path you browsed, to be used as the default path for next saving file dialog. 
                // Only the directory is saved.
                this.fileSaveDialogInitialDirectory = Path.GetDirectoryName(filePath);

                // FileMode.Create truncates an existing file; the overwrite question has already
                // been asked by the dialog.
                using (FileStream outputFileStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    // Saves the page currently in the view, which after a burn-in is the exported
                    // page with the marks drawn into it.
                    ImGearFileFormats.SavePage(igPageView1.Page, outputFileStream, -1, ImGearSavingModes.ImGearSaveFirst, savingFormat, saveOptions);
                }

                // The status bar is updated only after the stream is closed without an exception.
                this.textBlockStatus.Text = String.Format("File saved to: {0}", saveFileDialog.FileName);
            }
            catch (ImGearException ex)
            {
                string message = String
                                       .Format("This demo does not support the saving operation intended. Please review our documentation for further clarification."
                                       , filePath);
                this.textBlockStatus.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;
                MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        #region Print       
        private void Print_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // Nothing is printed unless the print dialog is confirmed.
            PrintDialog printDialog = new PrintDialog();
            if(printDialog.ShowDialog() == true)
            {
                ImGearRenderSettings renderSettings = new ImGearRenderSettings();

                // Native scaling takes its resolution from the chosen print ticket, while WPF
                // scaling uses default settings.
                if (igPageView1.ImageScaleSettings is ImGearNativeDisplayScaleSettings)
                {
                    ImGearNativeDisplayScaleSettings nativeScaleSettings = new ImGearNativeDisplayScaleSettings();
                    PrintTicket printTicket = printDialog.PrintTicket;

                    SetupPrintResolution(printTicket, nativeScaleSettings.Resolution);
                        
                    renderSettings.ImageScaleSettings = nativeScaleSettings;
                }
                else
                {
                    ImGearWpfDisplayScaleSettings wpfScaleSettings = new ImGearWpfDisplayScaleSettings();

                    renderSettings.ImageScaleSettings = wpfScaleSettings;
                }

                Canvas canvas = new Canvas();

                // The print display is a clone sharing the page and ART page, so resetting its
                // layout, zoom and scroll does not change the on-screen view.
                ImGearPresentationPageDisplay display = igPageView1.Display.Clone();
                display.Page = igPageView1.Display.Page;
                display.ARTPage = igPageView1.Display.ARTPage;
                // Emptying the device and clip rectangles, resetting zoom to an unfixed 1.0 and
                // restoring default scroll makes the whole image print instead of the visible
                // region.
                display.Layout.DeviceRect.Empty();
                display.Layout.ClipRect.Empty();
                ImGearZoomInfo zoomInfo = display.GetZoomInfo(igPageView1);
                zoomInfo.Vertical.Value = zoomInfo.Horizontal.Value = 1.0;
                zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = false;
                display.UpdateZoomFrom(zoomInfo);
                ImGearScrollInfo scrollInfo = display.GetScrollInfo(igPageView1);
                scrollInfo.InitToDefault();
                display.UpdateScrollFrom(igPageView1, scrollInfo);

                // Fit-to-device scales the image into the canvas size set below.
                display.Layout.FitMode = ImGearFitModes.FIT_TO_DEVICE;

                // A margin of 48 device-independent units is half an inch. With a printable area
                // of 816 by 1056 the image canvas becomes 720 by 960.
                double margin = 48;
                Size sz = new Size(printDialog.PrintableAreaWidth - 2 * margin, printDialog.PrintableAreaHeight - 2 * margin);

                Canvas.SetLeft(canvas, margin);
                Canvas.SetTop(canvas, margin);

                canvas.Width = sz.Width;
                canvas.Height = sz.Height;

                // When a highlighter mark is found, the page and marks are first drawn to an
                // off-screen canvas, rendered to a bitmap, and that bitmap is stretched into the
                // print canvas.
                if (IsHighlighterPresent(display.ARTPage))
                {
                    display.Layout.FitMode = ImGearFitModes.FIT_TO_DEVICE;

                    int width;
                    int height;
                    // The four listed orientations keep the pixel width and height, and every
                    // other orientation swaps them for the off-screen canvas size.
                    switch (display.Orientation.Value)
                    {
                        case ImGearOrientationModes.RIGHT_TOP:
                        case ImGearOrientationModes.LEFT_BOTTOM:
                        case ImGearOrientationModes.LEFT_TOP:
                        case ImGearOrientationModes.RIGHT_BOTTOM:
                            width = display.Page.DIB.Width;
                            height = display.Page.DIB.Height;
                            break;
                        default:
                            width = display.Page.DIB.Height;
                            height = display.Page.DIB.Width;
                            break;
                    }

                    Canvas tempCanvas = new Canvas();
                    tempCanvas.Width = width;
                    tempCanvas.Height = height;

                    display.DrawToCanvas(null, tempCanvas, null);

                    // The bitmap is rendered at 96 dpi, so one canvas unit equals one bitmap
                    // pixel.
                    RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    bitmap.Render(tempCanvas);
                    Image image = new Image();
                    image.Source = bitmap;
                    image.Width = sz.Width;
                    image.Height = sz.Height;
                    canvas.Children.Add(image);
                }
                else
                {
                    // Without highlighters, the display draws straight into the canvas using the
                    // chosen scale settings.
                    display.DrawToCanvas(canvas, renderSettings);    
                }
                

                // The outer canvas spans the printable area and holds the margin-offset image
                // canvas.
                Canvas printCanvas = new Canvas();
                printCanvas.Width = printDialog.PrintableAreaWidth;
                printCanvas.Height = printDialog.PrintableAreaHeight;
                printCanvas.Children.Add(canvas);
                // The canvas is not part of the window's visual tree, so measure and arrange are
                // run by hand to give it a layout before printing.
                printCanvas.Measure(new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight));
                printCanvas.Arrange(new Rect(printCanvas.DesiredSize));

                // The string is the job description shown in the print queue.
                printDialog.PrintVisual(printCanvas, "Print ImageGear image");
            }
        }
        #endregion

        #region Import
        private void Import_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // XML is the first filter and the default. The two .art entries differ only in their
            // description.
            string filter = "XML Format (*.xml)|*.xml|Legacy Format (*.art)|*.art|Wang Format (*.art)|*.art";

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = filter;
            openFileDialog.FilterIndex = 1;

            if(openFileDialog.ShowDialog() == true)
            {
                using (Stream stream = openFileDialog.OpenFile())
                {
                    ImGearARTLoadEvents loadEvents = new ImGearARTLoadEvents();
                    loadEvents.GetNotateXpressLayerPassword += this.GetNotateXpressLayerPassword;
                    try
                    {
                        // Layer passwords are requested through GetNotateXpressLayerPassword while
                        // the page loads.
                        ImGearARTPage tempPage = ImGearART.LoadPage(stream, 0, loadEvents);
                        if (tempPage != null && this.igPageView1.Page != null)
                        {
                            tempPage.Resolution = this.igPageView1.Page.DIB.ImageResolution;
                        }
                        // The imported page replaces the current marks rather than merging with
                        // them.
                        this.igPageView1.Display.ARTPage = tempPage;
                        // Switches the toolbar to mark selection so imported marks can be picked
                        // at once.
                        this.igToolbar1.MouseTool = ImGearMouseTool.SelectMark;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Exception loading page:" + Environment.NewLine + ex, "Exception Importing Annotations", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    finally
                    {
                        // The handler is detached in finally whether loading succeeds or fails.
                        loadEvents.GetNotateXpressLayerPassword -= this.GetNotateXpressLayerPassword;
                    }
                }
            }
        }
        #endregion

        #region Export
        private void Export_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            string filter = "XML Format (*.xml)|*.xml|Legacy Format (*.art)|*.art|Wang Format (*.art)|*.art";

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = filter;
            saveFileDialog.FilterIndex = 1;

            if(saveFileDialog.ShowDialog() == true)
            {
                // Exports the marks currently attached to the display, not the marks saved with
                // the image file.
                ImGearARTPage page = (ImGearARTPage)this.igPageView1.Display.ARTPage;
                
                using (FileStream outputFileStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // The 1-based filter index is cast directly to the save type, so the order of
                    // the filter string decides the output format, and reordering it changes what
                    // is written.
                    ImGearART.SavePage(page, outputFileStream, 0, ImGearSavingModes.ImGearSaveFirst, (ImGearARTSaveType)saveFileDialog.FilterIndex);
                }
            }
        }
        #endregion

        #region ZoomIn
        private void ZoomIn_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // Each zoom-in multiplies the current zoom by 1.25.
            ZoomPage(1.25, true);
        }
        #endregion

        #region ZoomOut
        private void ZoomOut_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            ZoomPage(.8, true);            
        }
        #endregion

        #region ZoomReset
        private void ZoomReset_Executed(Object target, ExecutedRoutedEventArgs e)
        {
           
            // The coefficient is unused here, because passing false resets the zoom to 1.0.
            ZoomPage(0.0, false);  
        }
        #endregion

        #region RotateRight
        private void RotateRight_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // The value 90 is used for rotating right, and 270 in the next handler for rotating
            // left.
            RotatePage(ImGearRotationValues.VALUE_90);
        }
        #endregion

        #region RotateLeft
        private void RotateLeft_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            RotatePage(ImGearRotationValues.VALUE_270);
        }
        #endregion

        #region SelectAll
        private void SelectAll_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            ((ImGearARTPage)this.igPageView1.Display.ARTPage).SelectMarks(true);
        }
        #endregion

        #region Undo
        private void Undo_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            ((ImGearARTPage)igPageView1.Display.ARTPage).History.Undo();
            igPageView1.Update();
        }
        #endregion

        #region BurnIn
        private void BurnIn_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // Burn-in works on the ART page attached to the current display.
            ImGearARTPage page = ((ImGearARTPage)igPageView1.Display.ARTPage);

            // When the first mark is text, its font is scaled to the image width relative to 512
            // pixels, so a 1024-pixel image gives 24 and a 512-pixel image gives 12.
            if (page.MarkGet(0) is ImGearARTText)
            {
                (page.MarkGet(0) as ImGearARTText).FontSize = igPage.DIB.Width * 12.0f / 512.0f;
            }
            // All marks are deselected before the display is rendered into the page.
            page.SelectMarks(false);
            try
            {
                // Export returns a new page with the marks drawn into its pixels, and it replaces
                // both igPage and the view's page.
                igPage = igPageView1.Display.Export();
                igPageView1.Page = igPage;
                // The marks are removed and the undo history cleared, because the drawn marks now
                // live in the pixels; the menu items are then disabled.
                page.RemoveMarks();
                page.History.Clear();
                DisplayAnnotationMenuItems(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception exporting page:" + Environment.NewLine + ex, "Exception Exporting Page", MessageBoxButton.OK, MessageBoxImage.Warning);
            }            
        }
        #endregion

        #region Metadata
        private void Metadata_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // Reads metadata from igPage, which after a burn-in is the exported page.
            ImGearMetadataHead metaDataHead = igPage.Metadata;
            ImGearMetadataTree metaDataTree = (ImGearMetadataTree)metaDataHead.Child;
            // The metadata window opens only when the header tree has at least one child node.
            if(IsMetadataPresent(metaDataHead))            
            {
                // Present new window of metadata and enable parent window 
                // disabling sheet which bring in just metadata window
                Metadata childWindow = new Metadata(this, metaDataTree);
                childWindow.Owner = this;
                childWindow.ShowDialog();
            }
            else
            {
                // Report error to user that metadta not present in image
                MessageBox.Show(
                                "There is no metadata for this image.", 
                                string.Empty, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Warning);   
            }
        }
        #endregion

        #region Set Auto windows Level

        private void SetAutoWindowLevel_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            // Auto window level runs only for monochrome raster pages; other pages are left
            // unchanged.
            if (igPage is ImGearRasterPage && igPage.DIB.ColorSpace.Value == ImGearColorSpaceIDs.ImGearColorSpaceMonochrome)
            {
                ImGearRasterPage rasterPage = (igPage as ImGearRasterPage);
                if (rasterPage.DICOMDisplaySettings == null)
                {
                    // Display settings are created on demand for pages that have none.
                    rasterPage.DICOMDisplaySettings = new ImGearDICOMDisplaySettings();
                }
                var displaySettings = rasterPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;

                // Update the DICOM specific VOI transform, using windowing value defined as preferred within the dataset.  
                displaySettings.SetAutoVOITransform(rasterPage);

                // Also, for efficient use in rendering, the display engine requires a summary LUT, ImageGear offers an
                // update routine to produce this LUT, which can be called whenever any of the DIBs display transforms are changed.
                displaySettings.UpdateDisplaySummaryLUT(rasterPage.DIB); 
                igPageView1.Update();
            }
        }
        #endregion

        #region Invert

        private void Invert_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            if (igPage is ImGearRasterPage)
            {
                ImGearRasterPage rasterPage = (igPage as ImGearRasterPage);
                if (rasterPage.DICOMDisplaySettings == null)
                {
                    rasterPage.DICOMDisplaySettings = new ImGearDICOMDisplaySettings();
                }
                var displaySettings = rasterPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
                // Toggles the flag, so running the command twice restores the original appearance.
                displaySettings.Inverted = !displaySettings.Inverted;

                // For efficient use in rendering, the display engine requires a summary LUT,
                // ImageGear offers an update routine to produce this LUT, which can be called
                // whenever any of the DIBs display transforms are changed.
                displaySettings.UpdateDisplaySummaryLUT(rasterPage.DIB); 
                igPageView1.Update();
            }
        }
        #endregion

        #region Set Window's Level
        private void SetWindowsLevelAndRescale_Executed(Object target, ExecutedRoutedEventArgs e)
        {
            if (igPage is ImGearRasterPage)
            {
                ImGearRasterPage rasterPage = (igPage as ImGearRasterPage);
                var displaySettings = rasterPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
                // The warning is shown only when a VOI LUT is present; pages without one go
                // straight to the dialog.
                if (displaySettings != null && displaySettings.VOI != null && displaySettings.VOI.LUT != null)
                {
                    // Choosing Cancel leaves the LUT in place and the dialog is not opened.
                    if (MessageBox.Show("This image contains non-linear VOI LUT. The LUT will be replaced with a default linear LUT to allow running this dialog.", 
                        "Warning", 
                        MessageBoxButton.OKCancel, 
                        MessageBoxImage.Warning) != 
                        MessageBoxResult.OK)
                    {
                        return;
                    }
                    // if image has DICOM VOI LUT the dialog can handle only images with 8 bits per pixel
                    // so we clean LUT and setup appropriate VOI values.
                    displaySettings.SetAutoVOITransform(rasterPage);

                    // For efficient use in rendering, the display engine requires a summary LUT,
                    // ImageGear offers an update routine to produce this LUT, which can be called
                    // whenever any of the DIBs display transforms are changed.
                    displaySettings.UpdateDisplaySummaryLUT(rasterPage.DIB);
                }
                // The dialog is modal and receives the raster page and the view so it can apply
                // and show its changes.
                new WindowLevelAndRescale((ImGearRasterPage)igPage, igPageView1) { Owner = this }.ShowDialog();
            }
        }
        #endregion

        #endregion
        
        /// <summary>
        /// Utility function to open MPR at a path
        /// </summary>
        /// <param name="directory">Directory holding the DICOM slices</param>
        private void OpenMPRFromDirectory(string directory)
        {
            // Only files directly in the folder are read, and GetFiles does not promise any
            // particular order.
            string[] filePaths = System.IO.Directory.GetFiles(directory);
            using (ImGearDocument document = new ImGearDocument())
            {
                foreach(string filePath in filePaths)
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // Only the first page of each file is taken. A null result is skipped,
                        // while a file that cannot be decoded throws and stops the whole load.
                        ImGearPage tempPage = ImGearFileFormats.LoadPage(fs, 0);
                        if (tempPage != null)
                        {
                            document.Pages.Add(tempPage);
                        }
                    }
                }

                // The visualizer is owned by this window and shown modally, so the temporary
                // document outlives its use and is disposed only after the window closes.
                MprVisualizerWindow visualizerWindow = new MprVisualizerWindow();
                visualizerWindow.Owner = this;
                try
                {
                    // Slices are presented in the axial view first.
                    visualizerWindow.InitializeMprVisualizer(document.Pages, ImGearMprViewType.Axial);
                    visualizerWindow.ShowDialog();
                }
                catch(ImGearException ex)
                {
                    string message = String.Format("Unable to load MPR files at {0}.", directory);
                    this.textBlockStatus.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;
                    MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                    // On failure the visualizer is closed and the error is reported, and the using
                    // block still disposes the loaded pages.
                    visualizerWindow.Close();
                }
            }
        }

        /// <summary>
        /// Returns if metadata nodes are present in
        /// metadata tree node
        /// Checks if metadata tree node has
        /// metadata children with valid meta
        /// leaf nodes
        /// </summary>
        /// <returns>
        /// if metadata tree node
        /// has child nodes 
        /// </returns>
        /// <param name="metadata">Metadata being checked</param>
        private bool IsMetadataPresent(ImGearMetadataHead metadata)
        {
            // Cast metadata node as tree to see if metadata is present
            ImGearMetadataTree metaDataTree = (ImGearMetadataTree)metadata.Child;
            
            // This is not even a tree node
            if(metaDataTree == null)
                return false;
            
            // This is a tree, but it does not contain any metadata
            if(metaDataTree.Children.Count == 0)
                return false;
            
            // Seems to be meta data present
            return true;
        }

        /// <summary>
        /// Adds a yellow text mark at the image's top-left corner listing patient and study fields
        /// from the DICOM header, and enables the annotation menu items. For files not opened as
        /// DICOM it disables those items and adds nothing.
        /// </summary>
        public void AddDefaultAnnotations()
        {
            // isDICOM is set by LoadImageFromFile from the extension, so this has to run after
            // that decision.
            if(false == this.isDICOM)
            {                
                this.DisplayAnnotationMenuItems(false);
                return; // Only a DICOM file currently has this amount of metadata
            }

            // The header is searched as a whole tree, so the fields are found at any depth.
            ImGearMetadataTree header = (ImGearMetadataTree)igPage.Metadata.Child;
            
            ImGearMetadataTree rootDataSet = (ImGearMetadataTree)header.Children[2];
            // Each lookup matches the element's Name text, and a field that is absent yields null
            // and is left out of the text.
            ImGearMetadataNode patientName = this.FindNodeInMetadataTree(header, "Patient's Name");
            ImGearMetadataNode patientSex = this.FindNodeInMetadataTree(header, "Patient's Sex");
            ImGearMetadataNode patientBirthDate = this.FindNodeInMetadataTree(header, "Patient's Birth Date");
            ImGearMetadataNode instituationName = this.FindNodeInMetadataTree(header, "Institution Name");
            ImGearMetadataNode namePhysicianReadingStudy = this.FindNodeInMetadataTree(header, "Name of Physician(s) Reading Study");
            ImGearMetadataNode studyDescription = this.FindNodeInMetadataTree(header, "Study Description");
            ImGearMetadataNode studyDate = this.FindNodeInMetadataTree(header, "Study Date");

            #region Collect Text

            string topLeftText = String.Empty;
            if (patientName != null)
            {
                // Values are filtered and carets turned into spaces, so a stored "LAST^FIRST"
                // appears as "LAST FIRST".
                topLeftText += this.CleanInput(((ImGearMetadataLeaf)patientName).Data.ToString()) + Environment.NewLine;
            }

            if (patientBirthDate != null)
            {
                // The date is parsed from the stored text with this format constant and the
                // invariant culture.
                const string DicomRepresentation = "yyyymmdd";
                string dateOfBirth = string.Empty;
                try
                {
                    // A value that fails to parse is dropped, adding no line, instead of stopping
                    // the other fields.
                    dateOfBirth = DateTime.ParseExact(this.CleanInput(((ImGearMetadataLeaf)patientBirthDate).Data.ToString()), DicomRepresentation, CultureInfo.InvariantCulture).ToString("mm/dd/yyyy") + Environment.NewLine;
                }
                catch(Exception)
                {
                    dateOfBirth = string.Empty;
                }
                topLeftText += dateOfBirth;
            }

            if (patientSex != null)
            {
                topLeftText += this.CleanInput(((ImGearMetadataLeaf)patientSex).Data.ToString()) + Environment.NewLine;
            }
            
            string topRightText = string.Empty;
            if (instituationName != null)
            {
                topRightText += this.CleanInput(((ImGearMetadataLeaf)instituationName).Data.ToString()) + Environment.NewLine;
            }
            if (namePhysicianReadingStudy != null)
            {
                topRightText += this.CleanInput(((ImGearMetadataLeaf)namePhysicianReadingStudy).Data.ToString()) + Environment.NewLine;
            }
            if (studyDescription != null)
            {
                topRightText += this.CleanInput(((ImGearMetadataLeaf)studyDescription).Data.ToString()) + Environment.NewLine;
            }
            if (studyDate != null)
            {
                const string DicomRepresentation = "yyyymmdd";
                string studyDateString = string.Empty;
                try
                {
                    studyDateString = DateTime.ParseExact(this.CleanInput(((ImGearMetadataLeaf)studyDate).Data.ToString()), DicomRepresentation, CultureInfo.InvariantCulture).ToString("mm/dd/yyyy") + Environment.NewLine;
                }
                catch(Exception)
                {
                    studyDateString = string.Empty;
                }
                topRightText += studyDateString;
            }
            
            // The two groups are joined with two extra line breaks, placing a blank gap between
            // the patient block and the study block.
            string bothText = topLeftText + Environment.NewLine + Environment.NewLine + topRightText;

            #endregion

            #region Present Text
            // The mark starts at image position (10, 10); with AutoSize on, the small starting
            // rectangle grows to fit the text.
            ImGearRectangle textRect = new ImGearRectangle(10, 10, 10, 10);
            // Red 255, green 255, blue 0 gives yellow text.
            ImGearRGBQuad color = new ImGearRGBQuad(255, 255, 0);
            ImGearARTText artText = new ImGearARTText(textRect, bothText, color);
            artText.AutoSize = true;
            artText.FontSize = 14;
            ((ImGearARTPage)this.igPageView1.Display.ARTPage).AddMark(artText, ImGearARTCoordinatesType.IMAGE_COORD);

            this.DisplayAnnotationMenuItems(true);
            #endregion
        }

        /// <summary>
        /// helper function to search for metadata by its Description value.
        /// </summary>
        /// <param name="treeNode">the parent node of the metadata tree</param>
        /// <param name="description">description value to search for</param>
        /// <returns>the found metadata node or null</returns>
        private ImGearMetadataNode FindNodeInMetadataTree(ImGearMetadataTree treeNode, string description)
        {
            // Searches depth first in child order and returns the first match, so a leaf listed
            // before a subtree wins over matches inside that subtree.
            for(int i = 0; i < treeNode.Children.Count; i++)
            {
                if(treeNode.Children[i] is ImGearMetadataLeaf)
                {
                    ImGearMetadataNode node = treeNode.Children[i] as ImGearMetadataLeaf;
                    // Culture-sensitive and case-sensitive, so "Study date" does not match "Study
                    // Date".
                    if(string.Equals(node.Name, description, StringComparison.CurrentCulture))
                    {
                        return node;
                    }
                }
                else if(treeNode.Children[i] is ImGearMetadataTree)
                {
                    ImGearMetadataTree subTree = treeNode.Children[i] as ImGearMetadataTree;
                    // A subtree without a match lets the search go on with the next sibling.
                    ImGearMetadataNode result = this.FindNodeInMetadataTree(subTree, description);
                    if(result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// helper to clean up input string of unnecessary non-English and non keyboard characters that appear in some dcm files.
        /// Also replaces ^ with spaces.
        /// </summary>
        /// <param name="strIn">the source string which may contain unnecessary/unreadable characters</param>
        /// <returns>the cleaned up string</returns>
        private string CleanInput(string strIn)
        {
            try
            {
                // Keeps only space and the printable ASCII characters listed in the class, and
                // removes control characters, nulls and non-ASCII letters.
                Regex r = new Regex(@"[^ !""#$%&'()*+,-./0-9:;<=>?@A-Z\\\[\]^_`a-z{|}~]");
                return r.Replace(strIn, string.Empty).Replace('^', ' ');
            }
            catch(Exception)
            {
                // Any failure, such as a null input, gives an empty string so the caller's text
                // simply lacks that field.
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Disposes the document loaded by the last successful load when the window closes.
        /// </summary>
        private void Closing_Executed(object sender, System.ComponentModel.CancelEventArgs e)
        {                        
            if (igDocument != null)
            {
                igDocument.Dispose();
            }
        }
    }
}
