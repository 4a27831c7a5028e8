/*
 * Serves page-image requests for a web host using the ImageGear libraries. PerformTask checks
 * licensing, registers the global format filters once per component instance, makes sure PDF
 * support is initialized on the calling thread, and then dispatches on the requested ImageAction.
 * Query actions write a format, document or page description to the destination stream. Image
 * actions load one page through RequestPageImage, which detects the format, records vector flags
 * in instance fields and either rasterizes the page or keeps it as is; the page is then resized,
 * squared or cropped and handed to SendPage, which saves it through an intermediate file and
 * copies it out. Later steps read state set by earlier ones (vectorImage, vectFormatImage,
 * svgCompliant, thumbnail and the Excel settings from Repaginate), so their order matters, and
 * one-time setup shares static state across instances under femLock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml.Serialization;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Formats.CAD;
using ImageGear.Formats.CGM;
using ImageGear.Formats.DICOM;
using ImageGear.Formats.DWF;
using ImageGear.Formats.HPGL;
using ImageGear.Formats.JPEG2K;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.ToSVG;
using ImageGear.Formats.SVG;
using ImageGear.Formats.U3D;
using ImageGear.Processing;
using ImageGear.Vector;
using ImageGear.Web.TextSearch;
using Microsoft.Win32;

namespace ImageGear.Web
{
    /// <summary>
    /// One instance handles one request at a time through componentData and keeps per-request flags
    /// in fields, so those flags describe the most recent page loaded. Setup runs on its first
    /// PerformTask. Shutdown and Dispose end PDF support for the calling thread only.
    /// </summary>
    public class AccImageComponent : PegasusComponent, IDisposable
    {
        /// <summary>
        /// Resolution used whenever a page or the PDF filter reports less than 0.0001 dots per
        /// inch. It is also the fixed resolution reported for vector formats that are not SVG
        /// compliant, where DeterminePageResolution divides it by the native resolution to get
        /// origPageHRes and origPageVRes.
        /// </summary>
        private const double dpi = 72.0;
        /// <summary>
        /// Upper bound on load attempts in SafeServerLoadImGearDocument. With the 100 ms pause
        /// after each retried failure, the longest wait before the last attempt is 49 × 100 ms =
        /// 4.9 seconds.
        /// </summary>
        private const int numberOfRetries = 50;

        // Feature flags; every feature is enabled unless the configuration turns it off.
        private const int FEATURE_CAD = 1;
        /// <summary>
        /// Each flag is a distinct bit, so ParseInitializationSettings can clear one with &amp;=
        /// ~flag and GetLicenses can test one with &amp;. Several tests in GetLicenses and
        /// GetPDFFEModules use the bare numbers, which match these constants: 1 CAD, 4 all-request
        /// detection, 8 DICOM, 16 JPEG 2000, 32 Office, 64 PDF, 128 PostScript, 256 common formats.
        /// </summary>
        private const int FEATURE_CAMERARAW = 2;
        private const int FEATURE_ALLREQUEST = 4;
        private const int FEATURE_DICOM = 8;
        private const int FEATURE_FILEJP2K = 16;
        private const int FEATURE_OFFICE = 32;
        private const int FEATURE_PDF = 64;
        private const int FEATURE_PDFPS = 128;
        private const int FEATURE_COMMONFORMATS = 256;
        /// <summary>
        /// Sum of all nine bits, 1 + 2 + 4 + … + 256 = 511. Starting from this value and clearing
        /// the bits named in configuration leaves exactly the features that were not named.
        /// </summary>
        private const int FEATURE_ALL = 511;

        /// <summary>
        /// Major product version, read once during setup and used to build the version-specific
        /// registry paths searched for the PDF module and resource folders.
        /// </summary>
        private static string impVer = null;
        /// <summary>
        /// Static lock shared by every instance. It serializes the one-time filter setup in
        /// GetLicenses, which changes process-wide state, and every read and write of femThreads.
        /// </summary>
        private static object femLock = new object();
        /// <summary>
        /// Managed thread ids on which ImGearPDF.Initialize has been called. Add returning true
        /// marks the first PDF-enabled request on a thread; Remove returning true marks a thread
        /// that still owes a Terminate call.
        /// </summary>
        private static HashSet<int> femThreads = new HashSet<int>();

        /// <summary>
        /// Per-instance flag set in the finally block of GetLicenses. PerformTask uses it to run
        /// setup once per component instance, and GetPDFFEModules and GetDICOMModules only do work
        /// while it is still false.
        /// </summary>
        private bool femInitialized = false;

        /// <summary>
        /// Request data for the current task: source and destination streams, action, page index,
        /// scale, crop box, quality and query options. Handlers also write back to it, for example
        /// clearing ImageSourceStream, rewriting ImageScale or setting the content type.
        /// </summary>
        private ImageComponentData componentData;

        //Vector Image Data
        private LOG logger;
        /// <summary>
        /// Ratio of dpi to the page's native resolution, stored by DeterminePageResolution only for
        /// vector formats that are not SVG compliant. LoadPageInfo multiplies pixel sizes by it; a
        /// 144 dpi page gives 72 / 144 = 0.5.
        /// </summary>
        private double origPageHRes;
        private double origPageVRes;
        /// <summary>
        /// Set by ProcessFormatForVectorProperties for PDF and PostScript only. It selects PDF
        /// rasterization in RequestPageImage and makes ScaleCropImageRequest skip its own resize
        /// and crop, because rasterization already produced the crop box.
        /// </summary>
        private Boolean vectorImage = false;
        /// <summary>
        /// True for every format ProcessFormatForVectorProperties treats as vector or reflowed,
        /// Office documents included. It suppresses the square-pixel adjustment and the RGB path of
        /// the bit-depth reduction, and it is reported as isVector.
        /// </summary>
        private Boolean vectFormatImage = false;
        /// <summary>
        /// True for PDF, PostScript and the Office formats. It decides whether an SVG request keeps
        /// the page unrasterized, and in SendPage whether an SVG request falls back to metadata or
        /// a raster image.
        /// </summary>
        private Boolean svgCompliant = false;
        /// <summary>
        /// Module folder taken from configuration or the registry. GetLicenses makes it the current
        /// directory while formats load and passes it to common-format initialization. A leading ~
        /// is mapped to a physical path.
        /// </summary>
        private string pdfFEModulePath;
        /// <summary>
        /// Folder passed to ImGearPDF.Initialize on each thread; when empty, the parameterless
        /// Initialize is used instead.
        /// </summary>
        private string pdfFEResourcePath;

        // True if the spreadsheet should be repaginated.
        private bool repaginate = true;
        // page size used when repaginating spreadsheets
        private Size reflowPageSize = new Size(816, 1056);

        /// <summary>
        /// Set by GetPDFFEModules once the PDF filter is configured. Until then
        /// ProcessPDFFESettingForThread does nothing, so threads are never registered in
        /// femThreads.
        /// </summary>
        private bool pdfFESet;
        /// <summary>
        /// Lower-cased tokens of the FeatureFlags setting, filled by ParseInitializationSettings
        /// and matched there by whole token.
        /// </summary>
        private List<string> pdfFEList;
        /// <summary>
        /// Only when true are raster pages forced to square pixels before sending.
        /// </summary>
        private bool smoothVectorImage;
        /// <summary>
        /// True when the ReadImageGearSettingFile setting is 'true' in any letter case; SendPage
        /// then leaves its intermediate file on disk instead of deleting it.
        /// </summary>
        private bool keepIntermediateFiles;
        /// <summary>
        /// Bit set of FEATURE_ values computed by ParseInitializationSettings and tested during
        /// setup to decide which format groups are registered.
        /// </summary>
        private int featureFlags;
        /// <summary>
        /// Either 0 or 1, stored by Repaginate and cast to ImGearExcelPageOrder when a spreadsheet
        /// is repaginated.
        /// </summary>
        private int excelPageOrder;
        /// <summary>
        /// Position of the page taken from a repaginated Excel document in ScaleReflowPageImage,
        /// parsed from page_index in the excel_page_view option.
        /// </summary>
        private int excelSheetIndex;
        /// <summary>
        /// Set by RequestPageImage for each image request: true when an SVG document type is
        /// requested for an SVG compliant format, so the loaded page is kept unrasterized. The
        /// scale, crop and thumbnail handlers then reject work they cannot do on such a page, and
        /// SendPage forces SVG output.
        /// </summary>
        private bool thumbnail;

        /// <summary>
        /// Starts with empty request data; the public ImageDataRequest setter can replace it before
        /// PerformTask runs.
        /// </summary>
        public AccImageComponent()
        {
            this.componentData = new ImageComponentData();
        }

        /// <summary>
        /// The setter casts, so assigning data of any other PegasusComponentData type throws
        /// InvalidCastException instead of being stored.
        /// </summary>
        public override PegasusComponentData ImageDataRequest { get => this.componentData; set => this.componentData = (ImageComponentData)value; }

        /// <summary>
        /// Work is done in Dispose(bool), which calls Shutdown and therefore ends PDF support for
        /// the thread that disposes the component.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Terminates PDF support only for the calling thread. A thread that never initialized it
        /// has no entry in femThreads, so the call then does nothing.
        /// </summary>
        public override void Shutdown()
        {
            this.TerminatePDFFESettingForThread();
        }

        /// <summary>
        /// Entry point for one request. It returns 0 on success and -1 on failure; exceptions from
        /// any handler are caught and logged here, so the host receives a result code rather than
        /// an exception.
        /// </summary>
        public override int PerformTask()
        {
            // Stays -1 unless a handler assigns it, so an exception, DoNothing, or an action not
            // listed in the switch all return -1 and are logged as failures below.
            int result = -1;

            try
            {
                // Unlicensed requests skip setup, per-thread PDF initialization and the dispatch
                // below.
                if (!this.IsControlLicensed)
                {
                    return PerformUnlicensedTask(this.componentData);
                }

                // First request on this instance: bind the logger and run the one-time setup.
                // Later requests go straight to the per-thread PDF step and the dispatch.
                if (!this.femInitialized)
                {
                    this.logger = LOG.iLOG;
                    string inspectString;
                    if (logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0}", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }

                    // Reads configuration, registers the format filters and sets pdfFESet, which
                    // the next step depends on.
                    this.GetLicenses();

                    if (logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} performing: {1}", this.componentData.ThreadIdentity, this.componentData.Action.ToString());
                        this.logger.LogVerbose(inspectString);
                    }
                }

                // Has to follow GetLicenses because pdfFESet only becomes true there. It runs on
                // every request because PDF support is initialized per thread and requests on one
                // instance may arrive on different threads.
                this.ProcessPDFFESettingForThread();

                // Each handler reads its inputs from componentData, writes to the destination
                // stream and returns 0 or -1.
                switch (this.componentData.Action)
                {
                    case ImageAction.QueryDocumentFormat:
                        result = this.QueryDocFormat();
                        break;

                    case ImageAction.QueryDocumentInformation:
                        result = this.QueryDocInformation();
                        break;

                    case ImageAction.QueryPageInformation:
                        result = this.QueryPageInformation();
                        break;

                    case ImageAction.Full:
                        result = this.FullImageRequest();
                        break;

                    case ImageAction.Scale:
                        result = this.ScaleImageRequest();
                        break;

                    case ImageAction.ScaleCrop:
                        result = this.ScaleCropImageRequest();
                        break;

                    case ImageAction.Thumbnail:
                        result = this.ThumbnailImageRequest();
                        break;

                    case ImageAction.PageText:
                        result = this.GetPageTextFromDocument();
                        break;
                    case ImageAction.GetArtMarks:
                        result = this.GetARTMarks();
                        break;
                    case ImageAction.DoNothing:
                        break;
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }

            // Logged once here for every failed action, in addition to whatever message the
            // handler wrote.
            if (result < 0)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Processing action {1} failed.", this.componentData.ThreadIdentity, this.componentData.Action.ToString()));
                }
            }

            return result;
        }

        /// <summary>
        /// Called by the dispose method to release the per-thread resources
        /// by shutting the component down.
        /// </summary>
        internal virtual void Dispose(Boolean disposing)
        {
            // Shutdown only touches the registration of the thread that calls it, so disposing on
            // a different thread than the one that processed requests leaves that thread's PDF
            // state alone.
            this.Shutdown();
        }

        /// <summary>
        /// Initialize ImageGear Common Formats with the path or use default search order.
        /// </summary>
        /// <param name="path">The path to the module directory.</param>
        private static void InitImGearFormats(string path)
        {
            // A null or empty path uses the library's default module search; otherwise the given
            // folder is used. GetLicenses passes pdfFEModulePath here.
            if (string.IsNullOrEmpty(path))
            {
                ImGearCommonFormats.Initialize();
            }
            else
            {
                ImGearCommonFormats.Initialize(path);
            }
        }

        //============================================================================
        /// <summary>
        /// ProcessPDFFESettingForThread processes PDF FE settings for each thread.
        /// Initialize PDF FE once for each thread when running.
        /// </summary>
        //============================================================================
        private void ProcessPDFFESettingForThread()
        {
            // femLock also guards the static femThreads set, which several instances on several
            // threads may touch at the same time.
            lock (femLock)
            {
                // Nothing to do until PDF has been configured by GetPDFFEModules during setup.
                if (this.pdfFESet)
                {
                    /*
                     * PDF FE requires initialization to be done in the thread it gets called.
                     */
                    if (femThreads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId))
                    {
                        // Reached once per managed thread, because Add returns false for an id
                        // already in the set.
                        LOG.iLOG.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Initializing PDF FE. Module Path: {1}.", this.componentData.ThreadIdentity, (string.IsNullOrWhiteSpace(this.pdfFEResourcePath)) ? "" : this.pdfFEResourcePath));
                        try
                        {
                            // A configured resource path is passed to Initialize; otherwise the
                            // library default is used.
                            if (!string.IsNullOrEmpty(this.pdfFEResourcePath))
                            {
                                ImGearPDF.Initialize(this.pdfFEResourcePath);
                            }
                            else
                            {
                                ImGearPDF.Initialize();
                            }
                            LOG.iLOG.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} ProcessPDFFESettings: Initialized PDF FE.", this.componentData.ThreadIdentity));
                        }
                        catch (Exception except)
                        {
                            LOG.iLOG.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} FatalError during PDF FE Initialize: {1}", this.componentData.ThreadIdentity, except));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TerminatePDFFESettingForThread Terminates PDF FE for each thread when running.
        /// </summary>
        private void TerminatePDFFESettingForThread()
        {
            // Uses the same lock as registration so the set and the Initialize and Terminate calls
            // stay consistent with ProcessPDFFESettingForThread.
            lock (femLock)
            {
                // Remove returns true only for a thread that went through initialization, which
                // keeps Terminate paired with Initialize and makes repeated Shutdown calls
                // harmless.
                if (femThreads.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId))
                {
                    ImGearPDF.Terminate();
                }
            }
        }

        //============================================================================
        /// <summary>
        /// Queries the document format.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int QueryDocFormat()
        {
            // Writes only the detected format id and name. The source stream is not closed here;
            // it is only detached from componentData after detection.
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        this.logger.LogInformation(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Querying Document Format. Format is a string.", this.componentData.ThreadIdentity));
                    }
                }
                Stream sourceStream = this.componentData.ImageSourceStream;
                if (sourceStream == null || !sourceStream.CanRead)
                {
                    if (this.logger != null)
                    {
                        if (sourceStream == null)
                        {
                            this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                        }
                        else
                        {
                            this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                        }

                        return -1;
                    }
                }

                // Detection reads the source stream; the returned format supplies both the numeric
                // id and the name serialized below.
                IImGearFormat docFormat = ImGearFileFormats.Detect(sourceStream);
                this.componentData.ImageSourceStream = null; // so Json won't tries to reset it to zero.

                // formatId is the ImGearFormats value cast to int, so the consumer receives a
                // number alongside the format name.
                IntermediateDocumentInformation docInfo = new IntermediateDocumentInformation { formatId = (int)docFormat.FormatId, format = docFormat.Name };
                docInfo.SerializeToStream(this.ImageDataRequest.ImageDestinationStream);

                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format("Document Format Length = {0}, Position = {1}",
                            this.ImageDataRequest.ImageDestinationStream.Length, this.ImageDataRequest.ImageDestinationStream.Position));

                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Query of Document Format succeded. Format.ID is {1}.", this.componentData.ThreadIdentity, docFormat.FormatId.ToString()));
                    }
                }

                return 0;
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }

            return -1;
        }

        //============================================================================
        /// <summary>
        /// Queries the document information.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int QueryDocInformation()
        {
            // Unlike QueryDocFormat, this reports page count, MIME type, full name and the raster,
            // vector and SVG flags.
            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Querying Document Information.", this.componentData.ThreadIdentity);
                        this.logger.LogInformation(inspectString);
                    }
                }

                // The using block disposes the source stream when the method leaves, including on
                // the early return and on exceptions.
                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }

                            return -1;
                        }
                    }

                    IImGearFormat docFormat = ImGearFileFormats.Detect(sourceStream);
                    // Sets vectorImage, vectFormatImage and svgCompliant, which become isRaster,
                    // isVector and isSvgCompliant below.
                    this.ProcessFormatForVectorProperties(docFormat);
                    // A count of zero or less means the quick count gave no answer for this
                    // format, which sends the code down the full-load path.
                    int pageCount = ImGearFileFormats.GetPageCount(sourceStream, docFormat.FormatId);

                    // GetPageCount does not support PowerPoint, so we have to load the document to get a page count.
                    if (pageCount <= 0)
                    {
                        ImGearLoadOptions options = new ImGearLoadOptions();
                        options.Format = docFormat.FormatId;
                        ImGearLicense.L();
                        // Loads from page 0 with a count of -1 and takes the count from the loaded
                        // pages, so this path costs a full document load.
                        using (ImGearDocument newDocument = ImGearFileFormats.LoadDocument(sourceStream, 0, -1, options))
                        {
                            pageCount = newDocument.Pages.Count;
                        }
                    }

                    IntermediateDocumentInformation docInfo = new IntermediateDocumentInformation();
                    docInfo.contentType = docFormat.MIMEType;
                    docInfo.formatId = (int)docFormat.FormatId;
                    docInfo.format = docFormat.Name;
                    docInfo.formatDescription = docFormat.FullName;
                    docInfo.pageCount = pageCount;
                    // Raster only when none of the three vector flags is set. A Word file gives
                    // vectFormatImage and svgCompliant true, so isRaster false, isVector true and
                    // isSvgCompliant true; a TIFF gives isRaster true and the other two false.
                    docInfo.isRaster = !vectorImage && !vectFormatImage && !this.svgCompliant;
                    docInfo.isVector = vectFormatImage;
                    docInfo.isSvgCompliant = this.svgCompliant;
                    docInfo.SerializeToStream(this.ImageDataRequest.ImageDestinationStream);

                    this.logger.LogVerbose(string.Format("Document Information Length = {0}, Position = {1}",
                            this.ImageDataRequest.ImageDestinationStream.Length, this.ImageDataRequest.ImageDestinationStream.Position));

                    // Detached so nothing later touches the stream that the using block is about
                    // to dispose.
                    this.componentData.ImageSourceStream = null;

                    if (this.logger != null)
                    {
                        if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Document {1} was detected. Query of Document Information succeded.", this.componentData.ThreadIdentity, docFormat.FormatId.ToString());
                            this.logger.LogVerbose(inspectString);
                        }
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        //============================================================================
        /// <summary>
        /// Queries the page information.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int QueryPageInformation()
        {
            // Writes a single page's description through LoadPageInfo rather than a serialized
            // object.
            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Querying Page Information.", this.componentData.ThreadIdentity);
                        this.logger.LogInformation(inspectString);
                    }
                }

                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }
                            return -1;
                        }
                    }

                    IImGearFormat docFormat = ImGearFileFormats.Detect(sourceStream);
                    this.ProcessFormatForVectorProperties(docFormat);
                    int pageCount = ImGearFileFormats.GetPageCount(sourceStream, docFormat.FormatId);

                    // The same options serve both the full-document load and the single-page load
                    // below.
                    ImGearLoadOptions options = new ImGearLoadOptions();
                    options.Format = docFormat.FormatId;
                    ImGearLicense.L();

                    // GetPageCount does not support PowerPoint, so we have to load the document to get a page count.
                    if (pageCount <= 0)
                    {
                        // Loads the whole document to get the count, then takes the page at
                        // PageIndex while the document is still open.
                        using (ImGearDocument newDocument = ImGearFileFormats.LoadDocument(sourceStream, 0, -1, options))
                        {
                            pageCount = newDocument.Pages.Count;
                            ImGearPage newPage = newDocument.Pages[this.componentData.PageIndex];
                            // LoadPageInfo writes the page description to the destination stream
                            // before the document is disposed.
                            this.LoadPageInfo(newPage, pageCount, docFormat);
                        }

                        sourceStream.Close();
                    }
                    else
                    {
                        // Loads only the requested page when the quick count succeeded.
                        ImGearPage newPage = ImGearFileFormats.LoadPage(sourceStream, this.componentData.PageIndex, options);
                        this.LoadPageInfo(newPage, pageCount, docFormat);
                        sourceStream.Close();

                        // Disposed only when the page type implements IDisposable.
                        if (newPage is IDisposable)
                        {
                            (newPage as IDisposable).Dispose();
                        }
                    }

                    this.componentData.ImageSourceStream = null;

                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Document {1} was detected. Query of Page Information succeded.", this.componentData.ThreadIdentity, docFormat.FormatId.ToString());
                        this.logger.LogVerbose(inspectString);
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        //============================================================================
        /// <summary>
        /// Retrieves the full image.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int FullImageRequest()
        {
            // If the requested image is not at full size scale, run a Scale action instead.
            if (this.componentData.ImageScale != 1 && this.componentData.ImageScale != 0)
            {
                // ImageScale 0 and 1 both mean full size. For any other scale the action is
                // rewritten before delegating, so the caller and any later check of Action see
                // Scale.
                this.componentData.Action = ImageAction.Scale;
                return this.ScaleImageRequest();
            }

            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Full image request.", this.componentData.ThreadIdentity);
                        this.logger.LogInformation(inspectString);
                    }
                }

                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }
                            return -1;
                        }
                    }

                    // Get the page.
                    ImGearPage page = this.RequestPageImage(sourceStream);

                    // Force square pixels for raster images.
                    if (this.smoothVectorImage && !vectorImage && !vectFormatImage && !thumbnail)
                    {
                        // Runs only when smoothing is configured and the page is neither a vector
                        // format nor kept for SVG output, because AdjustPageResolution resamples
                        // pixels.
                        this.AdjustPageResolution(ref page);
                    }

                    // Sending comes before disposal because SendPage still needs the page data.
                    this.SendPage(page);
                    sourceStream.Close();
                    // Disposes the document that owns the sent page, if there is one, once output
                    // has been written.
                    ImGearDocument newDocument = page.Document;
                    if (newDocument != null)
                    {
                        newDocument.Dispose();
                    }
                    this.componentData.ImageSourceStream = null;
                }

                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Full image request succeded.", this.componentData.ThreadIdentity);
                    this.logger.LogVerbose(inspectString);
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        //============================================================================
        /// <summary>
        /// Retrieves scaled image.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int ScaleImageRequest()
        {
            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Scale image request with isScale {1}.", this.componentData.ThreadIdentity, this.componentData.ImageScale);
                        this.logger.LogInformation(inspectString);
                    }
                }

                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }
                            return -1;
                        }
                    }

                    // Get the page.
                    ImGearPage page = this.RequestPageImage(sourceStream);

                    // A scale of 0 or 1 still passes, so a plain SVG request arriving through this
                    // action is served unscaled.
                    if (this.thumbnail && this.componentData.ImageScale != 1 && this.componentData.ImageScale != 0)
                    {
                        // Scaling is not supported for a vector page returned as is.
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Thumbnail requested for an vector document. Not supported.", this.componentData.ThreadIdentity));
                        return -1;
                    }

                    // The target size rounds up: scale 0.5 on a 1001 × 700 page gives ceil(500.5)
                    // × ceil(350) = 501 × 350.
                    if (this.componentData.ImageScale != 1 && this.componentData.ImageScale != 0 && !this.thumbnail)
                    {
                        System.Drawing.Size scaleDim = new Size((int)Math.Ceiling(this.componentData.ImageScale * page.DIB.Width),
                            (int)Math.Ceiling(this.componentData.ImageScale * page.DIB.Height));

                        // Pages deeper than 1 bit try bicubic first and fall back to nearest
                        // neighbour when the verifier rejects bicubic for this page and target
                        // size.
                        if (page.DIB.BitDepth > 1)
                        {
                            ImGearInterpolationOptions resizeOptions = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.BICUBIC);
                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using Nyquist for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                    this.logger.LogVerbose(inspectString);
                                }
                            }
                            if (ImGearProcessing.Verifier.CanApplyResize(page, scaleDim.Width, scaleDim.Height, resizeOptions))
                            {
                                ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, resizeOptions);
                            }
                            else
                            {
                                ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
                            }
                        }
                        else
                        {
                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using NearestNeighbor for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                    this.logger.LogVerbose(inspectString);
                                }
                            }
                            // Bitonal pages are resized with the GRAYSCALE interpolation option.
                            ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.GRAYSCALE));
                        }
                    }

                    // Force square pixels for raster images.
                    if (this.smoothVectorImage && !vectorImage && !vectFormatImage && !thumbnail)
                    {
                        // Squaring runs after scaling, so it resamples the already scaled page and
                        // can change one dimension again.
                        this.AdjustPageResolution(ref page);
                    }

                    this.SendPage(page);
                    sourceStream.Close();
                    ImGearDocument newDocument = page.Document;
                    if (newDocument != null)
                    {
                        newDocument.Dispose();
                    }
                    this.componentData.ImageSourceStream = null;

                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Scale image request succeded.", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        //============================================================================
        /// <summary>
        /// Retrieves cropped and scaled image.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int ScaleCropImageRequest()
        {
            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Cropping and Scaling with isScale {1}, CropBox ({2},{3}, {4}, {5}).",
                            this.componentData.ThreadIdentity, this.componentData.ImageScale,
                            this.componentData.ImageCropBox.X, this.componentData.ImageCropBox.Y,
                            this.componentData.ImageCropBox.Width, this.componentData.ImageCropBox.Height);
                        this.logger.LogInformation(inspectString);
                    }
                }

                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }
                            return -1;
                        }
                    }

                    // Get the page.
                    ImGearPage page = this.RequestPageImage(sourceStream);

                    // A vector page returned as is cannot be cropped or scaled.
                    if (this.thumbnail)
                    {
                        // Unlike ScaleImageRequest, a page kept for SVG output is rejected here
                        // whatever the scale.
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Thumbnail not supported for vector formats.", this.componentData.ThreadIdentity));
                        return -1;
                    }

                    // PDF and PostScript pages are excluded because for ScaleCrop,
                    // ScaleVectorImageForThumbnail already rasterized just the crop box at the PDF
                    // filter resolution.
                    if (this.componentData.ImageScale != 1 && this.componentData.ImageScale != 0 && !this.vectorImage)
                    {
                        // Same rounding as ScaleImageRequest: scale 2 on a 300 × 400 page gives
                        // 600 × 800.
                        System.Drawing.Size scaleDim = new Size((int)Math.Ceiling(this.componentData.ImageScale * page.DIB.Width),
                            (int)Math.Ceiling(this.componentData.ImageScale * page.DIB.Height));

                        if (page.DIB.BitDepth > 1)
                        {
                            ImGearInterpolationOptions resizeOptions = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.BICUBIC);
                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using Nyquist for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                    this.logger.LogVerbose(inspectString);
                                }
                            }
                            if (ImGearProcessing.Verifier.CanApplyResize(page, scaleDim.Width, scaleDim.Height, resizeOptions))
                            {
                                ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, resizeOptions);
                            }
                            else
                            {
                                ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
                            }
                        }
                        else
                        {
                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using NearestNeighbor for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                    this.logger.LogVerbose(inspectString);
                                }
                            }
                            ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.GRAYSCALE));
                        }
                    }

                    // Force square pixels for raster images.
                    if (this.smoothVectorImage && !vectorImage && !vectFormatImage && !thumbnail)
                    {
                        this.AdjustPageResolution(ref page);
                    }

                    // Vector pages are cropped while rasterizing.
                    if (!vectorImage)
                    {
                        // Cropping follows scaling, so the crop box is in the coordinates of the
                        // scaled page: with scale 2, a box at (100, 100) selects what was at (50,
                        // 50) in the original.
                        Rectangle cropBox = new Rectangle();
                        cropBox.X = System.Convert.ToInt32(this.componentData.ImageCropBox.X);
                        cropBox.Y = System.Convert.ToInt32(this.componentData.ImageCropBox.Y);
                        cropBox.Width = System.Convert.ToInt32(this.componentData.ImageCropBox.Width);
                        cropBox.Height = System.Convert.ToInt32(this.componentData.ImageCropBox.Height);
                        ImGearProcessing.Crop(page, cropBox.X, cropBox.Y, cropBox.Width, cropBox.Height);
                    }

                    this.SendPage(page);
                    sourceStream.Close();
                    ImGearDocument newDocument = page.Document;
                    if (newDocument != null)
                    {
                        newDocument.Dispose();
                    }
                    this.componentData.ImageSourceStream = null;
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Crop and scale image request succeded.", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        //============================================================================
        /// <summary>
        /// Retrieves thumbnail image.
        /// </summary>
        /// <returns>
        /// 0 for success or -1 for failure.
        /// </returns>
        //============================================================================
        private int ThumbnailImageRequest()
        {
            int result = 0;
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Thumbnail image request. Bounding Box (0, 0, {1}, {2})", this.componentData.ThreadIdentity, this.componentData.ImageThumbnail.Width, this.componentData.ImageThumbnail.Height);
                        this.logger.LogInformation(inspectString);
                    }
                }
                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        if (this.logger != null)
                        {
                            if (sourceStream == null)
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                            }
                            else
                            {
                                this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                            }

                            return -1;
                        }
                    }

                    // Get the page.
                    ImGearPage page = this.RequestPageImage(sourceStream);

                    // A vector page returned as is cannot be used as a thumbnail.
                    if (this.thumbnail)
                    {
                        // The check has to follow RequestPageImage because the thumbnail flag is
                        // only set there.
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Thumbnail not supported for vector formats.", this.componentData.ThreadIdentity));
                        return -1;
                    }

                    if (this.logger != null)
                    {
                        if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Determine optimum width and height for thumbnail.", this.componentData.ThreadIdentity);
                            this.logger.LogVerbose(inspectString);
                        }
                    }

                    // Rasterize vector pages before scaling.
                    this.ScaleSVG(ref page);

                    // Use width and height that maintains image aspect ratio.
                    double effectiveScale = Math.Min((double)this.componentData.ImageThumbnail.Width / page.DIB.Width, (double)this.componentData.ImageThumbnail.Height / page.DIB.Height);
                    // The smaller ratio fits the page inside the box: a 600 × 1200 page in a 300 ×
                    // 300 box gives min(0.5, 0.25) = 0.25 and a 150 × 300 result. This resize
                    // always runs, so a box larger than the page enlarges it.
                    System.Drawing.Size scaleDim = new Size((int)Math.Ceiling(effectiveScale * page.DIB.Width), (int)Math.Ceiling(effectiveScale * page.DIB.Height));

                    if (page.DIB.BitDepth > 1)
                    {
                        ImGearInterpolationOptions resizeOptions = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.BICUBIC);
                        if (this.logger != null)
                        {
                            if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                            {
                                string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using Nyquist for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                this.logger.LogVerbose(inspectString);
                            }
                        }
                        if (ImGearProcessing.Verifier.CanApplyResize(page, scaleDim.Width, scaleDim.Height, resizeOptions))
                        {
                            ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, resizeOptions);
                        }
                        else
                        {
                            ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
                        }
                    }
                    else
                    {
                        if (this.logger != null)
                        {
                            if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                            {
                                string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Image BitDepth: {1}, Resize: {2} x {3} pixels using NearestNeighbor for scaling", this.componentData.ThreadIdentity, page.DIB.BitDepth, scaleDim.Width, scaleDim.Height);
                                this.logger.LogVerbose(inspectString);
                            }
                        }
                        ImGearProcessing.Resize(page, scaleDim.Width, scaleDim.Height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.GRAYSCALE));
                    }

                    // Force square pixels for raster images.
                    if (this.smoothVectorImage && !vectorImage && !vectFormatImage && !thumbnail)
                    {
                        // With smoothing on, squaring runs after the thumbnail resize and can
                        // change one dimension again, so the result may no longer fit the box
                        // exactly.
                        this.AdjustPageResolution(ref page);
                    }

                    this.SendPage(page);
                    sourceStream.Close();

                    ImGearDocument newDocument = page.Document;
                    if (newDocument != null)
                    {
                        newDocument.Dispose();
                    }
                    this.componentData.ImageSourceStream = null;

                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Thumbnail image request succeded.", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Extracts text through TextGetter and writes it to the destination stream as JSON. The
        /// format and payload selectors come from the query options as integers.
        /// </summary>
        private int GetPageTextFromDocument()
        {
            int result = 0;
            try
            {
                this.logger.LogInformation("Thread: {0} Document strings request. Format: {1}, Payload {2}", this.componentData.ThreadIdentity, this.componentData.QueryOptions["format"], this.componentData.QueryOptions["payload"]);
                using (Stream sourceStream = this.componentData.ImageSourceStream)
                {
                    if (sourceStream == null || !sourceStream.CanRead)
                    {
                        this.logger.LogError(-1, "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity, sourceStream == null ? "Source Stream is null" : "Source Stream cannot be read.");
                        return -1;
                    }
                    // int.Parse throws FormatException for non-numeric text, which the dedicated
                    // catch below reports with both raw values; a missing key yields null and
                    // ArgumentNullException, which falls to the general catch.
                    int requestedFormat = int.Parse(this.componentData.QueryOptions["format"]);
                    int payload = int.Parse(this.componentData.QueryOptions["payload"]);
                    // TextGetter reads from the same stream object that the using block holds as
                    // sourceStream.
                    TextDocument pageText = TextGetter.GetDocumentText(this.componentData.ImageSourceStream, requestedFormat, payload);
                    // A null result is treated as an unknown payload; nothing is written and the
                    // method returns -1.
                    if (pageText != null)
                    {
                        pageText.ToJsonStream(this.componentData.ImageDestinationStream);
                        this.logger.LogVerbose("Thread: {0} Sent page text data back.", this.componentData.ThreadIdentity);
                    }
                    else
                    {
                        this.logger.LogError(-1, "Thread: {0} Payload Value was unknown. Returning empty document text data.", this.componentData.ThreadIdentity);
                        result = -1;
                    }
                    this.componentData.ImageSourceStream = null;
                }
            }
            catch (FormatException)
            {
                this.logger.LogError(-1,
                    "Thread:{0} Unable to convert paramters 'format' and 'payload' with values '{1}' and '{2}' to an int.",
                    this.componentData.ThreadIdentity,
                    this.componentData.QueryOptions["format"],
                    this.componentData.QueryOptions["payload"]);
                result = -1;
            }
            catch (Exception e)
            {
                this.logger.LogError(-1, "Thread: {0} Unable to get text from document. Message {1}", this.componentData.ThreadIdentity, e.Message);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Collects the annotation marks of every page as XML strings and writes the list,
        /// serialized with XmlSerializer, to the destination stream. Pages without marks add no
        /// entry, so a position in the list need not match a page number.
        /// </summary>
        private int GetARTMarks()
        {
            try
            {
                if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                {
                    this.logger.LogInformation(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Getting metadata.", this.componentData.ThreadIdentity));
                }
                Stream sourceStream = this.componentData.ImageSourceStream;
                if (sourceStream == null || !sourceStream.CanRead)
                {
                    if (this.logger != null)
                    {
                        if (sourceStream == null)
                        {
                            this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Source stream is null, aborting.", this.componentData.ThreadIdentity));
                        }
                        else
                        {
                            this.logger.LogError(-1, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Source stream CanRead is false, aborting.", this.componentData.ThreadIdentity));
                        }

                        return -1;
                    }
                }

                List<string> artMetaDataList = new List<string>();

                ImGearLicense.L();
                // Loads every page of the document with default load options.
                using (ImGearDocument dest = ImGearFileFormats.LoadDocument(this.componentData.ImageSourceStream))
                {
                    for(int i = 0; i < dest.Pages.Count; i++)
                    {
                        ImGearPage img = dest.Pages[i];
                        ImGearARTPage artPage = ImGearART.LoadPage(img);
                        // Pages with no annotation layer or with zero marks are skipped.
                        if(artPage == null)
                        {
                            continue;
                        }
                        else if(artPage.MarkCount == 0)
                        {
                            continue;
                        }
                        using(MemoryStream artxmlstream = new MemoryStream())
                        {
                            // Only the marks are saved.
                            ImGearART.SavePage(artPage, artxmlstream, i, ImGearSavingModes.OVERWRITE, ImGearARTSaveType.XML);
                            // PDF pages are disposed as soon as their marks are saved, before
                            // moving on to the next page.
                            if(img is ImGearPDFPage)
                            {
                                (img as ImGearPDFPage).Dispose();
                            }
                            // Writing leaves the memory stream positioned at its end; rewinding
                            // lets the converter read the XML from the start.
                            artxmlstream.Seek(0, SeekOrigin.Begin);
                            artMetaDataList.Add(StreamConverter.DeSerializeStreamToXML(artxmlstream));
                        }
                    }
                    
                }

                // The whole list becomes one XML document of strings; an empty list is still
                // written when no page has marks.
                XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                serializer.Serialize(this.componentData.ImageDestinationStream, artMetaDataList);
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format("Metadata Length = {0}, Position = {1}",
                                this.ImageDataRequest.ImageDestinationStream.Length, this.ImageDataRequest.ImageDestinationStream.Position));
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Returning {1} found metadata", this.componentData.ThreadIdentity, artMetaDataList.Count));
                    }
                }

                return 0;
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }

            return -1;
        }

        //============================================================================
        /// <summary>
        /// Determines the page resolution in dots per inch. For vector formats that
        /// are not SVG compliant, the resolution is reported as 72 dpi and the scale
        /// factors to the original resolution are stored.
        /// </summary>
        //============================================================================
        private void DeterminePageResolution(ImGearPage page, out double pageHRes, out double pageVRes)
        {
            // Converts the page's resolution to inches in place, so the numerator/denominator
            // pairs read next are dots per inch; the page keeps the converted units afterwards.
            page.DIB.ImageResolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            // A stored resolution of 300/1 gives 300; anything below 0.0001, such as 0, falls back
            // to 72.
            pageHRes = Convert.ToDouble(page.DIB.ImageResolution.XNumerator) / Convert.ToDouble(page.DIB.ImageResolution.XDenominator);
            if (pageHRes < 0.0001)
            {
                pageHRes = dpi;
            }
            pageVRes = Convert.ToDouble(page.DIB.ImageResolution.YNumerator) / Convert.ToDouble(page.DIB.ImageResolution.YDenominator);
            if (pageVRes < 0.0001)
            {
                pageVRes = dpi;
            }

            // Only non-SVG-compliant vector formats are rewritten: a 144 dpi page stores
            // origPageHRes = 72 / 144 = 0.5 and reports 72, which LoadPageInfo then uses to halve
            // the pixel size. In every other case the orig fields keep whatever value they had.
            if (this.vectFormatImage && !this.svgCompliant)
            {
                this.origPageHRes = dpi / pageHRes;
                this.origPageVRes = dpi / pageVRes;
                pageHRes = dpi;
                pageVRes = dpi;
            }
        }

        //============================================================================
        /// <summary>
        /// Processes all page information for the indicated page. This
        /// step extracts properties that describe the page and which need to be
        /// passed on to the consumer, and writes them to the image destination stream.
        /// </summary>
        /// <param name="page">
        /// The page that is being described.
        /// </param>
        /// <param name="pageCount">
        /// The total page count of the document.
        /// </param>
        /// <param name="format">
        /// The format of the document.
        /// </param>
        //============================================================================
        private void LoadPageInfo(ImGearPage page, int pageCount, IImGearFormat format)
        {
            // Starts from the pixel size; for non-SVG-compliant vector formats it is turned into
            // the size at 72 dpi below.
            int basePageWidth = page.DIB.Width;
            int basePageHeight = page.DIB.Height;

            double pageHRes;
            double pageVRes;
            // Must run before the size adjustment because it is what stores origPageHRes and
            // origPageVRes.
            this.DeterminePageResolution(page, out pageHRes, out pageVRes);

            // Adjust the page size for vector formats.
            if (this.vectFormatImage)
            {
                if (!this.svgCompliant)
                {
                    // Rounded to nearest by adding 0.5 and truncating: 1224 pixels at 144 dpi give
                    // 1224 × 0.5 + 0.5 = 612.5, truncated to 612.
                    basePageWidth = (int)(basePageWidth * this.origPageHRes + 0.5);
                    basePageHeight = (int)(basePageHeight * this.origPageVRes + 0.5);
                }
            }

            if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
            {
                string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Thread: {0} LoadPageInfo: BitDepth [{1}], Binding [{2}.{3}], Horizontal Resolution [{4}], Vertical Resolution [{5}].", this.componentData.ThreadIdentity,
                    page.DIB.BitDepth, basePageWidth, basePageHeight, pageHRes, pageVRes);
                this.logger.LogVerbose(inspectString);
            }

            // The description is written fragment by fragment to the destination stream as
            // <Page>width=612&height=792&horizontalResolution=72&…&pageCount=3</Page>; every pair
            // except pageCount ends with &.
            this.AddToPegColl(@"<Page>");
            this.AddToPegColl(@"width=" + basePageWidth.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"&");
            this.AddToPegColl(@"height=" + basePageHeight.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"&");
            this.AddToPegColl(@"horizontalResolution=" + pageHRes.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"&");
            this.AddToPegColl(@"verticalResolution=" + pageVRes.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"&");

            // RGB deeper than 8 bits per channel is reported as 24 rather than its stored depth,
            // such as 48 for three 16-bit channels.
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.RGB && page.DIB.BitsPerChannel > 8)
            {
                this.AddToPegColl(@"bitDepth=24&");
            }
            else
            {
                this.AddToPegColl(@"bitDepth=" + page.DIB.BitDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"&");
            }

            // Only Excel documents get a repaginated count. Repaginate also stores the page size
            // and order that the call below reads.
            if (format.FormatId == ImGearFormats.ExcelSheet)
            {
                if (this.Repaginate(this.componentData.QueryOptions))
                {
                    // The repaginated document exists only to count its pages and is disposed
                    // right after.
                    using (ImGearDocument newdoc = this.RequestRepaginatedDocument(page, this.reflowPageSize.Width, this.reflowPageSize.Height, this.excelPageOrder))
                    {
                        this.AddToPegColl(@"paginatedPageCount=" + newdoc.Pages.Count.ToString() + @"&");
                    }
                }
                else
                {
                    // An empty value tells the consumer that no repaginated count applies.
                    this.AddToPegColl(@"paginatedPageCount=&");
                }
            }
            else
            {
                this.AddToPegColl(@"paginatedPageCount=&");
            }

            // Flags are written either as 'true' or as an empty value, never as 'false'.
            string svgCompliantString = @"svgCompliant=";
            if (!this.svgCompliant)
            {
                svgCompliantString += @"&";
            }
            else
            {
                svgCompliantString += @"true&";
            }
            this.AddToPegColl(svgCompliantString);
            if (!this.vectFormatImage)
            {
                this.AddToPegColl(@"vectorData=&");
            }
            else
            {
                this.AddToPegColl(@"vectorData=true&");
            }
            this.AddToPegColl(@"pageCount=" + pageCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            this.AddToPegColl(@"</Page>");

            this.SetContentType(@"application/json;charset=UTF-8");  // The required response
        }

        //============================================================================
        /// <summary>
        /// Repaginates a spreadsheet page to the given page size and order.
        /// </summary>
        //============================================================================
        private ImGearDocument RequestRepaginatedDocument(ImGearPage page, int pageWidth, int pageHeight, int pageOrder)
        {
            // Uses an as-cast, so a page that is not an Excel book page gives null and the call
            // throws NullReferenceException; both callers reach it only for the ExcelSheet format.
            // pageOrder 0 or 1 becomes the ImGearExcelPageOrder value.
            return (page as ImGearExcelBookPage).Repaginate((double)pageWidth, (double)pageHeight, (ImGearExcelPageOrder)pageOrder);
        }

        //============================================================================
        /// <summary>
        /// Saves the page in the requested format and writes it to the image
        /// destination stream, or to a new file when no stream is set.
        /// </summary>
        //============================================================================
        private void SendPage(ImGearPage page)
        {
            // The request flags below decide the saving format, file extension and content type,
            // always checked in the order png, jpeg, svg, json.
            Stream internalStream = null;
            bool pngPageRequested = false;
            bool jpegPageRequested = false;
            bool svgPageRequested = false;
            bool unknownTypeRequested = false;
            bool asJsonRequested = false;
            bool metadataRequested = false;
            NameValueCollection nvc;
            string requestTypeString;
            ImGearSavingFormats savingFormat;
            ImGearSavingModes savingMode;
            ImGearSaveOptions saveOptions;
            string intermediateFile;

            if (this.logger != null)
            {
                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Sending Page.", this.componentData.ThreadIdentity);
                    this.logger.LogInformation(inspectString);
                }
            }

            // Determine the page request type
            nvc = this.componentData.QueryOptions;
            // docType from the query picks the output type; a page kept for SVG by
            // RequestPageImage overrides it and is always treated as an SVG request.
            requestTypeString = nvc[@"docType"];
            if (this.thumbnail)
            {
                svgPageRequested = true;
            }
            else if (!string.IsNullOrEmpty(requestTypeString))
            {
                // Matching ignores case: 'IMAGE/PNG' selects PNG, any docType beginning with
                // application/svg selects SVG, and anything else, or no docType, counts as
                // unknown.
                if (requestTypeString.Equals(@"image/jpeg", System.StringComparison.OrdinalIgnoreCase))
                {
                    jpegPageRequested = true;
                }
                else if (requestTypeString.Equals(@"image/png", System.StringComparison.OrdinalIgnoreCase))
                {
                    pngPageRequested = true;
                }
                else if (requestTypeString.StartsWith(@"application/svg", System.StringComparison.OrdinalIgnoreCase))
                {
                    svgPageRequested = true;
                }
                else
                {
                    unknownTypeRequested = true;
                }
            }
            else
            {
                unknownTypeRequested = true;
            }

            LOG.iLOG.LogVerbose(string.Format("SVG Compliant: {0}, svgPageRequested {1}", this.svgCompliant, svgPageRequested));

            // A page that is not SVG compliant only returns its metadata when SVG is requested.
            if (!this.svgCompliant && svgPageRequested)
            {
                // For a format that cannot be SVG, a meta-data query key turns the request into a
                // JSON description; without that key the request becomes unknown and gets a raster
                // image instead.
                if (nvc[@"meta-data"] != null)
                {
                    asJsonRequested = metadataRequested = true;
                    svgPageRequested = false;
                }
                else
                {
                    unknownTypeRequested = true;
                    svgPageRequested = false;
                }
            }

            savingMode = ImGearSavingModes.OVERWRITE;
            saveOptions = new ImGearSaveOptions();
            // Unknown requests at quality 100 or more are sent as PNG with quality clamped to 100;
            // explicit JPEG requests are never promoted to PNG.
            if (this.componentData.ImageQuality >= 100 && unknownTypeRequested)
            {
                this.componentData.ImageQuality = 100;
                pngPageRequested = true;
            }
            // Quality at or below 1, including 0 and negative values, is raised to 1.
            if (this.componentData.ImageQuality <= 1)
            {
                this.componentData.ImageQuality = 1;
            }

            if (pngPageRequested)
            {
                savingFormat = ImGearSavingFormats.PNG;
            }
            else if (jpegPageRequested || unknownTypeRequested)
            {
                // Unknown requests that were not promoted to PNG become JPEG, and the flag is set
                // so the extension and content type follow.
                jpegPageRequested = true;
                savingFormat = ImGearSavingFormats.JPG;
                // Quality is written to the global JPG filter, under a parameter name taken from
                // the resource strings, rather than to saveOptions, so the save below picks it up
                // through the shared filter list.
                ImGearFileFormats.Filters.Get(ImGearFormats.JPG).Parameters.GetByName(global::Resources.ResourceStrings.QualityParameter()).Value = this.componentData.ImageQuality;
            }
            else if (svgPageRequested)
            {
                savingFormat = ImGearSavingFormats.SVG;
                // SVG output sets the PDF-to-SVG annotation feature to links on the global PDF
                // filter before saving.
                ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(ImGearPDFToSVG.ANNOTATION_FEATURES).Value = ImGearPDFToSVGAnnotationFeatures.PDF_ANNOT_TO_SVG_LINK;
            }
            else
            {
                // Reached only for metadata requests, which are written by SerializeSVGToStream,
                // so this format only appears in the log.
                savingFormat = ImGearSavingFormats.TIF_UNCOMPRESSED;
            }

            // A destination stream supplied in componentData is written to and left open;
            // otherwise a file named from GetImageFilePath plus the extension is created here and
            // closed at the end.
            if (this.componentData.ImageDestinationStream != null)
            {
                internalStream = this.componentData.ImageDestinationStream;
            }
            else
            {
                string fileName = this.componentData.GetImageFilePath();
                if (pngPageRequested)
                {
                    fileName = fileName + @".png";
                }
                else if (jpegPageRequested)
                {
                    fileName = fileName + @".jpg";
                }
                else if (svgPageRequested)
                {
                    fileName = fileName + @".svgz";
                }
                else if (asJsonRequested)
                {
                    fileName = fileName + @".json";
                }

                internalStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            }

            // Create an intermediate file, this prevents blocking the file from use until processing has completed.
            intermediateFile = this.componentData.GetImageFilePath();

            // The intermediate name follows the same base path and extension rule; when no flag
            // matches, the bare path is used.
            if (pngPageRequested)
            {
                intermediateFile = intermediateFile + @".png";
            }
            else if (jpegPageRequested)
            {
                intermediateFile = intermediateFile + @".jpg";
            }
            else if (svgPageRequested)
            {
                intermediateFile = intermediateFile + @".svgz";
            }
            else if (asJsonRequested)
            {
                intermediateFile = intermediateFile + @".json";
            }

            using (Stream intermediateStream = new FileStream(intermediateFile, FileMode.Create, FileAccess.ReadWrite))
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Serializing the page using the format {1}, response is {2}.", this.componentData.ThreadIdentity, savingFormat.ToString(), intermediateFile);
                        this.logger.LogVerbose(inspectString);
                    }
                }
                // Metadata goes straight to the destination stream, so the intermediate file stays
                // empty and the copy loop below moves nothing.
                if (metadataRequested)
                {
                    this.SerializeSVGToStream(page, internalStream);
                }
                else
                {
                    // Other outputs are saved as the first page of the intermediate file in
                    // OVERWRITE mode.
                    ImGearLicense.L();
                    ImGearFileFormats.SavePage(page, intermediateStream, 0, savingMode, savingFormat, saveOptions);
                }

                intermediateStream.Flush();
                LOG.iLOG.LogVerbose(string.Format("Page Object Length = {0}", intermediateStream.Length));
                // Rewound before copying because saving leaves the position at the end of the
                // file.
                intermediateStream.Seek(0, SeekOrigin.Begin);
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Transferring from the intermediate file {1} to the HTTP response stream.", this.componentData.ThreadIdentity, intermediateFile);
                        this.logger.LogVerbose(inspectString);
                    }
                }

                // One 64 KiB buffer is reused for every chunk.
                byte[] buffer = new byte[65536];

                // Copy bytes in chunks
                long bytesToRead = intermediateStream.Length;
                // Copies in chunks of at most 65536 bytes: a 150000-byte file goes out as 65536,
                // 65536 and 18928 bytes.
                while (bytesToRead > 0)
                {
                    int bytesToReadNow;
                    if (bytesToRead > 65536)
                    {
                        bytesToReadNow = 65536;
                        bytesToRead -= 65536;
                    }
                    else
                    {
                        bytesToReadNow = (int)bytesToRead;
                        bytesToRead = 0;
                    }
                    int bytesRead = intermediateStream.Read(buffer, 0, bytesToReadNow);
                    internalStream.Write(buffer, 0, bytesToReadNow);
                }

                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Finished transferring {1} to the HTTP response stream.", this.componentData.ThreadIdentity, intermediateFile);
                        this.logger.LogVerbose(inspectString);
                    }
                }

                // Explicitly close the intermediate stream to be sure it is released
                intermediateStream.Close();
            }

            // The content type follows the same precedence as the format choice; metadata requests
            // end as JSON and the remaining case as TIFF.
            if (pngPageRequested)
            {
                this.SetContentType(@"image/png");
            }
            else if (jpegPageRequested)
            {
                this.SetContentType(@"image/jpeg");
            }
            else if (svgPageRequested)
            {
                this.SetContentType(@"image/svgz");
            }
            else if (asJsonRequested)
            {
                this.SetContentType(@"application/json;charset=UTF-8");
            }
            else
            {
                this.SetContentType(@"image/tiff");
            }

            // Explicitly close the response stream.
            if (this.componentData.ImageDestinationStream == null)
            {
                // Closed only when it was created above; a stream supplied in componentData
                // belongs to the caller.
                internalStream.Close();
            }

            // Unless intermediate files are to be kept, delete the intermediate file.
            if (!this.keepIntermediateFiles)
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Deleting intermediate file {1}.", this.componentData.ThreadIdentity, intermediateFile);
                        this.logger.LogVerbose(inspectString);
                    }
                }
                // Deleted only after the using block above has closed the file.
                File.Delete(intermediateFile);
            }
            else
            {
                if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Information))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Saving existing intermediate file {1} for profiling.", this.componentData.ThreadIdentity, intermediateFile);
                    this.logger.LogVerbose(inspectString);
                }
            }

            if (this.logger != null)
            {
                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Sent Page.", this.componentData.ThreadIdentity);
                    this.logger.LogVerbose(inspectString);
                }
            }
        }

        /// <summary>
        /// Serializes metadata of the requested page and writes it to the stream.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="internalStream"></param>
        private void SerializeSVGToStream(ImGearPage page, Stream internalStream)
        {
            // Also sets the content type, which SendPage later sets to the same JSON value.
            this.componentData.HttpContentType = "application/json;charset=UTF-8";
            StringBuilder imageInfo = new StringBuilder();
            double pageHRes;
            double pageVRes;
            // Resolution comes from DeterminePageResolution, so a page with no stored resolution
            // reports 72 × 72 here.
            this.DeterminePageResolution(page, out pageHRes, out pageVRes);
            // A 1700 × 2200 8-bit page at 200 dpi produces
            // {isVectorData:false&bitDepth:8&Height:2200&Width:1700&HRes:200&VRes:200&scale:1}.
            imageInfo.Append("{").Append("isVectorData:").Append("false&")
                .Append("bitDepth:").Append(page.DIB.BitDepth).Append("&")
                .Append("Height:").Append(page.DIB.Height).Append("&")
                .Append("Width:").Append(page.DIB.Width).Append("&")
                .Append("HRes:").Append(pageHRes).Append("&")
                .Append("VRes:").Append(pageVRes).Append("&")
                .Append("scale:").Append("1}");
            byte[] bytes = Encoding.UTF8.GetBytes(imageInfo.ToString());
            internalStream.Write(bytes, 0, bytes.Length);
        }

        //============================================================================
        /// <summary>
        /// Add to the pegasus collection.
        /// </summary>
        /// <param name="text">
        /// The data to add to the pegasus collection.
        /// </param>
        //============================================================================
        private void AddToPegColl(string text)
        {
            try
            {
                // Each fragment is UTF-8 encoded and appended at the stream's current position.
                byte[] buffer = Encoding.UTF8.GetBytes(text);

                if (this.componentData.ImageDestinationStream != null)
                {
                    this.componentData.ImageDestinationStream.Write(buffer, 0, buffer.Length);
                }
                else
                {
                    // With no destination stream, the first call creates a file at
                    // GetImageFilePath and stores it as ImageDestinationStream, so later fragments
                    // append to that same file instead of recreating it.
                    String intermediateFile = this.componentData.GetImageFilePath();
                    this.componentData.ImageDestinationStream = new FileStream(intermediateFile, FileMode.Create, FileAccess.ReadWrite);
                    this.componentData.ImageDestinationStream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                    throw new HttpException("Component threw custom exception: " + except.Message);
                }
            }
        }

        //============================================================================
        /// <summary>
        /// Setter for the response content type.
        /// </summary>
        /// <param name="s">
        /// The response content type.
        /// </param>
        //============================================================================
        private void SetContentType(String s)
        {
            this.componentData.HttpContentType = s;
        }

        // Force the page to square pixels by resizing along the smaller resolution.
        private void AdjustPageResolution(ref ImGearPage page)
        {
            double pageHRes;
            double pageVRes;
            // Resolutions come from DeterminePageResolution, so a zero resolution reads as 72.
            this.DeterminePageResolution(page, out pageHRes, out pageVRes);

            // Equal resolutions already mean square pixels, so the page is left unchanged.
            if (pageHRes != pageVRes)
            {
                int xSize = page.DIB.Width, ySize = page.DIB.Height;

                // Physical size in inches along each axis.
                double xDimension = xSize / pageHRes;
                double yDimension = ySize / pageVRes;

                // Force the dimensions to be square

                if (pageHRes > pageVRes)
                {
                    // The axis with the lower resolution is resampled up to the higher one: 1700 ×
                    // 1100 pixels at 200 × 100 dpi is 8.5 × 11 inches, so scale = 11 / 8.5 and
                    // ySize = 1700 × 11 / 8.5 = 2200, giving 1700 × 2200 at 200 × 200 dpi.
                    double scale = yDimension / xDimension;
                    ySize = System.Convert.ToInt32(xSize * scale);
                    // The Y resolution is set equal to X to match the new pixel count along Y.
                    page.DIB.ImageResolution.YNumerator = page.DIB.ImageResolution.XNumerator;
                    page.DIB.ImageResolution.YDenominator = page.DIB.ImageResolution.XDenominator;
                }
                else
                {
                    // Mirror case: the X axis is resampled up to the Y resolution and X takes Y's
                    // resolution.
                    double scale = xDimension / yDimension;
                    xSize = System.Convert.ToInt32(ySize * scale);
                    page.DIB.ImageResolution.XNumerator = page.DIB.ImageResolution.YNumerator;
                    page.DIB.ImageResolution.XDenominator = page.DIB.ImageResolution.YDenominator;
                }

                // Nearest neighbour keeps pixel values unchanged while duplicating or dropping
                // rows or columns.
                ImGearProcessing.Resize(page, xSize, ySize, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
            }

        }

        #region DLL and license registration methods.

        //============================================================================
        /// <summary>
        /// Instantiate, initialize and make necessary calls prior to the component
        /// start being able to process requests. Every page request thread calls
        /// this the first time the thread makes a request. Configuration and
        /// module locations are read once, outside the scope of any images
        /// being processed.
        /// </summary>
        //============================================================================
        private void GetLicenses()
        {
            // Saved so the finally block below can restore it after module loading has changed the
            // current directory.
            string currentDir = Directory.GetCurrentDirectory();
            bool directoryChanged = false;
            // The whole setup runs under the static lock, so instances starting on different
            // threads register formats in the global filter list and change the current directory
            // one at a time.
            lock (femLock)
            {
                if (!this.femInitialized)
                {
                    try
                    {
                        // Setup the component initialization settings
                        this.ParseInitializationSettings();

                        // Get Current ImGear Version To Read AppSettings
                        impVer = PegasusComponent.MajorProductVersion();

                        // Get the properties from the configuration file.
                        const string searchstr = @"ReadImageGearSettingFile";
                        // ReadImageGearSettingFile controls keepIntermediateFiles; only the value
                        // 'true' in any letter case keeps the files.
                        string productSetting = ConfigurationManager.AppSettings.Get(searchstr);

                        Boolean tryPDFSetting = Boolean.TryParse(ConfigurationManager.AppSettings.Get(@"PDFFE_Thumbnail_Scale"), out this.smoothVectorImage);

                        RegistryKey regkey;
                        if (!string.IsNullOrEmpty(productSetting))
                        {
                            this.keepIntermediateFiles = productSetting.ToLower(CultureInfo.InvariantCulture) == @"true";

                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "Thread: {0} ReadImageGearSettingFile property. pngInterplate is {1}.", this.componentData.ThreadIdentity, this.keepIntermediateFiles);
                                    this.logger.LogVerbose(inspectString);
                                }
                            }
                        }

                        regkey = null;
                        string pegasusPDFFEModuleName = @"PegasusPDFFEModulePath";
                        // Configuration is read first; the registry is consulted only for
                        // whichever of the module and resource paths is still empty.
                        this.pdfFEModulePath = ConfigurationManager.AppSettings.Get(pegasusPDFFEModuleName);
                        this.pdfFEResourcePath = ConfigurationManager.AppSettings.Get(@"PegasusPDFFEResourcePath");
                        string systemPDFFEModuleKey = @"PDFFEModulePath";
                        if (string.IsNullOrEmpty(this.pdfFEModulePath) || string.IsNullOrEmpty(this.pdfFEResourcePath))
                        {
                            string pegasusSystemPDFFERoot = @"System\PEGASUS\" + impVer + @"\";
                            const string systemPDFFEAccdbLocation = @"AccessDBLocation";
                            string softwareActComp = @"Software\Drarivan\DrarivanComponents\" + impVer;

                            string defaultPDFFEModuleLocation = pegasusSystemPDFFERoot + systemPDFFEAccdbLocation;
                            try
                            {
                                // Opened read-only from the local machine hive; a missing key
                                // leaves both paths as configured, and a failure is logged without
                                // stopping setup.
                                regkey = Registry.LocalMachine.OpenSubKey(softwareActComp);
                                if (regkey != null)
                                {
                                    if (string.IsNullOrEmpty(this.pdfFEResourcePath))
                                    {
                                        // When the registry has no value, the resource path falls
                                        // back to a default built from the version-specific system
                                        // root.
                                        this.pdfFEResourcePath = (string)regkey.GetValue(systemPDFFEAccdbLocation, defaultPDFFEModuleLocation);
                                    }
                                    if (string.IsNullOrEmpty(this.pdfFEModulePath))
                                    {
                                        this.pdfFEModulePath = (string)regkey.GetValue(systemPDFFEModuleKey, @"");
                                    }
                                }
                            }
                            catch (Exception except)
                            {
                                if (this.logger != null)
                                {
                                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} Unable to open the PDF FE location in the registry', reason '{1}'.", this.componentData.ThreadIdentity, except.Message));
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(this.pdfFEModulePath))
                        {
                            // A leading ~ marks an application-relative path, which MapPath turns
                            // into a physical folder.
                            if (this.pdfFEModulePath[0] == '~')
                            {
                                this.pdfFEModulePath = HostingEnvironment.MapPath(this.pdfFEModulePath);
                            }
                        }

                        if (!string.IsNullOrEmpty(this.pdfFEResourcePath))
                        {
                            if (this.pdfFEResourcePath[0] == '~')
                            {
                                this.pdfFEResourcePath = HostingEnvironment.MapPath(this.pdfFEResourcePath);
                            }
                        }

                        // The current directory is process-wide; it is restored in the finally
                        // block below once module loading is done.
                        if (this.pdfFEModulePath != null && (this.pdfFEModulePath.Length > 0))
                        {
                            // Modify the current directory. PDF FE error recovery should not take us beyond here.
                            Directory.SetCurrentDirectory(this.pdfFEModulePath);
                            // Tells the PDF and DICOM loaders that the directory is already set,
                            // and tells the finally block to restore it.
                            directoryChanged = true;
                            if (this.logger != null)
                            {
                                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                                {
                                    this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "Thread: {0} Setting current directory to '{1}', beyond here PDF FE may fail.", this.componentData.ThreadIdentity, this.pdfFEModulePath));
                                }
                            }
                        }

                        if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Beginning to load common formats.", this.componentData.ThreadIdentity));
                        }

                        try // Guard newer common format dependencing fatal.
                        {
                            // Camera raw support is optional; a failure is logged and the rest of
                            // setup continues.
                            if ((this.featureFlags & FEATURE_CAMERARAW) != 0)
                            {
                                this.GetModuleCommonFormatsAndCameraRAWModules();
                            }
                        }  // End of Guard
                        catch (Exception except)
                        {
                            if (this.logger != null)
                            {
                                this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} FatalError during InitImGearFormats: {1}", this.componentData.ThreadIdentity, except.Message));
                            }
                        }

                        // Guard newer common format dependencing fatal.
                        try
                        {
                            // Common formats require the module root.
                            InitImGearFormats(this.pdfFEModulePath);

                            // Tests FEATURE_COMMONFORMATS and registers the common-formats PNG and
                            // JPEG filters through Filters.Set.
                            if ((this.featureFlags & 256) != 0)
                            {
                                ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreatePngFormat());
                                IImGearFormat newJpegFormat = ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreateJpegFormat());
                            }
                        }  // End of Guard
                        catch (Exception except)
                        {
                            if (this.logger != null)
                            {
                                this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} FatalError during CustomPngCapableCommonFormats: {1}", this.componentData.ThreadIdentity, except.Message));
                            }
                        }

                        // Advanced formats are initialized whatever the feature flags say.
                        try
                        {
                            ImGearAdvancedFormats.Initialize();
                        }
                        catch (Exception except)
                        {
                            if (this.logger != null)
                            {
                                this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Thread: {0} FatalError during ImGearAdvancedFormats: {1}", this.componentData.ThreadIdentity, except.Message));
                            }
                        }

                        // Tests FEATURE_FILEJP2K.
                        if ((this.featureFlags & 16) != 0)
                        {
                            this.ConfigureJp2k();
                        }

                        // Tests FEATURE_CAD.
                        if ((this.featureFlags & 1) != 0)
                        {
                            this.GetCADModules();
                        }

                        // SVG is inserted at the front of the filter list only if absent, with
                        // low-level rendering switched on.
                        if (!ImGearFileFormats.Filters.Contains(ImGearFormats.SVG))
                        {
                            try
                            {
                                ImGearFileFormats.Filters.Insert(0, ImGearSVG.CreateSvgFormat());
                                ImGearFileFormats.Filters.Get(ImGearFormats.SVG).Parameters.GetByName(ImGearSVG.USE_LOW_LEVEL_RENDERING).Value = true;
                                ImGearPresentation.Initialize();
                            }
                            catch (Exception except)
                            {
                                if (this.logger != null)
                                {
                                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "Thread: {0} FatalError during SVG: {1}", this.componentData.ThreadIdentity, except.Message));
                                }
                            }
                        }

                        if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Finished loading common formats.", this.componentData.ThreadIdentity));
                        }
                    }
                    catch (ImGearException except)
                    {
                        if (this.logger != null)
                        {
                            this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                        }
                    }
                }

                // Runs outside the femInitialized test above but still inside the lock;
                // GetPDFFEModules checks the flag itself, and it is still false here because it is
                // only set in the finally block below.
                if ((this.featureFlags & 64) != 0)
                {
                    this.GetPDFFEModules(ref directoryChanged);
                }

                // Tests FEATURE_OFFICE. This loader has no femInitialized check and relies on
                // Contains tests to avoid adding duplicate filters.
                if ((this.featureFlags & 32) != 0)
                {
                    this.GetOfficeModules();
                }

                // Guard newer formats dependencing fatal.
                try
                {
                    // Tests FEATURE_DICOM; the loader may also set the working directory if
                    // nothing earlier did.
                    if ((this.featureFlags & 8) != 0)
                    {
                        this.GetDICOMModules(ref directoryChanged);
                    }
                }  // End of Guard
                catch (ImGearException except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during DICOM dependent formats: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
                finally
                {
                    // Marks setup done even when a loader failed, so later requests on this
                    // instance do not repeat setup.
                    this.femInitialized = true;
                    if (directoryChanged)
                    {
                        // Restores the directory saved at entry, undoing a change made by this
                        // method, GetPDFFEModules or GetDICOMModules.
                        Directory.SetCurrentDirectory(currentDir);
                        directoryChanged = false;
                    }

                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Exited critical section.", this.componentData.ThreadIdentity));
                    }
                }

                try
                {
                    // Runs after the finally block, still under the lock, and tests
                    // FEATURE_ALLREQUEST.
                    if ((this.featureFlags & 4) != 0)
                    {
                        this.ConfigureAllRequestDetection();
                    }
                }  // End of Guard
                catch (ImGearException except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during AllRequestDetection: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Add the CameraRAW formats.
        /// </summary>
        private void GetModuleCommonFormatsAndCameraRAWModules()
        {
            if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
            {
                this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Thread: {0} Loading ImGear CameraRAW formats.", this.componentData.ThreadIdentity));
            }
            // Add Camera Raw support.
            ImGearCameraRawFormats.Initialize();
        }

        /// <summary>
        /// Add the DICOM format and enable its parameters.
        /// </summary>
        private void GetDICOMModules(ref bool workingDir)
        {
            // Only does work before setup is marked complete; GetLicenses calls it while
            // femInitialized is still false.
            if (!this.femInitialized)
            {
                try
                {
                    if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Loading ImGear DICOM format.", this.componentData.ThreadIdentity));
                    }

                    if ((this.featureFlags & 8) != 0)
                    {
                        // Takes the module folder as the working directory unless an earlier step
                        // already did; workingDir is passed by reference so GetLicenses knows to
                        // restore it.
                        if (!workingDir && this.pdfFEModulePath != null)
                        {
                            if (this.pdfFEModulePath.Length > 0)
                            {
                                Directory.SetCurrentDirectory(this.pdfFEModulePath);
                                workingDir = true;
                            }
                        }

                        // Appended at the end of the filter list if it is not already registered.
                        if (!ImGearFileFormats.Filters.Contains(ImGearFormats.DICOM))
                        {
                            ImGearFileFormats.Filters.Add(ImGearDICOM.CreateDICOMFormat());
                        }
                        // native and calibrated are switched on for every DICOM load;
                        // SetFileFormatParameters sets parameters with the same names from the
                        // query for camera raw formats.
                        ImGearFileFormats.Filters.Get(ImGearFormats.DICOM).Parameters.GetByName(@"native").Value = true;
                        ImGearFileFormats.Filters.Get(ImGearFormats.DICOM).Parameters.GetByName(@"calibrated").Value = true;
                    }
                }
                catch (Exception except)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during DICOM dependent formats: {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }
        }

        /// <summary>
        /// Add the PDF and PostScript formats.
        /// </summary>
        private void GetPDFFEModules(ref bool workingDir)
        {
            try
            {
                if (!this.femInitialized)
                {
                    if (this.logger != null)
                    {
                        if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} Loading ImGear PDF formats.", this.componentData.ThreadIdentity));
                        }
                    }

                    // Same working-directory rule as the DICOM loader, sharing the by-reference
                    // flag with GetLicenses.
                    if (!workingDir && this.pdfFEModulePath != null && this.pdfFEModulePath.Length > 0)
                    {
                        Directory.SetCurrentDirectory(this.pdfFEModulePath);
                        workingDir = true;
                    }

                    if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Creating the PDF format.", this.componentData.ThreadIdentity));
                    }

                    if (!string.IsNullOrEmpty(this.pdfFEModulePath) && this.pdfFEModulePath[0] == '~')
                    {
                        this.pdfFEModulePath = HostingEnvironment.MapPath(this.pdfFEModulePath);
                    }

                    // Inserted at index 0, ahead of every filter added before it.
                    if (!ImGearFileFormats.Filters.Contains(ImGearFormats.PDF))
                    {
                        if (string.IsNullOrEmpty(this.pdfFEResourcePath))
                        {
                            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
                        }
                        else
                        {
                            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat(this.pdfFEModulePath));
                        }

                        bool pdfOption;
                        // RENDER_ANNOTATIONS is set only when PDFFE_RenderAnnotations parses as a
                        // boolean; otherwise the filter keeps its default.
                        if (Boolean.TryParse(ConfigurationManager.AppSettings[@"PDFFE_RenderAnnotations"], out pdfOption))
                        {
                            ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(@"RENDER_ANNOTATIONS").Value = pdfOption;
                        }
                    }

                    // Set even when the PDF filter already existed, which turns on per-thread
                    // initialization in ProcessPDFFESettingForThread.
                    this.pdfFESet = true;

                    // Tests FEATURE_PDFPS; the 'pdf2' setting clears only this bit, so PDF stays
                    // while PostScript is left out.
                    if ((this.featureFlags & 128) != 0)
                    {
                        if (!ImGearFileFormats.Filters.Contains(ImGearFormats.PS))
                        {
                            if (string.IsNullOrEmpty(this.pdfFEModulePath))
                            {
                                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());
                            }
                            else
                            {
                                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat(this.pdfFEModulePath));
                            }
                        }
                    }

                    if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Finished loading ImGear PDF formats.", this.componentData.ThreadIdentity));
                    }
                }
            }
            catch (ImGearException except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during PDF: {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }
        }

        /// <summary>
        /// Configure JP2 and JPX formats.
        /// </summary>
        private void ConfigureJp2k()
        {
            // JP2 and JPX are handled independently, each inserted at the front only if missing; a
            // failure with one does not stop the other.
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.JP2))
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Set JPEG 2000 pixel-based tolerance to 0.0001.", this.componentData.ThreadIdentity));
                    }
                }

                try
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearJPEG2K.CreateJP2Format());
                    IImGearFormat jp2Format = ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
                    // The tolerance is set only when Get finds the JP2 filter.
                    if (jp2Format != null)
                    {
                        // Set the JPEG 2000 pixel difference allowed to a low value
                        jp2Format.Parameters.GetByName(ImGearJPEG2K.PIXEL_BASED_TOLERANCE).Value = 0.0001;
                    }
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearJPEG2K: JP2: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            if (!ImageGear.Formats.ImGearFileFormats.Filters.Contains(ImageGear.Formats.ImGearFormats.JPX))
            {
                try
                {
                    ImageGear.Formats.ImGearFileFormats.Filters.Insert(0, ImageGear.Formats.JPEG2K.ImGearJPEG2K.CreateJPXFormat());
                }
                catch (System.Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearJPEG2K: JPX: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Add the Office formats.
        /// </summary>
        private void GetOfficeModules()
        {
            LOG.iLOG.LogVerbose("Thread: {0} Loading ImGear office formats.", this.componentData.ThreadIdentity);
            string officModulePath = ConfigurationManager.AppSettings.Get(@"OfficePath");
            // Office support is initialized from the OfficePath folder only when the named library
            // file exists there; otherwise no Initialize call is made here.
            if (!string.IsNullOrEmpty(officModulePath))
            {
                if (File.Exists(Path.Combine(officModulePath, @"igofccom.dll")))
                {
                    ImGearOffice.Initialize(officModulePath);
                }
            }

            // Word, RTF, PowerPoint and Excel filters are appended at the end of the list, each
            // guarded by Contains and by its own try, so one failure leaves the others in place.
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.Word))
            {
                try
                {
                    ImGearFileFormats.Filters.Add(ImGearOffice.CreateWordFormat());
                }
                catch (Exception except)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during ImGearOffice: Word Initialize(): {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.RTF))
            {
                try
                {
                    int temp = ImGearFileFormats.Filters.Add(ImGearOffice.CreateRTFFormat());
                }
                catch (Exception except)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during ImGearOffice: RTF Initialize(): {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }
            if (!ImageGear.Formats.ImGearFileFormats.Filters.Contains(ImGearFormats.PowerPoint))
            {
                try
                {
                    ImGearFileFormats.Filters.Add(ImGearOffice.CreatePowerPointFormat());
                }
                catch (Exception except)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during ImGearOffice: Power Point Initialize(): {1}", this.componentData.ThreadIdentity, except.Message));
                }

            }
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.ExcelSheet))
            {
                try
                {
                    ImGearFileFormats.Filters.Add(ImGearOffice.CreateExcelFormat());
                }
                catch (Exception except)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError during ImGearOffice: Excel Initialize(): {1}", this.componentData.ThreadIdentity, except.Message));
                }
            }
        }

        /// <summary>
        /// Add CAD formats: CGM, DGN, DWF, DWG, DXF, HPGL, U3D.
        /// </summary>
        private void GetCADModules()
        {
            // Add CGM support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.CGM))
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Loading ImGear CAD formats.", this.componentData.ThreadIdentity));
                    }
                }
                try
                {
                    // Each CAD filter is inserted at index 0 in turn, so the last one inserted
                    // ends up first in the list.
                    ImGearFileFormats.Filters.Insert(0, ImGearCGM.CreateCGMFormat());
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: CGM: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add Microstation DGN support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.DGN))
            {
                try
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearCAD.CreateDGNFormat());
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: DGN: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add Autodesk DWF support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.AutodeskDWF))
            {
                try
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearDWF.CreateDWFFormat());
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearDWF: DWF: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add Autodesk DWG support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.AutodeskDWG))
            {
                try
                {
                    IImGearFormat dwgFormat = ImGearCAD.CreateDWGFormat();
                    if (dwgFormat != null)
                    {
                        // RENDER_LAYOUT is switched on before inserting, and a null result from
                        // the factory inserts nothing.
                        dwgFormat.Parameters.GetByName(ImGearCAD.RENDER_LAYOUT).Value = true;
                        ImGearFileFormats.Filters.Insert(0, dwgFormat);
                    }
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: DWG: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add Autodesk DXF support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.AutodeskDXF))
            {
                try
                {
                    IImGearFormat dxfFormat = ImGearCAD.CreateDXFFormat();
                    if (dxfFormat != null)
                    {
                        dxfFormat.Parameters.GetByName(ImGearCAD.RENDER_LAYOUT).Value = true;
                        ImGearFileFormats.Filters.Insert(0, dxfFormat);
                    }
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: DXF: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add HPGL support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.HPGL))
            {
                try
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearHPGL.CreateHPGLFormat());
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: HPGL: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }

            // Add Universal 3D support
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.U3D))
            {
                try
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearU3D.CreateU3DFormat());
                }
                catch (Exception except)
                {
                    if (this.logger != null)
                    {
                        this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} FatalError during ImGearCAD: U3D: {1}", this.componentData.ThreadIdentity, except.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Add the All Request Detection enabled format(s).
        /// </summary>
        private void ConfigureAllRequestDetection()
        {
            // The Unknown filter is removed and added back, which moves it to the end of the list
            // with its detection setting updated.
            IImGearFormat unk = ImGearFileFormats.Filters.Get(ImGearFormats.Unknown);
            bool state = ImGearFileFormats.Filters.Remove(ImGearFormats.Unknown);
            // Its only caller runs it when FEATURE_ALLREQUEST is set, so detection ends up
            // enabled.
            unk.DetectionEnabled = (this.featureFlags & 4) != 0 ? true : false;
            int temp = ImGearFileFormats.Filters.Add(unk);
        }

        /// <summary>
        /// Determine whether the format is a vector format and whether it is SVG compliant.
        /// </summary>
        /// <param name="docFormat"> the format as returned by ImGearFileFormats.Detect </param>
        private void ProcessFormatForVectorProperties(IImGearFormat docFormat)
        {
            // Every branch assigns all three flags, so nothing carries over from an earlier
            // request: PDF and PostScript set all three; Office formats set vectFormatImage and
            // svgCompliant; DWG, DXF and the other vector formats set only vectFormatImage;
            // everything else clears all three.
            if (docFormat.FormatId == ImGearFormats.PDF || docFormat.FormatId == ImGearFormats.PS)
            {
                this.vectorImage = true;
                this.vectFormatImage = true;
                this.svgCompliant = true;
            }
            else if (docFormat.FormatId == ImGearFormats.RTF || docFormat.FormatId == ImGearFormats.Word ||
                        docFormat.FormatId == ImGearFormats.ExcelSheet || docFormat.FormatId == ImGearFormats.PowerPoint)
            {
                this.vectorImage = false;
                this.vectFormatImage = true;
                this.svgCompliant = true;
            }
            else if (docFormat.FormatId == ImGearFormats.AutodeskDWG || docFormat.FormatId == ImGearFormats.AutodeskDXF)
            {
                this.vectorImage = false;
                this.vectFormatImage = true;
                this.svgCompliant = false;
            }
            else if (docFormat.FormatId == ImGearFormats.AutodeskDWF || docFormat.FormatId == ImGearFormats.DGN ||
                 docFormat.FormatId == ImGearFormats.U3D || docFormat.FormatId == ImGearFormats.HPGL ||
                        docFormat.FormatId == ImGearFormats.CGM || docFormat.FormatId == ImGearFormats.SVG)
            {
                this.vectorImage = false;
                this.vectFormatImage = true;
                this.svgCompliant = false;
            }
            else
            {
                this.vectorImage = false;
                this.vectFormatImage = false;
                this.svgCompliant = false;
            }
        }

        /// <summary>
        /// Setup the configured feature flags for component initialization.
        /// Each feature listed in the configuration is turned off.
        /// </summary>
        private void ParseInitializationSettings()
        {
            //Parse the configuration values from the config file.
            try
            {

                // All Formats by default.
                this.featureFlags = FEATURE_ALL;

                // Some Overrides...
                string featureString = ConfigurationManager.AppSettings[@"FeatureFlags"];
                // A missing or empty FeatureFlags setting keeps all 511 bits set.
                if (!string.IsNullOrEmpty(featureString))
                {
                    // Check for individual format type.
                    featureString = featureString.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    // Lower-casing first makes the feature names match in any letter case.
                    this.pdfFEList = ImageComponentData.TokenizeInput(featureString);
                    // List.Contains compares whole tokens, so 'pdf2' does not match 'pdf'. If the
                    // tokens are cad and office, the flags become 511 - 1 - 32 = 478.
                    if (this.pdfFEList.Contains(@"cad"))
                    {
                        this.featureFlags &= ~FEATURE_CAD;
                    }
                    if (this.pdfFEList.Contains(@"cameraraw"))
                    {
                        this.featureFlags &= ~FEATURE_CAMERARAW;
                    }
                    if (this.pdfFEList.Contains(@"allrequest"))
                    {
                        this.featureFlags &= ~FEATURE_ALLREQUEST;
                    }
                    if (this.pdfFEList.Contains(@"dicom"))
                    {
                        this.featureFlags &= ~FEATURE_DICOM;
                    }
                    if (this.pdfFEList.Contains(@"filejp2k"))
                    {
                        this.featureFlags &= ~FEATURE_FILEJP2K;
                    }
                    if (this.pdfFEList.Contains(@"office"))
                    {
                        this.featureFlags &= ~FEATURE_OFFICE;
                    }
                    if (this.pdfFEList.Contains(@"pdf2"))
                    {
                        this.featureFlags &= ~FEATURE_PDFPS;
                    }
                    // pdf clears both the PDF and the PostScript bits: 511 - 64 - 128 = 319.
                    if (this.pdfFEList.Contains(@"pdf"))
                    {
                        this.featureFlags &= ~FEATURE_PDFPS;
                        this.featureFlags &= ~FEATURE_PDF;
                    }
                    // vectors clears FEATURE_COMMONFORMATS, the 256 bit.
                    if (this.pdfFEList.Contains(@"vectors"))
                    {
                        this.featureFlags &= ~FEATURE_COMMONFORMATS;
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                    throw except;
                }
            }

        }
        #endregion

        /// <summary>
        /// Loads the requested page and prepares it for sending: kept unrasterized for SVG requests
        /// on SVG compliant formats, otherwise rasterized or configured according to format, then
        /// reduced to 8 bits per channel. It sets vectorImage, vectFormatImage, svgCompliant and
        /// thumbnail, which callers read afterwards.
        /// </summary>
        private ImGearPage RequestPageImage(Stream sourceStream)
        {
            try
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Requesting a page from file.", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }
                }

                // The format is detected again for this request, and
                // ProcessFormatForVectorProperties then resets all three vector flags.
                IImGearFormat pageFormat = ImGearFileFormats.Detect(sourceStream);
                this.ProcessFormatForVectorProperties(pageFormat);

                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        this.logger.LogVerbose(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} Proccess the Format for vector properties: actualVectorImage[{1}], actualVectFormatImage[{2}].", this.componentData.ThreadIdentity,
                            vectorImage, vectFormatImage));
                    }
                }

                NameValueCollection nvc = this.componentData.QueryOptions;
                ImGearLoadOptions options = new ImGearLoadOptions();
                options.Format = pageFormat.FormatId;
                ImGearLicense.L();
                ImGearDocument loadedDocument = null;
                ImGearPage loadedPage = null;

                // Office formats go through the retrying loader; both paths load one page starting
                // at PageIndex, which is why Pages[0] is taken.
                if (pageFormat.FormatId == ImGearFormats.RTF || pageFormat.FormatId == ImGearFormats.Word
                    || pageFormat.FormatId == ImGearFormats.PowerPoint || pageFormat.FormatId == ImGearFormats.ExcelSheet)
                {
                    loadedDocument = this.SafeServerLoadImGearDocument(sourceStream, options);
                    loadedPage = loadedDocument.Pages[0];
                }
                else
                {
                    loadedDocument = ImGearFileFormats.LoadDocument(sourceStream, (int)this.componentData.PageIndex, 1, options);
                    loadedPage = loadedDocument.Pages[0];
                }

                // An SVG compliant page requested as SVG is returned without rasterizing.
                string thumbnailString = nvc[@"docType"];
                // A missing docType becomes 'false' so the prefix test below runs on a non-null
                // string and fails.
                if (!string.IsNullOrEmpty(thumbnailString))
                {
                    thumbnailString = thumbnailString.ToLower();
                }
                else
                {
                    thumbnailString = @"false";
                }
                // SVG output for an SVG compliant format returns here, before rasterizing,
                // bit-depth reduction and document disposal.
                if (thumbnailString.StartsWith(@"application/svg", System.StringComparison.OrdinalIgnoreCase) &&
                    this.svgCompliant)
                {
                    this.thumbnail = true;
                    return loadedPage;
                }
                this.thumbnail = false;

                // Branch order matters: PDF and PostScript are caught first through vectorImage,
                // Office formats next, SVG before the general vectFormatImage case it also
                // satisfies, and camera raw or DNG last.
                if (this.vectorImage)
                {
                    this.ScaleVectorImageForThumbnail(ref loadedPage);
                }
                else if (pageFormat.FormatId == ImGearFormats.RTF ||
                         pageFormat.FormatId == ImGearFormats.Word ||
                         pageFormat.FormatId == ImGearFormats.PowerPoint ||
                         pageFormat.FormatId == ImGearFormats.ExcelSheet)
                {
                    this.ScaleReflowPageImage(ref loadedPage, pageFormat, nvc);
                }
                else if (pageFormat.FormatId == ImGearFormats.SVG)
                {
                    this.ScaleSVG(ref loadedPage);
                }
                else if (this.vectFormatImage)
                {
                    this.SetVectorGraphicsType(ref loadedPage, pageFormat, nvc);
                }
                else if (ImGearFileFormats.IsCameraRawFormat(pageFormat) || pageFormat.FormatId == ImGearFormats.DNG)
                {
                    // Camera raw and DNG filter parameters are taken from the query values.
                    this.SetFileFormatParameters(pageFormat, nvc);
                }

                if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Forced Rasterization page size is {1} x {2}.", this.componentData.ThreadIdentity,
                        loadedPage.DIB.Width, loadedPage.DIB.Height);
                    this.logger.LogVerbose(inspectString);
                }

                // Down-scale RGB images with more than 8 bits per channel
                if (this.ScaleDown11Images(ref loadedPage))
                {
                    if (this.logger != null && this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Thread: {0} ImGearColorModeOption: RGB 11-->RGB 8.", this.componentData.ThreadIdentity);
                        this.logger.LogVerbose(inspectString);
                    }
                }
                else
                {
                    // Scale all other images with ChangeChannelDepths
                    if (this.ScaleDownImages(ref loadedPage) && this.logger != null)
                    {
                        if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                        {
                            string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Thread: {0} ImGearChangeChannelDepths: 8,8,8,8-->8,8,8.", this.componentData.ThreadIdentity);
                            this.logger.LogVerbose(inspectString);
                        }
                    }
                }

                // These document types are disposed here because the page returned by this point
                // is the rasterized one produced above; other documents are disposed by the
                // handler after sending.
                if (loadedDocument is ImGearWordDocument ||
                    loadedDocument is ImGearPowerPointDocument ||
                    loadedDocument is ImGearExcelBookDocument ||
                    loadedDocument is ImGearPDFDocument)
                {
                    loadedDocument.Dispose();
                }

                return loadedPage;
            }
            catch (ImGearException except)
            {
                if (this.logger != null)
                {
                    this.logger.LogError(3, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} FatalError: {1}", this.componentData.ThreadIdentity, except.Message));
                    throw except;
                }
            }

            return null;
        }

        //============================================================================
        /// <summary>
        /// SafeServerLoadImGearDocument will attempt loading the document, taking a
        /// delay between each failure.
        /// </summary>
        /// <param name="sourceStream"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        //============================================================================
        private ImGearDocument SafeServerLoadImGearDocument(Stream sourceStream, ImGearLoadOptions options)
        {
            ImGearDocument loadedDocument = null;
            // Retries only on TooManyPagesError, pausing 100 ms each time; any other error, or
            // that error on the 50th attempt, is rethrown.
            for (int ii = 0; ii < numberOfRetries; ii++)
            {
                try
                {
                    // Loads one page starting at PageIndex; success breaks out of the loop with
                    // the document.
                    loadedDocument = ImGearFileFormats.LoadDocument(sourceStream, (int)this.componentData.PageIndex, 1, options);
                    break;
                }
                catch (ImGearException iex)
                {
                    if (iex.ErrorCode == ImGearErrorCodes.TooManyPagesError && ii != numberOfRetries - 1)
                    {
                        int delay = 100;
                        System.Threading.Thread.Sleep(delay);
                        continue;
                    }
                    throw iex;
                }
            }
            return loadedDocument;
        }

        //============================================================================
        /// <summary>
        /// Rasterizes a PDF page with smoothing, at the PDF format resolution, or
        /// rasterizes only the crop box for crop requests.
        /// </summary>
        /// <param name="page"></param>
        //============================================================================
        private void ScaleVectorImageForThumbnail(ref ImGearPage page)
        {
            double scale;
            double scale1;

            // get new width and height
            ImGearFormatParameters formatParameters = ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters;
            // Rasterization resolution comes from the global PDF filter's RESOLUTION_X and
            // RESOLUTION_Y, each falling back to 72 when below 0.0001.
            scale = Convert.ToDouble((int)formatParameters.GetByName(ImGearPDF.RESOLUTION_X).Value);
            if (scale < 0.0001)
            {
                scale = dpi;
            }
            scale1 = Convert.ToDouble((int)formatParameters.GetByName(ImGearPDF.RESOLUTION_Y).Value);
            if (scale1 < 0.0001)
            {
                scale1 = dpi;
            }
            ImGearPDFSmoothFlags pSmoothFlags = ImGearPDFSmoothFlags.Text | ImGearPDFSmoothFlags.Image;
            // Text and image smoothing are set on the global PDF filter parameters before
            // rasterizing.
            formatParameters.GetByName(ImGearPDF.SMOOTHING).Value = pSmoothFlags;

            // Rasterize
            if (this.logger != null)
            {
                if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                {
                    string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Rasterizing page.", this.componentData.ThreadIdentity);
                    this.logger.LogVerbose(inspectString);
                }
            }
            // The cast assumes the page is an ImGearPDFPage; callers reach this method only when
            // vectorImage is set.
            ImGearPDFPage pdfPage = (ImGearPDFPage)page;
            ImGearPage destPage;
            // Scale and Full requests rasterize the whole page; ScaleCrop rasterizes only the crop
            // box.
            if (this.componentData.Action != ImageAction.ScaleCrop)
            {
                destPage = pdfPage.Rasterize(page.DIB.BitDepth, Convert.ToInt32(scale), Convert.ToInt32(scale1));
                // Recompute the scale since Rasterize has no PDF Scaling member.
                scale = Convert.ToDouble((int)formatParameters.GetByName(ImGearPDF.RESOLUTION_X).Value);
                // ImageScale is rewritten against the rasterized width. With a filter resolution
                // of 144, a source width of 612, ImageScale 1 and a 1224-pixel raster, it becomes
                // 612 × (72 / 144) × 1 / 1224 = 0.25.
                double newScale = (pdfPage.DIB.Width * (dpi / scale)) * this.componentData.ImageScale / destPage.DIB.Width;
                this.componentData.ImageScale = newScale;
            }
            else
            {
                ImGearSize rasterSize = new ImGearSize();
                rasterSize.Width = Convert.ToInt32(this.componentData.ImageCropBox.Width);
                rasterSize.Height = Convert.ToInt32(this.componentData.ImageCropBox.Height);

                ImGearDoublePoint offset = new ImGearDoublePoint(this.componentData.ImageCropBox.X, (double)this.componentData.ImageCropBox.Y);
                // The crop box supplies both the offset and the raster size, and the resolutions
                // are passed as doubles here, unlike the whole-page path above, which converts
                // them to integers.
                destPage = pdfPage.Rasterize(offset, rasterSize, page.DIB.BitDepth, scale, scale1);
            }

            // The source PDF page is disposed and the caller's reference is replaced by the raster
            // page.
            pdfPage.Dispose();
            page = destPage;
        }

        //============================================================================
        /// <summary>
        /// Setup the Reflow format paging and rasterize the page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="format"></param>
        //============================================================================
        private void ScaleReflowPageImage(ref ImGearPage page, IImGearFormat format, NameValueCollection queryValues)
        {
            // get new width and height
            double scale = Convert.ToDouble(page.DIB.ImageResolution.XNumerator) / Convert.ToDouble(page.DIB.ImageResolution.XDenominator);
            // Falls back to 72 when the page reports less than 0.0001.
            if (scale < 0.0001)
            {
                scale = dpi;
            }
            double scale1 = scale = Convert.ToDouble(page.DIB.ImageResolution.YNumerator) / Convert.ToDouble(page.DIB.ImageResolution.YDenominator);
            if (scale1 < 0.0001)
            {
                scale1 = dpi;
            }

            if (format.FormatId == ImGearFormats.RTF || format.FormatId == ImGearFormats.Word)
            {
                ImGearWordPage dest = (ImGearWordPage)page;
                page = dest.Rasterize(scale, scale1);
            }
            else if (format.FormatId == ImGearFormats.ExcelSheet)
            {
                ImGearExcelBookPage dest = (ImGearExcelBookPage)page;
                // Repaginate runs first because it stores reflowPageSize, excelPageOrder and
                // excelSheetIndex, which the next call and the page lookup read.
                if (this.Repaginate(queryValues))
                {
                    using (ImGearDocument repaginatedDocument = this.RequestRepaginatedDocument(page, (int)this.reflowPageSize.Width,
                        (int)this.reflowPageSize.Height, this.excelPageOrder))
                    {
                        // Takes the page at excelSheetIndex in the repaginated document; that
                        // document is disposed once the page has been rasterized.
                        ImGearExcelSheetPage destpage = (ImGearExcelSheetPage)repaginatedDocument.Pages[this.excelSheetIndex];
                        page = destpage.Rasterize(scale, scale1);
                    }
                }
                else
                {
                    page = dest.Rasterize(scale, scale1);
                }
            }
            else
            {  /* ImGearFormats.PowerPoint; nothing else should get here */
                ImGearPowerPointPage dest = (ImGearPowerPointPage)page;
                page = dest.Rasterize(scale, scale1);
            }
            // With the scale reset to 1, the resize step in ScaleImageRequest and
            // ScaleCropImageRequest is skipped for these pages.
            this.componentData.ImageScale = 1;
        }

        //============================================================================
        /// <summary>
        /// Select the graphics type used to render a vector page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="format"></param>
        //============================================================================
        private void SetVectorGraphicsType(ref ImGearPage page, IImGearFormat format, NameValueCollection queryValues)
        {
            // Only ImGearVectPage pages are switched to GDI rendering; other pages pass through
            // unchanged.
            if (page is ImGearVectPage)
            {
                ((ImGearVectPage)page).VectorData.GraphicsType = ImGearVectGraphics.GDI;
            }
        }

        //============================================================================
        /// <summary>
        /// Rasterize a vector page at its own resolution.
        /// </summary>
        /// <param name="page"></param>
        //============================================================================
        private void ScaleSVG(ref ImGearPage page)
        {
            // Only vector pages are rasterized and raster pages are left as they are, which lets
            // ThumbnailImageRequest call this on any page.
            if (page is ImGearVectorPage)
            {
                double scale;
                double scale1;

                // The raster copy keeps the source page's bit depth.
                int originalPageBitDepth = page.DIB.BitDepth;

                // Get width and height
                this.DeterminePageResolution(page, out scale, out scale1);

                // Rasterize
                ImGearRasterPage newpage = ((ImGearVectorPage)page).Rasterize(originalPageBitDepth, (int)scale, (int)scale1);
                // The caller's reference now points at the raster page, made at the resolution
                // truncated to whole dpi, so 72.9 becomes 72.
                page = newpage;
            }
        }

        //============================================================================
        /// <summary>
        /// Sets format specific parameters from the query values.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="queryValues"></param>
        //============================================================================
        private void SetFileFormatParameters(IImGearFormat format, NameValueCollection queryValues)
        {
            try
            {
                string threadName = null;
                string threadValue = null;

                // Get the format parameters
                ImGearFormatParameters formatParams = ImGearFileFormats.Filters.Get(format.FormatId).Parameters;

                // With a null query nothing changes. Values are written to the global filter
                // parameters, so they stay in effect for later loads of this format.
                if (queryValues != null)
                {
                    // If not supplied, make the default action Enable.
                    threadName = @"native";
                    // Each option is true when the query value is 'true' in any letter case, false
                    // for any other non-empty text such as 'yes', and true when absent or empty.
                    threadValue = queryValues[threadName];
                    if (!string.IsNullOrEmpty(threadValue))
                    {
                        threadValue = threadValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        formatParams.GetByName(threadName).Value = (threadValue == @"true") ? true : false;
                    }
                    else
                    {
                        formatParams.GetByName(threadName).Value = true;
                    }

                    threadName = @"calibrated";
                    threadValue = queryValues[threadName];
                    if (!string.IsNullOrEmpty(threadValue))
                    {
                        threadValue = threadValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        formatParams.GetByName(threadName).Value = (threadValue == @"true") ? true : false;
                    }
                    else
                    {
                        formatParams.GetByName(threadName).Value = true;
                    }

                    threadName = @"tRNS_smallest";
                    threadValue = queryValues[threadName];
                    if (!string.IsNullOrEmpty(threadValue))
                    {
                        threadValue = threadValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        formatParams.GetByName(threadName).Value = (threadValue == @"true") ? true : false;
                    }
                    else
                    {
                        formatParams.GetByName(threadName).Value = true;
                    }

                    // embedded_preview applies to DNG only.
                    if (format.FormatId == ImGearFormats.DNG)
                    {
                        threadName = @"embedded_preview";
                        threadValue = queryValues[threadName];
                        if (!string.IsNullOrEmpty(threadValue))
                        {
                            threadValue = threadValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            formatParams.GetByName(threadName).Value = (threadValue == @"true") ? true : false;
                        }
                        else
                        {
                            formatParams.GetByName(threadName).Value = true;
                        }
                    }
                }
            }
            catch (Exception except)
            {
                if (this.logger != null)
                {
                    if (this.logger.LogEnabled(System.Diagnostics.SourceLevels.Verbose))
                    {
                        string inspectString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Thread: {0} Exception: {1}", this.componentData.ThreadIdentity, except.Message);
                        this.logger.LogError(3, inspectString);
                    }
                }
            }


        }

        //============================================================================
        /// <summary>
        /// RGB images with more than 8 bits per channel are scaled down.
        /// </summary>
        //============================================================================
        private bool ScaleDown11Images(ref ImGearPage page)
        {
            // Returns true for any RGB page with at most 32 bits per channel, even when nothing
            // was converted, so RequestPageImage's ScaleDownImages branch handles only non-RGB
            // pages, RGB pages over 32 bits per channel and vector-format pages.
            bool bitDepth16 = false;

            // Check for 10 or 11 RGB images
            if (!vectorImage && !vectFormatImage)
            {
                bitDepth16 = ((page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.RGB) && (page.DIB.BitsPerChannel <= 32));
                if (bitDepth16)
                {
                    // Only pages deeper than 8 bits per channel are converted, such as 16-bit RGB.
                    if (page.DIB.BitsPerChannel > 8)
                    {
                        this.ScaleDown11Image(ref page);
                    }
                }
            }

            return bitDepth16;
        }

        //============================================================================
        /// <summary>
        /// ScaleDown11Image uses the DICOM display summary LUT, when available, to
        /// scale the image down into an 8 bit image.
        /// </summary>
        /// <param name="page"></param>
        //============================================================================
        private void ScaleDown11Image(ref ImGearPage page)
        {
            ImGearRasterPage rasterPage = page as ImGearRasterPage;
            // The DICOM display step runs only when the DICOM filter is registered.
            if (ImGearFileFormats.Filters.Contains(ImGearFormats.DICOM)) // if DICOM format is loaded.
            {
                ImGearDICOMDisplaySettings disp = rasterPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
                // A page without display settings gets new ones with an automatic VOI transform;
                // existing settings are refreshed only when they already carry a VOI LUT.
                if (disp == null)
                {
                    rasterPage.DICOMDisplaySettings = new ImGearDICOMDisplaySettings();
                    disp = rasterPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
                    disp.SetAutoVOITransform(rasterPage);
                    disp.UpdateDisplaySummaryLUT(rasterPage.DIB);
                }
                else if (disp != null && disp.VOI != null && disp.VOI.LUT != null) // if image contains LUT, keep it
                {
                    disp.SetAutoVOITransform(rasterPage);
                    disp.UpdateDisplaySummaryLUT(rasterPage.DIB);
                }
            }
            // Cloned so the array handed to ChangeChannelDepths is separate from the DIB's. Only
            // the colour channels are set to 8, so 16,16,16,16 with three colour channels becomes
            // 8,8,8,16.
            int[] channelDepths = (int[])rasterPage.DIB.ChannelDepths.Clone();
            for (int ii = 0; ii < rasterPage.DIB.ColorSpace.ColorChannelCount; ii++)
            {
                channelDepths[ii] = 8;
            }
            ImGearRasterProcessing.ChangeChannelDepths(rasterPage, channelDepths);
        }

        //============================================================================
        /// <summary>
        /// All images with more than 8 bits per channel are scaled down to 8 bit
        /// </summary>
        //============================================================================
        private bool ScaleDownImages(ref ImGearPage page)
        {
            // Applies to any page over 8 bits per channel, using the same colour-channel rule as
            // ScaleDown11Image but without the DICOM step.
            bool scaled = false;
            if (page.DIB.BitsPerChannel > 8)
            {
                scaled = true;
                ImGearRasterPage rasterPage = page as ImGearRasterPage;
                int[] channelDepths = (int[])rasterPage.DIB.ChannelDepths.Clone();
                for (int ii = 0; ii < rasterPage.DIB.ColorSpace.ColorChannelCount; ii++)
                {
                    channelDepths[ii] = 8;
                }
                ImGearRasterProcessing.ChangeChannelDepths(rasterPage, channelDepths);
            }
            return scaled;
        }

        /// <summary>
        /// Reads excel_page_view, stores the repagination settings on the instance and returns
        /// whether to repaginate. When the option is absent, repagination uses the defaults; when
        /// present without 'true', there is none; when present with 'true', sub-values are parsed
        /// from the same string.
        /// </summary>
        private bool Repaginate(NameValueCollection queryValues)
        {
            string queryValue = queryValues[@"excel_page_view"];
            if (!string.IsNullOrEmpty(queryValue))
            {
                queryValue = queryValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                // The option is searched as one lower-cased string, for example
                // 'true&page_width=1000&page_height=800&pagination_order=2'.
                if (queryValue.Contains(@"true"))
                {
                    int repaginatePageIndex = 0;
                    // These local defaults match the initial reflowPageSize.
                    int pageWidth = 816;
                    int pageHeight = 1056;
                    int excelSheetIndex = 0;
                    int excelPaginationOrder = 0;
                    string queryPiece;
                    if (queryValue.Contains(@"page_width"))
                    {
                        // Each key is located, and the text after the next '=' is taken up to the
                        // next '&' or the end: in the example, page_width yields '1000' and
                        // page_height yields '800'.
                        repaginatePageIndex = queryValue.IndexOf(@"page_width");
                        repaginatePageIndex = queryValue.IndexOf(@"=", repaginatePageIndex);
                        queryPiece = queryValue.Substring(repaginatePageIndex + 1, queryValue.Length - (repaginatePageIndex + 1));
                        repaginatePageIndex = queryPiece.IndexOf(@"&", 0);
                        // An '&' at index 0 is treated like no '&', so the rest of the string is
                        // taken.
                        repaginatePageIndex = (repaginatePageIndex > 0) ? repaginatePageIndex : queryPiece.Length;
                        queryPiece = queryPiece.Substring(0, repaginatePageIndex);
                        Int32.TryParse(queryPiece, out pageWidth);
                    }

                    if (queryValue.Contains(@"page_height"))
                    {
                        repaginatePageIndex = queryValue.IndexOf(@"page_height");
                        repaginatePageIndex = queryValue.IndexOf(@"=", repaginatePageIndex);
                        queryPiece = queryValue.Substring(repaginatePageIndex + 1, queryValue.Length - (repaginatePageIndex + 1));
                        repaginatePageIndex = queryPiece.IndexOf(@"&", 0);
                        repaginatePageIndex = (repaginatePageIndex > 0) ? repaginatePageIndex : queryPiece.Length;
                        queryPiece = queryPiece.Substring(0, repaginatePageIndex);
                        Int32.TryParse(queryPiece, out pageHeight);
                    }

                    if (queryValue.Contains(@"page_index"))
                    {
                        repaginatePageIndex = queryValue.IndexOf(@"page_index");
                        repaginatePageIndex = queryValue.IndexOf(@"=", repaginatePageIndex);
                        queryPiece = queryValue.Substring(repaginatePageIndex + 1, queryValue.Length - (repaginatePageIndex + 1));
                        repaginatePageIndex = queryPiece.IndexOf(@"&", 0);
                        repaginatePageIndex = (repaginatePageIndex > 0) ? repaginatePageIndex : queryPiece.Length;
                        queryPiece = queryPiece.Substring(0, repaginatePageIndex);
                        bool success = Int32.TryParse(queryPiece, out excelSheetIndex);
                    }

                    if (queryValue.Contains(@"pagination_order"))
                    {
                        repaginatePageIndex = queryValue.IndexOf(@"pagination_order");
                        repaginatePageIndex = queryValue.IndexOf(@"=", repaginatePageIndex);
                        queryPiece = queryValue.Substring(repaginatePageIndex + 1, queryValue.Length - (repaginatePageIndex + 1));
                        repaginatePageIndex = queryPiece.IndexOf(@"&", 0);
                        repaginatePageIndex = (repaginatePageIndex > 0) ? repaginatePageIndex : queryPiece.Length;
                        queryPiece = queryPiece.Substring(0, repaginatePageIndex);
                        bool success = Int32.TryParse(queryPiece, out excelPaginationOrder);
                    }

                    this.repaginate = true;
                    this.reflowPageSize = new Size(pageWidth, pageHeight);
                    this.excelSheetIndex = excelSheetIndex;
                    // Any nonzero order collapses to 1, so pagination_order=2 stores 1.
                    this.excelPageOrder = (excelPaginationOrder == 0) ? 0 : 1;
                }
                else
                {
                    // Size, sheet index and order keep their previous values in this case.
                    this.repaginate = false;
                }
            }
            else
            {
                // Without the option, repagination is on and the size, sheet index and order are
                // reset to their defaults.
                this.repaginate = true;
                this.reflowPageSize = new Size(816, 1056);
                this.excelSheetIndex = 0;
                this.excelPageOrder = 0;
            }
            return this.repaginate;
        }
    }
}
