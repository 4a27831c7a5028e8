namespace AnnotateImageAndPDF_WPF
{
	using System;
	using System.CodeDom.Compiler;
	using System.IO;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using Microsoft.Win32;
	using ImageGear.ART;
	using ImageGear.Core;
	using ImageGear.Display;
	using ImageGear.Evaluation;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using ImageGear.Processing;
	using ImageGear.Vector;
	using ImageGear.Windows.Controls;
	using ImageGear.Windows.Forms;

	/// <summary>
	/// ImageGear .NET Imaging Application for WPF
	/// </summary>
	public partial class MainWindow : Window
    {
		private string fileOpenDialogInitialDirectory = 
			Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
		//  Command declaration
		public static RoutedCommand print  = new RoutedCommand();
		public static RoutedCommand import = new RoutedCommand();
		public static RoutedCommand export = new RoutedCommand();
		public static RoutedCommand save   = new RoutedCommand();
		public static RoutedCommand zoomIn    = new RoutedCommand();
		public static RoutedCommand zoomOut   = new RoutedCommand();
		public static RoutedCommand zoomReset = new RoutedCommand();
		public static RoutedCommand undo      = new RoutedCommand();
		public static RoutedCommand burnIn    = new RoutedCommand();
		public static RoutedCommand rotateLeft   = new RoutedCommand();
		public static RoutedCommand rotateRight  = new RoutedCommand();
		public static RoutedCommand selectAll = new RoutedCommand();

		// ImGearDocument igdocument created here
		ImGearDocument igDocument = null;
		ImGearPage     igPage     = null;

		string inputFileName;
		const int firstPage = 0;
		StringBuilder filters;

		static void AddAndShowWarning(ImGearWarning warning)
		{
			// This method can be set to ImGearWarning.AddWarning. It will add warning to ImGearWinForms.Warnings
			// collection and will display WarningInfoWindow when DisplayWarning property is set to ShowForm.

			ImGearWinForms.AddWarning(warning);
			// A null owner means the warning window has no parent window.
			ImGearWinForms.ShowWarningInfo(null);
		}

		/// <summary>
		///  Constructor for the MainWindow form
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			// Library warnings are routed through AddAndShowWarning from this point on.
			ImGearWarning.AddWarning = AddAndShowWarning;

			//Override the framework settings for a few key accelerators
			ApplicationCommands.Open.InputGestures.Clear();

			zoomIn.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
			zoomOut.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));
			undo.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control));

			//Check for Images folder in .. - installation folder
			var installFolder = AppDomain.CurrentDomain.BaseDirectory;
			// The images folder two levels above the executable is preferred, and My Pictures is
			// used when it does not exist.
			installFolder = Path.GetFullPath(Path.Combine(installFolder, @"..\..\Images"));
			if (!Directory.Exists(installFolder))
			{
				//If not then use the Pictures folder
				installFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}
			fileOpenDialogInitialDirectory = installFolder;

			try
			{
				//ImGearEvaluationManager.Initialize() method must be called before any other code using 
				//ImageGear for .NET.  Setting the Mode property to ImGearEvaluationMode.Demo is REQUIRED.

				ImGearEvaluationManager.Initialize();
				// The evaluation manager must be initialized before any other ImageGear call in
				// this constructor.
				ImGearEvaluationManager.Mode = ImGearEvaluationMode.Demo;

				//Initialize common formats(including JPEG) and register them.
				ImGearCommonFormats.Initialize();
				ImGearFileFormats.Filters.Add(ImGearCommonFormats.CreateJpegFormat());

				//Set up the Open dialog's filters.
				filters = new StringBuilder();
				// The first entry matches every supported extension. The entries after it come
				// from the library's filters.
				filters.Append("All Files(*.jpg; *.jpeg; *.png; *.pdf; *.tif; *.tiff) | *.jpg; *.jpeg; *.png; *.pdf; *.tif; *.tiff");
				filters.Append('|');
				filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Jpeg));
				filters.Append('|');
				filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Png));
				filters.Append('|');

				// In addition to the common formats, enable PDF loading.
				ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
				ImGearPDF.Initialize();

				// Allow XFA forms in PDF documents and add the PDF filter to the file open dialog.

				ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName("XFAAllowed").Value = true;
				filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Pdf));
				filters.Append('|');

				//Add filtering for TIFF
				filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Tiff));

				//In the constructor of the main window register ImGearWinForms ExceptionHandling
				ImGearWinForms.RegisterExceptionHandler();

				// UpdateReplace is the update mode used by the page view from the start.
				igPageView1.UpdateMode = ImGearUpdateMode.Automatic;
			}
			catch (Exception ex)
			{
				ImGearWinForms.ShowExceptionInfo(null, ex);
			}
		} // MainWindow


		/// <summary>
		/// Function to enable menu items
		/// </summary>
		/// <param name="isEnabled">Flag to enable status of menu items</param>
		private void DisplayAnnotationMenuItems(bool isEnabled)
		{
			selectAllMenuItem.IsEnabled = isEnabled;
			undoMenuItem.IsEnabled = isEnabled;
			burnInMenuItem.IsEnabled = isEnabled;
		}


		/// <summary>
		/// Event handler for mark added
		/// </summary>
		/// <param name="sender"> object for the event handler</param>
		/// <param name="e"> arguments for the event </param>
		private void MainWindow_MarkAdded(object sender, ImGearARTMarkEventArgs e)
		{
			// Any added mark enables Select All, Undo and Burn In.
			DisplayAnnotationMenuItems(true);
		}


		/// <summary>
		/// Event handler for mark removed
		/// </summary>
		/// <param name="sender">The object for the event handler</param>
		/// <param name="e">Arguments for the event</param>
		private void MainWindow_MarkRemoved(object sender, ImGearARTMarkEventArgs e)
		{
			// Annotation items are disabled only when the last mark is gone.
			if(((ImGearARTPage)igPageView1.Display.ARTPage).MarkCount == 0)
			{
				DisplayAnnotationMenuItems(false);
			}
		}


		/// <summary>
		/// Helper function to determine if the image 
		/// is too big to be displayed in WPF scale mode
		/// </summary>
		/// <param name="page">Input page</param>
		/// <returns> Returns true if the image is too big </returns>
		private static bool PageIsTooBigForWpfScale(ImGearPage page)
		{
			// Gray images count as one channel and every other format as three, so the estimate
			// covers the bytes WPF scaling would need.
			int channels = page.DIB.ChannelCount == 1 ? 1 : 3;

			// The limit is 100 * 1024 * 1024. For example, an 8000 x 5000 RGB page gives 8000 *
			// 5000 * 3 = 120,000,000, which is over the limit, while the same page in gray gives
			// 40,000,000, which is under it.
			return ((page.DIB.Width * page.DIB.Height * channels) > 104857600);
		}

		/// <summary>
		/// Utility method to check if a highliter is present
		/// </summary>
		/// <param name="page">Page containing mark list to find a highliter</param>
		bool IsHighlighterPresent(ImGearAnnotationPage page)
		{
			ImGearARTPage artPage  = page as ImGearARTPage;

			if(artPage != null)
			{
				// Only the first rectangle, ellipse, line, polygon or polyline decides the result.
				// Marks of other types are skipped, and a page with none of these shapes returns
				// false.
				foreach(ImGearARTMark mark in artPage)
				{
					if(mark is ImGearARTRectangle)
					{
						return (mark as ImGearARTRectangle).IsHighlighter;
					}
					else if(mark is ImGearARTEllipse)
					{
						return (mark as ImGearARTEllipse).IsHighlighter;
					}
					else if(mark is ImGearARTLine)
					{
						return (mark as ImGearARTLine).IsHighlighter;
					}
					else if(mark is ImGearARTPolygon)
					{
						return (mark as ImGearARTPolygon).IsHighlighter;
					}
					else if(mark is ImGearARTPolyline)
					{
						return (mark as ImGearARTPolyline).IsHighlighter;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Utility function to obtain the page resolution for printing
		/// </summary>
		/// <param name="printTicket">PrintTicket object</param>
		/// <param name="resolution">ImGearResolution object</param>
		private void SetupPrintResolution(System.Printing.PrintTicket printTicket, IImGearResolution resolution)
		{
			//Setup the print resolution based on the print ticket: if there is one, and user selected the resolution
			// Map the qualitative resolution to an actual dpi value.

			double dpi;
			// When the ticket has no resolution, or no quality inside it, the Default branch
			// applies and gives 300 dpi.
			System.Printing.PageQualitativeResolution type = printTicket.PageResolution != null ?
				printTicket.PageResolution.QualitativeResolution ?? System.Printing.PageQualitativeResolution.Default : System.Printing.PageQualitativeResolution.Default;

			switch (type)
			{
				case System.Printing.PageQualitativeResolution.Draft:
					dpi = (double)150;
					break;
				case System.Printing.PageQualitativeResolution.Normal:
					dpi = (double)300;
					break;
				case System.Printing.PageQualitativeResolution.High:
					dpi = (double)600;
					break;
				default:
					dpi = (double)300;
					break;
			}

			//If the X or Y resolution is defined together with a quality, it has priority.
			if (printTicket.PageResolution != null && printTicket.PageResolution.X.HasValue && type != System.Printing.PageQualitativeResolution.Default)
			{
				resolution.XNumerator = printTicket.PageResolution.X.Value;
			}
			else
			{
				resolution.XNumerator = (int)dpi;
			}

			if (printTicket.PageResolution != null && printTicket.PageResolution.Y.HasValue && type != System.Printing.PageQualitativeResolution.Default)
			{
				resolution.YNumerator = printTicket.PageResolution.Y.Value;
			}
			else
			{
				resolution.YNumerator = (int)dpi;
			}

			// The numerators are dots per inch, so the unit must be set to inch to match them.
			resolution.Units = ImGearResolutionUnits.INCHES;
		}


		/// <summary>
		/// Callback function for the zoom menu items
		/// </summary>
		private void ZoomPage(double zoomCoef, bool isFixed)
		{
			ImGearZoomInfo zoomInfo = igPageView1.Display.GetZoomInfo(igPageView1);

			if (isFixed)
			{
				// Zoom In multiplies by 1.25 and Zoom Out by 0.8, which is its reciprocal, so one
				// step in and one step out returns to the same zoom.
				zoomInfo.Vertical.Value *= zoomCoef;
				zoomInfo.Horizontal.Value *= zoomCoef;
			}
			else
			{
				// On reset, zoomCoef is ignored. The value returns to 1 and Fixed is set to false,
				// which hands zoom back to the layout fit mode.
				zoomInfo.Vertical.Value = 1;
				zoomInfo.Horizontal.Value = 1;
			}
			zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = isFixed;

			igPageView1.Display.UpdateZoomFrom(zoomInfo);
		}

		/// <summary>
		/// Callback function to ask for a NotateXpress layer password
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event arguments</param>
		private void GetNotateXpressLayerPassword(object sender, ImGearARTGetNotateXpressLayerPasswordEventArgs e)
		{
			LayerPasswordWindow passwordWindow = new LayerPasswordWindow(e.LayerName);

			try
			{
				passwordWindow.Owner = this;
				if(passwordWindow.ShowDialog() == true)
				{
					e.LayerPassword = passwordWindow.Password;
				}
			}
			finally
			{
				// The dialog is closed even if reading the password throws.
				passwordWindow.Close();
			}
		}

		/// <summary>
		/// Method to calculate the center point shift for rotation
		/// </summary>
		/// <param name="center">Center</param>
		/// <param name="rotationValue">Rotation by degrees value</param>
		private ImGearPoint CalculateCenterPointShift(ImGearPoint center, ImGearRotationValues rotationValue)
		{
			switch (rotationValue)
			{
				case ImGearRotationValues.VALUE_90:
					// A quarter turn to the right maps (x, y) to (height - y, x). For example, on
					// a 200 x 100 page the center (100, 50) becomes (50, 100).
					return new ImGearPoint(igPageView1.Page.DIB.Height - center.Y, center.X);
				case ImGearRotationValues.VALUE_270:
					// A quarter turn to the left maps (x, y) to (y, width - x).
					return new ImGearPoint(center.Y, igPageView1.Page.DIB.Width - center.X);
				default:
					return center;
			}
		}

		/// <summary>
		/// Method to rotate the page
		/// </summary>
		/// <param name="rotationValue">The rotation value</param>
		private void RotatePage(ImGearRotationValues rotationValue)
		{
			ImGearARTPage artPage = igPageView1.Display.ARTPage as ImGearARTPage;

			if (artPage != null)
			{
				// Integer division means an odd width or height loses half a pixel here.
				ImGearPoint centerPoint = new ImGearPoint(igPageView1.Page.DIB.Width / 2, igPageView1.Page.DIB.Height / 2);

				// The marks turn about the page center. Each mark is then moved by the difference
				// between the new and old center, so it stays on the same spot of the rotated
				// image.
				artPage.Rotate(centerPoint, rotationValue);
				ImGearPoint centerPointShift = CalculateCenterPointShift(centerPoint, ImGearRotationValues.VALUE_90);

				foreach(ImGearARTMark mark in artPage)
				{
					mark.Move(centerPointShift.X-centerPoint.X, centerPointShift.Y-centerPoint.Y);
				}

				// The raster is rotated after the marks, while igPageView1.Page.DIB still has its
				// old size, which CalculateCenterPointShift relies on.
				ImGearProcessing.Rotate(igPageView1.Display.Page, rotationValue);

				igPageView1.Update();
			}
		}

		/// <summary>
		/// Callback function for File Open menu item
		/// </summary>
		private void OpenImage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Create OpenFileDialog
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.InitialDirectory = fileOpenDialogInitialDirectory;

			// Set filter for file extension and default file extension
			dlg.Filter = filters.ToString();

			// Display OpenFileDialog by calling ShowDialog method
			if (true == dlg.ShowDialog(this))
			{
				fileOpenDialogInitialDirectory = Path.GetDirectoryName(dlg.FileName);
				inputFileName = dlg.FileName;

				// Open document
				using (FileStream stream = new FileStream(inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					try
					{
						ImGearDocument newDocument = ImGearFileFormats.LoadDocument(stream);

						// Release memory which might be allocated by previously used page
						if (igPageView1.Page is ImGearVectPage)
						{
							(igPage as ImGearVectPage).VectorData.Dispose();
						}
						if (igPageView1.Page is ImGearPDFPage)
						{
							(igPage as ImGearPDFPage).Dispose();
						}
						if (igDocument != null)
						{
							// The previous document is released once the new one has loaded, so
							// only one document is kept after a load.
							igDocument.Dispose();
						}
						igDocument = newDocument;
						// Only the first page is ever shown and annotated.
						igPage = igDocument.Pages[firstPage];

						ImGearAnnotationPage imGearAnnotationPage = null;

						// Load ART from page metadata.

						if (igPage != null && igPage.Metadata != null)
						{
							imGearAnnotationPage = ImGearART.LoadPage(igPage);
						}

						// A page without stored annotations still gets an empty ART page, so the
						// display and the mark events always have a page to attach to.
						if (imGearAnnotationPage == null)
						{
							imGearAnnotationPage = new ImGearARTPage();
						}

						// Set the resolution of the annotation page so that the line
						// thicknesses are displayed correctly

						if (igPage != null)
						{
							(imGearAnnotationPage as ImGearARTPage).Resolution = igPage.DIB.ImageResolution;
						}

						ImGearColorProfileSettings.CheckColorMismatch(igPage);

						// The page is set before the display is built, because the display takes
						// igPageView1.Page.
						igPageView1.Page = igPage;

						igPageView1.Display = new ImGearPresentationPageDisplay(igPageView1.Page, imGearAnnotationPage);

						if (imGearAnnotationPage != null && imGearAnnotationPage is ImGearARTPage && (imGearAnnotationPage as ImGearARTPage).MarkCount > 0)
						{
							// If the file already carries marks, the cursor tool is switched on so
							// that they can be selected right away.
							igToolbar1.MouseTool = ImGearMouseTool.SelectMark;
						}

						(igPageView1.Display.ARTPage as ImGearARTPage).MarkAdded -= new ImGearARTMarkEventHandler(MainWindow_MarkAdded);
						(igPageView1.Display.ARTPage as ImGearARTPage).MarkAdded += new ImGearARTMarkEventHandler(MainWindow_MarkAdded);

						(igPageView1.Display.ARTPage as ImGearARTPage).MarkRemoved -= new ImGearARTMarkEventHandler(MainWindow_MarkRemoved);
						(igPageView1.Display.ARTPage as ImGearARTPage).MarkRemoved += new ImGearARTMarkEventHandler(MainWindow_MarkRemoved);

						// A large page in WPF scale mode is switched to native scaling before the
						// first update.
						if(igPageView1.ImageScaleSettings is ImGearWpfDisplayScaleSettings && PageIsTooBigForWpfScale(igPageView1.Page))
						{
							MessageBox.Show("Image is too big for WPF scale mode. The demo will now switch to Native scale mode.", "Warning");
							igPageView1.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
						}

						// The menus start disabled in XAML and are enabled only after a load
						// succeeds.
						printMenuItem.IsEnabled = true;
						saveMenuItem.IsEnabled = true;
						annotationsMenuItem.IsEnabled = true;
						viewMenu.IsEnabled = true;
						annotationsMenu.IsEnabled = true;

						igPageView1.Update();
						textBlockStatus.Text = string.Format("File loaded from: {0}", inputFileName);
					}
					catch (ImGearException ex1)
					{
						string scratchMsg = string.Format("This demo does not support the format selected. Please review demo description and our documentation to find another demo that supports that format {0}.", inputFileName);
						textBlockStatus.Text = string.IsNullOrEmpty(ex1.Message) ? scratchMsg : ex1.Message;

						MessageBox.Show(scratchMsg, string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}
		}

		/// <summary>
		/// Callback function for File Save menu item
		/// </summary>
		private void Save_Executed(object target, ExecutedRoutedEventArgs e)
		{
			// Note that save options passed here is PDF-specific and doesn't need
			// creation when source is any other file format.

			ImGearRasterSaveOptions saveOptions = new ImGearRasterSaveOptions();
			// Raster options are asked for only for PDF pages. For other pages, the default
			// options are passed as they are.
			if (igPageView1.Page is ImGearPDFPage)
			{
				RasterizeOptionsWindow window = new RasterizeOptionsWindow("Save Options");

				window.Owner = this;
				if (window.ShowDialog() == true)
				{
					saveOptions.BitDepth = window.BitsPerPixel;
					saveOptions.ScaleX = window.ScaleX;
					saveOptions.ScaleY = window.ScaleY;
				}
				else
				{
					//User hit cancel, so cancel the save operation as well
					return;
				}
				window.Close();
			}

			StringBuilder allowedSaveFilters = new StringBuilder();

			// Saving is offered for Jpeg, Png and Tiff.

			allowedSaveFilters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Jpeg));
			allowedSaveFilters.Append('|');
			allowedSaveFilters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Png));
			allowedSaveFilters.Append('|');
			allowedSaveFilters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.Tiff));

			ImGearSavingFormats savingFormat = ImGearSavingFormats.Undefined;

			try
			{
				// Create SaveFileDialog
				SaveFileDialog dlg = new SaveFileDialog();

				dlg.Title = "Save Document";

				// Set filter for file extension and default file extension

				dlg.Filter = allowedSaveFilters.ToString();
				dlg.OverwritePrompt = true;

				// Display SaveFileDialog by calling ShowDialog method
				if (true == dlg.ShowDialog())
				{
					// Save document
					int selectedFilterIndex = dlg.FilterIndex;
					// FilterIndex is 1-based and follows the order in allowedSaveFilters: Jpeg,
					// Png, Tiff. Any other index leaves the format Undefined.
					switch (selectedFilterIndex)
					{
						case 1:
							savingFormat = ImGearSavingFormats.Jpeg;
							break;
						case 2:
							savingFormat = ImGearSavingFormats.Png;
							break;
						case 3:
							savingFormat = ImGearSavingFormats.Tiff;
							break;
					}

					using (FileStream stream = System.IO.File.Open(dlg.FileName, FileMode.Create, FileAccess.ReadWrite,
						FileShare.None))
					{
						// Note saving options for PDF only here.
						ImGearFileFormats.SavePage(igPageView1.Page, stream, -1, ImGearSavingModes.Overwrite, savingFormat, saveOptions);
					}
					// The status shows the format of the loaded source, not of the saved file.
					textBlockStatus.Text = string.Format("Source {0} Converted to: {1}", igPage.Metadata.GetTargetFormat().ToString().ToUpper(), dlg.FileName);
				}
			}
			catch (ImGearException ex2)
			{
				string scratchMsg = string.Format("ImageGear .NET does not support the conversion intended. Please review our documentation for further clarification.", inputFileName);
				textBlockStatus.Text = string.IsNullOrEmpty(ex2.Message) ? scratchMsg : ex2.Message;

				MessageBox.Show(scratchMsg, string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}


		/// <summary>
		/// Callback function for Print menu item
		/// </summary>
		private void Print_Executed(object target, ExecutedRoutedEventArgs e)
		{
			PrintDialog printDlg = new PrintDialog();
			if (true == printDlg.ShowDialog())
			{
				ImGearRenderSettings settings = new ImGearRenderSettings();
				ImGearPresentationPageDisplay imGearPresentationPageDisplay;

				if(igPageView1.ImageScaleSettings is ImGearNativeDisplayScaleSettings)
				{
					ImGearNativeDisplayScaleSettings nativeScaleSettings = new ImGearNativeDisplayScaleSettings();
					System.Printing.PrintTicket printTicket = printDlg.PrintTicket;
					SetupPrintResolution(printTicket, nativeScaleSettings.Resolution);
					settings.ImageScaleSettings = nativeScaleSettings;
				}
				else
				{
					ImGearWpfDisplayScaleSettings wpfScaleSettings = new ImGearWpfDisplayScaleSettings();
					settings.ImageScaleSettings = wpfScaleSettings;
				}

				Canvas renderCanvas = new Canvas();

				// Printing works on a copy of the display, so resetting zoom, scroll and fit mode
				// here leaves the on-screen view unchanged.
				imGearPresentationPageDisplay = igPageView1.Display.Clone() as ImGearPresentationPageDisplay;
				imGearPresentationPageDisplay.Page = igPageView1.Display.Page;
				imGearPresentationPageDisplay.ARTPage = igPageView1.Display.ARTPage;

				// The device and clip rectangles are cleared so that the copy is not limited to
				// the on-screen viewport.
				imGearPresentationPageDisplay.Layout.DeviceRect.Empty();
				imGearPresentationPageDisplay.Layout.ClipRect.Empty();

				ImGearZoomInfo zoomInfo = imGearPresentationPageDisplay.GetZoomInfo(igPageView1);

				zoomInfo.Vertical.Value = zoomInfo.Horizontal.Value = 1.0;
				zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = false;

				imGearPresentationPageDisplay.UpdateZoomFrom(zoomInfo);

				ImGearScrollInfo scrollInfo = imGearPresentationPageDisplay.GetScrollInfo(igPageView1);

				scrollInfo.InitToDefault();
				imGearPresentationPageDisplay.UpdateScrollFrom(igPageView1, scrollInfo);

				imGearPresentationPageDisplay.Layout.FitMode = ImGearFitModes.ACTUAL_SIZE;

				// Here we mimic the margins of the print dialog with the margins on the canvas itself.

				double leftMargin = 0.5 * 96.0;
				Size printableArea = new Size(printDlg.PrintableAreaWidth - 2.0 * leftMargin, printDlg.PrintableAreaHeight - 2.0 * leftMargin);

				Canvas.SetLeft(renderCanvas, leftMargin);
				Canvas.SetTop(renderCanvas, leftMargin);

				renderCanvas.Width = printableArea.Width;
				renderCanvas.Height = printableArea.Height;

				// When highlighters are present, the page is drawn at actual size to a bitmap
				// which is then scaled to the printable area.

				if (IsHighlighterPresent(imGearPresentationPageDisplay.ARTPage))
				{
					// The page is drawn at its rotated pixel size into a bitmap, and the Image
					// then stretches it to fit the printable area.
					imGearPresentationPageDisplay.Layout.FitMode = ImGearFitModes.FIT_TO_DEVICE;

					int pageWidth, pageHeight;

					// Get page height and width respecting rotations.
					switch(imGearPresentationPageDisplay.Orientation.Value)
					{
						case ImGearOrientationModes.TOP_LEFT:
						case ImGearOrientationModes.TOP_RIGHT:
						case ImGearOrientationModes.BOTTOM_RIGHT:
						case ImGearOrientationModes.BOTTOM_LEFT:
							pageWidth = imGearPresentationPageDisplay.Page.DIB.Width;
							pageHeight = imGearPresentationPageDisplay.Page.DIB.Height;
							break;
						// For orientations with a quarter turn, width and height swap places.
						default:
							pageWidth = imGearPresentationPageDisplay.Page.DIB.Height;
							pageHeight = imGearPresentationPageDisplay.Page.DIB.Width;
							break;
					}

					// Render with actual size
					Canvas renderCanvasActualSize = new Canvas();
					renderCanvasActualSize.Width = (double)pageWidth;
					renderCanvasActualSize.Height = (double)pageHeight;
					imGearPresentationPageDisplay.DrawToCanvas(null, renderCanvasActualSize, null);

					// Render to a Pbgra32 bitmap
					RenderTargetBitmap renderBitmapActualSize = new RenderTargetBitmap(pageWidth, pageHeight, 96.0, 96.0,
						PixelFormats.Pbgra32);
					renderBitmapActualSize.Render(renderCanvasActualSize);

					// Convert the bitmap to an image that can be rescaled easier.
					Image renderImageActualSize = new Image();
					renderImageActualSize.Source = renderBitmapActualSize;
					renderImageActualSize.Width = printableArea.Width;
					renderImageActualSize.Height = printableArea.Height;
					renderCanvas.Children.Add(renderImageActualSize);
				}
				else
				{
					imGearPresentationPageDisplay.DrawToCanvas(renderCanvas, settings);
				}

				Canvas printerCanvas = new Canvas();
				printerCanvas.Width = printDlg.PrintableAreaWidth;
				printerCanvas.Height = printDlg.PrintableAreaHeight;

				printerCanvas.Children.Add(renderCanvas);

				// The canvas must be measured and arranged before PrintVisual, or it prints with
				// no layout.
				printerCanvas.Measure(new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight));
				printerCanvas.Arrange(new Rect(printerCanvas.DesiredSize));
				printDlg.PrintVisual(printerCanvas, "Print ImageGear image");
			}
		}

		/// <summary>
		/// Callback function for Import menu item
		/// </summary>
		private void Import_Executed(object target, ExecutedRoutedEventArgs e)
		{
			string APIFilter = "XML Format (*.xml)|*.xml|Legacy Format (*.art)|*.art|Wang Format (*.art)|*.art";

			// Create OpenFileDialog
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.Filter = APIFilter;
			dlg.FilterIndex = 1;

			// Display OpenFileDialog by calling ShowDialog method
			if (dlg.ShowDialog() == true)
			{
				using (Stream stream = dlg.OpenFile())
				{
					ImGearARTLoadEvents events = new ImGearARTLoadEvents();

					events.GetNotateXpressLayerPassword += new EventHandler<ImGearARTGetNotateXpressLayerPasswordEventArgs>(GetNotateXpressLayerPassword);

					try
					{
						// Only the first page of the annotation file is imported. It replaces the
						// current marks rather than merging with them.
						ImGearARTPage page = ImGearART.LoadPage(stream,firstPage, events);
						
						if(page != null && igPageView1.Page != null)
						{
							// Copying the image resolution keeps line thickness consistent with
							// how marks load together with a file.
							page.Resolution = igPageView1.Page.DIB.ImageResolution;
						}

						igPageView1.Display.ARTPage = page;
						igToolbar1.MouseTool = ImGearMouseTool.SelectMark;
					}
					catch(Exception ex)
					{
						MessageBox.Show("Exception loading page:\n" + ex.ToString(), "Exception Importing Annotations", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
					finally
					{
						// This handler is unsubscribed in finally, so that it does not outlive
						// this single load.
						events.GetNotateXpressLayerPassword -= new EventHandler<ImGearARTGetNotateXpressLayerPasswordEventArgs>(GetNotateXpressLayerPassword);
					}
				}
			}
		}

		/// <summary>
		/// Callback function for Export menu item
		/// </summary>
		private void Export_Executed(object target, ExecutedRoutedEventArgs e)
		{
			string APIFilter = "XML Format (*.xml)|*.xml|Legacy Format (*.art)|*.art|Wang Format (*.art)|*.art";

			// Create SaveFileDialog
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = APIFilter;
			dlg.FilterIndex = 1;

			// Display SaveFileDialog by calling ShowDialog method
			if (dlg.ShowDialog() == true)
			{
				int firstPage = 0;
				ImGearARTPage page = igPageView1.Display.ARTPage as ImGearARTPage;

				using(FileStream stream = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					// The index is cast straight to ImGearARTSaveType, so the filter order (XML,
					// Legacy, Wang) must match that enum's values, starting at 1.
					ImGearART.SavePage(page,stream,firstPage,ImGearSavingModes.Overwrite,(ImGearARTSaveType)dlg.FilterIndex);
				}
			}
		}

		/// <summary>
		/// Callback function for ZoomIn menu item
		/// </summary>
		private void ZoomIn_Executed(object target, ExecutedRoutedEventArgs e)
		{
			ZoomPage(1.25,true);
		}

		/// <summary>
		/// Callback function for ZoomOut menu item
		/// </summary>
		private void ZoomOut_Executed(object target, ExecutedRoutedEventArgs e)
		{
			ZoomPage(0.8, true);
		}

		/// <summary>
		/// Callback function for Reset menu item
		/// </summary>
		private void ZoomReset_Executed(object target, ExecutedRoutedEventArgs e)
		{
			ZoomPage(0.0, false);
		}

		/// <summary>
		/// Callback function for RightMenuItem menu item
		/// </summary>
		private void RotateRight_Executed(object target, ExecutedRoutedEventArgs e)
		{
			RotatePage(ImGearRotationValues.VALUE_90);
		}

		/// <summary>
		/// Callback function for LeftMenuItem menu item
		/// </summary>
		private void RotateLeft_Executed(object target, ExecutedRoutedEventArgs e)
		{
			RotatePage(ImGearRotationValues.VALUE_270);
		}

		/// <summary>
		/// Callback function for SelectAll Menu item
		/// </summary>
		private void SelectAll_Executed(object target, ExecutedRoutedEventArgs e)
		{
			(igPageView1.Display.ARTPage as ImGearARTPage).SelectMarks(true);
		}


		/// <summary>
		/// Callback function for undo menu item
		/// </summary>
		private void Undo_Executed(object target, ExecutedRoutedEventArgs e)
		{
			(igPageView1.Display.ARTPage as ImGearARTPage).History.Undo();
			igPageView1.Update();
		}

		/// <summary>
		/// Callback function for burn menu item
		/// </summary>
		private void BurnIn_Executed(object target, ExecutedRoutedEventArgs e)
		{
			ImGearARTPage artPage = igPageView1.Display.ARTPage as ImGearARTPage;

			// Note: Do not call page.UnselectMarks, instead remove all marks from selection
			// This is important for undo history to work correctly when mark is moved to
			// base or cleared in a selected state.
			artPage.SelectMarks(false);
			try
			{
				ImGearPage newPage = igPageView1.Page;
				if (igPageView1.Page is ImGearPDFPage)
				{
					RasterizeOptionsWindow window = new RasterizeOptionsWindow("Burn-in Options");

					window.Owner = this;
					if (window.ShowDialog() == true)
					{
						// The marks are scaled together with the page so that they
						// match the rasterized PDF page.
						Mouse.SetCursor(Cursors.Wait);
						// This must come before rasterizing, so that mark coordinates match the
						// new pixel size.
						artPage.Scale(window.ScaleX, window.ScaleY);

						// The PDF is rasterized at 72 dpi times the chosen scale, since a PDF page
						// is measured in points. For example, a scale of 2 gives 144 dpi. The
						// marks are scaled by the same factors just above, so they land on the
						// same spots.
						newPage = (igPageView1.Page as ImGearPDFPage).Rasterize(window.BitsPerPixel,
							(int)Math.Round(72 * window.ScaleX), (int)Math.Round(72 * window.ScaleY));
					}
					else
					{
						// When the user cancels, no mark has been scaled and the page is
						// unchanged.
						return;
					}
					window.Close();
				}

				// BurnIn returns a new page. The old PDF or vector page is released only after
				// that, because BurnIn reads from it.
				ImGearPage burntinPage = ImGearART.BurnIn(newPage, artPage,
					ImGearARTBurnInOptions.NoArtCompression, null);

				if (igPageView1.Page is ImGearVectPage)
					(igPageView1.Page as ImGearVectPage).VectorData.Dispose();
				if (igPageView1.Page is ImGearPDFPage)
					(igPageView1.Page as ImGearPDFPage).Dispose();

				igPageView1.Page = burntinPage;
				// Marks are removed and the history is cleared once they are part of the pixels,
				// so that undo cannot bring back marks that are already burned in.
				artPage.RemoveMarks();
				artPage.History.Clear();

				DisplayAnnotationMenuItems(false);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Exception exporting page:\n" + ex.ToString(), "Exception Exporting Page", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

			// This is also reached after an exception, but not after a cancelled dialog, which
			// returns early.
			Mouse.SetCursor(Cursors.Arrow);
		}
    }
}
