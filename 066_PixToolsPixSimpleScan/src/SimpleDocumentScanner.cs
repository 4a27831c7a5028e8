using System;
using System.IO;
using PixTools.PixCore;
using PixTools.PixScan;
using PixTools.PixDoc;


namespace PixTools.PixSimpleScan
{
    /// <summary>
    /// Writes each page to an image file through a second pipe and adds the written page to the
    /// given document.
    /// </summary>
    public class SimpleDocumentScanner : ScannerBase
    {

        #region associated class - SaveParameters
        /// <summary>
        /// Defaults: the user's Personal folder, prefix "picture", TIFF, multipage. Multipage needs
        /// a file type with the MultiPage feature.
        /// </summary>
        public class SaveParameters
        {
            public static string DefaultFolderName
            {
                get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
            }
            public static string DefaultFileNamePrefix { get { return "picture"; } }
            public static PixFileType DefaultFileType { get { return PixFileType.Tiff; } }
            public static bool DefaultMultipage { get { return true; } }
            #region members and properties

            private string m_FolderName = DefaultFolderName;
            private string m_FileNamePrefix = DefaultFileNamePrefix;
            private PixFileType m_FileType = DefaultFileType;
            private bool m_Multipage = DefaultMultipage;

            public string FolderName
            {
                get { return m_FolderName; }
                set { m_FolderName = value; }
            }
            public string FileNamePrefix
            {
                get { return m_FileNamePrefix; }
                set { m_FileNamePrefix = value; }
            }
            public PixFileType FileType
            {
                get { return m_FileType; }
                set { m_FileType = value; }
            }
            public bool Multipage
            {
                get { return m_Multipage; }
                set { m_Multipage = value; }
            }

            #endregion
        }
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of SimpleDocumentScanner class with a specified scan driver.
        /// </summary>
        /// <param name="scanner">The scan driver to use while scanning.</param>
        public SimpleDocumentScanner(ScanDriver scanner) : base(scanner) { }

        /// <summary>
        /// Initializes a new instance of SimpleDocumentScanner class with a specified file driver.
        /// </summary>
        /// <param name="fileDriver">The file driver to use while scanning.</param>
        public SimpleDocumentScanner(ReadFileDriver fileDriver) : base(fileDriver) { }

        #endregion

        #region overriden functions

        /// <summary>
        /// The drivers live only for this call; the write pipe and the open-file flag are reset in
        /// finally so a second Scan starts fresh.
        /// </summary>
        public void Scan(PixDocument document)
        {
            // Must be non-null before pages arrive, since ProcessScannedPage adds to it without a
            // check.
            m_CurrentDocument = document;

            using (m_WriteDriver = new WriteFileDriver())
            using (m_fromImageDriver = new FromPixImageDriver())
            {
                try
                {
                    ScanBase();
                }
                finally
                {
                    // The write pipe is created lazily on the first page, so it stays null when no
                    // page was scanned.
                    if (m_writePipe != null)
                    {
                        m_writePipe.Dispose();
                        m_writePipe = null;
                    }
                    // Disposing the write driver ends the file, so the flag is cleared to make the
                    // next Scan open a new file.
                    isFileOpened = false;
                }
            }
        }

        /// <summary>
        /// This function is called to process a page.
        /// The return value of the overriden function indicates whether to continue scanning.
        /// </summary>
        /// <param name="pageSide">The current page.</param>
        /// <returns>Value that indicates whether to continue scanning.</returns>
        public override ScanFlowType ProcessScannedPage(PageSide pageSide)
        {
            // Open the dest file. The check is performed inside.
            OpenImageFile();

            // Set the source stream to the source driver.
            m_fromImageDriver.PixImage = pageSide.PrimaryStream;

            // The pipe process definition if  needed
            if (m_writePipe == null)
            {
                // Made once and reused; later pages only swap the source image.
                m_writePipe = new PipeProcess(m_fromImageDriver, m_WriteDriver);
            }

            // Approximate save settings
            ColorFormat approxColor;
            PixCompression approxCompression;
            // Adjusts color and compression to the page's real format, overriding the settings
            // OpenImageFile chose from the scanner.
            WriteFileDriver.ApproximateSaveSettings(m_WriteDriver.FileType,
                pageSide.PrimaryStream.ColorFormat, m_WriteDriver.Compression.Value,
                out approxColor, out approxCompression);
            m_WriteDriver.ColorFormat = approxColor;
            m_WriteDriver.Compression.Value = approxCompression;

            // Performing the method on the pipe process.
            PageSide p_page = m_writePipe.Run();
            // Adds the page that came out of the write pipe, not the scanned stream.
            m_CurrentDocument.Add(p_page);

            // Always continues; stopping is left to service events.
            return ScanFlowType.ContinueScan;
        }

        #endregion

        #region private functions

        /// <summary>
        /// For multipage mode the name is fixed, for example picture.tif. Otherwise each call
        /// increments a counter, giving picture0.tif, picture1.tif and so on.
        /// </summary>
        private string GetImageFileName()
        {
            // A build of the file name path, different for single file and for multipage-file.
            string fileName = Path.Combine(m_Param.FolderName, m_Param.FileNamePrefix);
            // Multipage mode does not advance m_NumFile, so repeated calls compare equal in
            // OpenImageFile.
            if (m_Param.Multipage)
            {
                return String.Format("{0}.{1}", fileName, WriteFileDriver.SupportedFileTypes[m_Param.FileType].FileExtension);
            }

            // Post-increment: every call in single-file mode uses up a number, even when the name
            // is only built for a comparison.
            return String.Format("{0}{1}.{2}", fileName, m_NumFile++, WriteFileDriver.SupportedFileTypes[m_Param.FileType].FileExtension);
        }

        /// <summary>
        /// Function used to close image file.
        /// </summary>
        private void CloseImageFile()
        {
            m_WriteDriver.CloseFile();
            isFileOpened = false;
        }

        /// <summary>
        /// Throws when multipage is requested for a type without the MultiPage feature; DoScan
        /// rethrows this to the caller.
        /// </summary>
        private void CheckMultipageFeature()
        {
            if ((PixFileTypeFeatures.MultiPage != (WriteFileDriver.SupportedFileTypes[m_Param.FileType].Features & PixFileTypeFeatures.MultiPage)) && m_Param.Multipage)
            {
                throw new PixInvalidParameterException();
            }
        }

        /// <summary>
        /// Opens image file for saving.
        /// </summary>
        private void OpenImageFile()
        {
            // Checked on every page because SaveParameters can change between pages.
            CheckMultipageFeature();

            // We have to open a file here
            if (!m_Param.Multipage || !isFileOpened)
            {
                // In single-file mode each page gets a new created file; in multipage mode pages
                // are appended after the last one.
                m_WriteDriver.OpenFile(GetImageFileName(), m_Param.FileType,
                    (m_Param.Multipage ? OpenFileMode.ModeCreateAppendMultipage : OpenFileMode.ModeCreate));
                m_WriteDriver.InsertMode = PageInsertMode.InsertAfter;
                isFileOpened = true;
            }
            else if(isFileOpened && m_WriteDriver.FileName != GetImageFileName())
            {
                // The folder or prefix changed mid-scan, so the old file is closed and the method
                // recurses once to open the new name.
                CloseImageFile();
                OpenImageFile();
            }

            // Approximate save settings
            ColorFormat approxColor;
            PixCompression approxCompression;
            // These are based on the scanner's settings; ProcessScannedPage later overrides them
            // from the actual page.
            WriteFileDriver.ApproximateSaveSettings(m_Param.FileType,
                CurrentDriver.ColorFormat, CurrentDriver.Compression.Value,
                out approxColor, out approxCompression);
            m_WriteDriver.ColorFormat = approxColor;
            m_WriteDriver.Compression.Value = approxCompression;
        }

        #endregion

        #region private members

        /// <summary>
        /// Set by Scan or through CurrentDocument; must not be null when pages are processed.
        /// </summary>
        private PixDocument m_CurrentDocument;
        private SaveParameters m_Param = new SaveParameters();
        /// <summary>
        /// Not reset between scans, so single-file numbering goes on across calls.
        /// </summary>
        private int m_NumFile = 0;
        private WriteFileDriver m_WriteDriver;
        private bool isFileOpened = false;
        private FromPixImageDriver m_fromImageDriver;
        private PipeProcess m_writePipe;
        #endregion

        #region public properties

        /// <summary>
        /// Sets current document.
        /// </summary>
        /// <value>The associated PixDocument instance.</value>
        public PixDocument CurrentDocument { set { m_CurrentDocument = value; } }

        /// <summary>SimpleDocumentScanner.SaveParameters properties</summary>
        /// <value>SimpleDocumentScanner.SaveParameters properties</value>
        public SaveParameters SavedParameters { get { return m_Param; } }

        #endregion

    }
}
