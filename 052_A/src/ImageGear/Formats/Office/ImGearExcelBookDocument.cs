/*
 * Wraps a native workbook handle as an ImGear document whose pages are the workbook's sheets. The
 * WB factories load a workbook from a path or from a byte buffer through WorkerEngine, read back
 * its file name, and pass both to the constructor. The constructor picks the sheets in the
 * requested range that pass the hidden-sheet filter and creates one ImGearExcelBookPage for each.
 * From then on the document owns the handle: Clone reloads from the stored file name, PB saves
 * through a temporary file into a stream, SaveDocumentOptimization merges the pages' sheet PDFs
 * into one PDF, and Dispose handles the pages before passing the handle to WorkerEngine.Q.
 * ConvertFile runs its own load, save and close cycle without creating a document.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using A;
using ImageGear.Core;
using ImageGear.Formats.PDF;

using FILEMGR = A.WNC;
using WorkerEngine = A.LNC;
using LOCAL = A.LOC;

namespace ImageGear.Formats.Office
{
	/// <summary>
	/// <para>Represents Excel documents (2003 XML (2-dimensional), 2007 XML 
	/// (2-dimensional) and 97).</para>
	/// </summary>
	public class ImGearExcelBookDocument : ImGearDocument
	{
		/// <summary>
		/// Status codes compared against WorkerEngine results. 13 is turned into the password error
		/// code; 6 is only the number shown in the message when a load reports success but returns
		/// no handle.
		/// </summary>
		private const int ErrorPasswordProtected = 13;
		private const int ErrorCorruptFile = 6;

		/// <summary>
		/// Gets the pages of the document.
		/// </summary>
		/// <value>
		/// The collection of pages that belong to the document.
		/// </value>
		/// <seealso cref="ImGearPage"></seealso>
		public override ImGearDocumentPageArray Pages
		{
			get
			{
				CheckDisposed ();				
				return base.Pages;
			}
		}
		/// <summary>
		/// Pairs the native handle with its file name. Clone reads D from it to reload, and Dispose
		/// reads C from it.
		/// </summary>
		internal WorkbookHandle VB { get { return _lpFile; } }
		
		//******************************************************************************************
		// FUNCTION: ConvertFile
		//
		/// <summary>
		/// Converts the specified input file to the specified output file format.
		/// </summary>
		/// <param name="inputFilePath">Complete path to the source document.</param>
		/// <param name="outputFilePath">Complete path to the destination document.</param>
		/// <param name="format">The new format of the destination document.</param>
		/// <remarks>
		/// This method automates the loading and saving process.
		/// The dispose process is also automated.
		/// </remarks>
		public static void ConvertFile(
			string inputFilePath, 
			string outputFilePath, 
			ImGearExcelFormats format)
		{
			// Checked before the paths are made absolute, so a missing input raises
			// FileNotFoundException rather than a workbook status code.
			if (!File.Exists(inputFilePath))
			{
				throw new System.IO.FileNotFoundException(LOCAL.B(3190));
			}

			inputFilePath = Path.GetFullPath(inputFilePath);
			outputFilePath = Path.GetFullPath(outputFilePath);

			// Any format other than 2003 XML or 97 falls through the switch and keeps the 2007 XML
			// default.
			WorkerDocumentType nFileFormat = WorkerDocumentType.MSExcel2007XML;

			switch (format)
			{
			case ImGearExcelFormats.MSExcel2003XML:
				nFileFormat = WorkerDocumentType.MSExcel2003XML;
				break;
			case ImGearExcelFormats.MSExcel97:
				nFileFormat = WorkerDocumentType.MSExcel97;
				break;
			}

			IntPtr hFile = IntPtr.Zero;
			try
			{
				// A zero status with a zero handle still counts as a failure and is reported with
				// ErrorCorruptFile. A status of 13 becomes the password error, and any other
				// nonzero status becomes a general error that carries the code.
				int nLodE = WorkerEngine.L(inputFilePath, ref hFile, ImGearLoadOptions.DefaultOfficeTimeout);
				if (nLodE != 0)
				{
					if (nLodE == ErrorPasswordProtected)
					{
						ImGearException.ThrowError(
							ImGearErrorCodes.SavingLoadingPassword, String.Format(LOCAL.B(989)));
					}
					else
					{
						ImGearException.ThrowError(
							ImGearErrorCodes.GeneralExcelBookError, 
							String.Format(LOCAL.B(1092), nLodE));
					}
				}
				else if (hFile == IntPtr.Zero)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1092), ErrorCorruptFile));
				}

				// The save status is mapped the same way: 13 becomes the password error, and any
				// other nonzero value becomes a general error with the save message and the code.
				int nSaveE = WorkerEngine.AB(hFile, outputFilePath, nFileFormat);
				if (nSaveE == ErrorPasswordProtected)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.SavingLoadingPassword, String.Format(LOCAL.B(989)));
				}
				else if (nSaveE != 0)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1165), nSaveE));
				}
			}
			catch (ImGearException)
			{
				// Errors raised above are rethrown unchanged, so the general catch below does not
				// wrap them a second time.
				throw;
			}
			catch (Exception ex)
			{
				// Any other exception, such as one from the path calls, becomes a general Excel
				// book error whose message includes the exception.
				ImGearException.ThrowError(
					ImGearErrorCodes.GeneralExcelBookError,
					String.Format(LOCAL.B(1250), ex));
			}
			finally
			{
				// No document takes ownership of hFile here, so once the load has set it, it is
				// passed to WorkerEngine.Q on success and on failure alike.
				if (hFile != IntPtr.Zero)
					WorkerEngine.Q(hFile);
			}
		}

		//******************************************************************************************
		// FUNCTION: Clone
		//
		public override ImGearDocument Clone()
		{
			CheckDisposed ();

			// Reloads from the file name stored with the handle, so the clone gets its own handle.
			// It reuses the original, unclamped start page and count, and the constructor clamps
			// them again the same way.
			return WB(VB.D, _nPageIndex, _nPageCount, _uLoadOptions, _bExportHidden, _bExportEmpty);
		}

		//******************************************************************************************
		// FUNCTION: WB
		//
		/// <summary>
		/// Creates a document from the specified file path.
		/// </summary>
		/// <param name="filename">Name of the disk file.</param>
		internal static ImGearExcelBookDocument WB(
			string filename, 
			int startPage, 
			int pages, 
			long uLoadOptions, 
			bool bExportHidden, 
			bool bExportEmpty)
		{
			IntPtr hDoc = IntPtr.Zero;
			ImGearExcelBookDocument doc = null;
			// Set only inside the catch blocks. On success the handle stays open and belongs to
			// the returned document; on failure the flag tells the finally block to clean up.
			bool bDisposeHDoc = false;
				
			try
			{
				int nLodE = WorkerEngine.L(filename, ref hDoc, uLoadOptions);
				if (nLodE == 0)
				{
					if (hDoc != IntPtr.Zero)
					{
                        IntPtr hszFileName = IntPtr.Zero;
                        // After a successful load, N fills hszFileName, which is read as a UTF-16
                        // string and stored with the handle. A nonzero status here skips
                        // construction and is reported below just like a load failure.
                        nLodE = WorkerEngine.N(hDoc, ref hszFileName);

						if (nLodE == 0)
						{

							string name = Marshal.PtrToStringUni(hszFileName);
							doc = new ImGearExcelBookDocument(
								FILEMGR.G(), new WorkbookHandle (hDoc , name), startPage, pages, uLoadOptions, 
								bExportHidden, bExportEmpty);
						}
					}
				}

				// These checks run after both calls, so one set of branches covers the load status
				// and the name status.
				if (nLodE != 0)
				{
					if (nLodE == ErrorPasswordProtected)
					{
						ImGearException.ThrowError(
							ImGearErrorCodes.SavingLoadingPassword, String.Format(LOCAL.B(989)));
					}
					else
					{
						ImGearException.ThrowError(
							ImGearErrorCodes.GeneralExcelBookError, 
							String.Format(LOCAL.B(1092), nLodE));
					}

				}
				else if (hDoc == IntPtr.Zero)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1092), ErrorCorruptFile));
				}
			}
			catch (ImGearException)
			{
                // The handle is marked for cleanup only if the load actually produced one.
                bDisposeHDoc = hDoc != IntPtr.Zero;
                throw;
			}
			catch (Exception ex)
			{
				bDisposeHDoc = hDoc != IntPtr.Zero;
				ImGearException.ThrowError(
					ImGearErrorCodes.GeneralExcelBookError, 
					String.Format(LOCAL.B(1308), ex.Message));
			}
			finally
			{
				// If the constructor already ran, disposing the document passes the handle to Q
				// along with its page cleanup. Otherwise Q is called directly, so the handle
				// reaches Q only once.
				if (bDisposeHDoc)
				{
					if (doc != null)
						doc.Dispose (true);
					else
						WorkerEngine.Q(hDoc);	
					doc = null;
				}
			}
			return doc;
		}
		/// <summary>
		/// Creates a document from a file which is specified by an array of bytes.
		/// </summary>
		/// <param name="buffer">byte[] which describes the file.</param>
		internal static ImGearExcelBookDocument WB(
			byte[] buffer, 
			long   length, 
			int startPage, 
			int pages, 
			long uLoadOptions, 
			bool bExportHidden, 
			bool bExportEmpty)
		{
			IntPtr hDoc = IntPtr.Zero;
			ImGearExcelBookDocument doc = null;
			bool bDisposeHDoc = false;

			try
			{
				// Unlike the path overload, every nonzero status here, 13 included, is reported as
				// a general error with the code.
				int nLodE = WorkerEngine.M(buffer, (int)length, ref hDoc, uLoadOptions);
				if (nLodE == 0)
				{
					if (hDoc != IntPtr.Zero)
					{
						IntPtr hszFileName = IntPtr.Zero;
						nLodE = WorkerEngine.N(hDoc, ref hszFileName);

						if (nLodE == 0)
						{
							string name = Marshal.PtrToStringUni(hszFileName);
							doc = new ImGearExcelBookDocument(
								FILEMGR.G(), new WorkbookHandle (hDoc , name), startPage, pages, uLoadOptions, 
								bExportHidden, bExportEmpty);
						}
					}

				}

				if (nLodE != 0)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1092), nLodE));
				}
				else if (hDoc == IntPtr.Zero)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1092), ErrorCorruptFile));
				}
			}
			catch (ImGearException)
			{
				bDisposeHDoc = hDoc != IntPtr.Zero;
				throw;
			}
			catch (Exception ex)
			{
				bDisposeHDoc = hDoc != IntPtr.Zero;
				ImGearException.ThrowError(
					ImGearErrorCodes.GeneralExcelBookError, 
					String.Format(LOCAL.B(1308), ex.Message));
			}
			finally
			{
				if (bDisposeHDoc)
				{
					if (doc != null)
						doc.Dispose (true);
					else
						WorkerEngine.Q(hDoc);
					doc = null;
				}
			}
			return doc;
		}

		//******************************************************************************************
		// FUNCTION: Save
		//
		/// <summary>
		/// Saves the document into a stream.
		/// </summary>
		internal void PB(
			VDB stream, 
			int nPage, 
			ImGearSavingModes eSaveMode,
			ImGearSaveOptions options)
		{
			WorkerDocumentType nSaveFormat;
			
			// Only page 0 and saving mode 0 are accepted. Other values throw NotSupportedException
			// before anything is written.
			if (nPage != 0)
			{
				throw new NotSupportedException(LOCAL.B(3348));
			}

			if (eSaveMode != 0)
			{
				throw new NotSupportedException(LOCAL.B(3560));
			}

			// The format mapping matches ConvertFile. Null options, or options that are not
			// ImGearExcelSaveOptions, keep 2007 XML.
			nSaveFormat = WorkerDocumentType.MSExcel2007XML;

			ImGearExcelSaveOptions so = options as ImGearExcelSaveOptions;
			if (so != null)
			{
				switch(so.ExcelFileFormat)
				{
				case ImGearExcelFormats.MSExcel2003XML:
					nSaveFormat = WorkerDocumentType.MSExcel2003XML;
					break;
				
				case ImGearExcelFormats.MSExcel97:
					nSaveFormat = WorkerDocumentType.MSExcel97;
					break;
				}
			}

			// WorkerEngine.AB takes a path, so the workbook is saved to a temporary file and its
			// bytes are then copied into the stream. The finally block deletes that file whether
			// or not the save succeeded.
			string tempFileName = System.IO.Path.GetTempFileName();
			try
			{
				int nSaveE = WorkerEngine.AB(_lpFile.C, tempFileName, nSaveFormat);

				if (nSaveE == ErrorPasswordProtected)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.SavingLoadingPassword, String.Format(LOCAL.B(989)));
				}
				else if (nSaveE != 0)
				{
					ImGearException.ThrowError(
						ImGearErrorCodes.GeneralExcelBookError, 
						String.Format(LOCAL.B(1092), nSaveE));
				}

				// The file is copied in 1024-byte chunks until Read returns 0. For example, a
				// 2500-byte file is written as 1024, 1024 and 452 bytes.
				byte[] buffer = new byte[1024];			
				using (System.IO.Stream writer = new System.IO.FileStream(tempFileName, 
																				System.IO.FileMode.Open, 
																				System.IO.FileAccess.Read))
				{
					//Read the file off of the disk and write it to the stream
					int bytesWritten;
					while ( (bytesWritten = writer.Read(buffer, 0, buffer.Length))  > 0 )
					{
						stream.IB(buffer, 0, bytesWritten); 
					}
				}
				return ;
			
			}
			catch (Exception ex)
			{
				// Every exception from the try, including the ImGearException raised above for a
				// save status, is passed to ImGearException.H as its last argument under a general
				// error code.
				ImGearException.H(
					ImGearErrorCodes.GeneralExcelBookError, 
					LOCAL.B(3740),
					ex);
			}
			finally
			{
				if (System.IO.File.Exists(tempFileName))
				{
					System.IO.File.Delete(tempFileName);
				}
			}
			return;
		}

		//***************************************************************************
		// FUNCTION: GB
		internal override bool SaveDocumentOptimization(
			Palettes.BinaryStream stream, 
			int nPage,
			int nTotalCount, 
			int nDesiredFormat,
			ImGearSaveOptions saveOptions)
		{
			// Only values whose low 16 bits are 13 or 15, or that are exactly 49, are handled
			// here. For example, 0x2000D has low bits 13 and passes, while 0x20031 has low bits 49
			// but is not exactly 49, so it returns false.
			if ((nDesiredFormat & 0xFFFF) != 13 
				&& (nDesiredFormat & 0xFFFF) != 15 
				&& nDesiredFormat != 49)
			{
				return false;
			}

            try
            {
                // The merge-and-save work runs as a delegate handed to _fileManagerEngine.J.
                _fileManagerEngine.J(new FILEMGR.TNC(delegate
                {
                    ImGearPDFDocument pdf = null;

                    try
                    {
                        pdf = new ImGearPDFDocument();

                        // Each page's sheet PDF is appended in page order, with all of its pages.
                        // The combined PDF is then saved to the base stream, with the caller's
                        // page, mode and format values cast through.
                        foreach (ImGearExcelBookPage page in this.Pages)
                        {
                            pdf.InsertPages(-2, page.SheetPdfDocument, 0, page.SheetPdfDocument.Pages.Count, ImGearPDFInsertFlags.ALL);
                        }

                        ImGearFileFormats.SaveDocument(
                            pdf, 
                            stream.BaseStream(), 
                            nPage,
                            (ImGearSavingModes)nTotalCount, 
                            (ImGearSavingFormats)nDesiredFormat,
                            null);
                    }
                    finally
                    {
                        // The temporary PDF is disposed even when the insert or the save throws.
                        if (pdf != null)
                            pdf.Dispose();
                    }
                }));
            }
            catch (Exception)
            {
                // Any failure returns false instead of throwing, which signals to the caller that
                // this path did not handle the save.
                return false;
            }

			return true;
        }

		internal override void HB(ImGearPage page)
		{
			// The base check runs first. After it, any page that is not an Excel book page is
			// rejected with InvalidPage.
			base.HB (page);
			if (!(page is ImGearExcelBookPage))
			{
				ImGearException.ThrowError(
					ImGearErrorCodes.InvalidPage, 
                    LOCAL.B(3831));
			}
		}

		//******************************************************************************************
		// FUNCTION: Dispose
		//
		/// <summary>This function is called by the Garbage Collector and in other appropriate 
		/// situations to free memory. It cannot be called by user code.</summary>
		/// <param name="disposing">Should always be true if called by the user.  If the Garbage 
		/// Collector is calling it, then it should be false.</param>
		protected override void Dispose(bool disposing)
		{			
			try
			{
				// Pages and the workbook handle are touched only while the document is not yet
				// disposed and disposing is true.
				if (!Disposed)
				{			
					if (disposing)
					{
						// The Excel pages are handled before the workbook handle goes to Q.
						// Entries of other page types in m_Pages are skipped.
						for (int i = 0; i < m_Pages.Count; i++)
						{
							ImGearExcelBookPage page = m_Pages[i] as ImGearExcelBookPage;
							if (page != null)
							{
								((ImGearPage)page).XB ();
								page.ReleaseSheet ();
							}
						}
						if (VB.C != IntPtr.Zero)
							WorkerEngine.Q(VB.C);
					}
				}
			}
			finally
			{
				// Runs in finally, so the base cleanup still happens if page or native cleanup
				// throws.
				base.Dispose(disposing);
			}
		}

		//******************************************************************************************
		// FUNCTION: ImGearExcelBookDocument
		//
		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearExcelBookDocument"/> class from 
		/// an opened workbook.
		/// </summary>
		internal ImGearExcelBookDocument(
			FILEMGR fileManagerEngine, 
			WorkbookHandle lpFile, 
			int startPage, 
			int pages, 
			long uLoadOptions, 
			bool bExportHidden, 
			bool bExportEmpty)
		{
			// Fields are assigned first because GetVisibleSheets reads _bExportHidden.
			_lpFile = lpFile;
			// The raw requested start and count are stored before clamping; Clone passes these
			// back.
			_nPageIndex = startPage;
			_nPageCount = pages;
			_uLoadOptions = uLoadOptions;
			_bExportHidden = bExportHidden;
			_bExportEmpty = bExportEmpty;

			_fileManagerEngine = fileManagerEngine;
			_fileManagerEngine.H (this);

			short hiddenCount = 0;
			int err = 0;
			// R fills hiddenCount, which is used below as the total number of sheets.
			err = WorkerEngine.R(_lpFile.C, ref hiddenCount);

			// Built before err is checked. A true entry marks a sheet to export.
			bool[] hiddenList = GetVisibleSheets (_lpFile, hiddenCount);

			if (err == 0)
			{
				_bookCount = hiddenCount;

				// Clamping example with 5 sheets: a start of 7 becomes 0; a start of 3 with 4
				// pages gives 3+4>5, so pages becomes 2; a page count of 0 becomes 5 minus the
				// start.
				if (startPage < 0 || startPage >= hiddenCount)
				{
					startPage = 0;
				}

				if (pages <= 0 || startPage + pages > hiddenCount)
				{
					pages = hiddenCount - startPage;
				}

				// startPage is now treated as a position among the exported sheets and converted
				// to a sheet index. With visibility [true,false,true,true], a start of 1 becomes
				// sheet 2. The result is -1 when there are not enough exported sheets, and the
				// document is then left with no pages.
				startPage = ApplyHideFilter (startPage, hiddenList);

				if (startPage < 0)
				{
					return;
				}

				int counter = 0;
				// K is called with bExportEmpty before the pages are built and with false after
				// the loop, so the two calls bracket page creation.
				WorkerEngine.K(_lpFile.C, bExportEmpty);
				WorkerEngine.F(_lpFile.C, false);

				 
				// Walks from the converted index, skipping filtered sheets, until pages sheets
				// have been added or the sheets run out. The count therefore refers to exported
				// sheets: with [true,false,true,true], a start of 0 and 2 pages yields sheets 0
				// and 2.
				for (int i = startPage; counter < pages && i < hiddenCount; i++)
				{
					if (hiddenList[i])
					{
						int nSheetType = WorkerEngine.J(_lpFile.C, i);

						int hasText = 0;
						int hasInk = 0;
						int hasImages = 0;
						int hasVector = 0;
						int nonGEinside = 0;
						int unsupportedFormulas = 0;

						// X fills six values, which are passed unchanged to the new page along
						// with the sheet index i.
						int err2 = WorkerEngine.X(_lpFile.C, 
							ref hasText, 
							ref hasInk,
							ref hasImages, 
							ref hasVector, 
							ref nonGEinside, 
							ref unsupportedFormulas);
						
						ImGearExcelBookPage page = new ImGearExcelBookPage (
							_fileManagerEngine, this, null, i,
							hasText, hasInk, hasImages, hasVector, nonGEinside, unsupportedFormulas);
						m_Pages.Add (page);
						counter++;
					}
				}

				int nBookE;
				nBookE = WorkerEngine.K(_lpFile.C, false);
			}
		}

		//******************************************************************************************
		// FUNCTION: ~ImGearExcelBookDocument
		//
		/// <summary>
		/// This function is called by the Garbage Collector and in other appropriate situations to 
		/// free memory.  It cannot be called by user code.
		/// </summary>
		~ImGearExcelBookDocument ()
		{
			Dispose ();
		}

		private bool[] GetVisibleSheets (WorkbookHandle file, int sheets) 
		{
			// With _bExportHidden set, every entry is true and no query is made. Otherwise T fills
			// bIsHidden for each sheet and the entry stores its inverse.
			bool[] hiddenList = new bool[sheets];

			for (int i = 0; i < sheets; i++)
			{
				if (!_bExportHidden)
				{
					bool bIsHidden = false;
					int err = 0;
					err = WorkerEngine.T(file.C, i, ref bIsHidden);
					hiddenList[i] = !bIsHidden;
				}
				else
				{
					hiddenList[i] = true;
				}
			}
			return hiddenList;
		}

		private int ApplyHideFilter (int index, bool[] hiddenList) 
		{
			// Returns the real index of the index-th true entry, counting from zero, or -1 if
			// there is none. With [false,true,true], index 1 gives 2, and index 2 gives -1.
			int counter = 0;
			for (int i = 0; i < hiddenList.Length; i++)
			{
				if (hiddenList[i])
				{
					if (counter == index)
					{
						return i;
					}
					else
					{
						counter++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// The document owns this handle, and Dispose passes its C to WorkerEngine.Q.
		/// </summary>
		private readonly WorkbookHandle _lpFile;
		private readonly int _nPageIndex;
		private readonly int _nPageCount;
		private readonly FILEMGR _fileManagerEngine;
		private readonly long _uLoadOptions;
		private readonly bool _bExportHidden;
		private readonly bool _bExportEmpty;
		/// <summary>
		/// The total sheet count, set only when R returned 0; otherwise it stays 0.
		/// </summary>
		private int _bookCount;

		#region internal class WorkbookHandle
		/// <summary>
		/// Holds the handle (C) together with the file name read back after loading (D). It has no
		/// cleanup of its own; the owning document passes C to Q.
		/// </summary>
		internal class WorkbookHandle
		{
			public WorkbookHandle (IntPtr handle, string fileName)
			{
				m_Handle = handle;
				m_FileName = fileName;
			}
			private IntPtr m_Handle;
			private string m_FileName;
			public IntPtr C
			{
				get { return m_Handle; }
			}
			public string D
			{
				get { return m_FileName; }
			}
		};
		#endregion
	}
}
