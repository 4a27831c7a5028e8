/*
 * Wraps a native PostScript-to-PDF conversion engine exported by igPDFnu.dll through P/Invoke, and
 * keeps the pointer returned by CPSEngine_Create in S. The constructor creates the engine or
 * attaches to it. Only when the engine reports that it was not already initialised does the
 * constructor register resource, font, ATM, ICC, startup, VM and temp paths and then call SQ. The
 * two UGB overloads convert a file or a buffer, SQ and UQ start and end the PostScript language,
 * FQ reports the init count and HC deletes the engine. Most members catch exceptions and pass them
 * to AR, and ZGB checks that three resource files exist.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace Dollar2PDF_LiveTile.Sources
{
    /// <summary>
    /// Every instance method passes S, the engine pointer set in the constructor, to the native
    /// calls.
    /// </summary>
    internal class VPC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll")]
        private extern static int CPSEngine_GetInitCount(IntPtr pCPS);

        /// <summary>
        /// bAlreadyInited lets the caller skip path setup when the native engine was already set
        /// up.
        /// </summary>
        [DllImport("igPDFnu.dll")]
        private extern static IntPtr CPSEngine_Create(UInt32 driverFlags, out bool bAlreadyInited);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_AddResourcePath(IntPtr pCPS, int ResType, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_AddHostFontPath(IntPtr pCPS, int nFontFormat, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_SetATMFile(IntPtr pCPS, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_SetICCProfilePath(IntPtr pCPS, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_SetStartupFile(IntPtr pCPS, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_SetVMFile(IntPtr pCPS, string path);
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static void CPSEngine_SetTempDir(IntPtr pCPS, string path);

        [DllImport("igPDFnu.dll")]
        private extern static void CPSEngine_Delete(IntPtr pCPS);

        [DllImport("igPDFnu.dll")]
        private extern static void CPS_HandleCatch();

        /// <summary>
        /// The native side writes its error text into sbErrMessage, which is marshalled as an ANSI
        /// buffer whose capacity the caller sets (256 in UGB).
        /// </summary>
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static int CPSEngine_ConvertPStoPDF_file(IntPtr pCPS, string infile, int firstPage, int lastPage, string outfile, bool bMono, [MarshalAs(UnmanagedType.LPStr)] StringBuilder sbErrMessage);

        /// <summary>
        /// When outBuf is null and nOutSize is 0, UGB reads the return value as the output size;
        /// the second call fills the buffer.
        /// </summary>
        [DllImport("igPDFnu.dll", CharSet = CharSet.Ansi)]
        private extern static int CPSEngine_ConvertPStoPDF_buf(IntPtr pCPS, [MarshalAs(UnmanagedType.LPArray)] byte[] InBuf, int cls, int firstPage, int lastPage, string outfile, bool bMono, [MarshalAs(UnmanagedType.LPArray)] byte[] outBuf, int nOutSize);

        [DllImport("igPDFnu.dll")]
        private extern static void CPSEngine_InitializePS(IntPtr pCPS);
        [DllImport("igPDFnu.dll")]
        private extern static void CPSEngine_TerminatePS(IntPtr pCPS);

        /// <summary>
        /// These file names are joined onto the resource folder in the constructor. ZGB checks the
        /// first three of them, but not MFILENAME or A8HFILENAME.
        /// </summary>
        private static readonly string GHSFILENAME = DVC.B(4069);
        private static readonly string GHSFILENAME1 = DVC.B(4092);
        private static readonly string MCPFILENAME = DVC.B(4121);
        private static readonly string MFILENAME = DVC.B(4132);
        private static readonly string A8HFILENAME = DVC.B(4145);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="szResDir">リソース フォルダ</param>
        /// <param name="szTempDir">一時フォルダ</param>
        public VPC(string szResDir, string szTempDir)
            : base()
        {
            try
            {
                bool bAlreadyInited;
                // Passes driver flags 0. The out value decides whether the setup block below runs,
                // so a second VPC on an initialised engine skips all path registration and SQ.
                this.S = CPSEngine_Create(0, out bAlreadyInited);
                if (!bAlreadyInited)
                {
                    string szBaseDir = szResDir;
                    // Appends the DVC.B(462) suffix when it is missing, so the file names below
                    // join straight onto the folder.
                    if (!szBaseDir.EndsWith( DVC.B(462) ))
                    {
                        szBaseDir += DVC.B(462);
                    }
                    // Resource type 0 gets the base folder itself, and type 1 gets the folder plus
                    // MFILENAME.
                    CPSEngine_AddResourcePath(this.S, 0, szBaseDir);
                    CPSEngine_AddResourcePath(this.S, 1, szBaseDir + MFILENAME);
                    // Environment variables in the DVC.B(4052) text are expanded before use, and
                    // the same suffix rule as for szBaseDir is applied.
                    string tempPath = Environment.ExpandEnvironmentVariables( DVC.B(4052));
                    if (!tempPath.EndsWith( DVC.B(462)))
                        tempPath += DVC.B(462);
                    // Registers two host font paths: format 0 under the expanded path and format 1
                    // under the resource folder, both ending in MFILENAME.
                    CPSEngine_AddHostFontPath(this.S, 0, tempPath + MFILENAME);
                    CPSEngine_AddHostFontPath(this.S, 1, szBaseDir + MFILENAME);
                    CPSEngine_SetATMFile(this.S, szBaseDir + GHSFILENAME);
                    CPSEngine_SetICCProfilePath(this.S, szBaseDir + A8HFILENAME);
                    CPSEngine_SetStartupFile(this.S, szBaseDir + GHSFILENAME1);
                    CPSEngine_SetVMFile(this.S, szBaseDir + MCPFILENAME);
                    CPSEngine_SetTempDir(this.S, szTempDir);
                    // PostScript initialisation runs only after every path is set, and only on
                    // first initialisation.
                    SQ();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// この PS 用 CPS インスタンスの初期化カウント数を取得します。
        /// </summary>
        public int FQ
        {
            get
            {
                // Stays 0 if the native call throws, so 0 can mean either no initialisations or a
                // failed query.
                int ret = 0;
                try
                {
                    ret = CPSEngine_GetInitCount(this.S);
                }
                catch (Exception e)
                {
                    AR(e);
                }
                return ret;
            }
        }

        /// <summary>
        /// インスタンスを破棄します。
        /// </summary>
        internal override void HC()
        {
            try
            {
                // Releases the native engine behind S.
                CPSEngine_Delete(this.S);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }
        /// <summary>
        /// 変換処理を実行する
        /// </summary>
        /// <returns>エラー メッセージ</returns>
        public string UGB(string inFile, int firstPage, int lastPage, string outFile, bool mono)
        {
            // The 256-character capacity is the buffer size the native call receives for its
            // message.
            StringBuilder sbErrMessage = new StringBuilder(256);
            try
            {
                CPSEngine_ConvertPStoPDF_file(this.S, inFile, firstPage, lastPage, outFile, mono, sbErrMessage);
            }
            catch (Exception e)
            {
                AR(e);
            }
            // Returns whatever text the native side wrote, or an empty string if it wrote none or
            // the call threw.
            return sbErrMessage.ToString();
        }

        /// <summary>
        /// ネイティブ側の例外処理を呼び出します。
        /// </summary>
        internal static void MQ()
        {
            CPS_HandleCatch();
        }
        /// <summary>
        /// 変換処理を実行する
        /// </summary>
        /// <returns>変換結果を保持するバッファ</returns>
        public YDB UGB(YDB inBuf, int firstPage, int lastPage, string outFile, bool mono)
        {
            long nPos = 0;
            YDB outBuf = null;
            try
            {
                // Saves GB so the finally block can pass it back to OB, whether or not the
                // conversion succeeds.
                nPos = inBuf.GB;
                inBuf.BC = 0;
                inBuf.OB(0, UDB.End);
                // The length taken from GB after seeking with UDB.End is cast to int for the
                // native length parameter.
                int nTotalSize = (int)inBuf.GB;
                inBuf.OB(0, UDB.Begin);
                byte[] buff = inBuf.LC(nTotalSize);
                // First pass with a null output buffer and size 0, used only to learn outSize.
                int outSize = CPSEngine_ConvertPStoPDF_buf(this.S, buff, nTotalSize, firstPage, lastPage, outFile, mono, null, 0);
                byte[] outbuff = new byte[outSize];
                // Second pass with the same arguments fills outbuff, whose length equals the size
                // reported by the first pass.
                CPSEngine_ConvertPStoPDF_buf(this.S, buff, nTotalSize, firstPage, lastPage, outFile, mono, outbuff, (outbuff).Length);
                // Wraps bytes 0 to outSize of outbuff using WDB.Copy, then OB with UDB.Begin is
                // applied to the new YDB.
                outBuf = YDB.YB(outbuff, 0, outSize, WDB.Copy);
                outBuf.OB(0, UDB.Begin);
            }
            catch (Exception e)
            {
                AR(e);
            }
            finally
            {
                // Always calls OB with the saved nPos, on success or failure.
                inBuf.OB(nPos, UDB.Begin);
            }
            // Null when an exception was thrown before outBuf was assigned.
            return outBuf;
        }

        /// <summary>
        /// PostScript ランゲージ初期化
        /// </summary>
        public void SQ()
        {
            try
            {
                // Paired with UQ. The constructor calls this once when it sets up a fresh engine.
                CPSEngine_InitializePS(this.S);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }
        /// <summary>
        /// PostScript ランゲージ終了
        /// </summary>
        public void UQ()
        {
            try
            {
                CPSEngine_TerminatePS(this.S);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }
        /// <summary>
        /// 指定したフォルダに必要なリソース ファイルが存在するかどうかを確認します。
        /// </summary>
        internal static bool ZGB( string strIgnitionFolder)
        {
            // Checks all three files, even after one is missing, so each missing file gets its own
            // warning.
            bool isready = true;
            // The folder is concatenated directly with the name, so any separator must already be
            // part of strIgnitionFolder.
            if (!File.Exists(strIgnitionFolder + GHSFILENAME))
            {
                // A warning is raised only when ImGearWarning.AddWarning is non-null, but isready
                // becomes false either way.
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.D(ImGearErrorCodes.ImGearUnsupported, DVC.B(3944) + GHSFILENAME + DVC.B(4049));
                isready = false;
            }
            if (!File.Exists(strIgnitionFolder + GHSFILENAME1))
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.D(ImGearErrorCodes.ImGearUnsupported, DVC.B(3944) + GHSFILENAME1 + DVC.B(4049));
                isready = false;
            }
            if (!File.Exists(strIgnitionFolder + MCPFILENAME))
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.D(ImGearErrorCodes.ImGearUnsupported, DVC.B(3944) + MCPFILENAME + DVC.B(4049));
                isready = false;
            }
            return isready;
        }
    }
}
