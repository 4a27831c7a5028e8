using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using App.Pdf;
using SaveContext = Palettes.BinaryStream; using WriteFlags = Palettes.Compression; using OpenFlags = App.Core.PageMode;
using Core;
using DigitalSignatures;
using ImageGear.Core;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.ToSVG;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Represents a stand-alone document in the PDF file format.
    /// </summary>
    public sealed class ImGearPDFDocument : ImGearDocument, ICloneable
    {
        private static volatile ImGearPDFAtom annotTags = null;
        internal static ImGearPDFDocument.ImGearAuthProc authCallback = null;
        internal static object authUserData = null;
        private bool isTitleSet = false;
        private PdfDocument nativeDocument;
        private int documentPageCount;
        private int pageOffset;
        private Form form;
        private IList<ImageGear.Formats.PDF.Signatures.Signature> itemList;
        private static readonly string[] docManagementNoInclude = new string[3]
        {
            ResourceStrings.PageLayout(),
            ResourceStrings.PageMode(),
            ResourceStrings.PageLabels()
        };

        internal PdfDocument GetNativeDocument()
        {
            return nativeDocument;
        }

        internal void SetNativeDocument(PdfDocument value)
        {
            nativeDocument = value;
        }

        internal int GetPageCount()
        {
            return documentPageCount;
        }

        internal void SetPageCount(int value)
        {
            documentPageCount = value;
        }

        internal int GetPageOffset()
        {
            return pageOffset;
        }

        internal void SetPageOffset(int value)
        {
            pageOffset = value;
        }

        /// <summary>Returns a ImGearPDFDocumentPageArray object.</summary>
        /// <returns>A ImGearPDFDocumentPageArray array.</returns>
        /// <restrictions> None.</restrictions>
        /// <required_ext> None.</required_ext>
        public override ImGearDocumentPageArray Pages
        {
            get
            {
                return m_Pages;
            }
        }

        /// <summary>Retrieves the count of Layers in a PDF document.</summary>
        /// <returns>The count of Layers in a PDF document.</returns>
        /// <restrictions> None.</restrictions>
        /// <required_ext> None.</required_ext>
        public int LayerCount
        {
            get
            {
                return GetNativeDocument().LayerCount;
            }
        }

        /// <summary>Gets the interactive form of the document, if it has one.</summary>
        public Form Form
        {
            get
            {
                return form;
            }
            private set
            {
                form = value;
            }
        }

        [ExcludeFromCodeCoverage]
        internal IList<ImageGear.Formats.PDF.Signatures.Signature> ItemList
        {
            get
            {
                return itemList;
            }
            private set
            {
                itemList = value;
            }
        }

        /// <summary>Gets the digital signatures of the document.</summary>
        public IList<ImageGear.Formats.PDF.Signatures.Signature> Signatures
        {
            get { return ItemList; }
        }

        /// <summary>Verifies the digital signatures of the document.</summary>
        public ImageGear.Formats.PDF.Signatures.SignatureVerificationResult VerifySignatures()
        {
            return (ImageGear.Formats.PDF.Signatures.SignatureVerificationResult)GetNativeDocument().VerifySignatures();
        }

        /// <summary>Gets the type of XFA content of the document.</summary>
        public ImGearPDFXFAContentTypes XFAContentType
        {
            get
            {
                return GetNativeDocument().XfaContentType;
            }
        }

        /// <summary>Initializes a new instance of the ImGearPDFDocument class with an empty document.</summary>
        /// <restrictions> None.</restrictions>
        /// <required_ext> None.</required_ext>
        public ImGearPDFDocument()
        {
            SetNativeDocument(PdfDocument.Create());
            GetNativeDocument().document = this;

            // create PDF metadata
            m_Metadata = new ImGearMetadataHead(ImGearMetadataFormats.ImgTPDF);
            m_Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.ImgTPDF, 13);
            ImGearMetadataNode metadata = ReadMetadataTree();
            if (metadata != null)
            {
                ((ImGearMetadataTree)m_Metadata.Child).Children.Add(metadata);
                // prepare to sync the metadata with PDF-specific tags
                PdfMetadataMapper pdfTags = new PdfMetadataMapper(this);
                pdfTags.SetMetadataValue(ResourceStrings.Producer(), ResourceStrings.Empty());
                SetDefaultTitle();
                // update PDF document's metadata
                pdfTags.ApplyMetadataMap();
            }

            m_Pages = new ImGearPDFDocumentPageArray();
            m_Pages.Document = this;
            if (Form.IsNativeFieldValid(GetNativeDocument()))
            {
                Form = new Form(this, false);
            }
            ItemList = new A.DocumentSignatureList(this);
        }

        /// <summary>
        /// Initializes a new instance of ImGearPDFDocument class from an opened native document.
        /// </summary>
        /// <param name="coreDoc">Native PDF document.</param>
        /// <param name="options">Flags for PDF document setting.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        internal ImGearPDFDocument(PdfDocument coreDoc, OpenFlags options)
        {
            SetNativeDocument(coreDoc);
            GetNativeDocument().document = this;

            //create PDF metadata

            m_Metadata = new ImGearMetadataHead(ImGearMetadataFormats.ImgTPDF);
            m_Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.ImgTPDF, 13);

            if ((options & OpenFlags.LoadMetadata) != 0)
            {
                ImGearMetadataNode metadata = ReadMetadataTree();
                if (metadata != null)
                {
                    ((ImGearMetadataTree)m_Metadata.Child).Children.Add(metadata);
                    // prepare to sync the metadata with PDF-specific tags
                    PdfMetadataMapper pdfTags = new PdfMetadataMapper(this);
                    // update PDF document's metadata
                    pdfTags.ApplyMetadataMap();
                }
            }

            m_Pages = new ImGearPDFDocumentPageArray();
            m_Pages.Document = this;
            if (Form.IsNativeFieldValid(GetNativeDocument()))
            {
                Form = new Form(this, false);
            }
            ItemList = new A.DocumentSignatureList(this);
        }

        private ImGearPDFDocument(PdfDocument pdfDoc, ImGearMetadataHead metadata, ImGearPDFDocumentPageArray pages)
        {
            SetNativeDocument(pdfDoc);
            m_Metadata = metadata;
            m_Pages = pages;
            m_Pages.Document = this;
            SetPageOffset(0);
            SetPageCount(pdfDoc.PageCount);
        }

        /// <summary>
        /// Releases the resources used by the ImGearPDFDocument class.
        /// </summary>
        /// 
        /// <param name="disposing">
        /// If set to true, it means that the Dispose is called by the programmer and
        /// all resources must be released. If set to false, it means the Dispose is called
        /// by the garbage collector, and only unmanaged resources must be released.
        /// </param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!base.Disposed)
                {
                    if (disposing)
                    {
                        if (m_Pages != null)
                        {
                            ((ImGearPDFDocumentPageArray)m_Pages).Dispose();
                        }
                        if (GetNativeDocument() != null)
                        {
                            GetNativeDocument().Dispose();
                        }
                    }
                    m_Pages = null;
                    SetNativeDocument(null);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>Returns the document's root dictionary.</summary>
        /// <returns>A ImGearPDFBasDict object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an appropriate ImGearErrorCodes value when error occurs.
        /// </exception>
        public ImGearPDFBasDict GetRoot()
        {
            return GetNativeDocument().Root();
        }

        /// <summary>Returns a ImGearPDFBookmark object.</summary>
        /// <returns>A ImGearPDFBookmark object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFBookmark GetBookmark()
        {
            return GetNativeDocument().Bookmark();
        }

        /// <summary>
        /// Retrieves information about the security for the current document.
        /// </summary>
        /// <returns> Returns a ImGearPDFSecurityData object; NULL is returned if 
        /// there are not any information about security.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFSecurityData GetSecurityData()
        {
            return GetNativeDocument().SecurityData();
        }

        /// <summary>Returns the new security handler name.</summary>
        /// <returns>A ImGearPDFAtom object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFAtom GetNewCryptHandler()
        {
            return GetNativeDocument().NewCryptHandler();
        }

        /// <summary>Returns a ImGearPDFSecurityData object.</summary>
        /// <returns>A ImGearPDFSecurityData object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFSecurityData GetNewSecurityData()
        {
            return GetNativeDocument().NewSecurityData();
        }

        /// <summary>Returns a ImGearPDFSecurityInfoFlags object.</summary>
        /// <returns>A ImGearPDFSecurityInfoFlags object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFSecurityInfoFlags GetNewSecurityInfo()
        {
            return GetNativeDocument().SecurityInfoFlags();
        }

        /// <summary>Sets the new security handler name.</summary>
        /// <param name="securityHandlerName">
        /// The new security handler name.
        /// </param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public void SetNewCryptHandler(ImGearPDFAtom securityHandlerName)
        {
            if (securityHandlerName != null)
            {
                GetNativeDocument().SetNewCryptHandler(securityHandlerName);
            }
            else
            {
                GetNativeDocument().SetNewCryptHandler(new ImGearPDFAtom());
            }
        }

        /// <summary>Sets the new security data.</summary>
        /// <param name="securityData">The new security data.</param>
        /// <restrictions>
        /// None.
        /// </restrictions>
        /// <required_ext>None.</required_ext>
        public void SetNewSecurityData(ImGearPDFSecurityData securityData)
        {
            GetNativeDocument().SetNewSecurityData(securityData);
        }

        /// <summary>Returns a ImGearPDFLayer object.</summary>
        /// <param name="index">The index of the layer in the document</param>
        /// <returns>A ImGearPDFLayer object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFLayer GetLayer(int index)
        {
            return GetNativeDocument().GetLayer(index);
        }

        /// <summary>Creates a new layer in a PDF document.</summary>
        /// <param name="name">Name of the new layer.</param>
        /// <returns>A ImGearPDFLayer object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        public ImGearPDFLayer CreateLayer(string name)
        {
            return GetNativeDocument().GetLayer(name);
        }

        /// <summary>Removes the layer from the document.</summary>
        /// <param name="layer">ImGearPDFLayer object to delete.</param>
        /// <restrictions> None.</restrictions>
        /// <required_ext> None.</required_ext>
        public void RemoveLayer(ImGearPDFLayer layer)
        {
            GetNativeDocument().RemoveLayer(layer);
        }

        /// <summary>
        /// Creates and registers in a PDF document a new optional-content 
        /// membership dictionary.
        /// </summary>
        /// <param name="layers">
        /// An array of ImGearPDFLayer objecs that are set in a PDF document.
        /// </param>
        /// <param name="visibilityPolicy">
        /// Visibility policy for the optional content membership dictionary.
        /// </param>
        /// <returns>A ImGearPDFDictionary object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an appropriate ImGearErrorCodes value when error occurs.
        /// </exception>
        public ImGearPDFDictionary CreateDictionary(
            ImGearPDFLayer[] layers, ImGearPDFOCMDVisPolicy visibilityPolicy)
        {
            return GetNativeDocument().CreateOcmd(layers, visibilityPolicy);
        }

        /// <summary>
        /// Creates a new ImGearPDFPage object, based on the passed rectangle and 
        /// inserts the new page number preceedingIndex in the ImGearPDFDocument.
        /// </summary>
        /// <param name="precedingIndex">
        /// Index of the page after which the preceding the new page(s) will be inserted.
        /// If precedingIndex = -2 then the new page will be added after last one.
        /// The negative value will trunked to zero.
        /// </param>
        /// <param name="mediaBox">
        /// Refers to a rectangle object that will be used to create a new page.
        /// </param>
        /// <returns>ImGearPDFPage object.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an appropriate ImGearErrorCodes value when error occurs.
        /// </exception>
        public ImGearPDFPage CreateNewPage(int precedingIndex, ImGearPDFFixedRect mediaBox)
        {
            return new ImGearPDFPage(this, precedingIndex, mediaBox);
        }

        /// <summary>Retrieves the value of a field from a document information dictionary.</summary>
        /// <param name="key">Key for the document information dictionary.</param>
        /// <returns>The value that was retrieved.</returns>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an appropriate ImGearErrorCodes value when error occurs.
        /// </exception>
        public string GetInfo(string key)
        {
            PdfMetadataMapper pdfTags = new PdfMetadataMapper(this);
            string returnVal = ResourceStrings.Empty();
            if (!pdfTags.TryGetMetadataValue(key, out returnVal))
            {
                returnVal = GetNativeDocument().GetInfo(key);
            }
            return returnVal;
        }

        /// <summary>Sets the value of a field in a document information dictionary.</summary>
        /// <param name="key">Key for the document information dictionary.</param>
        /// <param name="value">Value.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an error description when error occurs.
        /// </exception>
        public void SetInfo(string key, string value)
        {
            if (key == ResourceStrings.Title())
            {
                isTitleSet = true;
            }

            // set values to both document handles
            GetNativeDocument().SetInfo(key, value);
            PdfMetadataMapper pdfTags = new PdfMetadataMapper(this);
            pdfTags.SetMetadataValue(key, value);
        }

        /// <summary>
        /// InsertPages copies one or more pages from a source PDF document to the 
        /// current PDF document. If startPage is negative the exception will be throw.
        /// </summary>
        /// <param name="precedingIndex">Index of the page after which the 
        /// preceding the new page(s) will be inserted.
        /// If precedingIndex = -2 then the new page will be added after last one.
        /// The negative value will trunked to zero.</param>
        /// <param name="document">Source PDF document.</param>
        /// <param name="startPage">Index of the page to start from.</param>
        /// <param name="pageCount">Number of pages.
        /// If -3 all pages (startPage - document.pages.count) will inserted.</param>
        /// <param name="options">Source-specific options.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an error description when error occurs.
        /// </exception>
        public void InsertPages(int precedingIndex, ImGearPDFDocument document,
            int startPage, int pageCount, ImGearPDFInsertFlags options)
        {
            GetNativeDocument().InsertPages(precedingIndex, document.GetNativeDocument(), startPage, pageCount, (ushort)options);

            ImGearPDFDocumentPageArray thisPageArray = (ImGearPDFDocumentPageArray)Pages;
            // -3 means every page of the source from startPage on; e.g. a 5-page source with
            // startPage 1 and pageCount -3 adds 4 slots. Any other negative value makes the loop run
            // zero times.
            int numPages = pageCount == -3 ? document.Pages.Count - startPage : pageCount;
            // -2 appends after the last page; otherwise slots go right after precedingIndex, e.g.
            // precedingIndex 2 inserts at array index 3.
            int index = precedingIndex == -2 ? thisPageArray.Count : precedingIndex + 1;
            for (int i = 0; i < numPages; i++)
            {
                // add page only to array: both handles have been updated by CoreDocument
                thisPageArray.InsertPage(index + i, null);

                // increase page count on DIBs' handle to avoid handles resynchronization
                int count = GetPageCount();
                // The page count is raised one per inserted slot so it matches the native count
                // without a full resync of the handles.
                SetPageCount(++count);
            }
        }

        /// <summary>
        /// True for -3, for any value of zero or below, or for a range that starts at page 0 and
        /// covers the native page count exactly; such saves use the document as a whole.
        /// </summary>
        private bool IsWholeDocument(int value, int startPage)
        {
            return (value == -3 || (startPage == 0 && value == GetNativeDocument().PageCount)) || value <= 0;
        }

        /// <summary>Saves a PDF file to an existing stream.</summary>
        /// <param name='stream'>Stream object.</param>
        /// <param name="format">Type of file as defined by Image 
        /// FileFormats(ImGearSavingFormats enum).</param>
        /// <param name="startPageInStream">Start page number in stream.</param>
        /// <param name="startPage">Beginning page number.</param>
        /// <param name="pageCount">Number of pages.If -3 is specified then 
        /// all pages will be used.</param>
        /// <param name="saveMode">Specifies how the pages are saved per 
        /// ImGearSavingModes enum.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an error description when error occurs.
        /// </exception>
        public void Save(Stream stream, ImGearSavingFormats format, int startPageInStream,
            int startPage, int pageCount, ImGearSavingModes saveMode)
        {
            EnsureLayersProcessingPermissions();
            SaveToStream(stream, format, startPageInStream, startPage, pageCount, saveMode);
        }

        internal void SaveToStream(Stream stream, ImGearSavingFormats format, int startPageInStream,
            int startPage, int pageCount, ImGearSavingModes saveMode)
        {
            if (!stream.CanWrite)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, ResourceStrings.InvalidFileOpenModeForWrite(), 0, 0);
            }
            SaveStreamCore(stream, format, startPageInStream, startPage, pageCount, saveMode);
        }

        /// <summary>
        /// Writes the document, or a page range of it, to the stream as PDF or PostScript in one of
        /// the overwrite, append, insert or overlay modes.
        /// </summary>
        private void SaveStreamCore(Stream stream, ImGearSavingFormats format, int startPageInStream, int startPage, int pageCount, ImGearSavingModes saveMode)
        {
            // must be called the first always, so that "Generation Mode" can be
            // used even if no license is available for "Processing" operations
            ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF, ResourceStrings.SaveMethodBegins());
            bool isUseStreamStorage = true;
            using (SaveContext outputStream = SaveContext.OpenStream(stream))
            {
                IImGearFormat pdfFormat = ImGearFileFormats.Filters.Get(ImGearFormats.ImgFPDF);

                string calRGBProfileName = (string)
                    pdfFormat.Parameters.GetByName(ResourceStrings.ProfileID()).Value;
                ImGearPDFSaveFlags saveOptions = (ImGearPDFSaveFlags)
                    pdfFormat.Parameters.GetByName(ResourceStrings.Options()).Value;
                int saveImageQuality = (int)
                    pdfFormat.Parameters.GetByName(ResourceStrings.ImageQuality()).Value;
                int saveMaxComponents = (int)
                    pdfFormat.Parameters.GetByName(ResourceStrings.MaxImageComponents()).Value;
                    // Result Parameters for PS format
                ImGearPSType psPrinterType = ImGearPSType.POSTSCRIPT;
                ImGearPSLevel psPrinterLevel = ImGearPSLevel.LEVEL_1;
                ImGearPDFTextEncoding psEncoding = ImGearPDFTextEncoding.NONE;
                // These PostScript defaults apply whenever the PS filter is not registered; a
                // missing filter is swallowed below rather than failing the save.
                int jpegQuality = 255;
                int printerColors = 255;
                string imagingProfileName = ResourceStrings.Empty();
                bool isUseBinary = true;

                // set result params only if format PS is available
                // set default value for writing if params are wrong
                IImGearFormat psFormat = null;
                try
                {
                    psFormat = ImGearFileFormats.Filters.Get(ImGearFormats.ImgFPS);
                }
                catch (ImGearException)
                {
                }
                if (psFormat != null)
                {
                    psPrinterType = (ImGearPSType)
                        psFormat.Parameters.GetByName(ResourceStrings.PrinterType()).Value;
                    psPrinterLevel = (ImGearPSLevel)
                        psFormat.Parameters.GetByName(ResourceStrings.PrinterLevel()).Value;
                    // set value for PS saving
                    psEncoding = (ImGearPDFTextEncoding)
                        psFormat.Parameters.GetByName(ResourceStrings.Encoding()).Value;
                    jpegQuality = (int)
                        psFormat.Parameters.GetByName(ResourceStrings.JPEGQuality()).Value;
                    printerColors = (int)
                        psFormat.Parameters.GetByName(ResourceStrings.PrinterColors()).Value;
                    imagingProfileName = (string)
                        psFormat.Parameters.GetByName(ResourceStrings.PSProfileID()).Value;
                    isUseBinary = (bool)
                        psFormat.Parameters.GetByName(ResourceStrings.UseBinary()).Value;
                }

                // Encapsulated PostScript is one page, printed as EPS (the EPS types give it its bounding box)
                if (format == ImGearSavingFormats.EPS)
                {
                    pageCount = 1;
                    if (psPrinterType == ImGearPSType.POSTSCRIPT)
                        psPrinterType = ImGearPSType.EPS_NO_PREVIEW;
                }

                // define save-pages variables
                PdfDocument savedDocument = null;
                PdfDocument supportDocument = null;
                Corner savedPagesSide = Corner.Top;

                // Metadata is pushed into the native document before any page copy, so a support
                // document built from it below carries the current metadata.
                WriteMetadata(m_Metadata);

                if (saveMode == ImGearSavingModes.OVERWRITE)
                {
                    // Saving the whole document writes the native document in place; a partial
                    // range is first copied into a temporary document that takes this document's
                    // settings.
                    if (IsWholeDocument(pageCount, startPage))
                    {
                        savedDocument = GetNativeDocument();
                    }
                    else
                    {
                        supportDocument = PdfDocument.Create();
                        GetNativeDocument().CopySecurityTo(supportDocument);
                        supportDocument.InsertPages(-1, GetNativeDocument(), startPage, pageCount, 0);
                        savedDocument = supportDocument;
                    }
                }
                else
                {
                    // For non-overwrite modes the existing stream content is opened as the target
                    // so new pages merge into it; an unrecognized or empty stream falls back to a
                    // new blank document.
                    switch (ImGearPDF.DetectFormat(outputStream))
                    {
                        case ImGearMetadataFormats.ImgTPDF:
                            supportDocument = PdfDocument.OpenWithPassword(
                                outputStream, calRGBProfileName);
                            savedDocument = supportDocument;
                            break;
                        case ImGearMetadataFormats.ImgTPS:
                            supportDocument = PdfDocument.OpenConverted(
                                outputStream, jpegQuality, printerColors, imagingProfileName, isUseBinary);
                            savedDocument = supportDocument;
                            break;
                    }
                    if (savedDocument == null)
                    {
                        supportDocument = PdfDocument.Create();
                        this.GetNativeDocument().CopySecurityTo(supportDocument);
                        savedDocument = supportDocument;
                    }

                    // set start page and number of pages if whole file must be saved
                    if (this.IsWholeDocument(pageCount, startPage))
                    {
                        startPage = 0;
                        pageCount = this.GetNativeDocument().PageCount;
                    }

                    switch (saveMode)
                    {
                        case ImGearSavingModes.APPEND:
                            // Append ignores the caller's start page and always inserts after the
                            // last page of the target.
                            startPageInStream = -2;
                            savedDocument.InsertPages(startPageInStream, this.GetNativeDocument(), startPage, pageCount, 0);
                            savedPagesSide = Corner.Side;
                            break;
                        case ImGearSavingModes.INSERT:
                            savedDocument.InsertPages(startPageInStream, this.GetNativeDocument(), startPage, pageCount, 0);
                            savedPagesSide = Corner.Edge;
                            break;
                        case ImGearSavingModes.OVERLAY:
                            // Overlay passes true instead of insert flags, so these pages are
                            // merged onto the existing ones rather than inserted.
                            savedDocument.InsertPages(startPageInStream, this.GetNativeDocument(), startPage, pageCount, ImGearPDF.ToUINT16(true));
                            savedPagesSide = Corner.Center;
                            break;
                    }
                }
                // With an unknown format the target type is taken from the file extension; this
                // needs a FileStream, and any other stream type throws.
                if (format == ImGearSavingFormats.UNKNOWN)
                {
                    ImGearFormats imgTypeFile = ImGearFormats.None;
                    if (outputStream.BaseStream() is FileStream)
                    {
                        string fileName = ((FileStream)outputStream.BaseStream()).Name;
                        int extSeparator = fileName.LastIndexOf(ResourceStrings.ExtensionSeparator());
                        if (extSeparator >= 0 && extSeparator < fileName.Length - 1)
                        {
                            string fileExt = fileName.Substring(
                                extSeparator + 1, fileName.Length - extSeparator - 1).ToLower();

                            foreach (IImGearFormat filter in ImGearFileFormats.Filters)
                            {
                                string[] extensions = ((IImGearFormat)filter).DefaultExtension.ToLower().Split(new char[] { ';' });
                                foreach (string ext in extensions)
                                {
                                    // Matching uses EndsWith, so the first registered filter whose
                                    // extension ends with the file extension wins; e.g. "pdf"
                                    // matches "pdf".
                                    if (ext.EndsWith(fileExt))
                                    {
                                        imgTypeFile = ((IImGearFormat)filter).FormatId;
                                        break;
                                    }
                                }
                                if (imgTypeFile != ImGearFormats.None)
                                {
                                    break;
                                }
                            }
                            if (imgTypeFile == ImGearFormats.ImgFPS)
                            {
                                format = ImGearSavingFormats.PS;
                            }
                            else if (imgTypeFile == ImGearFormats.ImgFPDF)
                            {
                                format = ImGearSavingFormats.PDF;
                            }
                            else
                            {
                                ImGearException.ThrowError(
                                    ImGearErrorCodes.E_FILE_FORMAT_NOT_SUPPORTED,
                                    ResourceStrings.UnknownSaveFormatExtension() + fileExt
                                    + ResourceStrings.ExtensionSeparator());
                            }
                        }
                    }
                    else
                    {
                        ImGearException.ThrowError(
                            ImGearErrorCodes.E_FILE_FORMAT_NOT_SUPPORTED,
                            ResourceStrings.UnknownSaveFormatNotFile());
                    }
                }
                // A writable base stream is written in place; otherwise the stream is closed and
                // the native library reopens the file by name, so the stream must be a FileStream
                // here.
                if (outputStream.BaseStream().CanWrite)
                {
                    outputStream.Flush();
                    // The numeric values are accepted as aliases of the PDF and PostScript formats
                    // in both branches.
                    if (format == ImGearSavingFormats.PDF ||
                        (int)format == 65549)
                    {
                        savedDocument.SaveToStream(saveOptions, saveImageQuality, saveMaxComponents, outputStream);
                    }
                    else if (format == ImGearSavingFormats.PS || format == ImGearSavingFormats.EPS ||
                        (int)format == 65551)
                    {
                        savedDocument.ExportPostScript(psPrinterType, psPrinterLevel, psEncoding, outputStream);
                    }
                    else
                    {
                        throw new Exception(ResourceStrings.InvalidSaveFormat());
                    }
                }
                else
                {
                    string fileName = ((FileStream)outputStream.BaseStream()).Name;
                    outputStream.Dispose();
                    stream.Close();
                    // Once the stream has been closed it must not be ended, disposed or flushed
                    // again below.
                    isUseStreamStorage = false;
                    if (format == ImGearSavingFormats.PDF ||
                        (int)format == 65549)
                    {
                        savedDocument.SaveToFile(savedPagesSide, saveOptions, saveImageQuality, saveMaxComponents, fileName);
                    }
                    else if (format == ImGearSavingFormats.PS || format == ImGearSavingFormats.EPS ||
                        (int)format == 65551)
                    {
                        savedDocument.ExportPostScript(psPrinterType, psPrinterLevel, psEncoding, fileName);
                    }
                    else
                    {
                        throw new Exception(ResourceStrings.InvalidSaveFormat());
                    }
                }

                // The temporary document exists only for partial, append, insert and overlay saves
                // and is released before the context is closed.
                if (supportDocument != null)
                {
                    supportDocument.Dispose();
                }

                if (isUseStreamStorage)
                {
                    outputStream.Flush();
                    outputStream.Dispose();
                }
            }

            // Metadata is rebuilt from the native XMP text after saving so the managed tree
            // reflects what was written.
            RefreshMetadata();
            if (isUseStreamStorage)
            {
                stream.Flush();
            }
        }

        private void Save(Stream stream)
        {
            this.Save(stream, new ImGearCompressOptions());
        }

        private void Save(Stream stream, ImGearCompressOptions options)
        {
            ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF, ResourceStrings.SaveMethodBegins());
            using (SaveContext outputStream = SaveContext.OpenStream(stream))
            {
                // Result Parameters for PDF format
                IImGearFormat format = ImGearFileFormats.Filters.Get(ImGearFormats.ImgFPDF);

                ImGearPDFSaveFlags saveOptions = (ImGearPDFSaveFlags)format.Parameters.GetByName(ResourceStrings.Options()).Value;
                int saveImageQuality = (int)format.Parameters.GetByName(ResourceStrings.ImageQuality()).Value;
                int saveMaxComponents = (int)format.Parameters.GetByName(ResourceStrings.MaxImageComponents()).Value;

                // The native modified flag is read before WriteMetadata runs, since writing
                // metadata may itself change it.
                bool isFirstInitialisation = GetNativeDocument().IsModified();
                WriteMetadata(m_Metadata);
                if (outputStream.BaseStream().CanWrite)
                {
                    outputStream.Flush();
                    GetNativeDocument().SaveCompressedToStream(saveOptions, saveImageQuality, saveMaxComponents, outputStream, options, isFirstInitialisation);
                    outputStream.Flush();
                    outputStream.Dispose();
                    RefreshMetadata();
                    stream.Flush();
                }
                else
                {
                    string fileName = ((FileStream)outputStream.BaseStream()).Name;
                    outputStream.Dispose();
                    stream.Close();
                    GetNativeDocument().SaveCompressedToFile(Corner.Top, saveOptions, saveImageQuality, saveMaxComponents, fileName, options, isFirstInitialisation);
                    RefreshMetadata();
                }
            }
        }

        /// <summary>
        /// Runs a license check on every page only when the license demands per-page checks;
        /// otherwise returns at once.
        /// </summary>
        private void EnsureLayersProcessingPermissions()
        {
            if (!ImGearLicense.IsLicensed())
            {
                return;
            }

            PdfPageRenderer cb = new PdfPageRenderer();
            for (int i = 0; i < Pages.Count; i++)
            {
                ImGearLicense.RequireLicensedOperation<ImGearPDFPage>(Pages[i] as ImGearPDFPage, cb);
            }
        }

        /// <summary>Saves a PDF file to a disk file.</summary>
        /// <param name='fileName'>File name as string.</param>
        /// <param name="format">Type of file as defined by Image 
        /// FileFormats(ImGearSavingFormats enum).</param>
        /// <param name="startPageInFile">Start page number in file.</param>
        /// <param name="startPage">Beginning page number.</param>
        /// <param name="pageCount">Number of pages.If -3 is specified then 
        /// all pages will be used.</param>
        /// <param name="saveMode">Specifies how the pages are saved per 
        /// ImGearSavingModes enum.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext>None.</required_ext>
        /// <exception cref="ImageGear.Core.ImGearException">
        /// Thrown with an error description when error occurs.
        /// </exception>
        public void Save(string fileName, ImGearSavingFormats format, int startPageInFile,
            int startPage, int pageCount, ImGearSavingModes saveMode)
        {
            EnsureLayersProcessingPermissions();
            SaveToFile(fileName, format, startPageInFile, startPage, pageCount, saveMode);
        }

        internal void SaveToFile(string fileName, ImGearSavingFormats format, int startPageInFile,
            int startPage, int pageCount, ImGearSavingModes saveMode)
        {
            // When the target is the file the document was opened from, it is opened read-only,
            // which sends the save down the write-by-name path instead of writing through this
            // stream.
            if (GetNativeDocument().IsSame(fileName))
            {
                using (Stream theStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    SaveStreamCore(theStream, format, startPageInFile, startPage, pageCount, saveMode);
                }
            }
            else
            {
                // OpenOrCreate does not truncate, so existing file content stays readable for
                // append, insert and overlay detection.
                using (Stream theStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    SaveStreamCore(theStream, format, startPageInFile, startPage, pageCount, saveMode);
                    theStream.Close();
                }
            }
        }

        /// <summary>
        /// This function issue permission request and checks if request is valid.
        /// If reqisuting access rights fails then you need to repeat the request with
        /// stronger password. This methods is for compatibility this. This method 
        /// calls methid PermRequestPrivate.
        /// </summary>
        /// <param name="targetObject">Type of object for PDF definition
        /// (ImGearPDFPermReqObj enum)</param>
        /// <param name="targetOperation">Operation to be performed for PDF 
        /// definition (ImGearPDFPermReqOpr enum)</param>
        /// <param name="password">User or owner password.</param>
        /// <returns>Status of request (ImGearPDFPermReqStatus enum)</returns>
        /// <restrictions>Encryption password must by in ASCII encoding.
        /// </restrictions>
        /// <required_ext> None.</required_ext>
        public ImGearPDFPermReqStatus PermRequest(
            ImGearPDFPermReqObj targetObject,
            ImGearPDFPermReqOpr targetOperation,
            string password)
        {
            return GetNativeDocument().PermRequest(targetObject, targetOperation, password);
        }

        /// <summary>
        /// Adds authorization callback function to get password from application.
        /// For each document there may be only one callback, doesn't matter
        /// which one (udsr or owner password requested).
        /// </summary>
        /// <param name='authorizationCallback'>Authorizationcallback function delegate.</param>
        /// <param name="userData">User-specific data which added to authorization 
        /// callback function as parameter.</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext> None.</required_ext>
        public static void RegisterAuthProc(ImGearPDFDocument.ImGearAuthProc authorizationCallback, object userData)
        {
            // The callback and user data are static, so one registration serves every document and
            // replaces any earlier one.
            authCallback = authorizationCallback;
            authUserData = userData;
        }

        /// <summary>Prints all or only specified pages in the document to a printer.</summary>
        /// <param name='printOptions'>Printing options</param>
        /// <restrictions>None.</restrictions>
        /// <required_ext> None.</required_ext>
        public void Print(ImGearPDFPrintOptions printOptions)
        {
            // Page numbers are shifted to native numbering just for the call and restored in
            // finally, so the caller's options come back unchanged even if printing throws.
            try
            {
                printOptions.StartPage += GetPageOffset();
                printOptions.EndPage += GetPageOffset();

                GetNativeDocument().Print(printOptions);
            }
            finally
            {
                printOptions.StartPage -= GetPageOffset();
                printOptions.EndPage -= GetPageOffset();
            }
        }

        /// <summary>The ExtractText extracts all text from all or only specified pages 
        /// in the PDF document to the stream' output ASCII file.
        /// If startPageNumber is negative the exception will be throw.
        /// </summary>
        /// <param name="startPageNumber">The index of first page to be extracted.</param>
        /// <param name="pageCount">The count of pages to be extracted
        /// after startPageNumber.</param>
        /// <param name="options">It is used to control text extraction. To specify 
        /// options, you should initialize it with 
        /// either ImGearPDFFoCorneR.RIGHTTOLEFT_ and/or 
        /// ImGearPDFFoCorneR.BOTTOMTOTOP_ options, see ImGearPDFWordFinder.Acquire.
        /// Options influence a positioning of extracted text data. If TOPTOBOTTOM 
        /// option is only set, that is the same as zero value, text data will be extracted
        /// from up to bottom and left to right header default. This notion of left and right,
        /// up and bottom should consider a text direction setting, if it is irrelevant
        /// to media box orientation. Text direction shows what kind text should
        /// be extracted horizontally. The direction can be obtained from property 
        /// TextDirection. Also, ImGearPDFContextFlags.AUTOREVERSING_TEXT must be 
        /// set to take text directionn into closing.</param>
        /// <param name="outputStream">Stream where to output the extracted text in ASCII
        /// format.</param>
        /// <restrictions>Use TextDirection property to get text direction not only on 
        /// one page, but for all page could be. If the ImGearPDFContextFlags.AUTOREVERSING_TEXT
        /// option has not been set, the function will consider the text direction as normal.
        /// The extraction text will be done properly if all non-ASCII symbols hamve well 
        /// character maps in theirs fonts. Non-ASCII symbols for that there are not character
        /// maps will lead to miss data in output file.</restrictions>
        /// <required_ext> None.</required_ext>
        public void ExtractText(
            int startPageNumber,
            int pageCount,
            ImGearPDFContextFlags options,
            Stream outputStream)
        {
            SaveContext writer = SaveContext.OpenStream(outputStream);

            ImGearPDFWordFinder wordFinder = null;
            ImGearPDFWord pdfWord = null;
            ImGearPDFStyle pdfStyle = null;

            int page = 0;
            int CharOffset = 0;
            int wordCount = 0;
            byte[] newLine = Encoding.ASCII.GetBytes(Environment.NewLine);

            // The range is checked against the managed page array before the offset is added;
            // pageCount is only clipped later to the native page count.
            if (startPageNumber < 0 || startPageNumber >= Pages.Count)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM);
            }

            startPageNumber += GetPageOffset();
            try
            {
                wordFinder = new ImGearPDFWordFinder(
                    this, ImGearPDFWordFinderVersion.IMG_WORD_FINDER_VER2, options);

                // The loop ends at the smaller of start plus count and the native page count, so
                // an oversized or -3 count stops at the last page and a non-positive count
                // extracts nothing.
                for (page = startPageNumber;
                     page < System.Math.Min(startPageNumber + pageCount, this.GetNativeDocument().PageCount);
                     page++)
                {
                    int CharCount = 0;
                    int topRightX = 0;
                    int topLeftX = 0;
                    int lineTopLineY = 0;
                    int prevLineBottomY = 0;
                    int lineBottomLineY = 0;
                    int unsignedBottomLeftCoord = 0;
                    int prevUnsignedBottomRightCoord = 0;

                    wordCount = wordFinder.AcquireWordList(page);

                    for (int i = 0; i < wordCount; i++)
                    {
                        pdfWord = wordFinder.GetWord(options, i);
                        CharOffset = pdfWord.CharOffset;
                        string token = pdfWord.String;

                        ImGearPDFFixedQuad quad = pdfWord.GetQuad(0);

                        // Get style for the first char of the word
                        short[] index = new short[1];
                        // The word's style transitions are queried from a starting index of 1, and
                        // the first returned transition chooses the style used for spacing.
                        pdfWord.GetStyleTransition(index, /* start_char_index */ 1);
                        pdfStyle = pdfWord.GetCharStyle(wordFinder, index[0]);

                        int fontSize = pdfStyle.FontSize;

                        topRightX = quad.BottomRight.V;
                        // The word box is trimmed evenly to the font size to estimate its text
                        // line; e.g. top 120, bottom 100, font 12 gives a line from 104 to 116.
                        lineTopLineY = quad.TopRight.V - ((quad.TopRight.V - quad.BottomRight.V) - fontSize) / 2;
                        lineBottomLineY = quad.BottomRight.V + ((quad.TopRight.V - quad.BottomRight.V) - fontSize) / 2;

                        short signedBRX = ImGearPDF.FixedRoundToShort(quad.BottomRight.H);
                        unsignedBottomLeftCoord = ImGearPDF.FixedRoundToShort(quad.BottomLeft.H);

                        // topLeftX is zero only for the first word on a page; every page after the
                        // first starts on a new line.
                        if (topLeftX == 0)
                        {
                            if (page != startPageNumber)
                            {
                                CharCount = CharOffset + pdfWord.Length;

                                // start the first word in page
                                writer.Write(newLine, 0, newLine.Length);
                            }
                            else
                            {
                                CharCount = CharOffset + token.Length;
                            }
                        }
                        else if (lineTopLineY < prevLineBottomY)
                        {
                            // if the upper line of the second word is below the bottom line of the first word,
                            // then the second word should be on a line below => start the word from the new line

                            if (options == ImGearPDFContextFlags.XY_ORDER)
                            {
                                writer.Write(newLine, 0, newLine.Length);
                            }
                            else
                            {
                                writer.WriteByte((byte)' ');
                                CharCount += token.Length;
                            }
                        }
                        else
                        {
                            // On the same line a gap from the previous word's right edge writes a
                            // space, and an overlap writes a line break only in XY order mode.
                            if (unsignedBottomLeftCoord > prevUnsignedBottomRightCoord)
                            {
                                writer.WriteByte((byte)' ');
                            }
                            else if (unsignedBottomLeftCoord < prevUnsignedBottomRightCoord)
                            {
                                if (options == ImGearPDFContextFlags.XY_ORDER)
                                {
                                    writer.Write(newLine, 0, newLine.Length);
                                }
                                else
                                {
                                    writer.WriteByte((byte)' ');
                                }
                            }
                            CharCount += pdfWord.Length;
                        }
                        topLeftX = topRightX;
                        prevLineBottomY = lineBottomLineY;
                        prevUnsignedBottomRightCoord = signedBRX;

                        // Code page 0 is the default encoding of the system, so the output bytes
                        // depend on the platform.
                        Encoding destEnc = Encoding.GetEncoding(0);
                        byte[] bytes = destEnc.GetBytes(token);
                        writer.Write(bytes, 0, bytes.Length);

                        pdfStyle.Dispose();
                        pdfWord.Dispose();
                    }

                    wordFinder.ReleaseWordList(page);
                }

                // The output is rewound to its start so the caller can read the text straight
                // away.
                writer.Seek(0, WriteFlags.Begin);
                return;
            }
            catch (ImGearException E)
            {
                // On a failure the current word, style and page word list are released before the
                // error is thrown again; the word finder itself is disposed in finally.
                if (pdfStyle != null)
                {
                    pdfStyle.Dispose();
                }
                if (pdfWord != null)
                {
                    pdfWord.Dispose();
                }
                if (wordFinder != null)
                {
                    wordFinder.ReleaseWordList(page);
                }
                ImGearException.ThrowError(E.ErrorCode, E.Message);
                return;
            }
            finally
            {
                if (wordFinder != null)
                {
                    wordFinder.Dispose();
                }
            }
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// This method creates another document that contains the same data as this one
        /// and has the same metadata.
        /// </summary>
        /// <returns>PDF document clone.</returns>
        public override ImGearDocument Clone()
        {
            PdfDocument pdfDoc = PdfDocument.Create();
            // Only pages from the range tracked by GetPageCount are copied, starting at native
            // page 0.
            pdfDoc.InsertPages(-1, GetNativeDocument(), 0, GetPageCount(), 0);
            ImGearMetadataHead clonedMetadata = (ImGearMetadataHead)(Metadata == null ? null : ((ImGearMetadataNode)Metadata).Clone());
            ImGearPDFDocumentPageArray clonedPages = new ImGearPDFDocumentPageArray();
            for (int PageNum = 0; PageNum < GetPageCount(); PageNum++)
            {
                // add page only to array: both handles have been updated by CoreDocument
                clonedPages.AddPage(null);
            }

            ImGearPDFDocument clonedDocument = new ImGearPDFDocument(pdfDoc, clonedMetadata, clonedPages);
            for (int i = 0; i < clonedDocument.Pages.Count; i++)
            {
                // Requires each source page to have a DIB, since DIB.Clone is called on every
                // page.
                clonedDocument.Pages[i].AttachDIB(Pages[i].DIB.Clone());
            }

            return clonedDocument;
        }

        /// <summary>
        /// Method creates form if current document does not contain it.
        /// </summary>
        public void CreateForm()
        {
            if (Form == null)
            {
                Form = new Form(this, true);
            }
        }

        /// <summary>
        /// Method removes Acroform from document if it exists.
        /// </summary>
        public void RemoveForm()
        {
            if (Form != null)
            {
                GetNativeDocument().DeleteAcroForm();
                Form.Dispose();
                Form = null;
            }
        }

        internal void ResetPageRange()
        {
            // update core document handles
            if (this.GetPageOffset() != 0 || this.GetPageOffset() + this.GetPageCount() != this.GetNativeDocument().PageCount)
            {
                PdfDocument updPDFDoc = PdfDocument.Create();
                updPDFDoc.InsertPages(-1, this.GetNativeDocument(), 0, this.GetPageCount(), 0);
                this.SetNativeDocument(updPDFDoc);
                this.SetPageOffset(0);
            }
        }

        internal void SetMetadataHead(ImGearMetadataHead metadata)
        {
            m_Metadata = metadata;
            WriteMetadata(m_Metadata);
        }

        /// <summary>
        /// Rebuilds the managed metadata tree from the native XMP text; an empty result leaves an
        /// empty tree.
        /// </summary>
        internal void RefreshMetadata()
        {
            // create PDF metadata

            m_Metadata = new ImGearMetadataHead(ImGearMetadataFormats.ImgTPDF);
            m_Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.ImgTPDF, 13);
            ImGearMetadataNode metadata = ReadMetadataFromText();
            if (metadata != null)
            {
                ((ImGearMetadataTree)m_Metadata.Child).Children.Add(metadata);
                // prepare to sync the metadata with PDF-specific tags
                PdfMetadataMapper pdfTags = new PdfMetadataMapper(this);
                // update PDF document's metadata
                pdfTags.ApplyMetadataMap();
            }
        }

        /// <summary>
        /// Unless the title was set through SetInfo, the title becomes the product name of the
        /// running assembly; this throws if that assembly has no product attribute.
        /// </summary>
        private void SetDefaultTitle()
        {
            // if user didn't set the document title
            if (!isTitleSet)
            {
                // set product name as title
                string prodName = (System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]
                    as System.Reflection.AssemblyProductAttribute).Product;
                SetInfo(ResourceStrings.Title(), prodName);
            }

        }

        internal ImGearMetadataNode ReadMetadataTree()
        {
            // The shared atom is created lazily; a race only builds a second equal atom, and
            // volatile ensures other threads see a fully built one.
            if (annotTags == null)
            {
                annotTags = new ImGearPDFAtom(ResourceStrings.Root());
            }
            ImGearMetadataTree mdata = null;

            using (ImGearPDFBasDict root = GetRoot())
            {
                ImGearPDFBasStream xmlcontent = null;
                if (root.Known(annotTags))
                {
                    xmlcontent = root.Get(annotTags) as ImGearPDFBasStream;
                }
                if (xmlcontent != null)
                {
                    using (System.IO.Stream stream = new System.IO.MemoryStream(xmlcontent.Value, false))
                    {
                        if (stream.Length > 0)
                        {
                            mdata = global::App.ByteConversion.XmpCodec.ReadMetadata(stream);
                            if (mdata != null)
                            {
                                mdata.Format = ImGearMetadataFormats.ImgTPDF;
                                mdata.Tag = 14;
                            }
                        }
                    }
                    xmlcontent.Dispose();
                }
            }
            // Runs even when no metadata was parsed, so the removal routine must accept null.
            RemoveExcludedMetadata(mdata, false);

            return mdata;
        }

        internal ImGearMetadataNode ReadMetadataFromText()
        {
            ImGearMetadataTree mdata = null;
            // GetBytes never returns null, so the null test is always true; an empty XMP string
            // still gives no tree because of the length test.
            byte[] docMd = Encoding.UTF8.GetBytes(GetNativeDocument().XapMetadata());
            if (docMd != null)
            {
                using (System.IO.Stream stream = new System.IO.MemoryStream(docMd, false))
                {
                    if (stream.Length > 0)
                    {
                        mdata = global::App.ByteConversion.XmpCodec.ReadMetadata(stream);
                        if (mdata != null)
                        {
                            mdata.Format = ImGearMetadataFormats.ImgTPDF;
                            mdata.Tag = 14;
                        }
                    }
                }
            }

            return mdata;
        }

        private static bool IsExcludedKey(string docManagerKey)
        {
            foreach (string key in ImGearPDFDocument.docManagementNoInclude)
            {
                if (key.Equals(docManagerKey))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the tree; the OutputIntents value drops the output-intent ID key only under a tree
        /// whose name is page layout, page mode or page labels.
        /// </summary>
        private void RemoveExcludedMetadata(ImGearMetadataNode metadata, bool getExcluded)
        {
            // we will not include document's management catalog
            // removes e.g. accelerated reader preferences, if the value is true
            if (metadata is ImGearMetadataLeaf)
            {
                ImGearMetadataLeaf attribute = (ImGearMetadataLeaf)metadata;
                if (attribute.NativeType is ImGearNativeDataTypes
                    && (ImGearNativeDataTypes)attribute.NativeType == ImGearNativeDataTypes.IMG_NDT_STRING
                    && attribute.Data is String
                    && getExcluded
                    && ResourceStrings.OutputIntents().Equals(metadata.Name))
                {
                    string excludeValue = (string)attribute.Data;
                    excludeValue = excludeValue.Replace(ResourceStrings.OutputIntentIDKey(), string.Empty);
                    attribute.Data = excludeValue;
                }
            }
            else if (metadata is ImGearMetadataHead)
            {
                this.RemoveExcludedMetadata(((ImGearMetadataHead)metadata).Child, false);
            }
            else if (metadata is ImGearMetadataTree)
            {
                // The exclusion flag applies only to direct children of a matching tree;
                // grandchildren are walked with the flag cleared by the next tree level.
                bool check = ImGearPDFDocument.IsExcludedKey(metadata.Name);
                foreach (ImGearMetadataNode node in ((ImGearMetadataTree)metadata).Children)
                {
                    this.RemoveExcludedMetadata(node, check);
                }
            }
        }

        private bool IsAssemblyAllowed()
        {
            // No pending security data means no restriction, so metadata may always be written for
            // documents that are not encrypted.
            ImGearPDFSecurityData sd = GetNewSecurityData();
            bool allow = false;
            if (sd == null)
            {
                allow = true;
            }
            else if ((sd.Perms & ImGearPDFSecurityInfoFlags.IS_ALLOWED_ASSEMBLE) > 0)
            {
                allow = true;
            }
            return allow;
        }

        private void WriteMetadata(ImGearMetadataHead metadata)
        {
            if (!IsAssemblyAllowed())
            {
                // Metadata dictionary has to be updated only if document assembly is allowed.
                return;
            }

            // This method prepare metadata to be added to PDF document.
            SetDefaultTitle();

            ImGearMetadataTree mdata = null;

            // check metadata container tree type
            if (metadata != null)
            {
                mdata = metadata.Child as ImGearMetadataTree;
            }

            // last case, save stream as has come or parse new from metadata chain
            if (mdata != null && mdata.Children != null && mdata.Children.Count > 0)
            {
                mdata = ((ImGearMetadataTree)mdata.Children[0]);
            }

            byte[] outbuffer = new byte[0];
            // format XML as string

            if (mdata != null)
            {
                outbuffer = global::App.ByteConversion.XmpCodec.ToXmlBytes(mdata);
            }

            // A null metadata head writes an empty XMP string to the native document.
            string outString = Encoding.UTF8.GetString(outbuffer);
            GetNativeDocument().SetXapMetadata(outString);
        }

        /// <summary>
        /// Removes XFA from the document.
        /// </summary>
        public void RemoveXFA()
        {
            GetNativeDocument().RemoveXfa();
        }

        internal override bool SaveDocumentOptimization(SaveContext stream, int startPage, int pageCount, int format, ImGearSaveOptions saveOptions)
        {
            // only PDF pages can be exported as SVG
            if (format != 49 || Pages.Count <= 0 ||
               !(Pages[0] is ImGearPDFPage))
            {
                return false;
            }

            try
            {
                // single page svg file
                if (Pages.Count == 1)
                {
                    // get output page
                    SvgPageExporter outputPage = new SvgPageExporter();
                    // get options
                    SvgExportOptions cvtOptions = new SvgExportOptions();
                    ImGearFormatParameters parameters = ImGearFileFormats.Filters.Get(ImGearFormats.ImgFPDF).Parameters;
                    // background
                    cvtOptions.SetBackground((ImGearRGBQuad)parameters.GetByName(ResourceStrings.Background()).Value);
                    // resolution
                    cvtOptions.SetResolution((int)parameters.GetByName(ResourceStrings.SVGResolution()).Value);
                    // annot features
                    cvtOptions.SetAnnotationFeatures((ImGearPDFToSVGAnnotationFeatures)parameters.GetByName(ResourceStrings.SVGAnnotationFeatures()).Value);
                    // acroform features
                    cvtOptions.SetAcroFormFeatures((ImGearPDFToSVGAcroformFeatures)parameters.GetByName(ResourceStrings.SVGAcroformFeatures()).Value);

                    // call page conversion
                    outputPage.Export(Pages[0] as ImGearPDFPage, stream.BaseStream(), cvtOptions);
                    return true;
                }

                /*** 
                 * multi-page svg
                 * we add all pages to the one main page as objects with id: Page_N
                 * each page may have various sizes, so I decide to keep sizes ratio and set up the same
                 * height for all pages. If I want to lower or increese filesize I have only to adjust height,
                 * that will lead to appropriate width adjusting
                 **/

                XmlDocument mainDocument = null;
                // variables to hold final document's width and height
                double totalHeight = 0;
                double totalWidth = 0;

                for (int i = 0; i < Pages.Count; i++)
                {
                    SvgPageExporter cvtPage = new SvgPageExporter();
                    // save data to index
                    cvtPage.documentIndex = i;

                    // get options
                    SvgExportOptions cvtOptions = new SvgExportOptions();
                    ImGearFormatParameters parameters = ImGearFileFormats.Filters.Get(ImGearFormats.ImgFPDF).Parameters;
                    // background
                    cvtOptions.SetBackground((ImGearRGBQuad)parameters.GetByName(ResourceStrings.Background()).Value);
                    // resolution
                    cvtOptions.SetResolution((int)parameters.GetByName(ResourceStrings.SVGResolution()).Value);
                    // annot features
                    cvtOptions.SetAnnotationFeatures((ImGearPDFToSVGAnnotationFeatures)parameters.GetByName(ResourceStrings.SVGAnnotationFeatures()).Value);
                    // acroform features
                    cvtOptions.SetAcroFormFeatures((ImGearPDFToSVGAcroformFeatures)parameters.GetByName(ResourceStrings.SVGAcroformFeatures()).Value);

                    XmlDocument svgPageXml = new XmlDocument();
                    // A null resolver stops external entities and DTDs from being fetched while
                    // each page SVG is loaded.
                    svgPageXml.XmlResolver = null;
                    using (Stream svgPageStream = new MemoryStream())
                    {
                        cvtPage.Export(Pages[i] as ImGearPDFPage, svgPageStream, cvtOptions);
                        svgPageStream.Seek(0, SeekOrigin.Begin);
                        // load document
                        svgPageXml.Load(svgPageStream);
                    }

                    /*
                     * the first document will be the main
                     * I'll move page objects out one document to the other
                     * each page will be an object of main document
                     * I have to add page numbers, otherwise everything will be
                     * one big object, it would be unreadable
                     * after that I have to change the height of the new object (page)
                     * and the whole height as well. Height per page will be the same, so
                     * easy and readable pdf is on the way...
                     * */

                    if (mainDocument == null)
                    {
                        mainDocument = svgPageXml;

                        // point to document element -> <svg>
                        XmlElement docElement = mainDocument.DocumentElement;
                        XmlNodeList allChildren = docElement.ChildNodes;

                        // crate group per page
                        XmlElement groupElement = mainDocument.CreateElement(ResourceStrings.SVGPage(), mainDocument.DocumentElement.NamespaceURI);
                        groupElement.SetAttribute(ResourceStrings.SVGID(), String.Format(ResourceStrings.SVGPageValue(), i));
                        // Width and height are parsed with the current culture, as is the ToString
                        // output below, so both must use the same decimal separator.
                        double svgPageHeight = System.Double.Parse(docElement.Attributes[ResourceStrings.SVGHeight()].Value);
                        double svgPageWidth = System.Double.Parse(docElement.Attributes[ResourceStrings.SVGWidth()].Value);
                        groupElement.SetAttribute(ResourceStrings.SVGWidth(), svgPageWidth.ToString());
                        groupElement.SetAttribute(ResourceStrings.SVGHeight(), svgPageHeight.ToString());

                        // calculate total width, height of the document
                        totalWidth = System.Math.Max(totalWidth, svgPageWidth);
                        totalHeight += svgPageHeight;

                        // add page to group element
                        while (allChildren.Count > 0)
                        {
                            // when InsertAfter or similar is called this child will b epopped up from child list
                            groupElement.AppendChild(allChildren[0]);
                        }

                        // add group to main doc
                        docElement.AppendChild(groupElement);
                    }
                    else
                    {
                        // import new children from document to main doc
                        XmlElement docElement = mainDocument.DocumentElement;
                        XmlNodeList allChildren = svgPageXml.DocumentElement.ChildNodes;

                        // crate group per page
                        XmlElement groupElement = mainDocument.CreateElement(ResourceStrings.SVGPage(), mainDocument.DocumentElement.NamespaceURI);
                        groupElement.SetAttribute(ResourceStrings.SVGID(), String.Format(ResourceStrings.SVGPageValue(), i));

                        double svgPageHeight = System.Double.Parse(svgPageXml.DocumentElement.Attributes[ResourceStrings.SVGHeight()].Value);
                        double svgPageWidth = System.Double.Parse(svgPageXml.DocumentElement.Attributes[ResourceStrings.SVGWidth()].Value);

                        groupElement.SetAttribute(ResourceStrings.SVGWidth(), svgPageWidth.ToString());
                        groupElement.SetAttribute(ResourceStrings.SVGHeight(), svgPageHeight.ToString());

                        // move the page below the pages added so far
                        groupElement.SetAttribute(ResourceStrings.SVGTransform(), String.Format(ResourceStrings.SVGHeightFormat(), totalHeight));

                        // calculate total width, height of the document
                        totalWidth = System.Math.Max(totalWidth, svgPageWidth);
                        totalHeight += svgPageHeight;

                        // add page to group element
                        for (int cc = 0; cc < allChildren.Count; cc++)
                        {
                            // import node from another document -> result will be GetAttributes("id") = page_99
                            XmlNode node = docElement.OwnerDocument.ImportNode(allChildren[cc], true);
                            groupElement.AppendChild(node);
                        }

                        // add group to main doc
                        docElement.AppendChild(groupElement);
                    }
                }
                // set main doc new size
                mainDocument.DocumentElement.SetAttribute(ResourceStrings.SVGWidth(), totalWidth.ToString());
                mainDocument.DocumentElement.SetAttribute(ResourceStrings.SVGHeight(), totalHeight.ToString());

                mainDocument.Save(stream.BaseStream());
            }
            catch (ImGearException)
            {
                // Errors already of the toolkit's type pass through unchanged; all others are
                // wrapped as internal save errors.
                throw;
            }
            catch (Exception E)
            {
                ImGearException.ThrowErrorWithInner(ImGearErrorCodes.E_SAVE_INVFORMAT_INTERNAL,
                    ResourceStrings.UnexpectedException(), E);
            }

            return true;
        }

        /// <summary>This method saves compressed file to an existing disk file. 
        /// This mathod use default settings for MAX image quality and color 
        /// downsampling treshold.</summary>
        /// <param name="stream">A path to be used in the dhandle file operations.
        /// </param>
        /// <restrictions>Current implementation doesn't support Font Subset</restrictions>
        /// <required_ext>None.</required_ext>
        public void SaveCompressed(Stream stream)
        {
            EnsureLayersProcessingPermissions();
            SaveCompressedStream(stream);
        }

        internal void SaveCompressedStream(Stream stream)
        {
            if (!stream.CanWrite)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, ResourceStrings.InvalidFileOpenModeForWrite(), 0, 0);
            }

            Save(stream);
        }

        /// <summary>This method saves compressed file to an existing stream. 
        /// This mathod use default settings for MAX image quality and color 
        /// downsampling treshold.</summary>
        /// <param name='fileName'>A path to be used in the dhandle file operations.</param>
        /// <restrictions>Current implementation doesn't support Font Subset</restrictions>
        /// <required_ext> None.</required_ext>
        public void SaveCompressed(string fileName)
        {
            EnsureLayersProcessingPermissions();
            SaveCompressedFile(fileName);
        }

        internal void SaveCompressedFile(string fileName)
        {
            if (GetNativeDocument().IsSame(fileName))
            {
                using (System.IO.Stream theStream = new System.IO.FileStream(
                    fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    Save(theStream);
                }
            }
            else
            {
                using (System.IO.Stream theStream = new System.IO.FileStream(
                    fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                {
                    Save(theStream);
                    theStream.Close();
                }
            }
        }

        /// <summary>This method saves compressed file to an existing stream. 
        /// </summary>
        /// <param name='stream'>A path to be used in the dhandle file operations.
        /// </param>
        /// <param name="compressOptions">Options to pass to PDFLib.</param>
        /// <restrictions>Current implementation doesn't support Font Subset</restrictions>
        /// <required_ext>None.</required_ext>
        public void SaveCompressed(Stream stream, ImGearCompressOptions compressOptions)
        {
            EnsureLayersProcessingPermissions();
            SaveCompressedStreamWith(stream, compressOptions);
        }

        internal void SaveCompressedStreamWith(Stream stream, ImGearCompressOptions compressOptions)
        {
            if (!stream.CanWrite)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, ResourceStrings.InvalidFileOpenModeForWrite(), 0, 0);
            }

            Save(stream, compressOptions);
        }

        /// <summary>This method saves compressed file to an existing stream. 
        /// </summary>
        /// <param name='fileName'>A path to be used in the dhandle file operations.</param>
        /// <param name="compressOptions">Options to pass to SEDK library for
        /// FColorImages (if it is available), BestImageQuality and ColorDownsampling.</param>
        /// <restrictions>Current implementation doesn't support Font Subset</restrictions>
        /// <required_ext> None.</required_ext>
        public void SaveCompressed(string fileName, ImGearCompressOptions compressOptions)
        {
            EnsureLayersProcessingPermissions();
            SaveCompressedToFile(fileName, compressOptions);
        }

        internal void SaveCompressedToFile(string fileName, ImGearCompressOptions compressOptions)
        {
            if (GetNativeDocument().IsSame(fileName))
            {
                using (System.IO.Stream theStream = new System.IO.FileStream(
                    fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    Save(theStream, compressOptions);
                }
            }
            else
            {
                using (System.IO.Stream theStream = new System.IO.FileStream(
                    fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                {
                    Save(theStream, compressOptions);
                    theStream.Close();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        internal Spacing GetContentTree()
        {
            return GetNativeDocument().VerifySignatures();
        }

        /// <summary>
        /// Flattening selected field.
        /// </summary>
        /// <param name="field">Field to flattening.</param>
        /// <param name="forPrinter">Should form field be processing for printing or not.</param>
        public void FlattenFormField(Field field, bool forPrinter)
        {
            GetNativeDocument().FlattenFormField(field, forPrinter);
        }

        /// <summary>
        /// Flattening fields in the document according to filter.
        /// </summary>
        /// <param name="forPrinter">Should form field be processing for printing or not.</param>
        public void FlattenFormFields(bool forPrinter)
        {
            // Flattens all form fields according to forPrinter through the native document.
            GetNativeDocument().CheckNativeError(forPrinter);
        }

        /// <summary>
        /// A callback function delegate to be invoked when a user or owner password is needed.
        /// </summary>
        /// <param name="document">Document for which authorization is requested..</param>
        /// <param name="authorizationData">Object holding string information 
        /// associated with the current session of the PDF library image format. 
        /// This can be used to hold the password and also to conduct additional 
        /// re-enter of password if needed.</param>
        /// <returns>false if authorization fails i.e. valid password is 
        /// not supplied, otherwise returns true.</returns>
        public delegate bool ImGearAuthProc(ImGearPDFDocument document, object authorizationData);
    }
}
