using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using A;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.Office
{
    public class ImGearWordDocument : ImGearDocument, IOfficeDocumentFactory
    {
        #region Private properties
        private IntPtr mdocumentHandle;
        private string mfilePath;
        private long mfileSize;
        private WNC officeWorker;
        private ImGearPDFDocument miPDFDocument;
        private int mPdfPageCount;
        private int mPageCount;

        private double mPageWidth;
        private double mPageHeight;

        private ImGearWordRenderOptions mRenderOptions;
        #endregion


        #region Internal functions
        internal ImGearWordDocument()
            : base()
        {
        }

        /// <summary>
        /// Create new ImGearWordDocument
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="doc"></param>
        /// <param name="officeHandle"></param>
        /// <param name="pdfPageCount"></param>
        /// <param name="fileSize"></param>
        /// <param name="filePath"></param>
        internal ImGearWordDocument(WNC worker, ImGearPDFDocument doc, IntPtr officeHandle, int pdfPageCount, long fileSize, string filePath)
            : base()
        {
            this.miPDFDocument = doc;
            this.mdocumentHandle = officeHandle;
            this.mPdfPageCount = pdfPageCount;
            this.mfileSize = fileSize;
            this.mfilePath = filePath;

            // Register this object with the worker...
            this.officeWorker = worker;
            officeWorker.H(this);

            // Set additional members
            if (doc != null)
            {
                this.mPageCount = doc.Pages.Count;
                this.m_Pages = new ImGearDocumentPageArray(this);
                InitializePageArray();
            }
        }

        #endregion


        /// <summary>
        /// IGD Finalizer
        /// </summary>
        ~ImGearWordDocument()
        {
            this.Dispose();
        }

        /// <summary>
        /// Gets the ImGear Pages from the document.
        /// </summary>
        public override ImGearDocumentPageArray Pages
        {
            get
            {
                CheckDisposed();
                return base.Pages;
            }
        }

        /// <summary>
        /// Gets the width of the document, or 0 if the document contains no pages.
        /// </summary>
        public double PageWidth
        {
            get
            {
                CheckDisposed();
                return mPageWidth;
            }
            private set
            {
                mPageWidth = value;
            }
        }

        /// <summary>
        /// Gets the height of the document, or 0 if the document contains no pages.
        /// </summary>
        public double PageHeight
        {
            get
            {
                CheckDisposed();
                return mPageHeight;
            }
            private set
            {
                mPageHeight = value;
            }
        }

        /// <summary>
        /// Converts an input file from one Word format to another.
        /// </summary>
        /// <param name="inputFilePath">The input file to be converted.</param>
        /// <param name="outputFilePath">The new output file.</param>
        /// <param name="format">The resulting output file format.</param>
        /// <permission cref="ImGearOfficeSecurityPermission">for writing to files on disk.</permission>
        /// <requires cref="ImGearFormats.MicrosoftWord"/>
        /// <remarks>Even if output file path references an existing file the call to this method will overwrite the existing file.</remarks>
        /// 
        /// <example>
        ///     This example converts a Microsoft Word document into the PDF file format.
        ///     <code>
        ///         ConvertFile(@"C:\InputDirectory\InputFilename.doc", @"C:OutputDirectory\OutputFilename.pdf", ImGearWordFormats.PDF);
        ///     </code>
        /// </example>

        public static void ConvertFile(string inputFilePath, string outputFilePath, ImGearWordFormats format)
        {
            // Existence is checked before the paths are made absolute, so a relative input path is
            // resolved against the current directory in both places.
            if (!File.Exists(inputFilePath))
                throw new FileNotFoundException(CoreStringLoader.Load("OC_INPUT_FILE_DOESNT_EXIST"));

            inputFilePath = Path.GetFullPath(inputFilePath);
            outputFilePath = Path.GetFullPath(outputFilePath);

            // Any format not listed below, including PDF, falls back to Word 2007 XML.
            WorkerDocumentType options = WorkerDocumentType.MSWord2007XML;
            switch (format)
            {
                case ImGearWordFormats.MSWord97:
                    options = WorkerDocumentType.MSWord97;
                    break;

                case ImGearWordFormats.MSWord2003XML:
                    options = WorkerDocumentType.MSWord2003XML;
                    break;

                case ImGearWordFormats.MSRichText:
                    // Rich text is used only when its filter is registered. Otherwise the output
                    // silently stays Word 2007 XML.
                    if (ImGearFileFormats.Filters.Contains(ImGearFormats.RTF))
                        options = WorkerDocumentType.MSRichText;
                    break;
            }

            IntPtr officeHandle = IntPtr.Zero;

            try
            {
                int errorCode = LNC.L(inputFilePath, ref officeHandle, ImGearLoadOptions.DefaultOfficeTimeout);
                // A licensing-key failure is reported as a registration error, and every other
                // non-zero code as an internal error. A zero code with a null handle is also
                // treated as a load failure.
                if (errorCode != 0)
                    if (errorCode == (int)ImGearOfficeCoreErrorCodes.OC_INVALID_KEY)
                        ImGearException.ThrowError(ImGearErrorCodes.PDF_MUST_BE_REGISTERED, string.Format(CoreStringLoader.Load("OC_FOLLOW_USER_MANUAL_INSTRUCTIONS")));
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                else if (officeHandle == IntPtr.Zero)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), (int)ImGearOfficeCoreErrorCodes.OC_DOCUMENT_LOAD_FAILURE));

                errorCode = LNC.AB(officeHandle, outputFilePath, options);
                if (errorCode == (int)ImGearOfficeCoreErrorCodes.OC_INVALID_KEY)
                    ImGearException.ThrowError(ImGearErrorCodes.PDF_MUST_BE_REGISTERED, string.Format(CoreStringLoader.Load("OC_FOLLOW_USER_MANUAL_INSTRUCTIONS")));
                else if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_SAVE_FILE_ERROR"), errorCode));
            }
            catch (ImGearException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_WORD_FILE_ERROR"), ex));
            }
            finally
            {
                // The native handle is closed on every path, including after a successful
                // conversion, because this method never hands it to a document object.
                if (officeHandle != IntPtr.Zero)
                    LNC.Q(officeHandle);
            }
        }

        /// <summary>
        /// Copies an ImGearWordDocument.
        /// </summary>
        /// <returns>The copy of this object as an ImGearWordDocument.</returns>
        /// <remarks>
        /// This method repaginates and creates pages for the resulting document object at the current page size and render options.</remarks>

        public override ImGearDocument Clone()
        {
            CheckDisposed();
            // Mismatched order: this passes mPdfPageCount as the pageCount argument and mPageCount
            // as pdfPageCount, and the callee treats those two positions accordingly.
            return ImGearWordDocument.LoadWithOptions(this, mfilePath, mPdfPageCount, mPageCount, mfileSize);
        }

        /// <summary>
        /// Repaginates the document.
        /// </summary>
        /// <param name="pageWidth">The new page width.</param>
        /// <param name="pageHeight">The new page height.</param>
        /// <exception cref="ImGearException">
        /// <para><see cref="ImGearErrorCodes.INTERNAL_ERROR"/></para>
        /// </exception>
        /// 
        /// <example>
        ///     This example repaginates a document. (using <seealso cref="ImGearWordDocument"/>, <seealso cref="ImGearWordRenderOptions"/>)
        ///     <code>
        ///         document.Repaginate(900, 1000, ImGearWordRenderOptions.Default);
        ///     </code>
        /// </example>
        public void Repaginate(double pageWidth, double pageHeight)
        {
            Repaginate(pageWidth, pageHeight, ImGearWordRenderOptions.Default);
        }

        /// <summary>
        /// Repaginates the document.
        /// </summary>
        /// <param name="pageWidth">The new page width.</param>
        /// <param name="pageHeight">The new page height.</param>
        /// <param name="renderOptions">The new render options.</param>
        /// <exception cref="ImGearException">
        /// <para><see cref="ImGearErrorCodes.INTERNAL_ERROR"/></para>
        /// <para><see cref="ImGearErrorCodes.INVALID_PARAMETER"/></para>
        /// </exception>
        public void Repaginate(double pageWidth, double pageHeight, ImGearWordRenderOptions renderOptions)
        {
            CheckDisposed();

            // Set up for repagination.
            int errorCode = LNC.C(mdocumentHandle, pageWidth);
            if (errorCode != 0)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, CoreStringLoader.Load("OC_INTERNAL_ERROR"));

            errorCode = LNC.D(mdocumentHandle, pageHeight);
            if (errorCode != 0)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, CoreStringLoader.Load("OC_INTERNAL_ERROR"));

            errorCode = LNC.G(mdocumentHandle, (int)renderOptions);
            if (errorCode != 0)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, CoreStringLoader.Load("OC_OC_SET_RENDER_ERROR"));

            // The current pages and PDF are released before reprocessing, so if the native step
            // then fails, the document is left with no pages.
            CleanupInnerCache();

            string resultingPdfBufferFile = string.Empty;
            try
            {
                //Repaginate and update the pdf document....
                ImGearOfficeCoreErrorCodes resultingError = (ImGearOfficeCoreErrorCodes)LNC.P(mdocumentHandle, 0);
                switch (resultingError)
                {
                    case ImGearOfficeCoreErrorCodes.OC_NO_ERROR:
                        break;
                    case ImGearOfficeCoreErrorCodes.OC_DOCUMENT_REPAGINATE_FAILURE:
                        {
                            // For a repaginate failure, the engine's own message text is what the
                            // exception carries, and it is reported as a parameter problem.
                            IntPtr messageText = LNC.W(mdocumentHandle);
                            string errorMsg = Marshal.PtrToStringUni(messageText);

                            ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, errorMsg);
                            break;
                        }
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_UNKNOWN_REPAGINATE_ERROR"), resultingError));
                        break;
                }

                IntPtr buffer = IntPtr.Zero;
                resultingError = (ImGearOfficeCoreErrorCodes)LNC.O(mdocumentHandle, ref buffer);
                if (resultingError != ImGearOfficeCoreErrorCodes.OC_NO_ERROR)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_UNKNOWN_REPAGINATE_ERROR"), resultingError));
                }
                // The engine returns the path of a temporary PDF. The finally block deletes it
                // once it has been loaded or has failed to load.
                resultingPdfBufferFile = Marshal.PtrToStringUni(buffer);

                using (FileStream pdfBufferFile = new FileStream(resultingPdfBufferFile, FileMode.Open, FileAccess.Read))
                {
                    officeWorker.J(delegate()
                    {
                        miPDFDocument = ImGearFileFormats.LoadDocument(pdfBufferFile, 0, -1, new ImGearLoadOptions { Format = ImGearFormats.PDF }) as ImGearPDFDocument;
                        // Each page is indexed once inside the GUI thread, so every page object
                        // gets created there rather than later on another thread.
                        for (int pageCount = 0; pageCount < miPDFDocument.Pages.Count; pageCount++)
                        {
                            miPDFDocument.Pages.Contains(miPDFDocument.Pages[pageCount]);
                        }
                    });
                    // LoadAutodetect's result is cast with "as", so a non-PDF result becomes null.
                    // But in that case the page loop above has already dereferenced it, so the
                    // failure shows up as a wrapped exception before this check runs.
                    if (miPDFDocument == null)
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_UNKNOWN_REPAGINATE_ERROR"), (int)ImGearOfficeCoreErrorCodes.OC_CONVERSION_LOAD_FAILURE));

                    // Repaginate our document and pages...
                    InitializePageArray();
                }

                // Set/load state
                PageWidth = pageWidth;
                PageHeight = pageHeight;
                mRenderOptions = renderOptions;
            }
            catch (ImGearException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_REPAGINATE_ERROR"), ex.Message));
            }
            finally
            {
                // resultingPdfBufferFile starts as an empty string, so the cleanup is skipped if
                // the engine failed before it named a file.
                if (resultingPdfBufferFile.Length > 0)
                {
                    if (File.Exists(resultingPdfBufferFile))
                        File.Delete(resultingPdfBufferFile);
                }
            }
        }

        /// <summary>
        /// Extracts text from the Word document.
        /// </summary>
        /// <param name="startPageNumber">The document page on which to begin extraction.</param>
        /// <param name="pageCount">The number of pages from which to extract text.</param>
        /// <param name="outputStream">The stream to which to output extracted text.</param>
        /// <param name="options">Text extraction options; such as which parts to extract and which encoding to use.</param>
        /// <exception cref="ImGearException">
        /// <para><see cref="ImGearErrorCodes.INVALID_PARAMETER"/></para>
        /// </exception>
        /// 
        /// <example>
        ///     Load an ImGearWordDocument and extract it's text to a file
        ///     <code>
        ///         using (FileStream outputTextFile = new FileStream(@"C:\InputDirectory\Output.txt", FileMode.Create, FileAccess.Write))
        ///         using (ImGearWordDocument doc
        ///                   = (ImGearWordDocument)ImGearFileFormats.LoadAutodetect(@"C:\InputDirectory\Word.doc", 0, -1, null))
        ///         {
        ///             // Extract all of the text
        ///             doc.ExtractText(0, int.MaxValue, outputTextFile, ImGearWordTextExtractionOptions.Default);
        ///         }
        ///     </code>
        /// 
        /// </example>

        public void ExtractText(int startPageNumber, int pageCount, Stream outputStream, ImGearWordTextExtractionOptions options)
        {
            // A document with no rendered PDF or no pages writes nothing, and this check happens
            // before the stream is validated, so a null stream is accepted in that case.
            if ((miPDFDocument == null) || (m_Pages.Count == 0))
                return;

            if (outputStream == null || !outputStream.CanWrite)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, CoreStringLoader.Load("OC_OUTPUT_STREAM_CANT_BE_NULL"));

            // Determine start and end page indexes...
            int startPage = (startPageNumber < 0) ? 0 : ((startPageNumber < m_Pages.Count) ? startPageNumber : m_Pages.Count - 1);
            // A negative count means every page up to the end. Otherwise the end is clipped to the
            // page count: 5 pages, start 3, count 10 gives end 3 + min(10, 2) = 5.
            int endPage = (pageCount < 0) ? m_Pages.Count : (startPage + Math.Min(pageCount, m_Pages.Count - startPage));
            ImGearPDFContextFlags textExtractFlags = (options.Method == ImGearWordTextExtractionMethod.LineBreakOrder)
                                                   ? ImGearPDFContextFlags.PDF_ORDER
                                                   : ImGearPDFContextFlags.XY_ORDER;

            // Check to see if output stream is "seekable" (supports BeginWrite/EndWrite)...
            VDB bufferedOutput = VDB.VB(outputStream);

            // Loop over the specified pages: extract text from the PDF page and match up the text to the Word document content...
            while (startPage < endPage)
            {
                // Each page gets a fresh buffer, so text from one page never bleeds into the split
                // points of the next.
                MemoryStream pageTextStream = new MemoryStream();
                officeWorker.J(delegate()
                {
                    // Extract text from PDF page for this Word page...
                    this.miPDFDocument.ExtractText(startPage, 1, textExtractFlags, pageTextStream);
                });

                // Convert the stream to a string, so that we can perform matching...
                // NOTE: Require using the default encoding of the system here, so that the 
                //       character positions emitted by Office will match up to the
                //       encoded text we pull use to match up pages.  We'll write the text
                //       out later using the user's preferred encoding...
                string pageText = Encoding.GetEncoding(0).GetString(pageTextStream.ToArray());

                // Calculate text split points (pass header/page/footer)...                
                IntPtr pageHeaderStr = IntPtr.Zero;
                LNC.U(mdocumentHandle, startPage, ref pageHeaderStr);
                // Object-replacement markers followed by a newline are removed before splitting on
                // CR, so that each remaining line can be found in the extracted page text. Empty
                // lines are dropped, so a blank header yields an empty list and splitIndex1 stays
                // 0.
                string[] pageHeaderTextMatchList = Marshal.PtrToStringUni(pageHeaderStr).Replace("\xFFFC\n", string.Empty).Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);

                IntPtr pageFooterStr = IntPtr.Zero;
                LNC.V(mdocumentHandle, startPage, ref pageFooterStr);
                string[] pageFooterTextMatchList = Marshal.PtrToStringUni(pageFooterStr).Replace("\xFFFC\n", string.Empty).Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);

                // Find header body and footer sections...
                int splitIndex1 = 0;
                for (int headerIndex = 0; headerIndex < pageHeaderTextMatchList.Length; headerIndex++)
                {
                    string headerText = pageHeaderTextMatchList[headerIndex].Trim();

                    // Find the position of the complete text...
                    int matchPosition = pageText.IndexOf(headerText, splitIndex1, StringComparison.OrdinalIgnoreCase);
                    if (matchPosition >= 0)
                        splitIndex1 = matchPosition + headerText.Length;
                    else
                    {
                        // Try to match by paragraph (simpler and faster, but may match too soon)...
                        foreach (string headerParagraph in headerText.Split(new string[] { "\f" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string headerParagraphStr = headerParagraph.Trim();
                            matchPosition = pageText.IndexOf(headerParagraphStr, splitIndex1, StringComparison.OrdinalIgnoreCase);
                            if (matchPosition >= 0)
                                splitIndex1 = matchPosition + headerParagraphStr.Length;
                            else
                            {
                                // Last resort - look for the form feed form secondary match.. (may pick up bodyterminal form feeds)...
                                matchPosition = pageText.IndexOf("\f", splitIndex1, StringComparison.OrdinalIgnoreCase);
                                if (matchPosition >= 0)
                                    splitIndex1 = matchPosition;    // Assume header end is found
                            }
                        }   // end of foreach() - over header paragraphs
                    }   // end of if/else - no exact match
                }   // end of for() - header match index loop

                // Now iterate over the footer matches from the end of the document, looking for the first match we find...
                int splitIndex2 = pageText.Length;
                for (int footerIndex = pageFooterTextMatchList.Length - 1; footerIndex >= 0; footerIndex--)
                {
                    string footerText = pageFooterTextMatchList[footerIndex].Trim();

                    // Find the last occurance of the complete footer text...
                    int matchPosition = pageText.LastIndexOf(footerText, splitIndex2, StringComparison.OrdinalIgnoreCase);
                    if (matchPosition >= 0)
                        splitIndex2 = matchPosition;
                    else
                    {
                        // Try to match by paragraph (simpler and faster, but may match too soon)...
                        foreach (string footerParagraph in (footerText.Split(new string[] { "\f" }, StringSplitOptions.RemoveEmptyEntries)).Reverse())
                        {
                            string footerParagraphStr = footerParagraph.Trim();
                            matchPosition = pageText.LastIndexOf(footerParagraphStr, splitIndex2, StringComparison.OrdinalIgnoreCase);
                            if (matchPosition >= 0)
                                splitIndex2 = matchPosition;
                            else
                            {
                                // Last resort - look for the form feed form secondary match.. (may pick up bodyterminal form feeds)...
                                matchPosition = pageText.LastIndexOf("\f", splitIndex2, StringComparison.OrdinalIgnoreCase);
                                if (matchPosition >= 0)
                                    splitIndex2 = matchPosition;    // Assume footer start is found
                            }
                        }   // end of foreach() - over footer paragraphs
                    }   // end of if/else - no exact match
                }   // end of for() - footer match index loop

                // Now that we have the spilt points...
                string strToWrite = string.Empty;

                // Output text if Header section should be extracted
                if ((options.Areas & ImGearWordTextExtractionAreas.Header) == ImGearWordTextExtractionAreas.Header)
                {
                    // splitIndex1 and splitIndex2 come from separate searches. If a footer match
                    // lands before the header end, the body length becomes negative and Substring
                    // throws.
                    string headerText = pageText.Substring(0, splitIndex1).Trim();
                    if (headerText.Length > 0)
                    {
                        // We need to manually insert form feed if we're going to add
                        // another section (this section is not the last). Form feed was
                        // stripped when we measured for Body and Footer indexes.
                        if (((options.Areas & ImGearWordTextExtractionAreas.Body) == ImGearWordTextExtractionAreas.Body) ||
                            ((options.Areas & ImGearWordTextExtractionAreas.Footer) == ImGearWordTextExtractionAreas.Footer))
                        {
                            // A form feed is added only when a later section will follow, so no
                            // trailing separator appears after the last selected area.
                            headerText += "\f";
                        }
                    }
                    strToWrite += headerText;
                }

                // Output text if Body section should be extracted
                if ((options.Areas & ImGearWordTextExtractionAreas.Body) == ImGearWordTextExtractionAreas.Body)
                {
                    string bodyText = pageText.Substring(splitIndex1, splitIndex2 - splitIndex1).Trim();
                    if (bodyText.Length > 0)
                    {
                        // We need to manually insert form feed if we're going to add
                        // another section (this section is not the last). Form feed was
                        // stripped when we measured for Body and Footer indexes.
                        if ((options.Areas & ImGearWordTextExtractionAreas.Footer) == ImGearWordTextExtractionAreas.Footer)
                        {
                            bodyText += "\f";
                        }
                    }
                    strToWrite += bodyText;
                }

                // Output text if Footer section should be extracted
                if ((options.Areas & ImGearWordTextExtractionAreas.Footer) == ImGearWordTextExtractionAreas.Footer)
                    strToWrite += pageText.Substring(splitIndex2).Trim();

                // The final Trim also removes any form feed added after a section whose following
                // sections all came out empty.
                strToWrite = strToWrite.Trim();

                // Separate this page from the next one with a form feed (if we are not the last page)...
                if (startPage < endPage - 1)
                    strToWrite += "\f";

                // Update if the specified line ending type...
                switch (options.LineEnding)
                {
                    case ImGearWordLineEndingType.CR:
                        // Only Environment.NewLine sequences are rewritten. Bare CR or LF
                        // characters already in the extracted text are left as they are.
                        strToWrite = strToWrite.Replace(Environment.NewLine, "\r");
                        break;

                    case ImGearWordLineEndingType.LF:
                        strToWrite = strToWrite.Replace(Environment.NewLine, "\n");
                        break;

                    case ImGearWordLineEndingType.LFCR:
                        strToWrite = strToWrite.Replace(Environment.NewLine, "\n\r");
                        break;

                    case ImGearWordLineEndingType.CRLF:
                    default:
                        // No replacement necessary
                        break;
                }

                // Write text to stream...
                byte[] bytesToWrite = options.Encoding.GetBytes(strToWrite);
                bufferedOutput.IB(bytesToWrite, 0, bytesToWrite.Length);

                startPage++;
            }   // end of while() - page loop
        }

        #region IImGearOfficeConvertable Members

        ImGearDocument IOfficeDocumentFactory.IB(byte[] filePathAsBytes, long offset, int pageNumber, int pageCount, long fileSize)
        {
            // Local variable...
            ImGearWordDocument worker = new ImGearWordDocument();
            // The fields are filled in crossed: pageNumber goes into mPdfPageCount and pageCount
            // into mPageCount. GeneratePdfFile reads them back in that same arrangement.
            worker.mPdfPageCount = pageNumber;
            worker.mPageCount = pageCount;
            worker.LoadFromFile(filePathAsBytes, offset, fileSize);

            // Make sure that we have our pages loaded...
            worker.LoadDocument(null);

            return worker;
        }

        internal static ImGearWordDocument LoadWithOptions(ImGearWordDocument worker, string fileName, int pageCount, int pdfPageCount, long fileSize)
        {
            IntPtr wordHandle = IntPtr.Zero;
            ImGearWordDocument handle = null;
            bool exceptionThrown = false;

            try
            {
                // fileSize is passed where ConvertFile passes load flags.
                int errorCode = LNC.L(fileName, ref wordHandle, fileSize);
                if (errorCode != 0)
                {
                    if (errorCode == (int)ImGearOfficeCoreErrorCodes.OC_INVALID_KEY)
                        ImGearException.ThrowError(ImGearErrorCodes.PDF_MUST_BE_REGISTERED, string.Format(CoreStringLoader.Load("OC_FOLLOW_USER_MANUAL_INSTRUCTIONS")));
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                }
                else if (wordHandle == IntPtr.Zero)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), (int)ImGearOfficeCoreErrorCodes.OC_DOCUMENT_LOAD_FAILURE));

                handle = LoadWithOptions(worker, wordHandle, pageCount, pdfPageCount, fileSize);
                return (handle);
            }
            catch (ImGearException)
            {
                // The handle is closed only if one was obtained. If the inner load already wrapped
                // the handle in a document, that document is disposed instead.
                exceptionThrown = (wordHandle != IntPtr.Zero);
                throw;
            }
            catch (System.Exception ex)
            {
                exceptionThrown = (wordHandle != IntPtr.Zero);
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_LOAD_WORD_ERROR"), ex.Message));
            }
            finally
            {
                if (exceptionThrown)
                {
                    // Clean up and return null...
                    if (handle != null)
                        handle.Dispose(true);
                    else
                        LNC.Q(wordHandle);

                    handle = null;
                }
            }
            return (handle);
        }

        internal static ImGearWordDocument LoadWithOptions(ImGearWordDocument worker, IntPtr wordHandle, int pageCount, int pdfPageCount, long fileSize)
        {
            int errorCode = 0;
            IntPtr outputFilePath = IntPtr.Zero;
            string fileName = string.Empty;
            ImGearPDFDocument tempPdfDoc = null;

            string resultingPdfBufferFile = string.Empty;

            try
            {
                if (wordHandle == IntPtr.Zero)
                    return (null);

                // Get the filename of the document...
                errorCode = LNC.N(wordHandle, ref outputFilePath);
                if (errorCode != 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                }
                fileName = Marshal.PtrToStringUni(outputFilePath);

                WNC officeWorker = WNC.G();

                // A pdfPageCount of 0 means only the page size is wanted. The returned document
                // has no PDF and no pages, and it keeps the native handle so it can close it.
                if (pdfPageCount == 0)
                {
                    double pageWidth = 0;
                    double pageHeight = 0;
                    errorCode = LNC.S(wordHandle, pageCount, ref pageWidth, ref pageHeight);
                    if (errorCode != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                    }
                    else
                    {
                        ImGearWordDocument doc = new ImGearWordDocument(officeWorker, null, wordHandle, pageCount, fileSize, null);
                        doc.PageWidth = pageWidth;
                        doc.PageHeight = pageHeight;
                        return (doc);
                    }
                }

                // Negative page numbers are treated as the first page.
                if (pageCount < 0)
                    pageCount = 0;

                int nextPage = LNC.H(wordHandle, pageCount);
                LNC.I(wordHandle, pdfPageCount);
                // When reloading from an existing document, its current page size and render
                // options are reapplied before processing. Return codes from these setters are
                // ignored.
                if (worker != null)
                {
                    //process current document settings passed in
                    int value = LNC.C(wordHandle, worker.mPageWidth);
                    value = LNC.D(wordHandle, worker.mPageHeight);
                    value = LNC.G(wordHandle, (int)worker.mRenderOptions);
                }

                //Repaginate and update the pdf document....
                errorCode = LNC.P(wordHandle, 0);
                if (errorCode != 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                }

                IntPtr bufferFile = IntPtr.Zero;
                errorCode = LNC.O(wordHandle, ref bufferFile);
                if (errorCode != 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                }
                resultingPdfBufferFile = Marshal.PtrToStringUni(bufferFile);

                using (FileStream pdfBufferFile = new FileStream(resultingPdfBufferFile, FileMode.Open, FileAccess.Read))
                {
                    ImGearWordDocument newDoc = null;
                    officeWorker.J(delegate()
                    {
                        tempPdfDoc = ImGearFileFormats.LoadDocument(pdfBufferFile, 0, -1, new ImGearLoadOptions { Format = ImGearFormats.PDF }) as ImGearPDFDocument;
                        for (int pageIndex = 0; pageIndex < tempPdfDoc.Pages.Count; pageIndex++)
                        {
                            tempPdfDoc.Pages.Contains(tempPdfDoc.Pages[pageIndex]);
                        }
                    });
                    if (tempPdfDoc != null)
                        newDoc = new ImGearWordDocument(officeWorker, tempPdfDoc, wordHandle, pageCount, fileSize, fileName);
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), (int)ImGearOfficeCoreErrorCodes.OC_CONVERSION_LOAD_FAILURE));

                    return (newDoc);
                }
            }
            catch (ImGearException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_LOAD_WORD_ERROR"), ex.Message));
            }
            finally
            {
                // The temporary PDF is deleted once loaded, whether or not the load succeeded. The
                // loaded document keeps no reference to that file.
                if (resultingPdfBufferFile.Length > 0)
                {
                    if (File.Exists(resultingPdfBufferFile))
                        File.Delete(resultingPdfBufferFile);
                }
            }

            //Return a null document if problems detected during import...
            return (null);
        }

        internal void Save(VDB stream, int format, ImGearSavingModes mode, ImGearSaveOptions options)
        {
            // Only format 0 and overwrite mode are accepted. The actual Word format comes from
            // ImGearWordSaveOptions, and defaults to Word 2007 XML.
            if (format != 0)
                throw new NotSupportedException(CoreStringLoader.Load("OC_CLASS_DOESNT_SUPPORT_SAVING_FORMAT"));
            if (mode != ImGearSavingModes.OVERWRITE)
                throw new NotSupportedException(CoreStringLoader.Load("OC_CLASS_DOESNT_SUPPORT_SAVING_MODE"));

            WorkerDocumentType saveOptions = WorkerDocumentType.MSWord2007XML;
            var wordSaveOptions = options as ImGearWordSaveOptions;
            if (wordSaveOptions != null)
            {
                switch (wordSaveOptions.WordFileFormat)
                {
                    case ImGearWordFormats.MSWord97:
                        saveOptions = WorkerDocumentType.MSWord97;
                        break;

                    case ImGearWordFormats.MSWord2003XML:
                        saveOptions = WorkerDocumentType.MSWord2003XML;
                        break;

                    case ImGearWordFormats.MSRichText:
                        if (ImGearFileFormats.Filters.Contains(ImGearFormats.RTF))
                            saveOptions = WorkerDocumentType.MSRichText;
                        break;
                }
            }

            // Get the temp file path
            string outTempFilePath = System.IO.Path.GetTempFileName();

            try
            {
                // Save out the document to a temp file path
                int errorCode = LNC.AB(this.mdocumentHandle, outTempFilePath, saveOptions);
                if (errorCode == (int)ImGearOfficeCoreErrorCodes.OC_INVALID_KEY)
                    ImGearException.ThrowError(ImGearErrorCodes.PDF_MUST_BE_REGISTERED, string.Format(CoreStringLoader.Load("OC_FOLLOW_USER_MANUAL_INSTRUCTIONS")));
                else if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));

                // Load the bytes from the file and write them to the stream
                byte[] tempStream = new byte[1024];
                using (Stream tempSource = new FileStream(outTempFilePath, FileMode.Open, FileAccess.Read))
                {
                    int bytesRead;

                    // The file is copied in 1 KB chunks until Read returns 0, so the whole
                    // converted file reaches the stream.
                    while ((bytesRead = tempSource.Read(tempStream, 0, tempStream.Length)) > 0)
                        stream.IB(tempStream, 0, bytesRead);
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including registration errors raised above, is rewrapped here as
                // an internal save error with the original as its inner exception.
                ImGearException.ThrowErrorWithInner(ImGearErrorCodes.INTERNAL_ERROR, CoreStringLoader.Load("OC_WORD_SAVE_TO_FORMAT_ERROR"), ex);
            }
            finally
            {
                // remove the temp file
                if (System.IO.File.Exists(outTempFilePath))
                    System.IO.File.Delete(outTempFilePath);
            }
        }
        #endregion

        internal void InitializeHelper()
        {
            officeWorker.H(this);
            if (miPDFDocument != null)
            {
                this.mPageCount = miPDFDocument.Pages.Count;
                this.m_Pages = new ImGearDocumentPageArray(this);
                InitializePageArray();
            }
        }

        internal virtual void LoadFromFile(byte[] byteFilePathBuffer, long offset, long fileSize)
        {
            IntPtr officeHandle = IntPtr.Zero;
            bool exceptionThrown = false;

            try
            {
                int errorCode = LNC.M(byteFilePathBuffer, (int)offset, ref officeHandle, fileSize);
                // Path, handle and size are stored only after both the open and the filename query
                // succeed. A handle opened before a failed filename query is closed in finally.
                if (errorCode == 0 && officeHandle != IntPtr.Zero)
                {
                    IntPtr fileNamePtr = IntPtr.Zero;
                    errorCode = LNC.N(officeHandle, ref fileNamePtr);
                    if (errorCode == 0)
                    {
                        this.mfilePath = Marshal.PtrToStringUni(fileNamePtr);
                        this.mdocumentHandle = officeHandle;
                        this.mfileSize = fileSize;
                    }
                }

                if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                else if (officeHandle == IntPtr.Zero)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), (int)ImGearOfficeCoreErrorCodes.OC_DOCUMENT_LOAD_FAILURE));
            }
            catch (ImGearException)
            {
                exceptionThrown = (officeHandle != IntPtr.Zero);
                throw;
            }
            catch (System.Exception ex)
            {
                exceptionThrown = (officeHandle != IntPtr.Zero);
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_LOAD_WORD_ERROR"), ex.Message));
            }
            finally
            {
                if (exceptionThrown)
                {
                    LNC.Q(officeHandle);
                    this.mfilePath = string.Empty;
                    this.mdocumentHandle = IntPtr.Zero;
                }
            }
        }

        internal string GeneratePdfFile(ImGearWordDocument worker)
        {
            int errorCode = 0;
            IntPtr fileNamePtr = IntPtr.Zero;
            string resultingPdfBufferFile = string.Empty;
            bool exceptionThrown = false;

            try
            {
                errorCode = LNC.N(mdocumentHandle, ref fileNamePtr);
                if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                else if (fileNamePtr == IntPtr.Zero)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), (int)ImGearOfficeCoreErrorCodes.OC_DOCUMENT_LOAD_FAILURE));

                // mPageCount of 0 is the size-only request. The page size is stored and null is
                // returned, which LoadPDFFile treats as a parameter error without loading
                // anything.
                if (mPageCount == 0)
                {
                    double pageWidth = 0;
                    double pageHeight = 0;
                    errorCode = LNC.S(mdocumentHandle, mPdfPageCount, ref pageWidth, ref pageHeight);
                    if (errorCode != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));
                    }
                    else
                    {
                        PageWidth = pageWidth;
                        PageHeight = pageHeight;
                        return null;
                    }
                }

                if (mPdfPageCount < 0)
                    mPdfPageCount = 0;

                LNC.H(mdocumentHandle, mPdfPageCount);
                LNC.I(mdocumentHandle, mPageCount);
                if (worker != null)
                {
                    //process current document settings passed in
                    LNC.C(mdocumentHandle, worker.mPageWidth);
                    LNC.D(mdocumentHandle, worker.mPageHeight);
                    LNC.G(mdocumentHandle, (int)worker.mRenderOptions);
                }

                //Repaginate and update the pdf document....
                errorCode = LNC.P(mdocumentHandle, 0);
                if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));

                IntPtr bufferFile = IntPtr.Zero;
                errorCode = LNC.O(mdocumentHandle, ref bufferFile);
                if (errorCode != 0)
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_COULDNT_OPEN_FILE_ERROR_CODE"), errorCode));

                resultingPdfBufferFile = Marshal.PtrToStringUni(bufferFile);
            }
            catch (ImGearException)
            {
                exceptionThrown = true;
                throw;
            }
            catch (System.Exception ex)
            {
                exceptionThrown = true;
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_ERROR, string.Format(CoreStringLoader.Load("OC_LOAD_WORD_ERROR"), ex.Message));
            }
            finally
            {
                // The temporary PDF is deleted here only on failure. On success, the caller takes
                // ownership and LoadPDFFile deletes it.
                if (exceptionThrown && !string.IsNullOrEmpty(resultingPdfBufferFile))
                {
                    if (File.Exists(resultingPdfBufferFile))
                        File.Delete(resultingPdfBufferFile);
                }
            }
            return resultingPdfBufferFile;
        }

        internal ImGearOfficeCoreErrorCodes LoadPDFFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return ImGearOfficeCoreErrorCodes.OC_INVALID_PARAMETER;

            ImGearPDFDocument pdfDocument = null;
            try
            {
                // The PDF file is always deleted once this method ends, whether or not it loaded.
                // miPDFDocument is replaced only when the load produced a PDF document.
                using (FileStream pdfBufferFile = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    officeWorker.J(delegate()
                    {
                        pdfDocument = ImGearFileFormats.LoadDocument(pdfBufferFile, 0, -1, new ImGearLoadOptions { Format = ImGearFormats.PDF }) as ImGearPDFDocument;
                        for (int pageIndex = 0; pageIndex < pdfDocument.Pages.Count; pageIndex++)
                        {
                            pdfDocument.Pages.Contains(pdfDocument.Pages[pageIndex]);
                        }
                    });
                    if (pdfDocument != null)
                        miPDFDocument = pdfDocument;
                }
            }
            finally
            {
                if (filePath.Length > 0 && File.Exists(filePath))
                    File.Delete(filePath);
            }
            return ImGearOfficeCoreErrorCodes.OC_NO_ERROR;
        }

        internal virtual void LoadDocument(ImGearWordDocument worker)
        {
            // A new worker is created before the PDF is generated, because LoadPDFFile and
            // InitializeHelper both depend on officeWorker.
            officeWorker = WNC.G();
            string filePath = GeneratePdfFile(worker);
            ImGearOfficeCoreErrorCodes errorCode = LoadPDFFile(filePath);
            InitializeHelper();
        }

        internal void DisposePages()
        {
            foreach (ImGearPage page in this.Pages)
            {
                if (page == null)
                    continue;
                page.ReleaseResources();
            }
        }

        internal override bool SaveDocumentOptimization(Palettes.BinaryStream stream, int pageNumber, int savingMode, int savingFormat, ImGearSaveOptions saveOptions)
        {
            bool result = false;
            // Format 49 is handed straight to the PDF document's own saver. Every other format
            // goes through SaveDocument, and its failures are returned as false rather than
            // thrown.
            if (savingFormat == 49)
            {
                officeWorker.J(delegate() { result = miPDFDocument.SaveDocumentOptimization(stream, pageNumber, savingMode, savingFormat, saveOptions); });
                return result;
            }
            else
            {
                try
                {
                    officeWorker.J(delegate() { ImGearFileFormats.SaveDocument(miPDFDocument, stream.BaseStream(), pageNumber, (ImGearSavingModes)savingMode, (ImGearSavingFormats)savingFormat, null); });
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        internal override void InitializePage(ImGearPage page)
        {
            base.InitializePage(page);
            // Only ImGearWordPage instances may belong to this document.
            if (!(page is ImGearWordPage))
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, CoreStringLoader.Load("OC_CLASS_MIGHT_NOT_BE_STATIC"));
                return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!Disposed)
                {
                    if (disposing)
                    {
                        // The native document is closed before the cache is cleaned, and the
                        // worker registration is removed last. Both happen only for explicit
                        // disposal, not from the finalizer path.
                        if (mdocumentHandle != IntPtr.Zero)
                            LNC.Q(mdocumentHandle);

                        // Need to cleanup ...
                        CleanupInnerCache();

                        if (officeWorker != null)
                            officeWorker.I(this);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Private functions
        protected void InitializePageArray()
        {
            mPageCount = this.miPDFDocument.Pages.Count;
            for (int pageCount = 0; pageCount < mPageCount; pageCount++)
            {
                ImGearPDFPage pdfPage = this.miPDFDocument.Pages[pageCount] as ImGearPDFPage;
                // Each page gets a second bitmap scaled from the conversion resolution to the Word
                // resolution (the page's 72 DIPs to the 96 DPI screen): a 612-pixel-wide page
                // becomes 612*96/72 = 816.
                int dibWidth = (pdfPage.DIB.Width * ImGearWordPage.ScreenResolution) / ImGearWordPage.UnitDips;
                int dibHeight = (pdfPage.DIB.Height * ImGearWordPage.ScreenResolution) / ImGearWordPage.UnitDips;
                pdfPage.VC = ImGearDIB.Create(dibWidth, dibHeight, pdfPage.DIB.ColorSpace, pdfPage.DIB.ChannelDepths, false);

                pdfPage.DIB.ImageResolution = new ImGearResolution(ImGearWordPage.ScreenResolution, 1, ImGearWordPage.ScreenResolution, 1, ImGearResolutionUnits.INCH);
                ImGearWordPage wordPage = new ImGearWordPage(officeWorker, this.miPDFDocument.Pages[pageCount] as ImGearPDFPage, pageCount);
                int index = m_Pages.Add(wordPage);
            }

            // Get the dimentions of the document
            if (mPageCount > 0)
            {
                // The document size is taken from the first page only, and stays at its previous
                // value when there are no pages.
                mPageHeight = m_Pages[0].DIB.Height;
                mPageWidth = m_Pages[0].DIB.Width;
            }
        }

        protected void CleanupInnerCache()
        {
            if (miPDFDocument != null)
            {
                // Pages are deregistered and their finalizers suppressed before the PDF is
                // disposed on the GUI thread, so page finalizers do not run against a released
                // document.
                foreach (ImGearWordPage page in Pages)
                {
                    if (page == null)
                        continue;

                    officeWorker.I(page);
                    GC.SuppressFinalize(page);
                }

                officeWorker.J(CleanupDocument);
            }

            // cleanup the ImGearWordPages
            DisposePages();

            // Clear the array
            Pages.Clear();

            // Release the document...
            miPDFDocument = null;
        }

        private void CleanupDocument()
        {
            miPDFDocument.Dispose();
        }
        #endregion
    }
}
