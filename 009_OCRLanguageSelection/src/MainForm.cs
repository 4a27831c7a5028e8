using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

using ImageGear.Display;
using ImageGear.Core;
using ImageGear.OCR;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using ImageGear.Evaluation;

namespace OCRLanguageSelection
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Index of the page shown after each load.
        /// </summary>
        const int firstPage = 0;

        const string openFileFilter = "All Graphic Files (*.PNG; *.BMP; *.JPG; *.TIF)|*.PNG;*.BMP;*.JPG;*.TIF|Portable Network Graphics (*.PNG)|*.PNG|Windows Bitmap (*.BMP)|*.BMP|JPEG Files (*.JPG)|*.JPG|Tagged Image File Format (*.TIF)|*.TIF";

        ImGearOCR recognitionEngine;
        ImGearDocument igDoc;
        int numPages;
        string inputFileName;

        /// <summary>
        /// An empty string means no warning is pending. OnWarning sets it, and RecognizeAllPages
        /// clears it after showing it, so each warning stops recognition only once.
        /// </summary>
        string lastWarning = "";

        string defaultImagesPath = Path.GetFullPath(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            @"..\..\Images"));

        public MainForm()
        {
            InitializeComponent();

            //Install an exception handler.
            ImGearWinForms.RegisterExceptionHandler();

            // This stays subscribed for the form's lifetime, so any ImageGear warning, including
            // those raised during OCR, ends up in lastWarning.
            ImGearWarning.AddWarning += OnWarning;
        }

        /// <summary>
        /// Initialize ImageGear and set eval mode.
        /// Create the ImGearOCR instance that will
        /// be used for character recognition.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Initialize  ImageGear.
            ImGearEvaluationManager.Initialize();
            ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
            // Formats must be registered before LoadInputFile below reads the startup image.
            ImGearCommonFormats.Initialize();

            // Create the OCR Recognition Engine that will be used for the
            // Character recognition.
            try {
                // One engine serves the whole form and is disposed in OnFormClosed. Its language
                // settings persist between menu commands, so each command sets the languages it
                // needs.
                recognitionEngine = ImGearOCR.Create("");
            } catch (ImGearException ex) {
                // Only the unlicensed case gets a message. Every ImGearException is rethrown
                // either way.
                if (ex.ErrorCode == ImGearErrorCodes.Unlicensed) {
                    MessageBox.Show("You are not licensed to use the OCR feature.", "Unlicensed");
                    Application.Exit();
                }
                throw;
            }

            inputFileName = Path.Combine(defaultImagesPath, "OCRLanguageSelectionDemo.png");
            // A successful load here enables the OCR menu, which the designer leaves disabled.
            LoadInputFile();
            txtRecText.Text = "[Recognized text will be displayed here.]";
        }

        /// <summary>
        /// Lets the user pick an image file and loads it for display.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenImageMenuItemClick(object sender, EventArgs e)
        {
            //Set the initial directory for the open menu.
            string openDialogInitialDirectory = defaultImagesPath;
            // Falls back to My Pictures when the relative Images folder is not found beside the
            // build output.
            if (!Directory.Exists(openDialogInitialDirectory))
                openDialogInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = openFileFilter;
                ofd.InitialDirectory = openDialogInitialDirectory;

                if (DialogResult.OK != ofd.ShowDialog())
                    return;

                inputFileName = ofd.FileName;
            }

            LoadInputFile();
        }

        void LoadInputFile()
        {
            // Only ImGearException is caught below, so an error opening the file itself propagates
            // to the caller.
            using (FileStream fileStream = new FileStream(inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    // The old document is disposed before loading. If loading then fails, igDoc
                    // stays null and numPages is 0.
                    if (igDoc != null)
                    {
                        igPageView1.Page = null;
                        igDoc.Dispose();
                        igDoc = null;
                    }

                    igDoc = ImGearFileFormats.LoadDocument(fileStream);
                    // Reads the page count from the same stream that LoadDocument just used.
                    numPages = ImGearFileFormats.GetPageCount(fileStream, ImGearFormats.UNKNOWN);
                }
                catch (ImGearException ex)
                {
                    // A page count of zero makes both OCR commands report an empty document
                    // instead of touching igDoc.
                    numPages = 0;
                    string errorString = String.Format("Could not load file {0}", inputFileName);
                    toolStripStatusLabel.Text = String.IsNullOrEmpty(ex.Message) ? errorString : ex.Message;
                    MessageBox.Show(errorString, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            //display the first page
            PopulateImageGearPageDisplay(igPageView1, igDoc.Pages[firstPage]);
            txtRecText.Text = ""; //clear previous recognition results

            toolStripStatusLabel.Text = String.Format("File loaded {0}. Displaying first page", inputFileName);
            OCRToolStripMenuItem.Enabled = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (igDoc != null)
            {
                // Detach the page from the view before disposing the document, so the control
                // holds no disposed page.
                igPageView1.Page = null;
                igDoc.Dispose();
                igDoc = null;
            }

            if (recognitionEngine != null)
            {
                recognitionEngine.Dispose();
                recognitionEngine = null;
            }

            base.OnFormClosed(e);
        }

        static void PopulateImageGearPageDisplay(ImGearPageView pageViewControl, ImGearPage igPage)
        {
            ImGearPageDisplay igDisplay = new ImGearPageDisplay(igPage);
            //display control will take ownership of the page display and handle it's aggregation
            pageViewControl.Display = igDisplay;
            pageViewControl.Invalidate();
        }

        /// <summary>
        /// this is the equivalent of OCRRecognitionSettings->LanguageEnabled.EnableAll();
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enableAllLanguagesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //enable all Disabled Languages
            foreach (ImGearOCRLanguage language in Enum.GetValues(typeof(ImGearOCRLanguage)))
            {
                // Only non-negative enum values are passed to LanguageEnabled.
                if (language >= 0)
                    recognitionEngine.Settings.LanguageEnabled[language] = true;
            }

            toolStripStatusLabel.Text = "All languages have been enabled";
        }

        /// <summary>
        /// this is the equivalent of OCRRecognitionSettings->LanguageEnabled.DisableAll();
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void disableAllLanguagesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recognitionEngine.Settings.LanguageEnabled.DisableAll();
            toolStripStatusLabel.Text = "All languages have been disabled";
        }

        /// <summary>
        /// shows a dialog to select a given language to be enabled/disabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void disableSpecificLanguageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (LangSettings dlgLangSettings = new LangSettings(recognitionEngine))
            {
                dlgLangSettings.ShowDialog(this);

                //User has chosen a language to enable
                if (dlgLangSettings.DialogResult == DialogResult.OK)
                {
                    toolStripStatusLabel.Text = "Language settings have been applied";
                    // New settings take effect at once by recognizing every page again.
                    RecognizeAllPages();
                }
            }
        }

        /// <summary>
        /// Displays the warning.
        /// </summary>
        /// <param name="warning">The warning.</param>
        public void OnWarning(ImGearWarning warning)
        {
            lastWarning = warning.Description;
            ImGearWinForms.AddWarning(warning);
            toolStripStatusLabel.Text = "Warnings encountered in the operation";
        }

        /// <summary>
        /// Performs the character recognition.
        /// </summary>
        private void RecognizeAllPages()
        {
            // Guards against a failed load, where igDoc may be null.
            if (numPages < 1)
            {
                toolStripStatusLabel.Text = "Empty document";
                return;
            }

            //OCR results are drawn directly to the image surface rather than as overlaid graphics (annotations)
            //we need to remove the display from the page view while doing recognition so that this drawing isn't overwritten
            ImGearPageDisplay savedPageDisplay = igPageView1.Display;
            igPageView1.Display = new ImGearPageDisplay();

            //call update to actually clear out the control (otherwise would wait for OCR result to call update later on)
            igPageView1.Update();

            //get ready to do OCR
            Cursor = Cursors.WaitCursor;

            StringBuilder recognizedText = new StringBuilder();

            try
            {
                txtRecText.Text = "OCR has been started. This may take a minute to complete.";

                for (int i = 0; i < numPages; i++)
                {
                    //show current page is being worked on
                    ImGearPage igPage = igDoc.Pages[i];

                    // Shows each page while it is processed. The finally block restores the saved
                    // display afterwards.
                    igPageView1.Page = igPage;
                    igPageView1.Update();
                    Update(); //so that the form paints itself

                    // if the ImGearPage object is a vector page, rasterize it

                    ImGearRasterPage igRasterPage = PrepareRasterPage(igPage);

                    // Import the image for the OCR operation.
                    using (ImGearOCRPage page = recognitionEngine.ImportPage(igRasterPage))
                    {
                        // Apply image preprocessing to the recognition engine's internal page.
                        page.Image.Preprocess();

                        // Recognize the page.
                        page.Recognize();

                        // If a warning has been added to the last OCR operation
                        // (such as, ImGearWarningCodes.NO_TEXT_FOUND), stop recognition
                        // and show the message to end-user.
                        if (lastWarning != "")
                        {
                            // Stops at the first page that raised a warning. Text from earlier
                            // pages is dropped, and finally still restores the display and cursor.
                            txtRecText.Text = lastWarning;
                            lastWarning = "";
                            return;
                        }

                        // Create a stream for the text recognition output.
                        using (MemoryStream recogStrm = new MemoryStream())
                        {
                            // Set the direct text format settings.
                            recognitionEngine.Settings.DirectTextFormat = ImGearOCRDirectTextFormat.SimpleText;

                            // Write the recognized text to the stream.
                            recognitionEngine.WriteDirectText(page, recogStrm);

                            // Read the stream to the text box.
                            Encoding enc = System.Text.Encoding.UTF8;
                            using (StreamReader sr = (enc == null) ? new StreamReader(recogStrm) : new StreamReader(recogStrm, enc))
                            {
                                // WriteDirectText leaves the position at the end of the stream.
                                // Without this rewind, ReadToEnd returns an empty string.
                                recogStrm.Position = 0;
                                recognizedText.Append(sr.ReadToEnd());
                            }
                        }
                    }
                }

                // Page texts are joined as written, with no separator added here.
                txtRecText.Text = recognizedText.ToString();

                // An empty result shows a placeholder and leaves the status bar unchanged.
                if (String.IsNullOrEmpty(txtRecText.Text))
                    txtRecText.Text = "[No text has been recognized.]";
                else
                    toolStripStatusLabel.Text = "Text has been recognized successfully";
            }
            catch (ImGearException ex)
            {
                string errorString = String.Format("Recognition failed.", inputFileName);
                toolStripStatusLabel.Text = String.IsNullOrEmpty(ex.Message) ? errorString : ex.Message;

                MessageBox.Show(errorString, String.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                txtRecText.Text = "[Recognition failed]";
            }
            finally
            {
                // Runs on success, on an early return after a warning, and on failure alike.
                igPageView1.Display = savedPageDisplay;
                igPageView1.Update();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// This method recognizes the first page and displays the languages
        /// that were detected in its text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void displayDetectedLanguageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same guard as RecognizeAllPages. Only page 0 is examined.
            if (numPages < 1)
            {
                toolStripStatusLabel.Text = "Empty document";
                return;
            }

            try
            {
                // Work with Hour Glass Cursor.
                Cursor = Cursors.WaitCursor;

                // if the ImGearPage object is a vector page,
                // rasterize it
                ImGearRasterPage igRasterPage = PrepareRasterPage(igDoc.Pages[0]);

                // Import the image for the OCR operation.
                using (ImGearOCRPage page = recognitionEngine.ImportPage(igRasterPage))
                {
                    // Apply image preprocessing to the recognition engine's internal page.
                    page.Image.Preprocess();

                    // Recognize the page.
                    page.Recognize();

                    // clear the display - we'll be overwriting it next
                    txtRecText.Clear();

                    // if detected languages were returned, write them to output
                    if (page.DetectedLanguages.Length != 0)
                        foreach (ImGearOCRLanguage detectedLanguage in page.DetectedLanguages)
                            txtRecText.AppendText("Detected Language: " + detectedLanguage.ToString() + Environment.NewLine);
                    else
                        txtRecText.AppendText("Could not detect language." + Environment.NewLine);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// disable all languages then enable English
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recognizeEnglishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recognitionEngine.Settings.LanguageEnabled.DisableAll();
            recognitionEngine.Settings.LanguageEnabled[ImGearOCRLanguage.English] = true;
            RecognizeAllPages();
        }

        /// <summary>
        /// open a document designed to have English and Swedish and recognize with those languages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recognizeDemoDocumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            inputFileName = Path.Combine(defaultImagesPath, "OCRLanguageSelectionDemo.png");
            LoadInputFile();
            recognitionEngine.Settings.LanguageEnabled.DisableAll();
            recognitionEngine.Settings.LanguageEnabled[ImGearOCRLanguage.English] = true;
            recognitionEngine.Settings.LanguageEnabled[ImGearOCRLanguage.Swedish] = true;
            RecognizeAllPages();
        }

        /// <summary>
        /// If page is a vector page, rasterize to a 300 DPI image of the page's bit depth -
        /// If raster, return page as an ImGearRasterPage.
        /// </summary>
        /// <param name="page"></param>
        ImGearRasterPage PrepareRasterPage(ImGearPage page)
        {
            // Stays null when the page is neither raster nor vector.
            ImGearRasterPage igRasterPage = null;

            // some files contain invalid resolution records - so fix them
            AdjustImageResolution(page);

            // if it is a raster page, return the page as an ImGearRasterPage
            if (page is ImGearRasterPage)
            {
                // A raster page is returned as is, with no copy, so OCR reads the document's own
                // page.
                igRasterPage = page as ImGearRasterPage;
            }

            // if it is a vector page, rasterize it
            if (page is ImGearVectorPage)
            {   // rasterize this vector page:
                // \param page.DIB.BitDepth is the target bit depth of the rasterized page.
                // \param 300 is the target horz resolution.
                // \param 300 is the target vert resolution.
                igRasterPage = ((ImGearVectorPage)page).Rasterize(page.DIB.BitDepth, 300, 300);
            }

            return igRasterPage;
        }

        /// <summary>
        /// Adjust image resolution to ensure it is valid	
        /// </summary>
        /// <param name="igPage"></param>
        void AdjustImageResolution(ImGearPage igPage)
        {
            if (igPage is ImGearRasterPage)
            {
                IImGearResolution resolution = igPage.DIB.ImageResolution;
                ImGearResolution res = new ImGearResolution(resolution.XNumerator, resolution.XDenominator,
                    resolution.YNumerator, resolution.YDenominator, resolution.Units);

                res.ConvertUnits(ImGearResolutionUnits.INCHES);

                // Example: 300/1 after conversion gives 300.0 dpi, which is accepted. A record of
                // 50/1 falls below 75 and is replaced.
                double xRes = (double)res.XNumerator / res.XDenominator;
                double yRes = (double)res.YNumerator / res.YDenominator;

                // is x or y resolution between 75 and 2400 inclusive?
                if (xRes < 75.0 || xRes > 2400.0 || yRes < 75.0 || yRes > 2400.0)
                {
                    // This writes to the page's own resolution object rather than the copy res, so
                    // the 96 dpi value stays on the document page.
                    resolution.Units = ImGearResolutionUnits.INCHES;
                    resolution.XNumerator = 96;
                    resolution.XDenominator = 1;
                    resolution.YNumerator = 96;
                    resolution.YDenominator = 1;
                }
            }
        }
    }
}
