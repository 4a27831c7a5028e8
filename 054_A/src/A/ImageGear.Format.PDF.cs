/*
 * Wraps a native PostScript-to-PDF engine from igPDFnu.dll in an ImGearPDFObject subclass. The
 * constructor creates the engine and stores its handle in base.S. Unless creation reports failure,
 * it then registers resource and font paths, three support files, an ICC folder and a temp
 * directory, and finally calls VQ. File and stream conversion, VQ, XQ and IQ all pass that same
 * handle, and IC deletes it. Each native call is followed by base.ER(false), and most wrappers
 * send exceptions to base.DR instead of letting them escape.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class TPC : ImGearPDFObject
    {
        /// <summary>
        /// Names of three support files and two folders, each appended to the normalised resource
        /// folder in the constructor; IHB checks the first three.
        /// </summary>
        private static readonly string AtmFileName = CVC.B(0x12b1);
        private static readonly string StartupFileName = CVC.B(0x12c8);
        private static readonly string VmFileName = CVC.B(0x12e5);
        private static readonly string FontFolderName = CVC.B(0x12f0);
        private static readonly string IccProfileFolderName = CVC.B(0x12fd);

        /// <summary>
        /// A is the resource folder, and B is passed unchanged to SetTempDir.
        /// </summary>
        public TPC(string A, string B)
        {
            bool createFailed = false;
            // base.ER runs even when createFailed is true; in that case no paths are registered
            // and VQ is never called.
            base.S = CreateEngine(0, out createFailed);
            base.ER(false);
            if (!createFailed)
            {
                string resourcePath = A;
                // The CVC.B(0x1ce) suffix is appended only when missing, so each later
                // concatenation joins folder and name the same way whether or not the caller
                // supplied it.
                if (!resourcePath.EndsWith(CVC.B(0x1ce)))
                {
                    resourcePath = resourcePath + CVC.B(0x1ce);
                }
                AddResourcePath(base.S, 0, resourcePath);
                base.ER(false);
                AddResourcePath(base.S, 1, resourcePath + FontFolderName);
                base.ER(false);
                // Host font index 0 comes from an environment-expanded location, normalised the
                // same way; index 1 reuses the resource font folder.
                string fontPath = Environment.ExpandEnvironmentVariables(CVC.B(0x12a0));
                if (!fontPath.EndsWith(CVC.B(0x1ce)))
                {
                    fontPath = fontPath + CVC.B(0x1ce);
                }
                AddHostFontPath(base.S, 0, fontPath + FontFolderName);
                base.ER(false);
                AddHostFontPath(base.S, 1, resourcePath + FontFolderName);
                base.ER(false);
                SetAtmFile(base.S, resourcePath + AtmFileName);
                base.ER(false);
                SetIccProfilePath(base.S, resourcePath + IccProfileFolderName);
                base.ER(false);
                SetStartupFile(base.S, resourcePath + StartupFileName);
                base.ER(false);
                SetVmFile(base.S, resourcePath + VmFileName);
                base.ER(false);
                SetTempDir(base.S, B);
                base.ER(false);
                // Runs last, after every path and file has been registered.
                VQ();
            }
        }

        /// <summary>
        /// Releases the native engine held in base.S; a throw from DeleteEngine goes to base.DR.
        /// </summary>
        internal override void IC()
        {
            try
            {
                DeleteEngine(base.S);
            }
            catch (Exception exception)
            {
                base.DR(exception);
            }
        }

        /// <summary>
        /// Static, so it calls the native HandleCatch with no engine handle and needs no instance.
        /// </summary>
        internal static void PQ()
        {
            HandleCatch();
        }

        /// <summary>
        /// A is the input path, B and C the first and last values, D the options and E the flag,
        /// all marshalled as given. The output path comes back through a 256-character
        /// StringBuilder, and if the call throws, its still-empty text is returned.
        /// </summary>
        public string DHB(string A, int B, int C, string D, bool E)
        {
            StringBuilder d = new StringBuilder(0x100);
            try
            {
                int num = ConvertPsToPdfFile(base.S, A, B, C, D, E, d);
                base.ER(false);
            }
            catch (Exception exception)
            {
                base.DR(exception);
            }
            return d.ToString();
        }

        /// <summary>
        /// Reads all of A into an array and returns a new VDB over the converted bytes, or null if
        /// anything throws before that VDB is built.
        /// </summary>
        public VDB DHB(VDB A, int B, int C, string D, bool E)
        {
            VDB vdb2;
            long gB = 0L;
            VDB vdb = null;
            try
            {
                gB = A.GB;
                // A.OB with RDB.End comes before A.GB is read as the input length, and A.OB with
                // RDB.Begin comes before A.LC reads that many bytes.
                A.BC = ABB.D;
                A.OB(0L, RDB.End);
                int length = (int) A.GB;
                A.OB(0L, RDB.Begin);
                byte[] aRgB = A.LC(length);
                // Two passes: the first passes a null output and length 0, and its return value
                // sizes the buffer that the second call fills.
                int num2 = ConvertPsToPdfBuffer(base.S, aRgB, length, B, C, D, E, null, 0);
                base.ER(false);
                byte[] buffer2 = new byte[num2];
                int num3 = ConvertPsToPdfBuffer(base.S, aRgB, length, B, C, D, E, buffer2, buffer2.Length);
                base.ER(false);
                // Wraps exactly num2 bytes starting at offset 0.
                vdb = VDB.YB(buffer2, 0, num2, TDB.D);
                vdb.OB(0L, RDB.Begin);
                vdb2 = vdb;
            }
            catch (Exception exception)
            {
                base.DR(exception);
                vdb2 = vdb;
            }
            finally
            {
                // Runs on both success and failure, handing A the GB value captured on entry.
                A.OB(gB, RDB.Begin);
            }
            return vdb2;
        }

        /// <summary>
        /// Called by the constructor once configuration is done; a throw goes to base.DR.
        /// </summary>
        public void VQ()
        {
            try
            {
                InitializePs(base.S);
                base.ER(false);
            }
            catch (Exception exception)
            {
                base.DR(exception);
            }
        }

        /// <summary>
        /// Counterpart of VQ on the same handle, with the same error routing.
        /// </summary>
        public void XQ()
        {
            try
            {
                TerminatePs(base.S);
                base.ER(false);
            }
            catch (Exception exception)
            {
                base.DR(exception);
            }
        }

        /// <summary>
        /// A is concatenated as given, with no suffix appended, unlike the constructor. All three
        /// files are checked even after one is missing, so each missing file raises its own warning
        /// when a handler is attached, and the result is false if any file is missing.
        /// </summary>
        internal static bool IHB(string A)
        {
            bool flag = true;
            if (!File.Exists(A + AtmFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.D(ImGearErrorCodes.IDS_IG_FORMATS_FILE_CAN_NOT_OPEN_MODE, CVC.B(0x1234) + AtmFileName + CVC.B(0x129d));
                }
                flag = false;
            }
            if (!File.Exists(A + StartupFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.D(ImGearErrorCodes.IDS_IG_FORMATS_FILE_CAN_NOT_OPEN_MODE, CVC.B(0x1234) + StartupFileName + CVC.B(0x129d));
                }
                flag = false;
            }
            if (!File.Exists(A + VmFileName))
            {
                if (ImGearWarning.AddWarning != null)
                {
                    ImGearWarning.D(ImGearErrorCodes.IDS_IG_FORMATS_FILE_CAN_NOT_OPEN_MODE, CVC.B(0x1234) + VmFileName + CVC.B(0x129d));
                }
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns 0 when the native call throws.
        /// </summary>
        public int IQ
        {
            get
            {
                int num = 0;
                try
                {
                    num = GetInitCount(base.S);
                    base.ER(false);
                }
                catch (Exception exception)
                {
                    base.DR(exception);
                }
                return num;
            }
        }

        /// <summary>
        /// Every import uses Cdecl and marshals string parameters as LPStr.
        /// </summary>
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_Create")]
        private static extern IntPtr CreateEngine(uint flags, out bool failed);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_AddHostFontPath")]
        private static extern void AddHostFontPath(IntPtr engine, int index, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_AddResourcePath")]
        private static extern void AddResourcePath(IntPtr engine, int index, [MarshalAs(UnmanagedType.LPStr)] string path);
        /// <summary>
        /// With a null output array and length 0, the return value is what the stream overload of
        /// DHB uses as the output size.
        /// </summary>
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_ConvertPStoPDF_buf")]
        private static extern int ConvertPsToPdfBuffer(IntPtr engine, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, int first, int last, [MarshalAs(UnmanagedType.LPStr)] string options, bool flag, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_ConvertPStoPDF_file")]
        private static extern int ConvertPsToPdfFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string inputPath, int first, int last, [MarshalAs(UnmanagedType.LPStr)] string options, bool flag, [MarshalAs(UnmanagedType.LPStr)] StringBuilder outputPath);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_Delete")]
        private static extern void DeleteEngine(IntPtr engine);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_GetInitCount")]
        private static extern int GetInitCount(IntPtr engine);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_InitializePS")]
        private static extern void InitializePs(IntPtr engine);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_SetATMFile")]
        private static extern void SetAtmFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_SetICCProfilePath")]
        private static extern void SetIccProfilePath(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_SetStartupFile")]
        private static extern void SetStartupFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_SetTempDir")]
        private static extern void SetTempDir(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_SetVMFile")]
        private static extern void SetVmFile(IntPtr engine, [MarshalAs(UnmanagedType.LPStr)] string path);
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPS_HandleCatch")]
        private static extern void HandleCatch();
        [DllImport("igPDFnu.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="CPSEngine_TerminatePS")]
        private static extern void TerminatePs(IntPtr engine);
    }
}
