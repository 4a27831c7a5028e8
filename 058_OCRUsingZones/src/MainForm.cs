/*
 * Lets a user open an image, drag a rectangle over it and run OCR on just that rectangle, showing
 * the recognized text under the image. The constructor sets up the imaging library, the
 * open-dialog filter and the OCR engine. Opening a file loads its first page into the page view
 * and enables the View and Zones menus. Drawing a zone is a short mode: the menu command arms it,
 * mouse down records a start point, each left-button move while armed rewrites the shared zone
 * rectangle in image pixels, and mouse up ends the mode and enables OCR. The zone is repainted
 * after every view redraw, and recognition imports the current page, adds that zone and writes
 * plain text into the text box.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

// Aliases are used to avoid conflicts between namespaces.
using ImageGearCoreException = ImageGear.Core.ImGearException;
using ImageGearCoreResolution = ImageGear.Core.ImGearResolution;
using ImageGearCoreRectangle = ImageGear.Core.ImGearRectangle;
using ImageGearCorePage = ImageGear.Core.ImGearPage;
using ImageGearCoreRasterPage = ImageGear.Core.ImGearRasterPage;
using ImageGearCorePoint = ImageGear.Core.ImGearPoint;
using ImageGearDisplayZoomInfo = ImageGear.Display.ImGearZoomInfo;
using ImageGearDisplayTypes = ImageGear.Display;
using ImageGearWindowsFormsWinForms = ImageGear.Windows.Forms.ImGearWinForms;
using ImageGearFormatsCommonFormats = ImageGear.Formats.ImGearCommonFormats;
using ImageGearFileFormats = ImageGear.Formats.ImGearFileFormats;
using ImageGearEvaluationManager = ImageGear.Evaluation.ImGearEvaluationManager;
using ImageGearFormatsTypes = ImageGear.Formats;
using ImageGearOCR = ImageGear.OCR.ImGearOCR;
using ImageGearOCRZone = ImageGear.OCR.ImGearOCRZone;
using ImageGearOCRPage = ImageGear.OCR.ImGearOCRPage;
using ImageGearOCRTypes = ImageGear.OCR;

using ImageGearCoreRasterDocument = ImageGear.Core.ImGearDocument;

namespace OCRUsingZones
{
  public partial class MainForm : Form
  {
    private ImageGearCoreRasterDocument igDocument = null;
    private ImageGearCorePage igPage = null;
    /// <summary>
    /// The single recognition zone, kept in image pixel coordinates so it stays valid across zoom
    /// and scroll. MouseMove and ClearZone write it; DrawRectangle and the OCR handler read it. An
    /// all-zero rectangle means no zone.
    /// </summary>
    private ImageGearOCRZone igRecZone = new ImageGearOCRZone();
    /// <summary>
    /// Mouse-down position in view (device) coordinates; MouseMove pairs it with the current
    /// position on every move.
    /// </summary>
    public ImageGearCorePoint p0;
    /// <summary>
    /// Armed by the Draw a Zone command and cleared on mouse up, so one drag produces one zone.
    /// </summary>
    public bool enableZoneDrawing = false;
    private ImageGearOCR recognitionEngine = null;
    private string inputFileName;
    private string fileOpenDialogInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
    private const int firstPage = 0;
    /// <summary>
    /// Bounds zoom to the fit-to-height scale divided or multiplied by 8. Example: view height 273
    /// and image height 1092 give scale 0.25, so zoom stays within 0.03125 to 2.
    /// </summary>
    private const double maxZoomFactor = 8f;
    /// <summary>
    /// Built once in the constructor and used as the open dialog's Filter.
    /// </summary>
    private StringBuilder filters = null;

    public MainForm()
    {
      InitializeComponent();

      viewToolStripMenuItem.Enabled = zonesToolStripMenuItem.Enabled = OCRToolStripMenuItem.Enabled = false;

      string imagesFolderPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\Images"));
      if (!Directory.Exists(imagesFolderPath))
      {
        imagesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
      }
      fileOpenDialogInitialDirectory = imagesFolderPath;

      try
      {
        ImageGearEvaluationManager.Initialize();
        ImageGearFormatsCommonFormats.Initialize();

        ImageGearFileFormats.Filters.Add(ImageGearFormatsCommonFormats.CreateJpegFormat());

        filters = new StringBuilder();
        // The dialog filter is alternating description|pattern pairs. The first pair is written by
        // hand, and each library filter string after it is joined with '|' to keep that
        // alternation.
        filters.Append("All Files(*.bmp; *.jpg; *.jpeg; *.png; *.tif; *.tiff) | *.bmp; *.jpg; *.jpeg; *.png; *.tif; *.tiff");
        filters.Append('|');
        filters.Append(ImageGearFileFormats.GetSavingFilter(ImageGearFormatsTypes.ImGearSavingFormats.BMP_UNCOMP));
        filters.Append('|');
        filters.Append(ImageGearFileFormats.GetSavingFilter(ImageGearFormatsTypes.ImGearSavingFormats.PNG));
        filters.Append('|');
        filters.Append(ImageGearFileFormats.GetSavingFilter(ImageGearFormatsTypes.ImGearSavingFormats.TIF_LZW));
        filters.Append('|');
        filters.Append(ImageGearFileFormats.GetSavingFilter(ImageGearFormatsTypes.ImGearSavingFormats.JPG));

        try
        {
          recognitionEngine = ImageGearOCR.Create("");
        }
        catch (ImageGearCoreException ex)
        {
          if (ex.ErrorCode == ImageGear.Core.ImGearErrorCodes.EXC_NO_LICENSE)
          {
            MessageBox.Show("You are not licensed to use the OCR feature.", "Unlicensed", MessageBoxButtons.OK);
            Application.Exit();
          }

          // Rethrows in every case, including after the licence message, so the outer catch
          // reports the exception.
          throw;
        }

        ImageGearWindowsFormsWinForms.RegisterExceptionHandler();

        igPageView1.AfterDrawEvent += new EventHandler<ImageGear.Windows.Forms.ImGearAfterDrawEventArgs>(DrawRectangle);
        // Starts with an all-zero zone, so DrawRectangle has coordinates to read before any zone
        // is drawn.
        igRecZone.Rect.CopyFrom(new ImageGearCoreRectangle(0, 0, 0, 0));
      }
      catch (Exception ex)
      {
        ImageGearWindowsFormsWinForms.ShowExceptionInfo(null, ex);
      }
    }

    // Open image file
    private void OpenFileMenuItemClick(object sender, EventArgs e)
    {
      txtRecText.Text = "";
      using (OpenFileDialog openFileDialog = new OpenFileDialog())
      {
        openFileDialog.InitialDirectory = fileOpenDialogInitialDirectory;
        openFileDialog.Filter = filters.ToString();
        if (openFileDialog.ShowDialog(this) == DialogResult.OK)
        {
          // Remembers the folder, so the next Open starts there.
          fileOpenDialogInitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);

          inputFileName = openFileDialog.FileName;

          if (igDocument != null)
          {
            igPage = null;
            // The page is detached from the view and display before the document is disposed, so
            // no redraw reaches the disposed page.
            igPageView1.Display.Page = igPageView1.Page = null;
            igDocument.Dispose();
            igDocument = null;
          }

          // Zone coordinates belong to the previous image, so the zone is reset, which also
          // disables OCR until a new zone is drawn.
          ClearZone();

          //Loading image file
          using (FileStream fs = new FileStream(inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
          {
            try
            {
              igDocument = ImageGearFileFormats.LoadDocument(fs);
              // Only the first page is shown and recognized; later pages of a multi-page file are
              // ignored.
              igPage = igDocument.Pages[0];

              igPageView1.Page = igPage;
              igPageView1.Display.Layout.FitMode = ImageGearDisplayTypes.ImGearFitModes.FIT_TO_WIDTH;
              igPageView1.Display.Background.Color.Red = igPageView1.Display.Background.Color.Green = igPageView1.Display.Background.Color.Blue = 96;

              // OCR stays disabled here; it is enabled only on mouse up after a zone is drawn.
              zonesToolStripMenuItem.Enabled = viewToolStripMenuItem.Enabled = true;
              toolStripStatusLabel.Text = String.Format("File loaded from: {0}", inputFileName);
            }
            catch (ImageGearCoreException ex)
            {
              string msg = String.Format("This sample does not support the format selected." +
              "Please review sample description and our documentation to find another sample that supports that format {0}.", inputFileName);
              toolStripStatusLabel.Text = String.IsNullOrEmpty(ex.Message) ? msg : ex.Message;

              MessageBox.Show(msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              // On a load failure the menus are disabled and the view is drawn once with no page,
              // so the previous image does not linger.
              viewToolStripMenuItem.Enabled = OCRToolStripMenuItem.Enabled = zonesToolStripMenuItem.Enabled = false;
              igPageView1.Display.Page = igPageView1.Page = null;
              using (Graphics g = igPageView1.CreateGraphics()) { igPageView1.Display.Draw(igPageView1, g); }
              return;
            }

            // Invalidate queues a repaint and Update performs it at once, so the new page appears
            // before the handler returns.
            igPageView1.Invalidate();
            igPageView1.Update();
          }
        }
      }
    }

    // Allow user to draw a zone
    private void drawAZoneToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Each drawing session begins from an empty zone; the cross cursor marks the armed mode.
      ClearZone();

      enableZoneDrawing = true;

      igPageView1.Cursor = Cursors.Cross;
    }

    /// <summary>
    /// Works for both int and double because both are IComparable. Example: Clamp(-5, 0, 99)
    /// returns 0 and Clamp(120, 0, 99) returns 99.
    /// </summary>
    private static NumT Clamp<NumT>(NumT v, NumT min, NumT max) where NumT : IComparable
    {
      if (v.CompareTo(min) < 0) return min;
      if (v.CompareTo(max) > 0) return max;
      return v;
    }

    private void igPageView1_MouseDown(object sender, MouseEventArgs e)
    {
      if (enableZoneDrawing == true)
      {
        // Stored in device coordinates; it is converted only when paired with a move point.
        p0 = new ImageGearCorePoint(e.X, e.Y);
      }
    }

    private void igPageView1_MouseMove(object sender, MouseEventArgs e)
    {
      if (enableZoneDrawing == true)
      {
        if (e.Button == MouseButtons.Left)
        {
          // p0 is copied because the array is converted in place below, and p0 must stay in device
          // coordinates for the next move event.
          ImageGearCorePoint[] p = new ImageGearCorePoint[] { new ImageGearCorePoint(p0), new ImageGearCorePoint(e.X, e.Y) };

          // After conversion the corners are sorted with Min/Max and clamped to the pixel grid.
          // Example: a drag from image point (300, 200) back to (100, 50) gives Left 100, Right
          // 300, Top 50, Bottom 200; a point past the image edge is pulled in to Width-1 or
          // Height-1.
          using (Graphics g = igPageView1.CreateGraphics()) { igPageView1.Display.ConvertCoordinates(igPageView1, g, ImageGearDisplayTypes.ImGearCoordConvModes.DEVICE_TO_IMAGE, p); }

          // Save new zone position and size to global variable "igRecZone"
          igRecZone.Rect.CopyFrom(new ImageGearCoreRectangle
          {
            Top = Clamp(Math.Min(p[0].Y, p[1].Y), 0, igPageView1.Page.DIB.Height - 1),
            Bottom = Clamp(Math.Max(p[0].Y, p[1].Y), 0, igPageView1.Page.DIB.Height - 1),
            Left = Clamp(Math.Min(p[0].X, p[1].X), 0, igPageView1.Page.DIB.Width - 1),
            Right = Clamp(Math.Max(p[0].X, p[1].X), 0, igPageView1.Page.DIB.Width - 1),
          });

          // Reports the unclamped image-space start point and drag extents, which can differ from
          // the stored zone when the drag leaves the image.
          toolStripStatusLabel.Text = "Zone created. " +
            "Start location: " + p[0].X + ", " + p[0].Y + ". Width: " + Math.Abs(p[1].X - p[0].X) + " Height: " + Math.Abs(p[1].Y - p[0].Y);

          igPageView1.Invalidate();
          igPageView1.Update();
        }
      }
    }

    private void igPageView1_MouseUp(object sender, MouseEventArgs e)
    {
      if (enableZoneDrawing == true)
      {
        // Enabled even when no move took place, so the zone may still be all zero; the OCR handler
        // rejects that case.
        OCRToolStripMenuItem.Enabled = true;
        clearCurrentZoneToolStripMenuItem.Enabled = true;

        igPageView1.Cursor = Cursors.Default;

        enableZoneDrawing = false;
      }
    }

    // Draw rectangle on top of ImGearPageView1
    private void DrawRectangle(object sender, ImageGear.Windows.Forms.ImGearAfterDrawEventArgs e)
    {
      // Runs after every view paint and converts the zone back to device coordinates, so the red
      // frame follows zoom and scroll.
      ImageGearCorePoint[] p = new ImageGearCorePoint[] { new ImageGearCorePoint(igRecZone.Rect.Left, igRecZone.Rect.Top), new ImageGearCorePoint(igRecZone.Rect.Right, igRecZone.Rect.Bottom) };

      // Convert the image coordinates to client coordinates
      igPageView1.Display.ConvertCoordinates(igPageView1, ImageGearDisplayTypes.ImGearCoordConvModes.IMAGE_TO_DEVICE, p);
      // Width and height stay non-negative because MouseMove keeps Left <= Right and Top <=
      // Bottom.
      Rectangle rec = new Rectangle(p[0].X, p[0].Y, p[1].X - p[0].X, p[1].Y - p[0].Y);
      using (Pen pp = new Pen(Color.Red, 2))
        e.graphics.DrawRectangle(pp, rec);
    }

    // Clear the created zone
    private void clearCurrentZoneToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearZone(displayStatus: true);
    }

    /// <summary>
    /// Disables OCR and Clear, zeroes the zone and repaints so the frame disappears; displayStatus
    /// is true only for the menu command.
    /// </summary>
    private void ClearZone(bool displayStatus = false)
    {
      OCRToolStripMenuItem.Enabled = false;
      clearCurrentZoneToolStripMenuItem.Enabled = false;
      igRecZone.Rect.CopyFrom(new ImageGearCoreRectangle(0, 0, 0, 0));
      if (displayStatus)
      {
        toolStripStatusLabel.Text = "Zone Cleared.";
      }
      igPageView1.Cursor = Cursors.Default;
      igPageView1.Invalidate();
      igPageView1.Update();
    }

    private void zoomInToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // 1.25 and 0.8 are reciprocals, so one zoom in followed by one zoom out returns to the same
      // scale.
      changeZoom(1.25);
    }

    private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      changeZoom(0.8);
    }

    private void resetZoomToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (igPage != null)
      {
        // Restores the fit-to-height scale as an absolute value instead of multiplying the current
        // one. Example: 273 / 1092 = 0.25.
        changeZoom((double)igPageView1.Height / (double)igPageView1.Page.DIB.Height, false);
      }
    }

    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
    {
      if (keyData == (Keys.Control | Keys.Space | Keys.Back | Keys.OemMinus))
      {
        changeZoom(0.8);
        return true;
      }
      else if (keyData == (Keys.Control | Keys.Space | Keys.Back | Keys.Oemplus))
      {
        changeZoom(1.25);
        return true;
      }
      else if (keyData == (Keys.Control | Keys.Back) && igPage != null)
      {
        changeZoom((double)igPageView1.Height / (double)igPageView1.Page.DIB.Height, false);
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// With aggregate true, the current zoom is multiplied by factor and clamped, and Fixed is set;
    /// with false, factor becomes the zoom value itself and Fixed is cleared. Nothing happens until
    /// a page is loaded.
    /// </summary>
    private void changeZoom(double factor, bool aggregate = true)
    {
      if (igPage != null)
      {
        ImageGearDisplayZoomInfo zoomInfo = igPageView1.Display.GetZoomInfo(igPageView1);
        if (aggregate)
        {
          zoomInfo.Horizontal.Fixed = zoomInfo.Vertical.Fixed = true;
          // Both axes use the same bounds. Example: with fit scale 0.25, the current 1.8 times
          // 1.25 = 2.25 is clamped to 2.0.
          zoomInfo.Horizontal.Value = Clamp(zoomInfo.Horizontal.Value * factor, igPageView1.Height / (double)igPageView1.Page.DIB.Height / maxZoomFactor, igPageView1.Height / (double)igPageView1.Page.DIB.Height * maxZoomFactor);
          zoomInfo.Vertical.Value = Clamp(zoomInfo.Vertical.Value * factor, igPageView1.Height / (double)igPageView1.Page.DIB.Height / maxZoomFactor, igPageView1.Height / (double)igPageView1.Page.DIB.Height * maxZoomFactor);
        }
        else
        {
          zoomInfo.Horizontal.Fixed = zoomInfo.Vertical.Fixed = false;
          zoomInfo.Horizontal.Value = zoomInfo.Vertical.Value = factor;
        }
        igPageView1.Display.UpdateZoomFrom(zoomInfo);
        // Refreshes the menu states after every zoom change, so they track the new value.
        updateZoomButtonsEnabled();
        igPageView1.Invalidate();
      }
    }

    private void updateZoomButtonsEnabled()
    {
      ImageGearDisplayZoomInfo zoomInfo = igPageView1.Display.GetZoomInfo(igPageView1);
      // The 3% margins disable a command once the zoom is close enough to a limit that clamping
      // would barely move it. Example: with fit scale 0.25 the upper limit is 2.0, so Zoom In
      // stays enabled only below 1.94.
      zoomInToolStripMenuItem.Enabled = zoomInfo.Horizontal.Value < 0.97 * igPageView1.Height / igPageView1.Page.DIB.Height * maxZoomFactor;
      zoomOutToolStripMenuItem.Enabled = zoomInfo.Horizontal.Value > 1.03 * igPageView1.Height / igPageView1.Page.DIB.Height / maxZoomFactor;
    }

    /// <summary>
    /// Checks the page's resolution in dots per inch and replaces it with 96 by 96 dpi when either
    /// axis is outside 75 to 2400.
    /// </summary>
    private void AdjustImageResolution(ImageGearCorePage igPage)
    {
      if (igPage is ImageGearCoreRasterPage)
      {
        var imageResolution = igPage.DIB.ImageResolution;
        // The check converts a copy, so the page's own resolution keeps its units unless it is
        // replaced below.
        var resolution = new ImageGearCoreResolution(imageResolution.XNumerator, imageResolution.XDenominator, imageResolution.YNumerator, imageResolution.YDenominator, imageResolution.Units);
        resolution.ConvertUnits(ImageGear.Core.ImGearResolutionUnits.INCHES);

        double resX = (double)resolution.XNumerator / resolution.XDenominator;
        double resY = (double)resolution.YNumerator / resolution.YDenominator;

        // Example: 300/1 dpi on both axes passes unchanged, while 72/1 dpi fails the lower bound
        // and is set to 96/1.
        if (resX < 75 || resX > 2400 || resY < 75 || resY > 2400)
        {
          imageResolution.Units = ImageGear.Core.ImGearResolutionUnits.INCHES;
          imageResolution.XNumerator = 96;
          imageResolution.XDenominator = 1;
          imageResolution.YNumerator = 96;
          imageResolution.YDenominator = 1;
        }
      }
    }

    private void OCRToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Check to see if the recognition zone makes sense.
      if (igRecZone.Rect.Top < 0 || igRecZone.Rect.Left < 0 || Math.Abs(igRecZone.Rect.Bottom - igRecZone.Rect.Top) < 10 || Math.Abs(igRecZone.Rect.Right - igRecZone.Rect.Left) < 10)
      {
        // This rejects the all-zero zone left by ClearZone, as well as short drags. Example: Left
        // 100 and Right 105 give a width of 5, which is below 10.
        toolStripStatusLabel.Text = "Invalid zone selection. Zone must be at least 10px wide by 10px high.";
        return;
      }

      // Remains null when engine creation failed in the constructor.
      if (recognitionEngine == null)
      {
        toolStripStatusLabel.Text = "The OCR engine is not available.";
        return;
      }

      // The resolution is adjusted before import, so the OCR page is created with it.
      AdjustImageResolution(igPage);

      // A fresh OCR page is imported on each click and disposed at the end, so zones from earlier
      // clicks never build up on it.
      using (ImageGearOCRPage ocrPage = recognitionEngine.ImportPage((ImageGearCoreRasterPage)igPage))
      {
        try
        {
          txtRecText.Text = "";
          // Preprocessing and recognition run after the zone is added, so they see the zone.
          ocrPage.Zones.Add(igRecZone);
          ocrPage.Image.Preprocess();
          ocrPage.Recognize();
          using (MemoryStream recognizedTextMemoryStream = new MemoryStream())
          {
            // The plain-text format is set before WriteDirectText, which uses it.
            recognitionEngine.Settings.DirectTextFormat = ImageGearOCRTypes.ImGearOCRDirectTextFormat.SimpleText;
            recognitionEngine.WriteDirectText(ocrPage, recognizedTextMemoryStream);
            using (StreamReader recognitionTextReader = new StreamReader(recognizedTextMemoryStream, Encoding.UTF8))
            {
              // Writing leaves the stream position at its end, so it is rewound; otherwise
              // ReadToEnd would return an empty string.
              recognizedTextMemoryStream.Position = 0;
              txtRecText.Text = recognitionTextReader.ReadToEnd();
              toolStripStatusLabel.Text = "Text has been recognized successfully.";
            }
          }
        }
        catch (ImageGearCoreException ex)
        {
          // The text box stays empty because it was cleared before recognition; the status shows
          // the exception message when there is one.
          string msg = String.Format("Could not Recognize the file {0}", inputFileName);
          toolStripStatusLabel.Text = String.IsNullOrEmpty(ex.Message) ? msg : ex.Message;
          MessageBox.Show(msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
    {
      if (recognitionEngine != null)
      {
        // The engine exists only when Create succeeded, so it is released here when the form
        // closes.
        recognitionEngine.Dispose();
      }
      base.OnFormClosed(e);
    }
  }
}
