/*
 * Reads and writes PDF content through PdfDocument on behalf of the ImageGear format framework.
 * The read paths open a PdfDocument from the stream and then count its pages, wrap one page, or
 * wrap the whole document as an ImGearPDFDocument over a clamped page range. The save paths first
 * get a target document: they reuse the stream's current document unless the mode is SaveReplace,
 * and otherwise create an empty one. They then build a source document from the page or document
 * being saved, pass both with a mode-specific position code, and rewrite the stream from the
 * target. The methods that take options cast them to the private PageLoadContext. LoadMetadata
 * goes through LoadDocumentRange, and WriteMetadata reloads the file and saves it again in
 * SaveReplace mode.
 */
using System;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

using App.Pdf;
using hb;

namespace Core
{
    internal class PdfFormatHandler2 : h.ImageFormatBase
    {
        /// <summary>
        /// Each call builds a new handler, so the setup calls in the constructor run again for
        /// every instance.
        /// </summary>
        public static IImGearFormat CreateFormat()
        {
            return new PdfFormatHandler2();
        }

        public PdfFormatHandler2() : base()
        {
            ImGearVersion.A();

            b();
            C();
        }

        /// <summary>
        /// Returns true only when ImGearPDF.A gives ImGearMetadataFormats.Pdf for the stream. Any
        /// other value, Image included, gives false.
        /// </summary>
        public override bool IsPdfFile(C.SaveContext stream)
        {
            bool result = false;

            if (ImGearPDF.A(stream) == ImGearMetadataFormats.Pdf)
            {
                result = true;
            }

            return result;
        }

        public override int GetPageCount(C.SaveContext stream, DigitalSignatures.FormatContext options)
        {
            // The options must be a PageLoadContext. Any other FormatContext makes this cast throw
            // InvalidCastException before the stream is read.
            PageLoadContext iGearOptions = (PageLoadContext)options;

            PdfDocument libDoc = PdfDocument.OpenConverted(stream, iGearOptions.pageIndex, iGearOptions.pageCount, iGearOptions.sourcePath, iGearOptions.overwrite);
            // The count is read before Dispose, because the document is opened only to be counted.
            int pageCount = libDoc.PageCount();
            libDoc.Dispose();

            return pageCount;
        }

        /// <summary>
        /// Returns null for every page and every set of arguments.
        /// </summary>
        public override ImageGear.Core.ImGearRasterPage LoadRasterPage(C.SaveContext stream, int page, DigitalSignatures.OpenFlags loadFlags, DigitalSignatures.FormatContext options)
        {
            return null;
        }

        public override ImageGear.Core.ImGearPage LoadPage(C.SaveContext stream, int page, DigitalSignatures.OpenFlags loadFlags, DigitalSignatures.FormatContext options)
        {
            PageLoadContext iGearOptions = (PageLoadContext)options;

            PdfDocument libDoc = PdfDocument.OpenConverted(stream, iGearOptions.pageIndex, iGearOptions.pageCount, iGearOptions.sourcePath, iGearOptions.overwrite);
            // The value for the requested page is taken from libDoc and wrapped with the Pdf
            // metadata format before libDoc is disposed.
            ImGearPDFPage result = new ImGearPDFPage(libDoc.a(page), ImGearMetadataFormats.Pdf); 
            libDoc.Dispose();

            return result;
        }

        /// <summary>
        /// Saves a single page. The page becomes a source document, and the target receives it
        /// through libDocToModify.A with a count of 1. The position argument is -1 for SaveReplace,
        /// -2 for SaveAppend and pageInFile for SaveInsert and SaveOverwrite. SaveOverwrite passes
        /// true as the last argument where the other modes pass 0.
        /// </summary>
        public override void SavePage(ImageGear.Core.ImGearPage page, C.SaveContext stream, int pageInFile, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, DigitalSignatures.FormatContext options)
        {
            // None is replaced by Rle, so the page conversion below never receives None.
            if (compression == ImGearCompressions.None)
            {
                compression = ImGearCompressions.Rle;
            }
            PageLoadContext iGearOptions = (PageLoadContext)options;

            // Reads the Pdf filter parameter named by ResourceStrings.aD() and casts it to string;
            // a value of another type makes the cast throw. The string is used only when reopening
            // an Image-format stream through OpenWithPassword.
            string previousEditText = (string)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(ResourceStrings.aD()).Value;

            PdfDocument libDocToModify = null;
            // SaveReplace ignores what the stream holds. Other modes reuse the stream's document
            // when ImGearPDF.A returns Image or Pdf. Any other result leaves the target null, so
            // it falls back to PdfDocument.Create below.
            if (savingMode != ImGearSavingModes.SaveReplace)
            {
                switch (ImGearPDF.A(stream))
                {
                    case ImGearMetadataFormats.Image:
                        libDocToModify = PdfDocument.OpenWithPassword(stream, previousEditText);
                        break;
                    case ImGearMetadataFormats.Pdf:
                        libDocToModify = PdfDocument.OpenConverted(stream, iGearOptions.height, iGearOptions.colorDepth, iGearOptions.sourcePath, iGearOptions.overwrite);
                        break;
                }
            }
            if (libDocToModify == null)
            {
                libDocToModify = PdfDocument.Create();
            }

            PdfDocument tempDoc = null;

            int firstPageToWrite = 0;

            // Stays true only when tempDoc is created in this method, which makes it the flag that
            // decides whether tempDoc is disposed at the end.
            bool pageIncorrectType = true;

            if (page is ImGearPDFPage)
            {
                // For a PDF page, both the source document and the start index come from its
                // native page, and compression and saveOptions are not applied.
                tempDoc = ((ImGearPDFPage)page).GetNativePage().B();
                firstPageToWrite = ((ImGearPDFPage)page).GetNativePage().a();
                pageIncorrectType = false;
            }
            else if (page is ImGearVectorPage)
            {
                ImGearException.ThrowError(ImGearErrorCodes.UnsupportedFormat);
            }
            else if (page != null)
            {
                // Any other page is placed in a new document with the first argument 0. The
                // colorspace comes from saveOptions.ForceColorspace when saveOptions is given and
                // is Unknown otherwise. The page passes through ImGearLicense.A first.
                tempDoc = PdfDocument.Create();
                ImGearColorSpaceIDs forceColorspace = ImGearColorSpaceIDs.Unknown;
                if (saveOptions != null)
                {
                    forceColorspace = saveOptions.ForceColorspace;
                }
                ImGearPage pageToWrite = ImGearLicense.A(page);
                tempDoc.A(0, pageToWrite, compression, iGearOptions.TextEncoding, iGearOptions.isSelected, iGearOptions.pageIndex, iGearOptions.pageCount, forceColorspace);
                firstPageToWrite = 0;
            }
            else
            {
                // A null page still yields an empty source, so the mode step and the rewrite of
                // the stream below still run.
                tempDoc = PdfDocument.Create();
            }

            switch (savingMode)
            {
                case ImGearSavingModes.SaveReplace:
                    libDocToModify.A(-1, tempDoc, firstPageToWrite, 1, 0);
                    break;
                case ImGearSavingModes.SaveAppend:
                    libDocToModify.A(-2, tempDoc, firstPageToWrite, 1, 0);
                    break;
                case ImGearSavingModes.SaveInsert:
                    libDocToModify.A(pageInFile, tempDoc, firstPageToWrite, 1, 0);
                    break;
                case ImGearSavingModes.SaveOverwrite:
                    libDocToModify.A(pageInFile, tempDoc, firstPageToWrite, 1, true);
                    break;
            }
            
            stream.A();
            // The target is written back with psType, psLevel and TextEncoding from the options,
            // after stream.A() has been called.
            libDocToModify.A(iGearOptions.psType, iGearOptions.psLevel, iGearOptions.TextEncoding, stream);
            
            // A source taken from an ImGearPDFPage is left undisposed, and only documents created
            // here are released.
            if (pageIncorrectType)
            {
                tempDoc.Dispose();
            }
            libDocToModify.Dispose();
        }

        /// <summary>
        /// Clamps first into 0..PageCount-1 and count to the pages that remain. For example, with
        /// 10 pages, first=12 and count=-1 become 9 and 1, while first=3 and count=20 become 3 and
        /// 7.
        /// </summary>
        public override ImageGear.Core.ImGearDocument LoadDocumentRange(C.SaveContext stream, int first, int count, DigitalSignatures.OpenFlags loadFlags, DigitalSignatures.FormatContext options)
        {
            ImGearPDFDocument result = null;
            
            PageLoadContext iGearOptions = (PageLoadContext)options;
            PdfDocument libDoc = PdfDocument.OpenConverted(stream, iGearOptions.pageIndex, iGearOptions.pageCount, iGearOptions.sourcePath, iGearOptions.overwrite);
            // The result wraps libDoc, so libDoc is not disposed here, unlike in GetPageCount and
            // LoadPage.
            result = new ImGearPDFDocument(libDoc, loadFlags);

            int firstLocal = 0;

            if (first < 0)
            {
                firstLocal = 0;
            }
            else if (first >= libDoc.PageCount())
            {
                firstLocal = libDoc.PageCount() - 1;
            }
            else
            {
                firstLocal = first;
            }

            int countLocal = 0;
            if (count < 0 || count > libDoc.PageCount() - firstLocal)
            {
                countLocal = libDoc.PageCount() - firstLocal;
            }
            else
            {
                countLocal = count;
            }

            // Adds one null entry per page in the range, and no page objects are built at this
            // point.
            for (int i = firstLocal; i < firstLocal + countLocal; i++)
            {
                ((ImGearPDFDocumentPageArray)result.Pages).AddPage(null);
            }

            // SaveDocumentStream reads this offset and count back through GetPageOffset and
            // GetPageCount to choose the slice it saves.
            result.SetPageOffset(firstLocal);
            result.SetPageCount(countLocal);

            result.Metadata.Format = ImGearMetadataFormats.Pdf;

            // Makes the root child a Pdf tree with tag 15. An existing tree is relabelled in
            // place, and its first child, when it is also a tree, gets tag 16.
            if (result.Metadata.Child == null)
            {
                result.Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.Pdf, 15);
            }
            else
            {
                ImGearMetadataNode tmpNode = result.Metadata.Child;
                if (tmpNode is ImGearMetadataTree)
                {
                    tmpNode.Format = ImGearMetadataFormats.Pdf;
                    tmpNode.Tag = 15;
                    tmpNode = ((ImGearMetadataTree)tmpNode).Children[0];
                    if (tmpNode is ImGearMetadataTree)
                    {
                        tmpNode.Format = ImGearMetadataFormats.Pdf;
                        tmpNode.Tag = 16;
                    }
                }
            }

            return result;
        }

        public override ImGearMetadataHead LoadMetadata(C.SaveContext stream, ImGearLoadOptions options)
        {
            ImGearMetadataHead result = new ImGearMetadataHead();

            DigitalSignatures.FormatContext loadContext = a();
            // With first=0 and count=0, count passes the clamp unchanged, so no page entries are
            // added and only the metadata is built.
            ImGearDocument pdfDoc = LoadDocumentRange(stream, 0, 0, DigitalSignatures.OpenFlags.Flag1, loadContext);
            if (pdfDoc is ImGearPDFDocument)
            {
                ImGearPDFDocument pdfDocument = pdfDoc as ImGearPDFDocument;
                result = pdfDocument.Metadata;
                pdfDocument.Dispose();

            }

            return result;
        }

        /// <summary>
        /// Builds the same tag-15 Pdf root that LoadDocumentRange creates when none exists. The
        /// stream, page and options are not read.
        /// </summary>
        public override ImGearMetadataHead CreateEmptyMetadata(C.SaveContext stream, int pageInFile, ImGearLoadOptions options)
        {
            ImGearMetadataHead result = new ImGearMetadataHead();

            result.Child = new ImGearMetadataTree(ImGearMetadataFormats.Pdf, 15);

            return result;
        }

        public override void WriteMetadata(C.SaveContext stream, C.SaveContext sourceStream, ImGearMetadataHead metadata)
        {
            // Loads every page from stream.a(), swaps in the given metadata head and saves the
            // result to sourceStream.a() with SaveReplace. Nothing is written when the load does
            // not produce an ImGearPDFDocument.
            ImGearDocument pdfDocument = ImGearFileFormats.LoadDocument(stream.a(), 0, -1);
            if (pdfDocument is ImGearPDFDocument)
            {
                (pdfDocument as ImGearPDFDocument).SetMetadataHead(metadata);
                (pdfDocument as ImGearPDFDocument).SaveToStream(sourceStream.a(), ImGearSavingFormats.Pdf, 0, 0, -1, ImGearSavingModes.SaveReplace);

                (pdfDocument as ImGearPDFDocument).Dispose();
            }
        }

        /// <summary>
        /// Document-level counterpart of SavePage. It uses the same choice of target, the same
        /// position codes per mode and the same compression default, but it sends a page range
        /// instead of a single page.
        /// </summary>
        public override void SaveDocumentStream(ImageGear.Core.ImGearDocument document, C.SaveContext stream, int pageInFile, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, DigitalSignatures.FormatContext options)
        {
            if (compression == ImGearCompressions.None)
            {
                compression = ImGearCompressions.Rle;
            }
            PageLoadContext iGearOptions = (PageLoadContext)options;

            string previousEditText = (string)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(ResourceStrings.aD()).Value;

            PdfDocument libDocToModify = null;
            if (savingMode != ImGearSavingModes.SaveReplace)
            {
                switch (ImGearPDF.A(stream))
                {
                    case ImGearMetadataFormats.Image:
                        libDocToModify = PdfDocument.OpenWithPassword(stream, previousEditText);
                        break;
                    case ImGearMetadataFormats.Pdf:
                        libDocToModify = PdfDocument.OpenConverted(stream, iGearOptions.height, iGearOptions.colorDepth, iGearOptions.sourcePath, iGearOptions.overwrite);
                        break;
                }
            }
            if (libDocToModify == null)
            {
                libDocToModify = PdfDocument.Create();
            }

            PdfDocument tempDoc = null;

            bool needDispose = true;
            if (document is ImGearPDFDocument)
            {
                // A PDF document supplies its own native document, which stays with the caller's
                // document and so is not disposed here.
                tempDoc = ((ImGearPDFDocument)document).GetNativeDocument();
                needDispose = false;
            }
            else if (document != null)
            {
                tempDoc = PdfDocument.Create();
                ImGearColorSpaceIDs forceColorspace = ImGearColorSpaceIDs.Unknown;
                if (saveOptions != null)
                {
                    forceColorspace = saveOptions.ForceColorspace;
                }
                // Pages are handed to tempDoc.A from last to first, each time with 0 as the first
                // argument. With three pages, the calls use Pages[2], then Pages[1], then
                // Pages[0].
                for (int i = document.Pages.Count; i > 0; i--)
                {
                    ImGearPage pageToWrite = ImGearLicense.A(document.Pages[i - 1]);
                    tempDoc.A(0, pageToWrite, compression, iGearOptions.TextEncoding, iGearOptions.isSelected, iGearOptions.pageIndex, iGearOptions.pageCount, forceColorspace);
                }
            }
            else
            {
                tempDoc = PdfDocument.Create();
            }

            int firstPageToSave = 0;
            int chunkSize = document.Pages.Count;

            // For a PDF document, the range set by LoadDocumentRange is used. A document loaded
            // with first=3 and count=4 passes firstPageToSave=3 and chunkSize=4. Other documents
            // pass 0 and their page count.
            if (document is ImGearPDFDocument)
            {
                firstPageToSave = ((ImGearPDFDocument)document).GetPageOffset();
                chunkSize = ((ImGearPDFDocument)document).GetPageCount();
            }

            switch (savingMode)
            {
                case ImGearSavingModes.SaveReplace:
                    libDocToModify.A(-1, tempDoc, firstPageToSave, chunkSize, 0);
                    break;
                case ImGearSavingModes.SaveAppend:
                    libDocToModify.A(-2, tempDoc, firstPageToSave, chunkSize, 0);
                    break;
                case ImGearSavingModes.SaveInsert:
                    libDocToModify.A(pageInFile, tempDoc, firstPageToSave, chunkSize, 0);
                    break;
                case ImGearSavingModes.SaveOverwrite:
                    libDocToModify.A(pageInFile, tempDoc, firstPageToSave, chunkSize, true);
                    break;
            }

            // Unlike SavePage, this call passes position 0 with WriteFlags.StartOfFile before
            // writing.
            stream.A(0, global::C.WriteFlags.StartOfFile);

            try
            {
                libDocToModify.A(iGearOptions.psType, iGearOptions.psLevel, iGearOptions.TextEncoding, stream);
            }
            catch (Exception)
            {
                // On a write failure, ImGearPDF.g() and ImGearPDF.H() run, and then the bare throw
                // rethrows the original exception with its stack trace intact.
                ImGearPDF.g();
                ImGearPDF.H();
                throw;
            }
            finally
            {
                // The finally block runs on success and on failure, so the target and any source
                // created here are always released.
                if (needDispose)
                {
                    tempDoc.Dispose();
                }
                libDocToModify.Dispose();
            }
        }

        public override bool A(ImageGear.Core.ImGearPage preflightPage, ImGearCompressions compression, ImGearSaveOptions saveOptions)
        {
            // Passes its arguments unchanged to ImGearPDF.A and returns its result.
            return ImGearPDF.A(preflightPage, compression, saveOptions);
        }

        /// <summary>
        /// Plain option bag with public fields read directly by the handler methods. It adds no
        /// behaviour beyond the base constructor.
        /// </summary>
        private class PageLoadContext : DigitalSignatures.FormatContext
        {
            public ImGearPDFTextEncoding TextEncoding;
            public bool isSelected;
            /// <summary>
            /// pageIndex and pageCount go to OpenConverted in the read paths and to tempDoc.A when
            /// non-PDF pages are converted.
            /// </summary>
            public int pageIndex;
            public int pageCount;
            public int rotation;
            public int dpi;
            /// <summary>
            /// psType and psLevel are read only by the final write calls of SavePage and
            /// SaveDocumentStream.
            /// </summary>
            public ImGearPSType psType;
            public ImGearPSLevel psLevel;
            public int width;
            public int height;
            public int colorDepth;
            public ImGearPDFSmoothFlags smoothFlags;
            /// <summary>
            /// sourcePath and overwrite are passed as the last two arguments of every OpenConverted
            /// call in this class.
            /// </summary>
            public string sourcePath;
            public bool overwrite;

            public PageLoadContext() : base()
            { }
        }
    }
}
