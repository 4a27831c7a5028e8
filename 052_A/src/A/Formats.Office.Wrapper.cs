using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.Office;

namespace A
{
    #region SafeNativeMethods
    /// <summary>
    ///  Class provides signatures of unmanaged functions that used for some conversion options.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Keeping historical compatability")]
    internal class NNC : ONC
    {
        /// <summary>
        /// Each wrapper passes its arguments straight to the native export and returns its status:
        /// negative on error, zero or greater on success.
        /// </summary>
        public NNC()
        {
        }

        public int A(IntPtr worker, double width)
        {
            return NNC.NativeMethods.SetConversionPageWidth(worker, width);
        }

        public int B(IntPtr worker, double height)
        {
            return NNC.NativeMethods.SetConversionPageHeight(worker, height);
        }

        public int C(IntPtr worker, int order)
        {
            return NNC.NativeMethods.SetConversionPageOrder(worker, order);
        }

        public int D(IntPtr worker, bool usePrintArea)
        {
            return NNC.NativeMethods.SetConversionUsePrintArea(worker, usePrintArea);
        }

        public int E(IntPtr worker, int options)
        {
            return NNC.NativeMethods.SetConversionWordRenderOptions(worker, options);
        }

        public int F(IntPtr worker, int pageStart)
        {
            return NNC.NativeMethods.SetConversionPageStart(worker, pageStart);
        }

        public int G(IntPtr worker, int pageCount)
        {
            return NNC.NativeMethods.SetConversionPageCount(worker, pageCount);
        }

        public int H(IntPtr worker, int spreadsheetIndex)
        {
            return NNC.NativeMethods.SetConversionSpreadsheet(worker, spreadsheetIndex);
        }

        public int I(IntPtr worker, bool sheetAsSinglePage)
        {
            return NNC.NativeMethods.SetConversionSheetAsSinglePage(worker, sheetAsSinglePage);
        }

        /// <summary>
        /// On success the worker handle receives a newly created document handle, which is later
        /// released through O. A cacheSize of 0 disables caching.
        /// </summary>
        public int J(string path, ref IntPtr worker, long cacheSize)
        {
            return NNC.NativeMethods.WorkerLoadDocument(path, ref worker, cacheSize);
        }

        /// <summary>
        /// The array is marshalled as a pointer, so length must not exceed buffer.Length.
        /// </summary>
        public int K(byte[] buffer, int length, ref IntPtr worker, long cacheSize)
        {
            return NNC.NativeMethods.WorkerLoadDocumentFromBuffer(buffer, length, ref worker, cacheSize);
        }

        public int L(IntPtr worker, ref IntPtr fileName)
        {
            return NNC.NativeMethods.WorkerGetCacheFileName(worker, ref fileName);
        }

        public int M(IntPtr worker, ref IntPtr fileName)
        {
            return NNC.NativeMethods.WorkerGetConvertedCacheFileName(worker, ref fileName);
        }

        public int N(IntPtr worker, int flags)
        {
            return NNC.NativeMethods.WorkerConvertDocument(worker, flags);
        }

        public int O(IntPtr worker)
        {
            return NNC.NativeMethods.WorkerCloseDocument(worker);
        }

        /// <summary>
        /// The page count comes back as a 16-bit value.
        /// </summary>
        public int P(IntPtr worker, ref short pageCount)
        {
            return NNC.NativeMethods.WorkerGetPageCount(worker, ref pageCount);
        }

        public int Q(IntPtr worker, int pageNumber, ref double width, ref double height)
        {
            return NNC.NativeMethods.WorkerGetPageSize(worker, pageNumber, ref width, ref height);
        }

        public int R(IntPtr worker, int pageNumber, ref bool hidden)
        {
            return NNC.NativeMethods.WorkerIsPageHidden(worker, pageNumber, ref hidden);
        }

        public int S(IntPtr worker, int pageNumber, ref IntPtr header)
        {
            return NNC.NativeMethods.GetPageHeader(worker, pageNumber, ref header);
        }

        public int T(IntPtr worker, int pageNumber, ref IntPtr footer)
        {
            return NNC.NativeMethods.GetPageFooter(worker, pageNumber, ref footer);
        }

        public IntPtr U(IntPtr worker)
        {
            return NNC.NativeMethods.GetErrorDescription(worker);
        }

        public int V(IntPtr worker, ref int topMargin, ref int bottomMargin, ref int leftMargin, ref int rightMargin, ref int topRow, ref int leftColumn)
        {
            return NNC.NativeMethods.WorkerGetSpreadsheetMargins(worker, ref topMargin, ref bottomMargin, ref leftMargin, ref rightMargin, ref topRow, ref leftColumn);
        }

        /// <summary>
        /// This must run before any other worker export and be paired with X after all work is
        /// done. Passing null disables the cancellation flag file.
        /// </summary>
        public int W(string flagFilePath)
        {
            return NNC.NativeMethods.WorkerInitOfficeCore(flagFilePath);
        }

        public int X()
        {
            return NNC.NativeMethods.WorkerFreeOfficeCore();
        }

        public int Y(IntPtr worker, string path, ImageGear.Formats.Office.WorkerDocumentType documentType)
        {
            return NNC.NativeMethods.WorkerSaveDocument(worker, path, documentType);
        }

        /// <summary>
        ///  Class provides dll functions that used. It marshals calls
        ///  from managed code to the OfficeWorker unmanaged library that
        /// implements all needed real work.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            ///  This method sets page width in inches for conversion.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="width">
            ///  Page widht in inches.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionPageWidth", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionPageWidth(IntPtr worker, double width);

            /// <summary>
            ///  This method sets page height in inches for conversion.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="height">
            ///  Page height in inches.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionPageHeight", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionPageHeight(IntPtr worker, double height);

            /// <summary>
            ///  This method sets pages order for renderin spradsheets into pages.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="order">
            ///  Order of sheet rendering.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionPageOrder", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionPageOrder(IntPtr worker, int order);

            /// <summary>
            ///  This method sets whether sheet print area is used for conversion or sheet cells.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="usePrintArea">
            ///  If true sheet print are is used for conversion otherwise sheet cells are used.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionUsePrintArea", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionUsePrintArea(IntPtr worker, bool usePrintArea);

            /// <summary>
            ///  This method allows to specify document options for word conversion.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="options">
            ///  Document options that will be used for conversion.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionWordRenderOptions", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionWordRenderOptions(IntPtr worker, int options);

            /// <summary>
            ///  This method sets the index of the start page for conversion.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageStart">
            ///  Index of the start page for conversion.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionPageStart", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionPageStart(IntPtr worker, int pageStart);

            /// <summary>
            ///  This method sets the number of pages that will be converted..
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageCount">
            ///  Number of pages that will be converted.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionPageCount", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionPageCount(IntPtr worker, int pageCount);

            /// <summary>
            ///  This method allows to select spreadsheet that will be converted
            /// from workbook.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="spreadsheetIndex">
            ///  Index of spreadsheet that will be converted.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionSpreadsheet", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionSpreadsheet(IntPtr worker, int spreadsheetIndex);

            /// <summary>
            ///  This method instructs c code to ignore used page count and page
            ///. size values and uses only provided width, height and
            /// .  order for conversion.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="sheetAsSinglePage">
            ///  If true worker will ignore used page setting for conversion
            ///.  and will use only width, height and order for conversion else
            /// .  it will ignore width, height and order values.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "SetConversionSheetAsSinglePage", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int SetConversionSheetAsSinglePage(IntPtr worker, bool sheetAsSinglePage);

            /// <summary>
            ///  This method loads office document by it's file name path.
            /// </summary>
            /// <param name="path">
            ///  Path to the file that should be loaded.
            /// </param>
            /// <param name="worker">
            ///  Pointer to the worker data that receives
            /// the pointer to the newly created worker
            /// data that represents loaded
            /// docoment
            /// </param>
            /// <param name="cacheSize">
            ///  Size of the data to store in cache. Can be less than size of the
            /// .  file. If 0 if specified then loaded data is not cached.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerLoadDocument", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerLoadDocument([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr worker, long cacheSize);

            /// <summary>
            ///  This method loads office document from buffer.
            /// </summary>
            /// <param name="buffer">
            ///  Buffer that contains document data.
            /// </param>
            /// <param name="length">
            ///  Buffer length.
            /// </param>
            /// <param name="worker">
            ///  Pointer to the worker data that receives
            /// the pointer to the newly created worker
            /// data that represents loaded
            /// docoment
            /// </param>
            /// <param name="cacheSize">
            ///  Size of the data to store in cache. Can be less than size of the
            /// .  file. If 0 if specified then loaded data is not cached.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerLoadDocumentFromBuffer", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerLoadDocumentFromBuffer([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int length, ref IntPtr worker, long cacheSize);

            /// <summary>
            ///  This method returns cache file name for the source file.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="fileName">
            ///  Receives file name that is used for caching.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerGetCacheFileName", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerGetCacheFileName(IntPtr worker, ref IntPtr fileName);

            /// <summary>
            ///  This method returns cache file name for the converted file.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="fileName">
            ///  Receives file name that is used for caching.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerGetConvertedCacheFileName", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerGetConvertedCacheFileName(IntPtr worker, ref IntPtr fileName);

            /// <summary>
            ///  This method converts loaded doucment into PDF format.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="flags">
            ///  Flags for conversion.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerConvertDocument", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerConvertDocument(IntPtr worker, int flags);

            /// <summary>
            ///  This method closes loaded document and frees all resources
            /// allocated by it's owner pointer.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerCloseDocument", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerCloseDocument(IntPtr worker);

            /// <summary>
            ///  This method returns a number of pages in converted file.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageCount">
            ///  Receives page count.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerGetPageCount", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerGetPageCount(IntPtr worker, ref short pageCount);

            /// <summary>
            ///  This method returns page width and height in inches.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageNumber">
            ///  Page number for which size should be calculated.
            /// </param>
            /// <param name="width">
            ///  Receives width in inches.
            /// </param>
            /// <param name="height">
            ///  Receives height in inches.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerGetPageSize", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerGetPageSize(IntPtr worker, int pageNumber, ref double width, ref double height);

            /// <summary>
            ///  This method returns TRUE value is the requested page was
            ///. specified as hidden in the source file.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageNumber">
            ///  Page number for which status should returned.
            /// </param>
            /// <param name="hidden">
            ///  Receives "hidden" status of the page.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerIsPageHidden", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerIsPageHidden(IntPtr worker, int pageNumber, ref bool hidden);

            /// <summary>
            ///  This method returns page header for specified page.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageNumber">
            ///  Page number for which header should returned.
            /// </param>
            /// <param name="header">
            ///  Receives page header or null if error is occured.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "GetPageHeader", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int GetPageHeader(IntPtr worker, int pageNumber, ref IntPtr header);

            /// <summary>
            ///  This method returns page footer for specified page.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="pageNumber">
            ///  Page number for which footer returned.
            /// </param>
            /// <param name="footer">
            ///  Receives page footer or null if error is occured.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "GetPageFooter", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int GetPageFooter(IntPtr worker, int pageNumber, ref IntPtr footer);

            /// <summary>
            ///  This method returns error description as C style string.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <returns>
            ///  Pointer to 0 terminated string that contains error description.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "GetErrorDescription", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern IntPtr GetErrorDescription(IntPtr worker);

            /// <summary>
            ///  This method returns margins for spreadsheet that used in print area or sheet cells using over
            /// .  C code conventions. It currently works only for XLS formats assert is made in the beginning
            /// .  of function for the opposite case.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="topMargin">
            ///  Top margin.
            /// </param>
            /// <param name="bottomMargin">
            ///  Bottom margin.
            /// </param>
            /// <param name="leftMargin">
            ///  Left margin.
            /// </param>
            /// <param name="rightMargin">
            ///  Right margin.
            /// </param>
            /// <param name="topRow">
            ///  Top row.
            /// </param>
            /// <param name="leftColumn">
            ///  Left column.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(
                SNC.A,
                EntryPoint = "WorkerGetSpreadsheetMargins",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerGetSpreadsheetMargins(
                IntPtr worker, ref int topMargin, 
                ref int bottomMargin, ref int leftMargin, ref int rightMargin, ref int topRow, ref int leftColumn);

            /// <summary>
            ///  This method should be called before using any exports from
            /// .  officeworker dll and after all work was done it should be
            /// .  freed.
            /// </summary>
            /// <param name="flagFilePath">
            ///  String with path to falg file that should be created while
            /// .  initializing office core. If user cancels operation while
            /// .  calling office exports this file should be deleted to
            /// .  unblock process and stop calling office techologies
            /// . in subsequent calls. If user does not want to use this
            /// . mechanism then pass null.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerInitOfficeCore", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerInitOfficeCore([MarshalAs(UnmanagedType.LPWStr)] string flagFilePath);

            /// <summary>
            ///  This method should be callled after all worker dll exports was
            /// .  called.
            /// </summary>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerFreeOfficeCore", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerFreeOfficeCore();

            /// <summary>
            ///  This method saves converted document to the specified file.
            ///  Format of the file is determine by file extention.
            /// </summary>
            /// <param name="worker">
            ///  Pointer to the worker data.
            /// </param>
            /// <param name="path">
            ///  Path to the file that saves converted document in the specified
            /// .  format.
            /// </param>
            /// <param name="documentType">
            ///  Indicates the type of converted document. This parameter
            /// .  affects the way raw document data are interpreted.
            /// </param>
            /// <returns>
            ///  Status: negative on error, greater or equal tozero on success.
            /// </returns>
            [global::System.Runtime.InteropServices.DllImport(SNC.A, EntryPoint = "WorkerSaveDocument", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WorkerSaveDocument(IntPtr worker, [MarshalAs(UnmanagedType.LPWStr)] string path, ImageGear.Formats.Office.WorkerDocumentType documentType);
        }
    }
    #endregion

    #region PDFResource
    /// <summary>
    /// This class is used to acquire native resources used by Office conversion.
    /// </summary>
    internal class RNC
    {
        private static EKC resource;

        public RNC()
        {
        }

        static RNC()
        {
        }

        /// <summary>
        /// The method determines if the resource requested was actually deployed.
        /// </summary>
        /// <returns>True, if the resource was deployed, false otherwise.</returns>
        public static bool B()
        {
            // Either C or D must have run first; before that the resource field is null.
            return resource.E();
        }

        /// <summary>
        /// Initalizes and acquires the appropriate native binary for the current platform's architecture.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void C(string resourcePath)
        {
            // The first call creates and deploys the resource; later calls reuse it, and F returns
            // at once after a successful deployment.
            if (RNC.resource == null)
            {
                D(resourcePath, new RNC.OfficeWorkerResource());
            }
            else
            {
                RNC.resource.F(resourcePath);
            }
        }

        /// <summary>
        /// Initalizes and acquires the appropriate native binary
        /// for the current platform's architecture from the
        /// resource path provided or defaults to the base directory.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal static void D(string resourcePath, EKC newResource)
        {
            // Any existing resource is replaced by the supplied one before deployment, so a caller
            // can provide a different EKC implementation.
            RNC.resource = newResource;
            RNC.resource.F(resourcePath);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal static void E()
        {
            // Clearing the field makes the next call to C create a fresh resource. Event handlers
            // already registered by the old resource stay subscribed.
            resource = null;
        }

        /// <summary>
        /// The class provides functionality to acquires the appropriate native binary for the current platform's architecture.
        /// </summary>
        private class OfficeWorkerResource : EKC
        {
            private string libraryPath;
            private bool deployed;
            private readonly object syncRoot = new object();
            private IntPtr libraryHandle = IntPtr.Zero;

            public OfficeWorkerResource()
            {
            }

            public bool E()
            {
                return deployed;
            }

            /// <summary>
            /// Initalizes and acquires the appropriate native binary
            /// for the current platform's architecture from the
            /// resource path provided or defaults to the base directory.
            /// </summary>
            public void F(string resourceDirectory)
            {
                // The lock makes concurrent deployments of the same resource run one at a time,
                // and the deployed check inside it makes repeat calls return early.
                lock (this.syncRoot)
                {
                    if (E())
                    {
                        return;
                    }

                    string resourcePath = this.GetResourcePath(resourceDirectory);
                    WNC conversionThread = WNC.G();
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string[] assemblyResourceManifestNames = assembly.GetManifestResourceNames();
                    AssemblyName assemblyName = assembly.GetName();
                    // A 4-byte IntPtr means a 32-bit process, so the manifest resource is chosen
                    // to match the process bitness; the name of the extracted file below does not
                    // depend on that choice.
                    string officeWorkerResourceManifestName = IntPtr.Size == 4 ? LOC.B(11800) : LOC.B(11693);
                    // Each deployment extracts into its own GUID-named temporary subdirectory, so
                    // separate processes or domains never write to or delete the same file.
                    string tempSubDirectory = Path.Combine(Path.GetTempPath(), LOC.B(11903) + Guid.NewGuid().ToString() + LOC.B(11924));
                    this.libraryPath = Path.Combine(tempSubDirectory, LOC.B(11800));

                    // These handlers run Release, which unloads the library and removes the
                    // temporary directory; they are added before extraction, so they run even when
                    // extraction fails.
                    AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnDomainUnload);
                    AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);

                    // A failed delete is read as the file being locked by an earlier load, and
                    // that counts as already deployed. The later File.Exists check then skips
                    // extraction and goes straight to loading it.
                    try
                    {
                        // If the file exists, delete it in case we updated without the uninstallator, and enable p-invoke for the library.
                        if (File.Exists(this.libraryPath))
                        {
                            File.Delete(this.libraryPath);
                        }
                    }
                    catch (Exception)
                    {
                        deployed = true;
                    }

                    // Extract the file only if it doesn't exist, otherwise this library is enabled for p-invoke calls.
                    if (!File.Exists(this.libraryPath))
                    {
                        // Ensure the root temporary directory exists.
                        if (!Directory.Exists(tempSubDirectory))
                        {
                            DirectoryInfo tempSubDirectoryInfo = Directory.CreateDirectory(tempSubDirectory);
                        }

                        for (int i = 0; i < assemblyResourceManifestNames.Length; i++)
                        {
                            if (assemblyResourceManifestNames[i] == officeWorkerResourceManifestName)
                            {
                                if (File.Exists(this.libraryPath))
                                {
                                    break;
                                }

                                using (Stream resourceStream = assembly.GetManifestResourceStream(assemblyResourceManifestNames[i]))
                                {
                                    // CreateNew throws if the file appears between the existence
                                    // check and this line, so an existing library is never
                                    // overwritten here.
                                    using (FileStream fs = new FileStream(this.libraryPath, FileMode.CreateNew, FileAccess.Write))
                                    {
                                        // The resource is copied in 1024-byte chunks until Read
                                        // returns 0.
                                        Byte[] bytes = new Byte[1024];
                                        int bytesRead;
                                        while ((bytesRead = resourceStream.Read(bytes, 0, bytes.Length)) > 0)
                                        {
                                            fs.Write(bytes, 0, bytesRead);
                                        }

                                        // Deployed becomes true only after the whole resource has
                                        // been copied. If no manifest name matches, it stays false
                                        // and the method throws below.
                                        deployed = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (File.Exists(this.libraryPath))
                    {
                        // The library is loaded from its full temporary path, which puts the
                        // module into the process before any of the declared native imports are
                        // first called.
                        this.libraryHandle = NativeMethods.LoadLibrary(this.libraryPath);
                        if (this.libraryHandle != IntPtr.Zero)
                        {
                            LNC.Y(resourcePath);
                        }
                        else
                        {
                            // A zero handle means the load failed, so deployment is reverted and
                            // the error below is raised.
                            deployed = false;
                        }
                    }
                }

                // This check is outside the lock, so it raises the error for both a missing
                // resource and a failed load.
                if (!deployed)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.OFFICE_ERROR_LOAD_RESOURCE, LOC.B(11927));
                }
            }

            /// <summary>
            /// Processes the unload and exit events of the default application domain.
            /// </summary>
            private void Release(object sender, EventArgs e)
            {
                if (this.libraryHandle != IntPtr.Zero)
                {
                    bool result;
                    // FreeLibrary is called until it returns false, which drops every reference
                    // count on the module, including ones taken by import binding. The file can
                    // only be deleted once the module is actually unloaded.
                    do
                    {
                        result = NativeMethods.FreeLibrary(this.libraryHandle);
                    }
                    while (result);

                    string directory = Path.GetDirectoryName(this.libraryPath);
                    // Deleting the file and the directory is best effort during shutdown, so any
                    // exception is swallowed.
                    if (File.Exists(this.libraryPath))
                    {
                        try
                        {
                            File.Delete(this.libraryPath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (Directory.Exists(directory))
                    {
                        try
                        {
                            Directory.Delete(directory, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// The method returns a resource path from the provided directory, the assembly location
            /// and the registry ImageGear installation values as a fallback.
            /// </summary>
            private string GetResourcePath(string resourceDirectory)
            {
                string resourcePath;

                // An explicit directory always wins. Otherwise the search order is the assembly's
                // load location, then the folder from its code base, then a registry value that
                // defaults to an empty string.
                if (!string.IsNullOrEmpty(resourceDirectory))
                {
                    resourcePath = resourceDirectory;
                }
                else
                {
                    // A directory is accepted only if all three required files exist directly in
                    // it or in one fixed subfolder of it; otherwise the delegate returns null.
                    Func<string, string> findResourceDirectory = new Func<string, string>(delegate(string directory)
                    {
                        if (File.Exists(directory + LOC.B(12309)) && File.Exists(directory + LOC.B(12374)) && File.Exists(directory + LOC.B(12401)))
                        {
                            return directory;
                        }

                        directory += LOC.B(12430);

                        if (File.Exists(directory + LOC.B(12309)) && File.Exists(directory + LOC.B(12374)) && File.Exists(directory + LOC.B(12401)))
                        {
                            return directory;
                        }

                        return null;
                    });

                    resourcePath = findResourceDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                    if (string.IsNullOrEmpty(resourcePath))
                    {
                        // Location and CodeBase differ when the assembly is shadow-copied, so the
                        // original deployment folder is tried second.
                        resourcePath = findResourceDirectory(Directory.GetParent(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath).FullName);
                    }

                    if (string.IsNullOrEmpty(resourcePath))
                    {
                        resourcePath = (string)Microsoft.Win32.Registry.GetValue(LOC.B(12010), LOC.B(12121), string.Empty);
                    }
                }

                string baseResourcePath = Path.Combine(resourcePath, LOC.B(12148));
                string officeWorker = Path.Combine(baseResourcePath, LOC.B(12189));
                string imGearOfficeHWorkerPath = LOC.B(12222) + officeWorker;

                string toolChainPath = Environment.GetEnvironmentVariable(LOC.B(12239));
                // The base resource path is put in front of the variable's current value, so
                // existing entries are kept after the separator. If the variable is unset, the
                // result is the base path followed by the separator.
                string decoratedToolChainPath = baseResourcePath + LOC.B(12248) + toolChainPath;
                Environment.SetEnvironmentVariable(LOC.B(12239), decoratedToolChainPath);

                // This variable receives the worker path as an escaped URI string rather than a
                // plain file path.
                Environment.SetEnvironmentVariable(LOC.B(12251), Uri.EscapeUriString(new Uri(imGearOfficeHWorkerPath).ToString()));

                return resourcePath;
            }

            private void OnDomainUnload(object sender, EventArgs e)
            {
                this.Release(sender, e);
            }

            private void OnProcessExit(object sender, EventArgs e)
            {
                this.Release(sender, e);
            }

            private static class NativeMethods
            {
                /// <summary>
                /// This function loads library module into memory binding it to the process and returns a handle.
                /// </summary>
                [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
                public static extern IntPtr LoadLibrary(string fileName);

                /// <summary>
                /// This function decrements the reference countof the loaded dynamic-link library (DLL).
                /// </summary>
                [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
                public static extern bool FreeLibrary(IntPtr module);
            }
        }
    }
    #endregion

    #region PDFImport
    /// <summary>
    /// This class is used as a constants class.
    /// </summary>
    internal class SNC
    {
        public const string A = "ImageGear.Formats.Office.Resources.workerexport.dll";
        public const string B = "ImageGear.Formats.Office.Resources.workerexport.dll";
        public const string C = "ImageGear.Formats.Office.Resources.workerexport64.dll";

        private SNC()
        {
        }
    }
    #endregion

    #region ConversionThread

    /// <summary>
    ///  This class represents serialized queue of office function calls.
    /// </summary>
    internal class WNC
    {
        /// <summary>
        /// This delegate is used to make calls to conversion thread.
        /// </summary>
        public delegate void TNC();

        private const int MaximumThreadCount = 4;
        private readonly Queue<TNC> callQueue;
        private readonly Thread workerThread;
        private static readonly List<WNC> conversionThreads = new List<WNC>();
        private readonly List<object> boundResources = new List<object>();
        private bool stopped;

        static WNC()
        {
            if (AppDomain.CurrentDomain != null)
            {
                // Both domain unload and process exit stop every queue thread and release its
                // bound resources.
                AppDomain.CurrentDomain.DomainUnload += new EventHandler(delegate(object sender, EventArgs e) { K(sender, e); });
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(delegate(object sender, EventArgs e) { K(sender, e); });
            }

            // Registers the PDFFormat at runtime to the bundled PDF package.
            if (!ImGearFileFormats.Filters.Contains(ImGearFormats.PDF))
            {
                int pdfFormat = ImGearFileFormats.Filters.Add(ImGearPDF.CreatePDFFormat());
            }
        }

        /// <summary>
        ///  Constructor used to initialize internal data and tread used
        ///. for serialization.
        /// </summary>
        protected WNC()
        {
            this.callQueue = new Queue<TNC>();
            this.stopped = false;
            // Each instance owns one thread that runs the polling loop. It is a background thread
            // so it never keeps the process alive.
            this.workerThread = new Thread(new ThreadStart(L));
            this.workerThread.Name = LOC.B(9415);
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
        }

        ~WNC()
        {
        }

        /// <summary>
        /// This method returns a reference to the ConverionThread class.
        /// This is static function and returns instance of the class if
        /// maximum number of queues does not exceede it's maximum value
        /// or free conversion thread otherwise. If there is no free
        /// conversion thread and maximum number of queues was created
        /// ,  conversion thread with minimal life resources is returned.
        /// </summary>
        public static WNC G()
        {
            WNC conversionThread = null;

            lock (conversionThreads)
            {
                // This literal matches MaximumThreadCount, so at most four queue threads ever
                // exist.
                if (conversionThreads.Count < 4)
                {
                    conversionThread = new WNC();
                    conversionThreads.Add(conversionThread);
                }
                else
                {
                    // Once the pool is full, a thread with no bound resources is chosen
                    // immediately. Otherwise the thread with the fewest is used, and ties go to
                    // the earliest in the list because the comparison is strict.
                    int minimumUnboundedCount = int.MaxValue;

                    foreach (WNC thread in conversionThreads)
                    {
                        lock (thread.boundResources)
                        {
                            if (thread.boundResources.Count == 0)
                            {
                                conversionThread = thread;
                                break;
                            }

                            if (thread.boundResources.Count < minimumUnboundedCount)
                            {
                                minimumUnboundedCount = thread.boundResources.Count;

                                conversionThread = thread;
                            }
                        }
                    }
                }
            }

            return conversionThread;
        }

        /// <summary>
        /// This method binds resource to the tread, so it will be freed when tread is freed.
        /// That is important since unmanaged resource might be unloaded from the process resulting in exceptions.
        /// </summary>
        public void H(object resource)
        {
            lock (boundResources)
            {
                // Binding uses reference equality, so the same object is stored at most once even
                // if it is bound repeatedly.
                if (!boundResources.Exists(new Predicate<object>(delegate(object item)
                {
                    return item == resource;
                })))
                {
                    boundResources.Add(resource);
                }
            }
        }

        /// <summary>
        /// This method removes binding of the specified supplied object with this.
        /// </summary>
        public void I(object resource)
        {
            lock (boundResources)
            {
                boundResources.Remove(resource);
            }
        }

        /// <summary>
        /// This method can be used to make arbitrary calls to the tread synchronously.
        /// </summary>
        public void J(TNC call)
        {
            // The caller blocks until the worker thread has run the call. This method must not be
            // called from that worker thread, because it would then wait on a call only that
            // thread can run.
            AutoResetEvent queuedDoneEvent = new AutoResetEvent(false);
            Exception eventException = null;

            L(delegate()
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    // An exception is caught on the worker thread so the loop keeps running, and
                    // it is rethrown on the calling thread after the wait.
                    eventException = e;
                }

                queuedDoneEvent.Set();
            });

            queuedDoneEvent.WaitOne();

            if (eventException != null)
            {
                throw eventException;
            }
        }

        /// <summary>
        /// This method is called when application domain gets unloaded.
        /// and stops internal thread from running and releases resources
        /// for each conversion thread created.
        /// </summary>
        protected static void K(object sender, EventArgs e)
        {
            lock (conversionThreads)
            {
                foreach (WNC conversionThread in conversionThreads)
                {
                    // Bound resources are freed before the stop flag is set; the thread leaves its
                    // loop after its current pass.
                    conversionThread.M();

                    conversionThread.stopped = true;
                }
            }
        }

        /// <summary>
        /// This method is the body of the tread that actually executes calls for this automations.
        /// </summary>
        protected void L()
        {
            // The PDF library is initialized on the same thread that runs queued calls, and a
            // failure is ignored so the loop still starts.
            try
            {
                ImGearPDF.Initialize(ImGearOffice.PDFResourcePath);
            }
            catch (Exception)
            {
            }

            TNC queuedCall = null;

            // Only one queued call runs per pass. The queue lock is released before the call runs,
            // so other threads can enqueue while it executes.
            while (!this.stopped)
            {
                lock (this.callQueue)
                {
                    if (this.callQueue.Count > 0)
                    {
                        queuedCall = this.callQueue.Dequeue();
                    }
                    else
                    {
                        queuedCall = null;
                    }
                }

                if (queuedCall != null)
                {
                    queuedCall();
                }

                // The 1 ms sleep keeps an empty queue from spinning a core at full load.
                Thread.Sleep(1);
            }

            // Terminate runs on the same thread as Initialize, only after the stopped flag has
            // been set.
            try
            {
                ImGearPDF.Terminate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method is used to queue call to the serialization queue.
        /// </summary>
        protected void L(TNC call)
        {
            lock (this.callQueue)
            {
                this.callQueue.Enqueue(call);
            }
        }

        /// <summary>
        /// This method frees bound resouces allocated by conversion thread.
        /// </summary>
        private void M()
        {
            lock (boundResources)
            {
                while (boundResources.Count > 0)
                {
                    object dummuObject = boundResources[0];

                    // Each item is removed before it is released, so it is never processed twice
                    // even if its release code calls I.
                    boundResources.RemoveAt(0);

                    // IDisposable takes priority; the page types are checked only for objects that
                    // do not implement it, and anything else is just dropped from the list.
                    if (dummuObject != null && dummuObject is IDisposable)
                    {
                        (dummuObject as IDisposable).Dispose();
                    }
                    else if (dummuObject is ImGearWordPage)
                    {
                        (dummuObject as ImGearWordPage).Destroy();
                    }
                    else if (dummuObject is ImGearExcelBookPage)
                    {
                        (dummuObject as ImGearExcelBookPage).ReleaseSheet();
                    }
                    else if (dummuObject is ImGearExcelSheetPage)
                    {
                        (dummuObject as ImGearExcelSheetPage).ProperDispose();
                    }
                    else if (dummuObject is ImGearPowerPointPage)
                    {
                        (dummuObject as ImGearPowerPointPage).FD();
                    }
                }
            }
        }
    }
    #endregion

    #region OOXMLFormatFilterProperties
    /// <summary>
    /// This class is like a topological mirror class, that can be used to determine if the IGear file is actually OOXML file.
    /// This class is just like intrinsic OOXMLFormatFilterProperties, but we need it here since we don't have access to intrinsic one.
    /// </summary>
    internal class OoxmlPresentationDetector : OfficeStreamDetector
    {
        private static readonly string OfficeDocumentRelationshipType;
        private static readonly string OfficeContentType1;
        private static readonly string OfficeContentType2;
        private static readonly string OfficeContentType3;
        private static readonly string OfficeContentType4;
        private static readonly string OfficeContentType5;
        private static readonly string OfficeContentType6;

        static OoxmlPresentationDetector()
        {
            OfficeDocumentRelationshipType = LOC.B(5329);

            OfficeContentType1 = LOC.B(9452);
            OfficeContentType2 = LOC.B(9618);
            OfficeContentType3 = LOC.B(9776);
            OfficeContentType4 = LOC.B(9906);
            OfficeContentType5 = LOC.B(10027);
            OfficeContentType6 = LOC.B(10187);
        }

        /// <summary>
        /// Initializes the OOXML FileFormatFilterProperties class with the stream to examine.
        /// </summary>
        /// <param name="stream">The source stream containing the file to examine.</param>
        public OoxmlPresentationDetector(Stream stream) : base(OfficeFormatHandler.OfficeDocumentKind.B, stream)
        {
        }

        protected override bool AB()
        {
            return false;
        }

        protected override bool Z()
        {
            // The package is read from the start of the stream whatever the caller's current
            // position.
            long fileStart = this.Stream.Seek(0, SeekOrigin.Begin);
           
            try
            {
                using (Package package = Package.Open(this.Stream))
                {
                    // Only the first relationship of the document type is checked; a package
                    // without one is not treated as an office document.
                    PackageRelationship ecmaStandard = package.GetRelationshipsByType(OfficeDocumentRelationshipType).FirstOrDefault();

                    if (ecmaStandard == null)
                    {
                        return false;
                    }

                    string partPath = ecmaStandard.TargetUri.OriginalString;

                    if (string.IsNullOrEmpty(partPath))
                    {
                        return false;
                    }

                    // Relationship targets can be relative, while GetPart needs a part URI that
                    // begins with the prefix, so the prefix is added when it is missing.
                    if (!partPath.StartsWith(LOC.B(775), StringComparison.Ordinal))
                    {
                        partPath = LOC.B(775) + partPath;
                    }

                    PackagePart officedocument = package.GetPart(new Uri(partPath, UriKind.Relative));

                    // Content types are compared case-insensitively against the six known
                    // main-part types; any other type returns false.
                    return string.Compare(officedocument.ContentType, OfficeContentType1, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(officedocument.ContentType, OfficeContentType2, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(officedocument.ContentType, OfficeContentType3, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(officedocument.ContentType, OfficeContentType4, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(officedocument.ContentType, OfficeContentType5, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(officedocument.ContentType, OfficeContentType6, StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
            catch (IOException)
            {
                // An IOException while opening or reading the package means the stream is not
                // recognized and returns false rather than an error.
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
    #endregion
}
