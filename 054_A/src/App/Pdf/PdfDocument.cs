/*
 * Wraps a native PDF document handle from the igpdfnu library in a managed object that handles
 * opening, authorization, page editing, layers, metadata, security, saving and PostScript export.
 * The constructors turn a file name or an in-memory byte buffer into a native handle and pass an
 * authorization delegate; the native open may call back into OnAuthorize, which records its
 * outcome in the authorized field that the constructors' error handling then reads. Most members
 * follow one pattern: call the native entry point with NativeHandle, call
 * base.CheckNativeError(false), and route any exception to ThrowNativeError. Security data read
 * from native memory has its password markers stripped, and new security data is validated before
 * it is handed back to native code. Saving goes through native temporary copies that are copied
 * out and then deleted, and PostScript export drives Print with an output stream fed through
 * BufferedStreamWriter.
 */
using DigitalSignatures;
using SaveContext = Palettes.BinaryStream; using WriteFlags = Palettes.Compression; using OpenFlags = App.Core.PageMode;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Pdf
{
    using ImageGear.Formats;
    using ImageGear.Formats.PDF;
    using ImageGear.Formats.PDF.Forms;
    using ImageGear.Core;

    internal partial class PdfDocument : ImGearPDFObject
    {
        /// <summary>
        /// Signature of the authorization callback handed to the native open and register calls; it
        /// receives the native document being opened and a password and returns a native boolean,
        /// which is why OnAuthorize converts its bool through ImGearPDF.ToNativeBool.
        /// </summary>
        public delegate UInt16 AuthProcCallback(IntPtr pdDoc, String password);

        /// <summary>
        /// Number of characters StripPasswordMarkers compares in each candidate position; its loop
        /// bounds and the Remove count both use this value, so it must equal the number of
        /// characters in the compared sequence.
        /// </summary>
        private const int PasswordMarkerLength = 9;

        /// <summary>
        /// Holds the delegate passed to the native open calls. Keeping it in a field keeps it
        /// reachable for as long as this object is, so the garbage collector does not reclaim it
        /// while native code still holds the function pointer.
        /// </summary>
        private AuthProcCallback authProc;
        /// <summary>
        /// Set to true by Close only when the handle is actually closed; a close skipped because
        /// the native reference count is above one leaves it false so a later call checks again.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Starts true and is changed only by OnAuthorize; the constructors' catch blocks read it
        /// to report an authorization failure rather than a generic open failure.
        /// </summary>
        private bool authorized = true;
        /// <summary>
        /// Managed document wrapper created right after a successful native open, using
        /// OpenFlags.None.
        /// </summary>
        internal ImGearPDFDocument document;
        /// <summary>
        /// Shared by the three password getters to allocate, fill and free the unmanaged character
        /// buffer they pass to native code.
        /// </summary>
        internal global::Core.StringMarshaler stringMarshaller = new global::Core.StringMarshaler();

        /// <summary>
        /// Each declaration below binds one entry point of the native igpdfnu library; P/Invoke
        /// does not check these signatures, so parameter types, order and marshaling attributes
        /// have to match the native functions exactly.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetOCGsCount")]
        private static extern int CPDDoc_GetOCGsCount(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_IsModified")]
        private static extern bool CPDFDocument_IsModified(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetHostEncoding")]
        private static extern int CPDDoc_GetHostEncoding();

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetRefCount")]
        private static extern int CPDDoc_GetRefCount(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetPageCount")]
        private static extern int CPDDoc_GetPageCount(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_DeleteAcroform")]
        private static extern void CPDDoc_DeleteAcroform(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetFormat")]
        private static extern global::Core.Stage CPDFDocument_GetFormat(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_HasXFA")]
        private static extern bool CPDFDocument_HasXFA(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_HasDynamicXFA")]
        private static extern bool CPDFDocument_HasDynamicXFA(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetCosDoc")]
        private static extern IntPtr CPDDoc_GetCosDoc(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_Create")]
        private static extern IntPtr CPDFDocument_Create();

        /// <summary>
        /// The buffer is passed with its length, and the password is marshaled as an ANSI C string;
        /// the delegate is marshaled as a function pointer that native code may call while this
        /// call is still running.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_OpenBuffer")]
        private static extern IntPtr CPDFDocument_OpenBuffer(global::Core.Stage format, byte[] buffer, int length, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] AuthProcCallback authProc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_OpenFileName")]
        private static extern IntPtr CPDFDocument_OpenFileName(global::Core.Stage format, [MarshalAs(UnmanagedType.LPStr)] string fileName, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] AuthProcCallback authProc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_TranslateToHostEncoding")]
        private static extern int CPDDoc_TranslateToHostEncoding([MarshalAs(UnmanagedType.LPStr)] StringBuilder text, int length);

        /// <summary>
        /// Registers a callback with a null client-data pointer; RegisterAuthProc is the managed
        /// entry that reaches it.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_RegisterAuthProc")]
        private static extern void CPDFDocument_RegisterAuthProc([MarshalAs(UnmanagedType.FunctionPtr)] AuthProcCallback authProc, IntPtr clientData);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_ConvertTextToPaths")]
        private static extern int CPDFDocument_ConvertTextToPaths(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_Delete")]
        private static extern void CPDFDocument_Delete(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetBookmarkRoot")]
        private static extern IntPtr CPDDoc_GetBookmarkRoot(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetSecurityData")]
        private static extern IntPtr CPDDoc_GetSecurityData(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetNewCryptHandler")]
        private static extern IntPtr CPDDoc_GetNewCryptHandler(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetNewSecurityData")]
        private static extern IntPtr CPDDoc_GetNewSecurityData(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetNewSecurityInfo")]
        private static extern ImGearPDFSecurityInfoFlags CPDDoc_GetNewSecurityInfo(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_SetNewCryptHandler")]
        private static extern ImGearPDFSecurityInfoFlags CPDDoc_SetNewCryptHandler(IntPtr pdDoc, IntPtr cryptHandler, IntPtr reserved);

        /// <summary>
        /// The security object is marshaled by reference as a structure, so its managed field
        /// layout has to match what native code reads.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDDoc_SetNewSecurityData")]
        private static extern ImGearPDFSecurityInfoFlags CPDDoc_SetNewSecurityData(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFSecurityData securityData);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetOCG")]
        private static extern IntPtr CPDDoc_GetOCG(IntPtr pdDoc, int index);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SetInfoAuto")]
        private static extern void CPDFDocument_SetInfoAuto(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string value, int length);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetInfoAuto")]
        private static extern int CPDFDocument_GetInfoAuto(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, int length);

        /// <summary>
        /// Overload of the same entry point taking a raw pointer, used with IntPtr.Zero and zero
        /// length to ask only for the required buffer size.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetInfoAuto")]
        private static extern int CPDFDocument_GetInfoAuto(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr buffer, int length);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetInfoNonXmp")]
        private static extern int CPDFDocument_GetInfoNonXmp(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key, byte[] buffer, int length);

        /// <summary>
        /// Pointer overload of the non-XMP getter, used for the size query in GetInfoNonXmp before
        /// a byte array is allocated.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetInfoNonXmp")]
        private static extern int CPDFDocument_GetInfoNonXmp(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr buffer, int length);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_IsSame")]
        private static extern bool CPDFDocument_IsSame(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string key);

        /// <summary>
        /// The two CPDDoc_Print overloads bind one entry point and differ only in which options
        /// structure is marshaled; Print picks one by operating system.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDDoc_Print")]
        private static extern void CPDDoc_Print(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFPrintOptions.WindowsOptions options);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_Print")]
        private static extern void CPDDoc_Print(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFPrintOptions.LinuxOptions options);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SetDrariVanCreator")]
        private static extern void CPDFDocument_SetDrariVanCreator(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_SetXAPMetadata")]
        private static extern void CPDDoc_SetXAPMetadata(IntPtr pdDoc, IntPtr metadata);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetXAPMetadata")]
        private static extern IntPtr CPDDoc_GetXAPMetadata(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetRoot")]
        private static extern void CPDDoc_GetRoot(IntPtr pdDoc, ref IntPtr root);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_InsertPages")]
        private static extern void CPDDoc_InsertPages(IntPtr pdDoc, int destPageNum, IntPtr sourceDoc, int sourcePageNum, int numPages, ushort flags);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_ReplacePages")]
        private static extern void CPDDoc_ReplacePages(IntPtr pdDoc, int destPageNum, IntPtr sourceDoc, int sourcePageNum, int numPages, ushort flags);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_DeletePages")]
        private static extern void CPDDoc_DeletePages(IntPtr pdDoc, int firstPage, int lastPage);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_Release")]
        private static extern void CPDDoc_Release(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_AcquirePDPage")]
        private static extern IntPtr CPDDoc_AcquirePDPage(IntPtr pdDoc, int pageNum);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_Authorize")]
        private static extern ImGearPDFPermsFlags CPDDoc_Authorize(IntPtr pdDoc, ImGearPDFPermsFlags permissions, [MarshalAs(UnmanagedType.LPStr)] string password);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_PermRequest")]
        private static extern ImGearPDFPermReqStatus CPDDoc_PermRequest(IntPtr pdDoc, ImGearPDFPermReqObj obj, ImGearPDFPermReqOpr operation, byte[] password);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetUserOrOwnerPassword")]
        private static extern int CPDFDocument_GetUserOrOwnerPassword(IntPtr pdDoc, IntPtr buffer, int size);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetUserPassword")]
        private static extern int CPDFDocument_GetUserPassword(IntPtr pdDoc, IntPtr buffer, int size);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_GetOwnerPassword")]
        private static extern int CPDFDocument_GetOwnerPassword(IntPtr pdDoc, IntPtr buffer, int size);

        /// <summary>
        /// Saves a copy to a temporary location and returns, through the two ref parameters, a
        /// native file buffer and the temporary path that the caller must remove.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SaveCopyToTemp")]
        private static extern void CPDFDocument_SaveCopyToTemp(IntPtr pdDoc, ImGearPDFSaveFlags flags, int firstPage, int pageCount, ref IntPtr pdfBuffer, ref IntPtr tempPath);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SaveToPDFFile")]
        private static extern void CPDFDocument_SaveToPDFFile(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string path, global::Core.Corner layout, ImGearPDFSaveFlags flags, int firstPage, int pageCount);

        /// <summary>
        /// Compressed variant of the temporary save; the options structure is passed by reference,
        /// so its layout must match NativeCompressOptions field for field.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SaveCompressedCopyToTempEx")]
        private static extern void CPDFDocument_SaveCompressedCopyToTempEx(IntPtr pdDoc, ImGearPDFSaveFlags flags, int firstPage, int pageCount, ref IntPtr pdfBuffer, ref IntPtr tempPath, ref NativeCompressOptions options);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_SaveCompressedToPDFFileEx")]
        private static extern void CPDFDocument_SaveCompressedToPDFFileEx(IntPtr pdDoc, [MarshalAs(UnmanagedType.LPStr)] string path, global::Core.Corner layout, ImGearPDFSaveFlags flags, int firstPage, int pageCount, ref NativeCompressOptions options);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_VerifySignatures")]
        private static extern int CPDDoc_VerifySignatures(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_RemoveXFA")]
        private static extern void CPDFDocument_RemoveXFA(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDDoc_GetCASFile")]
        private static extern IntPtr CPDDoc_GetCASFile(IntPtr pdDoc);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_CreatePDEFormFromAnnotation")]
        private static extern IntPtr CPDFDocument_CreatePDEFormFromAnnotation(IntPtr pdDoc, IntPtr annotation);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_FlattenAnnotation")]
        private static extern IntPtr CPDFDocument_FlattenAnnotation(IntPtr pdDoc, IntPtr annotation, bool value);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_FlattenFormField")]
        private static extern void CPDFDocument_FlattenFormField(IntPtr pdDoc, IntPtr field, bool value);

        [DllImport("igpdfnu", EntryPoint = "CPDFDocument_FlattenFormFields")]
        private static extern void CPDFDocument_FlattenFormFields(IntPtr pdDoc, bool value);

        /// <summary>
        /// Asks native code for the number of layers. Like most members here, it calls
        /// CheckNativeError after the native call and sends any exception to ThrowNativeError; the
        /// 0 set at the start is what is returned if nothing assigns a new value.
        /// </summary>
        public int LayerCount
        {
            get
            {
                int count = 0;
                try
                {
                    count = CPDDoc_GetOCGsCount(this.NativeHandle);
                    base.CheckNativeError(false);
                }
                catch (Exception e) { this.ThrowNativeError(e); }
                return count;
            }
        }

        /// <summary>
        /// Reports whether the native document has unsaved changes; the local starts at true, so
        /// the conservative answer is what remains if the native call does not assign one.
        /// </summary>
        public bool IsModified()
        {
            bool modified = true;
            try
            {
                modified = CPDFDocument_IsModified(this.NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return modified;
        }

        /// <summary>
        /// Static and without error checking, because it queries a library-wide setting rather than
        /// a document.
        /// </summary>
        public static int HostEncoding
        {
            get
            {
                return CPDDoc_GetHostEncoding();
            }
        }

        /// <summary>
        /// Returns the native reference count, or 0 when there is no handle; Close reads this, and
        /// a zero handle therefore counts as closable. No CheckNativeError call follows this native
        /// call.
        /// </summary>
        public int RefCount
        {
            get
            {
                int count = 0;
                try
                {
                    if (this.NativeHandle != IntPtr.Zero)
                        count = CPDDoc_GetRefCount(this.NativeHandle);
                }
                catch (Exception e) { this.ThrowNativeError(e); }
                return count;
            }
        }

        /// <summary>
        /// Page count from native code; GetPage, CreatePage and InsertPage use it to range-check
        /// and clamp their page numbers.
        /// </summary>
        public int PageCount
        {
            get
            {
                int count = 0;
                try
                {
                    count = CPDDoc_GetPageCount(this.NativeHandle);
                    base.CheckNativeError(false);
                }
                catch (Exception e) { this.ThrowNativeError(e); }
                return count;
            }
        }

        /// <summary>
        /// Calls native code directly, with no error check and no exception routing.
        /// </summary>
        public void DeleteAcroForm()
        {
            CPDDoc_DeleteAcroform(this.NativeHandle);
        }

        /// <summary>
        /// Translates the native format stage back to ImGearFormats: Stage.Middle gives PDF and
        /// Stage.Final gives XFA, the reverse of the mapping in the constructors. Any other stage
        /// leaves UNKNOWN.
        /// </summary>
        public ImGearFormats Format
        {
            get
            {
                ImGearFormats format = ImGearFormats.UNKNOWN;
                try
                {
                    global::Core.Stage stage = CPDFDocument_GetFormat(this.NativeHandle);
                    base.CheckNativeError(false);
                    switch (stage)
                    {
                        case global::Core.Stage.Middle:
                            format = ImGearFormats.PDF;
                            break;
                        case global::Core.Stage.Final:
                            format = ImGearFormats.XFA;
                            break;
                    }
                }
                catch (Exception e) { this.ThrowNativeError(e); }
                return format;
            }
        }

        /// <summary>
        /// Classifies XFA content in two native calls: no XFA gives NONE, otherwise the dynamic
        /// check chooses DYNAMIC or STATIC. Unlike its neighbours it has no try block, so native
        /// errors surface straight from CheckNativeError.
        /// </summary>
        public ImGearPDFXFAContentTypes XfaContentType
        {
            get
            {
                ImGearPDFXFAContentTypes contentType;
                if (CPDFDocument_HasXFA(this.NativeHandle))
                {
                    if (CPDFDocument_HasDynamicXFA(this.NativeHandle))
                        contentType = ImGearPDFXFAContentTypes.DYNAMIC;
                    else
                        contentType = ImGearPDFXFAContentTypes.STATIC;
                    base.CheckNativeError(false);
                }
                else
                {
                    contentType = ImGearPDFXFAContentTypes.NONE;
                }
                base.CheckNativeError(false);
                return contentType;
            }
        }

        /// <summary>
        /// Wraps the native low-level document pointer in a CosDocumentHandle; the pointer is
        /// wrapped even if it is zero.
        /// </summary>
        internal CosDocumentHandle CosDocument
        {
            get
            {
                CosDocumentHandle cosDoc = null;
                try
                {
                    IntPtr ptrCosDoc = CPDDoc_GetCosDoc(this.NativeHandle);
                    base.CheckNativeError(false);
                    cosDoc = new CosDocumentHandle(ptrCosDoc);
                }
                catch (Exception e) { this.ThrowNativeError(e); }
                return cosDoc;
            }
        }

        /// <summary>
        /// Creates a new, empty native document through the private parameterless constructor.
        /// </summary>
        public static PdfDocument Create()
        {
            return new PdfDocument();
        }

        /// <summary>
        /// A zero handle from CPDFDocument_Create is turned into an ERR_IGPDF_PROC_FAILED exception
        /// inside the try, so it also passes through the catch and ThrowNativeError.
        /// </summary>
        private PdfDocument()
        {
            try
            {
                this.NativeHandle = CPDFDocument_Create();
                if (this.NativeHandle == IntPtr.Zero)
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.FY());
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Opens a file by first sniffing its format from a read-only stream. PDF and XFA files
        /// take their open options from the registered filter parameters for that format, and any
        /// other detected format returns null without opening anything.
        /// </summary>
        public static PdfDocument Open(String path)
        {
            ImGearMetadataFormats iGearMetaFormat = ImGearMetadataFormats.NOT_RECOGNIZED;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Detection reads through a SaveContext wrapped around the same FileStream that
                // the branches below hand on.
                iGearMetaFormat = ImGearPDF.DetectFormat(SaveContext.OpenStream(fs));
                switch (iGearMetaFormat)
                {
                    case ImGearMetadataFormats.PDF:
                       {
                            // Get test options
                            String password = (String)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(hb.ResourceStrings.aD()).Value;
                            // OpenWithPassword uses only the stream's Name, so native code reopens
                            // the file by path; the FileStream is closed by the using block once
                            // this returns.
                            return PdfDocument.OpenWithPassword(fs, password);
                        }
                    case ImGearMetadataFormats.XFA: 
                        {
                            // Get test options
                            int desiredDpi     = (int)ImGearFileFormats.Filters.Get(ImGearFormats.XFA).Parameters.GetByName(hb.ResourceStrings.ag()).Value;
                            int numColumns     = (int)ImGearFileFormats.Filters.Get(ImGearFormats.XFA).Parameters.GetByName(hb.ResourceStrings.aH()).Value;
                            String password    = (String)ImGearFileFormats.Filters.Get(ImGearFormats.XFA).Parameters.GetByName(hb.ResourceStrings.ah()).Value;
                            bool flatten       = (bool)ImGearFileFormats.Filters.Get(ImGearFormats.XFA).Parameters.GetByName(hb.ResourceStrings.aI()).Value;

                            // The password read for XFA is passed to the conversion step, not to
                            // the open of the converted result.
                            return PdfDocument.OpenConverted(fs, desiredDpi, numColumns, password, flatten);
                        }
                    // Formats other than PDF and XFA are not opened; callers must handle a null
                    // result.
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Opens by path through the file-name constructor; the stream serves only to supply the
        /// path and is not read.
        /// </summary>
        public static PdfDocument OpenWithPassword(FileStream stream, String password)
        {
            return new PdfDocument(ImGearFormats.PDF, stream.Name, password);
        }

        /// <summary>
        /// Reports whether a FileStream's file can be opened again for reading with ReadWrite
        /// sharing. A non-FileStream gives false, and any exception from the open is caught and
        /// also gives false; a successful open is closed right away.
        /// </summary>
        private static bool FileExists(Stream stream)
        {
            if (!(stream is FileStream)) return false;
            FileStream fs = null;
            try
            {
                fs = new FileStream(((FileStream)stream).Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception) { return false; }

            fs.Close();
            return true;
        }

        /// <summary>
        /// Reads everything from the stream's current position to its end into one byte array and
        /// opens it through the buffer constructor. An empty remainder returns null, and the stream
        /// position is always put back where it was, even when the open throws.
        /// </summary>
        public static PdfDocument OpenWithPassword(SaveContext source, String password)
        {
            PdfDocument pdDoc = null;
            //load the document from stream
            long curPos = 0;
            try
            {
                curPos = source.Position();
                //move to end to get stream length
                source.Seek(0, WriteFlags.End);
                // The remainder is end position minus starting position; a stream positioned at
                // 100 with end 1100 gives 1000 bytes. The cast to int keeps only the low 32 bits,
                // so the remainder must fit in an int.
                int length = (int)(source.Position() - curPos);
                if (length > 0)
                {
                    //reset to current position
                    source.Seek(curPos, WriteFlags.Begin);
                    byte[] buffer = new byte[length];
                    // The offset argument is 0, because the buffer holds only the bytes from
                    // curPos to the end.
                    source.Read(buffer, 0, length);

                    pdDoc = new PdfDocument(ImGearFormats.PDF, buffer, password);

                }
            }
            finally
            {
                // Runs whether or not the read or the open threw, so the caller's stream ends at
                // the position it started from.
                source.Seek(curPos, WriteFlags.Begin);
            }

            return pdDoc;
        }

        /// <summary>
        /// Converts the XFA file at the stream's path into a temporary PDF and opens that file with
        /// format XFA; the caller's password goes to the conversion, not to this open.
        /// </summary>
        public static PdfDocument OpenConverted(FileStream stream, int desiredDpi, int numColumns, String password, bool flatten)
        {
            String tmpPath = ImGearPDF.ConvertXfaToPdf(stream.Name, desiredDpi, numColumns, password, flatten);
            return new PdfDocument(ImGearFormats.XFA, tmpPath, hb.ResourceStrings.K());
        }

        /// <summary>
        /// Converts XFA from a SaveContext to an opened document. When the underlying stream is a
        /// FileStream whose file can still be reopened, it converts by path; if that path route
        /// throws, the exception is discarded and the in-memory route below runs instead.
        /// </summary>
        public static PdfDocument OpenConverted(SaveContext source, int desiredDpi, int numColumns, String password, bool flatten)
        {
            PdfDocument pdDoc = null;

            // Create the PDF document here
            // If base stream is a file stream that still exists, the new PDF can be created with the
            // file name without recreating it from the memory image.  If an XDP is actually being process
            // (especially a dynamic XDP), the static PDF functions require the XDP file name.

            if (source.BaseStream() is FileStream
                       && FileExists(source.BaseStream())) //exists
            {

                // Any failure here, in conversion or in opening, is swallowed so that the
                // stream-based conversion below gets a chance.
                try
            {
                    // NOTE: Not specific to a dynamic XFA.  Could be either dynamic or static...
                    String tmpPath = ImGearPDF.ConvertXfaToPdf(((FileStream)source.BaseStream()).Name, desiredDpi, numColumns, password, flatten);
                    pdDoc = new PdfDocument(ImGearFormats.XFA, tmpPath, hb.ResourceStrings.K());
                    return pdDoc;
                }
                catch (Exception)
                {
                    //no op
                }
            }

            // Stream-based conversion; the returned SaveContext holds the converted PDF bytes and
            // is read from its current position to its end.
            SaveContext stm = ImGearPDF.ConvertXfaToPdf(source, desiredDpi, numColumns, password, flatten);

            //load the document from stream
            long curPos = 0;
            try
            {
                curPos = stm.Position();
                //move to end to get stream length
                stm.Seek(0, WriteFlags.End);
                // Same remainder arithmetic as OpenWithPassword: an empty converted stream leaves
                // pdDoc null, and the position is restored in the finally block.
                int length = (int)(stm.Position() - curPos);
                if (length > 0)
                {                   
                    //reset to current position
                    stm.Seek(curPos, WriteFlags.Begin);
                    byte[] buffer = new byte[length];
                    stm.Read(buffer, 0, length);

                    pdDoc = new PdfDocument(ImGearFormats.XFA, buffer, hb.ResourceStrings.K());
                }
            }
            finally
            {
                stm.Seek(curPos, WriteFlags.Begin);
            }

            return pdDoc;
        }

        /// <summary>
        /// Opens a native document from a memory buffer. The callback is set up first because the
        /// open call takes it as an argument and may call it during the open.
        /// </summary>
        private PdfDocument(ImGearFormats format, byte[] buffer, String password)
        {
            this.InitAuthCallback();
            global::Core.Stage pdfFormat = global::Core.Stage.Initial;
            // Maps PDF to Stage.Middle and XFA to Stage.Final; any other format is sent as
            // Stage.Initial.
            switch (format)
            {
                case ImGearFormats.PDF:
                    pdfFormat = global::Core.Stage.Middle;
                    break;
                case ImGearFormats.XFA:
                    pdfFormat = global::Core.Stage.Final;
                    break;
            }
            try
            {
                // A null buffer makes buffer.Length throw before the native call; that exception
                // goes to the catch below, where the zero handle selects the open-failure error.
                this.NativeHandle = CPDFDocument_OpenBuffer(pdfFormat, buffer, buffer.Length, password, this.authProc);
                if (this.NativeHandle == IntPtr.Zero) ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.Fy());
                this.document = new ImGearPDFDocument(this, OpenFlags.None);
            }
            catch (Exception e) 
            {
                // The checks run in this order: a refused authorization, recorded by OnAuthorize,
                // wins over a missing handle, and only when neither applies is the original
                // exception forwarded.
                if (!this.authorized)
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.FZ());
                if (this.NativeHandle == IntPtr.Zero) ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.Fy());

                this.ThrowNativeError(e);
            }

            // Called with true after success; the false used elsewhere is not used here.
            base.CheckNativeError(true);
        }

        /// <summary>
        /// Same flow as the buffer constructor, but native code opens the file by name.
        /// </summary>
        private PdfDocument(ImGearFormats format, String fileName, String password)
        {
            this.InitAuthCallback();
            global::Core.Stage pdfFormat = global::Core.Stage.Initial;
            switch (format)
            {
                case ImGearFormats.PDF:
                    pdfFormat = global::Core.Stage.Middle;
                    break;
                case ImGearFormats.XFA:
                    pdfFormat = global::Core.Stage.Final;
                    break;
            }
            try
            {
                this.NativeHandle = CPDFDocument_OpenFileName(pdfFormat, fileName, password, this.authProc);
                if (this.NativeHandle == IntPtr.Zero) ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.Fy());
                this.document = new ImGearPDFDocument(this, OpenFlags.None);
            }
            catch (Exception e)
            {
                if(!this.authorized)
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.FZ()); 
                if (this.NativeHandle == IntPtr.Zero) ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.Fy());
                this.ThrowNativeError(e);
            }

            base.CheckNativeError(true);
        }

        /// <summary>
        /// Must run before any native open, because the open calls receive this.authProc.
        /// </summary>
        private void InitAuthCallback()
        {
            this.authProc = new AuthProcCallback(this.OnAuthorize);
        }

        /// <summary>
        /// Converts a string to the host encoding in place: the text goes into a StringBuilder,
        /// native code rewrites it within the given length, and the result replaces the caller's
        /// string.
        /// </summary>
        public static void TranslateToHostEncoding(ref String text)
        {
            StringBuilder sb = new StringBuilder(text);
            CPDDoc_TranslateToHostEncoding(sb, sb.Length);
            text = sb.ToString();
        }

        /// <summary>
        /// Passes the caller's delegate directly to native code without storing it, so the caller
        /// must keep that delegate reachable for as long as native code may call it.
        /// </summary>
        public void RegisterAuthProc(AuthProcCallback func)
        {
            try
            {
                CPDFDocument_RegisterAuthProc(func, IntPtr.Zero);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// The finalizer passes false, so Close neither disposes nor releases native resources on
        /// this path; it can only clear the handle.
        /// </summary>
        ~PdfDocument() { this.Close(false); }

        /// <summary>
        /// Frees any resources associated with the object and closes the PDF document
        /// </summary>
        public override void Dispose() { this.Close(true); GC.SuppressFinalize(this); }

        /// <summary>
        /// Closes PDF document, releases all resources
        /// </summary>
        private void Close(bool disposing)
        {
            // Decides whether this object really closes. With a reference count above one, it
            // keeps the handle and leaves disposed false; with one or fewer, it disposes the base
            // object on the explicit path and clears the handle on either path.
            bool boolClose = true;
            if (!this.disposed)
            {
                // For example, with a count of 2 an explicit Dispose calls ReleaseNative, keeps
                // NativeHandle and leaves disposed false, so a later Dispose repeats the check.
                if (this.RefCount > 1)
                    boolClose = false;

                if (disposing)
                {
                    if (boolClose)
                        base.Dispose();
                    else
                        this.ReleaseNative();
                }

                if (boolClose)
                    this.NativeHandle = IntPtr.Zero;
            }

            // Assigned even when the object was already disposed; since boolClose stays true on
            // that path, disposed stays true.
            this.disposed = boolClose;
        }

        /// <summary>
        /// Converts the text of the document to paths
        /// </summary>
        internal void ConvertTextToPaths()
        {
            // Turns the document's text into paths in native code; the integer the native call
            // returns is not used.
            try
            {
                CPDFDocument_ConvertTextToPaths(this.NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Deletes the native document; Close calls this when other references remain, and a
        /// failure is routed to ThrowNativeError.
        /// </summary>
        internal override void ReleaseNative()
        {
            try
            {
                CPDFDocument_Delete(this.NativeHandle);
            }
            catch (Exception e)
            {
                this.ThrowNativeError(e);
            }
        }

        /// <summary>
        /// Removes the first occurrence of the nine-character marker from the user password and
        /// then from the owner password, writing the shortened string back into the object. A null
        /// object, a null password or one shorter than the marker is left unchanged.
        /// </summary>
        private void StripPasswordMarkers(ref ImGearPDFSecurityData security)
        {
            if (security == null)
            {
                return;
            }

            int zeroFrame_length = PasswordMarkerLength;
            String userPW = security.UserPW;
            // A null user password is skipped, as is the owner password below.
            if (userPW != null && userPW.Length >= zeroFrame_length)
            {
                // The last start index is Length minus the marker length, so i + 8 always stays in
                // range; a password of exactly nine characters is checked only at index 0.
                for (int i = 0; i <= (userPW.Length - zeroFrame_length); i++)
                    if (userPW[i] == '\x0028' && userPW[i + 1] == '\x0457' &&
                        userPW[i + 2] == '\x004E' && userPW[i + 3] == '\x005E' && userPW[i + 4] == '\x004E' &&
                        userPW[i + 5] == '\x0075' && userPW[i + 6] == '\x0409' && userPW[i + 7] == '\x0041' &&
                        userPW[i + 8] == '\x0064')
                    {
                        // For example, a 12-character password with the marker at index 3 keeps
                        // only its first three characters; the break ensures only the first match
                        // is removed.
                        security.UserPW = userPW.Remove(i, zeroFrame_length);
                        break;
                    }
            }
            
            // The owner password gets the same search and removal as the user password above.
            String ownerPW = security.OwnerPW;
            if (ownerPW != null && ownerPW.Length >= zeroFrame_length)
            {
                for (int i = 0; i <= (ownerPW.Length - zeroFrame_length); i++)
                    if (ownerPW[i] == '\x0028' && ownerPW[i + 1] == '\x0457' &&
                        ownerPW[i + 2] == '\x004E' && ownerPW[i + 3] == '\x005E' && ownerPW[i + 4] == '\x004E' &&
                        ownerPW[i + 5] == '\x0075' && ownerPW[i + 6] == '\x0409' && ownerPW[i + 7] == '\x0041' &&
                        ownerPW[i + 8] == '\x0064')
                    {
                        security.OwnerPW = ownerPW.Remove(i, zeroFrame_length);
                        break;
                    }
            }
        }

        /// <summary>
        /// Turns the configured JPEG quality into a decimal factor that grows as quality falls. The
        /// logarithmic branch gives 25 at quality 1 and about 2.839 at quality 50 (25 minus
        /// 24.45766 times ln 50 / ln 75).
        /// </summary>
        private double GetJpegQFactor()
        {
            int jpegQuality = ImGearCommonFormats.GetJpegOptions().Quality;

            double value = 0.0;
            // Both branches give 0.54234 at quality 75, so the curve is continuous; the linear
            // branch then falls to about 0.00833 at 100. A quality of 0 makes Math.Log return
            // negative infinity, which yields positive infinity.
            if (jpegQuality < 75)
            {
                // Maps [1, 75) to [25, 0.54234)
                value = -24.45766 / Math.Log(75.0) * Math.Log((double)jpegQuality) + 25.0;
            }
            else
            {
                // Maps [75, 100] to [0.54234, 0.00833]
                value = ((double)jpegQuality - 75.0) * -0.5340066666666667 / 25.0 + 0.54234;
            }

            return value;
        }

        /// <summary>
        /// Fills filterSpec with a filter name and builds the matching parameter dictionary for the
        /// chosen compression. Compressions that take no parameters leave the dictionary null, and
        /// a compression not listed leaves the name unchanged. The same dictionary, or null, is
        /// returned and stored as both decode and encode parameters.
        /// </summary>
        internal ImGearPDFBasDict SetImageFilter(ref ImGearPDEFilterSpec filterSpec, ImGearCompressions compression, ImGearDIB dib, int colors)
        {
            // Set filter name and decode parameters based on compression scheme.    
            ImGearPDFBasDict decodeParams = null;
            ImGearPDFBasArray qTable = null;
            ImGearPDFBasArray hTable = null;
            uint qTableTableSize = 0;
            uint hTableTableSize = 0;

            switch (compression)
            {
                // The three CCITT cases differ only in the integer stored under the Bn key: 0 for
                // CCITT_G3, 4 for CCITT_G32D and -1 for CCITT_G4. Each also stores the image
                // width.
                case ImGearCompressions.CCITT_G3:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.BO());
                    decodeParams = new ImGearPDFBasDict(this, false, 2u);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bn()), false, 0);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bk()), false, dib.Width);
                    break;
                case ImGearCompressions.CCITT_G32D:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.BO());
                    decodeParams = new ImGearPDFBasDict(this, false, 2u);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bn()), false, 4);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bk()), false, dib.Width);
                    break;
                case ImGearCompressions.CCITT_G4:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.BO());
                    decodeParams = new ImGearPDFBasDict(this, false, 2u);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bn()), false, -1);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.Bk()), false, dib.Width);
                    break;
                // JPEG stores width, height, the colors argument and the quality factor converted
                // to fixed point, then adds the two arrays produced by GetJpegTables.
                case ImGearCompressions.JPEG:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.BM());
                    decodeParams = new ImGearPDFBasDict(this, false, 6u);
                    decodeParams.PutInt   (new ImGearPDFAtom(hb.ResourceStrings.Bk()),   false, dib.Width);
                    decodeParams.PutInt   (new ImGearPDFAtom(hb.ResourceStrings.BL()),  false, dib.Height);
                    decodeParams.PutInt   (new ImGearPDFAtom(hb.ResourceStrings.Bl()),   false, colors);
                    decodeParams.PutFixed (new ImGearPDFAtom(hb.ResourceStrings.Fz()),   false, ImGearPDF.DoubleToFixed(this.GetJpegQFactor()));
                    
                    // Two passes: the first call, with null arrays, only fills in the required
                    // sizes; the arrays are then created with those sizes and the second call
                    // fills them.
                    this.GetJpegTables(null, ref qTableTableSize, null, ref hTableTableSize);
                    qTable = new ImGearPDFBasArray(this, false, qTableTableSize);
                    hTable = new ImGearPDFBasArray(this, false, hTableTableSize);
                    this.GetJpegTables(qTable, ref qTableTableSize, hTable, ref hTableTableSize);

                    if (qTable != null)
                    decodeParams.Put(new ImGearPDFAtom(hb.ResourceStrings.fA()), qTable);
                    if (hTable != null)
                    decodeParams.Put(new ImGearPDFAtom(hb.ResourceStrings.fa()), hTable);
                    break;

                // DEFLATE, RLE and LZW set only the filter name, so decodeParams stays null for
                // them.
                case ImGearCompressions.DEFLATE:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.BN());

                    break;

                // JBIG2 stores the image width and height in a two-entry dictionary.
                case ImGearCompressions.JBIG2:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.eQ());
                    decodeParams = new ImGearPDFBasDict(this, false, 2u);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.ag()), false, dib.Width);
                    decodeParams.PutInt(new ImGearPDFAtom(hb.ResourceStrings.aH()), false, dib.Height);
                    break;

                case ImGearCompressions.RLE:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.Bm());

                    break;

                case ImGearCompressions.LZW:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.fB());
                    break;
            }

            // Encode and decode parameters share one dictionary object, so any change made through
            // one is seen through the other.
            filterSpec.DecodeParams = decodeParams;
            filterSpec.EncodeParams = decodeParams;
            return decodeParams;
        }

        /// <summary>
        /// Sets an ASCII filter name for ASCII_85 or ASCII_HEX, and always clears both parameter
        /// slots; any other encoding leaves the name as it was.
        /// </summary>
        private void SetTextFilter(ref ImGearPDEFilterSpec filterSpec, ImGearPDFTextEncoding encoding)
        {
            switch (encoding)
            {
                case ImGearPDFTextEncoding.ASCII_85:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.eR());
                    break;

                case ImGearPDFTextEncoding.ASCII_HEX:
                    filterSpec.Name = new ImGearPDFAtom(hb.ResourceStrings.eq());
                    break;
            }
            filterSpec.DecodeParams = null;
            filterSpec.EncodeParams = null;
        }

        /// <summary>
        /// Builds a list of channel layouts in order of preference, then asks ConversionMatcher to
        /// produce a bitmap in the first one that fits, with the colour space forced to colorSpace.
        /// The passed compression decides which layouts are allowed.
        /// </summary>
        internal global::App.Core.ConversionContext ConvertForCompression(ImGearPage page, Boolean allowCopy, ImGearColorSpaceIDs colorSpace, ImGearCompressions compression)
        {
            ArrayList arrayList = new ArrayList();

            // Get a list of destination formats in order of preference.  The first in the list will be used.
            switch (compression)
            {
                case ImGearCompressions.NONE:
                case ImGearCompressions.JPEG:
                case ImGearCompressions.LZW:
                case ImGearCompressions.RLE:
                case ImGearCompressions.DEFLATE:
                case ImGearCompressions.JBIG2:
                    // JPEG skips 1-bit and 4-bit bilevel, so for JPEG the list starts at 8-bit
                    // bilevel.
                    if (compression != ImGearCompressions.JPEG)
                    {
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BILEVEL, 1, 0, null));
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BILEVEL, 4, 0, null));
                    }
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BILEVEL, 8, 0, null));
                    // RLE skips the 8-bit BW and greyscale entries, leaving bilevel at 1, 4 and 8
                    // bits followed by RGB.
                    if (compression != ImGearCompressions.RLE)
                    {
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BW, 8, 0, null));
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.GREYSCALE, 8, 0, null));
                    }
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    break;

                // CCITT compressions accept only 1-bit bilevel, so a page that cannot be matched
                // to that layout has no other option.
                case ImGearCompressions.CCITT_G3:
                case ImGearCompressions.CCITT_G4:
                case ImGearCompressions.CCITT_G32D:
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BILEVEL, 1, 0, null));
                    break;

                // Any other compression accepts bilevel at every depth from 1 to 8, then BW,
                // greyscale, 8-bit RGB and 16-bit RGB.
                default:
                    for (int i = 1; i <= 8; i++)                                                    // All BW and LUT
                        arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BILEVEL, i, 0, null));
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.BW, 8, 0, null));
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.GREYSCALE, 8, 0, null));
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));        // RGB
                    arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 16, 0, null));       // RGB565
                    break;
            }
            // The forced colour space travels to the matcher inside the save options; the final
            // true argument is passed through to PrepareSaveWithFlag as given.
            ImGearSaveOptions options = new ImGearSaveOptions();
            options.ForceColorspace = colorSpace;

            // Get bitmap from page, allocate a new one if necessary.  
            return global::App.Core.ConversionMatcher.PrepareSaveWithFlag(page, arrayList, options, allowCopy, true);
        }

        /// <summary>
        /// Same matching as ConvertForCompression, with 8-bit RGB as the only allowed layout and
        /// default save options.
        /// </summary>
        private global::App.Core.ConversionContext ConvertToRgb(ImGearPage page, bool allowCopy)
        {
            ArrayList arrayList = new ArrayList();
            arrayList.Add(new global::App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));        // RGB

            return global::App.Core.ConversionMatcher.PrepareSave(page, arrayList, new ImGearSaveOptions(), allowCopy); 
        }

        /// <summary>
        /// Obtain the PDF document's bookmark tree.  Gets nothing if no bookmark tree exists.
        /// </summary>
        /// <returns>an ImGearPDFBookmark representing the PDF document's bookmark tree</returns>
        public ImGearPDFBookmark Bookmark()
        {
            // Wraps the native bookmark root; a zero pointer yields null rather than an empty
            // wrapper.
            ImGearPDFBookmark bookmark = null;
            try
            {
                IntPtr ptrBookmark = CPDDoc_GetBookmarkRoot(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrBookmark != IntPtr.Zero)
                {
                    bookmark = new ImGearPDFBookmark(ptrBookmark);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return bookmark;
        }

        /// <summary>
        /// Obtain the old-style security data associated with the PDF document.
        /// </summary>
        public ImGearPDFSecurityData SecurityData()
        {
            // Returns null when native code has no security data; otherwise the structure is
            // copied into a managed object and its password markers are removed before it is
            // returned.
            ImGearPDFSecurityData security = null;
            try
            {
                IntPtr ptrSecurity = CPDDoc_GetSecurityData(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrSecurity != IntPtr.Zero)
                {
                    // Marshal.PtrToStructure copies the native data into a new managed object, so
                    // StripPasswordMarkers edits that copy and not native memory.
                    security = (ImGearPDFSecurityData)Marshal.PtrToStructure(ptrSecurity, typeof(ImGearPDFSecurityData));
                    StripPasswordMarkers(ref security);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return security;
        }

        /// <summary>
        /// Obtain the security crypt handler
        /// </summary>
        /// <returns>an ImGearPDFAtom with the name of the security handler, or null if none is assigned</returns>
        public ImGearPDFAtom NewCryptHandler()
        {
            // Wraps the handler name in an atom, or returns null when the native pointer is zero.
            ImGearPDFAtom crypt = null;
            try
            {
                IntPtr ptrCrypt = CPDDoc_GetNewCryptHandler(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrCrypt != IntPtr.Zero)
                {
                    crypt = new ImGearPDFAtom(ptrCrypt);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return crypt;
        }

        /// <summary>
        /// Obtain new architecture security data 
        /// </summary>
        public ImGearPDFSecurityData NewSecurityData()
        {
            // Same copy-then-strip sequence as SecurityData, using the new-architecture getter.
            ImGearPDFSecurityData security = null;
            try
            {
                IntPtr ptrSecurity = CPDDoc_GetNewSecurityData(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrSecurity != IntPtr.Zero)
                {
                    security = (ImGearPDFSecurityData)Marshal.PtrToStructure(ptrSecurity, typeof(ImGearPDFSecurityData));
                    StripPasswordMarkers(ref security);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return security;
        }

        /// <summary>
        /// Returns the native security info flags, or NONE if the call does not assign a value.
        /// </summary>
        public ImGearPDFSecurityInfoFlags SecurityInfoFlags()
        {
            ImGearPDFSecurityInfoFlags flags = ImGearPDFSecurityInfoFlags.NONE;

            try
            {
                flags = CPDDoc_GetNewSecurityInfo(this.NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return flags;
        }

        /// <summary>
        /// Assign a security crypt handler.  Use this for new architecture encrypt/decrypt.
        /// </summary>
        public void SetNewCryptHandler(ImGearPDFAtom atomCrypt)
        {
            // Passes the atom's native handle with a zero reserved argument; the flags the native
            // call returns are discarded.
            try
            {
                CPDDoc_SetNewCryptHandler(this.NativeHandle, atomCrypt.NativeHandle, IntPtr.Zero);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Return whether the source is null terminated.
        /// </summary>
        private bool IsNullTerminated(byte[] src, int maxLen)
        {
            // Treats the array as terminated when its length equals maxLen or when a zero byte
            // appears at any index from 0 to maxLen. An array shorter than maxLen counts as not
            // terminated. With maxLen 32 and a 40-byte array holding a zero at index 10, the
            // result is true.
            if (maxLen > src.Length)
                return false;

            if (maxLen == src.Length)
                return true;

            // check for null
            for (int i = 0; i <= maxLen; ++i)
            {
                if (src[i] == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts only characters from 32 through 127 inclusive; an empty string passes, and a
        /// null string makes src.Length throw.
        /// </summary>
        private bool IsPrintable(string src)
        {
            for (int i = 0; i < src.Length; ++i)
            {
                if (src[i] < 32 || src[i] > 127) //printable only
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Validates new passwords against the limits of the security revision.
        /// </summary> 
        private void ValidatePasswords(ImGearPDFSecurityData security)
        {
            // Checks new passwords against the limits of the security revision. Revisions R2 to R4
            // allow 32 bytes and require printable characters, R5 and R6 allow 127 bytes with no
            // character check, and other revisions are not checked. Only passwords flagged as new
            // are examined.
            Int32 maxLen;
            ImGearPDFRevision rev = security.Revision;
            // Rev2 - 4 passwords have a max length of 32 bytes.
            if (rev == ImGearPDFRevision.R2 || rev == ImGearPDFRevision.R3 || rev == ImGearPDFRevision.R4)
            {
                maxLen = 32;
                //user
                if (security.NewUserPW)
                {
                    if (!this.IsNullTerminated(security.UserPasswordBytes, maxLen))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fC(), maxLen, security.Revision));

                    if (!this.IsPrintable(security.UserPW))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fc(), security.Revision));
                }

                //owner
                if (security.NewOwnerPW)
                {
                    if (!this.IsNullTerminated(security.OwnerPasswordBytes, maxLen))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fD(), maxLen, security.Revision));

                    if (!this.IsPrintable(security.OwnerPW))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fd(), security.Revision));
                }
            }

            // Rev5, 6
            else if (rev == ImGearPDFRevision.R5 || rev == ImGearPDFRevision.R6)
            {
                // For R5 and R6 only the byte-length rule applies, so non-printable characters are
                // accepted.
                maxLen = 127;
                if (security.NewUserPW)
                {
                    if (!this.IsNullTerminated(security.UserPasswordBytes, maxLen))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fC(), maxLen, security.Revision));
                }

                if (security.NewOwnerPW)
                {
                    if (!this.IsNullTerminated(security.OwnerPasswordBytes, maxLen))
                        throw new ImGearException(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, String.Format(hb.ResourceStrings.fD(), maxLen, security.Revision));
                }
            }
        }

        /// <summary>
        /// Assigns a security structure.
        /// </summary>
        public void SetNewSecurityData(ImGearPDFSecurityData security)
        {
            // Validation runs before the native call, so an invalid password stops the call; its
            // exception is then passed to ThrowNativeError like a native failure.
            try
            {
                ValidatePasswords(security);
                CPDDoc_SetNewSecurityData(this.NativeHandle, security);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Gets layer by zero-based index.
        /// </summary>
        public ImGearPDFLayer GetLayer(Int32 index)
        {
            // The index is zero-based; a zero native pointer yields null instead of a layer.
            ImGearPDFLayer result = null;
            try
            {
                IntPtr hLayer = CPDDoc_GetOCG(this.NativeHandle, index);
                base.CheckNativeError(false);

                if (hLayer != IntPtr.Zero)
                {
                    result = new ImGearPDFLayer(hLayer);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return result;
        }

        /// <summary>
        /// Gets layer by name
        /// </summary>
        public ImGearPDFLayer GetLayer(String name)
        {
            // Looks up the layer through ImGearPDFLayer.CreateNamed and routes failures to
            // ThrowNativeError.
            ImGearPDFLayer result = null;
            try
            {
                result = ImGearPDFLayer.CreateNamed(this, name);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return result;
        }

        /// <summary>
        /// Removes the layer.
        /// </summary>
        public void RemoveLayer(ImGearPDFLayer layer)
        {
            // Delegates to the layer itself; a null layer throws before anything is removed.
            layer.Remove();
        }

        /// <summary>
        /// Creates an OCMD for this document.
        /// </summary>
        public ImGearPDFDictionary CreateOcmd(ImGearPDFLayer[] layers, ImGearPDFOCMDVisPolicy policy)
        {
            // Builds the OCMD dictionary from the given layers and visibility policy, with this
            // document as owner.
            return ImGearPDFDictionary.CreateFromLayers(this, layers, policy);
        }

        /// <summary>
        /// Assigns a metadata value to the document.
        /// </summary>
        public void SetInfo(String key, String value)
        {
            try
            {
                // The length passed is value.Length in UTF-16 characters; a null value throws
                // before the native call and that exception goes to ThrowNativeError.
                CPDFDocument_SetInfoAuto(this.NativeHandle, key, value, value.Length);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Returns the value for the given metadata item.
        /// </summary>
        public String GetInfo(String key)
        {
            StringBuilder outBuf = null;
            try
            {
                // Two-call pattern: a zero buffer and length return the size needed, then a
                // StringBuilder with that capacity receives the text.
                int maxBufSize = CPDFDocument_GetInfoAuto(this.NativeHandle, key, IntPtr.Zero, 0);
                base.CheckNativeError(false);

                outBuf = new StringBuilder(maxBufSize);
                CPDFDocument_GetInfoAuto(this.NativeHandle, key, outBuf, outBuf.Capacity);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return outBuf.ToString();
        }

        /// <summary>
        /// Returns the value for the given metadata item.
        /// </summary>
        internal String GetInfoNonXmp(String key)
        {
            // Reads the raw bytes of an info entry, sized by a first call with a zero buffer, and
            // decodes them. A missing or empty result gives String.Empty.
            Byte[] buffer = null;

            try
            {
                int maxBufSize = CPDFDocument_GetInfoNonXmp(this.NativeHandle, key, IntPtr.Zero, 0);
                base.CheckNativeError(false);

                buffer = new Byte[maxBufSize];
                CPDFDocument_GetInfoNonXmp(this.NativeHandle, key, buffer, maxBufSize);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            // A one-element char array holds '\0', so TrimEnd removes trailing NUL characters from
            // the decoded text.
            char[] crTrim = new char[1];
            if (buffer != null && buffer.GetLength(0) > 0)
            {
                // Bytes 254 and 255 are the UTF-16 big-endian byte order mark used by PDF text
                // strings. Decoding starts after those two bytes and leaves out the final byte, so
                // a 9-byte buffer decodes 6 bytes into 3 characters.
                if (buffer.GetLength(0) > 2 && buffer[0] == 254 && buffer[1] == 255)
                    return Encoding.BigEndianUnicode.GetString(buffer, 2, buffer.GetLength(0) - 3);
                
                // Without the mark, every byte is translated through the PdfDocEncoding table;
                // buffers of two bytes or fewer always take this path.
                return PdfDocEncoding.ToUnicode(buffer).TrimEnd(crTrim);
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Returns the native comparison result for the key, or false if none is assigned.
        /// </summary>
        public bool IsSame(String key)
        {
            bool result = false;
            try
            {
                result = CPDFDocument_IsSame(this.NativeHandle, key);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return result;
        }

        /// <summary>
        /// Returns the Nth page (0 based)
        /// </summary>
        public AnnotationFlags GetPage(int pageIndex)
        {
            // Indices outside 0 to PageCount minus 1 raise ERR_IGX_WRONG_PARAMETERS_COUNT before
            // any page is opened.
            if (pageIndex < 0 || pageIndex >= this.PageCount)
            {
                ImGearException.ThrowError(ImGearErrorCodes.ERR_IGX_WRONG_PARAMETERS_COUNT);
            }
            return AnnotationFlags.Open(this, pageIndex);
        }

        /// <summary>
        /// Creates a new page at a specific location, within the current document.
        /// </summary>
        /// <param name="destPageNum">
        /// Document page directly BEFORE where the new page should go.  -2 to insert after the last page.
        /// </param> 
        /// <param name="cropRect">the crop rectangle of the new page</param> 
        public AnnotationFlags CreatePage(int destPageNum, IImGearRectangle cropRect)
        {
            ImGearPDFFixedRect fixedCropRect = new ImGearPDFFixedRect();
            // Converts the 1-based destination to the 0-based index of the page the new page
            // follows. With 5 pages, -2 or anything at or above 5 becomes 4, anything below 1
            // becomes -1, and 3 becomes 2.
            if (destPageNum == -2 || destPageNum >= this.PageCount)
                destPageNum = this.PageCount - 1;            
            else if (destPageNum < 1)
                destPageNum = -1;            
            else        
                --destPageNum; //from 1-indexed to 0-indexed

            // Each integer edge of the crop rectangle is converted to the fixed-point form that
            // ImGearPDFFixedRect holds.
            fixedCropRect.Top = ImGearPDF.IntToFixed(cropRect.Top);
            fixedCropRect.Left = ImGearPDF.IntToFixed(cropRect.Left);
            fixedCropRect.Right = ImGearPDF.IntToFixed(cropRect.Right);
            fixedCropRect.Bottom = ImGearPDF.IntToFixed(cropRect.Bottom);

            return AnnotationFlags.CreateNew(this, destPageNum, fixedCropRect);
        } 

        /// <summary>
        /// Insert a page at a specific location, within the current document.
        /// </summary>
        /// <param name="destPageNum">
        /// Document page directly BEFORE where new page should go.  -1 to insert before the first page.  -2 to insert after the last page.
        /// </param> 
        /// <param name="sourcePage">the page to be inserted</param> 
        public void InsertPage(int destPageNum, AnnotationFlags sourcePage)
        {
            // The -1 and -2 sentinels pass through unchanged. With 5 pages, 5 or more becomes -2,
            // values below 1 become -1, and 3 becomes 2; exactly one page is then copied from the
            // source page's own document.
            if (destPageNum != -2 && destPageNum != -1)
            {
                if (destPageNum >= this.PageCount)
                    destPageNum = -2;
                else if (destPageNum < 1)
                    destPageNum = -1;
                else
                    --destPageNum; //from 1-indexed to 0-indexed
            }

            this.InsertPages(destPageNum, sourcePage.Document, sourcePage.PageNumber, 1, (UInt16)0);
        }

        /// <summary>
        /// LZW and DEFLATE are returned unchanged, and every other compression, listed or not, maps
        /// to DEFLATE.
        /// </summary>
        private ImGearCompressions GetTargetCompression(ImGearCompressions compression)
        {
            switch (compression)
            {
                //return same because these are already compressed (no need to convert)
                case ImGearCompressions.LZW:
                case ImGearCompressions.DEFLATE:
                    return compression;

                case ImGearCompressions.NONE:
                case ImGearCompressions.JPEG:
                case ImGearCompressions.JBIG2:
                    return ImGearCompressions.DEFLATE;

                default:
                    return ImGearCompressions.DEFLATE;
            }
        }

        /// <summary>
        /// Prints the PDF document
        /// </summary>
        /// <param name="printOptions">Print options library</param>
        public void Print(ImGearPDFPrintOptions printOptions)
        {
            try
            {
                // Chooses the options structure for the current operating system. The error thrown
                // for other platforms is raised inside the try, so it also passes through the
                // catch.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    CPDDoc_Print(this.NativeHandle, printOptions.GetWindowsOptions());
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    CPDDoc_Print(this.NativeHandle, printOptions.GetLinuxOptions());
                }
                else
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_FEATURE_NOT_AVAILABLE);
                    return;
                }
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                // PdfEngine.HandleCatch runs before ThrowNativeError for every exception raised in
                // the try, including the unsupported-platform error.
                PdfEngine.HandleCatch();
                this.ThrowNativeError(e);
            }
        }

        /// <summary>
        /// Sets the creator application string in the document information dictionary.
        /// </summary>
        public void SetDrariVanCreator()
        {
            // Calls the native routine that writes the creator entry; ExportPostScript calls this
            // first.
            try
            {
                CPDFDocument_SetDrariVanCreator(this.NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Assigns the XMP metadata of the PDF document.
        /// </summary>
        public void SetXapMetadata(string metadata)
        {
            try
            {
                // The CasText wrapper is disposed by the using block after the native call.
                using (CasText xmpText = new CasText(metadata))
                {
                    CPDDoc_SetXAPMetadata(this.NativeHandle, xmpText.NativeHandle);
                    base.CheckNativeError(false);
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder(256);
                // Reads the native error status into a 256-character buffer; one specific status
                // code and message pair is turned into the ERR_IGPDF_XFA_ALREADY_INITIALIZED
                // warning, and every other failure is forwarded as an exception.
                if (ImGearPDFObject.CPDFBaseGetErrorStatus(this.NativeHandle, sb, 256u) == -5531 && sb.ToString() == hb.ResourceStrings.fF())
                {
                    ImGearWarning.Raise(ImGearErrorCodes.ERR_IGPDF_XFA_ALREADY_INITIALIZED, hb.ResourceStrings.ff());
                }
                else
                    this.ThrowNativeError(e);
            }
        }

        /// <summary>
        /// Obtain the XMP metadata associated with the PDF document.
        /// </summary>
        /// <returns>a string (possibly empty) representing the PDF document's metadata</returns>
        public String XapMetadata()
        {
            // Returns an empty string when there is no metadata pointer; otherwise the text is
            // read and the temporary CasText is disposed.
            String metadata = String.Empty;
            try
            {
                IntPtr ptrMetadata = CPDDoc_GetXAPMetadata(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrMetadata != IntPtr.Zero)
                {
                    CasText metadataDoc = new CasText(ptrMetadata);
                    metadata = metadataDoc.GetText();
                    metadataDoc.Dispose();
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return metadata;
        }

        /// <summary>
        /// Obtain the root of the document, as a dictionary object.  The catalog dictionary object is the base dictionary for the serialized object tree.
        /// </summary>
        /// <returns>an ImGearPDFBasDict</returns>
        public ImGearPDFBasDict Root()
        {
            // The native call fills the pointer through a ref argument, and the result is wrapped
            // even if it stays zero.
            ImGearPDFBasDict catalog = null;
            try
            {
                IntPtr ptrCatalog = IntPtr.Zero;
                CPDDoc_GetRoot(this.NativeHandle, ref ptrCatalog);
                base.CheckNativeError(false);
                catalog = new ImGearPDFBasDict(ptrCatalog);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return catalog;
        }

        /// <summary>
        /// Insert PDF pages from one document to another.
        /// </summary>
        /// <param name="destPageNum">
        /// Document page directly BEFORE where new page should go.  -1 to insert before the first page.  -2 to insert after the last page.
        /// </param> 
        /// <param name="sourcePDFDoc">the document to be copied</param> 
        /// <param name="sourcePageNum">the page of the source document to be inserted</param> 
        /// <param name="numPages">the number of pages to insert</param>
        /// <param name="flags">specifies the insert behaviors</param>
        public void InsertPages(int destPageNum, PdfDocument sourcePDFDoc, int sourcePageNum, int numPages, ushort flags)
        {
            try
            {
                // Passes destPageNum, the source page and the count straight to native code;
                // InsertPage has already converted 1-based numbers, callers of this method have
                // not.
                CPDDoc_InsertPages(this.NativeHandle, destPageNum, sourcePDFDoc.NativeHandle, sourcePageNum, numPages, flags);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }


        /// <summary>
        /// Replace PDF pages from one document to another.
        /// </summary>
        /// <param name="destPageNum">the first page to be replaced</param> 
        /// <param name="sourcePDFDoc">the document of the pages to be added</param> 
        /// <param name="sourcePageNum">the page of the source document to be inserted</param> 
        /// <param name="numPages">the number of pages to insert</param>
        /// <param name="flags">specifies the replace behaviors</param>
        public void ReplacePages(int destPageNum, PdfDocument sourcePDFDoc, int sourcePageNum, int numPages, bool flags)
        {
            try
            {
                // The bool argument is converted with ImGearPDF.ToNativeBool before it is passed
                // as the native flags value.
                CPDDoc_ReplacePages(this.NativeHandle, destPageNum, sourcePDFDoc.NativeHandle, sourcePageNum, numPages, ImGearPDF.ToNativeBool(flags));
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Deletes a range of pages from the current document.
        /// </summary>
        public void DeletePages(int firstPage, int lastPage)
        {
            try
            {
                // Passes the first and last page numbers unchanged to native code.
                CPDDoc_DeletePages(this.NativeHandle, firstPage, lastPage);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Releases a reference to the PDF document.
        /// </summary>
        public void Release()
        {
            try
            {
                // Releases a native reference without clearing NativeHandle or changing disposed.
                CPDDoc_Release(this.NativeHandle);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Acquires a handle for the page with the given number.
        /// </summary>
        public nint AcquirePage(int pageNum)
        {
            // Returns the native page pointer as nint, or zero if the call does not assign one.
            nint pdfDocu = IntPtr.Zero;
            try
            {
                pdfDocu = CPDDoc_AcquirePDPage(this.NativeHandle, pageNum);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return pdfDocu;
        }

        /// <summary>
        /// Called from native code during open. If a static callback is registered, it is given a
        /// temporary managed wrapper around the document being opened; otherwise every permission
        /// is requested with the supplied password. Either way, the outcome is stored in authorized
        /// and returned as a native boolean.
        /// </summary>
        private UInt16 OnAuthorize(IntPtr acquiredDoc, String password)
        {
            if (ImGearPDFDocument.authCallback != null)
            {
                // Temporarily point this object to the acquired document for the user's callback
                IntPtr target = this.NativeHandle;
                // The wrapper reads its handle from this object, so NativeHandle is pointed at the
                // acquired document while the wrapper is built and used, then restored from
                // target.
                this.NativeHandle = acquiredDoc;
                ImGearPDFDocument pdfDoc = new ImGearPDFDocument(this, OpenFlags.LoadImage);
                authorized = ImGearPDFDocument.authCallback(pdfDoc, ImGearPDFDocument.authUserData);
                // The wrapper is detached from its native document before Dispose, and
                // NativeHandle is restored only after that.
                pdfDoc.SetNativeDocument(null);
                pdfDoc.Dispose();
                this.NativeHandle = target;
            }
            else
            {
                //use the raw auth method
                ImGearPDFPermsFlags requested = ImGearPDFPermsFlags.ALL; //use all by default                        
                // Requesting ALL means authorization succeeds only if every permission is granted.
                ImGearPDFPermsFlags result = CPDDoc_Authorize(acquiredDoc, requested, password);
                base.CheckNativeError(false);

                // For example, if native code grants all but one flag, the values differ and
                // authorized becomes false.
                authorized = requested == result;
            }

            return ImGearPDF.ToNativeBool(authorized);
        }

        /// <summary>
        /// Requests the permission(s) for the document
        /// </summary>
        public ImGearPDFPermsFlags Authorize(ImGearPDFPermsFlags permissions, String password)
        {
            // Returns the permissions native code actually granted, which can be fewer than those
            // requested; NONE if no value is assigned.
            ImGearPDFPermsFlags retFlags = ImGearPDFPermsFlags.NONE;
            try
            {
                retFlags = CPDDoc_Authorize(this.NativeHandle, permissions, password);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }

            return retFlags;
        }

        /// <summary>
        /// Requests the permission(s) for a document with a certain object
        /// </summary>
        public ImGearPDFPermReqStatus PermRequest(ImGearPDFPermReqObj obj, ImGearPDFPermReqOpr operation, String password)
        {
            ImGearPDFPermReqStatus retFlags = ImGearPDFPermReqStatus.DENIED;
            try
            {
                // The password is sent as UTF-8 bytes; a null password makes GetBytes throw, and
                // that goes to ThrowNativeError. The default result is DENIED.
                byte[] passwordRaw = Encoding.UTF8.GetBytes(password);
                retFlags = CPDDoc_PermRequest(this.NativeHandle, obj, operation, passwordRaw);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return retFlags;
        }

        /// <summary>
        /// Copy the new handler, security data and info to another pdf document
        /// </summary>
        internal void CopySecurityTo(PdfDocument target)
        {
            // Set up security to match on input and output, unless output explicitly defines something
            ImGearPDFSecurityData newSecurityIn = this.SecurityData();
            ImGearPDFSecurityData newSecurityOut = target.SecurityData();

            // Copies security only when the source has security data and the target has none. The
            // passwords are cleared first and then refilled from the source's actual user and
            // owner passwords, the crypt handler is set on the target, and only then is the
            // security data pushed.
            if (newSecurityIn != null && newSecurityOut == null) // set only if required
            {
                // Get security settings manually
                newSecurityOut = newSecurityIn;

                // newSecurityOut is the same object that SecurityData returned for this document,
                // so these assignments change that copy; native memory is untouched.
                newSecurityOut.NewUserPW = false;
                newSecurityOut.HasUserPW = false;
                newSecurityOut.UserPW = string.Empty;

                newSecurityOut.NewOwnerPW = false;
                newSecurityOut.HasOwnerPW = false;
                newSecurityOut.OwnerPW = string.Empty;
                
                // Transfer user/owner passwords
                String userPWStr = this.GetUserPassword();
                // An empty or null password leaves its new and has flags false, so the target gets
                // no password of that kind.
                if (!String.IsNullOrEmpty(userPWStr))
                {
                    newSecurityOut.NewUserPW = true;
                    newSecurityOut.HasUserPW = true;
                    newSecurityOut.UserPW = userPWStr;
                }

                String ownerPWStr = this.GetOwnerPassword();
                if (!String.IsNullOrEmpty(ownerPWStr))
                {
                    newSecurityOut.NewOwnerPW = true;
                    newSecurityOut.HasOwnerPW = true;
                    newSecurityOut.OwnerPW = ownerPWStr;
                }
                
                //set new crypt
                target.SetNewCryptHandler(this.NewCryptHandler());
                
                // Now call set to push the changed data
                target.SetNewSecurityData(newSecurityOut);
            }
        }

        internal String GetUserOrOwnerPassword()
        {
            // Each password getter allocates a padded 256-character native buffer, has native code
            // fill it, and reads and frees it through stringMarshaller.
            int size = 256;
            StringBuilder szPath = new StringBuilder(size);
            stringMarshaller.PadBuilder(size, ref szPath);
            IntPtr szStr = stringMarshaller.MarshalManagedToNative(szPath);
            CPDFDocument_GetUserOrOwnerPassword(this.NativeHandle, szStr, size);
            base.CheckNativeError(false);
            return stringMarshaller.ReadStringAndRelease(szStr);
        }

        internal String GetUserPassword()
        {
            int size = 256;
            StringBuilder szPath = new StringBuilder(size);
            stringMarshaller.PadBuilder(size, ref szPath);
            IntPtr szStr = stringMarshaller.MarshalManagedToNative(szPath);
            CPDFDocument_GetUserPassword(this.NativeHandle, szStr, size);
            base.CheckNativeError(false);
            return stringMarshaller.ReadStringAndRelease(szStr);
        }

        internal String GetOwnerPassword()
        {
            int size = 256;
            StringBuilder szPath = new StringBuilder(size);
            stringMarshaller.PadBuilder(size, ref szPath);
            IntPtr szStr = stringMarshaller.MarshalManagedToNative(szPath);
            CPDFDocument_GetOwnerPassword(this.NativeHandle, szStr, size);
            base.CheckNativeError(false);
            return stringMarshaller.ReadStringAndRelease(szStr);
        }


        /// <summary>
        /// Save the PDF document.  Documents can only be saved by copying them to an output stream.
        /// </summary>
        public void SaveToStream(ImGearPDFSaveFlags flags, Int32 firstPage, Int32 pageCount, SaveContext output)
        {
            CasPathName outStream;
            int pdfLen = 0;
            try
            {
                IntPtr pPDFBuf = IntPtr.Zero;
                IntPtr pTmpPath = IntPtr.Zero;
                // Native code writes the document to a temporary file and hands back both a file
                // buffer and the temporary path.
                CPDFDocument_SaveCopyToTemp(this.NativeHandle, flags, firstPage, pageCount, ref pPDFBuf, ref pTmpPath);
                base.CheckNativeError(false);

                // Get PDF length
                CasFile hOut = new CasFile(pPDFBuf);
                // Position is reset both before and after reading the length, so the copy below
                // starts at the first byte.
                hOut.SetPosition(0);
                pdfLen = hOut.GetLength();
                hOut.SetPosition(0);

                // Write the entire PDF now
                hOut.CopyToStream(pdfLen, output);

                // The file wrapper is disposed before the temporary file is removed.
                hOut.Dispose();

                // Delete the temporary file
                CasFileSystem fileSystem = new CasFileSystem();
                // The temporary path is wrapped, the file removed and the path released, then the
                // wrappers are disposed.
                outStream = new CasPathName(pTmpPath);
                fileSystem.RemoveFile(outStream);
                fileSystem.ReleasePath(outStream);

                //Now Dispose of all the items we used
                outStream.Dispose();
                fileSystem.Dispose();
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        public void SaveToFile(global::Core.Corner layout, ImGearPDFSaveFlags flags, int firstPage, int pageCount, string path)
        {
            try
            {
               CPDFDocument_SaveToPDFFile(this.NativeHandle, path, layout, flags, firstPage, pageCount);
               base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Same temporary-copy flow as SaveToStream, but with compression options. Any failure,
        /// native or managed, is replaced by a single ERR_IGPDF_PROC_FAILED error, so the original
        /// exception is lost.
        /// </summary>
        public void SaveCompressedToStream(ImGearPDFSaveFlags flags, Int32 firstPage, Int32 pageCount, SaveContext output, ImGearCompressOptions options, Boolean forceCompression)
        {
            CasPathName outStream;
            int pdfLen = 0;
            try
            {
                IntPtr pPDFBuf = IntPtr.Zero;
                IntPtr pTmpPath = IntPtr.Zero;

                // Every field of the struct is assigned before it is passed by ref, as C# requires
                // for a struct local without a constructor call.
                NativeCompressOptions compressOpt;
                compressOpt.RemoveThumbnail = options.IsRemoveImageThumbnailEnabled;
                compressOpt.DownsampleImages = options.IsDownsampleImagesEnabled;
                compressOpt.RemoveMetadata = options.IsRemoveMetadataEnabled;
                compressOpt.Jpeg2kRecompress = options.RecompressUsingJpeg2k;
                compressOpt.FlattenFields = options.IsFieldFlatteningEnabled;
                compressOpt.JpegLevel = (int)options.RecompressImageJpegCompressionLevel;
                compressOpt.Jbig2Level = (int)options.RecompressImageJbig2CompressionLevel;
                compressOpt.Jpeg2kLevel = (int)options.RecompressImageJpeg2kCompressionLevel;
                compressOpt.ForceCompression = forceCompression;


                CPDFDocument_SaveCompressedCopyToTempEx(this.NativeHandle, flags, firstPage, pageCount, ref pPDFBuf, ref pTmpPath, ref compressOpt);
                base.CheckNativeError(false);

                // Get PDF length
                CasFile hOut = new CasFile(pPDFBuf);
                hOut.SetPosition(0);
                pdfLen = hOut.GetLength();
                hOut.SetPosition(0);

                // Write the entire PDF now
                hOut.CopyToStream(pdfLen, output);

                hOut.Dispose();

                // Delete the temporary file
                CasFileSystem fileSystem = new CasFileSystem();
                outStream = new CasPathName(pTmpPath);
                fileSystem.RemoveFile(outStream);
                fileSystem.ReleasePath(outStream);

                //Now Dispose of all the items we used
                outStream.Dispose();
                fileSystem.Dispose();
            }
            catch (Exception)
            {
                ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.fG());
            }
        }

        public void SaveCompressedToFile(global::Core.Corner layout, ImGearPDFSaveFlags flags, int firstPage, int pageCount, string path, ImGearCompressOptions options, Boolean forceCompression)
        {
            // Without forceCompression, first compresses to a temporary copy and compares its
            // length with the current file. Only when the compressed copy is smaller, or
            // compression is forced, does it write to path; otherwise it returns without writing
            // anything.
            bool compressedIsSmaller = forceCompression;
            NativeCompressOptions compressOpt;
            compressOpt.DownsampleImages = options.IsDownsampleImagesEnabled;
            compressOpt.RemoveMetadata = options.IsRemoveMetadataEnabled;
            compressOpt.Jpeg2kRecompress = options.RecompressUsingJpeg2k;
            compressOpt.FlattenFields = options.IsFieldFlatteningEnabled;
            compressOpt.JpegLevel = (int)options.RecompressImageJpegCompressionLevel;
            compressOpt.Jbig2Level = (int)options.RecompressImageJbig2CompressionLevel;
            compressOpt.RemoveThumbnail = options.IsRemoveImageThumbnailEnabled;
            compressOpt.Jpeg2kLevel = (int)options.RecompressImageJpeg2kCompressionLevel;
            // The native options always carry ForceCompression true; the caller's flag only
            // decides whether the size comparison runs.
            compressOpt.ForceCompression = true;
            if (!forceCompression)
            {
                // it's possible that the compressed doc is larger. We will compare the
                // sizes and output the smaller one
                try
                {
                    IntPtr pPDFBuf = IntPtr.Zero;
                    IntPtr pTmpPath = IntPtr.Zero;

                    CPDFDocument_SaveCompressedCopyToTempEx(this.NativeHandle, flags, firstPage, pageCount, ref pPDFBuf, ref pTmpPath, ref compressOpt);
                    base.CheckNativeError(false);

                    CasFile hOut = new CasFile(pPDFBuf);
                    // For example, a compressed copy of 800 KB against a 1000 KB source sets
                    // compressedIsSmaller, while 1200 KB leaves it false.
                    int compr_len = hOut.GetLength();
                    hOut.Dispose();

                    // Compare compressed and uncompressed, which size is smaller?
                    compressedIsSmaller = (compr_len < this.CasFile().GetLength());

                    CasFileSystem tmpFileSystem = new CasFileSystem();
                    CasPathName tmpPathName = new CasPathName(pTmpPath);
                    tmpFileSystem.RemoveFile(tmpPathName);
                    tmpFileSystem.ReleasePath(tmpPathName);
                    tmpPathName.Dispose();
                    tmpFileSystem.Dispose();
                }
                catch (Exception)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_IGPDF_PROC_FAILED, hb.ResourceStrings.fG());
                }
            }

            // The compressed file is written in a second native save; the trial copy above has
            // already been deleted.
            if (compressedIsSmaller)
            {
                try
                {
                    CPDFDocument_SaveCompressedToPDFFileEx(this.NativeHandle, path, layout, flags, firstPage, pageCount, ref compressOpt);
                    base.CheckNativeError(false);
                }
                catch (Exception e) { this.ThrowNativeError(e); }
            }
        }

        /// <summary>
        ///	Callback to get PDF raw data.  Outputs the data into the buffered writer.
        ///	Return 0 if putting data into the stream fails
        /// </summary>
        private int WriteBuffer(byte[] data, Object clientData)
        {
            // Stream writer callback: returns the number of bytes accepted, or 0 if clientData is
            // not a BufferedStreamWriter or the write throws IOException.
            int len = 0;
            var bufferedWriter = clientData as BufferedStreamWriter;
            if (bufferedWriter != null)
            {
                try
                {
                    bufferedWriter.Write(data);
                }
                catch (IOException)
                {
                    return 0;
                }
                len = data.Length;
            }
            return len;

        }

        /// <summary>
        /// Exports PostScript by printing into a stream instead of a printer. It sets the creator
        /// entry, fixes a set of print options, chooses plain or encoded output from encoding, and
        /// routes the stream's data through WriteBuffer into a BufferedStreamWriter aimed at
        /// output.
        /// </summary>
        public void ExportPostScript(ImGearPSType psType, ImGearPSLevel psLevel, ImGearPDFTextEncoding encoding, SaveContext output)
        {
            ImGearPDFPrintOptions printOptions = new ImGearPDFPrintOptions();

            // WriteBuffer is bound as the stream's writer, and bufferedWriter is passed as client
            // data to every call.
            ImGearPDFStream.ImGearPDFStreamWriter writer = new ImGearPDFStream.ImGearPDFStreamWriter(this.WriteBuffer);
            ImGearPDFStream pdfStream = null;
            var bufferedWriter = new PdfDocument.BufferedStreamWriter();

            this.SetDrariVanCreator();

            printOptions.ShrinkToFit = true;
            printOptions.SetPostScriptLevel(psLevel);
            printOptions.SetPostScriptType(psType);
            printOptions.SetTransparencyQuality(global::Core.Quality.Good);
            printOptions.SetGradientQuality(global::Core.Quality.Draft);
            printOptions.SetShadingQuality(global::Core.Quality.Draft);
            printOptions.SetImageQuality(global::Core.Quality.Standard);
            printOptions.SetLineArtQuality(global::Core.Quality.Draft);
            printOptions.SetTextQuality(global::Core.Quality.Draft);
            printOptions.SetFontQuality(global::Core.Quality.Draft);
            printOptions.SetPatternQuality(global::Core.Quality.Draft);
            printOptions.SetEmbedFonts(true);
            printOptions.SetEmbedType1(true);
            printOptions.SetEmbedTrueType(true);
            printOptions.SetDownloadFonts(true);
            printOptions.SetColorAsGray(false);
            printOptions.SetAddBlackWhite(false);
            printOptions.SetHighQuality(true);
            printOptions.SetScale(100f);
            printOptions.SetHighResolution(true);
            printOptions.SetPostScriptComments(false);
            printOptions.SetIgnoreExtendedGState(true);
            printOptions.SetOutputIntents(false);
            printOptions.SetTextAsText(true);
            printOptions.SetSoftenRle(false);
            printOptions.SetSoftenInverted(false);
            printOptions.SetSoftenMonochrome(false);
            printOptions.SetRleWithIndexed(true);
            printOptions.SetBmpWithIndexed(true);
            printOptions.SetGifWithIndexed(true);
            printOptions.SetTiffWithIndexed(true);

            // NONE selects plain, binary-capable output, the two ASCII encodings disable both, and
            // any other value keeps the defaults.
            switch (encoding)
            {
                case ImGearPDFTextEncoding.NONE:
                    printOptions.SetPlainText(true);
                    printOptions.BinaryOK = true;
                    break;
                case ImGearPDFTextEncoding.ASCII_85:
                case ImGearPDFTextEncoding.ASCII_HEX:
                    printOptions.SetPlainText(false);
                    printOptions.BinaryOK = false;
                    break;
            }

            // The target must be set before the stream is created and used, because Write and
            // Flush copy into it.
            bufferedWriter.SetTarget(output);
            pdfStream = new ImGearPDFStream(writer, null, bufferedWriter);

            // The output stream is attached to the print options, so Print sends its data to
            // pdfStream.
            printOptions.SetPageCallback(global::Core.ToggleState.On);
            printOptions.SetOutputStream(pdfStream);


            try
            {
                this.Print(printOptions);
            }
            catch (ImGearException e)
            {
                // An ImGearException is rethrown with the same code and message; other exceptions
                // propagate unchanged.
                ImGearException.ThrowError(e.ErrorCode, e.Message);
            }
            finally
            {
                // Runs even after a failure: the stream is disposed first, then the writer flushes
                // whatever is below the 32 KiB threshold to the target.
                pdfStream.Dispose();
                bufferedWriter.Flush();
            }
        }

        public void ExportPostScript(ImGearPSType psType, ImGearPSLevel psLevel, ImGearPDFTextEncoding encoding, String path)
        {
            // Create truncates an existing file, so no old bytes remain past the new end.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // The FileStream is wrapped in a SaveContext and closed by the using block after
                // the export, including the final flush.
                ExportPostScript(psType, psLevel, encoding, SaveContext.OpenStream(fs));
            }
        }

        public global::Core.Spacing VerifySignatures()
        {
            // Casts the native integer result to Spacing; Normal is returned if no value is
            // assigned.
            global::Core.Spacing formType = global::Core.Spacing.Normal;
            try
            {
                formType = (global::Core.Spacing)CPDDoc_VerifySignatures(this.NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return formType;
        }

        /// <summary>
        /// Removes the XFA XDP from the PDF document. Once XFA is removed, the entity becomes a normal AcroForm enabled PDF.
        /// </summary>
        public void RemoveXfa()
        {
            // No try block here, so CheckNativeError failures reach the caller directly.
            CPDFDocument_RemoveXFA(this.NativeHandle);
            base.CheckNativeError(false);
        }

        internal CasFile CasFile()
        {
            // Wraps the native file behind the document, or returns null for a zero pointer;
            // SaveCompressedToFile reads its length.
            CasFile srcStream = null;
            try
            {
                IntPtr ptrStm = CPDDoc_GetCASFile(this.NativeHandle);
                base.CheckNativeError(false);
                if (ptrStm != IntPtr.Zero)
                {
                    srcStream = new CasFile(ptrStm);
                }
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return srcStream;
        }

        internal ImGearPDEForm CreateFormFromAnnotation(ImGearPDFAnnotation annotation)
        {
            ImGearPDEForm form = null;
            try
            {
                // A zero pointer gives null instead of a form wrapper.
                IntPtr ptrForm = CPDFDocument_CreatePDEFormFromAnnotation(this.NativeHandle, annotation.NativeHandle);
                base.CheckNativeError(false);
                form = (ptrForm == IntPtr.Zero) ? null : new ImGearPDEForm(ptrForm);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
            return form;
        }

        internal void FlattenAnnotation(ImGearPDFAnnotation annotation, bool value)
        {
            try
            {
                CPDFDocument_FlattenAnnotation(this.NativeHandle, annotation.NativeHandle, value);
                base.CheckNativeError(false);
                // The annotation's handle is cleared only after the native flatten and error check
                // succeed, so it is not used after flattening.
                annotation.NativeHandle = IntPtr.Zero;
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        internal void FlattenFormField(Field field, bool value)
        {
            try
            {
                // Flattens one field in native code using the field's handle.
                CPDFDocument_FlattenFormField(this.NativeHandle, field.NativeHandle, value);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Hides the inherited CheckNativeError: it flattens all form fields with value and then
        /// checks errors. The other members call base.CheckNativeError explicitly, so they reach
        /// the inherited check and not this one.
        /// </summary>
        internal new void CheckNativeError(bool value)
        {
            try
            {
                CPDFDocument_FlattenFormFields(this.NativeHandle, value);
                base.CheckNativeError(false);
            }
            catch (Exception e) { this.ThrowNativeError(e); }
        }

        /// <summary>
        /// Translates single-byte text to a string by looking up each byte in a code point table.
        /// </summary>
        private static class PdfDocEncoding
        {
            public static string ToUnicode(byte[] array)
            {
                StringBuilder src = new StringBuilder(array.Length);
                for (int i = 0; i < (int)array.Length; i++)
                {
                	byte b = array[i];
                    // The byte value is the table index, so every byte maps to exactly one
                    // character and the output length equals the input length.
                    char c = Convert.ToChar(CodePoints[b]);
                	src.Append(c);
                }
                return src.ToString();
            }

            /// <summary>
            /// Indexed by byte value in ToUnicode, so it needs an entry for every value from 0 to
            /// 255.
            /// </summary>
            private static int[] CodePoints = { 0, 65533, 65533, 65533, 65533, 65533, 65533,
	65533, 65533, 9, 10, 65533, 12, 13, 65533, 65533, 65533, 65533, 65533, 65533, 65533,
	65533, 65533, 65533, 728, 711, 710, 729, 733, 731, 730, 732, 32, 33, 34, 35,
	36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53,
	54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71,
	72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89,
	90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103, 104, 105,
	106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119,
	120, 121, 122, 123, 124, 125, 126, 65533, 8226, 8224, 8225, 8230, 8212,
	8211, 402, 8260, 8249, 8250, 8722, 8240, 8222, 8220, 8221, 8216, 8217,
	8218, 8482, 64257, 64258, 321, 338, 352, 376, 381, 305, 322, 339, 353,
	382, 65533, 8364, 161, 162, 163, 164, 165, 166, 167, 168, 169, 170, 171,
	172, 65533, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185,
	186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199,
	200, 201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213,
	214, 215, 216, 217, 218, 219, 220, 221, 222, 223, 224, 225, 226, 227,
	228, 229, 230, 231, 232, 233, 234, 235, 236, 237, 238, 239, 240, 241,
	242, 243, 244, 245, 246, 247, 248, 249, 250, 251, 252, 253, 254, 255 };
        }

        /// <summary>
        /// Simple class to funnel buffers into a stream.  
        /// Buffers are collected and flushed into the target stream every 32 KiB,
        /// so the performance does not suffer.
        /// </summary>
        private class BufferedStreamWriter
        {
            /// <summary>
            /// buffer collects written data in memory; fStream is the target set by SetTarget and
            /// stays null until then.
            /// </summary>
            private readonly SaveContext buffer;
            private SaveContext fStream;

            /// <summary>
            /// Flush threshold in bytes; the one-argument constructor replaces the 32 KiB default.
            /// </summary>
            private readonly long numBytes = 32 * 1024;

            public BufferedStreamWriter()
            {
                this.buffer = SaveContext.CreateInMemory();
            }

            public BufferedStreamWriter(long requestedNumBytes)
            {
                this.numBytes = requestedNumBytes;
                this.buffer = SaveContext.CreateInMemory();
            }

            /// <summary>
            /// Flushes the new target once when it is attached.
            /// </summary>
            public void SetTarget(SaveContext aStream)
            {
                this.fStream = aStream;
                this.fStream.Flush();
            }

            public void Write(byte[] data)
            {
                this.buffer.Write(data, 0, data.Length);

                // The whole buffer is copied once it reaches the threshold, so chunks can exceed
                // it: with a 32 KiB threshold, two 20 KiB writes flush 40 KiB at once.
                if (this.buffer.Length() >= this.numBytes)
                {
                    this.buffer.CopyTo(fStream);
                    this.buffer.Truncate();
                }
            }

            /// <summary>
            /// Copies whatever remains, possibly nothing, and empties the buffer; ExportPostScript
            /// calls it last.
            /// </summary>
            public void Flush()
            {
                this.buffer.CopyTo(this.fStream);
                this.buffer.Truncate();
            }
        };

        /// <summary>
        /// Options structure passed by ref to the native compressed-save calls. Field order and the
        /// one-byte marshaling of each bool set the layout native code reads, so reordering fields
        /// or removing an attribute changes that layout.
        /// </summary>
        public struct NativeCompressOptions
        {
            [MarshalAs(UnmanagedType.I1)]
            public bool DownsampleImages;
            [MarshalAs(UnmanagedType.I1)]
            public bool Jpeg2kRecompress;
            [MarshalAs(UnmanagedType.I1)]
            public bool RemoveMetadata;
            [MarshalAs(UnmanagedType.I1)]
            public bool RemoveThumbnail;
            [MarshalAs(UnmanagedType.I1)]
            public bool FlattenFields;
            /// <summary>
            /// The three compression levels are stored as plain ints, cast from the option values
            /// in the save methods.
            /// </summary>
            public int JpegLevel;
            public int Jbig2Level;
            public int Jpeg2kLevel;
            [MarshalAs(UnmanagedType.I1)]
            public bool ForceCompression;
        };
    };
};
