using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Windows.Controls;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ImageGear.Processing;
using IGWinForms = System.Windows.Forms;
using ImageGear.Windows.Forms;

namespace DisplayUsingWPF
{
	public partial class MainWindow : Window
	{
		#region Private fields
		/// <summary>
		/// Zoom steps halve or double the current value, so one Zoom In followed by one Zoom Out
		/// returns to the same scale.
		/// </summary>
		private const double zoomOutFactor = 1f / 2f;
		private const double zoomInFactor = 2f;
		private string inputFileName;
        private string fileOpenDialogInitialDirectory;
		private ImGearDocument igDocument;
		private ImGearPage igPage;
		private int currentPage;

        //Construction of the Formats Filters dialog for ImGear
        private StringBuilder filters = new StringBuilder();
		#endregion

        #region Public Contructors
        /// <summary>
        /// Constructor of the MainWindow class.
        /// </summary>
        public MainWindow()
		{
			InitializeComponent();

            // opening folder that contains input files
            string initialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The dialog first looks for an Images folder two levels above the executable and
            // falls back to My Pictures when that folder is absent.
            initialDirectory = Path.GetFullPath(Path.Combine(initialDirectory, @"..\..\Images"));
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

			fileOpenDialogInitialDirectory = initialDirectory;
            ImGearWinForms.RegisterExceptionHandler();

        }
        #endregion

        #region Private Methods.
        /// <summary>
        /// This method is called when the of the form is loaded.
        /// The fill the menu items and configures the zoom, fit, orientation and align menu items.
        /// The UI is updated.
        /// </summary>
        /// <param name="sender">object </param>
        /// <param name="e">EventArgs</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
		{
			FillMenuItems();
			// The display must be assigned before UpdateUI, because the menu updates read its
			// layout and orientation.
			imGearPageView.Display = new ImGearPresentationPageDisplay();
            UpdateUI();

            //Construction of the Formats Filters dialog for ImGear
            filters.Append
                (
				"All supported files (*.*)" + "|" +
                "*.psb;*.psd;*.brk;*.301;*.cal;*.ras;*.cals;*.CR2;*.CRW;*.DNG;" +
                "*.dcr;*.dgn;*.dwf;*.dwg;*.dxf;*.cut;*.iff;*.RAF;*.img;*.gif;*.3FR;*.FFF;" +
                "*.ico;*.fff;*.ima;*.imt;*.ica;" +
                "*.jpg;*.jpeg;*.jp2;*.jpc;*.j2k;*.j2c;*.kfx;*.KFX;*.KDC;*.MRW;*.MOS;*.RAW;*.rw2;*.lv;*.MEF;" +
                "*.bmp;*.dib;*.mod;*.msp;*.NCR;*.ncr;*.NEF;*.pptx;*.docx;*.orf;*.pcd;*.pdf;" +
                "*.pef;*.pbm;*.pgm;*.ppm;*.png;*.ps;*.pto;" +
                "*.svg;*.sct;*.sgi;*.srf;*.sr2;*.arw;*.RAS;" +
                "*.tif;*.tiff;*.tga;*.tpic;" +
                "*.clp;*.cur;" +
                "*.w2d;" +
                "*.w3d;*.wbmp;*.wpg;" +
                "*.xbm;*.XPM;*.xwd;*.xlsx;" +
                "*.img;*.dcx;*.pcx;" +
                "*.doc;*.dotx;*.docm;*.dotm;" +
                "*.ppt;*.potx;*.pptm;*.potm;*.ppsx;*.ppsm;" +
                "*.xls;*.xlsm;*.xltx;*.xltm"
				);

			// Filter entries are joined by "|" in description|pattern pairs, the format
			// OpenFileDialog expects. A missing separator shifts every later pair.
			filters.Append("|");

			filters.Append
                (
				"Images (*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.dib;*.png;*.gif)|" +
				"*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.dib;*.png;*.gif"
				);

			filters.Append("|");

			filters.Append
                (
				"PDF (*.pdf; *.ps)| *.pdf; *.ps"
				);

			filters.Append("|");

			filters.Append
                (
				"CAD (*.dwg;*.dgn;*.dwf;*.w2d;*.w3d;*.dxf)|" +
				"*.dwg;*.dgn;*.dwf;*.w2d;*.w3d;*.dxf"
				);

			filters.Append("|");

			filters.Append
                (
				"Office (*.docx;*.pptx;*.xlsx;*.doc;*.dotx;*.docm;*.dotm;*.ppt;*.potx;*.pptm;*.potm;*.ppsx;*.ppsm;*.xls;*.xlsm;*.xltx;*.xltm)|" +
				"*.docx;*.pptx;*.xlsx;*.doc;*.dotx;*.docm;*.dotm;*.ppt;*.potx;*.pptm;*.potm;*.ppsx;*.ppsm;*.xls;*.xlsm;*.xltx;*.xltm"
				);
		}


        /// <summary>
        /// Opens when the Open menu item is clicked.
        /// Shows a dialog box that allows to choose the input image file.
        /// Loads the image into an ImGearDocument.
        /// Navigates to page number 0.
        /// </summary>
        /// <param name="sender">object </param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnMenuItemFileOpenClick(object sender, RoutedEventArgs e)
		{
			using (IGWinForms.OpenFileDialog openFileDialog = new IGWinForms.OpenFileDialog())
			{
				openFileDialog.Filter = filters.ToString();
				openFileDialog.InitialDirectory = fileOpenDialogInitialDirectory;

				if (openFileDialog.ShowDialog() == IGWinForms.DialogResult.OK)
				{
                    // The next Open dialog starts in the folder of the last chosen file.
                    fileOpenDialogInitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    inputFileName = openFileDialog.FileName;
					if (igDocument != null)
					{
						// The page reference is cleared before disposal so nothing keeps using a
						// page of a disposed document.
						igPage = null;
						PopulateImageGearPageDisplay();
						igDocument.Dispose();
						igDocument = null;
					}


                    // FileShare.Read lets other readers keep the file open while it loads. The
                    // stream is closed once LoadDocument returns.
                    using (Stream stream = new FileStream(openFileDialog.FileName, FileMode.Open,FileAccess.Read, FileShare.Read))
                    {
                        try
                        {
                            igDocument = ImGearFileFormats.LoadDocument(stream);
                        }
                        catch (ImGearException ex)
                        {
                            string message = String.Format("This sample does not support the format selected. " +
                                "Please review sample description and our documentation to find another sample " +
                                "that supports that format {0}.", inputFileName);

                            // The status bar prefers the library message. The dialog always shows
                            // the generic one.
                            this.statusBar.Text = String.IsNullOrEmpty(ex.Message) ? message : ex.Message;

                            IGWinForms.MessageBox.Show(message,
                                "",
                                IGWinForms.MessageBoxButtons.OK, IGWinForms.MessageBoxIcon.Exclamation);
                            // After a failed load igDocument stays null, so the earlier document
                            // is gone and navigation does nothing.
                            UpdateUI();
                            return;
                        }
                    }

					//Enable menu items
					NavigateToPage(0);
				}
			}
		}

		/// <summary>
		/// Opens when the Go to next page menu item is clicked.
		/// Navigates to the next page if there is one.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemGoToNextPageClick(object sender, RoutedEventArgs e)
		{
			// Out-of-range page numbers are rejected in NavigateToPage, so these handlers need no
			// bounds check.
			NavigateToPage(currentPage + 1);
		}

		/// <summary>
		/// Opens when the Go to previous page menu item is clicked.
		/// Navigates to the previous page if there is one.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemGoToPreviousPageClick(object sender, RoutedEventArgs e)
		{
			NavigateToPage(currentPage - 1);
		}

		/// <summary>
		/// Opens the Zoom In menu item is clicked.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemZoomInClick(object sender, RoutedEventArgs e)
		{
			ZoomPage(zoomInFactor);
		}

		/// <summary>
		/// Opens when the Zoom Out menu item is clicked.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemZoomOutClick(object sender, RoutedEventArgs e)
		{
			ZoomPage(zoomOutFactor);
		}

		/// <summary>
		/// Opens when the Reset menu item is clicked.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemZoomResetClick(object sender, RoutedEventArgs e)
		{
			ResetZoom();
		}

		/// <summary>
		/// Opens when there is a new fit mode selected.
		/// Updates the menu item, fits the page, and updates the UI.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="args">EventArgs</param>
		private void OnFitModeChanged(object sender, EventArgs args)
		{
			// Zoom is reset first so the new fit mode takes effect instead of a fixed zoom value.
			ResetZoom();
			// Headers double underscores because WPF treats a single underscore as an access-key
			// marker. They are halved back here so the name matches the enum member for
			// Enum.Parse.
			imGearPageView.Display.Layout.FitMode = (ImGearFitModes)Enum.Parse(typeof(ImGearFitModes), ((MenuItem)sender).Header.ToString().Replace("__", "_"));
			UpdateFitModesMenu();
			imGearPageView.Update();
		}

		/// <summary>
		/// Opens when there is a new orientation selected.
		/// Updates the menu item, sets the display's orientation, and updates the UI.
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="args">EventArgs</param>
		private void OnOrientationChanged(object sender, EventArgs args)
		{
            imGearPageView.Display.Orientation.Value = (ImGearOrientationModes)Enum.Parse(typeof(ImGearOrientationModes), ((MenuItem)sender).Header.ToString().Replace("__", "_"));
			UpdateOrientationMenu();
			imGearPageView.Update();
		}

		/// <summary>
		/// Opens when there is a new alignment selected.
		/// Updates the menu item and updates the UI.
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="args">EventArgs</param>
		private void OnAlignChanged(object sender, EventArgs args)
		{
			imGearPageView.Display.Layout.Alignment.Horizontal = (ImGearAlignmentHModes)Enum.Parse(typeof(ImGearAlignmentHModes), ((MenuItem)sender).Header.ToString().Replace("__", "_"));
			UpdateAlignMenu();
			imGearPageView.Update();
		}

		/// <summary>
		/// Opens when the Magnifier menu item is clicked.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnMenuItemMagnifierClick(object sender, RoutedEventArgs e)
		{
			// This toggles the tool. The checkable menu item flips its own check mark on click.
			imGearPageView.MouseTool = imGearPageView.MouseTool == ImGearMouseTool.Magnifier ? ImGearMouseTool.None : ImGearMouseTool.Magnifier;
		}

		/// <summary>
		/// This method is called to process any key press.
		/// Allows to display the previous or next page by pressing the right keys.
		/// Pages can also be zoomed in/out by pressing the right sequence of keys. 
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">KeyEventArgs</param>
		private void OnKeyPress(object sender, KeyEventArgs e)
		{
			// Keys are ignored until a page is shown.
			if (igPage == null)
				return;

			// The enabled state of the menu items, set in UpdateGoToViewMenu, decides whether page
			// keys act.
			if (e.Key == Key.Prior && menuItemGoToPreviousPage.IsEnabled) //PageUp key, show previous page if it is possible.
			{
				OnMenuItemGoToPreviousPageClick(sender, e);
			}

			if (e.Key == Key.Next && menuItemGoToNextPage.IsEnabled) //PageDown key, show next page if it is possible.
			{
				OnMenuItemGoToNextPageClick(sender, e);
			}

			// Either the main-keyboard or the numeric-keypad plus and minus keys work with Ctrl.
			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0) //Ctrl key is pressed.
			{
				if (e.Key == Key.OemPlus || e.Key == Key.Add) //Plus key is pressed.
				{
					//Increase the zoom size.
					OnMenuItemZoomInClick(sender, e);
					return;
				}
			}

			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0) //Ctrl key is pressed.
			{
				if (e.Key == Key.OemMinus || e.Key == Key.Subtract) //Minus key is pressed.
				{
					//Decrease the zoom size.
					OnMenuItemZoomOutClick(sender, e);
				}
			}
		}

		private void OnMenuItemRotateRightClick(object sender, RoutedEventArgs e)
		{
			// The rotate operation changes the page in memory, so it is checked for the page first
			// and refused with a message when it does not apply.
			if (!ImGearProcessing.Verifier.CanApplyRotate(igPage, ImGearRotationValues.VALUE_90))
			{
				MessageBox.Show("Image processing function not applicable to the given page.", "", MessageBoxButton.OK);
				return;
			}

			ImGearProcessing.Rotate(igPage, ImGearRotationValues.VALUE_90);
			imGearPageView.Update();
		}

		private void OnMenuItemRotateLeftClick(object sender, RoutedEventArgs e)
		{
			if (!ImGearProcessing.Verifier.CanApplyRotate(igPage, ImGearRotationValues.VALUE_270))
			{
				MessageBox.Show("Image processing function not applicable to the given page.", "", MessageBoxButton.OK);
				return;
			}

			ImGearProcessing.Rotate(igPage, ImGearRotationValues.VALUE_270);
			imGearPageView.Update();
		}

		#region Support methods
		/// <summary>
		/// Fills up the menu items for fit mode, orientation and alignment and their respective events.
		/// </summary>
		private void FillMenuItems()
		{
			//Clear the menu items to make sure that we do not fill them up twice
			menuItemFit.Items.Clear();
			menuItemOrientation.Items.Clear();
			menuItemAlign.Items.Clear();

			//Get all fit modes and their values and create a menu item for each one of them
			foreach (string name in Enum.GetNames(typeof(ImGearFitModes)))
			{
				// Single underscores are doubled so they show literally instead of becoming access
				// keys. The Update*Menu methods compare against the same doubled form.
				MenuItem item = new MenuItem() { Header = name.Replace("_", "__"), IsCheckable = true };
				item.Click += OnFitModeChanged;
				menuItemFit.Items.Add(item);
			}

			//Get all orientation modes and their values and create a menu item for each one of them
            foreach (string name in Enum.GetNames(typeof(ImGearOrientationModes)))
			{
				MenuItem item = new MenuItem() { Header = name.Replace("_", "__"), IsCheckable = true };
				item.Click += OnOrientationChanged;
				menuItemOrientation.Items.Add(item);
			}

			//Get all align modes and their values and create a menu item for each one of them
			foreach (string name in Enum.GetNames(typeof(ImGearAlignmentHModes)))
			{
				MenuItem item = new MenuItem() { Header = name.Replace("_", "__"), IsCheckable = true };
				item.Click += OnAlignChanged;
				menuItemAlign.Items.Add(item);
			}


		}

		/// <summary>
		/// Sets the display's page for the given page and updates the UI.
		/// </summary>
		/// <param name="pageNumber">page number to navigate to</param>
		private void NavigateToPage(int pageNumber)
		{
			// This returns silently when no document is loaded or the page number is outside 0 to
			// Count-1, so callers may pass currentPage ± 1 freely.
			if (this.igDocument == null || pageNumber < 0 || pageNumber >= this.igDocument.Pages.Count)
				return;

			// currentPage is updated only together with a valid page, so it always indexes the
			// loaded document.
			this.igPage = igDocument.Pages[this.currentPage = pageNumber];

			// Pages are shown one-based. Index 0 appears as "page 1".
			this.statusBar.Text = String.Format("File loaded from: {0}. Displaying page {1}.", this.inputFileName, (this.currentPage + 1));

			this.PopulateImageGearPageDisplay();

			//Enable menu items
			this.menuItemView.IsEnabled = true;
			// Menus are refreshed after the page changes so next and previous reflect the new
			// currentPage.
			this.UpdateUI();
		}

		/// <summary>
		/// Zooms the page by the given zoom coefficient, resets the zoom fixed properties and updates the UI.
		/// </summary>
		/// <param name="zoomCoeficient">zoom coefficient to apply to the zoom factor.</param>
		private void ZoomPage(double zoomCoeficient)
		{
			//Get the zoom info.
			ImGearZoomInfo zoomInfo = imGearPageView.Display.GetZoomInfo(imGearPageView);

			//If the coefficient is greater than 1, then the page is to be zooomed in. If the zoom is too
			// high, then the page is not zoomed and the function just exits.
			if (zoomInfo.Vertical.Value > 10 || zoomInfo.Horizontal.Value > 10)
				if (zoomCoeficient > 1.0) return;

			//If the coefficient is less than 1, then the page is to be zooomed out. If the zoom is too
			// low, then the function just exits.
			if (zoomInfo.Vertical.Value < 0.1 || zoomInfo.Horizontal.Value < 0.1)
				if (zoomCoeficient < 1.0) return;

			//Increase the vertical and horizontal zoom values.
			zoomInfo.Vertical.Value *= zoomCoeficient;
			// Limits are checked before scaling, so one step can pass them. For example, a zoom of
			// 8 doubles to 16, and only the next Zoom In is refused. Zoom Out is never blocked at
			// high zoom, nor Zoom In at low zoom.
			zoomInfo.Horizontal.Value *= zoomCoeficient;

			//Mark each zoom dimension as fixed.
			zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = true;

			// Both axes are marked fixed so the explicit zoom value overrides the fit mode until a
			// reset.
			imGearPageView.Display.UpdateZoomFrom(zoomInfo);

			//Update the display
			imGearPageView.Update();
		}

		/// <summary>
		/// Resets the zoom fixed properties and updates the UI.
		/// </summary>
		private void ResetZoom()
		{
			//Get the zoom info.
			ImGearZoomInfo zoomInfo = imGearPageView.Display.GetZoomInfo(imGearPageView);

			//Set the vertical and horizontal zoom factor to its default.
			zoomInfo.Vertical.Value = zoomInfo.Horizontal.Value = 1.0;

			//Mark each zoom dimension as not fixed.
			zoomInfo.Vertical.Fixed = zoomInfo.Horizontal.Fixed = false;

			// Unfixed axes at 1.0 hand control of the scale back to the fit mode.
			imGearPageView.Display.UpdateZoomFrom(zoomInfo);
			imGearPageView.Update();
		}

		/// <summary>
		/// Sets the display's page to the current page.
		/// </summary>
		private void PopulateImageGearPageDisplay()
		{
			this.imGearPageView.Display.Page = this.igPage;
			this.imGearPageView.Update();
		}

		/// <summary>
		/// Updates the menu items checkbox status and their enabled status.
		/// </summary>
		private void UpdateUI()
		{
			this.UpdateGoToViewMenu();
			this.UpdateFitModesMenu();
			this.UpdateOrientationMenu();
			this.UpdateAlignMenu();
		}

		/// <summary>
		/// Updates the Go to and View sub-menus enable settings according to 
		/// the current document and page.
		/// </summary>
		private void UpdateGoToViewMenu()
		{
			//If there is a document loaded, allow the next and previous page navigation
			//depending on the current page.
			if (this.igDocument != null)
			{
				// Go To is enabled only for documents with more than one page. Next and Previous
				// are bounded by the first and last page.
				menuItemGoTo.IsEnabled = this.igDocument.Pages.Count > 1;
				menuItemGoToNextPage.IsEnabled = this.currentPage < this.igDocument.Pages.Count - 1;
				menuItemGoToPreviousPage.IsEnabled = this.currentPage > 0;
			}
			//If there is no document loaded, disable all. Also unset the mouse tool in case it was set
			//to magnifier
			else
			{
				// With no document, View is disabled and the magnifier is turned off so no tool
				// remains active over an empty view.
				menuItemGoTo.IsEnabled = menuItemView.IsEnabled = false;
				this.imGearPageView.MouseTool = ImGearMouseTool.None;
				menuItemMagnifier.IsChecked = false;
			}
		}

		/// <summary>
		/// Verifies which fit mode is set and checks the corresponding menu item.
		/// </summary>
		private void UpdateFitModesMenu()
		{
			// The current mode is turned into the same doubled-underscore text used for the
			// headers, so exactly one item matches and is checked.
			string fitMode = this.imGearPageView.Display.Layout.FitMode.ToString().Replace("_", "__");

			//Check/uncheck menu items depending in the fit mode status
			foreach (MenuItem item in menuItemFit.Items)
				item.IsChecked = item.Header.ToString().Equals(fitMode);
		}

		/// <summary>
		/// Verifies which orientation mode is set and checks the corresponding menu item.
		/// </summary>
		private void UpdateOrientationMenu()
		{
            string orientationMode = this.imGearPageView.Display.Orientation.Value.ToString().Replace("_", "__");

			//Check/uncheck menu items depending in the orientation mode status
			foreach (MenuItem item in menuItemOrientation.Items)
				item.IsChecked = item.Header.ToString().Equals(orientationMode);
		}

		/// <summary>
		/// Verifies which alignment is set and checks the corresponding menu item.
		/// </summary>
		private void UpdateAlignMenu()
		{
			string alignmentMode = this.imGearPageView.Display.Layout.Alignment.Horizontal.ToString().Replace("_", "__");

			//Check/uncheck menu items depending in the alignment status
			foreach (MenuItem item in menuItemAlign.Items)
				item.IsChecked = item.Header.ToString().Equals(alignmentMode);
		}

		/// <summary>
		/// Disposes the ImGearDocument if it needs to be disposed when the form is closed.
		/// </summary>
		/// <param name="sender">object </param>
		/// <param name="e">EventArgs</param>
		private void OnClosed(object sender, EventArgs e)
		{
			if (this.igDocument != null)
			{
				// The document owns native resources and is released when the window closes. The
				// null check covers closing before any file has loaded.
				this.igDocument.Dispose();
				this.igDocument = null;
			}
		}


		#endregion
		#endregion
	}
}
