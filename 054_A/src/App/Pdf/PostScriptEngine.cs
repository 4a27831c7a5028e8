/*
 * Wraps a native PostScript-to-PDF engine in the igpdfnu library through P/Invoke, keeping its
 * handle in the inherited NativeHandle. The constructor creates the engine and, only when the out
 * flag comes back false, registers resource and font folders, the ATM, startup and VM files, the
 * ICC folder and a temp folder, then calls Initialize. ConvertFile hands the engine a file name
 * and returns its response text, and ConvertStream converts the bytes of a whole stream into a new
 * stream. Each native call is followed by CheckNativeError(false), and every exception goes
 * through ThrowNativeError.
 */
namespace App.Pdf
{
    using ImageGear.Core;
    using SaveContext = Palettes.BinaryStream; using WriteFlags = Palettes.Compression;
    using ImageGear.Formats.PDF;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class PostScriptEngine : ImGearPDFObject
    {
        /// <summary>
        /// fontDirs is the base folder for all resource paths and cmapDirs goes to SetTempDir; a
        /// null fontDirs fails at EndsWith, and that exception is routed through ThrowNativeError
        /// like native failures.
        /// </summary>
        public PostScriptEngine(string fontDirs, string cmapDirs)
        {
            try
            {
                bool flag = false;
                this.NativeHandle = CPSEngine_Create(0, out flag);
                this.CheckNativeError(false);
                // When the flag is true, all path settings and the Initialize call are skipped and
                // the handle is kept as returned.
                if (!flag)
                {
                    string str = fontDirs;
                    if (!str.EndsWith(PathSeparator))
                    {
                        // For example, a base of "R" without a trailing separator becomes "R" plus
                        // PathSeparator, so the file names and folders appended below join onto it
                        // correctly.
                        str = str + PathSeparator;
                    }
                    CPSEngine_AddResourcePath(this.NativeHandle, 0, str);
                    this.CheckNativeError(false);
                    // Resource path type 0 is the base folder itself and type 1 is its font
                    // subfolder; FontFolder already ends with a separator.
                    CPSEngine_AddResourcePath(this.NativeHandle, 1, str + FontFolder);
                    this.CheckNativeError(false);
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        // On Windows the host font folder comes from ResourceStrings.gJ() with
                        // environment variables expanded and a separator added before FontFolder
                        // is appended.
                        string str2 = Environment.ExpandEnvironmentVariables(ResourceStrings.gJ());
                        if (!str2.EndsWith(PathSeparator))
                        {
                            str2 = str2 + PathSeparator;
                        }
                        CPSEngine_AddHostFontPath(this.NativeHandle, 0, str2 + FontFolder);
                        this.CheckNativeError(false);
                    }
                    else
                    {
                        // Elsewhere ResourceStrings.gj() is passed as is, with no separator check
                        // and no FontFolder appended.
                        CPSEngine_AddHostFontPath(this.NativeHandle, 0, ResourceStrings.gj());
                        this.CheckNativeError(false);
                    }
                    // Host font path type 1 is the same font subfolder registered as resource path
                    // type 1.
                    CPSEngine_AddHostFontPath(this.NativeHandle, 1, str + FontFolder);
                    this.CheckNativeError(false);
                    CPSEngine_SetATMFile(this.NativeHandle, str + AtmFileName);
                    this.CheckNativeError(false);
                    CPSEngine_SetICCProfilePath(this.NativeHandle, str + IccProfileFolder);
                    this.CheckNativeError(false);
                    CPSEngine_SetStartupFile(this.NativeHandle, str + StartupFileName);
                    this.CheckNativeError(false);
                    CPSEngine_SetVMFile(this.NativeHandle, str + VmFileName);
                    this.CheckNativeError(false);
                    // cmapDirs is passed unchanged, without the separator normalization applied to
                    // fontDirs.
                    CPSEngine_SetTempDir(this.NativeHandle, cmapDirs);
                    this.CheckNativeError(false);
                    // Runs only after every path and file setting has been passed to the engine.
                    this.Initialize();
                }
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
        }

        public int InitCount()
        {
            // Starts at 0, which is what the method returns if the catch path comes back without
            // throwing.
            int count = 0;
            try
            {
                count = CPSEngine_GetInitCount(this.NativeHandle);
                this.CheckNativeError(false);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
            return count;
        }

        /// <summary>
        /// Deletes the native engine behind NativeHandle; unlike the other wrappers, no error check
        /// follows the call.
        /// </summary>
        internal override void ReleaseNative()
        {
            try
            {
                CPSEngine_Delete(this.NativeHandle);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
        }

        /// <summary>
        /// Static, so it takes no engine handle and performs no error check afterward.
        /// </summary>
        internal static void ReportError()
        {
            CPS_HandleCatch();
        }

        public string ConvertFile(string data, int nStartPage, int nEndPage, string strPassword, bool bLinearize)
        {
            // The native call writes its response text into this 256-character buffer; the int it
            // returns is not used.
            StringBuilder responseTextBuf = new StringBuilder(0x100);
            try
            {
                CPSEngine_ConvertPStoPDF_file(this.NativeHandle, data, nStartPage, nEndPage, strPassword, bLinearize, responseTextBuf);
                this.CheckNativeError(false);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
            return responseTextBuf.ToString();
        }

        /// <summary>
        /// Converts the entire input, whatever its current position, and returns a new read-write
        /// stream positioned at its start; the input position is restored even when conversion
        /// fails, and null is returned if the catch path returns.
        /// </summary>
        public SaveContext ConvertStream(SaveContext inputStream, int nStartPage, int nEndPage, string strPassword, bool bLinearize)
        {
            long position = 0L;
            SaveContext stream = null;
            try
            {
                position = inputStream.Position();
                inputStream.Flush();
                inputStream.Seek(0L, WriteFlags.End);
                // Seeking to the end gives the stream length, narrowed to int for the native call.
                int count = (int) inputStream.Position();
                // Reading starts from zero, so count covers the whole stream whatever the caller's
                // position was.
                inputStream.Seek(0L, WriteFlags.Begin);
                byte[] buffer = inputStream.ReadBytes(count);
                // Keeps a reference to the input bytes, because buffer is reassigned to the output
                // array below.
                byte[] pByteBuf = buffer;
                // First pass with a null output buffer and length 0 returns the size the PDF
                // needs; for example, a result of 5000 makes the next line allocate 5000 bytes.
                int nDataLength = CPSEngine_ConvertPStoPDF_buf(this.NativeHandle, buffer, count, nStartPage, nEndPage, strPassword, bLinearize, null, 0);
                buffer = new byte[nDataLength];
                // Second pass runs the conversion again on the same input and fills the sized
                // buffer; the error check comes only after this pass.
                CPSEngine_ConvertPStoPDF_buf(this.NativeHandle, pByteBuf, count, nStartPage, nEndPage, strPassword, bLinearize, buffer, buffer.Length);
                this.CheckNativeError(false);
                // Wraps only the first nDataLength bytes of the output, which here is the whole
                // array.
                stream = SaveContext.FromBuffer(buffer, 0, nDataLength, Palettes.Interpolation.ReadWrite);
                stream.Seek(0L, WriteFlags.Begin);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
            finally
            {
                inputStream.Seek(position, WriteFlags.Begin);
            }
            return stream;
        }

        [DllImport("igpdfnu", EntryPoint="CPSEngine_GetInitCount")]
        private static extern int CPSEngine_GetInitCount(IntPtr engine);
        /// <summary>
        /// Public and callable again on the same handle; the constructor already calls it on the
        /// configuring branch, and Terminate is its counterpart.
        /// </summary>
        public void Initialize()
        {
            try
            {
                CPSEngine_InitializePS(this.NativeHandle);
                this.CheckNativeError(false);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
        }

        public void Terminate()
        {
            try
            {
                CPSEngine_TerminatePS(this.NativeHandle);
                this.CheckNativeError(false);
            }
            catch (Exception exception)
            {
                this.ThrowNativeError(exception);
            }
        }

        /// <summary>
        /// s must already end with a separator because file names are appended directly. All three
        /// files are checked even after one is missing, each missing one raises its own warning
        /// when AddWarning has subscribers, and the result is false if any is missing; ICC and font
        /// folders are not checked.
        /// </summary>
        internal static bool CheckResourceFiles(string s)
        {
            bool flag = true;
            if (!File.Exists(s + AtmFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.IG_ERROR_FILE_NOT_FOUND, ResourceStrings.gK() + AtmFileName + ResourceStrings.ai());
                }
                flag = false;
            }
            if (!File.Exists(s + StartupFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.IG_ERROR_FILE_NOT_FOUND, ResourceStrings.gK() + StartupFileName + ResourceStrings.ai());
                }
                flag = false;
            }
            if (!File.Exists(s + VmFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.IG_ERROR_FILE_NOT_FOUND, ResourceStrings.gK() + VmFileName + ResourceStrings.ai());
                }
                flag = false;
            }
            return flag;
        }

        [DllImport("igpdfnu", EntryPoint="CPS_HandleCatch")]
        private static extern void CPS_HandleCatch();
        /// <summary>
        /// Static initializers run in textual order, so this must stay above FontFolder and
        /// IccProfileFolder, which append it; moved below them, they would append null, which
        /// concatenates as nothing.
        /// </summary>
        private static string PathSeparator = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ResourceStrings.O() : ResourceStrings.n();
        private static readonly string AtmFileName = ResourceStrings.gk();
        private static readonly string StartupFileName = ResourceStrings.gL();
        /// <summary>
        /// The VM file name differs by platform, like the separator.
        /// </summary>
        private static readonly string VmFileName = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ResourceStrings.gM() : ResourceStrings.gl();
        private static readonly string FontFolder = ResourceStrings.gm() + PathSeparator;
        private static readonly string IccProfileFolder = ResourceStrings.gN() + PathSeparator;
        /// <summary>
        /// Strings are marshaled as ANSI, and the response text comes back through the
        /// StringBuilder.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint="CPSEngine_ConvertPStoPDF_file")]
        private static extern int CPSEngine_ConvertPStoPDF_file(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string inputFilename, int nStartPage, int nEndPage, [MarshalAs(UnmanagedType.LPStr)] string strPassword, bool bLinearize, [MarshalAs(UnmanagedType.LPStr)] StringBuilder responseTextBuf);
        /// <summary>
        /// Returns the size of the converted data, which ConvertStream uses to size its output
        /// buffer.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint="CPSEngine_ConvertPStoPDF_buf")]
        private static extern int CPSEngine_ConvertPStoPDF_buf(IntPtr engine, [MarshalAs(UnmanagedType.LPArray)] byte[] pByteBuf, int nDataLength, int nStartPage, int nEndPage, [MarshalAs(UnmanagedType.LPStr)] string strPassword, bool bLinearize, [MarshalAs(UnmanagedType.LPArray)] byte[] pResultBuf, int nBufflen);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_AddResourcePath")]
        private static extern void CPSEngine_AddResourcePath(IntPtr engine, int resourcePathType, [MarshalAs(UnmanagedType.LPStr)] string resourcePath);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_AddHostFontPath")]
        private static extern void CPSEngine_AddHostFontPath(IntPtr engine, int hostFontPathType, [MarshalAs(UnmanagedType.LPStr)] string hostFontPath);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_SetATMFile")]
        private static extern void CPSEngine_SetATMFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string psATMFile);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_SetICCProfilePath")]
        private static extern void CPSEngine_SetICCProfilePath(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string iccProfilePath);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_SetStartupFile")]
        private static extern void CPSEngine_SetStartupFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string psStartupFile);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_SetVMFile")]
        private static extern void CPSEngine_SetVMFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string psVMFile);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_SetTempDir")]
        private static extern void CPSEngine_SetTempDir(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string tempDir);
        /// <summary>
        /// The flag written to sharedEngine decides whether the constructor configures and
        /// initializes the engine.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint="CPSEngine_Create")]
        private static extern IntPtr CPSEngine_Create(uint param, out bool sharedEngine);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_Delete")]
        private static extern void CPSEngine_Delete(IntPtr engine);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_InitializePS")]
        private static extern void CPSEngine_InitializePS(IntPtr engine);
        [DllImport("igpdfnu", EntryPoint="CPSEngine_TerminatePS")]
        private static extern void CPSEngine_TerminatePS(IntPtr engine);
    }
}
