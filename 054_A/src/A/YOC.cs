/*
 * Owns a native PDF engine. The constructor creates it, registers resource and binary paths, and
 * initializes it while an environment variable temporarily includes binPath. Other members read
 * the engine's init count and thread id, initialize or terminate it, forward static lock, unlock
 * and exception-handling calls, and reload the trusted certificate set. The path suffixes, the
 * variable name and its format string are read from the CVC string table by offset.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class YOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_GetInitCount", CallingConvention=CallingConvention.Cdecl)]
        private static extern int GetInitCount(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_GetThreadID", CallingConvention=CallingConvention.Cdecl)]
        private static extern int GetThreadID(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_Create", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr CreateEngine(uint reserved, int option);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_AddResourcePathW", CallingConvention=CallingConvention.Cdecl)]
        private static extern void AddResourcePath(IntPtr handle, int kind, [MarshalAs(UnmanagedType.LPWStr)] string path);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_Delete", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr DeleteEngine(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CPDF_HandleCatch", CallingConvention=CallingConvention.Cdecl)]
        private static extern void HandleCatch();
        [DllImport("igPDFnu.dll", EntryPoint="CPDF_Lock", CallingConvention=CallingConvention.Cdecl)]
        private static extern void Lock();
        [DllImport("igPDFnu.dll", EntryPoint="CPDF_Unlock", CallingConvention=CallingConvention.Cdecl)]
        private static extern void Unlock();
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_InitializePDF", CallingConvention=CallingConvention.Cdecl)]
        private static extern void InitializePDF(bool flag, IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_TerminatePDF", CallingConvention=CallingConvention.Cdecl)]
        private static extern void TerminatePDF(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_AddTrustedCertificate", CallingConvention=CallingConvention.Cdecl)]
        private static extern void AddTrustedCertificate([MarshalAs(UnmanagedType.LPArray)] byte[] data, int length);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFEngine_ClearTrustedCertificates", CallingConvention=CallingConvention.Cdecl)]
        private static extern void ClearTrustedCertificates();
        /// <summary>
        /// Resource-path suffixes for kinds 0, 1, 2 and -1, read once from the CVC table when the
        /// type initializes.
        /// </summary>
        private static readonly string M = CVC.B(489);
        private static readonly string N = CVC.B(498);
        private static readonly string O = CVC.B(0x1fb);
        private static readonly string P = CVC.B(0x20a);
        /// <summary>
        /// Each native step is followed by ER(false). Any exception in the sequence goes to DR and
        /// skips the remaining steps, so a null resourcePath or binPath ends construction early.
        /// </summary>
        public YOC(int option, string binPath, string resourcePath, bool initFlag)
        {
            try
            {
                this.S = CreateEngine(0, option);
                this.ER(false);
                string str = resourcePath;
                // Appends the string at 0x1ce only when the path does not already end with it, so
                // that string appears exactly once before each suffix.
                if (!str.EndsWith(CVC.B(0x1ce)))
                {
                    str = str + CVC.B(0x1ce);
                }
                AddResourcePath(this.S, 0, str + M);
                this.ER(false);
                AddResourcePath(this.S, 1, str + N);
                this.ER(false);
                AddResourcePath(this.S, 2, str + O);
                this.ER(false);
                AddResourcePath(this.S, -1, str + P);
                this.ER(false);
                // Trailing backslashes are trimmed only for the kind -2 registration. The
                // environment value below uses binPath exactly as it was given.
                char[] trimChars = new char[] { '\\' };
                string str2 = binPath.TrimEnd(trimChars);
                AddResourcePath(this.S, -2, str2);
                this.ER(false);
                // Saves the variable named at 0x1d1, then sets it to the 0x1da format string
                // applied to the old value and binPath.
                string environmentVariable = Environment.GetEnvironmentVariable(CVC.B(0x1d1));
                Environment.SetEnvironmentVariable(CVC.B(0x1d1), string.Format(CVC.B(0x1da), environmentVariable, binPath));
                // The finally block restores the saved value even if initialization throws. If the
                // variable was unset, restoring the saved null removes it again.
                try
                {
                    this.VQ(initFlag);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(CVC.B(0x1d1), environmentVariable);
                }
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Returns 0 when an exception was passed to DR. KQ below works the same way for the thread
        /// id.
        /// </summary>
        public int IQ
        {
            get
            {
                int num = 0;
                try
                {
                    num = GetInitCount(this.S);
                    this.ER(false);
                }
                catch (Exception exception)
                {
                    this.DR(exception);
                }
                return num;
            }
        }

        public int KQ
        {
            get
            {
                int num = 0;
                try
                {
                    num = GetThreadID(this.S);
                    this.ER(false);
                }
                catch (Exception exception)
                {
                    this.DR(exception);
                }
                return num;
            }
        }

        internal override void IC()
        {
            try
            {
                DeleteEngine(this.S);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        internal static void PQ()
        {
            HandleCatch();
        }

        internal static void RQ()
        {
            Lock();
        }

        internal static void TQ()
        {
            Unlock();
        }

        /// <summary>
        /// The constructor also calls this, at a point when the environment variable still includes
        /// binPath.
        /// </summary>
        public void VQ(bool flag)
        {
            try
            {
                InitializePDF(flag, this.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        public void XQ()
        {
            try
            {
                TerminatePDF(this.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Clears the native set first, so the native set is rebuilt from
        /// ImGearPDF.TrustedCertificates instead of being added to. Each certificate is exported as
        /// DER bytes before it is passed in.
        /// </summary>
        public static void ZQ()
        {
            ClearTrustedCertificates();
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 certificate in ImGearPDF.TrustedCertificates)
            {
                byte[] rawData = certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert);
                AddTrustedCertificate(rawData, rawData.Length);
            }
        }
    }
}
