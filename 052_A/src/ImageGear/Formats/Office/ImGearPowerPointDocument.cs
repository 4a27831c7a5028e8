using System;
using System.IO;
using System.Runtime.InteropServices;

using ImageGear.Common;
using A;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.Office
{
  /// <summary>
  /// The <b>ImGearPowerPointDocument</b> class represents a Microsoft<sup>&reg </sup> Office PowerPoint<sup>&reg </sup> 
  /// document and provides a method to convert PowerPoint<sup>&reg </sup> files between PowerPoint<sup>&reg </sup> formats. 
  /// Use method is listed below:
  /// <list type="">
  /// <item><term><see cref="ImageGear.Formats.Office.ImGearPowerPointDocument.ConvertFile(String, String, ImGearPowerPointFormats)">
  /// ConvertFile</see>
  /// </term></item>
  /// </list>
  /// </summary>
  /// <remarks>
  /// A <b>ImGearPowerPointDocument</b> provides access to the pages of the document, its page size and its text.
  /// </remarks>
  public class ImGearPowerPointDocument : ImGearDocument
  {
    private readonly IntPtr m_Worker;
    private readonly string m_FileName;
    private readonly ImGearPDFDocument m_PDFDoc;
    private readonly int m_StartPage;
    private readonly WNC OfficeEnvironment;
    private readonly long m_LoadFlags;
    private int m_PageCount;
    private double m_PageWidth;
    private double m_PageHeight;

    /// <summary>
    /// Pages are built only when a PDF document is supplied; with a null one the instance carries
    /// just a page size and no page array.
    /// </summary>
    internal ImGearPowerPointDocument(WNC env, ImGearPDFDocument pdfDoc, IntPtr worker, int startPage, long loadFlags, string fileName)
    {
      m_PDFDoc = pdfDoc;
      m_Worker = worker;
      m_StartPage = startPage;
      m_LoadFlags = loadFlags;

      OfficeEnvironment = env;
      // Registration comes first so that the environment knows about this document even if the
      // page setup below throws.
      OfficeEnvironment.H(this);

      if (pdfDoc != null)
      {
        m_FileName = fileName;

        // The count is taken from the PDF document, not from the worker, so it matches the pages
        // actually loaded.
        m_PageCount = pdfDoc.Pages.Count;

        // The order matters: raster pages are resized first, the size is then read from the
        // worker, and the lazy page array is built last from the final PDF page count.
        UpdateRasterPages();
        UpdatePageSize();
        UpdatePages();
      }
    }

    /// <summary>
    /// Finalizes an instance of the <b>ImGearPowerPointDocument</b> class.
    /// </summary>
    ~ImGearPowerPointDocument()
    {
      Dispose();
    }

    #region properties

    /// <summary>
    /// Gets a collection of PowerPoint<sup>&reg; </sup> pages that belong to this PowerPoint<sup>&reg; </sup> document.
    /// </summary>
    /// <value>
    /// An <see cref="ImGearDocumentPageArray"/> containing a PowerPoint<sup>&reg; </sup> pages of 
    /// this PowerPoint<sup>&reg; </sup> document.
    /// </value>
    public override ImGearDocumentPageArray Pages
    {
      get
      {
        CheckDisposed();
        return base.Pages;
      }
    }

    /// <summary>
    /// Gets page width of this document size in points.
    /// </summary>
    public double PageWidth
    {
      get
      {
        CheckDisposed();
        return m_PageWidth;
      }
      private set
      {
        m_PageWidth = value;
      }
    }

    /// <summary>
    /// Gets page height of this document size in points.
    /// </summary>
    public double PageHeight
    {
      get
      {
        CheckDisposed();
        return m_PageHeight;
      }
      private set
      {
        m_PageHeight = value;
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Converts a PowerPoint<sup>&reg </sup> document file.
    /// </summary>
    /// <param name="inputFilePath">
    /// An input file path.
    /// </param>
    /// <param name="outputFilePath">
    /// An output file path.
    /// </param>
    /// <param name="format">
    /// An output PowerPoint<sup>&reg </sup> document format to save in.
    /// </param>
    /// <exception cref="T:System.IO.FileNotFoundException">
    /// The exception that is thrown when the file specified in ImGearPowerPointDocument.ConvertFile(System.String inputFilePath, 
    /// System.String outputFilePath, ImGearPowerPointFormats format) cannot be found.
    /// </exception>
    /// <exception cref="ImGearException">
    /// An error occurred during ImGearPowerPointDocument.ConvertFile(System.String inputFilePath, 
    /// System.String outputFilePath, ImGearPowerPointFormats format).
    /// Native error code is returned along with the error message.
    /// <para>
    /// Data <see cref="ImGearSystemDataName.ExceptionCode"/> contains
    /// 66(Insufficient Imaging Disc Space). InnerException
    /// contain a detailed description of the error with the corresponding error code. For the
    /// complete list of error codes, see <a href="ImageGear_Technical_Articles.html#error_code">Error Codes</a>.
    /// </para>
    /// </exception>
    public static void ConvertFile(String inputFilePath, String outputFilePath, ImGearPowerPointFormats format)
    {
      // The existence check runs before the paths are made absolute, so a relative input path
      // resolves against the current directory.
      if (!File.Exists(inputFilePath))
      {
        throw new FileNotFoundException(LocaleTable.Value(829));
      }

      inputFilePath = Path.GetFullPath(inputFilePath);
      outputFilePath = Path.GetFullPath(outputFilePath);

      // Any format other than MSPowerPoint97 is saved in the newer XML format.
      WorkerDocumentType docType = WorkerDocumentType.MSPowerPoint2007XML;

      if (format == ImGearPowerPointFormats.MSPowerPoint97)
      {
        docType = WorkerDocumentType.MSPowerPoint97;
      }

      IntPtr worker = IntPtr.Zero;

      try
      {
        int errorCode = LNC.L(inputFilePath, ref worker, ImGearLoadOptions.DefaultOfficeTimeout);
        if (errorCode != 0)
        {
          // A native code of 13 is reported as a full disk; every other nonzero code is reported
          // as a corrupt file that carries the code.
          if (errorCode == 13)
          {
            ImGearException.ThrowError(ImGearErrorCodes.ImageDiskFull,
              String.Format(LocaleTable.Value(989)));
          }
          else
          {
            ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), errorCode));
          }
        }
        else if (worker == IntPtr.Zero)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
            String.Format(LocaleTable.Value(1092), 6));
        }

        errorCode = LNC.AB(worker, outputFilePath, docType);
        if (errorCode == 13)
        {
          ImGearException.ThrowError(ImGearErrorCodes.ImageDiskFull,
            String.Format(LocaleTable.Value(989)));
        }
        else if (errorCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
            String.Format(LocaleTable.Value(1165), errorCode));
        }
      }
      catch (ImGearException)
      {
        throw;
      }
      catch (Exception exception)
      {
        ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt, String.Format(LocaleTable.Value(1250), exception));
      }
      finally
      {
        // The worker is closed on every path, success or failure, once it has been opened.
        if (worker != IntPtr.Zero)
        {
          LNC.Q(worker);
        }
      }
    }

    #region ImGearDocument methods

    /// <include file='..\CommonCommentBlocks.xml' path='comments/clone/*'/>
    public override ImGearDocument Clone()
    {
      CheckDisposed();
      // The clone reopens the file from its path with the same start page, count and flags, so it
      // shares no native worker with this document.
      return GetInternal(this, m_FileName, m_StartPage, m_PageCount, m_LoadFlags);
    }

    #endregion

    /// <summary>
    /// Extracts the text of PowerPoint<sup>&reg; </sup> document pages to a stream.
    /// </summary>
    /// <param name="startPage">
    /// Initial PowerPoint&reg; file page.
    /// </param>
    /// <param name="count">
    /// Number of PowerPoint&reg; file pages to extract.
    /// </param>
    /// <param name="outputStream">
    /// Output text stream.
    /// </param>
    /// <param name="options">
    /// A text extraction options.
    /// </param>
    /// <remarks>
    /// The following cases are handled:
    /// <list type="">
    /// <item><description>
    /// <paramref name="startPage"/> out of range is moved to the nearest existing page.
    /// </description></item>
    /// <item><description>
    /// <paramref name="startPage"/> plus <paramref name="count"/> is more then number
    /// PowerPoint&reg; file pages: the text is extracted up to the last page.
    /// </description></item>
    /// <item><description>
    /// <paramref name="count"/> less then 0: all pages are extracted.
    /// </description></item>
    /// </list>
    /// </remarks>
    public void ExtractText(int startPage, int count, System.IO.Stream outputStream, ImGearPowerPointTextExtractionOptions options)
    {
      CheckDisposed();

      // The start page is clamped into [0, Count-1]; with 5 pages, -3 becomes 0 and 9 becomes 4.
      // With no pages it becomes -1, and the loop below runs no times.
      startPage = startPage < 0 ? 0 : startPage < m_Pages.Count ? startPage : m_Pages.Count - 1;

      // A negative count means every page; it is then trimmed by the check that follows.
      if (count < 0)
      {
        count = m_Pages.Count;
      }

      // The range is cut at the last page; with 5 pages, start 3 and count 10 gives count 2.
      if (startPage + count > m_Pages.Count)
      {
        count = m_Pages.Count - startPage;
      }

      // LineBreakOrder selects unprocessed text; every other method selects processed text.
      ImGearPDFContextFlags extractionFlag = options.ExtractionMethod == ImGearPowerPointTextExtractionMethod.LineBreakOrder ? ImGearPDFContextFlags.PDF_ORDER : ImGearPDFContextFlags.XY_ORDER;

      VDB writer = VDB.VB(outputStream);

      for (int currentPage = startPage; currentPage < startPage + count; ++currentPage)
      {
        var textStreamSave = new MemoryStream();
        // PDF calls go through the environment's worker thread, like the other PDF operations
        // here.
        OfficeEnvironment.J(() =>
        {
          m_PDFDoc.ExtractText(currentPage, 1, extractionFlag, textStreamSave);
        });

        byte[] streamInArray = textStreamSave.ToArray();

        // The extracted bytes are decoded with code page 0 and then re-encoded in the requested
        // encoding.
        string text = System.Text.Encoding.GetEncoding(0).GetString(streamInArray).Trim();

        // The separator string goes after every page except the last, so the output never ends
        // with one.
        if ((currentPage < startPage + count - 1))
        {
          text += LocaleTable.Value(1305);
        }

        byte[] bytes = options.ExtractionEncoding.GetBytes(text);

        writer.IB(bytes, 0, bytes.Length);
      }
    }

    #endregion

    #region internal methods

    /// <summary>
    /// Opens the file through the native worker and builds the document from it. On any error the
    /// worker, or the partly built document, is released before the exception leaves.
    /// </summary>
    internal static ImGearPowerPointDocument GetInternal(ImGearPowerPointDocument doc, string fileName, int startPage, int pageCount, long loadFlags)
    {
      IntPtr workerDoc = IntPtr.Zero;

      ImGearPowerPointDocument result = null;
      bool isFileAllocated = false;

      try
      {
        // open the document
        int retCode = LNC.L(fileName, ref workerDoc, loadFlags);
        if (retCode != 0)
        {
          if (retCode == 13)
          {
            ImGearException.ThrowError(ImGearErrorCodes.ImageDiskFull,
                String.Format(LocaleTable.Value(989)));
          }
          else
          {
            ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
          }
        }
        else if (workerDoc == IntPtr.Zero)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
            String.Format(LocaleTable.Value(1092), 6));
        }

        result = GetInternal(doc, workerDoc, startPage, pageCount, loadFlags);

        return result;
      }
      catch (ImGearException)
      {
        // The flag is set only on failure, so on success the finally block leaves the returned
        // document open.
        isFileAllocated = workerDoc != IntPtr.Zero;
        throw;
      }
      catch (Exception exception)
      {
        isFileAllocated = workerDoc != IntPtr.Zero;
        ImGearException.ThrowError(
          ImGearErrorCodes.FileCorrupt,
          String.Format(LocaleTable.Value(1308), exception.Message));
      }
      finally
      {
        if (isFileAllocated)
        {
          if (result != null)
          {
            result.Dispose(true);
          }
          else
          {
            LNC.Q(workerDoc);
          }
          result = null;
        }
      }

      return result;
    }

    /// <summary>
    /// This overload works like the path-based one but opens from an in-memory buffer, and it does
    /// not map code 13 to a full-disk error.
    /// </summary>
    internal static ImGearPowerPointDocument GetInternal(ImGearPowerPointDocument doc, byte[] fileData, long fileSize, int startPage, int pageCount, long loadFlags)
    {
      IntPtr workerDoc = IntPtr.Zero;

      ImGearPowerPointDocument result = null;
      bool isFileAllocated = false;

      try
      {
        // open the document
        int retCode = LNC.M(fileData, (int)fileSize, ref workerDoc, loadFlags);
        if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
          String.Format(LocaleTable.Value(1092), retCode));
        }
        else if (workerDoc == IntPtr.Zero)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
            String.Format(LocaleTable.Value(1092), 6));
        }

        result = GetInternal(doc, workerDoc, startPage, pageCount, loadFlags);

        return result;
      }
      catch (ImGearException)
      {
        isFileAllocated = workerDoc != IntPtr.Zero;
        throw;
      }
      catch (Exception exception)
      {
        isFileAllocated = workerDoc != IntPtr.Zero;
        ImGearException.ThrowError(
          ImGearErrorCodes.FileCorrupt,
          String.Format(LocaleTable.Value(1308), exception.Message));
      }
      finally
      {
        if (isFileAllocated)
        {
          if (result != null)
          {
            result.Dispose(true);
          }
          else
          {
            LNC.Q(workerDoc);
          }
          result = null;
        }
      }

      return result;
    }

    /// <summary>
    /// Asks the worker to convert the presentation to a temporary PDF, loads that PDF and wraps it.
    /// The temporary file is always deleted in the finally block.
    /// </summary>
    internal static ImGearPowerPointDocument GetInternal(ImGearPowerPointDocument doc, IntPtr worker, int startPage, int count, long loadFlags)
    {
      DocumentData docInfo = new DocumentData();
      docInfo.ImPDFDoc = null;

      IntPtr ptr = IntPtr.Zero;

      string fileName = string.Empty;

      string tempPdfPath = string.Empty;

      WNC env = WNC.G();

      try
      {
        int retCode = LNC.N(worker, ref ptr);
        if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
        }
        else if (ptr == IntPtr.Zero)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
            String.Format(LocaleTable.Value(1092), 6));
        }

        fileName = Marshal.PtrToStringUni(ptr);

        if (startPage < 0)
        {
          startPage = 0;
        }

        // A count of zero asks only for the page size; the result has no PDF document and so no
        // pages.
        if (count == 0)
        {
          double width = 0.0;
          double height = 0.0;

          retCode = LNC.S(worker, startPage, ref width, ref height);
          if (retCode != 0)
          {
            ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
                String.Format(LocaleTable.Value(1092), retCode));
          }
          else
          {
            // The worker is passed to this result, so it closes the worker when disposed.
            return new ImGearPowerPointDocument(env, null, worker, startPage, loadFlags, null) { PageWidth = width, PageHeight = height };
          }
        }

        short pageCount = 0;
        retCode = LNC.R(worker, ref pageCount);
        if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
        }

        // A start page past the end with a negative count also yields a size-only document, using
        // the size of page 0.
        if (startPage > pageCount && count < 0)
        {
          double width = 0.0;
          double height = 0.0;

          retCode = LNC.S(worker, 0, ref width, ref height);
          if (retCode != 0)
          {
            ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
                String.Format(LocaleTable.Value(1092), retCode));
          }
          else
          {
            return new ImGearPowerPointDocument(env, null, worker, 0, loadFlags, null) { PageWidth = width, PageHeight = height };
          }
        }

        int firstSlide = LNC.H(worker, startPage);
        int lastSlide = LNC.I(worker, count);

        retCode = LNC.P(worker, 0);
        if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
        }

        ptr = IntPtr.Zero;
        retCode = LNC.O(worker, ref ptr);
        if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
        }

        tempPdfPath = Marshal.PtrToStringUni(ptr);

        using (var fs = new FileStream(tempPdfPath, FileMode.Open, FileAccess.Read))
        {
          ImGearLoadOptions options = new ImGearLoadOptions();
          options.Format = ImGearFormats.Pdf;

          env.J(() =>
          {
            // The file stream is read inside the worker-thread call, so it must stay open until
            // that call returns, which is why the call sits inside the using block.
            docInfo.ImPDFDoc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(fs, 0, -1, options);

            int pageCount1 = docInfo.ImPDFDoc.Pages.Count;

            // Every page is touched once here, on the worker thread, so all pages are loaded
            // before the temporary file is deleted.
            for (int i = 0; i < pageCount1; i++)
            {
              docInfo.ImPDFDoc.Pages.Contains(docInfo.ImPDFDoc.Pages[i]);
            }
          });

          if (docInfo.ImPDFDoc != null)
          {
            return new ImGearPowerPointDocument(env, docInfo.ImPDFDoc, worker, startPage, loadFlags, fileName);
          }
          else
          {
            ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
                String.Format(LocaleTable.Value(1092), 8));
          }
        }

        return null;
      }
      catch (ImGearException)
      {
        throw;
      }
      catch (Exception e)
      {
        ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
          String.Format(LocaleTable.Value(1308), e.Message));
        return null;
      }
      finally
      {
        if (!string.IsNullOrEmpty(tempPdfPath) && File.Exists(tempPdfPath))
        {
          File.Delete(tempPdfPath);
        }
      }
    }

    internal ImGearPowerPointPage GetInternal(int index)
    {
      CheckDisposed();

      // Returns null for a size-only document or an index out of range, rather than throwing.
      if (m_PDFDoc == null || index < 0 || index >= m_PageCount)
      {
        return null;
      }

      return new ImGearPowerPointPage(this.OfficeEnvironment, (ImGearPDFPage)m_PDFDoc.Pages[index], index);
    }

    /// <summary>
    /// Errors are not rethrown here; any failure is reported only as a false return value.
    /// </summary>
    internal override bool SaveDocumentOptimization(Palettes.BinaryStream writer, int pageIndex, int savingMode, int savingFormat, ImGearSaveOptions saveOptions)
    {
      try
      {
        OfficeEnvironment.J(() =>
        {
          ImGearFileFormats.SaveDocument(m_PDFDoc, writer.BaseStream(), pageIndex, (ImGearSavingModes)savingMode, (ImGearSavingFormats)savingFormat, null);
        });

        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    internal void SaveInternal(VDB writer, int index1, ImGearSavingModes savingMode, ImGearSaveOptions options)
    {
      // Only index 0 with no saving mode is accepted; this saves the whole presentation as one new
      // file.
      if (index1 != 0)
      {
        throw new NotSupportedException(LocaleTable.Value(1389));
      }

      if (savingMode != ImGearSavingModes.None)
      {
        throw new NotSupportedException(LocaleTable.Value(1611));
      }

      WorkerDocumentType outputDocType = WorkerDocumentType.MSPowerPoint2007XML;

      ImGearPowerPointSaveOptions savePowerPointOptions = options as ImGearPowerPointSaveOptions;

      if (savePowerPointOptions != null)
      {
        if (savePowerPointOptions.PowerPointFileFormat == ImGearPowerPointFormats.MSPowerPoint97)
        {
          outputDocType = WorkerDocumentType.MSPowerPoint97;
        }
      }

      // The native side writes to a temporary file, which is then copied into the writer in
      // 1024-byte chunks and deleted in the finally block.
      string outputFilePath = Path.GetTempFileName();

      try
      {
        int retCode = LNC.AB(m_Worker, outputFilePath, outputDocType);
        if (retCode == 13)
        {
          ImGearException.ThrowError(ImGearErrorCodes.ImageDiskFull,
            String.Format(LocaleTable.Value(989)));
        }
        else if (retCode != 0)
        {
          ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt,
              String.Format(LocaleTable.Value(1092), retCode));
        }

        byte[] buf = new byte[1024];
        using (Stream tsf = new FileStream(outputFilePath, FileMode.Open, FileAccess.Read))
        {
          int numRead;
          while ((numRead = tsf.Read(buf, 0, buf.Length)) > 0)
          {
            writer.IB(buf, 0, numRead);
          }
        }
      }
      catch (Exception exception)
      {
        // Every failure, including the full-disk error raised above, is wrapped again as
        // FileCorrupt with the original exception set as the inner one.
        ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt, LocaleTable.Value(1801), exception);
      }
      finally
      {
        if (File.Exists(outputFilePath))
        {
          File.Delete(outputFilePath);
        }
      }
    }

    #endregion

    #region protected methods

    /// <summary>
    /// The <b>Dispose</b> method releases all resources used by
    /// this <b>ImGearDocument</b>.
    /// </summary>
    /// <param name='disposing'>
    /// A boolean value indicating whether this <b>ImGearDocument</b> is being disposed.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (!Disposed)
        {
          if (disposing)
          {
            // The page array is read-only, so the flag is cleared before Clear; otherwise Clear
            // would throw NotSupportedException.
            ImGearPowerPointPageArray pages = m_Pages as ImGearPowerPointPageArray;
            if (pages != null)
            {
              // Enumerating goes through the lazy indexer, so pages that were never opened are
              // created just so they can be unregistered.
              foreach (ImGearPowerPointPage page in pages)
              {
                OfficeEnvironment.I(page);
              }

              pages.IsReadOnly = false;

              pages.Clear();
            }

            ReleaseResources();
          }
        }
      }
      finally
      {
        // The base dispose runs even if releasing the pages or native resources throws.
        base.Dispose(disposing);
      }
    }

    #endregion

    #region private methods

    private void ReleaseResources()
    {
      if (OfficeEnvironment != null)
      {
        if (m_PDFDoc != null)
        {
          // The PDF document is disposed on the worker thread, like the other PDF operations here.
          OfficeEnvironment.J(DisposeManagedResources);
        }

        OfficeEnvironment.I(this);
      }

      if (m_Worker != IntPtr.Zero)
      {
        int retCode = LNC.Q(m_Worker);
      }
    }

    private void UpdateRasterPages()
    {
      if (m_PDFDoc == null)
      {
        return;
      }

      m_PageCount = m_PDFDoc.Pages.Count;

      for (int i = 0; i < m_PageCount; i++)
      {
        ImGearPDFPage page = m_PDFDoc.Pages[i] as ImGearPDFPage;

        // Each page bitmap is scaled by ED/DD (screen over PDF resolution) using integer division, so fractional pixels
        // are dropped.
        int newWidth = page.DIB.Width * ImGearPowerPointPage.ED / ImGearPowerPointPage.DD;
        int newHeight = page.DIB.Height * ImGearPowerPointPage.ED / ImGearPowerPointPage.DD;

        page.VC = ImGearDIB.Create(newWidth, newHeight, page.DIB.ColorSpace, page.DIB.ChannelDepths, false);
        page.DIB.ImageResolution = new ImGearResolution((int)ImGearPowerPointPage.ED, 1, (int)ImGearPowerPointPage.ED, 1, ImGearResolutionUnits.Inch);
      }

    }

    private void UpdatePageSize()
    {
      double width = 0.0;
      double height = 0.0;

      // The page size always comes from the first slide, and a failure here aborts construction.
      int retCode = LNC.S(m_Worker, 0, ref width, ref height);
      if (retCode == 0)
      {
        PageWidth = width;
        PageHeight = height;
      }
      else
      {
        ImGearException.ThrowError(ImGearErrorCodes.FileCorrupt, LocaleTable.Value(1902));
      }
    }

    private void UpdatePages()
    {
      if (m_PDFDoc == null)
      {
        return;
      }

      ImGearPowerPointPageArray oldPages = m_Pages as ImGearPowerPointPageArray;
      if (oldPages != null)
      {
        oldPages.DisposeArrayItems();
      }

      // Every slot starts as null and is filled on first access by the array indexer; the array is
      // then locked against edits.
      ImGearPowerPointPageArray pages = new ImGearPowerPointPageArray(0) { Document = this };
      m_PageCount = m_PDFDoc.Pages.Count;
      for (int i = 0; i < m_PageCount; i++)
      {
        pages.Add(null);
      }
      pages.IsReadOnly = true;

      m_Pages = pages;
    }

    private void DisposeManagedResources()
    {
      m_PDFDoc.Dispose();
    }

    #endregion

    #region private types

    private sealed class DocumentData
    {
      public ImGearPDFDocument ImPDFDoc;
    }

    #endregion
  }
}
