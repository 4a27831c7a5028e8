namespace SavePDFtoMultiPageTIF
{
	using System;
	using System.Linq;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Microsoft.Win32;

	using ImageGear.Display;
	using ImageGear.Core;
	using ImageGear.Evaluation;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using ImageGear.Windows.Controls;

	/// <summary>
	/// Main Application Window Class.
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Fields

		private const double zoomInScale = 1.25;
		private const double zoomOutScale = 0.8;
		private const double minimalScale = 0.1;
		private const double maximalScale = 10.0;
		private const double noScaleValue = 1.0;
		private const int firstDocumentPage = 0;

		private ImGearPDFDocument igPdfDocument;
		private string fileOpenDialogInitialDirectory;
		private string fileSaveDialogInitialDirectory;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MainWindow"/> class.
		/// </summary>
		public MainWindow()
		{
			this.InitializeComponent();

			ImGearEvaluationManager.Initialize();
			ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
			ImGearCommonFormats.Initialize();
			// Inserting at index 0 puts the PDF filter ahead of the common formats during format
			// detection. The PS filter is inserted after it, so it ends up first in the list.
			ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
			ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());
			// This must run before any PDF document is loaded. It is matched by
			// ImGearPDF.Terminate in App.OnExit.
			ImGearPDF.Initialize();
			// We want to load PDF as XFA, so change default value of "XFAAllowed" parameter for PDF format.
			ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName("XFAAllowed").Value = true;

			this.igPageView.Display = new ImGearPresentationPageDisplay();

			// Set initial directory to "../../Images" if exists or to MyPictures folder of the current user otherwise.
			string imagesFolder = AppDomain.CurrentDomain.BaseDirectory;
			// The path is resolved relative to the executable's folder. If that folder does not
			// exist, MyPictures is used instead.
			imagesFolder = Path.GetFullPath(Path.Combine(imagesFolder, @"..\..\Images"));
			if (!Directory.Exists(imagesFolder))
				imagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			this.fileOpenDialogInitialDirectory = this.fileSaveDialogInitialDirectory = imagesFolder;
		}

		#endregion Constructors

		#region Private Methods

		/// <summary>
		/// We need to dispose loaded PDF document on exit.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnClosed(object sender, EventArgs e)
		{
			// Closing the window releases the document. The PDF module itself is shut down later,
			// in App.OnExit.
			if (this.igPdfDocument != null)
			{
				this.igPdfDocument.Dispose();
				this.igPdfDocument = null;
			}
		}

		#endregion Private Methods

		#region Commands implementation

		/// <summary>
		/// Creates routed command for opening PDF document from selected file.
		/// </summary>
		public static RoutedCommand OpenPdf = new RoutedCommand();

		#region OpenPdf_Executed method

		/// <summary>
		/// The OpenPDF executed method. Called when an event that causes open PDF document is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OpenPdf_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
				openFileDialog.Title = "Open PDF Document";
				openFileDialog.InitialDirectory = this.fileOpenDialogInitialDirectory;
				if (openFileDialog.ShowDialog(this) == true)
				{
					this.fileOpenDialogInitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);

					ImGearDocument document;
					using (Stream stream =
						 new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
					{
						// The page range 0, -1 loads every page. The stream can be closed right
						// after this call because the document is kept independently of it.
						document = ImGearFileFormats.LoadDocument(stream, 0, -1);
					}
					// LoadDocument accepts any registered format, including PostScript, so a
					// non-PDF result is rejected here. The previously loaded document is still
					// intact at this point.
					if (!(document is ImGearPDFDocument))
						throw new InvalidOperationException("Selected document is valid document but not a PDF document.");

					// After loading PDF we fill thumbnail list with page content and select first one.
					if (this.igPdfDocument != null)
					{
						// The old document is disposed only after the new one has loaded
						// successfully. A failed open therefore leaves the current document in
						// place.
						this.igPdfDocument.Dispose();
						this.igPdfDocument = null;
					}

					this.igPdfDocument = (ImGearPDFDocument)document;
					// The thumbnail list is cleared before the new pages are added, so its indices
					// always line up with igPdfDocument.Pages. Both navigation and saving depend
					// on that alignment.
					this.igThumbnailList.Items.Clear();

					foreach (ImGearPDFPage pdfPage in this.igPdfDocument.Pages)
					{
						this.igThumbnailList.Items.Add(new ImGearThumbnailPage(pdfPage));
					}

					// Setting the index raises SelectionChanged, which shows this page in the page
					// view.
					this.igThumbnailList.SelectedIndex = firstDocumentPage;
					this.statusLabel.Content =
						string.Format("PDF document is successfully loaded from \"{0}\".", openFileDialog.FileName);
				}
			}
			catch (Exception exception)
			{
				this.statusLabel.Content = exception.Message;
				MessageBox.Show(this, exception.Message);
			}
		}

		#endregion OpenPdf_Executed method

		/// <summary>
		/// Creates routed command for saving current PDF page to TIF file.
		/// </summary>
		public static RoutedCommand SaveCurrentPage = new RoutedCommand();

		#region SaveCurrentPage_Executed method

		/// <summary>
		/// The SaveCurrentPage_Executed method. Called when an event that causes saving current page is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void SaveCurrentPage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "TIFF files (*.tif)|*.tif";
				saveFileDialog.Title = "Select File For Saving";
				// The save dialog starts in, and updates, the open-dialog folder, so opening and
				// saving share one remembered directory.
				saveFileDialog.InitialDirectory = this.fileOpenDialogInitialDirectory;
				if (saveFileDialog.ShowDialog(this) == true)
				{
					this.fileOpenDialogInitialDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

					// This relies on the thumbnail index matching the page index. It assumes a
					// page is selected, since a SelectedIndex of -1 would be out of range.
					ImGearPDFPage pdfPage = 
						(ImGearPDFPage)this.igPdfDocument.Pages[this.igThumbnailList.SelectedIndex];
					using (Stream stream =
						 new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite))
					{
						// Rasterize turns the vector PDF page into a bitmap, which is then written
						// as a single LZW-compressed TIFF page. FileMode.Create truncates any
						// existing file.
						ImageGear.Formats.ImGearFileFormats.SavePage(pdfPage.Rasterize(), stream, 0,
							ImGearSavingModes.OVER_WRITE, ImGearSavingFormats.TIF_LZW);
					}
					this.statusLabel.Content =
						string.Format("Current page is successfully stored to \"{0}\"", saveFileDialog.FileName);
				}
			}
			catch (Exception exception)
			{
				this.statusLabel.Content = exception.Message;
				MessageBox.Show(this, exception.Message);
			}
		}

		#endregion SaveCurrentPage_Executed method

		/// <summary>
		/// The SaveSomething_CanExecute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void SaveSomething_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Saving is allowed only when PDF document is loaded.
			e.CanExecute = this.igPdfDocument != null;
		}

		/// <summary>
		/// Creates routed command for saving PDF document as multi page TIF.
		/// </summary>
		public static RoutedCommand SaveDocument = new RoutedCommand();

		#region SaveDocument_Executed method

		/// <summary>
		/// The SaveDocument_Executed method. Called when an event that causes save PDF document as multipage 
		/// TIF image is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void SaveDocument_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "TIFF files (*.tif)|*.tif";
				saveFileDialog.Title = "Select File For Saving";
				saveFileDialog.InitialDirectory = this.fileOpenDialogInitialDirectory;
				if (saveFileDialog.ShowDialog(this) == true)
				{
					this.fileOpenDialogInitialDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

					// Every page is rasterized into memory before the file is written, so memory
					// use grows with the page count. If rasterizing fails, no file is created.
					ImGearDocument rasterizedDocument = new ImGearDocument();
					foreach (ImGearPDFPage pdfPage in this.igPdfDocument.Pages)
					{
						rasterizedDocument.Pages.Add(pdfPage.Rasterize());
					}
					using (Stream stream =
						 new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite))
					{
						// Each page of the rasterized document becomes one TIFF page, in PDF page
						// order.
						ImageGear.Formats.ImGearFileFormats.SaveDocument(rasterizedDocument, stream, 0,
							ImGearSavingModes.OVER_WRITE, ImGearSavingFormats.TIF_LZW, null);
					}
					this.statusLabel.Content =
						string.Format("Document is successfully stored to \"{0}\"", saveFileDialog.FileName);
				}
			}
			catch (Exception exception)
			{
				this.statusLabel.Content = exception.Message;
				MessageBox.Show(this, exception.Message);
			}
		}

		#endregion SaveDocument_Executed method

		/// <summary>
		/// Creates routed command for navigating to first page of the PDF document.
		/// </summary>
		public static RoutedCommand FirstPage = new RoutedCommand();

		#region FirstPage_Executed method

		/// <summary>
		/// The <see cref="FirstPage"/> executed method. Called when an event that causes selects first 
		/// page in the list of the pages of the PDF document is fired.
		/// </summary>
		/// <param name="sender">The sender, which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void FirstPage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.igThumbnailList.SelectedIndex = 0;
		}

		#endregion FirstPage_Executed method

		/// <summary>
		/// The <see cref="FirstPage"/> can execute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void FirstPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// This is shared by First and Previous. It disables both on page 0, so the decrement
			// in PreviousPage cannot go below 0.
			e.CanExecute = this.igPdfDocument != null && this.igThumbnailList.SelectedIndex > firstDocumentPage;
		}

		/// <summary>
		/// Creates routed command for navigating to previous page of the PDF document.
		/// </summary>
		public static RoutedCommand PreviousPage = new RoutedCommand();

		#region PreviousPage_Executed method

		/// <summary>
		/// The <see cref="PreviousPage"/> executed method. Called when an event that causes selects previous 
		/// page in the list of the pages of the PDF document is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void PreviousPage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.igThumbnailList.SelectedIndex--;
		}

		#endregion PreviousPage_Executed method

		/// <summary>
		/// Creates routed command for navigating to next page of the PDF document.
		/// </summary>
		public static RoutedCommand NextPage = new RoutedCommand();

		#region NextPage_Executed method

		/// <summary>
		/// The <see cref="NextPage"/> executed method. Called when an event that causes selects next 
		/// page in the list of the pages of the PDF document is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void NextPage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.igThumbnailList.SelectedIndex++;
		}

		#endregion NextPage_Executed method

		/// <summary>
		/// Creates routed command for navigating to last page of the PDF document.
		/// </summary>
		public static RoutedCommand LastPage = new RoutedCommand();

		#region LastPage_Executed method

		/// <summary>
		/// The <see cref="LastPage"/> executed method. Called when an event that causes selects last 
		/// page in the list of the pages of the PDF document is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void LastPage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The button states follow CanExecute, but when this command runs there is no check
			// that a document is open.
			this.igThumbnailList.SelectedIndex = this.igPdfDocument.Pages.Count - 1;
		}

		#endregion LastPage_Executed method

		/// <summary>
		/// The <see cref="LastPage"/> can execute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void LastPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// This is shared by Next and Last, so the increment in NextPage never goes past the
			// final page index.
			e.CanExecute = this.igPdfDocument != null &&
				this.igThumbnailList.SelectedIndex < this.igPdfDocument.Pages.Count - 1;
		}

		/// <summary>
		/// Creates routed command for zooming current displayed page in.
		/// </summary>
		public static RoutedCommand ZoomIn = new RoutedCommand();

		#region ZoomIn_Executed method

		/// <summary>
		/// The <see cref="ZoomIn"/> executed method. Called when an event that causes zooming page in is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// After zooming in, zooming out is possible again. Only the limit in the direction of
			// travel has to be rechecked after the step.
			this.menuItemViewZoomOut.IsEnabled = true;
			double scale = this.ZoomPage(MainWindow.zoomInScale);
			// This disables the menu item directly. ZoomIn_CanExecute still decides whether the
			// command can run, based on the same limit.
			this.menuItemViewZoomIn.IsEnabled = scale < MainWindow.maximalScale;
		}

		#endregion ZoomIn_Executed method

		/// <summary>
		/// The <see cref="ZoomIn"/> can execute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void ZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Only the vertical zoom is checked, which is valid because ZoomPage scales both axes
			// equally.
			e.CanExecute = this.igPdfDocument != null && this.igPageView.Display.GetZoomInfo(this.igPageView).Vertical.Value <
				MainWindow.maximalScale;
		}

		/// <summary>
		/// Creates routed command for zooming current displayed page out.
		/// </summary>
		public static RoutedCommand ZoomOut = new RoutedCommand();

		#region ZoomOut_Executed method

		/// <summary>
		/// The <see cref="ZoomOut"/> executed method. Called when an event that causes zooming page out is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.menuItemViewZoomIn.IsEnabled = true;
			double scale = this.ZoomPage(MainWindow.zoomOutScale);
			// Zooming out multiplies by 0.8, so repeated steps from 1.0 give 0.8, then 0.64, and
			// so on. The item is disabled once the result is no longer above 0.1.
			this.menuItemViewZoomOut.IsEnabled = scale > MainWindow.minimalScale;
		}

		#endregion ZoomOut_Executed method

		/// <summary>
		/// The <see cref="ZoomOut"/> can execute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void ZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.igPdfDocument != null && this.igPageView.Display.GetZoomInfo(this.igPageView).Vertical.Value >
				MainWindow.minimalScale;
		}

		/// <summary>
		/// Creates routed command for fitting current displayed to page.
		/// </summary>
		public static RoutedCommand Fit = new RoutedCommand();

		#region Fit_Executed method

		/// <summary>
		/// The <see cref="Fit"/> executed method. Called when an event that causes displayed page fit is fired.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void Fit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ImGearZoomInfo zoomInfo = this.igPageView.Display.GetZoomInfo(this.igPageView);
			// Clearing the Fixed flags lets the display choose a fit zoom again.
			zoomInfo.Vertical.Fixed = false;
			zoomInfo.Horizontal.Fixed = false;
			this.igPageView.Display.UpdateZoomFrom(zoomInfo);
			this.igPageView.Update();
		}

		#endregion Fit_Executed method

		/// <summary>
		/// The <see cref="Fit"/> can execute method.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void Fit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Fit is always allowed except of scale equal to 1.0.
			e.CanExecute = Math.Abs(this.igPageView.Display.GetZoomInfo(this.igPageView).Vertical.Value - MainWindow.noScaleValue) > 0.00001;
		}

		#endregion Commands implementation

		#region Helper methods

		#region igThumbnailList_SelectionChanged method

		/// <summary>
		/// The igThumbnailList_SelectionChanged method.
		/// Called when thumbnails list of the pages of the PDF document is changed.
		/// </summary>
		/// <param name="sender">The sender,which is always Window object.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void igThumbnailList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The list reports -1 while it is cleared during a reload, so that transient state is
			// ignored here.
			if (this.igThumbnailList.SelectedIndex >= 0 && this.igPdfDocument != null)
			{
				this.igPageView.Page = this.igPdfDocument.Pages[this.igThumbnailList.SelectedIndex];
				this.igPageView.Update();
			}
		}

		#endregion igThumbnailList_SelectionChanged method

		/// <summary>
		/// The Zooms PDF page to the specified display in a specified scale.
		/// </summary>
		/// <param name="scale">The zoom scale.</param>
		/// <returns>The resulting pages scale value.</returns>
		private double ZoomPage(double scale)
		{
			ImGearZoomInfo zoomInfo = this.igPageView.Display.GetZoomInfo(this.igPageView);
			zoomInfo.Vertical.Value *= scale;
			zoomInfo.Horizontal.Value *= scale;
			// The horizontal value is returned because both axes are scaled by the same factor.
			// For example, 8.5 * 1.25 = 10.625, which is past maximalScale, so the zoom-in item
			// gets disabled. The scale is not clamped, so it can overshoot the 0.1 to 10 range by
			// one step.
			double result = zoomInfo.Horizontal.Value;
			// Fixing both axes keeps the page view from recalculating a fit zoom. Fit_Executed
			// clears these flags again to go back to fitting.
			zoomInfo.Vertical.Fixed = true;
			zoomInfo.Horizontal.Fixed = true;

			this.igPageView.Display.UpdateZoomFrom(zoomInfo);
			this.igPageView.Update();

			return result;
		}

		#endregion Helper methods
	}
}
