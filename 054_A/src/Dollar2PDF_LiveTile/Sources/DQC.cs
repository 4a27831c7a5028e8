using ImageGear.Formats.PDF;
using System.Windows.Forms;

namespace Dollar2PDF_LiveTile.Sources
{
    /// <summary>
    /// プリフライト レポート、ドキュメント、変換オプションを受け取ってページ単位の処理を行うクラスの基底クラスです。
    /// </summary>
    internal abstract class DQC
    {
        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        protected DQC()
        {
        }

        /// <summary>
        /// Static and writable, so any change to it is seen by every subclass.
        /// </summary>
        public static string A = DVC.B(4608);
        #endregion

        #region 仮想メソッド

        /// <summary>
        /// 指定したページに対する処理を実行します。既定の実装では何もしません。
        /// </summary>
        /// <param name="report">プリフライト レポート情報を保持する ImGearPDFPreflightReport のインスタンス</param>
        /// <param name="document">対象のドキュメントを保持する ImGearPDFDocument のインスタンス</param>
        /// <param name="options">変換オプションを保持する ImGearPDFPreflightConvertOptions のインスタンス</param>
        /// <param name="pageNumber">処理を実行するページ番号</param>
        public virtual void C(ImGearPDFPreflightReport report, ImGearPDFDocument document, ImGearPDFPreflightConvertOptions options, int pageNumber)
        {
        }
        #endregion
    }
}
